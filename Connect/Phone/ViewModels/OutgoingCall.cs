/*
 * Holds the outgoing-call state for the phone UI: the callee's name and photo as reactive values,
 * a video flag, and a hang-up command.
 */
using Connect.Utilities;
using UniRx;
using UnityEngine;

namespace Connect.Phone.ViewModels
{
    public class OutgoingCall : GUISupport.ViewModel
    {
        public IReadOnlyReactiveProperty<string> CalleeName { get; private set; }

        public IReadOnlyReactiveProperty<Texture2D> CalleePhoto { get; private set; }

        public bool IsVideoCall { get; private set; }

        public ReactiveCommand HangUpCommand { get; private set; }
    }
}
