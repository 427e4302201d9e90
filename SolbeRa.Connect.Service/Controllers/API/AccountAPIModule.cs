/*
 * Exposes two HTTP actions under api/Login: a password change that requires an authenticated
 * caller, and a connector verification that carries no [Authorize] attribute. The password change
 * reads a login name and a new password from the posted form. It finds the user in a database file
 * under the configured database path and writes the new password back through the login
 * repository. Verification reads portal settings from appsettings.json and gathers CPU, network
 * and disk identifiers through the three static helpers. It then calls the portal in a fixed
 * order: session ID, then registration, then validation, and only after all three succeed does it
 * store the connector ID in a machine-level environment variable if none is set.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;

namespace SolbeRa.Connect.Service.Controllers.API
{
    /// <summary>
    /// The two routes are api/Login/changePassword and api/Login/verifyConnectorID.
    /// </summary>
    [Route("api/Login")]
    [ApiController]
    public class AccountAPIModule : ControllerBase
    {
        private readonly IApplicationSettingsService _applicationSettingsService;
        private readonly IActivateRepository _activateRepository;
        private readonly ILoginRepository _loginRepository;
        /// <summary>
        /// Static, so one logger serves every request; the static hardware helpers below do not log
        /// and only throw.
        /// </summary>
        private static readonly Serilog.ILogger _log = Serilog.Log.ForContext<AccountAPIModule>();

        /// <summary>
        /// Stores the injected services; verifyConnectorID uses none of them and reads its settings
        /// from disk instead.
        /// </summary>
        public AccountAPIModule(
            IApplicationSettingsService applicationSettingsService,
            IActivateRepository activateRepository,
            ILoginRepository loginRepository)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            _loginRepository = loginRepository;
        }

        /// <summary>
        /// Both fields come from Request.Form, so the caller must post form data; a request without
        /// a form content type makes Request.Form throw, which the catch turns into
        /// InternalServerError.
        /// </summary>
        [Authorize]
        [HttpPost("changePassword")]
        public HttpStatusCode ChangePassword()
        {
            try
            {
                string loginName = null;
                string loginPassword = null;

                // A value that is only whitespace is skipped and loginName stays null, so the
                // check below rejects it; otherwise spaces are trimmed, e.g. "  admin " becomes
                // "admin".
                if (Request.Form.TryGetValue("loginName", out var loginNameValue) &&
                    !string.IsNullOrWhiteSpace(loginNameValue))
                {
                    loginName = loginNameValue.ToString().Trim();
                }

                if (Request.Form.TryGetValue("loginPassword", out var loginPasswordValue) &&
                    !string.IsNullOrWhiteSpace(loginPasswordValue))
                {
                    // The password is trimmed as well, so leading or trailing spaces in a new
                    // password are not stored.
                    loginPassword = loginPasswordValue.ToString().Trim();
                }

                if (string.IsNullOrWhiteSpace(loginName) || string.IsNullOrWhiteSpace(loginPassword))
                {
                    _log.Warning("ChangePassword: loginName or loginPassword is missing.");
                    return HttpStatusCode.BadRequest;
                }

                string databasePath = _applicationSettingsService.GetDatabasePath();
                // Path.Combine supplies the separator, so the configured directory may end with or
                // without one.
                string fullPath = System.IO.Path.Combine(databasePath, "LWC.db");

                // The lookup is by login name; if several rows match, only the first one is
                // updated.
                var logins = _loginRepository.GetAll(fullPath, loginName);
                if (logins == null || !logins.Any())
                {
                    _log.Warning("ChangePassword: User {LoginName} not found.", loginName);
                    return HttpStatusCode.NotFound;
                }

                var login = logins.First();
                login.Password = loginPassword;
                _loginRepository.Update(fullPath, login);

                _log.Information("ChangePassword: Password updated for user {LoginName}.", loginName);
                return HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                // Any failure here, whether reading the form, resolving the path or touching the
                // database, is logged and reported as InternalServerError.
                _log.Error(ex, "Exception in ChangePassword");
                return HttpStatusCode.InternalServerError;
            }
        }

        /// <summary>
        /// The connector ID comes from the query string; if it is absent or blank it stays null and
        /// is still sent to the portal inside sysDetails.
        /// </summary>
        [HttpGet("verifyConnectorID")]
        public IActionResult verifyConnectorID()
        {
            try
            {

                // Settings are read fresh from appsettings.json in the application base directory
                // on every call; the file is optional, so if it is missing the three values below
                // come back null.
                var builder = new ConfigurationBuilder()
           .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
           .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false);

                IConfiguration config = builder.Build();

                string PortalUrl = config.GetValue<string>("PortalUrl");
                string PortalAppId = config.GetValue<string>("PortalAppId");
                string PortalAppSecret = config.GetValue<string>("PortalAppSecret");

                _log.Information("verifyConnectorID: Configuration loaded. PortalUrl={PortalUrl}.", PortalUrl);

                string connectorUniqueId = null;

                if (Request.Query.TryGetValue("connectorUniqueId", out var connectorUniqueIdValue) &&
                                !string.IsNullOrWhiteSpace(connectorUniqueIdValue))
                {
                    connectorUniqueId = connectorUniqueIdValue.ToString().Trim();
                }

                _log.Information("verifyConnectorID: connectorUniqueId={ConnectorUniqueId}.", connectorUniqueId);

                // This first read is only logged; the decision to write uses the second read after
                // validation.
                string existingConnectorId = Environment.GetEnvironmentVariable("LWConnectorID", EnvironmentVariableTarget.Machine);
                _log.Information("verifyConnectorID: Existing LWConnectorID={LWConnectorID}.", existingConnectorId);

                _log.Information("verifyConnectorID: Collecting hardware info.");
                // Each helper throws HardwareInfoException when it finds nothing, e.g. a machine
                // with no active non-loopback adapter. In that case no portal call is made and the
                // catch returns 500.
                var sysDetails = new
                {
                    ConnectorUniqueId = connectorUniqueId,
                    CPUSerialNumber = GetCpuSerialNumber(),
                    MacId = GetMacAddresses(),
                    HardDiskSerialNumber = GetHardDiskSerialNumbers()
                };
                // Serialized once and sent unchanged as sysDetails to both the registration and
                // the validation request.
                var jsonSerializedsysDetails = JsonConvert.SerializeObject(sysDetails);
                _log.Information("verifyConnectorID: Hardware info serialized.", jsonSerializedsysDetails);
                var client = new RestClient(PortalUrl);


                _log.Information("verifyConnectorID: Requesting portal session ID.");
                var portalSessionRequest = new RestRequest("api/portalSession", Method.Get);
                portalSessionRequest.AddParameter("appId", PortalAppId);
                portalSessionRequest.AddParameter("appSecret", PortalAppSecret);

                // RestSharp's Execute reports HTTP errors through StatusCode instead of throwing,
                // so each step checks for OK and returns 400 with the portal's response body.
                var portalSessionResponse = client.Execute(portalSessionRequest);

                if (portalSessionResponse.StatusCode != HttpStatusCode.OK)
                {
                    _log.Error("verifyConnectorID: Failed to get session ID. StatusCode={StatusCode} Response={Response}.",
                        portalSessionResponse.StatusCode, portalSessionResponse.Content);
                    return StatusCode(400, new { Message = "Validation failed.", Content = portalSessionResponse.Content });
                }

                _log.Information("verifyConnectorID: Session ID obtained. Registering connector.");
                // Surrounding double quotes are stripped, so a body of "abc" becomes abc, which is
                // then sent as the authorization header of the next two calls.
                string sessionId = portalSessionResponse.Content.Trim('"');


                // Registration must succeed before validation is attempted; both are GET requests,
                // so sysDetails travels as a query parameter.
                var connectorRegisterRequest = new RestRequest("api/customer/lwLiteConnector/register", Method.Get);
                connectorRegisterRequest.AddHeader("authorization", sessionId);
                connectorRegisterRequest.AddParameter("sysDetails", jsonSerializedsysDetails);

                var connectorRegisterResponse = client.Execute(connectorRegisterRequest);

                if (connectorRegisterResponse.StatusCode != HttpStatusCode.OK)
                {
                    _log.Error("verifyConnectorID: Failed to register connector. StatusCode={StatusCode} Response={Response}.",
                        connectorRegisterResponse.StatusCode, connectorRegisterResponse.Content);
                    return StatusCode(400, new { Message = "Validation failed.", Content = connectorRegisterResponse.Content });
                }

                _log.Information("verifyConnectorID: Connector registered. Validating connector.");
                var connectorValidationRequest = new RestRequest("api/customer/lwLiteConnector/validation", Method.Get);     
                connectorValidationRequest.AddHeader("authorization", sessionId);
                connectorValidationRequest.AddParameter("sysDetails", jsonSerializedsysDetails);
                // Indexing [0] depends on GetMacAddresses and GetHardDiskSerialNumbers, which
                // throw rather than return an empty list.
                _log.Information("sysDetailsmacid : " + sysDetails.MacId[0] + "hardware disc : " + sysDetails.HardDiskSerialNumber[0] + "cpu serial number : " + sysDetails.CPUSerialNumber);
                var response = client.Execute(connectorValidationRequest);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _log.Error("verifyConnectorID: Validation failed. StatusCode={StatusCode} Response={Response}.",
                        response.StatusCode, response.Content);
                    return StatusCode(400, new { Message = "Validation failed.", Content = response.Content });
                }

                // Reread after validation so that a value already present is kept; the variable is
                // written only when it is null or empty.
                string existingConnectorIdPostCheck = Environment.GetEnvironmentVariable("LWConnectorID", EnvironmentVariableTarget.Machine);

                if (string.IsNullOrEmpty(existingConnectorIdPostCheck))
                {
                    _log.Information("verifyConnectorID: Setting LWConnectorID to {ConnectorUniqueId}.", connectorUniqueId);
                    // A machine-level variable persists across restarts and is visible to
                    // processes started afterwards, not to ones already running.
                    Environment.SetEnvironmentVariable("LWConnectorID", connectorUniqueId, EnvironmentVariableTarget.Machine);
                }
                else
                {
                    _log.Information("verifyConnectorID: LWConnectorID already set, skipping update.");
                }
                _log.Information("verifyConnectorID: Connector verification completed successfully.");
                return Ok(new { Message = "Connector verification successful." });
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Exception in verifying ConnectorID");
                // ex.Message goes back to the caller, so a hardware failure surfaces as text such
                // as "Failed to retrieve CPU serial number.".
                return StatusCode(500, new { Message = "Internal server error.", Content = ex.Message });
            }
        }

        /// <summary>
        /// Returns the first non-empty ProcessorId from WMI. The "not found" exception thrown
        /// inside the try is caught by the same catch and wrapped, so callers see the outer message
        /// with the original as InnerException.
        /// </summary>
        public static string GetCpuSerialNumber()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        var cpuSerial = obj["ProcessorId"]?.ToString();
                        if (!string.IsNullOrEmpty(cpuSerial)) return cpuSerial;
                    }
                    throw new HardwareInfoException("CPU serial number not found.");
                }
            }
            catch (Exception ex)
            {
                throw new HardwareInfoException("Failed to retrieve CPU serial number.", ex);
            }
        }

        /// <summary>
        /// Keeps adapters that are up and not loopback, formatted by PhysicalAddress.ToString as
        /// hex digits without separators; adapters with an empty address are dropped, and order
        /// follows GetAllNetworkInterfaces. An empty result is thrown and then wrapped by the
        /// catch.
        /// </summary>
        public static List<string> GetMacAddresses()
        {
            try
            {
                var macAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                  nic.OperationalStatus == OperationalStatus.Up)
                    .Select(nic => nic.GetPhysicalAddress().ToString())
                    .Where(mac => !string.IsNullOrEmpty(mac))
                    .ToList();

                if (!macAddresses.Any()) throw new HardwareInfoException("No MAC addresses found.");
                return macAddresses;
            }
            catch (Exception ex)
            {
                throw new HardwareInfoException("Failed to retrieve MAC addresses.", ex);
            }
        }

        /// <summary>
        /// Collects every non-empty serial, so a machine with two reporting disks yields two
        /// entries; an empty list is thrown and then wrapped, as in the other helpers.
        /// </summary>
        public static List<string> GetHardDiskSerialNumbers()
        {
            try
            {
                List<string> hardDiskSerials = new List<string>();
                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // The ?. covers the whole chain, so a null SerialNumber gives null without
                        // calling Trim, and the entry is skipped.
                        var serial = obj["SerialNumber"]?.ToString().Trim();
                        if (!string.IsNullOrEmpty(serial)) hardDiskSerials.Add(serial);
                    }
                    if (!hardDiskSerials.Any()) throw new HardwareInfoException("No hard disk serial numbers found.");
                    return hardDiskSerials;
                }
            }
            catch (Exception ex)
            {
                throw new HardwareInfoException("Failed to retrieve hard disk serial numbers.", ex);
            }
        }
    }



    /// <summary>
    /// Raised by the three hardware helpers, which always use the message-and-inner constructor
    /// when wrapping failures.
    /// </summary>
    public class HardwareInfoException : Exception
    {
        public HardwareInfoException() { }
        public HardwareInfoException(string message) : base(message) { }
        public HardwareInfoException(string message, Exception inner) : base(message, inner) { }
    }
}
