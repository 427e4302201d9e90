/*
 * Loads appsettings.json from the application's base directory the first time the class is used,
 * and the file is required. Each property reads the configuration when it is accessed, and
 * reloadOnChange is set, so later edits to the file are picked up.
 */
using Microsoft.Extensions.Configuration;

namespace SolbeRa.Connect.Processor;

public static class ConfigurationSettings
{
    private static readonly IConfigurationRoot configuration;

    static ConfigurationSettings()
    {
        var builder = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory) // Debug folder, not project root
            .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true);

        configuration = builder.Build();
    }

    public static string DBPath => Path.Combine(configuration["DatabasePath"] ?? "", "data");
    /// <summary>
    /// These return null when the key is absent, despite the non-null assertion.
    /// </summary>
    public static string RabbitMQUrl => configuration["RabbitMQUrl"]!;
    public static string RabbitMQUserName => configuration["RabbitMQUserName"]!;
    public static string RabbitMQPassword => configuration["RabbitMQPassword"]!;
    public static string QueueName => configuration["QueueName"]!;
    /// <summary>
    /// A missing or non-numeric value yields 60. The flags below are false unless their value
    /// parses as true.
    /// </summary>
    public static int CheckInterval => int.TryParse(configuration["CheckInterval"], out var x) ? x : 60;
    public static bool UseRabbitMQ => bool.TryParse(configuration["UseRabbitMQ"], out var x) && x;
    public static bool UseInMemoryQueue => bool.TryParse(configuration["UseInMemoryQueue"], out var x) && x;
}
