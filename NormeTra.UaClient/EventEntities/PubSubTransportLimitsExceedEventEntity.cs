using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.PubSubTransportLimitsExceedEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 15548u, NamespaceUri = Namespaces.OpcUa)]
    public class PubSubTransportLimitsExceedEventEntity : PubSubStatusEventEntity
    {
        #region Public Properties
        
        /// <summary>The Actual instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public uint Actual { get; set; }
        
        /// <summary>The Maximum instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public uint Maximum { get; set; }                
        #endregion
    }
}
