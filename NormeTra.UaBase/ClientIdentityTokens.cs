// Encryption of the secrets of the user identity tokens the client sends in ActivateSession
// (OPC UA Part 4, 7.36: the secret followed by the server nonce, prefixed with their length, encrypted with the server's key).
using System;
using System.Text;

namespace NormeTra.UaBase
{
    public partial class UserIdentityToken
    {
        /// <summary>
        /// Encrypts the secret with the server certificate's key as the policy says (no encryption under policy None).
        /// </summary>
        protected static byte[] EncryptSecret(
            byte[] secret,
            ISecurityProvider securityProvider,
            ICertificate serverCertificate,
            byte[] serverNonce,
            string securityPolicyUri,
            out string encryptionAlgorithm)
        {
            encryptionAlgorithm = null;

            if (string.IsNullOrEmpty(securityPolicyUri) || securityPolicyUri == SecurityPolicies.None || serverCertificate == null)
            {
                return secret;
            }

            int nonceLength = serverNonce?.Length ?? 0;
            byte[] plainText = new byte[4 + secret.Length + nonceLength];
            BitConverter.TryWriteBytes(new Span<byte>(plainText, 0, 4), (uint)(secret.Length + nonceLength));
            Array.Copy(secret, 0, plainText, 4, secret.Length);

            if (nonceLength > 0)
            {
                Array.Copy(serverNonce, 0, plainText, 4 + secret.Length, nonceLength);
            }

            using (var cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri }))
            {
                byte[] cipherText = new byte[cryptoProvider.GetAsymmetricEncryptedDataSize(serverCertificate, plainText.Length)];
                cryptoProvider.AsymmetricEncrypt(serverCertificate, new ArraySegment<byte>(plainText), new ArraySegment<byte>(cipherText));
                encryptionAlgorithm = cryptoProvider.AsymmetricEncryptionAlgorithmUri;
                return cipherText;
            }
        }
    }

    public partial class UserNameIdentityToken
    {
        /// <summary>
        /// Sets Password to DecryptedPassword, encrypted for the server as the policy says.
        /// </summary>
        public void Encrypt(ISecurityProvider securityProvider, ICertificate serverCertificate, byte[] serverNonce, string securityPolicyUri)
        {
            Password = EncryptSecret(Encoding.UTF8.GetBytes(DecryptedPassword ?? string.Empty), securityProvider, serverCertificate, serverNonce, securityPolicyUri, out string algorithm);
            EncryptionAlgorithm = algorithm;
        }
    }

    public partial class IssuedIdentityToken
    {
        /// <summary>
        /// The token data before it is encrypted into TokenData (not encoded).
        /// </summary>
        public byte[] DecryptedTokenData { get; set; }

        /// <summary>
        /// Sets TokenData to DecryptedTokenData, encrypted for the server as the policy says.
        /// </summary>
        public void Encrypt(ISecurityProvider securityProvider, ICertificate serverCertificate, byte[] serverNonce, string securityPolicyUri)
        {
            TokenData = EncryptSecret(DecryptedTokenData ?? new byte[0], securityProvider, serverCertificate, serverNonce, securityPolicyUri, out string algorithm);
            EncryptionAlgorithm = algorithm;
        }
    }

    public partial class X509IdentityToken
    {
        /// <summary>
        /// The user's certificate with its private key (not encoded; CertificateData carries its public part).
        /// </summary>
        public ICertificate Certificate { get; set; }

        /// <summary>
        /// Signs the data with the user's private key as the policy says (an empty signature under policy None).
        /// </summary>
        public SignatureData Sign(ISecurityProvider securityProvider, byte[] dataToSign, string securityPolicyUri)
        {
            if (string.IsNullOrEmpty(securityPolicyUri) || securityPolicyUri == SecurityPolicies.None || Certificate == null)
            {
                return new SignatureData();
            }

            using (var cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri }))
            {
                byte[] signature = new byte[cryptoProvider.GetAsymmetricSignatureSize(Certificate)];
                cryptoProvider.AsymmetricSign(Certificate, new ArraySegment<byte>(dataToSign), new ArraySegment<byte>(signature));
                return new SignatureData { Algorithm = cryptoProvider.AsymmetricSignatureAlgorithmUri, Signature = signature };
            }
        }
    }
}
