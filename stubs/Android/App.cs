// Stand-in for Mono.Android's application layer (Android.App, Android.Runtime): the application, activities with
// their lifecycle and windows, services, dialogs and alert dialogs shown over the screen, notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(System.Exception e) { Exception = e; }
        public System.Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        // Raised for an exception that the app's code on the UI thread leaves unhandled.
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
        internal static void Raise(RaiseThrowableEventArgs args) => UnhandledExceptionRaiser?.Invoke(null, args);
        internal static void Reset() => UnhandledExceptionRaiser = null;
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }

        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static Android.Content.Context Context { get; internal set; }
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);
        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var c in AndroidHost.Application?.callbacks.ToList() ?? new List<IActivityLifecycleCallbacks>()) call(c);
        }
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>
        /// The value is derived here from the runtime's maximum heap in megabytes, so a 512 MB
        /// limit gives 512, capped at int.MaxValue. Android instead reports the device's configured
        /// per-app memory class.
        /// </summary>
        public int MemoryClass => (int)Math.Min(int.MaxValue, Java.Lang.Runtime.GetRuntime().MaxMemory() / 1048576L);
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum State { Initial, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal State state;
        FragmentManager fragmentManager;

        public Intent Intent { get; set; }
        public Window Window { get; private set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => state == State.Destroyed;
        public Application Application => AndroidHost.Application;
        public View CurrentFocus => Window.CurrentFocus;
        public FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(new FragmentManagerCore(this, null)));

        internal virtual IEnumerable<FragmentManagerCore> Managers
        {
            get { if (fragmentManager != null) yield return fragmentManager.Core; }
        }

        // The highest state the activity lets its fragments reach.
        internal int FragmentTarget => state switch
        {
            State.Created => FragmentCore.ActivityCreated, State.Started => FragmentCore.Started, State.Paused => FragmentCore.Started,
            State.Resumed => FragmentCore.Resumed, State.Stopped => FragmentCore.ActivityCreated, _ => FragmentCore.Initializing
        };

        internal void Attach(Intent intent)
        {
            Intent = intent;
            Window = new Window(this);
            Window.DecorView.DispatchAttached(true);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
            foreach (var m in Managers) m.SaveState();
            Application.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        // ---- lifecycle, driven by the system (AndroidHost) ----
        void Move() { foreach (var m in Managers.ToList()) m.MoveAll(); }
        /// <summary>
        /// OnCreate always receives null here and OnRestoreInstanceState is never called, unlike
        /// Android, which passes the saved bundle when it recreates an activity.
        /// </summary>
        internal void PerformCreate() { state = State.Created; OnCreate(null); Move(); }
        internal void PerformStart() { OnStart(); state = State.Started; Move(); }
        internal void PerformResume() { OnResume(); state = State.Resumed; Move(); }

        internal void PerformPause()
        {
            if (state != State.Resumed) return;
            state = State.Paused;
            Move();
            OnPause();
        }

        internal void PerformStop(bool saveState)
        {
            if (state != State.Paused && state != State.Started) return;
            // The bundle filled by OnSaveInstanceState is dropped in this stub, so nothing saved
            // reaches a later activity, unlike Android.
            if (saveState) OnSaveInstanceState(new Bundle());
            state = State.Stopped;
            Move();
            OnStop();
        }

        internal void PerformRestart()
        {
            if (state == State.Stopped) { OnRestart(); PerformStart(); }
            if (state == State.Started || state == State.Paused) PerformResume();
        }

        internal void PerformDestroy()
        {
            state = State.Destroyed;
            Move();
            OnDestroy();
            Window.DecorView.DispatchAttached(false);
        }

        // ---- the app's calls ----
        public void SetContentView(int layoutResID) => SetContentView(new LayoutInflater(this).Inflate(layoutResID, null, false));
        public void SetContentView(View view) => Window.SetContent(view);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidHost.Finish(this);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartForResult(intent, requestCode, this, this);

        public void RunOnUiThread(Action action)
        {
            if (MainLoop.OnUiThread) action(); else MainLoop.Post(action);
        }

        /// <summary>
        /// This does nothing in the stub, which runs no animations, whereas Android applies the
        /// given enter and exit animations.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public bool RequestWindowFeature(WindowFeatures featureId) => Window.RequestFeature(featureId);

        public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) =>
            ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
    }

    // A dialog window over an activity: the host finds it in AndroidHost.Dialogs while it shows.
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Android.Content.Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        public Android.Content.Context Context { get; }
        public Activity Owner => Context as Activity;
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        internal Action Dismissed;

        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetContentView(View view) => Window.SetContent(view);

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            AndroidHost.dialogs.Add(this);
            Window.DecorView.DispatchAttached(true);
        }

        public void Hide()
        {
            if (!IsShowing) return;
            IsShowing = false;
            AndroidHost.dialogs.Remove(this);
            Window.DecorView.DispatchAttached(false);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            Hide();
            Dismissed?.Invoke();
        }

        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        const int ButtonPositive = -1;
        readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        AlertDialog(Android.Content.Context context) : base(context) { }

        // For the host: what the alert says, its buttons (positive, negative, neutral) and a way to press one.
        public string Title { get; private set; }
        public string Message { get; private set; }
        public IReadOnlyList<string> Buttons => buttons.Values.Select(b => b.text).ToList();

        public void Press(string buttonText)
        {
            var button = buttons.First(b => b.Value.text == buttonText);
            button.Value.handler?.Invoke(this, new DialogClickEventArgs(button.Key));
            Dismiss();
        }

        public override void Show()
        {
            if (!IsShowing) AndroidHost.Alerts.Add(this);
            base.Show();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Android.Content.Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons[ButtonPositive] = (text, handler); return this; }
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        /// <summary>
        /// Context, request code and flags are ignored here, so OneShot has no effect and each call
        /// gives a new object, whereas Android matches and reuses pending intents by these values.
        /// </summary>
        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    public class Notification : Java.Lang.Object
    {
        // For the host: what the notification shows.
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public int SmallIcon { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public int Id { get; internal set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            public Builder(Android.Content.Context context) { }
            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string title) { n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { n.ContentText = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Notification Build() => n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager FromContext(Android.Content.Context context) => new NotificationManager();

        /// <summary>
        /// A second Notify with the same id adds another record here, whereas Android replaces the
        /// notification already posted under that id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            lock (AndroidHost.Notifications) AndroidHost.Notifications.Add(notification);
        }
    }
}
