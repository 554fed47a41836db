/*
 * Records usage statistics in a local SQLite database under the user's profile: session length,
 * the chosen UI language, and the setting type assigned to an Fn key. All state is static, so the
 * whole process shares one timer and its gate flags. Each recording method does nothing on ARM
 * platforms or once the Expiration table has marked collection expired. Each write opens its own
 * connection, creates its table if needed, refuses new rows once the table holds a million, and
 * silently drops any SQLite error. UserDataTimerEnd leaves startedFlag set, so a second start
 * throws unless SetStartFlag(false) is called first.
 */
using System;
using System.Data;
using ExpertWidget.Global;
using ExpertWidget.Utility.Logger;
using Microsoft.Data.Sqlite;

namespace ExpertWidget.Utility.DataCollector
{
    public class DataCollector
    {
        // DB Connection Path
        static readonly string _dbPath =
            Environment.ExpandEnvironmentVariables(@"Data Source=%USERPROFILE%"
                + @"\AppData\Local\BRIVERIA\BRIVERIABusinessUtility\UserData.db");

        /// <summary>
        /// Local wall-clock time at which the session started. It is meaningful only while
        /// startedFlag is true.
        /// </summary>
        private static DateTime time_start;
        /// <summary>
        /// Set by the first successful start, and cleared only through SetStartFlag.
        /// </summary>
        private static bool startedFlag = false;
        /// <summary>
        /// Holds the last IsExpiredFlag read from the database. If the Expiration table is missing,
        /// the SqliteException is swallowed and the flag keeps its previous value.
        /// </summary>
        private static bool expiredFlag = false;
        /// <summary>
        /// Computed once at type initialization: true when the platform string contains "ARM" in
        /// any letter case, for example "arm64".
        /// </summary>
        private static bool isArmFlag = Constant.CURRENT_PLATFORM.IndexOf(
            "ARM",
            StringComparison.OrdinalIgnoreCase
        ) >= 0;
        /// <summary>
        /// Stored as its integer value, so English is 0 and Arabic is 13. Reordering or inserting
        /// members would change the meaning of rows already written.
        /// </summary>
        private enum LanguageId
        {
            English,
            TraditionalChinese,
            SimplifiedChinese,
            Russian,
            French,
            German,
            Spanish,
            Italian,
            Dutch,
            Indonesian,
            Japanese,
            Korean,
            Thai,
            Arabic
        };

        /// <summary>
        /// Stored as its integer value, from Path as 0 through Overdrive as 11. The same ordering
        /// rule applies as for LanguageId.
        /// </summary>
        private enum SettingTypeId
        {
            Path, 
            URL, 
            App, 
            None, 
            StatusLight, 
            PrivacyPanel, 
            BT, 
            WiFi, 
            PowerScheme, 
            Mobile, 
            BacklightControl, 
            Overdrive
        };

        /// <summary>
        /// Starts the session timer once per process unless startedFlag is cleared. Calling it
        /// again while the flag is set throws InvalidOperationException.
        /// </summary>
        public static void UserDataTimerStart()
        {
            if (isArmFlag) {
                Logger.Logger.Log(Logger.Logger.LogType.Info, "PlatformCheck",
                    "Platform is " + Constant.CURRENT_PLATFORM +
                    ", so the flag is " + isArmFlag.ToString());
                return;
            }

            // Refreshes expiredFlag from the database before deciding whether to start. Other
            // calls rely on this value and do not re-read it.
            CheckIfExpired();
            if (expiredFlag) return;

            if (!startedFlag)
            {
                time_start = DateTime.Now;
                startedFlag = true;
            }
            else
            {
                throw new InvalidOperationException("Timer already started!");
            }
        }

        /// <summary>
        /// Stores the elapsed minutes since the start as one APPLaunch row. It does nothing if the
        /// timer was never started.
        /// </summary>
        public static void UserDataTimerEnd()
        {
            if (isArmFlag || expiredFlag) return;

            if (startedFlag)
            {
                // Fractional minutes, for example 90 seconds gives 1.5.
                double time_diff = (DateTime.Now - time_start).TotalMinutes;
                try {
                    using (var connection = new SqliteConnection(_dbPath))
                    {
                        connection.Open();
                        // Applies in seconds to commands created from this connection afterwards,
                        // which covers all three commands below.
                        connection.DefaultTimeout = 5;

                        // create table
                        using (var cmd = connection.CreateCommand())
                        {
                            cmd.CommandText =
                            @"
                            CREATE TABLE IF NOT EXISTS APPLaunch(
                            [Index] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            [Name] VARCHAR(100) NOT NULL,
                            [MinuteDuration] REAL NOT NULL
                        )";
                            cmd.ExecuteNonQuery();
                        }

                        // check table length
                        using (var query = connection.CreateCommand())
                        {
                            query.CommandText =
                            @"
                            SELECT COUNT(*)
                            FROM APPLaunch
                            ";
                            using (var reader = query.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // COUNT(*) yields one row. At 1,000,000 rows the thrown
                                    // SqliteException is caught by the outer handler, so the
                                    // insert is silently skipped.
                                    if (reader.GetInt32(0) >= 1000000)
                                    {
                                        throw new SqliteException("Already" +
                                            " reached the limit.", 1);
                                    }
                                }
                            }
                        }

                        // insert data
                        using (var cmd = connection.CreateCommand())
                        {
                            // The name is the literal 'ExpertWidget'; only the duration is passed
                            // as a parameter.
                            cmd.CommandText =
                            @"
                                INSERT INTO APPLaunch(Name, MinuteDuration) VALUES(" +
                                @"'ExpertWidget', @timeResult
                            )";
                            // Rounded to four decimal places, for example 1.234567 minutes becomes
                            // 1.2346.
                            time_diff = Math.Round(time_diff, 4);
                            cmd.Parameters.AddWithValue("@timeResult", time_diff);

                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (SqliteException) {}
            }
        }

        /// <summary>
        /// Records the UI culture as a LanguageId integer in APPLanguage. Matching is exact and
        /// case-sensitive, so "en-us", an unlisted culture, or null is recorded as English.
        /// </summary>
        public static void UserDataSetLanguage(string currentLCID)
        {
            if (isArmFlag || expiredFlag) return;

            LanguageId langID;
            switch (currentLCID)
            {
                case "en-US":
                    langID = LanguageId.English;
                    break;
                case "zh-TW":
                    langID = LanguageId.TraditionalChinese;
                    break;
                case "zh-CN":
                    langID = LanguageId.SimplifiedChinese;
                    break;
                case "ru-RU":
                    langID = LanguageId.Russian;
                    break;
                case "fr-FR":
                    langID = LanguageId.French;
                    break;
                case "de-DE":
                    langID = LanguageId.German;
                    break;
                case "es-ES":
                    langID = LanguageId.Spanish;
                    break;
                case "it-IT":
                    langID = LanguageId.Italian;
                    break;
                case "nl-NL":
                    langID = LanguageId.Dutch;
                    break;
                case "id-ID":
                    langID = LanguageId.Indonesian;
                    break;
                case "ja-JP":
                    langID = LanguageId.Japanese;
                    break;
                case "ko-KR":
                    langID = LanguageId.Korean;
                    break;
                case "th-TH":
                    langID = LanguageId.Thai;
                    break;
                case "ar-AE":
                    langID = LanguageId.Arabic;
                    break;
                default:
                    langID = LanguageId.English;
                    break;
            }

            // The enum position becomes the stored value, for example "ja-JP" gives 10.
            int id = (int)langID;
            try
            {
                using (var connection = new SqliteConnection(_dbPath))
                {
                    connection.Open();
                    connection.DefaultTimeout = 5;

                    // create table
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText =
                        @"
                        CREATE TABLE IF NOT EXISTS APPLanguage(
                        [Index] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [Language] INTEGER NOT NULL
                    )";
                        cmd.ExecuteNonQuery();
                    }

                    // check table length
                    using (var query = connection.CreateCommand())
                    {
                        query.CommandText =
                        @"
                        SELECT COUNT(*)
                        FROM APPLanguage
                        ";
                        using (var reader = query.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Same one-million-row cap as the launch table, and it likewise
                                // ends in a silent skip.
                                if (reader.GetInt32(0) >= 1000000)
                                {
                                    throw new SqliteException("Already" +
                                       " reached the limit.", 1);
                                }
                            }
                        }
                    }

                    // insert data
                    using (var cmd = connection.CreateCommand())
                    {
                        // The value goes in as a parameter; the Index column fills itself through
                        // AUTOINCREMENT.
                        cmd.CommandText =
                        @"
                            INSERT INTO APPLanguage(Language) VALUES(" +
                            @" @LangID
                        )";
                        cmd.Parameters.AddWithValue("@LangID", id);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException){}
        }

        /// <summary>
        /// Records which setting type was assigned to an Fn key. fnXKey is stored as given, without
        /// a range check. Both "file" and "folder" map to Path, and any unknown or null string maps
        /// to None, which is 3.
        /// </summary>
        public static void UserDataSetFnKey(int fnXKey, string selectedFunc)
        {
            if (isArmFlag || expiredFlag) return;

            SettingTypeId function = new SettingTypeId();
            switch (selectedFunc)
            {
                case "file":
                case "folder":
                    function = SettingTypeId.Path;
                    break;
                case "url":
                    function = SettingTypeId.URL;
                    break;
                case "app":
                    function = SettingTypeId.App;
                    break;
                case "None":
                    function = SettingTypeId.None;
                    break;
                case "ConfLedService":
                    function = SettingTypeId.StatusLight;
                    break;
                case "PrivacyPanel":
                    function = SettingTypeId.PrivacyPanel;
                    break;
                case "BTController":
                    function = SettingTypeId.BT;
                    break;
                case "WIFIController":
                    function = SettingTypeId.WiFi;
                    break;
                case "PowerScheme":
                    function = SettingTypeId.PowerScheme;
                    break;
                case "MobileController":
                    function = SettingTypeId.Mobile;
                    break;
                case "MiniLED":
                    function = SettingTypeId.BacklightControl;
                    break;
                case "OverDrive":
                    function = SettingTypeId.Overdrive;
                    break;
                default:
                    function = SettingTypeId.None;
                    break;
            }

            // For example "MiniLED" gives BacklightControl, stored as 10.
            int functionId = (int)function;
            try
            {
                using (var connection = new SqliteConnection(_dbPath))
                {
                    connection.Open();
                    connection.DefaultTimeout = 5;

                    // create table
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText =
                        @"
                        CREATE TABLE IF NOT EXISTS FunctionSetting(
                        [Index] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [FnKeyId] INTEGER NOT NULL,
                        [SettingTypeId] INTEGER NOT NULL
                    )";
                        cmd.ExecuteNonQuery();
                    }

                    // check table length
                    using (var query = connection.CreateCommand())
                    {
                        query.CommandText =
                        @"
                        SELECT COUNT(*)
                        FROM FunctionSetting
                        ";
                        using (var reader = query.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Same one-million-row cap, so the row is silently skipped once
                                // the table is full.
                                if (reader.GetInt32(0) >= 1000000)
                                {
                                    throw new SqliteException("Already" +
                                        " reached the limit.", 1);
                                }
                            }
                        }
                    }

                    // insert data
                    using (var cmd = connection.CreateCommand())
                    {
                        cmd.CommandText =
                        @"
                            INSERT INTO FunctionSetting(FnKeyId, SettingTypeId) VALUES(" +
                        @"@FnXKey, @FuncID
                        )";
                        // Both values are bound as parameters rather than concatenated into the
                        // SQL text.
                        cmd.Parameters.AddWithValue("@FnXKey", fnXKey);
                        cmd.Parameters.AddWithValue("@FuncID", functionId);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException) {}
        }
        
        /// <summary>
        /// Reads every IsExpiredFlag row in Expiration, and the last row read wins. Any nonzero
        /// integer counts as expired. With no rows, or on a SQLite error, expiredFlag keeps its
        /// previous value.
        /// </summary>
        public static void CheckIfExpired() {
            try {
                using (var connection = new SqliteConnection(_dbPath))
                {
                    connection.Open();
                    connection.DefaultTimeout = 5;

                    using (var query = connection.CreateCommand())
                    {
                        query.CommandText =
                        @"
                        SELECT IsExpiredFlag
                        FROM Expiration
                        ";
                        using (var reader = query.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                expiredFlag = Convert.ToBoolean(reader.GetInt32(0));
                            }
                        }
                    }
                }
            }
            catch (SqliteException) {}
        }

        /// <summary>
        /// Lets callers clear startedFlag so UserDataTimerStart can run again. It does not touch
        /// time_start.
        /// </summary>
        public static void SetStartFlag(bool flag) {
            startedFlag = flag;
        }
    }
}
