/*
 * Reads the per-machine "RawEvent_" queue that BaseDeviceConnector.Save fills, and writes each
 * RawEvent received to a RawEventRepository under a database path specific to that machine. Start
 * chooses RabbitMQ or the in-memory queue from ConfigurationSettings, starts the dequeue service
 * on the queue name, and then subscribes the message handler; Stop stops that dequeue service. The
 * handler turns the message bytes back into a RawEvent and inserts it, logging any failure rather
 * than rethrowing it.
 */
using SolbeRa.Connect.Common;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.RabbitMQService;
using SolbeRa.Connect.SQLite.Repository;
using Serilog;
using System.Threading;

namespace SolbeRa.Connect.Connector
{
    public class RawEventSaveService
    {
        // Logger instance specific to this service
        private static readonly ILogger _log = Log.ForContext<RawEventSaveService>();

        public const string CSV_SEPARATOR = ";";
        /// <summary>
        /// Set by Start and read by the message handler, so events can only be stored after Start
        /// has built this path.
        /// </summary>
        private string dbPath;
        private ManualResetEvent resetEvent;

        public IDequeueService dequeueRawEventService;
        public IInMemoryQueueManager _inMemoryQueueManager;
        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;
        /// <summary>
        /// Created by the constructor rather than passed in.
        /// </summary>
        public IRawEventRepository _rawEventRepository;

        public RawEventSaveService(IInMemoryQueueManager inMemoryQueueManager, IActivateRepository activateRepository, IApplicationSettingsService applicationSettingsService)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            _inMemoryQueueManager = inMemoryQueueManager;
            _rawEventRepository = new RawEventRepository();
        }

        // Start the raw event save service
        public void Start(Machine machine)
        {
            try
            {
                _log.Debug("Starting the raw event save service for machine: {MachineName}", machine.Name);

                // Example: if GetDatabasePath returns "dbroot" and the machine Id is 7, events go
                // to "dbroot\machine\7"; the backslash is written into the string, not produced by
                // Path.Combine.
                dbPath = _applicationSettingsService.GetDatabasePath() + $"\\machine\\{machine.Id}";

                // Must match the eventQueue name in BaseDeviceConnector.Start (QueueName +
                // "RawEvent_" + Id), or this service reads a different queue from the one Save
                // writes to.
                string eventQueue = ConfigurationSettings.QueueName + "RawEvent_" + machine.Id.ToString();
                if (ConfigurationSettings.UseRabbitMQ)
                {
                    RabbitMQServer rabbitMQServer = new RabbitMQServer
                    {
                        Url = ConfigurationSettings.RabbitMQUrl,
                        UserName = ConfigurationSettings.RabbitMQUserName,
                        Password = ConfigurationSettings.RabbitMQPassword
                    };
                    dequeueRawEventService = new RabbitMQDequeueService
                    {
                        RabbitMQSettings = new RabbitMQSettings(rabbitMQServer)
                    };
                }
                else
                {
                    // Uses the same queue manager as the connector that created this service,
                    // which is how in-memory messages reach it.
                    dequeueRawEventService = new InMemoryDequeueService(_inMemoryQueueManager);
                }
                dequeueRawEventService.Start(eventQueue);
                // The handler is attached after the dequeue service starts, and the same handler
                // receives messages for both RabbitMQ and in-memory queues.
                dequeueRawEventService.SubscribeToMessage(InMemoryDequeueService_OnMessageReceived);

                _log.Information("Raw event save service started successfully for machine: {MachineName}",
                                 machine.Name);

            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while starting raw event save service for machine: {MachineName}",
                           machine.Name);
            }
        }

        // Stop the raw event save service
        public void Stop()
        {
            try
            {
                // If Start failed before assigning the dequeue service, this call throws and the
                // error is only logged.
                dequeueRawEventService.Stop();
                _log.Information("Raw event save service stopped successfully.");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while stopping raw event save service.");
            }
        }

        // Handle incoming messages from the queue
        public void InMemoryDequeueService_OnMessageReceived(object sender, OnMessageEventArgs e)
        {
            try
            {
                _log.Debug("Retrieving raw event from the queue.");

                // Any exception from deserialising or inserting is caught below and logged, and in
                // that case the event is not inserted.
                var rawEventData = SerializationHelper.FromByteArray<RawEvent>(e.Data);

                _log.Debug("Raw event retrieved from the queue successfully.");

                // Uses the machine-specific path from Start, so events from different machines are
                // stored in separate locations.
                _rawEventRepository.Insert(dbPath, rawEventData);

                _log.Information("Raw event inserted into database successfully.");

            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error occurred while retrieving the raw event data from queue.");
            }
        }
    }
}
