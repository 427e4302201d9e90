/*
 * Copies the test output folder, except data and logs, into a new temp folder and applies the
 * settings change to its appsettings.json. It then runs the service from there and blocks until
 * the service prints a first line and answers api/deviceType. Stop sends SIGTERM and waits for the
 * exit. Dispose kills the process tree and removes the folder, so a test that reads files written
 * at shutdown calls Stop first.
 */
using System.Diagnostics;
using System.Text.Json.Nodes;

namespace SolbeRa.Connect.Tests.Support;

// Starts the service as the README does (dotnet SolbeRa.Connect.Service.dll), from a private copy of its
// output folder so that each run has its own appsettings.json, data/ and logs/.
public sealed class ServiceProcess : IDisposable
{
    private readonly Process _process;
    public string Dir { get; }
    public HttpClient Http { get; }
    public int Pid => _process.Id;

    private ServiceProcess(string dir, int port)
    {
        Dir = dir;
        var info = new ProcessStartInfo("dotnet", Path.Combine(dir, "SolbeRa.Connect.Service.dll"))
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        // The port reaches the service through BaseURL, and the client below uses the same
        // address.
        info.Environment["BaseURL"] = $"http://127.0.0.1:{port}";
        info.Environment["ASPNETCORE_ENVIRONMENT"] = "Production";
        _process = Process.Start(info)!;
        // Standard error is read and discarded so that a full pipe cannot block the service.
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginErrorReadLine();
        Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
        // The first output line marks the process as up; a null line means output closed first,
        // and the wait ends after 60 seconds.
        var started = _process.StandardOutput.ReadLineAsync();
        if (!started.Wait(TimeSpan.FromSeconds(60)) || started.Result == null)
            throw new InvalidOperationException("The service did not start.");
        // The rest of standard output is drained in the background for the same reason.
        _process.StandardOutput.ReadToEndAsync();
        // Up to 100 tries, 200 ms apart, about 20 seconds in all. Any HTTP answer counts; only
        // failed connections retry.
        for (var i = 0; i < 100; i++)
        {
            try { Http.GetAsync("api/deviceType").Wait(); return; }
            catch (AggregateException) { Thread.Sleep(200); }
        }
        throw new InvalidOperationException("The service does not answer.");
    }

    // settings: changes to appsettings.json for this run
    public static ServiceProcess Start(int port, Action<JsonObject> settings = null)
    {
        // The port and a new GUID keep parallel and repeated runs in separate folders.
        var dir = Path.Combine(Path.GetTempPath(), $"solbera-{port}-{Guid.NewGuid():N}");
        Copy(AppContext.BaseDirectory, dir);
        var file = Path.Combine(dir, "appsettings.json");
        var json = JsonNode.Parse(File.ReadAllText(file))!.AsObject();
        settings?.Invoke(json);
        File.WriteAllText(file, json.ToJsonString());
        return new ServiceProcess(dir, port);
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var sub in Directory.GetDirectories(from))
        {
            var name = Path.GetFileName(sub);
            // Skipping data and logs means a run starts without the databases and logs of earlier
            // runs.
            if (name is not ("data" or "logs"))
                Copy(sub, Path.Combine(to, name));
        }
    }

    /// <summary>
    /// FileShare.ReadWrite lets the test read logs the running service still has open.
    /// </summary>
    public string Logs() => string.Join("\n", Directory.Exists(Path.Combine(Dir, "logs"))
        ? Directory.GetFiles(Path.Combine(Dir, "logs"), "*", SearchOption.AllDirectories).Select(f =>
          { using var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite); return new StreamReader(s).ReadToEnd(); })
        : []);

    // Stops the service as a service manager does (SIGTERM), so that its hosted services run their Stop.
    public void Stop()
    {
        Process.Start("kill", $"-TERM {_process.Id}")!.WaitForExit();
        Assert.True(_process.WaitForExit(30000), "The service did not stop.");
    }

    public void Dispose()
    {
        // Kill throws InvalidOperationException when the process has already exited, as after
        // Stop, and that is ignored.
        try { _process.Kill(true); _process.WaitForExit(10000); } catch (InvalidOperationException) { }
        Http.Dispose();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
