using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ShelvedStateMachineType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2929u, NamespaceUri = Namespaces.OpcUa)]
    public class ShelvedStateMachineEntity : FiniteStateMachineEntity
    {
        #region Public Properties
        
        /// <summary>The UnshelveTime instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double UnshelveTime { get; set; }                
        #endregion
    }
}
