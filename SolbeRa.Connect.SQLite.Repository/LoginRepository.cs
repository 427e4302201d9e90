/*
 * Reads and updates user login rows in the User table of the LWC SQLite database. Each method
 * resolves the database file with GetDBPath and opens its own connection from GetConnection under
 * a lock on that path string. The connection is disposed when the block ends. Get returns the
 * first user row, and GetAll returns either every row or those with one login name. Update and
 * GetAll both match LoginName exactly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.Data.Sqlite;

namespace SolbeRa.Connect.SQLite.Repository
{
    public class LoginRepository : LWCRepositoryBase, ILoginRepository
    {
        /// <summary>
        /// Sets the Password of every row whose LoginName equals login.LoginName. When no row
        /// matches, the statement affects nothing and no error is raised.
        /// </summary>
        public void Update(string dbPath, Login login)
        {
            try
            {
                string path = GetDBPath(dbPath);

                lock (path)
                {
                    using SqliteConnection conn = GetConnection(path);
                    conn.Open();

                    SqliteCommand updateCommand = new SqliteCommand("UPDATE User SET Password = @password WHERE LoginName = @loginName", conn);
                    updateCommand.Parameters.AddWithValue("@password", login.Password);
                    updateCommand.Parameters.AddWithValue("@loginName", login.LoginName);
                    updateCommand.ExecuteNonQuery();
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Returns null when the User table is empty. Otherwise it returns only the first row the
        /// query yields, because the query has no filter or ordering.
        /// </summary>
        public Login Get(string dbPath)
        {
            Login? login = null;
            try
            {
                var path = GetDBPath(dbPath);
                lock (path)
                {


                    using SqliteConnection conn = GetConnection(path);
                    conn.Open();

                    var sqlStatment = new StringBuilder();
                    sqlStatment.AppendFormat("Select  Name, LoginName, Password from User");
                    SqliteCommand readerCommand = new SqliteCommand(sqlStatment.ToString(), conn) { CommandType = System.Data.CommandType.Text };
                    SqliteDataReader reader = readerCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        login = new Login();
                        // Maps the same three columns, in the same order, as ReadUserParameters; a
                        // NULL column leaves the Login property at its default.
                        if (!reader.IsDBNull(0))
                        {
                            login.Name = reader.GetString(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            login.LoginName = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            login.Password = reader.GetString(2);
                        }


                    }
                    reader.Close();
                    conn.Close();
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return login;
        }


        /// <summary>
        /// A null or empty loginName returns all users; any other value keeps only rows whose
        /// LoginName equals it exactly. An empty table or no match gives an empty list, never null.
        /// The WHERE clause and its parameter are added under the same test, so the statement and
        /// its parameters stay matched.
        /// </summary>
        public List<Login> GetAll(string dbPath, string loginName = null)
        {
            List<Login> logins = new List<Login>();

            try
            {
                string path = GetDBPath(dbPath);

                lock (path)
                {
                    using SqliteConnection conn = GetConnection(path);
                    conn.Open();

                    string query = "SELECT Name, LoginName, Password FROM User";

                    if (!string.IsNullOrEmpty(loginName))
                    {
                        query += " WHERE LoginName = @LoginName"; 
                    }

                    using (var command = new SqliteCommand(query, conn))
                    {
                        if (!string.IsNullOrEmpty(loginName))
                        {
                            command.Parameters.AddWithValue("@LoginName", loginName);
                        }

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var login = ReadUserParameters(reader);
                                logins.Add(login);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return logins;
        }

        /// <summary>
        /// Expects the reader to sit on a row whose columns 0, 1 and 2 are Name, LoginName and
        /// Password in that order, as GetAll selects them. A NULL column is skipped rather than
        /// read.
        /// </summary>
        public Login ReadUserParameters(SqliteDataReader reader)
        {
            var login = new Login();

            if (!reader.IsDBNull(0))
            {
                login.Name = reader.GetString(0);
            }
            if (!reader.IsDBNull(1))
            {
                login.LoginName = reader.GetString(1);
            }
            if (!reader.IsDBNull(2))
            {
                login.Password = reader.GetString(2);
            }
            return login;
        }

        /// <summary>
        /// Uses a path ending in .db unchanged, e.g. "/app/users.db". Any other path is joined with
        /// DATABASE_NAME, so "/app" gives "/app/LWC.db".
        /// </summary>
        private string GetDBPath(string dbPath)
        {
            if ((dbPath.EndsWith(".db")))
                return dbPath;
            return Path.Combine(dbPath, DATABASE_NAME);
        }
    }
}
