using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.TripAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 10751u, NamespaceUri = Namespaces.OpcUa)]
    public class TripAlarmEntity : OffNormalAlarmEntity
    {
    }
}
