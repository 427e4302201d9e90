using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A type that describes a table row for transmit management address ports.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public class LldpManagementAddressTxPortType : IEncodeable, ICloneable
	{
		#region Private Fields
		/// <summary>
		/// One row of the transmit management address table. Its six fields are encoded and decoded
		/// in the same order as their DataMember Order values, 1 to 6.
		/// </summary>
		private uint m_addressSubtype;
		private string m_manAddress;
		private bool m_txEnable;
		private uint m_addrLen;
		private ManAddrIfSubtype m_ifSubtype;
		private uint m_ifId;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public LldpManagementAddressTxPortType()
		{
			// Uses the same Initialize as the OnDeserializing hook, so a new instance and one
			// built by the data contract serializer start from the same defaults.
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
		[DataMember(Name="ManAddress", IsRequired=false, Order=2)]
		public string ManAddress
		{
			get { return m_manAddress;  }
			set { m_manAddress = value; }
		}
		/// <remarks />
		[DataMember(Name="TxEnable", IsRequired=false, Order=3)]
		public bool TxEnable
		{
			get { return m_txEnable;  }
			set { m_txEnable = value; }
		}
		/// <remarks />
		[DataMember(Name="AddrLen", IsRequired=false, Order=4)]
		public uint AddrLen
		{
			get { return m_addrLen;  }
			set { m_addrLen = value; }
		}
		/// <remarks />
		[DataMember(Name="IfSubtype", IsRequired=false, Order=5)]
		public ManAddrIfSubtype IfSubtype
		{
			get { return m_ifSubtype;  }
			set { m_ifSubtype = value; }
		}
		/// <remarks />
		[DataMember(Name="IfId", IsRequired=false, Order=6)]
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
			// The data contract serializer creates the object without calling a constructor. This
			// resets every field before members are read, so members missing from the XML keep
			// these defaults.
			Initialize();
		}
		
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		private void Initialize()
		{
			m_addressSubtype = 0;
			m_manAddress = null;
			m_txEnable = false;
			m_addrLen = 0;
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
			get { return DataTypeIds.LldpManagementAddressTxPortType; }
		}

		/// <summary>
		/// The id used to identify the type in binary encodings.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.LldpManagementAddressTxPortType_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The id used to identify the type in XML documents.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.LldpManagementAddressTxPortType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using binary encoding.
		/// Might throws exceptions from the encoder.
		/// </summary>
		/// <param name="encoder">The encoder.</param>
		public virtual void Encode(IEncoder encoder)
		{
			// The binary form carries no field names, so the write order here must match the read
			// order in Decode exactly. This PushNamespace is paired with the PopNamespace after
			// the last field.
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32(
				"AddressSubtype", 
				AddressSubtype
			);

			// A null ManAddress is handed to the encoder unchanged. Nothing here turns it into an
			// empty string.
			encoder.WriteString(
				"ManAddress", 
				ManAddress,
				0u
			);

			encoder.WriteBoolean(
				"TxEnable", 
				TxEnable
			);

			encoder.WriteUInt32(
				"AddrLen", 
				AddrLen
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
			// Reads in exactly the order Encode writes. Reordering either side assigns every later
			// value to the wrong field.
			AddressSubtype = decoder.ReadUInt32("AddressSubtype");
			ManAddress = decoder.ReadString("ManAddress", 0u);
			TxEnable = decoder.ReadBoolean("TxEnable");
			AddrLen = decoder.ReadUInt32("AddrLen");
			// IfSubtype is written with WriteEnumerated, so it must be read back with
			// ReadEnumerated for the same enum type.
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
			// The same reference is equal without comparing fields. A null argument, or one that
			// is not this type or a subclass of it, returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			LldpManagementAddressTxPortType value = encodeable as LldpManagementAddressTxPortType;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order, and the first mismatch returns false.
			if (!TypeUtils.IsEqual(m_addressSubtype, value.m_addressSubtype)) return false;
			if (!TypeUtils.IsEqual(m_manAddress, value.m_manAddress)) return false;
			if (!TypeUtils.IsEqual(m_txEnable, value.m_txEnable)) return false;
			if (!TypeUtils.IsEqual(m_addrLen, value.m_addrLen)) return false;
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
			// MemberwiseClone copies every field, including the ManAddress reference. Each field
			// is then replaced by the result of TypeUtils.Clone, cast back to its type.
			LldpManagementAddressTxPortType clone = (LldpManagementAddressTxPortType)this.MemberwiseClone();
			
			clone.m_addressSubtype = (uint)TypeUtils.Clone(this.m_addressSubtype);
			clone.m_manAddress = (string)TypeUtils.Clone(this.m_manAddress);
			clone.m_txEnable = (bool)TypeUtils.Clone(this.m_txEnable);
			clone.m_addrLen = (uint)TypeUtils.Clone(this.m_addrLen);
			clone.m_ifSubtype = (ManAddrIfSubtype)TypeUtils.Clone(this.m_ifSubtype);
			clone.m_ifId = (uint)TypeUtils.Clone(this.m_ifId);
			return clone;
		}
		#endregion
	}

	#region LldpManagementAddressTxPortTypeCollection Class
	/// <summary>
	/// A collection of LldpManagementAddressTxPortType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfLldpManagementAddressTxPortType", Namespace = Namespaces.OpcUaXsd, ItemName="LldpManagementAddressTxPortType")]
	public class LldpManagementAddressTxPortTypeCollection : List<LldpManagementAddressTxPortType>, ICloneable
	{
		#region Public Members

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public LldpManagementAddressTxPortTypeCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public LldpManagementAddressTxPortTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy.</param>
		public LldpManagementAddressTxPortTypeCollection(IEnumerable<LldpManagementAddressTxPortType> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		/// <returns>The collection containing the values.</returns>
		public static implicit operator LldpManagementAddressTxPortTypeCollection(LldpManagementAddressTxPortType[] values)
		{
			// A null array converts to an empty collection, never to null.
			if (values != null)
			{
				return new LldpManagementAddressTxPortTypeCollection(values);
			}

			return new LldpManagementAddressTxPortTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		/// <returns>The array containing the values.</returns>
		public static explicit operator LldpManagementAddressTxPortType[](LldpManagementAddressTxPortTypeCollection values)
		{
			// A null collection converts to a null array. Converting null to a collection and back
			// therefore gives an empty array, not null.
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
			// Capacity is preset to Count so the loop adds without regrowing the list. Each
			// element goes through TypeUtils.Clone rather than being added directly.
			LldpManagementAddressTxPortTypeCollection clone = new LldpManagementAddressTxPortTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((LldpManagementAddressTxPortType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
