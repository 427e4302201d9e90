using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.SystemStatusChangeEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 11446u, NamespaceUri = Namespaces.OpcUa)]
    public class SystemStatusChangeEventEntity : SystemEventEntity
    {
        #region Public Properties
        
        /// <summary>The SystemState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ServerState SystemState { get; set; }                
        #endregion
    }
}
