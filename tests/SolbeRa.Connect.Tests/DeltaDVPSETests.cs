/*
 * Runs the service end to end against a Modbus TCP device script whose coil, input and
 * holding-register values come from a JSON file, then checks what the raw and processed event APIs
 * report. Each test builds a Run, which writes that file, launches the script, starts the service,
 * saves machine 1 with three read blocks and starts it. Tests then poll the event APIs until a
 * predicate matches or the wait runs out. Rewriting the file changes what the device answers, and
 * killing the script cuts the connection. Dispose tears down the service, then the script, then
 * the file.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

// Delta DVP SE over Modbus TCP: the service as the README starts it, against the Modbus device stand-in (stubs/DeltaPlc).
public class DeltaDVPSETests
{
    /// <summary>
    /// Initial device memory: three coils, two inputs and two holding registers. The arrays'
    /// lengths match the block counts 3, 2 and 2 that Run configures.
    /// </summary>
    private const string Device = """{"coils": [1, 0, 1], "inputs": [0, 1], "holding": [7, 300]}""";

    [Fact]
    public void StartedMachineStoresItsConnectionEvent()
    {
        // Every test takes its own service and device port pair, so no two runs bind the same
        // port.
        using var run = new Run(5121, 5221);
        // The raw record must exist before the processed event is checked; each WaitFor polls for
        // up to 20 seconds.
        Assert.True(run.WaitFor("rawEvent", e => e["dataReceived"]!.ToString().Contains("\"Id\":16,\"SensorId\":0,\"data\":\"1\"")));
        Assert.True(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 201 && e["extraInfo"]!["e1"]!.ToString() == "1"));
        // Seven is 3 coils + 2 inputs + 2 registers from the first scan. The sleep and the exact
        // count then show that no more are added while nothing changes.
        Assert.True(run.WaitFor("processedEvent", e => e["deviceId"]?.ToString() == "DVPSE-0001", 7));
        Thread.Sleep(1500);
        Assert.Equal(7, run.Events("processedEvent").Count(e => e["deviceId"]?.ToString() == "DVPSE-0001"));
    }

    [Fact]
    public void ChangedCoilsInputsAndRegistersBecomeRawAndLineEvents()
    {
        using var run = new Run(5122, 5222);
        Assert.True(run.WaitFor("processedEvent", e => e["extraInfo"]!["e5"]?.ToString() == "300"));
        // Three values change: coil 2 goes from 0 to 1, input 1 from 0 to 1, and register 2 from
        // 300 to 42.
        File.WriteAllText(run.DeviceFile, """{"coils": [1, 1, 1], "inputs": [1, 1], "holding": [7, 42]}""");
        Assert.True(run.WaitFor("processedEvent", e => e["extraInfo"]!["e5"]?.ToString() == "42" && (int)e["lineNumber"]! == 2));
        Thread.Sleep(2000);
        // One connection record, 7 from the first scan and 3 for the changes; unchanged values add
        // no raw events.
        Assert.Equal(1 + 7 + 3, run.Events("rawEvent").Count);
        // Events come newest first, so read backwards the changes arrived as coil, input,
        // register. lineNumber is the changed value's 1-based position in its block.
        var lines = run.Events("processedEvent").Where(e => e["deviceId"] != null).Take(3).Select(e => $"{e["lineNumber"]}:{e["lineStatus"]}:{e["extraInfo"]!["e5"]}");
        Assert.Equal(new[] { "2:1:42", "1:1:1", "2:1:1" }, lines);
    }

    [Fact]
    public void HeartbeatComesAfterItsIntervalWithNothingChanging()
    {
        using var run = new Run(5123, 5223);
        Assert.True(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 201));
        // Event 200 must be absent for 50 seconds and present within the next 30, which bounds the
        // interval on both sides.
        Assert.False(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 200, seconds: 50));
        Assert.True(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 200 && e["extraInfo"]!["e1"]!.ToString() == "Heartbeat", seconds: 30));
        Assert.Contains(run.Events("rawEvent"), e => e["requestSent"]!.ToString() == "Heart Beat");
    }

    [Fact]
    public void StoppedDeviceIsReportedLostAndReconnected()
    {
        using var run = new Run(5124, 5224);
        Assert.True(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 201));
        // Killing the script closes the Modbus connection, so the service must record event 201
        // with e1 "0".
        run.StopDevice();
        Assert.True(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 201 && e["extraInfo"]!["e1"]!.ToString() == "0"));
        run.StartDevice();
        // count 2: the first connection and the reconnection each leave an event 201 with e1 "1".
        Assert.True(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 201 && e["extraInfo"]!["e1"]!.ToString() == "1", 2));
        Assert.Contains("Communication exception occurred", run.Service.Logs());
    }

    [Fact]
    public void IoLogPostIsStoredAsTheMachinesRawEventAndAnUnknownUidIsDropped()
    {
        using var run = new Run(5125, 5225);
        Assert.True(run.WaitFor("processedEvent", e => (int)e["eventId"]! == 201));
        // Both posts answer OK; only the one whose UID equals the saved machine's serial is
        // stored.
        Assert.Equal(HttpStatusCode.OK, run.Post("io_log", """{"PE": 1, "UID": "DVPSE-0001", "TIM": "2026-01-02 03:04:05", "MAC": "00:11:22:33:44:55", "Record": [[1, 1], [2, 0]]}"""));
        Assert.Equal(HttpStatusCode.OK, run.Post("io_log", """{"PE": 1, "UID": "DVPSE-9999", "TIM": "2026-01-02 03:04:06", "MAC": "00:11:22:33:44:66", "Record": [[1, 1]]}"""));
        // occuredAt is taken from TIM and written in ISO form with a "T" separator.
        Assert.True(run.WaitFor("rawEvent", e => e["dataReceived"]!.ToString().Contains("\"UID\":\"DVPSE-0001\"") && e["occuredAt"]!.ToString() == "2026-01-02T03:04:05"));
        Assert.DoesNotContain(run.Events("rawEvent"), e => e["dataReceived"]!.ToString().Contains("DVPSE-9999"));
        Assert.Contains("Event received from device 'DVPSE-9999', but no connector is registered.", run.Service.Logs());
    }

    // The device stand-in on devicePort, the service on servicePort, and machine 1 saved and started against the device.
    private sealed class Run : IDisposable
    {
        private readonly int _devicePort;
        /// <summary>
        /// Replaced on every StartDevice, so StopDevice kills only the latest script process.
        /// </summary>
        private Process _device;
        public ServiceProcess Service { get; }
        /// <summary>
        /// The script reads this file, so rewriting it changes the device's memory while it runs.
        /// </summary>
        public string DeviceFile { get; } = Path.GetTempFileName();

        /// <summary>
        /// The file is written before the script starts, and the script starts before the service,
        /// because starting the machine connects to the device at once.
        /// </summary>
        public Run(int servicePort, int devicePort)
        {
            _devicePort = devicePort;
            File.WriteAllText(DeviceFile, Device);
            StartDevice();
            Service = ServiceProcess.Start(servicePort);
            // Each block reads from address 0 and reports only on change; the counts 3, 2 and 2
            // match the arrays in Device.
            string block(int method, int count) => $$"""{"StartAddress": "0", "NumberofRegister": {{count}}, "Datatype": "", "SendonDataChange": "true", "ReadingMethod": {{method}}}""";
            var settings = $$"""{"IpAddress": "127.0.0.1", "PortNumber": {{devicePort}}, "ScanningInterval": 500, "ReadParameters": [{{block(1, 3)}}, {{block(2, 2)}}, {{block(3, 2)}}]}""";
            var machine = new JsonObject { ["Name"] = "Delta1", ["DeviceSerialNumber"] = "DVPSE-0001", ["Settings"] = settings, ["DeviceType"] = new JsonObject { ["Id"] = 21, ["Name"] = "Delta DVP SE" } };
            Assert.Equal(HttpStatusCode.OK, Post("api/machine/save", machine.ToJsonString()));
            // The start call and every event query address machine 1, the id the freshly saved
            // machine is expected to get.
            Assert.Equal(HttpStatusCode.OK, Service.Http.GetAsync("api/machine/start?machineId=1").Result.StatusCode);
        }

        public void StartDevice()
        {
            var dir = AppContext.BaseDirectory;
            // Walks up from the test binaries' directory until it reaches the folder that holds
            // the script.
            while (!File.Exists(Path.Combine(dir, "stubs", "DeltaPlc", "delta_plc.py")))
                dir = Path.GetDirectoryName(dir)!;
            _device = Process.Start("/usr/bin/python3", [Path.Combine(dir, "stubs", "DeltaPlc", "delta_plc.py"), _devicePort.ToString(), DeviceFile]);
            // Gives the script time to bind its port before anything connects.
            Thread.Sleep(1500);
        }

        public void StopDevice()
        {
            _device.Kill();
            // Waiting for exit frees the port before a later StartDevice binds it again.
            _device.WaitForExit();
        }

        public HttpStatusCode Post(string path, string json) =>
            Service.Http.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json")).Result.StatusCode;

        // newest first, as the API answers
        public List<JsonNode> Events(string api) =>
            JsonNode.Parse(Service.Http.GetStringAsync($"api/{api}?machineId=1&from=2020-01-01&to=2030-01-01&pageNumber=1&pageSize=1000").Result)!.AsArray().ToList()!;

        /// <summary>
        /// Polls every 500 ms and returns true once at least count events match. It returns false
        /// instead of failing at timeout, so a test can also assert absence.
        /// </summary>
        public bool WaitFor(string api, Func<JsonNode, bool> match, int count = 1, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(500))
                if (Events(api).Count(match) >= count)
                    return true;
            return false;
        }

        public void Dispose()
        {
            Service?.Dispose();
            // StopDevice also works after an earlier stop, because StartDevice has replaced the
            // process by then.
            StopDevice();
            File.Delete(DeviceFile);
        }
    }
}
