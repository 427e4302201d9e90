/*
 * Adds ResourceUri to the method audit event; the deleted and updated key credential events derive
 * from it.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 18011, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class KeyCredentialAuditEventEntity : AuditUpdateMethodEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ResourceUri { get; set; }
    }
}
