using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A value that can be any built-in or structured type.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public readonly struct Variant : IFormattable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of a variant.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="info">The info.</param>
        public Variant(object source, TypeInfo info)
        :
            this(info, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a Boolean value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Boolean source)
        :
            this(TypeInfo.Scalars.Boolean, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Boolean values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Boolean> source)
        :
            this(TypeInfo.Arrays.Boolean, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an SByte value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(SByte source)
        :
            this(TypeInfo.Scalars.SByte, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of SByte values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<SByte> source)
        :
            this(TypeInfo.Arrays.SByte, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a Byte value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Byte source)
        :
            this(TypeInfo.Scalars.Byte, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Byte values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Byte> source)
        :
            this(TypeInfo.Scalars.ByteString, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an Int16 value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Int16 source)
        :
            this(TypeInfo.Scalars.Int16, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Int16 values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Int16> source)
        :
            this(TypeInfo.Arrays.Int16, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a UInt16 value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(UInt16 source)
        :
            this(TypeInfo.Scalars.UInt16, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of UInt16 values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<UInt16> source)
        :
            this(TypeInfo.Arrays.UInt16, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an Int32 value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Int32 source)
        :
            this(TypeInfo.Scalars.Int32, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Int32 values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Int32> source)
        :
            this(TypeInfo.Arrays.Int32, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a UInt32 value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(UInt32 source)
        :
            this(TypeInfo.Scalars.UInt32, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of UInt32 values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<UInt32> source)
        :
            this(TypeInfo.Arrays.UInt32, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an Int64 value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Int64 source)
        :
            this(TypeInfo.Scalars.Int64, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Int64 values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Int64> source)
        :
            this(TypeInfo.Arrays.Int64, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a UInt64 value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(UInt64 source)
        :
            this(TypeInfo.Scalars.UInt64, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of UInt64 values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<UInt64> source)
        :
            this(TypeInfo.Arrays.UInt64, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a Float value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Single source)
        :
            this(TypeInfo.Scalars.Float, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Float values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Single> source)
        :
            this(TypeInfo.Arrays.Float, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a Double value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Double source)
        :
            this(TypeInfo.Scalars.Double, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Double values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Double> source)
        :
            this(TypeInfo.Arrays.Double, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a DateTime value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(DateTime source)
        :
            this(TypeInfo.Scalars.DateTime, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of DateTime values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<DateTime> source)
        :
            this(TypeInfo.Arrays.DateTime, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a Guid value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Guid source)
        :
            this(TypeInfo.Scalars.Guid, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Guid values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Guid> source)
        :
            this(TypeInfo.Arrays.Guid, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a Uuid value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(Uuid source)
        :
            this(TypeInfo.Scalars.Guid, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Uuid values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Uuid> source)
        :
            this(TypeInfo.Arrays.Guid, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a String value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(String source)
        :
            this(TypeInfo.Scalars.String, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of String values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<String> source)
        :
            this(TypeInfo.Arrays.String, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of ByteString values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Byte[]> source)
        :
            this(TypeInfo.Arrays.ByteString, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a QualifiedName value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(QualifiedName source)
        :
            this(TypeInfo.Scalars.QualifiedName, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of QualifiedName values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<QualifiedName> source)
        :
            this(TypeInfo.Arrays.QualifiedName, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a LocalizedText value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(LocalizedText source)
        :
            this(TypeInfo.Scalars.LocalizedText, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of LocalizedText values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<LocalizedText> source)
        :
            this(TypeInfo.Arrays.LocalizedText, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a NodeId value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(NodeId source)
        :
            this(TypeInfo.Scalars.NodeId, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of NodeId values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<NodeId> source)
        :
            this(TypeInfo.Arrays.NodeId, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a ExpandedNodeId value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(ExpandedNodeId source)
        :
            this(TypeInfo.Scalars.ExpandedNodeId, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of ExpandedNodeId values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<ExpandedNodeId> source)
        :
            this(TypeInfo.Arrays.ExpandedNodeId, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a StatusCode value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(StatusCode source)
        :
            this(TypeInfo.Scalars.StatusCode, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of StatusCode values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<StatusCode> source)
        :
            this(TypeInfo.Arrays.StatusCode, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an XmlElement value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(XmlString source)
        :
            this(TypeInfo.Scalars.XmlElement, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of XmlElement values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<XmlString> source)
        :
            this(TypeInfo.Arrays.XmlElement, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an Encodeable object.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEncodeable source)
        :
            this(TypeInfo.Scalars.ExtensionObject, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of Encodeable object.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<IEncodeable> source)
        :
            this(TypeInfo.Arrays.ExtensionObject, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from a ExtensionObject value.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(ExtensionObject source)
        :
            this(TypeInfo.Scalars.ExtensionObject, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant from an array of ExtensionObject values.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<ExtensionObject> source)
        :
            this(TypeInfo.Arrays.ExtensionObject, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a array of variants.
        /// </summary>
        /// <param name="source">The source.</param>
        public Variant(IEnumerable<Variant> source)
        :
            this(TypeInfo.Arrays.Variant, source)
        {
        }

        /// <summary>
        /// Creates a new instance of a variant with the specified type info.
        /// </summary>
        /// <param name="typeInfo">The type info.</param>
        /// <param name="value">The value.</param>
        /// <param name="withoutTypeNormalization">Whether the type info is used as given.</param>
        private Variant(TypeInfo typeInfo, object value, bool withoutTypeNormalization = false)
        {
            // A Variant passed as the value is unwrapped, and its own TypeInfo replaces the one
            // given, so a variant never holds another variant as its value. variant.TypeInfo never
            // returns null, so an unwrapped null variant reaches the null test below with
            // TypeInfo.Unknown rather than null.
            if (value is Variant variant)
            {
                value = variant.Value;
                typeInfo = variant.TypeInfo;
            }

            // Only an untyped null, or a null typed as BuiltInType.Null, collapses to the null
            // variant with both fields null. A null with any other type keeps that type info. For
            // example, new Variant((string)null) reports DataType String while IsNull is true.
            if (value == null)
            {
                if (typeInfo == null || typeInfo.BuiltInType == BuiltInType.Null)
                {
                    m_typeInfo = null;
                    m_value = null;
                    return;
                }
            }

            // Type info is null here only when the public (object, TypeInfo) constructor is given
            // null, so the type is then inferred from the value itself.
            if (typeInfo == null)
            {
                typeInfo = TypeInfo.Construct(value);
            }
            else if (!withoutTypeNormalization)
            {
                // When withoutTypeNormalization is set, the caller's type info is kept exactly as
                // given, including a Byte array type.
                BuiltInType builtInType = typeInfo.BuiltInType;

                // A one-dimensional Byte type is turned into a scalar ByteString, so a byte[]
                // given as Byte/OneDimension ends up stored as one ByteString value and not as an
                // array of Byte. FromByteArray and FromMultiDimensionalByteArray pass
                // withoutTypeNormalization to keep the Byte array type instead.
                if (builtInType == BuiltInType.Byte)
                {
                    if (typeInfo.ValueRank == ValueRanks.OneDimension)
                    {
                        typeInfo = TypeInfo.Scalars.ByteString;
                    }
                }
                else if (builtInType == BuiltInType.Number || builtInType == BuiltInType.Integer || builtInType == BuiltInType.UInteger)
                {
                    typeInfo = TypeInfo.Construct(value);
                }
            }

            // The type info must be final before Normalize runs, because Normalize chooses its
            // conversion from BuiltInType and ValueRank. The stored value always matches the
            // stored type info.
            m_typeInfo = typeInfo;
            m_value = Normalize(typeInfo, value);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the type info for the value stored in the object.
        /// </summary>
        /// <value>The type info.</value>
        public TypeInfo TypeInfo
        {
            get
            {
                // A null variant, including default(Variant), reports TypeInfo.Unknown here, while
                // DataType reports Null and ValueRank reports Scalar.
                if (m_typeInfo == null) return TypeInfo.Unknown;
                return m_typeInfo;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value => m_value;

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Makes a copy.
        /// </summary>
        public object Clone()
        {
            // Returning this boxes a copy of the struct. Its fields are readonly, and the
            // referenced value, for example an array, is shared and not duplicated.
            return this;
        }
        #endregion

        #region IFormattable Members
        /// <summary>
        /// Formats the value using the provided object.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null or empty format is accepted. Any other format string throws
            // FormatException.
            if (!string.IsNullOrEmpty(format))
            {
                throw new System.FormatException();
            }

            return Format(formatProvider);
        }

        /// <summary>
        /// Formats the value using the provided object.
        /// </summary>
        public string Format(IFormatProvider formatProvider)
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            // The formatting recurses through array elements, so the value is written into a
            // shared buffer.
            Format(buffer, m_value, formatProvider);
            return buffer.ToString();
        }

        /// <summary>
        /// Formats the value using the provided object.
        /// </summary>
        private void Format(System.Text.StringBuilder buffer, object value, System.IFormatProvider formatProvider)
        {
            // Null prints as "(null)", both for the whole value and for single array elements.
            if (value == null)
            {
                buffer.Append("(null)");
                return;
            }

            // The type info is rebuilt from the runtime value and not taken from m_typeInfo,
            // because this method also runs for each array element.
            TypeInfo typeInfo = TypeInfo.Construct(value);

            // A scalar ByteString is held as byte[]. Without this branch it would reach the Array
            // branch and print as single bytes inside braces, so it is formatted through
            // ByteString instead.
            if (typeInfo.BuiltInType == BuiltInType.ByteString && typeInfo.ValueRank < 0)
            {
                buffer.AppendFormat(formatProvider, "{0}", (ByteString)(byte[])value);
                return;
            }

            if (typeInfo.BuiltInType == BuiltInType.XmlElement && typeInfo.ValueRank < 0)
            {
                XmlString xml = (XmlString)value;
                buffer.AppendFormat(formatProvider, "{0}", (XmlString)xml);
                return;
            }

            // The DateTime extremes print as the words MinDate and MaxDate. Other dates print to
            // the millisecond, so finer ticks are dropped. The ':' in the pattern is the culture's
            // time separator, so the provider can change it.
            if (typeInfo.BuiltInType == BuiltInType.DateTime && typeInfo.ValueRank < 0)
            {
                DateTime date = (DateTime)value;

                if (date == DateTime.MinValue)
                {
                    buffer.Append("MinDate");
                    return;
                }

                if (date == DateTime.MaxValue)
                {
                    buffer.Append("MaxDate");
                    return;
                }

                buffer.AppendFormat(formatProvider, "{0:yyyy-MM-dd HH:mm:ss.fff}", date);
                return;
            }

            Array array = value as Array;

            // Arrays up to rank one print in braces with '|' between elements: {1|2|3}, or {} when
            // empty. Multidimensional .NET arrays fail the rank test and fall to the general
            // formatting below.
            if (array != null && typeInfo.ValueRank <= 1)
            {
                buffer.Append('{');

                // The first element is written without a separator, so '|' appears only between
                // elements.
                if (array.Length > 0)
                {
                    Format(buffer, array.GetValue(0), formatProvider);
                }

                for (int ii = 1; ii < array.Length; ii++)
                {
                    buffer.Append('|');
                    Format(buffer, array.GetValue(ii), formatProvider);
                }

                buffer.Append('}');
                return;
            }

            // All other values use their own formatting with the given provider.
            buffer.AppendFormat(formatProvider, "{0}", value);
        }
        #endregion

        #region Private Fields
        private readonly object m_value;
        private readonly TypeInfo m_typeInfo;
        #endregion

        #region Public Members

        /// <summary>
        /// An instance of a null variant.
        /// </summary>
        public static readonly Variant Null = new Variant((object)null, (TypeInfo)null);

        /// <summary>
        /// The type of built in type.
        /// </summary>
        /// <value>The type of the data.</value>
        public BuiltInType DataType
        {
            get
            {
                // With no type info, the variant reports BuiltInType.Null and not the Unknown type
                // info.
                if (m_typeInfo != null)
                {
                    return m_typeInfo.BuiltInType;
                }

                return BuiltInType.Null;
            }
        }

        /// <summary>
        /// The value rank.
        /// </summary>
        /// <value>The value rank.</value>
        public int ValueRank
        {
            get
            {
                if (m_typeInfo != null)
                {
                    return m_typeInfo.ValueRank;
                }

                // With no type info, the variant counts as a scalar.
                return ValueRanks.Scalar;
            }
        }

        /// <summary>
        /// Whether the value is null.
        /// </summary>
        public bool IsNull => m_value == null;

        /// <summary>
        /// Whether the value is an array.
        /// </summary>
        public bool IsArray => m_typeInfo != null && m_typeInfo.ValueRank >= ValueRanks.OneOrMoreDimensions;

        /// <summary>
        /// Whether the value is a multidimensional array.
        /// </summary>
        public bool IsMatrix => m_typeInfo != null && m_typeInfo.ValueRank > 1;

        /// <summary>
        /// The number of elements in an array.
        /// </summary>
        /// <value>The array length or -1 if the variant is scalar.</value>
        public int ArrayLength
        {
            get
            {
                // A scalar ByteString is stored as byte[], so it reports its byte count here and
                // not -1. Null and other non-array values give -1.
                Array array = m_value as Array;

                if (array == null)
                {
                    Matrix matrix = m_value as Matrix;

                    if (matrix == null)
                    {
                        return -1;
                    }

                    // For a Matrix, the length is the count of its flattened elements.
                    return matrix.Elements.Length;
                }

                // The length is the product of all dimensions. For example, int[2,3] gives 6, and
                // any zero-length dimension gives 0.
                int length = 1;

                for (int ii = 0; ii < array.Rank; ii++)
                {
                    length *= array.GetLength(ii);
                }

                return length;
            }
        }

        /// <summary>
        /// Gets the dimensions of the matrix.
        /// </summary>
        /// <value>The dimensions.</value>
        public int[] Dimensions
        {
            get
            {
                Array array = m_value as Array;

                if (array == null)
                {
                    Matrix matrix = m_value as Matrix;

                    if (matrix == null)
                    {
                        // Null and non-array values have no dimensions, and null is returned
                        // rather than an empty array.
                        return null;
                    }

                    return matrix.Dimensions;
                }

                // A new dimensions array is built on each call, one entry per rank. For example,
                // int[2,3] gives {2, 3}.
                int[] dimensions = new int[array.Rank];

                for (int ii = 0; ii < dimensions.Length; ii++)
                {
                    dimensions[ii] = array.GetLength(ii);
                }

                return dimensions;
            }
        }

        /// <summary>
        /// Gets the value as the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        /// True if the value could be coerced to the specified type.
        /// </returns>
        public bool TryGetValue(Type type, out object value)
        {
            // check for simple case.
            if (type.IsInstanceOfType(m_value))
            {
                // This succeeds only when the stored value is already an instance of the requested
                // type. A null value never matches here, so a null variant converts only to
                // Variant. The type argument must not be null, because it is used before any
                // check.
                value = m_value;
                return true;
            }

            // Nullable targets are reduced to their underlying type for the enum and Variant
            // checks. The instance check above still uses the nullable type as requested.
            Type actualType = Nullable.GetUnderlyingType(type) ?? type;

            // check for enumerations.
            if (actualType.IsEnum)
            {
                // An enum is produced only when the boxed value's type is exactly the enum's
                // underlying type, and only for Int32, byte, ushort, uint and ulong. For example,
                // an enum based on ushort converts from a stored UInt16 5 but not from an Int32 5.
                // Enums based on sbyte, short or long never convert here. A failed enum match
                // returns false without trying the later checks.
                Type underlyingType = Enum.GetUnderlyingType(actualType);

                if ((underlyingType == typeof(Int32) && typeof(Int32).IsInstanceOfType(m_value))
                    || (underlyingType == typeof(byte) && typeof(byte).IsInstanceOfType(m_value))
                    || (underlyingType == typeof(ushort) && typeof(ushort).IsInstanceOfType(m_value))
                    || (underlyingType == typeof(uint) && typeof(uint).IsInstanceOfType(m_value))
                    || (underlyingType == typeof(ulong) && typeof(ulong).IsInstanceOfType(m_value)))
                {
                    value = Enum.ToObject(actualType, m_value);
                    return true;
                }
            }
            else
            {
                // check for variant.
                if (actualType == typeof(Variant))
                {
                    // Returns a boxed copy of this variant, even when it holds null.
                    value = this;
                    return true;
                }

                // check for extension object body.
                if (m_value is ExtensionObject extensionObject)
                {
                    // Only the body of a scalar ExtensionObject is tested against the requested
                    // type. The ExtensionObject itself would already have matched the first check.
                    if (type.IsInstanceOfType(extensionObject.Body))
                    {
                        value = extensionObject.Body;
                        return true;
                    }
                }

                // check for array to array conversions.
                if (type.IsArray && type.GetArrayRank() == 1)
                {
                    // The sequence is enumerated twice: the first pass checks every body and
                    // counts the elements, and the second copies them. If any element is null or
                    // its body does not fit the target element type, the whole conversion fails
                    // and no partial array is returned. An empty sequence succeeds with an empty
                    // array of the target element type.
                    if (m_value is IEnumerable<ExtensionObject> extensionObjects)
                    {
                        int count = 0;
                        bool success = true;

                        foreach (ExtensionObject ii in extensionObjects)
                        {
                            if (ii == null || !type.GetElementType().IsInstanceOfType(ii.Body))
                            {
                                success = false;
                            }

                            count++;
                        }

                        if (success)
                        {
                            Array convertedArray = Array.CreateInstance(type.GetElementType(), count);

                            int jj = 0;

                            foreach (ExtensionObject ii in extensionObjects)
                            {
                                convertedArray.SetValue(ii.Body, jj++);
                            }

                            value = convertedArray;
                            return true;
                        }
                    }
                }
            }

            // not valid.
            value = null;
            // On failure the out value is always null, never a partial result.
            return false;
        }

        /// <summary>
        /// Gets the value or the default value if it cannot be coerced to the specified type.
        /// </summary>
        /// <typeparam name="T">
        /// The native type of the variant.
        /// </typeparam>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        /// <value>The value.</value>
        public T GetValue<T>(T defaultValue)
        {
            if (TryGetValue(typeof(T), out object value))
            {
                // TryGetValue has already checked the instance type, so this cast matches except
                // where T is a Nullable type.
                return (T)value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets the value as the specified type.
        /// </summary>
        public T GetValueOrDefault<T>()
        {
            // For a value type T, a value that cannot be converted, including a null variant,
            // yields default(T), for example 0 for int.
            return GetValue(default(T));
        }

        /// <summary>
        /// Converts the value to the specified type.
        /// </summary>
        public Variant ConvertTo(BuiltInType targetType)
        {
            // The current ValueRank is kept, and a null variant counts as Scalar. The result goes
            // through the public constructor, so the usual type normalization applies. A Byte
            // target with a one-dimensional rank therefore comes back as a scalar ByteString.
            return new Variant(TypeUtils.Cast(m_value, m_typeInfo, targetType), new TypeInfo(targetType, ValueRank));
        }
        #endregion

        #region Type Conversion Static Functions

        /// <summary>
        /// Converts a byte vector to an array of scalar variants.
        /// </summary>
        /// <param name="ba">The byte vector to convert.</param>
        /// <returns>The byte vector converted to an array of scalar variants.</returns>
        public static Variant FromByteArray(IEnumerable<byte> ba)
        {
            // Normalization is skipped so the type stays a one-dimensional Byte array instead of
            // becoming a scalar ByteString. A null input gives a null value that still carries
            // this Byte array type, so IsNull is true and DataType is Byte.
            return new Variant(new TypeInfo(BuiltInType.Byte, ValueRanks.OneDimension), ba, true);
        }

        /// <summary>
        /// Converts a multidimensional byte array to a matrix of scalar variants.
        /// </summary>
        /// <param name="ba">The byte vector to convert.</param>
        /// <returns>The byte vector converted to an matrix of scalar variants.</returns>
        public static Variant FromMultiDimensionalByteArray(Array ba)
        {
            if (ba == null)
            {
                // A null array yields the same typed null as FromByteArray(null): a
                // one-dimensional Byte type, not a matrix type.
                return FromByteArray(null);
            }

            // Only arrays whose element type is exactly byte are accepted. Any other element type
            // throws before a variant is built.
            if (ba.GetType().GetElementType() != typeof(byte))
            {
                throw new ArgumentException("Expected array of byte.", nameof(ba));
            }

            // The array rank becomes the value rank. A byte[2,3] gets rank 2, so Normalize stores
            // it as a Matrix and not as the .NET array.
            return new Variant(new TypeInfo(BuiltInType.Byte, ba.Rank), ba, true);
        }

        /// <summary>
        /// Converts the value to a Boolean.
        /// </summary>
        /// <returns>The value converted to a Boolean.</returns>
        public Boolean ToBoolean()
        {
            // The unboxing cast requires TypeUtils.Cast to return a boxed value of exactly this
            // type. A null or a value of another type throws.
            return (Boolean)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Boolean);
        }

        /// <summary>
        /// Converts the value to a SByte.
        /// </summary>
        /// <returns>The value converted to a SByte.</returns>
        public SByte ToSByte()
        {
            return (SByte)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.SByte);
        }

        /// <summary>
        /// Converts the value to a Byte.
        /// </summary>
        /// <returns>The value converted to a Byte.</returns>
        public Byte ToByte()
        {
            return (Byte)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Byte);
        }

        /// <summary>
        /// Converts the value to a Int16.
        /// </summary>
        /// <returns>The value converted to a Int16.</returns>
        public Int16 ToInt16()
        {
            return (Int16)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int16);
        }

        /// <summary>
        /// Converts the value to a UInt16.
        /// </summary>
        /// <returns>The value converted to a UInt16.</returns>
        public UInt16 ToUInt16()
        {
            return (UInt16)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt16);
        }

        /// <summary>
        /// Converts the value to a Int32.
        /// </summary>
        /// <returns>The value converted to a Int32.</returns>
        public Int32 ToInt32()
        {
            return (Int32)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int32);
        }

        /// <summary>
        /// Converts the value to a UInt32.
        /// </summary>
        /// <returns>The value converted to a UInt32.</returns>
        public UInt32 ToUInt32()
        {
            return (UInt32)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt32);
        }

        /// <summary>
        /// Converts the value to a Int64.
        /// </summary>
        /// <returns>The value converted to a Int64.</returns>
        public Int64 ToInt64()
        {
            return (Int64)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int64);
        }

        /// <summary>
        /// Converts the value to a UInt64.
        /// </summary>
        /// <returns>The value converted to a UInt64.</returns>
        public UInt64 ToUInt64()
        {
            return (UInt64)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt64);
        }

        /// <summary>
        /// Converts the value to a Float.
        /// </summary>
        /// <returns>The value converted to a Float.</returns>
        public Single ToFloat()
        {
            return (Single)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Float);
        }

        /// <summary>
        /// Converts the value to a Double.
        /// </summary>
        /// <returns>The value converted to a Double.</returns>
        public Double ToDouble()
        {
            return (Double)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Double);
        }

        /// <summary>
        /// Returns a string that represents the value.
        /// </summary>
        /// <returns>The value converted to a String.</returns>
        public override string ToString()
        {
            // Passing a null format never throws, and the null provider makes AppendFormat use the
            // current culture.
            return ToString(null, null);
        }

        /// <summary>
        /// Converts the value to a DateTime.
        /// </summary>
        /// <returns>The value converted to a DateTime.</returns>
        public DateTime ToDateTime()
        {
            return (DateTime)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.DateTime);
        }

        /// <summary>
        /// Converts the value to a Guid.
        /// </summary>
        /// <returns>The value converted to a Guid.</returns>
        public Uuid ToGuid()
        {
            // Guid values are stored as Uuid, so Uuid is returned rather than Guid.
            return (Uuid)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Guid);
        }

        /// <summary>
        /// Converts the value to a ByteString.
        /// </summary>
        /// <returns>The value converted to a ByteString.</returns>
        public byte[] ToByteString()
        {
            // A Byte/OneDimension variant from FromByteArray is returned without going through
            // TypeUtils.Cast. The result is the stored instance, not a copy, and it is null when
            // the stored value is not a byte[].
            if (DataType == BuiltInType.Byte && ValueRank == ValueRanks.OneDimension)
            {
                return m_value as byte[];
            }

            return (Byte[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ByteString);
        }

        /// <summary>
        /// Converts the value to a XmlElement.
        /// </summary>
        /// <returns>The value converted to a XmlElement.</returns>
        public XmlString ToXmlElement()
        {
            return (XmlString)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.XmlElement);
        }

        /// <summary>
        /// Converts the value to a NodeId.
        /// </summary>
        /// <returns>The value converted to a NodeId.</returns>
        public NodeId ToNodeId()
        {
            return (NodeId)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.NodeId);
        }

        /// <summary>
        /// Converts the value to a ExpandedNodeId.
        /// </summary>
        /// <returns>The value converted to a ExpandedNodeId.</returns>
        public ExpandedNodeId ToExpandedNodeId()
        {
            return (ExpandedNodeId)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExpandedNodeId);
        }

        /// <summary>
        /// Converts the value to a QualifiedName.
        /// </summary>
        /// <returns>The value converted to a QualifiedName.</returns>
        public QualifiedName ToQualifiedName()
        {
            return (QualifiedName)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.QualifiedName);
        }

        /// <summary>
        /// Converts the value to a LocalizedText.
        /// </summary>
        /// <returns>The value converted to a LocalizedText.</returns>
        public LocalizedText ToLocalizedText()
        {
            return (LocalizedText)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.LocalizedText);
        }

        /// <summary>
        /// Converts the value to a StatusCode.
        /// </summary>
        /// <returns>The value converted to a StatusCode.</returns>
        public StatusCode ToStatusCode()
        {
            return (StatusCode)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.StatusCode);
        }

        /// <summary>
        /// Converts the value to a ExtensionObject.
        /// </summary>
        /// <returns>The value converted to a ExtensionObject.</returns>
        public ExtensionObject ToExtensionObject()
        {
            return (ExtensionObject)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExtensionObject);
        }

        /// <summary>
        /// Converts the value to an array of Boolean values.
        /// </summary>
        /// <returns>The value converted to an array of Boolean values.</returns>
        public Boolean[] ToBooleanArray()
        {
            // The array conversions pass the element's built-in type, the same as the scalar
            // conversions. Only the cast applied to the result differs.
            return (Boolean[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Boolean);
        }

        /// <summary>
        /// Converts the value to an array of SByte values.
        /// </summary>
        /// <returns>The value converted to an array of SByte values.</returns>
        public SByte[] ToSByteArray()
        {
            return (SByte[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.SByte);
        }

        /// <summary>
        /// Converts the value to an array of Byte values.
        /// </summary>
        /// <returns>The value converted to an array of Byte values.</returns>
        public Byte[] ToByteArray()
        {
            // A scalar ByteString is stored as byte[], so ToArray returns a new copy, while
            // ToByteString returns the stored array itself. On a typed null ByteString, m_value is
            // null and the LINQ ToArray call throws ArgumentNullException.
            if (DataType == BuiltInType.ByteString && ValueRank == ValueRanks.Scalar)
            {
                return (m_value as IEnumerable<byte>).ToArray();
            }

            return (Byte[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Byte);
        }

        /// <summary>
        /// Converts the value to an array of Int16 values.
        /// </summary>
        /// <returns>The value converted to an array of Int16 values.</returns>
        public Int16[] ToInt16Array()
        {
            return (Int16[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int16);
        }

        /// <summary>
        /// Converts the value to an array of UInt16 values.
        /// </summary>
        /// <returns>The value converted to an array of UInt16 values.</returns>
        public UInt16[] ToUInt16Array()
        {
            return (UInt16[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt16);
        }

        /// <summary>
        /// Converts the value to an array of Int32 values.
        /// </summary>
        /// <returns>The value converted to an array of Int32 values.</returns>
        public Int32[] ToInt32Array()
        {
            return (Int32[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int32);
        }

        /// <summary>
        /// Converts the value to an array of UInt32 values.
        /// </summary>
        /// <returns>The value converted to an array of UInt32 values.</returns>
        public UInt32[] ToUInt32Array()
        {
            return (UInt32[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt32);
        }

        /// <summary>
        /// Converts the value to an array of Int64 values.
        /// </summary>
        /// <returns>The value converted to an array of Int64 values.</returns>
        public Int64[] ToInt64Array()
        {
            return (Int64[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int64);
        }

        /// <summary>
        /// Converts the value to an array of UInt64 values.
        /// </summary>
        /// <returns>The value converted to an array of UInt64 values.</returns>
        public UInt64[] ToUInt64Array()
        {
            return (UInt64[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt64);
        }

        /// <summary>
        /// Converts the value to an array of Float values.
        /// </summary>
        /// <returns>The value converted to an array of Float values.</returns>
        public Single[] ToFloatArray()
        {
            return (Single[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Float);
        }

        /// <summary>
        /// Converts the value to an array of Double values.
        /// </summary>
        /// <returns>The value converted to an array of Double values.</returns>
        public Double[] ToDoubleArray()
        {
            return (Double[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Double);
        }

        /// <summary>
        /// Converts the value to an array of String values.
        /// </summary>
        /// <returns>The value converted to an array of String values.</returns>
        public String[] ToStringArray()
        {
            return (String[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.String);
        }

        /// <summary>
        /// Converts the value to an array of DateTime values.
        /// </summary>
        /// <returns>The value converted to an array of DateTime values.</returns>
        public DateTime[] ToDateTimeArray()
        {
            return (DateTime[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.DateTime);
        }

        /// <summary>
        /// Converts the value to an array of Guid values.
        /// </summary>
        /// <returns>The value converted to an array of Guid values.</returns>
        public Uuid[] ToGuidArray()
        {
            return (Uuid[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Guid);
        }

        /// <summary>
        /// Converts the value to an array of ByteString values.
        /// </summary>
        /// <returns>The value converted to an array of ByteString values.</returns>
        public Byte[][] ToByteStringArray()
        {
            return (Byte[][])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ByteString);
        }

        /// <summary>
        /// Converts the value to an array of XmlElement values.
        /// </summary>
        /// <returns>The value converted to an array of XmlElement values.</returns>
        public XmlString[] ToXmlElementArray()
        {
            return (XmlString[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.XmlElement);
        }

        /// <summary>
        /// Converts the value to an array of NodeId values.
        /// </summary>
        /// <returns>The value converted to an array of NodeId values.</returns>
        public NodeId[] ToNodeIdArray()
        {
            return (NodeId[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.NodeId);
        }

        /// <summary>
        /// Converts the value to an array of ExpandedNodeId values.
        /// </summary>
        /// <returns>The value converted to an array of ExpandedNodeId values.</returns>
        public ExpandedNodeId[] ToExpandedNodeIdArray()
        {
            return (ExpandedNodeId[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExpandedNodeId);
        }

        /// <summary>
        /// Converts the value to an array of QualifiedName values.
        /// </summary>
        /// <returns>The value converted to an array of QualifiedName values.</returns>
        public QualifiedName[] ToQualifiedNameArray()
        {
            return (QualifiedName[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.QualifiedName);
        }

        /// <summary>
        /// Converts the value to an array of LocalizedText values.
        /// </summary>
        /// <returns>The value converted to an array of LocalizedText values.</returns>
        public LocalizedText[] ToLocalizedTextArray()
        {
            return (LocalizedText[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.LocalizedText);
        }

        /// <summary>
        /// Converts the value to an array of StatusCode values.
        /// </summary>
        /// <returns>The value converted to an array of StatusCode values.</returns>
        public StatusCode[] ToStatusCodeArray()
        {
            return (StatusCode[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.StatusCode);
        }

        /// <summary>
        /// Converts the value to an array of ExtensionObject values.
        /// </summary>
        /// <returns>The value converted to an array of ExtensionObject values.</returns>
        public ExtensionObject[] ToExtensionObjectArray()
        {
            return (ExtensionObject[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExtensionObject);
        }

        /// <summary>
        /// Converts the value to an array of Variant values.
        /// </summary>
        /// <returns>The value converted to an array of Variant values.</returns>
        public Variant[] ToVariantArray()
        {
            return (Variant[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Variant);
        }
        #endregion

        #region Static "Implicit" Methods
        /// <summary>
        /// Implicitly constructs a Variant from a Boolean.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Boolean source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Boolean.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Boolean[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a SByte.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(SByte source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of SByte.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(SByte[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Byte.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Byte source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Byte.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Byte[] source)
        {
            // A byte[] is routed to the IEnumerable<Byte> constructor and becomes a scalar
            // ByteString, not an array of Byte.
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Int16.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Int16 source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Int16.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Int16[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a UInt16.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(UInt16 source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of UInt16.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(UInt16[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Int32.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Int32 source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Int32.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Int32[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a UInt32.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(UInt32 source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of UInt32.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(UInt32[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Int64.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Int64 source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Int64.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Int64[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a UInt64.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(UInt64 source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of UInt64.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(UInt64[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Float.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Single source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Float.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Single[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Double.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Double source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Double.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Double[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a DateTime.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(DateTime source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of DateTime.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(DateTime[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Guid.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Guid source)
        {
            // The Guid is stored as a Uuid, the same as when a Uuid is passed.
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Guid.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Guid[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a Uuid.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Uuid source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Uuid.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Uuid[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a String.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(String source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of String.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(String[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of array of Byte.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(Byte[][] source)
        {
            // Each byte[] is one ByteString element, so this becomes an array of ByteString.
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a QualifiedName.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(QualifiedName source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of QualifiedName.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(QualifiedName[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a LocalizedText.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(LocalizedText source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of LocalizedText.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(LocalizedText[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a NodeId.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(NodeId source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of NodeId.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(NodeId[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a ExpandedNodeId.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(ExpandedNodeId source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of ExpandedNodeId.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(ExpandedNodeId[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a StatusCode.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(StatusCode source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of StatusCode.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(StatusCode[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from a XmlString.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(XmlString source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of XmlString.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(XmlString[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an EncodeableObject.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(EncodeableObject source)
        {
            // The cast selects the IEncodeable constructor, so the object is wrapped in an
            // ExtensionObject.
            return new Variant((IEncodeable)source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of EncodeableObject.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(EncodeableObject[] source)
        {
            // The cast selects the IEnumerable<IEncodeable> constructor, so each element is
            // wrapped in an ExtensionObject.
            return new Variant((IEnumerable<IEncodeable>)source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an ExtensionObject.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(ExtensionObject source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of ExtensionObject.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>A new variant instance.</returns>
        public static implicit operator Variant(ExtensionObject[] source)
        {
            return new Variant(source);
        }

        /// <summary>
        /// Implicitly constructs a Variant from an array of Variant.
        /// </summary>
        public static implicit operator Variant(Variant[] source)
        {
            // The result is an array of Variant. A Variant array is not unwrapped the way a single
            // Variant value is.
            return new Variant(source);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Brings the value into the form expected for the type info.
        /// </summary>
        private static object Normalize(TypeInfo typeInfo, object value)
        {
            // Only ByteString, Guid and ExtensionObject need their elements converted. Every other
            // type is only reshaped by its value rank.
            switch (typeInfo.BuiltInType)
            {
                case BuiltInType.ByteString:
                    return NormalizeByteString(typeInfo, value);

                case BuiltInType.Guid:
                    return NormalizeGuid(typeInfo, value);

                case BuiltInType.ExtensionObject:
                    return NormalizeExtensionObject(typeInfo, value);

                default:
                    // One-dimensional values become arrays and higher ranks become Matrix objects.
                    // Scalars pass through untouched.
                    if (typeInfo.ValueRank == ValueRanks.OneDimension)
                    {
                        return NormalizeArray(typeInfo, value);
                    }

                    if (typeInfo.ValueRank > 1)
                    {
                        return NormalizeMatrix(typeInfo, value);
                    }

                    return value;
            }
        }

        /// <summary>
        /// Replaces Guid values with Uuid values.
        /// </summary>
        private static object NormalizeGuid(TypeInfo typeInfo, object value)
        {
            if (typeInfo.ValueRank == ValueRanks.Scalar)
            {
                // Guid values are stored as Uuid, which is why ToGuid returns Uuid. Values that
                // are already Uuid, and null, are kept unchanged.
                if (value is Guid guid)
                {
                    return new Uuid(guid);
                }

                return value;
            }

            if (typeInfo.ValueRank == ValueRanks.OneDimension)
            {
                // Any sequence of Guid, whether an array or a list, is rebuilt as a Uuid[] in one
                // pass. An empty sequence gives an empty Uuid[].
                if (value is IEnumerable<Guid> guids)
                {
                    List<Uuid> uuids = new List<Uuid>();

                    foreach (Guid ii in guids)
                    {
                        uuids.Add(new Uuid(ii));
                    }

                    return uuids.ToArray();
                }

                // Sequences that are not of Guid, such as List<Uuid>, go through NormalizeArray.
                // There each element is normalized as a scalar Guid, so any Guid elements become
                // Uuid.
                return NormalizeArray(typeInfo, value);
            }

            if (typeInfo.ValueRank > 1)
            {
                // A multidimensional Guid array is turned into a Matrix, and its elements are
                // rebuilt into a new Matrix with the same dimensions. For example, a Guid[2,3]
                // becomes a 2×3 matrix of six Uuid values.
                if (value is IEnumerable<Guid> && value is Array array)
                {
                    Matrix matrix = new Matrix(array, BuiltInType.Guid);
                    List<Uuid> uuids = new List<Uuid>();

                    foreach (Uuid ii in matrix.Elements)
                    {
                        uuids.Add(ii);
                    }

                    return new Matrix(uuids.ToArray(), BuiltInType.Guid, matrix.Dimensions);
                }

                return NormalizeMatrix(typeInfo, value);
            }

            return value;
        }

        /// <summary>
        /// Wraps encodeable objects in extension objects.
        /// </summary>
        private static object NormalizeExtensionObject(TypeInfo typeInfo, object value)
        {
            if (typeInfo.ValueRank == ValueRanks.Scalar)
            {
                // A bare encodeable is wrapped so the stored scalar is always an ExtensionObject
                // when one was produced. An existing ExtensionObject is stored as given.
                if (value is IEncodeable encodeable)
                {
                    return new ExtensionObject(encodeable);
                }

                return value;
            }

            if (typeInfo.ValueRank == ValueRanks.OneDimension)
            {
                // Every encodeable in the sequence is wrapped in a new ExtensionObject. The result
                // is always an ExtensionObject[] of the same length.
                if (value is IEnumerable<IEncodeable> encodeables)
                {
                    List<ExtensionObject> extensionObjects = new List<ExtensionObject>();

                    foreach (IEncodeable ii in encodeables)
                    {
                        extensionObjects.Add(new ExtensionObject(ii));
                    }

                    return extensionObjects.ToArray();
                }

                // Sequences that are not of IEncodeable, such as lists of ExtensionObject, are
                // only reshaped into an array.
                return NormalizeArray(typeInfo, value);
            }

            if (typeInfo.ValueRank > 1)
            {
                // A multidimensional encodeable array becomes a Matrix of ExtensionObject with the
                // original dimensions.
                if (value is IEnumerable<IEncodeable> && value is Array array)
                {
                    Matrix matrix = new Matrix(array, BuiltInType.ExtensionObject);
                    List<ExtensionObject> extensionObjects = new List<ExtensionObject>();

                    foreach (IEncodeable ii in matrix.Elements)
                    {
                        extensionObjects.Add(new ExtensionObject(ii));
                    }

                    return new Matrix(extensionObjects.ToArray(), BuiltInType.ExtensionObject, matrix.Dimensions);
                }

                // Anything else, such as an existing Matrix, is left to
                // NormalizeExtensionObjectMatrix, which wraps the elements only when they are
                // encodeables.
                return NormalizeExtensionObjectMatrix(typeInfo, value);
            }

            return value;
        }

        /// <summary>
        /// Converts a list to an array of the built-in type.
        /// </summary>
        private static object NormalizeArray(TypeInfo typeInfo, object value)
        {
            // Any .NET array is stored as it is, without a copy and without checking its element
            // type against the built-in type.
            if (value is Array)
            {
                return value;
            }

            // An IList, such as a List<T>, is copied into a new array of the built-in type, and
            // each element is normalized as a scalar. For example, a List<ByteString> of 3 items
            // becomes a byte[][] of length 3. SetValue throws if a normalized element does not fit
            // the array element type.
            if (value is IList list)
            {
                Array array = TypeUtils.CreateArray(typeInfo.BuiltInType, new int[] { list.Count });
                TypeInfo elementTypeInfo = new TypeInfo(typeInfo.BuiltInType, ValueRanks.Scalar);

                for (int ii = 0; ii < list.Count; ii++)
                {
                    object element = Normalize(elementTypeInfo, list[ii]);
                    array.SetValue(element, ii);
                }

                return array;
            }

            // Sequences that are neither arrays nor IList, such as LINQ queries, are stored as the
            // unmaterialized sequence.
            return value;
        }

        /// <summary>
        /// Converts a multidimensional array to a matrix.
        /// </summary>
        private static object NormalizeMatrix(TypeInfo typeInfo, object value)
        {
            // An existing Matrix is kept. Any .NET array of rank above one becomes a new Matrix
            // tagged with the built-in type.
            if (value is Matrix)
            {
                return value;
            }

            if (value is Array array)
            {
                return new Matrix(array, typeInfo.BuiltInType);
            }

            return value;
        }

        /// <summary>
        /// Converts a matrix of encodeable objects to a matrix of extension objects.
        /// </summary>
        private static object NormalizeExtensionObjectMatrix(TypeInfo typeInfo, object value)
        {
            // An array is turned into a Matrix first, so both arrays and matrices share the
            // element wrapping below.
            if (value is Array array)
            {
                value = new Matrix(array, typeInfo.BuiltInType);
            }

            Matrix matrix = value as Matrix;

            if (matrix == null)
            {
                return value;
            }

            // Elements are wrapped only when the whole element array is a sequence of IEncodeable.
            // Otherwise the Matrix, possibly just built from an array, is returned unchanged.
            IEnumerable<IEncodeable> encodeables = matrix.Elements as IEnumerable<IEncodeable>;

            if (encodeables == null)
            {
                return value;
            }

            List<ExtensionObject> extensionObjects = new List<ExtensionObject>();

            foreach (IEncodeable ii in encodeables)
            {
                extensionObjects.Add(new ExtensionObject(ii));
            }

            // The dimensions are carried over, so the element count and shape stay the same.
            return new Matrix(extensionObjects.ToArray(), BuiltInType.ExtensionObject, matrix.Dimensions);
        }

        /// <summary>
        /// Converts a ByteString to a byte array.
        /// </summary>
        private static object NormalizeByteString(TypeInfo typeInfo, object value)
        {
            // A scalar ByteString is always held as byte[]: a byte[] is kept and a ByteString is
            // converted. Other scalar values are left as they are.
            if (typeInfo.ValueRank == ValueRanks.Scalar)
            {
                if (value is byte[])
                {
                    return value;
                }

                if (value is ByteString byteString)
                {
                    return (byte[])byteString;
                }
            }

            // Arrays of ByteString go through NormalizeArray, so an IList of ByteString elements
            // becomes a byte[][].
            if (typeInfo.ValueRank == ValueRanks.OneDimension)
            {
                return NormalizeArray(typeInfo, value);
            }

            if (typeInfo.ValueRank > 1)
            {
                return NormalizeMatrix(typeInfo, value);
            }

            return value;
        }
        #endregion
    }
}
