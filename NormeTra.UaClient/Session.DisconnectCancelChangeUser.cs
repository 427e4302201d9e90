#region Using Directives

using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using NormeTra.UaBase;

#endregion Using Directives

namespace NormeTra.UaClient
{
    #region Session Members

    /// <summary>
    /// A client side object that implement a OPC UA session.
    /// </summary>
    public partial class Session : IServiceClient, IDisposable, IMapperContext
    {
        #region Private Methods

        /// <summary>
        /// Creates the discovery client and requests the endpoints of the server.
        /// </summary>
        /// <param name="state">The connect operation.</param>
        /// <param name="error">The result of the preceding step.</param>
        private void OnCreateDiscoveryClient(object state, StatusCode error)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCreateDiscoveryClient"); }
            try
            {
                // When the preceding step reports a bad status, this step is skipped and nothing
                // is raised from here.
                if (error.IsBad())
                {
                    return;
                }

                // The state must be the ConnectAsyncResult of the connect operation; any other
                // object is ignored.
                ConnectAsyncResult operation = state as ConnectAsyncResult;
                if (operation == null)
                {
                    return;
                }

                try
                {
                    // Both the discovery and the session client are created on m_connectionGroup,
                    // which BeginReverseConnect sets before connecting and BeginDisconnect clears.
                    operation.Discovery = DiscoveryClient.Create(
                        Application,
                        GetEndpointConfiguration(operation.RequestSettings),
                        operation.EndpointUrl,
                        operation.TransportProfileUri,
                        m_threadPool,
                        m_connectionGroup,
                        operation.RequestSettings.OperationTimeout);

                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    { TraceBase<TraceClientModuleInfo>.Info("DiscoveryClient created"); }

                    // A null PreferredLocales is sent as an empty locale list. The empty profile
                    // list asks the server for endpoints of every transport profile.
                    operation.InnerResult = operation.Discovery.BeginGetEndpoints(
                        GetRequestHeader(operation.RequestSettings),
                        operation.EndpointUrl.ToString(),
                        (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                        new StringCollection(),
                        OnGetEndpointsComplete,
                        operation);
                }
                catch (Exception e)
                {
                    // The warning is logged only when the client could not be created. If
                    // BeginGetEndpoints fails, Discovery is already set and the warning is
                    // skipped.
                    if (operation.Discovery == null && TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    { TraceBase<TraceClientModuleInfo>.Warning(e, "Could not create DiscoveryClient"); }

                    // a newer connect attempt has been started.
                    if (operation.ConnectCounter < m_connectCounter)
                    {
                        // The exception is swallowed: this attempt changes no state and raises no
                        // event once a newer attempt exists.
                        return;
                    }

                    TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnCreateDiscoveryClient.");

                    if (!ReconnectRequired(e, operation))
                    {
                        ChangeSessionState(State.Disconnected);
                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (StatusCode)0);
                        TraceBase<TraceClientModuleInfo>.Info(@"CONNECTION STATUS CHANGED: Disconnected");
                        operation.Fault(e);
                        // When no reconnect is wanted, the operation is faulted and the exception
                        // is also rethrown to whatever invoked this callback.
                        throw;
                    }

                    // Otherwise the same operation is handed to the reconnect cycle instead of
                    // being faulted.
                    BeginReconnectCycle(operation, false, false);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCreateDiscoveryClient"); }
            }
        }

        /// <summary>
        /// Creates the session client and sends the create session request.
        /// </summary>
        /// <param name="state">The connect operation.</param>
        /// <param name="error">The result of the preceding step.</param>
        private void OnCreateSessionClient(object state, StatusCode error)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCreateSessionClient"); }
            try
            {
                if (error.IsBad())
                {
                    return;
                }

                ConnectAsyncResult operation = state as ConnectAsyncResult;
                if (operation == null)
                {
                    return;
                }

                try
                {
                    SessionClient session = operation.Session = SessionClient.Create(
                        Application,
                        operation.Endpoint,
                        GetEndpointConfiguration(operation.RequestSettings),
                        m_threadPool,
                        m_connectionGroup,
                        operation.RequestSettings.OperationTimeout);

                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    { TraceBase<TraceClientModuleInfo>.Info("SessionClient created"); }

                    // A fresh 32-byte client nonce is made for each create attempt and kept on the
                    // operation that is passed on to OnCreateSessionComplete.
                    operation.ClientNonce = SecurityUtils.GetNonce(32);

                    ApplicationDescription clientDescription = GetApplicationDescription();
                    // The product URI check runs before anything is sent. If it throws, the catch
                    // below handles it like any other failure of this step.
                    ApplicationLicenseManager.CheckProductUri(clientDescription);

                    // Without an application certificate, null is sent in place of the
                    // certificate. A SessionTimeout of 0 requests 300000 ms, which is five
                    // minutes. The maximum response size is the message size limit from the
                    // endpoint configuration of the client just created.
                    session.BeginCreateSession(
                        GetRequestHeader(operation.RequestSettings),
                        clientDescription,
                        operation.ServerUri,
                        operation.EndpointUrl.ToString(),
                        SessionName,
                        operation.ClientNonce,
                        (Application.ApplicationCertificate != null) ? Application.ApplicationCertificate.GetRawData(false) : null,
                        (SessionTimeout != 0) ? SessionTimeout : 300000,
                        (uint)((ClientBase)session).EndpointConfiguration.MaxMessageSize,
                        OnCreateSessionComplete,
                        operation);
                }
                catch (Exception e)
                {
                    // a newer connect attempt has been started.
                    if (operation.ConnectCounter < m_connectCounter)
                    {
                        return;
                    }

                    TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnCreateSessionClient.");

                    // Unlike the discovery step, the exception is not rethrown here; the fault on
                    // the operation is the only report.
                    if (!ReconnectRequired(e, operation))
                    {
                        ChangeSessionState(State.Disconnected);
                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (StatusCode)0);
                        TraceBase<TraceClientModuleInfo>.Info(@"CONNECTION STATUS CHANGED: Disconnected {0}", operation.Endpoint.EndpointUrl);
                        operation.Fault(e);
                        return;
                    }

                    // The current operation is marked completed before the reconnect cycle is
                    // started with it.
                    operation.OperationCompleted();
                    BeginReconnectCycle(operation, false, false);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCreateSessionClient"); }
            }
        }

        #endregion Private Methods

        #region Public Methods


        /// <summary>
        /// Beginners: Trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <example>
        ///                 [...]
        ///                 m_session = new Session(Application, ClientCertificate, ServerUri, new Uri(m_clientUrl));
        ///                 while (true)
        ///                 {
        ///                 try
        ///                 {
        ///                    if ((m_server == "opc.tcp://localhost:4840")|| // In case no Server is found (server is unable to respond to management client discovery), the discovery url will be the EndpointUrl
        ///                      (m_server == "opc.tcp://localhost:48031"))   // typical for kepware XMLDA and UADA servers
        ///                    {
        ///                        Uri discoveryUri = new Uri(m_server);
        ///                        m_session.ReverseConnect(discoveryUri.ToString(),
        ///                            new SecuritySelection((MessageSecurityMode)MessageSecurityMode.Sign, SecurityPolicyUris.Basic256Sha256));
        ///                    }
        ///                    else
        ///                    {
        ///                        m_session.ReverseConnect(m_server, new SecuritySelection((MessageSecurityMode)MessageSecurityMode.Sign, SecurityPolicyUris.Basic256Sha256));
        ///                    }
        ///                    break;
        ///                 }
        ///                 [...]
        /// </example>
        /// <param name="discoveryUrl">Discovery url. Format: opc.tcp://hostname:port/path</param>
        /// <param name="securitySelection">Security selection</param>
        public void ReverseConnect(string discoveryUrl, SecuritySelection securitySelection)
        {
            // This uses the session's RetryInitialConnect setting, the default transport profile
            // and the default request settings.
            IAsyncResult result = BeginReverseConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, null, null, null);
            EndReverseConnect(result);
        }

        /// <summary>
        /// Beginners: Trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <example>
        ///                 [...]
        ///                 m_session = new Session(Application, ClientCertificate, ServerUri, new Uri(m_clientUrl));
        ///                   while (true)
        ///                 {
        ///                 try
        ///                 {
        ///                    if ((m_server == "opc.tcp://localhost:4840")|| // In case no Server is found (server is unable to respond to management client discovery), the discovery url will be the EndpointUrl
        ///                      (m_server == "opc.tcp://localhost:48031"))   // typical for kepware XMLDA and UADA servers
        ///                    {
        ///                        Uri discoveryUri = new Uri(m_server);
        ///                        m_session.ReverseConnect(discoveryUri.ToString(),
        ///                            new SecuritySelection((MessageSecurityMode)MessageSecurityMode.Sign, SecurityPolicyUris.Basic256Sha256));
        ///                    }
        ///                    else
        ///                    {
        ///                        m_session.ReverseConnect(m_server, new SecuritySelection((MessageSecurityMode)MessageSecurityMode.Sign, SecurityPolicyUris.Basic256Sha256));
        ///                    }
        ///                    break;
        ///                 }
        ///                 [...]
        /// </example>
        /// <param name="discoveryUrl">Discovery url. Format: opc.tcp://hostname:port/path</param>
        /// <param name="securitySelection">Security selection</param>
        /// <param name="settings">Request settings</param>
        public void ReverseConnect(string discoveryUrl, SecuritySelection securitySelection, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, settings, null, null);
            EndReverseConnect(result);
        }

        /// <summary>
        /// Beginners: Trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <example>
        ///                 [...]
        ///                 m_session = new Session(Application, ClientCertificate, ServerUri, new Uri(m_clientUrl));
        ///                   while (true)
        ///                 {
        ///                 try
        ///                 {
        ///                    if ((m_server == "opc.tcp://localhost:4840")|| // In case no Server is found (server is unable to respond to management client discovery), the discovery url will be the EndpointUrl
        ///                      (m_server == "opc.tcp://localhost:48031"))   // typical for kepware XMLDA and UADA servers
        ///                    {
        ///                        Uri discoveryUri = new Uri(m_server);
        ///                        m_session.ReverseConnect(discoveryUri.ToString(),
        ///                            new SecuritySelection((MessageSecurityMode)MessageSecurityMode.Sign, SecurityPolicyUris.Basic256Sha256));
        ///                    }
        ///                    else
        ///                    {
        ///                        m_session.ReverseConnect(m_server, new SecuritySelection((MessageSecurityMode)MessageSecurityMode.Sign, SecurityPolicyUris.Basic256Sha256));
        ///                    }
        ///                    break;
        ///                 }
        ///                 catch (Exception e)
        ///                 {
        ///                    Utils.Trace(e, "Error");
        ///                    Utils.Trace("Sleeping for 5 seconds to retry");
        ///                    Thread.Sleep(5000);
        ///                 }
        ///
        /// </example>
        /// <param name="discoveryUrl">Discovery url. Format: opc.tcp://hostname:port/path</param>
        /// <param name="securitySelection">Security selection</param>
        /// <param name="transportProfileUri">Transport profile to use</param>
        /// <param name="retryInitialConnect">Whether to retry until the session is connected</param>
        /// <param name="settings">Request settings</param>
        public void ReverseConnect(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, null, null);
            EndReverseConnect(result);
        }

        /// <summary>
        /// Initiates an asynchronous call to trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <param name="discoveryUrl">The URL for the Discovery Endpoint.</param>
        /// <param name="securitySelection">The desired Security of the Channel</param>
        /// <param name="transportProfileUri">The transport profile to use to connect to the Server.</param>
        /// <param name="retryInitialConnect">Whether to retry until the session is connected</param>
        /// <param name="settings">The optional settings properties for the Request.</param>
        /// <param name="callback">An asynchronous callback can be provided to keep track of the IAsyncResult progress and handling of Fault S</param>
        /// <param name="userData">User data for the IAsyncResult.</param>
        /// <returns>The IAsyncResult of the Operation.</returns>
        public IAsyncResult BeginReverseConnect(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginReverseConnect(EndpointUrl={0}, SecuritySelection={1}, TransportProfileUri={2})", discoveryUrl, securitySelection, transportProfileUri); }
            try
            {
                // Reverse connect needs the client URL that the server connects back to. Without
                // it the call fails before the connection group or any state is touched.
                if (!IsReverseConnectEnabled)
                {
                    throw new NotSupportedException("ReverseConnect not supported if clientUrl is not set in the constructor");
                }

                UriBuilder endpointUrl = new UriBuilder(discoveryUrl);
                if (SecurityUtils.AreDomainsEqual(endpointUrl.Host, "localhost"))
                {
                    endpointUrl.Host = Dns.GetHostName();
                }
                endpointUrl.Query = null;
                // m_connectionGroup must be set before BeginConnect, because the discovery and
                // session clients are created with it.
                m_connectionGroup = ReverseConnectManager.GetConnectionGroup(endpointUrl.ToString());
                return BeginConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, callback, userData);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginReverseConnect"); }
            }
        }

        /// <summary>
        /// Beginners: Trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="settings">The request settings</param>
        public void ReverseConnect(EndpointDescription endpoint, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(endpoint, RetryInitialConnect, settings, null, null);
            EndReverseConnect(result);
        }

        /// <summary>
        /// Beginners: Trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="retryInitialConnect">Whether to retry until the session is connected</param>
        /// <param name="settings">The request settings</param>
        public void ReverseConnect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(endpoint, retryInitialConnect, settings, null, null);
            // EndReverseConnect also just calls EndConnect; only the interface-call trace differs.
            EndConnect(result);
        }

        /// <summary>
        /// Beginners: Trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="retryInitialConnect">Whether to retry endlessly until the session is connected</param>
        /// <param name="validateEndpoints">Instructs the client what to do if endpoints are different than those received by an initial discovery call</param>
        /// <param name="receivedEndpoints">List of endpoints received by an initial discovery call. Parameter is required if validateEndpoints is set to ValidateEndpoints.DiscardInvalidEndpoints or ValidateEndpoints.UseValidEndpoints to be able to validate them.</param>
        /// <param name="settings">The request settings</param>
        public void ReverseConnect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, ValidateEndpoints validateEndpoints, IList<EndpointDescription> receivedEndpoints, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(endpoint, retryInitialConnect, validateEndpoints, receivedEndpoints, settings, null, null);
            EndConnect(result);
        }

        /// <summary>
        /// Initiates an asynchronous call to trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="retryInitialConnect">Whether to retry until the session is connected</param>
        /// <param name="settings">The <see cref="RequestSettings"/> for the Request.</param>
        /// <param name="callback">An asynchronous callback can be provided to keep track of <see cref="IAsyncResult"/> progress and handling of Fault S</param>
        /// <param name="userData">User data for the <see cref="IAsyncResult"/>.</param>
        /// <returns>The <see cref="IAsyncResult"/> of the Operation.</returns>
        public IAsyncResult BeginReverseConnect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings, AsyncCallback callback, object userData)
        {
            return BeginReverseConnect(endpoint, retryInitialConnect, null, null, settings, callback, userData);
        }

        /// <summary>
        /// Initiates an asynchronous call to trigger the server to start connecting over Reverse Connect
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="retryInitialConnect">Whether to retry endlessly until the session is connected</param>
        /// <param name="validateEndpoints">Instructs the client what to do if endpoints are different than those received by an initial discovery call</param>
        /// <param name="receivedEndpoints">List of endpoints received by an initial discovery call. Parameter is required if validateEndpoints is set to ValidateEndpoints.DiscardInvalidEndpoints or ValidateEndpoints.UseValidEndpoints to be able to validate them.</param>
        /// <param name="settings">The <see cref="RequestSettings"/> for the Request.</param>
        /// <param name="callback">An asynchronous callback can be provided to keep track of <see cref="IAsyncResult"/> progress and handling of Fault S</param>
        /// <param name="userData">User data for the <see cref="IAsyncResult"/>.</param>
        /// <returns>The <see cref="IAsyncResult"/> of the Operation.</returns>
        public IAsyncResult BeginReverseConnect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, ValidateEndpoints validateEndpoints, IList<EndpointDescription> receivedEndpoints, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginReverseConnect(EndpointUrl={0})", endpoint?.EndpointUrl); }
            try
            {
                // The null checks run before the reverse-connect check, so a missing endpoint
                // reports ArgumentNullException even when reverse connect is disabled.
                if (endpoint == null)
                {
                    throw new ArgumentNullException("endpoint");
                }

                if (endpoint.EndpointUrl == null)
                {
                    throw new ArgumentNullException("endpoint.EndpointUrl");
                }

                if (!IsReverseConnectEnabled)
                {
                    throw new NotSupportedException("ReverseConnect not supported if clientUrl is not set in the constructor");
                }

                // Here the group key is the endpoint URL exactly as given, without the localhost
                // and query normalization that the string overload applies.
                m_connectionGroup = ReverseConnectManager.GetConnectionGroup(endpoint.EndpointUrl);
                return BeginConnect(endpoint, retryInitialConnect, validateEndpoints, receivedEndpoints, settings, callback, userData);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginReverseConnect"); }
            }
        }

        /// <summary>
         /// Waits until a reverse connection was established.
         /// </summary>
         /// <param name="result">The result of Beginning a Reverse Connect connection.</param>
        public void EndReverseConnect(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndReverseConnect(SessionId={0})", SessionId); }
            try
            {
                EndConnect(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndReverseConnect"); }
            }
        }

        /// <summary>
        /// Beginners: Disconnect from the server
        /// </summary>
        /// <remarks>
        /// The <see cref="Disconnect()"/> closes an OPC UA session which was created
        /// with a previously called BeginConnect.
        /// The session is disconnected from the server,
        /// if it is currently connected.Subscriptions are deleted from the client session.
        /// Additional information if the client should
        /// take additional steps if the connection to the server is broken:
        /// the method <see cref="BeginDisconnect(AsyncCallback, object)"/> never tries to reconnect
        /// to the server, so the Session is not connected after calling it.
        /// </remarks>
        public void Disconnect()
        {
            IAsyncResult result = BeginDisconnect(SubscriptionCleanupPolicy.Delete, null, null, null);
            EndDisconnect(result);
        }

        /// <summary>
        /// Beginners: Disconnects from the server
        /// </summary>
        /// <remarks>
        /// The <see cref="Disconnect()"/> closes an OPC UA session which was created
        /// with a previously called BeginConnect.
        /// The session is disconnected from the server,
        /// if it is currently connected.
        /// Additional information if the client should
        /// take additional steps if the connection to the server is broken:
        /// the method <see cref="BeginDisconnect(AsyncCallback, object)"/> never tries to reconnect
        /// to the server, so the Session is not connected after calling it.
        /// </remarks>
        /// <param name="cleanupPolicy">Specifies how subscriptions must be handled after disconnect.</param>
        public void Disconnect(SubscriptionCleanupPolicy cleanupPolicy)
        {
            IAsyncResult result = BeginDisconnect(cleanupPolicy, null, null, null);
            EndDisconnect(result);
        }

        /// <summary>
        /// Beginners: Disconnects from the server
        /// </summary>
        /// <remarks>
        /// The <see cref="Disconnect()"/> closes an OPC UA session which was created
        /// with a previously called BeginConnect.
        /// The session is disconnected from the server,
        /// if it is currently connected.
        /// Additional information if the client should
        /// take additional steps if the connection to the server is broken:
        /// the method <see cref="BeginDisconnect(AsyncCallback, object)"/> never tries to reconnect
        /// to the server, so the Session is not connected after calling it.
        /// </remarks>
        /// <param name="cleanupPolicy">Specifies how subscriptions must be handled after disconnect.</param>
        /// <param name="settings">Request settings</param>
        public void Disconnect(SubscriptionCleanupPolicy cleanupPolicy, RequestSettings settings)
        {
            IAsyncResult result = BeginDisconnect(cleanupPolicy, settings, null, null);
            EndDisconnect(result);
        }

        /// <summary>
        /// Initiates an asynchronous logout of the current session.
        /// </summary>
        /// <param name="callback">An asynchronous callback can be provided to keep track of request progress and handling of Faults.</param>
        /// <param name="userData">User data of the <see cref="IAsyncResult"/>.</param>
        /// <returns>The result of the asynchronous Operation.</returns>
        /// <remarks>
        /// The session is set to the disconnected state, The cleanup policy will be done as if it was set to delete.
        /// </remarks>
        public IAsyncResult BeginDisconnect(AsyncCallback callback, object userData)
        {
            return BeginDisconnect(SubscriptionCleanupPolicy.Delete, null, callback, userData);
        }

        /// <summary>
        /// Initiates an asynchronous logout of the current session.
        /// </summary>
        /// <remarks>
        /// The session is set to the disconnected state,
        /// and the specified subscription cleanup policy is executed.
        /// </remarks>
        /// <param name="cleanupPolicy">Specifies how subscriptions must be handled after disconnect.</param>
        /// <param name="callback">An asynchronous callback can be provided to keep track of request progress and handling of Faults.</param>
        /// <param name="userData">User data of the <see cref="IAsyncResult"/>.</param>
        /// <returns>A <see cref="IAsyncResult"/> object used for keeping track of the progress of the asynchronous operation.</returns>
        public IAsyncResult BeginDisconnect(SubscriptionCleanupPolicy cleanupPolicy, AsyncCallback callback, object userData)
        {
            return BeginDisconnect(cleanupPolicy, null, callback, userData);
        }

        /// <summary>
        /// Initiates an asynchronous logout of the current session.
        /// </summary>
        /// <remarks>
        /// The session is set to the disconnected state,
        /// and the specified subscription cleanup policy is executed.
        /// </remarks>
        /// <param name="cleanupPolicy">Specifies how subscriptions must be handled after disconnect.</param>
        /// <param name="settings">The <see cref="RequestSettings"/> for the Request.</param>
        /// <param name="callback">An asynchronous callback can be provided to keep track of request progress and handling of Faults.</param>
        /// <param name="userData">User data of the <see cref="IAsyncResult"/>.</param>
        /// <returns>A <see cref="IAsyncResult"/> object used for keeping track of the progress of the asynchronous operation.</returns>
        public IAsyncResult BeginDisconnect(SubscriptionCleanupPolicy cleanupPolicy, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginDisconnect(SessionId={0})", m_sessionId); }
            try
            {
                RequestHeader requestHeader = GetRequestHeader(settings);

                DisconnectAsyncResult result = new DisconnectAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                };

                // must have a valid session object to disconnect.
                if (m_state == State.Disconnected || m_state == State.Disconnecting || m_state == State.Disposed)
                {
                    // Already disconnected, disconnecting or disposed: the call completes
                    // immediately with no state change, no event and no subscription cleanup, so
                    // repeated Disconnect calls do nothing more.
                    result.OperationCompleted();
                    return result;
                }

                if (result.Session == null)
                {
                    ChangeSessionState(State.Disconnected);
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (StatusCode)0);
                    TraceBase<TraceClientModuleInfo>.Info(@"CONNECTION STATUS CHANGED: Disconnected (BeginDisconnect)");
                    // Completion is signalled before the subscription statuses are updated. A
                    // caller waiting on another thread can return from EndDisconnect while the
                    // Deleted updates are still running.
                    result.OperationCompleted();
                    ChangeSubscriptionStatusAfterDisconnect(cleanupPolicy);
                    return result;
                }

                bool disconnectResult = false;
                lock (m_lock)
                {
                    // A reconnect cycle that is still running is faulted with BadDisconnect, and
                    // the call completes at once. On this path no CloseSession is sent, and this
                    // method changes neither the session state nor the subscriptions.
                    if (m_currentReconnectRequest != null)
                    {
                        m_currentReconnectRequest.Fault(StatusCodes.BadDisconnect);
                        disconnectResult = true;
                    }
                    else if (m_state != State.Connected)
                    {
                        ChangeSessionState(State.Disconnected);
                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (StatusCode)0);
                        TraceBase<TraceClientModuleInfo>.Info(@"CONNECTION STATUS CHANGED: Disconnected (BeginDisconnect)");
                        disconnectResult = true;
                    }

                    // The connection group is cleared on both branches above and on the path that
                    // sends CloseSession.
                    m_connectionGroup = null;
                }

                if (disconnectResult)
                {
                    result.OperationCompleted();
                    return result;
                }

                // Disconnecting is set before CloseSession is sent. A second BeginDisconnect that
                // arrives meanwhile therefore completes at once through the state check above.
                ChangeSessionState(State.Disconnecting);

                // The server is asked to delete subscriptions only under the Delete policy.
                // Subscription statuses are updated right after the request is sent, without
                // waiting for the close to complete.
                result.Session.BeginCloseSession(requestHeader, cleanupPolicy == SubscriptionCleanupPolicy.Delete, OnCloseSessionComplete, result);
                ChangeSubscriptionStatusAfterDisconnect(cleanupPolicy);
                return result;
            }
            catch (Exception e)
            {
                // Any failure while starting the disconnect still leaves the session Disconnected.
                // The event carries the code of a StatusException, or Bad for any other exception,
                // and the exception is rethrown.
                ChangeSessionState(State.Disconnected);
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (e as StatusException)?.StatusCode ?? StatusCodes.Bad);
                TraceBase<TraceClientModuleInfo>.Info(@"CONNECTION STATUS CHANGED: Disconnected (BeginDisconnect)");
                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginDisconnect"); }
            }
        }

        /// <summary>
        /// Drops pending publish requests and queued publish data, and reports every known
        /// subscription as Deleted with BadSubscriptionIdInvalid. The subscription dictionary is
        /// emptied only under the Delete policy; under other policies the entries stay but are
        /// still reported as Deleted.
        /// </summary>
        private void ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy cleanupPolicy)
        {
            List<Subscription> subscriptions = null;

            lock (m_lock)
            {
                // A snapshot is taken under m_lock so that UpdateStatus runs after the lock is
                // released, and status handlers never run while m_lock is held.
                subscriptions = new List<Subscription>(m_subscriptions.Values);

                m_publishRequests.Clear();
                m_publishQueue.Clear();

                if (cleanupPolicy == SubscriptionCleanupPolicy.Delete)
                {
                    m_subscriptions.Clear();
                }
            }

            foreach (Subscription subscription in subscriptions)
            {
                subscription.UpdateStatus(SubscriptionConnectionStatus.Deleted, StatusCodes.BadSubscriptionIdInvalid);
            }
        }

        /// <summary>
        /// Waits until a logout of a client session is complete.
        /// </summary>
        /// <param name="result">The result of Beginning a Disconnect call.</param>
        public void EndDisconnect(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndDisconnect(SessionId={0})", m_sessionId); }
            // The cast rejects a result that did not come from BeginDisconnect with
            // InvalidCastException before any waiting. A null result passes the cast.
            _ = (DisconnectAsyncResult)result;
            try
            {
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndDisconnect"); }
            }
        }

        /// <summary>
        /// Handles a complete close session operation.
        /// </summary>
        /// <param name="result">Result of the async operation.</param>
        private void OnCloseSessionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCloseSessionComplete(SessionId={0})", m_sessionId); }
            Exception exception = null;
            bool superseded = false;
            DisconnectAsyncResult operation = (DisconnectAsyncResult)result.AsyncState;

            try
            {
                // complete the close sesion operation.
                operation.Session.EndCloseSession(result);
                operation.Session.Close();

                ChangeSessionState(State.Disconnected);
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (StatusCode)0);
                TraceBase<TraceClientModuleInfo>.Info(@"CONNECTION STATUS CHANGED: Disconnected (CloseSession)");
            }
            catch (Exception e)
            {
                // A newer connect attempt has started since this disconnect began. The failure is
                // still passed to the operation, but the session state is neither changed nor
                // announced. The return still runs the finally block, which disposes the client
                // and completes the operation.
                if (operation.ConnectCounter < m_connectCounter)
                {
                    superseded = true;
                    exception = e;
                    return;
                }
                ChangeSessionState(State.Disconnected);
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (e as StatusException)?.StatusCode ?? StatusCodes.Bad);
                TraceBase<TraceClientModuleInfo>.Info(@"CONNECTION STATUS CHANGED: Disconnected (CloseSession) " + e.Message);
                exception = e;
            }
            finally
            {
                lock (m_lock)
                {
                    // session cannot be used after it is closed.
                    if (operation.Session != null)
                    {
                        operation.Session.Dispose();
                        operation.Session = null;
                    }
                    // A superseded close leaves the session fields alone, because by now they
                    // describe the newer connect attempt and clearing them would drop that
                    // session. Only the closed client object is disposed above.
                    if (!superseded)
                    {
                        m_session = null;
                        m_authenticationToken = null;
                        m_sessionId = null;
                        m_revisedSessionTimeout = 0;
                        m_serverNonce = null;
                        m_serverCertificate = null;
                        m_serverCertificateChain = null;
                        m_serverEndpoints = null;
                        m_serverSoftwareCertificates = null;
                        m_maxRequestMessageSize = 0;
                        // m_state is set directly, without ChangeSessionState, so no second state
                        // event is raised here; the non-superseded try and catch paths above
                        // already went through ChangeSessionState.
                        m_state = State.Disconnected;
                    }
                }

                // set results.
                if (exception != null)
                {
                    operation.Fault(exception);
                }
                else
                {
                    operation.OperationCompleted();
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCloseSessionComplete"); }
            }
        }

        /// <summary>
        /// Cancel a previously sent request
        /// </summary>
        /// <param name="requestHandle"></param>
        /// <param name="settings"></param>
        /// <returns>The number of operations that were cancelled.</returns>
        public uint Cancel(uint requestHandle, RequestSettings settings)
        {
            IAsyncResult result = BeginCancel(requestHandle, settings, null, null);
            return EndCancel(result);
        }

        /// <summary>
        /// Begin an asynchronous call to cancel a previous sent request
        /// </summary>
        /// <param name="requestHandle"></param>
        /// <param name="settings"></param>
        /// <param name="callback"></param>
        /// <param name="userData"></param>
        /// <returns>The result of the asynchronous operation.</returns>
        public IAsyncResult BeginCancel(uint requestHandle, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginCancel(SessionId={0})", m_sessionId); }
            try
            {
                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);
                CancelAsyncResult result = new CancelAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                };

                // The cancel is sent on the session captured when the request started, and
                // OnCancelComplete compares that session with m_session when the reply arrives.
                result.Session.BeginCancel(requestHeader, requestHandle, OnCancelComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginCancel"); }
            }
        }

        /// <summary>
        /// Cancel a previously sent request
        /// </summary>
        /// <param name="result">The result generated by <see cref="BeginCancel"/>.</param>
        /// <returns>The number of operations that were cancelled.</returns>
        public uint EndCancel(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndCancel(SessionId={0})", m_sessionId); }
            try
            {
                AsyncResultBase.WaitForComplete(result);

                // The cast happens only after the wait. A result from another Begin method is
                // waited on first and then throws InvalidCastException.
                return ((CancelAsyncResult)result).CancelCount;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndCancel"); }
            }
        }

        /// <summary>
        /// Handles a complete cancel operation
        /// </summary>
        /// <param name="result">The status of the complete async fuction.</param>
        private void OnCancelComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCancelComplete(SessionId={0})", m_sessionId); }
            CancelAsyncResult operation = (CancelAsyncResult)result.AsyncState;
            try
            {
                uint cancelCount = 0;
                // EndCancel is called before the session identity check, so the reply of the old
                // session is still consumed. If EndCancel throws, the catch faults the operation
                // with that error.
                operation.Session.EndCancel(result, out cancelCount);

                // the session is no longer the current session.
                if (!ReferenceEquals(operation.Session, m_session))
                {
                    // The server's reply is discarded because the cancel count belongs to a
                    // session that has since been replaced; the caller gets BadOperationAbandoned
                    // instead.
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                operation.CancelCount = cancelCount;
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCancelComplete"); }
            }
        }

        /// <summary>
        /// Replaces the identity for the session, using the user identity assigned to the session object.
        /// </summary>
        public void ChangeUser()
        {
            ChangeUser(UserIdentity, null);
        }

        /// <summary>
        /// Replaces the identity for the session, using an explicitly specified user identity.
        /// </summary>
        /// <param name="userIdentity">The user identity.</param>
        public void ChangeUser(UserIdentity userIdentity)
        {
            ChangeUser(userIdentity, null);
        }

        /// <summary>
        /// Replaces the identity for the session, using an explicitly specified user identity.
        /// </summary>
        /// <param name="userIdentity">The user identity.</param>
        /// <param name="settings">The settings.</param>
        public void ChangeUser(UserIdentity userIdentity, RequestSettings settings)
        {
            IAsyncResult result = BeginChangeUser(userIdentity, settings, null, null);
            EndChangeUser(result);
        }

        /// <summary>
        /// Initiates an asynchronous call to replace the identity for the session, using the user identity assigned to the session.
        /// </summary>
        /// <param name="callback">An asynchronous callback can be provided to keep track of request progress and handling of failing service request.</param>
        /// <param name="userData">Arbitrary object that is assigned to the <see cref="IAsyncResult">returned IAsyncResult</see>.</param>
        /// <returns>The result of the asynchronous operation.</returns>
        public IAsyncResult BeginChangeUser(AsyncCallback callback, object userData)
        {
            return BeginChangeUser(UserIdentity, null, callback, userData);
        }

        /// <summary>
        /// Initiates an asynchronous call to replace the identity for the session, using an explicitly specified user identity.
        /// </summary>
        /// <param name="userIdentity">The user identity.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">An asynchronous callback can be provided to keep track of request progress and handling of failing service request.</param>
        /// <param name="userData">Arbitrary object that is assigned to the <see cref="IAsyncResult">returned IAsyncResult</see>.</param>
        /// <returns>The result of the asynchronous operation.</returns>
        public IAsyncResult BeginChangeUser(UserIdentity userIdentity, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginChangeUser(UserIdentity={0}, SessionId={1})", userIdentity, m_sessionId); }
            try
            {
                CheckSessionState(State.Connected);
                RequestHeader requestHeader = GetRequestHeader(settings);
                ChangeUserAsyncResult result = new ChangeUserAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    UserIdentity = userIdentity
                };

                SignatureData clientSignature = null;
                UserIdentityToken identityToken = null;
                SignatureData userTokenSignature = null;

                // A user name over a channel with security mode None would send the password
                // unprotected by the channel. The server certificate from the endpoint is
                // therefore checked here before the token is built.
                if (EndpointDescription.SecurityMode == MessageSecurityMode.None && userIdentity != null && userIdentity.IdentityType == UserIdentityType.UserName)
                {
                    ICertificate server = SecurityUtils.LoadCertificate(EndpointDescription.ServerCertificate, false);
                    ICertificate[] serverChain = SecurityUtils.LoadCertificateChain(EndpointDescription.ServerCertificate);
                    string serverUri = null;

                    if (EndpointDescription.Server != null)
                    {
                        serverUri = EndpointDescription.Server.ApplicationUri;
                        // A gateway server must also name its own ApplicationUri. When Server is
                        // null, serverUri stays null and the certificate is validated against a
                        // null URI.
                        if (string.IsNullOrEmpty(serverUri) && !String.IsNullOrEmpty(EndpointDescription.Server.GatewayServerUri))
                        {
                            throw new ArgumentException("The Server.ApplicationUri must not be null when Server.GatewayServerUri is specified.", "EndpointDescription");
                        }
                    }
    
                    if (server != null)
                    {
                        ValidateCertificate(server, serverChain, serverUri, EndpointDescription.EndpointUrl, false);
                    }
                    else if (!AllowInsecureCredentials && InsecureCredentials == null)
                    {
                         throw new StatusException(StatusCodes.BadSecurityModeInsufficient, "Server endpoint does not have a certificate assigned. Password would be insecure.");
                    }
                }

                // The client signature and the identity token are built from m_serverCertificate
                // and m_serverNonce under m_lock. OnCloseSessionComplete resets the same fields
                // under the same lock, so both values always come from one matching certificate
                // and nonce pair.
                lock (m_lock)
                {
                    clientSignature = GetClientSignature(EndpointDescription.SecurityPolicyUri, m_serverCertificate, m_serverNonce);
                    identityToken = GetUserIdentityToken(userIdentity, EndpointDescription, m_serverCertificate, m_serverNonce, out userTokenSignature);
                }

                // Changing the user sends ActivateSession again on the current session with the
                // new identity token. An empty software certificate list is sent, and a null
                // PreferredLocales becomes an empty list. OnChangeUserComplete finishes the
                // operation.
                result.Session.BeginActivateSession(
                   requestHeader,
                   clientSignature,
                   new SignedSoftwareCertificateCollection(),
                   (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                   new ExtensionObject(identityToken),
                   userTokenSignature,
                   OnChangeUserComplete,
                   result);
                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginChangeUser"); }
            }
        }

        /// <summary>
        /// Waits until the change user operation completes.
        /// </summary>
        /// <param name="result">The result of the async operation.</param>
        public void EndChangeUser(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndChangeUser(SessionId={0})", m_sessionId); }
            try
            {
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndChangeUser"); }
            }
        }

        #endregion Public Methods
    }

    #endregion Session Members
}
