/*
 * Adds EventIds as an array of byte arrays, one inner array per id, and a single
 * HistoryEventFieldList, not an array, for OldValues.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 3022, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryEventDeleteEventEntity : AuditHistoryDeleteEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte[][] EventIds { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public HistoryEventFieldList OldValues { get; set; }
    }
}
