/*
 * Shows the app's entry screen and decides, from the intent's "code" extra and a version check
 * against the server, whether to offer login and registration, warn the user, or move straight to
 * MainActivity. OnCreate wires the buttons and sets up the screen for the given code. For
 * CheckVersion it only shows the progress bar, and the actual check runs later in OnResume. The
 * server's version result, the installed version code and the stored auth key together choose the
 * outcome. Both the try-again button and the automatic path go through StartMain, which replaces
 * the task with MainActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Net;

using Droid.Extensions;

using Evnonor.Droid.myActivity;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using DalreNia.ModelEntities;

namespace Evnonor.Droid
{
    [Activity(Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class startpage : Activity
    {
        public MainActivity mMainActivity;
        StartPageCode mCode;
        Button mRegisterButton;
        Button mLoginButton;
        Button mTryAgainButton;
        ProgressBar mprogressBarStartpage;

        /// <summary>
        /// Shared login data; a non-null AuthKey is taken as an existing session, which lets
        /// OnResume skip the login and register buttons.
        /// </summary>
        private LoginEvnonorModel LoginModel
        {
            get { return LoginModelAccess.Instance.InstanceLoginData; }
        }

        private MainApplication Global
        {
            get { return (MainApplication)MainApplication.Context; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The saved state is not handed to the base class, so the base Activity restores
            // nothing from an earlier instance.
            base.OnCreate(null);
            SetContentView(Resource.Layout.activity_startPage);
            mprogressBarStartpage = FindViewById<ProgressBar>(Resource.Id.progressBarStartpage);
            mLoginButton = FindViewById<Button>(Resource.Id.btn_login);
            mRegisterButton = FindViewById<Button>(Resource.Id.btn_register);
            mTryAgainButton = FindViewById<Button>(Resource.Id.btn_tryAGain);
            var mInfoText = FindViewById<TextView>(Resource.Id.txt_info);

            mLoginButton.Typeface = FontsAccess.MainFont;
            mRegisterButton.Typeface = FontsAccess.MainFont;
            mInfoText.Typeface = FontsAccess.MainFont;
			
			// Login and register open their pages on top of this one without finishing it, so Back
			// returns here.
			mLoginButton.Click += (e, i) =>
            {
                Intent intent = new Intent(this, typeof(loginpage));
                this.StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.CompoundTitleBarCustomSlideDownToUp, Resource.Animation.LoginPageTransition);
            };

            mRegisterButton.Click += (e, i) =>
            {
                Intent intent = new Intent(this, typeof(RegisterAc));
                this.StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.CompoundTitleBarCustomSlideDownToUp, Resource.Animation.LoginPageTransition);
            };

            // Retry does not repeat the version check; it goes straight to MainActivity with
            // notFirstLaunch false.
            mTryAgainButton.Click += (e, i) =>
            {
                StartMain(false);
            };

            // A missing extra gives 0, which is CheckVersion. Timeout and Unauthorized change
            // nothing, so the buttons keep the visibility the layout gives them.
            mCode = (StartPageCode)this.Intent.GetIntExtra("code", 0);
            switch (mCode)
            {
                case StartPageCode.CheckVersion:
                    // The buttons stay hidden while the check started in OnResume is pending.
                    mprogressBarStartpage.Visibility = ViewStates.Visible;
                    HideButtons();
                    break;
                case StartPageCode.NoInternet:
                    HideButtons();
                    mTryAgainButton.Visibility = ViewStates.Visible;
                    this.ShowAlert(GetString(Resource.String.VersionAlert), GetString(Resource.String.NoInternetConnection));
                    break;
                case StartPageCode.NoMemory:
                    HideButtons();
                    mTryAgainButton.Visibility = ViewStates.Visible;
                    this.ShowAlert(GetString(Resource.String.VersionAlert), GetString(Resource.String.NoMemoryAvailable));
                    break;
                case StartPageCode.MustUpdate:
                    // MustUpdate hides every button, including retry, so only the alert remains.
                    HideButtons();
                    this.ShowAlert(GetString(Resource.String.mustupdateAllert), GetString(Resource.String.mustupdate));
                    break;
                case StartPageCode.Timeout:
                    break;
                case StartPageCode.Unauthorized:
                    break;
            }

            mInfoText.Click += (e, i) =>
            {
                this.StartWebIntent("http://www.info-portal.example/about/");
            };
        }

        private void HideButtons()
        {
            mRegisterButton.Visibility = ViewStates.Gone;
            mLoginButton.Visibility = ViewStates.Gone;
            mTryAgainButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only login and register come back; the retry button keeps whatever visibility it already
        /// has.
        /// </summary>
        private void ShowButtons()
        {
            mRegisterButton.Visibility = ViewStates.Visible;
            mLoginButton.Visibility = ViewStates.Visible;
        }

        private void StartMain(bool notFirstLaunch)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            // From Honeycomb on, NewTask with ClearTask empties the task, so MainActivity becomes
            // its root and Back does not return to this page.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                intent.SetFlags(ActivityFlags.ClearTask
                    | ActivityFlags.NewTask);
            }
            intent.PutExtra("notFirstLaunch", notFirstLaunch);
            this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
            this.StartActivity(intent);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            if (mCode == StartPageCode.CheckVersion)
            {
                // mCode is set to Void before the await, so later OnResume calls, including ones
                // that arrive while the request is pending, never start a second check.
                mCode = StartPageCode.Void;
                int currVer = Global.GetAppVersionCode();
                VersionUpdate version = null;
                version =  await Proxy.GetLatestVersion();
                mprogressBarStartpage.Visibility = ViewStates.Gone;

                // A null result is treated as no connection further down, while a result with
                // TimedOut set offers retry.
                if (version != null && version.TimedOut)
                {
                    mTryAgainButton.Visibility = ViewStates.Visible;
                    this.ShowAlert(GetString(Resource.String.customAlertTitle), GetString(Resource.String.TimedOutIpnutMessage));
                }
                else if (version != null && currVer < version.VersionCode)
                {
                    // Example: installed 5, server VersionCode 7, MustUpdate 6. Since 5 < 6, only
                    // the must-update alert shows and nothing else is offered. With MustUpdate 4
                    // the app continues as usual, but a long toast still asks for an update.
                    if (currVer < version.MustUpdate)
                    {
                        this.ShowAlert(GetString(Resource.String.mustupdateAllert), GetString(Resource.String.mustupdate));
                    }
                    else
                    {
                        if (LoginModel.AuthKey != null)
                        {
                            StartMain(true);
                        }
                        else
                        {
                            ShowButtons();
                        }

                        Toast.MakeText(this, GetString(Resource.String.mustupdate), ToastLength.Long).Show();
                    }
                }
                else if (version == null)
                {
                    this.ShowAlert(GetString(Resource.String.VersionAlert), GetString(Resource.String.NoInternetConnection));
                    mTryAgainButton.Visibility = ViewStates.Visible;
                }
                else if (LoginModel.AuthKey != null)
                {
                    StartMain(true);
                }
                else
                {
                    ShowButtons();
                }
            }
        }
    }
}
