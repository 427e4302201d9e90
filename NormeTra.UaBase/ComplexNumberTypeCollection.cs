using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region ComplexNumberTypeCollection Class
    #if (!OPCUA_EXCLUDE_ComplexNumberTypeCollection)
    /// <summary>
    /// A collection of ComplexNumberType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfComplexNumberType", Namespace = Namespaces.OpcUaXsd, ItemName = "ComplexNumberType")]
    public class ComplexNumberTypeCollection : List<ComplexNumberType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ComplexNumberTypeCollection() {}
        
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ComplexNumberTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ComplexNumberTypeCollection(IEnumerable<ComplexNumberType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ComplexNumberTypeCollection(ComplexNumberType[] values)
        {
            if (values != null)
            {
                return new ComplexNumberTypeCollection(values);
            }
            
            return new ComplexNumberTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ComplexNumberType[](ComplexNumberTypeCollection values)
        {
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
            ComplexNumberTypeCollection clone = new ComplexNumberTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ComplexNumberType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
