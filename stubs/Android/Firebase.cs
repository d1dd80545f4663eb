// Stand-in for Firebase Cloud Messaging (Firebase.Messaging, Firebase.Iid) and Plugin.CurrentActivity: the services the
// host calls with a pushed message or a new token (AndroidHost.PushMessage, RefreshToken), and the current activity.
using Android.App;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }

        readonly Notification notification;

        // A message with a notification part (title, body); with neither it is a data message.
        public RemoteMessage(string from, string title, string body)
        {
            From = from;
            if (title != null || body != null) notification = new Notification(title, body);
        }

        public string From { get; }
        public Notification GetNotification() => notification;
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token { get; internal set; }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        sealed class Current_ : ICurrentActivity
        {
            public Activity Activity { get; set; }
        }

        public static ICurrentActivity Current { get; } = new Current_();
    }
}
