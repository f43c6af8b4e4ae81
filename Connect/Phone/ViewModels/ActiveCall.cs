/*
 * Holds the state the phone UI shows during a call: the caller's name, a duration string and a
 * display texture as read-only reactive values, plus a command to hang up.
 */
using Connect.GUISupport;
using Connect.MessengerNetwork.Models;
using Connect.Utilities;
using UnityEngine;
using UniRx;
using Zenject;
using Connect.Common;
using Connect.MessengerNetwork;

namespace Connect.Phone.ViewModels
{
    public class ActiveCall : ViewModel
    {
        public IReadOnlyReactiveProperty<string> CallerName { get; private set; }

        public IReadOnlyReactiveProperty<string> CallDuration { get; private set; }

        public IReadOnlyReactiveProperty<Texture2D> DisplayTexture { get; private set; }

        public ReactiveCommand HangUpCommand { get; private set; }
    }
}
