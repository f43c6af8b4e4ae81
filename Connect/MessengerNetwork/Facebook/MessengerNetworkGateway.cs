/*
 * Exposes the Facebook integration as an IMessengerNetworkGateway by forwarding each member to one
 * of four injected collaborators. Status comes from the plugin, users and contacts come from the
 * user repository, conversations come from the conversation repository, and the configuration
 * screen comes from the memo object. Apart from a fixed network ID and a message stream that never
 * emits, the gateway keeps no state of its own. Its injected fields are null until Zenject fills
 * them, so no member works before injection.
 */
using Connect.DependencyInjection;
using Connect.MessengerNetwork.Facebook.Internal;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Facebook
{
	[AndroidClass]
	public class MessengerNetworkGateway : IMessengerNetworkGateway
	{
		[Inject] private FacebookUserRepository FacebookUserRepository;
		[Inject] private FacebookConversationRepository FacebookConversationRepository;
		[Inject] private FacebookMemo FacebookMemo;
		[Inject] private FacebookPlugin FacebookPlugin;

		public IReadOnlyReactiveProperty<MessengerNetworkStatus> Status => FacebookPlugin.Status;
		public IUserInfo LocalUser => FacebookUserRepository.LocalUser;
		public IObservable<IUserInfo> Contacts => FacebookUserRepository.Contacts;
		public IUserInfo GetUserInfo(string networkUserID) => FacebookUserRepository.GetUserInfo(networkUserID);
		public IObservable<IConversation> Conversations => FacebookConversationRepository.Conversations;
		public IConversation GetOrCreateConversationWithUser(string networkUserID) => FacebookConversationRepository.GetConversationWithUser(networkUserID);
		/// <summary>
		/// The repository returns an observable, which is subscribed here and whose values are
		/// discarded, so callers cannot tell when loading finishes or whether it failed.
		/// </summary>
		public void LoadMoreConversations() => FacebookConversationRepository.LoadMoreConversations().Subscribe();
		public void ShowConfigurationOptions() => FacebookMemo.OpenConfiguration();
		public string NetworkID { get; } = "FACEBOOK";
		/// <summary>
		/// Incoming messages are never pushed through this stream, so subscribers only ever see
		/// nothing.
		/// </summary>
		public IObservable<IMessage> OnMessageReceived { get; } = Observable.Never<IMessage>();
	}
}
