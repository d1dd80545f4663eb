using Droid.Extensions;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DalreNia;
using DalreNia.Enums;
using DalreNia.ModelEntities;
using System.ComponentModel;
using System.Collections.Generic;
using Android.Net;
using Android.Graphics;
using Android.Content;
using System;
using System.IO;
using Evnonor.Droid.Global;
using Android.Support.V4.App;
using RestSharp;
using Evnonor.Droid.ModelEntities;
using Fragment = Android.Support.V4.App.Fragment;
using LogError = DalreNia.LogError;

namespace Evnonor.Droid
{
    /// <summary>
    /// A fragment used to enter some of the applicant information, contains save button
    /// and "to the next tab" button
    /// </summary>
    public class Applicant : Fragment
    {
        /// <summary>
        /// A photo object, stores all the relevent information about the photo
        /// </summary>
        public MyImage mImage;
        /// <summary>
        /// A file object, stores all the relevent information about the CV
        /// </summary>
        private MyFile mFile;
        /// <summary>
        /// A MainApplication object, used to gain access to resources in MainApplication clsss
        /// </summary>
        private MainApplication Main
        {
            get
            {
                return (MainApplication)Application.Context;
            }
        }
        /// <summary>
        /// A LoginEvnonorModel object, stores all the info about the Login status,
        /// Nationality and Residential country (from the model) and FormStatus
        /// </summary>
        private LoginEvnonorModel LoginModel
        {
            get
            {
                return LoginModelAccess.Instance.InstanceLoginData;
            }
        }
        /// <summary>
        /// A background worker for saving the original photo,
        /// used in the OnActivityResult function
        /// </summary>
        private BackgroundWorker mWorker;
        /// <summary>
        /// A background worker for saving the CV to memory,
        /// used in the OnActivityResult function
        /// </summary>
        private BackgroundWorker mWorker2;
        /// <summary>
        /// the container relative layout for this fragment
        /// </summary>
        RelativeLayout mProgressBarApplicantContainer = null;
        /// <summary>
        /// Welcome header textview 2
        /// </summary>
        TextView mTxtWelcome2;
        /// <summary>
        /// The first name textbox
        /// </summary>
        private EditText mFirstName = null;
        /// <summary>
        /// The error textview for field first name
        /// </summary>
        private TextView mTxtErrFirstName = null;
        /// <summary>
        /// The last name textbox
        /// </summary>
        private EditText mLastName = null;
        /// <summary>
        /// The error textview for field last name
        /// </summary>
        private TextView mTxtErrLastName = null;
        /// <summary>
        /// The middle name textbox
        /// </summary>
        private EditText mMiddleName = null;
        /// <summary>
        /// The error textview for field middle name
        /// </summary>
        private TextView mTxtErrMiddleName = null;
        /// <summary>
        /// the icon easter egg for middle name
        /// </summary>
        private ImageView mAskMiddleName = null;
        /// <summary>
        /// The gender spinner
        /// </summary>
        private Spinner mSpinnerGender = null;
        /// <summary>
        /// The error textview for field gender
        /// </summary>
        private TextView mTxtErrGender = null;
        /// <summary>
        /// The birth country spinner
        /// </summary>
        private Spinner mSpinnerBirthCountry = null;
        /// <summary>
        /// The error textview for field birth country
        /// </summary>
        private TextView mTxtErrBirthCountry = null;
        /// <summary>
        /// The birth date day spinner
        /// </summary>
        private Spinner mBirthDateDay = null;
        /// <summary>
        /// The spinners parent - spinners for birth date
        /// </summary>
        private LinearLayout mBirthDateDayParent = null;
        /// <summary>
        /// The birth date month spinner
        /// </summary>
        private Spinner mBirthDateMonth = null;
        /// <summary>
        /// The birth date year spinner
        /// </summary>
        private Spinner mBirthDateYear = null;
        /// <summary>
        /// The error textview for field birth date
        /// </summary>
        private TextView mTxtErrBirthDate = null;
        /// <summary>
        /// The error textview for field birth date - "need to be above 21 years"
        /// </summary>
        private TextView mTxtErrBirthDate2 = null;
        /// <summary>
        /// The birth city textbox
        /// </summary>
        private EditText mBirthCity = null;
        /// <summary>
        /// The error textview for field birth city
        /// </summary>
        private TextView mTxtErrBirthCity = null;
        /// <summary>
        /// The nativity country spinner
        /// </summary>
        private Spinner mSpinnerNativityCountry = null;
        /// <summary>
        /// The spinner's parent - spinner for nativity country
        /// </summary>
        private LinearLayout mSpinnerNativityCountryParent = null;
        /// <summary>
        /// The error textview for field nativity country
        /// </summary>
        private TextView mTxtErNativityCountry = null;
        /// <summary>
        /// the icon easter egg for nativity country
        /// </summary>
        private ImageView mAskNativityCountry;
        /// <summary>
        /// The progressbar of the save button - briefly shown as a visual effect while waiting
        /// between the "clicked" and the next tab appearance
        /// </summary>
        private ProgressBar mProgressBarNext;
        /// <summary>
        /// A list of the validated views in the form - used to scroll to the first error
        /// </summary>
        private List<View> mAllViews;
        /// <summary>
        /// scroll view object - used to scroll to first error occured
        /// </summary>
        private ScrollView mScrollViewApplicant;
        /// <summary>
        /// boolean flag that tells if the fragment is in disable mode or not
        /// </summary>
        private bool mDisableMode;
        /// <summary>
        /// groups of harmonic spinners - harmonic means they are using the same api call
        /// when trying to change them, which will result in slower loading time of the spinners.
        /// this spinner group includes the birth date year and birth date month spinner
        /// </summary>
        private List<Spinner> mListSpinnerGroup1 = null;
        /// <summary>
        /// harmonic spinners - this spinner group includes the birth date year and
        /// birth date day spinner
        /// </summary>
        private List<Spinner> mListSpinnerGroup2 = null;
        /// <summary>
        /// harmonic spinners - this spinner group includes the birth date day and
        /// birth date month spinner
        /// </summary>
        private List<Spinner> mListSpinnerGroup3 = null;
        /// <summary>
        /// the save button of the form
        /// </summary>
        private Button mSaveBtn;
        /// <summary>
        /// the container linear layout for the photo min review label
        /// </summary>
        private LinearLayout minReviewContainer;
        /// <summary>
        /// the photo min review label
        /// </summary>
        private TextView minReviewTxt;
        /// <summary>
        /// the container linear layout for the photo error label
        /// </summary>
        private LinearLayout mPhotoErrContainer;
        /// <summary>
        /// the photo error label
        /// </summary>
        private TextView mPhotoErrTxt;
        /// <summary>
        /// the maritalstatus spinner
        /// </summary>
        private Spinner mSpinnerMaritalStatus = null;
        /// <summary>
        /// the error textview for the maritalstatus spinner
        /// </summary>
        private TextView mTxtErrMaritalStatus = null;
        /// <summary>
        /// the children spinner
        /// </summary>
        private Spinner MSpinnerChildrens;
        /// <summary>
        /// the error textview for the children spinner
        /// </summary>
        private TextView mTxtErrspinnerChildrens = null;
        /// <summary>
        /// the file upload botton (for CV)
        /// </summary>
        private Button mUploadFile;
        /// <summary>
        /// the file view botton (for CV)
        /// </summary>
        private Button mViewFile;
        /// <summary>
        /// the progressbar for the file upload - briefly shown as a visual effect while waiting
        /// between the "clicked" and the file selected appearance
        /// </summary>
        private ProgressBar mProgressBarUploadFile;
        /// <summary>
        /// the residence country spinner
        /// </summary>
        private Spinner mSpinnerResidenceCountry;
        /// <summary>
        /// the error textview for the residence country spinner
        /// </summary>
        private TextView mTxtErrResidenceCountry;
        /// <summary>
        /// the education level spinner
        /// </summary>
        private Spinner mSpinnerEducationLevel;
        /// <summary>
        /// the error textview for the education level spinner
        /// </summary>
        private TextView mTxtErrEducationLevel;
        /// <summary>
        /// the profession spinner
        /// </summary>
        private Spinner mSpinnerProfession;
        /// <summary>
        /// the error textview for the profession spinner
        /// </summary>
        private TextView mTxtErrProfession;
        /// <summary>
        /// the years of experience spinner
        /// </summary>
        private Spinner mSpinnerYearsExperience;
        /// <summary>
        /// the error textview for the years of experience spinner
        /// </summary>
        private TextView mTxtErrYearsExperience;
        /// <summary>
        /// the English knowledge level spinner
        /// </summary>
        private Spinner mSpinnerEnglishlevel;
        /// <summary>
        /// the error textview for the English knowledge level spinner
        /// </summary>
        private TextView mTxtErrEnglishlevel;
        /// <summary>
        /// image view for the photo
        /// </summary>
        public ImageView mImageView;
        /// <summary>
        /// flag true is the UI of the fragment is locked
        /// </summary>
        private bool mLockUI;
        /// <summary>
        /// used for when the user decides to go out of the tab "too fast" - before the server
        /// had the chance to reply with a request to this fragment.
        /// if true - we do not update GUI anymore, so there will not be any exceptions due to
        /// partial crashes of this fragment.
        /// </summary>
        private bool mSavedState;
        /// <summary>
        /// used only when backtogle feature is turned on from MainApplication class,
        /// used when updating
        /// </summary>
        private static ApplicantInformation mCacheInfo;
        /// <summary>
        /// used only when backtogle feature is turned on from MainApplication class,
        /// used when updating
        /// </summary>
        private static MyImage mCacheImage;

        public event EventHandler<TabsShow> mGoToNextTabFromApplicant;
        /// <summary>
        /// used only when backtogle feature is turned on from MainApplication class,
        /// used when updating
        /// </summary>
        private static MyFile mCacheFile = null;
        /// <summary>
        /// used only when backtogle feature is turned on from MainApplication class,
        /// used when updating, flag true if mCachefile is null or needs to update the value
        /// because the server has some updated value
        /// </summary>
        private static bool mStaleCacheFile = true;
        /// <summary>
        /// used only when backtogle feature is turned on from MainApplication class,
        /// used when updating , flag true if mCacheImage is null or needs to update the value
        /// because the server has some updated value
        /// </summary>
        private static bool mStaleCacheImage;

        /// <summary>
        /// for when the user already selected an option from childerns spinner,
        /// but something changed in the model (like maritalstatus) which resets the childeren
        /// spinner. this sync the model to contain the value from the childrens spinner.
        /// </summary>
        public void SyncChildrenNumberWithModel()
        {
            try
            {
                if (IsAdded)
                {
                    if (MSpinnerChildrens != null)
                    {
                        if (LoginModel.NumOfChildren != null && MSpinnerChildrens.Adapter!= null)
                        {
                            MSpinnerChildrens.InitSpinnerFilterLess(mTxtErrspinnerChildrens
                                    , Resource.Array.children, mDisableMode, this, true, LoginModel.NumOfChildren.Value);

                            MSpinnerChildrens.InitSpinnerValue(LoginModel.NumOfChildren.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Evnonor.Droid.Global.Proxy.LogError(new LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Applicant SyncChildrenNumberWithModel",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>() {
                        {"Ex", ex.Message },
                        {"StackTrace", ex.StackTrace } }
                });
            }
        }

        /// <summary>
        /// on camera activity result when taking a photo or when the user used the gallery or
        /// phone file manager to select a file
        /// (can be both photo or CV)
        /// </summary>
        /// <param name="requestCode"> used to differentiate between camera or gallery/phone file manager results</param>
        /// <param name="resultCode"> the result status code from the app , -1 if DONE, any other
        /// is not indicative for it's result.
        /// sometimes when the result code is any other value than -1, the data is still valid!</param>
        /// <param name="data"> holds the data</param>
        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                Android.Net.Uri contentUri = null;
                string filePath = "";

                //we have results
                if (resultCode == Result.Ok)
                {
                    string mime = String.Empty;
                    //validates that the file is proper (it can be some internal app dir file)
                    if (data != null && data.Data != null)
                    {
                        mime = data.Data.GetMimeType(Activity);

                        if (mime == null)
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.choosed_file_not_supported),
                                    ToastLength.Long).Show();
                            return;
                        }
                    }
                    else
                    {
                        //user failed to select a CV, only calls can return empty data
                        if (requestCode != MyImage.CALL_RESULT)
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.couldnt_select_file), ToastLength.Long).Show();
                            return;
                        }
                    }
                    //user operation is the photo
                    if (requestCode == MyImage.FILE_RESULT)
                    {
                        //the the photo uri from the gallery (or other camera app like google photo)
                        contentUri = data.Data;
                        //we get the file path from google photo, not very fast but we don't need to
                        //worry about permissions! we copy the file internally and then get the path
                        filePath = Activity.GetPathToImageV2(data.Data);
                    }
                    //the photos is take from our camera app
                    else if (requestCode == MyImage.CALL_RESULT)
                    {
                        //tell the os that there is a new picture file to be scanned
                        Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                        // then get the content temp uri and file path
                        contentUri = Android.Net.Uri.FromFile(App._file);
                        //send the new file to os (so it will be scanned) (by sending the content uri)
                        mediaScanIntent.SetData(contentUri);
                        Activity.SendBroadcast(mediaScanIntent);
                        filePath = App._file.AbsolutePath;
                    }
                    //anything else must be the file
                    else
                    {
                        //pass the file uri gotten from gallery or file manager apps
                        mFile.Data = data.Data;
                        //pass the mime type
                        mFile.MimeType = mime;
                        //call the background worker (which handles all the complex session upload functions
                        mWorker2.DoWork -= MWorker2_DoWork;
                        mWorker2.DoWork += MWorker2_DoWork;
                        mWorker2.RunWorkerAsync();
                    }

                    if (contentUri != null)
                    {
                        //for photo files, we validate the mime is currently supported
                        if (!mImage.isSupported(mime))
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.choosed_file_not_supported),
                                    ToastLength.Long).Show();
                            return;
                        }
                        //we init the thumbanail of the photo in the background worker.
                        //then we assign the decoded bitmap and put it inside the image view,
                        //all in one place
                        mImage.Mime = mime;
                        mImage.ContentUri = contentUri;
                        mImage.FilePath = filePath;
                        DisplayThumbnail(mime, contentUri, filePath);
                        mImage.InProgress.Visibility = ViewStates.Visible;

                        //call the background worker (which handles all the complex session upload functions
                        mWorker.DoWork -= MWorker_DoWork;
                        mWorker.DoWork += MWorker_DoWork;
                        mWorker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Evnonor.Droid.Global.Proxy.LogError(new LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Applicant OnActivityResult",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>() {
                        {"Ex", ex.Message },
                        {"StackTrace", ex.StackTrace } }
                });

                if (!IsAdded)
                {
                    return;
                }
                mImage.InProgress.Visibility = ViewStates.Gone;
                Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// A function to show the thumbnail of the photo in the image view in the column
        /// </summary>
        /// <param name="mime"> the mime of the file (type and extension) </param>
        /// <param name="contentUri"> the uri of the content (to be able to read) </param>
        /// <param name="filePath"> the full path to the photo (for ex if it's in our camera app photos) </param>
        private void DisplayThumbnail(String mime, Android.Net.Uri contentUri, String filePath)
        {
                //get ideal measures by the photo view
                int height = mImageView.Height;
                int width = mImageView.Width;
                //decode bitmap stream for actualt use
                Bitmap myBitmap = mImage.DecodeBitmapFromStream(contentUri, width, height, filePath);
                //if decode failed, just return
                if (myBitmap == null)
                {
                    return;
                }
                mImage.Thumbnail = myBitmap;
                //put the bitmap in the view, and show ok mark
                mImageView.SetImageBitmap(mImage.Thumbnail);
                FormValidation.HideImageValidation(mImage);
        }
        /// <summary>
        /// background worker to upload the applicant CV file to server.
        /// displays ok/error label in the end
        /// </summary>
        private void MWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            if (mLockUI)
            {
                return;
            }
            try
            {
                //start progressbar file loading
                Activity.RunOnUiThread(delegate   // inside android you can only change views from main thread
                {
                    mProgressBarUploadFile.Visibility = ViewStates.Visible;
                });
                //if cache mode (backtogle feature), attempt to reload the file
                //when coming back to the fragment
                if (MainApplication.CACHE_MODE_CV)
                {
                    mStaleCacheFile = true;
                }

                var result = mFile.SendFile("a").GetAwaiter().GetResult();
                if (!IsAdded)
                {
                    return;
                }
                //inside android you can only change views from main thread
                Activity.RunOnUiThread(delegate 
                {
                    try
                    {
                        mProgressBarUploadFile.Visibility = ViewStates.Gone;
                        if (result != null && result.Valid)
                        {
                            //create the file in the SDK directory and assign uri and path to form
                            bool displayed = mFile.CreateFileOnSDK("a");
                            //if cache mode (backtogle feature), save the file to the cache
                            if (MainApplication.CACHE_MODE_CV)
                            {
                                if (!IsAdded)
                                {
                                    return;
                                }
                                mCacheFile = mFile;
                                mStaleCacheFile = false;
                            }
                            if (displayed)
                            {
                                Toast.MakeText(Activity, GetString(Resource.String.file_saved_to_your_sdk), ToastLength.Long).Show();
                            }
                        }
                        else if (result != null && !String.IsNullOrEmpty(result.Message))
                        {
                            Toast.MakeText(Activity, result.Message, ToastLength.Long).Show();
                            mFile.DisposeSideResources();
                        }
                        else
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
                            mFile.DisposeSideResources();
                        }
                    }
                    catch (Exception ex)
                    {
                        Evnonor.Droid.Global.Proxy.LogError(new LogError.LogEntryNet()
                        {
                            ProcessName = "Evnonor app",
                            Title = "Applicant MWorker2_DoWork",
                            Message = ex.Message,
                            ExtendedProperties = new Dictionary<string, object>() {
                        {"Ex", ex.Message },
                        {"StackTrace", ex.StackTrace } }
                        });
                        mFile.DisposeSideResources();
                    }
                });
            }
            catch (Exception ex)
            {
                Evnonor.Droid.Global.Proxy.LogError(new LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Applicant MWorker2_DoWork",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>() {
                        {"Ex", ex.Message },
                        {"StackTrace", ex.StackTrace } }
                });
                if (!IsAdded)
                {
                    return;
                }
                //inside android you can only change views from main thread
                Activity.RunOnUiThread(delegate
                {
                    Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
                    mProgressBarUploadFile.Visibility = ViewStates.Gone;
                });
                mFile.DisposeSideResources();
            }
        }
        /// <summary>
        /// background worker that handles the resize of the photo to the maximum size allowed.
        /// also handles the exif rotations that cameras make.
        /// also upload the photo to server. displays ok/error label in the end
        /// </summary>
        private void MWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (mLockUI)
            {
                return;
            }
            try
            {
                //get the photo file name if it's on sdk
                string photoname = null;
                if (mImage.FilePath != null)
                {
                    photoname = System.IO.Path.GetFileName(mImage.FilePath);
                }
                //decode the bitmap from the uri (for real this time , with exif):
                //handles Orientation.Rotate90 or (Orientation.Flip90 | Orientation.FlipVertical)
                //only - does not handle Orientation.Rotate180 (upside down!).
                mImage.Thumbnail = mImage.DecodeBitmapFromStream(mImage.ContentUri, MainApplication.PHOTO_MAX_SIZE,
                                                    MainApplication.PHOTO_MAX_SIZE, mImage.FilePath);
                //if the operation is no supported anymore , return
                if (!IsAdded)
                {
                    return;
                }
                //save the image and upload it to server in case it's a new image , if it already

                //on server, just update it's true/false thumbnail status (the thumbnail can be changed

                //since the last save, which means the image need to be updated)
                mImage.SaveSmallPhoto(TypeOfID.ApplicantUnique, LoginModel.UniqueNum, photoname).GetAwaiter().GetResult();
                //display ok/fail and success mark/ error in the end (after upload finished)
                mImage.DisposeSideResources();
            }
            catch (Exception ex)
            {
                Evnonor.Droid.Global.Proxy.LogError(new LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Applicant MWorker_DoWork",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>() {
                        {"Ex", ex.Message },
                        {"StackTrace", ex.StackTrace } }
                });
                if (!IsAdded)
                {
                    return;
                }
                //inside android you can only change views from main thread
                Activity.RunOnUiThread(delegate
                {
                    Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
                    mImage.InProgress.Visibility = ViewStates.Gone;
                });
                mImage.DisposeSideResources();
            }
        }

        /// <summary>
        /// the easier way to get the UI in a locked mode until first updating UI with
        /// server response. initialize simple stuff
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mLockUI = true;
            mSavedState = false;
            mWorker = new BackgroundWorker();
            mWorker2 = new BackgroundWorker();
            mAllViews = new List<View>();
            var formStatus = LoginModel.Status;
            mDisableMode = formStatus.GetIfToDisable();
            //keep the soft keyboard hidden when the form opens
            Activity.Window.SetSoftInputMode(SoftInput.StateHidden);
        }
        /// <summary>
        /// the main form initialization for applicant fragment - initialze all controls here
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.applicant_form, container, false);
            mProgressBarApplicantContainer = (RelativeLayout)view.FindViewById(Resource.Id.progressBarApplicantContainer);
            TextView mTxtWelcome =  view.FindViewById<TextView>(Resource.Id.txtWelcome);
            mTxtWelcome2 = view.FindViewById<TextView>(Resource.Id.txtWelcome2);
            mTxtWelcome.Typeface = FontsAccess.MainFont;
            mTxtWelcome2.Typeface = FontsAccess.MainFont;
            minReviewContainer = (LinearLayout)view.FindViewById(Resource.Id.minReviewContainer);
            minReviewTxt = view.FindViewById<TextView>(Resource.Id.minReviewTxt);
            minReviewTxt.Typeface = FontsAccess.MainFont;
            mPhotoErrContainer = (LinearLayout)view.FindViewById(Resource.Id.mPhotoErrContainer);
            mPhotoErrTxt = view.FindViewById<TextView>(Resource.Id.mPhotoErrTxt);
            mPhotoErrTxt.Typeface = FontsAccess.MainFont;

            mImageView = view.FindViewById<ImageView>(Resource.Id.viewImg);
            mAllViews.Add(mImageView);
            

            RelativeLayout imgResultContainer = 
                        (RelativeLayout)view.FindViewById(Resource.Id.imageResultIndicatorContainer);
            ProgressBar inProgress = (ProgressBar)view.FindViewById(Resource.Id.InProgress);

            mImage = new MyImage(this, imgResultContainer, minReviewContainer, mPhotoErrContainer,
                                        mPhotoErrTxt, minReviewTxt,inProgress, mImageView);

            mFirstName = view.FindViewById<EditText>(Resource.Id.txtFirstName);
            mTxtErrFirstName = view.FindViewById<TextView>(Resource.Id.txtErrFirstName);
            mFirstName.DisableEditText();

            mLastName = view.FindViewById<EditText>(Resource.Id.txtLastName);
            mTxtErrLastName = view.FindViewById<TextView>(Resource.Id.txtErrLastName);
            mLastName.DisableEditText();

            mAskMiddleName = view.FindViewById<ImageView>(Resource.Id.imageAskMiddleName);
            mMiddleName = view.FindViewById<EditText>(Resource.Id.txtMiddleName);
            mTxtErrMiddleName = view.FindViewById<TextView>(Resource.Id.txtErrMiddleName);
            mAllViews.Add(mMiddleName);

            mSpinnerGender = view.FindViewById<Spinner>(Resource.Id.spinnerGender);
            mTxtErrGender = view.FindViewById<TextView>(Resource.Id.txtErrGender);
            mAllViews.Add(mSpinnerGender);

            TextView txtBirthDate = view.FindViewById<TextView>(Resource.Id.textEditBirthDate);
            mBirthDateDay = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateDay);
            mBirthDateMonth = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateMonth);
            mBirthDateYear = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateYear);
            mBirthDateDayParent = (LinearLayout)view.FindViewById(Resource.Id.spinnersParent);
            //set them all at once for enable/disable
            mAllViews.Add(mBirthDateDayParent);

            //init synhronic spinner groups to create less load on server when initializing data
            mListSpinnerGroup1 = new List<Spinner>();
            mListSpinnerGroup1.Add(mBirthDateMonth);
            mListSpinnerGroup1.Add(mBirthDateYear);
            mTxtErrBirthDate = view.FindViewById<TextView>(Resource.Id.txtErrBirthDate);

            mTxtErrBirthDate2 = view.FindViewById<TextView>(Resource.Id.txtErrBirthDate2);
            mTxtErrBirthDate2.Typeface = FontsAccess.MainFont;

            mListSpinnerGroup2 = new List<Spinner>();
            mListSpinnerGroup2.Add(mBirthDateDay);
            mListSpinnerGroup2.Add(mBirthDateYear);

            mListSpinnerGroup3 = new List<Spinner>();
            mListSpinnerGroup3.Add(mBirthDateDay);
            mListSpinnerGroup3.Add(mBirthDateMonth);

            mSpinnerBirthCountry = view.FindViewById<Spinner>(Resource.Id.spinnerBirthCountry);
            mTxtErrBirthCountry = view.FindViewById<TextView>(Resource.Id.txtErrBirthCountry);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerBirthCountry);

            mBirthCity = view.FindViewById<EditText>(Resource.Id.txtBirthCity);
            mTxtErrBirthCity = view.FindViewById<TextView>(Resource.Id.txtErrBirthCity);
            //set them all at once for enable/disable
            mAllViews.Add(mBirthCity);

            mSpinnerMaritalStatus = view.FindViewById<Spinner>(Resource.Id.spinnerMaritalStatus);
            mTxtErrMaritalStatus = view.FindViewById<TextView>(Resource.Id.txtErrMaritalStatus);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerMaritalStatus);

            MSpinnerChildrens = view.FindViewById<Spinner>(Resource.Id.spinnerChildrens);
            mTxtErrspinnerChildrens = view.FindViewById<TextView>(Resource.Id.txtErrspinnerChildrens);

            mSpinnerNativityCountry = view.FindViewById<Spinner>(Resource.Id.spinnerNativityCountry);
            mTxtErNativityCountry = view.FindViewById<TextView>(Resource.Id.txtErrNativityCountry);
            mAskNativityCountry = view.FindViewById<ImageView>(Resource.Id.imageAskNativityCountry);
            mSpinnerNativityCountryParent = (LinearLayout)view.FindViewById(Resource.Id.spinnerParent2);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerNativityCountryParent);

            mSpinnerResidenceCountry = view.FindViewById<Spinner>(Resource.Id.spinnerResidenceCountry);
            mTxtErrResidenceCountry = view.FindViewById<TextView>(Resource.Id.txtErrResidenceCountry);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerResidenceCountry);

            mSpinnerEducationLevel = view.FindViewById<Spinner>(Resource.Id.spinnerEducationLevel);
            mTxtErrEducationLevel = view.FindViewById<TextView>(Resource.Id.txtErrEducationLevel);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerEducationLevel);

            mSpinnerProfession = view.FindViewById<Spinner>(Resource.Id.spinnerProfession);
            mTxtErrProfession = view.FindViewById<TextView>(Resource.Id.txtErrProfession);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerProfession);

            mSpinnerYearsExperience = view.FindViewById<Spinner>(Resource.Id.spinnerYearsExperience);
            mTxtErrYearsExperience = view.FindViewById<TextView>(Resource.Id.txtErrYearsExperience);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerYearsExperience);

            mSpinnerEnglishlevel = view.FindViewById<Spinner>(Resource.Id.spinnnerEnglishlevel);
            mTxtErrEnglishlevel = view.FindViewById<TextView>(Resource.Id.txtErrEnglishlevel);
            //set them all at once for enable/disable
            mAllViews.Add(mSpinnerEnglishlevel);

            mProgressBarNext = view.FindViewById<ProgressBar>(Resource.Id.progressBarNextApplicant);

            mSaveBtn = view.FindViewById<Button>(Resource.Id.btnSaveApplicant);
            mSaveBtn.Click -= SaveBtn_Click;
            mSaveBtn.Click += SaveBtn_Click;

            mScrollViewApplicant = view.FindViewById<ScrollView>(Resource.Id.scrollViewApplicant);

            mUploadFile = view.FindViewById<Button>(Resource.Id.buttonUploadFileApplicant);
            mProgressBarUploadFile = view.FindViewById<ProgressBar>(Resource.Id.progressBarFileApplicant);
            mUploadFile.Click -= MUploadFile_Click1;
            mUploadFile.Click += MUploadFile_Click1;
            mViewFile = view.FindViewById<Button>(Resource.Id.buttonViewFileApplicant);
            mViewFile.Click -= MViewFile_Click;
            mViewFile.Click += MViewFile_Click;
            return view;
        }

        private void MViewFile_Click(object sender, EventArgs e)
        {
            if (mFile != null && mFile.PathToFileSDK != null)
            {
                mFile.ViewFile(false);
            }
            else
            {
                Toast.MakeText(Activity, GetString(Resource.String.no_file), ToastLength.Long).Show();
            }
        }

        private void MUploadFile_Click1(object sender, EventArgs e)
        {
            if(mWorker2.IsBusy || mWorker.IsBusy)
            {
                Activity.ShowAlert(GetString(Resource.String.please_wait), GetString(Resource.String.need_to_wait));
                return;
            }
            if (Activity.GetMemory() < MainApplication.UPLOAD_FILE_MIN_MEMORY_SIZE)
            {
                Activity.ShowAlert(GetString(Resource.String.less_memory_lbl), GetString(Resource.String.less_memory_msg));
            }
            else
            {
                MUploadFile_Click();
            }
        }

        /// <summary>
        /// Here we can touch the gui elements (like in this case the spinners), because the widget in memory
        /// 
        /// 
        /// have been initialized (it was not until OnCreateView finished) (anything after creation of view
        /// 
        /// gets you a non null widget element pointer)
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnActivityCreated(Bundle savedInstanceState = null)
        {
            base.OnActivityCreated(savedInstanceState);
            //init spinners that are not synchronized
            mSpinnerGender.InitSpinner(mTxtErrGender, Resource.Array.genders
                , mDisableMode, this);
            mSpinnerBirthCountry.InitSpinner(mTxtErrBirthCountry, Resource.Array.countries
                , mDisableMode, this);

            //init synchronized spinners
            mBirthDateDay.InitSpinnerGroup(mTxtErrBirthDate, Resource.Array.days
                , mListSpinnerGroup1, mDisableMode, this);
            mBirthDateMonth.InitSpinnerGroup(mTxtErrBirthDate, Resource.Array.months
                , mListSpinnerGroup2, mDisableMode, this);
            mBirthDateYear.InitSpinnerFromAge(mTxtErrBirthDate, Resource.Array.years
                , 21, this, mDisableMode, mListSpinnerGroup3);

            mSpinnerNativityCountry.InitSpinner(mTxtErNativityCountry, Resource.Array.countries
                , mDisableMode, this, true, Resource.String.default_nationality);

            mSpinnerMaritalStatus.InitSpinner(mTxtErrMaritalStatus, Resource.Array.maritalStatuses
                , mDisableMode, this);

            mSpinnerResidenceCountry.InitSpinner(mTxtErrResidenceCountry, Resource.Array.countries
                , mDisableMode, this, true, Resource.String.default_residence_country);

            mSpinnerEducationLevel.InitSpinner(mTxtErrEducationLevel, Resource.Array.educationLevels
                , mDisableMode, this);

            mSpinnerProfession.InitSpinner(mTxtErrProfession, Resource.Array.professions
                        , mDisableMode, this, false);

            mSpinnerYearsExperience.InitSpinner(mTxtErrYearsExperience, Resource.Array.experienceYears
                , mDisableMode, this, false);

            mSpinnerEnglishlevel.InitSpinner(mTxtErrEnglishlevel, Resource.Array.englishLevels
                , mDisableMode, this, false);

            //sync from the birth country spinner to the nativity country spinner
            mSpinnerBirthCountry.SyncSpinnerNativityAndBirthCountry(mSpinnerNativityCountry);

            //easter eggs
            mAskMiddleName.Click -= MAskMiddleName_Click;
            mAskMiddleName.Click += MAskMiddleName_Click;
            mAskNativityCountry.Click -= MAskNativityCountry_Click;
            mAskNativityCountry.Click += MAskNativityCountry_Click;

            if (MainApplication.CACHE_MODE && mCacheInfo != null && mCacheImage!=null)
            {
                initViewValues(mCacheInfo, true);
            }
            else
            {
                InitApplicantInformation();
            }
        }     

        private void MAskNativityCountry_Click(object sender, EventArgs e)
        {
            Activity.ShowAlert(Activity.GetString(Resource.String.title_nativity_country),
                Activity.GetString(Resource.String.msg_nativity_country));
        }

        private void MAskMiddleName_Click(object sender, EventArgs e)
        {
            Activity.ShowAlert(Activity.GetString(Resource.String.title_mname),
                Activity.GetString(Resource.String.msg_mname));
        }

        /// <summary>
        /// the save button for the form - when the user click on save button
        /// </summary>
        private async void SaveBtn_Click(object sender, EventArgs e)
        {
            if (mLockUI)
            {
                return;
            }
            mSavedState = false;
            mSaveBtn.Enabled = false;
            if (!mDisableMode)
            {
                //this is where we save all entered form info here
                ApplicantInformation appInfo = new ApplicantInformation();
                bool valid = true;

                //all text values (no spinner)
                appInfo.FirstName = mFirstName.Text;
                appInfo.LastName = mLastName.Text;
                appInfo.MiddleName = mMiddleName.Text;

                //gender spinner , with validation method to update error label if fails
                ArrayAdapterForSpinner adapter = ((ArrayAdapterForSpinner)mSpinnerGender.Adapter);
                if (FormValidation.ValidateRequiredSpinner(adapter.PositionSelected, mTxtErrGender, mSpinnerGender))
                {
                    SpinnerItem item = adapter.Items[adapter.PositionSelected];
                    bool isSelected = (int.Parse(item.Value) == MainApplication.Male ? true : false);
                    appInfo.IsMale = isSelected;
                    mSpinnerGender.Tag = true;
                }
                else
                {
                    valid = false;
                    mSpinnerGender.Tag = false;
                }

                int daySelected = 0;
                int monthSelected = 0;
                int yearSelected = 0;

                //day spinner validation
                int? val = mBirthDateDay.ValidateSpinner(mTxtErrBirthDate);
                if (val.HasValue)
                {
                    daySelected = val.Value;
                    mBirthDateDayParent.Tag = true;
                }
                else
                {
                    mBirthDateDayParent.Tag = false;
                    valid = false;
                }
                //month spinner validation
                val = mBirthDateMonth.ValidateSpinner(mTxtErrBirthDate);
                if (val.HasValue)
                {
                    monthSelected = val.Value;
                    mBirthDateDayParent.Tag = true;
                }
                else
                {
                    mBirthDateDayParent.Tag = false;
                    valid = false;
                }
                //year spinner validation
                val = mBirthDateYear.ValidateSpinner(mTxtErrBirthDate);
                if (val.HasValue)
                {
                    mBirthDateDayParent.Tag = true;
                    yearSelected = val.Value;
                }
                else
                {
                    mBirthDateDayParent.Tag = false;
                    valid = false;
                }
                //validate the birthdate value with a validation method - extneded that created the
                //datetime structure from the day/month/year spinner values , also validates the msg above
                //it was created to show the wisndows - no 29 in feb, for ex
                if (daySelected > 0 && monthSelected > 0 && yearSelected > 0)
                {
                    appInfo.BirthDate = this.GetBirthDate(daySelected, monthSelected, yearSelected);
                    if (!FormValidation.ValidateDate(appInfo.BirthDate, mTxtErrBirthDate
                        , mBirthDateDay ))
                    {
                        mBirthDateDayParent.Tag = false;
                        valid = false;
                    }

                    //validates that the applicant is above 21 years old
                    else if (appInfo.BirthDate.HasValue)
                    {
                        if (!FormValidation.ValidateAgeAbove21(appInfo.BirthDate.Value, mTxtErrBirthDate2, mBirthDateYear))
                        {
                            mBirthDateDayParent.Tag = false;
                            valid = false;
                        }
                        //saw that everything works, show the OK green mark
                        else
                        {
                            mBirthDateDayParent.Tag = true;
                        }
                    }
                }

                if (valid)
                {
                    appInfo.BirthDateDay = daySelected;
                    appInfo.BirthDateMonth = monthSelected;
                    appInfo.BirthDateYear = yearSelected;
                }

                if (FormValidation.ValidateRequiredEditText(mBirthCity, 1, null, mTxtErrBirthCity))
                {
                    appInfo.BirthCity = mBirthCity.Text;
                    mBirthCity.Tag = true;
                }
                else
                {
                    valid = false;
                    mBirthCity.Tag = false;
                }

                //spinner of birth country
                val = mSpinnerBirthCountry.ValidateSpinner(mTxtErrBirthCountry);
                if (val.HasValue)
                {
                    appInfo.BirthCountryID = val.Value;
                }
                else
                {
                    valid = false;
                }

                
                //spinner of marital status
                val = mSpinnerMaritalStatus.ValidateSpinner(mTxtErrMaritalStatus);
                if (val.HasValue)
                {
                    appInfo.MaritalStatusID = val.Value;
                }
                else
                {
                    valid = false;
                }

                //spinenr of nativity country
                val = mSpinnerNativityCountry.ValidateSpinner(mTxtErNativityCountry);
                if (val.HasValue)
                {
                    appInfo.NativityCountryID = val.Value;
                    mSpinnerNativityCountryParent.Tag = true;
                }
                else
                {
                    valid = false;
                    mSpinnerNativityCountryParent.Tag = false;
                }

                //spinner of education level
                val = mSpinnerEducationLevel.ValidateSpinner(mTxtErrEducationLevel);
                if (val.HasValue)
                {
                    appInfo.EducationLevelID = val.Value;
                }
                else
                {
                    valid = false;
                }

                //spinner of residence country
                val = mSpinnerResidenceCountry.ValidateSpinner(mTxtErrResidenceCountry);
                if (val.HasValue)
                {
                    appInfo.ResidentialCountryID = val.Value;
                }
                else
                {
                    valid = false;
                }

                //if photo file not selected or error status in the validation by the server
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
                    //spinner of proffesion
                    //don't validate
                    appInfo.ProfessionID = mSpinnerProfession.GetValueSpinner();

                    //spinner of years of experience
                    //don't validate
                    appInfo.ProfessionTimeID = mSpinnerYearsExperience.GetValueSpinner();

                    //spinner of english level
                    //don't validate
                    appInfo.EnglishLevelID = mSpinnerEnglishlevel.GetValueSpinner();

                    //spinner of children
                    //don't validate
                    int? childrens = MSpinnerChildrens.GetValueSpinner();
                    if (childrens != null)
                    {
                        appInfo.NumChildren = childrens.Value;
                    }
                    //show progressbar for save btn
                    mProgressBarNext.Visibility = ViewStates.Visible;

                    //attempt to save all data/upload to server and update UI with valid result
                    Activity.Closekeyboard();
                    var result = await Evnonor.Droid.Global.Proxy.SaveApplicantInformation(appInfo);

                    bool statusChanged = false;
                    if (result != null && result.Result && (LoginModel.Status != result.Status))
                    {
                        statusChanged = true;
                        LoginModel.Status = result.Status;
                        LoginModelAccess.SaveLoginModel();
                    }


                    if (!IsAdded)
                    {
                        return;
                    }
                    mProgressBarNext.Visibility = ViewStates.Gone;
                    if (result != null && result.Result)
                    {
                        bool modelChanged = false;
                        bool updateChildren = false;
                        //if the saved status is different than the one in model,
                        //update the model to reflex the new change

                        if (LoginModel.MaritalStatus != appInfo.MaritalStatusID)
                        {
                            LoginModel.MaritalStatus = appInfo.MaritalStatusID;
                            modelChanged = true;
                        }
                        if (LoginModel.NumOfChildren != appInfo.NumChildren)
                        {
                            if (LoginModel.NumOfChildren == null || LoginModel.NumOfChildren < appInfo.NumChildren)
                            {
                                updateChildren = true;
                            }
                            else
                            {
                                Toast.MakeText(Activity, GetString(Resource.String.you_decided_less_children),
                                        ToastLength.Long).Show();
                            }
                            //update even if the num of children is less, it is important for the next
                            //tabs if even the update is some error message for the user
                            LoginModel.NumOfChildren = appInfo.NumChildren;
                            modelChanged = true;
                        }
                        DisableSpinners();
                        mSavedState = false;
                        mGoToNextTabFromApplicant(this, new TabsShow { ModelChanged = modelChanged
                                                            , MoreChildren = updateChildren
                                                            , StatusChanged = statusChanged });
                        if (!mSavedState)
                        {
                            EnableSpinners();
                        }
                    }
                    else
                    {
                        Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
                    }
                }
                else
                {
                    mScrollViewApplicant.ScrollToFirstError(mAllViews);
                }
            }
            else
            {
                DisableSpinners();
                mSavedState = false;
                mGoToNextTabFromApplicant(this, null);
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

        private void EnableSpinners()
        {

            mSpinnerGender.Enabled = true;
            mSpinnerBirthCountry.Enabled = true;
            mBirthDateDay.Enabled = true;
            mBirthDateMonth.Enabled = true;
            mBirthDateYear.Enabled = true;
            mSpinnerNativityCountry.Enabled = true;

            mSpinnerMaritalStatus.Enabled = true;
            MSpinnerChildrens.Enabled = true;
            mSpinnerResidenceCountry.Enabled = true;
            mSpinnerEducationLevel.Enabled = true;
            mSpinnerProfession.Enabled = true;
            mSpinnerYearsExperience.Enabled = true;
            mSpinnerEnglishlevel.Enabled = true;
        }

        private void DisableSpinners()
        {
            mSpinnerGender.Enabled = false;
            mSpinnerBirthCountry.Enabled = false;
            mBirthDateDay.Enabled = false;
            mBirthDateMonth.Enabled = false;
            mBirthDateYear.Enabled = false;
            mSpinnerNativityCountry.Enabled = false;

            mSpinnerMaritalStatus.Enabled = false;
            MSpinnerChildrens.Enabled = false;
            mSpinnerResidenceCountry.Enabled = false;
            mSpinnerEducationLevel.Enabled = false;
            mSpinnerProfession.Enabled = false;
            mSpinnerYearsExperience.Enabled = false;
            mSpinnerEnglishlevel.Enabled = false;
        }
        private void MUploadFile_Click()
        {
            if (mLockUI)
            {
                return;
            }

            if (mFile != null)
            {
                mImageView.Tag = "File selected";
                mFile.SelectFile();
            }
        }

        /// <summary>
        /// function to get (from server/cache) applicant information from the api. 
        /// also get cv file and display it in the ui if exists. populates the UI at the end after 
        /// acquiring all data from server.
        /// </summary>
        private void InitApplicantInformation()
        {
            if (LoginModel.AuthKey != null)
            {
                try
                {
                    //do the api call to get the applicant information
                    var client = new RestClient(MainApplication.PATH_API + "/Evnonor/GetApplicantInformation?typeOfID="
                        + (int)TypeOfID.ApplicantUnique);
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    request.AddParameter("attachCV", (!MainApplication.CACHE_MODE_CV || mStaleCacheFile));
                    int thumbnailMaxSize = MainApplication.THUMBNAIL_MAX_SIZE_DP.ConvertDpToPixels(mImageView);
                    request.AddParameter("thumbnailLargestSide", thumbnailMaxSize);

                    var asyncHandle = client.ExecuteAsync<ApplicantInformation>(request, response =>
                    {
                        if (!IsAdded)
                        {
                            return;
                        }
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            if (response.Data != null)
                            {
                                var info = response.Data;
                                //we need to run from ui thread
                                Activity.RunOnUiThread(delegate {

                                    initViewValues(info);
                                });
                            }
                            else
                            {
                                Activity.RunOnUiThread(delegate
                                {
                                    Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
                                });
                            }
                        }
                        else
                        {
                            Activity.RunOnUiThread(delegate
                           {
                               Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
                           });
                        }
                    });
                }
                catch(Exception ex)
                {
                    Evnonor.Droid.Global.Proxy.LogError(new LogError.LogEntryNet()
                    {
                        ProcessName = "Evnonor app",
                        Title = "InitApplicantInformation",
                        Message = ex.Message,
                        ExtendedProperties = new Dictionary<string, object>() {
                        {"Ex", ex.Message },
                        {"StackTrace", ex.StackTrace } }
                    });
                    if (!IsAdded)
                    {
                        return;
                    }
                    Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
                }
            }
        }

        private void initViewValues(ApplicantInformation info, bool cacheMode=false)
        {
            try
            {
                MSpinnerChildrens.InitSpinnerFilterLess(mTxtErrspinnerChildrens
                , Resource.Array.children, mDisableMode, this, true, info.NumChildren);
                mFirstName.InitEditText(mTxtErrFirstName, false, true, info.FirstName);
                mLastName.InitEditText(mTxtErrLastName, false, true, info.LastName);
                mBirthCity.InitEditText(mTxtErrBirthCity, true, mDisableMode, info.BirthCity);
                mMiddleName.InitEditText(mTxtErrMiddleName, false, mDisableMode, info.MiddleName);

                mTxtWelcome2.Text = info.FirstName + " " + info.LastName;

                //find a match for real local value of the male among the list of values of the gender spinner
                mSpinnerGender.InitSpinnerValue(info.IsMale == null ? 0
                                                        : (info.IsMale == true ? MainApplication.Male
                                                                                : MainApplication.Female));
                mSpinnerBirthCountry.InitSpinnerValue(info.BirthCountryID);

                    mBirthDateDay.InitSpinnerValue(info.BirthDate == null ? 0 : info.BirthDate.Value.Day);
                    mBirthDateMonth.InitSpinnerValue(info.BirthDate == null ? 0 : info.BirthDate.Value.Month);
                    mBirthDateYear.InitSpinnerValue(info.BirthDate == null ? 0 : info.BirthDate.Value.Year);
                

                mSpinnerNativityCountry.InitSpinnerValue(info.NativityCountryID);
                mSpinnerMaritalStatus.InitSpinnerValue(info.MaritalStatusID);
                MSpinnerChildrens.InitSpinnerValue(info.NumChildren);
                mSpinnerResidenceCountry.InitSpinnerValue(info.ResidentialCountryID);
                mSpinnerEducationLevel.InitSpinnerValue(info.EducationLevelID);
                if (info.ProfessionID != null)
                {
                    mSpinnerProfession.InitSpinnerValue(info.ProfessionID.Value);
                }
                if (info.ProfessionTimeID != null)
                {
                    mSpinnerYearsExperience.InitSpinnerValue(info.ProfessionTimeID.Value);
                }
                if (info.EnglishLevelID != null)
                {
                    mSpinnerEnglishlevel.InitSpinnerValue(info.EnglishLevelID.Value);
                }

                if (!String.IsNullOrEmpty(info.Image))
                {
                    mImage.ImageBase64 = info.Image;
                    int height = mImageView.Height;
                    int width = mImageView.Width;
                    if (!info.Thumbnail)
                    {
                        mImageView.SetImageBitmap(mImage.DecodeBitmapFromByteArray(mImage.ImageBytes, width, height));
                    }
                    else
                    {
                        mImageView.SetImageBitmap(mImage.DecodeBitmapFromByteArrayForThumbnail(mImage.ImageBytes, width, height));
                    }
                    if (!IsAdded)
                    {
                        return;
                    }
                    mImage.PictureStatus = info.ImageStatus;
                    if (mImage.IsValidPhoto)
                    {
                        //show the OK validated success mark
                        FormValidation.ShowImageValid(mImage, mImage.ImageStatusMsg);
                    }
                    else
                    {
                        FormValidation.ShowImageError(mImage, mImage.ImageStatusMsg);
                    }
                    mImage.DisposeSideResources();
                }
                else if(cacheMode && mCacheImage!=null && !String.IsNullOrEmpty(mCacheImage.Mime) && mCacheImage.ContentUri != null)
                {
                    //in cache mode, when it's the second time the fragment been desplayed
                    DisplayThumbnail(mCacheImage.Mime, mCacheImage.ContentUri, mCacheImage.FilePath);

                    mImage.PictureStatus = info.ImageStatus;
                    if (mImage.IsValidPhoto)
                    {
                        //show the OK validated success mark
                        FormValidation.ShowImageValid(mImage, mImage.ImageStatusMsg);
                    }
                    else
                    {
                        FormValidation.ShowImageError(mImage, mImage.ImageStatusMsg);
                    }
                }
                else
                {
                    //no photo yet, show the missing photo mark
                    mImage.PictureStatus = PictureStatus.Missing;
                    FormValidation.ShowImageMissing(mImage, mImage.ImageStatusMsg);
                }

                if (mImage.CanUpload)
                {
                    //emphasize that the user needs to click on the photo to take a new one.
                    //(or reasing the existing one)
                    mImageView.Click -= MImageView_Click;
                    mImageView.Click += MImageView_Click;
                }

                //if file from server is not null (the user already has a file in the server)

                //create the CV struct
                if (info.CV != null && info.CV.DataBase64String != null && info.CV.FileName != null)
                {
                    //show the file
                    mFile = new MyFile(mProgressBarUploadFile,
                                                    this, info.CV, "a");
                    if (MainApplication.CACHE_MODE_CV)
                    {
                        mCacheFile = mFile;
                        mStaleCacheFile = false;
                    }
                }
                //in cache mode, when it's the second time the fragment been desplayed
                else if (MainApplication.CACHE_MODE_CV && !mStaleCacheFile && mCacheFile != null)
                {
                    mFile = new MyFile(mProgressBarUploadFile, this);
                    mFile.PathToFileSDK = mCacheFile.PathToFileSDK;
                    mFile.MimeType = mCacheFile.MimeType;
                }
                else
                {
                    mFile = new MyFile(mProgressBarUploadFile, this);
                    if (MainApplication.CACHE_MODE_CV)
                    {
                        mStaleCacheFile = false;
                    }
                }

                //update UI for: saved file status, photo status
                mLockUI = false;
                mProgressBarApplicantContainer.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                Evnonor.Droid.Global.Proxy.LogError(new LogError.LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Applicant initViewValues",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>() {
                        {"Ex", ex.Message },
                        {"StackTrace", ex.StackTrace } }
                });
                if (!IsAdded)
                {
                    return;
                }
                Toast.MakeText(Activity, GetString(Resource.String.unexpected_error), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// /// start open file dialog (so we can select a new photo)
        /// </summary>
        private void MImageView_Click(object sender, EventArgs e)
        {
            if (mLockUI)
            {
                return;
            }
            if (mWorker.IsBusy || mWorker2.IsBusy)
            {
                Activity.ShowAlert(GetString(Resource.String.please_wait), GetString(Resource.String.need_to_wait));
                return;
            }
            if(Activity.GetMemory() < MainApplication.UPLOAD_PHOTO_MIN_MEMORY_SIZE)
            {
                Activity.ShowAlert(GetString(Resource.String.less_memory_lbl), GetString(Resource.String.less_memory_msg));
            }
            else
            {
                mImage.Actionbar_mOpenSelectPhotoDialog(false);
            }
        }

        /// <summary>
        /// only called when the fragment is destroyed. 
        /// </summary>
        public override void OnDestroy()
        {
            if (!MainApplication.CACHE_MODE_CV || mStaleCacheFile)
            {
                if (mFile != null && !String.IsNullOrEmpty(mFile.PathToFileSDK) && File.Exists(mFile.PathToFileSDK))
                {
                    File.Delete(mFile.PathToFileSDK);
                }
            }
            base.OnDestroy();
        }
        /// <summary>
        /// called when the user uses the backtoogle feature - when we need to remove the photos or
        /// when the user logsout. 
        /// </summary>
        public static void DestroyCache()
        {
                if (mCacheFile != null && !String.IsNullOrEmpty(mCacheFile.PathToFileSDK) && File.Exists(mCacheFile.PathToFileSDK))
                {
                    File.Delete(mCacheFile.PathToFileSDK);
                }
                mCacheFile = null;
                mCacheInfo = null;
                mCacheImage = null;
                mStaleCacheFile = true;
                mStaleCacheImage = true;
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            mSavedState = true;
            mSaveBtn.Enabled = true;
            EnableSpinners();
            base.OnSaveInstanceState(outState);
        }
    }
}
