/*
 * Drives the Android app end to end through a Session. It checks registration, log-in, password
 * recovery, the welcome page and the navigation drawer against the in-memory store of the
 * session's server. Each test opens its own Session and seeds an account through the Steps
 * helpers. It then taps, types and selects by view id, and asserts on the views shown, the toast
 * history and the store. Every read or write of the store here takes a lock on it. After Restart
 * the tests check which state the app kept.
 */
using System.Linq;
using Android.App;
using Evnonor.Droid;
using Evnonor.Droid.ModelEntities;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class AccountTests
    {
        [Fact]
        public void RegisterChecksTheFormThenRegistersLogsInAndMails()
        {
            // Every step and assertion runs inside the using block, so the session is disposed
            // even when an assertion throws.
            using (var s = new Session())
            {
                var store = s.Server.Store;
                // An account with this address exists before the form is filled, so the first
                // complete submit below reaches the already-registered branch.
                Account(s, "ann@example.com");
                s.Tap("btnRegister");
                s.Type("edtFirstName", "Bob");
                s.Select("spinnerBirthCounty", "Germany");
                s.Type("edtEmail", "ann@example.com");
                s.Select("spinnerTelephone", "Germany (+49)");
                s.Type("edtTelephone", "5551234");
                // The last name is still empty, so the submit shows only the last-name error and
                // the store keeps just the seeded account.
                s.Tap("register_btn");
                Assert.True(s.Shown("txtErrLastName"));
                Assert.False(s.Shown("txtErrFirstName"));
                lock (store) Assert.Single(store.Accounts);

                // With every field valid, the one remaining failure is the address already taken,
                // and it is reported as a toast rather than a field error.
                s.Type("edtlastName", "Ray");
                s.Tap("register_btn");
                Assert.Equal("This e-mail address is already registered", AndroidHost.Toasts.Last());

                // A new address with a different birth country gets the locked-account dialog
                // instead of a registration, and the account count stays at one.
                s.Type("edtEmail", "bob+visa@example.com");
                s.Select("spinnerBirthCounty", "Canada");
                s.Tap("register_btn");
                Assert.Equal(Str(Resource.String.Account_Locked_Title), s.Text("txtDialogTitle"));
                Assert.Equal(Str(Resource.String.Account_Locked_Desc), s.Text("txtDialogContent"));
                s.Tap("btnDialogOK");
                lock (store) Assert.Single(store.Accounts);

                // The birth country is the only change, so the same address now registers. Until
                // waits for the welcome button instead of asserting at once.
                s.Select("spinnerBirthCounty", "Germany");
                s.Tap("register_btn");
                Assert.True(s.Until(() => s.Shown("btnWelcomeContinue")));
                // The greeting joins the typed first and last names with one space inside the
                // Welcome format.
                Assert.Equal(string.Format(Str(Resource.String.Welcome), "Bob Ray"), s.Text("txtWelcomeHieMsg"));
                Assert.Contains(Str(Resource.String.Successfully_Registration), AndroidHost.Toasts);
                lock (store)
                {
                    var bob = store.FindByEmail("bob+visa@example.com");
                    // The stored birth country is the ID of the last selection before the
                    // successful submit. The one mail in the outbox goes to the new address and
                    // holds the stored password.
                    Assert.Equal(80, bob.Applicant.BirthCountryID);
                    Assert.Equal("5551234", bob.Contact.Telephone);
                    var mail = Assert.Single(store.Outbox);
                    Assert.Equal("bob+visa@example.com", mail.To);
                    Assert.Contains(bob.Password, mail.Body);
                }
            }
        }

        [Fact]
        public void LogInFailsOnAWrongPasswordAndIsRememberedAcrossARestart()
        {
            using (var s = new Session())
            {
                var account = Account(s);
                s.Tap("btn_menubar_login");
                // The account's Unique value, written as text, is what the user-name field takes.
                s.Type("Username_inputlogin", account.Unique.ToString());
                s.Type("Password_inputlogin", "wrong");
                s.Tap("btn_login");
                // A wrong password leaves the log-in page open and puts the failure toast last.
                Assert.Equal(Str(Resource.String.loginfailed), AndroidHost.Toasts.Last());
                Assert.True(s.Shown("btn_login"));

                // Back closes the log-in page before the LogIn helper signs in again with remember
                // set.
                s.Back();
                LogIn(s, account, remember: true);
                // After the restart the app opens on the welcome page holding the account's
                // AuthKey, so the remembered log-in survived the restart.
                s.Restart();
                Assert.True(s.Until(() => s.Shown("btnWelcomeContinue")));
                Assert.Equal(account.AuthKey, LoginModelAccess.Instance.InstanceLoginData.AuthKey);
            }
        }

        [Fact]
        public void RecoverPasswordChecksTheAddressAndMailsTheAccount()
        {
            using (var s = new Session())
            {
                var account = Account(s);
                s.Tap("btn_menubar_login");
                s.Tap("txt_cantlogin");
                // An address with nothing after the @ is refused inside the dialog, with the
                // e-mail error shown under the field.
                s.Type("editText", "ann@");
                s.Tap("btnDialogOK");
                Assert.Equal(Str(Resource.String.err_email), s.Text("txtErrEditText"));

                // A valid address closes the dialog and puts one mail to that address, containing
                // the password, in the outbox.
                s.Type("editText", account.Email);
                s.Tap("btnDialogOK");
                Assert.Equal(Str(Resource.String.dialogEmailSentTitle), AndroidHost.Toasts.Last());
                Assert.False(s.Shown("editText"));
                lock (s.Server.Store)
                {
                    var mail = Assert.Single(s.Server.Store.Outbox);
                    Assert.Equal(account.Email, mail.To);
                    Assert.Contains(account.Password, mail.Body);
                }
            }
        }

        [Fact]
        public void WelcomeGreetsTheAccountAndAnUnknownKeyLogsOut()
        {
            using (var s = new Session())
            {
                var account = Account(s);
                // The account is marked paid before log-in, so the welcome page shows the paid
                // view, while the untouched form leaves the status line empty.
                lock (s.Server.Store) account.Paid = true;
                LogIn(s, account, remember: true);
                Assert.Equal(string.Format(Str(Resource.String.Welcome), "Ann Lee"), s.Text("txtWelcomeHieMsg"));
                Assert.Equal(Str(Resource.String.ProxyWelcomeNewForm), s.Text("txtWelcomeMsg"));
                Assert.True(s.Shown("txtWelcomePaid"));
                Assert.Equal("", s.Text("txtWelcomeStatus"));

                // a saved tab: the form is incomplete
                lock (s.Server.Store) account.ApplicantSaved = true;
                s.Restart();
                Assert.True(s.Until(() => s.Shown("btnWelcomeContinue")));
                Assert.Equal(Str(Resource.String.FormIsIncomplete), s.Text("txtWelcomeStatus"));
                Assert.Equal(Str(Resource.String.ToContinueYourApp), s.Text("txtWelcomeStatusExpMsg"));

                // Changing the key on the server makes the saved key unknown. The next restart
                // returns to the start page and clears the app's stored AuthKey.
                lock (s.Server.Store) account.AuthKey = "changed";
                s.Restart();
                Assert.True(s.Until(() => AndroidHost.TopActivity is startpage && s.Shown("btn_login")));
                Assert.Null(LoginModelAccess.Instance.InstanceLoginData.AuthKey);
            }
        }

        [Fact]
        public void DrawerOpensTheInfoPagesAndLogsOut()
        {
            using (var s = new Session())
            {
                LogIn(s, Account(s), remember: true);
                // Each drawer entry opens a page with its text resource. After the last one the
                // first page's text is no longer shown, so opening one page hides the one before
                // it.
                s.Tap("nav_about");
                Assert.Equal(Str(Resource.String.about_us_text), s.Text("txtAboutUs"));
                s.Tap("nav_faq");
                Assert.Equal(Str(Resource.String.faq_text), s.Text("txtFaq"));
                s.Tap("nav_testimonials");
                Assert.Equal(Str(Resource.String.testimonials_text), s.Text("txtTestimonials"));
                s.Tap("nav_terms");
                Assert.Equal(Str(Resource.String.terms_text), s.Text("txtTermsAndConditions"));
                s.Tap("nav_report");
                Assert.Equal(Str(Resource.String.report_problem_text), s.Text("txtReportProblem"));
                Assert.False(s.Shown("txtAboutUs"));
                // Home leads back to the form tabs, and the applicant tab counts as ready once its
                // save button shows.
                s.Tap("nav_home");
                Assert.True(s.Until(() => s.Shown("btnSaveApplicant")));
                // a spouse CV, stored on this device
                SaveApplicant(s, "Married", "No children");
                Assert.True(s.Until(() => s.Shown("saveBtn")));
                // the CV upload in progress holds a photo upload
                Assert.Equal(Str(Resource.String.WaitForProcess), TapDuringUpload(s, "mUploadFile", Pdf(), "image_view"));
                // Dismissing the wait message is followed by a pending permission request, which
                // Grant answers.
                s.Tap("btnDialogOK");
                Assert.True(s.Until(() => AndroidHost.PendingPermissions != null));
                s.Grant();

                // Logging out returns to the start page and clears the AuthKey. After a restart
                // the menu-bar log-in shows again, so the remembered log-in does not undo the
                // logout.
                s.Tap("nav_logout");
                Assert.True(s.Until(() => AndroidHost.TopActivity is startpage && s.Shown("btn_login")));
                Assert.Null(LoginModelAccess.Instance.InstanceLoginData.AuthKey);
                s.Restart();
                Assert.True(s.Shown("btn_menubar_login"));

                // the next account's spouse tab has no CV
                OnTabs(s, "bob@example.com");
                SaveApplicant(s, "Married", "No children");
                Assert.True(s.Until(() => s.Shown("saveBtn")));
                // Viewing the CV on the new account's spouse tab gives the no-file toast, so the
                // first account's CV does not carry over.
                s.Tap("mViewFile");
                Assert.Equal(Str(Resource.String.NoFileToView), AndroidHost.Toasts.Last());
            }
        }
    }
}
