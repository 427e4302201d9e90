using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.DiscrepancyAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 17080u, NamespaceUri = Namespaces.OpcUa)]
    public class DiscrepancyAlarmEntity : AlarmConditionEntity
    {
        #region Public Properties
        
        /// <summary>The ExpectedTime instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double ExpectedTime { get; set; }
        
        /// <summary>The TargetValueNode instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId TargetValueNode { get; set; }
        
        /// <summary>The Tolerance instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? Tolerance { get; set; }               
        #endregion
    }
}
