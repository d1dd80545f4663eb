/*
 * Sends Java exceptions that nothing caught to the remote error log. UncaughtException builds a
 * LogEntryNet from the throwable's message and stack trace and passes it to Proxy.LogError.
 */
using System.Collections.Generic;
using DalreNia.LogError;
using Evnonor.Droid.Global;

namespace Evnonor.Droid
{
    /// <summary>
    /// Logs the exceptions that no one catches on a Java thread
    /// </summary>
    public class MynewUncaughtExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
    {
        public void UncaughtException(Java.Lang.Thread t, Java.Lang.Throwable e)
        {
            var log = new LogEntryNet()
            {
                ProcessName = "Evnonor app",
                Title = "MainApplication uncaught exception",
                Message = e.Message
            };

            // The message is stored again under "Ex" next to the stack trace, the same layout the
            // SpouseInfo error logs use.
            log.ExtendedProperties = new Dictionary<string, object>
            {
                { "Ex", e.Message },
                { "StackTrace", e.StackTrace }
            };

            Proxy.LogError(log);
        }
    }
}
