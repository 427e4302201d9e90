using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region DoubleComplexNumberTypeCollection Class
    /// <summary>
    /// A strongly-typed collection of DoubleComplexNumberType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDoubleComplexNumberType", Namespace = Namespaces.OpcUaXsd, ItemName = "DoubleComplexNumberType")]
    public class DoubleComplexNumberTypeCollection : List<DoubleComplexNumberType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DoubleComplexNumberTypeCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        /// <param name="capacity">capacity</param>
        public DoubleComplexNumberTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">Another collection</param>
        public DoubleComplexNumberTypeCollection(IEnumerable<DoubleComplexNumberType> collection) : base(collection) {}
        #endregion
        #region Static Operators

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert</param>
        public static implicit operator DoubleComplexNumberTypeCollection(DoubleComplexNumberType[] values)
        {
            // Null input gives an empty collection, so the implicit conversion never produces
            // null.
            if (values != null)
            {
                return new DoubleComplexNumberTypeCollection(values);
            }

            return new DoubleComplexNumberTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert</param>
        public static explicit operator DoubleComplexNumberType[](DoubleComplexNumberTypeCollection values)
        {
            // Null stays null here, so a null array converted to a collection and back returns as
            // an empty array.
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
            // The clone is sized to Count up front. Each element is cloned individually, so
            // changing an item in the copy leaves this collection untouched.
            DoubleComplexNumberTypeCollection clone = new DoubleComplexNumberTypeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((DoubleComplexNumberType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
