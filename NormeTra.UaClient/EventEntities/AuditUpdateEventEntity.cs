/*
 * Adds no members; the write and history update audit events derive from it.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2099, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditUpdateEventEntity : AuditEventEntity
    {
    }
}
