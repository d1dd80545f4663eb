// Stand-in for Mono.Android's content and system services (Android.Content, .PM, .Res, Android.OS, Android.Net,
// Android.Provider, Android.Database, Android.Webkit, Android.Manifest, Android.Resource): contexts, intents,
// bundles, shared preferences kept as files, the app's resources read from its Resources/ folder, the content
// resolver serving the files the host picked, the package manager reading the app's manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string ActivityService = "activity";

        public virtual Resources Resources => AndroidHost.Res.Resources;
        public virtual Resources.Theme Theme => Resources.AppTheme;
        public virtual Context ApplicationContext => AndroidHost.Application;
        public string PackageName => AndroidHost.PackageName;
        public PackageManager PackageManager => PackageManager.Instance;
        public ContentResolver ContentResolver => ContentResolver.Instance;

        public string GetString(int resId) => Resources.GetString(resId);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case ActivityService: return new ActivityManager();
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => AndroidHost.Launch(intent);
        /// <summary>
        /// Empty body: the intent reaches no receiver here, unlike Android, which delivers a
        /// broadcast to every matching registered receiver.
        /// </summary>
        public virtual void SendBroadcast(Intent intent) { }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, ClearTop = 0x4000000, NewTask = 0x10000000 }

    public enum FileCreationMode { Private = 0 }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { ComponentType = type; }

        public Type ComponentType { get; private set; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        /// <summary>
        /// Extras is never null here, since each intent makes a fresh Bundle, unlike Android, whose
        /// getExtras gives null when no extra was put.
        /// </summary>
        public Bundle Extras { get; } = new Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Extras.Put(name, value); return this; }

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Get(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => Extras.Get(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras.Get<Java.Lang.Object>(name, null);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    // One preferences file, shared_prefs/<name>.xml in the data folder, in Android's format (strings, as the app keeps).
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        internal static readonly Dictionary<string, SharedPreferences> Loaded = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        SharedPreferences(string name)
        {
            file = Path.Combine(AndroidHost.DataDir, "shared_prefs", name + ".xml");
            if (File.Exists(file))
                foreach (var e in XDocument.Load(file).Root.Elements("string")) values[(string)e.Attribute("name")] = e.Value;
        }

        internal static SharedPreferences Open(string name)
        {
            lock (Loaded)
            {
                if (!Loaded.TryGetValue(name, out var prefs)) Loaded[name] = prefs = new SharedPreferences(name);
                return prefs;
            }
        }

        public string GetString(string key, string defValue) { lock (values) return values.TryGetValue(key, out var v) ? v : defValue; }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor Remove(string key) { changes[key] = null; return this; }

            public bool Commit()
            {
                lock (prefs.values)
                {
                    foreach (var kv in changes)
                        if (kv.Value == null) prefs.values.Remove(kv.Key); else prefs.values[kv.Key] = kv.Value;
                    new XDocument(new XElement("map", prefs.values.Select(kv => new XElement("string", new XAttribute("name", kv.Key), kv.Value)))).Save(prefs.file);
                }
                // Commit gives true whenever it returns, because a failed save throws out of Save
                // instead, unlike Android, which returns false when the write fails.
                return true;
            }
        }
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }

    // Serves the files the host picked (ContentStore) as content:// documents, and file:// URIs from the disk.
    public class ContentResolver : Java.Lang.Object
    {
        public const string SchemeContent = "content";
        public const string SchemeFile = "file";
        internal static readonly ContentResolver Instance = new ContentResolver();

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var entry = ContentStore.Find(uri, selection, selectionArgs);
            if (entry == null) return null;
            var columns = projection ?? ContentStore.Columns;
            return new MatrixCursor(columns, columns.Select(c => ContentStore.Value(entry, c)).ToArray());
        }

        public string GetType(Android.Net.Uri uri) => ContentStore.Find(uri, null, null)?.Mime;

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            if (uri.Scheme == SchemeFile) return File.OpenRead(uri.Path);
            var entry = ContentStore.Find(uri, null, null);
            if (entry == null) throw new FileNotFoundException("No content provider: " + uri);
            return File.OpenRead(entry.Path);
        }
    }

    internal static class ContentStore
    {
        internal sealed class Entry { public long Id; public string Path, Mime, DocumentId; }
        static readonly List<Entry> entries = new List<Entry>();
        internal const string Authority = "com.android.providers.media.documents";
        internal static readonly string[] Columns = { "document_id", "_display_name", "_size", "mime_type", "_data", "_id" };

        internal static void Clear() { lock (entries) entries.Clear(); }

        internal static Android.Net.Uri Add(string path, string mime)
        {
            lock (entries)
            {
                var id = entries.Count + 1000;
                var kind = mime.StartsWith("image/") ? "image" : mime.StartsWith("video/") ? "video" : "document";
                entries.Add(new Entry { Id = id, Path = path, Mime = mime, DocumentId = kind + ":" + id });
                return Android.Net.Uri.Parse("content://" + Authority + "/document/" + Uri.EscapeDataString(kind + ":" + id));
            }
        }

        // A picked document by its URI, or by "_id" (the media and downloads tables the app asks for a path).
        internal static Entry Find(Android.Net.Uri uri, string selection, string[] args)
        {
            if (uri.Scheme != ContentResolver.SchemeContent) return null;
            lock (entries)
            {
                if (uri.Authority == Authority) return entries.FirstOrDefault(e => uri.Path.EndsWith("/" + e.DocumentId));
                if (selection != null && selection.Contains("_id") && args?.Length > 0)
                    return entries.FirstOrDefault(e => e.Id.ToString() == args[0]);
                return entries.FirstOrDefault(e => uri.Path.EndsWith("/" + e.Id));
            }
        }

        internal static object Value(Entry e, string column)
        {
            switch (column)
            {
                case "document_id": return e.DocumentId;
                case "_display_name": return System.IO.Path.GetFileName(e.Path);
                case "_size": return new FileInfo(e.Path).Length;
                case "mime_type": return e.Mime;
                case "_data": return e.Path;
                case "_id": return e.Id;
                default: return null;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public int VersionCode { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message) : base(message) { }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AndroidHost.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionCode = AndroidHost.VersionCode, VersionName = AndroidHost.VersionName };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        internal readonly ResourceTable Table;
        internal readonly Theme AppTheme = new Theme();
        internal Resources(ResourceTable table) { Table = table; }

        public class Theme : Java.Lang.Object
        {
            // No theme attributes are known: every attribute resolves to nothing.
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) => false;
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public string GetString(int id) => Table.Value(id, "string");
        public string[] GetStringArray(int id) => Table.Array(id);
        public int GetColor(int id) => Table.Color(id);
    }

    // The app's resource ids (read from its generated Resource class) and values (from Resources/values/*.xml).
    internal sealed class ResourceTable
    {
        readonly Dictionary<int, (string type, string name)> byId = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string, string), int> byName = new Dictionary<(string, string), int>();
        readonly Dictionary<(string, string), XElement> values = new Dictionary<(string, string), XElement>();
        readonly string dir;
        int synthetic = 0x7f7f0000;
        internal readonly Resources Resources;

        internal ResourceTable(Type resourceClass, string dir)
        {
            this.dir = dir;
            Resources = new Resources(this);
            Register(resourceClass, "");
            Register(typeof(Android.Resource), "android:");
            foreach (var file in Directory.GetFiles(Path.Combine(dir, "values"), "*.xml"))
                foreach (var e in XDocument.Load(file).Root.Elements())
                {
                    var type = e.Name.LocalName == "string-array" || e.Name.LocalName == "integer-array" ? "array" : e.Name.LocalName;
                    if (e.Attribute("name") != null) values[(type, (string)e.Attribute("name"))] = e;
                }
        }

        void Register(Type resourceClass, string prefix)
        {
            foreach (var nested in resourceClass.GetNestedTypes())
            {
                var type = prefix + (nested.Name switch { "Animation" => "anim", "Attribute" => "attr", "Dimension" => "dimen", "Boolean" => "bool", _ => nested.Name.ToLowerInvariant() });
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)f.GetValue(null);
                    byId[id] = (type, f.Name);
                    byName[(type, f.Name)] = id;
                }
            }
        }

        internal string NameOf(int id) => byId.TryGetValue(id, out var n) ? n.name : null;
        internal int Find(string type, string name) => byName.TryGetValue((type, name), out var id) ? id
            : byName.FirstOrDefault(kv => kv.Key.Item1 == type && string.Equals(kv.Key.Item2, name, StringComparison.OrdinalIgnoreCase)).Value;
        internal int IdOf(string name) => Find("id", name);

        // "@type/name", "@+id/name", "@android:type/name" -> id (ids the class lacks get one of their own).
        internal int Reference(string value)
        {
            var m = Regex.Match(value ?? "", @"^@\+?(android:)?([a-z]+)/(.+)$");
            if (!m.Success) return 0;
            var type = m.Groups[1].Value + m.Groups[2].Value;
            var id = Find(type, m.Groups[3].Value);
            if (id != 0) return id;
            id = ++synthetic;
            byId[id] = (type, m.Groups[3].Value);
            byName[(type, m.Groups[3].Value)] = id;
            return id;
        }

        XElement Element(int id, string type)
        {
            var name = NameOf(id) ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return values.TryGetValue((type, name), out var e) ? e : throw new Resources.NotFoundException(type + "/" + name);
        }

        internal string Value(int id, string type) => Text(Element(id, type).Value);
        internal string[] Array(int id) => Element(id, "array").Elements("item").Select(i => Text(i.Value)).ToArray();
        internal int Color(int id) => ParseColor(Element(id, "color").Value.Trim());

        // Text of an attribute or an element: a reference is followed, quotes and escapes resolved as aapt does.
        internal string Text(string raw)
        {
            if (raw.StartsWith("@string/") || raw.StartsWith("@android:string/")) return Value(Reference(raw), "string");
            raw = raw.Trim();
            if (raw.Length >= 2 && raw[0] == '"' && raw[raw.Length - 1] == '"') raw = raw.Substring(1, raw.Length - 2);
            else raw = Regex.Replace(raw, @"\s+", " ");
            return Regex.Replace(raw, @"\\(u[0-9a-fA-F]{4}|.)", m => m.Groups[1].Value[0] switch
            {
                'n' => "\n", 't' => "\t", 'u' => ((char)Convert.ToInt32(m.Groups[1].Value.Substring(1), 16)).ToString(),
                _ => m.Groups[1].Value
            });
        }

        internal int ParseColor(string value)
        {
            if (value.StartsWith("@color/")) return Color(Reference(value));
            switch (value)
            {
                case "@android:color/white": return unchecked((int)0xffffffff);
                case "@android:color/black": return unchecked((int)0xff000000);
                case "@android:color/transparent": return 0;
            }
            return Android.Graphics.Color.ParseColor(value).ToArgb();
        }

        internal float Dimension(string value)
        {
            if (value.StartsWith("@dimen/")) return Dimension(Value(Reference(value), "dimen"));
            var m = Regex.Match(value.Trim(), @"^(-?[\d.]+)(dp|dip|sp|px|pt)?$");
            if (!m.Success) return 0;
            var n = float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // sp and pt are scaled by Density just like dp, unlike Android, which scales sp by the
            // font scale and pt by xdpi/72; in and mm fail the pattern above and give 0 here,
            // where Android converts them.
            return m.Groups[2].Value == "px" || m.Groups[2].Value == "" ? n : n * Resources.DisplayMetrics.Density;
        }

        internal string LayoutPath(int id)
        {
            var name = NameOf(id);
            var folder = Path.Combine(dir, "layout");
            var path = Path.Combine(folder, name + ".xml");
            return File.Exists(path) ? path
                : Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name + ".xml", StringComparison.OrdinalIgnoreCase))
                  ?? throw new Resources.NotFoundException("layout/" + name);
        }
    }
}

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        internal void Put(string key, object value) => map[key] = value;
        internal T Get<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public void Clear() => map.Clear();
        public void PutString(string key, string value) => Put(key, value);
        public string GetString(string key) => Get<string>(key, null);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public bool GetBoolean(string key) => Get(key, false);
    }

    public enum BuildVersionCodes { Honeycomb = 11, IceCreamSandwich = 14, Kitkat = 19, Lollipop = 21, M = 23 }

    // A phone of API level 23 (runtime permissions, file:// URIs still allowed in intents).
    public static class Build
    {
        public static readonly string Manufacturer = "Stand-in";
        public static readonly string Hardware = "headless";
        public static readonly string Model = "Android stand-in";

        public static class VERSION
        {
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.M;
        }
    }

    // External storage is the "external" folder of the app's data folder.
    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(AndroidHost.DataDir, "external"));
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        // The app is killed: its activities and dialogs go, as on a device.
        public static void KillProcess(int pid)
        {
            // The pid argument is ignored, so any value ends this app's activities and dialogs,
            // unlike Android, which kills only the process with that pid.
            AndroidHost.Killed = true;
            foreach (var d in AndroidHost.dialogs.ToList()) d.Hide();
            AndroidHost.stack.Clear();
        }
    }

    public class StatFs : Java.Lang.Object
    {
        readonly DriveInfo drive;
        public StatFs(string path) { drive = new DriveInfo(path); }
        public long AvailableBytes => drive.AvailableFreeSpace;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) =>
            new Uri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));

        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
        string Rest => Regex.Replace(text.Substring(text.IndexOf(':') + 1), "[?#].*$", "");
        public string Authority => Rest.StartsWith("//") ? Rest.Substring(2).Split('/')[0] : null;
        string EncodedPath => Rest.StartsWith("//") ? Rest.Substring(2 + Authority.Length) : Rest;
        /// <summary>
        /// For an opaque URI such as mailto:x the path here is the part after the scheme, unlike
        /// Android, whose getPath gives null for a non-hierarchical URI.
        /// </summary>
        public string Path => System.Uri.UnescapeDataString(EncodedPath);
        public override string ToString() => text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
            .Any(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up);
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Never null, since a new NetworkInfo comes each time, unlike Android, which gives null
        /// when there is no active network.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class MediaColumns
        {
            public const string Data = "_data";
            public const string DisplayName = "_display_name";
            public const string Size = "_size";
        }

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
    }

    // A cursor over one row of values.
    internal sealed class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly object[] row;
        int position = -1;
        public MatrixCursor(string[] columns, object[] row) { this.columns = columns; this.row = row; }
        public int Count => 1;
        public bool MoveToFirst() { position = 0; return true; }
        public int GetColumnIndex(string columnName) => System.Array.IndexOf(columns, columnName);
        public int GetColumnIndexOrThrow(string columnName) =>
            GetColumnIndex(columnName) is var i && i >= 0 ? i : throw new ArgumentException("column '" + columnName + "' does not exist");
        object Value(int i) => position == 0 ? row[i] : throw new InvalidOperationException("Index " + position + " requested, with a size of 1");
        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();
        public long GetLong(int columnIndex) => Convert.ToInt64(Value(columnIndex) ?? 0L);
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp",
            ["webp"] = "image/webp", ["pdf"] = "application/pdf", ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ["txt"] = "text/plain",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public static string GetFileExtensionFromUrl(string url)
        {
            var name = Regex.Replace(url ?? "", "[?#].*$", "");
            name = name.Substring(name.LastIndexOf('/') + 1);
            var dot = name.LastIndexOf('.');
            return dot >= 0 && Regex.IsMatch(name, @"^[a-zA-Z_0-9\.\-\(\)\%]+$") ? name.Substring(dot + 1) : "";
        }

        /// <summary>
        /// Only the ten lower-case extensions in the table above are known, so "JPG" or any other
        /// extension gives null here, where Android's own table knows many more types.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) => types.TryGetValue(extension ?? "", out var t) ? t : null;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    // The framework's own resource ids that the app names.
    public static class Resource
    {
        public static class Animation
        {
            public const int SlideInLeft = 0x010a0002;
            public const int SlideOutRight = 0x010a0003;
        }

        public static class Attribute
        {
            public const int SelectableItemBackground = 0x0101045c;
        }
    }
}
