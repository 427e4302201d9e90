/*
 * A hosted service that starts the connector, processor, cloud logger and retain service when the
 * host starts. It stops them in the same order when the host stops. ExecuteAsync returns a
 * completed task right after the starts, so the modules keep running on their own until StopAsync.
 */
using SolbeRa.Connect.Contracts.Interface;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SolbeRa.Connect.Service
{
    public class SolbeRaConnectServer : BackgroundService
    {
        private readonly IDeviceConnector _deviceConnector;
        private readonly IDataProcessor _dataProcessor;
        private readonly ICloudDataLogger _cloudDataLogger;
        private readonly IEventRetainService _eventRetainService;
        private readonly ILogger _log = Log.ForContext<SolbeRaConnectServer>();

        public SolbeRaConnectServer(IDeviceConnector deviceConnector, IDataProcessor dataProcessor, ICloudDataLogger cloudDataLogger, IEventRetainService eventRetainService)
        {
            _deviceConnector = deviceConnector;
            _dataProcessor = dataProcessor;
            _cloudDataLogger = cloudDataLogger;
            _eventRetainService = eventRetainService;
        }

        /// <summary>
        /// If any Start throws, the modules after it are not started. The rethrow leaves
        /// ExecuteAsync synchronously, so it surfaces from the host's start-up instead of a
        /// background task.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                _log.Debug("Starting all pipeline modules");

                _deviceConnector.Start();
                _log.Debug("DeviceConnector started");

                _dataProcessor.Start();
                _log.Debug("DataProcessor started");

                _cloudDataLogger.Start();
                _log.Debug("CloudDataLogger started");

                _eventRetainService.Start();
                _log.Debug("EventRetainService started");

                _log.Information("All pipeline modules started successfully");
            }
            catch (Exception ex)
            {
                _log.Error("Failed to start one or more pipeline modules: {Error}", ex.Message);
                throw;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A failing Stop skips the modules after it and is logged. base.StopAsync still runs,
        /// which cancels the stopping token and awaits the already completed execute task.
        /// </summary>
        public override Task StopAsync(CancellationToken cancellationToken)
        {
            try
            {
                _log.Debug("Stopping all pipeline modules");

                _deviceConnector.Stop();
                _log.Debug("DeviceConnector stopped");

                _dataProcessor.Stop();
                _log.Debug("DataProcessor stopped");

                _cloudDataLogger.Stop();
                _log.Debug("CloudDataLogger stopped");

                _eventRetainService.Stop();
                _log.Debug("EventRetainService stopped");

                _log.Information("All pipeline modules stopped successfully");
            }
            catch (Exception ex)
            {
                _log.Error("Failed to stop one or more pipeline modules: {Error}", ex.Message);
            }

            return base.StopAsync(cancellationToken);
        }
    }
}
