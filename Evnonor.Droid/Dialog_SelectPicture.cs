/*
 * Shows a picker dialog that offers camera or gallery as the photo source and reports the choice
 * through two events. The caller chooses whether to offer the camera, subscribes to
 * mCameraSelected or mGallerySelected, and then shows the dialog. Each button raises its event
 * with null arguments and closes the dialog. OnCreateView applies the app fonts to the title,
 * buttons and labels, and hides the camera button when it is not wanted.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Evnonor.Droid.Global;
using System;

namespace Evnonor.Droid
{
    class Dialog_SelectPicture : DialogFragment
    {
        TextView mTxtSelectPhotoTitle;
        Button mCameraButton, mGalleryButton;

        bool mShowCamera;

        public Dialog_SelectPicture()
        {
        }

        /// <summary>
        /// The flag goes into Arguments rather than a field so it survives the framework recreating
        /// the fragment with the parameterless constructor. OnCreateView reads it back into
        /// mShowCamera.
        /// </summary>
        public Dialog_SelectPicture(bool showCamera)
        {
            Arguments = new Bundle();
            Arguments.PutBoolean("showCamera", showCamera);
        }

        public event EventHandler mCameraSelected;
        public event EventHandler mGallerySelected;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mShowCamera = Arguments.GetBoolean("showCamera");
            var view = inflater.Inflate(DalreNia.Resource.Layout.Layout_SelectPhoto, container, false);

            mTxtSelectPhotoTitle = view.FindViewById<TextView>(DalreNia.Resource.Id.txtSelectPhotoTitle);
            mTxtSelectPhotoTitle.Typeface = FontsAccess.BoldFont;
            mCameraButton = view.FindViewById<Button>(DalreNia.Resource.Id.btnCamera);
            mCameraButton.Typeface = FontsAccess.MainFont;
            // Gone removes the camera button from the layout entirely, so the remaining views
            // close up around its space.
            if(!mShowCamera)
            {
                mCameraButton.Visibility = ViewStates.Gone;
            }
            mGalleryButton = view.FindViewById<Button>(DalreNia.Resource.Id.btnGallery);
            mGalleryButton.Typeface = FontsAccess.MainFont;
            mCameraButton.Click += MCameraButton_Click;
            mGalleryButton.Click += MGalleryButton_Click;

            TextView txtOr = view.FindViewById<TextView>(DalreNia.Resource.Id.txtOr);
            txtOr.Typeface = FontsAccess.MainFont;
            TextView txtPlease = view.FindViewById<TextView>(DalreNia.Resource.Id.txtPlease);
            txtPlease.Typeface = FontsAccess.MainFont;
            TextView txtAddPhoto = view.FindViewById<TextView>(DalreNia.Resource.Id.txtAddPhoto);
            txtAddPhoto.Typeface = FontsAccess.MainFont;

            return view;
        }

        private void MGalleryButton_Click(object sender, EventArgs e)
        {
            mGallerySelected?.Invoke(this, null);
            this.Dismiss();
        }
        /// <summary>
        /// Unlike the Gone used for the showCamera flag, Invisible keeps the button's space in the
        /// layout. It needs mCameraButton, so it only works after OnCreateView has run.
        /// </summary>
        public void hideCameraButton()
        {
            mCameraButton.Visibility = ViewStates.Invisible;
        }
        private void MCameraButton_Click(object sender, EventArgs e)
        {
            // With no subscriber, the null-conditional call skips the event and the tap only
            // closes the dialog.
            mCameraSelected?.Invoke(this, null);
            this.Dismiss();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
            Dialog.Window.Attributes.WindowAnimations = DalreNia.Resource.Style.DialogAnimation;


        }
    }
}
