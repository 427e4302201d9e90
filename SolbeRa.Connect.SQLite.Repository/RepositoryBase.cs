/*
 * Creates a SQLite database file from a per-repository SQL script when it is missing and hands out
 * connections to it. Subclasses supply the file name and script name. GetConnection calls
 * CheckDatabase, which creates the directory and calls CreateDatabase.
 */
using Microsoft.Data.Sqlite;
using System;
using System.IO;

namespace SolbeRa.Connect.SQLite.Repository
{
    public abstract class RepositoryBase
    {
        protected abstract string DATABASE_NAME { get; }
        protected abstract string INIT_DATABASE_SCRIPT { get; }
        /// <summary>
        /// Returns an unopened connection, creating the database file first if it does not exist.
        /// </summary>
        protected SqliteConnection GetConnection(string database)
        {
            if (!File.Exists(database))
                CheckDatabase(database);
            return new SqliteConnection($@"Data Source={database};");
        }
        protected void CheckDatabase(string database)
        {
            if (File.Exists(database))
            {
                return;
            }
            if (!Directory.Exists(Path.GetDirectoryName(database)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(database));
            }
            CreateDatabase(database);
        }
        protected void CreateDatabase(string database)
        {
            // Each line of the script runs as its own command, so every statement must fit on one
            // line.
            var sql = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts", INIT_DATABASE_SCRIPT));
            lock (database)
            {
                // Creates an empty file, or empties an existing one, before the script runs.
                File.WriteAllBytes(database, new byte[0]);
                var created = false;
                using (var connection = new SqliteConnection($@"Data Source={database};"))
                {
                    connection.Open();
                    var transaction = connection.BeginTransaction();
                    try
                    {
                        foreach (var s in sql)
                        {
                            System.Data.Common.DbCommand command = new SqliteCommand(s, connection);
                            command.CommandType = System.Data.CommandType.Text;
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        created = true;
                    }
                    catch (Exception excp)
                    {
                        Console.WriteLine(excp.ToString());
                        // A failed script is only logged and rolled back; no exception reaches the
                        // caller.
                        transaction.Rollback();
                    }
                    finally
                    {
                        transaction.Dispose();
                        connection.Close();
                    }
                }
                // Deleting the file on failure means no half-initialised database is left behind.
                if (!created)
                    File.Delete(database);
            }
        }
    }
}
