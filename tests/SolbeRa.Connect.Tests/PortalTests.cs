/*
 * Drives login, connector-ID verification, activation and machine saving through the service's
 * HTTP endpoints while a portal process started by StandInServer records the calls it gets. The
 * tests read each record's path, query and session fields. Each test starts its own portal and
 * service on its own port pair, so records never mix. Later steps stop the portal or store an
 * activation to reach further branches of the same flow.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.SQLite.Repository;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

// The portal flows through the controllers as the service joins them, against the portal stand-in,
// whose licence calls always refuse.
public class PortalTests
{
    /// <summary>
    /// PortalUrl in the copied appsettings.json points the service at portalPort, so its portal
    /// calls reach the process the test started there.
    /// </summary>
    private static ServiceProcess Start(int port, int portalPort) =>
        ServiceProcess.Start(port, s => s["PortalUrl"] = $"http://127.0.0.1:{portalPort}");

    /// <summary>
    /// The client follows no redirects, so callers read the Location header to see where the login
    /// sent the user.
    /// </summary>
    private static HttpResponseMessage Login(ServiceProcess service, string userName, string password) =>
        service.Http.PostAsync("Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userName"] = userName, ["password"] = password })).Result;

    /// <summary>
    /// Writes an activated record straight into the run's data folder through the repository, so
    /// the service treats the customer as activated without any portal call.
    /// </summary>
    private static void StoreActivation(ServiceProcess service) =>
        new ActivateRepository().Save(Path.Combine(service.Dir, "data"), new Activate { CustomerCode = "C1", PlantCode = "P1", IsActivated = true, ConnectorId = "LWC-7" });

    private static string PathOf(JsonNode record) => (string)record["path"];

    [Fact]
    public void LoginSignsInSendsTheHardwareAndLandsOnLiteMachineWithNoMachineAdded()
    {
        using var portal = StandInServer.Start("portal", 5245);
        using var service = Start(5145, 5245);

        var login = Login(service, "admin", "admin");
        Assert.Equal("/Device/LiteMachine", login.Headers.Location!.OriginalString);
        Assert.Contains(login.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore.Cookies="));
        // A good local password makes the service open a portal session first and then send the
        // validation, in that order.
        Assert.Equal(["/api/portalSession", "/api/customer/lwLiteConnector/validation"], portal.Records().Select(PathOf));
        var validation = portal.Records()[1];
        Assert.True((bool)validation["session"]);
        // sysDetails arrives as a JSON string inside the query, so it is parsed a second time to
        // reach the CPU serial and the list of disk serials.
        var sysDetails = JsonNode.Parse((string)validation["query"]!["sysDetails"])!;
        Assert.False(string.IsNullOrEmpty((string)sysDetails["CpuSerialNumber"]));
        Assert.NotEmpty(sysDetails["HardDiskSerialNumber"]!.AsArray());
        Assert.Empty(service.Http.GetFromJsonAsync<JsonArray>("api/machine").Result!);

        // Wrong and empty passwords are turned back at the local check, so the record count stays
        // at two.
        Assert.Equal("/Account/Login", Login(service, "admin", "wrong").Headers.Location!.OriginalString);
        Assert.Equal("/Account/Login", Login(service, "admin", "").Headers.Location!.OriginalString);
        var logout = service.Http.GetAsync("Account/Logout").Result;
        Assert.Equal("/Account/Login", logout.Headers.Location!.OriginalString);
        Assert.Contains(logout.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore.Cookies=;"));
        Assert.Equal(2, portal.Records().Count);

        portal.Stop();
        // With the portal gone, a correct login cannot finish its portal calls and is answered
        // with 500 instead of a redirect.
        Assert.Equal(HttpStatusCode.InternalServerError, Login(service, "admin", "admin").StatusCode);
    }

    [Fact]
    public void VerifyConnectorIdIsRefusedAtRegistration()
    {
        using var portal = StandInServer.Start("portal", 5246);
        using var service = Start(5146, 5246);

        // A known ID and an empty one fail alike, and each request makes a session call and a
        // register call, giving four records.
        foreach (var id in new[] { "LWC-7", "" })
        {
            var response = service.Http.GetAsync($"api/Login/verifyConnectorID?connectorUniqueId={id}").Result;
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("Validation failed.", (string)JsonNode.Parse(response.Content.ReadAsStringAsync().Result)!["message"]);
        }
        Assert.Equal(["/api/portalSession", "/api/customer/lwLiteConnector/register"], portal.Records().Select(PathOf).Distinct());
        Assert.Equal(4, portal.Records().Count);

        portal.Stop();
        var stopped = service.Http.GetAsync("api/Login/verifyConnectorID?connectorUniqueId=LWC-7").Result;
        Assert.Equal(HttpStatusCode.BadRequest, stopped.StatusCode);
        Assert.Null(JsonNode.Parse(stopped.Content.ReadAsStringAsync().Result)!["content"]);
    }

    [Fact]
    public void ActivationIsRefusedByThePortalAndNeedsCodesAndNoEarlierActivation()
    {
        using var portal = StandInServer.Start("portal", 5247);
        using var service = Start(5147, 5247);
        string Activate(object body) => service.Http.PostAsJsonAsync("api/activate", body).Result.Content.ReadAsStringAsync().Result;

        // The portal's refusal comes back as the body text 500 after one activate call whose path
        // carries both codes. A missing plant code gives 400 with no further portal call.
        Assert.Equal("500", Activate(new { customerCode = "C1", plantCode = "P1" }));
        Assert.Equal("/api/customer/activate/C1/P1", PathOf(portal.Records().Single()));
        Assert.Equal("false", service.Http.GetStringAsync("api/activate/check").Result);
        Assert.Equal("400", Activate(new { customerCode = "C1" }));

        StoreActivation(service);
        // With an activation stored, the request gets 409 before reaching the portal, so the
        // record count stays at one.
        Assert.Equal("409", Activate(new { customerCode = "C1", plantCode = "P1" }));
        Assert.Single(portal.Records());
    }

    [Fact]
    public void SavingOrEditingASendingMachineIsRefusedUnactivatedAndByDeviceVerification()
    {
        using var portal = StandInServer.Start("portal", 5248);
        using var service = Start(5148, 5248);
        HttpResponseMessage Post(string action) => service.Http.PostAsJsonAsync($"api/machine/{action}",
            new { name = "Press-1", deviceSerialNumber = "SN-1", sendDataToServer = true, deviceType = new { id = 5 } }).Result;

        // Before activation the save is refused without a portal call. Once activated, save and
        // edit each ask the portal to verify SN-1: save answers 400, edit answers 500, and no
        // machine is stored.
        var unactivated = Post("save");
        Assert.Equal(HttpStatusCode.BadRequest, unactivated.StatusCode);
        Assert.Equal("Customer is not activated", unactivated.Content.ReadAsStringAsync().Result);
        Assert.Empty(portal.Records());

        StoreActivation(service);
        var unverified = Post("save");
        Assert.Equal(HttpStatusCode.BadRequest, unverified.StatusCode);
        Assert.Equal("Device is not verified", unverified.Content.ReadAsStringAsync().Result);
        Assert.Equal(HttpStatusCode.InternalServerError, Post("edit").StatusCode);
        Assert.Equal(["SN-1", "SN-1"], portal.Records().Select(r => (string)r["query"]!["deviceSerialNumber"]));
        Assert.Empty(service.Http.GetFromJsonAsync<JsonArray>("api/machine").Result!);
    }
}
