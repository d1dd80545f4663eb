// Stand-in for Mono.Android's widgets (Android.Widget): text fields and buttons with their text, colours and
// events, spinners with their adapters and selection, layouts, scroll views, images, check boxes and toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text, ToastLength duration) { this.text = text; Duration = duration; }

        public ToastLength Duration { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId), duration);
        /// <summary>
        /// Show adds the text to AndroidHost.Toasts under a lock instead of putting it on screen as
        /// Android does, and Duration is stored but never used.
        /// </summary>
        public void Show() { lock (AndroidHost.Toasts) AndroidHost.Toasts.Add(text); }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        internal override LayoutParams DefaultParams() => new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        public LinearLayout(Context context) : this(context, null) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = (attrs as AttributeSet)?["orientation"] == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }
        internal override bool Stacks(bool horizontal) => horizontal == (Orientation == Orientation.Horizontal);
        internal override ViewGroup.LayoutParams DefaultParams() =>
            new LayoutParams(Orientation == Orientation.Vertical ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Moves to x, y at once, where Android animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        internal override bool Stacks(bool horizontal) => !horizontal;
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public bool FillViewport { get; set; }
        internal override bool Stacks(bool horizontal) => horizontal;
    }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : this(context, null) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is AttributeSet a)
            {
                if (a["text"] != null) text = a.Table.Text(a["text"]);
                if (a["hint"] != null) Hint = a.Table.Text(a["hint"]);
                if (a["textColor"] != null) CurrentTextColor = a.Table.ParseColor(a["textColor"]);
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        // Setting the text tells the text watchers, as typing does.
        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
            }
        }

        public string Hint { get; set; }
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; private set; } = 42f;
        public int CurrentTextColor { get; private set; } = unchecked((int)0xff000000);
        public int CurrentHintTextColor { get; private set; } = unchecked((int)0xff808080);
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color.ToArgb();
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        /// <summary>
        /// Ignores the flag, whereas Android then displays the text in capitals.
        /// </summary>
        public void SetAllCaps(bool allCaps) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override bool Focusable { get; set; } = true;
        public override bool FocusableInTouchMode { get; set; } = true;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckBox : Button
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Checked = (attrs as AttributeSet)?["checked"] == "true";
        }

        public bool Checked { get; set; }

        // A tap toggles the box, then tells the click listeners.
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // Always returns true, where Android's CompoundButton returns whether a click listener
            // handled the click.
            return true;
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if ((attrs as AttributeSet)?["src"] is string src) ImageResource = ((AttributeSet)attrs).Table.Reference(src);
        }

        // For the host: what the view shows, a bitmap or a resource.
        public Bitmap ImageBitmap { get; private set; }
        public int ImageResource { get; private set; }

        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageResource = 0; }
        public void SetImageResource(int resId) { ImageResource = resId; ImageBitmap = null; }

        /// <summary>
        /// Only a bitmap gives a size: with just a resource set the extent is 0, where Android
        /// measures the resource's drawable.
        /// </summary>
        internal override int ContentExtent(bool horizontal) => ImageBitmap == null ? 0 : horizontal ? ImageBitmap.Width : ImageBitmap.Height;
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        internal event EventHandler Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    public class AdapterView : ViewGroup
    {
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    // A spinner: setting its adapter selects item 0, and a change of selection raises ItemSelected, at once.
    public class Spinner : AdapterView
    {
        ISpinnerAdapter adapter;

        public Spinner(Context context) : this(context, null) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public int SelectedItemPosition { get; private set; } = -1;
        public View SelectedView { get; private set; }

        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= AdapterChanged;
                adapter = value;
                if (adapter is BaseAdapter b) b.Changed += AdapterChanged;
                SelectedItemPosition = -1;
                SelectedView = null;
                if (adapter != null && adapter.Count > 0) Select(0);
            }
        }

        void AdapterChanged(object sender, EventArgs e)
        {
            if (SelectedItemPosition >= adapter.Count) Select(adapter.Count - 1);
            else if (SelectedItemPosition >= 0) SelectedView = adapter.GetView(SelectedItemPosition, SelectedView, this);
        }

        public void SetSelection(int position)
        {
            if (position != SelectedItemPosition) Select(position);
        }

        void Select(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count)
            {
                SelectedItemPosition = -1;
                SelectedView = null;
                return;
            }
            SelectedItemPosition = position;
            SelectedView = adapter.GetView(position, SelectedView, this);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, SelectedView, position, adapter.GetItemId(position)));
        }

        // Tapping a spinner opens its list of items: the host then picks one with SetSelection.
        public override bool PerformClick() => true;
    }
}
