using System;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A list of log records.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public class LogRecordsDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		/// <summary>
		/// Never null after construction, deserialization or any assignment, because null is
		/// replaced by an empty collection.
		/// </summary>
		private LogRecordCollection m_logRecordArray;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public LogRecordsDataType()
		{
			Initialize();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="LogRecordArray", IsRequired=false, Order=1)]
		public LogRecordCollection LogRecordArray
		{
			get { return m_logRecordArray;  }
			
			set 
			{
				m_logRecordArray = value;
			
				// Encode calls LogRecordArray.ToArray() without a null check, so a null value is
				// stored as an empty collection.
				if (value == null)
				{
					m_logRecordArray = new LogRecordCollection();
				}
			}
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Initializes the object during deserialization.
		/// </summary>
		[OnDeserializing()]
		private void Initialize(StreamingContext context)
		{
			// The data contract serializer skips constructors. This gives the array its empty
			// default before members are read.
			Initialize();
		}
		
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		private void Initialize()
		{
			m_logRecordArray = new LogRecordCollection();
		}
		#endregion

		#region IEncodeable Members

		/// <summary>
		/// Gets the id used to identify the type when it is encoded (-1 if unsupported).
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.LogRecordsDataType; }
		}

		/// <summary>
		/// The id used to identify the type in binary encodings.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.LogRecordsDataType_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The id used to identify the type in XML documents.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.LogRecordsDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using binary encoding.
		/// Might throws exceptions from the encoder.
		/// </summary>
		/// <param name="encoder">The encoder.</param>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			// Because the collection is never null, an empty list is written as an empty array,
			// never as null.
			encoder.WriteEncodeableArray(
				"LogRecordArray", 
				LogRecordArray.ToArray(), 
				typeof(NormeTra.UaBase.LogRecord),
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
			// A null array from the decoder becomes an empty collection through the array
			// conversion and this setter, so null never survives a decode.
			LogRecordArray = (LogRecordCollection)(LogRecord[])decoder.ReadEncodeableArray("LogRecordArray", typeof(LogRecord), 0u);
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

			LogRecordsDataType value = encodeable as LogRecordsDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_logRecordArray, value.m_logRecordArray)) return false;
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
			LogRecordsDataType clone = (LogRecordsDataType)this.MemberwiseClone();
			
			// The collection reference copied by MemberwiseClone is replaced with the
			// TypeUtils.Clone result.
			clone.m_logRecordArray = (LogRecordCollection)TypeUtils.Clone(this.m_logRecordArray);
			return clone;
		}
		#endregion
	}
}
