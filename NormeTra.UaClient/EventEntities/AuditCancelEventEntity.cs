/*
 * Extends the session audit event with RequestHandle, an unsigned 32-bit integer that reads 0 when
 * unset.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2078, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditCancelEventEntity : AuditSessionEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint RequestHandle { get; set; }
    }
}
