using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.PubSubCommunicationFailureEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 15563u, NamespaceUri = Namespaces.OpcUa)]
    public class PubSubCommunicationFailureEventEntity : PubSubStatusEventEntity
    {
        #region Public Properties
        
        /// <summary>The Error instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public StatusCode Error { get; set; }                
        #endregion
    }
}
