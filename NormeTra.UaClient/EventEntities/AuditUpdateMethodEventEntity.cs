/*
 * Describes a method-call audit event with the method's NodeId, its input and output Variant
 * arrays and a status code; many of the audit types in these files derive from it.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2127, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditUpdateMethodEventEntity : AuditEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] InputArguments { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId MethodId { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] OutputArguments { get; set; }

        /// <summary>
        /// StatusCodeId is nullable, so a missing status stays null rather than becoming a default
        /// StatusCode.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public StatusCode? StatusCodeId { get; set; }
    }
}
