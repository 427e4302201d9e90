using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.InstrumentDiagnosticAlarmType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 18347u, NamespaceUri = Namespaces.OpcUa)]
    public class InstrumentDiagnosticAlarmEntity : OffNormalAlarmEntity
    {
    }
}
