using System.Net;

namespace NormeTra.UaBase {
    /// <summary>
    /// Settings required to initialize a TCP listener.
    /// </summary>
    public class TcpProtocolListenerSettings : ProtocolListenerSettings
    {
        /// <summary>
        /// The port to listen for new connections on.
        /// </summary>
        public ushort Port { get; set; }
            
        /// <summary>
        /// The network interface to listen at (ANY if not set).
        /// </summary>
        public IPAddress NetworkInterface { get; set; }

        /// <summary>
        /// Internet protocol version, Any, IpV6Only or IpV4Only
        /// </summary>
        public NormeTra.UaSchema.InternetProtocolVersion InternetProtocolVersion { get; set; }
    }
}
