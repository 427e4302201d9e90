/*
 * Adds no members; it only ties this condition audit subtype to its own node id.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 15013, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionResetEventEntity : AuditConditionEventEntity
    {
    }
}
