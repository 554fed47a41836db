/*
 * Wraps one static NLog logger, created once in the static constructor, and sends each call to the
 * NLog level that matches the given LogType.
 */
using NLog;

namespace ExpertWidget.Utility.Logger
{
    class Logger
    {
        public enum LogType
        {
            Info,
            Warn,
            Error,
            Fatal
        }

        private static ILogger logger;

        static Logger()
        {
            logger = LogManager.GetCurrentClassLogger();
        }

        public static void Log(LogType type, string tag, string msg)
        {
            // A non-empty tag is put in brackets in front, e.g. tag "UrlChecker" and message "x"
            // give "[UrlChecker] x"; a null or empty tag leaves the message unchanged.
            string logMsg = string.IsNullOrEmpty(tag) ? msg : "[" + tag + "] " + msg;
            switch (type)
            {
                case LogType.Info: logger.Info(logMsg); break;
                case LogType.Warn: logger.Warn(logMsg); break;
                case LogType.Error: logger.Error(logMsg); break;
                case LogType.Fatal: logger.Fatal(logMsg); break;
                default: break;
            }
        }

    }
}
