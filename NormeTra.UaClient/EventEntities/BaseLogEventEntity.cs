/*
 * Extends the base event as a log event with an error code and its node, and re-marks two
 * inherited condition-class properties with the OPC UA namespace.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 19362, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class BaseLogEventEntity : BaseEventEntity
    {
        /// <summary>
        /// Like ConditionClassName below, this hides the inherited property and forwards both get
        /// and set to it, so the base and derived views share one value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new NodeId ConditionClassId { get { return base.ConditionClassId; } set { base.ConditionClassId = value; } }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new LocalizedText ConditionClassName { get { return base.ConditionClassName; } set { base.ConditionClassName = value; } }

        /// <summary>
        /// Nullable, so an event without an error code keeps null here.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public StatusCode? ErrorCode {get;set;}

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId ErrorCodeNode {get;set;}
    }
}
