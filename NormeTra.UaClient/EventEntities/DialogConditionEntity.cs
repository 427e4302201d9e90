using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.DialogConditionType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2830u, NamespaceUri = Namespaces.OpcUa)]
    public class DialogConditionEntity : ConditionEntity
    {
        #region Public Properties
        
        /// <summary>The CancelResponse instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public int CancelResponse { get; set; }
        
        /// <summary>The DefaultResponse instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public int DefaultResponse { get; set; }
        
        /// <summary>The DialogState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TwoStateVariableEntity DialogState { get; set; }
        
        /// <summary>The EnabledState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public new TwoStateVariableEntity EnabledState
        {
            // The property is re-declared with the instance-declaration attribute on this type,
            // but storage stays in the base property. Reading through this type or through the
            // base type always returns the same object, and no cast is needed.
            get => base.EnabledState;
            // Writing here replaces the base value, so do not add a separate backing field.
            set => base.EnabledState = value;
        }
        
        /// <summary>The LastResponse instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public int LastResponse { get; set; }
        
        /// <summary>The OkResponse instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public int OkResponse { get; set; }
        
        /// <summary>The Prompt instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public LocalizedText Prompt { get; set; }
        
        /// <summary>The ResponseOptionSet instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public LocalizedText[] ResponseOptionSet { get; set; }                
        #endregion
    }
}
