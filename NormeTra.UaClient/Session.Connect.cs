/*
 * Connects a session to a server in stages. BeginConnect checks the endpoint, its URL, the client
 * certificate policy, the user identity and the session state, then moves the session to
 * Connecting and builds a ConnectAsyncResult. With reverse connect it queues that result on the
 * thread pool; otherwise it creates a SessionClient and begins CreateSession straight away.
 * OnGetEndpointsComplete handles a discovery result: it picks and checks an endpoint, lets the
 * UpdateEndpoint handler change it, and then begins CreateSession. OnCreateSessionComplete checks
 * the returned endpoints, certificate and signature before it begins ActivateSession. Each stage
 * compares the result's ConnectCounter with m_connectCounter to drop superseded attempts, and on
 * failure either faults the result or starts a reconnect cycle.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    public partial class Session : IServiceClient, IDisposable, IMapperContext
    {
        #region IServiceClient Members

        /// <summary>
        /// Begins an asynchronous operation to connect to a server.
        /// </summary>
        /// <param name="endpoint">Describes the endpoint to be used for the communication.</param>
        /// <param name="retryInitialConnect">Specifies if the session should be in Connecting state until it is initial connected.</param>
        /// <param name="validateEndpoints">Allows to pass a method to validate the endpoints.</param>
        /// <param name="receivedEndpoints">A list of received endpoints to validate.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The data for the callback.</param>
        /// <returns>An IAsyncResult.</returns>
        /// <exception cref="ArgumentException">EndpointUrl</exception>
        public IAsyncResult BeginConnect(
            EndpointDescription endpoint,
            RetryInitialConnect retryInitialConnect,
            ValidateEndpoints validateEndpoints,
            IList<EndpointDescription> receivedEndpoints,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // The trace guard means the message is only formatted when interface-call tracing is
            // on.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                // The null-conditional access is needed because the trace runs before the null
                // check on endpoint below.
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginConnect(EndpointUrl={0})", endpoint?.EndpointUrl);
            }

            // A null endpoint raises ArgumentException rather than ArgumentNullException, and this
            // happens before any session state is touched.
            if (endpoint == null)
            {
                throw new ArgumentException("The endpoint must not be null.", nameof(endpoint));
            }

            if (endpoint.EndpointUrl == null)
            {
                throw new ArgumentException("The EndpointUrl must not be null.", "endpointUrl");
            }

            // Only absolute URLs pass this check, so a relative value such as "/path" is rejected
            // before it is parsed.
            if (!Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
            {
                throw new ArgumentException("The endpoint url must be a syntactically valid URL.", "endpointUrl");
            }

            // The URL is parsed again here to read its host; the well-formed check above does not
            // expose one.
            var uri0 = new Uri(endpoint.EndpointUrl);

            // A URL can be well formed and absolute yet have no host part, and such a URL is
            // refused here.
            if (string.IsNullOrEmpty(uri0.DnsSafeHost))
            {
                throw new ArgumentException(
                    "The endpoint url does not have a valid domain (syntax problem?): " + endpoint.EndpointUrl,
                    "endpointUrl");
            }

            // The requested address is recorded before the remaining checks, so it is kept even if
            // one of them throws.
            m_requestedAddress = endpoint.EndpointUrl;

            // The security policy is only compared against the client certificate when the
            // application has one; without a certificate the endpoint's policy is not checked
            // here.
            if (Application.ApplicationCertificate != null)
            {
                if (!SecurityUtils.DoesCertificateSupportSecurityPolicy(Application.ApplicationCertificate, endpoint.SecurityPolicyUri))
                {
                    throw new ArgumentException(
                        "The client does not support the SecurityPolicy provided by the selected endpoint (" + endpoint.SecurityPolicyUri + ")");
                }
            }

            // serverUri stays null when the endpoint carries no Server description, and that null
            // is passed on to certificate validation and CreateSession.
            string serverUri = null;

            if (endpoint.Server != null)
            {
                serverUri = endpoint.Server.ApplicationUri;

                // An empty ApplicationUri is accepted unless a GatewayServerUri is also given;
                // that combination is the only one rejected here.
                if (string.IsNullOrEmpty(serverUri))
                {
                    if (!string.IsNullOrEmpty(endpoint.Server.GatewayServerUri))
                    {
                        throw new ArgumentException(
                            "The Server.ApplicationUri must not be null when Server.GatewayServerUri is specified.",
                            "endpointUrl");
                    }
                }
            }

            // Both checks run while the session is still in its prior state, before the move to
            // Connecting below.
            CheckUserIdentity();
            CheckSessionState(State.Disconnected);

            // check if the client should validate the certificate the server used to establish the secure channel.
            ICertificate certificate0 = SecurityUtils.LoadCertificate(endpoint.ServerCertificate, true);
            // The chain is read from the same ServerCertificate bytes as the leaf certificate, so
            // both describe one certificate blob.
            ICertificate[] chain0 = SecurityUtils.LoadCertificateChain(endpoint.ServerCertificate);

            // Server certificate checks apply when the channel is secured, and also for user-name
            // identities even on an unsecured channel. For example, with SecurityMode None, a
            // UserName identity, no certificate, AllowInsecureCredentials false and no
            // InsecureCredentials handler, ValidateCertificate is still called, with a null
            // certificate and the security flag false.
            if (endpoint.SecurityMode != MessageSecurityMode.None || UserIdentity?.IdentityType == UserIdentityType.UserName)
            {
                // A secured endpoint with no certificate is rejected outright; an unsecured one
                // without a certificate only reaches validation through the user-name case.
                if (certificate0 == null && endpoint.SecurityMode != MessageSecurityMode.None)
                {
                    throw new ArgumentException("The endpoint must have a certificate if using security.",
                        nameof(endpoint));
                }

                // With no certificate, validation is skipped when insecure credentials are
                // allowed, either by the property or by a subscribed InsecureCredentials handler.
                if (certificate0 != null || (!AllowInsecureCredentials && InsecureCredentials == null))
                {
                    ValidateCertificate(certificate0, chain0, serverUri, endpoint.EndpointUrl,
                        endpoint.SecurityMode != MessageSecurityMode.None);
                }
            }

            // The result is declared outside the try so the catch block can reach it.
            ConnectAsyncResult result0 = null;

            try
            {
                // The state and the Connecting event change before the async result exists, so
                // listeners see Connecting even if the rest of the setup throws.
                ChangeSessionState(State.Connecting);
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connecting);
                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Connecting {0}", endpoint.EndpointUrl);
                // EndpointDescription is set to the requested endpoint up front; the discovery
                // path later replaces it with the endpoint it selects.
                EndpointDescription = endpoint;

                // The header's TimeoutHint sets the async result's timeout and the SessionClient
                // timeout. The result stores a fresh ConnectCounter taken by atomic increment, so
                // any later connect raises m_connectCounter and makes this result count as
                // superseded. When no validator is passed but received endpoints are,
                // ValidateEndpointsAfterCreateSession is used as the default validator. Discovery
                // is left null because this path does not call GetEndpoints.
                var requestHeader = GetRequestHeader(settings);

                // initialize the async result.
                result0 = new ConnectAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Discovery = null,
                    EndpointUrl = new Uri(endpoint.EndpointUrl),
                    Endpoint = endpoint,
                    ServerUri = serverUri,
                    UseSecurity = endpoint.SecurityMode != MessageSecurityMode.None,
                    RetryInitialConnect = (retryInitialConnect == RetryInitialConnect.Yes),
                    TransportProfileUri = null,
                    RequestSettings = settings ?? DefaultRequestSettings,
                    ServerCertificate = certificate0,
                    ConnectCounter = Interlocked.Increment(ref m_connectCounter),
                    Subscriptions = null,
                    ValidateEndpoints =
                        (validateEndpoints == null && receivedEndpoints != null)
                            ? ValidateEndpointsAfterCreateSession
                            : validateEndpoints,
                    ReceivedEndpointsForValidation = receivedEndpoints
                };

                // enter the event queue to call the server.
                if (IsReverseConnectEnabled)
                {
                    // With reverse connect, no SessionClient is created here;
                    // OnCreateSessionClient runs later on the thread pool with this result, and
                    // the caller gets the pending result at once.
                    m_threadPool.Queue(result0, OnCreateSessionClient);
                    return result0;
                }

                // The direct path skips GetEndpoints and creates the session channel from the
                // caller's endpoint as given.
                var session1 = result0.Session = SessionClient.Create(
                    Application,
                    endpoint,
                    GetEndpointConfiguration(settings),
                    m_threadPool,
                    m_connectionGroup,
                    (int)requestHeader.TimeoutHint);

                // The 32-byte client nonce is kept on the result because OnCreateSessionComplete
                // verifies the server's signature over the client certificate plus this nonce.
                result0.ClientNonce = SecurityUtils.GetNonce(32);

                ApplicationDescription ad = GetApplicationDescription();
                // The product URI check runs before any request goes to the server.
                ApplicationLicenseManager.CheckProductUri(ad);

                // A SessionTimeout of 0 is replaced by 300000, and the maximum message size comes
                // from the endpoint configuration just created. The result is passed as state so
                // OnCreateSessionComplete can recover it.
                session1.BeginCreateSession(
                    requestHeader,
                    ad,
                    serverUri,
                    endpoint.EndpointUrl,
                    SessionName,
                    result0.ClientNonce,
                    Application.ApplicationCertificate?.GetRawData(false),
                    (SessionTimeout != 0) ? SessionTimeout : 300000,
                    (uint)session1.EndpointConfiguration.MaxMessageSize,
                    OnCreateSessionComplete,
                    result0);

                // The result is returned while CreateSession is still pending; the caller passes
                // it to EndConnect to wait.
                return result0;
            }
            catch (Exception e)
            {
                // check if the reconnect was suspended.
                if (result0.ConnectCounter < m_connectCounter)
                {
                    // A newer connect has already started, so this one returns quietly without
                    // changing state or throwing.
                    return result0;
                }

                // update state.
                TraceBase<TraceClientModuleInfo>.Error(e, "Error during BeginConnect.");

                // reconnect unless canceled by the user or the args were invalid.
                if (!ReconnectRequired(e, result0) || result0 == null)
                {
                    // When no reconnect is wanted, the session goes back to Disconnected, the
                    // event is raised and the original exception is rethrown.
                    ChangeSessionState(State.Disconnected);

                    // raise event.
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected);
                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected {0}", endpoint.EndpointUrl);

                    // A bare throw rethrows the caught exception with its stack trace intact.
                    throw;
                }

                // The result is marked completed before the reconnect cycle starts, and the caller
                // still receives this result rather than an exception.
                result0.OperationCompleted();

                // begin reconnect.
                BeginReconnectCycle(result0, false, false);

                return result0;
            }
            finally
            {
                // The exit trace sits in finally so it is written on every path out, including
                // rethrows.
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall(
                        "<= Session.BeginConnect");
                }
            }
        }

        /// <summary>
        /// The default endpoint validator is static and uses no session state. It returns whether
        /// the endpoints from the CreateSession response (ep1) are equivalent to the list the
        /// caller supplied (ep2). OnCreateSessionComplete throws BadSecurityChecksFailed when this
        /// returns false, and treats an exception from it the same way.
        /// </summary>
        private static bool ValidateEndpointsAfterCreateSession(
            EndpointDescriptionCollection ep1,
            IList<EndpointDescription> ep2)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.ValidateEndpointsAfterCreateSession");
            }

            try
            {
                // Any exception from the comparison propagates, and the caller in
                // OnCreateSessionComplete counts it as a failed validation.
                return ep1.IsEquivalentTo(ep2);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.ValidateEndpointsAfterCreateSession");
                }
            }
        }

        /// <summary cref="IServiceClient.EndConnect" />
        /// <exception cref="TimeoutException"></exception>
        /// <exception cref="Exception"></exception>
        public void EndConnect(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndConnect(SessionId={0})", m_sessionId);
            }

            // The cast sits outside the try, so a result of another type throws
            // InvalidCastException with no state change or event.
            var asyncResult = (ConnectAsyncResult)result;

            try
            {
                // WaitForComplete blocks until the connect finishes and surfaces its failure as an
                // exception, which the handlers below sort by type.
                AsyncResultBase.WaitForComplete(result);
            }
            // check for initial timeout for connect where calling code does not want to retry connect.
            catch (TimeoutException)
            {
                // If no connect has succeeded yet on this session and the caller asked for initial
                // retries, a timeout is swallowed; the state is left as it is so the connect can
                // continue in the background.
                if (!m_connectedOnce && asyncResult.RetryInitialConnect)
                {
                    // session will retry connect in the background.
                    return;
                }

                // update state.
                ChangeSessionState(State.Disconnected);

                // raise event.
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected);
                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (Timeout) {0}", asyncResult.EndpointUrl);

                // Any other timeout returns the session to Disconnected and rethrows the
                // TimeoutException.
                throw;
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Error during EndConnect.");

                // update state.
                ChangeSessionState(State.Disconnected);

                // get the inner status code.
                StatusException se0 = e as StatusException;

                // A StatusException that wraps an AggregateException whose inner exception is a
                // StatusException is unwrapped one level. For example, StatusException →
                // AggregateException → StatusException(BadTimeout) reports and throws the inner
                // BadTimeout exception.
                if (se0?.InnerException != null)
                {
                    if (se0.InnerException is AggregateException && se0.InnerException.InnerException is StatusException)
                    {
                        se0 = se0.InnerException.InnerException as StatusException;
                    }
                }

                // raise event.
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, se0?.StatusCode ?? StatusCodes.BadCommunicationError);
                // The event carries the unwrapped status code, so listeners see the most specific
                // code found.
                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected {0}", asyncResult?.EndpointUrl);

                // propogate error.
                throw se0 ?? e;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndConnect");
                }
            }
        }

        /// <summary>
        /// Completes the get endpoints async operation.
        /// </summary>
        private void OnGetEndpointsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnGetEndpointsComplete");
            }

            // AsyncState carries the ConnectAsyncResult that started the discovery request.
            var asyncResult = (ConnectAsyncResult)result.AsyncState;

            try
            {
                // complete request to get endpoints.
                EndpointDescriptionCollection endpoints = null;

                // A result whose Discovery is null makes this callback return without ending the
                // request or faulting the result; BeginConnect builds its results that way.
                if (asyncResult.Discovery == null)
                {
                    return;
                }

                // complete request to get endpoints.
                asyncResult.Discovery.EndGetEndpoints(result, out endpoints);

                // check if the connect was canceled.
                if (m_state != State.Connecting && m_state != State.Reconnecting)
                {
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }

                // check if the async result has been completed or reconnect has started.
                if (asyncResult.IsCompleted || asyncResult.ConnectCounter < m_connectCounter)
                {
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }

                // close the discovery client.
                asyncResult.Discovery.Close();
                asyncResult.Discovery.Dispose();
                asyncResult.Discovery = null;

                // select the matching endpoint.
                EndpointDescription selectedEndpoint = null;

                // Without an explicit endpoint, the choice is made from the URL, the security flag
                // and the transport profile. With one, the server's list must contain a match for
                // it.
                if (asyncResult.Endpoint == null)
                {
                    selectedEndpoint = Discovery.SelectEndpoint(
                        Application,
                        asyncResult.EndpointUrl,
                        asyncResult.UseSecurity,
                        asyncResult.TransportProfileUri,
                        endpoints);

                    // if security was requested, ensure the server supports secure communication.
                    if (asyncResult.UseSecurity && selectedEndpoint.SecurityMode == MessageSecurityMode.None)
                    {
                        throw new StatusException(
                            StatusCodes.BadSecurityChecksFailed,
                            "Security was requested but the server does not have any secure endpoints.");
                    }

                    if (!asyncResult.UseSecurity && selectedEndpoint.SecurityMode != MessageSecurityMode.None)
                    {
                        throw new StatusException(
                            StatusCodes.BadSecurityChecksFailed,
                            "Security was NOT requested but the server does not have any endpoints without security.");
                    }
                }
                else
                {
                    selectedEndpoint = Discovery.SelectEndpoint(Application, asyncResult.Endpoint, endpoints);

                    // did not find a match;
                    if (selectedEndpoint == null)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "Endpoint could not be found");
                    }
                }

                // check if the client should validate the certificate the server used to establish the secure channel.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    var block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceEndpoint(block, selectedEndpoint, "Endpoint");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // The certificate, chain and a new client nonce are taken from the selected
                // endpoint, replacing whatever the result held before discovery.
                asyncResult.ServerCertificate = SecurityUtils.LoadCertificate(selectedEndpoint.ServerCertificate, true);
                asyncResult.ServerCertificateChain = asyncResult.ServerCertificate?.Issuers.ToArray();
                asyncResult.ClientNonce = SecurityUtils.GetNonce(32);
                asyncResult.Endpoint = selectedEndpoint;
                // The clone keeps the endpoint as selected, taken before the UpdateEndpoint
                // handler and the host rewrite below; OnCreateSessionComplete compares the
                // server's CreateSession endpoints against this copy.
                asyncResult.SelectedEndpoint = selectedEndpoint.Clone() as EndpointDescription;
                asyncResult.Endpoints = endpoints;

                // Unlike BeginConnect, which still validates with a null certificate, this path
                // rejects a missing certificate with BadSecurityModeInsufficient unless insecure
                // credentials are allowed.
                if (selectedEndpoint.SecurityMode != MessageSecurityMode.None || UserIdentity?.IdentityType == UserIdentityType.UserName)
                {
                    if (asyncResult.ServerCertificate == null && !AllowInsecureCredentials && InsecureCredentials == null)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                        {
                            TraceBase<TraceClientModuleInfo>.Warning("Server endpoint does not have a certificate assigned. Password would be insecure. If the risk of sending a password insecurely is acceptable, the consider setting the property AllowInsecureCredentials or implementing the EventHandler InsecureCredentials.");
                        }

                        throw new StatusException(StatusCodes.BadSecurityModeInsufficient, "Server endpoint does not have a certificate assigned. Password would be insecure.");
                    }

                    if (asyncResult.ServerCertificate != null)
                    {
                        // This dereferences selectedEndpoint.Server, so the selected endpoint must
                        // carry a Server description here.
                        ValidateCertificate(asyncResult.ServerCertificate, asyncResult.ServerCertificateChain,
                            selectedEndpoint.Server.ApplicationUri ?? "", selectedEndpoint.EndpointUrl,
                            selectedEndpoint.SecurityMode != MessageSecurityMode.None);
                    }
                }

                // update endpoint.
                EndpointDescription = selectedEndpoint;

                // get the client application certificate.
                byte[] serverCertificate = null;

                // Raw client application certificate bytes sent with CreateSession; null when the
                // application has none.
                if (Application.ApplicationCertificate != null)
                {
                    serverCertificate = Application.ApplicationCertificate.GetRawData(false);
                }

                // check for endpoint updated event.
                var handler = UpdateEndpoint;
                // The property supplies the default, and a handler can override it through its
                // event args.
                bool useDns = UseDnsNameAndPortFromDiscoveryUrl;

                if (handler != null)
                {
                    var args = new UpdateEndpointEventArgs(
                        asyncResult.EndpointUrl,
                        selectedEndpoint,
                        endpoints);

                    try
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("UpdateEndpoint EventHandler");
                        // Exceptions from the handler are logged and ignored; the connect
                        // continues with whatever the args hold afterwards.
                        handler(this, args);
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising UpdateEndpoint event.");
                    }
                    finally
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Done UpdateEndpoint EventHandler");
                    }

                    // A handler that clears SelectedEndpoint cancels the connect; the result
                    // faults with BadOperationAbandoned and no reconnect is attempted.
                    if (args.SelectedEndpoint == null)
                    {
                        asyncResult.Fault(new StatusCode(StatusCodes.BadOperationAbandoned, "Connect canceled by application."));
                        return;
                    }

                    // DNS Name could have changed.
                    useDns = args.UseDnsNameAndPortFromDiscoveryUrl;

                    // update endpoint.
                    EndpointDescription = selectedEndpoint = args.SelectedEndpoint;

                    // trace changes.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        var block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(block, "UpdateEndpoint result {");
                        TraceEndpoint(block, args.SelectedEndpoint, "SelectedEndpoint");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   UseDnsNameAndPortFromDiscoveryUrl = {0}",
                            args.UseDnsNameAndPortFromDiscoveryUrl);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                if (useDns)
                {
                    var uri = new UriBuilder(selectedEndpoint.EndpointUrl);

                    if (string.Compare(asyncResult.EndpointUrl.DnsSafeHost, uri.Host,
                            StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        TraceBase<TraceStackModuleInfo>.Warning(
                            "Server returned URLs with the Domain='{0}'. Replacing with Domain={1}",
                            uri.Host, asyncResult.EndpointUrl.DnsSafeHost);
                    }

                    uri.Host = asyncResult.EndpointUrl.DnsSafeHost;
                    uri.Port = asyncResult.EndpointUrl.Port;
                    selectedEndpoint.EndpointUrl = uri.ToString();
                }

                // initialize the session object.
                var requestHeader = GetRequestHeader(asyncResult.RequestSettings);

                // The session channel uses the selected and possibly rewritten endpoint, not the
                // one first passed to BeginConnect.
                var session = asyncResult.Session = SessionClient.Create(
                    Application,
                    selectedEndpoint,
                    GetEndpointConfiguration(asyncResult.RequestSettings),
                    m_threadPool,
                    m_connectionGroup,
                    (int)requestHeader.TimeoutHint);

                ApplicationDescription ad = GetApplicationDescription();
                ApplicationLicenseManager.CheckProductUri(ad);

                // begin request to create the session.
                session.BeginCreateSession(
                    requestHeader,
                    ad,
                    selectedEndpoint.Server.ApplicationUri,
                    selectedEndpoint.EndpointUrl,
                    SessionName,
                    asyncResult.ClientNonce,
                    serverCertificate,
                    (SessionTimeout != 0) ? SessionTimeout : 300000,
                    (uint)session.EndpointConfiguration.MaxMessageSize,
                    OnCreateSessionComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                // check if the connect was suspended.
                if (asyncResult.ConnectCounter < m_connectCounter)
                {
                    // A superseded attempt only faults its own result, with no trace, no state
                    // change and no reconnect.
                    asyncResult.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnGetEndpointsComplete.");

                // The pending reconnect reference is cleared only when it still points at this
                // result, so a newer request is left in place.
                lock (m_lock)
                {
                    if (ReferenceEquals(m_currentReconnectRequest, asyncResult))
                    {
                        m_currentReconnectRequest = null;
                    }
                }

                // Errors that need no reconnect fault the result; the others start a reconnect
                // cycle and then mark this result completed.
                if (!ReconnectRequired(e, asyncResult))
                {
                    asyncResult.Fault(e);
                    return;
                }

                BeginReconnectCycle(asyncResult, false, false);
                asyncResult.OperationCompleted();
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow(
                        "<= Session.OnGetEndpointsComplete");
                }
            }
        }

        /// <summary>
        /// Completes the create session async operation.
        /// </summary>
        private void OnCreateSessionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnCreateSessionComplete");
            }

            var asyncResult = (ConnectAsyncResult)result.AsyncState;

            // The token is declared outside the try so the catch can tell whether the server
            // already created a session that must be closed.
            NodeId authenticationToken = null;

            try
            {
                // complete request to create the session.
                NodeId sessionId;
                double revisedSessionTimeout;
                byte[] serverNonce;
                byte[] serverCertificate;
                EndpointDescriptionCollection serverEndpoints;
                SignedSoftwareCertificateCollection serverSoftwareCertificates;
                SignatureData serverSignature;
                uint maxRequestMessageSize;

                // EndCreateSession fills in every value of the server's response; each is checked
                // below before any is stored on the result.
                asyncResult.Session.EndCreateSession(
                    result,
                    out sessionId,
                    out authenticationToken,
                    out revisedSessionTimeout,
                    out serverNonce,
                    out serverCertificate,
                    out serverEndpoints,
                    out serverSoftwareCertificates,
                    out serverSignature,
                    out maxRequestMessageSize);

                // check if the connect was canceled.
                if (m_state != State.Connecting && m_state != State.Reconnecting)
                {
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }

                // check if the async result has been completed or reconnect has started.
                if (asyncResult.IsCompleted || asyncResult.ConnectCounter < m_connectCounter)
                {
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceClientModuleInfo>.Info(
                        $"New Session created (SessionId={sessionId})");
                }

                // check that the server returned the same set of endpoints.
                if (!DisableEndpointValidation && ConnectionStatus != ServerConnectionStatus.ConnectionErrorClientReconnect)
                {
                    // The discovery path with no validator runs the same selection again over the
                    // CreateSession endpoints and requires an exact match with the cloned
                    // selection. BeginConnect does not set SelectedEndpoint, so without a
                    // validator its direct path skips this check.
                    if (asyncResult.ValidateEndpoints == null && asyncResult.SelectedEndpoint != null)
                    {
                        EndpointDescription ep = Discovery.SelectEndpoint(Application, asyncResult.EndpointUrl, asyncResult.UseSecurity, asyncResult.TransportProfileUri, serverEndpoints);

                        if (ep == null || !new EndpointDescriptionComparer().Equals(ep, asyncResult.SelectedEndpoint))
                        {
                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Mismatch of Endpoints returned by GetEndpoints and CreateSession");
                        }
                    }
                    else if (asyncResult.ValidateEndpoints != null)
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling ValidateEndpoints " + asyncResult.ValidateEndpoints.Method.Name);
                        }

                        bool valid = true;

                        try
                        {
                            // An exception from the validator counts as a mismatch, so a faulty
                            // validator never lets the session through.
                            valid = asyncResult.ValidateEndpoints(serverEndpoints, asyncResult.ReceivedEndpointsForValidation);
                        }
                        catch (Exception e)
                        {
                            if (TraceBase<TraceClientModuleInfo>.IncludeError)
                            {
                                TraceBase<TraceClientModuleInfo>.Error(e, "Exception on ValidateEndpoints");
                            }

                            valid = false;
                        }
                        finally
                        {
                            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                            {
                                TraceBase<TraceClientModuleInfo>.InterfaceCall("Done ValidateEndpoints " + asyncResult.ValidateEndpoints.Method.Name);
                            }
                        }

                        if (!valid)
                        {
                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Mismatch of Endpoints returned by GetEndpoints and CreateSession");
                        }
                    }
                }

                // save results.
                asyncResult.SessionId = sessionId;
                asyncResult.AuthenticationToken = authenticationToken;
                asyncResult.RevisedSessionTimeout = revisedSessionTimeout;
                asyncResult.ServerNonce = serverNonce;
                asyncResult.ServerEndpoints = serverEndpoints;
                asyncResult.ServerSoftwareCertificates = serverSoftwareCertificates;
                asyncResult.MaxRequestMessageSize = maxRequestMessageSize;

                // verify that the nonce was signed with the server certificate.
                string securityPolicy = asyncResult.Session.EndpointDescription.SecurityPolicyUri;

                // When security is on and both certificates are present, the certificate in the
                // CreateSession response must have the same thumbprint as the one used for the
                // secure channel.
                if (securityPolicy != SecurityPolicies.None &&
                    !ByteString.IsNull(asyncResult.Session.EndpointDescription.ServerCertificate) &&
                    !ByteString.IsNull(serverCertificate))
                {
                    var certificate = SecurityUtils.LoadCertificate(serverCertificate, false);
                    var certificate2 = SecurityUtils.LoadCertificate(asyncResult.Session.EndpointDescription.ServerCertificate, false);

                    if (certificate.Thumbprint != certificate2.Thumbprint)
                    {
                        throw new StatusException(StatusCodes.BadCertificateInvalid, "The certificate returned in the CreateSession response does not match the certificate used to create the secure channel.");
                    }
                }

                // verify that the nonces were signed correctly.
                if (Application.ApplicationCertificate != null && asyncResult.ServerCertificate != null)
                {
                    if (securityPolicy != SecurityPolicies.None)
                    {
                        // The server must sign the client certificate followed by the client nonce
                        // from this attempt.
                        byte[] dataToSign = SecurityUtils.Concat(Application.ApplicationCertificate.GetRawData(false), asyncResult.ClientNonce);

                        if (!SecurityUtils.Verify(Application.SecurityProvider, securityPolicy, asyncResult.ServerCertificate, dataToSign, serverSignature))
                        {
                            bool failed = true;

                            // If that fails, the signature is retried over the client certificate,
                            // its issuers and the nonce, in that order. For example, certificate C
                            // with issuers I1 and I2 gives C|I1|I2|nonce. The attempt fails only
                            // if both checks fail or no issuers are found.
                            IList<ICertificate> issuers = Application.CertificateValidator.GetIssuers(Application.ApplicationCertificate);

                            if (issuers != null && issuers.Count > 0)
                            {
                                var data2 = new List<byte[]>();

                                data2.Add(Application.ApplicationCertificate.GetRawData(false));

                                foreach (ICertificate issuer in issuers)
                                {
                                    data2.Add(issuer.GetRawData(false));
                                }

                                data2.Add(asyncResult.ClientNonce);

                                dataToSign = SecurityUtils.Concat(data2.ToArray());

                                if (SecurityUtils.Verify(Application.SecurityProvider, securityPolicy, asyncResult.ServerCertificate, dataToSign, serverSignature))
                                {
                                    failed = false;
                                }
                            }

                            if (failed)
                            {
                                throw new StatusException(StatusCodes.BadApplicationSignatureInvalid, "Server did not provide a correct signature for the nonce data provided by the client.");
                            }
                        }
                    }
                }

                // sign the server nonce and identity token supplied by server.
                // this proves that the client is the owner of the certificates used to establish the channel and to create the session.
                SignatureData clientSignature = null;
                UserIdentityToken userIdentityToken = null;
                SignatureData userTokenSignature = null;

                // The client signature and the identity token are built under m_lock, so the
                // identity used cannot change between the two.
                lock (m_lock)
                {
                    // The client signature is built from the security policy, the server
                    // certificate and the server nonce from this response.
                    clientSignature = GetClientSignature(securityPolicy, asyncResult.ServerCertificate, serverNonce);

                    userIdentityToken = GetUserIdentityToken(
                        UserIdentity,
                        asyncResult.Endpoint,
                        asyncResult.ServerCertificate,
                        serverNonce,
                        out userTokenSignature);
                }

                // ask the client to send the activate session request.
                var requestHeader = GetRequestHeader(asyncResult.RequestSettings);
                // The new authentication token goes on the header so ActivateSession targets the
                // session just created.
                requestHeader.AuthenticationToken = authenticationToken;

                // ActivateSession sends an empty software certificate list and a copy of the
                // preferred locales, or an empty list when none are set; OnActivateSessionComplete
                // continues with the same result.
                asyncResult.Session.BeginActivateSession(
                    requestHeader,
                    clientSignature,
                    new SignedSoftwareCertificateCollection(),
                    (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                    new ExtensionObject(userIdentityToken),
                    userTokenSignature,
                    OnActivateSessionComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                // check if the connect was suspended.
                if (asyncResult.ConnectCounter < m_connectCounter)
                {
                    // A superseded attempt faults its own result and leaves the session and
                    // reconnect state as they are.
                    asyncResult.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnCreateSessionComplete.");

                // A non-null token means the server created a session, so it is closed and the
                // stored token and server nonce are cleared on both the session and the result.
                if (authenticationToken != null)
                {
                    CloseSessionOnFailedActivate(asyncResult.Session, authenticationToken);
                    m_authenticationToken = asyncResult.AuthenticationToken = null;
                    m_serverNonce = asyncResult.ServerNonce = null;
                }

                lock (m_lock)
                {
                    if (ReferenceEquals(m_currentReconnectRequest, asyncResult))
                    {
                        m_currentReconnectRequest = null;
                    }
                }

                if (!ReconnectRequired(e, asyncResult))
                {
                    asyncResult.Fault(e);
                    return;
                }

                // Here the result is marked completed before the reconnect cycle starts, while
                // OnGetEndpointsComplete does these two steps in the other order.
                asyncResult.OperationCompleted();
                BeginReconnectCycle(asyncResult, false, false);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow(
                        "<= Session.OnCreateSessionComplete");
                }
            }
        }
        #endregion
    }
}
