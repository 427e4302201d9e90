/*
 * Reads single values from appsettings.json beside the executable and resolves the database
 * folder. When that setting is empty, it falls back to a data folder there. The file is read again
 * on every call, and read errors are logged and turned into the type's default value rather than
 * thrown.
 */
using SolbeRa.Connect.Contracts.Interface;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;

namespace SolbeRa.Connect.Service.Services
{
    public class ApplicationSettingsService : IApplicationSettingsService
    {
        private readonly ILogger _log = Log.ForContext<ApplicationSettingsService>();

        /// <summary>
        /// A fresh configuration is built per call, so file edits are seen on the next call. A
        /// missing file or key yields default(T); a value that cannot convert, such as abc read as
        /// int, throws inside the try and also yields default.
        /// </summary>
        public T? Get<T>(string key)
        {
            T? value = default;
            try
            {
                var builder = new ConfigurationBuilder()
                    .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
                    .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);
            

            // Log Database_Path
            if (key == "DatabasePath") {
                var configuration = builder.Build();
                var dbPath = configuration.GetValue<string>("DatabasePath");
                _log.Debug("DatabasePath key detected, value = {DbPath}", dbPath);
            }

            value = builder.Build().GetValue<T>(key);
            _log.Debug("Read setting {Key} = {Value}", key, value);
            }
            catch (Exception ex)
            {
                _log.Error("failed to get database detailes : " + ex.Message);
            }
            return value;
        }

        public string GetDatabasePath()
        {
            var value = Get<string>("DatabasePath");
            try { 
            // Fallback if DatabasePath is null or empty
            if (string.IsNullOrEmpty(value))
            {
                 // BaseDirectory normally ends with a separator, so C:\svc\ plus data gives
                 // C:\svc\data. Path.Combine with a single argument returns that string unchanged.
                 value = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "data");
                _log.Warning("DatabasePath not set in config, using fallback path {FallbackPath}", value);
                return value;
            }

            _log.Debug("DatabasePath resolved to {DbPath}", value);
            }
            catch (Exception ex) {
                _log.Error("error while getting database path : " + ex.Message);
            }
            return value;
        }

        
    }
}
