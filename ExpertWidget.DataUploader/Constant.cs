/*
 * Holds the shared read-only settings: the database connection string, expiry file path, optional
 * override host and the endpoints derived from it, telemetry key, connectivity test URLs, and the
 * table, column, metric and parameter names used to build SQL strings and metric calls. HOST is
 * read once when the class is first used, so changing the variable later in the process has no
 * effect.
 */
using System;
using System.Collections.Generic;

namespace ExpertWidget.DataUploader
{
    class Constant
    {
        /// <summary>
        /// A full connection string, not a bare path, with %USERPROFILE% expanded at class load; it
        /// is the first argument to each DbHelper call.
        /// </summary>
        public static readonly string DB_PATH = Environment.ExpandEnvironmentVariables("Data Source=%USERPROFILE%\\AppData\\Local\\BRIVERIA\\BRIVERIAExpertWidget\\UserData.db");
        public static readonly string EXPIRY_PATH = Environment.ExpandEnvironmentVariables("%TEMP%\\BRIVERIA\\ExpertWidget\\UserDataExpiredConfig.json");
        /// <summary>
        /// EXPERTWIDGET_UPLOADER_HOST (e.g. http://127.0.0.1:5080), when set, points the connectivity
        /// test URLs, the online expiry config and the telemetry endpoint at that host; unset keeps
        /// the addresses given here and the SDK's own endpoint.
        /// </summary>
        private static readonly string HOST = Environment.GetEnvironmentVariable("EXPERTWIDGET_UPLOADER_HOST")?.TrimEnd('/');
        public static readonly string ONLINE_EXPIRED_CONFIG_PATH = HOST == null ? "https://downloads.example/data/UserDataExpiredConfig.json" : HOST + "/data/UserDataExpiredConfig.json";
        /// <summary>
        /// Null matters here: ConfigureServices then keeps the SDK's default endpoint address.
        /// </summary>
        public static readonly string TELEMETRY_ENDPOINT = HOST == null ? null : HOST + "/v2/track";


        public static readonly string INSTRUMENTATION_KEY = "YOUR_INSTRUMENTATION_KEY";
        public static readonly List<string> SUPPORTED_FAMILY_NAMES = new List<string> { "BRIVERIA ExpertBook", "EXPERTBOOK", "ExpertBook", "BRIVERIA BR1100CKA", "BRIVERIA BR1100FKA" };
        /// <summary>
        /// With a host set, the connectivity check has exactly one URL, the host itself; otherwise
        /// it has three public sites.
        /// </summary>
        public static readonly List<string> TEST_URLS = HOST == null ? new List<string> { "http://www.bing.com", "http://www.aparat.com", "http://www.baidu.com" } : new List<string> { HOST };

        public static readonly long SECONDS_PER_DAY = 1 * 24 * 60 * 60 - 1;
        /// <summary>
        /// Written into the fourteen context fields set by
        /// InitializeTelemetryClientContextWithSameValue, two of which Main then overwrites.
        /// </summary>
        public static readonly string DUMMY_VALUE = "0";
        /// <summary>
        /// Limit for the failed-download counter that UpdateCantReachCdnTimes keeps in the
        /// RefreshDate column.
        /// </summary>
        public static readonly int MAX_TRY_DOWNLOAD_EXPIRATION_TIMES = 10;

        // table
        public static readonly string TABLE_LASTUPLOAD = "LastUpload";
        public static readonly string TABLE_EXPIRATION = "Expiration";
        public static readonly string TABLE_EXPIRATIONDATE = "ExpirationDate";
        public static readonly string TABLE_CUSTOMERID = "CustomerId";
        public static readonly string TABLE_FNKEYCOUNT = "FnKeyCount";
        public static readonly string TABLE_FUNCTIONSETTING = "FunctionSetting";
        public static readonly string TABLE_APPLAUNCH = "APPLaunch";
        public static readonly string TABLE_APPLANGUAGE = "APPLanguage";

        // metric
        public static readonly string METRIC_FNKEYCOUNT = "FnKeyCount";
        public static readonly string METRIC_SETTINGTYPECOUNT = "SettingTypeCount";
        public static readonly string METRIC_APPLAUNCH = "APPLaunch";
        public static readonly string METRIC_APPLANGUAGE = "APPLanguage";

        // column
        public static readonly string COLUMN_INDEX = "index";
        public static readonly string COLUMN_LASTUPLOADTIME = "LastUploadTime";
        public static readonly string COLUMN_GUID = "Guid";
        public static readonly string COLUMN_FNKEYID = "FnKeyId";
        public static readonly string COLUMN_SETTINGTYPEID = "SettingTypeId";
        public static readonly string COLUMN_NAME = "Name";
        public static readonly string COLUMN_MINUTEDURATION = "MinuteDuration";
        public static readonly string COLUMN_LANGUAGE = "Language";
        public static readonly string COLUMN_ISEXPIREDFLAG = "IsExpiredFlag";
        public static readonly string COLUMN_REFRESHDURATION = "RefreshDuration";
        public static readonly string COLUMN_REFRESHDATE = "RefreshDate";
        public static readonly string COLUMN_EXPIRATIONDATE = "ExpirationDate";

        /// <summary>
        /// Parameter placeholders for the INSERT statements; the values follow as extra arguments
        /// to ExecuteNonQueryCommandToDb in the same order.
        /// </summary>
        public static readonly string ADD_VALUE_1 = "@value1";
        public static readonly string ADD_VALUE_2 = "@value2";
        public static readonly string ADD_VALUE_3 = "@value3";
    }
}
