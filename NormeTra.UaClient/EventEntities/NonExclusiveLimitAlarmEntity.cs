using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.NonExclusiveLimitAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 9906u, NamespaceUri = Namespaces.OpcUa)]
    public class NonExclusiveLimitAlarmEntity : LimitAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The ActiveState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public new TwoStateVariableEntity ActiveState
        {
            // Re-declared so this type carries its own ActiveState instance declaration. Reads
            // return the base value itself, so the alarm's single ActiveState stays shared with
            // every other view of the object.
            get => base.ActiveState;
            // Assigning here changes the base value too. HighHighState, HighState, LowState and
            // LowLowState are stored separately and are not updated by this setter.
            set => base.ActiveState = value;
        }
        
        /// <summary>The HighHighState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity HighHighState { get; set; }
        
        /// <summary>The HighState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity HighState { get; set; }
        
        /// <summary>The LowLowState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity LowLowState { get; set; }
        
        /// <summary>The LowState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity LowState { get; set; }                
        #endregion
    }
}
