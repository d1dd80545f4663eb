/*
 * Presents the TermsAndConditions layout as a fragment with no logic beyond inflation.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace Evnonor.Droid
{
    public class TermsAndConditions : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState) {
            // The base call must remain so the fragment lifecycle completes normally.
            base.OnCreate(savedInstanceState);
        }
         
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            var view = inflater.Inflate(Resource.Layout.TermsAndConditions, container, false);
            return view;
        }
    }
}
