/*
 * Exposes HTTP endpoints under api/machine that manage machine records and drive each machine's
 * runtime services. Record reads and writes go through the machine repository, and every call gets
 * the database path from the settings service. Saving, editing or registering a machine that sends
 * data to the server needs an activated customer record and a device check against the portal
 * gateway. Start, stop, restart, unlock and panel-locking endpoints pass the machine id to the
 * device connector, data processor and cloud data logger in a fixed order. Other endpoints
 * discover a server's security endpoints, list and serve per-machine log files, and return a fixed
 * two-machine list.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.Gateway;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using System.Net;
using NormeTra.UaClient;

namespace SolbeRa.Connect.Service.Controllers.API
{
    /// <summary>
    /// With [ApiController], invalid models are answered with 400 automatically, and complex
    /// parameters without an attribute, such as Machine in Edit and RegisterMachine, are bound from
    /// the request body.
    /// </summary>
    [Route("api/machine")]
    [ApiController]
    public class MachineAPIModule : ControllerBase
    {
        /// <summary>
        /// A single static logger is shared by every request, and its entries are tagged with this
        /// controller as source context.
        /// </summary>
        private static readonly ILogger _log = Log.ForContext<MachineAPIModule>();

        /// <summary>
        /// These are filled by the constructor. The repositories keep no path of their own, so
        /// every repository call below first asks the settings service for the database path.
        /// </summary>
        public IApplicationSettingsService _applicationSettings;
        public IMachineRepository _machineRepository;
        public IActivateRepository _activateRepository;
        public IDeviceConnector _deviceConnector;
        public IDataProcessor _dataProcessor;
        public ICloudDataLogger _cloudDataLogger;

        /// <summary>
        /// ASP.NET Core creates a controller for each request and resolves these services from
        /// dependency injection. The constructor only stores them.
        /// </summary>
        public MachineAPIModule(IApplicationSettingsService applicationSettings,
                                    IMachineRepository machineRepository,
                                    IActivateRepository activateRepository,
                                    IDeviceConnector deviceConnector,
                                    IDataProcessor dataProcessor,
                                    ICloudDataLogger cloudDataLogger)
        {
            _applicationSettings = applicationSettings;
            _machineRepository = machineRepository;
            _activateRepository = activateRepository;
            _deviceConnector = deviceConnector;
            _dataProcessor = dataProcessor;
            _cloudDataLogger = cloudDataLogger;
        }

        /// <summary>
        /// Serves plain GET api/machine. The name filter is read from the raw query string rather
        /// than bound as a parameter. A missing or whitespace-only name leaves the filter null, so
        /// the repository gets no name filter.
        /// </summary>
        [HttpGet]
        public List<Machine> GetAllMachines()
        {
            string nameFilter = null;

            if (Request.Query.TryGetValue("name", out var nameValue) &&
                !string.IsNullOrWhiteSpace(nameValue))
            {
                // The value is trimmed, each inner space becomes %, and % wraps both ends. For
                // example, " big lathe " becomes "%big%lathe%", and "big  lathe" with two spaces
                // becomes "%big%%lathe%".
                nameFilter = "%" + nameValue.ToString().Trim().Replace(" ", "%") + "%";
            }

            string dbPath = _applicationSettings.GetDatabasePath();

            _log.Information("GetAllMachines: Fetching machines with filter Name={Name}.", nameFilter);

            var machines = _machineRepository.GetAll(dbPath, nameFilter);

            // The ?? 0 only protects this log line. If the repository returns null, that null is
            // still returned to the caller.
            _log.Information("GetAllMachines: Retrieved {Count} machines.", machines?.Count ?? 0);
            return machines;
        }

        /// <summary>
        /// If no machine has the id, null is returned, and ASP.NET Core sends that as 204 No
        /// Content by default.
        /// </summary>
        [Route("getMachine")]
        [HttpGet("getMachine")]
        public Machine Get(int id)
        {
            _log.Information("Get: Fetching machine with Id={MachineId}.", id);

            string dbPath = _applicationSettings.GetDatabasePath();
            var machine = _machineRepository.Get(dbPath, id);

            _log.Information("Get: Machine fetched. Found={Found}.", machine != null);
            return machine;
        }

        /// <summary>
        /// Reads endPoint from the query and returns the security policy and mode of each endpoint
        /// the discovery call reports for that address.
        /// </summary>
        [HttpGet("getEndPoint")]
        public List<EndpointDto> GetEndpoints(string endPoint)
        {
            var endpoints = new List<EndpointDto>();

            try
            {
                _log.Information("GetEndpoints: Discovering endpoints for {EndPoint}.", endPoint);

                // The using block disposes the Discovery instance even when GetEndpoints or the
                // loop throws.
                using (var discovery = new Discovery())
                {
                    var eps = discovery.GetEndpoints(endPoint);
                    foreach (var ep in eps)
                    {
                        // SecurityMode is sent as its enum member name through ToString, not as a
                        // number.
                        endpoints.Add(new EndpointDto
                        {
                            SecurityPolicyUri = ep.SecurityPolicyUri,
                            SecurityMode = ep.SecurityMode.ToString()
                        });
                    }
                }

                _log.Information("GetEndpoints: Found {Count} endpoints.", endpoints.Count);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown. The caller gets 200 with whatever was
                // collected before the error, so an unreachable address gives an empty list.
                _log.Error(ex, "GetEndpoints: Error while discovering endpoints for {EndPoint}.", endPoint);
            }

            return endpoints;
        }

        /// <summary>
        /// Inserts or updates a machine taken from the JSON body and reports rules it refuses as
        /// 400 with a message. A machine with SendDataToServer off skips activation and portal
        /// checks entirely.
        /// </summary>
        [HttpPost("save")]
        public IActionResult Save([FromBody] Machine machine)
        {
            try
            {
                bool deviceVerified = false;
                string dbPath = _applicationSettings.GetDatabasePath();

                _log.Information("Save: Saving machine Name={MachineName}, Id={MachineId}.", machine.Name, machine.Id);

                if (machine.SendDataToServer)
                {
                    // The activation record is read only when the machine will send data. A
                    // missing record and an inactive record are both refused in the same way.
                    var activate = _activateRepository.Get(dbPath);

                    if (activate is null || !activate.IsActivated)
                    {
                        _log.Warning("Save: Customer is not activated. Machine={MachineName}.", machine.Name);
                        return BadRequest("Customer is not activated");
                    }

                    // These three settings are read again on each call, so changes to them take
                    // effect on the next request.
                    string portalUrl = _applicationSettings.Get<string>("PortalUrl");
                    string appId = _applicationSettings.Get<string>("PortalAppId");
                    string appSecret = _applicationSettings.Get<string>("PortalAppSecret");

                    // A new gateway is built for each request from the configured portal URL.
                    // VerifyDevice gets the activation record, the machine's serial number and the
                    // app credentials.
                    PortalGateway Portal = new PortalGateway(portalUrl);
                    deviceVerified = Portal.VerifyDevice(activate, machine.DeviceSerialNumber, appId, appSecret);

                    _log.Information("Save: Device verification result={IsVerified} for SerialNumber={SerialNumber}.",
                        deviceVerified, machine.DeviceSerialNumber);
                }

                // deviceVerified can only be true when SendDataToServer is on, so this refuses
                // exactly the machines that send data but failed the portal check.
                if (machine.SendDataToServer && !deviceVerified)
                {
                    _log.Warning("Save: Device not verified for machine Name={MachineName}.", machine.Name);
                    return BadRequest("Device is not verified");
                }

                // Id 0 marks a new machine. Any other id is treated as an existing record and
                // updated.
                if (machine.Id == 0)
                {
                    _log.Information("Save: Inserting new machine Name={MachineName}.", machine.Name);
                    _machineRepository.Insert(dbPath, machine);
                }
                else
                {
                    _log.Information("Save: Updating existing machine Id={MachineId}.", machine.Id);
                    _machineRepository.Update(dbPath, machine);
                    // After an update, the connector is stopped and then the processor. Neither is
                    // restarted here, so the machine stays stopped until start or restart is
                    // called.
                    _deviceConnector.StopMachine(machine.Id);
                    _dataProcessor.StopMachine(machine.Id);
                }

                _log.Debug("Save: Machine saved successfully. Name={MachineName}.", machine.Name);
                return Ok();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Save: Error while saving machine Name={MachineName}.", machine.Name);
                // Any unexpected failure, including a repository or portal error, becomes 500 with
                // the exception message as the body.
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Follows the same rules and insert/update/stop steps as Save. Refusals and failures are
        /// thrown instead of returned, so no 400 is produced here.
        /// </summary>
        [Route("edit")]
        [HttpPost("edit")]
        public HttpStatusCode Edit(Machine machine)
        {
            try
            {
                bool deviceVerified = false;
                string dbPath = _applicationSettings.GetDatabasePath();

                _log.Information("Edit: Editing machine Id={MachineId}, Name={MachineName}.", machine.Id, machine.Name);

                if (machine.SendDataToServer)
                {
                    var activate = _activateRepository.Get(dbPath);

                    if (activate is null || !activate.IsActivated)
                    {
                        _log.Warning("Edit: Customer is not activated.");
                        // This and the other throws in the try are caught by the catch below,
                        // logged and rethrown.
                        throw new Exception("Customer is not activated");
                    }

                    string portalUrl = _applicationSettings.Get<string>("PortalUrl");
                    string appId = _applicationSettings.Get<string>("PortalAppId");
                    string appSecret = _applicationSettings.Get<string>("PortalAppSecret");

                    PortalGateway Portal = new PortalGateway(portalUrl);
                    deviceVerified = Portal.VerifyDevice(activate, machine.DeviceSerialNumber, appId, appSecret);

                    _log.Information("Edit: Device verification result={IsVerified}.", deviceVerified);
                }

                if (machine.SendDataToServer && !deviceVerified)
                    throw new Exception("Device is not verified");

                if (machine.Id == 0)
                {
                    _log.Information("Edit: Inserting new machine Name={MachineName}.", machine.Name);
                    _machineRepository.Insert(dbPath, machine);
                }
                else
                {
                    _log.Information("Edit: Updating machine Id={MachineId}.", machine.Id);
                    _machineRepository.Update(dbPath, machine);
                    _deviceConnector.StopMachine(machine.Id);
                    _dataProcessor.StopMachine(machine.Id);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Edit: Error occurred while saving machine Id={MachineId}.", machine.Id);
                // The original exception is logged just above. The caller sees only a new plain
                // Exception carrying its message, and the resulting status is left to the host's
                // exception handling.
                throw new Exception(ex.Message);
            }

            // The enum is written as the response body, serialized as the number 200. The HTTP
            // status itself is 200 because the action returned normally.
            return HttpStatusCode.OK;
        }

        /// <summary>
        /// Serves DELETE api/machine?machineId=. It does not check that the machine exists and does
        /// not stop its connector or processor.
        /// </summary>
        [HttpDelete]
        public HttpStatusCode Delete(int machineId)
        {
            _log.Information("Delete: Deleting machine Id={MachineId}.", machineId);

            string dbPath = _applicationSettings.GetDatabasePath();
            _machineRepository.Delete(dbPath, machineId);

            _log.Information("Delete: Machine Id={MachineId} deleted successfully.", machineId);
            return HttpStatusCode.OK;
        }

        [Route("checkAllowMultiple")]
        [HttpGet("checkAllowMultiple")]
        public bool CheckAllowMultipleMachine()
        {
            // The flag comes straight from application settings. It is returned as a bare JSON
            // boolean, and nothing here enforces it.
            bool allowed = _applicationSettings.Get<bool>("AllowMultipleMachine");
            _log.Information("CheckAllowMultipleMachine: AllowMultipleMachine={Allowed}.", allowed);
            return allowed;
        }

        /// <summary>
        /// Registers a machine through the repository's RegisterMachine call. Unlike Save and Edit,
        /// it needs an activated customer even when SendDataToServer is off.
        /// </summary>
        [Route("register")]
        [HttpPost("register")]
        public HttpStatusCode RegisterMachine(Machine machine)
        {
            try
            {
                bool deviceVerified = false;
                string dbPath = _applicationSettings.GetDatabasePath();

                _log.Information("RegisterMachine: Registering machine Name={MachineName}.", machine.Name);

                var activate = _activateRepository.Get(dbPath);

                if (activate is null || !activate.IsActivated)
                {
                    _log.Warning("RegisterMachine: Customer is not activated.");
                    throw new Exception("Customer is not activated");
                }

                string portalUrl = _applicationSettings.Get<string>("PortalUrl");
                string appId = _applicationSettings.Get<string>("PortalAppId");
                string appSecret = _applicationSettings.Get<string>("PortalAppSecret");

                PortalGateway Portal = new PortalGateway(portalUrl);
                // The portal check always runs here, but a failed result is only refused when the
                // machine sends data. A machine with SendDataToServer off is registered whatever
                // the check returns.
                deviceVerified = Portal.VerifyDevice(activate, machine.DeviceSerialNumber, appId, appSecret);

                _log.Information("RegisterMachine: Device verification result={IsVerified}.", deviceVerified);

                if (machine.SendDataToServer && !deviceVerified)
                {
                    _log.Warning("RegisterMachine: Device not verified for machine Name={MachineName}.", machine.Name);
                    throw new Exception("Device is not verified");
                }

                _machineRepository.RegisterMachine(dbPath, machine);
                _log.Information("RegisterMachine: Machine registered successfully. Name={MachineName}.", machine.Name);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "RegisterMachine: Error occurred while registering machine Name={MachineName}.", machine.Name);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }

        [Route("deregister")]
        [HttpPost("deregister")]
        public HttpStatusCode DeRegisterMachine(Machine machine)
        {
            try
            {
                _log.Information("DeRegisterMachine: Deregistering machine Name={MachineName}.", machine.Name);

                string dbPath = _applicationSettings.GetDatabasePath();
                // Deregistration uses the same repository call as registration after forcing
                // SendDataToServer to false, with no activation or portal check. The caller's
                // object is changed in place.
                machine.SendDataToServer = false;
                _machineRepository.RegisterMachine(dbPath, machine);

                _log.Information("DeRegisterMachine: Machine deregistered successfully. Name={MachineName}.", machine.Name);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "DeRegisterMachine: Error occurred while deregistering machine Name={MachineName}.", machine.Name);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }

        [Route("restart")]
        [HttpGet("restart")]
        public HttpStatusCode RestartMachine(int machineId)
        {
            try
            {
                _log.Debug("RestartMachine: Restart called for MachineId={MachineId}.", machineId);

                // The order is processor, then connector, then cloud logger. If one throws, the
                // services after it are not restarted, and the error goes to the catch.
                _dataProcessor.Restart(machineId);
                _deviceConnector.Restart(machineId);
                _cloudDataLogger.Restart(machineId);

                _log.Information("RestartMachine: Machine restarted successfully. MachineId={MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "RestartMachine: MachineId={MachineId} not found or restart failed.", machineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }

        [Route("start")]
        [HttpGet("start")]
        public HttpStatusCode StartMachine(int machineId)
        {
            try
            {
                _log.Information("StartMachine: Starting machine MachineId={MachineId}.", machineId);

                // Services start in the same order as restart. A failure part way leaves the
                // earlier services started and the later ones not.
                _dataProcessor.StartMachine(machineId);
                _deviceConnector.StartMachine(machineId);
                _cloudDataLogger.StartMachine(machineId);

                _log.Information("StartMachine: Machine started successfully. MachineId={MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "StartMachine: Error occurred while starting machine MachineId={MachineId}.", machineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }

        [Route("stop")]
        [HttpGet("stop")]
        public HttpStatusCode StopMachine(int machineId)
        {
            try
            {
                _log.Information("StopMachine: Stopping machine MachineId={MachineId}.", machineId);

                // Only the connector and processor are stopped, connector first. The cloud data
                // logger is left as it is.
                _deviceConnector.StopMachine(machineId);
                _dataProcessor.StopMachine(machineId);

                _log.Information("StopMachine: Machine stopped successfully. MachineId={MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "StopMachine: Error occurred while stopping machine MachineId={MachineId}.", machineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }

        [Route("EnableMachinePanelLocking")]
        [HttpGet("EnableMachinePanelLocking")]
        public HttpStatusCode EnableMachinePanelLocking(int machineId)
        {
            try
            {
                _log.Information("EnableMachinePanelLocking: Enabling panel locking for MachineId={MachineId}.", machineId);

                // The locking flag is set on the connector first. The processor and connector are
                // then restarted, in that order.
                _deviceConnector.EnableMachineLocking(machineId);
                _dataProcessor.Restart(machineId);
                _deviceConnector.Restart(machineId);

                _log.Information("EnableMachinePanelLocking: Panel locking enabled for MachineId={MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "EnableMachinePanelLocking: Error while enabling panel locking for MachineId={MachineId}.", machineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }

        [Route("DisableMachinePanelLocking")]
        [HttpGet("DisableMachinePanelLocking")]
        public HttpStatusCode DisableMachinePanelLocking(int machineId)
        {
            try
            {
                _log.Information("DisableMachinePanelLocking: Disabling panel locking for MachineId={MachineId}.", machineId);

                // Mirrors EnableMachinePanelLocking, with the locking flag cleared before the same
                // two restarts.
                _deviceConnector.DisableMachineLocking(machineId);
                _dataProcessor.Restart(machineId);
                _deviceConnector.Restart(machineId);

                _log.Information("DisableMachinePanelLocking: Panel locking disabled for MachineId={MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "DisableMachinePanelLocking: Error while disabling panel locking for MachineId={MachineId}.", machineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }

        [HttpGet("getLogFiles")]
        public IActionResult GetLogFiles(int machineId)
        {
            try
            {
                _log.Information("GetLogFiles: Fetching log files for MachineId={MachineId}.", machineId);

                string dbPath = _applicationSettings.GetDatabasePath();
                var machine = _machineRepository.Get(dbPath, machineId);

                if (machine is null)
                {
                    _log.Warning("GetLogFiles: Machine not found for MachineId={MachineId}.", machineId);
                    return NotFound("Machine not found");
                }

                // The folder is resolved against the process's current directory as logs/<device
                // type name>/<machine name>. A machine whose DeviceType is null throws here and
                // ends in the 500 branch.
                var logsPath = Path.Combine("logs", machine.DeviceType.Name, machine.Name);

                if (!Directory.Exists(logsPath))
                {
                    _log.Warning("GetLogFiles: Log folder not found at Path={FolderPath}.", logsPath);
                    // A missing folder is not an error. The caller gets 200 with an empty array.
                    return Ok(new List<object>());
                }

                // Only files named "<machine name>_" followed by anything containing ".log" are
                // listed, so "Press_1.log" and "Press_1.log_2" both match. Size is bytes divided
                // by 1024, rounded to two decimals, so 1536 bytes gives 1.5.
                var files = Directory.GetFiles(logsPath, machine.Name + "_*.log*")
                    .Select(f => new
                    {
                        FileName = Path.GetFileName(f),
                        SizeKb = Math.Round(new FileInfo(f).Length / 1024.0, 2),
                        LastModified = new FileInfo(f).LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss")
                    })
                    .OrderBy(f => f.FileName)
                    .ToList();

                _log.Information("GetLogFiles: Found {Count} log files for MachineId={MachineId}.", files.Count, machineId);
                return Ok(files);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "GetLogFiles: Error fetching log files for MachineId={MachineId}.", machineId);
                return StatusCode(500, ex.Message);
            }
        }

        [HttpGet("downloadLog")]
        public IActionResult DownloadLog(int machineId, string fileName)
        {
            try
            {
                _log.Information("DownloadLog: MachineId={MachineId}, File={FileName}.", machineId, fileName);

                string dbPath = _applicationSettings.GetDatabasePath();
                var machine = _machineRepository.Get(dbPath, machineId);

                if (machine is null)
                {
                    _log.Warning("DownloadLog: Machine not found for MachineId={MachineId}.", machineId);
                    return NotFound("Machine not found");
                }

                // The name must start with "<machine name>_" and either end with ".log" or contain
                // ".log_". For machine "Press", "Press_1.log" and "Press_1.log_2" pass, and
                // "Other_1.log" gets 400. A null fileName throws and ends in the 500 branch.
                if (!fileName.StartsWith(machine.Name + "_") || (!fileName.EndsWith(".log") && !fileName.Contains(".log_")))
                {
                    _log.Warning("DownloadLog: Invalid file request FileName={FileName} for MachineId={MachineId}.",
                        fileName, machineId);
                    return BadRequest("Invalid file name");
                }

                var filePath = Path.Combine("logs", machine.DeviceType.Name, machine.Name, fileName);
                // The name test alone does not stop directory segments inside fileName. Both paths
                // are therefore resolved to full form, and the request is refused unless the file
                // lies below the logs folder.
                var fullLogsPath = Path.GetFullPath("logs");
                var fullFilePath = Path.GetFullPath(filePath);

                // Appending the separator makes a sibling folder whose name merely starts with
                // "logs" fail the check.
                if (!fullFilePath.StartsWith(fullLogsPath + Path.DirectorySeparatorChar))
                {
                    _log.Warning("DownloadLog: Path traversal attempt detected for MachineId={MachineId}.", machineId);
                    return BadRequest("Invalid file path");
                }

                if (!System.IO.File.Exists(fullFilePath))
                {
                    _log.Warning("DownloadLog: File not found at Path={FilePath}.", fullFilePath);
                    return NotFound("Log file not found");
                }

                // The whole file is read into memory and sent as text/plain. The client is offered
                // the requested name as the download name.
                var fileBytes = System.IO.File.ReadAllBytes(fullFilePath);
                _log.Information("DownloadLog: Serving file FileName={FileName}.", fileName);

                return File(fileBytes, "text/plain", fileName);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "DownloadLog: Error downloading file for MachineId={MachineId}.", machineId);
                return StatusCode(500, ex.Message);
            }
        }


        [Route("unlockMachine")]
        [HttpGet("unlockMachine")]
        public HttpStatusCode unlockMachine(int machineId)
        {
            try
            {
                _log.Information("UnlockMachine: Unlocking machine MachineId={MachineId}.", machineId);

                // The connector is unlocked before the processor. If the connector throws, the
                // processor is not unlocked.
                _deviceConnector.UnlockMachine(machineId);
                _dataProcessor.UnlockMachine(machineId);

                _log.Information("UnlockMachine: Machine unlocked successfully. MachineId={MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "UnlockMachine: Error occurred while unlocking machine MachineId={MachineId}.", machineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }


        [Route("LiteGetallMAchines")]
        [HttpGet("LiteGetallMAchines")]
        public IActionResult LiteGetallMAchines([FromQuery] string? name = null)
        {
            // Builds two machines in code and never reads the repository or the database.
            var machines = new List<Machine>
            {
                new Machine
                {
                    Id = 1,
                    Name = "CNC Lathe 001",
                    DeviceSerialNumber = "SN12345678",
                    DeviceType = new DeviceType { Id = 1, Name = "MTC" },
                    SendDataToServer = true,
                    LockMachineContolPanel = false,
                    DaysToRetainRawEvents = 7,
                    DaysToRetainProcessedEvents = 30,
                    IsProcessing = true,
                    ProcessedEvents = 150
                },
                new Machine
                {
                    Id = 2,
                    Name = "VMC 002",
                    DeviceSerialNumber = "SN87654321",
                    DeviceType = new DeviceType { Id = 2, Name = "OPC" },
                    SendDataToServer = false,
                    LockMachineContolPanel = true,
                    DaysToRetainRawEvents = 5,
                    DaysToRetainProcessedEvents = 15,
                    IsProcessing = false,
                    ProcessedEvents = 70
                }
            };

            // If name is given, filter after creating machines
            if (!string.IsNullOrWhiteSpace(name))
            {
                // Matching is a case-insensitive substring test, so "vmc" returns only "VMC 002".
                // Machines with a null name never match.
                string search = name.Trim().ToLower();
                machines = machines
                    .Where(m => m.Name != null && m.Name.ToLower().Contains(search))
                    .ToList();
            }

            _log.Information("LiteGetallMAchines: Returning {Count} machines.", machines.Count);
            return Ok(machines);
        }



        /// <summary>
        /// Carries one discovered endpoint back to the caller as two strings, the security policy
        /// URI and the security mode name.
        /// </summary>
        public class EndpointDto
        {
            public string SecurityPolicyUri { get; set; }
            public string SecurityMode { get; set; }
        }


    }
}
