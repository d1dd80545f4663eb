/*
 * Shows a list of child records that it loads from a REST endpoint, lets the user edit, validate
 * and save them, and uploads a photo for each child. Startup runs in order: OnCreate sets mLockUI,
 * OnCreateView wires the views, OnActivityCreated starts the GET, and initViewValues builds
 * RecyclerAdapterChildren and clears mLockUI. A photo upload runs in three steps: an adapter event
 * records mActiveChild and opens the picker, OnActivityResult decodes a thumbnail, and the
 * BackgroundWorker re-decodes the image and uploads it, writing the returned ID back. Saving
 * validates through the adapter, calls Proxy.SaveChildren and raises mGoToNextTab. AddChild and
 * its helpers instead build child views by hand, keeping mChildrenViews, mImages and the adapter's
 * data list aligned by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using Droid.Extensions;
using RestSharp;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using DalreNia;
using DalreNia.Enums;
using DalreNia.LogError;
using DalreNia.ModelEntities;

namespace Evnonor.Droid.Fragments
{
    /// <summary>
    /// Fragment that hosts the children tab, coordinating the adapter, the photo worker and the
    /// login model shared through LoginModelAccess.
    /// </summary>
    public class Child : Android.Support.V4.App.Fragment
    {
        #region  *** Private fields ***

        /// <summary>
        /// Container found by svChildrenMain; AddChild appends each inflated child view here and
        /// the delete animation removes it again.
        /// </summary>
        private LinearLayout mScrollViewChild;
        /// <summary>
        /// Number of views built by AddChild; it supplies the next view's zero-based index and
        /// title number and is decremented by UpdateViewModelOnDelete.
        /// </summary>
        private int mChildrenCount;
        /// <summary>
        /// Index of the child whose photo is being handled, set before the picker opens and read
        /// later by OnActivityResult and MWorker_DoWork; being one shared field, it is guarded by
        /// checking mWorker.IsBusy before a new selection.
        /// </summary>
        private int mActiveChild;
        /// <summary>
        /// Kept from OnCreateView so AddChild can inflate child layouts later.
        /// </summary>
        private LayoutInflater mInflator;
        private ViewGroup mContainer;
        /// <summary>
        /// MyImage per child built by AddChild, kept index-aligned with mChildrenViews; the photo
        /// upload path reads mAdapter.mImages instead.
        /// </summary>
        private List<MyImage> mImages;
        private List<Dictionary<string, Android.Views.View>> mAllViews;
        /// <summary>
        /// Single worker for photo uploads; its IsBusy flag is what blocks a second selection while
        /// one upload runs.
        /// </summary>
        private BackgroundWorker mWorker;

        /// <summary>
        /// When true, the TextChanged handlers added by InitEditText re-run required-field
        /// validation as the user types; OnCreate starts it false.
        /// </summary>
        private bool mValidationMode;
        /// <summary>
        /// Derived from the login status in OnCreate; when true, inputs are disabled and the save
        /// click skips validation and only navigates.
        /// </summary>
        private bool mDisableMode;
        private FormStatus mStatus;

        private Button mSaveBtn;
        private Android.Widget.ScrollView mScrollViewChildren;
        private Android.Widget.ProgressBar mProgressBarNext;
        private Android.Widget.RelativeLayout mProgressBarChildrenContainer;
        private RecyclerView mRecyclerViewChildren;
        RecyclerView.LayoutManager mLayoutManager;
        RecyclerAdapterChildren mAdapter;
        /// <summary>
        /// Child views added by AddChild, in display order; UpdateViewModelOnDelete re-numbers and
        /// removes entries by index.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Android.Views.View> mChildrenViews;

        /// <summary>
        /// True from OnCreate until initViewValues has built the adapter; while set, save clicks
        /// and background uploads return at once.
        /// </summary>
        private bool mLockUI;
        /// <summary>
        /// Set by OnSaveInstanceState; the save handler checks it after raising mGoToNextTab so it
        /// does not re-enable controls that OnSaveInstanceState already re-enabled.
        /// </summary>
        private bool mSavedState;

        /// <summary>
        /// Created anew on each save click and attached to the recycler view before validation
        /// runs.
        /// </summary>
        private MyLayoutChangeListener mLayoutChangeListener; //Added to enable the scrolling to the error in case the keyboard is present

        #endregion
        #region  *** Model ***

        /// <summary>
        /// Always reads the shared singleton, so status changes written here are seen by every
        /// other reader of LoginModelAccess.
        /// </summary>
        LoginEvnonorModel LoginModel { get { return LoginModelAccess.Instance.InstanceLoginData; } }
        #endregion
        #region  *** Events ***
        //method called from the child fragment that activated MainActivity go to next tab.
        public event EventHandler<NextEventArgs> mGoToNextTab;

        /// <summary>
        /// Relayed from the adapter's own status event, raised with null EventArgs.
        /// </summary>
        public event EventHandler mStatusChanged;
        #endregion


        #region  *** Upload Photo methods ***

        //After the user has taken a photo or selected a photo from the gallery 
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // The base call runs first so the fragment's result handling stays in order before the
            // photo is processed.
            base.OnActivityResult(requestCode, resultCode, data);
            // Looked up before the try so the catch block can reset the same image's tag and busy
            // flag.
            MyImage image = mAdapter.mImages[mActiveChild];            

            // Any exception below is logged, and the user sees a toast only while the fragment is
            // still attached.
            try
            {
                Android.Net.Uri imageUri = null;
                string path = "";
                ImageView imageView = image.ImageView;

                // Only a successful result is processed; a cancelled picker skips straight to
                // restoring the image view tag.
                if (resultCode == (int)Android.App.Result.Ok)
                {
                    // Marks the image busy while it is decoded and uploaded; the worker clears it
                    // when the upload ends.
                    image.Busy = true;
                    string mime = string.Empty;

                    // Gallery results carry a content Uri whose MIME type can be resolved; a
                    // camera capture may return no data, which is why the next branch still lets
                    // the camera case continue.
                    if (data != null && data.Data != null)
                    {
                        mime = data.Data.GetMimeType(Activity);
                        if (mime == null)
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.Not_Supported_This_Is_Not_An_Image), ToastLength.Long).Show();
                            return;
                        }
                        image.Mime = mime;
                    }
                    else if (requestCode != (int)GalleryRequests.CameraImageCapture)
                    {
                        Toast.MakeText(Activity, GetString(Resource.String.Problem_Uploading_Photo), ToastLength.Long).Show();
                        return;
                    }
                    //User selected photo from gallery
                    if (requestCode == (int)GalleryRequests.SelectPictureFromGallery)
                    {
                        imageUri = data.Data;
                        path = Activity.GetPathToImageV2(data.Data);
                    }
                    //User made a picture using the camera
                    else if (requestCode == (int)GalleryRequests.CameraImageCapture)
                    {
                        // The camera writes into App._file; broadcasting a media-scan for that
                        // file makes the new photo visible to the media store, and the same file
                        // gives the Uri and path.
                        Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                        imageUri = Android.Net.Uri.FromFile(App._file);
                        mediaScanIntent.SetData(imageUri);
                        Activity.SendBroadcast(mediaScanIntent);
                        path = App._file.AbsolutePath;                       

                    }                   

                    // Stays null when the request code matched neither the gallery nor the camera
                    // branch, and then nothing is decoded or uploaded.
                    if (imageUri != null) //User uploaded picture
                    {
                        // For a camera capture mime is still the empty string here, so isSupported
                        // decides on that value.
                        if (!image.isSupported(mime))
                        {
                            Toast.MakeText(Activity, GetString(Resource.String.Not_Supported_This_Is_Not_An_Image), ToastLength.Long).Show();
                            imageView.Tag = null;                       
                            return;
                        }                    

                        // The thumbnail is decoded to the image view's current on-screen size; the
                        // full-size decode for upload happens later in MWorker_DoWork.
                        int height = imageView.Height;
                        int width = imageView.Width;
                        var bitmap = image.DecodeBitmapFromStream(imageUri, width, height, path);
                        // A failed decode stops here without starting the upload, clearing busy
                        // and restoring the tag.
                        if (bitmap == null)
                        {                        
                            image.Busy = false;
                            imageView.Tag = mActiveChild;                       
                            return;
                        }
                        image.Thumbnail = bitmap;

                        imageView.SetImageBitmap(image.Thumbnail);
                        // The image has content now, so any earlier "photo required" validation
                        // message is hidden.
                        FormValidation.HideImageValidation(image);
                        image.ContentUri = imageUri;
                        image.FilePath = path;
                        image.InProgress.Visibility = Android.Views.ViewStates.Visible;

                        // Removing the handler before adding it keeps exactly one DoWork
                        // subscription across repeated results, so each RunWorkerAsync uploads
                        // once.
                        mWorker.DoWork -= MWorker_DoWork;
                        mWorker.DoWork += MWorker_DoWork;
                        // Starts MWorker_DoWork on a background thread; BackgroundWorker throws if
                        // it is already running, which the IsBusy checks before selection are
                        // there to avoid.
                        mWorker.RunWorkerAsync();
                    }
                }
                // Restores the view's tag to the child index after every handled result, including
                // cancellation.
                imageView.Tag = mActiveChild;
            }
            catch (Exception ex)
            {
                // Logs the failure with the message and stack trace before any UI work, since the
                // UI calls below need an attached fragment.
                LogEntryNet logEntry = new LogEntryNet
                {
                    ProcessName = "Evnonor app",
                    Title = "Child OnActivityResult",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}
                    }
                };

                Proxy.LogError(logEntry);
                if (!IsAdded)
                {
                    return;
                }                   
                Toast.MakeText(Activity, GetString(Resource.String.Problem_Uploading_Photo), ToastLength.Long).Show();
                image.ImageView.Tag = mActiveChild;
                image.Busy = false;
            }
        }

        /// <summary>
        /// Runs on the worker's background thread: it decodes the selected image at upload size,
        /// sends it, and stores the returned server ID on the child.
        /// </summary>
        void MWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Skips the upload while the child data has not been loaded yet.
            if (mLockUI)
            {
                return;
            }

            // Guards against mActiveChild pointing past either adapter list, for example after
            // children were removed while the picker was open.
            if(mAdapter.mImages.Count <= mActiveChild || mAdapter.mChildDataList.Count <= mActiveChild)
            {
                return;
            }
            MyImage activeImage = mAdapter.mImages[mActiveChild];

            try
            {
                var imageView = activeImage.ImageView;                
                // Replaces the display thumbnail with a decode bounded by PHOTO_MAX_SIZE on both
                // sides, which is what gets uploaded.
                activeImage.Thumbnail = activeImage.DecodeBitmapFromStream(activeImage.ContentUri, MainApplication.PHOTO_MAX_SIZE, MainApplication.PHOTO_MAX_SIZE, activeImage.FilePath);             
                ChildInformation activeChild = mAdapter.mChildDataList[mActiveChild];
                int itemID = activeChild.ChildID;
                string fileName = null;
                // Only a known file path yields a file name; otherwise null is passed to the
                // upload.
                if(activeImage.FilePath != null)
                {
                    fileName = Path.GetFileName(activeImage.FilePath);
                }
                

                // DoWork is synchronous, so the async upload is waited on here, blocking this
                // background thread rather than the UI thread.
                ResultImageUpload result = activeImage.SaveSmallPhoto(TypeOfID.ChildID, itemID, fileName).GetAwaiter().GetResult();
                // The fragment may have been detached while the upload was running, and Activity
                // would then no longer be usable.
                if (!IsAdded)
                {
                    return;
                }               
                // A positive ID is written back so later saves refer to the server record; for
                // example a new child with ChildID 0 that gets ID 57 is saved as 57 from then on.
                if (result != null && result.ID > 0)
                {
                    activeChild.ChildID = result.ID;
                }
                else
                {
                    // Toasts and view changes must run on the UI thread, so the failure feedback
                    // is posted there.
                    Activity.RunOnUiThread((() =>
                    {
                        Toast.MakeText(Activity, GetString(Resource.String.Problem_Uploading_Photo), ToastLength.Long).Show();
                        activeImage.InProgress.Visibility = ViewStates.Gone;
                        return;

                    }));
                }
                // Busy is cleared and side resources released on success and on a failed upload
                // alike.
                activeImage.Busy = false;               
                activeImage.DisposeSideResources();
            }
            catch (Exception ex)
            {
                // Exceptions from decoding or upload are logged; the UI feedback below runs only
                // while the fragment is attached.
                LogEntryNet logEntry = new LogEntryNet
                {
                    ProcessName = "Evnonor app",
                    Title = "Child MWorker_DoWork",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}
                    }
                };

                Proxy.LogError(logEntry);
                if (!IsAdded)
                {
                    return;
                }
                // The failure toast and hiding of the progress indicator are marshalled to the UI
                // thread, as in the upload-failure branch.
                Activity.RunOnUiThread((() =>
                {
                    Toast.MakeText(Activity, GetString(Resource.String.Problem_Uploading_Photo), ToastLength.Long).Show();
                    activeImage.InProgress.Visibility = ViewStates.Gone;
                    return;
                }));
                // Frees the image for another attempt even after an exception.
                activeImage.Busy = false;                
                activeImage.DisposeSideResources();                
            }                        
        }
        #endregion

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Locks the UI until initViewValues has received the children list.
            mLockUI = true;
            mSavedState = false;
            mChildrenCount = 0;
            mChildrenViews = new System.Collections.ObjectModel.ObservableCollection<Android.Views.View>();
            // Keeps the soft keyboard hidden when the tab first appears.
            Activity.Window.SetSoftInputMode(SoftInput.StateHidden);
            mImages = new List<MyImage>();
            mAllViews = new List<Dictionary<string, Android.Views.View>>();
            // One worker serves every child; MAdapter_mUploadPhotoSelected and the image click
            // handlers check its IsBusy before allowing another photo.
            mWorker = new BackgroundWorker();           
            mValidationMode = false;                 
            // Status is read once here; mDisableMode decides for the fragment's whole life whether
            // inputs are editable.
            mStatus = LoginModel.Status;
            mDisableMode = mStatus.GetIfToDisable();
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // Inflater and container are kept for AddChild, which inflates child layouts outside
            // this method.
            mInflator = inflater;
            mContainer = container;
            // Inflated without attaching, because the fragment manager attaches the returned view
            // itself.
            View view = inflater.Inflate(Resource.Layout.Tab2View, container, false);          
            mRecyclerViewChildren = view.FindViewById<RecyclerView>(Resource.Id.RecyclerViewChildren);
            
            try
            {                
                // Nested scrolling is turned off so the list scrolls together with the enclosing
                // scroll view; a failure here is only logged and view setup continues.
                mRecyclerViewChildren.NestedScrollingEnabled = false;
            }
            catch (Exception ex)
            {
                LogEntryNet logEntry = new LogEntryNet
                {
                    ProcessName = "Evnonor app",
                    Title = "Child OnCreateView",
                    Message = ex.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}
                    }
                };

                Proxy.LogError(logEntry);               
            }            
            // A vertical linear layout manager; the adapter is set later in initViewValues once
            // data arrives.
            mLayoutManager = new LinearLayoutManager(Activity);
            mRecyclerViewChildren.SetLayoutManager(mLayoutManager);
            mScrollViewChild = view.FindViewById<LinearLayout>(Resource.Id.svChildrenMain);
            mSaveBtn = view.FindViewById<Button>(Resource.Id.btnSave);
            mScrollViewChildren = view.FindViewById<Android.Widget.ScrollView>(Resource.Id.svChildren);
            mProgressBarNext = view.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBarNext);
            mProgressBarChildrenContainer = view.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.progressBarChildrenContainer);         
            // The save button is wired here, but MSaveBtn_Click1 ignores clicks until mLockUI is
            // cleared.
            mSaveBtn.Click += MSaveBtn_Click1;
            return view;
        }        

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);    
            // Loading starts only once the activity exists, because the request and its callbacks
            // use Activity for conversion and RunOnUiThread.
            InitChildrenInformation();
        }

        /// <summary>
        /// Async event handler: it validates, awaits the server save, updates the login status and
        /// raises mGoToNextTab, keeping the button disabled while a save runs.
        /// </summary>
        async void MSaveBtn_Click1(object sender, EventArgs e)
        {
            // Clicks are ignored until the children list has been loaded and the adapter exists.
            if (mLockUI)
                return;
            mSavedState = false;
            // Disabled before the await so a second tap cannot start a second save.
            mSaveBtn.Enabled = false;
            
            // In disable mode or with an empty list there is nothing to validate or send, so
            // control goes straight to the else branch, which only navigates.
            if (!mDisableMode && mAdapter.mChildDataList.Count > 0)
            {
                mLayoutChangeListener = new MyLayoutChangeListener(mAdapter, mScrollViewChildren);
                mRecyclerViewChildren.AddOnLayoutChangeListener(mLayoutChangeListener);
                // The adapter validates every child and is given the scroll view so it can scroll
                // to an error.
                bool validationSucceded = mAdapter.ValidateChildrenInformation(mScrollViewChildren);
                if (validationSucceded)
                {
                    mProgressBarNext.Visibility = Android.Views.ViewStates.Visible;
                    // A null result means the save failed; an empty list is treated as success
                    // without a status change.
                    List<ResultChildUpdate> resultUpdateChilds = await Proxy.SaveChildren(mAdapter.mChildDataList);
                    bool statusChanged = false;
                    // Only the first result's status is compared; if it differs from the stored
                    // one, the login model is updated and saved and the navigation event is told
                    // the status changed.
                    if (resultUpdateChilds != null && resultUpdateChilds.Count > 0 && LoginModel.Status != resultUpdateChilds[0].Status)
                    {
                        statusChanged = true;
                        LoginModel.Status = resultUpdateChilds[0].Status;
                        LoginModelAccess.SaveLoginModel();
                    }
                    // After the await the fragment may have been detached, and touching its views
                    // or resources would then fail.
                    if (!IsAdded)
                    {
                        return;
                    }                    
                    mProgressBarNext.Visibility = Android.Views.ViewStates.Gone;
                    if (resultUpdateChilds != null)
                    {
                        // Spinners stay disabled while the navigation event runs; if the host
                        // saved state meanwhile, OnSaveInstanceState already re-enabled them and
                        // set mSavedState.
                        mAdapter.DisableSpinners();
                        mSavedState = false;
                        mGoToNextTab(this, new NextEventArgs { HasChildren = mAdapter.mChildDataList.Count > 0,   StatusChanged = statusChanged });
                        if (!mSavedState)
                        {
                            mAdapter.EnableSpinners();
                        }
                    }
                    else
                    {
                        Toast.MakeText(Activity, GetString(Resource.String.Save_Child_Fail), ToastLength.Long).Show();
                    }
                }
            }
            else
            {
                mGoToNextTab(this, new NextEventArgs { HasChildren = mAdapter.mChildDataList.Count > 0,  StatusChanged = false });
            }

            // With no children left, the login model's child count is set to 0.
            if(mAdapter.mChildDataList.Count == 0)
            {
                LoginModel.NumOfChildren = 0;
            }
            // Re-enables the button after a failed validation or save, unless OnSaveInstanceState
            // has already done so.
            if (!mSavedState)
            {
                mSaveBtn.Enabled = true;
            }           
        }
      
        /// <summary>
        /// Fetches the children list with a GET and hands it to initViewValues on the UI thread;
        /// without an AuthKey no request is made and mLockUI stays set.
        /// </summary>
        private void InitChildrenInformation()
        {
            if (LoginModel.AuthKey != null)
            {
                try
                {

                    string mPath = MainApplication.PATH_API + "/Evnonor/GetChildrenInformation";
                    var client = new RestClient(mPath);
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    // The thumbnail size is converted from dp to pixels using the save button's
                    // display metrics, so the server returns images sized for this screen.
                    int thumbnail = MainApplication.THUMBNAIL_MAX_SIZE_DP.ConvertDpToPixels(mSaveBtn);
                    request.AddParameter("thumbnailLargestSide", thumbnail);
                    //Execute an asynchronous request
                    client.ExecuteAsync<List<ChildInformation>>(request, response =>
                    {
                        if (!IsAdded)
                        {
                            return;
                        }

                        // Only an OK status with a deserialized body builds the list; an OK with
                        // no body and any other status both show the same retrieval-failure toast.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            if (response.Data != null)
                            {
                                var list = response.Data;
                                Activity.RunOnUiThread((() =>
                                {
                                    initViewValues(list);
                                    return;
                                }));                               
                            }
                            else
                            {
                                Activity.RunOnUiThread((() =>
                                {
                                    Toast.MakeText(Activity, GetString(Resource.String.Problem_Retrieving_Information), ToastLength.Long).Show();
                                    return;
                                }));
                            }
                        }
                        else
                        {
                            Activity.RunOnUiThread((() =>
                            {
                                Toast.MakeText(Activity, GetString(Resource.String.Problem_Retrieving_Information), ToastLength.Long).Show();
                            }));
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Catches only exceptions raised while building or dispatching the request,
                    // not those inside the async callback.
                    LogEntryNet logEntry = new LogEntryNet
                    {
                        ProcessName = "Evnonor app",
                        Title = "InitChildrenInformation",
                        Message = ex.Message,
                        ExtendedProperties = new Dictionary<string, object>
                        {
                            {"Ex", ex.Message},
                            {"StackTrace", ex.StackTrace}
                        }
                    };

                    Proxy.LogError(logEntry);
                    if (!IsAdded)
                    {
                        return;
                    }

                    Toast.MakeText(Activity, GetString(Resource.String.Problem_Retrieving_Information), ToastLength.Long).Show();
                }
            }
        }

     
        /// <summary>
        /// Builds a new RecyclerAdapterChildren for the loaded list, subscribes to its events,
        /// attaches it and unlocks the UI.
        /// </summary>
        private void initViewValues(List<ChildInformation> list, bool cacheMode = false)
        {
            try {

                mAdapter = new RecyclerAdapterChildren(list, mRecyclerViewChildren, this, mDisableMode);     
                // Each handler is removed before it is added so that exactly one subscription
                // exists per adapter.
                mAdapter.mNoMoreChildren -= MAdapter_mNoMoreChildren;
                mAdapter.mNoMoreChildren += MAdapter_mNoMoreChildren;
                mAdapter.mStatusChanged -= MAdapter_mStatusChanged;
                mAdapter.mStatusChanged += MAdapter_mStatusChanged;
                mAdapter.mUploadPhotoSelected -= MAdapter_mUploadPhotoSelected;
                mAdapter.mUploadPhotoSelected += MAdapter_mUploadPhotoSelected;
                mRecyclerViewChildren.SetAdapter(mAdapter);
                
                // Hides the loading indicator and clears mLockUI only after the adapter is in
                // place, because the save and upload paths use mAdapter.
                mProgressBarChildrenContainer.Visibility = ViewStates.Gone;
                mLockUI = false;
            }
           catch(Exception e)
            {
                // If the adapter cannot be built, mLockUI stays true and save clicks keep being
                // ignored.
                LogEntryNet logEntry = new LogEntryNet
                {
                    ProcessName = "Evnonor app",
                    Title = "InitChildrenInformation initViewValues",
                    Message = e.Message,
                    ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", e.Message},
                        {"StackTrace", e.StackTrace}
                    }
                };

                Proxy.LogError(logEntry);
                if (!IsAdded)
                {
                    return;
                }

                Toast.MakeText(Activity, GetString(Resource.String.Problem_Retrieving_Information), ToastLength.Long).Show();
            }            
        }

        /// <summary>
        /// Forwards the adapter's status change to this fragment's subscribers.
        /// </summary>
        private void MAdapter_mStatusChanged(object sender, EventArgs e)
        {            
            mStatusChanged.Invoke(this, null);
        }

        /// <summary>
        /// Handles the adapter reporting that no children remain: a server status that differs is
        /// stored and saved, then navigation is requested with the current child count.
        /// </summary>
        private void MAdapter_mNoMoreChildren(object sender, ResultChildUpdate e)
        {
            bool statusChanged = false;
            if (LoginModel.Status != e.Status)
            {
                statusChanged = true;
                LoginModel.Status = e.Status;
                LoginModelAccess.SaveLoginModel();
            }
            mGoToNextTab(this, new NextEventArgs { HasChildren = mAdapter.mChildDataList.Count > 0, StatusChanged = statusChanged });
        }

        //Upload Photo click

        private void MAdapter_mUploadPhotoSelected(object sender, int e)
        {
            if(mWorker.IsBusy)
            {
                Activity.ShowAlert(GetString(Resource.String.Capture_Photo), GetString(Resource.String.ime_protekloa_nedovr_ena_seni));
                return;
            }
            if (Activity.GetMemory() < MainApplication.UPLOAD_PHOTO_MIN_MEMORY_SIZE)
            {
                Activity.ShowAlert(GetString(Resource.String.Capture_Photo), GetString(Resource.String.Unable_To_Upload_Photo_Device_Out_Of_Memory));
                return;
            }
            // Recorded before the picker opens because OnActivityResult and MWorker_DoWork use
            // this index to find the image and child.
            mActiveChild = e;
            mAdapter.mImages[e].Actionbar_mOpenSelectPhotoDialog(false);
        }

        /// <summary>
        /// Validates every child form field by field and copies valid values into
        /// mAdapter.mChildDataList by index; validationSucceded accumulates across all children,
        /// and only the first failing field is scrolled to.
        /// </summary>
        private void MSaveBtn_Click(object sender, EventArgs e)
        {
            bool firstViewFound = false;
            bool validationSucceded = true;
            for (int i = 0; i < mChildrenViews.Count; i++)
            {
                var view = mAdapter.mChildrenViews[i].mMainView;

                //First name
                EditText editText = view.FindViewById<EditText>(Resource.Id.edtFirstName);
                TextView errText = view.FindViewById<TextView>(Resource.Id.txtErrFirstName);
                // The required-text check uses a minimum length of 1 and shows the error in
                // errText when it fails.
                if (FormValidation.ValidateRequiredEditText(editText, 1, null, errText))
                {
                    mAdapter.mChildDataList[i].FirstName = editText.Text;
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, editText);
                }
                //Last name
                editText = view.FindViewById<EditText>(Resource.Id.edtLastName);
                errText = view.FindViewById<TextView>(Resource.Id.txtErrLastName);
                if (FormValidation.ValidateRequiredEditText(editText, 1, null, errText))
                {
                    mAdapter.mChildDataList[i].LastName = editText.Text;
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, editText);
                }
                //Middle name
                editText = view.FindViewById<EditText>(Resource.Id.edtMiddleName);
                // The middle name is optional, so it is copied without validation.
                mAdapter.mChildDataList[i].MiddleName = editText.Text;

                //Gender
                Spinner spinner = view.FindViewById<Spinner>(Resource.Id.spinnerGender);
                errText = view.FindViewById<TextView>(Resource.Id.txtErrGender);
                ArrayAdapterForSpinner arrayAdapterForSpinner = (ArrayAdapterForSpinner)spinner.Adapter;
                if (FormValidation.ValidateRequiredSpinner(arrayAdapterForSpinner.PositionSelected, errText, spinner))
                {
                    SpinnerItem item = arrayAdapterForSpinner.Items[arrayAdapterForSpinner.PositionSelected];
                    // A selected item value of 1 sets Male to true; any other valid value sets it
                    // to false.
                    var value = int.Parse(item.Value) == 1 ? true : false;
                    mAdapter.mChildDataList[i].Male = value;
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, spinner);
                }
                //BirthDate Group
                Spinner spinnerDay = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateDay);
                errText = view.FindViewById<TextView>(Resource.Id.txtErrBirthDateEnabled);
                arrayAdapterForSpinner = (ArrayAdapterForSpinner)spinnerDay.Adapter;
                // Components stay 0 when their spinner fails validation.
                int day = 0;
                int month = 0;
                int year = 0;
                if (FormValidation.ValidateRequiredSpinner(arrayAdapterForSpinner.PositionSelected, errText, spinnerDay, arrayAdapterForSpinner.SpinnerGroup))
                {
                    day = int.Parse(arrayAdapterForSpinner.Items[arrayAdapterForSpinner.PositionSelected].Value);
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, spinnerDay);
                }

                Spinner spinnerMonth = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateMonth);
                arrayAdapterForSpinner = (ArrayAdapterForSpinner)spinnerMonth.Adapter;
                if (FormValidation.ValidateRequiredSpinner(arrayAdapterForSpinner.PositionSelected, errText, spinnerMonth, arrayAdapterForSpinner.SpinnerGroup))
                {
                    month = int.Parse(arrayAdapterForSpinner.Items[arrayAdapterForSpinner.PositionSelected].Value);
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, spinnerMonth);
                }

                Spinner spinnerYear = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateYear);
                arrayAdapterForSpinner = (ArrayAdapterForSpinner)spinnerYear.Adapter;
                if (FormValidation.ValidateRequiredSpinner(arrayAdapterForSpinner.PositionSelected, errText, spinnerYear, arrayAdapterForSpinner.SpinnerGroup))
                {
                    year = int.Parse(arrayAdapterForSpinner.Items[arrayAdapterForSpinner.PositionSelected].Value);
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, spinnerYear);
                }
                // Because the flag is cumulative, the birth date is built only when no earlier
                // field of this or any previous child failed.
                if (validationSucceded)
                {
                    // Combines the three components into a nullable date, which is then checked
                    // for validity.
                    mAdapter.mChildDataList[i].BirthDate = this.GetBirthDate(day, month, year);
                    if (!FormValidation.ValidateDate(mAdapter.mChildDataList[i].BirthDate, errText, spinnerDay))
                    {
                        validationSucceded = false;
                    }
                    // Components are stored, and the under-21 age check runs, only when a date
                    // could be formed.
                    if (mAdapter.mChildDataList[i].BirthDate.HasValue)
                    {
                        mAdapter.mChildDataList[i].BirthDateDay = day;
                        mAdapter.mChildDataList[i].BirthDateMonth = month;
                        mAdapter.mChildDataList[i].BirthDateYear = year;

                        TextView errTextAgeUnder21 = view.FindViewById<TextView>(Resource.Id.txtErrAgeUnder21);
                        if (!FormValidation.ValidateAgeUnder21(mAdapter.mChildDataList[i].BirthDate.Value, errTextAgeUnder21, spinnerYear))
                        {
                            validationSucceded = false;
                        }
                    }
                }

                //Birth city
                editText = view.FindViewById<EditText>(Resource.Id.edtCity);
                errText = view.FindViewById<TextView>(Resource.Id.txtErrCity);
                if (FormValidation.ValidateRequiredEditText(editText, 1, null, errText))
                {
                    mAdapter.mChildDataList[i].BirthCity = editText.Text;
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, editText);
                }

                //Country
                spinner = view.FindViewById<Spinner>(Resource.Id.spinnerCountry);
                errText = view.FindViewById<TextView>(Resource.Id.txtErrCountry);
                arrayAdapterForSpinner = (ArrayAdapterForSpinner)spinner.Adapter;
                if (FormValidation.ValidateRequiredSpinner(arrayAdapterForSpinner.PositionSelected, errText, spinner))
                {
                    SpinnerItem item = arrayAdapterForSpinner.Items[arrayAdapterForSpinner.PositionSelected];
                    mAdapter.mChildDataList[i].BirthCountryID = int.Parse(item.Value);
                }
                else
                {
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, editText);
                }

                // Each child's photo must be valid; otherwise its error message is shown and the
                // photo view counts as an error position.
                MyImage image = mAdapter.mImages[i];
                if (!image.IsValidPhoto)
                {
                    FormValidation.ShowImageError(image, image.ImageStatusMsg);
                    validationSucceded = false;
                    ScrollToFirstError(view, ref firstViewFound, image.ImageView);
                }
            }

            // The save starts only when every child passed every check.
            if (validationSucceded)
            {
                mProgressBarNext.Visibility = Android.Views.ViewStates.Visible;
                Save();
            }
        }

        #region  *** Save ***
        /// <summary>
        /// Posts the whole children list as JSON and, on an OK response with a body, hides the
        /// progress bar and raises mGoToNextTab; an empty list navigates without a request.
        /// </summary>
        private void Save()
        {
            
            if (LoginModel.AuthKey == null)
            {
                return;
            }

            if (mAdapter.mChildDataList.Count > 0)
            {
                try
                {
                    
                    string mPath = MainApplication.PATH_API + "/Evnonor/SaveChildrenInformation";
                    var client = new RestClient(mPath);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    // The entire list is sent in one request body.
                    request.AddJsonBody(mAdapter.mChildDataList);
                    //Execute an asynchronous request
                    client.ExecuteAsync<List<ResultChildUpdate>>(request, response =>
                    {
                        // The response callback runs off the UI thread, so UI work is posted with
                        // RunOnUiThread.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            if (response.Data != null)
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    mProgressBarNext.Visibility = Android.Views.ViewStates.Gone;
                                    mGoToNextTab(this, null);

                                    return;
                                });
                            }
                            else
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    Toast.MakeText(Activity, GetString(Resource.String.Save_Child_Fail), ToastLength.Long).Show();
                                    return;
                                });
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Logs only exceptions from building or dispatching the request and shows the
                    // save-failure toast.
                    LogEntryNet logEntry = new LogEntryNet
                    {
                        ProcessName = "Evnonor app",
                        Title = "Save Child",
                        Message = ex.Message,
                        ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}
                    }
                    };

                    Proxy.LogError(logEntry);
                    Toast.MakeText(Activity, GetString(Resource.String.Save_Child_Fail), ToastLength.Long).Show();
                }
            }
            else
            {
                // With no children there is nothing to send, so the progress bar is hidden and
                // navigation is requested at once.
                mProgressBarNext.Visibility = Android.Views.ViewStates.Gone;
                mGoToNextTab(this, null);
            }

        }

        #endregion



        #region  *** Add Child ***

        /// <summary>
        /// view.Tag holds the expanded flag set by AddChild; a collapsed form is expanded first,
        /// and the ref flag lets only the first error of a pass scroll and take focus.
        /// </summary>
        private void ScrollToFirstError(View view, ref bool firstViewFound, View field)
        {
            if (!(bool)view.Tag)
            {
                LinearLayout linearLayout = view.FindViewById<LinearLayout>(Resource.Id.llFormChild);
                linearLayout.Visibility = Android.Views.ViewStates.Visible;
                view.Tag = true;
            }            
            if(!firstViewFound)
            {
                mScrollViewChildren.ScrollTo(0, field.Top);                
                field.RequestFocus();
                firstViewFound = true;
            }
           
        }

        /// <summary>
        /// Adds an empty record and notifies the adapter at the last index; with 3 items, ItemCount
        /// becomes 4 and index 3 is reported.
        /// </summary>
        private void AddChild_Click(object sender,  EventArgs e)
        {
            mAdapter.mChildDataList.Add(new DalreNia.ModelEntities.ChildInformation());
            mAdapter.NotifyItemInserted(mAdapter.ItemCount - 1);
        }
        /// <summary>
        /// Inflates one child form, wires its header, delete, name, spinner and photo controls,
        /// fills it from info when given, and appends it to mChildrenViews, mImages,
        /// mAdapter.mChildDataList and mScrollViewChild; mAdapter must already exist.
        /// </summary>
        private View AddChild(ChildInformation info)
        {
            View view = mInflator.Inflate(Resource.Layout.Child, null, false);
            if (view.Parent != null)
            {
                ((ViewGroup)view.Parent).RemoveView(view);                
            }
            // The new view's zero-based index, equal to the number of children built so far; it is
            // stored in the delete icon's tag, which UpdateViewModelOnDelete keeps current.
            int pos = mChildrenCount;
            //Delete child
            ImageView childDelete = view.FindViewById<ImageView>(Resource.Id.imgDeleteChild);
            childDelete.Tag = pos;
            // Deleting shrinks the view to height 0 over 700 ms, and only when the animation ends
            // removes the view, requests the server delete and re-indexes the lists.
            childDelete.Click += (s, e2) =>
            {
                MyHeightAnimation animation = new MyHeightAnimation(view, 0);
                animation.Duration = 700;
                view.StartAnimation(animation);
                animation.AnimationStart += (s2, e) =>
                {
                    return;
                };
                animation.AnimationEnd += (s2, e) =>
                {
                    mScrollViewChild.RemoveView(view);
                    // The index is read from the tag when the animation ends, not from pos, so it
                    // reflects any re-numbering from earlier deletions.
                    DeleteChildInformation(mAdapter.mChildDataList[(int)childDelete.Tag]);
                    UpdateViewModelOnDelete((int)childDelete.Tag);
                };
            };
            //Children group header
            TextView txtChildTitle = view.FindViewById<TextView>(Resource.Id.txtChildTitle);
            // The title number is one-based: the third child, built when mChildrenCount is 2, gets
            // 3.
            txtChildTitle.Text = string.Format(Activity.GetString(Resource.String.Child_Title), mChildrenCount + 1);
            TextView txtChildName = view.FindViewById<Android.Widget.TextView>(Resource.Id.txtChildName);

            //Apply fonts
            txtChildName.Typeface = FontsAccess.MainFont;
            txtChildTitle.Typeface = FontsAccess.MainFont;

            mChildrenViews.Add(view);

            //Children group
            LinearLayout llGroupChild = view.FindViewById<LinearLayout>(Resource.Id.llGroupChild);
            LinearLayout llFormChild = view.FindViewById<LinearLayout>(Resource.Id.llFormChild);
            // true means the form is expanded; tapping the header toggles the form's visibility
            // and flips this flag.
            view.Tag = true;
            llGroupChild.Click += (s, e) =>
            {
                if ((bool)view.Tag)
                {
                    llFormChild.Visibility = Android.Views.ViewStates.Gone;
                }
                else
                {
                    llFormChild.Visibility = Android.Views.ViewStates.Visible;
                }
                view.Tag = !(bool)view.Tag;
            };
            //Personal information group
            LinearLayout llGroupPersonalInformation = view.FindViewById<LinearLayout>(Resource.Id.llGroupPersonalInformation);
            TextView txtPersonalInformation = view.FindViewById<TextView>(Resource.Id.txtPersonalInformation);
            txtPersonalInformation.Typeface = FontsAccess.MainFont;

            LinearLayout llGroupBirthInformation = view.FindViewById<LinearLayout>(Resource.Id.llBirthInformation);
            TextView txtBirthInformation = view.FindViewById<TextView>(Resource.Id.txtBirthInformation);            
            txtBirthInformation.Typeface = FontsAccess.MainFont;

            ImageView mImgPhoto = view.FindViewById<ImageView>(Resource.Id.imgPhoto);

            EditText mFirstName = view.FindViewById<EditText>(Resource.Id.edtFirstName);
            TextView mFirstNameError = view.FindViewById<TextView>(Resource.Id.txtErrFirstName);
            InitEditText(mFirstName, mFirstNameError, true);
           
            EditText mLastName = view.FindViewById<EditText>(Resource.Id.edtLastName);
            TextView mLastNameError = view.FindViewById<TextView>(Resource.Id.txtErrLastName);
            InitEditText(mLastName, mLastNameError, true);
          
            // The header shows first and last name joined by a space and is refreshed whenever
            // either field changes.
            mFirstName.TextChanged += (s, e) =>
            {
                txtChildName.Text = mFirstName.Text + " " + mLastName.Text;
                   
            };
            mLastName.TextChanged += (s, e) =>
            {
                txtChildName.Text = mFirstName.Text + " " + mLastName.Text;
            };
            //Set info information
            ImageView childInfo = view.FindViewById<ImageView>(Resource.Id.imgInfoChild);
            childInfo.Click += (s, e) =>
            {
                ((MainActivity)Activity).ShowAlert(Activity.GetString(Resource.String.TitleInfoPersonalNumber),
                    Activity.GetString(Resource.String.Info_Kod_Personal));

            };
            EditText mMiddleName = view.FindViewById<EditText>(Resource.Id.edtMiddleName);
            TextView mMiddleNameError = view.FindViewById<TextView>(Resource.Id.txtErrMiddleName);
            InitEditText(mMiddleName, mMiddleNameError, false);
            
            //Spinners      
            //Gender male, femala, private
            Spinner mGender = view.FindViewById<Spinner>(Resource.Id.spinnerGender);
            TextView mGenderError = view.FindViewById<TextView>(Resource.Id.txtErrGender);
            InitSpinner(mGender, mGenderError, Resource.Array.genders);
          
            //Birth date spinners
            TextView birthDateError = view.FindViewById<TextView>(Resource.Id.txtErrBirthDate);
            //Birth date Date    
            Spinner mBirthDateDay = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateDay);
            Spinner mBirthDateMonth = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateMonth);
            Spinner mBirthDateYear = view.FindViewById<Spinner>(Resource.Id.spinnerBirthDateYear);
            // Each date spinner is given the other two of its group: day gets month and year,
            // month gets day and year, and year gets day and month.
            List<Spinner> birthdateSpinners = new List<Spinner>();
            birthdateSpinners.Add(mBirthDateMonth);
            birthdateSpinners.Add(mBirthDateYear);

            TextView birthDateErrorEnabled = view.FindViewById<TextView>(Resource.Id.txtErrBirthDateEnabled);

            TextView birthDateAgeUnder21 = view.FindViewById<TextView>(Resource.Id.txtErrAgeUnder21);
           birthDateAgeUnder21.Typeface = FontsAccess.MainFont;
            
           birthDateErrorEnabled.Typeface = FontsAccess.MainFont;

            List<Spinner> birtDateSpinnersMonth = new List<Spinner>();
            birtDateSpinnersMonth.Add(mBirthDateDay);
            birtDateSpinnersMonth.Add(mBirthDateYear);
            List<Spinner> birtDateSpinnersYear = new List<Spinner>();
            birtDateSpinnersYear.Add(mBirthDateDay);
            birtDateSpinnersYear.Add(mBirthDateMonth);
    
            //Birth country
            Spinner mBirthCountry = view.FindViewById<Spinner>(Resource.Id.spinnerCountry);
            TextView mBirthCountryError = view.FindViewById<TextView>(Resource.Id.txtErrCountry);

            //Birth city
            EditText mBirthCity = view.FindViewById<EditText>(Resource.Id.edtCity);
            TextView mBirthCityError = view.FindViewById<TextView>(Resource.Id.txtErrCity);
            InitEditText(mBirthCity, mBirthCityError, true);

            RelativeLayout uploadPhotoContainer = view.FindViewById<RelativeLayout>(Resource.Id.uploadPhotoContainer);
            ProgressBar inProgress = view.FindViewById<ProgressBar>(Resource.Id.progressBarImage);
            MyImage image = new MyImage(this, uploadPhotoContainer, llGroupPersonalInformation, llGroupBirthInformation, txtBirthInformation, txtPersonalInformation, 
                inProgress, mImgPhoto);
            // Set true just before it is checked, so the photo click handler is always attached.
            image.CanUpload = true;
             
            LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Adds a 30 dp bottom margin below each child form.
            parms.SetMargins(0, 0, 0, 30.ConvertDpToPixels(view));
            view.LayoutParameters = parms;
            if (image.CanUpload)
            {
                //Upload picture
                mImgPhoto.Click += (s, e2) =>
                {                    
                    // While an upload is running, a dialog asks the user to wait and no new photo
                    // selection starts.
                    if (mWorker.IsBusy)
                    {
                        var builder = new AlertDialog.Builder(Activity);
                        builder.SetMessage("Please wait for the previous image to save");
                        builder.SetCancelable(false);
                        builder.SetPositiveButton("OK", (e, i) =>
                        {
                            builder.Dispose();
                        });                        
                        builder.Show();                        
                        return;
                    }
                    // The child index comes from the delete icon's tag, which stays correct after
                    // re-numbering.
                    mActiveChild = (int)childDelete.Tag;
                    image.Actionbar_mOpenSelectPhotoDialog(false);
                };
            }                       
            image.ImageView = mImgPhoto;
            // The image is appended and the count incremented before the data record is added, so
            // all three lists grow to the same length.
            mImages.Add(image);
            mChildrenCount++;

            //Init with data from server
            InitSpinnerGroup(mBirthDateDay, birthDateErrorEnabled, Resource.Array.days, birthdateSpinners);
            InitSpinnerGroup(mBirthDateMonth, birthDateErrorEnabled, Resource.Array.months, birtDateSpinnersMonth);
            InitSpinnerGroupYear(mBirthDateYear, birthDateErrorEnabled, Resource.String.Year, birtDateSpinnersYear);
            InitSpinner(mBirthCountry, mBirthCountryError, Resource.Array.countries);

            if (info != null)
            {
                txtChildName.Text = info.FirstName + " " + info.LastName;
                if (info.FirstName != null && info.FirstName.Length > 0)
                {
                    mFirstName.Text = info.FirstName;
                }
                if (info.LastName != null && info.LastName.Length > 0)
                {
                    mLastName.Text = info.LastName;
                }
                if (info.MiddleName != null && info.MiddleName.Length > 0)
                {
                    mMiddleName.Text = info.MiddleName;
                }

                // Gender position: a null Male gives 0, true gives 1 and false gives 2.
                int selectedPosition = info.Male == null ? 0 : (info.Male == true ? 1 : 2);
                mGender.SetSelection(selectedPosition);
                
                ArrayAdapterForSpinner arrayAdapter = (ArrayAdapterForSpinner) mBirthDateDay.Adapter;
                // The day item is matched by its Value string; with no birth date the value "0" is
                // looked for, the same value the year placeholder uses.
                selectedPosition = arrayAdapter.Items.FindIndex(i => i.Value == (info.BirthDate.HasValue ? info.BirthDate.Value.Day : 0).ToString());
                mBirthDateDay.SetSelection(selectedPosition);
               
                arrayAdapter = (ArrayAdapterForSpinner)mBirthDateMonth.Adapter;
                selectedPosition = arrayAdapter.Items.FindIndex(i => i.Value == (info.BirthDate.HasValue ? info.BirthDate.Value.Month : 0).ToString());
                mBirthDateMonth.SetSelection(selectedPosition);

                arrayAdapter = (ArrayAdapterForSpinner)mBirthDateYear.Adapter;
                selectedPosition = arrayAdapter.Items.FindIndex(i => i.Value == (info.BirthDate.HasValue ? info.BirthDate.Value.Year : 0).ToString());
                mBirthDateYear.SetSelection(selectedPosition);

                arrayAdapter = (ArrayAdapterForSpinner)mBirthCountry.Adapter;
                selectedPosition = arrayAdapter.Items.FindIndex(i => i.Value == info.BirthCountryID.ToString());
                mBirthCountry.SetSelection(selectedPosition);

                if (info.BirthCity != null && info.BirthCity.Length > 0)
                {
                    mBirthCity.Text = info.BirthCity;
                }                
                // The adapter list receives a new ChildInformation built from info rather than
                // info itself.
                mAdapter.mChildDataList.Add(new DalreNia.ModelEntities.ChildInformation(info));             
            }
            else
            {
                // A child without data starts with its photo marked missing.
                image.PictureStatus = PictureStatus.Missing;
                mAdapter.mChildDataList.Add(new DalreNia.ModelEntities.ChildInformation());
            }

            mScrollViewChild.AddView(view);
            // A server image arrives as base64, is decoded at 120 by 117 dp converted to pixels,
            // and then shown as valid or as an error according to the status that came with it.
            if (info != null && !string.IsNullOrEmpty(info.Image))
            {
                image.ImageBase64 = info.Image;               
                int heightInPixels, widthInPixels;
                heightInPixels = 117.ConvertDpToPixels(image.ImageView);
                widthInPixels = 120.ConvertDpToPixels(image.ImageView);
                image.ImageView.SetImageBitmap(image.DecodeBitmapFromByteArray(image.ImageBytes, widthInPixels, heightInPixels, null));
                image.PictureStatus = info.ImageStatus;
                if(image.IsValidPhoto)
                {
                  FormValidation.ShowImageValid(image, image.ImageStatusMsg);
                }
                else
                {
                    FormValidation.ShowImageError(image, image.ImageStatusMsg);
                }
            }
            else
            {
                // With no image the status is Missing and the missing-photo message is shown.
                image.PictureStatus = PictureStatus.Missing;
                FormValidation.ShowImageMissing(image, image.ImageStatusMsg);
            }
            return view;
        }

        /// <summary>
        /// Re-numbers the views after the deleted one and then removes that index from mImages, the
        /// adapter list and mChildrenViews; for example, deleting index 1 of 4 gives the former
        /// indexes 2 and 3 the titles 2 and 3 and the tags 1 and 2.
        /// </summary>
        private void UpdateViewModelOnDelete(int deletedChildIndex)
        {
            // The loop runs before the removals, so i still refers to the positions from before
            // the delete.
            for (int i = deletedChildIndex + 1; i < mChildrenViews.Count;i++)
            {
                View v = mChildrenViews[i];
                TextView childTitle = v.FindViewById<TextView>(Resource.Id.txtChildTitle);
                childTitle.Text = string.Format(Activity.GetString(Resource.String.Child_Title), i);
                ImageView childDelete = v.FindViewById<ImageView>(Resource.Id.imgDeleteChild);
                childDelete.Tag = i -1;
            }
            // All three lists are cut at the same index so they stay aligned by child.
            mImages.RemoveAt(deletedChildIndex);
            mAdapter.mChildDataList.RemoveAt(deletedChildIndex);
            mChildrenViews.RemoveAt(deletedChildIndex);            
            mChildrenCount--;
        }

        /// <summary>
        /// Only records already on the server, with a positive ChildID, are deleted remotely and
        /// only with an AuthKey; the local removal happens regardless of the response.
        /// </summary>
        private void DeleteChildInformation(ChildInformation childInformation)                                                                   
        {
            if (childInformation != null && childInformation.ChildID > 0 && !string.IsNullOrEmpty(LoginModel.AuthKey))
            {
                try
                {

                    string mPath = MainApplication.PATH_API + "/Evnonor/DeleteChildInformation?childId=" + childInformation.ChildID;
                    var client = new RestClient(mPath);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "Basic " + LoginModel.AuthKey);
                    request.AddHeader("Content-Type", "application/json");
                    //Execute an asynchronous request
                    client.ExecuteAsync<bool>(request, response =>
                    {
                        // The whole response is handled on the UI thread; a true body shows a
                        // confirmation, and a false body or a non-OK status shows the failure
                        // toast.
                        Activity.RunOnUiThread(() =>
                        {
                            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                if (response.Data)
                                {
                                    Toast.MakeText(Activity, "Child was deleted", ToastLength.Short).Show();
                                }
                                else
                                {
                                    Toast.MakeText(Activity, GetString(Resource.String.Problem_Retrieving_Information), ToastLength.Long).Show();
                                }
                            }
                            else
                            {
                                Toast.MakeText(Activity, GetString(Resource.String.Problem_Retrieving_Information), ToastLength.Long).Show();
                            }

                        });
                    });
                }
                catch (Exception ex)
                {
                    LogEntryNet logEntry = new LogEntryNet
                    {
                        ProcessName = "Evnonor app",
                        Title = "DeleteChildInformation",
                        Message = ex.Message,
                        ExtendedProperties = new Dictionary<string, object>
                    {
                        {"Ex", ex.Message},
                        {"StackTrace", ex.StackTrace}
                    }
                    };

                    Proxy.LogError(logEntry);
                    Toast.MakeText(Activity, GetString(Resource.String.Problem_Retrieving_Information), ToastLength.Long).Show();
                }

            }
        }
        #endregion

        #region  *** Setting fonts ***
        /// <summary>
        /// Applies the font; for an editable required field it adds live re-validation that runs
        /// only while mValidationMode is set, and in disable mode it disables the field.
        /// </summary>
        public void InitEditText(EditText editTxt, TextView errMsg, bool isRequired)
        {
            editTxt.Typeface = FontsAccess.MainFont;
            if (!mDisableMode & isRequired)
            {
                //Need to remove the EditText Error mesage when typing 
                editTxt.TextChanged += (sender, e) =>
                {
                    if (mValidationMode)
                    {
                        FormValidation.ValidateRequiredEditText(editTxt, 1, null, errMsg);
                    }
                };
            }
            if (mDisableMode)
            {
                editTxt.DisableEditText();
            }
            errMsg.Typeface = FontsAccess.MainFont;
        }

        /// <summary>
        /// Turns a string-array resource into SpinnerItems, attaches an ArrayAdapterForSpinner tied
        /// to the error text, and disables the spinner in disable mode.
        /// </summary>
        public void InitSpinner(Spinner spinner, TextView errMsg, int arrayId)
        {
            string[] arrayGender = Resources.GetStringArray(arrayId);
            List<SpinnerItem> gender = arrayGender.GetSpinnerItems();
            errMsg.Typeface = FontsAccess.MainFont;
            ArrayAdapterForSpinner genderAdapter = new ArrayAdapterForSpinner(gender, Activity, spinner, errMsg, mDisableMode, true);
            spinner.Adapter = genderAdapter;
            if (mDisableMode)
            {
                spinner.DisableSpinner();
            }
            
        }        

        /// <summary>
        /// Like InitSpinner, but the adapter also gets the peer spinners of the same group so they
        /// can be validated together.
        /// </summary>
        private void InitSpinnerGroup(Android.Widget.Spinner spinner, Android.Widget.TextView errMsg, int arrayId, List<Spinner> list)
        {
            string[] arrayMonth = Resources.GetStringArray(arrayId);
            List<SpinnerItem> month = arrayMonth.GetSpinnerItems();
            errMsg.Typeface = FontsAccess.MainFont;
            ArrayAdapterForSpinner monthAdapter = new ArrayAdapterForSpinner(month, Activity, spinner, errMsg, list, mDisableMode);

            spinner.Adapter = monthAdapter;
            if (mDisableMode)
            {
                spinner.DisableSpinner();
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
        }
      
        /// <summary>
        /// Builds the year list itself: a placeholder with value "0", then the current year
        /// counting down 22 entries; for a current year N the items run from N to N - 21, 23 items
        /// in all.
        /// </summary>
        private void InitSpinnerGroupYear(Spinner spinner, TextView errMsg, int promptId, List<Spinner> list)
        {
            List<SpinnerItem> year = new List<SpinnerItem>();
            // The placeholder's value "0" is what AddChild looks for when a child has no birth
            // date.
            year.Add(new SpinnerItem { Value = "0", Text = "YYYY" });
            int j = DateTime.Now.Year;
            for (int i = j; i > j - 22; i--)
            {
                year.Add(new SpinnerItem { Value = i.ToString(), Text = i.ToString() });
            }
            errMsg.Typeface = FontsAccess.MainFont;
            ArrayAdapterForSpinner yearAdapter = new ArrayAdapterForSpinner(year, Activity, spinner, errMsg, list, mDisableMode);

            spinner.Adapter = yearAdapter;
            if (mDisableMode)
            {
                spinner.DisableSpinner();
            }
        }
        #endregion

        /// <summary>
        /// Marks that state was saved and re-enables the save button and spinners so they are not
        /// left disabled by a save still in progress; MSaveBtn_Click1 reads mSavedState to avoid
        /// doing this twice.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            mSavedState = true;
            if(mSaveBtn != null)
            {
                mSaveBtn.Enabled = true;
            }
           
            if(mAdapter != null)
            {
                mAdapter.EnableSpinners();
            }
            base.OnSaveInstanceState(outState);
        }

     

     
    }
}
