/*
 * Records a history annotation update as arrays of new and old Annotation values plus a
 * PerformUpdateType value.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 19095, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryAnnotationUpdateEventEntity : AuditHistoryUpdateEventEntity
    {
        /// <summary>
        /// NewValues and OldValues are set independently; nothing here requires them to have the
        /// same length.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Annotation[] NewValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Annotation[] OldValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PerformUpdateType PerformInsertReplace { get; set; }
    }
}
