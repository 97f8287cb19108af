/*
 * Checks Firebase dependencies when the component starts. Once the check completes, on the main
 * thread, it subscribes handlers to the messaging token and message events only if the status is
 * Available; otherwise it logs the status. The handlers only log the received token, the sender
 * and the message id.
 */
using UnityEngine;
using Firebase;
using Firebase.Messaging;
using Firebase.Extensions;

using UnityEngine.UI;
using App.Localization;

public class FirebaseInit : MonoBehaviour
{
    void Start()
    {
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                SubscribeMessaging();
            }
            else
            {
                UnityEngine.Debug.LogError(StringResources.GetString12() + dependencyStatus);
                // Firebase Unity SDK is not safe to use here.
            }
        });
    }

    public void SubscribeMessaging()
    {
        // These are static events and += adds a new delegate each time, so calling this twice
        // registers each handler twice.
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
        Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
    }
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        UnityEngine.Debug.LogError(StringResources.GetString9() + token.Token);
    }
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        UnityEngine.Debug.LogError(StringResources.GetString10() + e.Message.From);
        UnityEngine.Debug.LogError(StringResources.GetString11() + e.Message.MessageId);
    }
}
