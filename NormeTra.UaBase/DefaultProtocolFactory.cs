/*
 * Builds the transport settings and listeners for server endpoints, and supports only the UA TCP
 * transport profile. SetTransportProfile assigns that profile to endpoints whose URL uses the
 * opc.tcp scheme. CreateListenerSettings and CreateChannelSettings turn the profile into
 * TcpProtocolListenerSettings, and CreateListener turns those settings into a TapTcpListener.
 * Listener settings are built in layers: the default buffer size and the URL port come first, then
 * the IP version of the first configured endpoint, then a literal host address, then a correction
 * so the interface matches that IP version, and last a chunk size from the transport settings.
 * Disposal only sets a flag.
 */
using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A factory for protocol.
    /// </summary>
    /// <seealso cref="T:IProtocolFactory"/>
    /// <seealso cref="T:System.IDisposable"/>
    public class DefaultProtocolFactory : IProtocolFactory, IDisposable
    {
        #region Properties
        /// <summary>
        /// True if the object has been disposed.
        /// </summary>
        protected bool m_disposed;
        #endregion

        #region IDisposable
        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        /// <param name="disposing">True if called from Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The guard turns repeated calls into no-ops, and subclasses that override this method
            // can read m_disposed to skip work already done.
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Passes true so that overrides know the call came from Dispose and not from a
            // finalizer.
            Dispose(true);
        }
        #endregion

        #region IProtocolFactory Members
        /// <summary>
        /// Creates the settings for a listener.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="transportProfileUri">The transport profile uri.</param>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <exception cref="ArgumentNullException">
        /// application
        /// or
        /// endpointUrl
        /// </exception>
        /// <exception cref="NotSupportedException"></exception>
        public virtual ProtocolListenerSettings CreateListenerSettings(ApplicationInstanceBase application, string transportProfileUri, Uri endpointUrl)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            if (endpointUrl == null) throw new ArgumentNullException(nameof(endpointUrl));

            // The profile URI is compared as a plain string, so any other value, including null,
            // reaches the NotSupportedException below.
            if (transportProfileUri == Profiles.UaTcpTransport)
            {
                int maxBufferSize = application.DefaultEndpointConfiguration.MaxBufferSize;

                TcpProtocolListenerSettings settings = new TcpProtocolListenerSettings
                {
                    MaxMessageChunkSize = maxBufferSize,
                    NetworkInterface = System.Net.IPAddress.IPv6Any,
                    Port = (ushort)((endpointUrl.Port > 0) ? endpointUrl.Port : DefaultPorts.UaTcp)
                };

                var configuration = application.ApplicationSettings;

                if (configuration != null)
                {
                    if (configuration.EndpointSettings != null)
                    {
                        // Only the first endpoint's IP version is used, and an empty array leaves
                        // the settings' default version in place.
                        if (configuration.EndpointSettings.Endpoint.Length > 0)
                        {
                            settings.InternetProtocolVersion = configuration.EndpointSettings.Endpoint[0].InternetProtocolVersion;
                        }
                    }
                }

                // set the network interface.
                if (endpointUrl.HostNameType == UriHostNameType.IPv4 || endpointUrl.HostNameType == UriHostNameType.IPv6)
                {
                    // A specific interface is bound only when the host is a literal IPv4 or IPv6
                    // address, so a DNS host name keeps the wildcard.
                    settings.NetworkInterface = System.Net.IPAddress.Parse(endpointUrl.Host);
                    TraceBase<TraceStackModuleInfo>.Data("Binding NetworkInterface socket to: {0}", settings.NetworkInterface.ToString());
                }

                if (settings.InternetProtocolVersion == NormeTra.UaSchema.InternetProtocolVersion.IPv4Only)
                {
                    if (settings.NetworkInterface.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        settings.NetworkInterface = System.Net.IPAddress.Any;
                    }
                    TraceBase<TraceStackModuleInfo>.Data("Binding NetworkInterface socket to IPv4 addresses only");
                }
                else if (settings.InternetProtocolVersion == NormeTra.UaSchema.InternetProtocolVersion.IPv6Only)
                {
                    if (settings.NetworkInterface.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6)
                    {
                        settings.NetworkInterface = System.Net.IPAddress.IPv6Any;
                    }
                    TraceBase<TraceStackModuleInfo>.Data("Binding NetworkInterface socket to IPv6 addresses only");
                }

                // A configured transport buffer size overrides the chunk size taken from the
                // default endpoint configuration above.
                if (configuration?.TransportSettings != null)
                {
                    settings.MaxMessageChunkSize = (int)configuration.TransportSettings.MaxBufferSize;
                }

                return settings;
            }

            throw new NotSupportedException("Transport Profile is not supported: " + transportProfileUri);
        }

        /// <summary>
        /// Creates the settings for a secure channel.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="endpoint">The endpoint.</param>
        /// <exception cref="NotSupportedException"></exception>
        /// <exception cref="ArgumentNullException">
        /// application
        /// or
        /// endpoint
        /// </exception>
        public virtual ProtocolListenerSettings CreateChannelSettings(ApplicationInstanceBase application, EndpointDescription endpoint)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            if (endpoint == null) throw new ArgumentNullException(nameof(endpoint));

            if (endpoint.TransportProfileUri == Profiles.UaTcpTransport)
            {
                // Channel settings carry only the chunk size, with no interface, port or IP
                // version.
                int maxBufferSize = application.DefaultEndpointConfiguration.MaxBufferSize;

                TcpProtocolListenerSettings settings = new TcpProtocolListenerSettings
                {
                    MaxMessageChunkSize = maxBufferSize
                };

                return settings;
            }

            throw new NotSupportedException("Transport Profile is not supported: " + endpoint.TransportProfileUri);
        }

        /// <summary>
        /// Sets the transport profile.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="endpoint">The endpoint.</param>
        public virtual void SetTransportProfile(ApplicationInstanceBase application, EndpointDescription endpoint)
        {
            // The Uri constructor throws when EndpointUrl is null or not an absolute URI.
            Uri uri = new Uri(endpoint.EndpointUrl);
            _ = endpoint.SecurityPolicyUri;

            // Endpoints with any other scheme keep whatever TransportProfileUri they already had.
            if (uri.Scheme == Utils.UriSchemeOpcTcp)
            {
                endpoint.TransportProfileUri = Profiles.UaTcpTransport;
            }
        }

        /// <summary>
        /// Creates the listener.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <exception cref="ArgumentNullException">settings</exception>
        /// <exception cref="NotSupportedException"></exception>
        public virtual IProtocolListener CreateListener(ProtocolListenerSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            // Only TCP settings are accepted, and each call builds a new listener from them.
            if (settings is TcpProtocolListenerSettings tcpSettings)
            {
                return new TapTcpListener(tcpSettings);
            }

            // The message names the settings type, because settings objects carry no profile URI.
            throw new NotSupportedException("Transport Profile is not supported: " + settings.GetType().Name);
        }
        #endregion
    }
}
