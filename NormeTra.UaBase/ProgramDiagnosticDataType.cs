#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
#endregion
namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of ProgramDiagnosticDataType objects.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfProgramDiagnosticDataType", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
        ItemName = "ProgramDiagnosticDataType")] 
    public class ProgramDiagnosticDataTypeCollection : List<ProgramDiagnosticDataType>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ProgramDiagnosticDataTypeCollection() {}
                
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ProgramDiagnosticDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ProgramDiagnosticDataTypeCollection(IEnumerable<ProgramDiagnosticDataType> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ProgramDiagnosticDataTypeCollection(ProgramDiagnosticDataType[] values)
        {
            // A null array converts to an empty collection rather than null, so the implicit
            // conversion never yields null.
            if (values != null)
            {
                return new ProgramDiagnosticDataTypeCollection(values);
            }

            return new ProgramDiagnosticDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ProgramDiagnosticDataType[](ProgramDiagnosticDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // The reverse conversion is not symmetric: a null collection gives a null array, not
            // an empty one.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to the current count so the adds below never resize the list.
            ProgramDiagnosticDataTypeCollection clone = new ProgramDiagnosticDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is passed through TypeUtils.Clone instead of being added by
                // reference, so the copy does not share items with the source list.
                clone.Add((ProgramDiagnosticDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
