#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Represents a session with a server
    /// </summary>
    public partial class Session : IServiceClient, IDisposable, IMapperContext
    {
        #region Private Methods

        /// <summary>
        /// Revise the request settings with the server operation limits.
        /// </summary>
        /// <param name="requestSettings">Request setting to revise.</param>
        /// <param name="serviceType">The type of the service concerned.</param>
        /// <returns>The revised request settings.</returns>
        internal RequestSettings ReviseRequestSettings(RequestSettings requestSettings, OperationLimits.OperationType serviceType)
        {
            // This method picks the settings from two inputs: the caller's settings and the
            // server's operation limits. Zero, both in MaxOperationsPerRequest and in the revised
            // limit, is treated as unset. When settings are given but the server has no limits,
            // the settings come back unchanged, including a MaxOperationsPerRequest of zero.
            if (requestSettings != null && ServerOperationLimits == null)
            {
                return requestSettings;
            }

            // Settings are given and the server has limits. The branches below cover every set or
            // unset pair of caller value and server value. Each one returns the caller's own
            // instance, never a new one.
            if (requestSettings != null && ServerOperationLimits != null)
            {
                // The limit depends on serviceType, so different services can end up with
                // different values for the same session.
                var revisedServiceOperationLimit = GetRevisedServiceOperationLimit(serviceType);
                // When both values are set, the caller's value wins even if it is larger. For
                // example, a caller value of 1000 against a server value of 500 keeps 1000 and
                // only traces a warning.
                if (revisedServiceOperationLimit != 0 && requestSettings.MaxOperationsPerRequest != 0)
                {
                    // IncludeWarning is tested first, so nothing is traced when warnings are
                    // switched off.
                    if (requestSettings.MaxOperationsPerRequest > revisedServiceOperationLimit && TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceClientModuleInfo>.Warning("Server service operation limit < Session operation limit");
                    }

                    return requestSettings;
                }

                // When neither side sets a value, the default is used. The default is written into
                // the caller's object, so the caller sees the change after this call returns.
                if (revisedServiceOperationLimit == 0 && requestSettings.MaxOperationsPerRequest == 0)
                {
                    requestSettings.MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest;

                    return requestSettings;
                }

                // When only the server sets a value, that value is adopted. For example, a caller
                // value of 0 against a server value of 500 gives 500, again written into the
                // caller's object.
                if (revisedServiceOperationLimit != 0 && requestSettings.MaxOperationsPerRequest == 0)
                {
                    requestSettings.MaxOperationsPerRequest = revisedServiceOperationLimit;

                    return requestSettings;
                }

                // The only case left is a server value of 0 with a caller value set, and the
                // caller's value is kept as it is.
                return requestSettings;
            }

            // This point is reached only when the settings are null, so only the server limits
            // matter here. A new object is built instead of changing DefaultRequestSettings,
            // because the final return hands that object out directly. MaxOperationsPerRequest is
            // taken straight from the server, so a revised limit of 0 gives 0 here, not the
            // default.
            if (requestSettings == null && ServerOperationLimits != null)
            {
                return new RequestSettings()
                {
                    OperationTimeout = DefaultRequestSettings.OperationTimeout,
                    DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                    RequestId = DefaultRequestSettings.RequestId,
                    MaxOperationsPerRequest = GetRevisedServiceOperationLimit(serviceType)
                };
            }

            // With no settings and no server limits, the default instance itself is returned, not
            // a copy. A caller that changes it also changes what later calls of this method read
            // and return.
            return DefaultRequestSettings;
        }

        #endregion

        #region Public Async connect/disconnect Methods

        /// <summary>
        /// Connects to a server with the specified discovery url.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="securitySelection">The security selection.</param>
        /// <param name="retryInitialConnect">Indicates whether session should be establish in background, even if server not available at start of client.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="transportProfileUri">Transport profile (Uri)</param>
        public Task ConnectAsync(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            // The typed FromAsync overloads take at most three arguments besides the callback and
            // the state. Five arguments are therefore captured in a closure, and the begin call
            // receives only the callback and the state. The state is null, so the task's
            // AsyncState is null.
            return Task.Factory.FromAsync(
                (c, o) =>
                BeginConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, c, o),
                EndConnect, null);
        }

        /// <summary>
        /// Connects to a server using the specified endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="retryInitialConnect">Indicates whether session should be establish in background, even if server not available at start of client.</param>
        /// <param name="settings">The request settings.</param>
        public Task ConnectAsync(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            // Three arguments fit the typed FromAsync overload, so BeginConnect is passed as a
            // method group without a closure.
            return Task.Factory.FromAsync<EndpointDescription, RetryInitialConnect, RequestSettings>(
                BeginConnect,
                EndConnect, endpoint, retryInitialConnect, settings, null);
        }

        /// <summary>
        /// Connects to a server using the specified endpoint and validates the <see cref="receivedEndpoints"></see> against the endpoints from the discovery process.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="retryInitialConnect">Indicates whether session should be establish in background, even if server not available at start of client.</param>
        /// <param name="validateEndpoints">Validates the received endpoints against the discovery endpoints.</param>
        /// <param name="receivedEndpoints">The received endpoints.</param>
        /// <param name="settings">The request settings.</param>
        public Task ConnectAsync(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, ValidateEndpoints validateEndpoints, IList<EndpointDescription> receivedEndpoints, RequestSettings settings)
        {
            // There are five arguments again, so a closure is used, as in the overload that takes
            // a discovery URL.
            return Task.Factory.FromAsync(
                (c, o) =>
                BeginConnect(endpoint, retryInitialConnect, validateEndpoints, receivedEndpoints, settings, c, o),
                EndConnect, null);
        }
        #endregion

        /// <summary>
        /// Asynchronously connect reverse to a specific server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery url (hostname with port number).</param>
        /// <param name="securitySelection">The security selection to use for the connection.</param>
        /// <param name="transportProfileUri">Transport profile (Uri)</param>
        /// <param name="retryInitialConnect">Indicates whether session should be establish in background, even if server not available at start of client.</param>
        /// <param name="settings">The request settings to use. (optional, default will be used if not set)</param>
        public Task ReverseConnectAsync(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            // This uses the same closure form as ConnectAsync with a discovery URL, and completion
            // goes through EndReverseConnect.
            return Task.Factory.FromAsync(
                (c, o) =>
                BeginReverseConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, c, o),
                EndReverseConnect,
                null);

        }

        /// <summary>
        /// Asynchronously connect reverse to a specific endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint to which the client will connect reverse.</param>
        /// <param name="retryInitialConnect">Indicates whether session should be establish in background, even if server not available at start of client.</param>
        /// <param name="settings">The request settings to use. (optional, default will be used if not set)</param>
        public Task ReverseConnectAsync(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            // Three arguments fit the typed overload, as in the matching ConnectAsync.
            return Task.Factory.FromAsync<EndpointDescription, RetryInitialConnect, RequestSettings>(
                BeginReverseConnect,
                EndReverseConnect,
                endpoint, retryInitialConnect, settings, null);
        }
        /// <summary>
        /// Asynchronously connect reverse to a specific endpoint and check endpoints against those obtained via GetEndpoints.
        /// </summary>
        /// <param name="endpoint">The endpoint to which the client will connect reverse.</param>
        /// <param name="retryInitialConnect">Indicates whether session should be establish in background, even if server not available at start of client.</param>
        /// <param name="validateEndpoints">The callback for check of endpoints.</param>
        /// <param name="receivedEndpoints">The endpoints to be validated using the validateEndpoints function.</param>
        /// <param name="settings">The request settings to use. (optional, default will be used if not set)</param>
        public Task ReverseConnectAsync(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, ValidateEndpoints validateEndpoints, IList<EndpointDescription> receivedEndpoints, RequestSettings settings)
        {
            // Five arguments exceed the typed overloads, so BeginReverseConnect is wrapped in a
            // closure.
            return Task.Factory.FromAsync(
                (c, o) =>
                BeginReverseConnect(endpoint, retryInitialConnect, validateEndpoints, receivedEndpoints, settings, c, o),
                EndConnect, null);
        }

        #region Public Async Disconnect Methods

        /// <summary>
        /// Disconnect from the server and delete all subscriptions.
        /// </summary>
        public Task DisconnectAsync()
        {
            // The parameterless form always uses the Delete policy and passes null settings on
            // unchanged.
            return DisconnectAsync(SubscriptionCleanupPolicy.Delete, null);
        }

        /// <summary>
        /// Disconnect from the server with the specified subscription cleanup policy.
        /// </summary>
        /// <param name="cleanupPolicy">The cleanup policy.</param>
        public Task DisconnectAsync(SubscriptionCleanupPolicy cleanupPolicy)
        {
            // Null settings are passed on unchanged to the full overload.
            return DisconnectAsync(cleanupPolicy, null);
        }

        /// <summary>
        /// Disconnect from the server with the specified subscription cleanup policy and request settings.
        /// </summary>
        /// <param name="cleanupPolicy">The cleanup policy.</param>
        /// <param name="settings">The request settings.</param>
        public Task DisconnectAsync(SubscriptionCleanupPolicy cleanupPolicy, RequestSettings settings)
        {
            // If EndDisconnect throws, the task faults with that exception instead of completing.
            return Task.Factory.FromAsync<SubscriptionCleanupPolicy, RequestSettings>(
                BeginDisconnect,
                EndDisconnect, cleanupPolicy, settings, null);
        }

        #endregion

        /// <summary>
        /// Calles the Cancel method of the server.
        /// </summary>
        /// <param name="requestHandle">The RequestHandle.</param>
        /// <param name="settings">Request settings for the call of the sevice method (optional, default is the current session settings).</param>
        public Task<uint> CancelAsync(uint requestHandle, RequestSettings settings)
        {
            // The task's result is the uint that EndCancel returns.
            return Task.Factory.FromAsync<uint, RequestSettings, uint>(
                BeginCancel,
                EndCancel,
                requestHandle,settings,
                null);
        }

        #region Public Async Session Methods

        /// <summary>
        /// Change the user by using the user identity of the session.
        /// </summary>
        public Task ChangeUserAsync()
        {
            // The identity is read from the UserIdentity property when this method is called, and
            // null settings are passed on.
            return ChangeUserAsync(UserIdentity, null);
        }

        /// <summary>
        /// Change the user by using the user identity of the session.
        /// </summary>
        /// <param name="userIdentity">The user identity.</param>
        /// <param name="settings">The request settings.</param>
        public Task ChangeUserAsync(UserIdentity userIdentity, RequestSettings settings)
        {
            return Task.Factory.FromAsync<UserIdentity, RequestSettings>(
                BeginChangeUser,
                EndChangeUser,
                userIdentity, settings, null);
        }

        /// <summary>
        /// Change the user password by calling the ChangeUser method of the server and using the new user password as user identity.
        /// </summary>
        /// <param name="oldUserPassword">The old user password.</param>
        /// <param name="newUserPassword">The new user password.</param>
        public Task ChangePasswordAsync(string oldUserPassword, string newUserPassword)
        {
            // Null settings are passed on unchanged.
            return ChangePasswordAsync(oldUserPassword, newUserPassword, null);
        }

        /// <summary>
        /// Change the user password by calling the ChangeUser method of the server and using the new user password as user identity.
        /// </summary>
        /// <param name="oldUserPassword">The old user password.</param>
        /// <param name="newUserPassword">The new user password.</param>
        /// <param name="settings">The request settings.</param>
        public Task ChangePasswordAsync(string oldUserPassword, string newUserPassword, RequestSettings settings)
        {
            // Three arguments is the most the typed FromAsync overload accepts, so no closure is
            // needed.
            return Task.Factory.FromAsync<string, string, RequestSettings>(
                BeginChangePassword,
                EndChangePassword,
                oldUserPassword, newUserPassword, settings, null);
        }

        /// <summary>
        /// Let the server to register the nodes according to the given node list.
        /// </summary>
        /// <param name="nodesToRegister">The nodes to register.</param>
        /// <param name="settings">The request settings.</param>
        public Task<List<NodeId>> RegisterNodesAsync(IList<NodeId> nodesToRegister, RequestSettings settings)
        {
            // Task<T>.Factory takes its result type from EndRegisterNodes, so the task yields the
            // list that method returns.
            return Task<List<NodeId>>.Factory.FromAsync(
                BeginRegisterNodes,
                EndRegisterNodes,
                nodesToRegister, settings, null);
        }

        /// <summary>
        /// Let the server to unregister the nodes according to the given node list.
        /// </summary>
        /// <param name="nodesToUnregister">The nodes to unregister.</param>
        /// <param name="settings">The request settings.</param>
        public Task UnregisterNodesAsync(IList<NodeId> nodesToUnregister, RequestSettings settings)
        {
            // There is no result value, so the non-generic factory is used.
            return Task.Factory.FromAsync(
                BeginUnregisterNodes,
                EndUnregisterNodes,
                nodesToUnregister, settings, null);
        }

        /// <summary>
        /// Transfer all subscriptions of a given session to this session. Calls all required services of the server.
        /// </summary>
        /// <param name="sourceSession">The source session.</param>
        /// <param name="sendInitialValues">Indicates whether initial values shall be send.</param>
        /// <param name="settings">The request settings.</param>
        public Task<List<TransferFromSessionResult>> TransferFromSessionAsync(Session sourceSession, bool sendInitialValues, RequestSettings settings)
        {
            // Three arguments fit exactly, and a fourth would need a closure as in ConnectAsync.
            return Task<List<TransferFromSessionResult>>.Factory.FromAsync(
                BeginTransferFromSession,
                EndTransferFromSession,
                sourceSession, sendInitialValues, settings, null);
        }

        /// <summary>
        /// Transfer a specified list of subscriptions to this session. Calls all required services from the server.
        /// </summary>
        /// <param name="subscriptionsToTransfer">The subscriptions to transfer.</param>
        /// <param name="sendInitialValues">Indicates whether initial values shall be send.</param>
        /// <param name="settings">The request settings.</param>
        public Task<List<TransferResult>> InternalTransferSubscriptionsAsync(IList<uint> subscriptionsToTransfer, bool sendInitialValues, RequestSettings settings)
        {
            return Task<List<TransferResult>>.Factory.FromAsync(
                BeginInternalTransferSubscriptions,
                EndInternalTransferSubscriptions,
                subscriptionsToTransfer, sendInitialValues, settings, null);
        }

        /// <summary>
        /// Transfer a specified list of subscriptions to this session. Calls all required services from the server.
        /// </summary>
        /// <param name="subscriptions">The subscriptions.</param>
        /// <param name="settings">The settings.</param>
        public Task<List<StatusCode>> TransferSubscriptionsAsync(IList<Subscription> subscriptions, RequestSettings settings)
        {
            return Task<List<StatusCode>>.Factory.FromAsync(
                BeginTransferSubscriptions,
                EndTransferSubscriptions,
                subscriptions, settings, null);
        }

        /// <summary>
        /// Transfer a Subscription object. Required service calls will be sent to the server.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="settings">The settings.</param>
        public Task<StatusCode> TransferSingleSubscriptionAsync(Subscription subscription, RequestSettings settings)
        {
            return Task<StatusCode>.Factory.FromAsync(
                BeginTransferSingleSubscription,
                EndTransferSingleSubscription,
                subscription, settings, null);
        }
        #endregion

        #region SessionAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        protected class SessionAsyncResult : AsyncResultBase
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="SessionAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public SessionAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the session.
            /// </summary>
            public SessionClient Session { get; set; }

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            public RequestSettings RequestSettings { get; set; }

            #endregion
        }
        #endregion

        #region ConnectAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        private class ConnectAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="ConnectAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public ConnectAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            #endregion

            #region Internal Properties

            /// <summary>
            /// Gets or sets the connect counter.
            /// </summary>
            public int ConnectCounter { get; set; }

            /// <summary>
            /// Gets or sets the endpoint URL.
            /// </summary>
            public Uri EndpointUrl { get; set; }

            /// <summary>
            /// Gets or sets the endpoint.
            /// </summary>
            public EndpointDescription Endpoint { get; set; }

            /// <summary>
            /// Gets or sets the selected endpoint.
            /// </summary>
            public EndpointDescription SelectedEndpoint { get; set; }

            /// <summary>
            /// Gets or sets the endpoints.
            /// </summary>
            public EndpointDescriptionCollection Endpoints { get; set; }

            /// <summary>
            /// Gets or sets the URI of the selected server.
            /// </summary>
            public String ServerUri { get; set; }

            /// <summary>
            /// Indicates whether a secure connection should be established.
            /// </summary>
            public Boolean UseSecurity { get; set; }

            /// <summary>
            /// Transport profile (Uri)
            /// </summary>
            public String TransportProfileUri { get; set; }

            /// <summary>
            /// Indicates whether session should be establish in background, even if server not available at start of client.
            /// </summary>
            public Boolean RetryInitialConnect { get; set; }

            /// <summary>
            /// Gets or sets the discovery client.
            /// </summary>
            public DiscoveryClient Discovery { get; set; }
            /// <summary>
            /// Holds an inner asynchronous result kept with this connect operation while it runs.
            /// </summary>
            public IAsyncResult InnerResult { get; set; }

            /// <summary>
            /// Gets or sets the client nonce.
            /// </summary>
            public Byte[] ClientNonce { get; set; }

            /// <summary>
            /// Gets or sets the session id.
            /// </summary>
            public NodeId SessionId { get; set; }

            /// <summary>
            /// Gets or sets the authentication token.
            /// </summary>
            public NodeId AuthenticationToken { get; set; }

            /// <summary>
            /// Gets or sets the revised session timeout.
            /// </summary>
            public Double RevisedSessionTimeout { get; set; }

            /// <summary>
            /// Gets or sets the server nonce.
            /// </summary>
            public Byte[] ServerNonce { get; set; }

            /// <summary>
            /// Gets or sets the server certificate.
            /// </summary>
            public ICertificate ServerCertificate { get; set; }

            /// <summary>
            /// Gets or sets the server certificate chain.
            /// </summary>
            public ICertificate[] ServerCertificateChain { get; set; }

            /// <summary>
            /// Gets or sets the server endpoints.
            /// </summary>
            public EndpointDescriptionCollection ServerEndpoints { get; set; }

            /// <summary>
            /// Gets or sets the server software certificates.
            /// </summary>
            public SignedSoftwareCertificateCollection ServerSoftwareCertificates { get; set; }

            /// <summary>
            /// Gets or sets the maximum size of the request message.
            /// </summary>
            public uint MaxRequestMessageSize { get; set; }

            /// <summary>
            /// Gets or sets the list of subscriptions to restore.
            /// </summary>
            public List<Subscription> Subscriptions { get; set; }

            /// <summary>
            /// The callback function of type ValidateEndpointsDelegate to check if the <see cref="EndpointDescriptionCollection"/>s from GetEndpoints and Connect/ReverseConnect are identical.
            /// </summary>
            public Session.ValidateEndpoints ValidateEndpoints { get; set; }

            /// <summary>
            /// To be checked list of <see cref="EndpointDescription"/>s for equality with the list obtained from GetEndpoints.
            /// </summary>
            public IList<EndpointDescription> ReceivedEndpointsForValidation { get; set; }

            #endregion
        }
        #endregion

        #region ReconnectAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        private class ReconnectAsyncResult : ConnectAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="ReconnectAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public ReconnectAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the namespace uris.
            /// </summary>
            /// <value>The namespace URIs.</value>
            public NamespaceTable NamespaceUris { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [server certificate update required].
            /// </summary>
            /// <value>
            /// <c>true</c> if [server certificate update required]; otherwise, <c>false</c>.
            /// </value>
            public bool ServerCertificateUpdateRequired { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether this is the initial connect.
            /// </summary>
            public bool IsInitialConnect { get; set; }

            #endregion
        }

        #endregion

        #region DisconnectAsyncResult Class
        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        private class DisconnectAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="DisconnectAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public DisconnectAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the connect counter.
            /// </summary>
            public int ConnectCounter { get; set; }

            #endregion
        }
        #endregion

        #region CancelAsyncResult Class
        /// <summary>
        /// Carries the state of an asynchronous Cancel call between its begin and end methods.
        /// </summary>
        private class CancelAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="CancelAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public CancelAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the cancel count.
            /// </summary>
            public uint CancelCount { get; set; }

            #endregion
        }

        #endregion

        #region ChangeUserAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        private class ChangeUserAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="ChangeUserAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public ChangeUserAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the user identity.
            /// </summary>
            public UserIdentity UserIdentity { get; set; }

            /// <summary>
            /// Gets or sets the server nonce.
            /// </summary>
            public Byte[] ServerNonce { get; set; }

            #endregion
        }
        #endregion

        #region ChangePasswordAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        private class ChangePasswordAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="ChangePasswordAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public ChangePasswordAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the new password.
            /// </summary>
            public string NewPassword { get; set; }

            #endregion
        }
        #endregion

        #region RegisterNodesAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        private class RegisterNodesAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="RegisterNodesAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public RegisterNodesAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the nodes to register.
            /// </summary>
            public IList<NodeId> NodesToRegister { get; set; }

            /// <summary>
            /// Gets or sets the current nodes to add.
            /// </summary>
            public NodeIdCollection CurrentNodesToAdd { get; set; }

            /// <summary>
            /// Gets or sets the index of the current node.
            /// </summary>
            public int CurrentIndex { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public List<NodeId> Results { get; set; }

            #endregion
        }
        #endregion

        #region UnregisterNodesAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous read operation.
        /// </summary>
        private class UnregisterNodesAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="UnregisterNodesAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public UnregisterNodesAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the nodes to unregister.
            /// </summary>
            public IList<NodeId> NodesToUnregister { get; set; }

            /// <summary>
            /// Gets or sets the current nodes to unregister.
            /// </summary>
            public NodeIdCollection CurrentNodesToUnregister { get; set; }

            /// <summary>
            /// Gets or sets the index of the current node.
            /// </summary>
            public int CurrentIndex { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public List<StatusCode> Results { get; set; }

            #endregion
        }
        #endregion

        #region ReactivateAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class ReactivateAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="ReactivateAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public ReactivateAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the connect count.
            /// </summary>
            public int ConnectCounter { get; set; }

            /// <summary>
            /// Gets or sets the endpoint.
            /// </summary>
            public EndpointDescription Endpoint { get; set; }

            /// <summary>
            /// Gets or sets the session id.
            /// </summary>
            public NodeId SessionId { get; set; }

            /// <summary>
            /// Gets or sets the authentication token.
            /// </summary>
            public NodeId AuthenticationToken { get; set; }

            /// <summary>
            /// Gets or sets the server nonce.
            /// </summary>
            public Byte[] ServerNonce { get; set; }

            /// <summary>
            /// Gets or sets the server certificate.
            /// </summary>
            public ICertificate ServerCertificate { get; set; }

            /// <summary>
            /// Gets or sets the server certificate chain.
            /// </summary>
            public ICertificate[] ServerCertificateChain { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [server certificate updated required].
            /// </summary>
            /// <value>
            /// 	<c>true</c> if [server certificate update reqired]; otherwise, <c>false</c>.
            /// </value>
            public bool ServerCertificateUpdateReqired { get; set; }

            #endregion
        }
        #endregion

        #region CreateSubscriptionAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class CreateSubscriptionAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="CreateSubscriptionAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public CreateSubscriptionAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the subscription id.
            /// </summary>
            public uint SubscriptionId { get; set; }

            /// <summary>
            /// Gets or sets the revised publishing interval.
            /// </summary>
            public double RevisedPublishingInterval { get; set; }

            /// <summary>
            /// Gets or sets the revised lifetime.
            /// </summary>
            public double RevisedLifetime { get; set; }

            /// <summary>
            /// Gets or sets the revised max keep alive time.
            /// </summary>
            public double RevisedMaxKeepAliveTime { get; set; }

            /// <summary>
            /// The priority of subscription.
            /// </summary>
            public byte Priority { get; set; }

            /// <summary>
            /// Gets or sets the max notifications per publish.
            /// </summary>
            public uint MaxNotificationsPerPublish { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [publishing enabled].
            /// </summary>
            public bool PublishingEnabled { get; set; }

            #endregion
        }
        #endregion

        #region ModifySubscriptionAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class ModifySubscriptionAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="ModifySubscriptionAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public ModifySubscriptionAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the revised publishing interval.
            /// </summary>
            public double RevisedPublishingInterval { get; set; }

            /// <summary>
            /// Gets or sets the revised lifetime.
            /// </summary>
            public double RevisedLifetime { get; set; }

            /// <summary>
            /// Gets or sets the revised max keep alive time.
            /// </summary>
            public double RevisedMaxKeepAliveTime { get; set; }

            /// <summary>
            /// The priority of subscription.
            /// </summary>
            public byte Priority { get; set; }

            /// <summary>
            /// Gets or sets the max notifications per publish.
            /// </summary>
            public uint MaxNotificationsPerPublish { get; set; }

            #endregion
        }
        #endregion

        #region DeleteSubscriptionAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class DeleteSubscriptionAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="DeleteSubscriptionAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public DeleteSubscriptionAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public StatusCodeCollection Results { get; set; }

            #endregion
        }
        #endregion

        #region SetPublishingModeAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class SetPublishingModeAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="SetPublishingModeAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public SetPublishingModeAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [publishing enabled].
            /// </summary>
            public bool PublishingEnabled { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public StatusCodeCollection Results { get; set; }

            #endregion
        }
        #endregion

        #region PublishAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class PublishAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="PublishAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public PublishAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the request id.
            /// </summary>
            public uint RequestId { get; set; }

            /// <summary>
            /// Gets or sets the acknowledgements.
            /// </summary>
            public SubscriptionAcknowledgementCollection Acknowledgements { get; set; }

            #endregion
        }
        #endregion

        #region QueuePublishReponse Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class QueuePublishReponse
        {
            #region Public Fields

            /// <summary>
            /// The subscription.
            /// </summary>
            public Subscription Subscription;

            /// <summary>
            /// The available sequence numbers.
            /// </summary>
            public List<uint> AvailableSequenceNumbers;

            /// <summary>
            /// Whether more notifications should be fetched with Republish.
            /// </summary>
            public bool MoreNotifications;

            /// <summary>
            /// The corresponding notification message.
            /// </summary>
            public NotificationMessage NotificationMessage;

            /// <summary>
            /// To indicate whether a publish call is required.
            /// </summary>
            public bool SendPublish;
            #endregion
        }
        #endregion

        #region CreateMonitoredItemsAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class CreateMonitoredItemsAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="CreateMonitoredItemsAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public CreateMonitoredItemsAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the monitored items.
            /// </summary>
            public IList<MonitoredItem> MonitoredItems { get; set; }

            /// <summary>
            /// Gets or sets the timestamps to return.
            /// </summary>
            public TimestampsToReturn TimestampsToReturn { get; set; }

            /// <summary>
            /// Gets or sets the create requests.
            /// </summary>
            public MonitoredItemCreateRequestCollection CreateRequests { get; set; }

            /// <summary>
            /// Gets or sets the current create requests.
            /// </summary>
            public MonitoredItemCreateRequestCollection CurrentCreateRequests { get; set; }

            /// <summary>
            /// Gets or sets the index of the current.
            /// </summary>
            public int CurrentIndex { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public List<MonitoredItemCreateResult> Results { get; set; }

            #endregion
        }
        #endregion

        #region ModifyMonitoredItemsAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class ModifyMonitoredItemsAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="ModifyMonitoredItemsAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public ModifyMonitoredItemsAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the monitored items.
            /// </summary>
            public IList<MonitoredItem> MonitoredItems { get; set; }

            /// <summary>
            /// Gets or sets the timestamps to return.
            /// </summary>
            public TimestampsToReturn TimestampsToReturn { get; set; }

            /// <summary>
            /// Gets or sets the modify requests.
            /// </summary>
            public List<MonitoredItemModifyRequest> ModifyRequests { get; set; }

            /// <summary>
            /// Gets or sets the current modify requests.
            /// </summary>
            public MonitoredItemModifyRequestCollection CurrentModifyRequests { get; set; }

            /// <summary>
            /// Gets or sets the index of the current.
            /// </summary>
            public int CurrentIndex { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public List<MonitoredItemModifyResult> Results { get; set; }

            #endregion
        }
        #endregion

        #region DeleteMonitoredItemsAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class DeleteMonitoredItemsAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="DeleteMonitoredItemsAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public DeleteMonitoredItemsAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the monitored items.
            /// </summary>
            public IList<MonitoredItem> MonitoredItems { get; set; }
            /// <summary>
            /// Gets or sets the delete requests.
            /// </summary>
            public List<uint> DeleteRequests { get; set; }

            /// <summary>
            /// Gets or sets the current delete requests.
            /// </summary>
            public UInt32Collection CurrentDeleteRequests { get; set; }

            /// <summary>
            /// Gets or sets the index of the current.
            /// </summary>
            public int CurrentIndex { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public List<StatusCode> Results { get; set; }

            #endregion
        }
        #endregion

        #region SetMonitoringModeAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class SetMonitoringModeAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="SetMonitoringModeAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public SetMonitoringModeAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the list of monitoring modes.
            /// </summary>
            public MonitoringMode MonitoringMode { get; set; }

            /// <summary>
            /// Gets or sets the monitored items.
            /// </summary>
            public IList<MonitoredItem> MonitoredItems { get; set; }

            /// <summary>
            /// Gets or sets the modify requests.
            /// </summary>
            public List<uint> ModifyRequests { get; set; }

            /// <summary>
            /// Gets or sets the current modify requests.
            /// </summary>
            public UInt32Collection CurrentModifyRequests { get; set; }

            /// <summary>
            /// Gets or sets the index of the current.
            /// </summary>
            public int CurrentIndex { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public List<StatusCode> Results { get; set; }

            #endregion
        }
        #endregion

        #region SetTriggeringAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class SetTriggeringAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="SetTriggeringAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public SetTriggeringAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the monitored items to add/reference.
            /// </summary>
            public UInt32Collection AddRequests { get; set; }

            /// <summary>
            /// Gets or sets the monitored items to remove/reference.
            /// </summary>
            public UInt32Collection RemoveRequests { get; set; }

            /// <summary>
            /// Gets or sets the call result.
            /// </summary>
            public SetTriggeringResult Result { get; set; }

            #endregion
        }
        #endregion

        #region RepublishAsyncResult Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class RepublishAsyncResult : SessionAsyncResult
        {
            #region Public Constructors

            /// <summary>
            /// Initializes an instance of the <see cref="RepublishAsyncResult"/> class with a callback, user data and timeout.
            /// </summary>
            public RepublishAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the subscription.
            /// </summary>
            public Subscription Subscription { get; set; }

            /// <summary>
            /// Gets or sets the notification message received from republish call.
            /// </summary>
            public NotificationMessage NotificationMessage { get; set; }

            #endregion
        }
        #endregion

        #region Transfer from Session AsyncResult
        /// <summary>
        /// Carries the state of a TransferFromSession call between its begin and end methods.
        /// </summary>
        private class TransferFromSessionAsyncResult : SessionAsyncResult
        {
            #region Public Constructors      

            public TransferFromSessionAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {

            }
            #endregion

            #region Public Fields

            /// <summary>
            /// The session whose subscriptions are moved to this session.
            /// </summary>
            public Session SourceSession;
            /// <summary>
            /// The results collected for the caller of TransferFromSession.
            /// </summary>
            public List<TransferFromSessionResult> Results;

            #endregion
        }
        #endregion       

        #region TransferSubscriptionsAsyncResult
        /// <summary>
        /// Carries the state of InternalTransferSubscriptions, which works through the requested
        /// ids one part at a time.
        /// </summary>
        private class TransferSubscriptionsAsyncResult : SessionAsyncResult
        {
            #region Public Constructors  
            public TransferSubscriptionsAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {

            }
            #endregion

            #region Public Properties            
            /// <summary>
            /// The full list of subscription ids the caller asked to transfer.
            /// </summary>
            public IList<uint> SubscriptionsToTransfer { get; set; }
            public bool SendInitialValues { get; set; }
            /// <summary>
            /// The ids in the part currently being sent. CurrentIndex marks how far
            /// SubscriptionsToTransfer has been taken.
            /// </summary>
            public UInt32Collection CurrentSubscriptionsToTransfer { get; set; }
            public int CurrentIndex { get; set; }
            /// <summary>
            /// The results gathered across all parts.
            /// </summary>
            public List<TransferResult> Results { get; set; }
            #endregion
        }        
        #endregion
        #region TransferSubscriptionAsyncResult
        /// <summary>
        /// Carries the state of TransferSubscriptions for Subscription objects.
        /// </summary>
        private class TransferSubscriptionAsyncResult : SessionAsyncResult
        {
            #region Public Constructors       
            public TransferSubscriptionAsyncResult(AsyncCallback callback, Object userData, int timeout) : base(callback, userData, timeout)
            {

            }
            #endregion

            #region Public Properties            
            public IList<Subscription> Subscriptions { get; set; }
            public NamespaceTable NamespaceUris { get; set; }
            public TransferResultCollection Results { get; set; }
            #endregion
        }
        #endregion
        #region TransferSubscriptionData Class

        /// <summary>
        /// Stores the parameters of an asynchronous operation to retry.
        /// </summary>
        private class TransferSubscriptionData
        { 
            /// <summary>
            /// Groups what a single subscription transfer needs: the subscription, its namespace
            /// table and its request settings.
            /// </summary>
            public Subscription Subscription { get; set; }

            public NamespaceTable NamespaceTable { get; set; }

            public RequestSettings RequestSettings { get; set; }
        }
        #endregion

        #region State Enum

        /// <summary>
        /// The internal state of the session.
        /// </summary>
        protected enum State
        {
            /// <summary>
            /// The session is disconnected.
            /// </summary>
            Disconnected = 0,

            /// <summary>
            /// The session is disconnecting.
            /// </summary>
            Disconnecting = 1,

            /// <summary>
            /// The session is connecting.
            /// </summary>
            Connecting = 2,

            /// <summary>
            /// The session is reconnecting.
            /// </summary>
            Reconnecting = 3,

            /// <summary>
            /// The session is connected.
            /// </summary>
            Connected = 4,

            /// <summary>
            /// The session is being reactivated.
            /// </summary>
            Reactivating = 5,

            /// <summary>
            /// The session is disposed.
            /// </summary>
            Disposed = 6,

            Invalid = 7
        }

        #endregion

        #region ValidateEndpoints Delegate

        /// <summary>
        /// Checks whether the endpoints returned by CreateSession match the endpoints obtained via GetEndpoints.
        /// </summary>
        /// <param name="endpointsFromCreateSession">The endpoints returned by CreateSession.</param>
        /// <param name="endpointsFromGetEndpoints">The endpoints obtained via GetEndpoints.</param>
        /// <returns><c>true</c> if the endpoints are valid; otherwise, <c>false</c>.</returns>
        public delegate bool ValidateEndpoints(EndpointDescriptionCollection endpointsFromCreateSession, IList<EndpointDescription> endpointsFromGetEndpoints);

        #endregion
    }

}
