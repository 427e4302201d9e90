using System;
using System.Security.Cryptography;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Implements the PubSub-Aes256-CTR security policy.
    /// </summary>
    public class Aes256CtrSecurityKey : AesCtrSecurityKey
    {

        /// <summary>
        /// The SecurityPolicyUri of this security policy.
        /// </summary>
        public override string SecurityPolicyUri => "http://opcfoundation.org/UA/SecurityPolicy#PubSub-Aes256-CTR";

        /// <summary>
        /// The SignatureLength used for Signing and Encryption.
        /// </summary>
        public override int SignatureLength => 32;


        /// <summary>
        /// Create a policy.
        /// </summary>
        /// <param name="securityTokenId">The security token id 'x'.</param>
        /// <param name="validFrom">The starting time of this key/securitytoken (from GSM response).</param>
        /// <param name="validTo">The exiring time of this key/securitytoken (from GSM response).</param>
        /// <param name="unplannedKeyExchangeDate">The date the unplanned key exchange starts.
        /// Only relevant on the Keyserver, null otherwise.</param>
        /// <param name="key">The security key.</param>
        public Aes256CtrSecurityKey(uint securityTokenId, DateTime validFrom, DateTime validTo,
            DateTime? unplannedKeyExchangeDate, byte[] key)
            : base(securityTokenId, validFrom, validTo, unplannedKeyExchangeDate, key, 32, 32)
        {
        }
    }

}
