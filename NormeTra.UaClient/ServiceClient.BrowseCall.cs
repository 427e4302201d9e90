#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections;

using NormeTra.UaBase;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Contains general supplemental functions for .NET client that add missing features to the Client API.
    /// </summary>
    public static partial class ServiceClient
    {
        #region Private Methods

        /// <summary>
        /// Invokes the Browse asynchronously.
        /// </summary>
        private static async Task<List<List<ReferenceDescription>>> BrowseListAsyncCore(
            IServiceClient client,
            ViewDescription view,
            IList<BrowseDescription> nodesToBrowse,
            uint maxReferencesPerBrowse,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall(
                    "=> ServiceClient.BrowseListAsync(Count={0}, ClientId={1})",
                    nodesToBrowse.Count,
                    client.ClientId);
            }

            // The finally block writes the closing trace line whether the browse completes or
            // throws, including on cancellation.
            try
            {
                // The limit is also checked as uint when the first batch is built. This int copy
                // is used only when later requests are filled.
                int maxBrowsesPerRequest = (int)settings.MaxOperationsPerRequest;

                BrowseDescriptionCollection currentNodesToBrowse = new BrowseDescriptionCollection();
                List<int> currentNodesToBrowseIndex = new List<int>();

                List<List<ReferenceDescription>> references = new List<List<ReferenceDescription>>();

                // create list that holds browse operation that faile with StatusCode = BadNoContinuationPoints
                // this nodes must be re-browsed when further Browse or BrowseNext operations have succeeded.
                BrowseDescriptionCollection nodesToReBrowse = new BrowseDescriptionCollection();
                List<int> nodesToReBrowseIndex = new List<int>();

                for (int ii = 0; ii < nodesToBrowse.Count; ii++)
                {
                    // There is one slot per input node, so the returned list lines up with
                    // nodesToBrowse by position. A slot is filled only when that node's result
                    // arrives. It stays null if the node failed.
                    references.Add(null);

                    // MaxOperationsPerRequest of 0 means no limit. The first request takes the
                    // leading nodes up to the limit, for example 5 nodes with a limit of 2 send
                    // indices 0 and 1 first.
                    if (settings.MaxOperationsPerRequest == 0 || ii < settings.MaxOperationsPerRequest)
                    {
                        currentNodesToBrowse.Add(nodesToBrowse[ii]);
                        currentNodesToBrowseIndex.Add(ii);
                    }
                }

                // save Index of First Browse Operation of the current Request
                int currentIndex = currentNodesToBrowse.Count;

                // A null view is replaced by a default ViewDescription. The same request shape is
                // rebuilt for every later Browse.
                BrowseRequest request = new BrowseRequest
                {
                    RequestHeader = GetRequestHeader(settings),
                    View = view ?? new ViewDescription(),
                    RequestedMaxReferencesPerNode = maxReferencesPerBrowse,
                    NodesToBrowse = currentNodesToBrowse
                };

                // The response is cast to BrowseResponse. A response of any other type throws
                // InvalidCastException.
                BrowseResponse response = (BrowseResponse)await client.RequestAsync(request, cancellationToken)
                    .ConfigureAwait(false);

                BrowseResultCollection results = response.Results;
                DiagnosticInfoCollection diagnosticInfos = response.DiagnosticInfos;

                // Each pass handles one response. Pending continuation points are always followed
                // with BrowseNext first. Only when none remain are queued re-browses and
                // not-yet-sent nodes put into a fresh Browse request.
                do
                {
                    ClientBase.ValidateResponse(results, currentNodesToBrowse);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToBrowse);

                    BrowseDescriptionCollection nodesToBrowseNext = new BrowseDescriptionCollection();
                    List<int> nodesToBrowseNextIndex = new List<int>();

                    ByteStringCollection continuationPoints = new ByteStringCollection();

                    for (int ii = 0; ii < currentNodesToBrowse.Count; ii++)
                    {
                        List<ReferenceDescription> list = references[currentNodesToBrowseIndex[ii]];

                        // The list is created on the first result for a node. BrowseNext pages for
                        // the same node then append to it through the original index.
                        if (list == null)
                        {
                            references[currentNodesToBrowseIndex[ii]] = list = new List<ReferenceDescription>();
                        }

                        // check if all nodes have been browsed successfully
                        if (results[ii].StatusCode == 0x804B0000)
                        {
                            references[currentNodesToBrowseIndex[ii]] = null;

                            // store nodes to be browsed again
                            nodesToReBrowse.Add(currentNodesToBrowse[ii]);
                            nodesToReBrowseIndex.Add(currentNodesToBrowseIndex[ii]);

                            continue;
                        }

                        if (StatusCode.IsBad(results[ii].StatusCode))
                        {
                            // Any other bad status leaves null in the node's slot, so callers must
                            // check for null entries.
                            references[currentNodesToBrowseIndex[ii]] = null;
                            continue;
                        }

                        list.AddRange(results[ii].References);

                        // A continuation point means the server holds more references for this
                        // node. The node is carried into the BrowseNext request in the same order
                        // as its point, so later results map back by position.
                        if (!ByteString.IsNull(results[ii].ContinuationPoint))
                        {
                            nodesToBrowseNext.Add(currentNodesToBrowse[ii]);
                            nodesToBrowseNextIndex.Add(currentNodesToBrowseIndex[ii]);
                            continuationPoints.Add(results[ii].ContinuationPoint);
                        }
                    }

                    if (continuationPoints.Count > 0)
                    {
                        // Results of the next response are matched by position, so
                        // currentNodesToBrowse and its index list must be replaced by the
                        // continuation subset before the response comes back. Validation at the
                        // top of the loop then checks the response against this subset.
                        currentNodesToBrowse = nodesToBrowseNext;
                        currentNodesToBrowseIndex = nodesToBrowseNextIndex;

                        BrowseNextRequest nextRequest = new BrowseNextRequest
                        {
                            RequestHeader = GetRequestHeader(settings),
                            ContinuationPoints = continuationPoints,
                            ReleaseContinuationPoints = false
                        };

                        BrowseNextResponse response2 = (BrowseNextResponse)await client
                            .RequestAsync(nextRequest, cancellationToken).ConfigureAwait(false);

                        results = response2.Results;
                        diagnosticInfos = response2.DiagnosticInfos;

                        continue;
                    }

                    // The loop ends only when every input index has been sent (currentIndex
                    // reached the count), no continuation point is open and no re-browse is
                    // queued. A node that failed with a bad status is not retried, so its slot
                    // stays null.
                    if (currentIndex >= nodesToBrowse.Count && nodesToReBrowse.Count <= 0)
                    {
                        break;
                    }

                    // if there are no more continuation points to and there are still operations left to be invoked at the server
                    currentNodesToBrowse = new BrowseDescriptionCollection();
                    currentNodesToBrowseIndex = new List<int>();

                    // add unsuccessful operations to the next request
                    if (nodesToReBrowse.Count > 0)
                    {
                        // Queued re-browses go first in the new request and count toward the
                        // per-request limit before new nodes are added. Clearing the queue here
                        // lets a node that fails again be queued anew.
                        currentNodesToBrowse.AddRange(nodesToReBrowse);
                        currentNodesToBrowseIndex.AddRange(nodesToReBrowseIndex);

                        // clear temporally saved values
                        nodesToReBrowse.Clear();
                        nodesToReBrowseIndex.Clear();
                    }

                    // fill the request with new operations
                    for (int i = currentIndex;
                         (maxBrowsesPerRequest == 0 || currentNodesToBrowse.Count < maxBrowsesPerRequest) && i < nodesToBrowse.Count;
                         i++)
                    {
                        currentNodesToBrowse.Add(nodesToBrowse[i]);
                        currentNodesToBrowseIndex.Add(i);
                        currentIndex++;
                    }

                    request = new BrowseRequest
                    {
                        RequestHeader = GetRequestHeader(settings),
                        View = view ?? new ViewDescription(),
                        RequestedMaxReferencesPerNode = maxReferencesPerBrowse,
                        NodesToBrowse = currentNodesToBrowse
                    };

                    BrowseResponse nextResponse = (BrowseResponse)await client.RequestAsync(request, cancellationToken)
                        .ConfigureAwait(false);

                    results = nextResponse.Results;
                    diagnosticInfos = nextResponse.DiagnosticInfos;
                } while (true);

                return references;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= ServiceClient.BrowseListAsync");
                }
            }
        }
        #endregion

        #region Public Extended Methods

        /// <summary>
        /// Asynchronously returns an enumerator that iterates through the collection.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="nodeToBrowse">The node to browse.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <exception cref="ArgumentNullException">Thrown when client or nodeToBrowse is null.</exception>
        /// <returns>The references of the node.</returns>
        public static IAsyncEnumerable<ReferenceDescription> BrowseEnumerableAsync(
            this IServiceClient client,
            NodeId nodeToBrowse,
            CancellationToken cancellationToken = default)
        {
            // This browses forward over hierarchical references including subtypes, with every
            // result field requested. A MaxReferencesToReturn of 0 leaves the page size to the
            // server, and a NodeClassMask of 0 does not filter by node class.
            BrowseContext browseContext = new BrowseContext
            {
                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                BrowseDirection = BrowseDirection.Forward,
                IncludeSubtypes = true,
                MaxReferencesToReturn = 0,
                NodeClassMask = 0,
                ResultMask = (uint)BrowseResultMask.All
            };

            return client.BrowseEnumerableAsync(nodeToBrowse, browseContext, null, cancellationToken);
        }

        /// <summary>
        /// Asynchronously returns an enumerator that iterates through the collection.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="nodeToBrowse">The node to browse.</param>
        /// <param name="browseContext">The browse context defining the depth and the direction of the browse operation.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <exception cref="ArgumentNullException">Thrown when client or nodeToBrowse is null.</exception>
        /// <returns>The references of the node.</returns>
        public static IAsyncEnumerable<ReferenceDescription> BrowseEnumerableAsync(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            CancellationToken cancellationToken = default)
        {
            return client.BrowseEnumerableAsync(nodeToBrowse, browseContext, null, cancellationToken);
        }

        /// <summary>
        /// Asynchronously returns an enumerator that iterates through the collection.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="nodeToBrowse">The node to browse.</param>
        /// <param name="browseContext">The browse context defining the depth and the direction of the browse operation.</param>
        /// <param name="settings">The RequestSettings defining additional settings for the call.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <exception cref="ArgumentNullException">Thrown when client or nodeToBrowse is null.</exception>
        /// <returns>The references of the node.</returns>
        public static IAsyncEnumerable<ReferenceDescription> BrowseEnumerableAsync(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            // The checks sit in this plain method rather than in the async iterator. An iterator
            // body does not run until the first MoveNextAsync, so null arguments throw here at the
            // call instead of during enumeration.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodeToBrowse == null)
            {
                throw new ArgumentNullException(nameof(nodeToBrowse));
            }

            return BrowseEnumerableAsyncCore(client, nodeToBrowse, browseContext, settings, cancellationToken);
        }

        /// <summary>
        /// Invokes the browse operation and returns all references.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="nodeToBrowse">The node to browse.</param>
        /// <param name="browseContext">The browse context defining the depth and the direction of the browse operation.</param>
        /// <param name="settings">The RequestSettings defining additional settings for the call.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <returns>The references of the node.</returns>
        private static async IAsyncEnumerable<ReferenceDescription> BrowseEnumerableAsyncCore(
            IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            [System.Runtime.CompilerServices.EnumeratorCancellation]
            CancellationToken cancellationToken = default)
        {
            // browse starting node 
            byte[] continuationPoint = null;

            // A null continuation point starts with Browse. Each later page uses the point
            // returned by the previous one. References are yielded as each page arrives, and the
            // loop stops once the server returns no continuation point.
            do
            {
                BrowseResult result = continuationPoint == null
                    ? await client.BrowseAsync(nodeToBrowse, browseContext, settings, cancellationToken)
                        .ConfigureAwait(false)
                    : await client.BrowseNextAsync(continuationPoint, settings, cancellationToken)
                        .ConfigureAwait(false);

                foreach (ReferenceDescription referenceDescription in result.References)
                {
                    yield return referenceDescription;
                }

                continuationPoint = result.ContinuationPoint;
            } while (continuationPoint != null);
        }

        /// <summary>
        /// Asynchronously  browses several pathes simultaneously.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="pathsToTranslate">The paths to browse.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public static Task<List<BrowsePathResult>> TranslateBrowsePathAsync(
            this IServiceClient client,
            IList<BrowsePath> pathsToTranslate,
            CancellationToken cancellationToken = default)
        {
            return client.TranslateBrowsePathAsync(pathsToTranslate, null, cancellationToken);
        }

        /// <summary>
        /// Asynchronously translates a list of browsePaths into nodeIds.
        /// </summary>
        /// <remarks>
        /// This overload uses absolute values to construct a browse path beginning with a starting node id.
        /// </remarks>
        /// <param name="client">The client.</param>
        /// <param name="startingNodeId">This value is used to prepend the starting node to every path.</param>
        /// <param name="browsePaths">Defines a browse path. <see cref="AbsoluteName"/></param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        /// <example>Invoke with absolute name: TranslateBrowsePaths(parentNodeId, "Objects/Server");</example>
        /// <exception cref="ArgumentNullException">Thrown when client, startingNodeId or browsePath is NULL.</exception>
        public static Task<List<BrowsePathResult>> TranslateBrowsePathAsync(
            this IServiceClient client,
            NodeId startingNodeId,
            IList<string> browsePaths,
            CancellationToken cancellationToken = default)
        {
            return client.TranslateBrowsePathAsync(
                startingNodeId,
                browsePaths,
                null,
                null,
                cancellationToken);
        }

        /// <summary>
        /// Asynchronously translates a list of browsePaths into nodeIds.
        /// </summary>
        /// <remarks>
        /// This overload uses absolute values to construct a browse path beginning with a starting node id.
        /// The namespaceUris parameter is optional. If it is set, the namespace indices of the browse names
        /// are mapped to the namespace table of the client.
        /// </remarks>
        /// <param name="client">The client.</param>
        /// <param name="startingNodeId">This value is used to prepend the starting node to every path.</param>
        /// <param name="browsePaths">Defines a browse path. <see cref="AbsoluteName"/></param>
        /// <param name="namespaceUris">If this value is set, it is used to map the namespace indices of the browse names.</param>
        /// <param name="settings">Specifies additional settings for the request.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        /// <example>Invoke with absolute name: TranslateBrowsePaths(parentNodeId, "Objects/Server");</example>
        /// <exception cref="ArgumentNullException">Thrown when client, startingNodeId or browsePath is NULL.</exception>
        public static Task<List<BrowsePathResult>> TranslateBrowsePathAsync(
            this IServiceClient client,
            NodeId startingNodeId,
            IList<string> browsePaths,
            NamespaceTable namespaceUris,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (startingNodeId == null)
            {
                throw new ArgumentNullException(nameof(startingNodeId));
            }

            if (browsePaths == null)
            {
                throw new ArgumentNullException(nameof(browsePaths));
            }

            // An empty list is rejected before any request is sent. The Core loop therefore always
            // has at least one path to put in a request.
            if (browsePaths.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(browsePaths));
            }

            // The Core method reads settings.MaxOperationsPerRequest directly, so it must receive
            // the settings returned here rather than the caller's possibly null value.
            settings = client.ReviseRequestSettings(
                settings,
                OperationLimits.OperationType.TranslateBrowsePathsToNodeIds);

            List<BrowsePath> pathsToTranslate = new List<BrowsePath>();

            foreach (string path in browsePaths)
            {
                QualifiedName[] names = AbsoluteName.ToQualifiedNames(path);
                BrowsePath browsePath = new BrowsePath();

                browsePath.StartingNode = startingNodeId;

                foreach (QualifiedName name in names)
                {
                    QualifiedName targetName = name;

                    // Only a namespace index greater than 0 that lies inside the given table is
                    // remapped. Index 0, and any index past the end of namespaceUris, is used
                    // unchanged.
                    if (namespaceUris != null && name.NamespaceIndex > 0 &&
                        name.NamespaceIndex < namespaceUris.Count)
                    {
                        // The index refers to the caller's namespaceUris table, not to the
                        // client's. It is turned into a URI and looked up again so the name uses
                        // the client's numbering.
                        string uri = namespaceUris[name.NamespaceIndex];

                        // find index in client's namespace table coresponding to the specified server index
                        int namespaceIndex = client.NamespaceUris.IndexOf(uri);

                        if (namespaceIndex != -1)
                        {
                            targetName = new QualifiedName(name.Name, (ushort)namespaceIndex);
                        }
                        else
                        {
                            // If the client's table does not contain the URI, the name gets
                            // 0xFFFF. Keeping the caller's index would point into the wrong table.
                            targetName = new QualifiedName(name.Name, 0xFFFF);
                        }
                    }

                    // Each qualified name becomes one forward hierarchical step, including
                    // subtypes, in the order returned, all starting from startingNodeId.
                    browsePath.RelativePath.Elements.Add(new RelativePathElement
                    {
                        ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                        IncludeSubtypes = true,
                        IsInverse = false,
                        TargetName = targetName
                    });
                }

                pathsToTranslate.Add(browsePath);
            }

            return TranslateBrowsePathAsyncCore(client, pathsToTranslate, settings, cancellationToken);
        }

        /// <summary>
        /// Asynchronously translates a list of browsePaths into nodeIds.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="pathsToTranslate">The browse paths to translate.</param>
        /// <param name="settings">Specifies additional settings for the request.</param>
        /// <param name="cancellationToken">A cancellation token to cancel the async operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public static Task<List<BrowsePathResult>> TranslateBrowsePathAsync(
            this IServiceClient client,
            IList<BrowsePath> pathsToTranslate,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (pathsToTranslate == null)
            {
                throw new ArgumentNullException(nameof(pathsToTranslate));
            }

            if (pathsToTranslate.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(pathsToTranslate));
            }

            settings = client.ReviseRequestSettings(
                settings,
                OperationLimits.OperationType.TranslateBrowsePathsToNodeIds);

            return TranslateBrowsePathAsyncCore(client, pathsToTranslate, settings, cancellationToken);
        }

        /// <summary>
        /// Translates a list of browsePaths into nodeIds.
        /// </summary>
        private static async Task<List<BrowsePathResult>> TranslateBrowsePathAsyncCore(
            IServiceClient client,
            IList<BrowsePath> pathsToTranslate,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall(
                    "=> ServiceClient.TranslateBrowsePathAsync(Count={0}, ClientId={1})",
                    pathsToTranslate != null ? pathsToTranslate.Count : 0,
                    client.ClientId);
            }

            try
            {
                List<BrowsePathResult> totalResults = new List<BrowsePathResult>();
                BrowsePathCollection currentPathsToTranslate = new BrowsePathCollection();

                int index = 0;

                // send all paths in several requests depending on MaxOperationsPerRequest
                // queue until all the translative results are available
                do
                {
                    // The collection is reused for each batch. The previous request has already
                    // completed and its results were copied into totalResults.
                    currentPathsToTranslate.Clear();

                    while (index < pathsToTranslate.Count)
                    {
                        // A limit of 0 puts every remaining path into one request. Otherwise a
                        // request is filled up to the limit. For example, 5 paths with a limit of
                        // 2 go out as 2, 2 and 1 paths, traced as ranges [0 - 1], [2 - 3] and [4 -
                        // 4].
                        if (settings.MaxOperationsPerRequest != 0 &&
                            settings.MaxOperationsPerRequest <= currentPathsToTranslate.Count)
                        {
                            break;
                        }

                        currentPathsToTranslate.Add(pathsToTranslate[index]);
                        index++;
                    }

                    if (TraceClientModuleInfo.IncludeData)
                    {
                        TraceClientModuleInfo.Data(
                            "-- Translate {0} nodes [{1} - {2}]",
                            currentPathsToTranslate.Count,
                            index - currentPathsToTranslate.Count,
                            index - 1);
                    }

                    TranslateBrowsePathsToNodeIdsRequest request = new TranslateBrowsePathsToNodeIdsRequest
                    {
                        RequestHeader = GetRequestHeader(settings),
                        BrowsePaths = currentPathsToTranslate
                    };

                    TranslateBrowsePathsToNodeIdsResponse response = (TranslateBrowsePathsToNodeIdsResponse)await client
                        .RequestAsync(request, cancellationToken)
                        .ConfigureAwait(false);

                    // The string table comes from the same response as the diagnostic info, so the
                    // indices inside that diagnostic info resolve against it.
                    BrowsePathResultCollection results = response.Results;
                    DiagnosticInfoCollection diagnosticInfos = response.DiagnosticInfos;
                    StringCollection stringTable = response.ResponseHeader.StringTable;

                    // Validation runs before results are indexed, so a response whose length does
                    // not match the request fails here instead of being mismatched.
                    ClientBase.ValidateResponse(results, currentPathsToTranslate);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentPathsToTranslate);

                    // resolve additional status codes by checking operation level diagnostic info.
                    if (diagnosticInfos != null && diagnosticInfos.Count == results.Count)
                    {
                        for (int ii = 0; ii < results.Count; ii++)
                        {
                            if (diagnosticInfos[ii] != null)
                            {
                                results[ii].StatusCode = new StatusCode(
                                    results[ii].StatusCode,
                                    diagnosticInfos[ii],
                                    stringTable);
                            }
                        }
                    }

                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        totalResults.Add(results[ii]);
                    }
                } while (totalResults.Count != pathsToTranslate.Count);

                return totalResults;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= ServiceClient.TranslateBrowsePathAsync");
                }
            }
        }
        #endregion

        #region Public Async Extended Methods

        /// <summary>
        /// Begins an asynchronous operation to browse a node. MAY include more than one requests depending on the given settings.
        /// </summary>
        public static IAsyncResult BeginBrowse(
            this IServiceClient client,
            NodeId nodeToBrowse,
            AsyncCallback callback,
            object userData)
        {
            // These overloads only fill in defaults. The work, including any split into several
            // requests, happens in BrowseAsync.
            return client.BrowseAsync(nodeToBrowse).AsApm(callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to browse a node. MAY include more than one requests depending on the given settings.
        /// </summary>
        public static IAsyncResult BeginBrowse(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            AsyncCallback callback,
            object userData)
        {
            return client.BrowseAsync(nodeToBrowse, browseContext).AsApm(callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to browse a node. MAY include more than one requests depending on the given settings.
        /// </summary>
        public static IAsyncResult BeginBrowse(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.BrowseAsync(nodeToBrowse, browseContext, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to browse a node.
        /// </summary>
        public static List<ReferenceDescription> EndBrowse(
            this IServiceClient client,
            IAsyncResult result,
            out byte[] continuationPoint)
        {
            // The IAsyncResult is cast to Task<BrowseResult>, so it must come from the matching
            // Begin call. Any other type throws InvalidCastException. GetAwaiter().GetResult()
            // blocks until completion and rethrows the original exception rather than an
            // AggregateException.
            BrowseResult browseResult = ((Task<BrowseResult>)result).GetAwaiter().GetResult();
            // A null continuation point means the node has no further references. A non-null one
            // can be passed to BeginBrowseNext.
            continuationPoint = browseResult.ContinuationPoint;
            return browseResult.References;
        }

        /// <summary>
        /// Begins an asynchronous operation to continue a browse operation.
        /// </summary>
        public static IAsyncResult BeginBrowseNext(
            this IServiceClient client,
            byte[] continuationPoint,
            AsyncCallback callback,
            object userData)
        {
            // The null settings are passed on unchanged. Any defaults are applied in
            // BrowseNextAsync.
            return client.BeginBrowseNext(continuationPoint, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to continue a browse operation.
        /// </summary>
        public static IAsyncResult BeginBrowseNext(
            this IServiceClient client,
            byte[] continuationPoint,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.BrowseNextAsync(continuationPoint, settings).AsApm<BrowseResult>(callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to release a continuation point.
        /// </summary>
        public static IAsyncResult BeginReleaseBrowseContinuationPoint(
            this IServiceClient client,
            byte[] continuationPoint,
            AsyncCallback callback,
            object userData)
        {
            return client.BeginReleaseBrowseContinuationPoint(continuationPoint, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to release a continuation point.
        /// </summary>
        public static IAsyncResult BeginReleaseBrowseContinuationPoint(
            this IServiceClient client,
            byte[] continuationPoint,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.ReleaseBrowseContinuationPointAsync(continuationPoint, settings)
                .AsApm(callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to release a continuation point.
        /// </summary>
        public static void EndReleaseBrowseContinuationPoint(this IServiceClient client, IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous operation to browse a set nodes using multiple browse requests with a default view.
        /// </summary>
        public static IAsyncResult BeginBrowseList(
            this IServiceClient client,
            IList<BrowseDescription> nodesToBrowse,
            AsyncCallback callback,
            object userData)
        {
            // The null view becomes a default view in BrowseListAsyncCore. The 0 passes no
            // per-node reference limit to the server, and the null settings are left to the called
            // overload.
            return client.BeginBrowseList(null, nodesToBrowse, 0, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to browse a set nodes using multiple browse requests.
        /// </summary>
        public static IAsyncResult BeginBrowseList(
            this IServiceClient client,
            ViewDescription view,
            IList<BrowseDescription> nodesToBrowse,
            uint maxReferencesPerBrowse,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.BrowseListAsync(view, nodesToBrowse, maxReferencesPerBrowse, settings)
                .AsApm(callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to browse a set nodes using multiple browse requests.
        /// </summary>
        public static List<List<ReferenceDescription>> EndBrowseList(this IServiceClient client, IAsyncResult result)
        {
            // The result must come from BeginBrowseList. In the returned list, a null entry marks
            // a node whose browse failed.
            return ((Task<List<List<ReferenceDescription>>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous operation to browse several paths with one single request.
        /// </summary>
        public static IAsyncResult BeginTranslateBrowsePath(
            this IServiceClient client,
            IList<BrowsePath> pathsToTranslate,
            AsyncCallback callback,
            object userData)
        {
            return client.BeginTranslateBrowsePath(pathsToTranslate, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to browse several paths with one single request.
        /// </summary>
        public static IAsyncResult BeginTranslateBrowsePath(
            this IServiceClient client,
            NodeId startingNodeId,
            IList<string> browsePaths,
            AsyncCallback callback,
            object userData)
        {
            return client.BeginTranslateBrowsePath(startingNodeId, browsePaths, null, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to browse several paths with one single request.
        /// </summary>
        public static IAsyncResult BeginTranslateBrowsePath(
            this IServiceClient client,
            NodeId startingNodeId,
            IList<string> browsePaths,
            NamespaceTable namespaceUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.TranslateBrowsePathAsync(startingNodeId, browsePaths, namespaceUris, settings)
                .AsApm(callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to browse several paths with one single request.
        /// </summary>
        public static IAsyncResult BeginTranslateBrowsePath(
            this IServiceClient client,
            IList<BrowsePath> pathsToTranslate,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.TranslateBrowsePathAsync(pathsToTranslate, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to translate browse paths.
        /// </summary>
        public static List<BrowsePathResult> EndTranslateBrowsePath(this IServiceClient client, IAsyncResult result)
        {
            return ((Task<List<BrowsePathResult>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous operation to call several methods of a server.
        /// </summary>
        public static IAsyncResult BeginCallList(
            this IServiceClient client,
            IList<CallMethodRequest> methodsToCall,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.CallListAsync(methodsToCall, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to call several methods of a server.
        /// </summary>
        public static List<CallMethodResult> EndCallList(this IServiceClient client, IAsyncResult result)
        {
            return ((Task<List<CallMethodResult>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous operation to call a method of a server.
        /// </summary>
        public static IAsyncResult BeginCall(
            this IServiceClient client,
            NodeId objectToCall,
            NodeId methodToCall,
            List<Variant> inputArguments,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            List<CallMethodRequest> requests = new List<CallMethodRequest>();

            requests.Add(new CallMethodRequest
            {
                ObjectId = objectToCall,
                MethodId = methodToCall,
                InputArguments = (inputArguments != null) ? new VariantCollection(inputArguments) : new VariantCollection()
            });

            return client.BeginCallList(requests, settings, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to call a method of a server.
        /// </summary>
        public static List<Variant> EndCall(this IServiceClient client, IAsyncResult result)
        {
            List<CallMethodResult> results = client.EndCallList(result);
            // BeginCall always puts exactly one method request into the list, so its result is at
            // index 0.
            return results[0].OutputArguments;
        }
        #endregion
    }
}
