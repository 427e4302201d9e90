/*
 * Stores raw request and response data per machine in a SQLite file and reads it back a page at a
 * time. Each method resolves the file, gets a connection from RepositoryBase.GetConnection (which
 * creates the file from the init script if missing), runs its statement and closes the connection.
 * GetAll and InsertEvent bind values as parameters, and Delete inlines its cutoff into the SQL
 * text. Timestamps are kept as fixed-width text in the DateTime column, so comparing and ordering
 * that text follows time order.
 */
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SolbeRa.Connect.SQLite.Repository
{
    /// <summary>
    /// File name and init script name that RepositoryBase uses to locate and create the raw event
    /// database.
    /// </summary>
    public class RawEventRepository : RepositoryBase, IRawEventRepository
    {
        protected override string DATABASE_NAME => "rawEvent.db";
        protected override string INIT_DATABASE_SCRIPT => "initRawEventsDatabase.sql";
        /// <summary>
        /// Treats dbPath as a directory and appends rawEvent.db directly rather than going through
        /// GetDBPath, so a path ending in ".db" gets the file name appended as well. The database
        /// is created only if that file is missing.
        /// </summary>
        public void InitDatabase(string dbPath)
        {
            try
            {
                string db = Path.Combine(dbPath, DATABASE_NAME);
                lock (db)
                {
                    CheckDatabase(db);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns one page of a single machine's events, newest DateTime first, optionally bounded
        /// by a DateTime range.
        /// </summary>
        public List<RawEvent> GetAll(int machineId, string dbPath, DateTime from, DateTime to, int pagenumber, int pagesize)
        {
            List<RawEvent> rawEvents = new List<RawEvent>();

            try
            {
                string db = GetDBPath(dbPath);

                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("SELECT MachineId, RequestSent, DateTime, DataReceived,EventOccuredAt ");
                        sb.Append("FROM RawEvent WHERE MachineId = @machineId ");

                        // A year of 2020 or earlier means the bound is unset. The optional clauses
                        // always follow the MachineId condition, so they are joined with AND.
                        if (from.Year > 2020)
                            sb.Append("AND DateTime >= @fromDate ");
                        if (to.Year > 2020)
                            sb.Append("AND DateTime <= @toDate ");

                        sb.Append("ORDER BY DateTime DESC ");
                        sb.Append("LIMIT @pageSize OFFSET @offset");

                        using (var command = new SqliteCommand(sb.ToString(), connection))
                        {
                            command.Parameters.AddWithValue("@machineId", machineId);
                            // Each optional parameter is bound under the same condition that added
                            // its placeholder; a placeholder without a value makes the command
                            // fail.
                            if (from.Year > 2020)
                                command.Parameters.AddWithValue("@fromDate", from.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));

                            if (to.Year > 2020)
                                command.Parameters.AddWithValue("@toDate", to.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));

                            command.Parameters.AddWithValue("@pageSize", pagesize);
                            // The offset is computed in C#: pagesize 20 and pagenumber 2 give
                            // OFFSET 20, and pagenumber 1 gives 0.
                            command.Parameters.AddWithValue("@offset", pagesize * (pagenumber - 1));

                            connection.Open();

                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var rawEvent = new RawEvent();
                                    if (!reader.IsDBNull(0))
                                    {
                                        rawEvent.MachineId = reader.GetInt32(0);
                                    }
                                    if (!reader.IsDBNull(1))
                                    {
                                        rawEvent.RequestSent = reader.GetString(1);
                                    }
                                    if (!reader.IsDBNull(2))
                                    {
                                        // The DateTime column is read into OccuredAt, parsed from
                                        // its stored text.
                                        rawEvent.OccuredAt = DateTime.Parse(reader.GetString(2));
                                    }
                                    if (!reader.IsDBNull(3))
                                    {
                                        rawEvent.DataReceived = reader.GetString(3);
                                    }
                                    if (!reader.IsDBNull(4))
                                    {
                                        rawEvent.EventOccuredAt = reader.GetString(4);
                                    }
                                    rawEvents.Add(rawEvent);
                                }
                                reader.Close();
                            }

                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this wrapper keeps the original exception as the inner
                // exception and prefixes the message.
                throw new Exception("Error fetching raw events: " + ex.Message, ex);
            }

            return rawEvents;
        }

        /// <summary>
        /// Inserts one event in its own transaction. On failure it logs to the console, rolls back
        /// and rethrows.
        /// </summary>
        public void Insert(string dbPath, RawEvent rawEvent)
        {
            try
            {
                string db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        connection.Open();
                        using (var transaction = connection.BeginTransaction())
                        {
                            try
                            {
                                InsertEvent(connection, transaction, rawEvent);

                                transaction.Commit();
                            }
                            catch (Exception excp)
                            {
                                Console.WriteLine(excp.ToString());
                                transaction.Rollback();
                                throw;
                            }
                            finally
                            {
                                transaction.Dispose();
                                connection.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Inserts the whole list in one transaction, so either all rows are committed or none are;
        /// an empty list commits nothing.
        /// </summary>
        public void Insert(string dbPath, List<RawEvent> rawEvents)
        {
            try
            {
                string db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        connection.Open();
                        using (var transaction = connection.BeginTransaction())
                        {
                            try
                            {
                                foreach (var rawEvent in rawEvents)
                                {
                                    InsertEvent(connection, transaction, rawEvent);
                                }
                                transaction.Commit();
                            }
                            catch (Exception excp)
                            {
                                Console.WriteLine(excp.ToString());
                                transaction.Rollback();
                                throw;
                            }
                            finally
                            {
                                transaction.Dispose();
                                connection.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Runs the insert on the caller's connection and transaction without committing. Null
        /// strings are stored as empty strings, not NULL, so GetAll reads "" back. OccuredAt is
        /// always formatted, so an unset value is stored as "0001-01-01 00:00:00.000".
        /// </summary>
        private static void InsertEvent(SqliteConnection connection, SqliteTransaction transaction, RawEvent rawEvent)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Insert into RawEvent(MachineId,RequestSent, DateTime, DataReceived,EventOccuredAt) Values(");
            sb.Append("@MachineId, @RequestSent, @DateTime, @DataReceived, @EventOccuredAt");
            sb.AppendLine(");");
            SqliteCommand command = new SqliteCommand(sb.ToString(), connection);
            command.CommandType = System.Data.CommandType.Text;
            command.Parameters.AddWithValue("@MachineId", rawEvent.MachineId);
            command.Parameters.AddWithValue("@RequestSent", (object)rawEvent.RequestSent ?? string.Empty);
            command.Parameters.AddWithValue("@DateTime", rawEvent.OccuredAt.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            command.Parameters.AddWithValue("@DataReceived", (object)rawEvent.DataReceived ?? string.Empty);
            command.Parameters.AddWithValue("@EventOccuredAt", (object)rawEvent.EventOccuredAt ?? string.Empty);
            command.Transaction = transaction;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Copies the importProcessedEvents.cmd template into dbPath on every call, overwriting any
        /// earlier copy. It puts csvFile in place of the "RawEvent.csv" placeholder, doubles every
        /// backslash, then recreates rawEvent.db in the application base directory, which empties
        /// any existing file there.
        /// </summary>
        public void Import(string dbPath, string csvFile)
        {
            string destPath = Path.Combine(dbPath, "importProcessedEvents.cmd");
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "commands", "importProcessedEvents.cmd"), destPath, true);
                string file = File.ReadAllText(destPath);
                file = file.Replace(@"RawEvent.csv", csvFile);
                file = file.Replace(@"\", @"\\");
                File.WriteAllText(destPath, file);
            }
            string db = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DATABASE_NAME);
            lock (db)
            {
                CreateDatabase(db);
            }
        }
        /// <summary>
        /// With retainDays above 0, the cutoff is the current time minus retainDays, keeping the
        /// time of day: retainDays 1 at 15:30 deletes rows before 15:30 the previous day. The
        /// cutoff is inlined into the SQL. With 0 or a negative value, every row is deleted.
        /// </summary>
        public void Delete(string dbPath, int retainDays)
        {
            try
            {
                string db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        connection.Open();
                        StringBuilder sb = new StringBuilder();
                        if (retainDays > 0)
                        {
                            var from = DateTime.Now.AddDays(-retainDays);
                            sb.AppendFormat("delete from RawEvent where DateTime < '{0}'", from.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                        }
                        else
                        {
                            sb.AppendFormat("delete from RawEvent");
                        }
                        System.Data.Common.DbCommand command = new SqliteCommand(sb.ToString(), connection);
                        command.CommandType = System.Data.CommandType.Text;
                        command.ExecuteNonQuery();
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// A path ending in ".db" is used as the database file; any other path is treated as a
        /// directory and gets rawEvent.db appended.
        /// </summary>
        private string GetDBPath(string dbPath)
        {
            if (dbPath.EndsWith(".db"))
                return dbPath;
            return Path.Combine(dbPath, DATABASE_NAME);
        }
    }
}
