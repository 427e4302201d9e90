using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.LogOverflowEventType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 19369u, NamespaceUri = Namespaces.OpcUa)]
    public class LogOverflowEventEntity : BaseEventEntity
    {
    }
}
