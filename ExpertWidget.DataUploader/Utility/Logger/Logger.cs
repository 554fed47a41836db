/*
 * Thin wrapper that sends tagged messages to one NLog logger created in the static constructor.
 */
using NLog;

namespace Utility.Logger
{
    class Logger
    {
        public enum LogType
        {
            Info,
            Warn,
            Error,
        }

        static private NLog.ILogger logger;

        static Logger()
        {
            logger = LogManager.GetCurrentClassLogger();
        }

        public static void Log(LogType type, string tag, string msg)
        {
            // Tag "Expired" with message "x" gives "[Expired] x"; an empty or null tag logs the
            // message alone.
            string context = string.IsNullOrEmpty(tag) ? msg : $"[{tag}] {msg}";

            switch (type)
            {
                case LogType.Info:
                    logger.Info(context);
                    break;

                case LogType.Error:
                    logger.Error(context);
                    break;

                case LogType.Warn:
                    logger.Warn(context);
                    break;
            }
        }
    }
}
