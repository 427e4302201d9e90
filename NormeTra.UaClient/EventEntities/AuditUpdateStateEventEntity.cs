/*
 * Adds the old and new state ids typed as object, so they accept any value and callers must check
 * the runtime type themselves.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2315, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditUpdateStateEventEntity : AuditUpdateMethodEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public object NewStateId { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public object OldStateId { get; set; }
    }
}
