using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A type that describes a table row for local management address ports.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public class LldpManagementAddressType : IEncodeable, ICloneable
	{
		#region Private Fields
		/// <summary>
		/// One row of the local management address table. Its four fields are written and read in
		/// their DataMember Order, 1 to 4.
		/// </summary>
		private uint m_addressSubtype;
		private string m_address;
		private ManAddrIfSubtype m_ifSubtype;
		private uint m_ifId;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public LldpManagementAddressType()
		{
			// Shares Initialize with the OnDeserializing hook, so both creation paths get the same
			// defaults.
			Initialize();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="AddressSubtype", IsRequired=false, Order=1)]
		public uint AddressSubtype
		{
			get { return m_addressSubtype;  }
			set { m_addressSubtype = value; }
		}
		/// <remarks />
		[DataMember(Name="Address", IsRequired=false, Order=2)]
		public string Address
		{
			get { return m_address;  }
			set { m_address = value; }
		}
		/// <remarks />
		[DataMember(Name="IfSubtype", IsRequired=false, Order=3)]
		public ManAddrIfSubtype IfSubtype
		{
			get { return m_ifSubtype;  }
			set { m_ifSubtype = value; }
		}
		/// <remarks />
		[DataMember(Name="IfId", IsRequired=false, Order=4)]
		public uint IfId
		{
			get { return m_ifId;  }
			set { m_ifId = value; }
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Initializes the object during deserialization.
		/// </summary>
		[OnDeserializing()]
		private void Initialize(StreamingContext context)
		{
			// The data contract serializer skips constructors, so this runs first and resets all
			// four fields. Members absent from the XML stay at these defaults.
			Initialize();
		}
		
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		private void Initialize()
		{
			m_addressSubtype = 0;
			m_address = null;
			m_ifSubtype = ManAddrIfSubtype.None;
			m_ifId = 0;
		}
		#endregion

		#region IEncodeable Members

		/// <summary>
		/// Gets the id used to identify the type when it is encoded (-1 if unsupported).
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.LldpManagementAddressType; }
		}

		/// <summary>
		/// The id used to identify the type in binary encodings.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.LldpManagementAddressType_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The id used to identify the type in XML documents.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.LldpManagementAddressType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using binary encoding.
		/// Might throws exceptions from the encoder.
		/// </summary>
		/// <param name="encoder">The encoder.</param>
		public virtual void Encode(IEncoder encoder)
		{
			// The binary form has no field names, so this write order must stay identical to the
			// read order in Decode.
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32(
				"AddressSubtype", 
				AddressSubtype
			);

			// Address may be null; it is passed to the encoder as is.
			encoder.WriteString(
				"Address", 
				Address,
				0u
			);

			encoder.WriteEnumerated(
				"IfSubtype", 
				IfSubtype
			);

			encoder.WriteUInt32(
				"IfId", 
				IfId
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
			// Reads mirror Encode field by field. Adding a field means adding it at the same
			// position on both sides.
			AddressSubtype = decoder.ReadUInt32("AddressSubtype");
			Address = decoder.ReadString("Address", 0u);
			IfSubtype = (ManAddrIfSubtype)decoder.ReadEnumerated("IfSubtype", typeof(ManAddrIfSubtype));
			IfId = decoder.ReadUInt32("IfId");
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
			// The same reference returns true at once. A null argument, or one that is not an
			// LldpManagementAddressType, returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			LldpManagementAddressType value = encodeable as LldpManagementAddressType;

			if (value == null)
			{
				return false;
			}

			// The first differing field ends the comparison with false.
			if (!TypeUtils.IsEqual(m_addressSubtype, value.m_addressSubtype)) return false;
			if (!TypeUtils.IsEqual(m_address, value.m_address)) return false;
			if (!TypeUtils.IsEqual(m_ifSubtype, value.m_ifSubtype)) return false;
			if (!TypeUtils.IsEqual(m_ifId, value.m_ifId)) return false;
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
			// MemberwiseClone already copies all four fields, including the Address reference.
			// Each one is then replaced by the TypeUtils.Clone result.
			LldpManagementAddressType clone = (LldpManagementAddressType)this.MemberwiseClone();
			
			clone.m_addressSubtype = (uint)TypeUtils.Clone(this.m_addressSubtype);
			clone.m_address = (string)TypeUtils.Clone(this.m_address);
			clone.m_ifSubtype = (ManAddrIfSubtype)TypeUtils.Clone(this.m_ifSubtype);
			clone.m_ifId = (uint)TypeUtils.Clone(this.m_ifId);
			return clone;
		}
		#endregion
	}

	#region LldpManagementAddressTypeCollection Class
	/// <summary>
	/// A collection of LldpManagementAddressType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfLldpManagementAddressType", Namespace = Namespaces.OpcUaXsd, ItemName="LldpManagementAddressType")]
	public class LldpManagementAddressTypeCollection : List<LldpManagementAddressType>, ICloneable
	{
		#region Public Members

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public LldpManagementAddressTypeCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public LldpManagementAddressTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy.</param>
		public LldpManagementAddressTypeCollection(IEnumerable<LldpManagementAddressType> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		/// <returns>The collection containing the values.</returns>
		public static implicit operator LldpManagementAddressTypeCollection(LldpManagementAddressType[] values)
		{
			// A null array becomes an empty collection, so this conversion never returns null.
			if (values != null)
			{
				return new LldpManagementAddressTypeCollection(values);
			}

			return new LldpManagementAddressTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		/// <returns>The array containing the values.</returns>
		public static explicit operator LldpManagementAddressType[](LldpManagementAddressTypeCollection values)
		{
			// This direction keeps null as null, so the two conversions do not round-trip a null
			// array.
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
			// Presized to Count. Every element passes through TypeUtils.Clone instead of being
			// added directly.
			LldpManagementAddressTypeCollection clone = new LldpManagementAddressTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((LldpManagementAddressType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
