// The Session members that Subscription calls and no slice of Session holds
// (Begin/End ModifyMonitoredItems, DeleteMonitoredItems, SetMonitoringMode, OnCreateMonitoredItemsComplete),
// written in the style of BeginCreateMonitoredItems/EndCreateMonitoredItems and OnSetPublishingModeComplete.
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public partial class Session
    {
        /// <summary>
        /// Sends monitored-item operations to the server in batches and maps the per-item results
        /// back onto the MonitoredItem objects. Each operation keeps its whole request list, a
        /// running CurrentIndex and an accumulated Results list in an async-result object. The
        /// private Begin sends the next slice, and the completion callback appends that batch's
        /// results and then either sends the next slice or completes. If m_session no longer refers
        /// to the session captured at begin, the operation faults with BadOperationAbandoned. The
        /// public End methods wait for completion and pair each result with the monitored item at
        /// the same index.
        /// </summary>
        private void OnCreateMonitoredItemsComplete(IAsyncResult result)
        {
            CreateMonitoredItemsAsyncResult ar = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                MonitoredItemCreateResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                ResponseHeader responseHeader = ar.Session.EndCreateMonitoredItems(result, out results, out diagnosticInfos);

                if (!object.ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                ClientBase.ValidateResponse(results, ar.CurrentCreateRequests);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentCreateRequests);

                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (StatusCode.IsBad(results[ii].StatusCode))
                    {
                        results[ii].StatusCode = new StatusCode(results[ii].StatusCode, ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }

                ar.Results.AddRange(results);

                if (ar.CurrentIndex < ar.CreateRequests.Count)
                {
                    BeginCreateMonitoredItems(ar);
                    return;
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Builds one modify request per monitored item, in the order of monitoredItems.
        /// EndModifyMonitoredItems relies on that order to match results to items. The
        /// MonitoredItemId is the item's ServerHandle, and the requested parameters are the item's
        /// desired values, not its Current ones.
        /// </summary>
        internal IAsyncResult BeginModifyMonitoredItems(
            Subscription subscription,
            IList<MonitoredItem> monitoredItems,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            CheckSessionState(State.Connected);

            RequestHeader requestHeader = GetRequestHeader(settings);

            // The revised settings for the ModifyMonitoredItems operation type supply the
            // MaxOperationsPerRequest that batching uses. The timeout hint from the header built
            // here sizes the async result's own wait.
            ModifyMonitoredItemsAsyncResult ar = new ModifyMonitoredItemsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
            {
                Session = m_session,
                RequestSettings = ReviseRequestSettings(settings, OperationLimits.OperationType.ModifyMonitoredItems),
                Subscription = subscription,
                MonitoredItems = monitoredItems,
                TimestampsToReturn = timestampsToReturn,
                ModifyRequests = new List<MonitoredItemModifyRequest>(),
                CurrentModifyRequests = new MonitoredItemModifyRequestCollection(),
                Results = new List<MonitoredItemModifyResult>()
            };

            foreach (MonitoredItem monitoredItem in monitoredItems)
            {
                MonitoredItemModifyRequest request = new MonitoredItemModifyRequest
                {
                    MonitoredItemId = monitoredItem.ServerHandle,
                    RequestedParameters = new MonitoringParameters
                    {
                        ClientHandle = monitoredItem.ClientHandle,
                        DiscardOldest = monitoredItem.DiscardOldest,
                        QueueSize = monitoredItem.QueueSize,
                        SamplingInterval = monitoredItem.SamplingInterval
                    }
                };

                // A DataChangeFilter is attached only when a deadband is set or the trigger is not
                // StatusValue. For example, DeadbandType 0 with trigger StatusValue leaves Filter
                // unset, while DeadbandType 0 with trigger StatusValueTimestamp still sends a
                // filter.
                if (monitoredItem is DataMonitoredItem dataItem &&
                    (dataItem.DeadbandType != 0 || dataItem.DataChangeTrigger != DataChangeTrigger.StatusValue))
                {
                    request.RequestedParameters.Filter = new ExtensionObject(new DataChangeFilter
                    {
                        DeadbandType = (uint)dataItem.DeadbandType,
                        DeadbandValue = dataItem.Deadband,
                        Trigger = dataItem.DataChangeTrigger
                    });
                }

                ar.ModifyRequests.Add(request);
            }

            // Sends only the first batch and returns straight away. Later batches are chained from
            // OnModifyMonitoredItemsComplete, so the caller must use EndModifyMonitoredItems to
            // wait for the whole list.
            BeginModifyMonitoredItems(ar);

            return ar;
        }

        /// <summary>
        /// Blocks until every batch has finished or the operation has faulted, then applies the
        /// results. Result ii belongs to MonitoredItems[ii] because batches are sent and appended
        /// in order and each batch's count is validated against its request.
        /// </summary>
        internal List<StatusCode> EndModifyMonitoredItems(IAsyncResult result)
        {
            AsyncResultBase.WaitForComplete(result);

            ModifyMonitoredItemsAsyncResult ar = (ModifyMonitoredItemsAsyncResult)result;
            List<StatusCode> statusCodes = new List<StatusCode>();

            for (int ii = 0; ii < ar.Results.Count; ii++)
            {
                MonitoredItem monitoredItem = ar.MonitoredItems[ii];

                // Revised interval and queue size are copied only for good results. The discard
                // policy and filter settings are copied from the requested values, because the
                // response carries no revised form of them.
                if (StatusCode.IsGood(ar.Results[ii].StatusCode))
                {
                    monitoredItem.CurrentSamplingInterval = ar.Results[ii].RevisedSamplingInterval;
                    monitoredItem.CurrentQueueSize = ar.Results[ii].RevisedQueueSize;
                    monitoredItem.CurrentDiscardOldest = monitoredItem.DiscardOldest;

                    if (monitoredItem is DataMonitoredItem dataItem)
                    {
                        dataItem.CurrentDeadbandType = dataItem.DeadbandType;
                        dataItem.CurrentDeadband = dataItem.Deadband;
                        dataItem.CurrentDataChangeTrigger = dataItem.DataChangeTrigger;
                    }
                }

                // LastError and LastFilterError are set for every item, including failed ones, so
                // a failure replaces any earlier success state.
                monitoredItem.LastError = ar.Results[ii].StatusCode;
                monitoredItem.LastFilterError = ExtensionObject.GetObject<MonitoringFilterResult>(ar.Results[ii].FilterResult);

                statusCodes.Add(ar.Results[ii].StatusCode);
            }

            return statusCodes;
        }

        /// <summary>
        /// Fills CurrentModifyRequests from CurrentIndex up to MaxOperationsPerRequest entries,
        /// where 0 means no limit. For example, 250 requests with a limit of 100 go out as three
        /// calls: items 0–99, then 100–199, then 200–249.
        /// </summary>
        private void BeginModifyMonitoredItems(ModifyMonitoredItemsAsyncResult ar)
        {
            // The batch collection is reused between round trips. Without clearing it, earlier
            // requests would be resent and the response counts would no longer match the batch.
            ar.CurrentModifyRequests.Clear();

            for (int ii = ar.CurrentIndex; ii < ar.ModifyRequests.Count; ii++)
            {
                // The limit is checked before adding, so a batch holds exactly the limit and the
                // loop stops without advancing CurrentIndex past unsent items.
                if (ar.RequestSettings.MaxOperationsPerRequest != 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentModifyRequests.Count)
                {
                    break;
                }

                ar.CurrentModifyRequests.Add(ar.ModifyRequests[ii]);
                ar.CurrentIndex++;
            }

            // Calls the session captured at begin, not m_session, so the completion callback can
            // tell whether the session was replaced while the call was in flight.
            ar.Session.BeginModifyMonitoredItems(
                GetRequestHeader(ar.RequestSettings),
                ar.Subscription.SubscriptionId,
                ar.TimestampsToReturn,
                ar.CurrentModifyRequests,
                OnModifyMonitoredItemsComplete,
                ar);
        }

        /// <summary>
        /// Runs once per batch. It either chains the next batch through BeginModifyMonitoredItems
        /// or ends the operation with OperationCompleted or Fault.
        /// </summary>
        private void OnModifyMonitoredItemsComplete(IAsyncResult result)
        {
            ModifyMonitoredItemsAsyncResult ar = (ModifyMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                MonitoredItemModifyResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                ResponseHeader responseHeader = ar.Session.EndModifyMonitoredItems(result, out results, out diagnosticInfos);

                // A replaced session means these results belong to an old connection, so the whole
                // operation is abandoned rather than appending them.
                if (!object.ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Validation is against the current batch only, because the response covers only
                // the requests sent in this call.
                ClientBase.ValidateResponse(results, ar.CurrentModifyRequests);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentModifyRequests);

                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (StatusCode.IsBad(results[ii].StatusCode))
                    {
                        // Index ii is local to this batch, matching positions in this response's
                        // diagnosticInfos and string table, so a bad code gains the diagnostics
                        // the server returned for that request.
                        results[ii].StatusCode = new StatusCode(results[ii].StatusCode, ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }

                ar.Results.AddRange(results);

                // CurrentIndex was already advanced when the batch was filled, so this test alone
                // decides whether another round trip is needed.
                if (ar.CurrentIndex < ar.ModifyRequests.Count)
                {
                    BeginModifyMonitoredItems(ar);
                    return;
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // Any exception, including a validation failure, faults the whole operation, not
                // just the current batch.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Delete requests need only each item's ServerHandle, kept in the same order as
        /// monitoredItems so results line up by index.
        /// </summary>
        internal IAsyncResult BeginDeleteMonitoredItems(
            Subscription subscription,
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            CheckSessionState(State.Connected);

            RequestHeader requestHeader = GetRequestHeader(settings);

            DeleteMonitoredItemsAsyncResult ar = new DeleteMonitoredItemsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
            {
                Session = m_session,
                RequestSettings = ReviseRequestSettings(settings, OperationLimits.OperationType.DeleteMonitoredItems),
                Subscription = subscription,
                MonitoredItems = monitoredItems,
                DeleteRequests = new List<uint>(),
                CurrentDeleteRequests = new UInt32Collection(),
                Results = new List<StatusCode>()
            };

            foreach (MonitoredItem monitoredItem in monitoredItems)
            {
                ar.DeleteRequests.Add(monitoredItem.ServerHandle);
            }

            BeginDeleteMonitoredItems(ar);

            return ar;
        }

        /// <summary>
        /// Returns the accumulated statuses without changing any MonitoredItem. The caller matches
        /// each status to the item at the same index.
        /// </summary>
        internal List<StatusCode> EndDeleteMonitoredItems(IAsyncResult result)
        {
            AsyncResultBase.WaitForComplete(result);

            return ((DeleteMonitoredItemsAsyncResult)result).Results;
        }

        /// <summary>
        /// Same batching as BeginModifyMonitoredItems: up to MaxOperationsPerRequest handles from
        /// CurrentIndex, with 0 meaning all remaining handles in one call.
        /// </summary>
        private void BeginDeleteMonitoredItems(DeleteMonitoredItemsAsyncResult ar)
        {
            ar.CurrentDeleteRequests.Clear();

            for (int ii = ar.CurrentIndex; ii < ar.DeleteRequests.Count; ii++)
            {
                if (ar.RequestSettings.MaxOperationsPerRequest != 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentDeleteRequests.Count)
                {
                    break;
                }

                ar.CurrentDeleteRequests.Add(ar.DeleteRequests[ii]);
                ar.CurrentIndex++;
            }

            ar.Session.BeginDeleteMonitoredItems(
                GetRequestHeader(ar.RequestSettings),
                ar.Subscription.SubscriptionId,
                ar.CurrentDeleteRequests,
                OnDeleteMonitoredItemsComplete,
                ar);
        }

        /// <summary>
        /// Completion callback for one delete batch. It follows the same validate, annotate, append
        /// and chain sequence as the modify callback.
        /// </summary>
        private void OnDeleteMonitoredItemsComplete(IAsyncResult result)
        {
            DeleteMonitoredItemsAsyncResult ar = (DeleteMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                ResponseHeader responseHeader = ar.Session.EndDeleteMonitoredItems(result, out results, out diagnosticInfos);

                if (!object.ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                ClientBase.ValidateResponse(results, ar.CurrentDeleteRequests);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentDeleteRequests);

                for (int ii = 0; ii < results.Count; ii++)
                {
                    // The status codes are the results themselves, so bad entries are replaced in
                    // place with versions carrying the batch's diagnostics.
                    if (StatusCode.IsBad(results[ii]))
                    {
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }

                ar.Results.AddRange(results);

                if (ar.CurrentIndex < ar.DeleteRequests.Count)
                {
                    BeginDeleteMonitoredItems(ar);
                    return;
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Sends the same MonitoringMode for every listed item, identified by ServerHandle. Batches
        /// are sized by the limit revised for the ModifyMonitoredItems operation type.
        /// </summary>
        internal IAsyncResult BeginSetMonitoringMode(
            Subscription subscription,
            MonitoringMode monitoringMode,
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            CheckSessionState(State.Connected);

            RequestHeader requestHeader = GetRequestHeader(settings);

            SetMonitoringModeAsyncResult ar = new SetMonitoringModeAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
            {
                Session = m_session,
                RequestSettings = ReviseRequestSettings(settings, OperationLimits.OperationType.ModifyMonitoredItems),
                Subscription = subscription,
                MonitoringMode = monitoringMode,
                MonitoredItems = monitoredItems,
                ModifyRequests = new List<uint>(),
                CurrentModifyRequests = new UInt32Collection(),
                Results = new List<StatusCode>()
            };

            foreach (MonitoredItem monitoredItem in monitoredItems)
            {
                ar.ModifyRequests.Add(monitoredItem.ServerHandle);
            }

            BeginSetMonitoringMode(ar);

            return ar;
        }

        /// <summary>
        /// Only items whose result is good get their CurrentMonitoringMode changed. An item whose
        /// status is bad keeps its previous mode, and the returned list shows which ones failed.
        /// </summary>
        internal List<StatusCode> EndSetMonitoringMode(IAsyncResult result)
        {
            AsyncResultBase.WaitForComplete(result);

            SetMonitoringModeAsyncResult ar = (SetMonitoringModeAsyncResult)result;

            for (int ii = 0; ii < ar.Results.Count; ii++)
            {
                if (StatusCode.IsGood(ar.Results[ii]))
                {
                    ar.MonitoredItems[ii].CurrentMonitoringMode = ar.MonitoringMode;
                }
            }

            return ar.Results;
        }

        /// <summary>
        /// Fills the reused CurrentModifyRequests with the next slice of server handles, then sends
        /// it with the mode stored in the async result.
        /// </summary>
        private void BeginSetMonitoringMode(SetMonitoringModeAsyncResult ar)
        {
            ar.CurrentModifyRequests.Clear();

            for (int ii = ar.CurrentIndex; ii < ar.ModifyRequests.Count; ii++)
            {
                if (ar.RequestSettings.MaxOperationsPerRequest != 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentModifyRequests.Count)
                {
                    break;
                }

                ar.CurrentModifyRequests.Add(ar.ModifyRequests[ii]);
                ar.CurrentIndex++;
            }

            ar.Session.BeginSetMonitoringMode(
                GetRequestHeader(ar.RequestSettings),
                ar.Subscription.SubscriptionId,
                ar.MonitoringMode,
                ar.CurrentModifyRequests,
                OnSetMonitoringModeComplete,
                ar);
        }

        /// <summary>
        /// Completion callback for one monitoring-mode batch. It faults the operation if the
        /// session changed; otherwise it appends this batch's statuses and sends the next slice
        /// until all handles have been sent.
        /// </summary>
        private void OnSetMonitoringModeComplete(IAsyncResult result)
        {
            SetMonitoringModeAsyncResult ar = (SetMonitoringModeAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                ResponseHeader responseHeader = ar.Session.EndSetMonitoringMode(result, out results, out diagnosticInfos);

                if (!object.ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                ClientBase.ValidateResponse(results, ar.CurrentModifyRequests);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentModifyRequests);

                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (StatusCode.IsBad(results[ii]))
                    {
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }

                // Appending in batch order keeps Results index-aligned with MonitoredItems, which
                // EndSetMonitoringMode depends on.
                ar.Results.AddRange(results);

                if (ar.CurrentIndex < ar.ModifyRequests.Count)
                {
                    BeginSetMonitoringMode(ar);
                    return;
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }
    }
}
