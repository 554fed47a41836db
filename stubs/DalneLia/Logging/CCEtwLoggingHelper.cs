// Stand-in for DalneLia.Logging, a library of the maker's that this repo does not hold.
using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace DalneLia.Logging
{
    public static class CCEtwLoggingHelper
    {
        /// <summary>
        /// Sends every log entry of the process, from Trace up, to a file named after the app
        /// under the user's local application data.
        /// </summary>
        public static void SetupLoggingConfiguration(string appName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName, "Logs");
            var file = new FileTarget("file")
            {
                FileName = Path.Combine(folder, appName + ".log"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}",
            };
            var configuration = new LoggingConfiguration();
            configuration.AddRule(LogLevel.Trace, LogLevel.Fatal, file);
            LogManager.Configuration = configuration;
        }
    }
}
