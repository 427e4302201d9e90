// Added by sdkC: the ids of the Global Discovery Server's directory (OPC UA Part 12, NodeIds of the GDS namespace)
// that the client's CertificateDirectoryClient calls (its Directory_* method ids belong to the first-commit MethodIds class,
// which is not partial: see README); they are in the GDS namespace, so ExpandedNodeIds that
// the caller resolves against the server's namespace table (ToNodeId(Session.NamespaceUris)).
namespace NormeTra.UaBase
{
    /// <summary>
    /// The URI of the GDS namespace (OPC UA Part 12).
    /// </summary>
    public static class GdsNamespace
    {
        public const string Uri = "http://opcfoundation.org/UA/GDS/";
    }

    public static partial class ObjectIds
    {
        public static readonly ExpandedNodeId Directory = new ExpandedNodeId(141u, GdsNamespace.Uri);
    }
}
