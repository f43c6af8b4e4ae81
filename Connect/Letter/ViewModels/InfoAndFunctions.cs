/*
 * Holds a message's content, its sent, received and seen times, and commands for editing, quoting,
 * forwarding, commenting and closing, for a view to bind to. The nested Builder creates instances
 * through the parameterless constructor, and every property setter is private, so only this class
 * can assign them.
 */
using System;
using Zenject;
using UniRx;

using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using DynamicTextManager;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork;


namespace Connect.Letter.ViewModels
{
	public class InfoAndFunctions : ViewModel
	{
		public IMessageContent MessageContent { get; private set; }

		public DateTime TimeSent           { get; private set; }
		/// <summary>
		/// Received and seen times are nullable, unlike the sent time, so they can hold no value at
		/// all.
		/// </summary>
		public DateTime? TimeReceived      { get; private set; }
		public DateTime? TimeSeen          { get; private set; }

		public ReactiveCommand EditCommand    { get; private set; }
		public ReactiveCommand QuoteCommand   { get; private set; }
		public ReactiveCommand ForwardCommand { get; private set; }
		public ReactiveCommand CommentCommand { get; private set; }

		public ReactiveCommand CloseCommand   { get; private set; }

		public InfoAndFunctions()
		{}

		internal class Builder
		{
			public InfoAndFunctions Build()
			{
				return new InfoAndFunctions();
			}
		}
	}
}
