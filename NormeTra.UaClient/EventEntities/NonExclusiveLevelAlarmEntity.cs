using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.NonExclusiveLevelAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 10060u, NamespaceUri = Namespaces.OpcUa)]
    public class NonExclusiveLevelAlarmEntity : NonExclusiveLimitAlarmEntity
    {
    }
}
