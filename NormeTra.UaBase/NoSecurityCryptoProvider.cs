#region Using Directives

using System;
using System.IO;
using System.Linq;

using System.Text;

using System.Security.Cryptography;

using NormeTra.UaBase;
using UaDataType = System.Type;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A crypto provider that applies no security.
    /// </summary>
    public class NoSecurityCryptoProvider : ICryptoProvider,IDisposable
    {
        #region Constructors, Destructor, Initialization

        /// <summary>
        /// Initializes an instance of a crypto provider without security.
        /// </summary>
        public NoSecurityCryptoProvider(ISecurityProvider provider, CryptoProviderSettings settings)
        {
            // Null arguments are rejected before any member is assigned.
            if (provider == null) throw new ArgumentNullException("provider");
            if (settings == null) throw new ArgumentNullException("settings");

            // Nonces still need real random bytes even when no security is applied. This is the
            // only disposable member.
            m_random = RandomNumberGenerator.Create();

            m_provider = provider;
            m_settings = settings;
            // Zero sizes mean no keys, nonces, IVs or signatures are produced for this policy.
            m_maxAsymmetricKeySize = 0;
            m_minAsymmetricKeySize = 0;
            m_nonceSize = 0;
            m_symmetricInitializationVectorSize = 0;
            m_symmetricSigningKeySize = 0;
            m_symmetricEncryptingKeySize = 0;
            // Set to 1 rather than 0: every length is a multiple of 1, and the value stays
            // non-zero wherever it is used as a divisor.
            m_symmetricBlockSize = 1;

            // Only the None policy is accepted; any other URI fails with
            // BadSecurityPolicyRejected.
            if (m_settings.SecurityProfileUri != SecurityPolicies.None)
            {
                throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Security provider does not support the specified policy.");
            }

        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // The generator is disposed only on the explicit path; repeat calls do
                    // nothing.
                    m_random.Dispose();
                }

                m_disposed = true;
            }
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region ICryptoProvider Members
        /// <summary>
        /// Gets the security provider associated with the crypto provider.
        /// </summary>
        public ISecurityProvider SecurityProvider { get { return m_provider; } }

        /// <summary>
        /// The settings used to create the crypto provider.
        /// </summary>
        public CryptoProviderSettings Settings { get { return m_settings; } }

        /// <summary>
        /// The security profile.
        /// </summary>
        public string SecurityProfileUri { get { return m_settings.SecurityProfileUri; } }

        /// <summary>
        /// The URI for the asymmetric encryption algorithm.
        /// </summary>
        public string AsymmetricEncryptionAlgorithmUri { get { return string.Empty; } }
        /// <summary>
        /// The URI for the asymmetric encryption algorithm.
        /// </summary>
        [Obsolete("AsymmetricEnryptionAlgorithmUri is obsolete, use AsymmetricEncryptionAlgorithmUri instead.")]
        public string AsymmetricEnryptionAlgorithmUri { get { return AsymmetricEncryptionAlgorithmUri; } }

        /// <summary>
        /// The URI for the asymmetric signature algorithm.
        /// </summary>
        public string AsymmetricSignatureAlgorithmUri { get { return string.Empty; } }

        /// <summary>
        /// The maximum key size.
        /// </summary>
        public int MaxAsymmetricKeySize { get { return m_maxAsymmetricKeySize; } }

        /// <summary>
        /// The minimum key size.
        /// </summary>
        public int MinAsymmetricKeySize { get { return m_minAsymmetricKeySize; } }

        /// <summary>
        /// The IV size used for symmetric algorithms.
        /// </summary>
        public int SymmetricInitializationVectorSize { get { return m_symmetricInitializationVectorSize; } }

        /// <summary>
        /// The key size used for symmetric PKI algorithms.
        /// </summary>
        public int SymmetricSigningKeySize { get { return m_symmetricSigningKeySize; } }

        /// <summary>
        /// The key sized used for symmetric encrption algorithms.
        /// </summary>
        public int SymmetricEncryptingKeySize { get { return m_symmetricEncryptingKeySize; } }

        /// <summary>
        /// The block size used for symmetric encryption algorithms.
        /// </summary>
        public int SymmetricBlockSize { get { return m_symmetricBlockSize; } }

        /// <summary>
        /// The preferred size for nonces used in the OpenSecureChannel protocol.
        /// </summary>
        public int SecureChannelNonceLength { get { return m_nonceSize; } }

        /// <summary>
        /// The user data to cache on the connection.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Checks if the opc ua system will accept the certificate for encryption/signing.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <returns>
        /// True if the certificate can be used with the security policy.
        /// </returns>
        public bool IsCertificateAllowed(ICertificate certificate)
        {
            // Every certificate is accepted, including null, because nothing is inspected.
            return true;
        }

        /// <summary>
        /// Returns the size of the plain-text data that can be enciphered by the indicated certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="cipherTextLength">Length of the cipher text.</param>
        /// <returns>
        /// The number of bytes in the plain text.
        /// </returns>
        public int GetAsymmetricPlainTextDataSize(ICertificate certificate, int cipherTextLength)
        {
            // Identity mapping: 100 bytes of cipher text give 100 bytes of plain text.
            return cipherTextLength;
        }

        /// <summary>
        /// Decrypts the buffer using the specified certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="plainText">The plain text.</param>
        public void AsymmetricDecrypt(ICertificate certificate, ArraySegment<byte> cipherText, ArraySegment<byte> plainText)
        {
            // Copies cipherText.Count bytes; plainText.Count is not checked. If the target array
            // lacks room from its offset, BlockCopy throws ArgumentException.
            Buffer.BlockCopy(cipherText.Array, cipherText.Offset, plainText.Array, plainText.Offset, cipherText.Count);
        }

        /// <summary>
        /// Returns the size of the cipher-text data produced from the indicated plaintext.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="plainTextLength">Length of the plain text.</param>
        /// <returns>
        /// The number of bytes in the encrypted version of a plaintext data block.
        /// </returns>
        public int GetAsymmetricEncryptedDataSize(ICertificate certificate, int plainTextLength)
        {
            // No expansion, so the encrypted size equals the plain size, matching the zero padding
            // below.
            return plainTextLength;
        }

        /// <summary>
        /// Return number of bytes in the padding.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="plainTextLength">Length of the plain tect plus the length of secret derived from the remote nonce.</param>
        /// <returns>
        /// The number of bytes in the padding.
        /// </returns>
        public int GetAsymmetricPadding(ICertificate certificate, int plainTextLength)
        {
            return 0;
        }

        /// <summary>
        /// Encrypts the specified plain text using the certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="plainText">The plain text.</param>
        /// <param name="cipherText">The cipher text.</param>
        public void AsymmetricEncrypt(ICertificate certificate, ArraySegment<byte> plainText, ArraySegment<byte> cipherText)
        {
            Buffer.BlockCopy(plainText.Array, plainText.Offset, cipherText.Array, cipherText.Offset, plainText.Count);
        }

        /// <summary>
        /// Returns the size of the signature for the certificate.
        /// </summary>
        /// <param name="signingCertificate">The certificate.</param>
        /// <returns>
        /// The size of the signature.
        /// </returns>
        public int GetAsymmetricSignatureSize(ICertificate signingCertificate)
        {
            // Zero matches AsymmetricSign, which writes nothing into the signature segment.
            return 0;
        }

        /// <summary>
        /// Signs the specified data using the signing certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="signature">The signature.</param>
        public void AsymmetricSign(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
        }

        /// <summary>
        /// Verifies the signature for the data block.
        /// </summary>
        /// <param name="certificate">The certificate containing the public key.</param>
        /// <param name="dataToSign">The data block that has been signed.</param>
        /// <param name="signature">The signature data.</param>
        /// <returns>
        /// True if signature is valid; false if invalid.
        /// </returns>
        public bool AsymmetricVerify(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            // Every signature verifies, including an empty one.
            return true;
        }

        /// <summary>
        /// Uses the seed to generate keys.
        /// </summary>
        /// <param name="seed">The seed.</param>
        /// <param name="secret">The secret.</param>
        /// <param name="lengths">The lengths.</param>
        /// <returns></returns>
        public byte[][] DeriveKeys(byte[] seed, byte[] secret, params int[] lengths)
        {
            // No key derivation exists without security; the obsolete alias below throws the same
            // exception.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Uses the seed to generate keys.
        /// </summary>
        /// <param name="seed">The seed.</param>
        /// <param name="secret">The secret.</param>
        /// <param name="lengths">The lengths.</param>
        /// <returns></returns>
        [Obsolete("DerviveKeys is obsolete, use DeriveKeys instead.")]
        public byte[][] DerviveKeys(byte[] seed, byte[] secret, params int[] lengths)
        {
            return DeriveKeys(seed, secret, lengths);
        }

        /// <summary>
        /// Fills the buffer with random bytes.
        /// </summary>
        /// <param name="buffer">The buffer to fill with random bytes.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The number of bytes to generate.</param>
        public void GetRandomBytes(byte[] buffer, int offset, int count)
        {
            // A new array is allocated for each call. count 0 copies nothing, a negative count
            // throws OverflowException, and a buffer too short from offset makes BlockCopy throw.
            var nonce = new byte[count];
            m_random.GetBytes(nonce);
            Buffer.BlockCopy(nonce, 0, buffer, offset, count);
        }

        /// <summary>
        /// Returns the size of the cipher text produced from the indicated plaintext during symmetric encryption.
        /// </summary>
        /// <param name="plainTextLength">Length of the plain text.</param>
        /// <returns>
        /// The number of bytes in the cipher text.
        /// </returns>
        public int GetSymmetricEncryptedDataSize(int plainTextLength)
        {
            // Identity sizing, consistent with GetSymmetricPadding returning 0.
            return plainTextLength;
        }

        /// <summary>
        /// Return number of bytes in the padding.
        /// </summary>
        /// <param name="plainTextLength">Length of the plain tect plus the length of secret derived from the remote nonce.</param>
        /// <returns>
        /// The number of bytes in the padding.
        /// </returns>
        public int GetSymmetricPadding(int plainTextLength)
        {
            return 0;
        }

        /// <summary>
        /// Returns the size of the plain text data that has resulted from the indicated ciphertext during symmetric encryption.
        /// </summary>
        /// <param name="cipherTextLength">Length of the cipher text.</param>
        /// <returns>
        /// The number of bytes in the plain text packet.
        /// </returns>
        public int GetSymmetricPlainTextDataSize(int cipherTextLength)
        {
            return cipherTextLength;
        }

        /// <summary>
        /// Returns the size of the HMAC signature.
        /// </summary>
        public int GetSymmetricSignatureSize()
        {
            // Zero matches SymmetricSign, which leaves the signature segment untouched.
            return 0;
        }

        /// <summary>
        /// Decrypts the data block.
        /// </summary>
        /// <param name="key">The key to use.</param>
        /// <param name="iv">The initialization vector.</param>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="plainText">The plain text.</param>
        public void SymmetricDecrypt(byte[] key, byte[] iv, ArraySegment<byte> cipherText, ArraySegment<byte> plainText)
        {
            // Plain copy of cipherText.Count bytes; key and iv are ignored and may be null.
            Buffer.BlockCopy(cipherText.Array, cipherText.Offset, plainText.Array, plainText.Offset, cipherText.Count);
        }

        /// <summary>
        /// Encrypts the buffer using the specified key.
        /// </summary>
        /// <param name="key">The key to use.</param>
        /// <param name="iv">The initialization vector.</param>
        /// <param name="plainText">The plain text.</param>
        /// <param name="cipherText">The cipher text.</param>
        public void SymmetricEncrypt(byte[] key, byte[] iv, ArraySegment<byte> plainText, ArraySegment<byte> cipherText)
        {
            // Plain copy of plainText.Count bytes; key and iv are ignored and may be null.
            Buffer.BlockCopy(plainText.Array, plainText.Offset, cipherText.Array, cipherText.Offset, plainText.Count);
        }

        /// <summary>
        /// Signs the specified data using the key.
        /// </summary>
        /// <param name="key">The key to use.</param>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="signature">The signature.</param>
        public void SymmetricSign(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
        }

        /// <summary>
        /// Verifies the signature for the data block.
        /// </summary>
        /// <param name="key">The key the sign with.</param>
        /// <param name="dataToSign">The plain text that has been signed.</param>
        /// <param name="signature">The signature data.</param>
        /// <returns>
        /// True if signature is valid; false if invalid.
        /// </returns>
        public bool SymmetricVerify(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            // Every signature verifies, regardless of key or data.
            return true;
        }

        #endregion

        #region Private Fields
        private readonly ISecurityProvider m_provider;
        private readonly CryptoProviderSettings m_settings;

        private readonly System.Security.Cryptography.RandomNumberGenerator m_random;

        /// <summary>
        /// These are only assigned in the constructor, so the values never change after
        /// construction.
        /// </summary>
        private int m_maxAsymmetricKeySize;
        private int m_minAsymmetricKeySize;
        private int m_nonceSize;
        private int m_symmetricInitializationVectorSize;
        private int m_symmetricSigningKeySize;
        private int m_symmetricEncryptingKeySize;
        private int m_symmetricBlockSize;

        private bool m_disposed;
        #endregion
    }
}
