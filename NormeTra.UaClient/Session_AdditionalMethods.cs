/*
 * Runs four kinds of subscription request on the underlying service session: SetTriggering,
 * Republish, moving subscriptions over from a disconnected Session, and transferring subscription
 * ids in batches. Each public or internal Begin method first checks that the session is connected
 * and builds a request header. It then creates an async result that stores the current m_session,
 * and starts the matching call on that stored session with a private completion callback. The
 * callback ends the call and checks that m_session is still the same object. If it is, the
 * callback copies the results and completes the async result; any exception faults it instead.
 * Each End method waits for completion and returns what the callback stored. The transfer paths
 * also share m_lock and m_subscriptions with the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// A client-side instance of an OPC UA session.
    /// </summary>
    /// <remarks>
    /// A session is used by a client application to access the data exposed by a server.
    /// The <see cref="Connect"/> method must be called to access server methods.
    /// </remarks>
    public partial class Session : IServiceClient
    {
        #region SetTriggering

        /// <summary>
        /// Builds and sends a SetTriggering request for triggeringItem. The server handles of
        /// linksToAdd and linksToRemove become the add and remove id lists, and a null list is sent
        /// as an empty one. subscription and triggeringItem are dereferenced directly, so callers
        /// must pass both.
        /// </summary>
        internal IAsyncResult BeginSetTriggering(
            Subscription subscription,
            MonitoredItem triggeringItem,
            IList<MonitoredItem> linksToAdd,
            IList<MonitoredItem> linksToRemove,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginSetTriggering(SessionId={0})", m_sessionId); }

            try
            {
                // The connected-state check runs before anything is allocated or sent.
                CheckSessionState(State.Connected);

                // The header's TimeoutHint is cast to int and handed to the async result
                // constructor, so its value must fit in an int.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // Session snapshots m_session at request time. The completion callback compares
                // this snapshot with the live field to spot a session that was replaced while the
                // request was in flight. A null settings argument falls back to
                // DefaultRequestSettings.
                var ar = new SetTriggeringAsyncResult(callback,userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    Subscription = subscription,
                    AddRequests = new UInt32Collection(),
                    RemoveRequests = new UInt32Collection()
                };

                // The result lists start empty here so that OnSetTriggeringComplete can append one
                // StatusCode per link, in request order.
                ar.Result = new SetTriggeringResult()
                {
                    AddResults = new List<StatusCode>(),
                    RemoveResults = new List<StatusCode>()
                };

                // These locals alias the collections stored on ar, so the handles added below are
                // the exact lists later passed to the service call.
                var addRequests = ar.AddRequests;
                var removeRequests = ar.RemoveRequests;

                if (linksToAdd != null)
                {
                    foreach (MonitoredItem item in linksToAdd)
                    {
                        addRequests.Add(item.ServerHandle);
                    }
                }

                if (linksToRemove != null)
                {
                    foreach (MonitoredItem item in linksToRemove)
                    {
                        removeRequests.Add(item.ServerHandle);
                    }
                }

                // The request uses the subscription's current SubscriptionId and the triggering
                // item's server handle. ar travels as AsyncState so the callback can recover it.
                ar.Session.BeginSetTriggering(
                    requestHeader,
                    ar.Subscription.SubscriptionId,
                    triggeringItem.ServerHandle,
                    ar.AddRequests,
                    ar.RemoveRequests,
                    OnSetTriggeringComplete,
                    ar);

                // Returns as soon as the request is queued; the caller must hand this object to
                // EndSetTriggering to get the per-link results.
                return ar;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginSetTriggering"); }
            }
        }

        /// <summary>
        /// Blocks in WaitForComplete until OnSetTriggeringComplete completes or faults the async
        /// result, then returns the SetTriggeringResult it filled.
        /// </summary>
        internal SetTriggeringResult EndSetTriggering(IAsyncResult result)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndSetTriggering(SessionId={0})", m_sessionId); }

            try
            {
                AsyncResultBase.WaitForComplete(result);
                var ar = (SetTriggeringAsyncResult)result;
                return ar.Result;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndSetTriggering"); }
            }
        }

        /// <summary>
        /// Completion callback for BeginSetTriggering, invoked with the async result of the
        /// underlying service call.
        /// </summary>
        private void OnSetTriggeringComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnSetTriggeringComplete(SessionId={0})", m_sessionId); }

            // ar is taken from AsyncState outside the try block so that the catch handler can
            // fault it.
            var ar = (SetTriggeringAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection addResults;
                DiagnosticInfoCollection addDiagnosticInfos;
                StatusCodeCollection removeResults;
                DiagnosticInfoCollection removeDiagnosticInfos;

                // The underlying call is always ended first, even if the response turns out to be
                // stale. Any exception it throws is caught below and faults ar.
                ResponseHeader responseHeader = ar.Session.EndSetTriggering(
                    result,
                    out addResults,
                    out addDiagnosticInfos,
                    out removeResults,
                    out removeDiagnosticInfos);

                // If m_session now refers to a different object, the response belongs to the
                // replaced session. It is reported as BadOperationAbandoned instead of being
                // delivered.
                if (!ReferenceEquals(ar.Session,m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Good codes are copied unchanged. Any other code is rebuilt from the code, its
                // index ii, the diagnostics collection and the response string table, so the
                // caller receives the extra detail. For example, add results [Good, Bad] keep
                // entry 0 and rebuild entry 1 with index 1.
                for (int ii = 0; ii < addResults.Count; ii++)
                {
                    if (addResults[ii] != StatusCodes.Good)
                    {
                        addResults[ii] = new StatusCode(addResults[ii], ii, addDiagnosticInfos, responseHeader.StringTable);
                    }

                    ar.Result.AddResults.Add(addResults[ii]);
                }

                for (int ii = 0; ii < removeResults.Count; ii++)
                {
                    if (removeResults[ii] != StatusCodes.Good)
                    {
                        removeResults[ii] = new StatusCode(removeResults[ii], ii, removeDiagnosticInfos, responseHeader.StringTable);
                    }

                    ar.Result.RemoveResults.Add(removeResults[ii]);
                }

                // Marks the operation complete only after both lists are filled, so a caller
                // waiting in EndSetTriggering sees the finished result.
                ar.OperationCompleted();
            }
            catch(Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnSetTriggeringComplete"); }
            }
        }
        #endregion
        #region Republish

        /// <summary>
        /// Asks the server to resend the notification message with retransmitSequenceNumber for the
        /// given subscription. The same snapshot and timeout handling as BeginSetTriggering
        /// applies.
        /// </summary>
        internal IAsyncResult BeginRepublish(
            Subscription subscription,
            uint retransmitSequenceNumber,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginRepublish(SessionId={0})", m_sessionId); }

            try
            {
                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);

                var ar = new RepublishAsyncResult(callback,userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    Subscription = subscription
                };

                ar.Session.BeginRepublish(
                    requestHeader,
                    ar.Subscription.SubscriptionId,
                    retransmitSequenceNumber,
                    OnRepublishComplete,
                    ar);

                return ar;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginRepublish"); }
            }
        }

        /// <summary>
        /// Waits for OnRepublishComplete and returns the message it stored through the out
        /// parameter.
        /// </summary>
        internal void EndRepublish(IAsyncResult result, out NotificationMessage notificationMessage)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndRepublish(SessionId={0})", m_sessionId); }

            try
            {
                AsyncResultBase.WaitForComplete(result);

                var ar = (RepublishAsyncResult)result;
                notificationMessage = ar.NotificationMessage;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndRepublish"); }
            }
        }

        private void OnRepublishComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnRepublishComplete(SessionId={0})", m_sessionId); }

            // Retrieved before the try block so that failures inside it can fault ar.
            var ar = (RepublishAsyncResult)result.AsyncState;

            try
            {
                ar.Session.EndRepublish(result, out NotificationMessage notificationMessage);

                // A response that arrives after m_session was replaced is abandoned rather than
                // handed to the caller.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The message is stored before OperationCompleted so that EndRepublish, once
                // released, reads the filled value.
                ar.NotificationMessage = notificationMessage;
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnRepublishComplete"); }
            }
        }

        #endregion

        #region TransferFromSession

        /// <summary>
        /// Transfers the specified subscription's to new session.
        /// </summary>
        /// <param name="sourceSession">The source session.</param>
        /// <param name="sendInitialValues">if set to true the subscriptions are transferred without subscription state. If false the transfer subscriptions with subscription state if set</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public List<TransferFromSessionResult> TransferFromSession(
            Session sourceSession,
            bool sendInitialValues, 
            RequestSettings settings)
        {
            // Synchronous form: starts the transfer with no callback, then blocks in
            // EndTransferFromSession until it finishes.
            var asyncResult = BeginTransferFromSession(sourceSession, sendInitialValues, settings, null, null);
            return EndTransferFromSession(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous transfer of specifed subscriptions to a new session.
        /// </summary>
        /// <param name="sourceSession">The source session.</param>
        /// <param name="sendInitialValues">if set to true the subscriptions are transferred without subscription state. If false the transfer subscriptions with subscription state if set</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginTransferFromSession(
            Session sourceSession,
            bool sendInitialValues, 
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginTransferFromSession(SessionId={0})", m_sessionId); }

            try
            {
                // The null check comes before the state check, so a null source is rejected even
                // when this session is not connected.
                if (sourceSession == null)
                {
                    throw new ArgumentNullException(nameof(sourceSession));
                }

                CheckSessionState(State.Connected);

                // Only a source whose ConnectionStatus is Disconnected may give up its
                // subscriptions.
                if (sourceSession.ConnectionStatus != ServerConnectionStatus.Disconnected)
                {
                    throw new InvalidOperationException("Cannot transfer subscriptions from sessions that have not been disconnected.");
                }

                // get the list of subscriptions.
                var subscriptionsToTransfer = new UInt32Collection();
                var results = new List<TransferFromSessionResult>();
                List<Subscription> subscriptions;
                // Holding the source's lock, each subscription is recorded, retargeted to this
                // session and removed from the source before any request is sent. A subscription
                // whose transfer later returns a non-good status is therefore absent from both
                // sessions' m_subscriptions.
                lock (sourceSession.m_lock)
                {
                    // A copy of Values is enumerated so that entries can be removed from the
                    // source dictionary inside the loop.
                    subscriptions = new List<Subscription>(sourceSession.m_subscriptions.Values);

                    foreach (Subscription subscription in subscriptions)
                    {
                        subscriptionsToTransfer.Add(subscription.SubscriptionId);

                        // results and subscriptionsToTransfer grow together, so index ii in the
                        // server's response maps back to results[ii].
                        results.Add(
                            new TransferFromSessionResult()
                            {
                                Subscription = subscription
                            });

                        // retarget the subscription.
                        subscription.ChangeSession(this);

                        // remove the subscription from the collection.
                        sourceSession.m_subscriptions.Remove(subscription.SubscriptionId);
                    }
                }

                RequestHeader requestHeader = GetRequestHeader(settings);
                var ar = new TransferFromSessionAsyncResult(callback,userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    SourceSession = sourceSession,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    Results = results
                };

                // With no subscriptions there is nothing to send. The async result completes at
                // once with an empty list, and the source session is still recorded on it.
                if (results.Count == 0)
                {
                    ar.OperationCompleted();
                    return ar;
                }

                // The Transferring status is set outside the source lock, after all subscriptions
                // have been detached.
                foreach (Subscription subscription in subscriptions)
                {
                    subscription.UpdateStatus(SubscriptionConnectionStatus.Transferring, StatusCodes.Good);
                }

                // One request carries every id; sendInitialValues is passed through unchanged.
                ar.Session.BeginTransferSubscriptions(
                    requestHeader,
                    subscriptionsToTransfer,
                    sendInitialValues,
                    OnTransferFromSessionComplete,
                    ar);

                return ar;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginTransferFromSession"); }
            }
        }

        /// <summary>
        /// Finishes an asynchronous transfer of specifed subscriptions to a new session.
        /// </summary>
        /// <param name="result">The asynchronous result.</param>
        public List<TransferFromSessionResult> EndTransferFromSession(IAsyncResult result)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginTransferFromSession(SessionId={0})", m_sessionId); }

            try
            {
                // Waits for OnTransferFromSessionComplete, then returns the per-subscription
                // results it filled in place.
                AsyncResultBase.WaitForComplete(result);

                var ar = (TransferFromSessionAsyncResult)result;
                return ar.Results;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginTransferFromSession"); }
            }
        }

        /// <summary>
        /// Completion callback for BeginTransferFromSession; it fills each
        /// TransferFromSessionResult and registers the subscriptions that transferred.
        /// </summary>
        private void OnTransferFromSessionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferFromSessionComplete(SessionId={0})", m_sessionId); }

            var ar = (TransferFromSessionAsyncResult)result.AsyncState;

            try
            {
                TransferResultCollection transferResults = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                ar.Session.EndTransferSubscriptions(
                    result,
                    out transferResults,
                    out diagnosticInfos);
                    
                // The stale-session check follows EndTransferSubscriptions, so the service call is
                // ended either way.
                if (!ReferenceEquals(ar.Session,m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The server's results and diagnostics are checked against ar.Results before the
                // two are indexed in parallel. Any exception raised here is caught and faults ar.
                ClientBase.ValidateResponse(transferResults, ar.Results);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.Results);

                // Under this session's lock, each result gets its status and available sequence
                // numbers. For example, results [Good, Bad, Good] add two subscriptions to
                // m_subscriptions, keyed by SubscriptionId, and call StartPublishing twice. All
                // three results are still returned to the caller.
                lock (m_lock)
                {
                    for (int ii = 0; ii < transferResults.Count; ii++)
                    {
                        TransferFromSessionResult target = ar.Results[ii];
                        target.StatusCode = transferResults[ii].StatusCode;
                        target.AvailableSequenceNumbers = transferResults[ii].AvailableSequenceNumbers;

                        if (target.StatusCode.IsGood())
                        {
                            m_subscriptions[target.Subscription.SubscriptionId] = target.Subscription;
                            StartPublishing();
                        }
                    }
                }

                ar.OperationCompleted();
            }
            catch(Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferFromSessionComplete"); }
            }
        }

        #endregion

        #region TransferSubscriptions

        /// <summary>
        /// Transfers the specifed subscriptions to a session.
        /// </summary>
        /// <param name="subscriptionsToTransfer">The subscriptions to transfer.</param>
        /// <param name="sendInitialValues">if set to true the subscriptions are transferred without subscription state. If false the transfer subscriptions with subscription state if set</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public List<TransferResult> InternalTransferSubscriptions(
            IList<UInt32> subscriptionsToTransfer,
            bool sendInitialValues, 
            RequestSettings settings)
        {
            // Synchronous form of the batched transfer: begins with no callback and blocks in
            // EndInternalTransferSubscriptions.
            var asyncResult = BeginInternalTransferSubscriptions(subscriptionsToTransfer, sendInitialValues, settings, null, null);
            return EndInternalTransferSubscriptions(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous transfer of specifed subscriptions to a session.
        /// </summary>
        /// <param name="subscriptionsToTransfer">The subscriptions to transfer.</param>
        /// <param name="sendInitialValues">if set to true the subscriptions are transferred without subscription state. If false the transfer subscriptions with subscription state if set</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginInternalTransferSubscriptions(
            IList<UInt32> subscriptionsToTransfer,
            bool sendInitialValues, 
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // The count is computed null-safely here because the null check on
            // subscriptionsToTransfer only runs inside the try block below.
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginInternalTransferSubscriptions(Count={0}, SessionId={1})",
                    subscriptionsToTransfer != null ? subscriptionsToTransfer.Count : 0, 
                    m_sessionId);
            }

            try
            {
                CheckSessionState(State.Connected);
                // The state check comes before the null check in this method.
                if (subscriptionsToTransfer == null)
                {
                    throw new ArgumentNullException(nameof(subscriptionsToTransfer));
                }

                RequestHeader requestHeader = GetRequestHeader(settings);
                // CurrentSubscriptionsToTransfer is a reusable buffer that is cleared and refilled
                // for each batch. Results collects every batch's results in order.
                var ar = new TransferSubscriptionsAsyncResult(callback,userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    SendInitialValues = sendInitialValues,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    SubscriptionsToTransfer = subscriptionsToTransfer,
                    Results = new List<TransferResult>(subscriptionsToTransfer.Count),
                    CurrentSubscriptionsToTransfer = new UInt32Collection()
                };

                // Sends the first batch. Later batches are started from
                // OnTransferSubscriptionsComplete until all ids are covered.
                BeginInternalTransferSubscriptions(ar);
                return ar;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginInternalTransferSubscriptions"); }
            }
        }

        /// <summary>
        /// Finishes an asynchronous transfer of specifed subscriptions to a session.
        /// </summary>
        /// <param name="result">The result.</param>
        public List<TransferResult> EndInternalTransferSubscriptions(IAsyncResult result)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndTransferSubscriptions(SessionId={0})", m_sessionId); }

            try
            {
                // Waits until every batch has completed or one has faulted, then returns the
                // accumulated results.
                AsyncResultBase.WaitForComplete(result);
                var ar = (TransferSubscriptionsAsyncResult)result;

                return ar.Results;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndTransferSubscriptions"); }
            }
        }

        /// <summary>
        /// Builds the next batch starting at CurrentIndex and sends it. A MaxOperationsPerRequest
        /// of 0 means no limit. For example, 5 ids with a limit of 2 give batches [0,1], [2,3] and
        /// [4], leaving CurrentIndex at 2, 4 and 5. An empty id list still sends one request with
        /// no ids.
        /// </summary>
        private void BeginInternalTransferSubscriptions(TransferSubscriptionsAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginInternalTransferSubscriptions(SessionId={0})", m_sessionId); }

            try
            {
                // construct the list of subscriptions within this request.
                ar.CurrentSubscriptionsToTransfer.Clear();
                for (int ii = ar.CurrentIndex; ii < ar.SubscriptionsToTransfer.Count; ii++)
                {
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0)
                    {
                        if (ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentSubscriptionsToTransfer.Count)
                        {
                            break;
                        }
                    }

                    ar.CurrentSubscriptionsToTransfer.Add(ar.SubscriptionsToTransfer[ii]);
                    ar.CurrentIndex++;
                }

                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                // The traced range is the batch just built. For the second batch above it prints 2
                // subscriptions [2 - 3], because CurrentIndex is already 4.
                if(TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data(
                        "-- Transfer {0} subscriptions [{1} - {2}]",
                        ar.CurrentSubscriptionsToTransfer.Count, 
                        ar.CurrentIndex - ar.CurrentSubscriptionsToTransfer.Count, 
                        ar.CurrentIndex - 1);
                }

                // Each batch gets a fresh request header from the stored settings, so every
                // request carries its own timeout hint.
                ar.Session.BeginTransferSubscriptions(
                    requestHeader,
                    ar.CurrentSubscriptionsToTransfer,
                    ar.SendInitialValues,
                    OnTransferSubscriptionsComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginInternalTransferSubscriptions"); }
            }
        }

        /// <summary>
        /// Completion callback for one batch: it appends that batch's results and either finishes
        /// or sends the next batch.
        /// </summary>
        private void OnTransferSubscriptionsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferSubscriptionsComplete(SessionId={0})", m_sessionId); }

            var ar = (TransferSubscriptionsAsyncResult)result.AsyncState;

            try
            {
                TransferResultCollection transferResults = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                ResponseHeader responseHeader = ar.Session.EndTransferSubscriptions(
                    result,
                    out transferResults,
                    out diagnosticInfos);
                    
                if (!ReferenceEquals(ar.Session,m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Validation is against the current batch only, not the full list, because each
                // response covers one batch.
                ClientBase.ValidateResponse(transferResults, ar.CurrentSubscriptionsToTransfer);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentSubscriptionsToTransfer);

                // pair up the diagnostics with the results.
                if (diagnosticInfos != null && diagnosticInfos.Count == transferResults.Count)
                {
                    for (int ii = 0; ii < transferResults.Count; ii++)
                    {
                        if (diagnosticInfos[ii] != null)
                        {
                            transferResults[ii].StatusCode = new StatusCode(
                                transferResults[ii].StatusCode,
                                diagnosticInfos[ii],
                                responseHeader.StringTable);
                        }
                    }
                }

                // Results are appended in batch order, so Results[i] corresponds to
                // SubscriptionsToTransfer[i].
                for (int ii = 0; ii < transferResults.Count; ii++)
                {
                    ar.Results.Add(transferResults[ii]);
                }
                // Completes once results cover every requested id; otherwise it starts the next
                // batch from CurrentIndex. In the 5-id example, after the first response 2 < 5, so
                // the batch [2,3] is sent next.
                if (ar.Results.Count >= ar.SubscriptionsToTransfer.Count)
                {
                    ar.OperationCompleted();
                }
                else
                {
                    BeginInternalTransferSubscriptions(ar);
                }
            }
            catch(Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferSubscriptionsComplete"); }
            }
        }

        #endregion

        #region TransferSubscriptions

        /// <summary>
        /// Transfers the given subscriptions with sendInitialValues fixed to true. The async result
        /// has no callback or user data. oldNamespaceUris is kept so that subscriptions whose
        /// transfer fails can be recreated against it.
        /// </summary>
        private IAsyncResult BeginInternalTransferSubscriptions(
            RequestSettings settings, 
            List<Subscription> subscriptions,
            NamespaceTable oldNamespaceUris)
        {
            if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginInternalTransferSubscriptions(SessionId={0})", m_sessionId); }

            try
            {
                // Null and empty lists are both rejected before the connection state is checked.
                if (subscriptions == null || subscriptions.Count == 0)
                {
                    throw new ArgumentException("One or more subscriptions must be specified.", nameof(subscriptions));
                }

                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);
                var ar = new TransferSubscriptionAsyncResult(null,null, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    Subscriptions = subscriptions,
                    NamespaceUris = oldNamespaceUris
                };

                var subscriptionsToTransfer = new UInt32Collection();

                // Ids are collected in list order, so response index ii matches
                // ar.Subscriptions[ii].
                foreach (Subscription subscription in subscriptions)
                {
                    subscriptionsToTransfer.Add(subscription.SubscriptionId);
                    subscription.UpdateStatus(SubscriptionConnectionStatus.Transferring, StatusCodes.Good);
                }

                ar.Session.BeginTransferSubscriptions(
                    requestHeader,
                    subscriptionsToTransfer,
                    true,
                    OnTransferSubscriptionComplete,
                    ar);

                return ar;
            }
            finally
            {
                if(TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginInternalTransferSubscriptions"); }
            }
        }

        /// <summary>
        /// Completion callback for the private transfer above. Each subscription either adopts the
        /// transferred server state or is recreated, immediately or after a delay.
        /// </summary>
        private void OnTransferSubscriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferSubscriptionComplete(SessionId={0})", m_sessionId); }

            var ar = (TransferSubscriptionAsyncResult)result.AsyncState;

            try
            {
                // Diagnostics are discarded; only each result's status code and available sequence
                // numbers are used.
                ar.Session.EndTransferSubscriptions(result, out var transferResults, out _);

                // On a replaced session the callback returns without completing or faulting ar.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    return;
                }

                List<TransferSubscriptionData> recreateSubscriptionData = null;

                // Pairs result ii with ar.Subscriptions[ii]. A bad status leads to recreation, and
                // any other status keeps the subscription with the server's available sequence
                // numbers.
                for (int ii = 0; ii < transferResults.Count; ii++)
                {
                    if (NormeTra.UaBase.StatusCode.IsBad(transferResults[ii].StatusCode))
                    {
                        NamespaceTable oldNamespaceUris = ar.NamespaceUris;
                        // A positive ReconnectCreateSubscriptionsDelay postpones recreation and
                        // collects the work for a timer. Otherwise Recreate runs right away on
                        // this callback thread.
                        if (ReconnectCreateSubscriptionsDelay > 0)
                        {
                            if (recreateSubscriptionData == null)
                            {
                                recreateSubscriptionData = new List<TransferSubscriptionData>();
                            }

                            recreateSubscriptionData.Add(new TransferSubscriptionData()
                            {
                                Subscription = ar.Subscriptions[ii],
                                NamespaceTable = oldNamespaceUris,
                                RequestSettings = ar.RequestSettings
                            });
                            TraceBase<TraceClientModuleInfo>.Info(
                                "Subscription #{0} transfer failed with StatusCode{2}! Recreating in {1} msecs.",
                                ar.Subscriptions[ii].SubscriptionId,
                                ReconnectCreateSubscriptionsDelay,
                                transferResults[ii].StatusCode);
                        }
                        else
                        {
                            TraceBase<TraceClientModuleInfo>.Info(
                                "Subscription #{0} transfer failed failed with StatusCode{1}! Recreating.",
                                ar.Subscriptions[ii].SubscriptionId,
                                transferResults[ii].StatusCode);
                            ar.Subscriptions[ii].Recreate(oldNamespaceUris, ar.RequestSettings);
                        }
                    }
                    else
                    {
                        // Transfer keeps the existing SubscriptionId and receives the sequence
                        // numbers the server reports as still available for republishing.
                        ar.Subscriptions[ii].Transfer(ar.Subscriptions[ii].SubscriptionId, transferResults[ii].AvailableSequenceNumbers, ar.RequestSettings);
                        TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer succeeded.", ar.Subscriptions[ii].SubscriptionId);
                    }
                }

                // One one-shot timer handles every deferred subscription. It fires once after the
                // delay in milliseconds because the period is Timeout.Infinite, and the assignment
                // replaces any earlier timer reference.
                if (recreateSubscriptionData != null)
                {
                    m_recreateSubscriptionsTimer = new Timer(OnRecreateSubscriptions, recreateSubscriptionData, (int)ReconnectCreateSubscriptionsDelay, Timeout.Infinite);
                }
            }
            catch (Exception e)
            {
                // Errors are handled only while ar still refers to the current session and the
                // session is Connected; otherwise they are dropped.
                if (ReferenceEquals(ar.Session, m_session))
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error while transferring subscriptions.");

                    if (m_state == State.Connected)
                    {
                        bool fatalError = true;

                        // Cancellation does not count as fatal. For example, an AggregateException
                        // whose flattened inner list is a single TaskCanceledException is ignored,
                        // but one with two inner exceptions leads to recreation.
                        if (e is TaskCanceledException)
                        {
                            fatalError = false;
                        }
                        else if (e is AggregateException aggregateException)
                        {
                            aggregateException = aggregateException.Flatten();

                            if (aggregateException.InnerExceptions != null && aggregateException.InnerExceptions.Count == 1 &&
                                    (aggregateException.InnerExceptions[0] is TaskCanceledException))
                            {
                                fatalError = false;
                            }
                        }

                        if (fatalError)
                        {
                            // Any other failure hands the whole async result, with its
                            // subscriptions, namespace table and settings, to
                            // RecreateSubscriptions.
                            RecreateSubscriptions(ar);
                        }
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) { TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferSubscriptionComplete"); }
            }
        }


        #endregion
    }
}
