/*
 * Runs SQLite commands, opening a new connection with a 5-second default timeout on each call.
 * ExecuteNonQuery opens, runs and disposes its connection within the call. GetDataReader returns
 * an open reader that owns its connection, so the caller must close or dispose it. Failures in
 * either are logged as warnings and rethrown.
 */
using Microsoft.Data.Sqlite;
using NLog;
using System;
using System.Data;
using System.Data.Common;

namespace DalneLia.Sqlite
{
    public static class SqliteHelper
    {
        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        public static void ExecuteNonQuery(string connectionText, string commandText, params DbParameter[] parameters)
        {
            try
            {
                using (var conn = new SqliteConnection(connectionText))
                {
                    SetConnection(conn);
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = commandText;
                        cmd.Parameters.AddRange(parameters);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Cannot query SQLite correctly");
                throw;
            }
        }
        public static SqliteDataReader GetDataReader(string connectionText, string commandText)
        {
            SqliteConnection conn = null;
            try
            {
                conn = new SqliteConnection(connectionText);
                SetConnection(conn);
                var cmd = conn.CreateCommand();
                cmd.CommandText = commandText;
                // CloseConnection makes closing the reader also close the connection, since
                // nothing else here disposes it on success.
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                // conn is still null if the constructor threw, so it is closed only when created.
                conn?.Close();
                _logger.Warn(ex, "Cannot get data reader from SQLite correctly.");
                throw ex;
            }
        }

        private static void SetConnection(SqliteConnection connection)
        {
            connection.Open();
            // Commands created from this connection afterwards take this timeout in seconds, so it
            // is set before CreateCommand.
            connection.DefaultTimeout = 5;
        }
    }
}
