using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of NodeId objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfNodeId", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "NodeId")]
    public class NodeIdCollection : List<NodeId>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public NodeIdCollection() {}

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public NodeIdCollection(IEnumerable<NodeId> values) : base(values) { }
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public NodeIdCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NodeIdCollection(NodeId[] values)
        {
            // A null array yields an empty collection, never null, so the implicit conversion
            // always gives a usable list.
            if (values != null)
            {
                return new NodeIdCollection(values);
            }

            return new NodeIdCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NodeId[](NodeIdCollection values)
        {
            if (values != null)
            {
                // ToArray copies the elements into a new array, so later changes to the collection
                // do not show in it.
                return values.ToArray();
            }

            // A null collection becomes an empty array, so this conversion never hands callers a
            // null.
            return Array.Empty<NodeId>();
        }

        /// <summary>
        /// Creates a copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Only the list is new; the elements are added as they are, not cloned one by one.
            return new NodeIdCollection(this);
        }
    }
}
