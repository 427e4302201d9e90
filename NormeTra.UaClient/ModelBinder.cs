/*
 * Binds plain .NET model objects to nodes on an OPC UA server. The caller supplies a root node and
 * a model object. Each pass flattens the model's descriptors into browse paths from a starting
 * node and resolves them in one TranslateBrowsePath call. It then subscribes attributes, browses
 * optional objects, arrays and lists in one batched browse, and creates item instances from
 * registered object types. Those items are bound by recursion, and only after that are descriptors
 * activated. Model-facing steps run through the given SynchronizationContext, while server calls
 * run off it. Every subscription and child binding goes into a CompositeDisposable, which is
 * handed back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Class to fill Node-Model represenation with data from the server.
    /// </summary>
    public class ModelBinder
    {
        /// <summary>
        /// Guards m_objectTypes, because AddObjectType can be called while CreateObject runs during
        /// a bind.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Client wrapper used for namespace URIs, subscriptions and the service calls; it is built
        /// once from the session and settings.
        /// </summary>
        private readonly ToolkitClient m_client;
        /// <summary>
        /// Wraps the caller's SynchronizationContext; model descriptors are touched only through
        /// its Post and RunAsync.
        /// </summary>
        private readonly SynchronizationContextPoster m_synchronizationContext;
        /// <summary>
        /// Registry from server type-definition id to a constructible .NET type; CreateObject looks
        /// instances up here, and unregistered ids yield no item.
        /// </summary>
        private readonly Dictionary<ExpandedNodeId, ObjectType> m_objectTypes = new Dictionary<ExpandedNodeId, ObjectType>();

        /// <summary>
        /// Validates all three arguments before building anything, so a half-constructed binder is
        /// never returned.
        /// </summary>
        public ModelBinder(Session session, ModelBinderSettings settings, SynchronizationContext synchronizationContext)
        {
            if (session == null)
                throw new ArgumentNullException("session");
            if (settings == null)
                throw new ArgumentNullException("settings");
            if (synchronizationContext == null)
                throw new ArgumentNullException("synchronizationContext");

            m_client = new ToolkitClient(session, settings.ToToolkitClientSettings(), synchronizationContext);
            m_synchronizationContext = new SynchronizationContextPoster(synchronizationContext);
        }

        /// <summary>
        /// Uses default ModelBinderSettings; otherwise the same as the three-argument constructor.
        /// </summary>
        public ModelBinder(Session session, SynchronizationContext synchronizationContext)
            : this(session, new ModelBinderSettings(), synchronizationContext)
        {
        }

        /// <summary>
        /// Converts the expanded id to a local NodeId with the client's namespace table, then
        /// defers to the NodeId overload.
        /// </summary>
        public Task<IDisposable> BindModelAsync(ExpandedNodeId instanceId, object model)
        {
            if (NodeId.IsNull(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }
            var id = instanceId.ToNodeId(m_client.NamespaceUris);
            return BindModelAsync(id, model);
        }

        /// <summary>
        /// Returns a handle whose disposal tears down every subscription and child binding created
        /// for this model. If binding throws, whatever was already added is disposed before the
        /// exception propagates, so a failed bind leaves nothing subscribed.
        /// </summary>
        public async Task<IDisposable> BindModelAsync(NodeId instanceId, object model)
        {
            if (NodeId.IsNull(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Root disposable for this model; every descriptor of the root and of its nested items
            // registers its resources here or in a child collection.
            var disposables = new CompositeDisposable();
            var instances = new[] { new LocatedBindInstance(instanceId, model, disposables) };

            try
            {
                await BindModelAsync(instances).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch
            {
                disposables.Dispose();
                throw;
            }

            return disposables;
        }

        /// <summary>
        /// One binding pass over a set of instances; the recursion at the end binds the items this
        /// pass created, and ends when a pass creates none.
        /// </summary>
        private async Task BindModelAsync(IList<LocatedBindInstance> instances)
        {
            // Base case of the recursion: an empty batch (no optional objects, array or list items
            // found) makes no server calls.
            if (instances.Count == 0)
            {
                return;
            }

            // collect children...
            var relativeDescriptors = new List<RelativeDescriptor>();
            // Descriptors of all instances in the batch are gathered first so one translate and
            // one browse call cover the whole batch.
            foreach (var instance in instances)
            {
                var descriptor = ModelDescriptor.GetModelDescription(instance.Instance);
                // Paths start empty; each descriptor's path is relative to its own instance's
                // node.
                CollectChildrenModelDescriptors(descriptor, instance.NodeId, instance.Disposables, QualifiedPath.Empty, m_client.NamespaceUris, relativeDescriptors);
            }

            // Yields one AbsoluteDescriptor per collected descriptor, in the same order, with a
            // status telling whether its node was found.
            var descriptors = await TranslateAsync(relativeDescriptors).ConfigureAwait(continueOnCapturedContext: false);

            // Attributes...
            var attDescCtxs = descriptors.Where(d => d.StatusCode.IsGood() && d.ModelDescriptor is AttributeModelDescriptor).Select(d => new AttributeDecriptorContext((AttributeModelDescriptor)d.ModelDescriptor, d.NodeId, d.Disposables)).ToList();
            // For each attribute, model edits are written back to the server, and server changes
            // are pushed into the model.
            foreach (var context in attDescCtxs)
            {
                var nodeId = context.NodeId;
                var descriptor = context.ModelDescriptor;
                var attId = descriptor.AttributeId;
                // Each change the model requests becomes an asynchronous write; the subscription
                // is disposed with the instance.
                var wDisposable = descriptor.SubscribeValueChangeRequest(v => QueueWriteRequest(nodeId, attId, v, descriptor));
                context.Disposables.Add(wDisposable);

                // Posted before subscribing, so the model shows a waiting status until the first
                // notification arrives.
                m_synchronizationContext.Post(
                    () => context.ModelDescriptor.SetDataValue(
                        new DataValue
                        {
                            StatusCode = StatusCodes.BadWaitingForInitialData
                        }));
                // Notifications are handed to SetDataValue; the returned handle ends the
                // monitoring when the binding is disposed.
                var sDisposable = m_client.Subscribe(nodeId, attId, context.ModelDescriptor.SetDataValue);

                context.Disposables.Add(sDisposable);
            }

            // calculate browse-description...
            var optDescCtxs = descriptors.Where(d => d.StatusCode.IsGood() && d.ModelDescriptor is OptionalModelDescriptor).Select(d => new OptionalObjectDecriptorContext((OptionalModelDescriptor)d.ModelDescriptor, d.NodeId, d.Disposables)).ToList();
            // Optional-object contexts are filtered just above; arrays and lists below likewise
            // use only descriptors whose path resolved.
            var arrDescCtxs = new List<ArrayDescriptorContext>();
            foreach (var descriptor in descriptors)
            {
                var statusCode = descriptor.StatusCode;
                if (statusCode.IsGood())
                {
                    var arrModelDescriptor = descriptor.ModelDescriptor as ArrayModelDescriptor;

                    if (arrModelDescriptor != null)
                    {
                        var disposable = new SerialDisposable();
                        // AdditionalNodeIds[0] is the NodeVersion id that TranslateAsync adds for
                        // collection descriptors; it may be null when the node has no NodeVersion
                        // child.
                        var context = new ArrayDescriptorContext(arrModelDescriptor, descriptor.NodeId, descriptor.AdditionalNodeIds[0], descriptor.Disposables, disposable);
                        descriptor.Disposables.Add(disposable);
                        arrDescCtxs.Add(context);
                    }
                }
            }

            // Lists keep a map from item node id to instance so later rebrowses can tell added
            // items from removed ones.
            var lstDescCtxs = new List<ListDescriptorContext>();
            foreach (var descriptor in descriptors)
            {
                var statusCode = descriptor.StatusCode;
                if (statusCode.IsGood())
                {
                    var lstModelDescriptor = descriptor.ModelDescriptor as ListModelDescriptor;

                    if (lstModelDescriptor != null)
                    {
                        // Holds one disposable per list item, keyed by the item object, so single
                        // items can be dropped without touching the rest.
                        var disposable = new DictionaryDisposable<object>();
                        var instancesMap = new Dictionary<NodeId, object>();
                        var context = new ListDescriptorContext(lstModelDescriptor, descriptor.NodeId, descriptor.AdditionalNodeIds[0], descriptor.Disposables, disposable, instancesMap);
                        descriptor.Disposables.Add(disposable);
                        lstDescCtxs.Add(context);
                    }
                }
            }

            // perform optional object, array and list browses...
            var nodesToBrowse = new List<BrowseDescription>();
            // All three kinds go into one browse call; the offsets record where each kind's
            // results start. With 2 optional objects, 3 arrays and 1 list the offsets are 0, 2 and
            // 5, and there are 6 results.
            var optionalObjectsOffset = 0;
            foreach (var context in optDescCtxs)
            {
                nodesToBrowse.Add(GetBrowseDescription(context));
            }
            var arrayOffset = nodesToBrowse.Count;
            foreach (var context in arrDescCtxs)
            {
                nodesToBrowse.Add(GetBrowseDescription(context));
            }
            var listOffset = nodesToBrowse.Count;
            foreach (var context in lstDescCtxs)
            {
                nodesToBrowse.Add(GetBrowseDescription(context));
            }

            // Results come back in request order, one reference list per browse description.
            var results = await BrowseListAsync(nodesToBrowse).ConfigureAwait(continueOnCapturedContext: false);

            // Only the first HasTypeDefinition reference is used; an absolute (other-server) type
            // id is ignored and leaves TypeDefinitionId null.
            for (var i = 0; i < optDescCtxs.Count; i++)
            {
                var references = results[i + optionalObjectsOffset];
                var ctx = optDescCtxs[i];

                if (references != null && references.Count > 0)
                {
                    var typeDefinition = references[0].NodeId;
                    if (typeDefinition != null && !typeDefinition.IsAbsolute)
                    {
                        ctx.TypeDefinitionId = (NodeId)typeDefinition;
                    }
                }
            }

            // Instances are created on the synchronization context, so model constructors run
            // there.
            await m_synchronizationContext.RunAsync(
                () =>
                {
                    foreach (var context in optDescCtxs)
                    {
                        var typeDefinition = context.TypeDefinitionId;
                        if (typeDefinition != null)
                        {
                            // The local type id is converted to an ExpandedNodeId so it matches
                            // the keys in m_objectTypes.
                            var typeId = NodeId.ToAbsoluteNodeId(typeDefinition, m_client.NamespaceUris);
                            context.Instance = CreateObject(typeId, context.ModelDescriptor.InstanceBaseType);
                        }
                    }

                    // Each array gets a fresh CompositeDisposable for its items, assigned to the
                    // array's SerialDisposable so later rebrowses can replace it as a whole.
                    for (var i = 0; i < arrDescCtxs.Count; i++)
                    {
                        var references = results[i + arrayOffset];
                        var context = arrDescCtxs[i];

                        var disposables = new CompositeDisposable();

                        context.NewInstances = CreateNewInstances(references, disposables, context.ModelDescriptor.ItemBaseType);

                        context.ArrayDisposables.Disposable = disposables;
                    }

                    // On the first bind InstancesMap is empty, so every browsed item lands in
                    // InstancesToAdd and nothing is removed.
                    for (var i = 0; i < lstDescCtxs.Count; i++)
                    {
                        var references = results[i + listOffset];
                        var context = lstDescCtxs[i];

                        UpdateInstances(context, references);
                    }
                }, TaskCreationOptions.RunContinuationsAsynchronously).ConfigureAwait(continueOnCapturedContext: false);

            // bind array and list items...
            var instancesForBind = new List<LocatedBindInstance>();
            // Optional objects whose type was unknown or not assignable get no instance and are
            // not bound.
            foreach (var descriptor in optDescCtxs)
            {
                if (descriptor.Instance != null)
                {
                    var instance = new LocatedBindInstance(descriptor.NodeId, descriptor.Instance, descriptor.Disposables);
                    instancesForBind.Add(instance);
                }
            }
            foreach (var context in arrDescCtxs)
            {
                instancesForBind.AddRange(context.NewInstances);
            }
            foreach (var context in lstDescCtxs)
            {
                instancesForBind.AddRange(context.InstancesToAdd);
            }

            // Children are fully bound before any parent descriptor receives them, so the model
            // never sees half-bound items.
            await BindModelAsync(instancesForBind).ConfigureAwait(continueOnCapturedContext: false);

            // activate...
            await m_synchronizationContext.RunAsync(
                () =>
                {
                    // Activation runs in one step on the synchronization context: method
                    // dispatchers first, then optional objects, arrays and lists, and last the
                    // activatable descriptors.
                    foreach (var descriptor in descriptors)
                    {
                        if (descriptor.StatusCode.IsGood())
                        {
                            var methodModelDescriptor = descriptor.ModelDescriptor as MethodsModelDescriptor;

                            if (methodModelDescriptor != null)
                            {
                                // Method calls on this model part are routed to the resolved
                                // object node through the shared client.
                                var dispatcher = new MethodDispatcher(m_client, descriptor.NodeId);
                                methodModelDescriptor.SetMethodDispatcher(dispatcher);
                            }
                        }
                    }

                    foreach (var context in optDescCtxs)
                    {
                        if (context.Instance != null)
                        {
                            context.ModelDescriptor.SetModelInstance(context.Instance);
                        }
                    }

                    foreach (var context in arrDescCtxs)
                    {
                        // Items are copied into an array typed as ItemBaseType; CreateObject only
                        // returned instances assignable to that type.
                        var instances = ToInstanceArray(context.NewInstances, context.ModelDescriptor.ItemBaseType);
                        context.ModelDescriptor.SetItems(instances);
                    }

                    foreach (var context in lstDescCtxs)
                    {
                        var addedInstances = context.InstancesToAdd.Select(o => o.Instance);
                        // Nothing exists to remove on the first bind, so an empty set is passed
                        // alongside the added items.
                        var removedInstances = new Object[] { };
                        context.ModelDescriptor.UpdateList(removedInstances, addedInstances);
                    }

                    foreach (var descriptor in descriptors)
                    {
                        var namespaceTable = GetNamespaceTable();

                        // Activatable descriptors were given no node id and a Good status by
                        // TranslateAsync, so this loop does not check status.
                        if (descriptor.ModelDescriptor is ActivatableModelDescriptor activatableModelDescriptor)
                        {
                            var disposable = activatableModelDescriptor.Activate(namespaceTable);

                            if (disposable != null)
                            {
                                descriptor.Disposables.Add(disposable);
                            }
                        }
                    }
                }, TaskCreationOptions.RunContinuationsAsynchronously).ConfigureAwait(continueOnCapturedContext: false);

            // subscribe to array updates...
            foreach (var context in arrDescCtxs)
            {
                // Changes to the server's NodeVersion value trigger a full rebrowse of the array;
                // arrays without a NodeVersion node are bound only once.
                var versionId = context.NodeVersionNodeId;

                if (!NodeId.IsNull(versionId))
                {
                    // The gate lets only one rebrowse of this array run at a time; it exists only
                    // when a version subscription does, which is the only path into RebrowseArray.
                    context.Gate = new System.Threading.SemaphoreSlim(1);
                    // Notifications with a bad status are ignored, so a lost connection does not
                    // wipe the array.
                    var disposable = m_client.Subscribe(versionId, Attributes.Value, v => { if (!v.StatusCode.IsBad()) { RebrowseArray(context); } });
                    context.Disposables.Add(disposable);
                }
            }

            // subscribe to list updates...
            foreach (var context in lstDescCtxs)
            {
                // Same scheme as arrays, but lists are updated by difference rather than replaced.
                var versionId = context.NodeVersionNodeId;

                if (!NodeId.IsNull(versionId))
                {
                    context.Gate = new System.Threading.SemaphoreSlim(1);
                    var disposable = m_client.Subscribe(versionId, Attributes.Value, v => { if (!v.StatusCode.IsBad()) { RebrowseList(context); } });
                    context.Disposables.Add(disposable);
                }
            }
        }

        /// <summary>
        /// Activation needs a NamespaceTable; the client's table is used directly when it already
        /// is one, otherwise it is wrapped.
        /// </summary>
        private NamespaceTable GetNamespaceTable()
        {
            var table = m_client.NamespaceUris;
            return table as NamespaceTable ?? new NamespaceTable(table);
        }

        /// <summary>
        /// Looks up the type definition of an optional object; ResultMask 0 because only the target
        /// NodeId of the reference is read.
        /// </summary>
        private static BrowseDescription GetBrowseDescription(OptionalObjectDecriptorContext context)
        {
            return new BrowseDescription()
            {
                ReferenceTypeId = ReferenceTypeIds.HasTypeDefinition,
                IncludeSubtypes = false,
                NodeId = context.NodeId,
                NodeClassMask = (uint)(NodeClass.ObjectType | NodeClass.VariableType),
                ResultMask = 0,
                BrowseDirection = BrowseDirection.Forward,
            };
        }

        /// <summary>
        /// Flattens nested object descriptors into leaf descriptors with paths relative to
        /// startingNodeId. For example, object "Motor" holding attribute "Speed" yields one leaf
        /// with path Motor/Speed. A descriptor with no Name adds no path segment, so its children
        /// resolve from the same node as their parent.
        /// </summary>
        private void CollectChildrenModelDescriptors(
            ObjectModelDescriptor descriptor,
            NodeId startingNodeId,
            CompositeDisposable disposables,
            QualifiedPath path,
            IList<string> namespaceUris,
            List<RelativeDescriptor> results)
        {
            // iterate over descriptors...
            foreach (var modelDescriptor in descriptor.ModelDescriptors)
            {
                // create updated list path...
                var modelPath = (modelDescriptor.Name != null) ?
                    path.Append(AbsoluteName.ToQualifiedName(modelDescriptor.Name, namespaceUris)) :
                    path;

                // special handling if descriptor cascades its child model descriptors...
                var childDescriptor = modelDescriptor as ObjectModelDescriptor;

                // Nested objects add no leaf of their own; only their leaves are sent for
                // translation.
                if (childDescriptor != null)
                {
                    CollectChildrenModelDescriptors(childDescriptor, startingNodeId, disposables, modelPath, namespaceUris, results);
                }
                else
                {
                    // The leaf shares the instance's disposables, so its subscriptions end with
                    // the instance.
                    var result = new RelativeDescriptor(startingNodeId, modelPath, modelDescriptor, disposables);
                    results.Add(result);
                }
            }
        }

        /// <summary>
        /// Resolves every relative path in one TranslateBrowsePath call. Results are consumed in
        /// request order, so the loop that builds requests and the loop that reads results must
        /// stay in step.
        /// </summary>
        private async Task<List<AbsoluteDescriptor>> TranslateAsync(IList<RelativeDescriptor> descriptors)
        {
            // Skips the service call when there is nothing to translate.
            if (descriptors.Count == 0)
            {
                return new List<AbsoluteDescriptor>();
            }

            var namespaceUris = m_client.NamespaceUris;

            // translate paths...
            var pathsToTranslate = new List<BrowsePath>();
            // Example: [attribute A, array B, activatable C] builds paths [A, B, B/NodeVersion],
            // and C gets none.
            foreach (var descriptor in descriptors)
            {
                // Object and activatable descriptors need no node of their own; they get a null id
                // and Good status below.
                if (!(descriptor.ModelDescriptor is ObjectModelDescriptor) && !(descriptor.ModelDescriptor is ActivatableModelDescriptor))
                {
                    // Collection descriptors add a second path right after the first, which the
                    // reading loop expects.
                    pathsToTranslate.Add(descriptor.GetBrowsePath());

                    // special cases for arrays, lists and object arrays that need ids from other nodes....
                    if (descriptor.ModelDescriptor is CollectionModelDescriptor)
                    {
                        // GetBrowsePath builds a fresh path each call, so appending NodeVersion
                        // here leaves the first request unchanged.
                        var browsePath = descriptor.GetBrowsePath();
                        browsePath.RelativePath.Elements.Add(new RelativePathElement
                        {
                            ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                            IncludeSubtypes = true,
                            IsInverse = false,
                            TargetName = (QualifiedName)"NodeVersion",
                        });
                        pathsToTranslate.Add(browsePath);
                    }
                }
            }

            // translate browse paths...
            var results = await ServiceClient.TranslateBrowsePathAsync(m_client, pathsToTranslate).ConfigureAwait(continueOnCapturedContext: false);
            // Cursor into results; it advances once per path sent, twice for collections.
            var nextResultPathIndex = 0;

            // collect descriptors...
            var absDescriptors = new List<AbsoluteDescriptor>();
            foreach (var descriptor in descriptors)
            {
                // Must mirror the filter used when the requests were built, or results would be
                // matched to the wrong descriptors.
                if (!(descriptor.ModelDescriptor is ObjectModelDescriptor) && !(descriptor.ModelDescriptor is ActivatableModelDescriptor))
                {
                    var result = results[nextResultPathIndex];
                    nextResultPathIndex++;
                    StatusCode statusCode;
                    var nodeId = GetNodeId(descriptor.ModelDescriptor, descriptor.StartingNodeId, result, out statusCode);
                    // The second result is the NodeVersion node; its own status is not kept, and a
                    // failure only leaves the extra id null.
                    if (descriptor.ModelDescriptor is CollectionModelDescriptor)
                    {
                        result = results[nextResultPathIndex];
                        nextResultPathIndex++;
                        StatusCode statusCode2;
                        var nodeId2 = GetNodeId(descriptor.ModelDescriptor, descriptor.StartingNodeId, result, out statusCode2);
                        absDescriptors.Add(new AbsoluteDescriptor(descriptor.ModelDescriptor, nodeId, descriptor.Disposables, statusCode, nodeId2));
                    }
                    else
                    {
                        absDescriptors.Add(new AbsoluteDescriptor(descriptor.ModelDescriptor, nodeId, descriptor.Disposables, statusCode));
                    }
                }
                else
                {
                    // No path was sent for this descriptor, so the cursor is not advanced.
                    absDescriptors.Add(new AbsoluteDescriptor(descriptor.ModelDescriptor, null, descriptor.Disposables, StatusCodes.Good));
                }
            }
            return absDescriptors;
        }

        /// <summary>
        /// Turns browse results into model items; references whose node or type lives on another
        /// server, and types with no registered or assignable class, produce no item. All items
        /// share one disposables collection.
        /// </summary>
        private List<ModelBinder.LocatedBindInstance> CreateNewInstances(List<ReferenceDescription> results, CompositeDisposable disposables, Type itemBaseType)
        {
            var newInstances = new List<LocatedBindInstance>();
            foreach (var reference in results)
            {
                // ignore absolute items.
                if (!reference.NodeId.IsAbsolute)
                {
                    // Needs the browse to have requested BrowseResultMask.TypeDefinition, as the
                    // array and list browse descriptions do.
                    var typeDefinitionNodeId = reference.TypeDefinition;

                    if (typeDefinitionNodeId != null)
                    {
                        // Local type ids are made absolute so they match the keys in
                        // m_objectTypes.
                        var type = typeDefinitionNodeId.IsAbsolute ? typeDefinitionNodeId : NodeId.ToAbsoluteNodeId((NodeId)typeDefinitionNodeId, m_client.NamespaceUris);

                        var item = CreateObject(type, itemBaseType);

                        if (item != null)
                        {
                            newInstances.Add(new LocatedBindInstance((NodeId)reference.NodeId, item, disposables));
                        }
                    }
                }
            }
            return newInstances;
        }

        /// <summary>
        /// Builds an array of the item base type rather than object[], so SetItems receives, for
        /// example, Pump[] for Pump items.
        /// </summary>
        private Array ToInstanceArray(List<LocatedBindInstance> newInstances, Type itemBaseType)
        {
            var arrayOfItems = System.Array.CreateInstance(itemBaseType, newInstances.Count);

            for (var ii = 0; ii < newInstances.Count; ii++)
            {
                arrayOfItems.SetValue(newInstances[ii].Instance, ii);
            }

            return arrayOfItems;
        }

        /// <summary>
        /// Fire-and-forget: the version notification callback returns at once and the rebrowse runs
        /// on the thread pool.
        /// </summary>
        private void RebrowseArray(ArrayDescriptorContext context)
        {
            Task.Run(() => RebrowseArrayAsync(context));
        }

        /// <summary>
        /// Rebuilds the array from scratch: browse, create, bind, then swap in the new items and
        /// their disposables on the synchronization context.
        /// </summary>
        private async Task RebrowseArrayAsync(ArrayDescriptorContext context)
        {
            var namespaceUris = m_client.NamespaceUris;

            // Serializes rebrowses, so a quick series of version changes is applied one after
            // another rather than interleaved.
            await context.Gate.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // browse the objects...
                var nodeToBrowse = GetBrowseDescription(context);
                var results = await BrowseListAsync(nodeToBrowse).ConfigureAwait(continueOnCapturedContext: false);

                List<LocatedBindInstance> newInstances = null;
                var disposables = new CompositeDisposable();
                var itemBaseType = context.ModelDescriptor.ItemBaseType;

                // Objects are constructed on the synchronization context, as in the initial bind.
                await m_synchronizationContext.RunAsync(
                    () =>
                    {
                        newInstances = CreateNewInstances(results, disposables, itemBaseType);
                    }, TaskCreationOptions.RunContinuationsAsynchronously).ConfigureAwait(continueOnCapturedContext: false);

                // New items are fully bound before the array is replaced.
                await BindModelAsync(newInstances).ConfigureAwait(continueOnCapturedContext: false);

                // Built off the synchronization context; the array itself is handed over in the
                // posted callback.
                var array = ToInstanceArray(newInstances, itemBaseType);

                // Post does not wait, so the gate may be released before the model sees the new
                // array.
                m_synchronizationContext.Post(
                    (x) =>
                    {
                        // The new item disposables and the new array are set together, so the
                        // subscriptions held match the items shown.
                        context.ArrayDisposables.Disposable = disposables;
                        context.ModelDescriptor.SetItems(array);
                    }, null);
            }
            finally
            {
                context.Gate.Release();
            }
        }

        private BrowseDescription GetBrowseDescription(ArrayDescriptorContext context)
        {
            return new BrowseDescription()
            {
                ReferenceTypeId = context.ModelDescriptor.ReferenceTypeId.ToNodeId(m_client.NamespaceUris),
                IncludeSubtypes = true,
                NodeId = context.NodeId,
                NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable),
                ResultMask = (uint)(BrowseResultMask.TypeDefinition),
                UserData = context,
            };
        }

        /// <summary>
        /// Computes the difference between the known list items and a fresh browse. Example: known
        /// {A, B}, browse {B, C}. The copy starts as {A, B}, B is found and removed, C is created
        /// and added, and A is left over. Known becomes {B, C}, C is to add, A is to remove.
        /// </summary>
        private void UpdateInstances(ListDescriptorContext context, List<ReferenceDescription> results)
        {
            // Updated in place; it stays the record of items currently in the list.
            var currentInstances = context.InstancesMap;
            // Starts as a copy of every known item; each one still present on the server is
            // removed from it, so what remains at the end has disappeared.
            var nextInstances = new Dictionary<NodeId, object>(currentInstances);

            var newInstances = new List<LocatedBindInstance>();
            foreach (var reference in results)
            {
                // ignore anything else.
                if (!reference.NodeId.IsAbsolute)
                {
                    var nodeId = (NodeId)reference.NodeId;

                    // Remove returning false means the node is new to this list.
                    if (!nextInstances.Remove(nodeId))
                    {
                        var typeDefinitionNodeId = reference.TypeDefinition;

                        if (typeDefinitionNodeId != null)
                        {
                            var type = typeDefinitionNodeId.IsAbsolute ? typeDefinitionNodeId : NodeId.ToAbsoluteNodeId((NodeId)typeDefinitionNodeId, m_client.NamespaceUris);

                            var item = CreateObject(type, context.ModelDescriptor.ItemBaseType);

                            if (item != null)
                            {
                                // Each new item gets its own disposables, registered by item
                                // object so it can be released on its own.
                                var disposables = new CompositeDisposable();
                                context.DisposablesMap.Set(item, disposables);
                                newInstances.Add(new LocatedBindInstance(nodeId, item, disposables));
                                currentInstances.Add(nodeId, item);
                            }
                        }
                    }
                }
            }

            // Items no longer browsed are dropped from the known set.
            foreach (var item in nextInstances)
            {
                currentInstances.Remove(item.Key);
            }

            // Picked up by the caller for binding and for UpdateList.
            context.InstancesToAdd = newInstances;
            context.InstancesToRemove = nextInstances;
        }

        /// <summary>
        /// Fire-and-forget like RebrowseArray; the version notification does not wait for the
        /// update.
        /// </summary>
        private void RebrowseList(ListDescriptorContext context)
        {
            Task.Run(() => RebrowseListAsync(context));
        }

        /// <summary>
        /// Incremental list update: browse, compute the difference, bind new items, then apply
        /// removals and additions to the model. Browse and bind errors are logged and end the run,
        /// and the gate is still released.
        /// </summary>
        private async Task RebrowseListAsync(ListDescriptorContext context)
        {
            var namespaceUris = m_client.NamespaceUris;

            var first = true;

            // One update per list at a time, because UpdateInstances and the
            // InstancesToAdd/InstancesToRemove fields are shared state.
            await context.Gate.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    await Task.Delay(1000).ConfigureAwait(continueOnCapturedContext: false);
                }

                // browse the objects...
                List<ReferenceDescription> results;
                // A failed browse leaves the list as it was; the next version change tries again.
                try
                {
                    var nodeToBrowse = GetBrowseDescription(context);
                    results = await BrowseListAsync(nodeToBrowse).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception e)
                {
                    TraceClientModuleInfo.Warning(e, "Error during browse.");
                    return;
                }

                // Runs on the synchronization context, like object creation in the initial bind.
                await m_synchronizationContext.RunAsync(
                    () =>
                    {
                        UpdateInstances(context, results);
                    }, TaskCreationOptions.RunContinuationsAsynchronously).ConfigureAwait(continueOnCapturedContext: false);

                // If binding fails, the new items' disposables are dropped from the map and the
                // model is not told about any change.
                try
                {
                    await BindModelAsync(context.InstancesToAdd).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception e)
                {
                    TraceClientModuleInfo.Warning(e, "Error during Bind.");
                    foreach (var item in context.InstancesToAdd.Select(i => i.Instance))
                    {
                        context.DisposablesMap.Remove(item);
                    }
                    return;
                }

                // Additions and removals reach the model in one UpdateList call; both fields are
                // then cleared for the next run.
                await m_synchronizationContext.RunAsync(
                    () =>
                    {
                        var addedInstances = context.InstancesToAdd?.Select(i => i.Instance) ?? new List<LocatedBindInstance>();
                        var removedInstances = context.InstancesToRemove?.Values ?? Enumerable.Empty<Object>();
                        context.ModelDescriptor.UpdateList(removedInstances, addedInstances);
                        context.InstancesToAdd = null;
                        context.InstancesToRemove = null;
                    }, TaskCreationOptions.RunContinuationsAsynchronously).ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                context.Gate.Release();
            }
        }

        /// <summary>
        /// Same browse as for arrays but without UserData; TypeDefinition is requested so new items
        /// can be typed.
        /// </summary>
        private BrowseDescription GetBrowseDescription(ListDescriptorContext context)
        {
            return new BrowseDescription()
            {
                ReferenceTypeId = context.ModelDescriptor.ReferenceTypeId.ToNodeId(m_client.NamespaceUris),
                IncludeSubtypes = true,
                NodeId = context.NodeId,
                NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable),
                ResultMask = (uint)(BrowseResultMask.TypeDefinition),
            };
        }

        /// <summary>
        /// An empty request returns an empty result without calling the server, so callers may
        /// index it for zero contexts.
        /// </summary>
        private async Task<List<List<ReferenceDescription>>> BrowseListAsync(List<BrowseDescription> nodesToBrowse)
        {
            if (nodesToBrowse.Count > 0)
                return await ServiceClient.BrowseListAsync(m_client, nodesToBrowse).ConfigureAwait(continueOnCapturedContext: false);

            return new List<List<ReferenceDescription>>();
        }

        /// <summary>
        /// Single-node browse; the result is the reference list of that node.
        /// </summary>
        private async Task<List<ReferenceDescription>> BrowseListAsync(BrowseDescription nodeToBrowse)
        {
            var nodesToBrowse = new[] { nodeToBrowse };
            var results = await ServiceClient.BrowseListAsync(m_client, nodesToBrowse).ConfigureAwait(continueOnCapturedContext: false);
            return results[0];
        }

        /// <summary>
        /// Maps a translate result to a node id and status. An empty path, such as for an unnamed
        /// leaf, is answered with BadNothingToDo, which here means the starting node itself with
        /// status Good. Other bad codes pass through, and missing or partly resolved targets become
        /// BadNotFound.
        /// </summary>
        private NodeId GetNodeId(ModelDescriptor d, NodeId startingNodeId, BrowsePathResult r, out StatusCode statusCode)
        {
            // Treated as success because the descriptor refers to the node it starts from.
            if (r.StatusCode == StatusCodes.BadNothingToDo)
            {
                statusCode = StatusCodes.Good;
                return startingNodeId;
            }
            else if (!r.StatusCode.IsGood())
            {
                statusCode = r.StatusCode;
                return null;
            }

            // A good status with no target is still treated as not found.
            if (r.Targets.Count == 0)
            {
                statusCode = StatusCodes.BadNotFound;
                return null;
            }

            // Only the first target is used; UInt32.MaxValue as RemainingPathIndex means the whole
            // path was resolved on this server.
            if (r.Targets[0].RemainingPathIndex == UInt32.MaxValue)
            {
                statusCode = StatusCodes.Good;
                return r.Targets[0].TargetId.ToNodeId(m_client.NamespaceUris);
            }
            else
            {
                statusCode = StatusCodes.BadNotFound;
                return null;
            }
        }

        /// <summary>
        /// async void: the model's change callback does not wait for the write. Exceptions are
        /// turned into a status code so none escape.
        /// </summary>
        private async void QueueWriteRequest(NodeId nodeId, uint attId, Variant v, AttributeModelDescriptor descriptor)
        {
            StatusCode statusCode;

            try
            {
                var results = await ServiceClient.WriteAsync(m_client, new WriteValue[] { new WriteValue { AttributeId = attId, NodeId = nodeId, Value = new DataValue { Value = v } } }).ConfigureAwait(continueOnCapturedContext: false);

                statusCode = results[0];
            }
            catch (Exception e)
            {
                statusCode = new StatusCode(e);
            }

            // Any code other than plain Good, including one from an exception, is reported back to
            // the descriptor on the synchronization context.
            if (statusCode != StatusCodes.Good)
            {
                m_synchronizationContext.Post(() => descriptor.ReportWriteError(statusCode));
            }
        }

        /// <summary>
        /// Registers a type by its UaTypeDefinitionAttribute; inherited attributes count, and only
        /// the first found is used.
        /// </summary>
        public void AddObjectType(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            var typeDefinition = type.GetCustomAttributes<UaTypeDefinitionAttribute>(true).FirstOrDefault();

            if (typeDefinition == null)
            {
                throw new InvalidOperationException($"Type {type} is not decorated by an UaTypeDefinitionAttribute.");
            }

            // The attribute has to carry a full ExpandedNodeId to be used as a registry key.
            if (typeDefinition.ExpandedNodeId == null)
            {
                throw new InvalidOperationException($"The UaTypeDefinitionAttribute of the type {type} does not have the complete type information");
            }

            var typeId = typeDefinition.ExpandedNodeId;
            // For the base OPC UA namespace the URI is removed, so the key is the identifier with
            // a null URI; lookups in CreateObject must produce that same form to match.
            if (typeDefinition.ExpandedNodeId.NamespaceUri == Namespaces.OpcUa)
            {
                typeId = new ExpandedNodeId(typeId.IdType, typeId.Identifier, null);
            }

            AddObjectType(type, typeId);
        }

        /// <summary>
        /// Explicit registration; the constructor choice is checked here, so an unusable type fails
        /// at registration rather than during a bind.
        /// </summary>
        public void AddObjectType(Type type, ExpandedNodeId objectTypeId)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (objectTypeId == null)
            {
                throw new ArgumentNullException("objectTypeId");
            }

            var objectType = CreateObjectType(type);

            // Dictionary.Add throws on a duplicate key, so each type id can be registered once.
            lock (m_lock)
            {
                m_objectTypes.Add(objectTypeId, objectType);
            }
        }

        /// <summary>
        /// Returns null when no type is registered for the id or the registered type is not
        /// assignable to baseType; callers skip such items.
        /// </summary>
        private object CreateObject(ExpandedNodeId nodeId, Type baseType)
        {
            ObjectType objectType;

            // Only the lookup is locked; the constructor runs outside the lock.
            lock (m_lock)
            {
                if (!m_objectTypes.TryGetValue(nodeId, out objectType))
                {
                    return null;
                }
            }

            // Keeps, for example, an array of Pump from receiving an instance of an unrelated type
            // registered for the same id.
            if (baseType.IsAssignableFrom(objectType.Type))
            {
                return objectType.CreateInstance();
            }

            return null;
        }

        /// <summary>
        /// Picks the public constructor with the fewest parameters among those whose parameters all
        /// have defaults; a parameterless one qualifies. For example, with ctors () and (int x =
        /// 5), () is chosen; a type having only (string s) throws.
        /// </summary>
        private static ObjectType CreateObjectType(Type type)
        {
            // find default constructor...
            var ctr = type.GetConstructors().OrderBy(c => c.GetParameters().Length).Where(c => c.GetParameters().All(p => p.HasDefaultValue)).FirstOrDefault();

            // Fails at registration instead of at the first bind.
            if (ctr == null)
            {
                throw new InvalidOperationException($"Type {type} has no suitable constructor.");
            }

            // get argument list...
            var args = ctr.GetParameters().Select(p => p.DefaultValue).ToArray();

            // return object type.
            return new ObjectType(type, ctr, args);
        }

        /// <summary>
        /// Describes the location of an instance that is to be bound.
        /// </summary>
        private class LocatedBindInstance
        {
            /// <summary>
            /// Pairs a model object with its server node and the collection that receives its
            /// subscriptions.
            /// </summary>
            public LocatedBindInstance(NodeId nodeId, object instance, CompositeDisposable disposables)
            {
                NodeId = nodeId;
                Instance = instance;
                Disposables = disposables;
            }

            public NodeId NodeId { get; }
            public object Instance { get; }
            public CompositeDisposable Disposables { get; }
        }

        /// <summary>
        /// A leaf descriptor before translation: a start node plus a path of qualified names.
        /// </summary>
        private struct RelativeDescriptor
        {
            public RelativeDescriptor(NodeId startingNodeId, QualifiedPath path, ModelDescriptor modelDescriptor, CompositeDisposable disposables)
            {
                this.Path = path;
                this.StartingNodeId = startingNodeId;
                this.ModelDescriptor = modelDescriptor;
                this.Disposables = disposables;
            }

            public NodeId StartingNodeId { get; }
            public QualifiedPath Path { get; }
            public ModelDescriptor ModelDescriptor { get; }
            public CompositeDisposable Disposables { get; }

            /// <summary>
            /// Each element follows hierarchical references, subtypes included, forward by browse
            /// name; an empty Path gives an empty relative path.
            /// </summary>
            public BrowsePath GetBrowsePath()
            {
                var path = new BrowsePath()
                {
                    StartingNode = this.StartingNodeId,
                    RelativePath = new RelativePath
                    {
                        Elements = Path.Select(qn => new RelativePathElement
                        {
                            ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                            IncludeSubtypes = true,
                            IsInverse = false,
                            TargetName = qn,
                        }).ToArray()
                    }
                };

                return path;
            }
        }

        /// <summary>
        /// A leaf descriptor after translation; NodeId is null when the path failed or the
        /// descriptor needs no node.
        /// </summary>
        private struct AbsoluteDescriptor
        {
            /// <summary>
            /// Used when extra ids are passed; collection descriptors pass their NodeVersion id
            /// here as AdditionalNodeIds[0].
            /// </summary>
            public AbsoluteDescriptor(ModelDescriptor modelDescriptor, NodeId nodeId, CompositeDisposable disposables, StatusCode statusCode, params NodeId[] extraIds)
            {
                this.ModelDescriptor = modelDescriptor;
                this.NodeId = nodeId;
                this.AdditionalNodeIds = extraIds;
                this.StatusCode = statusCode;
                this.Disposables = disposables;
            }

            /// <summary>
            /// Overload chosen for four arguments; leaves AdditionalNodeIds null, so only
            /// collection descriptors may index it.
            /// </summary>
            public AbsoluteDescriptor(ModelDescriptor modelDescriptor, NodeId nodeId, CompositeDisposable disposables, StatusCode statusCode)
            {
                this.ModelDescriptor = modelDescriptor;
                this.NodeId = nodeId;
                this.AdditionalNodeIds = null;
                this.StatusCode = statusCode;
                this.Disposables = disposables;
            }

            public ModelDescriptor ModelDescriptor { get; }
            public NodeId NodeId { get; }
            public NodeId[] AdditionalNodeIds { get; }
            public StatusCode StatusCode { get; }
            public CompositeDisposable Disposables { get; }
        }

        /// <summary>
        /// Per-attribute state captured by the subscribe and write-back callbacks.
        /// </summary>
        private class AttributeDecriptorContext
        {
            public AttributeDecriptorContext(AttributeModelDescriptor modelDescriptor, NodeId nodeId, CompositeDisposable disposables)
            {
                this.ModelDescriptor = modelDescriptor;
                this.NodeId = nodeId;
                this.Disposables = disposables;
            }

            public AttributeModelDescriptor ModelDescriptor { get; }
            public NodeId NodeId { get; }
            public CompositeDisposable Disposables { get; }
            public DataValue InitialValue { get; set; }
        }

        /// <summary>
        /// TypeDefinitionId is filled from the browse results, and Instance is filled on the
        /// synchronization context when the type is registered.
        /// </summary>
        private class OptionalObjectDecriptorContext
        {
            public OptionalObjectDecriptorContext(OptionalModelDescriptor modelDescriptor, NodeId nodeId, CompositeDisposable disposables)
            {
                this.ModelDescriptor = modelDescriptor;
                this.NodeId = nodeId;
                this.Disposables = disposables;
            }

            public OptionalModelDescriptor ModelDescriptor { get; }
            public NodeId NodeId { get; }
            public CompositeDisposable Disposables { get; }
            public NodeId TypeDefinitionId { get; internal set; }
            public object Instance { get; internal set; }
        }

        /// <summary>
        /// Per-array state shared between the initial bind and later rebrowses triggered by
        /// NodeVersion.
        /// </summary>
        private class ArrayDescriptorContext
        {
            public ArrayDescriptorContext(ArrayModelDescriptor modelDescriptor, NodeId nodeId, NodeId nodeVersionNodeId, CompositeDisposable disposables, SerialDisposable arrayDisposables)
            {
                this.ModelDescriptor = modelDescriptor;
                this.NodeId = nodeId;
                this.NodeVersionNodeId = nodeVersionNodeId;
                this.ArrayDisposables = arrayDisposables;
                this.Disposables = disposables;
            }

            public ArrayModelDescriptor ModelDescriptor { get; }
            public NodeId NodeId { get; }
            public NodeId NodeVersionNodeId { get; }
            public CompositeDisposable Disposables { get; }
            /// <summary>
            /// Holds the current items' disposables; its Disposable is replaced whenever the array
            /// is rebuilt.
            /// </summary>
            public SerialDisposable ArrayDisposables { get; }
            /// <summary>
            /// Null unless the array has a NodeVersion node to subscribe to.
            /// </summary>
            public SemaphoreSlim Gate { get; set; }
            public List<LocatedBindInstance> NewInstances { get; set; }
        }

        /// <summary>
        /// Per-list state kept for the life of the binding; the add and remove fields carry one
        /// update from UpdateInstances to UpdateList.
        /// </summary>
        private class ListDescriptorContext
        {
            public ListDescriptorContext(ListModelDescriptor modelDescriptor, NodeId nodeId, NodeId nodeVersionNodeId, CompositeDisposable disposables, DictionaryDisposable<Object> disposablesMap, Dictionary<NodeId, object> instancesMap)
            {
                this.ModelDescriptor = modelDescriptor;
                this.NodeId = nodeId;
                this.NodeVersionNodeId = nodeVersionNodeId;
                this.DisposablesMap = disposablesMap;
                this.Disposables = disposables;
                this.InstancesMap = instancesMap;
            }

            public ListModelDescriptor ModelDescriptor { get; }
            public NodeId NodeId { get; }
            public NodeId NodeVersionNodeId { get; }
            public CompositeDisposable Disposables { get; }
            /// <summary>
            /// Per-item disposables keyed by the model object.
            /// </summary>
            public DictionaryDisposable<Object> DisposablesMap { get; }
            /// <summary>
            /// Node id to model object of the items currently in the list; updated by
            /// UpdateInstances.
            /// </summary>
            public Dictionary<NodeId, Object> InstancesMap { get; }
            public SemaphoreSlim Gate { get; set; }
            public List<LocatedBindInstance> InstancesToAdd { get; set; }
            /// <summary>
            /// Items no longer found; set by UpdateInstances and cleared after the model has been
            /// updated.
            /// </summary>
            public Dictionary<NodeId, object> InstancesToRemove { get; internal set; }
        }

        /// <summary>
        /// Chosen constructor plus its default arguments for one registered type.
        /// </summary>
        private class ObjectType
        {
            private readonly ConstructorInfo m_constructor;
            private readonly object[] m_args;

            public Type Type { get; }

            public ObjectType(Type type, ConstructorInfo constructor, Object[] args)
            {
                this.Type = type;
                m_constructor = constructor;
                m_args = args;
            }

            /// <summary>
            /// Each call invokes the constructor again with the same default arguments, so each
            /// call yields a new object.
            /// </summary>
            public object CreateInstance()
            {
                return m_constructor.Invoke(m_args);
            }
        }
    }
}
