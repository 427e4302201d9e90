using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// Provides typed access to Opc.Ua.FolderType instances.
    /// </summary>
    [UaTypeDefinition(NodeId = 61u, NamespaceUri = Namespaces.OpcUa)]
    public class FolderEntity : BaseObjectEntity
    {
    }
}
