/*
 * Hides ResourceUri only to carry the attribute again; the getter and setter forward to the base,
 * so both names share one value.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 18047, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class KeyCredentialDeletedAuditEventEntity : KeyCredentialAuditEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new string ResourceUri { get { return base.ResourceUri; } set { base.ResourceUri = value; } }
    }
}
