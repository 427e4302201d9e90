using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    #region BrowseContext Class
    /// <summary>
    /// Contains parameters to customize a browse operation.
    /// </summary>
    public class BrowseContext
    {
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public BrowseContext()
        {
            BrowseDirection = BrowseDirection.Forward;
            // Together with IncludeSubtypes set below, the root References type makes the default
            // browse follow every reference type rather than one branch.
            ReferenceTypeId = ReferenceTypeIds.References;
            IncludeSubtypes = true;
            // The property is a raw uint, so the enum is cast. NodeClassMask and
            // MaxReferencesToReturn stay 0, which asks for all node classes and no per-node limit.
            ResultMask = (uint)BrowseResultMask.All;
        }

        /// <summary>
        /// The view to browse.
        /// </summary>
        public ViewDescription View { get; set; }

        /// <summary>
        /// The maximum number of references to return for each node (0 for no limit).
        /// </summary>
        public uint MaxReferencesToReturn { get; set; }

        /// <summary>
        /// The direction to browse.
        /// </summary>
        public BrowseDirection BrowseDirection { get; set; }

        /// <summary>
        /// The type of reference to follow.
        /// </summary>
        public NodeId ReferenceTypeId { get; set; }

        /// <summary>
        /// Whether to include subtypes of the reference type in the browse operation.
        /// </summary>
        public bool IncludeSubtypes { get; set; }

        /// <summary>
        /// The classes of nodes to return in the references. The bits in the mask map to the NodeClass values.
        /// </summary>
        public uint NodeClassMask { get; set; }

        /// <summary>
        /// The fields in the ReferenceDescription structure that should be returned.
        /// </summary>
        public uint ResultMask { get; set; }
    }
    #endregion
}
