using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.CertificateExpirationAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 13225u, NamespaceUri = Namespaces.OpcUa)]
    public class CertificateExpirationAlarmEntity : SystemOffNormalAlarmEntity
    {
        #region Public Properties
        
        /// <summary>The Certificate instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public byte[] Certificate { get; set; }
        
        /// <summary>The CertificateType instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public NodeId CertificateType { get; set; }
        
        /// <summary>The ExpirationDate instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public DateTime ExpirationDate { get; set; }
        
        /// <summary>The ExpirationLimit instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public double? ExpirationLimit { get; set; }                
        #endregion
    }
}
