/*
 * Shows a welcome screen for the logged-in user: the greeting uses the first and last name from
 * the shared login data, and the main message comes from a model fetched asynchronously through
 * Proxy. A progress container stays visible while the fetch runs. When it completes, the progress
 * is hidden, Continue appears, and the message is picked by the model's message type. Continue
 * finishes the activity.
 */
using System;
using DalreNia.ModelEntities;
using Android.App;
using Android.OS;
using Android.Widget;
using Evnonor.Droid.ModelEntities;
using Evnonor.Droid.Global;

namespace Evnonor.Droid
{
    [Activity(Theme = "@style/MyTheme")]
    public class Welcome : Android.App.Activity
    {
        #region LifeCycle methods
        private TextView mTxtWelcomeMsg;
        private TextView mTxtHieMsg;

        private Button mBtnContinue;
        private RelativeLayout mProgressBarContainer;

        private LoginEvnonorModel mLoginModel;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            // Login data must already be loaded before this activity starts, because its first and
            // last names are read at the end of OnCreate.
            mLoginModel = LoginModelAccess.Instance.InstanceLoginData;
            SetContentView(Resource.Layout.welcome);

            mTxtWelcomeMsg = FindViewById<TextView>(Resource.Id.mTxtWelcomeMsg);
            mBtnContinue = FindViewById<Button>(Resource.Id.mBtnContinue);
            mProgressBarContainer = FindViewById<RelativeLayout>(Resource.Id.mProgressBarContainer);
            mTxtHieMsg = FindViewById<TextView>(Resource.Id.mTxtHieMsg);


            mTxtWelcomeMsg.Typeface = FontsAccess.MainFont;
            mBtnContinue.Typeface = FontsAccess.MainFont;
            mTxtHieMsg.Typeface  = FontsAccess.MainFont;


            mBtnContinue.Click += (d, e) =>
            {
                Finish();
            };

            // InitWelcome is async void, so OnCreate continues at the first await and the greeting
            // below is set before the welcome message arrives.
            InitWelcome();

            mTxtHieMsg.Text = string.Format(GetString(Resource.String.wExHi), mLoginModel.FirstName + " " + mLoginModel.LastName);
        }



        private async void InitWelcome()
        {
            WelcomeModel wm = await Proxy.GetWelcomeModel();

            // Progress is hidden and Continue shown before the null check, so the user can leave
            // even when no model comes back.
            mProgressBarContainer.Visibility = Android.Views.ViewStates.Gone;
            mBtnContinue.Visibility = Android.Views.ViewStates.Visible;

            if (wm == null)
                return;

            // Codes 1, 2, 3 and 8 map to their own strings; any other value, for example 5, falls
            // to the generic wExOther text.
            switch (wm.MessageType)
            {
                case 1:
                    mTxtWelcomeMsg.Text = this.GetString(Resource.String.wExNormal);
                    break;
                case 2:
                    mTxtWelcomeMsg.Text = this.GetString(Resource.String.wExNotPaid);
                    break;
                case 3:
                    mTxtWelcomeMsg.Text = this.GetString(Resource.String.wExUnsubscribe);
                    break;
                case 8:
                    mTxtWelcomeMsg.Text = this.GetString(Resource.String.wExInvalid);
                    break;
                default:
                    mTxtWelcomeMsg.Text = this.GetString(Resource.String.wExOther);
                    break;
            }

    
        }
        #endregion
    }


}
