/*
 * Polls a PLC over Modbus TCP for one machine and turns each changed register, input or coil value
 * into an event saved through the base connector. Start builds per-machine rolling log files,
 * parses the machine's JSON settings, registers this connector with DeltaDVPSEMapperService under
 * the device serial number, and launches MonitorSignalFromController on a background task. That
 * loop connects, seeds a per-address value cache, then reads every configured block each scan,
 * emitting events on change, a connection-status event on connect or failure, and a heartbeat
 * after 60 quiet seconds. Stop sets the close flag, cancels the token and waits three seconds.
 */
using SolbeRa.Connect.Common.Model;
using SolbeRa.Connect.Connector;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.DeltaDVPSEModbus.model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using Modbus.Device;
using Newtonsoft.Json;
using Serilog;
using Serilog.Filters;
using System.Net.Sockets;
using SolbeRa.Connect.Contracts.Constants;

namespace SolbeRa.Connect.DeltaDVPSEModbus
{
    public class DeltaDVPSEConnector : BaseDeviceConnector
    {
        Thread ConnectorThread;
        Thread communicationthread;
        /// <summary>
        /// Checked together with the cancellation token by both polling loops; Stop sets it to true
        /// and Start resets it to false so that a restarted connector polls again.
        /// </summary>
        bool m_bCloseConnection = false;
        public IApplicationSettingsService _applicationSettingsService = null;
        public IActivateRepository _activateRepository = null;
        public IInMemoryQueueManager _memoryQueueManager = null;

        Machine machine = new Machine();
        /// <summary>
        /// Replaced wholesale by LoadDeviceSettings; if deserialization throws, the previous object
        /// stays in place and the poll loop keeps using it.
        /// </summary>
        DeltaDVPSESettings settings = new DeltaDVPSESettings();
        /// <summary>
        /// Owns both file sinks; logger and time_logger are views on it that differ only in their
        /// SourceContext property, which is what routes each message to its file.
        /// </summary>
        Serilog.Core.Logger _machineLogger;
        Serilog.ILogger logger;
        Serilog.ILogger _processedEventLogger;
        Serilog.ILogger time_logger;
        Task _diTask, _communicationTask;
        /// <summary>
        /// _diCts is the source whose token MonitorSignalFromController watches; Stop cancels it,
        /// which also interrupts any pending Task.Delay in that loop.
        /// </summary>
        CancellationTokenSource _Cts, _diCts;

        /// <summary>
        /// The injected services go to the base class and are also kept in public fields on this
        /// instance.
        /// </summary>
        public DeltaDVPSEConnector(IInMemoryQueueManager _inMemoryQueueManager, IActivateRepository activateRepository,
            IApplicationSettingsService applicationSettingsService)
        :base(_inMemoryQueueManager, activateRepository, applicationSettingsService )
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

                // Logs go under logs/<device type name>/<machine name>/; Directory.CreateDirectory
                // does nothing if the folder already exists.
                string folderPath = $"logs/" + machine.DeviceType.Name + "/" + machine.Name;
                Directory.CreateDirectory(folderPath);
                string rawEventLog = folderPath + "/" + machine.Name + "_rawevents.log";
                string timerLog = folderPath + "/" + machine.Name + "_timer.log";
                // Each sub-logger admits only events whose SourceContext equals its exact name, so
                // raw-event and timer messages split into two files, each capped at 5242880 bytes
                // (5 MB), rolling to a new file at the cap and keeping five; shared lets several
                // processes write the same file.
                _machineLogger = new LoggerConfiguration().MinimumLevel.Debug()
                .WriteTo.Logger(lc => lc.Filter.ByIncludingOnly(Matching.FromSource("rawevents_" + machine.Name))
                .WriteTo.File(rawEventLog, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}", fileSizeLimitBytes: 5242880, rollOnFileSizeLimit: true, retainedFileCountLimit: 5, shared: true)).
                WriteTo.Logger(lc => lc.Filter.ByIncludingOnly(Matching.FromSource("timer_" + machine.Name))
                .WriteTo.File(timerLog, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}", fileSizeLimitBytes: 5242880, rollOnFileSizeLimit: true, retainedFileCountLimit: 5,shared: true)).CreateLogger();
                logger = _machineLogger.ForContext("SourceContext", "rawevents_" + machine.Name);
                time_logger = _machineLogger.ForContext("SourceContext", "timer_" + machine.Name);
                logger.Information("log created for machine : " + machine.Name);
                time_logger.Information("log created for machine : " + machine.Name);
                // Settings must be loaded before the poll task starts, because that task reads
                // IpAddress, PortNumber, ReadParameters and ScanningInterval from the settings
                // field on every pass.
                LoadDeviceSettings(machine);
                // Register keeps the first connector for a serial number and only logs a warning
                // for later ones, so a second Start for the same device leaves the earlier
                // instance in the map.
                DeltaDVPSEMapperService.Register(machine.DeviceSerialNumber, this);


                if (settings.ReadParameters != null && settings.ReadParameters.Count > 0 && settings.ReadParameters[0].Datatype == "Boolean")
                {
                    Console.WriteLine("bool");
                }

                // A fresh source for each Start, so a cancellation issued by an earlier Stop does
                // not carry over into the new run.
                _diCts = new CancellationTokenSource();

                m_bCloseConnection = false;

                logger.Information("Starting MonitorSignalFromController and StartMachineCommunication tasks for machine: {MachineName}", machine.Name);
                // Fire-and-forget: Start returns at once, and the task catches and logs its own
                // exceptions rather than surfacing them to the caller.
                _diTask = Task.Run(() => MonitorSignalFromController(machine, _diCts.Token));
                logger.Information("Both tasks started successfully for machine: {MachineName}", machine.Name);
            }
            catch (Exception ex)
            {
                logger.Error("error occured while starting the machine : " + ex.Message);
            }
        }

        /// <summary>
        /// Deserializes the machine's JSON Settings string into the settings field with
        /// Newtonsoft.Json; on failure it logs the message and leaves the previous settings object
        /// unchanged.
        /// </summary>
        public void LoadDeviceSettings(Machine machine)
        {
            try
            {
                logger.Information("Loading device settings for machine: {MachineName}", machine.Name);
                var sSettings = machine.Settings;
                settings = JsonConvert.DeserializeObject<DeltaDVPSESettings>(sSettings);
                logger.Information("Device settings loaded successfully. IP: {IpAddress}, Port: {Port}, ScanInterval: {ScanInterval}ms, Parameters: {ParamCount}", 
                    settings.IpAddress, settings.PortNumber, settings.ScanningInterval, settings.ReadParameters?.Count ?? 0);
            }
            catch (Exception ex)
            {
                logger.Error("error while loading settings : " + ex.Message);
            }
        }

        public override void Stop()
        {
            try
            {
                logger.Information("Stop requested for machine. Cancelling tasks...");
                // The flag and the cancelled token together make both loop conditions false, so
                // the poll loop stops at its next check or pending delay.
                m_bCloseConnection = true;
                base.Stop();
                _diCts?.Cancel();
                logger.Information("Cancellation tokens signalled. Waiting 3 seconds for tasks to complete...");
				// Blocks the calling thread for a fixed three seconds instead of awaiting _diTask,
				// giving the loop time to see the flag or token and close its TCP client.
				System.Threading.Thread.Sleep(3000);
                logger.Information("Machine stopped.");
            }
            catch (Exception ex)
            {
					logger.Error("error while stoping the machine : " + ex.Message);
            }
        }

		public async Task MonitorSignalFromController(object obj, CancellationToken cancellationToken)
        {
            try { 
                // A non-Machine argument throws InvalidCastException here, which the outer catch
                // logs as a fatal error, ending the task.
                Machine machine = (Machine)obj;
                logger.Information("MonitorSignalFromController task started for machine: {MachineName}", machine.Name);
                // Both change events and heartbeats reset this time, so a heartbeat is sent only
                // after heartbeatIntervalSeconds pass with no saved change.
                DateTime lastEventTime = DateTime.Now;
                int heartbeatIntervalSeconds = 60;
                ModbusIpMaster? master = null;
                TcpClient? tcpclient = null;
                // Holds the last seen value per address, keyed as
                // "<ReadingMethod>:<StartAddress>:<index>"; an empty string means that no value
                // has been read yet.
                Dictionary<string,string> modbusEvent = new Dictionary<string,string>();

                while (!m_bCloseConnection && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        ushort startingaddress = 0, endaddress = 0, NoofRegisters = 0;
                        
                        // Clear old events from previous read to fresh start
                        modbusEvent.Clear();
                        // Because the cache is emptied on each outer pass and reseeded with empty
                        // strings, the first read after every reconnect reports every address as
                        // changed.
                        logger.Information("modbusEvent cache cleared. Ready for fresh read.");

                        try
                        {
                            // An outer pass repeats only after the inner loop breaks on a lost
                            // connection or an exception closes and nulls the client, so in
                            // practice each pass opens a new connection and creates a new master.
                            if (tcpclient == null || !tcpclient.Connected)
                            {
                                logger.Information("Attempting TCP connection to PLC at {IpAddress}:{Port}...", settings.IpAddress, settings.PortNumber);
                                tcpclient = new TcpClient();
                                tcpclient.Connect(settings.IpAddress, settings.PortNumber);
                                master = ModbusIpMaster.CreateIp(tcpclient);
                                DeltaDVPSECommonEvent de = new DeltaDVPSECommonEvent();

                                // Connection status is reported as a CONNECTION_STATUS event with
                                // data "1" on success and "0" on failure; no serial number or line
                                // number is set on it.
                                de.deltarawevent.Id = LWRawEvents.CONNECTION_STATUS;
                                de.deltarawevent.data = "1";
                                save("", de, machine.Id);
                                logger.Information("Connected successfully to PLC");
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error("Failed to connect PLC : " + ex.Message);

                            DeltaDVPSECommonEvent de = new DeltaDVPSECommonEvent();


                            de.deltarawevent.Id = LWRawEvents.CONNECTION_STATUS;
                            de.deltarawevent.data = "0";
                            save("", de, machine.Id);
                            // Waits 10 seconds before the next attempt; continue skips the polling
                            // loop, but the finally block below still runs and disposes the
                            // master.
                            await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken);

                            continue;
                        }

                        // Seeds an empty entry for every address so the indexer lookups in the
                        // polling loop find a key; for example, a block with StartAddress 100 and
                        // NumberofRegister 3 gets keys for indexes 0, 1 and 2. A null
                        // ReadParameters throws here and goes to the communication catch below.
                        foreach (var item in settings.ReadParameters)
                        {
                            // Convert.ToUInt16 throws OverflowException for counts below 0 or
                            // above 65535, which ends the pass through the communication catch.
                            NoofRegisters = Convert.ToUInt16(item.NumberofRegister);
                            logger.Information("Initializing cache for register block starting at address {StartAddress}", item.StartAddress);
                            for (int i = 0; i < NoofRegisters; i++)
                            {
                                if (!modbusEvent.ContainsKey(item.ReadingMethod + ":" + item.StartAddress + ":" + i))
                                    modbusEvent.Add(item.ReadingMethod + ":" + item.StartAddress + ":" + i, "");
                            }
                        }
                        logger.Information("Event dictionary initialized with {Count} keys", modbusEvent.Count);

                        while (!cancellationToken.IsCancellationRequested && !m_bCloseConnection)
                        {
                            // TcpClient.Connected reflects the outcome of the last socket
                            // operation, so a dropped link is often noticed only when a read
                            // throws and the catch below closes the client.
                            if (tcpclient == null || !tcpclient.Connected)
                            {
                                logger.Warning("PLC connection lost. Reconnecting...");
                                break;
                            }

                            if (settings.ReadParameters != null && settings.ReadParameters.Count > 0)
                            {
                                {
                                    
                                    foreach (var item in settings.ReadParameters)
                                    {
                                        ushort[] output = new ushort[0];
                                        bool[] booloutput = new bool[0];
                                        startingaddress = Convert.ToUInt16(item.StartAddress);
                                        NoofRegisters = Convert.ToUInt16(item.NumberofRegister);

                                        // Blocks of this method are read as ushort register
                                        // values; every other method yields booleans, read as
                                        // discrete inputs for Inputs and as coils otherwise.
                                        if (item.ReadingMethod == ReadingMethod.InputRegisters)
                                        {
                                            output = master.ReadHoldingRegisters(startingaddress, NoofRegisters);

                                            for (int i = 0; i < NoofRegisters; i++)
                                            {
                                                // Values are compared as strings against the cache,
                                                // so an event is saved only for a changed value or
                                                // for the first read after a reconnect, when it is
                                                // compared against the seeded empty string.
                                                if (modbusEvent[item.ReadingMethod + ":" + item.StartAddress + ":" + i] != output[i].ToString())
                                                {
                                                    logger.Information("Holding register changed. Index: {Index}, OldValue: {OldValue}, NewValue: {NewValue}",
                                                        i, modbusEvent[item.ReadingMethod + ":" + item.StartAddress + ":" + i], output[i]);
                                                    modbusEvent[item.ReadingMethod + ":" + item.StartAddress + ":" + i] = output[i].ToString();

                                                    DeltaDVPSECommonEvent de = new DeltaDVPSECommonEvent();
                                                    de.deltarawevent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                    // LineNumber is the 1-based index within the block,
                                                    // so different blocks reuse the same numbers.
                                                    // Linestatus clamps to 0 or 1, so a value of 0 stays
                                                    // 0 and 7 becomes 1, while "ExtraInfo 5" keeps the
                                                    // raw value 7.
                                                    de.deltarawevent.LineNumber = i + 1;
                                                    de.deltarawevent.Linestatus = Convert.ToInt32(output[i]) <= 1 ? Convert.ToInt32(output[i]) : 1;
                                                    de.deltarawevent.AdditionalData.Add("ExtraInfo 1", "1");
                                                    de.deltarawevent.AdditionalData.Add("ExtraInfo 5", Convert.ToInt32(output[i]).ToString());
                                                    // The data string is "line,value"; for example,
                                                    // index 2 holding 7 gives "3,7".
                                                    de.deltarawevent.data = (i+1).ToString() + "," + output[i].ToString();
                                                    save("", de, machine.Id);


                                                    lastEventTime = DateTime.Now;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (item.ReadingMethod == ReadingMethod.Inputs)
                                            {
                                                logger.Information("Reading inputs from address {StartAddress}", startingaddress);
                                                booloutput = master.ReadInputs(startingaddress, NoofRegisters);
                                            }
                                            else
                                            {
                                                logger.Information("Reading coils from address {StartAddress}", startingaddress);
                                                booloutput = master.ReadCoils(startingaddress, NoofRegisters);
                                            }

                                            for (int i = 0; i < NoofRegisters; i++)
                                            {
                                                // bool.ToString yields "True" or "False", which the
                                                // cache stores and the data string carries, as in
                                                // "1,True". Convert.ToInt32 turns the bool into 1 or
                                                // 0 for Linestatus and "ExtraInfo 5".
                                                if (modbusEvent[item.ReadingMethod + ":" + item.StartAddress + ":" + i] != booloutput[i].ToString())
                                                {
                                                    logger.Information("Input/coil changed. Index: {Index}, OldValue: {OldValue}, NewValue: {NewValue}",
                                                        i, modbusEvent[item.ReadingMethod + ":" + item.StartAddress + ":" + i], booloutput[i]);
                                                    modbusEvent[item.ReadingMethod + ":" + item.StartAddress + ":" + i] = booloutput[i].ToString();
                                                    DeltaDVPSECommonEvent de = new DeltaDVPSECommonEvent();
                                                    de.deltarawevent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                    de.deltarawevent.LineNumber = i + 1;
                                                    de.deltarawevent.Linestatus = Convert.ToInt32(booloutput[i]) <= 1 ? Convert.ToInt32(booloutput[i]) : 1;
                                                    de.deltarawevent.AdditionalData.Add("ExtraInfo 1", "1");
                                                    de.deltarawevent.AdditionalData.Add("ExtraInfo 5", Convert.ToInt32(booloutput[i]).ToString());
                                                    de.deltarawevent.data = (i+1).ToString() + "," + booloutput[i].ToString();
                                                    save("", de, machine.Id);
                                                    lastEventTime = DateTime.Now;
                                                }
                                            }

									
									
								        }
                                    }
                                    
                                }
                            }
                            // Check for no events timeout - send heartbeat
                            TimeSpan timeSinceLastEvent = DateTime.Now - lastEventTime;
                            // With the 60-second interval and a one-second scan, roughly sixty
                            // quiet scans pass before a HEARTBEAT event is saved with RequestSent
                            // "Heart Beat"; the timer then restarts.
                            if (timeSinceLastEvent.TotalSeconds > heartbeatIntervalSeconds)
                            {
                                logger.Information("No PLC events received for {Seconds} seconds. Generating heartbeat...", timeSinceLastEvent.TotalSeconds);
                                DeltaDVPSECommonEvent de = new DeltaDVPSECommonEvent();
                                de.deltarawevent.Id = LWRawEvents.HEARTBEAT;
                                save("Heart Beat", de, machine.Id);
                                logger.Information("Heartbeat generated at {Time}", DateTime.Now);
                                logger.Information("No Event received..... "+DateTime.Now.ToString());
                                lastEventTime = DateTime.Now;
                            }

                            // Paces polling; the cancellable delay ends early by throwing once the
                            // token is cancelled, and that exception takes the catch path below.
                            await Task.Delay(settings.ScanningInterval, cancellationToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Communication exception occurred : " + ex.Message);

                        // Closing and nulling the client makes the next outer pass reconnect,
                        // clear the cache and report connection status again, after a 3-second
                        // pause.
                        if (tcpclient != null)
                        {
                            logger.Information("Closing TCP client after exception");
                            tcpclient.Close();
                            tcpclient.Dispose();
                            tcpclient = null;
                        }

                        await Task.Delay(TimeSpan.FromSeconds(3), cancellationToken);
                    }
                    finally
                    {
                        // Runs after every outer pass, including the continue after a failed
                        // connect, so a master is never reused across connections.
                        master?.Dispose();
                        master = null;
                    }
                }
                logger.Information("MonitorSignalFromController stopped for machine: {MachineName}", machine.Name);
                // This is the normal exit path; it closes the client that the inner loop left open
                // when the flag or token stopped it.
                tcpclient?.Close();
                tcpclient?.Dispose();
                machine = null;
                master = null;
                tcpclient = null;
                modbusEvent = null;
            }
            catch (Exception ex)
            {
                // Also reached during an ordinary Stop when the cancellation interrupts a
                // Task.Delay: the retry delay in the communication catch throws again, and that
                // exception leaves the while loop.
                logger.Error("Fatal error in MonitorSignalFromController : " + ex.Message);
            }
        }

		/// <summary>
		/// Calls base.StartMachineCommunication repeatedly until the close flag or the token stops
		/// it; after an exception it logs the message and calls again with no pause.
		/// </summary>
		public async Task StartMachineCommunication(object obj, CancellationToken cancellationToken)
        {
            try
            {
                Machine machine = (Machine)obj;
                logger.Information("StartMachineCommunication task started for machine: {MachineName}", machine.Name);

                while (!m_bCloseConnection && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        logger.Information("Calling base.StartMachineCommunication for machine: {MachineName}", machine.Name);
                        base.StartMachineCommunication(machine);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error Occured:" + ex.Message);
                    }
                }
                logger.Information("StartMachineCommunication loop exited for machine: {MachineName}", machine.Name);
            }
            catch (Exception ex)
            {
                logger.Error("Error Occured while Start Machine Communication : " + ex.Message);
            }
        }

        /// <summary>
        /// Completes a DeltaDVPSECommonEvent and hands it to base.Save. DataReceived is the raw
        /// part serialized with System.Text.Json, so deltarawevent must be fully filled before the
        /// call. The timestamps are the local time of saving, not the time the PLC value changed.
        /// EventOccuredAt renders that time as day/month/year with a 24-hour clock. Exceptions are
        /// logged and swallowed, so polling continues after a failed save.
        /// </summary>
        public void save(string requestSent, DeltaDVPSECommonEvent de, int machineId)
        {
            try
            {
                de.DataReceived = System.Text.Json.JsonSerializer.Serialize(de.deltarawevent);
                
                de.RequestSent = requestSent;
                de.OccuredAt = DateTime.Now;
                de.EventOccuredAt = de.OccuredAt.ToString("dd/MM/yyyy HH:mm:ss");
                de.MachineId = machineId;
                logger.Information("Saving event for machine ID: {MachineId}, event ID: {EventId}, data: {Data}",
                    machineId, de.deltarawevent.Id, de.deltarawevent.data);
                base.Save(de);
            }
            catch (Exception ex)
            {
                logger.Error("error while saving : " + ex.Message);
            }
        }
    }
}
