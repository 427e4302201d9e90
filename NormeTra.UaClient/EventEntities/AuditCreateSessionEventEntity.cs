/*
 * Extends the session audit event with the client certificate, as raw bytes and as a thumbprint
 * string, plus the revised session timeout and the secure channel id.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2071, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditCreateSessionEventEntity : AuditSessionEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte[] ClientCertificate { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ClientCertificateThumbprint { get; set; }

        /// <summary>
        /// A plain double, so an unset timeout reads as 0 rather than null.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public double RevisedSessionTimeout { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string SecureChannelId { get; set; }
    }
}
