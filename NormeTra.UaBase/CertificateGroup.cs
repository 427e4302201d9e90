/*
 * Plain settings holder with no logic. It names a group of certificates, says where the group's
 * trusted and issuer stores are kept, and lists the certificate types it covers. Each
 * reference-typed property may be left null.
 */
#nullable enable 

using System.Collections.Generic;

namespace NormeTra.UaBase
{
    public class CertificateGroup
    {
        public string? Name { get; set; }
        public string? TrustedStoreLocation { get; set; }
        public string? IssuersStoreLocation { get; set; }
        public IList<CertificateType>? CertificateTypes { get; set; }

        public class CertificateType
        {
            public NodeId? Id { get; set; }
            public string? StorePath { get; set; }
            public string? SubjectName { get; set; }
            public string? Thumbprint { get; set; }
            public IList<string>? Domains { get; set; }
            public PublicKeyAlgorithm PublicKeyAlgorithm { get; set; }
            public HashAlgorithm HashAlgorithm { get; set; }
        }
    }
}
