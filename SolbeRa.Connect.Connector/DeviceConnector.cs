/*
 * Manages one IDeviceDataConnector per machine. Start loads machines and device types, and for
 * each machine marked IsProcessing it creates a connector by reflection from the device type's
 * assembly and class names, then starts it. Connectors are kept in a dictionary keyed by machine
 * Id. StartMachine, StopMachine and UnlockMachine use that dictionary to control a single machine,
 * and they save IsProcessing through the machine repository, while the two locking methods save
 * the lock flag. Start must run first, because it creates the dictionary and reads the database
 * path that the other methods pass to the repository.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using Serilog;
using System.Reflection;

namespace SolbeRa.Connect.Connector
{
    public class DeviceConnector : IDeviceConnector
    {
        private static readonly ILogger _logger = Log.ForContext<DeviceConnector>();

        // List to store machines

        private List<Machine> machines;

        // Dictionary to store device connectors by machine ID
        private Dictionary<int, IDeviceDataConnector> connectors;

        /// <summary>
        /// Loaded once in Start; CreateDeviceConnector searches only this list, so device types
        /// added later are not seen until Start runs again.
        /// </summary>
        private List<DeviceType> deviceTypes;

        public IApplicationSettingsService _applicationSettingsService;
        public IMachineRepository _machineRepository;
        public IActivateRepository _activateRepository;
        public IDeviceTypeService _deviceTypeService;
        private readonly IInMemoryQueueManager _inMemoryQueueManager;
        /// <summary>
        /// Empty until Start reads it from the settings service; every later repository call passes
        /// this value.
        /// </summary>
        private string dbPath = string.Empty;


        // Constructor to initialize the device connector with necessary parameters
        public DeviceConnector(IApplicationSettingsService applicationSettingsService, IMachineRepository machineRepository, IDeviceTypeService deviceTypeService, IInMemoryQueueManager inMemoryQueueManager, IActivateRepository activateRepository)
        {
            _applicationSettingsService = applicationSettingsService;
            _machineRepository = machineRepository;
            _deviceTypeService = deviceTypeService;
            _inMemoryQueueManager = inMemoryQueueManager;
            _activateRepository = activateRepository;
        }

        // Start the device connector service
        public void Start()
        {
            _logger.Debug("Starting the device connector service.");
            try
            {
                // Replaced on each Start, so Stop only reaches connectors created since the latest
                // Start.
                connectors = new Dictionary<int, IDeviceDataConnector>();

                dbPath = _applicationSettingsService.GetDatabasePath();

                // Retrieve the list of machines from the repository
                machines = _machineRepository.GetAll(dbPath, null);
                // Retrieve the list of device types

                // device types will contain the information of connector assembly's details
                // these details will be used to create the instance of the data connector

                deviceTypes = _deviceTypeService.GetAll();

                // Each machine is handled in its own try, so a failure for one machine is logged
                // and the loop moves on to the next.
                foreach (var machine in machines)
                {
                    try
                    {
                        // Skip processing if IsProcessing is false
                        if (!machine.IsProcessing)
                        {
                            _logger.Debug("IsProcessing is set to false for machine ID {MachineId}, skipping.", machine.Id);
                            continue;
                        }

                        // If CreateDeviceConnector fails, it logs the error and adds nothing, so
                        // the dictionary lookup below throws KeyNotFoundException, which this
                        // machine's catch logs.
                        CreateDeviceConnector(machine);
                        // Start the connector for the machine
                        connectors[machine.Id].Start(machine);
                        _logger.Debug("Data connector instance created successfully for machine ID {MachineId}.", machine.Id);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "Unable to start the data connector for machine '{MachineName}'.", machine.Name);
                    }
                }

                _logger.Debug("Device connector service started successfully.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred while starting the device connector service.");
            }
        }

        // Stop the device connector service
        public void Stop()
        {
            _logger.Debug("Stopping the device connector service.");
            try
            {
                // The try wraps the whole loop, so a connector whose Stop throws keeps the
                // connectors after it from being stopped. Calling this before Start also throws
                // here, because connectors is still null, and the catch logs it.
                foreach (var connector in connectors)
                {
                    // Unlike StopMachine, this does not save IsProcessing = false, so the next
                    // Start starts the same machines again.
                    connector.Value.Stop();
                }

                _logger.Debug("Device connector service stopped successfully.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred while stopping the device connector service.");
            }
        }

        // Restart the device connector service for a specific machine
        public void Restart(int machineId)
        {
            try
            {
                _logger.Debug("Restart device connector service called for machine ID {MachineId}.", machineId);
                // Both calls catch their own exceptions, so a failed stop does not prevent the
                // start, and this catch only sees errors that occur outside them.
                StopMachine(machineId);
                StartMachine(machineId);
                _logger.Debug("Device connector service restarted successfully for machine ID {MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _logger.Error("error ehile restarting the machine : " + ex.Message, ex.StackTrace);
            }
        }

        // Start a specific machine
        public void StartMachine(int machineId)
        {
            _logger.Debug("Starting connector service for machine ID {MachineId}.", machineId);
            try
            {
                Machine machine = new Machine();

                // Re-reads machines from the repository, which also refreshes the list StopMachine
                // searches; SingleOrDefault throws if two machines share the Id, and the catch
                // logs it.
                machines = _machineRepository.GetAll(dbPath, null);
                machine = machines.SingleOrDefault(m => m.Id == machineId);
                // When the first read finds no match, one repeated read is tried.
                if (machine == null)
                {
                    machines = _machineRepository.GetAll(dbPath, null);
                    machine = machines.SingleOrDefault(m => m.Id == machineId);
                }

                // A connector left in the dictionary by StopMachine is reused and started again,
                // which lets Restart work without recreating it.
                if (!connectors.ContainsKey(machineId))
                {
                    CreateDeviceConnector(machine);
                }
                // If no machine was found, CreateDeviceConnector logs the error and adds nothing,
                // so this indexer throws and the catch logs it before IsProcessing is saved.
                connectors[machineId].Start(machine);
                // Saving IsProcessing = true means the next full Start includes this machine.
                machine.IsProcessing = true;
                _machineRepository.SetIsProcessing(dbPath, machine);
                _logger.Debug("Device connector service started successfully for machine ID {MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred while starting connector service for machine ID {MachineId}.", machineId);
            }
        }

        // Stop a specific machine
        public void StopMachine(int machineId)
        {
            _logger.Debug("Stopping connector service for machine ID {MachineId}.", machineId);
            try
            {
                // Searches the cached list from the last Start, StartMachine or locking call, not
                // the repository.
                var machine = machines.SingleOrDefault(m => m.Id == machineId);
                // For a machine with no connector, nothing is stopped or saved, but the success
                // message is still logged.
                if (connectors.ContainsKey(machineId))
                {
                    connectors[machineId].Stop();
                    // The connector stays in the dictionary so StartMachine can start it again,
                    // and IsProcessing = false keeps the next full Start from starting it.
                    machine.IsProcessing = false;
                    _machineRepository.SetIsProcessing(dbPath, machine);
                }
                _logger.Debug("Device connector service stopped successfully for machine ID {MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred while stopping connector service for machine ID {MachineId}.", machineId);
            }
        }

        // Enable machine locking for a specific machine
        public void EnableMachineLocking(int machineId)
        {
            try
            {
                _logger.Debug("Enabling machine locking for machine ID {MachineId}.", machineId);

                Machine machine = new Machine();

                // Looks the machine up in a fresh read; if no machine has this Id, machine is
                // null, the next line throws, and the catch logs it.
                machines = _machineRepository.GetAll(dbPath, null);
                machine = machines.SingleOrDefault(m => m.Id == machineId);
                // Only the stored LockMachineContolPanel flag changes; the running connector's
                // LockMachine is not called.
                machine.LockMachineContolPanel = true;
                _machineRepository.LockMachineContolPanel(this.dbPath, machine);
                _logger.Information("Machine locking enabled for machine ID {MachineId}.", machineId);
            }
            catch (Exception ex)
            {
                _logger.Error("error while enabling machine locking : " + ex.Message, ex);
            }
        }

        // Disable machine locking for a specific machine
        public void DisableMachineLocking(int machineId)
        {
            try
            {
                _logger.Debug("Disabling machine locking for machine ID {MachineId}.", machineId);
                Machine machine = new Machine();

                machines = _machineRepository.GetAll(dbPath, null);
                machine = machines.SingleOrDefault(m => m.Id == machineId);

                // Clears the stored flag through the same repository method that
                // EnableMachineLocking uses.
                machine.LockMachineContolPanel = false;
                _machineRepository.LockMachineContolPanel(this.dbPath, machine);
                _logger.Information("Machine locking disabled for machine ID {MachineId}.", machineId);

            }
            catch (Exception ex)
            {
                _logger.Error("error while Disabling machine locking : " + ex.Message, ex);
            }

        }

        // Unlock a specific machine
        public void UnlockMachine(int machineId)
        {
            _logger.Debug("Unlocking machine for machine ID {MachineId}.", machineId);
            try
            {
                Machine machine = new Machine();

                machines = _machineRepository.GetAll(dbPath, null);
                machine = machines.SingleOrDefault(m => m.Id == machineId);
                if (machine == null)
                {
                    machines = _machineRepository.GetAll(dbPath, null);
                    machine = machines.SingleOrDefault(m => m.Id == machineId);
                }
                // The call is forwarded only for a machine that has a connector; the base
                // connector's UnlockMachine just stores the machine and logs, and no flag is saved
                // to the repository here.
                if (connectors.ContainsKey(machineId))
                {
                    connectors[machineId].UnlockMachine(machine);
                    _logger.Information("Machine unlocked successfully for machine ID {MachineId}.", machineId);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred while unlocking machine for machine ID {MachineId}.", machineId);
            }
        }

        // Create the device connector
        private void CreateDeviceConnector(Machine machine)
        {

            try
            {
                // A null machine throws here inside the try, so the failure is logged and no
                // connector is added.
                _logger.Debug("Creating data connector instance for machine ID {MachineId}.", machine.Id);
                // Retrieve the device type by its ID
                var type = deviceTypes.SingleOrDefault(d => d.Id == machine.DeviceType.Id);

                // The machine's device type Id must match exactly one entry in the list loaded by
                // Start; if there are duplicates, SingleOrDefault throws.
                if (type == null)
                {
                    throw new InvalidOperationException("Device type not found.");
                }

                // Load the assembly containing the connector class
                var assembly = Assembly.Load(type.ConnectorAssemblyName);
                if (assembly == null)
                {
                    throw new InvalidOperationException($"Assembly {type.ConnectorAssemblyName} not found.");
                }

                // Get the type of the connector class using its name
                var connectorType = assembly.GetType(type.ConnectorClassName);
                // Assembly.GetType needs the namespace-qualified class name and returns null,
                // rather than throwing, when no such type exists.
                if (connectorType == null)
                {
                    throw new InvalidOperationException($"Type {type.ConnectorClassName} not found in assembly.");
                }

                // Get a constructor that takes the queue manager, activate repository and application settings service
                var constructorInfo = connectorType.GetConstructor(new[] { typeof(IInMemoryQueueManager), typeof(IActivateRepository), typeof(IApplicationSettingsService) });
                // GetConstructor only finds a public constructor whose parameter types match these
                // three in this order, as BaseDeviceConnector's does; a connector class without
                // one is rejected here.
                if (constructorInfo == null)
                {
                    throw new InvalidOperationException($"Constructor with IInMemoryQueueManager parameter not found in {type.ConnectorClassName}");
                }

                // Create an instance of the connector class using the constructor
                // assign the settings from the app configuration to the connector
                var connector = (IDeviceDataConnector)constructorInfo.Invoke(new object[] { _inMemoryQueueManager, _activateRepository, _applicationSettingsService });

                // Add the connector instance to a dictionary with the machine ID as the key
                connectors.Add(machine.Id, connector);
                _logger.Debug("Data connector instance created for machine ID {MachineId}.", machine.Id);

            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so callers learn of a failure only through the
                // missing dictionary entry; an Id that already has a connector makes the Add above
                // throw ArgumentException, which ends up here.
                _logger.Error("error while creating device connector : " + ex.Message, ex);
            }

        }
    }
}
