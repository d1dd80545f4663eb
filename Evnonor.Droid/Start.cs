/*
 * Start-page fragment whose initial layout depends on the StartPageCode it is built with.
 * CheckVersion shows a progress bar, while NoInternet and NoMemory show a try-again button and an
 * alert. On the first resume under CheckVersion it asks the proxy for the latest version.
 * Depending on the answer it shows a mandatory-update alert, offers retry, raises mContinue when a
 * saved auth key exists, or reveals the login and register buttons. Login and register open their
 * own activities with a slide transition. Try again and a logged-in user both end in StartMain,
 * which raises mContinue to the host.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Droid.Extensions;
using Evnonor.Droid.Global;
using DalreNia.ModelEntities;
using System;
using Android.Content;

namespace Evnonor.Droid
{
    public class Start : Android.Support.V4.App.Fragment
    {
        public MainActivity mMainActivity;

        /// <summary>
        /// Set by the constructor and read by OnCreateView for the initial controls. OnResume
        /// resets it to Void when it starts the check.
        /// </summary>
        StartPageCode mCode;

        Button mRegisterButton;
        Button mLoginButton;
        Button mTryAgainButton;
        ProgressBar mprogressBarStartpage;

        /// <summary>
        /// Raised by StartMain to hand control back to whoever subscribed.
        /// </summary>
        public event EventHandler mContinue;

        public Start(StartPageCode code)
        {
            mCode = code;
        }

        /// <summary>
        /// Reads the shared login data from the LoginModelAccess singleton on every access. A
        /// non-null AuthKey is what OnResume treats as an existing login.
        /// </summary>
        LoginEvnonorModel LoginModel
        {
            get
            {
                return ModelEntities.LoginModelAccess.Instance.InstanceLoginData;
            }
        }

        /// <summary>
        /// Casts the application context to MainApplication, which supplies GetAppVersionCode.
        /// </summary>
        MainApplication Global
        {
            get { return (MainApplication)Application.Context; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
         
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Start, container, false);

			mprogressBarStartpage = view.FindViewById<ProgressBar>(Resource.Id.progressBarStartpage);
            mLoginButton = view.FindViewById<Button>(Resource.Id.btn_menubar_login);
            mRegisterButton = view.FindViewById<Button>(Resource.Id.btnRegister);
            mTryAgainButton = view.FindViewById<Button>(Resource.Id.btnProxy_startpage_tryagain);

            TextView txt_link_about = view.FindViewById<TextView>(Resource.Id.txt_link_about);

            mLoginButton.Typeface = FontsAccess.MainFont;
            mRegisterButton.Typeface = FontsAccess.MainFont;
            txt_link_about.Typeface = FontsAccess.MainFont;

            // Login and register each start an activity and then override the transition, so the
            // new screen slides in from the right.
            mLoginButton.Click += (e, i) => {

                Intent intent = new Intent(Activity, typeof(loginpage));
                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
            };

            mRegisterButton.Click += (e, i) => {
                Intent intent = new Intent(Activity, typeof(myActivity.RegisterAc));
                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
            };

            // Try again does not repeat the version check; it goes straight to StartMain and so
            // raises mContinue.
            mTryAgainButton.Click += (e, i) => {
                StartMain(false);
            };

            // Only these three codes change the controls here. Any other code, such as Void,
            // leaves them as inflated.
            switch (mCode)
            {
                case StartPageCode.CheckVersion:
                    mprogressBarStartpage.Visibility = ViewStates.Visible;
                    HideButtons();
                    break;
                case StartPageCode.NoInternet:
                    HideButtons();
                    mTryAgainButton.Visibility = ViewStates.Visible;
                    Activity.ShowAlert(GetString(Resource.String.ProxyErrorInternetLong), GetString(Resource.String.ProxyErrorInternet2));
                    break;
                case StartPageCode.NoMemory:
                    HideButtons();
                    mTryAgainButton.Visibility = ViewStates.Visible;
                    Activity.ShowAlert(GetString(Resource.String.device_error_low_memory), GetString(Resource.String.device_error_low_memory_expmsg));
                    break;
            }

            txt_link_about.Click += (e, i) => {

                Activity.StartWebIntent("http://www.lottery-info.example/about/");
            };
            return view;
        }

        void HideButtons()
        {
            this.mRegisterButton.Visibility = ViewStates.Gone;
            this.mLoginButton.Visibility = ViewStates.Gone;
            this.mTryAgainButton.Visibility = ViewStates.Gone;
        }
        void ShowButtons()
        {
            this.mRegisterButton.Visibility = ViewStates.Visible;
            this.mLoginButton.Visibility = ViewStates.Visible;
        }

        public override async void OnResume()
        {
            base.OnResume();
            // mCode is reset before the await, so a later OnResume, even one during the request,
            // does not start a second check.
            if (mCode == StartPageCode.CheckVersion)
            {
                mCode = StartPageCode.Void;
                var currVer = Global.GetAppVersionCode();
                VersionUpdate vu = null;
                //PROXY
                vu = await Proxy.GetLatestVersion();
           
                // The progress bar is hidden for every outcome before the result is examined.
                mprogressBarStartpage.Visibility = ViewStates.Gone;

                // A timed-out reply shows the retry button and an alert, then stops.
                if (vu != null && vu.TimedOut)
                {
                    mTryAgainButton.Visibility = ViewStates.Visible;
                    Activity.ShowAlert(GetString(Resource.String.timeoutErrorLongerMsg), GetString(Resource.String.timeoutErrorLongerMsgExp));
                    return;
                }

                // Example: installed 10, VersionCode 12, MustUpdate 11. Since 10 < 11, only the
                // mandatory alert shows and nothing else is offered. With MustUpdate 9 the user
                // continues as usual and a toast suggests the download.
                if (vu != null && currVer < vu.VersionCode)
                {
                    if (currVer < vu.MustUpdate)
                    {
                        Activity.ShowAlert(GetString(Resource.String.NewVersionMandatory), GetString(Resource.String.downloadnewversion));
                        return;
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
                        Android.Widget.Toast.MakeText(Activity, GetString(Resource.String.downloadnewversion), ToastLength.Long).Show();
                    }
                   
                }
                else if (vu == null)
                {
                    // A null reply is handled like a connection failure, with the same alert and
                    // retry as NoInternet.
                    Activity.ShowAlert(GetString(Resource.String.ProxyErrorInternetLong), GetString(Resource.String.ProxyErrorInternet2));
                    mTryAgainButton.Visibility = ViewStates.Visible;
                    return;
                }
                else
                {                    
                    // Up to date: a saved auth key continues at once, otherwise login and register
                    // are revealed.
                    if (LoginModel.AuthKey != null)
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

        /// <summary>
        /// Raises mContinue with this fragment as sender and null args.
        /// </summary>
        private void StartMain(bool notFirstLaunch)
        { 
            mContinue(this, null);
        }

    }
}
