/*
 * A client channel that opens its secure channel lazily, on the first request sent. Opening reuses
 * a connection passed to Initialize or connects through a new listener, then sends Hello. The
 * acknowledge triggers an OpenSecureChannel Issue request, and its response publishes the
 * listener, connection and secure channel and releases waiting callers. Each later request is
 * encoded by the secure channel, tracked by request id in m_requests, and completed when
 * Connection_MessageReceived decodes the matching response. A one-shot timer renews the token at
 * three quarters of its lifetime. Initialize must run before any send.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// Implements a secure channel between a client and a server.
    /// </summary>
    public class DefaultTransportChannel : ITransportChannel
    {
        #region Private readonly locks
        /// <summary>
        /// Guards the open handshake: publishing SecureChannel, creating m_connected and reading
        /// m_openException.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Serializes request-id allocation with sending, and keeps renewal requests from
        /// interleaving with ordinary requests.
        /// </summary>
        private readonly object m_lockForSendMessage = new object();
        /// <summary>
        /// Guards m_requests, which is read by the receive handler and written by SendRequestAsync
        /// and Dispose.
        /// </summary>
        private readonly object m_requestsLock = new object();
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when the channel has closed.
        /// </summary>
        public event EventHandler<ConnectionStateChangeEventArgs> Closed;
        #endregion

        #region Public Properties
        /// <summary>
        /// The message security mode used by the channel.
        /// </summary>
        public MessageSecurityMode SecurityMode
        {
            // Reads the settings given to Initialize, so this and the other settings-backed
            // properties fail before Initialize has run.
            get { return m_settings.Description.SecurityMode; }
        }

        /// <summary>
        /// The URI for the security profile used by the channel.
        /// </summary>
        public string SecurityProfileUri
        {
            get { return m_settings.Description.SecurityPolicyUri; }
        }

        /// <summary>
        /// The server certificate used to create the channel.
        /// </summary>
        public ICertificate ServerCertificate { get; set; }

        /// <summary>
        /// The provider used to create the channel.
        /// </summary>
        public ISecurityProvider SecurityProvider => m_settings.SecurityProvider;

        /// <summary>
        /// The listener used by the channel.
        /// </summary>
        public IProtocolListener Listener { get; set; }

        /// <summary>
        /// The secure channel used to encode/decode messages.
        /// </summary>
        public ISecureChannel SecureChannel{ get; set; }

        /// <summary>
        /// The connection used by the transport stack.
        /// </summary>
        public IProtocolConnection Connection { get; set; }

        /// <summary>
        /// The endpoint used to establish the channel.
        /// </summary>
        public EndpointDescription EndpointDescription => m_settings.Description;

        /// <summary>
        /// The endpoint configuration used to establish the channel.
        /// </summary>
        public EndpointConfiguration EndpointConfiguration => m_settings.Configuration;
        #endregion

        #region ITransportChannel Members
        /// <summary>
        /// The default timeout for synchronous operations on the channel. 
        /// </summary>
        public int DefaultOperationTimeout { get; set; }

        /// <summary>
        /// Sets the message context used to encode and decode messages.
        /// </summary>
        public MessageContext MessageContext { get; set; }

        /// <summary>
        /// Releases the renewal timer, connection, secure channel and listener, cancels every
        /// pending request, and then the handshake state; m_disposed is set even when disposing is
        /// false.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_connected != null)
                    {
                        m_connected.Close();
                        m_connected = null;
                    }
                    if (m_renewTimer != null)
                    {
                        m_renewTimer.Dispose();
                        m_renewTimer = null;
                    }
                    if (Connection != null)
                    {
                        // The handler is removed before disposal; it also ignores messages once
                        // m_disposed is set.
                        Connection.MessageReceived -= Connection_MessageReceived;
                        Connection.Dispose();
                        Connection = null;
                    }
                    if (SecureChannel != null)
                    {
                        SecureChannel.Dispose();
                        SecureChannel = null;
                    }
                    // A listener taken from a connection that the caller passed to Initialize
                    // belongs to the caller and is left open.
                    if (Listener != null && !m_externalConnection)
                    {
                        Listener.Dispose();
                        Listener = null;
                    }
                    // Entries are copied under the lock and disposed outside it. Disposing a state
                    // cancels its task, and SendRequestAsync's finally block then removes that
                    // entry from m_requests, so it must not run while the dictionary is being
                    // enumerated.
                    IList<IDisposable> requests = new List<IDisposable>();
                    lock (m_requestsLock)
                    {
                        foreach (var request in m_requests)
                        {
                            requests.Add(request.Value);
                        }
                    }
                    foreach (var request in requests)
                    {
                        request.Dispose();
                    }
                    // Disposing the handshake state cancels a pending open and disposes the
                    // connection it holds.
                    if (m_openTaskState != null)
                    {
                        m_openTaskState.Dispose();
                        m_openTaskState = null;
                    }
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Releases the resources of the channel.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Creates an uninitiailized transport channel.
        /// </summary>
        public DefaultTransportChannel()
        {}

        /// <summary>
        /// Initializes the channel.
        /// </summary>
        public void Initialize(Uri url, TransportChannelSettings settings, IProtocolConnection connection)
        {
            if (url == null) throw new ArgumentNullException(nameof(url));
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            m_url = url;
            m_settings = settings;
            // Records whether the connection came from the caller; Dispose uses this to leave that
            // listener alone.
            m_externalConnection = (connection != null);
            // A zero or negative configured timeout keeps the current DefaultOperationTimeout,
            // which starts at 0, meaning no timeout in CreateTask.
            if (m_settings.Configuration.OperationTimeout > 0)
            {
                DefaultOperationTimeout = m_settings.Configuration.OperationTimeout;
            }

            MessageContext = new MessageContext(m_settings.Configuration) { NamespaceUris = m_settings.NamespaceUris, Factory = m_settings.Factory };

            // An empty certificate array counts as none, and Hello is then sent with a null server
            // certificate.
            byte[] certificateData = m_settings.Description.ServerCertificate;
            if (certificateData != null && certificateData.Length > 0)
            {
                ServerCertificate = new Certificate(certificateData, true);
            }

            // With a supplied connection, OpenChannelAsync uses it instead of connecting, and the
            // handler is hooked now so handshake replies reach it.
            if (connection != null)
            {
                Listener = connection.Listener;
                Connection = connection;
                Connection.MessageReceived += Connection_MessageReceived;
            }
        }

        /// <summary>
        /// Closes the channel.
        /// </summary>
        public void Close()
        {
            // The timer is copied to a local because the renewal callback replaces m_renewTimer
            // concurrently.
            var renewTimer = m_renewTimer;
            if (renewTimer != null)
            {
                renewTimer.Dispose();
                m_renewTimer = null;
            }
            var connection = Connection;
            if (connection != null)
            {
                var secureChannel = SecureChannel;
                if (secureChannel != null)
                {
                    // The close request goes out through DisconnectAsync, whose task is not
                    // awaited, so Close continues at once.
                    var request = secureChannel.CreateCloseRequest();

                    connection.DisconnectAsync(request, CancellationToken.None);
                }
                connection.MessageReceived -= Connection_MessageReceived;
                connection.Dispose();
                Connection = null;
            }

            // Connection is already null here, so Dispose does not dispose it a second time.
            Dispose();
        }

        /// <summary>
        /// Sends the request over the channel.
        /// </summary>
        public IServiceResponse SendRequest(IServiceRequest request)
        {
            // Blocks on the task's Result, so failures reach the caller wrapped in an
            // AggregateException.
            if (m_disposed) throw new ObjectDisposedException(nameof(DefaultTransportChannel));

            var asyncResult = BeginSendRequest(request, null, null);
            return EndSendRequest(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous operation to send a service request over the channel.
        /// </summary>
        public IAsyncResult BeginSendRequest(
            IServiceRequest request,
            AsyncCallback callback,
            object callbackData)
        {
            if (m_disposed) throw new ObjectDisposedException(nameof(DefaultTransportChannel));

            // Publish requests pass RunContinuationsAsynchronously to AsApm; every other request
            // passes PreferFairness.
            var continuationOption = request is PublishRequest
                ? TaskContinuationOptions.RunContinuationsAsynchronously
                : TaskContinuationOptions.PreferFairness;

            return SendRequestAsync(request, TaskCreationOptions.None).AsApm(
                continuationOption,
                callback,
                callbackData);
        }

        /// <summary>
        /// Completes an asynchronous operation to send a service request over the channel.
        /// </summary>
        public IServiceResponse EndSendRequest(IAsyncResult result)
        {
            if (m_disposed) throw new ObjectDisposedException(nameof(DefaultTransportChannel));

            // Expects the IAsyncResult returned by BeginSendRequest to be a
            // Task<IServiceResponse>, and blocks until it finishes.
            return ((Task<IServiceResponse>)result).Result;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks for an existing channel and waits for it if it is being opened.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the channel has to be opened; <c>false</c> otherwise.
        /// </returns>
        private bool CheckForConnection(int timeout)
        {
            // The first caller creates m_connected and gets true, so it performs the open. Later
            // callers return false at once if SecureChannel is set. Otherwise they wait for
            // m_connected and rethrow any open failure. m_connected is never reset, so after a
            // failed open every later caller gets the stored exception without waiting.
            var connecting = true;
            lock (m_lock)
            {
                connecting = SecureChannel == null;

                if (m_connected == null)
                {
                    m_connected = new ManualResetEvent(false);
                    return true;
                }
            }

            if (connecting)
            {
                // A timeout of 0 or less waits indefinitely; for example, 5000 waits five seconds
                // and then throws TimeoutException.
                if (!m_connected.WaitOne(timeout > 0 ? timeout : Timeout.Infinite))
                {
                    throw new TimeoutException();
                }

                lock (m_lock)
                {
                    if (m_openException != null)
                    {
                        // The stored open failure is wrapped with BadUnexpectedError for each
                        // waiting caller.
                        throw new StatusException(m_openException, StatusCodes.BadUnexpectedError);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Opens the secure channel.
        /// </summary>
        private async Task OpenChannelAsync(RequestTaskState state)
        {
            try
            {
                state.IsOpenOperation = true;

                // A connection supplied to Initialize is reused; otherwise a listener is created
                // from the protocol factory and connected to m_url.
                if (Connection != null)
                {
                    state.Listener = Listener;
                    state.Connection = Connection;
                }
                else
                {
                    state.Listener = m_settings.ProtocolFactory.CreateListener(m_settings.ProtocolSettings);
                    // Closed is wired only for a new listener that is still in the Closed state
                    // and whose request has a timeout token.
                    if (state.Listener != null && state.Listener.State == ConnectionState.Closed && state.CancellationToken != null)
                    {
                        state.Listener.ConnectionClosed += Listener_ConnectionClosed;
                    }
                    // Connecting uses the first request's timeout token, so the time spent
                    // connecting counts against that request.
                    state.Connection = await state.Listener.ConnectAsync(m_url, state.CancellationToken != null ? state.CancellationToken.Token : CancellationToken.None).ConfigureAwait(false);
                    // The handler must be hooked here because this connection is not published in
                    // Connection until the handshake succeeds.
                    state.Connection.MessageReceived += Connection_MessageReceived;
                }

                // Min and max token lifetime both take the configured SecurityTokenLifetime, so
                // the requested lifetime is fixed.
                var settings = new SecureChannelSettings
                {
                    MessageContext               = MessageContext,
                    AllowedSecurityProfileUris   = new[] { EndpointDescription.SecurityPolicyUri },
                    BufferManager                = state.Connection.BufferManager,
                    DisableIncludeChains         = m_settings.DisableIncludeChains,
                    LocalCertificates            = m_settings.ClientCertificates,
                    MaxBufferSize                = (uint)EndpointConfiguration.MaxBufferSize,
                    MaxMessageSize               = (uint)EndpointConfiguration.MaxMessageSize,
                    MaxChunkCount                = (uint)EndpointConfiguration.MaxChunkCount,
                    MaxTokenLifetime             = (uint)EndpointConfiguration.SecurityTokenLifetime,
                    MinTokenLifetime             = (uint)EndpointConfiguration.SecurityTokenLifetime,
                    SecureChannelLifetime        = (uint)EndpointConfiguration.ChannelLifetime,
                };
                state.SecureChannel = SecurityProvider.CreateSecureChannel(settings);

                // The handshake state is published before Hello is sent so that an early
                // acknowledge is already routed to the handshake branch of the receive handler.
                m_openTaskState = state;
                state.RequestType = RequestType.HelloAcknowledge;

                // send Hello.
                if (TraceBase<TraceStackModuleInfo>.IncludeData)
                {
                    TraceBase<TraceStackModuleInfo>.Data("Sending hello");
                }
                var message = state.SecureChannel.CreateHello(m_url.ToString(), SecurityMode, SecurityProfileUri, ServerCertificate);
                state.Connection.SendMessage(message, null);
            }
            catch (Exception exception)
            {
                // A failure before Hello is sent is published to waiting callers through
                // m_openException and m_connected, then rethrown to this caller.
                m_openTaskState = null;
                m_openException = exception;
                m_connected.Set();
                throw;
            }

            // Completes when ProcessOpenSecureChannelResponse succeeds, or faults on a handshake
            // error or when the timeout fires.
            await state.TaskSource.Task.ConfigureAwait(false);

            // The same state now carries the real request. RecreateTask replaces the completed
            // task source but keeps the timeout source, so the deadline carries over: a 5000 ms
            // timeout with a 1200 ms handshake leaves 3800 ms.
            state.IsOpenOperation = false;
            state.RequestType = RequestType.RequestResponse;
            state.RecreateTask();
        }

        /// <summary>
        /// Begins an asynchronous operation to send a service request over the channel.
        /// </summary>
        public Task<IServiceResponse> SendRequestAsync(IServiceRequest request)
        {
            // Only this public overload uses DenyChildAttach for non-publish requests;
            // BeginSendRequest passes None for every request.
            var isPublish = (request is PublishRequest) ? TaskCreationOptions.None : TaskCreationOptions.DenyChildAttach;

            return SendRequestAsync(request, isPublish);
        }

        private async Task<IServiceResponse> SendRequestAsync(IServiceRequest request, TaskCreationOptions creationOptions)
        {
            // A TimeoutHint strictly between 0 and int.MaxValue replaces the default; for example,
            // hint 10000 gives 10000 ms and hint 0 keeps DefaultOperationTimeout.
            var timeout = DefaultOperationTimeout;
            if (request.RequestHeader.TimeoutHint > 0 && request.RequestHeader.TimeoutHint < int.MaxValue)
            {
                timeout = (int)request.RequestHeader.TimeoutHint;
            }

            RequestTaskState state = new RequestTaskState
            {
                RequestType = RequestType.RequestResponse,
                Request = request,
                RequestId = 0
            };

            // The task and its timeout are created before the open so that waiting for or
            // performing the open is bounded by the same deadline.
            state.CreateTask(timeout, creationOptions);

            if (CheckForConnection(timeout))
            {
                await OpenChannelAsync(state).ConfigureAwait(false);
            }

            try
            {
                // Holding this lock from CreateRequest to SendMessage keeps messages leaving in
                // request-id order, with no renewal request between them.
                lock (m_lockForSendMessage)
                {
                    uint requestId = 0;

                    var message = SecureChannel.CreateRequest(request, out requestId);

                    // The state is registered before sending so that a fast response finds it;
                    // RequestId stays 0 until CreateRequest assigns one.
                    lock (m_requestsLock)
                    {
                        state.RequestId = requestId;
                        m_requests[state.RequestId] = state;
                    }

                    Connection.SendMessage(message, null);
                }

                // Finishes when the handler sets a response or fault, when the timeout fires, or
                // with cancellation when Dispose runs.
                await state.TaskSource.Task.ConfigureAwait(false);
            }
            finally
            {
                // Runs whatever the outcome, so a timed-out request leaves no entry behind; a late
                // response for it is then dropped by the handler.
                lock (m_requestsLock)
                {
                    m_requests.Remove(state.RequestId);
                    state.CancellationToken?.Dispose();
                }
            }

            // The handler sets Response before completing the task.
            return state.Response;
        }

        /// <summary>
        /// Processes a response received from the server.
        /// </summary>
        private void Connection_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            if (m_disposed)
            {
                return;
            }

            // While a handshake is in progress, every incoming message goes to the handshake: the
            // acknowledge leads to an OpenSecureChannel request and the next message is taken as
            // its response.
            if (m_openTaskState != null)
            {
                var state = m_openTaskState;

                try
                {
                    if (state.RequestType == RequestType.HelloAcknowledge)
                    {
                        state.SecureChannel.ProcessAcknowledge(e.Message.Body);
                        // The stage is advanced before the request is sent so that a fast response
                        // is routed to the open branch.
                        state.RequestType = RequestType.OpenSecureChannel;

                        var request = state.SecureChannel.CreateOpenSecureChannelRequest(SecurityTokenRequestType.Issue);

                        var connection = state.Connection;
                        connection?.SendMessage(request, null);

                        return;
                    }

                    if (state.RequestType == RequestType.OpenSecureChannel)
                    {
                        ProcessOpenSecureChannelResponse(e, state);
                    }
                }
                catch (Exception exception)
                {
                    // A handshake error faults the opener's task and releases waiting callers, who
                    // then rethrow it from CheckForConnection.
                    state.TaskSource?.TrySetException(exception);
                    m_openTaskState = null;
                    m_openException = exception;
                    var connected = m_connected;
                    connected?.Set();
                }

                return;
            }

            // A body starting with the characters O, P, N outside a handshake is handled as the
            // response to a renewal request.
            if (e.Message.Body.Array[e.Message.Body.Offset] == 'O' &&
                e.Message.Body.Array[e.Message.Body.Offset + 1] == 'P' &&
                e.Message.Body.Array[e.Message.Body.Offset + 2] == 'N')
            {
                ProcessOpenSecureChannelResponse(e, null);
                return;
            }

            ProcessResponseData data;
            RequestTaskState state1;

            try
            {
                data = SecureChannel.ProcessResponse(e.Message.Body);

                // A chunk of an unfinished multi-part message keeps its buffer unreleased, because
                // the secure channel still needs it to assemble the full message.
                if (data.Response == null && !data.Aborted)
                {
                    // message was part of a multi-part message and is not complete yet.
                    e.Message.DoNotReleaseBuffer = true;
                    return;
                }


                lock (m_requestsLock)
                {
                    // A response whose request id is no longer registered, for example after a
                    // timeout, is dropped.
                    if (!m_requests.TryGetValue(data.RequestId, out state1))
                    {
                        return;
                    }
                }

                if (data.Aborted)
                {
                    // An aborted message faults only its own request, using a fixed status code.
                    state1.TaskSource.TrySetException(new StatusException(0x807B0000u, "Message was aborted."));
                    return;
                }

                // Response is stored before TrySetResult so that the resumed SendRequestAsync
                // reads it.
                state1.Response = data.Response;
                state1.TaskSource.TrySetResult(state1);
            }
            catch (ErrorMessageStatusException ex)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error("DefaultTransportChannel.Connection_MessageReceived ErrorMessage");
                }
                // An error message faults every pending request; the states are copied under the
                // lock and faulted outside it, and the exception is rethrown to whoever raised
                // MessageReceived.
                var activeStates = new List<RequestTaskState>();

                lock (m_requestsLock)
                {
                    foreach (var state in m_requests.Values)
                    {
                        activeStates.Add(state);
                    }
                }

                foreach (var state in activeStates)
                {
                    state.TaskSource.TrySetException(ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Handles an open secure channel response.
        /// </summary>
        private void ProcessOpenSecureChannelResponse(MessageReceivedEventArgs e, RequestTaskState state)
        {
            // On a renewal, the existing secure channel takes the new token; clearing the flag
            // lets the next timer tick renew again.
            if (m_renewInProgress)
            {
                SecureChannel.ProcessOpenSecureChannelResponse(e.Message.Body);
                TraceBase<TraceStackModuleInfo>.Info("CHANNEL RENEWED {4} {1} {2} {3} {0}",
                    SecureChannel.EndpointUrl,
                    (SecureChannel.RemoteCertificate != null) ? SecureChannel.RemoteCertificate.SubjectName : "",
                    SecurityProfiles.GetDisplayName(SecureChannel.SecurityProfileUri),
                    SecureChannel.SecurityMode,
                    SecureChannel.SecureChannelId);
                m_renewInProgress = false;
                return;
            }
            // On the first open, the three objects, the cleared handshake state and the signal are
            // published under m_lock, so CheckForConnection never sees SecureChannel set before
            // the wait is released.
            state.SecureChannel.ProcessOpenSecureChannelResponse(e.Message.Body);
            lock (m_lock)
            {
                Listener = state.Listener;
                Connection = state.Connection;
                SecureChannel = state.SecureChannel;
                m_openTaskState = null;
                m_openException = null;
                m_connected?.Set();
            }

            TraceBase<TraceStackModuleInfo>.Info("CHANNEL OPENED {4} {1} {2} {3} {0}",
                state.SecureChannel.EndpointUrl,
                (state.SecureChannel.RemoteCertificate != null) ? state.SecureChannel.RemoteCertificate.SubjectName : "",
                SecurityProfiles.GetDisplayName(state.SecureChannel.SecurityProfileUri),
                state.SecureChannel.SecurityMode,
                state.SecureChannel.SecureChannelId);
            // The opener resumes only after everything is published, so its request finds
            // SecureChannel and Connection set.
            state.TaskSource?.TrySetResult(state);
            // Any earlier renewal timer is dropped before a new one is scheduled.
            if (m_renewTimer != null)
            {
                m_renewTimer.Dispose();
                m_renewTimer = null;
            }


            // schedule time to renew the secure channel.
            if (SecureChannel != null)
            {
                // A one-shot timer fires at 75% of the token lifetime, for example after 450000 ms
                // for a 600000 ms lifetime. OnRenewSecureChannel schedules the next one.
                m_renewTimer = new Timer(OnRenewSecureChannel, null,
                    (int)(SecureChannel.TokenLifetime * 0.75),
                    Timeout.Infinite);
            }

        }

        /// <summary>
        /// Raised when it is time to renew the secure channel.
        /// </summary>
        private void OnRenewSecureChannel(object state)
        {
            if (m_disposed)
            {
                return;
            }
            // The fired timer is disposed here, and a new one is always created at the end.
            if (m_renewTimer != null)
            {
                m_renewTimer.Dispose();
                m_renewTimer = null;
            }
            // If the previous renewal got no response yet, no new request is sent, but the next
            // tick is still scheduled.
            if (!m_renewInProgress)
            {
                try
                {
                    // Shares the send lock so the renewal request cannot slip between a request's
                    // id allocation and its send.
                    lock (m_lockForSendMessage)
                    {
                        // note new nonce is generated.
                        m_renewInProgress = true;

                        var request = SecureChannel.CreateOpenSecureChannelRequest(
                            SecurityTokenRequestType.Renew);
                        Connection.SendMessage(request, null);
                    }
                }
                catch (Exception e)
                {
                    // A failed renewal is only logged, and the flag is cleared so the next tick
                    // tries again.
                    TraceBase<TraceStackModuleInfo>.Warning(e, "CHANNEL RENEW FAILED.");
                    m_renewInProgress = false;
                }
            }
            // schedule next renewal.
            m_renewTimer = new Timer(OnRenewSecureChannel, null,
                (int)(SecureChannel.TokenLifetime * 0.75),
                Timeout.Infinite);
        }

        /// <summary>
        /// Raised when the connection is closed.
        /// </summary>
        private void Listener_ConnectionClosed(object sender, ConnectionStateChangeEventArgs e)
        {
            // Forwards the listener's close notification to Closed subscribers, with this channel
            // as sender.
            Closed?.Invoke(this, e);
        }
        #endregion

        #region RequestState Class
        /// <summary>
        /// The stage a request state is in: the first two are handshake steps, and the last is an
        /// ordinary service call.
        /// </summary>
        private enum RequestType
        {
            HelloAcknowledge,
            OpenSecureChannel,
            RequestResponse
        }

        /// <summary>
        /// Holds one SendRequestAsync call: the task source the receive handler completes, an
        /// optional timeout source, and, during an open, the listener, connection and secure
        /// channel being set up.
        /// </summary>
        private class RequestTaskState : IDisposable
        {
            public void CreateTask(int timeout, TaskCreationOptions creationOptions)
            {
                m_creationOptions = creationOptions;

                TaskSource = new TaskCompletionSource<RequestTaskState>(null, creationOptions);

                // A timeout of 0 or less, or int.MaxValue, creates no token source, so the task
                // never times out.
                if (timeout > 0 && timeout < int.MaxValue)
                {
                    CancellationToken = new CancellationTokenSource(timeout);
                    // TrySetException does nothing if the task has already finished, so a timeout
                    // that fires after completion is harmless.
                    TokenLink = CancellationToken.Token.Register(() => { TaskSource.TrySetException(new TimeoutException()); });
                }
            }

            /// <summary>
            /// Gives the state a new, pending task after the handshake task has completed, keeping
            /// the same timeout source.
            /// </summary>
            public void RecreateTask()
            {
                TaskSource = new TaskCompletionSource<RequestTaskState>(m_creationOptions);

                // The old registration is disposed so that only one timeout callback stays
                // registered.
                if (TokenLink != null)
                {
                    TokenLink.Dispose();
                    TokenLink = null;
                }

                // The token source is not recreated, so the original deadline still applies.
                if (CancellationToken != null)
                {
                    TokenLink = CancellationToken.Token.Register(() => { TaskSource.TrySetException(new TimeoutException()); });
                }
            }

            public bool IsOpenOperation;
            public IProtocolListener Listener;
            public ISecureChannel SecureChannel;
            public IProtocolConnection Connection;

            /// <summary>
            /// Null when no timeout applies; SendRequestAsync disposes it when the request ends.
            /// </summary>
            public CancellationTokenSource CancellationToken;

            private TaskCreationOptions m_creationOptions;

            public TaskCompletionSource<RequestTaskState> TaskSource;

            public IDisposable TokenLink;

            public RequestType RequestType;

            /// <summary>
            /// Assigned by CreateRequest and used as the key in m_requests; 0 before that.
            /// </summary>
            public uint RequestId;

            public IServiceRequest Request;

            public IServiceResponse Response;

            #region IDisposable Members

            #region IDisposable Support
            private bool disposedValue = false;

            /// <summary>
            /// Cancels a still-pending task, so its awaiter gets a TaskCanceledException, and
            /// disposes the connection this state holds.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (TokenLink != null)
                    {
                        TokenLink.Dispose();
                        TokenLink = null;
                    }
                    if (TaskSource != null)
                    {
                        TaskSource.TrySetCanceled();
                        TaskSource = null;
                    }
                    if (Connection != null)
                    {
                        Connection.Dispose();
                        Connection = null;
                    }

                    disposedValue = true;
                }

            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
            #endregion
        }
        #endregion

        #region Private Fields
        private bool m_disposed;
        private Uri m_url;
        private TransportChannelSettings m_settings;
        /// <summary>
        /// Created by the first CheckForConnection call and set once the open succeeds or fails; it
        /// is never reset.
        /// </summary>
        private ManualResetEvent m_connected;
        /// <summary>
        /// Non-null after a failed open, and rethrown to every caller that waited for that open.
        /// </summary>
        private Exception m_openException;
        private Timer m_renewTimer;
        /// <summary>
        /// True from sending a renewal request until its response is handled; it also marks an O,
        /// P, N response as a renewal.
        /// </summary>
        private bool m_renewInProgress;
        private bool m_externalConnection;

        /// <summary>
        /// Non-null only during a handshake; the receive handler routes messages by it.
        /// </summary>
        private RequestTaskState m_openTaskState;
        /// <summary>
        /// Maps request ids from the secure channel to their pending states; guarded by
        /// m_requestsLock.
        /// </summary>
        private readonly Dictionary<uint, RequestTaskState> m_requests = new Dictionary<uint, RequestTaskState>();
        #endregion
    }
}
