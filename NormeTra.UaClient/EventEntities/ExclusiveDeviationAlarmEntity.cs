using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ExclusiveDeviationAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 9764u, NamespaceUri = Namespaces.OpcUa)]
    public class ExclusiveDeviationAlarmEntity : ExclusiveLimitAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The BaseSetpointNode instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId BaseSetpointNode { get; set; }
        
        /// <summary>The SetpointNode instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId SetpointNode { get; set; }                
        #endregion
    }
}
