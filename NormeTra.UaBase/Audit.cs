using System.Text;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Writes audit log messages.
    /// </summary>
    public static class Audit
    {

        /// <summary>
        /// Writes an audit log for a secure channel creation.
        /// </summary>
        /// <param name="implementationInfo">A brief string indictating the implementation that created the channel.</param>
        /// <param name="endpointUrl">Endpoint URL of the target server.</param>
        /// <param name="secureChannelId">id of the secure channel (as reported from server).</param>
        /// <param name="endpoint"></param>
        /// <param name="clientCertificate">The client certificate.</param>
        /// <param name="serverCertificate">The server certificate.</param>
        public static void SecureChannelCreated(
            string implementationInfo,
            string endpointUrl,
            string secureChannelId,
            EndpointDescription endpoint,
            X509Certificate2 clientCertificate,
            X509Certificate2 serverCertificate)
        {
            // Returns before any formatting when the level is below Information, so a disabled log
            // costs no string building.
            if (TraceBase<TraceStackModuleInfo>.Level < TraceLevel.Information)
            {
                return;
            }

            // write the log message.
            StringBuilder buffer = new StringBuilder();
            buffer.Append("SECURE CHANNEL CREATED");

            // append client information.
            buffer.Append(" [");
            // A null implementationInfo or secureChannelId appends nothing, which leaves empty
            // brackets such as "[] []".
            buffer.Append(implementationInfo);
            buffer.Append("] [");
            buffer.Append(secureChannelId);
            buffer.Append("]");

            // append server information.
            buffer.Append(" Connected To: ");
            buffer.Append(endpointUrl);

            // append session info.
            if (endpoint != null)
            {
                buffer.Append(" [");
                // Invariant culture keeps the security mode text the same whatever the thread
                // culture is.
                buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", endpoint.SecurityMode);
                buffer.Append("/");
                buffer.Append(SecurityProfiles.GetDisplayName(endpoint.SecurityPolicyUri));
                buffer.Append("/");
                buffer.Append("]");

                // Certificates are written only for a secured channel. With a null endpoint or
                // mode None, neither certificate is logged even when one is passed.
                if (endpoint.SecurityMode != MessageSecurityMode.None)
                {
                    // Each certificate is optional and is left out on its own when null.
                    if (clientCertificate != null)
                    {
                        buffer.Append(" Client Certificate: [");
                        buffer.Append(clientCertificate.Subject);
                        buffer.Append("] [");
                        buffer.Append(clientCertificate.Thumbprint);
                        buffer.Append("]");
                    }

                    if (serverCertificate != null)
                    {
                        buffer.Append(" Server Certificate: [");
                        buffer.Append(serverCertificate.Subject);
                        buffer.Append("] [");
                        buffer.Append(serverCertificate.Thumbprint);
                        buffer.Append("]");
                    }
                }
            }

            // The whole message goes out as one Info entry, e.g. "SECURE CHANNEL CREATED [impl]
            // [id] Connected To: url [mode/policy/]".
            TraceBase<TraceStackModuleInfo>.Info(buffer.ToString());
        }

        /// <summary>
        /// Outputs a log message when a secure channel is renewed.
        /// </summary>
        /// <param name="implementationInfo">A brief string indictating the implementation that created the channel.</param>
        /// <param name="secureChannelId">Secure channel ID.</param>
        public static void SecureChannelRenewed(
            string implementationInfo,
            string secureChannelId)
        {
            // Renewals need Debug level rather than the Information level used for creation.
            if (TraceBase<TraceStackModuleInfo>.Level < TraceLevel.Debug)
            {
                return;
            }

            // write the log message.
            StringBuilder buffer = new StringBuilder();

            // append client information.
            buffer.Append("SECURE CHANNEL RENEWED");
            buffer.Append(" [");
            buffer.Append(implementationInfo);
            buffer.Append("] [");
            buffer.Append(secureChannelId);
            buffer.Append("]");

            // Even at Debug level the message is only emitted when interface-call tracing is on;
            // otherwise the built text is dropped.
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall(buffer.ToString());
            }
        }
    }
}
