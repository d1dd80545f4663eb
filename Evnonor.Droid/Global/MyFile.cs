/*
 * Moves a document between the device and a remote service. One path picks a file through the
 * system chooser, reads it into memory under a 4 MiB limit and uploads it. The other decodes a
 * base64 payload received from the service and saves it to external storage so a viewer app can
 * open it. MyFile keeps its working state in properties: the picked content URI, the in-memory
 * bytes, the MIME type and the saved file path; the bytes are dropped once written. When storage
 * permission is missing, the instance registers itself as the application's ActiveFile and
 * requests it, and CreateFileOnSDKAfterPermissionGranted or ViewFile(true) finish the work without
 * checking again.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Widget;
using Uri = Android.Net.Uri;
using DalreNia.ModelEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Droid.Extensions;

namespace Evnonor.Droid.Global
{
    public class MyFile
    {
        /// <summary>
        /// Safety margin added to the byte count when checking free space: a 1000-byte file needs
        /// at least 1005 available.
        /// </summary>
        private readonly int MIN_SDK_MEMORY = 5;
        /// <summary>
        /// Content URI of a file picked by the user; SendFile returns "No data" while it is null.
        /// </summary>
        public Uri Data { get; internal set; }

        /// <summary>
        /// Raw file contents, filled either by base64 decoding in the constructor or by
        /// InitDataByteArr, and set back to null by DisposeSideResources after a write.
        /// </summary>
        public byte[] DataByteArr { get; internal set; }

        /// <summary>
        /// Holds a MIME string such as "application/pdf", so that mDicMime[MimeType] yields the
        /// extension used for file names and uploads.
        /// </summary>
        public string MimeType { get; internal set; }

        /// <summary>
        /// Full path of the copy written to external storage; any previous file at this path is
        /// deleted before a new write.
        /// </summary>
        public string PathToFileSDK { get; internal set; }

        /// <summary>
        /// Application object shared across the app; ActiveFile on it keeps this instance available
        /// while a permission request is pending.
        /// </summary>
        private MainApplication Global => (MainApplication)Android.App.Application.Context;

        /// <summary>
        /// Target remembered across a write-permission request; ViewFile sets it to null instead.
        /// </summary>
        public string Target { get; private set; }

        private ProgressBar mProgressBar;
        private Fragment mFragment;

        /// <summary>
        /// Filled by the static constructor with both directions, MIME to extension and extension
        /// to MIME, so one lookup serves both uses.
        /// </summary>
        private static Dictionary<string, string> mDicMime;
        private static Dictionary<string, string> mDicExt;
        static MyFile()
        {
            mDicMime = new Dictionary<string, string>();
            mDicMime.Add("application/pdf", "pdf");
            mDicMime.Add("application/msword", "doc");
            mDicMime.Add("application/vnd.openxmlformats-officedocument.wordprocessingml.document", "docx");
            mDicMime.Add("text/plain", "txt");
            mDicMime.Add("image/gif", "gif");
            mDicMime.Add("image/png", "png");
            mDicMime.Add("image/jpeg", "jpg");

            mDicExt = new Dictionary<string, string>();
            mDicMime.Add("pdf", "application/pdf");
            mDicMime.Add("doc", "application/msword");
            mDicMime.Add("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            mDicMime.Add("txt", "text/plain");
            mDicMime.Add("gif", "image/gif");
            mDicMime.Add("png", "image/png");
            mDicMime.Add("jpg", "image/jpeg");
        }

        public MyFile(ProgressBar progressBar, Fragment fragment)
        {
            mProgressBar = progressBar;
            mFragment = fragment;
            PathToFileSDK = null;
        }

        /// <summary>
        /// Builds the file from a service result, for example FileName "cv.pdf" gives Ext "pdf" and
        /// MimeType "application/pdf". It then saves the bytes at once; keys are lowercase and
        /// compared case-sensitively, so "cv.PDF" leaves MimeType unset and nothing is written.
        /// </summary>
        public MyFile(ProgressBar progressBar, Fragment fragment, FileResults cV, string target) : this(progressBar, fragment)
        {
            if (cV.DataBase64String != null)
            {
                DataByteArr = Convert.FromBase64String(cV.DataBase64String);
            }
            // GetExtension keeps the leading dot (".pdf"), which is removed to match the
            // dictionary keys.
            string Ext = Path.GetExtension(cV.FileName).Replace(".","");
            if (mDicMime.ContainsKey(Ext))
            {
                MimeType = mDicMime[Ext];
                var breturn = CreateFileOnSDK(target);
                if (breturn == true)
                {
                    DisposeSideResources();
                }
            }
        }

        /// <summary>
        /// Drops the byte array and forces a garbage collection, since a decoded file can reach
        /// several megabytes.
        /// </summary>
        public void DisposeSideResources()
        {
            DataByteArr = null;
            GC.Collect();

        }

        /// <summary>
        /// Validates the picked file, loads its bytes and uploads them with the extension (for
        /// example "pdf") and the target; every failure comes back as an invalid ResultUpload
        /// instead of an exception.
        /// </summary>
        public async Task<ResultUpload> SendFile(string target)
        {
            if (Data == null)
            {
                return new ResultUpload("No data", false);
            }
            if (!mDicMime.ContainsKey(MimeType))
            {
                return new ResultUpload("File type is not supported", false);
            }
            var fileData = Data.GetFileData(mFragment.Activity);
            // 4194304 bytes is 4 MiB. When no size is known the file is still read, and
            // InitDataByteArr enforces the same limit on the bytes actually read.
            if (fileData == null || fileData.Size <= 4194304)
            {
                var result = InitDataByteArr();
                if (!result.Valid)
                {
                    return result;
                }

            }
            else if (fileData != null && fileData.Size > 4194304)
            {
                return new ResultUpload("File is too large", false);
            }

            // mDicMime[MimeType] turns the MIME string into its extension, which is what the
            // upload receives.
            var resultUpload = await Proxy.UploadCV(DataByteArr, mDicMime[MimeType], target);


            return resultUpload;

        }

        /// <summary>
        /// Copies the whole content stream into memory, and keeps it only when it holds between 1
        /// byte and 4 MiB; any exception while opening or reading becomes an invalid result
        /// carrying its message.
        /// </summary>
        private ResultUpload InitDataByteArr()
        {
            byte[] result = null;
            try
            {
                using (var stream = mFragment.Activity.ContentResolver.OpenInputStream(Data))
                {
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        result = ms.ToArray();
                    }

                }

            }
            catch (Exception ex)
            {

                return new ResultUpload {  Message = ex.Message, Valid = false };
            }


            if (result.Length != 0 && result.Length <= 4194304)
            {
                DataByteArr = result;
                return new ResultUpload("", true);
            }
            if (result.Length > 4194304)
            {
                return new ResultUpload("File is too big", false);
            }

            return new ResultUpload("No data", false);
        }

        /// <summary>
        /// Opens the system chooser with a wildcard type narrowed by ExtraMimeTypes to PDF, Word
        /// and plain-text documents; image types in mDicMime are not offered here.
        /// </summary>
        public void SelectFile()
        {
            Intent data = new Intent();
            data.SetType("*/*");
            var mimeTypes = new string[] { "application/pdf", "application/msword", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "text/plain" };
            data.PutExtra(Intent.ExtraMimeTypes, mimeTypes);
            data.SetAction(Intent.ActionGetContent);

            // Request code 2 identifies the chooser result in the fragment's OnActivityResult.
            mFragment.StartActivityForResult(Intent.CreateChooser(data, "Select a file"), 2);

        }

        // Enregistre les fichiers sur le SDK
        public bool CreateFileOnSDK(string target)
        {
            try
            {
                // Returns false without writing when there are no bytes, too little free space or
                // no target; the bytes are kept in those cases.
                if (DataByteArr == null || mFragment.Activity.GetAvailableSpaceInBytes() < DataByteArr.Length + MIN_SDK_MEMORY || string.IsNullOrEmpty(target))
                {
                    return false;
                }

                // Without write permission the bytes are left in place, and the target and
                // instance are stored so the write can be completed after the user answers.
                if (ContextCompat.CheckSelfPermission(mFragment.Activity, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    Target = target;
                    Global.ActiveFile = this;
                    RequestExternalStoragePermission();
                    return false;
                }
                if (!string.IsNullOrEmpty(PathToFileSDK) && File.Exists(PathToFileSDK))
                {
                    File.Delete(PathToFileSDK);
                }

                IAndroidExternalStorageWriter externalStorageWrite = new AndroidExternalStorageWriter();
                // Names the file "CV" + target + extension, for example target "42" with
                // "application/pdf" gives "CV42.pdf".
                var fileName = "CV" + target + "." + mDicMime[MimeType];
                PathToFileSDK = externalStorageWrite.CreateFile(fileName, this.DataByteArr);
                DisposeSideResources();
                if (!string.IsNullOrEmpty(PathToFileSDK))
                {
                    return true;

                }
                return false;

            }
            catch (Exception ex)
            {

                // Errors are reported to the remote log with the stack trace, and a toast is shown
                // only while the fragment is still attached to an activity.
                var log = new DalreNia.LogError.LogEntryNet() { ProcessName="Evnonor app", Title = "CreateFileOnSDK File", Message = ex.Message };
                log.ExtendedProperties = new Dictionary<string, Object>
                { { "Ex", ex.Message },
                    { "StackTrace", ex.StackTrace }};
                Proxy.LogError(log);
                if (mFragment.IsAdded)
                {
                    Toast.MakeText(mFragment.Activity, Resource.String.add_file_error, ToastLength.Long).Show();
                }
                return false;

            }

        }

        /// <summary>
        /// Second half of the permission flow: writes the stored bytes with no space, null or
        /// permission checks, and releases the bytes on success and on failure.
        /// </summary>
        public bool CreateFileOnSDKAfterPermissionGranted(string target)
        {
            try
            {

                IAndroidExternalStorageWriter externalStorageWrite = new AndroidExternalStorageWriter();
                var fileName = "CV" + target + "." + mDicMime[MimeType];
                PathToFileSDK = externalStorageWrite.CreateFile(fileName, this.DataByteArr);
                DisposeSideResources();
                if (!string.IsNullOrEmpty(PathToFileSDK))
                {
                    return true;

                }
                return false;

            }
            catch (Exception ex)
            {
                DisposeSideResources();

                var log = new DalreNia.LogError.LogEntryNet() { ProcessName = "Evnonor app", Title = "CreateFileOnSDK File", Message = ex.Message };
                log.ExtendedProperties = new Dictionary<string, Object>
                { { "Ex", ex.Message },
                    { "StackTrace", ex.StackTrace }};
                Proxy.LogError(log);
                if (mFragment.IsAdded)
                {
                    Toast.MakeText(mFragment.Activity, Resource.String.add_file_error, ToastLength.Long).Show();
                }
                return false;

            }

        }

        /// <summary>
        /// Opens the saved copy in an external viewer; granted = true skips the read-permission
        /// check once permission has just been given.
        /// </summary>
        public void ViewFile(bool granted = false)
        {
            try
            {
                // No return here, so an empty path goes on to File.Exists, which is false for null
                // or empty input, and a not-found toast follows.
                if (string.IsNullOrEmpty(PathToFileSDK))
                {
                    Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.filePathError), ToastLength.Long).Show();
                }
                if (!granted && ContextCompat.CheckSelfPermission(mFragment.Activity, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    Target = null;
                    Global.ActiveFile = this;
                    RequestExternalStoragePermission();
                    return;

                }
                if (File.Exists(PathToFileSDK))
                {
                    Uri uri = Uri.FromFile(new Java.IO.File(PathToFileSDK));
                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(uri, this.MimeType);
                    intent.SetFlags(ActivityFlags.NewTask);

                    try
                    {
                        mFragment.StartActivity(intent);
                    }
                    catch (ActivityNotFoundException)
                    {
                        // Raised when no installed app handles this MIME type.
                        Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.apReaderNotFound), ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(mFragment.Activity, mFragment.GetString(Resource.String.fileNotExist), ToastLength.Long).Show();
                }



            }
            catch (Exception ex)
            {
                var log = new DalreNia.LogError.LogEntryNet() { ProcessName = "Evnonor app", Title = "ViewFile File", Message = ex.Message };
                log.ExtendedProperties = new Dictionary<string, Object>
                { { "Ex", ex.Message },
                    { "StackTrace", ex.StackTrace }};
                Proxy.LogError(log);
                Toast.MakeText(mFragment.Activity, Resource.String.fileNotExist, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Asks for both read and write storage permission under request code 1. When the rationale
        /// check returns true, an indefinite Snackbar shows the explanation first and the request
        /// is sent only when its OK action is tapped.
        /// </summary>
        void RequestExternalStoragePermission()
        {
            if (ActivityCompat.ShouldShowRequestPermissionRationale(mFragment.Activity, Android.Manifest.Permission.Camera))
            {
                Android.Support.Design.Widget.Snackbar.Make((mFragment.Activity as MainActivity).RootLayout, Resource.String.permissionText, Android.Support.Design.Widget.Snackbar.LengthIndefinite).SetAction(Resource.String.ok_label, delegate
                {
                    ActivityCompat.RequestPermissions(mFragment.Activity, new String[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage }, 1);

                }
                ).Show();
            }
            else
            {
                ActivityCompat.RequestPermissions(mFragment.Activity, new String[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage }, 1);
            }
        }
    }

    /// <summary>
    /// Writes into an "AccountMate" folder at the root of external storage, creating the folder on
    /// first use.
    /// </summary>
    public class AndroidExternalStorageWriter : IAndroidExternalStorageWriter
    {
        public string CreateFile(string filename, byte[] bytes)
        {
            // Create a folder in ExternalStorage
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "AccountMate")))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "AccountMate"));
            }

            // Creates File in ExternalStorage
            var folderPath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "AccountMate", filename);
            // WriteAllBytes replaces any existing file with the same name, for example <external
            // root>/AccountMate/CV42.pdf, and the full path is returned.
            File.WriteAllBytes(folderPath, bytes);
            return folderPath;
        }
    }
    /// <summary>
    /// Name and size of a picked file; SendFile compares Size against the 4 MiB upload limit before
    /// reading any bytes.
    /// </summary>
    public class FileData
    {
        public string Name { get; internal set; }
        public long Size { get; internal set; }
    }
}
