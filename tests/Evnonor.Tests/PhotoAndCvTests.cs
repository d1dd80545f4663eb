/*
 * Drives photo and CV uploads through the applicant tab of a logged-in account. The tests read the
 * results in two places: on screen, and in the server store under its lock. A colour photo is left
 * unprocessed and in review, and a grey photo is marked not valid. The camera needs a permission
 * grant before it opens. An upload in progress makes a second upload tap answer with the
 * need_to_wait text. A CV is kept on the server as Base64, written to external storage once
 * permission is granted, and opened with a view intent.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using DalreNia.Enums;
using Evnonor.Droid;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class PhotoAndCvTests
    {
        [Fact]
        public void ColourPhotoIsUploadedAndValidGreyIsRefusedCameraPhotoUploaded()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                // a file name with # in it reaches the server whole
                var photo = Jpeg(true);
                // The arguments are read left to right, so the file is moved from its old name to
                // the new one. For example, evnonor-abc.jpg becomes evnonor-abc #1.jpg, and photo
                // then holds the new path.
                File.Move(photo, photo = photo.Replace(".jpg", " #1.jpg"));
                PickPhoto(s, "viewImg", photo);
                Assert.True(s.Until(() => s.Shown("minReviewTxt")));
                Assert.Equal(Str(Resource.String.photoStatusInReview), s.Text("minReviewTxt"));
                lock (s.Server.Store)
                {
                    Assert.NotNull(account.Applicant.Image);
                    // An accepted colour photo is stored with its status left as UnProcessed,
                    // which is shown on screen as in review.
                    Assert.Equal(PictureStatus.UnProcessed, account.Applicant.ImageStatus);
                }

                PickPhoto(s, "viewImg", Jpeg(false));
                // A grey picture is refused. The error text and the NotValid status must both
                // appear.
                Assert.True(s.Until(() => s.Shown("mPhotoErrTxt") && s.Text("mPhotoErrTxt") == Str(Resource.String.photoStatusNotValid)));
                lock (s.Server.Store)
                    Assert.Equal(PictureStatus.NotValid, account.Applicant.ImageStatus);

                // the camera asks for its permission first; the grant opens the dialog again
                s.Tap("viewImg");
                s.Tap("btnCamera");
                // The first camera tap only asks for the permission, so no camera request is
                // pending yet. The second tap after Grant is the one that opens the camera.
                Assert.Null(AndroidHost.PendingRequest);
                s.Grant();
                s.Tap("btnCamera");
                s.Photo(Jpeg(true));
                Assert.True(s.Until(() => s.Shown("minReviewTxt")));
                lock (s.Server.Store)
                    Assert.Equal(PictureStatus.UnProcessed, account.Applicant.ImageStatus);

                // a photo upload in progress holds the next one
                Assert.Equal(Str(Resource.String.need_to_wait), TapDuringUpload(s, "viewImg", Jpeg(true), "viewImg"));
            }
        }

        [Fact]
        public void CvIsUploadedWrittenToStorageAfterPermissionAndViewed()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                var pdf = Pdf();
                // a CV upload in progress holds a photo upload
                Assert.Equal(Str(Resource.String.need_to_wait), TapDuringUpload(s, "buttonUploadFileApplicant", pdf, "viewImg"));
                s.Tap("btnDialogOK");
                Assert.True(s.Until(() => AndroidHost.PendingPermissions != null));
                lock (s.Server.Store)
                {
                    Assert.Equal("cv.pdf", account.ApplicantCV.FileName);
                    // The Base64 data decodes to exactly the text Pdf() wrote, so the bytes reach
                    // the server unchanged.
                    Assert.Equal("%PDF-1.4\n%%EOF\n", Encoding.ASCII.GetString(Convert.FromBase64String(account.ApplicantCV.DataBase64String)));
                }

                s.Grant();
                // Single() fails unless exactly one CVa.pdf exists under the external folder once
                // the grant is given.
                var stored = Directory.GetFiles(Path.Combine(s.DataDir, "external"), "CVa.pdf", SearchOption.AllDirectories).Single();
                Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(stored));

                s.Tap("buttonViewFileApplicant");
                var view = AndroidHost.Intents.Last();
                Assert.Equal(Android.Content.Intent.ActionView, view.Action);
                Assert.Equal("application/pdf", view.Type);
                // The view intent points at the stored copy, not at the file that was picked.
                Assert.Equal(stored, view.Data.Path);
            }
        }
    }
}
