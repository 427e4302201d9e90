#region SecuritySelection Class

#region Using Directives

using System.Linq;
using System.Net.Sockets;
using NormeTra.UaBase;
using System.Security.Cryptography.X509Certificates;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Possible options for the security selection
    /// </summary>
    public enum SecuritySelection
    {
        /// <summary>
        /// only consider endpoints with no security (no certificate, no message signing or encryption)
        /// </summary>
        None,
        /// <summary>
        /// Use the strongest available security mode from the server
        /// </summary>
        BestAvailable
    }

    #endregion
}
