/*
 * Mirrors one server subscription on the client: requested settings beside server-revised Current
 * values, monitored items keyed by client handle with an array snapshot, a lifecycle state and
 * triggering links. Each Begin method checks the state and packs its inputs into a private
 * async-result object, which it passes to the Session call as state. The matching On...Complete
 * callback updates the local tables and calls OperationCompleted or Fault, and End waits for it.
 * PublishReceived tracks sequence numbers, queues acknowledgements for GetAcknowledgements and
 * raises events, while UpdateStatus drives a keep-alive watchdog. Recreate, Transfer and
 * Reactivate restore the subscription after connection trouble, and m_lock guards shared state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// A subscription that can be used to monitor items on the server.
    /// </summary>
    public class Subscription
    {
        #region Private Internal Types
        /// <summary>
        /// Carries the chosen request settings and the publishing values captured in BeginModify,
        /// so OnModifyComplete and OnSetPublishingModeComplete can finish the same operation
        /// without reading the caller's arguments again.
        /// </summary>
        private class ModifyAsyncResult : AsyncResultBase
        {
            public ModifyAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout) { }

            public RequestSettings RequestSettings { get; set; }
            /// <summary>
            /// True when the requested PublishingEnabled differed from the server-side
            /// CurrentPublishingEnabled at the moment BeginModify ran.
            /// </summary>
            public bool UpdatePublishingEnabled { get; set; }
            /// <summary>
            /// The requested publishing state as captured in BeginModify; OnModifyComplete sends
            /// this value, not the live property, if it issues a SetPublishingMode request.
            /// </summary>
            public bool PublishingEnabled { get; set; }
        }
        /// <summary>
        /// State for the chain of Republish calls that Transfer starts: one request is in flight at
        /// a time, and each completion moves Index forward and sends the next sequence number from
        /// AvailableSequenceNumbers.
        /// </summary>
        private class TransferCallbackData : AsyncResultBase
        {
            public TransferCallbackData(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout) { }

            public Session Session { get; set; }
            public RequestSettings RequestSettings { get; set; }
            public List<uint> AvailableSequenceNumbers { get; set; }
            /// <summary>
            /// Position of the republish in flight within AvailableSequenceNumbers; it starts at 0
            /// because Transfer sends entry 0 first, and OnRepublishAfterTransferComplete
            /// increments it after every completion.
            /// </summary>
            public int Index { get; set; }
        }
        /// <summary>
        /// Shared result type for creating, modifying and deleting items and for setting their
        /// monitoring mode; for subscription creation it also tracks the fan-out into one
        /// CreateMonitoredItems call per timestamp group.
        /// </summary>
        private class CreateMonitoredItemsAsyncResult : AsyncResultBase
        {
            public CreateMonitoredItemsAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout) { }

            public Session Session { get; set; }
            public TimestampsToReturn TimestampsToReturn { get; set; }
            public RequestSettings RequestSettings { get; set; }
            /// <summary>
            /// Item order is significant: Results[i] always refers to MonitoredItems[i], and the
            /// completion handlers pair the two lists by index.
            /// </summary>
            public IList<MonitoredItem> MonitoredItems { get; set; }
            public List<StatusCode> Results { get; set; }

            /// <summary>
            /// Set to 1, 2, 3 and so on just before each group call in OnCreateComplete; because
            /// every group shares this object, it ends up holding the number of the last call
            /// issued.
            /// </summary>
            internal int CurrentCreateMonitoredItemsCall { get; set; }
            /// <summary>
            /// One slot per expected group call, null until a group completes; completions fill the
            /// first null slot in arrival order, so the slot index does not identify which group
            /// finished.
            /// </summary>
            internal List<List<StatusCode>> CreateMonitoredItemsResults { get; set; }
            /// <summary>
            /// Number of nonempty timestamp groups found in OnCreateComplete, from 1 to 5; a value
            /// of 1 lets the completion handler skip the merge step.
            /// </summary>
            internal int ExpectedCreateMonitoredItemsCalls { get; set; }
            internal int CreateMonitoredItemsCalls { get; set; }
        }
        /// <summary>
        /// Keeps the triggering item and both link lists so OnSetTriggeringComplete can update
        /// m_links; LinksToAdd[i] matches AddResults[i] and LinksToRemove[i] matches
        /// RemoveResults[i].
        /// </summary>
        private class SetTriggeringAsyncResult : AsyncResultBase
        {
            public SetTriggeringAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout) { }

            public Session Session { get; set; }
            public RequestSettings RequestSettings { get; set; }
            public MonitoredItem TriggeringItem { get; set; }
            public IList<MonitoredItem> LinksToAdd { get; set; }
            public IList<MonitoredItem> LinksToRemove { get; set; }
            public SetTriggeringResult Result { get; set; }
        }
        /// <summary>
        /// Holds the requested sequence number for tracing and the NotificationMessage that
        /// OnRepublishComplete stores and EndRepublish returns.
        /// </summary>
        private class RepublishAsyncResult : AsyncResultBase
        {
            public RepublishAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout) { }

            public Session Session { get; set; }
            public RequestSettings RequestSettings { get; set; }
            public uint RetransmitSequenceNumber { get; set; }
            public NotificationMessage Message { get; set; }
        }
        /// <summary>
        /// Lifecycle state behind the public connection status; only UpdateStatus changes it, and
        /// CheckInState or CheckNotInState guard each service method with it.
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Deleted is 0, the default value of an enum field, so a new subscription starts in
            /// Deleted, the state BeginCreate and LoadAll require.
            /// </summary>
            Deleted = 0,
            Created = 1,
            /// <summary>
            /// Entered only when UpdateStatus receives SubscriptionConnectionStatus.Transferring;
            /// while in it, item services that require Created throw.
            /// </summary>
            Transferring = 2,
            Error = 3
        }
        /// <summary>
        /// Format tag written first by SaveAll and checked first by LoadAll before any other field
        /// is read.
        /// </summary>
        private enum SubscritionBinaryFormatVersion
        {
            Version_2_5_1 = 0,

            Version_2_5_3 = 1,

            /// <summary>
            /// Upper bound for LoadAll: a stored tag equal to or greater than this value is
            /// rejected as unsupported.
            /// </summary>
            NotReleased = 2
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the subscription with a session.
        /// </summary>
        public Subscription(Session session)
        {
            // All service calls and publishing go through this session until ChangeSession
            // replaces it.
            m_session = session;
            m_monitoredItemsByClientHandle = new Dictionary<uint, MonitoredItem>();
            m_monitoredItems = Array.Empty<MonitoredItem>();
            // Defaults: publishing on and a requested interval of 500 ms; they are only requests,
            // and the server's answer is kept in the Current properties.
            PublishingEnabled = true;
            PublishingInterval = 500;
            // The requested lifetime starts from the session's revised timeout, taken as the
            // session stands when the subscription is constructed.
            Lifetime = m_session.RevicedSessionTimeout;
            // Requested keep-alive time is half the session watchdog timeout; for example, a
            // watchdog of 10000 ms gives 5000 ms.
            MaxKeepAliveTime = m_session.WatchdogTimeout / 2d;
            // Used whenever a Begin method gets null settings; BeginDelete also sends it no matter
            // what settings it receives.
            DefaultRequestSettings = m_session.DefaultRequestSettings;
            // Reactivate reads this flag to pick the first sequence number to republish; starting
            // false means it asks for m_lastNumberInSequence + 1.
            m_lastNotificationWasKeepAlive = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the session that owns the subscription.
        /// </summary>
        /// <value>The session.</value>
        public Session Session => m_session;

        /// <summary>
        /// Gets the connection status of the subscription.
        /// </summary>
        public SubscriptionConnectionStatus ConnectionStatus { get; private set; }

        /// <summary>
        /// Gets or sets the subscription identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public uint SubscriptionId
        {
            // Plain field access with no state check; Transfer and LoadAll also write the field
            // directly.
            get => m_subscriptionId;
            set => m_subscriptionId = value;
        }

        /// <summary>
        /// Get or sets the user data associated with the subscription.
        /// </summary>
        /// <value>The user data.</value>
        public object UserData { get; set; }

        /// <summary>
        /// Gets or sets the default timestamps that should be returned when monitoring items.
        /// </summary>
        public TimestampsToReturn DefaultTimestampsToReturn { get; set; }

        /// <summary>
        /// Gets or sets the default request settings which are passed to the server during all service calls.
        /// </summary>
        public RequestSettings DefaultRequestSettings { get; set; }

        /// <summary>
        /// Gets or sets the publishing interval.
        /// </summary>
        /// <value>The prefered publishing interval in ms.</value>
        public double PublishingInterval { get; set; }

        /// <summary>
        /// Gets the current publishing interval.
        /// </summary>
        /// <value>The current publishing interval in ms.</value>
        public double CurrentPublishingInterval { get; internal set; }

        /// <summary>
        /// Gets or sets the prefered lifetime count.
        /// </summary>
        /// <value>The prefered lifetime in ms.</value>
        public double Lifetime { get; set; }

        /// <summary>
        /// Gets the current lifetime count.
        /// </summary>
        /// <value>The current lifetime in ms.</value>
        public double CurrentLifetime { get; internal set; }

        /// <summary>
        /// Gets or sets the prefered keep alive count.
        /// </summary>
        /// <value>The prefered max keep alive time in ms.</value>
        public double MaxKeepAliveTime { get; set; }

        /// <summary>
        /// Gets the current max keep alive count.
        /// </summary>
        /// <value>The current max keep alive time in ms.</value>
        public double CurrentMaxKeepAliveTime { get; internal set; }

        /// <summary>
        /// Gets or sets the prefered max notifications per publish.
        /// </summary>
        public uint MaxNotificationsPerPublish { get; set; }

        /// <summary>
        /// Gets the current current max notifications per publish.
        /// </summary>
        public uint CurrentMaxNotificationsPerPublish { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether publishing should be enabled.
        /// </summary>
        /// <value><c>true</c> if publishing enabled; otherwise, <c>false</c>.</value>
        public bool PublishingEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether the publishing is enabled on the server.
        /// </summary>
        /// <value><c>true</c> if the publishing enabled; otherwise, <c>false</c>.</value>
        public bool CurrentPublishingEnabled { get; internal set; }

        /// <summary>
        /// Gets or sets the prefered publishing priority for subscription.
        /// </summary>
        /// <value>The priority.</value>
        public byte Priority { get; set; }

        /// <summary>
        /// Gets the publishing priority for the subscription.
        /// </summary>
        /// <value>The current priority.</value>
        public byte CurrentPriority { get; internal set; }

        /// <summary>
        /// Gets the monitored items.
        /// </summary>
        /// <value>The monitored items.</value>
        public MonitoredItem[] MonitoredItems => m_monitoredItems;
        #endregion

        #region Public Methods
        /// <summary>
        /// Saves the subscription to the specified encoder.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public virtual void Save(IEncoder encoder)
        {
            // Taken so the seven settings form one consistent snapshot if Load runs on another
            // thread at the same time.
            lock (m_lock)
            {
                // Field names are written under this namespace; the matching PopNamespace must run
                // before SaveAll pushes it again for its own fields.
                encoder.PushNamespace("http://opcfoundation.org/UA/");

                // The enum is stored as its Int32 value, and Load casts it back. Load reads the
                // same seven fields in the same order, so any change here must be made there as
                // well.
                encoder.WriteInt32("DefaultTimestampsToReturn", (int)DefaultTimestampsToReturn);
                encoder.WriteDouble("PublishingInterval", PublishingInterval);
                encoder.WriteDouble("Lifetime", Lifetime);
                encoder.WriteDouble("MaxKeepAliveTime", MaxKeepAliveTime);
                encoder.WriteUInt32("MaxNotificationsPerPublish", MaxNotificationsPerPublish);
                encoder.WriteByte("Priority", Priority);
                encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);

                encoder.PopNamespace();
            }
        }

        /// <summary>
        /// Loads the subscription from the specified decoder.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public virtual void Load(IDecoder decoder)
        {
            // Held while all seven properties are replaced, so a concurrent Save sees either the
            // old or the new set, never a mix.
            lock (m_lock)
            {
                decoder.PushNamespace("http://opcfoundation.org/UA/");

                // Cast without range checking; an out-of-range integer becomes an undefined
                // TimestampsToReturn value, which OnCreateComplete's grouping switch does not
                // place in any group.
                DefaultTimestampsToReturn = (TimestampsToReturn)decoder.ReadInt32("DefaultTimestampsToReturn");
                PublishingInterval = decoder.ReadDouble("PublishingInterval");
                Lifetime = decoder.ReadDouble("Lifetime");
                MaxKeepAliveTime = decoder.ReadDouble("MaxKeepAliveTime");
                MaxNotificationsPerPublish = decoder.ReadUInt32("MaxNotificationsPerPublish");
                Priority = decoder.ReadByte("Priority");
                // Only the requested settings are restored here; the server-revised Current
                // values, the id and the items are read by LoadAll.
                PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");

                decoder.PopNamespace();
            }
        }

        /// <summary>
        /// Saves the current subscription state to the specified encoder.
        /// </summary>
        /// <remarks>
        /// This can be used to restore the subscription when reconnecting to server.
        /// </remarks>
        /// <param name="encoder">The encoder.</param>
        public virtual void SaveAll(BinaryEncoder encoder)
        {
            // write format version.
            encoder.WriteInt32("FormatVersion", (int)SubscritionBinaryFormatVersion.Version_2_5_3);

            // save subscription options.
            Save(encoder);

            // Save has already popped its namespace, so it is pushed again for the state fields
            // that follow.
            encoder.PushNamespace("http://opcfoundation.org/UA/");

            // The id and Current values are the server's last answers; LoadAll restores them as
            // they are, without contacting the server.
            encoder.WriteUInt32("SubscriptionId", SubscriptionId);
            encoder.WriteDouble("CurrentPublishingInterval", CurrentPublishingInterval);
            encoder.WriteDouble("CurrentLifetime", CurrentLifetime);
            encoder.WriteDouble("CurrentMaxKeepAliveTime", CurrentMaxKeepAliveTime);
            encoder.WriteUInt32("CurrentMaxNotificationsPerPublish", CurrentMaxNotificationsPerPublish);
            encoder.WriteByte("CurrentPriority", CurrentPriority);
            encoder.WriteBoolean("CurrentPublishingEnabled", CurrentPublishingEnabled);
            // The client-handle counter is persisted so that handles drawn after LoadAll continue
            // from the restored value.
            encoder.WriteInt32("ItemCounter", m_itemCounter);

            // internal members
            encoder.WriteInt32("Count", MonitoredItems.Length);

            // The item count is written before the pop, still under the namespace; each item then
            // writes its own fields through its SaveAll.
            encoder.PopNamespace();

            // save monitored items.
            foreach (MonitoredItem monitoredItem in this.MonitoredItems)
            {
                // A type flag precedes each item so LoadAll knows whether to construct a
                // DataMonitoredItem or an EventMonitoredItem before reading the item's fields.
                encoder.WriteBoolean("IsDataMonotiredItem", monitoredItem is DataMonitoredItem);
                monitoredItem.SaveAll(encoder);
            }
        }

        /// <summary>
        /// Loads the subscription state from the specified decoder.
        /// </summary>
        /// <remarks>
        /// This can be used to restore the subscription when reconnecting to server.
        /// </remarks>
        /// <param name="decoder">The decoder.</param>
        /// <exception cref="InvalidOperationException">If the subscription is not in the Deleted state.</exception>
        public virtual void LoadAll(BinaryDecoder decoder)
        {
            // Loading is only allowed in Deleted, so it never replaces the identity or items of a
            // subscription that is live on the server.
            CheckInState(State.Deleted);

            // verify format version.
            int formatVersion = decoder.ReadInt32("FormatVersion");

            // Worked check: the current writer stores 1, which passes both tests; a stored 0 fails
            // here as outdated, and 2 or higher fails the next test.
            if (formatVersion < (int)SubscritionBinaryFormatVersion.Version_2_5_3)
            {
                throw new ArgumentException("The format version of the saved subscription is outdated and is not backward compatible.");
            }

            if (formatVersion >= (int)SubscritionBinaryFormatVersion.NotReleased)
            {
                throw new ArgumentException("The format version of the saved subscription is not supported.");
            }

            // load subscription options.
            Load(decoder);

            // Mirrors SaveAll: the options were read by Load under its own push and pop, and the
            // state fields follow under a second push.
            decoder.PushNamespace("http://opcfoundation.org/UA/");

            SubscriptionId = decoder.ReadUInt32("SubscriptionId");
            CurrentPublishingInterval = decoder.ReadDouble("CurrentPublishingInterval");
            CurrentLifetime = decoder.ReadDouble("CurrentLifetime");
            CurrentMaxKeepAliveTime = decoder.ReadDouble("CurrentMaxKeepAliveTime");
            CurrentMaxNotificationsPerPublish = decoder.ReadUInt32("CurrentMaxNotificationsPerPublish");
            CurrentPriority = decoder.ReadByte("CurrentPriority");
            CurrentPublishingEnabled = decoder.ReadBoolean("CurrentPublishingEnabled");
            // The restored counter is the value the saved subscription had reached, so handles
            // drawn afterwards continue from there.
            m_itemCounter = decoder.ReadInt32("ItemCounter");

            // The array is sized from the stored count and filled in stream order; the dictionary
            // is filled alongside it.
            int count = decoder.ReadInt32("Count");
            m_monitoredItems = new MonitoredItem[count];

            decoder.PopNamespace();

            // load monitored items.
            for (int ii = 0; ii < count; ii++)
            {
                MonitoredItem monitoredItem;

                // The flag written by SaveAll selects the subclass; the item starts empty, and its
                // own LoadAll reads the remaining fields from the decoder.
                if (decoder.ReadBoolean("IsDataMonotiredItem"))
                {
                    monitoredItem = new DataMonitoredItem((NodeId)null);
                }
                else
                {
                    monitoredItem = new EventMonitoredItem(null);
                }

                // The array slot is set before the item loads, so the array keeps one entry per
                // stored item even when two of them share a client handle.
                m_monitoredItems[ii] = monitoredItem;

                monitoredItem.LoadAll(decoder);

                // The back-reference is set after loading, and the item is then indexed by the
                // handle it just read.
                monitoredItem.Subscription = this;
                // The indexer overwrites on a duplicate handle, so the dictionary keeps the last
                // item loaded with that handle.
                m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
            }
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Occurs when the subscription receives a data change notification.
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        /// <summary>
        /// Occurs when the subscription receives events.
        /// </summary>
        public event NewEventsEventHandler NewEvents;

        /// <summary>
        /// Occurs when a status change occurs.
        /// </summary>
        public event SubscriptionStatusChangedEventHandler StatusChanged;

        /// <summary>
        /// Occurs when a notification message is received.
        /// </summary>
        public event NotificationMessageReceivedEventHandler NotificationMessageReceived;

        /// <summary>
        /// Raised when a missing sequence number is detected.
        /// </summary>
        public event MissingSequenceNumberEventHandler MissingSequenceNumber;

        /// <summary>
        /// Raised when the subscription is successully recreated.
        /// </summary>
        public event SubscriptionRecreatedEventHandler Recreated;
        #endregion

        #region Public Methods - Subscription Services
        /// <summary>
        /// Sends a <see cref="UaService.CreateSubscription">CreateSubscription</see> request to the server.
        /// </summary>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public void Create()
        {
            // Synchronous form: BeginCreate with default settings and no callback, then EndCreate
            // blocks until the subscription and any pending items are created, or rethrows the
            // fault.
            var result = BeginCreate(null, null, null);
            EndCreate(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.CreateSubscription">CreateSubscription</see> request to the server.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public void Create(RequestSettings settings)
        {
            // Same as Create() but with explicit settings; null settings again fall back to
            // DefaultRequestSettings inside BeginCreate.
            var result = BeginCreate(settings, null, null);
            EndCreate(result);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to create the subscription.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <exception cref="InvalidOperationException">Issued when the Subscription object is not in the deleted state.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginCreate(RequestSettings settings, AsyncCallback callback, object userData)
        {
            // Each trace call is guarded by its level flag, so argument formatting is skipped when
            // that level is off; the same pattern repeats throughout the class.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginCreate(SessionId={0})", m_session?.SessionId);
            }

            try
            {
                // Inside the try so that a call in the wrong state is logged as a warning by the
                // outer catch before the InvalidOperationException is rethrown.
                CheckInState(State.Deleted);

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   Lifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   MaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   MaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   Priority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   UserData = {0}", UserData);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // Every item already known locally, such as items added while Deleted or items
                // kept from before a recreate, is taken out of the table so it can be created
                // again on the server once the subscription exists.
                List<MonitoredItem> monitoredItemsToAdd = new List<MonitoredItem>();

                lock (m_lock)
                {
                    monitoredItemsToAdd.AddRange(m_monitoredItemsByClientHandle.Values);
                    // The table and the array are emptied; BeginCreateMonitoredItems, called from
                    // OnCreateComplete, registers the items again under fresh client handles.
                    m_monitoredItemsByClientHandle.Clear();
                    m_monitoredItems = Array.Empty<MonitoredItem>();
                }

                // Timeout 0 is passed to AsyncResultBase as given. AsyncState is the caller's
                // userData, which is how OnRecreateComplete gets its event arguments back from
                // this result.
                var result = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    MonitoredItems = monitoredItemsToAdd,
                    AsyncState = userData
                };

                try
                {
                    // The result object is the state of the session call, so OnCreateComplete can
                    // read it back from the session's IAsyncResult.AsyncState.
                    m_session.BeginCreateSubscription(this, result.RequestSettings, OnCreateComplete, result);
                }
                catch
                {
                    // When the session call throws synchronously, the removed items are put back
                    // under their old handles, so a failed attempt does not lose the item list.
                    lock (m_lock)
                    {
                        foreach (MonitoredItem monitoredItem in monitoredItemsToAdd)
                        {
                            m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
                        }
                        // The snapshot is rebuilt from the dictionary, so its order follows
                        // dictionary enumeration rather than the original array order.
                        m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                    }

                    // Rethrown to the outer catch, which logs a warning and rethrows again to the
                    // caller.
                    throw;
                }

                return result;
            }
            catch (Exception e)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Exception on Subscription.BeginCreate");
                }

                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginCreate");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server the create the subscription.
        /// </summary>
        public void EndCreate(IAsyncResult result)
        {
            // Only waits; subscription state and items are updated by OnCreateComplete and the
            // item callbacks, not here.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndCreate(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);
            }
            catch (Exception e)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Exception on Subscription.EndCreate");
                }

                // WaitForComplete rethrows the fault stored by Fault in a callback, so errors from
                // the server side also surface here.
                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndCreate");
                }
            }
        }

        /// <summary>
        /// Called when create operation completes.
        /// </summary>
        private void OnCreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnCreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            // The session's result carries the CreateMonitoredItemsAsyncResult built in
            // BeginCreate as its state.
            var asyncResult = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // Throws if the server rejected the request; the catch then faults the pending
                // operation, and the items removed in BeginCreate stay out of the table.
                m_session.EndCreateSubscription(result);

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   SubscriptionId = {0}", SubscriptionId);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentPublishingInterval = {0}", CurrentPublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentLifetime = {0}", CurrentLifetime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentMaxKeepAliveTime = {0}", CurrentMaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentMaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentPriority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentPublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // Must come before the item calls below: it moves m_state to Created, which
                // BeginCreateMonitoredItems checks, and starts the watchdog timer.
                UpdateStatus(SubscriptionConnectionStatus.Created, StatusCodes.Good);

                // Publishing starts even before the items exist, so keep-alives arrive while the
                // item requests are still outstanding.
                m_session.StartPublishing();

                // Items are grouped because one CreateMonitoredItems request carries one
                // TimestampsToReturn value for all of its items.
                if (asyncResult.MonitoredItems.Count > 0)
                {
                    // group by timestamps monitored items to ensure monitored items are created only by using monitored items with corresponding TimestampsToReturn value
                    List<MonitoredItem> monitoredItemsToNeither = new List<MonitoredItem>();
                    List<MonitoredItem> monitoredItemsToBothTimestamps = new List<MonitoredItem>();
                    List<MonitoredItem> monitoredItemsToServerTimestamps = new List<MonitoredItem>();
                    List<MonitoredItem> monitoredItemsToSourceTimestamps = new List<MonitoredItem>();
                    List<MonitoredItem> monitoredItemsDefaultTimestamps = new List<MonitoredItem>();
                    foreach (var monitoredItem in asyncResult.MonitoredItems)
                    {
                        // Items still at Invalid go into the default group, which is sent with
                        // asyncResult.TimestampsToReturn; BeginCreate never assigns that field, so
                        // it holds the type's default value.
                        switch (monitoredItem.TimestampsToReturn)
                        {
                            case TimestampsToReturn.Neither:
                                monitoredItemsToNeither.Add(monitoredItem);
                                break;
                            case TimestampsToReturn.Both:
                                monitoredItemsToBothTimestamps.Add(monitoredItem);
                                break;
                            case TimestampsToReturn.Server:
                                monitoredItemsToServerTimestamps.Add(monitoredItem);
                                break;
                            case TimestampsToReturn.Source:
                                monitoredItemsToSourceTimestamps.Add(monitoredItem);
                                break;
                            case TimestampsToReturn.Invalid:
                                monitoredItemsDefaultTimestamps.Add(monitoredItem);
                                break;
                        }
                    }

                    // Create separate request for all MonitoredItems with corresponding TimestampsToReturn value
                    if (monitoredItemsToNeither.Count > 0)
                    {
                        // Counts the nonempty groups. Example: three Both items and two Source
                        // items give 2 expected calls, and later each completion fills one of 2
                        // slots.
                        asyncResult.ExpectedCreateMonitoredItemsCalls += 1;
                    }
                    if (monitoredItemsToBothTimestamps.Count > 0)
                    {
                        asyncResult.ExpectedCreateMonitoredItemsCalls += 1;
                    }
                    if (monitoredItemsToServerTimestamps.Count > 0)
                    {
                        asyncResult.ExpectedCreateMonitoredItemsCalls += 1;
                    }
                    if (monitoredItemsToSourceTimestamps.Count > 0)
                    {
                        asyncResult.ExpectedCreateMonitoredItemsCalls += 1;
                    }
                    if (monitoredItemsDefaultTimestamps.Count > 0)
                    {
                        asyncResult.ExpectedCreateMonitoredItemsCalls += 1;
                    }

                    // create as many results as there are calls for CreateMonitoredItems in the callback
                    asyncResult.CreateMonitoredItemsResults = new List<List<StatusCode>>();
                    // Null marks a group whose answer has not arrived; the completion handler
                    // treats the operation as complete once no null remains.
                    for (int i = 0; i < asyncResult.ExpectedCreateMonitoredItemsCalls; ++i)
                    {
                        asyncResult.CreateMonitoredItemsResults.Add(null);
                    }

                    // Group calls are numbered from 1 in the fixed order Neither, Both, Server,
                    // Source, default.
                    int callCount = 1;

                    if (monitoredItemsToNeither.Count > 0)
                    {
                        // The shared asyncResult is passed as userData to each group call, so
                        // every group's completion reports into the same outer operation.
                        asyncResult.CurrentCreateMonitoredItemsCall = callCount++;
                        // BeginCreateMonitoredItems assigns a fresh client handle and this group's
                        // TimestampsToReturn to every item and registers them in the table again.
                        BeginCreateMonitoredItems(monitoredItemsToNeither, TimestampsToReturn.Neither, asyncResult.RequestSettings, OnCreateMonitoredItemsAfterCreateComplete, asyncResult);
                    }
                    if (monitoredItemsToBothTimestamps.Count > 0)
                    {
                        asyncResult.CurrentCreateMonitoredItemsCall = callCount++;
                        BeginCreateMonitoredItems(monitoredItemsToBothTimestamps, TimestampsToReturn.Both, asyncResult.RequestSettings, OnCreateMonitoredItemsAfterCreateComplete, asyncResult);
                    }
                    if (monitoredItemsToServerTimestamps.Count > 0)
                    {
                        asyncResult.CurrentCreateMonitoredItemsCall = callCount++;
                        BeginCreateMonitoredItems(monitoredItemsToServerTimestamps, TimestampsToReturn.Server, asyncResult.RequestSettings, OnCreateMonitoredItemsAfterCreateComplete, asyncResult);
                    }
                    if (monitoredItemsToSourceTimestamps.Count > 0)
                    {
                        asyncResult.CurrentCreateMonitoredItemsCall = callCount++;
                        BeginCreateMonitoredItems(monitoredItemsToSourceTimestamps, TimestampsToReturn.Source, asyncResult.RequestSettings, OnCreateMonitoredItemsAfterCreateComplete, asyncResult);
                    }
                    if (monitoredItemsDefaultTimestamps.Count > 0)
                    {
                        asyncResult.CurrentCreateMonitoredItemsCall = callCount++;
                        BeginCreateMonitoredItems(monitoredItemsDefaultTimestamps, asyncResult.TimestampsToReturn, asyncResult.RequestSettings, OnCreateMonitoredItemsAfterCreateComplete, asyncResult);
                    }
                }
                else
                {
                    // No items to create: the operation completes at once and Results stays null,
                    // which callers must allow for.
                    asyncResult.OperationCompleted();
                }
            }
            catch (Exception e)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Exception on Subscription.OnCreateComplete");
                }

                // The fault is stored for EndCreate to rethrow; the catch returns so the finally
                // block only traces the exit.
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnCreateComplete");
                }
            }
        }

        /// <summary>
        /// Called when create completes, after the monitored items are created.
        /// </summary>
        private void OnCreateMonitoredItemsAfterCreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnCreateMonitoredItemsAfterCreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            // result is the inner group result; its AsyncState is the outer operation that
            // OnCreateComplete passed as userData.
            var asyncResult = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // Waits on the already finished inner result and rethrows its fault; the
                // item-level callbacks have already removed items with bad results from the table.
                List<StatusCode> results = EndCreateMonitoredItems(result);

                // With a single group, that group's results are used directly, since the group
                // keeps the items in the order it took them from the outer list.
                if (asyncResult.ExpectedCreateMonitoredItemsCalls == 1)
                {
                    asyncResult.Results = results;
                    asyncResult.OperationCompleted();
                    return;
                }
                else
                {
                    // Taken because several group completions can update the same outer result, so
                    // the merge must not run in two of them at once.
                    lock (m_lock)
                    {
                        var createdItems = ((CreateMonitoredItemsAsyncResult)result).MonitoredItems;

                        if (asyncResult.Results == null)
                        {
                            // Created on the first group completion, with one slot per outer item,
                            // and filled as each group reports.
                            asyncResult.Results = new List<StatusCode>(new StatusCode[asyncResult.MonitoredItems.Count]);
                        }

                        for (int ii = 0; ii < createdItems.Count; ii++)
                        {
                            // Each group result is copied to its item's position in the outer
                            // list. Example: outer [A, B, C] and group [A, C] with results [r0,
                            // r1] set Results[0] = r0 and Results[2] = r1.
                            asyncResult.Results[asyncResult.MonitoredItems.IndexOf(createdItems[ii])] = results[ii];
                        }

                        // Fills the first empty slot, whichever group this is. With 2 expected
                        // calls, the first completion fills slot 0, the second fills slot 1, and
                        // only then is the operation complete.
                        asyncResult.CreateMonitoredItemsResults[asyncResult.CreateMonitoredItemsResults.IndexOf(null)] = results;
                        bool complete = true;

                        foreach (var createMonitoredItemsResult in asyncResult.CreateMonitoredItemsResults)
                        {
                            if (createMonitoredItemsResult == null)
                            {
                                complete = false;
                            }
                        }

                        if (complete)
                        {
                            asyncResult.OperationCompleted();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Exception on Subscription.OnCreateMonitoredItemsAfterCreateComplete");
                }

                // The first failing group faults the outer operation, and EndCreate then rethrows
                // that error.
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnCreateMonitoredItemsAfterCreateComplete");
                }
            }
        }

        /// <summary>
        /// Sends a <see cref="UaService.ModifySubscription">ModifySubscription</see> request to the server.
        /// </summary>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public void Modify()
        {
            // Synchronous form of BeginModify with default settings; EndModify rethrows any fault
            // from either the modify or the follow-up publishing-mode call.
            var result = BeginModify(null, null, null);
            EndModify(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.ModifySubscription">ModifySubscription</see> request to the server.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public void Modify(RequestSettings settings)
        {
            var result = BeginModify(settings, null, null);
            EndModify(result);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to modify the subscription.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <exception cref="InvalidOperationException">Issued when the Subscription object is not in the created state.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginModify(RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginModify(SubscriptionId={0}, SessionId={1})", SubscriptionId, m_session?.SessionId);
            }

            try
            {
                // Modify needs a subscription the server knows, so any state other than Created
                // throws InvalidOperationException at once.
                CheckInState(State.Created);

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   Lifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   MaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   MaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   Priority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   UserData = {0}", UserData);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // Both publishing values are captured now; OnModifyComplete uses the captured
                // PublishingEnabled if a second request is needed.
                var result = new ModifyAsyncResult(callback, userData, 0)
                {
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    UpdatePublishingEnabled = (PublishingEnabled != CurrentPublishingEnabled),
                    PublishingEnabled = PublishingEnabled
                };

                // No catch here: a synchronous failure in the session call propagates to the
                // caller after the finally block traces the exit.
                m_session.BeginModifySubscription(this, result.RequestSettings, OnModifyComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginModify");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server the modify the subscription.
        /// </summary>
        public void EndModify(IAsyncResult result)
        {
            // Waits for the whole chain, which can include a SetPublishingMode request after the
            // modify.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndModify(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndModify");
                }
            }
        }

        /// <summary>
        /// Called when modify operation completes.
        /// </summary>
        private void OnModifyComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnModifyComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (ModifyAsyncResult)result.AsyncState;

            try
            {
                // Throws if the modify failed; the catch then faults the operation without
                // attempting the publishing-mode change.
                m_session.EndModifySubscription(result);

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentPublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentLifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentMaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentMaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentPriority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // The properties are compared as they stand when the modify completes. If they
                // differ, completion moves to OnSetPublishingModeComplete; if not, the operation
                // finishes here.
                if (PublishingEnabled != CurrentPublishingEnabled)
                {
                    // The same ModifyAsyncResult is passed along as state, so the next callback
                    // completes the same operation that EndModify is waiting on.
                    m_session.BeginSetPublishingMode(this, asyncResult.PublishingEnabled, asyncResult.RequestSettings, OnSetPublishingModeComplete, asyncResult);
                }
                else
                {
                    asyncResult.OperationCompleted();
                }
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnModifyComplete");
                }
            }
        }

        /// <summary>
        /// Called when modify completes.
        /// </summary>
        private void OnSetPublishingModeComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnSetPublishingModeComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (ModifyAsyncResult)result.AsyncState;

            try
            {
                // Throws if the server rejected the mode change; the catch faults the operation,
                // and EndModify rethrows it.
                m_session.EndSetPublishingMode(result);

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data("Subscription {{ CurrentPublishingEnabled={0} }}", PublishingEnabled);
                }

                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetPublishingModeComplete");
                }
            }
        }

        /// <summary>
        /// Sends a <see cref="UaService.DeleteSubscription">DeleteSubscription</see> request to the server.
        /// </summary>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public void Delete()
        {
            // Synchronous form of BeginDelete; EndDelete rethrows a server error.
            var result = BeginDelete(null, null, null);
            EndDelete(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.DeleteSubscription">DeleteSubscription</see> request to the server.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public void Delete(RequestSettings settings)
        {
            var result = BeginDelete(settings, null, null);
            EndDelete(result);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to delete the subscription.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <exception cref="InvalidOperationException">Issued when the Subscription object is in the deleted state.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginDelete(RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginDelete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // Delete is allowed in every state except Deleted, including Error and
                // Transferring, so a subscription in trouble can still be removed.
                CheckNotInState(State.Deleted);

                // A plain AsyncResultBase suffices because OnDeleteComplete needs no extra data.
                // Its timeout comes from the settings when they are given, otherwise from the
                // session's defaults.
                var result = new AsyncResultBase(
                    callback,
                    userData,
                    (settings != null) ? settings.OperationTimeout : Session.DefaultRequestSettings.OperationTimeout);

                // The request carries DefaultRequestSettings; the settings argument affects only
                // the timeout chosen above.
                m_session.BeginDeleteSubscription(m_subscriptionId, DefaultRequestSettings, OnDeleteComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginDelete");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server to delete the subscription.
        /// </summary>
        public void EndDelete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndDelete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndDelete");
                }
            }
        }

        /// <summary>
        /// Called when delete completes.
        /// </summary>
        private void OnDeleteComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnDeleteComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (AsyncResultBase)result.AsyncState;

            try
            {
                m_session.EndDeleteSubscription(result);

                // Moving to Deleted disposes the watchdog timer and allows Create or LoadAll
                // again; it happens only after the server confirmed the delete.
                UpdateStatus(SubscriptionConnectionStatus.Deleted, StatusCodes.Good);

                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnDeleteComplete");
                }
            }
        }

        /// <summary>
        /// Changes the associated session.
        /// </summary>
        internal void ChangeSession(Session session)
        {
            // Only the session reference changes; id, state, items and sequence bookkeeping are
            // kept as they are.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            m_session = session;
        }

        /// <summary>
        /// Transfers the subscription to another session.
        /// </summary>
        /// <param name="subscriptionId">The new subscription id assigned by the server.</param>
        /// <param name="availableSequenceNumbers">The available sequence numbers from the previous subscription.</param>
        /// <param name="settings">The settings.</param>
        public void Transfer(uint subscriptionId, List<uint> availableSequenceNumbers, RequestSettings settings)
        {
            // No state check: Transfer accepts any state and then forces the status to
            // Transferred.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.Transfer(SubscriptionId={0}, SessionId={1}, AvailableSequenceNumbers={2})", subscriptionId, m_session?.SessionId, availableSequenceNumbers);
            }

            try
            {
                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   SubscriptionId = {0}", subscriptionId);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   Lifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   MaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   MaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   Priority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   UserData = {0}", UserData);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // The server's new id replaces the old one before the status changes, so the trace
                // in UpdateStatus and later requests use the new id.
                m_subscriptionId = subscriptionId;

                // Transferred maps to State.Created, so if the state changes the watchdog timer
                // restarts with a fresh last-publish time.
                UpdateStatus(SubscriptionConnectionStatus.Transferred, StatusCodes.Good);

                // With no sequence numbers to recover, nothing is republished and StartPublishing
                // is not called from here.
                if (availableSequenceNumbers != null && availableSequenceNumbers.Count > 0)
                {
                    // The operation has no callback and nobody waits on it; it only carries the
                    // settings, the list and the index through the republish chain.
                    var operation = new TransferCallbackData(null, null, 0)
                    {
                        RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                        AvailableSequenceNumbers = availableSequenceNumbers
                    };

                    // Starts the chain with the first available number;
                    // OnRepublishAfterTransferComplete sends the remaining ones one at a time and
                    // finally starts publishing.
                    BeginRepublish(operation.AvailableSequenceNumbers[0], operation.RequestSettings, OnRepublishAfterTransferComplete, operation);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.Transfer");
                }
            }
        }

        /// <summary>
        /// Recreates the subscription on the server after a non-recoverable communication error is detected.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void Recreate(RequestSettings settings)
        {
            // No namespace remapping is done, because the old table is null.
            Recreate(null, settings);
        }

        /// <summary>
        /// Recreates the subscription on the server after a non-recoverable communication error is detected.
        /// </summary>
        /// <param name="oldNamespaceUris">The old namespace URIs.</param>
        /// <param name="settings">The settings.</param>
        public void Recreate(NamespaceTable oldNamespaceUris, RequestSettings settings)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.Recreate(SessionId={0})", m_session?.SessionId);
            }

            // The args object travels through BeginCreate as userData and collects removed items,
            // bad links and errors until the Recreated event is raised.
            var args = new SubscriptionRecreatedEventArgs { OldNamespaceUris = oldNamespaceUris };

            try
            {
                // re-map namespace indexes.
                if (oldNamespaceUris != null && !oldNamespaceUris.Equals(this.Session.NamespaceUris))
                {
                    MapNamespacesForMonitoredItems(oldNamespaceUris, args);
                }

                // The old server id is dropped from the session before creating anew; the error
                // path adds the subscription back so it is not lost.
                m_session.RemoveSubscription(SubscriptionId);

                // Deleted is set so that BeginCreate's state check passes, and it also stops the
                // watchdog timer.
                UpdateStatus(SubscriptionConnectionStatus.Deleted, StatusCodes.Good);

                // Returns without waiting; OnRecreateComplete finishes the work and raises
                // Recreated on success as well as on failure.
                BeginCreate(settings, OnRecreateComplete, args);
            }
            catch (Exception e)
            {
                // Reached when remapping or the create request fails synchronously; every current
                // item is then reported as removed.
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error re-creating a subscription.");

                args.Exception = e;
                args.RemovedMonitoredItems.AddRange(MonitoredItems);

                // One StatusCode derived from the exception is added once per item, so StatusCodes
                // lines up with RemovedMonitoredItems index for index.
                StatusCode error = new StatusCode(e);

                for (int ii = 0; ii < MonitoredItems.Length; ii++)
                {
                    args.StatusCodes.Add(error);
                }

                // Re-added so the session still holds the subscription and a later recreate can
                // try again.
                m_session.AddSubscription(this);

                RaiseRecreatedEvent(args);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.Recreate");
                }
            }
        }

        /// <summary>
        /// Maps the namespace for the monitored items using the new namespace table.
        /// </summary>
        /// <param name="namespaceUris">The namespace URIs.</param>
        /// <param name="args">The arguments.</param>
        private void MapNamespacesForMonitoredItems(NamespaceTable namespaceUris, SubscriptionRecreatedEventArgs args)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.MapNamespacesForMonitoredItems(SubscriptionId={0})", SubscriptionId);
            }

            try
            {
                // Entry i gives the namespace index the code uses in place of index i, and
                // UInt16.MaxValue marks an index without a counterpart. Example: mapping [0, 2, 1]
                // means indexes 1 and 2 change.
                ushort[] mapping = Session.NamespaceUris.CreateMapping(namespaceUris, false);

                // check for unmapped entries.
                List<ushort> indexesToMap = new List<ushort>();

                // Only indexes whose mapping differs from themselves need work; an identity
                // mapping ends the method early.
                for (int ii = 0; ii < mapping.Length; ii++)
                {
                    if (ii != mapping[ii])
                    {
                        indexesToMap.Add((ushort)ii);
                    }
                }

                if (indexesToMap.Count == 0)
                {
                    return;
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "Mapping of Namespaces of MonitoredItems required {");

                    foreach (ushort index in indexesToMap)
                    {
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   {0} -> {1}", index, mapping[index]);
                    }

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // Walks the array snapshot. An item whose namespace index is not in the list,
                // including one beyond the end of the mapping, keeps its NodeId unchanged.
                foreach (MonitoredItem monitoredItem in this.MonitoredItems)
                {
                    if (!indexesToMap.Contains(monitoredItem.NodeId.NamespaceIndex))
                    {
                        continue;
                    }

                    ushort newNamespaceIndex = mapping[monitoredItem.NodeId.NamespaceIndex];

                    // cannot map namespace so monitored item will have to be destroyed.
                    if (newNamespaceIndex == UInt16.MaxValue)
                    {
                        // An item that cannot be mapped is reported and removed from the
                        // dictionary; BeginCreate takes its items from the dictionary, so this
                        // item is not created again.
                        args.NotMappedMonitoredItems.Add(monitoredItem);
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                        continue;
                    }

                    // A new NodeId is built with the same id type and identifier and only the
                    // namespace index replaced; with mapping [0, 2, 1], an item in namespace 1
                    // moves to namespace 2.
                    monitoredItem.NodeId = new NodeId(monitoredItem.NodeId.IdType, monitoredItem.NodeId.Identifier, newNamespaceIndex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.MapNamespacesForMonitoredItems(SubscriptionId={0})", SubscriptionId);
                }
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Reactivates a stale subscription.
        /// </summary>
        internal void Reactivate(RequestSettings settings)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.Reactivate(SessionId={0})", m_session?.SessionId);
            }

            try
            {
                // Chooses the first number to request: with m_lastNumberInSequence at 7, a
                // keep-alive last gives 7, anything else gives 8. The settings double as callback
                // state for the next rounds.
                BeginRepublish(
                    (m_lastNotificationWasKeepAlive) ? m_lastNumberInSequence : m_lastNumberInSequence + 1,
                    settings,
                    OnRepublishAfterReactivateComplete,
                    settings);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.Reactivate");
                }
            }
        }

        /// <summary>
        /// Called when a re-publish call completes after a reactivate.
        /// </summary>
        private void OnRepublishAfterReactivateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnRepublishAfterReactivateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // The loop goes on while republishing succeeds. Each success passes through
                // OnRepublishComplete, which advances m_lastNumberInSequence when the message is
                // the next one in order.
                bool repubishAnotherMessage = true;

                try
                {
                    EndRepublish(result);
                }
                catch (StatusException e)
                {
                    // the server no longer knows the subscription, so it has to be recreated.
                    if (e.StatusCode == StatusCodes.BadSubscriptionIdInvalid)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, $"Recreating subscription on republish error. ConnectionStatus {ConnectionStatus}.");
                        Recreate(null);
                        return;
                    }

                    // log unexpected errors.
                    if (e.StatusCode != StatusCodes.BadMessageNotAvailable && e.StatusCode != StatusCodes.BadSequenceNumberInvalid)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error during republish.");
                    }

                    repubishAnotherMessage = false;
                }

                if (repubishAnotherMessage)
                {
                    // Requests the number after the last one in order. Example: last 7 and
                    // republish of 8 succeeds, so last becomes 8 and 9 is requested next, until
                    // the server has none left.
                    BeginRepublish(m_lastNumberInSequence + 1, (RequestSettings)result.AsyncState, OnRepublishAfterReactivateComplete, result.AsyncState);
                }
                else
                {
                    // Normal publishing resumes only once the republish loop has ended.
                    m_session.StartPublishing();
                }
            }
            catch (Exception e)
            {
                // An error sending the next request, or any non-StatusException, ends the loop
                // here, and StartPublishing is not called on this path.
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error sending next request to republish.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRepublishAfterTransferComplete");
                }
            }
        }

        /// <summary>
        /// Called when a re-publish operation completes after a transfer.
        /// </summary>
        private void OnRepublishAfterTransferComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnRepublishAfterTransferComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            // Carries the settings, the list of numbers to recover and the position reached.
            var operation = (TransferCallbackData)result.AsyncState;

            try
            {
                try
                {
                    EndRepublish(result);
                }
                catch (StatusException e)
                {
                    // don't trace error because server does not retain sequence number.
                    if (e.StatusCode != StatusCodes.BadMessageNotAvailable)
                    {
                        throw new StatusException(e, StatusCodes.BadUnexpectedError);
                    }
                }

                // check if there are more messages to republish.
                operation.Index++;

                // Example: with available [5, 6, 7], completions move Index to 1, 2 and 3,
                // requesting 6 and then 7, and the third completion starts publishing.
                if (operation.Index < operation.AvailableSequenceNumbers.Count)
                {
                    BeginRepublish(operation.AvailableSequenceNumbers[operation.Index], operation.RequestSettings, OnRepublishAfterTransferComplete, operation);
                }
                // start publishing if no more messages.
                else
                {
                    m_session.StartPublishing();
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error sending next request to republish.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRepublishAfterTransferComplete");
                }
            }
        }

        /// <summary>
        /// Called when recreating subscription after a communication error.
        /// </summary>
        private void OnRecreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnRecreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            // BeginCreate returned the result whose AsyncState is the args from Recreate, and that
            // same object arrives here, so both casts refer to the create operation.
            var args = result.AsyncState as SubscriptionRecreatedEventArgs;
            var operation = result as CreateMonitoredItemsAsyncResult;

            try
            {
                // wait for operation.
                EndCreate(result);

                // check for errors.
                for (int ii = 0; ii < operation.MonitoredItems.Count; ii++)
                {
                    // Results lines up with MonitoredItems; each bad entry is reported with its
                    // code. With no items the loop does not run, so the null Results left by
                    // OnCreateComplete is never read.
                    if (operation.Results[ii].IsBad())
                    {
                        args.RemovedMonitoredItems.Add(operation.MonitoredItems[ii]);
                        args.StatusCodes.Add(operation.Results[ii]);
                    }
                }

                // recreate links.
                if (m_links != null)
                {
                    // Links recorded before the loss are replayed against the newly created items.
                    RecreateLinks(args);
                }

                // The status is normally already Created from OnCreateComplete, in which case
                // UpdateStatus raises no second StatusChanged event.
                UpdateStatus(SubscriptionConnectionStatus.Created, StatusCodes.Good);
                RaiseRecreatedEvent(args);
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error re-creating a subscription.");

                // When the session has no message context or is not connected, and the
                // subscription is neither Created nor WarningKeepAliveLate, the failure is treated
                // as temporary: no event is raised, and the items are put back for a later
                // attempt.
                if ((m_session.MessageContext == null || m_session.ConnectionStatus != ServerConnectionStatus.Connected)
                    && ConnectionStatus != SubscriptionConnectionStatus.Created
                    && ConnectionStatus != SubscriptionConnectionStatus.WarningKeepAliveLate)
                {
                    m_session.AddSubscription(this);
                    lock (m_lock)
                    {
                        // Items taken out in BeginCreate are registered again under their current
                        // handles, and the snapshot is rebuilt from the table.
                        foreach (MonitoredItem monitoredItem in operation.MonitoredItems)
                        {
                            m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
                        }
                        m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                    }
                }
                else
                {
                    // Otherwise the failure is final for this attempt: every item is reported
                    // removed with one shared error code, and the Recreated event carries the
                    // exception.
                    args.Exception = e;

                    args.RemovedMonitoredItems.AddRange(operation.MonitoredItems);

                    StatusCode error = new StatusCode(e);

                    for (int ii = 0; ii < operation.MonitoredItems.Count; ii++)
                    {
                        args.StatusCodes.Add(error);
                    }

                    m_session.AddSubscription(this);

                    RaiseRecreatedEvent(args);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRecreateComplete");
                }
            }
        }

        /// <summary>
        /// Recreates the links.
        /// </summary>
        private void RecreateLinks(SubscriptionRecreatedEventArgs args)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.RecreateLinks(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session == null ? null : m_session.SessionId);
            }

            try
            {
                Dictionary<MonitoredItem, List<MonitoredItem>> links;

                // make a thread safe copy of the existing links.
                lock (m_lock)
                {
                    // The links are taken and the field is cleared under the lock;
                    // OnSetTriggeringComplete then rebuilds m_links only from links the server
                    // accepts again.
                    links = m_links;
                    m_links = null;
                }

                if (links != null)
                {
                    var badLinks = new Dictionary<MonitoredItem, List<MonitoredItem>>();

                    foreach (var link in links)
                    {
                        try
                        {
                            // One blocking SetTriggering call per triggering item, with default
                            // settings and no removals; each call waits for its own answer.
                            var result = SetTriggering(link.Key, link.Value, null, null);
                            var badItems = new List<MonitoredItem>();
                            // AddResults lines up with the link list. Example: links [X, Y, Z]
                            // with results [Good, Bad, Good] record only Y as a bad link for that
                            // trigger.
                            for (int i = 0; i < result.AddResults.Count; i++)
                            {
                                if (result.AddResults[i].IsBad())
                                {
                                    badItems.Add(link.Value[i]);
                                }
                            }
                            if (badItems.Count > 0)
                            {
                                badLinks.Add(link.Key, badItems);
                            }
                        }
                        catch (Exception)
                        {
                            // If the whole call fails, every link of that triggering item is
                            // reported as removed.
                            badLinks.Add(link.Key, link.Value);
                        }
                    }
                    if (badLinks.Count > 0)
                    {
                        // RemovedLinks is assigned only when something failed, and is otherwise
                        // left as the args object had it.
                        args.RemovedLinks = badLinks;
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.RecreateLinks(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session == null ? null : m_session.SessionId);
                }
            }
        }

        /// <summary>
        /// Called when the set triggering operation is complete after a recreate.
        /// </summary>
        private void OnSetTriggeringAfterRecreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnSetTriggeringAfterRecreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session == null ? null : m_session.SessionId);
            }

            try
            {
                // End is called only to observe the outcome; a failure is logged and not passed
                // on.
                EndSetTriggering(result);
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error when calling SetTriggering after Recreate");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetTriggeringAfterRecreateComplete");
                }
            }
        }
        #endregion

        #region MonitoredItem Services
        /// <summary>
        /// Sends a <see cref="UaService.CreateMonitoredItems">CreateMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> CreateMonitoredItems(IList<MonitoredItem> monitoredItems)
        {
            // Uses DefaultTimestampsToReturn, which is also stored on every item by the Begin
            // method.
            var result = BeginCreateMonitoredItems(monitoredItems, DefaultTimestampsToReturn, null, null, null);
            return EndCreateMonitoredItems(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.CreateMonitoredItems">CreateMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> CreateMonitoredItems(IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            var result = BeginCreateMonitoredItems(monitoredItems, DefaultTimestampsToReturn, settings, null, null);
            return EndCreateMonitoredItems(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.CreateMonitoredItems">CreateMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> CreateMonitoredItems(IList<MonitoredItem> monitoredItems, TimestampsToReturn timestampsToReturn, RequestSettings settings)
        {
            var result = BeginCreateMonitoredItems(monitoredItems, timestampsToReturn, settings, null, null);
            return EndCreateMonitoredItems(result);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to create monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginCreateMonitoredItems(IList<MonitoredItem> monitoredItems, RequestSettings settings, AsyncCallback callback, object userData)
        {
            // Delegates with DefaultTimestampsToReturn, so all overloads share one implementation.
            return BeginCreateMonitoredItems(monitoredItems, DefaultTimestampsToReturn, settings, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to create monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <exception cref="InvalidOperationException">If the subscription is not in the created state.</exception>
        /// <exception cref="ArgumentException">If the monitored items do not meet the method's requirements.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginCreateMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginCreateMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // A null or empty list throws ArgumentException.
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                foreach (var monitoredItem in monitoredItems)
                {
                    // The chosen timestamps are stored on the item itself, and OnCreateComplete
                    // groups by this value when the subscription is created again.
                    monitoredItem.TimestampsToReturn = timestampsToReturn;
                    // Each call draws a new client handle for every item, including items that had
                    // one before, so handles change whenever items are created again.
                    monitoredItem.ClientHandle = (uint)Utils.IncrementIdentifier(ref m_itemCounter);

                    lock (m_lock)
                    {
                        // Registered before the request goes out; the catch blocks here and in
                        // EndCreateMonitoredItems remove the handles again if the create fails.
                        m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
                    }

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        var dataItem = monitoredItem as DataMonitoredItem;
                        var eventItem = monitoredItem as EventMonitoredItem;

                        TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   NodeId = {0}", monitoredItem.NodeId);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   AttributeId = {0}", monitoredItem.AttributeId);

                        if (dataItem != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   IndexRange = {0}", dataItem.IndexRange);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   DataEncoding = {0}", dataItem.DataEncoding);
                        }

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   SamplingInterval = {0}", monitoredItem.SamplingInterval);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   QueueSize = {0}", monitoredItem.QueueSize);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   DiscardOldest = {0}", monitoredItem.DiscardOldest);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   MonitoringMode = {0}", monitoredItem.MonitoringMode);

                        if (dataItem != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   DeadbandType = {0}", dataItem.DeadbandType);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   Deadband = {0}", dataItem.Deadband);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   DataChangeTrigger = {0}", dataItem.DataChangeTrigger);
                        }

                        if (eventItem != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   EventFilter = {0}", eventItem.Filter);
                        }

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   UserData = {0}", monitoredItem.UserData);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                        TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                    }
                }

                // Settings go through the session's ReviseRequestSettings for the
                // CreateMonitoredItems operation type, and the result lists the items so results
                // can be paired with them.
                var result = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    TimestampsToReturn = timestampsToReturn,
                    RequestSettings = m_session.ReviseRequestSettings(settings, OperationLimits.OperationType.CreateMonitoredItems),
                    MonitoredItems = monitoredItems
                };

                // While the subscription is Deleted, items are only stored locally with
                // GoodCallAgain and the operation completes before this method returns;
                // BeginCreate sends them later.
                if (m_state == State.Deleted)
                {
                    lock (m_lock)
                    {
                        result.Results = new List<StatusCode>();

                        foreach (MonitoredItem monitoredItem in monitoredItems)
                        {
                            monitoredItem.Subscription = this;
                            m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
                            result.Results.Add(StatusCodes.GoodCallAgain);
                        }

                        // The snapshot is rebuilt so MonitoredItems already shows the pending
                        // items.
                        m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                    }

                    result.OperationCompleted();

                    return result;
                }

                // Any state other than Deleted or Created throws here, and the catch below removes
                // the handles just registered.
                CheckInState(State.Created);
                result.Session.BeginCreateMonitoredItems(this, monitoredItems, timestampsToReturn, result.RequestSettings, OnCreateMonitoredItemsComplete, result);

                return result;
            }
            catch (Exception e)
            {
                // Removes the handles registered above before rethrowing, so the table matches
                // what the server knows.
                lock (m_lock)
                {
                    foreach (MonitoredItem monitoredItem in monitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                    }
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Exception on Subscription.BeginCreateMonitoredItems");
                }

                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginCreateMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server the create monitored items.
        /// </summary>
        public List<StatusCode> EndCreateMonitoredItems(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndCreateMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            // Only a result returned by BeginCreateMonitoredItems works here; any other
            // IAsyncResult fails the cast.
            var operation = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // One StatusCode per item, in the order of the list passed in; it is null for the
                // synchronous path only if no items were given, which the Begin method already
                // rejects.
                return operation.Results;
            }
            catch (Exception e)
            {
                // If the operation faulted, every item's handle is removed, so none of the items
                // is left in the table after a failed create.
                lock (m_lock)
                {
                    foreach (MonitoredItem monitoredItem in operation.MonitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                    }
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Exception on Subscription.EndCreateMonitoredItems");
                }

                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndCreateMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Called when create monitored items completes.
        /// </summary>
        private void OnCreateMonitoredItemsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnCreateMonitoredItemsComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // The session's results pair with asyncResult.MonitoredItems by index.
                List<StatusCode> results = asyncResult.Session.EndCreateMonitoredItems(result);

                lock (m_lock)
                {
                    for (int ii = 0; ii < asyncResult.MonitoredItems.Count; ii++)
                    {
                        MonitoredItem monitoredItem = asyncResult.MonitoredItems[ii];
                        // The back-reference is set even for items the server rejected; those
                        // items keep it while losing their place in the table.
                        monitoredItem.Subscription = this;

                        // trace only.
                        if (TraceBase<TraceClientModuleInfo>.IncludeData)
                        {
                            TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                            TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentSamplingInterval = {0}", monitoredItem.CurrentSamplingInterval);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentQueueSize = {0}", monitoredItem.CurrentQueueSize);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentDiscardOldest = {0}", monitoredItem.CurrentDiscardOldest);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentMonitoringMode = {0}", monitoredItem.CurrentMonitoringMode);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   Result = {0}", results[ii]);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                            TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                        }

                        // Rejected items are removed from the table, so notifications with their
                        // handles are ignored and the items no longer appear in MonitoredItems.
                        if (results[ii].IsBad())
                        {
                            m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                        }
                    }

                    // The snapshot is rebuilt once after all results are applied.
                    m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                }

                asyncResult.Results = results;
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                // When the whole call fails, all items of this request are removed from the table
                // before the fault is stored.
                lock (m_lock)
                {
                    foreach (MonitoredItem monitoredItem in asyncResult.MonitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                    }
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Exception on Subscription.OnCreateMonitoredItemsComplete");
                }

                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnCreateMonitoredItemsComplete");
                }
            }
        }

        /// <summary>
        /// Sends a <see cref="UaService.ModifyMonitoredItems">ModifyMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> ModifyMonitoredItems(IList<MonitoredItem> monitoredItems)
        {
            // Uses DefaultTimestampsToReturn rather than each item's own stored value.
            var result = BeginModifyMonitoredItems(monitoredItems, DefaultTimestampsToReturn, null, null, null);
            return EndModifyMonitoredItems(result);
        }


        /// <summary>
        /// Sends a <see cref="UaService.ModifyMonitoredItems">ModifyMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> ModifyMonitoredItems(IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            var result = BeginModifyMonitoredItems(monitoredItems, DefaultTimestampsToReturn, settings, null, null);
            return EndModifyMonitoredItems(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.ModifyMonitoredItems">ModifyMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> ModifyMonitoredItems(IList<MonitoredItem> monitoredItems, TimestampsToReturn timestampsToReturn, RequestSettings settings)
        {
            var result = BeginModifyMonitoredItems(monitoredItems, timestampsToReturn, settings, null, null);
            return EndModifyMonitoredItems(result);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to modify monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginModifyMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginModifyMonitoredItems(monitoredItems, DefaultTimestampsToReturn, settings, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to modify monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <exception cref="InvalidOperationException">If the subscription is not in the created state.</exception>
        /// <exception cref="ArgumentException">If the monitored items do not meet the method's requirements.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginModifyMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginModifyMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                foreach (var monitoredItem in monitoredItems)
                {
                    // Ownership is checked by reference, so items created on another subscription,
                    // or never created, are rejected before anything is sent.
                    if (this != monitoredItem.Subscription)
                    {
                        throw new ArgumentException("One or more of the monitored items does not belong to this subscription.", "monitoredItems");
                    }

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        var dataItem = monitoredItem as DataMonitoredItem;

                        TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   SamplingInterval = {0}", monitoredItem.SamplingInterval);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   QueueSize = {0}", monitoredItem.QueueSize);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   DiscardOldest = {0}", monitoredItem.DiscardOldest);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   MonitoringMode = {0}", monitoredItem.MonitoringMode);

                        if (dataItem != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   DeadbandType = {0}", dataItem.DeadbandType);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   Deadband = {0}", dataItem.Deadband);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   DataChangeTrigger = {0}", dataItem.DataChangeTrigger);
                        }

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   UserData = {0}", monitoredItem.UserData);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                        TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                    }
                }

                // The state is checked after the item loop, so a foreign item is reported before a
                // wrong state is.
                CheckInState(State.Created);

                // The create result type is reused because it already carries session, settings,
                // items and results.
                var result = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    TimestampsToReturn = timestampsToReturn,
                    RequestSettings = m_session.ReviseRequestSettings(settings, OperationLimits.OperationType.ModifyMonitoredItems),
                    MonitoredItems = monitoredItems
                };

                // The local table is not changed for a modify; only the server's answers are
                // stored.
                result.Session.BeginModifyMonitoredItems(this, monitoredItems, timestampsToReturn, result.RequestSettings, OnModifyMonitoredItemsComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginModifyMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server the modify monitored items.
        /// </summary>
        public List<StatusCode> EndModifyMonitoredItems(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndModifyMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var operation = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // One StatusCode per item in request order; the item table is not changed by a
                // modify.
                return operation.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndModifyMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Called when modify monitored items completes.
        /// </summary>
        private void OnModifyMonitoredItemsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnModifyMonitoredItemsComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // Results are only traced and stored; unlike create, a bad result leaves the item
                // in the table.
                List<StatusCode> results = asyncResult.Session.EndModifyMonitoredItems(result);

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    for (int ii = 0; ii < asyncResult.MonitoredItems.Count; ii++)
                    {
                        var monitoredItem = asyncResult.MonitoredItems[ii];

                        // trace only.
                        if (TraceBase<TraceClientModuleInfo>.IncludeData)
                        {
                            TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                            TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentSamplingInterval = {0}", monitoredItem.CurrentSamplingInterval);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentQueueSize = {0}", monitoredItem.CurrentQueueSize);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentDiscardOldest = {0}", monitoredItem.CurrentDiscardOldest);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentMonitoringMode = {0}", monitoredItem.CurrentMonitoringMode);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   Result = {0}", results[ii]);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                            TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                        }
                    }
                }

                asyncResult.Results = results;
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnModifyMonitoredItemsComplete");
                }
            }
        }

        /// <summary>
        /// Sends a <see cref="UaService.DeleteMonitoredItems">DeleteMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> DeleteMonitoredItems(IList<MonitoredItem> monitoredItems)
        {
            // EndModifyMonitoredItems reads the same Results field of the same result type, so it
            // returns what EndDeleteMonitoredItems would.
            IAsyncResult result = BeginDeleteMonitoredItems(monitoredItems, null, null, null);
            return EndModifyMonitoredItems(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.DeleteMonitoredItems">DeleteMonitoredItems</see> request to the server.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> DeleteMonitoredItems(IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            IAsyncResult result = BeginDeleteMonitoredItems(monitoredItems, settings, null, null);
            return EndDeleteMonitoredItems(result);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to delete monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <exception cref="InvalidOperationException">If the subscription is not in the created state.</exception>
        /// <exception cref="ArgumentException">If the monitored items do not meet the method's requirements.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginDeleteMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginDeleteMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                foreach (var monitoredItem in monitoredItems)
                {
                    // Only items that belong to this subscription may be deleted; the whole call
                    // fails before any item is removed.
                    if (this != monitoredItem.Subscription)
                    {
                        throw new ArgumentException("One or more of the monitored items does not belong to this subscription.", "monitoredItems");
                    }
                }

                // Deleting on the server needs state Created; checking here happens before the
                // table is touched.
                CheckInState(State.Created);

                var result = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = m_session.ReviseRequestSettings(settings, OperationLimits.OperationType.DeleteMonitoredItems),
                    MonitoredItems = monitoredItems
                };

                // Items leave the local table before the request is sent, so notifications with
                // their handles are dropped from then on; they are not added back if the delete
                // fails.
                lock (m_lock)
                {
                    foreach (var monitoredItem in monitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);

                        // trace only.
                        if (TraceBase<TraceClientModuleInfo>.IncludeData)
                        {
                            TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                            TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   UserData = {0}", monitoredItem.UserData);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                            TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                        }
                    }

                    m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                }

                // The server call goes out after the table is updated;
                // OnDeleteMonitoredItemsComplete only records per-item results.
                result.Session.BeginDeleteMonitoredItems(this, monitoredItems, result.RequestSettings, OnDeleteMonitoredItemsComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginDeleteMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server the delete monitored items.
        /// </summary>
        public List<StatusCode> EndDeleteMonitoredItems(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndDeleteMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var operation = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                return operation.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndDeleteMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Called when delete monitored items completes.
        /// </summary>
        private void OnDeleteMonitoredItemsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnDeleteMonitoredItemsComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                List<StatusCode> results = asyncResult.Session.EndDeleteMonitoredItems(result);

                for (int ii = 0; ii < asyncResult.MonitoredItems.Count; ii++)
                {
                    var monitoredItem = asyncResult.MonitoredItems[ii];

                    // Each item's LastError takes its delete result, so a caller can see which
                    // items the server could not delete.
                    monitoredItem.LastError = results[ii];

                    // trace only.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   Result = {0}", results[ii]);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                        TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                    }
                }

                asyncResult.Results = results;
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnDeleteMonitoredItemsComplete");
                }
            }
        }

        /// <summary>
        /// Changes the monitored item's client handle.
        /// </summary>
        /// <param name="monitoredItem">The monitored item.</param>
        /// <param name="clientHandle">The new client handle.</param>
        private void SetClientHandle(MonitoredItem monitoredItem, uint clientHandle)
        {
            // Allowed only in Deleted, when no server-side item uses the client handle yet.
            CheckInState(State.Deleted);

            if (monitoredItem == null)
            {
                throw new ArgumentNullException("monitoredItem");
            }

            lock (m_lock)
            {
                MonitoredItem mappedMonitoredItem;

                // The item must be in the table under its current handle as the same object; a
                // different object with the same handle is rejected.
                if (!m_monitoredItemsByClientHandle.TryGetValue(monitoredItem.ClientHandle, out mappedMonitoredItem)
                    || !Object.ReferenceEquals(mappedMonitoredItem, monitoredItem))
                {
                    throw new ArgumentException("monitoredItem has not been added to the Subscription.");
                }

                // A handle already in use is rejected, including the item's own current handle.
                if (m_monitoredItemsByClientHandle.ContainsKey(clientHandle))
                {
                    throw new ArgumentException("clientHandle is already used by another MonitoredItem of the Subscription.");
                }

                m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);

                monitoredItem.ClientHandle = clientHandle;

                m_monitoredItemsByClientHandle.Add(clientHandle, monitoredItem);

                // Keeps m_itemCounter at least as large as any handle set here. The int cast makes
                // handles above int.MaxValue negative, so they never raise the counter.
                if (m_itemCounter < (int)clientHandle)
                {
                    m_itemCounter = (int)clientHandle;
                }
            }
        }

        /// <summary>
        /// Changes the monitored items' client handles.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="clientHandles">The new client handles.</param>
        private void SetClientHandles(IList<MonitoredItem> monitoredItems, IList<uint> clientHandles)
        {
            // Same rules as SetClientHandle, applied to a whole list at once.
            CheckInState(State.Deleted);

            if (monitoredItems == null)
            {
                throw new ArgumentNullException("monitoredItems");
            }

            if (clientHandles == null)
            {
                throw new ArgumentNullException("clientHandles");
            }

            if (monitoredItems.Count != clientHandles.Count)
            {
                throw new ArgumentException("monitoredItems and clientHandles do not have an equal count");
            }

            List<uint> usedClientHandles = new List<uint>();
            // Rejects duplicates inside the new list before anything changes; the check is a
            // linear search per entry.
            foreach (uint clientHandle in clientHandles)
            {
                if (usedClientHandles.Contains(clientHandle))
                {
                    throw new ArgumentException("Entry " + clientHandle + " in clientHandles is used multiple times");
                }

                usedClientHandles.Add(clientHandle);
            }
            lock (m_lock)
            {
                // Every item is validated before any handle changes, so a bad item leaves the
                // table untouched.
                List<uint> oldClientHandles = new List<uint>();
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    uint clientHandle = monitoredItem.ClientHandle;
                    MonitoredItem mappedMonitoredItem;

                    if (!m_monitoredItemsByClientHandle.TryGetValue(clientHandle, out mappedMonitoredItem)
                        || !Object.ReferenceEquals(mappedMonitoredItem, monitoredItem))
                    {
                        throw new ArgumentException("monitoredItem has not been added to the Subscription.");
                    }

                    oldClientHandles.Add(clientHandle);
                }
                // Make sure, that if a value in clientHandles is equal to a value in oldClientHandles
                // the dictionary doesn't insert the value in the same step (that results in an exception).
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                }
                // New handles are assigned by position: monitoredItems[i] gets clientHandles[i].
                // Example: A(1) and B(2) with [2, 1] become A(2) and B(1).
                for (int i = 0; i < clientHandles.Count; i++)
                {
                    var monitoredItem = monitoredItems[i];
                    monitoredItem.ClientHandle = clientHandles[i];

                    m_monitoredItemsByClientHandle.Add(monitoredItem.ClientHandle, monitoredItem);

                    if (m_itemCounter < (int)clientHandles[i])
                    {
                        m_itemCounter = (int)clientHandles[i];
                    }
                }
            }
        }

        /// <summary>
        /// Changes the monitored items' server handle.
        /// </summary>
        /// <param name="monitoredItem">The monitored item.</param>
        /// <param name="serverHandle">The new server handle.</param>
        private void SetServerHandle(MonitoredItem monitoredItem, uint serverHandle)
        {
            // Only possible while Deleted, and only for an item registered in the table as the
            // same object.
            CheckInState(State.Deleted);

            lock (m_lock)
            {
                MonitoredItem mappedMonitoredItem;

                if (!m_monitoredItemsByClientHandle.TryGetValue(monitoredItem.ClientHandle, out mappedMonitoredItem)
                    || !Object.ReferenceEquals(mappedMonitoredItem, monitoredItem))
                {
                    throw new ArgumentException("monitoredItem has not been added to the Subscription.");
                }

                // The handle is written through the table entry, which is the same object as the
                // argument.
                mappedMonitoredItem.ServerHandle = serverHandle;
            }
        }

        /// <summary>
        /// Sends a <see cref="UaService.SetMonitoringMode">SetMonitoringMode</see> request to the server.
        /// </summary>
        /// <param name="monitoringMode">Monitoring mode to be set.</param>
        /// <param name="monitoredItems">Monitored items in parameter should represent the ordered/ subset of monitored items exist
        /// at server and they should be the part of same Subscription.</param>
        /// <returns>The status codes from the server.</returns>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> SetMonitoringMode(MonitoringMode monitoringMode, IList<MonitoredItem> monitoredItems)
        {
            // Synchronous form: returns one StatusCode per item, or throws what the Begin or End
            // method throws.
            var result = BeginSetMonitoringMode(monitoringMode, monitoredItems, null, null, null);
            return EndSetMonitoringMode(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.SetMonitoringMode">SetMonitoringMode</see> request to the server.
        /// </summary>
        /// <param name="monitoringMode">Monitoring mode to be set.</param>
        /// <param name="monitoredItems">Monitored items in parameter should represent the ordered/ subset of monitored items exist
        /// at server and they should be the part of same Subscription.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The status codes from the server.</returns>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public List<StatusCode> SetMonitoringMode(MonitoringMode monitoringMode, IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            var result = BeginSetMonitoringMode(monitoringMode, monitoredItems, settings, null, null);
            return EndSetMonitoringMode(result);
        }

        /// <summary>
        /// Begins an asynchronous request to the server to set monitoring mode.
        /// </summary>
        /// <param name="monitoringMode">The monitoring mode.</param>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <exception cref="ArgumentException"> If the monitored items do not meet the method's requirements.</exception>
        /// <exception cref="InvalidOperationException">Issued when the Subscription object is not in the created state.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginSetMonitoringMode(MonitoringMode monitoringMode, IList<MonitoredItem> monitoredItems, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginSetMonitoringMode(SubscriptionId={0}, SessionId={1}, MonitoringMode={2})", m_subscriptionId, m_session?.SessionId, monitoringMode);
            }

            try
            {
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                // Unlike modify, the state is checked before the items are examined.
                CheckInState(State.Created);

                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    if (this != monitoredItem.Subscription)
                    {
                        throw new ArgumentException("One or more of the monitored items does not belong to this subscription.", "monitoredItems");
                    }

                    // The requested mode is written to each item before the request is sent and is
                    // not restored if the server rejects it.
                    monitoredItem.MonitoringMode = monitoringMode;

                    // trace only.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   MonitoringMode = {0}", monitoredItem.MonitoringMode);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   UserData = {0}", monitoredItem.UserData);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                        TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                    }
                }

                // The modify operation type is used when the session revises the settings.
                var result = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = m_session.ReviseRequestSettings(settings, OperationLimits.OperationType.ModifyMonitoredItems),
                    MonitoredItems = monitoredItems
                };

                // Results come back through OnSetMonitoringModeComplete, paired with the items by
                // index.
                result.Session.BeginSetMonitoringMode(this, monitoringMode, monitoredItems, result.RequestSettings, OnSetMonitoringModeComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginSetMonitoringMode");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server to set monitoring mode.
        /// </summary>
        public List<StatusCode> EndSetMonitoringMode(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndSetMonitoringMode(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var operation = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                return operation.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndSetMonitoringMode");
                }
            }
        }

        /// <summary>
        /// Called when set monitoring mode completes.
        /// </summary>
        private void OnSetMonitoringModeComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnSetMonitoringModeComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                List<StatusCode> results = asyncResult.Session.EndSetMonitoringMode(result);

                for (int ii = 0; ii < asyncResult.MonitoredItems.Count; ii++)
                {
                    MonitoredItem monitoredItem = asyncResult.MonitoredItems[ii];
                    // LastError records each item's outcome; the item stays in the table whatever
                    // the result.
                    monitoredItem.LastError = results[ii];

                    // trace only.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                        TraceBase<TraceClientModuleInfo>.Data(tracing, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentMonitoringMode = {0}", monitoredItem.CurrentMonitoringMode);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   Result = {0}", results[ii]);
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                        TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                    }


                }

                asyncResult.Results = results;
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetMonitoringModeComplete");
                }
            }
        }

        /// <summary>
        /// Sends a <see cref="UaService.SetTriggering">SetTriggering</see> request to the server.
        /// </summary>
        /// <returns>An the results of the request.</returns>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public SetTriggeringResult SetTriggering(MonitoredItem triggeringItem, IList<MonitoredItem> linksToAdd, IList<MonitoredItem> linksToRemove, RequestSettings settings)
        {
            // Synchronous form; RecreateLinks uses it to replay stored links one triggering item
            // at a time.
            var result = BeginSetTriggering(triggeringItem, linksToAdd, linksToRemove, settings, null, null);
            return EndSetTriggering(result);
        }

        /// <summary>
        /// Begins the set triggering.
        /// </summary>
        /// <param name="triggeringItem">The triggering item.</param>
        /// <param name="linksToAdd">The links to add.</param>
        /// <param name="linksToRemove">The links to remove.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="ArgumentNullException"> If the triggering item not specified.</exception>
        /// <exception cref="ArgumentException">Issued when the both the arguments, linksToAdd and linksToRemove are either not specified or null.</exception>
        /// <exception cref="InvalidOperationException">Issued when the subscription is not in the created state.</exception>
        /// <returns>An <see cref="IAsyncResult"/> object which can be used to complete the operation later.</returns>
        public IAsyncResult BeginSetTriggering(
            MonitoredItem triggeringItem,
            IList<MonitoredItem> linksToAdd,
            IList<MonitoredItem> linksToRemove,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginSetTriggering(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                if (triggeringItem == null)
                {
                    throw new ArgumentNullException("A triggering monitored item must be specified.", "triggeringItem");
                }

                // At least one of the two lists must contain an item; both lists may be given
                // together.
                if ((linksToAdd == null || linksToAdd.Count == 0) && (linksToRemove == null || linksToRemove.Count == 0))
                {
                    throw new ArgumentException("At least one link monitored item must be added or removed.", "linksToAdd");
                }

                // Triggering needs server handles, so the subscription must be Created.
                CheckInState(State.Created);

                // The result keeps both link lists so the completion can record which links the
                // server accepted.
                var result = new SetTriggeringAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    TriggeringItem = triggeringItem,
                    LinksToAdd = linksToAdd,
                    LinksToRemove = linksToRemove
                };

                // The reply is applied to m_links in OnSetTriggeringComplete before the operation
                // completes.
                result.Session.BeginSetTriggering(this, triggeringItem, linksToAdd, linksToRemove, result.RequestSettings, OnSetTriggeringComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginSetTriggering");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server to set triggering.
        /// </summary>
        public SetTriggeringResult EndSetTriggering(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.EndSetTriggering(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (SetTriggeringAsyncResult)result;

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // The combined add and remove results, set only after m_links was updated.
                return asyncResult.Result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndSetTriggering");
                }
            }
        }

        /// <summary>
        /// Called when the set triggering operation completes.
        /// </summary>
        private void OnSetTriggeringComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnSetTriggeringComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            var asyncResult = (SetTriggeringAsyncResult)result.AsyncState;

            try
            {
                // AddResults pairs with LinksToAdd and RemoveResults with LinksToRemove by index.
                SetTriggeringResult results = asyncResult.Session.EndSetTriggering(result);

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "SetTriggeringAsyncResult {");

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   TriggeringItem {");
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "      ServerHandle = {0}", asyncResult.TriggeringItem.ServerHandle);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "      ClientHandle = {0}", asyncResult.TriggeringItem.ClientHandle);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   }");

                    if (asyncResult.LinksToAdd != null)
                    {
                        for (int ii = 0; ii < asyncResult.LinksToAdd.Count; ii++)
                        {
                            var link = asyncResult.LinksToAdd[ii];

                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   LinkToAdd {");
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "      ServerHandle = {0}", link.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "      ClientHandle = {0}", link.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "      Result = {0}", results.AddResults[ii]);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   }");
                        }
                    }

                    if (asyncResult.LinksToRemove != null)
                    {
                        for (int ii = 0; ii < asyncResult.LinksToRemove.Count; ii++)
                        {
                            var link = asyncResult.LinksToRemove[ii];

                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   LinkToRemove {");
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "      ServerHandle = {0}", link.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "      ClientHandle = {0}", link.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "      Result = {0}", results.RemoveResults[ii]);
                            TraceBase<TraceClientModuleInfo>.Data(tracing, "   }");
                        }
                    }

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // m_links records only links the server accepted, so RecreateLinks can replay
                // exactly those after a recreate.
                lock (m_lock)
                {
                    // Each accepted link is appended under its triggering item, and the dictionary
                    // and the per-trigger list are created on first use.
                    for (int ii = 0; ii < results.AddResults.Count; ii++)
                    {
                        if (results.AddResults[ii].IsGood())
                        {
                            if (m_links == null)
                            {
                                m_links = new Dictionary<MonitoredItem, List<MonitoredItem>>();
                            }

                            List<MonitoredItem> links;

                            if (!m_links.TryGetValue(asyncResult.TriggeringItem, out links))
                            {
                                links = new List<MonitoredItem>();
                                m_links.Add(asyncResult.TriggeringItem, links);
                            }

                            links.Add(asyncResult.LinksToAdd[ii]);
                        }
                    }

                    // Each good remove result removes every item of LinksToRemove from the stored
                    // list, and a missing item is logged as an internal error.
                    for (int ii = 0; ii < results.RemoveResults.Count; ii++)
                    {
                        if (results.RemoveResults[ii].IsGood())
                        {
                            List<MonitoredItem> links;

                            if (!m_links.TryGetValue(asyncResult.TriggeringItem, out links))
                            {
                                TraceBase<TraceClientModuleInfo>.Error("Internal error when removing link. TriggeringItem {0} not found.", asyncResult.TriggeringItem);
                                continue;
                            }

                            foreach (var link in asyncResult.LinksToRemove)
                            {
                                if (!links.Remove(link))
                                {
                                    TraceBase<TraceClientModuleInfo>.Error("Internal error when removing link. Linked item {0} not found.", link.NodeId);
                                }
                            }

                            // A triggering item with no links left is removed, so RecreateLinks
                            // does not replay an empty list.
                            if (links.Count == 0)
                            {
                                m_links.Remove(asyncResult.TriggeringItem);
                            }
                        }
                    }
                }

                asyncResult.Result = results;
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetTriggeringComplete");
                }
            }
        }

        /// <summary>
        /// Sends a <see cref="UaService.Republish">Republish</see> request to the server.
        /// </summary>
        /// <param name="retransmitSequenceNumber">The sequence number of the message to be retransmitted.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public NotificationMessage Republish(uint retransmitSequenceNumber)
        {
            // Synchronous republish with default settings; OnRepublishComplete also runs the
            // message through sequence tracking and the events.
            IAsyncResult result = BeginRepublish(retransmitSequenceNumber, null, null, null);
            return EndRepublish(result);
        }

        /// <summary>
        /// Sends a <see cref="UaService.Republish">Republish</see> request to the server.
        /// </summary>
        /// <param name="retransmitSequenceNumber">The sequence number of the message to be retransmitted.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">If an error occurred sending the request.</exception>
        public NotificationMessage Republish(uint retransmitSequenceNumber, RequestSettings settings)
        {
            var result = BeginRepublish(retransmitSequenceNumber, settings, null, null);
            return EndRepublish(result);
        }

        /// <summary>
        /// Begins the repulibsh.
        /// </summary>
        /// <param name="retransmitSequenceNumber">The retransmit sequence number.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        public IAsyncResult BeginRepublish(uint retransmitSequenceNumber, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginRepublish(SubscriptionId={0}, SessionId={1}, RetransmitSequenceNumber={2})", m_subscriptionId, m_session?.SessionId, retransmitSequenceNumber);
            }

            try
            {
                // No state check: a republish is allowed in any state, which Reactivate and
                // Transfer rely on while recovering.
                var result = new RepublishAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    RetransmitSequenceNumber = retransmitSequenceNumber
                };

                result.Session.BeginRepublish(this, retransmitSequenceNumber, result.RequestSettings, OnRepublishComplete, result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginRepublish");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to the server the repulish a notification message.
        /// </summary>
        public NotificationMessage EndRepublish(IAsyncResult result)
        {
            // The cast comes first because the entry trace prints the requested sequence number.
            var operation = (RepublishAsyncResult)result;

            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndRepublish(SubscriptionId={0}, SessionId={1}, RetransmitSequenceNumber={2})", 
                    m_subscriptionId, m_session?.SessionId, operation.RetransmitSequenceNumber);
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // The message stored by OnRepublishComplete; if the request faulted,
                // WaitForComplete has already thrown.
                return operation.Message;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndRepublish");
                }
            }
        }

        /// <summary>
        /// Called when the republish operation completes.
        /// </summary>
        private void OnRepublishComplete(IAsyncResult result)
        {
            var asyncResult = (RepublishAsyncResult)result.AsyncState;

            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnRepublishComplete(SubscriptionId={0}, SessionId={1}, RetransmitSequenceNumber={2})", 
                    m_subscriptionId, m_session?.SessionId, asyncResult.RetransmitSequenceNumber);
            }

            try
            {
                NotificationMessage message;
                // The session returns the message through an out parameter; it is kept so
                // EndRepublish can return it.
                asyncResult.Session.EndRepublish(result, out message);
                asyncResult.Message = message;

                // trace only.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(tracing, "Subscription.Republish {");
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   SequenceNumber = {0}", message.SequenceNumber);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishTime = {0:HH:mm:ss.fff}", message.PublishTime.ToLocalTime());
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "   NotificationData = {0}", message.NotificationData);
                    TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
                }

                // A null list means only the in-order number, the largest number and the
                // last-publish time are updated; no acknowledgements are queued and no
                // MissingSequenceNumber event is raised.
                CheckSequenceNumber(message.SequenceNumber, null);

                // Handlers see the message with the republish flag set to true, whether or not it
                // holds notifications.
                RaiseNotificationMessageReceivedEvent(message, true);
                RaiseDataChangedEvent(message, true);
                RaiseNewEventsEvent(message, true);

                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRepublishComplete");
                }
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Called when a notification message is received.
        /// </summary>
        internal void PublishReceived(
            List<uint> availableSequenceNumbers,
            bool moreNotifications,
            NotificationMessage notificationMessage)
        {
            // Runs for every publish response the session routes here: sequence tracking first,
            // then the events, then the status-change check.
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.PublishReceived (SessionId={0}, SubscriptionId={1}, sequenceNumber={2}", Session.SessionId, SubscriptionId, notificationMessage.SequenceNumber);
            }

            try
            {
                // check sequence number.
                CheckSequenceNumber(notificationMessage.SequenceNumber, availableSequenceNumbers);

                // check if empty notification.
                if (!RaiseNotificationMessageReceivedEvent(notificationMessage, false))
                {
                    // NotificationMessageReceived has already been raised for this message; a
                    // message with no notifications only sets the keep-alive flag that Reactivate
                    // reads, and the rest is skipped.
                    lock (m_lock)
                    {
                        m_lastNotificationWasKeepAlive = true;
                    }
                    return;
                }

                lock (m_lock)
                {
                    // A message with content clears the keep-alive flag, so Reactivate's next
                    // republish starts one after the last number in order.
                    m_lastNotificationWasKeepAlive = false;
                }

                // raise data changed event.
                RaiseDataChangedEvent(notificationMessage, false);

                // raise events event.
                RaiseNewEventsEvent(notificationMessage, false);

                // check if the subscription has been deleted for some reason.
                CheckStatusChangeNotification(notificationMessage);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.PublishReceived");
                }
            }
        }

        /// <summary>
        /// Get the acknowledgements for the notifications that have been received and processed.
        /// </summary>
        internal void GetAcknowledgements(SubscriptionAcknowledgementCollection acknowledgements)
        {
            // Drains the queue: each confirmed number is added once, with this subscription's id,
            // and the list is then cleared so the next publish request does not repeat it.
            lock (m_lock)
            {
                if (m_confirmedSequenceNumbers != null)
                {
                    foreach (uint sequenceNumber in m_confirmedSequenceNumbers)
                    {
                        acknowledgements.Add(new SubscriptionAcknowledgement
                        {
                            SubscriptionId = this.SubscriptionId,
                            SequenceNumber = sequenceNumber
                        });
                    }
                    m_confirmedSequenceNumbers.Clear();
                }
            }
        }

        /// <summary>
        /// Updates the connection state based on the error.
        /// </summary>
        /// <param name="newStatus">The new status.</param>
        /// <param name="error">The error.</param>
        internal void UpdateStatus(SubscriptionConnectionStatus newStatus, StatusCode error)
        {
            // The event arguments are built inside the lock and the event is raised after the lock
            // block is left. When CheckStatusChangeNotification calls this method it still holds
            // m_lock, though.
            SubscriptionStatusChangedEventArgs args = null;

            lock (m_lock)
            {
                // get the current status.
                SubscriptionConnectionStatus oldStatus = ConnectionStatus;

                // update the new status.
                ConnectionStatus = newStatus;

                // set a new state.
                State oldState = m_state;

                // Created, Transferred and WarningKeepAliveLate all map to State.Created;
                // Transferring, Error and Deleted map to their own states. Any other status leaves
                // m_state unchanged.
                switch (newStatus)
                {
                    case SubscriptionConnectionStatus.Created:
                    {
                        m_state = State.Created;
                        break;
                    }

                    case SubscriptionConnectionStatus.Transferring:
                    {
                        m_state = State.Transferring;
                        break;
                    }

                    case SubscriptionConnectionStatus.Transferred:
                    {
                        m_state = State.Created;
                        break;
                    }

                    case SubscriptionConnectionStatus.WarningKeepAliveLate:
                    {
                        m_state = State.Created;
                        break;
                    }

                    case SubscriptionConnectionStatus.Error:
                    {
                        m_state = State.Error;
                        break;
                    }

                    case SubscriptionConnectionStatus.Deleted:
                    {
                        m_state = State.Deleted;
                        break;
                    }
                }

                // update timer
                if (oldState != m_state)
                {
                    // Any state change disposes the timer unless the new state is Error, so the
                    // timer keeps running in Error.
                    if (m_state != State.Error && m_watchdogTimer != null)
                    {
                        m_watchdogTimer.Dispose();
                        m_watchdogTimer = null;
                    }

                    // On entering Created the last-publish time is reset and the timer fires every
                    // CurrentMaxKeepAliveTime ms, for example every 5000 ms. A value of 0 makes it
                    // fire once immediately, because a period of 0 turns off repetition.
                    if (m_state == State.Created)
                    {
                        m_lastPublishReceived = Utils.GetTickCount();
                        m_watchdogTimer = new Timer(OnWatchdogCycle, null, (int)CurrentMaxKeepAliveTime, (int)CurrentMaxKeepAliveTime);
                    }
                }

                // check if a state change event should be fired.
                if (oldStatus != newStatus)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceClientModuleInfo>.Info("Subscription.StatusChanged {");
                        TraceBase<TraceClientModuleInfo>.Info("   SubscriptionId = {0}", SubscriptionId);
                        TraceBase<TraceClientModuleInfo>.Info("   OldStatus = {0}", oldStatus);
                        TraceBase<TraceClientModuleInfo>.Info("   NewStatus = {0}", newStatus);
                        TraceBase<TraceClientModuleInfo>.Info("   Error = {0}", error);
                        TraceBase<TraceClientModuleInfo>.Info("}");
                    }

                    // The event is raised only when the status actually changes; moving between
                    // WarningKeepAliveLate and Created changes the status but not the state, so
                    // the timer keeps running.
                    args = new SubscriptionStatusChangedEventArgs(newStatus, oldStatus, error);
                }
            }

            if (args != null && StatusChanged != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling StatusChanged EventHandler");
                    }

                    // A handler's exception is logged and not passed on, so one failing handler
                    // cannot stop the status update.
                    StatusChanged(this, args);
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error reporting subscription status change.");
                }
                finally
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("Done StatusChanged EventHandler");
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks if watchdog timer has expired (because there are no notifications).
        /// </summary>
        private void OnWatchdogCycle(object state)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnWatchdogCycle");
            }
            
            try
            {
                long lastPublishReceived;
                SubscriptionConnectionStatus currentStatus;

                // The time and status are read together under the lock so the check below uses a
                // consistent pair.
                lock (m_lock)
                {
                    lastPublishReceived = m_lastPublishReceived;
                    currentStatus = ConnectionStatus;
                }

                // A deleted subscription is not checked, though a timer tick can still arrive
                // after deletion.
                if (currentStatus == SubscriptionConnectionStatus.Deleted)
                {
                    return;
                }

                // Late means more than one and a half keep-alive periods since the last message.
                // Example: keep-alive 5000, last message at tick 100000 gives a warning from tick
                // 107500 on.
                bool watchdogError = (lastPublishReceived + (CurrentMaxKeepAliveTime * 1.5)) < Utils.GetTickCount();

                if (TraceBase<TraceStackModuleInfo>.IncludeData)
                {
                    TraceBase<TraceStackModuleInfo>.Data("Subscription.Watchdog {{ LastPublishReceived={0} CurrentMaxKeepAliveTime={1} WatchdogError={2} }}", lastPublishReceived, CurrentMaxKeepAliveTime, watchdogError);
                }

                if (watchdogError)
                {
                    // The warning maps to State.Created, so the timer keeps running and a later
                    // tick can report recovery.
                    UpdateStatus(SubscriptionConnectionStatus.WarningKeepAliveLate, new StatusCode(StatusCodes.BadCommunicationError, "Subscription is not receiving publishes."));
                }
                else
                {
                    // Once messages arrive again, the status returns to Created; StatusChanged
                    // fires only if the status was different before.
                    UpdateStatus(SubscriptionConnectionStatus.Created, StatusCodes.Good);
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected handling subscription watchdog timer.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnWatchdogCycle");
                }
            }
        }

        /// <summary>
        /// Raises the notification message received event if there is at least notification.
        /// </summary>
        /// <returns>True if event was raised.</returns>
        private bool RaiseNotificationMessageReceivedEvent(NotificationMessage message, bool republish)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeData)
            {
                TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                TraceBase<TraceClientModuleInfo>.Data(tracing, "NotificationMessage {");
                TraceBase<TraceClientModuleInfo>.Data(tracing, "   SequenceNumber = {0}", message.SequenceNumber);
                TraceBase<TraceClientModuleInfo>.Data(tracing, "   PublishTime = {0:HH:mm:ss.fff}", message.PublishTime.ToLocalTime());

                if (message.NotificationData != null)
                {
                    foreach (ExtensionObject notification in message.NotificationData)
                    {
                        TraceBase<TraceClientModuleInfo>.Data(tracing, "   NotificationData = {0}", notification);
                    }
                }

                TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
            }

            // Handlers can set Confirmed on these args, and it is read after they return.
            NotificationMessageReceivedEventArgs args = new NotificationMessageReceivedEventArgs(message, republish);

            // The event is raised for keep-alives too, before the emptiness check below.
            if (NotificationMessageReceived != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling NotificationMessageReceived EventHandler");
                    }

                    NotificationMessageReceived(this, args);
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising NotificationMessageReceived event.");
                }
                finally
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Done NotificationMessageReceived EventHandler");
                    }
                }
            }

            // An empty message counts as a keep-alive: it returns false and is never queued for
            // acknowledgement, whatever the handler set.
            if (message.NotificationData == null || message.NotificationData.Count == 0)
            {
                return false;
            }

            // check if the notification was confirmed.
            if (args.Confirmed)
            {
                // A confirmed number is queued once; GetAcknowledgements later sends it to the
                // server and clears the queue.
                lock (m_lock)
                {
                    if (m_confirmedSequenceNumbers == null)
                    {
                        m_confirmedSequenceNumbers = new List<uint>();
                    }

                    if (!m_confirmedSequenceNumbers.Contains(message.SequenceNumber))
                    {
                        m_confirmedSequenceNumbers.Add(message.SequenceNumber);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Raises the data changed event for all data changes contained in the notification message.
        /// </summary>
        private void RaiseDataChangedEvent(NotificationMessage message, bool republish)
        {
            // The list is built under the lock and the event is raised after the lock is released.
            List<DataChange> dataChanges = new List<DataChange>();

            // assumes the notification iean array of extension objects decoded from the encoeable objects.
            lock (m_lock)
            {
                // Only DataChangeNotification bodies are handled here; event and status bodies are
                // handled by the other two methods.
                foreach (ExtensionObject extension in message.NotificationData)
                {
                    DataChangeNotification notification = extension.Body as DataChangeNotification;

                    if (notification != null)
                    {
                        foreach (MonitoredItemNotification data in notification.MonitoredItems)
                        {
                            MonitoredItem monitoredItem = null;

                            // A handle missing from the table, for example after a delete, drops
                            // the notification.
                            if (m_monitoredItemsByClientHandle.TryGetValue(data.ClientHandle, out monitoredItem))
                            {
                                var dataMonitoredItem = monitoredItem as DataMonitoredItem;

                                if (dataMonitoredItem != null)
                                {
                                    // LastValue is replaced when none exists yet, when the new
                                    // value has no source timestamp (DateTime.MinValue), or when
                                    // it is newer; an older republished value does not overwrite a
                                    // newer one.
                                    if (dataMonitoredItem.LastValue == null
                                        || data.Value.SourceTimestamp == DateTime.MinValue
                                        || dataMonitoredItem.LastValue.SourceTimestamp < data.Value.SourceTimestamp)
                                    {
                                        dataMonitoredItem.LastValue = data.Value;
                                    }
                                }

                                // Added for any known handle; for an item that is not a
                                // DataMonitoredItem, the entry's MonitoredItem is null.
                                dataChanges.Add(new DataChange
                                {
                                    MonitoredItem = monitoredItem as DataMonitoredItem,
                                    Value = data.Value,
                                    Republish = republish
                                });
                            }
                        }
                    }
                }
            }

            // raise event.
            if (dataChanges.Count > 0)
            {
                // The delegate is copied once, so the check and the call use the same value.
                var handler = DataChanged;

                if (handler != null)
                {
                    try
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling DataChanged EventHandler");
                        }

                        handler(this, new DataChangedEventArgs(dataChanges));
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising data change event.");
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow("Done DataChanged EventHandler");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the events event for all events contained in the notification message.
        /// </summary>
        private void RaiseNewEventsEvent(NotificationMessage message, bool republish)
        {
            // The list is built under the lock, and the handlers are called after it is released.
            List<NewEvent> events = new List<NewEvent>();
            bool eventsHandled = false;

            // assumes the notification is an array of extension objects decoded from the encoeable objects.
            lock (m_lock)
            {
                foreach (ExtensionObject extension in message.NotificationData)
                {
                    EventNotificationList notification = extension.Body as EventNotificationList;

                    if (notification != null)
                    {
                        foreach (EventFieldList eventFieldList in notification.Events)
                        {
                            MonitoredItem monitoredItem = null;

                            if (m_monitoredItemsByClientHandle.TryGetValue(eventFieldList.ClientHandle, out monitoredItem))
                            {
                                var eventMonitoredItem = monitoredItem as EventMonitoredItem;

                                if (eventMonitoredItem != null)
                                {
                                    // Remembers whether any matched item has its own NewEvents
                                    // handler, so the grouping below runs only when needed.
                                    eventsHandled |= eventMonitoredItem.HasNewEventsEventHandler;
                                    events.Add(new NewEvent
                                    {
                                        MonitoredItem = eventMonitoredItem,
                                        Event = eventFieldList,
                                        Republish = republish
                                    });
                                }
                            }
                        }
                    }
                }
            }

            // raise event.
            if (events.Count > 0)
            {
                if (eventsHandled)
                {
                    // Events are grouped by client handle, and each item with its own handler
                    // receives only its own events. The subscription-level NewEvents still
                    // receives all events afterwards.
                    foreach (var monitoredItemGroup in events.Where(e => e.MonitoredItem.HasNewEventsEventHandler).GroupBy(e => e.MonitoredItem.ClientHandle))
                    {
                        monitoredItemGroup.First().MonitoredItem.RaiseNewEvents(monitoredItemGroup.ToList());
                    }
                }
                var handler = NewEvents;

                if (handler != null)
                {
                    try
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling NewEvents EventHandler");
                        }

                        handler(this, new NewEventsEventArgs(events));
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising events event.");
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow("Done NewEvents EventHandler");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the recreate recreated event.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void RaiseRecreatedEvent(SubscriptionRecreatedEventArgs args)
        {
            // The delegate is copied once; an exception from a handler is logged only when error
            // tracing is on, and is never passed on.
            var handler = Recreated;

            if (handler != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling Recreated EventHandler");
                    }

                    handler(this, args);
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising Recreated event");
                    }
                }
                finally
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Done Recreated EventHandler");
                    }
                }
            }
        }

        /// <summary>
        /// Checks that the notification has the expected sequence number.
        /// </summary>
        private void CheckSequenceNumber(uint sequenceNumber, List<uint> availableSequenceNumbers)
        {
            MissingSequenceNumberEventArgs args = null;
            uint largestSequenceNumber = 0;

            lock (m_lock)
            {
                // Any message, including keep-alives and republished ones, resets the time the
                // watchdog compares against.
                m_lastPublishReceived = Utils.GetTickCount();

                // check if the new sequence number was expected.
                if (m_lastNumberInSequence + 1 == sequenceNumber)
                {
                    // The in-order number advances only when exactly the next number arrives.
                    // Example: with last 7, number 8 sets it to 8, but number 10 leaves it at 7
                    // and raises the largest to 10.
                    m_lastNumberInSequence = sequenceNumber;
                }

                // track the largest sequence number seen.
                if (m_largestSequenceNumber < sequenceNumber)
                {
                    // The largest number seen is tracked separately, so a gap shows up as largest
                    // > in-order.
                    m_largestSequenceNumber = sequenceNumber;
                }

                // check if the subscription knows what sequence numbers are unconfirmed.
                if (availableSequenceNumbers != null)
                {
                    // The server's list of messages it still holds replaces the previous one.
                    m_availableSequenceNumbers = availableSequenceNumbers;

                    // confirm any old sequence numbers for the server.
                    for (int ii = 0; ii < m_availableSequenceNumbers.Count; ii++)
                    {
                        // Held numbers below the in-order number are acknowledged automatically.
                        // Example: last 8 with available [6, 7, 8, 9] queues 6 and 7; 8 waits for
                        // a handler to confirm it.
                        if (m_lastNumberInSequence > m_availableSequenceNumbers[ii])
                        {
                            if (m_confirmedSequenceNumbers == null)
                            {
                                m_confirmedSequenceNumbers = new List<uint>();
                            }

                            if (!m_confirmedSequenceNumbers.Contains(m_availableSequenceNumbers[ii]))
                            {
                                m_confirmedSequenceNumbers.Add(m_availableSequenceNumbers[ii]);
                            }
                        }
                    }

                    // check if the server is missing sequence numbers.
                    if (m_largestSequenceNumber > m_lastNumberInSequence)
                    {
                        // check if a republish needs to be done.
                        if (m_state == State.Created)
                        {
                            // A gap is reported only in Created. Example: last 7 and largest 10
                            // tell the handler that 8 and 9 are missing, so it can republish them.
                            args = new MissingSequenceNumberEventArgs(
                                sequenceNumber,
                                m_lastNumberInSequence,
                                m_largestSequenceNumber,
                                availableSequenceNumbers);
                        }

                        // Copied so the value can be used after the lock is released.
                        largestSequenceNumber = m_largestSequenceNumber;
                    }
                }
            }

            // trace only.
            if (TraceBase<TraceClientModuleInfo>.IncludeData)
            {
                TraceBlock tracing = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                TraceBase<TraceClientModuleInfo>.Data(tracing, "SequenceNumbers {");
                TraceBase<TraceClientModuleInfo>.Data(tracing, "   SubscriptionId = {0}", m_subscriptionId);
                TraceBase<TraceClientModuleInfo>.Data(tracing, "   CurrentSequenceNumber = {0}", sequenceNumber);
                TraceBase<TraceClientModuleInfo>.Data(tracing, "   LastNumberInSequence = {0}", m_lastNumberInSequence);
                TraceBase<TraceClientModuleInfo>.Data(tracing, "   LargestSequenceNumber = {0}", m_largestSequenceNumber);
                TraceBase<TraceClientModuleInfo>.Data(tracing, "   AvailableSequenceNumbers = {0}", new Variant(availableSequenceNumbers));
                TraceBase<TraceClientModuleInfo>.Data(tracing, "}");

                TraceBase<TraceClientModuleInfo>.EndDataBlock(tracing);
            }

            // The handler is called outside the lock, so it may republish, and that path takes the
            // lock again.
            if (args != null)
            {
                var handler = MissingSequenceNumber;

                if (handler != null)
                {
                    try
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling MissingSequenceNumber EventHandler");
                        }

                        handler(this, args);

                        // Reset asks to accept the gap: the in-order number jumps to the largest,
                        // for example from 7 to 10, so 11 is expected next.
                        if (args.Reset)
                        {
                            lock (m_lock)
                            {
                                // re-synch unless another publish was received while processing the callback.
                                if (m_lastNumberInSequence < largestSequenceNumber)
                                {
                                    m_lastNumberInSequence = largestSequenceNumber;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising MissingSequenceNumber EventHandler.");
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                        {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow("Done MissingSequenceNumber EventHandler");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the status changed event if a StatusChangeNotification is contained in the notification message.
        /// </summary>
        private void CheckStatusChangeNotification(NotificationMessage message)
        {
            // Called with m_lock held; UpdateStatus can take the same lock again on this thread
            // because Monitor locks are reentrant.
            lock (m_lock)
            {
                // assumes the notification is an array of extension objects decoded from the encoeable objects.
                foreach (ExtensionObject extension in message.NotificationData)
                {
                    StatusChangeNotification notification = extension.Body as StatusChangeNotification;

                    if (notification != null)
                    {
                        // Only the raw code is compared, so the status is matched regardless of
                        // any extra bits in it.
                        uint statusCode = notification.Status.Code;

                        // A transfer to another session or a server-side timeout ends this
                        // subscription, so it moves to Deleted with that status as the reason,
                        // which also stops the watchdog.
                        if (statusCode == StatusCodes.GoodSubscriptionTransferred || statusCode == StatusCodes.BadTimeout)
                        {
                            UpdateStatus(SubscriptionConnectionStatus.Deleted, notification.Status);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks that the subscription is in the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        private void CheckInState(State state)
        {
            // The message names the current state so the caller can see why the operation was
            // refused.
            if (m_state != state)
            {
                throw new InvalidOperationException("The operation is not available because the subscription is in the '" + m_state + "' state.");
            }
        }

        /// <summary>
        /// Checks that the subscription is not in the specified state.
        /// </summary>
        private void CheckNotInState(State state)
        {
            // Used where any state but one is acceptable, as in BeginDelete.
            if (m_state == state)
            {
                throw new InvalidOperationException("The operation is not available because the subscription is in the '" + m_state + "' state.");
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Replaced only through ChangeSession; every service call and publishing start goes
        /// through it.
        /// </summary>
        private Session m_session;
        private uint m_subscriptionId;
        /// <summary>
        /// Starts at Deleted (0); only UpdateStatus assigns it, and the Begin methods read it
        /// through CheckInState.
        /// </summary>
        private State m_state;
        /// <summary>
        /// The table that routes incoming notifications by client handle; all changes happen under
        /// m_lock.
        /// </summary>
        private readonly Dictionary<uint, MonitoredItem> m_monitoredItemsByClientHandle;
        /// <summary>
        /// Snapshot rebuilt from the table after changes and returned by MonitoredItems; between
        /// rebuilds it can still list items already removed from the table.
        /// </summary>
        private MonitoredItem[] m_monitoredItems;
        /// <summary>
        /// Triggering item to the linked items the server accepted; null while there are none, and
        /// replayed by RecreateLinks after a recreate.
        /// </summary>
        private Dictionary<MonitoredItem, List<MonitoredItem>> m_links;
        /// <summary>
        /// Exists while the state is Created and is kept through Error; UpdateStatus creates and
        /// disposes it.
        /// </summary>
        private Timer m_watchdogTimer;
        /// <summary>
        /// Tick count of the last message received, set by CheckSequenceNumber and when entering
        /// Created, and read by the watchdog.
        /// </summary>
        private long m_lastPublishReceived;
        /// <summary>
        /// The last number reached without a gap, or the largest number after a Reset; it decides
        /// where republishing starts.
        /// </summary>
        private uint m_lastNumberInSequence;
        /// <summary>
        /// True when the last publish carried no notifications; Reactivate then starts republishing
        /// at m_lastNumberInSequence itself.
        /// </summary>
        private bool m_lastNotificationWasKeepAlive;
        /// <summary>
        /// Largest number seen; compared with m_lastNumberInSequence to detect gaps.
        /// </summary>
        private uint m_largestSequenceNumber;
        /// <summary>
        /// The most recent list of held messages from a publish response.
        /// </summary>
        private List<uint> m_availableSequenceNumbers;
        /// <summary>
        /// Numbers queued for acknowledgement; created on first use and emptied by
        /// GetAcknowledgements.
        /// </summary>
        private List<uint> m_confirmedSequenceNumbers;
        /// <summary>
        /// Source of client handles, saved by SaveAll, restored by LoadAll and raised by the handle
        /// setters.
        /// </summary>
        private int m_itemCounter;
        /// <summary>
        /// Guards the item table, snapshot, links, sequence bookkeeping, confirmations and status.
        /// </summary>
        private readonly object m_lock = new object();
        #endregion

        #region Async Methods
        /// <summary>
        /// An async method to create the subscription.
        /// </summary>
        public Task CreateAsync(RequestSettings settings)
        {
            // FromAsync calls BeginCreate(settings, callback, null) and completes the task from
            // EndCreate, so a fault reaches the task as an exception.
            return Task.Factory.FromAsync<RequestSettings>(
                BeginCreate,
                EndCreate,
                settings,
                null);
        }

        /// <summary>
        /// An async method to modify the subscription.
        /// </summary>
        public Task ModifyAsync(RequestSettings settings)
        {
            // Same adapter for modify; the task completes after any SetPublishingMode follow-up as
            // well.
            return Task.Factory.FromAsync<RequestSettings>(
                BeginModify,
                EndModify,
                settings,
                null);
        }

        /// <summary>
        /// An async method to delete the subscription.
        /// </summary>
        public Task DeleteAsync(RequestSettings settings)
        {
            // Same adapter for delete; the settings supply the timeout, as in BeginDelete.
            return Task.Factory.FromAsync<RequestSettings>(
                BeginDelete,
                EndDelete,
                settings,
                null);
        }

        /// <summary>
        /// An async method to create monitored items.
        /// </summary>
        public Task<List<StatusCode>> CreateMonitoredItemsAsync(IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            // Uses DefaultTimestampsToReturn, as the synchronous overloads do.
            return CreateMonitoredItemsAsync(monitoredItems, DefaultTimestampsToReturn, settings);
        }

        /// <summary>
        /// An async method to create monitored items.
        /// </summary>
        public Task<List<StatusCode>> CreateMonitoredItemsAsync(IList<MonitoredItem> monitoredItems, TimestampsToReturn timestampsToReturn, RequestSettings settings)
        {
            // The three-argument FromAsync overload maps the items, timestamps and settings onto
            // BeginCreateMonitoredItems.
            return Task.Factory.FromAsync<IList<MonitoredItem>, TimestampsToReturn, RequestSettings, List<StatusCode>>(
                BeginCreateMonitoredItems,
                EndCreateMonitoredItems,
                monitoredItems,
                timestampsToReturn,
                settings,
                null);
        }

        /// <summary>
        /// An async method to modify monitored items.
        /// </summary>
        public Task<List<StatusCode>> ModifyMonitoredItemsAsync(IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            // Uses DefaultTimestampsToReturn, matching the synchronous overloads.
            return ModifyMonitoredItemsAsync(monitoredItems, DefaultTimestampsToReturn, settings);
        }

        /// <summary>
        /// An async method to modify monitored items.
        /// </summary>
        public Task<List<StatusCode>> ModifyMonitoredItemsAsync(IList<MonitoredItem> monitoredItems, TimestampsToReturn timestampsToReturn, RequestSettings settings)
        {
            // The same three-argument adapter for modify; results arrive in the order of the items
            // passed.
            return Task.Factory.FromAsync<IList<MonitoredItem>, TimestampsToReturn, RequestSettings, List<StatusCode>>(
                BeginModifyMonitoredItems,
                EndModifyMonitoredItems,
                monitoredItems,
                timestampsToReturn,
                settings,
                null);
        }

        /// <summary>
        /// An async method to delete monitored items.
        /// </summary>
        public Task<List<StatusCode>> DeleteMonitoredItemsAsync(IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            // The two-argument FromAsync overload maps the items and settings onto
            // BeginDeleteMonitoredItems.
            return Task.Factory.FromAsync<IList<MonitoredItem>, RequestSettings, List<StatusCode>>(
                BeginDeleteMonitoredItems,
                EndDeleteMonitoredItems,
                monitoredItems,
                settings,
                null);
        }

        /// <summary>
        /// An async method to set monitoring mode.
        /// </summary>
        public Task<List<StatusCode>> SetMonitoringModeAsync(MonitoringMode monitoringMode, IList<MonitoredItem> monitoredItems, RequestSettings settings)
        {
            // The three arguments map onto BeginSetMonitoringMode in its parameter order.
            return Task.Factory.FromAsync<MonitoringMode, IList<MonitoredItem>, RequestSettings, List<StatusCode>>(
                BeginSetMonitoringMode,
                EndSetMonitoringMode,
                monitoringMode,
                monitoredItems,
                settings,
                null);
        }

        /// <summary>
        /// An async method to set triggering.
        /// </summary>
        public Task<SetTriggeringResult> SetTriggeringAsync(MonitoredItem triggeringItem, IList<MonitoredItem> linksToAdd, IList<MonitoredItem> linksToRemove, RequestSettings settings)
        {
            // BeginSetTriggering takes four arguments before the callback, more than FromAsync's
            // argument overloads accept, so a lambda captures them and passes on only the callback
            // and state.
            return Task.Factory.FromAsync<SetTriggeringResult>(
                (c, d) => BeginSetTriggering(triggeringItem, linksToAdd, linksToRemove, settings, c, d),
                EndSetTriggering,
                null);
        }

        /// <summary>
        /// An async method to re-publish a notification message.
        /// </summary>
        public Task<NotificationMessage> RepublishAsync(uint retransmitSequenceNumber, RequestSettings settings)
        {
            // The two-argument adapter maps the sequence number and settings onto BeginRepublish,
            // and the task's value is the republished message.
            return Task.Factory.FromAsync<uint, RequestSettings, NotificationMessage>(
                BeginRepublish,
                EndRepublish,
                retransmitSequenceNumber,
                settings,
                null);
        }
        #endregion
    }
}
