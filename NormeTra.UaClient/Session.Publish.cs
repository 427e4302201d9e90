/*
 * Keeps a pool of outstanding Publish requests running for this session's subscriptions, and also
 * handles publishing-mode completions and monitored-item creation. StartPublishing works out how
 * many requests to add and calls BeginPublish for each. BeginPublish records each request in
 * m_publishRequests, attaches pending acknowledgements and sends it on m_session.
 * OnPublishComplete removes the entry and queues the response on m_publishQueue; the queue
 * callback OnProcessPublishQueue hands the response to its Subscription and may send a
 * replacement. On errors, OnPublishComplete_StatusException and SendPublishRequestRequired decide
 * whether to send again. The counters m_maxPublishCount, m_setPointPublishCount and
 * m_maxPublishDecrement, together with m_publishRequests, are shared under m_lock. Monitored items
 * are created in batches that BeginCreateMonitoredItems(ar) sends starting at ar.CurrentIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UaBase = NormeTra.UaBase;

namespace NormeTra.UaClient
{
    #region Session Class
    /// <summary>
    /// A session with a server.
    /// </summary>
    public partial class Session : System.IDisposable, IServiceClient, UaBase.IMapperContext
    {
        #region Methods

        /// <summary>
        /// Completion callback for a SetPublishingMode call. The async state carries the wrapper
        /// result, and that wrapper is either completed with the per-subscription status codes or
        /// faulted.
        /// </summary>
        private void OnSetPublishingModeComplete(IAsyncResult result)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnSetPublishingModeComplete(SessionId={0})", m_sessionId);
            }

            SetPublishingModeAsyncResult ar = (SetPublishingModeAsyncResult)result.AsyncState;

            try
            {
                UaBase.StatusCodeCollection results;
                UaBase.DiagnosticInfoCollection diagnosticInfos;

                UaBase.ResponseHeader responseHeader = ar.Session.EndSetPublishingMode(result, out results, out diagnosticInfos);

                // The response belongs to a session object that has since been replaced in
                // m_session, so it is discarded as abandoned instead of being reported as a
                // result.
                if (!object.ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(UaBase.StatusCodes.BadOperationAbandoned);
                    return;
                }

                for (int ii = 0; ii < results.Count; ii++)
                {
                    // Only bad codes are rebuilt, using their index ii, diagnosticInfos and the
                    // response string table, so each failing entry carries its own diagnostic
                    // detail.
                    if (UaBase.StatusCode.IsBad(results[ii]))
                    {
                        results[ii] = new UaBase.StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }

                ar.Results = results;
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // Any failure, including one thrown by EndSetPublishingMode, faults the wrapper so
                // that a caller waiting on it is released.
                ar.Fault(e);
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnSetPublishingModeComplete");
                }
            }
        }

        /// <summary>
        /// Tops up the number of outstanding Publish requests toward a set point and calls
        /// BeginPublish once for each missing request. A decrement left behind by
        /// BadTooManyPublishRequests lowers the ceiling first, and the ceiling is then raised by at
        /// most one per call. Example: the set point is 5, m_maxPublishCount is 100 and the
        /// decrement is 2. The ceiling becomes 5 and then 3, and the set point becomes 3. If
        /// DefaultPublishCount gives 6, the ceiling rises to 4, so 4 − 3 = 1 request is sent and
        /// the set point becomes 4.
        /// </summary>
        internal void StartPublishing()
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.StartPublishing");
            }

            try
            {
                // This is the target when no server-busy limit applies. It is replaced below by
                // the ceiling only when the ceiling is lower.
                int maxPublishRequests = DefaultPublishCount();

                int existingPublishRequests;
                lock (m_lock)
                {
                    // only recalculate the set point for the number of outstanding Publish requests after a Server busy occured           
                    if (m_maxPublishDecrement > 0)
                    {
                        // (re)start calculation of m_setPointPublishCount from old set point (if value was reset to 100)
                        if (m_maxPublishCount == 100)
                        {
                            // A ceiling of 100 is treated as a reset state, so the reduction
                            // starts from the last set point rather than from 100.
                            m_maxPublishCount = m_setPointPublishCount;
                        }
                        m_maxPublishCount -= m_maxPublishDecrement;
                        // The decrement is consumed here, so each recorded
                        // BadTooManyPublishRequests lowers the ceiling only once.
                        m_maxPublishDecrement = 0;
                        m_setPointPublishCount = m_maxPublishCount;
                    }

                    if (maxPublishRequests > m_maxPublishCount)
                    {
                        // The ceiling grows by one per call, which slowly probes whether the
                        // server now accepts more requests.
                        m_maxPublishCount++;
                        maxPublishRequests = m_maxPublishCount;
                    }

                    if (PublishRequestCount == 0)
                    {
                        // When PublishRequestCount reports zero, the set point is reset to 0 so
                        // that the loop below sends the full count.
                        m_setPointPublishCount = 0;
                    }

                    // This value is captured under the lock because the loop and the trace both
                    // need the count from before the set point is raised.
                    existingPublishRequests = m_setPointPublishCount;

                    if (maxPublishRequests > m_setPointPublishCount)
                    {
                        m_setPointPublishCount = maxPublishRequests;
                    }
                }

                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInfo)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.Info($"Send {maxPublishRequests - existingPublishRequests} PublishRequests on StartPublishing (setPoint = {existingPublishRequests}). ");
                }

                // When existingPublishRequests is already at or above the target, the loop body
                // never runs and nothing is sent.
                for (int ii = existingPublishRequests; ii < maxPublishRequests; ii++)
                {
                    BeginPublish();
                }
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.StartPublishing");
                }
            }
        }

        /// <summary>
        /// Computes the desired number of outstanding Publish requests from the subscription count.
        /// With a positive PublishPipelineDepth it adds that depth: 3 subscriptions with depth 4
        /// give 7. Otherwise it takes the smaller of double the count and the count plus 10: 3
        /// subscriptions give min(6, 13) = 6, and 20 give min(40, 30) = 30. With no subscriptions
        /// and no depth the result is 0.
        /// </summary>
        internal int DefaultPublishCount()
        {
            int defaultCount = m_subscriptions.Count;

            if (PublishPipelineDepth > 0)
            {
                defaultCount += (int)PublishPipelineDepth;
            }
            else
            {
                defaultCount = Math.Min(defaultCount * 2, (defaultCount + 10));
            }

            return defaultCount;
        }

        /// <summary>
        /// Sends one Publish request on the current session and returns its tracking result. The
        /// session must be Connected. The request is registered in m_publishRequests before it is
        /// sent, so OnPublishComplete, which removes entries by RequestId, cannot run before the
        /// entry exists.
        /// </summary>
        internal IAsyncResult BeginPublish()
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginPublish(SessionId={0})", m_sessionId);
            }

            try
            {
                CheckSessionState(State.Connected);

                // get default header.
                UaBase.RequestHeader requestHeader = GetRequestHeader(DefaultRequestSettings);

                // set a long timeout for publish operation.
                requestHeader.TimeoutHint = (uint)(PublishTimeout <= 0 ? this.SecureChannelTimeout : PublishTimeout);

                // There is no user callback or state here; completion is handled only through
                // OnPublishComplete. Acknowledgements are collected now and sent with this
                // request.
                PublishAsyncResult ar = new PublishAsyncResult(null, null, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestId = requestHeader.RequestHandle,
                    RequestSettings = DefaultRequestSettings,
                    Acknowledgements = GetAcknowledgements()
                };

                // The session check happens before registration, so a closed session throws
                // BadSessionClosed and leaves no entry in m_publishRequests.
                if (ar.Session == null)
                {
                    throw new UaBase.StatusException(UaBase.StatusCodes.BadSessionClosed);
                }

                lock (m_lock)
                {
                    m_publishRequests[ar.RequestId] = ar;
                }

                ar.Session.BeginPublish(requestHeader, ar.Acknowledgements, OnPublishComplete, ar);

                return ar;
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginPublish");
                }
            }
        }

        /// <summary>
        /// Gathers the acknowledgements of every subscription into one collection for the next
        /// Publish request. Each subscription appends its own entries, and the lock keeps
        /// m_subscriptions from changing during the loop.
        /// </summary>
        private UaBase.SubscriptionAcknowledgementCollection GetAcknowledgements()
        {
            UaBase.SubscriptionAcknowledgementCollection acknowledgementsToSend = new UaBase.SubscriptionAcknowledgementCollection();

            lock (m_lock)
            {
                foreach (Subscription subscription in m_subscriptions.Values)
                {
                    subscription.GetAcknowledgements(acknowledgementsToSend);
                }
            }

            return acknowledgementsToSend;
        }

        /// <summary>
        /// Completion callback for a Publish request. It removes the request from
        /// m_publishRequests, ends the call and queues the response for its subscription. The local
        /// sendPublish, checked in finally, decides whether to send a replacement here. On the
        /// normal path it is cleared, because the queued item carries SendPublish = true and
        /// OnProcessPublishQueue makes that decision after delivery.
        /// </summary>
        private void OnPublishComplete(IAsyncResult result)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnPublishComplete(SessionId={0})", m_sessionId);
            }

            PublishAsyncResult ar = (PublishAsyncResult)result.AsyncState;

            bool sendPublish = true;

            try
            {
                lock (m_lock)
                {
                    // The entry is removed first, so every path below, including the early
                    // returns, stops counting this request as outstanding.
                    m_publishRequests.Remove(ar.RequestId);
                }

                if (!object.ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(UaBase.StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Both early returns happen before sendPublish changes. The finally block may
                // therefore still send a replacement, subject to SendPublishRequestRequired.
                if (ar.Session.Disposed)
                {
                    ar.Fault(UaBase.StatusCodes.BadOperationAbandoned);
                    return;
                }

                uint subscriptionId;
                UaBase.UInt32Collection availableSequenceNumbers;
                bool moreNotifications;
                UaBase.NotificationMessage notificationMessage;
                UaBase.StatusCodeCollection acknowledgementResults;
                UaBase.DiagnosticInfoCollection diagnosticInfos;

                UaBase.ResponseHeader response = ar.Session.EndPublish(
                    result,
                    out subscriptionId,
                    out availableSequenceNumbers,
                    out moreNotifications,
                    out notificationMessage,
                    out acknowledgementResults,
                    out diagnosticInfos);

                Subscription subscription = null;
                lock (m_lock)
                {
                    for (int ii = 0; ii < acknowledgementResults.Count; ii++)
                    {
                        if (UaBase.StatusCode.IsBad(acknowledgementResults[ii]))
                        {
                            acknowledgementResults[ii] = new UaBase.StatusCode(acknowledgementResults[ii], ii, diagnosticInfos, response.StringTable);
                        }
                    }

                    // When the subscription is unknown, the method returns with sendPublish still
                    // true. The response is dropped, but finally keeps the pipeline going.
                    if (!m_subscriptions.TryGetValue(subscriptionId, out subscription))
                    {
                        UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=True due to missing Subscription ('{subscriptionId}', SessionId={SessionId}) - Server out of sync with Client (may be temporary).");
                        return;
                    }
                }

                QueuePublishReponse queuePublishReponse = new QueuePublishReponse()
                {
                    Subscription = subscription,
                    AvailableSequenceNumbers = availableSequenceNumbers,
                    MoreNotifications = moreNotifications,
                    NotificationMessage = notificationMessage,
                    SendPublish = sendPublish,
                };

                // Delivery to the subscription happens on the queue through OnProcessPublishQueue.
                // A failed enqueue is only traced, and sendPublish is then cleared anyway.
                UaBase.StatusCode result1 = m_publishQueue.TryEnqueue(queuePublishReponse, OnProcessPublishQueue);

                if (!result1.IsGood())
                {
                    if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeError)
                    {
                        UaBase.TraceBase<TraceClientModuleInfo>.Error(result1.Code, "Unexpected error on enqueue PublishResponse");
                    }
                }

                sendPublish = false;
            }
            catch (ObjectDisposedException)
            {
                sendPublish = false;
                UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=False due to ObjectDisposedException (SessionId={SessionId})");
            }
            catch (AggregateException e)
            {
                // The exception is flattened so that a single StatusException or
                // ObjectDisposedException wrapped at any depth is handled like its direct catch
                // below. Several inner exceptions are only traced and leave sendPublish true.
                e = e.Flatten();
                if (e.InnerExceptions != null && e.InnerExceptions.Count == 1)
                {
                    if (e.InnerExceptions[0] is UaBase.StatusException statusException)
                    {
                        if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("AggregateException containing StatusException caught on OnPublishComplete");
                        }

                        sendPublish = OnPublishComplete_StatusException(sendPublish, statusException);
                    }
                    else if (e.InnerExceptions[0] is ObjectDisposedException)
                    {
                        sendPublish = false;
                        UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=False due to ObjectDisposedException (SessionId={SessionId})");
                    }
                    else
                    {
                        if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeError)
                        {
                            UaBase.TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error for EndPublish.");
                        }
                    }
                }
                else
                {
                    if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeError)
                    {
                        UaBase.TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error for EndPublish.");
                    }
                }
            }

            catch (UaBase.StatusException e)
            {
                sendPublish = OnPublishComplete_StatusException(sendPublish, e);
            }
            // Since TransportChannel is disposed, NullReference is thrown
            catch (NullReferenceException)
            {
                sendPublish = false;
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInfo)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=False since TransportChannel is disposed (SessionId={SessionId}).");
                }
                ar.Fault(UaBase.StatusCodes.BadOperationAbandoned);
            }
            catch (Exception e)
            {
                // Unknown exceptions leave sendPublish true, so the finally block still tries to
                // replace the request.
                UaBase.TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error for EndPublish.");
            }
            finally
            {
                if (sendPublish)
                {
                    // Even when the handling above allows a resend, it is skipped if the
                    // outstanding count already meets DefaultPublishCount.
                    sendPublish = SendPublishRequestRequired();
                }

                if (sendPublish)
                {
                    try
                    {
                        // begin another publish operation.
                        BeginPublish();
                    }
                    catch (Exception e)
                    {
                        UaBase.TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error sending BeginPublish.");
                    }
                }

                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.OnPublishComplete");
                }
            }
        }

        /// <summary>
        /// Maps a status error from a Publish completion to whether another request should be sent.
        /// Channel, session and server-halt codes stop it. BadNoSubscription continues only if at
        /// least one subscription was recreated. Unknown codes keep the value passed in.
        /// </summary>
        private bool OnPublishComplete_StatusException(bool sendPublish, UaBase.StatusException e)
        {
            switch (e.StatusCode.CodeBits)
            {
                case UaBase.StatusCodes.BadServerHalted:
                case UaBase.StatusCodes.BadSecureChannelIdInvalid:
                case UaBase.StatusCodes.BadSessionIdInvalid:
                case UaBase.StatusCodes.BadSessionClosed:
                case UaBase.StatusCodes.BadSecureChannelClosed:
                    {
                        sendPublish = false;
                        UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=False due to known error ('{e.StatusCode}', SessionId={SessionId})");
                        break;
                    }
                case UaBase.StatusCodes.BadTooManyPublishRequests:
                    {
                        lock (m_lock)
                        {
                            // A resend is allowed only when this is the last request of the
                            // current set point. Example: with a set point of 5, the first four
                            // rejections raise the decrement from 0 to 4 and send nothing. The
                            // fifth rejection sees 5 == 4 + 1 and sends one, so at least one
                            // request stays outstanding.
                            sendPublish = (m_setPointPublishCount == (m_maxPublishDecrement + 1));
                        }

                        if (!sendPublish)
                        {
                            UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=False due to known error ('{e.StatusCode}', SessionId={SessionId})");
                            lock (m_lock)
                            {
                                // The accumulated decrement is applied by the next
                                // StartPublishing, which lowers m_maxPublishCount by this amount.
                                m_maxPublishDecrement++;
                            }
                        }
                        else
                        {
                            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeWarning)
                            {
                                UaBase.TraceBase<TraceClientModuleInfo>.Warning("BadTooManyPublishRequests received for all PublishRequests. Sending an additional PublishRequest.");
                            }
                        }
                        break;
                    }
                case UaBase.StatusCodes.BadNoSubscription:
                    {
                        System.Collections.Generic.List<Subscription> subscriptions = new System.Collections.Generic.List<Subscription>();
                        lock (m_lock)
                        {
                            if (m_subscriptions.Count > 0)
                            {
                                // The subscriptions are copied under the lock so that Recreate
                                // runs outside m_lock over a stable list.
                                subscriptions = new System.Collections.Generic.List<Subscription>(m_subscriptions.Values);
                            }
                        }

                        bool recreatedSubscriptions = false;
                        foreach (Subscription subscription in subscriptions)
                        {
                            // Only subscriptions whose ConnectionStatus is Error are recreated;
                            // other statuses are left as they are.
                            if (subscription.ConnectionStatus == SubscriptionConnectionStatus.Error)
                            {
                                subscription.Recreate(null);
                                recreatedSubscriptions = true;
                            }
                        }
                        if (!recreatedSubscriptions)
                        {
                            sendPublish = false;
                            UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=False due to known error ('{e.StatusCode}', SessionId={SessionId})");
                        }
                        else
                        {
                            UaBase.TraceBase<TraceClientModuleInfo>.Info("Recreated subscriptions that timed out.");
                        }
                    }
                    break;
                default:
                    {
                        UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=True due to unknown error ('{e.StatusCode}', SessionId={SessionId})");
                        break;
                    }
            }
            return sendPublish;
        }

        /// <summary>
        /// Queue callback that delivers one Publish response to its subscription and then may send
        /// a replacement request. Each step has its own try block, so an exception from
        /// PublishReceived does not stop the resend. Exceptions in either step are only traced as
        /// warnings.
        /// </summary>
        private void OnProcessPublishQueue(QueuePublishReponse item)
        {
            try
            {
                item.Subscription.PublishReceived(
                    item.AvailableSequenceNumbers,
                    item.MoreNotifications,
                    item.NotificationMessage);
            }
            catch (Exception e) { UaBase.TraceBase<TraceClientModuleInfo>.Warning(e, "Error calling PublishReceived on Subscription {0}.", item.Subscription.SubscriptionId); }

            try
            {
                // SendPublish is set to true when the item is queued. The resend therefore depends
                // on whether the outstanding count is below DefaultPublishCount.
                if (item.SendPublish && SendPublishRequestRequired())
                {
                    BeginPublish();
                }
            }
            catch (Exception e) { UaBase.TraceBase<TraceClientModuleInfo>.Warning(e, "Error calling BeginPublish on Subscription {0}.", item.Subscription.SubscriptionId); }
        }

        /// <summary>
        /// Returns false when the number of outstanding requests already reaches
        /// DefaultPublishCount, and in that case lowers the set point by one. Example: with 3
        /// subscriptions and no pipeline depth the limit is 6, so 6 outstanding requests give false
        /// and 5 give true.
        /// </summary>
        private bool SendPublishRequestRequired()
        {
            lock (m_lock)
            {
                int maxPublishRequests = DefaultPublishCount();

                if (m_publishRequests.Count >= maxPublishRequests)
                {
                    m_setPointPublishCount--;
                    UaBase.TraceBase<TraceClientModuleInfo>.Info($"SendPublish=False because there are too many requests outstanding. SessionId={SessionId}, MaxPublishCount={maxPublishRequests}, RequestCount={m_publishRequests.Count}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Completion callback for deleting a subscription. It ends the call, and any exception is
        /// only traced, so the caller gets no result.
        /// </summary>
        private void OnDeleteExtraSubscription(IAsyncResult result)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnDeleteExtraSubscription");
            }

            try
            {
                EndDeleteSubscription(result);
            }

            catch (Exception e)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error deleting extra subscription.");
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnDeleteExtraSubscription");
                }
            }
        }

        /// <summary>
        /// Builds one create request per monitored item and starts the first batch; batching
        /// follows settings revised for CreateMonitoredItems. The returned result collects every
        /// batch's results in Results, which EndCreateMonitoredItems matches to monitoredItems by
        /// index.
        /// </summary>
        internal IAsyncResult BeginCreateMonitoredItems(
            Subscription subscription,
            System.Collections.Generic.IList<MonitoredItem> monitoredItems,
            UaBase.TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginCreateMonitoredItems(Count={0}, SessionId={1})", monitoredItems.Count, m_sessionId);
            }

            try
            {
                CheckSessionState(State.Connected);

                UaBase.RequestHeader requestHeader = GetRequestHeader(settings);

                CreateMonitoredItemsAsyncResult ar = new CreateMonitoredItemsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = ReviseRequestSettings(settings, OperationLimits.OperationType.CreateMonitoredItems),
                    Subscription = subscription,
                    MonitoredItems = monitoredItems,
                    TimestampsToReturn = timestampsToReturn,
                    CreateRequests = new UaBase.MonitoredItemCreateRequestCollection(),
                    CurrentCreateRequests = new UaBase.MonitoredItemCreateRequestCollection(),
                    Results = new System.Collections.Generic.List<UaBase.MonitoredItemCreateResult>()
                };

                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    UaBase.MonitoredItemCreateRequest request = new UaBase.MonitoredItemCreateRequest
                    {
                        MonitoringMode = monitoredItem.MonitoringMode,
                        ItemToMonitor = new UaBase.ReadValueId
                        {
                            NodeId = monitoredItem.NodeId,
                            AttributeId = monitoredItem.AttributeId
                        },
                        RequestedParameters = new UaBase.MonitoringParameters
                        {
                            ClientHandle = monitoredItem.ClientHandle,
                            DiscardOldest = monitoredItem.DiscardOldest,
                            QueueSize = monitoredItem.QueueSize,
                            SamplingInterval = monitoredItem.SamplingInterval
                        }
                    };

                    if (monitoredItem is DataMonitoredItem dataItem)
                    {
                        request.ItemToMonitor.IndexRange = dataItem.IndexRange;
                        request.ItemToMonitor.DataEncoding = dataItem.DataEncoding;

                        // A DataChangeFilter is attached only when the deadband type is nonzero or
                        // the trigger differs from StatusValue. Otherwise the request carries no
                        // filter.
                        if (dataItem.DeadbandType != 0 || dataItem.DataChangeTrigger != UaBase.DataChangeTrigger.StatusValue)
                        {
                            UaBase.DataChangeFilter filter = new UaBase.DataChangeFilter
                            {
                                DeadbandType = (uint)dataItem.DeadbandType,
                                DeadbandValue = dataItem.Deadband,
                                Trigger = dataItem.DataChangeTrigger
                            };

                            request.RequestedParameters.Filter = new UaBase.ExtensionObject(filter);
                        }
                    }

                    // This check is independent of the data-item branch. An event item gets an
                    // EventFilter built from copies of its select and where clauses.
                    if (monitoredItem is EventMonitoredItem eventItem)
                    {
                        UaBase.EventFilter filter = new UaBase.EventFilter();
                        filter.SelectClauses.AddRange(eventItem.Filter.SelectClauses);
                        filter.WhereClause.Elements.AddRange(eventItem.Filter.WhereClauses);
                        request.RequestedParameters.Filter = new UaBase.ExtensionObject(filter);
                    }

                    ar.CreateRequests.Add(request);
                }

                BeginCreateMonitoredItems(ar);

                return ar;
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginCreateMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Blocks until all batches have finished, then writes the outcome back onto each
        /// MonitoredItem in the order they were passed in. The index ii is used for both ar.Results
        /// and ar.MonitoredItems, so it relies on results arriving in item order. Returns one
        /// status code per result.
        /// </summary>
        internal System.Collections.Generic.List<UaBase.StatusCode> EndCreateMonitoredItems(IAsyncResult result)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndCreateMonitoredItems(SessionId={0})", m_sessionId);
            }

            try
            {
                UaBase.AsyncResultBase.WaitForComplete(result);

                CreateMonitoredItemsAsyncResult ar = (CreateMonitoredItemsAsyncResult)result;

                System.Collections.Generic.List<UaBase.StatusCode> statusCodes = new System.Collections.Generic.List<UaBase.StatusCode>();

                for (int ii = 0; ii < ar.Results.Count; ii++)
                {
                    MonitoredItem monitoredItem = ar.MonitoredItems[ii];

                    // Only successful items take the server handle and the revised values. The
                    // requested values that the server does not revise are copied into the Current
                    // fields as they are.
                    if (UaBase.StatusCode.IsGood(ar.Results[ii].StatusCode))
                    {
                        monitoredItem.ServerHandle = ar.Results[ii].MonitoredItemId;
                        monitoredItem.CurrentSamplingInterval = ar.Results[ii].RevisedSamplingInterval;
                        monitoredItem.CurrentQueueSize = ar.Results[ii].RevisedQueueSize;
                        monitoredItem.CurrentDiscardOldest = monitoredItem.DiscardOldest;
                        monitoredItem.CurrentMonitoringMode = monitoredItem.MonitoringMode;

                        if (monitoredItem is DataMonitoredItem dataItem)
                        {
                            dataItem.CurrentDeadbandType = dataItem.DeadbandType;
                            dataItem.CurrentDeadband = dataItem.Deadband;
                            dataItem.CurrentDataChangeTrigger = dataItem.DataChangeTrigger;
                        }
                    }

                    // LastError and LastFilterError are set for every item, good or bad, so a
                    // later success clears an earlier error.
                    monitoredItem.LastError = ar.Results[ii].StatusCode;
                    monitoredItem.LastFilterError = UaBase.ExtensionObject.GetObject<UaBase.MonitoringFilterResult>(ar.Results[ii].FilterResult);

                    statusCodes.Add(ar.Results[ii].StatusCode);
                }

                return statusCodes;
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndCreateMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Sends the next batch of create requests, starting at ar.CurrentIndex and advancing it
        /// past the items taken. A MaxOperationsPerRequest of 0 means no limit. Example: with 250
        /// requests and a limit of 100, the first call sends items 0–99 and leaves CurrentIndex at
        /// 100. Later calls send 100–199 and then 200–249.
        /// </summary>
        private void BeginCreateMonitoredItems(CreateMonitoredItemsAsyncResult ar)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginCreateMonitoredItems(SessionId={0})", m_sessionId);
            }
            try
            {
                // CurrentCreateRequests is reused across batches, so it is cleared first to hold
                // only this batch.
                ar.CurrentCreateRequests.Clear();
                for (int ii = ar.CurrentIndex; ii < ar.CreateRequests.Count; ii++)
                {
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0)
                    {
                        if (ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentCreateRequests.Count)
                        {
                            break;
                        }
                    }
                    ar.CurrentCreateRequests.Add(ar.CreateRequests[ii]);
                    ar.CurrentIndex++;
                }
                UaBase.RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.Data("-- Create {0} monitored items [{1} - {2}]",
                        ar.CurrentCreateRequests.Count, ar.CurrentIndex - ar.CurrentCreateRequests.Count, ar.CurrentIndex - 1);
                }
                // The same ar is passed as the async state, so the completion callback sees
                // CurrentIndex and can continue with the remaining batches.
                ar.Session.BeginCreateMonitoredItems(
                    requestHeader,
                    ar.Subscription.SubscriptionId,
                    ar.TimestampsToReturn,
                    ar.CurrentCreateRequests,
                    OnCreateMonitoredItemsComplete,
                    ar);
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginCreateMonitoredItems");
                }
            }
        }

        #endregion
    }
    #endregion
}
