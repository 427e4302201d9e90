/*
 * Extension methods on IServiceClient that build query and node-management requests, send them
 * through client.RequestAsync and reshape the responses. Query and QueryNext each have a Task
 * method that does the work; the blocking and Begin/End forms wrap that Task. The continuation
 * point returned by a query is the input that QueryNext takes to fetch more data sets. For adding
 * and deleting, a public Async method checks its arguments and revises the request settings before
 * handing off to a private Core method. For AddNodes, AddReferences and DeleteNodes, the Core
 * method splits the input list into batches of at most MaxOperationsPerRequest items, sends one
 * request per batch and joins the results in input order. Wherever diagnostic infos line up
 * one-to-one with status codes, they are folded into the StatusCode values returned to the caller.
 */
namespace NormeTra.UaClient
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using NormeTra.UaBase;
    
    public static partial class ServiceClient
    {
        /// <summary>
        /// The message for the ArgumentException that each Async entry point throws when its
        /// operation list has zero items.
        /// </summary>
        const string   EmptyOperationListMessage = "The operation list cannot be empty.";
        const string   EmptyListMessage = "The value cannot be an empty list.";
        const int DoxygenTapDummy = 0;
        const int DoxygenApmDummy = 0;
        const int DoxysyncApmDummy = 0;

        #region Synchronous Service Methods

        /// <summary>
        /// Queries the server address space for the nodes described by the query context.
        /// </summary>
        /// <param name="client">The client to use for communication</param>
        /// <param name="queryContext">The context for executing the queries</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="validationResult">The results of parsing the node types.</param>
        /// <returns>QueryDataSet array</returns>
        public static List<QueryDataSet> Query(
            this IServiceClient   client,
            QueryContext          queryContext,
            RequestSettings       settings,
            out byte[]            continuationPoint,
            out QueryValidationResult validationResult)
        {
            // Blocks the calling thread until QueryAsync finishes, and no cancellation token is
            // passed. GetAwaiter().GetResult() rethrows the task's exception as it is, not wrapped
            // in an AggregateException.
            QueryResult result = QueryAsync(client, queryContext, settings).GetAwaiter().GetResult();

            // Both out values come from the same QueryResult. Pass the continuation point to
            // QueryNext to fetch any data sets this response did not include.
            continuationPoint = result.ContinuationPoint;
            validationResult = result.ValidationResult;

            return result.QueryDataSets;
        }

        /// <summary>
        /// Continues a query operation that was truncated because the response was too large.
        /// </summary>
        /// <param name="client">The client to use for communication</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="releaseContinuationPoint">if set to <c>true</c> [release continuation point].</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="revisedContinuationPoint">The continuation point for any unissued responses.</param>
        /// <returns>QueryDataSet array</returns>
        public static List<QueryDataSet> QueryNext(
            this IServiceClient client,
            byte[]      continuationPoint,
            bool        releaseContinuationPoint,
            RequestSettings     settings,
            out byte[]      revisedContinuationPoint)
        {
            // Blocking form of QueryNextAsync with no cancellation token. The revised continuation
            // point it returns is the value to pass to the next QueryNext call.
            QueryNextResult result = QueryNextAsync(client, continuationPoint, releaseContinuationPoint, settings).GetAwaiter().GetResult();
            revisedContinuationPoint = result.ContinuationPoint;
            return result.QueryDataSets;
        }

        #endregion
            
            #region Asynchronous Service Methods

        /// <summary>
        /// Queries the server address space for the nodes described by the query context.
        /// </summary>
        /// <param name="client">The client to use for communication</param>
        /// <param name="queryContext">The context for executing the queries</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="cancellationToken">The token used to cancel the operation.</param>
        /// <returns>Result of the Query operation.</returns>
        public static async Task<QueryResult> QueryAsync(
            this IServiceClient client,
            QueryContext queryContext,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            // Written before the try, so the matching exit trace in the finally block is written
            // only if this line completes.
            Trace.InterfaceCall("=> ServiceClient.QueryAsync(ClientId={0})", client.ClientId);

            try
            {
                if (queryContext == null)
                {
                    // A null context is replaced by a default QueryContext, so the property reads
                    // below need no null checks.
                    queryContext = new QueryContext();
                }

                // When the caller passes no settings, the client's DefaultRequestSettings supply
                // the request header.
                settings = settings ?? client.DefaultRequestSettings;

                QueryFirstRequest request = new QueryFirstRequest();
                request.RequestHeader = GetRequestHeader(settings);
                request.View = queryContext.View;
                // Builds a new NodeTypeDescriptionCollection from the context's node types, so the
                // request holds its own collection object.
                request.NodeTypes = new NodeTypeDescriptionCollection(queryContext.NodeTypes);
                request.Filter = queryContext.ContentFilter;
                request.MaxDataSetsToReturn = queryContext.MaxNumberOfDataSets;
                request.MaxReferencesToReturn = queryContext.MaxNumberOfReferences;

                // The reply is cast to QueryFirstResponse; any other response type raises
                // InvalidCastException here.
                var response = (QueryFirstResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);

                // validate data sets (nothing to do)
                QueryDataSetCollection _QueryDataSets = response.QueryDataSets;
                // The data sets and the continuation point are passed back unchanged; only the
                // parsing and filter results are reworked below.
                byte[] continuationPoint = response.ContinuationPoint;

                // validate results.
                ParsingResultCollection parsingResults = response.ParsingResults;
                DiagnosticInfoCollection diagnosticInfos = response.DiagnosticInfos;
                ContentFilterResult filterResult = response.FilterResult;
                // The response's string table is handed to every StatusCode built below, together
                // with the matching diagnostic info.
                StringCollection strings = response.ResponseHeader.StringTable;

                // process list of parsing results.
                if (parsingResults != null)
                {
                    // Diagnostics are merged only when both lists are present and the same length.
                    // For example, 3 parsing results with 2 diagnostic infos leaves all 3 status
                    // codes as the server sent them.
                    if (diagnosticInfos != null && diagnosticInfos.Count == parsingResults.Count)
                    {
                        for (int ii = 0; ii < parsingResults.Count; ii++)
                        {
                            if (diagnosticInfos[ii] != null)
                            {
                                // Replaces the status code with one that also carries its
                                // diagnostic info and the string table; null entries leave the
                                // code as it is.
                                parsingResults[ii].StatusCode = new StatusCode(parsingResults[ii].StatusCode, diagnosticInfos[ii], strings);
                            }
                        }
                    }

                    // Runs for every parsing result, whether or not the top-level merge above
                    // happened.
                    for (int ii = 0; ii < parsingResults.Count; ii++)
                    {
                        StatusCodeCollection dataStatusCodes = parsingResults[ii].DataStatusCodes;
                        DiagnosticInfoCollection dataDiagnosticInfos = parsingResults[ii].DataDiagnosticInfos;

                        // combine diagnostic infos with status codes. 
                        if (dataStatusCodes != null && dataDiagnosticInfos != null && dataStatusCodes.Count == dataDiagnosticInfos.Count)
                        {
                            for (int jj = 0; jj < dataStatusCodes.Count; jj++)
                            {
                                if (dataDiagnosticInfos[jj] != null)
                                {
                                    dataStatusCodes[jj] = new StatusCode(dataStatusCodes[jj], dataDiagnosticInfos[jj], strings);
                                }
                            }
                        }

                        // Cleared even when no merge took place, so no returned parsing result
                        // ever carries a per-data diagnostic list; any diagnostics survive only
                        // inside the status codes.
                        parsingResults[ii].DataDiagnosticInfos = null;
                    }
                }

                // process filter result.
                if (filterResult != null)
                {
                    // The filter result has the same two-level shape as the parsing results:
                    // element status codes, then per-operand status codes within each element.
                    ContentFilterElementResultCollection elementResults = filterResult.ElementResults;
                    DiagnosticInfoCollection elementDiagnosticInfos = filterResult.ElementDiagnosticInfos;

                    if (elementResults != null)
                    {
                        // The same count rule applies: a length mismatch leaves the element status
                        // codes untouched.
                        if (elementDiagnosticInfos != null && elementResults.Count == elementDiagnosticInfos.Count)
                        {
                            for (int ii = 0; ii < elementResults.Count; ii++)
                            {
                                if (elementDiagnosticInfos[ii] != null)
                                {
                                    elementResults[ii].StatusCode = new StatusCode(elementResults[ii].StatusCode, elementDiagnosticInfos[ii], strings);
                                }
                            }
                        }

                        // Runs for every element result, independent of whether the element-level
                        // merge above happened.
                        for (int ii = 0; ii < elementResults.Count; ii++)
                        {
                            StatusCodeCollection operandStatusCodes = elementResults[ii].OperandStatusCodes;
                            DiagnosticInfoCollection operandDiagnosticInfos = elementResults[ii].OperandDiagnosticInfos;

                            // combine diagnostic infos with status codes. 
                            if (operandStatusCodes != null && operandDiagnosticInfos != null && operandStatusCodes.Count == operandDiagnosticInfos.Count)
                            {
                                for (int jj = 0; jj < operandStatusCodes.Count; jj++)
                                {
                                    if (operandDiagnosticInfos[jj] != null)
                                    {
                                        operandStatusCodes[jj] = new StatusCode(operandStatusCodes[jj], operandDiagnosticInfos[jj], strings);
                                    }
                                }
                            }

                            // Operand diagnostics are dropped after the merge attempt, as with
                            // DataDiagnosticInfos above.
                            elementResults[ii].OperandDiagnosticInfos = null;
                        }
                    }

                    // Cleared even when ElementResults is null, so the filter result never reaches
                    // the caller with an element diagnostic list.
                    filterResult.ElementDiagnosticInfos = null;
                }

                // Parsing results and filter result are grouped into one QueryValidationResult.
                // The blocking and End wrappers split this object back into a return value and out
                // parameters.
                return new QueryResult
                {
                    ValidationResult = new QueryValidationResult
                    {
                        Results = parsingResults,
                        FilterResult = filterResult
                    },
                    ContinuationPoint = continuationPoint,
                    QueryDataSets = _QueryDataSets
                };
            }
            finally
            {
                Trace.InterfaceCall("<= ServiceClient.QueryAsync");
            }
        }

        /// <summary>
        /// Continues a query operation that was truncated because the response was too large.
        /// </summary>
        /// <param name="client">The client to use for communication.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="releaseContinuationPoint">if set to <c>true</c> [release continuation point].</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="cancellationToken">The token used to cancel the operation.</param>
        /// <returns>QueryDataSet array</returns>
        public static async Task<QueryNextResult> QueryNextAsync(
            this IServiceClient client,
            byte[] continuationPoint,
            bool releaseContinuationPoint,
            RequestSettings settings,
            CancellationToken cancellationToken = default)
        {
            Trace.InterfaceCall("=> ServiceClient.QueryNextAsync(ClientId={0})", client.ClientId);

            try
            {
                // Null settings fall back to the client defaults. Unlike the node-management
                // methods, QueryNextAsync does not call ReviseRequestSettings.
                settings = settings ?? client.DefaultRequestSettings;

                QueryNextRequest request = new QueryNextRequest();
                request.RequestHeader = GetRequestHeader(settings);
                // The release flag and the continuation point are forwarded unchanged in the
                // request.
                request.ReleaseContinuationPoint = releaseContinuationPoint;
                request.ContinuationPoint = continuationPoint;

                // The response is cast to QueryNextResponse, and its RevisedContinuationPoint
                // becomes the ContinuationPoint of the result.
                var response = (QueryNextResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);

                // validate data sets (nothing to do)

                return new QueryNextResult
                {
                    ContinuationPoint = response.RevisedContinuationPoint,
                    QueryDataSets = response.QueryDataSets,
                };
            }
            finally
            {
                Trace.InterfaceCall("<= ServiceClient.QueryNextAsync");
            }
        }
        #endregion
            
        #region Asynchronous Apm Service Methods

        /// <summary>
        /// Asynchronous BeginQuery method.
        /// </summary>
        /// <param name="client">The client to use for communication.</param>
        /// <param name="queryContext">The query context.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">User data to be passed to the callback</param>
        public static IAsyncResult BeginQuery(
            this IServiceClient client,
            QueryContext queryContext,
            RequestSettings settings,
            System.AsyncCallback callback,
            object userData)
        {
            // Starts QueryAsync at once, with no cancellation token. AsApm adapts the resulting
            // task to the callback and userData pattern, and EndQuery retrieves the outcome.
            return QueryAsync(client, queryContext, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Async EndQuery method.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="result">The result.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="validationResult">The validation result.</param>
        /// <returns>Results of the Query operation</returns>
        public static List<QueryDataSet> EndQuery(
            this IServiceClient client,
            IAsyncResult result,
            out byte[] continuationPoint,
            out QueryValidationResult validationResult)
        {
            // The cast succeeds only if result is a Task<QueryResult>; any other IAsyncResult
            // throws InvalidCastException. GetResult blocks until the task completes and rethrows
            // its exception as it is.
            QueryResult queryResult = ((Task<QueryResult>)result).GetAwaiter().GetResult();

            continuationPoint = queryResult.ContinuationPoint;
            validationResult = queryResult.ValidationResult;

            return queryResult.QueryDataSets;
        }


        /// <summary>
        /// Asynchronous BeginQueryNext method.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="releaseContinuationPoint">if set to <c>true</c> [release continuation point].</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">User data to be passed to the callback</param>
        public static IAsyncResult BeginQueryNext(
            this IServiceClient client,
            byte[] continuationPoint,
            bool releaseContinuationPoint,
            RequestSettings settings,
            System.AsyncCallback callback,
            object userData)
        {
            // Begin form of QueryNextAsync; the release flag and the continuation point go through
            // unchanged.
            return QueryNextAsync(client, continuationPoint, releaseContinuationPoint, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Async EndQueryNext method.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="result">The result.</param>
        /// <param name="revisedContinuationPoint">The continuation point for any unissued responses.</param>
        /// <returns>QueryDataSet array</returns>
        public static List<QueryDataSet> EndQueryNext(
            this IServiceClient client,
            IAsyncResult result,
            out byte[] revisedContinuationPoint)
        {
            // Needs a Task<QueryNextResult> behind the IAsyncResult, or the cast throws. The out
            // value is the continuation point for the next round.
            QueryNextResult queryResult = ((Task<QueryNextResult>)result).GetAwaiter().GetResult();

            revisedContinuationPoint = queryResult.ContinuationPoint;

            return queryResult.QueryDataSets;
        }
        #endregion

        public static List<AddNodesResult> AddNodes(this IServiceClient client,
                                               IList<AddNodesItem> nodesToAdd,
                                               RequestSettings settings)
        {
            // Blocks until every batch has completed. Argument errors from AddNodesAsync surface
            // here directly, because that method throws them before any task exists.
            return AddNodesAsync(client, nodesToAdd, settings).GetAwaiter().GetResult();
        }
        public static List<StatusCode> AddReferences(this IServiceClient client,
                                                IList<AddReferencesItem> referencesToAdd,
                                                RequestSettings settings)
        {
            // Blocking wrapper with no cancellation token; results come back in the order of
            // referencesToAdd.
            return AddReferencesAsync(client, referencesToAdd, settings).GetAwaiter().GetResult();
        }
        public static List<StatusCode> DeleteNodes(this IServiceClient client,
                                              IList<DeleteNodesItem> nodesToDelete,
                                              RequestSettings settings)
        {
            // Blocking wrapper with no cancellation token; one status code comes back per item in
            // nodesToDelete.
            return DeleteNodesAsync(client, nodesToDelete, settings).GetAwaiter().GetResult();
        }
        public static List<StatusCode> DeleteReferences(this IServiceClient client,
                                                   IList<DeleteReferencesItem> referencesToDelete,
                                                   RequestSettings settings)
        {
            // Blocking wrapper over DeleteReferencesAsync; its argument checks throw
            // synchronously, like those of the other entry points.
            return DeleteReferencesAsync(client, referencesToDelete, settings).GetAwaiter().GetResult();
        }


#region Asynchronous Service Methods
        /// <summary>
        /// Asynchronously adds a node to the server address space.
        /// </summary>
        /// <param name="client">The client to use for communication.</param>
        /// <param name="nodesToAdd">The attributes for the nodes to add.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="cancellationToken">The token used to cancel the operation.</param>
        /// <returns>Results of AddNodes operation</returns>
        public static Task<List<AddNodesResult>> AddNodesAsync(
            this IServiceClient client,
            IList<AddNodesItem> nodesToAdd,
            RequestSettings     settings,
            CancellationToken   cancellationToken = default)
        {
            // AddNodesAsync is not marked async, so these checks throw straight to the caller
            // rather than being stored in the returned Task. The awaiting work lives in
            // AddNodesAsyncCore.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToAdd == null)
            {
                throw new System.ArgumentNullException(nameof(nodesToAdd));
            }
            
            // An empty list is rejected here. Otherwise the Core loop would still send one empty
            // request before its exit test of 0 results equal to 0 items stops it.
            if (nodesToAdd.Count == 0)
            {
                throw new System.ArgumentException(EmptyOperationListMessage, nameof(nodesToAdd));
            }

            // The revised settings supply the MaxOperationsPerRequest value that sets the batch
            // size in the Core method.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.AddNodes);

            return AddNodesAsyncCore(client, nodesToAdd, settings, cancellationToken);
        }
        private static async Task<List<AddNodesResult>> AddNodesAsyncCore(
            IServiceClient    client,
            IList<AddNodesItem>   nodesToAdd,
            RequestSettings       settings,
            CancellationToken     cancellationToken = default)
        {
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("=> ServiceClient.AddNodesAsync(ClientId={0})", client.ClientId);
            }

            try
            {
                // Sized to the full input, since the loop ends only when one result has been
                // collected per input item.
                List<AddNodesResult> totalResults = new List<AddNodesResult>(nodesToAdd.Count);
                // A single batch collection is reused for every request and cleared at the start
                // of each pass.
                var currentNodesToAdd = new AddNodesItemCollection();

                int index = 0;
                // Each pass takes the next batch from index, sends it and appends its results. The
                // loop repeats until the collected result count equals nodesToAdd.Count.
                do
                {
                    currentNodesToAdd.Clear();

                    while (index < nodesToAdd.Count)
                    {
                        // A limit of 0 means no limit, so every remaining item goes into one
                        // request. With 250 items and a limit of 100, the batches are items 0-99,
                        // 100-199 and 200-249: three requests.
                        if (settings.MaxOperationsPerRequest != 0 && settings.MaxOperationsPerRequest <= currentNodesToAdd.Count)
                        {
                            break;
                        }

                        currentNodesToAdd.Add(nodesToAdd[index]);
                        index++;
                    }

                    if (Trace.IncludeData)
                    {
                        // Logs the batch's first and last input index. After the second batch of
                        // the example above, index is 200 and the batch holds 100 items, giving
                        // [100 - 199].
                        Trace.Data("-- Add {0} nodes [{1} - {2}]", currentNodesToAdd.Count, index - currentNodesToAdd.Count, index - 1);
                    }

                    AddNodesRequest request = new AddNodesRequest()
                    {
                        RequestHeader = GetRequestHeader(settings),
                        NodesToAdd = currentNodesToAdd
                    };

                    var response = (AddNodesResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);

                    AddNodesResultCollection   results = response.Results;
                    DiagnosticInfoCollection diagnosticInfos = response.DiagnosticInfos;
                    StringCollection strings = response.ResponseHeader.StringTable;

                    // Results and diagnostics are checked against the current batch, not the whole
                    // input list.
                    ClientBase.ValidateResponse(results, currentNodesToAdd);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToAdd);

                    // Diagnostics are folded into the status codes only when the counts match;
                    // null entries leave their result unchanged.
                    if (diagnosticInfos != null && diagnosticInfos.Count == results.Count)
                    {
                        for (int ii = 0; ii < results.Count; ii++)
                        {
                            if (diagnosticInfos[ii] != null)
                            {
                                results[ii].StatusCode = new StatusCode(results[ii].StatusCode, diagnosticInfos[ii], strings);
                            }
                        }
                    }

                    // Batches are taken in input order and appended in order. Position in
                    // totalResults therefore follows position in nodesToAdd, as far as each
                    // response keeps its request's order.
                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        totalResults.Add(results[ii]);
                    }
                }
                while (totalResults.Count != nodesToAdd.Count);
                return totalResults;
            }
            finally
            {
                if (Trace.IncludeInterfaceCall)
                {
                    Trace.InterfaceCall("<= ServiceClient.AddNodesAsync");
                }
            }
        }

        /// <summary>
        /// Asynchronously adds one or more references to the server address space.
        /// </summary>
        /// <param name="client">The client to use for communication.</param>
        /// <param name="referencesToAdd">The list of references to add to the server.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="cancellationToken">The token used to cancel the operation.</param>
        /// <returns>StatusCode array</returns>
        public static Task<List<StatusCode>> AddReferencesAsync(
            this IServiceClient     client,
            IList<AddReferencesItem>    referencesToAdd,
            RequestSettings         settings,
            CancellationToken       cancellationToken = default)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (referencesToAdd == null)
            {
                throw new ArgumentNullException(nameof(referencesToAdd));
            }

            if (referencesToAdd.Count == 0)
            {
                throw new System.ArgumentException(EmptyOperationListMessage, nameof(referencesToAdd));
            }

            // Revised for the AddReferences operation type; the resulting MaxOperationsPerRequest
            // limits each batch.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.AddReferences);

            return AddReferencesAsyncCore(client, referencesToAdd, settings, cancellationToken);
        }

        /// <summary>
        /// Uses the same batching loop as AddNodesAsyncCore, but each result is a bare StatusCode
        /// and not an object holding one.
        /// </summary>
        private static async Task<List<StatusCode>> AddReferencesAsyncCore(
            IServiceClient          client,
            IList<AddReferencesItem>    referencesToAdd,
            RequestSettings         settings,
            CancellationToken       cancellationToken = default)
        {
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("=> ServiceClient.AddReferencesAsync(ClientId={0})", client.ClientId);
            }

            try
            {
                // One reusable batch collection, cleared at the start of every pass.
                var currentReferencesToAdd = new AddReferencesItemCollection();
                int index = 0;
                List<StatusCode> totalResults = new List<StatusCode>(referencesToAdd.Count);
                do
                {
                    currentReferencesToAdd.Clear();

                    while (index < referencesToAdd.Count)
                    {
                        // Zero means unlimited. A nonzero limit ends the batch once it holds that
                        // many references.
                        if (settings.MaxOperationsPerRequest != 0 && settings.MaxOperationsPerRequest <= currentReferencesToAdd.Count)
                        {
                            break;
                        }

                        currentReferencesToAdd.Add(referencesToAdd[index]);
                        index++;
                    }

                    if (Trace.IncludeData)
                    {
                        Trace.Data("-- Add {0} references [{1} - {2}]", currentReferencesToAdd.Count, index - currentReferencesToAdd.Count, index - 1);
                    }
                    
                    AddReferencesRequest request = new AddReferencesRequest()
                    {
                        RequestHeader = GetRequestHeader(settings),
                        ReferencesToAdd = currentReferencesToAdd
                    };
                    
                    // The batch has already been placed in the request, so clearing it on the next
                    // pass only affects a request that has been sent.
                    var response   = (AddReferencesResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                    var results = response.Results;
                    var diagnosticInfos = response.DiagnosticInfos;
                    ClientBase.ValidateResponse(results, currentReferencesToAdd);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentReferencesToAdd);
                    
                    // process results.
                    for (int i = 0; i < results.Count; i++)
                    {
                        // Only non-zero codes are rebuilt with the diagnostic info at the same
                        // index and the response string table; zero codes are added as received.
                        if (results[i] != 0)
                        {
                            results[i] = new StatusCode(results[i], i, diagnosticInfos, response.ResponseHeader.StringTable);
                        }
                        // Appended in batch order, so the combined list lines up with
                        // referencesToAdd as long as each response is in request order.
                        totalResults.Add(results[i]);
                    }
                }
                while (totalResults.Count != referencesToAdd.Count);
                return totalResults;
            }
            finally
            {
                if (Trace.IncludeInterfaceCall)
                {
                    Trace.InterfaceCall("<= ServiceClient.AddReferencesAsync");
                }
            }
        }

        /// <summary>
        /// Asynchronously deletes a node from the server address space.
        /// </summary>
        /// <param name="client">The client to use for communication.</param>
        /// <param name="nodesToDelete">The list of nodes to delete.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="cancellationToken">The token used to cancel the operation.</param>
        /// <returns>StatusCode array</returns>
        public static Task<List<StatusCode>> DeleteNodesAsync(
            this IServiceClient     client,
            IList<DeleteNodesItem>      nodesToDelete,
            RequestSettings         settings,
            CancellationToken      cancellationToken = default)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToDelete == null)
            {
                throw new System.ArgumentNullException(nameof(nodesToDelete));
            }

            if (nodesToDelete.Count == 0)
            {
                throw new System.ArgumentException(EmptyOperationListMessage, nameof(nodesToDelete));
            }

            // Revised for DeleteNodes; the resulting MaxOperationsPerRequest limits how many nodes
            // go into each request.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.DeleteNodes);

            return DeleteNodesAsyncCore(client, nodesToDelete, settings, cancellationToken);
        }

        /// <summary>
        /// Splits nodesToDelete into batches and sends one DeleteNodes request per batch. It
        /// returns one status code per input node, collected across all responses.
        /// </summary>
        private static async Task<List<StatusCode>> DeleteNodesAsyncCore(
            IServiceClient          client,
            IList<DeleteNodesItem>      nodesToDelete,
            RequestSettings         settings,
            CancellationToken      cancellationToken = default)
        {
            if (Trace.IncludeInterfaceCall)
            {
                // The entry trace also records how many nodes were requested in total, before any
                // batching.
                Trace.InterfaceCall("=> ServiceClient.DeleteNodesAsync(Count={0}, ClientId={1})", nodesToDelete != null ? nodesToDelete.Count : 0, client.ClientId);
            }

            try
            {

                var currentNodesToDelete = new DeleteNodesItemCollection();
                int index = 0;
                // Preallocated to the input count, which is also the loop's stopping target.
                List<StatusCode> totalResults = new List<StatusCode>(nodesToDelete.Count);
                do
                {
                    currentNodesToDelete.Clear();

                    while (index < nodesToDelete.Count)
                    {
                        // With a limit of 2 and 5 nodes, the batches are [0 - 1], [2 - 3] and [4 -
                        // 4]: three requests.
                        if (settings.MaxOperationsPerRequest != 0 && settings.MaxOperationsPerRequest <= currentNodesToDelete.Count)
                        {
                            break;
                        }

                        currentNodesToDelete.Add(nodesToDelete[index]);
                        index++;
                    }

                    if (Trace.IncludeData)
                    {
                        Trace.Data("-- Delete {0} nodes [{1} - {2}]", currentNodesToDelete.Count, index - currentNodesToDelete.Count, index - 1);
                    }

                    DeleteNodesRequest request = new DeleteNodesRequest()
                    {
                        RequestHeader = GetRequestHeader(settings),
                        NodesToDelete = currentNodesToDelete
                    };

                    var response = (DeleteNodesResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                    var results = response.Results;
                    var diagnosticInfos = response.DiagnosticInfos;
                    // Each response is validated against its own batch of nodes.
                    ClientBase.ValidateResponse(results, currentNodesToDelete);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToDelete);
                    
                    // process results.
                    for (int i = 0; i < results.Count; i++)
                    {
                        // Non-zero codes are rebuilt from the diagnostic info at index i and the
                        // response string table; zero codes go through unchanged.
                        if (results[i] != 0)
                        {
                            results[i] = new StatusCode(results[i], i, diagnosticInfos, response.ResponseHeader.StringTable);
                        }
                        totalResults.Add(results[i]);
                    }
                }
                while (totalResults.Count != nodesToDelete.Count);
                return totalResults;
            }
            finally
            {
                if (Trace.IncludeInterfaceCall)
                {
                    Trace.InterfaceCall("<= ServiceClient.DeleteNodesAsync");
                }
            }
        }

        /// <summary>
        /// Asynchronously deletes one or more references from the server address space.
        /// </summary>
        /// <param name="client">The client to use for communication.</param>
        /// <param name="referencesToDelete">The list of references to delete.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="cancellationToken">The token used to cancel the operation.</param>
        /// <returns>StatusCode array</returns>
        public static Task<List<StatusCode>> DeleteReferencesAsync(
            this IServiceClient     client,
            IList<DeleteReferencesItem>     referencesToDelete,
            RequestSettings         settings,
            CancellationToken      cancellationToken = default)
        {
            // Same pattern as the other entry points: the checks run synchronously, before any
            // request is built or any Task is returned.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (referencesToDelete == null)
            {
                throw new System.ArgumentNullException(nameof(referencesToDelete));
            }

            // Rejects a list with zero items, using the shared EmptyOperationListMessage.
            if (referencesToDelete.Count == 0)
            {
                throw new System.ArgumentException(EmptyOperationListMessage, nameof(referencesToDelete));
            }

            // Revises the settings for the DeleteReferences operation type before they are passed
            // to the request-sending method.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.DeleteReferences);

            return DeleteReferencesAsyncCore(client, referencesToDelete, settings, cancellationToken);
        }
#endregion
    }
}
