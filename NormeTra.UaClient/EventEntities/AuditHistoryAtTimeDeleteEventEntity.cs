/*
 * Extends the history delete event with the old DataValue array and the requested DateTime array;
 * the two are separate properties with no length check between them.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 3019, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryAtTimeDeleteEventEntity : AuditHistoryDeleteEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataValue[] OldValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.DateTime[] ReqTimes { get; set; }
    }
}
