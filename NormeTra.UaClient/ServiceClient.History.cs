using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides basic extensions for the <see cref="IServiceClient"/> interface.
    /// </summary>
    public static partial class ServiceClient
    {
        /// <summary>
        /// Releases continuation points with a HistoryRead request.
        /// </summary>
        /// <param name="client">The client to process the HistoryRead request.</param>
        /// <param name="nodesToRead">The node identifiers for which to release a continuation point.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataReadResult}"/>.
        /// </returns>
        public static Task<List<HistoryDataReadResult>> ReleaseHistoryContinuationPointsAsync(
            this IServiceClient client,
            IList<HistoryReadValueId> nodesToRead, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Null details and settings are passed on. The overload substitutes default raw read
            // details and revises the settings.
            return ReleaseHistoryContinuationPointsAsync(client, nodesToRead, null, null, cancellationToken);
        }

        /// <summary>
        /// Releases continuation points with a HistoryRead request.
        /// </summary>
        /// <param name="client">The client to process the HistoryRead request.</param>
        /// <param name="nodesToRead">The node identifiers for which to release a continuation point.</param>
        /// <param name="details">The details to configure the ContinuationPoint.</param>
        /// <param name="settings">The settings to configure the sent UA service request.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataReadResult}"/>.
        /// </returns>
        public static Task<List<HistoryDataReadResult>> ReleaseHistoryContinuationPointsAsync(
            this IServiceClient client,
            IList<HistoryReadValueId> nodesToRead,
            HistoryReadDetails details, RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToRead == null)
            {
                throw new ArgumentNullException(nameof(nodesToRead));
            }

            // An empty list is rejected before any request is built, so the core loop never sends
            // an empty batch.
            if (nodesToRead.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToRead));
            }

            // The release request is counted against the HistoryReadData operation limit, the same
            // as a data read.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryReadData);

            // Releasing continuation points returns no values, so timestamps are set to Neither. A
            // raw read with IsReadModified false is sent when the caller gives no details.
            return HistoryReadDataAsyncCore(
                client,
                nodesToRead,
                details ?? new ReadRawModifiedDetails { IsReadModified = false },
                TimestampsToReturn.Neither,
                releaseContinuationPoints: true,
                settings,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Reads the historical values of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the HistoryRead request.</param>
        /// <param name="nodesToRead">The node identifiers and details for which values are history-read.</param>
        /// <param name="details">The details to configure the operation.</param>
        /// <param name="timestampsToReturn">Determines if value timestamps are not returned, should be covered by <see cref="DataValue"/> or defined by the server..</param>
        /// <param name="releaseContinuationPoints">The flag if continuation points should be released instead of data read. </param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataReadResult}"/>.
        /// </returns>
        private static async Task<List<HistoryDataReadResult>> HistoryReadDataAsyncCore(
            IServiceClient client,
            IList<HistoryReadValueId> nodesToRead,
            HistoryReadDetails details,
            TimestampsToReturn timestampsToReturn,
            bool releaseContinuationPoints,
            RequestSettings settings,
            CancellationToken cancellationToken)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> ServiceClient.HistoryReadDataAsync(Count={0}, ClientId={1})",
                    nodesToRead?.Count ?? 0,
                    client.ClientId);
            }

            try
            {
                // The capacity is set to the full node count because results from all batches are
                // appended in input order.
                var totalResults = new List<HistoryDataReadResult>(nodesToRead.Count);
                var currentNodesToRead = new HistoryReadValueIdCollection();
                int nodeIndex = 0;
                // The loop runs at least once and stops only when one result has been collected
                // for every input node, so it depends on each response returning exactly as many
                // results as its batch held. Callers reject empty lists, so the first pass always
                // sends at least one node.
                do
                {
                    // The same collection is reused for every batch. It is cleared only after the
                    // previous response has been validated and copied into the results.
                    currentNodesToRead.Clear();
                    while (nodeIndex < nodesToRead.Count)
                    {
                        // A MaxOperationsPerRequest of 0 means no limit, and the whole list goes
                        // into one request. Otherwise a batch closes once it reaches the limit.
                        // For example, 250 nodes with a limit of 100 are sent as batches of 100,
                        // 100 and 50.
                        if (settings.MaxOperationsPerRequest != 0 &&
                            settings.MaxOperationsPerRequest <= currentNodesToRead.Count)
                        {
                            break;
                        }
                        currentNodesToRead.Add(nodesToRead[nodeIndex]);
                        nodeIndex++;
                    }

                    if (TraceClientModuleInfo.IncludeData)
                    {
                        // The logged range is the zero-based span of overall node indexes covered
                        // by this batch. With a limit of 100, the second batch logs [100 - 199].
                        TraceClientModuleInfo.Data("-- Read data history of {0} nodes [{1} - {2}]",
                            currentNodesToRead.Count,
                            nodeIndex - currentNodesToRead.Count,
                            nodeIndex - 1);
                    }

                    // A new request and header are built per batch, while details, timestamps and
                    // the release flag stay the same for all batches.
                    var request = new HistoryReadRequest
                    {
                        RequestHeader = GetRequestHeader(settings),
                        HistoryReadDetails = new ExtensionObject(details),
                        TimestampsToReturn = timestampsToReturn,
                        ReleaseContinuationPoints = releaseContinuationPoints,
                        NodesToRead = currentNodesToRead
                    };

                    // The cast throws InvalidCastException if the client returns any other
                    // response type.
                    var response = (HistoryReadResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                    var results = response.Results;
                    var diagnosticInfos = response.DiagnosticInfos;

                    // Validate response
                    ClientBase.ValidateResponse(results, currentNodesToRead);
                    // Diagnostics are checked against the current batch only, because each
                    // response carries its own diagnostic list.
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToRead);

                    // Return combined results
                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        if (StatusCode.IsBad(results[ii].StatusCode))
                        {
                            // The index ii counts from the start of the current batch, which
                            // matches this response's own DiagnosticInfos and string table. It
                            // must not be swapped for the overall node index. The rebuilt status
                            // code overwrites the one held in the response result.
                            results[ii].StatusCode = new StatusCode(results[ii].StatusCode, ii, diagnosticInfos, response.ResponseHeader.StringTable);
                        }

                        var histResult = new HistoryDataReadResult
                        {
                            StatusCode = results[ii].StatusCode,
                            ContinuationPoint = results[ii].ContinuationPoint,
                        };

                        // A result without HistoryData still yields an entry with its status and
                        // continuation point, which keeps the output aligned one-to-one with the
                        // input nodes.
                        if (results[ii].HistoryData != null)
                        {
                            // The body is tested against both HistoryData and HistoryModifiedData.
                            // Values and modification info are copied from whichever type matches,
                            // and stay unset otherwise.
                            if (results[ii].HistoryData.Body is HistoryData history)
                            {
                                histResult.DataValues = history.DataValues;
                            }

                            if (results[ii].HistoryData.Body is HistoryModifiedData hmd)
                            {
                                histResult.ModificationInfo = hmd.ModificationInfos;
                            }
                        }

                        totalResults.Add(histResult);
                    }

                } while (totalResults.Count != nodesToRead.Count);

                return totalResults;
            }
            finally
            {
                // This runs in finally, so the exit trace is written even when a request throws or
                // is cancelled.
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= ServiceClient.HistoryReadDataAsync");
                }
            }
        }

        /// <summary>
        /// Updates the historical values of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the NodeManagement request.</param>
        /// <param name="nodesToUpdate">The nodes.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataUpdateResult}"/>.
        /// </returns>
        public static Task<List<HistoryDataUpdateResult>> HistoryUpdateDataAsync(
            this IServiceClient client,
            IList<UpdateDataDetails> nodesToUpdate,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToUpdate == null)
            {
                throw new ArgumentNullException(nameof(nodesToUpdate));
            }

            if (nodesToUpdate.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToUpdate));
            }

            // Data updates are counted against the HistoryUpdateData limit.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryUpdateData);

            return HistoryUpdateDataAsyncCore(
                client,
                nodesToUpdate.Select(n => new ExtensionObject(n)).ToList(),
                settings,
                cancellationToken);
        }

        /// <summary>
        /// Updates the historical values of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the NodeManagement request.</param>
        /// <param name="nodesToUpdate">The nodes.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataUpdateResult}"/>.
        /// </returns>
        public static Task<List<HistoryDataUpdateResult>> HistoryUpdateStructureDataAsync(
            this IServiceClient client,
            IList<UpdateStructureDataDetails> nodesToUpdate,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToUpdate == null)
            {
                throw new ArgumentNullException(nameof(nodesToUpdate));
            }

            if (nodesToUpdate.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToUpdate));
            }

            // Structure data updates are counted against the HistoryUpdateData limit, like plain
            // data updates and deletes.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryUpdateData);

            return HistoryUpdateDataAsyncCore(
                client,
                nodesToUpdate.Select(n => new ExtensionObject(n)).ToList(),
                settings,
                cancellationToken);
        }

        /// <summary>
        /// Delete the historical value elements of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the NodeManagement request.</param>
        /// <param name="nodesToDelete">The nodes.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataUpdateResult}"/>.
        /// </returns>
        public static Task<List<HistoryDataUpdateResult>> HistoryDeleteRawAsync(
            this IServiceClient client,
            IList<DeleteRawModifiedDetails> nodesToDelete,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToDelete == null)
            {
                throw new ArgumentNullException(nameof(nodesToDelete));
            }

            if (nodesToDelete.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToDelete));
            }

            // Raw deletes share the HistoryUpdateData limit with updates.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryUpdateData);

            return HistoryUpdateDataAsyncCore(
                client,
                nodesToDelete.Select(n => new ExtensionObject(n)).ToList(),
                settings,
                cancellationToken);
        }

        /// <summary>
        /// Delete the historical value elements of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the NodeManagement request.</param>
        /// <param name="nodesToDelete">The nodes.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataUpdateResult}"/>.
        /// </returns>
        public static Task<List<HistoryDataUpdateResult>> HistoryDeleteAtTimeAsync(
            this IServiceClient client,
            IList<DeleteAtTimeDetails> nodesToDelete,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToDelete == null)
            {
                throw new ArgumentNullException(nameof(nodesToDelete));
            }

            if (nodesToDelete.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToDelete));
            }

            // At-time deletes share the HistoryUpdateData limit with updates.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryUpdateData);

            return HistoryUpdateDataAsyncCore(
                client,
                nodesToDelete.Select(n => new ExtensionObject(n)).ToList(),
                settings,
                cancellationToken);
        }

        /// <summary>
        /// Updates the historical values of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the NodeManagement request.</param>
        /// <param name="nodesToUpdate">The nodes.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataUpdateResult}"/>.
        /// </returns>
        private static async Task<List<HistoryDataUpdateResult>> HistoryUpdateDataAsyncCore(
            IServiceClient client,
            List<ExtensionObject> nodesToUpdate,
            RequestSettings settings,
            CancellationToken cancellationToken)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> ServiceClient.HistoryUpdateDataAsync(Count={0}, ClientId={1})",
                    nodesToUpdate.Count,
                    client.ClientId);
            }

            try
            {
                // The capacity equals the input count, since each batch appends its results in
                // input order.
                var totalResults = new List<HistoryDataUpdateResult>(nodesToUpdate.Count);
                var currentNodesToUpdate = new ExtensionObjectCollection();
                int nodeIndex = 0;
                // As with reads, this loop ends only when one result exists per input entry, and
                // it relies on each response matching the size of its batch.
                do
                {
                    currentNodesToUpdate.Clear();
                    while (nodeIndex < nodesToUpdate.Count)
                    {
                        // A limit of 0 sends every entry in one request. Otherwise each request
                        // carries at most MaxOperationsPerRequest update entries.
                        if (settings.MaxOperationsPerRequest != 0 &&
                            settings.MaxOperationsPerRequest <= currentNodesToUpdate.Count)
                        {
                            break;
                        }
                        currentNodesToUpdate.Add(nodesToUpdate[nodeIndex]);
                        nodeIndex++;
                    }

                    if (TraceClientModuleInfo.IncludeData)
                    {
                        TraceClientModuleInfo.Data("-- Update data history of {0} nodes [{1} - {2}]",
                            currentNodesToUpdate.Count,
                            nodeIndex - currentNodesToUpdate.Count,
                            nodeIndex - 1);
                    }

                    // A fresh request header is built for every batch from the same revised
                    // settings.
                    var requestHeader = GetRequestHeader(settings);

                    var request = new HistoryUpdateRequest
                    {
                        RequestHeader = requestHeader,
                        HistoryUpdateDetails = currentNodesToUpdate
                    };

                    // The cast throws InvalidCastException if the client returns any other
                    // response type.
                    var response = (HistoryUpdateResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);

                    var results = response.Results;
                    var diagnosticInfos = response.DiagnosticInfos;
                    // The string table belongs to the whole response and is used for both
                    // per-entry and per-operation diagnostics.
                    var stringTable = response.ResponseHeader.StringTable;

                    // Validate response
                    ClientBase.ValidateResponse(results, currentNodesToUpdate);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToUpdate);

                    // Return combined results
                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        if (StatusCode.IsBad(results[ii].StatusCode))
                        {
                            // The index ii is relative to the current batch, matching this
                            // response's DiagnosticInfos.
                            results[ii].StatusCode = new StatusCode(results[ii].StatusCode, ii, diagnosticInfos, stringTable);
                        }

                        var returnValue = new HistoryDataUpdateResult();
                        returnValue.StatusCode = results[ii].StatusCode;
                        // OperationResults is always a list, which stays empty when the server
                        // sent no per-operation results for this entry.
                        returnValue.OperationResults = new List<StatusCode>();
                        if (results[ii].OperationResults != null)
                        {
                            var operationResults = results[ii].OperationResults;
                            var operationDiagnostics = results[ii].DiagnosticInfos;

                            for (int jj = 0; jj < operationResults.Count; jj++)
                            {
                                if (StatusCode.IsBad(operationResults[jj]))
                                {
                                    // jj indexes this entry's own DiagnosticInfos, not the
                                    // response-level ones. The rebuilt status replaces the value
                                    // in the server's list before it is copied.
                                    operationResults[jj] = new StatusCode(operationResults[jj], jj, operationDiagnostics, stringTable);
                                }

                                returnValue.OperationResults.Add(operationResults[jj]);
                            }
                        }

                        totalResults.Add(returnValue);
                    }

                } while (totalResults.Count != nodesToUpdate.Count);

                return totalResults;
            }
            finally
            {
                // This is logged from finally, so a failed or cancelled update still writes the
                // exit trace.
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= ServiceClient.HistoryUpdateDataAsync");
                }
            }
        }

        /// <summary>
        /// Reads the historical values of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the HistoryRead request.</param>
        /// <param name="nodesToRead">The node identifiers and details for which values are history-read.</param>
        /// <param name="details">The details to configure the operation.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryEventReadResult}"/>.
        /// </returns>
        public static Task<List<HistoryEventReadResult>> HistoryReadEventAsync(
            this IServiceClient client,
            IList<HistoryReadValueId> nodesToRead,
            ReadEventDetails details,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Null settings are passed on and revised by ReviseRequestSettings in the overload.
            return HistoryReadEventAsync(client, nodesToRead, details, null, cancellationToken);
        }

        /// <summary>
        /// Reads the historical values of a set of nodes.
        /// </summary>
        /// <param name="client">The client to process the HistoryRead request.</param>
        /// <param name="nodesToRead">The node identifiers and details for which values are history-read.</param>
        /// <param name="details">The details to configure the operation.</param>
        /// <param name="settings">The settings for the HistoryReadAsync operation.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryEventReadResult}"/>.
        /// </returns>
        public static Task<List<HistoryEventReadResult>> HistoryReadEventAsync(
            this IServiceClient client,
            IList<HistoryReadValueId> nodesToRead,
            ReadEventDetails details,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToRead == null)
            {
                throw new ArgumentNullException(nameof(nodesToRead));
            }

            if (nodesToRead.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToRead));
            }

            // Unlike the continuation point release, event reads have no default details, so null
            // is rejected here.
            if (details == null)
            {
                throw new ArgumentNullException(nameof(details));
            }

            // Event reads are limited by the HistoryReadEvents operation type, not by the data
            // read limit.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryReadEvents);

            return HistoryReadEventAsyncCore(client, nodesToRead, details, settings, cancellationToken);
        }

        private static async Task<List<HistoryEventReadResult>> HistoryReadEventAsyncCore(
            IServiceClient client,
            IList<HistoryReadValueId> nodesToRead,
            ReadEventDetails details,
            RequestSettings settings,
            CancellationToken cancellationToken)
        {
            // The count is traced before the try block, so only the exit trace is guaranteed by
            // finally.
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> ServiceClient.HistoryReadEventAsync(Count={0}, ClientId={1})",
                    nodesToRead?.Count ?? 0,
                    client.ClientId);
            }

            try
            {
                // Results from all batches are appended in input order, so the capacity is the
                // full node count.
                var totalResults = new List<HistoryEventReadResult>(nodesToRead.Count);
                var currentNodesToRead = new HistoryReadValueIdCollection();
                int nodeIndex = 0;
                // The loop ends once one event result exists per input node, relying on each
                // response matching its batch size.
                do
                {
                    currentNodesToRead.Clear();
                    while (nodeIndex < nodesToRead.Count)
                    {
                        // A limit of 0 sends all nodes at once. Otherwise each batch holds at most
                        // MaxOperationsPerRequest nodes.
                        if (settings.MaxOperationsPerRequest != 0 &&
                            settings.MaxOperationsPerRequest <= currentNodesToRead.Count)
                        {
                            break;
                        }
                        currentNodesToRead.Add(nodesToRead[nodeIndex]);
                        nodeIndex++;
                    }

                    if (TraceClientModuleInfo.IncludeData)
                    {
                        TraceClientModuleInfo.Data("-- Read event history of {0} methods [{1} - {2}]",
                            currentNodesToRead.Count,
                            nodeIndex - currentNodesToRead.Count,
                            nodeIndex - 1);
                    }

                    // Event reads always ask for both timestamps and never release continuation
                    // points. A returned continuation point is passed back to the caller in each
                    // result.
                    var request = new HistoryReadRequest
                    {
                        RequestHeader = GetRequestHeader(settings),
                        NodesToRead = currentNodesToRead,
                        TimestampsToReturn = TimestampsToReturn.Both,
                        ReleaseContinuationPoints = false,
                        HistoryReadDetails = new ExtensionObject(details),
                    };

                    var response = (HistoryReadResponse)await client.RequestAsync(request, cancellationToken).ConfigureAwait(false);
                    var results = response.Results;
                    var diagnosticInfos = response.DiagnosticInfos;
                    var stringTable = response.ResponseHeader.StringTable;

                    // Validate response
                    ClientBase.ValidateResponse(results, currentNodesToRead);
                    ClientBase.ValidateDiagnosticInfos(diagnosticInfos, currentNodesToRead);

                    // Return combined results
                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        if (StatusCode.IsBad(results[ii].StatusCode))
                        {
                            // The index ii is batch-relative, matching the current response's
                            // diagnostics and string table.
                            results[ii].StatusCode = new StatusCode(results[ii].StatusCode, ii, diagnosticInfos, stringTable);
                        }

                        var historyEvent = new HistoryEventReadResult
                        {
                            StatusCode = results[ii].StatusCode,
                            ContinuationPoint = results[ii].ContinuationPoint
                        };

                        if (results[ii].HistoryData != null)
                        {
                            // Events stays unset when the body is missing or is not a
                            // HistoryEvent, while the status and continuation point are still
                            // reported.
                            var events = results[ii].HistoryData.Body as HistoryEvent;

                            if (events != null)
                            {
                                historyEvent.Events = events.Events;
                            }
                        }

                        totalResults.Add(historyEvent);
                    }

                } while (totalResults.Count != nodesToRead.Count);

                return totalResults;
            }
            finally
            {
                // This runs in finally, so the exit trace appears even if the request throws.
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= ServiceClient.HistoryReadEventAsync");
                }
            }
        }

        /// <summary>
        /// Modifies historical Events.
        /// </summary>
        /// <param name="client">The client to process the NodeManagement request.</param>
        /// <param name="nodesToUpdate">The nodes.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataUpdateResult}"/>.
        /// </returns>
        public static Task<List<HistoryEventUpdateResult>> HistoryUpdateEventAsync(
            this IServiceClient client,
            IList<UpdateEventDetails> nodesToUpdate,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToUpdate == null)
            {
                throw new ArgumentNullException(nameof(nodesToUpdate));
            }

            if (nodesToUpdate.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToUpdate));
            }

            // Event updates are counted against the HistoryUpdateEvents limit.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryUpdateEvents);

            // Each event update is wrapped in an ExtensionObject, so updates and deletes can be
            // sent through the same core routine.
            return HistoryUpdateEventAsyncCore(
                client,
                nodesToUpdate.Select(n => new ExtensionObject(n)).ToList(),
                settings,
                cancellationToken);
        }

        /// <summary>
        /// Delete historical Events.
        /// </summary>
        /// <param name="client">The client to process the NodeManagement request.</param>
        /// <param name="nodesToDelete">The nodes.</param>
        /// <param name="cancellationToken">The cancellation token to cancel an ongoing task.</param>
        /// <returns>
        /// Returns <see cref="List{HistoryDataUpdateResult}"/>.
        /// </returns>
        public static Task<List<HistoryEventUpdateResult>> HistoryDeleteEventAsync(
            this IServiceClient client,
            IList<DeleteEventDetails> nodesToDelete,
            RequestSettings settings,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (nodesToDelete == null)
            {
                throw new ArgumentNullException(nameof(nodesToDelete));
            }

            if (nodesToDelete.Count == 0)
            {
                throw new ArgumentException(EmptyOperationListMessage, nameof(nodesToDelete));
            }

            // Event deletes share the HistoryUpdateEvents limit with event updates.
            settings = client.ReviseRequestSettings(settings, OperationLimits.OperationType.HistoryUpdateEvents);

            return HistoryUpdateEventAsyncCore(
                client,
                nodesToDelete.Select(n => new ExtensionObject(n)).ToList(),
                settings,
                cancellationToken);
        }
    }
}
