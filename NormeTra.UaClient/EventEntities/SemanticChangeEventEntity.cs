using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.SemanticChangeEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2738u, NamespaceUri = Namespaces.OpcUa)]
    public class SemanticChangeEventEntity : BaseEventEntity
    {
        #region Public Properties
        
        /// <summary>The Changes instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public SemanticChangeStructureDataType[] Changes { get; set; }                
        #endregion
    }
}
