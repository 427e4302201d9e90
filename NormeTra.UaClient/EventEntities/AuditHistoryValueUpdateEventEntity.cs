/*
 * Records a value-history update as new and old DataValue arrays, a PerformUpdateType and the
 * updated node.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 3006, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryValueUpdateEventEntity : AuditHistoryUpdateEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataValue[] NewValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataValue[] OldValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PerformUpdateType PerformInsertReplace { get; set; }

        /// <summary>
        /// Declared again here since the base AuditHistoryUpdateEventEntity has no UpdatedNode;
        /// only the delete branch inherits one.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId UpdatedNode { get; set; }
    }
}
