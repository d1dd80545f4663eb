// Stand-in for the Android system around the app: the host API that the example and the tests drive.
//
// AndroidHost (namespace Android.App):
//   Start(Assembly app, string dataDir)      reads AndroidManifest.xml and Resources/ beside the running program,
//                                            creates the [Application] class (OnCreate) and starts the MainLauncher
//                                            activity; dataDir holds shared_prefs/ and external/ (external storage).
//                                            Calling it again is a restart: activities and dialogs are dropped.
//   Pump(TimeSpan) / PumpUntil(Func<bool>, TimeSpan) -> bool / RunOnUi(Action) / RunOnUi<T>(Func<T>) / Idle
//                                            the one UI thread: queued work runs on the thread that pumps,
//                                            under a SynchronizationContext, so the app's awaits come back to it.
//                                            An exception the app leaves unhandled goes to
//                                            AndroidEnvironment.UnhandledExceptionRaiser and then out of Pump.
//   TopActivity, Activities, Dialogs, FindView(idName), VisibleViews(), IdName(view), ResourceName(id),
//   ItemText(spinner, position)              what is on the screen.
//   Toasts, Alerts, Snackbars, Notifications, Intents (implicit intents started: browser, file viewer)
//                                            records in order; read and clear them at will.
//   PendingRequest, DeliverPick(path, mime), DeliverCapture(imagePath), CancelRequest()
//                                            the last StartActivityForResult for a pick or a camera capture.
//   PendingPermissions, Grant(), Deny()      the last permission request, answered to who asked.
//   Back(), PushMessage(title, body), RefreshToken(token)
//   All actions go through RunOnUi; view calls made by the host should too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public sealed class ActivityRequest
    {
        public Intent Intent { get; internal set; }
        public int RequestCode { get; internal set; }
        internal object Requester;
        internal Activity Activity;
        public bool IsCapture => Intent.Action == Android.Provider.MediaStore.ActionImageCapture;
    }

    public sealed class PermissionRequest
    {
        public string[] Permissions { get; internal set; }
        public int RequestCode { get; internal set; }
        internal Activity Activity;
    }

    public static class AndroidHost
    {
        public static List<string> Toasts { get; } = new List<string>();
        public static List<AlertDialog> Alerts { get; } = new List<AlertDialog>();
        public static List<Snackbar> Snackbars { get; } = new List<Snackbar>();
        public static List<Notification> Notifications { get; } = new List<Notification>();
        public static List<Intent> Intents { get; } = new List<Intent>();

        public static ActivityRequest PendingRequest { get; private set; }
        public static PermissionRequest PendingPermissions { get; private set; }
        public static Application Application { get; private set; }
        public static Activity TopActivity => stack.LastOrDefault();
        public static IReadOnlyList<Activity> Activities => stack.ToList();
        public static IReadOnlyList<Dialog> Dialogs => dialogs.ToList();
        public static bool Killed { get; internal set; }

        internal static readonly List<Activity> stack = new List<Activity>();
        internal static readonly List<Dialog> dialogs = new List<Dialog>();
        internal static readonly HashSet<string> granted = new HashSet<string>();
        internal static readonly HashSet<string> denied = new HashSet<string>();
        internal static Assembly AppAssembly;
        internal static ResourceTable Res;
        internal static string DataDir, PackageName, VersionName;
        internal static int VersionCode;

        // ---- start ----
        public static void Start(Assembly app, string dataDir)
        {
            MainLoop.Clear();
            View.layoutPending = false;
            foreach (var d in dialogs.ToList()) d.Hide();
            stack.Clear();
            PendingRequest = null;
            PendingPermissions = null;
            Killed = false;
            AppAssembly = app;
            // a new data folder is a new install: its permissions start ungranted
            if (DataDir != Path.GetFullPath(dataDir)) { granted.Clear(); denied.Clear(); }
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(DataDir, "shared_prefs"));
            Directory.CreateDirectory(Path.Combine(DataDir, "external"));
            SharedPreferences.Loaded.Clear();
            AndroidEnvironment.Reset();
            ContentStore.Clear();

            var baseDir = AppContext.BaseDirectory;
            var manifest = XDocument.Load(Path.Combine(baseDir, "AndroidManifest.xml")).Root;
            XNamespace a = "http://schemas.android.com/apk/res/android";
            PackageName = (string)manifest.Attribute("package");
            VersionCode = (int?)manifest.Attribute(a + "versionCode") ?? 1;
            VersionName = (string)manifest.Attribute(a + "versionName");
            var resourceClass = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            Res = new ResourceTable(resourceClass, Path.Combine(baseDir, "Resources"));

            var appType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            RunOnUi(() =>
            {
                Application = appType == null ? new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
                    : (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Application.Context = Application;
                Application.OnCreate();
                var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                Application.StartActivity(new Intent(Application, launcher));
            });
            MainLoop.RunPending();
        }

        // ---- the UI thread ----
        public static bool Idle => MainLoop.Idle;
        public static void Pump(TimeSpan time) => MainLoop.PumpUntil(() => false, time);
        public static bool PumpUntil(Func<bool> condition, TimeSpan timeout) => MainLoop.PumpUntil(condition, timeout);
        public static void RunOnUi(Action action) => MainLoop.Run(action);
        public static T RunOnUi<T>(Func<T> f)
        {
            T result = default(T);
            MainLoop.Run(() => result = f());
            return result;
        }

        // ---- the screen ----
        static IEnumerable<View> Roots()
        {
            var top = TopActivity;
            foreach (var d in dialogs.AsEnumerable().Reverse())
                if (d.Owner == null || d.Owner == top)
                    yield return d.Window.DecorView;
            if (top != null) yield return top.Window.DecorView;
        }

        public static IEnumerable<View> VisibleViews() =>
            Roots().SelectMany(r => r.Descendants()).Where(v => v.IsShown);

        public static View FindView(string idName)
        {
            var id = Res.IdOf(idName);
            return VisibleViews().FirstOrDefault(v => v.Id == id && id != 0);
        }

        public static string IdName(View view) => view.Id == View.NoId ? null : Res.NameOf(view.Id);
        public static string ResourceName(int id) => id == 0 ? null : Res.NameOf(id);

        public static string ItemText(Spinner spinner, int position) =>
            RunOnUi(() => View.FirstText(spinner.Adapter.GetView(position, null, spinner)));

        // ---- activities ----
        internal static void Launch(Intent intent)
        {
            // An implicit intent is only recorded in Intents and starts nothing. Android would
            // resolve it to a matching activity, possibly in another app, or throw
            // ActivityNotFoundException when none matches.
            if (intent.ComponentType == null)
            {
                Intents.Add(intent);
                return;
            }
            MainLoop.Post(() =>
            {
                var previous = TopActivity;
                // ClearTask alone finishes every activity on the stack here. Android honours
                // FLAG_ACTIVITY_CLEAR_TASK only together with FLAG_ACTIVITY_NEW_TASK.
                if ((intent.Flags & ActivityFlags.ClearTask) != 0)
                    foreach (var old in stack.ToList()) old.Finish();
                else if ((intent.Flags & ActivityFlags.ClearTop) != 0)
                {
                    var at = stack.FindIndex(x => x.GetType() == intent.ComponentType);
                    if (at >= 0) foreach (var old in stack.Skip(at).ToList()) old.Finish();
                }
                previous?.PerformPause();
                var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Attach(intent);
                stack.Add(activity);
                activity.PerformCreate();
                activity.PerformStart();
                activity.PerformResume();
                if (previous != null && stack.Contains(previous) && !previous.IsFinishing) previous.PerformStop(true);
            });
        }

        internal static void Finish(Activity activity)
        {
            MainLoop.Post(() =>
            {
                if (!stack.Contains(activity)) return;
                bool wasTop = activity == TopActivity;
                activity.PerformPause();
                stack.Remove(activity);
                if (wasTop) TopActivity?.PerformRestart();
                activity.PerformStop(false);
                activity.PerformDestroy();
                foreach (var d in dialogs.Where(x => x.Owner == activity).ToList()) d.Hide();
                if (PendingRequest?.Activity == activity) PendingRequest = null;
            });
        }

        public static void Back() => RunOnUi(() =>
        {
            if (PendingRequest != null) { Deliver(Result.Canceled, null); return; }
            var top = TopActivity;
            var dialog = dialogs.LastOrDefault(d => d.IsShowing && (d.Owner == null || d.Owner == top));
            if (dialog != null) { if (dialog.Cancelable) dialog.Cancel(); return; }
            top?.OnBackPressed();
        });

        // ---- results of pickers and the camera ----
        internal static void StartForResult(Intent intent, int requestCode, object requester, Activity activity)
        {
            // An explicit activity started for a result is only started here and gets no request
            // record. When it finishes, no OnActivityResult reaches the caller, unlike Android.
            if (intent.ComponentType != null) { activity.StartActivity(intent); return; }
            var effective = intent.Action == Intent.ActionChooser ? (Intent)intent.GetParcelableExtra(Intent.ExtraIntent) : intent;
            PendingRequest = new ActivityRequest { Intent = effective, RequestCode = requestCode, Requester = requester, Activity = activity };
            MainLoop.Post(() => { activity.PerformPause(); activity.PerformStop(true); });
        }

        public static void DeliverPick(string path, string mime)
        {
            var data = new Intent();
            data.SetData(ContentStore.Add(Path.GetFullPath(path), mime));
            RunOnUi(() => Deliver(Result.Ok, data));
        }

        public static void DeliverCapture(string imagePath)
        {
            var output = (Android.Net.Uri)PendingRequest.Intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput);
            Directory.CreateDirectory(Path.GetDirectoryName(output.Path));
            File.Copy(imagePath, output.Path, true);
            RunOnUi(() => Deliver(Result.Ok, null));
        }

        public static void CancelRequest() => RunOnUi(() => Deliver(Result.Canceled, null));

        static void Deliver(Result result, Intent data)
        {
            var request = PendingRequest;
            PendingRequest = null;
            if (request.Requester is FragmentCore f) f.OnActivityResult(request.RequestCode, result, data);
            else request.Activity.DeliverResult(request.RequestCode, result, data);
            // The result reaches the requester before PerformRestart is called. Android calls
            // onActivityResult after the activity restarts and starts, just before onResume.
            if (stack.Contains(request.Activity) && request.Activity == TopActivity) request.Activity.PerformRestart();
        }

        // ---- permissions ----
        // The dangerous permissions (the user grants them at run time); the others come with the install.
        static readonly string[] dangerous = { "CAMERA", "READ_EXTERNAL_STORAGE", "WRITE_EXTERNAL_STORAGE" };

        internal static Permission Check(string permission) =>
            granted.Contains(permission) || !dangerous.Any(d => permission.EndsWith("." + d)) ? Permission.Granted : Permission.Denied;

        internal static void RequestPermissions(string[] permissions, int requestCode, Activity activity)
        {
            var request = new PermissionRequest { Permissions = permissions, RequestCode = requestCode, Activity = activity };
            if (permissions.All(p => Check(p) == Permission.Granted)) MainLoop.Post(() => Answer(request));
            else PendingPermissions = request;
        }

        public static void Grant() => RunOnUi(() => { granted.UnionWith(PendingPermissions.Permissions); Answer(PendingPermissions); });
        public static void Deny() => RunOnUi(() => { denied.UnionWith(PendingPermissions.Permissions); Answer(PendingPermissions); });

        static void Answer(PermissionRequest request)
        {
            if (PendingPermissions == request) PendingPermissions = null;
            request.Activity.OnRequestPermissionsResult(request.RequestCode, request.Permissions, request.Permissions.Select(Check).ToArray());
        }

        // ---- Firebase ----
        static T CreateService<T>() where T : Service
        {
            var type = AppAssembly.GetTypes().First(t => typeof(T).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null);
            var service = (T)Activator.CreateInstance(type);
            service.OnCreate();
            return service;
        }

        public static void PushMessage(string title, string body) =>
            RunOnUi(() => CreateService<Firebase.Messaging.FirebaseMessagingService>()
                .OnMessageReceived(new Firebase.Messaging.RemoteMessage("push", title, body)));

        public static void RefreshToken(string token) => RunOnUi(() =>
        {
            Firebase.Iid.FirebaseInstanceId.Instance.Token = token;
            CreateService<Firebase.Iid.FirebaseInstanceIdService>().OnTokenRefresh();
        });
    }

    // The main looper: one queue, run by whichever thread pumps it, under its SynchronizationContext.
    internal static class MainLoop
    {
        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly Context context = new Context();
        static Thread pumping;

        public static bool OnUiThread => pumping == Thread.CurrentThread;
        public static bool Idle { get { lock (gate) return queue.Count == 0; } }

        public static void Post(Action action)
        {
            lock (gate) { queue.Enqueue(action); Monitor.PulseAll(gate); }
        }

        public static void Clear() { lock (gate) queue.Clear(); }

        static bool RunOne()
        {
            Action action;
            lock (gate)
            {
                if (queue.Count == 0) return false;
                action = queue.Dequeue();
            }
            Execute(action);
            return true;
        }

        static void Execute(Action action)
        {
            var oldThread = pumping;
            var oldContext = SynchronizationContext.Current;
            pumping = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(context);
            try { action(); }
            catch (System.Exception e)
            {
                var args = new RaiseThrowableEventArgs(e);
                AndroidEnvironment.Raise(args);
                if (!args.Handled) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(oldContext);
                pumping = oldThread;
            }
        }

        // Runs the action on the calling thread after the work queued before it.
        public static void Run(Action action)
        {
            if (OnUiThread) { action(); return; }
            bool done = false;
            Post(() => { done = true; action(); });
            while (!done) RunOne();
        }

        public static void RunPending()
        {
            while (RunOne()) { }
        }

        public static bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                while (RunOne()) if (condition()) return true;
                if (condition()) return true;
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return false;
                lock (gate) if (queue.Count == 0) Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
            }
        }
    }
}
