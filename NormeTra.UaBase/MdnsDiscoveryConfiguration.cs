using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region MdnsDiscoveryConfigurationCollection Class
    /// <summary>
    /// A strongly-typed collection of MdnsDiscoveryConfiguration objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMdnsDiscoveryConfiguration", Namespace = Namespaces.OpcUaXsd, ItemName = "MdnsDiscoveryConfiguration")]
    public class MdnsDiscoveryConfigurationCollection : List<MdnsDiscoveryConfiguration>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public MdnsDiscoveryConfigurationCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        /// <param name="capacity">capacity</param>
        public MdnsDiscoveryConfigurationCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">Another collection</param>
        public MdnsDiscoveryConfigurationCollection(IEnumerable<MdnsDiscoveryConfiguration> collection) : base(collection) {}
        #endregion
        #region Static Operators

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert</param>
        public static implicit operator MdnsDiscoveryConfigurationCollection(MdnsDiscoveryConfiguration[] values)
        {
            // Null input yields an empty collection, so callers of the implicit conversion never
            // get null.
            if (values != null)
            {
                return new MdnsDiscoveryConfigurationCollection(values);
            }

            return new MdnsDiscoveryConfigurationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert</param>
        public static explicit operator MdnsDiscoveryConfiguration[](MdnsDiscoveryConfigurationCollection values)
        {
            // Null maps back to null, not to an empty array. A null array taken through both
            // conversions therefore returns as an empty array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion
        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The clone is presized to Count. Every element is copied through TypeUtils.Clone, so
            // edits to items in the clone do not reach this collection.
            MdnsDiscoveryConfigurationCollection clone = new MdnsDiscoveryConfigurationCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((MdnsDiscoveryConfiguration)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
