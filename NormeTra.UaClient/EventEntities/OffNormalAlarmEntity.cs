using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.OffNormalAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 10637u, NamespaceUri = Namespaces.OpcUa)]
    public class OffNormalAlarmEntity : DiscreteAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The NormalState instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId NormalState { get; set; }                
        #endregion
    }
}
