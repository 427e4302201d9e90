/*
 * Bridges one machine's raw-event queue to its processed-event store. Start chooses RabbitMQ or
 * the in-memory queue manager from configuration, subscribes to the machine's raw queue and opens
 * a second per-machine queue for results. Each message is deserialized into a RawEvent and passed
 * to the subclass's ProcessEvent, which reports results through Save. Save enqueues them, and a
 * ProcessedEventSaveService started alongside dequeues and stores them. Start must run before Stop
 * or Save, because it creates the queue services they use.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.Common;

using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.InMemoryQueueService;
using SolbeRa.Connect.RabbitMQService;
using SolbeRa.Connect.SQLite.Repository;

namespace SolbeRa.Connect.Processor
{

    /// <summary>
    /// DeviceDataProcessor builds subclasses by reflection through the three-parameter constructor
    /// below, so a subclass must keep that exact signature.
    /// </summary>
    public abstract class BaseDeviceDataProcessor : IDeviceDataProcessor
    {
        private string? dbPath = null;
        private Machine machine;
        private Activate activate;

        public IDequeueService? dequeueService = null;
        public IEnqueueService? ProcessEventenqueService = null;

        public IInMemoryQueueManager inMemoryQueueManager;

        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;

        private  ProcessedEventSaveService processedEventsSaveService;
        public IProcessedEventRepository _processedEventRepository;


        public BaseDeviceDataProcessor(IApplicationSettingsService applicationSettingsService, IActivateRepository activateRepository, IInMemoryQueueManager _inMemoryQueueManager)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            this.inMemoryQueueManager = _inMemoryQueueManager;
            // The repository is created here rather than injected, and this same instance is
            // passed to the save service on every Start.
            this._processedEventRepository = new ProcessedEventRepository();
        }

        public virtual void Start(Machine paramMachine)
        {
            this.machine = paramMachine;
            // For machine Id 7 this is the configured database path followed by \machine\7.
            dbPath = _applicationSettingsService.GetDatabasePath() + String.Format(@"\machine\{0}", machine.Id);
            var queueName = ConfigurationSettings.QueueName + machine.Id.ToString();
            // With QueueName "Q" and machine 7, raw input is read from "Q7" and results go to
            // "QProcessEvent_7". The second name must match the one ProcessedEventSaveService
            // builds.
            var processEventQueueName = ConfigurationSettings.QueueName + "ProcessEvent_" + machine.Id.ToString();

            // --- Dequeue service selection ---
            if (ConfigurationSettings.UseRabbitMQ)
            {
                var rabbitServer = new RabbitMQServer
                {
                    Url = ConfigurationSettings.RabbitMQUrl,
                    UserName = ConfigurationSettings.RabbitMQUserName,
                    Password = ConfigurationSettings.RabbitMQPassword
                };

                dequeueService = new RabbitMQDequeueService();
                dequeueService.RabbitMQSettings = new RabbitMQSettings(rabbitServer);

                ProcessEventenqueService = new RabbitMQEnqueueService();
                ProcessEventenqueService.RabbitMQSettings = new RabbitMQSettings(rabbitServer);
            }
            else
            {
                dequeueService = new InMemoryDequeueService(inMemoryQueueManager);
                ProcessEventenqueService = new InMemoryEnqueueService(inMemoryQueueManager);
            }

            dequeueService.Start(queueName);
            dequeueService.SubscribeToMessage(InMemoryDequeueService_OnMessageReceived);

            var databasePath = _applicationSettingsService.GetDatabasePath();
            activate = _activateRepository.Get(databasePath);

            // --- Enqueue service ---
            ProcessEventenqueService.Start(processEventQueueName);


            // A new save service is built on each Start, so a Stop followed by a Start replaces it
            // instead of reusing the old one.
            processedEventsSaveService = new ProcessedEventSaveService(this._applicationSettingsService, this._processedEventRepository, inMemoryQueueManager);
            processedEventsSaveService.Start(machine);
        }

        /// <summary>
        /// Input is stopped first, then the storage consumer, then the result queue. The save
        /// service and the enqueue service are only created in Start, so this must follow Start.
        /// </summary>
        public virtual void Stop()
        {
            var databasePath = _applicationSettingsService.GetDatabasePath();
            activate = _activateRepository.Get(databasePath);

            dequeueService?.Stop();
            processedEventsSaveService.Stop();
            ProcessEventenqueService.Stop();
         }

        public abstract void ProcessEvent(RawEvent rawEvent);


        /// <summary>
        /// A null deserialization result is ignored. Any exception from deserializing or from the
        /// subclass's ProcessEvent is written to the console and not rethrown.
        /// </summary>
        public void InMemoryDequeueService_OnMessageReceived(object? sender, OnMessageEventArgs e)
        {
            try
            {
               
                var rawEvent = SerializationHelper.FromByteArray<RawEvent>(e.Data);
                if (rawEvent != null)
                {
                    ProcessEvent(rawEvent);
                }

             }
            catch (Exception ex)
            {
                Console.WriteLine($"[ERROR] Failed to process binary message: {ex.Message}");
            }
        }


        /// <summary>
        /// Subclasses call this from ProcessEvent. A failure, including a call before Start when no
        /// enqueue service exists yet, is logged instead of thrown, and the event is dropped.
        /// </summary>
        public void Save(ProcessedEvent processedEvent)
        {
            try
            {
                this.ProcessEventenqueService.Enqueue(processedEvent);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ERROR] Failed to enqueue processed event: {ex}");
            }
        }

    }
}
