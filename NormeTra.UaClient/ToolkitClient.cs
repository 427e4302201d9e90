/*
 * Batches requests to watch single node attributes into one shared subscription on a session, and
 * hands every value to the caller's callback through a synchronization context. Subscribe and
 * disposing the returned handle only queue work under a lock and rearm a one-shot timer. When the
 * timer fires, the queues are swapped out and processed on a background task, with a semaphore
 * letting one pass run at a time. A pass creates the subscription on first use, reads initial
 * values, and creates or deletes monitored items. Expected failures put the work back with a
 * five-second delay. Later server data changes arrive through DataChanged and are routed through
 * each item's UserData callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    internal class ToolkitClient : IServiceClient
    {
        #region Private Fields
        private readonly Session m_session;
        private readonly ToolkitClientSettings m_settings;
        private readonly SynchronizationContext m_synchronizationContext;
        private readonly Subscription m_subscription;
        /// <summary>
        /// Read and set only inside the m_gate section, and set only after CreateAsync succeeds, so
        /// a failed creation is retried on the next pass.
        /// </summary>
        private bool m_isSubscriptionCreated;
        /// <summary>
        /// Guards the three pending lists and m_timer; it is held only briefly and never across an
        /// await.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Count of one: only one UpdateSubscriptionAsync pass touches the subscription at a time.
        /// </summary>
        private readonly SemaphoreSlim m_gate = new SemaphoreSlim(1);
        private List<DataSubscriptionItem> m_itemsToSubscribe;
        private List<DataSubscriptionItem> m_itemsToUnsubscribe;
        /// <summary>
        /// Monitored items from a failed CreateMonitoredItems call, queued for a raw
        /// DeleteMonitoredItems request on a later pass.
        /// </summary>
        private List<MonitoredItem> m_itemsToDelete;
        /// <summary>
        /// Debounce delay: each new request pushes the timer back, so calls arriving within 5 ms of
        /// each other end up in one batch.
        /// </summary>
        private readonly int m_delay = 5; //ms
        /// <summary>
        /// Retry delay used by ReAddItems after a pass fails.
        /// </summary>
        private readonly int m_longDelay = 5000; //ms
        /// <summary>
        /// One-shot timer; null when no pass is pending, and reset to null when it fires.
        /// </summary>
        private Timer m_timer;
        #endregion

        #region Constructors
        public ToolkitClient(
            Session session,
            ToolkitClientSettings settings,
            SynchronizationContext synchronizationContext)
        {
            m_session = session;
            m_settings = settings;
            // The subscription exists only locally until the first pass calls CreateAsync. With a
            // PreferredSamplingInterval of 500 ms, for example, the publishing interval is 250 ms.
            m_subscription = new Subscription(m_session)
            {
                PublishingInterval = m_settings.PreferredSamplingInterval * 0.5,
                MaxKeepAliveTime = 10000,
                Lifetime = settings.Lifetime,
                MaxNotificationsPerPublish = 10000
            };
            m_subscription.DataChanged += OnSubscriptionDataChanged;
            m_isSubscriptionCreated = false;
            m_synchronizationContext = synchronizationContext;
            m_itemsToSubscribe = new List<DataSubscriptionItem>();
            m_itemsToUnsubscribe = new List<DataSubscriptionItem>();
            m_itemsToDelete = new List<MonitoredItem>();
            m_timer = null;
        }
        #endregion

        #region Public Properties
        public IList<string> NamespaceUris => m_session.NamespaceUris;
        #endregion

        #region Public Methods
        public RequestSettings DefaultRequestSettings => m_session.DefaultRequestSettings;

        public TimestampsToReturn DefaultTimestampToReturn => m_session.DefaultTimestampToReturn;

        /// <summary>
        /// Sends nothing to the server; the item is queued and returned as the handle, and
        /// disposing it unsubscribes. The callback first gets the value read in the pass, then
        /// later data changes.
        /// </summary>
        public IDisposable Subscribe(
            NodeId nodeId,
            uint attributeId,
            Action<DataValue> callback)
        {

            var item = new DataSubscriptionItem(this)
            {
                NodeId = nodeId,
                AttributeId = attributeId,
                Callback = callback
            };

            lock (m_lock)
            {
                m_itemsToSubscribe.Add(item);

                // A pending timer is pushed back to 5 ms instead of a second timer being started,
                // so at most one timer exists.
                if (m_timer != null)
                {
                    m_timer.Change(m_delay, Timeout.Infinite);
                }
                else
                {
                    m_timer = new Timer(OnSubscribeTimer, null, m_delay, Timeout.Infinite);
                }
            }

            return item;
        }
        #endregion

        #region Private Methods
        private void Unsubscribe(DataSubscriptionItem item)
        {
            lock (m_lock)
            {
                // An item still waiting to be subscribed is just dropped, and no server call is
                // needed.
                var wasInSubscribeQueue = m_itemsToSubscribe.Remove(item);

                if (wasInSubscribeQueue)
                {
                    return;
                }

                m_itemsToUnsubscribe.Add(item);

                if (m_timer != null)
                {
                    m_timer.Change(m_delay, Timeout.Infinite);
                }
                else
                {
                    m_timer = new Timer(OnSubscribeTimer, null, m_delay, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Puts a failed batch back into the pending lists. Any pending timer, even a short one, is
        /// reset to 5000 ms, though a later Subscribe or Unsubscribe shortens it back to 5 ms.
        /// </summary>
        private void ReAddItems(
            IList<DataSubscriptionItem> itemsToAdd,
            IList<DataSubscriptionItem> itemsToRemove,
            List<MonitoredItem> createMonitoredItems)
        {
            lock (m_lock)
            {
                if (itemsToAdd != null)
                {
                    m_itemsToSubscribe.AddRange(itemsToAdd);
                }

                if (itemsToRemove != null)
                {
                    m_itemsToUnsubscribe.AddRange(itemsToRemove);
                }

                if (createMonitoredItems != null)
                {
                    m_itemsToDelete.AddRange(createMonitoredItems);
                }

                if (m_timer != null)
                {
                    m_timer.Change(m_longDelay, Timeout.Infinite);
                }
                else
                {
                    m_timer = new Timer(OnSubscribeTimer, null, m_longDelay, Timeout.Infinite);
                }
            }
        }

        private void OnSubscribeTimer(object state)
        {
            List<DataSubscriptionItem> itemsToSubscribe;
            List<DataSubscriptionItem> itemsToUnsubscribe;
            List<MonitoredItem> itemsToDelete;

            lock (m_lock)
            {
                // Swapping in fresh lists lets new requests collect while this batch runs, and
                // nulling m_timer makes the next request start a new timer.
                itemsToSubscribe = m_itemsToSubscribe;
                m_itemsToSubscribe = new List<DataSubscriptionItem>();
                itemsToUnsubscribe = m_itemsToUnsubscribe;
                m_itemsToUnsubscribe = new List<DataSubscriptionItem>();
                itemsToDelete = m_itemsToDelete;
                m_itemsToDelete = new List<MonitoredItem>();

                // clear the timer
                m_timer = null;
            }

            // Leaves the timer callback at once; UpdateSubscriptionAsync catches its own
            // exceptions.
            Task.Run(() =>
            {
                return UpdateSubscriptionAsync(itemsToSubscribe, itemsToUnsubscribe, itemsToDelete);
            });
        }

        /// <summary>
        /// Steps run in order: create the subscription, add items, remove items, then delete
        /// leftovers. The first expected failure requeues the unfinished work and ends the pass.
        /// </summary>
        private async Task UpdateSubscriptionAsync(
            IList<DataSubscriptionItem> itemsToAdd,
            IList<DataSubscriptionItem> itemsToRemove,
            List<MonitoredItem> itemsToDelete)
        {
            await m_gate.WaitAsync().ConfigureAwait(false);

            try
            {
                if (!m_isSubscriptionCreated)
                {
                    try
                    {
                        await m_subscription.CreateAsync(null).ConfigureAwait(false);
                        m_isSubscriptionCreated = true;
                    }
                    catch (Exception exception) when (IsExpectedException(exception))
                    {
                        ReAddItems(itemsToAdd, itemsToRemove, null);
                        return;
                    }
                }

                var createMonitoredItems = new List<MonitoredItem>();

                if (itemsToAdd.Count > 0)
                {
                    // One ReadValueId per item in the same order, so currentValues[i] belongs to
                    // itemsToAdd[i].
                    var nodesToRead = itemsToAdd.Select(
                        c => new ReadValueId
                        {
                            NodeId = c.NodeId,
                            AttributeId = c.AttributeId
                        })
                        .ToList();

                    List<DataValue> currentValues;

                    try
                    {
                        currentValues = await ServiceClient.ReadAsync(m_session, nodesToRead).ConfigureAwait(false);
                    }
                    catch (Exception exception) when (IsExpectedException(exception))
                    {
                        // network exceptions
                        ReAddItems(itemsToAdd, itemsToRemove, null);
                        return;
                    }

                    // Initial values are handed to the callbacks asynchronously on the
                    // synchronization context, not on this task.
                    m_synchronizationContext.Post(_ =>
                    {
                        for (int i = 0; i < itemsToAdd.Count; i++)
                        {
                            itemsToAdd[i].Callback(currentValues[i]);
                        }
                    }, null);

                    foreach (DataSubscriptionItem item in itemsToAdd)
                    {
                        // UserData carries the callback that OnSubscriptionDataChanged reads back.
                        // item.MonitoredItem is kept so a later Unsubscribe can delete it.
                        var monitoredItem = new DataMonitoredItem(item.NodeId, item.AttributeId)
                        {
                            SamplingInterval = m_settings.PreferredSamplingInterval,
                            MonitoringMode = MonitoringMode.Reporting,
                            UserData = item.Callback
                        };
                        item.MonitoredItem = monitoredItem;
                        createMonitoredItems.Add(monitoredItem);
                    }

                    List<StatusCode> results;

                    try
                    {
                        // Only socket and status exceptions are caught here. Anything else reaches
                        // the outer catch, which drops the batch.
                        results = await m_subscription.CreateMonitoredItemsAsync(createMonitoredItems, null).ConfigureAwait(false);
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                        // The items are re-added and get new monitored items on the retry. The
                        // monitored items built in this pass are queued for deletion.
                        ReAddItems(itemsToAdd, itemsToRemove, createMonitoredItems);
                        return;
                    }
                    catch (NormeTra.UaBase.StatusException)
                    {
                        ReAddItems(itemsToAdd, itemsToRemove, createMonitoredItems);
                        return;
                    }

                    // Results match itemsToAdd by index. For example, [Good, Bad] invokes only the
                    // second callback, with a DataValue carrying just that status. Failed items
                    // are not retried.
                    if (results.Any(r => r.IsBad()))
                    {
                        m_synchronizationContext.Post(_ =>
                        {
                            for (int i = 0; i < itemsToAdd.Count; i++)
                            {
                                var statusCode = results[i];

                                if (statusCode.IsBad())
                                {
                                    itemsToAdd[i].Callback(new DataValue { StatusCode = statusCode });
                                }
                            }
                        }, null);
                    }
                }

                if (itemsToRemove.Count > 0)
                {
                    var monitoredItemsToRemove = itemsToRemove
                        .Select(
                            c => c.MonitoredItem
                        )
                        .ToList();

                    try
                    {
                        // On failure, this pass's removals and pending deletions are requeued.
                        await m_subscription.DeleteMonitoredItemsAsync(monitoredItemsToRemove, null).ConfigureAwait(false);
                    }
                    catch (Exception exception) when (IsExpectedException(exception))
                    {
                        ReAddItems(null, itemsToRemove, itemsToDelete);
                        return;
                    }
                }

                if (itemsToDelete.Count > 0)
                {
                    // Sent straight through the session using the items' ClientHandle values and
                    // the current SubscriptionId.
                    var request = new DeleteMonitoredItemsRequest()
                    {
                        MonitoredItemIds = itemsToDelete.Select(m => m.ClientHandle).ToArray(),
                        SubscriptionId = m_subscription.SubscriptionId
                    };

                    try
                    {
                        await ((IServiceClient)m_session).RequestAsync(
                            request,
                            CancellationToken.None)
                            .ConfigureAwait(false);
                    }
                    catch (Exception exception) when (IsExpectedException(exception))
                    {
                        ReAddItems(null, null, itemsToDelete);
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                // Released in finally, so a failed or aborted pass never blocks later passes.
                m_gate.Release();
            }
        }

        /// <summary>
        /// Returns true for StatusException, InvalidOperationException and SocketException; callers
        /// treat these as reasons to retry, and any other exception ends the pass.
        /// </summary>
        private bool IsExpectedException(Exception ex)
        {
            // any status exception indicates a service fault
            if (ex is StatusException)
            {
                return true;
            }

            if (ex is InvalidOperationException)
            {
                return true;
            }

            // no network connection
            if (ex is System.Net.Sockets.SocketException)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hands the whole batch of changes to the synchronization context at once. Changes whose
        /// monitored item has no Action&lt;DataValue&gt; in UserData are skipped.
        /// </summary>
        private void OnSubscriptionDataChanged(Subscription subscription, DataChangedEventArgs e)
        {
            m_synchronizationContext.Post(_ =>
            {
                foreach (var item in e.DataChanges)
                {
                    var callback = item.MonitoredItem.UserData as Action<DataValue>;

                    if (callback != null)
                    {
                        callback(item.Value);
                    }
                }
            }, null);
        }

        /// <summary>
        /// Handle returned by Subscribe; Dispose queues its removal through the owning client.
        /// </summary>
        private class DataSubscriptionItem : IDisposable
        {
            private readonly ToolkitClient m_client;

            public DataSubscriptionItem(ToolkitClient client)
            {
                m_client = client;
            }

            public NodeId NodeId { get; set; }

            public Action<DataValue> Callback { get; set; }

            public uint AttributeId { get; set; }

            /// <summary>
            /// Null until a pass creates the monitored item for this request.
            /// </summary>
            public MonitoredItem MonitoredItem { get; internal set; }

            public void Dispose()
            {
                m_client.Unsubscribe(this);
            }
        }
        #endregion

        /// <summary>
        /// Each IServiceClient member forwards unchanged to the session.
        /// </summary>
        string IServiceClient.ClientId => ((IServiceClient)m_session).ClientId;

        Task<IServiceResponse> IServiceClient.RequestAsync(IServiceRequest request, CancellationToken cancellationToken)
        {
            return ((IServiceClient)m_session).RequestAsync(request, cancellationToken);
        }

        RequestSettings IServiceClient.ReviseRequestSettings(RequestSettings settings, OperationLimits.OperationType serviceType)
        {
            return ((IServiceClient)m_session).ReviseRequestSettings(settings, serviceType);
        }
    }
}
