using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.TrustListOutOfDateAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 19297u, NamespaceUri = Namespaces.OpcUa)]
    public class TrustListOutOfDateAlarmEntity : SystemOffNormalAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The LastUpdateTime instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public DateTime LastUpdateTime { get; set; }
        
        /// <summary>The TrustListId instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId TrustListId { get; set; }
        
        /// <summary>The UpdateFrequency instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double UpdateFrequency { get; set; }                
        #endregion
    }
}
