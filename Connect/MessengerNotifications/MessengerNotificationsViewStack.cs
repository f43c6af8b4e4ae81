/*
 * A view stack that loads the messenger notification list and plays the default notification sound
 * for messages not sent by the local user. It takes a single sound from the provider per message.
 * Both are set up in Init, which the injector calls after filling the injected fields.
 */
using Connect.Audio;
using Connect.GUISupport;
using Connect.MessengerNetwork;
using Connect.MessengerNotifications.ViewModels;
using Connect.UnityBridge.Provider;
using UniRx;
using Zenject;

namespace Connect.MessengerNotifications
{
	public class MessengerNotificationsViewStack : ViewStack
	{
		[Inject] private MessengerNotificationList.Builder MessengerNotificationListBuilder;
		[Inject] private IMessengerNetworkService MessengerNetworkService;
		[Inject] private IAudioClipProvider AudioClipProvider;
		[Inject] private IAudioService AudioService;

		public MessengerNotificationsViewStack() : base("MessengerNotifications") {}

		[Inject]
		private void Init()
		{
			Load(MessengerNotificationListBuilder.Build());

			// every message that arrives from a chat partner rings the notification sound
			MessengerNetworkService.OnMessageReceived
				.Where(message => !message.IsSentByMe)
				.Subscribe(_ => AudioClipProvider.GetDefaultNotificationSound().First().Subscribe(AudioService.PlaySound));
		}
	}
}
