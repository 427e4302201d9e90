#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// Encapsulates the settings passed when creating a certificate.
    /// </summary>
    public class CreateCertificateSettings
    {
        /// <summary>
        /// The common name.
        /// </summary>
        public string CommonName { get; set; }

        /// <summary>
        /// The name of the subject to use for the certificate
        /// </summary>
        public string SubjectName { get; set; }

        /// <summary>
        /// Gets or sets the name of the application uri.
        /// </summary>
        public string ApplicationUri { get; set; }

        /// <summary>
        /// Gets or sets the name of the domains.
        /// </summary>
        public IList<string> DomainNames { get; set; }

        /// <summary>
        /// The start time of the certificate.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The lifetime of the certificate.
        /// </summary>
        public ushort LifetimeInMonths { get; set; }

        /// <summary>
        /// The hash size of the signing algorithm.
        /// </summary>
        public ushort HashSizeInBits { get; set; }

        /// <summary>
        /// The key size to use for the public key.
        /// </summary>
        public ushort KeySize { get; set; }

        /// <summary>
        /// Whether the certificate is a CA certificate.
        /// </summary>
        public bool IsCA { get; set; }

        /// <summary>
        /// The private key format.
        /// </summary>
        public string PrivateKeyFormat { get; set; }

        /// <summary>
        /// The password to use when exporting the private key.
        /// </summary>
        public string PrivateKeyPassword { get; set; }

        /// <summary>
        /// The certificate that will sign the new certificate.
        /// </summary>
        public CertificateKeyPair Issuer { get; set; }
    }

    /// <summary>
    /// Encapsulates the settings passed when signing a certificate.
    /// </summary>
    public class SignCertificateSettings
    {
        /// <summary>
        /// The name of the subject to use for the certificate
        /// </summary>
        public string SubjectName { get; set; }

        /// <summary>
        /// Gets or sets the name of the application uri.
        /// </summary>
        public string ApplicationUri { get; set; }

        /// <summary>
        /// Gets or sets the name of the domains.
        /// </summary>
        public IList<string> DomainNames { get; set; }
        /// <summary>
        /// The start time of the certificate.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The lifetime of the certificate.
        /// </summary>
        public ushort LifetimeInMonths { get; set; }

        /// <summary>
        /// The hash size of the signing algorithm.
        /// </summary>
        public ushort HashSizeInBits { get; set; }
    }

    /// <summary>
    /// Encapsulates the settings passed when creating a certificate request.
    /// </summary>
    public class CreateRequestSettings
    {
        /// <summary>
        /// The name of the subject to use for the certificate
        /// </summary>
        public string SubjectName { get; set; }

        /// <summary>
        /// Gets or sets the name of the application uri.
        /// </summary>
        public string ApplicationUri { get; set; }

        /// <summary>
        /// Gets or sets the name of the domains.
        /// </summary>
        public IList<string> DomainNames { get; set; }

        /// <summary>
        /// The lifetime of the certificate.
        /// </summary>
        public ushort LifetimeInMonths { get; set; }

        /// <summary>
        /// The hash size of the signing algorithm.
        /// </summary>
        public ushort HashSizeInBits { get; set; }
    }

    /// <summary>
    /// A certificate and its private key.
    /// </summary>
    public class CertificateKeyPair
    {
        /// <summary>
        /// Gets or sets the certificate.
        /// </summary>
        public ICertificate Certificate { get; set; }


        /// <summary>
        /// Gets or sets the private key.
        /// </summary>
        public byte[] PrivateKey { get; set; }

        /// <summary>
        /// Gets or sets the private key format.
        /// </summary>
        public string PrivateKeyFormat { get; set; }

        /// <summary>
        /// Gets or sets the private key password.
        /// </summary>
        public string PrivateKeyPassword { get; set; }
    }

    /// <summary>
    /// Encapsulates the settings passed when creating a certificate store.
    /// </summary>
    public class CertificateStoreSettings
    {
        /// <summary>
        /// The path to the store.
        /// </summary>
        /// <value>The store path.</value>
        public string StorePath { get; set; }

        /// <summary>
        /// Whether the store is read only.
        /// </summary>
        /// <value>True if read only.</value>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Whether the store does not include any certificates with associated private keys.
        /// </summary>
        /// <value>True if no private keys are included.</value>
        public bool NoPrivateKeys { get; set; }

        /// <summary>
        /// The maximum number of certificates to keep in a store.
        /// </summary>
        /// <value>The maximum number of certificates.</value>
        public uint MaxCertificates { get; set; }
    }
    /// <summary>
    /// Encapsulates the arguments passed when validating a certificate.
    /// </summary>
    public class CertificateValidationEventArgs : EventArgs
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateValidationEventArgs"/> class.
        /// </summary>
        /// <param name="validator">The validator.</param>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="trustedStore">The trusted store.</param>
        /// <param name="issuerStore">The issuer store.</param>
        /// <param name="error">The error.</param>
        /// <param name="certificate">The certificate.</param>
        /// <param name="issuers">The issuers.</param>
        /// <param name="connectionData">The additional context.</param>
        public CertificateValidationEventArgs(ICertificateValidator validator, string endpointUrl, ICertificateStore trustedStore, ICertificateStore issuerStore, StatusCode error, ICertificate certificate, IList<ICertificate> issuers, object connectionData = null)
        {
            // Arguments are stored as given, with no null checks. Accept and AcceptAll start
            // false, so a certificate counts as accepted only when a handler sets one of them.
            CertificateValidator = validator;
            EndpointUrl = endpointUrl;
            TrustedStore = trustedStore;
            IssuerStore = issuerStore;
            Error = error;
            Certificate = certificate;
            // The list is stored by reference, so changes the caller makes to it later show
            // through Issuers.
            Issuers = issuers;
            // Defaults to null when omitted; unlike the other values it can still be replaced
            // after construction.
            ConnectionData = connectionData;
        }
        #endregion

        /// <summary>
        /// Gets the error.
        /// </summary>
        public StatusCode Error { get; private set; }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        public ICertificateValidator CertificateValidator { get; private set; }

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        public ICertificate Certificate { get; private set; }

        /// <summary>
        /// Gets the issuers.
        /// </summary>
        public IList<ICertificate> Issuers { get; private set; }


        /// <summary>
        /// Gets the endpoint URL.
        /// </summary>
        public string EndpointUrl { get; private set; }

        /// <summary>
        /// Gets the store the certificate if it is trusted.
        /// </summary>
        public ICertificateStore TrustedStore { get; private set; }

        /// <summary>
        /// Gets the store with the certificates of the issuers if it is trusted.
        /// </summary>
        public ICertificateStore IssuerStore { get; private set; }

        /// <summary>
        /// Sets a flag indicating the certificate should be accepted.
        /// </summary>
        public bool Accept { get; set; }

        /// <summary>
        /// Sets a flag indicating all future certificates should be accepted.
        /// </summary>
        public bool AcceptAll { get; set; }

        /// <summary>
        /// Sets additional context for the event.
        /// </summary>
        public object ConnectionData { get; set; }
    }

    /// <summary>
    /// Encapsulates the settings passed when creating a certificate validator.
    /// </summary>
    public class CertificateValidatorSettings
    {
        /// <summary>
        /// The application certificate.
        /// </summary>
        [Obsolete("Add the certificate to the TrustedStore instead")]
        public ICertificate ApplicationCertificate { get; set; }

        /// <summary>
        /// The certificate store with the trusted certificates.
        /// </summary>
        public ICertificateStore TrustedStore { get; set; }

        /// <summary>
        /// The certificate store with the issuer certificates.
        /// </summary>
        public ICertificateStore IssuersStore { get; set; }

        /// <summary>
        /// The certificate store where the rejected certificates are places.
        /// </summary>
        public ICertificateStore RejectedStore { get; set; }


        /// <summary>
        /// Whether the validated results should be cached.
        /// </summary>
        public bool CacheAfterValidation { get; set; }

        /// <summary>
        /// The default settings to use when validating a certificate.
        /// </summary>
        public NormeTra.UaSchema.SingleCertificateCheckSettings DefaultCheckSettings { get; set; }

        /// <summary>
        /// The settings to use when validating a certificate with a specific thumbprint.
        /// </summary>
        public IDictionary<string, NormeTra.UaSchema.SingleCertificateCheckSettings> PerCertificateCheckSettings { get; set; }
    }

    /// <summary>
    /// Encapsulates the settings passed when creating or accessing a security provider.
    /// </summary>
    public class CryptoProviderSettings
    {
        /// <summary>
        /// The Uri for the security profile
        /// </summary>
        public string SecurityProfileUri { get; set; }
    }

    /// <summary>
    /// Encapsulates the settings passed when creating a secure channel.
    /// </summary>
    public class SecureChannelSettings
    {
        /// <summary>
        /// The message context to use with the ssecurity channel.
        /// </summary>
        public MessageContext MessageContext { get; set; }

        /// <summary>
        /// The buffer manager to use with the ssecurity channel.
        /// </summary>
        public BufferManager BufferManager { get; set; }

        /// <summary>
        /// The Uris for securoty profiles that the application is using.
        /// </summary>
        public IList<string> AllowedSecurityProfileUris { get; set; }

        /// <summary>
        /// The message security modes that the application is using.
        /// </summary>
        public IList<MessageSecurityMode> AllowedSecurityModes { get; set; }

        /// <summary>
        /// The certificates that the application is using.
        /// </summary>
        public IList<ICertificate> LocalCertificates { get; set; }

        /// <summary>
        /// The maximum size of a buffer.
        /// </summary>
        public uint MaxBufferSize { get; set; }

        /// <summary>
        /// The maximum size of any message request or response.
        /// </summary>
        /// <value>The maximum size of any message request or response.</value>
        public uint MaxMessageSize { get; set; }

        /// <summary>
        /// The maximum number of chunks in any message requeest or response.
        /// </summary>
        /// <value>The maximum number of chunks in any message request or response.</value>
        public uint MaxChunkCount { get; set; }

        /// <summary>
        /// Used to disable the inclusion of chains in OPN messages. 
        /// </summary>
        /// <value><c>true</c> if include chains should be disabled; otherwise, <c>false</c>.</value>
        public bool DisableIncludeChains { get; set; }

        /// <summary>
        /// The minimum security token lifetime requested by the client.
        /// </summary>
        public uint MinTokenLifetime { get; set; }

        /// <summary>
        /// The maximum security token lifetime requested by the client.
        /// </summary>
        public uint MaxTokenLifetime { get; set; }

        /// <summary>
        /// The lifetime of the secure channel.
        /// </summary>
        public uint SecureChannelLifetime { get; set; }

        /// <summary>
        /// Whether to override the key size check based on the certificate signature.
        /// </summary>
        public bool OverrideCertificateKeySizeCheck { get; set; }

        /// <summary>
        /// The user data to cache on the connection.
        /// </summary>
        public object UserData { get; set; }
    }
}
