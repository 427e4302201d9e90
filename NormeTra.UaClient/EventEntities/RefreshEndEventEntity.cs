using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.RefreshEndEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2788u, NamespaceUri = Namespaces.OpcUa)]
    public class RefreshEndEventEntity : SystemEventEntity
    {
    }
}
