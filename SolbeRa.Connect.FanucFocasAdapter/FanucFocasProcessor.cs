/*
 * Turns raw JSON messages from a CNC machine connection into processed events and passes the
 * accepted ones to the base processor's Save. Start builds a per-machine Serilog file, runs the
 * base start, then reads the machine's JSON settings into two program-number ignore lists;
 * ProcessEvent relies on that logger and those lists, so Start has to complete first. ProcessEvent
 * parses each raw payload, maps its numeric Id to a processed event id plus "e1".."e5" extra-info
 * strings, and sends the result through SaveProcessedEvent. SaveProcessedEvent is the only caller
 * of base.Save here and remembers the last saved timestamp, so events are kept only while their
 * OccuredAt values keep rising.
 */
using SolbeRa.Connect.Common.Model;
using SolbeRa.Connect.Common.Repository;
using SolbeRa.Connect.Connector.Model;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.FanucFocasAdapter.Model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.Processor;
using MQTTnet;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;


namespace SolbeRa.Connect.FanucFocasAdapter
{
    /// <summary>
    /// Holds per-machine state across calls: the settings read at start, the ignore lists built
    /// from them, the file logger and the time of the last saved event.
    /// </summary>
    public class FanucFocasProcessor : BaseDeviceDataProcessor
    {
        Machine machine;
        /// <summary>
        /// Filled from machine.Settings in Start; only its two ignore-list strings are read in this
        /// class.
        /// </summary>
        FanucMachineSettings settings;        
       
        /// <summary>
        /// Program numbers whose cycle start becomes NOTHING instead of CYCLE_START. The setting is
        /// split on commas with no trimming, so "100, 200" holds " 200", which does not equal a
        /// program number "200"; an empty setting yields one empty entry.
        /// </summary>
        string[] programsToIgnoreAtCycleStart;
        /// <summary>
        /// Built the same way from the cycle-end setting and checked only when a cycle ends.
        /// </summary>
        string[] programsToIgnoreAtCycleEnd;
        
        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;
        public IInMemoryQueueManager _memoryQueueManager;
        /// <summary>
        /// Root logger that owns the processed-events file sink; it is null until Start builds it.
        /// </summary>
        Serilog.Core.Logger _machineLogger =null;              
        /// <summary>
        /// The logger every method here writes through. It carries the SourceContext that the root
        /// logger's filter admits, so messages written on _machineLogger without that context never
        /// reach the file.
        /// </summary>
        Serilog.ILogger logger = null;
        /// <summary>
        /// Time of the last event passed to base.Save. It starts at construction time, so any event
        /// whose OccuredAt is earlier than the processor's creation is never saved.
        /// </summary>
        DateTime lastEventProcessedTime = DateTime.Now;

        /// <summary>
        /// Passes the three services to the base constructor and also keeps its own references in
        /// the public fields.
        /// </summary>
        public FanucFocasProcessor(IApplicationSettingsService applicationSettingsService, IActivateRepository activateRepository, IInMemoryQueueManager _inMemoryQueueManager) : base(applicationSettingsService, activateRepository, _inMemoryQueueManager)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            _memoryQueueManager = _inMemoryQueueManager;
        }          
        
        /// <summary>
        /// Logs and rethrows any failure, so a caller sees a failed start rather than a processor
        /// left without settings or ignore lists.
        /// </summary>
        public override void Start(Machine machine)
        {
            try
            {
                // Relative path under the working directory, logs/<device type>/<machine name>;
                // CreateDirectory builds missing parent folders and does nothing when they already
                // exist.
                string machineLogPath = "logs/"+machine.DeviceType.Name+"/"+machine.Name;
                Directory.CreateDirectory(machineLogPath);
                string rawEventsLog=machineLogPath + "/" + machine.Name + "_rawevents.log";
                string processedEventsLog = string.Format("{0}/{1}_processedevents.log", machineLogPath, machine.Name);
                string timerLog= string.Format("{0}/{1}_timer.log", machineLogPath, machine.Name);

                #region Processed Event Log
                // The sub-logger admits only events whose SourceContext is
                // "processedevents_<machine name>", writes Debug and above, rolls the file at
                // 5,242,880 bytes (5 MB), keeps at most five files, and opens it shared so other
                // loggers or processes can write the same file.
                _machineLogger = new LoggerConfiguration()
               .MinimumLevel.Debug()
               .WriteTo.Logger(lc => lc
                   .Filter.ByIncludingOnly(Serilog.Filters.Matching.FromSource("processedevents_" + machine.Name))
                   .WriteTo.File(processedEventsLog,
                       outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
                       fileSizeLimitBytes: 5242880,
                       shared: true,
                       rollOnFileSizeLimit: true,
                       retainedFileCountLimit: 5)).CreateLogger();
               // Gives the logger exactly the source name the filter above expects; a different
               // name would silently drop every message.
               logger = _machineLogger.ForContext("SourceContext", "processedevents_" + machine.Name);
               logger.Information("processed log create for machine : " + machine.Name);
                #endregion              
                
                // The logger is built before the base start so that an exception thrown there is
                // written by the catch block below.
                base.Start(machine);
                
                string machineSettings = machine.Settings;
                // Fully qualified because Newtonsoft.Json also defines a JsonSerializer and both
                // namespaces are imported. With default System.Text.Json options, property names
                // must match in case, and a null settings string throws here.
                this.settings = System.Text.Json.JsonSerializer.Deserialize<FanucMachineSettings>(machineSettings);

                #region Initialize Values                
               
                // If either ignore setting is null, Split throws and Start ends through the catch
                // below.
                programsToIgnoreAtCycleStart = settings.IgnoreCycleStartForProgramNumbers.Split(',');
                programsToIgnoreAtCycleEnd = settings.IgnoreCycleEndForProgramNumbers.Split(',');
                
                #endregion
            }
            catch (Exception e)
            {
                // The null-conditional call covers failures before the logger is assigned, such as
                // an unusable log path; the bare throw keeps the original stack trace.
                logger?.Error("error occured while starting : " + e.Message);
                throw;
            }
        }
        
        public override void Stop()
        {
            try
            {
                // Waits three seconds after the base stop before returning. Unlike Start, errors
                // here are logged and not rethrown.
                base.Stop();
                Thread.Sleep(3000);
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }        
        
        /// <summary>
        /// Never throws: any failure while parsing or mapping lands in the catch at the bottom,
        /// which logs the message and drops that event.
        /// </summary>
        public override void ProcessEvent(RawEvent rawEvent)
        {
            try
            {
                // Parsed with Newtonsoft.Json; a payload of JSON null gives a null object, and
                // reading its Id then fails with an exception caught below.
                var fanucRawEvent= JsonConvert.DeserializeObject<FanucRawEvent>(rawEvent.DataReceived);
                FanucEvent eventData = new FanucEvent
                {
                   FREvent= fanucRawEvent
                };

                // EventId starts at 0, which SaveProcessedEvent treats as "do not save", so any
                // branch that leaves it unset drops the event. OccuredAt is the value the ordering
                // check in SaveProcessedEvent compares.
                var processedEvent = new ProcessedEvent();
                processedEvent.EventId = 0;
                processedEvent.OccuredAt= rawEvent.OccuredAt;
                processedEvent.MachineId = rawEvent.MachineId;
                processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;

                // Each case fills the slots e1 to e5 through SetExtraInfo; what a slot holds
                // depends on the case.
                switch (eventData.FREvent.Id)
                {
                    #region edge active/deactive
                    // Edge status carries no extra info; only the id and the copied times are
                    // saved.
                    case (int)FREventType.edge_status:
                        processedEvent.EventId = (int)ProcessingEventType.EDGE_STATUS;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString()+" "+DateTime.Now.ToString());
                        break;
                    #endregion

                    #region reset event
                    case (int)FREventType.Reset:
                        processedEvent.EventId = (int)ProcessingEventType.RESET;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        // The raw data value goes into e1 unchanged.
                        processedEvent.SetExtraInfo("e1", eventData.FREvent.data);
                        break;
                    #endregion

                    #region heartbeat
                    case (int)FREventType.HeartBeat:
                        processedEvent.EventId = (int)ProcessingEventType.HEARTBEAT;
                        // Heartbeats always carry "1" in e1, whatever the raw data holds.
                        processedEvent.SetExtraInfo("e1", "1");
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region machine lock/unlock
                    case (int)FREventType.MachieLock:
                        processedEvent.EventId = (int)ProcessingEventType.MACHINE_LOCK;
                        processedEvent.SetExtraInfo("e1", "Machine Lock");
                        // The axes value comes from the raw "e5" entry and is stored with an
                        // "axes:" prefix, for example "axes:3"; lock and unlock differ only in id
                        // and e1 text.
                        processedEvent.SetExtraInfo("e5","axes:" +eventData.FREvent.AdditionalData["e5"]);

                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        SaveProcessedEvent(processedEvent);
                        logger.Information("Machine Locked");
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    case (int)FREventType.MachineUnLock:
                        logger.Information("machine Unlocked");
                        processedEvent.EventId = (int)ProcessingEventType.MACHINE_UNLOCK;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        processedEvent.SetExtraInfo("e1", "Machine Unlock");
                        processedEvent.SetExtraInfo("e5", "axes:" + eventData.FREvent.AdditionalData["e5"]);
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region machine info
                    case (int)FREventType.GetMachineInfo:
                        processedEvent.EventId = (int)ProcessingEventType.MACHINE_INFO;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        // Each info field goes into its own slot with a "name:" prefix, so a
                        // version value of 12 gives e4 "version:12".
                        processedEvent.SetExtraInfo("e1", "cnc_type:" + eventData.FREvent.AdditionalData["cnc_type"]);
                        processedEvent.SetExtraInfo("e2", "mt_type:" + eventData.FREvent.AdditionalData["mt_type"]);
                        processedEvent.SetExtraInfo("e3", "series:" + eventData.FREvent.AdditionalData["series"]);
                        processedEvent.SetExtraInfo("e4", "version:" + eventData.FREvent.AdditionalData["version"]);
                        processedEvent.SetExtraInfo("e5", "axes:" + eventData.FREvent.AdditionalData["axes"]);
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region warning info 
                    case (int)FREventType.WarningInfo:
                        processedEvent.EventId = (int)ProcessingEventType.Warning_Info;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;

                        // The four warning fields are stored as prefixed strings in e1 through e4;
                        // e5 is left unset.
                        processedEvent.SetExtraInfo("e1", "datano:" +eventData.FREvent.AdditionalData["datano"]);
                        processedEvent.SetExtraInfo("e2", "type:" + eventData.FREvent.AdditionalData["type"]);
                        processedEvent.SetExtraInfo("e3", "char_num:" + eventData.FREvent.AdditionalData["char_num"]);
                        processedEvent.SetExtraInfo("e4", "data:" + eventData.FREvent.AdditionalData["data"]);
                       
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region stop error
                    case (int)FREventType.StopError:
                        processedEvent.EventId = (int)ProcessingEventType.STOP_ERROR;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        // The raw "info" text is stored without a prefix.
                        processedEvent.SetExtraInfo("e1", eventData.FREvent.AdditionalData["info"]);
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region oem alarm
                    case (int)FREventType.OEMAlarm:
                        // OEM alarms map to SYSTEM_ALARM; the raw "info" entry holds the alarm
                        // number and "info1" the message, so 1001 gives e1 "alm_no:1001".
                        processedEvent.EventId = (int)ProcessingEventType.SYSTEM_ALARM;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        processedEvent.SetExtraInfo("e1", "alm_no:" + eventData.FREvent.AdditionalData["info"]);
                        processedEvent.SetExtraInfo("e2", "alm_msg:" + eventData.FREvent.AdditionalData["info1"]);
                        SaveProcessedEvent(processedEvent); 
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        // Repeats the alarm number and message in the text log alongside the
                        // generic processed line.
                        logger.Information("EventID : 113 alm_no:" + eventData.FREvent.AdditionalData["info"] + " alm_msg:" + eventData.FREvent.AdditionalData["info1"] + " "+DateTime.Now.ToString());
                        break;
                    #endregion

                    #region op mode
                    case (int)FREventType.OperationMode:
                        processedEvent.EventId = (int)ProcessingEventType.OPERATION_MODE;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        // Convert.ToInt32 throws on non-numeric text, which drops the event. Codes
                        // 0 to 3 map to MDI, EDIT, JOG and AUTO; any other number, such as 5,
                        // gives "NONE" in e2 while e1 still keeps "5".
                        int opModeNumber = Convert.ToInt32(eventData.FREvent.data);
                        processedEvent.SetExtraInfo("e1", eventData.FREvent.data);
                        processedEvent.SetExtraInfo("e2",
                            (opModeNumber == 0 ? "MDI" : (
                            opModeNumber == 1 ? "EDIT" : (
                            opModeNumber == 2 ? "JOG" : (
                            opModeNumber == 3 ? "AUTO" : "NONE")))));
                        SaveProcessedEvent(processedEvent); 
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region emergency                        
                    case (int)FREventType.Emergency:
                        var emergencyStatus = eventData.FREvent.data;
                        // Only the exact strings "1" and "0" set an id; any other value leaves
                        // EventId at 0, so SaveProcessedEvent skips it.
                        if (emergencyStatus == "1")
                        {

                            processedEvent.EventId = (int)ProcessingEventType.EMERGENCY_MODE_ON;
                        }
                        else if (emergencyStatus == "0")
                        {

                            processedEvent.EventId = (int)ProcessingEventType.EMERGENCY_MODE_OFF;
                        }
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region cycle 
                    case (int)FREventType.Cycle:
                        var cycleStatus = eventData.FREvent.data;

                        if (cycleStatus == "1")
                        {
                            // Matching is exact, case-sensitive string equality against the split
                            // setting entries; e1 then holds the program number whether or not it
                            // was ignored.
                            if (programsToIgnoreAtCycleStart.Contains(eventData.FREvent.AdditionalData["ProgramNumber"]))
                            {
                                processedEvent.EventId = (int)ProcessingEventType.NOTHING;
                            }
                            else
                            {
                                processedEvent.EventId = (int)ProcessingEventType.CYCLE_START;
                            }
                            processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                            processedEvent.SetExtraInfo("e1", eventData.FREvent.AdditionalData["ProgramNumber"]);

                            logger.Information("cycle start : 71 " + DateTime.Now.ToString());

                        }
                        else if (cycleStatus == "0")
                        {
                            // Checks the separate end list, so a program ignored only at start
                            // still produces CYCLE_END; e1 here holds the part count instead of
                            // the program number.
                            if (programsToIgnoreAtCycleEnd.Contains(eventData.FREvent.AdditionalData["ProgramNumber"]))
                            {
                                processedEvent.EventId = (int)ProcessingEventType.NOTHING;
                            }
                            else
                            {
                                processedEvent.EventId = (int)ProcessingEventType.CYCLE_END;
                            }

                            processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                            processedEvent.SetExtraInfo("e1", eventData.FREvent.AdditionalData["PartCount"]);
                            logger.Information("cycle end : 70 " + DateTime.Now.ToString());
                        }
                        // A cycle value other than "1" or "0" arrives here with EventId 0 and is
                        // not saved.
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region spindle
                    case (int)FREventType.Spindle:
                        //spindle on eventid=68
                        //spindle off eventid=69
                        var spindleStatus = eventData.FREvent.data;
                        // Unlike the emergency case, every value other than "1", including empty
                        // text, counts as spindle off.
                        if (spindleStatus == "1")
                        {
                            processedEvent.EventId = (int)ProcessingEventType.SPINDLE_ON;
                            processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;

                            logger.Information("Spindle on : 68 " + DateTime.Now.ToString());

                        }
                        else
                        {
                            processedEvent.EventId = (int)ProcessingEventType.SPINDLE_OFF;
                            processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;

                            logger.Information("Spindle off : 69 " + DateTime.Now.ToString());

                        }
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region axis
                    case (int)FREventType.Axis:
                        var axisStatus = eventData.FREvent.data;
                       
                        // Same rule as the spindle: only "1" means on, anything else is off.
                        if (axisStatus == "1")
                        {
                            processedEvent.EventId = (int)ProcessingEventType.AXES_ON;
                            processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                            logger.Information("axis on : 66 " + DateTime.Now.ToString());

                        }
                        else
                        {
                            processedEvent.EventId = (int)ProcessingEventType.AXES_OFF;
                            processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                            logger.Information("axis off : 67 " + DateTime.Now.ToString());
                        }
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region programmed stop
                    case (int)FREventType.ProgrammeStop:
                        processedEvent.EventId = (int)ProcessingEventType.PROGRAMED_STOP_ON;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        // e1 and e3 are copied from the raw entries of the same names.
                        processedEvent.SetExtraInfo("e1", eventData.FREvent.AdditionalData["e1"]);
                        processedEvent.SetExtraInfo("e3", eventData.FREvent.AdditionalData["e3"]);
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region optional stop
                    case (int)FREventType.OptionalStop:
                        // Optional stops get the same processed id as programmed stops, so the id
                        // alone does not tell them apart; both e1 and e3 take the raw "e1" entry.
                        processedEvent.EventId = (int)ProcessingEventType.PROGRAMED_STOP_ON;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        processedEvent.SetExtraInfo("e1", eventData.FREvent.AdditionalData["e1"]);
                        processedEvent.SetExtraInfo("e3", eventData.FREvent.AdditionalData["e1"]);
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region spindle speed
                    case (int)FREventType.SpindleOutput:
                        processedEvent.EventId = (int)ProcessingEventType.SPINDLE_SPEED;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        // The actual speed is the override percentage times the programmed speed:
                        // CurrentFROPosition 80 and CurrentProgrammedSpindleSpeed 1500 give 80 /
                        // 100 × 1500 = 1200.
                        double actualSpindleSpeed = double.Parse(eventData.FREvent.AdditionalData["CurrentFROPosition"].ToString());

                        // The programmed speed must parse as an int, so text such as "1500.0"
                        // throws and the event is dropped.
                        int temp = int.Parse(eventData.FREvent.AdditionalData["CurrentProgrammedSpindleSpeed"].ToString());
                        actualSpindleSpeed = (actualSpindleSpeed / 100) * temp;

                        processedEvent.SetExtraInfo("e1", actualSpindleSpeed.ToString());
                        // e2 and e3 keep the raw inputs next to the computed speed in e1.
                        processedEvent.SetExtraInfo("e2", eventData.FREvent.AdditionalData["CurrentFROPosition"].ToString());
                        processedEvent.SetExtraInfo("e3", eventData.FREvent.AdditionalData["CurrentProgrammedSpindleSpeed"].ToString());
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region feed hold
                    case (int)FREventType.FeedHold:
                        processedEvent.EventId = (int)ProcessingEventType.FEED_HOLD;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        // e1 holds the raw feed-hold entry as text.
                        processedEvent.SetExtraInfo("e1", eventData.FREvent.AdditionalData["e1"].ToString());
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion

                    #region feed per minute
                    case (int)FREventType.FeedPerMinute:
                        processedEvent.EventId = (int)ProcessingEventType.FEED_PER_MINUTE;
                        processedEvent.EventOccuredAt = rawEvent.EventOccuredAt;
                        int pos = 0;
                        // The override value must parse as an int; negative numbers parse here.
                        int ro = int.Parse(eventData.FREvent.AdditionalData["CurrentFROPosition"]);
                        if (ro > 0)
                            pos = 255 - ro;
                        else if (ro == 0)
                            pos = 0;
                        else pos = 256 + ro;
                        int temp1 = int.Parse(eventData.FREvent.AdditionalData["CurrentProgrammedFeedrate"].ToString());
                        double actualfeedoverride = double.Parse(ro.ToString());
                        // Feed per minute is the raw override value taken as a percentage of the
                        // programmed feedrate: 120 and 500 give 120 / 100 × 500 = 600, and double
                        // division keeps fractions, so 50 and 333 give 166.5.
                        actualfeedoverride = (actualfeedoverride / 100) * temp1;

                    processedEvent.SetExtraInfo("e1", actualfeedoverride.ToString());
                        // e2 and e3 keep the raw inputs so the e1 value can be recomputed.
                        processedEvent.SetExtraInfo("e2", eventData.FREvent.AdditionalData["CurrentFROPosition"].ToString());
                        processedEvent.SetExtraInfo("e3", eventData.FREvent.AdditionalData["CurrentProgrammedFeedrate"].ToString());
                        SaveProcessedEvent(processedEvent);
                        logger.Information("event processed : " + processedEvent.EventId.ToString() + " " + DateTime.Now.ToString());
                        break;
                    #endregion               

                    // Unmapped ids are ignored without any log line.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error("error while proccesing the data : " + e.Message);
            }
        }                  

        /// <summary>
        /// Stamps a new GUID ClientRefId on every call, even for events it then rejects. It saves
        /// only when EventId is positive and OccuredAt is strictly later than the last saved one:
        /// after a save at 10:00:00.500, another at 10:00:00.500 or 10:00:00.400 is dropped, while
        /// 10:00:00.501 is saved. The timestamp moves only after base.Save returns, so a failed
        /// save does not block a later event with the same time.
        /// </summary>
        private void SaveProcessedEvent(ProcessedEvent processedEvent)
        {
            try
            {

                processedEvent.ClientRefId = Guid.NewGuid().ToString();
                if (processedEvent.EventId>0 && processedEvent.OccuredAt > lastEventProcessedTime)                
                {
                    base.Save(processedEvent);
                    lastEventProcessedTime = processedEvent.OccuredAt;                    
                }

            }
            catch (Exception ex)
            {                
                // Save errors are logged with the exception and swallowed, so ProcessEvent goes on
                // to write its own processed log line.
                logger.Error("error while saving the data : " + ex.Message, ex);
            }
        }
    }
}
