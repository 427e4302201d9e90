// The client's application instance; the process-wide instance is ApplicationInstance.Default (from ApplicationInstanceBase).
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// The OPC UA application of a client process.
    /// </summary>
    public class ApplicationInstance : ApplicationInstanceBase
    {
    }
}
