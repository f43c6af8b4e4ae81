/*
 * View model for editing a message's text, with submit and close commands. Its constructor and
 * Builder set none of these, so all are null.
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
	public class Edit : ViewModel
	{
		public FormElementInput Text { get; private set; }

		public ReactiveCommand SubmitCommand { get; private set; }

		public ReactiveCommand CloseCommand { get; private set; }

		public Edit ()
		{
		}

		internal class Builder
		{
			public Edit Build ()
			{
				return new Edit ();
			}
		}
	}

	
}
