using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.SQLite.Repository;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

// CloudDataLogger as the service starts it, against the event hub stand-in and mosquitto.
public class CloudUploadTests : IDisposable
{
    /// <summary>
    /// Each test gets a fresh folder, because xUnit creates one instance per test, and Dispose
    /// deletes it with its contents.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), $"solbera-cloud-{Guid.NewGuid():N}");

    public void Dispose() => Directory.Delete(_root, true);

    // The service's database in a folder of the test's own, with machines (and an activation) stored by the repositories
    private string Database(Activate activate, params Machine[] machines)
    {
        var data = Path.Combine(_root, "data");
        // The tests address these machines as machineId 1, 2 and so on, in the order they are
        // passed here.
        foreach (var machine in machines)
            new MachineRepository().Insert(data, machine);
        if (activate != null)
            new ActivateRepository().Save(data, activate);
        return data;
    }

    /// <summary>
    /// Name and serial are the same string, so the did field the hub or broker receives can be
    /// compared with the serial passed in.
    /// </summary>
    private static Machine Machine(string serial, bool send) =>
        new() { Name = serial, DeviceSerialNumber = serial, SendDataToServer = send, DeviceType = new DeviceType { Id = 5 } };

    /// <summary>
    /// Blocks on Result and throws on a non-success answer, so a rejected post fails the test at
    /// once. The clientRefId is the key the later checks look up.
    /// </summary>
    private static void Post(ServiceProcess service, int machineId, string cid) =>
        service.Http.PostAsJsonAsync("api/processedEvent", new { machineId, eventId = 101, clientRefId = cid, occuredAt = DateTime.Now }).Result.EnsureSuccessStatusCode();

    /// <summary>
    /// Maps each stored event's clientRefId to its isSync flag; a duplicate clientRefId would make
    /// ToDictionary throw.
    /// </summary>
    private static Dictionary<string, int> SyncState(ServiceProcess service, int machineId) =>
        service.Http.GetFromJsonAsync<JsonArray>($"api/processedEvent?machineId={machineId}").Result
            .ToDictionary(e => (string)e!["clientRefId"], e => (int)e!["isSync"]);

    private static bool Event(JsonNode record, string cid) => (string)record["event"]!["cid"] == cid;

    [Fact]
    public void SendingMachineUploadsToTheHubOnceAndANonSendingMachineNothing()
    {
        // Only SN-HUB-1 sends data to the server, so only machine 1's events may reach the hub.
        var data = Database(null, Machine("SN-HUB-1", true), Machine("SN-LOCAL-2", false));
        using var hub = StandInServer.Start("eventhub", 5241);
        using var service = ServiceProcess.Start(5141, s => { s["DatabasePath"] = data; s["EventHubUrl"] = "http://127.0.0.1:5241/"; });
        Post(service, 1, "m1-a");
        Post(service, 1, "m1-b");
        Post(service, 2, "m2-a");
        // Starting machine 2 must not make its later event m2-b upload.
        Assert.Equal(HttpStatusCode.OK, service.Http.GetAsync("api/machine/start?machineId=2").Result.StatusCode);
        Post(service, 2, "m2-b");

        // Waits for two event calls. The sleep then lets any extra or duplicate upload arrive
        // before the records must equal exactly m1-a and m1-b.
        var uploaded = hub.WaitFor(r => (string)r["call"] == "event", 2);
        Thread.Sleep(7000);
        Assert.Equal(["m1-a", "m1-b"], hub.Records().Select(r => (string)r["event"]!["cid"]).Order());
        Assert.All(uploaded, r => Assert.Equal("SN-HUB-1", (string)r["event"]!["did"]));
        Assert.All(SyncState(service, 1).Values, s => Assert.Equal(1, s));
        // The non-sending machine's events stay at 0.
        Assert.All(SyncState(service, 2).Values, s => Assert.Equal(0, s));
    }

    [Fact]
    public void MqttBrokerGetsTheEventsOnSerialEventsAndTheyAreMarkedSynced()
    {
        // A unique serial gives a unique topic, so messages from other runs do not match this
        // subscriber.
        var serial = $"SN-MQ-{Guid.NewGuid():N}";
        var data = Database(null, Machine(serial, true));
        // The subscriber starts before the service so it is listening when the event is published.
        // -C 1 makes it exit after one message and -W 30 after 30 seconds, and either ends
        // ReadToEnd.
        using var sub = Process.Start(new ProcessStartInfo("mosquitto_sub", $"-h 127.0.0.1 -t {serial}/events -C 1 -W 30") { RedirectStandardOutput = true })!;
        using var service = ServiceProcess.Start(5142, s => { s["DatabasePath"] = data; s["SendEventTo"] = "MQTT broker"; });
        Post(service, 1, "mq-a");

        var message = JsonNode.Parse(sub.StandardOutput.ReadToEnd())!;
        Assert.Equal("mq-a", (string)message["cid"]);
        Assert.Equal(serial, (string)message["did"]);
        // Polls up to 20 times at 250 ms, about 5 seconds, for the flag to turn to 1.
        for (var i = 0; i < 20 && SyncState(service, 1)["mq-a"] == 0; i++)
            Thread.Sleep(250);
        Assert.Equal(1, SyncState(service, 1)["mq-a"]);
    }

    [Fact]
    public void EventsStayUnsyncedWhileTheHubIsDownAndGoOnceItIsBack()
    {
        var data = Database(null, Machine("SN-HUB-3", true));
        // started: false keeps the hub down while the service starts, so the first uploads cannot
        // succeed.
        using var hub = StandInServer.Start("eventhub", 5243, started: false);
        using var service = ServiceProcess.Start(5143, s => { s["DatabasePath"] = data; s["EventHubUrl"] = "http://127.0.0.1:5243/"; });
        Post(service, 1, "down-a");
        Thread.Sleep(7000);
        Assert.Equal(0, SyncState(service, 1)["down-a"]);

        hub.Start();
        hub.WaitFor(r => Event(r, "down-a"));
        // The extra 4 seconds let a repeated upload appear, which Assert.Single would reject.
        Thread.Sleep(4000);
        Assert.Single(hub.Records(), r => Event(r, "down-a"));
        Assert.Equal(1, SyncState(service, 1)["down-a"]);
    }

    [Fact]
    public void ConnectorHeartbeatReachesTheHubWhenSwitchedOn()
    {
        // There are no machines, only an activation whose ConnectorId the heartbeat must carry.
        var data = Database(new Activate { CustomerCode = "C1", PlantCode = "P1", IsActivated = true, ConnectorId = "LWC-7" });
        using var hub = StandInServer.Start("eventhub", 5244);
        using var service = ServiceProcess.Start(5144, s =>
        {
            s["DatabasePath"] = data;
            s["EventHubUrl"] = "http://127.0.0.1:5244/";
            // The test expects heartbeats to reach the hub with this setting at 1.
            s["LWConnectorHeartBeatDisable"] = 1;
        });

        var beats = hub.WaitFor(r => (string)r["call"] == "ConnectorEvent" && (string)r["event"]!["eventName"] == "ConnectorHeartBeat");
        Assert.Equal("LWC-7", (string)beats.Single()["event"]!["uniqueConnectId"]);
        // The start event must be recorded too; it is matched by event name alone.
        Assert.Contains(hub.Records(), r => (string)r["event"]!["eventName"] == "LW_Connector_start");
    }
}
