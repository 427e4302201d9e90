/*
 * Declares a client that sends service requests asynchronously and exposes its namespace URIs,
 * default request settings, default timestamps and client id.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;

using System.Threading;
using System.Threading.Tasks;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    public interface IServiceClient
    {
        IList<string> NamespaceUris { get; }
        RequestSettings DefaultRequestSettings { get; }
        TimestampsToReturn DefaultTimestampToReturn { get; }
        string ClientId { get; }
        Task<IServiceResponse> RequestAsync(IServiceRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// Returns request settings revised for the given operation type.
        /// </summary>
        RequestSettings ReviseRequestSettings(RequestSettings settings, OperationLimits.OperationType serviceType);
    }
}
