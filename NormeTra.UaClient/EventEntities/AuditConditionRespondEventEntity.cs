/*
 * Adds SelectedResponse, an unsigned integer that defaults to 0, so 0 is both the unset value and
 * a valid one.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 8927, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionRespondEventEntity : AuditConditionEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint SelectedResponse { get; set; }
    }
}
