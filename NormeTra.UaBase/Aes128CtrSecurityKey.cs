namespace NormeTra.UaBase
{
    /// <summary>
    /// A security key for a AES128 based security policy.
    /// </summary>
    public class Aes128CtrSecurityKey : AesCtrSecurityKey
    {
        /// <summary>
        /// Gets AES 128 CTR security policy URI
        /// </summary>
        public override string SecurityPolicyUri => "http://opcfoundation.org/UA/SecurityPolicy#PubSub-Aes128-CTR";

        /// <summary>
        /// 256 bits (32 bytes)
        /// </summary>
        public override int SignatureLength => 32;

        /// <summary>
        /// Constructs Aes128CtrSecurityPolicy instance
        /// </summary>
        /// <param name="securityTokenId">The security token identifier.</param>
        /// <param name="validFrom">The start time when the key is valid.</param>
        /// <param name="validTo">The end time when the key is valid.</param>
        /// <param name="unplannedKeyExchangeDate">The time when the security token is replaced.</param>
        /// <param name="key">Key</param>
        public Aes128CtrSecurityKey(
            uint securityTokenId,
            System.DateTime validFrom,
            System.DateTime validTo,
            System.DateTime? unplannedKeyExchangeDate,
            byte[] key)
            : base(securityTokenId, validFrom, validTo, unplannedKeyExchangeDate, key, 32, 16)
        {
        }
    }
}
