using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase;

/// <summary>
/// A collection of primitive objects.
/// </summary>
[CollectionDataContract(Name = "ListOfFloat", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "Float")]
public class FloatCollection : List<float>, ICloneable
{
    #region Public Methods
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public FloatCollection()
    {
    }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public FloatCollection(IEnumerable<float> values)
    : base(values)
    {
    }

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public FloatCollection(int capacity)
    : base(capacity)
    {
    }
    #endregion

    #region Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator FloatCollection(float[] values)
    {
        // A null array becomes an empty collection, so the conversion never yields null.
        if (values != null)
        {
            // The elements are copied, so later changes to the array do not show in the
            // collection.
            return new FloatCollection(values);
        }

        return new FloatCollection();
    }

    /// <summary>
    /// Converts the collection to an array.
    /// </summary>
    public static explicit operator float[](FloatCollection values)
    {
        // A null collection becomes an empty array rather than null.
        if (values != null)
        {
            return values.ToArray();
        }

        return Array.Empty<float>();
    }

    #endregion
    #region ICloneable Members
    /// <summary>
    /// Creates a deep copy of the list.
    /// </summary>
    public object Clone()
    {
        // Float elements are values, so copying them gives an independent list.
        return new FloatCollection(this);
    }
    #endregion
}
