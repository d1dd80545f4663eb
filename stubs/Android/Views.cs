// Stand-in for Mono.Android's views (Android.Views, Android.Views.Animations, Android.Views.InputMethods,
// Android.Util, Android.Text): the view tree with its state and events, focus, sizes from the layout's dp on a
// 1080x1920 screen of density 3, windows, and the LayoutInflater that builds views from the app's layout XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum SoftInput { StateHidden = 2 }

    [Flags]
    public enum WindowManagerFlags { Fullscreen = 0x400, TurnScreenOn = 0x200000 }

    public enum WindowFeatures { NoTitle = 1 }

    [Flags]
    public enum GravityFlags { Center = 17 }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action) { Action = action; }
        public MotionEventActions Action { get; }
    }

    public interface IViewParent { }

    public class InflateException : Java.Lang.Exception
    {
        public InflateException(string message) : base(message) { }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public interface IOnLayoutChangeListener
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        ViewStates visibility;
        readonly List<IOnLayoutChangeListener> layoutListeners = new List<IOnLayoutChangeListener>();
        internal Window window;
        bool focused;

        public View(Context context) : this(context, null) { }
        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr)
        {
            Context = context;
            if (attrs is AttributeSet a)
            {
                if (a["id"] != null) Id = a.Table.Reference(a["id"]);
                visibility = a["visibility"] == "gone" ? ViewStates.Gone : a["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                Enabled = a["enabled"] != "false";
                Focusable = a["focusable"] == "true" || (Focusable && a["focusable"] != "false");
                FocusableInTouchMode = a["focusableInTouchMode"] == "true" || (FocusableInTouchMode && a["focusableInTouchMode"] != "false");
                if (a["layout_width"] != null || a["layout_height"] != null)
                    LayoutParameters = new ViewGroup.MarginLayoutParams(a.Size("layout_width"), a.Size("layout_height"));
                var background = a["background"];
                if (background != null && background.StartsWith("#")) BackgroundColor = Color.ParseColor(background).ToArgb();
                else if (background != null) BackgroundResource = a.Table.Reference(background);
                if (a["tag"] != null) Tag = a.Table.Text(a["tag"]);
            }
        }

        public Context Context { get; }
        public Resources Resources => Context?.Resources ?? AndroidHost.Res.Resources;
        public int Id { get; set; } = NoId;
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public virtual bool Focusable { get; set; }
        public virtual bool FocusableInTouchMode { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }
        public Animation Animation { get; private set; }
        public bool IsAttachedToWindow { get; private set; }

        // For the host: the last background given by resource id or by colour.
        public int BackgroundResource { get; private set; }
        public int? BackgroundColor { get; private set; }

        public ViewStates Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value) return;
                visibility = value;
                if (value != ViewStates.Visible && HasFocus) FindFocused()?.SetFocused(false);
                RequestLayout();
            }
        }

        public bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible) return false;
                    else if (v.Parent == null) return v.window != null && v.IsAttachedToWindow;
                return false;
            }
        }

        public void SetBackgroundResource(int resid) { BackgroundResource = resid; BackgroundColor = null; }
        public void SetBackgroundColor(Color color) { BackgroundColor = color.ToArgb(); BackgroundResource = 0; }
        /// <summary>
        /// Empty: padding is neither stored nor used for sizes. Android keeps it and lays the view
        /// out again.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>
        /// Empty: nothing is drawn in this stub.
        /// </summary>
        public void Invalidate() { }

        // ---- events ----
        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        // A finger down and up on the view, as a device delivers it: touch listeners first, then focus, then click.
        public bool PerformTouch()
        {
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                var args = new TouchEventArgs(false, new MotionEvent(action));
                Touch?.Invoke(this, args);
                if (args.Handled) return true;
            }
            if (!Enabled) return false;
            if (FocusableInTouchMode && !IsFocused) { RequestFocus(); return true; }
            return PerformClick();
        }

        // ---- focus ----
        public bool IsFocused => focused;
        public virtual bool HasFocus => focused;

        internal Window RootWindow
        {
            get
            {
                View v = this;
                while (v.Parent is View p) v = p;
                return v.window;
            }
        }

        internal View FindFocused() => this.Descendants().FirstOrDefault(v => v.focused);

        internal void SetFocused(bool value)
        {
            if (focused == value) return;
            focused = value;
            var w = RootWindow;
            if (w != null) w.Focused = value ? this : w.Focused == this ? null : w.Focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(value));
        }

        public virtual bool RequestFocus()
        {
            // Acts as if the device were always in touch mode, so a view that is focusable but not
            // FocusableInTouchMode never takes focus. On Android such a view can take focus
            // outside touch mode.
            if (!Focusable || !FocusableInTouchMode || !IsShownOrDetached) return false;
            if (focused) return true;
            var w = RootWindow;
            w?.Focused?.SetFocused(false);
            SetFocused(true);
            return true;
        }

        bool IsShownOrDetached => Visibility == ViewStates.Visible && (RootWindow == null || IsShown);

        public void ClearFocus() => SetFocused(false);

        public IBinder WindowToken => IsAttachedToWindow ? RootWindow : null;

        // ---- layout: sizes from the layout's dp, a vertical or horizontal stack for positions ----
        int Spec(bool horizontal)
        {
            var lp = LayoutParameters;
            if (lp == null) return Parent == null ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent;
            return horizontal ? lp.Width : lp.Height;
        }

        internal int Extent(bool horizontal)
        {
            var spec = Spec(horizontal);
            if (spec >= 0) return spec;
            if (spec == ViewGroup.LayoutParams.MatchParent)
                return Parent is View p ? p.Extent(horizontal) : horizontal ? DisplayMetrics.ScreenWidth : DisplayMetrics.ScreenHeight;
            return ContentExtent(horizontal);
        }

        internal int Natural(bool horizontal)
        {
            var spec = Spec(horizontal);
            return spec >= 0 ? spec : ContentExtent(horizontal);
        }

        internal virtual int ContentExtent(bool horizontal) => 0;

        int Offset(bool horizontal)
        {
            if (!(Parent is ViewGroup g) || !g.Stacks(horizontal)) return 0;
            int offset = 0;
            for (int i = 0; i < g.ChildCount && g.GetChildAt(i) != this; i++)
                if (g.GetChildAt(i).Visibility != ViewStates.Gone) offset += g.GetChildAt(i).Extent(horizontal);
            return offset;
        }

        public int Width => Visibility == ViewStates.Gone ? 0 : Extent(true);
        public int Height => Visibility == ViewStates.Gone ? 0 : Extent(false);
        public int Left => Offset(true);
        public int Top => Offset(false);
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        /// <summary>
        /// Same as Top, because this stub has no translation; Android's GetY adds TranslationY.
        /// </summary>
        public float GetY() => Top;

        public void GetLocationOnScreen(int[] location)
        {
            location[0] = 0; location[1] = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                location[0] += v.Left - (v.Parent as View)?.ScrollX ?? 0;
                location[1] += v.Top - (v.Parent as View)?.ScrollY ?? 0;
            }
        }

        public bool GetGlobalVisibleRect(Rect r)
        {
            var at = new int[2];
            GetLocationOnScreen(at);
            r.Set(at[0], at[1], at[0] + Width, at[1] + Height);
            return IsShown;
        }

        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }

        internal static bool layoutPending; // reset by a restart, which drops the posted pass

        public void RequestLayout()
        {
            if (layoutPending || !IsAttachedToWindow) return;
            layoutPending = true;
            MainLoop.Post(LayoutPass);
        }

        // One layout pass over every window: views lay themselves out and layout listeners hear of it.
        static void LayoutPass()
        {
            layoutPending = false;
            var roots = AndroidHost.stack.Select(a => a.Window.DecorView).Concat(AndroidHost.dialogs.Select(d => d.Window.DecorView)).ToList();
            foreach (var v in roots.SelectMany(r => r.Descendants()).ToList())
            {
                v.OnLayoutPass();
                foreach (var l in v.layoutListeners.ToList())
                    l.OnLayoutChange(v, v.Left, v.Top, v.Right, v.Bottom, v.Left, v.Top, v.Right, v.Bottom);
            }
        }

        internal virtual void OnLayoutPass() { }

        public void AddOnLayoutChangeListener(IOnLayoutChangeListener listener) { layoutListeners.Add(listener); RequestLayout(); }

        // ---- attach to a window ----
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }

        internal void DispatchAttached(bool attached)
        {
            foreach (var v in this.Descendants().ToList())
            {
                if (v.IsAttachedToWindow == attached) continue;
                v.IsAttachedToWindow = attached;
                if (attached) v.OnAttachedToWindow(); else v.OnDetachedFromWindow();
            }
            if (attached) RequestLayout();
        }

        // ---- animations: run to their end at once ----
        public void StartAnimation(Animation animation)
        {
            Animation = animation;
            MainLoop.Post(() => animation.RunToEnd());
        }

        public void ClearAnimation() => Animation = null;

        // ---- finding views ----
        public View FindViewById(int id) => this.Descendants().FirstOrDefault(v => v.Id == id && id != NoId);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal static string FirstText(View view) => view?.Descendants().OfType<TextView>().Select(t => t.Text).FirstOrDefault();
    }

    internal static class ViewTree
    {
        // The view and all views under it, depth first.
        public static IEnumerable<View> Descendants(this View view)
        {
            yield return view;
            if (view is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (var v in g.GetChildAt(i).Descendants()) yield return v;
        }
    }

    public class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public override bool HasFocus => base.HasFocus || children.Any(c => c.HasFocus);
        public View FocusedChild => children.FirstOrDefault(c => c.HasFocus);

        internal virtual bool Stacks(bool horizontal) => false;
        internal virtual LayoutParams DefaultParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override int ContentExtent(bool horizontal)
        {
            var sizes = children.Where(c => c.Visibility != ViewStates.Gone).Select(c => c.Natural(horizontal));
            return Stacks(horizontal) ? sizes.Sum() : sizes.DefaultIfEmpty(0).Max();
        }

        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, -1); }
        public void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));

        public virtual void AddView(View child, int index)
        {
            // Android throws IllegalStateException with this message; this stub throws
            // InvalidOperationException.
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (child.LayoutParameters == null) child.LayoutParameters = DefaultParams();
            children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
            child.Parent = this;
            if (IsAttachedToWindow) child.DispatchAttached(true);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            if (!children.Remove(view)) return;
            if (view.HasFocus) view.FindFocused()?.SetFocused(false);
            view.Parent = null;
            if (view.IsAttachedToWindow) view.DispatchAttached(false);
            RequestLayout();
        }

        public virtual void RemoveAllViews() { foreach (var c in children.ToList()) RemoveView(c); }

        public override bool RequestFocus()
        {
            if (Focusable && base.RequestFocus()) return true;
            return children.Any(c => c.Visibility == ViewStates.Visible && c.RequestFocus());
        }
    }

    // A window: the decor view that holds the content, its focus and its attributes.
    public class Window : Java.Lang.Object, IBinder
    {
        internal Window(Context context)
        {
            DecorView = new FrameLayout(context) { window = this };
        }

        public View DecorView { get; }
        internal View Focused;
        public View CurrentFocus => Focused;
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        internal void SetContent(View view)
        {
            var decor = (ViewGroup)DecorView;
            decor.RemoveAllViews();
            decor.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        /// <summary>
        /// Accepts any feature at any time and does nothing. Android throws once content has been
        /// added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public int WindowAnimations { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    // The context of an activity: a context with a theme.
    public class ContextThemeWrapper : ContextWrapper { }

    public class LayoutInflater : Java.Lang.Object
    {
        internal LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var table = AndroidHost.Res;
            var view = Create(XDocument.Load(table.LayoutPath(resource)).Root);
            // With a root and attachToRoot false, the root is ignored here; Android uses it to
            // build the inflated view's layout parameters.
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View Create(XElement e)
        {
            var attrs = new AttributeSet(e, AndroidHost.Res);
            var name = e.Name.LocalName;
            var type = Resolve(name) ?? throw new InflateException("Binary XML file: Error inflating class " + name);
            View view;
            try { view = (View)Activator.CreateInstance(type, Context, attrs); }
            catch (System.Reflection.TargetInvocationException x) { throw new InflateException("Binary XML file: Error inflating class " + name + ": " + x.InnerException.Message); }
            if (view is ViewGroup g)
                foreach (var child in e.Elements()) g.AddView(Create(child));
            return view;
        }

        // Framework views by their XML name, support views by their Java name, the app's views by their C# name.
        static Type Resolve(string name)
        {
            var stand = typeof(View).Assembly;
            if (!name.Contains('.'))
                return new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => stand.GetType(ns + name)).FirstOrDefault(t => t != null);
            var parts = name.Split('.');
            var csharp = string.Join(".", parts.Take(parts.Length - 1).Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)).Append(parts.Last()));
            return AndroidHost.AppAssembly?.GetType(name) ?? stand.GetType(csharp)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator { }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator { }

    public class Transformation : Java.Lang.Object { }

    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public IInterpolator Interpolator { get; set; }
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }

        /// <summary>
        /// Duration, FillAfter and Interpolator play no part: the animation starts, applies one
        /// transformation at time 1, then ends, all in one call.
        /// </summary>
        internal void RunToEnd()
        {
            AnimationStart?.Invoke(this, EventArgs.Empty);
            ApplyTransformation(1f, new Transformation());
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RotateAnimation : Animation
    {
        /// <summary>
        /// Ignores every argument and applies no rotation, unlike Android's RotateAnimation.
        /// </summary>
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    // The attributes of one element of a layout file, by their local names.
    internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly Dictionary<string, string> values;
        internal readonly ResourceTable Table;

        internal AttributeSet(XElement e, ResourceTable table)
        {
            Table = table;
            values = e.Attributes().Where(a => !a.IsNamespaceDeclaration).GroupBy(a => a.Name.LocalName).ToDictionary(g => g.Key, g => g.First().Value);
        }

        internal string this[string name] => values.TryGetValue(name, out var v) ? v : null;

        internal int Size(string name)
        {
            var v = this[name];
            if (v == null || v == "wrap_content") return Android.Views.ViewGroup.LayoutParams.WrapContent;
            if (v == "match_parent" || v == "fill_parent") return Android.Views.ViewGroup.LayoutParams.MatchParent;
            return (int)Table.Dimension(v);
        }
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class DisplayMetrics : Java.Lang.Object
    {
        internal const int ScreenWidth = 1080, ScreenHeight = 1920;
        public int WidthPixels { get; } = ScreenWidth;
        public int HeightPixels { get; } = ScreenHeight;
        public float Density { get; } = 3f;
        public float ScaledDensity { get; } = 3f;
    }

    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
    }

    public static class Log
    {
        /// <summary>
        /// Returns 0, whereas Android returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) { System.Diagnostics.Debug.WriteLine("D/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}
