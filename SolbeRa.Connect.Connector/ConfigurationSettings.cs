/*
 * Reads application settings from appsettings.json in the application base directory; the static
 * constructor loads the file once and static properties expose the values. The file is required
 * (optional: false), so if it is missing, the first access to any member fails with a
 * TypeInitializationException. Every property except DBPath reads the configuration on each
 * access, so reloadOnChange lets edits to the file take effect without a restart.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.IO;

namespace SolbeRa.Connect.Connector
{
    public static class ConfigurationSettings
    {
        private static readonly IConfigurationRoot configuration;

        static ConfigurationSettings()
        {
            configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                .Build();
        }

        /// <summary>
        /// Depends only on the base directory plus a "data" folder, not on appsettings.json.
        /// </summary>
        public static string DBPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>
        /// The string settings return null when their key is missing from the file.
        /// </summary>
        public static string RabbitMQUrl => configuration["RabbitMQUrl"];

        public static string RabbitMQUserName => configuration["RabbitMQUserName"];

        public static string RabbitMQPassword => configuration["RabbitMQPassword"];

        public static string QueueName => configuration["QueueName"];

        public static int CheckInterval
        {
            get
            {
                // A missing, empty or non-integer value such as "abc" gives 60; a value of "30"
                // gives 30.
                if (int.TryParse(configuration["CheckInterval"], out int interval))
                {
                    return interval;
                }
                return 60; // Default value if parsing fails
            }
        }

        public static bool UseRabbitMQ
        {
            get
            {
                // bool.TryParse ignores case, so "True" and "true" both enable RabbitMQ; any other
                // value, or no key, gives false.
                if (bool.TryParse(configuration["UseRabbitMQ"], out bool useRabbitMQ))
                {
                    return useRabbitMQ;
                }
                return false; // Default value if parsing fails
            }
        }

        /// <summary>
        /// BaseDeviceConnector and RawEventSaveService check only UseRabbitMQ when choosing a queue
        /// backend, not this setting.
        /// </summary>
        public static bool UseInMemoryQueue
        {
            get
            {
                if (bool.TryParse(configuration["UseInMemoryQueue"], out bool useInMemoryQueue))
                {
                    return useInMemoryQueue;
                }
                return false; // Default value if parsing fails
            }
        }
    }
}
