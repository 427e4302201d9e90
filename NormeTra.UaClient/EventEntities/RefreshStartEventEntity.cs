using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.RefreshStartEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2787u, NamespaceUri = Namespaces.OpcUa)]
    public class RefreshStartEventEntity : SystemEventEntity
    {
    }
}
