using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of NodeIdType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfNodeIdType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "NodeIdType")]
    public class NodeIdTypeCollection : List<NodeIdType>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public NodeIdTypeCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public NodeIdTypeCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public NodeIdTypeCollection(IEnumerable<NodeIdType> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NodeIdTypeCollection(NodeIdType[] values)
        {
            // A null array becomes an empty collection, never null.
            if (values != null)
            {
                return new NodeIdTypeCollection(values);
            }

            return new NodeIdTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NodeIdType[](NodeIdTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection converts to null here, so callers of this conversion must handle a
            // null array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy.
        /// </summary>
        public object Clone()
        {
            // Capacity is set to Count up front, so the adds below never have to grow the list.
            NodeIdTypeCollection clone = new NodeIdTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone instead of being added as is; the cast
                // requires the returned object to be a NodeIdType.
                clone.Add((NodeIdType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
}
