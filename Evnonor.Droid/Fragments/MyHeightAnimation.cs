/*
 * Resizes a view's layout height on each animation frame. It starts from the height the view had
 * when the animation was built, so a view that is not laid out yet starts from 0.
 */
using Android.Views;
using Android.Views.Animations;

namespace Evnonor.Droid.Fragments
{
    /// <summary>
    /// Animates a view's height to a target height
    /// </summary>
    public class MyHeightAnimation : Animation
    {
        View mView;
        int mStartHeight;
        int mTargetHeight;

        public MyHeightAnimation(View view, int targetHeight)
        {
            mView = view;
            mStartHeight = view.Height;
            mTargetHeight = targetHeight;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // Linear blend: start 100, target 300 and time 0.5 give 100 + 200 * 0.5 = 200.
            // RequestLayout makes the new height take effect.
            mView.LayoutParameters.Height = (int)(mStartHeight + (mTargetHeight - mStartHeight) * interpolatedTime);
            mView.RequestLayout();
        }
    }
}
