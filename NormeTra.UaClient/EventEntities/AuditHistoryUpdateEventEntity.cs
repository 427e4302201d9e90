/*
 * Adds ParameterDataTypeId to the update audit event; the value, event, annotation and delete
 * history types all build on it.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2104, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryUpdateEventEntity : AuditUpdateEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId ParameterDataTypeId { get; set; }
    }
}
