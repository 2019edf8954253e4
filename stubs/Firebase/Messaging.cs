// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the TokenReceived and MessageReceived
// events. No push service reaches this machine; the host delivers a message with the stand-in-only
// FirebaseMessaging.Deliver, which raises the events on the engine's main loop.
using System;
using UnityEngine;

namespace Firebase.Messaging
{
    public sealed class FirebaseNotification
    {
        public string Body { get; internal set; }
    }

    public sealed class FirebaseMessage
    {
        public string From { get; internal set; }
        public string MessageType { get; internal set; }
        /// <summary>Null for a data-only message.</summary>
        public FirebaseNotification Notification { get; internal set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public static class FirebaseMessaging
    {
        static string token;
        static bool tokenSent;

        static FirebaseMessaging() { Host.ResetActions += () => tokenSent = false; }

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Stand-in only: the registration token this device was given (one per process).</summary>
        public static string Token => token ?? (token = Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Stand-in only: a push message arrives (body null: a data-only message). On the main loop,
        /// the registration token is first handed to a listener if none has had it yet, then the
        /// message goes to the MessageReceived listeners; with none, it is dropped.
        /// </summary>
        public static void Deliver(string body, string from = "/topics/all")
        {
            var message = new FirebaseMessage
            {
                From = from,
                MessageType = body == null ? "data" : "notification",
                Notification = body == null ? null : new FirebaseNotification { Body = body }
            };
            Host.Run(() =>
            {
                try
                {
                    if (!tokenSent && TokenReceived != null)
                    {
                        tokenSent = true;
                        TokenReceived(null, new TokenReceivedEventArgs(Token));
                    }
                    MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
                }
                catch (Exception ex) { Debug.LogException(ex); }
            });
        }
    }
}
