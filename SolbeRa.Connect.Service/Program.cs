/*
 * Starts the service host. It points the working folder at the executable, sends Serilog's own
 * failures to a text file, then sets up the web host, logging, CORS, cookie authentication and the
 * dependency container before building the request pipeline. The device connector, data processor,
 * cloud logger and retain service reach the hosted SolbeRaConnectServer through the container. The
 * listening address and the log file size limit come from configuration, and app.Run at the end
 * blocks until the host shuts down.
 */
using SolbeRa.Connect.Connector;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.InMemoryQueueService;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.Processor;
using SolbeRa.Connect.SQLite.Repository;
using SolbeRa.Connect.Service;
using SolbeRa.Connect.Service.Services;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Configuration;
using Nancy.Hosting;
using Serilog;
using Serilog.AspNetCore;
using Serilog.Core;
using Serilog.Debugging;

namespace SolbeRa.Connect.Service;
internal class Program
{
    private Thread connectorThread;
    public static void Main(string[] args)
    {
        // A Windows service starts with a working directory outside its install folder, so this
        // makes relative file paths resolve beside the binaries.
        System.IO.Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        // Surface Serilog internal failures (file-locked sink, malformed template, etc.) instead of dropping events silently
        SelfLog.Enable(msg =>
        {
            // Any failure while writing the self-log is swallowed, so the diagnostic handler
            // itself never throws back into Serilog.
            try
            {
                var folder = System.IO.Path.Combine(AppContext.BaseDirectory, "logs");
                System.IO.Directory.CreateDirectory(folder);
                System.IO.File.AppendAllText(System.IO.Path.Combine(folder, "serilog-selflog.txt"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {msg}{Environment.NewLine}");
            }
            catch { }
        });

        var builder = WebApplication.CreateBuilder(args);
        IConfiguration configuration = builder.Configuration;
        // The listening URL comes from the BaseURL setting; the null-forgiving operator only
        // quiets the compiler and supplies no value when the setting is absent.
        builder.WebHost.UseUrls(configuration.GetSection("BaseURL").Value!);

        builder.Services.AddCors(options =>
        {
            // This is the one named policy, applied later by UseCors; the lambda's builder
            // parameter shadows the outer web application builder.
            options.AddPolicy("CORSPolicy",
                builder => {
                    builder.WithOrigins("*")
                    .WithMethods("GET", "POST", "PUT", "DELETE", "OPTIONS")
                    .WithHeaders("Accept", "Origin", "Content-type", "Authorization") ;
                    });
        });


        builder.Services.AddControllers()
            .AddJsonOptions(options =>
            {
                options.JsonSerializerOptions.PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase; // Set the JSON object keys to CamelCase
            });
    Log.Information("starting server.");

    builder.Services.AddWindowsService();
    builder.Services.AddControllersWithViews();
    builder.Host.UseSerilog((ctx, loggerConfiguration) =>
    {
        // The switch fixes the default minimum level at Information for everything not overridden
        // below.
        var levelSwitch = new LoggingLevelSwitch(Serilog.Events.LogEventLevel.Information);

        // Microsoft and System sources are raised to Fatal, which mutes framework logs. The filter
        // drops events whose template starts with HTTP and that carry RequestPath, which matches
        // the completion summaries from UseSerilogRequestLogging, so those never reach the file.
        loggerConfiguration
            .MinimumLevel.ControlledBy(levelSwitch)
            .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Fatal)
            .MinimumLevel.Override("System", Serilog.Events.LogEventLevel.Fatal)
            .Filter.ByExcluding(logEvent => logEvent.MessageTemplate.Text.StartsWith("HTTP") && logEvent.Properties.ContainsKey("RequestPath"));


        // This writes a daily rolling file under logs; Serilog adds the period to the name before
        // the extension. It starts a new file when LogsFileSize bytes is reached, keeps the newest
        // seven files, and shared mode lets several processes write to it. long.Parse throws if
        // LogsFileSize is missing or not a number.
        loggerConfiguration
            .WriteTo.File(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "solbera_deviceConfigApp-.log"),
                      outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss} [{Level}] {Message:lj}{NewLine}{Exception}",
                  fileSizeLimitBytes: long.Parse(configuration["LogsFileSize"]!),
                  rollOnFileSizeLimit: true,
                  shared: true,
                  rollingInterval: RollingInterval.Day,
                  retainedFileCountLimit: 7
                  );
        });


        // Cookie authentication is registered with default options and made the default scheme.
        builder.Services.AddAuthentication("Cookies")
            .AddCookie(options =>
            {
            });


        // Singletons give one shared instance each to the connector, processor, cloud logger,
        // settings and queue manager. Repositories and transient services are new per resolution.
        // A transient injected into the hosted service, which is itself a singleton, lives as long
        // as the host.
        builder.Services.AddSingleton<ICloudDataLogger, CloudDataLogger>();
        builder.Services.AddSingleton<IDeviceConnector, DeviceConnector>();
        builder.Services.AddSingleton<IDataProcessor, DeviceDataProcessor>();
        builder.Services.AddTransient<IMachineRepository, MachineRepository>();
        builder.Services.AddTransient<IRawEventRepository, RawEventRepository>();
        builder.Services.AddTransient<IProcessedEventRepository, ProcessedEventRepository>();
        builder.Services.AddTransient<IActivateRepository, ActivateRepository>();
        builder.Services.AddTransient<ILoginRepository, LoginRepository>();
        builder.Services.AddSingleton<IApplicationSettingsService, ApplicationSettingsService>();
        builder.Services.AddTransient<IDeviceTypeService, DeviceTypeService>();
        builder.Services.AddTransient<IEventRetainService, EventRetainService>();
        builder.Services.AddSingleton<IInMemoryQueueManager, InMemoryQueueManager>();
        builder.Services.AddTransient<IUserRepository,UserRepository>();
        // Register SolbeRaConnectServer as a hosted service
        builder.Services.AddHostedService<SolbeRaConnectServer>();

        var app = builder.Build();

        // Configure the HTTP request pipeline.
        if (!app.Environment.IsDevelopment())
        {
            // The error page is used only outside Development; in Development the framework's
            // developer exception page applies instead.
            app.UseExceptionHandler("/Home/Error");
        }

        app.UseStaticFiles();

        app.UseRouting();
        // UseCors sits after UseRouting and before authentication, the order ASP.NET Core needs
        // for CORS to apply to routed endpoints.
        app.UseCors("CORSPolicy");
        app.UseSerilogRequestLogging();
        // Authentication must run before authorization so the cookie principal exists when access
        // is checked.
        app.UseAuthentication();
        app.UseAuthorization();

        app.MapControllers();
        app.MapNancyModules();
        app.MapControllerRoute(
        name: "default",
        pattern: "{controller=Home}/{action=Index}/{id?}");

        app.MapControllerRoute(
        name: "api",
        pattern: "api/{controller}/{action}/{id?}");

        // The machine-level variable is cleared and then set, so processes started afterwards see
        // Lite_Release; processes already running keep their old environment.
        Environment.SetEnvironmentVariable("LWCReleseVersion", null, EnvironmentVariableTarget.Machine);
        Environment.SetEnvironmentVariable("LWCReleseVersion", "Lite_Release", EnvironmentVariableTarget.Machine);

        Console.WriteLine("SolbeRa connect service successfully started");
        app.Run();
    }
}
