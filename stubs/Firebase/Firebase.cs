// Stand-in for the Firebase Unity SDK: the app check answers available, analytics events are logged,
// messaging never receives a token or a message (there is no Firebase service here).
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available = 0, UnavailableOther = 1 }

    public sealed class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation when the task ends (Unity's main thread is not special here).</summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) => task.ContinueWith(continuation);
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Console.Error.WriteLine("analytics: " + name);
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string From { get; set; }
        public string MessageId { get; set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; set; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
