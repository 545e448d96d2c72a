/*
 * The program's database: one SQLite file, located by Types.DatabaseMetadata, holding the stored
 * datasets (the dataset dialog's list), the snapshots each was loaded from, and each dataset's
 * settings (the Gantt's filters, ...). The schema is created on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.FSharp.Core;

namespace Types
{
    /// <summary>Where the program's database file is.</summary>
    public sealed record DatabaseMetadata(string path)
    {
        /// <summary>The database under the user's local application data folder.</summary>
        public static DatabaseMetadata local =>
            new DatabaseMetadata(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Da", "datasets.db"));
    }

    /// <summary>What the dialogs, the program and their background work share.</summary>
    public sealed record ApplicationContext(DatabaseMetadata database);
}

namespace Da
{
    using Types;

    public static class Database
    {
        const string schema = @"
PRAGMA foreign_keys = ON;
CREATE TABLE IF NOT EXISTS datasets (
    id TEXT PRIMARY KEY, name TEXT NOT NULL, path TEXT NOT NULL, first_load TEXT NOT NULL, last_load TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS dataset_snapshots (
    dataset_id TEXT NOT NULL REFERENCES datasets(id) ON DELETE CASCADE, position INTEGER NOT NULL,
    file_path TEXT NOT NULL, project_id INTEGER NOT NULL, is_active INTEGER NOT NULL, PRIMARY KEY (dataset_id, position));
CREATE TABLE IF NOT EXISTS dataset_settings (
    dataset_id TEXT NOT NULL, name TEXT NOT NULL, value TEXT NOT NULL, PRIMARY KEY (dataset_id, name));";

        /// <summary>Opens the database, creating the file and its tables when they are missing.</summary>
        public static SqliteConnection open(DatabaseMetadata database)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(database.path)));
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = database.path }.ToString());
            connection.Open();
            command(connection, schema).ExecuteNonQuery();
            return connection;
        }

        static SqliteCommand command(SqliteConnection connection, string sql, params object[] values)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            for (var i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("$p" + i, values[i]);
            return cmd;
        }

        static int execute(DatabaseMetadata database, string sql, params object[] values)
        {
            using var connection = open(database);
            return command(connection, sql, values).ExecuteNonQuery();
        }

        static string dateText(DateTime date) => date.ToString("o", CultureInfo.InvariantCulture);

        static DateTime parseDate(object text) => DateTime.Parse((string)text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

        /// <summary>The stored datasets, the one loaded last first.</summary>
        public static (Guid id, string path, string name, DateTime firstLoad, DateTime lastLoad)[] readDatasets(DatabaseMetadata database)
        {
            using var connection = open(database);
            using var reader = command(connection, "SELECT id, path, name, first_load, last_load FROM datasets ORDER BY last_load DESC, name").ExecuteReader();
            var datasets = new List<(Guid, string, string, DateTime, DateTime)>();
            while (reader.Read())
                datasets.Add((Guid.Parse(reader.GetString(0)), reader.GetString(1), reader.GetString(2), parseDate(reader.GetString(3)), parseDate(reader.GetString(4))));
            return datasets.ToArray();
        }

        /// <summary>
        /// Stores a dataset loaded at loadTime with its snapshots (file, project id, whether it is
        /// active), replacing what was stored under its id but its first load; returns the first load.
        /// </summary>
        public static DateTime writeDataset(DatabaseMetadata database, Guid id, string name, string path, DateTime loadTime, IEnumerable<(string filePath, int projectId, bool isActive)> snapshots)
        {
            using var connection = open(database);
            using var transaction = connection.BeginTransaction();
            var key = id.ToString();
            command(connection,
                "INSERT INTO datasets (id, name, path, first_load, last_load) VALUES ($p0, $p1, $p2, $p3, $p3) " +
                "ON CONFLICT(id) DO UPDATE SET name = $p1, path = $p2, last_load = $p3",
                key, name, path, dateText(loadTime)).ExecuteNonQuery();
            command(connection, "DELETE FROM dataset_snapshots WHERE dataset_id = $p0", key).ExecuteNonQuery();
            var position = 0;
            foreach (var snapshot in snapshots)
                command(connection,
                    "INSERT INTO dataset_snapshots (dataset_id, position, file_path, project_id, is_active) VALUES ($p0, $p1, $p2, $p3, $p4)",
                    key, position++, snapshot.filePath, snapshot.projectId, snapshot.isActive).ExecuteNonQuery();
            var firstLoad = parseDate(command(connection, "SELECT first_load FROM datasets WHERE id = $p0", key).ExecuteScalar());
            transaction.Commit();
            return firstLoad;
        }

        /// <summary>The snapshots a dataset was loaded from, in their order.</summary>
        public static (string filePath, int projectId, bool isActive)[] readDatasetSnapshots(DatabaseMetadata database, Guid id)
        {
            using var connection = open(database);
            using var reader = command(connection,
                "SELECT file_path, project_id, is_active FROM dataset_snapshots WHERE dataset_id = $p0 ORDER BY position", id.ToString()).ExecuteReader();
            var snapshots = new List<(string, int, bool)>();
            while (reader.Read())
                snapshots.Add((reader.GetString(0), reader.GetInt32(1), reader.GetBoolean(2)));
            return snapshots.ToArray();
        }

        public static void renameDataset(DatabaseMetadata database, Guid id, string name) =>
            execute(database, "UPDATE datasets SET name = $p1 WHERE id = $p0", id.ToString(), name);

        /// <summary>Removes a dataset with its snapshots and settings.</summary>
        public static void removeDataset(DatabaseMetadata database, Guid id)
        {
            execute(database, "DELETE FROM dataset_settings WHERE dataset_id = $p0", id.ToString());
            execute(database, "DELETE FROM datasets WHERE id = $p0", id.ToString());
        }

        /// <summary>Writes one setting of a dataset; false when the database cannot be written.</summary>
        public static bool tryWriteDatasetSetting(DatabaseMetadata database, Guid datasetId, string name, string value)
        {
            try
            {
                execute(database,
                    "INSERT INTO dataset_settings (dataset_id, name, value) VALUES ($p0, $p1, $p2) ON CONFLICT(dataset_id, name) DO UPDATE SET value = $p2",
                    datasetId.ToString(), name, value);
                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        /// <summary>Reads one setting of a dataset; none when it was never written or cannot be read.</summary>
        public static FSharpValueOption<string> tryReadDatasetSetting(DatabaseMetadata database, Guid datasetId, string name)
        {
            try
            {
                using var connection = open(database);
                var value = command(connection, "SELECT value FROM dataset_settings WHERE dataset_id = $p0 AND name = $p1", datasetId.ToString(), name).ExecuteScalar();
                return value is string text ? FSharpValueOption<string>.NewValueSome(text) : FSharpValueOption<string>.ValueNone;
            }
            catch (SqliteException)
            {
                return FSharpValueOption<string>.ValueNone;
            }
        }
    }
}
