using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

public sealed class LocalServiceFixture : IDisposable
{
    public StandInServer Portal { get; } = StandInServer.Start("portal", 5311);
    public ServiceProcess Service { get; } = ServiceProcess.Start(5301, s => s["PortalUrl"] = "http://127.0.0.1:5311");
    public void Dispose() { Service.Dispose(); Portal.Dispose(); }
}

// The local jobs of the service, started as the README starts it, on an empty database.
public class ServiceStartTests : IClassFixture<LocalServiceFixture>
{
    private readonly ServiceProcess _service;
    private HttpClient Http => _service.Http;

    public ServiceStartTests(LocalServiceFixture fixture) => _service = fixture.Service;

    /// <summary>
    /// Builds the JSON body for a machine: id 0 asks for a new machine, and retainDays sets both
    /// the raw and the processed retention. For example, deviceType 5 sends the type { id = 5, name
    /// = "type5" }.
    /// </summary>
    private static object Machine(string name, string serial, int deviceType, bool send = false, int id = 0, int retainDays = 7) => new
    {
        id, name, deviceSerialNumber = serial, deviceType = new { id = deviceType, name = "type" + deviceType }, settings = "{}",
        sendDataToServer = send, daysToRetainRawEvents = retainDays, daysToRetainProcessedEvents = retainDays
    };

    /// <summary>
    /// Blocks on the request and returns the root of the JSON reply.
    /// </summary>
    private JsonElement Get(string url) => JsonDocument.Parse(Http.GetStringAsync(url).Result).RootElement;

    private int SaveMachine(object machine)
    {
        Assert.Equal(HttpStatusCode.OK, Http.PostAsJsonAsync("api/machine/save", machine).Result.StatusCode);
        // Takes the highest id in the list as the new machine's id, which holds only while ids
        // grow with each save. With machines 1 and 2 already saved, the new one reads as 3.
        return Get("api/machine").EnumerateArray().Max(m => m.GetProperty("id").GetInt32());
    }

    [Fact]
    public void ServiceStartsItsPipelineAndRedirectsTheRootToLiteIndex()
    {
        var response = Http.GetAsync("/").Result;
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/Account/LiteIndex", response.Headers.Location!.OriginalString);
        var logs = _service.Logs();
        Assert.Contains("All pipeline modules started successfully", logs);
        Assert.DoesNotContain("[Error]", logs);
    }

    [Fact]
    public void MachinesAreSavedListedEditedAndDeleted()
    {
        var first = SaveMachine(Machine("Lathe", "SER-L", 5));
        var second = SaveMachine(Machine("Mill", "SER-M", 12));
        Assert.Equal("SER-M", Get("api/machine?name=Mill")[0].GetProperty("deviceSerialNumber").GetString());
        Assert.Equal("Lathe", Get($"api/machine/getMachine?id={first}").GetProperty("name").GetString());

        Assert.Equal(HttpStatusCode.OK, Http.PostAsJsonAsync("api/machine/edit", Machine("Lathe 2", "SER-L", 5, id: first)).Result.StatusCode);
        Assert.Equal("Lathe 2", Get($"api/machine/getMachine?id={first}").GetProperty("name").GetString());

        Assert.Equal(HttpStatusCode.OK, Http.DeleteAsync($"api/machine?machineId={second}").Result.StatusCode);
        Assert.DoesNotContain(Get("api/machine").EnumerateArray(), m => m.GetProperty("id").GetInt32() == second);
        // Deleting a machine leaves the endpoint answering true.
        Assert.True(Get("api/machine/checkAllowMultiple").GetBoolean());
    }

    // A browser page of another origin posts JSON to the API: the preflight must allow the Content-Type header.
    [Fact]
    public void ACrossOriginPreflightAllowsTheContentTypeHeader()
    {
        var preflight = new HttpRequestMessage(HttpMethod.Options, "api/machine/save");
        preflight.Headers.Add("Origin", "http://localhost:8080");
        preflight.Headers.Add("Access-Control-Request-Method", "POST");
        preflight.Headers.Add("Access-Control-Request-Headers", "content-type");
        var response = Http.SendAsync(preflight).Result;
        Assert.True(response.Headers.TryGetValues("Access-Control-Allow-Headers", out var allowed));
        // Joins every header value and splits on commas, so the check works whether the service
        // sends one comma-separated value or several values.
        var names = string.Join(",", allowed!).Split(',').Select(h => h.Trim()).ToList();
        Assert.Contains(names, h => h.Equals("content-type", StringComparison.OrdinalIgnoreCase));
        Assert.All(names, h => Assert.Matches("^[A-Za-z-]+$", h)); // a browser reads the list as header names
    }

    [Fact]
    public void DeregisterLeavesTheMachineNotSending()
    {
        var machine = SaveMachine(Machine("Quiet", "SER-Q", 5));
        // The body asks for sendDataToServer = true, yet the machine is read back as not sending,
        // so deregister clears the flag whatever the body says.
        Assert.Equal(HttpStatusCode.OK, Http.PostAsJsonAsync("api/machine/deregister", new { id = machine, sendDataToServer = true }).Result.StatusCode);
        Assert.False(Get($"api/machine/getMachine?id={machine}").GetProperty("sendDataToServer").GetBoolean());
    }

    // Each settings read builds its configuration without a file watcher: reads hold no inotify instance.
    [Fact]
    public void SettingsReadsLeaveNoFileWatchers()
    {
        // Counts the process's open file descriptors whose link target is an inotify instance,
        // which exists only on Linux, under /proc.
        int Watchers() => Directory.GetFiles($"/proc/{_service.Pid}/fd").Count(f => new FileInfo(f).LinkTarget == "anon_inode:inotify");
        // One read before the baseline, so work done on the first request is not counted as a
        // leak. For example, if the count is 3 here, it must still be 3 after 100 more reads.
        Get("api/machine");
        var before = Watchers();
        for (var i = 0; i < 100; i++)
            Get("api/machine");
        Assert.Equal(before, Watchers());
    }

    [Fact]
    public void DeviceTypesComeWithTheirParsedFields()
    {
        var types = Get("api/deviceType").EnumerateArray().ToList();
        // Device type 5 must exist on an empty database.
        var fanuc = types.Single(t => t.GetProperty("id").GetInt32() == 5);
        Assert.Equal("SolbeRa.Connect.FanucFocasAdapter", fanuc.GetProperty("connectorAssemblyName").GetString());
        Assert.Contains(fanuc.GetProperty("fields").EnumerateArray(), f => f.GetProperty("name").GetString() == "IpAddress");
    }

    [Fact]
    public void EventsArePagedAndFilteredByDate()
    {
        var machine = SaveMachine(Machine("Events", "SER-E", 5));
        foreach (var day in new[] { "2026-11-01", "2026-11-05", "2026-11-09" })
        {
            Http.PostAsJsonAsync("api/rawEvent", new { machineId = machine, requestSent = "q", dataReceived = day, occuredAt = day + "T10:00:00" }).Result.EnsureSuccessStatusCode();
            Http.PostAsJsonAsync("api/processedEvent", new { machineId = machine, eventId = 70, clientRefId = day, occuredAt = day + "T10:00:00" }).Result.EnsureSuccessStatusCode();
        }
        // Without from, to or paging, all three raw events come back.
        Assert.Equal(3, Get($"api/rawEvent?machineId={machine}").GetArrayLength());
        var page = Get($"api/rawEvent?machineId={machine}&from=2026-11-04&to=2026-11-30&pageNumber=2&pageSize=1");
        // The date filter keeps 11-05 and 11-09, and page 2 of size 1 holds 11-05, so the raw
        // events come newest first with pages counted from 1.
        Assert.Equal("2026-11-05", page[0].GetProperty("dataReceived").GetString());
        var processed = Get($"api/processedEvent?machineId={machine}&from=2026-11-04&to=2026-11-30&pageNumber=1&pageSize=10");
        // Processed events are also sorted newest first.
        Assert.Equal(new[] { "2026-11-09", "2026-11-05" }, processed.EnumerateArray().Select(e => e.GetProperty("clientRefId").GetString()));
    }

    /// <summary>
    /// Posts a form and blocks. The field names default to the ones the password API reads, while
    /// the login page takes userName and password.
    /// </summary>
    private HttpResponseMessage Post(string url, string name, string password, string nameField = "loginName", string passwordField = "loginPassword") =>
        Http.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string> { [nameField] = name, [passwordField] = password })).Result;

    // Only a signed-in user changes a password, and the new one goes in the request's body, not its URL.
    [Fact]
    public void ChangePasswordChangesTheUserThatLoginReads()
    {
        using var db = new SqliteConnection($"Data Source={Path.Combine(_service.Dir, "data", "LWC.db")}");
        db.Open();
        // Reads the admin's Password column straight from LWC.db and compares it to the typed
        // text.
        string Password() => (string)new SqliteCommand("select Password from User where LoginName = 'admin'", db).ExecuteScalar()!;
        // A GET with the password in the query string must not change it; the next check confirms
        // the stored value is still admin.
        Http.GetAsync("api/Login/changePassword?loginName=admin&loginPassword=anon").Wait();
        Assert.Equal(HttpStatusCode.Unauthorized, Post("api/Login/changePassword", "admin", "anon").StatusCode);
        Assert.Equal("admin", Password());

        // A successful login redirects to LiteMachine, and later posts on the same client count as
        // signed in, as the 200 that follows shows.
        Assert.Equal("/Device/LiteMachine", Post("Account/Login", "admin", "admin", "userName", "password").Headers.Location!.OriginalString);
        // The change endpoint answers with a status code as text in its body: "400" for an empty
        // login name, "200" on success.
        Assert.Equal("400", Post("api/Login/changePassword", "", "x").Content.ReadAsStringAsync().Result);
        Assert.Equal("200", Post("api/Login/changePassword", "admin", "n3w").Content.ReadAsStringAsync().Result);
        Assert.Equal("n3w", Password());
    }

    [Fact]
    public void AMachinesLogFilesAreListedAndDownloaded()
    {
        var machine = SaveMachine(Machine("Logged", "SER-G", 5));
        // Log files go under logs, then type5, then the machine's name, matching the type name
        // that Machine sends for device type 5.
        var folder = Path.Combine(_service.Dir, "logs", "type5", "Logged");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Logged_20261201.log"), "line one");
        var files = Get($"api/machine/getLogFiles?machineId={machine}");
        Assert.Equal("Logged_20261201.log", files[0].GetProperty("fileName").GetString());
        Assert.Equal("line one", Http.GetStringAsync($"api/machine/downloadLog?machineId={machine}&fileName=Logged_20261201.log").Result);
        // A file name that climbs out of the machine's log folder is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, Http.GetAsync($"api/machine/downloadLog?machineId={machine}&fileName=../appsettings.json").Result.StatusCode);
    }
}

public class EventRetentionTests
{
    [Fact]
    public void EventsOlderThanTheMachinesRetentionAreDeletedWhenTheServiceStops()
    {
        using var service = ServiceProcess.Start(5302);
        var http = service.Http;
        // With a fresh database this machine is id 1, and the events below use that id.
        http.PostAsJsonAsync("api/machine/save", new { name = "Old", deviceSerialNumber = "SER-O", deviceType = new { id = 5, name = "t" }, settings = "{}", daysToRetainRawEvents = 2, daysToRetainProcessedEvents = 2 }).Result.EnsureSuccessStatusCode();
        // One event five days old and one from now, against a retention of two days, so exactly
        // one event of each kind must survive.
        foreach (var at in new[] { DateTime.Now.AddDays(-5), DateTime.Now })
        {
            http.PostAsJsonAsync("api/rawEvent", new { machineId = 1, dataReceived = "d", occuredAt = at }).Result.EnsureSuccessStatusCode();
            http.PostAsJsonAsync("api/processedEvent", new { machineId = 1, eventId = 70, clientRefId = at.Ticks.ToString(), occuredAt = at }).Result.EnsureSuccessStatusCode();
        }
        Assert.Equal(2, JsonDocument.Parse(http.GetStringAsync("api/rawEvent?machineId=1").Result).RootElement.GetArrayLength());

        // Retention runs when the service stops, so the databases are read only after Stop.
        service.Stop();

        // The event databases are found by searching the whole service directory for rawEvent.db,
        // and processedEvent.db sits in the same folder.
        var folder = Path.GetDirectoryName(Directory.GetFiles(service.Dir, "rawEvent.db", SearchOption.AllDirectories).Single());
        foreach (var (file, table) in new[] { ("rawEvent.db", "RawEvent"), ("processedEvent.db", "ProcessedEvent") })
        {
            using var db = new SqliteConnection($"Data Source={Path.Combine(folder, file)}");
            db.Open();
            // SQLite's count(*) comes back as a long, hence 1L.
            Assert.Equal(1L, new SqliteCommand($"select count(*) from {table}", db).ExecuteScalar());
        }
    }
}

public class MachineUpdateErrorTests
{
    // An update the database refuses is answered as an error, not as saved.
    [Fact]
    public void AMachineUpdateThatFailsIsAnsweredAsAnError()
    {
        using var service = ServiceProcess.Start(5303);
        var http = service.Http;
        http.PostAsJsonAsync("api/machine/save", new { name = "Lathe", deviceSerialNumber = "SER-L", deviceType = new { id = 5, name = "t" }, settings = "{}" }).Result.EnsureSuccessStatusCode();
        // Saving id 1 with a null deviceType and no serial fails with 500.
        Assert.Equal(HttpStatusCode.InternalServerError, http.PostAsJsonAsync("api/machine/save", new { id = 1, name = "Lathe 2", deviceType = (object?)null }).Result.StatusCode);
        // The stored name is still Lathe, so the failed update changed nothing.
        Assert.Equal("Lathe", JsonDocument.Parse(http.GetStringAsync("api/machine/getMachine?id=1").Result).RootElement.GetProperty("name").GetString());
    }
}
