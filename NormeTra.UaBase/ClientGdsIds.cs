// The ids of the Global Discovery Server's directory (OPC UA Part 12, NodeIds of the GDS namespace)
// that the client's CertificateDirectoryClient calls (the first-commit MethodIds class is made partial for its Directory_* method ids); they are in the GDS namespace, so ExpandedNodeIds that
// the caller resolves against the server's namespace table (ToNodeId(Session.NamespaceUris)).
namespace NormeTra.UaBase
{
    /// <summary>
    /// The URI of the GDS namespace (OPC UA Part 12).
    /// </summary>
    public static class GdsNamespace
    {
        /// <summary>
        /// The namespace table is searched for this exact string, so it must match the server's
        /// entry character for character, trailing slash included.
        /// </summary>
        public const string Uri = "http://opcfoundation.org/UA/GDS/";
    }

    public static partial class ObjectIds
    {
        /// <summary>
        /// An identifier in the GDS namespace, not namespace 0; it becomes a usable NodeId only
        /// once the URI is mapped to the server's namespace index.
        /// </summary>
        public static readonly ExpandedNodeId Directory = new ExpandedNodeId(141u, GdsNamespace.Uri);
    }

    public static partial class MethodIds
    {
        /// <summary>
        /// Methods of the Directory object; the numbers are fixed by the GDS information model and
        /// must not change.
        /// </summary>
        public static readonly ExpandedNodeId Directory_FindApplications = new ExpandedNodeId(143u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_RegisterApplication = new ExpandedNodeId(146u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_UnregisterApplication = new ExpandedNodeId(149u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_StartNewKeyPairRequest = new ExpandedNodeId(154u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_StartSigningRequest = new ExpandedNodeId(157u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_FinishRequest = new ExpandedNodeId(163u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_UpdateApplication = new ExpandedNodeId(200u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_GetTrustList = new ExpandedNodeId(204u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_GetApplication = new ExpandedNodeId(216u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_GetCertificateStatus = new ExpandedNodeId(222u, GdsNamespace.Uri);
        public static readonly ExpandedNodeId Directory_GetCertificateGroups = new ExpandedNodeId(508u, GdsNamespace.Uri);
    }
}
