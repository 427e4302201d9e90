// The client's service proxies (ClientBase, DiscoveryClient, SessionClient), written from their callers
// in NormeTra.UaClient. They send the requests over 008's transport channel (DefaultTransportChannel + DefaultSecureChannel).
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// The base of the service proxies: owns a transport channel and sends requests over it.
    /// </summary>
    public class ClientBase : IDisposable
    {
        /// <summary>
        /// Shared by every proxy in the process, so request handles are unique across all channels,
        /// not per channel.
        /// </summary>
        private static long s_requestHandle;
        private ITransportChannel m_channel;

        /// <summary>
        /// Creates a proxy that sends its requests over the channel.
        /// </summary>
        protected ClientBase(ITransportChannel channel)
        {
            m_channel = channel ?? throw new ArgumentNullException(nameof(channel));
        }

        /// <summary>
        /// The channel the requests are sent over.
        /// </summary>
        public ITransportChannel TransportChannel => m_channel;

        /// <summary>
        /// The endpoint the channel is connected to.
        /// </summary>
        public EndpointDescription EndpointDescription => m_channel?.EndpointDescription;

        /// <summary>
        /// The limits and timeouts of the channel.
        /// </summary>
        public EndpointConfiguration EndpointConfiguration => m_channel?.EndpointConfiguration;

        /// <summary>
        /// The context the messages are encoded with.
        /// </summary>
        public MessageContext MessageContext => m_channel?.MessageContext;

        /// <summary>
        /// The timeout of a request whose header gives none, in milliseconds.
        /// </summary>
        public int DefaultOperationTimeout
        {
            // Returns 0 once the channel is closed or disposed, and setting the value then has no
            // effect.
            get { return m_channel != null ? m_channel.DefaultOperationTimeout : 0; }
            set { if (m_channel != null) m_channel.DefaultOperationTimeout = value; }
        }

        /// <summary>
        /// The tick count (ms) at which the last response arrived.
        /// </summary>
        public long LastResponseTicks { get; private set; }

        /// <summary>
        /// True once the proxy was disposed.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Closes the channel.
        /// </summary>
        public virtual void Close()
        {
            // Exchange lets only one caller get the channel to close. Afterwards requests throw
            // ObjectDisposedException, and the channel properties return null (or 0 for the
            // timeout).
            var channel = Interlocked.Exchange(ref m_channel, null);
            channel?.Close();
        }

        /// <summary>
        /// Closes the channel and releases it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the channel.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Same single-owner swap as Close, so Close and Dispose together release the
                // channel at most once.
                var channel = Interlocked.Exchange(ref m_channel, null);
                channel?.Dispose();
                Disposed = true;
            }
        }

        /// <summary>
        /// Sends a request and returns its response; a ServiceFault or a bad service result becomes a StatusException.
        /// </summary>
        public async Task<IServiceResponse> RequestAsync(IServiceRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var channel = PrepareRequest(request);
            // WaitAsync only stops waiting when the token is cancelled; the send already handed to
            // the channel is not cancelled by it.
            var response = await channel.SendRequestAsync(request).WaitAsync(cancellationToken).ConfigureAwait(false);
            return CheckResponse<IServiceResponse>(response);
        }

        /// <summary>
        /// Completes the request's header (handle, time stamp, timeout) and sends it over the channel.
        /// </summary>
        protected IAsyncResult BeginSendRequest(IServiceRequest request, AsyncCallback callback, object asyncState)
        {
            return PrepareRequest(request).BeginSendRequest(request, callback, asyncState);
        }

        private ITransportChannel PrepareRequest(IServiceRequest request)
        {
            var channel = m_channel ?? throw new ObjectDisposedException(GetType().Name);
            // A missing header is created here and attached at the end, so the request always
            // carries a header when sent.
            var header = request.RequestHeader ?? new RequestHeader();

            // A nonzero handle set by the caller is kept, so the caller can match responses to its
            // own handles.
            if (header.RequestHandle == 0)
            {
                // The cast keeps the low 32 bits, so handles wrap after 2^32 requests; for
                // example, a counter of 4294967297 becomes handle 1.
                header.RequestHandle = (uint)Interlocked.Increment(ref s_requestHandle);
            }

            // Overwritten on every send, even if the caller set it, so the stamp reflects the
            // actual send time.
            header.Timestamp = DateTime.UtcNow;

            // A zero hint means no timeout was given. It is only filled in when the channel has a
            // positive default, otherwise it stays 0.
            if (header.TimeoutHint == 0 && channel.DefaultOperationTimeout > 0)
            {
                header.TimeoutHint = (uint)channel.DefaultOperationTimeout;
            }

            request.RequestHeader = header;
            return channel;
        }

        /// <summary>
        /// Reads the response of a request: a ServiceFault or a bad service result becomes a StatusException.
        /// </summary>
        protected T EndSendRequest<T>(IAsyncResult result) where T : class, IServiceResponse
        {
            // After Close or Dispose, even a request already in flight cannot be ended and throws
            // here.
            var channel = m_channel ?? throw new ObjectDisposedException(GetType().Name);
            return CheckResponse<T>(channel.EndSendRequest(result));
        }

        private T CheckResponse<T>(IServiceResponse response) where T : class, IServiceResponse
        {
            // Set before the checks, so faults and bad results also count as a response arriving.
            LastResponseTicks = Environment.TickCount64;

            // Checked before the type test, so a fault reports the server's status rather than
            // BadUnknownResponse.
            if (response is ServiceFault fault)
            {
                throw new StatusException(fault.ResponseHeader.ServiceResult);
            }

            // A null response also fails this test and is reported with a null type name.
            if (!(response is T typed))
            {
                throw new StatusException(StatusCodes.BadUnknownResponse, "The server answered a {0} where a {1} was expected.", response?.GetType().Name, typeof(T).Name);
            }

            if (StatusCode.IsBad(typed.ResponseHeader.ServiceResult))
            {
                throw new StatusException(typed.ResponseHeader.ServiceResult);
            }

            return typed;
        }

        /// <summary>
        /// Throws BadUnexpectedError unless the server returned one result per requested operation.
        /// </summary>
        public static void ValidateResponse(IList response, IList request)
        {
            // A null list on either side counts as a mismatch; its count is reported as 0.
            if (response == null || request == null || response.Count != request.Count)
            {
                throw new StatusException(StatusCodes.BadUnexpectedError, "The server returned {0} results for {1} operations.", response?.Count ?? 0, request?.Count ?? 0);
            }
        }

        /// <summary>
        /// Throws BadUnexpectedError unless the diagnostic infos are empty or one per requested operation.
        /// </summary>
        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            // Null or empty diagnostics are allowed, since the server may omit them. A null
            // request list counts as zero operations.
            if (response != null && response.Count > 0 && response.Count != (request?.Count ?? 0))
            {
                throw new StatusException(StatusCodes.BadUnexpectedError, "The server returned {0} diagnostic infos for {1} operations.", response.Count, request?.Count ?? 0);
            }
        }

        /// <summary>
        /// Creates a transport channel to the endpoint with the application's security provider and protocol factory
        /// (over a connection the server opened, when a reverse connect group is given).
        /// </summary>
        protected static ITransportChannel CreateChannel(
            ApplicationInstanceBase application,
            EndpointDescription endpoint,
            EndpointConfiguration configuration,
            IncomingReverseConnectionGroup connectionGroup,
            int timeout)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            if (endpoint == null) throw new ArgumentNullException(nameof(endpoint));

            // Copied so that setting the timeout below never changes the caller's or the
            // application's shared configuration.
            configuration = new EndpointConfiguration(configuration ?? application.DefaultEndpointConfiguration ?? EndpointConfiguration.Create());

            // A timeout of zero or less keeps the configured operation timeout.
            if (timeout > 0)
            {
                configuration.OperationTimeout = timeout;
            }

            var factory = application.ProtocolFactory ?? new DefaultProtocolFactory();
            var settings = new TransportChannelSettings
            {
                Description = endpoint,
                Configuration = configuration,
                SecurityProvider = application.SecurityProvider ?? new DefaultSecurityProvider(),
                ProtocolFactory = factory,
                ProtocolSettings = factory.CreateChannelSettings(application, endpoint),
                ClientCertificates = application.ApplicationCertificate != null ? new[] { application.ApplicationCertificate } : null,
                NamespaceUris = application.NamespaceUris ?? new NamespaceTable(),
                Factory = application.KnownTypeFactory ?? EncodeableFactory.GlobalFactory
            };

            var channel = new DefaultTransportChannel();
            // Take is called only when a group is given; a null group passes null, and the channel
            // then opens the connection itself.
            channel.Initialize(new Uri(endpoint.EndpointUrl), settings, connectionGroup?.Take());
            return channel;
        }
    }

    /// <summary>
    /// The proxy of the discovery services (FindServers, FindServersOnNetwork, GetEndpoints), over an unsecured channel.
    /// </summary>
    public partial class DiscoveryClient : ClientBase
    {
        /// <summary>
        /// Creates a proxy that sends its requests over the channel.
        /// </summary>
        public DiscoveryClient(ITransportChannel channel) : base(channel)
        {
        }

        /// <summary>
        /// Creates a discovery client for the discovery URL (security None).
        /// </summary>
        public static DiscoveryClient Create(
            ApplicationInstanceBase application,
            EndpointConfiguration configuration,
            Uri discoveryUrl,
            string transportProfileUri,
            ApplicationThreadPool threadPool,
            IncomingReverseConnectionGroup connectionGroup,
            int timeout)
        {
            if (discoveryUrl == null) throw new ArgumentNullException(nameof(discoveryUrl));

            // Discovery needs no secure channel, so the endpoint is forced to security None
            // whatever the server offers.
            var endpoint = new EndpointDescription
            {
                EndpointUrl = discoveryUrl.ToString(),
                SecurityMode = MessageSecurityMode.None,
                SecurityPolicyUri = SecurityPolicies.None,
                TransportProfileUri = transportProfileUri ?? Profiles.UaTcpTransport
            };

            return new DiscoveryClient(CreateChannel(application, endpoint, configuration, connectionGroup, timeout));
        }
    }

    /// <summary>
    /// The proxy of the session services.
    /// </summary>
    public partial class SessionClient : ClientBase
    {
        /// <summary>
        /// Creates a proxy that sends its requests over the channel.
        /// </summary>
        public SessionClient(ITransportChannel channel) : base(channel)
        {
        }

        /// <summary>
        /// Creates a session client for the endpoint, secured as the endpoint says.
        /// </summary>
        public static SessionClient Create(
            ApplicationInstanceBase application,
            EndpointDescription endpoint,
            EndpointConfiguration configuration,
            ApplicationThreadPool threadPool,
            IncomingReverseConnectionGroup connectionGroup,
            int timeout)
        {
            return new SessionClient(CreateChannel(application, endpoint, configuration, connectionGroup, timeout));
        }

        /// <summary>
        /// Closes the session on the server and waits for the answer.
        /// </summary>
        public ResponseHeader CloseSession(RequestHeader requestHeader, bool deleteSubscriptions)
        {
            // Blocks the calling thread until the server answers or the request fails.
            return EndCloseSession(BeginCloseSession(requestHeader, deleteSubscriptions, null, null));
        }
    }
}
