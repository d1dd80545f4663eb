using Android.App;
using Android.Content;
using Android.Media;

using Android.Util;

using Firebase.Messaging;

using DalreNia.LogError;

using Evnonor.Droid.Global;

namespace Evnonor.Droid.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]

    /// <summary>
    /// Receives Instance ID and Cloud Messaging events with the FirebaseMessagingService. 
    /// The OnMessageReceived is received when notification has been received.
    /// Notification: Android automatically handles displaying the message in the system tray for you when your application is in the background.
    /// It also handles messages that contain a custom data payload in the background.
    /// Data: Behavior when your app receives a data message depends on whether your app is in the foreground or background. 
    /// Foreground: When your app is in the foreground you receive a message object with all the data that was included. It's up to you to do something meaningful with it.
    /// Background: In the background, data message payloads are stored in the Intent extras object passed to the application and you need to programmatically extract them.
    /// </summary>
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        /// <summary>
        /// Called when message is received.
        /// </summary>
        /// <param name="message"></param>
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                // Pull message body out of the template
                Log.Debug(TAG, "From: " + message.From);
                Log.Debug(TAG, "Notification Message Body: " + message.GetNotification().Body);
                SendNotification(message.GetNotification().Body);

            }
            catch (System.Exception ex)
            {
                LogEntryNet log = new LogEntryNet { ProcessName = "Evnonor app", Title = "MyFirebaseMessagingService OnMessageReceived", Message = ex.Message };
                log.ExtendedProperties = new System.Collections.Generic.Dictionary<string, object>() { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } };
                Proxy.LogError(log);
            }
        }
        /// <summary>
        /// Create and show a simple notification containing received FCM message.
        /// </summary>
        /// <param name="messageBody">FCM message body received.</param>
        void SendNotification(string messageBody)
        {
            try
            {
                var intent = new Intent(this, typeof(MainActivity));

                intent.AddFlags(ActivityFlags.ClearTop);
                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

                var notificationBuilder = new Notification.Builder(this)
                                                          .SetSmallIcon(Resource.Drawable.icon_s)
                                                          .SetContentTitle("FCM Message")
                                                          .SetContentText(messageBody)
                                                          .SetAutoCancel(true)
                                                          .SetContentIntent(pendingIntent);

                var notificationManager = NotificationManager.FromContext(this);

                notificationManager.Notify(0, notificationBuilder.Build());
            }
            catch (System.Exception ex)
            {
                LogEntryNet log = new LogEntryNet { ProcessName = "Evnonor app", Title = "MyFirebaseMessagingService OnMessageReceived", Message = ex.Message };
                log.ExtendedProperties = new System.Collections.Generic.Dictionary<string, object>() { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } };
                Proxy.LogError(log);
            }
        }
    }
}
