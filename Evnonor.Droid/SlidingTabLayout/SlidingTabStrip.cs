/*
 * Holds tab views in mAllTabs and hides or shows them by index. It also keeps the selected pager
 * page and its scroll offset, so redraws reflect how far the pager has moved.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Evnonor.Droid.SlidingTabLayout
{
	/// <summary>
	/// The strip of tabs inside SlidingTabScrollView
	/// </summary>
	public class SlidingTabStrip : LinearLayout
	{
		public List<View> mAllTabs = new List<View>();
		public int count;

		int mSelectedPosition;
		float mSelectionOffset;

		public SlidingTabStrip(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public SlidingTabScrollView.TabColorizer CustomTabColorizer { get; set; }

		public int[] SelectedIndicatorColors { get; set; }

		public int[] DividerColors { get; set; }

		/// <summary>
		/// position is the selected page index and positionOffset is its fractional progress toward
		/// the next page. Invalidate schedules a redraw of the strip.
		/// </summary>
		public void OnViewPagerPageChanged(int position, float positionOffset)
		{
			mSelectedPosition = position;
			mSelectionOffset = positionOffset;
			Invalidate();
		}

		/// <summary>
		/// Gone removes the tab from layout entirely, so the other tabs close the gap. An index
		/// outside mAllTabs throws ArgumentOutOfRangeException.
		/// </summary>
		public void RemoveTab(int position)
		{
			mAllTabs[position].Visibility = ViewStates.Gone;
		}

		public void ShowTab(int position)
		{
			mAllTabs[position].Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// key is ignored, so only position selects the tab; the ShowTab overload below works the
		/// same way.
		/// </summary>
		public void RemoveTab(string key, int position)
		{
			RemoveTab(position);
		}

		public void ShowTab(string key, int position)
		{
			ShowTab(position);
		}
	}
}
