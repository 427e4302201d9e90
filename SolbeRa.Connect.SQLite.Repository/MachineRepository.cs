/*
 * Creates, reads, updates and deletes machine records in the Machine table of the LWC SQLite
 * database, logging progress through Serilog. Every method resolves the database file with
 * GetDBPath and opens its own connection from GetConnection under a lock on that path string;
 * Insert runs two statements on that connection, the others one. GetAll and Get turn rows into
 * Machine objects through ReadMachineParameters, which reads the three flag columns with
 * bool.Parse, so writers store those flags as the text True or False. RegisterMachine,
 * SetIsProcessing and LockMachineContolPanel each change a single column of the row that has the
 * machine's Id.
 */
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Text;

namespace SolbeRa.Connect.SQLite.Repository
{
    public class MachineRepository : LWCRepositoryBase, IMachineRepository
    {
        /// <summary>
        /// One Serilog logger shared by all instances, tagged with MachineRepository as its source
        /// context.
        /// </summary>
        private static readonly ILogger _logger = Log.ForContext<MachineRepository>();
        /// <summary>
        /// Returns every machine when name is null or empty; otherwise it filters with SQL LIKE, so
        /// name works as a pattern. For example, "Press%" matches "Press 1" and "Press 2", while
        /// "Press" alone matches only a name equal to it, ignoring ASCII case under SQLite's
        /// default LIKE. No match gives an empty list.
        /// </summary>
        public List<Machine> GetAll(string dbPath, string name = null)
        {
            List<Machine> machines = new();
            _logger.Debug("Get all machines method is invoked");

            try
            {
                var path = GetDBPath(dbPath);
                lock (path)
                {
                    using (SqliteConnection conn = GetConnection(path))
                    {
                        conn.Open();
                        var queryStatement = "Select Id, Name, LogFile,DeviceTypeId, DeviceTypeName, DeviceSerialNumber, Settings, SendDataToServer,LockMachineContolPanel, DaysToRetainRawEvents, DaysToRetainProcessedEvents, IsProcessing from Machine ";
                        if (!string.IsNullOrEmpty(name))
                        {
                            queryStatement = queryStatement + " where Name like @name";

                        }
                        SqliteCommand readerCommand = new SqliteCommand(queryStatement, conn) { CommandType = System.Data.CommandType.Text };
                        // The clause and its parameter are added under the same test, so the
                        // statement and the bound parameters stay matched.
                        if (!string.IsNullOrEmpty(name))
                        {
                            readerCommand.Parameters.AddWithValue("@name", name);
                        }
                        SqliteDataReader reader = readerCommand.ExecuteReader();
                        // Each row becomes one Machine through ReadMachineParameters, in whatever
                        // order SQLite returns them, since there is no ORDER BY.
                        while (reader.Read())
                        {
                            var machine = ReadMachineParameters(reader);
                            machines.Add(machine);
                        }
                        reader.Close();
                        conn.Close();
                    }
                }
                _logger.Debug("Machines fetched successfully from database");
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while fetching machines from database", ex);
                throw ex;
            }

            return machines;
        }

        /// <summary>
        /// Inserts one row and returns its new Id, which is also written back into machine.Id.
        /// machine.DeviceType must not be null because both its Id and Name are read; a
        /// NullReferenceException there is logged and rethrown like any other error.
        /// </summary>
        public int Insert(string dbPath, Machine machine)
        {

            try
            {
                _logger.Debug("Insert machine method is invoked");
                var path = GetDBPath(dbPath);
                lock (path)
                {
                    using (SqliteConnection conn = GetConnection(path))
                    {
                        conn.Open();
                        var insertStatment = new StringBuilder();
                        insertStatment.Append("Insert into Machine( Name,LogFile, DeviceTypeId, DeviceTypeName, Settings, DeviceSerialNumber, SendDataToServer,LockMachineContolPanel, DaysToRetainRawEvents, DaysToRetainProcessedEvents,IsProcessing) Values(");
                        // DeviceTypeId, the flags and the retention days go into the statement as
                        // quoted text from ToString. For example, SendDataToServer true becomes
                        // 'True', the form ReadMachineParameters parses back. The string fields
                        // are bound as parameters, with null stored as an empty string.
                        insertStatment.AppendFormat("@name, @logFile, '{0}', @deviceTypeName, @settings, @deviceSerialNumber, '{1}', '{2}', '{3}','{4}','{5}'", machine.DeviceType.Id, machine.SendDataToServer, machine.LockMachineContolPanel, machine.DaysToRetainRawEvents, machine.DaysToRetainProcessedEvents, machine.IsProcessing);
                        insertStatment.AppendLine(");");
                        var insertCommand = new SqliteCommand(insertStatment.ToString(), conn);
                        insertCommand.CommandType = System.Data.CommandType.Text;
                        insertCommand.Parameters.AddWithValue("@name", machine.Name ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@logFile", machine.LogFile ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@deviceTypeName", machine.DeviceType.Name ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@settings", machine.Settings ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@deviceSerialNumber", machine.DeviceSerialNumber ?? string.Empty);
                        insertCommand.ExecuteNonQuery();
                        // last_insert_rowid is tracked per connection, so it must run on this same
                        // open connection right after the insert to return the rowid just created.
                        // Convert.ToInt32 narrows SQLite's 64-bit value.
                        var idCommand = new SqliteCommand("select last_insert_rowid();", conn);
                        machine.Id = Convert.ToInt32(idCommand.ExecuteScalar());


                        conn.Close();
                    }
                }
                _logger.Debug("Machine inserted successfully");

            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while inserting machine to database", ex);
                throw ex;

            }

            return machine.Id;
        }
        /// <summary>
        /// Removes the row with this Id. An Id that matches no row changes nothing and raises no
        /// error.
        /// </summary>
        public void Delete(string dbPath, int machineId)
        {
            try
            {
                _logger.Debug("Delete machine methode is invoked");
                var path = GetDBPath(dbPath);
                lock (path)
                {
                    using (SqliteConnection conn = GetConnection(path))
                    {
                        conn.Open();
                        var insertStatment = new StringBuilder();
                        // machineId is an int, so formatting yields a plain number, e.g. "delete
                        // from Machine where Id = 7".
                        insertStatment.AppendFormat("delete from Machine where Id = {0} ", machineId);
                        var insertCommand = new SqliteCommand(insertStatment.ToString(), conn);
                        insertCommand.CommandType = System.Data.CommandType.Text;
                        insertCommand.ExecuteNonQuery();


                        conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while deleting machine from database", ex);
                throw ex;

            }
        }

        /// <summary>
        /// Rewrites the editable columns of the row with machine.Id but leaves IsProcessing alone,
        /// which SetIsProcessing changes. As in Insert, flags are written as 'True' or 'False' text
        /// and string fields are bound as parameters. Here the retention days go in unquoted.
        /// </summary>
        public void Update(string dbPath, Machine machine)
        {
            try
            {
                _logger.Debug("Update machine method is invoked");

                var path = GetDBPath(dbPath);
                lock (path)
                {


                    using (SqliteConnection conn = GetConnection(path))
                    {
                        conn.Open();
                        var insertStatment = new StringBuilder();
                        insertStatment.Append("Update Machine set  Name = @name,LogFile=@logFile, DeviceTypeId = '" + machine.DeviceType.Id.ToString() + "' , DeviceTypeName = @deviceTypeName, Settings = @settings, DeviceSerialNumber = @deviceSerialNumber, SendDataToServer = '" + machine.SendDataToServer.ToString() + "', LockMachineContolPanel ='" + machine.LockMachineContolPanel.ToString() + "', DaysToRetainRawEvents = " + machine.DaysToRetainRawEvents.ToString() + " , DaysToRetainProcessedEvents = " + machine.DaysToRetainProcessedEvents.ToString() + "  where Id = '" + machine.Id.ToString() + "'");
                        var insertCommand = new SqliteCommand(insertStatment.ToString(), conn);
                        insertCommand.CommandType = System.Data.CommandType.Text;
                        insertCommand.Parameters.AddWithValue("@name", machine.Name ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@logFile", machine.LogFile ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@deviceTypeName", machine.DeviceType.Name ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@settings", machine.Settings ?? string.Empty);
                        insertCommand.Parameters.AddWithValue("@deviceSerialNumber", machine.DeviceSerialNumber ?? string.Empty);
                        insertCommand.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                _logger.Debug("Machine updated successfully");

            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while updating machine, {0}", ex);
                throw;
            }
        }
        /// <summary>
        /// Returns the machine with this Id, or null when no row matches. Errors are logged and the
        /// method then returns null instead of throwing, so a caller gets null both for a failure
        /// and for a missing row.
        /// </summary>
        public Machine Get(string dbPath, int id)
        {
            Machine machine = null;
            try
            {
                _logger.Debug("Get machine method is invoked");

                var path = GetDBPath(dbPath);
                lock (path)
                {

                    using (SqliteConnection conn = GetConnection(path))
                    {
                        conn.Open();
                        var sqlStatment = new StringBuilder();
                        sqlStatment.AppendFormat("Select Id, Name,LogFile, DeviceTypeId, DeviceTypeName, DeviceSerialNumber, Settings, SendDataToServer,LockMachineContolPanel, DaysToRetainRawEvents, DaysToRetainProcessedEvents, IsProcessing from Machine  where Id = {0} ", id);
                        SqliteCommand readerCommand = new SqliteCommand(sqlStatment.ToString(), conn) { CommandType = System.Data.CommandType.Text };
                        SqliteDataReader reader = readerCommand.ExecuteReader();
                        if (reader.Read())
                        {
                            machine = ReadMachineParameters(reader);
                        }
                        reader.Close();
                        conn.Close();
                    }
                }
                _logger.Debug("Machine fetched successfully");
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while fetching machine from database, {0}", ex);
            }
            return machine;
        }
        /// <summary>
        /// Maps one row in the 12-column order that both GetAll and Get select, so changing either
        /// select list means changing these ordinals. A NULL column leaves the property at the
        /// value a new Machine starts with.
        /// </summary>
        private Machine ReadMachineParameters(SqliteDataReader reader)
        {
            var machine = new Machine();
            if (!reader.IsDBNull(0))
            {
                machine.Id = reader.GetInt32(0);
            }
            if (!reader.IsDBNull(1))
            {
                machine.Name = reader.GetString(1);
            }
            if (!reader.IsDBNull(2))
            {
                machine.LogFile = reader.GetString(2);
            }
            // Writes into machine.DeviceType, so a new Machine must already hold a DeviceType
            // instance or this line throws.
            if (!reader.IsDBNull(3))
            {
                machine.DeviceType.Id = reader.GetInt32(3);
            }
            if (!reader.IsDBNull(4))
            {
                machine.DeviceType.Name = reader.GetString(4);
            }
            if (!reader.IsDBNull(5))
            {
                machine.DeviceSerialNumber = reader.GetString(5);
            }
            if (!reader.IsDBNull(6))
            {
                machine.Settings = reader.GetString(6);
            }
            // Flag columns are read as text and parsed with bool.Parse, which accepts "True" or
            // "False" in any case, as the writers here store them. It throws FormatException on
            // values such as "1" or "0".
            if (!reader.IsDBNull(7))
            {
                machine.SendDataToServer = bool.Parse(reader.GetString(7));
            }
            if (!reader.IsDBNull(8))
            {
                machine.LockMachineContolPanel = bool.Parse(reader.GetString(8));
            }
            if (!reader.IsDBNull(9))
            {
                machine.DaysToRetainRawEvents = reader.GetInt32(9);
            }
            if (!reader.IsDBNull(10))
            {
                machine.DaysToRetainProcessedEvents = reader.GetInt32(10);
            }
            if (!reader.IsDBNull(11))
            {
                machine.IsProcessing = bool.Parse(reader.GetString(11));
            }
            return machine;
        }

        /// <summary>
        /// Updates only SendDataToServer for the row with machine.Id, writing the flag as 'True' or
        /// 'False'. Other columns are untouched, and an Id with no row changes nothing.
        /// </summary>
        public void RegisterMachine(string dbPath, Machine machine)
        {
            try
            {
                _logger.Debug("Register device method is invoked");

                var path = GetDBPath(dbPath);
                lock (path)
                {
                    using (SqliteConnection conn = GetConnection(path))
                    {
                        conn.Open();
                        var insertStatment = new StringBuilder();
                        insertStatment.Append("Update Machine set  SendDataToServer = '" + machine.SendDataToServer.ToString() + "' where Id = '" + machine.Id.ToString() + "'");
                        var insertCommand = new SqliteCommand(insertStatment.ToString(), conn);
                        insertCommand.CommandType = System.Data.CommandType.Text;
                        insertCommand.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                _logger.Debug("Device updated successfully");

            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while registering device", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Updates only IsProcessing for the row with machine.Id. There is no try/catch here, so
        /// errors reach the caller without being logged, and the debug message is written only on
        /// success.
        /// </summary>
        public void SetIsProcessing(string dbPath, Machine machine)
        {
            var path = GetDBPath(dbPath);
            lock (path)
            {
                using (SqliteConnection conn = GetConnection(path))
                {
                    conn.Open();
                    var insertStatment = new StringBuilder();
                    insertStatment.Append("Update Machine set  IsProcessing = '" + machine.IsProcessing.ToString() + "' where Id = '" + machine.Id.ToString() + "'");
                    var insertCommand = new SqliteCommand(insertStatment.ToString(), conn);
                    insertCommand.CommandType = System.Data.CommandType.Text;
                    insertCommand.ExecuteNonQuery();
                    conn.Close();
                }
            }

            _logger.Debug("Updated Machine Isprocessing successfully");
        }

        /// <summary>
        /// Updates only LockMachineContolPanel for the row with machine.Id, with the same text form
        /// and error behaviour as SetIsProcessing.
        /// </summary>
        public void LockMachineContolPanel(string dbPath, Machine machine)
        {
            var path = GetDBPath(dbPath);
            lock (path)
            {
                using (SqliteConnection conn = GetConnection(path))
                {
                    conn.Open();
                    var insertStatment = new StringBuilder();
                    insertStatment.Append("Update Machine set  LockMachineContolPanel = '" + machine.LockMachineContolPanel.ToString() + "' where Id = '" + machine.Id.ToString() + "'");
                    var insertCommand = new SqliteCommand(insertStatment.ToString(), conn);
                    insertCommand.CommandType = System.Data.CommandType.Text;
                    insertCommand.ExecuteNonQuery();
                    conn.Close();
                }
            }

            _logger.Debug("Updated Machine LockMachineContolPanel successfully");
        }
        /// <summary>
        /// A path ending in .db is used as given. Any other path is treated as a folder and
        /// combined with DATABASE_NAME, e.g. "machines" gives "machines/LWC.db" on Linux.
        /// </summary>
        private string GetDBPath(string dbPath)
        {
            if ((dbPath.EndsWith(".db")))
                return dbPath;
            return Path.Combine(dbPath, DATABASE_NAME);
        }
    }
}
