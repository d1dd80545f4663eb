using Android.App;
using Android.Util;

using Firebase.Iid;

using DalreNia.LogError;

using Evnonor.Droid.Global;

namespace Evnonor.Droid.Services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]

    /// <summary>
    /// Registers this FirebaseInstanceIdService to receive Token refreshes for this application. 
    /// Every application must have exactly one instance ID, which is shared across any modules in the same application.
    /// This is important for instance ID based functionality like Google Analytics for Firebase. For example, FCM uses the instance ID to 
    /// generate a token to send to your backend so that FCM can correctly route messages back to the right app instance.
    /// </summary>
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";

        /// <summary>
        /// Called if InstanceID token is updated. This may occur if the security of
        /// the previous token had been compromised. 
		/// Note that this is called when the InstanceID token is initially generated so this is where
		/// you retrieve the token.
        /// </summary>
        public override void OnTokenRefresh()
        {
            try
            {
                // Get updated InstanceID token.
                var refreshedToken = FirebaseInstanceId.Instance.Token;
                SendRegistrationToServer(refreshedToken);
            }
            catch (System.Exception ex)
            {
                LogEntryNet log = new LogEntryNet { ProcessName = "Evnonor app", Title = "MyFirebaseIIDService OnTokenRefresh", Message = ex.Message };
                log.ExtendedProperties = new System.Collections.Generic.Dictionary<string, object>() { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } };
                Proxy.LogError(log);
            }
        }

        void SendRegistrationToServer(string token)
        {
            Proxy.SaveSubscribeToken(new DalreNia.ModelEntities.ScribeToken { Token = token });
        }
    }
}
