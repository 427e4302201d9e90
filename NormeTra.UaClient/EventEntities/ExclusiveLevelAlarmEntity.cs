using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ExclusiveLevelAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 9482u, NamespaceUri = Namespaces.OpcUa)]
    public class ExclusiveLevelAlarmEntity : ExclusiveLimitAlarmEntity
    {
    }
}
