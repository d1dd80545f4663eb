/*
 * Manages one photo slot on a form fragment. It holds the views that show the photo and its
 * status, opens a camera-or-gallery picker, decodes images into bitmaps scaled near a requested
 * size, and uploads the thumbnail. Both pickers start activities through mFragment with
 * CALL_RESULT or FILE_RESULT, so the fragment receives the photo. Without the camera permission
 * the instance parks itself in Global.Activeimage, and MainActivity reopens the picker once the
 * permission is granted. The server's answer comes back as a PictureStatus, which ImageStatusMsg
 * turns into text for FormValidation to show.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Provider;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using DalreNia.Enums;
using DalreNia.ModelEntities;
using Droid.Extensions;
using Fragment = Android.Support.V4.App.Fragment;

namespace Evnonor.Droid.Global
{
    /// <summary>
    /// The photo of the applicant, the spouse or one child, with the views that show it and its status
    /// </summary>
    public class MyImage
    {
        /// <summary>
        /// The request codes reuse the GalleryRequests values, 0 for the camera and 1 for the
        /// gallery. CALL_RESULT is also the camera permission request code.
        /// </summary>
        public static readonly int CALL_RESULT = (int)GalleryRequests.CameraImageCapture;
        public static readonly int FILE_RESULT = (int)GalleryRequests.SelectPictureFromGallery;

        static readonly string[] mSupportedMimes = { "image/jpeg", "image/jpg", "image/png" };

        Fragment mFragment;
        MainApplication Global => (MainApplication)Application.Context;

        public MyImage(Fragment fragment, RelativeLayout imageContainer, LinearLayout imageValidContainer, LinearLayout imageErrorContainer,
                       TextView photoErrTxt, TextView photoValidTxt, ProgressBar inProgress, ImageView imageView)
        {
            mFragment = fragment;
            ImageContainer = imageContainer;
            ImageValidContainer = imageValidContainer;
            ImageErrorContainer = imageErrorContainer;
            PhotoErrTxt = photoErrTxt;
            PhotoValidTxt = photoValidTxt;
            InProgress = inProgress;
            ImageView = imageView;
            // A new slot starts as Missing, so IsValidPhoto is false until a status arrives, and
            // uploading is allowed.
            PictureStatus = PictureStatus.Missing;
            CanUpload = true;
        }

        public RelativeLayout ImageContainer { get; private set; }
        public LinearLayout ImageValidContainer { get; private set; }
        public LinearLayout ImageErrorContainer { get; private set; }
        public TextView PhotoErrTxt { get; private set; }
        public TextView PhotoValidTxt { get; private set; }
        public ProgressBar InProgress { get; private set; }
        public ImageView ImageView { get; set; }

        public string Mime { get; set; }
        public Android.Net.Uri ContentUri { get; set; }
        public string FilePath { get; set; }
        public Bitmap Thumbnail { get; set; }
        public bool Busy { get; set; }
        public bool CanUpload { get; set; }
        public PictureStatus PictureStatus { get; set; }
        public byte[] ImageBytes { get; set; }

        /// <summary>
        /// Write-only: assigning Base64 text decodes it into ImageBytes, null clears them, and
        /// malformed text throws FormatException.
        /// </summary>
        public string ImageBase64
        {
            set { ImageBytes = value == null ? null : Convert.FromBase64String(value); }
        }

        /// <summary>
        /// Any status other than Missing and NotValid counts as valid, including NeedsPhotoshop,
        /// Approved and every status that gets the default in-review message.
        /// </summary>
        public bool IsValidPhoto
        {
            get { return PictureStatus != PictureStatus.Missing && PictureStatus != PictureStatus.NotValid; }
        }

        public string ImageStatusMsg
        {
            get
            {
                switch (PictureStatus)
                {
                    case PictureStatus.Missing: return Application.Context.GetString(Resource.String.photoStatusMissing);
                    case PictureStatus.NotValid: return Application.Context.GetString(Resource.String.photoStatusNotValid);
                    case PictureStatus.NeedsPhotoshop: return Application.Context.GetString(Resource.String.photoStatusNeedsPhotoshop);
                    case PictureStatus.Approved: return Application.Context.GetString(Resource.String.photoStatusApproved);
                    default: return Application.Context.GetString(Resource.String.photoStatusInReview);
                }
            }
        }

        public bool isSupported(string mime)
        {
            // the camera's own photo comes with no mime type
            return string.IsNullOrEmpty(mime) || Array.IndexOf(mSupportedMimes, mime.ToLower()) >= 0;
        }

        /// <summary>
        /// Prefers an existing file path and hands it to LoadAndResizeBitmap. Otherwise it opens
        /// the content URI twice: first only to read the image bounds, then to decode at the sample
        /// size those bounds give. The second open is needed because the first decode consumes the
        /// stream.
        /// </summary>
        public Bitmap DecodeBitmapFromStream(Android.Net.Uri uri, int reqWidth, int reqHeight, string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                return filePath.LoadAndResizeBitmap(reqWidth, reqHeight);
            }
            var resolver = Application.Context.ContentResolver;
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            using (var stream = resolver.OpenInputStream(uri))
            {
                BitmapFactory.DecodeStream(stream, null, options);
            }
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;
            using (var stream = resolver.OpenInputStream(uri))
            {
                return BitmapFactory.DecodeStream(stream, null, options);
            }
        }

        public Bitmap DecodeBitmapFromByteArray(byte[] data, int reqWidth, int reqHeight, string filePath = null)
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeByteArray(data, 0, data.Length, options);
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeByteArray(data, 0, data.Length, options);
        }

        /// <summary>
        /// The server already scaled the thumbnail down: decode it as it is
        /// </summary>
        public Bitmap DecodeBitmapFromByteArrayForThumbnail(byte[] data, int reqWidth, int reqHeight, string filePath = null)
        {
            return BitmapFactory.DecodeByteArray(data, 0, data.Length);
        }

        /// <summary>
        /// Doubles the sample size while one more halving still leaves both sides at or above the
        /// request. Example: for a 4000x3000 image with 1000x1000 requested, halving once gives
        /// 2000x1500, so the size becomes 2; halving again gives 1000x750, and 750 is below 1000,
        /// so it stops at 2. A zero or negative request keeps 1, which means full resolution.
        /// </summary>
        static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int inSampleSize = 1;
            if (reqWidth <= 0 || reqHeight <= 0)
                return inSampleSize;
            while (options.OutHeight / (inSampleSize * 2) >= reqHeight && options.OutWidth / (inSampleSize * 2) >= reqWidth)
            {
                inSampleSize *= 2;
            }
            return inSampleSize;
        }

        /// <summary>
        /// Offers the camera choice only when hideCamera is false; each choice starts its own
        /// activity for a result through the fragment.
        /// </summary>
        public void Actionbar_mOpenSelectPhotoDialog(bool hideCamera)
        {
            var dialog = new Dialog_SelectPicture(!hideCamera);
            dialog.mCameraSelected += (s, e) =>
            {
                // the camera needs its permission: after the grant, MainActivity opens this dialog again
                if (ContextCompat.CheckSelfPermission(mFragment.Activity, Android.Manifest.Permission.Camera) != Permission.Granted)
                {
                    // Global.Activeimage is the only link back to this slot when the permission
                    // answer arrives, so it is set before the request is made.
                    Global.Activeimage = this;
                    ActivityCompat.RequestPermissions(mFragment.Activity, new[] { Android.Manifest.Permission.Camera }, CALL_RESULT);
                    return;
                }
                // The tick count makes each photo file name unique. App._file is static, so the
                // path outlives this lambda and is still there when the camera activity returns.
                App._file = new Java.IO.File(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                                                                    "photo_" + DateTime.Now.Ticks + ".jpg"));
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(App._file));
                mFragment.StartActivityForResult(intent, CALL_RESULT);
            };
            dialog.mGallerySelected += (s, e) =>
            {
                Intent intent = new Intent(Intent.ActionGetContent);
                intent.SetType("image/*");
                mFragment.StartActivityForResult(Intent.CreateChooser(intent, mFragment.GetString(Resource.String.selectPhotoTitle)), FILE_RESULT);
            };
            dialog.Show(mFragment.Activity.FragmentManager.BeginTransaction(), "select photo");
        }

        /// <summary>
        /// Uploads the thumbnail as JPEG and shows the status the server gives it
        /// </summary>
        public async Task<ResultImageUpload> SaveSmallPhoto(TypeOfID idType, int id, string fileName)
        {
            // Stays null when there is no thumbnail, so nothing is uploaded and the UI step only
            // hides the progress bar.
            ResultImageUpload result = null;
            if (Thumbnail != null)
            {
                byte[] data;
                using (var stream = new MemoryStream())
                {
                    Thumbnail.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                    data = stream.ToArray();
                }
                // The second argument is a quarter of the shorter side, with integer division: an
                // 800x600 thumbnail gives 600 / 4 = 150.
                bool isColored = Thumbnail.IsColor(ColorCheckType.Color, Math.Min(Thumbnail.Width, Thumbnail.Height) / 4);
                // A null fileName falls back to photo.jpg; the thumbnail's width and height are
                // sent as a two-element array.
                result = await Proxy.InsertImage(idType, id, data, fileName ?? "photo.jpg",
                                                 new[] { Thumbnail.Width, Thumbnail.Height }, isColored);
            }
            var activity = mFragment.Activity;
            // If the fragment detached during the await, there is no activity to update views on,
            // so the result is returned and the views are left unchanged.
            if (activity == null)
                return result;
            // RunOnUiThread keeps the view updates on the UI thread, whatever thread the code
            // resumes on after the await.
            activity.RunOnUiThread(() =>
            {
                InProgress.Visibility = ViewStates.Gone;
                if (result == null)
                    return;
                // The server's status replaces the local one, and it decides between the valid
                // display and the error display.
                PictureStatus = result.ImageStatus;
                if (IsValidPhoto)
                    FormValidation.ShowImageValid(this, ImageStatusMsg);
                else
                    FormValidation.ShowImageError(this, ImageStatusMsg);
            });
            return result;
        }

        /// <summary>
        /// Drops the bitmap and the byte references and forces a garbage collection; the views, the
        /// URI and the file path are kept.
        /// </summary>
        public void DisposeSideResources()
        {
            Thumbnail = null;
            ImageBytes = null;
            GC.Collect();
        }
    }
}
