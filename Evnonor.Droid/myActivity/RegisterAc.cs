/*
 * Collects registration details, validates every field on save and submits them to the server.
 * When registration succeeds, it logs the new user in by name and email and opens MainActivity.
 * OnCreate binds each input to its error label through the InitEditText and InitSpinner2 helpers
 * and records the inputs in mAllViews, which is handed to ScrollToFirstError when validation
 * fails. MSaveBtn_Click builds a Registration from the validated values and calls Proxy.Register.
 * Only a successful result whose URL lacks "eligibilitytest" leads on to Login, which saves the
 * session and replaces this page with MainActivity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Droid.Extensions;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using DalreNia.ModelEntities;

namespace Evnonor.Droid.myActivity
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterAc : BaseActivity
    {
        /// <summary>
        /// Holds the inputs in the order OnCreate adds them; this list, in that order, is what
        /// ScrollToFirstError receives.
        /// </summary>
        List<View> mAllViews;

        EditText mFirstName;
        TextView mTxtErrFirstName;

        EditText mLastName;
        TextView mTxtErrLastName;

        Spinner mSpinnerBirthCountry;
        TextView mTxtErrBirthCountry;

        Spinner mSpinnerTelephone;
        EditText mTelephone;
        TextView mTxtErrTelephoneCode;
        TextView mTxtErrTelephone;

        EditText mEmail;
        TextView mTxtErrEmail;

        Button mSaveBtn;
        ProgressBar mProgressBarNext;
        ScrollView mScrollView;

        /// <summary>
        /// Application context cast to MainApplication; Login uses it to set RememberMe.
        /// </summary>
        private MainApplication Global { get { return (MainApplication)Application.Context; } }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The bundle is cleared and the base call is skipped, so nothing from this screen,
            // including typed field values, goes into the saved state.
            outState.Clear();
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            // Whenever the system restores this activity, it launches MainActivity instead of
            // rebuilding the form; from Honeycomb on, NewTask with ClearTask makes MainActivity
            // the root of a fresh task.
            Intent intent = new Intent(this, typeof(MainActivity));
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                intent.SetFlags(ActivityFlags.NewTask
                    | ActivityFlags.ClearTask);
            }
            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.screen_register);
            mAllViews = new List<View>();

            // get first name
            mFirstName = FindViewById<EditText>(Resource.Id.edtFirstName);
            mTxtErrFirstName = FindViewById<TextView>(Resource.Id.txtErrFirstName);
            // add to list
            mAllViews.Add(mFirstName);
            // init
            mFirstName.InitEditText(mTxtErrFirstName);

            // get last name
            mLastName = FindViewById<EditText>(Resource.Id.edtlastName);
            mTxtErrLastName = FindViewById<TextView>(Resource.Id.txtErrLastName);
            // add to list
            mAllViews.Add(mLastName);
            // init
            mLastName.InitEditText(mTxtErrLastName);

            // get birth country
            mSpinnerBirthCountry = FindViewById<Spinner>(Resource.Id.spinnerBirthCounty);
            mTxtErrBirthCountry = FindViewById<TextView>(Resource.Id.txtErrBirthCountry);
            // init
            mSpinnerBirthCountry.InitSpinner2(mTxtErrBirthCountry, Resource.Array.countries, this);
            // add to list
            mAllViews.Add(mSpinnerBirthCountry);

            // get email
            mEmail = FindViewById<EditText>(Resource.Id.edtEmail);
            mTxtErrEmail = FindViewById<TextView>(Resource.Id.txtErrEmail);
            // add to list
            mAllViews.Add(mEmail);
            // init
            mEmail.InitEditText(mTxtErrEmail);

            mSpinnerTelephone = FindViewById<Spinner>(Resource.Id.spinnerTelephone);
            mTelephone = FindViewById<EditText>(Resource.Id.edtTelephone);
            // The telephone row has two error labels, one for the prefix spinner and one for the
            // number.
            mTxtErrTelephoneCode = FindViewById<TextView>(Resource.Id.txtErrTelephoneCode);
            mTxtErrTelephone = FindViewById<TextView>(Resource.Id.txtErrTelephone);
            // init
            mSpinnerTelephone.InitSpinner2(mTxtErrTelephoneCode, Resource.Array.country_code, this);
            mTelephone.InitEditText(mTxtErrTelephone);
            // add to list
            mAllViews.Add(mTelephone);
            mAllViews.Add(mSpinnerTelephone);

            // get next btn, next bar
            mProgressBarNext = FindViewById<ProgressBar>(Resource.Id.progressNext);

            mSaveBtn = FindViewById<Button>(Resource.Id.register_btn);
            mSaveBtn.Click += MSaveBtn_Click;
            mScrollView = FindViewById<ScrollView>(Resource.Id.registerScroll);

            Button backBtn = FindViewById<Button>(Resource.Id.user_own_btn);
            // Back to login opens loginpage without finishing this activity, so the form stays in
            // the back stack.
            backBtn.Click += (e, i) =>
            {
                Intent intent = new Intent(this, typeof(loginpage));
                OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.row_slide_out_left, Resource.Animation.row_slide_in_right);
            };
        }

        private async void MSaveBtn_Click(object sender, EventArgs e)
        {
            // This handler is async void, so the button is disabled first to keep a second tap
            // from submitting again while validation or the server call runs.
            mSaveBtn.Enabled = false;
            var appInfo = new Registration();
            var isSuccess = true;

            // first name
            if (FormValidation.ValidateRequiredEditText(mFirstName, 1, null, mTxtErrFirstName))
            {
                appInfo.utm_fname = mFirstName.Text;
                mFirstName.Tag = true;
            }
            else
            {
                isSuccess = false;
                mFirstName.Tag = false;
            }

            // last name
            if (FormValidation.ValidateRequiredEditText(mLastName, 1, null, mTxtErrLastName))
            {
                appInfo.utm_lname = mLastName.Text;
                mLastName.Tag = true;
            }
            else
            {
                isSuccess = false;
                mLastName.Tag = false;
            }

            // birth country
            string birthCountry = mSpinnerBirthCountry.ValidateSpinner2(mTxtErrBirthCountry);
            // ValidateSpinner2 returns null for an invalid choice and the selected value
            // otherwise; that value goes into the registration unchanged.
            if (birthCountry != null)
            {
                appInfo.utm_birthcountry = birthCountry;
            }
            else { isSuccess = false; }

            // email
            if (FormValidation.ValidateRequiredEditText(mEmail, 1, null, mTxtErrEmail) && FormValidation.IsValidEmail(mEmail, mTxtErrEmail))
            {
                appInfo.utm_email = mEmail.Text;
                mEmail.Tag = true;
            }
            else
            {
                isSuccess = false;
                mEmail.Tag = false;
            }

            // telephone
            string telephoneCode = mSpinnerTelephone.ValidateSpinner2(mTxtErrTelephoneCode);
            if (telephoneCode != null)
            {
                appInfo.utm_phonecountry = telephoneCode;
                mSpinnerTelephone.Tag = true;
            }
            else
            {
                isSuccess = false;
                mSpinnerTelephone.Tag = false;
            }

            if (FormValidation.ValidateRequiredEditText(mTelephone, 1, null, mTxtErrTelephone))
            {
                appInfo.utm_phonenum = mTelephone.Text;
                mTelephone.Tag = true;
            }
            else
            {
                isSuccess = false;
                mTelephone.Tag = false;
            }

            if (isSuccess) // if validation success
            {
                // The progress bar covers only the network call and is hidden again before the
                // result is examined.
                mProgressBarNext.Visibility = ViewStates.Visible;
                RegisterResult result = await Proxy.Register(appInfo);
                mProgressBarNext.Visibility = ViewStates.Gone;
                // A null result from Register is reported as no internet. Each non-success path
                // below re-enables the button so the user can try again.
                if (result == null)
                {
                    Toast.MakeText(this, GetString(Resource.String.No_Internet_Text), ToastLength.Long).Show();
                    mSaveBtn.Enabled = true;
                }
                else
                {
                    if (result.Succeeded)
                    {
                        // ToLower makes the match case-insensitive, so a URL with EligibilityTest
                        // anywhere in it counts as a locked account and stops before login.
                        if (result.Url.ToLower().Contains("eligibilitytest"))
                        {
                            this.ShowAlert(GetString(Resource.String.Account_Locked_Title), GetString(Resource.String.Account_Locked_Desc));
                            mSaveBtn.Enabled = true;
                        }
                        else
                        {
                            Login(appInfo.utm_fname, appInfo.utm_lname, appInfo.utm_email);
                        }
                    }
                    else
                    {
                        // The server's own error text is shown as given.
                        Toast.MakeText(this, result.Error, ToastLength.Long).Show();
                        mSaveBtn.Enabled = true;
                    }
                }
            }
            else
            {
                // Validation failed and nothing was sent, so the button is re-enabled after
                // scrolling.
                mScrollView.ScrollToFirstError(mAllViews);
                mSaveBtn.Enabled = true;
            }
        }

        private async void Login(string firstname, string lastname, string email)
        {
            // An empty first name, last name or email shows the no-internet toast without calling
            // the server.
            if (string.IsNullOrEmpty(firstname) || string.IsNullOrEmpty(lastname) || string.IsNullOrEmpty(email))
            {
                Toast.MakeText(this, GetString(Resource.String.No_Internet_Text), ToastLength.Long).Show();
            }
            else
            {
                mProgressBarNext.Visibility = ViewStates.Visible;
                LoginEvnonorModel loginWithoutPasswordResult = await LoginModelAccess.Login(firstname, lastname, email);
                mSaveBtn.Enabled = true;
                mProgressBarNext.Visibility = ViewStates.Gone;
                // A non-null model means the login worked. In that case the account email is
                // requested, RememberMe is set and the login model is saved before MainActivity
                // starts.
                if (loginWithoutPasswordResult != null)
                {
                    // Notify user
                    Proxy.SendAccountEmail(email);
                    Toast.MakeText(this, GetString(Resource.String.Successfully_Registration), ToastLength.Long).Show();
                    // Move to main activity
                    Intent mainIntent = new Intent(this, typeof(MainActivity));
                    // notFirstLaunch is true, matching the start page's path for a user with a
                    // stored auth key.
                    mainIntent.PutExtra("notFirstLaunch", true);
                    Global.RememberMe = true;
                    LoginModelAccess.SaveLoginModel();
                    OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                    StartActivity(mainIntent);
                    OverridePendingTransition(Resource.Animation.row_slide_out_left, Resource.Animation.row_slide_in_right);
                    // Finish removes the form, so Back from MainActivity does not return to it.
                    Finish();
                }
                else
                {
                    Toast.MakeText(this, GetString(Resource.String.No_Internet_Text), ToastLength.Long).Show();
                }
            }
        }
    }
}
