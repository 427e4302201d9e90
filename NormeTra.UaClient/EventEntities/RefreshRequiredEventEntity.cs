using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.RefreshRequiredEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2789u, NamespaceUri = Namespaces.OpcUa)]
    public class RefreshRequiredEventEntity : SystemEventEntity
    {
    }
}
