/*
 * Defines one strongly typed list per element type, each a List<T> that the data contract
 * serializer reads and writes under the ListOf… contract name and per-item element name given in
 * its CollectionDataContract attribute, within Namespaces.OpcUaXsd. Every class follows the same
 * pattern. Three constructors forward to List<T>. An implicit conversion from a T array turns a
 * null array into an empty list, and an explicit conversion back to an array keeps a null list as
 * null. Clone builds a new list with capacity equal to Count and fills it with each element passed
 * through TypeUtils.Clone and cast back to T. The classes share no state and need no call order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region BooleanCollection Class
    /// <summary>
    /// A collection of bool values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfBoolean", Namespace = Namespaces.OpcUaXsd, ItemName = "Boolean")]
    public class BooleanCollection : List<bool>, ICloneable
    {
        /// <summary>
        /// The parameterless constructor is what the data contract serializer needs to create the
        /// list before it adds deserialized items. It starts empty with List&lt;T&gt;'s default
        /// capacity.
        /// </summary>
        public BooleanCollection() {}

        /// <summary>
        /// Pre-sizes the backing store without adding items. List&lt;T&gt; throws
        /// ArgumentOutOfRangeException for a negative capacity. Clone below passes Count here, so
        /// adding every element never forces the list to grow.
        /// </summary>
        public BooleanCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copies the sequence's elements in order. List&lt;T&gt; throws ArgumentNullException when
        /// collection is null, unlike the implicit conversion below, which accepts null.
        /// </summary>
        public BooleanCollection(IEnumerable<bool> collection) : base(collection) {}

        /// <summary>
        /// Lets a bool[] be assigned wherever a BooleanCollection is expected. The result is always
        /// a new list, so later changes to the list do not touch the source array.
        /// </summary>
        public static implicit operator BooleanCollection(bool[] values)
        {
            // A null array yields an empty list rather than null, so this conversion never hands
            // back null.
            if (values != null)
            {
                return new BooleanCollection(values);
            }

            return new BooleanCollection();
        }

        /// <summary>
        /// The two conversions are asymmetric. A null array converted in and then cast back out
        /// becomes a zero-length array, not null, because the implicit operator already replaced
        /// null with an empty list.
        /// </summary>
        public static explicit operator bool[](BooleanCollection values)
        {
            // A null collection maps to a null array instead of throwing on the ToArray call.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Returns object to satisfy ICloneable, so callers must cast the result back to
        /// BooleanCollection.
        /// </summary>
        public object Clone()
        {
            // Capacity equals Count, so an empty list clones to an empty list with capacity 0. A
            // list of 5 items gets exactly 5 slots.
            BooleanCollection clone = new BooleanCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone instead of being added directly, so
                // every collection in this file copies its items by the same rule. If
                // TypeUtils.Clone returned something other than a bool, the cast would throw.
                clone.Add((bool)TypeUtils.Clone(this[ii]));
            }

            // The clone has the same count and order as this list, and adding to or removing from
            // one does not affect the other.
            return clone;
        }
    }
    #endregion

    #region SByteCollection Class
    /// <summary>
    /// A collection of sbyte values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSByte", Namespace = Namespaces.OpcUaXsd, ItemName = "SByte")]
    public class SByteCollection : List<sbyte>, ICloneable
    {
        /// <summary>
        /// Same shape as BooleanCollection. On the wire each item is written as an SByte element
        /// inside a ListOfSByte list.
        /// </summary>
        public SByteCollection() {}

        public SByteCollection(int capacity) : base(capacity) {}

        public SByteCollection(IEnumerable<sbyte> collection) : base(collection) {}

        /// <summary>
        /// Example: assigning a null sbyte[] gives a list with Count 0, while new sbyte[] { -1, 2 }
        /// gives a list holding -1 then 2.
        /// </summary>
        public static implicit operator SByteCollection(sbyte[] values)
        {
            if (values != null)
            {
                return new SByteCollection(values);
            }

            return new SByteCollection();
        }

        public static explicit operator sbyte[](SByteCollection values)
        {
            // Only a null reference returns null. An empty list returns a zero-length array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Sizing the clone to Count before the loop avoids regrowth while the elements are
            // added one by one.
            SByteCollection clone = new SByteCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((sbyte)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region ByteCollection Class
    /// <summary>
    /// A collection of byte values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfByte", Namespace = Namespaces.OpcUaXsd, ItemName = "Byte")]
    public class ByteCollection : List<byte>, ICloneable
    {
        public ByteCollection() {}

        public ByteCollection(int capacity) : base(capacity) {}

        public ByteCollection(IEnumerable<byte> collection) : base(collection) {}

        /// <summary>
        /// The bytes are copied into the list, so a buffer converted this way can be reused or
        /// overwritten afterwards without changing the list.
        /// </summary>
        public static implicit operator ByteCollection(byte[] values)
        {
            if (values != null)
            {
                return new ByteCollection(values);
            }

            return new ByteCollection();
        }

        public static explicit operator byte[](ByteCollection values)
        {
            // ToArray allocates a fresh array of length Count. A list holding 3 bytes yields a new
            // 3-byte array that is independent of the list.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            ByteCollection clone = new ByteCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast back to byte must match the value TypeUtils.Clone returns for a byte
                // element.
                clone.Add((byte)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region Int16Collection Class
    /// <summary>
    /// A collection of short values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfInt16", Namespace = Namespaces.OpcUaXsd, ItemName = "Int16")]
    public class Int16Collection : List<short>, ICloneable
    {
        public Int16Collection() {}

        public Int16Collection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copies from any IEnumerable&lt;short&gt;, such as another Int16Collection or a LINQ
        /// query, which is enumerated once here.
        /// </summary>
        public Int16Collection(IEnumerable<short> collection) : base(collection) {}

        public static implicit operator Int16Collection(short[] values)
        {
            if (values != null)
            {
                return new Int16Collection(values);
            }

            return new Int16Collection();
        }

        public static explicit operator short[](Int16Collection values)
        {
            // The explicit cast makes callers opt into the allocation of a new short[] each time.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            Int16Collection clone = new Int16Collection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The loop visits indices 0 through Count-1 in order, so the clone keeps element
                // positions.
                clone.Add((short)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region UInt16Collection Class
    /// <summary>
    /// A collection of ushort values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUInt16", Namespace = Namespaces.OpcUaXsd, ItemName = "UInt16")]
    public class UInt16Collection : List<ushort>, ICloneable
    {
        public UInt16Collection() {}

        public UInt16Collection(int capacity) : base(capacity) {}

        public UInt16Collection(IEnumerable<ushort> collection) : base(collection) {}

        /// <summary>
        /// Gives the same null-to-empty behaviour for ushort[] inputs as the other collections.
        /// </summary>
        public static implicit operator UInt16Collection(ushort[] values)
        {
            if (values != null)
            {
                return new UInt16Collection(values);
            }

            return new UInt16Collection();
        }

        public static explicit operator ushort[](UInt16Collection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Count is read once for the capacity and again on each loop test. Both read this
            // list, not the clone being filled.
            UInt16Collection clone = new UInt16Collection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ushort)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region Int32Collection Class
    /// <summary>
    /// A collection of int values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfInt32", Namespace = Namespaces.OpcUaXsd, ItemName = "Int32")]
    public class Int32Collection : List<int>, ICloneable
    {
        public Int32Collection() {}

        public Int32Collection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copying a sequence of int values. The new list holds its own values, so later changes to
        /// a source list are not seen here.
        /// </summary>
        public Int32Collection(IEnumerable<int> collection) : base(collection) {}

        public static implicit operator Int32Collection(int[] values)
        {
            if (values != null)
            {
                return new Int32Collection(values);
            }

            return new Int32Collection();
        }

        public static explicit operator int[](Int32Collection values)
        {
            // Guards against a null reference only. An empty list still produces an array, of
            // length 0.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            Int32Collection clone = new Int32Collection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // For int elements, TypeUtils.Clone is expected to hand back an int, which the
                // cast unpacks.
                clone.Add((int)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region UInt32Collection Class
    /// <summary>
    /// A collection of uint values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUInt32", Namespace = Namespaces.OpcUaXsd, ItemName = "UInt32")]
    public class UInt32Collection : List<uint>, ICloneable
    {
        public UInt32Collection() {}

        public UInt32Collection(int capacity) : base(capacity) {}

        public UInt32Collection(IEnumerable<uint> collection) : base(collection) {}

        /// <summary>
        /// Example: a uint[] of { 0, 4294967295 } converts to a two-item list holding those exact
        /// values. No range checks happen, since the element types match.
        /// </summary>
        public static implicit operator UInt32Collection(uint[] values)
        {
            if (values != null)
            {
                return new UInt32Collection(values);
            }

            return new UInt32Collection();
        }

        public static explicit operator uint[](UInt32Collection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Produces a list of the same concrete type, so the clone serializes under the same
            // ListOfUInt32 contract.
            UInt32Collection clone = new UInt32Collection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((uint)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region Int64Collection Class
    /// <summary>
    /// A collection of long values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfInt64", Namespace = Namespaces.OpcUaXsd, ItemName = "Int64")]
    public class Int64Collection : List<long>, ICloneable
    {
        public Int64Collection() {}

        public Int64Collection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copies every long in the sequence. Elements are not validated or converted.
        /// </summary>
        public Int64Collection(IEnumerable<long> collection) : base(collection) {}

        public static implicit operator Int64Collection(long[] values)
        {
            if (values != null)
            {
                return new Int64Collection(values);
            }

            return new Int64Collection();
        }

        public static explicit operator long[](Int64Collection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// A clone of an empty list returns quickly: the loop body never runs and the result has
        /// Count 0.
        /// </summary>
        public object Clone()
        {
            Int64Collection clone = new Int64Collection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((long)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region UInt64Collection Class
    /// <summary>
    /// A collection of ulong values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUInt64", Namespace = Namespaces.OpcUaXsd, ItemName = "UInt64")]
    public class UInt64Collection : List<ulong>, ICloneable
    {
        public UInt64Collection() {}

        public UInt64Collection(int capacity) : base(capacity) {}

        public UInt64Collection(IEnumerable<ulong> collection) : base(collection) {}

        /// <summary>
        /// Null-tolerant conversion for ulong[] arrays, matching every other collection in this
        /// file.
        /// </summary>
        public static implicit operator UInt64Collection(ulong[] values)
        {
            if (values != null)
            {
                return new UInt64Collection(values);
            }

            return new UInt64Collection();
        }

        public static explicit operator ulong[](UInt64Collection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            UInt64Collection clone = new UInt64Collection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast back to ulong relies on TypeUtils.Clone preserving the element's type.
                clone.Add((ulong)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region DoubleCollection Class
    /// <summary>
    /// A collection of double values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDouble", Namespace = Namespaces.OpcUaXsd, ItemName = "Double")]
    public class DoubleCollection : List<double>, ICloneable
    {
        public DoubleCollection() {}

        public DoubleCollection(int capacity) : base(capacity) {}

        public DoubleCollection(IEnumerable<double> collection) : base(collection) {}

        /// <summary>
        /// Double values, including NaN and infinities, are copied exactly as stored, because no
        /// arithmetic is applied.
        /// </summary>
        public static implicit operator DoubleCollection(double[] values)
        {
            if (values != null)
            {
                return new DoubleCollection(values);
            }

            return new DoubleCollection();
        }

        public static explicit operator double[](DoubleCollection values)
        {
            if (values != null)
            {
                // The returned double[] has the same order and length as the list.
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // The clone is a separate list. Setting clone[0] does not change this[0].
            DoubleCollection clone = new DoubleCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((double)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region DateTimeCollection Class
    /// <summary>
    /// A collection of DateTime values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDateTime", Namespace = Namespaces.OpcUaXsd, ItemName = "DateTime")]
    public class DateTimeCollection : List<DateTime>, ICloneable
    {
        public DateTimeCollection() {}

        public DateTimeCollection(int capacity) : base(capacity) {}

        public DateTimeCollection(IEnumerable<DateTime> collection) : base(collection) {}

        /// <summary>
        /// DateTime is a struct, so the list holds its own copies of each value, including each
        /// value's Kind.
        /// </summary>
        public static implicit operator DateTimeCollection(DateTime[] values)
        {
            if (values != null)
            {
                return new DateTimeCollection(values);
            }

            return new DateTimeCollection();
        }

        public static explicit operator DateTime[](DateTimeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Capacity-then-add pattern as elsewhere. The clone's DateTime values keep their Kind,
            // because the whole struct is returned and cast.
            DateTimeCollection clone = new DateTimeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((DateTime)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region UuidCollection Class
    /// <summary>
    /// A collection of Uuid values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfGuid", Namespace = Namespaces.OpcUaXsd, ItemName = "Guid")]
    public class UuidCollection : List<Uuid>, ICloneable
    {
        /// <summary>
        /// The contract is named ListOfGuid with Guid items even though the element type is Uuid,
        /// so these names are what appear in serialized output.
        /// </summary>
        public UuidCollection() {}

        public UuidCollection(int capacity) : base(capacity) {}

        public UuidCollection(IEnumerable<Uuid> collection) : base(collection) {}

        /// <summary>
        /// Converts a Uuid[] into a new list. A null array still gives an empty list.
        /// </summary>
        public static implicit operator UuidCollection(Uuid[] values)
        {
            if (values != null)
            {
                return new UuidCollection(values);
            }

            return new UuidCollection();
        }

        public static explicit operator Uuid[](UuidCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            UuidCollection clone = new UuidCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each Uuid is passed through TypeUtils.Clone and cast back, keeping the clone's
                // element type Uuid.
                clone.Add((Uuid)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region ByteStringCollection Class
    /// <summary>
    /// A collection of byte[] values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfByteString", Namespace = Namespaces.OpcUaXsd, ItemName = "ByteString")]
    public class ByteStringCollection : List<byte[]>, ICloneable
    {
        public ByteStringCollection() {}

        public ByteStringCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Only the outer references are copied. The inner byte[] arrays are shared with the source
        /// sequence, and null entries stay null.
        /// </summary>
        public ByteStringCollection(IEnumerable<byte[]> collection) : base(collection) {}

        /// <summary>
        /// The list shares each inner array with the source byte[][]. Writing into values[0][0]
        /// afterwards is visible through this[0][0].
        /// </summary>
        public static implicit operator ByteStringCollection(byte[][] values)
        {
            if (values != null)
            {
                return new ByteStringCollection(values);
            }

            return new ByteStringCollection();
        }

        public static explicit operator byte[][](ByteStringCollection values)
        {
            if (values != null)
            {
                // ToArray copies only the outer array, so the inner byte[] elements remain shared
                // between the list and the result.
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Clone is the only member here that passes each inner array to TypeUtils.Clone. The
        /// constructors and conversions keep the same array references.
        /// </summary>
        public object Clone()
        {
            ByteStringCollection clone = new ByteStringCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((byte[])TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region XmlElementCollection Class
    /// <summary>
    /// A collection of XmlString values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfXmlElement", Namespace = Namespaces.OpcUaXsd, ItemName = "XmlElement")]
    public class XmlElementCollection : List<XmlString>, ICloneable
    {
        /// <summary>
        /// The element type is XmlString, but the contract and item names use XmlElement, so
        /// serialized lists are named ListOfXmlElement.
        /// </summary>
        public XmlElementCollection() {}

        public XmlElementCollection(int capacity) : base(capacity) {}

        public XmlElementCollection(IEnumerable<XmlString> collection) : base(collection) {}

        /// <summary>
        /// Because XmlString elements are stored as given, the list and the source array refer to
        /// the same elements.
        /// </summary>
        public static implicit operator XmlElementCollection(XmlString[] values)
        {
            if (values != null)
            {
                return new XmlElementCollection(values);
            }

            return new XmlElementCollection();
        }

        public static explicit operator XmlString[](XmlElementCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            XmlElementCollection clone = new XmlElementCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Cast back to XmlString, which the clone list requires for Add.
                clone.Add((XmlString)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region QualifiedNameCollection Class
    /// <summary>
    /// A collection of QualifiedName values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfQualifiedName", Namespace = Namespaces.OpcUaXsd, ItemName = "QualifiedName")]
    public class QualifiedNameCollection : List<QualifiedName>, ICloneable
    {
        public QualifiedNameCollection() {}

        public QualifiedNameCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copies references to the QualifiedName elements, so the new list and the source share
        /// the same element objects.
        /// </summary>
        public QualifiedNameCollection(IEnumerable<QualifiedName> collection) : base(collection) {}

        public static implicit operator QualifiedNameCollection(QualifiedName[] values)
        {
            if (values != null)
            {
                return new QualifiedNameCollection(values);
            }

            return new QualifiedNameCollection();
        }

        public static explicit operator QualifiedName[](QualifiedNameCollection values)
        {
            // A null list returns null. Otherwise the new array refers to the same QualifiedName
            // elements as the list.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Unlike the constructors, Clone hands each element to TypeUtils.Clone rather than
            // reusing the reference directly.
            QualifiedNameCollection clone = new QualifiedNameCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((QualifiedName)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region LocalizedTextCollection Class
    /// <summary>
    /// A collection of LocalizedText values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfLocalizedText", Namespace = Namespaces.OpcUaXsd, ItemName = "LocalizedText")]
    public class LocalizedTextCollection : List<LocalizedText>, ICloneable
    {
        public LocalizedTextCollection() {}

        public LocalizedTextCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Stores the LocalizedText elements as given, including any null entries. Duplicates are
        /// kept.
        /// </summary>
        public LocalizedTextCollection(IEnumerable<LocalizedText> collection) : base(collection) {}

        public static implicit operator LocalizedTextCollection(LocalizedText[] values)
        {
            if (values != null)
            {
                return new LocalizedTextCollection(values);
            }

            return new LocalizedTextCollection();
        }

        /// <summary>
        /// Explicit conversion to LocalizedText[] for callers that need an array. It allocates on
        /// every call.
        /// </summary>
        public static explicit operator LocalizedText[](LocalizedTextCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            LocalizedTextCollection clone = new LocalizedTextCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The clone is filled index by index from 0, so any null entry stays at the same
                // position if TypeUtils.Clone returns null for it.
                clone.Add((LocalizedText)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region DiagnosticInfoCollection Class
    /// <summary>
    /// A collection of DiagnosticInfo values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDiagnosticInfo", Namespace = Namespaces.OpcUaXsd, ItemName = "DiagnosticInfo")]
    public class DiagnosticInfoCollection : List<DiagnosticInfo>, ICloneable
    {
        public DiagnosticInfoCollection() {}

        public DiagnosticInfoCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copies the DiagnosticInfo element references from the sequence in enumeration order.
        /// </summary>
        public DiagnosticInfoCollection(IEnumerable<DiagnosticInfo> collection) : base(collection) {}

        public static implicit operator DiagnosticInfoCollection(DiagnosticInfo[] values)
        {
            // A null DiagnosticInfo[] becomes an empty list, so code that iterates the result
            // needs no null check.
            if (values != null)
            {
                return new DiagnosticInfoCollection(values);
            }

            return new DiagnosticInfoCollection();
        }

        public static explicit operator DiagnosticInfo[](DiagnosticInfoCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            DiagnosticInfoCollection clone = new DiagnosticInfoCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each DiagnosticInfo element is passed to TypeUtils.Clone, and the result must be
                // castable to DiagnosticInfo.
                clone.Add((DiagnosticInfo)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region VariantCollection Class
    /// <summary>
    /// A collection of Variant values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfVariant", Namespace = Namespaces.OpcUaXsd, ItemName = "Variant")]
    public class VariantCollection : List<Variant>, ICloneable
    {
        public VariantCollection() {}

        public VariantCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Builds a list from any sequence of Variant values in order.
        /// </summary>
        public VariantCollection(IEnumerable<Variant> collection) : base(collection) {}

        /// <summary>
        /// The implicit conversion lets a Variant[] be used where a VariantCollection parameter or
        /// field is declared.
        /// </summary>
        public static implicit operator VariantCollection(Variant[] values)
        {
            if (values != null)
            {
                return new VariantCollection(values);
            }

            return new VariantCollection();
        }

        public static explicit operator Variant[](VariantCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            VariantCollection clone = new VariantCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // TypeUtils.Clone receives each Variant and its result is cast back to Variant
                // before being added.
                clone.Add((Variant)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region DataValueCollection Class
    /// <summary>
    /// A collection of DataValue values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDataValue", Namespace = Namespaces.OpcUaXsd, ItemName = "DataValue")]
    public class DataValueCollection : List<DataValue>, ICloneable
    {
        public DataValueCollection() {}

        public DataValueCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copies the DataValue elements from the sequence, keeping order and duplicates.
        /// </summary>
        public DataValueCollection(IEnumerable<DataValue> collection) : base(collection) {}

        public static implicit operator DataValueCollection(DataValue[] values)
        {
            if (values != null)
            {
                return new DataValueCollection(values);
            }

            return new DataValueCollection();
        }

        public static explicit operator DataValue[](DataValueCollection values)
        {
            // Null in gives null out. Otherwise the array has exactly Count entries.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            // Sized once to Count. The loop then adds exactly Count items, so the clone never
            // exceeds its initial capacity.
            DataValueCollection clone = new DataValueCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((DataValue)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region IEncodeableCollection Class
    /// <summary>
    /// A collection of IEncodeable values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfIEncodeable", Namespace = Namespaces.OpcUaXsd, ItemName = "IEncodeable")]
    public class IEncodeableCollection : List<IEncodeable>, ICloneable
    {
        /// <summary>
        /// The element type is an interface, so one list can hold instances of different types that
        /// implement IEncodeable.
        /// </summary>
        public IEncodeableCollection() {}

        public IEncodeableCollection(int capacity) : base(capacity) {}

        public IEncodeableCollection(IEnumerable<IEncodeable> collection) : base(collection) {}

        /// <summary>
        /// Mixed implementations in the array are kept as they are. Only the list wrapper is new.
        /// </summary>
        public static implicit operator IEncodeableCollection(IEncodeable[] values)
        {
            if (values != null)
            {
                return new IEncodeableCollection(values);
            }

            return new IEncodeableCollection();
        }

        public static explicit operator IEncodeable[](IEncodeableCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            IEncodeableCollection clone = new IEncodeableCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast to IEncodeable accepts whatever implementing type TypeUtils.Clone
                // returns for each element.
                clone.Add((IEncodeable)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region WhereClauseCollection Class
    /// <summary>
    /// A collection of ContentFilterElement values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfContentFilterElement", Namespace = Namespaces.OpcUaXsd, ItemName = "ContentFilterElement")]
    public class WhereClauseCollection : List<ContentFilterElement>, ICloneable
    {
        /// <summary>
        /// The class name differs from its contract, which is ListOfContentFilterElement with
        /// ContentFilterElement items. Renaming the class leaves the serialized names unchanged.
        /// </summary>
        public WhereClauseCollection() {}

        public WhereClauseCollection(int capacity) : base(capacity) {}

        public WhereClauseCollection(IEnumerable<ContentFilterElement> collection) : base(collection) {}

        /// <summary>
        /// Wraps a ContentFilterElement[] in a new list. Element order is kept, so positions in the
        /// array match indices in the list.
        /// </summary>
        public static implicit operator WhereClauseCollection(ContentFilterElement[] values)
        {
            if (values != null)
            {
                return new WhereClauseCollection(values);
            }

            return new WhereClauseCollection();
        }

        public static explicit operator ContentFilterElement[](WhereClauseCollection values)
        {
            if (values != null)
            {
                // The array keeps the same order as the list, so an element's position is the same
                // in both.
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            WhereClauseCollection clone = new WhereClauseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are added in index order, so each element's position in the clone
                // matches its position in this list.
                clone.Add((ContentFilterElement)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion
}
