/*
 * Tests the service's CNC connector by rewriting focas-cnc.json in the service directory, which
 * the Focas1 library in use reads to answer calls. Start writes the file, saves machine 1 with
 * Settings (optionally altered per test) and starts it. Edit replaces the file through a temp file
 * and a move. Raw and Processed query the event APIs and filter by event id, and Until polls a
 * condition and fails the test at its deadline. Some tests also use the MQTT command-line clients
 * to watch and drive the machine's status and skip-cycle topics.
 */
using System.Diagnostics;
using System.Text;
using System.Text.Json.Nodes;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

// A Fanuc FOCAS machine in the real service, on the Focas1 stand-in whose CNC is the file focas-cnc.json beside the program.
public class FanucFocasTests
{
    private const string Cnc = """
        { "127.0.0.1:8193": { "sysinfo": { "cnc_type": "31", "mt_type": " M", "series": "G421", "version": "30.0", "axes": "03" },
          "pmc": { "F": { "0": 0, "3": 32 }, "G": { "70": 0, "100": 0, "12": 155, "30": 100 } },
          "params": { "6711": 10 }, "program": 1234, "modal": { "103": 800, "107": 1200, "108": 5 }, "alarms": [], "opmsgs": [] } }
        """;
    /// <summary>
    /// PortNumber 8193 matches the key in Cnc. The ignore lists hold 8079 for cycle start and
    /// 5302/3138 for cycle end. Locking is on with a one-minute threshold.
    /// </summary>
    private const string Settings = """
        { "IpAddress": "127.0.0.1", "PortNumber": 8193, "RetryAfter": 20, "PoolingInterval": 100, "CycleEndOption": 1,
          "MacroForPalletChange": 555, "ParameterForCycleEnd": { "Address": "R201.1" }, "MacroForCycleEnd": { "Address": "#501" },
          "IgnoreCycleStartForProgramNumbers": "2849,8079", "IgnoreCycleEndForProgramNumbers": "5302,3138",
          "ProgramNumbersToIgnoreWithinCycle": "", "MacroVariableForIdleReason": { "Address": "#101.1" },
          "MonitorOptionalStop": false, "MonitorProgrammedStop": false, "LockingOfMachineControlPanelRequired": true,
          "ThresholdTimeInMinuteForLockingControlpanelAfterDowntimeStart": 1 }
        """;

    [Fact]
    public void StartedMachineReportsConnectionAndSystemInfo()
    {
        using var service = Start(5101);
        // Id 16 with data "1" and id 17 carrying the series from sysinfo must both appear in the
        // raw payloads.
        Until(() => Raw(service, 16).Any(e => (string)e["data"] == "1") && Raw(service, 17).Any(e => (string)e["AdditionalData"]["series"] == "G421"));
        // The same values must also reach the processed table, with the series in e3.
        Until(() => Processed(service, 201).Any() && Processed(service, 17).Any(e => (string)e["extraInfo"]["e3"] == "series:G421"));
    }

    [Fact]
    public void CncMemoryChangesBecomeTheMappedEvents()
    {
        using var service = Start(5102);
        Until(() => Processed(service, 60).Any(e => (string)e["extraInfo"]["e2"] == "AUTO"));
        Until(() => Processed(service, 101).Any(e => (string)e["extraInfo"]["e1"] == "800"));
        // One Edit is one file replacement, so the program, F0 and G70 changes are seen together.
        Edit(service, c => { c["program"] = 4321; c["pmc"]["F"]["0"] = 128; c["pmc"]["G"]["70"] = 32; });
        Until(() => Processed(service, 70).Any(e => (string)e["extraInfo"]["e1"] == "4321") && Processed(service, 68).Any());
        Edit(service, c => { c["alarms"] = JsonNode.Parse("""[{ "type": 2, "no": 1001, "msg": "SERVO ALARM" }]"""); c["opmsgs"] = JsonNode.Parse("""[{ "datano": 2001, "msg": "CHECK OIL" }]"""); });
        Until(() => Processed(service, 113).Any(e => (string)e["extraInfo"]["e2"] == "alm_msg:SERVO ALARM") && Processed(service, 109).Any(e => (string)e["extraInfo"]["e4"] == "data:CHECK OIL"));
        // Clearing G70 alone must produce event 69.
        Edit(service, c => c["pmc"]["G"]["70"] = 0);
        Until(() => Processed(service, 69).Any());
        // Parameter 6711 goes from 10 to 11 and F0 is cleared; event 71 carries the new value in
        // e1.
        Edit(service, c => { c["params"]["6711"] = 11; c["pmc"]["F"]["0"] = 0; });
        Until(() => Processed(service, 71).Any(e => (string)e["extraInfo"]["e1"] == "11"));
        // F3 changes from 32 to 8, which must switch the reported mode from AUTO to MDI.
        Edit(service, c => c["pmc"]["F"]["3"] = 8);
        Until(() => Processed(service, 60).Any(e => (string)e["extraInfo"]["e2"] == "MDI"));
    }

    // The processor restarts before the connector, so the events of the new connection are processed.
    [Fact]
    public void ARestartedMachinesNewConnectionIsProcessed()
    {
        using var service = Start(5108);
        // Waiting for exactly one of each first means the later count of 2 shows one new pair
        // after the restart.
        Until(() => Processed(service, 201).Count == 1 && Processed(service, 17).Count == 1);
        Assert.True(service.Http.GetAsync("api/machine/restart?machineId=1").Result.IsSuccessStatusCode);
        Until(() => Processed(service, 201).Count == 2 && Processed(service, 17).Count == 2);
    }

    // CycleEndOption 5: a part count change ends the cycle; the ignore list ignores 8079's start.
    [Fact]
    public void PartCountEndsTheCycleAndIgnoredProgramsStartNone()
    {
        // The callback edits the settings before the machine is saved, so the override is in place
        // from the first read.
        using var service = Start(5103, s => s["CycleEndOption"] = 5);
        // 8079 is in IgnoreCycleStartForProgramNumbers.
        Edit(service, c => c["program"] = 8079);
        Until(() => Processed(service, 60).Any());
        Edit(service, c => c["pmc"]["F"]["0"] = 128);
        // The raw record is still stored with the ignored program number; only the processed start
        // is held back.
        Until(() => Raw(service, 2).Any(e => (string)e["data"] == "1" && (string)e["AdditionalData"]["ProgramNumber"] == "8079"));
        Edit(service, c => c["params"]["6711"] = 11);
        Until(() => Processed(service, 71).Any(e => (string)e["extraInfo"]["e1"] == "11"));
        // The cycle end still arrives as event 71, but no event 70 does.
        Assert.Empty(Processed(service, 70));
    }

    [Fact]
    public void StoppedMachineReadsNoMore()
    {
        using var service = Start(5104);
        Until(() => Processed(service, 60).Any());
        Assert.True(service.Http.GetAsync("api/machine/stop?machineId=1").Result.IsSuccessStatusCode);
        // The pause lets reads already in flight finish before the baseline count is taken.
        Thread.Sleep(1000);
        var count = Raw(service, null).Count;
        Edit(service, c => { c["pmc"]["F"]["0"] = 128; c["pmc"]["G"]["70"] = 32; });
        Thread.Sleep(3000);
        // Three seconds after changes that would otherwise produce events, the raw count is
        // unchanged.
        Assert.Equal(count, Raw(service, null).Count);
    }

    [Fact]
    public void UnreachableCncIsRetriedUntilItAnswers()
    {
        // Port 8200 has no entry in the file, so every connect attempt fails until one is added.
        using var service = Start(5105, s => s["PortNumber"] = 8200);
        // At least two failure records within 30 seconds show a retry rather than a single
        // attempt.
        Until(() => Raw(service, 16).Count(e => (string)e["data"] == "0") >= 2, 30);
        Assert.Contains("Machine not connected", service.Logs());
        // Copies the 8193 entry under the 8200 key, so the CNC starts answering at the configured
        // address.
        Edit(service, (c, all) => all["127.0.0.1:8200"] = c.DeepClone());
        Until(() => Raw(service, 16).Any(e => (string)e["data"] == "1"), 30);
    }

    [Fact]
    public void PanelIsLockedAfterDowntimeAndUnlockedOnRequest()
    {
        using var service = Start(5106);
        Until(() => Processed(service, 60).Any());
        Assert.True(service.Http.GetAsync("api/machine/EnableMachinePanelLocking?machineId=1").Result.IsSuccessStatusCode);
        // Waits for the MQTT subscription before downtime is produced, so the locking flow is
        // active when the spindle stops.
        Until(() => service.Logs().Contains("Subscribed to topics"));
        Edit(service, c => { c["pmc"]["F"]["0"] = 128; c["pmc"]["G"]["70"] = 32; });
        Until(() => Raw(service, 4).Any());
        Edit(service, c => c["pmc"]["G"]["70"] = 0);
        // The service writes G100 = 2 into CNC memory once the downtime passes the one-minute
        // threshold; the 90-second wait allows for that plus polling.
        Until(() => (int)Memory(service)["127.0.0.1:8193"]["pmc"]["G"]["100"] == 2, 90);
        Until(() => Processed(service, 402).Any());
        Assert.True(service.Http.GetAsync("api/machine/unlockMachine?machineId=1").Result.IsSuccessStatusCode);
        // The unlock request must clear G100 back to 0 and record event 403.
        Until(() => (int)Memory(service)["127.0.0.1:8193"]["pmc"]["G"]["100"] == 0 && Processed(service, 403).Any());
    }

    [Fact]
    public void DowntimeAndSkipCycleArriveOverMqtt()
    {
        using var service = Start(5107);
        Until(() => Processed(service, 60).Any());
        // The subscriber exits after one message (-C 1) or 30 seconds (-W 30) on the topic named
        // after the serial FANUC-5107.
        using var sub = Process.Start(new ProcessStartInfo("mosquitto_sub", "-h 127.0.0.1 -t FANUC-5107/status -C 1 -W 30") { RedirectStandardOutput = true })!;
        // The pause lets the subscriber connect before the message it waits for is sent.
        Thread.Sleep(500);
        Assert.True(service.Http.GetAsync("api/machine/EnableMachinePanelLocking?machineId=1").Result.IsSuccessStatusCode);
        // ReadToEnd blocks until the subscriber exits, that is, until the first status message
        // arrives.
        Assert.Contains("\"IsDowntimeEntered\":true", sub.StandardOutput.ReadToEnd());
        Edit(service, c => { c["pmc"]["F"]["0"] = 128; c["pmc"]["G"]["70"] = 32; });
        Until(() => Raw(service, 4).Any());
        Edit(service, c => c["pmc"]["G"]["70"] = 0);
        Until(() => service.Logs().Contains("Timer started for spindle off"));
        Publish("FANUC-5107/status", """{"ReasonId":5,"DowntimeEnteredAt":"2030-01-01T00:00:00","IsDowntimeEntered":true}""");
        Until(() => service.Logs().Contains("Downtime entered before locking the panel"));
        Publish("FANUC-5107/skipCycleStatus", """{"CycleTypeId":3,"SkipCycleChangedAt":"2030-01-01T00:00:00","IsIgnoreStarted":true}""");
        Until(() => service.Logs().Contains("received CycleTypeId from mqtt broker : 3"));
    }

    /// <summary>
    /// The file is written after the service starts, because its directory comes from the service,
    /// but before the machine starts, so the first connection reads it. The serial FANUC-{port}
    /// gives every test its own MQTT topics.
    /// </summary>
    private static ServiceProcess Start(int port, Action<JsonObject> settings = null)
    {
        var service = ServiceProcess.Start(port);
        File.WriteAllText(Path.Combine(service.Dir, "focas-cnc.json"), Cnc);
        var s = JsonNode.Parse(Settings)!.AsObject();
        settings?.Invoke(s);
        var machine = new JsonObject { ["Name"] = "VMC", ["DeviceType"] = new JsonObject { ["Id"] = 5, ["Name"] = "Fanuc FOCAS" }, ["Settings"] = s.ToJsonString(), ["DeviceSerialNumber"] = $"FANUC-{port}" };
        Assert.True(service.Http.PostAsync("api/machine/save", new StringContent(machine.ToJsonString(), Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
        Assert.True(service.Http.GetAsync("api/machine/start?machineId=1").Result.IsSuccessStatusCode);
        return service;
    }

    private static JsonObject Memory(ServiceProcess service) => JsonNode.Parse(File.ReadAllText(Path.Combine(service.Dir, "focas-cnc.json")))!.AsObject();

    private static void Edit(ServiceProcess service, Action<JsonObject> change) => Edit(service, (c, _) => change(c));

    /// <summary>
    /// Read-modify-write of the whole file. Writing to .tmp and then moving it over the original
    /// with overwrite means a reader sees either the old file or the new one, never a partial
    /// write.
    /// </summary>
    private static void Edit(ServiceProcess service, Action<JsonObject, JsonObject> change)
    {
        var file = Path.Combine(service.Dir, "focas-cnc.json");
        var all = Memory(service);
        change(all["127.0.0.1:8193"]!.AsObject(), all);
        File.WriteAllText(file + ".tmp", all.ToJsonString());
        File.Move(file + ".tmp", file, true);
    }

    /// <summary>
    /// Each raw record's dataReceived is itself JSON and is parsed; a null id keeps every record.
    /// </summary>
    private static List<JsonNode> Raw(ServiceProcess service, int? id) =>
        Get(service, "api/rawEvent").Select(e => JsonNode.Parse((string)e["dataReceived"])!).Where(e => id == null || (int)e["Id"] == id).ToList();

    private static List<JsonNode> Processed(ServiceProcess service, int id) => Get(service, "api/processedEvent").Where(e => (int)e["eventId"] == id).ToList();

    /// <summary>
    /// An answer that is not a JSON array counts as no events.
    /// </summary>
    private static JsonArray Get(ServiceProcess service, string api) =>
        JsonNode.Parse(service.Http.GetStringAsync($"{api}?machineId=1").Result) as JsonArray ?? new JsonArray();

    /// <summary>
    /// Waits for the publisher to exit so the message is sent before the test goes on.
    /// </summary>
    private static void Publish(string topic, string message) =>
        Process.Start("mosquitto_pub", ["-h", "127.0.0.1", "-t", topic, "-m", message])!.WaitForExit();

    /// <summary>
    /// The condition is checked before the deadline, so one that already holds passes at once;
    /// exceptions from it are not caught.
    /// </summary>
    private static void Until(Func<bool> condition, int seconds = 15)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Thread.Sleep(250);
        }
    }
}
