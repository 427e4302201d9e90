/*
 * Adds TransitionNumber, an unsigned integer, to the state update audit event, which already
 * carries the old and new state ids.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 11856, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditProgramTransitionEventEntity : AuditUpdateStateEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint TransitionNumber { get; set; }
    }
}
