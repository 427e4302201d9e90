/*
 * Models an acknowledgeable condition event as a ConditionEntity with two more two-state
 * properties, AckedState and ConfirmedState, each marked with the OPC UA namespace URI.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2881, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AcknowledgeableConditionEntity : ConditionEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public TwoStateVariableEntity AckedState { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public TwoStateVariableEntity ConfirmedState { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public new TwoStateVariableEntity EnabledState { get { return base.EnabledState; } set { base.EnabledState = value; } }
    }
}
