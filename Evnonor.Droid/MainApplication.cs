/*
 * Sets up process-wide state when the app starts. It picks the service base paths, records device
 * details and installs crash handlers that report through Proxy.LogError. It then registers itself
 * for activity lifecycle callbacks, so the CurrentActivity plugin follows the most recently
 * created, started or resumed activity. The single application instance also holds mutable shared
 * values such as the active image, the active file and the remember-me flag.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using DalreNia;
using Plugin.CurrentActivity;
using Android.Graphics;
using Android.Util;
using System.Collections.Generic;
using Newtonsoft.Json;
using DalreNia.LogError;
using Evnonor.Droid.myActivity;
using Evnonor.Droid.Global;
using Android.Content.PM;
using DalreNia.ModelEntities;

namespace Evnonor.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public static readonly int PHOTO_MAX_SIZE = 600;
        public static readonly int THUMBNAIL_MAX_SIZE_DP = 111;
        public static readonly int CAMERA_MIN_MEMORY_SIZE = 150;
        public static readonly int UPLOAD_FILE_MIN_MEMORY_SIZE = 30;
        public static readonly int UPLOAD_PHOTO_MIN_MEMORY_SIZE = 30;
        public static readonly int VIEW_FILE_MIN_MEMORY_SIZE = 5;
        public static readonly int APP_MIN_MEMORY_SIZE = 50;

        // the values of the genders list
        public static readonly int Male = 1;
        public static readonly int Female = 2;

        public bool RememberMe { get; set; }

        /// <summary>
        /// These paths are not readonly so the constructor can replace them with test endpoints;
        /// because they are static, that replacement applies to every reader in the process.
        /// </summary>
        public static string PATH_REGISTER = "https://payments.service.example/api/register";
        public static string PATH_API = "https://webapi.service.example/api";


        public static readonly bool CACHE_MODE = false;
        public static readonly bool CACHE_MODE_CV = true;

        public DalreNia.ModelEntities.AboutPhone About { get; set; }

        /// <summary>
        /// Reads the version code of this package through the package manager and returns it, or -1
        /// if the package is not found; that failure is logged rather than rethrown.
        /// </summary>
        public int GetAppVersionCode()
        {
            int result = -1;

            try
            {
                PackageInfo info = PackageManager.GetPackageInfo(PackageName, 0);
                result = info.VersionCode;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException ex)
            {
                var log = new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "MainActivity GetAppVersionCode",
                    Message = ex.Message
                };

                log.ExtendedProperties = new Dictionary<string, object>
                    {
                        { "Ex", ex.Message },
                        { "StackTrace", ex.StackTrace }
                    };

                Proxy.LogError(log);
            }


            return result;
        }


        /// <summary>
        /// Xamarin.Android uses this handle constructor to build the managed wrapper for the Java
        /// Application, and it runs before OnCreate, so the test-endpoint switch is already in
        /// place during startup.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
            if (GlobalConstant.TEST_SERVICE)
            {
                PATH_REGISTER = "http://test.service.example/api";
                PATH_API = "http://testwebapi.service.example/api";
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RememberMe = false;

            // The SdkInt enum is cast to its API level number, and deviceName is built as
            // "Manufacturer - Hardware - Model" with the three Build fields joined by " - ".
            int SdkVersion = (int)Android.OS.Build.VERSION.SdkInt;
            var deviceName = Android.OS.Build.Manufacturer + " - " + Android.OS.Build.Hardware + " - " + Android.OS.Build.Model;

            About = new DalreNia.ModelEntities.AboutPhone(SdkVersion, deviceName, "Android");

            // Java-side uncaught exceptions are routed to MynewUncaughtExceptionHandler.
            Java.Lang.Thread.DefaultUncaughtExceptionHandler = new MynewUncaughtExceptionHandler();

            // This handler runs for managed exceptions that reach the Java boundary: it logs the
            // message and stack trace, then kills its own process, so execution does not continue
            // after the log call.
            AndroidEnvironment.UnhandledExceptionRaiser += delegate (object sender, RaiseThrowableEventArgs args)
            {
                var log =
                   new LogEntryNet()
                   {
                       ProcessName = "Evnonor app",
                       Title = "MainApplication error",
                       Message = args.Exception.Message
                   };

                log.ExtendedProperties = new Dictionary<string, object>
                {
                    { "Ex", args.Exception.Message },
                    { "StackTrace", args.Exception.StackTrace }
                };

                Proxy.LogError(log);

                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            };


            // This handler logs only a fixed message, with no exception details, and it does not
            // end the process.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                var log =
                new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "MainApplication error",
                    Message = "a background thread crashes"
                };

                Proxy.LogError(log);
            };

            // Once registered, the OnActivity methods below run for every activity in this
            // process; OnTerminate removes the registration.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            this.UnregisterActivityLifecycleCallbacks(this);
        }

        public Global.MyImage Activeimage { get; set; }
        public Global.MyFile ActiveFile { get; set; }

        /// <summary>
        /// The internal setter means only code in this assembly can assign the height.
        /// </summary>
        public int ThumbnailHeight { get; internal set; }


        #region IActivityLifecycleCallbacks Interface

        /// <summary>
        /// RequestWindowFeature works only before an activity sets its content view, so these
        /// window settings depend on this callback running during the activity's creation step.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
            activity.Window.SetSoftInputMode(SoftInput.StateHidden);
            activity.RequestWindowFeature(WindowFeatures.NoTitle);
            activity.Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);
        }

        /// <summary>
        /// These empty callbacks are required by the interface and intentionally do nothing.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        /// <summary>
        /// Resumed and started also reset the current activity, because returning to an earlier
        /// activity does not run OnActivityCreated again.
        /// </summary>
        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        #endregion
    }
}
