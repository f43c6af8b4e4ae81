/*
 * A view stack named "KeyRing" that loads the KeyRing view model from its injected Builder once
 * injection finishes.
 */
using Connect.Crypto.ViewModels;
using Connect.GUISupport;
using UniRx;
using Zenject;

namespace Connect.Crypto
{
	public class KeyRingViewStack : ViewStack
	{
		[Inject]
		private KeyRing.Builder KeyRingBuilder;

		public KeyRingViewStack() : base("KeyRing")
		{
		}

		/// <summary>
		/// Zenject runs this after field injection, so KeyRingBuilder is already set when Build is
		/// called.
		/// </summary>
		[Inject]
		private void Init()
		{
			Load(KeyRingBuilder.Build());
		}
	}
}
