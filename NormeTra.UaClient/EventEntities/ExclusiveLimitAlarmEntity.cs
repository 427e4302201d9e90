/*
 * Typed view of an exclusive limit alarm that adds a LimitState machine and redeclares ActiveState
 * so that it carries its own instance-declaration attribute, while the value stays in the
 * inherited property.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ExclusiveLimitAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 9341u, NamespaceUri = Namespaces.OpcUa)]
    public class ExclusiveLimitAlarmEntity : LimitAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The ActiveState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public new TwoStateVariableEntity ActiveState
        {
            // Both accessors go through the base property, so the hiding and the inherited
            // ActiveState share one value.
            get => base.ActiveState;
            set => base.ActiveState = value;
        }
        
        /// <summary>The LimitState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ExclusiveLimitStateMachineEntity LimitState { get; set; }                
        #endregion
    }
}
