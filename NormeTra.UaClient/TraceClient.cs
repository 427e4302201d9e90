using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides properties that defines the trace module info.
    /// </summary>
    public class TraceClientModuleInfo : TraceModuleInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public TraceClientModuleInfo()
        {
            // set the unique name of the module.
            Name = "NormeTra.Client";
        }
    }

    /// <summary>
    /// Provides customized tracing support.
    /// </summary>
    public class TraceClient : TraceBase<TraceClientModuleInfo>
    {
    }
}
