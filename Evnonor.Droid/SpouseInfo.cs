/*
 * A fragment form that loads, edits and saves a spouse's details, photo and an uploaded file.
 * OnActivityCreated fills the spinners, then InitApplicantInformation fetches saved values over
 * REST and initViewValues applies them and finally clears mLockUI, which every handler checks
 * first. Picked photos and files come back through OnActivityResult, which starts mWorker (photo)
 * or mWorker2 (file) on a background thread. SaveBtn_Click validates every field, calls
 * Proxy.SaveSpouseInformation and raises mGoToNextTabFromSpouse. Static cache fields shared by all
 * instances keep the uploaded file between fragment instances until DestroyCache.
 */
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Content;
using Android.OS;
using Android.Provider;
using DalreNia.ModelEntities;
using Android.Database;
using DalreNia;
using Android.Graphics;
using System.ComponentModel;
using System.IO;
using DalreNia.Enums;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using Droid.Extensions;
using RestSharp;

namespace Evnonor.Droid
{
    /// <summary>
    /// Every user-facing handler and both worker methods return at once while mLockUI is set. The
    /// form therefore stays inert until the server data has been applied.
    /// </summary>
    public class SpouseInfo : Android.Support.V4.App.Fragment
    {

        /// <summary>
        /// Raised after a successful save, or straight away in disable mode. The bool is true only
        /// when the server returned a status different from the stored one. It is invoked without a
        /// null check, so a listener must be attached before Save is pressed.
        /// </summary>
        public event EventHandler<bool> mGoToNextTabFromSpouse;


        public ImageView mImageView;
        /// <summary>
        /// Wraps the photo state: decoding, validity status, upload and the progress and message
        /// views handed to it in OnCreateView.
        /// </summary>
        public MyImage mImage;
        /// <summary>
        /// mWorker saves the photo (MWorker_DoWork) and mWorker2 uploads the file
        /// (MWorker2_DoWork). Both click handlers refuse to start a new pick while either one is
        /// busy.
        /// </summary>
        BackgroundWorker mWorker;
        BackgroundWorker mWorker2;
        /// <summary>
        /// Snapshot of the shared login data taken in OnCreate. The LoginModel property below reads
        /// the same shared instance on every access.
        /// </summary>
        private LoginEvnonorModel mLoginModel;
        private bool mValidationMode;
        /// <summary>
        /// Computed once in OnCreate from the login status. When true, fields are read-only and
        /// Save moves to the next tab without validating or saving.
        /// </summary>
        private bool mDisableMode;
        /// <summary>
        /// Field views in on-screen order, passed to ScrollToFirstError. SaveBtn_Click marks most
        /// of them through Tag with true or false.
        /// </summary>
        private List<Android.Views.View> mAllViews;
        /// <summary>
        /// True from OnCreate until initViewValues reaches its last step. If that method throws
        /// earlier, or the login has no AuthKey, the form stays locked.
        /// </summary>
        private bool mLockUI;
        /// <summary>
        /// Set by OnSaveInstanceState. SaveBtn_Click clears it just before raising the navigation
        /// event. If it is set again afterwards, the controls are left as OnSaveInstanceState
        /// enabled them.
        /// </summary>
        private bool mSavedState;
        /// <summary>
        /// Loading overlay, hidden only when initViewValues completes.
        /// </summary>
        private RelativeLayout mProgressBarApplicantContainer;

        TextView mTxtWelcome2;

        EditText mFirstName;
        TextView mTxtErrFirstName;

        EditText mLastName;
        TextView mTxtErrLastName;

        EditText mMiddleName;
        TextView mTxtErrMiddleName;

        ImageView mAskMiddleName;

        Spinner mSpinnerGender;
        TextView mTxtErrGender;

        Spinner mSpinnerBirthCountry;
        TextView mTxtErrBirthCountry;

        Spinner mBirthDateDay;
        Spinner mBirthDateMonth;
        Spinner mBirthDateYear;
        LinearLayout mBirthDateParent;
        TextView mTxtErrBirthDate;
        TextView mTxtErrBirthDate2;
        /// <summary>
        /// For each date spinner, these lists hold the other two date spinners: group 1 serves the
        /// day spinner, group 2 the month spinner and group 3 the year spinner (see
        /// InitFormFields).
        /// </summary>
        List<Spinner> mListSpinnerGroup1;
        List<Spinner> mListSpinnerGroup2;
        List<Spinner> mListSpinnerGroup3;


        EditText mBirthCity;
        TextView mTxtErrBirthCity;

        Spinner mSpinnerNativityCountry;
        LinearLayout mSpinnerNativityCountryParent;
        TextView mTxtErNativityCountry;
        ImageView mAskNativityCountry;

        ScrollView mScrollViewApplicant;

        ProgressBar mProgressBarNext;

        Button mSaveBtn;
        LinearLayout minReviewContainer;
        TextView minReviewTxt;

        LinearLayout mPhotoErrContainer;
        TextView mPhotoErrTxt;

        Button mUploadFile;
        Button mViewFile;
        ProgressBar mProgressBarUploadFile;

        /// <summary>
        /// Created in initViewValues, so it is null until the server data has been applied.
        /// </summary>
        MyFile mFile;

        Spinner mSpinnerResidenceCountry;
        TextView mTxtErrResidenceCountry;

        Spinner mSpinnerEducationLevel;
        TextView mTxtErrEducationLevel;

        Spinner mSpinnerProfession;
        TextView mTxtErrProfession;

        /// <summary>
        /// Reads the shared login data on every access, so the Status assignment in SaveBtn_Click
        /// changes the instance that LoginModelAccess.SaveLoginModel persists.
        /// </summary>
        private LoginEvnonorModel LoginModel
        {
            get
            {
                return LoginModelAccess.Instance.InstanceLoginData;
            }
        }
        /// <summary>
        /// Handles three kinds of result. FILE_RESULT is a gallery photo, CALL_RESULT is a camera
        /// photo written to App._file, and any other request code is treated as a file pick for
        /// mFile. Photos are decoded here at view size and then saved by mWorker. Files are
        /// uploaded by mWorker2.
        /// </summary>
        public override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode,
               Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            try
            {
                Android.Net.Uri uri = null;
                string path = "";

                if (resultCode == Android.App.Result.Ok)
                {

                    string mimeType = string.Empty;

                    // When the result carries a URI, its MIME type must resolve. A result without
                    // data is accepted only from the camera, whose photo is read from App._file
                    // instead; mimeType then stays empty.
                    if (data != null && data.Data != null)
                    {
                        mimeType = data.Data.GetMimeType(Activity);
                        if (mimeType == null)
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.UnsupportedFormat), ToastLength.Long).Show();
                            return;
                        }
                    }
                    else if (requestCode != MyImage.CALL_RESULT)
                    {
                        Toast.MakeText(Activity, GetString(Resource.String.UnsupportedLocation), ToastLength.Long).Show();
                        return;
                    }

                    //From gallery
                    if (requestCode == MyImage.FILE_RESULT)
                    {
                        uri = data.Data;
                        path = Activity.GetPathToImageV2(data.Data);
                    }
                    //From camera
                    else if (requestCode == MyImage.CALL_RESULT)
                    {
                        // The media scan broadcast registers the new camera file with the media
                        // store. The same file then supplies both the URI and the path.
                        Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                        uri = Android.Net.Uri.FromFile(Evnonor.Droid.Global.App._file);
                        mediaScanIntent.SetData(uri);
                        Activity.SendBroadcast(mediaScanIntent);
                        path = Evnonor.Droid.Global.App._file.AbsolutePath;
                    }
                    else
                    {
                        // For a file pick, uri stays null, so the photo block below is skipped.
                        // mFile must already exist, which holds once initViewValues has run.
                        mFile.Data = data.Data;
                        mFile.MimeType = mimeType;

                        // Detaching before attaching keeps exactly one DoWork handler, however
                        // many picks happen on this worker. The Click wiring elsewhere uses the
                        // same pattern.
                        mWorker2.DoWork -= MWorker2_DoWork;
                        mWorker2.DoWork += MWorker2_DoWork;
                        mWorker2.RunWorkerAsync();
                    }

                    if (uri != null)
                    {
                        if (!mImage.isSupported(mimeType))
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.UnsupportedFormat), ToastLength.Long).Show();
                            return;
                        }
                        //Take image from sd card or gallery
                        int height = mImageView.Height;
                        int width = mImageView.Width;
                        mImage.Mime = mimeType;
                        Bitmap bitmapLoad = mImage.DecodeBitmapFromStream(uri, width, height, path);
                        if (bitmapLoad != null)
                        {

                            // State is set here, after a successful decode. If decoding returns
                            // null, nothing changes and no message is shown.
                            mImage.Thumbnail = bitmapLoad;
                            mImageView.SetImageBitmap(mImage.Thumbnail);
                            FormValidation.HideImageValidation(mImage);
                            mImage.ContentUri = uri;
                            mImage.FilePath = path;
                            // The progress indicator is shown before the background save starts.
                            // The success path in MWorker_DoWork does not hide it again.
                            mImage.InProgress.Visibility = ViewStates.Visible;

                            mWorker.DoWork -= MWorker_DoWork;
                            mWorker.DoWork += MWorker_DoWork;
                            mWorker.RunWorkerAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var logEn = new DalreNia.LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Spouse OnActivityResult",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}

                    }
                };

                Proxy.LogError(logEn);

                // Activity and GetString need the fragment to be attached, so error UI is skipped
                // once it has been detached.
                if (IsAdded == false)
                    return;

                mImage.InProgress.Visibility = ViewStates.Gone;
                Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
            }
        }


        /// <summary>
        /// Runs on the worker thread and blocks on SendFile with GetAwaiter().GetResult(). Every
        /// view change is posted with RunOnUiThread. After the upload, a valid result is written to
        /// local storage and, in cache mode, becomes the shared cached file.
        /// </summary>
        private void MWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            if (mLockUI)
                return;

            try
            {
                Activity.RunOnUiThread(() => { mProgressBarUploadFile.Visibility = ViewStates.Visible; });

                // Marking the cache stale before the upload means that a failed or interrupted
                // upload leaves it stale. InitApplicantInformation then asks the server to attach
                // the file again.
                if (MainApplication.CACHE_MODE_CV)
                    mStaleCacheFile = true;

                var result = mFile.SendFile("s").GetAwaiter().GetResult();
                // The fragment may have detached during the blocking upload, so the UI post is
                // skipped.
                if (IsAdded == false)
                    return;
                Activity.RunOnUiThread(() =>
                {
                    try
                    {
                        mProgressBarUploadFile.Visibility = ViewStates.Gone;
                        // On a valid result the local copy is written first. In cache mode this
                        // MyFile becomes the shared cache and is marked fresh, whether or not
                        // CreateFileOnSDK succeeded. The success toast depends on fStatus.
                        if (result != null && result.Valid)
                        {
                            //Create file
                            bool fStatus = mFile.CreateFileOnSDK("s");
                            if (MainApplication.CACHE_MODE_CV)
                            {
                                if (IsAdded == false)
                                    return;
                                mCacheFile = mFile;
                                mStaleCacheFile = false;
                            }
                            if (fStatus)
                            {

                                //File created only if image was valid
                                Toast.MakeText(Activity, GetString(Resource.String.UploadFileSuccess), ToastLength.Long).Show();
                            }
                        }
                        else
                        {
                            // A server message, when present, is shown as is; otherwise the
                            // generic error appears. Either way the file's side resources are
                            // released.
                            if (result != null && !string.IsNullOrEmpty(result.Message))
                            {
                                Toast.MakeText(Activity, result.Message, ToastLength.Long).Show();
                                mFile.DisposeSideResources();
                            }
                            else
                            {
                                Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
                                mFile.DisposeSideResources();
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        var logEn = new DalreNia.LogError.LogEntryNet()
                        {
                            ProcessName = "Evnonor app",
                            Title = "Applicant MWorker2_DoWork",
                            Message = ex.Message,
                            ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}

                    }
                        };

                        Proxy.LogError(logEn);
                        // Errors inside the UI-thread callback are logged and the side resources
                        // are released, with no message shown to the user.
                        mFile.DisposeSideResources();

                    }



                });

            }
            catch (Exception ex)
            {
                var logEn = new DalreNia.LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Spouse MWorker2_DoWork",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}

                    }
                };

                Proxy.LogError(logEn);

                if (IsAdded == false)
                    return;

                Activity.RunOnUiThread(() =>
                {
                    Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
                    mProgressBarUploadFile.Visibility = ViewStates.Gone;
                });
                // This call runs on the worker thread, while the toast and progress change are
                // still waiting for the UI thread.
                mFile.DisposeSideResources();


            }
        }


        /// <summary>
        /// Background save of the chosen photo. It decodes ContentUri again, bounded by
        /// PHOTO_MAX_SIZE on both sides, into Thumbnail, then blocks on SaveSmallPhoto. The photo
        /// is saved as the spouse type under the login's UniqueNum, and side resources are released
        /// afterwards. The upload result is not examined here.
        /// </summary>
        private void MWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (mLockUI)
                return;

            try
            {
                string fileName = null;

                // fileName is the last path segment, so "/storage/DCIM/a.jpg" gives "a.jpg". It
                // stays null when no file path is known.
                if (mImage.FilePath != null)
                {
                    fileName = System.IO.Path.GetFileName(mImage.FilePath);
                }

                mImage.Thumbnail = mImage.DecodeBitmapFromStream(mImage.ContentUri, MainApplication.PHOTO_MAX_SIZE, MainApplication.PHOTO_MAX_SIZE, mImage.FilePath);

                //Save image
                var resultUpload = mImage.SaveSmallPhoto(TypeOfID.SpouseUnique, mLoginModel.UniqueNum, fileName).GetAwaiter().GetResult();

                mImage.DisposeSideResources();

            }
            catch (Exception ex)
            {
                var logEn = new DalreNia.LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Spouse MWorker_DoWork",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}

                    }
                };

                Proxy.LogError(logEn);

                if (IsAdded == false)
                    return;

                Activity.RunOnUiThread(() =>
                {
                    Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
                    mImage.InProgress.Visibility = ViewStates.Gone;
                });
                mImage.DisposeSideResources();
            }

        }

        /// <summary>
        /// Looks up the MediaStore data column for a content URI and returns the first row's path.
        /// It returns null when the URI or the cursor is null.
        /// </summary>
        private string GetPathToGalleryImage(Android.Net.Uri uri)
        {
            if (uri != null)
            {
                string filePath = null;
                string[] projection = { MediaStore.MediaColumns.Data };

                using (ICursor cursor = Activity.ManagedQuery(uri, projection, null, null, null))
                {
                    if (cursor != null)
                    {
                        int columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.MediaColumns.Data);
                        // Only the first row is read; an empty cursor fails at GetString and the
                        // exception propagates to the caller.
                        cursor.MoveToFirst();
                        filePath = cursor.GetString(columnIndex);
                    }
                }

                return filePath;
            }
            return null;
        }
        /// <summary>
        /// Sets the form's starting state: it is locked and unsaved, with fresh workers and a login
        /// snapshot. The view fields do not exist yet; OnCreateView creates them.
        /// </summary>
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mLockUI = true;
            mSavedState = false;

            mWorker = new BackgroundWorker();
            mWorker2 = new BackgroundWorker();
            mLoginModel = LoginModelAccess.Instance.InstanceLoginData;
            mValidationMode = false;

            var status = LoginModel.Status;
            // Disable mode is fixed for this instance. A status change saved later by
            // SaveBtn_Click does not update it.
            mDisableMode = status.GetIfToDisable();

            mAllViews = new List<Android.Views.View>();

            // Keeps the soft keyboard hidden when the fragment's window first appears.
            Activity.Window.SetSoftInputMode(SoftInput.StateHidden);
        }


        /// <summary>
        /// Inflates the form, binds every view field and adds the field views to mAllViews in
        /// display order. It builds mImage from the photo container, progress and message views,
        /// and wires the Save, upload and view buttons.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                 Bundle savedInstanceState)
        {
            var sendView = inflater.Inflate(Resource.Layout.Spouse, container, false);


            mProgressBarApplicantContainer = sendView.FindViewById<RelativeLayout>(Resource.Id.progressBarApplicantContainer);

            TextView mTxtWelcome = sendView.FindViewById<TextView>(Resource.Id.txtWelcome);
            mTxtWelcome2 = sendView.FindViewById<TextView>(Resource.Id.txtWelcome2);

            mTxtWelcome.Typeface = FontsAccess.MainFont;
            mTxtWelcome2.Typeface = FontsAccess.MainFont;

            minReviewContainer = sendView.FindViewById<LinearLayout>(Resource.Id.minReviewContainer);
            minReviewTxt = sendView.FindViewById<TextView>(Resource.Id.minReviewTxt);
            minReviewTxt.Typeface = FontsAccess.MainFont;

            mPhotoErrContainer = sendView.FindViewById<LinearLayout>(Resource.Id.PhotoErrContainer);
            mPhotoErrTxt = sendView.FindViewById<TextView>(Resource.Id.PhotoErrTxt);
            mPhotoErrTxt.Typeface = FontsAccess.MainFont;


            mImageView = sendView.FindViewById<ImageView>(Resource.Id.image_view);
            mAllViews.Add(mImageView);//1

            RelativeLayout Container = sendView.FindViewById<RelativeLayout>(Resource.Id.Container1);
            ProgressBar InProgress = sendView.FindViewById<ProgressBar>(Resource.Id.InProgress);

            // MyImage receives this fragment together with the containers it uses to show
            // progress, review and error states for the photo.
            mImage = new MyImage(this, Container, minReviewContainer, mPhotoErrContainer, mPhotoErrTxt, minReviewTxt, InProgress, mImageView);

            mFirstName = sendView.FindViewById<EditText>(Resource.Id.firstName);
            mTxtErrFirstName = sendView.FindViewById<TextView>(Resource.Id.txtErrFirstName);
            mAllViews.Add(mFirstName);//2

            mLastName = sendView.FindViewById<EditText>(Resource.Id.lastName);
            mTxtErrLastName = sendView.FindViewById<TextView>(Resource.Id.txtErrLastName);
            mAllViews.Add(mLastName);//3


            mAskMiddleName = sendView.FindViewById<ImageView>(Resource.Id.askMiddleName);

            mMiddleName = sendView.FindViewById<EditText>(Resource.Id.middleName);
            mTxtErrMiddleName = sendView.FindViewById<TextView>(Resource.Id.txtErrMiddleName);
            mAllViews.Add(mMiddleName);//4

            mSpinnerGender = sendView.FindViewById<Spinner>(Resource.Id.spinnerGender);
            mTxtErrGender = sendView.FindViewById<TextView>(Resource.Id.txtErrGender);
            mAllViews.Add(mSpinnerGender);//5

            TextView mBirthDateLabel = sendView.FindViewById<TextView>(Resource.Id.birthDateLabel);
            mBirthDateDay = sendView.FindViewById<Spinner>(Resource.Id.spinnerDay);
            mBirthDateMonth = sendView.FindViewById<Spinner>(Resource.Id.spinnerMonth);
            mBirthDateYear = sendView.FindViewById<Spinner>(Resource.Id.spinnerYear);
            mBirthDateParent = sendView.FindViewById<LinearLayout>(Resource.Id.birthDateParent);
            // The date row registers its parent layout rather than the three spinners, so the
            // scroll target and the Tag flag cover the whole date.
            mAllViews.Add(mBirthDateParent);//6
            mListSpinnerGroup1 = new List<Spinner>();
            mListSpinnerGroup1.Add(mBirthDateMonth);
            mListSpinnerGroup1.Add(mBirthDateYear);
            mTxtErrBirthDate = sendView.FindViewById<TextView>(Resource.Id.txtErrBirthDate);
            mTxtErrBirthDate2 = sendView.FindViewById<TextView>(Resource.Id.txtErrBirthDate2);
            mTxtErrBirthDate2.Typeface = FontsAccess.MainFont;

            mListSpinnerGroup2 = new List<Spinner>();
            mListSpinnerGroup2.Add(mBirthDateDay);
            mListSpinnerGroup2.Add(mBirthDateYear);

            mListSpinnerGroup3 = new List<Spinner>();
            mListSpinnerGroup3.Add(mBirthDateDay);
            mListSpinnerGroup3.Add(mBirthDateMonth);

            mSpinnerBirthCountry = sendView.FindViewById<Spinner>(Resource.Id.spinnerBirthCountry);
            mTxtErrBirthCountry = sendView.FindViewById<TextView>(Resource.Id.txtErrBirthCountry);
            mAllViews.Add(mSpinnerBirthCountry);//7

            mBirthCity = sendView.FindViewById<EditText>(Resource.Id.birthCity);
            mTxtErrBirthCity = sendView.FindViewById<TextView>(Resource.Id.txtErrBirthCity);
            mAllViews.Add(mBirthCity);//8

            mSpinnerNativityCountry = sendView.FindViewById<Spinner>(Resource.Id.spinnerNativityCountry);
            mTxtErNativityCountry = sendView.FindViewById<TextView>(Resource.Id.txtErrNativityCountry);
            mAskNativityCountry = sendView.FindViewById<ImageView>(Resource.Id.askNationality);
            // Nativity country also registers its parent layout, which holds both the spinner and
            // its help icon.
            mSpinnerNativityCountryParent = sendView.FindViewById<LinearLayout>(Resource.Id.nativityCountryParent);
            mAllViews.Add(mSpinnerNativityCountryParent);//9

            mSpinnerResidenceCountry = sendView.FindViewById<Spinner>(Resource.Id.spinnerResidenceCountry);
            mTxtErrResidenceCountry = sendView.FindViewById<TextView>(Resource.Id.txtErrResidenceCountry);
            mAllViews.Add(mSpinnerResidenceCountry);//10


            mSpinnerEducationLevel = sendView.FindViewById<Spinner>(Resource.Id.spinnerEducationLevel);
            mTxtErrEducationLevel = sendView.FindViewById<TextView>(Resource.Id.txtErrEducationLevel);
            mAllViews.Add(mSpinnerEducationLevel);//11

            mSpinnerProfession = sendView.FindViewById<Spinner>(Resource.Id.spinnerProfession);
            mTxtErrProfession = sendView.FindViewById<TextView>(Resource.Id.txtErrProfession);
            mAllViews.Add(mSpinnerProfession);//12


            mProgressBarNext = sendView.FindViewById<ProgressBar>(Resource.Id.progressBarNext);

            mSaveBtn = sendView.FindViewById<Button>(Resource.Id.saveBtn);
            // Detaching before attaching keeps exactly one Click handler when OnCreateView runs
            // again on the same fragment instance.
            mSaveBtn.Click -= SaveBtn_Click;
            mSaveBtn.Click += SaveBtn_Click;

            mScrollViewApplicant = sendView.FindViewById<ScrollView>(Resource.Id.scrollViewApplicant);


            mUploadFile = sendView.FindViewById<Button>(Resource.Id.mUploadFile);
            mProgressBarUploadFile = sendView.FindViewById<ProgressBar>(Resource.Id.progressBarUploadFile);
            mUploadFile.Click -= MUploadFile_Click1;
            mUploadFile.Click += MUploadFile_Click1;

            mViewFile = sendView.FindViewById<Button>(Resource.Id.mViewFile);
            mViewFile.Click -= MViewFile_Click;
            mViewFile.Click += MViewFile_Click;

            return sendView;
        }

        /// <summary>
        /// Opens mFile's local copy. The button shows a message instead when nothing has been
        /// loaded or written to local storage yet.
        /// </summary>
        private void MViewFile_Click(object sender, EventArgs e)
        {
            if (mLockUI)
                return;

            if (mFile != null && mFile.PathToFileSDK != null)
            {
                mFile.ViewFile(false);
            }
            else
            {
                Toast.MakeText(Activity, GetString(Resource.String.NoFileToView), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Before a file pick it checks that the UI is unlocked, that neither worker is busy and
        /// that free memory is at least UPLOAD_FILE_MIN_MEMORY_SIZE. The guards run in that order
        /// and each failure stops the pick.
        /// </summary>
        private void MUploadFile_Click1(object sender, EventArgs e)
        {
            if (mLockUI)
                return;

            if (mWorker2.IsBusy || mWorker.IsBusy)
            {
                Activity.ShowAlert(GetString(Resource.String.Warning), GetString(Resource.String.WaitForProcess));
                return;
            }

            if (Activity.GetMemory() < MainApplication.UPLOAD_FILE_MIN_MEMORY_SIZE)
            {
                Activity.ShowAlert(GetString(Resource.String.LowMemory), GetString(Resource.String.FreeSomeApps));
                return;
            }

            MUploadFile_Click();

        }


        /// <summary>
        /// Spinners are filled from resource arrays before the server fetch starts, so
        /// initViewValues can select the saved values in them.
        /// </summary>
        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            InitFormFields();
            mAskMiddleName.Click -= MAskMiddleName_Click;
            mAskMiddleName.Click += MAskMiddleName_Click;

            mAskNativityCountry.Click -= MAskNativityCountry_Click;
            mAskNativityCountry.Click += MAskNativityCountry_Click;


            InitApplicantInformation();

        }

        private void MAskNativityCountry_Click(object sender, EventArgs e)
        {
            ((MainActivity)this.Activity).ShowAlert(Activity.GetString(Resource.String.tileMandatoryContinent), Activity.GetString(Resource.String.tileMandatoryContinentMsg));
        }

        private void MAskMiddleName_Click(object sender, EventArgs e)
        {
            ((MainActivity)this.Activity).ShowAlert(Activity.GetString(Resource.String.askMiddleName), Activity.GetString(Resource.String.askMiddleNameMsgPart1));
        }

        /// <summary>
        /// Validates each field, copies good values into an ApplicantInformation and accumulates
        /// the result in valid, so every error is shown rather than only the first. Tag records
        /// each view's result for ScrollToFirstError. The button stays disabled during the save and
        /// is re-enabled at the end unless OnSaveInstanceState ran meanwhile.
        /// </summary>
        private async void SaveBtn_Click(object sender, EventArgs e)
        {
            if (mLockUI)
                return;

            mSavedState = false;
            mSaveBtn.Enabled = false;

            if (!mDisableMode)
            {
                ApplicantInformation applicantInformation = new ApplicantInformation();

                bool valid = true;

                // The first name must pass the required-text check with a minimum length of 1. The
                // last name and birth city below use the same rule.
                if (FormValidation.ValidateRequiredEditText(mFirstName, 1, null, mTxtErrFirstName))
                {
                    applicantInformation.FirstName = mFirstName.Text;
                    mFirstName.Tag = true;
                }
                else
                {
                    valid = false;
                    mFirstName.Tag = false;
                }

                if (FormValidation.ValidateRequiredEditText(mLastName, 1, null, mTxtErrLastName))
                {
                    applicantInformation.LastName = mLastName.Text;
                    mLastName.Tag = true;
                }
                else
                {
                    valid = false;
                    mLastName.Tag = false;

                }

                // The middle name is optional and is copied without validation.
                applicantInformation.MiddleName = mMiddleName.Text;

                ArrayAdapterForSpinner adapter = (ArrayAdapterForSpinner)mSpinnerGender.Adapter;
                if (FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, mTxtErrGender, mSpinnerGender))
                {
                    SpinnerItem item = adapter.Items[adapter.PositionSelected];
                    // A selected value of "1" means male and any other integer means female. This
                    // mirrors initViewValues, which maps male to 1, female to 2 and unknown to 0.
                    // A non-numeric value makes int.Parse throw.
                    bool isMale = int.Parse(item.Value) == 1 ? true : false;
                    applicantInformation.IsMale = isMale;
                    mSpinnerGender.Tag = true;
                }
                else
                {
                    valid = false;
                    mSpinnerGender.Tag = false;


                }


                if (FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, mTxtErrGender, mSpinnerGender))
                {
                    SpinnerItem item = adapter.Items[adapter.PositionSelected];
                    bool isMale = int.Parse(item.Value) == 1 ? true : false;
                    applicantInformation.IsMale = isMale;
                    mSpinnerGender.Tag = true;
                }
                else
                {
                    valid = false;
                    mSpinnerGender.Tag = false;


                }

                //BIRTH DATE

                int birthDateDay = 0;
                int birthDateMonth = 0;
                int birthDateYear = 0;

                int? selection;

                // Each date part is validated on its own, and all three share one error text. A
                // null selection leaves that part at 0 and clears valid.
                selection = mBirthDateDay.ValidateSpinner(mTxtErrBirthDate);
                if (selection.HasValue)
                {
                    birthDateDay = selection.Value;
                    mBirthDateParent.Tag = true;
                }
                else
                {
                    mBirthDateParent.Tag = false;
                    valid = false;
                }
                selection = mBirthDateMonth.ValidateSpinner(mTxtErrBirthDate);
                if (selection.HasValue)
                {
                    birthDateMonth = selection.Value;
                    mBirthDateParent.Tag = true;
                }
                else
                {
                    mBirthDateParent.Tag = false;
                    valid = false;
                }
                selection = mBirthDateYear.ValidateSpinner(mTxtErrBirthDate);
                if (selection.HasValue)
                {
                    birthDateYear = selection.Value;
                    mBirthDateParent.Tag = true;
                }
                else
                {
                    valid = false;
                    mBirthDateParent.Tag = false;
                }

                // The full-date checks run only when all three parts are selected. ValidateDate
                // comes first, and the age check runs only for a date it accepts.
                // ValidateAgeAbove21 reports through the second error text.
                if (birthDateDay > 0 && birthDateMonth > 0 && birthDateYear > 0)
                {
                    applicantInformation.BirthDate = this.GetBirthDate(birthDateDay, birthDateMonth, birthDateYear);
                    if (!FormValidation.ValidateDate(applicantInformation.BirthDate, mTxtErrBirthDate, mBirthDateDay))
                    {
                        mBirthDateParent.Tag = false;
                        valid = false;
                    }
                    else
                    {
                        if (applicantInformation.BirthDate.HasValue)
                        {
                            if (!FormValidation.ValidateAgeAbove21(applicantInformation.BirthDate.Value, mTxtErrBirthDate2, mBirthDateYear))
                            {
                                mBirthDateParent.Tag = false;
                                valid = false;
                            }
                            else
                            {
                                mBirthDateParent.Tag = true;
                            }
                        }
                    }
                }

                // The date parts are stored only if everything checked so far passed. Any later
                // failure still blocks the save on its own.
                if (valid)
                {
                    applicantInformation.BirthDateDay = birthDateDay;
                    applicantInformation.BirthDateMonth = birthDateMonth;
                    applicantInformation.BirthDateYear = birthDateYear;
                }


                if (FormValidation.ValidateRequiredEditText(mBirthCity, 1, null, mTxtErrBirthCity))
                {
                    applicantInformation.BirthCity = mBirthCity.Text;
                    mBirthCity.Tag = true;
                }
                else
                {
                    valid = false;
                    mBirthCity.Tag = false;

                }

                selection = mSpinnerBirthCountry.ValidateSpinner(mTxtErrBirthCountry);
                if (selection.HasValue)
                {
                    applicantInformation.BirthCountryID = selection.Value;
                }
                else
                {
                    valid = false;
                }

                // Nativity country flags its parent layout, matching the view registered in
                // mAllViews.
                selection = mSpinnerNativityCountry.ValidateSpinner(mTxtErNativityCountry);
                if (selection.HasValue)
                {
                    applicantInformation.NativityCountryID = selection.Value;
                    mSpinnerNativityCountryParent.Tag = true;
                }
                else
                {
                    mSpinnerNativityCountryParent.Tag = false;
                    valid = false;
                }


                selection = mSpinnerEducationLevel.ValidateSpinner(mTxtErrEducationLevel);
                if (selection.HasValue)
                {
                    applicantInformation.EducationLevelID = selection.Value;
                }
                else
                {
                    valid = false;

                }


                selection = mSpinnerResidenceCountry.ValidateSpinner(mTxtErrResidenceCountry);
                if (selection.HasValue)
                {
                    applicantInformation.ResidentialCountryID = selection.Value;
                }
                else
                {
                    valid = false;

                }


                // Photo validity comes from mImage.PictureStatus, which initViewValues sets from
                // the server status, or to Missing when no image was returned.
                if (!mImage.IsValidPhoto)
                {
                    FormValidation.ShowImageError(mImage, mImage.ImageStatusMsg);
                    valid = false;
                    mImageView.Tag = false;

                }
                else
                {
                    mImageView.Tag = true;
                }




                if (valid)
                {
                    // Profession is optional and is read only once everything else is valid.
                    // InitFormFields sets it up with false, unlike the required spinners.
                    applicantInformation.ProfessionID = mSpinnerProfession.GetValueSpinner();

                    mProgressBarNext.Visibility = ViewStates.Visible;
                    Activity.Closekeyboard();

                    // The continuation after await touches views, so it depends on resuming on the
                    // UI thread.
                    var updateResult = await Proxy.SaveSpouseInformation(applicantInformation);
                    var updateTabResult = updateResult;

                    bool isUpdated = false;
                    // The login status is changed and persisted only when the save succeeded and
                    // the server's status differs. isUpdated reports this to listeners.
                    if (updateTabResult != null && updateTabResult.Result && LoginModel.Status != updateTabResult.Status)
                    {
                        isUpdated = true;
                        LoginModel.Status = updateTabResult.Status;
                        LoginModelAccess.SaveLoginModel();
                    }

                    // The fragment may detach during the await. The login status has already been
                    // saved by this point, but no UI is updated.
                    if (IsAdded == false)
                        return;

                    mProgressBarNext.Visibility = ViewStates.Gone;
                    if (updateTabResult != null && updateTabResult.Result)
                    {

                        // Spinners are disabled while listeners handle navigation. mSavedState is
                        // cleared just before, so only an OnSaveInstanceState triggered during the
                        // event counts. That method re-enables them itself.
                        DisableSpinners();
                        mSavedState = false;
                        mGoToNextTabFromSpouse(this, isUpdated);
                        if (!mSavedState)
                        {
                            EnableSpinners();
                        }

                    }
                    else
                    {
                        Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();

                    }
                }
                else
                {
                    // On any failure the scroll view moves to the first view in mAllViews flagged
                    // by the Tag values set above.
                    mScrollViewApplicant.ScrollToFirstError(mAllViews);

                }
            }
            else
            {
                // Disable mode skips validation and the server call and navigates with isUpdated
                // false, using the same spinner handling as the success path.
                DisableSpinners();
                mSavedState = false;
                mGoToNextTabFromSpouse(this, false);
                if (!mSavedState)
                {
                    EnableSpinners();
                }
            }

            if (!mSavedState)
            {
                mSaveBtn.Enabled = true;
            }
        }

        /// <summary>
        /// Starts the file picker. Its result reaches OnActivityResult with a request code matching
        /// neither photo code, so the final branch there handles it. The call does nothing until
        /// initViewValues has created mFile.
        /// </summary>
        private void MUploadFile_Click()
        {
            if (mLockUI)
                return;

            if (mFile != null)
            {
                mImageView.Tag = "File selected"; //trick to fallback when image is missing
                mFile.SelectFile();
            }
        }
        /// <summary>
        /// Fetches the saved spouse data with a GET request authorized by the login's AuthKey. It
        /// asks for a thumbnail sized to the image view and, when needed, the stored file. The
        /// response callback posts initViewValues to the UI thread. If there is no AuthKey, no
        /// request is made and the form stays locked.
        /// </summary>
        private void InitApplicantInformation()
        {
            if (mLoginModel.AuthKey != null)
            {
                try
                {
                    string url = MainApplication.PATH_API + "/Evnonor/GetSpouseApplicantInformation";
                    var client = new RestClient(url);
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("Authorization", "Basic " + mLoginModel.AuthKey);

                    request.AddHeader("Content-Type", "application/json");

                    // THUMBNAIL_MAX_SIZE_DP is converted to device pixels using the image view's
                    // display metrics, so the server scales the thumbnail for this screen.
                    int thumbnailImageMaxSize = MainApplication.THUMBNAIL_MAX_SIZE_DP.ConvertDpToPixels(mImageView);
                    // + 1 dp not necessary because is included in the max size
                    request.AddParameter("thumbnailLargestSide", thumbnailImageMaxSize);
                    // attachCV is true when cache mode is off, or when the cache is stale. Only
                    // cache mode with a fresh cache sends false, and initViewValues then reuses
                    // mCacheFile.
                    request.AddParameter("attachCV", (!MainApplication.CACHE_MODE_CV || mStaleCacheFile));

                    // The catch below covers building and starting the request. The callback runs
                    // later, outside it.
                    var asyncHandle = client.ExecuteAsync<ApplicantInformation>(request, response =>
                    {

                        // The response can arrive after the fragment has detached, in which case
                        // it is dropped.
                        if (IsAdded == false)
                            return;

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            if (response.Data != null)
                            {
                                ApplicantInformation info = response.Data;
                                Activity.RunOnUiThread(() =>
                                {

                                    initViewValues(info);

                                }
                              );

                            }
                            else
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
                                }
                            );

                            }
                        }
                        else
                        {

                            Activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
                            }
                            );
                        }


                    });


                }
                catch (Exception ex)
                {
                    var logEn = new DalreNia.LogError.LogEntryNet()
                    {
                        ProcessName = "Evnonor app",
                        Title = "InitApplicantInformation spouse",
                        Message = ex.Message,
                        ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}

                    }
                    };

                    Proxy.LogError(logEn);

                    if (IsAdded == false)
                        return;

                    Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
                }

            }
        }

        /// <summary>
        /// Applies server data to every field, the photo and the file, then unlocks the form as its
        /// final step. The order matters: any exception before the end leaves mLockUI true and the
        /// loading overlay visible.
        /// </summary>
        private void initViewValues(ApplicantInformation info, bool cacheMode = false)
        {
            try
            {
                mFirstName.InitEditText(mTxtErrFirstName, true, mDisableMode, info.FirstName);
                mLastName.InitEditText(mTxtErrLastName, true, mDisableMode, info.LastName);
                mBirthCity.InitEditText(mTxtErrBirthCity, true, mDisableMode, info.BirthCity);


                mMiddleName.InitEditText(mTxtErrMiddleName, false, mDisableMode, info.MiddleName);



                mTxtWelcome2.Text = info.FirstName + " " + info.LastName;

                // Gender maps true to 1, false to 2 and null to 0, the same codes that
                // SaveBtn_Click parses back.
                mSpinnerGender.InitSpinnerValue(info.IsMale.HasValue ? (info.IsMale.Value == true ? 1 : 2) : 0);
                mSpinnerBirthCountry.InitSpinnerValue(info.BirthCountryID);

                // Without a birth date, all three spinners get 0.
                this.mBirthDateDay.InitSpinnerValue(info.BirthDate.HasValue ? info.BirthDate.Value.Day : 0);
                this.mBirthDateMonth.InitSpinnerValue(info.BirthDate.HasValue ? info.BirthDate.Value.Month : 0);
                this.mBirthDateYear.InitSpinnerValue(info.BirthDate.HasValue ? info.BirthDate.Value.Year : 0);

                mSpinnerNativityCountry.InitSpinnerValue(info.NativityCountryID);
                mSpinnerResidenceCountry.InitSpinnerValue(info.ResidentialCountryID);
                mSpinnerEducationLevel.InitSpinnerValue(info.EducationLevelID);


                // The profession spinner is left unchanged when the server has no profession.
                if (info.ProfessionID.HasValue)
                {
                    mSpinnerProfession.InitSpinnerValue(info.ProfessionID.Value);
                }


                // Image is Base64 text. ImageBase64 feeds ImageBytes, which is decoded at the
                // view's current size. The Thumbnail flag chooses the decoder.
                if (!string.IsNullOrEmpty(info.Image))
                {
                    mImage.ImageBase64 = info.Image;
                    int height = mImageView.Height;
                    int width = mImageView.Width;

                    if (!info.Thumbnail)
                    {
                        mImageView.SetImageBitmap(mImage.DecodeBitmapFromByteArray(mImage.ImageBytes, width, height, null));
                    }
                    else
                    {
                        mImageView.SetImageBitmap(mImage.DecodeBitmapFromByteArrayForThumbnail(mImage.ImageBytes, width, height, null));
                    }
                    // The fragment may have detached during the decode, so photo status UI is
                    // skipped.
                    if (IsAdded == false)
                        return;

                    // PictureStatus decides IsValidPhoto and ImageStatusMsg, which drive both the
                    // message shown here and the photo check in SaveBtn_Click.
                    mImage.PictureStatus = info.ImageStatus;
                    if (mImage.IsValidPhoto)
                    {
                        FormValidation.ShowImageValid(mImage, mImage.ImageStatusMsg);
                    }
                    else
                    {
                        FormValidation.ShowImageError(mImage, mImage.ImageStatusMsg);
                    }
                    mImage.DisposeSideResources();
                }
                else
                {
                    mImage.PictureStatus = PictureStatus.Missing;
                    FormValidation.ShowImageMissing(mImage, mImage.ImageStatusMsg);

                }
                // Photo picking is wired only when the photo's state allows an upload. Otherwise
                // the image view stays unclickable.
                if (mImage.CanUpload)
                {
                    mImageView.Click -= MImageView_Click;

                    mImageView.Click += MImageView_Click;
                }


                //Extra process for caching, neccesary because the first app view is use and is propagate
                //You never see the real state
                if (info.CV != null && info.CV.DataBase64String != null && info.CV.FileName != null)
                {

                    // There are three cases. If the server sent the file, mFile is built from it
                    // and, in cache mode, cached as fresh. If cache mode has a fresh cache, a new
                    // MyFile copies only its local path and MIME type. Otherwise mFile is empty
                    // and, in cache mode, the cache is marked fresh.
                    mFile = new MyFile(mProgressBarUploadFile, this, info.CV, "s");
                    if (MainApplication.CACHE_MODE_CV)
                    {
                        mCacheFile = mFile;
                        mStaleCacheFile = false;
                    }

                }
                else if (MainApplication.CACHE_MODE_CV && !mStaleCacheFile && mCacheFile != null)
                {

                    mFile = new MyFile(mProgressBarUploadFile, this);
                    mFile.PathToFileSDK = mCacheFile.PathToFileSDK;
                    mFile.MimeType = mCacheFile.MimeType;

                }
                else
                {
                    mFile = new MyFile(mProgressBarUploadFile, this);
                    // Marking the cache fresh here means the next load sends attachCV false and,
                    // finding no cached file, lands in this branch again.
                    if (MainApplication.CACHE_MODE_CV)
                        mStaleCacheFile = false;

                }

                mValidationMode = true;


                Activity.Closekeyboard();
                mProgressBarApplicantContainer.Visibility = ViewStates.Gone;
                mLockUI = false;

            }
            catch (Exception ex)
            {
                var logEn = new DalreNia.LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Spouse initViewValues",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}

                    }
                };

                Proxy.LogError(logEn);

                if (IsAdded == false)
                    return;

                Toast.MakeText(Activity, GetString(Resource.String.GeneralErrorMsg), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Binds each spinner to its resource array with disable mode applied. Nativity and
        /// residence country get a mandatory message, profession is marked not required, and the
        /// year list is built from a minimum age of 21. The last call links the birth-country
        /// spinner to nativity country.
        /// </summary>
        private void InitFormFields()
        {

            mSpinnerGender.InitSpinner(mTxtErrGender, Resource.Array.genders, mDisableMode, this);
            mSpinnerBirthCountry.InitSpinner(mTxtErrBirthCountry, Resource.Array.countries, mDisableMode, this);

            mBirthDateDay.InitSpinnerGroup(mTxtErrBirthDate, Resource.Array.days, mListSpinnerGroup1, mDisableMode, this);
            mBirthDateMonth.InitSpinnerGroup(mTxtErrBirthDate, Resource.Array.months, mListSpinnerGroup2, mDisableMode, this);
            // The parameter order differs from InitSpinnerGroup: the fragment comes before disable
            // mode, and the group list comes last.
            mBirthDateYear.InitSpinnerFromAge(mTxtErrBirthDate, Resource.Array.years, 21, this, mDisableMode, mListSpinnerGroup3);
            mSpinnerNativityCountry.InitSpinner(mTxtErNativityCountry, Resource.Array.countries, mDisableMode, this, true, Resource.String.mandatoryContinent);
            mSpinnerResidenceCountry.InitSpinner(mTxtErrResidenceCountry, Resource.Array.countries, mDisableMode, this, true, Resource.String.mandatoryResidenceCountry);
            mSpinnerEducationLevel.InitSpinner(mTxtErrEducationLevel, Resource.Array.educationLevels, mDisableMode, this);
            mSpinnerProfession.InitSpinner(mTxtErrProfession, Resource.Array.professions, mDisableMode, this, false);


            mSpinnerBirthCountry.SyncSpinnerNativityAndBirthCountry(mSpinnerNativityCountry);

        }

        /// <summary>
        /// Opens the photo chooser after the same guards as a file pick, but it checks free memory
        /// against UPLOAD_PHOTO_MIN_MEMORY_SIZE. The choice returns through OnActivityResult as a
        /// gallery or camera result.
        /// </summary>
        private void MImageView_Click(object sender, EventArgs e)
        {
            if (mLockUI)
                return;

            if (mWorker.IsBusy || mWorker2.IsBusy)
            {
                Activity.ShowAlert(GetString(Resource.String.Warning), GetString(Resource.String.WaitForProcess));
                return;
            }

            if (Activity.GetMemory() < MainApplication.UPLOAD_PHOTO_MIN_MEMORY_SIZE)
            {
                Activity.ShowAlert(GetString(Resource.String.LowMemory), GetString(Resource.String.FreeSomeApps));
                return;
            }

            mImage.Actionbar_mOpenSelectPhotoDialog(false);
        }

        //These are to avoid serialization errors
        private void EnableSpinners()
        {
            this.mSpinnerGender.Enabled = true;
            this.mSpinnerBirthCountry.Enabled = true;
            this.mBirthDateDay.Enabled = true;
            this.mBirthDateMonth.Enabled = true;
            this.mBirthDateYear.Enabled = true;
            this.mSpinnerNativityCountry.Enabled = true;
            this.mSpinnerResidenceCountry.Enabled = true;
            this.mSpinnerEducationLevel.Enabled = true;
            this.mSpinnerProfession.Enabled = true;
        }


        /// <summary>
        /// Disables the same nine spinners that EnableSpinners enables. SaveBtn_Click calls it
        /// before raising the navigation event.
        /// </summary>
        private void DisableSpinners()
        {
            this.mSpinnerGender.Enabled = false;
            this.mSpinnerBirthCountry.Enabled = false;
            this.mBirthDateDay.Enabled = false;
            this.mBirthDateMonth.Enabled = false;
            this.mBirthDateYear.Enabled = false;
            this.mSpinnerNativityCountry.Enabled = false;
            this.mSpinnerResidenceCountry.Enabled = false;
            this.mSpinnerEducationLevel.Enabled = false;
            this.mSpinnerProfession.Enabled = false;
        }

        /// <summary>
        /// Deletes the local file copy unless cache mode holds a fresh cache. In that case the file
        /// may be shared through mCacheFile and is removed by DestroyCache instead.
        /// </summary>
        public override void OnDestroy()
        {
            if (!MainApplication.CACHE_MODE_CV || mStaleCacheFile)
            {
                //Cleaning temporal file
                if (mFile != null && !string.IsNullOrEmpty(mFile.PathToFileSDK) && System.IO.File.Exists(mFile.PathToFileSDK))
                {
                    System.IO.File.Delete(mFile.PathToFileSDK);
                }
            }
            base.OnDestroy();
        }


        /// <summary>
        /// Records that state was saved, so SaveBtn_Click leaves the controls alone. It re-enables
        /// the button and spinners before the base class saves view state.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            mSavedState = true;
            mSaveBtn.Enabled = true;
            EnableSpinners();
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Static, so these fields outlive any one fragment and every SpouseInfo instance shares
        /// them. mStaleCacheFile starts true, so the first load of the process asks the server for
        /// the file.
        /// </summary>
        private static ApplicantInformation mCacheInfo;
        private static MyImage mCacheImage;
        private static MyFile mCacheFile;
        private static bool mStaleCacheFile = true;
        private static bool mStaleCacheImage;

        /// <summary>
        /// Deletes the cached local file if it exists, drops every cached reference and marks the
        /// caches stale. The next InitApplicantInformation therefore requests the file from the
        /// server again.
        /// </summary>
        public static void DestroyCache()
        {
            if (mCacheFile != null && !string.IsNullOrEmpty(mCacheFile.PathToFileSDK) && System.IO.File.Exists(mCacheFile.PathToFileSDK))
            {
                System.IO.File.Delete(mCacheFile.PathToFileSDK);
            }
            mCacheFile = null;
            mCacheInfo = null;
            mCacheImage = null;
            mStaleCacheFile = true;
            mStaleCacheImage = true;
        }
    }
}
