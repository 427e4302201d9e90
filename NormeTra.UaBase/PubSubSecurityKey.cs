using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Abstract base class for a security key used by PubSub SKS.
    /// </summary>
    public abstract class PubSubSecurityKey
    {
        /// <summary>
        /// The secret key data (depending on security policy).
        /// </summary>
        public abstract byte[] KeyData { get; }

        /// <summary>
        /// The SignatureLength used for Signing and Encryption (depending on security policy).
        /// </summary>
        public abstract int SignatureLength { get; }

        /// <summary>
        /// The security policy uri the key belongs to (depending on security policy).
        /// </summary>
        public abstract string SecurityPolicyUri { get; }



        /// <summary>
        /// Calculates the message nonce using the specified message sequence number and the existing key nonce.
        /// </summary>
        /// <param name="sequenceNumber">The sequence number of the message.</param>
        /// <returns>The calculated message nonce.</returns>
        public abstract byte[] GetMessageNonce(uint sequenceNumber);

        /// <summary>
        /// Decrypts the encrypted data.
        /// </summary>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <param name="messageNonce">The message nonce.</param>
        public abstract void Decrypt(ArraySegment<byte> encryptedData, ArraySegment<byte> messageNonce);

        /// <summary>
        /// Verifies the signed data.
        /// </summary>
        /// <param name="signedData">The signed data.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>True if the signature is valid.</returns>
        public abstract bool Verify(ArraySegment<byte> signedData, ArraySegment<byte> signature);

        /// <summary>
        /// Encrypts the specified data to encrypt.
        /// </summary>
        /// <param name="dataToEncrypt">The data to encrypt.</param>
        /// <param name="messageNonce"></param>
        public abstract void Encrypt(ArraySegment<byte> dataToEncrypt, ArraySegment<byte> messageNonce);

        /// <summary>
        /// Signs the data.
        /// </summary>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="signature">The signature.</param>
        public abstract void Sign(ArraySegment<byte> dataToSign, ArraySegment<byte> signature);

        /// <summary>
        /// SecurityToken id, as specified by SKS.
        /// </summary>
        public uint SecurityTokenId { get; }
        /// <summary>
        /// End time as reported by SKS.
        /// </summary>
        public DateTime ValidTo { get; }

        /// <summary>
        /// Start time as reported by SKS.
        /// </summary>
        public DateTime ValidFrom { get; }


        /// <summary>
        /// The date the unplanned key exchange starts.
        /// Only relevant on the Keyserver, null otherwise.
        /// </summary>
        public DateTime? UnplannedKeyExchangeDate { get; }


        /// <summary>
        /// Duration of the key (from ValidFrom until ValidTo).
        /// </summary>
        public TimeSpan LifeTime => ValidTo - ValidFrom;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        protected PubSubSecurityKey(uint securityTokenId, DateTime validFrom, DateTime validTo, DateTime? unplannedKeyExchangeDate = null)
        {
            // Nothing checks that validFrom precedes validTo. LifeTime is their difference: 10:00
            // to 11:30 gives 1.5 hours, and reversed values give a negative span.
            SecurityTokenId = securityTokenId;
            ValidFrom = validFrom;
            ValidTo = validTo;
            // Defaults to null when the caller omits it.
            UnplannedKeyExchangeDate = unplannedKeyExchangeDate;
        }


        /// <summary>
        /// Specifies is padding is required.
        /// </summary>
        /// <returns>True if padding is required.</returns>
        public virtual bool RequiresPadding => false;

        /// <summary>
        /// Specifies how many bytes of padding size are required.
        /// </summary>
        /// <param name="payloadSize">The size of the data not including the padding.</param>
        /// <returns>The number of bytes.</returns>
        public virtual int GetPaddingSize(int payloadSize)
        {
            // The base adds no padding, which matches RequiresPadding returning false. An override
            // of one of the three padding members has to keep the others consistent.
            return 0;
        }

        /// <summary>
        /// Specifies how many bytes of the message need to be substracted from the total buffer size.
        /// </summary>
        /// <param name="bufferSize">The total buffer size including padding data.</param>
        /// <returns>The size of the decrypted data.</returns>
        public virtual int SubstractPaddingSize(int bufferSize)
        {
            // With no padding the whole buffer is payload: a 100-byte payload gets 0 padding bytes
            // and comes back as 100 here. The result is the remaining data size, not the number of
            // bytes removed.
            return bufferSize;
        }
    }
}
