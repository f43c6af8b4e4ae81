/*
 * Builds the phone screen for a contact reachable by Connect user ID. Builder.Build turns the Guid
 * into a NetworkUser and asks MessengerNetworkService for that user's info. It then wraps the
 * returned name and photo, together with two call-request commands, into a WebRTCPhone.
 */
using Connect.Common;
using Connect.GUISupport;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Utilities;
using System;
using UniRx;
using Zenject;

namespace Connect.Phone.ViewModels
{

    public class WebRTCPhone : ViewModel
    {
        public IReadOnlyReactiveProperty<string> CalleeName { get; }

        public ScaledTextureLoader CalleePhoto { get; }

        public ReactiveCommand RequestAudioCallCommand { get; }

        public ReactiveCommand RequestVideoCallCommand { get; }

        public WebRTCPhone(IReadOnlyReactiveProperty<string> calleeName,
                       ScaledTextureLoader calleePhoto,
                       ReactiveCommand requestAudioCallCommand,
                       ReactiveCommand requestVideoCallCommand)
        {
            CalleeName = calleeName;
            CalleePhoto = calleePhoto;
            RequestAudioCallCommand = requestAudioCallCommand;
            RequestVideoCallCommand = requestVideoCallCommand;
        }

        internal class Builder
        {
            [Inject]
            IMessengerNetworkService MessengerNetworkService;

            /// <summary>
            /// PhoneViewStack calls this with the focused contact's ConnectUserID. Each call
            /// queries the service again and returns a new instance.
            /// </summary>
            public WebRTCPhone Build(Guid userID)
            {
                // The user is addressed on the "CONNECT" network by the Guid's default string
                // form: 32 hex digits split by hyphens into groups of 8-4-4-4-12.
                var connectUser = new NetworkUser("CONNECT", userID.ToString());

                var userInfo = MessengerNetworkService.GetUserInfo(connectUser);

                var photo = userInfo.Photo;

                var name = userInfo.Name;

                // Both call-request commands come from Command.CreateDisabled. No action is
                // attached to them here.
                var requestAudioCall = Command.CreateDisabled();

                var requestVideoCall = Command.CreateDisabled();

                return new WebRTCPhone(name,
                                   photo,
                                   requestAudioCall,
                                   requestVideoCall);
            }
        }
    }
}
