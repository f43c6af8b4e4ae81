/*
 * Holds what the phone UI shows for an incoming call: the caller's name and photo as read-only
 * reactive values, whether the call carries video, and commands to accept or reject it.
 */
using UniRx;
using UnityEngine;
using Connect.Utilities;

namespace Connect.Phone.ViewModels
{
    public class IncomingCall : GUISupport.ViewModel
    {
        public IReadOnlyReactiveProperty<string> CallerName { get; private set; }

        public IReadOnlyReactiveProperty<Texture2D> CallerPhoto { get; private set; }

        public bool IsVideoCall { get; private set; }

        public ReactiveCommand AcceptCommand { get; private set; }

        public ReactiveCommand RejectCommand { get; private set; }
    }
}
