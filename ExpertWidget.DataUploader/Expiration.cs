/*
 * Decides on each run whether the uploader may proceed. It combines a one-row Expiration table,
 * the online expiry check in InternetHelper and an optional fixed ExpirationDate. The stored row
 * holds a flag, a refresh duration and a refresh date in seconds; when the cached result has aged
 * past its duration, the online answer is written back with the current time. Failing to reach the
 * online config counts as expired for that run and advances a failure counter kept in the
 * RefreshDate column. A returned true makes Main stop before any telemetry is sent.
 */
using ExpertWidget.DataUploader.Internet;
using Utility.Logger;
using System;

namespace ExpertWidget.DataUploader
{
    /// <summary>
    /// In-memory copy of the Expiration row; RefreshDate normally holds a seconds timestamp but,
    /// after UpdateCantReachCdnTimes, a count of failed downloads.
    /// </summary>
    public class Expiration
    {
        public bool IsExpiredFlag { get; set; }
        public long RefreshDuration { get; set; }
        public long RefreshDate { get; set; }
    }

    internal class ExpirationChecker
    {
        /// <summary>
        /// nowDate is in seconds since 1970, as computed in Main; true means the caller must stop.
        /// </summary>
        public static bool CheckIfIsExpired(long nowDate)
        {
            Expiration expiration = new Expiration();

            try
            {
                // Only the first row is used; with no rows the defaults false, 0 and 0 remain,
                // which sends the check online below.
                foreach (var value in DbHelper.ReadLongsFromDb(Constant.DB_PATH, Constant.TABLE_EXPIRATION, Constant.COLUMN_ISEXPIREDFLAG, Constant.COLUMN_REFRESHDURATION, Constant.COLUMN_REFRESHDATE))
                {
                    expiration.IsExpiredFlag = Convert.ToBoolean(value[0]);
                    expiration.RefreshDuration = value[1];
                    expiration.RefreshDate = value[2];
                    break;
                }

                if (expiration.IsExpiredFlag)
                {
                    // A flagged result is trusted without going online while its refresh window is
                    // open, e.g. RefreshDate 1000, duration 86400 and now 50000 give 49000 <
                    // 86400. RefreshDate 0 marks a confirmed expiry and returns true on later
                    // runs.
                    if (nowDate - expiration.RefreshDate < expiration.RefreshDuration || expiration.RefreshDate == 0)
                    {
                        return true;
                    }

                    Expiration expiration_internet = new Expiration();
                    bool isExpired = true;

                    try
                    {
                        isExpired = InternetHelper.CheckIfIsExpriedFromInternet(expiration_internet, nowDate);
                    }
                    catch
                    {
                        // Not reaching the online config while flagged keeps the process stopped
                        // and advances the failure counter held in RefreshDate.
                        UpdateCantReachCdnTimes(expiration);
                        return true;
                    }

                    if (isExpired)
                    {
                        // A second expired answer after the first flagged one zeroes RefreshDate,
                        // which routes into the block below and makes the expiry stick through the
                        // check above.
                        expiration.RefreshDate = 0;
                    }
                    else
                    {
                        // update local database

                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DELETE FROM " + Constant.TABLE_EXPIRATION);
                        // The online answer cleared the expiry: the row is replaced with the flag
                        // and duration held in expiration_internet, stamped with now, and the run
                        // proceeds.
                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "INSERT INTO " + Constant.TABLE_EXPIRATION
                                                                            + "(" + Constant.COLUMN_ISEXPIREDFLAG + ", " + Constant.COLUMN_REFRESHDURATION + ", " + Constant.COLUMN_REFRESHDATE + ") "
                                                                            + "VALUES( " + Constant.ADD_VALUE_1 + ", " + Constant.ADD_VALUE_2 + ", " + Constant.ADD_VALUE_3 + ")",
                                                                            Convert.ToInt64(expiration_internet.IsExpiredFlag), expiration_internet.RefreshDuration, nowDate);

                        Logger.Log(Logger.LogType.Info, "Expired", "It's not expired anymore.");

                        return false;
                    }

                    // Persists the confirmed expiry as flag 1 with RefreshDate 0, after dropping
                    // the four usage tables so the data gathered so far is discarded rather than
                    // uploaded later.
                    if (expiration.RefreshDate == 0)
                    {
                        // Recreated if missing so the DELETE and INSERT below have a table to act
                        // on.
                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                            "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_EXPIRATION
                                                            + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                            + "[" + Constant.COLUMN_ISEXPIREDFLAG + "] INTEGER NOT NULL, "
                                                            + "[" + Constant.COLUMN_REFRESHDURATION + "] INTEGER NOT NULL, "
                                                            + "[" + Constant.COLUMN_REFRESHDATE + "] INTEGER NOT NULL )");

                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DELETE FROM " + Constant.TABLE_EXPIRATION);

                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_FNKEYCOUNT);
                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_FUNCTIONSETTING);
                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_APPLAUNCH);
                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_APPLANGUAGE);

                        DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "INSERT INTO " + Constant.TABLE_EXPIRATION
                                                                            + "(" + Constant.COLUMN_ISEXPIREDFLAG + ", " + Constant.COLUMN_REFRESHDURATION + ", " + Constant.COLUMN_REFRESHDATE + ") "
                                                                            + "VALUES( " + Constant.ADD_VALUE_1 + ", " + Constant.ADD_VALUE_2 + ", " + Constant.ADD_VALUE_3 + ")",
                                                                            Convert.ToInt64(expiration.IsExpiredFlag), expiration.RefreshDuration, expiration.RefreshDate);

                        Logger.Log(Logger.LogType.Warn, "Expired", "Checked IsExpired for twice, process will be terminated.");
                        return true;
                    }
                }

                // Reached only when the flag is clear. Refreshes once the window has passed, e.g.
                // RefreshDate 1000, duration 86400 and now 87400 give 86400 >= 86400; with no
                // stored row, 0 >= 0 also refreshes.
                if (nowDate - expiration.RefreshDate >= expiration.RefreshDuration)
                {
                    Expiration expiration_internet = new Expiration();
                    bool isExpired = false;

                    try
                    {
                        isExpired = InternetHelper.CheckIfIsExpriedFromInternet(expiration_internet, nowDate);
                    }
                    catch
                    {
                        UpdateCantReachCdnTimes(expiration);
                        return true;
                    }

                    // The in-memory flag, which decides the return at the end, takes the online
                    // answer; the stored row below takes its values from expiration_internet.
                    expiration.IsExpiredFlag = isExpired;

                    DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DELETE FROM " + Constant.TABLE_EXPIRATION);
                    DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "INSERT INTO " + Constant.TABLE_EXPIRATION
                                                                        + "(" + Constant.COLUMN_ISEXPIREDFLAG + ", " + Constant.COLUMN_REFRESHDURATION + ", " + Constant.COLUMN_REFRESHDATE + ") "
                                                                        + "VALUES( " + Constant.ADD_VALUE_1 + ", " + Constant.ADD_VALUE_2 + ", " + Constant.ADD_VALUE_3 + ")",
                                                                        Convert.ToInt64(expiration_internet.IsExpiredFlag), expiration_internet.RefreshDuration, nowDate);
                }

                // An optional fixed expiry timestamp in seconds; only the first row is read, and 0
                // means none.
                long customer_date = 0;
                foreach (var value in DbHelper.ReadLongsFromDb(Constant.DB_PATH, Constant.TABLE_EXPIRATIONDATE, Constant.COLUMN_EXPIRATIONDATE, "", ""))
                {
                    customer_date = value[0];
                    break;
                }

                // Once now reaches that date the run is marked expired, e.g. date 5000 and now
                // 5000 give 0 >= 0.
                if (customer_date != 0 && nowDate - customer_date >= 0)
                {
                    expiration.IsExpiredFlag = true;
                    DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                                "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_EXPIRATIONDATE
                                                                + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                                + "[" + Constant.COLUMN_EXPIRATIONDATE + "] INTEGER NOT NULL )");
                    DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DELETE FROM " + Constant.TABLE_EXPIRATION);
                    // Stores flag 1 with the duration and date read at the start of this call, so
                    // the next run enters the flagged branch above.
                    DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "INSERT INTO " + Constant.TABLE_EXPIRATION
                                                                        + "(" + Constant.COLUMN_ISEXPIREDFLAG + ", " + Constant.COLUMN_REFRESHDURATION + ", " + Constant.COLUMN_REFRESHDATE + ") "
                                                                        + "VALUES( " + Constant.ADD_VALUE_1 + ", " + Constant.ADD_VALUE_2 + ", " + Constant.ADD_VALUE_3 + ")",
                                                                        Convert.ToInt64(expiration.IsExpiredFlag), expiration.RefreshDuration, expiration.RefreshDate);
                }
            }
            catch
            {
                // Any exception thrown in the block above falls back to a direct online check; the
                // row is then appended without a DELETE, after the table is created if missing.
                Expiration expiration_internet = new Expiration();
                bool isExpired = false;

                try
                {
                    isExpired = InternetHelper.CheckIfIsExpriedFromInternet(expiration_internet, nowDate);
                }
                catch
                {
                    UpdateCantReachCdnTimes(expiration);
                    return true;
                }

                if (isExpired)
                {
                    expiration.IsExpiredFlag = true;
                }

                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                    "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_EXPIRATION
                                                    + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                    + "[" + Constant.COLUMN_ISEXPIREDFLAG + "] INTEGER NOT NULL, "
                                                    + "[" + Constant.COLUMN_REFRESHDURATION + "] INTEGER NOT NULL, "
                                                    + "[" + Constant.COLUMN_REFRESHDATE + "] INTEGER NOT NULL )");
                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "INSERT INTO " + Constant.TABLE_EXPIRATION
                                                                    + "(" + Constant.COLUMN_ISEXPIREDFLAG + ", " + Constant.COLUMN_REFRESHDURATION + ", " + Constant.COLUMN_REFRESHDATE + ") "
                                                                    + "VALUES( " + Constant.ADD_VALUE_1 + ", " + Constant.ADD_VALUE_2 + ", " + Constant.ADD_VALUE_3 + ")",
                                                                    Convert.ToInt64(expiration_internet.IsExpiredFlag), expiration_internet.RefreshDuration, nowDate);
            }

            // The normal and fallback paths both end here, and the in-memory flag alone decides
            // the result.
            if (expiration.IsExpiredFlag)
            {
                Logger.Log(Logger.LogType.Warn, "Expired", "Checked IsExpired for the first time, process will be terminated.");
                return true;
            }

            Logger.Log(Logger.LogType.Info, "Expired", "Evevrything looks fine when checking for expired check.");
            return false;
        }

        /// <summary>
        /// On a failed download, advances a failure counter kept in RefreshDate and stores it with
        /// flag 1 and duration 0. A timestamp (above 10) restarts the counter at 1, each later
        /// failure adds one, and the failure seen at 10 stores 0, the confirmed expiry the flagged
        /// branch returns on. While the counter is non-zero, duration 0 sends the next run online
        /// again, and a non-expired answer then rewrites the row.
        /// </summary>
        private static void UpdateCantReachCdnTimes(Expiration expiration)
        {
            if (expiration == null)
            {
                expiration.RefreshDate = 0;
            }

            if (expiration.RefreshDate > Constant.MAX_TRY_DOWNLOAD_EXPIRATION_TIMES)
            {
                expiration.RefreshDate = 1;
            }
            else if (expiration.RefreshDate == Constant.MAX_TRY_DOWNLOAD_EXPIRATION_TIMES)
            {
                expiration.RefreshDate = 0;
            }
            else
            {
                expiration.RefreshDate += 1;
            }

            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_EXPIRATION
                                                + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                + "[" + Constant.COLUMN_ISEXPIREDFLAG + "] INTEGER NOT NULL, "
                                                + "[" + Constant.COLUMN_REFRESHDURATION + "] INTEGER NOT NULL, "
                                                + "[" + Constant.COLUMN_REFRESHDATE + "] INTEGER NOT NULL )");
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DELETE FROM " + Constant.TABLE_EXPIRATION);
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "INSERT INTO " + Constant.TABLE_EXPIRATION
                                                                + "(" + Constant.COLUMN_ISEXPIREDFLAG + ", " + Constant.COLUMN_REFRESHDURATION + ", " + Constant.COLUMN_REFRESHDATE + ") "
                                                                + "VALUES( " + Constant.ADD_VALUE_1 + ", " + Constant.ADD_VALUE_2 + ", " + Constant.ADD_VALUE_3 + ")",
                                                                1L, 0L, expiration.RefreshDate);

            // The log reports 10 when the counter has just wrapped to 0.
            long num = expiration.RefreshDate == 0 ? 10 : expiration.RefreshDate;

            Logger.Log(Logger.LogType.Warn, "Expired", $"Can't reach CDN file for {num} times, process will be terminated.");
        }
    }
}
