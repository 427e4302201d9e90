/*
 * Typed view of a finite state machine that adds the node ids of its available states and
 * transitions, and narrows CurrentState and LastTransition to their finite variable types. The
 * narrowed properties keep no storage of their own: they read and write the StateMachineEntity
 * properties and cast on read.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.FiniteStateMachineType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2771u, NamespaceUri = Namespaces.OpcUa)]
    public class FiniteStateMachineEntity : StateMachineEntity
    {
        #region Public Properties
        
        /// <summary>The AvailableStates instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId[] AvailableStates { get; set; }
        
        /// <summary>The AvailableTransitions instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId[] AvailableTransitions { get; set; }
        
        /// <summary>The CurrentState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public new FiniteStateVariableEntity CurrentState
        {
            // A null base value casts to null. A base value whose type is not
            // FiniteStateVariableEntity, set through the StateMachineEntity property, throws
            // InvalidCastException here.
            get => (FiniteStateVariableEntity)base.CurrentState;
            set => base.CurrentState = value;
        }
        
        /// <summary>The LastTransition instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public new FiniteTransitionVariableEntity LastTransition
        {
            // The same rule holds here: the stored transition must be a
            // FiniteTransitionVariableEntity or null.
            get => (FiniteTransitionVariableEntity)base.LastTransition;
            set => base.LastTransition = value;
        }                
        #endregion
    }
}
