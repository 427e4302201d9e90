/*
 * Adds no members; the condition acknowledge, comment, shelving and other condition audit types
 * derive from it.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2790, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionEventEntity : AuditUpdateMethodEventEntity
    {
    }
}
