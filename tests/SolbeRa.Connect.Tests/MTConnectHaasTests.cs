/*
 * Runs the service's MTConnect connector against an agent script that serves values from a text
 * data file. Each line of that file is an item id, two more fields and the value. HaasRun copies
 * the template data file into the service directory, starts the agent unless told not to, then
 * saves machine 1 and starts it. Set rewrites one line to change what the agent reports. Raw
 * events are read as (requestSent, dataReceived) pairs, and WaitUntil polls conditions, counting
 * failed requests as not yet true.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

// MTConnect Haas machines through the real service and the stand-in agent stubs/MTConnectAgent/agent.py
public class MTConnectHaasTests
{
    [Fact]
    public void StartedMachineRecordsConnectionAndFirstValues()
    {
        using var run = new HaasRun(5111, 5211);
        // Each pair is a raw event's requestSent and dataReceived, the form Raw returns.
        foreach (var (id, value) in new[] { ("ConnectionEvent", "1"), ("rstat", "READY"), ("mode", "AUTOMATIC"), ("ncprog", "O01000"), ("m30c1", "0"), ("pltnum", "1"), ("sspeed", "0") })
            run.WaitRaw(id, value);
    }

    [Fact]
    public void AgentChangesBecomeRawAndProcessedEvents()
    {
        using var run = new HaasRun(5112, 5212);
        run.WaitRaw("pltnum", "1");
        // Going ACTIVE must produce event 70, carrying the running program in e2, and event 68.
        run.Set("rstat", "ACTIVE");
        Assert.Equal("O01000", run.WaitProcessed(70)["extraInfo"]!["e2"]!.ToString());
        run.WaitProcessed(68);
        run.Set("rstat", "STOPPED");
        run.WaitProcessed(69);
        run.Set("m30c1", "1");
        Assert.Equal("1", run.WaitProcessed(71)["extraInfo"]!["e1"]!.ToString());
        run.Set("pltnum", "2");
        Assert.Equal("2", run.WaitProcessed(80)["extraInfo"]!["e1"]!.ToString());
        // Three changes are written back to back; each must still surface as its own raw event.
        run.Set("sspeed", "1200");
        run.Set("ncprog", "O02000");
        run.Set("mode", "MANUAL");
        run.WaitRaw("sspeed", "1200");
        run.WaitRaw("ncprog", "O02000");
        run.WaitRaw("mode", "MANUAL");
    }

    [Fact]
    public void OutsideAutomaticModeCycleAndPalletMakeNoProcessedEvents()
    {
        using var run = new HaasRun(5113, 5213);
        run.WaitRaw("pltnum", "1");
        // Outside AUTOMATIC mode the later cycle, pallet and count changes are still recorded raw.
        run.Set("mode", "MDI");
        run.WaitRaw("mode", "MDI");
        run.Set("rstat", "ACTIVE");
        run.Set("pltnum", "2");
        run.Set("m30c1", "1");
        run.WaitRaw("m30c1", "1");
        // After three seconds the processed table must still be empty.
        Thread.Sleep(3000);
        Assert.Empty(run.Get("api/processedEvent"));
    }

    [Fact]
    public void HeartbeatComesAfterItsIntervalWithNothingChanging()
    {
        using var run = new HaasRun(5114, 5214);
        run.WaitRaw("pltnum", "1");
        // The heartbeat is allowed up to 80 seconds with no value changes before it appears.
        run.WaitRaw("HeartBeat", "1", 80);
        run.WaitProcessed(200, 20);
    }

    [Fact]
    public void AgentDownIsReportedAndReconnectedWithoutRepeatingValues()
    {
        // With no agent running, the first raw event must be a failed connection.
        using var run = new HaasRun(5115, 5215, startAgent: false);
        run.WaitRaw("ConnectionEvent", "0");
        run.StartAgent();
        run.WaitRaw("rstat", "READY");
        run.StopAgent();
        // Raw is newest first, so this finds a failed connection record newer than the rstat
        // record, left after the agent stopped.
        run.WaitUntil(() => run.Raw().TakeWhile(e => e.Id != "rstat").Any(e => e == ("ConnectionEvent", "0")));
        run.StartAgent();
        run.Set("sspeed", "500");
        run.WaitRaw("sspeed", "500");
        var raw = run.Raw();
        // The first record older than the sspeed change is the successful reconnection.
        Assert.Equal(("ConnectionEvent", "1"), raw.SkipWhile(e => e.Id != "sspeed").Skip(1).First(e => e.Id != "sspeed"));
        // rstat kept its value across the restart, so it was recorded only once.
        Assert.Single(raw, e => e.Id == "rstat");
    }

    [Fact]
    public void MachineStopEndsReading()
    {
        using var run = new HaasRun(5116, 5216);
        run.WaitRaw("pltnum", "1");
        run.Service.Http.GetAsync("api/machine/stop?machineId=1").Result.EnsureSuccessStatusCode();
        run.Set("rstat", "ACTIVE");
        Thread.Sleep(3000);
        Assert.DoesNotContain(run.Raw(), e => e.Id == "rstat" && e.Value == "ACTIVE");
        // The machine list must report that machine 1 is no longer processing.
        Assert.Contains("\"isProcessing\":false", run.Service.Http.GetStringAsync("api/machine").Result);
    }

    internal sealed class HaasRun : IDisposable
    {
        /// <summary>
        /// Resolved once for all runs in the test process.
        /// </summary>
        private static readonly string Stub = FindStub();
        public ServiceProcess Service { get; }
        private readonly string _data;
        private readonly int _agentPort;
        private Process _agent;

        public HaasRun(int servicePort, int agentPort, bool startAgent = true, Action<JsonObject> serviceSettings = null)
        {
            _agentPort = agentPort;
            Service = ServiceProcess.Start(servicePort, serviceSettings);
            _data = Path.Combine(Service.Dir, "haas.data");
            File.Copy(Path.Combine(Stub, "haas.data"), _data);
            if (startAgent) StartAgent();
            // PoolingInterval 200 and RetryAfter 1 keep reads and reconnects fast enough for the
            // test timeouts.
            var settings = $"{{\"IpAddress\":\"127.0.0.1\",\"PortNumber\":{agentPort},\"PoolingInterval\":200,\"RetryAfter\":1,\"InfoReadCount\":10}}";
            var machine = new { name = "VF2", deviceSerialNumber = "HAAS-1", deviceType = new { id = 12, name = "MTConnect Haas" }, settings };
            Service.Http.PostAsJsonAsync("api/machine/save", machine).Result.EnsureSuccessStatusCode();
            Service.Http.GetAsync("api/machine/start?machineId=1").Result.EnsureSuccessStatusCode();
        }

        public void StartAgent()
        {
            // Blocks until the agent's /probe answers with success; refused connections surface
            // from .Result as AggregateException, which WaitUntil treats as false.
            _agent = Process.Start(new ProcessStartInfo("python3", [Path.Combine(Stub, "agent.py"), _agentPort.ToString(), _data]) { RedirectStandardOutput = true })!;
            using var http = new HttpClient();
            WaitUntil(() => http.GetAsync($"http://127.0.0.1:{_agentPort}/probe").Result.IsSuccessStatusCode);
        }

        public void StopAgent()
        {
            _agent.Kill();
            _agent.WaitForExit();
        }

        // Changes a data item's value in the agent's data file (written whole, then moved in place)
        public void Set(string id, string value)
        {
            // Keeps the id and the next two fields and replaces the rest, so "<id> a b OLD"
            // becomes "<id> a b NEW". Other lines are left as they are.
            File.WriteAllText(_data + ".new", Regex.Replace(File.ReadAllText(_data), $@"(?m)^({id} \S+ \S+) .*$", $"${{1}} {value}"));
            // The move with overwrite swaps in the whole new file, so the agent never reads a
            // partial write.
            File.Move(_data + ".new", _data, true);
        }

        public JsonArray Get(string api) =>
            JsonNode.Parse(Service.Http.GetStringAsync($"{api}?machineId=1&from=2000-01-01&to=2100-01-01").Result)!.AsArray();

        // Raw events, newest first
        public List<(string Id, string Value)> Raw() =>
            Get("api/rawEvent").Select(e => (e!["requestSent"]!.ToString(), e["dataReceived"]!.ToString())).ToList();

        public void WaitRaw(string id, string value, int seconds = 20) => WaitUntil(() => Raw().Contains((id, value)), seconds);

        public JsonNode WaitProcessed(int eventId, int seconds = 20)
        {
            JsonNode found = null;
            // The lambda stores the match in found as it tests, so the newest event with that id
            // is returned once the wait ends.
            WaitUntil(() => (found = Get("api/processedEvent").FirstOrDefault(e => (int)e!["eventId"]! == eventId)) != null, seconds);
            return found;
        }

        // A failed request counts as "not yet": a read racing the creation of the machine's event database answers 500
        public void WaitUntil(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!Try(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Only AggregateException, the wrapper .Result puts around a failed request, is turned
        /// into false; any other exception propagates.
        /// </summary>
        private static bool Try(Func<bool> condition)
        {
            try { return condition(); }
            catch (AggregateException) { return false; }
        }

        private static string FindStub()
        {
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "MTConnectAgent"))) dir = Path.GetDirectoryName(dir)!;
            return Path.Combine(dir, "stubs", "MTConnectAgent");
        }

        public void Dispose()
        {
            // Skips StopAgent when the agent was never started (null) or has already exited.
            if (_agent is { HasExited: false }) StopAgent();
            Service.Dispose();
        }
    }
}
