using Android.Views;
using Android.Widget;

namespace Evnonor.Droid.Fragments
{
    /// <summary>
    /// Scrolls the children form to the error the adapter found, once the list is laid out
    /// </summary>
    public class MyLayoutChangeListener : Java.Lang.Object, View.IOnLayoutChangeListener
    {
        RecyclerAdapterChildren mAdapter;
        ScrollView mScrollView;

        public MyLayoutChangeListener(RecyclerAdapterChildren adapter, ScrollView scrollView)
        {
            mAdapter = adapter;
            mScrollView = scrollView;
        }

        public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            if (mAdapter.PendingScroll >= 0)
            {
                mScrollView.SmoothScrollTo(0, mAdapter.PendingScroll);
                mAdapter.PendingScroll = -1;
            }
        }
    }
}
