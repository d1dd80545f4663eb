/*
 * Checks what the start page shows after the version check. With no update due, login and register
 * appear. A mandatory update replaces them with its dialog. A server that cannot be reached gives
 * the no-connection dialog with a try-again button.
 */
using Evnonor.Droid;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class StartTests
    {
        [Fact]
        public void VersionCheckShowsLoginRegisterMandatoryUpdateOrNoConnection()
        {
            // Latest and must-update codes of 1 leave the start page usable, with no try-again
            // button.
            using (var s = new Session(latestVersion: 1, mustUpdate: 1))
            {
                Assert.True(s.Shown("btn_menubar_login"));
                Assert.True(s.Shown("btnRegister"));
                Assert.False(s.Shown("btnProxy_startpage_tryagain"));

                // The store's codes are changed and the app is restarted, so that the version
                // check runs again and now reports a mandatory update.
                s.Server.Store.LatestVersionCode = 3;
                s.Server.Store.MustUpdateVersionCode = 2;
                s.Restart();
                Assert.Equal(Str(Resource.String.NewVersionMandatory), s.Text("txtDialogTitle"));
                Assert.False(s.Shown("btn_menubar_login"));

                // The API is pointed at port 1 on the loopback address, where no answer is
                // expected, so the check ends in the no-connection dialog.
                MainApplication.PATH_API = "http://127.0.0.1:1/api";
                s.Restart();
                Assert.Equal(Str(Resource.String.ProxyErrorInternetLong), s.Text("txtDialogTitle"));
                Assert.True(s.Shown("btnProxy_startpage_tryagain"));
            }
        }
    }
}
