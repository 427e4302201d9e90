using System.Collections.Generic;
using System;
using NormeTra.UaBase;
using System.Net;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides access to the discovery service set.
    /// </summary>
    public class Discovery : NormeTra.UaBase.IIncomingReverseConnectionEvent, IDisposable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Discovery"/> class.
        /// </summary>
        /// <remarks>
        /// Constructor.
        /// </remarks>
        [Obsolete("Use Discovery(ApplicationInstanceBase application) instead")]
        public Discovery()
        {
            // Falls back to the shared default application instance, which is started if needed.
            Application = ApplicationInstance.Default;
            if (!Application.IsStarted)
            {
                Application.Start();
            }

            Initialize();
        }

        /// <summary>
        /// Initializes the Discovery service with the default application instance. 
        /// </summary>
        /// <param name="application">The ApplicationInstance to load from.</param>
        public Discovery(ApplicationInstanceBase application)
        {
            Application = application;

            // A null application is replaced by the shared default instance instead of throwing.
            // The constructor taking a listening URL throws on null instead.
            if (Application == null)
            {
                Application = ApplicationInstance.Default;
            }

            // The application is started before Initialize, which reads the application's thread
            // pool, configuration extension and reverse-connect manager.
            if (!Application.IsStarted)
            {
                Application.Start();
            }

            Initialize();
        }

        /// <summary>
        /// Initializes the Discovery service with the default application instance. 
        /// </summary>
        /// <param name="application">The ApplicationInstance to load from.</param>
        /// <param name="clientListeningUrl">The URL that the server can use to dial back to the client via reverse connect protocol (i.e. http://localhost:55000).</param>
        public Discovery(ApplicationInstanceBase application, string clientListeningUrl)
        {
            if (application == null)
            {
                throw new System.ArgumentNullException(nameof(application));
            }

            // An empty listening URL is rejected here. Elsewhere an empty URL simply means reverse
            // connect is disabled.
            if (string.IsNullOrEmpty(clientListeningUrl))
            {
                throw new System.ArgumentException("clientUrl must not be null or empty");
            }

            // Relative URLs pass this check; only malformed strings are rejected.
            if (!Uri.IsWellFormedUriString(clientListeningUrl, UriKind.RelativeOrAbsolute))
            {
                throw new ArgumentException("Invalid client url " + clientListeningUrl, "clientUrl");
            }

            Application = application;

            if (Application == null)
            {
                Application = ApplicationInstance.Default;
            }

            if (!Application.IsStarted)
            {
                Application.Start();
            }

            m_clientListeningUrl = clientListeningUrl;

            Initialize();
        }

        /// <summary>
        /// Common initialization called by the constructors.
        /// </summary>
        private void Initialize()
        {
            // The channel limit of 120000 is also the upper bound applied to every request's
            // TimeoutHint in GetRequestHeader. Raising or lowering it changes both.
            SecureChannelTimeout = 120000;
            DefaultRequestSettings = new RequestSettings();
            DefaultRequestSettings.DiagnosticsMasks = (DiagnosticsMasks)31;
            // Default per-request timeout, used whenever a caller passes null settings.
            DefaultRequestSettings.OperationTimeout = 30000;
            DefaultRequestSettings.RequestId = 0;

            // use application thread pool for discovery client if requested.
            m_threadPool = Application.ThreadPool;

            // A pool is created here only when the application has none. Dispose uses the same
            // test to decide whether this instance owns the pool.
            if (m_threadPool == null)
            {
                uint minThreadCount = 10;
                uint maxRequestCount = 100;

                var threadPoolSettings = Application.GetConfigurationExtension<NormeTra.UaSchema.ThreadPoolSettings>();

                if (threadPoolSettings != null)
                {
                    // A configured value of 0 means "not set" and keeps the default. Other values
                    // are raised to the floor: a configured MinThreadCount of 4 becomes 10, and 20
                    // stays 20.
                    minThreadCount = (threadPoolSettings.MinThreadCount != 0) ?
                        (uint)Math.Max(threadPoolSettings.MinThreadCount, 10) : minThreadCount;

                    // Same rule for requests. A configured MaxRequestCount of 50 becomes 100, and
                    // 250 stays 250.
                    maxRequestCount = (threadPoolSettings.MaxRequestCount != 0) ?
                        (uint)Math.Max(threadPoolSettings.MaxRequestCount, 100) : maxRequestCount;
                }

                // Guarantees a floor of 10 requests whatever the branch above produced.
                maxRequestCount = Math.Max(maxRequestCount, 10);
                m_threadPool = new ApplicationThreadPool((int)minThreadCount, (int)maxRequestCount);
                m_threadPool.PoolName = Application.ApplicationName;
            }

            // Only the third constructor sets a listening URL, so only that path starts the
            // reverse-connect listener at construction. Otherwise, setting ClientListeningUrl
            // starts it later.
            if (IsReverseConnectEnabled)
            {
                ReverseConnectManager.InitializeTransportListener(m_clientListeningUrl);
            }
        }

        /// <summary>
        /// Creates a discovery client for the specified URL.
        /// </summary>
        private DiscoveryClient CreateClient(string discoveryUrl, string transportProfileUri, RequestSettings settings)
        {
            // An absolute URL is required. Null, empty or relative URLs throw ArgumentException
            // here, synchronously from the Begin method that called this.
            if (!Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
            {
                throw new ArgumentException("URL does not appear to be valid.", "discoveryUrl");
            }

            var discoveryUri = GetDiscoveryUrlFromUrl(new System.Uri(discoveryUrl), transportProfileUri);

            // A null or non-positive OperationTimeout is passed as -1. A null connection group
            // marks this as a normal outgoing connection.
            return DiscoveryClient.Create(
                Application,
                GetEndpointConfiguration(settings),
                discoveryUri,
                transportProfileUri,
                m_threadPool,
                (IncomingReverseConnectionGroup)null,
                (settings != null && settings.OperationTimeout > 0) ? settings.OperationTimeout : -1);
        }

        /// <summary>
        /// Creates a discovery client which waits for the server to connect through reverse connect.
        /// </summary>
        private DiscoveryClient CreateReverseClient(string discoveryUrl, string transportProfileUri, RequestSettings settings)
        {
            // Every reverse path requires a client listening URL; without one,
            // NotSupportedException is thrown.
            if (!IsReverseConnectEnabled)
            {
                throw new NotSupportedException();
            }

            if (!Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
            {
                throw new ArgumentException("URL does not appear to be valid.", "discoveryUrl");
            }

            // Reverse discovery accepts only a null profile or this exact binary TCP profile
            // string. Any other value, including an empty string, is rejected before any
            // connection is attempted.
            if (transportProfileUri != null && transportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary")
            {
                throw new NotSupportedException("Transport Profile is not supported: " + transportProfileUri);
            }

            var discoveryUri = GetDiscoveryUrlFromUrl(new System.Uri(discoveryUrl), transportProfileUri);
            var urlBuilder = new System.UriBuilder(discoveryUri);

            if (SecurityUtils.AreDomainsEqual(discoveryUri.Host, "localhost"))
            {
                urlBuilder.Host = Dns.GetHostName();
            }

            // The query is dropped from the lookup key only. The client itself is still created
            // with the full discoveryUri.
            urlBuilder.Query = null;
            // This field is overwritten by every reverse client creation, so it holds the group of
            // the most recently created reverse client only.
            m_connectionGroup = ReverseConnectManager.GetConnectionGroup(urlBuilder.ToString());

            return DiscoveryClient.Create(
                Application,
                GetEndpointConfiguration(settings),
                discoveryUri,
                transportProfileUri,
                m_threadPool,
                m_connectionGroup,
                (settings != null && settings.OperationTimeout > 0) ? settings.OperationTimeout : -1);
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only managed resources are released here; there is no finalizer work.
            if (disposing)
            {
                // only dispose thread pool if the Session created it
                if (Application.ThreadPool == null)
                {
                    if (m_threadPool != null)
                    {
                        m_threadPool.Dispose();
                        m_threadPool = null;
                    }
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The application instance associated with this service.
        /// </summary>
        public ApplicationInstanceBase Application { get; private set; }

        /// <summary>
        /// Gets or sets the default request settings used when calling service methods that do not have the settings as a parameter.
        /// </summary>
        public RequestSettings DefaultRequestSettings { get; set; }

        /// <summary>
        /// Gets and sets the timeout value to use when establishing the secure channel.
        /// Can be used to enable the security handshake to happen in the event of a slow connection.
        /// </summary>
        /// <value>
        /// The secure channel timeout.
        /// </value>
        public int SecureChannelTimeout { get; set; }

        /// <summary>
        /// If true, this client supports reverse connect as described in the OPC UA Specification Part 6:6.7.3
        /// </summary>
        public bool IsReverseConnectEnabled => !String.IsNullOrEmpty(m_clientListeningUrl);

        /// <summary>
        /// Gets/Sets URL that the server can use to dial back to the client via reverse connect protocol (i.e. http://localhost:55000)
        /// </summary>
        public string ClientListeningUrl
        {
            get => m_clientListeningUrl;
            set
            {
                // Null is accepted and turns reverse connect off, because IsReverseConnectEnabled
                // tests for null or empty. Relative URLs pass the check.
                if (value != null && !Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute))
                {
                    throw new ArgumentException("Invalid client url " + value, "ClientUrl");
                }

                m_clientListeningUrl = value;

                // Setting null does not stop a listener that was started earlier; it only stops
                // new reverse requests from being accepted.
                if (value != null)
                {
                    ReverseConnectManager.InitializeTransportListener(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the user data that will be passed with the AsyncCallback when an async operation completes. Should be null when a synchronous version of a method has been called.
        /// </summary>
        /// <value>
        /// The user data that will be passed with the AsyncCallback when an async operation completes.
        /// </value>
        public object UserData { get; set; }

        /// <summary>
        /// The ReverseConnectManager instance associated with this service.
        /// </summary>
        private ReverseConnectManager ReverseConnectManager => Application.ReverseConnectManager;

        /// <summary>
        /// Event that is occurred if new reverse connection is incoming.
        /// Usable only if the ReverseConnectManager is not used.
        /// </summary>
        public event EventHandler<NormeTra.UaBase.IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened
        {
            // Handlers are attached to the application's shared ReverseConnectManager, not to this
            // instance. They receive connections for every user of that manager and stay attached
            // after Dispose.
            add => ((NormeTra.UaBase.IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingConnectionOpened += value;

            remove => ((NormeTra.UaBase.IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingConnectionOpened -= value;
        }

        /// <summary>
        /// The list of incoming opened connections..
        /// </summary>
        /// <remark>
        /// Pay attention if the ReverseConnectManager is used that the returned incoming connections contain only the added endpoints. The ReverseConnectManager may contain more endpoints for sharing transport listeners.
        /// So in the case of using ReverseConnectManager the returned incoming reverse connection list may be incomplete and you should check the IncomingConnectionOpened-event for more added connections. 
        /// </remark>
        public IEnumerable<NormeTra.UaBase.IncomingReverseConnectionGroup> IncomingReverseConnections => ((NormeTra.UaBase.IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingReverseConnections;
        #endregion

        #region Service Methods
        /// <summary>
        /// General purpose method to query for the available servers.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ApplicationDescription> FindServers(string discoveryUrl)
        {
            IAsyncResult result = BeginFindServers(discoveryUrl, null, null, null, null, null, null);
            return EndFindServers(result);
        }

        /// <summary>
        /// General purpose method to query for the available servers.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ApplicationDescription> FindServers(
            string discoveryUrl,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings)
        {
            var result = BeginFindServers(discoveryUrl, null, localeIds, applicationUris, settings, null, null);
            return EndFindServers(result);
        }

        /// <summary>
        /// General purpose method to query for the available servers.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ApplicationDescription> FindServers(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings)
        {
            var result = BeginFindServers(discoveryUrl, transportProfileUri, localeIds, applicationUris, settings, null, null);
            return EndFindServers(result);
        }

        /// <summary>
        /// The list of available servers returned by the discovery server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginFindServers(string discoveryUrl, List<string> localeIds, List<string> applicationUris, RequestSettings settings, System.AsyncCallback callback, object userData)
        {
            return BeginFindServers(discoveryUrl, null, localeIds, applicationUris, settings, callback, userData);
        }

        /// <summary>
        /// The list of available servers returned by the discovery server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginFindServers(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings,
            System.AsyncCallback callback,
            object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.BeginFindServers(DiscoveryUrl={0})", discoveryUrl);
            }
            try
            {
                // The header is built first, so the async result's timeout equals the TimeoutHint
                // actually sent to the server.
                var requestHeader = GetRequestHeader(settings);

                // Throws synchronously for an invalid URL; no async result exists yet at that
                // point.
                var client = CreateClient(discoveryUrl, transportProfileUri, settings);

                var result = new FindServersAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Client = client,
                    RequestSettings = (settings == null)? DefaultRequestSettings : settings
                };

                // The async result is passed as the state, and OnFindServersComplete reads it back
                // from AsyncState. The result must stay the state object for the completion
                // handler's cast.
                result.Client.BeginFindServers(
                    requestHeader,
                    discoveryUrl,
                    (localeIds != null) ? new StringCollection(localeIds) : new StringCollection(),
                    (applicationUris != null) ? new StringCollection(applicationUris) : new StringCollection(),
                    OnFindServersComplete,
                    result);

                return result;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.BeginFindServers");
                }
            }
        }

        /// <summary>
        /// List of available servers returned by the discovery server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginFindServers(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginFindServers(discoveryUrl, null, null, null, null, callback, userData);
        }

        /// <summary>
        /// Waits for the response to a call to the BeginFindServers method.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ApplicationDescription> EndFindServers(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.EndFindServers()");
            }
            
            try
            {
                AsyncResultBase.WaitForComplete(result);

                // Works for reverse requests as well, because ReverseFindServersAsyncResult
                // derives from FindServersAsyncResult. The client is closed and disposed once the
                // wait ends, whether the operation succeeded or faulted.
                using (var requestResult = (FindServersAsyncResult)result)
                {
                    requestResult.Client.Close();
                    requestResult.Client.Dispose();

                    return requestResult.Results;
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.EndFindServers");
                }
            }
        }

        /// <summary>
        /// Called when the query response is available.
        /// </summary>
        private void OnFindServersComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Discovery.OnFindServersComplete()");
            }

            // Read outside the try, because Fault below needs this object.
            var requestResult = (FindServersAsyncResult)result.AsyncState;

            try
            {
                ApplicationDescriptionCollection servers = null;

                requestResult.Client.EndFindServers(
                    result,
                    out servers);

                // Results must be stored before OperationCompleted, because completion releases
                // the waiter in EndFindServers, which reads Results immediately.
                requestResult.Results = servers;
                requestResult.OperationCompleted();
            }
            catch (Exception e)
            {
                // Any failure, including from the server call, is handed to the waiting caller
                // through the result.
                requestResult.Fault(e);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Discovery.OnFindServersComplete");
                }
            }
        }

        /// <summary>
        /// Special method to query for the available servers through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ApplicationDescription> ReverseFindServers(string discoveryUrl)
        {
            IAsyncResult result = BeginReverseFindServers(discoveryUrl, null, null, null, null, null, null);
            return EndReverseFindServers(result);
        }

        /// <summary>
        /// Special method to query for the available servers through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ApplicationDescription> ReverseFindServers(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings)
        {
            var result = BeginReverseFindServers(discoveryUrl, transportProfileUri, localeIds, applicationUris, settings, null, null);
            return EndReverseFindServers(result);
        }

        /// <summary>
        /// Special list of available servers returned by the discovery server through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginReverseFindServers(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.BeginReverseFindServers(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                // Checked synchronously, so a missing listening URL throws from the Begin call
                // itself rather than through the async result.
                if (!IsReverseConnectEnabled)
                {
                    throw new System.NotSupportedException("BeginReverseFindServers not supported if client transport listener is not initialized.");
                }

                var requestHeader = GetRequestHeader(settings);

                // No client exists yet. Client stays null until OnCreateClientFindServers runs on
                // the thread pool. Everything needed to create it later is captured here.
                var result = new ReverseFindServersAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Client = null,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    DiscoveryUrl = discoveryUrl,
                    TransportProfileUri = transportProfileUri,
                    LocaleIds = (localeIds != null) ? new StringCollection(localeIds) : new StringCollection(),
                    ApplicationUris = (applicationUris != null) ? new StringCollection(applicationUris) : new StringCollection()
                };

                // Client creation for reverse connect is moved onto the thread pool, so Begin
                // returns before the server has dialed back.
                m_threadPool.Queue(result, OnCreateClientFindServers);

                return result;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.BeginReverseFindServers");
                }
            }
        }

        /// <summary>
        /// Special list of available servers returned by the discovery server through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginReverseFindServers(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginReverseFindServers(discoveryUrl, null, null, null, null, callback, userData);
        }

        /// <summary>
        /// Waits for the response to a call to the BeginFindServers method.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ApplicationDescription> EndReverseFindServers(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.EndReverseFindServers()");
            }

            // Reverse results derive from the forward result types, so the forward End method can
            // wait on them, close their client and read their results.
            try
            {
                // use same method
                return EndFindServers(result);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.EndReverseFindServers");
                }
            }
        }

        /// <summary>
        /// Called when a client has been created for a reverse FindServers operation.
        /// </summary>
        private void OnCreateClientFindServers(object state, NormeTra.UaBase.StatusCode error)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Discovery.OnCreateClientFindServers");
            }

            try
            {
                // A bad status from the pool means the work item did not run normally; no client
                // is created in that case.
                if (error.IsBad())
                {
                    return;
                }

                // The type test guards against a foreign state object; for any other type, nothing
                // is sent.
                if (state is ReverseFindServersAsyncResult result)
                {
                    // An invalid URL or unsupported profile throws here on the pool thread and
                    // ends in Fault below, not in the Begin call.
                    result.Client = CreateReverseClient(result.DiscoveryUrl, result.TransportProfileUri, result.RequestSettings);

                    var requestHeader = GetRequestHeader(result.RequestSettings);

                    result.Client.BeginFindServers(requestHeader, result.DiscoveryUrl, result.LocaleIds, result.ApplicationUris,
                        OnFindServersComplete, result);
                }

            }
            catch (Exception e)
            {
                // Creation and send errors are reported through the async result instead of
                // escaping the pool thread.
                if (state is AsyncResultBase requestResult)
                {
                    requestResult.Fault(e);
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Discovery.OnCreateClientGetEndpoints");
                }
            }
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> GetEndpoints(string discoveryUrl)
        {
            var result = BeginGetEndpoints(discoveryUrl, null, null, null, null, null, null);
            return EndGetEndpoints(result);
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> GetEndpoints(
            string discoveryUrl,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            var result = BeginGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, null, null);
            return EndGetEndpoints(result);
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to filter on.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> GetEndpoints(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            var result = BeginGetEndpoints(discoveryUrl, transportProfileUri, localeIds, profileUris, settings, null, null);
            return EndGetEndpoints(result);
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris"> The list of profile uris used to filter the result.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginGetEndpoints(
            string discoveryUrl, 
            List<string> localeIds, 
            List<string> profileUris, 
            RequestSettings settings, 
            AsyncCallback callback, 
            object userData)
        {
            return BeginGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, callback, userData);
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to filter on.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris"> The list of profile uris used to filter the result.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginGetEndpoints(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.BeginGetEndpoints(DiscoveryUrl={0})", discoveryUrl);
            }
            try
            {
                var requestHeader = GetRequestHeader(settings);

                var client = CreateClient(discoveryUrl, transportProfileUri, settings);

                if (String.IsNullOrEmpty(discoveryUrl))
                {
                    NormeTra.UaBase.EndpointDescription slt = client.EndpointDescription;
                    if (slt != null)
                    {
                        discoveryUrl = slt.EndpointUrl;
                    }
                }

                // The parsed URI, including any "/discovery" suffix, is kept for SelectEndpoint's
                // scheme/port comparison. The server itself receives the URL string as the caller
                // passed it.
                var discoveryUri = GetDiscoveryUrlFromUrl(new System.Uri(discoveryUrl), transportProfileUri);

                var result = new GetEndpointsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Client = client,
                    DiscoveryUri = discoveryUri,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings
                };

                // The async result travels as the state object, and OnGetEndpointsComplete casts
                // AsyncState back to GetEndpointsAsyncResult.
                result.Client.BeginGetEndpoints(
                    requestHeader,
                    discoveryUrl,
                    (localeIds != null) ? new StringCollection(localeIds) : new StringCollection(),
                     (profileUris != null) ? new StringCollection(profileUris) : new StringCollection(),
                    OnGetEndpointsComplete,
                    result);

                return result;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.BeginGetEndpoints");
                }
            }
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginGetEndpoints(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginGetEndpoints(discoveryUrl, null, null, null, callback, userData);
        }

        /// <summary>
        /// Waits for the response to a call to the BeginGetEndpoints method.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The available endpoints.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> EndGetEndpoints(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.EndGetEndpoints()");
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);

                var requestResult = (GetEndpointsAsyncResult)result;

                // The operation timeout is shortened to 2000 before Close and Dispose; the client
                // is not used for requests after this.
                requestResult.Client.DefaultOperationTimeout = 2000;
                requestResult.Client.Close();
                requestResult.Client.Dispose();

                return requestResult.Results;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.EndGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Called when the query response is available.
        /// </summary>
        private void OnGetEndpointsComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Discovery.OnGetEndpointsComplete()");
            }

            // Read outside the try, so Fault below can reach it.
            var requestResult = (GetEndpointsAsyncResult)result.AsyncState;

            try
            {
                NormeTra.UaBase.EndpointDescriptionCollection endpoints = null;

                requestResult.Client.EndGetEndpoints(
                    result,
                    out endpoints);

                // Profile URIs are normalized before tracing and before they reach Results, so
                // callers and SelectEndpoint see the normalized form. A null endpoints collection
                // throws here, and the error is delivered through Fault.
                foreach (NormeTra.UaBase.EndpointDescription endpoint in endpoints)
                {
                    endpoint.TransportProfileUri = TransportProfiles.NormalizeUri(endpoint.TransportProfileUri);
                }

                if (TraceClientModuleInfo.IncludeData)
                {
                    TraceBlock data = TraceClientModuleInfo.StartDataBlock();

                    TraceClientModuleInfo.Data(data, "Discovery.OnGetEndpointsComplete {");

                    foreach (NormeTra.UaBase.EndpointDescription endpoint in endpoints)
                    {
                        TraceClientModuleInfo.Data(data, "   Endpoint {");
                        TraceClientModuleInfo.Data(data, "      EndpointUrl = {0}", endpoint.EndpointUrl);
                        TraceClientModuleInfo.Data(data, "      SecurityLevel = {0}", endpoint.SecurityLevel);
                        TraceClientModuleInfo.Data(data, "      SecurityMode = {0}", endpoint.SecurityMode);
                        TraceClientModuleInfo.Data(data, "      SecurityPolicyUri = {0}", endpoint.SecurityPolicyUri);
                        TraceClientModuleInfo.Data(data, "      TransportProfileUri = {0}", endpoint.TransportProfileUri);
                        TraceClientModuleInfo.Data(data, "   }");
                    }

                    TraceClientModuleInfo.Data(data, "}");

                    TraceClientModuleInfo.EndDataBlock(data);
                }

                // Set before OperationCompleted, because EndGetEndpoints reads Results as soon as
                // the wait ends.
                requestResult.Results = endpoints;

                requestResult.OperationCompleted();
            }
            catch (Exception e)
            {
                requestResult.Fault(e);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Discovery.OnGetEndpointsComplete");
                }
            }
        }

        /// <summary>
        /// Special method to query for the available endpoints through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> ReverseGetEndpoints(string discoveryUrl)
        {
            var result = BeginReverseGetEndpoints(discoveryUrl, null, null, null, null, null, null);
            return EndReverseGetEndpoints(result);
        }

        /// <summary>
        /// Special method to query for the available endpoints through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> ReverseGetEndpoints(
            string discoveryUrl,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            var result = BeginReverseGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, null, null);
            return EndReverseGetEndpoints(result);
        }

        /// <summary>
        /// Special method to query for the available endpoints through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> ReverseGetEndpoints(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            var result = BeginReverseGetEndpoints(discoveryUrl, transportProfileUri, localeIds, profileUris, settings, null, null);
            return EndReverseGetEndpoints(result);
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris"> The list of profile uris used to filter the result.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginReverseGetEndpoints(
            string discoveryUrl,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginReverseGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, callback, userData);
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris"> The list of profile uris used to filter the result.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginReverseGetEndpoints(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.BeginGetEndpoints(DiscoveryUrl={0})", discoveryUrl);
            }
            try
            {
                if (!IsReverseConnectEnabled)
                {
                    throw new System.NotSupportedException("ReverseGetEndpoints not supported if clientUrl is not set in the constructor");
                }

                // Parsing here makes a null or malformed URL throw from Begin itself. The reverse
                // FindServers variants only detect this later on the pool thread.
                var discoveryUri = GetDiscoveryUrlFromUrl(new System.Uri(discoveryUrl), transportProfileUri);
                var requestHeader = GetRequestHeader(settings);

                var result = new ReverseGetEndpointsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Client = null,
                    DiscoveryUri = discoveryUri,
                    DiscoveryUrl = discoveryUrl,
                    TransportProfileUri = transportProfileUri,
                    LocalIds = (localeIds != null) ? new StringCollection(localeIds) : new StringCollection(),
                    ProfileIds = (profileUris != null) ? new StringCollection(profileUris) : new StringCollection(),
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings
                };

                // The client is created on a pool thread, as in the other reverse operations.
                m_threadPool.Queue(result, OnCreateClientGetEndpoints);

                return result;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.BeginGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Called when a client has been created for a reverse GetEndpoints operation.
        /// </summary>
        private void OnCreateClientGetEndpoints(object state, NormeTra.UaBase.StatusCode error)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Discovery.OnCreateClientGetEndpoints");
            }

            try
            {
                // Nothing is created or sent when the pool reports a bad status.
                if (error.IsBad())
                {
                    return;
                }

                if (state is ReverseGetEndpointsAsyncResult result)
                {
                    // Errors from creation or from the send are caught below and delivered through
                    // Fault.
                    result.Client = CreateReverseClient(result.DiscoveryUrl, result.TransportProfileUri, result.RequestSettings);

                    var requestHeader = GetRequestHeader(result.RequestSettings);

                    result.Client.BeginGetEndpoints(requestHeader, result.DiscoveryUrl, result.LocalIds, result.ProfileIds,
                        OnGetEndpointsComplete, result);
                }

            }
            catch (Exception e)
            {
                if (state is AsyncResultBase requestResult)
                {
                    requestResult.Fault(e);
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Discovery.OnCreateClientGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginReverseGetEndpoints(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginReverseGetEndpoints(discoveryUrl, null, null, null, callback, userData);
        }

        /// <summary>
        /// Waits for the response to a call to the BeginReverseGetEndpoints method.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The available endpoints.
        /// </returns>
        public List<NormeTra.UaBase.EndpointDescription> EndReverseGetEndpoints(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.EndReverseGetEndpoints()");
            }
            // The forward End method accepts this result because ReverseGetEndpointsAsyncResult
            // derives from GetEndpointsAsyncResult.
            try
            {
                // use same implementation
                return EndGetEndpoints(result);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.EndReverseGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Queries a server which is registered with one or more discovery servers for a list of the servers it knows about.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ServerOnNetwork> FindServersOnNetwork(string discoveryUrl)
        {
            System.DateTime lastCounterResetTime;

            // A starting record of 0 and a limit of 0 ask for all records. The reset time is
            // discarded by this overload.
            IAsyncResult result = BeginFindServersOnNetwork(discoveryUrl, null, 0, 0, null, null, null, null);
            return EndFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Queries a server which is registered with one or more discovery servers for a list of the servers it knows about.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="lastCounterResetTime">Indicates when the counter used to assign record identifiers was last reset.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ServerOnNetwork> FindServersOnNetwork(
            string discoveryUrl,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            out System.DateTime lastCounterResetTime)
        {
            IAsyncResult result = BeginFindServersOnNetwork(
                discoveryUrl,
                null,
                startingRecordId,
                maxRecordsToReturn,
                serverCapabilityFilter,
                settings,
                null,
                null);

            return EndFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Queries a server which is registered with one or more discovery servers for a list of the servers it knows about.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="lastCounterResetTime">Indicates when the counter used to assign record identifiers was last reset.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ServerOnNetwork> FindServersOnNetwork(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            out System.DateTime lastCounterResetTime)
        {
            IAsyncResult result = BeginFindServersOnNetwork(
                discoveryUrl,
                transportProfileUri,
                startingRecordId,
                maxRecordsToReturn,
                serverCapabilityFilter,
                settings,
                null,
                null);

            return EndFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// List of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginFindServersOnNetwork(
            string discoveryUrl,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginFindServersOnNetwork(
                discoveryUrl,
                null,
                startingRecordId,
                maxRecordsToReturn,
                serverCapabilityFilter,
                settings,
                callback,
                userData);
        }

        /// <summary>
        /// List of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginFindServersOnNetwork(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.BeginFindServersOnNetwork(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                var requestHeader = GetRequestHeader(settings);

                var client = CreateClient(discoveryUrl, transportProfileUri, settings);

                var result = new FindServersOnNetworkAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Client = client,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings
                };

                // The async result travels as the state, so OnFindServersOnNetworkComplete can
                // cast AsyncState back.
                result.Client.BeginFindServersOnNetwork(
                    requestHeader,
                    startingRecordId,
                    maxRecordsToReturn,
                    (serverCapabilityFilter != null) ? new StringCollection(serverCapabilityFilter) : new StringCollection(),
                    OnFindServersOnNetworkComplete,
                    result);

                return result;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.BeginFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// List of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginFindServersOnNetwork(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginFindServersOnNetwork(discoveryUrl, null, 0, 0, null, null, callback, userData);
        }

        /// <summary>
        /// Waits for the response to a call to the BeginFindServersOnNetwork method.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="lastCounterResetTime">Indicates when the counter used to assign record identifiers was last reset.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ServerOnNetwork> EndFindServersOnNetwork(
            IAsyncResult result,
            out System.DateTime lastCounterResetTime)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.EndFindServersOnNetwork()");
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);

                var requestResult = (FindServersOnNetworkAsyncResult)result;

                // The timeout is shortened to 2000 before Close and Dispose, as in
                // EndGetEndpoints.
                requestResult.Client.DefaultOperationTimeout = 2000;
                requestResult.Client.Close();
                requestResult.Client.Dispose();

                // Valid only after a successful wait. LastCounterResetTime keeps its default
                // DateTime until the completion handler has stored the server's value.
                lastCounterResetTime = requestResult.LastCounterResetTime;
                return requestResult.Results;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.EndFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Called when the query response is available.
        /// </summary>
        private void OnFindServersOnNetworkComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Discovery.OnFindServersOnNetworkComplete()");
            }

            var requestResult = (FindServersOnNetworkAsyncResult)result.AsyncState;

            try
            {
                System.DateTime lastCounterResetTime;
                NormeTra.UaBase.ServerOnNetworkCollection servers = null;

                requestResult.Client.EndFindServersOnNetwork(
                    result,
                    out lastCounterResetTime,
                    out servers);

                // Both values are stored before OperationCompleted, because the End method reads
                // them as soon as the wait ends.
                requestResult.LastCounterResetTime = lastCounterResetTime;
                requestResult.Results = servers;

                requestResult.OperationCompleted();
            }
            catch (Exception e)
            {
                requestResult.Fault(e);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Discovery.OnFindServersOnNetworkComplete");
                }
            }
        }

        /// <summary>
        /// Special method to queries a server which is registered with one or more discovery servers for a list of the servers it knows about through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ServerOnNetwork> ReverseFindServersOnNetwork(string discoveryUrl)
        {
            System.DateTime lastCounterResetTime;

            IAsyncResult result = BeginReverseFindServersOnNetwork(discoveryUrl, null, 0, 0, null, null, null, null);
            return EndReverseFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Special method to queries a server which is registered with one or more discovery servers for a list of the servers it knows about through reverse connect
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="lastCounterResetTime">Indicates when the counter used to assign record identifiers was last reset.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ServerOnNetwork> ReverseFindServersOnNetwork(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            out System.DateTime lastCounterResetTime)
        {
            IAsyncResult result = BeginReverseFindServersOnNetwork(
                discoveryUrl,
                transportProfileUri,
                startingRecordId,
                maxRecordsToReturn,
                serverCapabilityFilter,
                settings,
                null,
                null);

            return EndReverseFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginReverseFindServersOnNetwork(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.BeginReverseFindServersOnNetwork(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                if (!IsReverseConnectEnabled)
                {
                    throw new System.NotSupportedException("BeginReverseFindServersOnNetwork not supported if client transport listener is not initialized.");
                }

                var requestHeader = GetRequestHeader(settings);

                var result = new ReverseFindServersOnNetworkAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Client = null,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    DiscoveryUrl = discoveryUrl,
                    TransportProfileUri = transportProfileUri,
                    StartingRecordId = startingRecordId,
                    MaxRecordsToReturn = maxRecordsToReturn,
                    ServerCapabilityFilter = (serverCapabilityFilter != null) ? new StringCollection(serverCapabilityFilter) : new StringCollection()
                };

                m_threadPool.Queue(result, OnCreateClientFindServersOnNetwork);

                return result;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.BeginReverseFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginReverseFindServersOnNetwork(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginReverseFindServersOnNetwork(discoveryUrl, null, 0, 0, null, null, callback, userData);
        }

        /// <summary>
        /// Waits for the response to a call to the BeginReverseFindServersOnNetwork method.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="lastCounterResetTime">Indicates when the counter used to assign record identifiers was last reset.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public List<NormeTra.UaBase.ServerOnNetwork> EndReverseFindServersOnNetwork(
            IAsyncResult result,
            out System.DateTime lastCounterResetTime)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.EndReverseFindServersOnNetwork()");
            }
            // ReverseFindServersOnNetworkAsyncResult derives from FindServersOnNetworkAsyncResult,
            // so the forward End method handles it.
            try
            {
                // use same implementation
                return EndFindServersOnNetwork(result, out lastCounterResetTime);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.EndReverseFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Called when a client has been created for a reverse FindServersOnNetwork operation.
        /// </summary>
        private void OnCreateClientFindServersOnNetwork(object state, NormeTra.UaBase.StatusCode error)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Discovery.OnCreateClientFindServersOnNetwork");
            }

            try
            {
                if (error.IsBad())
                {
                    return;
                }

                if (state is ReverseFindServersOnNetworkAsyncResult result)
                {
                    result.Client = CreateReverseClient(result.DiscoveryUrl, result.TransportProfileUri, result.RequestSettings);

                    var requestHeader = GetRequestHeader(result.RequestSettings);

                    // The record range and capability filter were captured in Begin and are sent
                    // unchanged from the pool thread.
                    result.Client.BeginFindServersOnNetwork(requestHeader, result.StartingRecordId, result.MaxRecordsToReturn, result.ServerCapabilityFilter,
                        OnFindServersOnNetworkComplete, result);
                }

            }
            catch (Exception e)
            {
                if (state is AsyncResultBase requestResult)
                {
                    requestResult.Fault(e);
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Discovery.OnCreateClientFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Connects to an endpoint and gets a list of parameters that the endpoint supports.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The list of parameters for the endpoint.
        /// </returns>
        public NormeTra.UaBase.EndpointDescription GetMostSecureEndpoint(string discoveryUrl)
        {
            var result = BeginGetMostSecureEndpoint(discoveryUrl, null, null);
            return EndGetMostSecureEndpoint(result);
        }

        /// <summary>
        /// Connects to an endpoint and gets a list of parameters that the endpoint supports.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>
        /// The call handle.
        /// </returns>
        public IAsyncResult BeginGetMostSecureEndpoint(string discoveryUrl, AsyncCallback callback, object userData)
        {
            // The request goes to the plain GetEndpoints call with no filters, so all endpoints
            // come back and the choice is made on the client side. The returned handle is a
            // GetEndpointsAsyncResult, which EndGetMostSecureEndpoint relies on.
            return BeginGetEndpoints(discoveryUrl, null, null, null, callback, userData);
        }

        /// <summary>
        /// Connects to an endpoint and gets a list of parameters that the endpoint supports.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The parameters for the endpoint.
        /// </returns>
        public NormeTra.UaBase.EndpointDescription EndGetMostSecureEndpoint(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Discovery.GetMostSecureEndpoint()");
            }

            // The cast happens before the wait. A handle from any other Begin method throws
            // InvalidCastException here.
            GetEndpointsAsyncResult requestResult = (GetEndpointsAsyncResult)result;

            try
            {
                var endpoints = EndGetEndpoints(result);

                // Security is required, and no transport profile filter is applied. Matching uses
                // the discovery URI with its possible "/discovery" suffix, whose scheme and port
                // equal the original URL.
                return SelectEndpoint(
                    Application, 
                    requestResult.DiscoveryUri, 
                    true,
                    null,
                    endpoints);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Discovery.GetMostSecureEndpoint");
                }
            }
        }

        /// <summary>
        /// Selects an endpoint.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="useSecurity">if set to <c>true</c> [use security].</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="endpoints">The endpoints.</param>
        /// <returns>The endpoint with the best security level.</returns>
        internal static NormeTra.UaBase.EndpointDescription SelectEndpoint(
            ApplicationInstanceBase application,
            Uri discoveryUrl, 
            bool useSecurity,
            string transportProfileUri,
            List<NormeTra.UaBase.EndpointDescription> endpoints)
        {
            NormeTra.UaBase.EndpointDescription endpoint = null;
            // Starts at 0, the rank of the None policy. A later None-policy candidate therefore
            // counts as "equal" to this starting value, not as higher.
            int policyRank = 0;

            TraceStackModuleInfo.Info("Selecting URL for DiscoveryUrl={0}/UseSecurity={1}/transportProfileUri={2}",
                discoveryUrl, useSecurity, transportProfileUri);

            // get list of endpoints.
            for (var ii = 0; ii < endpoints.Count; ii++)
            {
                var candidate = endpoints[ii];

                // check for a valid security mode.
                bool match = false;

                switch (candidate.SecurityMode)
                {
                    case NormeTra.UaBase.MessageSecurityMode.None:
                    case NormeTra.UaBase.MessageSecurityMode.Sign:
                    case NormeTra.UaBase.MessageSecurityMode.SignAndEncrypt:
                    {
                        match = true;
                        break;
                    }
                }

                if (!match)
                {
                    TraceStackModuleInfo.Warning("Ignoring invalid endpoint returned from server with SecurityMode={0}", candidate.SecurityMode);
                    continue;
                }

                // check for a supported signing policy.
                match = SecurityUtils.DoesCertificateSupportSecurityPolicy(application.ApplicationCertificate, candidate.SecurityPolicyUri);

                if (!match)
                {
                    TraceStackModuleInfo.Warning("Ignoring invalid endpoint returned from server with SecurityPolicyUri={0}", candidate.SecurityPolicyUri);
                    continue;
                }

                // check for bad endpoint url.
                if (!Uri.IsWellFormedUriString(candidate.EndpointUrl, UriKind.Absolute))
                {
                    TraceStackModuleInfo.Warning("Ignoring invalid endpoint returned from server with EndpointUrl={0}", candidate.EndpointUrl);
                    continue;
                }

                // Creating a crypto provider is used as a probe. Any exception means this
                // application cannot handle the policy, and the candidate is skipped instead of
                // failing the whole selection.
                try
                {
                    // check if the crypto policy is supported
                    var settings = new CryptoProviderSettings();
                    settings.SecurityProfileUri = candidate.SecurityPolicyUri;
                    application.SecurityProvider.CreateCryptoProvider(settings);
                }
                catch (Exception)
                {
                    TraceStackModuleInfo.Warning("Ignoring endpoint with unsupported SecurityPolicyUri={0}", candidate.SecurityPolicyUri);
                    continue;
                }

                var url = new System.Uri(candidate.EndpointUrl);


                // normally the URL schemes and ports should match the original URL used for the discovery server. 
                if (url.Scheme == discoveryUrl.Scheme && url.Port == discoveryUrl.Port)
                {
                    // check for explicit request for best endpoint.
                    if (useSecurity)
                    {
                        if (candidate.SecurityMode.Equals(NormeTra.UaBase.MessageSecurityMode.None))
                        {
                            continue;
                        }
                    }
                    // check for explicit request for endpoint with no security.
                    else
                    {
                        if (!candidate.SecurityMode.Equals(NormeTra.UaBase.MessageSecurityMode.None))
                        {
                            continue;
                        }
                    }

                    int currentPolicyRank = GetPolicyRank(candidate.SecurityPolicyUri);

                    // select the first endpoint.
                    if (endpoint == null && currentPolicyRank >= 0)
                    {
                        endpoint = candidate;
                        policyRank = GetPolicyRank(candidate.SecurityPolicyUri);
                    }
                    // found a more secure policy uri
                    else if (currentPolicyRank > policyRank)
                    {
                        endpoint = candidate;
                        policyRank = currentPolicyRank;
                    }
                    // crypto policy uris are equal, check the security mode
                    else if (currentPolicyRank == policyRank)
                    {
                        // higher security mode preferred
                        if ((candidate.SecurityMode == NormeTra.UaBase.MessageSecurityMode.SignAndEncrypt) &&
                            (endpoint.SecurityMode == NormeTra.UaBase.MessageSecurityMode.Sign))
                        {
                            endpoint = candidate;
                        }
                    }
                    // crypto policy is not as secure as before, check the security level
                    else if (endpoint != null)
                    {
                        if ((candidate.SecurityLevel == endpoint.SecurityLevel) &&
                            (candidate.SecurityMode == NormeTra.UaBase.MessageSecurityMode.SignAndEncrypt) &&
                            (endpoint.SecurityMode == NormeTra.UaBase.MessageSecurityMode.Sign))
                        {
                            endpoint = candidate;
                        }
                    }
                }
            }

            // didn't find a match - default to first one.
            if (endpoint == null && endpoints.Count > 0)
            {
                endpoint = endpoints[0];
                TraceStackModuleInfo.Error("No match for DiscoveryUrl. Choosing default EndpointUrl={0}", endpoint.EndpointUrl);
            }

            // The chosen endpoint is the list's own object, so its TransportProfileUri is changed
            // in the caller's list as well.
            if (endpoint != null)
            {
                endpoint.TransportProfileUri = TransportProfiles.NormalizeUri(endpoint.TransportProfileUri);
            }

            return endpoint;
        }

        private static int GetPolicyRank(string securityPolicyUri)
        {
            // Maps a policy URI to its preference rank; higher is preferred by SelectEndpoint.
            // Matching is exact and case-sensitive on the full URI string. A null, unknown or
            // differently spelled URI returns -1. A new policy must be added here, or it will
            // never be chosen first.
            switch (securityPolicyUri)
            {
                case "http://opcfoundation.org/UA/SecurityPolicy#None":
                {
                    return 0;
                }

                case "http://opcfoundation.org/UA/SecurityPolicy#Basic128Rsa15":
                {
                    return 1;
                }

                case "http://opcfoundation.org/UA/SecurityPolicy#Basic256":
                {
                    return 2;
                }

                case "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep":
                {
                    return 3;
                }

                case "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256":
                {
                    return 4;
                }

                case "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss":
                {
                    return 5;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first endpoint that matches the template's security mode and policy exactly
        /// and passes the same validity checks. No ranking is done, and there is no fallback: when
        /// nothing matches, the result is null. The template's EndpointUrl is parsed only after a
        /// candidate passes all other checks. An unparsable template URL therefore throws only when
        /// such a candidate exists.
        /// </summary>
        internal static NormeTra.UaBase.EndpointDescription SelectEndpoint(
            ApplicationInstanceBase application,
            NormeTra.UaBase.EndpointDescription endpointTemplate,
            List<NormeTra.UaBase.EndpointDescription> endpoints)
        {
            TraceStackModuleInfo.Info(
                "Selecting URL for DiscoveryUrl={0}/SecurityProfileUri={1}/transportProfileUri={2}",
                endpointTemplate.EndpointUrl, endpointTemplate.SecurityPolicyUri, endpointTemplate.TransportProfileUri);

            // get list of endpoints.
            for (var ii = 0; ii < endpoints.Count; ii++)
            {
                var candidate = endpoints[ii];

                // check for a valid security mode.
                bool match = false;

                switch (candidate.SecurityMode)
                {
                    case NormeTra.UaBase.MessageSecurityMode.None:
                    case NormeTra.UaBase.MessageSecurityMode.Sign:
                    case NormeTra.UaBase.MessageSecurityMode.SignAndEncrypt:
                    {
                        match = true;
                        break;
                    }
                }

                if (!match)
                {
                    TraceStackModuleInfo.Warning("Ignoring invalid endpoint returned from server with SecurityMode={0}", candidate.SecurityMode);
                    continue;
                }

                // check for the requested security mode and policy.
                match = (candidate.SecurityMode == endpointTemplate.SecurityMode) && 
                         (candidate.SecurityPolicyUri == endpointTemplate.SecurityPolicyUri);

                if (!match)
                {
                    continue;
                }

                // check for a supported signing policy.
                match = SecurityUtils.DoesCertificateSupportSecurityPolicy(application.ApplicationCertificate, candidate.SecurityPolicyUri);

                if (!match)
                {
                    TraceStackModuleInfo.Warning("Ignoring invalid endpoint returned from server with SecurityPolicyUri={0}", candidate.SecurityPolicyUri);
                    continue;
                }

                // check for bad endpoint url.
                if (!Uri.IsWellFormedUriString(candidate.EndpointUrl, UriKind.Absolute))
                {
                    TraceStackModuleInfo.Warning("Ignoring invalid endpoint returned from server with EndpointUrl={0}", candidate.EndpointUrl);
                    continue;
                }

                try
                {
                    // check if the crypto policy is supported
                    var settings = new CryptoProviderSettings();
                    settings.SecurityProfileUri = candidate.SecurityPolicyUri;
                    application.SecurityProvider.CreateCryptoProvider(settings);
                }
                catch (Exception)
                {
                    TraceStackModuleInfo.Warning("Ignoring endpoint with unsupported SecurityPolicyUri={0}", candidate.SecurityPolicyUri);
                    continue;
                }

                var templateUrl = new System.Uri(endpointTemplate.EndpointUrl);
                var candidateUrl = new System.Uri(candidate.EndpointUrl);

                // normally the URL schemes and ports should match the original URL used for the discovery server. 
                if (candidateUrl.Scheme != templateUrl.Scheme || candidateUrl.Port != templateUrl.Port)
                {
                    continue;
                }

                // The candidate is modified in place in the caller's list before it is returned.
                candidate.TransportProfileUri = TransportProfiles.NormalizeUri(candidate.TransportProfileUri);

                return candidate;
            }

            return null;
        }        

        /// <summary>
        /// Gets the endpoint configuration based on the request settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The endpoint configuration.</returns>
        private EndpointConfiguration GetEndpointConfiguration(RequestSettings settings)
        {
            // The application's default endpoint configuration is the base. Only the operation
            // timeout is replaced, by SecureChannelTimeout, so the channel gets the longer limit
            // while requests carry the shorter TimeoutHint.
            var configuration = new EndpointConfiguration(Application.DefaultEndpointConfiguration);
            configuration.OperationTimeout = SecureChannelTimeout;
            return configuration;
        }

        /// <summary>
        /// Gets the discovery URL from the specified URL.
        /// </summary>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <returns>The discovery URL.</returns>
        private System.Uri GetDiscoveryUrlFromUrl(System.Uri endpointUrl, string transportProfileUri)
        {
            // The discovery path is only considered when no transport profile is given or one of
            // the two SOAP/HTTP profiles is requested. For any other profile, the URL is used
            // exactly as passed.
            var    useProfilePath = string.IsNullOrEmpty(transportProfileUri) || 
                 (transportProfileUri  == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml") ||
                 (transportProfileUri  == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary");

            if(!useProfilePath) 
            {
                return endpointUrl;
            }

            // always append path for http and net.tcp schemes.
            var  urlBuilder = new System.UriBuilder(endpointUrl);
            string scheme = urlBuilder.Scheme;

            if (scheme == "http" || 
                scheme == "net.pipe" ||
                scheme == "net.tcp")
            {
                if (!endpointUrl.PathAndQuery.EndsWith("/discovery"))
                {
                    if (!endpointUrl.PathAndQuery.EndsWith("/"))
                    {
                        urlBuilder.Path += "/";
                    }

                    urlBuilder.Path += "discovery";
                }
            }

            return urlBuilder.Uri;
        }

        private RequestHeader GetRequestHeader(RequestSettings settings)
        {
            if (settings == null)
            {
                settings = DefaultRequestSettings;
            }

            RequestHeader requestHeader = new RequestHeader();
            requestHeader.Timestamp = DateTime.UtcNow;
            requestHeader.ReturnDiagnostics = (uint)settings.DiagnosticsMasks;
            // OperationTimeout is cast to uint here, so a negative setting wraps around. For
            // example, -1 becomes 4294967295, which the check below then reduces to
            // SecureChannelTimeout.
            requestHeader.TimeoutHint = (uint)settings.OperationTimeout;

            // The hint never exceeds SecureChannelTimeout. With the defaults from Initialize, an
            // OperationTimeout of 30000 stays 30000, while 300000 is cut to 120000. Each Begin
            // method casts the hint back to int for its async result, and that cast stays in range
            // because of this limit, provided SecureChannelTimeout is not negative.
            if (requestHeader.TimeoutHint > SecureChannelTimeout)
            {
                requestHeader.TimeoutHint = (uint)SecureChannelTimeout;
            }

            return requestHeader;
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// The list of available servers returned by the discovery server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The list of available servers returned by the discovery server.
        /// </returns>
        public System.Threading.Tasks.Task<List<ApplicationDescription>> FindServersAsync(string discoveryUrl, List<string> localeIds, List<string> applicationUris, RequestSettings settings)
        {
            return FindServersAsync(discoveryUrl, null, localeIds, applicationUris, settings);
        }

        /// <summary>
        /// The list of available servers returned by the discovery server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The list of available servers returned by the discovery server.
        /// </returns>
        public System.Threading.Tasks.Task<List<ApplicationDescription>> FindServersAsync(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings)
        {
            // FromAsync supplies the callback and a null state, so UserData is never used on this
            // path.
            return System.Threading.Tasks.Task.Factory.FromAsync(
                (c, o) => BeginFindServers(discoveryUrl, transportProfileUri, localeIds, applicationUris, settings, c, o),
                        EndFindServers, null);
        }

        /// <summary>
        /// List of available servers returned by the discovery server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<ApplicationDescription>> FindServersAsync(string discoveryUrl)
        {
            return FindServersAsync(discoveryUrl, null, null, null);
        }

        /// <summary>
        /// Special list of available servers returned by the discovery server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="applicationUris">The applicationUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The list of available servers returned by the discovery server.
        /// </returns>
        public System.Threading.Tasks.Task<List<ApplicationDescription>> ReverseFindServersAsync(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings)
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(
                (c, o) => BeginReverseFindServers(discoveryUrl, transportProfileUri, localeIds, applicationUris, settings, c, o),
                EndReverseFindServers, null);
        }

        /// <summary>
        /// Special list of available servers returned by the discovery server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<ApplicationDescription>> ReverseFindServersAsync(string discoveryUrl)
        {
            return ReverseFindServersAsync(discoveryUrl, null, null, null, null);
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<EndpointDescription>> GetEndpointsAsync(
            string discoveryUrl,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            return GetEndpointsAsync(discoveryUrl, null, localeIds, profileUris, settings);
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<EndpointDescription>> GetEndpointsAsync(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(
                (c, o) => BeginGetEndpoints(discoveryUrl, transportProfileUri, localeIds, profileUris, settings, c, o),
                EndGetEndpoints, null);
        }

        /// <summary>
        /// The list of available endpoints for the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<EndpointDescription>> GetEndpointsAsync(string discoveryUrl)
        {
            return GetEndpointsAsync(discoveryUrl, null, null, null);
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<EndpointDescription>> ReverseGetEndpointsAsync(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(
                (c, o) => BeginReverseGetEndpoints(discoveryUrl, transportProfileUri, localeIds, profileUris, settings, c, o),
                EndReverseGetEndpoints, null);
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="localeIds">The locales used to search for the server.</param>
        /// <param name="profileUris">The profileUris.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<EndpointDescription>> ReverseGetEndpointsAsync(
            string discoveryUrl,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            return ReverseGetEndpointsAsync(discoveryUrl, null, localeIds, profileUris, settings);
        }

        /// <summary>
        /// Special list of available endpoints for the server through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<List<EndpointDescription>> ReverseGetEndpointsAsync(string discoveryUrl)
        {
            return ReverseGetEndpointsAsync(discoveryUrl, null, null, null);
        }
        /// <summary>
        /// Queries a server which is registered with one or more discovery servers for a list of the servers it knows about.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<FindServersOnNetworkResult> FindServersOnNetworkAsync(
            string discoveryUrl,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings)
        {
            return FindServersOnNetworkAsync(discoveryUrl, null, startingRecordId, maxRecordsToReturn, serverCapabilityFilter, settings);
        }

        /// <summary>
        /// Queries a server which is registered with one or more discovery servers for a list of the servers it knows about.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<FindServersOnNetworkResult> FindServersOnNetworkAsync(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings)
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(
                (c, o) => BeginFindServersOnNetwork(discoveryUrl, transportProfileUri, startingRecordId, maxRecordsToReturn, serverCapabilityFilter, settings, c, o),
                (System.IAsyncResult ar) =>
                {
                    System.DateTime lastCounterResetTime;
                    // The out parameter cannot cross a Task boundary, so the reset time is packed
                    // together with the servers into one result object.
                    var v = EndFindServersOnNetwork(ar, out lastCounterResetTime);
                    return new FindServersOnNetworkResult() { Servers = v, LastCounterResetTime = lastCounterResetTime };
                }
            , null);
        }

        /// <summary>
        /// Queries a server which is registered with one or more discovery servers for a list of the servers it knows about.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<FindServersOnNetworkResult> FindServersOnNetworkAsync(string discoveryUrl)
        {
            return FindServersOnNetworkAsync(discoveryUrl, null, 0, 0, null, null);
        }

        /// <summary>
        /// Special method to queries a server which is registered with one or more discovery servers for a list of the servers it knows about through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <param name="transportProfileUri">The URI of the transport profile to use.</param>
        /// <param name="startingRecordId">Specifies the first record to return.</param>
        /// <param name="maxRecordsToReturn">Indicates the maximum number of records to return</br>Specify 0 to indicate that all records should be returned.</param>
        /// <param name="serverCapabilityFilter">The serverCapabilityFilter.</param>
        /// <param name="settings">The settings for the opening request.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<FindServersOnNetworkResult> ReverseFindServersOnNetworkAsync(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings)
        {
            return System.Threading.Tasks.Task.Factory.FromAsync(
                (c, o) => BeginReverseFindServersOnNetwork(discoveryUrl, transportProfileUri, startingRecordId, maxRecordsToReturn, serverCapabilityFilter, settings, c, o),
                (System.IAsyncResult ar) =>
                {
                    System.DateTime lastCounterResetTime;
                    // Same packing for the reverse variant.
                    var v = EndReverseFindServersOnNetwork(ar, out lastCounterResetTime);
                    return new FindServersOnNetworkResult() { Servers = v, LastCounterResetTime = lastCounterResetTime };
                }
            , null);
        }

        /// <summary>
        /// Special method to queries a server which is registered with one or more discovery servers for a list of the servers it knows about through reverse connect.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The available servers.
        /// </returns>
        public System.Threading.Tasks.Task<FindServersOnNetworkResult> ReverseFindServersOnNetworkAsync(string discoveryUrl)
        {
            return ReverseFindServersOnNetworkAsync(discoveryUrl, null, 0, 0, null, null);
        }

        /// <summary>
        /// Connects to an endpoint and gets a list of parameters that the endpoint supports.
        /// </summary>
        /// <param name="discoveryUrl">The discovery <see cref="System.Uri">URL</see> of the server.</param>
        /// <returns>
        /// The list of parameters for the endpoint.
        /// </returns>
        public System.Threading.Tasks.Task<EndpointDescription> GetMostSecureEndpointAsync(string discoveryUrl)
        {
            // The task completes through EndGetMostSecureEndpoint, which waits for the
            // GetEndpoints call and then runs the selection on the returned list.
            return System.Threading.Tasks.Task.Factory.FromAsync<string, EndpointDescription>(
                new Func<string, System.AsyncCallback, object, System.IAsyncResult>(BeginGetMostSecureEndpoint),
                new Func<System.IAsyncResult, EndpointDescription>(EndGetMostSecureEndpoint),
                discoveryUrl, null);
        }

        /// <summary>
        /// Carries the per-call client from Begin to End. The End method closes and disposes the
        /// client, so it is never shared between calls.
        /// </summary>
        private class FindServersAsyncResult : AsyncResultBase
        {
            public FindServersAsyncResult(System.AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public DiscoveryClient Client { get; set; }
            public RequestSettings RequestSettings { get; set; }
            public List<ApplicationDescription> Results { get; set; }
        }

        /// <summary>
        /// Derives from the forward result, so the forward completion handler and End method accept
        /// it. It also holds the request arguments needed to create the client later on the pool
        /// thread.
        /// </summary>
        private class ReverseFindServersAsyncResult : FindServersAsyncResult
        {
            public ReverseFindServersAsyncResult(System.AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
                // empty
            }

            public string DiscoveryUrl { get; set; }
            public string TransportProfileUri { get; set; }
            public StringCollection LocaleIds { get; set; }
            public StringCollection ApplicationUris { get; set; }
        }

        /// <summary>
        /// DiscoveryUri is kept so EndGetMostSecureEndpoint can compare endpoint schemes and ports
        /// against the URL that was actually contacted.
        /// </summary>
        private class GetEndpointsAsyncResult : AsyncResultBase
        {
            public GetEndpointsAsyncResult(System.AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public DiscoveryClient Client { get; set; }
            public RequestSettings RequestSettings { get; set; }
            public System.Uri DiscoveryUri { get; set; }
            public List<EndpointDescription> Results { get; set; }
        }

        /// <summary>
        /// Holds the deferred request arguments; LocalIds and ProfileIds are sent as the locale and
        /// profile filters.
        /// </summary>
        private class ReverseGetEndpointsAsyncResult : GetEndpointsAsyncResult
        {
            public ReverseGetEndpointsAsyncResult(System.AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
                // empty
            }

            public string DiscoveryUrl { get; set; }
            public string TransportProfileUri { get; set; }
            public StringCollection LocalIds { get; set; }
            public StringCollection ProfileIds { get; set; }
        }

        /// <summary>
        /// LastCounterResetTime is filled by the completion handler and read by the End method.
        /// </summary>
        private class FindServersOnNetworkAsyncResult : AsyncResultBase
        {
            public FindServersOnNetworkAsyncResult(System.AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public DiscoveryClient Client { get; set; }
            public RequestSettings RequestSettings { get; set; }
            public System.DateTime LastCounterResetTime { get; set; }
            public List<ServerOnNetwork> Results { get; set; }
        }

        /// <summary>
        /// Captures the record range and filter in Begin, because the request is only sent after
        /// the reverse client exists.
        /// </summary>
        private class ReverseFindServersOnNetworkAsyncResult : FindServersOnNetworkAsyncResult
        {
            public ReverseFindServersOnNetworkAsyncResult(System.AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
                // empty
            }

            public string DiscoveryUrl { get; set; }
            public string TransportProfileUri { get; set; }
            public uint StartingRecordId { get; set; }
            public uint MaxRecordsToReturn { get; set; }
            public StringCollection ServerCapabilityFilter { get; set; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Null or empty means reverse connect is disabled.
        /// </summary>
        private string m_clientListeningUrl;
        private IncomingReverseConnectionGroup m_connectionGroup;
        /// <summary>
        /// Either the application's pool or one created in Initialize. Only the latter is disposed
        /// by this instance.
        /// </summary>
        private ApplicationThreadPool m_threadPool;
        #endregion
    }
}
