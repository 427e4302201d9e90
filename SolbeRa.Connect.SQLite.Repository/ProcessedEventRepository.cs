/*
 * Stores processed machine events in a SQLite file and reads them back, opening a new connection
 * for every call. Each public method resolves the file with GetDBPath and gets a connection from
 * RepositoryBase.GetConnection, which builds the file from the init script when it is missing. The
 * method then runs one statement, or one transaction for inserts, and closes the connection.
 * Inserts go through InsertEvent, and reads map rows through ReadEventParameters, so that method
 * depends on the column order of both SELECT statements. Syncing pairs GetNotSyncEvents, which
 * fetches rows with IsSync 0, with Update, which sets IsSync to 1 by ClientRefId.
 */
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SolbeRa.Connect.SQLite.Repository
{
    public class ProcessedEventRepository : RepositoryBase, IProcessedEventRepository
    {
        /// <summary>
        /// File name and init script name that RepositoryBase uses to locate and create this
        /// repository's database.
        /// </summary>
        protected override string DATABASE_NAME => "processedEvent.db";
        protected override string INIT_DATABASE_SCRIPT => "initProcessedEventsDatabase.sql";
        /// <summary>
        /// Creates the database file, and its directory if needed, from the init script only when
        /// the resolved file does not exist; an existing file is left as it is.
        /// </summary>
        public void InitDatabase(string dbPath)
        {
            try
            {
                var db = GetDBPath(dbPath);
                lock (db)
                {
                    CheckDatabase(db);
                }
            }
            catch (Exception ex)
            {

                // Callers receive a plain Exception carrying only the message; the original
                // exception type and stack are not passed on. The other try blocks in this class
                // do the same.
                throw new Exception(ex.Message);
            }

        }
        /// <summary>
        /// Returns one page of events, newest OccuredAt first, optionally bounded by an OccuredAt
        /// range.
        /// </summary>
        public List<ProcessedEvent> GetAll(string dbPath, DateTime from, DateTime to, int pagenumber, int pagesize)
        {
            List<ProcessedEvent> events = new List<ProcessedEvent>();
            try
            {
                var db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        string selectStr = "Select SessionId, MachineId, EventId, OccuredAt, ExtraInfo, ClientRefId, LineNumber, LineStatus, IsSync, DeviceId,EventOccuredAt from ProcessedEvent ";
                        // A year of 2020 or earlier means the bound is unset, so default(DateTime)
                        // skips the filter. The bound is inlined as quoted text and compared with
                        // the stored text timestamps, which sorts by time because the format is
                        // fixed-width and zero-padded.
                        if (from.Year > 2020)
                            selectStr += $"where OccuredAt >= '{from.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}' ";
                        if (to.Year > 2020)
                        {
                            // Picks the joining keyword from whether the lower bound was added:
                            // with only `to` set the clause is "where OccuredAt <= '...'", and
                            // with both set it is "where ... and ...".
                            selectStr += from.Year > 2020 ? "and " : "where ";
                            selectStr += $"OccuredAt <= '{to.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}' ";
                        }
                        selectStr += "order by OccuredAt desc ";
                        // SQLite evaluates the offset expression. For example, pagesize 50 and
                        // pagenumber 3 give LIMIT 50 OFFSET 100, which is rows 101 to 150, and
                        // pagenumber 1 gives offset 0.
                        selectStr += $"LIMIT {pagesize} OFFSET {pagesize} * ({pagenumber} - 1)";
                        connection.Open();
                        SqliteCommand command = new SqliteCommand(selectStr, connection);
                        command.CommandType = System.Data.CommandType.Text;
                        var reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Field mapping is by ordinal, so the column list in selectStr must
                            // stay in the order ReadEventParameters expects.
                            var eventObj = (ReadEventParameters(reader));
                            events.Add(eventObj);
                        }
                        reader.Close();
                        connection.Close();
                    }
                }

            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
            return events;
        }
        /// <summary>
        /// Inserts one event in its own transaction. On failure the error is written to the
        /// console, the transaction is rolled back and the exception is rethrown, so no partial row
        /// remains.
        /// </summary>
        public void Insert(string dbPath, ProcessedEvent processedEvent)
        {
            try
            {
                var db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        connection.Open();
                        using (var transaction = connection.BeginTransaction())
                        {
                            try
                            {
                                InsertEvent(connection, transaction, processedEvent);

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
        /// Inserts the whole list in a single transaction, so either every event is committed or
        /// none are; an empty list commits nothing.
        /// </summary>
        public void Insert(string dbPath, List<ProcessedEvent> processedEvents)
        {
            try
            {
                var db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {

                        connection.Open();
                        using (var transaction = connection.BeginTransaction())
                        {
                            try
                            {
                                foreach (var processedEvent in processedEvents)
                                {
                                    InsertEvent(connection, transaction, processedEvent);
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
        /// Binds every field as a parameter and runs the insert on the caller's connection and
        /// transaction. It does not commit; the calling Insert method decides commit or rollback.
        /// </summary>
        private static void InsertEvent(SqliteConnection connection, SqliteTransaction transaction, ProcessedEvent processedEvent)
        {
            var insertCommand = new SqliteCommand
            (@"
        INSERT INTO ProcessedEvent
        (MachineId, EventId, SessionId, LineNumber, LineStatus, ClientRefId,
         OccuredAt, ExtraInfo, DeviceId, IsSync, EventOccuredAt)
        VALUES
        (@MachineId, @EventId, @SessionId, @LineNumber, @LineStatus, @ClientRefId,
         @OccuredAt, @ExtraInfo, @DeviceId, @IsSync, @EventOccuredAt);
    ", connection, transaction);

            insertCommand.Parameters.Add("@MachineId", SqliteType.Integer).Value = processedEvent.MachineId;
            insertCommand.Parameters.Add("@EventId", SqliteType.Integer).Value = processedEvent.EventId;
            insertCommand.Parameters.Add("@SessionId", SqliteType.Integer).Value = processedEvent.SessionId;
            insertCommand.Parameters.Add("@LineNumber", SqliteType.Integer).Value = processedEvent.LineNumber;
            insertCommand.Parameters.Add("@LineStatus", SqliteType.Integer).Value = processedEvent.LineStatus;
            // Null ClientRefId, DeviceId and EventOccuredAt values are stored as SQL NULL, not as
            // empty strings.
            insertCommand.Parameters.Add("@ClientRefId", SqliteType.Text).Value = (object)processedEvent.ClientRefId ?? DBNull.Value;
            // An unset OccuredAt (DateTime.MinValue) is stored as NULL. Such rows never satisfy
            // the OccuredAt range filters in GetAll or the cutoff in Delete, because comparisons
            // with NULL are not true.
            insertCommand.Parameters.Add("@OccuredAt", SqliteType.Text).Value = processedEvent.OccuredAt != DateTime.MinValue
                ? (object)processedEvent.OccuredAt.ToString("yyyy-MM-dd HH:mm:ss.fff") : DBNull.Value;
            // ExtraInfo is stored as JSON text, and ReadEventParameters deserializes it back as
            // Dictionary<string, string>.
            insertCommand.Parameters.Add("@ExtraInfo", SqliteType.Text).Value =
            processedEvent.ExtraInfo != null ? (object)JsonConvert.SerializeObject(processedEvent.ExtraInfo) : DBNull.Value;
            insertCommand.Parameters.Add("@DeviceId", SqliteType.Text).Value = (object)processedEvent.DeviceId ?? DBNull.Value;
            insertCommand.Parameters.Add("@IsSync", SqliteType.Integer).Value = processedEvent.IsSync;
            insertCommand.Parameters.Add("@EventOccuredAt", SqliteType.Text).Value = (object)processedEvent.EventOccuredAt ?? DBNull.Value;

            insertCommand.Transaction = transaction;
            insertCommand.ExecuteNonQuery();
        }
        /// <summary>
        /// Uses only ClientRefId from the given event and sets IsSync to 1 on every row with that
        /// ClientRefId; the event's other fields are ignored. A null ClientRefId becomes '', which
        /// matches only rows that store an empty string, not rows where the column is NULL.
        /// </summary>
        public void Update(string dbPath, ProcessedEvent processedEvent)
        {
            try
            {
                var db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        connection.Open();
                        StringBuilder sb = new StringBuilder();
                        sb.Append("Update ProcessedEvent set IsSync = 1 where ClientRefId = @ClientRefId");
                        SqliteCommand command = new SqliteCommand(sb.ToString(), connection);
                        command.CommandType = System.Data.CommandType.Text;
                        command.Parameters.AddWithValue("@ClientRefId", processedEvent.ClientRefId ?? string.Empty);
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
        /// Returns at most 100 events with IsSync 0, oldest OccuredAt first. Once those are marked
        /// with Update, the next call returns the following 100.
        /// </summary>
        public List<ProcessedEvent> GetNotSyncEvents(string dbPath)
        {
            List<ProcessedEvent> processedEvents = new List<ProcessedEvent>();
            try
            {
                var db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        connection.Open();
                        // SQLite treats the keyword false as 0, so this matches rows whose IsSync
                        // integer is 0.
                        SqliteCommand command = new SqliteCommand("select SessionId, MachineId, EventId, OccuredAt, ExtraInfo, ClientRefId, LineNumber, LineStatus, IsSync, DeviceId,EventOccuredAt from ProcessedEvent where IsSync = false order by OccuredAt LIMIT 100", connection);
                        command.CommandType = System.Data.CommandType.Text;
                        var reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            var processedEvent = ReadEventParameters(reader);
                            processedEvents.Add(processedEvent);
                        }
                        reader.Close();
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {

                throw new Exception(ex.Message);
            }
            return processedEvents;
        }
        /// <summary>
        /// Builds an event from a row whose columns are, in order: SessionId, MachineId, EventId,
        /// OccuredAt, ExtraInfo, ClientRefId, LineNumber, LineStatus, IsSync, DeviceId,
        /// EventOccuredAt. A NULL column leaves the property at its default value.
        /// </summary>
        private ProcessedEvent ReadEventParameters(SqliteDataReader reader)
        {
            var newEvent = new ProcessedEvent();
            if (!reader.IsDBNull(0))
            {
                newEvent.SessionId = reader.GetInt64(0);
            }
            if (!reader.IsDBNull(1))
            {
                newEvent.MachineId = reader.GetInt32(1);
            }
            if (!reader.IsDBNull(2))
            {
                newEvent.EventId = reader.GetInt32(2);
            }
            if (!reader.IsDBNull(3))
            {
                // OccuredAt is stored as text, so it is parsed back into a DateTime here.
                newEvent.OccuredAt = DateTime.Parse(reader.GetString(3));
            }
            if (!reader.IsDBNull(4))
            {
                newEvent.ExtraInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.GetString(4));
            }
            if (!reader.IsDBNull(5))
            {
                newEvent.ClientRefId = reader.GetString(5);
            }
            if (!reader.IsDBNull(6))
            {
                newEvent.LineNumber = reader.GetInt32(6);
            }
            if (!reader.IsDBNull(7))
            {
                newEvent.LineStatus = reader.GetInt32(7);
            }
            if (!reader.IsDBNull(8))
            {
                // IsSync is stored as an integer (0 or 1) and read back as an int, not a bool.
                newEvent.IsSync = reader.GetInt32(8);
            }
            if (!reader.IsDBNull(9))
            {
                newEvent.DeviceId = reader.GetString(9);
            }
            if (!reader.IsDBNull(10))
            {
                newEvent.EventOccuredAt = reader.GetString(10);
            }
            return newEvent;
        }
        /// <summary>
        /// On the first call, copies the import command template from the application's commands
        /// folder into dbPath, puts csvFile in place of the "ProcessedEvent.csv" placeholder and
        /// doubles every backslash. For example, C:\in\a.csv becomes C:\\in\\a.csv, and the
        /// template's own backslashes are doubled too. Later calls keep the existing copy. It then
        /// recreates processedEvent.db in the application base directory, not in dbPath;
        /// CreateDatabase empties any existing file there first.
        /// </summary>
        public void Import(string dbPath, string csvFile)
        {
            string destPath = Path.Combine(dbPath, "importProcessedEvents.cmd");
            if (!File.Exists(destPath))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "commands", "importProcessedEvents.cmd"), destPath, true);
                string file = File.ReadAllText(destPath);
                file = file.Replace(@"ProcessedEvent.csv", csvFile);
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
        /// With retainDays above 0, deletes rows whose OccuredAt is before midnight today minus
        /// retainDays. For example, retainDays 7 keeps everything from midnight seven days ago
        /// onward, and rows with NULL OccuredAt are not matched. With 0 or a negative value, every
        /// row is deleted.
        /// </summary>
        public void Delete(string dbPath, int retainDays)
        {
            try
            {
                var db = GetDBPath(dbPath);
                lock (db)
                {
                    using (var connection = GetConnection(db))
                    {
                        connection.Open();

                        StringBuilder sb = new StringBuilder();
                        if (retainDays > 0)
                        {
                            var from = DateTime.Today.AddDays(-retainDays);
                            sb.AppendFormat("delete from ProcessedEvent where OccuredAt < '{0}'", from.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                        }
                        else
                        {
                            sb.AppendFormat("delete from ProcessedEvent");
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
        /// directory. For example, "data" resolves to "data/processedEvent.db", joined with the
        /// platform's separator.
        /// </summary>
        private string GetDBPath(string dbPath)
        {
            if (dbPath.EndsWith(".db"))
                return dbPath;
            return Path.Combine(dbPath, DATABASE_NAME);
        }
    }
}
