using System;
using System.IO;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The information held by a licence of a product (plain data).
    /// </summary>
    public class ApplicationLicense
    {
        public string Guid { get; set; }

        public string ProductId { get; set; }

        public DateTime ExpiryDate { get; set; }

        public bool IsTrial { get; set; }

        public bool ClientSDK { get; set; }

        public bool ServerSDK { get; set; }

        public string ProductUriClient { get; set; }

        public string ProductUriServer { get; set; }

        /// <summary>
        /// Writes the licence as XML to the stream.
        /// </summary>
        public void Serialize(Stream ostrm)
        {
            // XmlSerializer writes each public read/write property as an element named after it,
            // so renaming a property stops licences already written from reading back.
            new XmlSerializer(typeof(ApplicationLicense)).Serialize(ostrm, this);
        }

        /// <summary>
        /// Reads a licence written by Serialize from the stream.
        /// </summary>
        public static ApplicationLicense Deserialize(Stream istrm)
        {
            // Malformed XML throws InvalidOperationException. A missing element leaves its
            // property at the default, such as ExpiryDate of DateTime.MinValue and IsTrial false.
            return (ApplicationLicense)new XmlSerializer(typeof(ApplicationLicense)).Deserialize(istrm);
        }
    }

    /// <summary>
    /// A signed licence as it is stored (plain data).
    /// </summary>
    public class EncryptedLicense
    {
        public string ProductId { get; set; }

        public string ProductKey { get; set; }

        public string EncryptedData { get; set; }
    }

    /// <summary>
    /// Thrown when a licence is missing, invalid or expired.
    /// </summary>
    public class ApplicationLicenseException : Exception
    {
        /// <summary>
        /// With this constructor, Product keeps its default value.
        /// </summary>
        public ApplicationLicenseException(string message) : base(message)
        {
        }

        public ApplicationLicenseException(LicensedProduct product, string message) : base(message)
        {
            Product = product;
        }

        public ApplicationLicenseException(LicensedProduct product, string message, Exception innerException) : base(message, innerException)
        {
            Product = product;
        }

        /// <summary>
        /// The product whose licence failed.
        /// </summary>
        public LicensedProduct Product { get; private set; }
    }

    /// <summary>
    /// The result of a licence check.
    /// </summary>
    public enum LicenseActivationStatus
    {
        Demo,
        Valid
    }
}
