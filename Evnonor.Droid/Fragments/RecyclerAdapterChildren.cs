/*
 * Binds a list of ChildInformation records to a RecyclerView of collapsible child forms, each with
 * a photo, name fields, gender, birth date, birth country and birth city. OnBindViewHolder resets
 * each row's controls, fills them from its record, and stores the row's holder and a new MyImage
 * in mChildrenViews and mImages at the same index as the record, so the three lists stay aligned
 * by position. A delete goes from the row's delete icon to a Dialog_YesNo confirmation, then to
 * MChildDelete_Click1. That method asks DeleteChildInformation for a server result, renumbers the
 * later rows and removes the entry from all three lists. ValidateChildrenInformation walks every
 * stored row, copies valid input back into the records, shows errors, reopens collapsed rows that
 * fail, and works out a scroll offset to the first error. Events tell the owner when a photo is
 * tapped, when the status changes and when no children remain.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Droid.Extensions;
using Plugin.CurrentActivity;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Evnonor.Droid.ModelEntities;
using Evnonor.Droid.Global;
using DalreNia;
using DalreNia.Enums;
using DalreNia.LogError;
using DalreNia.ModelEntities;
using Android.Graphics.Drawables;
using Uri = Android.Net.Uri;
using Android.Provider;

namespace Evnonor.Droid.Fragments
{
    public class RecyclerAdapterChildren : RecyclerView.Adapter
    {
        /// <summary>
        /// Backing records, one per row; ItemCount reads this count. Validation writes user input
        /// back into these objects and a successful delete removes the matching entry.
        /// </summary>
        public List<ChildInformation> mChildDataList;
        /// <summary>
        /// Holders recorded by OnBindViewHolder at their row index; only rows bound so far are
        /// present. The spinner toggles, the delete flow and validation all walk this list.
        /// </summary>
        public List<MyView> mChildrenViews;
        /// <summary>
        /// Used to read each row's Y offset through GetChildAt when computing the scroll target for
        /// the first validation error.
        /// </summary>
        private RecyclerView mRecyclerView;
        private Android.Support.V4.App.Fragment mFragment;
        /// <summary>
        /// Login data read once in the constructor; supplies UniqueNum for every record and the
        /// AuthKey that DeleteChildInformation requires.
        /// </summary>
        private LoginEvnonorModel mLoginModel;
        /// <summary>
        /// Photo state per row, aligned by index with mChildDataList and mChildrenViews; its Busy
        /// and IsValidPhoto flags gate deletes and validation.
        /// </summary>
        public List<MyImage> mImages;
        /// <summary>
        /// When true, the delete icon is hidden and every text field and spinner is disabled
        /// instead of being wired for validation.
        /// </summary>
        private bool mDisableMode;
        /// <summary>
        /// Reads the shared login instance on each access, so status comparisons use the current
        /// value, not the snapshot in mLoginModel.
        /// </summary>
        private LoginEvnonorModel LoginModel
        {
            get
            {
                return LoginModelAccess.Instance.InstanceLoginData;
            }
        }
        /// <summary>
        /// Raised with the server result once the last stored row has been removed.
        /// </summary>
        public event EventHandler<ResultChildUpdate> mNoMoreChildren;
        /// <summary>
        /// Raised, with null arguments, when rows remain after a delete and the returned status
        /// differs from LoginModel.Status.
        /// </summary>
        public event EventHandler mStatusChanged;
        /// <summary>
        /// Raised with the row index when a row's photo is tapped. It is invoked directly, so a
        /// handler must be attached before any photo can be tapped.
        /// </summary>
        public event EventHandler<int> mUploadPhotoSelected;
        /// <summary>
        /// Index of the delete currently running, or -1 when none is. ShowDeleteDialog refuses to
        /// start another delete while this is set.
        /// </summary>
        private int mActiveDelete = -1;
        /// <summary>
        /// Row chosen in the confirmation dialog, or -1; Alert_OnYesClick reads it and
        /// MChildDelete_Click1 clears it.
        /// </summary>
        private int mPendingDelete = -1;
        private object thisLock = new object();
        /// <summary>
        /// Last row whose photo was tapped, -1 until then; a delete is refused while that row's
        /// photo is Busy.
        /// </summary>
        private int mActiveImageIndex = -1;
        /// <summary>
        /// A null list is replaced by an empty one, so ItemCount is 0 rather than failing.
        /// PendingScroll starts at -1, meaning no scroll is waiting.
        /// </summary>
        public RecyclerAdapterChildren(List<ChildInformation> childDataList, RecyclerView recyclerView, Android.Support.V4.App.Fragment fragment, bool disableMode)
        {
            if (childDataList != null)
            {
                mChildDataList = childDataList;
            }
            else
            {
                mChildDataList = new List<ChildInformation>();
            }
            mRecyclerView = recyclerView;
            mChildrenViews = new List<MyView>();
            mFragment = fragment;
            mLoginModel = LoginModelAccess.Instance.InstanceLoginData;
            mImages = new List<MyImage>();
            mDisableMode = disableMode;
            PendingScroll = -1;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated with a null root, so the item has no layout parameters until they are set
            // by hand below.
            var itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.childInformation, null, false);
            MyView view = new MyView(itemView);
            #region Children
            view.mChildDelete = itemView.FindViewById<ImageView>(Resource.Id.child_information_delete_child);
            view.mChildX = itemView.FindViewById<TextView>(Resource.Id.txt_child_x);
            view.mChildX.Typeface = FontsAccess.MainFont;
            view.mChildName = itemView.FindViewById<TextView>(Resource.Id.txt_child_name);
            view.mChildName.Typeface = FontsAccess.MainFont;
            view.mChildSlideStart = itemView.FindViewById<ImageView>(Resource.Id.image_slide_start_child);
            view.mChildForm = itemView.FindViewById<LinearLayout>(Resource.Id.child_layout_form);
            //In review
            view.mInReviewContainer = itemView.FindViewById<LinearLayout>(Resource.Id.in_review_container);
            view.mInReviewTxt = itemView.FindViewById<TextView>(Resource.Id.in_review_txt);
            view.mInReviewTxt.Typeface = FontsAccess.MainFont;
            //Photo Error
            view.mPhotoErrContainer = itemView.FindViewById<LinearLayout>(Resource.Id.invalid_photo_container);
            view.mPhotoErrTxt = itemView.FindViewById<TextView>(Resource.Id.invalid_photo_txt);
            view.mPhotoErrTxt.Typeface = FontsAccess.MainFont;
            view.mImageView = itemView.FindViewById<ImageView>(Resource.Id.image_view_child);
            view.mFirstName = itemView.FindViewById<EditText>(Resource.Id.txt_child_first_name);
            view.mTxtErrFirstName = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_first_name);
            view.mLastName = itemView.FindViewById<EditText>(Resource.Id.txt_child_last_name);
            view.mTxtErrLastName = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_last_name);
            view.mAskmiddlename = itemView.FindViewById<ImageView>(Resource.Id.askmiddlename);
            view.mMiddleName = itemView.FindViewById<EditText>(Resource.Id.txt_child_middle_name);
            view.mTxtErrMiddleName = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_middle_name);
            view.mSpinnerGender = itemView.FindViewById<Spinner>(Resource.Id.spinner_child_gender);
            view.mTxtErrGender = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_gender);
            view.mBirthDateTitle = itemView.FindViewById<TextView>(Resource.Id.txt_child_birth_date_title);
            view.mBirthDateDay = itemView.FindViewById<Spinner>(Resource.Id.spinner_child_birth_date_day);
            view.mBirthDateMonth = itemView.FindViewById<Spinner>(Resource.Id.spinner_child_birth_date_month);
            view.mBirthDateYear = itemView.FindViewById<Spinner>(Resource.Id.spinner_child_birth_date_year);
            view.mBirthDateParent = itemView.FindViewById<LinearLayout>(Resource.Id.child_birth_date_Layout);
            view.mTxtErrBirthDate = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_date_birth);
            view.mTxtErrBirthDate2 = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_date_birth2);
            view.mSpinnerBirthCountry = itemView.FindViewById<Spinner>(Resource.Id.spinner_child_birth_country);
            view.mTxtErrBirthCountry = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_birth_country);
            view.mBirthCity = itemView.FindViewById<EditText>(Resource.Id.txt_child_birth_city);
            view.mTxtErrBirthCity = itemView.FindViewById<TextView>(Resource.Id.txt_err_child_birth_city);
            view.mContainerImg = itemView.FindViewById<RelativeLayout>(Resource.Id.applicant_picture_container_layout);
            view.mprogressBarApplicantPhoto = itemView.FindViewById<ProgressBar>(Resource.Id.progressBar_spouse_photo);
            // Full width, content height and a 30 dp gap under each child card, converted to
            // pixels for the screen density.
            LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            parms.SetMargins(0, 0, 0, 30.ConvertDpToPixels(view.mMainView));
            view.mMainView.LayoutParameters = parms;
            #endregion
            // Attached once per holder here rather than on each bind, so recycling a holder does
            // not stack alert handlers. The cast assumes the fragment is hosted by MainActivity.
            view.mAskmiddlename.Click += delegate
            {
                ((MainActivity)mFragment.Activity).ShowAlert(mFragment.GetString(Resource.String.middleName_alert_title),
                   mFragment.GetString(Resource.String.middleName_alert_msg));
            };
            return view;
        }
        /// <summary>
        /// Each bind first resets every control to blank, then rebuilds the photo state and fills
        /// the form from the record when the child has been saved. The position is stored in
        /// several view tags so the shared click handlers can find their row.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyView view = holder as MyView;
            // These tags carry the row index; handlers read them back, and UpdateViewModelOnDelete
            // lowers them by one when an earlier row is removed.
            view.mMainView.Tag = position;
            view.mChildDelete.Tag = position;
            if (!mDisableMode)
            {
                // Removing before adding leaves exactly one subscription when a recycled holder is
                // bound again.
                view.mChildDelete.Click -= ShowDeleteDialog;
                view.mChildDelete.Click += ShowDeleteDialog;
            }
            else
            {
                view.mChildDelete.Visibility = ViewStates.Gone;
            }
            // The label is one-based: position 0 is formatted with 1, position 2 with 3.
            view.mChildX.Text = string.Format(mFragment.Activity.GetString(Resource.String.child_x), position + 1);
            view.mChildSlideStart.Tag = position;
            view.mChildSlideStart.Click -= MChildSlideStart_Click;
            view.mChildSlideStart.Click += MChildSlideStart_Click;
            // A recycled holder that was collapsed is shown expanded again, so every bind starts
            // with the form open.
            if (!view.IsOpen)
            {
                view.mChildForm.Visibility = ViewStates.Visible;
                view.IsOpen = true;
            }

            #region Child information
            var info = mChildDataList[position];
            InitEditText(view.mFirstName, view.mTxtErrFirstName, true, mDisableMode);
            InitEditText(view.mLastName, view.mTxtErrLastName, true, mDisableMode);
            InitEditText(view.mMiddleName, view.mTxtErrMiddleName, false, mDisableMode);
            InitSpinner(view.mSpinnerGender, view.mTxtErrGender, Resource.Array.genders, mFragment, mDisableMode);
            // Each birth-date spinner is given the other two as its group, for example day is
            // grouped with month and year, so the adapter can treat the three as one date field.
            var birthDateMonthYear = new List<Spinner>();
            birthDateMonthYear.Add(view.mBirthDateMonth);
            birthDateMonthYear.Add(view.mBirthDateYear);
            var birthDateDayMonth = new List<Spinner>();
            birthDateDayMonth.Add(view.mBirthDateDay);
            birthDateDayMonth.Add(view.mBirthDateYear);
            var birthDateDayYear = new List<Spinner>();
            birthDateDayYear.Add(view.mBirthDateDay);
            birthDateDayYear.Add(view.mBirthDateMonth);
            InitSpinnerGroup(view.mBirthDateDay, view.mTxtErrBirthDate, Resource.Array.days, birthDateMonthYear, mFragment, mDisableMode);
            InitSpinnerGroup(view.mBirthDateMonth, view.mTxtErrBirthDate, Resource.Array.months, birthDateDayMonth, mFragment, mDisableMode);
            // The year spinner gets a generated list of recent years rather than a resource array.
            InitSpinnerGroupYear(view.mBirthDateYear, view.mTxtErrBirthDate, Resource.String.Year, birthDateDayYear);
            InitSpinner(view.mSpinnerBirthCountry, view.mTxtErrBirthCountry, Resource.Array.countries, mFragment, mDisableMode);
            InitEditText(view.mBirthCity, view.mTxtErrBirthCity, true, mDisableMode);
            // The placeholder is set first so a recycled row never shows the previous child's
            // photo while this one is decoded.
            view.mImageView.SetImageResource(Resource.Drawable.photo_add);
            // A fresh MyImage is built on every bind, wrapping this row's photo container, status
            // labels, progress bar and image view.
            MyImage img = new MyImage(mFragment,
                view.mContainerImg,
                view.mInReviewContainer,
                view.mPhotoErrContainer,
                view.mPhotoErrTxt,
                view.mInReviewTxt,
                view.mprogressBarApplicantPhoto,
                view.mImageView);
            FormValidation.HideImageValidation(img);
            // The record keeps the photo as a base64 string; setting ImageBase64 makes the bytes
            // available through ImageBytes for decoding.
            if (!String.IsNullOrEmpty(info.Image))
            {
                img.ImageBase64 = info.Image;
                // The decode target is 120 by 117 dp converted to pixels; the record's Thumbnail
                // flag picks which decoder is used.
                int yFragment = 117.ConvertDpToPixels(img.ImageView);
                int xFragment = 120.ConvertDpToPixels(img.ImageView);
                if (!info.Thumbnail)
                {
                    img.ImageView.SetImageBitmap(img.DecodeBitmapFromByteArray(
                        img.ImageBytes,
                        xFragment,
                        yFragment));
                }
                else
                {
                    img.ImageView.SetImageBitmap(img.DecodeBitmapFromByteArrayForThumbnail(
                        img.ImageBytes,
                        xFragment,
                        yFragment));
                }
                
                // The stored status decides whether the valid or the error overlay is shown, with
                // the message MyImage derives from that status.
                img.PictureStatus = info.ImageStatus;
                if (img.IsValidPhoto)
                {
                    FormValidation.ShowImageValid(img, img.ImageStatusMsg);
                }
                else
                {
                    FormValidation.ShowImageError(img, img.ImageStatusMsg);
                }
                img.DisposeSideResources();
            }
            else
            {
                // A record without an image is marked Missing, so IsValidPhoto is later false and
                // validation flags the photo.
                img.PictureStatus = PictureStatus.Missing;
                FormValidation.ShowImageMissing(img, img.ImageStatusMsg);
            }
            // The tap handler is only attached when MyImage reports the photo can be uploaded;
            // remove-then-add again keeps a single subscription.
            if (img.CanUpload)
            {
                view.mImageView.Click -= MImageView_Click;
                view.mImageView.Click += MImageView_Click;
            }
            img.ImageView = view.mImageView;
            view.mImageView.Tag = position;
            // Rebinding an existing index replaces its entries; a new index is inserted.
            // List.Insert needs position to be no larger than Count, so this relies on rows being
            // bound from 0 upward without skipping one.
            if (position < mImages.Count)
            {
                mImages[position] = img;
                mChildrenViews[position] = view;
            }
            else
            {
                mImages.Insert(position, img);
                mChildrenViews.Insert(position, view);
            }
            // Every bound record is stamped with the logged-in user's UniqueNum as a string.
            info.Unique = mLoginModel.UniqueNum.ToString();
            // Only records already saved on the server (positive ChildID) are copied into the
            // form; new children keep the blank fields set by the reset above, and empty strings
            // also leave a field blank.
            if (info.ChildID > 0)
            {
                if (!String.IsNullOrEmpty(info.FirstName))
                {
                    view.mFirstName.Text = info.FirstName;
                }
                if (!String.IsNullOrEmpty(info.LastName))
                {
                    view.mLastName.Text = info.LastName;
                }
                if (!String.IsNullOrEmpty(info.MiddleName))
                {
                    view.mMiddleName.Text = info.MiddleName;
                }
                int spinnerPosition;
                ArrayAdapterForSpinner spinnerAdapter;
                int index;
                // Gender positions: 0 is the unselected prompt, 1 when Male is true and 2 when it
                // is false. For example, Male = false selects position 2 and a null Male selects
                // 0.
                spinnerPosition = info.Male.HasValue ? (info.Male.Value ? 1 : 2) : 0;
                view.mSpinnerGender.SetSelection(spinnerPosition);
                #region 
                // Each date spinner is matched by item Value, not by position. A missing birth
                // date looks for Value "0", which in the year list is the "YYYY" prompt.
                spinnerAdapter = view.mBirthDateDay.Adapter as ArrayAdapterForSpinner;
                index = spinnerAdapter.Items.FindIndex(i => i.Value == (info.BirthDate.HasValue ? info.BirthDate.Value.Day : 0).ToString());
                view.mBirthDateDay.SetSelection(index);
                spinnerAdapter = (view.mBirthDateMonth.Adapter as ArrayAdapterForSpinner);
                index = spinnerAdapter.Items.FindIndex(i => i.Value == (info.BirthDate.HasValue ? info.BirthDate.Value.Month : 0).ToString());
                view.mBirthDateMonth.SetSelection(index);
                spinnerAdapter = (view.mBirthDateYear.Adapter as ArrayAdapterForSpinner);
                index = spinnerAdapter.Items.FindIndex(i => i.Value == (info.BirthDate.HasValue ? info.BirthDate.Value.Year : 0).ToString());
                view.mBirthDateYear.SetSelection(index);
                spinnerAdapter = view.mSpinnerBirthCountry.Adapter as ArrayAdapterForSpinner;
                // The country spinner is matched by the record's BirthCountryID written as a
                // string.
                index = spinnerAdapter.Items.FindIndex(i => i.Value == info.BirthCountryID.ToString());
                view.mSpinnerBirthCountry.SetSelection(index);
                #endregion
                if (!String.IsNullOrEmpty(info.BirthCity))
                {
                    view.mBirthCity.Text = info.BirthCity;
                }
            }
            #endregion
        }
        /// <summary>
        /// Only rows already recorded in mChildrenViews are affected; rows not yet bound keep the
        /// state they get when bound.
        /// </summary>
        public void EnableSpinners()
        {
            for (int i = 0; i < mChildrenViews.Count; i++)
            {
                mChildrenViews[i].mSpinnerGender.Enabled = true;
                mChildrenViews[i].mBirthDateDay.Enabled = true;
                mChildrenViews[i].mBirthDateMonth.Enabled = true;
                mChildrenViews[i].mBirthDateYear.Enabled = true;
                mChildrenViews[i].mSpinnerBirthCountry.Enabled = true;
            }
        }
        public void DisableSpinners()
        {
            for (int i = 0; i < mChildrenViews.Count; i++)
            {
                mChildrenViews[i].mSpinnerGender.Enabled = false;
                mChildrenViews[i].mBirthDateDay.Enabled = false;
                mChildrenViews[i].mBirthDateMonth.Enabled = false;
                mChildrenViews[i].mBirthDateYear.Enabled = false;
                mChildrenViews[i].mSpinnerBirthCountry.Enabled = false;
            }
        }
        /// <summary>
        /// Collapsing hides the form and rotates the arrow to -90 degrees over 500 ms, pivoting at
        /// 40% across and 60% down the icon. FillAfter keeps it rotated. Expanding clears the
        /// animation, so the arrow returns to its unrotated pose at once.
        /// </summary>
        private void MChildSlideStart_Click(object sender, EventArgs e)
        {
            // The tag is set on bind and shifted on delete, so it is the row's current index into
            // mChildrenViews.
            int viewPosition = (int)((ImageView)sender).Tag;
            var view = mChildrenViews[viewPosition];
            if (view.IsOpen)
            {
                view.mChildForm.Visibility = ViewStates.Gone;
                RotateAnimation rotate = new RotateAnimation(0f, -90f, Dimension.RelativeToSelf, 0.4f,
                        Dimension.RelativeToSelf, 0.6f);
                rotate.Duration = 500;
                rotate.FillAfter = true;
                rotate.Interpolator = new LinearInterpolator();
                view.mChildSlideStart.ClearAnimation();
                view.mChildSlideStart.StartAnimation(rotate);
            }
            else
            {
                view.mChildSlideStart.ClearAnimation();
                view.mChildForm.Visibility = ViewStates.Visible;
            }
            view.IsOpen = !view.IsOpen;
        }
        /// <summary>
        /// Remembers which row's photo was picked, so ShowDeleteDialog can refuse deletes while
        /// that upload is busy, then tells the owner which row to upload for.
        /// </summary>
        private void MImageView_Click(object sender, EventArgs e)
        {
            int? pos = (int)((View)sender).Tag;
            if (!pos.HasValue)
            {
                return;
            }
            mActiveImageIndex = pos.Value;
            mUploadPhotoSelected(this, pos.Value);
        }
        /// <summary>
        /// Runs after the user confirms. It awaits the server result, and on success renumbers the
        /// later rows and removes the row from all three lists. It then raises either the
        /// no-more-children or the status-changed event, logging any exception.
        /// </summary>
        private async void MChildDelete_Click1(int positionView)
        {
            try
            {
                
                // Marking this index as the delete in flight makes ShowDeleteDialog reject further
                // taps until the finally blocks reset it to -1.
                mPendingDelete = -1;
                mActiveDelete = positionView;
                ResultChildUpdate resultChildUpdate = await DeleteChildInformation(mChildDataList[positionView]);
                if (resultChildUpdate != null && resultChildUpdate.UpdateSuccess)
                {
                    try
                    {
                        // Read before anything is removed, since it decides how the departing row
                        // is handled once the lists shrink.
                        var multiple = mChildrenViews.Count > 1;
                        // Renumbers the rows after this one and drops its image and record; the
                        // holder itself is removed just below, so all three lists end one shorter.
                        UpdateViewModelOnDelete(positionView);
                        // With other rows present, focus moves to another row before removal; when
                        // this was the only row, its view is hidden instead and NotifyItemRemoved
                        // is not called.
                        if (multiple)
                        {
                            ClearFocus(positionView);
                        }
                        else
                        {
                            mChildrenViews[0].mMainView.Visibility = ViewStates.Gone;
                        }
                        mChildrenViews.RemoveAt(positionView);
                        if (multiple)
                        {
                            NotifyItemRemoved(positionView);
                        }
                        // An empty list hands the result to the owner through mNoMoreChildren;
                        // otherwise only a changed status is reported.
                        if (mChildrenViews.Count == 0)
                        {
                            mNoMoreChildren(this, resultChildUpdate);
                        }
                        else
                        {
                            if (resultChildUpdate.Status != LoginModel.Status)
                            {
                                mStatusChanged(this, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogEntryNet log = new LogEntryNet()
                        {
                            ProcessName = "Evnonor app",
                            Title = "Child MChildDelete_Click1",
                            Message = ex.Message,
                            ExtendedProperties = new System.Collections.Generic.Dictionary<string, object>
                            {
                                { "Ex", ex.Message },
                                { "StackTrace",  ex.StackTrace},
                            }
                        };
                        Proxy.LogError(log);
                    }
                    finally
                    {
                        mActiveDelete = -1;
                    }
                }
                else
                {
                    // A null result, for example a saved child with no AuthKey, or a failed update
                    // leaves every list untouched and shows this toast.
                    Android.Widget.Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.toast_no_internet), Android.Widget.ToastLength.Long).Show();
                }                
            }
            catch (Exception ex)
            {
                // The outer handler logs under a title ending in " 2", so its entries can be told
                // apart from the inner handler's.
                LogEntryNet log = new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Child MChildDelete_Click1 2",
                    Message = ex.Message,
                    ExtendedProperties = new System.Collections.Generic.Dictionary<string, object>
                            {
                                { "Ex", ex.Message },
                                { "StackTrace",  ex.StackTrace},
                            }
                };
                Proxy.LogError(log);
            }
            finally
            {
                mActiveDelete = -1;
            }
        }        
        /// <summary>
        /// Checks run in order: a delete already running shows a wait toast; a position outside
        /// mImages or mChildDataList is ignored; a busy photo on this row or on the last-tapped row
        /// shows a toast. Only then does it hide the keyboard, remember the row and show the
        /// confirmation dialog.
        /// </summary>
        private void ShowDeleteDialog(object sender, EventArgs e)
        {
            try
            {
                int positionView = (int)((ImageView)sender).Tag;
                if (mActiveDelete > -1)
                {
                    Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.wait_previous_delete), ToastLength.Long).Show();
                    return;
                }
                else if (mImages.Count <= positionView || mChildDataList.Count <= positionView)
                {
                    return;
                }
                else if (mImages[positionView].Busy)
                {
                    Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.toast_no_internet), ToastLength.Long).Show();
                    return;
                }
                else if (mActiveImageIndex >= 0 && mActiveImageIndex < mImages.Count && mImages[mActiveImageIndex].Busy)
                {
                    Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.toast_no_internet), ToastLength.Long).Show();
                    return;
                }
                mFragment.Activity.Closekeyboard();
                // Storing the pending row and showing the dialog happen together under the lock.
                lock (thisLock)
                {
                    mPendingDelete = positionView;
                    Android.App.FragmentTransaction fragmentTransaction = mFragment.Activity.FragmentManager.BeginTransaction();
                    Dialog_YesNo alert = new Dialog_YesNo();
                    // A new dialog is created each time, so the removal finds nothing and the
                    // handler ends up attached once.
                    alert.OnYesClick -= Alert_OnYesClick;
                    alert.OnYesClick += Alert_OnYesClick;
                    alert.Show(fragmentTransaction, "Alert");
                }
            }
            catch (Exception ex)
            {
                LogEntryNet log = new LogEntryNet()
                {
                    ProcessName = "Evnonor app",
                    Title = "Child ShowDeleteDialog",
                    Message = ex.Message,
                    ExtendedProperties = new System.Collections.Generic.Dictionary<string, object>
                            {
                                { "Ex", ex.Message },
                                { "StackTrace",  ex.StackTrace},
                            }
                };
                Proxy.LogError(log);
            }
        }
        /// <summary>
        /// Deletes the row saved in mPendingDelete when the dialog was opened, not anything taken
        /// from the sender.
        /// </summary>
        private void Alert_OnYesClick(object sender, EventArgs e)
        {
            MChildDelete_Click1(mPendingDelete);
        }
        /// <summary>
        /// Hands focus to another row's first name before the row is removed: row 1 when row 0 is
        /// deleted, otherwise row 0. It then hides the keyboard and clears focus from each control
        /// of the departing row. The focus request is only made when more than one row exists.
        /// </summary>
        private void ClearFocus(int positionView)
        {

            if (positionView == 0 && mChildrenViews.Count > 1)
            {
                mChildrenViews[1].mFirstName.RequestFocus();
            }
            else if (positionView > 0 && mChildrenViews.Count > 1)
            {
                mChildrenViews[0].mFirstName.RequestFocus();
            }
            mFragment.Activity.Closekeyboard();
            // Each control of the departing row is cleared so none of them keeps focus once the
            // row is taken out.
            mChildrenViews[positionView].mImageView.ClearFocus();
            mChildrenViews[positionView].mMainView.ClearFocus();
            mChildrenViews[positionView].mChildDelete.ClearFocus();
            mChildrenViews[positionView].mLastName.ClearFocus();
            mChildrenViews[positionView].mFirstName.ClearFocus();
            mChildrenViews[positionView].mLastName.ClearFocus();
            mChildrenViews[positionView].mMiddleName.ClearFocus();
            mChildrenViews[positionView].mImageView.ClearFocus();
            mChildrenViews[positionView].mBirthCity.ClearFocus();
            mChildrenViews[positionView].mSpinnerGender.ClearFocus();
            mChildrenViews[positionView].mMainView.ClearFocus();
            mChildrenViews[positionView].mChildDelete.ClearFocus();
            mChildrenViews[positionView].mChildX.ClearFocus();
            mChildrenViews[positionView].mChildName.ClearFocus();
            mChildrenViews[positionView].mChildSlideStart.ClearFocus();
            mChildrenViews[positionView].mChildForm.ClearFocus();
            mChildrenViews[positionView].mInReviewContainer.ClearFocus();
            mChildrenViews[positionView].mInReviewTxt.ClearFocus();
            mChildrenViews[positionView].mPhotoErrContainer.ClearFocus();
            mChildrenViews[positionView].mPhotoErrTxt.ClearFocus();
            mChildrenViews[positionView].mImageView.ClearFocus();
            mChildrenViews[positionView].mFirstName.ClearFocus();
            mChildrenViews[positionView].mTxtErrFirstName.ClearFocus();
            mChildrenViews[positionView].mLastName.ClearFocus();
            mChildrenViews[positionView].mTxtErrLastName.ClearFocus();
            mChildrenViews[positionView].mAskmiddlename.ClearFocus();
            mChildrenViews[positionView].mMiddleName.ClearFocus();
            mChildrenViews[positionView].mTxtErrMiddleName.ClearFocus();
            mChildrenViews[positionView].mSpinnerGender.ClearFocus();
            mChildrenViews[positionView].mTxtErrGender.ClearFocus();
            mChildrenViews[positionView].mBirthDateTitle.ClearFocus();
            mChildrenViews[positionView].mBirthDateDay.ClearFocus();
            mChildrenViews[positionView].mBirthDateMonth.ClearFocus();
            mChildrenViews[positionView].mBirthDateYear.ClearFocus();
            mChildrenViews[positionView].mTxtErrBirthDate.ClearFocus();
            mChildrenViews[positionView].mTxtErrBirthDate2.ClearFocus();
            mChildrenViews[positionView].mSpinnerBirthCountry.ClearFocus();
            mChildrenViews[positionView].mTxtErrBirthCountry.ClearFocus();
            mChildrenViews[positionView].mBirthCity.ClearFocus();
            mChildrenViews[positionView].mTxtErrBirthCity.ClearFocus();
            mChildrenViews[positionView].mContainerImg.ClearFocus();
            mChildrenViews[positionView].mprogressBarApplicantPhoto.ClearFocus();
        }
        /// <summary>
        /// On the first bind it builds the year items itself; on later binds it only resets the
        /// selection to the prompt. Either way the error is hidden, and the spinner is disabled or
        /// wired for focus.
        /// </summary>
        private void InitSpinnerGroupYear(Spinner spinner, TextView errMsg, int promptId, List<Spinner> list)
        {
            if (spinner.Adapter == null)
            {
                List<SpinnerItem> itemList = new List<SpinnerItem>();
                // The prompt item has Value "0", which OnBindViewHolder uses to select it for a
                // child with no birth date.
                itemList.Add(new SpinnerItem() { Value = "0", Text = "YYYY" });
                var maxYear = DateTime.Now.Year;
                // Counts down from the current year for 22 entries: if the current year is Y,
                // items run from Y to Y − 21, giving 23 items with the prompt.
                for (int i = maxYear; i > maxYear - 22; i--)
                {
                    itemList.Add(new SpinnerItem() { Value = i.ToString(), Text = i.ToString() });
                }
                errMsg.Typeface = FontsAccess.MainFont;
                ArrayAdapterForSpinner spinnerAdapter = new ArrayAdapterForSpinner(itemList, mFragment.Activity, spinner, errMsg, list, mDisableMode);
                spinner.Adapter = spinnerAdapter;
            }
            else
            {
                var spinnerAdapter = spinner.Adapter as ArrayAdapterForSpinner;
                // The reset to the prompt at position 0 is made with ValidationMode false, and it
                // is set back to true for the user's own later selections.
                spinnerAdapter.ValidationMode = false;
                spinner.SetSelection(0);
                spinnerAdapter.ValidationMode = true;
            }
            // Hides any error label left over from the child previously shown in this holder.
            FormValidation.HideRequiredSpinnerError(errMsg, spinner);
            if (mDisableMode)
            {
                spinner.DisableSpinner();
            }
            else
            {
                InitSpinnerFocus(spinner);
            }
        }
        /// <summary>
        /// Gives three outcomes. A saved child with an AuthKey goes to the server, with a toast on
        /// failure. An unsaved child (ChildID 0) succeeds locally with the current status. Anything
        /// else returns null: a null record, a negative ID, or no AuthKey.
        /// </summary>
        private async Task<ResultChildUpdate> DeleteChildInformation(ChildInformation childInformation)
        {
            if (childInformation != null && childInformation.ChildID > 0 && !String.IsNullOrEmpty(mLoginModel.AuthKey))
            {
                var resultChildUpdate = await Proxy.DeleteChildInformation(childInformation);
                if (!resultChildUpdate.UpdateSuccess)
                {
                    Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.add_child_delete_child_error), ToastLength.Long).Show();
                }
                else
                {
                    // The shared child count is decremented and the login model saved only after
                    // the server reports success.
                    LoginModelAccess.Instance.InstanceLoginData.NumOfChildren--;
                    LoginModelAccess.SaveLoginModel();
                }
                return resultChildUpdate;
            }
            if (childInformation != null && childInformation.ChildID == 0)
            {
                return new ResultChildUpdate { UpdateSuccess = true, Status = LoginModel.Status };
            }
            return null;
        }
        /// <summary>
        /// Renumbers every row after the deleted one and removes the deleted image and record. For
        /// example, deleting index 1 of 4 gives rows 2 and 3 the tags 1 and 2 and the labels
        /// formatted with 2 and 3. The caller removes the holder itself.
        /// </summary>
        private void UpdateViewModelOnDelete(int deletedChildIndex)
        {

            for (int i = deletedChildIndex + 1; i < mChildrenViews.Count; i++)
            {
                var view = mChildrenViews[i];
                view.mChildDelete.Tag = i - 1;
                view.mImageView.Tag = i - 1;
                view.mMainView.Tag = i - 1;
                view.mChildSlideStart.Tag = i - 1;
                var childLabel = view.mChildX;
                childLabel.Text = string.Format(mFragment.Activity.GetString(Resource.String.child_x), i);
            }
            mImages.RemoveAt(deletedChildIndex);
            mChildDataList.RemoveAt(deletedChildIndex);
        }
        public override int ItemCount
        {
            get
            {
                return mChildDataList.Count;
            }
        }
        /// <summary>
        /// Returns true at once when no rows are stored. Otherwise it checks each row's photo,
        /// names, gender, birth date (parts, validity and age under 21), country and city, writing
        /// each valid value into its record. The first failing control across all rows decides the
        /// scroll target, and false is returned when anything failed.
        /// </summary>
        public bool ValidateChildrenInformation(ScrollView scrollViewChildren)
        {
            // errorView is the first failing control found and posChildError its row; viewPos is
            // the scroll offset. scrollToErrorView is set only when that first error is a photo,
            // and flagOpen when a collapsed row had to be reopened.
            View errorView = null;
            int viewPos = 0;
            bool scrollToErrorView = false;
            int posChildError = 0;
            bool flagOpen = false;
            if (mChildrenViews.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < mChildrenViews.Count; i++)
            {
                bool childValid = true;
                var view = mChildrenViews[i];
                // mImages is indexed the same way as mChildrenViews, so image i belongs to row i.
                MyImage img = mImages[i];
                if (!img.IsValidPhoto)
                {
                    childValid = false;
                    FormValidation.ShowImageError(img, img.ImageStatusMsg);
                    if (errorView == null)
                    {
                        errorView = view.mImageView;
                        scrollToErrorView = true;
                        posChildError = i;
                    }
                }
                // A minimum length of 1 makes the field required; valid text is copied into the
                // record.
                if (FormValidation.ValidateRequiredEditText(view.mFirstName, 1, null, view.mTxtErrFirstName))
                {
                    mChildDataList[i].FirstName = view.mFirstName.Text;
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mFirstName;
                        posChildError = i;
                        // GetPosition adds the control's offset, taken from row 0, to the failing
                        // row's Y. For example, an offset of 200 px in a row starting at 1500 px
                        // gives a viewPos of 1700.
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mFirstName);
                    }
                }
                if (FormValidation.ValidateRequiredEditText(view.mLastName, 1, null, view.mTxtErrLastName))
                {
                    mChildDataList[i].LastName = view.mLastName.Text;
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mLastName;
                        posChildError = i;
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mLastName);
                    }
                }
                // The middle name is optional and copied without any check, so an empty field
                // stores its empty text.
                mChildDataList[i].MiddleName = view.mMiddleName.Text;
                var spinnerAdapter = view.mSpinnerGender.Adapter as ArrayAdapterForSpinner;
                if (FormValidation.
                    ValidateRequiredSpinner(spinnerAdapter.PositionSelected, view.mTxtErrGender, view.mSpinnerGender))
                {
                    SpinnerItem item = spinnerAdapter.Items[spinnerAdapter.PositionSelected];
                    // The gender item's Value decides the flag: "1" stores Male = true, any other
                    // value false.
                    bool male = int.Parse(item.Value) == 1;
                    mChildDataList[i].Male = male;
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mSpinnerGender;
                        posChildError = i;
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mSpinnerGender);
                    }
                }
                #region Date Birth 
                spinnerAdapter = view.mBirthDateDay.Adapter as ArrayAdapterForSpinner;
                // Each part stays 0 when its spinner has no valid selection.
                int day = 0, year = 0, month = 0;
                if (FormValidation.
                    ValidateRequiredSpinner(spinnerAdapter.PositionSelected, view.mTxtErrBirthDate, view.mBirthDateDay, spinnerAdapter.SpinnerGroup))
                {
                    day = int.Parse(spinnerAdapter.Items[spinnerAdapter.PositionSelected].Value);
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mBirthDateParent;
                        posChildError = i;
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mBirthDateParent);
                    }
                }
                spinnerAdapter = view.mBirthDateMonth.Adapter as ArrayAdapterForSpinner;
                if (FormValidation.ValidateRequiredSpinner(spinnerAdapter.PositionSelected, view.mTxtErrBirthDate, view.mBirthDateMonth, spinnerAdapter.SpinnerGroup))
                {
                    month = int.Parse(spinnerAdapter.Items[spinnerAdapter.PositionSelected].Value);
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mBirthDateParent;
                        posChildError = i;
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mBirthDateParent);
                    }
                }
                spinnerAdapter = view.mBirthDateYear.Adapter as ArrayAdapterForSpinner;
                if (FormValidation.ValidateRequiredSpinner(spinnerAdapter.PositionSelected, view.mTxtErrBirthDate, view.mBirthDateYear, spinnerAdapter.SpinnerGroup))
                {
                    year = int.Parse(spinnerAdapter.Items[spinnerAdapter.PositionSelected].Value);
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mBirthDateParent;
                        posChildError = i;
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mBirthDateParent);
                    }
                }
                // errorView spans all rows, so once any earlier field or any earlier row has
                // failed, the birth date of this and later rows is not assembled or range-checked.
                if (errorView == null)
                {
                    // The date is built from the three parts; the HasValue check below shows
                    // GetBirthDate can return null.
                    mChildDataList[i].BirthDate = mFragment.GetBirthDate(day, month, year);
                    if (!FormValidation.ValidateDate(mChildDataList[i].BirthDate, view.mTxtErrBirthDate, view.mBirthDateDay))
                    {
                        childValid = false;
                        if (errorView == null)
                        {
                            errorView = view.mBirthDateParent;
                            posChildError = i;
                            viewPos = GetPosition(posChildError, mChildrenViews[0].mBirthDateParent);
                        }
                    }
                    // The separate day, month and year are only stored once a date could be built;
                    // the under-21 check reports on the second error label.
                    if (mChildDataList[i].BirthDate.HasValue)
                    {
                        mChildDataList[i].BirthDateDay = day;
                        mChildDataList[i].BirthDateMonth = month;
                        mChildDataList[i].BirthDateYear = year;
                        if (!FormValidation.ValidateAgeUnder21(mChildDataList[i].BirthDate.Value, view.mTxtErrBirthDate2, view.mBirthDateYear))
                        {
                            childValid = false;
                            if (errorView == null)
                            {
                                errorView = view.mBirthDateParent;
                                posChildError = i;
                                viewPos = GetPosition(posChildError, mChildrenViews[0].mBirthDateParent);
                            }
                        }
                    }
                }
                #endregion
                spinnerAdapter = view.mSpinnerBirthCountry.Adapter as ArrayAdapterForSpinner;
                if (FormValidation.ValidateRequiredSpinner(spinnerAdapter.PositionSelected, view.mTxtErrBirthCountry, view.mSpinnerBirthCountry))
                {
                    SpinnerItem item = spinnerAdapter.Items[spinnerAdapter.PositionSelected];
                    mChildDataList[i].BirthCountryID = Int32.Parse(item.Value);
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mSpinnerBirthCountry;
                        posChildError = i;
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mSpinnerBirthCountry);
                    }
                }
                if (FormValidation.ValidateRequiredEditText(view.mBirthCity, 1, null, view.mTxtErrBirthCity))
                {
                    mChildDataList[i].BirthCity = view.mBirthCity.Text;
                }
                else
                {
                    childValid = false;
                    if (errorView == null)
                    {
                        errorView = view.mBirthCity;
                        posChildError = i;
                        viewPos = GetPosition(posChildError, mChildrenViews[0].mBirthCity);
                    }
                }
                // Reopening collapsed rows that failed makes their error labels visible; the arrow
                // animation is cleared to match the open form.
                if (!childValid)
                {
                    if (!view.IsOpen)
                    {
                        flagOpen = true;
                        view.mChildForm.Visibility = ViewStates.Visible;
                        view.IsOpen = true;
                        view.mChildSlideStart.ClearAnimation();
                    }
                }
            }
            // For a photo error the target is the row's own Y, replacing any offset from
            // GetPosition.
            if (errorView == null)
            {
                return true;
            }
            else if(scrollToErrorView)
            {
                // The failing row's Y inside the RecyclerView becomes the scroll target.
                var relativeHeight = mRecyclerView.GetChildAt(posChildError).GetY();
                viewPos = (int)relativeHeight;
            }
            // When a row had to be reopened, the offset is left in PendingScroll for the caller to
            // apply later. Otherwise the scroll runs now and PendingScroll goes back to -1.
            PendingScroll = viewPos;
            if (!flagOpen)
            {
                scrollViewChildren.SmoothScrollTo(0, PendingScroll);
                PendingScroll = -1;
            }
            return false;
        }
        /// <summary>
        /// For required fields the error label is kept in the field's Tag so the shared TextChanged
        /// handler can find it. The text is cleared with that handler detached, so blanking does
        /// not raise an error. Optional fields are only cleared, and in disable mode the field is
        /// disabled with its text left as it was.
        /// </summary>
        private static void InitEditText(EditText editTxt, TextView errMsg, bool isRequired, bool disableMode)
        {
            editTxt.Typeface = FontsAccess.MainFont;
            FormValidation.HideRequiredEditText(editTxt, errMsg);
            if (!disableMode)
            {
                if (isRequired)
                {
                    editTxt.Tag = errMsg;
                    // The handler is detached while the text is blanked, so a freshly bound empty
                    // field shows no required error, and reattached once afterwards.
                    editTxt.TextChanged -= EditTxt_TextChanged;
                    editTxt.Text = "";
                    editTxt.TextChanged += EditTxt_TextChanged;
                }
                else if (!isRequired)
                {
                    editTxt.Text = "";
                }
            }
            else
            {
                editTxt.DisableEditText();
            }
            errMsg.Typeface = FontsAccess.MainFont;
        }
        /// <summary>
        /// Rechecks the field on each change against the error label InitEditText stored in its
        /// Tag, with a minimum length of 1.
        /// </summary>
        private static void EditTxt_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            EditText editText;
            editText = (EditText)sender;
            FormValidation.ValidateRequiredEditText(editText, 1, null, (TextView)editText.Tag);
        }
        /// <summary>
        /// On the first bind it builds the adapter from the string array resource through
        /// GetSpinnerItems; on later binds it resets the existing adapter to the prompt with
        /// ValidationMode off, as in InitSpinnerGroupYear.
        /// </summary>
        private void InitSpinner(Spinner spinner, TextView errMsg, int arrayId, Android.Support.V4.App.Fragment fr, bool disableMode)
        {
            if (spinner.Adapter == null)
            {
                string[] itemList = fr.Resources.GetStringArray(arrayId);
                List<SpinnerItem> itemsForSpinner = itemList.GetSpinnerItems();
                errMsg.Typeface = FontsAccess.MainFont;
                ArrayAdapterForSpinner spinnerAdapter = new ArrayAdapterForSpinner(itemsForSpinner, fr.Activity, spinner, errMsg, disableMode, true);
                spinner.Adapter = spinnerAdapter;
            }
            else
            {
                var spinnerAdapter = spinner.Adapter as ArrayAdapterForSpinner;
                spinnerAdapter.ValidationMode = false;
                spinner.SetSelection(0);
                spinnerAdapter.ValidationMode = true;
            }
            FormValidation.HideRequiredSpinnerError(errMsg, spinner);
            if (disableMode)
            {
                spinner.DisableSpinner();
            }
            else
            {
                InitSpinnerFocus(spinner);
            }
        }
        /// <summary>
        /// Same steps as InitSpinner, but the adapter is given the peer spinners of its date group.
        /// </summary>
        private void InitSpinnerGroup(Spinner spinner, TextView errMsg, int arrayId, List<Spinner> list, Android.Support.V4.App.Fragment fr, bool disableMode)
        {
            if (spinner.Adapter == null)
            {
                string[] itemList = fr.Resources.GetStringArray(arrayId);
                List<SpinnerItem> itemsForSpinner = itemList.GetSpinnerItems();
                errMsg.Typeface = FontsAccess.MainFont;
                ArrayAdapterForSpinner spinnerAdapter = new ArrayAdapterForSpinner(itemsForSpinner, fr.Activity, spinner, errMsg, list, disableMode);
                spinner.Adapter = spinnerAdapter;
            }
            else
            {
                var spinnerAdapter = spinner.Adapter as ArrayAdapterForSpinner;
                spinnerAdapter.ValidationMode = false;
                spinner.SetSelection(0);
                spinnerAdapter.ValidationMode = true;
            }
            FormValidation.HideRequiredSpinnerError(errMsg, spinner);
            if (disableMode)
            {
                spinner.DisableSpinner();
            }
            else
            {
                InitSpinnerFocus(spinner);
            }
        }
        /// <summary>
        /// Makes the spinner focusable in touch mode, so a tap gives it focus first. The touch
        /// handler only records that the focus came from a touch; the focus handler then opens the
        /// dropdown with PerformClick, resets the flag and hides the keyboard. The spinner must be
        /// enabled for this.
        /// </summary>
        private void InitSpinnerFocus(Spinner spinner)
        {
            spinner.Focusable = true;
            spinner.FocusableInTouchMode = true;
            bool flagTouch = false;
            spinner.Touch += delegate (object s, View.TouchEventArgs e)
            {
                var handled = false;
                flagTouch = true;
                // Handled stays false so the spinner's own touch handling still runs.
                e.Handled = handled;
            };
            spinner.FocusChange += delegate (object s, View.FocusChangeEventArgs e)
            {
                if (flagTouch && spinner.HasFocus && spinner.Enabled)
                {
                    spinner.PerformClick();
                    flagTouch = false;
                    mFragment.Activity.Closekeyboard();
                }
            };
        }
        /// <summary>
        /// Opens the dropdown whenever the spinner gains focus, without the touch check used by
        /// InitSpinnerFocus.
        /// </summary>
        public static void DropDownFocusChanged(object sender, EventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            if (spinner.HasFocus)
            {
                spinner.PerformClick();
            }
        }
        /// <summary>
        /// Scroll offset waiting to be applied, or -1 when none; set by ValidateChildrenInformation
        /// when rows had to be reopened first.
        /// </summary>
        public int PendingScroll { get; set; }
        /// <summary>
        /// Returns the control's Y from GetYPosition for row 0. For later rows it adds the row's Y
        /// within the RecyclerView, since the control passed in always belongs to row 0.
        /// </summary>
        private int GetPosition(int position, View view)
        {
            int pos = view.GetYPosition();
            if (position > 0)
            {
                var relativeHeight = mRecyclerView.GetChildAt(position).GetY();
                pos = (int)relativeHeight + pos;
            }
            return pos;
        }
        /// <summary>
        /// Holds one row's controls as found in OnCreateViewHolder. IsOpen starts true, and the
        /// bind and the toggle keep it matching the form's visibility.
        /// </summary>
        public class MyView : RecyclerView.ViewHolder
        {
            public Android.Views.View mMainView { get; set; }
            public bool IsOpen { get; set; }
            #region Children
            public ImageView mChildDelete { get; set; }
            public TextView mChildX { get; set; }
            public TextView mChildName { get; set; }
            public ImageView mChildSlideStart { get; set; }
            public LinearLayout mChildForm { get; set; }

            //In review
            public LinearLayout mInReviewContainer { get; set; }
            public TextView mInReviewTxt { get; set; }
            //Photo Error
            public LinearLayout mPhotoErrContainer { get; set; }
            public TextView mPhotoErrTxt { get; set; }
            public ImageView mImageView { get; set; }
            public EditText mFirstName { get; set; }
            public TextView mTxtErrFirstName { get; set; }
            public EditText mLastName { get; set; }
            public TextView mTxtErrLastName { get; set; }
            public ImageView mAskmiddlename { get; set; }
            public EditText mMiddleName { get; set; }
            public TextView mTxtErrMiddleName { get; set; }
            public Spinner mSpinnerGender { get; set; }
            public TextView mTxtErrGender { get; set; }
            public TextView mBirthDateTitle { get; set; }
            public Spinner mBirthDateDay { get; set; }
            public LinearLayout mBirthDateParent { get; set; }
            public Spinner mBirthDateMonth { get; set; }
            public Spinner mBirthDateYear { get; set; }
            public TextView mTxtErrBirthDate { get; set; }
            public TextView mTxtErrBirthDate2 { get; set; }
            public Spinner mSpinnerBirthCountry { get; set; }
            public TextView mTxtErrBirthCountry { get; set; }
            public EditText mBirthCity { get; set; }
            public TextView mTxtErrBirthCity { get; set; }
            //Photo
            public Android.Widget.RelativeLayout mContainerImg { get; set; }
            public ProgressBar mprogressBarApplicantPhoto { get; set; }
            #endregion
            public MyView(View view) : base(view)
            {
                mMainView = view;
                IsOpen = true;
            }
            public Button mAddChildBtn{ get; set; }
        }
    }
}
