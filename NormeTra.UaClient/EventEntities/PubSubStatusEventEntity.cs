using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.PubSubStatusEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 15535u, NamespaceUri = Namespaces.OpcUa)]
    public class PubSubStatusEventEntity : SystemEventEntity
    {
        #region Public Properties
        
        /// <summary>The ConnectionId instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId ConnectionId { get; set; }
        
        /// <summary>The GroupId instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId GroupId { get; set; }
        
        /// <summary>The State instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public PubSubState State { get; set; }                
        #endregion
    }
}
