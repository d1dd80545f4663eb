/*
 * Shows a horizontal tab bar that follows a ViewPager. Setting ViewPager subscribes to the pager's
 * page events. PopulateTabStrip moves the caller's views into the inner SlidingTabStrip, and the
 * page handlers then keep the strip's indicator and scroll position in step with the pager. Tabs
 * can be hidden and shown: mShowTab records which original tabs are visible, and count holds how
 * many are visible and is shared with the strip. A tab's tag is its original index, which the
 * click and highlight logic translate to and from pager positions. A click sets two flags that the
 * next SetActiveTab calls consume.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

using Droid.Extensions;

using Plugin.CurrentActivity;

using Evnonor.Droid.Fragments;
using Evnonor.Droid.ModelEntities;

using DalreNia.LogError;

namespace Evnonor.Droid.SlidingTabLayout
{
	public class SlidingTabScrollView : HorizontalScrollView{

		/// <summary>
		/// Scaled by display density in the constructor to get the left margin kept when a tab is
		/// scrolled into view; for example, 24 dp at density 2.0 is 48 px.
		/// </summary>
		private const int TITLE_OFFSET_DIPS = 24;
		private const int TAB_VIEW_PADDING_DIPS = 24;
		private const int TAB_VIEW_TEXT_SIZE_SP = 12;

		private int mTitleOffset;
		/// <summary>
		/// The number of visible tabs, which the scroll bounds checks use, and it is copied to
		/// mTabStrip.count whenever it changes. It stays 0 until PopulateTabStrip runs, so scroll
		/// events before then are dropped.
		/// </summary>
		private int count;
		private ViewPager mViewPager;
		private ViewPager.IOnPageChangeListener mViewPagerPageChangedListener;
		private SlidingTabStrip mTabStrip;
		/// <summary>
		/// The last pager scroll state reported; 0 is ViewPager's idle state, which
		/// Value_PageSelected tests.
		/// </summary>
		private int mScrollState;
		/// <summary>
		/// Visibility by original tab index, filled with true by PopulateTabStrip. HideTab(int),
		/// ShowTab(int), tab clicks and SetActiveTab index it, so they need the tabs populated
		/// first, because indexing a missing Dictionary key throws.
		/// </summary>
		private Dictionary<int, bool> mShowTab;

		public SlidingTabScrollView(Context context) : this(context, null) { }

		public SlidingTabScrollView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

		public SlidingTabScrollView(Context context, IAttributeSet attrs, int defaultStyle) : base(context, attrs, defaultStyle)
		{
			HorizontalScrollBarEnabled = false;
			//// Disable the Scroll Bar
			mShowTab = new Dictionary<int, bool>();
			// Make sure that the Tab Strips fills this View
			FillViewport = true;

			SetBackgroundColor(Color.Rgb(229, 14, 14));

			mTitleOffset = (int)(TITLE_OFFSET_DIPS * Resources.DisplayMetrics.Density);

			// The strip is this view's single child, as HorizontalScrollView allows only one, so
			// tabs are added to the strip and not here.
			mTabStrip = new SlidingTabStrip(context, null);
			AddView(mTabStrip, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}
		public TabColorizer CustomTabColorizer
		{
			set
			{
				mTabStrip.CustomTabColorizer = value;
			}
		}

		public int[] SelectedIndicatorColors
		{
			set
			{
				mTabStrip.SelectedIndicatorColors = value;
			}
		}

		public int[] DividerColors
		{
			set
			{
				mTabStrip.DividerColors = value;
			}
		}

		ViewPager.IOnPageChangeListener OnPageListener
		{
			set { mViewPagerPageChangedListener = value; }
		}

		/// <summary>
		/// Clears any tabs already in the strip and subscribes to the pager's events; the tabs must
		/// then be added with PopulateTabStrip, which reads this pager's adapter.
		/// </summary>
		public ViewPager ViewPager
		{
			set
			{
				mTabStrip.RemoveAllViews();
				mViewPager = value;
				if (value != null)
				{
					value.PageSelected += Value_PageSelected;
					value.PageScrollStateChanged += Value_PageScrollStateChanged;
					value.PageScrolled += Value_PageScrolled;
				}
			}
		}

		/// <summary>
		/// Moves the indicator by the fractional page offset while the pager scrolls. extraOffset
		/// is the current tab's width times its position, so position 2 with 270-px tabs targets
		/// that tab's Left plus 540, less mTitleOffset.
		/// </summary>
		private void Value_PageScrolled(object sender, ViewPager.PageScrolledEventArgs e)
		{
			// Drops events that arrive before population or that fall outside the visible tab
			// range.
			if (count == 0 || e.Position < 0 || e.Position >= count)
			{
				return;
			}

			mTabStrip.OnViewPagerPageChanged(e.Position, e.PositionOffset);

			var selectedTitle = mTabStrip.GetChildAt(e.Position);
			var extraOffset = (selectedTitle != null) ? selectedTitle.Width * e.Position : 0;
			ScrollToTab(e.Position, extraOffset);

			if (mViewPagerPageChangedListener != null)
			{

				mViewPagerPageChangedListener.OnPageScrolled(e.Position, e.PositionOffset, e.PositionOffsetPixels);
			}
		}

		private void Value_PageScrollStateChanged(object sender, ViewPager.PageScrollStateChangedEventArgs e)
		{
			// Stored so Value_PageSelected can tell whether the pager is idle when a page is
			// selected.
			mScrollState = e.State;
			if (mViewPagerPageChangedListener != null)
			{
				mViewPagerPageChangedListener.OnPageScrollStateChanged(e.State);
			}
		}

		private void Value_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
		{
			// Repositions the indicator and the bar and forwards the selection only when the pager
			// is idle; while it scrolls, Value_PageScrolled does this.
			if (mScrollState == 0)
			{
				mTabStrip.OnViewPagerPageChanged(e.Position, 0);
				ScrollToTab(e.Position, 0);
				if (mViewPagerPageChangedListener != null)
				{
					mViewPagerPageChangedListener.OnPageSelected(e.Position);
				}
				SetActiveTab(e.Position);
			}
			SetActiveTab(e.Position);
		}

		/// <summary>
		/// Scrolls so that the tab's left edge plus extraOffset lands mTitleOffset pixels in from
		/// the bar's left edge. The first tab with no extra offset scrolls to its own Left with no
		/// margin, and out-of-range indexes do nothing.
		/// </summary>
		private void ScrollToTab(int tabIndex, int extraOffset)
		{
			if (count == 0 || tabIndex < 0 || tabIndex >= count)
			{
				return;
			}
			var selectedTitle = mTabStrip.GetChildAt(tabIndex);
			if (selectedTitle != null)
			{
				int scrollAmountX = selectedTitle.Left + extraOffset;

				if (tabIndex > 0 || extraOffset > 0)
				{
					scrollAmountX -= mTitleOffset;
				}

				ScrollTo(scrollAmountX, 0);
			}
		}


		protected override void OnAttachedToWindow()
		{
			// Restores the bar position for the pager's current page once the view is attached.
			base.OnAttachedToWindow();
			if (mViewPager != null)
			{
				ScrollToTab(mViewPager.CurrentItem, 0);
			}
		}

		private void PopulateTabStrip()
		{
			PagerAdapter adapter = mViewPager.Adapter;
			for (var i = 0; i < adapter.Count; i++)
			{
				var tabTextView = createDefaultTextView(Context);
				tabTextView.Text = "1234";
				tabTextView.SetTextColor(Color.Black);
				tabTextView.Tag = i;
				tabTextView.Click += Tabview_Click;
				mTabStrip.AddView(tabTextView);
				mTabStrip.mAllTabs.Add(tabTextView);
			}
		}

		/// <summary>
		/// Moves one caller view per adapter page into the strip, tagging each with its original
		/// index; views must hold at least adapter.Count items. Calling it twice throws on
		/// mShowTab.Add for the repeated keys.
		/// </summary>
		public void PopulateTabStrip(ObservableCollection<View> views, Color color)
		{
			mTabStrip.SetBackgroundColor(color);
			PagerAdapter adapter = mViewPager.Adapter;
			for (var i = 0; i < adapter.Count; i++)
			{
				var tabTextView = views[i];
				tabTextView.Tag = i;
				// Android throws when adding a view that already has a parent, so the view is
				// detached from its inflated layout first.
				if (tabTextView.Parent != null)
					((ViewGroup)tabTextView.Parent).RemoveView(tabTextView);
				var metrics = Resources.DisplayMetrics;
				var density = Resources.DisplayMetrics.Density;
				// Each tab is a quarter of the screen wide and 58 dp tall; for example, 1080 px at
				// density 3 gives 270 × 174 px.
				var layoutParams = new LinearLayout.LayoutParams((metrics.WidthPixels) / 4, (int)(58 * density));
				tabTextView.LayoutParameters = layoutParams;
				tabTextView.Click += Tabview_Click;
				mTabStrip.AddView(tabTextView);
				mTabStrip.mAllTabs.Add(tabTextView);
				mShowTab.Add(i, true);
			}

			// Taken from the strip's children, so count starts with every added tab visible.
			count = mTabStrip.ChildCount;
			mTabStrip.count = count;
		}


		public void HideTab(String key, int position)
		{
			mTabStrip.RemoveTab(key, position);
		}

		public void ShowTab(String key, int position)
		{
			mTabStrip.ShowTab(key, position);
		}

		/// <summary>
		/// A no-op for a tab that is already hidden, so count drops only once per tab; position is
		/// the original tab index.
		/// </summary>
		public void HideTab(int position)
		{
			if (mShowTab[position] == false)
			{
				return;
			}
			count--;
			mTabStrip.count = count;
			mTabStrip.RemoveTab(position);

			mShowTab[position] = false;
		}

		/// <summary>
		/// Mirrors HideTab(int): count rises only when the tab was hidden.
		/// </summary>
		public void ShowTab(int position)
		{
			if (mShowTab[position])
			{
				return;
			}
			count++;
			mTabStrip.count = count;
			mTabStrip.ShowTab(position);

			mShowTab[position] = true;
		}

		//TabView click handler
		bool tabClicked = false;
		/// <summary>
		/// ignore makes the next SetActiveTab call return without changes; tabClicked makes a
		/// following call highlight the given index directly, skipping the hidden-tab mapping.
		/// </summary>
		bool ignore = false;
		private void Tabview_Click(object sender, EventArgs e)
		{
			var view = (View)sender;
			tabClicked = true;
			ignore = true;

			// Pages of hidden tabs are removed from the adapter, so the pager position is the tag
			// minus the hidden tabs before it; with tab 1 hidden, tag 3 selects pager item 2.
			var viewTag = (int)view.Tag;
			var currentItem = viewTag;
			if (viewTag > 0)
			{
				switch (viewTag)
				{
				case 0:
					currentItem = viewTag;
					break;
				case 1:
					currentItem = viewTag;
					break;
				case 2:
					if (mShowTab[1] == false)
					{
						currentItem = viewTag - 1;
					}
					else
					{
						currentItem = viewTag;
					}
					break;
				case 3:
					if ((mShowTab[1] == false) && (mShowTab[2] == false))
					{
						currentItem = viewTag - 2;
					}
					else if ((mShowTab[1] == false) || (mShowTab[2] == false))
					{
						currentItem = viewTag - 1;
					}
					else
					{
						currentItem = viewTag;
					}
					break;
				}
			}
			// Changing CurrentItem raises PageSelected, and ignore swallows that SetActiveTab
			// call; this call then highlights the tapped tab by its tag, which is also its index
			// in mAllTabs.
			mViewPager.CurrentItem = currentItem;
			SetActiveTab(viewTag);
		}

		//set active tab
		private void SetActiveTab(int activeTabIndex)
		{
			// Consumes the flag set by a click so the selection event it causes does not repaint.
			if (ignore)
			{
				ignore = false;
				return;
			}

			// Every tab goes gray first, so exactly one red tab remains after the branch below.
			var tabs = mTabStrip.mAllTabs;
			for (var i = 0; i < tabs.Count; i++)
			{
				tabs[i].SetBackgroundResource(Resource.Drawable.GrayHeaderBackgroundView);
			}

			if (tabClicked == true)
			{
				tabClicked = false;
				tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
				return;
			}
			else
			{
				if (activeTabIndex >= 0 || activeTabIndex < 4)
				{
					int index = 0;
					// Maps a pager position back to a tab index by skipping hidden tabs: position
					// 1 is tab 1 if shown, otherwise tab 2 if shown, otherwise tab 3.
					switch (activeTabIndex)
					{
					case 0:
						tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
						break;
					case 1:
						if (mShowTab[1])
						{
							tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
						}
						else
						{
							if (mShowTab[2])
							{
								activeTabIndex += 1;
								tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);

							}
							else
							{
								activeTabIndex += 2;
								tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
							}
						}
						break;
					case 2:
						// Pager position 2 is tab 2 only when tabs 1 and 2 are both shown;
						// otherwise it is tab 3.
						if (mShowTab[2] && mShowTab[1])
						{
							tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
						}
						else
						{
							activeTabIndex += 1;
							tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
						}
						break;
					case 3:
						if (mShowTab[1] && mShowTab[2])
						{
							tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
						}
						else if (mShowTab[1] || mShowTab[2])
						{
							activeTabIndex += 1;
							tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
						}
						else
						{
							activeTabIndex += 2;
							tabs[activeTabIndex].SetBackgroundResource(Resource.Drawable.RedHeaderBackgroundDetailView);
						}
						break;

					default:
						break;
					}

					// Workaround to close the keyboard when tab pressed
					try
					{
						// On selection, hides the soft keyboard through the current activity. When
						// the first page is shown and its fragment is an Applicant, it also syncs
						// that fragment's children count with the model.
						if (CrossCurrentActivity.Current.Activity != null)
						{
							CrossCurrentActivity.Current.Activity.Closekeyboard();
						}
						if (activeTabIndex == 0 && mViewPager.Adapter != null)
						{
							MyPagerAdapter mPagerAdapter = (MyPagerAdapter)mViewPager.Adapter;
							if (mPagerAdapter.Fragments[0] is Applicant)
							{
								(mPagerAdapter.Fragments[0] as Applicant).SyncChildrenNumberWithModel();
							}

						}
					}
					catch (Exception ex)
					{
						// Failures here, including an adapter that is not a MyPagerAdapter, are
						// logged through Global.Proxy and not rethrown.
						LogEntryNet log = new LogEntryNet()
						{
							ProcessName = "Evnonor app",
							Title = "Extensions Closekeyboard",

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
			}
		}

		/// <summary>
		/// Builds a centered, bold, 12 sp label. It gets the theme's selectable background on API
		/// 11+, all-caps text on API 14+, and 24 dp of padding on each side.
		/// </summary>
		private TextView createDefaultTextView(Context context)
		{
			TextView textView = new TextView(context);
			textView.Gravity = GravityFlags.Center;
			textView.SetTextSize(ComplexUnitType.Sp, TAB_VIEW_TEXT_SIZE_SP);
			textView.Typeface = Typeface.DefaultBold;

			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				TypedValue outValue = new TypedValue();

				Context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, false);
				textView.SetBackgroundResource(outValue.ResourceId);
			}

			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
			{
				textView.SetAllCaps(true);
			}
			var padding = (int)(TAB_VIEW_PADDING_DIPS * Resources.DisplayMetrics.Density);
			textView.SetPadding(padding, padding, padding, padding);
			return textView;
		}

		/// <summary>
		/// Supplies per-position indicator and divider colors to the strip through
		/// CustomTabColorizer.
		/// </summary>
		public interface TabColorizer
		{

			int GetIndicatorColor(int position);

			int GetDividerColor(int position);
		}
	}

}
