/*
 * Works in three stages. Start hands timer creation to a thread-pool task, the timer then calls
 * DeleteOldRecords once per interval, and Stop runs one last prune before disabling the timer.
 * Each prune reloads the machine list from the main database and removes old rows from the raw and
 * processed stores in each machine's own folder. Every stage catches and logs its own errors, so
 * none of them throws to its caller.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

namespace SolbeRa.Connect.Service.Services
{
    /// <summary>
    /// Prunes the per-machine databases on a timer (every RetainEventsIntervalInHours).
    /// Calls Delete() on the raw and processed event repositories for each machine,
    /// using the machine's configured DaysToRetainRawEvents.
    /// </summary>
    public class EventRetainService : IEventRetainService
    {
        public IApplicationSettingsService _applicationSettingsService;
        public IRawEventRepository _rawEventRepository;
        public IProcessedEventRepository _processedEventRepository;
        public IMachineRepository _machineRepository;
        private readonly ILogger _log = Log.ForContext<EventRetainService>();
        List<Machine> machines = null;

        private Task _diInterpretationTask;
        private System.Threading.CancellationTokenSource _diCts;
        /// <summary>
        /// The timer stays null until InternalStart succeeds; Stop checks it to tell whether the
        /// service ever started running.
        /// </summary>
        private System.Timers.Timer timer = null;

        public EventRetainService(IApplicationSettingsService applicationSettingsService, IRawEventRepository rawEventRepository,
            IProcessedEventRepository processedEventRepository, IMachineRepository machineRepository)
        {
            _applicationSettingsService = applicationSettingsService;
            _rawEventRepository = rawEventRepository;
            _processedEventRepository = processedEventRepository;
            _machineRepository = machineRepository;
        }

        /// <summary>
        /// Start returns before the timer exists, because InternalStart runs on a thread-pool task.
        /// A Stop that arrives before that task finishes finds the timer null and does nothing.
        /// </summary>
        public void Start()
        {
            try
            {
                _log.Debug("Starting the event retain service for machine");
                _diCts = new System.Threading.CancellationTokenSource();
                _diInterpretationTask = Task.Run(() => InternalStart());
                _log.Debug("Event retain service started successfully");
            }
            catch (Exception ex)
            {
                _log.Error("Failed to start event retain service: {Error}", ex.Message);
            }
        }

        public void Stop()
        {
            try
            {
                // Only when a timer exists does Stop run a final prune; it then disables the timer
                // so no further Elapsed events are raised.
                if (timer != null)
                {
                    DeleteOldRecords();
                    timer.Enabled = false;
                    timer.Stop();
                    _log.Debug("Event retain service stopped successfully");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failed to stop event retain service: {Error}", ex.Message);
            }
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                DeleteOldRecords();
            }
            catch (Exception ex)
            {
                _log.Error("Error in timer elapsed handler: {Error}", ex.Message);
            }
        }

        /// <summary>
        /// The interval is read as a string and parsed, so a missing or non-numeric value throws
        /// here, gets logged, and leaves no timer. Example: 24 hours gives 24 × 3,600,000 =
        /// 86,400,000 ms.
        /// </summary>
        public async Task InternalStart()
        {
            try
            {
                _log.Information("Starting internal Retainer service");
                _log.Information(_applicationSettingsService.Get<string>("RetainEventsIntervalInHours"));

                int retainIntervalnHours = int.Parse(_applicationSettingsService.Get<string>("RetainEventsIntervalInHours"));

                timer = new System.Timers.Timer();
                timer.Interval = retainIntervalnHours * 3600000;
                // Enabling before subscribing loses nothing, since Elapsed first fires after a
                // full interval. The timer repeats, so the first prune comes one interval after
                // start, not at start-up.
                timer.Enabled = true;
                timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);

                timer.Start();

                _log.Debug("Timer started with interval {IntervalHours} hours", retainIntervalnHours);
            }
            catch (Exception ex)
            {
                _log.Error("Failed to start internal retainer service: {Error}", ex.Message);
            }
        }

        private void DeleteOldRecords()
        {
            try
            {
                var DbPath = _applicationSettingsService.GetDatabasePath();
                // The machine list comes from the main database path and is fetched again on every
                // prune, so machines added since the last run are included.
                machines = _machineRepository.GetAll(DbPath, null);

                foreach (var machine in machines)
                {
                    // Each machine's database lies under the main path; for example, C:\svc\data
                    // with Id 7 gives C:\svc\data\machine\7.
                    var subDbPath = _applicationSettingsService.GetDatabasePath() + string.Format("\\machine\\{0}", machine.Id);
                    try
                    {
                        _log.Debug("Deleting raw events from database for machineId = {MachineId}", machine.Id);
                        // If raw deletion fails, processed deletion is skipped for that machine;
                        // the error is logged and the loop moves on to the next machine.
                        _rawEventRepository.Delete(subDbPath, machine.DaysToRetainRawEvents);
                        _log.Debug("Raw events deleted successfully for machineId = {MachineId}", machine.Id);

                        _log.Debug("Deleting processed events from database for machineId = {MachineId}", machine.Id);
                        _processedEventRepository.Delete(subDbPath, machine.DaysToRetainRawEvents);
                        _log.Debug("Processed events deleted successfully for machineId = {MachineId}", machine.Id);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Error occured while deleting events from database for machineId {MachineId}: {Error}", machine.Id, ex);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Failed to delete old records: {Error}", ex.Message);
            }
        }
    }
}
