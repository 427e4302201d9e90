using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.EventQueueOverflowEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 3035u, NamespaceUri = Namespaces.OpcUa)]
    public class EventQueueOverflowEventEntity : BaseEventEntity
    {
    }
}
