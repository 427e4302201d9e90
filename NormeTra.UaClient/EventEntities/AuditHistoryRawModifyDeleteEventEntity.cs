/*
 * Extends the history delete event with a time range, a delete-modified flag and the old DataValue
 * array.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 3014, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryRawModifyDeleteEventEntity : AuditHistoryDeleteEventEntity
    {
        /// <summary>
        /// StartTime and EndTime are non-nullable DateTime values, so an unset one reads as
        /// DateTime.MinValue; nothing here checks that StartTime precedes EndTime.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.DateTime EndTime { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool IsDeleteModified { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataValue[] OldValues { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.DateTime StartTime { get; set; }
    }
}
