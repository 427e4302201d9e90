/*
 * Maps the fields of a client-side object onto nodes below a root node on an OPC UA server, reads,
 * writes or monitors those nodes, and builds descriptions of object types and methods by browsing
 * the address space. Each operation uses the Begin/End pattern: a public Begin method checks its
 * arguments, fills a state object and, for read, write and subscribe, first waits for a connect
 * when needed. Callbacks then chain server calls, each storing results on that state and starting
 * the next step, until OperationCompleted or Fault ends the chain. The End methods block on the
 * state and return what the chain gathered, and the synchronous and Task-based methods only wrap
 * those Begin/End pairs. Read, write and subscribe share a handle whose LastResults list holds one
 * status per mapping, and subscriptions route server data changes back into the mapped instances
 * through one shared Subscription and the ObjectChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

/// <summary>
/// Browses the address space to construct types.
/// </summary>
public class ModelManager : SessionMethodHelper
{
    /// <summary>
    /// Shared subscription for every Subscribe call on this manager. It is set by the subscription
    /// constructor or, when still null, by OnCreateSubscriptionComplete after the first subscribe
    /// creates one, and Subscription_DataChanged is attached at both points. BeginUnsubscribe
    /// throws while it is null, and Dispose detaches the handler from whatever instance it holds
    /// then.
    /// </summary>
    private Subscription m_subscription;

    /// <summary>
    /// Creates a model manager for an application.
    /// </summary>
    public ModelManager(ApplicationInstanceBase application) : base(application)
    {
    }

    /// <summary>
    /// Creates a model manager for a session.
    /// </summary>
    public ModelManager(Session session) : base(session)
    {
    }

    /// <summary>
    /// Creates a model manager that uses an existing subscription.
    /// </summary>
    public ModelManager(Subscription subscription) : base(subscription != null ? subscription.Session : null)
    {
        // The handler is attached here so that data changes from monitored items created by this
        // manager, which carry MonitoredModelMapping user data, reach their instances;
        // BeginSubscribe then reuses this subscription instead of creating its own.
        m_subscription = subscription;
        m_subscription.DataChanged += new DataChangedEventHandler(Subscription_DataChanged);
    }

    /// <summary>
    /// Releases the resources used by the object.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The base class is disposed first; the handler is then removed from the shared
        // subscription, if any.
        base.Dispose(disposing);

        // Detaching stops later data changes from being pushed into instances through this
        // manager; the subscription object itself is not deleted here.
        if (m_subscription != null)
        {
            m_subscription.DataChanged -= new DataChangedEventHandler(Subscription_DataChanged);
        }
    }

    #region Read
    /// <summary>
    /// Reads the values of an instance below the root node.
    /// </summary>
    public ModelHandle Read(NodeId rootId, object instanceOrHandle)
    {
        // Blocking form: starts the chain with no callback and waits in EndRead at once, so the
        // calling thread is held until connect, translation and read have all finished.
        IAsyncResult result = BeginRead(rootId, instanceOrHandle, null, null);
        return EndRead(result);
    }

    /// <summary>
    /// Begins reading the values of an instance below the root node.
    /// </summary>
    public IAsyncResult BeginRead(NodeId rootId, object instanceOrHandle, AsyncCallback callback, object callbackData)
    {
        // Argument checks throw synchronously, before any state object exists; every later failure
        // is stored on the state through Fault instead.
        if (NodeId.IsNull(rootId))
        {
            throw new ArgumentNullException("rootId");
        }

        if (instanceOrHandle == null)
        {
            throw new ArgumentNullException("instanceOrHandle");
        }

        // Session is captured now so each callback can compare it with the manager's current
        // Session; a mismatch means the session changed during the operation and the chain ends
        // with BadOperationAbandoned.
        ReadAsyncState ar = new ReadAsyncState(callback, callbackData, DefaultTimeout)
        {
            Session = Session,
            RootId = rootId,
            InstanceOrHandle = instanceOrHandle
        };

        // When disconnected, the read is deferred: OnReadConnectComplete resumes it once the
        // connect finishes, and the state is returned to the caller straight away.
        if (!IsConnected)
        {
            BeginConnect(new AsyncCallback(OnReadConnectComplete), ar);
            // Session is read again after BeginConnect, so the state holds the session object as
            // it stands once the connect has started; OnReadConnectComplete calls EndConnect on it
            // and compares it with Session.
            ar.Session = Session;
            return ar;
        }

        // Errors while building or sending the first request are stored on the state rather than
        // thrown, so the caller sees the failure when waiting in EndRead.
        try
        {
            BeginRead(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }

        return ar;
    }

    /// <summary>
    /// Finishes an asynchronous read.
    /// </summary>
    public ModelHandle EndRead(IAsyncResult result)
    {
        // Only states created by BeginRead pass; any other IAsyncResult, including a
        // WriteAsyncState, which is a sibling type and not a subclass, is rejected.
        ReadAsyncState ar = result as ReadAsyncState;

        if (ar == null)
        {
            throw new ArgumentNullException("result");
        }

        // After the wait the handle is returned even when some mappings failed; per-mapping
        // outcomes are in Handle.LastResults. Handle is still null if the chain stopped before
        // GetModelHandle ran, for example on a failed connect.
        AsyncResultBase.WaitForComplete(ar);
        return ar.Handle;
    }

    /// <summary>
    /// Connect continuation shared by read and write, since BeginWrite registers it too; the
    /// runtime type of the state decides which chain resumes.
    /// </summary>
    private void OnReadConnectComplete(IAsyncResult result)
    {
        ModelManagerAsyncResult ar = (ModelManagerAsyncResult)result.AsyncState;

        try
        {
            // EndConnect finishes the connect on the captured session; any connect error lands in
            // the catch and faults the operation.
            ar.Session.EndConnect(result);

            // If the manager's Session changed while connecting, the captured one is stale, and
            // continuing would mix two sessions, so the operation is abandoned.
            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            // WriteAsyncState is matched first; any other state arriving here is taken to be a
            // ReadAsyncState, because subscribe registers its own continuation.
            if (ar is WriteAsyncState writeState)
            {
                BeginWrite(writeState);
            }
            else
            {
                BeginRead((ReadAsyncState)ar);
            }
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }

    /// <summary>
    /// Read step: builds the handle on first use, resolves missing NodeIds with one
    /// TranslateBrowsePath request when needed, and otherwise sends one Read request for every
    /// accessible mapping that already has a NodeId.
    /// </summary>
    private void BeginRead(ReadAsyncState ar)
    {
        // Handle is null on a fresh state; the setup below must run before anything else, because
        // it makes LastResults index-aligned with Mappings.
        if (ar.Handle == null)
        {
            ar.Handle = GetModelHandle(ar.Session, ar.InstanceOrHandle);

            bool translateNeeded = false;
            // LastResults is rebuilt with one Good entry per mapping, so later steps can overwrite
            // a status by mapping index; for example five mappings give five Good entries, and a
            // failed translation of mapping 3 later replaces only the fourth.
            ar.Handle.LastResults.Clear();

            for (int ii = 0; ii < ar.Handle.Mappings.Count; ii++)
            {
                ModelMapping mapping = ar.Handle.Mappings[ii];
                ar.Handle.LastResults.Add((StatusCode)StatusCodes.Good);

                // Translation is needed if any mapping with a nonzero AccessLevel still lacks a
                // NodeId; mappings with AccessLevel 0 are skipped by every step.
                if (mapping.AccessLevel != 0 && NodeId.IsNull(mapping.NodeId))
                {
                    translateNeeded = true;
                }
            }

            if (translateNeeded)
            {
                // GetBrowsePaths returns one path for each mapping with a nonzero AccessLevel,
                // including ones that already have a NodeId, each tagged with its mapping index in
                // UserData.
                ar.PathsToTranslate = GetBrowsePaths(ar.RootId, ar.Handle.Mappings, ar.Handle.LastResults);

                if (ar.PathsToTranslate.Count == 0)
                {
                    ar.OperationCompleted();
                    return;
                }

                ServiceClient.BeginTranslateBrowsePath(Session, ar.PathsToTranslate, DefaultRequestSettings, new AsyncCallback(OnReadTranslateComplete), ar);
                return;
            }
        }

        // Reached when every accessible mapping already has a NodeId, for example when a handle
        // returned by an earlier call is passed in again, because SetNodeId stored the resolved
        // ids on its mappings.
        ar.ValuesToRead = GetReadValueIds(ar.RootId, ar.Handle.Mappings, ar.Handle.LastResults);

        // With nothing to read, LastResults stays all Good and the handle is returned unchanged.
        if (ar.ValuesToRead.Count == 0)
        {
            ar.OperationCompleted();
            return;
        }

        // The read asks for no timestamps; OnReadReadComplete matches responses to requests by
        // position and uses each request's UserData to find the mapping index.
        ServiceClient.BeginRead(Session, ar.ValuesToRead, 0, TimestampsToReturn.Neither, DefaultRequestSettings, new AsyncCallback(OnReadReadComplete), ar);
    }

    /// <summary>
    /// Continuation after translation: stores each resolved NodeId on its mapping, then reads only
    /// the mappings whose AccessLevel has bit value 2 set, building the read list here instead of
    /// calling GetReadValueIds.
    /// </summary>
    private void OnReadTranslateComplete(IAsyncResult result)
    {
        ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

        try
        {
            // Results are collected first; the session check below then decides whether they may
            // be used.
            List<BrowsePathResult> results = ServiceClient.EndTranslateBrowsePath(ar.Session, result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            // Fewer results than paths means responses cannot be paired with mappings, so the
            // whole operation fails instead of guessing.
            if (results == null || results.Count < ar.PathsToTranslate.Count)
            {
                ar.Fault((StatusCode)StatusCodes.BadUnknownResponse);
                return;
            }

            List<ReadValueId> valuesToRead = new List<ReadValueId>();

            for (int ii = 0; ii < results.Count; ii++)
            {
                // UserData carries the mapping index set in GetBrowsePaths; for example, if only
                // mappings 0 and 3 are accessible, results[1] belongs to Mappings[3].
                int index = (int)ar.PathsToTranslate[ii].UserData;
                ModelMapping mapping = ar.Handle.Mappings[index];

                // SetNodeId records failures in LastResults and returns false, so a path that
                // failed is neither read nor tried again in this call.
                if (SetNodeId(index, mapping, results[ii], ar))
                {
                    // Bit value 2 of AccessLevel gates reads: a resolved mapping without it gets
                    // BadNotReadable and is left out of the request.
                    if ((mapping.AccessLevel & 2) == 0)
                    {
                        ar.Handle.LastResults[index] = (StatusCode)StatusCodes.BadNotReadable;
                    }
                    else
                    {
                        // An AttributeId of 0 on a mapping stands for the Value attribute;
                        // UserData keeps the mapping index for OnReadReadComplete.
                        valuesToRead.Add(new ReadValueId()
                        {
                            NodeId = mapping.NodeId,
                            AttributeId = mapping.AttributeId == 0 ? Attributes.Value : mapping.AttributeId,
                            UserData = index
                        });
                    }
                }
            }

            ar.ValuesToRead = valuesToRead;

            // Every translated mapping failed or was unreadable, so the operation completes with
            // those statuses in LastResults and no read request.
            if (ar.ValuesToRead.Count == 0)
            {
                ar.OperationCompleted();
                return;
            }

            ServiceClient.BeginRead(Session, ar.ValuesToRead, 0, TimestampsToReturn.Neither, DefaultRequestSettings, new AsyncCallback(OnReadReadComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }

    /// <summary>
    /// Final read step: pushes each returned DataValue into the instance through
    /// ModelMapper.SetValue and records the outcome per mapping.
    /// </summary>
    private void OnReadReadComplete(IAsyncResult result)
    {
        ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

        try
        {
            List<DataValue> values = ServiceClient.EndRead(ar.Session, result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            // The server must return at least one value per request; otherwise the values cannot
            // be matched to mappings.
            if (values == null || values.Count < ar.ValuesToRead.Count)
            {
                ar.Fault((StatusCode)StatusCodes.BadUnknownResponse);
                return;
            }

            for (int ii = 0; ii < values.Count; ii++)
            {
                // The mapping index comes from the request's UserData, so gaps left by skipped
                // mappings do not shift the pairing.
                int index = (int)ar.ValuesToRead[ii].UserData;
                ModelMapping mapping = ar.Handle.Mappings[index];
                // mapping.StatusCode is read after SetValue and copied into LastResults, so the
                // reported status is the one left on the mapping by that call.
                ModelMapper.SetValue(Session, mapping, values[ii]);
                ar.Handle.LastResults[index] = mapping.StatusCode;
            }

            ar.OperationCompleted();
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }
    #endregion

    #region Write
    /// <summary>
    /// Writes the values of an instance below the root node.
    /// </summary>
    public ModelHandle Write(NodeId rootId, object instanceOrHandle)
    {
        // Blocking form of the write chain; waits in EndWrite until connect, translation and write
        // have finished.
        IAsyncResult result = BeginWrite(rootId, instanceOrHandle, null, null);
        return EndWrite(result);
    }

    /// <summary>
    /// Begins writing the values of an instance below the root node.
    /// </summary>
    public IAsyncResult BeginWrite(NodeId rootId, object instanceOrHandle, AsyncCallback callback, object callbackData)
    {
        // Same synchronous argument checks as BeginRead; nothing is sent when they throw.
        if (NodeId.IsNull(rootId))
        {
            throw new ArgumentNullException("rootId");
        }

        if (instanceOrHandle == null)
        {
            throw new ArgumentNullException("instanceOrHandle");
        }

        // The state captures Session for the same stale-session check used by the read chain.
        WriteAsyncState ar = new WriteAsyncState(callback, callbackData, DefaultTimeout)
        {
            Session = Session,
            RootId = rootId,
            InstanceOrHandle = instanceOrHandle
        };

        // Writes resume through OnReadConnectComplete as well; that method dispatches on the state
        // type, so a WriteAsyncState continues in the private BeginWrite.
        if (!IsConnected)
        {
            BeginConnect(new AsyncCallback(OnReadConnectComplete), ar);
            ar.Session = Session;
            return ar;
        }

        try
        {
            BeginWrite(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }

        return ar;
    }

    /// <summary>
    /// Finishes an asynchronous write.
    /// </summary>
    public ModelHandle EndWrite(IAsyncResult result)
    {
        // Only states created by BeginWrite pass; a ReadAsyncState is rejected.
        WriteAsyncState ar = result as WriteAsyncState;

        if (ar == null)
        {
            throw new ArgumentNullException("result");
        }

        // Returns the handle after the wait; per-mapping write statuses are in Handle.LastResults.
        AsyncResultBase.WaitForComplete(ar);
        return ar.Handle;
    }

    /// <summary>
    /// Write step with the same shape as the read step, but the server request carries values taken
    /// from the instance and only mappings with AccessLevel bit value 1 are written.
    /// </summary>
    private void BeginWrite(WriteAsyncState ar)
    {
        if (ar.Handle == null)
        {
            ar.Handle = GetModelHandle(ar.Session, ar.InstanceOrHandle);
            // LastResults is reset before the loop adds one Good entry per mapping, keeping its
            // indexes aligned with Mappings.
            ar.Handle.LastResults.Clear();

            bool translateNeeded = false;

            for (int ii = 0; ii < ar.Handle.Mappings.Count; ii++)
            {
                ModelMapping mapping = ar.Handle.Mappings[ii];
                ar.Handle.LastResults.Add((StatusCode)StatusCodes.Good);

                // Any accessible mapping without a NodeId triggers translation, including
                // read-only ones, because GetBrowsePaths does not look at the write bit.
                if (mapping.AccessLevel != 0 && NodeId.IsNull(mapping.NodeId))
                {
                    translateNeeded = true;
                }
            }

            if (translateNeeded)
            {
                ar.PathsToTranslate = GetBrowsePaths(ar.RootId, ar.Handle.Mappings, ar.Handle.LastResults);

                if (ar.PathsToTranslate.Count == 0)
                {
                    ar.OperationCompleted();
                    return;
                }

                // OnWriteTranslateComplete filters by the write bit after the NodeIds are known.
                ServiceClient.BeginTranslateBrowsePath(Session, ar.PathsToTranslate, DefaultRequestSettings, new AsyncCallback(OnWriteTranslateComplete), ar);
                return;
            }
        }

        // GetWriteValues keeps only mappings with bit value 1 and a NodeId, and leaves out any
        // whose current value from ModelMapper.GetValue has a bad status.
        ar.ValuesToWrite = GetWriteValues(ar.RootId, ar.Handle.Mappings, ar.Handle.LastResults);

        if (ar.ValuesToWrite.Count == 0)
        {
            ar.OperationCompleted();
            return;
        }

        // OnWriteWriteComplete maps each per-item status back to LastResults through the UserData
        // index.
        ServiceClient.BeginWrite(Session, ar.ValuesToWrite, DefaultRequestSettings, new AsyncCallback(OnWriteWriteComplete), ar);
    }

    /// <summary>
    /// Continuation after translation for writes: stores NodeIds, then builds the write list from
    /// the resolved, writable mappings whose current values are usable.
    /// </summary>
    private void OnWriteTranslateComplete(IAsyncResult result)
    {
        WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

        try
        {
            List<BrowsePathResult> results = ServiceClient.EndTranslateBrowsePath(ar.Session, result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            // Fewer results than paths means the pairing by position cannot be trusted, so the
            // write fails as a whole.
            if (results == null || results.Count < ar.PathsToTranslate.Count)
            {
                ar.Fault((StatusCode)StatusCodes.BadUnknownResponse);
                return;
            }

            WriteValueCollection valuesToWrite = new WriteValueCollection();

            for (int ii = 0; ii < results.Count; ii++)
            {
                int index = (int)ar.PathsToTranslate[ii].UserData;
                ModelMapping mapping = ar.Handle.Mappings[index];

                if (SetNodeId(index, mapping, results[ii], ar))
                {
                    // Bit value 1 of AccessLevel gates writes: a resolved mapping without it gets
                    // BadNotWritable and is not sent.
                    if ((mapping.AccessLevel & 1) == 0)
                    {
                        ar.Handle.LastResults[index] = (StatusCode)StatusCodes.BadNotWritable;
                    }
                    else
                    {
                        // The value is taken from the instance now; if its status is bad, that
                        // status goes into LastResults for this mapping and nothing is sent for
                        // it.
                        DataValue value = ModelMapper.GetValue(Session, mapping);

                        if (value.StatusCode.IsBad())
                        {
                            ar.Handle.LastResults[index] = value.StatusCode;
                        }
                        else
                        {
                            // Only the wrapped value is copied into a new DataValue, so the status
                            // and any timestamps on the mapper's DataValue are not sent to the
                            // server.
                            valuesToWrite.Add(new WriteValue()
                            {
                                NodeId = mapping.NodeId,
                                AttributeId = mapping.AttributeId == 0 ? Attributes.Value : mapping.AttributeId,
                                Value = new DataValue() { WrappedValue = value.WrappedValue },
                                UserData = index
                            });
                        }
                    }
                }
            }

            ar.ValuesToWrite = valuesToWrite;

            // All candidates failed or were skipped, so the operation completes with those
            // statuses and no write request.
            if (ar.ValuesToWrite.Count == 0)
            {
                ar.OperationCompleted();
                return;
            }

            ServiceClient.BeginWrite(Session, ar.ValuesToWrite, DefaultRequestSettings, new AsyncCallback(OnWriteWriteComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }

    /// <summary>
    /// Final write step: copies the server's per-item status codes into LastResults.
    /// </summary>
    private void OnWriteWriteComplete(IAsyncResult result)
    {
        WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

        try
        {
            List<StatusCode> results = ServiceClient.EndWrite(ar.Session, result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            if (results == null || results.Count < ar.ValuesToWrite.Count)
            {
                ar.Fault((StatusCode)StatusCodes.BadUnknownResponse);
                return;
            }

            // Each server status, good or bad, replaces the Good placeholder at the index carried
            // in UserData; for example, writes for mappings 1 and 4 with results Good and
            // BadTypeMismatch set LastResults[4] to BadTypeMismatch and leave LastResults[1] Good.
            for (int ii = 0; ii < results.Count; ii++)
            {
                int index = (int)ar.ValuesToWrite[ii].UserData;
                ar.Handle.LastResults[index] = results[ii];
            }

            ar.OperationCompleted();
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }
    #endregion

    #region Subscribe
    /// <summary>
    /// Subscribes to the values of an instance below the root node.
    /// </summary>
    public ModelSubscription Subscribe(NodeId rootId, object instanceOrHandle, double samplingInterval)
    {
        // Blocking form: waits in EndSubscribe until any connect, translation, subscription
        // creation and monitored item creation have finished.
        IAsyncResult result = BeginSubscribe(rootId, instanceOrHandle, samplingInterval, null, null);
        return EndSubscribe(result);
    }

    /// <summary>
    /// Begins subscribing to the values of an instance below the root node.
    /// </summary>
    public IAsyncResult BeginSubscribe(NodeId rootId, object instanceOrHandle, double samplingInterval, AsyncCallback callback, object callbackData)
    {
        if (NodeId.IsNull(rootId))
        {
            throw new ArgumentNullException("rootId");
        }

        if (instanceOrHandle == null)
        {
            throw new ArgumentNullException("instanceOrHandle");
        }

        // Result is created up front so EndSubscribe returns an object even when no item is
        // monitored; Subscription starts as the shared one and stays null when none exists yet.
        SubscribeAsyncState ar = new SubscribeAsyncState(callback, callbackData, DefaultTimeout)
        {
            Session = Session,
            RootId = rootId,
            InstanceOrHandle = instanceOrHandle,
            SamplingInterval = samplingInterval,
            Subscription = m_subscription,
            Result = new ModelSubscription()
        };

        // Subscribe has its own connect continuation, OnSubscribeConnectComplete, rather than the
        // shared read/write one.
        if (!IsConnected)
        {
            BeginConnect(new AsyncCallback(OnSubscribeConnectComplete), ar);
            ar.Session = Session;
            return ar;
        }

        try
        {
            BeginSubscribe(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }

        return ar;
    }

    /// <summary>
    /// Finishes an asynchronous subscribe.
    /// </summary>
    public ModelSubscription EndSubscribe(IAsyncResult result)
    {
        // Only states created by BeginSubscribe pass.
        SubscribeAsyncState ar = result as SubscribeAsyncState;

        if (ar == null)
        {
            throw new ArgumentNullException("result");
        }

        // The returned ModelSubscription lists only the items the server accepted; statuses of
        // rejected or unresolved mappings are in its handle's LastResults.
        AsyncResultBase.WaitForComplete(ar);
        return ar.Result;
    }

    /// <summary>
    /// Raised when the values of a subscribed instance have changed.
    /// </summary>
    public event EventHandler<ModelObjectChangedEventArgs> ObjectChanged;

    /// <summary>
    /// Connect continuation for subscribe; checks the captured session and then starts the
    /// subscribe step.
    /// </summary>
    private void OnSubscribeConnectComplete(IAsyncResult result)
    {
        SubscribeAsyncState ar = (SubscribeAsyncState)result.AsyncState;

        try
        {
            ar.Session.EndConnect(result);

            // A session change during the connect abandons the subscribe, as in the read chain.
            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            BeginSubscribe(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }

    /// <summary>
    /// Entered up to three times for one subscribe: on the first call, after translation and after
    /// the shared subscription is created; on later passes Handle is already set, so the handle
    /// setup is skipped.
    /// </summary>
    private void BeginSubscribe(SubscribeAsyncState ar)
    {
        if (ar.Handle == null)
        {
            ar.Handle = GetModelHandle(ar.Session, ar.InstanceOrHandle);
            // Result shares the handle, so statuses written into LastResults later in the chain
            // are visible through the returned ModelSubscription.
            ar.Result.ModelHandle = ar.Handle;
            ar.Result.MonitoredItems = new List<MonitoredItem>();

            bool translateNeeded = false;
            ar.Handle.LastResults.Clear();

            for (int ii = 0; ii < ar.Handle.Mappings.Count; ii++)
            {
                ModelMapping mapping = ar.Handle.Mappings[ii];
                ar.Handle.LastResults.Add((StatusCode)StatusCodes.Good);

                if (mapping.AccessLevel != 0 && NodeId.IsNull(mapping.NodeId))
                {
                    translateNeeded = true;
                }
            }

            // Translation follows the same rule as read and write; OnSubscribeTranslateComplete
            // re-enters this method afterwards.
            if (translateNeeded)
            {
                ar.PathsToTranslate = GetBrowsePaths(ar.RootId, ar.Handle.Mappings, ar.Handle.LastResults);

                if (ar.PathsToTranslate.Count == 0)
                {
                    ar.OperationCompleted();
                    return;
                }

                ServiceClient.BeginTranslateBrowsePath(Session, ar.PathsToTranslate, DefaultRequestSettings, new AsyncCallback(OnSubscribeTranslateComplete), ar);
                return;
            }
        }

        // A subscription is created only when none is shared yet; it gets the fixed publishing,
        // keep-alive, lifetime and notification limits below.
        if (ar.Subscription == null)
        {
            ar.Subscription = new Subscription(Session)
            {
                PublishingInterval = 500,
                MaxKeepAliveTime = 10000,
                Lifetime = 60000,
                MaxNotificationsPerPublish = 10000
            };

            // Creation is asynchronous; OnCreateSubscriptionComplete stores the result in
            // m_subscription and re-enters this method, which then takes the monitored item
            // branch.
            ar.Subscription.BeginCreate(DefaultRequestSettings, new AsyncCallback(OnCreateSubscriptionComplete), ar);
            return;
        }

        // GetMonitoredItems makes one item per accessible mapping with a NodeId, each tagged with
        // a MonitoredModelMapping so data changes can find the handle and the mapping index.
        ar.MonitoredItems = GetMonitoredItems(ar.RootId, ar.Handle, ar.SamplingInterval, ar.Handle.LastResults);

        // Nothing to monitor, for example when every translation failed, so the subscribe
        // completes with an empty MonitoredItems list.
        if (ar.MonitoredItems.Count == 0)
        {
            ar.OperationCompleted();
            return;
        }

        // OnCreateMonitoredItemsComplete sorts the created items into accepted and failed ones.
        ar.Subscription.BeginCreateMonitoredItems(ar.MonitoredItems, DefaultRequestSettings, new AsyncCallback(OnCreateMonitoredItemsComplete), ar);
    }

    /// <summary>
    /// Continuation after creating the subscription: makes it the shared one and resumes the
    /// subscribe.
    /// </summary>
    private void OnCreateSubscriptionComplete(IAsyncResult result)
    {
        SubscribeAsyncState ar = (SubscribeAsyncState)result.AsyncState;

        try
        {
            ar.Subscription.EndCreate(result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            // The subscription is shared only after creation succeeded and the session is
            // unchanged, so later subscribes and Unsubscribe use this same instance; the handler
            // is attached once, here, for each subscription this manager creates.
            m_subscription = ar.Subscription;
            ar.Subscription.DataChanged += new DataChangedEventHandler(Subscription_DataChanged);
            BeginSubscribe(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }

    /// <summary>
    /// Final subscribe step: records which monitored items were created.
    /// </summary>
    private void OnCreateMonitoredItemsComplete(IAsyncResult result)
    {
        SubscribeAsyncState ar = (SubscribeAsyncState)result.AsyncState;

        try
        {
            List<StatusCode> results = ar.Subscription.EndCreateMonitoredItems(result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            // Fewer results than items means they cannot be paired by position, so the subscribe
            // fails as a whole.
            if (results == null || results.Count < ar.MonitoredItems.Count)
            {
                ar.Fault((StatusCode)StatusCodes.BadUnknownResponse);
                return;
            }

            // Results pair with MonitoredItems by position; a bad result goes to LastResults at
            // the mapping Index and its item is left out of Result.MonitoredItems, so Unsubscribe
            // later deletes only items the server accepted.
            for (int ii = 0; ii < results.Count; ii++)
            {
                MonitoredModelMapping mapping = (MonitoredModelMapping)ar.MonitoredItems[ii].UserData;

                if (results[ii].IsBad())
                {
                    ar.Handle.LastResults[mapping.Index] = results[ii];
                }
                else
                {
                    ar.Result.MonitoredItems.Add(ar.MonitoredItems[ii]);
                }
            }

            ar.OperationCompleted();
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }

    /// <summary>
    /// Translation continuation for subscribe: records NodeIds or failure statuses without any
    /// access bit check, then resumes BeginSubscribe.
    /// </summary>
    private void OnSubscribeTranslateComplete(IAsyncResult result)
    {
        SubscribeAsyncState ar = (SubscribeAsyncState)result.AsyncState;

        try
        {
            List<BrowsePathResult> results = ServiceClient.EndTranslateBrowsePath(ar.Session, result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            if (results == null || results.Count < ar.PathsToTranslate.Count)
            {
                ar.Fault((StatusCode)StatusCodes.BadUnknownResponse);
                return;
            }

            for (int ii = 0; ii < results.Count; ii++)
            {
                int index = (int)ar.PathsToTranslate[ii].UserData;
                ModelMapping mapping = ar.Handle.Mappings[index];
                // The return value is ignored; mappings that failed keep a null NodeId, and
                // GetMonitoredItems skips them.
                SetNodeId(index, mapping, results[ii], ar);
            }

            // Handle is set now, so this pass goes straight to the subscription and monitored item
            // steps.
            BeginSubscribe(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }

    /// <summary>
    /// Handles data changes from the shared subscription: updates each mapped instance, then raises
    /// ObjectChanged once per affected handle.
    /// </summary>
    private void Subscription_DataChanged(Subscription subscription, DataChangedEventArgs e)
    {
        Dictionary<ModelHandle, List<MonitoredItem>> changes = new Dictionary<ModelHandle, List<MonitoredItem>>();

        for (int ii = 0; ii < e.DataChanges.Count; ii++)
        {
            // UserData was set by GetMonitoredItems and leads back to the handle and the mapping
            // index.
            MonitoredModelMapping monitoredMapping = (MonitoredModelMapping)e.DataChanges[ii].MonitoredItem.UserData;
            ModelMapping mapping = monitoredMapping.Handle.Mappings[monitoredMapping.Index];
            // The value is written into the instance before any event fires, so handlers see all
            // updates of this notification.
            ModelMapper.SetValue(Session, mapping, e.DataChanges[ii].Value);

            List<MonitoredItem> items = null;

            // Changes are grouped by handle; for example three changes, two for handle H1 and one
            // for H2, give two ObjectChanged events, one listing two items.
            if (!changes.TryGetValue(monitoredMapping.Handle, out items))
            {
                changes[monitoredMapping.Handle] = items = new List<MonitoredItem>();
            }

            items.Add((MonitoredItem)e.DataChanges[ii].MonitoredItem);
        }

        // The delegate is copied to a local once, so the null check and the calls below use the
        // same set of handlers.
        EventHandler<ModelObjectChangedEventArgs> callback = ObjectChanged;

        if (callback != null)
        {
            foreach (KeyValuePair<ModelHandle, List<MonitoredItem>> change in changes)
            {
                // An exception from a handler is logged and swallowed, so the remaining handles
                // still get their events and the subscription's notification processing is not
                // broken.
                try
                {
                    callback(this, new ModelObjectChangedEventArgs(change.Key, change.Value));
                }
                catch (Exception exception)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(exception, "Unexpected error raising ObjectChanged event.");
                }
            }
        }
    }
    #endregion

    #region Unsubscribe
    /// <summary>
    /// Removes the monitored items created by a subscribe.
    /// </summary>
    public List<StatusCode> Unsubscribe(ModelSubscription subscriptionHandle)
    {
        // Blocking form: waits until the monitored items are deleted and returns the per-item
        // statuses.
        IAsyncResult result = BeginUnsubscribe(subscriptionHandle, null, null);
        return EndUnsubscribe(result);
    }

    /// <summary>
    /// Begins removing the monitored items created by a subscribe.
    /// </summary>
    public IAsyncResult BeginUnsubscribe(ModelSubscription subscriptionHandle, AsyncCallback callback, object callbackData)
    {
        // The handle from a subscribe is required; it holds the items to delete.
        if (subscriptionHandle == null)
        {
            throw new ArgumentNullException("subscriptionHandle");
        }

        // The items live in the shared subscription, so nothing can be deleted without one; this
        // throws synchronously instead of faulting the state.
        if (m_subscription == null)
        {
            throw new StatusException(StatusCodes.BadInvalidState, "No subscription is active.");
        }

        // The state captures Session so the completion can detect a session change, as the other
        // chains do.
        UnsubscribeAsyncState ar = new UnsubscribeAsyncState(callback, callbackData, DefaultTimeout)
        {
            Session = Session,
            Subscription = m_subscription,
            SubscriptionHandle = subscriptionHandle
        };

        try
        {
            // Deletes exactly the items listed in subscriptionHandle.MonitoredItems; unlike the
            // other operations, there is no connect step here.
            m_subscription.BeginDeleteMonitoredItems(subscriptionHandle.MonitoredItems, DefaultRequestSettings, new AsyncCallback(OnDeleteMonitoredItemsComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }

        return ar;
    }

    /// <summary>
    /// Finishes an asynchronous unsubscribe.
    /// </summary>
    public List<StatusCode> EndUnsubscribe(IAsyncResult result)
    {
        UnsubscribeAsyncState ar = result as UnsubscribeAsyncState;

        if (ar == null)
        {
            throw new ArgumentNullException("result");
        }

        AsyncResultBase.WaitForComplete(ar);
        // Results are the statuses from EndDeleteMonitoredItems, or null if the operation faulted
        // before they were stored.
        return ar.Results;
    }

    /// <summary>
    /// Completion of the delete: stores the server's statuses unless the session changed in the
    /// meantime.
    /// </summary>
    private void OnDeleteMonitoredItemsComplete(IAsyncResult result)
    {
        UnsubscribeAsyncState ar = (UnsubscribeAsyncState)result.AsyncState;

        try
        {
            List<StatusCode> results = ar.Subscription.EndDeleteMonitoredItems(result);

            if (ar.Session != Session)
            {
                ar.Fault((StatusCode)StatusCodes.BadOperationAbandoned);
                return;
            }

            ar.Results = results;
            ar.OperationCompleted();
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
    }
    #endregion

    #region GetTypeDescription
    /// <summary>
    /// Returns the description of a type.
    /// </summary>
    public TypeDescription GetTypeDescription(NodeId typeId, TypeDescriptionSelection selection, RequestSettings settings)
    {
        // Blocking form of the type description chain.
        IAsyncResult result = BeginGetTypeDescription(typeId, selection, settings, null, null);
        return EndGetTypeDescription(result);
    }

    /// <summary>
    /// Begins building the description of a type.
    /// </summary>
    public IAsyncResult BeginGetTypeDescription(NodeId typeId, TypeDescriptionSelection selection, RequestSettings settings, AsyncCallback callback, object userData)
    {
        // Entry and exit of the public call are traced only when interface call tracing is on.
        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
        {
            TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginGetTypeDescription()");
        }

        try
        {
            if (NodeId.IsNull(typeId))
            {
                throw new ArgumentNullException("typeId");
            }

            // The settings are revised for browse lists, and OperationTimeout of the revised
            // settings becomes the timeout of the state.
            settings = Session.ReviseRequestSettings(settings, OperationLimits.OperationType.BrowseList);

            // All working lists are created here; the browse steps clear and refill them, and
            // Types collects one TypeDescription per visited type.
            GetTypeDescriptionAsyncResult ar = new GetTypeDescriptionAsyncResult(callback, userData, settings.OperationTimeout)
            {
                RequestSettings = settings,
                FullyInherited = selection == TypeDescriptionSelection.FullyInherited,
                SuperTypes = new Stack<ReferenceDescription>(),
                NodesToBrowse = new BrowseDescriptionCollection(),
                CurrentReferences = new List<ReferenceDescription>(),
                CurrentIndexes = new List<int>(),
                Instances = new List<ReferenceDescription>(),
                InstanceParentIndexes = new List<int>(),
                Types = new List<TypeDescription>()
            };

            // CurrentType starts as the requested type; with FullyInherited the chain first walks
            // up from it to the root supertype.
            ar.CurrentType = new ReferenceDescription() { NodeId = (ExpandedNodeId)typeId };

            // For a type C derived from B derived from A, the supertype walk pushes C, B and A,
            // then builds A, B and C in that order; otherwise only the requested type is built.
            if (selection == TypeDescriptionSelection.FullyInherited)
            {
                BeginBrowseSuperTypes(ar);
            }
            else
            {
                BeginBrowseInstanceDeclarationsForType(ar);
            }

            return ar;
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginGetTypeDescription");
            }
        }
    }

    /// <summary>
    /// Finishes building the description of a type.
    /// </summary>
    public TypeDescription EndGetTypeDescription(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
        {
            TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndGetTypeDescription()");
        }

        try
        {
            // The chain result object is cast only after the wait, so Types is complete when read
            // below.
            AsyncResultBase.WaitForComplete(result);

            GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result;

            // No type was built, so there is nothing to return.
            if (ar.Types.Count == 0)
            {
                return null;
            }

            // UpdatePaths runs on every field of every collected type before any BrowsePath is
            // used as a key below.
            for (int ii = 0; ii < ar.Types.Count; ii++)
            {
                for (int jj = 0; jj < ar.Types[ii].Fields.Count; jj++)
                {
                    ar.Types[ii].Fields[jj].UpdatePaths();
                }
            }

            // Types run from the root base type to the most derived, so the last entry is the
            // requested type.
            TypeDescription type = ar.Types[ar.Types.Count - 1];

            if (ar.FullyInherited)
            {
                // Fields are merged by BrowsePath from base to derived: a later field with the
                // same path replaces the earlier one and keeps it as OverriddenField; for example,
                // if A and C both declare Status, C's field is kept and points to A's.
                Dictionary<string, TypeFieldDescription> fields = new Dictionary<string, TypeFieldDescription>();

                for (int ii = 0; ii < ar.Types.Count; ii++)
                {
                    for (int jj = 0; jj < ar.Types[ii].Fields.Count; jj++)
                    {
                        TypeFieldDescription field = ar.Types[ii].Fields[jj];
                        TypeFieldDescription overriddenField;

                        if (fields.TryGetValue(field.BrowsePath, out overriddenField))
                        {
                            field.OverriddenField = overriddenField;
                        }

                        fields[field.BrowsePath] = field;
                    }
                }

                // The requested type's own field list is replaced by the merged set, sorted by
                // BrowsePath.
                type.Fields = new List<TypeFieldDescription>(fields.Values.OrderBy(i => i.BrowsePath));
            }
            else
            {
                // Without inheritance only the type's own fields are returned, sorted the same
                // way.
                type.Fields = new List<TypeFieldDescription>(type.Fields.OrderBy(i => i.BrowsePath));
            }

            return type;
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndGetTypeDescription");
            }
        }
    }

    /// <summary>
    /// Pushes the current type and browses inverse HasSubtype references from it to find its
    /// supertype.
    /// </summary>
    private void BeginBrowseSuperTypes(GetTypeDescriptionAsyncResult ar)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseSuperTypes()");
        }

        try
        {
            // Each visited type is pushed, so when the walk stops the stack holds the whole chain
            // with the root type on top.
            ar.SuperTypes.Push(ar.CurrentType);

            ar.NodesToBrowse.Clear();
            ar.NodesToBrowse.Add(new BrowseDescription()
            {
                NodeId = (NodeId)ar.CurrentType.NodeId,
                ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                IncludeSubtypes = true,
                BrowseDirection = BrowseDirection.Inverse,
                NodeClassMask = 0,
                ResultMask = 63
            });

            // OnBrowseSuperTypesComplete either continues upward or starts building from the root.
            ServiceClient.BeginBrowseList(Session, null, ar.NodesToBrowse, 0, ar.RequestSettings, new AsyncCallback(OnBrowseSuperTypesComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseSuperTypes");
            }
        }
    }

    /// <summary>
    /// Continuation of the supertype walk: follows the first local supertype or, at the root,
    /// starts the field browse.
    /// </summary>
    private void OnBrowseSuperTypesComplete(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseSuperTypesComplete()");
        }

        GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

        try
        {
            List<List<ReferenceDescription>> results = ServiceClient.EndBrowseList(Session, result);

            ReferenceDescription superType = null;

            // Only the first supertype reference with a local NodeId is followed; absolute
            // references are ignored.
            if (results[0] != null)
            {
                foreach (ReferenceDescription reference in results[0])
                {
                    if (reference.NodeId != null && !reference.NodeId.IsAbsolute)
                    {
                        superType = reference;
                        break;
                    }
                }
            }

            // No supertype means the root has been reached; popping it starts building from the
            // root downward.
            if (superType == null)
            {
                if (ar.SuperTypes.Count == 0)
                {
                    ar.OperationCompleted();
                    return;
                }

                ar.CurrentType = ar.SuperTypes.Pop();
                BeginBrowseInstanceDeclarationsForType(ar);
            }
            else
            {
                // A supertype was found, so the walk goes one level up.
                ar.CurrentType = superType;
                BeginBrowseSuperTypes(ar);
            }
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseSuperTypesComplete");
            }
        }
    }

    /// <summary>
    /// Builds a TypeDescription from CurrentType and the gathered Instances, then reads the
    /// attributes of the type and of each field in one Read request.
    /// </summary>
    private void ConstructType(GetTypeDescriptionAsyncResult ar)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.ConstructType()");
        }

        try
        {
            TypeDescription type = new TypeDescription();
            type.TypeId = (NodeId)ar.CurrentType.NodeId;
            type.BrowseName = ar.CurrentType.BrowseName;
            type.DisplayName = ar.CurrentType.DisplayName;
            type.NodeClass = ar.CurrentType.NodeClass;

            // Four attribute reads are queued for the type itself, each tagged with the
            // TypeDescription so the completion knows where the value goes.
            ReadValueIdCollection valuesToRead = new ReadValueIdCollection();
            valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.BrowseName, UserData = type });
            valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.DisplayName, UserData = type });
            valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.Description, UserData = type });
            valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.NodeClass, UserData = type });

            type.Fields = new List<TypeFieldDescription>();

            // Fields are created in Instances order, so the position of each field in type.Fields
            // equals its index in Instances.
            for (int ii = 0; ii < ar.Instances.Count; ii++)
            {
                TypeFieldDescription field = new TypeFieldDescription();
                field.FieldId = (NodeId)ar.Instances[ii].NodeId;
                field.BrowseName = ar.Instances[ii].BrowseName;
                field.DisplayName = ar.Instances[ii].DisplayName;
                field.NodeClass = ar.Instances[ii].NodeClass;
                field.TypeDefinitionId = ar.Instances[ii].TypeDefinition;
                field.DeclaringType = type;

                // A parent index of -1 means the field sits directly below the type; any other
                // value points to an earlier field, which exists because a parent always enters
                // Instances before its children.
                if (ar.InstanceParentIndexes[ii] != -1)
                {
                    field.ParentField = type.Fields[ar.InstanceParentIndexes[ii]];
                }

                type.Fields.Add(field);

                // Five reads are queued per field; for example three fields give 4 + 15 = 19 reads
                // in one request.
                valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.BrowseName, UserData = field });
                valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.DisplayName, UserData = field });
                valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.Description, UserData = field });
                valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.DataType, UserData = field });
                valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.ValueRank, UserData = field });
            }

            // The previous Types entry is the supertype built just before, because types are built
            // from base to derived.
            if (ar.Types.Count > 0)
            {
                type.BaseType = ar.Types[ar.Types.Count - 1];
                type.BaseTypeId = type.BaseType.TypeId;
            }

            ar.Types.Add(type);
            ar.ValuesToRead = valuesToRead;

            // ValuesToRead is kept on the state so the completion can pair each value with its
            // request by position.
            ServiceClient.BeginRead(Session, valuesToRead, 0, new AsyncCallback(OnBrowseReadTypeAttributesComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.ConstructType");
            }
        }
    }

    /// <summary>
    /// Applies the read attributes to the type and its fields, then builds the next type in the
    /// chain or completes.
    /// </summary>
    private void OnBrowseReadTypeAttributesComplete(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseReadTypeAttributesComplete()");
        }

        GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

        try
        {
            List<DataValue> values = ServiceClient.EndRead(Session, result);

            // values[ii] answers ValuesToRead[ii]; the UserData type decides whether a type or a
            // field is updated, and AttributeId picks the property.
            for (int ii = 0; ii < ar.ValuesToRead.Count; ii++)
            {
                ReadValueId valueToRead = ar.ValuesToRead[ii];

                if (valueToRead.UserData is TypeDescription type)
                {
                    switch (valueToRead.AttributeId)
                    {
                        case Attributes.BrowseName:
                            type.BrowseName = values[ii].GetValue<QualifiedName>(null);
                            break;
                        case Attributes.DisplayName:
                            type.DisplayName = values[ii].GetValue<LocalizedText>(null);
                            break;
                        case Attributes.Description:
                            type.Description = values[ii].GetValue<LocalizedText>(null);
                            break;
                        case Attributes.NodeClass:
                            // NodeClass is read as an int, with 0 when the value is missing.
                            type.NodeClass = (NodeClass)values[ii].GetValue<int>(0);
                            break;
                    }

                    continue;
                }

                if (valueToRead.UserData is TypeFieldDescription field)
                {
                    switch (valueToRead.AttributeId)
                    {
                        case Attributes.BrowseName:
                            field.BrowseName = values[ii].GetValue<QualifiedName>(null);
                            break;
                        case Attributes.DisplayName:
                            field.DisplayName = values[ii].GetValue<LocalizedText>(null);
                            break;
                        case Attributes.Description:
                            field.Description = values[ii].GetValue<LocalizedText>(null);
                            break;
                        case Attributes.DataType:
                            field.DataTypeId = values[ii].GetValue<NodeId>(null);
                            break;
                        case Attributes.ValueRank:
                            // ValueRank defaults to -1 when the value is missing.
                            field.ValueRank = values[ii].GetValue<int>(-1);
                            break;
                    }
                }
            }

            // An empty stack means every type of the chain has been built.
            if (ar.SuperTypes.Count == 0)
            {
                ar.OperationCompleted();
                return;
            }

            // The next, more derived type is popped and its fields are browsed.
            ar.CurrentType = ar.SuperTypes.Pop();
            BeginBrowseInstanceDeclarationsForType(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseReadTypeAttributesComplete");
            }
        }
    }

    /// <summary>
    /// Starts a breadth-first walk below the current type; for example, with Motor below the type
    /// (Mandatory), Speed below Motor (no rule) and a Mandatory property EURange below Speed,
    /// Instances becomes Motor (parent -1), Speed (0), EURange (1), and the property is not
    /// descended into.
    /// </summary>
    private void BeginBrowseInstanceDeclarationsForType(GetTypeDescriptionAsyncResult ar)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseInstanceDeclarations()");
        }

        try
        {
            // The per-type lists are cleared because the same state is reused for every type in
            // the chain.
            ar.NodesToBrowse.Clear();
            ar.CurrentReferences.Clear();
            ar.CurrentIndexes.Clear();
            ar.Instances.Clear();
            ar.InstanceParentIndexes.Clear();

            ar.CurrentReferences.Add(ar.CurrentType);
            // The type itself is the level-0 node, with parent index -1.
            ar.CurrentIndexes.Add(-1);

            // Only forward hierarchical references to objects and variables are browsed.
            ar.NodesToBrowse.Add(new BrowseDescription()
            {
                NodeId = (NodeId)ar.CurrentType.NodeId,
                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                IncludeSubtypes = true,
                BrowseDirection = BrowseDirection.Forward,
                NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable),
                ResultMask = 44
            });

            ServiceClient.BeginBrowseList(Session, null, ar.NodesToBrowse, 0, ar.RequestSettings, new AsyncCallback(OnBrowseInstanceDeclarationsComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseInstanceDeclarations");
            }
        }
    }

    /// <summary>
    /// Browses the next level: the declarations found on the previous level that are not
    /// properties.
    /// </summary>
    private void BeginBrowseInstanceDeclarations(GetTypeDescriptionAsyncResult ar)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseInstanceDeclarations()");
        }

        try
        {
            ar.NodesToBrowse.Clear();

            for (int ii = 0; ii < ar.CurrentReferences.Count; ii++)
            {
                ar.NodesToBrowse.Add(new BrowseDescription()
                {
                    NodeId = (NodeId)ar.CurrentReferences[ii].NodeId,
                    ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                    IncludeSubtypes = true,
                    BrowseDirection = BrowseDirection.Forward,
                    NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable),
                    ResultMask = 44
                });
            }

            // No nodes left means the walk is finished and the type can be built.
            if (ar.NodesToBrowse.Count == 0)
            {
                ConstructType(ar);
                return;
            }

            ServiceClient.BeginBrowseList(Session, null, ar.NodesToBrowse, 0, ar.RequestSettings, new AsyncCallback(OnBrowseInstanceDeclarationsComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseInstanceDeclarations");
            }
        }
    }

    /// <summary>
    /// Collects local child references of the current level, each with its parent's index, and then
    /// checks their modelling rules.
    /// </summary>
    private void OnBrowseInstanceDeclarationsComplete(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseInstanceDeclarationsComplete()");
        }

        GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

        try
        {
            List<List<ReferenceDescription>> results = ServiceClient.EndBrowseList(Session, result);

            ar.NodesToBrowse.Clear();

            List<ReferenceDescription> references = new List<ReferenceDescription>();
            List<int> indexes = new List<int>();

            // results[ii] answers NodesToBrowse[ii], which came from CurrentReferences[ii], so
            // each child inherits CurrentIndexes[ii] as its parent index.
            for (int ii = 0; ii < results.Count; ii++)
            {
                List<ReferenceDescription> children = results[ii];

                if (children != null)
                {
                    foreach (ReferenceDescription reference in children)
                    {
                        if (!(reference.NodeId == null) && !reference.NodeId.IsAbsolute)
                        {
                            references.Add(reference);
                            indexes.Add(ar.CurrentIndexes[ii]);
                        }
                    }
                }
            }

            ar.CurrentReferences = references;
            ar.CurrentIndexes = indexes;

            // No children were found, so the walk ends and the type is built.
            if (ar.CurrentReferences.Count == 0)
            {
                ConstructType(ar);
                return;
            }

            BeginBrowseModellingRules(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseInstanceDeclarationsComplete");
            }
        }
    }

    /// <summary>
    /// Browses the HasModellingRule references of every candidate found on this level.
    /// </summary>
    private void BeginBrowseModellingRules(GetTypeDescriptionAsyncResult ar)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseModellingRules()");
        }

        try
        {
            ar.NodesToBrowse.Clear();

            for (int ii = 0; ii < ar.CurrentReferences.Count; ii++)
            {
                ar.NodesToBrowse.Add(new BrowseDescription()
                {
                    NodeId = (NodeId)ar.CurrentReferences[ii].NodeId,
                    ReferenceTypeId = ReferenceTypeIds.HasModellingRule,
                    IncludeSubtypes = true,
                    BrowseDirection = BrowseDirection.Forward,
                    NodeClassMask = 0,
                    ResultMask = 0
                });
            }

            ServiceClient.BeginBrowseList(Session, null, ar.NodesToBrowse, 0, ar.RequestSettings, new AsyncCallback(OnBrowseModellingRulesComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseModellingRules");
            }
        }
    }

    /// <summary>
    /// Decides which candidates are instance declarations, appends them to Instances and picks the
    /// ones to descend into next.
    /// </summary>
    private void OnBrowseModellingRulesComplete(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseModellingRulesComplete()");
        }

        GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

        try
        {
            List<List<ReferenceDescription>> results = ServiceClient.EndBrowseList(Session, result);

            List<ReferenceDescription> references = new List<ReferenceDescription>();
            List<int> indexes = new List<int>();

            for (int ii = 0; ii < results.Count; ii++)
            {
                // A null result skips its candidate entirely: it is not added and not descended
                // into.
                if (results[ii] == null)
                {
                    continue;
                }

                bool isDeclaration = false;

                // A candidate with no modelling rule counts as a declaration only when its parent
                // is itself a declaration (index 0 or more); direct children of the type need a
                // rule.
                if (results[ii].Count == 0)
                {
                    if (ar.CurrentIndexes[ii] >= 0)
                    {
                        isDeclaration = true;
                    }
                }
                else
                {
                    foreach (ReferenceDescription reference in results[ii])
                    {
                        if (!(reference.NodeId == null) && !reference.NodeId.IsAbsolute)
                        {
                            NodeId modellingRule = (NodeId)reference.NodeId;

                            // Mandatory and Optional are accepted; a candidate with only other
                            // rules is dropped together with everything below it.
                            if (modellingRule == ObjectIds.ModellingRule_Mandatory || modellingRule == ObjectIds.ModellingRule_Optional)
                            {
                                isDeclaration = true;
                                break;
                            }
                        }
                    }
                }

                if (isDeclaration)
                {
                    ar.Instances.Add(ar.CurrentReferences[ii]);
                    ar.InstanceParentIndexes.Add(ar.CurrentIndexes[ii]);

                    // Properties are kept as fields but not descended into.
                    if (ar.CurrentReferences[ii].TypeDefinition != (ExpandedNodeId)VariableTypeIds.PropertyType)
                    {
                        references.Add(ar.CurrentReferences[ii]);
                        // The index of the new Instances entry becomes the parent index of this
                        // node's children on the next level.
                        indexes.Add(ar.InstanceParentIndexes.Count - 1);
                    }
                }
            }

            ar.CurrentReferences = references;
            ar.CurrentIndexes = indexes;

            BeginBrowseInstanceDeclarations(ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseModellingRulesComplete");
            }
        }
    }
    #endregion

    #region GetMethodDescription
    /// <summary>
    /// Returns the description of a method.
    /// </summary>
    public MethodDescription GetMethodDescription(NodeId methodId)
    {
        // Without a browse path the id is taken as the method node itself.
        IAsyncResult result = BeginGetMethodDescription(methodId, null, null, null, null);
        return EndGetMethodDescription(result);
    }

    /// <summary>
    /// Returns the description of a method.
    /// </summary>
    public MethodDescription GetMethodDescription(NodeId methodId, RequestSettings settings)
    {
        IAsyncResult result = BeginGetMethodDescription(methodId, null, settings, null, null);
        return EndGetMethodDescription(result);
    }

    /// <summary>
    /// Returns the description of a method found by a browse path from an object.
    /// </summary>
    public MethodDescription GetMethodDescription(NodeId objectId, IList<QualifiedName> browsePath, RequestSettings settings)
    {
        // The browse path is resolved from objectId to the method node before its arguments are
        // looked up.
        IAsyncResult result = BeginGetMethodDescription(objectId, browsePath, settings, null, null);
        return EndGetMethodDescription(result);
    }

    /// <summary>
    /// Begins fetching the description of a method.
    /// </summary>
    public IAsyncResult BeginGetMethodDescription(NodeId methodId, AsyncCallback callback, object userData)
    {
        // Delegates to the general overload with no browse path.
        return BeginGetMethodDescription(methodId, null, null, callback, userData);
    }

    /// <summary>
    /// Begins fetching the description of a method.
    /// </summary>
    public IAsyncResult BeginGetMethodDescription(NodeId methodId, RequestSettings settings, AsyncCallback callback, object userData)
    {
        // Delegates to the general overload with no browse path.
        return BeginGetMethodDescription(methodId, null, settings, callback, userData);
    }

    /// <summary>
    /// Begins fetching the description of a method found by a browse path from a starting node.
    /// </summary>
    public IAsyncResult BeginGetMethodDescription(NodeId startingNodeId, IList<QualifiedName> browsePath, RequestSettings settings, AsyncCallback callback, object userData)
    {
        // Builds two or three browse paths, translates them, then reads the method's attributes
        // and argument values.
        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
        {
            TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginGetMethodDescription()");
        }

        try
        {
            if (NodeId.IsNull(startingNodeId))
            {
                throw new ArgumentNullException("startingNodeId");
            }

            BrowsePathCollection pathsToTranslate = new BrowsePathCollection();

            // With a browse path there are three paths (method, input, output); without one there
            // are two, and the completion uses a count of 3 to tell that results[0] is the method.
            if (browsePath != null)
            {
                BrowsePath methodPath = new BrowsePath();
                methodPath.StartingNode = startingNodeId;

                foreach (QualifiedName name in browsePath)
                {
                    methodPath.RelativePath.Elements.Add(new RelativePathElement()
                    {
                        ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                        IsInverse = false,
                        IncludeSubtypes = true,
                        TargetName = name
                    });
                }

                pathsToTranslate.Add(methodPath);
            }

            BrowsePath inputArgumentsPath = new BrowsePath();
            inputArgumentsPath.StartingNode = startingNodeId;

            if (pathsToTranslate.Count > 0)
            {
                // The input path repeats the method path's steps and then adds one HasProperty
                // step; for example, path Start gives Start then InputArguments, and no path gives
                // only InputArguments from the starting node.
                inputArgumentsPath.RelativePath.Elements.AddRange(pathsToTranslate[0].RelativePath.Elements);
            }

            inputArgumentsPath.RelativePath.Elements.Add(new RelativePathElement()
            {
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                IsInverse = false,
                IncludeSubtypes = true,
                TargetName = (QualifiedName)"InputArguments"
            });

            pathsToTranslate.Add(inputArgumentsPath);

            BrowsePath outputArgumentsPath = new BrowsePath();
            outputArgumentsPath.StartingNode = startingNodeId;

            // At this point the list holds the input path as well, so a count above 1 means a
            // method path is present and its steps are repeated.
            if (pathsToTranslate.Count > 1)
            {
                outputArgumentsPath.RelativePath.Elements.AddRange(pathsToTranslate[0].RelativePath.Elements);
            }

            outputArgumentsPath.RelativePath.Elements.Add(new RelativePathElement()
            {
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                IsInverse = false,
                IncludeSubtypes = true,
                TargetName = (QualifiedName)"OutputArguments"
            });

            pathsToTranslate.Add(outputArgumentsPath);

            // Settings are revised for TranslateBrowsePathsToNodeIds, and the revised
            // OperationTimeout is the timeout of the state.
            settings = Session.ReviseRequestSettings(settings, OperationLimits.OperationType.TranslateBrowsePathsToNodeIds);

            // MethodNodeId starts as the starting node and is replaced when a browse path resolves
            // to the method.
            GetMethodDescriptionAsyncResult ar = new GetMethodDescriptionAsyncResult(callback, userData, settings.OperationTimeout)
            {
                RequestSettings = settings,
                PathsToTranslate = pathsToTranslate,
                MethodNodeId = startingNodeId
            };

            ServiceClient.BeginTranslateBrowsePath(Session, ar.PathsToTranslate, new AsyncCallback(OnGetMethodDescriptionsTranslateComplete), ar);

            return ar;
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginGetMethodDescription");
            }
        }
    }

    /// <summary>
    /// Finishes fetching the description of a method.
    /// </summary>
    public MethodDescription EndGetMethodDescription(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
        {
            TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndGetMethodDescription()");
        }

        try
        {
            AsyncResultBase.WaitForComplete(result);

            // The description is built from whatever the chain stored; argument arrays stay null
            // when the argument nodes were not found.
            GetMethodDescriptionAsyncResult ar = (GetMethodDescriptionAsyncResult)result;

            return new MethodDescription()
            {
                MethodId = ar.MethodNodeId,
                BrowseName = ar.BrowseName,
                DisplayName = ar.DisplayName,
                Description = ar.Description,
                InputArguments = ar.InputArguments,
                OutputArguments = ar.OutputArguments
            };
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndGetMethodDescription");
            }
        }
    }

    /// <summary>
    /// Resolves the method node and its argument nodes, then queues the attribute and value reads.
    /// </summary>
    private void OnGetMethodDescriptionsTranslateComplete(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnGetMethodDescriptionsTranslateComplete()");
        }

        GetMethodDescriptionAsyncResult ar = (GetMethodDescriptionAsyncResult)result.AsyncState;

        try
        {
            List<BrowsePathResult> results = ServiceClient.EndTranslateBrowsePath(Session, result);

            int index = 0;

            // With three paths the first result must resolve to a local method node, otherwise the
            // whole call fails.
            if (ar.PathsToTranslate.Count == 3)
            {
                if (results[0].StatusCode != StatusCodes.Good)
                {
                    ar.Fault(results[0].StatusCode);
                    return;
                }

                // The method path must match fully, meaning RemainingPathIndex equals
                // uint.MaxValue, and give a local NodeId; otherwise BadNodeIdUnknown.
                if (results[0].Targets.Count == 0 || results[0].Targets[0].RemainingPathIndex != uint.MaxValue || results[0].Targets[0].TargetId.IsAbsolute)
                {
                    ar.Fault((StatusCode)StatusCodes.BadNodeIdUnknown);
                    return;
                }

                ar.MethodNodeId = (NodeId)results[index].Targets[0].TargetId;
                index++;
            }

            // Argument properties are optional: if the path does not resolve, the id stays null
            // and no value is read for it.
            if (results[index].StatusCode == StatusCodes.Good && results[index].Targets.Count > 0 && results[index].Targets[0].RemainingPathIndex == uint.MaxValue)
            {
                if (!results[index].Targets[0].TargetId.IsAbsolute)
                {
                    ar.InputArgumentsNodeId = (NodeId)results[index].Targets[0].TargetId;
                }
                else
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceClientModuleInfo>.Warning("OnGetMethodDescriptionsTranslateComplete: Absolute NodeId returned for InputArguments");
                    }

                    // An absolute target is converted with the session's namespace table, and a
                    // warning is traced.
                    ar.InputArgumentsNodeId = results[index].Targets[0].TargetId.ToNodeId(Session.NamespaceUris);
                }
            }

            // The index advances whether or not InputArguments resolved, so OutputArguments is
            // always taken from the next result.
            index++;

            if (results[index].StatusCode == StatusCodes.Good && results[index].Targets.Count > 0 && results[index].Targets[0].RemainingPathIndex == uint.MaxValue)
            {
                if (!results[index].Targets[0].TargetId.IsAbsolute)
                {
                    ar.OutputArgumentsNodeId = (NodeId)results[index].Targets[0].TargetId;
                }
                else
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceClientModuleInfo>.Warning("OnGetMethodDescriptionsTranslateComplete: Absolute NodeId returned for OutputArguments");
                    }

                    ar.OutputArgumentsNodeId = results[index].Targets[0].TargetId.ToNodeId(Session.NamespaceUris);
                }
            }

            // Read order is fixed: three method attributes, then input and output argument values
            // only when their ids are known; the completion walks the same order.
            ReadValueIdCollection attributesToRead = new ReadValueIdCollection();
            attributesToRead.Add(new ReadValueId() { NodeId = ar.MethodNodeId, AttributeId = Attributes.BrowseName });
            attributesToRead.Add(new ReadValueId() { NodeId = ar.MethodNodeId, AttributeId = Attributes.DisplayName });
            attributesToRead.Add(new ReadValueId() { NodeId = ar.MethodNodeId, AttributeId = Attributes.Description });

            if (!NodeId.IsNull(ar.InputArgumentsNodeId))
            {
                attributesToRead.Add(new ReadValueId() { NodeId = ar.InputArgumentsNodeId, AttributeId = Attributes.Value });
            }

            if (!NodeId.IsNull(ar.OutputArgumentsNodeId))
            {
                attributesToRead.Add(new ReadValueId() { NodeId = ar.OutputArgumentsNodeId, AttributeId = Attributes.Value });
            }

            ar.AttributesToRead = attributesToRead;

            ServiceClient.BeginRead(Session, attributesToRead, 0, TimestampsToReturn.Neither, ar.RequestSettings, new AsyncCallback(OnGetMethodDescriptionsReadComplete), ar);
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnGetMethodDescriptionsTranslateComplete");
            }
        }
    }

    /// <summary>
    /// Stores the read values on the state in request order and completes.
    /// </summary>
    private void OnGetMethodDescriptionsReadComplete(IAsyncResult result)
    {
        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnGetMethodDescriptionsReadComplete(SessionId={0})");
        }

        GetMethodDescriptionAsyncResult ar = (GetMethodDescriptionAsyncResult)result.AsyncState;

        try
        {
            List<DataValue> values = ServiceClient.EndRead(Session, result);

            // The index walks the values in request order, skipping exactly as the request was
            // built; for example, with no InputArguments but an OutputArguments node, values[3] is
            // the output arguments.
            int index = 0;
            ar.BrowseName = values[index++].GetValue<QualifiedName>(null);
            ar.DisplayName = values[index++].GetValue<LocalizedText>(null);
            ar.Description = values[index++].GetValue<LocalizedText>(null);

            if (!NodeId.IsNull(ar.InputArgumentsNodeId))
            {
                ar.InputArguments = values[index++].GetValue<Argument[]>(null);
            }

            if (!NodeId.IsNull(ar.OutputArgumentsNodeId))
            {
                ar.OutputArguments = values[index++].GetValue<Argument[]>(null);
            }

            ar.OperationCompleted();
        }
        catch (Exception e)
        {
            ar.Fault(e);
        }
        finally
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnGetMethodDescriptionsReadComplete");
            }
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Accepts either a ModelHandle or a plain instance, and makes sure the handle has mappings
    /// before use.
    /// </summary>
    private ModelHandle GetModelHandle(Session session, object instanceOrHandle)
    {
        // A ModelHandle passed in is used as is, so NodeIds resolved on its mappings in earlier
        // calls are reused.
        ModelHandle handle = instanceOrHandle as ModelHandle;

        if (handle == null)
        {
            handle = ModelMapper.GetModelHandle(session.NamespaceUris, instanceOrHandle);
        }

        // A handle without mappings gets them from its own mapper, or from the default ModelMapper
        // when it has none.
        if (handle.Mappings == null || handle.Mappings.Count == 0)
        {
            if (handle.Mapper != null)
            {
                ModelHandle mapped = handle.Mapper.GetModelHandle(session.NamespaceUris, handle.Instance);
                handle.Mappings.AddRange(mapped.Mappings);
            }
            else
            {
                ModelHandle mapped = ModelMapper.GetModelHandle(session.NamespaceUris, handle.Instance);
                handle.Mappings.AddRange(mapped.Mappings);
            }
        }

        return handle;
    }

    /// <summary>
    /// Builds one browse path from rootId per accessible mapping, tagged with the mapping index in
    /// UserData.
    /// </summary>
    private List<BrowsePath> GetBrowsePaths(NodeId rootId, IList<ModelMapping> mappings, IList<StatusCode> results)
    {
        List<BrowsePath> browsePaths = new List<BrowsePath>();

        for (int ii = 0; ii < mappings.Count; ii++)
        {
            ModelMapping mapping = mappings[ii];
            // Pads results with Good when it is shorter than mappings, so setting results[i] later
            // stays in range.
            if (results.Count <= ii)
            {
                results.Add((StatusCode)StatusCodes.Good);
            }

            if (mapping.AccessLevel != 0)
            {
                BrowsePath browsePath = new BrowsePath();
                browsePath.StartingNode = rootId;
                browsePath.UserData = ii;

                // A null BrowsePath leaves the relative path empty; each name otherwise becomes
                // one forward hierarchical step.
                if (mapping.BrowsePath != null)
                {
                    foreach (QualifiedName name in mapping.BrowsePath)
                    {
                        browsePath.RelativePath.Elements.Add(new RelativePathElement()
                        {
                            ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                            IncludeSubtypes = true,
                            IsInverse = false,
                            TargetName = name
                        });
                    }
                }

                browsePaths.Add(browsePath);
            }
        }

        return browsePaths;
    }

    /// <summary>
    /// Builds read requests for accessible mappings that already have a NodeId, tagged with their
    /// mapping index.
    /// </summary>
    private List<ReadValueId> GetReadValueIds(NodeId rootId, IList<ModelMapping> mappings, IList<StatusCode> results)
    {
        List<ReadValueId> valuesToRead = new List<ReadValueId>();

        for (int ii = 0; ii < mappings.Count; ii++)
        {
            ModelMapping mapping = mappings[ii];
            if (results.Count <= ii)
            {
                results.Add((StatusCode)StatusCodes.Good);
            }

            if (mapping.AccessLevel != 0 && !NodeId.IsNull(mapping.NodeId))
            {
                valuesToRead.Add(new ReadValueId()
                {
                    NodeId = mapping.NodeId,
                    AttributeId = mapping.AttributeId == 0 ? Attributes.Value : mapping.AttributeId,
                    UserData = ii
                });
            }
        }

        return valuesToRead;
    }

    /// <summary>
    /// Builds write requests from the instance's current values for mappings with bit value 1 set
    /// and a NodeId, tagged with their mapping index.
    /// </summary>
    private List<WriteValue> GetWriteValues(NodeId rootId, IList<ModelMapping> mappings, IList<StatusCode> results)
    {
        List<WriteValue> valuesToWrite = new List<WriteValue>();

        for (int ii = 0; ii < mappings.Count; ii++)
        {
            ModelMapping mapping = mappings[ii];
            if (results.Count <= ii)
            {
                results.Add((StatusCode)StatusCodes.Good);
            }

            if ((mapping.AccessLevel & 1) != 0 && !NodeId.IsNull(mapping.NodeId))
            {
                DataValue value = ModelMapper.GetValue(Session, mapping);

                // Values with a bad status from ModelMapper.GetValue are left out of the request.
                if (!value.StatusCode.IsBad())
                {
                    valuesToWrite.Add(new WriteValue()
                    {
                        NodeId = mapping.NodeId,
                        AttributeId = mapping.AttributeId == 0 ? Attributes.Value : mapping.AttributeId,
                        Value = new DataValue() { WrappedValue = value.WrappedValue },
                        UserData = ii
                    });
                }
            }
        }

        return valuesToWrite;
    }

    /// <summary>
    /// Builds one data monitored item per accessible mapping with a NodeId, each carrying the
    /// handle and mapping index as user data.
    /// </summary>
    private List<MonitoredItem> GetMonitoredItems(NodeId rootId, ModelHandle handle, double samplingInterval, IList<StatusCode> results)
    {
        List<MonitoredItem> monitoredItems = new List<MonitoredItem>();

        for (int ii = 0; ii < handle.Mappings.Count; ii++)
        {
            ModelMapping mapping = handle.Mappings[ii];

            if (results.Count <= ii)
            {
                results.Add((StatusCode)StatusCodes.Good);
            }

            if (mapping.AccessLevel != 0 && !NodeId.IsNull(mapping.NodeId))
            {
                // An AttributeId of 0 on a mapping means the Value attribute, as in reads and
                // writes.
                monitoredItems.Add(new DataMonitoredItem(mapping.NodeId, mapping.AttributeId == 0 ? Attributes.Value : mapping.AttributeId)
                {
                    SamplingInterval = samplingInterval,
                    QueueSize = 0,
                    DiscardOldest = true,
                    UserData = new MonitoredModelMapping() { Handle = handle, Index = ii }
                });
            }
        }

        return monitoredItems;
    }

    /// <summary>
    /// Applies one translation result to a mapping; on failure it writes a status at index in
    /// LastResults and returns false.
    /// </summary>
    private bool SetNodeId(int index, ModelMapping mapping, BrowsePathResult result, ModelManagerAsyncResult ar)
    {
        if (StatusCode.IsBad(result.StatusCode))
        {
            ar.Handle.LastResults[index] = result.StatusCode;
            return false;
        }

        if (result.Targets == null || result.Targets.Count == 0)
        {
            ar.Handle.LastResults[index] = (StatusCode)StatusCodes.BadNodeIdUnknown;
            return false;
        }

        // A target whose RemainingPathIndex is below Int32.MaxValue is treated as unresolved; a
        // full match, uint.MaxValue, passes.
        if (result.Targets[0].RemainingPathIndex < Int32.MaxValue)
        {
            ar.Handle.LastResults[index] = (StatusCode)StatusCodes.BadNodeIdUnknown;
            return false;
        }

        // Only the first target is used; the NodeId is stored on the mapping itself, so later
        // calls with the same handle skip translation for it.
        mapping.NodeId = (NodeId)result.Targets[0].TargetId;
        mapping.StatusCode = (StatusCode)StatusCodes.Good;
        return true;
    }
    #endregion

    #region Task Based Methods
    /// <summary>
    /// Reads the values of an instance below the root node.
    /// </summary>
    public Task<ModelHandle> ReadAsync(NodeId rootId, object instanceOrHandle)
    {
        // Wraps BeginRead and EndRead in a Task with null state; BeginRead runs during this call,
        // so its argument checks run here.
        return Task.Factory.FromAsync<NodeId, object, ModelHandle>(BeginRead, EndRead, rootId, instanceOrHandle, null);
    }

    /// <summary>
    /// Writes the values of an instance below the root node.
    /// </summary>
    public Task<ModelHandle> WriteAsync(NodeId rootId, object instanceOrHandle)
    {
        // Wraps BeginWrite and EndWrite in a Task with null state.
        return Task.Factory.FromAsync<NodeId, object, ModelHandle>(BeginWrite, EndWrite, rootId, instanceOrHandle, null);
    }

    /// <summary>
    /// Subscribes to the values of an instance below the root node.
    /// </summary>
    public Task<ModelSubscription> SubscribeAsync(NodeId rootId, object instanceOrHandle, double samplingInterval)
    {
        // Wraps BeginSubscribe and EndSubscribe in a Task; the sampling interval is passed through
        // unchanged.
        return Task.Factory.FromAsync<NodeId, object, double, ModelSubscription>(BeginSubscribe, EndSubscribe, rootId, instanceOrHandle, samplingInterval, null);
    }

    /// <summary>
    /// Removes the monitored items created by a subscribe.
    /// </summary>
    public Task<List<StatusCode>> UnsubscribeAsync(ModelSubscription subscriptionHandle)
    {
        // Wraps BeginUnsubscribe and EndUnsubscribe in a Task.
        return Task.Factory.FromAsync<ModelSubscription, List<StatusCode>>(BeginUnsubscribe, EndUnsubscribe, subscriptionHandle, null);
    }

    /// <summary>
    /// Returns the description of a type.
    /// </summary>
    public Task<TypeDescription> GetTypeDescriptionAsync(NodeId typeId, TypeDescriptionSelection selection, RequestSettings settings)
    {
        // Wraps the type description Begin/End pair in a Task.
        return Task.Factory.FromAsync<NodeId, TypeDescriptionSelection, RequestSettings, TypeDescription>(BeginGetTypeDescription, EndGetTypeDescription, typeId, selection, settings, null);
    }

    /// <summary>
    /// Returns the description of a method.
    /// </summary>
    public Task<MethodDescription> GetMethodDescriptionAsync(NodeId methodId)
    {
        // Passes no browse path and no settings, so methodId is taken as the method node.
        return GetMethodDescriptionAsync(methodId, null, null);
    }

    /// <summary>
    /// Returns the description of a method.
    /// </summary>
    public Task<MethodDescription> GetMethodDescriptionAsync(NodeId methodId, RequestSettings settings)
    {
        // Passes no browse path, so methodId is taken as the method node.
        return GetMethodDescriptionAsync(methodId, null, settings);
    }

    /// <summary>
    /// Returns the description of a method found by a browse path from a starting node.
    /// </summary>
    public Task<MethodDescription> GetMethodDescriptionAsync(NodeId startingNodeId, IList<QualifiedName> browsePath, RequestSettings settings)
    {
        // Wraps the general method description Begin/End pair in a Task.
        return Task.Factory.FromAsync<NodeId, IList<QualifiedName>, RequestSettings, MethodDescription>(BeginGetMethodDescription, EndGetMethodDescription, startingNodeId, browsePath, settings, null);
    }
    #endregion

    /// <summary>
    /// State of a read chain; adds the read request to the shared model state.
    /// </summary>
    private class ReadAsyncState : ModelManagerAsyncResult
    {
        /// <summary>
        /// The request as sent, kept so response values can be paired with it by position and
        /// mapped back through UserData.
        /// </summary>
        public List<ReadValueId> ValuesToRead { get; set; }

        public ReadAsyncState(AsyncCallback callback, object callbackData, int timeout)
        : base(callback, callbackData, timeout)
        {
        }
    }

    /// <summary>
    /// State of a write chain; adds the write request to the shared model state.
    /// </summary>
    private class WriteAsyncState : ModelManagerAsyncResult
    {
        /// <summary>
        /// The request as sent, kept so the returned status codes can be mapped back to mapping
        /// indexes.
        /// </summary>
        public List<WriteValue> ValuesToWrite { get; set; }

        public WriteAsyncState(AsyncCallback callback, object userData, int timeout)
        : base(callback, userData, timeout)
        {
        }
    }

    /// <summary>
    /// State of a subscribe chain, which re-enters BeginSubscribe and so keeps everything needed to
    /// resume.
    /// </summary>
    private class SubscribeAsyncState : ModelManagerAsyncResult
    {
        /// <summary>
        /// Starts as the shared subscription and is replaced by a newly created one when none
        /// existed.
        /// </summary>
        public Subscription Subscription { get; set; }
        public double SamplingInterval { get; set; }
        /// <summary>
        /// All items requested from the server; only accepted ones are copied into Result.
        /// </summary>
        public List<MonitoredItem> MonitoredItems { get; set; }
        /// <summary>
        /// The object EndSubscribe returns; it shares the handle and collects the accepted items.
        /// </summary>
        public ModelSubscription Result { get; set; }

        public SubscribeAsyncState(AsyncCallback callback, object callbackData, int timeout)
        : base(callback, callbackData, timeout)
        {
        }
    }

    /// <summary>
    /// State of an unsubscribe, which needs no root, instance or handle, so it derives from
    /// AsyncResultBase directly.
    /// </summary>
    private class UnsubscribeAsyncState : AsyncResultBase
    {
        public Session Session { get; set; }
        public Subscription Subscription { get; set; }
        public ModelSubscription SubscriptionHandle { get; set; }
        /// <summary>
        /// Statuses from the delete, returned by EndUnsubscribe.
        /// </summary>
        public List<StatusCode> Results { get; set; }

        public UnsubscribeAsyncState(AsyncCallback callback, object callbackData, int timeout)
        : base(callback, callbackData, timeout)
        {
        }
    }

    /// <summary>
    /// Asynchronous result object.
    /// </summary>
    private class GetTypeDescriptionAsyncResult : AsyncResultBase
    {
        #region Public Methods
        /// <summary>
        /// Constructs an async operation.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="userData"></param>
        /// <param name="timeout"></param>
        public GetTypeDescriptionAsyncResult(AsyncCallback callback, object userData, int timeout)
        : base(callback, userData, timeout)
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the session.
        /// </summary>
        /// <value>The session.</value>
        public SessionClient Session { get; set; }

        /// <summary>
        /// Gets or sets the fully inherited flag.
        /// </summary>
        /// <value>The fully inherited flag.</value>
        public bool FullyInherited { get; set; }

        /// <summary>
        /// Gets or sets the request settings.
        /// </summary>
        /// <value>The request settings.</value>
        public RequestSettings RequestSettings { get; set; }

        /// <summary>
        /// Gets or sets the nodes to browse.
        /// </summary>
        /// <value>The nodes to browse.</value>
        public BrowseDescriptionCollection NodesToBrowse { get; set; }

        /// <summary>
        /// Gets or sets the super types.
        /// </summary>
        /// <value>The super types.</value>
        public Stack<ReferenceDescription> SuperTypes { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public ReferenceDescription CurrentType { get; set; }

        /// <summary>
        /// Gets or sets the current references.
        /// </summary>
        /// <value>The current references.</value>
        public List<ReferenceDescription> CurrentReferences { get; set; }

        /// <summary>
        /// Gets or sets the current indexes.
        /// </summary>
        /// <value>The current indexes.</value>
        public List<int> CurrentIndexes { get; set; }

        /// <summary>
        /// Gets or sets the instances.
        /// </summary>
        /// <value>The instances.</value>
        public List<ReferenceDescription> Instances { get; set; }

        /// <summary>
        /// Gets or sets the instance parent indexes.
        /// </summary>
        /// <value>The instance parent indexes.</value>
        public List<int> InstanceParentIndexes { get; set; }

        /// <summary>
        /// Gets or sets the values to read.
        /// </summary>
        /// <value>The values to read.</value>
        public ReadValueIdCollection ValuesToRead { get; set; }

        /// <summary>
        /// Gets or sets the types.
        /// </summary>
        /// <value>The types.</value>
        public List<TypeDescription> Types { get; set; }
        #endregion
    }

    /// <summary>
    /// The asynchronous state for GetMethodDescription.
    /// </summary>
    private class GetMethodDescriptionAsyncResult : AsyncResultBase
    {
        #region Public Methods
        /// <summary>
        /// Constructs an async operation.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="userData"></param>
        /// <param name="timeout"></param>
        public GetMethodDescriptionAsyncResult(AsyncCallback callback, object userData, int timeout)
        : base(callback, userData, timeout)
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the request settings.
        /// </summary>
        /// <value>The request settings.</value>
        public RequestSettings RequestSettings { get; set; }

        /// <summary>
        /// Gets or sets the method identifier.
        /// </summary>
        /// <value>The method identifier.</value>
        public NodeId MethodNodeId { get; set; }

        /// <summary>
        /// Gets or sets the input arguments node identifier.
        /// </summary>
        /// <value>The input arguments node identifier.</value>
        public NodeId InputArgumentsNodeId { get; set; }

        /// <summary>
        /// Gets or sets the output arguments node identifier.
        /// </summary>
        /// <value>The output arguments node identifier.</value>
        public NodeId OutputArgumentsNodeId { get; set; }

        /// <summary>
        /// Gets or sets the paths to translate.
        /// </summary>
        /// <value>The paths to translate.</value>
        public BrowsePathCollection PathsToTranslate { get; set; }

        /// <summary>
        /// Gets or sets the attributes to read.
        /// </summary>
        /// <value>The attributes to read.</value>
        public ReadValueIdCollection AttributesToRead { get; set; }

        /// <summary>
        /// Gets or sets the name of the browse.
        /// </summary>
        /// <value>The name of the browse.</value>
        public QualifiedName BrowseName { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public LocalizedText DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public LocalizedText Description { get; set; }

        /// <summary>
        /// Gets or sets the input arguments.
        /// </summary>
        /// <value>The input arguments.</value>
        public Argument[] InputArguments { get; set; }

        /// <summary>
        /// Gets or sets the output arguments.
        /// </summary>
        /// <value>The output arguments.</value>
        public Argument[] OutputArguments { get; set; }
        #endregion
    }
    /// <summary>
    /// Associates a monitored item with a mapping.
    /// </summary>
    private class MonitoredModelMapping
    {
        /// <summary>
        /// Handle whose mapping receives the changes of the monitored item.
        /// </summary>
        public ModelHandle Handle { get; set; }
        /// <summary>
        /// Index into Handle.Mappings and Handle.LastResults for this item.
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// A base class used for asynchronous reading/writing/subscribing/translating.
    /// </summary>
    private class ModelManagerAsyncResult : AsyncResultBase
    {
        /// <summary>
        /// Session captured when the operation started; each callback compares it with the
        /// manager's Session to detect a change.
        /// </summary>
        public Session Session { get; set; }
        /// <summary>
        /// Node from which all mapping browse paths start.
        /// </summary>
        public NodeId RootId { get; set; }
        /// <summary>
        /// Object passed by the caller, either a ModelHandle or an instance to be mapped.
        /// </summary>
        public object InstanceOrHandle { get; set; }
        /// <summary>
        /// Resolved handle; null until the first pass through the private Begin method.
        /// </summary>
        public ModelHandle Handle { get; set; }
        /// <summary>
        /// Paths sent for translation, kept so results can be paired with them by position.
        /// </summary>
        public List<BrowsePath> PathsToTranslate { get; set; }

        public ModelManagerAsyncResult(AsyncCallback callback, object callbackData, int timeout)
        : base(callback, callbackData, timeout)
        {
        }
    }
}
