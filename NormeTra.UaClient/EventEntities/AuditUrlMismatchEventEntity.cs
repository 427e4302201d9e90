/*
 * Extends the create-session audit event, inheriting its certificate, timeout and channel fields,
 * with the EndpointUrl string.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2748, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditUrlMismatchEventEntity : AuditCreateSessionEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string EndpointUrl { get; set; }
    }
}
