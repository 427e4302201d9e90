using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ProgressEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 11436u, NamespaceUri = Namespaces.OpcUa)]
    public class ProgressEventEntity : BaseEventEntity
    {
        #region Public Properties
        
        /// <summary>The Context instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public object Context { get; set; }
        
        /// <summary>The Progress instance declaration.</summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)] 
        public ushort Progress { get; set; }                
        #endregion
    }
}
