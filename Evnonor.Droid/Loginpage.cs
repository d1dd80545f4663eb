/*
 * The login screen. It validates the username and password as they are typed and again when the
 * login button is tapped, then calls LoginModelAccess.Login. On success it opens MainActivity
 * flagged notFirstLaunch, saves the login if the box is checked, and closes itself; on failure it
 * shows a toast. It also opens RegisterAc and the password recovery dialog. The screen keeps no
 * state across recreation: saved state is emptied, and a restore starts MainActivity as a fresh
 * task.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Text;

using DalreNia.ModelEntities;

using Evnonor.Droid.myActivity;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using Evnonor.Droid.Services;
using Droid.Extensions;
using Android.Views.InputMethods;

namespace Evnonor.Droid
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]

    public class loginpage : BaseActivity
    {
        EditText mUsernameinputlogin;
        EditText mPasswordInputlogin;
        ProgressBar mProgressBar;
        CheckBox mCheckbox;
        Button mLoginBtn;

        private MainApplication Global
        {
            get { return (MainApplication)MainApplication.Context; }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Saves nothing: the bundle is emptied, so a recreated screen has no state of its own
            // to restore.
            outState.Clear();
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            // A recreated login screen is not shown again as before; MainActivity is started in
            // its place.
            Intent intent = new Intent(this, typeof(MainActivity));

            // Make sure we reset the activity stack for
            // API 11+ as close as possible to the issues solved
            // by FLAG_ACTIVITY_CLEAR_TOP in older versions of Android
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                intent.SetFlags(ActivityFlags.ClearTask
                    | ActivityFlags.NewTask);
            }

            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_LoginPage);

            mUsernameinputlogin = FindViewById<EditText>(Resource.Id.Username_inputlogin);
            mPasswordInputlogin = FindViewById<EditText>(Resource.Id.Password_inputlogin);
            var mForgotpassword = FindViewById<TextView>(Resource.Id.txt_cantlogin);
            mForgotpassword.Typeface = FontsAccess.SecondaryFont;
            // Removing the handler before adding it leaves a single click handler on the view.
            mForgotpassword.Click -= TxtForgotpassword_Click;
            mForgotpassword.Click += TxtForgotpassword_Click;
            mLoginBtn = FindViewById<Button>(Resource.Id.btn_login);
            var username_inputlogin_error = FindViewById<TextView>(Resource.Id.username_inputlogin_error);
            var password_inputlogin_error = FindViewById<TextView>(Resource.Id.password_inputlogin_error);
            mCheckbox = FindViewById<CheckBox>(Resource.Id.chk_remember);

            // Revalidates on every keystroke, so the error text appears or clears as the field
            // changes; the password is checked with 1 and 5, the username with 1 and null.
            mUsernameinputlogin.TextChanged += (sender, e) =>
            {
                FormValidation.ValidateRequiredEditText(mUsernameinputlogin, 1, null, username_inputlogin_error);
            };

            mPasswordInputlogin.TextChanged += (sender, e) =>
            {
                FormValidation.ValidateRequiredEditText(mPasswordInputlogin, 1, 5, password_inputlogin_error);
            };

            mProgressBar = FindViewById<ProgressBar>(Resource.Id.progressBarLogin); 

            mLoginBtn.Click += (e, i) =>
            {
                // Disabled at once so repeated taps cannot start a second login. It is enabled
                // again below for invalid input, or in Login once the call returns.
                mLoginBtn.Enabled = false;
                bool formValid = true;
                // Short-circuit: when the username fails, the password is not checked on this tap,
                // so only the username's error text is refreshed.
                if(!FormValidation.ValidateRequiredEditText(mUsernameinputlogin, 1, null, username_inputlogin_error)
                  || !FormValidation.ValidateRequiredEditText(mPasswordInputlogin, 1, 5, password_inputlogin_error))
                {
                    formValid = false;
                }

                if (formValid)
                {
                    Login();
                }
                else
                {
                    mLoginBtn.Enabled = true;
                }
                
            };

            var mRegisterBtn = FindViewById<Button>(Resource.Id.btn_registerloginpage);
            mRegisterBtn.Click += (e, i) =>
            {
                Intent intent = new Intent(this, typeof(RegisterAc));
                this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                this.StartActivity(intent);
                // OverridePendingTransition applies when called right after StartActivity, so this
                // call sets the transition used for the launch.
                this.OverridePendingTransition(Resource.Animation.CompoundTitleBarCustomSlideDownToUp, Resource.Animation.LoginPageTransition);
            };
        }

        private void TxtForgotpassword_Click(object sender, EventArgs e)
        {
            this.Closekeyboard();

            var transaction = FragmentManager.BeginTransaction();
            Dialog_RecoverPassword recover_password = new Dialog_RecoverPassword();
            recover_password.Show(transaction, "dialog fragment");

        }

        /// <summary>
        /// Shows the spinner while the call runs; the button, disabled by the click handler, is
        /// enabled again whatever the result.
        /// </summary>
        async void Login()
        {
            mProgressBar.Visibility = ViewStates.Visible;
            var loginmodel = await LoginModelAccess.Login(this.mUsernameinputlogin.Text, this.mPasswordInputlogin.Text);
            mLoginBtn.Enabled = true;
            mProgressBar.Visibility = ViewStates.Gone;
            
            // Only a non-null model counts as success; every null result shows the same
            // loginfailed toast.
            if (loginmodel != null)
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                // With notFirstLaunch set, MainActivity goes straight to the welcome page and does
                // not reload the login from preferences or show the start page.
                intent.PutExtra("notFirstLaunch", true);
                // Only a checked box saves the login and sets Global.RememberMe; an unchecked box
                // leaves both untouched.
                if (mCheckbox.Checked)
                {
                    LoginModelAccess.SaveLoginModel();
                    Global.RememberMe = true;
                }
            
                this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.CompoundTitleBarCustomSlideDownToUp, Resource.Animation.LoginPageTransition);
                // Finishing removes the login screen, so Back from MainActivity does not return to
                // it.
                Finish();
            }
            else
            {
                Toast.MakeText(this, GetString(Resource.String.loginfailed), ToastLength.Long).Show();
            }

        }
    }
}
