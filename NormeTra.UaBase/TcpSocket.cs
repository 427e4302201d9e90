/*
 * Carries UA TCP messages over sockets and manages the byte arrays they travel in. TapTcpListener
 * binds a listening socket or connects out, wraps each socket in a TapTcpConnection and keeps it
 * in a shared list until the connection reports its close. Each connection's receive loop reads an
 * 8-byte header, takes the chunk size from bytes 4 to 7, fills a pooled buffer of that size and
 * raises the message events, first on the connection and then on the listener. Buffers come from
 * the listener's BufferManager and go back to it after the handlers unless the message keeps them,
 * and sent chunks are returned whether or not sending succeeded. BufferStream builds outgoing
 * chunk lists from pooled buffers, leaving header and padding room in each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A list of buffer segments (the chunks of a message).
    /// </summary>
    public class BufferCollection : List<ArraySegment<byte>>
    {
        public BufferCollection()
        {
        }

        /// <summary>
        /// Wraps a single segment, as SendMessage does when it is given one message segment.
        /// </summary>
        public BufferCollection(ArraySegment<byte> segment)
        {
            Add(segment);
        }

        public BufferCollection(IEnumerable<ArraySegment<byte>> segments) : base(segments)
        {
        }
    }

    /// <summary>
    /// A pool of byte buffers. Only buffers handed out by TakeBuffer go back into the pool, each once.
    /// </summary>
    public class BufferManager
    {
        /// <summary>
        /// Guards both the pool and the taken set; every read and write of either goes through this
        /// lock.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Free buffers keyed by exact length; a request is only served from the stack of that
        /// length, so a buffer of another size is never handed out for it.
        /// </summary>
        private readonly Dictionary<int, Stack<byte[]>> m_pool = new Dictionary<int, Stack<byte[]>>();
        /// <summary>
        /// Buffers currently handed out, compared by reference so that two arrays with equal
        /// contents stay distinct entries.
        /// </summary>
        private readonly HashSet<byte[]> m_taken = new HashSet<byte[]>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// MaxBufferSize is only stored here; TakeBuffer does not compare the requested size with
        /// it.
        /// </summary>
        public BufferManager(string name, int maxBufferSize)
        {
            Name = name;
            MaxBufferSize = maxBufferSize;
        }

        public string Name { get; private set; }

        public int MaxBufferSize { get; private set; }

        /// <summary>
        /// Pops a pooled buffer of exactly size bytes or allocates a new one, then records it as
        /// taken; owner is not used. For example, after a 64-byte buffer is returned,
        /// TakeBuffer(64, ...) reuses it while TakeBuffer(65, ...) allocates a new array.
        /// </summary>
        public byte[] TakeBuffer(int size, string owner)
        {
            lock (m_lock)
            {
                byte[] buffer = null;

                if (m_pool.TryGetValue(size, out var stack) && stack.Count > 0)
                {
                    buffer = stack.Pop();
                }
                else
                {
                    buffer = new byte[size];
                }

                m_taken.Add(buffer);
                return buffer;
            }
        }

        public void ReturnBuffer(byte[] buffer, string owner)
        {
            if (buffer == null)
            {
                return;
            }

            lock (m_lock)
            {
                // Arrays never handed out, or already returned, are ignored, so returning a buffer
                // twice cannot put it on the stack twice and give it to two takers.
                if (!m_taken.Remove(buffer))
                {
                    return;
                }

                if (!m_pool.TryGetValue(buffer.Length, out var stack))
                {
                    // The stack for a length is created on the first return of a buffer of that
                    // length.
                    m_pool[buffer.Length] = stack = new Stack<byte[]>();
                }

                stack.Push(buffer);
            }
        }

        /// <summary>
        /// Returns the backing array of each segment; when several segments share one array it goes
        /// back once, because later calls no longer find it in the taken set.
        /// </summary>
        public void ReturnBuffers(IEnumerable<ArraySegment<byte>> buffers, string owner)
        {
            if (buffers == null)
            {
                return;
            }

            foreach (var segment in buffers)
            {
                ReturnBuffer(segment.Array, owner);
            }
        }
    }

    /// <summary>
    /// A stream over message chunks. Written: the data is split into chunks of chunkSize that leave headerSize bytes
    /// in front and paddingSize bytes behind (Buffers holds the data segments). Read: the segments are read in order.
    /// </summary>
    public class BufferStream : Stream
    {
        private readonly BufferManager m_bufferManager;
        private readonly int m_chunkSize;
        private readonly int m_maxChunkCount;
        private readonly int m_headerSize;
        private readonly int m_paddingSize;
        private readonly bool m_writable;
        private long m_position;

        /// <summary>
        /// Creates a writable stream whose chunks each hold chunkSize - headerSize - paddingSize
        /// data bytes, which must be positive. For example, chunkSize 8192 with header 24 and
        /// padding 16 leaves 8152 data bytes per chunk.
        /// </summary>
        public BufferStream(BufferManager bufferManager, int chunkSize, int maxChunkCount, int headerSize, int paddingSize)
        {
            if (chunkSize - headerSize - paddingSize <= 0) throw new ArgumentOutOfRangeException(nameof(chunkSize));

            m_bufferManager = bufferManager;
            m_chunkSize = chunkSize;
            m_maxChunkCount = maxChunkCount;
            m_headerSize = headerSize;
            m_paddingSize = paddingSize;
            m_writable = true;
            Buffers = new BufferCollection();
        }

        /// <summary>
        /// Creates a read-only stream over existing segments; the buffer manager and chunk sizes
        /// stay unset, so this instance is only read.
        /// </summary>
        public BufferStream(IEnumerable<ArraySegment<byte>> buffers)
        {
            Buffers = new BufferCollection(buffers);
            m_writable = false;
        }

        /// <summary>
        /// The data segments.
        /// </summary>
        public BufferCollection Buffers { get; private set; }

        public override bool CanRead => !m_writable;

        public override bool CanSeek => true;

        public override bool CanWrite => m_writable;

        /// <summary>
        /// Sums the segment counts on every call, so its cost grows with the number of chunks; Seek
        /// and thus Position use it.
        /// </summary>
        public override long Length => Buffers.Sum(b => (long)b.Count);

        public override long Position
        {
            get { return m_position; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // Begin takes offset as is, Current adds it to the position and End adds it to Length.
            long position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? m_position + offset : Length + offset;

            // A position equal to Length is allowed; it points just past the data, where Write
            // appends and Read returns 0.
            if (position < 0 || position > Length)
            {
                throw new IOException("Position outside of the stream.");
            }

            m_position = position;
            return m_position;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("The length of a BufferStream follows its data.");
        }

        /// <summary>
        /// Copies from the segment holding the current position onward, crossing segment
        /// boundaries, until count is met or the data ends, so it returns fewer bytes than asked,
        /// or 0, at the end.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;

            while (count > 0 && Locate(m_position, out int index, out int within))
            {
                var segment = Buffers[index];
                int length = Math.Min(count, segment.Count - within);
                Buffer.BlockCopy(segment.Array, segment.Offset + within, buffer, offset, length);
                offset += length;
                count -= length;
                total += length;
                m_position += length;
            }

            return total;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!m_writable) throw new NotSupportedException("The stream is read only.");

            while (count > 0)
            {
                // Past the last byte the data is appended; inside the data it overwrites bytes in
                // place without changing Length.
                if (!Locate(m_position, out int index, out int within))
                {
                    // append to the last chunk or start a new one.
                    int capacity = m_chunkSize - m_headerSize - m_paddingSize;

                    // A new chunk is started when none exists yet or the last one has reached its
                    // capacity.
                    if (Buffers.Count == 0 || Buffers[Buffers.Count - 1].Count == capacity)
                    {
                        // A maxChunkCount of 0 or less means no limit on the number of chunks.
                        if (m_maxChunkCount > 0 && Buffers.Count >= m_maxChunkCount)
                        {
                            throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxChunkCount (" + m_maxChunkCount + ") exceeded.");
                        }

                        // The new segment starts at headerSize with count 0, so header room stays
                        // in front and padding room stays after the capacity.
                        Buffers.Add(new ArraySegment<byte>(m_bufferManager.TakeBuffer(m_chunkSize, "BufferStream.Write"), m_headerSize, 0));
                    }

                    var last = Buffers[Buffers.Count - 1];
                    // Fills the last chunk up to capacity; e.g. capacity 8152, last.Count 8000 and
                    // count 500 copy 152 bytes, and the next pass starts a new chunk for the other
                    // 348.
                    int length = Math.Min(count, capacity - last.Count);
                    Buffer.BlockCopy(buffer, offset, last.Array, last.Offset + last.Count, length);
                    // ArraySegment cannot change its count, so the grown segment replaces the old
                    // entry.
                    Buffers[Buffers.Count - 1] = new ArraySegment<byte>(last.Array, last.Offset, last.Count + length);
                    offset += length;
                    count -= length;
                    m_position += length;
                }
                else
                {
                    // overwrite data already written.
                    var segment = Buffers[index];
                    // Overwrites only up to the end of this segment; the loop then goes on in the
                    // next segment or appends once the position reaches Length.
                    int length = Math.Min(count, segment.Count - within);
                    Buffer.BlockCopy(buffer, offset, segment.Array, segment.Offset + within, length);
                    offset += length;
                    count -= length;
                    m_position += length;
                }
            }
        }

        /// <summary>
        /// Finds the segment holding the byte at the position.
        /// </summary>
        private bool Locate(long position, out int index, out int within)
        {
            // Walks the segments keeping start as the stream offset of segment index; with counts
            // 10 and 5, position 12 gives index 1 and within 2, while position 15 returns false.
            long start = 0;

            for (index = 0; index < Buffers.Count; index++)
            {
                if (position < start + Buffers[index].Count)
                {
                    within = (int)(position - start);
                    return true;
                }

                start += Buffers[index].Count;
            }

            within = 0;
            return false;
        }
    }

    /// <summary>
    /// A UA TCP listener on sockets: accepts connections (server) and opens connections (client),
    /// and cuts the byte stream of each connection into UA TCP messages.
    /// </summary>
    public class TapTcpListener : IProtocolListener
    {
        private readonly TcpProtocolListenerSettings m_settings;
        /// <summary>
        /// Open connections; locked because Open, each connection's close and Dispose reach it from
        /// different threads.
        /// </summary>
        private readonly List<TapTcpConnection> m_connections = new List<TapTcpConnection>();
        private Socket m_socket;
        /// <summary>
        /// Cancelled by Dispose to end the accept loop; the token passed to ListenAsync plays no
        /// part in this.
        /// </summary>
        private CancellationTokenSource m_cancel = new CancellationTokenSource();
        private bool m_disposed;

        public TapTcpListener(TcpProtocolListenerSettings settings)
        {
            m_settings = settings ?? throw new ArgumentNullException(nameof(settings));
            // A MaxMessageChunkSize of 0 or less falls back to 65535, which becomes the largest
            // chunk the receive loops accept.
            int maxChunkSize = settings.MaxMessageChunkSize > 0 ? settings.MaxMessageChunkSize : 65535;
            BufferManager = new BufferManager("TapTcpListener", maxChunkSize);
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public event EventHandler<MessageReceivedEventArgs> MessageProcessed;
        public event EventHandler<ConnectionStateChangeEventArgs> ConnectionOpened;
        public event EventHandler<ConnectionStateChangeEventArgs> ConnectionClosed;

        public ConnectionState State { get; private set; } = ConnectionState.Closed;

        public string TransportProfileUri => Profiles.UaTcpTransport;

        public BufferManager BufferManager { get; private set; }

        /// <summary>
        /// The largest message chunk accepted from a peer.
        /// </summary>
        public int MaxMessageChunkSize => BufferManager.MaxBufferSize;

        /// <summary>
        /// Binds and listens synchronously, so bind errors throw from this call, then runs the
        /// accept loop on the thread pool and returns a completed task. Without a NetworkInterface
        /// setting it listens on loopback only.
        /// </summary>
        public Task ListenAsync(CancellationToken ct)
        {
            if (m_disposed) throw new ObjectDisposedException(nameof(TapTcpListener));

            var address = m_settings.NetworkInterface ?? IPAddress.Loopback;
            var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                // For an IPv6 address, dual mode lets the socket accept IPv4 peers as well unless
                // the settings ask for IPv6 only.
                socket.DualMode = m_settings.InternetProtocolVersion != NormeTra.UaSchema.InternetProtocolVersion.IPv6Only;
            }

            socket.Bind(new IPEndPoint(address, m_settings.Port));
            // 100 is the backlog of pending connections not yet accepted.
            socket.Listen(100);
            m_socket = socket;
            State = ConnectionState.Connected;

            _ = Task.Run(() => AcceptLoopAsync(socket, m_cancel.Token));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Any accept failure ends the loop for good; it is logged only when the listener was not
        /// cancelled, since Dispose closes the socket and makes the pending accept fail.
        /// </summary>
        private async Task AcceptLoopAsync(Socket socket, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                Socket accepted;

                try
                {
                    accepted = await socket.AcceptAsync(ct).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    if (!ct.IsCancellationRequested && TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "TapTcpListener: accepting a connection failed.");
                    }

                    return;
                }

                try
                {
                    Open(accepted);
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "TapTcpListener: opening an accepted connection failed.");
                    }

                    // A socket that could not be opened is disposed here, as no connection owns
                    // it.
                    accepted.Dispose();
                }
            }
        }

        /// <summary>
        /// Resolves the host, races connection attempts over the addresses with the happy-eyeballs
        /// helper and wraps the winning socket just like an accepted one.
        /// </summary>
        public async Task<IProtocolConnection> ConnectAsync(Uri url, CancellationToken ct)
        {
            if (m_disposed) throw new ObjectDisposedException(nameof(TapTcpListener));
            if (url == null) throw new ArgumentNullException(nameof(url));

            // A URL whose scheme has no known default port gives Port -1, and then the default UA
            // TCP port is used.
            int port = url.Port > 0 ? url.Port : DefaultPorts.UaTcp;
            IPAddress[] addresses;

            // Uri.Host keeps the brackets of an IPv6 literal, so they are trimmed before parsing;
            // a literal address skips DNS.
            if (IPAddress.TryParse(url.Host.Trim('[', ']'), out var literal))
            {
                addresses = new[] { literal };
            }
            else
            {
                addresses = await Dns.GetHostAddressesAsync(url.DnsSafeHost, ct).ConfigureAwait(false);
            }

            if (addresses.Length == 0)
            {
                throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "No address found for " + url.Host + ".");
            }

            var socket = await HappyEyeballsStrategy.InvokeAsync<IPAddress, Socket>(
                addresses,
                async (address, token) =>
                {
                    // Each attempt owns its socket and disposes it on failure or cancellation, so
                    // only the returned socket survives.
                    var candidate = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                    try
                    {
                        // An attempt ends when either the strategy's token or the caller's token
                        // is cancelled.
                        using var linked = CancellationTokenSource.CreateLinkedTokenSource(token, ct);
                        await candidate.ConnectAsync(new IPEndPoint(address, port), linked.Token).ConfigureAwait(false);
                        return candidate;
                    }
                    catch
                    {
                        candidate.Dispose();
                        throw;
                    }
                },
                s => s.Dispose()).ConfigureAwait(false);

            return Open(socket);
        }

        /// <summary>
        /// Registers the connection and raises ConnectionOpened before starting its receive loop,
        /// so handlers can attach to the connection before any message is read.
        /// </summary>
        private TapTcpConnection Open(Socket socket)
        {
            // Disables Nagle's algorithm so small chunks go out without delay.
            socket.NoDelay = true;
            var connection = new TapTcpConnection(this, socket);

            lock (m_connections)
            {
                m_connections.Add(connection);
            }

            ConnectionOpened?.Invoke(this, new ConnectionStateChangeEventArgs(connection, StatusCodes.Good));
            connection.Start();
            return connection;
        }

        /// <summary>
        /// Raises MessageReceived and then MessageProcessed with the same arguments; an exception
        /// in the first skips the second and is caught by the receive loop.
        /// </summary>
        internal void OnMessageReceived(TapTcpConnection connection, MessageReceivedEventArgs e)
        {
            MessageReceived?.Invoke(this, e);
            MessageProcessed?.Invoke(this, e);
        }

        /// <summary>
        /// Removes the connection from the list before ConnectionClosed handlers run.
        /// </summary>
        internal void OnConnectionClosed(TapTcpConnection connection, StatusCode error)
        {
            lock (m_connections)
            {
                m_connections.Remove(connection);
            }

            ConnectionClosed?.Invoke(this, new ConnectionStateChangeEventArgs(connection, error));
        }

        /// <summary>
        /// Stops accepting, then disposes each open connection from a copy of the list, because
        /// each close removes its connection from m_connections under the same lock.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            State = ConnectionState.Closed;
            m_cancel.Cancel();
            m_socket?.Dispose();

            List<TapTcpConnection> connections;

            lock (m_connections)
            {
                connections = new List<TapTcpConnection>(m_connections);
            }

            foreach (var connection in connections)
            {
                connection.Dispose();
            }
        }
    }

    /// <summary>
    /// One socket of a TapTcpListener.
    /// </summary>
    public class TapTcpConnection : IProtocolConnection
    {
        /// <summary>
        /// The receive loop reads each chunk's size from bytes 4 to 7 of this fixed header.
        /// </summary>
        private const int HeaderSize = 8;
        private readonly TapTcpListener m_listener;
        private readonly Socket m_socket;
        private readonly object m_sendLock = new object();
        /// <summary>
        /// 0 while open and 1 once Close has run; changed only through Interlocked.Exchange.
        /// </summary>
        private int m_closed;

        internal TapTcpConnection(TapTcpListener listener, Socket socket)
        {
            m_listener = listener;
            m_socket = socket;
            RemoteAddress = socket.RemoteEndPoint?.ToString();
            LocalAddress = socket.LocalEndPoint?.ToString();
            State = ConnectionState.Connected;
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public IProtocolListener Listener => m_listener;

        public BufferManager BufferManager => m_listener.BufferManager;

        public ConnectionState State { get; private set; }

        public object UserData { get; set; }

        public string RemoteAddress { get; private set; }

        public string LocalAddress { get; private set; }

        /// <summary>
        /// Called by the listener's Open only after the connection is registered and announced.
        /// </summary>
        internal void Start()
        {
            _ = Task.Run(ReceiveLoopAsync);
        }

        /// <summary>
        /// Reads one chunk per pass until the peer closes, a size is refused, a read fails or State
        /// leaves Connected, then closes with the status found.
        /// </summary>
        private async Task ReceiveLoopAsync()
        {
            var header = new byte[HeaderSize];
            StatusCode error = StatusCodes.BadDisconnect;

            try
            {
                while (State == ConnectionState.Connected)
                {
                    if (!await ReadAsync(header, 0, HeaderSize).ConfigureAwait(false))
                    {
                        break;
                    }

                    // An unsigned size above int.MaxValue becomes negative after the unchecked
                    // cast and fails the check below.
                    int size = (int)BitConverter.ToUInt32(header, 4);

                    // Sizes below the header or above MaxMessageChunkSize end the connection with
                    // BadTcpMessageTooLarge; with the 65535 default, a size of 70000 is refused
                    // before any buffer is taken.
                    if (size < HeaderSize || size > m_listener.MaxMessageChunkSize)
                    {
                        error = new StatusCode(StatusCodes.BadTcpMessageTooLarge);
                        break;
                    }

                    // The buffer is exactly size bytes and the header is copied to its front, so
                    // the message holds the whole chunk.
                    byte[] buffer = BufferManager.TakeBuffer(size, "TapTcpConnection.Receive");
                    Buffer.BlockCopy(header, 0, buffer, 0, HeaderSize);

                    bool complete;

                    try
                    {
                        complete = await ReadAsync(buffer, HeaderSize, size - HeaderSize).ConfigureAwait(false);
                    }
                    catch
                    {
                        // On a socket error the buffer goes back to the pool before the exception
                        // ends the loop.
                        BufferManager.ReturnBuffer(buffer, "TapTcpConnection.Receive");
                        throw;
                    }

                    if (!complete)
                    {
                        BufferManager.ReturnBuffer(buffer, "TapTcpConnection.Receive");
                        break;
                    }

                    var message = new TcpProtocolMessage(new ArraySegment<byte>(buffer, 0, size));
                    var args = new MessageReceivedEventArgs(this, message);

                    try
                    {
                        // Handlers on the connection run first, then the listener's; an exception
                        // in either is logged and the loop goes on with the next chunk.
                        MessageReceived?.Invoke(this, args);
                        m_listener.OnMessageReceived(this, args);
                    }
                    catch (Exception e)
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceStackModuleInfo>.Error(e, "TapTcpConnection: processing a message from {0} failed.", RemoteAddress);
                        }
                    }

                    // A handler that keeps the buffer sets DoNotReleaseBuffer and takes over its
                    // return; otherwise it goes back to the pool as soon as the handlers return.
                    if (!message.DoNotReleaseBuffer)
                    {
                        BufferManager.ReturnBuffer(buffer, "TapTcpConnection.Receive");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including a receive that fails because the socket was disposed,
                // becomes the close status.
                error = new StatusCode(e);
            }

            // Close acts only once, whichever of this loop and Dispose reaches it first.
            Close(error);
        }

        /// <summary>
        /// Reads exactly count bytes; false when the peer closed the connection.
        /// </summary>
        private async Task<bool> ReadAsync(byte[] buffer, int offset, int count)
        {
            // ReceiveAsync may deliver fewer bytes than asked, so the loop repeats until count
            // bytes have arrived; 0 bytes means the peer closed.
            while (count > 0)
            {
                int read = await m_socket.ReceiveAsync(new ArraySegment<byte>(buffer, offset, count), SocketFlags.None).ConfigureAwait(false);

                if (read == 0)
                {
                    return false;
                }

                offset += read;
                count -= read;
            }

            return true;
        }

        public void SendMessage(ArraySegment<byte> message, IProtocolMessage receivedMessage)
        {
            SendMessage(new BufferCollection(message), receivedMessage);
        }

        /// <summary>
        /// Sends the segments in order under m_sendLock, so chunks of messages sent from different
        /// threads do not interleave on the socket. The buffers, and the body of receivedMessage if
        /// given, go back to the pool in every case, even when the connection is closed, so the
        /// caller must not use them after the call.
        /// </summary>
        public void SendMessage(BufferCollection buffers, IProtocolMessage receivedMessage)
        {
            try
            {
                lock (m_sendLock)
                {
                    if (State != ConnectionState.Connected)
                    {
                        throw new StatusException(StatusCodes.BadConnectionClosed, "The connection is closed.");
                    }

                    foreach (var segment in buffers)
                    {
                        m_socket.Send(segment.Array, segment.Offset, segment.Count, SocketFlags.None);
                    }
                }
            }
            finally
            {
                BufferManager.ReturnBuffers(buffers, "TapTcpConnection.SendMessage");

                if (receivedMessage != null)
                {
                    BufferManager.ReturnBuffer(receivedMessage.Body.Array, "TapTcpConnection.SendMessage");
                }
            }
        }

        /// <summary>
        /// Sends an optional last message, logs a failed send as a warning, then disposes; it
        /// completes synchronously and does not use ct.
        /// </summary>
        public Task DisconnectAsync(ArraySegment<byte> message, CancellationToken ct)
        {
            if (message.Array != null && message.Count > 0)
            {
                try
                {
                    SendMessage(message, null);
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceStackModuleInfo>.Warning(e, "TapTcpConnection: sending the last message to {0} failed.", RemoteAddress);
                    }
                }
            }

            Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the socket; reports the close to the listener once.
        /// </summary>
        private void Close(StatusCode error)
        {
            // Only the first caller gets past this; later calls from the receive loop or Dispose
            // return at once.
            if (Interlocked.Exchange(ref m_closed, 1) != 0)
            {
                return;
            }

            try
            {
                // The listener is told first, and the finally block still closes the socket if a
                // ConnectionClosed handler throws.
                m_listener.OnConnectionClosed(this, error);
            }
            finally
            {
                State = ConnectionState.Closed;

                try
                {
                    m_socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                    // the socket may be closed already.
                }

                // Disposing the socket also makes a pending receive fail, which ends the receive
                // loop; its own Close call then returns at once.
                m_socket.Dispose();
            }
        }

        /// <summary>
        /// Sets State first so the receive loop and SendMessage stop treating the connection as
        /// open, then closes with BadConnectionClosed.
        /// </summary>
        public void Dispose()
        {
            State = ConnectionState.Closed;
            Close(StatusCodes.BadConnectionClosed);
        }
    }
}
