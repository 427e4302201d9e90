using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The state of a connection or listener.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// Closed is the first member, so default(ConnectionState) and an unset field read as
        /// Closed.
        /// </summary>
        Closed,
        Connecting,
        Connected
    }

    /// <summary>
    /// The message types of UA TCP (the first four bytes of a message, little endian).
    /// </summary>
    public static class TcpMessageType
    {
        /// <summary>
        /// Each value is the first four header bytes read as a little endian uint. The last byte is
        /// the chunk type.
        /// </summary>
        public const uint Hello = 0x464C4548;                 // HELF
        public const uint Acknowledge = 0x464B4341;           // ACKF
        public const uint Error = 0x46525245;                 // ERRF
        public const uint ReverseHello = 0x46454852;          // RHEF
        public const uint OpenSecureChannel = 0x464E504F;     // OPNF
        public const uint CloseSecureChannel = 0x464F4C43;    // CLOF
        public const uint SecureMessage = 0x4647534D;         // MSGF
        /// <summary>
        /// The three MSG values differ only in that last byte: F is the final chunk, C is an
        /// intermediate chunk and A aborts the message.
        /// </summary>
        public const uint SecureMessagePartial = 0x4347534D;  // MSGC
        public const uint AbortSecureChannel = 0x4147534D;    // MSGA
    }

    /// <summary>
    /// The transport profile URIs.
    /// </summary>
    public static class Profiles
    {
        /// <summary>
        /// This names UA TCP with UA Secure Conversation and UA Binary encoding. It is a plain
        /// string, so it matches other URIs only when the text is exactly the same.
        /// </summary>
        public const string UaTcpTransport = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";
    }

    /// <summary>
    /// The encoding of a request.
    /// </summary>
    public enum RequestEncoding
    {
        /// <summary>
        /// Binary is 0, so an unset RequestEncoding reads as Binary.
        /// </summary>
        Binary,
        Xml
    }

    /// <summary>
    /// A message received by a protocol connection (read off TcpProtocolMessage).
    /// </summary>
    public interface IProtocolMessage
    {
        ArraySegment<byte> Body { get; }
        bool DoNotReleaseBuffer { get; set; }
    }

    /// <summary>
    /// A connection of the protocol layer (a socket).
    /// </summary>
    public interface IProtocolConnection : IDisposable
    {
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
        IProtocolListener Listener { get; }
        BufferManager BufferManager { get; }
        ConnectionState State { get; }
        object UserData { get; set; }
        string RemoteAddress { get; }
        string LocalAddress { get; }
        void SendMessage(ArraySegment<byte> message, IProtocolMessage receivedMessage);
        void SendMessage(BufferCollection buffers, IProtocolMessage receivedMessage);
        Task DisconnectAsync(ArraySegment<byte> message, CancellationToken ct);
    }

    /// <summary>
    /// A listener of the protocol layer: accepts connections and opens outgoing ones.
    /// </summary>
    public interface IProtocolListener : IDisposable
    {
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
        event EventHandler<MessageReceivedEventArgs> MessageProcessed;
        event EventHandler<ConnectionStateChangeEventArgs> ConnectionOpened;
        event EventHandler<ConnectionStateChangeEventArgs> ConnectionClosed;
        ConnectionState State { get; }
        string TransportProfileUri { get; }
        Task ListenAsync(CancellationToken ct);
        Task<IProtocolConnection> ConnectAsync(Uri url, CancellationToken ct);
    }

    /// <summary>
    /// Creates the protocol listeners (read off DefaultProtocolFactory).
    /// </summary>
    public interface IProtocolFactory
    {
        ProtocolListenerSettings CreateListenerSettings(ApplicationInstanceBase application, string transportProfileUri, Uri endpointUrl);
        ProtocolListenerSettings CreateChannelSettings(ApplicationInstanceBase application, EndpointDescription endpoint);
        IProtocolListener CreateListener(ProtocolListenerSettings settings);
    }

    /// <summary>
    /// One side of a UA secure channel (read off DefaultSecureChannel).
    /// </summary>
    public interface ISecureChannel : IDisposable
    {
        Uri EndpointUrl { get; }
        MessageSecurityMode SecurityMode { get; }
        string SecurityProfileUri { get; }
        ICertificate RemoteCertificate { get; }
        ICertificate LocalCertificate { get; }
        uint SecureChannelId { get; }
        uint TokenLifetime { get; }
        bool SecurityDisabled { get; }
        object UserData { get; set; }
        ArraySegment<byte> CreateReverseHello(string serverUri, string endpointUrl);
        ArraySegment<byte> CreateHello(string endpointUrl, MessageSecurityMode securityMode = MessageSecurityMode.None, string securityProfileUri = null, ICertificate remoteCertificate = null);
        ReverseConnectData ProcessReverseHello(ArraySegment<byte> request);
        ArraySegment<byte> ProcessHello(ArraySegment<byte> request);
        void ProcessAcknowledge(ArraySegment<byte> request);
        ArraySegment<byte> CreateErrorResponse(uint errorCode, string reason);
        BufferCollection CreateServiceFault(ArraySegment<byte> messageSegment, StatusCode error);
        ArraySegment<byte> CreateOpenSecureChannelRequest(SecurityTokenRequestType requestType);
        ArraySegment<byte> ProcessOpenSecureChannelRequest(ArraySegment<byte> request);
        void ProcessOpenSecureChannelResponse(ArraySegment<byte> request);
        BufferCollection CreateRequest(IServiceRequest request, out uint requestId);
        BufferCollection CreateResponse(uint requestId, IServiceRequest request, IServiceResponse response);
        ArraySegment<byte> CreateCloseRequest();
        ProcessRequestData ProcessRequest(ArraySegment<byte> request);
        ProcessResponseData ProcessResponse(ArraySegment<byte> response);
        void ProcessCloseRequest(ArraySegment<byte> request);
    }

    /// <summary>
    /// A client channel to a server (read off DefaultTransportChannel).
    /// </summary>
    public interface ITransportChannel : IDisposable
    {
        event EventHandler<ConnectionStateChangeEventArgs> Closed;
        EndpointDescription EndpointDescription { get; }
        EndpointConfiguration EndpointConfiguration { get; }
        int DefaultOperationTimeout { get; set; }
        MessageContext MessageContext { get; set; }
        void Close();
        IAsyncResult BeginSendRequest(IServiceRequest request, AsyncCallback callback, object callbackData);
        IServiceResponse EndSendRequest(IAsyncResult result);
        Task<IServiceResponse> SendRequestAsync(IServiceRequest request);
    }

    /// <summary>
    /// The settings of a client transport channel.
    /// </summary>
    public class TransportChannelSettings
    {
        public EndpointDescription Description { get; set; }

        public EndpointConfiguration Configuration { get; set; }

        public ISecurityProvider SecurityProvider { get; set; }

        public IProtocolFactory ProtocolFactory { get; set; }

        public ProtocolListenerSettings ProtocolSettings { get; set; }

        public IList<ICertificate> ClientCertificates { get; set; }

        public bool DisableIncludeChains { get; set; }

        public NamespaceTable NamespaceUris { get; set; }

        public EncodeableFactory Factory { get; set; }
    }

    /// <summary>
    /// The settings of a server transport listener.
    /// </summary>
    public class TransportListenerSettings
    {
        public ProtocolListenerSettings ProtocolSettings { get; set; }

        public IProtocolFactory ProtocolFactory { get; set; }

        public ISecurityProvider SecurityProvider { get; set; }

        public ICertificateValidator CertificateValidator { get; set; }

        public EndpointDescriptionCollection Descriptions { get; set; }

        public EndpointConfiguration Configuration { get; set; }

        public IList<ICertificate> ServerCertificates { get; set; }

        public bool DisableIncludeChains { get; set; }

        public bool OverrideCertificateKeySizeCheck { get; set; }

        public bool EnableReverseConnect { get; set; }

        public bool DisableNormalConnect { get; set; }

        public MessageContext MessageContext { get; set; }

        public NamespaceTable NamespaceUris { get; set; }

        public EncodeableFactory Factory { get; set; }
    }

    /// <summary>
    /// A server side transport that turns secure channel messages into requests (read off UaTcpTransportListener).
    /// </summary>
    public interface ITransportListener : IDisposable
    {
        event EventHandler<TransportMessageEventArgs> MessageReceived;
        event EventHandler<OutgoingReverseConnectionUpdateEventArgs> OutgoingReverseConnectionOpened;
        event EventHandler<OutgoingReverseConnectionUpdateEventArgs> OutgoingReverseConnectionClosed;
        void Open(Uri endpointUrl, TransportListenerSettings settings);
        void OpenReverseConnect(ReverseConnectionSettings settings);
        void Close();
    }

    /// <summary>
    /// A request received by a transport listener.
    /// </summary>
    public interface ITransportListenerMessage
    {
        string SecureChannelId { get; }
        Uri EndpointUrl { get; }
        EndpointDescription EndpointDescription { get; }
        ICertificate RemoteCertificate { get; }
        string RemoteAddress { get; }
        ICertificate LocalCertificate { get; }
        string LocalAddress { get; }
        string SecurityProfileUri { get; }
        MessageSecurityMode SecurityMode { get; }
        string TransportProfileUri { get; }
        RequestEncoding Encoding { get; }
        IServiceRequest Request { get; }
        void ProcessingComplete(IServiceResponse response);
    }

    /// <summary>
    /// The message is stored without a null check, so handlers must allow for a null Message.
    /// </summary>
    public class TransportMessageEventArgs : EventArgs
    {
        public TransportMessageEventArgs(ITransportListenerMessage message)
        {
            Message = message;
        }

        /// <summary>
        /// The private setter fixes the message at construction for every handler that receives
        /// these arguments.
        /// </summary>
        public ITransportListenerMessage Message { get; private set; }
    }

    /// <summary>
    /// The settings of an outgoing reverse connection of a server.
    /// </summary>
    public class ReverseConnectionSettings
    {
        public string RemoteEndpointUrl { get; set; }

        public string LocalServerUri { get; set; }

        public string LocalEndpointUrl { get; set; }

        public int RetryTimeout { get; set; }

        public int ConnectionCount { get; set; }
    }

    /// <summary>
    /// The content of a ReverseHello message.
    /// </summary>
    public class ReverseConnectData
    {
        public string ServerUri { get; set; }

        public string EndpointUrl { get; set; }
    }

    /// <summary>
    /// Connection, Settings and Error are fixed at construction, so every handler of one event sees
    /// the same values.
    /// </summary>
    public class OutgoingReverseConnectionUpdateEventArgs : EventArgs
    {
        public OutgoingReverseConnectionUpdateEventArgs(IProtocolConnection connection, ReverseConnectionSettings settings, StatusCode error)
        {
            Connection = connection;
            Settings = settings;
            Error = error;
        }

        public IProtocolConnection Connection { get; private set; }

        public ReverseConnectionSettings Settings { get; private set; }

        public StatusCode Error { get; private set; }
    }

    public class IncomingReverseConnectionOpenedEventArgs : EventArgs
    {
        public IncomingReverseConnectionOpenedEventArgs(IProtocolConnection connection, ReverseConnectData data)
        {
            Connection = connection;
            Data = data;
        }

        public IProtocolConnection Connection { get; private set; }

        public ReverseConnectData Data { get; private set; }
    }

    public class IncomingReverseConnectionClosedEventArgs : EventArgs
    {
        public IncomingReverseConnectionClosedEventArgs(IProtocolConnection connection)
        {
            Connection = connection;
        }

        public IProtocolConnection Connection { get; private set; }
    }

    /// <summary>
    /// The result of decoding a request chunk.
    /// </summary>
    public class ProcessRequestData
    {
        public IServiceRequest Request { get; set; }

        public bool Aborted { get; set; }

        public uint RequestId { get; set; }
    }

    /// <summary>
    /// The result of decoding a response chunk.
    /// </summary>
    public class ProcessResponseData
    {
        public IServiceResponse Response { get; set; }

        public bool Aborted { get; set; }

        public uint RequestId { get; set; }
    }

    /// <summary>
    /// What a server learnt from an OpenSecureChannel request.
    /// </summary>
    public class OpenSecureChannelData : SecureChannelData
    {
        public byte[] ClientCertificate { get; set; }

        public string ClientThumbprint { get; set; }

        public string SecurityProfileUri { get; set; }

        public SecurityTokenRequestType RequestType { get; set; }

        public MessageSecurityMode SecurityMode { get; set; }

        public uint RequestedLifetime { get; set; }

        public string ClientAuditEntryId { get; set; }
    }

    /// <summary>
    /// What a server learnt from a CloseSecureChannel request.
    /// </summary>
    public class CloseSecureChannelData : SecureChannelData
    {
    }

    /// <summary>
    /// What a server records of a secure channel event.
    /// </summary>
    public class SecureChannelData : EventArgs
    {
        public DateTime ActionTimeStamp { get; set; }

        public bool Status { get; set; }

        public string SecureChannelId { get; set; }
    }

    /// <summary>
    /// The secure channel a request arrived on.
    /// </summary>
    public class SecureChannelContext
    {
        /// <summary>
        /// All values are set once here and are read-only afterwards. None is checked for null.
        /// </summary>
        public SecureChannelContext(
            string secureChannelId,
            EndpointDescription endpointDescription,
            ICertificate localCertificate,
            string localAddress,
            ICertificate remoteCertificate,
            string remoteAddress,
            RequestEncoding messageEncoding)
        {
            SecureChannelId = secureChannelId;
            EndpointDescription = endpointDescription;
            LocalCertificate = localCertificate;
            LocalAddress = localAddress;
            RemoteCertificate = remoteCertificate;
            RemoteAddress = remoteAddress;
            MessageEncoding = messageEncoding;
        }

        public string SecureChannelId { get; private set; }

        public EndpointDescription EndpointDescription { get; private set; }

        public ICertificate LocalCertificate { get; private set; }

        public string LocalAddress { get; private set; }

        public ICertificate RemoteCertificate { get; private set; }

        public string RemoteAddress { get; private set; }

        public RequestEncoding MessageEncoding { get; private set; }
    }

    /// <summary>
    /// A request queued for processing by a server.
    /// </summary>
    public interface IEndpointIncomingRequest
    {
        IServiceRequest Request { get; }
        void CallSynchronously();
        void OperationCompleted(IServiceResponse response, StatusCode error);
    }

    /// <summary>
    /// The base of the server endpoints that process requests.
    /// </summary>
    public abstract class EndpointBase
    {
        /// <summary>
        /// Processes a request and returns its response.
        /// </summary>
        public abstract IServiceResponse ProcessRequest(IServiceRequest request, SecureChannelContext context);

        /// <summary>
        /// Creates the fault answering a request that failed with the exception.
        /// </summary>
        public static ServiceFault CreateFault(IServiceRequest request, Exception exception)
        {
            var fault = new ServiceFault();
            fault.ResponseHeader.Timestamp = DateTime.UtcNow;

            // A null request, or one without a header, still gets a fault; the RequestHandle keeps
            // its default, so the client cannot match the fault to the request by handle.
            if (request?.RequestHeader != null)
            {
                fault.ResponseHeader.RequestHandle = request.RequestHeader.RequestHandle;
            }

            // Only a StatusException passes its own code to the client. Any other exception
            // becomes BadUnexpectedError, and the exception text is never copied into the fault.
            var se = exception as StatusException;
            fault.ResponseHeader.ServiceResult = (se != null) ? se.StatusCode : new StatusCode(StatusCodes.BadUnexpectedError);

            return fault;
        }
    }

    /// <summary>
    /// The endpoint of a ServerBase. The base server implements no service, so every request is answered with BadServiceUnsupported.
    /// </summary>
    public class SessionEndpoint : EndpointBase
    {
        public SessionEndpoint(ServerBase server)
        {
            Server = server;
        }

        public ServerBase Server { get; private set; }

        public override IServiceResponse ProcessRequest(IServiceRequest request, SecureChannelContext context)
        {
            // This never returns. CreateFault turns this StatusException into a fault carrying
            // BadServiceUnsupported. A null request throws NullReferenceException here before the
            // StatusException is built.
            throw new StatusException(StatusCodes.BadServiceUnsupported, "The service " + request.GetType().Name + " is not supported by this server.");
        }
    }
}

namespace NormeTra.UaBase
{
    /// <summary>
    /// The limits and timeouts of the stack's endpoints (times in milliseconds, sizes in bytes; 0 means no limit).
    /// </summary>
    public class EndpointConfiguration
    {
        public EndpointConfiguration()
        {
        }

        /// <summary>
        /// Every property must be copied here. Clone uses this constructor, so a property added
        /// without a line below comes back at its default in every clone.
        /// </summary>
        public EndpointConfiguration(EndpointConfiguration template)
        {
            // A null template is rejected at once rather than failing partway through the copy.
            if (template == null) throw new ArgumentNullException(nameof(template));

            OperationTimeout = template.OperationTimeout;
            MaxBufferSize = template.MaxBufferSize;
            MaxMessageSize = template.MaxMessageSize;
            MaxChunkCount = template.MaxChunkCount;
            MaxArrayLength = template.MaxArrayLength;
            MaxStringLength = template.MaxStringLength;
            MaxByteStringLength = template.MaxByteStringLength;
            SecurityTokenLifetime = template.SecurityTokenLifetime;
            ChannelLifetime = template.ChannelLifetime;
            InactiveChannelLifetime = template.InactiveChannelLifetime;
            MaxChannelCount = template.MaxChannelCount;
        }

        /// <summary>
        /// Creates a configuration with the default limits.
        /// </summary>
        public static EndpointConfiguration Create()
        {
            return new EndpointConfiguration();
        }

        /// <summary>
        /// All properties are ints, so the copy shares no state with the source. The result is
        /// typed object and needs a cast.
        /// </summary>
        public object Clone()
        {
            return new EndpointConfiguration(this);
        }

        /// <summary>
        /// 120000 ms is 2 minutes.
        /// </summary>
        public int OperationTimeout { get; set; } = 120000;

        /// <summary>The largest chunk; UA TCP allows up to 65535 in most stacks and requires at least 8192.</summary>
        public int MaxBufferSize { get; set; } = 65535;

        /// <summary>
        /// 4194304 bytes is 4 * 1024 * 1024, that is 4 MiB.
        /// </summary>
        public int MaxMessageSize { get; set; } = 4194304;

        /// <summary>
        /// These four limits default to 0, which means no limit.
        /// </summary>
        public int MaxChunkCount { get; set; }

        public int MaxArrayLength { get; set; }

        public int MaxStringLength { get; set; }

        public int MaxByteStringLength { get; set; }

        /// <summary>
        /// 3600000 ms is 1 hour.
        /// </summary>
        public int SecurityTokenLifetime { get; set; } = 3600000;

        /// <summary>
        /// 120000 ms is 2 minutes.
        /// </summary>
        public int ChannelLifetime { get; set; } = 120000;

        /// <summary>
        /// 10000 ms is 10 seconds.
        /// </summary>
        public int InactiveChannelLifetime { get; set; } = 10000;

        public int MaxChannelCount { get; set; } = 1000;
    }
}

namespace NormeTra.UaBase
{
    /// <summary>
    /// The IANA registered default ports of OPC UA.
    /// </summary>
    public static class DefaultPorts
    {
        /// <summary>
        /// 4840 is the registered port for the opc.tcp scheme.
        /// </summary>
        public const int UaTcp = 4840;
    }
}

namespace NormeTra.UaBase
{
    /// <summary>
    /// The encoding a decoder reads.
    /// </summary>
    public enum EncodingType
    {
        /// <summary>
        /// Binary is 0, so an unset EncodingType reads as Binary.
        /// </summary>
        Binary,
        Xml
    }

    /// <summary>
    /// The checks a trust list may suppress (OPC UA Part 12, TrustListValidationOptions).
    /// </summary>
    [Flags]
    public enum TrustListValidationOptions : uint
    {
        /// <summary>
        /// The values are distinct powers of two so they can be combined;
        /// SuppressCertificateExpired | SuppressHostNameInvalid is 3. None (0) suppresses nothing.
        /// </summary>
        None = 0,
        SuppressCertificateExpired = 1,
        SuppressHostNameInvalid = 2,
        SuppressRevocationStatusUnknown = 4,
        SuppressIssuerCertificateExpired = 8,
        SuppressIssuerRevocationStatusUnknown = 16,
        CheckRevocationStatusOnline = 32,
        CheckRevocationStatusOffline = 64
    }
}

namespace NormeTra.UaSchema
{
    /// <summary>
    /// The IP versions a listener binds to.
    /// </summary>
    public enum InternetProtocolVersion
    {
        /// <summary>
        /// Any is 0, so an unset value binds to both IP versions.
        /// </summary>
        Any,
        IPv4Only,
        IPv6Only
    }
}
