// The host's part: starts the web API's stand-in on a free loopback port and the app on the Android stand-in,
// and acts on the screen as a person would. The terminal (Program) and the tests drive the app through it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using Evnonor.Droid;
using EvnonorServer;

namespace Evnonor.Example
{
    public sealed class Session : IDisposable
    {
        public ApiServer Server { get; }
        public string DataDir { get; }

        int mToasts, mAlerts, mSnackbars, mNotifications, mIntents;

        public Session(int latestVersion = 1, int mustUpdate = 1, TextWriter mailLog = null)
        {
            HttpCounter.Listen();
            // the app's RestSharp calls block pool threads while they wait: give them threads at once, as a device would
            ThreadPool.SetMinThreads(32, 32);
            Server = ApiServer.Start(0, latestVersion, mustUpdate, mailLog);
            MainApplication.PATH_API = Server.ApiUrl;
            MainApplication.PATH_REGISTER = Server.RegisterUrl;
            DataDir = Path.Combine(Path.GetTempPath(), "evnonor-" + Guid.NewGuid().ToString("N"));
            Restart();
        }

        /// <summary>Starts the app afresh on the same data folder, as after the process was killed.</summary>
        public void Restart()
        {
            // what a new process would not remember
            Evnonor.Droid.ModelEntities.LoginModelAccess.ClearLoginModel();
            WelcomeFragment.ClearCache();
            AndroidHost.Start(typeof(MainApplication).Assembly, DataDir);
            Settle();
        }

        /// <summary>Pumps the UI thread until it and the app's HTTP calls have been quiet for a while.</summary>
        public void Settle(int quietMs = 300, int timeoutMs = 30000)
        {
            var watch = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeoutMs && quiet.ElapsedMilliseconds < quietMs)
            {
                AndroidHost.Pump(TimeSpan.FromMilliseconds(20));
                if (!AndroidHost.Idle || HttpCounter.InFlight > 0)
                    quiet.Restart();
            }
        }

        /// <summary>Pumps until the condition holds; false when it did not within the timeout.</summary>
        public bool Until(Func<bool> condition, int timeoutMs = 20000)
        {
            return AndroidHost.PumpUntil(() => AndroidHost.RunOnUi(condition), TimeSpan.FromMilliseconds(timeoutMs));
        }

        public View View(string id)
        {
            return AndroidHost.RunOnUi(() => AndroidHost.FindView(id)) ?? throw new ArgumentException("no view " + id + " on the screen");
        }

        public string Text(string id)
        {
            return AndroidHost.RunOnUi(() => ((TextView)View(id)).Text);
        }

        public bool Shown(string id)
        {
            return AndroidHost.RunOnUi(() => AndroidHost.FindView(id) != null);
        }

        /// <summary>Taps a view by its id name, or a button of the alert on top by its text.</summary>
        public void Tap(string id)
        {
            var alert = AndroidHost.Alerts.LastOrDefault(a => a.IsShowing && a.Buttons.Contains(id));
            if (alert != null && !Shown(id))
                AndroidHost.RunOnUi(() => alert.Press(id));
            else
            {
                var view = View(id);
                AndroidHost.RunOnUi(() => view.PerformTouch());
            }
            Settle();
        }

        public void Type(string id, string text)
        {
            var view = (TextView)View(id);
            AndroidHost.RunOnUi(() => view.Text = text);
            Settle();
        }

        /// <summary>Selects a spinner's item by its position or its text.</summary>
        public void Select(string id, string item)
        {
            var spinner = (Spinner)View(id);
            int position = Enumerable.Range(0, spinner.Adapter.Count)
                .FirstOrDefault(i => string.Equals(AndroidHost.ItemText(spinner, i), item, StringComparison.OrdinalIgnoreCase), -1);
            if (position < 0 && (!int.TryParse(item, out position) || position < 0 || position >= spinner.Adapter.Count))
                throw new ArgumentException("no item " + item + " in " + id);
            AndroidHost.RunOnUi(() => spinner.SetSelection(position));
            Settle();
        }

        static readonly Dictionary<string, string> Mimes = new Dictionary<string, string>
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".pdf", "application/pdf" },
            { ".doc", "application/msword" }, { ".txt", "text/plain" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" }
        };

        /// <summary>Answers the pending pick with a file of this machine.</summary>
        public void Pick(string path)
        {
            if (!File.Exists(path))
                throw new ArgumentException("no file " + path);
            AndroidHost.DeliverPick(path, MimeOf(path));
            Settle();
        }

        /// <summary>The type that a file picker gives for this file, by its extension.</summary>
        public static string MimeOf(string path)
        {
            Mimes.TryGetValue(Path.GetExtension(path).ToLowerInvariant(), out string mime);
            return mime ?? "application/octet-stream";
        }

        /// <summary>Answers the pending camera capture with an image file.</summary>
        public void Photo(string path)
        {
            if (!File.Exists(path))
                throw new ArgumentException("no file " + path);
            AndroidHost.DeliverCapture(path);
            Settle();
        }

        public void Grant() { AndroidHost.Grant(); Settle(); }

        public void Back() { AndroidHost.Back(); Settle(); }

        public void Push(string title, string body) { AndroidHost.PushMessage(title, body); Settle(); }

        public void Token(string token) { AndroidHost.RefreshToken(token); Settle(); }

        /// <summary>The visible views by id name, type, text and state, then what was raised since the last call.</summary>
        public string Screen()
        {
            var text = new StringBuilder(AndroidHost.RunOnUi(() =>
            {
                var screen = new StringBuilder("[" + AndroidHost.TopActivity?.GetType().Name + "]\n");
                foreach (var view in AndroidHost.VisibleViews())
                {
                    string line = Describe(view);
                    if (line != null)
                        screen.Append("  ").Append(line).Append('\n');
                }
                return screen.ToString();
            }));
            News(text, "toast", AndroidHost.Toasts, ref mToasts, t => t);
            News(text, "alert", AndroidHost.Alerts, ref mAlerts, a => a.Title + ": " + a.Message + " [" + string.Join("] [", a.Buttons) + "]");
            News(text, "snackbar", AndroidHost.Snackbars, ref mSnackbars, s => s.Text + " [" + s.ActionText + "]");
            News(text, "notification", AndroidHost.Notifications, ref mNotifications, n => n.ContentTitle + ": " + n.ContentText);
            News(text, "opens", AndroidHost.Intents, ref mIntents, i => i.Action + " " + i.Data);
            if (AndroidHost.PendingRequest != null)
                text.Append(AndroidHost.PendingRequest.IsCapture ? "camera waits for a photo (photo <file>)\n" : "a file is asked for (pick <file>)\n");
            if (AndroidHost.PendingPermissions != null)
                text.Append("asks for " + string.Join(", ", AndroidHost.PendingPermissions.Permissions) + " (grant)\n");
            return text.ToString();
        }

        static void News<T>(StringBuilder text, string kind, List<T> records, ref int seen, Func<T, string> show)
        {
            lock (records)
            {
                for (; seen < records.Count; seen++)
                    text.Append(kind).Append(": ").Append(show(records[seen])).Append('\n');
            }
        }

        static string Describe(View view)
        {
            string id = AndroidHost.IdName(view);
            string type = view.GetType().Name;
            string state = view.Enabled ? "" : " (disabled)";
            switch (view)
            {
                case Spinner spinner:
                    return id + " " + type + " \"" + AndroidHost.ItemText(spinner, spinner.SelectedItemPosition) + "\"" + state;
                case CheckBox box:
                    return id + " " + type + (box.Checked ? " [x] " : " [ ] ") + box.Text + state;
                case TextView textView when id != null || textView.Text.Length > 0:
                    return (id ?? "-") + " " + type + " \"" + textView.Text + "\"" + state;
                case ProgressBar _:
                    return id + " busy";
                case ImageView image when id != null:
                    return id + " " + type + (image.ImageBitmap != null ? " (photo)" : "") + state;
                default:
                    return null;
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(DataDir, true);
        }

        // Counts the HTTP calls in flight, through the runtime's HTTP diagnostics.
        static class HttpCounter
        {
            static int sInFlight, sListening;

            public static int InFlight { get { return Volatile.Read(ref sInFlight); } }

            public static void Listen()
            {
                if (Interlocked.Exchange(ref sListening, 1) == 0)
                    DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
                    {
                        if (listener.Name == "HttpHandlerDiagnosticListener")
                            listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                            {
                                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref sInFlight);
                                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref sInFlight);
                            }));
                    }));
            }

            sealed class Observer<T> : IObserver<T>
            {
                readonly Action<T> mNext;
                public Observer(Action<T> next) { mNext = next; }
                public void OnNext(T value) { mNext(value); }
                public void OnError(Exception error) { }
                public void OnCompleted() { }
            }
        }
    }
}
