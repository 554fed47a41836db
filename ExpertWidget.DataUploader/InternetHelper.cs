/*
 * Checks internet reach and fetches an expiration setting online. CheckIfInternetIsAvailable
 * probes the test URLs in turn. CheckIfIsExpriedFromInternet downloads the expiration file through
 * ReadStringFromOnlineFile with retries, stores its Expired value as the only row of the
 * expiration table, and updates the passed Expiration object with the refresh and expiry results.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Threading;
using Utility.Logger;

namespace ExpertWidget.DataUploader.Internet
{
    class InternetHelper
    {
        /// <summary>
        /// Returns true on the first URL that answers within 10 seconds. Any exception, including
        /// error status codes that GetResponse throws as WebException, moves on to the next URL,
        /// and false is returned only when all of them fail.
        /// </summary>
        public static bool CheckIfInternetIsAvailable()
        {
            foreach (var url in Constant.TEST_URLS)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.KeepAlive = false;
                    request.Timeout = 10000;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        // IndexOf reports the URL's position in the list, and gives the first
                        // match if the URL appears twice.
                        Logger.Log(Logger.LogType.Info, "CheckIfInternetIsAvailable", Constant.TEST_URLS.IndexOf(url).ToString() + " Internet connectivity test passed!");
                        return true;
                    }
                }
                catch
                {

                }
            }
            Logger.Log(Logger.LogType.Warn, "CheckIfInternetIsAvailable", "Internet connectivity test failed, process will be terminated.");
            return false;
        }

        public static bool CheckIfIsExpriedFromInternet(Expiration exp, long nowDate)
        {

            // DownloadFile writes to EXPIRY_PATH, so its parent folder is created first, and
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(Directory.GetParent((Constant.EXPIRY_PATH)).FullName);
            // Allows five attempts in all with one-second pauses between them. retryTimes goes 5,
            // 4, 3, 2, 1, and the fifth failure brings it to 0 and rethrows the last exception
            // without a further pause.
            int retryTimes = 5;
            string onlineContent;
            while (true)
            {
                try
                {
                    onlineContent = ReadStringFromOnlineFile(Constant.ONLINE_EXPIRED_CONFIG_PATH, Constant.EXPIRY_PATH);
                    break;
                }
                catch
                {
                    retryTimes--;
                    if (retryTimes == 0)
                    {
                        throw;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                }
            }

            ExpirationFromJson expJs = JsonConvert.DeserializeObject<ExpirationFromJson>(onlineContent);
            // Refresh is taken as days and converted to seconds, so Refresh 7 gives 7 * 86400 =
            // 604800.
            exp.RefreshDuration = expJs.Refresh * (long)TimeSpan.FromDays(1).TotalSeconds;
            exp.RefreshDate = nowDate;

            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_EXPIRATIONDATE +
                                                            "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," +
                                                            "[" + Constant.COLUMN_EXPIRATIONDATE + "] INTEGER NOT NULL )");

            // Clearing the table before the insert keeps a single expiration row in it.
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DELETE FROM " + Constant.TABLE_EXPIRATIONDATE);

            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                "INSERT INTO " + Constant.TABLE_EXPIRATIONDATE +
                                                "(" + Constant.COLUMN_EXPIRATIONDATE + ") VALUES( " + Constant.ADD_VALUE_1 + ")",
                                                expJs.Expired);

            // Equal values count as expired, and Expired must use the same units as nowDate for
            // the comparison to hold.
            if (nowDate >= expJs.Expired)
            {
                Logger.Log(Logger.LogType.Info, "CheckIfIsExpriedFromInternet", "Download expiration file succeeded. Result = " + expJs.Expired.ToString());
                exp.IsExpiredFlag = true;
                return true;
            }

            Logger.Log(Logger.LogType.Info, "CheckIfIsExpriedFromInternet", "Download expiration file succeeded. Result = " + expJs.Expired.ToString());
            exp.IsExpiredFlag = false;
            return false;
        }

        /// <summary>
        /// Downloads to the local path, reads the whole file as text and then deletes it. A
        /// download failure is logged with its message and replaced by a plain Exception, which the
        /// retry loop in CheckIfIsExpriedFromInternet catches.
        /// </summary>
        private static string ReadStringFromOnlineFile(string onlieFilePath, string localFilePath)
        {
            WebClient webClient = new WebClient();
            try
            {
                webClient.DownloadFile(onlieFilePath, localFilePath);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogType.Warn, "ReadStringFromOnlineFile", "Download online file failed. Message: " + e.Message.ToString());
                throw new Exception("Can't download online file.");
            }

            string lines = File.ReadAllText(localFilePath);
            File.Delete(localFilePath);

            return lines;
        }
    }
}
