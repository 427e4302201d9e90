using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.SystemEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 2130u, NamespaceUri = Namespaces.OpcUa)]
    public class SystemEventEntity : BaseEventEntity
    {
    }
}
