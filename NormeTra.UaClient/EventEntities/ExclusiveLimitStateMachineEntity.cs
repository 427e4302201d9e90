using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.ExclusiveLimitStateMachineType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 9318u, NamespaceUri = Namespaces.OpcUa)]
    public class ExclusiveLimitStateMachineEntity : FiniteStateMachineEntity
    {
    }
}
