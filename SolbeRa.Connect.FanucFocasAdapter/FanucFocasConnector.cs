/*
 * Connects one machine to a FANUC CNC through the FOCAS library, polls it, and saves changes as
 * raw events through the base connector. It can also lock the operator panel by writing a PMC bit
 * once the machine has stayed idle past a threshold. Start creates per-machine log files, loads
 * settings and launches the polling monitor, an MQTT subscriber and a lock-panel task. The monitor
 * starts a one-shot timer at cycle end, at stops and when the spindle turns off, and when the
 * timer elapses OnTimedElapsed runs the lock loop. Cycle start and spindle on stop a pending
 * timer. Downtime or skip-cycle MQTT messages and UnlockMachine clear the shared lock flags and
 * cancel the loop, and the unlock value is then written.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Security.Authentication;
using Microsoft.Extensions.Configuration;
using Timer = System.Timers.Timer;
using SolbeRa.Connect.Connector;
using Serilog.Core;
using Serilog.Events;
using Serilog.Filters;
using SolbeRa.Connect.FanucFocasAdapter.Model;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using SolbeRa.Connect.Common.Model;
using SolbeRa.Connect.Common;
using Microsoft.Extensions.Configuration.Json;
using MQTTnet.Protocol;
using MQTTnet;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Net.Security;
using Serilog;
using SolbeRa.Connect.Data.Contracts.Model;
using System.IO;
using SolbeRa.Connect.Contracts.Constants;

namespace SolbeRa.Connect.FanucFocasAdapter
{
    /// <summary>
    /// All per-machine state lives in instance fields that are shared by the monitor task, the
    /// timer callback, the MQTT handlers and the lock task, so they talk to each other only through
    /// these fields and the cancellation sources. One instance serves one machine, since Start
    /// overwrites the loggers, settings and Machine for the machine it is given.
    /// </summary>
    public class FanucFocasConnector : BaseDeviceConnector
    {
        /// <summary>
        /// Scratch strings for macro values. strData holds a macro value as text with a decimal
        /// point inserted, and strData1 keeps the digits before that point, which cycle-end option
        /// 6 sends as PartCount.
        /// </summary>
        String strData = string.Empty;
        String strData1 = string.Empty;
        private int preMcrVal;
        private int CurMcrVal;
        private bool m_bCloseConnection;
        bool bCurrentProgrammedStopStatus;
        bool bPrevProgrammedStopStatus;
        bool bCurrentOptionalStopStatus;
        bool bPrevOptionalStopStatus;
        bool bCurrentFeedHoldStatus;
        bool bPrevFeedHoldStatus;
        bool bFeedHold;
        bool bCycleStarted;
        bool bPrevErrorSignalStatus;
        bool bCurrentErrorSignalStatus;
        private int programNumber;
        /// <summary>
        /// Both start at -1, so the first positive pallet number read after start differs from the
        /// previous one and is reported once.
        /// </summary>
        int nPrevPalletNumber = -1;
        int nCurrentPalletNumber = -1;
        int nPrevFROSwitchPos;
        int nCurrentFROSwitchPos;
        int nPrevProgrammedFeedrate;
        int nCurrentProgrammedFeedrate;
        /// <summary>
        /// Operator message number last reported; it is compared with curOPDataNum on each poll so
        /// a message is saved once per change rather than on every read.
        /// </summary>
        Int16 prvOPDataNum;
        Int16 curOPDataNum;
        int nPrevSSOSwitchPos;
        int nCurrentSSOSwitchPos;
        double dValue;
        int nPrevProgrammedSpindleSpeed;
        int nCurrentProgrammedSpindleSpeed;
        Double tempf;
        private int prevPartCount;
        private int currPartCount;
        /// <summary>
        /// Set while OnTimedElapsed awaits the lock task, so that a second timer firing during a
        /// lock does not start a parallel lock loop on its own FOCAS handle.
        /// </summary>
        private bool _lockTaskRunning = false;
        private int tempVal;
        private int decimalPos;
        /// <summary>
        /// machineId and deviceId are copied from the machine only when the spindle turns off. The
        /// lock and unlock events built in the lock task and in UnlockMachine take their ids from
        /// these two fields, not from the machine object.
        /// </summary>
        private int machineId;
        private Task? _diInterpretationTask;
        private Task? _lockPanelTask;
        private Task? _mqttSubscriberTask;
        private CancellationTokenSource? _mqttCts;
        private CancellationTokenSource? _lockPanelCts;
        private CancellationTokenSource? _diCts;
        private DateTime LastThreadUpdate = DateTime.Now; ///time, heart beat and connection status update
        private DateTime LockLastThreadUpdate = DateTime.Now;
        private DateTime LastDowntimeStartedAt = DateTime.Now; //downtime started at time
        private DateTime DowntimeReasonEnteredAt = DateTime.Now; //downtime reason entered at time
        /// <summary>
        /// Deserialized from Machine.Settings in LoadDeviceSettings. The monitor, StartTimer, the
        /// lock task and UnlockMachine all read it, so it has to be loaded before any of them runs.
        /// </summary>
        private FanucMachineSettings settings;
        private string deviceId = string.Empty;
        private Serilog.Core.Logger _machineLogger;
        /// <summary>
        /// Holds previous and current values for mode, cycle start, cycle end, part count and
        /// spindle state, so that each poll reports only transitions and not steady states.
        /// </summary>
        private FanucMachineStatus status = new();
        private Serilog.ILogger logger;
        private Serilog.ILogger _processedEventLogger;
        private Serilog.ILogger time_logger;
        /// <summary>
        /// One-shot idle timer created in InitTimer and armed by StartTimer; its Elapsed handler,
        /// OnTimedElapsed, starts the panel lock.
        /// </summary>
        private System.Timers.Timer timer;
        private IMqttClient _client;
        public IConfiguration configuration;

        private Thread MqttSubscriberThread;
        private Thread LockControlpanelThread;
        public static bool Connection;
        private string MqttMessage;
        /// <summary>
        /// Set to true by OnTimedElapsed to keep the lock loop running. Any handler that clears it
        /// makes the loop exit at its next pass, within about 500 ms. What happens after that
        /// depends on timerStart and on the token.
        /// </summary>
        private bool LockMachineControlPanel;
        /// <summary>
        /// True once the lock bit has been written and event 402 saved. While it is true, the
        /// monitor skips nearly all controller reads except the pallet macro, and it sends
        /// heartbeats every 15 seconds instead of every 60.
        /// </summary>
        private bool MachineLock;
        private System.Timers.ElapsedEventArgs e;
        /// <summary>
        /// True from StartTimer until the timer is stopped or the panel is unlocked. It stays true
        /// during a lock, and the lock loop aborts as soon as it sees it false.
        /// </summary>
        private bool timerStart;
        /// <summary>
        /// Mirrors IsIgnoreStarted from the last skip-cycle MQTT message; while it is true, the
        /// cycle-end, stop and spindle-off paths start no new idle timer, except cycle-end option
        /// 4.
        /// </summary>
        private bool skipCycle;
        /// <summary>
        /// Tracks the last lock or unlock event passed to Save: it is set by event 402 and cleared
        /// by event 403.
        /// </summary>
        private bool SavedRawEvent;

        public IApplicationSettingsService _applicationSettingsService;
        public IActivateRepository _activateRepository;
        public IInMemoryQueueManager _memoryQueueManager;
        public Machine Machine;


        private IMqttClient mqttClient;
        /// <summary>
        /// Keeps the three services in public fields in addition to handing them to the base
        /// connector; this class itself does not call them directly in the code shown.
        /// </summary>
        public FanucFocasConnector(IInMemoryQueueManager _inMemoryQueueManager, IActivateRepository activateRepository, IApplicationSettingsService applicationSettingsService) : base(_inMemoryQueueManager, activateRepository, applicationSettingsService)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
            _memoryQueueManager = _inMemoryQueueManager;

        }
        /// <summary>
        /// The order of steps matters. The loggers must exist before InitTimer and
        /// LoadDeviceSettings log, and settings must be loaded before the three tasks start,
        /// because each of them reads it. Each task gets its own CancellationTokenSource, so Stop
        /// and the MQTT handlers can cancel them separately. Any exception is only logged, which
        /// can leave the connector partly started with no tasks running.
        /// </summary>
        public override void Start(Machine machine)
        {
            try
            {
                //set up logging for this machine
                //create logger sinks
                var logRoot = "logs/" + machine.DeviceType.Name + "/" + machine.Name;
                // Log files go under logs/<device type name>/<machine name>, one folder per
                // machine, and the folder is created if missing.
                Directory.CreateDirectory(logRoot);

                string rawEventLog = logRoot + "/" + machine.Name + "_rawevents.log";
                string timerLog = logRoot + "/" + machine.Name + "_timer.log";

                // Two file sinks share one logger, and each accepts only events whose
                // SourceContext equals its own name. Each rolls at 5 MB and keeps five files.
                // shared: true lets several logger instances or processes append to the same file.
                _machineLogger = new LoggerConfiguration()
                 .MinimumLevel.Debug()

                    .WriteTo.Logger(lc => lc
                  .Filter.ByIncludingOnly(Matching.FromSource($"rawevents_{machine.Name}")) // sink gets only from this source
                  .WriteTo.File(
                    rawEventLog,
                  restrictedToMinimumLevel: LogEventLevel.Verbose,
                  outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 5 * 1024 * 1024, // 5 MB Rolling of files
                rollOnFileSizeLimit: true,
                shared: true,
                retainedFileCountLimit: 5))
                .WriteTo.Logger(lc => lc
                   .Filter.ByIncludingOnly(Matching.FromSource($"timer_{machine.Name}"))
                   .WriteTo.File(
                  timerLog,
                  restrictedToMinimumLevel: LogEventLevel.Verbose,
                  outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 5 * 1024 * 1024, // 5 MB Rolling of files
                  rollOnFileSizeLimit: true,
                 shared: true,
                 retainedFileCountLimit: 5)
                 )
                 .CreateLogger();
                // ForContext sets SourceContext to exactly the value each sink filters on.
                // Messages written through logger therefore land in the raw-events file, and those
                // written through time_logger land in the timer file.
                logger = _machineLogger.ForContext("SourceContext", $"rawevents_{machine.Name}");
                time_logger = _machineLogger.ForContext("SourceContext", $"timer_{machine.Name}");
                logger.Information("log created for machine : " + machine.Name);
                time_logger.Information("log created for machine : " + machine.Name);

                // InitTimer only creates the timer and attaches the handler; nothing fires until
                // the monitor calls StartTimer.
                InitTimer();
                m_bCloseConnection = false;
                base.Start(machine);
                LoadDeviceSettings(machine);
                _diCts = new CancellationTokenSource();
                _diInterpretationTask = Task.Run(() => MonitorDISignalFromControllerAsync(machine, _diCts.Token));
                _mqttCts = new CancellationTokenSource();
                _mqttSubscriberTask = Task.Run(() => StartMqttSubscriberTaskAsync(machine, _mqttCts.Token));
                _lockPanelCts = new CancellationTokenSource();
                // At this point LockMachineControlPanel and timerStart are both false. This first
                // lock task therefore opens a FOCAS handle, skips its loop, and returns through
                // its cancellation branch without writing any PMC bit.
                _lockPanelTask= Task.Run(() => StartLockControlpanelTaskAsync(_lockPanelCts.Token));
            }
            catch (Exception ex)
            {
                logger?.Error("Error while starting the machine " + ex);
            }
        }

        /// <summary>
        /// System.Text.Json matches property names case-sensitively by default, so the stored JSON
        /// must use the same names as FanucMachineSettings. If parsing fails, settings and Machine
        /// are not assigned. Later reads of settings in the tasks then throw, and those tasks' own
        /// handlers log the error.
        /// </summary>
        public void LoadDeviceSettings(Machine machine)
        {
            try
            {
                string jsonSettings = machine.Settings;

                settings = JsonSerializer.Deserialize<FanucMachineSettings>(jsonSettings); // returns the settings object

                Machine = machine;
            }
            catch (Exception e)
            {
                logger.Error("Error occurred while loading the machine settings: " + e.Message);
            }
        }
        /// <summary>
        /// MQTT runs only for machines with LockMachineContolPanel set, because both topics carry
        /// input for the panel lock. ConnectToMQTT is async void, so the inner Task.Run finishes at
        /// its first await. Errors after that point are handled inside ConnectToMQTT and not in the
        /// catch blocks here.
        /// </summary>
        private async Task StartMqttSubscriberTaskAsync(Machine machine, CancellationToken token)
        {
            try
            {
                if (machine.LockMachineContolPanel)
                {
                    await Task.Run(() => ConnectToMQTT(machine), token);
                }
            }
            catch (OperationCanceledException)
            {
                logger.Information("MQTT subscriber task cancelled.");
            }
            catch (Exception ex)
            {
                logger.Error("Error occurred while starting MQTT subscriber task: " + ex.Message);
            }
        }


        /// <summary>
        /// Reads broker settings from appsettings.json in the application base directory on each
        /// call. It subscribes to &lt;serial&gt;/status for downtime input and
        /// &lt;serial&gt;/skipCycleStatus for skip-cycle input, then publishes one MachineLockData
        /// message on the status topic. Received messages are routed to HandleMessageReceived or
        /// HandleSkipCycleMessage by exact topic match.
        /// </summary>
        private async void ConnectToMQTT(Machine machine)
        {
            try
            {
                var topic = machine.DeviceSerialNumber + "/status";
                var skipCycleStatustopic = machine.DeviceSerialNumber + "/skipCycleStatus";

                // The file is optional and reloads on change. Missing keys fall back to type
                // defaults: null for strings, port 0 and TLS off.
                configuration = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", true, true).Build();

                var mqttBrokerAddress = configuration.GetValue<string>("MQTTBrokerURL");
                int mqttBrokerPort = configuration.GetValue<int>("MQTTPort");
                var userName = configuration.GetValue<string>("Username");
                var password = configuration.GetValue<string>("Passoword");
                var tlsRequired = configuration.GetValue<bool>("TlsRequired");

                var client = Guid.NewGuid();


                var mqttFactory = new MqttClientFactory();
                mqttClient = mqttFactory.CreateMqttClient();

                // WithClientId is called twice, and the later call with the new GUID sets the id,
                // so the broker sees a fresh client id each time ConnectToMQTT runs.
                var options = new MqttClientOptionsBuilder().WithClientId(machine.DeviceSerialNumber).WithTcpServer(mqttBrokerAddress, mqttBrokerPort, AddressFamily.Unspecified).WithClientId(client.ToString()).WithCredentials(userName, password).WithCleanSession(false);
                if (tlsRequired)
                {
                    // Only TLS 1.2 is offered, and the validation callback accepts the broker
                    // certificate only when the platform reports no SSL policy errors for it.
                    options.WithTlsOptions(tls => {
                        tls.UseTls(true);
                        tls.WithSslProtocols(SslProtocols.Tls12);
                        tls.WithCertificateValidationHandler(args => args.SslPolicyErrors == SslPolicyErrors.None);
                    });
                }

                var validatedOptions = options.Build();

                // Topics are compared as exact strings against the two built above; a message on
                // any other topic is only logged as a warning and otherwise dropped.
                mqttClient.ApplicationMessageReceivedAsync += async e =>
                {
                    var receivedTopic = e.ApplicationMessage.Topic;
                    var message = e.ApplicationMessage.ConvertPayloadToString();

                    if (receivedTopic == topic)
                    {
                        HandleMessageReceived(e.ApplicationMessage); //for downtime
                    }
                    else if (receivedTopic == skipCycleStatustopic)
                    {
                        HandleSkipCycleMessage(e.ApplicationMessage, machine);
                    }
                    else
                    {
                        logger.Warning($"Received message from unknown topic: {receivedTopic}");
                    }
                };

                // Each disconnect triggers one reconnect attempt after five seconds. It builds
                // options again from the same builder and subscribes to both topics again on the
                // new connection. A failed attempt is logged.
                mqttClient.DisconnectedAsync += async e =>
                {
                    logger.Warning("MQTT disconnected, attempting reconnect...");
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    try
                    {
                        await mqttClient.ConnectAsync(options.Build());
                        await mqttClient.SubscribeAsync(
                            new MqttTopicFilterBuilder().WithTopic(topic).Build()
                        );
                        await mqttClient.SubscribeAsync(
                            new MqttTopicFilterBuilder().WithTopic(skipCycleStatustopic).Build()
                        );
                        logger.Information("Reconnected and re-subscribed successfully.");
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Reconnect failed: " + ex.Message);
                    }
                };

                // No cancellation token is passed, so cancelling _mqttCts in Stop does not abort
                // this connect.
                await mqttClient.ConnectAsync(validatedOptions, CancellationToken.None);
                if (mqttClient.IsConnected)
                {
                    logger.Debug("Connected to MQTT broker successfully.");

                    var machineLockData = new MachineLockData
                    {
                        ReasonId = 0,
                        DowntimeEnteredAt = DateTime.Now,
                        IsDowntimeEntered = true
                    };

                    string payload = Newtonsoft.Json.JsonConvert.SerializeObject(machineLockData);

                    await mqttClient.SubscribeAsync(
                    new MqttTopicFilterBuilder().WithTopic(topic).Build()
                    );
                    await mqttClient.SubscribeAsync(
                    new MqttTopicFilterBuilder().WithTopic(skipCycleStatustopic).Build()
                    );
                    logger.Information("Subscribed to topics: " + topic + ", " + skipCycleStatustopic);

                    // Both subscriptions are already in place when this QoS 1 message goes out.
                    // The broker can therefore deliver it back to this client's
                    // HandleMessageReceived, which clears LockMachineControlPanel and takes
                    // DowntimeEnteredAt as DowntimeReasonEnteredAt.
                    var mqttPublishMessage = new MqttApplicationMessageBuilder()
                        .WithTopic(topic)
                        .WithPayload(payload)
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                        .WithRetainFlag(false)
                        .Build();
                    await mqttClient.PublishAsync(mqttPublishMessage, CancellationToken.None);
                }
            }

            catch (Exception e)
            {
                logger.Error("Error occurred while starting ConnectToMQTT: " + $"{e}");
            }
        }


        /// <summary>
        /// Handles downtime input from the status topic. A ReasonId above zero while the idle timer
        /// is pending stops the timer and cancels the lock task, and a cancelled task writes the
        /// unlock value if it had locked. Every parsed message also clears LockMachineControlPanel.
        /// With the token not cancelled and timerStart still true, the lock loop then exits into
        /// its downtime branch. That branch unlocks only when DowntimeReasonEnteredAt is not
        /// earlier than LastDowntimeStartedAt.
        /// </summary>
        private void HandleMessageReceived(MqttApplicationMessage message)
        {
            logger.Debug("Received message from mqtt");
            try
            {
                // Newtonsoft maps the JSON onto MachineLockData. A payload of JSON null yields
                // null, and the ReasonId access below then throws into the catch, which only logs.
                MachineLockData responseModel = Newtonsoft.Json.JsonConvert.DeserializeObject<MachineLockData>(message.ConvertPayloadToString());
                logger.Information("\n received downtime reason id from mqtt broker : " + responseModel.ReasonId.ToString() + "  " + DateTime.Now.ToString() + "\n");
                // The sender's timestamp is used as it is. The lock task compares it with
                // LastDowntimeStartedAt, which is this host's local time, so both clocks take part
                // in that test.
                DowntimeReasonEnteredAt = responseModel.DowntimeEnteredAt; // time at which dowtime is entered
                if (responseModel.ReasonId > 0 && timerStart)
                {
                    timer.Stop();
                    timerStart = false;
                    _lockPanelCts?.Cancel();
                    logger.Information("Downtime entered before locking the panel, timer stopped and lock task cancelled.");
                }
                LockMachineControlPanel = false;

            }
            catch (Exception e)
            {
                logger.Error("Error occurred on receiving message from mqtt client = {0}", e.Message);
            }

        }
        /// <summary>
        /// skipCycle is set from IsIgnoreStarted on every message, so while it is true the monitor
        /// starts no new idle timer on most paths. When ignoring starts, a locked machine is
        /// unlocked through UnlockMachine; otherwise a pending timer is stopped and the lock task
        /// cancelled. The change time is also stored in DowntimeReasonEnteredAt, the value the lock
        /// task compares with LastDowntimeStartedAt.
        /// </summary>
        private void HandleSkipCycleMessage(MqttApplicationMessage message, Machine machine)
        {
            logger.Debug("Received message from HandleSkipCycleMessage");
            try
            {
                SkipCycleLockInfo responseModel = Newtonsoft.Json.JsonConvert.DeserializeObject<SkipCycleLockInfo>(message.ConvertPayloadToString());
                logger.Information("\n received CycleTypeId from mqtt broker : " + responseModel.CycleTypeId.ToString() + "  " + DateTime.Now.ToString() + "\n");
                DowntimeReasonEnteredAt = responseModel.SkipCycleChangedAt;
                skipCycle = responseModel.IsIgnoreStarted;
                if (responseModel.IsIgnoreStarted)
                {

                    if (MachineLock)
                    {
                        UnlockMachine(machine);
                        logger.Information("Machine unlocked at HandleSkipCycle");
                    }
                    else
                    {
                        timer.Stop();
                        timerStart = false;
                        _lockPanelCts?.Cancel();
                        logger.Information("Timer stopped and lock task cancelled at SkipCycle");
                    }
                }
                else
                {
                    logger.Information("IsIgnoreStarted is set to false");
                }
            }
            catch (Exception e)
            {
                logger.Error("Error occurred on receiving message from mqtt client = {0}", e.Message);
            }

        }

        /// <summary>
        /// Builds the raw buffer that pmc_wrpmcrng takes. The buffer is the 8-byte IODBPMC0 header,
        /// copied from a marshaled struct, followed by one byte per address from start to end. Only
        /// value[0] through value[end - start] are used, so for a single address a 4-byte array
        /// from BitArray.CopyTo contributes just its low byte. Returns the FOCAS result, or -1 when
        /// an exception is caught, and logs either failure.
        /// </summary>
        public short WritePmcParam(UInt16 handle, short start, short end, byte[] value)
        {
            short ret = -1;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                Focas1.IODBPMC0 buf = new Focas1.IODBPMC0();
                buf.type_a = 0;					// Fix (must be 0)
                buf.type_d = 0;					// Keep data type
                buf.datano_s = start;			// First data No.
                buf.datano_e = end;        // Last data No.

                // Marshaling the struct into unmanaged memory produces the header bytes in the
                // layout the library expects. The finally block frees this memory whether the
                // write succeeds, fails or throws.
                ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Focas1.IODBPMC0)));
                Marshal.StructureToPtr(buf, ptr, false);

                // Marshal the first 8 bytes: type_a(2), type_d(2), datano_s(2), datano_e(2)
                ushort bufLength = (ushort)(8 + (end - start + 1));
                // Example: start = end = 12 gives a count of 1 and a 9-byte buffer, with the
                // header in bytes 0 to 7 and the value byte in byte 8.
                byte[] tmp = new byte[bufLength];
                Marshal.Copy(ptr, tmp, 0, 8);

                int count = end - start + 1;
                // value must hold at least end - start + 1 bytes; a shorter array throws here, the
                // catch logs it and the method returns -1.
                for (int i = 0; i < count; i++)
                {
                    tmp[8 + i] = value[i];
                }

                ret = Focas1.pmc_wrpmcrng(handle, bufLength, tmp);

                if (ret != Focas1.EW_OK)
                {
                    logger.Error($"PMC write failed. Return code={ret}");
                }
                return ret;
            }
            catch (Exception ex)
            {
                logger.Error("Error in WritePmcParam: " + ex.Message);
            }
            finally
            {
                if (ptr != IntPtr.Zero) Marshal.FreeCoTaskMem(ptr);
            }
            return ret;
        }

        /// <summary>
        /// Keeps the panel locked while LockMachineControlPanel stays true. Every 500 ms it reads
        /// the configured PMC byte, sets the lock bit to the configured value and writes the byte
        /// back, saving event 402 on the first write. The loop ends when the flag is cleared,
        /// timerStart turns false, the token is cancelled, or a FOCAS call fails. On cancellation
        /// or timer reset it writes the unlock value and returns. If only the flag was cleared
        /// after a downtime entry, it does the same.
        /// </summary>
        private async Task StartLockControlpanelTaskAsync(CancellationToken token)
        {
            try
            {
                configuration = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", true, true).Build();
                double bitArrayValue = configuration.GetValue<double>("BitArrayValue");
                bool setBitValueToLockControlPanel = configuration.GetValue<bool>("SetBitValueToLockControlPanel");
                bool setBitValueToUnlockControlPanel = configuration.GetValue<bool>("SetBitValueToUnlockControlPanel");

                // Example: BitArrayValue 12.3 gives PMC address 12 and bit 3, and a whole number
                // such as 12 gives bit 0. Because the setting is a double formatted with the
                // invariant culture, the bit is whatever digits follow the point after formatting.
                string[] valueSplit = bitArrayValue.ToString(CultureInfo.InvariantCulture).Split('.');
                UInt16 address = UInt16.Parse(valueSplit[0]);
                int bitValue = valueSplit.Length > 1 ? int.Parse(valueSplit[1]) : 0;
                int ret = 0;
                UInt16 handle = 0;
                logger.Information("bit array value "+bitArrayValue.ToString());
                logger.Information("pmc value: "+address+" bitvalue: "+bitValue);
                
                try
                {
                    
                    // This task opens its own handle with a 20-second timeout instead of sharing
                    // the monitor's handle, and frees it in the finally block below.
                    ret = Focas1.cnc_allclibhndl3(settings.IpAddress, settings.PortNumber, 20, out handle);
                    time_logger.Information("StartLockControlpanel called: " + DateTime.Now.ToString());
                    while (LockMachineControlPanel && !token.IsCancellationRequested)
                    {
                        try
                        {
                            // Checked first on each pass, so a timer stop from the monitor or an
                            // MQTT handler ends the lock before another write is made.
                            if (!timerStart)
                            {
                                logger.Information("Lock loop: timerStart was reset externally — aborting lock.");
                                LockMachineControlPanel = false;
                                break;
                            }
                            if (ret == Focas1.EW_OK)
                            {

                                Focas1.IODBPMC1 pmcBufferAddressR = new Focas1.IODBPMC1();
                                // Reads one byte of the G area (address type 0, byte data) at the
                                // configured address, so that the other seven bits of that byte
                                // are written back unchanged.
                                ret = Focas1.pmc_rdpmcrng(handle, 0, 0, address, address, 10, pmcBufferAddressR);
                                if (ret == Focas1.EW_OK)
                                {
                                    // Example: a read byte of 0x05 with bit 3 and a lock value of
                                    // true becomes 0x0D. CopyTo puts it into valueBytes[0], the
                                    // only byte WritePmcParam sends for a single address.
                                    BitArray forLockPanelStatus = new BitArray(new int[] { pmcBufferAddressR.idata[0] });
                                    forLockPanelStatus[bitValue] = setBitValueToLockControlPanel;
                                    byte[] valueBytes = new byte[4];
                                    forLockPanelStatus.CopyTo(valueBytes, 0);
                                    ret = WritePmcParam(handle, (short)address, (short)address, valueBytes);
                                    // The bit is rewritten on every pass, but this MachineLock
                                    // test makes the 402 event and its log lines appear once per
                                    // lock.
                                    if (MachineLock == false)
                                    {
                                        MachineLock = true;
                                        FanucEvent LockEvent = new FanucEvent();
                                        LockEvent.FREvent.DeviceSerialNumber = deviceId;
                                        LockEvent.FREvent.Id = 402;
                                        LockEvent.FREvent.DateTime = DateTime.Now;
                                        LockEvent.FREvent.AdditionalData.Add("e5", "machine Locked");
                                        Save("Machine lock", LockEvent, machineId);
                                        // Counting the lock event as activity restarts the
                                        // heartbeat interval from this moment.
                                        LastThreadUpdate = DateTime.Now;
                                        logger.Information("Lock control panel set to true");
                                        time_logger.Information("Machine locked — event 402 @ " + LastThreadUpdate.ToString());
                                        logger.Information("Machine locked — event 402 @ " + LastThreadUpdate.ToString());
                                    }

                                }

                            }
                            else
                            {
                                //controller connection issue , send unlock status - bool visable on UI - automatically
                                FanucEvent unlockMachine = new FanucEvent();
                                // Reached when the initial open or a later read or write returned
                                // an error code. The auto-unlock event is saved and MachineLock
                                // and timerStart are cleared without any attempt to write the
                                // unlock bit. The code after the loop then returns through the
                                // cancellation branch, because timerStart is now false.
                                unlockMachine.FREvent.DeviceSerialNumber = deviceId;
                                unlockMachine.FREvent.Id = 403;
                                unlockMachine.FREvent.DateTime = DateTime.Now;
                                MachineLock = false;
                                timerStart = false;
                                unlockMachine.FREvent.AdditionalData.Add("e5", "Machine auto-unlock on connection loss");
                                Save("Machine Unlock on connection lost", unlockMachine, machineId);
                                logger.Information("Machine unlocked due to connection lost: " + Machine.DeviceSerialNumber);
                                break;

                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error("Error while locking the control panel: " + e.Message);
                        }
                        // Flag changes and cancellation are seen at the next loop check, so the
                        // panel reacts within about half a second.
                        Thread.Sleep(500);
                    }

                    // Timer reset and cancellation take priority over the downtime branch below.
                    // This path writes the unlock value only if the connection still works and the
                    // panel had actually been locked, then returns.
                    if (token.IsCancellationRequested || !timerStart)
                    {
                        logger.Information("Lock task cancelled or timerStart reset — unlocking machine via PMC.");
                        LockMachineControlPanel = false;

                        if (ret == Focas1.EW_OK && MachineLock)
                        {
                            Focas1.IODBPMC1 cancelBuffer = new Focas1.IODBPMC1();
                            ret = Focas1.pmc_rdpmcrng(handle, 0, 0, address, address, 10, cancelBuffer);
                            if (ret == Focas1.EW_OK)
                            {
                                BitArray forCancelPanel = new BitArray(new int[] { cancelBuffer.idata[0] });
                                forCancelPanel[bitValue] = setBitValueToUnlockControlPanel;
                                byte[] cancelBytes = new byte[4];
                                forCancelPanel.CopyTo(cancelBytes, 0);
                                ret = WritePmcParam(handle, (short)address, (short)address, cancelBytes);

                                MachineLock = false;
                                FanucEvent cancelEvent = new FanucEvent();
                                cancelEvent.FREvent.DeviceSerialNumber = deviceId;
                                cancelEvent.FREvent.Id = 403;
                                cancelEvent.FREvent.DateTime = DateTime.Now;
                                cancelEvent.FREvent.AdditionalData.Add("e5", "Machine Unlock on MAchine Stops");
                                Save("Machine Unlock on Machine stops", cancelEvent, machineId);
                                LastThreadUpdate = DateTime.Now;
                                logger.Information("Machine unlocked — event 403 @ " + LastThreadUpdate.ToString());
                                time_logger.Information("Machine unlocked — event 403 @ " + LastThreadUpdate.ToString());
                            }
                            else
                            {
                                logger.Error("PMC unlock failed after cancellation. ret=" + ret);
                            }
                        }
                        return;
                    }

                    // Reached when the loop ended because LockMachineControlPanel was cleared
                    // while timerStart stayed true, as HandleMessageReceived does for ReasonId 0.
                    // The time test accepts only a downtime entered at or after the moment
                    // StartTimer armed the idle timer.
                    if (ret == Focas1.EW_OK && !LockMachineControlPanel && DowntimeReasonEnteredAt >= LastDowntimeStartedAt)
                    {
                        logger.Information("Lock control panel set to false via MQTT downtime.");

                        Focas1.IODBPMC1 pmcBufferAddressR = new Focas1.IODBPMC1();
                        ret = Focas1.pmc_rdpmcrng(handle, 0, 0, address, address, 10, pmcBufferAddressR);
                        if (ret == Focas1.EW_OK)
                        {
                            BitArray forUnLockPanelStatus = new BitArray(new int[] { pmcBufferAddressR.idata[0] });
                            forUnLockPanelStatus[bitValue] = setBitValueToUnlockControlPanel;
                            byte[] valueBytes1 = new byte[4];
                            forUnLockPanelStatus.CopyTo(valueBytes1, 0);
                            ret = WritePmcParam(handle, (short)address, (short)address, valueBytes1);

                            // The unlock value is written even when MachineLock is false; only the
                            // 403 event and its logging depend on it.
                            if (MachineLock)
                            {
                                FanucEvent LockEvent1 = new FanucEvent();
                                LockEvent1.FREvent.DeviceSerialNumber = deviceId;
                                LockEvent1.FREvent.Id = 403;
                                LockEvent1.FREvent.DateTime = DateTime.Now;
                                MachineLock = false;
                                LockEvent1.FREvent.AdditionalData.Add("e5", "Machine Unlock, Downtime entered");
                                Save("Machine Unlock, downtime entered", LockEvent1, machineId);
                                LastThreadUpdate = DateTime.Now;
                                logger.Information("Machine unlocked — event 403 @ " + LastThreadUpdate.ToString());
                                time_logger.Information("Machine unlocked — event 403 @ " + LastThreadUpdate.ToString());
                            }
                        }
                    }
                    else if (ret != Focas1.EW_OK)
                    {
                        logger.Error("Connection error after lock loop exit: " + ret);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("lock panel task: " + ex.Message);
                }
                finally
                {
                    if (handle != 0) Focas1.cnc_freelibhndl(handle);
                }
            }
            catch (Exception e)
            {
                logger.Error("Error occured while starting lock control panel " + e.Message);
            }
        }

        /// <summary>
        /// Handles manual and skip-cycle unlocks. Clearing timerStart and LockMachineControlPanel
        /// and cancelling the lock task end the lock loop. This method also writes the unlock value
        /// itself through its own handle and saves event 403 if the panel was locked. A connection
        /// error is only logged, and no event is saved then.
        /// </summary>
        public override void UnlockMachine(Machine machine)
        {
            try
            {
                configuration = new ConfigurationBuilder().SetBasePath(AppDomain.CurrentDomain.BaseDirectory).AddJsonFile("appsettings.json", true, true).Build();
                double bitArrayValue = configuration.GetValue<double>("BitArrayValue");
                bool setBitValueToUnlockControlPanel = configuration.GetValue<bool>("SetBitValueToUnlockControlPanel");
                string[] valueSplit = bitArrayValue.ToString(CultureInfo.InvariantCulture).Split('.');
                // Uses the same address and bit parsing as the lock task, so locking and unlocking
                // both act on the bit named by BitArrayValue.
                UInt16 Address = (UInt16)int.Parse(valueSplit[0]);
                int bitValue = valueSplit.Length > 1 ? int.Parse(valueSplit[1]) : 0;
                int ret = 0;
                UInt16 handle = 0;
                // Cleared before the connection is opened, so a lock loop pass running meanwhile
                // aborts at its timerStart check instead of writing the lock value again.
                timerStart = false;

                ret = Focas1.cnc_allclibhndl3(settings.IpAddress, settings.PortNumber, 20, out handle);

                LockMachineControlPanel = false;

                _lockPanelCts?.Cancel();
                try
                {

                    logger.Information("Lock control panel set to false using button");
                    if (ret == Focas1.EW_OK)
                    {

                        Focas1.IODBPMC1 pmcBufferAddressR = new Focas1.IODBPMC1();
                        ret = Focas1.pmc_rdpmcrng(handle, 0, 0, Address, Address, 10, pmcBufferAddressR);
                        if (ret == Focas1.EW_OK)
                        {
                            BitArray forUnLockPanelStatus = new BitArray(new int[] { pmcBufferAddressR.idata[0] });
                            forUnLockPanelStatus[bitValue] = setBitValueToUnlockControlPanel;
                            byte[] valueBytes1 = new byte[4];
                            forUnLockPanelStatus.CopyTo(valueBytes1, 0);
                            ret = WritePmcParam(handle, (short)Address, (short)Address, valueBytes1);

                            if (MachineLock)
                            {
                                MachineLock = false;
                                FanucEvent LockEvent1 = new FanucEvent();
                                LockEvent1.FREvent.DeviceSerialNumber = deviceId;
                                LockEvent1.FREvent.Id = 403;
                                LockEvent1.FREvent.DateTime = DateTime.Now;
                                LockEvent1.FREvent.AdditionalData.Add("e5", "Machine Unlock, Manually");
                                Save("Machine Unlock manually", LockEvent1, machineId);
                                LastThreadUpdate = DateTime.Now;
                                logger.Information("Machine unlocked — event 403 @ " + LastThreadUpdate.ToString());
                                time_logger.Information("Machine unlocked — event 403 @ " + LastThreadUpdate.ToString());
                            }
                        }
                    }
                    else
                    {
                        //controller connection issue , send unlock status - bool visable on UI - automatically
                        logger.Information("Connection error: " + ret.ToString());
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
                finally
                {
                    if (handle != 0) Focas1.cnc_freelibhndl(handle);
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }

        }
        /// <summary>
        /// Runs once per StartTimer, because AutoReset is false. LockMachineControlPanel is set
        /// before the lock loop starts, because the loop runs only while that flag is true. The
        /// previous token source is cancelled and replaced, so StopTimerAndCancelLock and the MQTT
        /// handlers cancel this run. The call awaits the loop, so _lockTaskRunning stays set for
        /// the whole lock.
        /// </summary>
        private async void OnTimedElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {

                logger.Debug("OnTimedElapsed fired " + DateTime.Now);
                time_logger.Debug("OnTimedElapsed fired " + DateTime.Now);

                // A stop that cleared timerStart after the timer was already due ends up here, and
                // no lock is attempted.
                if (!timerStart)
                {
                    logger.Information("OnTimedElapsed: timerStart already false — skipping lock.");
                    time_logger.Information("OnTimedElapsed: timerStart already false — skipping lock.");
                    return;
                }

                LockMachineControlPanel = true;

                if (!_lockTaskRunning)
                {
                    _lockTaskRunning = true;
                    _lockPanelCts?.Cancel();
                    _lockPanelCts = new CancellationTokenSource();
                    try
                    {
                        await StartLockControlpanelTaskAsync(_lockPanelCts.Token);
                    }
                    finally
                    {
                        _lockTaskRunning = false;
                    }
                }
                else
                {
                    logger.Information("OnTimedElapsed: lock task already running, skipping duplicate.");
                }
            }
            catch (Exception ex)
            {
                _lockTaskRunning = false;
                time_logger.Error("OnTimedElapsed: " + ex.Message);
            }
        }


            /// <summary>
            /// Creates the timer without setting an interval or starting it; StartTimer sets both.
            /// Because AutoReset is false, each start raises Elapsed at most once.
            /// </summary>
            private void InitTimer()
        {
            try
            {
                logger.Information("Timer initiated");
                timer = new System.Timers.Timer();
                timer.AutoReset = false;
                timer.Elapsed += OnTimedElapsed;
            }
            catch (Exception e)
            {
                logger.Error("Error occurred while starting InitTimer: " + e.Message);
            }
        }

        /// <summary>
        /// Example: a threshold of 5 minutes gives an interval of 300000 ms. A threshold of 0 makes
        /// the Interval setter throw, which is logged and leaves timerStart false.
        /// LastDowntimeStartedAt marks the start of the idle period that a later downtime entry
        /// must not predate for the lock task to unlock.
        /// </summary>
        private void StartTimer()
        {
            try
            {
                logger.Information("StartTimer called");
                time_logger.Information("StartTimer called");

                timer.Interval = TimeSpan.FromMinutes(settings.ThresholdTimeInMinuteForLockingControlpanelAfterDowntimeStart).TotalMilliseconds;
                timer.AutoReset = false;
                timer.Start();
                timerStart = true;
                LastDowntimeStartedAt = DateTime.Now;
            }
            catch (Exception e)
            {
                time_logger.Error("StartTimer: " + e.Message);
            }
        }

        /// <summary>
        /// Called by monitor events that show the machine working or a new idle period starting.
        /// Stopping the timer and clearing timerStart prevent a pending lock. Cancelling the token
        /// makes a running lock loop exit and write the unlock value if it had locked.
        /// </summary>
        private void StopTimerAndCancelLock(string reason)
        {
            try
            {
                timer.Stop();
                timerStart = false;
                _lockPanelCts?.Cancel();
                logger.Information($"StopTimerAndCancelLock — reason: {reason} @ {DateTime.Now}");
                time_logger.Information($"StopTimerAndCancelLock — reason: {reason} @ {DateTime.Now}");
            }
            catch (Exception ex)
            {
                logger.Error("error while cancleing tokens : " + ex.Message);
            }
        }

        /// background thread , that monitors signals from controller
        private async Task MonitorDISignalFromControllerAsync(object input, CancellationToken token)
        {
            // Each outer pass opens a FOCAS handle, saves the connection status and reads system
            // info once per task run. It then runs the inner polling loop until a read returns a
            // negative code or throws. After that the handle is freed, and the outer loop connects
            // again. Readings become events only when they change, with the class fields and
            // status holding the previous values.
            int ret = 0;
            UInt16 Handle = 0;
            // Cleared only after system info has been read and saved, so the info event is sent
            // once per task run and not on every reconnect.
            bool bGetFirstTimeData = true;
            int partCount = 0;
            int nCount = 0;
            // Tool numbers start at -1, so the first reading within a cycle only seeds prevToolNo
            // instead of being reported as a tool change.
            int prevToolNo = -1;
            int currentToolNo = -1;
            BitArray bitArray = new BitArray(8);
            BitArray bitWithValue;
            Focas1.IODBPMC1 data1 = new Focas1.IODBPMC1();
            Focas1.ODBALM almStatus = new Focas1.ODBALM();
            Focas1.ODBPRO progNumCurrent = new Focas1.ODBPRO();
            Focas1.IODBPSD_2 bufWithPartCount = new Focas1.IODBPSD_2();
            Focas1.ODBMDL_3 modalData = new Focas1.ODBMDL_3();
            Focas1.ODBM data = new Focas1.ODBM();
            Focas1.ODBALMMSG alarms = new Focas1.ODBALMMSG();
            Focas1.ODBSYS sysinfo = new Focas1.ODBSYS();
            Focas1.OPMSG opmsg = new Focas1.OPMSG();

            try
            {
                var custom_configuration = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build();
                Machine machine = (Machine)input;
                TimeSpan timeElapsed;
                // A heartbeat is sent after 60 seconds without any event, or after 15 seconds
                // while the panel is locked, when the monitor skips most reads and produces few
                // events.
                int nHeartBeatInterval = 60; //Heart beat time intreval
                int nHeartBeatIntervalIdle = 15; //Heart beat time intreval
                Int16 nMask = 1;
                bool isIgnoreProgram = false;
                // Example: ParameterForCycleEnd.Number 3 gives a mask of 8 (binary 1000), which
                // cycle-end option 3 uses to test a single bit. The same Number is also the R
                // address read in that option.
                if (settings.ParameterForCycleEnd.Number > 0) nMask <<= settings.ParameterForCycleEnd.Number;

                //Loop starts here
                while (!m_bCloseConnection && !token.IsCancellationRequested)
                {

                    try
                    {

                        //***************** - Connection status read *****************//

                        ret = Focas1.cnc_allclibhndl3(settings.IpAddress, settings.PortNumber, settings.RetryAfter, out Handle);
                        // On failure, a status 0 event is saved for every attempt. The loop then
                        // waits ten seconds in one-second steps, checking only m_bCloseConnection,
                        // before retrying. The finally block below still runs on this continue.
                        if (ret != Focas1.EW_OK)
                        {
                            FanucEvent e1 = new FanucEvent();
                            e1.FREvent.Id = LWRawEvents.CONNECTION_STATUS;
                            e1.FREvent.data = "0";
                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                            Save("Machine Connection", e1, machine.Id);
                            logger.Information("Machine not connected: ", machine.Id);
                            for (int DelayConnect = 10; !m_bCloseConnection && DelayConnect > 0; DelayConnect--)
                                Thread.Sleep(1000);
                            continue;
                        }
                        else
                        {
                            // Status 1 is saved on every successful open, which means once per
                            // reconnect and not once per poll.
                            FanucEvent e1 = new FanucEvent();
                            e1.FREvent.Id = LWRawEvents.CONNECTION_STATUS;
                            e1.FREvent.data = "1";
                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                            Save("Machine Connection", e1, machine.Id);
                            logger.Information("Machine connected: ", machine.Id);

                        }
                        if (bGetFirstTimeData == true)
                        {
                            // A failure here throws past the inner handler to the outer catch,
                            // which rethrows to the outermost catch, so the monitor task ends and
                            // no further polling happens.
                            ret = Focas1.cnc_sysinfo(Handle, sysinfo);
                            if (ret != Focas1.EW_OK)
                            {
                                throw new Exception("Error in reading cnc system info. Error: " + ret);
                            }
                            FanucEvent e1 = new FanucEvent();
                            e1.FREvent.Id = LWRawEvents.SYSTEM_INFO;
                            e1.FREvent.data = "1";
                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                            // The fixed-size char arrays from ODBSYS become strings as they are,
                            // without trimming.
                            e1.FREvent.AdditionalData.Add("cnc_type", new string(sysinfo.cnc_type));
                            e1.FREvent.AdditionalData.Add("mt_type", new string(sysinfo.mt_type));
                            e1.FREvent.AdditionalData.Add("series", new string(sysinfo.series));
                            e1.FREvent.AdditionalData.Add("version", new string(sysinfo.version));
                            e1.FREvent.AdditionalData.Add("axes", new string(sysinfo.axes));
                            Save("cnc_sysinfo", e1, machine.Id);
                            bGetFirstTimeData = false;


                        }


                        // Hearbeat logic starts here :

                        try
                        {

                            //****************** Hear beat logic Starts *******************//

                            while (!m_bCloseConnection && !token.IsCancellationRequested)
                            {

                                // The inner loop runs until a break or an exception. A break taken
                                // inside one of the if blocks below leaves this loop for the
                                // reconnect path, while a break inside the switch further down
                                // leaves only the switch.
                                timeElapsed = DateTime.Now - LastThreadUpdate;

                                var interval = MachineLock ? nHeartBeatIntervalIdle : nHeartBeatInterval;

                                if (timeElapsed.TotalSeconds > interval)//No events sent since last thread , then send heart beat false
                                {
                                    FanucEvent e1 = new FanucEvent();
                                    e1.FREvent.Id = LWRawEvents.HEARTBEAT;
                                    e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                    e1.FREvent.data = "";
                                    Save("Heart beat generated", e1, machine.Id);
                                    logger.Information("Heart beat generated @ " + DateTime.Now.ToString());

                                    // Every event that updates LastThreadUpdate pushes the next
                                    // heartbeat back, so heartbeats appear only during quiet
                                    // periods.
                                    LastThreadUpdate = DateTime.Now;
                                }

                                //****************** Hear beat logic ENDS *******************//


                                //****************** Read PMC parameter MCR (Time)**********************//

                                ret = Focas1.cnc_rdmacro(Handle, (short)settings.MacroForPalletChange, 10, data);

                                // A negative FOCAS code is treated as a connection error that ends
                                // the inner loop; a positive code is logged and polling carries on
                                // with the next read.
                                if (ret != Focas1.EW_OK)
                                {
                                    logger.Error("Pallet change " + ret);
                                    if (ret < 0)
                                        break;
                                }
                                else
                                {
                                    nCurrentPalletNumber = data.mcr_val / 100000000; //as per IM B-63833EN-2/03   vol. 2/2

                                    // Example: an mcr_val of 300000000 divided by 100000000 gives
                                    // pallet 3. Values below 100000000 give 0, which is not
                                    // reported and leaves the previous number in place.
                                    if ((nCurrentPalletNumber != nPrevPalletNumber) && nCurrentPalletNumber > 0)
                                    {

                                        FanucEvent e1 = new FanucEvent();
                                        e1.FREvent.Id = 80;
                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                        e1.FREvent.DateTime = DateTime.Now;
                                        e1.FREvent.AdditionalData.Add("e1", nCurrentPalletNumber.ToString());
                                        Save("Pallet change", e1, machine.Id);


                                        logger.Information("Pallet change: " + data.mcr_val);
                                        nPrevPalletNumber = nCurrentPalletNumber;

                                    }
                                }



                                //***************** Operator message read *****************//

                                if (!MachineLock)
                                {
                                    // Reads operator messages into opmsg; only the first entry,
                                    // msg1, is examined below.
                                    ret = Focas1.cnc_rdopmsg(Handle, 0, 262, opmsg);
                                    if (ret != Focas1.EW_OK)
                                    {
                                        logger.Error("Operator message " + ret);
                                        if (ret < 0)
                                            break;
                                    }
                                    else
                                    {
                                        // The code treats datano -1 as no message. Storing -1 as
                                        // the previous number lets the same message number be
                                        // reported again when it reappears later.
                                        if (opmsg.msg1.datano != -1)
                                        {
                                            curOPDataNum = opmsg.msg1.datano;
                                            if (prvOPDataNum != curOPDataNum)
                                            {
                                                FanucEvent e1 = new FanucEvent();
                                                e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                e1.FREvent.Id = LWRawEvents.OPERATOR_MESSAGE;
                                                e1.FREvent.DateTime = DateTime.Now;
                                                e1.FREvent.AdditionalData.Add("datano", opmsg.msg1.datano.ToString());
                                                e1.FREvent.AdditionalData.Add("type", opmsg.msg1.type.ToString());
                                                e1.FREvent.AdditionalData.Add("char_num", opmsg.msg1.char_num.ToString());
                                                e1.FREvent.AdditionalData.Add("data", opmsg.msg1.data.ToString());
                                                Save("operator message", e1, machine.Id);
                                                prvOPDataNum = curOPDataNum;
                                            }
                                        }
                                        else { prvOPDataNum = opmsg.msg1.datano; }

                                    }
                                }
                                //***************** ALARM status read *****************//
                                if (!MachineLock)
                                {
                                    // An alarm event is raised only when the alarm bitmap goes
                                    // from zero to nonzero. Further alarm bits that appear while
                                    // one is already active do not trigger new reads until the
                                    // bitmap has returned to zero.
                                    ret = Focas1.cnc_alarm(Handle, almStatus);
                                    if (ret != Focas1.EW_OK)
                                    {
                                        if (ret < 0)
                                            break;
                                    }
                                    else
                                    {
                                        bCurrentErrorSignalStatus = (almStatus.data != 0);
                                        if (bPrevErrorSignalStatus != bCurrentErrorSignalStatus)
                                        {
                                            bPrevErrorSignalStatus = bCurrentErrorSignalStatus;


                                            if (bCurrentErrorSignalStatus)
                                            {
                                                bitArray = new BitArray(new int[] { almStatus.data });
                                                Int16 alarmNo = 1;
                                                // Each set bit i is passed as an alarm type with a
                                                // count of one. Example: data 5 (binary 101) reads
                                                // types 0 and 2, and each successful read saves one
                                                // event.
                                                for (int i = 0; i < bitArray.Count; i++)
                                                {
                                                    if (bitArray[i])
                                                    {
                                                        // A negative return here ends only this bit loop,
                                                        // not polling; a positive one just skips that bit.
                                                        ret = Focas1.cnc_rdalmmsg(Handle, (Int16)i, ref alarmNo, alarms);
                                                        if (ret == Focas1.EW_OK)
                                                        {
                                                            logger.Information("Alarm message " + almStatus.data);

                                                            FanucEvent e1 = new FanucEvent();
                                                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                            e1.FREvent.Id = 113;
                                                            e1.FREvent.data = "113";

                                                            e1.FREvent.AdditionalData.Add("info", alarms.msg1.alm_no.ToString());
                                                            e1.FREvent.AdditionalData.Add("info1", alarms.msg1.alm_msg);
                                                            Save("Alarm message", e1, machine.Id);
                                                        }
                                                        else
                                                        { if (ret < 0) break; }
                                                    }
                                                }
                                            }
                                        }
                                        // This pause runs only when the alarm read succeeded, and
                                        // it sets the basic polling rate while the machine is
                                        // unlocked.
                                        Thread.Sleep(settings.PoolingInterval);
                                    }
                                }
                                //***************** Get STATUS info *****************//
                                if (!MachineLock)
                                {
                                    ret = Focas1.pmc_rdpmcrng(Handle, 1, 0, 3, 3, 10, data1);// function for finding cnc mode (AUTO/MDI/JOG)
                                    if (ret != Focas1.EW_OK)
                                    {
                                        throw new Exception("Error in reading CNC mode(F3). Error Code: " + ret);

                                    }

                                    // Mode is taken from F3. With bits 4 and 5 both clear, bit 3
                                    // gives mode 0, otherwise bit 6 gives mode 1, otherwise mode
                                    // 2. Either of bits 4 or 5 set gives mode 3, which the code
                                    // reports as auto mode. Example: byte 0x20 sets bit 5, so the
                                    // mode is 3.
                                    bitWithValue = new BitArray(new int[] { data1.idata[0] });

                                    if (!bitWithValue[5] && !bitWithValue[4])
                                    {
                                        if (bitWithValue[3] == true)
                                            status.currentMode = 0;
                                        else if (bitWithValue[6] == true)
                                            status.currentMode = 1;
                                        else
                                            status.currentMode = 2;
                                    }
                                    else
                                        status.currentMode = 3;

                                    // A mode change saves a MODE event. Entering or leaving mode 3
                                    // also saves an AUTO_MODE event with 1 or 0.
                                    if (status.previousMode != status.currentMode)
                                    {
                                        FanucEvent e1 = new FanucEvent();
                                        e1.FREvent.Id = LWRawEvents.MODE;
                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                        e1.FREvent.data = status.currentMode.ToString();
                                        Save("Read PMC parameter F3", e1, machine.Id);
                                        if (status.previousMode != 3 && status.currentMode == 3)
                                        {
                                            e1 = new FanucEvent();
                                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                            e1.FREvent.Id = LWRawEvents.AUTO_MODE;
                                            e1.FREvent.data = "1";
                                            Save("Auto mode", e1, machine.Id);
                                        }

                                        if (status.previousMode == 3 && status.currentMode != 3)
                                        {
                                            e1 = new FanucEvent();
                                            e1.FREvent.Id = LWRawEvents.AUTO_MODE;
                                            e1.FREvent.data = "0";

                                            Save("Auto mode", e1, machine.Id);
                                        }
                                        LastThreadUpdate = DateTime.Now;
                                        status.previousMode = status.currentMode;
                                    }

                                    // Outside mode 3, the rest of the pass is skipped. Cycle,
                                    // cycle-end, spindle, stop, tool and override reads therefore
                                    // run only in auto mode.
                                    if (status.currentMode != 3)
                                    {
                                        Thread.Sleep(settings.PoolingInterval);
                                        continue;
                                    }
                                }

                                // Reads cycle start staus to get to modify ststus accordingly
                                if (!MachineLock)
                                {
                                    // Options other than 4 take cycle start from F0. Option 4
                                    // reads the cycle-end macro instead and treats a value of 0 as
                                    // running.
                                    if (settings.CycleEndOption != 4)
                                    {

                                        ret = Focas1.pmc_rdpmcrng(Handle, 1, 0, 0, 0, 10, data1);
                                        if (ret != Focas1.EW_OK)
                                        {
                                            throw new Exception("Error in reading Cycle Start status(F0). Error: " + ret);
                                        }
                                        bitWithValue = new BitArray(new int[] { data1.idata[0] });
                                        // Cycle start is 0 when F0 bit 7 is clear and at least one
                                        // of bits 4 and 5 is clear, and 1 otherwise. Example: byte
                                        // 0x30 (bits 4 and 5) gives 1, and byte 0x10 gives 0.
                                        if (bitWithValue[7] == false && (bitWithValue[5] == false || bitWithValue[4] == false))
                                        {
                                            status.CurrentCycleStartStatus = 0;
                                        }
                                        else
                                        {
                                            status.CurrentCycleStartStatus = 1;
                                        }
                                    }
                                    else
                                    {
                                        ret = Focas1.cnc_rdmacro(Handle, (Int16)settings.MacroForCycleEnd.Number, 10, data);
                                        if (ret != 0)
                                        {
                                            throw new Exception("Error in reading Cycle Start status (Macro). Error: " + ret);
                                        }
                                        status.CurrentCycleStartStatus = data.mcr_val == 0 ? 1 : 0;
                                    }

                                    // bCycleStarted makes the start event fire once per cycle, and
                                    // the cycle-end paths clear it. It is set before the ignore
                                    // check, so the stop, optional-stop and tool reads also run
                                    // during ignored programs.
                                    if (!bCycleStarted && status.CurrentCycleStartStatus == 1)
                                    {
                                        ret = Focas1.cnc_rdprgnum(Handle, progNumCurrent);
                                        if (ret != Focas1.EW_OK)
                                        {
                                            programNumber = 0;
                                        }
                                        else { programNumber = progNumCurrent.data; }

                                        bCycleStarted = true;


                                        if (!settings.ProgramNumbersToIgnoreWithinCycle.Contains((char)progNumCurrent.data))//Cycle starts
                                        {
                                            isIgnoreProgram = false;
                                            programNumber = progNumCurrent.data;
                                            status.IsCycleStarted = 1;
                                            bCycleStarted = true;
                                            FanucEvent e1 = new FanucEvent();
                                            e1.FREvent.Id = LWRawEvents.CYCLE;
                                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                            e1.FREvent.data = status.IsCycleStarted.ToString();
                                            e1.FREvent.AdditionalData.Add("ProgramNumber", programNumber.ToString());
                                            if (settings.CycleEndOption != 4)
                                            {
                                                Save("Read Cycle Start status from F0", e1, machine.Id);
                                            }
                                            else
                                            {
                                                Save("Read Cycle Start status from Macro " + settings.MacroForCycleEnd.Address, e1, machine.Id);
                                            }

                                            // A cycle start cancels a pending idle lock, because
                                            // the machine is working again.
                                            if (timerStart)
                                            {
                                                StopTimerAndCancelLock("Cycle start detected");
                                            }
                                            // The same parameter read serves as the part count in
                                            // the cycle-end cases below.
                                            ret = Focas1.cnc_rdparam(Handle, 6711, 0, 8, bufWithPartCount);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                logger.Error("Part count " + ret);
                                                if (ret < 0)
                                                    break;
                                            }
                                            else
                                            {
                                                prevPartCount = bufWithPartCount.rdata.prm_val;
                                            }

                                        }
                                        else { isIgnoreProgram = true; }
                                    }

                                    // Stored for reference only; the start edge above is detected
                                    // through bCycleStarted, not through this previous value.
                                    status.PreviousCycleStartStatus = status.CurrentCycleStartStatus;
                                }


                                // CycleEndOption selects the cycle-end source: 1 is F0, 2 is F9, 3
                                // is an R address, 4 is a macro, 5 is a part-count change and 6 is
                                // a macro holding the part count. Cases 1 to 4 look for a 0 to 1
                                // edge, while 5 and 6 compare part counts. Any other value skips
                                // this switch.
                                switch (settings.CycleEndOption)
                                {
                                    case 5:
                                        if (!MachineLock)
                                        {
                                            ret = Focas1.cnc_rdparam(Handle, 6711, 0, 8, bufWithPartCount);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                throw new Exception("Error in reading part count. Error: " + ret);
                                            }

                                            status.CurrentPartCount = bufWithPartCount.rdata.prm_val;
                                            // Any change in the part count, up or down, counts as
                                            // a cycle end.
                                            if (status.PreviousPartCount != status.CurrentPartCount)
                                            {
                                                ret = Focas1.cnc_rdprgnum(Handle, progNumCurrent);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading program number. Error: " + ret);
                                                }
                                                nCount = progNumCurrent.data;
                                                // Option 5 compares the whole ignore setting with
                                                // the program number as text, so only a setting that
                                                // holds exactly that one number matches.
                                                if (settings.ProgramNumbersToIgnoreWithinCycle != progNumCurrent.data.ToString())//Cycle Ends
                                                {
                                                    bCycleStarted = false;
                                                    if (isIgnoreProgram == false)
                                                    {
                                                        status.CurrentSpindleStatus = 0;
                                                        status.PreviousSpindleStatus = 0;
                                                        FanucEvent e1 = new FanucEvent();
                                                        e1.FREvent.data = "0";
                                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                        e1.FREvent.Id = LWRawEvents.CYCLE;
                                                        e1.FREvent.DateTime = DateTime.Now;
                                                        e1.FREvent.AdditionalData.Add("PartCount", status.CurrentPartCount.ToString());
                                                        status.PreviousPartCount = status.CurrentPartCount;
                                                        e1.FREvent.AdditionalData.Add("ProgramNumber", nCount.ToString());
                                                        Save("Read Cycle end status from F0", e1, machine.Id);
                                                        // Reset timer and cancel any running lock logic
                                                        if (timerStart)
                                                        {
                                                            StopTimerAndCancelLock("Cycle end case 5");
                                                        }

                                                        // A new idle timer starts only when locking is
                                                        // enabled in the settings and for the machine, no
                                                        // timer is pending, and skip-cycle is off. The same
                                                        // test guards the other timer starts, except in
                                                        // option 4.
                                                        if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                                        {
                                                            StartTimer();
                                                            logger.Information("Timer started at cycle end (5)");
                                                        }
                                                    }

                                                }
                                            }

                                        }
                                        break;
                                    case 6: // MACRO status  is for Siemens programs where previous part count is not updated after resetting entities
                                        if (!MachineLock)
                                        {
                                            ret = Focas1.cnc_rdmacro(Handle, (Int16)settings.ParameterForCycleEnd.Number, 10, data);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                // A negative code here breaks out of the switch
                                                // only, not the polling loop, and the part count
                                                // keeps its last value for the comparison below.
                                                logger.Error("Part count " + ret);
                                                if (ret < 0)
                                                    break;
                                            }
                                            else
                                            {
                                                // Example: an mcr_val of 12345 with dec_val 2
                                                // becomes the text 123.45, and the part count
                                                // becomes 123.
                                                strData = data.mcr_val.ToString();
                                                decimalPos = strData.Length - data.dec_val;
                                                strData = strData.Insert(decimalPos, ".");
                                                Double.TryParse(strData, out tempf);
                                                tempVal = (int)tempf;


                                                status.CurrentPartCount = (int)tempVal;

                                            }

                                            if (status.PreviousPartCount != status.CurrentPartCount)
                                            {
                                                ret = Focas1.cnc_rdprgnum(Handle, progNumCurrent);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    logger.Error("Program number within Cycle " + ret);
                                                    if (ret < 0)
                                                        break;
                                                }
                                                else
                                                {
                                                    nCount = progNumCurrent.data;
                                                }

                                                // Option 6 matches the program number text anywhere
                                                // inside the ignore setting, so one setting string
                                                // can hold several numbers.
                                                if (settings.ProgramNumbersToIgnoreWithinCycle.Contains(progNumCurrent.data.ToString()))
                                                {
                                                    logger.Information("Program number ignored on within cycle " + progNumCurrent.data.ToString());
                                                }
                                                else
                                                {
                                                    // strData1 keeps the text before the decimal point,
                                                    // and this text, not the int value, is sent as
                                                    // PartCount. When strData has no point, strData1
                                                    // keeps whatever it held before.
                                                    if (strData.Contains("."))
                                                    {
                                                        strData1 = strData.Substring(0, strData.IndexOf('.'));
                                                        logger.Information("macro val: " + strData1);
                                                    }

                                                    bCycleStarted = false;


                                                    status.CurrentSpindleStatus = 0;
                                                    status.PreviousSpindleStatus = 0;
                                                    FanucEvent e1 = new FanucEvent();
                                                    e1.FREvent.data = "0";
                                                    e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                    e1.FREvent.Id = LWRawEvents.CYCLE;
                                                    e1.FREvent.DateTime = DateTime.Now;
                                                    e1.FREvent.AdditionalData.Add("PartCount", strData1.ToString());
                                                    status.PreviousPartCount = status.CurrentPartCount;
                                                    e1.FREvent.AdditionalData.Add("ProgramNumber", nCount.ToString());
                                                    Save("Read Cycle end status from F0", e1, machine.Id);
                                                    // Reset timer and cancel any running lock logic
                                                    if (timerStart)
                                                    {
                                                        StopTimerAndCancelLock("Cycle end case 6 reset");
                                                    }
                                                    if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                                    {
                                                        StartTimer();
                                                        logger.Information("Timer started at cycle end (6)");
                                                        time_logger.Information("Timer started at cycle end " + DateTime.Now.ToString());
                                                    }

                                                }


                                            }
                                        }
                                        break;
                                    case 1:
                                        if (!MachineLock)
                                        {
                                            ret = Focas1.pmc_rdpmcrng(Handle, 1, 0, 0, 0, 10, data1);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                throw new Exception("Error in reading cycle end (Option 1) (F0): " + ret);
                                            }

                                            // Option 1 treats F0 with bits 7, 5 and 4 all clear as
                                            // cycle end. Example: byte 0x00 gives 1, and byte 0x80
                                            // gives 0.
                                            bitWithValue = new BitArray(new int[] { data1.idata[0] });
                                            if (bitWithValue[7] == false && bitWithValue[5] == false && bitWithValue[4] == false)
                                            {
                                                status.CurrentCycleEndStatus = 1;
                                            }
                                            else
                                            {
                                                status.CurrentCycleEndStatus = 0;
                                            }

                                            // Only the 0 to 1 edge ends a cycle, so the end state
                                            // has to read 0 on at least one poll before a new end
                                            // can be detected.
                                            if (status.PreviousCycleEndStatus == 0 && status.CurrentCycleEndStatus == 1)
                                            {
                                                ret = Focas1.cnc_rdparam(Handle, 6711, 0, 8, bufWithPartCount);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading part count: " + ret);
                                                }
                                                partCount = bufWithPartCount.rdata.prm_val;
                                                ret = Focas1.cnc_rdprgnum(Handle, progNumCurrent);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading program number: " + ret);
                                                }
                                                nCount = progNumCurrent.data;
                                                if (settings.ProgramNumbersToIgnoreWithinCycle == progNumCurrent.data.ToString())
                                                {
                                                    logger.Information("Program number ignored on within cycle " + progNumCurrent.data.ToString());
                                                    break;
                                                }
                                                else
                                                {
                                                    bCycleStarted = false;

                                                    if (isIgnoreProgram == false)
                                                    {
                                                        status.CurrentSpindleStatus = 0;
                                                        status.PreviousSpindleStatus = 0;
                                                        FanucEvent e1 = new FanucEvent();
                                                        e1.FREvent.data = "0";
                                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                        e1.FREvent.Id = LWRawEvents.CYCLE;
                                                        e1.FREvent.DateTime = DateTime.Now;
                                                        e1.FREvent.AdditionalData.Add("PartCount", partCount.ToString());
                                                        status.PreviousPartCount = status.CurrentPartCount;
                                                        e1.FREvent.AdditionalData.Add("ProgramNumber", nCount.ToString());
                                                        Save("Read Cycle end status from F0", e1, machine.Id);
                                                        // Reset timer and cancel any running lock logic
                                                        if (timerStart)
                                                        {
                                                            StopTimerAndCancelLock("Cycle end case 1 reset");
                                                        }
                                                        if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                                        {
                                                            StartTimer();
                                                            logger.Information("Timer started at cycle end (1)");
                                                            time_logger.Information("Timer started at cycle end " + DateTime.Now.ToString());
                                                        }

                                                    }
                                                    // Tool tracking restarts for the next cycle, so the
                                                    // first tool reading after this seeds prevToolNo
                                                    // instead of raising a change.
                                                    prevToolNo = -1;
                                                    currentToolNo = -1;
                                                }
                                            }
                                            status.PreviousCycleEndStatus = status.CurrentCycleEndStatus;
                                        }
                                        break;
                                    case 2:
                                        if (!MachineLock)
                                        {

                                            ret = Focas1.pmc_rdpmcrng(Handle, 1, 0, 9, 9, 10, data1);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                throw new Exception("Error in reading cycle end (Option 2) (F9): " + ret);
                                            }
                                            bitWithValue = new BitArray(new int[] { data1.idata[0] });
                                            // Option 2 treats F9 bits 4 and 5 both set as cycle
                                            // end. Example: byte 0x30 gives 1, and byte 0x10 gives
                                            // 0.
                                            if (bitWithValue[5] == true && bitWithValue[4] == true)
                                            {
                                                status.CurrentCycleEndStatus = 1;
                                            }
                                            else
                                            {
                                                status.CurrentCycleEndStatus = 0;
                                            }


                                            if (status.PreviousCycleEndStatus == 0 && status.CurrentCycleEndStatus == 1)
                                            {
                                                ret = Focas1.cnc_rdparam(Handle, 6711, 0, 8, bufWithPartCount);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading part count: " + ret);
                                                }
                                                partCount = bufWithPartCount.rdata.prm_val;
                                                ret = Focas1.cnc_rdprgnum(Handle, progNumCurrent);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading program number: " + ret);
                                                }
                                                nCount = progNumCurrent.data;
                                                if (settings.ProgramNumbersToIgnoreWithinCycle == progNumCurrent.data.ToString())
                                                {
                                                    logger.Information("Program number ignored on within cycle " + progNumCurrent.data.ToString());
                                                    break;
                                                }
                                                else
                                                {
                                                    bCycleStarted = false;

                                                    if (isIgnoreProgram == false)
                                                    {
                                                        status.CurrentSpindleStatus = 0;
                                                        status.PreviousSpindleStatus = 0;
                                                        FanucEvent e1 = new FanucEvent();
                                                        e1.FREvent.data = "0";
                                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                        e1.FREvent.Id = LWRawEvents.CYCLE;
                                                        e1.FREvent.DateTime = DateTime.Now;
                                                        e1.FREvent.AdditionalData.Add("PartCount", partCount.ToString());
                                                        e1.FREvent.AdditionalData.Add("ProgramNumber", nCount.ToString());
                                                        status.PreviousPartCount = status.CurrentPartCount;
                                                        Save("Read Cycle end status from F9", e1, machine.Id);
                                                        // Reset timer and cancel any running lock logic
                                                        if (timerStart)
                                                        {
                                                            StopTimerAndCancelLock("Cycle end case 2 reset");
                                                        }
                                                        if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                                        {
                                                            StartTimer();
                                                            logger.Information("Timer started at cycle end (2)");
                                                            time_logger.Information("Timer started at cycle end " + DateTime.Now.ToString());
                                                        }


                                                    }
                                                    prevToolNo = -1;
                                                    currentToolNo = -1;
                                                }
                                            }

                                            status.PreviousCycleEndStatus = status.CurrentCycleEndStatus;
                                        }
                                        break;
                                    case 3:

                                        if (!MachineLock)
                                        {
                                            // Option 3 reads an R address (address type 5) whose
                                            // number is ParameterForCycleEnd.Number.
                                            ret = Focas1.pmc_rdpmcrng(Handle, 5, 0, (UInt16)settings.ParameterForCycleEnd.Number,
                                                                    (UInt16)settings.ParameterForCycleEnd.Number, 8, data1);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                throw new Exception("Error in reading cycle end (Option 3): " + ret);
                                            }
                                            // With cycleEndDecimalParameter at 0 or more, only the
                                            // nMask bit counts; a negative value treats any
                                            // nonzero byte as cycle end. Example: with mask 8,
                                            // byte 0x0C gives 1 and byte 0x04 gives 0.
                                            if (settings.cycleEndDecimalParameter >= 0)
                                            {
                                                status.CurrentCycleEndStatus = ((data1.idata[0] & nMask) == nMask) ? 1 : 0;
                                            }
                                            else
                                            {
                                                status.CurrentCycleEndStatus = data1.idata[0] > 0 ? 1 : 0;
                                            }
                                            if (status.PreviousCycleEndStatus == 0 && status.CurrentCycleEndStatus == 1)
                                            {
                                                ret = Focas1.cnc_rdparam(Handle, 6711, 0, 8, bufWithPartCount);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading part count: " + ret);
                                                }
                                                partCount = bufWithPartCount.rdata.prm_val;
                                                ret = Focas1.cnc_rdprgnum(Handle, progNumCurrent);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading program number: " + ret);
                                                }
                                                nCount = progNumCurrent.data;
                                                if (settings.ProgramNumbersToIgnoreWithinCycle == progNumCurrent.data.ToString())
                                                {
                                                    logger.Information("Program number ignored on within cycle " + progNumCurrent.data.ToString());
                                                    break;
                                                }
                                                else
                                                {
                                                    bCycleStarted = false;
                                                    
                                                    if (isIgnoreProgram == false)
                                                    {
                                                        status.CurrentSpindleStatus = 0;
                                                        status.PreviousSpindleStatus = 0;
                                                        FanucEvent e1 = new FanucEvent();
                                                        e1.FREvent.data = "0";
                                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                        e1.FREvent.Id = LWRawEvents.CYCLE;
                                                        e1.FREvent.DateTime = DateTime.Now;
                                                        e1.FREvent.AdditionalData.Add("PartCount", partCount.ToString());
                                                        status.PreviousPartCount = status.CurrentPartCount;
                                                        e1.FREvent.AdditionalData.Add("ProgramNumber", nCount.ToString());
                                                        Save("Read Cycle end status from R", e1, machine.Id);
                                                        // Reset timer and cancel any running lock logic
                                                        if (timerStart)
                                                        {
                                                            StopTimerAndCancelLock("Cycle end case 3 reset");
                                                        }
                                                        if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                                        {
                                                            StartTimer();
                                                            logger.Information("Timer started at cycle end (3)");
                                                        }
                                                    }
                                                }
                                                prevToolNo = -1;
                                                currentToolNo = -1;
                                            }
                                            status.PreviousCycleEndStatus = status.CurrentCycleEndStatus;
                                        }
                                        break;
                                    case 4:
                                        if (!MachineLock)
                                        {
                                            ret = Focas1.cnc_rdmacro(Handle, (Int16)settings.MacroForCycleEnd.Number, 10, data);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                throw new Exception("Error in reading cycle end (Option 4): " + ret);
                                            }
                                            // Option 4 counts any positive macro value as cycle
                                            // end, which matches its cycle-start reading, where 0
                                            // means running.
                                            status.CurrentCycleEndStatus = data.mcr_val > 0 ? 1 : 0;
                                            if (status.PreviousCycleEndStatus == 0 && status.CurrentCycleEndStatus == 1)
                                            {
                                                ret = Focas1.cnc_rdparam(Handle, 6711, 0, 8, bufWithPartCount);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading part count: " + ret);
                                                }
                                                partCount = bufWithPartCount.rdata.prm_val;
                                                ret = Focas1.cnc_rdprgnum(Handle, progNumCurrent);
                                                if (ret != Focas1.EW_OK)
                                                {
                                                    throw new Exception("Error reading program number: " + ret);
                                                }
                                                nCount = progNumCurrent.data;
                                                if (settings.ProgramNumbersToIgnoreWithinCycle == progNumCurrent.data.ToString())
                                                {
                                                    logger.Information("Program number ignored on within cycle " + progNumCurrent.data.ToString());
                                                    break;
                                                }
                                                else
                                                {
                                                    bCycleStarted = false;

                                                    if (isIgnoreProgram == false)
                                                    {
                                                        status.CurrentSpindleStatus = 0;
                                                        status.PreviousSpindleStatus = 0;
                                                        FanucEvent e1 = new FanucEvent();
                                                        e1.FREvent.data = "0";
                                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                        e1.FREvent.Id = LWRawEvents.CYCLE;
                                                        e1.FREvent.DateTime = DateTime.Now;
                                                        e1.FREvent.AdditionalData.Add("PartCount", partCount.ToString());
                                                        status.PreviousPartCount = status.CurrentPartCount;
                                                        e1.FREvent.AdditionalData.Add("ProgramNumber", nCount.ToString());
                                                        Save("Read Cycle end status from Macro", e1, machine.Id);
                                                        // Reset timer and cancel any running lock logic
                                                        if (timerStart)
                                                        {
                                                            StopTimerAndCancelLock("Cycle end case 4 reset");
                                                        }
                                                        // Option 4 checks only the settings flag before
                                                        // starting the timer; it does not check the machine
                                                        // flag, a pending timer or skip-cycle.
                                                        if (settings.LockingOfMachineControlPanelRequired)
                                                        {
                                                            StartTimer();
                                                            logger.Information("Timer started at cycle end (4)");
                                                        }
                                                    }
                                                    prevToolNo = -1;
                                                    currentToolNo = -1;
                                                }
                                            }
                                            status.PreviousCycleEndStatus = status.CurrentCycleEndStatus;
                                        }
                                        break;
                                }

                                // Shared cycle-end reporting after the switch, run when the stored
                                // end state still shows a 0 to 1 edge. The case bodies copy
                                // Current to Previous when they finish, so whether this block runs
                                // depends on how the switch was left.
                                if (status.PreviousCycleEndStatus == 0 && status.CurrentCycleEndStatus == 1 && !MachineLock)
                                {
                                    status.IsCycleStarted = 0;
                                    bCycleStarted = false;
                                    FanucEvent e1 = new FanucEvent();
                                    e1.FREvent.Id = LWRawEvents.CYCLE;
                                    e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                    e1.FREvent.data = status.IsCycleStarted.ToString();
                                    // The program number and part count come from the last reads
                                    // into these buffers, whether in this pass or an earlier one.
                                    e1.FREvent.AdditionalData.Add("ProgramNumber", progNumCurrent.data.ToString());
                                    e1.FREvent.AdditionalData.Add("PartCount", bufWithPartCount.rdata.prm_val.ToString());
                                    // Option 6 has no text of its own and falls through to the
                                    // default text.
                                    string savedStatus = settings.CycleEndOption switch
                                    {
                                        1 => "Read Cycle end status from F0",
                                        2 => "Read Cycle end status from F9",
                                        3 => "Read Cycle end status from " + settings.ParameterForCycleEnd.Address,
                                        4 => "Read Cycle end status from " + settings.MacroForCycleEnd.Address,
                                        5 => "Read Cycle end on part count change",
                                        _ => "Read Cycle end status"
                                    };
                                    Save(savedStatus, e1, machine.Id);
                                    LastThreadUpdate = DateTime.Now;
                                    // Reset timer and cancel any running lock logic
                                    if (timerStart)
                                    {
                                        StopTimerAndCancelLock("Cycle end status block reset");
                                    }
                                    if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                    {
                                        StartTimer();
                                        logger.Information("Timer started at cycle end (status block)");
                                    }
                                }


                                // Copied again for every option, so the edge handled above is
                                // reported at most once.
                                status.PreviousCycleEndStatus = status.CurrentCycleEndStatus;

                                if (!MachineLock)
                                {
                                    // Check spindle on or off
                                    ret = Focas1.pmc_rdpmcrng(Handle, 0, 0, 70, 70, 10, data1);
                                    if (ret != Focas1.EW_OK)
                                    {
                                        throw new Exception("Error in reading spindle status (G70). Error Code: " + ret);

                                    }

                                    // The spindle counts as on when G70 bit 4 or bit 5 is set.
                                    // Example: byte 0x10 gives 1, and byte 0x00 gives 0.
                                    bitWithValue = new BitArray(new int[] { data1.idata[0] });
                                    status.CurrentSpindleStatus = (bitWithValue[5] == false && bitWithValue[4] == false) ? 0 : 1;
                                    if (status.PreviousSpindleStatus != status.CurrentSpindleStatus)
                                    {

                                        // Spindle on counts as activity and cancels any pending
                                        // idle lock. Spindle off restarts the idle timer under the
                                        // same conditions as a cycle end.
                                        if (status.CurrentSpindleStatus == 1)
                                        {
                                            FanucEvent e1 = new FanucEvent();
                                            e1.FREvent.Id = LWRawEvents.SPINDLE;
                                            e1.FREvent.data = "1";
                                            Save("Read Spindle status (G70)", e1, machine.Id);
                                            // Spindle ON — reset timer so lock only fires after machine goes idle again
                                            LastThreadUpdate = DateTime.Now;
                                            if (timerStart)
                                            {
                                                StopTimerAndCancelLock("Spindle ON");
                                            }
                                        }
                                        else
                                        {
                                            FanucEvent e1 = new FanucEvent();
                                            e1.FREvent.Id = LWRawEvents.SPINDLE;
                                            e1.FREvent.data = "0";
                                            Save("Read Spindle status (G70)", e1, machine.Id);
                                            // These ids are copied before a timer can start from
                                            // here, so a lock that follows this spindle-off
                                            // carries this machine's ids.
                                            machineId = machine.Id;
                                            deviceId = machine.DeviceSerialNumber;
                                            if (timerStart)
                                            {
                                                StopTimerAndCancelLock("Spindle OFF reset before new timer");
                                            }
                                            // Spindle OFF — start idle timer to detect long idle
                                            if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                            {

                                                StartTimer();
                                                logger.Information("Timer started for spindle off @ " + DateTime.Now.ToString());
                                                time_logger.Information("Timer started for spindle off @ " + DateTime.Now.ToString());
                                            }
                                        }
                                    }
                                    status.PreviousSpindleStatus = status.CurrentSpindleStatus;
                                }

                                //************************ Read programmed stop status ****************************//
                                // Check if cycle STOP is enabled
                                if (bCycleStarted && !MachineLock)
                                {
                                    // The programmed stop is read only during a cycle, from F9 bit
                                    // 7, and reported on its rising edge while the spindle is on.
                                    ret = Focas1.pmc_rdpmcrng(Handle, 1, 0, 9, 9, 10, data1);
                                    if (ret != Focas1.EW_OK)
                                    {
                                        if (ret < 0)
                                            break;
                                    }
                                    else
                                    {
                                        bitWithValue = new BitArray(new int[] { data1.idata[0] });
                                        bCurrentProgrammedStopStatus = bitWithValue[7];
                                        if (bPrevProgrammedStopStatus == false && bCurrentProgrammedStopStatus == true && status.CurrentSpindleStatus == 1)
                                        {
                                            ret = Focas1.cnc_rdmacro(Handle, (Int16)settings.MacroVariableForIdleReason.Number, 10, data);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                if (ret < 0)
                                                    break;

                                            }
                                            // When there is no reason value, or dec_val is -1, the
                                            // fixed code 9914 is used; otherwise the macro value
                                            // is scaled by dec_val. Example: an mcr_val of 2500
                                            // with dec_val 2 gives 25.00 and a reason of 25, while
                                            // dec_val 0 parses 2500 as it is.
                                            if (data.mcr_val == 0 || data.dec_val == -1)
                                            {
                                                tempVal = 9914;
                                            }
                                            else
                                            {
                                                strData = data.mcr_val.ToString();
                                                if (data.dec_val > 0)
                                                {
                                                    decimalPos = strData.Length - data.dec_val;
                                                    strData = strData.Insert(decimalPos, ".");

                                                    Double.TryParse(strData, out tempf);
                                                    tempVal = (int)tempf;
                                                }
                                                else
                                                {
                                                    Double.TryParse(strData, out tempf);
                                                    tempVal = (int)tempf;
                                                }
                                            }
                                            logger.Information("Programmed stop reason " + tempVal.ToString());
                                            FanucEvent e1 = new FanucEvent();
                                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                            e1.FREvent.Id = LWRawEvents.PROGRAMMED_STOP;
                                            e1.FREvent.DateTime = DateTime.Now;
                                            e1.FREvent.AdditionalData.Add("e1", tempVal.ToString());
                                            e1.FREvent.AdditionalData.Add("e3", "1");
                                            Save("Programmed stop", e1, machine.Id);
                                            // Any pending timer is reset and a fresh one started,
                                            // so the lock threshold counts from this stop.
                                            if (timerStart)
                                            {
                                                StopTimerAndCancelLock("Programmed stop reset");
                                            }
                                            if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                            {
                                                StartTimer();
                                                logger.Information("Timer started for programmed stop");
                                            }
                                            LastThreadUpdate = DateTime.Now;
                                        }
                                        bPrevProgrammedStopStatus = bCurrentProgrammedStopStatus;
                                    }

                                }


                                //************************ Read optional stop status ****************************//
                                // Check if cycle optional stop is enabled
                                if (bCycleStarted && settings.MonitorOptionalStop && !MachineLock)
                                {
                                    // The optional stop uses F9 bit 6 and the same reason macro,
                                    // with 9915 as its fallback. It is read only when
                                    // MonitorOptionalStop is set.
                                    ret = Focas1.pmc_rdpmcrng(Handle, 1, 0, 9, 9, 10, data1);
                                    if (ret != Focas1.EW_OK)
                                    {
                                        if (ret < 0)
                                            break;
                                    }
                                    else
                                    {
                                        bitWithValue = new BitArray(new int[] { data1.idata[0] });
                                        bCurrentOptionalStopStatus = bitWithValue[6];
                                        if (bPrevOptionalStopStatus == false && bCurrentOptionalStopStatus == true && status.CurrentSpindleStatus == 1)
                                        {
                                            ret = Focas1.cnc_rdmacro(Handle, (Int16)settings.MacroVariableForIdleReason.Number, 10, data);
                                            if (ret != Focas1.EW_OK)
                                            {
                                                if (ret < 0)
                                                    break;
                                            }

                                            if (data.mcr_val == 0 || data.dec_val == -1)
                                            {
                                                tempVal = 9915;
                                            }
                                            else
                                            {
                                                strData = data.mcr_val.ToString();
                                                if (data.dec_val > 0)
                                                {
                                                    decimalPos = strData.Length - data.dec_val;
                                                    strData = strData.Insert(decimalPos, ".");
                                                    Double.TryParse(strData, out tempf);
                                                    tempVal = (int)tempf;
                                                }
                                                else
                                                {
                                                    Double.TryParse(strData, out tempf);
                                                    tempVal = (int)tempf;
                                                }
                                            }
                                            logger.Information("Optional stop reason " + tempVal.ToString());
                                            FanucEvent e1 = new FanucEvent();
                                            e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                            e1.FREvent.Id = LWRawEvents.OPTIONAL_STOP;
                                            e1.FREvent.DateTime = DateTime.Now;
                                            e1.FREvent.AdditionalData.Add("e1", tempVal.ToString());
                                            e1.FREvent.AdditionalData.Add("e3", "2");
                                            Save("OPTIONAL Stop", e1, machine.Id);
                                            if (timerStart)
                                            {
                                                StopTimerAndCancelLock("Optional stop reset");
                                            }
                                            if (settings.LockingOfMachineControlPanelRequired && machine.LockMachineContolPanel && !timerStart && !skipCycle)
                                            {
                                                StartTimer();
                                                logger.Information("Timer started for optional stop");
                                            }
                                            LastThreadUpdate = DateTime.Now;
                                        }
                                        bPrevOptionalStopStatus = bCurrentOptionalStopStatus;
                                    }

                                }
                                //************************ Read Tool IDs *************************//////
                                if (bCycleStarted && !MachineLock)
                                {
                                    // The modal aux value read with 108 is used as the tool
                                    // number. A change saves the tool that was in use before it,
                                    // under the info key.
                                    ret = Focas1.cnc_modal(Handle, 108, 1, modalData);
                                    if (ret != Focas1.EW_OK)
                                    {

                                        logger.Error("Tool change " + ret);
                                        if (ret < 0)
                                            break;
                                    }
                                    { currentToolNo = int.Parse(modalData.aux.aux_data.ToString()); }
                                    if (prevToolNo == -1)
                                        prevToolNo = currentToolNo;
                                    else if (prevToolNo != currentToolNo)
                                    {
                                        FanucEvent e1 = new FanucEvent();
                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                        e1.FREvent.Id = LWRawEvents.TOOL_CHANGE;
                                        e1.FREvent.DateTime = DateTime.Now;
                                        e1.FREvent.AdditionalData.Add("info", prevToolNo.ToString());
                                        Save("tool change", e1, machine.Id);
                                        prevToolNo = currentToolNo;
                                    }

                                }

                                if (!MachineLock)
                                {
                                    // Spindle override: the G30 byte is taken as the override
                                    // percent, and the modal aux value read with 107 as the
                                    // programmed speed. Example: 80 and 1000 give an info value of
                                    // 800.
                                    ret = Focas1.pmc_rdpmcrng(Handle, 0, 0, 30, 30, 10, data1);
                                    if (ret != Focas1.EW_OK)
                                    {
                                        if (ret < 0)
                                            break;
                                    }
                                    else
                                    {
                                        ret = Focas1.cnc_modal(Handle, 107, 1, modalData);
                                        if (ret != Focas1.EW_OK)
                                        {
                                            if (ret < 0)
                                                break;
                                        }
                                        else
                                        {
                                            nCurrentSSOSwitchPos = int.Parse(data1.idata[0].ToString());
                                            nCurrentProgrammedSpindleSpeed = int.Parse(modalData.aux.aux_data.ToString());
                                            // An event is sent when either the switch or the
                                            // programmed value changes, and both previous values
                                            // are updated together.
                                            if (nCurrentSSOSwitchPos != nPrevSSOSwitchPos ||
                                              nCurrentProgrammedSpindleSpeed != nPrevProgrammedSpindleSpeed)
                                            {
                                                nPrevSSOSwitchPos = nCurrentSSOSwitchPos;
                                                nPrevProgrammedSpindleSpeed = nCurrentProgrammedSpindleSpeed;
                                                FanucEvent e1 = new FanucEvent();
                                                e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                                e1.FREvent.Id = LWRawEvents.SPINDLE_SPEED_OVERRIDE;
                                                e1.FREvent.DateTime = DateTime.Now;

                                                dValue = ((double.Parse(nCurrentSSOSwitchPos.ToString()) / 100) * nCurrentProgrammedSpindleSpeed);

                                                e1.FREvent.AdditionalData.Add("info", dValue.ToString());
                                                e1.FREvent.AdditionalData.Add("CurrentFROPosition", nCurrentSSOSwitchPos.ToString());
                                                e1.FREvent.AdditionalData.Add("CurrentProgrammedSpindleSpeed", modalData.aux.aux_data.ToString());
                                                Save("Spindle speed override", e1, machine.Id);
                                                LastThreadUpdate = DateTime.Now;
                                            }
                                        }
                                    }
                                }

                                if (!MachineLock)
                                {
                                    ret = Focas1.pmc_rdpmcrng(Handle, 0, 0, 12, 12, 10, data1); //FRO Switch position
                                    if (ret != Focas1.EW_OK)
                                    {
                                        if (ret < 0)
                                            break;
                                        // After a positive error code, continue starts the next
                                        // inner pass. Only the feed-rate step is skipped, because
                                        // it is the last one in the pass.
                                        continue;
                                    }
                                    ret = Focas1.cnc_modal(Handle, 103, 1, modalData);  //Programmed feedrate
                                    if (ret != Focas1.EW_OK)
                                    {
                                        if (ret < 0)
                                            break;
                                        continue;
                                    }
                                    // The switch byte is mapped to a percent. A positive value v
                                    // gives 255 - v, zero gives 0, and a negative value v gives
                                    // 256 + v. Example: 155 gives 100, and -101 gives 155.
                                    int offsetFRO = int.Parse(data1.idata[0].ToString());
                                    if (offsetFRO > 0)
                                    {
                                        nCurrentFROSwitchPos = 255 - offsetFRO;
                                    }
                                    else if (offsetFRO == 0)
                                    {
                                        nCurrentFROSwitchPos = 0;
                                    }
                                    else
                                    {
                                        nCurrentFROSwitchPos = 256 + offsetFRO;
                                    }
                                    nCurrentProgrammedFeedrate = int.Parse(modalData.aux.aux_data.ToString());
                                    if (nPrevFROSwitchPos != nCurrentFROSwitchPos ||
                                      nPrevProgrammedFeedrate != nCurrentProgrammedFeedrate)
                                    {
                                        nPrevFROSwitchPos = nCurrentFROSwitchPos;
                                        nPrevProgrammedFeedrate = nCurrentProgrammedFeedrate;
                                        FanucEvent e1 = new FanucEvent();
                                        e1.FREvent.DeviceSerialNumber = machine.DeviceSerialNumber;
                                        e1.FREvent.Id = LWRawEvents.FEED_RATE_OVERRIDE;
                                        e1.FREvent.DateTime = DateTime.Now;
                                        // Example: a switch position of 100 and a programmed feed
                                        // of 2000 give an info value of 2000.
                                        dValue = ((double.Parse(nCurrentFROSwitchPos.ToString()) / 100) * nCurrentProgrammedFeedrate);
                                        e1.FREvent.AdditionalData.Add("info", dValue.ToString());
                                        e1.FREvent.AdditionalData.Add("CurrentFROPosition", nCurrentFROSwitchPos.ToString());
                                        e1.FREvent.AdditionalData.Add("CurrentProgrammedFeedrate", modalData.aux.aux_data.ToString());
                                        Save("FEED Rate override", e1, machine.Id);
                                        LastThreadUpdate = DateTime.Now;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error("Exception occurred. Message: " + e);
                        }

                        // Reached after a break out of the inner loop or an exception inside it.
                        // After a pause, the finally block frees the handle and the outer loop
                        // reconnects.
                        logger.Error("Connection lost: " + machine.DeviceSerialNumber);
                        Thread.Sleep(settings.PoolingInterval);
                    }
                    catch (Exception e)
                    {
                        logger.Error("Exception occurred. Message: " + e.Message);
                        // Rethrowing sends the error to the outermost catch, so the monitor task
                        // ends instead of reconnecting.
                        throw new Exception("Exception occurred. Message: " + e.Message);
                    }
                    finally
                    {
                        // Runs on every outer pass, including the continue after a failed connect.
                        Focas1.cnc_freelibhndl(Handle);
                    }
                    Thread.Sleep(settings.PoolingInterval);
                }
            }


            catch (Exception e)
            {
                logger.Error("Exception occurred. Message: " + e.Message);
            }
        }
        /// <summary>
        /// m_bCloseConnection ends the monitor loops. The three cancellations stop the MQTT task,
        /// the monitor and any running lock loop, and a cancelled lock loop writes the unlock value
        /// if it had locked the panel.
        /// </summary>
        public override void Stop()
        {
            try
            {

                m_bCloseConnection = true;
                base.Stop();

                _diCts.Cancel();
                _mqttCts.Cancel();
                _lockPanelCts?.Cancel();

            }
            catch (Exception e)
            {
                logger.Error("Error occurred while stopping the fanuc machine: " + e.Message);
            }
        }

        /// <summary>
        /// Stamps each event before it goes to the base connector. OccuredAt and EventOccuredAt get
        /// the current local time, EventOccuredAt as text in dd/MM/yyyy HH:mm:ss form. The
        /// machineId parameter hides the field of the same name, so each caller decides which id is
        /// stored.
        /// </summary>
        public void Save(string requestSent, FanucEvent fe, int machineId)
        {
            try
            {
                // FREvent is serialized before RequestSent and the times are set, so DataReceived
                // holds only the inner event's fields.
                fe.DataReceived = JsonSerializer.Serialize(fe.FREvent);
                fe.RequestSent = requestSent;
                fe.OccuredAt = DateTime.Now;

                fe.MachineId = machineId;
                fe.EventOccuredAt = fe.OccuredAt.ToString("dd/MM/yyyy HH:mm:ss");
                time_logger.Information("save method called");
                base.Save(fe);
                time_logger.Information("Data saved: " + fe.FREvent.Id.ToString() + " @ " + DateTime.Now.ToString());
                if (fe.FREvent.Id == 402) //Lock event
                {
                    time_logger.Information("Data saved " + fe.FREvent.Id.ToString() + " @ " + DateTime.Now.ToString());
                    SavedRawEvent = true;
                }
                if (fe.FREvent.Id == 403) //Unlock event
                {
                    time_logger.Information("Data saved " + fe.FREvent.Id.ToString() + " @ " + DateTime.Now.ToString());
                    SavedRawEvent = false;
                }
            }
            catch (Exception e)
            {
                logger.Error("error while saving data : " + e.Message);

            }
        }

        /// <summary>
        /// Payload of the &lt;serial&gt;/status topic. HandleMessageReceived reads it, and
        /// ConnectToMQTT publishes it once on connect with ReasonId 0.
        /// </summary>
        public class MachineLockData
        {
            public int ReasonId { get; set; }
            public DateTime DowntimeEnteredAt { get; set; }
            public bool IsDowntimeEntered { get; set; }
        }
        /// <summary>
        /// Payload of the &lt;serial&gt;/skipCycleStatus topic. IsIgnoreStarted sets skipCycle, and
        /// SkipCycleChangedAt is stored as DowntimeReasonEnteredAt.
        /// </summary>
        public class SkipCycleLockInfo
        {
            public int CycleTypeId { get; set; }
            public DateTime SkipCycleChangedAt { get; set; }
            public bool IsIgnoreStarted { get; set; }
        }
    }
}
