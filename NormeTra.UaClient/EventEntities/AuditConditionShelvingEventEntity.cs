/*
 * Adds ShelvingTime as a nullable double, so a missing time stays null instead of reading as 0.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 11093, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionShelvingEventEntity : AuditConditionEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public double? ShelvingTime { get; set; }
    }
}
