using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.LimitAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2955u, NamespaceUri = Namespaces.OpcUa)]
    public class LimitAlarmEntity : AlarmConditionEntity
    {
        #region Public Properties
        
        /// <summary>The BaseHighHighLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? BaseHighHighLimit { get; set; }
        
        /// <summary>The BaseHighLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? BaseHighLimit { get; set; }
        
        /// <summary>The BaseLowLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? BaseLowLimit { get; set; }
        
        /// <summary>The BaseLowLowLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? BaseLowLowLimit { get; set; }
        
        /// <summary>The HighDeadband instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? HighDeadband { get; set; }
        
        /// <summary>The HighHighDeadband instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? HighHighDeadband { get; set; }
        
        /// <summary>The HighHighLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? HighHighLimit { get; set; }
        
        /// <summary>The HighLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? HighLimit { get; set; }
        
        /// <summary>The LowDeadband instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? LowDeadband { get; set; }
        
        /// <summary>The LowLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? LowLimit { get; set; }
        
        /// <summary>The LowLowDeadband instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? LowLowDeadband { get; set; }
        
        /// <summary>The LowLowLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? LowLowLimit { get; set; }
        
        /// <summary>The SeverityHigh instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ushort? SeverityHigh { get; set; }
        
        /// <summary>The SeverityHighHigh instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ushort? SeverityHighHigh { get; set; }
        
        /// <summary>The SeverityLow instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ushort? SeverityLow { get; set; }
        
        /// <summary>The SeverityLowLow instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ushort? SeverityLowLow { get; set; }                
        #endregion
    }
}
