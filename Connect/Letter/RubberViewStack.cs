/*
 * View stack named Rubber that loads the one Rubber view model when Zenject injection calls Init.
 */
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.UI.ProceduralImage;

namespace Connect.Letter
{
	public class RubberViewStack : GUISupport.ViewStack
	{
		[Inject] ViewModels.Rubber.Builder RubberBuilder;

		public RubberViewStack () : base ("Rubber") {}

		[Inject] void Init ()
		{
			Load (RubberBuilder.Build ());
		}
	}
}
