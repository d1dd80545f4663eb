/*
 * Checks messaging and error logging from the app to a Session's server store. A push with a title
 * and body adds a notification with that text. A push with both null adds no notification and
 * writes one error log entry instead. A refreshed token is saved on the account that is logged in.
 * Uncaught Java exceptions reach the error log both before and after login. Every read of the
 * store's contents happens under a lock on the store, as the Steps helpers also do.
 */
using System.Diagnostics;
using System.Linq;
using Android.App;
using Evnonor.Example;
using Xunit;
using static Evnonor.Tests.Steps;

namespace Evnonor.Tests
{
    public class MessagingTests
    {
        [Fact]
        public void PushBecomesANotificationAndATokenReachesTheServerWhenLoggedIn()
        {
            using (var s = new Session())
            {
                var store = s.Server.Store;
                s.Push("Evnonor", "Your photo was checked");
                var notification = AndroidHost.Notifications.Last();
                Assert.Equal("Your photo was checked", notification.ContentText);

                // a data message has no notification part: nothing shown, the failure logged
                s.Push(null, null);
                Assert.Same(notification, AndroidHost.Notifications.Last());
                // Single() requires exactly one entry, so the first push, which did show a
                // notification, logged nothing.
                lock (store) Assert.Equal("MyFirebaseMessagingService OnMessageReceived", store.ErrorLogs.Single().Entry.Title);

                var account = Account(s);
                LogIn(s, account);
                AndroidHost.RefreshToken("token-1");
                // The token is checked through Until rather than once, because it need not be on
                // the account yet when RefreshToken returns.
                Assert.True(s.Until(() => { lock (store) return account.PushToken == "token-1"; }));
            }
        }

        [Fact]
        public void ErrorsAreLoggedWithAndWithoutALogin()
        {
            using (var s = new Session())
            {
                var store = s.Server.Store;
                // The app's default uncaught-exception handler is called directly on the UI thread
                // with a null thread, instead of crashing anything.
                var handler = Java.Lang.Thread.DefaultUncaughtExceptionHandler;
                AndroidHost.RunOnUi(() => handler.UncaughtException(null, new Java.Lang.Throwable("crash before login")));
                Assert.True(s.Until(() => { lock (store) return store.ErrorLogs.Count == 1; }));

                var account = Account(s);
                LogIn(s, account);
                AndroidHost.RunOnUi(() => handler.UncaughtException(null, new Java.Lang.Throwable("crash after login")));
                Assert.True(s.Until(() => { lock (store) return store.ErrorLogs.Count == 2; }));
                lock (store)
                {
                    var before = store.ErrorLogs[0];
                    var after = store.ErrorLogs[1];
                    // Unique 0 marks the entry made with no login; the entry made after login
                    // carries the account's Unique.
                    Assert.Equal(0, before.Unique);
                    Assert.Equal("crash before login", before.Entry.Message);
                    Assert.Equal(account.Unique, after.Unique);
                    Assert.Equal("crash after login", after.Entry.Message);
                    Assert.Equal("MainApplication uncaught exception", after.Entry.Title);
                    Assert.Equal(TraceEventType.Error, after.Entry.Severity);
                    // The entry must also carry device details, so an empty Manufactures field
                    // fails the test.
                    Assert.False(string.IsNullOrEmpty(after.Entry.Manufactures));
                }
            }
        }
    }
}
