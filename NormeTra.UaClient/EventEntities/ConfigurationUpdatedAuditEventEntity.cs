/*
 * Adds the old and new configuration versions as unsigned integers; both default to 0 and nothing
 * here compares them.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 15541, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ConfigurationUpdatedAuditEventEntity : AuditEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint NewVersion { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint OldVersion { get; set; }
    }
}
