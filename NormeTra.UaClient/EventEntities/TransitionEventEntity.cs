using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.TransitionEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2311u, NamespaceUri = Namespaces.OpcUa)]
    public class TransitionEventEntity : BaseEventEntity
    {
        #region Public Properties
        
        /// <summary>The FromState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public StateVariableEntity FromState { get; set; }
        
        /// <summary>The ToState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public StateVariableEntity ToState { get; set; }
        
        /// <summary>The Transition instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TransitionVariableEntity Transition { get; set; }                
        #endregion
    }
}
