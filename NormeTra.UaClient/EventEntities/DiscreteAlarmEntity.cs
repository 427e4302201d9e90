using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.DiscreteAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 10523u, NamespaceUri = Namespaces.OpcUa)]
    public class DiscreteAlarmEntity : AlarmConditionEntity
    {
    }
}
