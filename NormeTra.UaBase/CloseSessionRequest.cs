using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region CloseSessionRequestCollection Class
    #if (!OPCUA_EXCLUDE_CloseSessionRequestCollection)
    /// <summary>
    /// A collection of CloseSessionRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCloseSessionRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "CloseSessionRequest")]
    public class CloseSessionRequestCollection : List<CloseSessionRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public CloseSessionRequestCollection() {}
        
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public CloseSessionRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public CloseSessionRequestCollection(IEnumerable<CloseSessionRequest> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator CloseSessionRequestCollection(CloseSessionRequest[] values)
        {
            if (values != null)
            {
                return new CloseSessionRequestCollection(values);
            }
            
            return new CloseSessionRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CloseSessionRequest[](CloseSessionRequestCollection values)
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
            CloseSessionRequestCollection clone = new CloseSessionRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((CloseSessionRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
