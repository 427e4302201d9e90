using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region DiscoveryConfigurationCollection Class
    /// <summary>
    /// A strongly-typed collection of DiscoveryConfiguration objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDiscoveryConfiguration", Namespace = Namespaces.OpcUaXsd, ItemName = "DiscoveryConfiguration")]
    public class DiscoveryConfigurationCollection : List<DiscoveryConfiguration>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DiscoveryConfigurationCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        /// <param name="capacity">capacity</param>
        public DiscoveryConfigurationCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">Another collection</param>
        public DiscoveryConfigurationCollection(IEnumerable<DiscoveryConfiguration> collection) : base(collection) {}
        #endregion
        #region Static Operators

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert</param>
        public static implicit operator DiscoveryConfigurationCollection(DiscoveryConfiguration[] values)
        {
            // A null array yields an empty collection rather than null, so the result can be
            // enumerated without a check.
            if (values != null)
            {
                return new DiscoveryConfigurationCollection(values);
            }

            return new DiscoveryConfigurationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert</param>
        public static explicit operator DiscoveryConfiguration[](DiscoveryConfigurationCollection values)
        {
            // A null collection maps to a null array, not an empty one. For null this is not the
            // inverse of the implicit conversion above.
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
            // Presizing to Count avoids regrowth. Every element goes through TypeUtils.Clone, so
            // the copy shares no items with this collection.
            DiscoveryConfigurationCollection clone = new DiscoveryConfigurationCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((DiscoveryConfiguration)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
