#region Using directives

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Collections.Generic;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Out of the box implementations for UaService methods.
    /// </summary>
    public static partial class ServiceClient
    {
        #region Private Methods
        /// <summary>
        /// Deletes one or more references in the Server address space.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="referencesToDelete">The list of references to delete.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The list of results for the deleted references.</returns>
        private static async Task<List<StatusCode>> DeleteReferencesAsyncCore(
            IServiceClient client,
            IList<DeleteReferencesItem> referencesToDelete,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            // The check avoids building the trace arguments when interface call tracing is off.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> ServiceClient.DeleteReferencesAsync(Count={0}, ClientId={1})",
                    referencesToDelete != null ? referencesToDelete.Count : 0,
                    client.ClientId);
            }

            // The finally block writes the exit trace on success, failure and cancellation alike.
            try
            {
                var currentReferencesToDelete = new DeleteReferencesItemCollection();
                // This index carries across iterations, so each batch resumes where the previous
                // one stopped.
                int indexToCall = 0;
                var totalResults = new List<StatusCode>(referencesToDelete.Count);
                // This is a do-while, so at least one request is sent, even when
                // referencesToDelete is empty. In that case one request carries no items, and the
                // method returns an empty list.
                do
                {
                    // The same collection is refilled for every batch. This happens only after the
                    // previous request's response has been awaited.
                    currentReferencesToDelete.Clear();

                    while (indexToCall < referencesToDelete.Count)
                    {
                        // A MaxOperationsPerRequest of 0 means no limit, so the whole list goes
                        // out in one request. Otherwise each batch stops at that size. For
                        // example, a limit of 100 and 250 items gives batches of 100, 100 and 50.
                        if (settings.MaxOperationsPerRequest != 0
                            && settings.MaxOperationsPerRequest <= currentReferencesToDelete.Count)
                        {
                            break;
                        }

                        currentReferencesToDelete.Add(referencesToDelete[indexToCall]);
                        indexToCall++;
                    }

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        // The range is computed from the running index. After the second batch of
                        // 100, indexToCall is 200, so the trace reads [100 - 199]. An empty batch
                        // would log a range whose end is one less than its start.
                        TraceBase<TraceClientModuleInfo>.Data(
                            "-- Delete {0} references [{1} - {2}]",
                            currentReferencesToDelete.Count,
                            indexToCall - currentReferencesToDelete.Count,
                            indexToCall - 1);
                    }

                    var request = new DeleteReferencesRequest
                    {
                        RequestHeader = GetRequestHeader(settings),
                        ReferencesToDelete = currentReferencesToDelete
                    };
                    // The cast requires the client to return a DeleteReferencesResponse for this
                    // request. Any other type throws InvalidCastException.
                    var response = (DeleteReferencesResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                    var results = response.Results;
                    var diagnosticInfos = response.DiagnosticInfos;

                    // Ensure all of the response parameters are valid.
                    ClientBase.ValidateResponse(results, currentReferencesToDelete);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentReferencesToDelete);

                    // Results are appended in request order, and batches are taken in input order.
                    // So totalResults[i] is the outcome for referencesToDelete[i].
                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        // Use enhanced status codes.
                        if (results[ii] != StatusCodes.Good)
                        {
                            // ii is the index within the current batch, not within the whole input
                            // list. The diagnostic infos and string table belong to this one
                            // response, so the enhanced status code must be built from the
                            // batch-relative position.
                            results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, response.ResponseHeader.StringTable);
                        }

                        // Enhanced codes are stored only for non-good entries. Good entries are
                        // added unchanged.
                        totalResults.Add(results[ii]);
                    }
                } while (totalResults.Count != referencesToDelete.Count);

                return totalResults; // return as list
            }
            finally
            {
                // The exit trace is written whether the batches completed or one of them threw.
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= ServiceClient.DeleteReferencesAsync");
                }
            }
        }
#endregion

        #region Public Helpers
        /// <summary>
        /// Begins an asynchronous invocation of the AddNodes service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodesToAdd">The list of nodes to add.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="callback">The callback to invoke when the invocations completes.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The IAsyncResult object that identifies the asynchronous invocation.</returns>
        public static IAsyncResult BeginAddNodes(
            this IServiceClient client,
            IList<AddNodesItem> nodesToAdd,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // The task is started immediately. callback and userData are handed to AsApm, and
            // EndAddNodes later casts the returned object back to the task type.
            return AddNodesAsync(client, nodesToAdd, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the AddNodes service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="result">The result of the asynchronous operation.</param>
        /// <returns>The node addition result.</returns>
        public static List<AddNodesResult> EndAddNodes(this IServiceClient client, IAsyncResult result)
        {
            // result must be the IAsyncResult returned by BeginAddNodes, and the cast requires it
            // to be a Task<List<AddNodesResult>>. GetAwaiter().GetResult() blocks until completion
            // and rethrows the task's exception unwrapped, not as an AggregateException.
            return ((Task<List<AddNodesResult>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous invocation of the AddReferences service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="referencesToAdd">The list of references to add.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="callback">The callback to invoke when the invocations completes.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The IAsyncResult object that identifies the asynchronous invocation.</returns>
        public static IAsyncResult BeginAddReferences(
            this IServiceClient client,
            IList<AddReferencesItem> referencesToAdd,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return AddReferencesAsync(client, referencesToAdd, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the AddReferences service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="result">The result of the asynchronous operation.</param>
        /// <returns>The reference addition result.</returns>
        public static List<StatusCode> EndAddReferences(this IServiceClient client, IAsyncResult result)
        {
            // result must come from BeginAddReferences, and the cast requires it to be a
            // Task<List<StatusCode>>. The call blocks until the task finishes and rethrows its
            // exception directly.
            return ((Task<List<StatusCode>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous invocation of the DeleteNodes service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodesToDelete">The list of nodes to delete.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="callback">The callback to invoke when the invocations completes.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The IAsyncResult object that identifies the asynchronous invocation.</returns>
        public static IAsyncResult BeginDeleteNodes(
            this IServiceClient client,
            IList<DeleteNodesItem> nodesToDelete,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return DeleteNodesAsync(client, nodesToDelete, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteNodes service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="result">The result of the asynchronous operation.</param>
        /// <returns>The node deletion result.</returns>
        public static List<StatusCode> EndDeleteNodes(this IServiceClient client, IAsyncResult result)
        {
            // result must come from BeginDeleteNodes, and the cast requires it to be a
            // Task<List<StatusCode>>. The call blocks until the task finishes and rethrows its
            // exception directly.
            return ((Task<List<StatusCode>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous invocation of the DeleteReferences service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="referencesToDelete">The list of references to delete.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="callback">The callback to invoke when the invocations completes.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The IAsyncResult object that identifies the asynchronous invocation.</returns>
        public static IAsyncResult BeginDeleteReferences(
            this IServiceClient client,
            IList<DeleteReferencesItem> referencesToDelete,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // The task is started immediately, and EndDeleteReferences casts the returned object
            // back to Task<List<StatusCode>>.
            return DeleteReferencesAsync(client, referencesToDelete, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteReferences service.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="result">The result of the asynchronous operation.</param>
        /// <returns>The reference deletion result.</returns>
        public static List<StatusCode> EndDeleteReferences(this IServiceClient client, IAsyncResult result)
        {
            // result must come from BeginDeleteReferences, and the cast requires it to be a
            // Task<List<StatusCode>>. The call blocks until the task finishes and rethrows its
            // exception directly.
            return ((Task<List<StatusCode>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Discovers references of the specified node by sending a request to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodeToBrowse">The browse configuration.</param>
        /// <param name="browseContext">An async object used to complete the operation.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="continuationPoint">The continuation point (if there are more references to browse).</param>
        /// <returns>The list of references that were found.</returns>
        public static List<ReferenceDescription> Browse(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            out byte[] continuationPoint)
        {
            // This blocks the calling thread until the browse completes. A failed result surfaces
            // as the ExternalStatusException thrown by the async core.
            var result = BrowseAsync(client, nodeToBrowse, browseContext, settings).GetAwaiter().GetResult();

            // The continuation point is returned to the caller. If it is set, it must later be
            // passed to BrowseNext or ReleaseBrowseContinuationPoint.
            continuationPoint = result.ContinuationPoint;
            return result.References;
        }

        /// <summary>
        /// Discovers references of the specified node by sending a request to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodeToBrowse">The browse configuration.</param>
        /// <param name="browseContext">An async object used to complete the operation.</param>
        /// <param name="continuationPoint">The continuation point (if there are more references to browse).</param>
        /// <returns>The list of references that were found.</returns>
        public static List<ReferenceDescription> Browse(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            out byte[] continuationPoint)
        {
            // This blocks until the browse completes, using null settings.
            var result = BrowseAsync(client, nodeToBrowse, browseContext).GetAwaiter().GetResult();

            continuationPoint = result.ContinuationPoint;
            return result.References;
        }

        /// <summary>
        /// Discovers references of the specified node by sending a request to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodeToBrowse">The Id of the node to browse.</param>
        /// <param name="continuationPoint">The continuation point (if there are more references to browse).</param>
        /// <returns>The list of references that were found.</returns>
        public static List<ReferenceDescription> Browse(this IServiceClient client, NodeId nodeToBrowse, out byte[] continuationPoint)
        {
            // This blocks until the browse completes, using the default hierarchical forward
            // context built by the NodeId-only async overload.
            var result = BrowseAsync(client, nodeToBrowse).GetAwaiter().GetResult();
            continuationPoint = result.ContinuationPoint;
            return result.References;
        }

        /// <summary>
        /// Continues browsing with the provided continuation point.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <returns>The list of references that were found.</returns>
        public static List<ReferenceDescription> BrowseNext(this IServiceClient client, ref byte[] continuationPoint)
        {
            // This blocks until the request completes. A null continuation point throws
            // ArgumentNullException before any request is sent.
            var result = BrowseNextAsync(client, continuationPoint).GetAwaiter().GetResult();

            // The ref argument is overwritten with the server's next continuation point, so
            // repeated calls walk through the remaining references.
            continuationPoint = result.ContinuationPoint;
            return result.References;
        }

        /// <summary>
        /// Continues browsing with the provided continuation point.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <returns>The list of references that were found.</returns>
        public static List<ReferenceDescription> BrowseNext(
            this IServiceClient client,
            RequestSettings settings,
            ref byte[] continuationPoint)
        {
            var result = BrowseNextAsync(client, continuationPoint, settings).GetAwaiter().GetResult();

            // The ref argument is replaced with the next continuation point, ready for a further
            // call.
            continuationPoint = result.ContinuationPoint;
            return result.References;
        }

        /// <summary>
        /// Releases an unused continuation point to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        public static void ReleaseBrowseContinuationPoint(this IServiceClient client, byte[] continuationPoint)
        {
            // Null settings fall back to client.DefaultRequestSettings in the async overload.
            ReleaseBrowseContinuationPointAsync(client, continuationPoint, null).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Releases an unused continuation point to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="settings">The settings for the request.</param>
        public static void ReleaseBrowseContinuationPoint(this IServiceClient client, byte[] continuationPoint, RequestSettings settings)
        {
            ReleaseBrowseContinuationPointAsync(client, continuationPoint, settings).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Discovers references for a list of nodes on the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodesToBrowse">The list of nodes to browse.</param>
        /// <returns>The list of descriptions for the references that were found.</returns>
        public static List<List<ReferenceDescription>> BrowseList(this IServiceClient client, IList<BrowseDescription> nodesToBrowse)
        {
            // No view, a maximum of 0 references per browse and null settings are used. The
            // settings are revised against the BrowseList operation limits before sending.
            return BrowseListAsync(client, null, nodesToBrowse, 0, null).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Discovers references for a list of nodes on the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="view">The view node ID.</param>
        /// <param name="nodesToBrowse">The list of nodes to browse.</param>
        /// <param name="maxReferencesPerBrowse">The maximum amount of references to return per list entry.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <returns>The list of descriptions for the references that were found.</returns>
        public static List<List<ReferenceDescription>> BrowseList(
            this IServiceClient client,
            ViewDescription view,
            IList<BrowseDescription> nodesToBrowse,
            uint maxReferencesPerBrowse,
            RequestSettings settings)
        {
            // This blocks until all nodes are browsed. A null or empty list throws before any
            // request is sent.
            return BrowseListAsync(client, view, nodesToBrowse, maxReferencesPerBrowse, settings).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the Node Ids for a set of relative paths that apply to a starting Node.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="pathsToTranslate">The paths to translate.</param>
        /// <returns>The list of Node Ids and the unmatched portions of the paths.</returns>
        public static List<BrowsePathResult> TranslateBrowsePath(this IServiceClient client, IList<BrowsePath> pathsToTranslate)
        {
            // Null settings are passed on to the async overload. This call blocks until
            // translation completes.
            return TranslateBrowsePathAsync(client, pathsToTranslate, null).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the Node Ids for a set of relative paths that apply to a starting Node.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="pathsToTranslate">The paths to translate.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <returns>The list of Node Ids and the unmatched portions of the paths.</returns>
        public static List<BrowsePathResult> TranslateBrowsePath(this IServiceClient client, IList<BrowsePath> pathsToTranslate, RequestSettings settings)
        {
            return TranslateBrowsePathAsync(client, pathsToTranslate, settings).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the Node Ids for a set of relative paths that apply to a starting Node.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="startingNodeId">The starting node.</param>
        /// <param name="browsePaths">The browse paths, which are also called relative paths.</param>
        /// <returns>The list of Node Ids and the unmatched portions of the paths.</returns>
        public static List<BrowsePathResult> TranslateBrowsePath(this IServiceClient client, NodeId startingNodeId, IList<string> browsePaths)
        {
            // Null namespace table and null settings are passed on, so the paths are parsed
            // without extra namespaces.
            return TranslateBrowsePathAsync(client, startingNodeId, browsePaths, null, null).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the Node Ids for a set of relative paths that apply to a starting Node.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="startingNodeId">The starting node.</param>
        /// <param name="browsePaths">The browse paths, which are also called relative paths.</param>
        /// <param name="namespaceUris">The namespaces needed to parse the browse paths.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <returns>The list of Node Ids and the unmatched portions of the paths.</returns>
        public static List<BrowsePathResult> TranslateBrowsePath(
            this IServiceClient client,
            NodeId startingNodeId,
            IList<string> browsePaths,
            NamespaceTable namespaceUris,
            RequestSettings settings)
        {
            // This blocks the calling thread until every path has been translated.
            return TranslateBrowsePathAsync(client, startingNodeId, browsePaths, namespaceUris, settings).GetAwaiter().GetResult();
        }
#endregion

        #region Async Methods
        /// <summary>
        /// Discovers references of the specified node by sending a request to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodeToBrowse">The Id of the node to browse.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the request.</returns>
        public static Task<BrowseResult> BrowseAsync(
            this IServiceClient client,
            NodeId nodeToBrowse,
            CancellationToken cancellationToken = default)
        {
            // This sets the defaults for browsing by node id alone: hierarchical references,
            // forward only, with subtypes included. No limit is placed on the number of
            // references.
            var browseContext = new BrowseContext
            {
                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                BrowseDirection = BrowseDirection.Forward,
                IncludeSubtypes = true,
                MaxReferencesToReturn = 0,
                NodeClassMask = 0, // All classes.
                ResultMask = 63 // All attributes.
            };
            
            // Null settings are passed on, so the request header is built from null settings.
            return BrowseAsync(client, nodeToBrowse, browseContext, null, cancellationToken);
        }

        /// <summary>
        /// Discovers references of the specified node by sending a request to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodeToBrowse">The browse configuration.</param>
        /// <param name="browseContext">The browse context.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the request.</returns>
        public static Task<BrowseResult> BrowseAsync(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            CancellationToken cancellationToken = default)
        {
            // Null settings are passed on unchanged to the overload that checks the arguments.
            return BrowseAsync(client, nodeToBrowse, browseContext, null, cancellationToken);
        }

        /// <summary>
        /// Discovers references of the specified node by sending a request to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodeToBrowse">The browse configuration.</param>
        /// <param name="browseContext">The browse context.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the request.</returns>
        public static Task<BrowseResult> BrowseAsync(
            this IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            // These checks run in a method that is not async. A null argument therefore throws at
            // the call itself instead of being stored in the returned task.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodeToBrowse is null)
            {
                throw new ArgumentNullException(nameof(nodeToBrowse));
            }

            return BrowseAsyncCore(client, nodeToBrowse, browseContext, settings, cancellationToken);
        }

        /// <summary>
        /// Discovers references of the specified node by sending a request to the OPC Server.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodeToBrowse">The browse configuration.</param>
        /// <param name="browseContext">The browse context.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the request.</returns>
        private static async Task<BrowseResult> BrowseAsyncCore(
            IServiceClient client,
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> ServiceClient.BrowseAsync(ClientId={0})", client.ClientId);
            }

            try
            {
                // A null context is replaced with a new BrowseContext. The browse then uses
                // whatever defaults that type sets, not the ones chosen by the NodeId-only
                // overload.
                if (browseContext == null)
                {
                    browseContext = new BrowseContext();
                }
                // Only one node is browsed, so the response is expected to hold a single result,
                // and results[0] is returned.
                var nodesToBrowse = new BrowseDescriptionCollection
                {
                    new BrowseDescription
                    {
                        NodeId = nodeToBrowse,
                        BrowseDirection = browseContext.BrowseDirection,
                        ReferenceTypeId = browseContext.ReferenceTypeId,
                        IncludeSubtypes = browseContext.IncludeSubtypes,
                        NodeClassMask = browseContext.NodeClassMask,
                        ResultMask = browseContext.ResultMask
                    }
                };

                var request = new BrowseRequest
                {
                    RequestHeader = GetRequestHeader(settings),
                    View = browseContext.View,
                    RequestedMaxReferencesPerNode = browseContext.MaxReferencesToReturn,
                    NodesToBrowse = nodesToBrowse
                };
                // The cast requires a BrowseResponse. Any other response type throws
                // InvalidCastException.
                var response = (BrowseResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                var results = response.Results;
                var diagnosticInfos = response.DiagnosticInfos;
                var stringTable = response.ResponseHeader.StringTable;

                // Ensure all of the response parameters are valid.
                ClientBase.ValidateResponse(results, nodesToBrowse);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToBrowse);

                // Any result that is not good becomes an ExternalStatusException. The exception
                // carries the diagnostic info and string table for that index. Unlike
                // DeleteReferences, a failed item here is thrown, not returned as a status.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (results[ii].StatusCode.IsGood())
                    {
                        continue;
                    }

                    throw new ExternalStatusException(
                        new StatusCode(
                            results[ii].StatusCode,
                            ii,
                            diagnosticInfos,
                            stringTable));
                }

                // This relies on the validation above having checked that the result count matches
                // the one node sent.
                return results[0];
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= ServiceClient.BrowseAsync");
                }
            }
        }

        /// <summary>
        /// Continues browsing with the provided continuation point.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the query.</returns>
        public static Task<BrowseResult> BrowseNextAsync(
            this IServiceClient client,
            byte[] continuationPoint,
            CancellationToken cancellationToken = default)
        {
            // Null settings are passed on, and the core replaces them with the client's defaults.
            return BrowseNextAsync(client, continuationPoint, null, cancellationToken);
        }

        /// <summary>
        /// Continues browsing with the provided continuation point.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the query.</returns>
        public static Task<BrowseResult> BrowseNextAsync(
            this IServiceClient client,
            byte[] continuationPoint,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            // These checks run outside the async core, so a bad argument throws at the call rather
            // than when the task is awaited.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (continuationPoint == null)
            {
                throw new ArgumentNullException(nameof(continuationPoint));
            }

            return BrowseNextAsyncCore(client, continuationPoint, settings, cancellationToken);
        }

        /// <summary>
        /// Continues browsing with the provided continuation point.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the query.</returns>
        private static async Task<BrowseResult> BrowseNextAsyncCore(
            IServiceClient client,
            byte[] continuationPoint,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> ServiceClient.BrowseNextAsync(ClientId={0})", client.ClientId);
            }

            try
            {
                // One continuation point is sent, so the response is expected to hold one result,
                // and results[0] is returned.
                var continuationPoints = new ByteStringCollection { continuationPoint };

                var request = new BrowseNextRequest
                {
                    RequestHeader = GetRequestHeader(settings ?? client.DefaultRequestSettings),
                    ReleaseContinuationPoints = false,
                    ContinuationPoints = continuationPoints
                };
                var response = (BrowseNextResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                var results = response.Results;
                var diagnosticInfos = response.DiagnosticInfos;
                var stringTable = response.ResponseHeader.StringTable;

                // Ensure all of the response parameters are valid.
                ClientBase.ValidateResponse(results, continuationPoints);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, continuationPoints);

                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (results[ii].StatusCode.IsGood())
                    {
                        continue;
                    }

                    throw new ExternalStatusException(
                        new StatusCode(
                            results[ii].StatusCode,
                            ii,
                            diagnosticInfos,
                            stringTable));
                }

                return results[0];
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= ServiceClient.BrowseNextAsync");
                }
            }
        }

        /// <summary>
        /// Releases an unused continuation point to the Server asynchronously.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point to release.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task that provides the result.</returns>
        public static Task ReleaseBrowseContinuationPointAsync(
            this IServiceClient client,
            byte[] continuationPoint,
            CancellationToken cancellationToken = default)
        {
            // Null settings are passed on, and the overload replaces them with the client's
            // defaults before the request is built.
            return ReleaseBrowseContinuationPointAsync(client, continuationPoint, null, cancellationToken);
        }

        /// <summary>
        /// Releases an unused continuation point to the Server asynchronously.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point to release.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task that provides the result.</returns>
        public static Task ReleaseBrowseContinuationPointAsync(
            this IServiceClient client,
            byte[] continuationPoint,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            // The argument checks throw before any request is built. The null settings fallback
            // also happens here, so the core always receives the value to send.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (continuationPoint == null)
            {
                throw new ArgumentNullException(nameof(continuationPoint));
            }

            // This fallback is applied before the core is called, so the release request never
            // carries null settings.
            settings ??= client.DefaultRequestSettings;

            return ReleaseBrowseContinuationPointAsyncCore(client, continuationPoint, settings, cancellationToken);
        }

        /// <summary>
        /// Releases an unused continuation point to the Server asynchronously.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="continuationPoint">The continuation point to release.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private static async Task ReleaseBrowseContinuationPointAsyncCore(
            IServiceClient client,
            byte[] continuationPoint,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> ServiceClient.ReleaseBrowseContinuationPointAsync(ClientId={0})", client.ClientId);
            }

            try
            {
                var continuationPoints = new ByteStringCollection { continuationPoint };
                var request = new BrowseNextRequest
                {
                    RequestHeader = GetRequestHeader(settings),
                    ReleaseContinuationPoints = true,
                    ContinuationPoints = continuationPoints
                };
                // The release uses the BrowseNext service, so the response is cast to
                // BrowseNextResponse.
                var response = (BrowseNextResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                var results = response.Results;
                var diagnosticInfos = response.DiagnosticInfos;
                var stringTable = response.ResponseHeader.StringTable;

                // Ensure all of the response parameters are valid.
                ClientBase.ValidateResponse(results, continuationPoints);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, continuationPoints);

                // A release is still checked per result. A status that is not good throws
                // ExternalStatusException even though no references are returned.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (results[ii].StatusCode.IsGood())
                    {
                        continue;
                    }

                    throw new ExternalStatusException(
                        new StatusCode(
                            results[ii].StatusCode,
                            ii,
                            diagnosticInfos,
                            stringTable));
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= ServiceClient.ReleaseBrowseContinuationPointAsync");
                }
            }
        }

        /// <summary>
        /// Discovers references for a list of nodes on the OPC Server asynchronously.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="nodesToBrowse">The list of nodes to browse.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task that provides the result.</returns>
        public static Task<List<List<ReferenceDescription>>> BrowseListAsync(
            this IServiceClient client,
            IList<BrowseDescription> nodesToBrowse,
            CancellationToken cancellationToken = default)
        {
            // This uses no view, a maximum of 0 references per browse and null settings. The
            // settings are then revised before the request is built.
            return BrowseListAsync(client, null, nodesToBrowse, 0, null, cancellationToken);
        }

        /// <summary>
        /// Discovers references for a list of nodes on the OPC Server asynchronously.
        /// </summary>
        /// <param name="client">The channel.</param>
        /// <param name="view">The view.</param>
        /// <param name="nodesToBrowse">The list of nodes to browse.</param>
        /// <param name="maxReferencesPerBrowse">The maximum amount of references to return per list entry.</param>
        /// <param name="settings">The settings for the request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task that provides the result.</returns>
        public static Task<List<List<ReferenceDescription>>> BrowseListAsync(
            this IServiceClient client,
            ViewDescription view,
            IList<BrowseDescription> nodesToBrowse,
            uint maxReferencesPerBrowse,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            // Validation runs before any request is sent. A null list throws ArgumentNullException
            // and an empty list throws ArgumentException, both directly from this call.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToBrowse == null)
            {
                throw new ArgumentNullException(nameof(nodesToBrowse));
            }

            if (nodesToBrowse.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToBrowse));
            }

            // The settings are revised against the BrowseList operation limits here, so the core
            // receives the values it will actually use. Null settings are passed to
            // ReviseRequestSettings as is.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.BrowseList);

            return BrowseListAsyncCore(client, view, nodesToBrowse, maxReferencesPerBrowse, settings, cancellationToken);
        }
#endregion
    }
}
