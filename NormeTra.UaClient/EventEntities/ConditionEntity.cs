/*
 * Models an OPC UA condition event on top of BaseEventEntity, adding branch, client user, comment,
 * condition name, enabled state, last severity, quality and retain values. Several inherited class
 * and subclass properties are hidden by new members that forward to the base, so each keeps one
 * shared value. Comment, LastSeverity and Quality are ConditionVariableEntity values with
 * different type arguments.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2782, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ConditionEntity : BaseEventEntity
    {
        /// <summary>
        /// Unlike the other hidden members here, this one has its own backing store and is marked
        /// as a node attribute instead of by namespace, so a value set through the base ConditionId
        /// is not seen here, nor the reverse.
        /// </summary>
        [UaInstanceDeclaration(AttributeId = 1, IsAttribute = true)]
        public new NodeId ConditionId { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId BranchId { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ClientUserId { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConditionVariableEntity<LocalizedText> Comment { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new NodeId ConditionClassId { get { return base.ConditionClassId; } set { base.ConditionClassId = value; } }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new LocalizedText ConditionClassName { get { return base.ConditionClassName; } set { base.ConditionClassName = value; } }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ConditionName { get; set; }
        
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new NodeId[] ConditionSubClassId { get { return base.ConditionSubClassId; } set { base.ConditionSubClassId = value; } }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new LocalizedText[] ConditionSubClassName { get { return base.ConditionSubClassName; } set { base.ConditionSubClassName = value; } }

        /// <summary>
        /// A plain auto-property here; AcknowledgeableConditionEntity hides it with a property that
        /// forwards to this one.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public TwoStateVariableEntity EnabledState { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConditionVariableEntity<ushort> LastSeverity { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConditionVariableEntity<StatusCode> Quality { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool Retain { get; set; }
    }
}
