using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.SystemDiagnosticAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 18496u, NamespaceUri = Namespaces.OpcUa)]
    public class SystemDiagnosticAlarmEntity : OffNormalAlarmEntity
    {
    }
}
