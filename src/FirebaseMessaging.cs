/*
 * Receives Firebase Cloud Messaging callbacks while its object is enabled and keeps the object
 * across scene loads. OnEnable and OnDisable add and remove the same handlers, so a disabled
 * object gets no callbacks.
 */
using Bellarel.StorySign.Core.Manifest;
using Firebase.Messaging;
using System;
using UnityEngine;

public sealed class FirebaseMessaging : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void OnEnable()
    {
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
        Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    void OnDisable()
    {
        Firebase.Messaging.FirebaseMessaging.TokenReceived -= OnTokenReceived;
        Firebase.Messaging.FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("Received Registration Token: " + token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // Shows the body as a Notification popup through the Popup singleton, then logs the sender
        // and message type.
        Popup.Instance.ShowPushNotification(Manifest.PopupMessage.Notification, e.Message.Notification.Body.ToString());
        Debug.Log("Received a new message from: " + e.Message.From + " Message Type : "+e.Message.MessageType);

    }
}
