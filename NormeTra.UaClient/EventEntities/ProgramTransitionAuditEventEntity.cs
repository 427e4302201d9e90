/*
 * Adds a Transition entity to the state update audit event, unlike
 * AuditProgramTransitionEventEntity, which stores a plain transition number.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 3806, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ProgramTransitionAuditEventEntity : AuditUpdateStateEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public FiniteTransitionVariableEntity Transition { get; set; }
    }
}
