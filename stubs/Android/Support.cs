// Stand-in for the Android support libraries (Android.Support.V4.App|Content|View|Widget, Android.Support.V7.App|Widget,
// Android.Support.Design.Widget): support fragments on the shared fragment lifecycle (Fragments.cs), the view pager
// with its fragment pager adapter, the recycler view, the drawer, the toolbar, permission helpers and the snackbar.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : FragmentCore
    {
        public FragmentActivity Activity => (FragmentActivity)host;
        public FragmentManager ChildFragmentManager => new FragmentManager(ChildCore);
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentManagerCore Core;
        internal FragmentManager(FragmentManagerCore core) { Core = core; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(new TransactionCore(Core));
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly TransactionCore t;
        internal FragmentTransaction(TransactionCore t) { this.t = t; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { t.Replace(containerViewId, fragment); return this; }
        public int Commit() => t.Commit();
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager supportFragmentManager;
        public FragmentManager SupportFragmentManager =>
            supportFragmentManager ?? (supportFragmentManager = new FragmentManager(new FragmentManagerCore(this, null)));

        internal override IEnumerable<FragmentManagerCore> Managers
        {
            get
            {
                foreach (var m in base.Managers) yield return m;
                if (supportFragmentManager != null) yield return supportFragmentManager.Core;
            }
        }
    }

    // Each page is the adapter's fragment, added to the pager when shown and removed (its state saved) when not.
    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager fm;
        public FragmentStatePagerAdapter(FragmentManager fm) { this.fm = fm; }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var f = GetItem(position);
            // Committed at once here; the support library batches a page's add and remove into one
            // transaction that it commits in FinishUpdate.
            new TransactionCore(fm.Core).Add(container.Id, f, null).CommitNow();
            return f;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var f = (Fragment)@object;
            if (!f.IsAdded) return;
            // The state goes into a new bundle that is then dropped, and GetItem builds a fresh
            // fragment the next time the page is shown. The support library instead keeps each
            // page's saved state and restores it when the page comes back.
            f.OnSaveInstanceState(new Bundle());
            new TransactionCore(fm.Core).Remove(f).CommitNow();
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            AndroidHost.RequestPermissions(permissions, requestCode, activity);

        // True once the user has denied the permission.
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) =>
            AndroidHost.denied.Contains(permission) && AndroidHost.Check(permission) != Permission.Granted;
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => AndroidHost.Check(permission);
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int POSITION_UNCHANGED = -1;
        public const int POSITION_NONE = -2;
        internal event Action Changed;

        public abstract int Count { get; }
        public virtual int GetItemPosition(Java.Lang.Object @object) => POSITION_UNCHANGED;
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object);
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    // Shows the page at CurrentItem once laid out; a change of page or of data set is applied at once.
    public class ViewPager : ViewGroup
    {
        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels;
            }
            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }

        PagerAdapter adapter;
        int current;
        Java.Lang.Object shown;
        int shownPosition;
        bool laidOut;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Changed -= DataSetChanged;
                    if (shown != null) adapter.DestroyItem(this, shownPosition, shown);
                    shown = null;
                }
                adapter = value;
                current = 0;
                if (adapter == null) return;
                adapter.Changed += DataSetChanged;
                if (laidOut) Populate(); else RequestLayout();
            }
        }

        public int CurrentItem
        {
            get => current;
            set
            {
                if (adapter == null || adapter.Count == 0) return;
                value = Math.Max(0, Math.Min(value, adapter.Count - 1));
                bool changed = value != current;
                bool smooth = changed && laidOut; // once laid out, a device scrolls to the page: settling, selected, then idle
                current = value;
                if (laidOut) Populate();
                if (smooth) PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(2));
                if (changed) Selected();
                if (smooth) Android.App.MainLoop.Post(() => PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(0)));
            }
        }

        void Selected() => PageSelected?.Invoke(this, new PageSelectedEventArgs(current));

        internal override void OnLayoutPass()
        {
            if (laidOut) return;
            laidOut = true;
            Populate();
        }

        /// <summary>
        /// Only the page at CurrentItem is ever instantiated. The support ViewPager, by default,
        /// also keeps one page on each side of the current one alive.
        /// </summary>
        void Populate()
        {
            if (adapter == null || (shown != null && shownPosition == current)) return;
            if (shown != null) adapter.DestroyItem(this, shownPosition, shown);
            shown = null;
            if (adapter.Count == 0) return;
            shownPosition = current;
            shown = adapter.InstantiateItem(this, current);
        }

        void DataSetChanged()
        {
            if (shown != null)
            {
                var position = adapter.GetItemPosition(shown);
                if (position == PagerAdapter.POSITION_NONE)
                {
                    adapter.DestroyItem(this, shownPosition, shown);
                    shown = null;
                }
                else if (position >= 0 && position != shownPosition)
                {
                    if (current == shownPosition) current = position;
                    shownPosition = position;
                }
            }
            int item = Math.Max(0, Math.Min(current, adapter.Count - 1));
            bool changed = item != current;
            current = item;
            if (laidOut) Populate();
            if (changed) Selected();
        }
    }
}

namespace Android.Support.V4.View.Animation
{
    // The app imports this namespace for its interpolators and uses none.
    public class FastOutSlowInInterpolator : Java.Lang.Object, Android.Views.Animations.IInterpolator { }
}

namespace Android.Support.V4.Widget
{
    // The first child is the content, the others the drawers.
    public class DrawerLayout : ViewGroup
    {
        public interface IDrawerListener
        {
            void OnDrawerClosed(Android.Views.View drawerView);
            void OnDrawerOpened(Android.Views.View drawerView);
            void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
        }

        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        bool open;

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        Android.Views.View Drawer => GetChildAt(1);
        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);
        /// <summary>
        /// The gravity is ignored, and one flag covers every drawer; the support library checks the
        /// drawer at that gravity.
        /// </summary>
        public bool IsDrawerOpen(int gravity) => open;

        /// <summary>
        /// Opens at once with a single slide offset of 1 followed by the opened callback. The
        /// support library animates the drawer, reporting many slide offsets before OnDrawerOpened.
        /// </summary>
        public void OpenDrawer(int gravity)
        {
            if (open) return;
            open = true;
            foreach (var l in listeners.ToList()) { l.OnDrawerSlide(Drawer, 1f); l.OnDrawerOpened(Drawer); }
        }

        public void CloseDrawers()
        {
            if (!open) return;
            open = false;
            foreach (var l in listeners.ToList()) { l.OnDrawerSlide(Drawer, 0f); l.OnDrawerClosed(Drawer); }
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        /// <summary>
        /// Empty in this stub: the toolbar does not become the action bar, as it does in the
        /// support library.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { }
    }

    // Tapping the toolbar's navigation button opens or closes the drawer.
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout,
            Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            toolbar.NavigationClick += (s, e) =>
            {
                if (drawerLayout.IsDrawerOpen(0)) drawerLayout.CloseDrawers(); else drawerLayout.OpenDrawer(0);
            };
        }

        public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
        public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
        public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
        /// <summary>
        /// Empty in this stub; in the support library it syncs the navigation icon with the
        /// drawer's state.
        /// </summary>
        public void SyncState() { }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler NavigationClick;

        // For the host: a tap on the navigation button.
        public void PerformNavigationClick() => NavigationClick?.Invoke(this, EventArgs.Empty);
    }

    // Creates and binds a view holder for every item (a list inside a scroll view shows all of them).
    public class RecyclerView : ViewGroup
    {
        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView view;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public void NotifyItemInserted(int position) => view?.Insert(position);
            public void NotifyItemRemoved(int position) => view?.RemoveAt(position);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView) { ItemView = itemView; }
            public Android.Views.View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        readonly List<ViewHolder> holders = new List<ViewHolder>();
        Adapter adapter;
        LayoutManager layout;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override bool Stacks(bool horizontal) => !horizontal;
        public void SetLayoutManager(LayoutManager layout) { this.layout = layout; BindAll(); }

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null) this.adapter.view = null;
            holders.Clear();
            RemoveAllViews();
            this.adapter = adapter;
            if (adapter != null) adapter.view = this;
            BindAll();
        }

        ViewHolder Create(int position) => adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));

        void BindAll()
        {
            if (adapter == null || layout == null) return;
            while (holders.Count > adapter.ItemCount) RemoveAt(holders.Count - 1);
            for (int i = 0; i < adapter.ItemCount; i++)
            {
                if (i == holders.Count) { holders.Add(Create(i)); AddView(holders[i].ItemView); }
                adapter.OnBindViewHolder(holders[i], i);
            }
        }

        void Insert(int position)
        {
            if (layout == null) return;
            var holder = Create(position);
            holders.Insert(position, holder);
            AddView(holder.ItemView, position);
            adapter.OnBindViewHolder(holder, position);
        }

        void RemoveAt(int position)
        {
            if (position < 0 || position >= holders.Count) return;
            RemoveView(holders[position].ItemView);
            holders.RemoveAt(position);
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        readonly Android.Views.View view;
        Action<Android.Views.View> action;

        Snackbar(Android.Views.View view, string text) { this.view = view; Text = text; }

        // For the host: what the bar says, its action's label, and a tap on the action.
        public string Text { get; }
        public string ActionText { get; private set; }

        /// <summary>
        /// The duration is ignored and nothing appears on screen; Show only records the bar for the
        /// host.
        /// </summary>
        public static Snackbar Make(Android.Views.View view, int resId, int duration) => new Snackbar(view, view.Resources.GetString(resId));

        public Snackbar SetAction(int resId, Action<Android.Views.View> listener)
        {
            ActionText = view.Resources.GetString(resId);
            action = listener;
            return this;
        }

        public void Show() { lock (AndroidHost.Snackbars) AndroidHost.Snackbars.Add(this); }
        public void PerformAction() => action?.Invoke(view);
    }
}
