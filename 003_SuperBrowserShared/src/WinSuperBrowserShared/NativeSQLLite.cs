/*
 * Runs SQL on one SQLite file for INativeSQLLite callers. ConnectDatabase must come first, since
 * both SqlUpdate and SqlSelect build their commands through CreateCommand on the open connection.
 * Each command runs under a lock on its instance, so calls on one instance never overlap.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using SuperBrowserCommonShared.IPC;

namespace WinSuperBrowserShared
{
    /// <summary>
    /// The SQLite that the main program registers with CommonNativeIMP (Microsoft.Data.Sqlite over the
    /// system's sqlite3 library). Each clone keeps its own connection open; values are bound as parameters.
    /// </summary>
    public class NativeSQLLite : INativeSQLLite
    {
        private SqliteConnection connection;

        /// <summary>
        /// The copy starts unconnected; its caller must call ConnectDatabase before running SQL.
        /// </summary>
        public object Clone()
        {
            return new NativeSQLLite();
        }

        /// <summary>
        /// pwd is not used: the system's sqlite3 has no encryption.
        /// </summary>
        public void ConnectDatabase(string path, string pwd)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
        }

        public int SqlUpdate(string sql, Dictionary<string, string> parms)
        {
            // The lock serializes commands, because all of them share this one connection.
            lock (this)
                using (var command = CreateCommand(sql, parms))
                    return command.ExecuteNonQuery();
        }

        public List<Dictionary<string, string>> SqlSelect(string sql, Dictionary<string, string> parms)
        {
            var rows = new List<Dictionary<string, string>>();
            lock (this)
                using (var command = CreateCommand(sql, parms))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, string>();
                        // Each column is stored by name as text, and NULL becomes null; a repeated
                        // name keeps the last column, so "select 1 as a, 2 as a" gives {a:"2"}.
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i));
                        rows.Add(row);
                    }
            return rows;
        }

        private SqliteCommand CreateCommand(string sql, Dictionary<string, string> parms)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            // Each key must name a placeholder in sql, such as "@tag". A null value is bound as
            // DBNull, so SQL sees NULL.
            foreach (var parm in parms)
                command.Parameters.AddWithValue(parm.Key, (object)parm.Value ?? DBNull.Value);
            return command;
        }
    }
}
