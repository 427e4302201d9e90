/*
 * Declares one asynchronous call of a method node, which takes input values with their names and
 * yields a CallMethodResult.
 */
#region Using Directives

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    public interface IMethodDispatcher
    {
        /// <summary>
        /// The token defaults to none, so callers may leave it out.
        /// </summary>
        Task<CallMethodResult> InvokeAsync(
            ExpandedNodeId methodToCall,
            List<Variant> inputArguments,
            IList<string> inputArgumentNames,
            CancellationToken cancellationToken = default);
    }
}
