using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Evnonor.Example;
using EvnonorServer;
using StbImageWriteSharp;
using Xunit;

// The app and its stand-ins hold one UI thread and global state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evnonor.Tests
{
    /// <summary>Steps that many tests take through the app, as a person would.</summary>
    static class Steps
    {
        public static string Str(int id)
        {
            return Application.Context.GetString(id);
        }

        /// <summary>An account made at the server, as a registration on the web site would.</summary>
        public static Account Account(Session s, string email = "ann@example.com")
        {
            lock (s.Server.Store)
            {
                var result = s.Server.Store.Register(new Dictionary<string, string>
                {
                    { "utm_fname", "Ann" }, { "utm_lname", "Lee" }, { "utm_phonecountry", "49" }, { "utm_phonenum", "5551234" },
                    { "utm_email", email }, { "utm_birthcountry", "80" }
                });
                Assert.True(result.Succeeded);
                return s.Server.Store.FindByEmail(email);
            }
        }

        /// <summary>Logs in from the start page and waits for the welcome page.</summary>
        public static void LogIn(Session s, Account account, bool remember = false)
        {
            s.Tap("btn_menubar_login");
            s.Type("Username_inputlogin", account.Unique.ToString());
            s.Type("Password_inputlogin", account.Password);
            if (remember)
                s.Tap("chk_remember");
            s.Tap("btn_login");
            Assert.True(s.Until(() => s.Shown("btnWelcomeContinue")));
        }

        /// <summary>A new account logged in, on the applicant tab.</summary>
        public static Account OnTabs(Session s, string email = "ann@example.com")
        {
            var account = Account(s, email);
            LogIn(s, account);
            s.Tap("btnWelcomeContinue");
            Assert.True(s.Until(() => s.Shown("btnSaveApplicant") && !s.Shown("progressBarApplicantContainer")));
            return account;
        }

        /// <summary>A JPEG file of a photo in colour, or in greys.</summary>
        public static string Jpeg(bool colour, int width = 320, int height = 400)
        {
            var data = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 3;
                    byte grey = (byte)(x * 255 / width);
                    data[i] = grey;
                    data[i + 1] = colour ? (byte)(y * 255 / height) : grey;
                    data[i + 2] = colour ? (byte)120 : grey;
                }
            string path = Path.Combine(Path.GetTempPath(), "evnonor-" + Guid.NewGuid().ToString("N") + ".jpg");
            using (var stream = File.Create(path))
                new ImageWriter().WriteJpg(data, width, height, ColorComponents.RedGreenBlue, stream, 90);
            return path;
        }

        /// <summary>A PDF file for a CV.</summary>
        public static string Pdf()
        {
            var pdf = Path.Combine(Path.GetTempPath(), "evnonor-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            return pdf;
        }

        /// <summary>Picks a photo from the gallery for the image view with this id.</summary>
        public static void PickPhoto(Session s, string imageView, string file)
        {
            s.Tap(imageView);
            s.Tap("btnGallery");
            s.Pick(file);
        }

        /// <summary>Starts a photo or CV upload with this file while the server holds its answers, taps the view again,
        /// then lets the upload end: the text of the dialog that the second tap opened, or null.</summary>
        public static string TapDuringUpload(Session s, string start, string file, string again)
        {
            s.Tap(start);
            if (s.Shown("btnGallery"))
                s.Tap("btnGallery");
            lock (s.Server.Store)
            {
                AndroidHost.DeliverPick(file, Session.MimeOf(file));
                AndroidHost.Pump(TimeSpan.FromSeconds(1));
                var view = s.View(again);
                AndroidHost.RunOnUi(() => view.PerformTouch());
                AndroidHost.Pump(TimeSpan.FromMilliseconds(200));
            }
            s.Settle();
            return s.Shown("txtDialogContent") ? s.Text("txtDialogContent") : null;
        }

        /// <summary>On the applicant tab: a colour photo and the form of an applicant born on 31 December, saved.</summary>
        public static void SaveApplicant(Session s, string maritalStatus, string children, string birthYear = "1990")
        {
            PickPhoto(s, "viewImg", Jpeg(true));
            Assert.True(s.Until(() => s.Shown("minReviewTxt")));
            s.Select("spinnerGender", "Female");
            s.Select("spinnerBirthDateDay", "31");
            s.Select("spinnerBirthDateMonth", "December");
            s.Select("spinnerBirthDateYear", birthYear);
            s.Type("txtBirthCity", "Berlin");
            s.Select("spinnerNativityCountry", "Germany");
            s.Select("spinnerMaritalStatus", maritalStatus);
            s.Select("spinnerChildrens", children);
            s.Select("spinnerResidenceCountry", "Germany");
            s.Select("spinnerEducationLevel", "1");
            s.Tap("btnSaveApplicant");
        }
    }
}
