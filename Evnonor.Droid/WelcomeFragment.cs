/*
 * Welcome-screen fragment that starts loading once its activity exists. It checks that the user
 * has an auth key, is online and has enough memory. It then fetches a WelcomeModel from the proxy
 * and shows the message and form status it carries. Version checking rides on that request: the
 * static mVersionOk remembers a passed check across instances, and a mandatory update raises
 * mMustUpdate instead of showing the page. Failures show an alert and a try-again button that
 * reruns the whole sequence, while exceptions are toasted and sent to Proxy.LogError. Continue
 * raises mGoToNextTab, and InitView persists the returned form status into the login model.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Droid.Extensions;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using DalreNia.Enums;
using DalreNia.ModelEntities;
using DalreNia.LogError;
using System.Collections.Generic;
using Android.Content;
using Android.App;
using RestSharp;
using System;

namespace Evnonor.Droid
{
    /// <summary>
    /// welcome message
    /// </summary>
    public class WelcomeFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Raised by the Continue button with null args.
        /// </summary>
        public event EventHandler mGoToNextTab;
        /// <summary>
        /// Raised by CheckAllOk when the installed version is below the reply's MustUpdate.
        /// </summary>
        public event EventHandler mMustUpdate;

        TextView mTxtWelcomeMsg;
        TextView mTxtHieMsg;
        TextView mTxtPaid;
        TextView mTxtWelcomeStatus;
        TextView mTxtWelcomeStatusExpMsg;
        Button mBtnContinue;
        Button mBtnTryAgain;

        /// <summary>
        /// Static, so it outlives any single fragment. It is null until a version check passes,
        /// then true until ClearCache sets it back to null. It is never set to false, so HasValue
        /// and Value are true together.
        /// </summary>
        static bool? mVersionOk;

        RelativeLayout mProgressBarContainer;
        ProgressBar mProgressBar;

        /// <summary>
        /// Shared login data from the LoginModelAccess singleton, read fresh on each access.
        /// </summary>
        LoginEvnonorModel LoginModel
        {
            get
            {
                return Evnonor.Droid.ModelEntities.LoginModelAccess.Instance.InstanceLoginData;
            }
        }

        MainApplication Global
        {
            get
            {
                return (MainApplication)Android.App.Application.Context;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
          
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            View view = inflater.Inflate(Resource.Layout.WelcomeFragment, container, false);

            mBtnTryAgain = view.FindViewById<Button>(Resource.Id.btnWelcomeTryAgain);
            mTxtWelcomeMsg = view.FindViewById<TextView>(Resource.Id.txtWelcomeMsg);
            mBtnContinue = view.FindViewById<Button>(Resource.Id.btnWelcomeContinue);
            mProgressBarContainer = view.FindViewById<RelativeLayout>(Resource.Id.rellayWelcomeProgressBarContainer);
            mProgressBar = view.FindViewById<ProgressBar>(Resource.Id.pbWelcomeProgressBar);
            mTxtHieMsg = view.FindViewById<TextView>(Resource.Id.txtWelcomeHieMsg);
            mTxtWelcomeStatus = view.FindViewById<TextView>(Resource.Id.txtWelcomeStatus);
            mTxtWelcomeStatusExpMsg = view.FindViewById<TextView>(Resource.Id.txtWelcomeStatusExpMsg);
            mTxtPaid = view.FindViewById<TextView>(Resource.Id.txtWelcomePaid);

            mTxtWelcomeStatus.Typeface = FontsAccess.MainFont;
            mTxtWelcomeStatusExpMsg.Typeface = FontsAccess.MainFont;
            mTxtWelcomeMsg.Typeface = FontsAccess.MainFont;
            mBtnContinue.Typeface = FontsAccess.MainFont;
            mTxtHieMsg.Typeface = FontsAccess.MainFont;
            mTxtPaid.Typeface = FontsAccess.MainFont;

            // Removing first leaves a single retry handler on this button.
            mBtnTryAgain.Click -= MBtnTryAgain_Click;
            mBtnTryAgain.Click += MBtnTryAgain_Click;

            mBtnContinue.Click += (sender, e) =>
            {
                mGoToNextTab(this, null);
            };

            // Fills the Welcome format string's first placeholder with the first and last name
            // joined by a space.
            mTxtHieMsg.Text = string.Format(GetString(Resource.String.Welcome), LoginModel.FirstName + " " + LoginModel.LastName);

            return view;
        }

        /// <summary>
        /// Shows progress in place of retry and reruns InitWelcome2. InitWelcome2 catches
        /// exceptions raised inside it with its own handler, so this one mostly guards
        /// HideTryAgain.
        /// </summary>
        void MBtnTryAgain_Click(object sender, EventArgs ea)
        {
            try
            {
                HideTryAgain();
                InitWelcome2();
            }
            catch (Exception e)
            {
                Android.Widget.Toast toast1 = Android.Widget.Toast.MakeText(this.Activity, this.GetString(Resource.String.error), Android.Widget.ToastLength.Long);
                toast1.Show();
                LogEntryNet log = new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Proxy MBtnTryAgain_Click",
                    Message = e.Message,
                    ExtendedProperties = new Dictionary<string, object>()
                        {
                            {"Ex", e.Message },
                            {"StackTrace", e.StackTrace }
                        }
                };
                Proxy.LogError(log);
            }
        }

        /// <summary>
        /// Loading starts here rather than in OnCreateView because InitWelcome2 needs Activity for
        /// connectivity, memory and alerts.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            InitWelcome2();
        }

        /// <summary>
        /// Runs the checks in order (auth key, connectivity, memory), then the proxy request, then
        /// CheckAllOk, and renders the page only when that returns true. Any exception is toasted
        /// and logged through Proxy.LogError.
        /// </summary>
        async void InitWelcome2()
        {
            WelcomeModel model = null;
            try
            {
                // Without an auth key nothing is loaded and the progress bar is left as is.
                if (LoginModel.AuthKey == null)
                {
                    return;
                }

                // Check internet
                if (Activity.IsOnline() == false)
                {
                    Activity.ShowAlert(GetString(Resource.String.ProxyErrorInternetLong), GetString(Resource.String.ProxyErrorInternet2));
                    ShowTryAgain();
                    return;
                }

                // Check the app has the minimun memory
                bool lowMemory = Activity.GetMemory() < MainApplication.APP_MIN_MEMORY_SIZE;
                // Low memory shows an alert but, unlike the offline case, no retry button.
                if (lowMemory)
                {
                    Activity.ShowAlert(GetString(Resource.String.device_error_low_memory), GetString(Resource.String.device_error_low_memory_expmsg));
                    return;
                }

                //PROXY
                bool onlyVersion = mVersionOk.HasValue ? false : true;
                // onlyVersion is true only while mVersionOk has no value. That is before any
                // version check has passed in this process, or after ClearCache.
                model = await Proxy.GetWelcomeModel2(onlyVersion);

                // The fragment may be detached during the await. In that case the reply is dropped
                // instead of touching Activity or views.
                if (!IsAdded)
                    return;

                if (CheckAllOk(model))
                {
                    InitView(model);
                }
            }
            catch (Exception e)
            {
                Android.Widget.Toast toast1 = Android.Widget.Toast.MakeText(this.Activity, this.GetString(Resource.String.error), Android.Widget.ToastLength.Long);
                toast1.Show();
                LogEntryNet log = new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Proxy InitWelcome2",
                    Message = e.Message,
                    ExtendedProperties = new Dictionary<string, object>()
                        {
                            {"Ex", e.Message },
                            {"StackTrace", e.StackTrace }
                        }
                };
                Proxy.LogError(log);
            }
        }

        /// <summary>
        /// Poniendo visible el btn de try again y ocultando el progress bar
        /// </summary>
        void ShowTryAgain()
        {
            mBtnTryAgain.Visibility = ViewStates.Visible;
            mProgressBar.Visibility = ViewStates.Gone;
        }

        void HideTryAgain()
        {
            mBtnTryAgain.Visibility = ViewStates.Gone;
            mProgressBar.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Returns true only when the page may be shown. Every false path has already shown an
        /// alert with retry, logged out, or raised mMustUpdate.
        /// </summary>
        bool CheckAllOk(WelcomeModel model)
        {
            //Check initial response
            if (model == null)
            {
                Activity.ShowAlert(GetString(Resource.String.ProxyErrorInternetLong), GetString(Resource.String.ProxyErrorInternet2));
                ShowTryAgain();
                return false;
            }

            // if mVersionOk is true, don't check the version.
            if (mVersionOk != null && mVersionOk.Value)
                return true;

            //Check version
            VersionUpdate vu = model.Version;
            var currVer = this.Global.GetAppVersionCode();

            // A timed-out reply shows an alert and retry, and does not set mVersionOk.
            if (vu != null && vu.TimedOut)
            {
                Activity.ShowAlert(GetString(Resource.String.timeoutErrorLongerMsg), GetString(Resource.String.timeoutErrorLongerMsgExp));
                ShowTryAgain();
                return false;
            }
            // An unauthorised reply logs out through the host, which is cast to MainActivity.
            if (vu != null && vu.UnAuth)
            {
                ((MainActivity)Activity).PerformLogOut();
                return false;
            }
            // Example: installed 10, VersionCode 12, MustUpdate 11 raises mMustUpdate. With
            // MustUpdate 10 the check passes, mVersionOk becomes true and a toast suggests
            // updating.
            if (vu != null && currVer < vu.VersionCode)
            {
                if (currVer < vu.MustUpdate)
                {
                    mMustUpdate(this, null);
                    return false;
                }
                else
                {
                    mVersionOk = true;
                    Toast.MakeText(Activity, GetString(Resource.String.downloadnewversion), ToastLength.Long).Show();
                    return true;
                }
            }
            else if (vu == null)
            {
                // A missing version is treated as a connection failure.
                Activity.ShowAlert(GetString(Resource.String.ProxyErrorInternetLong), GetString(Resource.String.ProxyErrorInternet2));
                ShowTryAgain();
                return false;
            }
            else
            {
                // Up to date: later calls skip the version checks until ClearCache.
                mVersionOk = true;
                return true;
            }
        }

        /// <summary>
        /// Fetches the welcome model directly with RestSharp, sending the stored AuthKey as a Basic
        /// Authorization header. It skips the connectivity, memory and version checks that
        /// InitWelcome2 makes.
        /// </summary>
        void InitWelcome()
        {
            try
            {
                if (LoginModel.AuthKey == null)
                {
                    return;
                }

                //Start HTTP MESS
                string URL_GetWelcome = MainApplication.PATH_API + "/Evnonor/GetWelcomeModel";

                var client = new RestSharp.RestClient(URL_GetWelcome);
                var request = new RestSharp.RestRequest(RestSharp.Method.GET);

                request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                request.AddHeader("Content-Type", "application/json");

                // The callback may run off the UI thread, so both outcomes marshal through
                // RunOnUiThread. IsAdded is checked first because Activity may be gone by then.
                client.ExecuteAsync<WelcomeModel>(request, response =>
                {
                    if (!IsAdded)
                        return;

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {

                        Activity.RunOnUiThread(() =>
                        {
                            InitView(response.Data);
                        });
                    }
                    else // REST fails
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            Android.Widget.Toast toast1 = Android.Widget.Toast.MakeText(this.Activity, this.GetString(Resource.String.error), Android.Widget.ToastLength.Long);
                            toast1.Show();
                        });
                    }
                });
            }
            catch (Exception e)
            {
                Android.Widget.Toast toast1 = Android.Widget.Toast.MakeText(this.Activity, this.GetString(Resource.String.error), Android.Widget.ToastLength.Long);
                toast1.Show();
                LogEntryNet log = new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Proxy GetWelcomeModel",
                    Message = e.Message,
                    ExtendedProperties = new Dictionary<string, object>()
                        {
                            {"Ex", e.Message },
                            {"StackTrace", e.StackTrace }
                        }
                };
                Proxy.LogError(log);
            }
        }

        /// <summary>
        /// The Paid label is set before the null check, so it shows for paid users even when res is
        /// null.
        /// </summary>
        public void InitView(WelcomeModel res)
        {
            if (LoginModel.Paid)
            {
                mTxtPaid.Visibility = ViewStates.Visible;
            }

            if (res == null)
            {
                Toast.MakeText(this.Activity, this.GetString(Resource.String.error), ToastLength.Long).Show();
                return;
            }

            // Any MessageType other than 1, 2, 3 or 8 gets the generic welcome text.
            switch (res.MessageType)
            {
                case 1: //new form
                    mTxtWelcomeMsg.Text = GetString(Resource.String.ProxyWelcomeNewForm);
                    break;
                case 2: //indication not filled
                    mTxtWelcomeMsg.Text = GetString(Resource.String.ProxyWelcomeIndications);
                    break;
                case 3: //indication filled and valid, misc fields missing
                    mTxtWelcomeMsg.Text = GetString(Resource.String.ProxyWelcomeIndicationsOk);
                    break;
                case 8: //Confirmed or eligibility
                    mTxtWelcomeMsg.Text = GetString(Resource.String.ProxyWelcomeConfirmedMessage);
                    break;
                default:
                    mTxtWelcomeMsg.Text = GetString(Resource.String.WelcomeMessage);
                    break;
            }

            // Statuses not listed leave both status texts unchanged.
            switch (res.FormStatus)
            {
                case FormStatus.Autosaved:
                case FormStatus.AutotriggeredEmailSent:
                case FormStatus.EmailSent:
                case FormStatus.EmailResent:
                case FormStatus.AutosavedLL:
                    mTxtWelcomeStatus.Text = GetString(Resource.String.FormIsIncomplete);
                    mTxtWelcomeStatusExpMsg.Text = GetString(Resource.String.ToContinueYourApp);
                    break;
                case FormStatus.BecauseOfYourNationality:
                case FormStatus.Cancelled:
                    mTxtWelcomeStatus.Text = GetString(Resource.String.CancelledApp);
                    mTxtWelcomeStatusExpMsg.Text = GetString(Resource.String.ToBegin);
                    break;
                case FormStatus.Pending:
                case FormStatus.PendingLL:
                case FormStatus.Leads:
                case FormStatus.Sales_Up:
                case FormStatus.Apply_Sent:
                case FormStatus.Apply_Resent:
                case FormStatus.Visa_Info:
                case FormStatus.Eligibility_Yes:
                case FormStatus.Eligibility_No:
                case FormStatus.Critical:
                    mTxtWelcomeStatus.Text = GetString(Resource.String.FormSumittedSatus);
                    mTxtWelcomeStatusExpMsg.Text = GetString(Resource.String.FormSumittedSatusEM);
                    break;
            }

            // Stores the returned status in the shared login model and persists it with
            // SaveLoginModel.
            LoginModel.Status = res.FormStatus;
            LoginModelAccess.SaveLoginModel();

            // Progress is hidden and Continue shown only here, after a non-null model has been
            // rendered.
            mProgressBarContainer.Visibility = ViewStates.Gone;
            mBtnContinue.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Forgets the passed version check. The next InitWelcome2 in any instance then calls
        /// GetWelcomeModel2 with onlyVersion true and checks the version again.
        /// </summary>
        public static void ClearCache()
        {
            mVersionOk = null;
        }
    }
}
