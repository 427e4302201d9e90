using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region CloseSessionResponseCollection Class
    #if (!OPCUA_EXCLUDE_CloseSessionResponseCollection)
    /// <summary>
    /// A collection of CloseSessionResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCloseSessionResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "CloseSessionResponse")]
    public class CloseSessionResponseCollection : List<CloseSessionResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public CloseSessionResponseCollection() {}
        
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public CloseSessionResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public CloseSessionResponseCollection(IEnumerable<CloseSessionResponse> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator CloseSessionResponseCollection(CloseSessionResponse[] values)
        {
            if (values != null)
            {
                return new CloseSessionResponseCollection(values);
            }
            
            return new CloseSessionResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CloseSessionResponse[](CloseSessionResponseCollection values)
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
            CloseSessionResponseCollection clone = new CloseSessionResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((CloseSessionResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
