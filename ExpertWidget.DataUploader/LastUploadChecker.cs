/*
 * Decides whether three days, as reckoned by Constant.SECONDS_PER_DAY, have passed since the
 * stored last upload time, and when they have, replaces that time with nowDate. A missing table is
 * created and seeded with nowDate, and that first run counts as due.
 */
using Microsoft.Data.Sqlite;
using Utility.Logger;

namespace ExpertWidget.DataUploader
{
    class LastUploadChecker
    {
        /// <summary>
        /// Returns false without writing anything when the gap is too short.
        /// </summary>
        public static bool CheckIfLastUploadIsOverThreeDays(long nowDate)
        {

            try
            {
                var listLastUploadTime = DbHelper.ReadLongsFromDb(Constant.DB_PATH, Constant.TABLE_LASTUPLOAD, Constant.COLUMN_LASTUPLOADTIME);

                // value ends as the first non-zero stored time, or 0 when the table is empty or
                // holds only zeros, in which case the gap is nowDate itself.
                long value = 0;
                foreach (var element in listLastUploadTime)
                {
                    value = element[0];
                    if (value != 0)
                    {
                        break;
                    }
                }

                // With SECONDS_PER_DAY = 86399, the limit is 259197. A gap of 259196 seconds is
                // still refused.
                if (nowDate - value < Constant.SECONDS_PER_DAY * 3)
                {
                    Logger.Log(Logger.LogType.Warn, "CheckLastUpload", "LastUpload isn't over 3 days, process will be terminated.");
                    return false;
                }

                // Deleting before the insert keeps a single row, so the next run reads this
                // nowDate.
                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DELETE FROM " + Constant.TABLE_LASTUPLOAD);

                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                    "INSERT INTO " + Constant.TABLE_LASTUPLOAD +
                                                    "(" + Constant.COLUMN_LASTUPLOADTIME + ") VALUES( " + Constant.ADD_VALUE_1 + ")",
                                                    nowDate);
            }
            catch (SqliteException e) when (e.SqliteErrorCode == SQLitePCL.raw.SQLITE_ERROR)
            {
                // As for a missing table; other errors, such as a locked database, reach the
                // caller.
                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_LASTUPLOAD +
                                                            "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT," +
                                                            "[" + Constant.COLUMN_LASTUPLOADTIME + "] INTEGER NOT NULL )");

                // After seeding, control falls through to the true result without any time
                // comparison.
                DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                    "INSERT INTO " + Constant.TABLE_LASTUPLOAD +
                                                    "(" + Constant.COLUMN_LASTUPLOADTIME + ") VALUES( " + Constant.ADD_VALUE_1 + ")",
                                                    nowDate);
            }

            Logger.Log(Logger.LogType.Info, "CheckLastUpload", "LastUpload is over 3 days.");
            return true;
        }
    }
}
