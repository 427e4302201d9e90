/*
 * Runs commands/execute.bat with three quoted arguments: the path of sqlite3.exe, the database and
 * the command file. A null commandFile is passed as "". The batch file runs with no window, and
 * the call waits for it to exit. Any exception from starting or waiting on the process is caught
 * and ignored.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SolbeRa.Connect.SQLite.Repository
{
    public class SQLiteBatchCommandExecuter
    {
        public static void Execute(string database, string commandFile = null)
        {
            try
            {
                var process = Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "commands", "execute.bat"))
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    Arguments = string.Format(@"""{0}""  ""{1}""  ""{2}""", AppDomain.CurrentDomain.BaseDirectory + "sqlite3.exe", database, commandFile)
                });
                process.WaitForExit();
                process.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
