/*
 * Stores and reads one activation record in the Activate table of an SQLite database. Each method
 * resolves the database file with GetDBPath and opens its own connection from GetConnection under
 * a lock on that path string. Each then runs a single statement and closes the connection. Save
 * adds a new row on every call rather than replacing one. Get turns the first row the table
 * returns into an Activate, or returns null when the table is empty.
 */
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Text;

namespace SolbeRa.Connect.SQLite.Repository
{
    public class ActivateRepository : LWCRepositoryBase, IActivateRepository
    {
        /// <summary>
        /// Inserts one new row for the given activation; any exception from path resolution,
        /// opening or executing is caught and thrown again to the caller.
        /// </summary>
        public void Save(string dbPath, Activate activate)
        {
            try
            {
                var path = GetDBPath(dbPath);

                lock (path)
                {
                    using SqliteConnection conn = GetConnection(path);
                    conn.Open();
                    var insertStatment = new StringBuilder();
                    insertStatment.Append("Insert into Activate(CustomerCode, PlantCode, AppId, AppSecret, IsActivated,ConnectorId) Values(");
                    // IsActivated goes into the statement text in its ToString form (True or
                    // False), while the other values are bound as parameters.
                    insertStatment.AppendFormat("@customerCode, @plantCode, @appId, @appSecret, {0},@connectorId", activate.IsActivated);
                    insertStatment.AppendLine(");");
                    var insertCommand = new SqliteCommand(insertStatment.ToString(), conn);
                    insertCommand.CommandType = System.Data.CommandType.Text;
                    // A null text field is stored as an empty string, so a later Get returns ""
                    // rather than null for it.
                    insertCommand.Parameters.AddWithValue("@customerCode", activate.CustomerCode ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@plantCode", activate.PlantCode ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@appId", activate.AppId ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@appSecret", activate.AppSecret ?? string.Empty);
                    insertCommand.Parameters.AddWithValue("@connectorId", activate.ConnectorId ?? string.Empty);
                    insertCommand.ExecuteNonQuery();
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns null when the Activate table has no rows. Otherwise it maps only the first row
        /// the query yields, since the query has no WHERE or ORDER BY.
        /// </summary>
        public Activate Get(string dbPath)
        {
            Activate? activate = null;
            try
            {
                var path = GetDBPath(dbPath);
                lock (path)
                {

             
                using (SqliteConnection conn = GetConnection(path))
                {
                    conn.Open();
                    var sqlStatment = new StringBuilder();
                    sqlStatment.AppendFormat("Select  Id, CustomerCode, PlantCode, AppId, AppSecret, IsActivated,ConnectorId from Activate");
                    SqliteCommand readerCommand = new SqliteCommand(sqlStatment.ToString(), conn) { CommandType = System.Data.CommandType.Text };
                    SqliteDataReader reader = readerCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        activate = new Activate();
                        // Each column is checked for NULL before it is read, so a NULL column
                        // leaves the property at the value a new Activate starts with. Ordinals 0
                        // to 6 follow the select list, so reordering that list means changing
                        // these indexes.
                        if (!reader.IsDBNull(0))
                        {
                            activate.Id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            activate.CustomerCode = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            activate.PlantCode = reader.GetString(2);
                        }

                        if (!reader.IsDBNull(3))
                        {
                            activate.AppId = reader.GetString(3);
                        }
                        if (!reader.IsDBNull(4))
                        {
                            activate.AppSecret = reader.GetString(4);
                        }
                        if (!reader.IsDBNull(5))
                        {
                            activate.IsActivated = reader.GetBoolean(5);
                        }
                        if (!reader.IsDBNull(6))
                        {
                            activate.ConnectorId = reader.GetString(6);
                        }



                    }
                    reader.Close();
                    conn.Close();
                }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return activate;
        }
        /// <summary>
        /// A path ending in .db is taken as the database file itself; anything else is treated as a
        /// folder and joined with DATABASE_NAME. For example, "data" becomes "data\LWC.db" on
        /// Windows. The check is case-sensitive, so "x.DB" is treated as a folder, and a null
        /// dbPath throws.
        /// </summary>
        private string GetDBPath(string dbPath)
        {
            if ((dbPath.EndsWith(".db")))
                return dbPath;
            return Path.Combine(dbPath, DATABASE_NAME);
        }

    }
}
