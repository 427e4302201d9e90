/*
 * Stores and reads user rows (Id, Name, LoginName, Password) in the User table of a SQLite
 * database file that sits under a directory the caller supplies. Each public method joins that
 * directory with the inherited DATABASE_NAME, gets a connection from the inherited GetConnection,
 * runs one SQL statement and disposes the connection before returning. Rows are matched by
 * LoginName in every method except Delete, which matches by Id. Failures are logged through the
 * class-wide Serilog logger and then rethrown, so the caller still sees the exception. Success is
 * logged at Debug level only after the statement has completed.
 */
using System.Text;
using Microsoft.Data.Sqlite;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Serilog;

namespace SolbeRa.Connect.SQLite.Repository;

public class UserRepository : LWCRepositoryBase, IUserRepository
{
    /// <summary>
    /// Static, so every instance shares it; its entries carry UserRepository as their source
    /// context.
    /// </summary>
    private static readonly ILogger _logger = Log.ForContext<UserRepository>();
    /// <summary>
    /// Inserts one row. Id is not in the column list, so the statement gives it no value.
    /// </summary>
    public void Create(string dbPath, User user)
    {
        try
        {
            // Each call rebuilds the full file path from the caller's directory and the inherited
            // DATABASE_NAME. That string is both the lock object and the connection target.
            var strDbPath = Path.Combine(dbPath, DATABASE_NAME);
            lock (strDbPath)
            {
                using (var conn = GetConnection(strDbPath))
                {
                    var stringBuilder = new StringBuilder();
                    // The three appends join into one parameterized INSERT, ending in ");" and a
                    // newline.
                    stringBuilder.Append("Insert into User(Name, LoginName, Password) Values(");
                    stringBuilder.Append("@Name, @LoginName, @Password");
                    stringBuilder.AppendLine(");");

                    var command = new SqliteCommand(stringBuilder.ToString(), conn);
                    command.CommandType = System.Data.CommandType.Text;
                    // Null properties are written as empty strings, so this method never writes
                    // NULL into Name, LoginName or Password.
                    command.Parameters.AddWithValue("@Name", user.Name ?? string.Empty);
                    command.Parameters.AddWithValue("@LoginName", user.LoginName ?? string.Empty);
                    command.Parameters.AddWithValue("@Password", user.Password ?? string.Empty);
                    // The affected-row count is discarded. A constraint failure surfaces as an
                    // exception and reaches the catch below.
                    command.ExecuteNonQuery();
                    conn.Close();
                }
            }
            _logger.Debug("User inserted successfully.");
        }
        catch (Exception ex)
        {
            // The error is logged here before it is rethrown, so a caller that logs it again will
            // record it twice.
            _logger.Error(ex, "Error occurred while saving user to database.");
            throw ex;
        }
    }

    /// <summary>
    /// Looks up one user by exact LoginName and returns null when no row matches.
    /// </summary>
    public User Get(string dbPath, string loginName)
    {
        // Declared outside the try so it can be returned after the lock and connection are
        // released. It stays null when the reader finds no row.
        User user = null;
        try
        {
            var strDbPath = Path.Combine(dbPath, DATABASE_NAME);
            lock (strDbPath)
            {
                using (var conn = GetConnection(strDbPath))
                {
                    conn.Open();

                    using (var command = new SqliteCommand("SELECT Id, Name, LoginName, Password FROM User WHERE LoginName = @LoginName", conn))
                    {
                        command.Parameters.AddWithValue("@LoginName", loginName);

                        using (var reader = command.ExecuteReader())
                        {
                            // Only the first matching row is read. Any further rows with the same
                            // LoginName are ignored.
                            if (reader.Read())
                            {
                                // NULL columns become 0 for Id and null for the strings, so a
                                // partially filled row still produces a User rather than throwing.
                                user = new User
                                {
                                    Id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
                                    Name = reader.IsDBNull(1) ? null : reader.GetString(1),
                                    LoginName = reader.IsDBNull(2) ? null : reader.GetString(2),
                                    Password = reader.IsDBNull(3) ? null : reader.GetString(3)
                                };
                            }
                        }
                    }
                }
            }
            _logger.Debug("User fetched successfully for login name: {LoginName}.", loginName);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occurred while fetching user from database for login name: {LoginName}.", loginName);
            throw;
        }
        return user;
    }
    /// <summary>
    /// Rewrites Name, LoginName and Password for the row found by user.LoginName.
    /// </summary>
    public void Update(string dbPath, User user)
    {
        try
        {
            _logger.Debug("Update user method is invoked.");
            var strDbPath = Path.Combine(dbPath, DATABASE_NAME);
            lock (strDbPath)
            {
                using (var conn = GetConnection(strDbPath))
                {
                    conn.Open();
                    var stringBuilder = new StringBuilder();
                    // SET and WHERE share the one @LoginName value, so the row is located by the
                    // login name being written and that column keeps its value; only Name and
                    // Password really change. If no row matches, nothing is updated and no error
                    // is raised.
                    stringBuilder.Append("Update User set  Name = @Name, LoginName = @LoginName, Password = @Password where LoginName = @LoginName");

                    var command = new SqliteCommand(stringBuilder.ToString(), conn);
                    command.CommandType = System.Data.CommandType.Text;
                    command.Parameters.AddWithValue("@Name", user.Name ?? string.Empty);
                    command.Parameters.AddWithValue("@LoginName", user.LoginName ?? string.Empty);
                    command.Parameters.AddWithValue("@Password", user.Password ?? string.Empty);
                    command.ExecuteNonQuery();
                    conn.Close();
                }
            }
            _logger.Debug("User updated successfully.");
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occurred while updating user.");
            throw ex;
        }
    }

    /// <summary>
    /// Changes only Password for the row whose LoginName equals user.LoginName. Name and Id on the
    /// passed User are ignored.
    /// </summary>
    public void UpdatePassword(string dbPath, User user)
    {
        try
        {
            _logger.Debug("Update password method is invoked.");
            var strDbPath = Path.Combine(dbPath, DATABASE_NAME);
            lock (strDbPath)
            {
                using (var conn = GetConnection(strDbPath))
                {
                    conn.Open();
                    var stringBuilder = new StringBuilder();
                    // If no row matches, the statement affects no rows and the method still logs
                    // success.
                    stringBuilder.Append("Update User set   Password = @Password where LoginName = @LoginName");

                    var command = new SqliteCommand(stringBuilder.ToString(), conn);
                    command.CommandType = System.Data.CommandType.Text;
                    command.Parameters.AddWithValue("@Password", user.Password ?? string.Empty);
                    command.Parameters.AddWithValue("@LoginName", user.LoginName ?? string.Empty);
                    command.ExecuteNonQuery();
                    conn.Close();
                }
            }
            _logger.Debug("User password updated successfully.");
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occurred while updating user password.");
            throw;
        }
    }

    /// <summary>
    /// Runs the same UPDATE as UpdatePassword but takes the login name and new password as separate
    /// strings instead of a User.
    /// </summary>
    public void Resetpassword(string dbPath, string userName, string newpassword)
    {
        try
        {
            _logger.Debug("Reset password method is invoked.");
            var strDbPath = Path.Combine(dbPath, DATABASE_NAME);
            lock (strDbPath)
            {
                using (var conn = GetConnection(strDbPath))
                {
                    conn.Open();
                    var stringBuilder = new StringBuilder();
                    stringBuilder.Append("Update User set  Password = @Password where LoginName = @LoginName");

                    var command = new SqliteCommand(stringBuilder.ToString(), conn);
                    command.CommandType = System.Data.CommandType.Text;
                    // Null becomes an empty string here, so a null userName would only match rows
                    // whose LoginName is empty, and a null newpassword stores an empty password.
                    command.Parameters.AddWithValue("@Password", newpassword ?? string.Empty);
                    command.Parameters.AddWithValue("@LoginName", userName ?? string.Empty);
                    command.ExecuteNonQuery();
                    conn.Close();
                }
            }
            _logger.Debug("User password reset successfully.");
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occurred while resetting user password.");
            throw ex;
        }
    }

    /// <summary>
    /// Returns every row of the User table in the order SQLite yields them.
    /// </summary>
    public List<User> GetAll(string dbPath)
    {
        // Created before the try, so an empty table returns an empty list rather than null.
        var users = new List<User>();
        _logger.Debug("Get all users method is invoked.");
        try
        {
            var strDbPath = Path.Combine(dbPath, DATABASE_NAME);
            lock (strDbPath)
            {
                using (var conn = GetConnection(strDbPath))
                {
                    conn.Open();
                    var command = new SqliteCommand("select  Id, Name, LoginName, Password from User ", conn);
                    command.CommandType = System.Data.CommandType.Text;
                    // Rows are read one at a time; the loop ends when Read returns false. The
                    // reader is closed after the loop, before the connection.
                    var reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Each row gets a fresh User. A NULL column is skipped, so that property
                        // keeps whatever default User gives it.
                        var user = new User();
                        if (!reader.IsDBNull(0))
                        {
                            user.Id = reader.GetInt32(0);
                        }
                        if (!reader.IsDBNull(1))
                        {
                            user.Name = reader.GetString(1);
                        }
                        if (!reader.IsDBNull(2))
                        {
                            user.LoginName = reader.GetString(2);
                        }
                        if (!reader.IsDBNull(3))
                        {
                            user.Password = reader.GetString(3);
                        }
                        users.Add(user);
                    }
                    reader.Close();
                    conn.Close();
                }
            }
            _logger.Debug("Users fetched successfully from database.");
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occurred while fetching users from database.");
            throw ex;
        }
        return users;
    }
    /// <summary>
    /// Removes the row with the given Id. If no row has that Id, nothing is deleted and no error is
    /// raised.
    /// </summary>
    public void Delete(string dbPath, int id)
    {
        try
        {
            _logger.Debug("Delete user method is invoked.");
            var strDbPath = Path.Combine(dbPath, DATABASE_NAME);
            lock (strDbPath)
            {
                using (var conn = GetConnection(strDbPath))
                {
                    conn.Open();
                    var stringBuilder = new StringBuilder();
                    // The int is formatted straight into the SQL text. For example, id 7 gives
                    // "delete from User  where Id = 7 ".
                    stringBuilder.AppendFormat("delete from User  where Id = {0} ", id);

                    var command = new SqliteCommand(stringBuilder.ToString(), conn);
                    command.CommandType = System.Data.CommandType.Text;
                    // Runs on the connection opened above. The number of deleted rows is not
                    // checked, so callers cannot tell a miss from a hit.
                    command.ExecuteNonQuery();
                    conn.Close();
                }
            }
            _logger.Debug("User deleted successfully.");
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occurred while deleting user from database.");
            throw ex;
        }
    }
}
