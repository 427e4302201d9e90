using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A log record with optional fields.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public class LogRecord : IEncodeable, ICloneable
	{
		#region Private Fields
		/// <summary>
		/// m_encodingMask holds one bit per optional field, as defined in LogRecordSet. Time,
		/// Severity and Message have no bit and are always encoded.
		/// </summary>
		private uint m_encodingMask;
		private DateTime m_time;
		private ushort m_severity;
		private NodeId m_eventType;
		private NodeId m_sourceNode;
		private string m_sourceName;
		private LocalizedText m_message;
		private TraceContextDataType m_traceContext;
		private NameValuePairCollection m_additionalData;
		#endregion

		#region Private Enums
		/// <summary>
		/// Each member is a distinct bit, so they can be combined. For example, with SourceNode and
		/// SourceName set the mask is 0x2 | 0x4 = 0x6. These values are written into the encoded
		/// mask, so changing them changes the encoded form.
		/// </summary>
		[Flags]
		private enum LogRecordSet
		{
			EventType = 0x1,
			SourceNode = 0x2,
			SourceName = 0x4,
			TraceContext = 0x8,
			AdditionalData = 0x10,
		}
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public LogRecord()
		{
			Initialize();
		}
		#endregion
		
		#region Public Properties
		/// <remarks />
		[DataMember(Name="EncodingMask", IsRequired=false, Order=1)]
		private uint EncodingMask
		{
			// This property is private but carries DataMember, so the data contract serializer
			// still writes and reads it, at Order 1 before the optional members.
			get { return m_encodingMask;  }
			set { m_encodingMask = value; }
		}
		/// <remarks />
		[DataMember(Name="Time", IsRequired=false, Order=2)]
		public DateTime Time
		{
			get { return m_time;  }
			set { m_time = value; }
		}
		/// <remarks />
		[DataMember(Name="Severity", IsRequired=false, Order=3)]
		public ushort Severity
		{
			get { return m_severity;  }
			set { m_severity = value; }
		}
		/// <remarks />
		[DataMember(Name="EventType", IsRequired=false, Order=4)]
		public NodeId EventType
		{
			get { return m_eventType;  }
			
			set 
			{
				m_eventType = value;
				// Any assignment marks the field present, even a null value. Only UnsetEventType
				// clears the bit.
				m_encodingMask |= (uint)LogRecordSet.EventType;
			}
		}
		/// <remarks />
		[DataMember(Name="SourceNode", IsRequired=false, Order=5)]
		public NodeId SourceNode
		{
			get { return m_sourceNode;  }
			
			set 
			{
				m_sourceNode = value;
				// As with EventType, any assignment, including null, sets the SourceNode bit.
				m_encodingMask |= (uint)LogRecordSet.SourceNode;
			}
		}
		/// <remarks />
		[DataMember(Name="SourceName", IsRequired=false, Order=6)]
		public string SourceName
		{
			get { return m_sourceName;  }
			
			set 
			{
				m_sourceName = value;
				// Any assignment, null included, sets the SourceName bit.
				m_encodingMask |= (uint)LogRecordSet.SourceName;
			}
		}
		/// <remarks />
		[DataMember(Name="Message", IsRequired=false, Order=7)]
		public LocalizedText Message
		{
			get { return m_message;  }
			set { m_message = value; }
		}
		/// <remarks />
		[DataMember(Name="TraceContext", IsRequired=false, Order=8)]
		public TraceContextDataType TraceContext
		{
			get { return m_traceContext;  }
			
			set 
			{
				m_traceContext = value;
				// Any assignment sets the TraceContext bit, so Encode still writes a null value.
				m_encodingMask |= (uint)LogRecordSet.TraceContext;
			}
		}
		/// <remarks />
		[DataMember(Name="AdditionalData", IsRequired=false, Order=9)]
		public NameValuePairCollection AdditionalData
		{
			get { return m_additionalData;  }
			
			set 
			{
				m_additionalData = value;
			
				// Null is replaced by an empty collection because Encode calls
				// AdditionalData.ToArray() whenever this bit is set.
				if (value == null)
				{
					m_additionalData = new NameValuePairCollection();
				}

				m_encodingMask |= (uint)LogRecordSet.AdditionalData;
			}
		}
		#endregion

		#region Optional Field Members

		/// <summary>
		/// Returns true if the EventType field is set.
		/// </summary>
		public bool IsEventTypeSet()
		{
			return (m_encodingMask & (uint)LogRecordSet.EventType) != 0;
		}

		/// <summary>
		/// Clears the EventType field.
		/// </summary>
		public void UnsetEventType()
		{
			m_encodingMask &= ~(uint)LogRecordSet.EventType;
			// Bit and value are cleared together because IsEqual compares both the mask and the
			// field.
			m_eventType = null;
		}

		/// <summary>
		/// Returns true if the SourceNode field is set.
		/// </summary>
		public bool IsSourceNodeSet()
		{
			return (m_encodingMask & (uint)LogRecordSet.SourceNode) != 0;
		}

		/// <summary>
		/// Clears the SourceNode field.
		/// </summary>
		public void UnsetSourceNode()
		{
			m_encodingMask &= ~(uint)LogRecordSet.SourceNode;
			m_sourceNode = null;
		}

		/// <summary>
		/// Returns true if the SourceName field is set.
		/// </summary>
		public bool IsSourceNameSet()
		{
			return (m_encodingMask & (uint)LogRecordSet.SourceName) != 0;
		}

		/// <summary>
		/// Clears the SourceName field.
		/// </summary>
		public void UnsetSourceName()
		{
			m_encodingMask &= ~(uint)LogRecordSet.SourceName;
			m_sourceName = null;
		}

		/// <summary>
		/// Returns true if the TraceContext field is set.
		/// </summary>
		public bool IsTraceContextSet()
		{
			return (m_encodingMask & (uint)LogRecordSet.TraceContext) != 0;
		}

		/// <summary>
		/// Clears the TraceContext field.
		/// </summary>
		public void UnsetTraceContext()
		{
			m_encodingMask &= ~(uint)LogRecordSet.TraceContext;
			m_traceContext = null;
		}

		/// <summary>
		/// Returns true if the AdditionalData field is set.
		/// </summary>
		public bool IsAdditionalDataSet()
		{
			return (m_encodingMask & (uint)LogRecordSet.AdditionalData) != 0;
		}

		/// <summary>
		/// Clears the AdditionalData field.
		/// </summary>
		public void UnsetAdditionalData()
		{
			m_encodingMask &= ~(uint)LogRecordSet.AdditionalData;
			// Cleared to null, not to an empty collection. Encode does not touch it while the bit
			// is off.
			m_additionalData = null;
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
			// All optional bits start cleared, so a new record encodes only Time, Severity and
			// Message.
			m_encodingMask = 0;
			m_time = DateTime.MinValue;
			m_severity = 0;
			m_eventType = null;
			m_sourceNode = null;
			m_sourceName = null;
			m_message = null;
			m_traceContext = null;
			m_additionalData = null;
		}
		#endregion

		#region IEncodeable Members

		/// <summary>
		/// Gets the id used to identify the type when it is encoded (-1 if unsupported).
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.LogRecord; }
		}

		/// <summary>
		/// The id used to identify the type in binary encodings.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.LogRecord_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The id used to identify the type in XML documents.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.LogRecord_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object using binary encoding.
		/// Might throws exceptions from the encoder.
		/// </summary>
		/// <param name="encoder">The encoder.</param>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			// The mask goes first so the reader knows which optional fields follow. Every write
			// below must stay in the same order as the reads in Decode.
			encoder.WriteEncodingMask(m_encodingMask);

			encoder.WriteDateTime(
				"Time", 
				Time
			);

			encoder.WriteUInt16(
				"Severity", 
				Severity
			);

			// An optional field is written only when its bit is set. A cleared bit means the field
			// is left out entirely, not written as null.
			if (IsEventTypeSet()) 
			{
				encoder.WriteNodeId(
					"EventType", 
					EventType
				);
			}

			if (IsSourceNodeSet()) 
			{
				encoder.WriteNodeId(
					"SourceNode", 
					SourceNode
				);
			}

			if (IsSourceNameSet()) 
			{
				encoder.WriteString(
					"SourceName", 
					SourceName,
					0u
				);
			}

			encoder.WriteLocalizedText(
				"Message", 
				Message,
				0u
			);

			if (IsTraceContextSet()) 
			{
				encoder.WriteEncodeable(
					"TraceContext", 
					TraceContext, 
					typeof(NormeTra.UaBase.TraceContextDataType)
				);
			}

			if (IsAdditionalDataSet()) 
			{
				encoder.WriteEncodeableArray(
					"AdditionalData", 
					AdditionalData.ToArray(), 
					typeof(NormeTra.UaBase.NameValuePair),
					0u
				);
			}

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
			// When the decoder supplies no mask, CalcEncodingMask rebuilds it from the field names
			// present in the input.
			m_encodingMask = decoder.ReadEncodingMask() ?? CalcEncodingMask(decoder);

			Time = decoder.ReadDateTime("Time");
			Severity = decoder.ReadUInt16("Severity");

			// Values are assigned through the setters, which OR in bits already present in the
			// mask, so these reads leave the mask unchanged.
			if (IsEventTypeSet())
			{
				EventType = decoder.ReadNodeId("EventType");
			}

			if (IsSourceNodeSet())
			{
				SourceNode = decoder.ReadNodeId("SourceNode");
			}

			if (IsSourceNameSet())
			{
				SourceName = decoder.ReadString("SourceName", 0u);
			}

			Message = decoder.ReadLocalizedText("Message", 0u);

			if (IsTraceContextSet())
			{
				TraceContext = (TraceContextDataType)decoder.ReadEncodeable("TraceContext", typeof(TraceContextDataType));
			}

			if (IsAdditionalDataSet())
			{
				// The decoded array is converted to a collection, and a null array becomes an
				// empty collection.
				AdditionalData = (NameValuePairCollection)(NameValuePair[])decoder.ReadEncodeableArray("AdditionalData", typeof(NameValuePair), 0u);
			}

			decoder.PopNamespace();
		}

		/// <summary>
		/// Computes the encoding mask based on which optional fields are present.
		/// </summary>
		/// <param name="decoder">The decoder.</param>
		/// <returns>The encoding mask.</returns>
		protected virtual uint CalcEncodingMask(IDecoder decoder)
		{
			// For example, input containing SourceName and AdditionalData gives 0x4 | 0x10 = 0x14.
			// Fields that have no bit are not checked here.
			uint mask = 0;

			if (decoder.HasField("EventType"))
			{
				mask |= (uint)LogRecordSet.EventType;
			}

			if (decoder.HasField("SourceNode"))
			{
				mask |= (uint)LogRecordSet.SourceNode;
			}

			if (decoder.HasField("SourceName"))
			{
				mask |= (uint)LogRecordSet.SourceName;
			}

			if (decoder.HasField("TraceContext"))
			{
				mask |= (uint)LogRecordSet.TraceContext;
			}

			if (decoder.HasField("AdditionalData"))
			{
				mask |= (uint)LogRecordSet.AdditionalData;
			}

			return mask;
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
			if (Object. ReferenceEquals(this, encodeable))
			{
				return true;
			}

			LogRecord value = encodeable as LogRecord;

			if (value == null)
			{
				return false;
			}
	
			// Masks are compared first, so a field set to null is not equal to the same field
			// unset.
			if (m_encodingMask != value.m_encodingMask) return false;

			if (!TypeUtils.IsEqual(m_time, value.m_time)) return false;
			if (!TypeUtils.IsEqual(m_severity, value.m_severity)) return false;

			if (!TypeUtils.IsEqual(m_eventType, value.m_eventType)) return false;
			if (!TypeUtils.IsEqual(m_sourceNode, value.m_sourceNode)) return false;
			if (!TypeUtils.IsEqual(m_sourceName, value.m_sourceName)) return false;
			if (!TypeUtils.IsEqual(m_message, value.m_message)) return false;
			if (!TypeUtils.IsEqual(m_traceContext, value.m_traceContext)) return false;
			if (!TypeUtils.IsEqual(m_additionalData, value.m_additionalData)) return false;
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
			LogRecord clone = (LogRecord)this.MemberwiseClone();
			
			// The mask is a plain uint and is copied as is. The reference fields below are
			// replaced by TypeUtils.Clone results.
			clone.m_encodingMask = this.m_encodingMask;
			clone.m_time = (DateTime)TypeUtils.Clone(this.m_time);
			clone.m_severity = (ushort)TypeUtils.Clone(this.m_severity);
			clone.m_eventType = (NodeId)TypeUtils.Clone(this.m_eventType);
			clone.m_sourceNode = (NodeId)TypeUtils.Clone(this.m_sourceNode);
			clone.m_sourceName = (string)TypeUtils.Clone(this.m_sourceName);
			clone.m_message = (LocalizedText)TypeUtils.Clone(this.m_message);
			clone.m_traceContext = (TraceContextDataType)TypeUtils.Clone(this.m_traceContext);
			clone.m_additionalData = (NameValuePairCollection)TypeUtils.Clone(this.m_additionalData);
			return clone;
		}
		#endregion
	}

	#region LogRecordCollection Class
	/// <summary>
	/// A collection of LogRecord objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfLogRecord", Namespace = Namespaces.OpcUaXsd, ItemName="LogRecord")]
	public class LogRecordCollection : List<LogRecord>, ICloneable
	{
		#region Public Members

		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public LogRecordCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		/// <param name="capacity">The capacity.</param>
		public LogRecordCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		/// <param name="collection">The collection to copy.</param>
		public LogRecordCollection(IEnumerable<LogRecord> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		/// <param name="values">The array to convert.</param>
		/// <returns>The collection containing the values.</returns>
		public static implicit operator LogRecordCollection(LogRecord[] values)
		{
			// A null array converts to an empty collection.
			if (values != null)
			{
				return new LogRecordCollection(values);
			}

			return new LogRecordCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		/// <param name="values">The collection to convert.</param>
		/// <returns>The array containing the values.</returns>
		public static explicit operator LogRecord[](LogRecordCollection values)
		{
			// A null collection converts to a null array.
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
			// Presized to Count. Each record passes through TypeUtils.Clone.
			LogRecordCollection clone = new LogRecordCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((LogRecord)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
