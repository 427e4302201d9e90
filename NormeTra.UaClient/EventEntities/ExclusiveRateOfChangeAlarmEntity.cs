using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ExclusiveRateOfChangeAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 9623u, NamespaceUri = Namespaces.OpcUa)]
    public class ExclusiveRateOfChangeAlarmEntity : ExclusiveLimitAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The EngineeringUnits instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public EUInformation EngineeringUnits { get; set; }                
        #endregion
    }
}
