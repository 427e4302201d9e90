#region Using Directives

using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using RSA = System.Security.Cryptography.RSA;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A cryptographic provider that only supports RSA encryption.
    /// </summary>
    public class DefaultRsaCryptoProvider : ICryptoProvider, IDisposable
    {
        #region Private Enumerations
        /// <summary>
        /// The padding used for RSA encryption.
        /// </summary>
        private enum RsaPaddingMode
        {
            Pkcs1,
            OaepSha1,
            OaepSha256,
        }
        #endregion

        #region Private Fields
        private readonly RandomNumberGenerator m_random;
        private bool m_disposed;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the security provider.
        /// </summary>
        /// <value>The security provider.</value>
        public ISecurityProvider SecurityProvider { get; private set; }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public CryptoProviderSettings Settings { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultRsaCryptoProvider"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="settings">The settings.</param>
        public DefaultRsaCryptoProvider(ISecurityProvider provider, CryptoProviderSettings settings)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            m_random = RandomNumberGenerator.Create();

            SecurityProvider = provider;
            Settings = settings;

            MaxAsymmetricKeySize = 2048;      // max asymmetric key size supported (in bits)
            MinAsymmetricKeySize = 1024;      // min asymmetric key size supported (in bits)

            // The IV and block sizes are both 16 because every policy uses AES, whose block is 16
            // bytes whatever the key size.
            SymmetricInitializationVectorSize = 16;
            SymmetricBlockSize = 16;
            SymmetricSigningKeySize = 32;
            SymmetricEncryptingKeySize = 32;
            SecureChannelNonceLength = 32;

            // OAEP with SHA-1 is the default and applies to Basic256, Aes128_Sha256_RsaOaep and
            // Basic256Sha256; only Basic128Rsa15 and Aes256_Sha256_RsaPss override it.
            PaddingMode = RsaPaddingMode.OaepSha1;

            // An unknown policy throws here, so every instance holds one of these five policies.
            // The later switches rely on this when they send every unmatched policy to the SHA-256
            // branch.
            switch (settings.SecurityProfileUri)
            {
                case SecurityPolicies.Basic128Rsa15:
                    {
                        PaddingMode = RsaPaddingMode.Pkcs1;
                        // Both symmetric keys and the nonce shrink to 16 bytes, so this policy
                        // uses AES-128 with 16-byte signing keys.
                        SymmetricSigningKeySize = 16;
                        SymmetricEncryptingKeySize = 16;
                        SecureChannelNonceLength = 16;
                        AsymmetricEncryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
                        AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                        break;
                    }

                case SecurityPolicies.Basic256:
                    {
                        // Only the signing key changes, to 24 bytes; the encrypting key stays at
                        // the 32-byte default (AES-256).
                        SymmetricSigningKeySize = 24;
                        AsymmetricEncryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep";
                        AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                        break;
                    }

                case SecurityPolicies.Aes128_Sha256_RsaOaep:
                    {
                        MaxAsymmetricKeySize = 4096;
                        MinAsymmetricKeySize = 2048;

                        SymmetricSigningKeySize = 32;
                        // The encrypting key is 16 bytes (AES-128), while the signing key is 32
                        // bytes for HMAC-SHA256.
                        SymmetricEncryptingKeySize = 16;

                        AsymmetricEncryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep";
                        AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                        break;
                    }

                case SecurityPolicies.Basic256Sha256:
                    {
                        MaxAsymmetricKeySize = 4096;
                        MinAsymmetricKeySize = 2048;

                        AsymmetricEncryptionAlgorithmUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep";
                        AsymmetricSignatureAlgorithmUri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                        break;
                    }

                case SecurityPolicies.Aes256_Sha256_RsaPss:
                    {
                        PaddingMode = RsaPaddingMode.OaepSha256;
                        MaxAsymmetricKeySize = 4096;
                        MinAsymmetricKeySize = 2048;
                        AsymmetricEncryptionAlgorithmUri = "http://opcfoundation.org/UA/security/rsa-oaep-sha2-256";
                        AsymmetricSignatureAlgorithmUri = "http://opcfoundation.org/UA/security/rsa-pss-sha2-256";
                        break;
                    }

                default:
                    {
                        throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Security provider does not support the specified policy.");
                    }
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless; the generator is released only once.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // The random generator is the only resource this class owns.
                    m_random.Dispose();
                }

                m_disposed = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region ICryptoProvider Members
        /// <summary>
        /// Gets the name of the security profile.
        /// </summary>
        /// <value>The name of the security profile.</value>
        public string SecurityProfileUri => Settings.SecurityProfileUri;

        /// <summary>
        /// Gets the asymmetric encryption algorithm URI.
        /// </summary>
        /// <value>The asymmetric encryption algorithm URI.</value>
        public string AsymmetricEncryptionAlgorithmUri { get; private set; }

        /// <summary>
        /// Gets the asymmetric encryption algorithm URI.
        /// </summary>
        /// <value>The asymmetric encryption algorithm URI.</value>
        [Obsolete("AsymmetricEnryptionAlgorithmUri is obsolete, use AsymmetricEncryptionAlgorithmUri instead.")]
        public string AsymmetricEnryptionAlgorithmUri => AsymmetricEncryptionAlgorithmUri;

        /// <summary>
        /// Gets the asymmetric signature algorithm URI.
        /// </summary>
        /// <value>The asymmetric signature algorithm URI.</value>
        public string AsymmetricSignatureAlgorithmUri { get; private set; }

        /// <summary>
        /// Gets the maximum size of an asymmetric key.
        /// </summary>
        /// <value>The maximum size of the asymmetric key.</value>
        public int MaxAsymmetricKeySize { get; private set; }

        /// <summary>
        /// Gets the minimum size of an asymmetric key.
        /// </summary>
        /// <value>The minimum size of the asymmetric key.</value>
        public int MinAsymmetricKeySize { get; private set; }

        /// <summary>
        /// Gets the size of a symmetric signing key.
        /// </summary>
        /// <value>The size of the symmetric signing key.</value>
        public int SymmetricSigningKeySize { get; private set; }

        /// <summary>
        /// Gets the size of a symmetric encrypting key.
        /// </summary>
        /// <value>The size of the symmetric encrypting key.</value>
        public int SymmetricEncryptingKeySize { get; private set; }

        /// <summary>
        /// Gets the size of a symmetric initialization vector.
        /// </summary>
        /// <value>The size of the symmetric initialization vector.</value>
        public int SymmetricInitializationVectorSize { get; private set; }

        /// <summary>
        /// Gets the size of a symmetric block.
        /// </summary>
        /// <value>The size of the symmetric block.</value>
        public int SymmetricBlockSize { get; private set; }

        /// <summary>
        /// Gets the length of a secure channel nonce.
        /// </summary>
        /// <value>The length of the secure channel nonce.</value>
        public int SecureChannelNonceLength { get; private set; }

        /// <summary>
        /// Gets or sets the padding mode.
        /// </summary>
        /// <value>The padding mode.</value>
        private RsaPaddingMode PaddingMode { get; set; }

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        /// <value>The user data.</value>
        public object UserData { get; set; }

        /// <summary>
        /// Determines whether [is certificate allowed] [the specified certificate].
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <returns>
        /// <c>true</c> if [is certificate allowed] [the specified certificate]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCertificateAllowed(ICertificate certificate)
        {
            // check if certificate exists.
            if (certificate == null)
            {
                return false;
            }

            // check if using a supported algorithm.
            if (!(certificate.PublicKey is RSA))
            {
                return false;
            }

            // check the key size.
            int keySize = PlatformUtils.GetPublicKeySize(certificate);

            // Both bounds are inclusive: a 2048-bit key passes under Basic256 (1024 to 2048) and
            // under Basic256Sha256 (2048 to 4096).
            if (keySize < MinAsymmetricKeySize || keySize > MaxAsymmetricKeySize)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the maximum size of a plain text block that can be supported by asymmetric decryption given a cipher text.
        /// </summary>
        /// <param name="certificate">The certificate that holds the public key used for the encryption.</param>
        /// <param name="cipherTextLength">Length of the cipher text.</param>
        /// <returns>The maximum length of the plain text.</returns>
        public int GetAsymmetricPlainTextDataSize(ICertificate certificate, int cipherTextLength)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            RSA rsa = certificate.PublicKey as RSA;

            if (rsa == null)
            {
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, "No public key for certificate.");
            }

            var keySize = rsa.KeySize / 8;

            var plainTextBlockSize = GetPlainTextBlockSize(certificate, PaddingMode);

            // Each whole key-sized cipher block yields at most one plain block. With a 2048-bit
            // key under OaepSha1, 768 cipher bytes give 768 / 256 = 3 blocks, so 3 * 214 = 642
            // bytes. A trailing partial block is dropped by the integer division.
            return (cipherTextLength / keySize) * plainTextBlockSize;
        }

        /// <summary>
        /// Decrypts the cipher text using the private key.
        /// </summary>
        /// <param name="certificate">The certificate that holds the public key used for the encryption.</param>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="plainText">The plain text.</param>
        public void AsymmetricDecrypt(ICertificate certificate, ArraySegment<byte> cipherText, ArraySegment<byte> plainText)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            RSA rsa = certificate.InternalCertificate.GetRSAPrivateKey();

            if (rsa == null)
            {
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, "No private key for certificate.");
            }

            // Both the cipher text and the loop stride are measured in whole modulus-sized blocks,
            // for example 256 bytes for a 2048-bit key.
            var keySize = rsa.KeySize / 8;
            var plainTextBlockSize = GetPlainTextBlockSize(certificate, PaddingMode);

            // A partial trailing block cannot be decrypted, so the whole input is rejected before
            // any output is written.
            if (cipherText.Count % keySize != 0)
            {
                throw new StatusException(StatusCodes.BadInvalidArgument, "Input buffer needs to be a multiple of the key size.");
            }

            // decrypt one block at a time.
            MemoryStream ostrm = new MemoryStream(plainText.Array, plainText.Offset, plainText.Count, true);
            // The stream writes into the caller's plain-text segment and cannot grow past its
            // Count.
            using (ostrm)
            {
                byte[] input = new byte[keySize];
                Exception passError = null;

                // Every block is attempted even after one fails, so the output always receives one
                // entry per cipher block.
                for (int ii = cipherText.Offset; ii < cipherText.Offset + cipherText.Count; ii += keySize)
                {
                    byte[] output = null;
                    try
                    {
                        // The input array is reused for every block; each copy overwrites it
                        // completely because the length is a multiple of keySize.
                        Buffer.BlockCopy(cipherText.Array, ii, input, 0, input.Length);

                        switch (PaddingMode)
                        {
                            case RsaPaddingMode.Pkcs1:
                                output = rsa.Decrypt(input, RSAEncryptionPadding.Pkcs1);
                                break;

                            case RsaPaddingMode.OaepSha1:
                                output = rsa.Decrypt(input, RSAEncryptionPadding.OaepSHA1);
                                break;

                            case RsaPaddingMode.OaepSha256:
                                output = rsa.Decrypt(input, RSAEncryptionPadding.OaepSHA256);
                                break;

                            default:
                                break;
                        }

                        // make sure result fits in the buffer.
                        if (output != null && ostrm.Position + output.Length > ostrm.Capacity)
                        {
                            // Position and Capacity here are relative to plainText.Offset. Writing
                            // past Capacity on this fixed stream would fail, so the overflow is
                            // reported as a status instead.
                            throw new StatusException(StatusCodes.BadInvalidArgument, "Output buffer is too small.");
                        }
                    }
                    catch (Exception e)
                    {
                        // remember the first error that occurred.
                        if (passError == null)
                        {
                            // Later failures are ignored; only the first one is reported to the
                            // caller.
                            passError = e;
                        }

                        // return a block of 0s if the decrypt fails.
                        output = new byte[plainTextBlockSize];
                    }

                    finally
                    {
                        // On success this writes the decrypted bytes, which may be shorter than
                        // plainTextBlockSize for the last block. On failure it writes a block of
                        // zeros, so positions of later blocks stay the same.
                        ostrm.Write(output, 0, output.Length);
                    }
                }

                // throw the error raised on the first failing block.
                if (passError != null)
                {
                    // This is raised only after all blocks have been processed, so the output
                    // buffer may already hold partial results.
                    throw passError;
                }
            }
        }

        /// <summary>
        /// Gets the maximum size of a cipher text block that can be supported using asymmetric encryption given a plain text.
        /// </summary>
        /// <param name="certificate">The certificate that holds the public key used for the encryption.</param>
        /// <param name="plainTextLength">Length of the plain text.</param>
        /// <returns>The maximum length of the cipher text.</returns>
        public int GetAsymmetricEncryptedDataSize(ICertificate certificate, int plainTextLength)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            RSA rsa = certificate.InternalCertificate.GetRSAPublicKey();

            if (rsa == null)
            {
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, "No public key for certificate.");
            }

            var plainTextBlockSize = GetPlainTextBlockSize(certificate, PaddingMode);

            // The block count is rounded up, because a short final block still costs a full
            // key-sized cipher block. With a 2048-bit key under OaepSha1, 500 plain bytes need 500
            // / 214 = 2 blocks plus 1 for the remainder, so 3 * 256 = 768 bytes.
            var keySize = rsa.KeySize / 8;

            // calculate the number of blocks per chunk.
            return ((plainTextLength / plainTextBlockSize) + (plainTextLength % plainTextBlockSize != 0 ? 1 : 0)) * keySize;
        }

        /// <summary>
        /// Gets the number of padding bytes is added to a plain text block before it is encrypted.
        /// </summary>
        /// <param name="certificate">The certificate that holds the public key used for the encryption.</param>
        /// <param name="plainTextLength">Length of the plain text.</param>
        /// <returns>
        /// The number of padding bytes.
        /// </returns>
        public int GetAsymmetricPadding(ICertificate certificate, int plainTextLength)
        {
            var plainTextBlockSize = GetPlainTextBlockSize(certificate, PaddingMode);

            int remainder = plainTextLength % plainTextBlockSize;

            if (remainder > 0)
            {
                // Example: 500 plain bytes with 214-byte blocks leave a remainder of 72, so 214 -
                // 72 = 142 bytes would fill the last block. An exact multiple returns 0.
                return plainTextBlockSize - remainder;
            }

            return 0;
        }

        /// <summary>
        /// Encrypts the plain text using the public key associated with the certificate.
        /// </summary>
        /// <param name="certificate">The certificate that holds the public key used for the encryption.</param>
        /// <param name="plainText">The plain text.</param>
        /// <param name="cipherText">The cipher text.</param>
        public void AsymmetricEncrypt(ICertificate certificate, ArraySegment<byte> plainText, ArraySegment<byte> cipherText)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            RSA rsa = certificate.InternalCertificate.GetRSAPublicKey();

            if (rsa == null)
            {
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, "No public key for certificate.");
            }

            var plainTextBlockSize = GetPlainTextBlockSize(certificate, PaddingMode);
            var keySize = rsa.KeySize / 8;

            // This is the same round-up block count as GetAsymmetricEncryptedDataSize, compared
            // with the number of whole key-sized blocks the output segment can hold.
            if ((plainText.Count / plainTextBlockSize) + (plainText.Count % plainTextBlockSize != 0 ? 1 : 0) > cipherText.Count / keySize)
            {
                throw new StatusException(StatusCodes.BadInvalidArgument, "Output buffer is too small. Needs be {0} bytes.", (plainText.Count / plainTextBlockSize) * keySize);
            }

            // encrypt one block at a time.
            MemoryStream ostrm = new MemoryStream(cipherText.Array, cipherText.Offset, cipherText.Count, true);
            using (ostrm)
            {
                byte[] input = new byte[plainTextBlockSize];
                // Each plain block becomes exactly one key-sized cipher block, so the output
                // advances by keySize per iteration while the input advances by
                // plainTextBlockSize.
                for (int ii = plainText.Offset; ii < plainText.Offset + plainText.Count; ii += plainTextBlockSize)
                {
                    // must pad the last block.
                    if (plainText.Offset + plainText.Count - ii < plainTextBlockSize)
                    {
                        // Only the final block can be shorter than a full block. A smaller array
                        // is allocated so that just the remaining bytes are encrypted, rather than
                        // stale bytes left from the previous block.
                        input = new byte[(plainText.Offset + plainText.Count) - ii];
                    }

                    Buffer.BlockCopy(plainText.Array, ii, input, 0, input.Length);

                    byte[] output = null;

                    switch (PaddingMode)
                    {
                        case RsaPaddingMode.Pkcs1:
                            output = rsa.Encrypt(input, RSAEncryptionPadding.Pkcs1);
                            break;

                        case RsaPaddingMode.OaepSha1:
                            output = rsa.Encrypt(input, RSAEncryptionPadding.OaepSHA1);
                            break;

                        case RsaPaddingMode.OaepSha256:
                            output = rsa.Encrypt(input, RSAEncryptionPadding.OaepSHA256);
                            break;

                        default:
                            break;
                    }

                    // The stream wraps the cipher segment and cannot grow. The size check above
                    // guarantees there is room for every block written here.
                    ostrm.Write(output, 0, output.Length);
                }
            }
        }

        /// <summary>
        /// Plain-text capacity of one RSA block is the modulus length in bytes minus the padding
        /// overhead. Encrypt, padding and size calculations all share this value, so they must
        /// agree on the padding mode passed in.
        /// </summary>
        private static int GetPlainTextBlockSize(ICertificate encryptingCertificate, RsaPaddingMode paddingMode)
        {
            int keySize = PlatformUtils.GetPublicKeySize(encryptingCertificate);
            if (paddingMode == RsaPaddingMode.Pkcs1)
            {
                // PKCS#1 v1.5 padding costs 11 bytes: a 2048-bit key gives 256 - 11 = 245 plain
                // bytes per block.
                return keySize / 8 - 11;
            }

            if (paddingMode == RsaPaddingMode.OaepSha256)
            {
                // OAEP with SHA-256 costs 2 * 32 + 2 = 66 bytes: a 2048-bit key gives 256 - 66 =
                // 190 plain bytes per block.
                return keySize / 8 - 66;
            }

            // Any other mode is treated as OAEP with SHA-1, costing 2 * 20 + 2 = 42 bytes: a
            // 2048-bit key gives 256 - 42 = 214 plain bytes per block.
            return keySize / 8 - 42;
        }

        private static HMAC CreateHMAC(string securityProfileUri, byte[] key)
        {
            // This policy test must match GetSymmetricSignatureSize, DeriveKeys and
            // AsymmetricSign. Otherwise the signature size reported to callers would differ from
            // the HMAC actually computed.
            if (securityProfileUri == SecurityPolicies.Basic128Rsa15 || securityProfileUri == SecurityPolicies.Basic256)
            {
                return new HMACSHA1(key);
            }

            return new HMACSHA256(key);
        }


        /// <summary>
        /// Returns the size of an asymmetric signature.
        /// </summary>
        /// <param name="signingCertificate">The signing certificate.</param>
        public int GetAsymmetricSignatureSize(ICertificate signingCertificate)
        {
            // An RSA signature is as long as the modulus: a 2048-bit key gives 256 bytes.
            var ret = PlatformUtils.GetPublicKeySize(signingCertificate) / 8;
            return ret;
        }

        /// <summary>
        /// Signs the specified data.
        /// </summary>
        /// <param name="certificate">holds the private key used to sign the data.</param>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="signature">The signature.</param>
        public void AsymmetricSign(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            RSA rsa = null;
            try
            {
                rsa = certificate.InternalCertificate.GetRSAPrivateKey();

                if (rsa == null)
                {
                    throw new StatusException(StatusCodes.BadSecurityChecksFailed, "No private key for certificate.");
                }
            }
            catch (InvalidCastException castEx)
            {
                TraceBase<TraceStackModuleInfo>.Error("InvalidCastException: Used SDK version is not compatible. Switch to .Net Framework 4.8 or Standard versions of the SDK. {0}.", castEx.Message);
            }
            
            try
            {
                // Basic128Rsa15 and Basic256 sign with SHA-1 and PKCS#1; Aes256_Sha256_RsaPss uses
                // SHA-256 with PSS; every other accepted policy uses SHA-256 with PKCS#1.
                switch (SecurityProfileUri)
                {
                    case SecurityPolicies.Basic128Rsa15:
                    case SecurityPolicies.Basic256:
                        byte[] signSha1 = SignWithSHA1(rsa, dataToSign.Array, dataToSign.Offset, dataToSign.Count);
                        // The signature segment needs room for GetAsymmetricSignatureSize bytes
                        // from its offset onward.
                        Buffer.BlockCopy(signSha1, 0, signature.Array, signature.Offset, signSha1.Length);
                        break;

                    case SecurityPolicies.Aes256_Sha256_RsaPss:
                        byte[] signShaPss = SignWithSHA256Pss(rsa, dataToSign.Array, dataToSign.Offset, dataToSign.Count);
                        Buffer.BlockCopy(signShaPss, 0, signature.Array, signature.Offset, signShaPss.Length);
                        break;

                    default:
                        byte[] signSha256 = SignWithSHA256(rsa, dataToSign.Array, dataToSign.Offset, dataToSign.Count);
                        Buffer.BlockCopy(signSha256, 0, signature.Array, signature.Offset, signSha256.Length);
                        break;
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    if (e.InnerException.GetType() == typeof(InvalidOperationException))
                    {
                        TraceBase<TraceStackModuleInfo>.Error("InvalidOperationException in Pkcs15Sha256_Sign: {0}. Make sure that \"Use FIPS compliant algorithms\" is disabled in Local Group Policy Editor", e.InnerException.Message);
                    }
                }
                // A bare throw rethrows the original exception, keeping its stack trace after the
                // log entry.
                throw;
            }
        }

        /// <summary>
        /// Verifies the signature for the specified data.
        /// </summary>
        /// <param name="certificate">holds the public key used to verify the data.</param>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>True if the signature is valid</returns>
        public bool AsymmetricVerify(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            RSA rsa = null;
            try
            {
                rsa = certificate.InternalCertificate.GetRSAPublicKey();

                if (rsa == null)
                {
                    throw new StatusException(StatusCodes.BadSecurityChecksFailed, "No public key for certificate.");
                }
            }
            catch (InvalidCastException castEx)
            {
                TraceBase<TraceStackModuleInfo>.Error("InvalidCastException: Used SDK version is not compatible. Switch to .Net Framework 4.8 or Standard versions of the SDK. {0}.", castEx.Message);
            }
            try
            {
                // This uses the same policy-to-algorithm mapping as AsymmetricSign, so a signature
                // made there verifies here.
                switch (SecurityProfileUri)
                {
                    case SecurityPolicies.Basic128Rsa15:
                    case SecurityPolicies.Basic256:
                        return VerifyWithSHA1(rsa, dataToSign, signature);

                    case SecurityPolicies.Aes256_Sha256_RsaPss:
                        return VerifyWithSHA256Pss(rsa, dataToSign, signature);

                    default:
                        return VerifyWithSHA256(rsa, dataToSign, signature);
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    if (e.InnerException.GetType() == typeof(InvalidOperationException))
                    {
                        TraceBase<TraceStackModuleInfo>.Error("InvalidOperationException in AsymmetricVerify: {0}. Make sure that \"Use FIPS compliant algorithms\" is disabled in Local Group Policy Editor", e.InnerException.Message);
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Generates the keys using P_SHA1 or P_SHA256 including the specified secret and seed.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <param name="seed">The seed.</param>
        /// <param name="lengths">The lengths.</param>
        /// <returns>the derived keys.</returns>
        public byte[][] DeriveKeys(byte[] secret, byte[] seed, params int[] lengths)
        {
            if (seed == null) throw new ArgumentNullException(nameof(seed));
            if (secret == null) throw new ArgumentNullException(nameof(secret));
            if (lengths == null) throw new ArgumentNullException(nameof(lengths));

            // The total is the sum of all requested lengths, and a single pseudo-random output of
            // that size is generated. For example, lengths 32, 32 and 16 request 80 bytes.
            int length = 0;
            byte[][] keys = new byte[lengths.Length][];

            for (int ii = 0; ii < lengths.Length; ii++)
            {
                length += lengths[ii];
                keys[ii] = new byte[lengths[ii]];
            }

            byte[] data = null;

            switch (SecurityProfileUri)
            {
                case SecurityPolicies.Basic128Rsa15:
                case SecurityPolicies.Basic256:
                    {
                        // The two older policies derive keys with P_SHA1. Every other accepted
                        // policy falls to P_SHA256, which matches the HMAC choice in CreateHMAC.
                        data = NormeTra.UaBase.SecurityUtils.PSHA1(secret, null, seed, 0, length);
                        break;
                    }

                default:
                    {
                        data = NormeTra.UaBase.SecurityUtils.PSHA256(secret, null, seed, 0, length);
                        break;
                    }
            }

            int start = 0;

            // Keys are cut from the output in argument order. With lengths 32, 32 and 16, the keys
            // are bytes 0-31, 32-63 and 64-79, so swapping the order of the lengths changes every
            // key.
            for (int ii = 0; ii < lengths.Length; ii++)
            {
                Buffer.BlockCopy(data, start, keys[ii], 0, lengths[ii]);
                start += lengths[ii];
            }

            return keys;
        }
        /// <summary>
        /// Generates the keys using P_SHA1 or P_SHA256 including the specified secret and seed.
        /// This method is obsolete and will be deleted in the future. 
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <param name="seed">The seed.</param>
        /// <param name="lengths">The lengths.</param>
        /// <returns>the derived keys.</returns>
        [Obsolete("DerviveKeys is obsolete, use DeriveKeys instead.")]
        public byte[][] DerviveKeys(byte[] secret, byte[] seed, params int[] lengths)
        {
            return DeriveKeys(secret, seed, lengths);
        }


        /// <summary>
        /// Generates a random data.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        public void GetRandomBytes(byte[] buffer, int offset, int count)
        {
            byte[] bytes = new byte[count];
            // The random bytes go into a temporary array first, so only the requested range of the
            // caller's buffer is overwritten. A count of 0 copies nothing.
            m_random.GetBytes(bytes);
            Buffer.BlockCopy(bytes, 0, buffer, offset, count);
        }

        /// <summary>
        /// Calculates the size a symmetric encrypted buffer.
        /// </summary>
        /// <param name="plainTextLength">Length of the plain text.</param>
        public int GetSymmetricEncryptedDataSize(int plainTextLength)
        {
            // This rounds up to whole AES blocks: 37 bytes give 2 + 1 = 3 blocks, so 48 bytes. An
            // exact multiple is unchanged, and 0 gives 0.
            return ((plainTextLength / SymmetricBlockSize) + (plainTextLength % SymmetricBlockSize != 0 ? 1 : 0)) * SymmetricBlockSize;
        }

        /// <summary>
        /// Gets the amount of padding required before encrypting a buffer.
        /// </summary>
        /// <param name="plainTextLength">Length of the plain text.</param>
        /// <returns>The number of bytes of padding.</returns>
        public int GetSymmetricPadding(int plainTextLength)
        {
            int remainder = plainTextLength % SymmetricBlockSize;

            if (remainder > 0)
            {
                // Example: 37 bytes leave a remainder of 5, so 16 - 5 = 11 padding bytes; a
                // multiple of 16 needs none.
                return SymmetricBlockSize - remainder;
            }

            return 0;
        }

        /// <summary>
        /// Calculates the size a symmetric decrypted buffer.
        /// </summary>
        /// <param name="cipherTextLength">Length of the cipherText.</param>
        public int GetSymmetricPlainTextDataSize(int cipherTextLength)
        {
            // the security policies currently supported by SDK always returns maxiumum while calculating the max plain text size
            return cipherTextLength;
        }

        /// <summary>
        /// Returns the size of a symmetric signature.
        /// </summary>
        /// <returns>The number of bytes in the signature.</returns>
        public int GetSymmetricSignatureSize()
        {
            switch (SecurityProfileUri)
            {
                case SecurityPolicies.Basic128Rsa15:
                case SecurityPolicies.Basic256:
                    {
                        // 20 bytes is the HMAC-SHA1 output length used by these two policies.
                        return 20;
                    }
            }

            // 32 bytes is the HMAC-SHA256 output length used by all other accepted policies.
            return 32;
        }

        /// <summary>
        /// Decrypts the cipher text using the key and initialization vector.
        /// </summary>
        /// <param name="key">The key used to encrypt the plain text.</param>
        /// <param name="iv">The initialization vector.</param>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="plainText">The plain text.</param>
        public void SymmetricDecrypt(byte[] key, byte[] iv, ArraySegment<byte> cipherText, ArraySegment<byte> plainText)
        {
            // The key length must equal the policy's encrypting key size, which selects AES-128
            // (16 bytes) or AES-256 (32 bytes).
            if (key == null || key.Length != SymmetricEncryptingKeySize)
            {
                throw new ArgumentException("Key is not the correct length.", nameof(key));
            }

            if (iv == null || iv.Length != SymmetricInitializationVectorSize)
            {
                throw new ArgumentException("IV is not the correct length.", nameof(iv));
            }

            if (cipherText.Count > plainText.Count)
            {
                throw new ArgumentException("Output buffer is not large enough.", nameof(cipherText));
            }

            // CBC without padding only accepts whole 16-byte blocks.
            if (cipherText.Count % SymmetricBlockSize != 0)
            {
                throw new ArgumentException("Input buffer size is not a multiple of the block size.", nameof(plainText));
            }

            using (SymmetricAlgorithm algorithm = Aes.Create())
            {
                algorithm.Mode = CipherMode.CBC;
                // The cipher adds no padding of its own, so callers must supply whole blocks
                // already padded; the length check above enforces this.
                algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
                algorithm.Key = key;
                algorithm.IV = iv;

                using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
                {
                    decryptor.TransformBlock(cipherText.Array, cipherText.Offset, cipherText.Count, plainText.Array, plainText.Offset);
                }
            }
        }

        /// <summary>
        /// Encrypts the plain text using the key and initialization vector.
        /// </summary>
        public void SymmetricEncrypt(byte[] key, byte[] iv, ArraySegment<byte> plainText, ArraySegment<byte> cipherText)
        {
            if (key == null || key.Length != SymmetricEncryptingKeySize)
            {
                throw new ArgumentException("Key is not the correct length.", nameof(key));
            }

            if (iv == null || iv.Length != SymmetricInitializationVectorSize)
            {
                throw new ArgumentException("IV is not the correct length.", nameof(iv));
            }

            if (plainText.Count > cipherText.Count)
            {
                throw new ArgumentException("Output buffer is not large enough.", nameof(cipherText));
            }

            // CBC without padding only accepts whole 16-byte blocks.
            if (plainText.Count % SymmetricBlockSize != 0)
            {
                throw new ArgumentException("Input buffer size is not a multiple of the block size.", nameof(plainText));
            }

            using (SymmetricAlgorithm algorithm = Aes.Create())
            {
                algorithm.Mode = CipherMode.CBC;
                // With no padding, the cipher text is exactly as long as the plain text, which
                // GetSymmetricEncryptedDataSize relies on.
                algorithm.Padding = System.Security.Cryptography.PaddingMode.None;
                algorithm.Key = key;
                algorithm.IV = iv;

                using (ICryptoTransform encryptor = algorithm.CreateEncryptor())
                {
                    encryptor.TransformBlock(plainText.Array, plainText.Offset, plainText.Count, cipherText.Array, cipherText.Offset);
                }
            }
        }

        /// <summary>
        /// Signs the specified data using a symmetric pre-sahred keys.
        /// </summary>
        /// <param name="key">The key used to sign the data.</param>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="signature">The signature.</param>
        public void SymmetricSign(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            if (key == null || key.Length != SymmetricSigningKeySize)
            {
                throw new ArgumentException("Key is not the correct length.", nameof(key));
            }

            using (HMAC hmac = CreateHMAC(SecurityProfileUri, key))
            {
                // The HMAC output is 20 bytes for SHA-1 and 32 for SHA-256; the signature
                // segment's Count sets how many bytes are copied.
                Buffer.BlockCopy(hmac.ComputeHash(dataToSign.Array, dataToSign.Offset, dataToSign.Count), 0, signature.Array, signature.Offset, signature.Count);
            }    
        }

        /// <summary>
        /// Verifies the signature for the specified data using a symmetric pre-sahred keys.
        /// </summary>
        /// <param name="key">The key used to verify the signature.</param>
        /// <param name="dataToSign">The data to sign.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>True if the signature is valid.</returns>
        public bool SymmetricVerify(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature)
        {
            if (key == null || key.Length != SymmetricSigningKeySize)
            {
                throw new ArgumentException("Key is not the correct length.", nameof(key));
            }

            using (HMAC hmac = CreateHMAC(SecurityProfileUri, key))
            {
                byte[] hash = hmac.ComputeHash(dataToSign.Array, dataToSign.Offset, dataToSign.Count);

                // A length mismatch is rejected before the loop, which indexes the signature by
                // the hash length.
                if (hash.Length != signature.Count)
                {
                    return false;
                }

                int diff = 0;

                // Every byte is compared, with no early exit, so the running time does not depend
                // on where the first mismatch occurs.
                for (int ii = 0; ii < hash.Length; ii++)
                {
                    diff |= hash[ii] ^ signature.Array[signature.Offset + ii];
                }

                return diff == 0;
            }
        }

        private static byte[] SignWithSHA1(RSA rsa, byte[] dataToSign, int offset, int count)
        {
            using (SHA1 hashAlgorithm = SHA1.Create())
            {
                var hash = hashAlgorithm.ComputeHash(dataToSign, offset, count);
                return rsa.SignHash(hash, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
        }

        private static bool VerifyWithSHA1(RSA rsa, ArraySegment<byte> data, ArraySegment<byte> signature)
        {
            using (SHA1 hashAlgorithm = SHA1.Create())
            {
                var hash = hashAlgorithm.ComputeHash(data.Array, data.Offset, data.Count);
                // VerifyHash takes a whole array, so the segment is copied into one of exactly
                // Count bytes.
                byte[] signatureArray = new byte[signature.Count];
                Buffer.BlockCopy(signature.Array, signature.Offset, signatureArray, 0, signatureArray.Length);
                return rsa.VerifyHash(hash, signatureArray, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
        }

        private static byte[] SignWithSHA256(RSA rsa, byte[] dataToSign, int offset, int count)
        {
            using (SHA256 hashAlgorithm = SHA256.Create())
            {
                var hash = hashAlgorithm.ComputeHash(dataToSign, offset, count);
                return rsa.SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
        private static bool VerifyWithSHA256(RSA rsa, ArraySegment<byte> data, ArraySegment<byte> signature)
        {
            using (SHA256 hashAlgorithm = SHA256.Create())
            {
                var hash = hashAlgorithm.ComputeHash(data.Array, data.Offset, data.Count);
                byte[] signatureArray = new byte[signature.Count];
                Buffer.BlockCopy(signature.Array, signature.Offset, signatureArray, 0, signatureArray.Length);
                return rsa.VerifyHash(hash, signatureArray, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        private static byte[] SignWithSHA256Pss(RSA rsa, byte[] dataToSign, int offset, int count)
        {
            using (SHA256 hashAlgorithm = SHA256.Create())
            {
                var hash = hashAlgorithm.ComputeHash(dataToSign, offset, count);
                return rsa.SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
            }
        }
        private static bool VerifyWithSHA256Pss(RSA rsa, ArraySegment<byte> data, ArraySegment<byte> signature)
        {
            using (SHA256 hashAlgorithm = SHA256.Create())
            {
                var hash = hashAlgorithm.ComputeHash(data.Array, data.Offset, data.Count);
                byte[] signatureArray = new byte[signature.Count];
                Buffer.BlockCopy(signature.Array, signature.Offset, signatureArray, 0, signatureArray.Length);
                return rsa.VerifyHash(hash, signatureArray, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
            }
        }

        #endregion
    }
}
