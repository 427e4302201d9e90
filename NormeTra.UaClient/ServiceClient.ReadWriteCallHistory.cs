using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Contains the implementations of the service call extension methods
    /// </summary>
    public static partial class ServiceClient
    {
        #region Synchronous Call Methods
        /// <summary>
        /// Gets the result of the Call service and returns the service result.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="result">The result</param>
        /// <param name="inputArgumentErrors">The input argument errors.</param>
        /// <param name="outputArguments">The output arguments.</param>
        public static StatusCode EndCall(this IServiceClient     client,
                                         IAsyncResult            result,
                                         out List<StatusCode>    inputArgumentErrors,
                                         out List<Variant>       outputArguments)
        {
            // Only the first result is unpacked and any further results are ignored. An empty list
            // makes results[0] throw here.
            List<CallMethodResult> results = EndCallList(client, result);

            inputArgumentErrors = results[0].InputArgumentResults;
            outputArguments     = results[0].OutputArguments;

            // The per-method status is returned, not thrown, so callers must test it themselves.
            return results[0].StatusCode;
        }

        /// <summary>Calls the specified methods and returns the results.</summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="methodsToCall">The methods to call.
        /// The list cannot be <c>null</c> nor empty.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <returns>
        /// The list of results of calling the methods.
        /// The list is never <c>null</c> nor empty if the service call was successful.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="methodsToCall"/> parameter is empty.
        /// </exception>
        public static List<CallMethodResult> CallList(this IServiceClient     client,
                                                      IList<CallMethodRequest>methodsToCall,
                                                      RequestSettings         settings)
        {
            // This blocks the calling thread until the asynchronous call completes.
            // GetAwaiter().GetResult() rethrows the original exception, such as StatusException or
            // ArgumentException, instead of wrapping it in an AggregateException.
            return CallListAsync(client, methodsToCall, settings).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Calls a method with the speicifed input arguments and returns the service result and output arguments.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="objectToCall">Node ID of the node which comes with the specified method.</param>
        /// <param name="methodToCall">Node ID of the method to call.</param>
        /// <returns>
        /// List of output arguments. If the output arguments are not present or the service call fails the return value
        /// is empty.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <remarks>
        /// The extension is a simplified version of <see cref="CallList"/> if only one method is called and only the
        /// call result is required.
        /// The same logic like <see cref="CallList(IServiceClient, System.Collections.Generic.IList{CallMethodRequest}, RequestSettings)"/> applies for this extension method.
        /// </remarks>
        public static List<Variant> Call(this IServiceClient client,
                                         NodeId              objectToCall,
                                         NodeId              methodToCall)
        {
            List<StatusCode> inputArgumentErrors;
            List<Variant>    outputArguments;

            // This sends no input arguments and uses default settings. CallAsync turns the null
            // input list into an empty argument collection.
            StatusCode result = Call(client, objectToCall, methodToCall, null, null, out inputArgumentErrors, out outputArguments);

            if (StatusCode.IsBad(result))
            {
                // The other Call overloads return the method status. This one turns a bad status
                // into an exception, so a returned list always comes from a call whose status was
                // not bad.
                throw new StatusException(result);
            }

            // The per-argument error codes are discarded by this overload.
            return outputArguments;
        }

        /// <summary>
        /// Calls a method with the speicifed input arguments and returns the service result and output arguments.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="objectToCall">Node ID of the node which comes with the specified method.</param>
        /// <param name="methodToCall">Node ID of the method to call.</param>
        /// <param name="inputArguments">The list of input arguments.</param>
        /// <param name="inputArgumentErrors">The result codes for all passed input arguments.</param>
        /// <param name="outputArguments">The list of output arguments.</param>
        /// <remarks>
        /// The extension is a simplified version of <see cref="CallList"/> if only one method is called.
        /// The same logic like <see cref="ServiceClient.CallList(IServiceClient, System.Collections.Generic.IList{NormeTra.UaBase.CallMethodRequest}, RequestSettings)"/> applies for this extension method.
        /// </remarks>
        public static StatusCode Call(this IServiceClient  client,
                                      NodeId               objectToCall,
                                      NodeId               methodToCall,
                                      List<Variant>        inputArguments,
                                      out List<StatusCode> inputArgumentErrors,
                                      out List<Variant>    outputArguments)
        {
            // Null settings are forwarded and later passed through ReviseRequestSettings like any
            // caller-supplied value.
            return Call(client, objectToCall, methodToCall, inputArguments, null, out inputArgumentErrors, out outputArguments);
        }

        /// <summary>
        /// Calls a method with the speicifed input arguments and returns the service result and output arguments.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="objectToCall">Node ID of the node which comes with the specified method.</param>
        /// <param name="methodToCall">Node ID of the method to call.</param>
        /// <param name="inputArguments">The list of input arguments.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="inputArgumentErrors">The result codes for all passed input arguments.</param>
        /// <param name="outputArguments">The list of output arguments.</param>
        /// <remarks>
        /// The extension is a simplified version of <see cref="CallList"/> if only one method is called.
        /// The same logic like <see cref="ServiceClient.CallList(IServiceClient, System.Collections.Generic.IList{NormeTra.UaBase.CallMethodRequest}, RequestSettings)"/> applies for this extension method.
        /// </remarks>
        public static StatusCode Call(this IServiceClient  client,
                                      NodeId               objectToCall,
                                      NodeId               methodToCall,
                                      List<Variant>        inputArguments,
                                      RequestSettings      settings,
                                      out List<StatusCode> inputArgumentErrors,
                                      out List<Variant>    outputArguments)
        {
            // This blocks the calling thread, and exceptions surface unwrapped as in CallList.
            CallMethodResult result = CallAsync(client, objectToCall, methodToCall, inputArguments, settings).GetAwaiter().GetResult();

            inputArgumentErrors = result.InputArgumentResults;
            outputArguments     = result.OutputArguments;

            // As in EndCall, a bad method status is reported through the return value and is not
            // thrown.
            return result.StatusCode;
        }
        #endregion

        #region Async Call Implementations
        /// <summary>
        /// Calls the specified methods and returns the results asynchronously.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="methodsToCall">The methods to call.
        /// The list cannot be <c>null</c> nor empty.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// The list of results of calling the methods.
        /// The list is never <c>null</c> nor empty if there was no error.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="methodsToCall"/> parameter is empty.
        /// </exception>
        public static Task<List<CallMethodResult>> CallListAsync(this IServiceClient       client,
                                                                 IList<CallMethodRequest>  methodsToCall,
                                                                 RequestSettings           settings,
                                                                 CancellationToken         cancellationToken = default(CancellationToken))
        {
            // check the arguments

            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (methodsToCall == null)
            {
                throw new ArgumentNullException("methodsToCall");
            }

            if (methodsToCall.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(methodsToCall));
            }

            // revise requested settings
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.CallList);

            // Arguments are checked and settings revised in this non-async method. Invalid input
            // therefore throws at the call instead of being stored in the returned task. The
            // batching below reads MaxOperationsPerRequest from the revised settings, not from the
            // caller's.
            return CallListAsyncCore(client, methodsToCall, settings, cancellationToken);
        }

        private static async Task<List<CallMethodResult>> CallListAsyncCore(
            IServiceClient       client,
            IList<CallMethodRequest>  methodsToCall,
            RequestSettings           settings,
            CancellationToken         cancellationToken = default(CancellationToken))
        {
            // write only interface call info trace
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                // CallListAsync has already rejected null and empty lists, so the null test guards
                // only this trace.
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> ServiceClient.CallListAsync(Count={0}, ClientId={1})",
                    (methodsToCall != null) ? methodsToCall.Count : 0,
                    client.ClientId);
            }

            // call services and forward response
            try
            {
                // prepare the result list and index
                List<CallMethodResult> totalResults = new List<CallMethodResult>(methodsToCall.Count);

                // get the OperationLimits.MaxMethodsToCall
                UInt32 limit = settings.MaxOperationsPerRequest;

                // Call the complete list in packets of at most limit methods.
                CallMethodRequestCollection currentMethodsToCall = new CallMethodRequestCollection();
                // index carries over between batches. It always points at the next method not yet
                // placed in a request.
                int index = 0;
                // The list is split into batches of at most limit methods, and each batch is sent
                // as its own Call request. A limit of zero puts the whole list into one request.
                // For 250 methods and a limit of 100, the batches hold 100, 100 and 50 methods.
                // They are sent one after another, never in parallel.
                do
                {
                    // The same collection is reused for every batch. Clearing it is only valid
                    // because the previous request has been awaited to completion before the next
                    // iteration starts.
                    currentMethodsToCall.Clear();

                    while (index < methodsToCall.Count)
                    {
                        // does the current request exceed the OperationLimits.MaxMethodsToCall
                        if (limit != 0 && (currentMethodsToCall.Count >= limit))
                        {
                            // A full batch ends the inner loop, and the remaining methods go into
                            // the next request.
                            break;
                        }

                        currentMethodsToCall.Add(methodsToCall[index]);
                        index++;
                    }

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        // The batch is logged as an inclusive range of input positions. After the
                        // second batch of 100, index is 200 and the range prints as [100 - 199].
                        TraceBase<TraceClientModuleInfo>.Data(
                            "-- Call {0} methods [{1} - {2}]",
                            currentMethodsToCall.Count,
                            index - currentMethodsToCall.Count,
                            index - 1
                        );
                    }

                    CallRequest request = new CallRequest
                    {
                        RequestHeader = GetRequestHeader(settings),
                        MethodsToCall = currentMethodsToCall
                    };

                    // call the service
                    CallResponse response = (CallResponse) await client.RequestAsync(
                        request,
                        cancellationToken).ConfigureAwait(false);

                    CallMethodResultCollection currentResults  = response.Results;
                    DiagnosticInfoCollection   diagnosticInfos = response.DiagnosticInfos;
                    StringCollection stringTable   = response.ResponseHeader.StringTable;

                    // Results and diagnostics are checked against this batch, not the whole input,
                    // because each request is answered on its own.
                    ClientBase.ValidateResponse(currentResults, currentMethodsToCall);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentMethodsToCall);

                    // fill in any missing diagnostics.
                    if (diagnosticInfos != null && diagnosticInfos.Count == currentResults.Count)
                    {
                        // Diagnostics are merged only when there is exactly one per result. A
                        // missing or differently sized list leaves the status codes as received,
                        // and null entries are skipped.
                        for (int jj = 0; jj < currentResults.Count; jj++)
                        {
                            // save error.
                            if (diagnosticInfos[jj] != null)
                            {
                                // The string table of this response is passed because diagnostic
                                // infos refer to strings by index into the table of the response
                                // that carried them.
                                currentResults[jj].StatusCode = new StatusCode(currentResults[jj].StatusCode, diagnosticInfos[jj], stringTable);
                            }
                        }
                    }

                    // look for InputArgument errors
                    for (int ii = 0; ii < currentResults.Count; ii++)
                    {
                        // Input argument codes are rewritten in place inside each result. Callers
                        // therefore see the merged codes through InputArgumentResults.
                        StatusCodeCollection inputArgumentResults = currentResults[ii].InputArgumentResults;
                        DiagnosticInfoCollection diagnosticInfos2  = currentResults[ii].InputArgumentDiagnosticInfos;

                        // fill in any missing input argument diagnostics.
                        if (inputArgumentResults != null && diagnosticInfos2 != null && inputArgumentResults.Count == diagnosticInfos2.Count)
                        {
                            // As for the method results, argument diagnostics are merged only when
                            // both lists exist and have the same length.
                            for (int jj = 0; jj < inputArgumentResults.Count; jj++)
                            {
                                // save error.
                                if (diagnosticInfos2[jj] != null)
                                {
                                    inputArgumentResults[jj] = new StatusCode(inputArgumentResults[jj], diagnosticInfos2[jj], stringTable);
                                }
                            }
                        }
                    }

                    // Results are appended in batch order, so totalResults[i] answers
                    // methodsToCall[i]. The loop ends only when the accumulated count equals the
                    // input count, so every batch must add exactly as many results as it sent
                    // methods.
                    totalResults.AddRange(currentResults);
                } while (totalResults.Count != methodsToCall.Count);

                return totalResults;
            }
            finally
            {
                // write only interface call info trace
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    // This runs in finally, so the exit trace is written on success, on a failed
                    // service call and on cancellation alike.
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.CallListAsync");
                }
            }
        }

        /// <summary>
        /// Calls a method with the speicifed input arguments and returns the service result and output arguments asynchronously.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="objectToCall">Node ID of the node which comes with the specified method.</param>
        /// <param name="methodToCall">Node ID of the method to call.</param>
        /// <param name="inputArguments">The list of input arguments.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// List of output arguments. If the output arguments are not present or the service call fails the return value
        /// is empty.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <remarks>
        /// The extension is a simplified version of <see cref="CallList"/> if only one method is called and
        /// references to its return values are requested in an async pattern.
        /// The same logic like <see cref="CallList(IServiceClient, System.Collections.Generic.IList{CallMethodRequest}, RequestSettings)"/> applies for this extension method.
        /// </remarks>
        public static async Task<CallMethodResult> CallAsync(this IServiceClient  client,
                                                             NodeId               objectToCall,
                                                             NodeId               methodToCall,
                                                             List<Variant>        inputArguments,
                                                             RequestSettings      settings,
                                                             CancellationToken    cancellationToken = default(CancellationToken))
        {
            List<CallMethodRequest> list = new List<CallMethodRequest>
            {
                new CallMethodRequest
                {
                    // A null inputArguments list is sent as an empty argument collection, not as
                    // null.
                    ObjectId = objectToCall, 
                    MethodId = methodToCall,
                    InputArguments = (inputArguments != null) ? new VariantCollection(inputArguments) : new VariantCollection()
                }
            };

            // The call goes through CallListAsync, so a single method gets the same argument
            // checks, settings revision, batching and diagnostic merging as a list.
            List<CallMethodResult> results = await CallListAsync(client, list, settings, cancellationToken).ConfigureAwait(false);

            // Exactly one request was sent, so the first result belongs to it.
            return results[0];
        }
        #endregion

        #region Async Read Implementations
        /// <summary>
        /// Reads the specified nodes and return the values.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The nodes to read.
        /// The list cannot be <c>null</c> nor empty.</param>
        /// <param name="maxAge">The maximum age.</param>
        /// <param name="timestampsToReturn">The requested timestamps.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A list with the results of the read operations.
        /// The list is never <c>null</c> nor empty if there was no error.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead" /> parameter is empty.</exception>
        public static Task<List<DataValue>> ReadAsync(this IServiceClient             client,
                                                      IList<ReadValueId>              nodesToRead,
                                                      UInt32                          maxAge,
                                                      TimestampsToReturn              timestampsToReturn,
                                                      RequestSettings                 settings,
                                                      CancellationToken               cancellationToken = default(CancellationToken))
        {
            // check the arguments

            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (nodesToRead == null)
            {
                throw new ArgumentNullException("nodesToRead");
            }

            if (nodesToRead.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToRead));
            }

            // revise requested settings
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.Read);

            // As in CallListAsync, a null client or a null or empty list throws before any task is
            // returned. The Read limits come from the revised settings.
            return ReadAsyncCore(
                client,
                nodesToRead,
                maxAge,
                timestampsToReturn,
                settings,
                cancellationToken);
        }

        private static async Task<List<DataValue>> ReadAsyncCore(
            IServiceClient             client,
            IList<ReadValueId>  nodesToRead,
            UInt32              maxAge,
            TimestampsToReturn  timestampsToReturn,
            RequestSettings     settings,
            CancellationToken   cancellationToken)
        {
            // write only interface call info trace
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                // nodesToRead is known to be non-null and non-empty here, because ReadAsync has
                // already checked it.
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> ServiceClient.ReadAsync(Count={0}, ClientId={1})", nodesToRead.Count, client.ClientId);
            }

            // write all input arguments as a call data trace
            if (TraceBase<TraceClientModuleInfo>.IncludeData)
            {
                // Every node of the full input is logged once, before batching. The trace
                // therefore shows the whole request even when it is split over several Read calls.
                TraceBlock trace = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                TraceBase<TraceClientModuleInfo>.Data(trace, "Nodes to read {");

                for (int ii = 0; ii < nodesToRead.Count; ii++)
                {
                    var node = nodesToRead[ii];

                    TraceBase<TraceClientModuleInfo>.Data(
                        trace,
                        "   Node[{0}]  NodeId = {1}  AtrId = {2}",
                        ii,
                        node.NodeId.ToString(),
                        node.AttributeId);
                }

                TraceBase<TraceClientModuleInfo>.Data(trace, "}");
                TraceBase<TraceClientModuleInfo>.EndDataBlock(trace);
            }

            // call services and forward response
            try
            {
                // prepare the result list and index
                List<DataValue> totalResults = new List<DataValue>(nodesToRead.Count);

                // get the maximum number of operations per request
                uint limit = settings.MaxOperationsPerRequest;

                // The list will be read in packets to avoid exceeding the operation limit
                ReadValueIdCollection currentNodesToRead = new ReadValueIdCollection();
                // index keeps its value across batches and always marks the next node not yet
                // placed in a request.
                int index = 0;

                // Batching works as for the Call service: at most limit nodes per Read request,
                // with zero meaning no split. Each batch carries the same maxAge and
                // timestampsToReturn. For 250 nodes and a limit of 100, three Read requests are
                // sent.
                do
                {
                    // The collection is reused for every batch, which is only valid because the
                    // previous request has completed before it is cleared.
                    currentNodesToRead.Clear();

                    while (index < nodesToRead.Count)
                    {
                        // does the current request exceed the operation limit
                        if (limit != 0 && (currentNodesToRead.Count >= limit))
                        {
                            break;
                        }

                        currentNodesToRead.Add(nodesToRead[index]);
                        index++;
                    }

                    ReadRequest request = new ReadRequest
                    {
                        RequestHeader       = GetRequestHeader(settings),
                        MaxAge              = maxAge,
                        TimestampsToReturn  = timestampsToReturn,
                        NodesToRead         = currentNodesToRead
                    };

                    // call the service
                    ReadResponse response = (ReadResponse) await client.RequestAsync(
                        request,
                        cancellationToken).ConfigureAwait(false);

                    DataValueCollection results         = response.Results;
                    DiagnosticInfoCollection    diagnosticInfos = response.DiagnosticInfos;

                    // Validation is against this batch, since each Read response answers only its
                    // own request.
                    ClientBase.ValidateResponse(results, currentNodesToRead);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToRead);

                    // fill in any missing diagnostics.
                    if (diagnosticInfos != null && diagnosticInfos.Count == results.Count)
                    {
                        // Diagnostics are merged only when there is one per result, and null
                        // entries are skipped.
                        for (int ii = 0; ii < results.Count; ii++)
                        {
                            // save error.
                            if (diagnosticInfos[ii] != null)
                            {
                                // Diagnostic strings are resolved against the string table of the
                                // same response.
                                results[ii].StatusCode = new StatusCode(results[ii].StatusCode, diagnosticInfos[ii], response.ResponseHeader.StringTable);
                            }
                        }
                    }

                    // Results are appended in order, so totalResults[i] belongs to nodesToRead[i].
                    // The loop ends once the accumulated count reaches the input count, which
                    // means each batch must return exactly as many values as nodes it sent.
                    totalResults.AddRange(results);
                } while (totalResults.Count != nodesToRead.Count);

                return totalResults;
            }
            finally
            {
                // write only interface call info trace
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= ServiceClient.ReadAsync");
                }
            }
        }

        /// <summary>
        /// Reads the specified nodes and return the values.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The nodes to read.
        /// The list cannot be <c>null</c> nor empty.</param>
        /// <param name="maxAge">The maximum age.</param>
        /// <param name="timestampsToReturn">The requested timestamps.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A list with the results of the read operations.
        /// The list is never <c>null</c> nor empty if there was no error.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead" /> parameter is empty.</exception>
        public static Task<List<DataValue>> ReadAsync(this IServiceClient            client,
                                                      IList<ReadValueId>             nodesToRead,
                                                      UInt32                         maxAge,
                                                      TimestampsToReturn             timestampsToReturn,
                                                      CancellationToken              cancellationToken = default(CancellationToken))
        {
            // Null settings are revised by ReadAsync in the same way as supplied ones.
            return ReadAsync(
                client,
                nodesToRead,
                maxAge,
                timestampsToReturn,
                null,
                cancellationToken);
        }

        /// <summary>
        /// Reads the specified nodes and return the values.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/>.</param>
        /// <param name="nodesToRead">The nodes to read.
        /// The list cannot be <c>null</c> nor empty.</param>
        /// <param name="maxAge">The maximum age.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A list with the results of the read operations.
        /// The list is never <c>null</c> nor empty if there was no error.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead" /> parameter is empty.</exception>
        public static Task<List<DataValue>> ReadAsync(this IServiceClient        client,
                                                      IList<ReadValueId>         nodesToRead,
                                                      UInt32                     maxAge,
                                                      CancellationToken          cancellationToken = default(CancellationToken))
        {
            // This check is needed here because client.DefaultTimestampToReturn is read before the
            // delegated ReadAsync could reject a null client.
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            // The timestamps requested come from the client's default instead of a fixed value.
            return ReadAsync(
                client,
                nodesToRead,
                maxAge,
                client.DefaultTimestampToReturn,
                null,
                cancellationToken);
        }
        #endregion

        #region Async Write Implementations
        /// <summary>
        /// Writes the specified values to the service.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToWrite">The nodes to write.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A list with results of the write operation.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToWrite" /> parameter is empty.</exception>
        public static Task<List<StatusCode>> WriteAsync(this IServiceClient          client,
                                                        IList<WriteValue>            nodesToWrite,
                                                        RequestSettings              settings,
                                                        CancellationToken            cancellationToken = default(CancellationToken))
        {
            // check the arguments

            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (nodesToWrite == null)
            {
                throw new ArgumentNullException("nodesToWrite");
            }

            if (nodesToWrite.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToWrite));
            }

            // revise request settings
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.Write);

            // Arguments are checked before any task exists, and the Write limits come from the
            // revised settings.
            return WriteAsyncCore(client, nodesToWrite, settings, cancellationToken);
        }

        private static async Task<List<StatusCode>> WriteAsyncCore(
            IServiceClient             client,
            IList<WriteValue>   nodesToWrite,
            RequestSettings     settings,
            CancellationToken   cancellationToken)
        {
            // write only interface call info trace
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> ServiceClient.WriteAsync(Count={0}, ClientId={1})", nodesToWrite.Count, client.ClientId);
            }

            // call services and forward response
            try
            {
                // prepare the result list and index
                List<StatusCode> totalResults = new List<StatusCode>(nodesToWrite.Count);

                // get the maximum number of operations per request
                UInt32 limit = settings.MaxOperationsPerRequest;

                // The list will be written in packets to avoid exceeding the operation limit
                WriteValueCollection currentNodesToWrite = new WriteValueCollection();
                // index survives across batches and marks the next write not yet sent.
                int index = 0;

                // Writes are sent in batches of at most limit values, with zero meaning one
                // request for everything. Batches go out in input order, and a failure stops the
                // loop, so earlier batches may already have been written when an exception
                // surfaces.
                do
                {
                    // The collection is reused, which is only valid because each request is
                    // awaited before the next Clear.
                    currentNodesToWrite.Clear();

                    while (index < nodesToWrite.Count)
                    {
                        // does the current request exceed the operation limit
                        if (limit != 0 && (currentNodesToWrite.Count >= limit))
                        {
                            break;
                        }

                        currentNodesToWrite.Add(nodesToWrite[index]);
                        index++;
                    }

                    WriteRequest request = new WriteRequest
                    {
                        RequestHeader = GetRequestHeader(settings),
                        NodesToWrite  = currentNodesToWrite
                    };

                    // The trace is written after the request is built and before it is sent. The
                    // range is inclusive, for example [0 - 99] for a first batch of 100.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBase<TraceClientModuleInfo>.Data(
                            "-- Write {0} nodes [{1} - {2}]",
                            currentNodesToWrite.Count,
                            index - currentNodesToWrite.Count,
                            index - 1
                        );
                    }

                    // call the service
                    WriteResponse response = (WriteResponse) await client.RequestAsync(
                        request,
                        cancellationToken).ConfigureAwait(false);

                    StatusCodeCollection        results         = response.Results;
                    DiagnosticInfoCollection    diagnosticInfos = response.DiagnosticInfos;

                    // Validation is against this batch, not the full input.
                    ClientBase.ValidateResponse(results, currentNodesToWrite);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToWrite);

                    // fill in any missing diagnostics.
                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        // save error.
                        if (results[ii] != 0u)
                        {
                            // Only non-zero codes are enriched, because zero is Good in OPC UA and
                            // is kept as received. Unlike Read and Call, this merge does not first
                            // compare the diagnostic count with the result count. The index and
                            // the whole collection are passed, and the lookup is left to the
                            // StatusCode constructor.
                            results[ii] = new StatusCode(
                                results[ii],
                                ii,
                                diagnosticInfos,
                                response.ResponseHeader.StringTable);
                        }

                        // Each code is added as soon as it is processed, so the order follows
                        // nodesToWrite. The loop ends once every write has a result.
                        totalResults.Add(results[ii]);
                    }
                } while (totalResults.Count != nodesToWrite.Count);

                // Per-write failures come back as status codes in the list. Only a failing service
                // call throws.
                return totalResults;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    // The exit trace uses the ProgramFlow level, while the entry trace uses
                    // InterfaceCall. Enabling only one of the two levels shows only one side of
                    // the call.
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= ServiceClient.WriteAsync");
                }
            }
        }

        /// <summary>
        /// Writes the specified values to the service.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToWrite">The nodes to write.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A list with results of the write operation.
        /// </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToWrite" /> parameter is empty.</exception>
        public static Task<List<StatusCode>> WriteAsync(this IServiceClient         client,
                                                        IList<WriteValue>           nodesToWrite,
                                                        CancellationToken           cancellationToken = default(CancellationToken))
        {
            // Null settings are revised in WriteAsync like any caller-supplied value.
            return WriteAsync(client, nodesToWrite, null, cancellationToken);
        }
        #endregion

        #region Async HistoryRead Implementations

        #region HistoryReadRawAsync Overloads
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested raw/modified values.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="nodesToRead"/> collection is empty.
        /// </exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadRawAsync(
            this IServiceClient                client,
            IList<HistoryReadValueId>    nodesToRead,
            ReadRawModifiedDetails       details,
            CancellationToken            cancellationToken = default(CancellationToken))
        {
            // Neither is passed here and turned into Source by the full overload, so this short
            // form always asks for source timestamps.
            return HistoryReadRawAsync(
                client,
                nodesToRead,
                details,
                TimestampsToReturn.Neither,
                null,
                cancellationToken);
        }
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested raw/modified values.</param>
        /// <param name="timestampsToReturn">The requested timestamps.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="nodesToRead"/> collection is empty.
        /// </exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadRawAsync(
            this IServiceClient                      client,
            IList<HistoryReadValueId>          nodesToRead,
            ReadRawModifiedDetails             details,
            TimestampsToReturn                 timestampsToReturn,
            RequestSettings                    settings,
            CancellationToken                  cancellationToken = default(CancellationToken))
        {
            // check the arguments
            if (client == null)
            {
                // The list and details are checked here, before settings are revised and before a
                // task is returned.
                throw new ArgumentNullException("client");
            }

            if (nodesToRead == null)
            {
                throw new ArgumentNullException("nodesToRead");
            }

            if (nodesToRead.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToRead));
            }

            if (details == null)
            {
                throw new ArgumentNullException("details");
            }

            // revise requested settings
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryReadData);

            // Neither is replaced by Source before the request is built, so a history read never
            // goes out asking for no timestamps, and any other value passes through unchanged. All
            // four history overloads revise settings with HistoryReadData and therefore share the
            // same operation limits.
            return HistoryReadDataAsyncCore(
                client,
                nodesToRead,
                details,
                timestampsToReturn == TimestampsToReturn.Neither ? TimestampsToReturn.Source : timestampsToReturn,
                false,
                settings,
                cancellationToken);
        }
        #endregion

        #region HistoryReadModifiedAsync Overloads
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested raw/modified values.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead"/> collection is empty.</exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadModifiedAsync(
            this IServiceClient                client,
            IList<HistoryReadValueId>    nodesToRead,
            ReadRawModifiedDetails       details,
            CancellationToken            cancellationToken = default(CancellationToken))
        {
            // As for raw reads, Neither is passed here and the full overload turns it into Source.
            return HistoryReadModifiedAsync(
                client,
                nodesToRead,
                details,
                TimestampsToReturn.Neither,
                null,
                cancellationToken);
        }
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested raw/modified values.</param>
        /// <param name="timestampsToReturn">The requested timestamps.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead"/> collection is empty.</exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadModifiedAsync(
            this IServiceClient                      client,
            IList<HistoryReadValueId>          nodesToRead,
            ReadRawModifiedDetails             details,
            TimestampsToReturn                 timestampsToReturn,
            RequestSettings                    settings,
            CancellationToken                  cancellationToken = default(CancellationToken))
        {
            // check the arguments
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (nodesToRead == null)
            {
                throw new ArgumentNullException("nodesToRead");
            }

            if (nodesToRead.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToRead));
            }

            if (details == null)
            {
                throw new ArgumentNullException("details");
            }

            // revise requested settings
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryReadData);

            // This forwards exactly as HistoryReadRawAsync does, with the same details type and
            // the same false argument. Whether raw or modified values are read is therefore
            // decided by the contents of details alone.
            return HistoryReadDataAsyncCore(
                client,
                nodesToRead,
                details,
                timestampsToReturn == TimestampsToReturn.Neither ? TimestampsToReturn.Source : timestampsToReturn,
                false,
                settings,
                cancellationToken);
        }
        #endregion

        #region HistoryReadProcessedAsync Overloads
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested processed values.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead"/> collection is empty.</exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadProcessedAsync(
            this IServiceClient                client,
            IList<HistoryReadValueId>    nodesToRead,
            ReadProcessedDetails         details,
            CancellationToken            cancellationToken = default(CancellationToken))
        {
            // Neither is passed here, so the full overload requests Source timestamps.
            return HistoryReadProcessedAsync(
                client,
                nodesToRead,
                details,
                TimestampsToReturn.Neither,
                null,
                cancellationToken);
        }
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested processed values.</param>
        /// <param name="timestampsToReturn">The requested timestamps.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead"/> collection is empty.</exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadProcessedAsync(
            this IServiceClient                      client,
            IList<HistoryReadValueId>          nodesToRead,
            ReadProcessedDetails               details,
            TimestampsToReturn                 timestampsToReturn,
            RequestSettings                    settings,
            CancellationToken                  cancellationToken = default(CancellationToken))
        {
            // check the arguments
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (nodesToRead == null)
            {
                throw new ArgumentNullException("nodesToRead");
            }

            if (nodesToRead.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToRead));
            }

            if (details == null)
            {
                throw new ArgumentNullException("details");
            }

            // revise requested settings
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryReadData);

            // Neither becomes Source here as for raw and modified reads, and the processed details
            // are passed to the same core as the other history reads.
            return HistoryReadDataAsyncCore(
                client,
                nodesToRead,
                details,
                timestampsToReturn == TimestampsToReturn.Neither ? TimestampsToReturn.Source : timestampsToReturn,
                false,
                settings,
                cancellationToken);
        }
        #endregion

        #region HistoryReadAtTimeAsync Overloads
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested values at the given times.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead"/> collection is empty.</exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadAtTimeAsync(
            this IServiceClient                client,
            IList<HistoryReadValueId>    nodesToRead,
            ReadAtTimeDetails            details,
            CancellationToken            cancellationToken = default(CancellationToken))
        {
            // Neither is passed here, so the full overload requests Source timestamps.
            return HistoryReadAtTimeAsync(
                client,
                nodesToRead,
                details,
                TimestampsToReturn.Neither,
                null,
                cancellationToken);
        }
        /// <summary>
        /// Reads a history of values for an item.
        /// </summary>
        /// <param name="client">The <see cref="IServiceClient"/> instance.</param>
        /// <param name="nodesToRead">The collection of request parameters describing which nodes and values are requested.</param>
        /// <param name="details">The parameters for detailed description of requested values at the given times.</param>
        /// <param name="timestampsToReturn">The requested timestamps.</param>
        /// <param name="settings">Additional operating conditions.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> that will complete when the operation </returns>
        /// <exception cref="StatusException">The service failed with a <see cref="StatusCode"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="nodesToRead"/> collection is empty.</exception>       
        public static Task<List<HistoryDataReadResult>> HistoryReadAtTimeAsync(
            this IServiceClient                      client,
            IList<HistoryReadValueId>          nodesToRead,
            ReadAtTimeDetails                  details,
            TimestampsToReturn                 timestampsToReturn,
            RequestSettings                    settings,
            CancellationToken                  cancellationToken = default(CancellationToken))
        {
            // check the arguments
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (nodesToRead == null)
            {
                throw new ArgumentNullException("nodesToRead");
            }

            if (nodesToRead.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToRead));
            }

            if (details == null)
            {
                throw new ArgumentNullException("details");
            }

            // revise requested settings
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryReadData);

            // Neither becomes Source here as well. The AtTime details are handed to the same core,
            // with the same false argument as the other history reads.
            return HistoryReadDataAsyncCore(
                client,
                nodesToRead,
                details,
                timestampsToReturn == TimestampsToReturn.Neither ? TimestampsToReturn.Source : timestampsToReturn,
                false,
                settings,
                cancellationToken);
        }
        #endregion

        #endregion

    }
}
