/*
 * Drawer toggle for a DrawerLayout with a Toolbar that keeps the base drawer behaviour and hides
 * the on-screen keyboard when the drawer opens or moves. Each override runs the base handler
 * first, then asks the input method service to hide the keyboard for the focused view's window.
 */
using Android.App;
using Android.Views;
using Android.OS;
using Android.Views.InputMethods;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Content;
using Android.Icu.Util;

namespace Evnonor.Droid
{
    public class MyActionBarDrawerToggle : ActionBarDrawerToggle
    {
        int mOpenedResource;
        int mClosedResource;
        Activity context;
        /// <summary>
        /// Keeps the activity so the drawer callbacks can reach its focused view and system
        /// services; the two resource ids go to the base class as content descriptions.
        /// </summary>
        public MyActionBarDrawerToggle(Activity activity
                                       , DrawerLayout drawerLayout
                                       , Toolbar toolbar
                                       , int openDrawerContentDescRes
                                       , int closeDrawerContentDescRes)
                                       : base(activity
                                              , drawerLayout
                                              ,toolbar
                                              ,openDrawerContentDescRes
                                              ,closeDrawerContentDescRes)
        {
            context = activity;
        }
        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
            // With no focused view there is no window token to pass, so the keyboard is left
            // alone.
            if (context.CurrentFocus != null)
            {
                InputMethodManager inputManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(context.CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }

        public override void OnDrawerClosed(View drawerView)
        {
            base.OnDrawerClosed(drawerView);
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {
            base.OnDrawerSlide(drawerView, slideOffset);
            // Runs on every slide step, so the keyboard goes away as soon as dragging starts,
            // before the drawer is fully open.
            if (context.CurrentFocus != null)
            {
                InputMethodManager inputManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(context.CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
