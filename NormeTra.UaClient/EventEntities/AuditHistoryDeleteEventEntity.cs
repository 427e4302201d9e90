/*
 * Adds UpdatedNode, a NodeId, to the history update event; the at-time, event and raw-modify
 * delete types derive from it.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 3012, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryDeleteEventEntity : AuditHistoryUpdateEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId UpdatedNode { get; set; }
    }
}
