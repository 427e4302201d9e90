#region Using Directives

using System;
using System.Collections.Generic;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// Builds stores, validators, crypto providers and secure channels, and sets endpoint security
    /// levels. In-memory stores are cached by lower-cased path and reused.
    /// </summary>
    public class DefaultSecurityProvider : ISecurityProvider,IDisposable
    {
        #region Private Methods

        /// <summary>
        /// The m_disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// The lock object.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// The dictionary of certificate stores.
        /// </summary>
        private readonly Dictionary<string, ICertificateStore> m_stores = new Dictionary<string, ICertificateStore>();

        #region IDisposable Members

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (!m_disposed)
            {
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

        #endregion

        #region Public Members


        public virtual ICertificateFactory CreateCertificateFactory()
        {
            // The guard skips the trace call entirely when interface tracing is off.
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> DefaultSecurityProvider.CreateCertificateFactory");
            }

            // The exit trace is in finally so it is written even if the body throws.
            try
            {
                return null;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= DefaultSecurityProvider.CreateCertificateFactory");
                }
            }
        }

        /// <summary>
        /// Create a certificate store for the specified configuration.
        /// </summary>
        /// <returns>The CertificateStore that provides access to the storage</returns>
        public virtual ICertificateStore CreateCertificateStore(string storePath, bool noPrivateKeys, bool readOnly)
        {
            // MaxCertificates is left at 0 by this overload.
            return CreateCertificateStore(new CertificateStoreSettings { StorePath = storePath, NoPrivateKeys = noPrivateKeys, ReadOnly = readOnly });
        }

        /// <summary>
        /// Create a certificate store for the specified configuration.
        /// </summary>
        /// <returns>The CertificateStore that provides access to the storage</returns>
        public virtual ICertificateStore CreateCertificateStore(CertificateStoreSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            // Only null is rejected here; an empty path passes and is classified below.
            if (settings.StorePath == null) throw new ArgumentException("A store path must be provided.", nameof(settings));

            // The dictionary is not thread safe, so every lookup and write happens under this
            // lock.
            lock (m_lock)
            {
                var result = (ICertificateStore)null;
                // Paths that differ only in case share one cache slot.
                var storeKey = settings.StorePath.ToLower();

                // check the store used for storing an application certificate.
                // the instance is always created, but is not opened if the default settings
                // are used.
                if (IsInMemoryStorePath(settings.StorePath))
                {
                    // Only in-memory stores are reused, so the same path returns the same
                    // instance.
                    if (m_stores.TryGetValue(storeKey, out result))
                    {
                        return result;
                    }

                    m_stores[storeKey] = result = new DefaultCertificateStore(this, settings);
                }
                else if (SecurityUtils.IsWindowStorePath(settings.StorePath))
                {
                    // Windows and directory paths always get a new instance that overwrites the
                    // cached entry. Callers holding the old instance keep it. If
                    // CreateWindowsStore throws, the dictionary is left unchanged.
                    m_stores[storeKey] = result = CreateWindowsStore(settings);
                }
                else
                {
                    m_stores[storeKey] = result = new DirectoryCertificateStore(this, settings);
                }
                return result;
            }
        }

        /// <inheritdoc/>
        public virtual void SetSecurityLevel(ApplicationInstanceBase application, EndpointDescription endpoint)
        {
            // Policies not listed below leave SecurityLevel untouched. Ranking:
            // Aes128_Sha256_RsaOaep 1/2, Basic256Sha256 3/4, Aes256_Sha256_RsaPss 5/6, with the
            // even value for SignAndEncrypt. A null endpoint throws here.
            var endpointSecurityPolicy = endpoint.SecurityPolicyUri;
            var endpointSecurityMode   = endpoint.SecurityMode;

            // A switch on a string matches exactly and case-sensitively; a null URI matches no
            // case.
            switch (endpointSecurityPolicy)
            {
                case SecurityPolicies.None:
                {
                    // For the None policy the mode is forced to None, whatever was configured.
                    endpoint.SecurityMode  = MessageSecurityMode.None;
                    endpoint.SecurityLevel = 0;
                    break;
                }
                case SecurityPolicies.Basic128Rsa15:
                {
                    // Basic128Rsa15 and Basic256 get level 0 in every mode, the same as no
                    // security.
                    endpoint.SecurityLevel = 0;
                    break;
                }
                case SecurityPolicies.Basic256:
                {
                    endpoint.SecurityLevel = 0;
                    break;
                }
                case SecurityPolicies.Aes128_Sha256_RsaOaep:
                {
                    switch (endpointSecurityMode)
                    {
                        // SignAndEncrypt
                        case MessageSecurityMode.SignAndEncrypt:
                        {
                            endpoint.SecurityLevel = 2;
                            break;
                        }
                        // Sign
                        default:
                        {
                            // Every mode other than SignAndEncrypt gets the lower level, including
                            // None.
                            endpoint.SecurityLevel = 1;
                            break;
                        }

                    }
                    break;
                }
                case SecurityPolicies.Basic256Sha256:
                {
                    switch (endpointSecurityMode)
                    {
                        // SignAndEncrypt
                        case MessageSecurityMode.SignAndEncrypt:
                        {
                            endpoint.SecurityLevel = 4;
                            break;
                        }
                        // Sign
                        default:
                        {
                            endpoint.SecurityLevel = 3;
                            break;
                        }

                    }
                    break;
                }
                case SecurityPolicies.Aes256_Sha256_RsaPss:
                {
                    switch (endpointSecurityMode)
                    {
                        // SignAndEncrypt
                        case MessageSecurityMode.SignAndEncrypt:
                        {
                            endpoint.SecurityLevel = 6;
                            break;
                        }
                        // Sign
                        default:
                        {
                            endpoint.SecurityLevel = 5;
                            break;
                        }

                    }
                    break;
                }

            }
        }

        /// <inheritdoc />
        public virtual bool IsSupportedPolicy(string securityPolicyUri)
        {
            // Null or empty is rejected before the switch.
            if (string.IsNullOrEmpty(securityPolicyUri))
            {
                return false;
            }

            // These are the same six policies that SetSecurityLevel assigns levels to.
            switch (securityPolicyUri)
            {
                case SecurityPolicies.None:
                case SecurityPolicies.Basic128Rsa15:
                case SecurityPolicies.Basic256:
                case SecurityPolicies.Aes128_Sha256_RsaOaep:
                case SecurityPolicies.Basic256Sha256:
                case SecurityPolicies.Aes256_Sha256_RsaPss:
                {
                    return true;
                }
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Create a certificate store instance specific to the platform.
        /// </summary>
        /// <returns>The new CertificateStore that provides access to the Windows Certificate Store.</returns>
        protected virtual ICertificateStore CreateWindowsStore(CertificateStoreSettings settings)
        {
            // The base class cannot open Windows stores. A platform subclass must override this,
            // otherwise any Windows store path fails with BadConfigurationError.
            throw new StatusException(StatusCodes.BadConfigurationError, "Windows store not supported");
        }

        /// <summary>
        /// Whether this is a path for an in memory store.
        /// </summary>
        /// <param name="storePath">The store path.</param>
        /// <returns>True if store path is for an in memory store.</returns>
        protected static bool IsInMemoryStorePath(string storePath)
        {
            // StartsWith is case-sensitive here, so "currentprocess" is not an in-memory path,
            // even though the cache key is lower-cased.
            return storePath.StartsWith("CurrentProcess") || storePath.StartsWith("/dev/null");
        }

        /// <summary>
        /// Create a certificate validator for the specified store configurations.
        /// </summary>
        /// <returns>The CertificateValidator that validates certificates against the certificate stores</returns>
        public virtual ICertificateValidator CreateCertificateValidator(CertificateValidatorSettings settings)
        {
            return new DefaultCertificateValidator(this, settings, false);
        }

        /// <summary>
        /// Create a crypto provider for the specified security policy.
        /// </summary>
        /// <returns>The CryptoProvider that can provide algorithms for the specified security profile.</returns>
        public virtual ICryptoProvider CreateCryptoProvider(CryptoProviderSettings settings)
        {
            // there is a provider that runs without security.
            if (settings.SecurityProfileUri == SecurityPolicies.None)
            {
                // Only an exact match on None gets this provider. Every other URI, including empty
                // or unknown ones, goes to DefaultRsaCryptoProvider. Null settings throw on the
                // comparison.
                return new NoSecurityCryptoProvider(this, settings);
            }

            // there is a generic implementation that provides a basic provider for RSA.
            return new DefaultRsaCryptoProvider(this, settings);
        }

        /// <summary>
        /// Create a secure channel.
        /// </summary>
        /// <returns>The new SecureChannel.</returns>
        public virtual ISecureChannel CreateSecureChannel(SecureChannelSettings settings)
        {
            return new DefaultSecureChannel(this, settings);
        }
        #endregion
    }
}
