using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.DeviceFailureEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2131u, NamespaceUri = Namespaces.OpcUa)]
    public class DeviceFailureEventEntity : SystemEventEntity
    {
    }
}
