/*
 * Connects one machine to an MTConnect agent over HTTP, turns reported data item values into
 * queued records, and saves each record through the base connector. Start builds per-machine file
 * loggers, loads JSON settings, then launches two tasks: one that runs the base communication
 * method, and one that creates the Client, wires its events, probes the agent, and loops draining
 * DataItemQueue into Save. The Client event handlers share _isConnected, dtLastThreadUpdate,
 * dataInMemory and the queue with that loop. A failed probe or an error starts a repeating timer
 * that probes again until ProbeCompleted stops it. Stop sets the close flag, detaches handlers,
 * stops streaming, cancels both tokens and disposes the loggers.
 */
using SolbeRa.Connect.Connector;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.MTConnectHaasAdapter.modal;
using SolbeRa.Connect.Common.Model;
using Serilog;
using Serilog.Filters;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using System.IO;

namespace SolbeRa.Connect.MTConnectHaasAdapter
{
    public class MTConnectHaasConnector : BaseDeviceConnector
    {
        #region Fields

        /// <summary>
        /// Cleared in Start and set in Stop; the monitor loop tests it on every pass and exits once
        /// it is true.
        /// </summary>
        private bool m_bCloseConnection = false;
        private Task _diTask;
        private Task _communicationTask;
        CancellationTokenSource _Cts;
        CancellationTokenSource _diCts;
        private MTConnectHaasSettings settings;
        private Client MTConnectAgentClient;
        private Timer connectionCheckTimer;
        /// <summary>
        /// ConcurrentQueue lets client handlers, timer callbacks and the heartbeat enqueue from
        /// threads other than the one draining it in the monitor loop. It is recreated on each
        /// Start.
        /// </summary>
        private ConcurrentQueue<ChangedDataItem> DataItemQueue;
        /// <summary>
        /// Last value seen per lower-cased data item id, so that only first sightings and actual
        /// changes are queued. It is emptied on each Start because a new dictionary is created.
        /// </summary>
        private Dictionary<string, string> dataInMemory;
        /// <summary>
        /// Time of the last probe success, setup or saved item while connected; the heartbeat idle
        /// time is measured from here.
        /// </summary>
        private DateTime dtLastThreadUpdate;
        /// <summary>
        /// Idle seconds allowed while connected before a HeartBeat item is queued.
        /// </summary>
        int nHeartbeatInterval = 60;
        /// <summary>
        /// Set true by ProbeCompleted; set false by errors, failed probes, failed streaming starts
        /// and Stop. Heartbeats are only generated while it is true.
        /// </summary>
        private bool _isConnected = false;

        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;
        public IInMemoryQueueManager _memoryQueueManager;
        #endregion

        #region Logger / Timing

        /// <summary>
        /// Root logger owned by this connector; logger and time_logger are context views of it, and
        /// it is disposed both on restart and at the end of Stop.
        /// </summary>
        Serilog.Core.Logger _machineLogger;
        ILogger logger;               // Machine event/lifecycle logger
        ILogger _processedEventLogger;
        ILogger time_logger;          // Timing data
        public int cuttime;

        #endregion

        #region template methods
        /// <summary>
        /// Keeps the same three services in public fields in addition to passing them to the base
        /// class.
        /// </summary>
        public MTConnectHaasConnector(IInMemoryQueueManager _inMemoryQueueManager,
                                       IActivateRepository activateRepository,
                                       IApplicationSettingsService applicationSettingsService)
            : base(_inMemoryQueueManager, activateRepository, applicationSettingsService)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            _memoryQueueManager = _inMemoryQueueManager;
        }

        public override void Start(Machine machine)
        {
            // Relative path under the working directory, one folder per device type and machine;
            // CreateDirectory does nothing if the folder already exists.
            string folder = "logs/" + machine.DeviceType.Name + "/" + machine.Name;
            Directory.CreateDirectory(folder);

            string rawEventLog = folder + "/" + machine.Name + "_rawevents.log";
            string timerLog = folder + "/" + machine.Name + "_timer.log";

            // Disposes a logger left by an earlier Start so its files are released before the new
            // logger opens them.
            _machineLogger?.Dispose();

            // Each sub-logger passes only events whose SourceContext matches its filter, so raw
            // events and timer events land in separate files. Files roll at 5,242,880 bytes (5
            // MiB) with five files kept, and shared allows other processes to open them.
            _machineLogger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                // Raw events — machine event lifecycle
                .WriteTo.Logger(lc => lc
                    .Filter.ByIncludingOnly(Matching.FromSource("rawevents_" + machine.Name))
                    .WriteTo.File(rawEventLog,
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
                        fileSizeLimitBytes: 5242880,
                        shared: true,
                        rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 5))
                // Timer — connection check events
                .WriteTo.Logger(lc => lc
                    .Filter.ByIncludingOnly(Matching.FromSource("timer_" + machine.Name))
                    .WriteTo.File(timerLog,
                        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
                        fileSizeLimitBytes: 5242880,
                        shared: true,
                        rollOnFileSizeLimit: true,
                        retainedFileCountLimit: 5))
                .CreateLogger();

            // These SourceContext values must equal the filter strings above; any other context
            // writes to neither file.
            logger = _machineLogger.ForContext("SourceContext", "rawevents_" + machine.Name);
            time_logger = _machineLogger.ForContext("SourceContext", "timer_" + machine.Name);

            logger.Information("=== Start() called for MachineId={MachineId}, Name={MachineName} ===", machine.Id, machine.Name);
            time_logger.Information("=== Start() called for MachineId={MachineId}, Name={MachineName} ===", machine.Id, machine.Name);

            try
            {
                // Reset so a connector that was stopped earlier can run its monitor loop again.
                m_bCloseConnection = false;

                logger.Debug("m_bCloseConnection reset to false.");
                base.Start(machine);
                logger.Debug("base.Start(machine) completed for MachineId={MachineId}.", machine.Id);

                // Must finish before the tasks start, because the monitor task reads settings at
                // once; if it throws, Start rethrows and no task is launched.
                LoadDeviceSettings(machine);

                // Fresh token sources on each Start, so a cancellation from a previous Stop does
                // not end the new tasks.
                _diCts = new CancellationTokenSource();
                _Cts = new CancellationTokenSource();
                DataItemQueue = new ConcurrentQueue<ChangedDataItem>();
                dataInMemory = new Dictionary<string, string>();

                logger.Debug("Queue, dictionary, and cancellation tokens initialised for MachineId={MachineId}.", machine.Id);

                // Both tasks run on the thread pool and Start returns without waiting for either.
                _diTask = Task.Run(() => MonitorDISignalFromController(machine, _diCts.Token));
                logger.Information("DI monitor task scheduled for MachineId={MachineId}.", machine.Id);

                _communicationTask = Task.Run(() => StartMachineCommunication(machine, _Cts.Token));
                logger.Information("Machine communication task scheduled for MachineId={MachineId}.", machine.Id);

                logger.Information("Connector started for machine: {MachineName} (Id={MachineId}).", machine.Name, machine.Id);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Start() failed for MachineId={MachineId}, Name={MachineName}.", machine.Id, machine.Name);
                throw;
            }
        }

        /// <summary>
        /// Parses machine.Settings with System.Text.Json default options, so property names must
        /// match case exactly. A JSON literal null gives a null result, which is turned into an
        /// exception; a null Settings string makes Deserialize itself throw. Either way the error
        /// is logged and rethrown to Start.
        /// </summary>
        public void LoadDeviceSettings(Machine machine)
        {
            logger.Debug("LoadDeviceSettings() entry for MachineId={MachineId}.", machine.Id);
            try
            {
                string strSettings = machine.Settings;
                settings = System.Text.Json.JsonSerializer.Deserialize<MTConnectHaasSettings>(strSettings);

                if (settings == null)
                {
                    logger.Error("Deserialized settings are null for MachineId={MachineId}. Raw JSON: {SettingsJson}", machine.Id, strSettings);
                    throw new InvalidOperationException($"MTConnectHaasSettings deserialized to null for machine '{machine.Name}'.");
                }

                // Starts the countdown that client_DataItemsChanged decrements.
                settings.InfoIntervalCount = settings.InfoReadCount;

                logger.Information("Settings loaded for machine: {MachineName} | Ip={IpAddress} Port={PortNumber} PoolingInterval={PoolingInterval} RetryAfter={RetryAfter} InfoReadCount={InfoReadCount}",
                    machine.Name,
                    settings.IpAddress,
                    settings.PortNumber,
                    settings.PoolingInterval,
                    settings.RetryAfter,
                    settings.InfoReadCount);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "LoadDeviceSettings() failed for MachineId={MachineId}, Name={MachineName}.", machine.Id, machine.Name);
                throw;
            }
        }

        /// <summary>
        /// Runs the base communication method on its own task; any exception is logged and not
        /// rethrown, so the task still completes normally.
        /// </summary>
        private async Task StartMachineCommunication(object obj, CancellationToken token)
        {
            Machine machine = (Machine)obj;

            logger.Debug("StartMachineCommunication() entry for MachineId={MachineId}.", machine.Id);

            try
            {
                base.StartMachineCommunication(machine);
                logger.Information("StartMachineCommunication() completed for MachineId={MachineId}.", machine.Id);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in StartMachineCommunication() for MachineId={MachineId}.", machine.Id);
            }
        }

        private async Task MonitorDISignalFromController(object input, CancellationToken token)
        {
            Machine machine = (Machine)input;

            logger.Information("MonitorDISignalFromController() starting for MachineId={MachineId}.", machine.Id);

            try
            {
                MTConnectAgentClient = new Client(
                    "http://" + settings.IpAddress + ":" + settings.PortNumber.ToString(),
                    machine);

                logger.Information("MTConnect client created for MachineId={MachineId} at {IpAddress}:{PortNumber} | {ClientInfo}",
                    machine.Id, settings.IpAddress, settings.PortNumber, MTConnectAgentClient.ToString());

                // PoolingInterval is handed to the client unchanged; its unit is whatever Client
                // expects.
                MTConnectAgentClient.UpdateInterval = settings.PoolingInterval;
                logger.Debug("UpdateInterval set to {PoolingInterval} for MachineId={MachineId}.", settings.PoolingInterval, machine.Id);

                // Handlers are attached before Probe so a completion or error raised during the
                // probe reaches them.
                MTConnectAgentClient.ErrorReceived += new EventHandler(client_ErrorReceived);
                MTConnectAgentClient.ProbeCompleted += new EventHandler(client_ProbeCompleted);
                MTConnectAgentClient.DataItemChanged += new EventHandler<MTConnectHaasDataItemChangedEventArgs>(client_DataItemChanged);
                MTConnectAgentClient.DataItemsChanged += new EventHandler(client_DataItemsChanged);

                logger.Debug("Event handlers wired up for MachineId={MachineId}.", machine.Id);

                try
                {
                    logger.Information("Attempting initial Probe() for MachineId={MachineId} at {IpAddress}:{PortNumber}...",
                        machine.Id, settings.IpAddress, settings.PortNumber);

                    // Success or failure is reported through ProbeCompleted or ErrorReceived; only
                    // an exception thrown directly here switches to the retry timer.
                    MTConnectAgentClient.Probe(CancellationToken.None);

                    logger.Information("Initial Probe() call returned without throwing for MachineId={MachineId}. Awaiting ProbeCompleted/ErrorReceived event.", machine.Id);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Initial Probe() threw for MachineId={MachineId} at {IpAddress}:{PortNumber}. Starting connection retry timer.",
                        machine.Id, settings.IpAddress, settings.PortNumber);
                    _isConnected = false;
                    StartConnectionCheckTimer();
                }

                // Starts the heartbeat idle clock for the loop below.
                dtLastThreadUpdate = DateTime.Now;
                logger.Debug("dtLastThreadUpdate initialised to {Timestamp} for MachineId={MachineId}.", dtLastThreadUpdate, machine.Id);
            }
            catch (Exception ex)
            {
                // Any setup failure, such as missing settings or a throwing Client constructor,
                // ends this task before the loop; only the retry timer keeps trying, and
                // StartConnectionCheckTimer does nothing when settings are null.
                logger.Error(ex, "Fatal error setting up MTConnect client for MachineId={MachineId}. DI monitor loop will not run.", machine.Id);
                _isConnected = false;
                StartConnectionCheckTimer();
                return;
            }

            logger.Information("Entering DI monitor loop for MachineId={MachineId}.", machine.Id);

            // Runs until Stop sets the close flag or the token is cancelled.
            while (!m_bCloseConnection && !token.IsCancellationRequested)
            {
                try
                {
                    if (_isConnected)
                    {
                        // Example with nHeartbeatInterval 60: if the last update was 61 s ago,
                        // HeartBeat=1 is queued and the clock reset, so the next one comes no
                        // sooner than 60 s later.
                        var idleSeconds = (DateTime.Now - dtLastThreadUpdate).TotalSeconds;

                        if (idleSeconds > nHeartbeatInterval)
                        {
                            var changedDataItem = new ChangedDataItem
                            {
                                Id = "HeartBeat",
                                Value = "1"
                            };

                            logger.Information("MachineId={MachineId} — sending heartbeat (idle for {IdleSeconds:F1}s).", machine.Id, idleSeconds);
                            DataItemQueue.Enqueue(changedDataItem);
                            dtLastThreadUpdate = DateTime.Now;
                        }
                    }

                    // Takes at most one item per pass. A failed Save is logged and the item is
                    // dropped, not put back.
                    if (DataItemQueue.TryDequeue(out ChangedDataItem item))
                    {
                        logger.Information("MachineId={MachineId} | DataItem: {DataItemId} = {DataItemValue}", machine.Id, item.Id, item.Value);

                        try
                        {
                            Save(machine.Id, item);
                            logger.Debug("MachineId={MachineId} | DataItem {DataItemId} saved successfully.", machine.Id, item.Id);
                        }
                        catch (Exception saveEx)
                        {
                            logger.Error(saveEx, "MachineId={MachineId} | Failed to save DataItem {DataItemId}={DataItemValue}.", machine.Id, item.Id, item.Value);
                        }

                        // While connected, every item taken, including ConnectionEvent and
                        // HeartBeat, restarts the idle clock, so heartbeats only appear after 60 s
                        // with no traffic.
                        if (_isConnected)
                        {
                            dtLastThreadUpdate = DateTime.Now;
                        }
                    }

                    // Blocks the pool thread for a millisecond instead of awaiting, which keeps an
                    // empty queue from spinning the CPU.
                    Thread.Sleep(1);
                }
                catch (Exception ex)
                {
                    // Catching here keeps the loop alive after any single failed pass.
                    logger.Error(ex, "Error in MonitorDISignalFromController loop for MachineId={MachineId}.", machine.Id);
                }
            }

            logger.Information("MachineId={MachineId} — DI monitor loop exited cleanly. CloseRequested={CloseRequested} TokenCancelled={TokenCancelled}",
                machine.Id, m_bCloseConnection, token.IsCancellationRequested);
        }

       #endregion

        #region Probe / Connection Timer

        /// <summary>
        /// Does nothing if a timer is already running. RetryAfter is in seconds: a value of 5 gives
        /// a 5000 ms interval. A stopped timer from earlier is disposed and replaced, so exactly
        /// one Elapsed handler is attached to the live timer.
        /// </summary>
        public void StartConnectionCheckTimer()
        {
            if (connectionCheckTimer != null && connectionCheckTimer.Enabled)
            {
                time_logger.Debug("StartConnectionCheckTimer() called but timer already running — ignoring.");
                return;
            }

            if (settings == null || settings.RetryAfter <= 0)
            {
                time_logger.Error("Cannot start connection check timer — settings.RetryAfter is invalid ({RetryAfter}).", settings?.RetryAfter);
                return;
            }

            try
            {
                connectionCheckTimer?.Stop();
                connectionCheckTimer?.Dispose();

                connectionCheckTimer = new Timer(settings.RetryAfter * 1000);
                connectionCheckTimer.Elapsed += new System.Timers.ElapsedEventHandler(connectionCheckTimer_Elapsed);
                connectionCheckTimer.AutoReset = true;
                connectionCheckTimer.Start();

                time_logger.Information("Connection check timer started. Will retry every {RetryAfter}s.", settings.RetryAfter);
            }
            catch (Exception ex)
            {
                time_logger.Error(ex, "Failed to start connection check timer.");
            }
        }

        /// <summary>
        /// AutoReset makes this fire every interval on a thread-pool thread until the timer is
        /// stopped; a slow Probe can overlap the next tick, since System.Timers.Timer does not wait
        /// for the handler to finish.
        /// </summary>
        private void connectionCheckTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            time_logger.Information("Connection check timer elapsed at {SignalTime}. Attempting Probe() for reconnect...", e.SignalTime);
            try
            {
                MTConnectAgentClient.Probe(CancellationToken.None);
                time_logger.Information("Reconnect Probe() call returned without throwing. Awaiting ProbeCompleted event.");
            }
            catch (Exception ex)
            {
                time_logger.Error(ex, "Probe failed during reconnect attempt.");
            }
        }

        /// <summary>
        /// Only stops the timer; disposal happens on the next StartConnectionCheckTimer or in Stop.
        /// </summary>
        public void StopConnectionCheckTimer()
        {
            if (connectionCheckTimer != null && connectionCheckTimer.Enabled)
            {
                connectionCheckTimer.Stop();
                time_logger.Information("Connection check timer stopped.");
            }
            else
            {
                time_logger.Debug("StopConnectionCheckTimer() called but timer was not running.");
            }
        }

        #endregion

        #region Client events

        /// <summary>
        /// Marks the link down, queues ConnectionEvent=0 for the loop to save, stops streaming,
        /// then restarts retries.
        /// </summary>
        public void client_ErrorReceived(object sender, EventArgs e)
        {
            logger.Warning("client_ErrorReceived fired — MTConnect error received.");

            try
            {
                _isConnected = false;
                logger.Warning("Machine marked as disconnected due to MTConnect error.");

                var changedDataItem = new ChangedDataItem
                {
                    Id = "ConnectionEvent",
                    Value = "0"
                };

                DataItemQueue.Enqueue(changedDataItem);
                logger.Debug("ConnectionEvent=0 enqueued.");

                // Stopping first leaves the timer disabled, so the StartConnectionCheckTimer call
                // below always builds a new timer whose first probe comes a full RetryAfter later.
                StopConnectionCheckTimer();

                if (sender is Client c)
                {
                    try
                    {
                        c.StopStreaming();
                        logger.Information("StopStreaming() called on client after error.");
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Error calling StopStreaming() after ErrorReceived.");
                    }
                }
                else
                {
                    logger.Warning("client_ErrorReceived: sender could not be cast to Client — StopStreaming() skipped.");
                }

                StartConnectionCheckTimer();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in client_ErrorReceived handler.");
            }
        }

        /// <summary>
        /// Marks the link up, resets the idle clock, ends retries, queues ConnectionEvent=1 and
        /// starts streaming.
        /// </summary>
        public void client_ProbeCompleted(object sender, EventArgs e)
        {
            logger.Information("client_ProbeCompleted fired — Probe completed.");

            try
            {
                _isConnected = true;
                dtLastThreadUpdate = DateTime.Now;
                logger.Information("Machine marked as connected. Heartbeat clock reset to {Timestamp}.", dtLastThreadUpdate);

                StopConnectionCheckTimer();

                var changedDataItem = new ChangedDataItem
                {
                    Id = "ConnectionEvent",
                    Value = "1"
                };

                DataItemQueue.Enqueue(changedDataItem);
                logger.Debug("ConnectionEvent=1 enqueued.");

                if (sender is Client c)
                {
                    try
                    {
                        c.StartStreaming();
                        logger.Information("StartStreaming() called on client after successful probe.");
                    }
                    catch (Exception ex)
                    {
                        // A failed StartStreaming counts as a lost connection, so the retry timer
                        // probes again.
                        logger.Error(ex, "Error calling StartStreaming() after ProbeCompleted. Restarting connection check timer.");
                        _isConnected = false;
                        StartConnectionCheckTimer();
                    }
                }
                else
                {
                    logger.Warning("client_ProbeCompleted: sender could not be cast to Client — StartStreaming() skipped.");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in client_ProbeCompleted handler.");
            }
        }

        /// <summary>
        /// Ids are lower-cased before the lookup, so ids differing only in case share one entry.
        /// Example: id X reporting 0, then 0, then 5 queues 0 first, ignores the repeat, then
        /// queues 5. A null DataItem throws inside the try and is only logged.
        /// </summary>
        public void client_DataItemChanged(object sender, MTConnectHaasDataItemChangedEventArgs e)
        {
            try
            {
                var changedDataItem = new ChangedDataItem
                {
                    Id = e.DataItem.id.ToLower(),
                    Value = e.DataItem.CurrentSample.ToString()
                };

                if (!dataInMemory.ContainsKey(changedDataItem.Id))
                {
                    dataInMemory.Add(changedDataItem.Id, changedDataItem.Value);
                    DataItemQueue.Enqueue(changedDataItem);
                    logger.Information("New DataItem seen: {DataItemId} = {DataItemValue}", changedDataItem.Id, changedDataItem.Value);
                }
                else if (!string.Equals(dataInMemory[changedDataItem.Id], changedDataItem.Value))
                {
                    logger.Debug("DataItem changed: {DataItemId} {OldValue} -> {NewValue}", changedDataItem.Id, dataInMemory[changedDataItem.Id], changedDataItem.Value);
                    dataInMemory[changedDataItem.Id] = changedDataItem.Value;
                    DataItemQueue.Enqueue(changedDataItem);
                }
                else
                {
                    logger.Verbose("DataItem {DataItemId} unchanged ({Value}) — ignored.", changedDataItem.Id, changedDataItem.Value);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in client_DataItemChanged handler for DataItem id={DataItemId}.", e?.DataItem?.id);
            }
        }

        /// <summary>
        /// Counts down once per batch event and wraps. Example with InfoReadCount 3: 2, 1, 0 then
        /// reset to 3. With InfoReadCount zero or less, the count starts at or below zero and never
        /// reaches zero again. Nothing else here reads the count.
        /// </summary>
        public void client_DataItemsChanged(object sender, EventArgs e)
        {
            try
            {
                settings.InfoIntervalCount--;

                logger.Debug("client_DataItemsChanged fired. InfoIntervalCount={InfoIntervalCount}", settings.InfoIntervalCount);

                if (settings.InfoIntervalCount == 0)
                {
                    settings.InfoIntervalCount = settings.InfoReadCount;
                    logger.Debug("InfoIntervalCount reset to InfoReadCount={InfoReadCount}", settings.InfoReadCount);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in client_DataItemsChanged handler.");
            }
        }

        #endregion

        /// <summary>
        /// Logger calls use ?. because Stop can run before Start has created the loggers.
        /// </summary>
        public override void Stop()
        {
            logger?.Information("=== Stop() called ===");

            // Set first so the monitor loop ends on its next pass and heartbeats stop.
            m_bCloseConnection = true;
            _isConnected = false;

            logger?.Debug("m_bCloseConnection set to true, _isConnected set to false.");

            StopConnectionCheckTimer();
            connectionCheckTimer?.Dispose();
            logger?.Debug("Connection check timer stopped and disposed.");

            if (MTConnectAgentClient != null)
            {
                // Removal works even with new delegate instances because delegates with the same
                // target and method compare equal.
                MTConnectAgentClient.ErrorReceived -= new EventHandler(client_ErrorReceived);
                MTConnectAgentClient.ProbeCompleted -= new EventHandler(client_ProbeCompleted);
                MTConnectAgentClient.DataItemChanged -= new EventHandler<MTConnectHaasDataItemChangedEventArgs>(client_DataItemChanged);
                MTConnectAgentClient.DataItemsChanged -= new EventHandler(client_DataItemsChanged);

                logger?.Debug("Event handlers detached from MTConnectAgentClient.");

                try
                {
                    MTConnectAgentClient.StopStreaming();
                    logger?.Information("StopStreaming() called during Stop().");
                }
                catch (Exception ex)
                {
                    logger?.Error(ex, "Error stopping MTConnect streaming during Stop().");
                }
            }
            else
            {
                logger?.Warning("Stop() called but MTConnectAgentClient was null.");
            }

            try
            {
                base.Stop();
                logger?.Debug("base.Stop() completed.");
            }
            catch (Exception ex)
            {
                logger?.Error(ex, "Error in base.Stop().");
            }

            // Cancels the tokens of both tasks started in Start.
            _Cts?.Cancel();
            _diCts?.Cancel();
            logger?.Debug("Cancellation tokens signalled.");

            // The loop checks the flag every pass, so during this 3 s wait it normally exits and
            // writes its final log line before the logger below is disposed.
            Thread.Sleep(3000);
            logger?.Information("Connector stopped.");

            _machineLogger?.Dispose();
        }

        /// <summary>
        /// Maps the item id to RequestSent and its value to DataReceived, stamps it with local
        /// time, and hands it to the base Save.
        /// </summary>
        public void Save(int machineId, ChangedDataItem item)
        {
            logger.Verbose("Save() entry for MachineId={MachineId}, DataItemId={DataItemId}, Value={Value}", machineId, item.Id, item.Value);

            var rawEvent = new MTConnectHaasEvent()
            {
                DataReceived = item.Value,
                RequestSent = item.Id,
                OccuredAt = DateTime.Now,
                MachineId = machineId
            };

            // The format is day/month/year with a 24-hour clock; in .NET format strings "/" is
            // replaced by the current culture's date separator.
            rawEvent.EventOccuredAt = rawEvent.OccuredAt.ToString("dd/MM/yyyy HH:mm:ss");

            base.Save(rawEvent);

            logger.Verbose("Save() exit for MachineId={MachineId}, DataItemId={DataItemId}.", machineId, item.Id);
        }
    }

    /// <summary>
    /// Id and value pair passed from the event handlers and heartbeat through DataItemQueue to
    /// Save.
    /// </summary>
    public class ChangedDataItem
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }
}
