// Interim stand-in for NormeTra.UaClient.Discovery, compiled into the service only while the vendored
// OPC UA SDK (005_ClientServer, 008_NormeTraUaBase) is not yet in the build. It discovers nothing: every call
// throws, so MachineAPIModule.GetEndpoints takes its own error path (logged, empty list).
// The service's build file drops it as soon as 005_ClientServer/NormeTra.UaClient.csproj exists.
namespace NormeTra.UaClient
{
    public class Discovery : IDisposable
    {
        public List<EndpointDescription> GetEndpoints(string discoveryUrl)
            => throw new InvalidOperationException("The OPC UA SDK (NormeTra.UaClient) is not in this build yet.");

        public void Dispose() { }
    }

    public class EndpointDescription
    {
        public string SecurityPolicyUri { get; set; }
        public int SecurityMode { get; set; }
    }
}
