/*
 * Runs the core of a UA server: Start checks the configuration, builds the message context and
 * request thread pool, checks the SDK license, and opens one transport listener per distinct
 * endpoint URL. Each message a listener receives is checked for an allowed unsecured endpoint and
 * for the license grace period. It is then wrapped in an IncomingRequest and queued on the thread
 * pool, where OnProcessRequest has the shared SessionEndpoint process it and sends the response or
 * fault back through the transport message. Start must run before requests arrive, because
 * dispatching, Stop and several properties use the application and thread pool that Start stores.
 * Stop and Dispose take the listeners down, and Dispose also releases the thread pool when the
 * server created it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Security;
using System.Net;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Implements the base set of functionality for a UA server.
    /// </summary>
    public class ServerBase : IServerBase, IDisposable
    {
        #region Construction
        /// <summary>
        /// Create the server instance.
        /// </summary>
        public ServerBase()
        {
            // The server reports BadServerHalted until Start finishes every step; only the last
            // step of Start sets Good.
            m_serverError = StatusCodes.BadServerHalted;
            m_listeners = new List<ITransportListener>();

            // Runs before any application is attached, so FindSdkLicense skips its product URI
            // check here. It can still throw when the license is not enabled for the server SDK.
            FindSdkLicense();

            // The single SessionEndpoint is handed to every IncomingRequest, so all requests from
            // all listeners go through this one object.
            m_endpoint = new SessionEndpoint(this);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        public void Dispose()
        {
            // Disposes managed resources and then suppresses finalization, which the class does
            // not otherwise need.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Everything is released only on the managed path; the finalizer path (disposing
            // false) does nothing.
            if (disposing)
            {
                #region Stop Listeners
                // Listeners are disposed without Close here, unlike Stop, and the list is cleared
                // so later calls find it empty.
                if (m_listeners != null)
                {
                    for (int ii = 0; ii < m_listeners.Count; ii++)
                    {
                        m_listeners[ii].Dispose();
                    }

                    m_listeners.Clear();
                }
                #endregion

                #region Dispose Thread Pool
                // The field is cleared before disposal so ThreadPool and RunInThreadPool no longer
                // see a pool that is being torn down.
                ApplicationThreadPool threadPool;

                threadPool = m_threadPool;
                m_threadPool = null;

                if (threadPool != null)
                {
                    // the thread pool of the running application is not disposed here.
                    if (Application == null ||
                        !Object.ReferenceEquals(threadPool, Application.ThreadPool))
                    {
                        // Reached only when the pool was built by InitializeRequestQueue; a pool
                        // supplied by the application stays owned by the application.
                        threadPool.Dispose();
                    }
                }
                #endregion
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The application instance that owns the server.
        /// </summary>
        public ApplicationInstanceBase Application => m_application;

        /// <summary>
        /// The message context to use for the service.
        /// </summary>
        public MessageContext MessageContext => m_messageContext;

        /// <summary>
        /// The thread pool used by the server.
        /// </summary>
        public ApplicationThreadPool ThreadPool => m_threadPool;

        /// <summary>
        /// The error during server startup.
        /// Is BadServerHalted until the server was started.
        /// </summary>
        public StatusCode ServerError => m_serverError;

        /// <summary>
        /// The security provider of the application.
        /// </summary>
        public ISecurityProvider SecurityProvider => m_application.SecurityProvider;

        #endregion

        #region Public Methods
        /// <summary>
        /// Adds an incoming request to the request queue.
        /// </summary>
        public void ScheduleIncomingRequest(IEndpointIncomingRequest request)
        {
            // A CreateSessionRequest forces a fresh license lookup, so a license installed while
            // the server runs takes effect at the next session. Other requests reuse the cached
            // m_license.
            if (request.Request is CreateSessionRequest) FindSdkLicense();
            // Trial, missing or expired licenses are still served during a grace period. An
            // ExpiryDate of DateTime.MinValue counts as no expiry.
            if (m_license == null ||
                m_license.IsTrial ||
                (m_license.ExpiryDate != DateTime.MinValue && m_license.ExpiryDate < DateTime.UtcNow))
            {
                using (var process = Process.GetCurrentProcess())
                {
                    // The grace period runs from process start, not from server start. For a
                    // process started at 10:00 UTC, requests pass until 11:00 and throw after
                    // that.
                    var startTime = process.StartTime;
                    startTime = startTime.ToUniversalTime();
                    if (startTime.AddMinutes(60) < DateTime.UtcNow)
                    {
                        var message = "Time trial has ended ";
                        if (m_license == null)
                        {
                            message += "(No license found).";
                        }
                        else if (m_license.IsTrial)
                        {
                            message += "(Trial license added).";
                        }
                        else
                        {
                            message += " (License expired).";
                        }

                        // The exception reaches the caller; nothing here turns it into a fault
                        // response.
                        throw new ApplicationLicenseException(message);
                    }
                }


            }

            // Only reached when the license is valid or the grace period has not passed.
            DispatchRequest(request);
        }
        /// <summary>
        /// Get license that controls the UA SDK product.
        /// </summary>
        /// <returns>
        /// The <see cref="ApplicationLicense"/> which contains information about the UA SDK product license. 
        /// </returns>
        public ApplicationLicense GetProductLicense()
        {
            // Looks up the license by the same fixed key that FindSdkLicense uses, but applies
            // none of its server SDK or product URI checks.
            return ApplicationLicenseManager.FindLicense("LICENSE_CERTIFICATE_PLACEHOLDER");
        }

        /// <summary>
        /// Queues a callback in the thread pool of the server.
        /// </summary>
        public void RunInThreadPool(ThreadPoolEventHandler callback, object request)
        {
            // Requires the thread pool that Start creates; before Start, or after Dispose,
            // m_threadPool is null.
            m_threadPool.Queue(request, callback);
        }

        /// <summary>
        /// Starts the server instance.
        /// </summary>
        public virtual void Start(ApplicationInstanceBase application)
        {
            // Tracing of entry and exit is gated by the same flag, so both lines appear or neither
            // does.
            if (TraceBase.IncludeInterfaceCall)
            {
                TraceBase.InterfaceCall("=> ServerBase.Start");
            }

            // The order matters: the pool must exist before listeners can dispatch, the license
            // check needs m_application for its product URI test, and listeners are created in
            // InitializeServices after OnServerStarting. If any step throws, the exception
            // propagates and ServerError keeps its earlier value.
            try
            {
                // check for missing configuration.
                if (application == null)
                {
                    throw new ArgumentNullException(nameof(application));
                }

                // A server with no endpoints would open no listeners, so this case is rejected
                // before any state is changed.
                if (application.Endpoints == null || application.Endpoints.Count == 0)
                {
                    throw new ArgumentException(
                        "Server configuration does not have any endpoints defined.",
                        nameof(application));
                }

                // save application reference.
                m_application = application;

                // Listeners copy NamespaceUris from this context in CreateListener, so it must be
                // set before InitializeServices runs.
                m_messageContext = application.GetServerMessageContext();

                // create request queue.
                InitializeRequestQueue(application);

                // lookup the applicable license
                FindSdkLicense();

                // notify the platform that the service is now up and running.
                OnServerStarting(application);

                // initialize service.
                InitializeServices(application);

                // create listeners.
                StartApplication(application);

                // all done.
                m_serverError = StatusCodes.Good;
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall)
                {
                    TraceBase.InterfaceCall("<= ServerBase.Start");
                }
            }
        }

        /// <summary>
        /// Stops the server instance.
        /// </summary>
        public virtual void Stop()
        {
            // Stop uses m_application without a null check, so it expects a prior call to Start.
            if (TraceBase.IncludeInterfaceCall)
            {
                TraceBase.InterfaceCall("=> ServerBase.Stop");
            }

            try
            {
                // notify the server that it is stopping.
                try
                {
                    // A failure in the subclass hook is recorded in ServerError rather than
                    // thrown, so listener shutdown still goes ahead.
                    OnServerStopping();
                }
                catch (Exception e)
                {
                    // Builds a status code from the exception; a later Start overwrites it with
                    // Good on success.
                    m_serverError = new StatusCode(e);
                }

                // Each listener is closed and disposed on its own, and a failure is traced and
                // skipped, so one bad listener does not leave the others open.
                var listeners = m_listeners;
                if (listeners != null)
                {
                    // stop and dispose all transport listeners.
                    for (int ii = 0; ii < listeners.Count; ii++)
                    {
                        try
                        {
                            listeners[ii].Close();
                            listeners[ii].Dispose();
                        }
                        catch (Exception e)
                        {
                            TraceBase.Error(e, "Unexpected error closing a listener. {0}", listeners[ii].GetType().FullName);
                        }
                    }

                    if (TraceBase.IncludeInfo)
                    {
                        TraceBase.Info("TransportListeners closed.");
                    }

                    // The list object is kept and only emptied, so TransportListeners and a later
                    // CreateListener still have a list to use.
                    listeners.Clear();
                }

                // Marks every configured endpoint as BadShutdown, including endpoints whose
                // listener failed to open during Start.
                if (m_application.Endpoints != null)
                {
                    foreach (var endpoint in m_application.Endpoints)
                    {
                        m_application.SetEndpointStatus(endpoint, StatusCodes.BadShutdown);
                    }
                }
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall)
                {
                    TraceBase.InterfaceCall("<= ServerBase.Stop");
                }
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The transport listeners of the server.
        /// </summary>
        protected IEnumerable<ITransportListener> TransportListeners => m_listeners;

        /// <summary>
        /// Creates the thread pool that processes the incoming requests.
        /// </summary>
        protected void InitializeRequestQueue(ApplicationInstanceBase configuration)
        {
            // A pool supplied by the application is used as is. Dispose recognises it by reference
            // and leaves it alive.
            if (configuration.ThreadPool != null)
            {
                m_threadPool = configuration.ThreadPool;
                return;
            }

            // Defaults apply when no settings exist or when a setting is 0.
            uint minThreadCount = 10;
            uint maxRequestCount = 65536;

            var threadPoolSettings = configuration.ApplicationSettings?.ThreadPoolSettings;

            if (threadPoolSettings != null)
            {
                // Nonzero values are raised to a floor. MinThreadCount 4 becomes 10 and
                // MaxRequestCount 50 becomes 128, while MaxRequestCount 1000 stays 1000.
                minThreadCount = threadPoolSettings.MinThreadCount != 0 ? Math.Max(threadPoolSettings.MinThreadCount, 10u) : minThreadCount;
                maxRequestCount = threadPoolSettings.MaxRequestCount != 0 ? Math.Max(threadPoolSettings.MaxRequestCount, 128u) : maxRequestCount;
            }

            // A pool built by an earlier call is disposed before it is replaced, so repeated calls
            // do not keep old pools alive.
            if (m_threadPool != null)
            {
                m_threadPool.Dispose();
            }

            // The uint settings are cast to int for the pool constructor.
            m_threadPool = new ApplicationThreadPool((int)minThreadCount, (int)maxRequestCount);
            m_threadPool.PoolName = configuration.ApplicationName;
        }

        /// <summary>
        /// A request received from a client.
        /// </summary>
        protected class IncomingRequest : IEndpointIncomingRequest
        {
            /// <summary>
            /// Initializes the object with the context.
            /// </summary>
            /// <param name="endpoint">The endpoint.</param>
            /// <param name="context">The security context.</param>
            /// <param name="message">The message received from the client.</param>
            public IncomingRequest(SessionEndpoint endpoint, SecureChannelContext context, ITransportListenerMessage message)
            {
                // Keeps the channel context, the shared endpoint and the transport message; the
                // message is needed later to send the response.
                SecureChannelContext = context;
                m_endpoint = endpoint;
                m_message = message;
            }

            /// <inheritdoc/>
            public SecureChannelContext SecureChannelContext { get; private set; }

            /// <inheritdoc/>
            public IServiceResponse Response { get; set; }

            /// <inheritdoc/>
            public IServiceRequest Request => m_message.Request;

            /// <inheritdoc/>
            public void CallSynchronously()
            {
                // Runs on a pool thread from ProcessRequest. Every path ends in
                // OperationCompleted, so the client always gets either a response or a fault.
                IServiceResponse response = null;

                try
                {
                    // pass the request to the endpoint for processing.
                    response = m_endpoint.ProcessRequest(Request, SecureChannelContext);

                    // if an error has occured report a fault.
                    if (response.ResponseHeader.ServiceResult.IsBad())
                    {
                        // A bad service result is sent as a ServiceFault that keeps the original
                        // header, so the status and request handle reach the client without a
                        // body.
                        response = new ServiceFault
                        {
                            ResponseHeader = response.ResponseHeader
                        };
                    }
                }
                catch (Exception e)
                {
                    // Exceptions thrown while processing become a fault built for this request, so
                    // the error is returned to the client.
                    response = EndpointBase.CreateFault(Request, e);
                }

                // send the response.
                OperationCompleted(response, StatusCodes.Good);
            }

            /// <inheritdoc/>
            public void OperationCompleted(IServiceResponse response, StatusCode error)
            {
                // The response goes back through the transport message first; Response is filled
                // only afterwards.
                m_message.ProcessingComplete(response);

                Response = response;
            }

            /// <summary>
            /// The transport message that received the request and carries the response back.
            /// </summary>
            private readonly ITransportListenerMessage m_message;
            private readonly SessionEndpoint m_endpoint;
        }

        /// <summary>
        /// Finds the none endpoint.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private EndpointDescription FindNoneEndpoint(ITransportListenerMessage message)
        {
            // Only callable for unsecured messages; a secured message here is a caller error and
            // throws.
            if (message.SecurityMode != MessageSecurityMode.None)
            {
                throw new ArgumentException("message.SecurityMode != MessageSecurityMode.None");
            }

            EndpointDescription endpoint = null;

            // Returns the first endpoint that allows security mode None with the same security
            // policy URI and transport profile URI as the message, or null when none does.
            foreach (var ii in Application.Endpoints)
            {
                if ((MessageSecurityMode.None == ii.SecurityMode) &&
                    (message.SecurityProfileUri == ii.SecurityPolicyUri) &&
                    (message.TransportProfileUri == ii.TransportProfileUri))
                {
                    endpoint = ii;
                    break;
                }
            }

            return endpoint;
        }

        /// <summary>
        /// Called when a message is received by a listener.
        /// </summary>
        private void Listener_MessageReceived(object sender, TransportMessageEventArgs e)
        {
            // Runs on the listener's thread and only queues work, so request processing happens on
            // the server thread pool.
            var message = e.Message;

            // Any exception below, including license and endpoint rejections, becomes a fault sent
            // on this message, so the listener never sees the exception.
            try
            {
                // Only unsecured messages are checked against the endpoint list; secured messages
                // were already matched to an endpoint by the listener.
                if (message.SecurityMode == MessageSecurityMode.None)
                {
                    // check that anonymous connections are allowed.
                    EndpointDescription endpoint = FindNoneEndpoint(message);

                    // With no unsecured endpoint configured, discovery requests are still served
                    // on the first configured endpoint. Start has made sure at least one exists.
                    if (endpoint == null)
                    {
                        if (e.Message.Request.TypeId == DataTypeIds.FindServersRequest ||
                            e.Message.Request.TypeId == DataTypeIds.GetEndpointsRequest)
                        {
                            endpoint = Application.Endpoints[0];
                        }
                    }

                    // Any other request on an unsecured channel without a matching endpoint is
                    // rejected with BadSecurityPolicyRejected.
                    if (endpoint == null)
                    {
                        TraceBase.Warning(
                            "Ignoring messages because no endpoint found. EndpointUrl={0}",
                            message.EndpointUrl);

                        throw new StatusException(
                            StatusCodes.BadSecurityPolicyRejected,
                            "Request cannot be processed on this channel.");
                    }
                }

                // create context.
                var context = new SecureChannelContext(
                    message.SecureChannelId,
                    message.EndpointDescription,
                    message.LocalCertificate,
                    message.LocalAddress,
                    message.RemoteCertificate,
                    message.RemoteAddress,
                    message.Encoding);

                // create incoming request.
                var incomingRequest = new IncomingRequest(m_endpoint, context, message);

                // Lets find new license whenever a new OPC UA session is initiated
                if (DataTypeIds.CreateSessionRequest.Identifier.Equals(message.Request.TypeId.Identifier))
                   FindSdkLicense();

                // Same license and grace period rule as ScheduleIncomingRequest. The license
                // refresh above compares only the identifier part of the request type id.
                if (m_license == null ||
                     m_license.IsTrial ||
                     ((m_license.ExpiryDate != DateTime.MinValue) && (m_license.ExpiryDate < DateTime.UtcNow)))
                {
                    using (var process = Process.GetCurrentProcess())
                    {
                        var startTime = process.StartTime;
                        startTime = startTime.ToUniversalTime();
                        // The 60 minutes count from process start; after that, the thrown
                        // exception becomes a fault for this request.
                        if (startTime.AddMinutes(60) < DateTime.UtcNow)
                        {
                            throw new ApplicationLicenseException("Time trial has ended.");
                        }
                    }
                }

                // schedule request for execution.
                DispatchRequest(incomingRequest);
            }
            catch (Exception ex)
            {
                // The fault is sent directly on the transport message, since the request never
                // reached the thread pool.
                var fault = EndpointBase.CreateFault(message.Request, ex);
                message.ProcessingComplete(fault);
            }
        }

        /// <summary>
        /// Look for UA SDK License that control the server side SDK.
        /// </summary>
        internal virtual void FindSdkLicense()
        {
            // Replaces the cached license on every call; a null result is kept and left to the
            // grace period checks.
            m_license = ApplicationLicenseManager.FindLicense("LICENSE_CERTIFICATE_PLACEHOLDER");
            // A license found without the server SDK flag stops the caller at once, whether
            // constructor, Start or request handling.
            if (m_license != null && !m_license.ServerSDK)
            {
                throw new ApplicationLicenseException("License is not enabled for server side SDK.");
            }

            // The product URI restriction applies only when the license names one and an
            // application is attached. A license for urn:a used by an application with ProductUri
            // urn:b throws.
            if (m_license != null &&
                !string.IsNullOrEmpty(m_license.ProductUriServer) &&
                Application != null &&
                m_license.ProductUriServer != Application.ProductUri)
            {
                throw new ApplicationLicenseException("License is restricted to the Product URI '" +
                    m_license.ProductUriServer + "'.");
            }
        }


        /// <summary>
        /// Adds an incoming request to the request queue.
        /// </summary>
        protected virtual void DispatchRequest(IEndpointIncomingRequest request)
        {
            // Every request, whether scheduled directly or received by a listener, is processed by
            // OnProcessRequest on a pool thread.
            m_threadPool.Queue(request, new ThreadPoolEventHandler(OnProcessRequest));
        }

        /// <summary>
        /// The callback passed to the thread pool when an incoming request is dispatched.
        /// </summary>
        private void OnProcessRequest(object request, StatusCode error)
        {
            // Exceptions are traced and swallowed, so no exception leaves the pool callback.
            try
            {
                var incomingRequest = request as IEndpointIncomingRequest;

                // When the pool passes a bad status, the request completes with a null response
                // and BadTooManyOperations instead of being processed.
                if (StatusCode.IsBad(error))
                {
                    incomingRequest.OperationCompleted(null, StatusCodes.BadTooManyOperations);
                    return;
                }

                ProcessRequest(incomingRequest);
            }
            catch (Exception e)
            {
                TraceBase.Error(e, "Unexpected error processing incoming request.");
            }
        }

        /// <summary>
        /// Calls the service asynchronously.
        /// </summary>
        protected virtual void ProcessRequest(IEndpointIncomingRequest request)
        {
            // The base implementation handles the request on the current pool thread; subclasses
            // can override this to change how a request is run.
            request.CallSynchronously();
        }

        /// <summary>
        /// Creates a listener for the service.
        /// </summary>
        protected void CreateListener(ApplicationInstanceBase application)
        {
            // get the set of endpoints for each url.
            var hosts = new Dictionary<Uri, EndpointDescriptionCollection>();
            var uriToReverseConnection = new Dictionary<Uri, IList<OutgoingReverseConnectionConfiguration>>();

            foreach (var endpoint in application.Endpoints)
            {
                // Removing the query makes URLs that differ only in their query string group
                // together.
                var uri = new UriBuilder(endpoint.EndpointUrl);
                uri.Query = null;

                // A configured network interface replaces the host, so the listener binds to that
                // interface rather than the host name in the URL.
                var endpointConfiguration = (endpoint.UserData as UaSchema.EndpointConfiguration);
                if (endpointConfiguration != null && !string.IsNullOrEmpty(endpointConfiguration.NetworkInterface))
                {
                    uri.Host = endpointConfiguration.NetworkInterface;
                }

                // Only the first endpoint per URL that has reverse connections configured sets
                // them; later endpoints on the same URL are ignored here.
                if (endpointConfiguration != null &&
                    endpointConfiguration.OutgoingReverseConnections != null &&
                    !uriToReverseConnection.ContainsKey(uri.Uri))
                {
                    uriToReverseConnection[uri.Uri] = endpointConfiguration.OutgoingReverseConnections;
                    if (TraceBase.IncludeInfo)
                    {
                        TraceBase.Info($"ReverseConnectUrl {endpointConfiguration.EndpointUrl} for Endpoint {uri.Uri} configured.");
                        for (int i = 0; i < endpointConfiguration.OutgoingReverseConnections.Length; i++)
                        {
                            TraceBase.Info($"  OutgoingReverseConnections[{i}]");
                            TraceBase.Info($"    RemoteClientUrl = {endpointConfiguration.OutgoingReverseConnections[i].RemoteClientUrl}");
                            TraceBase.Info($"    ConnectCount = {endpointConfiguration.OutgoingReverseConnections[i].ConnectCount}");
                            TraceBase.Info($"    ConnectRetryInterval = {endpointConfiguration.OutgoingReverseConnections[i].ConnectRetryInterval}");
                        }
                    }
                }

                EndpointDescriptionCollection endpoints = null;

                // Creates the group the first time a URL is seen, then adds each endpoint in
                // configuration order; the first entry later decides listener settings.
                if (!hosts.TryGetValue(uri.Uri, out endpoints))
                {
                    hosts[uri.Uri] = endpoints = new EndpointDescriptionCollection();
                }

                endpoints.Add(endpoint);
            }

            // check if nothing to do.
            if (hosts.Count == 0)
            {
                // Unreachable after Start's endpoint check, but keeps a direct call with no
                // endpoints harmless.
                return;
            }

            // open a listener for all endpoints at each url.
            foreach (var host in hosts)
            {
                // Stays Good unless setting up this URL throws; the result becomes the status of
                // every endpoint in the group.
                StatusCode error = StatusCodes.Good;
                var endpoints = host.Value;

                try
                {
                    #region Configure Listener
                    // Each listener gets its own context, but with the server's namespace table.
                    // That table comes from m_messageContext, so Start must have set it first.
                    var messageContext = new MessageContext(application.DefaultEndpointConfiguration);
                    messageContext.NamespaceUris = this.MessageContext.NamespaceUris;
                    messageContext.ServerUris.Add(application.ApplicationUri);
                    messageContext.Factory = application.KnownTypeFactory;

                    // create a listener.
                    var transportProfileUri = endpoints[0].TransportProfileUri;

                    // Every listener is a UA TCP listener; the transport profile of the group's
                    // first endpoint only selects the protocol settings.
                    ITransportListener listener = new UaTcpTransportListener();
                    var protocolFactory = application.ProtocolFactory;
                    // Validator, channel settings and chain inclusion start from application
                    // defaults; the first endpoint's configuration can override them below.
                    var settings = new TransportListenerSettings
                    {
                        ProtocolSettings = protocolFactory.CreateListenerSettings(application, transportProfileUri, host.Key),
                        ProtocolFactory = protocolFactory,
                        SecurityProvider = application.SecurityProvider,
                        CertificateValidator = application.CertificateValidator,
                        Descriptions = host.Value,
                        Configuration = (EndpointConfiguration)application.DefaultEndpointConfiguration.Clone(),
                        DisableIncludeChains = false,
                        OverrideCertificateKeySizeCheck = application.ApplicationSettings?.ServerSettings != null ? application.ApplicationSettings.ServerSettings.OverrideCertificateKeySizeCheck : false,
                        MessageContext = messageContext
                    };

                    // Marks the first endpoint of the group, whose configuration alone sets the
                    // listener-wide options.
                    var first = true;
                    // Certificates are deduplicated by thumbprint, so endpoints sharing the
                    // application certificate add it only once.
                    var thumbprints = new HashSet<string>();
                    var certificates = new List<ICertificate>();

                    foreach (var endpoint in endpoints)
                    {
                        var endpointConfiguration = endpoint.UserData as UaSchema.EndpointConfiguration;
                        ICertificate serverCertificate = application.ApplicationCertificate;

                        if (endpointConfiguration != null)
                        {
                            if (endpointConfiguration.Certificate != null)
                            {
                                serverCertificate = endpointConfiguration.Certificate;
                            }
                        }

                        // An endpoint's own certificate replaces the application certificate for
                        // that endpoint; a null certificate is skipped.
                        if (serverCertificate != null && !thumbprints.Contains(serverCertificate.Thumbprint))
                        {
                            thumbprints.Add(serverCertificate.Thumbprint);
                            certificates.Add(serverCertificate);
                        }

                        // Later endpoints in the group cannot change these settings, even if their
                        // configuration differs.
                        if (first)
                        {
                            if (endpointConfiguration != null)
                            {
                                settings.DisableIncludeChains = endpointConfiguration.DisableIncludeChains;

                                if (endpointConfiguration.CertificateValidator != null)
                                {
                                    settings.CertificateValidator = endpointConfiguration.CertificateValidator;
                                }

                                if (endpointConfiguration.MaxSecureChannelCount > 0)
                                {
                                    settings.Configuration.MaxChannelCount = (int)endpointConfiguration.MaxSecureChannelCount;
                                }
                            }

                            first = false;
                        }

                        // The endpoint's ServerCertificate bytes are used as the source for the
                        // issuer chain.
                        var issuers = endpoint.ServerCertificate;

                        // add the issuers from the endpoint's certificate chain if the server certificate has none.
                        if (issuers != null)
                        {
                            // Issuers are loaded only for a certificate that is not self-signed,
                            // has no issuers yet, and whose endpoint does not disable chain
                            // inclusion.
                            if (serverCertificate != null && !serverCertificate.IsSelfSigned)
                            {
                                // The certificate object is shared between endpoints, so once one
                                // endpoint fills its issuers, later endpoints using it skip
                                // loading.
                                if (serverCertificate.Issuers.Count == 0)
                                {
                                    if (endpointConfiguration == null || !endpointConfiguration.DisableIncludeChains)
                                    {
                                        var issuerCertificates = SecurityUtils.LoadCertificateChain(issuers);

                                        if (issuerCertificates != null)
                                        {
                                            foreach (var cert in issuerCertificates)
                                            {
                                                serverCertificate.Issuers.Add(cert);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The listener receives the deduplicated certificates in the order their
                    // endpoints first appeared.
                    settings.ServerCertificates = certificates;

                    // listen for messages.
                    listener.MessageReceived += Listener_MessageReceived;

                    // opens listener.
                    listener.Open(host.Key, settings);

                    // Reverse connections are opened only after the listener is open, and only for
                    // URLs that had them configured.
                    if (uriToReverseConnection.TryGetValue(host.Key, out var outgoingReverseConnections))
                    {
                        if (TraceBase.IncludeInfo)
                        {
                            TraceBase.Info($"{outgoingReverseConnections.Count} configured reverse connection(s) for {host.Key} found");
                        }

                        listener.OutgoingReverseConnectionOpened += OnOutgoingReverseConnectionOpened;
                        listener.OutgoingReverseConnectionClosed += OnOutgoingReverseConnectionClosed;

                        foreach (var outgoingReverseConnection in outgoingReverseConnections)
                        {
                            // A ConnectCount below 1 becomes 2, so 0 gives 2 connections while 3
                            // gives 3. The retry interval is cast to int.
                            listener.OpenReverseConnect(
                                new ReverseConnectionSettings
                                {
                                    RemoteEndpointUrl = outgoingReverseConnection.RemoteClientUrl,
                                    LocalServerUri = Application.ApplicationUri,
                                    LocalEndpointUrl = host.Key.ToString(),
                                    RetryTimeout = (int)outgoingReverseConnection.ConnectRetryInterval,
                                    ConnectionCount = (int)(outgoingReverseConnection.ConnectCount < 1 ? 2 : outgoingReverseConnection.ConnectCount)
                                });
                        }
                    }
                    else
                    {
                        if (TraceBase.IncludeInfo)
                        {
                            TraceBase.Info($"No configured reverse connections for {host.Key} found");
                        }
                    }

                    // Added only after Open and the reverse connections succeed; a listener that
                    // failed partway is not kept.
                    m_listeners.Add(listener);

                    #endregion
                }
                catch (Exception e)
                {
                    // A failure affects only this URL's endpoints; the loop goes on with the other
                    // URLs.
                    error = new StatusCode(e);
                }

                // Reports Good or the captured error for each endpoint in the group to the
                // application.
                foreach (var endpoint in endpoints)
                {
                    application.SetEndpointStatus(endpoint, error);
                }
            }
        }

        /// <summary>
        /// Handles the event indication for when the Dispose Outgoing ReverseConnection is called.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected virtual void OnOutgoingReverseConnectionClosed(object sender, OutgoingReverseConnectionUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Handles the event indication for when the Create Outgoing ReverseConnection is called.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected virtual void OnOutgoingReverseConnectionOpened(object sender, OutgoingReverseConnectionUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Validates the request.
        /// </summary>
        protected virtual void ValidateRequest(RequestHeader requestHeader)
        {
            // A null header is rejected with BadRequestHeaderInvalid; no other field is checked
            // here.
            if (requestHeader == null)
            {
                throw new StatusException(StatusCodes.BadRequestHeaderInvalid);
            }
        }

        /// <summary>
        /// Creates the response header.
        /// </summary>
        protected virtual ResponseHeader CreateResponse(RequestHeader requestHeader, uint statusCode)
        {
            // A bad status is thrown rather than returned in a header, so callers get a header
            // only for good or uncertain codes.
            if (StatusCode.IsBad(statusCode))
            {
                throw new StatusException(statusCode);
            }

            ResponseHeader responseHeader = new ResponseHeader();

            // The response is timestamped in UTC and carries the request handle so the client can
            // match it to its request.
            responseHeader.Timestamp = DateTime.UtcNow;
            responseHeader.RequestHandle = requestHeader.RequestHandle;

            return responseHeader;
        }

        /// <summary>
        /// Reloads the configuration.
        /// </summary>
        protected virtual void OnUpdateConfiguration(ApplicationInstanceBase configuration)
        {
        }

        /// <summary>
        /// Called before the server is starting. 
        /// </summary>
        protected virtual void OnServerStarting(ApplicationInstanceBase configuration)
        {
        }

        /// <summary>
        /// Initializes the services used by the server.
        /// </summary>
        protected virtual void InitializeServices(ApplicationInstanceBase application)
        {
            // create the listener.
            CreateListener(application);
        }

        /// <summary>
        /// Starts the the server listeners.
        /// </summary>
        protected virtual void StartApplication(ApplicationInstanceBase configuration)
        {
        }

        /// <summary>
        /// Called when to stops the server.
        /// </summary>
        protected virtual void OnServerStopping()
        {
        }

        /// <summary>
        /// Normalizes the hostname to a consistent format.
        /// </summary>
        protected string NormalizeHostname(string hostname)
        {
            // Local names and addresses are mapped to the upper-cased machine name, and other
            // names are returned upper-cased, so they compare the same way.
            string hostName = Dns.GetHostName();

            if (SecurityUtils.AreDomainsEqual(hostname, "localhost"))
            {
                return hostName.ToUpper();
            }

            IPAddress address = null;
            if (IPAddress.TryParse(hostname, out address))
            {
                if (IPAddress.IsLoopback(address))
                {
                    return hostName.ToUpper();
                }

                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (ip.Equals(address))
                    {
                        return hostName.ToUpper();
                    }
                }

                return hostname.ToUpper();
            }

            // Names that are not IP addresses are compared against the DNS aliases of the machine
            // name.
            IPHostEntry current = Dns.GetHostEntry(hostName);

            for (int ii = 0; ii < current.Aliases.Length; ii++)
            {
                if (SecurityUtils.AreDomainsEqual(hostname, current.Aliases[ii]))
                {
                    return hostName.ToUpper();
                }
            }

            return hostname.ToUpper();
        }

        /// <summary>
        /// Verify discoveryUrl is valid.
        /// </summary>
        /// <param name="clientUrl">URL of the client</param>
        /// <param name="discoveryUrl">Any URL from the list of DiscoveryUrls of an ApplicationDescription</param>
        /// <returns>Updated URL or original discoveryUrl depending on profile uri</returns>
        private String GetDiscoveryUrl(Uri clientUrl, String discoveryUrl)
        {
            // Only when the value equals one of the two SOAP/HTTP transport profile URIs is
            // "/discovery" appended; any other value is returned unchanged.
            string url = discoveryUrl;

            if (url == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml" || url == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary")
            {
                if (!url.EndsWith("discovery") && !url.EndsWith("discovery/"))
                {
                    url += "/discovery";
                }
            }

            return url;
        }

        /// <summary>
        /// Gets the application description.
        /// </summary>
        /// <param name="clientUrl">The client URL.</param>
        /// <returns></returns>
        protected ApplicationDescription GetApplicationDescription(Uri clientUrl, ApplicationDescription description, LocalizedText applicationName)
        {
            // The product URI of the description is checked by the license manager before anything
            // is built.
            ApplicationLicenseManager.CheckProductUri(description);
            bool validate = true;
            // With a client URL, validate stays true only if some well-formed discovery URL has
            // the client's scheme and port. If none match, only URLs with the client's scheme are
            // kept below.
            if (clientUrl != null)
            {
                validate = false;

                foreach (String discoveryUrl in description.DiscoveryUrls)
                {
                    if (Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
                    {
                        var url = new Uri(discoveryUrl);
                        if (url.Scheme == clientUrl.Scheme && url.Port == clientUrl.Port)
                        {
                            validate = true;
                            break;
                        }
                    }
                }
            }

            // Upper-casing with the invariant culture lets the host comparison below ignore case.
            string hostname = Dns.GetHostName().ToUpperInvariant();

            var discoveryUrls = new StringCollection();

            // Validate URls
            foreach (String discUrl in description.DiscoveryUrls)
            {
                // Discovery URLs that are not well-formed absolute URIs are dropped from the
                // result.
                if (Uri.IsWellFormedUriString(discUrl, UriKind.Absolute))
                {
                    // make a shallow copy.
                    var url = new UriBuilder(discUrl);

                    // test against all allowed conditions for discovery urls and endpoints
                    if (!validate && clientUrl != null && url.Scheme != clientUrl.Scheme)
                    {
                        continue;
                    }

                    if (clientUrl != null)
                    {
                        // substitute the server's hostname.
                        if (url.Host == "localhost" || String.Equals(url.Host.ToUpperInvariant(), hostname))
                        {
                            url.Host = clientUrl.Host;
                        }
                    }

                    discoveryUrls.Add(url.ToString());
                }
            }

            // create the endpoint description.
            ApplicationDescription ep = new ApplicationDescription();

            // A new description is built from the source fields and the filtered URLs.
            ep.ApplicationName = applicationName;
            ep.ApplicationUri = description.ApplicationUri;
            ep.ApplicationType = description.ApplicationType;
            ep.ProductUri = description.ProductUri;
            ep.GatewayServerUri = description.DiscoveryProfileUri;
            ep.DiscoveryUrls = discoveryUrls;

            if (!LocalizedText.IsNullOrEmpty(applicationName))
            {
                ep.ApplicationName = applicationName;
            }

            return ep;
        }

        /// <summary>
        /// Gets the endpoint descriptions.
        /// </summary>
        /// <param name="clientUrl">The client URL.</param>
        /// <param name="application">The application.</param>
        /// <returns></returns>
        protected EndpointDescriptionCollection GetEndpointDescriptions(
            Uri clientUrl,
            ApplicationDescription application)
        {
            // Returns the configured endpoints whose URL is a well-formed absolute URI, in
            // configuration order.
            EndpointDescriptionCollection endpoints = new EndpointDescriptionCollection();

            foreach (var endpoint in this.Application.Endpoints)
            {
                if (Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
                {
                    endpoints.Add(endpoint);
                }
            }

            return endpoints;
        }
        #endregion

        #region Protected Fields
        /// <summary>
        /// The UA message context.
        /// </summary>
        protected MessageContext m_messageContext;

        /// <summary>
        /// The error during server startup.
        /// </summary>
        private StatusCode m_serverError;

        /// <summary>
        /// The application instance that owns the server.
        /// </summary>
        protected ApplicationInstanceBase m_application;

        /// <summary>
        /// The transport listeners.
        /// </summary>
        protected List<ITransportListener> m_listeners;

        /// <summary>
        /// The thread pool used by the server.
        /// </summary>
        private ApplicationThreadPool m_threadPool;
        /// <summary>
        /// The UA License that controls the server side SDK.
        /// </summary>
        protected ApplicationLicense m_license;
        #endregion

        #region Private Fields
        /// <summary>
        /// Marked SecurityCritical.
        /// </summary>
        [SecurityCritical]
        private readonly ApplicationLicense m_xxx = new ApplicationLicense();
        /// <summary>
        /// Created once in the constructor and shared by every IncomingRequest.
        /// </summary>
        private readonly SessionEndpoint m_endpoint;
        #endregion
    }
}
