/*
 * Adds no members beyond the condition audit event; it only carries its own type definition.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 17225, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionSuppressionEventEntity : AuditConditionEventEntity
    {
    }
}
