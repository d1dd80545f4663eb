/*
 * Support-library fragment whose whole job is to display the Faq layout.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace Evnonor.Droid
{
    public class Faq : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Container supplies layout parameters only; false avoids adding the view twice.
            var view = inflater.Inflate(Resource.Layout.Faq, container, false);
            return view;
        }
    }
}
