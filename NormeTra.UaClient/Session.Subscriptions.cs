using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Manages a a secure application level session with a server.
    /// </summary>
    public partial class Session :
        IServiceClient,
        IDisposable,
        IMapperContext
    {
        #region Reactivate Support Functions
        /// <summary>
        /// Called when the ReactivateSession completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnReactivateComplete(IAsyncResult result)
        {
            // Tracing is guarded by the level flag so the format arguments are evaluated only when
            // interface-call tracing is on; the matching exit trace sits in the finally block so
            // it runs on the normal return and on the error path alike.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.OnReactivateComplete(SessionId={0})", m_sessionId);
            }

            try
            {
                // Blocks until the reactivation result finishes; any exception raised here is
                // handled in the catch below instead of reaching the caller.
                AsyncResultBase.WaitForComplete(result);
                return;
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Error during EndReactivate.");

                // The session drops to Disconnected and raises the status event only when
                // ReconnectRequired returns false for this error; otherwise nothing else is done
                // here.
                if (!ReconnectRequired(e, null))
                {
                    ChangeSessionState(State.Disconnected);
                    // The event carries the StatusException's code when the error is one, and 0
                    // for any other exception type.
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (e is StatusException se) ? se.StatusCode : 0);
                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (ReactivateComplete)");
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.OnReactivateComplete");
                }
            }
        }

        /// <summary>
        /// Called when the ReactivateSession completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnReactivateSessionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnReactivateSessionComplete(SessionId={0})", m_sessionId);
            }

            // The callback's async state is the ReactivateAsyncResult, which holds the candidate
            // inner session, authentication token, session id and server certificates that are
            // adopted only if activation succeeds.
            ReactivateAsyncResult a = (ReactivateAsyncResult)result.AsyncState;

            try
            {
                byte[] serverNonce;
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                // Ending the activate call first lets a service failure jump to the catch before
                // any session field has been overwritten.
                ResponseHeader responseHeader = a.Session.EndActivateSession(
                    result,
                    out serverNonce,
                    out results,
                    out diagnosticInfos);

                lock (m_lock)
                {
                    // Stale-completion guard: the response is rejected if the session is no longer
                    // Reactivating, if this request already completed, or if a newer connect
                    // attempt has raised m_connectCounter past the value recorded on the request
                    // (for example, request counter 3 against current counter 4). Throwing sends
                    // control to the catch, which disposes the inner session.
                    if (m_state != State.Reactivating || a.IsCompleted || a.ConnectCounter < m_connectCounter)
                    {
                        throw new StatusException(0x80B30000u);
                    }

                    // Clear the pending reconnect request only when it is this one, so a newer
                    // request that replaced it stays tracked.
                    if (m_currentReconnectRequest == a)
                    {
                        m_currentReconnectRequest = null;
                    }

                    // Token, id, nonce, certificates and inner session are swapped together under
                    // m_lock, so other locked readers never see the token of one session paired
                    // with the channel of another.
                    m_authenticationToken = a.AuthenticationToken;
                    m_sessionId = a.SessionId;

                    m_serverNonce = serverNonce;
                    a.ServerNonce = serverNonce;

                    m_serverCertificate = a.ServerCertificate;
                    m_serverCertificateChain = a.ServerCertificateChain;
                    m_session = a.Session;

                    // Dumps the adopted session identity as a single trace block, only when data
                    // tracing is enabled.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(block, "Session.Reactivated {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   SessionId = {0}", m_sessionId);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   AuthenticationToken = {0}", m_authenticationToken);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerNonce = {0}", ((ByteString)m_serverNonce));
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerCertificate = {0}", m_serverCertificate);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                // session reactivated.
                ChangeSessionState(State.Connected);

                // reactivate the subscriptions.
                List<Subscription> subscriptions = null;
                // Subscriptions in the Transferring status are set aside and handled in one batch
                // instead of being reactivated individually.
                List<Subscription> transferringSubscriptions = new List<Subscription>();

                lock (m_lock)
                {
                    // Values are copied into a new list under the lock, so the Reactivate calls
                    // below run outside m_lock without racing AddSubscription or
                    // RemoveSubscription.
                    subscriptions = new List<Subscription>(m_subscriptions.Values);
                }

                foreach (Subscription subscription in subscriptions)
                {
                    // Transferring subscriptions are only collected; every other subscription is
                    // reactivated with the request's settings.
                    if (subscription.ConnectionStatus == SubscriptionConnectionStatus.Transferring)
                    {
                        transferringSubscriptions.Add(subscription);
                        continue;
                    }

                    subscription.Reactivate(a.RequestSettings);
                }

                if (transferringSubscriptions.Count > 0)
                {
                    // The transfer call is started only when at least one subscription was in the
                    // Transferring status, and it passes the session's NamespaceUris.
                    BeginInternalTransferSubscriptions(a.RequestSettings, transferringSubscriptions, NamespaceUris);
                }

                // When the activate response header carries this specific service result,
                // PasswordChangeRequired is raised; the null-conditional call skips it when no
                // handler is attached.
                if (responseHeader.ServiceResult == 0x00EF0000u)
                {
                    PasswordChangeRequired?.Invoke(this, new EventArgs());
                }

                // reactivate the session.
                a.OperationCompleted();

                // After completion is signaled, the server's MaxNodesPerRead and MaxArrayLength
                // operation limits are read together in one request, with the Value attribute of
                // each node.
                ReadValueIdCollection nodesToRead = new ReadValueIdCollection();

                nodesToRead.Add(new ReadValueId()
                {
                    NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRead,
                    AttributeId = Attributes.Value
                });

                nodesToRead.Add(new ReadValueId()
                {
                    NodeId = VariableIds.Server_ServerCapabilities_MaxArrayLength,
                    AttributeId = Attributes.Value
                });

                // The read runs asynchronously, and OnReadLimitsComplete receives the same
                // ReactivateAsyncResult as its state. If BeginRead throws synchronously, control
                // goes to the catch below like any other failure.
                this.BeginRead(
                    nodesToRead,
                    0,
                    TimestampsToReturn.Neither,
                    null,
                    OnReadLimitsComplete,
                    a);
            }
            catch (Exception e)
            {
                ((ClientBase)a.Session).Dispose();
                // The inner session of the failed attempt is disposed and detached from the
                // request before the recovery path is chosen, so nothing later on this request
                // reuses it.
                a.Session = null;

                // A newer connect attempt is already running: this request is faulted, and
                // m_currentReconnectRequest is left untouched because it may refer to the newer
                // attempt.
                if (a.ConnectCounter < m_connectCounter)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnReactivateSessionComplete. m_currentReconnectRequest NOT cleared.");
                    a.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnReactivateSessionComplete.");

                // This request is current, so it is cleared from m_currentReconnectRequest only if
                // it still holds that slot.
                lock (m_lock)
                {
                    if (m_currentReconnectRequest == a)
                    {
                        m_currentReconnectRequest = null;
                    }
                }

                // An error that ReconnectRequired rejects is final for this attempt: the session
                // goes Disconnected, the status event is raised, and the request is faulted, with
                // no further retry from here.
                if (!ReconnectRequired(e, null))
                {
                    ChangeSessionState(State.Disconnected);
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (e is StatusException se) ? se.StatusCode : 0);
                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (ReactivateComplete)");
                    a.Fault(e);
                    return;
                }

                // Finds the status code behind the failure, either directly from a StatusException
                // or from the single inner exception of an AggregateException.
                StatusException statusException = e as StatusException;

                AggregateException aggregateException = e as AggregateException;
                if (aggregateException != null)
                {
                    // Flatten merges nested aggregates into one list, so
                    // Aggregate(Aggregate(StatusException)) yields a single StatusException to
                    // test. With two or more inner exceptions, no status is extracted and the
                    // request is disposed at the end.
                    aggregateException = aggregateException.Flatten();
                    // unpack outer exception, the user code is already wrapping in AggregateException, example CallAsync
                    if (aggregateException.InnerExceptions != null && aggregateException.InnerExceptions.Count == 1)
                    {
                        // A lone TaskCanceledException means the reactivation did not finish in
                        // time. The request is disposed, and the session id and token are kept for
                        // the next attempt.
                        if (aggregateException.InnerExceptions[0] is TaskCanceledException)
                        {
                            a.Dispose();
                            TraceBase<TraceClientModuleInfo>.Error(e, "Could not reactivate session. Consider configuring a larger ReconnectTimeout. Watchdog will try again.");
                            return;
                        }

                        // The single inner exception becomes the status source; if it is not a
                        // StatusException, this is null and the method falls through to disposal.
                        statusException = aggregateException.InnerExceptions[0] as StatusException;
                    }
                }

                // Only codes accepted by the virtual CreateNewSessionOnException lead to a fresh
                // session. Every other status, or none at all, ends with the request disposed.
                if (statusException != null && CreateNewSessionOnException(statusException))
                {
                    // Two of the accepted codes also set ServerCertificateUpdateReqired on the
                    // request before it is handed to the reconnect cycle.
                    if ((statusException.StatusCode.CodeBits == 0x80130000u) ||
                        (statusException.StatusCode.CodeBits == 0x80120000u))
                    {
                        a.ServerCertificateUpdateReqired = true;
                    }

                    TraceBase<TraceClientModuleInfo>.Error(e, "Could not reactivate session. Attempting to reconnect.");

                    // discard the authentication token so the connect does not try to activate the 
                    // current session.
                    m_sessionId = null;
                    m_authenticationToken = null;

                    // create and activate a new session.
                    ChangeSessionState(State.Connecting);
                    // The request is neither faulted nor disposed here; the same object is passed
                    // to BeginReconnectCycle while the session is in the Connecting state.
                    BeginReconnectCycle(a, true, false);
                    return;
                }

                // This is the remaining path, for an error that is reconnectable but has no status
                // that warrants a new session. The request is disposed without being faulted, and
                // the session state is left as it is.
                a.Dispose();
                TraceBase<TraceClientModuleInfo>.Error(e, "Could not reactivate session. Watchdog will try again.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnReactivateSessionComplete");
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Indicates whether a new session should be created if the reactivate fails.
        /// </summary>
        protected virtual bool CreateNewSessionOnException(StatusException se)
        {
            // Matches on CodeBits only, so flag bits outside the code part do not change the
            // decision. The six listed codes return true and any other code returns false; because
            // the method is virtual, a subclass can change the set.
            switch (se.StatusCode.CodeBits)
            {
                case 0x80120000u:
                case 0x80130000u:
                case 0x80200000u:
                case 0x80250000u:
                case 0x80260000u:
                case 0x80580000u:
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Subscription Support
        // Creates a new subscription and adds it to the session.
        internal IAsyncResult BeginCreateSubscription(
            Subscription subscription,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginCreateSubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                // A session that is not Connected is rejected here, before a request header or
                // async result is created.
                CheckSessionState(State.Connected);

                // The header's TimeoutHint also becomes the async result's timeout, after a cast
                // to int.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // The request captures the current inner session, the caller's settings (or
                // DefaultRequestSettings when null), and the subscription's requested priority,
                // max notifications and enabled flag. EndCreateSubscription later writes these
                // requested values, not server-revised ones, into the Current properties.
                CreateSubscriptionAsyncResult request = new CreateSubscriptionAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = (settings == null)?DefaultRequestSettings:settings,
                    Subscription = subscription,
                    Priority = subscription.Priority,
                    MaxNotificationsPerPublish = subscription.MaxNotificationsPerPublish,
                    PublishingEnabled = subscription.PublishingEnabled
                };

                // Derives the unsigned lifetime and max keep-alive values sent to the server from
                // the subscription's settings. In the service call below, lifetime comes before
                // keep-alive, the reverse of these out parameters.
                AdjustSubscriptionIntervals(
                    subscription.PublishingInterval,
                    subscription.MaxKeepAliveTime,
                    subscription.Lifetime,
                    out uint actualMaxKeepAliveTime,
                    out uint actualLifetime);

                // OnCreateSubscriptionComplete receives the request as its async state and fills
                // in the server's revised values.
                request.Session.BeginCreateSubscription(
                    requestHeader,
                    subscription.PublishingInterval,
                    actualLifetime,
                    actualMaxKeepAliveTime,
                    subscription.MaxNotificationsPerPublish,
                    subscription.PublishingEnabled,
                    subscription.Priority,
                    OnCreateSubscriptionComplete,
                    request);

                // The request is returned at once; the caller passes it to EndCreateSubscription
                // to wait for the outcome and update the Subscription.
                return request;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginCreateSubscription");
                }
            }
        }

        // Waits until the create subscription result is complete
        internal void EndCreateSubscription(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndCreateSubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                // Waits for OnCreateSubscriptionComplete to finish the request; the revised values
                // read below are set only by that callback.
                AsyncResultBase.WaitForComplete(result);

                CreateSubscriptionAsyncResult request = (CreateSubscriptionAsyncResult)result;
                // The server-assigned id and revised timing come from the response, while
                // priority, max notifications and the enabled flag are copied from what was
                // requested.
                request.Subscription.SubscriptionId = request.SubscriptionId;
                request.Subscription.CurrentPublishingInterval = request.RevisedPublishingInterval;
                request.Subscription.CurrentLifetime = request.RevisedLifetime;
                request.Subscription.CurrentMaxKeepAliveTime = request.RevisedMaxKeepAliveTime;
                request.Subscription.CurrentPriority = request.Priority;
                request.Subscription.CurrentMaxNotificationsPerPublish = request.MaxNotificationsPerPublish;
                request.Subscription.CurrentPublishingEnabled = request.PublishingEnabled;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndCreateSubscription");
                }
            }
        }

        /// <summary>
        /// Called when the create subscription call completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnCreateSubscriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCreateSubscriptionComplete(SessionId={0})", m_sessionId);
            }

            // The request object created in BeginCreateSubscription is recovered from the async
            // state.
            CreateSubscriptionAsyncResult request = (CreateSubscriptionAsyncResult)result.AsyncState;

            try
            {
                request.Session.EndCreateSubscription(
                    result,
                    out uint subscriptionId,
                    out double revisedPublishingInterval,
                    out uint revisedLifetime,
                    out uint revisedMaxKeepAliveTime);

                // If the inner session was replaced while the call was in flight, for example by
                // reactivation, the response belongs to the old session. The request is faulted
                // with a status code instead of registering the subscription.
                if (request.Session != m_session)
                {
                    request.Fault(0x80B30000u);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Info("SUBSCRIPTION CREATED: [{0}] #{1}", m_sessionId, subscriptionId);

                // save the results.
                request.SubscriptionId = subscriptionId;
                request.RevisedPublishingInterval = revisedPublishingInterval;
                // The server revises lifetime and keep-alive as counts of publishing intervals, so
                // they are multiplied by the revised interval. For example, interval 500, lifetime
                // count 60 and keep-alive count 10 give 30000 and 5000.
                request.RevisedLifetime = revisedLifetime*revisedPublishingInterval;
                request.RevisedMaxKeepAliveTime = revisedMaxKeepAliveTime*revisedPublishingInterval;

                lock (m_lock)
                {
                    // Registers the subscription under its server id so that reactivation finds
                    // it. Indexer assignment replaces any existing entry that has the same id.
                    m_subscriptions[request.SubscriptionId] = request.Subscription;
                }

                // create the subscription.
                request.OperationCompleted();
                return;
            }
            catch (Exception e)
            {
                // Any failure, including one from EndCreateSubscription on the inner session,
                // faults the request so that the waiting End call observes it.
                request.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCreateSubscriptionComplete");
                }
            }
        }

        // Modifies an existing subscription.
        internal IAsyncResult BeginModifySubscription(
            Subscription subscription,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginModifySubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                // Same precondition as create: the session must be Connected before a modify
                // request is built.
                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);

                // Unlike create, the enabled flag is not captured, because modify does not send
                // it.
                ModifySubscriptionAsyncResult request = new ModifySubscriptionAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    Subscription = subscription,
                    Priority = subscription.Priority,
                    MaxNotificationsPerPublish = subscription.MaxNotificationsPerPublish
                };

                // Keep-alive and lifetime are recomputed the same way as for create, so a change
                // to the publishing interval also changes the values sent.
                AdjustSubscriptionIntervals(
                    subscription.PublishingInterval,
                    subscription.MaxKeepAliveTime,
                    subscription.Lifetime,
                    out uint actualMaxKeepAliveTime,
                    out uint actualLifetime);

                // Sends the existing SubscriptionId along with the new timing; completion is
                // handled in OnModifySubscriptionComplete.
                request.Session.BeginModifySubscription(
                    requestHeader,
                    subscription.SubscriptionId,
                    subscription.PublishingInterval,
                    actualLifetime,
                    actualMaxKeepAliveTime,
                    subscription.MaxNotificationsPerPublish,
                    subscription.Priority,
                    OnModifySubscriptionComplete,
                    request);

                return request;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginModifySubscription");
                }
            }
        }

        // Waits until the modify subscription result is complete.
        internal void EndModifySubscription(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndModifySubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);

                // Only the timing, priority and max notifications are refreshed; the subscription
                // id and publishing-enabled flag keep their current values.
                ModifySubscriptionAsyncResult request = (ModifySubscriptionAsyncResult)result;
                request.Subscription.CurrentPublishingInterval = request.RevisedPublishingInterval;
                request.Subscription.CurrentLifetime = request.RevisedLifetime;
                request.Subscription.CurrentMaxKeepAliveTime = request.RevisedMaxKeepAliveTime;
                request.Subscription.CurrentPriority = request.Priority;
                request.Subscription.CurrentMaxNotificationsPerPublish = request.MaxNotificationsPerPublish;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndModifySubscription");
                }
            }
        }

        /// <summary>
        /// Called when the modify subscription call completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnModifySubscriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnModifySubscriptionComplete(SessionId={0})", m_sessionId);
            }

            ModifySubscriptionAsyncResult request = (ModifySubscriptionAsyncResult)result.AsyncState;

            try
            {
                request.Session.EndModifySubscription(
                    result,
                    out double revisedPublishingInterval,
                    out uint revisedLifetime,
                    out uint revisedMaxKeepAliveTime);

                // Same stale-session check as create: a response from a replaced inner session
                // faults the request.
                if (request.Session != m_session)
                {
                    request.Fault(0x80B30000u);
                    return;
                }

                // The trace shows the raw counts returned by the server, before they are converted
                // into times below.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "EndModifySubscription {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   RevisedPublishingInterval = {0}", revisedPublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   RevisedLifetimeCount = {0}", revisedLifetime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   RevisedMaxKeepAliveCount = {0}", revisedMaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // save the results.
                request.RevisedPublishingInterval = revisedPublishingInterval;
                // Same count-to-time conversion as create: each count is multiplied by the revised
                // publishing interval.
                request.RevisedLifetime = revisedLifetime*revisedPublishingInterval;
                request.RevisedMaxKeepAliveTime = revisedMaxKeepAliveTime*revisedPublishingInterval;

                request.OperationCompleted();
                return;
            }
            catch (Exception e)
            {
                request.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnModifySubscriptionComplete");
                }
            }
        }
        // Destroys a subscription.
        internal IAsyncResult BeginDeleteSubscription(
            uint subscriptionId,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginDeleteSubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                // Requires the Connected state; in any other state the subscription stays in the
                // local map because RemoveSubscription is never reached.
                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);

                DeleteSubscriptionAsyncResult request = new DeleteSubscriptionAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings
                };

                // remove the subscription from the cache.
                TraceBase<TraceClientModuleInfo>.Info("SUBSCRIPTION DELETED [{0}] {1}", m_sessionId, subscriptionId);
                // The subscription is dropped from the local map before the server call is sent,
                // so it is no longer reactivated or transferred even if the server delete later
                // fails.
                RemoveSubscription(subscriptionId);

                // issue the request.
                request.Session.BeginDeleteSubscriptions(
                    requestHeader,
                    new UInt32Collection(new uint[] { subscriptionId }),
                    OnDeleteSubscriptionComplete,
                    request);

                return request;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginDeleteSubscription");
                }
            }
        }

        // Waits until the delete subscription result is complete.
        internal void EndDeleteSubscription(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndDeleteSubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                // Waits for OnDeleteSubscriptionComplete to store the per-id results.
                AsyncResultBase.WaitForComplete(result);

                DeleteSubscriptionAsyncResult request = (DeleteSubscriptionAsyncResult)result;

                // check for error.
                if (request.Results == null || request.Results.Count != 1)
                {
                    // Exactly one id was sent, so anything other than one result is reported as
                    // BadUnknownResponse.
                    throw new StatusException(StatusCodes.BadUnknownResponse);
                }

                if (StatusCode.IsBad(request.Results[0]))
                {
                    // A bad per-subscription result is thrown as ExternalStatusException carrying
                    // the server's code.
                    throw new ExternalStatusException(request.Results[0]);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndDeleteSubscription");
                }
            }
        }

        /// <summary>
        /// Removes the entry by id under m_lock; the same lock guards every m_subscriptions access
        /// in this file.
        /// </summary>
        internal void RemoveSubscription(uint subscriptionId)
        {
            lock (m_lock)
            {
                TraceBase<TraceClientModuleInfo>.Info("REMOVE SUBSCRIPTION: #{0}", subscriptionId);
                m_subscriptions.Remove(subscriptionId);
            }
        }

        /// <summary>
        /// Stores the subscription under its current SubscriptionId under m_lock, replacing any
        /// entry that already uses the same id.
        /// </summary>
        internal void AddSubscription(Subscription subscription)
        {
            lock (m_lock)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceClientModuleInfo>.Info("ADD SUBSCRIPTION: #{0}", subscription.SubscriptionId);
                }
                m_subscriptions[subscription.SubscriptionId] = subscription;
            }
        }

        /// <summary>
        /// Called when the delete subscription call completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnDeleteSubscriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnDeleteSubscriptionComplete(SessionId={0})", m_sessionId);
            }

            DeleteSubscriptionAsyncResult request = (DeleteSubscriptionAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                ResponseHeader responseHeader = request.Session.EndDeleteSubscriptions(
                    result,
                    out results,
                    out diagnosticInfos);

                // Same stale-session check: results from a replaced inner session fault the
                // request instead of being reported.
                if (request.Session != m_session)
                {
                    request.Fault(0x80B30000u);
                    return;
                }

                // Each bad result is rebuilt with its index, the diagnostic infos and the response
                // string table, so it carries the server's diagnostics; good results are left as
                // they are.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (StatusCode.IsBad(results[ii]))
                    {
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }

                request.Results = results;
                request.OperationCompleted();
                return;
            }
            catch (Exception e)
            {
                request.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnDeleteSubscriptionComplete");
                }
            }
        }

        // Sets the publishing mode
        internal IAsyncResult BeginSetPublishingMode(
            Subscription subscription,
            bool publishingEnabled,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginSetPublishingMode(SessionId={0})", m_sessionId);
            }

            try
            {
                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);

                // The request holds the desired flag, which is applied to
                // Subscription.CurrentPublishingEnabled only in EndSetPublishingMode after the
                // server accepts it.
                SetPublishingModeAsyncResult request = new SetPublishingModeAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    Subscription = subscription,
                    PublishingEnabled = publishingEnabled
                };

                // issue the request.
                request.Session.BeginSetPublishingMode(
                    requestHeader,
                    request.PublishingEnabled,
                    new UInt32Collection(new uint[] { request.Subscription.SubscriptionId }),
                    OnSetPublishingModeComplete,
                    request);

                return request;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginSetPublishingMode");
                }
            }
        }

        /// <summary>
        /// Waits until the set publishing mode result is complete.
        /// </summary>
        /// <param name="result">The result for the asynchronous operation.</param>
        internal void EndSetPublishingMode(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndSetPublishingMode(SessionId={0})", m_sessionId);
            }

            try
            {
                // Waits for the completion callback before the results are inspected.
                AsyncResultBase.WaitForComplete(result);
                SetPublishingModeAsyncResult request = (SetPublishingModeAsyncResult)result;

                // check for error.
                if (request.Results == null || request.Results.Count != 1)
                {
                    // A missing result list or a count other than one is reported as
                    // BadUnknownResponse.
                    throw new StatusException(StatusCodes.BadUnknownResponse);
                }

                if (StatusCode.IsBad(request.Results[0]))
                {
                    throw new ExternalStatusException(request.Results[0]);
                }

                // Reached only when the single result is good; on any error the local enabled flag
                // keeps its previous value.
                request.Subscription.CurrentPublishingEnabled = request.PublishingEnabled;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndSetPublishingMode");
                }
            }
        }
        #endregion
    }
}
