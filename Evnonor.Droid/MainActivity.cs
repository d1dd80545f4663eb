/*
 * Hosts every page in one content frame and swaps fragments in and out: the start page, the
 * welcome page, the four form tabs and the drawer's information pages. The first page depends on
 * the notFirstLaunch extra and on whether LoginModel holds an AuthKey. The tab fragments report
 * through events, and the handlers reshape the tab set from LoginModel's ShowSpouse and
 * ShowChildren and move the pager on. After a permission grant it resumes the file or photo action
 * parked in Global.ActiveFile or Global.Activeimage.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using DalreNia.ModelEntities;
using Evnonor.Droid.Fragments;
using Evnonor.Droid.Global;
using Evnonor.Droid.ModelEntities;
using Evnonor.Droid.SlidingTabLayout;
using Fragment = Android.Support.V4.App.Fragment;

namespace Evnonor.Droid
{
    /// <summary>
    /// The launcher: hosts the start page, the welcome page, the form's tabs and the drawer's pages
    /// </summary>
    [Activity(Label = "Evnonor", MainLauncher = true, Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity
    {
        public DrawerLayout RootLayout { get; private set; }

        SlidingTabsFragment mTabs;

        /// <summary>
        /// Read on every use, so it reflects the singleton's current data and not a copy taken at
        /// creation.
        /// </summary>
        LoginEvnonorModel LoginModel
        {
            get { return LoginModelAccess.Instance.InstanceLoginData; }
        }

        MainApplication Global
        {
            get { return (MainApplication)Application.Context; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            RootLayout = FindViewById<DrawerLayout>(Resource.Id.RootLayout);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            var toggle = new MyActionBarDrawerToggle(this, RootLayout, toolbar, Resource.String.drawer_open, Resource.String.drawer_close);
            RootLayout.AddDrawerListener(toggle);
            toggle.SyncState();

            // Home has no page of its own: passing null makes ShowFromDrawer choose the tabs or
            // the start page.
            FindViewById(Resource.Id.nav_home).Click += (s, e) => ShowFromDrawer(null);
            FindViewById(Resource.Id.nav_about).Click += (s, e) => ShowFromDrawer(new AboutUs());
            FindViewById(Resource.Id.nav_faq).Click += (s, e) => ShowFromDrawer(new Faq());
            FindViewById(Resource.Id.nav_testimonials).Click += (s, e) => ShowFromDrawer(new Testimonials());
            FindViewById(Resource.Id.nav_terms).Click += (s, e) => ShowFromDrawer(new TermsAndConditions());
            FindViewById(Resource.Id.nav_report).Click += (s, e) => ShowFromDrawer(new ReportProblem());
            FindViewById(Resource.Id.nav_logout).Click += (s, e) => PerformLogOut();

            // Loginpage sets this after a successful login, so the saved login is read from
            // preferences only on a launch without it.
            if (Intent.GetBooleanExtra("notFirstLaunch", false))
            {
                ShowWelcome();
            }
            else
            {
                LoginModelAccess.RetrieveLoginModelFromPreferences();
                ShowStart();
            }
        }

        void Show(Fragment fragment)
        {
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, fragment).Commit();
        }

        void ShowFromDrawer(Fragment page)
        {
            RootLayout.CloseDrawers();
            if (page != null)
                Show(page);
            else if (LoginModel.AuthKey != null)
                ShowTabs();
            else
                ShowStart();
        }

        void ShowStart()
        {
            // A new Start page each time. Its mContinue goes to the welcome page when the login
            // data has an AuthKey; otherwise it builds the start page again, and this repeats
            // until a key exists.
            var start = new Start(StartPageCode.CheckVersion);
            start.mContinue += (s, e) =>
            {
                if (LoginModel.AuthKey != null)
                    ShowWelcome();
                else
                    ShowStart();
            };
            Show(start);
        }

        void ShowWelcome()
        {
            var welcome = new WelcomeFragment();
            welcome.mGoToNextTab += (s, e) => ShowTabs();
            welcome.mMustUpdate += (s, e) =>
            {
                // The must-update path hands over to the startpage activity with the MustUpdate
                // code and finishes, so Back cannot return here.
                var intent = new Intent(this, typeof(startpage));
                intent.PutExtra("code", (int)StartPageCode.MustUpdate);
                StartActivity(intent);
                Finish();
            };
            Show(welcome);
        }

        void ShowTabs()
        {
            // All four tabs are created fresh. The handlers below capture these instances, and
            // GoToNextTab finds a tab by reference, so these same objects go into the collection.
            var applicant = new Applicant();
            var spouse = new SpouseInfo();
            var child = new Child();
            var contact = new Contact();

            applicant.mGoToNextTabFromApplicant += (s, e) =>
            {
                // Only an applicant event marked ModelChanged reshapes the tabs before the pager
                // moves on.
                if (e != null && e.ModelChanged)
                    UpdateTabs();
                GoToNextTab(applicant);
            };
            spouse.mGoToNextTabFromSpouse += (s, e) => GoToNextTab(spouse);
            child.mGoToNextTab += (s, e) =>
            {
                // A null args object is treated like having children: the pager simply moves on.
                if (e != null && !e.HasChildren)
                {
                    // no child left: the contact tab takes the children tab's place
                    mTabs.getListAdapter().RemoveChildFragment(mTabs);
                    mTabs.Tabs.HideTab(2);
                }
                else
                    GoToNextTab(child);
            };
            child.mStatusChanged += (s, e) => LoginModelAccess.RefreshLoginModel();
            contact.mGoToNextTabFromContact += (s, e) => StartActivity(new Intent(this, typeof(Welcome)));

            // The order matters: UpdateTabs and the child handler hide and show tabs by index, so
            // the spouse must be at 1 and the child at 2.
            mTabs = new SlidingTabsFragment(new ObservableCollection<Fragment> { applicant, spouse, child, contact });
            Show(mTabs);
        }

        /// <summary>
        /// Shows or hides the spouse and children tabs after the applicant changed the marital status or the children
        /// </summary>
        void UpdateTabs()
        {
            // Example: MaritalStatus 2 with NumOfChildren 0 adds the spouse fragment and shows tab
            // 1, then removes the child fragment and hides tab 2. A null NumOfChildren also counts
            // as no children, because null > 0 is false.
            var adapter = mTabs.getListAdapter();
            if (LoginModel.ShowSpouse)
            {
                adapter.AddSpouseFragment();
                mTabs.Tabs.ShowTab(1);
            }
            else
            {
                adapter.RemoveSpouseFragment(mTabs);
                mTabs.Tabs.HideTab(1);
            }
            if (LoginModel.ShowChildren)
            {
                adapter.AddChildFragment();
                mTabs.Tabs.ShowTab(2);
            }
            else
            {
                adapter.RemoveChildFragment(mTabs);
                mTabs.Tabs.HideTab(2);
            }
        }

        void GoToNextTab(Fragment current)
        {
            // IndexOf gives -1 for a tab that is no longer in the list, which makes next 0, and
            // the next > 0 test rejects it. The last tab also stays put, because next equals
            // Count.
            int next = mTabs.Fragments.IndexOf(current) + 1;
            if (next > 0 && next < mTabs.Fragments.Count)
                mTabs.Pager.CurrentItem = next;
        }

        public void PerformLogOut()
        {
            // Removes only the login key from EvnonorOrgData. It then clears the in-memory login
            // and the cached welcome, applicant and spouse data before going to startpage.
            var prefs = Application.Context.GetSharedPreferences("EvnonorOrgData", FileCreationMode.Private);
            prefs.Edit().Remove("login").Commit();
            LoginModelAccess.ClearLoginModel();
            WelcomeFragment.ClearCache();
            Applicant.DestroyCache();
            SpouseInfo.DestroyCache();

            StartActivity(new Intent(this, typeof(startpage)));
            Finish();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Any denied permission leaves both parked requests untouched in Global.
            if (grantResults.Length == 0 || grantResults.Any(r => r != Permission.Granted))
                return;

            var file = Global.ActiveFile;
            if (file != null)
            {
                // Cleared before acting, so a later grant for another request does not run it
                // again.
                Global.ActiveFile = null;
                if (file.Target != null)
                    file.CreateFileOnSDKAfterPermissionGranted(file.Target);
                else
                    file.ViewFile(true);
            }
            var image = Global.Activeimage;
            if (image != null)
            {
                Global.Activeimage = null;
                // Passing false keeps the camera choice in the reopened picker, now that the
                // permission is granted.
                image.Actionbar_mOpenSelectPhotoDialog(false);
            }
        }
    }
}
