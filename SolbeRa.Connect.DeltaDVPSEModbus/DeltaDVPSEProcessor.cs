/*
 * Turns raw device events for one machine into saved processed events. Start must run first: it
 * calls the base start and builds a per-machine file logger whose filter keeps only messages
 * tagged with this machine's source context, and `logger` is that tagged view. ProcessEvent parses
 * each raw event's JSON payload. It maps heartbeat and connection-status ids to their event ids,
 * or, when the id is not positive, parses a "line,status" text into a line event, then passes the
 * result to the inherited Save. Stop persists the shared device status store, stops the base class
 * and releases the logger.
 */
using SolbeRa.Connect.Connector;
using System;
using System.IO;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.Common;
using SolbeRa.Connect.Common.Model;
using Newtonsoft.Json;
using System.Linq;
using SolbeRa.Connect.Processor;
using System.Threading;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Filters;

using SolbeRa.Connect.DeltaDVPSEModbus.model;
using SolbeRa.Connect.Contracts.Constants;

namespace SolbeRa.Connect.DeltaDVPSEModbus
{
    public class DeltaDVPSEProcessor : BaseDeviceDataProcessor
    {
        #region Declaration
        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;
        public IInMemoryQueueManager _memoryQueueManager;
        private Logger _machineLogger;
        private Serilog.ILogger logger;
        private DeltaDVPSESettings settings;
        private Machine _machine;
        #endregion Declaration

        #region Methods
        /// <summary>
        /// The three services go to the base constructor and are also kept in the public fields
        /// above.
        /// </summary>
        public DeltaDVPSEProcessor(IApplicationSettingsService applicationSettingsService,IActivateRepository activateRepository, IInMemoryQueueManager _inMemoryQueueManager) : base(applicationSettingsService, activateRepository, _inMemoryQueueManager)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            _memoryQueueManager = _inMemoryQueueManager;
        }

        public override void Start(Machine machine)
        {
            try
            {
                base.Start(machine);

                // Logs go under logs/<device type>/<machine name>/, created if missing; a machine
                // "Press1" of type "Delta" writes logs/Delta/Press1/Press1_processedevents.log.
                string logDirectory = @"logs/" + machine.DeviceType.Name + "/" + machine.Name;
                Directory.CreateDirectory(logDirectory);
                string processedEventLog = $"{logDirectory}/{machine.Name}_processedevents.log";

                // The file sink only receives events whose SourceContext equals "processedevents_"
                // plus the machine name; it rolls at 5242880 bytes (5 MiB), keeps five files, and
                // shared: true lets other processes open the same file.
                _machineLogger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Logger(lc => lc
                            .Filter.ByIncludingOnly(Matching.FromSource("processedevents_" + machine.Name))
                            .WriteTo.File(processedEventLog, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
                                          fileSizeLimitBytes: 5242880, shared: true, rollingInterval: RollingInterval.Infinite,
                                          rollOnFileSizeLimit: true, retainedFileCountLimit: 5))
                            .CreateLogger();

                // Tagging with that exact SourceContext is what lets messages pass the filter
                // above; writing through _machineLogger directly would be filtered out.
                logger = _machineLogger.ForContext("SourceContext", $"processedevents_{machine.Name}");
                logger.Information($"processed log create for machine : {machine.Name}");
            }
            catch (Exception exception)
            {
                // If Start failed before the machine logger existed, the static Serilog logger
                // records the error instead.
                logger = logger ?? Log.ForContext<DeltaDVPSEProcessor>();
                logger.Error(exception, "Error while starting processor for machine: {MachineName}", machine.Name);
            }
        }
        public override void ProcessEvent(RawEvent rawEvent)
        {
            logger.Debug("Processing raw event for machine id = {MachineId}", rawEvent.MachineId);
            try
            {
                // A payload that fails to parse, or parses to null, raises an exception that the
                // catch below logs, so nothing is saved.
                var deltaRawEvent = JsonConvert.DeserializeObject<DeltaRawEvent>(rawEvent.DataReceived);

                DeltaDVPSECommonEvent eventData = new DeltaDVPSECommonEvent()
                {
                    deltarawevent = deltaRawEvent,
                };

                var processedEvent = new ProcessedEvent();
                processedEvent.OccuredAt = rawEvent.OccuredAt;
                processedEvent.MachineId = rawEvent.MachineId;
                processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                processedEvent.IsSync = 0;
                processedEvent.ClientRefId = Guid.NewGuid().ToString();

                string Data = eventData.deltarawevent.data;

                // A positive Id marks a status message; zero or a negative Id means Data carries a
                // line reading. Positive ids other than the two handled set no EventId but still
                // reach Save.
                if (eventData.deltarawevent.Id > 0)
                {
                    if (eventData.deltarawevent.Id == LWRawEvents.HEARTBEAT)
                    {
                        processedEvent.EventId = SolbeRaEvent.MTD_HEARTBEAT;
                        processedEvent.SetExtraInfo("e1", "Heartbeat");
                        logger.Information("Heartbeat event at {Time}", processedEvent.OccuredAt);
                    }
                    else if (eventData.deltarawevent.Id == LWRawEvents.CONNECTION_STATUS)
                    {
                        processedEvent.EventId = SolbeRaEvent.MTD_CON_STATUS_CHANGE;
                        // Only the exact text "1" counts as connected; any other value, including
                        // null, is reported as disconnected.
                        if (Data == "1")
                        {
                            processedEvent.SetExtraInfo("e1", "1");
                            logger.Information("PLC Connected for machine id = {MachineId}", rawEvent.MachineId);
                        }
                        else
                        {
                            processedEvent.SetExtraInfo("e1", "0");
                            logger.Information("PLC Disconnected for machine id = {MachineId}", rawEvent.MachineId);
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Data))
                    {
                        logger.Warning("Empty data for machine id = {MachineId}. Skipping.", rawEvent.MachineId);
                        return;
                    }

                    // Data is expected as "lineNumber,status", for example "3,true"; fields after
                    // the second are ignored.
                    var parts = Data.Split(',');
                    if (parts.Length < 2)
                    {
                        logger.Warning("Invalid data format for machine id = {MachineId}, data = '{Data}'. Skipping.",
                            rawEvent.MachineId, Data);
                        return;
                    }

                    // LineNumber (int)
                    if (!int.TryParse(parts[0], out int lineNumber))
                    {
                        logger.Warning("Cannot parse LineNumber from '{Part}' for machine id = {MachineId}. Skipping.",
                            parts[0], rawEvent.MachineId);
                        return;
                    }

                    // LineStatus parse: try bool first, then int as fallback
                    string rawStatus = parts[1].Trim();
                    int lineStatus;

                    if (bool.TryParse(rawStatus, out bool boolResult))
                    {
                        lineStatus = boolResult ? 1 : 0;
                    }
                    else if (int.TryParse(rawStatus, out int intResult))
                    {
                        lineStatus = intResult != 0 ? 1 : 0; // 0 → false, anything else → true
                    }
                    else
                    {
                        logger.Warning("Cannot parse value '{Value}' for machine id = {MachineId}. Skipping.",
                            rawStatus, rawEvent.MachineId);
                        return;
                    }

                    // OccuredAt, IsSync, MachineId and ClientRefId are assigned again here, so the
                    // GUID created above is replaced by a new one.
                    processedEvent.DeviceId = eventData.deltarawevent.DeviceSerialNumber;
                    processedEvent.LineNumber = lineNumber;
                    processedEvent.LineStatus = lineStatus;
                    processedEvent.OccuredAt = rawEvent.OccuredAt;
                    processedEvent.IsSync = 0;
                    processedEvent.MachineId = rawEvent.MachineId;
                    processedEvent.ClientRefId = Guid.NewGuid().ToString();
                    // The value under the key "ExtraInfo 5" becomes extra info e5; if that lookup
                    // throws, the catch below logs it and the event is not saved.
                    processedEvent.SetExtraInfo("e5", eventData.deltarawevent.AdditionalData["ExtraInfo 5"]);

                    logger.Debug("Register event — LineNumber: {LineNumber}, LineStatus: {LineStatus}",
                        processedEvent.LineNumber, processedEvent.LineStatus);
                }

                // Save is inherited from the base processor and runs for heartbeats, connection
                // changes and parsed line events alike.
                Save(processedEvent);
                logger.Debug("Raw event processed successfully for machine id = {MachineId}", rawEvent.MachineId);
            }
            catch (Exception ex)
            {
                // Errors are only logged: the event is dropped and the method returns normally.
                logger.Error(ex, "Error occurred while processing raw event for machine id = {MachineId}", rawEvent.MachineId);
            }
        }
       

        public override void Stop()
        {
            try
            {

                // Writes the process-wide device status map to its JSON file before the base
                // processor stops.
                DeltaDVPSEStatusService.Save();

                base.Stop();

                (logger as IDisposable)?.Dispose();
                logger = null;
                // Blocks the calling thread for three seconds before Stop returns.
                Thread.Sleep(3000);
            }
            catch (Exception exception)
            {
                logger?.Error(exception, "Error while stopping processor");
            }
        }
        #endregion Methods
    }
}
