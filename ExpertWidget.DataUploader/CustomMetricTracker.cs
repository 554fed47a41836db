/*
 * Turns usage rows stored in the local database into Application Insights metrics. Each method
 * first creates its table if it is missing, so the read works on a fresh database. It then reads
 * the rows and counts them per enum value, except launch durations, which are sent one per row. It
 * sends one metric per non-zero count through TelemetryHelper and drops the table so the next
 * upload starts from nothing. Main calls the four methods in turn after configuring the client and
 * only flushes afterwards, so the tables are already gone when the metrics leave the buffer.
 */
using Microsoft.ApplicationInsights;
using System;

namespace ExpertWidget.DataUploader
{
    internal class CustomMetricTracker
    {
        public static void TrackMetricFnKeyCount(TelemetryClient telemetryClient)
        {
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                            "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_FNKEYCOUNT
                                                            + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                            + "[" + Constant.COLUMN_FNKEYID + "] INTEGER NOT NULL, "
                                                            + "[" + Constant.COLUMN_SETTINGTYPEID + "] INTEGER NOT NULL )");

            // Two columns are read, so value[0] is the FnKeyId and value[1] the SettingTypeId of
            // one row.
            var values = DbHelper.ReadIntsFromDb(Constant.DB_PATH, Constant.TABLE_FNKEYCOUNT, Constant.COLUMN_FNKEYID, Constant.COLUMN_SETTINGTYPEID, "");

            // A 4 by 12 grid sized from the enum member counts, indexed by the enums' default
            // 0-based values.
            int[,] countArray = new int[Enum.GetNames(typeof(DataEnums.FnKeyId)).Length, Enum.GetNames(typeof(DataEnums.SettingTypeId)).Length];

            foreach (var value in values)
            {
                int i = value[0], j = value[1];

                // Ids beyond the enum ranges are skipped rather than overflowing the grid, e.g. a
                // row with FnKeyId 4 when only four keys exist.
                if (i < Enum.GetNames(typeof(DataEnums.FnKeyId)).Length && j < Enum.GetNames(typeof(DataEnums.SettingTypeId)).Length)
                {
                    countArray[i, j]++;
                }
            }

            foreach (DataEnums.FnKeyId fnKeyId in Enum.GetValues(typeof(DataEnums.FnKeyId)))
            {
                foreach (DataEnums.SettingTypeId settingTypeId in Enum.GetValues(typeof(DataEnums.SettingTypeId)))
                {
                    if (!countArray[(int)fnKeyId, (int)settingTypeId].Equals(0))
                    {
                        // Example: three rows of (1, 1) give a FnKeyCount metric named Fn2 with
                        // sum 3 and operation id URL.
                        TelemetryHelper.TrackCustomMetric(telemetryClient, Constant.METRIC_FNKEYCOUNT, fnKeyId.ToString(), countArray[(int)fnKeyId, (int)settingTypeId], settingTypeId.ToString());
                    }
                }
            }

            // Dropping rather than deleting rows means the CREATE at the start of the next run
            // rebuilds the table empty.
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_FNKEYCOUNT);
        }

        public static void TrackMetricSettingTypeCount(TelemetryClient telemetryClient)
        {
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                            "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_FUNCTIONSETTING
                                                            + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                            + "[" + Constant.COLUMN_FNKEYID + "] INTEGER NOT NULL, "
                                                            + "[" + Constant.COLUMN_SETTINGTYPEID + "] INTEGER NOT NULL )");

            // Only the SettingTypeId column is read; value[0] holds it for each row.
            var values = DbHelper.ReadIntsFromDb(Constant.DB_PATH, Constant.TABLE_FUNCTIONSETTING, Constant.COLUMN_SETTINGTYPEID, "", "");

            int[] countArray = new int[Enum.GetNames(typeof(DataEnums.SettingTypeId)).Length];

            foreach (var value in values)
            {
                if (value[0] < Enum.GetNames(typeof(DataEnums.SettingTypeId)).Length)
                {
                    countArray[value[0]]++;
                }
            }

            foreach (DataEnums.SettingTypeId settingTypeId in Enum.GetValues(typeof(DataEnums.SettingTypeId)))
            {
                if (!countArray[(int)settingTypeId].Equals(0))
                {
                    // No sub-property is passed, so TelemetryHelper leaves the metric's operation
                    // id unset.
                    TelemetryHelper.TrackCustomMetric(telemetryClient, Constant.METRIC_SETTINGTYPECOUNT, settingTypeId.ToString(), countArray[(int)settingTypeId]);
                }
            }

            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_FUNCTIONSETTING);
        }

        public static void TrackMetricAPPLaunch(TelemetryClient telemetryClient)
        {
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                            "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_APPLAUNCH
                                                            + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                            + "[" + Constant.COLUMN_NAME + "] VARCHAR(100) NOT NULL, "
                                                            + "[" + Constant.COLUMN_MINUTEDURATION + "] REAL NOT NULL )");

            var values = DbHelper.ReadRealsFromDb(Constant.DB_PATH, Constant.TABLE_APPLAUNCH, Constant.COLUMN_MINUTEDURATION, "", "");

            foreach (var value in values)
            {
                double minuteDuration = value[0];

                // Each stored launch becomes its own metric with the minute duration as the sum,
                // e.g. rows 2.5 and 10 send two metrics, not one total of 12.5.
                TelemetryHelper.TrackCustomMetric(telemetryClient, Constant.METRIC_APPLAUNCH, Constant.COLUMN_MINUTEDURATION, minuteDuration);
            }

            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_APPLAUNCH);
        }

        public static void TrackMetricAPPLanguage(TelemetryClient telemetryClient)
        {
            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH,
                                                "CREATE TABLE IF NOT EXISTS " + Constant.TABLE_APPLANGUAGE
                                                + "( [" + Constant.COLUMN_INDEX + "] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,"
                                                + "[" + Constant.COLUMN_LANGUAGE + "] INTEGER NOT NULL )");

            var values = DbHelper.ReadIntsFromDb(Constant.DB_PATH, Constant.TABLE_APPLANGUAGE, Constant.COLUMN_LANGUAGE, "", "");

            int[] countArray = new int[Enum.GetNames(typeof(DataEnums.LanguageId)).Length];

            foreach (var value in values)
            {
                // Language ids index the 14-slot array directly, so value 13 counts as Arabic and
                // 14 or higher is skipped.
                if (value[0] < Enum.GetNames(typeof(DataEnums.LanguageId)).Length)
                {
                    countArray[value[0]]++;
                }
            }

            // Only languages seen at least once are sent.
            foreach (DataEnums.LanguageId languageId in Enum.GetValues(typeof(DataEnums.LanguageId)))
            {
                if (!countArray[(int)languageId].Equals(0))
                {
                    TelemetryHelper.TrackCustomMetric(telemetryClient, Constant.METRIC_APPLANGUAGE, languageId.ToString(), countArray[(int)languageId]);
                }
            }

            DbHelper.ExecuteNonQueryCommandToDb(Constant.DB_PATH, "DROP TABLE IF EXISTS " + Constant.TABLE_APPLANGUAGE);
        }
    }
}
