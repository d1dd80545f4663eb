// Stand-in for the fragments of Mono.Android (Android.App.Fragment, DialogFragment, FragmentManager,
// FragmentTransaction). FragmentCore and FragmentManagerCore hold the lifecycle that these and the support
// library's fragments (Support.cs) share: OnCreate, OnCreateView into the container, OnActivityCreated, OnResume
// and back down to OnDestroy, following the activity (or the parent fragment); a dialog fragment's view goes into
// a dialog shown over the screen. Commit runs the transaction on the UI thread after the current work.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public abstract class FragmentCore : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;
        internal int state;
        internal bool added, created, isDialog;
        internal Activity host;
        internal FragmentManagerCore manager, child;
        internal int containerId;
        internal ViewGroup container;
        internal Dialog dialog;

        public string Tag { get; internal set; }
        public Bundle Arguments { get; set; }
        public View View { get; private set; }
        public bool IsAdded => added && host != null;
        public Resources Resources => AndroidHost.Res.Resources;
        public string GetString(int resId) => Resources.GetString(resId);

        internal FragmentManagerCore ChildCore => child ?? (child = new FragmentManagerCore(host, this));

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) => OnActivityResult(requestCode, (int)resultCode, data);
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

        public void StartActivity(Intent intent) => host.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartForResult(intent, requestCode, this, host);

        internal void DismissDialog()
        {
            dialog?.Hide();
            if (added && manager != null) new TransactionCore(manager).Remove(this).Commit();
        }

        // One step of the lifecycle up (attach and create, view, start, resume) or down.
        internal void Up(FragmentManagerCore m)
        {
            switch (state)
            {
                case Initializing:
                    host = m.Activity;
                    manager = m;
                    // OnCreate here, and OnCreateView and OnActivityCreated below, always get a
                    // null bundle, and SaveState drops the bundles it fills, unlike Android, which
                    // hands saved state back when a fragment is recreated.
                    if (!created) { OnCreate(null); created = true; }
                    break;
                case Created:
                    if (isDialog) dialog = new Dialog(host) { Dismissed = () => { if (added) DismissDialog(); } };
                    container = containerId == 0 ? null : m.FindContainer(containerId, this);
                    View = OnCreateView(new LayoutInflater(host), container, null);
                    if (View != null) container?.AddView(View);
                    OnActivityCreated(null);
                    if (dialog != null && View != null) dialog.SetContentView(View);
                    break;
                case ActivityCreated:
                    dialog?.Show();
                    break;
                case Started:
                    OnResume();
                    break;
            }
            state++;
            child?.MoveAll();
        }

        internal void Down()
        {
            // Going down calls no OnPause, OnStop, OnDestroyView or OnDetach, only OnDestroy at
            // the last step, unlike Android, which calls each of these in turn.
            state--;
            child?.MoveAll();
            if (state == ActivityCreated) dialog?.Hide();
            else if (state == Created)
            {
                if (View != null) container?.RemoveView(View);
                if (dialog != null) { dialog.Dismissed = null; dialog.Hide(); dialog = null; }
                View = null;
                container = null;
            }
            else if (state == Initializing)
            {
                OnDestroy();
                created = false;
                child = null;
                host = null;
            }
        }
    }

    internal sealed class FragmentManagerCore
    {
        internal readonly Activity Activity;
        readonly FragmentCore parent;
        readonly List<FragmentCore> all = new List<FragmentCore>();

        internal FragmentManagerCore(Activity activity, FragmentCore parent) { Activity = activity; this.parent = parent; }

        int HostState => parent != null ? parent.state : Activity.FragmentTarget;

        internal ViewGroup FindContainer(int id, FragmentCore f) =>
            (parent != null ? parent.View?.FindViewById(id) : Activity.FindViewById(id)) as ViewGroup
            ?? throw new ArgumentException("No view found for id 0x" + id.ToString("x") + " (" + AndroidHost.Res.NameOf(id) + ") for fragment " + f.GetType().Name);

        internal void Execute(TransactionCore t)
        {
            if (Activity.IsDestroyed) return;
            foreach (var op in t.Ops)
            {
                if (op.Replace)
                    foreach (var f in all.Where(f => f.added && f.containerId == op.ContainerId && f != op.Fragment)) f.added = false;
                if (op.Remove) { op.Fragment.added = false; continue; }
                if (op.Fragment.added) throw new InvalidOperationException("Fragment already added: " + op.Fragment.GetType().Name);
                if (op.Tag != null) op.Fragment.Tag = op.Tag;
                op.Fragment.containerId = op.ContainerId;
                op.Fragment.added = true;
                all.Remove(op.Fragment);
                all.Add(op.Fragment);
            }
            MoveAll();
        }

        // Brings every fragment to the state its host allows, removed ones down and out.
        internal void MoveAll()
        {
            foreach (var f in all.ToList())
            {
                int target = f.added ? HostState : FragmentCore.Initializing;
                while (f.state < target && f.added) f.Up(this);
                while (f.state > target) f.Down();
                if (!f.added && f.state == FragmentCore.Initializing) all.Remove(f);
            }
        }

        internal void SaveState()
        {
            foreach (var f in all.Where(f => f.added && f.state >= FragmentCore.Created))
            {
                f.OnSaveInstanceState(new Bundle());
                f.child?.SaveState();
            }
        }
    }

    internal sealed class TransactionCore
    {
        internal sealed class Op { public bool Replace, Remove; public int ContainerId; public FragmentCore Fragment; public string Tag; }

        readonly FragmentManagerCore manager;
        internal readonly List<Op> Ops = new List<Op>();
        internal TransactionCore(FragmentManagerCore manager) { this.manager = manager; }

        internal TransactionCore Add(int containerId, FragmentCore f, string tag) { Ops.Add(new Op { ContainerId = containerId, Fragment = f, Tag = tag }); return this; }
        internal TransactionCore Replace(int containerId, FragmentCore f) { Ops.Add(new Op { Replace = true, ContainerId = containerId, Fragment = f }); return this; }
        internal TransactionCore Remove(FragmentCore f) { Ops.Add(new Op { Remove = true, Fragment = f }); return this; }

        internal int Commit()
        {
            MainLoop.Post(() => manager.Execute(this));
            // Always 0, unlike Android, whose commit gives a negative number unless the
            // transaction was added to the back stack.
            return 0;
        }

        internal void CommitNow() => manager.Execute(this);
    }

    public class Fragment : FragmentCore
    {
        public Activity Activity => host;
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { isDialog = true; }
        public Dialog Dialog => dialog;
        public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();
        public void Dismiss() => DismissDialog();
        public void DismissAllowingStateLoss() => DismissDialog();
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentManagerCore core;
        internal FragmentManager(FragmentManagerCore core) { this.core = core; }
        internal FragmentManagerCore Core => core;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(new TransactionCore(core));
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly TransactionCore t;
        internal FragmentTransaction(TransactionCore t) { this.t = t; }
        public FragmentTransaction Add(Fragment fragment, string tag) { t.Add(0, fragment, tag); return this; }
        public int Commit() => t.Commit();
    }
}
