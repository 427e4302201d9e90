using System;
using System.Security.Cryptography;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A security key for a AES128-CTR based security policy.
    /// </summary>
    public abstract class AesCtrSecurityKey : PubSubSecurityKey
    {


        /// The random number generator provided
        private readonly RandomNumberGenerator m_random = RandomNumberGenerator.Create();

        /// <summary>
        /// Length of the nonce in a message header
        /// </summary>
        public const int MessageNonceLength = 8;

        /// <summary>
        /// The AES block size 128bits
        /// </summary>
        public const int BlockSize = 16;

        /// <summary>
        /// Returns the keys as byte array.
        /// </summary>
        public override byte[] KeyData { get; }

        /// <summary>
        /// Returns the signing key for messages as byte array.
        /// </summary>
        public byte[] SigningKey { get; }

        /// <summary>
        /// Returns the encrypting key for messages as byte array.
        /// </summary>
        public byte[] EncryptingKey { get; }

        /// <summary>
        /// The prefix of the initializing vector for encrypting / decrypting messages.
        /// </summary>
        public byte[] KeyNonce { get; }


        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="securityTokenId">The security token identifier.</param>
        /// <param name="validFrom">The start time when the key is valid.</param>
        /// <param name="validTo">The end time when the key is valid.</param>
        /// <param name="unplannedKeyExchangeDate">A end time in case security token was replaced due to unplanned exchange.</param>
        /// <param name="key">The key.</param>
        /// <param name="signingKeyLength">Length of the signing key.</param>
        /// <param name="encryptingKeyLength">Length of the encrypting key.</param>
        internal AesCtrSecurityKey(
            uint securityTokenId,
            System.DateTime validFrom,
            System.DateTime validTo,
            System.DateTime? unplannedKeyExchangeDate,
            byte[] key,
            int signingKeyLength,
            int encryptingKeyLength)
            : base(securityTokenId, validFrom, validTo, unplannedKeyExchangeDate)
        {
            // The 4 extra bytes are the key nonce. Example: a 32-byte signing key and a 16-byte
            // encrypting key give 52 bytes: bytes 0-31 signing, 32-47 encrypting, 48-51 nonce.
            int keyLength = signingKeyLength + encryptingKeyLength + 4;

            // A null key makes a fresh random key of the full length. A given key must have
            // exactly that length and is kept as the same array, not copied.
            if (key != null)
            {
                if (key.Length != keyLength)
                {
                    throw new System.ArgumentOutOfRangeException(
                        nameof(key),
                        $"Expected key length of {keyLength} but it is {key.Length}");
                }

                KeyData = key;
            }
            else
            {
                KeyData = new byte[keyLength];
                m_random.GetBytes(KeyData);
            }

            SigningKey = new byte[signingKeyLength];
            System.Buffer.BlockCopy(KeyData, 0, SigningKey, 0, signingKeyLength);

            EncryptingKey = new byte[encryptingKeyLength];
            System.Buffer.BlockCopy(
                KeyData,
                signingKeyLength,
                EncryptingKey,
                0,
                encryptingKeyLength);

            // The key nonce becomes the first 4 bytes of every counter block built in Transform.
            KeyNonce = new byte[4];
            System.Buffer.BlockCopy(
                KeyData,
                signingKeyLength + encryptingKeyLength,
                KeyNonce,
                0,
                4);
        }

        /// <summary>
        /// Returns the next nonce to use when encrypting a message holding the sequence number.
        /// </summary>
        /// <param name="sequenceNumber">Monotonically increasing sequence number of the message.</param>
        public override byte[] GetMessageNonce(uint sequenceNumber)
        {
            // Layout: 4 random bytes, then the sequence number little-endian. Example: 0x01020304
            // gives bytes 4-7 = 04 03 02 01.
            byte[] nonce = new byte[MessageNonceLength];

            // generate 4 random bytes.
            m_random.GetBytes(nonce, 0, 4);

            // write sequence number.
            nonce[4] = (byte)(sequenceNumber & 0x000000FF);
            nonce[5] = (byte)((sequenceNumber & 0x0000FF00) >> 8);
            nonce[6] = (byte)((sequenceNumber & 0x00FF0000) >> 16);
            nonce[7] = (byte)((sequenceNumber & 0xFF000000) >> 24);

            return nonce;
        }

        /// <summary>
        /// Encrypts the section of the buffer in place.
        /// </summary>
        /// <param name="buffer">The buffer to encrypt.</param>
        /// <param name="messageNonce">The nonce used when encrypting the message.</param>
        public override void Encrypt(System.ArraySegment<byte> buffer, System.ArraySegment<byte> messageNonce)
            => Transform(buffer, messageNonce);

        /// <summary>
        /// Decrypts the section of the buffer in place.
        /// </summary>
        /// <param name="buffer">The buffer to decrypt.</param>
        /// <param name="messageNonce">The nonce used when decrypting the message / chunk.</param>
        public override void Decrypt(System.ArraySegment<byte> buffer, System.ArraySegment<byte> messageNonce)
            => Transform(buffer, messageNonce);

        /// <summary>
        /// Encrypt and Decrypt share this method because both XOR the data with the same key
        /// stream, so applying it twice restores the input. The messageNonce segment must hold at
        /// least 8 bytes from its offset.
        /// </summary>
        private void Transform(System.ArraySegment<byte> data, System.ArraySegment<byte> messageNonce)
        {
            byte[] buffer = data.Array;
            int count = data.Count;
            int position = data.Offset;

            using (Aes aes = Aes.Create())
            {
                // The counter block is the key nonce (4 bytes), then the message nonce (8 bytes),
                // then a 4-byte big-endian block counter that starts at 1.
                byte[] iv = new byte[BlockSize];
                System.Buffer.BlockCopy(KeyNonce, 0, iv, 0, 4);
                System.Buffer.BlockCopy(messageNonce.Array, messageNonce.Offset, iv, 4, 8);

                iv[15] = 1; // start offset

                aes.Key = EncryptingKey;
                aes.IV = new byte[BlockSize];
                // ECB without padding on one 16-byte block yields the plain AES encryption of the
                // counter block. ECB does not use the zero IV.
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;

                byte[] encryptedIV = new byte[BlockSize];
                var cryptoTransform = aes.CreateEncryptor(aes.Key, aes.IV);

                // The counter block is encrypted in ECB mode once per 16 byte block of data and the result
                // is XORed with the data; the counter in the last 4 bytes is incremented after each block.

                for (int ii = 0; ii < count; ii += BlockSize)
                {
                    //Encrypt exactly one block only
                    cryptoTransform.TransformBlock(iv, 0, iv.Length, encryptedIV, 0);
                    // Increments bytes 12-15 as a big-endian number, carrying leftwards; for
                    // example 00 00 00 FF becomes 00 00 01 00. The carry stops at byte 12, so the
                    // two nonces are never changed.
                    for (int i = iv.Length - 1; i >= iv.Length - 4; i--)
                    {
                        if (++iv[i] != 0)
                            break;
                    }

                    // The last block may be partial: only count - ii bytes are XORed, so no
                    // padding is needed and the length is unchanged.
                    for (int jj = 0; jj < BlockSize && ii + jj < count; jj++)
                    {
                        int p = position + ii + jj;
                        buffer[p] = (byte)(buffer[p] ^ encryptedIV[jj]);
                    }
                }
            }
        }

        /// <summary>
        /// Generate a signature for the buffer using the signing key.
        /// </summary>
        /// <param name="buffer">The buffer containing the message.</param>
        /// <param name="signatureBuffer">The buffer where the signature should be co.</param>
        public override void Sign(System.ArraySegment<byte> buffer, System.ArraySegment<byte> signatureBuffer)
            => HMACSHA256.HashData(SigningKey, buffer, signatureBuffer);

        /// <summary>
        /// Verifies that the buffer was signed with the signing key.
        /// </summary>
        /// <param name="buffer">The buffer containing the message.</param>
        /// <param name="signatureBuffer">The buffer where the signature should be co.</param>
        public override bool Verify(System.ArraySegment<byte> buffer, System.ArraySegment<byte> signatureBuffer)
        {
            // FixedTimeEquals takes the same time wherever the bytes differ and returns false when
            // the lengths differ, so a signature segment of other than 32 bytes never verifies.
            return CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(SigningKey, buffer), signatureBuffer);
        }
    }
}
