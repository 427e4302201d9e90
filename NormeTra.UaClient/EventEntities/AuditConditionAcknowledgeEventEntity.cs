/*
 * Adds a localized comment and a raw byte-array event id to the condition audit event; neither
 * property is checked, so either may stay null.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 8944, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionAcknowledgeEventEntity : AuditConditionEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public LocalizedText Comment { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte[] ConditionEventId { get; set; }
    }
}
