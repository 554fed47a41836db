/*
 * Detects whether another instance is already running by creating a named mutex per machine, user
 * and entry assembly. The mutex stays in a static field until ReleaseMutex disposes it.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace ExpertWidget.UI.Utilities
{
    public static class ApplicationHelper
    {
        #region Fields
        private static Mutex? _mutex;
        #endregion

        #region Methods
        public static bool IsFirstTimeLaunch(string? uniqueName = null)
        {
            string assemblyName = System.IO.Path.GetFileName(
                Assembly.GetEntryAssembly().GetName().Name);
            if (uniqueName == null)
                uniqueName = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}_{1}_{2}",
                    Environment.MachineName,
                    Environment.UserName,
                    assemblyName);

            // The out flag is true only if this call created the mutex, so a second process using
            // the same name gets false.
            _mutex = new Mutex(true, uniqueName, out var firstTimeLaunchInstance);
            return firstTimeLaunchInstance;
        }

        public static void ReleaseMutex() => _mutex?.Dispose();
        #endregion
    }
}
