/*
 * Runs SQLite reads and writes where each call opens its own connection from the given connection
 * string, runs one command and closes it, so calls share no connection or state. Four readers
 * build a SELECT of one to three columns from a table and return every row as an array of one
 * value type. The non-query overloads run a statement with zero, one or three values bound to the
 * parameter names held in Constant. SQLite errors are logged as warnings and rethrown so callers
 * see each failure, while other exceptions pass through unlogged.
 */
using Microsoft.Data.Sqlite;
using System.Collections.Generic;
using Utility.Logger;

namespace ExpertWidget.DataUploader
{
    /// <summary>
    /// Holds only static methods, and nothing is kept between calls.
    /// </summary>
    class DbHelper
    {
        /// <summary>
        /// Returns one string array per row, whose length equals the number of column names given
        /// (1, 2 or 3), and an empty table gives an empty list. item1, item2 and item3 are placed
        /// into the SQL text as written, so they can be any column expressions the table accepts.
        /// </summary>
        public static List<string[]> ReadStringsFromDb(string dbPath, string table, string item1, string item2 = "", string item3 = "")
        {
            List<string[]> listReport = new List<string[]>();
            // The commas are prefixed here so the parts join into a column list, and item3 gets
            // its comma only when item2 is present. For example, item1 "a", item2 "b", item3 "c"
            // and table "t" give "SELECT a , b , c FROM t", while item1 alone gives "SELECT a
            // FROM t", where the extra spaces do no harm.
            if (!string.IsNullOrEmpty(item2))
            {
                item2 = ", " + item2;
                if (!string.IsNullOrEmpty(item3))
                {
                    item3 = ", " + item3;
                }
            }

            try
            {
                // dbPath is handed to SqliteConnection as the whole connection string, not as a
                // bare file path. The using blocks dispose reader, command and connection in turn
                // even when reading throws.
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    // This is set after opening but before the command exists, so the command
                    // created next takes the 10-second timeout.
                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        // Table and column names are joined straight into the text instead of
                        // being bound, because SQLite parameters can stand only for values, not
                        // identifiers.
                        command.CommandText = "SELECT " + item1 + " " + item2 + " " + item3 + " FROM " + table;

                        using (var reader = command.ExecuteReader())
                        {
                            // item2 and item3 now hold their comma-prefixed forms, which are
                            // non-empty exactly when the caller passed a value, so these tests
                            // pick the array width that matches the SELECT.
                            if (!string.IsNullOrEmpty(item2) && !string.IsNullOrEmpty(item3))
                            {
                                while (reader.Read())
                                {
                                    // Columns are read by position in the order item1, item2,
                                    // item3, each through GetString.
                                    var readObject = new string[3] { reader.GetString(0), reader.GetString(1), reader.GetString(2) };
                                    listReport.Add(readObject);
                                }
                            }
                            else if (!string.IsNullOrEmpty(item2))
                            {
                                while (reader.Read())
                                {
                                    var readObject = new string[2] { reader.GetString(0), reader.GetString(1) };
                                    listReport.Add(readObject);
                                }
                            }
                            else
                            {
                                while (reader.Read())
                                {
                                    var readObject = new string[1] { reader.GetString(0) };
                                    listReport.Add(readObject);
                                }
                            }

                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                // The log entry keeps only the message, and the exception then goes on to the
                // caller, where LastUploadChecker for one filters on its error code.
                Logger.Log(Logger.LogType.Warn, "ReadStringsFromDb", e.Message);
                throw e;
            }

            return listReport;
        }

        /// <summary>
        /// Follows the same flow as ReadStringsFromDb, but reads each column with GetInt32, so the
        /// selected values should be integers that fit an int.
        /// </summary>
        public static List<int[]> ReadIntsFromDb(string dbPath, string table, string item1, string item2 = "", string item3 = "")
        {
            List<int[]> listReport = new List<int[]>();
            if (!string.IsNullOrEmpty(item2))
            {
                item2 = ", " + item2;
                if (!string.IsNullOrEmpty(item3))
                {
                    item3 = ", " + item3;
                }
            }

            try
            {
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = "SELECT " + item1 + " " + item2 + " " + item3 + " FROM " + table;

                        using (var reader = command.ExecuteReader())
                        {
                            if (!string.IsNullOrEmpty(item2) && !string.IsNullOrEmpty(item3))
                            {
                                while (reader.Read())
                                {
                                    // Each position fills one int slot, so a row holding 5, 9 and
                                    // 2 becomes {5, 9, 2}.
                                    var readObject = new int[3] { reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2) };
                                    listReport.Add(readObject);
                                }
                            }
                            else if (!string.IsNullOrEmpty(item2))
                            {
                                while (reader.Read())
                                {
                                    var readObject = new int[2] { reader.GetInt32(0), reader.GetInt32(1) };
                                    listReport.Add(readObject);
                                }
                            }
                            else
                            {
                                while (reader.Read())
                                {
                                    var readObject = new int[1] { reader.GetInt32(0) };
                                    listReport.Add(readObject);
                                }
                            }

                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                Logger.Log(Logger.LogType.Warn, "ReadIntsFromDb", e.Message);
                throw e;
            }

            return listReport;
        }

        /// <summary>
        /// Follows the same flow with GetInt64. LastUploadChecker uses it to read stored upload
        /// times, which are written as longs through the single-long non-query overload below.
        /// </summary>
        public static List<long[]> ReadLongsFromDb(string dbPath, string table, string item1, string item2 = "", string item3 = "")
        {
            List<long[]> listReport = new List<long[]>();
            if (!string.IsNullOrEmpty(item2))
            {
                item2 = ", " + item2;
                if (!string.IsNullOrEmpty(item3))
                {
                    item3 = ", " + item3;
                }
            }

            try
            {
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = "SELECT " + item1 + " " + item2 + " " + item3 + " FROM " + table;

                        using (var reader = command.ExecuteReader())
                        {
                            if (!string.IsNullOrEmpty(item2) && !string.IsNullOrEmpty(item3))
                            {
                                while (reader.Read())
                                {
                                    var readObject = new long[3] { reader.GetInt64(0), reader.GetInt64(1), reader.GetInt64(2) };
                                    listReport.Add(readObject);
                                }
                            }
                            else if (!string.IsNullOrEmpty(item2))
                            {
                                while (reader.Read())
                                {
                                    var readObject = new long[2] { reader.GetInt64(0), reader.GetInt64(1) };
                                    listReport.Add(readObject);
                                }
                            }
                            else
                            {
                                while (reader.Read())
                                {
                                    // This one-column form is the one LastUploadChecker calls, so
                                    // each row comes back as a one-element array read as
                                    // element[0].
                                    var readObject = new long[1] { reader.GetInt64(0) };
                                    listReport.Add(readObject);
                                }
                            }

                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                Logger.Log(Logger.LogType.Warn, "ReadLongsFromDb", e.Message);
                throw e;
            }

            return listReport;
        }

        /// <summary>
        /// Follows the same flow with GetDouble, for columns holding real numbers.
        /// </summary>
        public static List<double[]> ReadRealsFromDb(string dbPath, string table, string item1, string item2 = "", string item3 = "")
        {
            List<double[]> listReport = new List<double[]>();
            if (!string.IsNullOrEmpty(item2))
            {
                item2 = ", " + item2;
                if (!string.IsNullOrEmpty(item3))
                {
                    item3 = ", " + item3;
                }
            }

            try
            {
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = "SELECT " + item1 + " " + item2 + " " + item3 + " FROM " + table;

                        using (var reader = command.ExecuteReader())
                        {
                            if (!string.IsNullOrEmpty(item2) && !string.IsNullOrEmpty(item3))
                            {
                                while (reader.Read())
                                {
                                    var readObject = new double[3] { reader.GetDouble(0), reader.GetDouble(1), reader.GetDouble(2) };
                                    listReport.Add(readObject);
                                }
                            }
                            else if (!string.IsNullOrEmpty(item2))
                            {
                                while (reader.Read())
                                {
                                    var readObject = new double[2] { reader.GetDouble(0), reader.GetDouble(1) };
                                    listReport.Add(readObject);
                                }
                            }
                            else
                            {
                                while (reader.Read())
                                {
                                    var readObject = new double[1] { reader.GetDouble(0) };
                                    listReport.Add(readObject);
                                }
                            }

                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                Logger.Log(Logger.LogType.Warn, "ReadRealsFromDb", e.Message);
                throw e;
            }

            return listReport;
        }

        /// <summary>
        /// Runs a statement with no bound values, such as the CREATE TABLE and DELETE statements
        /// used elsewhere, and discards the affected-row count that ExecuteNonQuery returns.
        /// </summary>
        public static void ExecuteNonQueryCommandToDb(string dbPath, string commandText)
        {
            try
            {
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException e)
            {
                Logger.Log(Logger.LogType.Warn, "ExecuteNonQueryCommandToDb", e.Message);
                throw e;
            }
        }

        /// <summary>
        /// commandText must name the placeholder Constant.ADD_VALUE_1, and the INSERT statements in
        /// InternetHelper and LastUploadChecker do so by building that name into their SQL. The
        /// long is bound to that placeholder.
        /// </summary>
        public static void ExecuteNonQueryCommandToDb(string dbPath, string commandText, long value1)
        {
            try
            {
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.Parameters.AddWithValue(Constant.ADD_VALUE_1, value1);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException e)
            {
                Logger.Log(Logger.LogType.Warn, "ExecuteNonQueryCommandToDb", e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Binds three longs to Constant.ADD_VALUE_1, ADD_VALUE_2 and ADD_VALUE_3 in that order, so
        /// commandText must name those placeholders.
        /// </summary>
        public static void ExecuteNonQueryCommandToDb(string dbPath, string commandText, long value1, long value2, long value3)
        {
            try
            {
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.Parameters.AddWithValue(Constant.ADD_VALUE_1, value1);
                        command.Parameters.AddWithValue(Constant.ADD_VALUE_2, value2);
                        command.Parameters.AddWithValue(Constant.ADD_VALUE_3, value3);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException e)
            {
                Logger.Log(Logger.LogType.Warn, "ExecuteNonQueryCommandToDb", e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Works like the single-long overload but binds a string, which keeps the value itself out
        /// of the SQL text.
        /// </summary>
        public static void ExecuteNonQueryCommandToDb(string dbPath, string commandText, string value1)
        {
            try
            {
                using (var conn = new SqliteConnection(dbPath))
                {
                    conn.Open();

                    conn.DefaultTimeout = 10;
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.Parameters.AddWithValue(Constant.ADD_VALUE_1, value1);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (SqliteException e)
            {
                Logger.Log(Logger.LogType.Warn, "ExecuteNonQueryCommandToDb", e.Message);
                throw e;
            }
        }
    }
}
