using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.AlarmConditionType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2915u, NamespaceUri = Namespaces.OpcUa)]
    public class AlarmConditionEntity : AcknowledgeableConditionEntity
    {
        #region Public Properties
        
        /// <summary>The ActiveState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity ActiveState { get; set; }
        
        /// <summary>The AudibleEnabled instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public bool? AudibleEnabled { get; set; }
        
        /// <summary>The AudibleSound instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public AudioVariableEntity AudibleSound { get; set; }
        
        /// <summary>The EnabledState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public new TwoStateVariableEntity EnabledState
        {
            // Hiding the base property lets this type declare EnabledState as its own instance
            // declaration while keeping a single backing value. Reads and writes go straight to
            // the base property, so code holding the object as this type or as the base type
            // always sees the same value. No cast is needed because the base property already
            // holds a TwoStateVariableEntity. Adding an auto-property here instead would create a
            // second, separate value, and the two views would drift apart. Types derived from this
            // one can hide the property again in the same way.
            get => base.EnabledState;
            // A null assigned here also becomes the base value; nothing is checked or copied on
            // the way through.
            set => base.EnabledState = value;
        }
        
        /// <summary>The FirstInGroupFlag instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public bool? FirstInGroupFlag { get; set; }
        
        /// <summary>The InputNode instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId InputNode { get; set; }
        
        /// <summary>The LatchedState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity LatchedState { get; set; }
        
        /// <summary>The MaxTimeShelved instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? MaxTimeShelved { get; set; }
        
        /// <summary>The OffDelay instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? OffDelay { get; set; }
        
        /// <summary>The OnDelay instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? OnDelay { get; set; }
        
        /// <summary>The OutOfServiceState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity OutOfServiceState { get; set; }
        
        /// <summary>The ReAlarmRepeatCount instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public short? ReAlarmRepeatCount { get; set; }
        
        /// <summary>The ReAlarmTime instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? ReAlarmTime { get; set; }
        
        /// <summary>The ShelvingState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ShelvedStateMachineEntity ShelvingState { get; set; }
        
        /// <summary>The SilenceState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity SilenceState { get; set; }
        
        /// <summary>The SuppressedOrShelved instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public bool SuppressedOrShelved { get; set; }
        
        /// <summary>The SuppressedState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity SuppressedState { get; set; }                
        #endregion
    }
}
