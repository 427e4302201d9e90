/*
 * Accepts UA TCP connections through a protocol listener built from the settings' protocol factory
 * and tracks each one as a Connection record that pairs the transport with a secure channel. Open
 * must run first: it creates the connection set, subscribes the four listener events, starts
 * listening and starts the inactivity timer. Received messages are dispatched by their first four
 * bytes to Hello, ReverseHello, OpenSecureChannel, CloseSecureChannel or request-chunk handling,
 * and complete requests are handed to MessageReceived subscribers as Message objects that send the
 * response back under the connection's lock. The connection set is shared by the event handlers,
 * the timer and the reverse-connect loop, and it is guarded by locking the set itself. Outgoing
 * reverse connections are dialed by a background loop per settings object, which connection closes
 * and cleanup can restart.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TraceBase = NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Accepts UA TCP connections and dispatches the secure channel messages received on them.
    /// </summary>
    public class UaTcpTransportListener : ITransportListener
    {
        #region Private Properties

        /// <summary>
        /// Created in OpenAsync and set to null by Dispose; OutgoingReverseConnectAsync copies it
        /// to a local and reports BadConnectionClosed when it is already null.
        /// </summary>
        private IProtocolListener Listener { get; set; }

        /// <summary>
        /// Taken from the settings in Open; AddConnection uses it to create the secure channel for
        /// every accepted or dialed transport.
        /// </summary>
        private ISecurityProvider SecurityProvider { get; set; }

        /// <summary>
        /// The lock to be used if 'SendMessage' is called.
        /// </summary>
        private readonly object m_lockForSendMessage = new object();

        #endregion

        #region Private Classes

        /// <summary>
        /// Per-transport state. AddConnection stores it in the transport's UserData so every event
        /// handler can get it back, and only records still in m_connections are acted on by the
        /// message handlers.
        /// </summary>
        private class Connection
        {
            /// <summary>
            /// A fresh GUID string per connection, used only to tell connections apart in log
            /// entries.
            /// </summary>
            public string UniqueId;
            public ISecureChannel SecureChannel;
            public IProtocolConnection Transport;
            /// <summary>
            /// Millisecond tick count from Utils.GetTickCount, refreshed on every received and
            /// processed message; cleanup and eviction compare it against the configured lifetimes.
            /// </summary>
            public long LastActivityTime;
            /// <summary>
            /// Becomes true only after the OpenSecureChannel acknowledge has been sent; until then
            /// IsConnectionRemovable applies the short lifetime, and an unsecured connection that
            /// is not yet opened can be evicted at once.
            /// </summary>
            public bool Opened;
            /// <summary>
            /// When true, cleanup and eviction use InactiveChannelLifetime instead of
            /// ChannelLifetime. It is set after Hello, OpenSecureChannel, an intermediate chunk, a
            /// failed response send and pre-authentication services, and it is cleared when a final
            /// or abort chunk yields a request.
            /// </summary>
            public bool ExpectingImmediateMessage;
            /// <summary>
            /// Set once an ActivateSession response has been completed; from then on
            /// ProcessingComplete stops adjusting ExpectingImmediateMessage.
            /// </summary>
            public bool Activated;
            /// <summary>
            /// The endpoint description chosen while processing OpenSecureChannel. It stays null
            /// when nothing matched and the channel's security mode is None.
            /// </summary>
            public EndpointDescription Endpoint;
            /// <summary>
            /// Set when a ReverseHello is received on this connection;
            /// ReportIncomingReverseConnectClosed raises its event only for connections that have
            /// this flag.
            /// </summary>
            public bool IncomingReverseConnection;
            /// <summary>
            /// Set only on connections dialed by OutgoingReverseConnectAsync. The loop counts
            /// connections whose value is the same settings object, and a non-null value makes
            /// cleanup and close call RestartReverseConnect.
            /// </summary>
            public ReverseConnectionSettings ReverseConnectionSettings;
            /// <summary>
            /// Serializes Hello, OpenSecureChannel and request processing on this connection with
            /// the response sends made by Message.ProcessingComplete, which locks the same object.
            /// </summary>
            public object Lock = new object();
        }
        #endregion

        #region ITransportListener Members

        /// <summary>
        /// Checked by OpenAsync and by the reverse-connect loop so that no new work starts after
        /// disposal.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Releases the unmanaged resources used by the transport listener and optionally releases the managed resources also.
        /// </summary>
        /// <param name="disposing">True, if the object should be disposed or cleaned up.</param>
        private void Dispose(bool disposing)
        {
            // A second call does nothing, so Close followed by Dispose does not release anything
            // twice.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // The timer is disposed first so that no further cleanup ticks are scheduled
                    // once the listener is gone.
                    if (m_cleanupThread != null)
                    {
                        m_cleanupThread.Dispose();
                        m_cleanupThread = null;
                    }
                    // Handlers are detached before the protocol listener is disposed. Setting
                    // Listener to null afterwards is what OutgoingReverseConnectAsync checks to
                    // stop dialing.
                    if (Listener != null)
                    {
                        Listener.MessageReceived -= Listener_MessageReceived;
                        Listener.MessageProcessed -= Listener_MessageProcessed;
                        Listener.ConnectionOpened -= Listener_ConnectionOpened;
                        Listener.ConnectionClosed -= Listener_ConnectionClosed;
                        Listener.Dispose();
                        Listener = null;
                    }
                }

                // Marked disposed even when disposing is false, so the disposed checks still stop
                // new work.
                m_disposed = true;
            }
        }

        /// <summary>
        /// Releases the resources used by the transport listener.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Assigned by Open. It supplies the Configuration limits, the endpoint descriptions, the
        /// certificate validator and the reverse-connect switches used throughout this class.
        /// </summary>
        private TransportListenerSettings m_settings;
        /// <summary>
        /// A new GUID on each Open. Message appends it to the channel id, so channel 7 becomes "7-"
        /// followed by the GUID, and the same channel number from two listeners yields different
        /// strings.
        /// </summary>
        private string m_listenerId;
        /// <summary>
        /// Replaced on each Open. The set is also the lock object for every access to it, including
        /// the snapshots taken by Close and by the certificate recheck.
        /// </summary>
        private HashSet<Connection> m_connections;
        /// <summary>
        /// A single flag shared by all reverse-connect settings. ConnectionClosed sets it when a
        /// transport that is still connecting closes with BadDisconnect. The next dial then drops
        /// its connection, the loop waits the retry timeout, and the flag is cleared after that
        /// wait.
        /// </summary>
        private bool m_waitForRetryReverseHello;

        /// <summary>
        /// Occurs when a new message is received.
        /// </summary>
        public event EventHandler<TransportMessageEventArgs> MessageReceived;

        /// <summary>
        /// Occurs when a reverse connection has been opened
        /// </summary>
        public event EventHandler<IncomingReverseConnectionOpenedEventArgs>
            IncomingReverseConnectionOpened;

        /// <summary>
        /// Occurs when a reverse connection has been closed
        /// </summary>
        public event EventHandler<IncomingReverseConnectionClosedEventArgs>
            IncomingReverseConnectionClosed;

        /// <summary>
        /// Occurs when a reverse connection has been opened
        /// </summary>
        public event EventHandler<OutgoingReverseConnectionUpdateEventArgs>
            OutgoingReverseConnectionOpened;

        /// <summary>
        /// Occurs when a reverse connection has been closed
        /// </summary>
        public event EventHandler<OutgoingReverseConnectionUpdateEventArgs>
            OutgoingReverseConnectionClosed;

        /// <summary>
        /// Occurs when a secure channel has been opened
        /// </summary>
        public event EventHandler<OpenSecureChannelData> SecureChannelOpened;

        /// <summary>
        /// Occurs when a secure channel has been closed
        /// </summary>       
        public event EventHandler<CloseSecureChannelData> SecureChannelClosed;

        /// <summary>
        /// A timer rather than a thread. OpenAsync creates it after listening has started, and it
        /// calls OnCleanupConnections periodically.
        /// </summary>
        private Timer m_cleanupThread;

        /// <summary>
        /// Starts accepting connections at the specified address.
        /// </summary>
        public void Open(Uri endpointUrl, TransportListenerSettings settings)
        {
            if (TraceBase.IncludeInterfaceCall)TraceBase.InterfaceCall($"=> UaTcpTransportListener.Open {endpointUrl}");
            // State is reset before listening starts, so any connections from an earlier Open are
            // no longer tracked.
            try
            {
                m_settings = settings;
                m_connections = new HashSet<Connection>();
                m_listenerId = Guid.NewGuid().ToString();
                // This provider is read later by AddConnection, so it must be set before the
                // listener can report connections.
                SecurityProvider = settings.SecurityProvider;

                // open the listener.
                var t = Task.Run(() => OpenAsync(endpointUrl, settings, CancellationToken.None));
                // Blocks the caller until OpenAsync has finished: the listener is listening and
                // the cleanup timer exists, or the attempt has failed.
                t.Wait();
            }
            // log the error
            catch (SocketException se)
            {
                // Both catch blocks log the failure and rethrow it unchanged to the caller of
                // Open.
                if (TraceBase.IncludeError) TraceBase.Error(se, $"SocketException on UaTcpTransportListener.Open, SocketErrorCode {se.SocketErrorCode}");
                throw;
            }
            catch (Exception exception)
            {
                if (TraceBase.IncludeError) TraceBase.Error(exception, "Exception on UaTcpTransportListener.Open");
                throw;
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("<= UaTcpTransportListener.Open");
            }
        }

        /// <summary>
        /// Send a ReverseHello to the specified client.
        /// </summary>
        public void OpenReverseConnect(ReverseConnectionSettings settings)
        {
            // The null check comes before logging because the log line reads RemoteEndpointUrl.
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("=> UaTcpTransportListener.OpenReverseConnect " + settings.RemoteEndpointUrl);
            try
            {
                // Returns at once without waiting. Progress is reported only through
                // OutgoingReverseConnectionOpened events raised by each dial attempt.
                _ = Task.Run(() => BeginOutgoingReverseConnectAsync(settings, CancellationToken.None));
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("<= UaTcpTransportListener.OpenReverseConnect");
            }

        }

        /// <summary>
        /// Check published transport certificates and close connection when not trusted by
        /// using the configured transport certificate validator.
        /// </summary>
        public void CloseConnectionsWithUntrustedTransportCertificates()
        {
            // Works in three steps: it copies the connection set under the lock, validates
            // certificates outside the lock, and then removes and closes the rejected connections
            // under the lock.
            if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("=> UaTcpTransportListener.CloseConnectionsWithUntrustedTransportCertificates");
            try
            {
                var connectionsClosed = new List<Connection>();
                List<Connection> connections;
                lock (m_connections)
                {
                    // The snapshot lets certificate validation run without holding the connection
                    // lock, so message handlers are not blocked during it.
                    connections = new List<Connection>(m_connections);
                }

                foreach (var connection in connections)
                {
                    var clientCertificate = connection.SecureChannel.RemoteCertificate;
                    // Only connections that carry a client certificate and use a mode other than
                    // None are rechecked; all others are kept.
                    if (clientCertificate != null && connection.Endpoint.SecurityMode != MessageSecurityMode.None)
                    {
                        // An endpoint-specific validator in the endpoint's UserData takes
                        // precedence; otherwise the listener-wide validator from the settings is
                        // used.
                        var epconfiguration = connection.Endpoint.UserData as UaSchema.EndpointConfiguration;
                        try
                        {
                            if (epconfiguration?.CertificateValidator != null)
                            {
                                epconfiguration.CertificateValidator.Validate(
                                    clientCertificate,
                                    clientCertificate.Issuers);
                            }
                            else
                            {
                                m_settings.CertificateValidator.Validate(
                                    clientCertificate,
                                    clientCertificate.Issuers);
                            }
                        }
                        catch (StatusException)
                        {
                            // Only a StatusException marks a connection for closing. Any other
                            // exception leaves the loop and the method, after the exit trace is
                            // written.
                            connectionsClosed.Add(connection);
                        }
                    }
                }

                lock (m_connections)
                {
                    foreach (var connection in connectionsClosed)
                    {
                        // The connection is removed from the set before closing, so the later
                        // ConnectionClosed handling finds it absent and does not send another
                        // error, dispose it again or restart reverse connect.
                        m_connections.Remove(connection);
                        try
                        {
                            if (TraceBase.IncludeInfo) TraceBase.Info($"Closing connection '{connection.UniqueId}' SCID={connection.SecureChannel.SecureChannelId}");
                            // Errors from closing are swallowed so that one failing connection
                            // does not stop the rest from closing.
                            CloseConnection(connection);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("<= UaTcpTransportListener.CloseConnectionsWithUntrustedTransportCertificates");
            }
        }

        /// <summary>
        /// Closes an open connection.
        /// </summary>
        private void CloseConnection(Connection connection)
        {
            // Builds a BadConnectionClosed error message from the channel and starts an
            // asynchronous disconnect that sends it. The channel and the transport are then
            // disposed without waiting for that disconnect.
            var message = connection.SecureChannel.CreateErrorResponse(StatusCodes.BadConnectionClosed, null);
            Disconnect(connection.Transport, message);
            connection.SecureChannel.Dispose();
            connection.Transport.Dispose();
        }

        /// <summary>
        /// Closes all open connections.
        /// </summary>
        public void Close()
        {
            List<Connection> connections = null;

            lock (m_connections)
            {
                // The copy taken under the lock lets each CloseConnection run without holding it.
                // The connections are not removed from the set here.
                connections = new List<Connection>(m_connections);
            }

            foreach (var connection in connections)
            {
                CloseConnection(connection);
            }

            // Connections are closed before Dispose detaches the listener events and stops the
            // cleanup timer.
            Dispose();
        }
        #endregion

        #region Private Methods


        #region Connection Handling Methods

        /// <summary>
        /// Starts listening for connections on the specified URL.
        /// </summary>
        private async Task OpenAsync(Uri endpointUrl, TransportListenerSettings settings, CancellationToken ct)
        {
            if (m_disposed) { throw new ObjectDisposedException("UaTcpTransportListener"); }

            // All four handlers are subscribed before ListenAsync, so that connections arriving as
            // soon as listening starts already reach AddConnection.
            var provider = settings.ProtocolFactory;
            Listener = provider.CreateListener(settings.ProtocolSettings);
            Listener.MessageReceived += Listener_MessageReceived;
            Listener.MessageProcessed += Listener_MessageProcessed;
            Listener.ConnectionOpened += Listener_ConnectionOpened;
            Listener.ConnectionClosed += Listener_ConnectionClosed;

            // start listening for connections.
            try
            {
                await Listener.ListenAsync(ct).ConfigureAwait(false);
            }
            catch (SocketException se)
            {
                // A SocketException gets exactly one retry after 100 ms. A second failure
                // propagates out through the Task to Open.
                if (TraceBase.IncludeError) TraceBase.Error(se, "SocketException on UaTcpTransportListener.OpenAsync. Trying again.");
                // sometimes the socket cannot be reopened (WSAEADDRINUSE), so do a retry after a short delay
                await Task.Delay(100).ConfigureAwait(false);
                await Listener.ListenAsync(ct).ConfigureAwait(false);
            }

            // setup a cleanup thread for the inactive connections.
            var cleanupTimerTickTime = m_settings.Configuration != null ? Math.Max(m_settings.Configuration.InactiveChannelLifetime, 60000) : 60000;

            // The due time and the period are the same, and never less than 60000 ms. For example,
            // an InactiveChannelLifetime of 30000 gives 60000, one of 120000 gives 120000, and no
            // Configuration gives 60000.
            m_cleanupThread = new Timer(OnCleanupConnections, null, cleanupTimerTickTime, cleanupTimerTickTime);
        }
        
        /// <summary>
        /// Cleans up disconnected.
        /// </summary>
        private void OnCleanupConnections(object state)
        {
            // need to close the connections outside the lock.
            IList<Connection> connectionsForReverseConnect = new List<Connection>();
            // Timer callback. Expired connections are removed and disposed under the lock, and
            // reverse-connect restarts are deferred until the lock is released.
            lock (m_connections)
            {
                // find all stale connections.
                var connectionsForRemove = new List<Connection>();

                foreach (var connection in m_connections)
                {
                    // The lifetime is chosen per connection, and 10 percent is added for grace.
                    // For example, a ChannelLifetime of 600000 gives 660000, and an
                    // InactiveChannelLifetime of 10000 for a connection expecting an immediate
                    // message gives 11000.
                    double channelLifetime = m_settings.Configuration.ChannelLifetime;
                    if (connection.ExpectingImmediateMessage)
                    {
                        channelLifetime = m_settings.Configuration.InactiveChannelLifetime;
                    }
                    // add 10% grace period.
                    channelLifetime = channelLifetime * 1.1;

                    // check if the connection has expired.
                    if (Utils.GetTickCount() - channelLifetime > connection.LastActivityTime)
                    {
                        // Example: with a tick count of 100000, a lifetime of 11000 and a last
                        // activity of 80000, 100000 - 11000 = 89000 > 80000, so the connection is
                        // collected.
                        connectionsForRemove.Add(connection);
                    }
                }

                // remove connections.
                foreach (var connection in connectionsForRemove)
                {
                    // The connection is removed before its channel and transport are disposed, so
                    // later MessageReceived or ConnectionClosed calls for this transport find it
                    // absent and skip it.
                    m_connections.Remove(connection);

                    // log.
                    if (TraceBase.IncludeInfo) TraceBase.Info("Closing inactive connection '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);

                    connection.SecureChannel.Dispose();
                    connection.Transport.Dispose();
                    // Only dialed reverse connections are remembered for a restart; accepted
                    // connections are simply dropped.
                    if (connection.ReverseConnectionSettings != null)
                    {
                        connectionsForReverseConnect.Add(connection);
                    }
                }
            }

            foreach (var connection in connectionsForReverseConnect)
            {
                // Runs outside the lock because RestartReverseConnect raises events and may start
                // a loop that itself takes the m_connections lock.
                RestartReverseConnect(connection);
            }
        }

        /// <summary>
        /// Called only through GetOldestOutdatedConnection when a new connection arrives at
        /// MaxChannelCount. It decides whether an existing connection may be evicted to make room.
        /// </summary>
        private bool IsConnectionRemovable(Connection connection)
        {
            // the channel needs to stay longer because it might contain token data that is a candidate for a
            // security rollback
            bool transportSecured = !connection.SecureChannel.SecurityDisabled;
            // The default for an opened, idle connection is ChannelLifetime, with no grace added
            // here, unlike in the timer cleanup.
            int channelLifetime = m_settings.Configuration.ChannelLifetime;


            // A connection that has not opened, or that is waiting for an immediate message, gets
            // the shorter lifetime. If it is unsecured, that lifetime is capped at 1000 ms; for
            // example, an InactiveChannelLifetime of 5000 becomes 1000.
            if (connection.ExpectingImmediateMessage || !connection.Opened)
            {
                if (transportSecured)
                {
                    channelLifetime = m_settings.Configuration.InactiveChannelLifetime;
                }
                else
                {
                    // if not secured, the time between Hello and OpenChannel might only be a few ms,
                    // but when opened and inactive the channel lifetime is checked by NodeManager which sets the limit to 10 ms.
                    channelLifetime = Math.Min(1000, m_settings.Configuration.InactiveChannelLifetime);
                }
            }

            // An unsecured connection that never opened is evictable at once, whatever its last
            // activity time.
            if (!connection.Opened && !transportSecured)
            {
                return true;
            }

            // Example: with a last activity of 50000, a lifetime of 1000 and a tick count of
            // 52000, 51000 < 52000, so the connection is evictable.
            if ((connection.LastActivityTime + channelLifetime) < Utils.GetTickCount())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The caller must hold the m_connections lock. It returns the evictable connection with
        /// the smallest LastActivityTime, or null when the set is empty or no connection is
        /// evictable; connections that are not evictable never replace the current pick.
        /// </summary>
        private Connection GetOldestOutdatedConnection()
        {
            Connection connectionForRemove = null;
            foreach (var connection in m_connections)
            {
                if (connectionForRemove == null || connection.LastActivityTime < connectionForRemove.LastActivityTime)
                {
                    if (IsConnectionRemovable(connection))
                    {
                        connectionForRemove = connection;
                    }
                }
            }

            return connectionForRemove;
        }

        /// <summary>
        /// Adds a new connection.
        /// </summary>
        private void AddConnection(IProtocolConnection transportConnection)
        {
            // Runs for every transport the protocol listener reports as opened, whether it was
            // accepted or dialed for reverse connect.
            if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("=> UaTcpTransportListener.AddConnection");
            try
            {
                // Collects the distinct security modes and policy URIs across all endpoint
                // descriptions, and the secure channel accepts only these. When Descriptions is
                // null both lists stay empty.
                var profileUris = new List<string>();
                var securityModes = new List<MessageSecurityMode>();

                if (m_settings.Descriptions != null)
                {
                    foreach (var description in m_settings.Descriptions)
                    {
                        if (!securityModes.Contains(description.SecurityMode))
                        {
                            securityModes.Add(description.SecurityMode);
                        }

                        if (!profileUris.Contains(description.SecurityPolicyUri))
                        {
                            profileUris.Add(description.SecurityPolicyUri);
                        }
                    }
                }

                // create the security context for the client.
                SecureChannelSettings settings = new SecureChannelSettings
                {
                    BufferManager = transportConnection.BufferManager,
                    LocalCertificates = m_settings.ServerCertificates,
                    DisableIncludeChains = m_settings.DisableIncludeChains,
                    MaxBufferSize = (uint)m_settings.Configuration.MaxBufferSize,
                    MaxMessageSize = (uint)m_settings.Configuration.MaxMessageSize,
                    MaxChunkCount = (uint)m_settings.Configuration.MaxChunkCount,
                    MinTokenLifetime = (uint)m_settings.Configuration.SecurityTokenLifetime,
                    MaxTokenLifetime = 86400000u,
                    SecureChannelLifetime = (uint)m_settings.Configuration.ChannelLifetime,
                    AllowedSecurityProfileUris = profileUris,
                    AllowedSecurityModes = securityModes,
                    OverrideCertificateKeySizeCheck = m_settings.OverrideCertificateKeySizeCheck,
                    MessageContext = new MessageContext(m_settings.Configuration)
                    {
                        Factory = m_settings.Factory,
                        NamespaceUris = m_settings.NamespaceUris
                    }
                };

                // create a connection object.
                Connection connection = new Connection
                {
                    Transport = transportConnection,
                    SecureChannel = SecurityProvider.CreateSecureChannel(settings),
                    Opened = false,
                    LastActivityTime = Utils.GetTickCount(),
                    UniqueId = Guid.NewGuid().ToString(),
                };

                // save reference to connection.
                transportConnection.UserData = connection;

                // save the new connection.
                lock (m_connections)
                {
                    // check for maximum connection count.
                    if (m_connections.Count == m_settings.Configuration.MaxChannelCount)
                    {
                        // try to determine which connection to remove.
                        Connection connectionForRemove = GetOldestOutdatedConnection();

                        // At the limit with nothing evictable, the new connection is closed and
                        // never added. For example, with MaxChannelCount 2 and two opened,
                        // recently active connections, a third is rejected.
                        if (connectionForRemove == null)
                        {
                            if (TraceBase.IncludeInfo) TraceBase.Info("Closing new connection '{0}'. No connection to remove found", connection.UniqueId);

                            try
                            {
                                // The rejected connection keeps its UserData but is not in the
                                // set, so later events for it are ignored.
                                CloseConnection(connection);
                            }
                            catch (Exception e)
                            {
                                if (TraceBase.IncludeWarning) TraceBase.Warning(e, "Unexpected error closing unused connection. '{0}'", connection.UniqueId);
                            }

                            // The return leaves the set unchanged; the finally block still writes
                            // the exit trace.
                            return;
                        }
                        if (TraceBase.IncludeInfo) TraceBase.Info("Closing unused connection '{0}'", connectionForRemove.UniqueId);

                        // remove the connection.
                        m_connections.Remove(connectionForRemove);

                        // close client operations.
                        try
                        {
                            // Closing the evicted connection runs while the lock is held. Errors
                            // are only logged, so the new connection is still added.
                            CloseConnection(connectionForRemove);
                        }
                        catch (Exception e)
                        {
                            if (TraceBase.IncludeWarning) TraceBase.Warning(e, "Unexpected error closing unused connection. '{0}'", connectionForRemove.UniqueId);
                        }
                    }

                    // The new connection is added only after an eviction has made room, or when
                    // the limit was not reached.
                    m_connections.Add(connection);
                }

                // Logged only for connections that were kept.
                if (TraceBase.IncludeInfo) TraceBase.Info("Opening connection '{0}'", connection.UniqueId);
            }
            finally
            {
                if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("<= UaTcpTransportListener.AddConnection");
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to open an outgoing reverse connection (for a single connection)
        /// </summary>
        private async Task BeginOutgoingReverseConnectAsync(ReverseConnectionSettings settings, CancellationToken ct)
        {
            // Dials repeatedly until the number of connections carrying this settings object
            // reaches ConnectionCount. It stops early when the listener has been disposed, and
            // waits between attempts after a failure or while a retry is pending.
            if (m_disposed) { throw new ObjectDisposedException("UaTcpTransportListener"); }
            if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("=> UaTcpTransportListener.BeginOutgoingReverseConnectAsync (" + settings.RemoteEndpointUrl + ")");
            try
            {
                // Marks a loop as running for these settings, so that RestartReverseConnect does
                // not start a second loop for them.
                lock (m_beginOutgoingReverseConnectAsyncIsRunning)
                {
                    m_beginOutgoingReverseConnectAsyncIsRunning[settings] = true;
                }
                int count = 0;
                do
                {
                    count = 0;
                    lock (m_connections)
                    {
                        // Counting is by object identity, so only connections dialed with this
                        // exact settings instance count.
                        foreach (var connection in m_connections)
                        {
                            if (Object.ReferenceEquals(settings, connection.ReverseConnectionSettings))
                            {
                                count++;
                            }
                        }
                    }
                    // Example: with a ConnectionCount of 3 and three matching connections already
                    // present, the loop ends without dialing.
                    if (count >= settings.ConnectionCount) break;

                    // The start time is taken so the retry wait can subtract the time the attempt
                    // itself took.
                    var beforeReverseConnect = Utils.GetTickCount();
                    // Each attempt raises OutgoingReverseConnectionOpened and returns its status,
                    // and a bad status triggers the retry wait.
                    var error = await OutgoingReverseConnectAsync(settings, ct).ConfigureAwait(false);
                    // delay a little
                    await Task.Delay(100).ConfigureAwait(false);

                    // break if listener already disposed
                    if (m_disposed) break;

                    // if the server is not up always or this is a retry
                    // the server does not send a ReverseHello nor an HEL
                    // so we need to wait a couple of seconds, before the client send a ReverseHello
                    // (Remote client will try to reconnect every 5 seconds, using UACP/UATCP Reverse Connect
                    // client will try to reconnect regularly in case of failure (most likely because not running).
                    if ((m_waitForRetryReverseHello || error.IsBad()))
                    {
                        var afterReverseConnect = Utils.GetTickCount();
                        // RetryTimeout is treated as seconds. Example: with a RetryTimeout of 5
                        // and an attempt that took 1200 ms, the wait is 5000 - 1200 = 3800 ms; an
                        // attempt that took longer than 5000 ms gets no wait.
                        var delayInMS = (settings.RetryTimeout * 1 * 1000) - (int)(afterReverseConnect - beforeReverseConnect);
                        if (delayInMS > 0)
                        {
                            await Task.Delay(delayInMS).ConfigureAwait(false);
                        }
                        // suppress the delay for other reverse hello events which has already been received before
                        m_waitForRetryReverseHello = false;

                        // break if listener already disposed
                        if (m_disposed) { break; }
                    }

                } while (count < settings.ConnectionCount);
                // Reports the count from the last pass, which is below ConnectionCount when the
                // loop left through a disposal check.
                if (TraceBase.IncludeInfo) TraceBase.Info($"UaTcpTransportListener.BeginOutgoingReverseConnectAsync {count} connections opened for {settings.RemoteEndpointUrl}");
            }
            catch (Exception exc)
            {
                if (TraceBase.IncludeWarning) TraceBase.Warning(exc, "Error on BeginOutgoingReverseConnectAsync");
                // The exception is logged and rethrown, which faults the Task that Task.Run
                // created for the loop.
                throw;
            }
            finally
            {
                // The flag is cleared on every exit, including exceptions, so that a later restart
                // can start a new loop for these settings.
                lock (m_beginOutgoingReverseConnectAsyncIsRunning)
                {
                    m_beginOutgoingReverseConnectAsyncIsRunning[settings] = false;
                }
                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("<= UaTcpTransportListener.BeginOutgoingReverseConnectAsync (" + settings.RemoteEndpointUrl + ")");
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to open an outgoing reverse connection.
        /// </summary>
        private async Task<StatusCode> OutgoingReverseConnectAsync(ReverseConnectionSettings settings, CancellationToken ct)
        {
            // Dials the remote client and, unless a retry is pending, sends a ReverseHello. Every
            // outcome is reported once through OutgoingReverseConnectionOpened, and that event's
            // status is returned.
            OutgoingReverseConnectionUpdateEventArgs eventArgs = null;
            Connection connection = null;

            try
            {
                // A local copy is used because Dispose can set Listener to null concurrently.
                var listener = Listener;
                if (listener == null)
                {
                    return StatusCodes.BadConnectionClosed;
                }

                // The URL is parsed from the settings string, and a malformed URL is handled by
                // the catch below like any other failure.
                var protocolConnection = await listener.ConnectAsync(new Uri(settings.RemoteEndpointUrl), ct).ConfigureAwait(false);

                // In this class UserData is set only by AddConnection. If it is not a Connection,
                // the next line throws and the catch reports BadUnexpectedError.
                connection = protocolConnection.UserData as Connection;
                connection.ReverseConnectionSettings = settings;

                // While a retry is pending, the new connection is removed and disposed, and
                // BadDisconnect is returned so that the loop waits the retry timeout.
                if (m_waitForRetryReverseHello == true)
                {
                    // connection for retry, close
                    lock (m_connections)
                    {
                        m_connections.Remove(connection);
                        connection.SecureChannel.Dispose();
                        connection.Transport.Dispose();
                    }
                    var message = "Could not establish reverse connection.";
                    eventArgs = new OutgoingReverseConnectionUpdateEventArgs(null, settings, new StatusCode(StatusCodes.BadDisconnect, message));
                }
                else
                {
                    // The ReverseHello carries the local server URI and endpoint URL from the
                    // settings. The remote client is then expected to answer with Hello on this
                    // same connection.
                    var message = connection.SecureChannel.CreateReverseHello(settings.LocalServerUri, settings.LocalEndpointUrl);
                    protocolConnection.SendMessage(message, null);

                    // Good here means only that the ReverseHello was handed to the transport.
                    eventArgs = new OutgoingReverseConnectionUpdateEventArgs(protocolConnection, settings, StatusCodes.Good);
                }
            }
            catch (Exception exc)
            {
                // After disposal the warning is suppressed and the status becomes BadShutdown;
                // otherwise it is BadUnexpectedError.
                if (!m_disposed && TraceBase.IncludeWarning) TraceBase.Warning(exc, "Could not establish reverse connection to " + settings.RemoteEndpointUrl + ".");
                // A connection that was already attached is removed and disposed, so a failed dial
                // does not count towards ConnectionCount.
                if (connection != null)
                {
                    lock (m_connections)
                    {
                        m_connections.Remove(connection);
                        connection.SecureChannel.Dispose();
                        connection.Transport.Dispose();
                    }
                }
                eventArgs = new OutgoingReverseConnectionUpdateEventArgs(null, settings, new StatusCode(exc, m_disposed ? StatusCodes.BadShutdown : StatusCodes.BadUnexpectedError, "Could not establish reverse connection."));
            }

            try
            {
                // The event is raised for success and failure alike. Exceptions from handlers are
                // logged and do not change the returned status.
                OutgoingReverseConnectionOpened?.Invoke(this, eventArgs);
            }
            catch (Exception eventExc)
            {
                if (TraceBase.IncludeError) TraceBase.Error(eventExc, "Error raising OutgoingReverseConnectionOpened event.");
            }

            return eventArgs.Error;
        }
        #endregion

        #region Channel Event Handlers

        /// <summary>
        /// Handles a message received from the transport listener.
        /// </summary>
        private void Listener_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Messages for connections no longer in the set are ignored, whether they were closed,
            // evicted or rejected at the limit. A null UserData fails Contains and is ignored the
            // same way.
            var connection = e.Connection.UserData as Connection;

            // check for connection reset.
            lock (m_connections)
            {
                if (!m_connections.Contains(connection))
                {
                    return;
                }
            }

            // Activity is refreshed before processing, so a long-running request does not let the
            // connection expire while it is being handled.
            connection.LastActivityTime = Utils.GetTickCount();

            // The message type is read from the body's first four bytes, the body is passed to the
            // secure channel, and the catch below returns the buffer when processing fails.
            ArraySegment<byte> messageBuffer = e.Message.Body;

            // the protocol layer releases the buffer after this function exits.
            // this flag tells it that the sub-class wants to manage the lifetime of the buffer (and promises to release it).
            e.Message.DoNotReleaseBuffer = true;

            // BitConverter uses the machine's byte order; the case values below are compared
            // against this raw number.
            uint messageType = BitConverter.ToUInt32(messageBuffer.Array, messageBuffer.Offset);

            try
            {
                switch (messageType)
                {
                    case 0x46454852: // ReverseHello
                        {
                            // With reverse connect disabled, a ReverseHello becomes a
                            // NotSupportedException, which the catch turns into a
                            // BadTcpInternalError response and a disconnect.
                            if (!m_settings.EnableReverseConnect) { throw new NotSupportedException(); }

                            // The data returned from the ReverseHello is passed on unchanged to
                            // IncomingReverseConnectionOpened subscribers.
                            var data = connection.SecureChannel.ProcessReverseHello(messageBuffer);

                            // log.
                            if (TraceBase.IncludeInfo) TraceBase.Info("Connection ReverseHello received '{0}'", connection.UniqueId);

                            // raise event
                            ReportIncomingReverseConnectOpened(connection, data);
                            break;
                        }

                    case 0x464C4548: // Hello
                        {
                            // A plain Hello is refused only when reverse connect is enabled and
                            // normal connect is disabled at the same time.
                            if (m_settings.EnableReverseConnect && m_settings.DisableNormalConnect) { throw new NotSupportedException(); }

                            lock (connection.Lock)
                            {
                                // ProcessHello returns the acknowledge buffer. It is sent inside
                                // the lock so that no response send on this connection can
                                // interleave with it.
                                var buffer = connection.SecureChannel.ProcessHello(messageBuffer);

                                // send the acknowledge message.
                                connection.Transport.SendMessage(new BufferCollection(buffer), e.Message);

                                // After Hello the client should send OpenSecureChannel soon, so
                                // the shorter inactive lifetime applies.
                                connection.ExpectingImmediateMessage = true;

                                // log.
                                if (TraceBase.IncludeInfo) TraceBase.Info("Connection Hello received '{0}'", connection.UniqueId);

                                break;
                            }
                        }
                    case 0x464E504F: // OpenSecureChannel
                        {
                            OpenSecureChannelData data = null;
                            try
                            {
                                lock (connection.Lock)
                                {
                                    // The flag is set before processing, so even a request that
                                    // fails here leaves the connection on the shorter lifetime.
                                    connection.ExpectingImmediateMessage = true;

                                    // The acknowledge buffer is produced here but sent only after
                                    // an endpoint has been matched and the client certificate has
                                    // passed validation.
                                    var buffer = connection.SecureChannel.ProcessOpenSecureChannelRequest(messageBuffer);

                                    // log.
                                    if (TraceBase.IncludeInfo) TraceBase.Info("Connection OpenChannel received '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);

                                    #region Select Endpoint

                                    // assign endpoint.
                                    foreach (var endpoint in m_settings.Descriptions)
                                    {
                                        // An endpoint must match the channel's security mode and
                                        // policy URI; the first description that does ends the
                                        // search at the break below.
                                        if (endpoint.SecurityMode != connection.SecureChannel.SecurityMode)
                                        {
                                            continue;
                                        }

                                        if (endpoint.SecurityPolicyUri != connection.SecureChannel.SecurityProfileUri)
                                        {
                                            continue;
                                        }

                                        // found a match. 
                                        if (endpoint.ServerCertificate != null && connection.SecureChannel.LocalCertificate != null)
                                        {
                                            // When both certificates are known, the endpoint's
                                            // server certificate must have the same thumbprint as
                                            // the certificate the channel is using, otherwise the
                                            // next description is tried.
                                            var serverCertificate = new Certificate(endpoint.ServerCertificate, true);

                                            if (serverCertificate.Thumbprint != connection.SecureChannel.LocalCertificate.Thumbprint)
                                            {
                                                continue;
                                            }
                                        }

                                        // The endpoint is assigned before the client certificate
                                        // is validated, so it stays set even when validation
                                        // fails.
                                        connection.Endpoint = endpoint;

                                        // validate client certificate - check for supported security policies.
                                        var clientCertificate = connection.SecureChannel.RemoteCertificate;

                                        // The client certificate is validated only for modes other
                                        // than None, preferring the endpoint's own validator when
                                        // one is configured.
                                        if (clientCertificate != null && endpoint.SecurityMode != MessageSecurityMode.None)
                                        {
                                            var epconfiguration = endpoint.UserData as UaSchema.EndpointConfiguration;
                                            try
                                            {
                                                if (epconfiguration != null && epconfiguration.CertificateValidator != null)
                                                {
                                                    epconfiguration.CertificateValidator.Validate(clientCertificate, clientCertificate.Issuers);
                                                }
                                                else
                                                {
                                                    m_settings.CertificateValidator.Validate(clientCertificate, clientCertificate.Issuers);

                                                }
                                            }
                                            catch (StatusException exc)
                                            {
                                                if (TraceBase.IncludeError) TraceBase.Error($"Certificate error {exc.StatusCode} for {clientCertificate.SubjectName}");

                                                // convert the exception into an error response.
                                                // Extensive Error Handling not tested...
                                                switch (exc.StatusCode.Code)
                                                {
                                                    // The listed certificate errors are all reported to
                                                    // the client as BadSecurityChecksFailed. Any other
                                                    // status is rethrown unchanged, and both reach the
                                                    // outer catch, which sends an error response and
                                                    // disconnects.
                                                    case StatusCodes.BadCertificateInvalid:
                                                    case StatusCodes.BadCertificateUntrusted:
                                                    case StatusCodes.BadCertificateRevocationUnknown:
                                                    case StatusCodes.BadCertificateIssuerRevocationUnknown:
                                                    case StatusCodes.BadCertificateRevoked:
                                                    case StatusCodes.BadCertificateIssuerRevoked:
                                                    case StatusCodes.BadCertificateChainIncomplete:
                                                        {
                                                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, exc.Message);
                                                        }

                                                    default:
                                                        {
                                                            throw;
                                                        }
                                                }
                                            }
                                        }
                                        // Reached only after a match has passed the certificate
                                        // check.
                                        break;
                                    }

                                    // No matching endpoint is tolerated only for SecurityMode
                                    // None; the channel then proceeds with a null Endpoint.
                                    if (connection.Endpoint == null)
                                    {
                                        if (connection.SecureChannel.SecurityMode != MessageSecurityMode.None)
                                        {
                                            throw new StatusException(StatusCodes.BadSecurityPolicyRejected);
                                        }
                                    }

                                    #endregion

                                    // send the acknowledge message.
                                    connection.Transport.SendMessage(new BufferCollection(buffer), e.Message);
                                    // Opened becomes true only after the acknowledge has been
                                    // handed to the transport, which lifts the short lifetime used
                                    // for connections that have not opened.
                                    connection.Opened = true;

                                    if (TraceBase.IncludeInfo) TraceBase.Info(
                                        "CHANNEL ACCEPTED {1} {2} {3} {0}",
                                        connection.SecureChannel.EndpointUrl,
                                        connection.SecureChannel.RemoteCertificate != null ? connection.SecureChannel.RemoteCertificate.SubjectName : "",
                                        SecurityProfiles.GetDisplayName(connection.SecureChannel.SecurityProfileUri),
                                        connection.SecureChannel.SecurityMode);
                                }
                            }
                            finally
                            {
                                // The finally block raises SecureChannelOpened with Status true
                                // whenever the channel's UserData holds OpenSecureChannelData,
                                // including when the steps above threw.
                                data = connection.SecureChannel.UserData as OpenSecureChannelData;

                                if (data != null && SecureChannelOpened != null)
                                {
                                    data.Status = true;
                                    SecureChannelOpened(this, data);
                                }
                            }

                            break;
                        }

                    case 0x464F4C43: // CloseSecureChannel
                        {
                            // The arguments are built only when there is a subscriber, and they
                            // are built before the close request is processed, while the channel
                            // id is still available.
                            CloseSecureChannelData args = null;

                            if (SecureChannelClosed != null)
                            {
                                args = new CloseSecureChannelData()
                                {
                                    ActionTimeStamp = DateTime.UtcNow,
                                    SecureChannelId = connection.SecureChannel.SecureChannelId.ToString()
                                };
                            }

                            try
                            {
                                // only need to close the socket - secure channel ids are not re-used.
                                connection.SecureChannel.ProcessCloseRequest(messageBuffer);

                                if (TraceBase.IncludeInfo) TraceBase.Info("Connection CloseChannel received '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);

                                // Disconnects without an error body, since a default segment is
                                // passed.
                                Disconnect(connection.Transport);
                            }
                            finally
                            {
                                // Raised from the finally block, so subscribers are notified even
                                // if processing the close request threw.
                                if (args != null)
                                {
                                    args.Status = true;
                                    SecureChannelClosed(this, args);
                                }
                            }

                            break;
                        }
                    case 0x4147534D: // abort chunk
                    case 0x4347534D: // intermediate chunk
                    // All three chunk kinds go through ProcessRequest under the connection lock.
                    // When it yields no Request, nothing is reported and the activity flag is left
                    // unchanged.
                    case 0x4647534D: // final chunk
                        {
                            lock (connection.Lock)
                            {
                                ProcessRequestData message = connection.SecureChannel.ProcessRequest(messageBuffer);

                                if (message.Request != null)
                                {
                                    // The flag stays true only after an intermediate chunk, when
                                    // more chunks are expected; other chunk kinds clear it.
                                    connection.ExpectingImmediateMessage = (messageType == 0x4347534D);
                                    // Subscribers run while this thread holds connection.Lock.
                                    // Since ProcessingComplete takes the same lock, a response
                                    // completed on this thread can still be sent, because Monitor
                                    // locks are reentrant.
                                    ReportMessage(connection, message);
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception exception)
            {
                // need to ensure the transport is closed after sending the error.
                StatusException se = exception as StatusException;
                ArraySegment<byte> message;
                // A BadServiceUnsupported code, compared by its code bits, is answered with a
                // ServiceFault and the connection is kept. Every other failure gets an error
                // response followed by a disconnect.
                bool unknownService = false;
                lock (connection.Lock)
                {
                    if (se != null)
                    {
                        if (se.StatusCode.CodeBits == StatusCodes.BadServiceUnsupported)
                        {
                            unknownService = true;
                        }

                        // A StatusException keeps its own code and message in the error response;
                        // any other exception becomes BadTcpInternalError carrying its message.
                        message = connection.SecureChannel.CreateErrorResponse(se.StatusCode.Code, se.Message);
                    }
                    else
                    {
                        message = connection.SecureChannel.CreateErrorResponse(StatusCodes.BadTcpInternalError, exception.Message);
                    }

                    if (!unknownService)
                    {
                        if (TraceBase.IncludeInfo) TraceBase.Info("Connection Disconnect '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);
                        // This is the asynchronous disconnect, so the handler returns without
                        // waiting for the socket.
                        Disconnect(connection.Transport, message);
                    }
                    else
                    {
                        try
                        {
                            // try to process the message in the hope, that a diagnostics bit has been send
                            if (TraceBase.IncludeWarning) TraceBase.Warning("TypeId of message unknown. Trying to decode RequestHeader and send ServiceFault");

                            // Tries to decode the request header from the raw buffer so that the
                            // fault can reference the request.
                            var serviceFault = connection.SecureChannel.CreateServiceFault(messageBuffer, StatusCodes.BadServiceUnsupported);
                            connection.Transport.SendMessage(serviceFault, null);
                        }
                        catch (Exception e2)
                        {
                            if (TraceBase.IncludeError) TraceBase.Error(e2, "Error when processing message as unknown service.");
                            // When the fault cannot be built or sent, the error message is sent
                            // and the connection is closed synchronously before the handler
                            // continues.
                            DisconnectSyncAndSendError(connection.Transport, message);
                        }
                    }
                }

                // Because DoNotReleaseBuffer was set, the failure path returns the receive buffer
                // to the pool itself.
                e.Connection.BufferManager.ReturnBuffer(messageBuffer.Array, "Listener_MessageReceived");

                if (se != null)
                {
                    // This exact status code and message text is logged as a warning instead of an
                    // error; any other message text falls through to the error branch.
                    if (se.StatusCode.Code == StatusCodes.BadRequestTypeInvalid
                        && se.Message == "Cannot renew a token before the channel is opened.")
                    {
                        // This could occur on reconnection after connection lost or closed due to certificate error's.
                        // In such scenario the Connection is closed and the TcpListener tries to renew the initial token which fails
                        if (TraceBase.IncludeWarning) TraceBase.Warning("Error processing incoming message. SecureChannelId={0}, Cannot renew a token before the channel is opened. Might be allowed and correct behavior in reconnect scenarios.", connection.SecureChannel.SecureChannelId);
                    }
                    else
                    {
                        if (TraceBase.IncludeError) TraceBase.Error(exception, "Error processing incoming message. SecureChannelId={0}", connection.SecureChannel.SecureChannelId);
                    }
                }
                else
                {
                    if (TraceBase.IncludeError) TraceBase.Error(exception, "Error processing incoming message. SecureChannelId={0}", connection.SecureChannel.SecureChannelId);
                }
            }
        }

        /// <summary>
        /// Handles events raised after ta message is processed.
        /// </summary>
        private void Listener_MessageProcessed(object sender, MessageReceivedEventArgs e)
        {
            // check for connection reset.
            lock (m_connections)
            {
                // The activity time is refreshed again after processing, under the set lock this
                // time, and only while the connection is still tracked.
                var connection = e.Connection.UserData as Connection;

                if (!m_connections.Contains(connection))
                {
                    return;
                }

                connection.LastActivityTime = Utils.GetTickCount();
            }
        }

        /// <summary>
        /// One instance per request. It snapshots the channel and transport properties at creation
        /// and sends the response through the connection when ProcessingComplete is called.
        /// </summary>
        private class Message : ITransportListenerMessage
        {
            /// <summary>
            /// This is the connection's own Lock, so response sends are serialized with message
            /// processing on that connection.
            /// </summary>
            private readonly object m_lockForSendMessage;

            public Message(
                string transportProfileUri,
                string listenerId,
                Connection connection,
                uint requestId,
                IServiceRequest request)
            {
                this.Connection = connection;
                // The channel number is joined with the listener id by a hyphen, for example "12-"
                // followed by the GUID.
                this.SecureChannelId = String.Format("{0}-{1}", connection.SecureChannel.SecureChannelId, listenerId);
                this.EndpointUrl = connection.SecureChannel.EndpointUrl;
                this.EndpointDescription = connection.Endpoint;
                this.RemoteCertificate = connection.SecureChannel.RemoteCertificate;
                this.RemoteAddress = connection.Transport.RemoteAddress;
                this.LocalCertificate = connection.SecureChannel.LocalCertificate;
                this.LocalAddress = connection.Transport.LocalAddress;
                this.SecurityProfileUri = connection.SecureChannel.SecurityProfileUri;
                this.SecurityMode = connection.SecureChannel.SecurityMode;
                this.TransportProfileUri = transportProfileUri;
                this.Encoding = RequestEncoding.Binary;
                this.RequestId = requestId;
                this.Request = request;
                m_lockForSendMessage = connection.Lock;
            }

            public Connection Connection { get; private set; }
            public string SecureChannelId { get; private set; }
            public Uri EndpointUrl { get; private set; }
            public EndpointDescription EndpointDescription { get; private set; }
            public ICertificate RemoteCertificate { get; private set; }
            public string RemoteAddress { get; }
            public ICertificate LocalCertificate { get; private set; }
            public string LocalAddress { get; }
            public string SecurityProfileUri { get; private set; }
            public MessageSecurityMode SecurityMode { get; private set; }
            public string TransportProfileUri { get; private set; }
            public RequestEncoding Encoding { get; private set; }
            public uint RequestId { get; private set; }
            public IServiceRequest Request { get; private set; }
            public IServiceResponse Response { get; private set; }

            /// <summary>
            /// Compares the numeric type id of the request with the FindServers and GetEndpoints
            /// request ids.
            /// </summary>
            private bool IsPreAuthenticatedService()
            {
                // FindServers
                // GetEndpoints
                uint serviceTypeId = (uint)this.Request.TypeId.Identifier;
                if ((DataTypes.FindServersRequest == serviceTypeId) || (DataTypes.GetEndpointsRequest == serviceTypeId))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Compares the numeric type id of the request with the ActivateSession request id.
            /// </summary>
            private bool IsActivateSessionService()
            {
                // ActivateSession
                uint serviceTypeId = (uint)this.Request.TypeId.Identifier;
                if ((DataTypes.ActivateSessionRequest == serviceTypeId))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Called when the service has been processed.
            /// </summary>
            public void ProcessingComplete(
                IServiceResponse response)
            {
                // Holds the connection lock, so this send cannot interleave with the acknowledges
                // sent during Hello or OpenSecureChannel.
                lock (m_lockForSendMessage)
                {

                    
                    // check if the transport has been closed - no point sending the reply back.
                    if (Connection.Transport.State != ConnectionState.Connected)
                    {
                        // A transport that is no longer connected gets no response; the finally
                        // below is skipped, so the activation state is not touched either.
                        return;
                    }

                    // send the response. - the thread handling incoming messages waits for the response to be sent.
                    var buffers = this.Connection.SecureChannel.CreateResponse(this.RequestId, this.Request, response);
                    try
                    {
                        // The response buffers are created before the send, so they must be
                        // returned to the pool when the send fails.
                        Connection.Transport.SendMessage(buffers, null);
                    }
                    catch (Exception)
                    {
                        // A failed send returns the buffers, puts the connection on the shorter
                        // lifetime and rethrows the exception to the caller.
                        Connection.Transport.BufferManager.ReturnBuffers(buffers, null);
                        Connection.ExpectingImmediateMessage = true;
                        throw;
                    }
                    finally
                    {
                        // temp. workaround for very slow CreateSession //client certificate checking / persistence ..
                        if (!Connection.Activated)
                        {
                            // Until a session is activated, FindServers and GetEndpoints keep the
                            // connection on the shorter lifetime, and an ActivateSession response
                            // marks it activated. This runs whether or not the send succeeded.
                            if (this.IsPreAuthenticatedService())
                            {
                                Connection.ExpectingImmediateMessage = true;
                            }
                            else
                            {
                                if (this.IsActivateSessionService())
                                {
                                    Connection.Activated = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports a received request to the subscribers.
        /// </summary>
        private void ReportMessage(
            Connection connection,
            ProcessRequestData data)
        {
            // The transport profile URI is read from the current Listener when the message is
            // created.
            Message message = new Message(Listener.TransportProfileUri, m_listenerId, connection, data.RequestId, data.Request);

            try
            {
                // With no subscriber, a BadServiceUnsupported fault is sent back through the catch
                // below.
                if (MessageReceived == null)
                {
                    throw new StatusException(StatusCodes.BadServiceUnsupported);
                }

                // Subscribers are expected to call ProcessingComplete. An exception they throw
                // becomes a ServiceFault that is sent from this thread.
                MessageReceived(this, new TransportMessageEventArgs(message));
            }
            catch (Exception e)
            {
                // send a fault message when an unhandled exception occurs in a service. 
                ServiceFault fault = CreateFault(message.Request, e);

                // send the response. - the thread handling incoming messages waits for the response to be sent.
                message.ProcessingComplete(fault);
            }
        }

        /// <summary>
        /// Called when a connection is opened.
        /// </summary>
        private void ReportIncomingReverseConnectOpened(Connection connection, ReverseConnectData data)
        {
            // The flag is set before the subscriber check, so the closed event will fire later
            // even if this call throws.
            connection.IncomingReverseConnection = true;

            if (IncomingReverseConnectionOpened == null)
            {
                // The StatusException goes to the catch in Listener_MessageReceived, which handles
                // it as an unsupported service.
                throw new StatusException(StatusCodes.BadServiceUnsupported);
            }

            IncomingReverseConnectionOpened(this, new IncomingReverseConnectionOpenedEventArgs(connection.Transport, data));
        }

        /// <summary>
        /// Called when a reverse connection is closed.
        /// </summary>
        private void ReportIncomingReverseConnectClosed(Connection connection)
        {
            // Only connections that received a ReverseHello raise the closed event, and only when
            // there is a subscriber.
            if (connection.IncomingReverseConnection)
            {
                var handler = IncomingReverseConnectionClosed;

                if (handler != null)
                {
                    handler(this, new IncomingReverseConnectionClosedEventArgs(connection.Transport));
                }
            }
        }

        /// <summary>
        /// Creates a fault when an unhandled exception occurs while proecessing a message.
        /// </summary>
        private ServiceFault CreateFault(IServiceRequest request, Exception exception)
        {
            // Defaults apply when there is no request or no request header: no timestamp, no
            // request handle and ServiceNoInnerStatus diagnostics.
            DiagnosticsMasks diagnosticsMasks = DiagnosticsMasks.ServiceNoInnerStatus;
            ServiceFault fault = new ServiceFault();

            if (request != null)
            {
                fault.ResponseHeader.Timestamp = DateTime.UtcNow;

                if (request.RequestHeader != null)
                {
                    fault.ResponseHeader.RequestHandle = request.RequestHeader.RequestHandle;
                    // The client's ReturnDiagnostics value decides how much diagnostic detail the
                    // fault carries.
                    diagnosticsMasks = (DiagnosticsMasks)request.RequestHeader.ReturnDiagnostics;
                }
            }

            StatusCode error = 0;
            StatusException se = exception as StatusException;

            if (se != null)
            {
                // A StatusException is traced as an expected interface event; any other exception
                // is logged as an unexpected error.
                error = new StatusCode(se);

                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("Service Fault Occurred. Reason={0}", error);
            }
            else
            {
                error = new StatusCode(exception);

                if (TraceBase.IncludeError) TraceBase.Error(exception, "SERVER - Unexpected Service Fault: {0}", exception.Message);
            }

            fault.ResponseHeader.ServiceResult = error;

            // The same StringTable instance is passed to DiagnosticInfo and then copied into the
            // header, so any strings added while building diagnostics are included in the
            // response.
            StringTable stringTable = new StringTable();

            fault.ResponseHeader.ServiceDiagnostics = new DiagnosticInfo(error, diagnosticsMasks, true, stringTable);
            fault.ResponseHeader.StringTable = new StringCollection(stringTable);

            return fault;
        }

        /// <summary>
        /// Disconnects an open connection.
        /// </summary>
        private void Disconnect(IProtocolConnection connection, ArraySegment<byte> message = default(ArraySegment<byte>))
        {
            // disconnect in a separate thread so the caller does not block on a slow socket.
            Task.Run(() => { connection.DisconnectAsync(message, CancellationToken.None); });
        }

        /// <summary>
        /// Disconnects an open connection.
        /// </summary>
        private void DisconnectSyncAndSendError(IProtocolConnection connection, ArraySegment<byte> message = default(ArraySegment<byte>))
        {
            // Waits until the disconnect has finished, so callers can dispose the transport
            // afterwards knowing the error has been handed over.
            var task = connection.DisconnectAsync(message, CancellationToken.None);
            task.Wait();
        }

        /// <summary>
        /// Called when a connection is opened.
        /// </summary>
        private void Listener_ConnectionOpened(object sender, ConnectionStateChangeEventArgs e)
        {
            // AddConnection failures are only logged, so one bad connection does not disturb the
            // protocol listener.
            try
            {
                // process the new connection.
                AddConnection(e.Connection);
            }
            catch (Exception exception)
            {
                if (TraceBase.IncludeWarning) TraceBase.Warning(exception, "Unexpected error accepting a new connection.");
            }
        }

        /// <summary>
        /// Restarts a reverse connection if active
        /// </summary>
        private void RestartReverseConnect(Connection connection)
        {
            // Only dialed reverse connections are restarted. The closed event is raised first, and
            // then a new dialing loop is started when RetryTimeout is positive.
            if (connection.ReverseConnectionSettings != null)
            {
                try
                {
                    // The event carries a null transport and a Good status; exceptions from
                    // handlers are only logged.
                    if (OutgoingReverseConnectionClosed != null)
                    {
                        // raise event
                        var eventArgs = new OutgoingReverseConnectionUpdateEventArgs(
                            null,
                            connection.ReverseConnectionSettings,
                            StatusCodes.Good);
                        OutgoingReverseConnectionClosed(this, eventArgs);
                    }

                }
                catch (Exception exc)
                {
                    if (TraceBase.IncludeError) TraceBase.Error(exc, "Error raising OutgoingReverseConnectionClosed event.");
                }

                // A RetryTimeout of zero or less disables automatic restarts.
                if (connection.ReverseConnectionSettings.RetryTimeout > 0)
                {
                    bool isRunning = false;
                    // suppresses BeginOutgoingReverseConnectAsync if it is currently running
                    lock (m_beginOutgoingReverseConnectAsyncIsRunning)
                    {
                        // TryGetValue leaves isRunning false for settings never seen, so the first
                        // restart always starts a loop.
                        m_beginOutgoingReverseConnectAsyncIsRunning.TryGetValue(connection.ReverseConnectionSettings, out isRunning);
                    }
                    if (!isRunning)
                    {
                        // The running loop re-counts connections on each pass, so skipping here
                        // still lets it replace this connection.
                        _ = Task.Run(() => BeginOutgoingReverseConnectAsync(connection.ReverseConnectionSettings, CancellationToken.None));
                    }
                    else
                    {
                        if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("BeginOutgoingReverseConnectAsync is already running");
                    }
                }
            }
        }

        /// <summary>
        /// Called when a connection is closed.
        /// </summary>
        private void Listener_ConnectionClosed(object sender, ConnectionStateChangeEventArgs e)
        {
            try
            {
                // Any exception in this handler, including a failed cast, is caught and logged
                // below.
                var connection = (Connection)e.Connection.UserData;

                bool wasRunning = false;
                bool isConnectionPartOfTcpListener = false;

                // process the new connection.
                lock (m_connections)
                {
                    // a socket might be closed at any time, even before the connection is associated with a listener.
                    if (m_connections.Contains(connection))
                    {
                        isConnectionPartOfTcpListener = true;
                        // Example: a connected transport closed with BadConnectionReset counts as
                        // running and gets an abort message, while a close with BadDisconnect does
                        // not.
                        wasRunning = ((connection.Transport.State == ConnectionState.Connected || connection.Transport.State == ConnectionState.Connecting) && !(e.Error.CodeBits == StatusCodes.BadDisconnect));
                        // A transport that closes while still connecting with BadDisconnect sets
                        // the retry flag, so the next reverse-connect attempt waits before dialing
                        // again.
                        if (connection.Transport.State == ConnectionState.Connecting)
                        {
                            if  (e.Error.CodeBits == StatusCodes.BadDisconnect)
                            {
                                // to wait for ReverseHello if retry
                                m_waitForRetryReverseHello = true;
                            }
                        }
                        // The connection is removed under the lock, so the cleanup timer and the
                        // eviction code no longer see it.
                        m_connections.Remove(connection);
                    }
                }

                if (wasRunning)
                {
                    // need to send an error if the socket was closed unexpectedly.
                    var abortMessage = connection.SecureChannel.CreateErrorResponse(e.Error.Code, e.Error.Message);
                    // Sent synchronously so the abort goes out before the transport is disposed
                    // below.
                    DisconnectSyncAndSendError(connection.Transport, abortMessage);
                }


                // Connections that were already removed elsewhere, such as by cleanup, eviction or
                // the certificate recheck, are not disposed or restarted a second time here.
                if (isConnectionPartOfTcpListener)
                {
                    // log.
                    if (TraceBase.IncludeInfo) TraceBase.Info("Closing connection '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);

                    connection.SecureChannel.Dispose();
                    connection.Transport.Dispose();

                    // Runs after disposal, and only for connections that were still tracked.
                    RestartReverseConnect(connection);
                }

                // raise event
                ReportIncomingReverseConnectClosed(connection);
            }
            catch (Exception exception)
            {
                // Failures are logged as warnings and are not passed back to the protocol
                // listener.
                if (TraceBase.IncludeWarning) TraceBase.Warning(exception, "Unexpected error closing connection.");
            }
        }
        #endregion

        /// <summary>
        /// Keyed by the settings object, and also used as its own lock. Entries are only switched
        /// between true and false and are never removed.
        /// </summary>
        private readonly Dictionary<ReverseConnectionSettings, bool> m_beginOutgoingReverseConnectAsyncIsRunning = new Dictionary<ReverseConnectionSettings, bool>();

        #endregion
    }
}
