// Stand-in for Firebase (Firebase App + Firebase.Messaging): dependencies are available and each TokenReceived listener gets the session's token in the player loop.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Firebase.Platform;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>
        /// Reports Available at once without any check, unlike Firebase, which checks the
        /// platform's dependencies and may try to fix them.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            FirebaseHandler.Create();
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Platform
{
    public class FirebaseHandler : MonoBehaviour
    {
        static FirebaseHandler _instance;
        internal static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        internal static void Create()
        {
            if (_instance) return;
            var go = new GameObject("Firebase Services");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<FirebaseHandler>();
        }

        void Update()
        {
            while (pending.TryDequeue(out var action)) action();
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) => Token = token;
        public string Token { get; set; }
    }

    public static class FirebaseMessaging
    {
        /// <summary>
        /// The token here is random for each run; Firebase Messaging gets its token from the
        /// messaging service.
        /// </summary>
        static readonly string _token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        static EventHandler<TokenReceivedEventArgs> _tokenReceived;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                lock (_token) _tokenReceived += value;
                FirebaseHandler.pending.Enqueue(() =>
                {
                    if (Array.IndexOf(_tokenReceived?.GetInvocationList() ?? Array.Empty<Delegate>(), value) >= 0)
                        value(null, new TokenReceivedEventArgs(_token));
                });
            }
            remove { lock (_token) _tokenReceived -= value; }
        }
    }
}
