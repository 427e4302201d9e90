/*
 * Records an update to event history: the EventFilter, arrays of new and old HistoryEventFieldList
 * values, a PerformUpdateType and the updated node.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2999, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryEventUpdateEventEntity : AuditHistoryUpdateEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public EventFilter Filter { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public HistoryEventFieldList[] NewValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public HistoryEventFieldList[] OldValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PerformUpdateType PerformInsertReplace { get; set; }

        /// <summary>
        /// Declared here because this type derives from AuditHistoryUpdateEventEntity, not from
        /// AuditHistoryDeleteEventEntity, which is where the delete types get their UpdatedNode.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId UpdatedNode { get; set; }
    }
}
