using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

using System.Security.Cryptography;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A wrapper around the underlying OS certificate support. Normally known as X509Certificate2.
    /// </summary>
    /// <remarks>
    /// The purpose of this class is to provide an abstract wrapper around a certificate. 
    /// Certificates generally contain public and private key pairs. Using the class allows the
    /// application to avoid having to know details about the internal structure of the certificate.
    /// Internally the class can be filled with any underlying data structure needed to simplify
    /// direct access to certificate information.
    /// </remarks>
    [DebuggerDisplay("{m_certificate.SubjectName}")]
    public class Certificate : ICertificate, IFormattable
    {
        /// <summary>
        /// Assigned by every public constructor and never replaced afterwards. The private
        /// parameterless constructor leaves it null.
        /// </summary>
        private readonly X509Certificate2         m_certificate;
        /// <summary>
        /// Filled on the first read of CommonName and reused after that.
        /// </summary>
        private string                            m_commonName;
        /// <summary>
        /// Null until IsSelfSigned is first read, then holds the cached result.
        /// </summary>
        private bool?                             m_isSelfSigned;
        /// <summary>
        /// Null until the byte-array constructor extracts a chain or the Issuers getter creates an
        /// empty list.
        /// </summary>
        private IList<ICertificate>               m_issuers;

        /// <summary>
        /// A cache of certificates loaded from disk.
        /// </summary>
        private static readonly Dictionary<string, Certificate> s_certificates = new Dictionary<string, Certificate>();

        #region Constructors
        /// <summary>Constructs a certificate given a file path.</summary>
        /// <param name="fileName">Full pathname of the file.</param>
        /// <exception cref="ArgumentNullException">Thrown if the fileName parameter is null.</exception>
        public Certificate(string fileName)
        {
            // An empty path is also rejected, and it is reported as ArgumentNullException like a
            // null one.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            m_certificate = new X509Certificate2(fileName);
        }

        /// <summary>Constructs a certificate using a byte array for private key.</summary>
        /// <param name="privateKey">The private key byte array.</param>
        /// <param name="password">The password.</param>
        /// <exception cref="ArgumentNullException">Thrown if the privateKey parameter is null.</exception>
        public Certificate(byte[] privateKey, string password)
        {
            if (privateKey == null)
            {
                throw new ArgumentNullException(nameof(privateKey));
            }

            // The key is loaded as Exportable so it can be exported again later. A null or empty
            // password reaches X509Certificate2 as an empty string.
            m_certificate = new X509Certificate2(privateKey, FormatPassword(password), X509KeyStorageFlags.Exportable);
        }

        /// <summary>Constructs a certificate using a file path and password.</summary>
        /// <param name="fileName">Full pathname of the file.</param>
        /// <param name="password">The password.</param>
        /// <exception cref="ArgumentNullException">Thrown if the fileName parameter is null.</exception>
        public Certificate(string fileName, string password)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            // Same key flags and password handling as the byte-array overload.
            m_certificate = new X509Certificate2(fileName, FormatPassword(password), X509KeyStorageFlags.Exportable);
        }

        /// <summary>Constructs an insance using a byte array.</summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="extractIssuers">if set to <c>true</c> the issuers are extracted.</param>
        public Certificate(byte[] bytes, bool extractIssuers = true)
        {
            // The chain is parsed from the same bytes before the leaf is built. When
            // extractIssuers is false, m_issuers stays null until Issuers creates an empty list.
            if (extractIssuers)
            {
                // save the chain in case it contains elements that won't be included in the raw data
                // of the X509Certificate2.
                m_issuers = SecurityUtils.LoadCertificateChain(bytes);
            }

            // GetRawData(true) later writes the issuers saved above after this certificate's own
            // RawData.
            m_certificate = new X509Certificate2(bytes);
        }

        /// <summary>Constructs an instance with an X509Certificate2.</summary>
        /// <param name="certificate">The certificate.</param>
        public Certificate(X509Certificate2 certificate)
        {
            // The given object is stored by reference, so anything done to it elsewhere is seen
            // through this wrapper.
            m_certificate = certificate;
        }

        /// <summary>Constructs an instance using an OS handle.</summary>
        /// <param name="handle">The native handle.</param>
        public Certificate(IntPtr handle)
        {
            m_certificate = new X509Certificate2(handle);
        }

        /// <summary>Initializes an instance of a non-fully constructed basic Certificate.</summary>
        private Certificate() { }
        #endregion

        #region Public Properties

        #region ICertificate Members

        /// <summary>
        /// Gets the common name.
        /// </summary>
        /// <value>The name of the common.</value>
        public string CommonName
        {
            get
            {
                // Both null and an empty cached value cause a new lookup.
                if (String.IsNullOrEmpty(m_commonName))
                {
                    // The placeholder is stored before parsing. If no common name is found, later
                    // reads return it without parsing again.
                    m_commonName = "(unknown)";

                    string text = null;

                    if (SecurityUtils.TryGetCommonName(SecurityUtils.ParseDistinguishedName(m_certificate.Subject), out text))
                    {
                        m_commonName = text;
                    }
                }

                return m_commonName;
            }
        }


        /// <summary>
        /// Gets the thumbprint.
        /// </summary>
        /// <value>The thumbprint.</value>
        public string Thumbprint
        {
            get { return m_certificate.Thumbprint; }
        }

        /// <summary>
        /// Gets the name of the subject.
        /// </summary>
        /// <value>The name of the subject.</value>
        public string SubjectName
        {
            get { return m_certificate.Subject; }
        }

        /// <summary>
        /// Gets the name of the issuer.
        /// </summary>
        /// <value>The name of the issuer.</value>
        public string IssuerName
        {
            get { return m_certificate.Issuer; }
        }

        /// <summary>
        /// Gets the subject.
        /// </summary>
        /// <value>The subject.</value>
        public X500DistinguishedName Subject
        {
            get { return m_certificate.SubjectName; }
        }

        /// <summary>
        /// Gets the issuer.
        /// </summary>
        /// <value>The issuer.</value>
        public X500DistinguishedName Issuer
        {
            get { return m_certificate.IssuerName; }
        }

        /// <summary>
        /// Gets the not valid after date.
        /// </summary>
        /// <value>The not valid after.</value>
        public DateTime ValidTo
        {
            get { return m_certificate.NotAfter; }
        }

        /// <summary>
        /// Gets the not valid before date .
        /// </summary>
        /// <value>The not valid before.</value>
        public DateTime ValidFrom
        {
            get { return m_certificate.NotBefore; }
        }

        /// <summary>
        /// Gets the size of the hash.
        /// </summary>
        /// <value>The size of the hash.</value>
        public ushort HashSize
        {
            // This is recomputed on every read and not cached. CertificateHelper.CompareConfig
            // reads it up to twice per comparison.
            get { return SecurityUtils.GetHashSize(this); }
        }

        /// <summary>
        /// Gets the size of the public key.
        /// </summary>
        /// <value>The size of the public key.</value>
        public ushort PublicKeySize
        {
            // This is recomputed on every read, like HashSize.
            get { return SecurityUtils.GetPublicKeySize(this); }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber
        {
            get { return m_certificate.SerialNumber; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has a private key.
        /// </summary>
        /// <value><c>true</c> if this instance has private key; otherwise, <c>false</c>.</value>
        public bool HasPrivateKey
        {
            get { return m_certificate.HasPrivateKey; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a certificate authority.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is certificate authority; otherwise, <c>false</c>.
        /// </value>
        public bool IsCertificateAuthority
        {
            get
            {
                // Only the first basic constraints extension is consulted. Without one the result
                // is false.
                foreach (X509Extension extension in m_certificate.Extensions)
                {
                    // look for basic constraints extension.
                    X509BasicConstraintsExtension basicConstraints = extension as X509BasicConstraintsExtension;

                    if (basicConstraints != null)
                    {
                        return basicConstraints.CertificateAuthority;
                    }
                }

                // cert authority is false unless certificate is found.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is self signed.
        /// </summary>
        /// <value><c>true</c> if this instance is self signed; otherwise, <c>false</c>.</value>
        public bool IsSelfSigned
        {
            get
            {
                if (!m_isSelfSigned.HasValue)
                {
                    // This compares distinguished names only; no signature is checked. The result
                    // is cached for later reads.
                    m_isSelfSigned = SecurityUtils.CompareDistinguishedName(m_certificate.Subject, m_certificate.Issuer);
                }

                return m_isSelfSigned.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is application certificate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is application certificate; otherwise, <c>false</c>.
        /// </value>
        public bool IsApplicationCertificate
        {
            get
            {
                // The same helper as ApplicationUri runs on every read. An empty URI counts as
                // absent.
                return !string.IsNullOrEmpty(SecurityUtils.GetApplicationUriFromCertficate(m_certificate));
            }
        }

        /// <summary>
        /// Gets the certificate extensions.
        /// </summary>
        /// <value>The certificate extensions.</value>
        public X509ExtensionCollection Extensions
        {
            get { return m_certificate.Extensions; }
        }

        /// <summary>
        /// Gets the Application Uri specified in the certificate.
        /// </summary>
        /// <value>The application URI extracted from the certificate (extension or alt subject name).</value>
        public string ApplicationUri
        {
            get { return SecurityUtils.GetApplicationUriFromCertficate(m_certificate); }
        }

        /// <summary>
        /// Gets the list of domain names specified in the certificate OR all iP Addresses
        /// </summary>
        /// <value>The dNS names extracted from the certificate (alt subject name).</value>
        public IEnumerable<string> DomainNames
        {
            get { return SecurityUtils.GetDomainsFromCertficate(m_certificate); }
        }

        /// <summary>
        /// Gets the raw data.
        /// </summary>
        /// <param name="includeChain">if set to <c>true</c> the raw data will include any issuer certificates.</param>
        public byte[] GetRawData(bool includeChain = false)
        {
            // If includeChain is set but there are no issuers, only this certificate's raw data is
            // returned.
            if (includeChain && Issuers != null && Issuers.Count > 0)
            {
                using (MemoryStream ostrm = new MemoryStream())
                {
                    // The first cert contains all the issuer certs
                    byte[] rawData = m_certificate.RawData;
                    // The leaf is written first and the issuers follow in list order. Example: a
                    // 900-byte leaf with issuers of 800 and 700 bytes yields 2400 bytes of
                    // concatenated DER.
                    ostrm.Write(rawData, 0, rawData.Length);

                    // Loop thru the rest of the cert to get the issuer cert
                    for (int ii = 0; ii < Issuers.Count; ii++)
                    {
                        // Issuers are written without their own chains, so nested issuer lists are
                        // not expanded.
                        rawData = Issuers[ii].GetRawData(false);
                        ostrm.Write(rawData, 0, rawData.Length);
                    }

                    return ostrm.ToArray();
                }
            }

            return m_certificate.RawData;
        }

        /// <summary>
        /// Gets the public key.
        /// </summary>
        /// <value>
        /// The public key. Can be <c>RSAPublicKeyParameters</c>,<c>ECPublicKeyParameters</c> or null if unknown/unsupported type.
        /// </value>
        public object PublicKey => PlatformUtils.GetPublicKey(this);

        /// <summary>
        /// Gets the private key.
        /// </summary>
        /// <value>
        /// The private key. Can be <c>RSAPrivateKeyParameters</c>,<c>ECPrivateKeyParameters</c> or null if unknown/unsupported type.
        /// </value>
        public object PrivateKey => PlatformUtils.GetPrivateKey(this);

        #endregion

        /// <summary>
        /// Gets the issuers collection in the certificate chain.
        /// </summary>
        /// <value>The issuers.</value>
        /// <remarks>
        /// This property is not used if a certificate chain object has been provided to Validate. 
        /// </remarks>
        public IList<ICertificate> Issuers
        {
            get
            {
                // The list is created on demand, so Issuers is never null and callers can add to
                // it directly.
                if (m_issuers == null)
                {
                    m_issuers = new List<ICertificate>();
                }

                return m_issuers;
            }
        }

        /// <summary>
        /// Gets the key usage.
        /// </summary>
        /// <value>
        /// The key usage.
        /// </value>
        public X509KeyUsageFlags KeyUsages
        {
            get
            {
                // Only the first key usage extension is read.
                foreach (X509Extension extension in m_certificate.Extensions)
                {
                    // look for key usage extension.
                    X509KeyUsageExtension keyUsages = extension as X509KeyUsageExtension;

                    if (keyUsages != null)
                    {
                        return keyUsages.KeyUsages;
                    }
                }

                // None is returned both when the extension is missing and when it sets no flags.
                return X509KeyUsageFlags.None;
            }
        }

        /// <summary>
        /// Gets the enhanced key usages.
        /// </summary>
        /// <value>
        /// The enhanced key usages.
        /// </value>
        public OidCollection EnhancedKeyUsages
        {
            get
            {
                // Only the first enhanced key usage extension is read.
                foreach (X509Extension extension in m_certificate.Extensions)
                {
                    // look for key usage extension.
                    X509EnhancedKeyUsageExtension enhancedKeyUsages = extension as X509EnhancedKeyUsageExtension;

                    if (enhancedKeyUsages != null)
                    {
                        return enhancedKeyUsages.EnhancedKeyUsages;
                    }
                }

                // Unlike KeyUsages, an absent extension gives null, so callers must check for
                // null.
                return null;
            }
        }

        #endregion
        #region Public Fields
        /// <summary>
        /// No constructor sets this. It is only assigned through the StorePath setter.
        /// </summary>
        private string m_storePath;
        /// <summary>Path of certificate, when this object was read or saved to location</summary>
        public string StorePath
        {
            get { return m_storePath; }
            set { m_storePath = value; }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// The internal certificate object stored in this object.
        /// </summary>
        public X509Certificate2 InternalCertificate { get { return m_certificate; } }
        #endregion

        #region Private Methods
        /// <summary>Makes the password for the certificate as it would normally be done.</summary>
        private static string FormatPassword(string password)
        {
            // Null and empty passwords are both normalized to an empty string.
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            return password;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates an instance with a private key fetched from its file path.
        /// </summary>
        /// <param name="filePath">The path of the certificate.</param>
        /// <param name="password">The password (as reported by CertificateIdentifier).</param>
        public static Certificate LoadPrivateKey(string filePath, string password)
        {
            // The flag sets are tried in this order until one both loads the file and exposes a
            // readable private key. Every set includes Exportable, and the last one adds no
            // key-set location.
            X509KeyStorageFlags[] storageFlags =
            {
                X509KeyStorageFlags.UserKeySet   | X509KeyStorageFlags.Exportable,
                X509KeyStorageFlags.MachineKeySet      | X509KeyStorageFlags.Exportable,
                X509KeyStorageFlags.MachineKeySet      | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet,
                X509KeyStorageFlags.UserKeySet  | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet,
                X509KeyStorageFlags.Exportable
            };

            // The lock on the cache serializes all loads, including the file reads, across
            // threads.
            lock (s_certificates)
            {
                X509Certificate2 certificate = null;
                Exception firstException = null;
                int count = 0;

                // load the certificate from disk.
                foreach (X509KeyStorageFlags storageFlag in storageFlags)
                {
                    try
                    {
                        certificate = new X509Certificate2(filePath, password, storageFlag);
                        // Reading KeySize forces access to the private key. A certificate that
                        // loads but whose key cannot be used throws here, and the next flag set is
                        // tried.
                        _ = PlatformUtils.GetPrivateKey(certificate).KeySize;

                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info($"Loaded private key from certificate at {filePath} using X509KeyStorageFlags {storageFlag}");
                        }

                        break;
                    }
                    catch (Exception e)
                    {
                        // This is reset so that the null check after the loop sees only a
                        // successful attempt.
                        certificate = null;

                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info($"Could not load private key from certificate at {filePath} using X509KeyStorageFlags {storageFlag} ({e})");
                        }

                        if (count++ == 1)
                        {
                            firstException = e;
                        }
                    }
                }

                if (certificate == null)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error("Could not load certificate at " + filePath);
                    }

                    throw firstException;
                }

                // check for a cached instance (important is the Store Path is set).
                if (s_certificates.TryGetValue(certificate.Thumbprint, out Certificate cachedCertificate))
                {
                    return cachedCertificate;
                }

                // create a new instance.
                return new Certificate(certificate);
            }
        }

        /// <summary>Returns the text representation of the object.</summary>
        public override string ToString()
        {
            return this.ToString(null, null);
        }

        /// <summary>Returns the text representation of the object.</summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Both format and formatProvider are ignored. The thumbprint is used only when the
            // subject is null.
            string subjectName = this.SubjectName;

            if (subjectName != null)
            {
                return subjectName;
            }

            return this.Thumbprint;
        }
        #endregion

        #region Operator Overloads

        /// <summary>
        /// Converts a Certificate object into an X509Certificate2 object.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <returns>An object representing the underlying certificate.</returns>
        public static explicit operator X509Certificate2(Certificate certificate)
        {
            // A null certificate converts to null. Otherwise the wrapped object itself is
            // returned, not a copy.
            if (certificate != null)
            {
                return certificate.m_certificate;
            }

            return null;
        }

        #endregion
    }
}
