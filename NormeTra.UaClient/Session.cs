using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaClient
{
	/// <summary>
	/// Represents a communication session with a server.
	/// </summary>
	public partial class Session : IServiceClient, IDisposable, IMapperContext
	{
		#region Class members

		/// <summary>
		/// Guards m_publishRequests, at least while Dispose enumerates it.
		/// </summary>
		private readonly object m_lock = new object();

		private readonly Dictionary<uint, PublishAsyncResult> m_publishRequests;
		private readonly Dictionary<uint, Subscription> m_subscriptions;
		private readonly ApplicationThreadPool m_threadPool;
		private readonly JobQueue<QueuePublishReponse> m_publishQueue;
		private State m_state;
		/// <summary>
		/// Source of request handles, kept at 1000000 or above after the first assignment.
		/// </summary>
		private int m_requestCounter;
		private NodeId m_sessionId;
		private NodeId m_authenticationToken;
		private double m_revisedSessionTimeout;
		private byte[] m_serverNonce;
		private ICertificate m_serverCertificate;
		private ICertificate[] m_serverCertificateChain;
		private EndpointDescriptionCollection m_serverEndpoints;
		private SignedSoftwareCertificateCollection m_serverSoftwareCertificates;
		private NamespaceTable m_currentNamespaceTable;
		private uint m_maxRequestMessageSize;
		private SessionClient m_session;
		private Timer m_watchdogTimer;
		private bool m_watchdogReadPending;
		private long m_watchdogReadTime;
		private int m_watchdogsFailedCount;
		private bool m_onReconnectCycleInProgress;
		private Timer m_reconnectTimer;
		private Timer m_recreateSubscriptionsTimer;
		private Timer m_serverShutDownTimer;
		private AsyncResultBase m_currentReconnectRequest;
		/// <summary>
		/// Incremented once per connect attempt so that results of superseded attempts can be
		/// recognised.
		/// </summary>
		private int m_connectCounter;
		private ServerState m_lastServerState;
		private bool m_connectedOnce;
		private int m_maxPublishCount;
		private int m_setPointPublishCount;
		private int m_maxPublishDecrement;
		private string m_requestedAddress;
		protected string m_clientListeningUrl;
		protected IncomingReverseConnectionGroup m_connectionGroup;
		#endregion

		#region IServiceClient

		/// <inheritdoc/>
		string IServiceClient.ClientId => SessionId?.ToString();

		/// <inheritdoc/>
		IList<string> IServiceClient.NamespaceUris => NamespaceUris;

		/// <inheritdoc/>
		async Task<IServiceResponse> IServiceClient.RequestAsync(IServiceRequest request, System.Threading.CancellationToken token)
		{
			if (request == null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			// check that the session is valid.
			CheckSessionState(State.Connected);

			// initialize the request header.
			UpdateRequestHeader(request);

			// invoke the service with the cancellation token.
			if (!token.CanBeCanceled)
			{
				// A token that can never be cancelled needs no cancel request, so the registration
				// and Task.Run setup is skipped.
				return await m_session.RequestAsync(request).ConfigureAwait(false);
			}

			// check the token for cancellation.
			token.ThrowIfCancellationRequested();

			// The CancellationToken.Register function can't support asynchronous code, so wrap an asynchronous call
			// in a synchronous call and use Task.Run to "convert" it into an asynchronous call that can be run from the token
			uint requestHandle = request.RequestHeader.RequestHandle;
			// The token callback must be synchronous, so it only starts a task and returns. The
			// cancel request carries the handle captured above, which UpdateRequestHeader has
			// already assigned to the original request.
			Action syncCancel = () => Task.Run(async () =>
			{
				// a fire and forget CancelRequest.
				var cancelRequest = new CancelRequest { RequestHandle = requestHandle };

				// Nobody awaits this task, so any failure of the cancel request is swallowed here
				// rather than going unobserved.
				try
				{
					// send the cancellation request.
					UpdateRequestHeader(cancelRequest);
					await m_session.RequestAsync(cancelRequest).ConfigureAwait(false);
				}
				catch
				{
				}
			});

			// Start an asynchronous call to the server that will cancelled by by the 'Action' above
			var requestAsyncTask = m_session.RequestAsync(request);

			// Disposing the registration once the request finishes means no CancelRequest is sent
			// for a request that has already completed. If the token is cancelled between the
			// check above and this call, Register runs the callback at once on this thread.
			using (var registration = token.Register(syncCancel))
			{
				// Only BadRequestCancelledByClient seen while this token is cancelled becomes
				// OperationCanceledException. The same status code without a cancelled token, and
				// all other faults, propagate unchanged.
				try
				{
					// wait for completion or cancellation.
					return await requestAsyncTask.ConfigureAwait(false);
				}
				catch (StatusException e) when (e.StatusCode.Code == StatusCodes.BadRequestCancelledByClient && token.IsCancellationRequested)
				{
					// translate BadRequestCancelledByClient to OperationCanceledException.
					throw new OperationCanceledException("The request was canceled by the client.", e, token);
				}
			}
		}

		/// <inheritdoc/>
		RequestSettings IServiceClient.ReviseRequestSettings(RequestSettings requestSettings, OperationLimits.OperationType serviceType)
		{
			return ReviseRequestSettings(requestSettings, serviceType);
		}

		/// <summary>
		/// Updates the request header using values from the service request or a copy of it default values.
		/// </summary>
		private void UpdateRequestHeader(IServiceRequest request)
		{
			// copy reference to the current header object so it can't changed.
			RequestHeader requestHeader = request.RequestHeader;

			// check if header current attached.
			if (requestHeader == null)
			{
				// Defaults apply only when the request has no header. A header the caller attached
				// keeps its own diagnostics and timeout, except for the clamping below.
				RequestSettings settings = DefaultRequestSettings;

				// The header gets the current authentication token. The timeout hint is the
				// default OperationTimeout, which is 30000 ms unless configured.
				requestHeader = new RequestHeader {
					AuthenticationToken = m_authenticationToken,
					ReturnDiagnostics = (uint)settings.DiagnosticsMasks,
					TimeoutHint = (uint)settings.OperationTimeout
				};

				request.RequestHeader = requestHeader;
			}

			// decide if a new message is required.
			if (requestHeader.RequestHandle == 0)
			{
				// A handle of zero means none has been assigned yet, so a caller-chosen nonzero
				// handle is kept as is. Every handle assigned here is at least 1000000. For
				// example, a returned value of 1 is raised to 1000000, and the counter is reset so
				// later handles continue above it.
				int requestId = Utils.IncrementIdentifier(ref m_requestCounter);

				// request handles start at 1000000.
				if (requestId < 1000000)
				{
					m_requestCounter = requestId = 1000000;
				}

				// The cast cannot change the sign because requestId is at least 1000000 at this
				// point.
				requestHeader.RequestHandle = (uint)requestId;
			}

			// The timeout hint never exceeds the secure channel timeout. For example, the 600000
			// ms debugger timeout becomes 120000 if SecureChannelTimeout is 120000.
			if (requestHeader.TimeoutHint > SecureChannelTimeout)
			{
				requestHeader.TimeoutHint = (uint)SecureChannelTimeout;
			}
			// A header the caller supplied without a token still gets the session's current token.
			if (NodeId.IsNull(requestHeader.AuthenticationToken))
			{
				requestHeader.AuthenticationToken = m_authenticationToken;
			}
		}
		#endregion

		#region Constructors, Destructor, Initialization

		/// <summary>
		/// Initializes the session using a client configuration.
		/// </summary>
		[Obsolete("Use Session(ApplicationInstanceBase application) instead")]
		public Session() : this(ApplicationInstanceBase.Default)
		{
		}

		/// <summary>
		/// Initializes the session with the ListeningUrl parameter for reverse connect
		/// </summary>
		/// <remarks>
		/// <param name="application">The UA application that owns the session.</param>
		/// <param name="clientListeningUrl"> Url of client for ReverseConnect</param>
		/// </remarks>
		public Session(ApplicationInstanceBase application, string clientListeningUrl):this(application)
		{
			// The chained constructor has already run at this point, so the application is started
			// even when this validation throws. An empty string is rejected like null, and the
			// parameter name reported is "clientUrl".
			if (string.IsNullOrEmpty(clientListeningUrl))
			{
				throw new ArgumentNullException("clientUrl");
			}
			if (!Uri.IsWellFormedUriString(clientListeningUrl, UriKind.RelativeOrAbsolute))
			{
				throw new ArgumentException("Invalid client url " + clientListeningUrl, "clientUrl");
			}

			m_clientListeningUrl = clientListeningUrl;
			// Make sure the protocol handler is initialized
			ReverseConnectManager.InitializeTransportListener(m_clientListeningUrl);
		}

		/// <summary>
		/// Initializes the session.
		/// </summary>
		/// <param name="application">The UA application that owns the session.</param>
		public Session(ApplicationInstanceBase application)
		{
			if (application == null)
			{
				throw new ArgumentNullException(nameof(application));
			}

			Application = application;

			// A session cannot run without a started application, so the constructor starts it
			// when needed.
			if (!Application.IsStarted)
			{
				Application.Start(null, null);
			}

			// Missing configuration sections fall back to default settings objects, so zero values
			// below select built-in defaults.
			var configSettings = Application.GetConfigurationExtension<ClientSettings>(true, null);

			if (configSettings == null)
			{
				configSettings = new ClientSettings();
			}

			TransportSettings configTransport = Application.GetConfigurationExtension<TransportSettings>(true, null);

			if (configTransport == null)
			{
				configTransport = new TransportSettings();
			}

			// default request settings.
			DefaultRequestSettings = new RequestSettings {
				DiagnosticsMasks = (DiagnosticsMasks)configSettings.DiagnosticsMasks,
				OperationTimeout = (configSettings.RequestTimeout != 0)?(int)configSettings.RequestTimeout:30000,
				RequestId = 0,
				MaxOperationsPerRequest = (configSettings.MaxOperationsPerRequest != 0)?configSettings.MaxOperationsPerRequest : ((configTransport.MaxArrayLength != 0)?configTransport.MaxArrayLength : ushort.MaxValue),
			};

			// default secure channel lifetime.
			SecureChannelLifetime = Application.DefaultEndpointConfiguration.ChannelLifetime;
			// This value later caps the TimeoutHint of every request header.
			SecureChannelTimeout = Application.DefaultEndpointConfiguration.OperationTimeout;

			// default session timeout.
			SessionTimeout = (configSettings.SessionTimeout != 0)?(int)configSettings.SessionTimeout:600000;
			// A zero in the configuration selects 5000 ms for the watchdog cycle and 10000 ms for
			// the watchdog timeout.
			WatchdogCycleTime = (configSettings.WatchdogCycleTime != 0)?configSettings.WatchdogCycleTime:5000;
			WatchdogTimeout = (configSettings.WatchdogTimeout != 0)?configSettings.WatchdogTimeout:10000;

			// default reconnect properties.
			AutomaticReconnect = configSettings.AutomaticReconnect;
			RetryInitialConnect = (configSettings.RetryInitialConnect) ? RetryInitialConnect.Yes : RetryInitialConnect.No;
			// A configured delay is raised to at least 1000 ms, and zero selects 10000 ms. For
			// example, 500 becomes 1000.
			ReconnectDelay = (configSettings.ReconnectDelay != 0)?Math.Max(configSettings.ReconnectDelay,1000):10000;
			// This must follow the line above because it halves the already revised delay. For
			// example, a configured delay of 0 gives a delay of 10000 and a timeout of 5000, and a
			// delay of 500 gives a delay of 1000 and a timeout of 500.
			ReconnectTimeout = (configSettings.ReconnectTimeout != 0)?configSettings.ReconnectTimeout:ReconnectDelay/2;
			ReconnectCreateSubscriptionsDelay = configSettings.ReconnectCreateSubscriptionsDelay;
			// The initial limit on outstanding publish requests.
			m_maxPublishCount = 100;
			ConnectionStatus = ServerConnectionStatus.Disconnected;
			DefaultTimestampToReturn = TimestampsToReturn.Both;

			// Both dictionaries exist from construction on, so the count properties and Dispose
			// can use them before any connect.
			m_publishRequests = new Dictionary<uint, PublishAsyncResult>();
			m_subscriptions = new Dictionary<uint, Subscription>();

			// This overrides the configured OperationTimeout. UpdateRequestHeader still caps each
			// request at SecureChannelTimeout.
			if (System.Diagnostics.Debugger.IsAttached)
			{
				// allow very long retries when debugging.
				DefaultRequestSettings.OperationTimeout = 600000;
			}

			// use the session scoped thread pool if specified, otherwise create one
			m_threadPool = Application.ThreadPool;
			// A private pool is created only when the application provides none. Dispose relies on
			// this to decide which pool it owns.
			if (m_threadPool == null)
			{
				uint minThreads = 10;
				uint maxRequests = 10000;
				ThreadPoolSettings settings = Application.GetConfigurationExtension<ThreadPoolSettings>(true, null);
				if (settings != null) {
					// A configured value is raised to at least 10 threads and at least 100
					// requests. Zero keeps the defaults of 10 and 10000.
					minThreads = (settings.MinThreadCount != 0) ? Math.Max(settings.MinThreadCount, 10u) : minThreads;
					maxRequests = (settings.MaxRequestCount != 0) ? Math.Max(settings.MaxRequestCount, 100u) : maxRequests;
				}
				maxRequests = Math.Max(maxRequests, 10u);
				m_threadPool = new ApplicationThreadPool((int)minThreads, (int)maxRequests);
				m_threadPool.PoolName = Application.ApplicationName;
			}

			// Publish responses are processed on the same pool as the session's other work.
			m_publishQueue = new JobQueue<QueuePublishReponse>(m_threadPool);

			// caches the server side reflection data
			Cache = new CacheManager(this);
			// These managers receive this session, so they are created last, once all session
			// fields are set.
			Model = new ModelManager(this);
		}

		/// <summary>
		/// Releases the resources used by the session.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Releases the timers, the connection, the pending publish requests and the own thread pool.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Repeated calls do nothing once the state is Disposed. The state becomes Disposed
			// even when disposing is false.
			if (m_state != State.Disposed)
			{
				if (disposing)
				{
					// Each field is cleared before its object is disposed, so later reads find
					// null rather than a disposed object.
					Timer watchdogTimer = m_watchdogTimer;
					m_watchdogTimer = null;
					watchdogTimer?.Dispose();

					Timer reconnectTimer = m_reconnectTimer;
					m_reconnectTimer = null;
					reconnectTimer?.Dispose();

					// With m_session cleared, MessageContext, NamespaceUris, ServerUris and
					// Factory return null.
					SessionClient session = m_session;
					m_session = null;
					session?.Dispose();

					// Outstanding publish requests are disposed under m_lock but stay in the
					// dictionary, so PublishRequestCount is unchanged.
					lock (m_lock)
					{
						if (m_publishRequests != null)
						{
							foreach (KeyValuePair<uint, PublishAsyncResult> publishRequest in m_publishRequests)
							{
								publishRequest.Value.Dispose();
							}
						}
					}

					// only dispose the thread pool if it is not shared with the application.
					ApplicationThreadPool threadPool = m_threadPool;
					if (threadPool != null)
					{
						// A pool taken from the application is shared and is left running. Only
						// the pool created in the constructor is disposed.
						if (Application == null || threadPool != Application.ThreadPool)
						{
							threadPool.Dispose();
						}
					}

					Model.Dispose();
				}

				m_state = State.Disposed;
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// The application instance that owns the session.
		/// </summary>
		public ApplicationInstanceBase Application { get; protected set; }

		/// <summary>
		/// Gets the identifier assigned by the server for the session.
		/// </summary>
		public NodeId SessionId => m_sessionId;

		/// <summary>
		/// Gets the cache manager.
		/// </summary>
		/// <value>The cache.</value>
		public CacheManager Cache { get; private set; }

		/// <summary>
		/// Gets the model manager.
		/// </summary>
		/// <value>The model manager.</value>
		public ModelManager Model { get; private set; }

		/// <summary>
		/// Gets or sets the user data associated with the session.
		/// </summary>
		public object UserData { get; set; }

		/// <summary>
		/// The default settings to use for requests.
		/// </summary>
		public RequestSettings DefaultRequestSettings { get; set; }

		/// <summary>
		/// The operation limits available on the server.
		/// </summary>
		public OperationLimits ServerOperationLimits { get; internal set; }

		/// <summary>
		/// Gets or sets the name to use when creating a new session.
		/// </summary>
		public string SessionName { get; set; }

		/// <summary>
		/// The user identity to use when creating a session.
		/// </summary>
		public UserIdentity UserIdentity { get; set; }

		/// <summary>
		/// The preferred locales to use when creating a session.
		/// </summary>
		public IList<string> PreferredLocales { get; set; }

		/// <summary>
		/// The maximum lifetime for the secure channel.
		/// </summary>
		public int SecureChannelLifetime { get; set; }

		/// <summary>
		/// The timeout used for requests on the secure channel.
		/// </summary>
		public int SecureChannelTimeout { get; set; }

		/// <summary>
		/// The timeout to use for the session.
		/// </summary>
		public int SessionTimeout { get; set; }

		/// <summary>
		/// The revised session timeout on server side.
		/// </summary>
		public double RevicedSessionTimeout => m_revisedSessionTimeout;

		/// <summary>
		/// The time between Read requests while the watchdog is running.
		/// </summary>
		public uint WatchdogCycleTime { get; set; }

		/// <summary>
		/// The time to wait before trying to reconnect after a communication error.
		/// </summary>
		public uint WatchdogTimeout { get; set; }

		/// <summary>
		/// Whether the session should automatically reconnect to a server after receiving a communication error.
		/// </summary>
		public bool AutomaticReconnect { get; set; }

		/// <summary>
		/// Whether the client should retry the initial connect when the connect fails.
		/// </summary>
		public RetryInitialConnect RetryInitialConnect { get; set; }

		/// <summary>
		/// The delay between successful reconnect requests.
		/// </summary>
		public uint ReconnectDelay { get; set; }

		/// <summary>
		/// The maximume delay between attempts to reestablish connection with the server.
		/// </summary>
		public uint ReconnectTimeout { get; set; }

		/// <summary>
		/// The delay between successful reconnect with the server and re-create the subscription.
		/// </summary>
		public uint ReconnectCreateSubscriptionsDelay { get; set; }

		/// <summary>
		/// The number of additional publish requests that should be sent when the number of unprocessed
		/// publish responses falls to zero.
		/// </summary>
		public uint PublishPipelineDepth { get; set; }

		/// <summary>
		/// If greater than 0 the stack will automatically timeout outstanding PublishRequests and resend new ones.
		/// </summary>
		public int PublishTimeout { get; set; }

		/// <summary>
		/// Whether the hostname and port of the discovery URL used in the connect should replace the hostname and port
		/// of the endpoint URL before the connect is made.
		/// </summary>
		public bool UseDnsNameAndPortFromDiscoveryUrl { get; set; }

		/// <summary>
		/// Whether the user identity certificate must be validated before it is submitted to the server.
		/// </summary>
		public bool DisableEndpointValidation { get; set; }

		/// <summary>
		/// Whether the user may submit credentials over an unsecure channel. This should not be allowed to prevent passwords going across the net.
		/// Do not use in a production environment, the server will not accept the connection.
		/// </summary>
		public bool AllowInsecureCredentials { get; set; }

		/// <summary>
		/// The endpoint used to connect to the server.
		/// </summary>
		public EndpointDescription EndpointDescription { get; set; }

		/// <summary>
		/// The connection status with the server.
		/// </summary>
		public ServerConnectionStatus ConnectionStatus { get; private set; }

		/// <summary>
		/// The alternate endpoints to use if a communication error occurs.
		/// </summary>
		public IList<string> AlternativeEndpointUrls { get; set; }

		/// <summary>
		/// The default value of the timestamps to return on service calls.
		/// </summary>
		public TimestampsToReturn DefaultTimestampToReturn { get; set; }

		/// <summary>
		/// The address used to connect to the server.
		/// </summary>
		public string RequestedAddress => m_requestedAddress;

		/// <summary>
		/// The message context to use with the session.
		/// </summary>
		public MessageContext MessageContext => m_session?.MessageContext;

		/// <summary>
		/// The namespace uris known by the client.
		/// </summary>
		public NamespaceTable NamespaceUris => m_session?.MessageContext?.NamespaceUris;

		/// <summary>
		/// The server uris known by the client.
		/// </summary>
		public StringTable ServerUris => m_session?.MessageContext?.ServerUris;

		/// <summary>
		/// The encodeable type factory to use with the session.
		/// </summary>
		public EncodeableFactory Factory => m_session?.MessageContext?.Factory;
		
		/// <summary>
		/// Gets the SessionClient which is the connection to the server.
		/// </summary>
		protected SessionClient InternalSession => m_session;

		/// <summary>
		/// Gets the number of Subscriptions.
		/// </summary>
		/// <value>The number of Subscriptions.</value>
		public int SubscriptionCount => m_subscriptions?.Count ?? 0;

		/// <summary>
		/// Gets a copy of the Subscriptions.
		/// </summary>
		/// <value>The Subscriptions.</value>
		public List<Subscription> Subscriptions => new List<Subscription>(m_subscriptions.Values);

		/// <summary>
		/// Gets the number of publish requests.
		/// </summary>
		public int PublishRequestCount => m_publishRequests?.Count ?? 0;
		#endregion

		#region IReverseConnect

		/// <summary>
		/// A flag indicating whether the session/client has enabled reverseconnect
		/// </summary>
		private bool IsReverseConnectEnabled => !string.IsNullOrEmpty(m_clientListeningUrl);

		/// <summary>
		/// Gets the ReverseConnectManager.
		/// </summary>
		protected ReverseConnectManager ReverseConnectManager => Application.ReverseConnectManager;

		/// <summary>
		/// Gets and sets the client listening Url for the client for ReverseConnect
		/// </summary>
		public string ClientListeningUrl
		{
			get
			{
				return m_clientListeningUrl;
			}
			set
			{
				// Null is accepted and turns reverse connect off. A non-null value must be a
				// well-formed URI, and the listener is initialized only after the field is set.
				if (value != null && !Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute))
				{
					throw new ArgumentException("Invalid client url " + value, "ClientUrl");
				}
				m_clientListeningUrl = value;
				if (value != null)
				{
					ReverseConnectManager.InitializeTransportListener(value);
				}
			}
		}
		#endregion

		#region Event Receivers

		/// <summary>
		/// Raised when the connection status with the server changes.
		/// </summary>
		public event ServerConnectionStatusUpdateEventHandler ConnectionStatusUpdate;

		/// <summary>
		/// A value to assign an endpoint to the session.
		/// </summary>
		public event UpdateEndpointEventHandler UpdateEndpoint;

		/// <summary>
		/// Raised when the Connect method detects that the user has submitted credentials over an insecure channel.
		/// </summary>
		public event InsecureCredentialsEventHandler InsecureCredentials;

		/// <summary>
		/// Raised when the user's password must be changed before a session can be activated.
		/// </summary>
		public event PasswordChangeRequiredEventHandler PasswordChangeRequired;
		#endregion

		#region IReverseConnect

		/// <summary>
		/// Raised when an incoming reverse connection is opened.
		/// </summary>
		public event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened
		{
			// Handlers are attached to the application's ReverseConnectManager. Every session of
			// the same application therefore shares them.
			add
			{
				((IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingConnectionOpened += value;
			}
			remove
			{
				((IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingConnectionOpened -= value;
			}
		}

		/// <summary>
		/// Returns an enumerator that allows to iterate over the incoming connections.
		/// </summary>
		public IEnumerable<IncomingReverseConnectionGroup> IncomingReverseConnections => ((IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingReverseConnections;
		#endregion

		#region Connect Methods

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		/// <param name="discoveryUrl">The URL of the discovery endpoint.</param>
		/// <param name="securitySelection">Which security setting should be used to select an endpoint.</param>
		public void Connect(string discoveryUrl, SecuritySelection securitySelection)
		{
			// The synchronous overloads block in EndConnect and use this session's
			// RetryInitialConnect setting.
			IAsyncResult result = BeginConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, null, null, null);
			EndConnect(result);
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		/// <param name="discoveryUrl">The URL of the discovery endpoint.</param>
		/// <param name="securitySelection">Which security setting should be used to select an endpoint.</param>
		/// <param name="settings">The request settings to use while connecting.</param>
		public void Connect(string discoveryUrl, SecuritySelection securitySelection, RequestSettings settings)
		{
			IAsyncResult result = BeginConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, settings, null, null);
			EndConnect(result);
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		/// <param name="discoveryUrl">The URL of the discovery endpoint.</param>
		/// <param name="securitySelection">Which security setting should be used to select an endpoint.</param>
		/// <param name="transportProfileUri">The transport profile used to connect to the server.</param>
		/// <param name="retryInitialConnect">Whether to retry connecting to the server afer a connect error.</param>
		/// <param name="settings">The request settings to use while connecting.</param>
		public void Connect(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings)
		{
			IAsyncResult result = BeginConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, null, null);
			EndConnect(result);
		}

		/// <summary>
		/// Check that the user identity is specified correctly.
		/// </summary>
		private void CheckUserIdentity()
		{
			// A null identity is accepted. Anonymous and Kerberos need no fields, and identity
			// types not listed here pass unchecked.
			if (UserIdentity != null)
			{
				switch (UserIdentity.IdentityType)
				{
					case UserIdentityType.Anonymous:
					case UserIdentityType.Kerberos:
						break;
					case UserIdentityType.UserName:
						if (UserIdentity.UserName == null)
						{
							throw new InvalidOperationException("UserIdentity.UserName must not be null");
						}

						if (UserIdentity.Password == null)
						{
							throw new InvalidOperationException("UserIdentity.Password must not be null");
						}
						break;
					case UserIdentityType.Certificate:
						if (UserIdentity.Certificate == null)
						{
							throw new InvalidOperationException("UserIdentity.Certificate must not be null");
						}
						break;
					case UserIdentityType.XmlToken:
						if (UserIdentity.XmlToken == null)
						{
							throw new InvalidOperationException("UserIdentity.XmlToken must not be null");
						}
						if (UserIdentity.XmlTokenType == null)
						{
							throw new InvalidOperationException("UserIdentity.XmlTokenType must not be null");
						}
						break;
				}
			}
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		public IAsyncResult BeginConnect(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings, AsyncCallback callback, object userData)
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginConnect(EndpointUrl={0}, SecuritySelection={1}, TransportProfileUri={2})", discoveryUrl, securitySelection, transportProfileUri);
			}

			Uri endpointUrl = null;

			if (discoveryUrl == null)
			{
				throw new ArgumentException("The discoveryUrl url must not be null.", nameof(discoveryUrl));
			}

			// Only absolute URLs are accepted, because a host is required for discovery.
			if (!Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
			{
				throw new ArgumentException("The discoveryUrl url must be a syntactically valid URL.", nameof(discoveryUrl));
			}

			var url = new Uri(discoveryUrl);

			// A URL can be well formed yet have no host, for example a file URI.
			if (string.IsNullOrEmpty(url.DnsSafeHost))
			{
				throw new ArgumentException("The discoveryUrl url does not have a valid domain (syntax problem?): " + discoveryUrl, nameof(discoveryUrl));
			}

			// An invalid identity throws before any state change or status event.
			CheckUserIdentity();

			// The requested address is recorded even if the state check below throws.
			m_requestedAddress = discoveryUrl;
			endpointUrl = url;

			if (TraceBase<TraceClientModuleInfo>.IncludeData)
			{
				var lines = TraceBase<TraceClientModuleInfo>.StartDataBlock();
				TraceBase<TraceClientModuleInfo>.Data(lines, "Session.BeginConnect {");
				TraceBase<TraceClientModuleInfo>.Data(lines, "   RetryInitialConnect = {0}", retryInitialConnect);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   AutomaticReconnect = {0}", AutomaticReconnect);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   UseDnsNameAndPortFromDiscoveryUrl = {0}", UseDnsNameAndPortFromDiscoveryUrl);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   AllowInsecureCredentials = {0}", AllowInsecureCredentials);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   UserIdentity = {0}", UserIdentity == null ? UserIdentityType.Anonymous : UserIdentity.IdentityType);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   SessionTimeout = {0}", SessionTimeout);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   SecureChannelTimeout = {0}", SecureChannelTimeout);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   SecureChannelLifetime = {0}", SecureChannelLifetime);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   WatchdogCycleTime = {0}", WatchdogCycleTime);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   WatchdogTimeout = {0}", WatchdogTimeout);
				TraceBase<TraceClientModuleInfo>.Data(lines, "   AlternativeEndpointUrls = {0}", AlternativeEndpointUrls == null ? "null" : string.Join(",", AlternativeEndpointUrls.ToArray()));
				TraceBase<TraceClientModuleInfo>.Data(lines, "   DefaultTimestampToReturn = {0}", DefaultTimestampToReturn);
				TraceBase<TraceClientModuleInfo>.Data(lines, "}");
				TraceBase<TraceClientModuleInfo>.EndDataBlock(lines);
			}

			// check connection.
			CheckSessionState(State.Disconnected);

			// set connecting state.
			RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connecting, StatusCodes.Good);
			TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Connecting {0}", endpointUrl);

			ConnectAsyncResult connectArgs = null;

			// begin the connect sequence.
			try
			{
				// The state change happens inside the try, so a failure from here on goes through
				// the reconnect and disconnect handling below.
				ChangeSessionState(State.Connecting);

				RequestHeader requestHeader = GetRequestHeader(settings);

				// create a client to fetch the endpoints.
				DiscoveryClient client = null;
				// With reverse connect, the server dials in, so no discovery client or
				// GetEndpoints call is made here. The work continues on the thread pool, and the
				// result is returned at once.
				if (IsReverseConnectEnabled)
				{
					// with reverse connect the discovery client is created on the thread pool.
					connectArgs = new ConnectAsyncResult(callback, userData, (int)requestHeader.TimeoutHint) {
						EndpointUrl = endpointUrl,
						UseSecurity = (securitySelection == SecuritySelection.BestAvailable),
						TransportProfileUri = transportProfileUri,
						RetryInitialConnect = (retryInitialConnect == RetryInitialConnect.Yes),
						RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
						ConnectCounter = Interlocked.Increment(ref m_connectCounter),
						Subscriptions = null
					};
					// No Discovery client is set for this path, so OnCreateDiscoveryClient is
					// responsible for creating it.
					m_threadPool.Queue(connectArgs, OnCreateDiscoveryClient);
					return connectArgs;
				}

				// This can throw before connectArgs exists. In that case the catch below always
				// disconnects and rethrows.
				client = DiscoveryClient.Create(Application, GetEndpointConfiguration(settings), GetDiscoveryUrlFromUrl(endpointUrl, transportProfileUri), transportProfileUri, m_threadPool, null, (int)requestHeader.TimeoutHint);

				// use the endpoint url of the discovery client if none is known.
				if (endpointUrl == null)
				{
					endpointUrl = new Uri(client.EndpointDescription.EndpointUrl);
				}

				// begin fetching a list of endpoints from the discovery server.
				connectArgs = new ConnectAsyncResult(callback, userData, (int)requestHeader.TimeoutHint) {
					Discovery = client,
					EndpointUrl = endpointUrl,
					UseSecurity = (securitySelection == SecuritySelection.BestAvailable),
					TransportProfileUri = transportProfileUri,
					RetryInitialConnect = (retryInitialConnect == RetryInitialConnect.Yes),
					RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
					ConnectCounter = Interlocked.Increment(ref m_connectCounter),
					Subscriptions = null
				};

				// An empty locale collection is sent when PreferredLocales is null, never null
				// itself.
				connectArgs.InnerResult = client.BeginGetEndpoints(requestHeader, discoveryUrl, (PreferredLocales != null)?new NormeTra.UaBase.StringCollection(PreferredLocales):new NormeTra.UaBase.StringCollection(), new NormeTra.UaBase.StringCollection(), OnGetEndpointsComplete, connectArgs);
				return connectArgs;
			}

			catch (Exception e)
			{

				// Each attempt takes a new counter value. If a newer attempt has started, this
				// failure belongs to a superseded attempt and is not reported.
				if (connectArgs != null && connectArgs.ConnectCounter < m_connectCounter)
				{
					// the request has already been replaced.
					return connectArgs;
				}

				TraceBase<TraceClientModuleInfo>.Error(e, "Error during BeginConnect.");

				// Without connectArgs there is nothing to drive a reconnect, so the exception
				// always reaches the caller. The status event reports Disconnected with Good in
				// this case.
				if (!ReconnectRequired(e, connectArgs) || connectArgs == null)
				{
					ChangeSessionState(State.Disconnected);
					RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCodes.Good);
					TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected");
					throw;
				}

				// can't be any request to handle connect errors so just start the automatic reconnect to the server.
				BeginReconnectCycle(connectArgs, false, false);
				// The caller gets the same result object, and its EndConnect completes when the
				// reconnect cycle ends.
				return connectArgs;
			}
			finally
			{
				if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
				{
					TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginConnect");
				}
			}
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		/// <param name="endpoint">The endpoint to connect with.</param>
		/// <param name="settings">The settings to use while connecting.</param>
		public void Connect(EndpointDescription endpoint, RequestSettings settings)
		{
			IAsyncResult result = BeginConnect(endpoint, RetryInitialConnect, settings, null, null);
			EndConnect(result);
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		/// <param name="endpoint">The endpoint to connect with.</param>
		/// <param name="validateEndpoints">Whether to validate endpoints received in 'GetEndpoints' response.</param>
		/// <param name="receivedEndpoints">The received endpoint array.</param>
		/// <param name="settings">The settings to use while connecting.</param>
		public void Connect(EndpointDescription endpoint, ValidateEndpoints validateEndpoints, IList<EndpointDescription> receivedEndpoints, RequestSettings settings)
		{
			IAsyncResult result = BeginConnect(endpoint, RetryInitialConnect, validateEndpoints, receivedEndpoints, settings, null, null);
			EndConnect(result);
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		/// <param name="endpoint">The endpoint to connect with.</param>
		/// <param name="retryInitialConnect">Whether to retry connecting to the server afer a connect error.</param>
		/// <param name="settings">The settings to use while connecting.</param>
		public void Connect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings)
		{
			IAsyncResult result = BeginConnect(endpoint, retryInitialConnect, settings, null, null);
			EndConnect(result);
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		/// <param name="endpoint">The endpoint to connect with.</param>
		/// <param name="retryInitialConnect">Whether to retry connecting to the server afer a connect error.</param>
		/// <param name="validateEndpoints">Whether to validate endpoints received in 'GetEndpoints' response.</param>
		/// <param name="receivedEndpoints">The received endpoint array.</param>
		/// <param name="settings">The settings to use while connecting.</param>
		public void Connect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, ValidateEndpoints validateEndpoints, IList<EndpointDescription> receivedEndpoints, RequestSettings settings)
		{
			IAsyncResult result = BeginConnect(endpoint, retryInitialConnect, validateEndpoints, receivedEndpoints, settings, null, null);
			EndConnect(result);
		}

		/// <summary>
		/// Opens a connection with a UA server.
		/// </summary>
		public IAsyncResult BeginConnect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings, AsyncCallback callback, object userData)
		{
			// Without validation options or received endpoints, both are passed as null.
			return BeginConnect(endpoint, retryInitialConnect, null, null, settings, callback, userData);
		}
		#endregion
	}
}
