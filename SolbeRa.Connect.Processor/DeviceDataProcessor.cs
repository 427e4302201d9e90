/*
 * Keeps one IDeviceDataProcessor per machine, keyed by machine Id. Start loads device types and
 * machines, then, for each machine flagged IsProcessing, creates its processor by reflection from
 * the assembly and class named on its DeviceType and starts it. StartMachine, StopMachine and
 * Restart act on a single machine and persist its IsProcessing flag, so the next Start runs
 * whatever was last started individually. Exceptions are swallowed throughout, so a failing
 * machine is skipped without affecting the rest.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.SQLite.Repository;
using Microsoft.Extensions.Configuration;
using System.Reflection;
using SolbeRa.Connect.InMemoryQueueService.Interface;

namespace SolbeRa.Connect.Processor
{
    public class DeviceDataProcessor : IDataProcessor
    {
        private List<Machine> machines;
        /// <summary>
        /// Entries are filled by CreatedataProcessor and kept after StopMachine, so a later
        /// StartMachine starts the same processor instance again.
        /// </summary>
        private Dictionary<int, IDeviceDataProcessor> processors;
        private List<DeviceType> deviceTypes = null;
        string dbPath = string.Empty;

        public IDeviceTypeService _deviceTypeService;
        public IMachineRepository _machineRepository;

        public IDeviceDataProcessor _deviceDataProcessor;

        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;

        private readonly IConfiguration _configuration;
        private readonly IInMemoryQueueManager _inMemoryQueueManager;


        public DeviceDataProcessor(IApplicationSettingsService applicationSettingsService, IDeviceTypeService deviceTypeService, IMachineRepository machineRepository, IConfiguration configuration, IActivateRepository activateRepository, IInMemoryQueueManager inMemoryQueueManager)
        {
            _applicationSettingsService = applicationSettingsService;
            _deviceTypeService = deviceTypeService;
            _machineRepository = machineRepository;
            _configuration = configuration;
            _activateRepository = activateRepository;
            _inMemoryQueueManager = inMemoryQueueManager;
        }

        public void Start()
        {
            try
            {
                processors = new Dictionary<int, IDeviceDataProcessor>();

                // Device types must be loaded before any processor is created, because
                // CreatedataProcessor looks them up in this list.
                deviceTypes = _deviceTypeService.GetAll();
                dbPath = _applicationSettingsService.GetDatabasePath();
                machines = _machineRepository.GetAll(dbPath, null);

                foreach (var machine in machines)
                {
                    // This inner try limits a failure, such as an unknown device type, assembly or
                    // constructor, to the one machine.
                    try
                    {
                        if (!machine.IsProcessing)
                        {
                            continue;
                        }

                        CreatedataProcessor(machine);
                        processors[machine.Id].Start(machine);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stops every processor but leaves the stored IsProcessing flags as they are, so the same
        /// machines resume on the next Start.
        /// </summary>
        public void Stop()
        {
            Machine machine = new Machine();

            try
            {
                foreach (var item in processors)
                {
                    item.Value.Stop();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stopping first lets StartMachine reuse the existing processor, whose Start rebuilds its
        /// queue services.
        /// </summary>
        public void Restart(int machineId)
        {
            StopMachine(machineId);
            StartMachine(machineId);
        }

        public void StartMachine(int machineId)
        {
            try
            {
                Machine machine = new Machine();
                machine = machines.SingleOrDefault(m => m.Id == machineId);
                // A machine missing from the cache triggers one reload from the repository. If it
                // is still absent, the null machine makes a later step throw, that exception is
                // swallowed, and nothing is started or saved.
                if (machine == null)
                {
                    // refresh the cache
                    machines = _machineRepository.GetAll(dbPath, null);
                    machine = machines.SingleOrDefault(m => m.Id == machineId);
                }

                // The processor is created only once per machine; otherwise the existing one is
                // started again.
                if (!processors.ContainsKey(machineId))
                {
                    CreatedataProcessor(machine);

                }
                processors[machine.Id].Start(machine);
                machine.IsProcessing = true;
                _machineRepository.SetIsProcessing(dbPath, machine);

            }
            catch (Exception)
            {
            }
        }

        public void StopMachine(int machineId)
        {
            try
            {
                Machine machine = machines.SingleOrDefault(m => m.Id == machineId);
                // Only a machine that has a processor is stopped and marked as not processing, and
                // an unknown Id does nothing.
                if (processors.ContainsKey(machineId))
                {
                    processors[machineId].Stop();
                    machine.IsProcessing = false;
                    _machineRepository.SetIsProcessing(dbPath, machine);

                }

            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Finds the machine's DeviceType by Id, loads the assembly named by ProcessorAssemblyName
        /// and the type named by ProcessorClassName, then invokes the constructor that takes
        /// exactly these three services in this order, passing the instances held by this class. An
        /// unknown device type or a missing type or constructor throws InvalidOperationException.
        /// </summary>
        private void CreatedataProcessor(Machine machine)
        {
            var deviceType = deviceTypes.SingleOrDefault(d => d.Id == machine.DeviceType!.Id);
            if (deviceType == null)
            {
                throw new InvalidOperationException("Device type not found.");
            }

            Assembly assembly = Assembly.Load(deviceType.ProcessorAssemblyName);
            if (assembly == null)
                throw new InvalidOperationException($"Assembly {deviceType.ProcessorAssemblyName} not found.");

            Type processorClassType = assembly.GetType(deviceType.ProcessorClassName);
            if (processorClassType == null)
                throw new InvalidOperationException($"Type {deviceType.ProcessorClassName} not found in assembly.");

            // Match constructor including IInMemoryQueueManager
            var constructor = processorClassType.GetConstructor(new Type[]
            {
                typeof(IApplicationSettingsService),
                typeof(IActivateRepository),
                typeof(IInMemoryQueueManager)
            });

            if (constructor == null)
                throw new InvalidOperationException($"Constructor with IInMemoryQueueManager parameter not found in {deviceType.ProcessorClassName}");

            // Invoke constructor
            IDeviceDataProcessor deviceDataProcessor = (IDeviceDataProcessor)constructor.Invoke(new object[]
            {
                _applicationSettingsService,
                _activateRepository,
                _inMemoryQueueManager
            });

            // Add throws if the machine already has an entry, which is why StartMachine checks
            // ContainsKey first.
            processors.Add(machine.Id, deviceDataProcessor);
        }

        public void LockMachine(int machineId)
        {
        }

        public void UnlockMachine(int machineId)
        {
        }
    }
}
