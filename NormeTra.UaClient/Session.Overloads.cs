// The shorter Session overloads its callers use and no slice of Session holds,
// each forwarding to the full form with the defaults the siblings use (no transport profile, no retry, default settings).
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public partial class Session
    {
        /// <summary>
        /// Connects to the server at the discovery URL with the default request settings.
        /// </summary>
        public Task ConnectAsync(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect)
        {
            // Passing null for the settings selects the default request settings.
            return ConnectAsync(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, null);
        }

        /// <summary>
        /// Connects to the server at the discovery URL (no retry of the initial connect).
        /// </summary>
        public Task ConnectAsync(string discoveryUrl, SecuritySelection securitySelection)
        {
            // No transport profile is given and the initial connect is not retried.
            return ConnectAsync(discoveryUrl, securitySelection, null, RetryInitialConnect.No, null);
        }

        /// <summary>
        /// Raises the connection status update event for a change without error.
        /// </summary>
        private void RaiseConnectionStatusUpdateEvent(ServerConnectionStatus status)
        {
            // A status change with no error is reported as Good.
            RaiseConnectionStatusUpdateEvent(status, StatusCodes.Good);
        }
    }
}
