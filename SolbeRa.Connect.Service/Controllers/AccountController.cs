/*
 * Handles cookie login and logout and, after a successful login, registers this host with a remote
 * portal and copies the portal's machine list into the local database. The POST Login checks the
 * credentials against the user repository and signs in with a cookie. It then collects CPU, MAC
 * and disk identifiers, gets a portal session using the app id and secret from appsettings.json,
 * and sends the identifiers for validation. An OK reply is read as a machine list. Each machine's
 * settings are layered over defaults from deviceType.json, then inserted or updated by serial
 * number. The other actions render views or read one machine.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System.Diagnostics.CodeAnalysis;
using RestSharp;
using System.Text.Json;
using System.Net.NetworkInformation;
using System.Management;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Contracts;
using System.Net;
using Newtonsoft.Json;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Serilog;


namespace SolbeRa.Connect.Service.Controllers
{
    public class AccountController : Controller
    {
        /// <summary>
        /// Shared by all instances; ForContext tags every event from this controller with its type
        /// as the source context.
        /// </summary>
        private static readonly ILogger _log = Log.ForContext<AccountController>();

        public IApplicationSettingsService _applicationSettingsService;
        public IUserRepository _userRepository;
        /// <summary>
        /// The constructor gives this field the same instance as _applicationSettingsService; Get
        /// and Login read the database path through it.
        /// </summary>
        public IApplicationSettingsService _applicationSettings;
        public IMachineRepository _machineRepository;
        public IDeviceConnector _deviceConnector;
        public IDataProcessor _dataProcessor;

        public AccountController(IApplicationSettingsService applicationSettingsService, IUserRepository userRepository,
            IApplicationSettingsService applicationSettings, IMachineRepository machineRepository, IDeviceConnector deviceConnector,
            IDataProcessor dataProcessor)
        {
            _applicationSettingsService = applicationSettingsService;
            _userRepository = userRepository;
            _applicationSettings = applicationSettingsService;
            _machineRepository = machineRepository;
            _deviceConnector = deviceConnector;
            _dataProcessor = dataProcessor;
        }

        /// <summary>
        /// Looks up one machine by id in the database whose path comes from application settings,
        /// and returns whatever the repository gives back, null included.
        /// </summary>
        public SolbeRa.Connect.Data.Contracts.Model.Machine Get(int id)
        {
            var databasePath = _applicationSettings.GetDatabasePath();
            var model = _machineRepository.Get(databasePath, id);
            return model;
        }


        public IActionResult Login()
        {
            // Auth login
            return View();
        }
        /// <summary>
        /// Turns a settings string into a JObject that Merge can use. Blank or null gives an empty
        /// object, an object is parsed as is, and a top-level array is wrapped under an "Array"
        /// key, so " [1,2] " becomes {"Array":[1,2]}. Other text, such as a bare number, yields an
        /// empty object, while malformed text starting with a brace or bracket still throws from
        /// the parser.
        /// </summary>
        private JObject ParseToJObject(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new JObject();

            // Trimming first lets a brace or bracket after leading whitespace still be detected.
            json = json.Trim();
            if (json.StartsWith("{"))
                return JObject.Parse(json);
            else if (json.StartsWith("["))
                return new JObject(new JProperty("Array", JArray.Parse(json)));
            else
                return new JObject();
        }

        /// <summary>
        /// Runs the steps in order: credential check, cookie sign-in, hardware identity, portal
        /// session, connector validation, then machine sync. Exceptions from the hardware lookups
        /// and from either failed portal call leave this action unhandled after sign-in was already
        /// issued, while a sync error is only logged. A non-OK validation status skips the sync but
        /// still redirects to the machine page.
        /// </summary>
        [HttpPost]
        public IActionResult Login(string userName, string password)
        {
            // Reread from appsettings.json in the base directory on each login; the file is
            // optional, so when it is absent the three portal values are null.
            var appSettings = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", optional: true, reloadOnChange: false).Build();
            var PortalUrl = appSettings.GetValue<string>("PortalUrl");
            var PortalAppId = appSettings.GetValue<string>("PortalAppId");
            var PortalAppSecret = appSettings.GetValue<string>("PortalAppSecret");
            var connectionString = _applicationSettings.GetDatabasePath();

            // Null or empty input returns to the form before any database access.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                _log.Warning("Login: Empty username or password provided.");
                return RedirectToAction("Login");
            }

            var user = _userRepository.Get(connectionString, userName);
            // Compares the UTF-8 bytes with FixedTimeEquals, whose running time does not depend on
            // where the bytes first differ; different lengths give false. A null stored password
            // is compared as empty, which no non-empty input matches, and an unknown user gets the
            // same redirect as a wrong password.
            if (user is null || !System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(System.Text.Encoding.UTF8.GetBytes(user.Password ?? string.Empty), System.Text.Encoding.UTF8.GetBytes(password)))
            {
                _log.Warning("Login: Invalid credentials for UserName={UserName}.", userName);
                return RedirectToAction("Login");
            }

            _log.Information("Login: Credentials valid. Signing in UserName={UserName}.", userName);

            // Every user who passes the check gets the Admin role; no per-user role is looked up.
            var claims = new List<Claim>
            {
                new Claim(ClaimTypes.Name, userName),
                new Claim(ClaimTypes.Role, "Admin")
            };

            var claimsIdentity = new ClaimsIdentity(claims, "Cookies");
            var principal = new ClaimsPrincipal(claimsIdentity);
            // The cookie is issued here, before any portal call, so the portal steps below run for
            // a user who is already signed in.
            HttpContext.SignInAsync("Cookies", principal);

            // Read from the machine-level environment, not the process; a missing variable gives
            // null, which is serialized as null in the payload.
            var LWConnectorId = Environment.GetEnvironmentVariable("LWConnectorID", EnvironmentVariableTarget.Machine);
            _log.Information("Login: ConnectorId={ConnectorId}.", LWConnectorId);

            // A hardware getter throws HardwareInfoException when it finds nothing or its query
            // fails; this action does not catch it, so in that case the portal is never contacted.
            var systemInfo = new
            {
                LWConnectorId = LWConnectorId,
                CpuSerialNumber = GetCpuSerialNumber(),
                MacAddresslist = GetMacAddresses(),
                HardDiskSerialNumber = GetHardDiskSerialNumbers()
            };
            // Newtonsoft keeps the anonymous type's property names, so these become the JSON keys
            // the portal receives.
            string connectorJson = JsonConvert.SerializeObject(systemInfo);

            var client = new RestClient(PortalUrl);
            _log.Information("Login: Requesting portal session.");
            var request = new RestRequest("api/portalSession", Method.Get);
            // With encoding on, the app id and secret are sent as query-string values of this GET.
            request.AddParameter("appId", PortalAppId, true);
            request.AddParameter("appSecret", PortalAppSecret, true);

            var response = client.Execute(request);
            // Only a zero status or an empty body counts as failure here; a non-zero error status
            // that has a body is accepted, and that body is used as the session id.
            if (response.StatusCode is 0 || string.IsNullOrEmpty(response.Content))
            {
                _log.Error("Login: Failed to authenticate with portal. StatusCode={StatusCode}.", response.StatusCode);
                throw new Exception("Failed to authenticate with portal.");
            }

            // The session id comes back as a JSON string, so its quotes are trimmed before it
            // becomes the raw authorization header: "s1" becomes s1.
            var portalSessionId = response.Content.Trim('"');
            _log.Information("Login: Portal session obtained successfully.");

            _log.Information("Login: Validating connector with portal.");
            var request2 = new RestRequest("api/customer/" + "lwLiteConnector" + "/validation", Method.Get);
            request2.AddHeader("authorization", portalSessionId);
            // The hardware JSON travels as one encoded query parameter.
            request2.AddParameter("sysDetails", connectorJson, true);

            var result = client.Execute(request2);
            if (result.StatusCode is (System.Net.HttpStatusCode)0)
            {
                _log.Error("Login: Connector validation failed. Response={Response}.", result.Content);
                throw new Exception("Connector validation failed: " + result.Content);
            }
            // Only 200 leads to the sync; any other non-zero status falls through to the redirect
            // with nothing saved.
            if (result.StatusCode is System.Net.HttpStatusCode.OK)
            {
                _log.Information("Login: Connector validation successful.");
                List<DeviceType> deviceTypes = null;

                // Defaults come only from deviceType.json beside the executable; if the file is
                // missing or deserializes to null, deviceTypes stays null and every machine is
                // built from portal data alone.
                if (deviceTypes is null)
                {
                    var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "deviceType.json");
                    if (System.IO.File.Exists(path))
                    {
                        _log.Information("Login: Loading device types from {FilePath}.", path);
                        var json = System.IO.File.ReadAllText(path);
                        deviceTypes = JsonConvert.DeserializeObject<List<DeviceType>>(json);
                    }
                    if (deviceTypes != null)
                    {
                        foreach (var deviceType in deviceTypes)
                        {
                            if (!string.IsNullOrEmpty(deviceType.Settings))
                            {
                                // Settings that do not deserialize as a CustomField list throw
                                // here, outside the sync's try block. Fields are parsed before the
                                // overrides below replace Settings, so for Ids 5 and 16 Fields
                                // still reflect the file. The overrides run only when the file's
                                // Settings is non-empty.
                                deviceType.Fields = JsonConvert.DeserializeObject<List<CustomField>>(deviceType.Settings);
                                if (deviceType.Id == 5)
                                {
                                    deviceType.Settings = @"{

                        ""RetryAfter"": 20,
                        ""PoolingInterval"": 500,
                        ""CycleEndOption"": 1,
                        ""MacroForPalletChange"": 555,
                        ""ParameterForCycleEnd"": { ""Address"": ""R201.1"", ""Number"": 1399 },
                        ""MacroForCycleEnd"": { ""Address"": ""#501"" },
                        ""IgnoreCycleStartForProgramNumbers"": ""2849, 8079, 5199, 3077, 5828, 9401"",
                        ""IgnoreCycleEndForProgramNumbers"": ""5302, 3138, 2192, 284, 634, 1374, 74, 1562"",
                        ""MacroVariableForIdleReason"": { ""Address"": ""#101.1"" },
                        ""MonitorOptionalStop"": true,
                        ""ParameterForOptionalStop"": { ""Address"": ""F70.5"" },
                        ""MonitorProgrammedStop"": false,
                        ""ParameterForProgrammedStop"": { ""Address"": ""F70.4"" },
                        ""LockingOfMachineControlPanelRequired"": false,
                        ""ThresholdTimeInMinuteForLockingControlpanelAfterDowntimeStart"": 1,
                        ""ProgramNumbersToIgnoreWithinCycle"": ""1""
                    }";
                                    // Strips carriage returns and newlines, then removes space
                                    // pairs in a single pass: a run of five spaces becomes one and
                                    // a run of four disappears. A value with two adjacent spaces
                                    // inside it would be changed too.
                                    deviceType.Settings = deviceType.Settings.Replace("\r", "").Replace("\n", "").Replace("  ", "");
                                }
                                else if (deviceType.Id == 16)
                                {
                                    deviceType.Settings = @"{
            ""IpAddress"": ""192.168.2.27"",
            ""PortNumber"": 8193,
            ""RetryAfter"": 20,
            ""PoolingInterval"": 100,
            ""Stations"": [
                { ""Id"": 1, ""ParameterForCycleStart"": { ""Address"": ""R60.0"" }, ""ParameterForCycleEnd"": { ""Address"": ""R60.1"" }, ""ParameterForTotalJobs"": { ""Address"": ""D716"" }, ""ParameterForGoodJobs"": { ""Address"": ""D700"" }, ""ParameterForBadJobs"": { ""Address"": ""D708"" }, ""ParameterForEnergy"": { ""Address"": ""D508"" } },
                { ""Id"": 2, ""ParameterForCycleStart"": { ""Address"": ""R60.4"" }, ""ParameterForCycleEnd"": { ""Address"": ""R60.5"" }, ""ParameterForTotalJobs"": { ""Address"": ""D720"" }, ""ParameterForGoodJobs"": { ""Address"": ""D704"" }, ""ParameterForBadJobs"": { ""Address"": ""D712"" }, ""ParameterForEnergy"": { ""Address"": ""D512"" } }
            ],
            ""Array"": []
        }";
                                    // Same flattening as for Id 5; a Stations or Array array in
                                    // the portal settings replaces these arrays wholesale rather
                                    // than merging into them.
                                    deviceType.Settings = deviceType.Settings.Replace("\r", "").Replace("\n", "").Replace("  ", "");
                                }
                            }
                        }
                    }
                }

                // The body is expected to be a JSON array of MachineDto; a null result makes the
                // Select below throw, which the catch logs and swallows.
                var machines = JsonConvert.DeserializeObject<List<MachineDto>>(result.Content);
                _log.Information("Login: Received {Count} machines from portal.", machines?.Count ?? 0);
                //Save machines to local database
                try
                {
                    // Each portal machine becomes a Machine that keeps raw and processed events
                    // for seven days. Its settings are the device-type defaults overridden by the
                    // portal's own values.
                    var machinesToSave = machines.Select(dto =>
                    {
                        var matchedDeviceType = deviceTypes?.FirstOrDefault(d => d.Id == dto.DeviceTypeId);
                        var mergedSettings = ParseToJObject(matchedDeviceType?.Settings);
                        // Portal values win key by key: {"RetryAfter":20,"PoolingInterval":500}
                        // merged with {"PoolingInterval":100} gives
                        // {"RetryAfter":20,"PoolingInterval":100}. Portal arrays replace default
                        // arrays, and an explicit portal null overwrites the default with null.
                        mergedSettings.Merge(ParseToJObject(dto.Settings), new JsonMergeSettings
                        {
                            MergeArrayHandling = MergeArrayHandling.Replace,
                            MergeNullValueHandling = MergeNullValueHandling.Merge
                        });
                        // The machine's Settings are stored as compact single-line JSON.
                        var settingsJson = mergedSettings.ToString(Formatting.None);

                        return new Machine
                        {
                            Name = dto.MachineName,
                            DeviceSerialNumber = dto.DeviceSerialNumber,
                            DaysToRetainRawEvents = 7,
                            DaysToRetainProcessedEvents = 7,
                            DeviceType = matchedDeviceType ??
                            new DeviceType
                            {
                                Id = dto.DeviceTypeId,
                                Name = dto.DeviceTypeName,
                                SettingsScreen = matchedDeviceType?.SettingsScreen,
                                ProcessorAssemblyName = matchedDeviceType?.ProcessorAssemblyName,
                                ConnectorAssemblyName = matchedDeviceType?.ConnectorAssemblyName,
                                ConnectorClassName = matchedDeviceType?.ConnectorClassName,
                                ProcessorClassName = matchedDeviceType?.ProcessorClassName,
                                DeviceGuid = matchedDeviceType?.DeviceGuid,
                                Settings = matchedDeviceType?.Settings
                            },
                            Settings = settingsJson
                        };
                    }).ToList();

                    // Loaded once and not refreshed after inserts, so a serial that appears twice
                    // in the portal list and is absent from the database is inserted twice.
                    var existingMachines = _machineRepository.GetAll(connectionString, null);
                    _log.Information("Login: Syncing {PortalCount} portal machines against {DbCount} DB machines.", machinesToSave.Count, existingMachines.Count);
                    foreach (var machine in machinesToSave)
                    {
                        var existing = existingMachines.FirstOrDefault(m => m.DeviceSerialNumber == machine.DeviceSerialNumber);
                        if (existing is null)
                        {
                            _log.Information("Login: Inserting new machine SerialNumber={SerialNumber}.", machine.DeviceSerialNumber);
                            _machineRepository.Insert(connectionString, machine);
                        }
                        else
                        {
                            // Only Settings is copied onto the stored row, so an existing machine
                            // keeps its name, device type and retention. The Id is carried over so
                            // the stop calls target the stored machine.
                            machine.Id = existing.Id;
                            existing.Settings = machine.Settings;
                            _machineRepository.Update(connectionString, existing);
                            _log.Information("Login: Machine already exists. Stopping services for MachineId={MachineId}.", machine.Id);
                            // The connector and processor for the machine are both stopped after
                            // its new settings are saved; newly inserted machines get no stop
                            // call.
                            _deviceConnector.StopMachine(machine.Id);
                            _dataProcessor.StopMachine(machine.Id);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and written to the console but not rethrown, so machines
                    // handled before the failure stay saved and the user is still redirected.
                    _log.Error(ex, "Login: Error occurred while syncing machines from portal.");
                    Console.WriteLine(ex.ToString());
                }
            }

            // Reached for any non-zero validation status, and after a sync whether or not it
            // failed.
            return RedirectToAction("LiteMachine", "Device");
        }

        /// <summary>
        /// Shape of each element of the validation reply; the sync reads MachineName,
        /// DeviceSerialNumber, DeviceTypeId, DeviceTypeName and Settings.
        /// </summary>
        public class MachineDto
        {
            public string MachineName { get; set; }
            public string DeviceSerialNumber { get; set; }
            public int DeviceTypeId { get; set; }
            public string DeviceTypeName { get; set; }
            public string IPAddress { get; set; }
            public int PortNumber { get; set; }
            /// <summary>
            /// Raw JSON text, an object or an array, that ParseToJObject overlays on the
            /// device-type defaults.
            /// </summary>
            public string Settings { get; set; }
        }
        

        private class ExpiryDateResponse
        {
            [JsonProperty("expiryDate")]
            public DateTime ExpiryDate { get; set; }
        }

        /// <summary>
        /// Signs out of the same "Cookies" scheme that Login signs in to, then shows the login
        /// form.
        /// </summary>
        public IActionResult Logout()
        {
            _log.Information("Logout: User signing out.");
            HttpContext.SignOutAsync("Cookies");
            return RedirectToAction("Login");
        }

        /// <summary>
        /// Renders the view of the same name with no model, as do the three actions below.
        /// </summary>
        public IActionResult changePassword()
        {
            return View();
        }

        public IActionResult LiteIndex()
        {
            return View();
        }

        public IActionResult LiteLogin()
        {
            return View();
        }

        public IActionResult Resetpassword()
        {
            return View();
        }

        /// <summary>
        /// Queries WMI's Win32_Processor class and returns the first non-empty trimmed ProcessorId,
        /// so a host with several processors reports one id. System.Management's WMI access works
        /// only on Windows, and any query error is rethrown as HardwareInfoException.
        /// </summary>
        public static string GetCpuSerialNumber()
        {
            try
            {
                using var searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor");
                foreach (ManagementObject item in searcher.Get())
                {
                    var cpuId = item["ProcessorId"]?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(cpuId))
                        return cpuId;
                }
                // Thrown inside the try, so the catch wraps it again: callers see the "Failed to
                // retrieve" message with this not-found exception as its inner exception.
                throw new HardwareInfoException("CPU serial number not found.");
            }
            catch (Exception ex)
            {
                throw new HardwareInfoException("Failed to retrieve CPU serial number.", ex);
            }
        }

        public static List<string> GetMacAddresses()
        {
            try
            {
                // Keeps interfaces that are up and not loopback. PhysicalAddress.ToString gives
                // uppercase hex with no separators, and an interface without a hardware address
                // yields an empty string that the second filter drops.
                var macAddresses = NetworkInterface
                    .GetAllNetworkInterfaces()
                    .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                  nic.OperationalStatus == OperationalStatus.Up)
                    .Select(nic => nic.GetPhysicalAddress().ToString())
                    .Where(mac => !string.IsNullOrEmpty(mac))
                    .ToList();

                // An empty list is treated as failure, and the catch rewraps that exception just
                // as in the CPU lookup.
                if (!macAddresses.Any())
                    throw new HardwareInfoException("No MAC addresses found.");

                return macAddresses;
            }
            catch (Exception ex)
            {
                throw new HardwareInfoException("Failed to retrieve MAC addresses.", ex);
            }
        }

        public static List<string> GetHardDiskSerialNumbers()
        {
            try
            {
                // Unlike the CPU lookup, this collects every non-empty serial from
                // Win32_PhysicalMedia, in WMI's order, duplicates included.
                var serialNumbers = new List<string>();
                using var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia");
                foreach (ManagementObject item in searcher.Get())
                {
                    var serial = item["SerialNumber"]?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(serial))
                        serialNumbers.Add(serial);
                }
                if (!serialNumbers.Any())
                    throw new HardwareInfoException("No hard disk serial numbers found.");

                return serialNumbers;
            }
            catch (Exception ex)
            {
                throw new HardwareInfoException("Failed to retrieve hard disk serial numbers.", ex);
            }
        }
    }

    /// <summary>
    /// Raised by the three hardware lookups; Login does not catch it, so it escapes the POST
    /// action.
    /// </summary>
    public class HardwareInfoException : Exception
    {
        public HardwareInfoException() { }
        public HardwareInfoException(string message) : base(message) { }
        public HardwareInfoException(string message, Exception inner) : base(message, inner) { }
    }
}
