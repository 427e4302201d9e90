using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.SystemOffNormalAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 11753u, NamespaceUri = Namespaces.OpcUa)]
    public class SystemOffNormalAlarmEntity : OffNormalAlarmEntity
    {
    }
}
