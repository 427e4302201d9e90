using System.Diagnostics;
using System.Net.Sockets;
using System.Text.Json.Nodes;

namespace SolbeRa.Connect.Tests.Support;

// Runs one of the Python stand-ins of stubs/ (eventhub, portal) on 127.0.0.1:port, with its own store file.
public sealed class StandInServer : IDisposable
{
    private readonly string _script;
    private Process _process;
    public int Port { get; }
    /// <summary>
    /// The store path is fixed per instance, so records survive a Stop and a later Start.
    /// </summary>
    public string Store { get; } = Path.Combine(Path.GetTempPath(), $"standin-{Guid.NewGuid():N}.jsonl");

    private StandInServer(string name, int port)
    {
        var root = AppContext.BaseDirectory;
        // Walks up from the test output folder to the one holding the solution, and fails if none
        // does.
        while (!File.Exists(Path.Combine(root, "SolbeRa.Connect.sln")))
            root = Path.GetDirectoryName(root);
        _script = Path.Combine(root, "stubs", name, name + ".py");
        Port = port;
    }

    // name: the stub folder (eventhub, portal); started: false to only reserve the port and store
    public static StandInServer Start(string name, int port, bool started = true)
    {
        var server = new StandInServer(name, port);
        if (started)
            server.Start();
        return server;
    }

    public void Start()
    {
        _process = Process.Start(new ProcessStartInfo("python3", $"{_script} --port {Port} --store {Store}"));
        // Ready once a TCP connect succeeds: 50 tries 100 ms apart, about 5 s.
        for (var i = 0; i < 50; i++)
        {
            try { using var tcp = new TcpClient("127.0.0.1", Port); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        throw new InvalidOperationException($"{_script} does not listen on {Port}.");
    }

    public void Stop()
    {
        // Does nothing when never started or already stopped.
        _process?.Kill();
        _process?.WaitForExit();
        _process = null;
    }

    /// <summary>
    /// One JSON record per line. The list is empty before the stub has written anything.
    /// </summary>
    public List<JsonNode> Records() => File.Exists(Store) ? File.ReadAllLines(Store).Select(l => JsonNode.Parse(l)).ToList() : [];

    // Waits up to 20 s for records that match
    public List<JsonNode> WaitFor(Func<JsonNode, bool> match, int count = 1)
    {
        // 100 tries of 200 ms. The matches found are returned even when fewer than count, so
        // callers check the count.
        for (var i = 0; i < 100 && Records().Count(match) < count; i++)
            Thread.Sleep(200);
        return Records().Where(match).ToList();
    }

    public void Dispose()
    {
        Stop();
        File.Delete(Store);
    }
}
