/*
 * Consumes one machine's processed-event queue and stores each event. Start builds the machine's
 * database path and the queue name QueueName + "ProcessEvent_" + Id, the same name
 * BaseDeviceDataProcessor enqueues to. It then opens a RabbitMQ or in-memory consumer depending on
 * configuration and subscribes the handler. The handler deserializes each message into a
 * ProcessedEvent and inserts it at that path through the supplied repository.
 */
using SolbeRa.Connect.Common;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.RabbitMQService;
using System;
using System.Threading;

namespace SolbeRa.Connect.Processor
{
    public class ProcessedEventSaveService
    {
        public const string CSV_SEPARATOR = ";";
        private string dbPath = null;

        private ManualResetEvent resetEvent;
        public IDequeueService? dequeProcessEventService = null;
        public IApplicationSettingsService _applicationSettingsService;
        public IProcessedEventRepository _processedEventRepository;
        public IInMemoryQueueManager inMemoryQueueManager;

        public ProcessedEventSaveService(IApplicationSettingsService applicationSettingsService, IProcessedEventRepository processedEventRepository, IInMemoryQueueManager memoryQueueManager)
        {
            _applicationSettingsService = applicationSettingsService;
            _processedEventRepository = processedEventRepository;
            inMemoryQueueManager = memoryQueueManager;
        }

        public void Start(Machine machine)
        {
            // This is set before subscribing because the handler reads it on every insert; for
            // machine 7 it ends in \machine\7.
            dbPath = _applicationSettingsService.GetDatabasePath() + $@"\machine\{machine.Id}";
            var queueName = ConfigurationSettings.QueueName + "ProcessEvent_" + machine.Id.ToString();

            // --- Choose dequeue service ---
            if (ConfigurationSettings.UseRabbitMQ)
            {
                var rabbitServer = new RabbitMQServer
                {
                    Url = ConfigurationSettings.RabbitMQUrl,
                    UserName = ConfigurationSettings.RabbitMQUserName,
                    Password = ConfigurationSettings.RabbitMQPassword
                };

                // The RabbitMQ connection settings are read from configuration on each Start, so a
                // restart uses the current file values.
                dequeProcessEventService = new RabbitMQDequeueService
                {
                    RabbitMQSettings = new RabbitMQSettings(rabbitServer)
                };
            }
            else
            {
                dequeProcessEventService = new InMemoryDequeueService(inMemoryQueueManager);
            }

            dequeProcessEventService.Start(queueName);
            dequeProcessEventService.SubscribeToMessage(InMemoryDequeueService_OnMessageReceived);
        }

        public void Stop()
        {
            // Does nothing before Start, because the consumer is still null then.
            dequeProcessEventService?.Stop();
        }

        /// <summary>
        /// Deserialization and insert failures are written to the console and not rethrown, so a
        /// failing event is not stored by this handler.
        /// </summary>
        public void InMemoryDequeueService_OnMessageReceived(object? sender, OnMessageEventArgs e)
        {
            try
            {
                ProcessedEvent processedEvent = SerializationHelper.FromByteArray<ProcessedEvent>(e.Data);
                _processedEventRepository.Insert(dbPath, processedEvent);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error processing event: " + ex.Message);
            }
        }

    }
}
