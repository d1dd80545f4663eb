/*
 * Fragment that loads the user's contact details from the web API into a form, validates them and
 * saves them back through the shared proxy. OnCreate reads the login status and decides whether
 * the form is read-only. OnCreateView binds the widgets. OnActivityCreated sets up the spinners
 * and starts an asynchronous GET whose callback fills the form on the UI thread and unlocks it.
 * The save button validates every field, posts the result, updates the stored login status if it
 * changed, and raises mGoToNextTabFromContact. A flag set in OnSaveInstanceState lets the save
 * path know whether the fragment's state was saved while the event handler ran.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Droid.Extensions;
using Java.Lang;
using RestSharp;
using System.Collections.Generic;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using DalreNia;
using DalreNia.Enums;
using DalreNia.LogError;
using DalreNia.ModelEntities;

namespace Evnonor.Droid.Fragments
{
    public class Contact : Android.Support.V4.App.Fragment
    {
        #region Private Fields

        /// <summary>
        /// Overlay shown while the form loads. Only initViewValues hides it, so it stays visible if
        /// loading fails or never starts.
        /// </summary>
        RelativeLayout mProgressBarApplicantContainer;
        /// <summary>
        /// Set to false in OnCreate. No other code in this class reads or writes it.
        /// </summary>
        bool mValidationMode;
        /// <summary>
        /// Read-only flag taken from the login status in OnCreate. When true, fields are
        /// initialised disabled, and saving skips validation and only moves to the next tab.
        /// </summary>
        bool mDisableMode;
        FormStatus mStatus;
        Button mSaveBtn;
        /// <summary>
        /// Views in screen order that are passed to ScrollToFirstError. Each gets a true or false
        /// Tag during validation.
        /// </summary>
        List<View> mAllViews;
        ScrollView mScrollViewContact;
        ProgressBar mProgressBarNext;
        /// <summary>
        /// True from OnCreate until initViewValues finishes without an exception. While true, save
        /// clicks are ignored, so a form that was never filled cannot be submitted.
        /// </summary>
        bool mLockUI;
        /// <summary>
        /// Set by OnSaveInstanceState. The save handler clears it before raising the next-tab event
        /// and checks it afterwards, to tell whether state was saved during the event.
        /// </summary>
        bool mSavedState;
        /// <summary>
        /// Raised after a successful save, or straight away in read-only mode. The bool is true
        /// only when the server returned a status different from the stored one. The event is
        /// invoked without a null check, so a subscriber must be attached before the first save.
        /// </summary>
        public event System.EventHandler<bool> mGoToNextTabFromContact;

        EditText mEmail;
        TextView mTxtErrEmail;

        EditText mEmail2;
        TextView mTxtErrEmail2;

        EditText mStreet;
        LinearLayout mStreetParent;
        TextView mTxtErrStreet;

        EditText mHouseNumber;
        TextView mTxtErrHouseNumber;

        EditText mCity;
        TextView mTxtErrCity;

        EditText mZIP;
        TextView mTxtErrZIP;

        EditText mProvince;
        TextView mTxtErrProvince;

        Spinner mSpinnerCountry;
        LinearLayout mSpinnerCountryParent;
        TextView mTxtErrCountry;

        Spinner mSpinnerTelephone;
        EditText mTelephone;
        EditText mCode;
        TextView mTxtErrTelephoneCode;
        TextView mTxtErrTelephone;
        LinearLayout mPhoneParent;

        Spinner mMSpinnerTelephone;
        EditText mMTelephone;
        EditText mMCode;
        TextView mMTxtErrTelephoneCode;
        TextView mMTxtErrTelephone;

        Spinner mFSpinnerTelephone;
        EditText mFTelephone;
        EditText mFCode;
        TextView mFTxtErrTelephoneCode;
        TextView mFTxtErrTelephone;
        #endregion



        /// <summary>
        /// Read on every access instead of being cached, so it always returns whatever the shared
        /// singleton holds at that moment, including after RefreshLoginModel or a status update.
        /// </summary>
        private LoginEvnonorModel LoginModel
        {
            get
            {
                return LoginModelAccess.Instance.InstanceLoginData;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.mSavedState = false;
            this.mLockUI = true;
            // Keeps the soft keyboard hidden when the fragment opens.
            this.Activity.Window.SetSoftInputMode(SoftInput.StateHidden);
            this.mValidationMode = false;

            // The status is captured once here, so disable mode stays fixed for the life of the
            // fragment even if a save later changes the status.
            this.mStatus = this.LoginModel.Status;
            this.mDisableMode = this.mStatus.GetIfToDisable();
            this.mAllViews = new List<View>();
        }

        /// <summary>
        /// When create the view
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated without attaching it to the container, as a fragment's view
            // must be. The fragment manager adds it later.
            View view = inflater.Inflate(Resource.Layout.Contact, container, false);

            mEmail = view.FindViewById<EditText>(Resource.Id.Email);
            mTxtErrEmail = view.FindViewById<TextView>(Resource.Id.txtErrEmail);
            // Views are added to mAllViews in their on-screen order: email, second email, street
            // block, country block, phone block. ScrollToFirstError receives them in this order.
            this.mAllViews.Add(mEmail);

            mEmail2 = view.FindViewById<EditText>(Resource.Id.Email2);
            mTxtErrEmail2 = view.FindViewById<TextView>(Resource.Id.txtErrEmail2);
            this.mAllViews.Add(mEmail2);

            mStreet = view.FindViewById<EditText>(Resource.Id.Street);
            mTxtErrStreet = view.FindViewById<TextView>(Resource.Id.txtErrStreet);
            mStreetParent = view.FindViewById<LinearLayout>(Resource.Id.StreetParent);
            // For the street field, the parent layout is tracked and tagged instead of the
            // EditText itself, so the whole block carries the validity flag.
            this.mAllViews.Add(mStreetParent);

            ImageView btnHelpMark = view.FindViewById<ImageView>(Resource.Id.btn_help_mark);
            // Help icons cast the hosting activity to MainActivity. This fragment therefore
            // assumes it is always hosted by that activity.
            btnHelpMark.Click += (s, e) => { ((MainActivity)this.Activity).ShowAlert(this.Activity.GetString(Resource.String.heading_street_help), this.Activity.GetString(Resource.String.text_street_help)); };

            mHouseNumber = view.FindViewById<EditText>(Resource.Id.HouseNumber);
            mTxtErrHouseNumber = view.FindViewById<TextView>(Resource.Id.txtErrHouseNumer);
            ImageView btnHelpMark1 = view.FindViewById<ImageView>(Resource.Id.btn_help_mark1);
            btnHelpMark1.Click += (s, e) => { ((MainActivity)this.Activity).ShowAlert(this.Activity.GetString(Resource.String.heading_housenumber_help), this.Activity.GetString(Resource.String.text_housenumber_help)); };


            mCity = view.FindViewById<EditText>(Resource.Id.City);
            mTxtErrCity = view.FindViewById<TextView>(Resource.Id.txtErrCity);
            ImageView btnHelpMark2 = view.FindViewById<ImageView>(Resource.Id.btn_help_mark2);
            btnHelpMark2.Click += (s, e) => { ((MainActivity)this.Activity).ShowAlert(this.Activity.GetString(Resource.String.heading_city_help), this.Activity.GetString(Resource.String.text_city_help)); };

            mZIP = view.FindViewById<EditText>(Resource.Id.ZIP);
            mTxtErrZIP = view.FindViewById<TextView>(Resource.Id.txtErrZIP);
            ImageView btnHelpMark3 = view.FindViewById<ImageView>(Resource.Id.btn_help_mark3);
            btnHelpMark3.Click += (s, e) => { ((MainActivity)this.Activity).ShowAlert(this.Activity.GetString(Resource.String.heading_zip_help), this.Activity.GetString(Resource.String.text_zip_help)); };

            mProvince = view.FindViewById<EditText>(Resource.Id.Province);
            mTxtErrProvince = view.FindViewById<TextView>(Resource.Id.txtErrProvince);
            ImageView btnHelpMark4 = view.FindViewById<ImageView>(Resource.Id.btn_help_mark4);
            btnHelpMark4.Click += (s, e) => { ((MainActivity)this.Activity).ShowAlert(this.Activity.GetString(Resource.String.heading_province_help), this.Activity.GetString(Resource.String.text_province_help)); };

            mSpinnerCountry = view.FindViewById<Spinner>(Resource.Id.SpinnerCountry);
            mSpinnerCountryParent = view.FindViewById<LinearLayout>(Resource.Id.SpinnerCountryParent);
            mTxtErrCountry = view.FindViewById<TextView>(Resource.Id.txtErrCountry);
            ImageView btnHelpMark5 = view.FindViewById<ImageView>(Resource.Id.btn_help_mark5);
            btnHelpMark5.Click += (s, e) => { ((MainActivity)this.Activity).ShowAlert(this.Activity.GetString(Resource.String.heading_country_help), this.Activity.GetString(Resource.String.text_country_help)); };
            this.mAllViews.Add(mSpinnerCountryParent);

            mSpinnerTelephone = view.FindViewById<Spinner>(Resource.Id.SpinnerTelephone);
            mCode = view.FindViewById<EditText>(Resource.Id.Code);
            mPhoneParent = view.FindViewById<LinearLayout>(Resource.Id.phoneParent);
            mTelephone = view.FindViewById<EditText>(Resource.Id.Telephone);
            mTxtErrTelephoneCode = view.FindViewById<TextView>(Resource.Id.txtErr_Telephone_code);
            mTxtErrTelephone = view.FindViewById<TextView>(Resource.Id.txtErrTelephone);
            // All three phone rows (main, mobile, fax) share this single parent entry in
            // mAllViews. Mobile and fax have no view of their own there.
            this.mAllViews.Add(mPhoneParent);

            mMSpinnerTelephone = view.FindViewById<Spinner>(Resource.Id.M_SpinnerTelephone);
            mMCode = view.FindViewById<EditText>(Resource.Id.M_Code);
            mMTelephone = view.FindViewById<EditText>(Resource.Id.M_Telephone);
            mMTxtErrTelephoneCode = view.FindViewById<TextView>(Resource.Id.M_txtErr_Telephone_code);
            mMTxtErrTelephone = view.FindViewById<TextView>(Resource.Id.M_txtErrTelephone);

            mFSpinnerTelephone = view.FindViewById<Spinner>(Resource.Id.F_SpinnerTelephone);
            mFCode = view.FindViewById<EditText>(Resource.Id.F_Code);
            mFTelephone = view.FindViewById<EditText>(Resource.Id.F_Telephone);
            mFTxtErrTelephoneCode = view.FindViewById<TextView>(Resource.Id.F_txtErr_Telephone_code);
            mFTxtErrTelephone = view.FindViewById<TextView>(Resource.Id.F_txtErrTelephone);

            mSaveBtn = view.FindViewById<Button>(Resource.Id.btn_save_contact);
            mSaveBtn.Click += MSaveBtn_Click;
            mProgressBarApplicantContainer = view.FindViewById<RelativeLayout>(Resource.Id.progress_bar_applicant_container);
            mScrollViewContact = view.FindViewById<ScrollView>(Resource.Id.contact_information);
            mProgressBarNext = view.FindViewById<ProgressBar>(Resource.Id.progress_bar_next);
            return view;
        }

        /// <summary>
        /// When activity is created
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The InitSpinner calls use different argument orders and counts, so they resolve to
            // different extension overloads. Only the country spinner gets its own error string
            // resource.
            this.mSpinnerCountry.InitSpinner(this.mTxtErrCountry, Resource.Array.countries, this.mDisableMode, this, true, Resource.String.error_select_country);
            this.mSpinnerTelephone.InitSpinner(this.mTxtErrTelephoneCode, Resource.Array.country_code, this, this.mDisableMode);
            this.mMSpinnerTelephone.InitSpinner(this.mMTxtErrTelephoneCode, Resource.Array.country_code, this.mDisableMode, this);
            this.mFSpinnerTelephone.InitSpinner(this.mFTxtErrTelephoneCode, Resource.Array.country_code, this.mDisableMode, this);

            // The spinners must be initialised before the load starts, because the callback later
            // sets their values through InitSpinnerValue and InitSpinnerValueWithRepetition.
            this.InitContactInformation();
        }

        /// <summary>
        /// Button save click listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MSaveBtn_Click(object sender, System.EventArgs e)
        {
            // Ignored until initViewValues has filled the form, so a save cannot send empty data
            // over values that are still loading.
            if (mLockUI)
                return;
            this.mSavedState = false;
            // The button stays disabled during validation and the network call. The last lines
            // re-enable it unless OnSaveInstanceState already did so.
            mSaveBtn.Enabled = false;
            bool validForm = true;

            if (!this.mDisableMode)
            {
                ContactDetailsInformation contactInfo = new ContactDetailsInformation();

                // The first email must be non-empty (minimum length 1) and well formed. The second
                // email only goes through the format check.
                if (FormValidation.ValidateRequiredEditText(mEmail, 1, null, this.mTxtErrEmail)
                    && FormValidation.IsValidEmail(mEmail, this.mTxtErrEmail))
                {
                    contactInfo.Email = mEmail.Text;
                    // The Tag on each checked view records pass or fail. validForm collects the
                    // overall result, so one failure blocks the save even when later checks pass.
                    mEmail.Tag = true;
                }
                else
                {
                    validForm = false;
                    mEmail.Tag = false;
                }

                if (FormValidation.IsValidEmail(mEmail2, this.mTxtErrEmail2))
                {
                    contactInfo.Email2 = mEmail2.Text;
                    mEmail2.Tag = true;
                }
                else
                {
                    validForm = false;
                    mEmail2.Tag = false;
                }

                if (FormValidation.ValidateRequiredEditText(mStreet, 1, null, this.mTxtErrStreet))
                {
                    contactInfo.AddressStreet = mStreet.Text;
                    mStreetParent.Tag = true;
                }
                else
                {
                    validForm = false;
                    mStreetParent.Tag = false;
                }

                // ValidateSpinner returns null when nothing valid is selected and shows the error
                // in mTxtErrCountry. Otherwise it returns the selected id.
                int? selectedCountry = this.mSpinnerCountry.ValidateSpinner(this.mTxtErrCountry);
                if (selectedCountry != null)
                {
                    contactInfo.CountryID = (int)selectedCountry;
                    this.mSpinnerCountryParent.Tag = true;
                }
                else
                {
                    validForm = false;
                    this.mSpinnerCountryParent.Tag = false;
                }

                string country_code = this.mSpinnerTelephone.GetValueSpinnerStr();
                // A main phone code is accepted from either the spinner or the typed code field,
                // and the spinner value wins when both exist. For example, spinner "49" with typed
                // "1" stores "49". When both are missing, ValidateSpinnerStr only runs to show the
                // error.
                if (country_code != null || !string.IsNullOrEmpty(this.mCode.Text))
                {
                    if (country_code != null)
                        contactInfo.TelephoneCountryCode = country_code;
                    else
                        contactInfo.TelephoneCountryCode = this.mCode.Text;
                    this.mPhoneParent.Tag = true;
                }
                else
                {
                    this.mSpinnerTelephone.ValidateSpinnerStr(this.mTxtErrTelephoneCode);
                    validForm = false;
                    this.mPhoneParent.Tag = false;
                }

                // mPhoneParent.Tag is written by every phone check in turn, so after this block it
                // holds the result of the last check that ran. validForm still records every
                // failure.
                if (FormValidation.ValidateRequiredEditText(mTelephone, 1, null, this.mTxtErrTelephone))
                {
                    contactInfo.Telephone = mTelephone.Text;
                    mPhoneParent.Tag = true;
                }
                else
                {
                    validForm = false;
                    mPhoneParent.Tag = false;
                }

                // Mobile rule, part one: a mobile number with no typed code requires a spinner
                // selection. An empty number clears any spinner error left from an earlier
                // attempt.
                if (!string.IsNullOrEmpty(this.mMTelephone.Text) && string.IsNullOrEmpty(this.mMCode.Text))
                {
                    country_code = this.mMSpinnerTelephone.ValidateSpinnerStr(this.mMTxtErrTelephoneCode);
                    if (country_code != null)
                    {
                        this.mPhoneParent.Tag = true;
                    }
                    else
                    {
                        validForm = false;
                        this.mPhoneParent.Tag = false;
                    }
                }
                else if (string.IsNullOrEmpty(this.mMTelephone.Text))
                {
                    FormValidation.HideRequiredSpinnerError(this.mMTxtErrTelephoneCode, this.mMSpinnerTelephone);
                }

                // Mobile rule, part two: once a mobile code is chosen in the spinner, the number
                // becomes required. Otherwise any old number error is hidden. The two parts
                // together make code and number required as a pair.
                if (this.mMSpinnerTelephone.GetValueSpinnerStr() != null)
                {
                    if (FormValidation.ValidateRequiredEditText(this.mMTelephone, 1, null, this.mMTxtErrTelephone))
                    {
                        this.mPhoneParent.Tag = true;
                    }
                    else
                    {
                        validForm = false;
                        this.mPhoneParent.Tag = false;
                    }
                }
                else
                {
                    FormValidation.HideRequiredEditText(this.mMTelephone, this.mMTxtErrTelephone);
                }

                // Fax uses the same paired rules as mobile, applied to the F-prefixed spinner,
                // code and number.
                if (!string.IsNullOrEmpty(this.mFTelephone.Text) && string.IsNullOrEmpty(this.mFCode.Text))
                {
                    country_code = this.mFSpinnerTelephone.ValidateSpinnerStr(this.mFTxtErrTelephoneCode);
                    if (country_code != null)
                    {
                        this.mPhoneParent.Tag = true;
                    }
                    else
                    {
                        validForm = false;
                        this.mPhoneParent.Tag = false;
                    }
                }
                else if (string.IsNullOrEmpty(this.mFTelephone.Text))
                {
                    FormValidation.HideRequiredSpinnerError(this.mFTxtErrTelephoneCode, this.mFSpinnerTelephone);
                }

                if (this.mFSpinnerTelephone.GetValueSpinnerStr() != null)
                {
                    if (FormValidation.ValidateRequiredEditText(this.mFTelephone, 1, null, this.mFTxtErrTelephone))
                    {
                        this.mPhoneParent.Tag = true;
                    }
                    else
                    {
                        validForm = false;
                        this.mPhoneParent.Tag = false;
                    }
                }
                else
                {
                    FormValidation.HideRequiredEditText(this.mFTelephone, this.mFTxtErrTelephone);
                }

                // On success, mobile and fax errors are cleared before any data is sent, so
                // warnings from an earlier failed attempt do not stay on screen.
                if (validForm)
                {
                    FormValidation.HideRequiredEditText(this.mFTelephone, this.mFTxtErrTelephone);
                    FormValidation.HideRequiredSpinnerError(this.mFTxtErrTelephoneCode, this.mFSpinnerTelephone);

                    FormValidation.HideRequiredEditText(this.mMTelephone, this.mMTxtErrTelephone);
                    FormValidation.HideRequiredSpinnerError(this.mMTxtErrTelephoneCode, this.mMSpinnerTelephone);

                    // House number, city, ZIP and province are copied without validation, and may
                    // therefore be empty.
                    contactInfo.AddressStreet = this.mStreet.Text;
                    contactInfo.AddressHouseNumber = this.mHouseNumber.Text;
                    contactInfo.AddressCity = this.mCity.Text;
                    contactInfo.AddressZipCode = this.mZIP.Text;
                    contactInfo.AddressProvstate = this.mProvince.Text;
                    // Joins code and number with a hyphen. For example, code "49" and telephone
                    // "301234" give "49-301234".
                    contactInfo.TelephoneFull = contactInfo.TelephoneCountryCode + "-" + contactInfo.Telephone;
                    contactInfo.Mobilephone = this.mMTelephone.Text;
                    // The mobile and fax full numbers are built only from the typed code fields,
                    // and only when both code and number are non-empty. Otherwise they stay unset.
                    if (!string.IsNullOrEmpty(this.mMCode.Text) && !string.IsNullOrEmpty(this.mMTelephone.Text))
                    {
                        contactInfo.MobilephoneFull = this.mMCode.Text + "-" + this.mMTelephone.Text;
                    }

                    if (!string.IsNullOrEmpty(this.mFCode.Text) && !string.IsNullOrEmpty(this.mFTelephone.Text))
                    {
                        contactInfo.FaxNumberFull = this.mFCode.Text + "-" + this.mFTelephone.Text;
                    }

                    this.mProgressBarNext.Visibility = Android.Views.ViewStates.Visible;
                    // The UI is re-enabled only after this await. A null result and a result with
                    // Result false are both reported as a connection problem below.
                    UpdateTabResult result = await Global.Proxy.SaveContactInformation(contactInfo);
                    // Did the model status changed? If yes, sets the TabsShow()
                    bool statusChanged = false;
                    // The new status is written to the shared login model and persisted before the
                    // IsAdded check, so it is kept even when the fragment was detached during the
                    // call.
                    if (result != null && result.Result && this.LoginModel.Status != result.Status)
                    {
                        statusChanged = true;
                        this.LoginModel.Status = result.Status;
                        LoginModelAccess.SaveLoginModel();
                    }
                    // After the await the fragment may no longer be attached, and Activity and
                    // GetString would then be unusable. The early return also leaves the progress
                    // bar and disabled button untouched.
                    if (!this.IsAdded)
                        return;

                    this.mProgressBarNext.Visibility = Android.Views.ViewStates.Gone;
                    if (result != null && result.Result)
                    {
                        // Spinners are locked while the next-tab handler runs. If the handler
                        // causes OnSaveInstanceState, that method re-enables them and sets
                        // mSavedState, so the re-enable here is skipped.
                        this.DisableSpinners();
                        this.mSavedState = false;
                        this.mGoToNextTabFromContact(this, statusChanged);
                        if (!this.mSavedState)
                            this.EnableSpinners();
                    }
                    else
                    {
                        Toast.MakeText(this.Activity, GetString(Resource.String.problem_connection), ToastLength.Long).Show();
                    }
                }
                else
                {
                    // A failed validation only scrolls to the first view whose Tag marks it
                    // invalid. Nothing is sent.
                    mScrollViewContact.ScrollToFirstError(this.mAllViews);
                }
            }
            else
            {
                // In read-only mode no field is read or validated. The form simply advances, with
                // statusChanged always false.
                this.DisableSpinners();
                this.mSavedState = false;
                this.mGoToNextTabFromContact(this, false);
                if (!this.mSavedState)
                    this.EnableSpinners();
            }

            // Skipped after OnSaveInstanceState, which has already enabled the button itself.
            if (!this.mSavedState)
               this.mSaveBtn.Enabled = true;
        }

        #region NET Public Methods

        /// <summary>
        /// gets the form data and shows it
        /// </summary>
        private void InitContactInformation()
        {
            // Reloads the stored login data first, so the auth key checked next is current. When
            // the key is null, nothing is requested, and the form stays locked with the overlay
            // showing.
            LoginModelAccess.RefreshLoginModel();
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    var url = MainApplication.PATH_API + "/Evnonor/GetContactDetailsInformation";
                    var client = new RestClient(url);
                    var request = new RestRequest(Method.GET);
                    // Sends the stored auth key as a Basic Authorization header on a GET to
                    // PATH_API plus the contact-details route.
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    // The callback runs after this method returns, so its exceptions are not
                    // caught by the surrounding try. Only failures while building and starting the
                    // request reach the catch.
                    client.ExecuteAsync<ContactDetailsInformation>(request, (response) =>
                    {
                        // The fragment may have been detached before the response arrived.
                        // Returning here avoids touching a null Activity.
                        if (!this.IsAdded)
                            return;
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            if (response.Data != null)
                            {
                                ContactDetailsInformation info = response.Data;
                                // UI widgets may only be changed on the UI thread, so the response
                                // handling is marshalled there. Any non-OK status, or an OK status
                                // with no body, shows the connection-problem toast.
                                this.Activity.RunOnUiThread(() => this.initViewValues(info, false));
                            }
                            else
                            {
                                this.Activity.RunOnUiThread(() =>
                                {
                                    Toast.MakeText(this.Activity, this.GetString(Resource.String.problem_connection), ToastLength.Long).Show();
                                });
                            }
                        }
                        else
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(this.Activity, this.GetString(Resource.String.problem_connection), ToastLength.Long).Show();
                            });
                        }
                    });
                }
                catch (System.Exception ex)
                {
                    // The error is logged through the proxy first, then shown to the user only if
                    // the fragment is still attached.
                    LogEntryNet log = new LogEntryNet() { ProcessName = "Evnonor app", Title = "InitContactInformation", Message = ex.Message,
                        ExtendedProperties = new Dictionary<string, object> { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } } };
                    Proxy.LogError(log);
                    if (!this.IsAdded)
                        return;
                    Toast.MakeText(this.Activity, GetString(Resource.String.problem_connection), ToastLength.Long).Show();
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// initViewValues
        /// </summary>
        /// <param name="info"></param>
        /// <param name="cacheMode">whether the info comes from the cache or from online</param>
        void initViewValues(ContactDetailsInformation info, bool cacheMode = false)
        {
            // Fills the form and, only if every step succeeds, hides the overlay and clears
            // mLockUI. An exception leaves the form locked. The cacheMode parameter is not read
            // here.
            try
            {
                // The bool argument marks the field as required. Email, street and main telephone
                // pass true, and the rest pass false. Disabled mode is applied to each field here.
                this.mEmail.InitEditText(this.mTxtErrEmail, true, this.mDisableMode, info.Email);
                this.mEmail2.InitEditText(this.mTxtErrEmail2, false, this.mDisableMode, info.Email2);
                this.mStreet.InitEditText(this.mTxtErrStreet, true, this.mDisableMode, info.AddressStreet);
                this.mHouseNumber.InitEditText(this.mTxtErrHouseNumber, false, this.mDisableMode, info.AddressHouseNumber);
                this.mCity.InitEditText(this.mTxtErrCity, false, this.mDisableMode, info.AddressCity);
                this.mZIP.InitEditText(this.mTxtErrZIP, false, this.mDisableMode, info.AddressZipCode);
                this.mProvince.InitEditText(this.mTxtErrProvince, false, this.mDisableMode, info.AddressProvstate);

                this.mSpinnerCountry.InitSpinnerValue(info.CountryID);
                // Avoids the call to recoverTelephoneCode during the first load
                this.mSpinnerTelephone.Tag = false;
                this.mMSpinnerTelephone.Tag = false;
                this.mFSpinnerTelephone.Tag = false;

                // Each code EditText is linked to its spinner before the spinner values are set,
                // so selecting the stored value also updates the linked code field.
                this.mSpinnerTelephone.SyncEditTextWithSpinner(this.mCode);
                this.mMSpinnerTelephone.SyncEditTextWithSpinner(this.mMCode);
                this.mFSpinnerTelephone.SyncEditTextWithSpinner(this.mFCode);
                this.mSpinnerTelephone.InitSpinnerValueWithRepetition(info.TelephoneCountryCodeID);
                // A stored code id greater than 0 is also written as text into the code field. For
                // example, id 49 becomes "49". Zero or negative ids leave whatever the spinner
                // sync produced.
                if (info.TelephoneCountryCodeID > 0)
                    this.mCode.Text = info.TelephoneCountryCodeID.ToString();
                this.mTelephone.InitEditText(this.mTxtErrTelephone, true, this.mDisableMode, info.Telephone);

                this.mMSpinnerTelephone.InitSpinnerValueWithRepetition(info.MobilephoneCountryCodeID);
                if (info.MobilephoneCountryCodeID > 0)
                    this.mMCode.Text = info.MobilephoneCountryCodeID.ToString();
                this.mMTelephone.InitEditText(this.mMTxtErrTelephone, false, this.mDisableMode, info.Mobilephone);

                this.mFSpinnerTelephone.InitSpinnerValueWithRepetition(info.FaxNumberCountryCodeID);
                if (info.FaxNumberCountryCodeID > 0)
                    this.mFCode.Text = info.FaxNumberCountryCodeID.ToString();
                this.mFTelephone.InitEditText(this.mFTxtErrTelephone, false, this.mDisableMode, info.FaxNumber);

                this.mProgressBarApplicantContainer.Visibility = Android.Views.ViewStates.Gone;
                // Unlocking comes last, so a save click cannot read partly filled fields.
                this.mLockUI = false;
            }
            catch (System.Exception ex)
            {
                LogEntryNet log = new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "InitContactInformation initViewValues",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object> { { "Ex", ex.Message }, { "StackTrace", ex.StackTrace } }
                };
                Proxy.LogError(log);

                // Logging happens even when detached. The toast needs an attached Activity.
                if (!this.IsAdded)
                    return;
                Toast.MakeText(this.Activity, GetString(Resource.String.problem_connection), ToastLength.Long).Show();
            }
        }


        /// <summary>
        /// enables the spinners
        /// </summary>
        private void EnableSpinners()
        {
            this.mSpinnerCountry.Enabled = true;
            this.mSpinnerTelephone.Enabled = true;
            this.mMSpinnerTelephone.Enabled = true;
            this.mFSpinnerTelephone.Enabled = true;
        }

        /// <summary>
        /// disables the spinners
        /// </summary>
        private void DisableSpinners()
        {
            this.mSpinnerCountry.Enabled = false;
            this.mSpinnerTelephone.Enabled = false;
            this.mMSpinnerTelephone.Enabled = false;
            this.mFSpinnerTelephone.Enabled = false;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Signals to the save handler that state was saved during the next-tab event. The
            // button and spinners are re-enabled before the base call so their enabled state is
            // saved and the restored form is not left locked.
            this.mSavedState = true;
            this.mSaveBtn.Enabled = true;
            this.EnableSpinners();
            base.OnSaveInstanceState(outState);
        }
        #endregion
    }
}
