/*
 * Static helpers that find, rank, compare and create application certificates. Loading by
 * thumbprint accepts only a copy with a private key, and it throws when just a public copy exists.
 * Loading by subject name scans a store and keeps the best candidate, ranked first by validity
 * window and then by key and hash size. Both loaders and the endpoint overload of AreEqual rely on
 * CheckCertificateConfiguration, which rejects sizes that differ from non-zero configured values.
 * CreateCertificate layers built-in defaults, installation settings and endpoint configuration,
 * and the localhost helpers rewrite host names in subject names and domain lists.
 */
#nullable enable 

using System;
using System.Collections.Generic;
using NormeTra.UaSchema;
using TraceBase = NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>;

namespace NormeTra.UaBase
{
    internal static class CertificateHelper
    {
        /// <summary>
        /// Returns the certificate with this thumbprint only if the store holds its private key;
        /// certificateStore and subjectName appear only in the error message. Null is returned when
        /// no certificate with that thumbprint exists at all.
        /// </summary>
        public static ICertificate? LoadCertificateByThumbprint(string certificateStore, string subjectName, string thumbprint, CertificateConfiguration? configuration, ICertificateStore store)
        {
            if (TraceBase.IncludeInfo)
            {
                TraceBase.Info($"Load Certificate by Thumbprint: {thumbprint} from Store: {store}");
            }

            // try to get the certificate (with the private key) for default behavior
            var certificate = store.Find(null, thumbprint, true, null);
            // A configuration mismatch on this private-key copy throws instead of falling through
            // to the public-only lookup below.
            if (certificate != null) // a certificate with private key found
            {
                // check certificate configuration to find better matching certificate
                StatusCode result = CheckCertificateConfiguration(certificate, configuration);
                // A key or hash size that differs from the configuration is fatal here, whereas
                // the subject-name search just skips such certificates.
                if (StatusCode.IsBad(result))
                {
                    throw new StatusException(result);
                }

                if (TraceBase.IncludeInfo)
                {
                    TraceBase.Info($"Load Certificate successful. StorePath={certificate.StorePath}, SubjectName={certificate.SubjectName}, ThumbPrint={certificate.Thumbprint}");
                }

                // Lifetime problems only produce warnings, so an expired or not yet valid
                // certificate is still returned.
                CheckCertificateLifetime(certificate);
                return certificate;
            }

            // no certificate with the specified thumbprint on this location with private key found
            // check if there is any certificate with this thumbprint (public only)
            certificate = store.Find(null, thumbprint, false, null);
            // The thumbprint is known but the certificate cannot be used, so this throws, while a
            // thumbprint with no match at all returns null below.
            if (certificate != null) // certificate with the public key found
            {
                // throw error that certificate can not be used without private key
                throw new StatusException(StatusCodes.BadCertificateInvalid, "Load failed. No private key available for certificate override. Store={0}, Subject={1}, Thumbprint={2}.", certificateStore, subjectName, thumbprint);
            }

            if (TraceBase.IncludeWarning)
            {
                TraceBase.Warning($"Load failed. No Certificate found by Thumbprint: {thumbprint} in Store: {store}");
            }

            return null;
        }

        /// <summary>
        /// Scans every certificate in the store and returns the most suitable one whose
        /// distinguished name matches subjectName, or null when none qualifies. Candidates without
        /// a private key, expired ones and ones failing the configured sizes are skipped; the rest
        /// are ranked against the current best by the chain of rules below.
        /// </summary>
        public static ICertificate? LoadBestCertificateBySubjectName(string subjectName, CertificateConfiguration? configuration, ICertificateStore store)
        {
            if (TraceBase.IncludeInfo)
            {
                TraceBase.Info($"Load Certificate by SubjectName: {subjectName} from Store: {store}");
            }

            ICertificate? bestCertificate = null;

            // When CompareConfig sees a tie it keeps the current best, so among equal candidates
            // the one enumerated first wins.
            foreach (var cert in store)
            {
                // only process certificates whose certificate subject match the requested.
                if (SecurityUtils.CompareDistinguishedName(cert.SubjectName, subjectName))
                {
                    // we can not use a certificate without a private key
                    if (!cert.HasPrivateKey)
                    {
                        if (TraceBase.IncludeWarning)
                        {
                            TraceBase.Warning($"Certificate with SubjectName {cert.SubjectName} does not have a private key.");
                        }

                        continue;
                    }

                    // Expired certificates are dropped outright, while not yet valid ones stay in
                    // the ranking and can still be chosen.
                    if (IsExpired(cert))
                    {
                        if (TraceBase.IncludeInfo)
                        {
                            TraceBase.Info($"Found expired Certificate with SubjectName: {cert.SubjectName} in configured Store: {store} with Thumbprint: {cert.Thumbprint}");
                        }

                        continue;
                    }

                    // Unlike the thumbprint loader, a size mismatch only excludes this candidate.
                    var result = CheckCertificateConfiguration(cert, configuration);
                    if (StatusCode.IsBad(result))
                    {
                        continue;
                    }

                    // the first certificate
                    if (bestCertificate == null)
                    {
                        // The first qualifying certificate becomes the best without any
                        // comparison.
                        bestCertificate = cert;
                        continue;
                    }


                    // compare valid from and valid to
                    if (IsNotValidYet(cert) && !IsValid(bestCertificate))
                    {
                        // replace existing with valid certificate
                        bestCertificate = cert;
                        continue;
                    }

                    // A certificate valid now replaces a best that has not started yet, and the
                    // reverse never happens, so a future certificate wins only while no currently
                    // valid candidate has been seen.
                    if (IsValid(cert) && IsNotValidYet(bestCertificate))
                    {
                        // keep going because the cert is more valid
                        bestCertificate = cert;
                        continue;
                    }

                    // keep compare only valid certificates
                    if (IsValid(cert) && !IsValid(bestCertificate))
                    {
                        bestCertificate = cert;
                        continue;
                    }

                    // compare only valid certificates
                    if (IsValid(cert) && IsValid(bestCertificate))
                    {
                        // both are valid. Compare configs and see which one is more suitable
                        bestCertificate = CompareConfig(bestCertificate, cert);
                        // With both valid now, the larger key wins and then the larger hash; for
                        // example, a 2048-bit key with a 256-bit hash beats a 1024-bit key with a
                        // 512-bit hash because key size is compared first.
                        continue;
                    }

                    // compare only invalid certificates
                    if (!IsValid(cert) && !IsValid(bestCertificate))
                    {
                        // compare certificate configurations
                        bestCertificate = CompareConfig(bestCertificate, cert);
                        continue;
                    }

                    if (IsNotValidYet(cert) && IsNotValidYet(bestCertificate))
                    {
                        // compare certificate configurations
                        bestCertificate = CompareConfig(bestCertificate, cert);
                    }
                }
            }

            if (bestCertificate == null)
            {
                if (TraceBase.IncludeWarning)
                {
                    TraceBase.Warning($"Load failed. No matching Certificate found by SubjectName: {subjectName} in Store: {store}");
                }

                return null;
            }

            if (TraceBase.IncludeInfo)
            {
                TraceBase.Info($"Load Certificate successful. SubjectName={bestCertificate.SubjectName}, ThumbPrint={bestCertificate.Thumbprint}, StorePath={bestCertificate.StorePath}");
            }

            return bestCertificate;
        }

        /// <summary>
        /// Ranks two certificates by public key size first and hash size second, returning
        /// certificate1 on a full tie or when only it has the larger hash, which keeps the current
        /// best. Example: key 2048 with hash 256 against key 2048 with hash 384 returns the second;
        /// key 4096 with hash 160 against key 2048 with hash 512 returns the first.
        /// </summary>
        private static ICertificate CompareConfig(ICertificate certificate1, ICertificate certificate2)
        {
            if (certificate1.PublicKeySize > certificate2.PublicKeySize)
            {
                return certificate1;
            }

            if (certificate1.PublicKeySize < certificate2.PublicKeySize)
            {
                return certificate2;
            }

            if (certificate1.HashSize < certificate2.HashSize)
            {
                return certificate2;
            }

            return certificate1;
        }
        /// <summary>
        /// Both bounds are checked against local time from DateTime.Now, and a ValidFrom equal to
        /// now counts as started.
        /// </summary>
        private static bool IsValid(ICertificate certificate)
        {
            return certificate.ValidTo > DateTime.Now && certificate.ValidFrom <= DateTime.Now;
        }

        /// <summary>
        /// The whole window lies ahead: ValidFrom is later than now and ValidTo has not yet passed.
        /// </summary>
        private static bool IsNotValidYet(ICertificate certificate)
        {
            return certificate.ValidTo > DateTime.Now && certificate.ValidFrom > DateTime.Now;
        }

        /// <summary>
        /// A certificate counts as expired only once ValidTo is strictly before now.
        /// </summary>
        private static bool IsExpired(ICertificate certificate)
        {
            return certificate.ValidTo < DateTime.Now;
        }

        /// <summary>
        /// Returns Good when configuration is null or a size in it is zero, since zero leaves that
        /// size unconstrained. Otherwise the first mismatch becomes BadConfigurationError with both
        /// values in the message, and hash size is checked before key size. Example: HashSize 256
        /// with KeySize 0 accepts any certificate with a 256-bit hash, whatever its key size.
        /// </summary>
        private static StatusCode CheckCertificateConfiguration(ICertificate certificate, CertificateConfiguration? configuration)
        {
            if (configuration != null)
            {
                if ((configuration.HashSize > 0) && (certificate.HashSize != configuration.HashSize))
                {
                    return new StatusCode(StatusCodes.BadConfigurationError, $"The configured hash size does not match the Certificates hash size. Configured: {configuration.HashSize} Certificate: {certificate.HashSize}");
                }

                if ((configuration.KeySize > 0) && (certificate.PublicKeySize != configuration.KeySize))
                {
                    return new StatusCode(StatusCodes.BadConfigurationError, $"The configured public key size does not match the Certificates public key size. Configured: {configuration.KeySize} Certificate: {certificate.PublicKeySize}");
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Only logs, and only when warnings are enabled; it neither throws nor changes the
        /// certificate.
        /// </summary>
        private static void CheckCertificateLifetime(ICertificate certificate)
        {
            if ((certificate.ValidTo < DateTime.Now) && TraceBase.IncludeWarning)
            {
                TraceBase.Warning(@"Certificate expired on {0:yyyy-MM-dd}", certificate.ValidTo);
            }

            if ((certificate.ValidFrom > DateTime.Now) && TraceBase.IncludeWarning)
            {
                TraceBase.Warning(@"Certificate is not yet valid on {0:yyyy-MM-dd}", certificate.ValidFrom);
            }
        }

        /// <summary>
        /// Creates a certificate in cid.StorePath and returns it, or returns null when the factory
        /// yields none or creation throws, in which case the exception is logged, not rethrown.
        /// Settings are layered: defaults of a 2048-bit key, a 256-bit hash and 120 months, then
        /// installation settings, then the endpoint's certificate configuration, with later sources
        /// replacing hash and key size.
        /// </summary>
        public static ICertificate? CreateCertificate(CertificateIdentifier cid, List<string> domains, UaSchema.EndpointConfiguration? endpoint, IConfiguration applicationSettings, ISecurityProvider securityProvider)
        {
            if (TraceBase.IncludeInterfaceCall)
            {
                TraceBase.InterfaceCall("=> Application.CreateCertificate");
            }

            ICertificate? certificate = null;

            // Initialize algorithm default values
            ushort keySize = 2048;
            ushort hashSize = 256;
            ushort lifetime = 120;

            // Use properties from device configuration
            if (applicationSettings.InstallationSettings != null)
            {
                // First try to use hash size configured in certificate
                var certConf = GetCertificateConfigurationFromInstallSettings(applicationSettings);
                // certConf is null when neither a hash algorithm nor a key length is installed, so
                // the defaults stay.
                if (certConf != null)
                {
                    // Load hash and key size from CertificateConfiguration
                    switch (certConf.HashSize)
                    {
                        case 160:
                            hashSize = 160;
                            break;
                        // Any unlisted value falls through to 256, including the zero returned for
                        // an unset or unsupported hash algorithm.
                        default:
                        case 256:
                            hashSize = 256;
                            break;
                        case 384:
                            hashSize = 384;
                            break;
                        case 512:
                            hashSize = 512;
                            break;
                    }

                    switch (certConf.KeySize)
                    {
                        case 1024:
                            keySize = 1024;
                            break;
                        // Likewise an unlisted or zero key size becomes 2048, so an installation
                        // with only a hash algorithm set still gets a 2048-bit key.
                        default:
                        case 2048:
                            keySize = 2048;
                            break;
                        case 3072:
                            keySize = 3072;
                            break;
                        case 4096:
                            keySize = 4096;
                            break;
                    }
                }

                // Override lifetime from server configuration.certificate configuration does not know lifetime.
                if (applicationSettings.InstallationSettings.CertificateLifetimeInMonths != 0)
                {
                    // Zero means not set, so the 120-month default stays in that case.
                    lifetime = applicationSettings.InstallationSettings.CertificateLifetimeInMonths;
                }
            }

            // StartTime is the start of the previous day rather than now; CommonName and
            // ApplicationUri come from the application settings while SubjectName comes from cid.
            var creationParameter = new CreateCertificateSettings
            {
                CommonName = applicationSettings.ApplicationName,
                ApplicationUri = applicationSettings.ApplicationUri,
                SubjectName = cid.SubjectName,
                DomainNames = domains,
                LifetimeInMonths = lifetime,
                HashSizeInBits = hashSize,
                KeySize = keySize,
                StartTime = Yesterday
            };

            // Use endpoint algorithm configuration
            if (endpoint?.CertificateConfiguration != null)
            {
                // When present, the endpoint configuration overrides both sizes even where its own
                // value is zero, because zero maps to 256 and 2048 here. Example: an installed
                // 4096-bit key with an endpoint KeySize of 0 yields a 2048-bit key.
                switch (endpoint.CertificateConfiguration.HashSize)
                {
                    case 160:
                        creationParameter.HashSizeInBits = 160;
                        break;
                    default:
                    case 256:
                        creationParameter.HashSizeInBits = 256;
                        break;
                    case 384:
                        creationParameter.HashSizeInBits = 384;
                        break;
                    case 512:
                        creationParameter.HashSizeInBits = 512;
                        break;
                }

                switch (endpoint.CertificateConfiguration.KeySize)
                {
                    case 1024:
                        creationParameter.KeySize = 1024;
                        break;
                    default:
                    case 2048:
                        creationParameter.KeySize = 2048;
                        break;
                    case 3072:
                        creationParameter.KeySize = 3072;
                        break;
                    case 4096:
                        creationParameter.KeySize = 4096;
                        break;
                }
            }

            if (TraceBase.IncludeInfo)
            {
                TraceBase.Info($"Creating Certificate: " +
                              $"LifetimeInMonths = {creationParameter.LifetimeInMonths}, " +
                              $"HashSize = {creationParameter.HashSizeInBits}, " +
                              $"KeySize = {creationParameter.KeySize}, " +
                              $"Store = {cid.StorePath}");
            }

            if (TraceBase.IncludeData)
            {
                var block = TraceBase.StartDataBlock();
                TraceBase.Data(block, "Creating Certificate: ");
                TraceBase.Data(block, $"LifetimeInMonths = {creationParameter.LifetimeInMonths}, ");
                TraceBase.Data(block, $"HashSize = {creationParameter.HashSizeInBits}, ");
                TraceBase.Data(block, "Store = " + cid.StorePath);
                TraceBase.EndDataBlock(block);
            }

            try
            {
                // create the certificate
                var factory = securityProvider.CreateCertificateFactory();
                // A provider without a factory is handled like any creation failure: the exception
                // is caught below, logged, and null is returned.
                if (factory == null)
                {
                    throw new Exception("SecurityProvider does not return a CertificateFactory. Use WindowsSecurityProvider or BouncyCastleSecurityProvider.");
                }

                // A null result from the factory is returned as is, without a log entry.
                certificate = factory.CreateCertificate(cid.StorePath, creationParameter);
                if (TraceBase.IncludeInfo && certificate != null)
                {
                    TraceBase.Info($"Created Certificate: SubjectName='{certificate.SubjectName}', Thumbprint='{certificate.Thumbprint}'");
                }
            }
            catch (Exception e)
            {
                // Errors are swallowed after logging, so callers must test for null rather than
                // catch.
                TraceBase.Error(e, "Create Certificate failed! Creation parameter: " +
                                   $"LifetimeInMonths = {creationParameter.LifetimeInMonths}, " +
                                   $"HashSize = {creationParameter.HashSizeInBits}, " +
                                   $"KeySize = {creationParameter.KeySize}, " +
                                   $"Store = " + cid.StorePath);
            }
            finally
            {
                // The exit trace is written whether creation succeeded, returned null or threw.
                if (TraceBase.IncludeInterfaceCall)
                {
                    TraceBase.InterfaceCall("<= Application.CreateCertificate");
                }
            }

            return certificate;
        }

        // Use yesterday as StartTime. This is a workaround for certificate validation issues caused by the missing ValidityTime of the certificates. 
        // For example, certificates created (Date Time) at a GMT+2 system (2020-08-18T12:31:54+02:00) will not be valid at GMT+0 systems because they are valid from 2020-08-18T10:31:54+00:00.
        private static DateTime Yesterday => DateTime.Today.AddDays(-1);

        /// <summary>
        /// Store, thumbprint and subject name are each compared only when the endpoint sets them,
        /// by exact case-sensitive string equality. Configured key and hash sizes must also match.
        /// An endpoint with nothing set matches any certificate. The subject name is compared
        /// literally here, unlike the distinguished-name comparison used by the loader.
        /// </summary>
        public static bool AreEqual(ICertificate certificate, UaSchema.EndpointConfiguration endpoint)
        {
            if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateStore) && endpoint.ApplicationCertificateStore != certificate.StorePath)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateThumbprint) && endpoint.ApplicationCertificateThumbprint != certificate.Thumbprint)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateSubjectName) && endpoint.ApplicationCertificateSubjectName != certificate.SubjectName)
            {
                return false;
            }

            if ((endpoint.CertificateConfiguration != null) && StatusCode.IsBad(CheckCertificateConfiguration(certificate, endpoint.CertificateConfiguration)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule for a certificate identifier but without a size check, so a thumbprint that
        /// differs only in letter case does not match.
        /// </summary>
        public static bool AreEqual(ICertificate certificate, CertificateIdentifier cid)
        {
            if (!string.IsNullOrEmpty(cid.StorePath) && cid.StorePath != certificate.StorePath)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(cid.Thumbprint) && cid.Thumbprint != certificate.Thumbprint)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(cid.SubjectName) && cid.SubjectName != certificate.SubjectName)
            {
                return false;
            }

            return true;
        }

        public static void PrepareDomains(List<string> urls, string hostName, List<string> domains)
        {
            foreach (string url in urls)
            {
                if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    UriBuilder u = new UriBuilder(url);

                    if (SecurityUtils.AreDomainsEqual(u.Host, "localhost"))
                    {
                        u.Host = hostName;
                    }

                    if (!domains.Contains(u.Host))
                    {
                        domains.Add(u.Host);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the installed key length, or 0 when there are no installation settings;
        /// downstream, 0 means the size is unconstrained.
        /// </summary>
        private static ushort GetKeySizeFromApplicationSettings(IConfiguration applicationSettings)
        {
            ushort keySizeInBits = 0;

            if (applicationSettings.InstallationSettings?.CertificateKeyLength != null)
            {
                keySizeInBits = applicationSettings.InstallationSettings.CertificateKeyLength;
            }

            return keySizeInBits;
        }

        /// <summary>
        /// Maps exactly sha1 to 160 and sha256 to 256, case-sensitive. Any other name logs a
        /// warning and, like an empty name, yields 0.
        /// </summary>
        private static ushort GetHashSizeFromApplicationSettings(IConfiguration applicationSettings)
        {
            ushort hashSizeInBits = 0;

            if (!string.IsNullOrEmpty(applicationSettings.InstallationSettings?.CertificateHashAlgorithm))
            {
                switch (applicationSettings.InstallationSettings.CertificateHashAlgorithm)
                {
                    case "sha1":
                        hashSizeInBits = 160;
                        break;
                    case "sha256":
                        hashSizeInBits = 256;
                        break;
                    default:
                        if (TraceBase.IncludeWarning)
                        {
                            TraceBase.Warning("The configured InstallationSettings.CertificateHashAlgorithm is not supported! HashAlgorithm: " + applicationSettings.InstallationSettings.CertificateHashAlgorithm);
                        }

                        break;
                }
            }

            return hashSizeInBits;
        }

        /// <summary>
        /// Returns null when there are no installation settings or neither a hash algorithm nor a
        /// key length is set. Otherwise zero fields leave that size unconstrained. Example:
        /// algorithm sha384 with key length 0 gives a non-null configuration with both sizes 0,
        /// which constrains nothing.
        /// </summary>
        public static CertificateConfiguration? GetCertificateConfigurationFromInstallSettings(IConfiguration applicationSettings)
        {
            if ((applicationSettings.InstallationSettings == null) ||
                (string.IsNullOrEmpty(applicationSettings.InstallationSettings.CertificateHashAlgorithm) && (applicationSettings.InstallationSettings.CertificateKeyLength == 0)))
            {
                return null;
            }

            return new CertificateConfiguration
            {
                KeySize = GetKeySizeFromApplicationSettings(applicationSettings),
                HashSize = GetHashSizeFromApplicationSettings(applicationSettings)
            };
        }

        /// <summary>
        /// Updates cid.SubjectName in place and leaves a null subject name untouched.
        /// </summary>
        public static void ReplaceLocalhostInSubjectName(string hostName, CertificateIdentifier cid)
        {
            var subjectName = cid.SubjectName;

            if (subjectName != null)
            {
                cid.SubjectName = ReplaceLocalhostInSubjectName(hostName, subjectName);
            }
        }

        public static string? ReplaceLocalhostInSubjectName(string hostName, string? subjectName)
        {
            if (subjectName != null)
            {
                if (!subjectName.Contains("CN=") && TraceBase.IncludeWarning)
                {
                    TraceBase.Warning("SubjectName does not specify a CommonName. SubjectName: " + subjectName);
                }

                if (subjectName.Contains("DC=localhost"))
                {
                    subjectName = subjectName.Replace("DC=localhost", "DC=" + hostName);
                }

                if (subjectName.Contains("@localhost"))
                {
                    subjectName = subjectName.Replace("@localhost", "@" + hostName);
                }
            }

            return subjectName;
        }
    }
}
