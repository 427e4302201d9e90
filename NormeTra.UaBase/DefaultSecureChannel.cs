/*
 * Implements both ends of a secure channel over a binary TCP transport. It builds and parses the
 * Hello, Acknowledge, ReverseHello and Error handshake messages. It runs the asymmetric
 * OpenSecureChannel exchange that issues or renews a security token and derives symmetric key sets
 * from the two nonces. It then signs, encrypts and chunks outgoing service messages, and checks,
 * decrypts, verifies and reassembles incoming ones. ServerSide, HelloAcknowledgeComplete and
 * FirstTokenIssued decide which message is acceptable next, the negotiated buffer sizes and chunk
 * counts limit message framing, and pooled buffers from Settings.BufferManager change owner as
 * they pass between methods.
 */
using System;
using System.Linq;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The default implementation of a secure channel.
    /// </summary>
    public class DefaultSecureChannel : ISecureChannel, IDisposable
    {
        /// <summary>
        /// Size of every handshake and OpenSecureChannel buffer taken from the pool, and the
        /// smallest buffer size a peer may announce in Hello or Acknowledge. AsymmetricDecrypt also
        /// rejects any decrypted result that would not fit in a buffer of this size.
        /// </summary>
        private const int MinMessageSize = 8192;
        /// <summary>
        /// Bytes before the body of a symmetric chunk, as CreateMessage writes them: message type,
        /// size, channel id and token id (4 bytes each), then sequence number and request id (4
        /// bytes each). BufferStream reserves this much, and received chunk bodies are sliced from
        /// this offset.
        /// </summary>
        private const int SymmetricHeaderSize = 24;
        /// <summary>
        /// The first four 4-byte header fields, which are sent unencrypted; decoding a received
        /// chunk starts here to read the sequence number and request id.
        /// </summary>
        private const int UnencryptedSymmetricHeaderSize = 16;
        /// <summary>
        /// Makes Dispose idempotent, so the crypto provider is released at most once.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second or later call does nothing.
            if (!m_disposed)
            {
                // The crypto provider is a managed object, so it is released only on the disposing
                // path.
                if (disposing)
                {
                    // CryptoProvider stays null until CreateHello or the first OpenSecureChannel
                    // request creates it, so a channel disposed before either of those has nothing
                    // to release.
                    if (CryptoProvider != null)
                    {
                        CryptoProvider.Dispose();
                    }
                }

                m_disposed = true;
            }
        }

        /// <summary>
        /// Releases all resources used by the current instance.
        /// </summary>
        public void Dispose()
        {
            // The public entry point always takes the disposing path, so the crypto provider is
            // released here.
            Dispose(true);
        }

        #region Constructors
        /// <summary>
        /// Initializes an instance with a security provider and settings.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="settings">The settings.</param>
        public DefaultSecureChannel(ISecurityProvider provider, SecureChannelSettings settings)
        {
            // Settings is read on the next lines, so a null settings object fails right away with
            // a NullReferenceException.
            SecurityProvider = provider;
            Settings = settings;
            // A zero setting falls back to 20000, and that value becomes DefaultTokenLifetime. The
            // client requests DefaultTokenLifetime in CreateOpenSecureChannelRequest and uses it
            // as TokenLifetime when it issues a new token. For example, MinTokenLifetime 0 gives
            // 20000, and MinTokenLifetime 30000 gives 30000.
            DefaultTokenLifetime = (uint)((Settings.MinTokenLifetime > 0) ? Settings.MinTokenLifetime : 20000);
            // Same fallback for the channel lifetime: a configured 0 becomes 120000.
            SecureChannelLifetime = (uint)((Settings.SecureChannelLifetime > 0) ? Settings.SecureChannelLifetime : 120000);
        }
        #endregion

        #region ISecureChannel Members
        /// <summary>
        /// Gets the provider which creates objects used by the channel.
        /// </summary>
        /// <value>The provider.</value>
        public ISecurityProvider SecurityProvider { get; private set; }

        /// <summary>
        /// Gets the settings used by the channel.
        /// </summary>
        /// <value>The settings.</value>
        public SecureChannelSettings Settings { get; private set; }

        /// <summary>
        /// Gets the crypto provider being used by the channel.
        /// </summary>
        /// <value>The crypto provider.</value>
        public ICryptoProvider CryptoProvider { get; private set; }

        /// <summary>
        /// Gets the maximum size that can be sent over the channel.
        /// </summary>
        /// <value>The max size of the outgoing buffer.</value>
        public uint MaxOutgoingBufferSize { get; private set; }

        /// <summary>
        /// Gets the maximum size that can received over the channel.
        /// </summary>
        /// <value>The max size of the incoming buffer.</value>
        public uint MaxIncomingBufferSize { get; private set; }

        /// <summary>
        /// Gets the maximum size of a message that can be sent over the channel.
        /// </summary>
        /// <value>The max size of the outgoing message.</value>
        public uint MaxOutgoingMessageSize { get; private set; }

        /// <summary>
        /// Gets the maximum number of chunks that can be used for an outgoing message.
        /// </summary>
        public uint MaxOutgoingChunkCount { get; private set; }

        /// <summary>
        /// Gets the maximum number of chunks that can be used for an incoming message.
        /// </summary>
        public uint MaxIncomingChunkCount { get; private set; }

        /// <summary>
        /// Gets the secure channel lifetime.
        /// </summary>
        /// <value>The secure channel lifetime.</value>
        public uint SecureChannelLifetime { get; private set; }

        /// <summary>
        /// Gets the endpoint URL.
        /// </summary>
        /// <value>The endpoint URL.</value>
        public Uri EndpointUrl { get; private set; }

        /// <summary>
        /// Gets the security mode.
        /// </summary>
        /// <value>The security mode.</value>
        public MessageSecurityMode SecurityMode { get; private set; }

        /// <summary>
        /// Gets the security profile Uri.
        /// </summary>
        /// <value>The security profile Uri.</value>
        public string SecurityProfileUri { get; private set; }

        /// <summary>
        /// True if the channel is operating between client and server.
        /// </summary>
        /// <value><c>true</c> if server side; otherwise, <c>false</c>.</value>
        public bool ServerSide { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a channel established after a discovery request.
        /// </summary>
        /// <value><c>true</c> if the discovery only; otherwise, <c>false</c>.</value>
        public bool DiscoveryOnly { get; private set; }

        /// <summary>
        /// True if the Hello/Acknowledge handshake has been completed.
        /// </summary>
        /// <value><c>true</c> if acknowledge complete; otherwise, <c>false</c>.</value>
        public bool HelloAcknowledgeComplete { get; private set; }

        /// <summary>
        /// True if the first Open request/response has been issued.
        /// </summary>
        /// <value><c>true</c> if first token issued; otherwise, <c>false</c>.</value>
        public bool FirstTokenIssued { get; private set; }

        /// <summary>
        /// Gets the remote certificate.
        /// </summary>
        /// <value>The remote certificate.</value>
        public ICertificate RemoteCertificate { get; private set; }

        /// <summary>
        /// Gets the local certificate.
        /// </summary>
        /// <value>The local certificate.</value>
        public ICertificate LocalCertificate { get; private set; }

        /// <summary>
        /// Gets the id of the secure channel.
        /// </summary>
        /// <value>The secure channel id.</value>
        public uint SecureChannelId { get; private set; }

        /// <summary>
        /// Gets the last sequence number received.
        /// </summary>
        /// <value>The sequence number.</value>
        public uint RemoteSequenceNumber { get; private set; }

        /// <summary>
        /// Gets the identifier of the current security token.
        /// </summary>
        /// <value>The token id.</value>
        public uint CurrentTokenId { get; private set; }

        /// <summary>
        /// Gets the lifetime of the current security token.
        /// </summary>
        /// <value>The token lifetime.</value>
        public uint TokenLifetime { get; private set; }

        /// <summary>
        /// Gets or sets the current client key set.
        /// </summary>
        private KeySet CurrentClientKeySet { get; set; }

        /// <summary>
        /// Gets or sets the previous client key set.
        /// </summary>
        private KeySet PreviousClientKeySet { get; set; }

        /// <summary>
        /// Gets or sets the current server key set.
        /// </summary>
        private KeySet CurrentServerKeySet { get; set; }

        /// <summary>
        /// Gets or sets the previous server key set.
        /// </summary>
        private KeySet PreviousServerKeySet { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current key set is in use.
        /// </summary>
        private bool IsCurrentKeySetActive { get; set; }

        /// <summary>
        /// Increments and returns the local sequence number.
        /// </summary>
        private uint IncrementSequenceNumber()
        {
            // Interlocked.Increment on the 64-bit counter gives each concurrent caller a distinct
            // value. The modulo keeps the result within uint range: the counter starts at 0, so
            // the first number is 1, and a counter of 4294967295 maps to 0. Both the asymmetric
            // Open messages and every symmetric chunk draw from this one counter.
            return (uint)(Interlocked.Increment(ref m_localSequenceNumber) % UInt32.MaxValue);
        }

        /// <summary>
        /// Increments and returns the local request id.
        /// </summary>
        private uint IncremenRequestId()
        {
            // Same scheme for outgoing request ids: the first id handed out is 1, and
            // CreateRequest, CreateCloseRequest and CreateOpenSecureChannelRequest each consume
            // one.
            return (uint)(Interlocked.Increment(ref m_localRequestId) % UInt32.MaxValue);
        }

        /// <summary>
        /// Gets the time that the current token was created.
        /// </summary>
        public DateTime TokenCreationTime { get; private set; }

        /// <summary>
        /// Gets the default token lifetime.
        /// </summary>
        public uint DefaultTokenLifetime { get; private set; }

        /// <summary>
        /// Gets the identifier of the previous security token.
        /// </summary>
        /// <value>The token id.</value>
        public uint PreviousTokenId { get; private set; }

        /// <summary>
        /// Gets the last sequence number sent.
        /// </summary>
        /// <value>The sequence number.</value>
        public uint LocalSequenceNumber
        {
            get
            {
                // Interlocked.Read makes the 64-bit read atomic on every platform. Applying the
                // same modulo as IncrementSequenceNumber makes this the last number handed out, or
                // 0 before any was sent.
                return (uint)(Interlocked.Read(ref m_localSequenceNumber) % UInt32.MaxValue);
            }
        }

        /// <summary>
        /// Gets the last request id sent.
        /// </summary>
        /// <value>The request id.</value>
        public uint LocalRequestId
        {
            get
            {
                // Reads the request id counter atomically with the same reduction, so it matches
                // the last id returned by IncremenRequestId.
                return (uint)(Interlocked.Read(ref m_localRequestId) % UInt32.MaxValue);
            }
        }

        /// <summary>
        /// Gets the last request id received.
        /// </summary>
        /// <value>The request id.</value>
        public uint RemoteRequestId { get; private set; }

        /// <summary>
        /// A flag indicating that no security was enabled during the handshake.
        /// </summary>
        /// <value><c>true</c> if security disabled; otherwise, <c>false</c>.</value>
        public bool SecurityDisabled { get; private set; }

        /// <summary>
        /// Gets or sets the client nonce.
        /// </summary>
        /// <value>The client nonce.</value>
        public byte[] ClientNonce { get; private set; }

        /// <summary>
        /// Gets or sets the server nonce.
        /// </summary>
        /// <value>The server nonce.</value>
        public byte[] ServerNonce { get; private set; }

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        /// <value>The user data.</value>
        public object UserData { get; set; }
        #endregion

        #region Hello/Acknowledge Handling
        /// <summary>
        /// Creates a reverse hello message.
        /// </summary>
        /// <param name="serverUri">The server uri.</param>
        /// <param name="endpointUrl">The URL.</param>
        /// <returns>A buffer that contains the reverse hello message.</returns>
        public ArraySegment<byte> CreateReverseHello(string serverUri, string endpointUrl)
        {
            // Both strings must be absolute URIs; a null string fails the check before
            // IsWellFormedUriString is called.
            if (serverUri == null || !Uri.IsWellFormedUriString(serverUri, UriKind.Absolute))
            {
                throw new ArgumentException("ServerUri is not a valid URL.", nameof(serverUri));
            }

            if (endpointUrl == null || !Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
            {
                throw new ArgumentException("EndpointUrl is not a valid URL.", nameof(endpointUrl));
            }

            // Both strings are capped at 4096 characters, the same limit ProcessReverseHello
            // enforces on receipt.
            if (serverUri.Length > 4096)
            {
                throw new ArgumentException("ServerUri is too long.", nameof(serverUri));
            }

            if (endpointUrl.Length > 4096)
            {
                throw new ArgumentException("EndpointUrl is too long.", nameof(endpointUrl));
            }

            // Only the flag changes; no crypto provider or certificate is set up by this message.
            ServerSide = false;

            // get a buffer to fill.
            byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateReverseHello");

            // On success the returned segment carries the pooled buffer and the caller must return
            // it. On any failure the buffer is handed back here before rethrowing.
            try
            {
                // encode the message.
                using (var encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    // encode the header.
                    encoder.WriteUInt32(null, TcpMessageType.ReverseHello);
                    // Placeholder for the total message size; it is overwritten once the body
                    // length is known.
                    encoder.WriteUInt32(null, 0);

                    encoder.WriteString(null, serverUri);
                    encoder.WriteString(null, endpointUrl);

                    // The back-patch measures the bytes written so far, header included, writes
                    // that count at offset 4 and restores the position. If the two strings encode
                    // to 60 bytes, size is 8 + 60 = 68.
                    int size = encoder.Position;

                    // update message size.
                    encoder.Position = 4;
                    encoder.WriteUInt32(null, (uint)size);
                    encoder.Position = size;

                    // return the new buffer.
                    return new ArraySegment<byte>(buffer, 0, size);
                }
            }
            catch
            {
                // Returns the buffer only on failure; on success the caller owns it.
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateReverseHello");
                throw;
            }
        }

        /// <summary>
        /// Creates a hello message.
        /// </summary>
        /// <param name="endpointUrl">The URL.</param>
        /// <param name="securityMode">The security mode.</param>
        /// <param name="securityProfileUri">The security profile URI.</param>
        /// <param name="remoteCertificate">The remote certificate.</param>
        public ArraySegment<byte> CreateHello(
            string endpointUrl,
            MessageSecurityMode securityMode = MessageSecurityMode.None,
            string securityProfileUri = null,
            ICertificate remoteCertificate = null)
        {
            // The URL must be an absolute URI; null is rejected before parsing.
            if (endpointUrl == null || !Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
            {
                throw new ArgumentException("EndpointUrl is not a valid URL.", nameof(remoteCertificate));
            }

            // Selecting mode None, or passing no profile URI, forces the None policy and marks
            // security as disabled, so no certificates are needed later. A real profile without a
            // remote certificate is refused, because encryption needs the peer's public key.
            if (securityMode == MessageSecurityMode.None)
            {
                securityProfileUri = SecurityPolicyUri.None;
                // SecurityDisabled is only ever set to true in this class, so once a channel is
                // unsecured it stays that way.
                SecurityDisabled = true;
            }
            else if (securityProfileUri == null)
            {
                securityProfileUri = SecurityPolicyUri.None;
                SecurityDisabled = true;
            }
            else if (securityProfileUri != SecurityPolicyUri.None && remoteCertificate == null)
            {
                // remote certificate must be available unless security is disabled.
                throw new ArgumentNullException(nameof(remoteCertificate));
            }

            // choose the security profile and remote certificate.
            EndpointUrl = new Uri(endpointUrl);
            // The chosen endpoint, mode, profile and certificate are stored before the checks
            // below, which read them through the properties.
            SecurityMode = securityMode;
            SecurityProfileUri = securityProfileUri;
            RemoteCertificate = remoteCertificate;
            ServerSide = false;

            // check if the security profile is supported.
            if (Settings.AllowedSecurityProfileUris != null && Settings.AllowedSecurityProfileUris.IndexOf(securityProfileUri) < 0)
            {
                // When an allowed list is configured, the effective profile must appear in it,
                // including the None URI when security was forced off. A null list places no
                // restriction here.
                throw new ArgumentException("Security profile is not allowed.", nameof(securityProfileUri));
            }

            // create the crypto provider.
            var settings = new CryptoProviderSettings { SecurityProfileUri = SecurityProfileUri };
            // The crypto provider is created from the effective profile, so later size, padding
            // and nonce queries all follow that profile. It is also needed when security is
            // disabled, because nonce length and signature size are read from it.
            CryptoProvider = SecurityProvider.CreateCryptoProvider(settings);

            // check the for certificate key size restrictions.
            if (!CryptoProvider.IsCertificateAllowed(RemoteCertificate))
            {
                // The remote certificate is checked against the profile's own key rules before any
                // message is built.
                throw new ArgumentException("Server certificate does not support the specified security profile.", nameof(remoteCertificate));
            }

            // choose the local certificate.
            this.LocalCertificate = null;

            // The first configured local certificate that the provider accepts for this profile
            // wins, so the order of Settings.LocalCertificates sets the preference.
            if (Settings.LocalCertificates != null)
            {
                for (int ii = 0; ii < Settings.LocalCertificates.Count; ii++)
                {
                    if (CryptoProvider.IsCertificateAllowed(Settings.LocalCertificates[ii]))
                    {
                        LocalCertificate = Settings.LocalCertificates[ii];
                        break;
                    }
                }
            }

            // A local certificate is only required when security is enabled; with security
            // disabled LocalCertificate may stay null.
            if (LocalCertificate == null && !SecurityDisabled)
            {
                throw new ArgumentException("No available certificate supports the specified security profile.", nameof(securityProfileUri));
            }

            // get a buffer to fill.
            byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateHello");

            // Pool ownership follows the same rule as CreateReverseHello.
            try
            {
                // encode the message.
                using (var encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    // encode the header.
                    encoder.WriteUInt32(null, TcpMessageType.Hello);
                    encoder.WriteUInt32(null, 0);

                    // ProtocolVersion.
                    encoder.WriteUInt32(null, 0);

                    // ReceiveBufferSize.
                    encoder.WriteUInt32(null, Settings.MaxBufferSize);

                    // SendBufferSize.
                    encoder.WriteUInt32(null, Settings.MaxBufferSize);

                    // MaxMessageSize.
                    encoder.WriteUInt32(null, Settings.MaxMessageSize);

                    // MaxChunkCount.
                    uint maxChunkCount = Settings.MaxChunkCount;

                    // The advertised chunk count is capped at the smallest count that can carry
                    // MaxMessageSize in MaxBufferSize pieces. With MaxMessageSize 100000 and
                    // MaxBufferSize 65536, 100000/65536 = 1 with remainder 34464, giving 2. A
                    // configured 5 or 0 both become 2, and a configured 1 stays 1. A
                    // MaxMessageSize of 0 yields 0.
                    if (maxChunkCount == 0 || maxChunkCount >= Settings.MaxMessageSize / Settings.MaxBufferSize)
                    {
                        maxChunkCount = Settings.MaxMessageSize / Settings.MaxBufferSize;

                        // The remainder test rounds the integer division up; when the division is
                        // exact, no extra chunk is added.
                        if (Settings.MaxMessageSize % Settings.MaxBufferSize > 0)
                        {
                            maxChunkCount++;
                        }
                    }

                    encoder.WriteUInt32(null, maxChunkCount);

                    // The endpoint URL is the last field, so the position after it is the full
                    // message length used in the back-patch below.
                    encoder.WriteString(null, endpointUrl);

                    int size = encoder.Position;

                    // update message size.
                    encoder.Position = 4;
                    encoder.WriteUInt32(null, (uint)size);
                    encoder.Position = size;

                    // return the new buffer.
                    return new ArraySegment<byte>(buffer, 0, size);
                }
            }
            catch
            {
                // Returns the buffer only on failure.
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateHello");
                throw;
            }
        }

        /// <summary>
        /// Parses a hello message.
        /// </summary>
        /// <param name="request">The request.</param>
        private void ParseHello(ArraySegment<byte> request)
        {
            // A Hello is only valid on the server side and only once per channel.
            if (HelloAcknowledgeComplete || !ServerSide)
            {
                throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected Hello message.");
            }

            // The flag is set before decoding, so even a malformed Hello blocks any later Hello on
            // this channel.
            HelloAcknowledgeComplete = true;

            using (var decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                uint messageType = decoder.ReadUInt32(null);
                if (messageType != TcpMessageType.Hello)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Hello message.");
                }

                // The encoded size field is read past without being compared with the segment
                // length.
                decoder.ReadUInt32(null);

                uint protocolVersion = decoder.ReadUInt32(null);

                // Only protocol version 0 is accepted.
                if (protocolVersion != 0)
                {
                    throw new StatusException(StatusCodes.BadProtocolVersionUnsupported, "UA TCP protocol version unsupported.");
                }

                // The peer's receive buffer bounds the chunks this end sends. Announcements below
                // MinMessageSize are refused.
                uint receiveBufferSize = decoder.ReadUInt32(null);

                if (receiveBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Receive buffer size too small.");
                }

                // The outgoing chunk size is the smaller of the peer's receive size and our own
                // MaxBufferSize. For example, a peer with 65536 and a local maximum of 16384 gives
                // 16384.
                MaxOutgoingBufferSize = (receiveBufferSize > Settings.MaxBufferSize) ? Settings.MaxBufferSize : receiveBufferSize;

                uint sendBufferSize = decoder.ReadUInt32(null);

                if (sendBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Send buffer size too small.");
                }

                // The peer's send buffer, clamped the same way, bounds the chunks this end must
                // accept; CheckMessage enforces it on every chunk.
                MaxIncomingBufferSize = (sendBufferSize > Settings.MaxBufferSize) ? Settings.MaxBufferSize : sendBufferSize;

                // Both peer limits are stored raw; zero values are replaced after tracing.
                MaxOutgoingMessageSize = decoder.ReadUInt32(null);
                MaxOutgoingChunkCount = decoder.ReadUInt32(null);

                string endpointUrl = decoder.ReadString(null);

                // The URL must be an absolute URI; a null string also fails this check.
                if (!Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
                {
                    throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "The endpoint URL in the hello was not valid: {0}", endpointUrl);
                }

                // Negotiated values are written to the trace only when data tracing is enabled.
                if (Trace.IncludeData)
                {
                    TraceBlock traceBlock = Trace.StartDataBlock();
                    Trace.Data(traceBlock, "DefaultSecureChannel.ParseHello {");
                    Trace.Data(traceBlock, "   receiveBufferSize = {0}", receiveBufferSize);
                    Trace.Data(traceBlock, "   sendBufferSize = {0}", sendBufferSize);
                    Trace.Data(traceBlock, "   MaxIncomingBufferSize = {0}", MaxIncomingBufferSize);
                    Trace.Data(traceBlock, "   MaxOutgoingMessageSize = {0}", MaxOutgoingMessageSize);
                    Trace.Data(traceBlock, "   MaxOutgoingChunkCount = {0}", MaxOutgoingChunkCount);
                    Trace.Data(traceBlock, "   endpointUrl = {0}", endpointUrl);
                    Trace.Data(traceBlock, "}");
                    Trace.EndDataBlock(traceBlock);
                }

                // The endpoint the client asked for is recorded only after validation.
                EndpointUrl = new Uri(endpointUrl);

                // A zero message size from the peer means no stated limit, so our own
                // MaxMessageSize applies.
                if (MaxOutgoingMessageSize == 0)
                {
                    MaxOutgoingMessageSize = Settings.MaxMessageSize;
                }

                if (MaxOutgoingChunkCount == 0)
                {
                    // A zero chunk count is derived as the quotient plus one, even when the
                    // division is exact. For example, 65536/16384 = 4 gives 5, and 100000/16384 =
                    // 6 gives 7.
                    MaxOutgoingChunkCount = (MaxOutgoingMessageSize / MaxOutgoingBufferSize) + 1;
                }
            }
        }

        /// <summary>
        /// Processes the reverse hello message.
        /// </summary>
        /// <param name="request">The request.</param>
        public ReverseConnectData ProcessReverseHello(ArraySegment<byte> request)
        {
            // The flag is set before the state check, so it changes even when the message is later
            // rejected.
            ServerSide = true;

            // A ReverseHello is refused once the Hello/Acknowledge exchange has completed. This
            // method itself does not set HelloAcknowledgeComplete.
            if (HelloAcknowledgeComplete)
            {
                throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected ReverseHello message.");
            }

            using (var decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                uint messageType = decoder.ReadUInt32(null);
                if (messageType != TcpMessageType.ReverseHello)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a ReverseHello message.");
                }

                // The size field is skipped, as in ParseHello.
                decoder.ReadUInt32(null);

                var serverUri = decoder.ReadString(null);

                // Received URIs get the same null, length and absolute-URI checks that
                // CreateReverseHello applies before sending.
                if (serverUri == null || serverUri.Length > 4096 || !Uri.IsWellFormedUriString(serverUri, UriKind.Absolute))
                {
                    throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "The serverUri in the ReverseHello was not valid: {0}", serverUri);
                }

                var endpointUrl = decoder.ReadString(null);

                if (endpointUrl == null || endpointUrl.Length > 4096 || !Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
                {
                    throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "The endpointUrl in the ReverseHello was not valid: {0}", endpointUrl);
                }

                if (Trace.IncludeData)
                {
                    var traceBlock = Trace.StartDataBlock();
                    Trace.Data(traceBlock, "DefaultSecureChannel.ParseReverseHello {");
                    Trace.Data(traceBlock, "   serverUri = {0}", serverUri);
                    Trace.Data(traceBlock, "   endpointUrl = {0}", endpointUrl);
                    Trace.Data(traceBlock, "}");
                    Trace.EndDataBlock(traceBlock);
                }

                // Only the two strings are returned; apart from ServerSide, no channel state
                // changes.
                return new ReverseConnectData() {
                    ServerUri = serverUri,
                    EndpointUrl = endpointUrl
                };
            }
        }

        /// <summary>
        /// Processes the hello message.
        /// </summary>
        /// <param name="request">The request.</param>
        public ArraySegment<byte> ProcessHello(ArraySegment<byte> request)
        {
            // ServerSide must be true before ParseHello runs, because ParseHello rejects a Hello
            // on the client side.
            ServerSide = true;

            // ParseHello fills the negotiated sizes that the Acknowledge echoes back, and it
            // throws before any buffer is taken.
            ParseHello(request);

            // create a buffer to fill.
            int size = 0;
            // Pool ownership follows the same rule as the other builders: the caller owns the
            // buffer on success, and it is returned here on failure.
            byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.ProcessHello");

            try
            {
                // encode the message.
                using (var encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    // encode the header.
                    encoder.WriteUInt32(null, TcpMessageType.Acknowledge);
                    encoder.WriteUInt32(null, 0);

                    // ProtocolVersion.
                    encoder.WriteUInt32(null, 0);

                    // ReceiveBufferSize.
                    encoder.WriteUInt32(null, MaxIncomingBufferSize);

                    // SendBufferSize.
                    encoder.WriteUInt32(null, MaxOutgoingBufferSize);

                    // MaxMessageSize.
                    encoder.WriteUInt32(null, Settings.MaxMessageSize);

                    // MaxChunkCount.
                    MaxIncomingChunkCount = CalculateMaxIncomingChunkCount();
                    // The incoming chunk limit is computed only now, after ParseHello has set
                    // MaxIncomingBufferSize, which the formula divides by.
                    encoder.WriteUInt32(null, MaxIncomingChunkCount);

                    // The size is captured inside the using block so the segment can be built
                    // after the encoder is disposed.
                    size = encoder.Position;

                    // update message size.
                    encoder.Position = 4;
                    encoder.WriteUInt32(null, (uint)size);
                    encoder.Position = size;
                }

                // return the new buffer.
                return new ArraySegment<byte>(buffer, 0, size);
            }
            catch
            {
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.ProcessHello");
                throw;
            }
        }
        #endregion

        #region OpenSecureChannel Handling

        /// <summary>
        /// Appends asymmetric padding so the encrypted region fits the provider's block layout,
        /// then leaves a gap for the signature. The length passed to the provider counts the bytes
        /// already after startOfEncryption, the padding size field and the signature. The padding
        /// count N is written as 1 + N bytes of its low byte, followed by a high byte when the
        /// certificate key exceeds 2048 bits. For example, a 2048-bit key and N = 10 writes 11
        /// bytes of value 10. Nothing is written when security is disabled.
        /// </summary>
        private void EncodeAsymmetricPadding(BinaryEncoder encoder, ICertificate certificate, int startOfEncryption, int signatureSize)
        {
            if (!SecurityDisabled)
            {
                int position = encoder.Position - startOfEncryption;
                // The padding size field is two bytes when the recipient's key exceeds 2048 bits,
                // and one byte otherwise. AsymmetricDecrypt applies the same rule with its own
                // certificate.
                var encryptionPaddingSize = PlatformUtils.GetPublicKeySize(certificate) > 2048 ? 2 : 1;

                // add the encryption and signature overhead.
                position += encryptionPaddingSize;
                position += signatureSize;

                // calculate padding size.
                int plainTextBlockSize = CryptoProvider.GetAsymmetricPadding(certificate, position);
                // Only the low 8 bits fill the padding bytes; with a two-byte field the high 8
                // bits are written last.
                byte paddingByte = (byte)(plainTextBlockSize & 0xFF);

                encoder.WriteByte(null, paddingByte);

                for (int ii = 0; ii < plainTextBlockSize; ii++)
                {
                    encoder.WriteByte(null, paddingByte);
                }

                // The high byte goes last, directly before the signature, which is where
                // AsymmetricDecrypt looks for the most significant byte.
                if (encryptionPaddingSize > 1)
                {
                    encoder.WriteByte(null, (byte)((plainTextBlockSize & 0xFF00) >> 8));
                }

                // skip space for signature.
                encoder.Position += signatureSize;
            }
        }

        /// <summary>
        /// Same capping rule as in CreateHello, but divided by the negotiated
        /// MaxIncomingBufferSize, which is at least MinMessageSize once a Hello or Acknowledge has
        /// been parsed. For example, MaxMessageSize 1048576 and incoming size 65536 give exactly
        /// 16; a configured 10 is kept, and a configured 0 or 20 becomes 16.
        /// </summary>
        private uint CalculateMaxIncomingChunkCount()
        {
            var maxChunkCount = Settings.MaxChunkCount;
            if (maxChunkCount == 0 || maxChunkCount >= Settings.MaxMessageSize / MaxIncomingBufferSize)
            {
                maxChunkCount = Settings.MaxMessageSize / MaxIncomingBufferSize;

                if (Settings.MaxMessageSize % MaxIncomingBufferSize > 0)
                {
                    maxChunkCount++;
                }
            }

            return maxChunkCount;
        }

        /// <summary>
        /// Parses an acknowledge message.
        /// </summary>
        /// <param name="request">The request.</param>
        private void ParseAcknowledge(ArraySegment<byte> request)
        {
            // An Acknowledge is only valid on the client side and only once.
            if (HelloAcknowledgeComplete || ServerSide)
            {
                throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected Acknowledge message.");
            }

            // Set before decoding, so a broken Acknowledge also blocks any retry on this channel.
            HelloAcknowledgeComplete = true;

            using (var decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                uint messageType = decoder.ReadUInt32(null);

                if (messageType != TcpMessageType.Acknowledge)
                {
                    // A server that refuses the Hello answers with an Error message; its code and
                    // reason are decoded and raised as ErrorMessageStatusException.
                    if (messageType == TcpMessageType.Error)
                    {
                        throw new ErrorMessageStatusException(ProcessErrorResponse(request));
                    }

                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Acknowledge message.");
                }

                uint messageSize = decoder.ReadUInt32(null);

                // Unlike ParseHello, the announced size of the Acknowledge is checked against our
                // own MaxBufferSize.
                if (messageSize > Settings.MaxBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "Acknowledge chunk is too large.");
                }

                uint protocolVersion = decoder.ReadUInt32(null);

                if (protocolVersion != 0)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "UA TCP protocol version unsupported.");
                }

                uint receiveBufferSize = decoder.ReadUInt32(null);

                if (receiveBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Receive buffer size too small.");
                }

                // The same clamping as in ParseHello: the server's receive size bounds our
                // outgoing chunks, and its send size bounds the chunks we accept.
                MaxOutgoingBufferSize = (receiveBufferSize > Settings.MaxBufferSize) ? Settings.MaxBufferSize : receiveBufferSize;

                uint sendBufferSize = decoder.ReadUInt32(null);

                if (sendBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Send buffer size too small.");
                }

                MaxIncomingBufferSize = (sendBufferSize > Settings.MaxBufferSize) ? Settings.MaxBufferSize : sendBufferSize;

                MaxOutgoingMessageSize = decoder.ReadUInt32(null);
                MaxOutgoingChunkCount = decoder.ReadUInt32(null);
                // Must run after MaxIncomingBufferSize is set above, because the chunk count is
                // derived from it.
                MaxIncomingChunkCount = CalculateMaxIncomingChunkCount();

                if (Trace.IncludeData)
                {
                    TraceBlock traceBlock = Trace.StartDataBlock();
                    Trace.Data(traceBlock, "DefaultSecureChannel.ParseAcknowledge {");
                    Trace.Data(traceBlock, "   receiveBufferSize = {0}", receiveBufferSize);
                    Trace.Data(traceBlock, "   sendBufferSize = {0}", sendBufferSize);
                    Trace.Data(traceBlock, "   MaxIncomingBufferSize = {0}", MaxIncomingBufferSize);
                    Trace.Data(traceBlock, "   MaxOutgoingMessageSize = {0}", MaxOutgoingMessageSize);
                    Trace.Data(traceBlock, "   MaxOutgoingChunkCount = {0}", MaxOutgoingChunkCount);
                    Trace.Data(traceBlock, "}");
                    Trace.EndDataBlock(traceBlock);
                }

                // Zero limits from the server get the same fallbacks as in ParseHello.
                if (MaxOutgoingMessageSize == 0)
                {
                    MaxOutgoingMessageSize = Settings.MaxMessageSize;
                }

                if (MaxOutgoingChunkCount == 0)
                {
                    MaxOutgoingChunkCount = (MaxOutgoingMessageSize / MaxOutgoingBufferSize) + 1;
                }
            }
        }

        /// <summary>
        /// Processes the acknowledge message.
        /// </summary>
        /// <param name="request">The request.</param>
        public void ProcessAcknowledge(ArraySegment<byte> request)
        {
            // The lock keeps the handshake fields consistent with the other locked operations that
            // read them.
            lock (m_lock)
            {
                ParseAcknowledge(request);
            }
        }

        /// <summary>
        /// Creates an error response.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="reason">The reason.</param>
        public ArraySegment<byte> CreateErrorResponse(uint errorCode, String reason)
        {
            // Pool ownership follows the same rule as the other message builders.
            byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateErrorResponse");

            try
            {
                using (var encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    encoder.WriteUInt32(null, TcpMessageType.Error);
                    // Size placeholder, back-patched below.
                    encoder.WriteUInt32(null, 0);

                    encoder.WriteUInt32(null, errorCode);

                    // For BadSecurityChecksFailed, a null string is sent in place of the reason,
                    // so no details of a failed security check go to the peer.
                    if (errorCode == StatusCodes.BadSecurityChecksFailed)
                    {
                        encoder.WriteString(null, null);
                    }
                    else
                    {
                        encoder.WriteString(null, reason);
                    }

                    // Back-patches the total size at offset 4, the same way the handshake builders
                    // do.
                    int size = encoder.Position;

                    encoder.Position = 4;
                    encoder.WriteUInt32(null, (uint)size);
                    encoder.Position = size;

                    return new ArraySegment<byte>(buffer, 0, size);
                }
            }
            catch
            {
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateErrorResponse");
                throw;
            }
        }

        /// <summary>
        /// Gets the request header.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="endOfData">The end of data.</param>
        /// <returns>Gets the request header in a compete message</returns>
        private RequestHeader GetRequestHeader(byte[] message, int offset, int endOfData)
        {
            // Takes m_lock because it appends to and then empties the shared chunk cache.
            lock (m_lock)
            {
                // skip the message type and body size and decode the remaining data.
                using (var decoder = new BinaryDecoder(message, offset + UnencryptedSymmetricHeaderSize, endOfData - UnencryptedSymmetricHeaderSize, Settings.MessageContext))
                {
                    // The sequence number and request id are read past without checks;
                    // ProcessMessage is where those checks happen.
                    decoder.ReadUInt32(null); // sequence number.
                    decoder.ReadUInt32(null); // request id.

                    // re-assembly the buffer by adding only the message data.
                    m_cache.Add(new ArraySegment<byte>(message, offset + SymmetricHeaderSize, endOfData - SymmetricHeaderSize));
                }

                // re-assemble message from chunks.
                var bufferStream = new BufferStream(m_cache);

                // The current chunk's body (header and trailer excluded) is added after any
                // earlier partial chunks, so the request header can be decoded even from a
                // multi-chunk request.
                try
                {
                    using (var decoder = new BinaryDecoder(bufferStream, Settings.MessageContext))
                    {
                        decoder.ReadNodeId(null); // node id.

                        // Only the type NodeId and the RequestHeader are decoded; the rest of the
                        // body is ignored.
                        var requestHeader = (RequestHeader)decoder.ReadEncodeable(null, typeof(RequestHeader));
                        return requestHeader;
                    }
                }
                finally
                {
                    // clean up.
                    foreach (var segment in m_cache)
                    {
                        // Every cached buffer, including the one just added, returns to the pool
                        // whether decoding succeeded or failed, so after this call the caller no
                        // longer owns the message buffer.
                        Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                    }

                    m_cache.Clear();
                }
            }
        }

        /// <summary>
        /// Creates a service result from an error message.
        /// </summary>
        public BufferCollection CreateServiceFault(ArraySegment<byte> messageSegment, StatusCode error)
        {
            // Builds a ServiceFault response to a received request chunk, carrying the given error
            // and the request's handle. It repeats ProcessMessage's header check, key selection,
            // decryption and signature check, but skips sequence tracking and waits for no further
            // chunks.
            var message = messageSegment.Array;
            var size = messageSegment.Count;
            var offset = messageSegment.Offset;
            uint messageType;
            int messageSize;
            uint tokenId;
            int startOfEncryption;

            // Rejects chunks with a wrong type, channel id or token, or chunks that are too large,
            // before any cryptography runs.
            CheckMessage(message, offset, size, out messageType, out messageSize, out tokenId, out startOfEncryption);

            // get the security keys.
            var keyset = SelectKeySetForRequest(tokenId);
            // Without security the whole chunk counts as data.
            int endOfData = messageSize;

            // check if the message needs to be decrypted.
            if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
            {
                // After decryption, message refers to a fresh buffer at offset 0, so the original
                // segment's buffer can go back to the pool at once.
                DecryptMessage(messageSize, keyset, startOfEncryption, ref offset, ref message);

                // free original buffer.
                Settings.BufferManager.ReturnBuffer(messageSegment.Array, "DefaultSecureChannel.ProcessMessage");
            }

            // verify the signature and get the end of the buffer.
            if (!SecurityDisabled)
            {
                // Strips the signature and, under SignAndEncrypt, the padding, leaving endOfData
                // at the end of the body.
                VerifySignatureAndGetEndOfData(message, messageSize, offset, keyset, out endOfData);
            }

            // decode the request header.
            var requestHeader = GetRequestHeader(message, offset, endOfData);

            // The fault is framed through CreateResponse, so it uses the response key set
            // selection and the current chunk limits.
            return CreateResponse(requestHeader.RequestHandle, null, new ServiceFault {
                ResponseHeader = new ResponseHeader {
                    RequestHandle = requestHeader.RequestHandle,
                    ServiceResult = error
                }
            });
        }

        /// <summary>
        /// Processes the error message.
        /// </summary>
        /// <param name="request">The request.</param>
        public StatusCode ProcessErrorResponse(ArraySegment<byte> request)
        {
            // Decodes an Error message into a StatusCode that carries the reason text.
            // ParseAcknowledge, ParseOpenSecureChannelResponse and CheckMessage call it when an
            // Error arrives in place of the expected message.
            using (var decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                uint messageType = decoder.ReadUInt32(null);

                if (messageType != TcpMessageType.Error)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Error message.");
                }

                // The size field is skipped; the code and reason follow directly.
                decoder.ReadUInt32(null);

                // Parse
                uint code = decoder.ReadUInt32(null);
                string reason = decoder.ReadString(null);

                // Construct the status code
                return new StatusCode(code, reason);
            }
        }

        /// <summary>
        /// Creates an open secure channel request.
        /// </summary>
        /// <param name="requestType">The request type.</param>
        public ArraySegment<byte> CreateOpenSecureChannelRequest(SecurityTokenRequestType requestType)
        {
            // The whole build runs under m_lock because it resets and reads token state and key
            // sets that the receive paths also use.
            lock (m_lock)
            {
                int messageSize = 0;

                // get a buffer to fill.
                var message = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateOpenSecureChannelRequest");

                // The state checks below are inside the try, so a rejected call still returns the
                // pooled buffer through the outer catch.
                try
                {
                    // validate parameters and get the buffer
                    if (FirstTokenIssued && requestType == SecurityTokenRequestType.Issue)
                    {
                        // An Issue is allowed only before the first token, and a Renew only after
                        // it.
                        throw new StatusException(StatusCodes.BadInvalidState, "Cannot open a channel a second time.");
                    }

                    if (!FirstTokenIssued && requestType == SecurityTokenRequestType.Renew)
                    {
                        throw new StatusException(StatusCodes.BadInvalidState, "Cannot renew a token before the channel is opened.");
                    }

                    int asymmetricSignatureSize = 0;
                    int keyDataSize = 0;
                    int paddingSize = 0;

                    // The signature size comes from our own certificate, because we sign with it.
                    if (!SecurityDisabled)
                    {
                        asymmetricSignatureSize = CryptoProvider.GetAsymmetricSignatureSize(LocalCertificate);
                    }

                    int startOfEncryption = 0;
                    int endOfPlainText = 0;

                    //  encode the message.
                    using (var encoder = new BinaryEncoder(message, 0, message.Length, Settings.MessageContext))
                    {
                        // An Issue starts from a clean state: channel id 0 (the server assigns the
                        // real one), no tokens and no key sets. IsCurrentKeySetActive is set so
                        // the first key sets are used as soon as they exist.
                        if (requestType == SecurityTokenRequestType.Issue)
                        {
                            SecureChannelId = 0;
                            CurrentTokenId = 0;
                            TokenLifetime = DefaultTokenLifetime;
                            TokenCreationTime = DateTime.MinValue;

                            PreviousClientKeySet = null;
                            CurrentClientKeySet = null;
                            PreviousServerKeySet = null;
                            CurrentServerKeySet = null;
                            IsCurrentKeySetActive = true;
                        }

                        // encode the header.
                        encoder.WriteUInt32(null, TcpMessageType.OpenSecureChannel);
                        encoder.WriteUInt32(null, 0);

                        // Zero on an Issue; on a Renew, the id the server assigned.
                        encoder.WriteUInt32(null, SecureChannelId);
                        encoder.WriteString(null, SecurityProfileUri);

                        // Without security the certificate and thumbprint fields are written as
                        // nulls.
                        if (SecurityDisabled)
                        {
                            encoder.WriteByteString(null, null);
                            encoder.WriteString(null, null);
                        }
                        else
                        {
                            // Our certificate is sent with its chain unless DisableIncludeChains
                            // is set. The server's certificate is identified by its thumbprint,
                            // converted from its string form to bytes.
                            encoder.WriteByteString(null, LocalCertificate.GetRawData(!Settings.DisableIncludeChains));
                            encoder.WriteByteString(null, (byte[])ByteString.Parse(RemoteCertificate.Thumbprint));
                        }

                        // Everything from here on is signed and, when security is enabled,
                        // asymmetrically encrypted; the bytes before it stay readable to the
                        // server.
                        startOfEncryption = encoder.Position;

                        // write a new client nonce.
                        ClientNonce = new byte[CryptoProvider.SecureChannelNonceLength];
                        // A fresh nonce is drawn for every Issue or Renew.
                        // ProcessOpenSecureChannelResponse later combines it with the server nonce
                        // to derive the key sets, so it must not change until the response
                        // arrives.
                        CryptoProvider.GetRandomBytes(ClientNonce, 0, ClientNonce.Length);

                        // create the body.
                        uint sequenceNumber = IncrementSequenceNumber();
                        // The sequence number and request id come from the same counters as
                        // symmetric chunks, so numbering continues across Open and service
                        // messages.
                        uint requestId = IncremenRequestId();

                        encoder.WriteUInt32(null, sequenceNumber);
                        encoder.WriteUInt32(null, requestId);

                        encoder.WriteNodeId(null, ObjectIds.OpenSecureChannelRequest_Encoding_DefaultBinary);
                        encoder.WriteEncodeable(null, new RequestHeader(), null);

                        // ClientProtocolVersion.
                        encoder.WriteUInt32(null, 0);
                        // The request type, security mode, client nonce and requested lifetime
                        // follow the protocol version, in that order.
                        encoder.WriteInt32(null, (int)requestType);
                        encoder.WriteInt32(null, (int)SecurityMode);

                        encoder.WriteByteString(null, ClientNonce);
                        // The client always asks for DefaultTokenLifetime; the server may revise
                        // it.
                        encoder.WriteUInt32(null, DefaultTokenLifetime);

                        // needed to determine padding later.
                        EncodeAsymmetricPadding(encoder, RemoteCertificate, startOfEncryption, asymmetricSignatureSize);

                        // At this point messageSize is the plaintext end, including the empty
                        // signature gap left by EncodeAsymmetricPadding.
                        messageSize = encoder.Position;
                        // Despite its name, paddingSize here is the length of the signed region:
                        // every byte before the signature gap.
                        paddingSize = messageSize - asymmetricSignatureSize;
                        // Despite its name, endOfPlainText is the plaintext length counted from
                        // startOfEncryption, signature included, which is what gets encrypted.
                        endOfPlainText = messageSize - startOfEncryption;

                        if (!SecurityDisabled)
                        {
                            // The header must announce the encrypted length. For example, with
                            // startOfEncryption at 1500 and a ciphertext size of 768 from the
                            // provider, messageSize becomes 2268.
                            keyDataSize = CryptoProvider.GetAsymmetricEncryptedDataSize(RemoteCertificate, messageSize - startOfEncryption);

                            // update message size.
                            messageSize = startOfEncryption + keyDataSize;
                        }

                        // update message size.
                        encoder.Position = 4;
                        // The size field is written before signing, so the signature covers the
                        // final size.
                        encoder.WriteUInt32(null, (uint)messageSize);
                        encoder.Position = messageSize;

                        // sign the buffer.
                        if (!SecurityDisabled)
                        {
                            // The signature covers the header and the padded plaintext, and is
                            // written into the gap reserved after the padding.
                            CryptoProvider.AsymmetricSign(
                                 LocalCertificate,
                                 new ArraySegment<byte>(message, 0, paddingSize),
                                 new ArraySegment<byte>(message, paddingSize, asymmetricSignatureSize));
                        }
                    }

                    // encrypt the message.
                    if (!SecurityDisabled)
                    {
                        // allocate the encrypted buffer.
                        byte[] encryptedMessage = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateOpenSecureChannelRequest");

                        // The ciphertext goes into a second pooled buffer at the same offset, the
                        // readable header is copied in front, and the plaintext buffer is
                        // returned.
                        try
                        {
                            // encrypt buffer.
                            CryptoProvider.AsymmetricEncrypt(
                                RemoteCertificate,
                                new ArraySegment<byte>(message, startOfEncryption, endOfPlainText),
                                new ArraySegment<byte>(encryptedMessage, startOfEncryption, keyDataSize));

                            // copy the unencrypted header.
                            Buffer.BlockCopy(message, 0, encryptedMessage, 0, startOfEncryption);

                            // free original buffer and update references.
                            Settings.BufferManager.ReturnBuffer(message, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                            // From here on the outer catch would return the encrypted buffer in
                            // place of the plaintext one.
                            message = encryptedMessage;
                        }
                        catch (Exception e)
                        {
                            // A failure here returns only the new buffer; the outer catch then
                            // returns the plaintext buffer, which message still refers to.
                            Settings.BufferManager.ReturnBuffer(encryptedMessage, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                            throw new StatusException(e, StatusCodes.BadEncodingError);
                        }
                    }

                    // return the buffer.
                    return new ArraySegment<byte>(message, 0, messageSize);
                }
                catch
                {
                    // free encrypted buffer.
                    Settings.BufferManager.ReturnBuffer(message, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                    // Returns whichever buffer message refers to at the moment of failure.
                    throw;
                }
            }
        }

        /// <summary>
        /// Decrypts an asymmetric encrypted message.
        /// </summary>
        private byte[] AsymmetricDecrypt(byte[] message, int messageSize, int startOfEncryption)
        {
            // Returns null when security is disabled; callers then keep reading the original
            // buffer.
            byte[] decryptedMessage = null;
            int decryptedSize = messageSize;

            if (!SecurityDisabled)
            {
                // The plaintext size is derived from the ciphertext length with our private key's
                // parameters.
                int length = CryptoProvider.GetAsymmetricPlainTextDataSize(LocalCertificate, messageSize - startOfEncryption);

                // The decrypted message must fit into one MinMessageSize buffer.
                if (startOfEncryption + length > MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadSecurityChecksFailed, "MessageSize would be too big.");
                }

                // The plaintext goes into a new pooled buffer at the same offset as the
                // ciphertext, so header-relative positions stay valid.
                decryptedMessage = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.AsymmetricDecrypt");

                try
                {
                    // decrypt the message body.
                    CryptoProvider.AsymmetricDecrypt(
                        LocalCertificate,
                        new ArraySegment<byte>(message, startOfEncryption, messageSize - startOfEncryption),
                        new ArraySegment<byte>(decryptedMessage, startOfEncryption, length));

                    // length becomes the end offset of the plaintext, counted from the start of
                    // the buffer.
                    length = (length + startOfEncryption);
                    decryptedSize = length;

                    // save the unencrypted header.
                    Buffer.BlockCopy(message, 0, decryptedMessage, 0, startOfEncryption);

                    // verify the signature.
                    int signatureSize = CryptoProvider.GetAsymmetricSignatureSize(RemoteCertificate);

                    // The peer signed everything from offset 0 up to the signature, which is the
                    // last signatureSize bytes of the plaintext.
                    if (!CryptoProvider.AsymmetricVerify(RemoteCertificate, new ArraySegment<byte>(decryptedMessage, 0, length - signatureSize), new ArraySegment<byte>(decryptedMessage, length - signatureSize, signatureSize)))
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Signature is not valid.");
                    }

                    // verify the padding.
                    int encryptionPaddingSize = PlatformUtils.GetPublicKeySize(LocalCertificate) > 2048 ? 2 : 1;

                    // The padding size field sits directly before the signature. With a one-byte
                    // field a value of 10 means 10 padding bytes. With a two-byte field the last
                    // byte is the high byte: high 1 and low 4 give 260.
                    int paddingSize = decryptedMessage[length-signatureSize-1];

                    // The field width follows our own key size, matching the sender, which padded
                    // for our certificate.
                    if (encryptionPaddingSize > 1)
                    {
                        paddingSize <<= 8;
                        paddingSize += decryptedMessage[length - signatureSize- 2];
                    }
                    byte paddingByte = (byte)(paddingSize & 0xFF);
                    
                    // encrypted message does not include the length byte.
                    decryptedSize = length - signatureSize - paddingSize - encryptionPaddingSize;

                    // Every padding byte must equal the low byte of the count; the data ends where
                    // the padding begins.
                    for (int ii = decryptedSize; ii < decryptedSize + paddingSize; ii++)
                    {
                        if (decryptedMessage[ii] != paddingByte)
                        {
                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Padding is not valid.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // free decrypted buffer.
                    Settings.BufferManager.ReturnBuffer(decryptedMessage, "DefaultSecureChannel.AsymmetricDecrypt");
                    // Any failure, including provider errors, returns the new buffer and surfaces
                    // as BadSecurityChecksFailed with the original message text.
                    throw new StatusException(StatusCodes.BadSecurityChecksFailed, ex.Message);
                }
            }

            return decryptedMessage;
        }

        /// <summary>
        /// Parses an open secure channel request.
        /// </summary>
        /// <param name="request">The request.</param>
        private RequestHeader ParseOpenSecureChannelRequest(ArraySegment<byte> request)
        {
            // Server-side parsing of an Issue or Renew. It validates the readable header, selects
            // the policy, provider and certificates on the first open, decrypts and verifies the
            // rest, then checks sequence, type, mode, nonce and lifetime and returns the request
            // header.
            int messageSize = 0;
            int startOfEncryption = 0;
            RequestHeader requestHeader = null;
            
            // The audit record is stored in UserData before any check, replacing any earlier
            // value, and is filled in step by step. A rejected request therefore still leaves the
            // fields decoded before the failure.
            var openSecureChannelData = new OpenSecureChannelData
            {
                ActionTimeStamp = DateTime.UtcNow,
                Status = false
            };
            UserData = openSecureChannelData;

            using (var decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                uint messageType = decoder.ReadUInt32(null);

                if (messageType != TcpMessageType.OpenSecureChannel)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a OpenSecureChannelRequest message.");
                }

                // The announced size, not the segment length, bounds the encrypted region below.
                messageSize = (int)decoder.ReadUInt32(null);

                // Even the asymmetric chunk must fit the incoming buffer size negotiated in the
                // Hello.
                if (messageSize > MaxIncomingBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "OpenSecureChannelRequest chunk is too large.");
                }

                uint secureChannelId = decoder.ReadUInt32(null);

                // On a Renew the channel id must match; on a first open the value sent is ignored,
                // because the server assigns the id.
                if (FirstTokenIssued && secureChannelId != SecureChannelId)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelIdInvalid, "The security channel is invalid on renew.");
                }

                bool profileFound = false;

                // determine the security policy to use.
                string securityPolicyUri = decoder.ReadString(null);

                // The policy is chosen only on the first open. It must appear in the allowed list,
                // except for the None policy, which is always accepted.
                if (!FirstTokenIssued)
                {
                    // A null allowed list leaves profileFound false, so only the None policy can
                    // pass.
                    if (Settings.AllowedSecurityProfileUris != null)
                    {
                        foreach (string uri in Settings.AllowedSecurityProfileUris)
                        {
                            if (uri == securityPolicyUri)
                            {
                                SecurityProfileUri = uri;
                                profileFound = true;
                                break;
                            }
                        }
                    }

                    if (securityPolicyUri == SecurityPolicyUri.None)
                    {
                        SecurityDisabled = true;
                        SecurityMode = MessageSecurityMode.None;
                        SecurityProfileUri = securityPolicyUri;
                        // A None channel counts as discovery-only unless None is explicitly in the
                        // allowed list.
                        DiscoveryOnly = !(profileFound);
                    }
                    else if (!profileFound)
                    {
                        // Any other policy that is not in the list is refused.
                        throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "The profile '{0}' is not allowed.", securityPolicyUri);
                    }

                    // create the crypto provider.
                    var settings = new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri };
                    // One crypto provider per channel, created from the URI the client requested.
                    CryptoProvider = SecurityProvider.CreateCryptoProvider(settings);
                }
                else
                {
                    // A Renew must repeat the policy from the first open exactly.
                    if (SecurityProfileUri != securityPolicyUri)
                    {
                        throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Cannot change the security policy during a renew.");
                    }
                }

                // read the client certificate.
                var clientCertificate = decoder.ReadByteString(null);

                // With security enabled, the client must send its certificate.
                if (!SecurityDisabled)
                {
                    if (clientCertificate == null || clientCertificate.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A remote certificate was not provided.");
                    }
                }

                // read the server thumbprint.
                var serverThumbprint = decoder.ReadByteString(null);

                // With security enabled, the client must say which of our certificates it
                // encrypted for.
                if (!SecurityDisabled)
                {
                    if (serverThumbprint == null || serverThumbprint.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A local certificate thumbprint was not provided.");
                    }
                }

               
                // Certificates are bound only on the first open; a Renew is checked against them
                // below.
                if (!FirstTokenIssued)
                {
                    // assign the certificates after the first message to qualify new opens and avoid channel confusion attacks.
                    RemoteCertificate = null;

                    if (!SecurityDisabled)
                    {
                        // The client certificate is loaded from the bytes received.
                        RemoteCertificate = SecurityUtils.LoadCertificate(clientCertificate, true);
                    }

                    // choose the local certificate.
                    LocalCertificate = null;

                    // An empty thumbprint leaves LocalCertificate null, which is only possible
                    // when security is disabled, since the earlier check rejects it otherwise.
                    if (serverThumbprint != null && serverThumbprint.Length != 0)
                    {
                        if (Settings.LocalCertificates != null)
                        {
                            // The received bytes are turned into the same string form as the
                            // configured thumbprints and compared with each in turn; the first
                            // match wins.
                            var serverThumbprintString = new ByteString(serverThumbprint).ToString();
                            for (int ii = 0; ii < Settings.LocalCertificates.Count; ii++)
                            {
                                if (serverThumbprintString == Settings.LocalCertificates[ii].Thumbprint)
                                {
                                    LocalCertificate = Settings.LocalCertificates[ii];
                                    break;
                                }
                            }
                        }

                        // A thumbprint that matches none of our certificates is rejected with
                        // BadCertificateInvalid.
                        if (LocalCertificate == null)
                        {
                            throw new StatusException(
                                StatusCodes.BadCertificateInvalid,
                                "Provided local certificate thumbprint '{0}' was unrecognized.",
                                ((ByteString)serverThumbprint).ToString());
                        }
                    }
                }
                else
                {
                    // On a Renew, sameCertificate ends up true when the request must be refused.
                    bool sameCertificate = false;

                    // With security disabled, any certificate sent on a Renew causes refusal.
                    if (SecurityDisabled)
                    {
                        sameCertificate = clientCertificate != null && clientCertificate.Length > 0;
                    }
                    else
                    {
                        // With security enabled, the bytes must equal the stored client
                        // certificate including its chain.
                        sameCertificate = !clientCertificate.SequenceEqual(RemoteCertificate.GetRawData(true));
                    }
                  
                    if (sameCertificate)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A remote certificate cannot be changed during renew.");
                    }

                    sameCertificate = false;

                    // A thumbprint that is present must name the local certificate already in use.
                    // An absent one passes only if no local certificate was chosen.
                    if (serverThumbprint != null && serverThumbprint.Length > 0)
                    {
                        // allow the server thumbprint to be null on a renew. On the server
                        // this just means that the server thumbprint should not be checked.
                        sameCertificate = (LocalCertificate == null || LocalCertificate.Thumbprint != new ByteString(serverThumbprint).ToString());
                    }
                    else
                    {
                        sameCertificate = LocalCertificate != null;
                    }

                    if (sameCertificate)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Local certificate cannot change during renew.");
                    }
                }

                // check remote certificate.
                if (!SecurityDisabled
                    && !CryptoProvider.IsCertificateAllowed(RemoteCertificate))
                {
                    // A certificate that fails the profile's key rules is rejected unless
                    // OverrideCertificateKeySizeCheck is set, in which case only a warning is
                    // traced. This check also runs on every Renew.
                    if (!Settings.OverrideCertificateKeySizeCheck)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Remote Certificate is not allowed.");
                    }
                    else
                    {
                        if (Trace.IncludeWarning)
                        {
                            Trace.Warning("Override key size check of remote certificate " + RemoteCertificate.SubjectName);
                        }
                    }
                }

                // The audit record keeps the channel id as sent by the client, which is 0 on a
                // first open.
                openSecureChannelData.SecureChannelId = secureChannelId.ToString();
                openSecureChannelData.ClientCertificate = clientCertificate;
                if (serverThumbprint != null)
                {
                    // BitConverter.ToString gives "AB-CD-..."; removing the dashes leaves a plain
                    // hex string such as "ABCD".
                    openSecureChannelData.ClientThumbprint = BitConverter.ToString(serverThumbprint).Replace("-", string.Empty);
                }

                openSecureChannelData.SecurityProfileUri = securityPolicyUri;

                // The decoder position marks where the encrypted region begins.
                startOfEncryption = decoder.Position;
            }

            // decrypt message, verify signature and determine end of message.
            byte[] decryptedBuffer = AsymmetricDecrypt(request.Array, messageSize, startOfEncryption);
            // With security disabled AsymmetricDecrypt returns null and the original segment is
            // read directly.
            request = (decryptedBuffer != null) ? new ArraySegment<byte>(decryptedBuffer) : request;

            // The finally block returns the decrypted buffer in every outcome; the incoming
            // request buffer stays with the caller.
            try
            {
                // decode unencrypted portion of the message.
                using (var decoder = new BinaryDecoder(request.Array, startOfEncryption, messageSize - startOfEncryption, Settings.MessageContext))
                {
                    // The sequence number and request id are the first encrypted fields.
                    uint sequenceNumber = decoder.ReadUInt32(null);
                    uint requestId = decoder.ReadUInt32(null);

                    // check sequence number on renew.
                    if (FirstTokenIssued && sequenceNumber != RemoteSequenceNumber + 1)
                    {
                        // On a Renew the sequence number must be exactly one above the last one
                        // received. The detailed reason goes only to the trace, while the peer
                        // gets a generic BadSecurityChecksFailed. On a first open any starting
                        // number is accepted.
                        if (Trace.IncludeError)
                        {
                            Trace.Error(StatusCodes.BadSequenceNumberInvalid, $"The sequence number on first token is not valid. SCID={SecureChannelId} [{sequenceNumber} != {RemoteSequenceNumber}]");
                        }

                        throw new StatusException(StatusCodes.BadSecurityChecksFailed);
                    }

                    // The response echoes RemoteRequestId, and ProcessMessage expects
                    // RemoteSequenceNumber + 1 as the next sequence number.
                    RemoteSequenceNumber = sequenceNumber;
                    RemoteRequestId = requestId;

                    // The body must be an OpenSecureChannelRequest in its binary encoding.
                    var encodingId = decoder.ReadNodeId(null);

                    // encoding of message body.
                    if (encodingId != ObjectIds.OpenSecureChannelRequest_Encoding_DefaultBinary)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Invalid encoding id for OpenSecureChannelRequest.");
                    }

                    // The request header is decoded field by field in wire order, not through a
                    // generic decoder.
                    requestHeader = new RequestHeader();
                    requestHeader.AuthenticationToken = decoder.ReadNodeId(null);
                    requestHeader.Timestamp = decoder.ReadDateTime(null);
                    requestHeader.RequestHandle = decoder.ReadUInt32(null);
                    requestHeader.ReturnDiagnostics = decoder.ReadUInt32(null);
                    requestHeader.AuditEntryId = decoder.ReadString(null);
                    requestHeader.TimeoutHint = decoder.ReadUInt32(null);
                    decoder.ReadNodeId(null); // extraHeader

                    // encoding of extraHeader.
                    byte encoding = decoder.ReadByte(null);

                    // Only an empty additional header (encoding byte 0) is accepted.
                    if (encoding != 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Unexpected AdditionalHeader in RequestHeader");
                    }

                    // check the client protocol version.
                    uint clientProtocolVersion = decoder.ReadUInt32(null);

                    // Only client protocol version 0 is accepted.
                    if (clientProtocolVersion != 0)
                    {
                        throw new StatusException(StatusCodes.BadProtocolVersionUnsupported);
                    }

                    // check request type.
                    var requestType = (SecurityTokenRequestType)decoder.ReadInt32(null);

                    // Only Issue and Renew are valid, and each only in its matching state, just as
                    // the client enforces before sending.
                    if (requestType != SecurityTokenRequestType.Issue && requestType != SecurityTokenRequestType.Renew)
                    {
                        throw new StatusException(StatusCodes.BadRequestTypeInvalid);
                    }

                    if (FirstTokenIssued && requestType == SecurityTokenRequestType.Issue)
                    {
                        throw new StatusException(StatusCodes.BadRequestTypeInvalid, "Cannot open a channel a second time.");
                    }

                    if (!FirstTokenIssued && requestType == SecurityTokenRequestType.Renew)
                    {
                        throw new StatusException(StatusCodes.BadRequestTypeInvalid, "Cannot renew a token before the channel is opened.");
                    }

                    // check the security mode.
                    int securityMode = decoder.ReadInt32(null);

                    // Mode values outside 1 to 3 are rejected, and a Renew may not change the
                    // mode.
                    if (securityMode < 1 || securityMode > 3)
                    {
                        throw new StatusException(StatusCodes.BadSecurityModeRejected);
                    }

                    if (FirstTokenIssued && securityMode != (int)SecurityMode)
                    {
                        throw new StatusException(StatusCodes.BadSecurityModeRejected, "Cannot change SecurityMode in a renew.");
                    }

                    // The mode from the request is stored on every open and renew.
                    SecurityMode = (MessageSecurityMode)securityMode;

                    // check the nonce.
                    ClientNonce = decoder.ReadByteString(null);

                    if (!SecurityDisabled)
                    {
                        // The nonce must be at least the provider's length; a longer nonce is
                        // accepted.
                        if (ClientNonce == null || ClientNonce.Length < CryptoProvider.SecureChannelNonceLength)
                        {
                            throw new StatusException(StatusCodes.BadNonceInvalid);
                        }
                    }

                    // choose the token lifetime.
                    uint tokenLifetime = decoder.ReadUInt32(null);

                    // The requested lifetime is raised to MinTokenLifetime and, when
                    // MaxTokenLifetime is non-zero, lowered to it. With Min 20000 and Max 3600000,
                    // a request of 5000 gives 20000, and 7200000 gives 3600000. With Max 0 there
                    // is no upper bound.
                    TokenLifetime = (tokenLifetime < Settings.MinTokenLifetime) ? Settings.MinTokenLifetime : tokenLifetime;

                    if (Settings.MaxTokenLifetime != 0)
                    {
                        TokenLifetime = (TokenLifetime > Settings.MaxTokenLifetime) ? Settings.MaxTokenLifetime : TokenLifetime;
                    }

                    openSecureChannelData.RequestType = requestType;
                    openSecureChannelData.SecurityMode = SecurityMode;
                    // The audit record keeps the lifetime as requested, not as revised.
                    openSecureChannelData.RequestedLifetime = tokenLifetime;
                    openSecureChannelData.ClientAuditEntryId = requestHeader.AuditEntryId;
                }

                return requestHeader;
            }
            finally
            {
                // Returns the decrypted buffer on success and on failure alike.
                Settings.BufferManager.ReturnBuffer(decryptedBuffer, "DefaultSecureChannel.ParseOpenSecureChannelRequest");
            }
        }

        /// <summary>
        /// Processes an OpenSecureChannel request.
        /// </summary>
        /// <param name="request">The request.</param>
        public ArraySegment<byte> ProcessOpenSecureChannelRequest(ArraySegment<byte> request)
        {
            // The parse, the response build and the token and key rotation happen under one lock,
            // so no symmetric message sees a half-updated token.
            lock (m_lock)
            {
                // process and verify the request.
                var requestHeader = ParseOpenSecureChannelRequest(request);

                // Set inside the encoder block and used for the returned segment.
                int messageSize = 0;

                // create a buffer to fill.
                var requestBuffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.ProcessOpenSecureChannelRequest");

                try
                {
                    // These sizes and offsets stay zero when security is disabled.
                    int asymmetricSignatureSize = 0;
                    int asymmetricKeyDataSize = 0;
                    int startOfPlainText = 0;
                    int endOfPlainText = 0;
                    int plainTextSize = 0;

                    // The signature size comes from our own certificate, which signs the response.
                    if (!SecurityDisabled)
                    {
                        asymmetricSignatureSize = CryptoProvider.GetAsymmetricSignatureSize(LocalCertificate);
                    }

                    // The new token id is computed locally and committed only after the response
                    // is fully built, so a failed build leaves the token state unchanged.
                    uint tokenId = CurrentTokenId;
                    // One timestamp is both sent to the client and stored as TokenCreationTime.
                    var createdAt = DateTime.UtcNow;

                    // encode the message.
                    using (var encoder = new BinaryEncoder(requestBuffer, 0, requestBuffer.Length, Settings.MessageContext))
                    {
                        // The channel id is assigned only on the first open, and a Renew keeps it.
                        if (!FirstTokenIssued)
                        {
                            // The static counter is shared by every channel in the process, and
                            // Interlocked gives each one a distinct id.
                            SecureChannelId = (uint)Interlocked.Increment(ref SecureChannelIds);
                            // The id is copied only when UserData holds a SecureChannelData.
                            var scd = UserData as SecureChannelData;
                            if (scd != null)
                            {
                                scd.SecureChannelId = SecureChannelId.ToString();
                            }
                        }

                        // encode the header.
                        encoder.WriteUInt32(null, TcpMessageType.OpenSecureChannel);
                        encoder.WriteUInt32(null, 0);
                        encoder.WriteUInt32(null, SecureChannelId);
                        // The response repeats the policy the client chose.
                        encoder.WriteString(null, SecurityProfileUri);

                        if (SecurityDisabled)
                        {
                            encoder.WriteByteString(null, null);
                            encoder.WriteString(null, null);
                        }
                        else
                        {
                            // We send our certificate, with its chain unless DisableIncludeChains
                            // is set, and the thumbprint of the client's certificate.
                            encoder.WriteByteString(null, LocalCertificate.GetRawData(!Settings.DisableIncludeChains));
                            encoder.WriteByteString(null, (byte[])ByteString.Parse(RemoteCertificate.Thumbprint));
                        }

                        // The readable header ends here; the rest is signed and encrypted.
                        startOfPlainText = encoder.Position;

                        // write a new server nonce.
                        ServerNonce = new byte[CryptoProvider.SecureChannelNonceLength];
                        // A fresh server nonce is drawn for every token; together with the client
                        // nonce it seeds the new key sets below.
                        CryptoProvider.GetRandomBytes(ServerNonce, 0, ServerNonce.Length);

                        // create the body.
                        tokenId++;

                        // The sequence number comes from the shared counter, so the first
                        // symmetric response continues from it.
                        uint sequenceNumber = IncrementSequenceNumber();

                        encoder.WriteUInt32(null, sequenceNumber);
                        // Echoes the client's request id so the client can match the response.
                        encoder.WriteUInt32(null, RemoteRequestId);

                        encoder.WriteNodeId(null, ObjectIds.OpenSecureChannelResponse_Encoding_DefaultBinary);
                        var responseHeader = new ResponseHeader();
                        // The response carries the request handle from the parsed header.
                        responseHeader.RequestHandle = requestHeader.RequestHandle;
                        encoder.WriteEncodeable(null, responseHeader, null);

                        // ServerProtocolVersion.
                        encoder.WriteUInt32(null, 0);
                        // The token fields come in wire order: channel id, token id, creation
                        // time, revised lifetime and nonce.
                        encoder.WriteUInt32(null, SecureChannelId);
                        // The new id is one above the current one, for example 1 on a first open
                        // and 2 on the first Renew.
                        encoder.WriteUInt32(null, tokenId);
                        encoder.WriteDateTime(null, createdAt);
                        encoder.WriteUInt32(null, TokenLifetime);
                        encoder.WriteByteString(null, ServerNonce);

                        // needed to determine padding later.
                        EncodeAsymmetricPadding(encoder, RemoteCertificate, startOfPlainText, asymmetricSignatureSize);

                        // The padding is computed for the client's certificate, because the client
                        // decrypts; the signature gap is included in this position.
                        messageSize = encoder.Position;
                        // Despite its name, endOfPlainText is the end of the signed region, where
                        // the signature gap begins.
                        endOfPlainText = messageSize - asymmetricSignatureSize;
                        // The plaintext size counts from the header end and includes the
                        // signature.
                        plainTextSize = messageSize - startOfPlainText;

                        if (!SecurityDisabled)
                        {
                            // The header announces the ciphertext size, the same way the client
                            // builds its request.
                            asymmetricKeyDataSize = CryptoProvider.GetAsymmetricEncryptedDataSize(RemoteCertificate, messageSize - startOfPlainText);

                            // update message size.
                            messageSize = startOfPlainText + asymmetricKeyDataSize;
                        }

                        // update message size.
                        encoder.Position = 4;
                        // Written before signing, so the signature covers the final size.
                        encoder.WriteUInt32(null, (uint)messageSize);
                        encoder.Position = messageSize;

                        // sign the buffer.
                        if (!SecurityDisabled)
                        {
                            // Signs everything before the gap with our private key.
                            CryptoProvider.AsymmetricSign(
                                 LocalCertificate,
                                 new ArraySegment<byte>(requestBuffer, 0, endOfPlainText),
                                 new ArraySegment<byte>(requestBuffer, endOfPlainText, asymmetricSignatureSize));
                        }
                    }

                    // encrypt the message.
                    if (!SecurityDisabled)
                    {
                        // allocate the encrypted buffer.
                        byte[] encryptedBuffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateOpenSecureChannelRequest");

                        // Encrypted for the client's certificate into a second buffer; the header
                        // is copied and the plaintext buffer returned, as on the client side.
                        try
                        {
                            // encrypt buffer.
                            CryptoProvider.AsymmetricEncrypt(
                                RemoteCertificate,
                                new ArraySegment<byte>(requestBuffer, startOfPlainText, plainTextSize),
                                new ArraySegment<byte>(encryptedBuffer, startOfPlainText, asymmetricKeyDataSize));

                            // copy the unencrypted header.
                            Buffer.BlockCopy(requestBuffer, 0, encryptedBuffer, 0, startOfPlainText);

                            // free original buffer and update references.
                            Settings.BufferManager.ReturnBuffer(requestBuffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                            // From here on the outer catch returns the encrypted buffer.
                            requestBuffer = encryptedBuffer;
                        }
                        catch
                        {
                            // free encrypted buffer.
                            Settings.BufferManager.ReturnBuffer(encryptedBuffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                            throw;
                        }
                    }

                    // update state.
                    PreviousTokenId = CurrentTokenId;
                    // The previous token id is kept so that CheckMessage still accepts chunks
                    // under the old token while the client switches over.
                    CurrentTokenId = tokenId;
                    TokenCreationTime = createdAt;
                    // Cleared so that outgoing responses keep using the previous server keys.
                    // SelectKeySetForRequest sets it again when the first request under the new
                    // token arrives. On a first open PreviousServerKeySet is null, so the new keys
                    // are used at once.
                    IsCurrentKeySetActive = false;

                    // generate the security keys.
                    if (!SecurityDisabled)
                    {
                        // The old sets are kept to decode and answer traffic under the previous
                        // token.
                        PreviousClientKeySet = CurrentClientKeySet;
                        // The client keys take the server nonce as secret and the client nonce as
                        // seed, and the server keys the reverse. ProcessOpenSecureChannelResponse
                        // uses the same arrangement, so both ends derive identical sets.
                        CurrentClientKeySet = CreateKeySet(ServerNonce, ClientNonce, CurrentTokenId);

                        PreviousServerKeySet = CurrentServerKeySet;
                        CurrentServerKeySet = CreateKeySet(ClientNonce, ServerNonce, CurrentTokenId);

                    }
                    // Set last, so a failure anywhere above leaves the channel treated as not yet
                    // open.
                    FirstTokenIssued = true;

                    // return the buffer.
                    return new ArraySegment<byte>(requestBuffer, 0, messageSize);
                }
                catch
                {
                    // free encrypted buffer.
                    Settings.BufferManager.ReturnBuffer(requestBuffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                    throw;
                }
            }
        }

        /// <summary>
        /// Parses the open secure channel response.
        /// </summary>
        /// <param name="response">The response.</param>
        private void ParseOpenSecureChannelResponse(ArraySegment<byte> response)
        {
            // Client-side parsing of the server's answer to an Issue or Renew. It checks the
            // readable header against the certificates chosen in CreateHello, decrypts and
            // verifies, then records the new token id, creation time, lifetime and server nonce.
            int messageSize = 0;
            int startOfEncryption = 0;

            using (var decoder = new BinaryDecoder(response, Settings.MessageContext))
            {
                uint messageType = decoder.ReadUInt32(null);

                if (messageType != TcpMessageType.OpenSecureChannel)
                {
                    // An Error in place of the response is raised as ErrorMessageStatusException
                    // with the server's code and reason.
                    if (messageType == TcpMessageType.Error)
                    {
                        throw new ErrorMessageStatusException(ProcessErrorResponse(response));
                    }

                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a OpenSecureChannel message.");
                }

                // The announced size bounds the encrypted region.
                messageSize = (int)decoder.ReadUInt32(null);

                // Must fit the incoming size negotiated in the Acknowledge.
                if (messageSize > MaxIncomingBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "OpenSecureChannelResponse chunk is too large.");
                }

                uint secureChannelId = decoder.ReadUInt32(null);

                // On a Renew the server must answer on the same channel.
                if (FirstTokenIssued && secureChannelId != SecureChannelId)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelIdInvalid, "The security channel is invalid on renew.");
                }

                // On a first open this header value is recorded; the body supplies the id again
                // below.
                SecureChannelId = secureChannelId;

                // check the security policy.
                string securityPolicyUri = decoder.ReadString(null);

                // The server must answer with the exact policy the client requested.
                if (securityPolicyUri != SecurityProfileUri)
                {
                    throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Server used the wrong SecurityProfileUri: {0}.", securityPolicyUri);
                }

                // read the server certificate.
                byte[] serverCertificate = decoder.ReadByteString(null);

                // With security enabled the server must send its certificate.
                if (!SecurityDisabled)
                {
                    if (serverCertificate == null || serverCertificate.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A remote certificate was not provided.");
                    }
                }

                // verify the server certificate
                if (!SecurityDisabled)
                {
                    // The received bytes may include a chain; only the resulting thumbprint is
                    // compared with the certificate the client encrypted for.
                    var certificateChain = new Certificate(serverCertificate, true);
                    // A different server certificate is refused, even if it would be valid on its
                    // own.
                    if (RemoteCertificate.Thumbprint != certificateChain.Thumbprint)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Server used the wrong Certificate for signing. Actual={0} Expected={1}.", certificateChain.Thumbprint, RemoteCertificate.Thumbprint);
                    }
                }

                // read the server thumbprint.
                byte[] serverThumbprint = decoder.ReadByteString(null);

                if (!SecurityDisabled)
                {
                    if (serverThumbprint == null || serverThumbprint.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A local certificate thumbprint was not provided.");
                    }
                }

                // verify the server thumbprint.
                if (!SecurityDisabled)
                {
                    // The server must name our local certificate as the one it encrypted for.
                    var thumbprint = new ByteString(serverThumbprint);

                    // The comparison uses the same string form as the configured thumbprints.
                    if (thumbprint.ToString() != LocalCertificate.Thumbprint)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Server used the wrong Certificate for encryption. Actual={0} Expected={1}.", thumbprint, LocalCertificate.Thumbprint);
                    }
                }
                // Everything after this position was encrypted.
                startOfEncryption = decoder.Position;
            }

            // decrypt message, verify signature and determine end of message.
            byte[] decryptedBuffer = AsymmetricDecrypt(response.Array, messageSize, response.Offset + startOfEncryption);
            // With security disabled the original segment is read directly.
            response = (decryptedBuffer != null) ? new ArraySegment<byte>(decryptedBuffer) : response;

            try
            {
                // decode unencrypted portion of the message.
                using (var decoder = new BinaryDecoder(response.Array, response.Offset + startOfEncryption, messageSize - startOfEncryption, Settings.MessageContext))
                {
                    // The sequence number and request id are stored without checks; the next
                    // service response must then carry sequence number + 1.
                    RemoteSequenceNumber = decoder.ReadUInt32(null);
                    RemoteRequestId = decoder.ReadUInt32(null);

                    var encodingId = decoder.ReadNodeId(null);

                    // encoding of message body.
                    if (encodingId != ObjectIds.OpenSecureChannelResponse_Encoding_DefaultBinary)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Invalid encoding id for OpenSecureChannelResponse.");
                    }

                    // Response header fields are decoded in wire order; only their presence
                    // matters here.
                    var responseHeader = new ResponseHeader();
                    responseHeader.Timestamp = decoder.ReadDateTime("Timestamp");
                    responseHeader.RequestHandle = decoder.ReadUInt32("RequestHandle");
                    responseHeader.ServiceResult = decoder.ReadStatusCode("ServiceResult");
                    responseHeader.ServiceDiagnostics = decoder.ReadDiagnosticInfo("ServiceDiagnostics");
                    responseHeader.StringTable = decoder.ReadStringArray("StringTable");

                    decoder.ReadNodeId(null); // extraHeader

                    // encoding of extraHeader.
                    byte encoding = decoder.ReadByte(null);

                    // Only an empty additional header is accepted.
                    if (encoding != 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Unexpected AdditionalHeader in ResponseHeader");
                    }

                    // check the server protocol version.
                    uint serverProtocolVersion = decoder.ReadUInt32(null);

                    // Only server protocol version 0 is accepted.
                    if (serverProtocolVersion != 0)
                    {
                        throw new StatusException(StatusCodes.BadProtocolVersionUnsupported);
                    }

                    // check the secure channel id.
                    if (!FirstTokenIssued)
                    {
                        // On a first open the id in the body becomes the channel id.
                        SecureChannelId = decoder.ReadUInt32(null);
                    }
                    else
                    {
                        // On a Renew the id in the body must match the channel's id.
                        uint nextSecureChannelId = decoder.ReadUInt32(null);

                        if (nextSecureChannelId != SecureChannelId)
                        {
                            throw new StatusException(StatusCodes.BadSecureChannelIdInvalid, "Server returned an incorrect channel id on renew. Actual={0} Expected={1}", nextSecureChannelId, SecureChannelId);
                        }
                    }

                    // store the identifiers for the new token.
                    PreviousTokenId = CurrentTokenId;
                    // The old id is kept as PreviousTokenId so that responses still secured with
                    // it pass CheckMessage.
                    CurrentTokenId = decoder.ReadUInt32(null);
                    TokenCreationTime = decoder.ReadDateTime(null);
                    // The lifetime is stored as revised by the server.
                    TokenLifetime = decoder.ReadUInt32(null);

                    // check the nonce.
                    ServerNonce = decoder.ReadByteString(null);

                    if (!SecurityDisabled)
                    {
                        // With security enabled the server nonce must be at least the provider's
                        // length.
                        if (ServerNonce == null || ServerNonce.Length < CryptoProvider.SecureChannelNonceLength)
                        {
                            throw new StatusException(StatusCodes.BadNonceInvalid);
                        }
                    }

                    // Set only after every check passed.
                    FirstTokenIssued = true;
                }
            }
            finally
            {
                // free the decrypted buffer.
                Settings.BufferManager.ReturnBuffer(decryptedBuffer, "DefaultSecureChannel.ParseOpenSecureChannelResponse");
            }
        }


        /// <summary>
        /// Process the open secure channel response.
        /// </summary>
        /// <param name="request">The request.</param>
        public void ProcessOpenSecureChannelResponse(ArraySegment<byte> request)
        {
            // Parsing and key rotation are done under one lock so that outgoing requests never
            // pick up half-rotated keys.
            lock (m_lock)
            {
                // Throws before any key changes if the response is invalid.
                ParseOpenSecureChannelResponse(request);

                // compute the new keys.
                if (!SecurityDisabled)
                {
                    // The old sets are kept for responses that still carry the previous token.
                    PreviousClientKeySet = CurrentClientKeySet;
                    CurrentClientKeySet = CreateKeySet(ServerNonce, ClientNonce, CurrentTokenId);
                    // Unlike the server, the client switches its outgoing requests to the new keys
                    // at once, which is the signal the server waits for before it switches its
                    // responses.
                    this.IsCurrentKeySetActive = true;

                    // Same nonce arrangement as on the server, so both ends hold matching server
                    // keys.
                    PreviousServerKeySet = CurrentServerKeySet;
                    CurrentServerKeySet = CreateKeySet(ClientNonce, ServerNonce, CurrentTokenId);
                }
            }
        }

        /// <summary>
        /// Creates a new set of security keys.
        /// </summary>
        private KeySet CreateKeySet(byte[] secret, byte[] seed, uint tokenId)
        {
            // The three lengths depend on the profile's symmetric algorithms, so they must come
            // from the same provider that later signs and encrypts.
            int signatureKeySize = CryptoProvider.SymmetricSigningKeySize;
            int encryptingKeySize = CryptoProvider.SymmetricEncryptingKeySize;
            int encryptingBlockSize = CryptoProvider.SymmetricBlockSize;

            // create the key sizes.
            byte[][] keys = CryptoProvider.DeriveKeys(secret, seed, new int[] { signatureKeySize, encryptingKeySize, encryptingBlockSize });

            // save the keys.
            var keyset = new KeySet();

            // The derived keys are used in the order they were requested: signing key, encryption
            // key, then an initialization vector one block long.
            keyset.SigningKey = keys[0];
            keyset.EncryptingKey = keys[1];
            keyset.InitializationVector = keys[2];
            // The token id travels with the keys so CreateMessage can put the matching token id
            // into every chunk header.
            keyset.TokenId = tokenId;
            return keyset;
        }
        #endregion
        #region Service Request Handling
        /// <summary>
        /// Creates a buffer to send.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="requestId">The request id.</param>
        public BufferCollection CreateRequest(IServiceRequest request, out uint requestId)
        {
            // Client path: key set selection, request id and chunking happen together; the request
            // id is returned to match the response later.
            try
            {
                // The current client keys are used unless the previous set is still in effect.
                var keyset = SelectKeySetForRequest();
                requestId = IncremenRequestId();
                return CreateMessage(requestId, request, keyset);
            }
            catch (StatusException e)
            {
                // A size overrun while building an outgoing request is reported as
                // BadRequestTooLarge, since this side is the one sending the request.
                if (e.StatusCode == StatusCodes.BadResponseTooLarge)
                {
                    throw new StatusException(StatusCodes.BadRequestTooLarge, e.Message);
                }

                throw;
            }
        }

        /// <summary>
        /// Creates a buffer to send.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        /// <param name="request">The request.</param>
        /// <param name="response">The response to send.</param>
        public BufferCollection CreateResponse(uint requestId, IServiceRequest request, IServiceResponse response)
        {
            // Responses use server keys; after a server-side renew these stay the previous ones
            // until the client has switched.
            var keyset = SelectKeySetForResponse();

            // create the response.
            var buffers = CreateMessage(requestId, response, keyset);

            // all done.
            return buffers;
        }

        /// <summary>
        /// Creates a close request buffer to send.
        /// </summary>
        public ArraySegment<byte> CreateCloseRequest()
        {
            // A close message uses the request key set and consumes a request id like any other
            // request.
            var keyset = SelectKeySetForRequest();
            uint requestId = IncremenRequestId();
            var closeRequest = new CloseSecureChannelRequest();

            // The close flag changes only the message type in each chunk header.
            var messageBuffers = CreateMessage(requestId, closeRequest, keyset, true);

            // Only the first chunk is returned.
            return messageBuffers[0];
        }

        /// <summary>
        /// A tokenId of 0 selects keys for sending. The current server keys are used once active,
        /// or when no previous set exists; otherwise the previous ones. For example, right after a
        /// server-side renew to token 2, the keys of token 1 are still used. A non-zero tokenId
        /// selects keys by the token in a received chunk.
        /// </summary>
        private KeySet SelectKeySetForResponse(uint tokenId = 0)
        {
            lock (m_lock)
            {
                // The send path is chosen by the default argument of 0; CheckMessage rejects 0 on
                // receipt, so received chunks never take this path.
                if (tokenId == 0)
                {
                    // When security is disabled every set is null and null is returned;
                    // CreateMessage accepts that.
                    return ((IsCurrentKeySetActive || PreviousServerKeySet == null)
                        ? CurrentServerKeySet
                        : PreviousServerKeySet);
                }

                // A token other than the current one falls through to the previous set;
                // CheckMessage has already limited tokens to those two.
                if (CurrentTokenId == tokenId)
                {
                    return CurrentServerKeySet;
                }

                return PreviousServerKeySet;
            }
        }

        /// <summary>
        /// Mirrors SelectKeySetForResponse for client keys. On the server, receiving a request
        /// under the current token also marks the new keys as active.
        /// </summary>
        private KeySet SelectKeySetForRequest(uint tokenId = 0)
        {
            lock (m_lock)
            {
                if (tokenId == 0)
                {
                    // Sending: the current client keys, unless they are not yet active and a
                    // previous set exists.
                    return (IsCurrentKeySetActive || PreviousClientKeySet == null)
                       ? CurrentClientKeySet
                       : PreviousClientKeySet;
                }

                if (CurrentTokenId == tokenId)
                {
                    // The first request received under the new token sets IsCurrentKeySetActive,
                    // so from now on responses switch to the new server keys too.
                    IsCurrentKeySetActive = true;
                    return CurrentClientKeySet;
                }

                return PreviousClientKeySet;
            }

        }


        /// <summary>
        /// Process-wide counter for server channel ids, seeded from the current time reduced by a
        /// fixed modulus so ids differ between process runs. ProcessOpenSecureChannelRequest
        /// increments it atomically.
        /// </summary>
        private static long SecureChannelIds = DateTime.UtcNow.Ticks % 15485867L;

        /// <summary>
        /// Creates a buffer to send.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        /// <param name="message">The message.</param>
        /// <param name="keyset">The security tokens.</param>
        /// <param name="isCloseMessage">if set to <c>true</c> [is close message].</param>
        private BufferCollection CreateMessage(uint requestId, IEncodeable message, KeySet keyset, bool isCloseMessage = false)
        {
            // Each chunk is laid out as the 24-byte header, the body, any padding, the padding
            // count byte, then the signature.
            int headerSize = SymmetricHeaderSize;
            // Bytes reserved after the body of every chunk: the signature, plus one count byte
            // under SignAndEncrypt.
            int paddingSize = 0;

            // calculate the buffer size to use.
            int chunkSize = (int)MaxOutgoingBufferSize;

            // Without security no trailer is reserved and chunks are neither signed nor encrypted.
            if (!SecurityDisabled)
            {
                paddingSize += CryptoProvider.GetSymmetricSignatureSize();

                if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
                {
                    paddingSize++;
                    // The chunk size is trimmed so that the encrypted part after the 16-byte
                    // readable header is a whole number of cipher blocks. With block size 16, 8192
                    // stays 8192 (8176 % 16 = 0), and 8200 becomes 8200 − 16 − 8 + 16 = 8192.
                    chunkSize = chunkSize - UnencryptedSymmetricHeaderSize - ((chunkSize - UnencryptedSymmetricHeaderSize) % CryptoProvider.SymmetricBlockSize) + UnencryptedSymmetricHeaderSize;
                }
            }

            // Set by one of the two branches below.
            BufferCollection buffers = null;

            // check for a body.
            if (message != null)
            {
                // The stream splits the encoded message across pooled chunks, leaving header space
                // in front and trailer space behind, and is bounded by the chunk count the peer
                // accepts.
                var stream = new BufferStream(Settings.BufferManager, chunkSize, (int)MaxOutgoingChunkCount, headerSize, paddingSize);

                using (stream)
                {
                    // encode the message in the stream.
                    BinaryEncoder.EncodeMessage(message, stream, Settings.MessageContext);
                }

                // The buffers are read only after the stream is disposed, so every chunk is
                // complete.
                buffers = stream.Buffers;
            }

            // no body - just return a buffer.
            else
            {
                // A message without a body still produces one chunk: an empty segment that starts
                // after the header.
                buffers = new BufferCollection(new ArraySegment<byte>(Settings.BufferManager.TakeBuffer(chunkSize, "DefaultSecureChannel.CreateMessage"), headerSize, 0));
            }

            // This is called even without security, so a crypto provider must exist before any
            // message is built.
            int signatureSize = CryptoProvider.GetSymmetricSignatureSize();

            // encrypt the buffers.
            for (int ii = 0; ii < buffers.Count; ii++)
            {
                int startOfEncryption = 0;
                int messageSize = 0;

                // Each segment covers only the body; the header is written in front of it and the
                // trailer behind it.
                var buffer = buffers[ii];

                // write the secure message header.
                using (BinaryEncoder encoder = new BinaryEncoder(buffer.Array, 0, chunkSize, Settings.MessageContext))
                {
                    // The total before padding: for example, a 1000-byte body, a 24-byte header
                    // and a 33-byte trailer (32-byte signature plus count byte) give 1057.
                    messageSize = buffer.Count;
                    messageSize += headerSize;
                    messageSize += paddingSize;

                    // encode the header.
                    encoder.WriteUInt32(null, isCloseMessage ? TcpMessageType.CloseSecureChannel : TcpMessageType.SecureMessage);
                    encoder.WriteUInt32(null, 0);

                    encoder.WriteUInt32(null, SecureChannelId);
                    // The token id comes from the keys that will sign the chunk. When there are
                    // none, it is the current or previous id, depending on which set is active.
                    encoder.WriteUInt32(null, keyset != null ? keyset.TokenId : IsCurrentKeySetActive ? CurrentTokenId : PreviousTokenId);

                    // Always 16 here: the readable part of the header ends after the token id.
                    startOfEncryption = encoder.Position;

                    // get the next sequence id (sequence numbers do not skip tokens on renew).
                    uint sequenceNumber = IncrementSequenceNumber();

                    // encode the message body.
                    encoder.WriteUInt32(null, sequenceNumber);
                    // Every chunk of a message repeats the same request id so the receiver can
                    // reassemble them.
                    encoder.WriteUInt32(null, requestId);

                    // skip the body.
                    encoder.Position = (buffer.Count + buffer.Offset);

                    // write padding.
                    if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
                    {
                        // The provider returns the padding count for the encrypted length.
                        // Continuing the example, 1057 − 16 = 1041; if it returns 15, the
                        // encrypted length becomes 1056, which is 66 blocks of 16.
                        byte paddingByte = (byte)CryptoProvider.GetSymmetricPadding(messageSize - startOfEncryption);

                        // Padding bytes are only written, and the size only grows, when the count
                        // is non-zero.
                        if (paddingByte > 0)
                        {
                            for (int jj = 0; jj < paddingByte; jj++)
                            {
                                encoder.WriteByte(null, paddingByte);
                            }

                            // add unused signature space.
                            messageSize = messageSize + paddingByte;
                        }

                        // The count byte is always written, even when zero, filling the byte
                        // reserved in paddingSize. The receiver strips the count plus one.
                        encoder.WriteByte(null, paddingByte);
                    }

                    // update the message length.
                    encoder.Position = 4;
                    // The real chunk size, padding included, is back-patched at offset 4.
                    encoder.WriteInt32(null, messageSize);
                    encoder.Position = messageSize;
                }

                // chunk needs to be finalized by changing the message type.
                if (ii < buffers.Count - 1)
                {
                    // Every chunk except the last gets its fourth message type byte changed, so
                    // the receiver knows more chunks follow. CheckMessage accepts this as
                    // SecureMessagePartial.
                    buffer.Array[3] = (byte)'C';
                }

                // sign the buffer.
                if (!SecurityDisabled)
                {
                    // The signature covers everything before the last signatureSize bytes, header
                    // included, so a key set must be present whenever security is enabled.
                    CryptoProvider.SymmetricSign(
                        keyset.SigningKey,
                        new ArraySegment<byte>(buffer.Array, 0, messageSize - signatureSize),
                        new ArraySegment<byte>(buffer.Array, messageSize - signatureSize, signatureSize));
                }

                // check if the message needs to be encrypted.
                if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
                {
                    // allocate the encrypted buffer.
                    byte[] encryptedMessage = Settings.BufferManager.TakeBuffer(messageSize, "DefaultSecureChannel.CreateRequest");

                    // Everything after the readable header, padding and signature included, is
                    // encrypted into a new buffer. The header is copied across and the old buffer
                    // returned.
                    try
                    {
                        CryptoProvider.SymmetricEncrypt(
                            keyset.EncryptingKey,
                            keyset.InitializationVector,
                            new ArraySegment<byte>(buffer.Array, startOfEncryption, messageSize - startOfEncryption),
                            new ArraySegment<byte>(encryptedMessage, startOfEncryption, messageSize - startOfEncryption));

                        // copy the unencrypted header.
                        Buffer.BlockCopy(buffer.Array, 0, encryptedMessage, 0, startOfEncryption);

                        // free original buffer and update references.
                        Settings.BufferManager.ReturnBuffer(buffer.Array, "DefaultSecureChannel.CreateRequest");
                        // The segment now starts at 0 and covers the whole chunk in its encrypted
                        // form.
                        buffers[ii] = new ArraySegment<byte>(encryptedMessage, 0, messageSize);
                    }
                    catch
                    {
                        // free encrypted buffer.
                        Settings.BufferManager.ReturnBuffer(encryptedMessage, "DefaultSecureChannel.CreateRequest");
                        throw;
                    }
                }
                else
                {
                    // Without encryption the segment is widened in place to cover header, body and
                    // trailer.
                    buffers[ii] = new ArraySegment<byte>(buffer.Array, 0, messageSize);
                }
            }

            return buffers;
        }
        #endregion

        #region Service Response/Request Handling
        /// <summary>
        /// Handles a request that has arrived via the transport channel.
        /// </summary>
        /// <param name="request">Request received.</param>
        public ProcessRequestData ProcessRequest(ArraySegment<byte> request)
        {
            // Server entry for incoming chunks. A null Request means the chunk was not the last
            // one or was a close/abort, so callers must expect it.
            uint requestId = 0;
            bool aborted = false;

            try
            {
                // decode the expected request type.
                var message = ProcessMessage(request.Array, request.Offset, request.Count, true, out requestId, out aborted);

                // A complete body that is not a request is rejected.
                if (message != null && !(message is IServiceRequest))
                {
                    throw new StatusException(StatusCodes.BadServiceUnsupported, "The request type is not valid.");
                }

                // When Request is null the caller waits for more chunks, or checks Aborted for a
                // close or abort.
                return new ProcessRequestData {
                    Request = (IServiceRequest)message,
                    Aborted = aborted,
                    RequestId = requestId
                };
            }
            catch (Exception)
            {
                // clean up in case of error.
                foreach (var segment in m_cache)
                {
                    // On any failure, every chunk gathered so far and the incoming buffer go back
                    // to the pool, so the caller must not reuse the request buffer after an
                    // exception.
                    Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                }

                m_cache.Clear();
                Settings.BufferManager.ReturnBuffer(request.Array, "DefaultSecureChannel.ProcessRequest");
                throw;
            }
        }

        /// <summary>
        /// Handles a response that has arrived via the transport channel.
        /// </summary>
        /// <param name="response">Encoded response received.</param>
        public ProcessResponseData ProcessResponse(ArraySegment<byte> response)
        {
            // Client entry for incoming chunks, the mirror of ProcessRequest.
            uint requestId = 0;
            bool aborted = false;

            try
            {
                // decode the expected response type.
                var message = ProcessMessage(response.Array, response.Offset, response.Count, false, out requestId, out aborted);

                // A complete body that is not a response is rejected.
                if (message != null && !(message is IServiceResponse))
                {
                    throw new StatusException(StatusCodes.BadServiceUnsupported, "The response type is not valid.");
                }

                return new ProcessResponseData
                {
                    Response = (IServiceResponse)message,
                    Aborted = aborted,
                    RequestId = requestId
                };
            }
            catch
            {
                // client can only clean up if it knows the id of the request. if not it has to 
                // just wait for the request to timeout.
                if (requestId != 0)
                {
                    // requestId is non-zero only when ProcessMessage got as far as decoding the
                    // chunk header. Failures after that point, such as a wrong sequence number,
                    // too many chunks or an undecodable body, are reported for that request
                    // instead of thrown.
                    return new ProcessResponseData
                    {
                        Response = null,
                        Aborted = true,
                        RequestId = requestId
                    };
                }
                else
                {
                    // clean up in case of error.
                    foreach (var segment in m_cache)
                    {
                        // With no request id known, pooled buffers are released and the exception
                        // propagates.
                        Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                    }

                    m_cache.Clear();

                    // return buffer.
                    Settings.BufferManager.ReturnBuffer(response.Array, "DefaultSecureChannel.ProcessResponse");

                    throw;
                }
            }
        }

        /// <summary>
        /// Handles a close request that came from the client.
        /// </summary>
        public void ProcessCloseRequest(ArraySegment<byte> request)
        {
            try
            {
                uint requestId;
                bool aborted;
                // Close messages go through the full header, signature and sequence checks;
                // ProcessMessage returns the buffer itself for close and abort.
                ProcessMessage(request.Array, request.Offset, request.Count, true, out requestId, out aborted);
            }
            catch
            {
                // On failure the incoming buffer is returned here, so the caller must not reuse
                // it.
                Settings.BufferManager.ReturnBuffer(request.Array, "DefaultSecureChannel.ProcessCloseRequest");
                throw;
            }
        }

        /// <summary>
        /// Checks the message header.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="size">The size.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="messageSize">Size of the message.</param>
        /// <param name="tokenId">The token id.</param>
        /// <param name="startOfEncryption">The start of encryption.</param>
        private void CheckMessage(byte[] message, int offset, int size, out uint messageType, out int messageSize, out uint tokenId, out int startOfEncryption)
        {
            // Checks the 16-byte readable header of every symmetric chunk and returns the fields
            // that drive key selection and decryption.
            using (var decoder = new BinaryDecoder(message, offset, size, Settings.MessageContext))
            {
                // check the message type.
                messageType = decoder.ReadUInt32(null);

                // Only final chunks, intermediate chunks, close and abort are allowed here.
                if (messageType != TcpMessageType.SecureMessage && messageType != TcpMessageType.SecureMessagePartial &&
                    messageType != TcpMessageType.CloseSecureChannel && messageType != TcpMessageType.AbortSecureChannel)
                {
                    // An Error message from the peer is decoded and raised with its code and
                    // reason.
                    if (messageType == TcpMessageType.Error)
                    {
                        throw new ErrorMessageStatusException(ProcessErrorResponse(new ArraySegment<byte>(message, offset, size)));
                    }

                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Acknowledge message.");
                }

                // check the chunk size.
                messageSize = decoder.ReadInt32(null);

                // The announced size must fit the negotiated incoming buffer size.
                if (messageSize > MaxIncomingBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "Message chunk is too large.");
                }

                // check the secure message header.
                uint secureChannelId = decoder.ReadUInt32(null);
                tokenId = decoder.ReadUInt32(null);

                // Zero is refused even before the channel has an id, so no symmetric chunk is
                // accepted before an OpenSecureChannel exchange.
                if (secureChannelId == 0 || secureChannelId != SecureChannelId)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelIdInvalid);
                }

                // Only the current token and the previous one are accepted, which lets chunks sent
                // just before a renew still be read.
                if (tokenId == 0 || (tokenId != CurrentTokenId && tokenId != PreviousTokenId))
                {
                    throw new StatusException(StatusCodes.BadSecureChannelTokenUnknown);
                }

                // find encryption in encoded message.
                startOfEncryption = decoder.Position;
            }
        }

        /// <summary>
        /// Decrypts everything after the readable header into a new buffer and rebinds message and
        /// offset to it. The caller keeps its own reference to the original buffer and must return
        /// it.
        /// </summary>
        private void DecryptMessage(int messageSize, KeySet keyset, int startOfEncryption, ref int offset, ref byte[] message)
        {
            // The buffer is sized to the announced chunk size.
            var decryptedMessage = Settings.BufferManager.TakeBuffer(messageSize, "DefaultSecureChannel.ProcessMessage");

            try
            {
                // The plaintext goes to the same relative position, so offsets computed from the
                // header stay valid.
                CryptoProvider.SymmetricDecrypt(
                    keyset.EncryptingKey,
                    keyset.InitializationVector,
                    new ArraySegment<byte>(message, offset + startOfEncryption, messageSize - startOfEncryption),
                    new ArraySegment<byte>(decryptedMessage, startOfEncryption, messageSize - startOfEncryption));
    
                // copy the header.
                Buffer.BlockCopy(message, offset, decryptedMessage, 0, startOfEncryption);

                // update references; the caller frees the original buffer.
                message = decryptedMessage;
                // After decryption the data starts at 0, which the padding check in
                // VerifySignatureAndGetEndOfData relies on.
                offset = 0;

            }
            catch (Exception e)
            {
                // free decrypted buffer.
                Settings.BufferManager.ReturnBuffer(decryptedMessage, "DefaultSecureChannel.ProcessMessage");
                // A decryption failure returns the new buffer and is reported as
                // BadSecurityChecksFailed.
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, e.Message);
            }
        }

        /// <summary>
        /// Checks the symmetric signature at the end of a chunk and returns where the body ends,
        /// after removing the signature and, under SignAndEncrypt, the padding.
        /// </summary>
        private void VerifySignatureAndGetEndOfData(byte[] message, int messageSize, int offset, KeySet keyset, out int endOfData)
        {
            // The signature length depends on the profile's symmetric signing algorithm.
            int signatureSize = CryptoProvider.GetSymmetricSignatureSize();

            if (!CryptoProvider.SymmetricVerify(
                keyset.SigningKey,
                new ArraySegment<byte>(message, offset, messageSize - signatureSize),
                new ArraySegment<byte>(message, offset + messageSize - signatureSize, signatureSize)))
            {
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A valid signature was not provided.");
            }

            // Without encryption the body ends where the signature begins.
            endOfData = messageSize - signatureSize;

            // verify padding.
            if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
            {
                // Padding positions ignore offset; under SignAndEncrypt the message has been
                // decrypted to a buffer starting at 0.
                int index = messageSize - signatureSize - 1;
                byte paddingByte = (byte)message[index];

                if (paddingByte > 0)
                {
                    // Checks the count byte and the paddingByte bytes before it. For example, with
                    // messageSize 1072, a 32-byte signature and count 15, bytes 1024 to 1039 must
                    // all be 15.
                    for (int ii = index; ii >= index - paddingByte; ii--)
                    {
                        if (message[ii] != paddingByte)
                        {
                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, "The padding is not valid.");
                        }
                    }
                }
                // Continuing the example, endOfData = 1040 − 16 = 1024, the end of the body.
                endOfData = endOfData - (paddingByte + 1);
            }
        }

        /// <summary>
        /// Processes a symmetric secured message received via the transport channel.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="offset">The buffer offset.</param>
        /// <param name="size">The size.</param>
        /// <param name="isRequest">if set to <c>true</c> [is request].</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="aborted">if set to <c>true</c> [aborted].</param>
        private IEncodeable ProcessMessage(byte[] message, int offset, int size, bool isRequest, out uint requestId, out bool aborted)
        {
            // Processes one received chunk. It checks the header, selects keys by direction and
            // token, decrypts and verifies, then under m_lock enforces the sequence, adds the body
            // to m_cache, and decodes once the last chunk has arrived.
            requestId = 0;
            aborted = false;

            uint messageType;
            uint tokenId;
            int messageSize = 0;
            int startOfEncryption = 0;
            int endOfData = 0;


            // Throws before any buffer changes hands if the header is not acceptable.
            CheckMessage(message, offset, size, out messageType, out messageSize, out tokenId, out startOfEncryption);

            // get the security keys.
            KeySet keyset = isRequest ? SelectKeySetForRequest(tokenId) : SelectKeySetForResponse(tokenId);

            // Without security the whole chunk counts as data.
            endOfData = messageSize;

            // check if the message needs to be decrypted.
            byte[] encryptedMessage = message;

            // The original reference is kept in encryptedMessage so it can be released after
            // verification.
            if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
            {
                DecryptMessage(messageSize, keyset, startOfEncryption, ref offset, ref message);
            }

            // verify the signature and get the end of the buffer.
            if (!SecurityDisabled)
            {
                // When verification fails only the decrypted copy is released here; the original
                // stays with the caller, whose catch blocks return it.
                try
                {
                    VerifySignatureAndGetEndOfData(message, messageSize, offset, keyset, out endOfData);
                }
                catch
                {
                    // The two references differ only when a decryption took place.
                    if (message != encryptedMessage)
                    {
                        Settings.BufferManager.ReturnBuffer(message, "DefaultSecureChannel.ProcessMessage");
                    }

                    throw;
                }
            }

            // free original buffer once the decrypted buffer is verified.
            if (message != encryptedMessage)
            {
                // Once verified, the original encrypted buffer is no longer needed. Without
                // encryption, the incoming buffer itself moves on into m_cache.
                Settings.BufferManager.ReturnBuffer(encryptedMessage, "DefaultSecureChannel.ProcessMessage");
            }

            // get the request.
            uint sequenceNumber;

            // The sequence check, request tracking and chunk cache are shared state, so they are
            // handled under the lock.
            lock (m_lock)
            {
                // decode the request header.
                using (BinaryDecoder decoder = new BinaryDecoder(message, offset + UnencryptedSymmetricHeaderSize, endOfData - UnencryptedSymmetricHeaderSize, Settings.MessageContext))
                {
                    // The first encrypted fields follow the 16-byte header.
                    sequenceNumber = decoder.ReadUInt32(null);
                    requestId = decoder.ReadUInt32(null);

                    // check sequence number.
                    if (sequenceNumber != RemoteSequenceNumber + 1)
                    {
                        if (Trace.IncludeError)
                        {
                            Trace.Error(StatusCodes.BadSequenceNumberInvalid, $"The sequence number is not valid. SCID={SecureChannelId} [{sequenceNumber} != {RemoteSequenceNumber}]");
                        }

                        throw new StatusException(StatusCodes.BadSecurityChecksFailed);
                    }

                    // save sequence number.
                    RemoteSequenceNumber = sequenceNumber;

                    // check for incomplete responses that have been aborted.
                    if (requestId != RemoteRequestId || messageType == TcpMessageType.CloseSecureChannel || messageType == TcpMessageType.AbortSecureChannel)
                    {
                        // release buffers from incomplete messages.
                        if (m_cache.Count > 0)
                        {
                            // A new request id, a close or an abort drops chunks left over from an
                            // unfinished earlier message. For example, pending chunks of request 7
                            // are released when the first chunk of request 8 arrives.
                            foreach (var segment in m_cache)
                            {
                                Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                            }

                            m_cache.Clear();
                        }

                        RemoteRequestId = requestId;
                    }
                    
                    // check for close or abort message (no body).
                    if (messageType == TcpMessageType.CloseSecureChannel || messageType == TcpMessageType.AbortSecureChannel)
                    {
                        // return buffer to pool.
                        Settings.BufferManager.ReturnBuffer(message, "DefaultSecureChannel.ProcessMessage");

                        // Close and abort carry no body; the flag tells the two apart, and null is
                        // returned.
                        aborted = messageType == TcpMessageType.AbortSecureChannel;
                        return null;
                    }

                    // The limit is checked before adding, so at most MaxIncomingChunkCount chunks
                    // are held. The status code names the direction.
                    if (m_cache.Count >= MaxIncomingChunkCount)
                    {
                        throw new StatusException((isRequest) ? StatusCodes.BadRequestTooLarge : StatusCodes.BadResponseTooLarge, $"MaxIncomingChunkCount ({MaxIncomingChunkCount}) exceeded.");
                    }

                    // re-assembly the buffer by adding only the message data.                    
                    m_cache.Add(new ArraySegment<byte>(message, offset + SymmetricHeaderSize, endOfData - SymmetricHeaderSize));

                    // check for more chunks.
                    if (messageType == TcpMessageType.SecureMessagePartial)
                    {
                        // An intermediate chunk only adds to the cache; the caller gets null and
                        // waits for the final chunk.
                        return null;
                    }
                }

                // re-assemble message from chunks.
                var bufferStream = new BufferStream(m_cache);

                // decode the message body.
                IEncodeable body = null;

                // The final chunk completes the message: all cached bodies are read as one stream
                // and decoded into the message object.
                using (var decoder = new BinaryDecoder(bufferStream, Settings.MessageContext))
                {
                    body = decoder.DecodeMessage(null);
                }

                // clean up.
                foreach (var segment in m_cache)
                {
                    // If decoding threw, this clean-up is skipped and the catch blocks in
                    // ProcessRequest or ProcessResponse release the cache.
                    Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                }

                // The cache is empty again, ready for the next message.
                m_cache.Clear();
                return body;
            }
        }
        #endregion

        #region KeySet Class
        /// <summary>
        /// Holds the symmetric keys derived for one token; the client and server directions each
        /// have a current and a previous instance.
        /// </summary>
        private class KeySet
        {
            /// <summary>
            /// The signing key and encryption key lengths come from the crypto provider's symmetric
            /// sizes.
            /// </summary>
            public byte[] SigningKey;
            public byte[] EncryptingKey;
            public byte[] InitializationVector;
            /// <summary>
            /// Copied into the header of every chunk signed with these keys.
            /// </summary>
            public uint TokenId;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Guards the Open exchanges, the key sets, the token state, the sequence check and the
        /// chunk cache.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// A 64-bit counter so Interlocked can update it; the public value is reduced to uint
        /// range.
        /// </summary>
        private long m_localSequenceNumber;
        /// <summary>
        /// A 64-bit request id counter, reduced the same way.
        /// </summary>
        private long m_localRequestId;
        /// <summary>
        /// Body segments of the message being reassembled. The pooled buffers are owned here until
        /// the message is decoded, dropped or cleared after an error.
        /// </summary>
        private readonly BufferCollection m_cache = new BufferCollection();
        #endregion
    }
}
