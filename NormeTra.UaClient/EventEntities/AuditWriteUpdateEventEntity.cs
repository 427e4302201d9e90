/*
 * Records a write audit event as the written attribute id, an index range string and the old and
 * new values.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2100, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditWriteUpdateEventEntity : AuditUpdateEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint AttributeId { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string IndexRange { get; set; }

        /// <summary>
        /// NewValue and OldValue are typed as object, so value types are boxed and readers must
        /// cast to the type they expect.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public object NewValue { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public object OldValue { get; set; }
    }
}
