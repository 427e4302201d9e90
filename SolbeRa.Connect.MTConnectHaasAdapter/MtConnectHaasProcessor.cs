/*
 * Turns a stream of raw machine readings into higher-level machine events such as cycle start and
 * end, spindle on and off, pallet change, error on and off, and a periodic heartbeat. Start
 * creates a per-machine file logger, binds the Machine, calls the base start and launches a
 * background loop that emits a heartbeat when nothing has happened for heartbeatInterval seconds
 * while the connection status is 1. ProcessEvent stores each reading in a previous/current field
 * pair keyed by RequestSent, then compares those pairs to decide which events to emit. Every
 * emitted event goes through SaveProcessedEvent, which stamps identifiers and forwards to
 * base.Save. The timestamp lastEventProcessedTime is read and written by both the background loop
 * and ProcessEvent. Start must run before ProcessEvent, because the logger is created there and
 * later dereferenced with !.
 */
using SolbeRa.Connect.Common.Model;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.Processor;
using System.Collections.Concurrent;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Filters;
using SolbeRa.Connect.Contracts.Constants;

namespace SolbeRa.Connect.MTConnectHaasAdapter
{
    /// <summary>
    /// All state for one machine lives in instance fields that persist between ProcessEvent calls,
    /// and each Start call rebinds this instance to the Machine it is given.
    /// </summary>
    public class MTConnectHaasProcessor : BaseDeviceDataProcessor
    {
        /// <summary>
        /// Written by ProcessEvent, the heartbeat loop and SaveProcessedEvent; the loop measures
        /// idle time from it, and SaveProcessedEvent drops any event whose OccuredAt is earlier
        /// than it.
        /// </summary>
        public DateTime lastEventProcessedTime;
        /// <summary>
        /// Stop flag for the heartbeat loop: Start sets it to false and Stop sets it to true.
        /// </summary>
        bool b_Heartbeat;
        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;
        public IInMemoryQueueManager _memoryQueueManager;
        /// <summary>
        /// Replaced on every Start, so a loop started by an earlier Start sees its token cancelled.
        /// </summary>
        private CancellationTokenSource? _processorCts;
        private Machine machine = new Machine();
        /// <summary>
        /// The previous value is seeded by the first rstat reading and afterwards moves only when a
        /// transition is recognised, so the gap between the two fields is what the transition
        /// checks detect.
        /// </summary>
        private string strPrevExecution = string.Empty;
        private string strCurrentExecution = string.Empty;
        private string strLastExecutionStatus = string.Empty;
        private string strProgNumberAtCycleStart = string.Empty;
        /// <summary>
        /// Starts true so the first "active" reading in automatic mode can open a cycle; it is
        /// cleared at cycle start and set again only while no cycle is open and execution leaves
        /// "active".
        /// </summary>
        private bool bIsCycleStopped = true;
        private int nCurrentToolNo;
        private int nPreviousToolNo;
        /// <summary>
        /// Starts as "automatic", so transition checks already run before any mode reading arrives.
        /// </summary>
        private string strCurrentMode = "automatic";
        private string strPrevMode = string.Empty;
        private bool bIsCycleStarted;
        private bool bIsSpindleRunning;
        /// <summary>
        /// -1 means no count seen yet; the first m30c1 reading seeds both fields, e.g. "12" gives
        /// 12 and 12, so no cycle end fires, while a later "13" differs and ends the open cycle.
        /// </summary>
        private int nPrevCount = -1;
        private int nPartCount = -1;
        /// <summary>
        /// -1 until the first parsable sspeed reading; if that first reading is above 10, the
        /// previous value is set to 10, e.g. 1500 gives current 1500 and previous 10, while 5
        /// leaves previous at -1.
        /// </summary>
        private double dCurrentRpm = -1;
        private double dPrevRpm = -1;
        private long cutTime;
        private string strAutoTime = string.Empty;
        private string strTotalAutoCutTime = string.Empty;
        private string strAccumulatedPowerOnTime = string.Empty;
        private string strProgNumber = string.Empty;
        private string strProgName = string.Empty;
        /// <summary>
        /// Snapshots of cutTime taken when a cycle starts and when it ends.
        /// </summary>
        private long cuttimeAtCycleStart;
        private long cuttimeAtCycleEnd;
        private int nPrevRpm = -1;
        private int nCurrentRpm = -1;
        /// <summary>
        /// 0 means no pallet seen yet; the first pallet reading copies into the previous value so
        /// that it is not reported as a change.
        /// </summary>
        private int nPrevPalletNo;
        private int nCurrentPalletNo;
        /// <summary>
        /// Error state: the signal turns on when the current message is non-empty and differs from
        /// the last reported one, and turns off when the message becomes empty.
        /// </summary>
        private bool bIsErrorSignalOn;
        private string strPrevErrorMsg = string.Empty;
        private string strCurrentErrorMsg = string.Empty;
        /// <summary>
        /// -1 until a ConnectionEvent arrives; the heartbeat loop emits only while this is 1.
        /// </summary>
        private int currConnectionstatus = -1;
        private int prevConnectionstatus = -1;
        private bool heartbeat;
        /// <summary>
        /// Idle threshold in seconds for the heartbeat; it is public, so it can be changed after
        /// construction.
        /// </summary>
        public int heartbeatInterval = 60;
        private bool bExecutionToStopped = true;

        // Dedicated machine-level Serilog logger (declared here, initialised in Start())
        private Logger? _machineLogger;
        /// <summary>
        /// Carries SourceContext "processedevents_&lt;machine name&gt;" so the file sub-logger's
        /// filter accepts its output; it stays null until Start runs.
        /// </summary>
        private ILogger? logger;

        /// <summary>
        /// Hands the three services to the base class and also keeps its own references in public
        /// fields.
        /// </summary>
        public MTConnectHaasProcessor(IApplicationSettingsService applicationSettingsService,
            IActivateRepository activateRepository,
            IInMemoryQueueManager _inMemoryQueueManager)
            :base(applicationSettingsService,activateRepository, _inMemoryQueueManager)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            _memoryQueueManager = _inMemoryQueueManager;
        }

        public override void Start(Machine machine)
        {
            // The folder path is built from the device type name and the machine name, and
            // DeviceType is asserted non-null, so a Machine without one throws here before
            // anything else is set up.
            var logPath = $"logs/{machine.DeviceType!.Name}/{machine.Name}";
            Directory.CreateDirectory(logPath);
            var rawEventLog = $"{logPath}/{machine.Name}_rawevents.log";
            var processedEventLog = $"{logPath}/{machine.Name}_processedevents.log";
            var machineEventLog = $"{logPath}/{machine.Name}_timer.log";

            // Disposes the logger from any earlier Start first, so a restart does not leave the
            // old file sink open.
            _machineLogger?.Dispose();
            // The minimum level is Debug; the file rolls at 5 * 1024 * 1024 = 5,242,880 bytes,
            // keeps 5 files, and opens in shared mode so other writers can append to the same
            // path.
            _machineLogger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.Logger(lc => lc
                    .Filter.ByIncludingOnly(Matching.FromSource($"processedevents_{machine.Name}"))
                    .WriteTo.File(
                        processedEventLog,
                        LogEventLevel.Verbose,
                        "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
                        fileSizeLimitBytes: 5 * 1024 * 1024,
                        rollOnFileSizeLimit: true,
                        shared: true,
                        retainedFileCountLimit: 5))
                .CreateLogger();

            // The SourceContext set here must match the Matching.FromSource filter above,
            // otherwise nothing reaches the file.
            logger = _machineLogger.ForContext("SourceContext", $"processedevents_{machine.Name}");
            logger.Information("=== Start() called for MachineId={MachineId}, Name={MachineName} ===", machine.Id, machine.Name);

            try
            {
                // Cleared so that a Start after a Stop lets the heartbeat loop run again.
                b_Heartbeat = false;
                logger.Debug("b_Heartbeat reset to false.");

                // Bound synchronously before base.Start and before the background task is
                // scheduled; InternalStart later assigns the same object again.
                this.machine = machine;
                logger.Debug("machine field assigned synchronously: MachineId={MachineId}, DeviceSerialNumber={DeviceSerialNumber}", machine.Id, machine.DeviceSerialNumber);

                base.Start(machine);
                logger.Debug("base.Start(machine) completed for MachineId={MachineId}.", machine.Id);

                // Cancels and disposes any earlier token source before creating a fresh one for
                // this run.
                _processorCts?.Cancel();
                _processorCts?.Dispose();
                _processorCts = new CancellationTokenSource();

                // Start does not wait for this task; the heartbeat loop keeps a thread-pool thread
                // busy until the flag or the token ends it.
                Task.Run(() => InternalStart(machine, _processorCts.Token), _processorCts.Token);
                logger.Information("Internal start task scheduled for MachineId={MachineId}.", machine.Id);
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so the caller still sees the failure.
                logger.Error(ex, "Start() failed for MachineId={MachineId}, Name={MachineName}.", machine.Id, machine.Name);
                throw;
            }
        }

        /// <summary>
        /// It contains no await, so it runs GenerateHeartBeat synchronously on the Task.Run thread,
        /// and its task completes only when that loop exits.
        /// </summary>
        private async Task InternalStart(object input, CancellationToken token)
        {
            var m = (Machine)input;
            logger.Debug("InternalStart() entry for MachineId={MachineId}.", m.Id);
            // Resetting the time here makes the first heartbeat wait a full interval: with 60
            // seconds and a 1-second poll, the strict > test first passes about 61 seconds after
            // start.
            lastEventProcessedTime = DateTime.Now;
            machine = m;
            logger.Information("InternalStart() initialised. lastEventProcessedTime={LastEventProcessedTime} for MachineId={MachineId}.", lastEventProcessedTime, machine.Id);
            GenerateHeartBeat(token);
        }

        public override void Stop()
        {
            logger?.Information("=== Stop() called for MachineId={MachineId} ===", machine?.Id);
            // The flag is set before cancelling, so the loop exits at its next check even if
            // Cancel throws.
            b_Heartbeat = true;
            logger?.Debug("b_Heartbeat set to true — heartbeat loop will exit.");

            try
            {
                _processorCts?.Cancel();
                logger?.Debug("_processorCts cancelled.");
            }
            catch (Exception cancelEx)
            {
                logger?.Error(cancelEx, "Error cancelling _processorCts during Stop().");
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

            // This 3-second wait is longer than the loop's 1-second poll, so the loop normally
            // logs its exit line before the token source and logger are disposed below.
            Thread.Sleep(3000);
            logger?.Information("Processor stopped for MachineId={MachineId}.", machine?.Id);

            _processorCts?.Dispose();
            _processorCts = null;
            _machineLogger?.Dispose();
        }

        /// <summary>
        /// Does nothing before Start, because logger is null until then.
        /// </summary>
        public void LogTrace(string message)
        {
            logger?.Verbose(message);
        }

        /// <summary>
        /// Polls once per second on the calling thread until b_Heartbeat is set or the token is
        /// cancelled.
        /// </summary>
        public void GenerateHeartBeat(CancellationToken token = default)
        {
            logger!.Information("GenerateHeartBeat() loop starting for MachineId={MachineId}.", machine?.Id);

            while (!b_Heartbeat && !token.IsCancellationRequested)
            {
                try
                {

                    // Example: with an interval of 60, the last event 75 s ago and a status of 1,
                    // a heartbeat is emitted; with a status of 0 or -1, it is not emitted, however
                    // long the machine has been idle.
                    if ((DateTime.Now - lastEventProcessedTime).TotalSeconds > heartbeatInterval && currConnectionstatus == 1)
                    {
                        ProcessedEvent processedEvent = new ProcessedEvent();
                        processedEvent.EventId = SolbeRaEvent.MTD_HEARTBEAT;
                        processedEvent.OccuredAt = DateTime.Now;
                        processedEvent.EventOccuredAt = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        processedEvent.MachineId = machine!.Id;
                        SaveProcessedEvent(processedEvent);
                        // Set here directly, so the next heartbeat waits a full interval whatever
                        // SaveProcessedEvent does with this event's id.
                        lastEventProcessedTime = DateTime.Now;
                        logger.Information("Heartbeat (EventId=200) generated. No event for last {HeartbeatInterval}s. MachineId={MachineId}", heartbeatInterval, machine.Id);
                    }

                }

                catch (Exception ex)
                {
                    // Exceptions are logged and the loop keeps polling.
                    logger.Error(ex, "Error in GenerateHeartBeat loop for MachineId={MachineId}.", machine?.Id);
                }
                Thread.Sleep(1000);
            }

            logger.Information("GenerateHeartBeat() loop exited. HeartbeatFlag={HeartbeatFlag} TokenCancelled={TokenCancelled} MachineId={MachineId}", b_Heartbeat, token.IsCancellationRequested, machine?.Id);
        }

        /// <summary>
        /// Process the incoming event for this Machine
        /// </summary>
        /// <param name="rawEvent">Incoming event data</param>
        public override void ProcessEvent(RawEvent rawEvent)
        {
            // logger! assumes Start has already run.
            logger!.Debug("ProcessEvent() entry. MachineId={MachineId} RequestSent={RequestSent} DataReceived={DataReceived}", rawEvent.MachineId, rawEvent.RequestSent, rawEvent.DataReceived);

            // Copies the raw event's header fields; the payload is read from rawEvent.DataReceived
            // directly in the cases below.
            var rawEventLocal = new MTConnectHaasEvent
            {
                MachineId = rawEvent.MachineId,
                OccuredAt = rawEvent.OccuredAt,
                RequestSent = rawEvent.RequestSent,
                EventOccuredAt = rawEvent.EventOccuredAt
            };

            // EventId 0 means "nothing to save". This one instance is changed and saved repeatedly
            // within a call, so properties not set again keep their earlier values; for example,
            // INTRA_CYCLE_IDLE_END keeps the EventName of the previous save.
            var processedEvent = new ProcessedEvent
            {
                EventId = 0,
                MachineId = rawEventLocal.MachineId,
                OccuredAt = rawEventLocal.OccuredAt,
                EventOccuredAt = rawEventLocal.EventOccuredAt
            };

            try
            {
                var eventDataArray = rawEvent.DataReceived.Split(',');

                // Each case only updates stored state; the transition checks after the switch turn
                // that state into events.
                switch (rawEventLocal.RequestSent)
                {
                    case "ConnectionEvent":
                        {
                            // A payload of "1" enables heartbeats; a non-numeric payload makes
                            // TryParse store 0, which stops them.
                            int.TryParse(rawEvent.DataReceived, out currConnectionstatus);
                            lastEventProcessedTime = DateTime.Now;
                            logger.Information("Connection status updated: {ConnectionStatus} at {LastEventProcessedTime}", currConnectionstatus, lastEventProcessedTime);
                            break;
                        }

                    case "rstat":
                        {
                            // The first reading seeds the previous value, so the first comparison
                            // is against itself rather than an empty string.
                            if (string.IsNullOrEmpty(strPrevExecution)){
                            strPrevExecution = rawEvent.DataReceived;}
                            strCurrentExecution = rawEvent.DataReceived;
                            lastEventProcessedTime = DateTime.Now;
                            logger.Information("Previous execution state: {PrevExecution}, Current execution state: {CurrentExecution} at {LastEventProcessedTime}", strPrevExecution, strCurrentExecution, lastEventProcessedTime);
                            break;
                        }
                    // strPrevMode is seeded once and then used only in log output; the decision
                    // below reads strCurrentMode alone.
                    case "mode":
                        {
                            if (string.IsNullOrEmpty(strPrevMode)){
                                strPrevMode = rawEvent.DataReceived;
                            }
                            strCurrentMode = rawEvent.DataReceived;
                            lastEventProcessedTime = DateTime.Now;
                            logger.Information("Previous mode: {PrevMode}, Current mode: {CurrentMode} at {LastEventProcessedTime}", strPrevMode, strCurrentMode, lastEventProcessedTime);
                            break;
                        }

                    case "ncprog":
                        {
                            // The same payload is stored as both program number and program name.
                            strProgNumber = rawEvent.DataReceived;
                            strProgName = rawEvent.DataReceived;
                            lastEventProcessedTime = DateTime.Now;
                            logger.Information("Program number: {ProgNumber} at {LastEventProcessedTime}", strProgNumber, lastEventProcessedTime);
                            break;
                        }

                    case "m30c1":
                        {
                            // This case and sspeed do not refresh lastEventProcessedTime.
                            if (nPrevCount == -1)
                                int.TryParse(rawEvent.DataReceived, out nPrevCount);
                            int.TryParse(rawEvent.DataReceived, out nPartCount);
                            logger.Information("Current part count: {PartCount}, Previous part count: {PrevCount}", nPartCount, nPrevCount);
                            break;
                        }

                    case "sspeed":
                        {
                            if (double.TryParse(rawEvent.DataReceived, out double parsedRpm))
                            {
                                dCurrentRpm = parsedRpm;
                                if (dPrevRpm == -1 && dCurrentRpm > 10) dPrevRpm = 10;
                                logger.Information("sspeed updated: CurrentRpm={CurrentRpm} PrevRpm={PrevRpm} at {LastEventProcessedTime}", dCurrentRpm, dPrevRpm, lastEventProcessedTime);
                            }
                            else
                            {
                                logger.Warning("sspeed payload could not be parsed as double: {DataReceived}", rawEvent.DataReceived);
                            }
                            break;
                        }

                    case "pltnum":
                        {
                            // A failed parse stores 0, which the pallet-change check below
                            // ignores.
                            int.TryParse(rawEvent.DataReceived, out nCurrentPalletNo);
                            if (nPrevPalletNo == 0)
                            {
                                nPrevPalletNo = nCurrentPalletNo;
                            }
                            lastEventProcessedTime = DateTime.Now;
                            logger.Information("pltnum updated: CurrentPalletNo={CurrentPalletNo} PrevPalletNo={PrevPalletNo} at {LastEventProcessedTime}", nCurrentPalletNo, nPrevPalletNo, lastEventProcessedTime);
                            break;
                        }
                    // Returns before the transition checks and does not refresh
                    // lastEventProcessedTime.
                    default:
                        {
                            logger!.Information("Default/unhandled event received: RequestSent={RequestSent} at {LastEventProcessedTime}", rawEventLocal.RequestSent, lastEventProcessedTime);
                            return;
                        }
                }

                // Example: signal off, message "X", last reported "" gives ERROR_SIGNAL_ON with e2
                // set to "X"; later, a message of "" while the signal is on gives
                // ERROR_SIGNAL_OFF.
                if (!bIsErrorSignalOn && strCurrentErrorMsg != "" && strCurrentErrorMsg != strPrevErrorMsg)
                {
                    // Only EventOccuredAt takes the raw event's text; OccuredAt keeps the raw
                    // event's time set earlier.
                    processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                    processedEvent.EventId = SolbeRaEvent.ERROR_SIGNAL_ON;
                    processedEvent.SetExtraInfo("e2", strCurrentErrorMsg);
                    SaveProcessedEvent(processedEvent);
                    logger.Information("Error signal turned ON: {ErrorMsg}", strCurrentErrorMsg);
                    strPrevErrorMsg = strCurrentErrorMsg;
                    bIsErrorSignalOn = true;
                }
                else if (bIsErrorSignalOn && strCurrentErrorMsg == "")
                {
                    processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                    processedEvent.EventId = SolbeRaEvent.ERROR_SIGNAL_OFF;
                    SaveProcessedEvent(processedEvent);
                    logger.Information("Error signal turned OFF (was: {PrevErrorMsg})", strPrevErrorMsg);
                    strPrevErrorMsg = strCurrentErrorMsg;
                    bIsErrorSignalOn = false;
                }

                logger.Debug("Mode check — PrevMode={PrevMode} CurrentMode={CurrentMode}", strPrevMode, strCurrentMode);

                // Compared in lowercase; in any other mode the readings are still stored, but no
                // cycle, spindle or pallet events are emitted.
                if (strCurrentMode.ToLower() == "automatic")
                {
                    // A cycle opens only when none is open, execution is "active" and the stopped
                    // flag has been re-armed since the last cycle.
                    if (!bIsCycleStarted && strCurrentExecution.ToLower() == "active" && bIsCycleStopped)
                    {
                        processedEvent.EventId = SolbeRaEvent.CYCLE_START;
                        processedEvent.EventName = "Cycle start";
                        processedEvent.OccuredAt = DateTime.Now;
                        processedEvent.SetExtraInfo("e2", strProgName);
                        processedEvent.SetExtraInfo("e3", cutTime.ToString());
                        processedEvent.SetExtraInfo("e5", strProgNumber);
                        SaveProcessedEvent(processedEvent);
                        logger.Information("Cycle start (EventId=70). ProgNumber={ProgNumber} PartCount={PartCount}", strProgNumber, nPartCount);
                        // Aligning the previous value with the current one keeps the spindle
                        // checks below from firing again in the same call.
                        strPrevExecution = strCurrentExecution;
                        bIsCycleStarted = true;
                        cuttimeAtCycleStart = cutTime;
                        // The part count is snapshotted so that only a change after this start
                        // ends the cycle.
                        nPrevCount = nPartCount;
                        bIsCycleStopped = false;
                        // Blocks the caller of ProcessEvent for 2 seconds between the two saves,
                        // so spindle-on gets a later OccuredAt than cycle start.
                        Thread.Sleep(2000);
                        processedEvent.EventId = SolbeRaEvent.SPINDLE_ON;
                        processedEvent.EventName = "Spindle on";
                        processedEvent.OccuredAt = DateTime.Now;
                        processedEvent.SetExtraInfo("e5", "spindle on cycle start");
                        SaveProcessedEvent(processedEvent);
                        logger.Information("Spindle started on cycle start at {Timestamp}", DateTime.Now);
                    }

                    if (bIsCycleStarted)
                    {
                        if (strPrevExecution.ToLower() == "active")
                        {
                            // Inside this branch the previous value is already "active", so the
                            // test reduces to current being stopped, interrupted, ready, feed_hold
                            // or program_stopped.
                            if (strCurrentExecution.ToLower() == "stopped" && (strPrevExecution.ToLower() == "active") || strCurrentExecution.ToLower() == "interrupted" || strCurrentExecution.ToLower() == "ready" || strCurrentExecution.ToLower() == "feed_hold" || strCurrentExecution.ToLower() == "program_stopped")
                            {
                                processedEvent.EventId = SolbeRaEvent.SPINDLE_OFF;
                                processedEvent.EventName = "pgm stopped";
                                processedEvent.SetExtraInfo("e1", "9914");
                                processedEvent.SetExtraInfo("e5", "Spindle off");
                                processedEvent.OccuredAt = DateTime.Now;
                                SaveProcessedEvent(processedEvent);
                                logger.Information("Spindle off. CurrentExecution={CurrentExecution}", strCurrentExecution);
                                // Advancing the previous value means repeated readings of the same
                                // stopped state do not emit again.
                                strPrevExecution = strCurrentExecution;
                            }
                        }

                        if (strCurrentExecution.ToLower() == "active")
                        {
                            // Example: previous "stopped" and current "active" gives SPINDLE_ON;
                            // the previous value then becomes "active", so the idle-end check
                            // below stays false in the same call.
                            if (strPrevExecution.ToLower() == "stopped" || strPrevExecution.ToLower() == "interrupted" || strPrevExecution.ToLower() == "ready" || strPrevExecution.ToLower() == "feed_hold" || strPrevExecution.ToLower() == "program_stopped")
                            {
                                processedEvent.EventId = SolbeRaEvent.SPINDLE_ON;
                                processedEvent.EventName = "Spindle on";
                                processedEvent.SetExtraInfo("e5", "Spindle on");
                                processedEvent.OccuredAt = DateTime.Now;
                                SaveProcessedEvent(processedEvent);
                                logger.Information("Spindle on. PrevExecution={PrevExecution}", strPrevExecution);
                                strPrevExecution = strCurrentExecution;
                            }
                        }

                        // This fires only when the previous value was a non-active state not
                        // listed above, e.g. "unavailable" followed by "active".
                        if (strPrevExecution.ToLower() != "active" && strCurrentExecution.ToLower() == "active")
                        {
                            processedEvent.EventId = SolbeRaEvent.INTRA_CYCLE_IDLE_END;
                            processedEvent.OccuredAt = DateTime.Now;
                            SaveProcessedEvent(processedEvent);
                            logger.Information("Active state transition (EventId=64). CurrentExecution={CurrentExecution}", strCurrentExecution);
                            strPrevExecution = strCurrentExecution;
                        }

                        // Any difference from the snapshot ends the cycle, whatever the execution
                        // state.
                        if (nPartCount != nPrevCount)
                        {
                            cuttimeAtCycleEnd = cutTime;
                            processedEvent.EventId = SolbeRaEvent.CYCLE_END;
                            processedEvent.EventName = "Cycle end";
                            processedEvent.SetExtraInfo("e1", nPartCount.ToString());
                            processedEvent.SetExtraInfo("e3", cutTime.ToString());
                            processedEvent.OccuredAt = DateTime.Now;
                            SaveProcessedEvent(processedEvent);
                            logger.Information("Cycle end (EventId=71). PartCount={PartCount}", nPartCount);
                            nPrevCount = nPartCount;
                            strLastExecutionStatus = string.Empty;
                            nPreviousToolNo = nCurrentToolNo = 0;
                            // The stopped flag stays false here, so the next cycle start first
                            // needs execution to leave "active", which the else branch below
                            // detects.
                            bIsCycleStarted = false;
                            Thread.Sleep(2000);
                            logger.Information("Previous execution state: {PrevExecution}, Current execution state: {CurrentExecution} at {LastEventProcessedTime}", strPrevExecution, strCurrentExecution, lastEventProcessedTime);}
                        else
                        {
                            logger.Debug("Part count not updated at {LastEventProcessedTime}", lastEventProcessedTime);
                        }
                    }
                    else
                    {
                        // Example: after a cycle end with previous "active", a reading of "ready"
                        // sets the flag, and a later "active" can then open a new cycle.
                        if (strCurrentExecution.ToLower() != "active" && strPrevExecution != strCurrentExecution)
                        {
                            bIsCycleStopped = true;
                            logger.Information("bIsCycleStopped reset to true. Previous execution state: {PrevExecution}, Current execution state: {CurrentExecution} at {LastEventProcessedTime}", strPrevExecution, strCurrentExecution, lastEventProcessedTime);
                        }
                    }

                    // Emitted only in automatic mode and only for a non-zero pallet that differs
                    // from the last one reported.
                    if (nPrevPalletNo != nCurrentPalletNo && nCurrentPalletNo!=0)
                    {
                        processedEvent.EventId = SolbeRaEvent.PALLET_CHANGE;
                        processedEvent.EventName = "Pallet Change";
                        processedEvent.OccuredAt = DateTime.Now;
                        processedEvent.SetExtraInfo("e1", nCurrentPalletNo.ToString());
                        SaveProcessedEvent(processedEvent);
                        logger.Information("Pallet change (EventId=80). PalletNo={PalletNo}", nCurrentPalletNo);
                        nPrevPalletNo = nCurrentPalletNo;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; any fields updated before the failure
                // keep their new values.
                logger.Error(ex, "Error in ProcessEvent for MachineId={MachineId}, RequestSent={RequestSent}, DataReceived={DataReceived}.", rawEvent.MachineId, rawEvent.RequestSent, rawEvent.DataReceived);
            }

        }

        /// <summary>
        /// Every emitted event passes through here on its way to base.Save.
        /// </summary>
        private void SaveProcessedEvent(ProcessedEvent processedEvent)
        {
            processedEvent.DeviceId = machine!.DeviceSerialNumber;
            // A new GUID is made on every call, so saving the same instance twice gives two
            // different ClientRefId values.
            processedEvent.ClientRefId = Guid.NewGuid().ToString();
            logger.Verbose("SaveProcessedEvent() entry. EventId={EventId} MachineId={MachineId} OccuredAt={OccuredAt}", processedEvent.EventId, processedEvent.MachineId, processedEvent.OccuredAt);
            // Events with an id of 0 or less are dropped without a log line above Verbose.
            if (processedEvent.EventId > 0)
            {
                // Events older than the last processed time are discarded; events whose OccuredAt
                // is DateTime.Now pass, because the switch cases set the time to an earlier Now.
                if (processedEvent.OccuredAt >= lastEventProcessedTime)
                {
                    try
                    {
                        base.Save(processedEvent);

                        // An event with id 200 is saved but does not move the idle timestamp.
                        if (processedEvent.EventId != 200)
                            lastEventProcessedTime = processedEvent.OccuredAt;

                        logger.Information("Event saved: EventId={EventId} MachineId={MachineId}", processedEvent.EventId, processedEvent.MachineId);
                    }
                    catch (Exception saveEx)
                    {
                        // A failed save is logged and not rethrown, and lastEventProcessedTime is
                        // left unchanged.
                        logger.Error(saveEx, "Failed to save processed event: EventId={EventId} MachineId={MachineId}", processedEvent.EventId, processedEvent.MachineId);
                    }
                }
                else
                {
                    logger.Debug("Event not saved — OccuredAt ({OccuredAt}) is earlier than lastEventProcessedTime ({LastEventProcessedTime}). EventId={EventId}", processedEvent.OccuredAt, lastEventProcessedTime, processedEvent.EventId);
                }
            }
        }
    }
}
