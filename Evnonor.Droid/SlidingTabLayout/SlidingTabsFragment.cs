/*
 * Hosts a ViewPager of fragment pages with the SlidingTabScrollView above it, and drops the spouse
 * or children page when the login data says to. OnCreateView inflates the page layout, plus a
 * separate tab layout whose four LinearLayouts become the tabs. OnActivityCreated needs both: it
 * builds the adapter, attaches it to the pager and the tab bar, populates the tabs and then
 * removes pages. MyPagerAdapter keeps Count in step with removals through two skip flags and
 * stores removed fragments by key so they can be put back at their position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.View.Animation;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Evnonor.Droid.ModelEntities;

using DalreNia.LogError;

namespace Evnonor.Droid.SlidingTabLayout
{
	public class SlidingTabsFragment : Android.Support.V4.App.Fragment
	{
		public ObservableCollection<Android.Support.V4.App.Fragment> Fragments { get; set; }
		public ViewPager Pager { get; set; }
		public View view { get; set; }
		MyPagerAdapter pageAdapter { get; set; }
		public SlidingTabScrollView Tabs { get; set; }

		/// <summary>
		/// Inflated without being attached to the container; its four LinearLayouts are moved into
		/// the tab strip in OnActivityCreated.
		/// </summary>
		View viewTabs;
		public SlidingTabsFragment(ObservableCollection<Android.Support.V4.App.Fragment> fragments)
		{
			Fragments = fragments;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate(Resource.Layout.fragment_sample, container, false);
			Pager = view.FindViewById<ViewPager>(Resource.Id.viewpager);
			Tabs = view.FindViewById<SlidingTabScrollView>(Resource.Id.sliding_tabs);

			// attachToRoot is false because PopulateTabStrip later detaches these views from this
			// layout and reparents them.
			viewTabs = inflater.Inflate(Resource.Layout.tabview, container, false);
			var text1 = viewTabs.FindViewById<TextView>(Resource.Id.text1);
			text1.Typeface = Global.FontsAccess.MainFont;
			var text2 = viewTabs.FindViewById<TextView>(Resource.Id.text2);
			text2.Typeface = Global.FontsAccess.MainFont;
			var text3 = viewTabs.FindViewById<TextView>(Resource.Id.text3);
			text3.Typeface = Global.FontsAccess.MainFont;
			var text4 = viewTabs.FindViewById<TextView>(Resource.Id.text4);
			text4.Typeface = Global.FontsAccess.MainFont;
			return view;
		}

		/// <summary>
		/// The order matters: the adapter must be on the pager before Tabs.ViewPager is set,
		/// because PopulateTabStrip reads the adapter's Count, and the tabs must be populated
		/// before HideTab reads mShowTab.
		/// </summary>
		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			try
			{
				pageAdapter = new MyPagerAdapter(ChildFragmentManager, Fragments);
				pageAdapter.SetPager(Pager);
				Pager.Adapter = pageAdapter;
				Tabs.ViewPager = Pager;
				Android.Graphics.Color ColHeadBack1 = new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.EvnonorRed));

				var viewcollection = new ObservableCollection<View>();
				var textView1 = viewTabs.FindViewById<LinearLayout>(Resource.Id.LinearLayout1);
				viewcollection.Add(textView1);
				var textView2 = viewTabs.FindViewById<LinearLayout>(Resource.Id.LinearLayout2);
				viewcollection.Add(textView2);
				var textView3 = viewTabs.FindViewById<LinearLayout>(Resource.Id.LinearLayout3);
				viewcollection.Add(textView3);
				var textView4 = viewTabs.FindViewById<LinearLayout>(Resource.Id.LinearLayout4);
				viewcollection.Add(textView4);
				Tabs.PopulateTabStrip(viewcollection, ColHeadBack1);
				// The page and the tab are removed together; the adapter drops pager position 1,
				// while the tab bar only hides tab 1, so tab tags stay original indexes.
				if (!Evnonor.Droid.ModelEntities.LoginModelAccess.Instance.InstanceLoginData.ShowSpouse)
				{
					pageAdapter.RemoveSpouseFragment(this);
					Tabs.HideTab(1);
				}
				// Runs after the spouse check, so RemoveChildFragment sees mSkipSpouse and uses
				// pager position 1 instead of 2 when the spouse page is gone.
				if (!Evnonor.Droid.ModelEntities.LoginModelAccess.Instance.InstanceLoginData.ShowChildren)
				{
					pageAdapter.RemoveChildFragment(this);
					Tabs.HideTab(2);
				}

			}
			catch (Exception ex)
			{
				// Setup failures are logged and swallowed, leaving only the steps that ran before
				// the failure in effect.
				LogEntryNet log = new LogEntryNet()
				{
					ProcessName = "Evnonor app",
					Title = "SlidingTabsFragment OnActivityCreated",

					Message = ex.Message,
					ExtendedProperties = new Dictionary<string, object>
					{
						{"Ex", ex.Message },
						{"StackTrace", ex.StackTrace }
					}
				};
				Global.Proxy.LogError(log);
			}
		}

		public void NotifyDataSetChanged(List<Android.Support.V4.App.Fragment> newFragments)
		{
			// Because GetItemPosition returns POSITION_NONE, this makes the pager recreate every
			// page.
			Pager.Adapter.NotifyDataSetChanged();
		}

		public MyPagerAdapter getListAdapter()
		{
			return pageAdapter;
		}
	}

	public class MyPagerAdapter : FragmentStatePagerAdapter
	{
		/// <summary>
		/// Each flag is true while its page is removed, and Count subtracts one for each.
		/// </summary>
		bool mSkipSpouse, mSkipChild;
		ViewPager Pager;
		int mFragmentCount;
		/// <summary>
		/// Fragments taken out by RemoveFragment, keyed "spouse" or "child", for AddFragment to
		/// reinsert.
		/// </summary>
		Dictionary<String, Android.Support.V4.App.Fragment> mRemovedFragments;

		public ObservableCollection<Android.Support.V4.App.Fragment> Fragments { get; private set; }
		public MyPagerAdapter(FragmentManager fm, ObservableCollection<Android.Support.V4.App.Fragment> fragments) : base(fm)
		{
			Fragments = fragments;
			if (fragments != null) { mFragmentCount = fragments.Count; }
			mSkipSpouse = false;
			mSkipChild = false;
			mRemovedFragments = new Dictionary<string, Android.Support.V4.App.Fragment>();
		}

		public void SetPager(ViewPager pager)
		{
			Pager = pager;
		}

		/// <summary>
		/// Derived from the skip flags rather than from Fragments.Count, so Fragments must hold at
		/// least this many items for GetItem; with the spouse page skipped, the count is 3.
		/// </summary>
		public override int Count
		{
			get
			{
				int i = 4;
				if (mSkipSpouse) i--;
				if (mSkipChild) i--;
				return i;
			}
		}

		public override Android.Support.V4.App.Fragment GetItem(int position)
		{
			return Fragments[position];
		}

		/// <summary>
		/// Takes out the fragment at a pager position and stores it under key, overwriting any
		/// earlier entry. It returns false and changes nothing when position is past the end.
		/// </summary>
		public bool RemoveFragment(String key, int position, SlidingTabsFragment mSlidingTabsFragment)
		{
			if (Fragments.Count > position)
			{
				Android.Support.V4.App.Fragment f = Fragments[position];
				mRemovedFragments[key] = f;
				Fragments.RemoveAt(position);
				//// Just the page Not the Tab
				NotifyDataSetChanged();
				return true;
			}
			return false;
		}

		public void RemoveSpouseFragment(SlidingTabsFragment mSlidingTabsFragment)
		{
			// The guard makes repeated calls no-ops; the spouse page is always taken from position
			// 1.
			if (mSkipSpouse) return;
			mSkipSpouse = true;
			int position = 1;
			RemoveFragment("spouse", position, mSlidingTabsFragment);
		}

		public void AddSpouseFragment()
		{
			if (!mSkipSpouse) return;
			mSkipSpouse = false;
			int position = 1;
			AddFragment("spouse", position);
		}

		public void RemoveChildFragment(SlidingTabsFragment mSlidingTabsFragment)
		{
			if (mSkipChild) return;
			mSkipChild = true;
			// The child page sits at position 2, or at 1 once the spouse page before it is gone.
			if (mSkipSpouse)
				RemoveFragment("child", 1, mSlidingTabsFragment);
			else
				RemoveFragment("child", 2, mSlidingTabsFragment);
		}

		public void AddChildFragment()
		{
			if (!mSkipChild) return;
			mSkipChild = false;
			if (mSkipSpouse)
				AddFragment("child", 1);
			else
				AddFragment("child", 2);
		}

		/// <summary>
		/// Reinserts the stored fragment at position and refreshes the pages; it returns false when
		/// nothing was stored under key.
		/// </summary>
		public bool AddFragment(String key, int position)
		{
			if (mRemovedFragments.ContainsKey(key) && !String.IsNullOrEmpty(key))
			{
				Android.Support.V4.App.Fragment f = mRemovedFragments[key];
				Fragments.Insert(position, f);
				mFragmentCount = Fragments.Count;
				NotifyDataSetChanged();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reporting every page as gone makes NotifyDataSetChanged destroy and rebuild all pages,
		/// which keeps positions right after an insert or removal shifts them.
		/// </summary>
		public override int GetItemPosition(Java.Lang.Object objectValue)
		{
			return POSITION_NONE;
		}

		/// <summary>
		/// Returns false for a SpouseInfo while the spouse page is skipped, or for a Child while
		/// the child page is skipped, and true otherwise.
		/// </summary>
		bool CheckIsObjectInHistory(Java.Lang.Object objectValue)
		{
			//// true si elle est bien dans l'histo
			if ((mSkipSpouse && objectValue is SpouseInfo) || (mSkipChild && objectValue is Evnonor.Droid.Fragments.Child)) return false;
			return true;
		}
	}

}
