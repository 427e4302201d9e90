using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ProgramTransitionEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2378u, NamespaceUri = Namespaces.OpcUa)]
    public class ProgramTransitionEventEntity : TransitionEventEntity
    {
        #region Public Properties
        
        /// <summary>The IntermediateResult instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public object IntermediateResult { get; set; }                
        #endregion
    }
}
