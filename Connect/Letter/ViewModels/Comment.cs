/*
 * View model for commenting on a message: original text, an input for added text, and submit and
 * close commands. Builder returns it with every property left null.
 */
using Zenject;
using UniRx;
using Connect.MessengerNetwork.Models;
using Connect.GUISupport.FormElements;
using Connect.Translation;
using Connect.Utilities;
using Connect.GUISupport;

namespace Connect.Letter.ViewModels
{
	public class Comment : ViewModel
	{
		public string OriginalText { get; private set; }
		public FormElementInput AddedText { get; private set; }

		public ReactiveCommand SubmitCommand { get; private set; }

		public ReactiveCommand CloseCommand { get; private set; }

		public Comment ()
		{
		}

		internal class Builder
		{
			public Comment Build ()
			{
				return new Comment ();
			}
		}
	}

	
}
