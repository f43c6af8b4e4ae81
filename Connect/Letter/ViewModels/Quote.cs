/*
 * Holds the quoted text, input fields for added text and a contact search, and submit and close
 * commands for a quote view. The nested Builder creates instances through the parameterless
 * constructor, and only this class can set the properties.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using DynamicTextManager;
using Connect.MessengerNetwork;


namespace Connect.Letter.ViewModels
{
	public class Quote : ViewModel
	{
		public string OriginalText { get; private set; }
		public FormElementInput AddedText { get; private set; }
		public FormElementInput ContactSearchMask { get; private set; }

		public ReactiveCommand SubmitCommand { get; private set; }
		public ReactiveCommand CloseCommand  { get; private set; }

		public Quote()
		{}

		internal class Builder
		{
			public Quote Build()
			{
				return new Quote();
			}
		}
	}
}
