/*
 * Adds no members; it reuses ResourceUri from the key credential audit event.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 18029, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class KeyCredentialUpdatedAuditEventEntity : KeyCredentialAuditEventEntity
    {
    }
}
