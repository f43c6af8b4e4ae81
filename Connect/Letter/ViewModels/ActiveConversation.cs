/*
 * Builds the view model for one open conversation. Messages, draft text and commands mostly pass
 * straight through from the Conversation, and derived state is added on top. The partner's online
 * status becomes a translated subheader. Read receipts are recomputed by scanning messages newest
 * first whenever an added message gets a timestamp. Image and sticker commands route gallery,
 * camera and Android keyboard shortcut choices into the conversation's send commands. Building
 * also starts loading older messages at once.
 */
using System;
using UniRx;
using UnityEngine;
using System.Linq;
using Connect.GUISupport;
using Connect.Utilities;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.MediaGallery;
using Connect.AudioGallery;
using Connect.StickerGallery;
using Connect.Organizer;
using Connect.NativePluginInteraction.Plugins;
using Zenject;
using Connect.NativePluginInteraction.Messages;
using Google.Protobuf;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods;
using Connect.TutorBot;

namespace Connect.Letter.ViewModels
{
	public class ActiveConversation : StackedViewModel
	{
		public NetworkUserInfo ChatPartner { get; private set; }
		public IObservable<string> SubHeaderText { get; private set; }

		public IReadOnlyReactiveProperty<FontDefinition> MyFont { get; private set; }
		public IReadOnlyReactiveProperty<FontDefinition> TheirFont { get; private set; }
		public IReadOnlyReactiveProperty<FontDefinition> SystemFont { get; private set; }

		public IReadOnlyReactiveDeque<Message> Messages { get; private set; }

		/// <summary>
		/// Null whenever it would be the same message as LastMessageSeenByThem.
		/// </summary>
		public IReadOnlyReactiveProperty<Message> LastMessageReceivedByThem { get; private set; }
		public IReadOnlyReactiveProperty<Message> LastMessageSeenByThem { get; private set; }
		public IReadOnlyReactiveProperty<Message> LastMessageSeenByMe { get; private set; }

		public ReactiveProperty<string> CurrentlyEnteredText { get; private set; }

		public ReactiveCommand MarkAllAsReadCommand { get; private set; }
		public ReactiveCommand LoadMoreMessagesCommand { get; private set; }
		public ReactiveCommand SubmitMessageCommand { get; private set; }
		public ReactiveCommand SubmitImageCommand { get; private set; }
		public ReactiveCommand SubmitSticker2dCommand { get; private set; }
		public ReactiveCommand SubmitSticker3dCommand { get; private set; }
		public ReactiveCommand CreateWebRTCRequestCommand { get; private set; }
		public ReactiveCommand OpenProfileCommand { get; private set; }

		public ActiveConversation ()
		{}

		internal class Builder
		{
			[Inject] MediaGallery.IMediaGalleryService MediaGalleryService;
			[Inject] AudioGallery.IAudioGalleryService AudioGalleryService;
			[Inject] StickerGallery.IStickerGalleryService StickerGalleryService;
			[Inject] Organizer.IOrganizerService OrganizerService;

			/// <summary>
			/// Zenject leaves these null when they are not bound, and the null-conditional calls
			/// below then skip the keyboard shortcut wiring.
			/// </summary>
			[InjectOptional] AndroidKeyboardPlugin AndroidKeyboardPlugin;
			[InjectOptional] AndroidCameraPlugin AndroidCameraPlugin;

			public ActiveConversation Build (Conversation conversation)
			{
				var vm = new ActiveConversation ();
				
				// FROM DATA //
				// - Chat partner
				// - Online status of chat partner
				vm.ChatPartner = conversation.ChatPartner;
				vm.SubHeaderText = vm.ChatPartner.OnlineStatus.Select (
					(os) =>
					{
						// A null status gives an empty subheader. Offline partners show the
						// translated prefix followed by their last-online time.
						if (os == null) return "";
						else if (os.IsOnline) return Translator.tr ("R.OnlineStatusOnline");
						else return Translator.tr ("R.OnlineStatusLastOnline") + " " + ((DateTime) os.LastOnline).ToSmartTimeString ();
					}
				);


				// DEFINITIONS //
				// - Chat theme styles
				var myFontDefinition = new ReactiveProperty<FontDefinition>(new FontDefinition {FontFamily = "HandleeRegular", FontSize = 1f, Color = new Color (7f/255f, 25f/255f, 118f/255f)});
				var theirFontDefinition = new ReactiveProperty<FontDefinition>(new FontDefinition {FontFamily = "ABeeZee", FontSize = 1f, Color = Color.black});
				var systemFontDefinition = new ReactiveProperty<FontDefinition>(new FontDefinition {FontFamily = "GabrieleBad", FontSize = 1f, Color = Color.black});
				vm.MyFont = myFontDefinition;
				vm.TheirFont = theirFontDefinition;
				vm.SystemFont = systemFontDefinition;


				// FROM CONVERSATION (and organized) //
				// - Messages in the conversation
				vm.Messages = conversation.Messages;


				// MESSAGE READ RECEIPTS //
				// - last message received / seen by them.
				// - last message seen by me.
				var timestampsChanged = new ReactiveProperty<bool>(true);
				// The flag starts true, so the subscription below publishes receipts straight
				// away. Afterwards, any non-null receipt timestamp on an added message raises it
				// again.
				vm.Messages.ObserveAdded().SelectMany(x => Observable.Merge(x.TimeReachedReceiver, x.TimeSeenByReceiver)).Where(x => x.HasValue).Subscribe(_ => timestampsChanged.Value = true);

				var lastMessageReceivedByThem = new ReactiveProperty<Message> ();
				vm.LastMessageReceivedByThem = lastMessageReceivedByThem;

				var lastMessageSeenByThem = new ReactiveProperty<Message> ();
				vm.LastMessageSeenByThem = lastMessageSeenByThem;

				var lastMessageSeenByMe = new ReactiveProperty<Message> ();
				vm.LastMessageSeenByMe = lastMessageSeenByMe;

				// Resetting the flag to false at the end lets the next true assignment emit again,
				// since a ReactiveProperty does not re-emit an unchanged value.
				timestampsChanged.WhereTrue().Subscribe (
					_ =>
					{
						Message lastIncoming_SeenByMe = null;
						Message lastOutgoing_ReceivedByThem = null;
						Message lastOutgoing_SeenByThem = null;
						// Walks from newest to oldest, so the first match of each kind is the
						// latest. Example with oldest to newest A (mine, received and seen), B
						// (mine, received), C (theirs, seen): C becomes seen by me, B received by
						// them, A seen by them, and the loop breaks.
						foreach (var message in vm.Messages.Reverse()) {
							if (message.IsSentByMe) {
								if (lastOutgoing_ReceivedByThem == null
								   && message.TimeReachedReceiver.Value.HasValue)
									lastOutgoing_ReceivedByThem = message;
								if (lastOutgoing_SeenByThem == null
								   && message.TimeSeenByReceiver.Value.HasValue)
									lastOutgoing_SeenByThem = message;
							} else {
								if (lastIncoming_SeenByMe == null
								   && message.TimeSeenByReceiver.Value.HasValue)
									lastIncoming_SeenByMe = message;
							}
							if (lastOutgoing_ReceivedByThem != null && lastOutgoing_SeenByThem != null && lastIncoming_SeenByMe != null) {
								break;
							}
						}
						// If the newest received and newest seen messages are both A, only the
						// seen receipt is published.
						if (lastOutgoing_ReceivedByThem == lastOutgoing_SeenByThem) lastOutgoing_ReceivedByThem = null; // so the button is not shown in UI.
						lastMessageReceivedByThem.Value = lastOutgoing_ReceivedByThem;
						lastMessageSeenByThem.Value = lastOutgoing_SeenByThem;
						lastMessageSeenByMe.Value = lastIncoming_SeenByMe;
						timestampsChanged.Value = false;
					}
				);


				// COMMANDS //
				vm.LoadMoreMessagesCommand = conversation.LoadOlderMessagesCommand;
				// Runs at build time, so loading of older messages begins as soon as the view
				// exists.
				vm.LoadMoreMessagesCommand.Execute ();

				vm.MarkAllAsReadCommand = conversation.MarkAsReadCommand;

				vm.CurrentlyEnteredText = conversation.CurrentlyEnteredText;
				vm.SubmitMessageCommand = conversation.SendTextMessageCommand;
				// Quest triggers are attached to the passed-through commands. They report each
				// sent message and each back navigation.
				vm.SubmitMessageCommand.Subscribe (_ => QuestTrigger.ChatMessageSent.Execute ());
				vm.GoBackCommand.Subscribe (_ => QuestTrigger.GoBackFromConversation.Execute ());

				vm.SubmitImageCommand = new ReactiveCommand ();
				// Then chains the gallery picker onto each execution, and every URL it emits is
				// sent as its own image message.
				vm.SubmitImageCommand.Then (_ => MediaGalleryService.SelectMultipleImages ()).Subscribe (url => conversation.SendImageCommand.Execute (url));

				// The album and picture shortcuts mirror the image command and are disposed with
				// the view model. Failed photos are dropped, and a photo's file path is converted
				// to a URL before sending.
				AndroidKeyboardPlugin?.KeyboardShortcut.Where (shortcut => shortcut == AndroidKeyboardPlugin.SpecialButton.AlbumButton).Then (_ => MediaGalleryService.SelectMultipleImages ()).Subscribe (url => conversation.SendImageCommand.Execute (url)).DisposeWith (vm);
				AndroidKeyboardPlugin?.KeyboardShortcut.Where (shortcut => shortcut == AndroidKeyboardPlugin.SpecialButton.PictureButton).Then (_ => AndroidCameraPlugin.TakePhoto ()).Where (photo => photo.Success).Select (photo => photo.FilePath.ToURL ()).Subscribe (imageURL => conversation.SendImageCommand.Execute (imageURL)).DisposeWith (vm);

				var hasChatFocus = conversation.SendSpecialPayloadCommand.CanExecute; // can only be sent when there'll be a message shown in the chat.
				// The video call request command is always disabled.
				vm.CreateWebRTCRequestCommand = Command.CreateDisabled ();
				vm.SubmitSticker2dCommand = Command.Create (
					hasChatFocus,
					() => StickerGalleryService.SelectSticker (StickerType.TWO_D).Select (
						sm => new ChatMessagePayloadSticker
						{
							AssetContext2D = sm.TwoDim.AssetBundleContext,
							AssetPath2D = sm.TwoDim.AssetPathInBundle,
						}
					).Subscribe (
						mc => conversation.SendSpecialPayloadCommand.Execute (mc)
					)
				);
				// 3D stickers also carry their 2D asset. ThreeDim is read through Value. Each send
				// also fires the Sticker3DSent quest trigger.
				vm.SubmitSticker3dCommand = Command.Create (
					hasChatFocus,
					() => StickerGalleryService.SelectSticker (StickerType.THREE_D).Select (
						sm => new ChatMessagePayloadSticker
						{
							AssetContext2D = sm.TwoDim.AssetBundleContext,
							AssetPath2D = sm.TwoDim.AssetPathInBundle,
							AssetContext3D = sm.ThreeDim.Value.AssetBundleContext,
							AssetPath3D = sm.ThreeDim.Value.AssetPathInBundle
						}
					).Subscribe (
						mc => { conversation.SendSpecialPayloadCommand.Execute (mc); QuestTrigger.Sticker3DSent.Execute (); }
					)
				);
				// The sticker shortcut opens the 2D picker and the emoji shortcut the 3D picker,
				// through the same commands the buttons use.
				AndroidKeyboardPlugin?.KeyboardShortcut.Where (shortcut => shortcut == AndroidKeyboardPlugin.SpecialButton.StickerButton).Subscribe (
					_ => vm.SubmitSticker2dCommand.Execute ()
				).DisposeWith (vm);
				AndroidKeyboardPlugin?.KeyboardShortcut.Where (shortcut => shortcut == AndroidKeyboardPlugin.SpecialButton.EmojiButton).Subscribe (
					_ => vm.SubmitSticker3dCommand.Execute ()
				).DisposeWith (vm);

				// Asks the organizer to open the partner's profile and focus it.
				vm.OpenProfileCommand = Command.Create (() => OrganizerService.OpenAndFocusContactProfile (conversation.ChatPartner.NetworkUser));

				return vm;
			}
			
		}
	}
}
