/*
 * Checks that the CV picker refuses bad files and that the tab pager adapter adds and removes form
 * tabs, using the same Session and Steps helpers as the other test classes. The file test writes
 * throwaway temp files of a chosen type and size, picks each one and waits for its toast. The
 * pager test changes the adapter on the UI thread and then taps a tab to show that the pager still
 * works.
 */
using System;
using System.IO;
using Android.App;
using Android.Support.V4.View;
using Evnonor.Droid;
using Evnonor.Droid.Fragments;
using Evnonor.Droid.SlidingTabLayout;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class FileAndPagerTests
    {
        [Fact]
        public void CvOfAnUnsupportedTypeTooLargeOrEmptyIsRefusedAndNotSent()
        {
            using (var s = new Session())
            {
                var account = OnTabs(s);
                // Each tuple gives an extension, a byte count and the toast that file must raise.
                // The middle PDF is 4194305 bytes, one byte past 4 × 1024 × 1024 = 4194304.
                foreach (var (extension, size, message) in new[]
                         { (".bin", 10, "File type is not supported"), (".pdf", 4194305, "File is too large"), (".pdf", 0, "No data") })
                {
                    // A Guid in the file name keeps separate runs from sharing a file.
                    var file = Path.Combine(Path.GetTempPath(), "evnonor-" + Guid.NewGuid().ToString("N") + extension);
                    File.WriteAllBytes(file, new byte[size]);
                    s.Tap("buttonUploadFileApplicant");
                    s.Pick(file);
                    Assert.True(s.Until(() => AndroidHost.Toasts.Contains(message)), message);
                    File.Delete(file);
                }
                // None of the refused files reaches the server, and no permission request is left
                // pending.
                lock (s.Server.Store)
                    Assert.Null(account.ApplicantCV);
                Assert.Null(AndroidHost.PendingPermissions);
            }
        }

        [Fact]
        public void PagerAddsAndRemovesTheSpouseAndChildrenTabsAtTheirPositions()
        {
            using (var s = new Session())
            {
                OnTabs(s);
                var adapter = (MyPagerAdapter)((ViewPager)s.View("viewpager")).Adapter;
                AndroidHost.RunOnUi(() =>
                {
                    // a single applicant with no children: both tabs out
                    Assert.Equal(2, adapter.Count);
                    Assert.IsType<Contact>(adapter.GetItem(1));
                    // Removing a spouse tab that is not there leaves the count at 2.
                    adapter.RemoveSpouseFragment(null);
                    Assert.Equal(2, adapter.Count);

                    // The child tab goes in ahead of Contact, at index 1.
                    adapter.AddChildFragment();
                    Assert.Equal(3, adapter.Count);
                    Assert.IsType<Child>(adapter.GetItem(1));
                    // The spouse tab goes in at index 1, ahead of the child. A second add keeps
                    // one copy, so Count and Fragments both stay at 4.
                    adapter.AddSpouseFragment();
                    adapter.AddSpouseFragment();
                    Assert.Equal(4, adapter.Count);
                    Assert.Equal(4, adapter.Fragments.Count);
                    Assert.IsType<SpouseInfo>(adapter.GetItem(1));
                    Assert.IsType<Child>(adapter.GetItem(2));

                    // Removing the child and then the spouse moves Contact back to index 2 and
                    // then to index 1.
                    adapter.RemoveChildFragment(null);
                    Assert.Equal(3, adapter.Count);
                    Assert.IsType<Contact>(adapter.GetItem(2));
                    adapter.RemoveSpouseFragment(null);
                    Assert.Equal(2, adapter.Count);
                    Assert.IsType<Contact>(adapter.GetItem(1));
                });
                s.Tap("LinearLayout4");
                Assert.True(s.Until(() => s.Shown("btn_save_contact")));
            }
        }
    }
}
