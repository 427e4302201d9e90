// The ServiceClient members its callers use and no slice of ServiceClient holds
// (Read, Begin/End Read, Begin/End Write, HistoryUpdateEventAsyncCore, Trace), in the style of the sibling slices:
// the Begin/End pairs wrap the Async methods with AsApm, as BeginTranslateBrowsePath/EndTranslateBrowsePath do.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public static partial class ServiceClient
    {
        /// <summary>
        /// The trace the slices write through (Trace.InterfaceCall(...)).
        /// </summary>
        private class Trace : TraceBase<TraceClientModuleInfo>
        {
        }

        /// <summary>
        /// Reads the nodes and waits for the values.
        /// </summary>
        public static List<DataValue> Read(
            this IServiceClient client,
            IList<ReadValueId> nodesToRead,
            uint maxAge,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings)
        {
            // This blocks the calling thread until the read completes; GetAwaiter().GetResult()
            // rethrows the task's own exception rather than an AggregateException.
            return client.ReadAsync(nodesToRead, maxAge, timestampsToReturn, settings).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads the nodes' current values (maxAge 0) with the client's default timestamps.
        /// </summary>
        public static Task<List<DataValue>> ReadAsync(
            this IServiceClient client,
            IList<ReadValueId> nodesToRead,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // A maxAge of 0 asks the server for a freshly read value instead of a cached one.
            return client.ReadAsync(nodesToRead, 0, client.DefaultTimestampToReturn, null, cancellationToken);
        }

        /// <summary>
        /// Reads the nodes' current values (maxAge 0) with the given timestamps and settings.
        /// </summary>
        public static Task<List<DataValue>> ReadAsync(
            this IServiceClient client,
            IList<ReadValueId> nodesToRead,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.ReadAsync(nodesToRead, 0, timestampsToReturn, settings, cancellationToken);
        }

        /// <summary>
        /// Begins an asynchronous operation to read the nodes.
        /// </summary>
        public static IAsyncResult BeginRead(
            this IServiceClient client,
            IList<ReadValueId> nodesToRead,
            uint maxAge,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // The returned IAsyncResult is the task itself, and EndRead relies on that.
            return client.ReadAsync(nodesToRead, maxAge, timestampsToReturn, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to read the nodes with the client's default timestamps.
        /// </summary>
        public static IAsyncResult BeginRead(
            this IServiceClient client,
            IList<ReadValueId> nodesToRead,
            uint maxAge,
            AsyncCallback callback,
            object userData)
        {
            return client.ReadAsync(nodesToRead, maxAge).AsApm(callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to read nodes.
        /// </summary>
        public static List<DataValue> EndRead(this IServiceClient client, IAsyncResult result)
        {
            // Only an IAsyncResult from BeginRead can be passed here; any other throws
            // InvalidCastException.
            return ((Task<List<DataValue>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins an asynchronous operation to write the values.
        /// </summary>
        public static IAsyncResult BeginWrite(
            this IServiceClient client,
            IList<WriteValue> nodesToWrite,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return client.WriteAsync(nodesToWrite, settings).AsApm(callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to write values.
        /// </summary>
        public static List<StatusCode> EndWrite(this IServiceClient client, IAsyncResult result)
        {
            // Only an IAsyncResult from BeginWrite can be passed here.
            return ((Task<List<StatusCode>>)result).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the event history updates in requests of at most MaxOperationsPerRequest and collects the results.
        /// </summary>
        private static async Task<List<HistoryEventUpdateResult>> HistoryUpdateEventAsyncCore(
            IServiceClient client,
            List<ExtensionObject> nodesToUpdate,
            RequestSettings settings,
            CancellationToken cancellationToken)
        {
            var totalResults = new List<HistoryEventUpdateResult>(nodesToUpdate.Count);
            var currentNodesToUpdate = new ExtensionObjectCollection();
            int nodeIndex = 0;

            // A do-while loop, so an empty nodesToUpdate still sends one request with no details.
            do
            {
                // The collection is reused; it is only cleared after the previous response was
                // validated against it.
                currentNodesToUpdate.Clear();

                while (nodeIndex < nodesToUpdate.Count)
                {
                    // A MaxOperationsPerRequest of 0 means no limit, so everything goes in one
                    // request. Example: 250 updates with a limit of 100 are sent as 100, 100 and
                    // 50.
                    if (settings.MaxOperationsPerRequest != 0 && settings.MaxOperationsPerRequest <= currentNodesToUpdate.Count)
                    {
                        break;
                    }

                    currentNodesToUpdate.Add(nodesToUpdate[nodeIndex]);
                    nodeIndex++;
                }

                var request = new HistoryUpdateRequest
                {
                    RequestHeader = GetRequestHeader(settings),
                    HistoryUpdateDetails = currentNodesToUpdate
                };

                var response = (HistoryUpdateResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);

                var results = response.Results;
                var diagnosticInfos = response.DiagnosticInfos;
                var stringTable = response.ResponseHeader.StringTable;

                // The response is checked against the updates just sent before its results are
                // indexed.
                ClientBase.ValidateResponse(results, currentNodesToUpdate);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToUpdate);

                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (StatusCode.IsBad(results[ii].StatusCode))
                    {
                        // A bad status is combined with the diagnostics at the same index and the
                        // response's string table.
                        results[ii].StatusCode = new StatusCode(results[ii].StatusCode, ii, diagnosticInfos, stringTable);
                    }

                    var returnValue = new HistoryEventUpdateResult
                    {
                        StatusCode = results[ii].StatusCode,
                        OperationResults = new List<StatusCode>()
                    };

                    // A result without operation results gets an empty list.
                    if (results[ii].OperationResults != null)
                    {
                        var operationResults = results[ii].OperationResults;

                        for (int jj = 0; jj < operationResults.Count; jj++)
                        {
                            if (StatusCode.IsBad(operationResults[jj]))
                            {
                                // Operation results take their diagnostics from the result's own
                                // DiagnosticInfos, not from the response-level ones.
                                operationResults[jj] = new StatusCode(operationResults[jj], jj, results[ii].DiagnosticInfos, stringTable);
                            }

                            returnValue.OperationResults.Add(operationResults[jj]);
                        }
                    }

                    // The loop ends once there is one result for each update, so each response
                    // must add exactly one result per update sent.
                    totalResults.Add(returnValue);
                }
            } while (totalResults.Count != nodesToUpdate.Count);

            return totalResults;
        }
    }
}
