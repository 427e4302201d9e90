/*
 * Forwards locally stored machine events to a remote destination. The "SendEventTo" value in
 * appsettings.json picks the destination: an HTTP event hub reached through RestSharp, or an MQTT
 * broker reached through MQTTnet. Start builds a file logger, may launch a connector thread that
 * posts a start event and then sleeps in a loop (posting a heartbeat each minute in event-hub
 * mode), and launches one background task per machine flagged SendDataToServer. Each machine task
 * polls its own database folder for unsynced events, stamps them with the device serial number,
 * sends them and marks accepted ones through the repository. The HTTP senders share one session id
 * from GetSessionId, refreshed after failed responses, and Stop raises a shared flag, wakes the
 * sleeping connector thread and posts a stop event.
 */
using SolbeRa.Connect.Contracts;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.Extensions.Configuration;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.File;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SolbeRa.Connect.Service
{
    /// <summary>
    /// State shared across Start, StartMachine and Stop lives in instance fields, while the MQTT
    /// client, its options and the logger are static and so shared by every instance.
    /// </summary>
    public class CloudDataLogger: ICloudDataLogger
    {

        /// <summary>
        /// Read by the connector thread and by every machine loop on each pass, and set to true
        /// only by Stop; Start does not clear it.
        /// </summary>
        private bool stopThread = false;
        private string uniqueId =  null;
        /// <summary>
        /// Holds the events the connector thread sleeps on, so that Stop can set them and end a
        /// pending WaitOne early instead of waiting out the full interval.
        /// </summary>
        private List<ManualResetEvent> resetEvents;
        /// <summary>
        /// Set by Start and StartMachine before any task or thread that reads it is launched.
        /// </summary>
        private string dbPath;
        /// <summary>
        /// Used as the raw authorization header value; null before the first fetch and empty after
        /// a failed one, and both states make the next send fetch a new one.
        /// </summary>
        string sessionId = null;
        Thread SolbeRaConnectorThread;


        public IApplicationSettingsService _applicationSettingsService;
        public IMachineRepository _machineRepository;
        public IActivateRepository _activateRepository;
        /// <summary>
        /// Maps machine id to its running logger task and is used only to avoid a second task for
        /// the same machine; entries are never removed.
        /// </summary>
        private Dictionary<int, Task> coludlogger = new Dictionary<int, Task>();
        /// <summary>
        /// Created on the first MQTT publish and then reused by every machine task.
        /// </summary>
        static IMqttClient _client = null;      
        static MqttClientOptions _options = null;
        public IProcessedEventRepository _processedEventRepository;
        /// <summary>
        /// Assigned in Start, and the other methods use it without a null check, so Start has to
        /// run first.
        /// </summary>
        static ILogger logger;


        /// <summary>
        /// Only stores the dependencies; no thread, task or connection starts until Start.
        /// </summary>
        public CloudDataLogger(IActivateRepository activateRepository, IApplicationSettingsService applicationSettingsService , IMachineRepository machineRepository,  IProcessedEventRepository processedEventRepository) 
        {
            _applicationSettingsService = applicationSettingsService;
            _machineRepository = machineRepository;
            _activateRepository = activateRepository;
            _processedEventRepository = processedEventRepository;
        }


        public void Start()
        {
            try
            {
                // Fresh collections on each Start, so tasks from an earlier Start are no longer
                // tracked.
                resetEvents = new List<ManualResetEvent>();
                coludlogger = new Dictionary<int, Task>();

                dbPath = _applicationSettingsService.GetDatabasePath();
                var allMachines = _machineRepository.GetAll(dbPath, null);
                                 
               // Relative to the working directory; the file sinks below write into this folder,
               // and CreateDirectory does nothing if it already exists.
               System.IO.Directory.CreateDirectory("logs");

                // Loaded from the working directory, as every other method in this class does each
                // time it needs a setting.
                var appsettings = new ConfigurationBuilder().AddJsonFile($"appsettings.json").Build();               
                var SendEventTo = appsettings.GetValue<string>("SendEventTo");
                // Only the exact string "SolberaEventHub" selects the event hub log file, and any
                // other or missing value selects the mqtt one; both roll at 26214400 bytes (25
                // MiB) and keep at most 5 files.
                if (SendEventTo == "SolberaEventHub")
                {
                    logger = new LoggerConfiguration()
              .MinimumLevel.Debug()
              .Enrich.WithProperty("SourceContext", "eventhub")
              .WriteTo.File("logs/EventHub_thread.log",rollingInterval: RollingInterval.Infinite,fileSizeLimitBytes:26214400,rollOnFileSizeLimit:true,
              outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
              retainedFileCountLimit:5)              
              .CreateLogger();
                    logger.Information("EventSentToEventHub created");

                }
                else
                {
                    logger = new LoggerConfiguration()
              .MinimumLevel.Debug()
              .Enrich.WithProperty("SourceContext", "mqtt")
              .WriteTo.File("logs/Mqtt_thread.log",rollingInterval: RollingInterval.Infinite,fileSizeLimitBytes:26214400,rollOnFileSizeLimit:true,
              outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{ThreadId}] {Level:u3} {SourceContext} - {Message:lj}{NewLine}{Exception}",
              retainedFileCountLimit:5)              
              .CreateLogger();
                    logger.Information("EventSentToMqtt created");
                }

                // A missing key reads as 0, so the connector thread runs only when the setting is
                // explicitly 1.
                var HeartBeatDisable = appsettings.GetValue<int>("LWConnectorHeartBeatDisable");

                if (HeartBeatDisable == 1)
                {
                    SolbeRaConnectorThread = new Thread(SolbeRaConnector);
                    SolbeRaConnectorThread.Start();
                }                
                

                // After this filter only machines flagged SendDataToServer get a logger task.
                allMachines.RemoveAll(m => !m.SendDataToServer);
                foreach (var machine in allMachines)
                {
                    // Guards against duplicate ids in the list, so each machine gets at most one
                    // task.
                    if(!coludlogger.ContainsKey(machine.Id))
                    {
                        // Runs on the thread pool and is never awaited; DeviceDataLoggerAsync
                        // catches its own exceptions, so a failure ends only that machine's task.
                        var task = Task.Run(async () => await DeviceDataLoggerAsync(machine.Id));
                        coludlogger.Add(machine.Id, task);
                    }
                    
                }
            }
            catch(Exception ex)
            {
                // The logger is still null if the failure happened before it was built on a first
                // Start, for example while reading the database path or settings, so the static
                // Serilog Log is used instead.
                if (logger != null)
                    logger.Error(ex.ToString());
                else
                    Log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Runs on its own thread: sends a single start event, then loops until Stop, sleeping one
        /// interval per pass.
        /// </summary>
        private void SolbeRaConnector()
        {
            try
            {
                // Registered so Stop can set it; the Reset in each finally block re-arms it so the
                // next WaitOne sleeps again.
                ManualResetEvent wait = new ManualResetEvent(false);
                resetEvents.Add(wait);


                // 60000 ms gives one heartbeat per minute.
                int LWConnectorHeartBeatInterval = 60000;
         
                if (LWConnectorHeartBeatInterval <= 0)
                    LWConnectorHeartBeatInterval = 60000;
                // Plain concatenation adds no separator, so the EventHubUrl setting must end with
                // one for "rest/teltarel/" to form a valid path.
                RestClient client = new RestClient($"{_applicationSettingsService.Get<string>("EventHubUrl")}rest/teltarel/");
                List<ProcessedEvent> events = new List<ProcessedEvent>();

                var conifg = new ConfigurationBuilder().AddJsonFile($"appsettings.json").Build();
                string UniqueConnectId = conifg.GetValue<string>("UniqueConnectId");
                string SendEventTo = conifg.GetValue<string>("SendEventTo");
                // An activation record replaces the configured UniqueConnectId with its
                // ConnectorId; without one the start event list stays empty.
                Activate activate = _activateRepository.Get(dbPath);
                bool IsEventSentToMqtt = false;
                if (activate != null)
                {
                    UniqueConnectId = activate.ConnectorId;
                    // Id 302 with extra info e1 = "1" marks a start; Stop sends the same id with
                    // e1 = "0" and the name LW_Connector_stop.
                    ProcessedEvent eventHeartbeat = new ProcessedEvent();
                    eventHeartbeat.EventName = "LW_Connector_start";
                    eventHeartbeat.UniqueConnectId = UniqueConnectId.ToString();
                    eventHeartbeat.EventId = 302;
                    eventHeartbeat.LineNumber = 0;
                    eventHeartbeat.OccuredAt = System.DateTime.Now;
                    eventHeartbeat.SetExtraInfo("e1", "1");
                    events.Add(eventHeartbeat);
                }
                if (SendEventTo == "SolberaEventHub")
                {
                    // Posted once before the loop even if the list is empty, and the response is
                    // not inspected.
                    List<EventResponse> responseStart = SendToConnector(client, events);                    

                    while (!stopThread)
                    {
                        try
                        {
                            // A new list each pass, so only the current heartbeat is posted.
                            events = new List<ProcessedEvent>();

                            activate = _activateRepository.Get(dbPath);
                            // Without activation the thread logs, sleeps a full interval and
                            // checks again, so a later activation is picked up within about a
                            // minute.
                            if (activate == null)
                            {
                                logger.Error("Customer not activated so not sending events");
                                wait.WaitOne(LWConnectorHeartBeatInterval);
                                continue;
                            }
                            UniqueConnectId = activate.ConnectorId;
                            ProcessedEvent eventHeartbeat = new ProcessedEvent();
                            eventHeartbeat.EventName = "ConnectorHeartBeat";
                            eventHeartbeat.UniqueConnectId = UniqueConnectId.ToString();
                            eventHeartbeat.EventId = 300;
                            eventHeartbeat.LineNumber = 0;
                            eventHeartbeat.OccuredAt = System.DateTime.Now;
                            events.Add(eventHeartbeat);

                            // Posted before the sleep, so the first heartbeat follows the start
                            // event immediately.
                            List<EventResponse> response = SendToConnector(client, events);

                            wait.WaitOne(LWConnectorHeartBeatInterval);

                            // A null response means a non-OK status, and there is nothing to
                            // match.
                            if (response == null)
                                continue;

                            foreach (EventResponse resp in response)
                            {
                                if (resp.ErrorCode == Errors.Successful)
                                {
                                    var evnt = events.FirstOrDefault(es => es.ClientRefId == resp.ClientRefId);                                    
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions rethrown by SendToConnector end only this pass; the
                            // finally block still re-arms the wait event.
                            logger.Error("Error occured while sending event to eventhub, {0}", ex);
                        }
                        finally
                        {
                            wait.Reset();
                        }
                    }
                }
                else
                {
                    // Every SendEventTo value other than "SolberaEventHub" takes this branch,
                    // which re-reads the activation and builds a heartbeat once per interval until
                    // Stop.
                    while (!stopThread)
                    {
                        try
                        {
                            events = new List<ProcessedEvent>();

                            activate = _activateRepository.Get(dbPath);
                            if (activate == null)
                            {
                                wait.WaitOne(LWConnectorHeartBeatInterval);
                                continue;
                            }
                            UniqueConnectId = activate.ConnectorId;
                            ProcessedEvent eventHeartbeat = new ProcessedEvent();
                            eventHeartbeat.EventName = "ConnectorHeartBeat";
                            eventHeartbeat.UniqueConnectId = UniqueConnectId.ToString();
                            eventHeartbeat.EventId = 300;
                            eventHeartbeat.LineNumber = 0;
                            eventHeartbeat.OccuredAt = System.DateTime.Now;
                            events.Add(eventHeartbeat);

                            wait.WaitOne(LWConnectorHeartBeatInterval);
                            bool Response = false;                          
                        }
                        catch (Exception ex)
                        {
                            logger.Error("Error occured while sending event to MQTT broker, {0}", ex);
                        }
                        finally
                        {
                            wait.Reset();
                        }
                    }
                }

                // Reached once Stop has set stopThread and woken the wait event.
                logger.Debug("Exiting from cloud logging for connector");
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// One instance runs per machine; input is the boxed machine id and is unboxed as an int.
        /// </summary>
        private async Task DeviceDataLoggerAsync(object input)
        {
            try
            {
                int machineId = (int)input;

                // The machine record is read once, so later changes to it are not seen by this
                // loop; a null result makes the next line throw, and the task ends after logging.
                var machine = _machineRepository.Get(dbPath, machineId);

                // Each machine has its own database folder, for example dbPath "C:\data" and id 7
                // give "C:\data\machine\7".
                var databasePath = dbPath + string.Format(@"\machine\{0}", machine.Id);

                // Polls every 3000 ms.
                int interval = 3000; //3 seconds

                if (interval <= 0)
                    interval = 30000;

                var baseUrl = _applicationSettingsService.Get<string>("EventHubUrl");
                var options = new RestClientOptions(baseUrl + "rest/teltarel/");
                // Unlike the plain clients in SolbeRaConnector and Stop, this client serializes
                // request bodies with camelCase property names and leaves out null properties.
                RestClient client = new RestClient(options, null, s => s.UseNewtonsoftJson(new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver(), NullValueHandling = NullValueHandling.Ignore }), false);

                var appsettings = new ConfigurationBuilder().AddJsonFile($"appsettings.json").Build();
                var SendEventTo = appsettings.GetValue<string>("SendEventTo");

                while (!stopThread)
                {
                    try
                    {
                        // The delay comes first, so the first read happens 3 s after the task
                        // starts, and stopThread is checked only after each delay and send.
                        await Task.Delay(interval);
                        // Returns the events not yet synced, and an empty result skips straight to
                        // the next delay.
                        List<ProcessedEvent> events = _processedEventRepository.GetNotSyncEvents(databasePath);
                        if (events.Count == 0)
                        {
                            continue;
                        }
                        foreach (var evnt in events)
                        {
                            // MachineId is cleared and DeviceId set to the serial number, so the
                            // receiver identifies the device by serial and the MQTT topic is built
                            // from it.
                            evnt.MachineId = 0;
                            evnt.DeviceId = machine.DeviceSerialNumber;
                        }

                        if (SendEventTo == "SolberaEventHub")
                        {
                            // Only events whose response reports Successful and whose ClientRefId
                            // matches are updated; the rest stay unsynced and return on the next
                            // poll, e.g. with 10 sent and 8 successful, 2 are resent about 3 s
                            // later.
                            List<EventResponse> responses = SendToEventHub(client, events);

                            // Null comes from any non-OK status, so the whole batch is retried on
                            // the next poll.
                            if (responses == null)
                                continue;

                            foreach (EventResponse response in responses)
                            {
                                if (response.ErrorCode == Errors.Successful)
                                {
                                    var evnt = events.FirstOrDefault(e => e.ClientRefId == response.ClientRefId);
                                    if (evnt != null)
                                        _processedEventRepository.Update(databasePath, evnt);
                                }
                            }
                        }
                        else if (SendEventTo == "MQTT broker")
                        {
                            // All or nothing: true only if every event was published, so after a
                            // false result events that did go out are published again on the next
                            // poll; only the exact value "MQTT broker" reaches this branch.
                            var MQTTResponse = await SendToMQTTAsync(events);
                            if (MQTTResponse)
                            {
                                foreach (var evnt in events)
                                    _processedEventRepository.Update(databasePath, evnt);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catching inside the loop keeps the machine task running after a failed
                        // pass.
                        logger.Error(ex.ToString());
                    }
                }
            }
            catch(Exception ex)
            {
                // Catches setup failures, such as reading the machine or settings, after which
                // this machine's task ends.
                logger.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Posts a batch to the "event" endpoint and returns the parsed per-event responses on 200
        /// and null on any other status; exceptions are logged and rethrown as a new Exception
        /// carrying only the message.
        /// </summary>
        private List<EventResponse> SendToEventHub(RestClient client, List<ProcessedEvent> events)
        {
            List<EventResponse> resposeObjects = null;

            try
            {
                // The session is fetched lazily when it is null or empty.
                if (string.IsNullOrEmpty(sessionId))
                {
                    GetSessionId(client);
                }

                // Locks on the current sessionId object, so tasks holding the same session value
                // post one at a time.
                lock (sessionId)
                {
                    RestRequest request = new RestRequest("event", Method.Post);
                    request.RequestFormat = DataFormat.Json;

                    // The session id is sent as is, with no scheme prefix.
                    request.AddHeader("authorization", sessionId);

                    request.AddJsonBody(events);
                    var response = client.Execute(request);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // The body is parsed as a JSON array of EventResponse, which callers match
                        // to events by ClientRefId.
                        resposeObjects = JsonConvert.DeserializeObject<List<EventResponse>>(response.Content);
                        logger.Information("statusCode == ok, events count: " + events.Count);

                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Only the session is refreshed and the batch is not resent; the caller
                        // gets null and retries on its next poll.
                        GetSessionId(client);                          
                        logger.Information("statusCode == unauthorized, events count: " + events.Count);
                    }
                    else if (response.StatusCode == 0)//status code returns 0 in some cases and event hub queues the events later
                    {
                        GetSessionId(client);                                     
                        logger.Information("statusCode == 0, events count: " + events.Count);
                    }
                    else if (response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        // On a server error the full serialized batch is logged with the response,
                        // for diagnosis.
                        logger.Error(
                            "InternalServerError — events count: {Count}, payload: {Payload}, response: {Response}",
                            events.Count,
                            JsonConvert.SerializeObject(events),
                            response.Content);

                        GetSessionId(client);         
                    }
                    else
                    {
                        logger.Error("Error occured while sending event to event hub, {0}, {1}", response.StatusCode, response.Content);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error occured while sending event to eventhub, {0}", ex);
                // The caller's loop catch logs it again and keeps polling.
                throw new Exception(ex.Message);
            }
            return resposeObjects;
        }

        /// <summary>
        /// Publishes each event to the broker and returns true only if all were published; no
        /// exception escapes.
        /// </summary>
        private async Task<bool> SendToMQTTAsync(List<ProcessedEvent> events)
        {
            try
            {
                // A new GUID is made on every call, but it becomes the client id only on the call
                // that creates the client.
                string guid = Guid.NewGuid().ToString();

                // Settings are read on every call but used only when the client is first created;
                // later calls reuse the stored options.
                var config = new ConfigurationBuilder()
					.AddJsonFile("appsettings.json").Build();
                string topicRoot = config.GetValue<string>("RootTopic");

                string server = config.GetValue<string>("MQTTBrokerURL");
                int mqttPort = config.GetValue<int>("MQTTPort");
                string mqtt_username = config.GetValue<string>("Username");
                string mqtt_password = config.GetValue<string>("Passoword");
                bool enable_tls = config.GetValue<bool>("TlsRequired");

                // Create MQTT client once
                if (_client == null)
                {
                   
                    var factory = new MqttClientFactory();
                    _client = factory.CreateMqttClient();

                    var optionsBuilder = new MqttClientOptionsBuilder()
                        .WithClientId(guid.ToString())
                        .WithTcpServer(server, mqttPort)
                        .WithCredentials(mqtt_username, mqtt_password)
                        .WithCleanSession(true)
                        .WithKeepAlivePeriod(TimeSpan.FromSeconds(60));

                    // With TLS enabled, only TLS 1.2 is allowed and the server certificate is
                    // accepted only when there are no SSL policy errors.
                    if (enable_tls)
                    {
                        optionsBuilder.WithTlsOptions(tls =>
                        {
                            tls.UseTls(true);
                            tls.WithSslProtocols(System.Security.Authentication.SslProtocols.Tls12);
                            tls.WithCertificateValidationHandler(args => args.SslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
                        });
                    }

                    // Kept in a static field so the reconnect handler and later calls connect with
                    // the same options.
                    _options = optionsBuilder.Build();

                    // Automatic reconnect handler
                    _client.DisconnectedAsync += async e =>
                    {
                        // Waits 2 s after a disconnect and then tries a single reconnect, logging
                        // a failure instead of throwing.
                        await Task.Delay(2000);
                        if (!_client.IsConnected)
                        {
                            try
                            {
                                await _client.ConnectAsync(_options);
                            }
                            catch (Exception ex)
                            {
                                logger.Error("MQTT reconnect failed: " + ex.Message);
                            }
                        }
                    };
                }

                // Ensure connection
                if (!_client.IsConnected)
                {
                    // A failed connect throws into the outer catch, so the call returns false and
                    // the batch stays unsynced.
                    await _client.ConnectAsync(_options);
                }

                // Publish each event
                foreach (var evt in events)
                {
                    // The topic is the event's DeviceId, or RootTopic when DeviceId is null,
                    // followed by "/events"; for example DeviceId "SN123" gives "SN123/events".
                    string topic = (evt.DeviceId ?? topicRoot) + "/events";

                    string payload = JsonConvert.SerializeObject(evt);

                    // QoS 1 (at least once) lets the broker receive duplicates.
                    var message = new MqttApplicationMessageBuilder()
                        .WithTopic(topic)
                        .WithPayload(payload)
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                        .Build();

                    // Retry logic
                    int retries = 0;
                    bool sent = false;

                    // Up to 5 attempts with a 1 s pause after each failure, so an event that never
                    // goes through costs about 5 s before false is returned.
                    while (!sent && retries < 5)
                    {
                        try
                        {
                            await _client.PublishAsync(message);
                            sent = true;
                        }
                        catch
                        {
                            retries++;
                            await Task.Delay(1000);
                        }
                    }

                    // Stops at the first undeliverable event, so the events after it in the batch
                    // are not published.
                    if (!sent)
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any unexpected exception yields false, and the caller leaves the whole batch
                // unsynced.
                logger.Error("MQTT publish failed: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Follows the same session and status handling as SendToEventHub but posts to
        /// "ConnectorEvent"; it carries the connector start, stop and heartbeat events.
        /// </summary>
        private List<EventResponse> SendToConnector(RestClient client, List<ProcessedEvent> events)
        {
            List<EventResponse> resposeObjects = null;

            try
            {
                if (string.IsNullOrEmpty(sessionId))
                {
                    GetSessionId(client);
                }

                lock (sessionId)
                {
                    RestRequest request = new RestRequest("ConnectorEvent", Method.Post);
                    request.RequestFormat = DataFormat.Json;

                    request.AddHeader("authorization", sessionId);

                    request.AddJsonBody(events);
                    var response = client.Execute(request);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        resposeObjects = JsonConvert.DeserializeObject<List<EventResponse>>(response.Content);
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        GetSessionId(client);
                    }
                    else if (response.StatusCode == 0)//status code returns 0 in some cases and event hub queues the events later
                    {
                        GetSessionId(client);
                        logger.Information("status code returning with 0");
                    }
                    else if (response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        GetSessionId(client);
                        logger.Information("Internal server error");
                        
                    }                    
                    else
                    {
                        logger.Error("Error occured while sending event to event hub, {0}, {1}", response.StatusCode, response.Content);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error occured while sending event to eventhub, {0}", ex);
                throw new Exception(ex.Message);
            }
            return resposeObjects;
        }

        /// <summary>
        /// Requests a session with the app id and secret from application settings as query
        /// parameters and stores the result in sessionId; it never throws, because its own throws
        /// are caught and logged below.
        /// </summary>
        private void GetSessionId(RestClient client)
        {
            try
            {                
                var PortalappId = _applicationSettingsService.Get<string>("PortalAppId");//get from connector config                
                var PortalAppSecret = _applicationSettingsService.Get<string>("PortalAppSecret");//get from connector config
                RestRequest request = new RestRequest($"session/application?appId={PortalappId}&appSecret={PortalAppSecret}", Method.Get);
                var response = client.Execute(request);

                // Status 0 (no HTTP response) clears the session so the next send tries again.
                if (response.StatusCode == 0)
                {
                    sessionId = string.Empty;
                    logger.Error("Error occured while getting sessionId from eventhub, error code is {0}", response.StatusCode);
                }
                else if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The body is a JSON string, so the surrounding quotes are trimmed, e.g.
                    // "\"abc\"" becomes abc.
                    sessionId = response.Content.Trim('"');
                    logger.Information("Session id received from eventhub");
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // On 401 the session is cleared before throwing, so the next send fetches a
                    // new one.
                    sessionId = string.Empty;
                    throw new Exception(response.Content);
                }
                else
                {
                    // Other statuses leave the previous sessionId unchanged.
                    throw new Exception(response.Content);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error occured while getting sessionId from eventhub : " + ex);
            }
        }

        /// <summary>
        /// Raises the stop flag, wakes the connector thread and, in event hub mode, posts a stop
        /// event.
        /// </summary>
        public void Stop()
        {
            try
            {
                stopThread = true;
                // All is used only to call Set on each event; Set returns true, so All visits
                // every item.
                resetEvents.All(r => r.Set());

                // The thread is not joined; it exits by itself after its wait returns and it sees
                // stopThread.
                SolbeRaConnectorThread = null;

                List<ProcessedEvent> events = new List<ProcessedEvent>();

                // A plain client without the camelCase settings, as in SolbeRaConnector.
                RestClient client = new RestClient($"{_applicationSettingsService.Get<string>("EventHubUrl")}rest/teltarel/");
                var conifg = new ConfigurationBuilder().AddJsonFile($"appsettings.json").Build();
                string UniqueConnectId = conifg.GetValue<string>("UniqueConnectId");
                string SendEventTo = conifg.GetValue<string>("SendEventTo");
                // Without an activation the event list stays empty, and the post below still goes
                // out with an empty body.
                Activate activate = _activateRepository.Get(dbPath);
                if (activate != null)
                {
                    UniqueConnectId = activate.ConnectorId;
                    ProcessedEvent eventHeartbeat = new ProcessedEvent();
                    eventHeartbeat.EventName = "LW_Connector_stop";
                    eventHeartbeat.UniqueConnectId = UniqueConnectId.ToString();
                    eventHeartbeat.EventId = 302;
                    eventHeartbeat.LineNumber = 0;
                    eventHeartbeat.OccuredAt = System.DateTime.Now;
                    eventHeartbeat.SetExtraInfo("e1", "0");
                    events.Add(eventHeartbeat);
                }

                // Only in event hub mode is the stop event posted, and both branches write "Exit"
                // to the console.
                if (SendEventTo == "SolberaEventHub")
                {
                    List<EventResponse> responseStart = SendToConnector(client, events);
                    Console.WriteLine("Exit");
                }
                else
                {
                    bool startResponse = false;
                    Console.WriteLine("Exit");
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Reloads the database path and machine list and starts a task only for a machine that is
        /// flagged SendDataToServer and not already tracked.
        /// </summary>
        public void StartMachine(int machineId)
        {
            try
            {
                dbPath = _applicationSettingsService.GetDatabasePath();
                var allMachines = _machineRepository.GetAll(dbPath, null);
                                
                allMachines.RemoveAll(m => !m.SendDataToServer);
                // Because tracked entries are never removed, a machine whose task has ended is not
                // started again here.
                if (!coludlogger.ContainsKey(machineId) && allMachines.Any(m => m.Id == machineId))
                {
                    var task = Task.Run(async () => await DeviceDataLoggerAsync(machineId));
                    coludlogger.Add(machineId, task);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Calls StartMachine, so a machine already in the task map keeps its existing task.
        /// </summary>
        public void Restart(int machineId)
        {          
            try
            {
                StartMachine(machineId);
                
            }
            catch(Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
    }
}
