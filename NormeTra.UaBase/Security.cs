/*
 * Defines the certificate, crypto, store and validator abstractions, with concrete validator,
 * store and helper code behind them. DefaultCertificateValidator checks a certificate's lifetime,
 * application URI and trust, in that order, and lets a CertificateValidation handler overrule a
 * failure. To decide trust it builds an issuer chain by subject name from the IssuersStore and
 * TrustedStore settings and checks each signature with X509Chain. DefaultCertificateStore keeps
 * certificates and CRLs in memory under one lock. DirectoryCertificateStore fills that store from
 * a folder when it is constructed and writes each later Add, Remove and AddCRLs change back to
 * disk. SecurityUtils holds the helpers for distinguished names, DER chains, subject alternative
 * names, policy key sizes, signing and P_hash key derivation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A certificate (read off Certificate).
    /// </summary>
    public interface ICertificate
    {
        string CommonName { get; }
        string Thumbprint { get; }
        string SubjectName { get; }
        string IssuerName { get; }
        X500DistinguishedName Subject { get; }
        X500DistinguishedName Issuer { get; }
        DateTime ValidTo { get; }
        DateTime ValidFrom { get; }
        ushort HashSize { get; }
        ushort PublicKeySize { get; }
        bool HasPrivateKey { get; }
        bool IsSelfSigned { get; }
        string ApplicationUri { get; }
        IEnumerable<string> DomainNames { get; }
        /// <summary>
        /// With includeChain false, callers such as DirectoryCertificateStore.Add expect just the
        /// certificate's own DER bytes.
        /// </summary>
        byte[] GetRawData(bool includeChain = false);
        object PublicKey { get; }
        IList<ICertificate> Issuers { get; }
        /// <summary>
        /// Settable so that stores can record where a certificate lives:
        /// DefaultCertificateStore.Add sets it on newly appended entries, and
        /// DirectoryCertificateStore.Load sets it on loaded ones.
        /// </summary>
        string StorePath { get; set; }
        /// <summary>
        /// The X509Certificate2 behind the abstraction; IsSignedBy, GetHashSize and the PFX export
        /// in DirectoryCertificateStore.Add all work on it directly.
        /// </summary>
        X509Certificate2 InternalCertificate { get; }
    }

    /// <summary>
    /// The algorithms of a security policy (read off NoSecurityCryptoProvider and DefaultRsaCryptoProvider).
    /// </summary>
    public interface ICryptoProvider : IDisposable
    {
        string AsymmetricEncryptionAlgorithmUri { get; }
        string AsymmetricSignatureAlgorithmUri { get; }
        int SymmetricInitializationVectorSize { get; }
        int SymmetricSigningKeySize { get; }
        int SymmetricEncryptingKeySize { get; }
        int SymmetricBlockSize { get; }
        int SecureChannelNonceLength { get; }
        bool IsCertificateAllowed(ICertificate certificate);
        /// <summary>
        /// Each asymmetric and symmetric operation has a size query so the caller can allocate the
        /// output segment first; SecurityUtils.Sign uses GetAsymmetricSignatureSize this way before
        /// AsymmetricSign fills the buffer.
        /// </summary>
        int GetAsymmetricPlainTextDataSize(ICertificate certificate, int cipherTextLength);
        void AsymmetricDecrypt(ICertificate certificate, ArraySegment<byte> cipherText, ArraySegment<byte> plainText);
        int GetAsymmetricEncryptedDataSize(ICertificate certificate, int plainTextLength);
        int GetAsymmetricPadding(ICertificate certificate, int plainTextLength);
        void AsymmetricEncrypt(ICertificate certificate, ArraySegment<byte> plainText, ArraySegment<byte> cipherText);
        int GetAsymmetricSignatureSize(ICertificate signingCertificate);
        void AsymmetricSign(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);
        bool AsymmetricVerify(ICertificate certificate, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);
        byte[][] DeriveKeys(byte[] secret, byte[] seed, params int[] lengths);
        void GetRandomBytes(byte[] buffer, int offset, int count);
        int GetSymmetricPadding(int plainTextLength);
        int GetSymmetricPlainTextDataSize(int cipherTextLength);
        int GetSymmetricSignatureSize();
        void SymmetricDecrypt(byte[] key, byte[] iv, ArraySegment<byte> cipherText, ArraySegment<byte> plainText);
        void SymmetricEncrypt(byte[] key, byte[] iv, ArraySegment<byte> plainText, ArraySegment<byte> cipherText);
        void SymmetricSign(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);
        bool SymmetricVerify(byte[] key, ArraySegment<byte> dataToSign, ArraySegment<byte> signature);
    }

    /// <summary>
    /// Creates the security objects of an application (read off DefaultSecurityProvider).
    /// </summary>
    public interface ISecurityProvider
    {
        ICertificateFactory CreateCertificateFactory();
        /// <summary>
        /// SecurityUtils.CreateStore forwards its arguments to this overload unchanged.
        /// </summary>
        ICertificateStore CreateCertificateStore(string storePath, bool noPrivateKeys, bool readOnly);
        ICertificateStore CreateCertificateStore(CertificateStoreSettings settings);
        bool IsSupportedPolicy(string securityPolicyUri);
        ICertificateValidator CreateCertificateValidator(CertificateValidatorSettings settings);
        ICryptoProvider CreateCryptoProvider(CryptoProviderSettings settings);
        ISecureChannel CreateSecureChannel(SecureChannelSettings settings);
    }

    /// <summary>
    /// Creates certificates (called by CertificateHelper).
    /// </summary>
    public interface ICertificateFactory : IDisposable
    {
        ICertificate CreateCertificate(string storePath, CreateCertificateSettings settings);
        byte[] CreateCertificateRequest(CertificateKeyPair certificate, CreateRequestSettings settings);
        ICertificate UpdateCertificate(ICertificate signedCertificate, ICertificate privateKeyCertificate);
    }

    /// <summary>
    /// A certificate revocation list (X.509 CRL).
    /// </summary>
    public interface ICertificateRevocationList
    {
        byte[] RawData { get; }
        string IssuerName { get; }
    }

    /// <summary>
    /// A DER encoded X.509 CRL (RFC 5280, 5.1): its issuer and time of issue are read from the TBSCertList.
    /// </summary>
    public class CertificateRevocationList : ICertificateRevocationList
    {
        public CertificateRevocationList(byte[] rawData)
        {
            // The bytes are kept exactly as passed in, because DirectoryCertificateStore writes
            // RawData to disk and names the file after its SHA-1 hash.
            RawData = rawData ?? throw new ArgumentNullException(nameof(rawData));

            // The first ReadSequence opens the outer CertificateList, and the second reads its
            // first element, the tbsCertList; the fields after it (signature algorithm and
            // signature value) are never read.
            var tbs = new AsnReader(rawData, AsnEncodingRules.DER).ReadSequence().ReadSequence();

            // The version INTEGER is optional and appears only in v2 CRLs, so it is consumed only
            // when the next tag is an INTEGER; otherwise the issuer would be read at the wrong
            // position.
            if (tbs.PeekTag().HasSameClassAndValue(Asn1Tag.Integer))
            {
                tbs.ReadInteger();
            }

            // Skips the signature AlgorithmIdentifier, which precedes the issuer Name.
            tbs.ReadSequence();
            // The complete encoded Name is handed to X500DistinguishedName so that its string form
            // can later be compared with SecurityUtils.CompareDistinguishedName, for example when
            // AddCRLs replaces CRLs of the same issuer.
            IssuerName = new X500DistinguishedName(tbs.ReadEncodedValue().ToArray()).Name;
            // thisUpdate is a Time CHOICE, so the tag decides between UTCTime and GeneralizedTime;
            // nextUpdate, the revoked entries and the extensions are left unread.
            ThisUpdate = tbs.PeekTag().HasSameClassAndValue(Asn1Tag.UtcTime) ? tbs.ReadUtcTime().UtcDateTime : tbs.ReadGeneralizedTime().UtcDateTime;
        }

        public byte[] RawData { get; private set; }

        public string IssuerName { get; private set; }

        public DateTime ThisUpdate { get; private set; }
    }

    /// <summary>
    /// A store of certificates.
    /// </summary>
    public interface ICertificateStore : IEnumerable<ICertificate>, IDisposable
    {
        ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey, string password);
        ICertificate Find(string thumbprint, bool needPrivateKey);
        void Add(ICertificate certificate, bool replaceExisting, bool includePrivateKey);
        bool Remove(string thumbprint);
        void AddCRLs(IList<ICertificateRevocationList> crls, bool replaceExisting);
        ICertificateRevocationList ParseCRL(byte[] rawData);
    }

    /// <summary>
    /// Validates certificates against the trust lists.
    /// </summary>
    public interface ICertificateValidator
    {
        void Validate(ICertificate certificate, IList<ICertificate> issuers);
        void Validate(ICertificate certificate, IList<ICertificate> issuers, string applicationUri, string endpointUrl, object connectionData);
        IList<ICertificate> GetIssuers(ICertificate certificate);
    }

    /// <summary>
    /// The public key algorithm of a certificate type.
    /// </summary>
    public enum PublicKeyAlgorithm
    {
        Rsa,
        Ecc
    }

    /// <summary>
    /// The hash algorithm of a certificate type.
    /// </summary>
    public enum HashAlgorithm
    {
        Sha1,
        Sha256,
        Sha384,
        Sha512
    }

    /// <summary>
    /// The URIs of the security policies.
    /// </summary>
    public static class SecurityPolicies
    {
        /// <summary>
        /// Code in this file compares these URIs with exact ordinal equality, so a URI that differs
        /// in case or has trailing characters counts as an unknown policy.
        /// </summary>
        public const string None = "http://opcfoundation.org/UA/SecurityPolicy#None";
        public const string Basic128Rsa15 = "http://opcfoundation.org/UA/SecurityPolicy#Basic128Rsa15";
        public const string Basic256 = "http://opcfoundation.org/UA/SecurityPolicy#Basic256";
        public const string Basic256Sha256 = "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256";
        public const string Aes128_Sha256_RsaOaep = "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep";
        public const string Aes256_Sha256_RsaPss = "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss";
    }

    /// <summary>
    /// The security policy URIs under the name DefaultSecureChannel uses.
    /// </summary>
    public static class SecurityPolicyUri
    {
        public const string None = SecurityPolicies.None;
    }

    /// <summary>
    /// Identifies a certificate by store, subject and thumbprint.
    /// </summary>
    public class CertificateIdentifier
    {
        public string StorePath { get; set; }

        public string SubjectName { get; set; }

        public string Thumbprint { get; set; }
    }

    /// <summary>
    /// Validates certificates: lifetime, trust list (thumbprint or trusted issuer), otherwise the CertificateValidation event decides.
    /// </summary>
    public class DefaultCertificateValidator : ICertificateValidator, IDisposable
    {
        /// <summary>
        /// Used only to store the provider at construction; the validation path reads its stores
        /// from Settings.
        /// </summary>
        private readonly ISecurityProvider m_securityProvider;
        /// <summary>
        /// When true, only a BadCertificateUntrusted failure starts out accepted; time and URI
        /// failures still need a handler to accept them.
        /// </summary>
        private readonly bool m_autoAcceptUntrusted;
        /// <summary>
        /// Thumbprints of accepted certificates, filled only when Settings.CacheAfterValidation is
        /// set. The set is shared by all callers, so each access locks it.
        /// </summary>
        private readonly HashSet<string> m_validated = new HashSet<string>();

        public DefaultCertificateValidator(ISecurityProvider securityProvider, CertificateValidatorSettings settings, bool autoAcceptUntrusted)
        {
            m_securityProvider = securityProvider;
            // Settings is assigned only here, so afterwards it is never null; the stores inside it
            // may still be null and are checked where they are used.
            Settings = settings ?? new CertificateValidatorSettings();
            m_autoAcceptUntrusted = autoAcceptUntrusted;
        }

        public CertificateValidatorSettings Settings { get; private set; }

        public event EventHandler<CertificateValidationEventArgs> CertificateValidation;

        public void Validate(ICertificate certificate)
        {
            // Uses the certificate's own Issuers list; a null certificate passes null here and is
            // then rejected with ArgumentNullException by the full overload.
            Validate(certificate, certificate?.Issuers, null, null, null);
        }

        public void Validate(ICertificate certificate, IList<ICertificate> issuers)
        {
            Validate(certificate, issuers, null, null, null);
        }

        /// <summary>
        /// Only the first failed check is reported: a certificate that is both expired and carries
        /// the wrong URI fails with BadCertificateTimeInvalid. A rejection ends in a
        /// StatusException carrying that code, and an accepted certificate simply returns.
        /// </summary>
        public virtual void Validate(ICertificate certificate, IList<ICertificate> issuers, string applicationUri, string endpointUrl, object connectionData)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            // A cached thumbprint returns at once, with no lifetime, URI or trust check, until
            // Dispose clears the cache.
            lock (m_validated)
            {
                if (m_validated.Contains(certificate.Thumbprint))
                {
                    return;
                }
            }

            StatusCode error = StatusCodes.Good;

            // Compares against local time, and both bounds are exclusive: a certificate whose
            // ValidTo has just passed fails here.
            if (certificate.ValidFrom > DateTime.Now || certificate.ValidTo < DateTime.Now)
            {
                error = StatusCodes.BadCertificateTimeInvalid;
            }
            else if (!string.IsNullOrEmpty(applicationUri) && certificate.ApplicationUri != applicationUri)
            {
                error = StatusCodes.BadCertificateUriInvalid;
            }
            else if (!IsTrusted(certificate, issuers))
            {
                error = StatusCodes.BadCertificateUntrusted;
            }

            // Handlers run only for a failure. They see the preset Accept value and may set Accept
            // or AcceptAll to let the certificate through.
            if (StatusCode.IsBad(error))
            {
                var args = new CertificateValidationEventArgs(this, endpointUrl, Settings.TrustedStore, Settings.IssuersStore, error, certificate, issuers, connectionData);
                args.Accept = m_autoAcceptUntrusted && error.Code == StatusCodes.BadCertificateUntrusted;
                CertificateValidation?.Invoke(this, args);

                // On a final rejection the certificate is first copied into RejectedStore, if one
                // is configured, replacing any entry with the same thumbprint and leaving out the
                // private key, and only then is the exception thrown.
                if (!args.Accept && !args.AcceptAll)
                {
                    Settings.RejectedStore?.Add(certificate, true, false);
                    throw new StatusException(error.Code, "Certificate " + certificate.SubjectName + " is not valid.");
                }
            }

            // Certificates that a handler accepted are cached as well, so a repeat call with the
            // same thumbprint skips both the checks and the event.
            if (Settings.CacheAfterValidation)
            {
                lock (m_validated)
                {
                    m_validated.Add(certificate.Thumbprint);
                }
            }
        }

        /// <summary>
        /// Walks upward by issuer name, looking in IssuersStore before TrustedStore. The walk stops
        /// at a self-signed certificate, at an issuer that cannot be found, or at a thumbprint
        /// already collected, which keeps a circular chain from looping. The result excludes the
        /// certificate itself, so a self-signed certificate yields an empty list. No signature is
        /// checked here; IsTrusted does that.
        /// </summary>
        public IList<ICertificate> GetIssuers(ICertificate certificate)
        {
            var issuers = new List<ICertificate>();
            var current = certificate;

            while (current != null && !current.IsSelfSigned)
            {
                ICertificate issuer = FindBySubject(Settings.IssuersStore, current.IssuerName) ?? FindBySubject(Settings.TrustedStore, current.IssuerName);

                if (issuer == null || issuers.Any(i => i.Thumbprint == issuer.Thumbprint))
                {
                    break;
                }

                issuers.Add(issuer);
                current = issuer;
            }

            return issuers;
        }

        /// <summary>
        /// Forgets the certificates validated so far.
        /// </summary>
        public void Dispose()
        {
            // Only the cache is cleared, so the validator stays usable after Dispose.
            lock (m_validated)
            {
                m_validated.Clear();
            }
        }

        private static ICertificate FindBySubject(ICertificateStore store, string subjectName)
        {
            if (store == null)
            {
                return null;
            }

            // Enumerating a DefaultCertificateStore works on a copy taken under its lock, so the
            // search does not hold the store's lock; the first certificate whose subject matches
            // wins.
            return store.FirstOrDefault(c => SecurityUtils.CompareDistinguishedName(c.SubjectName, subjectName));
        }

        private bool IsTrusted(ICertificate certificate, IList<ICertificate> issuers)
        {
            var trusted = Settings.TrustedStore;

            if (trusted == null)
            {
                return false;
            }

            // A direct thumbprint match is accepted without any signature check.
            if (trusted.Find(certificate.Thumbprint, false) != null)
            {
                return true;
            }

            // Supplied issuers take precedence and must be in order, starting with the direct
            // issuer, because each entry is checked as the signer of the one before it.
            var chain = (issuers != null && issuers.Count > 0) ? issuers : GetIssuers(certificate);
            var current = certificate;

            foreach (var issuer in chain)
            {
                if (!IsSignedBy(current, issuer))
                {
                    return false;
                }

                if (trusted.Find(issuer.Thumbprint, false) != null)
                {
                    return true;
                }

                current = issuer;
            }

            return false;
        }

        /// <summary>
        /// Decides whether the issuer signed the certificate by building an X509Chain with the
        /// issuer as its only custom root. Revocation checks are off, and AllFlags makes the chain
        /// tolerate other problems such as an expired issuer. Build's return value is ignored: the
        /// result depends on the issuer sitting at position 1 of the chain and on the leaf element
        /// having no NotSignatureValid status.
        /// </summary>
        private static bool IsSignedBy(ICertificate certificate, ICertificate issuer)
        {
            using (var x509Chain = new X509Chain())
            {
                x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                x509Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;
                x509Chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                x509Chain.ChainPolicy.CustomTrustStore.Add(issuer.InternalCertificate);
                x509Chain.ChainPolicy.ExtraStore.Add(issuer.InternalCertificate);
                x509Chain.Build(certificate.InternalCertificate);

                // When the issuer did not sign the certificate, the chain cannot link to it,
                // leaving fewer than two elements or another certificate in the second slot.
                if (x509Chain.ChainElements.Count < 2 || !string.Equals(x509Chain.ChainElements[1].Certificate.Thumbprint, issuer.InternalCertificate.Thumbprint, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return !x509Chain.ChainElements[0].ChainElementStatus.Any(s => s.Status == X509ChainStatusFlags.NotSignatureValid);
            }
        }
    }

    /// <summary>
    /// A certificate store held in memory (store paths "CurrentProcess..." and "/dev/null").
    /// </summary>
    public class DefaultCertificateStore : ICertificateStore
    {
        /// <summary>
        /// Both the certificate list and the lock object for it and for m_crls. Entries keep
        /// insertion order, which decides the winner in Find.
        /// </summary>
        protected readonly List<ICertificate> m_certificates = new List<ICertificate>();

        /// <summary>
        /// Settings is not checked for null here, but StorePath, Add and DirectoryCertificateStore
        /// read it, so a null value fails at that later point.
        /// </summary>
        public DefaultCertificateStore(ISecurityProvider provider, CertificateStoreSettings settings)
        {
            SecurityProvider = provider;
            Settings = settings;
        }

        public ISecurityProvider SecurityProvider { get; private set; }

        public CertificateStoreSettings Settings { get; private set; }

        public string StorePath => Settings.StorePath;

        /// <summary>
        /// A linear scan in insertion order that returns the first entry passing every filter. An
        /// empty or null thumbprint or subject matches anything, so Find(null, null, true, null)
        /// returns the first certificate that has a private key.
        /// </summary>
        public virtual ICertificate Find(string subjectName, string thumbprint, bool needPrivateKey, string password)
        {
            lock (m_certificates)
            {
                foreach (var certificate in m_certificates)
                {
                    if (!string.IsNullOrEmpty(thumbprint) && !string.Equals(certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(subjectName) && !SecurityUtils.CompareDistinguishedName(certificate.SubjectName, subjectName))
                    {
                        continue;
                    }

                    if (needPrivateKey && !certificate.HasPrivateKey)
                    {
                        continue;
                    }

                    return certificate;
                }
            }

            return null;
        }

        public ICertificate Find(string thumbprint, bool needPrivateKey)
        {
            return Find(null, thumbprint, needPrivateKey, null);
        }

        /// <summary>
        /// The read-only check comes before the lock, so nothing changes on a read-only store. The
        /// duplicate test here compares thumbprints with ordinal ==, while Find and Remove ignore
        /// case.
        /// </summary>
        public virtual void Add(ICertificate certificate, bool replaceExisting, bool includePrivateKey)
        {
            if (Settings.ReadOnly)
            {
                throw new StatusException(StatusCodes.BadNotWritable, "The certificate store is read only.");
            }

            lock (m_certificates)
            {
                int index = m_certificates.FindIndex(c => c.Thumbprint == certificate.Thumbprint);

                if (index >= 0)
                {
                    // A replacement takes over the old slot but does not get StorePath assigned;
                    // only a newly appended certificate does.
                    if (replaceExisting)
                    {
                        m_certificates[index] = certificate;
                    }

                    return;
                }

                m_certificates.Add(certificate);
                certificate.StorePath = StorePath;
            }
        }

        public virtual bool Remove(string thumbprint)
        {
            lock (m_certificates)
            {
                // Removes every entry with that thumbprint, ignoring case, and reports whether any
                // were removed.
                return m_certificates.RemoveAll(c => string.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)) > 0;
            }
        }

        /// <summary>
        /// Holds the CRLs, guarded by the m_certificates lock rather than a lock of its own.
        /// </summary>
        protected readonly List<ICertificateRevocationList> m_crls = new List<ICertificateRevocationList>();

        /// <summary>
        /// Adds CRLs; with replaceExisting the CRLs of the same issuers are dropped first.
        /// </summary>
        public virtual void AddCRLs(IList<ICertificateRevocationList> crls, bool replaceExisting)
        {
            lock (m_certificates)
            {
                foreach (var crl in crls)
                {
                    // The removal runs before each CRL is added, so when one call passes two CRLs
                    // from the same issuer with replaceExisting set, only the later one remains.
                    if (replaceExisting)
                    {
                        m_crls.RemoveAll(c => SecurityUtils.CompareDistinguishedName(c.IssuerName, crl.IssuerName));
                    }

                    m_crls.Add(crl);
                }
            }
        }

        /// <summary>
        /// Only parses the bytes; the result joins the store only when it is passed to AddCRLs.
        /// </summary>
        public ICertificateRevocationList ParseCRL(byte[] rawData)
        {
            return new CertificateRevocationList(rawData);
        }

        public IEnumerator<ICertificate> GetEnumerator()
        {
            lock (m_certificates)
            {
                // Returns an enumerator over a snapshot taken under the lock, so callers can
                // enumerate while other threads call Add or Remove.
                return new List<ICertificate>(m_certificates).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// A certificate store in a folder: public certificates in certs/ (*.der), private keys in private/ (*.pfx).
    /// </summary>
    public class DirectoryCertificateStore : DefaultCertificateStore
    {
        /// <summary>
        /// The folder is read once, here, before the object is used; files changed on disk
        /// afterwards by anyone else are not picked up.
        /// </summary>
        public DirectoryCertificateStore(ISecurityProvider provider, CertificateStoreSettings settings) : base(provider, settings)
        {
            Load();
        }

        private string CertsPath => Path.Combine(StorePath, "certs");

        private string PrivatePath => Path.Combine(StorePath, "private");

        private string CrlPath => Path.Combine(StorePath, "crl");

        /// <summary>
        /// Certificates are loaded straight into the list, bypassing Add, so a read-only store
        /// still loads and no files are rewritten. A certs/X.der file pairs with private/X.pfx by
        /// base name; when that PFX exists and private keys are allowed, the certificate loaded
        /// from the PFX replaces the DER one. Add names files by thumbprint, so what it writes
        /// loads back as a pair.
        /// </summary>
        private void Load()
        {
            if (Directory.Exists(CertsPath))
            {
                foreach (var file in Directory.GetFiles(CertsPath, "*.der"))
                {
                    var certificate = new Certificate(file) { StorePath = StorePath };
                    var pfx = Path.Combine(PrivatePath, Path.GetFileNameWithoutExtension(file) + ".pfx");

                    if (!Settings.NoPrivateKeys && File.Exists(pfx))
                    {
                        certificate = Certificate.LoadPrivateKey(pfx, null);
                        certificate.StorePath = StorePath;
                    }

                    m_certificates.Add(certificate);
                }
            }

            if (Directory.Exists(CrlPath))
            {
                foreach (var file in Directory.GetFiles(CrlPath, "*.crl"))
                {
                    // A malformed .crl file makes the CertificateRevocationList constructor throw,
                    // which fails the store's construction.
                    m_crls.Add(new CertificateRevocationList(File.ReadAllBytes(file)));
                }
            }
        }

        /// <summary>
        /// Adds the CRLs and writes the CRLs of the store to crl/ (one file per CRL, named after its SHA-1 hash).
        /// </summary>
        public override void AddCRLs(IList<ICertificateRevocationList> crls, bool replaceExisting)
        {
            // Memory is updated first, and then the crl folder is rewritten from the whole
            // in-memory list, so files for CRLs removed by replaceExisting disappear too. Two
            // identical CRLs have the same hash, so they end up as a single file.
            base.AddCRLs(crls, replaceExisting);

            Directory.CreateDirectory(CrlPath);

            foreach (var file in Directory.GetFiles(CrlPath, "*.crl"))
            {
                File.Delete(file);
            }

            lock (m_certificates)
            {
                foreach (var crl in m_crls)
                {
                    File.WriteAllBytes(Path.Combine(CrlPath, Convert.ToHexString(SHA1.HashData(crl.RawData)) + ".crl"), crl.RawData);
                }
            }
        }

        public override void Add(ICertificate certificate, bool replaceExisting, bool includePrivateKey)
        {
            // Calling the base first means a read-only store throws before anything is written to
            // disk.
            base.Add(certificate, replaceExisting, includePrivateKey);

            Directory.CreateDirectory(CertsPath);
            var name = certificate.Thumbprint;
            // The DER file is written even when the base kept an existing entry because
            // replaceExisting was false.
            File.WriteAllBytes(Path.Combine(CertsPath, name + ".der"), certificate.GetRawData(false));

            // A PFX is written only when the caller asks for it, the certificate has a private
            // key, and the store allows private keys; the export uses no password, matching the
            // null password Load passes.
            if (includePrivateKey && certificate.HasPrivateKey && !Settings.NoPrivateKeys)
            {
                Directory.CreateDirectory(PrivatePath);
                File.WriteAllBytes(Path.Combine(PrivatePath, name + ".pfx"), certificate.InternalCertificate.Export(X509ContentType.Pfx));
            }
        }

        public override bool Remove(string thumbprint)
        {
            // The files are deleted by thumbprint name even when no in-memory entry matched, and
            // deleting either file also makes the result true.
            bool removed = base.Remove(thumbprint);

            foreach (var file in new[] { Path.Combine(CertsPath, thumbprint + ".der"), Path.Combine(PrivatePath, thumbprint + ".pfx") })
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                    removed = true;
                }
            }

            return removed;
        }
    }

    /// <summary>
    /// Helpers for certificates, names and keys.
    /// </summary>
    public static class SecurityUtils
    {
        /// <summary>
        /// The OID of the subjectAltName extension, used to look it up in the certificate's
        /// extension collection.
        /// </summary>
        private const string SubjectAltNameOid = "2.5.29.17";

        public static bool AreDomainsEqual(string domain1, string domain2)
        {
            // Trailing dots and letter case are ignored, so "Host.Example." equals "host.example";
            // two nulls also compare as equal.
            return string.Equals(domain1?.TrimEnd('.'), domain2?.TrimEnd('.'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splits a distinguished name into its "KEY=value" fields.
        /// </summary>
        public static List<string> ParseDistinguishedName(string name)
        {
            // Splits on ',' or '/' outside double quotes and keeps the quote characters in the
            // value, so cn=Server, O="A, B" gives CN=Server and O="A, B". A leading '/', as in
            // /CN=x/O=y, produces an empty piece, which AddField drops.
            var fields = new List<string>();

            if (string.IsNullOrEmpty(name))
            {
                return fields;
            }

            var current = new System.Text.StringBuilder();
            bool quoted = false;

            foreach (char ch in name)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                }

                if ((ch == ',' || ch == '/') && !quoted)
                {
                    AddField(fields, current.ToString());
                    current.Clear();
                    continue;
                }

                current.Append(ch);
            }

            AddField(fields, current.ToString());
            return fields;
        }

        private static void AddField(List<string> fields, string field)
        {
            field = field.Trim();
            int index = field.IndexOf('=');

            // Pieces without an '=' after at least one key character are dropped; the key is
            // trimmed and upper-cased and the value trimmed, so " cn = a " becomes "CN=a".
            if (index > 0)
            {
                fields.Add(field.Substring(0, index).Trim().ToUpperInvariant() + "=" + field.Substring(index + 1).Trim());
            }
        }

        /// <summary>
        /// Ignores field order and letter case: "CN=A, O=B" equals "o=b,cn=a" because both sort to
        /// CN=..., O=... and are then compared case-insensitively. Null and an empty string both
        /// parse to zero fields and therefore compare as equal.
        /// </summary>
        public static bool CompareDistinguishedName(string name1, string name2)
        {
            if (string.Equals(name1, name2, StringComparison.Ordinal))
            {
                return true;
            }

            var fields1 = ParseDistinguishedName(name1);
            var fields2 = ParseDistinguishedName(name2);

            // Differing field counts settle the result without sorting, so a name with an extra
            // field never matches.
            if (fields1.Count != fields2.Count)
            {
                return false;
            }

            var sorted1 = fields1.Select(f => f.Trim('"')).OrderBy(f => f, StringComparer.Ordinal).ToList();
            var sorted2 = fields2.Select(f => f.Trim('"')).OrderBy(f => f, StringComparer.Ordinal).ToList();

            for (int ii = 0; ii < sorted1.Count; ii++)
            {
                if (!string.Equals(sorted1[ii], sorted2[ii], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Expects fields as ParseDistinguishedName returns them, with upper-case keys, because the
        /// "CN=" prefix check is case-sensitive. The first CN wins and its surrounding quotes are
        /// removed.
        /// </summary>
        public static bool TryGetCommonName(IEnumerable<string> fields, out string commonName)
        {
            commonName = null;

            foreach (var field in fields)
            {
                if (field.StartsWith("CN=", StringComparison.Ordinal))
                {
                    commonName = field.Substring(3).Trim('"');
                    return true;
                }
            }

            return false;
        }

        public static byte[] Concat(params byte[][] arrays)
        {
            // Null arrays are skipped, so Concat(null, data) returns a copy of data, and calling
            // it with no arrays returns an empty array.
            var result = new List<byte>();

            foreach (var array in arrays)
            {
                if (array != null)
                {
                    result.AddRange(array);
                }
            }

            return result.ToArray();
        }

        public static byte[] GetNonce(int length)
        {
            // The bytes come from the platform's cryptographic random number generator.
            return RandomNumberGenerator.GetBytes(length);
        }

        public static bool IsWindowStorePath(string storePath)
        {
            // Only a "LocalMachine\" or "CurrentUser\" prefix counts, in any letter case; a
            // forward slash or a bare store name does not match.
            return storePath != null &&
                (storePath.StartsWith("LocalMachine\\", StringComparison.OrdinalIgnoreCase) ||
                 storePath.StartsWith("CurrentUser\\", StringComparison.OrdinalIgnoreCase));
        }

        public static ICertificateStore CreateStore(ISecurityProvider securityProvider, string storePath, bool noPrivateKeys, bool readOnly)
        {
            return securityProvider.CreateCertificateStore(storePath, noPrivateKeys, readOnly);
        }

        public static ushort GetPublicKeySize(ICertificate certificate)
        {
            return (ushort)PlatformUtils.GetPublicKeySize(certificate);
        }

        /// <summary>
        /// The size in bits of the hash of the certificate's signature algorithm.
        /// </summary>
        public static ushort GetHashSize(ICertificate certificate)
        {
            // Works from the algorithm's friendly name, so "sha256RSA" gives 256; names that start
            // with none of these prefixes, including a null name, give 0.
            string name = certificate.InternalCertificate.SignatureAlgorithm.FriendlyName ?? string.Empty;

            if (name.StartsWith("sha512", StringComparison.OrdinalIgnoreCase)) return 512;
            if (name.StartsWith("sha384", StringComparison.OrdinalIgnoreCase)) return 384;
            if (name.StartsWith("sha256", StringComparison.OrdinalIgnoreCase)) return 256;
            if (name.StartsWith("sha1", StringComparison.OrdinalIgnoreCase)) return 160;
            return 0;
        }

        /// <summary>
        /// Whether the key of the certificate fits the key sizes of the security policy.
        /// </summary>
        public static bool DoesCertificateSupportSecurityPolicy(ICertificate certificate, string securityPolicyUri)
        {
            // Policy None accepts any certificate, including null, before the null check below
            // runs.
            if (securityPolicyUri == SecurityPolicies.None)
            {
                return true;
            }

            if (certificate == null)
            {
                return false;
            }

            // Both ranges are inclusive: a 2048-bit key fits both groups, a 1024-bit key only the
            // older one, and a 4096-bit key only the newer one. Any URI not listed returns false.
            int keySize = certificate.PublicKeySize;

            switch (securityPolicyUri)
            {
                case SecurityPolicies.Basic128Rsa15:
                case SecurityPolicies.Basic256:
                    return keySize >= 1024 && keySize <= 2048;
                case SecurityPolicies.Basic256Sha256:
                case SecurityPolicies.Aes128_Sha256_RsaOaep:
                case SecurityPolicies.Aes256_Sha256_RsaPss:
                    return keySize >= 2048 && keySize <= 4096;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Loads the first certificate of a DER blob that may hold a chain.
        /// </summary>
        public static ICertificate LoadCertificate(byte[] rawData, bool extractIssuers)
        {
            if (rawData == null || rawData.Length == 0)
            {
                return null;
            }

            // Only the first blob is the certificate; the ones after it become its Issuers only
            // when extractIssuers is set. A leaf followed by an intermediate gives the leaf with
            // Issuers holding the intermediate.
            var blobs = SplitChain(rawData);
            var certificate = new Certificate(blobs[0], false);

            if (extractIssuers)
            {
                for (int ii = 1; ii < blobs.Count; ii++)
                {
                    certificate.Issuers.Add(new Certificate(blobs[ii], false));
                }
            }

            return certificate;
        }

        /// <summary>
        /// Loads the issuer certificates that follow the first certificate of a DER blob.
        /// </summary>
        public static ICertificate[] LoadCertificateChain(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
            {
                return new ICertificate[0];
            }

            // Skipping the first blob means a blob with a single certificate yields an empty
            // array.
            return SplitChain(rawData).Skip(1).Select(b => (ICertificate)new Certificate(b, false)).ToArray();
        }

        /// <summary>
        /// Reads consecutive top-level DER elements: ReadEncodedValue returns one complete
        /// tag-length-value element, and slicing past it moves on to the next. Two certificates of
        /// 900 and 1100 bytes give two blobs. Bytes after the last complete element that do not
        /// decode make AsnReader throw.
        /// </summary>
        private static List<byte[]> SplitChain(byte[] rawData)
        {
            var blobs = new List<byte[]>();
            var remaining = new ReadOnlyMemory<byte>(rawData);

            while (remaining.Length > 0)
            {
                var reader = new AsnReader(remaining, AsnEncodingRules.DER);
                var encoded = reader.ReadEncodedValue();
                blobs.Add(encoded.ToArray());
                remaining = remaining.Slice(encoded.Length);
            }

            return blobs;
        }

        public static string GetApplicationUriFromCertficate(X509Certificate2 certificate)
        {
            // Tag 6 is the URI form; the first one found is used, or null when there is none.
            return GetAlternateNames(certificate, 6).FirstOrDefault();
        }

        public static IEnumerable<string> GetDomainsFromCertficate(X509Certificate2 certificate)
        {
            // DNS names come first, followed by the IP addresses in their text form.
            return GetAlternateNames(certificate, 2).Concat(GetAlternateNames(certificate, 7));
        }

        /// <summary>
        /// Reads the subject alternative names with the given GeneralName tag (2 dNSName, 6 URI, 7 iPAddress).
        /// </summary>
        private static List<string> GetAlternateNames(X509Certificate2 certificate, int tag)
        {
            var names = new List<string>();
            // The indexer returns null when the certificate has no subjectAltName extension, which
            // leads to an empty list.
            var extension = certificate.Extensions[SubjectAltNameOid];

            if (extension == null)
            {
                return names;
            }

            var sequence = new AsnReader(extension.RawData, AsnEncodingRules.DER).ReadSequence();

            while (sequence.HasData)
            {
                var next = sequence.PeekTag();

                // The GeneralName choices are implicitly tagged, so the context-specific tag is
                // passed on to the read calls; entries with other tags are skipped whole with
                // ReadEncodedValue.
                if (next.TagClass == TagClass.ContextSpecific && next.TagValue == tag)
                {
                    if (tag == 7)
                    {
                        // An iPAddress entry holds the raw 4 or 16 address bytes, which IPAddress
                        // turns into dotted or colon notation.
                        names.Add(new System.Net.IPAddress(sequence.ReadOctetString(next)).ToString());
                    }
                    else
                    {
                        names.Add(sequence.ReadCharacterString(UniversalTagNumber.IA5String, next));
                    }
                }
                else
                {
                    sequence.ReadEncodedValue();
                }
            }

            return names;
        }

        /// <summary>
        /// Signs the data with the private key of the certificate by the asymmetric signature algorithm of the policy.
        /// </summary>
        public static SignatureData Sign(ISecurityProvider securityProvider, string securityPolicyUri, ICertificate certificate, byte[] dataToSign)
        {
            // Policy None or a missing certificate yields an empty SignatureData instead of an
            // error.
            if (securityPolicyUri == SecurityPolicies.None || certificate == null)
            {
                return new SignatureData();
            }

            // A crypto provider is created for the policy on every call and disposed when the
            // signature is done.
            using (var cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri }))
            {
                // The buffer is sized by the provider first because AsymmetricSign writes into a
                // caller-supplied segment.
                var signature = new byte[cryptoProvider.GetAsymmetricSignatureSize(certificate)];
                cryptoProvider.AsymmetricSign(certificate, new ArraySegment<byte>(dataToSign), new ArraySegment<byte>(signature));

                return new SignatureData
                {
                    Algorithm = cryptoProvider.AsymmetricSignatureAlgorithmUri,
                    Signature = signature
                };
            }
        }

        /// <summary>
        /// Verifies a signature made by Sign with the public key of the certificate; policy None needs no signature.
        /// </summary>
        public static bool Verify(ISecurityProvider securityProvider, string securityPolicyUri, ICertificate certificate, byte[] dataToVerify, SignatureData signature)
        {
            // Under policy None any signature, even a missing one, verifies.
            if (securityPolicyUri == SecurityPolicies.None)
            {
                return true;
            }

            if (certificate == null || signature?.Signature == null)
            {
                return false;
            }

            using (var cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri }))
            {
                // Only the signature bytes reach the provider; the Algorithm field of the
                // SignatureData is not compared here.
                return cryptoProvider.AsymmetricVerify(certificate, new ArraySegment<byte>(dataToVerify), new ArraySegment<byte>(signature.Signature));
            }
        }

        public static byte[] PSHA1(byte[] secret, string label, byte[] data, int offset, int length)
        {
            // The HMAC is keyed with the secret and disposed once the output has been produced.
            using (var hmac = new HMACSHA1(secret))
            {
                return PSHA(hmac, label, data, offset, length);
            }
        }

        public static byte[] PSHA256(byte[] secret, string label, byte[] data, int offset, int length)
        {
            using (var hmac = new HMACSHA256(secret))
            {
                return PSHA(hmac, label, data, offset, length);
            }
        }

        /// <summary>
        /// The P_hash function of RFC 2246: output bytes offset .. offset+length of HMAC(secret, A(i) + seed), A(0) = seed, A(i) = HMAC(secret, A(i-1)).
        /// </summary>
        private static byte[] PSHA(HMAC hmac, string label, byte[] data, int offset, int length)
        {
            // The seed is the UTF-8 label followed by the data; a null label contributes nothing,
            // because Concat skips null.
            byte[] seed = Concat(label != null ? System.Text.Encoding.UTF8.GetBytes(label) : null, data);
            var output = new List<byte>();
            byte[] a = seed;

            // Each round adds one HMAC output, 20 bytes for SHA-1 and 32 for SHA-256, until offset
            // + length bytes exist. With SHA-256, offset 32 and length 32 need 64 bytes, so two
            // rounds run and bytes 32 through 63 are returned. When offset + length is 0 no round
            // runs and the result is empty.
            while (output.Count < offset + length)
            {
                a = hmac.ComputeHash(a);
                output.AddRange(hmac.ComputeHash(Concat(a, seed)));
            }

            return output.Skip(offset).Take(length).ToArray();
        }
    }
}
