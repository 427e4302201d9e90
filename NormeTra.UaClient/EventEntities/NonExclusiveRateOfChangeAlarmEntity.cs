using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.NonExclusiveRateOfChangeAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 10214u, NamespaceUri = Namespaces.OpcUa)]
    public class NonExclusiveRateOfChangeAlarmEntity : NonExclusiveLimitAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The EngineeringUnits instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public EUInformation EngineeringUnits { get; set; }                
        #endregion
    }
}
