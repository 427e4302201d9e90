/*
 * Base class for device connectors. Start chooses RabbitMQ or in-memory queues from
 * ConfigurationSettings, opens two queues for the machine, and starts a RawEventSaveService that
 * reads the second of them. After that, Save pushes each RawEvent into both queues, and Stop shuts
 * all three services down. The machine passed to Start is kept in a field and stamped onto every
 * saved event, so Start must run before Save. LockMachine and UnlockMachine only store the machine
 * and log, StartMachineCommunication only logs, and each public method catches and logs its own
 * exceptions instead of rethrowing them.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.InMemoryQueueService;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using Serilog;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.RabbitMQService;
using SolbeRa.Connect.SQLite.Repository;

namespace SolbeRa.Connect.Connector
{
    /// <summary>
    /// DeviceConnector creates connectors by reflection, looking for a public constructor that
    /// takes exactly (IInMemoryQueueManager, IActivateRepository, IApplicationSettingsService) in
    /// that order, so derived connectors must keep a public constructor with this signature.
    /// </summary>
    public abstract class BaseDeviceConnector : IDeviceDataConnector
    {
        // Logger specific to this class
        private static readonly ILogger _log = Log.ForContext<BaseDeviceConnector>();

        /// <summary>
        /// Set by Start, LockMachine and UnlockMachine; Save reads its Id, so it is null until one
        /// of them has run.
        /// </summary>
        private Machine machine;

        // Services for enqueuing data
        public IEnqueueService enqueService;
        /// <summary>
        /// Feeds the queue named QueueName + "RawEvent_" + machine Id, which is the queue the
        /// RawEventSaveService started in Start reads from and writes to the database.
        /// </summary>
        public IEnqueueService RawEventenqueService;

        // In-memory queue manager
        public IInMemoryQueueManager inMemoryQueueManager;

        // Data repositories
        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;

        // Lists and Dictionaries to manage machines and services
        protected List<Machine> _machines = new List<Machine>();
        protected Dictionary<int, IEnqueueService> _enqueueServices = new Dictionary<int, IEnqueueService>();
        protected Dictionary<int, IEnqueueService> _rawEventEnqueueServices = new Dictionary<int, IEnqueueService>();
        protected Dictionary<int, RawEventSaveService> _rawEventSaveServices = new Dictionary<int, RawEventSaveService>();

        /// <summary>
        /// A new saver is created on each Start; Stop checks it for null because Start can fail
        /// before it is assigned.
        /// </summary>
        private RawEventSaveService rawEventsSaveService;
        public IRawEventRepository _eventRepository;

        // Logger instance
        private ILogger logger;

        // Constructor to initialize the connector with necessary parameters
        public BaseDeviceConnector(IInMemoryQueueManager _inMemoryQueueManager, IActivateRepository activateRepository, IApplicationSettingsService applicationSettingsService)
        {
            _activateRepository = activateRepository;
            _applicationSettingsService = applicationSettingsService;
            inMemoryQueueManager = _inMemoryQueueManager;
            // The connector builds its own RawEventRepository here instead of taking one from the
            // caller.
            _eventRepository = new RawEventRepository();
        }

        // Start method to initialize various services and start processing
        public virtual void Start(Machine paramMachine)
        {
            try
            {
                machine = paramMachine;
                // Example: with QueueName "Line" and machine Id 7, enqueService gets "Line7" and
                // RawEventenqueService gets "LineRawEvent_7"; despite the variable names, the
                // "RawEvent_" name is the one RawEventSaveService subscribes to.
                string rawEventQueue = ConfigurationSettings.QueueName + machine.Id.ToString();
                string eventQueue = ConfigurationSettings.QueueName + "RawEvent_" + machine.Id.ToString();
                // UseRabbitMQ falls back to false when the setting is missing or not a bool, so
                // in-memory queues are the default.
                if(ConfigurationSettings.UseRabbitMQ)
                {
                    RabbitMQServer rabbitMQServer = new RabbitMQServer
                    {
                        Url = ConfigurationSettings.RabbitMQUrl,
                        UserName = ConfigurationSettings.RabbitMQUserName,
                        Password = ConfigurationSettings.RabbitMQPassword
                    };

                    // Both RabbitMQ services get their own RabbitMQSettings, built from the same
                    // server details.
                    enqueService = new RabbitMQEnqueueService
                    {
                        RabbitMQSettings = new RabbitMQSettings(rabbitMQServer)
                    };
                    RawEventenqueService = new RabbitMQEnqueueService
                    {
                        RabbitMQSettings = new RabbitMQSettings(rabbitMQServer)
                    };
                }
                else
                {
                    // Both in-memory services use the manager given to the constructor, which is
                    // also passed to RawEventSaveService below, so the saver reads from the same
                    // queues this connector writes to.
                    enqueService = new InMemoryEnqueueService(inMemoryQueueManager);
                    RawEventenqueService = new InMemoryEnqueueService(inMemoryQueueManager);
                }
                enqueService.Start(rawEventQueue);

                // Start raw event save service
                rawEventsSaveService = new RawEventSaveService(inMemoryQueueManager, _activateRepository, _applicationSettingsService);
                rawEventsSaveService.Start(machine);

                RawEventenqueService.Start(eventQueue);

                _log.Information("BaseDeviceConnector started for machine: {MachineName}", paramMachine.Name);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller sees Start return normally either way.
                _log.Error(ex, "Error occurred while starting BaseDeviceConnector for machine: {MachineName}", paramMachine.Name);
            }
        }

        // Lock the machine to prevent operations
        public virtual void LockMachine(Machine paramMachine)
        {
            try
            {
                // This only replaces the stored machine and blocks nothing, so any real locking
                // has to come from an override.
                machine = paramMachine;
                _log.Information("Machine locked: {MachineName}", paramMachine.Name);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while locking machine: {MachineName}", paramMachine.Name);
            }
        }

        // Unlock the machine to allow operations
        public virtual void UnlockMachine(Machine paramMachine) 
        {
            try
            {
                machine = paramMachine;
                _log.Information("Machine unlocked: {MachineName}", paramMachine.Name);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while unlocking machine: {MachineName}", paramMachine.Name);
            }
        }

        // Stop method to halt all services and clean up resources
        public virtual void Stop()
        {
            try
            {
                // These calls have no null checks: if Start never assigned the services, the first
                // call throws, the catch logs it, and the remaining stops are skipped.
                enqueService.Stop();
                RawEventenqueService.Stop();
                rawEventsSaveService?.Stop();
                _log.Information("BaseDeviceConnector stopped successfully.");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while stopping BaseDeviceConnector.");
            }
        }

        // Save raw event data to the queue
        public void Save(RawEvent rawEvent)
        {
            try
            {
                // Stamps the event with the Id of the machine from Start before enqueueing, so
                // callers need not set MachineId.
                rawEvent.MachineId = machine.Id;
                _log.Information("Saving raw event for machine ID: {MachineId}", machine.Id);
                // The same RawEvent goes to both queues; the copy in the "RawEvent_" queue is the
                // one RawEventSaveService stores.
                enqueService.Enqueue(rawEvent);
                RawEventenqueService.Enqueue(rawEvent);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while saving raw event for machine ID: {MachineId}", machine.Id);
            }
        }

        /// <summary>
        /// The parameter hides the machine field, so this method uses only the machine passed in,
        /// changes no state, and just logs.
        /// </summary>
        public void StartMachineCommunication(Machine machine)
        {
            try
            {

                // this method starting the machine communication initally before reading data from the machine

                _log.Information("Machine communication started for machine: {MachineName}", machine.Name);

            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while starting machine communication for machine: {MachineName}", machine.Name);
            }
        }
    }

}
