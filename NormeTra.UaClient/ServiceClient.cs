#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Versioning;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Threading.Tasks.Sources;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides helper methods to call OPC UA Services.
    /// </summary>
    public static partial class ServiceClient
    {
        #region HistoryDeleteAtTime methods

        /// <summary>
        /// Synchronously deletes data at the specified timestamps for history nodes.
        /// </summary>
        public static List<HistoryDataUpdateResult> HistoryDeleteAtTime(this IServiceClient client,IList<DeleteAtTimeDetails> nodesToDelete)
        {
            // Blocks the calling thread until the async call completes. GetAwaiter().GetResult()
            // rethrows the original exception rather than an AggregateException. Passing null
            // settings makes GetRequestHeader yield a null header, and the default token means the
            // call cannot be cancelled from here.
            return client.HistoryDeleteAtTimeAsync(nodesToDelete, null, default(CancellationToken)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronously deletes data at the specified timestamps for history nodes.
        /// </summary>
        public static List<HistoryDataUpdateResult> HistoryDeleteAtTime(this IServiceClient client,IList<DeleteAtTimeDetails> nodesToDelete, RequestSettings settings)
        {
            // Same blocking wait as the overload without settings, but the caller's settings reach
            // the request header. A null settings value behaves exactly like the shorter overload.
            return client.HistoryDeleteAtTimeAsync(nodesToDelete, settings, default(CancellationToken)).GetAwaiter().GetResult();
        }
        
        #endregion

        #region HistoryReadEvent methods

        /// <summary>
        /// Synchronously reads event data and/or event annotations stored in a history database.
        /// </summary>
        public static List<HistoryEventReadResult> HistoryReadEvent(this IServiceClient client,IList<HistoryReadValueId> nodesToRead, ReadEventDetails details)
        {
            // The cast binds the null to the RequestSettings parameter. A bare null literal could
            // be ambiguous if another overload takes a different reference type in that position.
            return client.HistoryReadEventAsync(nodesToRead, details, (RequestSettings)null, default(CancellationToken)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronously reads event data and/or event annotations stored in a history database.
        /// </summary>
        public static List<HistoryEventReadResult> HistoryReadEvent(this IServiceClient client,IList<HistoryReadValueId> nodesToRead, ReadEventDetails details, RequestSettings settings)
        {
            // Blocks until the event read completes, and any exception surfaces unwrapped. No
            // cancellation is possible because the token is the default.
            return client.HistoryReadEventAsync(nodesToRead, details, settings, default(CancellationToken)).GetAwaiter().GetResult();
        }
        
        #endregion
        
        #region HistoryUpdateEvent methods
        
        /// <summary>
        /// Synchronously updates event history.
        /// </summary>
        public static List<HistoryEventUpdateResult> HistoryUpdateEvent(this IServiceClient client,IList<UpdateEventDetails> nodesToUpdate)
        {
            // Null settings yields a null request header through GetRequestHeader, and the default
            // token cannot be cancelled.
            return client.HistoryUpdateEventAsync(nodesToUpdate, null, default(CancellationToken)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronously updates event history.
        /// </summary>
        public static List<HistoryEventUpdateResult> HistoryUpdateEvent(this IServiceClient client,IList<UpdateEventDetails> nodesToUpdate, RequestSettings settings)
        {
             // Blocks the caller until the update finishes. Exceptions from the async call are
             // rethrown as thrown, not wrapped.
             return client.HistoryUpdateEventAsync(nodesToUpdate, settings, default(CancellationToken)).GetAwaiter().GetResult();
        }
        
        /// <summary>
        /// Synchronously deletes event data and annotations stored in a history database.
        /// </summary>
        public static List<HistoryEventUpdateResult> HistoryDeleteEvent(this IServiceClient client,IList<DeleteEventDetails> nodesToUpdate)
        {
            // Same blocking pattern as HistoryUpdateEvent, but routed to the delete call. Null
            // settings means a null request header.
            return client.HistoryDeleteEventAsync(nodesToUpdate, null, default(CancellationToken)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronously deletes event data and annotations stored in a history database.
        /// </summary>
        public static List<HistoryEventUpdateResult> HistoryDeleteEvent(this IServiceClient client,IList<DeleteEventDetails> nodesToUpdate, RequestSettings settings)
        {
            // Blocks until the delete completes, and the default token rules out cancellation.
            return client.HistoryDeleteEventAsync(nodesToUpdate, settings, default(CancellationToken)).GetAwaiter().GetResult();
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the wire header from client-side settings. Callers receiving the result must
        /// accept null, because no default header is built when settings are absent.
        /// </summary>
        private static RequestHeader GetRequestHeader(RequestSettings settings)
        {
            // Null settings means no header is sent from these values at all. RequestSettings
            // defaults are applied only when an instance is actually passed.
            if (settings == null)
            {
                return null;
            }

            // Both casts to uint are unchecked conversions in an unchecked context. A negative
            // OperationTimeout such as -1 becomes a TimeoutHint of 4294967295 rather than failing.
            return new RequestHeader()
            {
                RequestHandle  = settings.RequestId,
                ReturnDiagnostics = (uint)settings.DiagnosticsMasks,
                TimeoutHint = (uint)settings.OperationTimeout
            };
        }

        #endregion
    }

    /// <summary>
    /// The result of a query.
    /// </summary>
    public class QueryResult
    {
        /// <summary>
        /// Contains the type nodes that match the query filter.
        /// </summary>
        public List<QueryDataSet> QueryDataSets { get; set; } = null;

        /// <summary>
        /// Valid if there are more results and null if no more results remain.
        /// </summary>
        public Byte[] ContinuationPoint { get; set; } = null;

        /// <summary>
        /// The results of validation.
        /// </summary>
        public QueryValidationResult ValidationResult { get; set; } = null;
    }

    /// <summary>
    /// The result of a querynext request.
    /// </summary>
    public class QueryNextResult
    {
        /// <summary>
        /// Contains the type nodes that match the query filter.
        /// </summary>
        public List<QueryDataSet> QueryDataSets { get; set; } = null;

        /// <summary>
        /// Valid if there are more results and null if no more results remain.
        /// </summary>
        public Byte[] ContinuationPoint { get; set; } = null;
    }

    /// <summary>
    /// The settings for a service request.
    /// </summary>
    public class RequestSettings
    {
        #region Constructors

        /// <summary>
        /// Initializes the object with its default values.
        /// </summary>
        public RequestSettings()
        {
            // The value is in milliseconds, so 30000 is a 30 second timeout hint.
            OperationTimeout = 30000;
            // Asks only for symbolic ids and localized text at both service and operation level.
            // Any other diagnostic flags are off unless the caller changes this mask.
            DiagnosticsMasks = DiagnosticsMasks.ServiceSymbolicId | DiagnosticsMasks.ServiceLocalizedText | DiagnosticsMasks.OperationSymbolicId | DiagnosticsMasks.OperationLocalizedText;
            // RequestHandle is copied from this value, so every request built from a default
            // instance carries handle 0.
            RequestId = 0;
            // Defaults to 0. A caller-supplied value replaces this default.
            MaxOperationsPerRequest = 0;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The timeout for the operation (in milliseconds).
        /// </summary>
        public int OperationTimeout { get; set; }

        /// <summary>
        /// The diagnostic masks to use when processing the request.
        /// </summary>
        public DiagnosticsMasks DiagnosticsMasks { get; set; }

        /// <summary>
        /// The identifier to assign to the request.
        /// </summary>
        public uint RequestId { get; set; }

        /// <summary>
        /// The maximum number of operations per request.
        /// </summary>
        public uint MaxOperationsPerRequest { get; set; }
        #endregion
    }

    /// <summary>
    /// Stores the operation limits for the server.
    /// </summary>
    public class OperationLimits
    {
        #region Enumerations

        /// <summary>
        /// The limits associated with various operations.
        /// </summary>
        public enum OperationType
        {
            /// <summary>
            /// The Read operation.
            /// </summary>
            Read,

            /// <summary>
            /// The HistoryRead operation with input-value type HistoryReadRawModifiedDetails or HistoryReadProcessedDetails.
            /// </summary>
            HistoryReadData,

            /// <summary>
            /// The HistoryRead operation with input-value type HistoryReadEventDetails.
            /// </summary>
            HistoryReadEvents,

            /// <summary>
            /// The Write operation.
            /// </summary>
            Write,

            /// <summary>
            /// The HistoryUpdate operation for data history.
            /// </summary>
            HistoryUpdateData,

            /// <summary>
            /// The HistoryUpdate operation for event history.
            /// </summary>
            HistoryUpdateEvents,

            /// <summary>
            /// The Call operation.
            /// </summary>
            CallList,

            /// <summary>
            /// The CreateMonitoredItem operation.
            /// </summary>
            CreateMonitoredItems,

            /// <summary>
            /// The ModifyMonitoredItem operation.
            /// </summary>
            ModifyMonitoredItems,

            /// <summary>
            /// The DeleteMonitoredItems operation.
            /// </summary>            
            DeleteMonitoredItems,

            /// <summary>
            /// The TransferSubscription operation.
            /// </summary>
            TransferSubscriptions,

            /// <summary>
            /// The AddNodes operation.
            /// </summary>
            AddNodes,

            /// <summary>
            /// The AddReferences operation.
            /// </summary>
            AddReferences,

            /// <summary>
            /// The DeleteNodes operation.
            /// </summary>        
            DeleteNodes,

            /// <summary>
            /// The DeleteReferences operation.
            /// </summary>    
            DeleteReferences,

            /// <summary>
            /// The Browse operation.
            /// </summary>
            BrowseList,

            /// <summary>
            /// The TranslateBrowsePathToNodeId operation.
            /// </summary>
            TranslateBrowsePathsToNodeIds,

            /// <summary>
            /// The RegisterNodes operation.
            /// </summary>
            RegisterNodes,

            /// <summary>
            /// The UnregisterNodes operation.
            /// </summary>
            UnregisterNodes
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the object with its default values.
        /// </summary>
        public OperationLimits()
        {
            // Only these two limits are set here. The remaining uint properties keep the type
            // default of 0, so every limit starts at 0 either way.
            MaxArrayLength = 0;
            // Read and array limits start at 0 like all the others, until the caller fills them
            // in.
            MaxNodesPerRead = 0;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The maximum length of an array.
        /// </summary>
        public uint MaxArrayLength { get; set; }
        
        /// <summary>
        /// The maximum number of nodes which can be read in a single request.
        /// </summary>
        public uint MaxNodesPerRead { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be used for a HistoryRead operation to read data history.
        /// </summary>
        public uint MaxNodesPerHistoryReadData { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be used for a HistoryRead operation to read event history.
        /// </summary>
        public uint MaxNodesPerHistoryReadEvents { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be written in a single request.
        /// </summary>
        public uint MaxNodesPerWrite { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be used for a HistoryUpdate to update data history.
        /// </summary>
        public uint MaxNodesPerHistoryUpdateData { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be used for a HistoryUpdate to update event history.
        /// </summary>
        public uint MaxNodesPerHistoryUpdateEvents { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be called in a single request.
        /// </summary>
        public uint MaxNodesPerMethodCall { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be used in a single Browse request.
        /// </summary>
        public uint MaxNodesPerBrowse { get; set; }

        /// <summary>
        /// The maximum number of nodes that can registered in a single request.
        /// </summary>
        public uint MaxNodesPerRegisterNodes { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be translated in a single TranslateBrowsePathsToNodeIds request.
        /// </summary>
        public uint MaxNodesPerTranslateBrowsePathsToNodeIds { get; set; }

        /// <summary>
        /// The maximum number of nodes that can be added or removed in a single request.
        /// </summary>
        public uint MaxNodesPerNodeManagement { get; set; }

        /// <summary>
        /// The maximum number of monitored items that can be created or modified in a single call.
        /// </summary>
        public uint MaxMonitoredItemsPerCall { get; set; }
        #endregion
    }
}
