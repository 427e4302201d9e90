#pragma warning disable SYSLIB0021
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    #region FinishRequestResult Class
    /// <summary>
    /// Stores the result of the FinishRequest method of the ISecurityNegotiation interface
    /// </summary>
    public class FinishRequestResult
    {
        /// <summary>
        /// The server's certificate.
        /// </summary>
        public ICertificate Certificate { get; set; }

        /// <summary>
        /// The server's probaby encrypted private key.
        /// </summary>
        public byte[] PrivateKey { get; set; }

        /// <summary>
        /// Certificates of all additional issuers needed to resolve the trust chain of the server's certificate.
        /// </summary>
        public ICertificate[] IssuerCertificates { get; set; }
    }
    #endregion
}
