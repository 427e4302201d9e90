using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A type that describes a table row for TLV Information.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public class LldpTlvType : IEncodeable, ICloneable
	{
		#region Private Fields
		/// <summary>
		/// One TLV row, holding a numeric type and its raw information bytes.
		/// </summary>
		private uint m_tlvType;
		private byte[] m_tlvInfo;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public LldpTlvType()
		{
			Initialize();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="TlvType", IsRequired=false, Order=1)]
		public uint TlvType
		{
			get { return m_tlvType;  }
			set { m_tlvType = value; }
		}
		/// <remarks />
		[DataMember(Name="TlvInfo", IsRequired=false, Order=2)]
		public byte[] TlvInfo
		{
			// Get and set hand out the stored array itself, so a caller who changes that array
			// also changes this object.
			get { return m_tlvInfo;  }
			set { m_tlvInfo = value; }
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Initializes the object during deserialization.
		/// </summary>
		[OnDeserializing()]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}
		
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		private void Initialize()
		{
			m_tlvType = 0;
			// TlvInfo starts as null, not as an empty array.
			m_tlvInfo = null;
		}
		#endregion

		#region IEncodeable Members

		/// <summary>
		/// Gets the id used to identify the type when it is encoded (-1 if unsupported).
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.LldpTlvType; }
		}

		/// <summary>
		/// The id used to identify the type in binary encodings.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.LldpTlvType_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The id used to identify the type in XML documents.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.LldpTlvType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using binary encoding.
		/// Might throws exceptions from the encoder.
		/// </summary>
		/// <param name="encoder">The encoder.</param>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32(
				"TlvType", 
				TlvType
			);

			// The bytes are written as a ByteString. A null TlvInfo is passed through unchanged.
			encoder.WriteByteString(
				"TlvInfo", 
				TlvInfo,
				0u
			);

			encoder.PopNamespace();
		}
		#endregion

		#region IEncodeable Members

		/// <summary>
		/// Decodes the object from a binary encoding.
		/// Might throws exceptions from the decoder.
		/// </summary>
		/// <param name="decoder">The decoder.</param>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			// Read in the same order Encode writes, TlvType first, because the binary form carries
			// no names.
			TlvType = decoder.ReadUInt32("TlvType");
			TlvInfo = decoder.ReadByteString("TlvInfo", 0u);
			decoder.PopNamespace();
		}
		#endregion
		
		#region IEncodeable Members

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		/// <param name="encodeable">The other.</param>
		/// <returns>True if equal.</returns>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			LldpTlvType value = encodeable as LldpTlvType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_tlvType, value.m_tlvType)) return false;
			// Array == compares only references. The byte array is compared through
			// TypeUtils.IsEqual, like every other field.
			if (!TypeUtils.IsEqual(m_tlvInfo, value.m_tlvInfo)) return false;
			return true;
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		/// <returns>A new deep copy of the object.</returns>
		public virtual object Clone()
		{
			// MemberwiseClone alone would leave both objects sharing one TlvInfo array. The field
			// is therefore replaced with the result of TypeUtils.Clone.
			LldpTlvType clone = (LldpTlvType)this.MemberwiseClone();
			
			clone.m_tlvType = (uint)TypeUtils.Clone(this.m_tlvType);
			clone.m_tlvInfo = (byte[])TypeUtils.Clone(this.m_tlvInfo);
			return clone;
		}
		#endregion
	}

	#region LldpTlvTypeCollection Class
	/// <summary>
	/// A collection of LldpTlvType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfLldpTlvType", Namespace = Namespaces.OpcUaXsd, ItemName="LldpTlvType")]
	public class LldpTlvTypeCollection : List<LldpTlvType>, ICloneable
	{
		#region Public Members

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public LldpTlvTypeCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public LldpTlvTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy.</param>
		public LldpTlvTypeCollection(IEnumerable<LldpTlvType> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		/// <returns>The collection containing the values.</returns>
		public static implicit operator LldpTlvTypeCollection(LldpTlvType[] values)
		{
			// A null array maps to an empty collection.
			if (values != null)
			{
				return new LldpTlvTypeCollection(values);
			}

			return new LldpTlvTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		/// <returns>The array containing the values.</returns>
		public static explicit operator LldpTlvType[](LldpTlvTypeCollection values)
		{
			// A null collection maps to a null array, so null does not survive a round trip
			// through the collection.
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		/// <returns>A new deep copy of the object.</returns>
		public object Clone()
		{
			// Presized to Count. Each element passes through TypeUtils.Clone.
			LldpTlvTypeCollection clone = new LldpTlvTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((LldpTlvType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
