/*
 * Tests the usage-data code against the SQLite file at Constant.DB_PATH: the three-day upload
 * gate, the expiry check, the metric trackers and the stored customer id. The expiry check reads a
 * config and clears the usage tables. The trackers turn table counts into telemetry. The
 * constructor drops every table these checks create and clears TestEnvironment.ExpiryConfig, so
 * each test starts with an empty database and no readable expiry config. ListChannel replaces the
 * sending channel and keeps every item in memory so tests can read it back. Tests in the Machine
 * collection do not run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExpertWidget.DataUploader;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Data.Sqlite;
using Xunit;

namespace ExpertWidget.Tests
{
    /// <summary>Keeps what the client sends, for the test to read.</summary>
    public class ListChannel : ITelemetryChannel
    {
        /// <summary>
        /// Send only appends, so Items holds every telemetry item in the order it was sent.
        /// </summary>
        public List<ITelemetry> Items { get; } = new List<ITelemetry>();
        public bool? DeveloperMode { get; set; }
        public string EndpointAddress { get; set; }
        public void Send(ITelemetry item) => Items.Add(item);
        public void Flush() { }
        public void Dispose() { }
    }

    [Collection("Machine")]
    public class DataUploaderTests
    {
        /// <summary>
        /// A fixed timestamp in seconds keeps the time arithmetic independent of the real clock.
        /// </summary>
        private const long Now = 1_800_000_000;

        public DataUploaderTests()
        {
            // The code under test creates these tables when it needs them, so dropping them stops
            // one test's rows from reaching the next.
            foreach (var table in new[] { "LastUpload", "Expiration", "ExpirationDate", "CustomerId", "FnKeyCount", "FunctionSetting", "APPLaunch", "APPLanguage" })
            {
                Sql("DROP TABLE IF EXISTS " + table);
            }
            TestEnvironment.ExpiryConfig = null;
        }

        internal static void Sql(string text)
        {
            using var connection = new SqliteConnection(Constant.DB_PATH);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = text;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Passes up to three column names to DbHelper.ReadLongsFromDb and fills absent ones with
        /// empty strings; each row comes back as a long array in the order the columns were given.
        /// </summary>
        internal static List<long[]> Rows(string table, params string[] columns) =>
            DbHelper.ReadLongsFromDb(Constant.DB_PATH, table, columns[0], columns.ElementAtOrDefault(1) ?? "", columns.ElementAtOrDefault(2) ?? "");

        private static bool TableExists(string table)
        {
            using var connection = new SqliteConnection(Constant.DB_PATH);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $name";
            command.Parameters.AddWithValue("$name", table);
            // sqlite_master lists every table, so a count above zero means the table exists.
            return (long)command.ExecuteScalar() > 0;
        }

        [Fact]
        public void ThreeDayGate_RecordsFirstRun_RefusesWithinThreeDays_PassesAfterAndReplacesTime()
        {
            // With no LastUpload row yet, the first call records Now and passes.
            Assert.True(LastUploadChecker.CheckIfLastUploadIsOverThreeDays(Now));
            Assert.Equal(Now, Rows("LastUpload", "LastUploadTime").Single()[0]);

            // One second short of three days is still refused, so the gate opens at exactly three
            // days.
            Assert.False(LastUploadChecker.CheckIfLastUploadIsOverThreeDays(Now + Constant.SECONDS_PER_DAY * 3 - 1));

            var later = Now + Constant.SECONDS_PER_DAY * 3;
            Assert.True(LastUploadChecker.CheckIfLastUploadIsOverThreeDays(later));
            // Passing the gate stores the new time, so the next three-day window starts from
            // later.
            Assert.Equal(later, Rows("LastUpload", "LastUploadTime").Single()[0]);
        }

        [Fact]
        public void ExpiryCheck_UnreachableConfigCountsAsExpired_AndTheCounterWrapsAtTheMaximum()
        {
            // ExpiryConfig is null, so no config can be read; that counts as expired and leaves
            // flag 1, duration 0 and a retry counter of 1.
            Assert.True(ExpirationChecker.CheckIfIsExpired(Now));
            Assert.Equal(new long[] { 1, 0, 1 }, Rows("Expiration", "IsExpiredFlag", "RefreshDuration", "RefreshDate").Single());

            // With the counter at the maximum, the next failed read wraps it to 0 instead of
            // letting it grow past the limit.
            Sql("UPDATE Expiration SET RefreshDate = " + Constant.MAX_TRY_DOWNLOAD_EXPIRATION_TIMES);
            Assert.True(ExpirationChecker.CheckIfIsExpired(Now));
            Assert.Equal(0, Rows("Expiration", "RefreshDate").Single()[0]);
        }

        [Fact]
        public void ExpiryCheck_ExpiredConfigSetsTheFlagFirst_ThenDropsTheUsageTables()
        {
            // An Expired time ten seconds before Now marks the config as expired, and Refresh 1 is
            // expected to be stored as 86400 seconds, one day.
            TestEnvironment.ExpiryConfig = "{ \"Expired\": " + (Now - 10) + ", \"Refresh\": 1 }";

            Assert.True(ExpirationChecker.CheckIfIsExpired(Now));
            // After a successful read, the third column holds the time of the refresh (Now) rather
            // than a retry count.
            Assert.Equal(new long[] { 1, 86400, Now }, Rows("Expiration", "IsExpiredFlag", "RefreshDuration", "RefreshDate").Single());

            Sql("CREATE TABLE FnKeyCount ([index] INTEGER PRIMARY KEY AUTOINCREMENT, FnKeyId INTEGER, SettingTypeId INTEGER)");
            // Two days later the refresh is due; because the flag is already set, the check drops
            // usage tables such as FnKeyCount and resets the third column to 0.
            Assert.True(ExpirationChecker.CheckIfIsExpired(Now + 2 * 86400));
            Assert.False(TableExists("FnKeyCount"));
            Assert.Equal(0, Rows("Expiration", "RefreshDate").Single()[0]);
        }

        [Fact]
        public void Trackers_SendTheCountsOfEachTable_AndDropTheTables()
        {
            Sql("CREATE TABLE FnKeyCount ([index] INTEGER PRIMARY KEY AUTOINCREMENT, FnKeyId INTEGER NOT NULL, SettingTypeId INTEGER NOT NULL)");
            Sql("INSERT INTO FnKeyCount (FnKeyId, SettingTypeId) VALUES (0, 2), (0, 2), (3, 1)");
            Sql("CREATE TABLE FunctionSetting ([index] INTEGER PRIMARY KEY AUTOINCREMENT, FnKeyId INTEGER NOT NULL, SettingTypeId INTEGER NOT NULL)");
            Sql("INSERT INTO FunctionSetting (FnKeyId, SettingTypeId) VALUES (1, 7), (2, 7), (0, 0)");
            Sql("CREATE TABLE APPLaunch ([index] INTEGER PRIMARY KEY AUTOINCREMENT, Name VARCHAR(100) NOT NULL, MinuteDuration REAL NOT NULL)");
            Sql("INSERT INTO APPLaunch (Name, MinuteDuration) VALUES ('ExpertWidget', 2.5)");
            Sql("CREATE TABLE APPLanguage ([index] INTEGER PRIMARY KEY AUTOINCREMENT, Language INTEGER NOT NULL)");
            Sql("INSERT INTO APPLanguage (Language) VALUES (10), (10)");
            var channel = new ListChannel();
            // Putting ListChannel into the configuration sends every tracked metric into
            // channel.Items.
            var client = new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = channel, InstrumentationKey = "test" });

            CustomMetricTracker.TrackMetricFnKeyCount(client);
            CustomMetricTracker.TrackMetricSettingTypeCount(client);
            CustomMetricTracker.TrackMetricAPPLaunch(client);
            CustomMetricTracker.TrackMetricAPPLanguage(client);

            // Each metric is flattened to namespace/name=sum/operation id, so the whole batch can
            // be compared as strings in send order.
            var sent = channel.Items.Cast<MetricTelemetry>()
                              .Select(m => $"{m.MetricNamespace}/{m.Name}={m.Sum}/{m.Context.Operation.Id}").ToList();
            // The expected strings follow from the rows above. FnKeyId 0 appears twice and 3 once,
            // reported one-based as Fn1 and Fn4, with the setting type as the operation id.
            // SettingTypeId 7 appears twice and 0 once. The two language rows of 10 report as
            // Japanese=2.
            Assert.Equal(new[]
            {
                "FnKeyCount/Fn1=2/App", "FnKeyCount/Fn4=1/URL",
                "SettingTypeCount/Path=1/", "SettingTypeCount/WiFi=2/",
                "APPLaunch/MinuteDuration=2.5/",
                "APPLanguage/Japanese=2/",
            }, sent);
            // Each tracker drops its table after sending, so the same rows are not counted twice.
            Assert.All(new[] { "FnKeyCount", "FunctionSetting", "APPLaunch", "APPLanguage" }, t => Assert.False(TableExists(t)));
        }

        [Fact]
        public void InitializeCustomerId_KeepsOneIdAcrossRuns()
        {
            var first = new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = new ListChannel() });
            var second = new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = new ListChannel() });

            // The second call is expected to reuse the id stored by the first rather than make a
            // new Guid.
            TelemetryContextInitializer.InitializeCustomerId(first);
            TelemetryContextInitializer.InitializeCustomerId(second);

            Assert.True(Guid.TryParse(first.Context.User.Id, out _));
            Assert.Equal(first.Context.User.Id, second.Context.User.Id);
        }
    }
}
