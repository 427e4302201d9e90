/*
 * Defines the OPC UA built-in value types and maps them to and from .NET types. TypeInfo pairs a
 * BuiltInType with a value rank. Its Construct overloads classify a value or a System.Type by
 * trying GetBuiltInType for scalars first, then recursing into an array's element type or an
 * IList<T> argument; GetSystemType maps the other way. The wrapper types carry value equality,
 * cloning and text forms. StringTable and its NamespaceTable subclass hold strings addressed by
 * index. DiagnosticInfo's constructor appends into a shared StringTable and keeps only the
 * indexes, so that table has to travel with the diagnostics it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    #region BuiltInType Enumeration
    /// <summary>
    /// The built-in types of OPC UA (ids from the OPC UA specification, Part 6) and the abstract number types.
    /// </summary>
    public enum BuiltInType : int
    {
        /// <summary>
        /// Null is also the "no match" answer of GetBuiltInType and the built-in type of
        /// TypeInfo.Unknown, so a Null type with rank Any means the type could not be determined.
        /// </summary>
        Null = 0,
        Boolean = 1,
        SByte = 2,
        Byte = 3,
        Int16 = 4,
        UInt16 = 5,
        Int32 = 6,
        UInt32 = 7,
        Int64 = 8,
        UInt64 = 9,
        Float = 10,
        Double = 11,
        String = 12,
        DateTime = 13,
        Guid = 14,
        ByteString = 15,
        XmlElement = 16,
        NodeId = 17,
        ExpandedNodeId = 18,
        StatusCode = 19,
        QualifiedName = 20,
        LocalizedText = 21,
        ExtensionObject = 22,
        DataValue = 23,
        Variant = 24,
        DiagnosticInfo = 25,
        /// <summary>
        /// GetBuiltInType never returns Number, Integer or UInteger; it returns Enumeration for any
        /// .NET enum type. GetSystemType maps Enumeration to int and the other three to object.
        /// </summary>
        Number = 26,
        Integer = 27,
        UInteger = 28,
        Enumeration = 29
    }
    #endregion

    #region IdType Enumeration
    /// <summary>
    /// The type of a NodeId's identifier.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum IdType
    {
        /// <summary>
        /// Data contract serialization writes each member's EnumMember Value string instead of the
        /// member name; the numeric values stay the ones declared here.
        /// </summary>
        [EnumMember(Value = "Numeric_0")]
        Numeric = 0,

        [EnumMember(Value = "String_1")]
        String = 1,

        [EnumMember(Value = "Guid_2")]
        Guid = 2,

        [EnumMember(Value = "Opaque_3")]
        Opaque = 3
    }
    #endregion

    #region ExtensionObjectEncoding Enumeration
    /// <summary>
    /// The form in which an ExtensionObject holds its body.
    /// </summary>
    public enum ExtensionObjectEncoding
    {
        None = 0,
        Binary = 1,
        Xml = 2,
        EncodeableObject = 3
    }
    #endregion

    #region TypeInfo Class
    /// <summary>
    /// The built-in type and value rank of a value.
    /// </summary>
    public class TypeInfo
    {
        /// <summary>
        /// Creates the type info for a built-in type and value rank.
        /// </summary>
        public TypeInfo(BuiltInType builtInType, int valueRank)
        {
            m_builtInType = builtInType;
            m_valueRank = valueRank;
        }

        /// <summary>
        /// The built-in type.
        /// </summary>
        public BuiltInType BuiltInType => m_builtInType;

        /// <summary>
        /// The value rank.
        /// </summary>
        public int ValueRank => m_valueRank;

        /// <summary>
        /// A type info for values of unknown type.
        /// </summary>
        public static readonly TypeInfo Unknown = new TypeInfo(BuiltInType.Null, ValueRanks.Any);

        /// <summary>
        /// Returns the type info of a value (Unknown for a value that is no OPC UA type).
        /// </summary>
        public static TypeInfo Construct(object value)
        {
            // A null value carries no type, so it yields the shared Unknown instance instead of
            // throwing.
            if (value == null)
            {
                return Unknown;
            }

            // A Matrix is checked by value because its element type and rank live in the instance.
            // Passed as a Type, Matrix matches no rule in Construct(Type) and would come back
            // Unknown. Example: a Double matrix with Dimensions {2, 3} yields (Double, 2).
            if (value is Matrix matrix)
            {
                return new TypeInfo(matrix.BuiltInType, matrix.Dimensions.Length);
            }

            // Everything else is classified by its runtime type, so a boxed int gives an Int32
            // scalar and an int[] gives Int32 with rank 1.
            return Construct(value.GetType());
        }

        /// <summary>
        /// Returns the type info of a system type (Unknown for a type that is no OPC UA type).
        /// </summary>
        public static TypeInfo Construct(Type systemType)
        {
            // Checked here because GetBuiltInType reads systemType.IsEnum, which would throw a
            // NullReferenceException on null.
            if (systemType == null)
            {
                return Unknown;
            }

            // The scalar mapping runs first. That is why byte[] comes back as a ByteString scalar,
            // not an array of Byte. It is also why a type implementing IEncodeable is an
            // ExtensionObject even if it also implements IList<T>.
            BuiltInType builtInType = GetBuiltInType(systemType);

            if (builtInType != BuiltInType.Null)
            {
                return new TypeInfo(builtInType, ValueRanks.Scalar);
            }

            // Arrays take their built-in type from the element and their value rank from
            // GetArrayRank. So int[,] gives (Int32, 2), and byte[][] gives (ByteString, 1) because
            // each byte[] element is a ByteString scalar.
            if (systemType.IsArray)
            {
                TypeInfo element = Construct(systemType.GetElementType());

                // Only arrays of scalar built-in elements qualify. A jagged int[][] has an element
                // that comes back with an array rank instead of ValueRanks.Scalar, so it is
                // reported as Unknown.
                if (element.BuiltInType == BuiltInType.Null || element.ValueRank != ValueRanks.Scalar)
                {
                    return Unknown;
                }

                return new TypeInfo(element.BuiltInType, systemType.GetArrayRank());
            }

            // Non-array collections count as one-dimensional when they implement IList<T> with a
            // scalar built-in T, so List<string> gives (String, OneDimension). The first
            // qualifying interface that GetInterfaces reports wins, and that order is not defined.
            foreach (Type face in systemType.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    TypeInfo element = Construct(face.GetGenericArguments()[0]);

                    if (element.BuiltInType != BuiltInType.Null && element.ValueRank == ValueRanks.Scalar)
                    {
                        return new TypeInfo(element.BuiltInType, ValueRanks.OneDimension);
                    }
                }
            }

            // Reached by any type that is not mapped, not an array of mapped scalars and not such
            // an IList<T>, for example Dictionary<string, int>.
            return Unknown;
        }

        /// <summary>
        /// Returns the built-in type that holds values of a system type (Null if none does).
        /// </summary>
        public static BuiltInType GetBuiltInType(Type systemType)
        {
            // Most checks are exact type matches, so Nullable<int> matches nothing and gives Null.
            // XmlElement subclasses and IEncodeable implementers match by assignability, and enums
            // by kind. Guid and Uuid both map to Guid, byte[] and ByteString to ByteString, and
            // XmlString and XmlElement to XmlElement, so GetSystemType cannot always return the
            // type that went in.
            if (systemType == typeof(bool)) return BuiltInType.Boolean;
            if (systemType == typeof(sbyte)) return BuiltInType.SByte;
            if (systemType == typeof(byte)) return BuiltInType.Byte;
            if (systemType == typeof(short)) return BuiltInType.Int16;
            if (systemType == typeof(ushort)) return BuiltInType.UInt16;
            if (systemType == typeof(int)) return BuiltInType.Int32;
            if (systemType == typeof(uint)) return BuiltInType.UInt32;
            if (systemType == typeof(long)) return BuiltInType.Int64;
            if (systemType == typeof(ulong)) return BuiltInType.UInt64;
            if (systemType == typeof(float)) return BuiltInType.Float;
            if (systemType == typeof(double)) return BuiltInType.Double;
            if (systemType == typeof(string)) return BuiltInType.String;
            if (systemType == typeof(DateTime)) return BuiltInType.DateTime;
            if (systemType == typeof(Guid) || systemType == typeof(Uuid)) return BuiltInType.Guid;
            if (systemType == typeof(byte[]) || systemType == typeof(ByteString)) return BuiltInType.ByteString;
            if (systemType == typeof(XmlString) || typeof(XmlElement).IsAssignableFrom(systemType)) return BuiltInType.XmlElement;
            if (systemType == typeof(NodeId)) return BuiltInType.NodeId;
            if (systemType == typeof(ExpandedNodeId)) return BuiltInType.ExpandedNodeId;
            if (systemType == typeof(StatusCode)) return BuiltInType.StatusCode;
            if (systemType == typeof(QualifiedName)) return BuiltInType.QualifiedName;
            if (systemType == typeof(LocalizedText)) return BuiltInType.LocalizedText;
            if (systemType == typeof(ExtensionObject) || typeof(IEncodeable).IsAssignableFrom(systemType)) return BuiltInType.ExtensionObject;
            if (systemType == typeof(DataValue)) return BuiltInType.DataValue;
            if (systemType == typeof(Variant)) return BuiltInType.Variant;
            if (systemType == typeof(DiagnosticInfo)) return BuiltInType.DiagnosticInfo;
            // The enum test comes last, and any enum type, whatever its underlying type, is
            // reported as Enumeration.
            if (systemType.IsEnum) return BuiltInType.Enumeration;
            return BuiltInType.Null;
        }

        /// <summary>
        /// Returns the system type that holds values of a built-in type and value rank.
        /// </summary>
        public static Type GetSystemType(BuiltInType builtInType, int valueRank)
        {
            Type scalar;

            // Picks the one .NET type that holds each built-in type. Guid is held as Uuid,
            // ByteString as byte[], XmlElement as XmlString and Enumeration as int; Null, Number,
            // Integer and UInteger fall through to object.
            switch (builtInType)
            {
                case BuiltInType.Boolean: scalar = typeof(bool); break;
                case BuiltInType.SByte: scalar = typeof(sbyte); break;
                case BuiltInType.Byte: scalar = typeof(byte); break;
                case BuiltInType.Int16: scalar = typeof(short); break;
                case BuiltInType.UInt16: scalar = typeof(ushort); break;
                case BuiltInType.Int32: scalar = typeof(int); break;
                case BuiltInType.Enumeration: scalar = typeof(int); break;
                case BuiltInType.UInt32: scalar = typeof(uint); break;
                case BuiltInType.Int64: scalar = typeof(long); break;
                case BuiltInType.UInt64: scalar = typeof(ulong); break;
                case BuiltInType.Float: scalar = typeof(float); break;
                case BuiltInType.Double: scalar = typeof(double); break;
                case BuiltInType.String: scalar = typeof(string); break;
                case BuiltInType.DateTime: scalar = typeof(DateTime); break;
                case BuiltInType.Guid: scalar = typeof(Uuid); break;
                case BuiltInType.ByteString: scalar = typeof(byte[]); break;
                case BuiltInType.XmlElement: scalar = typeof(XmlString); break;
                case BuiltInType.NodeId: scalar = typeof(NodeId); break;
                case BuiltInType.ExpandedNodeId: scalar = typeof(ExpandedNodeId); break;
                case BuiltInType.StatusCode: scalar = typeof(StatusCode); break;
                case BuiltInType.QualifiedName: scalar = typeof(QualifiedName); break;
                case BuiltInType.LocalizedText: scalar = typeof(LocalizedText); break;
                case BuiltInType.ExtensionObject: scalar = typeof(ExtensionObject); break;
                case BuiltInType.DataValue: scalar = typeof(DataValue); break;
                case BuiltInType.Variant: scalar = typeof(Variant); break;
                case BuiltInType.DiagnosticInfo: scalar = typeof(DiagnosticInfo); break;
                default: scalar = typeof(object); break;
            }

            // The rank decides the shape. Scalar returns the element type itself, and OneDimension
            // its single-dimension array type (Double gives double[]). Any rank above 1 gives the
            // Matrix class whatever the element type, and any remaining rank gives plain object.
            if (valueRank == ValueRanks.Scalar)
            {
                return scalar;
            }

            if (valueRank == ValueRanks.OneDimension)
            {
                return scalar.MakeArrayType();
            }

            if (valueRank > 1)
            {
                return typeof(Matrix);
            }

            return typeof(object);
        }

        /// <summary>
        /// Checks if two type infos are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equal when both the built-in type and the value rank match. TypeInfo has no ==
            // overload and Construct builds new instances, so compare with Equals; == only tests
            // reference identity.
            return obj is TypeInfo other && other.m_builtInType == m_builtInType && other.m_valueRank == m_valueRank;
        }

        /// <summary>
        /// Returns a hash code of the type info.
        /// </summary>
        public override int GetHashCode()
        {
            // Shifting the type past the low 8 bits keeps small ranks from cancelling it out;
            // Int32 (6) with rank 2 hashes to (6 << 8) ^ 2 = 1538.
            return ((int)m_builtInType << 8) ^ m_valueRank;
        }

        /// <summary>
        /// Formats the type info.
        /// </summary>
        public override string ToString()
        {
            // Any rank at or above ValueRanks.OneOrMoreDimensions prints with a single "[]" suffix
            // however many dimensions it has; every other rank prints the enum name alone.
            if (m_valueRank >= ValueRanks.OneOrMoreDimensions)
            {
                return m_builtInType + "[]";
            }

            return m_builtInType.ToString();
        }

        /// <summary>
        /// The type infos of scalar values.
        /// </summary>
        public static class Scalars
        {
            /// <summary>
            /// These are shared preset instances. TypeInfo has no setters, so handing the same
            /// instance to many callers cannot let one caller change another's type info.
            /// </summary>
            public static readonly TypeInfo Boolean = new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
            public static readonly TypeInfo SByte = new TypeInfo(BuiltInType.SByte, ValueRanks.Scalar);
            public static readonly TypeInfo Byte = new TypeInfo(BuiltInType.Byte, ValueRanks.Scalar);
            public static readonly TypeInfo Int16 = new TypeInfo(BuiltInType.Int16, ValueRanks.Scalar);
            public static readonly TypeInfo UInt16 = new TypeInfo(BuiltInType.UInt16, ValueRanks.Scalar);
            public static readonly TypeInfo Int32 = new TypeInfo(BuiltInType.Int32, ValueRanks.Scalar);
            public static readonly TypeInfo UInt32 = new TypeInfo(BuiltInType.UInt32, ValueRanks.Scalar);
            public static readonly TypeInfo Int64 = new TypeInfo(BuiltInType.Int64, ValueRanks.Scalar);
            public static readonly TypeInfo UInt64 = new TypeInfo(BuiltInType.UInt64, ValueRanks.Scalar);
            public static readonly TypeInfo Float = new TypeInfo(BuiltInType.Float, ValueRanks.Scalar);
            public static readonly TypeInfo Double = new TypeInfo(BuiltInType.Double, ValueRanks.Scalar);
            public static readonly TypeInfo String = new TypeInfo(BuiltInType.String, ValueRanks.Scalar);
            public static readonly TypeInfo DateTime = new TypeInfo(BuiltInType.DateTime, ValueRanks.Scalar);
            public static readonly TypeInfo Guid = new TypeInfo(BuiltInType.Guid, ValueRanks.Scalar);
            public static readonly TypeInfo ByteString = new TypeInfo(BuiltInType.ByteString, ValueRanks.Scalar);
            public static readonly TypeInfo XmlElement = new TypeInfo(BuiltInType.XmlElement, ValueRanks.Scalar);
            public static readonly TypeInfo NodeId = new TypeInfo(BuiltInType.NodeId, ValueRanks.Scalar);
            public static readonly TypeInfo ExpandedNodeId = new TypeInfo(BuiltInType.ExpandedNodeId, ValueRanks.Scalar);
            public static readonly TypeInfo StatusCode = new TypeInfo(BuiltInType.StatusCode, ValueRanks.Scalar);
            public static readonly TypeInfo QualifiedName = new TypeInfo(BuiltInType.QualifiedName, ValueRanks.Scalar);
            public static readonly TypeInfo LocalizedText = new TypeInfo(BuiltInType.LocalizedText, ValueRanks.Scalar);
            public static readonly TypeInfo ExtensionObject = new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.Scalar);
            public static readonly TypeInfo DataValue = new TypeInfo(BuiltInType.DataValue, ValueRanks.Scalar);
            public static readonly TypeInfo Variant = new TypeInfo(BuiltInType.Variant, ValueRanks.Scalar);
            public static readonly TypeInfo DiagnosticInfo = new TypeInfo(BuiltInType.DiagnosticInfo, ValueRanks.Scalar);
        }

        /// <summary>
        /// The type infos of one-dimensional arrays.
        /// </summary>
        public static class Arrays
        {
            /// <summary>
            /// One-dimensional counterparts of Scalars. They equal what Construct returns for an
            /// IList&lt;T&gt; of the matching type, for example List&lt;string&gt;, but are
            /// different instances.
            /// </summary>
            public static readonly TypeInfo Boolean = new TypeInfo(BuiltInType.Boolean, ValueRanks.OneDimension);
            public static readonly TypeInfo SByte = new TypeInfo(BuiltInType.SByte, ValueRanks.OneDimension);
            public static readonly TypeInfo Byte = new TypeInfo(BuiltInType.Byte, ValueRanks.OneDimension);
            public static readonly TypeInfo Int16 = new TypeInfo(BuiltInType.Int16, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt16 = new TypeInfo(BuiltInType.UInt16, ValueRanks.OneDimension);
            public static readonly TypeInfo Int32 = new TypeInfo(BuiltInType.Int32, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt32 = new TypeInfo(BuiltInType.UInt32, ValueRanks.OneDimension);
            public static readonly TypeInfo Int64 = new TypeInfo(BuiltInType.Int64, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt64 = new TypeInfo(BuiltInType.UInt64, ValueRanks.OneDimension);
            public static readonly TypeInfo Float = new TypeInfo(BuiltInType.Float, ValueRanks.OneDimension);
            public static readonly TypeInfo Double = new TypeInfo(BuiltInType.Double, ValueRanks.OneDimension);
            public static readonly TypeInfo String = new TypeInfo(BuiltInType.String, ValueRanks.OneDimension);
            public static readonly TypeInfo DateTime = new TypeInfo(BuiltInType.DateTime, ValueRanks.OneDimension);
            public static readonly TypeInfo Guid = new TypeInfo(BuiltInType.Guid, ValueRanks.OneDimension);
            public static readonly TypeInfo ByteString = new TypeInfo(BuiltInType.ByteString, ValueRanks.OneDimension);
            public static readonly TypeInfo XmlElement = new TypeInfo(BuiltInType.XmlElement, ValueRanks.OneDimension);
            public static readonly TypeInfo NodeId = new TypeInfo(BuiltInType.NodeId, ValueRanks.OneDimension);
            public static readonly TypeInfo ExpandedNodeId = new TypeInfo(BuiltInType.ExpandedNodeId, ValueRanks.OneDimension);
            public static readonly TypeInfo StatusCode = new TypeInfo(BuiltInType.StatusCode, ValueRanks.OneDimension);
            public static readonly TypeInfo QualifiedName = new TypeInfo(BuiltInType.QualifiedName, ValueRanks.OneDimension);
            public static readonly TypeInfo LocalizedText = new TypeInfo(BuiltInType.LocalizedText, ValueRanks.OneDimension);
            public static readonly TypeInfo ExtensionObject = new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.OneDimension);
            public static readonly TypeInfo DataValue = new TypeInfo(BuiltInType.DataValue, ValueRanks.OneDimension);
            public static readonly TypeInfo Variant = new TypeInfo(BuiltInType.Variant, ValueRanks.OneDimension);
            public static readonly TypeInfo DiagnosticInfo = new TypeInfo(BuiltInType.DiagnosticInfo, ValueRanks.OneDimension);
        }

        /// <summary>
        /// Both fields are fixed at construction, which the shared presets and the hash code rely
        /// on.
        /// </summary>
        private readonly BuiltInType m_builtInType;
        private readonly int m_valueRank;
    }
    #endregion

    #region Uuid Struct
    /// <summary>
    /// A Guid value of OPC UA.
    /// </summary>
    [DataContract(Name = "Guid", Namespace = Namespaces.OpcUaXsd)]
    public struct Uuid : IComparable, IFormattable
    {
        /// <summary>
        /// Creates a Uuid from a Guid.
        /// </summary>
        public Uuid(Guid guid)
        {
            // A default Uuid, from default(Uuid) or new Uuid(), holds Guid.Empty and equals Empty.
            m_guid = guid;
        }

        /// <summary>
        /// Creates a Uuid from its text form.
        /// </summary>
        public Uuid(string text)
        {
            // new Guid(text) throws FormatException for text it cannot read as a Guid and
            // ArgumentNullException for null.
            m_guid = new Guid(text);
        }

        /// <summary>
        /// The empty Uuid.
        /// </summary>
        public static readonly Uuid Empty = new Uuid(Guid.Empty);

        /// <summary>
        /// The text form of the Uuid.
        /// </summary>
        [DataMember(Name = "String", Order = 1)]
        public string GuidText
        {
            // GuidText is the only data member, so data contract serialization carries the Guid as
            // text under the member name String. The setter parses with the same rules as the
            // string constructor.
            get { return m_guid.ToString(); }
            set { m_guid = new Guid(value); }
        }

        /// <summary>
        /// The implicit conversions in both directions let a Uuid stand wherever a Guid is
        /// expected, and the reverse, without losing anything.
        /// </summary>
        public static implicit operator Guid(Uuid value) => value.m_guid;

        public static implicit operator Uuid(Guid value) => new Uuid(value);

        public static bool operator ==(Uuid a, Uuid b) => a.m_guid == b.m_guid;

        public static bool operator !=(Uuid a, Uuid b) => a.m_guid != b.m_guid;

        /// <summary>
        /// Returns the 16 bytes of the Guid.
        /// </summary>
        public byte[] ToByteArray() => m_guid.ToByteArray();

        public int CompareTo(object obj)
        {
            // Orders by Guid.CompareTo, whether the other side is a Uuid or a boxed Guid.
            if (obj is Uuid uuid) return m_guid.CompareTo(uuid.m_guid);
            if (obj is Guid guid) return m_guid.CompareTo(guid);
            return -1;
        }

        public override bool Equals(object obj)
        {
            // Equality also accepts a boxed Guid, so new Uuid(g).Equals(g) is true; any other
            // type, null included, is unequal.
            if (obj is Uuid uuid) return m_guid == uuid.m_guid;
            if (obj is Guid guid) return m_guid == guid;
            return false;
        }

        public override int GetHashCode() => m_guid.GetHashCode();

        public override string ToString() => m_guid.ToString();

        /// <summary>
        /// The format goes to Guid.ToString, which takes the Guid format letters such as N, D, B or
        /// P and ignores the provider.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => m_guid.ToString(format, formatProvider);

        /// <summary>
        /// Not readonly because the GuidText setter assigns it during deserialization.
        /// </summary>
        private Guid m_guid;
    }
    #endregion

    #region ByteString Class
    /// <summary>
    /// A sequence of bytes of OPC UA.
    /// </summary>
    public sealed class ByteString : IFormattable, ICloneable
    {
        /// <summary>
        /// Wraps a byte array.
        /// </summary>
        public ByteString(byte[] value)
        {
            // The array is kept as given, not copied, so later writes by the caller show through
            // this instance. A null array is allowed and kept.
            m_value = value;
        }

        public static explicit operator ByteString(byte[] value) => new ByteString(value);

        /// <summary>
        /// Returns the wrapped array itself, and null for a null ByteString.
        /// </summary>
        public static explicit operator byte[](ByteString value) => value?.m_value;

        /// <summary>
        /// Checks if a byte string is null or empty.
        /// </summary>
        public static bool IsNull(byte[] value) => value == null || value.Length == 0;

        /// <summary>
        /// Parses a hexadecimal text (as ToString writes it).
        /// </summary>
        public static ByteString Parse(string text)
        {
            // A null text gives a ByteString wrapping null, not null itself.
            if (text == null)
            {
                return new ByteString(null);
            }

            // Convert.FromHexString takes two hex digits per byte in either case. It throws
            // FormatException for an odd length or a non-hex character; "0a1B" gives {0x0A, 0x1B}.
            return new ByteString(Convert.FromHexString(text));
        }

        /// <summary>
        /// Returns a hash code over the bytes.
        /// </summary>
        public static int GetHashCode(byte[] value)
        {
            // A null array hashes to 0. Any other array, empty included, is hashed byte by byte,
            // so equal contents give equal hashes within one process; HashCode is seeded per
            // process, so hashes differ between runs.
            if (value == null)
            {
                return 0;
            }

            HashCode hash = new HashCode();
            hash.AddBytes(value);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Checks if two byte strings hold the same bytes.
        /// </summary>
        public static bool IsEqual(byte[] value1, byte[] value2)
        {
            // Two nulls are equal and a null and an array are not. Here an empty array differs
            // from null, even though IsNull treats both alike.
            if (value1 == null || value2 == null)
            {
                return value1 == value2;
            }

            // The span comparison checks the lengths first and then each byte in order.
            return ((ReadOnlySpan<byte>)value1).SequenceEqual(value2);
        }

        /// <summary>
        /// Returns a copy of the bytes.
        /// </summary>
        public object Clone() => m_value?.Clone();

        public override bool Equals(object obj)
        {
            // Equal to another ByteString, or to a raw byte[], holding the same bytes.
            if (obj is ByteString other) return IsEqual(m_value, other.m_value);
            if (obj is byte[] bytes) return IsEqual(m_value, bytes);
            return false;
        }

        public override int GetHashCode() => GetHashCode(m_value);

        /// <summary>
        /// Null prints as an empty string, and Convert.ToHexString writes uppercase digits with no
        /// separators. Parse of that empty text gives an empty array, so a null value does not
        /// round-trip to null.
        /// </summary>
        public override string ToString() => m_value == null ? string.Empty : Convert.ToHexString(m_value);

        /// <summary>
        /// The format and provider are ignored; the hex form is the only text form.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => ToString();

        private readonly byte[] m_value;
    }
    #endregion

    #region XmlString Class
    /// <summary>
    /// An XML element of OPC UA, held as its text.
    /// </summary>
    public sealed class XmlString : ICloneable
    {
        /// <summary>
        /// Holds the outer XML of an element.
        /// </summary>
        public XmlString(XmlElement element)
        {
            // Only the element's outer XML text is kept; the element and its owner document are
            // not referenced afterwards. A null element gives a null text.
            m_xml = element?.OuterXml;
        }

        /// <summary>
        /// Holds an XML text.
        /// </summary>
        public XmlString(string xml)
        {
            m_xml = xml;
        }

        /// <summary>
        /// The explicit conversions map null to null in both directions, not to an empty XmlString.
        /// </summary>
        public static explicit operator XmlString(string xml) => xml == null ? null : new XmlString(xml);

        public static explicit operator string(XmlString value) => value?.m_xml;

        /// <summary>
        /// Byte conversions use UTF-8 both ways. The bytes are decoded as text, not parsed, so
        /// malformed XML passes through until ToXmlElement is called.
        /// </summary>
        public static explicit operator XmlString(byte[] bytes) => bytes == null ? null : new XmlString(Encoding.UTF8.GetString(bytes));

        public static explicit operator byte[](XmlString value) => value?.m_xml == null ? null : Encoding.UTF8.GetBytes(value.m_xml);

        public static explicit operator XmlString(XmlElement element) => element == null ? null : new XmlString(element);

        /// <summary>
        /// Each conversion to XmlElement parses the text again through ToXmlElement.
        /// </summary>
        public static explicit operator XmlElement(XmlString value) => value?.ToXmlElement();

        /// <summary>
        /// == goes through object.Equals(a, b): two nulls are equal and one null is not; otherwise
        /// the instance Equals compares the texts.
        /// </summary>
        public static bool operator ==(XmlString a, XmlString b) => Equals(a, b);

        public static bool operator !=(XmlString a, XmlString b) => !Equals(a, b);

        /// <summary>
        /// Parses the text into an XmlElement.
        /// </summary>
        public XmlElement ToXmlElement()
        {
            // Null or empty text yields null instead of a parse error.
            if (string.IsNullOrEmpty(m_xml))
            {
                return null;
            }

            // Each call builds a fresh XmlDocument, so the returned element belongs to a new
            // document every time and changing it leaves this text as it was. LoadXml throws
            // XmlException for text that is not well-formed.
            XmlDocument document = new XmlDocument();
            document.LoadXml(m_xml);
            return document.DocumentElement;
        }

        public object Clone() => new XmlString(m_xml);

        public override bool Equals(object obj)
        {
            // Equality is an ordinal comparison of the raw text, so the same element written with
            // different whitespace or attribute order counts as different.
            if (obj is XmlString other) return m_xml == other.m_xml;
            return false;
        }

        public override int GetHashCode() => m_xml == null ? 0 : m_xml.GetHashCode();

        public override string ToString() => m_xml ?? string.Empty;

        private readonly string m_xml;
    }
    #endregion

    #region LocalizedText Class
    /// <summary>
    /// A text with the locale it is written in.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class LocalizedText : ICloneable, IFormattable
    {
        public LocalizedText()
        {
        }

        public LocalizedText(string text)
        {
            // This constructor, like the implicit conversion from string, leaves Locale null.
            m_text = text;
        }

        public LocalizedText(string locale, string text)
        {
            m_locale = locale;
            m_text = text;
        }

        /// <summary>
        /// The locale (for example "en-US").
        /// </summary>
        [DataMember(Name = "Locale", Order = 1)]
        public string Locale
        {
            get { return m_locale; }
            set { m_locale = value; }
        }

        /// <summary>
        /// The text.
        /// </summary>
        [DataMember(Name = "Text", Order = 2)]
        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        /// <summary>
        /// A localized text without locale and text.
        /// </summary>
        public static LocalizedText Null => new LocalizedText();

        /// <summary>
        /// Checks if a localized text is null or has neither locale nor text.
        /// </summary>
        public static bool IsNullOrEmpty(LocalizedText value)
        {
            // Empty means both parts are null or empty; a text without a locale, or a locale
            // without a text, is not empty.
            return value == null || (string.IsNullOrEmpty(value.m_locale) && string.IsNullOrEmpty(value.m_text));
        }

        /// <summary>
        /// A null string converts to a LocalizedText whose text is null, not to null.
        /// </summary>
        public static implicit operator LocalizedText(string text) => new LocalizedText(text);

        /// <summary>
        /// A memberwise copy is enough because both fields are strings, which are immutable.
        /// </summary>
        public object Clone() => MemberwiseClone();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            // Called on an empty instance, Equals(null) is true. A string is compared against Text
            // only, ignoring Locale, so new LocalizedText("de", "Ja").Equals("Ja") is true.
            if (obj == null) return IsNullOrEmpty(this);
            if (obj is string text) return m_text == text;
            // Two LocalizedText instances must match ordinally on both locale and text.
            if (obj is LocalizedText other) return m_locale == other.m_locale && m_text == other.m_text;
            return false;
        }

        public override int GetHashCode() => HashCode.Combine(m_locale, m_text);

        /// <summary>
        /// ToString shows only the text, never the locale.
        /// </summary>
        public override string ToString() => m_text ?? string.Empty;

        public string ToString(string format, IFormatProvider formatProvider) => ToString();

        private string m_locale;
        private string m_text;
    }
    #endregion

    #region QualifiedName Class
    /// <summary>
    /// A name qualified by a namespace index.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class QualifiedName : IComparable, ICloneable, IFormattable
    {
        public QualifiedName()
        {
        }

        public QualifiedName(string name)
        {
            m_name = name;
        }

        public QualifiedName(string name, ushort namespaceIndex)
        {
            m_name = name;
            m_namespaceIndex = namespaceIndex;
        }

        /// <summary>
        /// The namespace index.
        /// </summary>
        [DataMember(Name = "NamespaceIndex", Order = 1)]
        public ushort NamespaceIndex
        {
            get { return m_namespaceIndex; }
            set { m_namespaceIndex = value; }
        }

        /// <summary>
        /// The name.
        /// </summary>
        [DataMember(Name = "Name", Order = 2)]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// A qualified name without name.
        /// </summary>
        public static QualifiedName Null => new QualifiedName();

        /// <summary>
        /// Checks if a qualified name is null or has no name.
        /// </summary>
        public static bool IsNull(QualifiedName value) => value == null || string.IsNullOrEmpty(value.m_name);

        /// <summary>
        /// Parses "index:name" (or a plain name in namespace 0).
        /// </summary>
        public static QualifiedName Parse(string text)
        {
            // Null or empty text gives a fresh instance with no name, not null.
            if (string.IsNullOrEmpty(text))
            {
                return Null;
            }

            // Only the first colon splits, so "2:a:b" gives namespace 2 and name "a:b".
            int colon = text.IndexOf(':');

            // The prefix must be a plain unsigned decimal that fits in a ushort. NumberStyles.None
            // rejects signs and spaces, and colon > 0 rejects a leading colon. "3:Pump" gives (3,
            // "Pump"), while ":Pump", "x:Pump" and "70000:Pump" all keep the whole text as the
            // name.
            if (colon > 0 && ushort.TryParse(text.Substring(0, colon), NumberStyles.None, CultureInfo.InvariantCulture, out ushort index))
            {
                return new QualifiedName(text.Substring(colon + 1), index);
            }

            // A text with no valid prefix lands in namespace 0.
            return new QualifiedName(text);
        }

        public static implicit operator QualifiedName(string name) => new QualifiedName(name);

        /// <summary>
        /// == goes through object.Equals(a, b), which returns false when exactly one side is null
        /// without calling the instance Equals. So QualifiedName.Null == null is false, even though
        /// QualifiedName.Null.Equals(null) is true.
        /// </summary>
        public static bool operator ==(QualifiedName a, QualifiedName b) => Equals(a, b);

        public static bool operator !=(QualifiedName a, QualifiedName b) => !Equals(a, b);

        public int CompareTo(object obj)
        {
            // Anything that is not a QualifiedName, null included, sorts before this one.
            if (obj is not QualifiedName other) return 1;
            // Sorting is by namespace index first, then by ordinal name comparison, in which a
            // null name sorts before any string.
            if (m_namespaceIndex != other.m_namespaceIndex) return m_namespaceIndex.CompareTo(other.m_namespaceIndex);
            return string.CompareOrdinal(m_name, other.m_name);
        }

        public object Clone() => MemberwiseClone();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            // Called directly on an instance with no name, Equals(null) is true.
            if (obj == null) return IsNull(this);
            if (obj is QualifiedName other) return m_namespaceIndex == other.m_namespaceIndex && m_name == other.m_name;
            return false;
        }

        public override int GetHashCode() => HashCode.Combine(m_namespaceIndex, m_name);

        /// <summary>
        /// Namespace 0 prints the bare name and other namespaces print "index:name". Parse reads
        /// this back, except that a namespace-0 name that itself looks like "5:x" parses as
        /// namespace 5.
        /// </summary>
        public override string ToString() => m_namespaceIndex == 0 ? (m_name ?? string.Empty) : string.Format(CultureInfo.InvariantCulture, "{0}:{1}", m_namespaceIndex, m_name);

        public string ToString(string format, IFormatProvider formatProvider) => ToString();

        private ushort m_namespaceIndex;
        private string m_name;
    }
    #endregion

    #region DataValue Class
    /// <summary>
    /// A value with its status and timestamps.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DataValue : ICloneable, IFormattable
    {
        public DataValue()
        {
        }

        public DataValue(Variant value)
        {
            m_value = value;
        }

        public DataValue(StatusCode statusCode)
        {
            m_statusCode = statusCode;
        }

        public DataValue(Variant value, StatusCode statusCode)
        {
            m_value = value;
            m_statusCode = statusCode;
        }

        /// <summary>
        /// The value.
        /// </summary>
        public object Value
        {
            // Value unwraps the Variant, and the setter builds a new Variant from a raw object.
            // The (TypeInfo)null cast only chooses which Variant constructor overload is called.
            get { return m_value.Value; }
            set { m_value = new Variant(value, (TypeInfo)null); }
        }

        /// <summary>
        /// The value as a Variant.
        /// </summary>
        [DataMember(Name = "Value", Order = 1)]
        public Variant WrappedValue
        {
            // WrappedValue is the serialized member; the raw Value getter and setter are views
            // over the same field.
            get { return m_value; }
            set { m_value = value; }
        }

        [DataMember(Name = "StatusCode", Order = 2)]
        public StatusCode StatusCode
        {
            get { return m_statusCode; }
            set { m_statusCode = value; }
        }

        [DataMember(Name = "SourceTimestamp", Order = 3)]
        public DateTime SourceTimestamp
        {
            get { return m_sourceTimestamp; }
            set { m_sourceTimestamp = value; }
        }

        [DataMember(Name = "SourcePicoseconds", Order = 4)]
        public ushort SourcePicoseconds
        {
            get { return m_sourcePicoseconds; }
            set { m_sourcePicoseconds = value; }
        }

        [DataMember(Name = "ServerTimestamp", Order = 5)]
        public DateTime ServerTimestamp
        {
            get { return m_serverTimestamp; }
            set { m_serverTimestamp = value; }
        }

        [DataMember(Name = "ServerPicoseconds", Order = 6)]
        public ushort ServerPicoseconds
        {
            get { return m_serverPicoseconds; }
            set { m_serverPicoseconds = value; }
        }

        /// <summary>
        /// Returns the value as a T, or the default when the status is bad or the value is no T.
        /// </summary>
        public T GetValue<T>(T defaultValue)
        {
            // A bad status returns the default without looking at the value, even when one is
            // present. Otherwise the Variant decides whether its value is a T.
            if (StatusCode.IsBad(m_statusCode))
            {
                return defaultValue;
            }

            return m_value.GetValue(defaultValue);
        }

        /// <summary>
        /// The clone copies the fields one by one, and the wrapped value object is not deep-copied.
        /// </summary>
        public object Clone() => MemberwiseClone();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is not DataValue other) return false;
            // Equality needs the status, both timestamps and both picosecond counts to match. The
            // unwrapped values are compared through TypeUtils.IsEqual, not by reference.
            return m_statusCode == other.m_statusCode && m_sourceTimestamp == other.m_sourceTimestamp && m_sourcePicoseconds == other.m_sourcePicoseconds
                && m_serverTimestamp == other.m_serverTimestamp && m_serverPicoseconds == other.m_serverPicoseconds && TypeUtils.IsEqual(m_value.Value, other.m_value.Value);
        }

        /// <summary>
        /// The hash uses only the status code and the two timestamps, a subset of what Equals
        /// compares, so equal values still hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(m_statusCode.Code, m_sourceTimestamp, m_serverTimestamp);

        public override string ToString() => m_value.ToString();

        public string ToString(string format, IFormatProvider formatProvider) => m_value.ToString(format, formatProvider);

        private Variant m_value;
        private StatusCode m_statusCode;
        private DateTime m_sourceTimestamp;
        private ushort m_sourcePicoseconds;
        private DateTime m_serverTimestamp;
        private ushort m_serverPicoseconds;
    }
    #endregion

    #region DiagnosticInfo Class
    /// <summary>
    /// Vendor diagnostics of an operation; the texts are indexes into the response's string table.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DiagnosticInfo : ICloneable
    {
        public DiagnosticInfo()
        {
            // Every index starts at -1, which IsNullDiagnosticInfo reads as "no string".
            Initialize();
        }

        /// <summary>
        /// Creates the diagnostics of a status, adding its texts to the string table as the masks ask.
        /// </summary>
        public DiagnosticInfo(StatusCode status, DiagnosticsMasks diagnosticsMask, bool serviceLevel, StringTable stringTable)
        {
            // Initialize runs first so that every early return below still leaves a valid empty
            // DiagnosticInfo.
            Initialize();

            uint mask = (uint)diagnosticsMask;

            if (!serviceLevel)
            {
                // Outside service level the mask is shifted right by 5, moving the next bits into
                // the positions tested below: 0x20 becomes 0x01, 0x40 becomes 0x02, 0x80 becomes
                // 0x04 and 0x100 becomes 0x08.
                mask >>= 5;
            }

            Diagnostics diagnostics = status.Diagnostics;

            // Without diagnostics on the status, or without a table to write into, the result
            // stays empty whatever the mask asks for.
            if (diagnostics == null || stringTable == null)
            {
                return;
            }

            // Bit 0x01 controls both the symbolic id and the namespace URI. Each present string is
            // looked up in the shared table and appended only if missing, so a string repeated
            // across many results shares one index.
            if ((mask & 0x01) != 0 && diagnostics.SymbolicId != null)
            {
                m_symbolicId = stringTable.GetIndexOrAppend(diagnostics.SymbolicId);
            }

            if ((mask & 0x01) != 0 && diagnostics.NamespaceUri != null)
            {
                m_namespaceUri = stringTable.GetIndexOrAppend(diagnostics.NamespaceUri);
            }

            // Bit 0x02 covers the localized text. Locale and text get separate indexes, and either
            // may stay -1.
            if ((mask & 0x02) != 0 && diagnostics.LocalizedText != null)
            {
                if (diagnostics.LocalizedText.Locale != null)
                {
                    m_locale = stringTable.GetIndexOrAppend(diagnostics.LocalizedText.Locale);
                }

                if (diagnostics.LocalizedText.Text != null)
                {
                    m_localizedText = stringTable.GetIndexOrAppend(diagnostics.LocalizedText.Text);
                }
            }

            // Bits 0x04 and 0x08 copy the additional info and the inner status directly; neither
            // goes into the string table.
            if ((mask & 0x04) != 0)
            {
                m_additionalInfo = diagnostics.AdditionalInfo;
            }

            if ((mask & 0x08) != 0)
            {
                m_innerStatusCode = diagnostics.InnerStatus;
            }
        }

        private void Initialize()
        {
            m_symbolicId = -1;
            m_namespaceUri = -1;
            m_locale = -1;
            m_localizedText = -1;
        }

        [DataMember(Order = 1)]
        public int SymbolicId
        {
            get { return m_symbolicId; }
            set { m_symbolicId = value; }
        }

        [DataMember(Order = 2)]
        public int NamespaceUri
        {
            get { return m_namespaceUri; }
            set { m_namespaceUri = value; }
        }

        [DataMember(Order = 3)]
        public int Locale
        {
            get { return m_locale; }
            set { m_locale = value; }
        }

        [DataMember(Order = 4)]
        public int LocalizedText
        {
            get { return m_localizedText; }
            set { m_localizedText = value; }
        }

        [DataMember(Order = 5)]
        public string AdditionalInfo
        {
            get { return m_additionalInfo; }
            set { m_additionalInfo = value; }
        }

        [DataMember(Order = 6)]
        public StatusCode InnerStatusCode
        {
            get { return m_innerStatusCode; }
            set { m_innerStatusCode = value; }
        }

        [DataMember(Order = 7)]
        public DiagnosticInfo InnerDiagnosticInfo
        {
            get { return m_innerDiagnosticInfo; }
            set { m_innerDiagnosticInfo = value; }
        }

        /// <summary>
        /// True when the diagnostics hold nothing.
        /// </summary>
        public bool IsNullDiagnosticInfo => m_symbolicId == -1 && m_namespaceUri == -1 && m_locale == -1 && m_localizedText == -1
            && m_additionalInfo == null && m_innerStatusCode == StatusCodes.Good && m_innerDiagnosticInfo == null;

        public object Clone()
        {
            // The memberwise copy takes the indexes and strings. The inner chain is cloned
            // recursively, so the copy can be changed without touching the original's nested
            // diagnostics.
            DiagnosticInfo clone = (DiagnosticInfo)MemberwiseClone();
            clone.m_innerDiagnosticInfo = (DiagnosticInfo)m_innerDiagnosticInfo?.Clone();
            return clone;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is not DiagnosticInfo other) return false;
            // Equality walks the inner chain recursively through object.Equals, which counts two
            // null inner infos as equal.
            return m_symbolicId == other.m_symbolicId && m_namespaceUri == other.m_namespaceUri && m_locale == other.m_locale
                && m_localizedText == other.m_localizedText && m_additionalInfo == other.m_additionalInfo
                && m_innerStatusCode == other.m_innerStatusCode && Equals(m_innerDiagnosticInfo, other.m_innerDiagnosticInfo);
        }

        /// <summary>
        /// The hash leaves out the inner status and the inner chain, a subset of what Equals
        /// compares.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(m_symbolicId, m_namespaceUri, m_locale, m_localizedText, m_additionalInfo);

        private int m_symbolicId;
        private int m_namespaceUri;
        private int m_locale;
        private int m_localizedText;
        private string m_additionalInfo;
        private StatusCode m_innerStatusCode;
        private DiagnosticInfo m_innerDiagnosticInfo;
    }
    #endregion

    #region Matrix Class
    /// <summary>
    /// A multi-dimensional array held as its elements (in row-major order) and its dimensions.
    /// </summary>
    public class Matrix : ICloneable
    {
        /// <summary>
        /// Creates a matrix from a multi-dimensional (or one-dimensional) array.
        /// </summary>
        public Matrix(Array value, BuiltInType builtInType)
        {
            m_builtInType = builtInType;
            // One length is read per dimension of the source array, so a 2 x 3 int[,] gives {2,
            // 3}.
            m_dimensions = new int[value.Rank];

            for (int ii = 0; ii < value.Rank; ii++)
            {
                m_dimensions[ii] = value.GetLength(ii);
            }

            // The elements go into a new one-dimensional array of value.Length items made by
            // TypeUtils.CreateArray for the given built-in type. SetValue throws
            // InvalidCastException when an element does not fit that array's element type.
            Array elements = TypeUtils.CreateArray(builtInType, new int[] { value.Length });
            int index = 0;

            // foreach over an Array changes the last index fastest, which gives the row-major
            // order Elements promises. A 2 x 3 source is read as [0,0], [0,1], [0,2], [1,0],
            // [1,1], [1,2].
            foreach (object element in value)
            {
                elements.SetValue(element, index++);
            }

            m_elements = elements;
        }

        /// <summary>
        /// Creates a matrix from its elements and dimensions.
        /// </summary>
        public Matrix(Array elements, BuiltInType builtInType, params int[] dimensions)
        {
            // The arrays are stored as given, without copying. Because dimensions is a params
            // array, a call with no dimension arguments passes an empty array; only an explicit
            // null falls back to one dimension of elements.Length.
            m_elements = elements;
            m_builtInType = builtInType;
            m_dimensions = dimensions ?? new int[] { elements.Length };
        }

        /// <summary>
        /// The elements in row-major order.
        /// </summary>
        public Array Elements => m_elements;

        /// <summary>
        /// The length of each dimension.
        /// </summary>
        public int[] Dimensions => m_dimensions;

        /// <summary>
        /// The built-in type of the elements.
        /// </summary>
        public BuiltInType BuiltInType => m_builtInType;

        /// <summary>
        /// The type info of the matrix.
        /// </summary>
        public TypeInfo TypeInfo => new TypeInfo(m_builtInType, m_dimensions.Length);

        /// <summary>
        /// Both arrays are copied, but the element objects themselves are shared, since Array.Clone
        /// is shallow.
        /// </summary>
        public object Clone() => new Matrix((Array)m_elements.Clone(), m_builtInType, (int[])m_dimensions.Clone());

        public override bool Equals(object obj)
        {
            if (obj is not Matrix other) return false;
            // Matrices are equal only with the same built-in type and the same dimensions in the
            // same order, so a 2 x 3 and a 3 x 2 matrix differ even with the same elements.
            if (m_builtInType != other.m_builtInType || !((ReadOnlySpan<int>)m_dimensions).SequenceEqual(other.m_dimensions)) return false;
            return TypeUtils.IsEqual(m_elements, other.m_elements);
        }

        /// <summary>
        /// The hash uses only the type and the element count, both of which equal matrices share.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(m_builtInType, m_elements.Length);

        private readonly Array m_elements;
        private readonly int[] m_dimensions;
        private readonly BuiltInType m_builtInType;
    }
    #endregion

    #region StringTable Class
    /// <summary>
    /// A table of strings addressed by their index (server URIs, the strings of diagnostics).
    /// </summary>
    public class StringTable : List<string>
    {
        public StringTable()
        {
        }

        public StringTable(IEnumerable<string> strings) : base(strings)
        {
        }

        /// <summary>
        /// Returns the string at an index (null when there is none).
        /// </summary>
        public string GetString(uint index) => index < Count ? this[(int)index] : null;

        /// <summary>
        /// Returns the index of a string, adding it at the end when it is not in the table.
        /// </summary>
        public int GetIndexOrAppend(string value)
        {
            // IndexOf is a linear search using default string equality, so the first matching
            // entry wins and lookups slow down as the table grows.
            int index = IndexOf(value);

            if (index < 0)
            {
                // A missing value, null included, is appended, and its index is the new last
                // position.
                Add(value);
                index = Count - 1;
            }

            return index;
        }

        /// <summary>
        /// Translates an index of this table into the index of the same string in another table (-1 when it has none).
        /// </summary>
        public int TranslateIndex(int index, StringTable target)
        {
            // Negative or out-of-range indexes and a null target give -1, as does a string the
            // target lacks.
            if (index < 0 || index >= Count || target == null)
            {
                return -1;
            }

            return target.IndexOf(this[index]);
        }

        /// <summary>
        /// Maps each index of another table to the index of the same string in this table
        /// (adding the missing strings when updateTable is set; ushort.MaxValue where a string is missing).
        /// </summary>
        public ushort[] CreateMapping(StringTable source, bool updateTable)
        {
            if (source == null)
            {
                return null;
            }

            // Entry ii of the result holds this table's index for source[ii]. Example: with this
            // table [A, B] and source [B, C], updateTable true gives {1, 2} and grows this table
            // to [A, B, C]. With updateTable false the result is {1, 65535} and this table stays
            // as it was.
            ushort[] mapping = new ushort[source.Count];

            for (int ii = 0; ii < source.Count; ii++)
            {
                int index = updateTable ? GetIndexOrAppend(source[ii]) : IndexOf(source[ii]);
                mapping[ii] = index < 0 ? ushort.MaxValue : (ushort)index;
            }

            return mapping;
        }
    }
    #endregion

    #region NamespaceTable Class
    /// <summary>
    /// The namespace URIs addressed by NamespaceIndex; index 0 is always the OPC UA namespace.
    /// </summary>
    public class NamespaceTable : StringTable
    {
        public NamespaceTable()
        {
            // The default table holds only the OPC UA namespace, at index 0.
            Add(Namespaces.OpcUa);
        }

        /// <summary>
        /// Creates the table from a list of URIs (the OPC UA namespace is put first when the list does not start with it).
        /// </summary>
        public NamespaceTable(IEnumerable<string> namespaceUris)
        {
            Add(Namespaces.OpcUa);

            // A null list gives the default table.
            if (namespaceUris != null)
            {
                foreach (string uri in namespaceUris)
                {
                    // Copies of the OPC UA namespace at the start of the list are skipped while
                    // the table still holds only its first entry, so [OpcUa, U1] and [U1] both
                    // give [OpcUa, U1]. A copy that follows any other URI is added again.
                    if (Count == 1 && uri == Namespaces.OpcUa)
                    {
                        continue;
                    }

                    Add(uri);
                }
            }
        }
    }
    #endregion

    #region EncodeableObject Class
    /// <summary>
    /// The base of encodeable types whose encoding is defined at run time.
    /// </summary>
    public abstract class EncodeableObject : IEncodeable, ICloneable
    {
        /// <summary>
        /// Each subclass must supply the type id and both encoding ids.
        /// </summary>
        public abstract ExpandedNodeId TypeId { get; }

        public abstract ExpandedNodeId BinaryEncodingId { get; }

        public abstract ExpandedNodeId XmlEncodingId { get; }

        /// <summary>
        /// Encodes the fields of the base (it has none).
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
        }

        /// <summary>
        /// Decodes the fields of the base (it has none).
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // The default is reference identity; a subclass that should compare by content has to
            // override this.
            return ReferenceEquals(this, encodeable);
        }

        public virtual object Clone()
        {
            // The default clone is shallow, so a subclass's reference fields are shared with the
            // original.
            return MemberwiseClone();
        }
    }
    #endregion
}
