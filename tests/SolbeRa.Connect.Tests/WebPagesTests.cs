using System.Net;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

public sealed class WebPagesFixture : IDisposable
{
    public StandInServer Portal { get; } = StandInServer.Start("portal", 5231);
    public ServiceProcess Service { get; } = ServiceProcess.Start(5131, s => s["PortalUrl"] = "http://127.0.0.1:5231");
    public void Dispose() { Service.Dispose(); Portal.Dispose(); }
}

// The web pages, served by the service started as the README starts it.
public class WebPagesTests : IClassFixture<WebPagesFixture>
{
    private readonly HttpClient _http;

    public WebPagesTests(WebPagesFixture fixture) => _http = fixture.Service.Http;

    private string Page(string url, string heading)
    {
        var response = _http.GetAsync(url).Result;
        // The body is read before the status check, so a failure reports the URL and the status
        // that came back.
        var html = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.StatusCode == HttpStatusCode.OK, url + " answered " + response.StatusCode);
        Assert.Contains("<h1>" + heading + "</h1>", html);
        // The LiteMachine link is expected on every page, which shows the page was rendered inside
        // the layout.
        Assert.Contains("href=\"/Device/LiteMachine\"", html);
        return html;
    }

    [Fact]
    public void EachActionRendersItsPageInTheLayout()
    {
        foreach (var (url, heading) in new[] { ("Home/Privacy", "Privacy"), ("Account/Login", "Login"), ("Account/LiteIndex", "SolbeRa Connect"),
            ("Account/LiteLogin", "Register connector"), ("Account/changePassword", "Change password"), ("Account/Resetpassword", "Reset password"),
            ("Device/Machine", "Machines"), ("Device/LiteMachine", "Machines"), ("Device/Create", "Add machine"), ("Device/Save", "Add machine"),
            ("Device/LiteEdit?id=1", "Edit machine"), ("Device/ChangePass", "Change password"), ("Monitor/Monitor", "Monitor"),
            ("HistoricEvents/HistoricEvent", "Historic events"), ("Activate/Activate", "Activate") })
            Page(url, heading);
        // The error page shows a request id made of hex digits and hyphens.
        Assert.Matches("Request ID: <code>[0-9a-f-]+</code>", Page("Home/Error", "Error"));
    }

    [Fact]
    public void EachSettingsScreenIsReachedByItsFileNameAndRendersTheSharedScreen()
    {
        foreach (var screen in new[] { "fanucFocas", "fanucFocasIHM", "MachineEvent", "AdamEvents", "MTConnect", "WiseEvent", "haasEvents", "opcEvent",
            "PlcEvent", "ModbusSerialPort", "ModbusTcpIp", "ModbusTcpIpEvent", "MitsubushiEvent", "DeltaDvpSeEvent", "DeltaDvpseEventTelemetry",
            "BrotherHTTPEvents", "MTConnectHucro", "MTConnectHaas", "MTConnectClient", "MTConnectDMG", "BrotheropcEvent", "MTConnectMitsubushi", "opcFoundation" })
        {
            // The settings URL with a .html file name redirects to the screen's own action, and
            // that page carries the screen name in a script constant.
            var response = _http.GetAsync("settings?screen=" + screen + ".html").Result;
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/Settings/" + screen, response.Headers.Location!.OriginalString);
            Assert.Contains("const screen = '" + screen + "'", Page("Settings/" + screen, screen));
        }
        // A file name with no matching screen answers 404 rather than a redirect.
        Assert.Equal(HttpStatusCode.NotFound, _http.GetAsync("settings?screen=unknown.html").Result.StatusCode);
    }

    private string LoginAnswer(string userName, string password)
    {
        var response = _http.PostAsync("Account/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userName"] = userName, ["password"] = password })).Result;
        // Returns the redirect target, or else the status name, so one string covers both a
        // redirect back to the form and an error.
        return response.StatusCode == HttpStatusCode.Redirect ? response.Headers.Location!.OriginalString : response.StatusCode.ToString();
    }

    [Fact]
    public void TheLoginFormComesBackOnAnEmptyFieldAWrongOrAnOldPassword()
    {
        Assert.Equal("/Account/Login", LoginAnswer("", "admin"));
        Assert.Equal("/Account/Login", LoginAnswer("admin", ""));
        Assert.Equal("/Account/Login", LoginAnswer("admin", "wrong"));
        // This successful login signs the client in, and the password change below needs that.
        Assert.Equal("/Device/LiteMachine", LoginAnswer("admin", "admin"));
        var change = new FormUrlEncodedContent(new Dictionary<string, string> { ["loginName"] = "admin", ["loginPassword"] = "web-n3w" });
        Assert.Equal("200", _http.PostAsync("api/Login/changePassword", change).Result.Content.ReadAsStringAsync().Result);
        // After the change the old password brings the form back, and only the new one signs in.
        Assert.Equal("/Account/Login", LoginAnswer("admin", "admin"));
        Assert.Equal("/Device/LiteMachine", LoginAnswer("admin", "web-n3w"));
    }
}
