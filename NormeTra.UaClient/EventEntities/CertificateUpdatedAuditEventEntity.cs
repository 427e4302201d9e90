/*
 * Adds the certificate group and the certificate type, each a NodeId, to the method audit event,
 * next to the inherited method id and arguments.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 12620, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class CertificateUpdatedAuditEventEntity : AuditUpdateMethodEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId CertificateGroup { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId CertificateType { get; set; }
    }
}
