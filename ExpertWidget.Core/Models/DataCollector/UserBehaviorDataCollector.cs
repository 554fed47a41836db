/*
 * Records usage data in a per-user SQLite database: the session length in minutes, the chosen
 * language, and each function-key assignment. Each kind goes to its own table, created on first
 * write. Before each insert, a row-count check throws SqliteException once that table holds
 * 1,000,000 rows; the writer catches and logs it, so the row is dropped. A static expired flag,
 * loaded from the Expiration table only by UserDataTimerStart, turns every public writer into a
 * no-op once set. UserDataSetDefaultLanguage writes the current culture only when neither the
 * CustomerID nor the APPLaunch table exists yet.
 */
using System;
using System.Globalization;
using DalneLia.Sqlite;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models.DataCollector.Interface;
using Microsoft.Data.Sqlite;
using NLogger = NLog;

namespace ExpertWidget.Models.DataCollector
{
    /// <summary>
    /// This class is the implementation of user behavior collector for BRIVERIA Expert widget application.
    /// While user using widget functionality, this collector will record some user behavior to database.
    /// </summary>
    public class UserBehaviorDataCollector : IDataCollector
    {
        #region Readonly variables

        /// <summary>
        /// The max row count of each table in UserData.db is 1,000,000.
        /// </summary>
        private static readonly int _dbMaxRowCount = 1000000;

        /// <summary>
        /// Expanded once when the type initializes, so it points into the current user's local
        /// application data folder.
        /// </summary>
        private static readonly string _connectionText = Environment.ExpandEnvironmentVariables("Data Source=%USERPROFILE%\\AppData\\Local\\BRIVERIA\\BRIVERIAExpertWidget\\UserData.db");
        private static readonly NLogger.ILogger _logger = NLogger.LogManager.GetCurrentClassLogger();
        #endregion

        #region Properties
        /// <summary>
        /// Per instance, while the start time below is static and therefore shared by all
        /// instances.
        /// </summary>
        private bool StartedFlag { get; set; } = false;

        #endregion

        #region Static variables
        /// <summary>
        /// Shared by every instance; a Start from any instance sets it.
        /// </summary>
        private static DateTime _timeStart;

        /// <summary>
        /// Represent whether the data collection has expired.
        /// It is read from the Expiration table in the database.
        /// </summary>
        private static bool _expiredFlag = false;
        #endregion

        /// <summary>
        /// Collect the data duration once the doBusiness occurs.
        /// </summary>
        public void UserDataTimerStart()
        {
            // The only call that refreshes the expired flag from the database.
            CheckIfExpired();

            if (_expiredFlag) return;

            if (!StartedFlag)
            {
                // A repeated Start while already started is only logged, keeping the first start
                // time.
                _timeStart = DateTime.Now;
                StartedFlag = true;
            }
            else
            {
                _logger.Warn("Timer already started!");
            }
        }

        /// <summary>
        /// This function will be called once user exit BRIVERIA Expert Widget tool.
        /// Computing the duration and record it.
        /// </summary>
        public void UserDataTimerEnd()
        {
            // Relies on the flag loaded by the last Start; an End without a prior Start records
            // nothing.
            if (_expiredFlag) return;

            if (StartedFlag)
            {
                // Fractional minutes, e.g. a 90-second session records 1.5.
                var timeResult = (DateTime.Now - _timeStart).TotalMinutes;
                //-- Put into database.
                try
                {
                    SqliteHelper.ExecuteNonQuery(_connectionText, $@"
                                            CREATE TABLE IF NOT EXISTS APPLaunch(
                                            [Index] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                                            [Name] VARCHAR(100) NOT NULL,
                                            [MinuteDuration] REAL NOT NULL
                                            )");
                    // Throws at the row limit, skipping the insert; the catch below logs it.
                    CheckReaderMaxCount($@"
                                        SELECT COUNT(*)
                                        FROM APPLaunch
                                        ");
                    // The duration is bound as a parameter, not spliced into the SQL text.
                    SqliteParameter launchDurationParameter = new SqliteParameter("@timeResult", timeResult);
                    SqliteHelper.ExecuteNonQuery(_connectionText, $@"
                                                INSERT INTO APPLaunch(Name, MinuteDuration) VALUES('ExpertWidget', @timeResult
                                                )", launchDurationParameter);
                }
                catch (SqliteException e)
                {
                    _logger.Warn(e.ToString());
                }
            }
        }

        /// <summary>
        /// Refresh current language in database.
        /// </summary>
        /// <param name="currentLanguageID"></param>
        public void UserDataSetLanguage(string currentLanguageID)
        {
            if (_expiredFlag) return;

            int langID;
            // A null or empty ID, and any ID missing from the dictionary, both store the id mapped
            // to "en-US".
            if (string.IsNullOrEmpty(currentLanguageID))
            {
                langID = (int)LanguageParameter.LanguageDictionaryForDB["en-US"];
            }
            else
            {
                if (LanguageParameter.LanguageDictionaryForDB.ContainsKey(currentLanguageID))
                {
                    langID = (int)LanguageParameter.LanguageDictionaryForDB[currentLanguageID];
                }
                else
                {
                    langID = (int)LanguageParameter.LanguageDictionaryForDB["en-US"];
                }
            }
            SaveLanguageToDb(langID);
        }

        /// <summary>
        /// The function id index is in Kernel/Parameter/SettingTypeDbParameter.cs.
        /// </summary>
        /// <param name="functionKey"></param>
        /// <param name="selectedFunc"></param>
        public void UserDataSetFnKey(int functionKey, string selectedFunc)
        {
            if (_expiredFlag) return;

            int settingTypeId;
            // An empty selection stores FnNone's id; an unlisted name stores FnOther's id instead
            // of failing.
            if (string.IsNullOrEmpty(selectedFunc))
            {
                settingTypeId = (int)SettingTypeDbParameter.SettingTypeIdForDB[DefaultFunctionCommandParameter.FnNone];
            }
            else
            {
                if (SettingTypeDbParameter.SettingTypeIdForDB.ContainsKey(selectedFunc))
                {
                    settingTypeId = (int)SettingTypeDbParameter.SettingTypeIdForDB[selectedFunc];
                }
                else
                {
                    settingTypeId = (int)SettingTypeDbParameter.SettingTypeIdForDB[DefaultFunctionCommandParameter.FnOther];
                }
            }

            SaveFunctionCommandToDB(functionKey, settingTypeId);
        }

        /// <summary>
        /// Default language in first launch.
        /// </summary>
        public void UserDataSetDefaultLanguage()
        {
            try
            {
                // If either table exists, data has already been recorded, so no default language
                // is written.
                if (IsCustomerIDExist())
                {
                    _logger.Debug("CustomerID table exists!");
                    return;
                }

                if (IsAPPLaunchExist())
                {
                    _logger.Debug("APPLaunch table exists!");
                    return;
                }

                _logger.Debug("Ready to add default language.");
                // CurrentCulture.ToString gives a culture name such as "en-US", the same form as
                // the dictionary keys; unknown names fall back to en-US.
                UserDataSetLanguage(CultureInfo.CurrentCulture.ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }

        #region DB helper functions

        /// <summary>
        /// The last row read wins, and any nonzero value sets the flag. If the table is missing,
        /// the SqliteException is logged and the flag keeps its previous value.
        /// </summary>
        private void CheckIfExpired()
        {
            try
            {
                var reader =
                    SqliteHelper.GetDataReader(_connectionText,
                        $@"
                                                                    SELECT IsExpiredFlag
                                                                    FROM Expiration
                                                                    ");
                // Guards against a null reader, unlike CheckReaderMaxCount.
                while (reader != null && reader.Read())
                {
                    var checker = reader.GetInt32(0);
                    _expiredFlag = Convert.ToBoolean(checker);
                }
                reader?.Close();
            }
            catch (SqliteException e)
            {
                _logger.Warn(e.ToString());
            }
        }

        /// <summary>
        /// Save hotkey execution time to database.
        /// </summary>
        /// <param name="functionKey"></param>
        /// <param name="funcID"></param>
        private void SaveFunctionCommandToDB(int functionKey, int funcID)
        {
            try
            {
                // Creates the table lazily so the first assignment can be stored.
                SqliteHelper.ExecuteNonQuery(_connectionText, $@"
                                            CREATE TABLE IF NOT EXISTS FunctionSetting(
                                            [Index] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                                            [FnKeyId] INTEGER NOT NULL,
                                            [SettingTypeId] INTEGER NOT NULL
                                            )");
                CheckReaderMaxCount($@"
                                    SELECT COUNT(*)
                                    FROM FunctionSetting
                                    ");
                // Both values are bound as parameters.
                SqliteParameter fnXKeyParameter = new SqliteParameter("@FnXKey", functionKey);
                SqliteParameter funcIDParameter = new SqliteParameter("@FuncID", funcID);
                SqliteHelper.ExecuteNonQuery(_connectionText, $@"
                                            INSERT INTO FunctionSetting(FnKeyId, SettingTypeId) VALUES(@FnXKey, @FuncID
                                            )", fnXKeyParameter, funcIDParameter);
            }
            catch (SqliteException e)
            {
                _logger.Warn(e.ToString());
            }
        }

        /// <summary>
        /// Save language to Database.
        /// </summary>
        /// <param name="langID"></param>
        private void SaveLanguageToDb(int langID)
        {
            try
            {
                // Creates the table lazily so the first language can be stored.
                SqliteHelper.ExecuteNonQuery(_connectionText, $@"
                                            CREATE TABLE IF NOT EXISTS APPLanguage(
                                            [Index] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                                            [Language] INTEGER NOT NULL
                                            )");
                CheckReaderMaxCount($@"
                                    SELECT COUNT(*)
                                    FROM APPLanguage
                                    ");
                SqliteParameter langIDParameter = new SqliteParameter("@LangID", langID);
                SqliteHelper.ExecuteNonQuery(_connectionText, $@"
                                            INSERT INTO APPLanguage(Language) VALUES( @LangID
                                            )", langIDParameter);
            }
            catch (SqliteException e)
            {
                _logger.Warn(e.ToString());
            }
        }

        /// <summary>
        /// WHERE 1 = 0 returns no rows, so the query fails only when the table is missing.
        /// </summary>
        private bool IsCustomerIDExist()
        {
            return CheckIfTableExist($@"
                                    SELECT 1
                                    FROM CustomerID
                                    WHERE 1 = 0
                                    ");
        }

        private bool IsAPPLaunchExist()
        {
            return CheckIfTableExist($@"
                                    SELECT 1
                                    FROM APPLaunch
                                    WHERE 1 = 0
                                    ");
        }

        /// <summary>
        /// Reads the single COUNT(*) row. At 999,999 rows the check passes and the insert makes
        /// 1,000,000; the next check throws.
        /// </summary>
        private void CheckReaderMaxCount(string commandText)
        {
            using var reader = SqliteHelper.GetDataReader(_connectionText, commandText);
            while (reader.Read())
            {
                if (reader.GetInt32(0) >= _dbMaxRowCount)
                {
                    // Thrown as SqliteException so that the writers' SqliteException handlers
                    // catch it.
                    throw new SqliteException("Already reached the limit.", SQLitePCL.raw.SQLITE_ERROR);
                }
            }
            reader.Close();
        }

        /// <summary>
        /// If the query command is failure, it represent that the table is not existed.
        /// </summary>
        /// <param name="commandText"></param>
        /// <returns></returns>
        private bool CheckIfTableExist(string commandText)
        {
            // Any exception counts as a missing table, including a failure to open the database.
            bool tableExist = true;

            try
            {
                SqliteHelper.ExecuteNonQuery(_connectionText, commandText);
            }
            catch (Exception e)
            {
                tableExist = false;
                _logger.Warn(e.Message);
            }

            return tableExist;
        }
        #endregion
    }
}
