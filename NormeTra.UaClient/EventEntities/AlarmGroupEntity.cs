using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.AlarmGroupType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 16405u, NamespaceUri = Namespaces.OpcUa)]
    public class AlarmGroupEntity : FolderEntity
    {
    }
}
