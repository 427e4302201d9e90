/*
 * Checks the service's endpoint-discovery API end to end, against a real OPC UA server script and
 * against addresses where nothing answers. The first test starts the server, then the service,
 * asks for the endpoints, and kills the server however the request ends. The second expects an
 * empty JSON array and one logged discovery error for each failed call.
 */
using System.Diagnostics;
using System.Net;
using System.Text.Json.Nodes;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests.NormeTra;

// api/machine/getEndPoint (MachineAPIModule -> NormeTra.UaClient.Discovery -> NormeTra.UaBase transport) against a real
// OPC UA server: stubs/opcua-server (node-opcua-server; .ci/run runs its npm install).
public class DiscoveryTests
{
    [Fact]
    public void GetEndPoint_lists_each_endpoint_the_OPC_UA_server_offers()
    {
        // The server listens on 4850 and the service on 4852, so the two never share a port.
        var server = StartOpcUaServer(4850);
        string json;
        try
        {
            using var service = ServiceProcess.Start(4852);
            json = service.Http.GetStringAsync("api/machine/getEndPoint?endPoint=opc.tcp://127.0.0.1:4850").Result;
        }
        finally
        {
            // Kill(true) ends the whole process tree, so nothing the script spawned keeps the
            // port.
            server.Kill(true);
            server.Dispose();
        }
        // Sorting makes the comparison independent of the order in which the server lists its
        // endpoints.
        var endpoints = JsonNode.Parse(json)!.AsArray().Select(e => $"{e!["securityPolicyUri"]} {e["securityMode"]}").Order().ToList();

        Assert.Equal(new[]
        {
            "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep Sign",
            "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep SignAndEncrypt",
            "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256 Sign",
            "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256 SignAndEncrypt",
            "http://opcfoundation.org/UA/SecurityPolicy#None None",
        }, endpoints);
    }

    [Fact]
    public void GetEndPoint_answers_an_empty_list_where_no_server_listens_or_the_url_is_malformed()
    {
        using var service = ServiceProcess.Start(4853);

        // Nothing listens on 4859, and the second URL lacks "://" and has no numeric port.
        Assert.Equal("[]", service.Http.GetStringAsync("api/machine/getEndPoint?endPoint=opc.tcp://127.0.0.1:4859").Result);
        Assert.Equal("[]", service.Http.GetStringAsync("api/machine/getEndPoint?endPoint=opc.tcp//no-port:x").Result);
        // The service keeps answering other requests after both failures.
        Assert.Equal(HttpStatusCode.OK, service.Http.GetAsync("api/deviceType").Result.StatusCode);
        Thread.Sleep(500);
        // Splitting on the message and subtracting one counts its occurrences; the pause before it
        // lets the log catch up.
        Assert.Equal(2, service.Logs().Split("GetEndpoints: Error while discovering endpoints").Length - 1);
    }

    // Runs stubs/opcua-server/server.js until it reports that it listens.
    private static Process StartOpcUaServer(int port)
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs", "opcua-server", "server.js")))
            dir = Path.GetDirectoryName(dir)!;
        var process = Process.Start(new ProcessStartInfo("node", $"server.js {port}")
        {
            WorkingDirectory = Path.Combine(dir, "stubs", "opcua-server"),
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        // stderr is drained in the background so a full pipe cannot stall the server.
        process.BeginErrorReadLine();
        string line;
        // Reads until the ready line; a null line means the process ended without reporting it.
        while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("OPC UA server listening")) { }
        Assert.NotNull(line);
        // Keeps draining stdout in the background for the same reason.
        process.StandardOutput.ReadToEndAsync();
        return process;
    }
}
