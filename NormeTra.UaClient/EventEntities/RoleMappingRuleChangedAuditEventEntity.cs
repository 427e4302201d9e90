/*
 * Adds no members beyond the method audit event; it only carries its own type definition.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 17641, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class RoleMappingRuleChangedAuditEventEntity : AuditUpdateMethodEventEntity
    {
    }
}
