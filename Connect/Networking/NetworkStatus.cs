/*
 * Derives network and login state for the app as reactive properties. The device's reachability is
 * polled every frame, and a trigger fires whenever a GET to the server's connectivity-check
 * endpoint succeeds. The server counts as reachable only while the device reports a network and
 * that trigger fired within the last 30 seconds. Connectivity combines reachability with the
 * externally set login state, after an 8-second grace period, and the localized text maps that
 * state to a message.
 */
using System;
using Connect.Configuration;
using Connect.Logging;
using Connect.Translation;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Types;
using UniRx;
using UnityEngine;

namespace Connect.Networking
{
    public static class NetworkStatus
    {
        public enum LoginType
        {
            Unknown,
            LoggedIn,
            LoginFailedOrDelayed,
            NotLoggedIn,
            /// <summary>
            /// DeferredLogin has the same value as LoginFailedOrDelayed, so either one counts as a
            /// failed login in Connectivity.
            /// </summary>
            DeferredLogin = LoginFailedOrDelayed
        }

        public enum ConnectivityType
        {
            Unknown,
            AllGood,
            NotLoggedIn,
            NoConnectivity
        }

        public static Trigger NetworkAvailabilityTrigger { get; } = new Trigger(false);

        public static ReactiveProperty<LoginType> IsLoggedInToServer { get; } = new ReactiveProperty<LoginType>(LoginType.Unknown);

        public static IReadOnlyReactiveProperty<bool> IsServerReachable { get; }

        public static IReadOnlyReactiveProperty<bool> HasWIFI { get; }

        public static IReadOnlyReactiveProperty<ConnectivityType> Connectivity { get; }

        public static IReadOnlyReactiveProperty<string> ConnectivityLocalizedText { get; }

        static NetworkStatus()
        {
            var reachability = Observable.EveryUpdate()
                .Select(_ => Application.internetReachability);

            IsServerReachable = reachability
                .IsNot(NetworkReachability.NotReachable)
                .And(NetworkAvailabilityTrigger.WasActiveWithin(TimeSpan.FromSeconds(30)))
                .ToReactiveProperty(false);

            // Runs a new check only when the trigger has never fired, or last fired more than 20
            // seconds ago, and the device reports some network.
            NetworkAvailabilityTrigger
                .TimeSinceActive(TimeSpan.FromSeconds(5))
                .Where(dt => !dt.HasValue || dt.Value > TimeSpan.FromSeconds(20))
                .Where(_ => Application.internetReachability != NetworkReachability.NotReachable)
                .Subscribe(_ => CheckConnectivity());

            HasWIFI = reachability.Is(NetworkReachability.ReachableViaLocalAreaNetwork).ToReactiveProperty(false);

            // Before 8 seconds have passed, an unreachable server yields Unknown instead of
            // NoConnectivity, so a fresh start does not show an offline message.
            var waited = Observable.Timer(TimeSpan.FromSeconds(8)).Select(_ => true).ToReactiveProperty(false);

            Connectivity = waited
                .CombineLatest(IsServerReachable, IsLoggedInToServer, (waitedVal, reachable, loggedIn) =>
                {
                    // A confirmed login wins over everything, so it reports AllGood even while
                    // reachability is false.
                    if (loggedIn == LoginType.LoggedIn) return ConnectivityType.AllGood;
                    if (waitedVal && !reachable) return ConnectivityType.NoConnectivity;
                    if (reachable && loggedIn == LoginType.LoginFailedOrDelayed) return ConnectivityType.NotLoggedIn;

                    return ConnectivityType.Unknown;
                }).ToReactiveProperty(ConnectivityType.Unknown);

            ConnectivityLocalizedText = Connectivity.Select(connectivityType =>
            {
                switch (connectivityType)
                {
                    case ConnectivityType.Unknown:
                    case ConnectivityType.AllGood:
                        // Both states produce an empty string, which shows no message.
                        return "";
                    case ConnectivityType.NoConnectivity:
                        return Translator.tr("R.NoConnectivity");
                    case ConnectivityType.NotLoggedIn:
                        return Translator.tr("R.NotLoggedIn");
                    default:
                        throw new ArgumentOutOfRangeException("connectivityType");
                }
            }).ToReactiveProperty("");
        }

        private static void CheckConnectivity()
        {
            var request = ObservableWWW.GetWWW(Singleton<GlobalConfiguration>.Instance.ConnectServer.MakeURL("connectivityCheck"));

            // Failed requests are ignored and do not fire the trigger, so reachability turns false
            // once the 30-second window passes without a successful check.
            request.CatchIgnore<WWW>().Subscribe(_ => NetworkAvailabilityTrigger.Execute());
        }
    }
}
