/*
 * Adds TrustListId, a NodeId, to the method audit event, next to the inherited method id and
 * arguments.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 12561, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class TrustListUpdatedAuditEventEntity : AuditUpdateMethodEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId TrustListId { get; set; }
    }
}
