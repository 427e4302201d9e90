using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Describes a product that can be licensed.
    /// </summary>
    [XmlRoot(Namespace = "http://www.normetra.com/licensing/")]
    public class LicensedProduct : IFormattable 
    {
        /// <summary>
        /// Creates a product from a certificate.
        /// </summary>
        /// <param name="certificate"></param>
        public LicensedProduct(ICertificate certificate)
        {
            // Only the certificate subject is read. If CN or O appears more than once the last one
            // wins, and a missing part leaves its property null.
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            // parse the subject name.
            foreach (string s in SecurityUtils.ParseDistinguishedName(certificate.SubjectName))
            {
                // Substring drops the prefix: "CN=Widget" gives ProductId "Widget", and "O=Acme"
                // gives vendor "Acme".
                if (s.StartsWith("CN="))
                {
                    this.ProductId = s.Substring(3);
                }

                if (s.StartsWith("O="))
                {
                    this.ProductVendorName = s.Substring(2);
                }
            }

            this.Certificate = certificate;
        }

        /// <summary>
        /// creates a product from a key.
        /// </summary>
        /// <param name="productKey">The product key.</param>
        public LicensedProduct(string productKey)
        {
            // Null and empty keys are both rejected with ArgumentNullException before any
            // decoding.
            if (String.IsNullOrEmpty(productKey))
            {
                throw new ArgumentNullException(nameof(productKey));
            }

            // The key is the Base64 of the certificate's raw bytes, the same form EncryptLicense
            // writes into ProductKey. Invalid Base64 throws FormatException.
            byte[] rawData = Convert.FromBase64String(productKey);
            this.Certificate = new Certificate(rawData, true);

            // parse the subject name.
            foreach (string s in SecurityUtils.ParseDistinguishedName(this.Certificate.SubjectName))
            {
                if (s.StartsWith("CN="))
                {
                    this.ProductId = s.Substring(3);
                }

                if (s.StartsWith("O="))
                {
                    this.ProductVendorName = s.Substring(2);
                }
            }
        }

        /// <summary>
        /// The unique identifier for the product.
        /// </summary>
        [XmlElement]
        public string ProductId { get; set;}

        /// <summary>
        /// The name of the vendor that created the product.
        /// </summary>
        [XmlElement]
        public string ProductVendorName {get; set;}

        /// <summary>
        /// The certificate used to encrypt the licences.
        /// </summary>
        public ICertificate Certificate { get; private set; }

        #region
        /// <summary>
        /// Creates an encrypted licence using the specified informaion.
        /// </summary>
        /// <remarks>
        /// The private key for the product certificate is used to create the signature for the licence.
        /// </remarks>
        public EncryptedLicense EncryptLicense(ISecurityProvider securityProvider, ApplicationLicense license)
        {
            try
            {
                // A missing Guid is written into the caller's license object, so the instance
                // passed in is changed.
                if (String.IsNullOrEmpty(license.Guid))
                {
                    license.Guid = Guid.NewGuid().ToString();
                }

                MemoryStream data = new MemoryStream();
                license.Serialize(data);

                // The serialized license is the signed payload. The output is this payload
                // followed by the signature, which ValidateLicence splits using the signature
                // size.
                byte[] rawData = data.ToArray();
                byte[] signature = null;
                
                using (ICryptoProvider cryptoProvider = securityProvider.CreateCryptoProvider(
                    new CryptoProviderSettings()
                    {
                        SecurityProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Basic256"
                    }))
                {
                    signature = new byte[cryptoProvider.GetAsymmetricSignatureSize(this.Certificate)];
                    cryptoProvider.AsymmetricSign(this.Certificate, new ArraySegment<byte>(rawData), new ArraySegment<byte>(signature));
                }

                // For example, a 300-byte payload with a 256-byte signature gives 556 bytes, which
                // are Base64-encoded into EncryptedData.
                byte[] encrypted = SecurityUtils.Concat(rawData, signature);

                EncryptedLicense encryptedLicense = new EncryptedLicense();
                encryptedLicense.ProductId = license.ProductId;
                encryptedLicense.ProductKey = Convert.ToBase64String(this.Certificate.GetRawData(false));
                encryptedLicense.EncryptedData = Convert.ToBase64String(encrypted);

                return encryptedLicense;
            }
            catch (Exception)
            {
                // Any failure, including a null license or provider, surfaces as this exception
                // without the inner one.
                throw new ApplicationLicenseException(this, "Could not create license.");
            }
        }

        /// <summary>
        /// Verifies the licence and returns the application license information.
        /// </summary>
        /// <remarks>
        /// The public key for the certificate is used to verify that the licence was provided by a trusted entity.
        /// </remarks>
        public ApplicationLicense ValidateLicence(ISecurityProvider securityProvider, string licence)
        {
            ApplicationLicense applicationLicense = null;

            try
            {
                byte[] encrypted = Convert.FromBase64String(licence);

                // The last signatureSize bytes are the signature and everything before them is the
                // license. With 556 bytes and a 256-byte signature, bytes 0 to 299 are checked
                // against bytes 300 to 555.
                int count = encrypted.Length;

                bool verified = false;

                using (ICryptoProvider cryptoProvider = securityProvider.CreateCryptoProvider(
                    new CryptoProviderSettings()
                    {
                        SecurityProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss"
                    }))
                {
                    int signatureSize = cryptoProvider.GetAsymmetricSignatureSize(this.Certificate);
                    // Data shorter than the signature makes count negative. The ArraySegment
                    // constructor then throws, and the catch below reports it as a verification
                    // failure.
                    count -= signatureSize;

                    verified = cryptoProvider.AsymmetricVerify(
                        this.Certificate,
                        new ArraySegment<byte>(encrypted, 0, count),
                        new ArraySegment<byte>(encrypted, count, signatureSize));
                }

                // A failed verification does not throw here. It leaves the license null, and the
                // check below reports it.
                if (verified)
                {
                    using (MemoryStream istrm = new MemoryStream(encrypted, 0, count))
                    {
                        applicationLicense = ApplicationLicense.Deserialize(istrm);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationLicenseException(this, "Could not verify license key.", e);
            }

            // This is thrown outside the try, so it is not rewrapped as "Could not verify license
            // key."
            if (applicationLicense == null)
            {
                throw new ApplicationLicenseException(this, "License is not valid.");
            }

            // An expired license only produces a warning and is still returned. AddProcessLicenses
            // checks ExpiryDate itself and rejects it.
            if (applicationLicense.ExpiryDate != DateTime.MinValue && applicationLicense.ExpiryDate < DateTime.UtcNow)
            {
                TraceBase<TraceStackModuleInfo>.Warning("License key has expired. Falling back to trial");
            }

            return applicationLicense;
        }

        /// <summary>
        /// Returns a string that represents the current license.
        /// </summary>
        /// <returns>
        /// The product id.
        /// </returns>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// The product id.
        /// </returns>
        /// <param name="format">Format to use for the output. Currently unused. Must be null or string.empty.</param>
        /// <param name="formatProvider">provider to use to format the output. Currently unused. Use null.</param>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Any non-empty format throws FormatException. formatProvider is ignored.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }
            return ProductId;
        }
        #endregion
    }
}
