/*
 * Handles reconnecting a client session and moving subscriptions between sessions.
 * BeginReconnectCycle arms a repeating timer whose ticks run OnReconnectCycle. Each tick builds a
 * ReactivateAsyncResult when an authentication token is still held, or a ReconnectAsyncResult
 * otherwise, and passes it to BeginReactivate or BeginReconnect. BeginReconnect drops the old
 * channel and then starts either a GetEndpoints discovery or a new channel with a CreateSession
 * request; OnReconnectComplete transfers the carried subscriptions once the session is Connected.
 * Every transfer goes through BeginTransferSubscriptions and OnTransferComplete, and shared state
 * such as m_session, m_currentReconnectRequest, m_subscriptions, the timers and the in-progress
 * flag is changed under m_lock.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Threading;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Manages a communication session with the server.
    /// </summary>
    public partial class Session : IServiceClient, IMapperContext, IDisposable
    {
        /// <summary>
        /// Recreates the subscriptions of a finished transfer, either at once or after
        /// ReconnectCreateSubscriptionsDelay milliseconds through a one-shot timer.
        /// </summary>
        private void RecreateSubscriptions(
            TransferSubscriptionAsyncResult result)
        {
            // recreate subscriptions immediately.
            if (ReconnectCreateSubscriptionsDelay == 0)
            {
                // A zero delay recreates each subscription synchronously on the calling thread, in
                // list order, with the namespace table and request settings carried on the result.
                for (var ii = 0; ii < result.Subscriptions.Count; ii++)
                {
                    result.Subscriptions[ii].Recreate(result.NamespaceUris, result.RequestSettings);
                }
                return;
            }

            // An empty list falls through both branches, so no timer is created and nothing is
            // recreated.
            var subscriptions = result.Subscriptions;
            // recreate subscriptions one by one delayed
            if (subscriptions.Count > 0)
            {
                // Each subscription is packaged with its namespace table and settings, because the
                // timer callback receives only a single state object.
                var list = new List<TransferSubscriptionData>();

                for (var ii = 0; ii < subscriptions.Count; ii++)
                {
                    list.Add(
                        new TransferSubscriptionData()
                        {
                            Subscription = subscriptions[ii],
                            NamespaceTable = result.NamespaceUris,
                            RequestSettings = result.RequestSettings
                        });
                }

                // The due time is the configured delay and the period is Timeout.Infinite, so the
                // timer fires once and that one callback recreates the whole list in order. For
                // example, with a delay of 500 and three subscriptions, all three are recreated
                // one after another about 500 ms later. The timer is kept in a field so that the
                // callback can dispose it.
                m_recreateSubscriptionsTimer = new Timer(OnRecreateSubscriptions, list, (int)ReconnectCreateSubscriptionsDelay, Timeout.Infinite);
            }
        }    
            
        /// <summary>
        /// Recreates the subscriptions in the list when the delay timer expires.
        /// </summary>
        private void OnRecreateSubscriptions(object state)
        {
            // Runs on a thread-pool thread when the one-shot timer from RecreateSubscriptions
            // fires.
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnRecreateSubscriptions");
            }

            try
            {
                // The only state passed to this timer is the List<TransferSubscriptionData> built
                // in RecreateSubscriptions.
                var list = state as List<TransferSubscriptionData>;
                foreach (var transferSubscriptionData in list)
                {
                    // If one Recreate throws, the loop stops and the later subscriptions are not
                    // recreated, but the finally block still runs.
                    transferSubscriptionData.Subscription.Recreate(transferSubscriptionData.NamespaceTable,
                        transferSubscriptionData.RequestSettings);
                }
            }
            finally
            {
                // Disposing in finally releases the one-shot timer whether recreation succeeded or
                // threw. Clearing the field shows that no delayed recreation is pending.
                m_recreateSubscriptionsTimer.Dispose();
                m_recreateSubscriptionsTimer = null;
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnRecreateSubscriptions");
                }
            }
        }
        
        /// <summary>
        /// Transfers all subscriptions to the session.
        /// </summary>
        /// <remarks>
        /// If a call to this method returns all StatusCodes.Good then the all subscriptions are attached to the session.
        /// Otherwise, for any StatusCode in the result array that is not set to StatusCodes.Good, the
        /// corresponding Subscription must be deleted.
        /// </remarks>
        /// <exception cref="ServiceResultException">Thrown if an error occurs.</exception>
        public List<StatusCode> TransferSubscriptions()
        {
            // When the session has no subscriptions, an empty list is returned without a server
            // call, because BeginTransferSubscriptions would reject an empty list with
            // ArgumentException.
            if (SubscriptionCount == 0)
            {
                return new List<StatusCode>();
            }

            // This call blocks because EndTransferSubscriptions waits for completion. The returned
            // statuses are index-aligned with the Subscriptions passed in.
            var result = BeginTransferSubscriptions(Subscriptions, null, null, null);
            return EndTransferSubscriptions(result);
        }
        
        /// <summary>
        /// Transfers existing subscriptions to the session.
        /// </summary>
        /// <exception cref="ServiceResultException">Thrown if an error occurs.</exception>
        public List<StatusCode> TransferSubscriptions(List<Subscription> subscriptions)
        {
            // Unlike the parameterless overload, this one has no empty-list shortcut, so a null or
            // empty list throws ArgumentException from BeginTransferSubscriptions.
            var asyncResult = BeginTransferSubscriptions(subscriptions, null, null, null);
            return EndTransferSubscriptions(asyncResult);
        }

        /// <summary>
        /// Transfers existing subscriptions to the session.
        /// </summary>
        /// <exception cref="ServiceResultException">Thrown if an error occurs.</exception>
        public List<StatusCode> TransferSubscriptions(
            List<Subscription> subscriptions,
            RequestSettings settings)
        {
            // A null settings value is still accepted: the async result then stores
            // DefaultRequestSettings, which are later used for Transfer.
            var asyncResult = BeginTransferSubscriptions(subscriptions, settings, null, null);
            return EndTransferSubscriptions(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous transfer subscriptions operation.
        /// </summary>
        /// <param name="subscriptions">The subscriptions to be transferred.</param>
        /// <param name="settings">The settings for the request (namespace uris, timeout, etc.)</param>
        /// <param name="callback">A callback function which is called when the transfer and all diagnostic information for it is available.</param>
        /// <param name="userData">Arbitrary data which can be associated with the asynchronous operation and helps to identify the outstanding
        /// requests on the callback.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that can be used to track the progress of the asynchronous operation.</returns>
        /// <exception cref="ServiceResultException">
        /// Thrown if there is no session or if it is not in the correct state to process the service request
        /// </exception>
        /// <exception cref="ArgumentException">Thrown if invalid data is passed in.</exception>
        /// <exception cref="StatusException">Thrown if a communication fault occurred.</exception>
        /// <exception cref="TimeoutException">Thrown if operation timeout reached.</exception>
        public IAsyncResult BeginTransferSubscriptions(IList<Subscription> subscriptions, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginTransferSubscriptions(SessionId={0})", m_sessionId);
            }

            try
            {
                // The check sits inside try so that the trace exit in finally is still written
                // when it throws.
                if (subscriptions == null || subscriptions.Count == 0)
                {
                    throw new ArgumentException("One or more subscriptions must be specified.", "subscriptions");
                }

                // The target session must be Connected before any subscription is inspected or
                // changed.
                CheckSessionState(State.Connected);

                // A subscription owned by another session is accepted only if that session reports
                // Disconnected. Subscriptions that already belong to this session pass without the
                // check.
                foreach (var subscription in subscriptions)
                {
                    if (!ReferenceEquals(subscription.Session, this) && subscription.Session.ConnectionStatus != ServerConnectionStatus.Disconnected)
                    {
                        throw new ArgumentException("Transferring from a connected session");
                    }
                }

                // Every validation finishes before any status is changed, so a rejected call
                // leaves the subscriptions untouched. Transferring/Good marks them as in flight
                // until OnTransferComplete sets Deleted or calls Transfer.
                foreach (var subscription in subscriptions)
                {
                    subscription.UpdateStatus(SubscriptionConnectionStatus.Transferring, StatusCodes.Good);
                }

                // The header is built once, and its TimeoutHint also sizes the wait timeout of the
                // async result.
                var requestHeader = GetRequestHeader(settings);

                // The result records the channel that is current now (m_session).
                // OnTransferComplete compares it with m_session to detect whether the channel was
                // replaced while the request was outstanding. The Subscriptions are kept in call
                // order, so result i belongs to subscription i.
                var result = new TransferSubscriptionAsyncResult(callback, userData, (int)requestHeader.TimeoutHint) {
                    Session = m_session,
                    RequestSettings = settings ?? DefaultRequestSettings,
                    Subscriptions = subscriptions
                };

                // The server identifies subscriptions only by id. The identifiers are added in the
                // same order as the subscriptions, and that order is how the results are matched
                // back.
                var identifiers = new UInt32Collection();

                foreach (var subscription in subscriptions)
                {
                    identifiers.Add(subscription.SubscriptionId);
                }

                // The method returns before the server answers. OnTransferComplete receives this
                // result object as AsyncState and signals completion on it.
                result.Session.BeginTransferSubscriptions(requestHeader, identifiers, true, OnTransferComplete, result);
                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginTransferSubscriptions");
                }
            }
        }

        /// <summary>
        /// Retrieves that result of an asynchronous transfer subscription operation.
        /// </summary>
        /// <param name="result">The result returned by the BeginTransferSubscriptions method.</param>
        /// <exception cref="ServiceResultException">If the server rejected the request.</exception>
        /// <exception cref="StatusException">Thrown if a communication fault occurred.</exception>
        public List<StatusCode> EndTransferSubscriptions(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndTransferSubscriptions(SessionId={0})", m_sessionId);
            }

            try
            {
                // Blocks until OnTransferComplete calls OperationCompleted or Fault on this
                // result.
                AsyncResultBase.WaitForComplete(result);
                var response = (TransferSubscriptionAsyncResult)result;
                var statuses = new List<StatusCode>();

                // The statuses come out in the order of the subscriptions given to Begin. For
                // example, if two subscriptions are sent and the second is rejected, the list is
                // [Good, that bad code].
                foreach (var transferResult in response.Results)
                {
                    statuses.Add(transferResult.StatusCode);
                }

                return statuses;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndTransferSubscriptions(SessionId={0})", m_sessionId);
                }
            }
        }

        /// <summary>
        /// Called when transfer complete.
        /// </summary>
        private void OnTransferComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferComplete(SessionId={0})", m_sessionId);
            }

            // This is the TransferSubscriptionAsyncResult passed as userData in
            // BeginTransferSubscriptions.
            var response = (TransferSubscriptionAsyncResult)result.AsyncState;

            try
            {
                TransferResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                // The service call is finished on the channel that sent it, not on the current
                // m_session, which may have been replaced meanwhile.
                response.Session.EndTransferSubscriptions(
                    result,
                    out results,
                    out diagnosticInfos);
                // The count check makes results[ii] valid for every subscription in the loop
                // below. For example, 3 subscriptions with 2 results faults the operation.
                if (results == null || results.Count != response.Subscriptions.Count)
                {
                    throw new StatusException(StatusCodes.BadUnexpectedError, "The server returned a result without the expected number of elements.");
                }

                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, response.Results);

                // check if invalidated.
                if (!ReferenceEquals(response.Session, m_session))
                {
                    return;
                }

                // Results are stored on the async result so that EndTransferSubscriptions can read
                // the per-subscription status codes.
                response.Results = results;

                for (int ii = 0; ii < response.Subscriptions.Count; ii++)
                {
                    Subscription subscription = response.Subscriptions[ii];
                    // On success the subscription moves to this session: ChangeSession,
                    // registration by id in m_subscriptions (replacing any entry with the same
                    // id), then Transfer with the sequence numbers the server reported as still
                    // available.
                    if (results[ii].StatusCode.IsGood())
                    {
                        subscription.ChangeSession(this);
                        m_subscriptions[subscription.SubscriptionId] = subscription;
                        subscription.Transfer(subscription.SubscriptionId, results[ii].AvailableSequenceNumbers,
                            response.RequestSettings);
                        response.Results = results;
                        // Publishing is started again after each successful transfer.
                        StartPublishing();
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer succeeded.", subscription.SubscriptionId);
                        }
                    }
                    else
                    {
                        // A failed transfer marks the subscription Deleted with the server's
                        // status code. Per the method docs, the caller must then delete it.
                        subscription.UpdateStatus(SubscriptionConnectionStatus.Deleted, results[ii].StatusCode);
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer failed.", response.Subscriptions[ii].SubscriptionId);
                        }
                    }
                }
                // Completion is signalled only after every subscription has been handled, so a
                // waiter never sees a half-processed list.
                response.OperationCompleted();
            }
            catch (Exception e)
            {
                // Any failure, including the count mismatch above, faults the async result and is
                // handed to the waiter in EndTransferSubscriptions.
                response.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferComplete");
                }
            }
        }

        
        /// <summary>
        /// Transfers a subscription to the session.
        /// </summary>
        /// <exception cref="ServiceResultException">Thrown if an error occurs.</exception>
        public StatusCode TransferSingleSubscription(Subscription subscription)
        {
            // With exactly one subscription sent, index 0 of the returned status list is its
            // result.
            var subscriptions = new List<Subscription> { subscription };

            var result = BeginTransferSubscriptions(subscriptions, null, null, null);
            // The call blocks until the transfer completes or faults.
            return EndTransferSubscriptions(result)[0];
        }

        /// <summary>
        /// Transfers a subscription to the session.
        /// </summary>
        /// <exception cref="ServiceResultException">Thrown if an error occurs.</exception>
        public StatusCode TransferSingleSubscription(Subscription subscription, RequestSettings settings)
        {
            var subscriptions = new List<Subscription> { subscription };

            // Same as the overload above, but with caller-supplied request settings.
            var result = BeginTransferSubscriptions(subscriptions, settings, null, null);
            return EndTransferSubscriptions(result)[0];
        }

        /// <summary>
        /// Begins an asynchronous transfer subscription operation.
        /// </summary>
        /// <param name="subscription">The subscriptions to be transferred.</param>
        /// <param name="settings">The settings for the request (namespace uris, timeout, etc.)</param>
        /// <param name="callback">A callback function which is called when the transfer and all diagnostic information for it is available.</param>
        /// <param name="userData">Arbitrary data which can be associated with the asynchronous operation and helps to identify the outstanding
        /// requests on the callback.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that can be used to track the progress of the asynchronous operation.</returns>
        /// <exception cref="ServiceResultException">
        /// Thrown if there is no session or if it is not in the correct state to process the service request
        /// </exception>
        /// <exception cref="ArgumentException">Thrown if invalid data is passed in.</exception>
        /// <exception cref="StatusException">Thrown if a communication fault occurred.</exception>
        /// <exception cref="TimeoutException">Thrown if operation timeout reached.</exception>
        public IAsyncResult BeginTransferSingleSubscription(
            Subscription subscription,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // The single subscription is wrapped in a one-element list, so all validation and
            // completion logic of the multi-subscription path applies.
            var subscriptions = new List<Subscription> { subscription };

            return BeginTransferSubscriptions(subscriptions, settings, callback, userData);
        }

        /// <summary>
        /// Retrieves that result of an asynchronous transfer subscription operation.
        /// </summary>
        /// <param name="result">The result returned by the BeginTransferSubscriptions method.</param>
        /// <exception cref="ServiceResultException">If the server rejected the request.</exception>
        /// <exception cref="StatusException">Thrown if a communication fault occurred.</exception>
        public StatusCode EndTransferSingleSubscription(IAsyncResult result)
        {
            // Only one subscription was sent, so its status is the first and only entry.
            return EndTransferSubscriptions(result)[0];
        }
        
        /// <summary>
        /// Attempts to reconnect to a server.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void BeginReconnect(ConnectAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginReconnect(ConnectCounter={0}, SessionId={1})", result.ConnectCounter, m_sessionId);
            }

            try
            {
                // The old channel is disposed and the publish state cleared under the lock, so no
                // other thread keeps using a dead channel. Recording this result in
                // m_currentReconnectRequest makes OnReconnectCycle hold off other attempts until
                // it is released.
                lock (m_lock)
                {
                    // abort current channel.
                    if (m_session != null)
                    {
                        m_session.Dispose();
                        m_session = null;
                    }

                    m_publishRequests.Clear();
                    m_publishQueue.Clear();
                    m_currentReconnectRequest = result;
                }

                // For shutdown states, the method stops after the teardown without completing or
                // faulting the result.
                if (m_state == State.Disposed || m_state == State.Invalid || m_state == State.Disconnecting)
                {
                    return;
                }

                // While no channel exists, every subscription is flagged Transferring with
                // BadServerNotConnected.
                lock (m_lock)
                {
                    // update status
                    foreach (var subscription in m_subscriptions.Values)
                    {
                        subscription.UpdateStatus(SubscriptionConnectionStatus.Transferring, StatusCodes.BadServerNotConnected);
                    }
                }

                // get discovery endpoint.
                var requestHeader = GetRequestHeader(result.RequestSettings);

                // Discovery is chosen when no endpoint is known, the endpoint has no transport
                // profile, or a ReconnectAsyncResult asks for a server certificate update. For a
                // plain ConnectAsyncResult, the null-conditional cast yields false. Otherwise a
                // channel is created directly from the known endpoint.
                if (result.Endpoint == null || string.IsNullOrEmpty(result.Endpoint.TransportProfileUri)
                    || ((result as ReconnectAsyncResult)?.ServerCertificateUpdateRequired ?? false)) // first try a Get Endpoints
                {
                    // The discovery client targets a discovery URL derived from EndpointUrl and
                    // the transport profile, and shares the session's thread pool and connection
                    // group.
                    result.Discovery = DiscoveryClient.Create(
                        Application,
                        null,
                        GetDiscoveryUrlFromUrl(result.EndpointUrl, result.TransportProfileUri),
                        result.TransportProfileUri,
                        m_threadPool,
                        m_connectionGroup,
                        (int)requestHeader.TimeoutHint);

                    // Preferred locales are copied into a new collection, and an empty one is sent
                    // when PreferredLocales is null. OnGetEndpointsComplete continues with this
                    // same result object.
                    result.Discovery.BeginGetEndpoints(
                        requestHeader,
                        result.EndpointUrl.ToString(),
                        PreferredLocales != null ? new StringCollection(PreferredLocales) : new StringCollection(),
                        new StringCollection(),
                        OnGetEndpointsComplete,
                        result);
                }
                else
                {
                    // create a channel.
                    result.Session = SessionClient.Create(
                        Application,
                        result.Endpoint,
                        GetEndpointConfiguration(result.RequestSettings),
                        m_threadPool,
                        m_connectionGroup,
                        (int)requestHeader.TimeoutHint);

                    // A fresh 32-byte client nonce is generated for each attempt and kept on the
                    // result for the CreateSession exchange.
                    result.ClientNonce = SecurityUtils.GetNonce(32);

                    // create the session.
                    var clientDescription = GetApplicationDescription();
                    // A failing product URI check throws and is handled by the catch below like
                    // any other setup error.
                    ApplicationLicenseManager.CheckProductUri(clientDescription);

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        var traceBlock = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(traceBlock, "Creating new Session {");
                        TraceEndpoint(traceBlock, result.Endpoint, "Endpoint");
                        TraceBase<TraceClientModuleInfo>.Data(traceBlock, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(traceBlock);
                    }

                    // EndpointDescription is updated before the request, so later calls to
                    // GetEndpointForReconnect start from this endpoint.
                    EndpointDescription = result.Endpoint;
                    // A SessionTimeout of 0 is replaced by 300000 ms, that is 5 minutes. The
                    // certificate bytes are sent only if an application certificate exists, and
                    // the channel's MaxMessageSize is passed as uint.
                    result.Session.BeginCreateSession(
                        requestHeader,
                        clientDescription,
                        result.Endpoint.Server.ApplicationUri,
                        result.Endpoint.EndpointUrl,
                        SessionName,
                        result.ClientNonce,
                        Application.ApplicationCertificate != null ? Application.ApplicationCertificate.GetRawData(false) : null,
                        SessionTimeout != 0 ? SessionTimeout : 300000,
                        (uint)result.Session.EndpointConfiguration.MaxMessageSize,
                        OnCreateSessionComplete,
                        result);
                }
            }
            catch (Exception e)
            {
                lock (m_lock)
                {
                    // A failed attempt releases the claim only if it is still the current one, so
                    // a newer attempt's claim is never cleared.
                    if (ReferenceEquals(m_currentReconnectRequest, result))
                    {
                        m_currentReconnectRequest = null;
                    }
                }

                // check if aborted.
                if (result.ConnectCounter < m_connectCounter)
                {
                    result.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during BeginReconnect.");
                // fault the operation unless the reconnect cycle handles the error.
                if (!ReconnectRequired(e, result))
                {
                    result.Fault(e);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginReconnect");
                }
            }
        }

        /// <summary>
        /// Called when a reconnect operation completes.
        /// </summary>
        private void OnReconnectComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnReconnectComplete(SessionId={0})", m_sessionId);
            }

            try
            {
                var response = (ConnectAsyncResult)result;
                TraceBase<TraceClientModuleInfo>.Info($"Reconnect completed for ({response.EndpointUrl}) ConnectCounter={response.ConnectCounter}");

                try
                {
                    // After a TimeoutException, execution falls through to the state check, so
                    // subscriptions are transferred only if the session still reached Connected.
                    AsyncResultBase.WaitForComplete(result);
                }
                catch (TimeoutException)
                {
                    // Reconnect cycle will auto retry
                }
                catch (Exception ex)
                {
                    // Any other failure moves the session to Disconnected and raises the status
                    // event with the StatusException's code, or BadCommunicationError for other
                    // exceptions. The rethrow is caught by the outer catch and only logged.
                    TraceBase<TraceClientModuleInfo>.Error(ex, "Error during EndConnect during Reconnect.");
                    ChangeSessionState(State.Disconnected);

                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected,
                        ex is StatusException exception ? exception.StatusCode : StatusCodes.BadCommunicationError);
                    TraceBase<TraceClientModuleInfo>.Info($"CONNECTION STATUS CHANGED: {ServerConnectionStatus.Disconnected}");

                    throw;
                }

                // Success is judged by the session state, not by the result. Any state other than
                // Connected skips the transfer.
                if (m_state == State.Connected)
                {
                    // done with reconnecting.
                    lock (m_lock)
                    {
                        // Clearing the claim lets the next reconnect or reactivate attempt proceed
                        // in OnReconnectCycle.
                        if (m_currentReconnectRequest != null)
                        {
                            m_currentReconnectRequest = null;
                        }
                    }

                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.SessionAutomaticallyRecreated, StatusCodes.Good);
                    TraceBase<TraceClientModuleInfo>.Info($"CONNECTION STATUS CHANGED: {ServerConnectionStatus.SessionAutomaticallyRecreated} (ReconnectComplete)");

                    // try to transfer subscriptions.
                    if (response.Subscriptions != null && response.Subscriptions.Count > 0)
                    {
                        // The namespace table is the one captured in OnReconnectCycle when the
                        // ReconnectAsyncResult was built from m_currentNamespaceTable.
                        BeginInternalTransferSubscriptions(response.RequestSettings, response.Subscriptions,
                            (response as ReconnectAsyncResult).NamespaceUris);
                    }
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error("{0} during Reconnect. '{1}'.", e.GetType(), e.Message);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnReconnectComplete");
                }
            }
        }

        /// <summary>
        /// asynchronously triggers a reconnecting cycle.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="immediate"></param>
        /// <param name="clearChannelsOnReverseConnect">if set to <c>true</c> all Channels stored in the ReverseConnectManager will be cleared.</param>
        private void BeginReconnectCycle(IAsyncResult result, bool immediate, bool clearChannelsOnReverseConnect = false)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginReconnectCycle(SessionId={0})", m_sessionId);
            }

            try
            {
                // This only happens when the caller asks for it and reverse connect is enabled.
                if (clearChannelsOnReverseConnect && IsReverseConnectEnabled)
                {
                    var reverseConnection = ReverseConnectManager.GetConnectionGroup(ClientListeningUrl);
                    reverseConnection.Clear(); //Force connection group to not be reused upon reconnect.
                }

                lock (m_lock)
                {
                    // The state is updated before the duplicate check, so even a call that starts
                    // no new cycle moves the session to Reactivating or Reconnecting. A held
                    // authentication token means the existing session can be reactivated; without
                    // one, a new session must be created.
                    if (!NodeId.IsNull(m_authenticationToken))
                    {
                        ChangeSessionState(State.Reactivating);
                    }
                    else
                    {
                        ChangeSessionState(State.Reconnecting);
                    }

                    // don't create parallel reconnect cycles
                    if (m_onReconnectCycleInProgress)
                    {
                        return;
                    }

                    // dispose the old timer.
                    if (m_reconnectTimer != null)
                    {
                        m_reconnectTimer.Dispose();
                        m_reconnectTimer = null;
                    }

                    // The watchdog counters are reset so that failures from the lost connection do
                    // not count against the new one.
                    m_watchdogsFailedCount = 0;
                    m_watchdogReadPending = false;

                    // trigger the timer.
                    uint dueTime = (immediate) ? 0 : ReconnectDelay;
                    // The same result object is passed as data to every tick until the timer is
                    // disposed.
                    m_reconnectTimer = new Timer(OnReconnectCycle, result, dueTime, ReconnectDelay);

                    TraceBase<TraceClientModuleInfo>.Info(
                        $"SESSION ({SessionName}) Reconnecting in {dueTime} milliseconds");
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginReconnectCycle");
                }
            }
        }

        /// <summary>
        /// Gets the endpoint to use for the next reconnect attempt.
        /// </summary>
        /// <param name="endpointUrl">The endpoint url.</param>
        /// <returns></returns>
        private EndpointDescription GetEndpointForReconnect(Uri endpointUrl)
        {
            // The stored EndpointDescription is cloned, so rotating the URL never changes the
            // session's own description. Without one, an empty description is used.
            var endpoint = new EndpointDescription();

            if (EndpointDescription != null)
            {
                endpoint = (EndpointDescription)EndpointDescription.Clone();
            }

            // A given URL overrides the cloned one before the alternatives are considered.
            if (endpointUrl != null)
            {
                endpoint.EndpointUrl = endpointUrl.ToString();
            }

            // The alternatives are used round robin: the valid entry after the one equal to the
            // current URL is chosen, wrapping to the first valid entry. For example, with [A,B,C],
            // current B gives C, current C gives A, and a current X not in the list also gives A.
            if (AlternativeEndpointUrls != null && AlternativeEndpointUrls.Count > 0)
            {
                // use as first other value
                var useNextUrl = false;
                string possibleNewUri = null;
                foreach (var alternativeUrl in AlternativeEndpointUrls)
                {
                    // Entries that are not absolute well-formed URIs are skipped and can neither
                    // be chosen nor match the current URL.
                    if (!Uri.IsWellFormedUriString(alternativeUrl, UriKind.Absolute))
                    {
                        TraceBase<TraceClientModuleInfo>.Warning(
                            $"Ignoring invalid AlternativeEndpointUrl={alternativeUrl}");
                        continue;
                    }

                    // Scheme needs to match
                    var alternativeUri = new Uri(alternativeUrl);
                    // Entries with a different scheme than the current URL are skipped. If the
                    // current URL does not parse as absolute, no scheme filtering happens.
                    if (Uri.TryCreate(endpoint.EndpointUrl, UriKind.Absolute, out var currentUri) && alternativeUri.Scheme != currentUri.Scheme)
                    {
                        TraceBase<TraceClientModuleInfo>.Warning(
                            $"Ignoring AlternativeEndpointUrl={alternativeUrl} due to scheme mismatch.");
                        continue;
                    }

                    // Make sure that first add is always only updated at end of iteration
                    if (possibleNewUri == null)
                    {
                        // The first valid entry is remembered as the wrap-around choice for when
                        // the current URL is last or absent.
                        possibleNewUri = alternativeUrl;
                    }

                    // As we are round robin the last alternative endpoint
                    // should address back to the first 
                    if (useNextUrl)
                    {
                        possibleNewUri = alternativeUrl;
                        break;
                    }

                    // The match ignores case, so a current URL differing only in case still
                    // advances to the next entry.
                    if (string.Compare(alternativeUrl, endpoint.EndpointUrl, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        useNextUrl = true;
                    }
                }

                // Assign new url if any matching entries where found
                if (possibleNewUri != null)
                {
                    endpoint.EndpointUrl = possibleNewUri;
                }
            }

            // The endpoint keeps the cloned security settings and certificate; at most its
            // EndpointUrl has changed.
            return endpoint;
        }

        /// <summary>
        /// Called when the reconnect timer expires.
        /// </summary>
        private void OnReconnectCycle(object data)
        {
            // The timer keeps ticking every ReconnectDelay even while an attempt runs, so a tick
            // that finds the flag set returns at once. A null timer means the cycle was stopped.
            lock (m_lock)
            {
                if (m_onReconnectCycleInProgress)
                {
                    return;
                }

                if (m_reconnectTimer == null)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceClientModuleInfo>.Info("ReconnectTimer disposed");
                    }
                    return;
                }

                // The flag is set under the lock and cleared in the finally block below, whatever
                // the outcome.
                m_onReconnectCycleInProgress = true;
            }

            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnReconnectCycle(SessionId={0})", m_sessionId);
            }

            try
            {
                AsyncResultBase result = null;
                bool reactivateCycle = false;

                lock (m_lock)
                {
                    // check if shutting down.
                    if (m_state == State.Invalid || m_state == State.Disconnecting)
                    {
                        // Shutdown states end this tick without disposing the timer, so later
                        // ticks check the state again.
                        return;
                    }

                    // check if shutting down.
                    if (m_state == State.Disposed)
                    {
                        return;
                    }

                    // A tick whose result differs from the attempt that holds the claim waits. A
                    // null data value or no current claim lets the tick proceed.
                    if (m_currentReconnectRequest != null && data != null && !ReferenceEquals(m_currentReconnectRequest, data))
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow("Waiting for a previous Reconnect/Reactivate to complete.");
                        }
                        return;
                    }

                    if (!NodeId.IsNull(m_authenticationToken))
                    {
                        var requestHeader = GetRequestHeader(null);
                        requestHeader.AuthenticationToken = m_authenticationToken;
                        // Reactivation reuses the existing session id, token, nonce and server
                        // certificates, takes a new connect counter, and uses ReconnectTimeout as
                        // its operation timeout.
                        result = new ReactivateAsyncResult(OnReactivateComplete, null, (int)requestHeader.TimeoutHint)
                        {
                            Endpoint = EndpointDescription,
                            SessionId = m_sessionId,
                            AuthenticationToken = m_authenticationToken,
                            ServerNonce = m_serverNonce,
                            ServerCertificate = m_serverCertificate,
                            ServerCertificateChain = m_serverCertificateChain,
                            ConnectCounter = Interlocked.Increment(ref m_connectCounter),
                            RequestSettings = new RequestSettings()
                            {
                                DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                                MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest,
                                OperationTimeout = (int)ReconnectTimeout
                            }
                        };
                        // The flag makes the code below call BeginReactivate outside the lock.
                        reactivateCycle = true;
                    }
                    else
                    {
                        var connectResult = data as ConnectAsyncResult;
                        // data is handled as a previous connect attempt only if it is a
                        // ConnectAsyncResult; otherwise the fallback below builds the first
                        // attempt.
                        if (connectResult != null)
                        {
                            // A completed attempt is not reused. A fresh ReconnectAsyncResult
                            // copies its security, validation and subscription fields and takes a
                            // rotated endpoint.
                            if (connectResult.IsCompleted)
                            {
                                // determine a new url for reconnect
                                var endpointForReconnect = GetEndpointForReconnect(connectResult.EndpointUrl);

                                // if this is a reconnect, re-use the values in the ReconnectAsyncResult.
                                var reconnectResult = new ReconnectAsyncResult(OnReconnectComplete, null, connectResult.RequestSettings.OperationTimeout) {
                                    Endpoint = endpointForReconnect,
                                    UseSecurity = connectResult.UseSecurity,
                                    RetryInitialConnect = connectResult.RetryInitialConnect,
                                    RequestSettings = connectResult.RequestSettings,
                                    ServerCertificate = m_serverCertificate,
                                    ServerCertificateChain = m_serverCertificateChain,
                                    Subscriptions = connectResult.Subscriptions,
                                    NamespaceUris = m_currentNamespaceTable,
                                    ValidateEndpoints = connectResult.ValidateEndpoints,
                                    ReceivedEndpointsForValidation = connectResult.ReceivedEndpointsForValidation
                                };

                                // A certificate carried on the rotated endpoint overrides the
                                // session's stored server certificate and chain.
                                if (endpointForReconnect.ServerCertificate != null)
                                {
                                    reconnectResult.ServerCertificate = SecurityUtils.LoadCertificate(endpointForReconnect.ServerCertificate, false);
                                    reconnectResult.ServerCertificateChain = SecurityUtils.LoadCertificateChain(endpointForReconnect.ServerCertificate);
                                }

                                // This replaces the settings copied above, so the attempt runs
                                // with the default diagnostics masks and batch size and with
                                // ReconnectTimeout. The copied OperationTimeout only set the
                                // constructor timeout.
                                reconnectResult.RequestSettings = new RequestSettings()
                                {
                                    DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                                    MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest,
                                    OperationTimeout = (int)ReconnectTimeout
                                };

                                var reconnectAsyncResult = connectResult as ReconnectAsyncResult;
                                if (reconnectAsyncResult != null)
                                {
                                    // The certificate-update request is carried over, so
                                    // BeginReconnect still takes the discovery path.
                                    reconnectResult.ServerCertificateUpdateRequired =
                                        reconnectAsyncResult.ServerCertificateUpdateRequired;
                                }

                                connectResult = reconnectResult;
                            }
                            else
                            {
                                // determine a new url for reconnect
                                connectResult.Endpoint = GetEndpointForReconnect(connectResult.EndpointUrl);
                            }
                        }
                        else
                        {
                            // Without a previous connect result, the attempt is built from the
                            // default settings and the rotated current endpoint.
                            var requestHeader = GetRequestHeader(DefaultRequestSettings);
                            // determine a new url for reconnect
                            var endpoint = GetEndpointForReconnect(null);

                            // first ever connect cycle of this session.
                            connectResult = new ReconnectAsyncResult(
                                    OnReconnectComplete,
                                    null,
                                    (int)requestHeader.TimeoutHint)
                            {
                                Endpoint = endpoint,
                                RequestSettings = DefaultRequestSettings,
                                ServerCertificate = m_serverCertificate,
                                ServerCertificateChain = m_serverCertificateChain,
                                NamespaceUris = m_currentNamespaceTable
                            };
                            var reactivateAsyncResult = data as ReactivateAsyncResult;

                            ((ReconnectAsyncResult)connectResult).ServerCertificateUpdateRequired = reactivateAsyncResult?.ServerCertificateUpdateReqired ?? false;

                            if (endpoint != null && endpoint.ServerCertificate != null)
                            {
                                connectResult.ServerCertificate = SecurityUtils.LoadCertificate(endpoint.ServerCertificate, false);
                                connectResult.ServerCertificateChain = SecurityUtils.LoadCertificateChain(endpoint.ServerCertificate);
                            }

                            // A snapshot copy is taken so that later changes to m_subscriptions do
                            // not change the list transferred after the reconnect. Taking the same
                            // lock again is allowed because Monitor locks are re-entrant.
                            lock (m_lock)
                            {
                                connectResult.Subscriptions = new List<Subscription>(m_subscriptions.Values);
                            }

                            connectResult.RequestSettings = new RequestSettings()
                            {
                                DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                                MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest,
                                OperationTimeout = (int)ReconnectTimeout
                            };
                        }

                        // Each attempt gets a higher counter, which BeginReconnect compares with
                        // m_connectCounter to tell whether a newer attempt exists.
                        connectResult.ConnectCounter = Interlocked.Increment(ref m_connectCounter);

                        if (connectResult.Endpoint != null)
                        {
                            // A malformed endpoint URL throws here and is only logged by the outer
                            // catch, and the next tick tries again.
                            connectResult.EndpointUrl = new Uri(connectResult.Endpoint.EndpointUrl);

                            // check if security is turned on for the connection.
                            if (connectResult.Endpoint.SecurityPolicyUri == null)
                            {
                                // Dropping an endpoint without a security policy forces
                                // BeginReconnect onto the GetEndpoints discovery path.
                                connectResult.Endpoint = null;
                            }
                        }

                        result = connectResult;
                    }
                }

                // The chosen operation is started after the lock is released. BeginReconnect takes
                // m_lock itself while it tears down the channel.
                if (reactivateCycle)
                {
                    TraceBase<TraceClientModuleInfo>.Info("REACTIVATE Starting: {0}", ((ReactivateAsyncResult)result).Endpoint.EndpointUrl);
                    BeginReactivate((ReactivateAsyncResult)result);
                }
                else
                {
                    TraceBase<TraceClientModuleInfo>.Info("RECONNECT Starting: {0}", ((ConnectAsyncResult)result).EndpointUrl);
                    BeginReconnect((ConnectAsyncResult)result);
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so the repeating timer triggers another attempt on its
                // next tick.
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error during reconnect cycle.");
            }
            finally
            {
                // The flag is cleared on every path after the try, so the next tick can start a
                // new attempt.
                m_onReconnectCycleInProgress = false;
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnReconnectCycle");
                }
            }
        }
    }
}
