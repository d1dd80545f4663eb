/*
 * Fills each tab of the application form through the app, in turn applicant, spouse, children and
 * contact. It checks both the views and what the server's store kept. Each test reaches the tabs
 * with OnTabs, which returns the seeded account. Most tests first save the applicant tab through
 * SaveApplicant with a marital status and a children choice, and that choice decides which further
 * tabs appear. Form status is checked both in the store and in the app's login data, so the two
 * are seen to agree. Every read and write of the store takes a lock on it.
 */
using System;
using System.Linq;
using Android.App;
using DalreNia.Enums;
using Evnonor.Droid;
using Evnonor.Droid.ModelEntities;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class FormTests
    {
        [Fact]
        public void ApplicantTabLoadsValidatesSavesAndShowsSpouseAndChildrenTabs()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                // a count of children that the web API left unset is no count yet, not a higher one
                LoginModelAccess.Instance.InstanceLoginData.NumOfChildren = null;
                // The applicant tab opens filled from the account. The last name cannot be edited,
                // and neither the spouse tab nor the children tab shows yet.
                Assert.Equal("Ann", s.Text("txtFirstName"));
                Assert.False(s.View("txtLastName").Enabled);
                Assert.False(s.Shown("LinearLayout2") || s.Shown("LinearLayout3"));

                // under 21 on the last day of the year: the age error, and nothing saved (on 31 December the year list holds no under-21 date)
                if (DateTime.Today.Month != 12 || DateTime.Today.Day != 31)
                {
                    // The birth date the save produces ends on 31 December, as the stored date
                    // shows. So with a year of today's year minus 21, for example Y−21 when today
                    // falls in year Y, the person turns 21 only on the last day of year Y.
                    SaveApplicant(s, "Married", "1 child", (DateTime.Today.Year - 21).ToString());
                    Assert.Equal(Str(Resource.String.err_age_above21), s.Text("txtErrBirthDate2"));
                    lock (s.Server.Store)
                        Assert.False(account.ApplicantSaved);

                    // Changing only the year to 1990 and saving again passes the age check.
                    s.Select("spinnerBirthDateYear", "1990");
                    s.Tap("btnSaveApplicant");
                }
                else
                    SaveApplicant(s, "Married", "1 child");
                // Both paths end on the spouse tab. The store then holds the city, the 1990 date,
                // the ID for the married choice and one child, and Autosaved is set both there and
                // in the login data.
                Assert.True(s.Until(() => s.Shown("saveBtn")));
                lock (s.Server.Store)
                {
                    Assert.Equal("Berlin", account.Applicant.BirthCity);
                    Assert.Equal(new DateTime(1990, 12, 31), account.Applicant.BirthDate);
                    Assert.Equal(2, account.Applicant.MaritalStatusID);
                    Assert.Equal(1, account.Applicant.NumChildren);
                    Assert.Equal(FormStatus.Autosaved, account.Status);
                }
                Assert.Equal(FormStatus.Autosaved, LoginModelAccess.Instance.InstanceLoginData.Status);
                // With the child count cleared beforehand, choosing one child does not count as
                // fewer children, so that toast never appears, and both extra tabs now show.
                Assert.DoesNotContain(Str(Resource.String.you_decided_less_children), AndroidHost.Toasts);
                Assert.True(s.Shown("LinearLayout2") && s.Shown("LinearLayout3"));
            }
        }

        [Fact]
        public void SpouseTabLoadsFillsAndSaves()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                lock (s.Server.Store) // what the spouse's part held from the web site
                {
                    var spouse = account.Spouse;
                    spouse.FirstName = "Bob"; spouse.LastName = "Lee"; spouse.IsMale = true; spouse.BirthDate = new DateTime(1985, 5, 1);
                    spouse.BirthCountryID = spouse.NativityCountryID = 74; spouse.ResidentialCountryID = 80; spouse.EducationLevelID = 2;
                }
                SaveApplicant(s, "Married", "No children");
                // The spouse tab loads the server's values, so the wait lasts until the first-name
                // field holds the value set above.
                Assert.True(s.Until(() => s.Shown("saveBtn") && s.Text("firstName") == "Bob"));

                // Only the birth city is edited. After the save, the other fields, such as the
                // birth date and nativity country, still hold the server's values.
                s.Type("birthCity", "Lyon");
                // the photo upload in progress holds a CV upload
                Assert.Equal(Str(Resource.String.WaitForProcess), TapDuringUpload(s, "image_view", Jpeg(true), "mUploadFile"));
                // After the wait dialog closes, the photo upload finishes and the review text
                // shows. The stored spouse image status is UnProcessed.
                s.Tap("btnDialogOK");
                Assert.True(s.Until(() => s.Shown("minReviewTxt")));
                s.Tap("saveBtn");
                Assert.True(s.Until(() => s.Shown("btn_save_contact")));
                lock (s.Server.Store)
                {
                    Assert.True(account.SpouseSaved);
                    Assert.Equal("Lyon", account.Spouse.BirthCity);
                    Assert.Equal(new DateTime(1985, 5, 1), account.Spouse.BirthDate);
                    Assert.Equal(74, account.Spouse.NativityCountryID);
                    Assert.Equal(PictureStatus.UnProcessed, account.Spouse.ImageStatus);
                }
            }
        }

        [Fact]
        public void ChildrenTabSavesAChildWithItsPhotoAndDeletesItAfterYes()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                // Single with one child makes the children tab the next one after the applicant
                // tab.
                SaveApplicant(s, "Single", "1 child");
                Assert.True(s.Until(() => s.Shown("txt_child_first_name")));
                s.Type("txt_child_first_name", "Max");
                s.Type("txt_child_last_name", "Lee");
                s.Select("spinner_child_gender", "Male");
                s.Select("spinner_child_birth_date_day", "2");
                s.Select("spinner_child_birth_date_month", "June");
                s.Select("spinner_child_birth_date_year", "2015");
                s.Select("spinner_child_birth_country", "Germany");
                s.Type("txt_child_birth_city", "Bonn");
                // the photo upload in progress holds the next one
                Assert.Equal(Str(Resource.String.ime_protekloa_nedovr_ena_seni), TapDuringUpload(s, "image_view_child", Jpeg(true), "image_view_child"));
                s.Tap("btnDialogOK");
                Assert.True(s.Until(() => s.Shown("in_review_txt")));
                // Saving the child stores one child with the chosen day, month and year, adds its
                // ID to the saved children, marks its photo UnProcessed and moves on to the
                // contact tab.
                s.Tap("btnSave");
                Assert.True(s.Until(() => s.Shown("btn_save_contact")));
                lock (s.Server.Store)
                {
                    var child = Assert.Single(account.Children);
                    Assert.Equal("Max", child.FirstName);
                    Assert.Equal(new DateTime(2015, 6, 2), child.BirthDate);
                    Assert.Contains(child.ChildID, account.SavedChildren);
                    Assert.Equal(PictureStatus.UnProcessed, child.ImageStatus);
                }

                // the children tab says when it cannot load them, here after the session expired
                string key;
                // The real key is kept in a local and put back after the failed load, so the rest
                // of the test runs with a valid session.
                lock (s.Server.Store) { key = account.AuthKey; account.AuthKey = "expired"; }
                s.Tap("LinearLayout3");
                Assert.Equal(Str(Resource.String.Problem_Retrieving_Information), AndroidHost.Toasts.Last());
                lock (s.Server.Store) account.AuthKey = key;
                // Tapping the contact tab first makes the next tap on the children tab a fresh
                // switch to it.
                s.Tap("LinearLayout4");

                s.Tap("LinearLayout3");
                Assert.True(s.Until(() => s.Shown("child_information_delete_child")));
                // Deleting a child asks for confirmation. After Yes, the app goes to the contact
                // tab, the children tab disappears and the store holds no child.
                s.Tap("child_information_delete_child");
                s.Tap("btnDialogYesNo_Yes");
                Assert.True(s.Until(() => s.Shown("btn_save_contact")));
                Assert.False(s.Shown("LinearLayout3"));
                lock (s.Server.Store)
                    Assert.Empty(account.Children);
            }
        }

        [Fact]
        public void ContactTabSavesAndTheCompleteFormShowsOnWelcome()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                // Single with no children skips both extra tabs, so saving leads straight to the
                // contact tab, which shows the account's address in its Email field.
                SaveApplicant(s, "Single", "No children");
                Assert.True(s.Until(() => s.Shown("btn_save_contact")));
                Assert.Equal("ann@example.com", s.Text("Email"));
                s.Type("Street", "Hauptstrasse 1");
                s.Type("City", "Berlin");
                s.Select("SpinnerCountry", "Germany");
                s.Type("Telephone", "5559876");
                // Saving the contact completes the form. The store keeps the country as its ID and
                // joins the prefix and the typed number with a hyphen, so 49 and 5559876 give
                // 49-5559876. Both sides then report CompleteForm.
                s.Tap("btn_save_contact");
                Assert.True(s.Until(() => s.Shown("mBtnContinue")));
                lock (s.Server.Store)
                {
                    Assert.Equal("Hauptstrasse 1", account.Contact.AddressStreet);
                    Assert.Equal(80, account.Contact.CountryID);
                    Assert.Equal("49-5559876", account.Contact.TelephoneFull);
                    Assert.Equal(FormStatus.CompleteForm, account.Status);
                }
                Assert.Equal(FormStatus.CompleteForm, LoginModelAccess.Instance.InstanceLoginData.Status);
                Assert.Equal(string.Format(Str(Resource.String.wExHi), "Ann Lee"), s.Text("mTxtHieMsg"));
                Assert.Equal(Str(Resource.String.wExInvalid), s.Text("mTxtWelcomeMsg"));

                // the complete form's contact tab opens disabled, like the others
                s.Restart();
                Assert.True(s.Until(() => s.Shown("btnWelcomeContinue")));
                s.Tap("btnWelcomeContinue");
                // Paid is set only on the server, after continuing, so the app's Paid flag can
                // turn true only through a later refresh.
                lock (s.Server.Store) account.Paid = true;
                s.Tap("LinearLayout4");
                Assert.True(s.Until(() => s.Shown("Street")));
                Assert.False(s.View("Street").Enabled);
                // opening the tab refreshes the login from the web API
                Assert.True(s.Until(() => LoginModelAccess.Instance.InstanceLoginData.Paid));

                // the contact tab says when it cannot load the details, here after the session expired
                s.Tap("LinearLayout1");
                // The key expires while another tab is open, so switching to the contact tab makes
                // a load with a rejected key and shows the connection-problem toast instead of the
                // details.
                lock (s.Server.Store) account.AuthKey = "expired";
                s.Tap("LinearLayout4");
                Assert.Equal(Str(Resource.String.problem_connection), AndroidHost.Toasts.Last());
            }
        }
    }
}
