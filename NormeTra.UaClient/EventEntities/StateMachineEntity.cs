using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.StateMachineType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2299u, NamespaceUri = Namespaces.OpcUa)]
    public class StateMachineEntity : BaseObjectEntity
    {
        #region Public Properties
        
        /// <summary>The CurrentState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public StateVariableEntity CurrentState { get; set; }
        
        /// <summary>The LastTransition instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public TransitionVariableEntity LastTransition { get; set; }                
        #endregion
    }
}
