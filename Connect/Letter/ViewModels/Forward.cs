/*
 * View model for acting on a message: its content, a contact search input, sent, received and seen
 * times, and edit, quote, forward, comment and close commands. Builder returns a bare instance, so
 * reference properties are null, the nullable times are null and TimeSent is default.
 */
using System;
using Zenject;
using UniRx;
using Connect.MessengerNetwork.Models;
using Connect.MessengerNetwork.Interfaces;
using Connect.GUISupport.FormElements;
using Connect.Translation;
using Connect.Utilities;
using Connect.GUISupport;

namespace Connect.Letter.ViewModels
{
	public class Forward : ViewModel
	{
		public IMessageContent MessageContent { get; private set; }
		public FormElementInput ContactSearchMask { get; private set; }

		public DateTime TimeSent { get; private set; }
		public DateTime? TimeReceived { get; private set; }
		public DateTime? TimeSeen { get; private set; }

		public ReactiveCommand EditCommand { get; private set; }
		public ReactiveCommand QuoteCommand { get; private set; }
		public ReactiveCommand ForwardCommand { get; private set; }
		public ReactiveCommand CommentCommand { get; private set; }
		public ReactiveCommand CloseCommand { get; private set; }

		public Forward ()
		{
		}

		internal class Builder
		{
			public Forward Build ()
			{
				return new Forward ();
			}
		}
	}

	
}
