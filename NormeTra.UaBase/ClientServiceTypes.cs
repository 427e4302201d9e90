// Generated structures of the OPC UA services that only the client (NormeTra.UaClient) uses,
// written from their callers in NormeTra.UaClient after the template of the SDK's generated structures.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The view to browse.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ViewDescription : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_viewId;
		private DateTime m_timestamp;
		private uint m_viewVersion;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ViewDescription()
		{
			Initialize();
		}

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
			m_viewId = null;
			m_timestamp = default(DateTime);
			m_viewVersion = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ViewId", IsRequired=false, Order=1)]
		public NodeId ViewId
		{
			get { return m_viewId;  }
			set { m_viewId = value; }
		}
		/// <remarks />
		[DataMember(Name="Timestamp", IsRequired=false, Order=2)]
		public DateTime Timestamp
		{
			get { return m_timestamp;  }
			set { m_timestamp = value; }
		}
		/// <remarks />
		[DataMember(Name="ViewVersion", IsRequired=false, Order=3)]
		public uint ViewVersion
		{
			get { return m_viewVersion;  }
			set { m_viewVersion = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ViewDescription; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ViewDescription_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ViewDescription_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("ViewId", ViewId);
			encoder.WriteDateTime("Timestamp", Timestamp);
			encoder.WriteUInt32("ViewVersion", ViewVersion);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ViewId = decoder.ReadNodeId("ViewId");
			Timestamp = decoder.ReadDateTime("Timestamp");
			ViewVersion = decoder.ReadUInt32("ViewVersion");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ViewDescription value = encodeable as ViewDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_viewId, value.m_viewId)) return false;
			if (!TypeUtils.IsEqual(m_timestamp, value.m_timestamp)) return false;
			if (!TypeUtils.IsEqual(m_viewVersion, value.m_viewVersion)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ViewDescription clone = (ViewDescription)this.MemberwiseClone();

			clone.m_viewId = (NodeId)TypeUtils.Clone(this.m_viewId);
			clone.m_timestamp = (DateTime)TypeUtils.Clone(this.m_timestamp);
			clone.m_viewVersion = (uint)TypeUtils.Clone(this.m_viewVersion);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A request to browse the references from a node.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowseDescription : IEncodeable, ICloneable
	{
		/// <summary>
		/// Data the caller keeps with the operation (not encoded).
		/// </summary>
		public object UserData { get; set; }
		#region Private Fields
		private NodeId m_nodeId;
		private BrowseDirection m_browseDirection;
		private NodeId m_referenceTypeId;
		private bool m_includeSubtypes;
		private uint m_nodeClassMask;
		private uint m_resultMask;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseDescription()
		{
			Initialize();
		}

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
			m_nodeId = null;
			m_browseDirection = default(BrowseDirection);
			m_referenceTypeId = null;
			m_includeSubtypes = default(bool);
			m_nodeClassMask = default(uint);
			m_resultMask = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=1)]
		public NodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="BrowseDirection", IsRequired=false, Order=2)]
		public BrowseDirection BrowseDirection
		{
			get { return m_browseDirection;  }
			set { m_browseDirection = value; }
		}
		/// <remarks />
		[DataMember(Name="ReferenceTypeId", IsRequired=false, Order=3)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId;  }
			set { m_referenceTypeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IncludeSubtypes", IsRequired=false, Order=4)]
		public bool IncludeSubtypes
		{
			get { return m_includeSubtypes;  }
			set { m_includeSubtypes = value; }
		}
		/// <remarks />
		[DataMember(Name="NodeClassMask", IsRequired=false, Order=5)]
		public uint NodeClassMask
		{
			get { return m_nodeClassMask;  }
			set { m_nodeClassMask = value; }
		}
		/// <remarks />
		[DataMember(Name="ResultMask", IsRequired=false, Order=6)]
		public uint ResultMask
		{
			get { return m_resultMask;  }
			set { m_resultMask = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowseDescription; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowseDescription_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowseDescription_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteEnumerated("BrowseDirection", BrowseDirection);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IncludeSubtypes", IncludeSubtypes);
			encoder.WriteUInt32("NodeClassMask", NodeClassMask);
			encoder.WriteUInt32("ResultMask", ResultMask);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NodeId = decoder.ReadNodeId("NodeId");
			BrowseDirection = (BrowseDirection)decoder.ReadEnumerated("BrowseDirection", typeof(BrowseDirection));
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IncludeSubtypes = decoder.ReadBoolean("IncludeSubtypes");
			NodeClassMask = decoder.ReadUInt32("NodeClassMask");
			ResultMask = decoder.ReadUInt32("ResultMask");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowseDescription value = encodeable as BrowseDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_browseDirection, value.m_browseDirection)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_includeSubtypes, value.m_includeSubtypes)) return false;
			if (!TypeUtils.IsEqual(m_nodeClassMask, value.m_nodeClassMask)) return false;
			if (!TypeUtils.IsEqual(m_resultMask, value.m_resultMask)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowseDescription clone = (BrowseDescription)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(this.m_nodeId);
			clone.m_browseDirection = (BrowseDirection)TypeUtils.Clone(this.m_browseDirection);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(this.m_referenceTypeId);
			clone.m_includeSubtypes = (bool)TypeUtils.Clone(this.m_includeSubtypes);
			clone.m_nodeClassMask = (uint)TypeUtils.Clone(this.m_nodeClassMask);
			clone.m_resultMask = (uint)TypeUtils.Clone(this.m_resultMask);
			return clone;
		}
		#endregion
	}

	#region BrowseDescriptionCollection Class
	/// <summary>
	/// A collection of BrowseDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowseDescription", Namespace = Namespaces.OpcUaXsd, ItemName="BrowseDescription")]
	public class BrowseDescriptionCollection : List<BrowseDescription>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public BrowseDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public BrowseDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowseDescriptionCollection(IEnumerable<BrowseDescription> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowseDescriptionCollection(BrowseDescription[] values)
		{
			if (values != null)
			{
				return new BrowseDescriptionCollection(values);
			}

			return new BrowseDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowseDescription[](BrowseDescriptionCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			BrowseDescriptionCollection clone = new BrowseDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowseDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The description of a reference.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReferenceDescription : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_referenceTypeId;
		private bool m_isForward;
		private ExpandedNodeId m_nodeId;
		private QualifiedName m_browseName;
		private LocalizedText m_displayName;
		private NodeClass m_nodeClass;
		private ExpandedNodeId m_typeDefinition;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReferenceDescription()
		{
			Initialize();
		}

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
			m_referenceTypeId = null;
			m_isForward = default(bool);
			m_nodeId = null;
			m_browseName = null;
			m_displayName = null;
			m_nodeClass = default(NodeClass);
			m_typeDefinition = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ReferenceTypeId", IsRequired=false, Order=1)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId;  }
			set { m_referenceTypeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IsForward", IsRequired=false, Order=2)]
		public bool IsForward
		{
			get { return m_isForward;  }
			set { m_isForward = value; }
		}
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=3)]
		public ExpandedNodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="BrowseName", IsRequired=false, Order=4)]
		public QualifiedName BrowseName
		{
			get { return m_browseName;  }
			set { m_browseName = value; }
		}
		/// <remarks />
		[DataMember(Name="DisplayName", IsRequired=false, Order=5)]
		public LocalizedText DisplayName
		{
			get { return m_displayName;  }
			set { m_displayName = value; }
		}
		/// <remarks />
		[DataMember(Name="NodeClass", IsRequired=false, Order=6)]
		public NodeClass NodeClass
		{
			get { return m_nodeClass;  }
			set { m_nodeClass = value; }
		}
		/// <remarks />
		[DataMember(Name="TypeDefinition", IsRequired=false, Order=7)]
		public ExpandedNodeId TypeDefinition
		{
			get { return m_typeDefinition;  }
			set { m_typeDefinition = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReferenceDescription; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReferenceDescription_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReferenceDescription_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IsForward", IsForward);
			encoder.WriteExpandedNodeId("NodeId", NodeId);
			encoder.WriteQualifiedName("BrowseName", BrowseName);
			encoder.WriteLocalizedText("DisplayName", DisplayName);
			encoder.WriteEnumerated("NodeClass", NodeClass);
			encoder.WriteExpandedNodeId("TypeDefinition", TypeDefinition);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsForward = decoder.ReadBoolean("IsForward");
			NodeId = decoder.ReadExpandedNodeId("NodeId");
			BrowseName = decoder.ReadQualifiedName("BrowseName");
			DisplayName = decoder.ReadLocalizedText("DisplayName");
			NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
			TypeDefinition = decoder.ReadExpandedNodeId("TypeDefinition");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReferenceDescription value = encodeable as ReferenceDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isForward, value.m_isForward)) return false;
			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_browseName, value.m_browseName)) return false;
			if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
			if (!TypeUtils.IsEqual(m_nodeClass, value.m_nodeClass)) return false;
			if (!TypeUtils.IsEqual(m_typeDefinition, value.m_typeDefinition)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReferenceDescription clone = (ReferenceDescription)this.MemberwiseClone();

			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(this.m_referenceTypeId);
			clone.m_isForward = (bool)TypeUtils.Clone(this.m_isForward);
			clone.m_nodeId = (ExpandedNodeId)TypeUtils.Clone(this.m_nodeId);
			clone.m_browseName = (QualifiedName)TypeUtils.Clone(this.m_browseName);
			clone.m_displayName = (LocalizedText)TypeUtils.Clone(this.m_displayName);
			clone.m_nodeClass = (NodeClass)TypeUtils.Clone(this.m_nodeClass);
			clone.m_typeDefinition = (ExpandedNodeId)TypeUtils.Clone(this.m_typeDefinition);
			return clone;
		}
		#endregion
	}

	#region ReferenceDescriptionCollection Class
	/// <summary>
	/// A collection of ReferenceDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfReferenceDescription", Namespace = Namespaces.OpcUaXsd, ItemName="ReferenceDescription")]
	public class ReferenceDescriptionCollection : List<ReferenceDescription>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ReferenceDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ReferenceDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ReferenceDescriptionCollection(IEnumerable<ReferenceDescription> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ReferenceDescriptionCollection(ReferenceDescription[] values)
		{
			if (values != null)
			{
				return new ReferenceDescriptionCollection(values);
			}

			return new ReferenceDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ReferenceDescription[](ReferenceDescriptionCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ReferenceDescriptionCollection clone = new ReferenceDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ReferenceDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of a browse operation.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowseResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private byte[] m_continuationPoint;
		private ReferenceDescriptionCollection m_references;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_continuationPoint = null;
			m_references = new ReferenceDescriptionCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="ContinuationPoint", IsRequired=false, Order=2)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint;  }
			set { m_continuationPoint = value; }
		}
		/// <remarks />
		[DataMember(Name="References", IsRequired=false, Order=3)]
		public ReferenceDescriptionCollection References
		{
			get { return m_references;  }
			set { m_references = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowseResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowseResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowseResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
			encoder.WriteEncodeableArray("References", References?.ToArray(), typeof(ReferenceDescription));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
			References = (ReferenceDescriptionCollection)(ReferenceDescription[])decoder.ReadEncodeableArray("References", typeof(ReferenceDescription));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowseResult value = encodeable as BrowseResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;
			if (!TypeUtils.IsEqual(m_references, value.m_references)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowseResult clone = (BrowseResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(this.m_continuationPoint);
			clone.m_references = (ReferenceDescriptionCollection)TypeUtils.Clone(this.m_references);
			return clone;
		}
		#endregion
	}

	#region BrowseResultCollection Class
	/// <summary>
	/// A collection of BrowseResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowseResult", Namespace = Namespaces.OpcUaXsd, ItemName="BrowseResult")]
	public class BrowseResultCollection : List<BrowseResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public BrowseResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public BrowseResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowseResultCollection(IEnumerable<BrowseResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowseResultCollection(BrowseResult[] values)
		{
			if (values != null)
			{
				return new BrowseResultCollection(values);
			}

			return new BrowseResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowseResult[](BrowseResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			BrowseResultCollection clone = new BrowseResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowseResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// An element in a relative path.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class RelativePathElement : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_referenceTypeId;
		private bool m_isInverse;
		private bool m_includeSubtypes;
		private QualifiedName m_targetName;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RelativePathElement()
		{
			Initialize();
		}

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
			m_referenceTypeId = null;
			m_isInverse = default(bool);
			m_includeSubtypes = default(bool);
			m_targetName = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ReferenceTypeId", IsRequired=false, Order=1)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId;  }
			set { m_referenceTypeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IsInverse", IsRequired=false, Order=2)]
		public bool IsInverse
		{
			get { return m_isInverse;  }
			set { m_isInverse = value; }
		}
		/// <remarks />
		[DataMember(Name="IncludeSubtypes", IsRequired=false, Order=3)]
		public bool IncludeSubtypes
		{
			get { return m_includeSubtypes;  }
			set { m_includeSubtypes = value; }
		}
		/// <remarks />
		[DataMember(Name="TargetName", IsRequired=false, Order=4)]
		public QualifiedName TargetName
		{
			get { return m_targetName;  }
			set { m_targetName = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.RelativePathElement; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.RelativePathElement_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.RelativePathElement_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IsInverse", IsInverse);
			encoder.WriteBoolean("IncludeSubtypes", IncludeSubtypes);
			encoder.WriteQualifiedName("TargetName", TargetName);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsInverse = decoder.ReadBoolean("IsInverse");
			IncludeSubtypes = decoder.ReadBoolean("IncludeSubtypes");
			TargetName = decoder.ReadQualifiedName("TargetName");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			RelativePathElement value = encodeable as RelativePathElement;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isInverse, value.m_isInverse)) return false;
			if (!TypeUtils.IsEqual(m_includeSubtypes, value.m_includeSubtypes)) return false;
			if (!TypeUtils.IsEqual(m_targetName, value.m_targetName)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RelativePathElement clone = (RelativePathElement)this.MemberwiseClone();

			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(this.m_referenceTypeId);
			clone.m_isInverse = (bool)TypeUtils.Clone(this.m_isInverse);
			clone.m_includeSubtypes = (bool)TypeUtils.Clone(this.m_includeSubtypes);
			clone.m_targetName = (QualifiedName)TypeUtils.Clone(this.m_targetName);
			return clone;
		}
		#endregion
	}

	#region RelativePathElementCollection Class
	/// <summary>
	/// A collection of RelativePathElement objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfRelativePathElement", Namespace = Namespaces.OpcUaXsd, ItemName="RelativePathElement")]
	public class RelativePathElementCollection : List<RelativePathElement>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public RelativePathElementCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public RelativePathElementCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public RelativePathElementCollection(IEnumerable<RelativePathElement> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator RelativePathElementCollection(RelativePathElement[] values)
		{
			if (values != null)
			{
				return new RelativePathElementCollection(values);
			}

			return new RelativePathElementCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator RelativePathElement[](RelativePathElementCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			RelativePathElementCollection clone = new RelativePathElementCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((RelativePathElement)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A relative path constructed from reference types and browse names.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class RelativePath : IEncodeable, ICloneable
	{
		#region Private Fields
		private RelativePathElementCollection m_elements;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RelativePath()
		{
			Initialize();
		}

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
			m_elements = new RelativePathElementCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Elements", IsRequired=false, Order=1)]
		public RelativePathElementCollection Elements
		{
			get { return m_elements;  }
			set { m_elements = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.RelativePath; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.RelativePath_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.RelativePath_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("Elements", Elements?.ToArray(), typeof(RelativePathElement));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Elements = (RelativePathElementCollection)(RelativePathElement[])decoder.ReadEncodeableArray("Elements", typeof(RelativePathElement));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			RelativePath value = encodeable as RelativePath;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_elements, value.m_elements)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RelativePath clone = (RelativePath)this.MemberwiseClone();

			clone.m_elements = (RelativePathElementCollection)TypeUtils.Clone(this.m_elements);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A request to translate a path into a node id.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowsePath : IEncodeable, ICloneable
	{
		/// <summary>
		/// Data the caller keeps with the operation (not encoded).
		/// </summary>
		public object UserData { get; set; }
		#region Private Fields
		private NodeId m_startingNode;
		private RelativePath m_relativePath;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowsePath()
		{
			Initialize();
		}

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
			m_startingNode = null;
			m_relativePath = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StartingNode", IsRequired=false, Order=1)]
		public NodeId StartingNode
		{
			get { return m_startingNode;  }
			set { m_startingNode = value; }
		}
		/// <remarks />
		[DataMember(Name="RelativePath", IsRequired=false, Order=2)]
		public RelativePath RelativePath
		{
			get { return m_relativePath;  }
			set { m_relativePath = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowsePath; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowsePath_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowsePath_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("StartingNode", StartingNode);
			encoder.WriteEncodeable("RelativePath", RelativePath, typeof(RelativePath));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StartingNode = decoder.ReadNodeId("StartingNode");
			RelativePath = (RelativePath)decoder.ReadEncodeable("RelativePath", typeof(RelativePath));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowsePath value = encodeable as BrowsePath;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_startingNode, value.m_startingNode)) return false;
			if (!TypeUtils.IsEqual(m_relativePath, value.m_relativePath)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowsePath clone = (BrowsePath)this.MemberwiseClone();

			clone.m_startingNode = (NodeId)TypeUtils.Clone(this.m_startingNode);
			clone.m_relativePath = (RelativePath)TypeUtils.Clone(this.m_relativePath);
			return clone;
		}
		#endregion
	}

	#region BrowsePathCollection Class
	/// <summary>
	/// A collection of BrowsePath objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowsePath", Namespace = Namespaces.OpcUaXsd, ItemName="BrowsePath")]
	public class BrowsePathCollection : List<BrowsePath>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public BrowsePathCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public BrowsePathCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowsePathCollection(IEnumerable<BrowsePath> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowsePathCollection(BrowsePath[] values)
		{
			if (values != null)
			{
				return new BrowsePathCollection(values);
			}

			return new BrowsePathCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowsePath[](BrowsePathCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			BrowsePathCollection clone = new BrowsePathCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowsePath)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The target of the translated path.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowsePathTarget : IEncodeable, ICloneable
	{
		#region Private Fields
		private ExpandedNodeId m_targetId;
		private uint m_remainingPathIndex;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowsePathTarget()
		{
			Initialize();
		}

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
			m_targetId = null;
			m_remainingPathIndex = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="TargetId", IsRequired=false, Order=1)]
		public ExpandedNodeId TargetId
		{
			get { return m_targetId;  }
			set { m_targetId = value; }
		}
		/// <remarks />
		[DataMember(Name="RemainingPathIndex", IsRequired=false, Order=2)]
		public uint RemainingPathIndex
		{
			get { return m_remainingPathIndex;  }
			set { m_remainingPathIndex = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowsePathTarget; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowsePathTarget_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowsePathTarget_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteExpandedNodeId("TargetId", TargetId);
			encoder.WriteUInt32("RemainingPathIndex", RemainingPathIndex);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			TargetId = decoder.ReadExpandedNodeId("TargetId");
			RemainingPathIndex = decoder.ReadUInt32("RemainingPathIndex");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowsePathTarget value = encodeable as BrowsePathTarget;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_targetId, value.m_targetId)) return false;
			if (!TypeUtils.IsEqual(m_remainingPathIndex, value.m_remainingPathIndex)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowsePathTarget clone = (BrowsePathTarget)this.MemberwiseClone();

			clone.m_targetId = (ExpandedNodeId)TypeUtils.Clone(this.m_targetId);
			clone.m_remainingPathIndex = (uint)TypeUtils.Clone(this.m_remainingPathIndex);
			return clone;
		}
		#endregion
	}

	#region BrowsePathTargetCollection Class
	/// <summary>
	/// A collection of BrowsePathTarget objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowsePathTarget", Namespace = Namespaces.OpcUaXsd, ItemName="BrowsePathTarget")]
	public class BrowsePathTargetCollection : List<BrowsePathTarget>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public BrowsePathTargetCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public BrowsePathTargetCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowsePathTargetCollection(IEnumerable<BrowsePathTarget> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowsePathTargetCollection(BrowsePathTarget[] values)
		{
			if (values != null)
			{
				return new BrowsePathTargetCollection(values);
			}

			return new BrowsePathTargetCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowsePathTarget[](BrowsePathTargetCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			BrowsePathTargetCollection clone = new BrowsePathTargetCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowsePathTarget)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of a translate operation.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowsePathResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private BrowsePathTargetCollection m_targets;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowsePathResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_targets = new BrowsePathTargetCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="Targets", IsRequired=false, Order=2)]
		public BrowsePathTargetCollection Targets
		{
			get { return m_targets;  }
			set { m_targets = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowsePathResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowsePathResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowsePathResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteEncodeableArray("Targets", Targets?.ToArray(), typeof(BrowsePathTarget));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			Targets = (BrowsePathTargetCollection)(BrowsePathTarget[])decoder.ReadEncodeableArray("Targets", typeof(BrowsePathTarget));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowsePathResult value = encodeable as BrowsePathResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_targets, value.m_targets)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowsePathResult clone = (BrowsePathResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_targets = (BrowsePathTargetCollection)TypeUtils.Clone(this.m_targets);
			return clone;
		}
		#endregion
	}

	#region BrowsePathResultCollection Class
	/// <summary>
	/// A collection of BrowsePathResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowsePathResult", Namespace = Namespaces.OpcUaXsd, ItemName="BrowsePathResult")]
	public class BrowsePathResultCollection : List<BrowsePathResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public BrowsePathResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public BrowsePathResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowsePathResultCollection(IEnumerable<BrowsePathResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowsePathResultCollection(BrowsePathResult[] values)
		{
			if (values != null)
			{
				return new BrowsePathResultCollection(values);
			}

			return new BrowsePathResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowsePathResult[](BrowsePathResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			BrowsePathResultCollection clone = new BrowsePathResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowsePathResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A description of the data to return for a query.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class QueryDataDescription : IEncodeable, ICloneable
	{
		#region Private Fields
		private RelativePath m_relativePath;
		private uint m_attributeId;
		private string m_indexRange;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryDataDescription()
		{
			Initialize();
		}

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
			m_relativePath = null;
			m_attributeId = default(uint);
			m_indexRange = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RelativePath", IsRequired=false, Order=1)]
		public RelativePath RelativePath
		{
			get { return m_relativePath;  }
			set { m_relativePath = value; }
		}
		/// <remarks />
		[DataMember(Name="AttributeId", IsRequired=false, Order=2)]
		public uint AttributeId
		{
			get { return m_attributeId;  }
			set { m_attributeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IndexRange", IsRequired=false, Order=3)]
		public string IndexRange
		{
			get { return m_indexRange;  }
			set { m_indexRange = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.QueryDataDescription; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.QueryDataDescription_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.QueryDataDescription_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RelativePath", RelativePath, typeof(RelativePath));
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RelativePath = (RelativePath)decoder.ReadEncodeable("RelativePath", typeof(RelativePath));
			AttributeId = decoder.ReadUInt32("AttributeId");
			IndexRange = decoder.ReadString("IndexRange");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			QueryDataDescription value = encodeable as QueryDataDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_relativePath, value.m_relativePath)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryDataDescription clone = (QueryDataDescription)this.MemberwiseClone();

			clone.m_relativePath = (RelativePath)TypeUtils.Clone(this.m_relativePath);
			clone.m_attributeId = (uint)TypeUtils.Clone(this.m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(this.m_indexRange);
			return clone;
		}
		#endregion
	}

	#region QueryDataDescriptionCollection Class
	/// <summary>
	/// A collection of QueryDataDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfQueryDataDescription", Namespace = Namespaces.OpcUaXsd, ItemName="QueryDataDescription")]
	public class QueryDataDescriptionCollection : List<QueryDataDescription>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public QueryDataDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public QueryDataDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public QueryDataDescriptionCollection(IEnumerable<QueryDataDescription> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator QueryDataDescriptionCollection(QueryDataDescription[] values)
		{
			if (values != null)
			{
				return new QueryDataDescriptionCollection(values);
			}

			return new QueryDataDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator QueryDataDescription[](QueryDataDescriptionCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			QueryDataDescriptionCollection clone = new QueryDataDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((QueryDataDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A type definition node to query.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class NodeTypeDescription : IEncodeable, ICloneable
	{
		#region Private Fields
		private ExpandedNodeId m_typeDefinitionNode;
		private bool m_includeSubTypes;
		private QueryDataDescriptionCollection m_dataToReturn;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NodeTypeDescription()
		{
			Initialize();
		}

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
			m_typeDefinitionNode = null;
			m_includeSubTypes = default(bool);
			m_dataToReturn = new QueryDataDescriptionCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="TypeDefinitionNode", IsRequired=false, Order=1)]
		public ExpandedNodeId TypeDefinitionNode
		{
			get { return m_typeDefinitionNode;  }
			set { m_typeDefinitionNode = value; }
		}
		/// <remarks />
		[DataMember(Name="IncludeSubTypes", IsRequired=false, Order=2)]
		public bool IncludeSubTypes
		{
			get { return m_includeSubTypes;  }
			set { m_includeSubTypes = value; }
		}
		/// <remarks />
		[DataMember(Name="DataToReturn", IsRequired=false, Order=3)]
		public QueryDataDescriptionCollection DataToReturn
		{
			get { return m_dataToReturn;  }
			set { m_dataToReturn = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.NodeTypeDescription; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.NodeTypeDescription_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.NodeTypeDescription_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteExpandedNodeId("TypeDefinitionNode", TypeDefinitionNode);
			encoder.WriteBoolean("IncludeSubTypes", IncludeSubTypes);
			encoder.WriteEncodeableArray("DataToReturn", DataToReturn?.ToArray(), typeof(QueryDataDescription));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			TypeDefinitionNode = decoder.ReadExpandedNodeId("TypeDefinitionNode");
			IncludeSubTypes = decoder.ReadBoolean("IncludeSubTypes");
			DataToReturn = (QueryDataDescriptionCollection)(QueryDataDescription[])decoder.ReadEncodeableArray("DataToReturn", typeof(QueryDataDescription));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			NodeTypeDescription value = encodeable as NodeTypeDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_typeDefinitionNode, value.m_typeDefinitionNode)) return false;
			if (!TypeUtils.IsEqual(m_includeSubTypes, value.m_includeSubTypes)) return false;
			if (!TypeUtils.IsEqual(m_dataToReturn, value.m_dataToReturn)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			NodeTypeDescription clone = (NodeTypeDescription)this.MemberwiseClone();

			clone.m_typeDefinitionNode = (ExpandedNodeId)TypeUtils.Clone(this.m_typeDefinitionNode);
			clone.m_includeSubTypes = (bool)TypeUtils.Clone(this.m_includeSubTypes);
			clone.m_dataToReturn = (QueryDataDescriptionCollection)TypeUtils.Clone(this.m_dataToReturn);
			return clone;
		}
		#endregion
	}

	#region NodeTypeDescriptionCollection Class
	/// <summary>
	/// A collection of NodeTypeDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfNodeTypeDescription", Namespace = Namespaces.OpcUaXsd, ItemName="NodeTypeDescription")]
	public class NodeTypeDescriptionCollection : List<NodeTypeDescription>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public NodeTypeDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public NodeTypeDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public NodeTypeDescriptionCollection(IEnumerable<NodeTypeDescription> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator NodeTypeDescriptionCollection(NodeTypeDescription[] values)
		{
			if (values != null)
			{
				return new NodeTypeDescriptionCollection(values);
			}

			return new NodeTypeDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator NodeTypeDescription[](NodeTypeDescriptionCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			NodeTypeDescriptionCollection clone = new NodeTypeDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NodeTypeDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A node returned by a query.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class QueryDataSet : IEncodeable, ICloneable
	{
		#region Private Fields
		private ExpandedNodeId m_nodeId;
		private ExpandedNodeId m_typeDefinitionNode;
		private VariantCollection m_values;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryDataSet()
		{
			Initialize();
		}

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
			m_nodeId = null;
			m_typeDefinitionNode = null;
			m_values = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=1)]
		public ExpandedNodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="TypeDefinitionNode", IsRequired=false, Order=2)]
		public ExpandedNodeId TypeDefinitionNode
		{
			get { return m_typeDefinitionNode;  }
			set { m_typeDefinitionNode = value; }
		}
		/// <remarks />
		[DataMember(Name="Values", IsRequired=false, Order=3)]
		public VariantCollection Values
		{
			get { return m_values;  }
			set { m_values = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.QueryDataSet; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.QueryDataSet_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.QueryDataSet_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteExpandedNodeId("NodeId", NodeId);
			encoder.WriteExpandedNodeId("TypeDefinitionNode", TypeDefinitionNode);
			encoder.WriteVariantArray("Values", Values);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NodeId = decoder.ReadExpandedNodeId("NodeId");
			TypeDefinitionNode = decoder.ReadExpandedNodeId("TypeDefinitionNode");
			Values = decoder.ReadVariantArray("Values");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			QueryDataSet value = encodeable as QueryDataSet;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_typeDefinitionNode, value.m_typeDefinitionNode)) return false;
			if (!TypeUtils.IsEqual(m_values, value.m_values)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryDataSet clone = (QueryDataSet)this.MemberwiseClone();

			clone.m_nodeId = (ExpandedNodeId)TypeUtils.Clone(this.m_nodeId);
			clone.m_typeDefinitionNode = (ExpandedNodeId)TypeUtils.Clone(this.m_typeDefinitionNode);
			clone.m_values = (VariantCollection)TypeUtils.Clone(this.m_values);
			return clone;
		}
		#endregion
	}

	#region QueryDataSetCollection Class
	/// <summary>
	/// A collection of QueryDataSet objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfQueryDataSet", Namespace = Namespaces.OpcUaXsd, ItemName="QueryDataSet")]
	public class QueryDataSetCollection : List<QueryDataSet>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public QueryDataSetCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public QueryDataSetCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public QueryDataSetCollection(IEnumerable<QueryDataSet> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator QueryDataSetCollection(QueryDataSet[] values)
		{
			if (values != null)
			{
				return new QueryDataSetCollection(values);
			}

			return new QueryDataSetCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator QueryDataSet[](QueryDataSetCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			QueryDataSetCollection clone = new QueryDataSetCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((QueryDataSet)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// An element of a content filter.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ContentFilterElement : IEncodeable, ICloneable
	{
		#region Private Fields
		private FilterOperator m_filterOperator;
		private ExtensionObjectCollection m_filterOperands;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilterElement()
		{
			Initialize();
		}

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
			m_filterOperator = default(FilterOperator);
			m_filterOperands = new ExtensionObjectCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="FilterOperator", IsRequired=false, Order=1)]
		public FilterOperator FilterOperator
		{
			get { return m_filterOperator;  }
			set { m_filterOperator = value; }
		}
		/// <remarks />
		[DataMember(Name="FilterOperands", IsRequired=false, Order=2)]
		public ExtensionObjectCollection FilterOperands
		{
			get { return m_filterOperands;  }
			set { m_filterOperands = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ContentFilterElement; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ContentFilterElement_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ContentFilterElement_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEnumerated("FilterOperator", FilterOperator);
			encoder.WriteExtensionObjectArray("FilterOperands", FilterOperands);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			FilterOperator = (FilterOperator)decoder.ReadEnumerated("FilterOperator", typeof(FilterOperator));
			FilterOperands = decoder.ReadExtensionObjectArray("FilterOperands");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ContentFilterElement value = encodeable as ContentFilterElement;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_filterOperator, value.m_filterOperator)) return false;
			if (!TypeUtils.IsEqual(m_filterOperands, value.m_filterOperands)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ContentFilterElement clone = (ContentFilterElement)this.MemberwiseClone();

			clone.m_filterOperator = (FilterOperator)TypeUtils.Clone(this.m_filterOperator);
			clone.m_filterOperands = (ExtensionObjectCollection)TypeUtils.Clone(this.m_filterOperands);
			return clone;
		}
		#endregion
	}

	#region ContentFilterElementCollection Class
	/// <summary>
	/// A collection of ContentFilterElement objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfContentFilterElement", Namespace = Namespaces.OpcUaXsd, ItemName="ContentFilterElement")]
	public class ContentFilterElementCollection : List<ContentFilterElement>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ContentFilterElementCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ContentFilterElementCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ContentFilterElementCollection(IEnumerable<ContentFilterElement> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ContentFilterElementCollection(ContentFilterElement[] values)
		{
			if (values != null)
			{
				return new ContentFilterElementCollection(values);
			}

			return new ContentFilterElementCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ContentFilterElement[](ContentFilterElementCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ContentFilterElementCollection clone = new ContentFilterElementCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ContentFilterElement)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A filter built from content filter elements.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ContentFilter : IEncodeable, ICloneable
	{
		#region Private Fields
		private ContentFilterElementCollection m_elements;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilter()
		{
			Initialize();
		}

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
			m_elements = new ContentFilterElementCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Elements", IsRequired=false, Order=1)]
		public ContentFilterElementCollection Elements
		{
			get { return m_elements;  }
			set { m_elements = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ContentFilter; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ContentFilter_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ContentFilter_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("Elements", Elements?.ToArray(), typeof(ContentFilterElement));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Elements = (ContentFilterElementCollection)(ContentFilterElement[])decoder.ReadEncodeableArray("Elements", typeof(ContentFilterElement));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ContentFilter value = encodeable as ContentFilter;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_elements, value.m_elements)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ContentFilter clone = (ContentFilter)this.MemberwiseClone();

			clone.m_elements = (ContentFilterElementCollection)TypeUtils.Clone(this.m_elements);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The base of the content filter operands.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class FilterOperand : IEncodeable, ICloneable
	{
		#region Private Fields
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FilterOperand()
		{
			Initialize();
		}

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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.FilterOperand; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.FilterOperand_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.FilterOperand_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			FilterOperand value = encodeable as FilterOperand;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FilterOperand clone = (FilterOperand)this.MemberwiseClone();

			return clone;
		}
		#endregion
	}

	/// <summary>
	/// An operand that refers to another element of the filter.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ElementOperand : FilterOperand
	{
		#region Private Fields
		private uint m_index;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ElementOperand()
		{
			Initialize();
		}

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
			m_index = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Index", IsRequired=false, Order=1)]
		public uint Index
		{
			get { return m_index;  }
			set { m_index = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ElementOperand; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ElementOperand_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ElementOperand_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("Index", Index);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Index = decoder.ReadUInt32("Index");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ElementOperand value = encodeable as ElementOperand;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_index, value.m_index)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ElementOperand clone = (ElementOperand)base.Clone();

			clone.m_index = (uint)TypeUtils.Clone(this.m_index);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// An operand that holds a literal value.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class LiteralOperand : FilterOperand
	{
		#region Private Fields
		private Variant m_value;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public LiteralOperand()
		{
			Initialize();
		}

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
			m_value = default(Variant);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Value", IsRequired=false, Order=1)]
		public Variant Value
		{
			get { return m_value;  }
			set { m_value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.LiteralOperand; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.LiteralOperand_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.LiteralOperand_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteVariant("Value", Value);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Value = decoder.ReadVariant("Value");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			LiteralOperand value = encodeable as LiteralOperand;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			LiteralOperand clone = (LiteralOperand)base.Clone();

			clone.m_value = (Variant)TypeUtils.Clone(this.m_value);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// An operand that refers to an attribute of an instance declaration.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SimpleAttributeOperand : FilterOperand
	{
		#region Private Fields
		private NodeId m_typeDefinitionId;
		private QualifiedNameCollection m_browsePath;
		private uint m_attributeId;
		private string m_indexRange;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SimpleAttributeOperand()
		{
			Initialize();
		}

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
			m_typeDefinitionId = null;
			m_browsePath = new QualifiedNameCollection();
			m_attributeId = default(uint);
			m_indexRange = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="TypeDefinitionId", IsRequired=false, Order=1)]
		public NodeId TypeDefinitionId
		{
			get { return m_typeDefinitionId;  }
			set { m_typeDefinitionId = value; }
		}
		/// <remarks />
		[DataMember(Name="BrowsePath", IsRequired=false, Order=2)]
		public QualifiedNameCollection BrowsePath
		{
			get { return m_browsePath;  }
			set { m_browsePath = value; }
		}
		/// <remarks />
		[DataMember(Name="AttributeId", IsRequired=false, Order=3)]
		public uint AttributeId
		{
			get { return m_attributeId;  }
			set { m_attributeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IndexRange", IsRequired=false, Order=4)]
		public string IndexRange
		{
			get { return m_indexRange;  }
			set { m_indexRange = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SimpleAttributeOperand; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SimpleAttributeOperand_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SimpleAttributeOperand_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("TypeDefinitionId", TypeDefinitionId);
			encoder.WriteQualifiedNameArray("BrowsePath", BrowsePath);
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			TypeDefinitionId = decoder.ReadNodeId("TypeDefinitionId");
			BrowsePath = decoder.ReadQualifiedNameArray("BrowsePath");
			AttributeId = decoder.ReadUInt32("AttributeId");
			IndexRange = decoder.ReadString("IndexRange");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SimpleAttributeOperand value = encodeable as SimpleAttributeOperand;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_typeDefinitionId, value.m_typeDefinitionId)) return false;
			if (!TypeUtils.IsEqual(m_browsePath, value.m_browsePath)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			SimpleAttributeOperand clone = (SimpleAttributeOperand)base.Clone();

			clone.m_typeDefinitionId = (NodeId)TypeUtils.Clone(this.m_typeDefinitionId);
			clone.m_browsePath = (QualifiedNameCollection)TypeUtils.Clone(this.m_browsePath);
			clone.m_attributeId = (uint)TypeUtils.Clone(this.m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(this.m_indexRange);
			return clone;
		}
		#endregion
	}

	#region SimpleAttributeOperandCollection Class
	/// <summary>
	/// A collection of SimpleAttributeOperand objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfSimpleAttributeOperand", Namespace = Namespaces.OpcUaXsd, ItemName="SimpleAttributeOperand")]
	public class SimpleAttributeOperandCollection : List<SimpleAttributeOperand>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public SimpleAttributeOperandCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public SimpleAttributeOperandCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public SimpleAttributeOperandCollection(IEnumerable<SimpleAttributeOperand> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator SimpleAttributeOperandCollection(SimpleAttributeOperand[] values)
		{
			if (values != null)
			{
				return new SimpleAttributeOperandCollection(values);
			}

			return new SimpleAttributeOperandCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator SimpleAttributeOperand[](SimpleAttributeOperandCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			SimpleAttributeOperandCollection clone = new SimpleAttributeOperandCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((SimpleAttributeOperand)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of checking a content filter element.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ContentFilterElementResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_operandStatusCodes;
		private DiagnosticInfoCollection m_operandDiagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilterElementResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_operandStatusCodes = new StatusCodeCollection();
			m_operandDiagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="OperandStatusCodes", IsRequired=false, Order=2)]
		public StatusCodeCollection OperandStatusCodes
		{
			get { return m_operandStatusCodes;  }
			set { m_operandStatusCodes = value; }
		}
		/// <remarks />
		[DataMember(Name="OperandDiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection OperandDiagnosticInfos
		{
			get { return m_operandDiagnosticInfos;  }
			set { m_operandDiagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ContentFilterElementResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ContentFilterElementResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ContentFilterElementResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("OperandStatusCodes", OperandStatusCodes);
			encoder.WriteDiagnosticInfoArray("OperandDiagnosticInfos", OperandDiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			OperandStatusCodes = decoder.ReadStatusCodeArray("OperandStatusCodes");
			OperandDiagnosticInfos = decoder.ReadDiagnosticInfoArray("OperandDiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ContentFilterElementResult value = encodeable as ContentFilterElementResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_operandStatusCodes, value.m_operandStatusCodes)) return false;
			if (!TypeUtils.IsEqual(m_operandDiagnosticInfos, value.m_operandDiagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ContentFilterElementResult clone = (ContentFilterElementResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_operandStatusCodes = (StatusCodeCollection)TypeUtils.Clone(this.m_operandStatusCodes);
			clone.m_operandDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_operandDiagnosticInfos);
			return clone;
		}
		#endregion
	}

	#region ContentFilterElementResultCollection Class
	/// <summary>
	/// A collection of ContentFilterElementResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfContentFilterElementResult", Namespace = Namespaces.OpcUaXsd, ItemName="ContentFilterElementResult")]
	public class ContentFilterElementResultCollection : List<ContentFilterElementResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ContentFilterElementResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ContentFilterElementResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ContentFilterElementResultCollection(IEnumerable<ContentFilterElementResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ContentFilterElementResultCollection(ContentFilterElementResult[] values)
		{
			if (values != null)
			{
				return new ContentFilterElementResultCollection(values);
			}

			return new ContentFilterElementResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ContentFilterElementResult[](ContentFilterElementResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ContentFilterElementResultCollection clone = new ContentFilterElementResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ContentFilterElementResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of checking a content filter.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ContentFilterResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private ContentFilterElementResultCollection m_elementResults;
		private DiagnosticInfoCollection m_elementDiagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilterResult()
		{
			Initialize();
		}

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
			m_elementResults = new ContentFilterElementResultCollection();
			m_elementDiagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ElementResults", IsRequired=false, Order=1)]
		public ContentFilterElementResultCollection ElementResults
		{
			get { return m_elementResults;  }
			set { m_elementResults = value; }
		}
		/// <remarks />
		[DataMember(Name="ElementDiagnosticInfos", IsRequired=false, Order=2)]
		public DiagnosticInfoCollection ElementDiagnosticInfos
		{
			get { return m_elementDiagnosticInfos;  }
			set { m_elementDiagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ContentFilterResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ContentFilterResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ContentFilterResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("ElementResults", ElementResults?.ToArray(), typeof(ContentFilterElementResult));
			encoder.WriteDiagnosticInfoArray("ElementDiagnosticInfos", ElementDiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ElementResults = (ContentFilterElementResultCollection)(ContentFilterElementResult[])decoder.ReadEncodeableArray("ElementResults", typeof(ContentFilterElementResult));
			ElementDiagnosticInfos = decoder.ReadDiagnosticInfoArray("ElementDiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ContentFilterResult value = encodeable as ContentFilterResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_elementResults, value.m_elementResults)) return false;
			if (!TypeUtils.IsEqual(m_elementDiagnosticInfos, value.m_elementDiagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ContentFilterResult clone = (ContentFilterResult)this.MemberwiseClone();

			clone.m_elementResults = (ContentFilterElementResultCollection)TypeUtils.Clone(this.m_elementResults);
			clone.m_elementDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_elementDiagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A value to read.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReadValueId : IEncodeable, ICloneable
	{
		/// <summary>
		/// Data the caller keeps with the operation (not encoded).
		/// </summary>
		public object UserData { get; set; }
		#region Private Fields
		private NodeId m_nodeId;
		private uint m_attributeId;
		private string m_indexRange;
		private QualifiedName m_dataEncoding;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadValueId()
		{
			Initialize();
		}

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
			m_nodeId = null;
			m_attributeId = default(uint);
			m_indexRange = null;
			m_dataEncoding = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=1)]
		public NodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="AttributeId", IsRequired=false, Order=2)]
		public uint AttributeId
		{
			get { return m_attributeId;  }
			set { m_attributeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IndexRange", IsRequired=false, Order=3)]
		public string IndexRange
		{
			get { return m_indexRange;  }
			set { m_indexRange = value; }
		}
		/// <remarks />
		[DataMember(Name="DataEncoding", IsRequired=false, Order=4)]
		public QualifiedName DataEncoding
		{
			get { return m_dataEncoding;  }
			set { m_dataEncoding = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReadValueId; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReadValueId_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReadValueId_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.WriteQualifiedName("DataEncoding", DataEncoding);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NodeId = decoder.ReadNodeId("NodeId");
			AttributeId = decoder.ReadUInt32("AttributeId");
			IndexRange = decoder.ReadString("IndexRange");
			DataEncoding = decoder.ReadQualifiedName("DataEncoding");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReadValueId value = encodeable as ReadValueId;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			if (!TypeUtils.IsEqual(m_dataEncoding, value.m_dataEncoding)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReadValueId clone = (ReadValueId)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(this.m_nodeId);
			clone.m_attributeId = (uint)TypeUtils.Clone(this.m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(this.m_indexRange);
			clone.m_dataEncoding = (QualifiedName)TypeUtils.Clone(this.m_dataEncoding);
			return clone;
		}
		#endregion
	}

	#region ReadValueIdCollection Class
	/// <summary>
	/// A collection of ReadValueId objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfReadValueId", Namespace = Namespaces.OpcUaXsd, ItemName="ReadValueId")]
	public class ReadValueIdCollection : List<ReadValueId>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ReadValueIdCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ReadValueIdCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ReadValueIdCollection(IEnumerable<ReadValueId> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ReadValueIdCollection(ReadValueId[] values)
		{
			if (values != null)
			{
				return new ReadValueIdCollection(values);
			}

			return new ReadValueIdCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ReadValueId[](ReadValueIdCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ReadValueIdCollection clone = new ReadValueIdCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ReadValueId)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A node whose history is read.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryReadValueId : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_nodeId;
		private string m_indexRange;
		private QualifiedName m_dataEncoding;
		private byte[] m_continuationPoint;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadValueId()
		{
			Initialize();
		}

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
			m_nodeId = null;
			m_indexRange = null;
			m_dataEncoding = null;
			m_continuationPoint = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=1)]
		public NodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IndexRange", IsRequired=false, Order=2)]
		public string IndexRange
		{
			get { return m_indexRange;  }
			set { m_indexRange = value; }
		}
		/// <remarks />
		[DataMember(Name="DataEncoding", IsRequired=false, Order=3)]
		public QualifiedName DataEncoding
		{
			get { return m_dataEncoding;  }
			set { m_dataEncoding = value; }
		}
		/// <remarks />
		[DataMember(Name="ContinuationPoint", IsRequired=false, Order=4)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint;  }
			set { m_continuationPoint = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryReadValueId; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryReadValueId_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryReadValueId_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.WriteQualifiedName("DataEncoding", DataEncoding);
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NodeId = decoder.ReadNodeId("NodeId");
			IndexRange = decoder.ReadString("IndexRange");
			DataEncoding = decoder.ReadQualifiedName("DataEncoding");
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryReadValueId value = encodeable as HistoryReadValueId;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			if (!TypeUtils.IsEqual(m_dataEncoding, value.m_dataEncoding)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryReadValueId clone = (HistoryReadValueId)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(this.m_nodeId);
			clone.m_indexRange = (string)TypeUtils.Clone(this.m_indexRange);
			clone.m_dataEncoding = (QualifiedName)TypeUtils.Clone(this.m_dataEncoding);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(this.m_continuationPoint);
			return clone;
		}
		#endregion
	}

	#region HistoryReadValueIdCollection Class
	/// <summary>
	/// A collection of HistoryReadValueId objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryReadValueId", Namespace = Namespaces.OpcUaXsd, ItemName="HistoryReadValueId")]
	public class HistoryReadValueIdCollection : List<HistoryReadValueId>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryReadValueIdCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public HistoryReadValueIdCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public HistoryReadValueIdCollection(IEnumerable<HistoryReadValueId> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator HistoryReadValueIdCollection(HistoryReadValueId[] values)
		{
			if (values != null)
			{
				return new HistoryReadValueIdCollection(values);
			}

			return new HistoryReadValueIdCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator HistoryReadValueId[](HistoryReadValueIdCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			HistoryReadValueIdCollection clone = new HistoryReadValueIdCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((HistoryReadValueId)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The base of the history read details.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryReadDetails : IEncodeable, ICloneable
	{
		#region Private Fields
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadDetails()
		{
			Initialize();
		}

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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryReadDetails; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryReadDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryReadDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryReadDetails value = encodeable as HistoryReadDetails;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryReadDetails clone = (HistoryReadDetails)this.MemberwiseClone();

			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history read of events.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReadEventDetails : HistoryReadDetails
	{
		#region Private Fields
		private uint m_numValuesPerNode;
		private DateTime m_startTime;
		private DateTime m_endTime;
		private EventFilter m_filter;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadEventDetails()
		{
			Initialize();
		}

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
			m_numValuesPerNode = default(uint);
			m_startTime = default(DateTime);
			m_endTime = default(DateTime);
			m_filter = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NumValuesPerNode", IsRequired=false, Order=1)]
		public uint NumValuesPerNode
		{
			get { return m_numValuesPerNode;  }
			set { m_numValuesPerNode = value; }
		}
		/// <remarks />
		[DataMember(Name="StartTime", IsRequired=false, Order=2)]
		public DateTime StartTime
		{
			get { return m_startTime;  }
			set { m_startTime = value; }
		}
		/// <remarks />
		[DataMember(Name="EndTime", IsRequired=false, Order=3)]
		public DateTime EndTime
		{
			get { return m_endTime;  }
			set { m_endTime = value; }
		}
		/// <remarks />
		[DataMember(Name="Filter", IsRequired=false, Order=4)]
		public EventFilter Filter
		{
			get { return m_filter;  }
			set { m_filter = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReadEventDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReadEventDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReadEventDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("NumValuesPerNode", NumValuesPerNode);
			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);
			encoder.WriteEncodeable("Filter", Filter, typeof(EventFilter));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NumValuesPerNode = decoder.ReadUInt32("NumValuesPerNode");
			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");
			Filter = (EventFilter)decoder.ReadEncodeable("Filter", typeof(EventFilter));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReadEventDetails value = encodeable as ReadEventDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_numValuesPerNode, value.m_numValuesPerNode)) return false;
			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadEventDetails clone = (ReadEventDetails)base.Clone();

			clone.m_numValuesPerNode = (uint)TypeUtils.Clone(this.m_numValuesPerNode);
			clone.m_startTime = (DateTime)TypeUtils.Clone(this.m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(this.m_endTime);
			clone.m_filter = (EventFilter)TypeUtils.Clone(this.m_filter);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history read of raw or modified values.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReadRawModifiedDetails : HistoryReadDetails
	{
		#region Private Fields
		private bool m_isReadModified;
		private DateTime m_startTime;
		private DateTime m_endTime;
		private uint m_numValuesPerNode;
		private bool m_returnBounds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadRawModifiedDetails()
		{
			Initialize();
		}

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
			m_isReadModified = default(bool);
			m_startTime = default(DateTime);
			m_endTime = default(DateTime);
			m_numValuesPerNode = default(uint);
			m_returnBounds = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="IsReadModified", IsRequired=false, Order=1)]
		public bool IsReadModified
		{
			get { return m_isReadModified;  }
			set { m_isReadModified = value; }
		}
		/// <remarks />
		[DataMember(Name="StartTime", IsRequired=false, Order=2)]
		public DateTime StartTime
		{
			get { return m_startTime;  }
			set { m_startTime = value; }
		}
		/// <remarks />
		[DataMember(Name="EndTime", IsRequired=false, Order=3)]
		public DateTime EndTime
		{
			get { return m_endTime;  }
			set { m_endTime = value; }
		}
		/// <remarks />
		[DataMember(Name="NumValuesPerNode", IsRequired=false, Order=4)]
		public uint NumValuesPerNode
		{
			get { return m_numValuesPerNode;  }
			set { m_numValuesPerNode = value; }
		}
		/// <remarks />
		[DataMember(Name="ReturnBounds", IsRequired=false, Order=5)]
		public bool ReturnBounds
		{
			get { return m_returnBounds;  }
			set { m_returnBounds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReadRawModifiedDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReadRawModifiedDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReadRawModifiedDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteBoolean("IsReadModified", IsReadModified);
			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);
			encoder.WriteUInt32("NumValuesPerNode", NumValuesPerNode);
			encoder.WriteBoolean("ReturnBounds", ReturnBounds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			IsReadModified = decoder.ReadBoolean("IsReadModified");
			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");
			NumValuesPerNode = decoder.ReadUInt32("NumValuesPerNode");
			ReturnBounds = decoder.ReadBoolean("ReturnBounds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReadRawModifiedDetails value = encodeable as ReadRawModifiedDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_isReadModified, value.m_isReadModified)) return false;
			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;
			if (!TypeUtils.IsEqual(m_numValuesPerNode, value.m_numValuesPerNode)) return false;
			if (!TypeUtils.IsEqual(m_returnBounds, value.m_returnBounds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadRawModifiedDetails clone = (ReadRawModifiedDetails)base.Clone();

			clone.m_isReadModified = (bool)TypeUtils.Clone(this.m_isReadModified);
			clone.m_startTime = (DateTime)TypeUtils.Clone(this.m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(this.m_endTime);
			clone.m_numValuesPerNode = (uint)TypeUtils.Clone(this.m_numValuesPerNode);
			clone.m_returnBounds = (bool)TypeUtils.Clone(this.m_returnBounds);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history read at given times.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReadAtTimeDetails : HistoryReadDetails
	{
		#region Private Fields
		private DateTimeCollection m_reqTimes;
		private bool m_useSimpleBounds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadAtTimeDetails()
		{
			Initialize();
		}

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
			m_reqTimes = new DateTimeCollection();
			m_useSimpleBounds = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ReqTimes", IsRequired=false, Order=1)]
		public DateTimeCollection ReqTimes
		{
			get { return m_reqTimes;  }
			set { m_reqTimes = value; }
		}
		/// <remarks />
		[DataMember(Name="UseSimpleBounds", IsRequired=false, Order=2)]
		public bool UseSimpleBounds
		{
			get { return m_useSimpleBounds;  }
			set { m_useSimpleBounds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReadAtTimeDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReadAtTimeDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReadAtTimeDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteDateTimeArray("ReqTimes", ReqTimes);
			encoder.WriteBoolean("UseSimpleBounds", UseSimpleBounds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ReqTimes = decoder.ReadDateTimeArray("ReqTimes");
			UseSimpleBounds = decoder.ReadBoolean("UseSimpleBounds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReadAtTimeDetails value = encodeable as ReadAtTimeDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_reqTimes, value.m_reqTimes)) return false;
			if (!TypeUtils.IsEqual(m_useSimpleBounds, value.m_useSimpleBounds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadAtTimeDetails clone = (ReadAtTimeDetails)base.Clone();

			clone.m_reqTimes = (DateTimeCollection)TypeUtils.Clone(this.m_reqTimes);
			clone.m_useSimpleBounds = (bool)TypeUtils.Clone(this.m_useSimpleBounds);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history read of processed values.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReadProcessedDetails : HistoryReadDetails
	{
		#region Private Fields
		private DateTime m_startTime;
		private DateTime m_endTime;
		private double m_processingInterval;
		private NodeIdCollection m_aggregateType;
		private AggregateConfiguration m_aggregateConfiguration;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadProcessedDetails()
		{
			Initialize();
		}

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
			m_startTime = default(DateTime);
			m_endTime = default(DateTime);
			m_processingInterval = default(double);
			m_aggregateType = new NodeIdCollection();
			m_aggregateConfiguration = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StartTime", IsRequired=false, Order=1)]
		public DateTime StartTime
		{
			get { return m_startTime;  }
			set { m_startTime = value; }
		}
		/// <remarks />
		[DataMember(Name="EndTime", IsRequired=false, Order=2)]
		public DateTime EndTime
		{
			get { return m_endTime;  }
			set { m_endTime = value; }
		}
		/// <remarks />
		[DataMember(Name="ProcessingInterval", IsRequired=false, Order=3)]
		public double ProcessingInterval
		{
			get { return m_processingInterval;  }
			set { m_processingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="AggregateType", IsRequired=false, Order=4)]
		public NodeIdCollection AggregateType
		{
			get { return m_aggregateType;  }
			set { m_aggregateType = value; }
		}
		/// <remarks />
		[DataMember(Name="AggregateConfiguration", IsRequired=false, Order=5)]
		public AggregateConfiguration AggregateConfiguration
		{
			get { return m_aggregateConfiguration;  }
			set { m_aggregateConfiguration = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReadProcessedDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReadProcessedDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReadProcessedDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);
			encoder.WriteDouble("ProcessingInterval", ProcessingInterval);
			encoder.WriteNodeIdArray("AggregateType", AggregateType);
			encoder.WriteEncodeable("AggregateConfiguration", AggregateConfiguration, typeof(AggregateConfiguration));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");
			ProcessingInterval = decoder.ReadDouble("ProcessingInterval");
			AggregateType = decoder.ReadNodeIdArray("AggregateType");
			AggregateConfiguration = (AggregateConfiguration)decoder.ReadEncodeable("AggregateConfiguration", typeof(AggregateConfiguration));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReadProcessedDetails value = encodeable as ReadProcessedDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;
			if (!TypeUtils.IsEqual(m_processingInterval, value.m_processingInterval)) return false;
			if (!TypeUtils.IsEqual(m_aggregateType, value.m_aggregateType)) return false;
			if (!TypeUtils.IsEqual(m_aggregateConfiguration, value.m_aggregateConfiguration)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReadProcessedDetails clone = (ReadProcessedDetails)base.Clone();

			clone.m_startTime = (DateTime)TypeUtils.Clone(this.m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(this.m_endTime);
			clone.m_processingInterval = (double)TypeUtils.Clone(this.m_processingInterval);
			clone.m_aggregateType = (NodeIdCollection)TypeUtils.Clone(this.m_aggregateType);
			clone.m_aggregateConfiguration = (AggregateConfiguration)TypeUtils.Clone(this.m_aggregateConfiguration);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The values returned by a history read.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryData : IEncodeable, ICloneable
	{
		#region Private Fields
		private DataValueCollection m_dataValues;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryData()
		{
			Initialize();
		}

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
			m_dataValues = new DataValueCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="DataValues", IsRequired=false, Order=1)]
		public DataValueCollection DataValues
		{
			get { return m_dataValues;  }
			set { m_dataValues = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryData; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryData_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryData_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteDataValueArray("DataValues", DataValues);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			DataValues = decoder.ReadDataValueArray("DataValues");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryData value = encodeable as HistoryData;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_dataValues, value.m_dataValues)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryData clone = (HistoryData)this.MemberwiseClone();

			clone.m_dataValues = (DataValueCollection)TypeUtils.Clone(this.m_dataValues);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The events returned by a history read.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryEvent : IEncodeable, ICloneable
	{
		#region Private Fields
		private HistoryEventFieldListCollection m_events;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryEvent()
		{
			Initialize();
		}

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
			m_events = new HistoryEventFieldListCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Events", IsRequired=false, Order=1)]
		public HistoryEventFieldListCollection Events
		{
			get { return m_events;  }
			set { m_events = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryEvent; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryEvent_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryEvent_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("Events", Events?.ToArray(), typeof(HistoryEventFieldList));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Events = (HistoryEventFieldListCollection)(HistoryEventFieldList[])decoder.ReadEncodeableArray("Events", typeof(HistoryEventFieldList));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryEvent value = encodeable as HistoryEvent;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_events, value.m_events)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryEvent clone = (HistoryEvent)this.MemberwiseClone();

			clone.m_events = (HistoryEventFieldListCollection)TypeUtils.Clone(this.m_events);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A value to write.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class WriteValue : IEncodeable, ICloneable
	{
		/// <summary>
		/// Data the caller keeps with the operation (not encoded).
		/// </summary>
		public object UserData { get; set; }
		#region Private Fields
		private NodeId m_nodeId;
		private uint m_attributeId;
		private string m_indexRange;
		private DataValue m_value;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public WriteValue()
		{
			Initialize();
		}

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
			m_nodeId = null;
			m_attributeId = default(uint);
			m_indexRange = null;
			m_value = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=1)]
		public NodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="AttributeId", IsRequired=false, Order=2)]
		public uint AttributeId
		{
			get { return m_attributeId;  }
			set { m_attributeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IndexRange", IsRequired=false, Order=3)]
		public string IndexRange
		{
			get { return m_indexRange;  }
			set { m_indexRange = value; }
		}
		/// <remarks />
		[DataMember(Name="Value", IsRequired=false, Order=4)]
		public DataValue Value
		{
			get { return m_value;  }
			set { m_value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.WriteValue; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.WriteValue_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.WriteValue_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.WriteDataValue("Value", Value);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NodeId = decoder.ReadNodeId("NodeId");
			AttributeId = decoder.ReadUInt32("AttributeId");
			IndexRange = decoder.ReadString("IndexRange");
			Value = decoder.ReadDataValue("Value");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			WriteValue value = encodeable as WriteValue;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			WriteValue clone = (WriteValue)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(this.m_nodeId);
			clone.m_attributeId = (uint)TypeUtils.Clone(this.m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(this.m_indexRange);
			clone.m_value = (DataValue)TypeUtils.Clone(this.m_value);
			return clone;
		}
		#endregion
	}

	#region WriteValueCollection Class
	/// <summary>
	/// A collection of WriteValue objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfWriteValue", Namespace = Namespaces.OpcUaXsd, ItemName="WriteValue")]
	public class WriteValueCollection : List<WriteValue>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public WriteValueCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public WriteValueCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public WriteValueCollection(IEnumerable<WriteValue> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator WriteValueCollection(WriteValue[] values)
		{
			if (values != null)
			{
				return new WriteValueCollection(values);
			}

			return new WriteValueCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator WriteValue[](WriteValueCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			WriteValueCollection clone = new WriteValueCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((WriteValue)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The base of the history update details.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryUpdateDetails : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_nodeId;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryUpdateDetails()
		{
			Initialize();
		}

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
			m_nodeId = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=1)]
		public NodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryUpdateDetails; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryUpdateDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryUpdateDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("NodeId", NodeId);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NodeId = decoder.ReadNodeId("NodeId");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryUpdateDetails value = encodeable as HistoryUpdateDetails;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryUpdateDetails clone = (HistoryUpdateDetails)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(this.m_nodeId);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history update of values.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class UpdateDataDetails : HistoryUpdateDetails
	{
		#region Private Fields
		private PerformUpdateType m_performInsertReplace;
		private DataValueCollection m_updateValues;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UpdateDataDetails()
		{
			Initialize();
		}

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
			m_performInsertReplace = default(PerformUpdateType);
			m_updateValues = new DataValueCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="PerformInsertReplace", IsRequired=false, Order=1)]
		public PerformUpdateType PerformInsertReplace
		{
			get { return m_performInsertReplace;  }
			set { m_performInsertReplace = value; }
		}
		/// <remarks />
		[DataMember(Name="UpdateValues", IsRequired=false, Order=2)]
		public DataValueCollection UpdateValues
		{
			get { return m_updateValues;  }
			set { m_updateValues = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UpdateDataDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UpdateDataDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UpdateDataDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
			encoder.WriteDataValueArray("UpdateValues", UpdateValues);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
			UpdateValues = decoder.ReadDataValueArray("UpdateValues");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UpdateDataDetails value = encodeable as UpdateDataDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_performInsertReplace, value.m_performInsertReplace)) return false;
			if (!TypeUtils.IsEqual(m_updateValues, value.m_updateValues)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			UpdateDataDetails clone = (UpdateDataDetails)base.Clone();

			clone.m_performInsertReplace = (PerformUpdateType)TypeUtils.Clone(this.m_performInsertReplace);
			clone.m_updateValues = (DataValueCollection)TypeUtils.Clone(this.m_updateValues);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history update of events.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class UpdateEventDetails : HistoryUpdateDetails
	{
		#region Private Fields
		private PerformUpdateType m_performInsertReplace;
		private EventFilter m_filter;
		private HistoryEventFieldListCollection m_eventData;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UpdateEventDetails()
		{
			Initialize();
		}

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
			m_performInsertReplace = default(PerformUpdateType);
			m_filter = null;
			m_eventData = new HistoryEventFieldListCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="PerformInsertReplace", IsRequired=false, Order=1)]
		public PerformUpdateType PerformInsertReplace
		{
			get { return m_performInsertReplace;  }
			set { m_performInsertReplace = value; }
		}
		/// <remarks />
		[DataMember(Name="Filter", IsRequired=false, Order=2)]
		public EventFilter Filter
		{
			get { return m_filter;  }
			set { m_filter = value; }
		}
		/// <remarks />
		[DataMember(Name="EventData", IsRequired=false, Order=3)]
		public HistoryEventFieldListCollection EventData
		{
			get { return m_eventData;  }
			set { m_eventData = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UpdateEventDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UpdateEventDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UpdateEventDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
			encoder.WriteEncodeable("Filter", Filter, typeof(EventFilter));
			encoder.WriteEncodeableArray("EventData", EventData?.ToArray(), typeof(HistoryEventFieldList));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
			Filter = (EventFilter)decoder.ReadEncodeable("Filter", typeof(EventFilter));
			EventData = (HistoryEventFieldListCollection)(HistoryEventFieldList[])decoder.ReadEncodeableArray("EventData", typeof(HistoryEventFieldList));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UpdateEventDetails value = encodeable as UpdateEventDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_performInsertReplace, value.m_performInsertReplace)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;
			if (!TypeUtils.IsEqual(m_eventData, value.m_eventData)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			UpdateEventDetails clone = (UpdateEventDetails)base.Clone();

			clone.m_performInsertReplace = (PerformUpdateType)TypeUtils.Clone(this.m_performInsertReplace);
			clone.m_filter = (EventFilter)TypeUtils.Clone(this.m_filter);
			clone.m_eventData = (HistoryEventFieldListCollection)TypeUtils.Clone(this.m_eventData);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history delete of raw or modified values.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteRawModifiedDetails : HistoryUpdateDetails
	{
		#region Private Fields
		private bool m_isDeleteModified;
		private DateTime m_startTime;
		private DateTime m_endTime;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteRawModifiedDetails()
		{
			Initialize();
		}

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
			m_isDeleteModified = default(bool);
			m_startTime = default(DateTime);
			m_endTime = default(DateTime);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="IsDeleteModified", IsRequired=false, Order=1)]
		public bool IsDeleteModified
		{
			get { return m_isDeleteModified;  }
			set { m_isDeleteModified = value; }
		}
		/// <remarks />
		[DataMember(Name="StartTime", IsRequired=false, Order=2)]
		public DateTime StartTime
		{
			get { return m_startTime;  }
			set { m_startTime = value; }
		}
		/// <remarks />
		[DataMember(Name="EndTime", IsRequired=false, Order=3)]
		public DateTime EndTime
		{
			get { return m_endTime;  }
			set { m_endTime = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteRawModifiedDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteRawModifiedDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteRawModifiedDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteBoolean("IsDeleteModified", IsDeleteModified);
			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			IsDeleteModified = decoder.ReadBoolean("IsDeleteModified");
			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteRawModifiedDetails value = encodeable as DeleteRawModifiedDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_isDeleteModified, value.m_isDeleteModified)) return false;
			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DeleteRawModifiedDetails clone = (DeleteRawModifiedDetails)base.Clone();

			clone.m_isDeleteModified = (bool)TypeUtils.Clone(this.m_isDeleteModified);
			clone.m_startTime = (DateTime)TypeUtils.Clone(this.m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(this.m_endTime);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history delete at given times.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteAtTimeDetails : HistoryUpdateDetails
	{
		#region Private Fields
		private DateTimeCollection m_reqTimes;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteAtTimeDetails()
		{
			Initialize();
		}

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
			m_reqTimes = new DateTimeCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ReqTimes", IsRequired=false, Order=1)]
		public DateTimeCollection ReqTimes
		{
			get { return m_reqTimes;  }
			set { m_reqTimes = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteAtTimeDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteAtTimeDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteAtTimeDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteDateTimeArray("ReqTimes", ReqTimes);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ReqTimes = decoder.ReadDateTimeArray("ReqTimes");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteAtTimeDetails value = encodeable as DeleteAtTimeDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_reqTimes, value.m_reqTimes)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DeleteAtTimeDetails clone = (DeleteAtTimeDetails)base.Clone();

			clone.m_reqTimes = (DateTimeCollection)TypeUtils.Clone(this.m_reqTimes);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The details of a history delete of events.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteEventDetails : HistoryUpdateDetails
	{
		#region Private Fields
		private ByteStringCollection m_eventIds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteEventDetails()
		{
			Initialize();
		}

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
			m_eventIds = new ByteStringCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="EventIds", IsRequired=false, Order=1)]
		public ByteStringCollection EventIds
		{
			get { return m_eventIds;  }
			set { m_eventIds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteEventDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteEventDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteEventDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteByteStringArray("EventIds", EventIds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			EventIds = decoder.ReadByteStringArray("EventIds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteEventDetails value = encodeable as DeleteEventDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_eventIds, value.m_eventIds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DeleteEventDetails clone = (DeleteEventDetails)base.Clone();

			clone.m_eventIds = (ByteStringCollection)TypeUtils.Clone(this.m_eventIds);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The result of a method call.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CallMethodResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_inputArgumentResults;
		private DiagnosticInfoCollection m_inputArgumentDiagnosticInfos;
		private VariantCollection m_outputArguments;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CallMethodResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_inputArgumentResults = new StatusCodeCollection();
			m_inputArgumentDiagnosticInfos = new DiagnosticInfoCollection();
			m_outputArguments = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="InputArgumentResults", IsRequired=false, Order=2)]
		public StatusCodeCollection InputArgumentResults
		{
			get { return m_inputArgumentResults;  }
			set { m_inputArgumentResults = value; }
		}
		/// <remarks />
		[DataMember(Name="InputArgumentDiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection InputArgumentDiagnosticInfos
		{
			get { return m_inputArgumentDiagnosticInfos;  }
			set { m_inputArgumentDiagnosticInfos = value; }
		}
		/// <remarks />
		[DataMember(Name="OutputArguments", IsRequired=false, Order=4)]
		public VariantCollection OutputArguments
		{
			get { return m_outputArguments;  }
			set { m_outputArguments = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CallMethodResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CallMethodResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CallMethodResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("InputArgumentResults", InputArgumentResults);
			encoder.WriteDiagnosticInfoArray("InputArgumentDiagnosticInfos", InputArgumentDiagnosticInfos);
			encoder.WriteVariantArray("OutputArguments", OutputArguments);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			InputArgumentResults = decoder.ReadStatusCodeArray("InputArgumentResults");
			InputArgumentDiagnosticInfos = decoder.ReadDiagnosticInfoArray("InputArgumentDiagnosticInfos");
			OutputArguments = decoder.ReadVariantArray("OutputArguments");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CallMethodResult value = encodeable as CallMethodResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_inputArgumentResults, value.m_inputArgumentResults)) return false;
			if (!TypeUtils.IsEqual(m_inputArgumentDiagnosticInfos, value.m_inputArgumentDiagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_outputArguments, value.m_outputArguments)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CallMethodResult clone = (CallMethodResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_inputArgumentResults = (StatusCodeCollection)TypeUtils.Clone(this.m_inputArgumentResults);
			clone.m_inputArgumentDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_inputArgumentDiagnosticInfos);
			clone.m_outputArguments = (VariantCollection)TypeUtils.Clone(this.m_outputArguments);
			return clone;
		}
		#endregion
	}

	#region CallMethodResultCollection Class
	/// <summary>
	/// A collection of CallMethodResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCallMethodResult", Namespace = Namespaces.OpcUaXsd, ItemName="CallMethodResult")]
	public class CallMethodResultCollection : List<CallMethodResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public CallMethodResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public CallMethodResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public CallMethodResultCollection(IEnumerable<CallMethodResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator CallMethodResultCollection(CallMethodResult[] values)
		{
			if (values != null)
			{
				return new CallMethodResultCollection(values);
			}

			return new CallMethodResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator CallMethodResult[](CallMethodResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			CallMethodResultCollection clone = new CallMethodResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((CallMethodResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The base of the monitoring filters.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoringFilter : IEncodeable, ICloneable
	{
		#region Private Fields
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoringFilter()
		{
			Initialize();
		}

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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoringFilter; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoringFilter_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoringFilter_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoringFilter value = encodeable as MonitoringFilter;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoringFilter clone = (MonitoringFilter)this.MemberwiseClone();

			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A filter of data changes.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DataChangeFilter : MonitoringFilter
	{
		#region Private Fields
		private DataChangeTrigger m_trigger;
		private uint m_deadbandType;
		private double m_deadbandValue;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataChangeFilter()
		{
			Initialize();
		}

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
			m_trigger = default(DataChangeTrigger);
			m_deadbandType = default(uint);
			m_deadbandValue = default(double);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Trigger", IsRequired=false, Order=1)]
		public DataChangeTrigger Trigger
		{
			get { return m_trigger;  }
			set { m_trigger = value; }
		}
		/// <remarks />
		[DataMember(Name="DeadbandType", IsRequired=false, Order=2)]
		public uint DeadbandType
		{
			get { return m_deadbandType;  }
			set { m_deadbandType = value; }
		}
		/// <remarks />
		[DataMember(Name="DeadbandValue", IsRequired=false, Order=3)]
		public double DeadbandValue
		{
			get { return m_deadbandValue;  }
			set { m_deadbandValue = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DataChangeFilter; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DataChangeFilter_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DataChangeFilter_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEnumerated("Trigger", Trigger);
			encoder.WriteUInt32("DeadbandType", DeadbandType);
			encoder.WriteDouble("DeadbandValue", DeadbandValue);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Trigger = (DataChangeTrigger)decoder.ReadEnumerated("Trigger", typeof(DataChangeTrigger));
			DeadbandType = decoder.ReadUInt32("DeadbandType");
			DeadbandValue = decoder.ReadDouble("DeadbandValue");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DataChangeFilter value = encodeable as DataChangeFilter;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_trigger, value.m_trigger)) return false;
			if (!TypeUtils.IsEqual(m_deadbandType, value.m_deadbandType)) return false;
			if (!TypeUtils.IsEqual(m_deadbandValue, value.m_deadbandValue)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DataChangeFilter clone = (DataChangeFilter)base.Clone();

			clone.m_trigger = (DataChangeTrigger)TypeUtils.Clone(this.m_trigger);
			clone.m_deadbandType = (uint)TypeUtils.Clone(this.m_deadbandType);
			clone.m_deadbandValue = (double)TypeUtils.Clone(this.m_deadbandValue);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A filter of events.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EventFilter : MonitoringFilter
	{
		#region Private Fields
		private SimpleAttributeOperandCollection m_selectClauses;
		private ContentFilter m_whereClause;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventFilter()
		{
			Initialize();
		}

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
			m_selectClauses = new SimpleAttributeOperandCollection();
			m_whereClause = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="SelectClauses", IsRequired=false, Order=1)]
		public SimpleAttributeOperandCollection SelectClauses
		{
			get { return m_selectClauses;  }
			set { m_selectClauses = value; }
		}
		/// <remarks />
		[DataMember(Name="WhereClause", IsRequired=false, Order=2)]
		public ContentFilter WhereClause
		{
			get { return m_whereClause;  }
			set { m_whereClause = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EventFilter; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EventFilter_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EventFilter_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("SelectClauses", SelectClauses?.ToArray(), typeof(SimpleAttributeOperand));
			encoder.WriteEncodeable("WhereClause", WhereClause, typeof(ContentFilter));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			SelectClauses = (SimpleAttributeOperandCollection)(SimpleAttributeOperand[])decoder.ReadEncodeableArray("SelectClauses", typeof(SimpleAttributeOperand));
			WhereClause = (ContentFilter)decoder.ReadEncodeable("WhereClause", typeof(ContentFilter));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EventFilter value = encodeable as EventFilter;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_selectClauses, value.m_selectClauses)) return false;
			if (!TypeUtils.IsEqual(m_whereClause, value.m_whereClause)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EventFilter clone = (EventFilter)base.Clone();

			clone.m_selectClauses = (SimpleAttributeOperandCollection)TypeUtils.Clone(this.m_selectClauses);
			clone.m_whereClause = (ContentFilter)TypeUtils.Clone(this.m_whereClause);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The configuration of an aggregate.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AggregateConfiguration : IEncodeable, ICloneable
	{
		#region Private Fields
		private bool m_useServerCapabilitiesDefaults;
		private bool m_treatUncertainAsBad;
		private byte m_percentDataBad;
		private byte m_percentDataGood;
		private bool m_useSlopedExtrapolation;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AggregateConfiguration()
		{
			Initialize();
		}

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
			m_useServerCapabilitiesDefaults = default(bool);
			m_treatUncertainAsBad = default(bool);
			m_percentDataBad = default(byte);
			m_percentDataGood = default(byte);
			m_useSlopedExtrapolation = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="UseServerCapabilitiesDefaults", IsRequired=false, Order=1)]
		public bool UseServerCapabilitiesDefaults
		{
			get { return m_useServerCapabilitiesDefaults;  }
			set { m_useServerCapabilitiesDefaults = value; }
		}
		/// <remarks />
		[DataMember(Name="TreatUncertainAsBad", IsRequired=false, Order=2)]
		public bool TreatUncertainAsBad
		{
			get { return m_treatUncertainAsBad;  }
			set { m_treatUncertainAsBad = value; }
		}
		/// <remarks />
		[DataMember(Name="PercentDataBad", IsRequired=false, Order=3)]
		public byte PercentDataBad
		{
			get { return m_percentDataBad;  }
			set { m_percentDataBad = value; }
		}
		/// <remarks />
		[DataMember(Name="PercentDataGood", IsRequired=false, Order=4)]
		public byte PercentDataGood
		{
			get { return m_percentDataGood;  }
			set { m_percentDataGood = value; }
		}
		/// <remarks />
		[DataMember(Name="UseSlopedExtrapolation", IsRequired=false, Order=5)]
		public bool UseSlopedExtrapolation
		{
			get { return m_useSlopedExtrapolation;  }
			set { m_useSlopedExtrapolation = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AggregateConfiguration; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AggregateConfiguration_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AggregateConfiguration_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteBoolean("UseServerCapabilitiesDefaults", UseServerCapabilitiesDefaults);
			encoder.WriteBoolean("TreatUncertainAsBad", TreatUncertainAsBad);
			encoder.WriteByte("PercentDataBad", PercentDataBad);
			encoder.WriteByte("PercentDataGood", PercentDataGood);
			encoder.WriteBoolean("UseSlopedExtrapolation", UseSlopedExtrapolation);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			UseServerCapabilitiesDefaults = decoder.ReadBoolean("UseServerCapabilitiesDefaults");
			TreatUncertainAsBad = decoder.ReadBoolean("TreatUncertainAsBad");
			PercentDataBad = decoder.ReadByte("PercentDataBad");
			PercentDataGood = decoder.ReadByte("PercentDataGood");
			UseSlopedExtrapolation = decoder.ReadBoolean("UseSlopedExtrapolation");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AggregateConfiguration value = encodeable as AggregateConfiguration;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_useServerCapabilitiesDefaults, value.m_useServerCapabilitiesDefaults)) return false;
			if (!TypeUtils.IsEqual(m_treatUncertainAsBad, value.m_treatUncertainAsBad)) return false;
			if (!TypeUtils.IsEqual(m_percentDataBad, value.m_percentDataBad)) return false;
			if (!TypeUtils.IsEqual(m_percentDataGood, value.m_percentDataGood)) return false;
			if (!TypeUtils.IsEqual(m_useSlopedExtrapolation, value.m_useSlopedExtrapolation)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AggregateConfiguration clone = (AggregateConfiguration)this.MemberwiseClone();

			clone.m_useServerCapabilitiesDefaults = (bool)TypeUtils.Clone(this.m_useServerCapabilitiesDefaults);
			clone.m_treatUncertainAsBad = (bool)TypeUtils.Clone(this.m_treatUncertainAsBad);
			clone.m_percentDataBad = (byte)TypeUtils.Clone(this.m_percentDataBad);
			clone.m_percentDataGood = (byte)TypeUtils.Clone(this.m_percentDataGood);
			clone.m_useSlopedExtrapolation = (bool)TypeUtils.Clone(this.m_useSlopedExtrapolation);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The base of the monitoring filter results.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoringFilterResult : IEncodeable, ICloneable
	{
		#region Private Fields
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoringFilterResult()
		{
			Initialize();
		}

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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoringFilterResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoringFilterResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoringFilterResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoringFilterResult value = encodeable as MonitoringFilterResult;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoringFilterResult clone = (MonitoringFilterResult)this.MemberwiseClone();

			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The result of checking an event filter.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EventFilterResult : MonitoringFilterResult
	{
		#region Private Fields
		private StatusCodeCollection m_selectClauseResults;
		private DiagnosticInfoCollection m_selectClauseDiagnosticInfos;
		private ContentFilterResult m_whereClauseResult;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventFilterResult()
		{
			Initialize();
		}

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
			m_selectClauseResults = new StatusCodeCollection();
			m_selectClauseDiagnosticInfos = new DiagnosticInfoCollection();
			m_whereClauseResult = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="SelectClauseResults", IsRequired=false, Order=1)]
		public StatusCodeCollection SelectClauseResults
		{
			get { return m_selectClauseResults;  }
			set { m_selectClauseResults = value; }
		}
		/// <remarks />
		[DataMember(Name="SelectClauseDiagnosticInfos", IsRequired=false, Order=2)]
		public DiagnosticInfoCollection SelectClauseDiagnosticInfos
		{
			get { return m_selectClauseDiagnosticInfos;  }
			set { m_selectClauseDiagnosticInfos = value; }
		}
		/// <remarks />
		[DataMember(Name="WhereClauseResult", IsRequired=false, Order=3)]
		public ContentFilterResult WhereClauseResult
		{
			get { return m_whereClauseResult;  }
			set { m_whereClauseResult = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EventFilterResult; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EventFilterResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EventFilterResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCodeArray("SelectClauseResults", SelectClauseResults);
			encoder.WriteDiagnosticInfoArray("SelectClauseDiagnosticInfos", SelectClauseDiagnosticInfos);
			encoder.WriteEncodeable("WhereClauseResult", WhereClauseResult, typeof(ContentFilterResult));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			SelectClauseResults = decoder.ReadStatusCodeArray("SelectClauseResults");
			SelectClauseDiagnosticInfos = decoder.ReadDiagnosticInfoArray("SelectClauseDiagnosticInfos");
			WhereClauseResult = (ContentFilterResult)decoder.ReadEncodeable("WhereClauseResult", typeof(ContentFilterResult));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EventFilterResult value = encodeable as EventFilterResult;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_selectClauseResults, value.m_selectClauseResults)) return false;
			if (!TypeUtils.IsEqual(m_selectClauseDiagnosticInfos, value.m_selectClauseDiagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_whereClauseResult, value.m_whereClauseResult)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EventFilterResult clone = (EventFilterResult)base.Clone();

			clone.m_selectClauseResults = (StatusCodeCollection)TypeUtils.Clone(this.m_selectClauseResults);
			clone.m_selectClauseDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_selectClauseDiagnosticInfos);
			clone.m_whereClauseResult = (ContentFilterResult)TypeUtils.Clone(this.m_whereClauseResult);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The parameters of a monitored item.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoringParameters : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_clientHandle;
		private double m_samplingInterval;
		private ExtensionObject m_filter;
		private uint m_queueSize;
		private bool m_discardOldest;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoringParameters()
		{
			Initialize();
		}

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
			m_clientHandle = default(uint);
			m_samplingInterval = default(double);
			m_filter = null;
			m_queueSize = default(uint);
			m_discardOldest = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ClientHandle", IsRequired=false, Order=1)]
		public uint ClientHandle
		{
			get { return m_clientHandle;  }
			set { m_clientHandle = value; }
		}
		/// <remarks />
		[DataMember(Name="SamplingInterval", IsRequired=false, Order=2)]
		public double SamplingInterval
		{
			get { return m_samplingInterval;  }
			set { m_samplingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="Filter", IsRequired=false, Order=3)]
		public ExtensionObject Filter
		{
			get { return m_filter;  }
			set { m_filter = value; }
		}
		/// <remarks />
		[DataMember(Name="QueueSize", IsRequired=false, Order=4)]
		public uint QueueSize
		{
			get { return m_queueSize;  }
			set { m_queueSize = value; }
		}
		/// <remarks />
		[DataMember(Name="DiscardOldest", IsRequired=false, Order=5)]
		public bool DiscardOldest
		{
			get { return m_discardOldest;  }
			set { m_discardOldest = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoringParameters; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoringParameters_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoringParameters_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("ClientHandle", ClientHandle);
			encoder.WriteDouble("SamplingInterval", SamplingInterval);
			encoder.WriteExtensionObject("Filter", Filter);
			encoder.WriteUInt32("QueueSize", QueueSize);
			encoder.WriteBoolean("DiscardOldest", DiscardOldest);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ClientHandle = decoder.ReadUInt32("ClientHandle");
			SamplingInterval = decoder.ReadDouble("SamplingInterval");
			Filter = decoder.ReadExtensionObject("Filter");
			QueueSize = decoder.ReadUInt32("QueueSize");
			DiscardOldest = decoder.ReadBoolean("DiscardOldest");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoringParameters value = encodeable as MonitoringParameters;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_clientHandle, value.m_clientHandle)) return false;
			if (!TypeUtils.IsEqual(m_samplingInterval, value.m_samplingInterval)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;
			if (!TypeUtils.IsEqual(m_queueSize, value.m_queueSize)) return false;
			if (!TypeUtils.IsEqual(m_discardOldest, value.m_discardOldest)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoringParameters clone = (MonitoringParameters)this.MemberwiseClone();

			clone.m_clientHandle = (uint)TypeUtils.Clone(this.m_clientHandle);
			clone.m_samplingInterval = (double)TypeUtils.Clone(this.m_samplingInterval);
			clone.m_filter = (ExtensionObject)TypeUtils.Clone(this.m_filter);
			clone.m_queueSize = (uint)TypeUtils.Clone(this.m_queueSize);
			clone.m_discardOldest = (bool)TypeUtils.Clone(this.m_discardOldest);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The result of creating a monitored item.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoredItemCreateResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private uint m_monitoredItemId;
		private double m_revisedSamplingInterval;
		private uint m_revisedQueueSize;
		private ExtensionObject m_filterResult;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemCreateResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_monitoredItemId = default(uint);
			m_revisedSamplingInterval = default(double);
			m_revisedQueueSize = default(uint);
			m_filterResult = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="MonitoredItemId", IsRequired=false, Order=2)]
		public uint MonitoredItemId
		{
			get { return m_monitoredItemId;  }
			set { m_monitoredItemId = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedSamplingInterval", IsRequired=false, Order=3)]
		public double RevisedSamplingInterval
		{
			get { return m_revisedSamplingInterval;  }
			set { m_revisedSamplingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedQueueSize", IsRequired=false, Order=4)]
		public uint RevisedQueueSize
		{
			get { return m_revisedQueueSize;  }
			set { m_revisedQueueSize = value; }
		}
		/// <remarks />
		[DataMember(Name="FilterResult", IsRequired=false, Order=5)]
		public ExtensionObject FilterResult
		{
			get { return m_filterResult;  }
			set { m_filterResult = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoredItemCreateResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoredItemCreateResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoredItemCreateResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteUInt32("MonitoredItemId", MonitoredItemId);
			encoder.WriteDouble("RevisedSamplingInterval", RevisedSamplingInterval);
			encoder.WriteUInt32("RevisedQueueSize", RevisedQueueSize);
			encoder.WriteExtensionObject("FilterResult", FilterResult);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			MonitoredItemId = decoder.ReadUInt32("MonitoredItemId");
			RevisedSamplingInterval = decoder.ReadDouble("RevisedSamplingInterval");
			RevisedQueueSize = decoder.ReadUInt32("RevisedQueueSize");
			FilterResult = decoder.ReadExtensionObject("FilterResult");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoredItemCreateResult value = encodeable as MonitoredItemCreateResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_monitoredItemId, value.m_monitoredItemId)) return false;
			if (!TypeUtils.IsEqual(m_revisedSamplingInterval, value.m_revisedSamplingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedQueueSize, value.m_revisedQueueSize)) return false;
			if (!TypeUtils.IsEqual(m_filterResult, value.m_filterResult)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemCreateResult clone = (MonitoredItemCreateResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_monitoredItemId = (uint)TypeUtils.Clone(this.m_monitoredItemId);
			clone.m_revisedSamplingInterval = (double)TypeUtils.Clone(this.m_revisedSamplingInterval);
			clone.m_revisedQueueSize = (uint)TypeUtils.Clone(this.m_revisedQueueSize);
			clone.m_filterResult = (ExtensionObject)TypeUtils.Clone(this.m_filterResult);
			return clone;
		}
		#endregion
	}

	#region MonitoredItemCreateResultCollection Class
	/// <summary>
	/// A collection of MonitoredItemCreateResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoredItemCreateResult", Namespace = Namespaces.OpcUaXsd, ItemName="MonitoredItemCreateResult")]
	public class MonitoredItemCreateResultCollection : List<MonitoredItemCreateResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public MonitoredItemCreateResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public MonitoredItemCreateResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoredItemCreateResultCollection(IEnumerable<MonitoredItemCreateResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoredItemCreateResultCollection(MonitoredItemCreateResult[] values)
		{
			if (values != null)
			{
				return new MonitoredItemCreateResultCollection(values);
			}

			return new MonitoredItemCreateResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoredItemCreateResult[](MonitoredItemCreateResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			MonitoredItemCreateResultCollection clone = new MonitoredItemCreateResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoredItemCreateResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of modifying a monitored item.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoredItemModifyResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private double m_revisedSamplingInterval;
		private uint m_revisedQueueSize;
		private ExtensionObject m_filterResult;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemModifyResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_revisedSamplingInterval = default(double);
			m_revisedQueueSize = default(uint);
			m_filterResult = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedSamplingInterval", IsRequired=false, Order=2)]
		public double RevisedSamplingInterval
		{
			get { return m_revisedSamplingInterval;  }
			set { m_revisedSamplingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedQueueSize", IsRequired=false, Order=3)]
		public uint RevisedQueueSize
		{
			get { return m_revisedQueueSize;  }
			set { m_revisedQueueSize = value; }
		}
		/// <remarks />
		[DataMember(Name="FilterResult", IsRequired=false, Order=4)]
		public ExtensionObject FilterResult
		{
			get { return m_filterResult;  }
			set { m_filterResult = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoredItemModifyResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoredItemModifyResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoredItemModifyResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteDouble("RevisedSamplingInterval", RevisedSamplingInterval);
			encoder.WriteUInt32("RevisedQueueSize", RevisedQueueSize);
			encoder.WriteExtensionObject("FilterResult", FilterResult);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			RevisedSamplingInterval = decoder.ReadDouble("RevisedSamplingInterval");
			RevisedQueueSize = decoder.ReadUInt32("RevisedQueueSize");
			FilterResult = decoder.ReadExtensionObject("FilterResult");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoredItemModifyResult value = encodeable as MonitoredItemModifyResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_revisedSamplingInterval, value.m_revisedSamplingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedQueueSize, value.m_revisedQueueSize)) return false;
			if (!TypeUtils.IsEqual(m_filterResult, value.m_filterResult)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemModifyResult clone = (MonitoredItemModifyResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_revisedSamplingInterval = (double)TypeUtils.Clone(this.m_revisedSamplingInterval);
			clone.m_revisedQueueSize = (uint)TypeUtils.Clone(this.m_revisedQueueSize);
			clone.m_filterResult = (ExtensionObject)TypeUtils.Clone(this.m_filterResult);
			return clone;
		}
		#endregion
	}

	#region MonitoredItemModifyResultCollection Class
	/// <summary>
	/// A collection of MonitoredItemModifyResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoredItemModifyResult", Namespace = Namespaces.OpcUaXsd, ItemName="MonitoredItemModifyResult")]
	public class MonitoredItemModifyResultCollection : List<MonitoredItemModifyResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public MonitoredItemModifyResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public MonitoredItemModifyResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoredItemModifyResultCollection(IEnumerable<MonitoredItemModifyResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoredItemModifyResultCollection(MonitoredItemModifyResult[] values)
		{
			if (values != null)
			{
				return new MonitoredItemModifyResultCollection(values);
			}

			return new MonitoredItemModifyResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoredItemModifyResult[](MonitoredItemModifyResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			MonitoredItemModifyResultCollection clone = new MonitoredItemModifyResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoredItemModifyResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A message with the notifications of a subscription.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class NotificationMessage : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_sequenceNumber;
		private DateTime m_publishTime;
		private ExtensionObjectCollection m_notificationData;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NotificationMessage()
		{
			Initialize();
		}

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
			m_sequenceNumber = default(uint);
			m_publishTime = default(DateTime);
			m_notificationData = new ExtensionObjectCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="SequenceNumber", IsRequired=false, Order=1)]
		public uint SequenceNumber
		{
			get { return m_sequenceNumber;  }
			set { m_sequenceNumber = value; }
		}
		/// <remarks />
		[DataMember(Name="PublishTime", IsRequired=false, Order=2)]
		public DateTime PublishTime
		{
			get { return m_publishTime;  }
			set { m_publishTime = value; }
		}
		/// <remarks />
		[DataMember(Name="NotificationData", IsRequired=false, Order=3)]
		public ExtensionObjectCollection NotificationData
		{
			get { return m_notificationData;  }
			set { m_notificationData = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.NotificationMessage; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.NotificationMessage_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.NotificationMessage_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("SequenceNumber", SequenceNumber);
			encoder.WriteDateTime("PublishTime", PublishTime);
			encoder.WriteExtensionObjectArray("NotificationData", NotificationData);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			SequenceNumber = decoder.ReadUInt32("SequenceNumber");
			PublishTime = decoder.ReadDateTime("PublishTime");
			NotificationData = decoder.ReadExtensionObjectArray("NotificationData");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			NotificationMessage value = encodeable as NotificationMessage;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_sequenceNumber, value.m_sequenceNumber)) return false;
			if (!TypeUtils.IsEqual(m_publishTime, value.m_publishTime)) return false;
			if (!TypeUtils.IsEqual(m_notificationData, value.m_notificationData)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			NotificationMessage clone = (NotificationMessage)this.MemberwiseClone();

			clone.m_sequenceNumber = (uint)TypeUtils.Clone(this.m_sequenceNumber);
			clone.m_publishTime = (DateTime)TypeUtils.Clone(this.m_publishTime);
			clone.m_notificationData = (ExtensionObjectCollection)TypeUtils.Clone(this.m_notificationData);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The acknowledgement of a notification message.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SubscriptionAcknowledgement : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_subscriptionId;
		private uint m_sequenceNumber;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SubscriptionAcknowledgement()
		{
			Initialize();
		}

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
			m_subscriptionId = default(uint);
			m_sequenceNumber = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=1)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="SequenceNumber", IsRequired=false, Order=2)]
		public uint SequenceNumber
		{
			get { return m_sequenceNumber;  }
			set { m_sequenceNumber = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SubscriptionAcknowledgement; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SubscriptionAcknowledgement_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SubscriptionAcknowledgement_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32("SequenceNumber", SequenceNumber);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			SequenceNumber = decoder.ReadUInt32("SequenceNumber");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SubscriptionAcknowledgement value = encodeable as SubscriptionAcknowledgement;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_sequenceNumber, value.m_sequenceNumber)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SubscriptionAcknowledgement clone = (SubscriptionAcknowledgement)this.MemberwiseClone();

			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_sequenceNumber = (uint)TypeUtils.Clone(this.m_sequenceNumber);
			return clone;
		}
		#endregion
	}

	#region SubscriptionAcknowledgementCollection Class
	/// <summary>
	/// A collection of SubscriptionAcknowledgement objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfSubscriptionAcknowledgement", Namespace = Namespaces.OpcUaXsd, ItemName="SubscriptionAcknowledgement")]
	public class SubscriptionAcknowledgementCollection : List<SubscriptionAcknowledgement>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public SubscriptionAcknowledgementCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public SubscriptionAcknowledgementCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public SubscriptionAcknowledgementCollection(IEnumerable<SubscriptionAcknowledgement> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator SubscriptionAcknowledgementCollection(SubscriptionAcknowledgement[] values)
		{
			if (values != null)
			{
				return new SubscriptionAcknowledgementCollection(values);
			}

			return new SubscriptionAcknowledgementCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator SubscriptionAcknowledgement[](SubscriptionAcknowledgementCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			SubscriptionAcknowledgementCollection clone = new SubscriptionAcknowledgementCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((SubscriptionAcknowledgement)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of transferring a subscription.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class TransferResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private UInt32Collection m_availableSequenceNumbers;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TransferResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_availableSequenceNumbers = new UInt32Collection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="AvailableSequenceNumbers", IsRequired=false, Order=2)]
		public UInt32Collection AvailableSequenceNumbers
		{
			get { return m_availableSequenceNumbers;  }
			set { m_availableSequenceNumbers = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TransferResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TransferResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TransferResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteUInt32Array("AvailableSequenceNumbers", AvailableSequenceNumbers);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			AvailableSequenceNumbers = decoder.ReadUInt32Array("AvailableSequenceNumbers");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TransferResult value = encodeable as TransferResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_availableSequenceNumbers, value.m_availableSequenceNumbers)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TransferResult clone = (TransferResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_availableSequenceNumbers = (UInt32Collection)TypeUtils.Clone(this.m_availableSequenceNumbers);
			return clone;
		}
		#endregion
	}

	#region TransferResultCollection Class
	/// <summary>
	/// A collection of TransferResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfTransferResult", Namespace = Namespaces.OpcUaXsd, ItemName="TransferResult")]
	public class TransferResultCollection : List<TransferResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public TransferResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public TransferResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public TransferResultCollection(IEnumerable<TransferResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator TransferResultCollection(TransferResult[] values)
		{
			if (values != null)
			{
				return new TransferResultCollection(values);
			}

			return new TransferResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator TransferResult[](TransferResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			TransferResultCollection clone = new TransferResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((TransferResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The fields of an event.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EventFieldList : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_clientHandle;
		private VariantCollection m_eventFields;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventFieldList()
		{
			Initialize();
		}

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
			m_clientHandle = default(uint);
			m_eventFields = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ClientHandle", IsRequired=false, Order=1)]
		public uint ClientHandle
		{
			get { return m_clientHandle;  }
			set { m_clientHandle = value; }
		}
		/// <remarks />
		[DataMember(Name="EventFields", IsRequired=false, Order=2)]
		public VariantCollection EventFields
		{
			get { return m_eventFields;  }
			set { m_eventFields = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EventFieldList; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EventFieldList_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EventFieldList_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("ClientHandle", ClientHandle);
			encoder.WriteVariantArray("EventFields", EventFields);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ClientHandle = decoder.ReadUInt32("ClientHandle");
			EventFields = decoder.ReadVariantArray("EventFields");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EventFieldList value = encodeable as EventFieldList;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_clientHandle, value.m_clientHandle)) return false;
			if (!TypeUtils.IsEqual(m_eventFields, value.m_eventFields)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			EventFieldList clone = (EventFieldList)this.MemberwiseClone();

			clone.m_clientHandle = (uint)TypeUtils.Clone(this.m_clientHandle);
			clone.m_eventFields = (VariantCollection)TypeUtils.Clone(this.m_eventFields);
			return clone;
		}
		#endregion
	}

	#region EventFieldListCollection Class
	/// <summary>
	/// A collection of EventFieldList objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfEventFieldList", Namespace = Namespaces.OpcUaXsd, ItemName="EventFieldList")]
	public class EventFieldListCollection : List<EventFieldList>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public EventFieldListCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public EventFieldListCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public EventFieldListCollection(IEnumerable<EventFieldList> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator EventFieldListCollection(EventFieldList[] values)
		{
			if (values != null)
			{
				return new EventFieldListCollection(values);
			}

			return new EventFieldListCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator EventFieldList[](EventFieldListCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			EventFieldListCollection clone = new EventFieldListCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((EventFieldList)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The fields of an event read from the history.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryEventFieldList : IEncodeable, ICloneable
	{
		#region Private Fields
		private VariantCollection m_eventFields;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryEventFieldList()
		{
			Initialize();
		}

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
			m_eventFields = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="EventFields", IsRequired=false, Order=1)]
		public VariantCollection EventFields
		{
			get { return m_eventFields;  }
			set { m_eventFields = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryEventFieldList; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryEventFieldList_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryEventFieldList_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteVariantArray("EventFields", EventFields);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			EventFields = decoder.ReadVariantArray("EventFields");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryEventFieldList value = encodeable as HistoryEventFieldList;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_eventFields, value.m_eventFields)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryEventFieldList clone = (HistoryEventFieldList)this.MemberwiseClone();

			clone.m_eventFields = (VariantCollection)TypeUtils.Clone(this.m_eventFields);
			return clone;
		}
		#endregion
	}

	#region HistoryEventFieldListCollection Class
	/// <summary>
	/// A collection of HistoryEventFieldList objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryEventFieldList", Namespace = Namespaces.OpcUaXsd, ItemName="HistoryEventFieldList")]
	public class HistoryEventFieldListCollection : List<HistoryEventFieldList>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryEventFieldListCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public HistoryEventFieldListCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public HistoryEventFieldListCollection(IEnumerable<HistoryEventFieldList> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator HistoryEventFieldListCollection(HistoryEventFieldList[] values)
		{
			if (values != null)
			{
				return new HistoryEventFieldListCollection(values);
			}

			return new HistoryEventFieldListCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator HistoryEventFieldList[](HistoryEventFieldListCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			HistoryEventFieldListCollection clone = new HistoryEventFieldListCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((HistoryEventFieldList)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A software certificate with a digital signature.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SignedSoftwareCertificate : IEncodeable, ICloneable
	{
		#region Private Fields
		private byte[] m_certificateData;
		private byte[] m_signature;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SignedSoftwareCertificate()
		{
			Initialize();
		}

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
			m_certificateData = null;
			m_signature = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="CertificateData", IsRequired=false, Order=1)]
		public byte[] CertificateData
		{
			get { return m_certificateData;  }
			set { m_certificateData = value; }
		}
		/// <remarks />
		[DataMember(Name="Signature", IsRequired=false, Order=2)]
		public byte[] Signature
		{
			get { return m_signature;  }
			set { m_signature = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SignedSoftwareCertificate; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SignedSoftwareCertificate_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SignedSoftwareCertificate_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteByteString("CertificateData", CertificateData);
			encoder.WriteByteString("Signature", Signature);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			CertificateData = decoder.ReadByteString("CertificateData");
			Signature = decoder.ReadByteString("Signature");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SignedSoftwareCertificate value = encodeable as SignedSoftwareCertificate;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_certificateData, value.m_certificateData)) return false;
			if (!TypeUtils.IsEqual(m_signature, value.m_signature)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SignedSoftwareCertificate clone = (SignedSoftwareCertificate)this.MemberwiseClone();

			clone.m_certificateData = (byte[])TypeUtils.Clone(this.m_certificateData);
			clone.m_signature = (byte[])TypeUtils.Clone(this.m_signature);
			return clone;
		}
		#endregion
	}

	#region SignedSoftwareCertificateCollection Class
	/// <summary>
	/// A collection of SignedSoftwareCertificate objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfSignedSoftwareCertificate", Namespace = Namespaces.OpcUaXsd, ItemName="SignedSoftwareCertificate")]
	public class SignedSoftwareCertificateCollection : List<SignedSoftwareCertificate>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public SignedSoftwareCertificateCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public SignedSoftwareCertificateCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public SignedSoftwareCertificateCollection(IEnumerable<SignedSoftwareCertificate> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator SignedSoftwareCertificateCollection(SignedSoftwareCertificate[] values)
		{
			if (values != null)
			{
				return new SignedSoftwareCertificateCollection(values);
			}

			return new SignedSoftwareCertificateCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator SignedSoftwareCertificate[](SignedSoftwareCertificateCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			SignedSoftwareCertificateCollection clone = new SignedSoftwareCertificateCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((SignedSoftwareCertificate)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A digital signature.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SignatureData : IEncodeable, ICloneable
	{
		#region Private Fields
		private string m_algorithm;
		private byte[] m_signature;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SignatureData()
		{
			Initialize();
		}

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
			m_algorithm = null;
			m_signature = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Algorithm", IsRequired=false, Order=1)]
		public string Algorithm
		{
			get { return m_algorithm;  }
			set { m_algorithm = value; }
		}
		/// <remarks />
		[DataMember(Name="Signature", IsRequired=false, Order=2)]
		public byte[] Signature
		{
			get { return m_signature;  }
			set { m_signature = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SignatureData; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SignatureData_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SignatureData_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteString("Algorithm", Algorithm);
			encoder.WriteByteString("Signature", Signature);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Algorithm = decoder.ReadString("Algorithm");
			Signature = decoder.ReadByteString("Signature");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SignatureData value = encodeable as SignatureData;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_algorithm, value.m_algorithm)) return false;
			if (!TypeUtils.IsEqual(m_signature, value.m_signature)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SignatureData clone = (SignatureData)this.MemberwiseClone();

			clone.m_algorithm = (string)TypeUtils.Clone(this.m_algorithm);
			clone.m_signature = (byte[])TypeUtils.Clone(this.m_signature);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The base of the user identity tokens.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class UserIdentityToken : IEncodeable, ICloneable
	{
		#region Private Fields
		private string m_policyId;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UserIdentityToken()
		{
			Initialize();
		}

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
			m_policyId = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="PolicyId", IsRequired=false, Order=1)]
		public string PolicyId
		{
			get { return m_policyId;  }
			set { m_policyId = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UserIdentityToken; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UserIdentityToken_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UserIdentityToken_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteString("PolicyId", PolicyId);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			PolicyId = decoder.ReadString("PolicyId");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UserIdentityToken value = encodeable as UserIdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_policyId, value.m_policyId)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			UserIdentityToken clone = (UserIdentityToken)this.MemberwiseClone();

			clone.m_policyId = (string)TypeUtils.Clone(this.m_policyId);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A node to add.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AddNodesItem : IEncodeable, ICloneable
	{
		#region Private Fields
		private ExpandedNodeId m_parentNodeId;
		private NodeId m_referenceTypeId;
		private ExpandedNodeId m_requestedNewNodeId;
		private QualifiedName m_browseName;
		private NodeClass m_nodeClass;
		private ExtensionObject m_nodeAttributes;
		private ExpandedNodeId m_typeDefinition;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddNodesItem()
		{
			Initialize();
		}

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
			m_parentNodeId = null;
			m_referenceTypeId = null;
			m_requestedNewNodeId = null;
			m_browseName = null;
			m_nodeClass = default(NodeClass);
			m_nodeAttributes = null;
			m_typeDefinition = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ParentNodeId", IsRequired=false, Order=1)]
		public ExpandedNodeId ParentNodeId
		{
			get { return m_parentNodeId;  }
			set { m_parentNodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="ReferenceTypeId", IsRequired=false, Order=2)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId;  }
			set { m_referenceTypeId = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedNewNodeId", IsRequired=false, Order=3)]
		public ExpandedNodeId RequestedNewNodeId
		{
			get { return m_requestedNewNodeId;  }
			set { m_requestedNewNodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="BrowseName", IsRequired=false, Order=4)]
		public QualifiedName BrowseName
		{
			get { return m_browseName;  }
			set { m_browseName = value; }
		}
		/// <remarks />
		[DataMember(Name="NodeClass", IsRequired=false, Order=5)]
		public NodeClass NodeClass
		{
			get { return m_nodeClass;  }
			set { m_nodeClass = value; }
		}
		/// <remarks />
		[DataMember(Name="NodeAttributes", IsRequired=false, Order=6)]
		public ExtensionObject NodeAttributes
		{
			get { return m_nodeAttributes;  }
			set { m_nodeAttributes = value; }
		}
		/// <remarks />
		[DataMember(Name="TypeDefinition", IsRequired=false, Order=7)]
		public ExpandedNodeId TypeDefinition
		{
			get { return m_typeDefinition;  }
			set { m_typeDefinition = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AddNodesItem; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AddNodesItem_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AddNodesItem_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteExpandedNodeId("ParentNodeId", ParentNodeId);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteExpandedNodeId("RequestedNewNodeId", RequestedNewNodeId);
			encoder.WriteQualifiedName("BrowseName", BrowseName);
			encoder.WriteEnumerated("NodeClass", NodeClass);
			encoder.WriteExtensionObject("NodeAttributes", NodeAttributes);
			encoder.WriteExpandedNodeId("TypeDefinition", TypeDefinition);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ParentNodeId = decoder.ReadExpandedNodeId("ParentNodeId");
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			RequestedNewNodeId = decoder.ReadExpandedNodeId("RequestedNewNodeId");
			BrowseName = decoder.ReadQualifiedName("BrowseName");
			NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
			NodeAttributes = decoder.ReadExtensionObject("NodeAttributes");
			TypeDefinition = decoder.ReadExpandedNodeId("TypeDefinition");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddNodesItem value = encodeable as AddNodesItem;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_parentNodeId, value.m_parentNodeId)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_requestedNewNodeId, value.m_requestedNewNodeId)) return false;
			if (!TypeUtils.IsEqual(m_browseName, value.m_browseName)) return false;
			if (!TypeUtils.IsEqual(m_nodeClass, value.m_nodeClass)) return false;
			if (!TypeUtils.IsEqual(m_nodeAttributes, value.m_nodeAttributes)) return false;
			if (!TypeUtils.IsEqual(m_typeDefinition, value.m_typeDefinition)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddNodesItem clone = (AddNodesItem)this.MemberwiseClone();

			clone.m_parentNodeId = (ExpandedNodeId)TypeUtils.Clone(this.m_parentNodeId);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(this.m_referenceTypeId);
			clone.m_requestedNewNodeId = (ExpandedNodeId)TypeUtils.Clone(this.m_requestedNewNodeId);
			clone.m_browseName = (QualifiedName)TypeUtils.Clone(this.m_browseName);
			clone.m_nodeClass = (NodeClass)TypeUtils.Clone(this.m_nodeClass);
			clone.m_nodeAttributes = (ExtensionObject)TypeUtils.Clone(this.m_nodeAttributes);
			clone.m_typeDefinition = (ExpandedNodeId)TypeUtils.Clone(this.m_typeDefinition);
			return clone;
		}
		#endregion
	}

	#region AddNodesItemCollection Class
	/// <summary>
	/// A collection of AddNodesItem objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddNodesItem", Namespace = Namespaces.OpcUaXsd, ItemName="AddNodesItem")]
	public class AddNodesItemCollection : List<AddNodesItem>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public AddNodesItemCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public AddNodesItemCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public AddNodesItemCollection(IEnumerable<AddNodesItem> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator AddNodesItemCollection(AddNodesItem[] values)
		{
			if (values != null)
			{
				return new AddNodesItemCollection(values);
			}

			return new AddNodesItemCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator AddNodesItem[](AddNodesItemCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			AddNodesItemCollection clone = new AddNodesItemCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((AddNodesItem)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A reference to add.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AddReferencesItem : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_sourceNodeId;
		private NodeId m_referenceTypeId;
		private bool m_isForward;
		private string m_targetServerUri;
		private ExpandedNodeId m_targetNodeId;
		private NodeClass m_targetNodeClass;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddReferencesItem()
		{
			Initialize();
		}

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
			m_sourceNodeId = null;
			m_referenceTypeId = null;
			m_isForward = default(bool);
			m_targetServerUri = null;
			m_targetNodeId = null;
			m_targetNodeClass = default(NodeClass);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="SourceNodeId", IsRequired=false, Order=1)]
		public NodeId SourceNodeId
		{
			get { return m_sourceNodeId;  }
			set { m_sourceNodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="ReferenceTypeId", IsRequired=false, Order=2)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId;  }
			set { m_referenceTypeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IsForward", IsRequired=false, Order=3)]
		public bool IsForward
		{
			get { return m_isForward;  }
			set { m_isForward = value; }
		}
		/// <remarks />
		[DataMember(Name="TargetServerUri", IsRequired=false, Order=4)]
		public string TargetServerUri
		{
			get { return m_targetServerUri;  }
			set { m_targetServerUri = value; }
		}
		/// <remarks />
		[DataMember(Name="TargetNodeId", IsRequired=false, Order=5)]
		public ExpandedNodeId TargetNodeId
		{
			get { return m_targetNodeId;  }
			set { m_targetNodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="TargetNodeClass", IsRequired=false, Order=6)]
		public NodeClass TargetNodeClass
		{
			get { return m_targetNodeClass;  }
			set { m_targetNodeClass = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AddReferencesItem; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AddReferencesItem_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AddReferencesItem_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("SourceNodeId", SourceNodeId);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IsForward", IsForward);
			encoder.WriteString("TargetServerUri", TargetServerUri);
			encoder.WriteExpandedNodeId("TargetNodeId", TargetNodeId);
			encoder.WriteEnumerated("TargetNodeClass", TargetNodeClass);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			SourceNodeId = decoder.ReadNodeId("SourceNodeId");
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsForward = decoder.ReadBoolean("IsForward");
			TargetServerUri = decoder.ReadString("TargetServerUri");
			TargetNodeId = decoder.ReadExpandedNodeId("TargetNodeId");
			TargetNodeClass = (NodeClass)decoder.ReadEnumerated("TargetNodeClass", typeof(NodeClass));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddReferencesItem value = encodeable as AddReferencesItem;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_sourceNodeId, value.m_sourceNodeId)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isForward, value.m_isForward)) return false;
			if (!TypeUtils.IsEqual(m_targetServerUri, value.m_targetServerUri)) return false;
			if (!TypeUtils.IsEqual(m_targetNodeId, value.m_targetNodeId)) return false;
			if (!TypeUtils.IsEqual(m_targetNodeClass, value.m_targetNodeClass)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddReferencesItem clone = (AddReferencesItem)this.MemberwiseClone();

			clone.m_sourceNodeId = (NodeId)TypeUtils.Clone(this.m_sourceNodeId);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(this.m_referenceTypeId);
			clone.m_isForward = (bool)TypeUtils.Clone(this.m_isForward);
			clone.m_targetServerUri = (string)TypeUtils.Clone(this.m_targetServerUri);
			clone.m_targetNodeId = (ExpandedNodeId)TypeUtils.Clone(this.m_targetNodeId);
			clone.m_targetNodeClass = (NodeClass)TypeUtils.Clone(this.m_targetNodeClass);
			return clone;
		}
		#endregion
	}

	#region AddReferencesItemCollection Class
	/// <summary>
	/// A collection of AddReferencesItem objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddReferencesItem", Namespace = Namespaces.OpcUaXsd, ItemName="AddReferencesItem")]
	public class AddReferencesItemCollection : List<AddReferencesItem>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public AddReferencesItemCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public AddReferencesItemCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public AddReferencesItemCollection(IEnumerable<AddReferencesItem> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator AddReferencesItemCollection(AddReferencesItem[] values)
		{
			if (values != null)
			{
				return new AddReferencesItemCollection(values);
			}

			return new AddReferencesItemCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator AddReferencesItem[](AddReferencesItemCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			AddReferencesItemCollection clone = new AddReferencesItemCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((AddReferencesItem)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A node to delete.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteNodesItem : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_nodeId;
		private bool m_deleteTargetReferences;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteNodesItem()
		{
			Initialize();
		}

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
			m_nodeId = null;
			m_deleteTargetReferences = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NodeId", IsRequired=false, Order=1)]
		public NodeId NodeId
		{
			get { return m_nodeId;  }
			set { m_nodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="DeleteTargetReferences", IsRequired=false, Order=2)]
		public bool DeleteTargetReferences
		{
			get { return m_deleteTargetReferences;  }
			set { m_deleteTargetReferences = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteNodesItem; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteNodesItem_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteNodesItem_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteBoolean("DeleteTargetReferences", DeleteTargetReferences);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NodeId = decoder.ReadNodeId("NodeId");
			DeleteTargetReferences = decoder.ReadBoolean("DeleteTargetReferences");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteNodesItem value = encodeable as DeleteNodesItem;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_deleteTargetReferences, value.m_deleteTargetReferences)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteNodesItem clone = (DeleteNodesItem)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(this.m_nodeId);
			clone.m_deleteTargetReferences = (bool)TypeUtils.Clone(this.m_deleteTargetReferences);
			return clone;
		}
		#endregion
	}

	#region DeleteNodesItemCollection Class
	/// <summary>
	/// A collection of DeleteNodesItem objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfDeleteNodesItem", Namespace = Namespaces.OpcUaXsd, ItemName="DeleteNodesItem")]
	public class DeleteNodesItemCollection : List<DeleteNodesItem>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public DeleteNodesItemCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public DeleteNodesItemCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public DeleteNodesItemCollection(IEnumerable<DeleteNodesItem> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator DeleteNodesItemCollection(DeleteNodesItem[] values)
		{
			if (values != null)
			{
				return new DeleteNodesItemCollection(values);
			}

			return new DeleteNodesItemCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator DeleteNodesItem[](DeleteNodesItemCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			DeleteNodesItemCollection clone = new DeleteNodesItemCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((DeleteNodesItem)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A reference to delete.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteReferencesItem : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_sourceNodeId;
		private NodeId m_referenceTypeId;
		private bool m_isForward;
		private ExpandedNodeId m_targetNodeId;
		private bool m_deleteBidirectional;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteReferencesItem()
		{
			Initialize();
		}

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
			m_sourceNodeId = null;
			m_referenceTypeId = null;
			m_isForward = default(bool);
			m_targetNodeId = null;
			m_deleteBidirectional = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="SourceNodeId", IsRequired=false, Order=1)]
		public NodeId SourceNodeId
		{
			get { return m_sourceNodeId;  }
			set { m_sourceNodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="ReferenceTypeId", IsRequired=false, Order=2)]
		public NodeId ReferenceTypeId
		{
			get { return m_referenceTypeId;  }
			set { m_referenceTypeId = value; }
		}
		/// <remarks />
		[DataMember(Name="IsForward", IsRequired=false, Order=3)]
		public bool IsForward
		{
			get { return m_isForward;  }
			set { m_isForward = value; }
		}
		/// <remarks />
		[DataMember(Name="TargetNodeId", IsRequired=false, Order=4)]
		public ExpandedNodeId TargetNodeId
		{
			get { return m_targetNodeId;  }
			set { m_targetNodeId = value; }
		}
		/// <remarks />
		[DataMember(Name="DeleteBidirectional", IsRequired=false, Order=5)]
		public bool DeleteBidirectional
		{
			get { return m_deleteBidirectional;  }
			set { m_deleteBidirectional = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteReferencesItem; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteReferencesItem_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteReferencesItem_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("SourceNodeId", SourceNodeId);
			encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
			encoder.WriteBoolean("IsForward", IsForward);
			encoder.WriteExpandedNodeId("TargetNodeId", TargetNodeId);
			encoder.WriteBoolean("DeleteBidirectional", DeleteBidirectional);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			SourceNodeId = decoder.ReadNodeId("SourceNodeId");
			ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
			IsForward = decoder.ReadBoolean("IsForward");
			TargetNodeId = decoder.ReadExpandedNodeId("TargetNodeId");
			DeleteBidirectional = decoder.ReadBoolean("DeleteBidirectional");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteReferencesItem value = encodeable as DeleteReferencesItem;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_sourceNodeId, value.m_sourceNodeId)) return false;
			if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
			if (!TypeUtils.IsEqual(m_isForward, value.m_isForward)) return false;
			if (!TypeUtils.IsEqual(m_targetNodeId, value.m_targetNodeId)) return false;
			if (!TypeUtils.IsEqual(m_deleteBidirectional, value.m_deleteBidirectional)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteReferencesItem clone = (DeleteReferencesItem)this.MemberwiseClone();

			clone.m_sourceNodeId = (NodeId)TypeUtils.Clone(this.m_sourceNodeId);
			clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(this.m_referenceTypeId);
			clone.m_isForward = (bool)TypeUtils.Clone(this.m_isForward);
			clone.m_targetNodeId = (ExpandedNodeId)TypeUtils.Clone(this.m_targetNodeId);
			clone.m_deleteBidirectional = (bool)TypeUtils.Clone(this.m_deleteBidirectional);
			return clone;
		}
		#endregion
	}

	#region DeleteReferencesItemCollection Class
	/// <summary>
	/// A collection of DeleteReferencesItem objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfDeleteReferencesItem", Namespace = Namespaces.OpcUaXsd, ItemName="DeleteReferencesItem")]
	public class DeleteReferencesItemCollection : List<DeleteReferencesItem>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public DeleteReferencesItemCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public DeleteReferencesItemCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public DeleteReferencesItemCollection(IEnumerable<DeleteReferencesItem> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator DeleteReferencesItemCollection(DeleteReferencesItem[] values)
		{
			if (values != null)
			{
				return new DeleteReferencesItemCollection(values);
			}

			return new DeleteReferencesItemCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator DeleteReferencesItem[](DeleteReferencesItemCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			DeleteReferencesItemCollection clone = new DeleteReferencesItemCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((DeleteReferencesItem)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of adding a node.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AddNodesResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private NodeId m_addedNodeId;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddNodesResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_addedNodeId = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="AddedNodeId", IsRequired=false, Order=2)]
		public NodeId AddedNodeId
		{
			get { return m_addedNodeId;  }
			set { m_addedNodeId = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AddNodesResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AddNodesResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AddNodesResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteNodeId("AddedNodeId", AddedNodeId);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			AddedNodeId = decoder.ReadNodeId("AddedNodeId");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddNodesResult value = encodeable as AddNodesResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_addedNodeId, value.m_addedNodeId)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddNodesResult clone = (AddNodesResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_addedNodeId = (NodeId)TypeUtils.Clone(this.m_addedNodeId);
			return clone;
		}
		#endregion
	}

	#region AddNodesResultCollection Class
	/// <summary>
	/// A collection of AddNodesResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfAddNodesResult", Namespace = Namespaces.OpcUaXsd, ItemName="AddNodesResult")]
	public class AddNodesResultCollection : List<AddNodesResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public AddNodesResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public AddNodesResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public AddNodesResultCollection(IEnumerable<AddNodesResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator AddNodesResultCollection(AddNodesResult[] values)
		{
			if (values != null)
			{
				return new AddNodesResultCollection(values);
			}

			return new AddNodesResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator AddNodesResult[](AddNodesResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			AddNodesResultCollection clone = new AddNodesResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((AddNodesResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// An argument of a method.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class Argument : IEncodeable, ICloneable
	{
		#region Private Fields
		private string m_name;
		private NodeId m_dataType;
		private int m_valueRank;
		private UInt32Collection m_arrayDimensions;
		private LocalizedText m_description;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Argument()
		{
			Initialize();
		}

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
			m_name = null;
			m_dataType = null;
			m_valueRank = default(int);
			m_arrayDimensions = new UInt32Collection();
			m_description = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Name", IsRequired=false, Order=1)]
		public string Name
		{
			get { return m_name;  }
			set { m_name = value; }
		}
		/// <remarks />
		[DataMember(Name="DataType", IsRequired=false, Order=2)]
		public NodeId DataType
		{
			get { return m_dataType;  }
			set { m_dataType = value; }
		}
		/// <remarks />
		[DataMember(Name="ValueRank", IsRequired=false, Order=3)]
		public int ValueRank
		{
			get { return m_valueRank;  }
			set { m_valueRank = value; }
		}
		/// <remarks />
		[DataMember(Name="ArrayDimensions", IsRequired=false, Order=4)]
		public UInt32Collection ArrayDimensions
		{
			get { return m_arrayDimensions;  }
			set { m_arrayDimensions = value; }
		}
		/// <remarks />
		[DataMember(Name="Description", IsRequired=false, Order=5)]
		public LocalizedText Description
		{
			get { return m_description;  }
			set { m_description = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.Argument; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.Argument_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.Argument_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteString("Name", Name);
			encoder.WriteNodeId("DataType", DataType);
			encoder.WriteInt32("ValueRank", ValueRank);
			encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
			encoder.WriteLocalizedText("Description", Description);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Name = decoder.ReadString("Name");
			DataType = decoder.ReadNodeId("DataType");
			ValueRank = decoder.ReadInt32("ValueRank");
			ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
			Description = decoder.ReadLocalizedText("Description");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			Argument value = encodeable as Argument;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
			if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
			if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			Argument clone = (Argument)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(this.m_name);
			clone.m_dataType = (NodeId)TypeUtils.Clone(this.m_dataType);
			clone.m_valueRank = (int)TypeUtils.Clone(this.m_valueRank);
			clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(this.m_arrayDimensions);
			clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);
			return clone;
		}
		#endregion
	}

	#region ArgumentCollection Class
	/// <summary>
	/// A collection of Argument objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfArgument", Namespace = Namespaces.OpcUaXsd, ItemName="Argument")]
	public class ArgumentCollection : List<Argument>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ArgumentCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ArgumentCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ArgumentCollection(IEnumerable<Argument> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ArgumentCollection(Argument[] values)
		{
			if (values != null)
			{
				return new ArgumentCollection(values);
			}

			return new ArgumentCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator Argument[](ArgumentCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ArgumentCollection clone = new ArgumentCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((Argument)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A value of an enumeration.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EnumValueType : IEncodeable, ICloneable
	{
		#region Private Fields
		private long m_value;
		private LocalizedText m_displayName;
		private LocalizedText m_description;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EnumValueType()
		{
			Initialize();
		}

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
			m_value = default(long);
			m_displayName = null;
			m_description = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Value", IsRequired=false, Order=1)]
		public long Value
		{
			get { return m_value;  }
			set { m_value = value; }
		}
		/// <remarks />
		[DataMember(Name="DisplayName", IsRequired=false, Order=2)]
		public LocalizedText DisplayName
		{
			get { return m_displayName;  }
			set { m_displayName = value; }
		}
		/// <remarks />
		[DataMember(Name="Description", IsRequired=false, Order=3)]
		public LocalizedText Description
		{
			get { return m_description;  }
			set { m_description = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EnumValueType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EnumValueType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EnumValueType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteInt64("Value", Value);
			encoder.WriteLocalizedText("DisplayName", DisplayName);
			encoder.WriteLocalizedText("Description", Description);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Value = decoder.ReadInt64("Value");
			DisplayName = decoder.ReadLocalizedText("DisplayName");
			Description = decoder.ReadLocalizedText("Description");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EnumValueType value = encodeable as EnumValueType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			EnumValueType clone = (EnumValueType)this.MemberwiseClone();

			clone.m_value = (long)TypeUtils.Clone(this.m_value);
			clone.m_displayName = (LocalizedText)TypeUtils.Clone(this.m_displayName);
			clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The engineering units of a value.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EUInformation : IEncodeable, ICloneable
	{
		#region Private Fields
		private string m_namespaceUri;
		private int m_unitId;
		private LocalizedText m_displayName;
		private LocalizedText m_description;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EUInformation()
		{
			Initialize();
		}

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
			m_namespaceUri = null;
			m_unitId = default(int);
			m_displayName = null;
			m_description = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="NamespaceUri", IsRequired=false, Order=1)]
		public string NamespaceUri
		{
			get { return m_namespaceUri;  }
			set { m_namespaceUri = value; }
		}
		/// <remarks />
		[DataMember(Name="UnitId", IsRequired=false, Order=2)]
		public int UnitId
		{
			get { return m_unitId;  }
			set { m_unitId = value; }
		}
		/// <remarks />
		[DataMember(Name="DisplayName", IsRequired=false, Order=3)]
		public LocalizedText DisplayName
		{
			get { return m_displayName;  }
			set { m_displayName = value; }
		}
		/// <remarks />
		[DataMember(Name="Description", IsRequired=false, Order=4)]
		public LocalizedText Description
		{
			get { return m_description;  }
			set { m_description = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EUInformation; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EUInformation_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EUInformation_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteString("NamespaceUri", NamespaceUri);
			encoder.WriteInt32("UnitId", UnitId);
			encoder.WriteLocalizedText("DisplayName", DisplayName);
			encoder.WriteLocalizedText("Description", Description);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			NamespaceUri = decoder.ReadString("NamespaceUri");
			UnitId = decoder.ReadInt32("UnitId");
			DisplayName = decoder.ReadLocalizedText("DisplayName");
			Description = decoder.ReadLocalizedText("Description");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EUInformation value = encodeable as EUInformation;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_namespaceUri, value.m_namespaceUri)) return false;
			if (!TypeUtils.IsEqual(m_unitId, value.m_unitId)) return false;
			if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			EUInformation clone = (EUInformation)this.MemberwiseClone();

			clone.m_namespaceUri = (string)TypeUtils.Clone(this.m_namespaceUri);
			clone.m_unitId = (int)TypeUtils.Clone(this.m_unitId);
			clone.m_displayName = (LocalizedText)TypeUtils.Clone(this.m_displayName);
			clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A change of the address space.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ModelChangeStructureDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_affected;
		private NodeId m_affectedType;
		private byte m_verb;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModelChangeStructureDataType()
		{
			Initialize();
		}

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
			m_affected = null;
			m_affectedType = null;
			m_verb = default(byte);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Affected", IsRequired=false, Order=1)]
		public NodeId Affected
		{
			get { return m_affected;  }
			set { m_affected = value; }
		}
		/// <remarks />
		[DataMember(Name="AffectedType", IsRequired=false, Order=2)]
		public NodeId AffectedType
		{
			get { return m_affectedType;  }
			set { m_affectedType = value; }
		}
		/// <remarks />
		[DataMember(Name="Verb", IsRequired=false, Order=3)]
		public byte Verb
		{
			get { return m_verb;  }
			set { m_verb = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ModelChangeStructureDataType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ModelChangeStructureDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ModelChangeStructureDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("Affected", Affected);
			encoder.WriteNodeId("AffectedType", AffectedType);
			encoder.WriteByte("Verb", Verb);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Affected = decoder.ReadNodeId("Affected");
			AffectedType = decoder.ReadNodeId("AffectedType");
			Verb = decoder.ReadByte("Verb");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ModelChangeStructureDataType value = encodeable as ModelChangeStructureDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_affected, value.m_affected)) return false;
			if (!TypeUtils.IsEqual(m_affectedType, value.m_affectedType)) return false;
			if (!TypeUtils.IsEqual(m_verb, value.m_verb)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModelChangeStructureDataType clone = (ModelChangeStructureDataType)this.MemberwiseClone();

			clone.m_affected = (NodeId)TypeUtils.Clone(this.m_affected);
			clone.m_affectedType = (NodeId)TypeUtils.Clone(this.m_affectedType);
			clone.m_verb = (byte)TypeUtils.Clone(this.m_verb);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A semantic change of a node.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SemanticChangeStructureDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		private NodeId m_affected;
		private NodeId m_affectedType;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SemanticChangeStructureDataType()
		{
			Initialize();
		}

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
			m_affected = null;
			m_affectedType = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Affected", IsRequired=false, Order=1)]
		public NodeId Affected
		{
			get { return m_affected;  }
			set { m_affected = value; }
		}
		/// <remarks />
		[DataMember(Name="AffectedType", IsRequired=false, Order=2)]
		public NodeId AffectedType
		{
			get { return m_affectedType;  }
			set { m_affectedType = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SemanticChangeStructureDataType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SemanticChangeStructureDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SemanticChangeStructureDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("Affected", Affected);
			encoder.WriteNodeId("AffectedType", AffectedType);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Affected = decoder.ReadNodeId("Affected");
			AffectedType = decoder.ReadNodeId("AffectedType");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SemanticChangeStructureDataType value = encodeable as SemanticChangeStructureDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_affected, value.m_affected)) return false;
			if (!TypeUtils.IsEqual(m_affectedType, value.m_affectedType)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SemanticChangeStructureDataType clone = (SemanticChangeStructureDataType)this.MemberwiseClone();

			clone.m_affected = (NodeId)TypeUtils.Clone(this.m_affected);
			clone.m_affectedType = (NodeId)TypeUtils.Clone(this.m_affectedType);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// An annotation of a historical value.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class Annotation : IEncodeable, ICloneable
	{
		#region Private Fields
		private string m_message;
		private string m_userName;
		private DateTime m_annotationTime;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Annotation()
		{
			Initialize();
		}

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
			m_message = null;
			m_userName = null;
			m_annotationTime = default(DateTime);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Message", IsRequired=false, Order=1)]
		public string Message
		{
			get { return m_message;  }
			set { m_message = value; }
		}
		/// <remarks />
		[DataMember(Name="UserName", IsRequired=false, Order=2)]
		public string UserName
		{
			get { return m_userName;  }
			set { m_userName = value; }
		}
		/// <remarks />
		[DataMember(Name="AnnotationTime", IsRequired=false, Order=3)]
		public DateTime AnnotationTime
		{
			get { return m_annotationTime;  }
			set { m_annotationTime = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.Annotation; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.Annotation_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.Annotation_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteString("Message", Message);
			encoder.WriteString("UserName", UserName);
			encoder.WriteDateTime("AnnotationTime", AnnotationTime);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Message = decoder.ReadString("Message");
			UserName = decoder.ReadString("UserName");
			AnnotationTime = decoder.ReadDateTime("AnnotationTime");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			Annotation value = encodeable as Annotation;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_message, value.m_message)) return false;
			if (!TypeUtils.IsEqual(m_userName, value.m_userName)) return false;
			if (!TypeUtils.IsEqual(m_annotationTime, value.m_annotationTime)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			Annotation clone = (Annotation)this.MemberwiseClone();

			clone.m_message = (string)TypeUtils.Clone(this.m_message);
			clone.m_userName = (string)TypeUtils.Clone(this.m_userName);
			clone.m_annotationTime = (DateTime)TypeUtils.Clone(this.m_annotationTime);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The offset of a time zone.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class TimeZoneDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		private short m_offset;
		private bool m_daylightSavingInOffset;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TimeZoneDataType()
		{
			Initialize();
		}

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
			m_offset = default(short);
			m_daylightSavingInOffset = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Offset", IsRequired=false, Order=1)]
		public short Offset
		{
			get { return m_offset;  }
			set { m_offset = value; }
		}
		/// <remarks />
		[DataMember(Name="DaylightSavingInOffset", IsRequired=false, Order=2)]
		public bool DaylightSavingInOffset
		{
			get { return m_daylightSavingInOffset;  }
			set { m_daylightSavingInOffset = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TimeZoneDataType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TimeZoneDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TimeZoneDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteInt16("Offset", Offset);
			encoder.WriteBoolean("DaylightSavingInOffset", DaylightSavingInOffset);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Offset = decoder.ReadInt16("Offset");
			DaylightSavingInOffset = decoder.ReadBoolean("DaylightSavingInOffset");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TimeZoneDataType value = encodeable as TimeZoneDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_offset, value.m_offset)) return false;
			if (!TypeUtils.IsEqual(m_daylightSavingInOffset, value.m_daylightSavingInOffset)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TimeZoneDataType clone = (TimeZoneDataType)this.MemberwiseClone();

			clone.m_offset = (short)TypeUtils.Clone(this.m_offset);
			clone.m_daylightSavingInOffset = (bool)TypeUtils.Clone(this.m_daylightSavingInOffset);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The information about a modification of a historical value.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ModificationInfo : IEncodeable, ICloneable
	{
		#region Private Fields
		private DateTime m_modificationTime;
		private HistoryUpdateType m_updateType;
		private string m_userName;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModificationInfo()
		{
			Initialize();
		}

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
			m_modificationTime = default(DateTime);
			m_updateType = default(HistoryUpdateType);
			m_userName = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ModificationTime", IsRequired=false, Order=1)]
		public DateTime ModificationTime
		{
			get { return m_modificationTime;  }
			set { m_modificationTime = value; }
		}
		/// <remarks />
		[DataMember(Name="UpdateType", IsRequired=false, Order=2)]
		public HistoryUpdateType UpdateType
		{
			get { return m_updateType;  }
			set { m_updateType = value; }
		}
		/// <remarks />
		[DataMember(Name="UserName", IsRequired=false, Order=3)]
		public string UserName
		{
			get { return m_userName;  }
			set { m_userName = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ModificationInfo; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ModificationInfo_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ModificationInfo_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteDateTime("ModificationTime", ModificationTime);
			encoder.WriteEnumerated("UpdateType", UpdateType);
			encoder.WriteString("UserName", UserName);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ModificationTime = decoder.ReadDateTime("ModificationTime");
			UpdateType = (HistoryUpdateType)decoder.ReadEnumerated("UpdateType", typeof(HistoryUpdateType));
			UserName = decoder.ReadString("UserName");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ModificationInfo value = encodeable as ModificationInfo;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_modificationTime, value.m_modificationTime)) return false;
			if (!TypeUtils.IsEqual(m_updateType, value.m_updateType)) return false;
			if (!TypeUtils.IsEqual(m_userName, value.m_userName)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModificationInfo clone = (ModificationInfo)this.MemberwiseClone();

			clone.m_modificationTime = (DateTime)TypeUtils.Clone(this.m_modificationTime);
			clone.m_updateType = (HistoryUpdateType)TypeUtils.Clone(this.m_updateType);
			clone.m_userName = (string)TypeUtils.Clone(this.m_userName);
			return clone;
		}
		#endregion
	}

	#region ModificationInfoCollection Class
	/// <summary>
	/// A collection of ModificationInfo objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfModificationInfo", Namespace = Namespaces.OpcUaXsd, ItemName="ModificationInfo")]
	public class ModificationInfoCollection : List<ModificationInfo>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ModificationInfoCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ModificationInfoCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ModificationInfoCollection(IEnumerable<ModificationInfo> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ModificationInfoCollection(ModificationInfo[] values)
		{
			if (values != null)
			{
				return new ModificationInfoCollection(values);
			}

			return new ModificationInfoCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ModificationInfo[](ModificationInfoCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ModificationInfoCollection clone = new ModificationInfoCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ModificationInfo)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The details of a history update of structured values.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class UpdateStructureDataDetails : HistoryUpdateDetails
	{
		#region Private Fields
		private PerformUpdateType m_performInsertReplace;
		private DataValueCollection m_updateValues;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UpdateStructureDataDetails()
		{
			Initialize();
		}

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
			m_performInsertReplace = default(PerformUpdateType);
			m_updateValues = new DataValueCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="PerformInsertReplace", IsRequired=false, Order=1)]
		public PerformUpdateType PerformInsertReplace
		{
			get { return m_performInsertReplace;  }
			set { m_performInsertReplace = value; }
		}
		/// <remarks />
		[DataMember(Name="UpdateValues", IsRequired=false, Order=2)]
		public DataValueCollection UpdateValues
		{
			get { return m_updateValues;  }
			set { m_updateValues = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UpdateStructureDataDetails; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UpdateStructureDataDetails_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UpdateStructureDataDetails_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
			encoder.WriteDataValueArray("UpdateValues", UpdateValues);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
			UpdateValues = decoder.ReadDataValueArray("UpdateValues");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UpdateStructureDataDetails value = encodeable as UpdateStructureDataDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_performInsertReplace, value.m_performInsertReplace)) return false;
			if (!TypeUtils.IsEqual(m_updateValues, value.m_updateValues)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			UpdateStructureDataDetails clone = (UpdateStructureDataDetails)base.Clone();

			clone.m_performInsertReplace = (PerformUpdateType)TypeUtils.Clone(this.m_performInsertReplace);
			clone.m_updateValues = (DataValueCollection)TypeUtils.Clone(this.m_updateValues);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A server found on the network.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ServerOnNetwork : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_recordId;
		private string m_serverName;
		private string m_discoveryUrl;
		private StringCollection m_serverCapabilities;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ServerOnNetwork()
		{
			Initialize();
		}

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
			m_recordId = default(uint);
			m_serverName = null;
			m_discoveryUrl = null;
			m_serverCapabilities = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RecordId", IsRequired=false, Order=1)]
		public uint RecordId
		{
			get { return m_recordId;  }
			set { m_recordId = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerName", IsRequired=false, Order=2)]
		public string ServerName
		{
			get { return m_serverName;  }
			set { m_serverName = value; }
		}
		/// <remarks />
		[DataMember(Name="DiscoveryUrl", IsRequired=false, Order=3)]
		public string DiscoveryUrl
		{
			get { return m_discoveryUrl;  }
			set { m_discoveryUrl = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerCapabilities", IsRequired=false, Order=4)]
		public StringCollection ServerCapabilities
		{
			get { return m_serverCapabilities;  }
			set { m_serverCapabilities = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ServerOnNetwork; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ServerOnNetwork_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ServerOnNetwork_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("RecordId", RecordId);
			encoder.WriteString("ServerName", ServerName);
			encoder.WriteString("DiscoveryUrl", DiscoveryUrl);
			encoder.WriteStringArray("ServerCapabilities", ServerCapabilities);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RecordId = decoder.ReadUInt32("RecordId");
			ServerName = decoder.ReadString("ServerName");
			DiscoveryUrl = decoder.ReadString("DiscoveryUrl");
			ServerCapabilities = decoder.ReadStringArray("ServerCapabilities");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ServerOnNetwork value = encodeable as ServerOnNetwork;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_recordId, value.m_recordId)) return false;
			if (!TypeUtils.IsEqual(m_serverName, value.m_serverName)) return false;
			if (!TypeUtils.IsEqual(m_discoveryUrl, value.m_discoveryUrl)) return false;
			if (!TypeUtils.IsEqual(m_serverCapabilities, value.m_serverCapabilities)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ServerOnNetwork clone = (ServerOnNetwork)this.MemberwiseClone();

			clone.m_recordId = (uint)TypeUtils.Clone(this.m_recordId);
			clone.m_serverName = (string)TypeUtils.Clone(this.m_serverName);
			clone.m_discoveryUrl = (string)TypeUtils.Clone(this.m_discoveryUrl);
			clone.m_serverCapabilities = (StringCollection)TypeUtils.Clone(this.m_serverCapabilities);
			return clone;
		}
		#endregion
	}

	#region ServerOnNetworkCollection Class
	/// <summary>
	/// A collection of ServerOnNetwork objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfServerOnNetwork", Namespace = Namespaces.OpcUaXsd, ItemName="ServerOnNetwork")]
	public class ServerOnNetworkCollection : List<ServerOnNetwork>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ServerOnNetworkCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ServerOnNetworkCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ServerOnNetworkCollection(IEnumerable<ServerOnNetwork> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ServerOnNetworkCollection(ServerOnNetwork[] values)
		{
			if (values != null)
			{
				return new ServerOnNetworkCollection(values);
			}

			return new ServerOnNetworkCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ServerOnNetwork[](ServerOnNetworkCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ServerOnNetworkCollection clone = new ServerOnNetworkCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ServerOnNetwork)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The contents of a trust list.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class TrustListDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_specifiedLists;
		private ByteStringCollection m_trustedCertificates;
		private ByteStringCollection m_trustedCrls;
		private ByteStringCollection m_issuerCertificates;
		private ByteStringCollection m_issuerCrls;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TrustListDataType()
		{
			Initialize();
		}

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
			m_specifiedLists = default(uint);
			m_trustedCertificates = new ByteStringCollection();
			m_trustedCrls = new ByteStringCollection();
			m_issuerCertificates = new ByteStringCollection();
			m_issuerCrls = new ByteStringCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="SpecifiedLists", IsRequired=false, Order=1)]
		public uint SpecifiedLists
		{
			get { return m_specifiedLists;  }
			set { m_specifiedLists = value; }
		}
		/// <remarks />
		[DataMember(Name="TrustedCertificates", IsRequired=false, Order=2)]
		public ByteStringCollection TrustedCertificates
		{
			get { return m_trustedCertificates;  }
			set { m_trustedCertificates = value; }
		}
		/// <remarks />
		[DataMember(Name="TrustedCrls", IsRequired=false, Order=3)]
		public ByteStringCollection TrustedCrls
		{
			get { return m_trustedCrls;  }
			set { m_trustedCrls = value; }
		}
		/// <remarks />
		[DataMember(Name="IssuerCertificates", IsRequired=false, Order=4)]
		public ByteStringCollection IssuerCertificates
		{
			get { return m_issuerCertificates;  }
			set { m_issuerCertificates = value; }
		}
		/// <remarks />
		[DataMember(Name="IssuerCrls", IsRequired=false, Order=5)]
		public ByteStringCollection IssuerCrls
		{
			get { return m_issuerCrls;  }
			set { m_issuerCrls = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TrustListDataType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TrustListDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TrustListDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("SpecifiedLists", SpecifiedLists);
			encoder.WriteByteStringArray("TrustedCertificates", TrustedCertificates);
			encoder.WriteByteStringArray("TrustedCrls", TrustedCrls);
			encoder.WriteByteStringArray("IssuerCertificates", IssuerCertificates);
			encoder.WriteByteStringArray("IssuerCrls", IssuerCrls);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			SpecifiedLists = decoder.ReadUInt32("SpecifiedLists");
			TrustedCertificates = decoder.ReadByteStringArray("TrustedCertificates");
			TrustedCrls = decoder.ReadByteStringArray("TrustedCrls");
			IssuerCertificates = decoder.ReadByteStringArray("IssuerCertificates");
			IssuerCrls = decoder.ReadByteStringArray("IssuerCrls");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TrustListDataType value = encodeable as TrustListDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_specifiedLists, value.m_specifiedLists)) return false;
			if (!TypeUtils.IsEqual(m_trustedCertificates, value.m_trustedCertificates)) return false;
			if (!TypeUtils.IsEqual(m_trustedCrls, value.m_trustedCrls)) return false;
			if (!TypeUtils.IsEqual(m_issuerCertificates, value.m_issuerCertificates)) return false;
			if (!TypeUtils.IsEqual(m_issuerCrls, value.m_issuerCrls)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TrustListDataType clone = (TrustListDataType)this.MemberwiseClone();

			clone.m_specifiedLists = (uint)TypeUtils.Clone(this.m_specifiedLists);
			clone.m_trustedCertificates = (ByteStringCollection)TypeUtils.Clone(this.m_trustedCertificates);
			clone.m_trustedCrls = (ByteStringCollection)TypeUtils.Clone(this.m_trustedCrls);
			clone.m_issuerCertificates = (ByteStringCollection)TypeUtils.Clone(this.m_issuerCertificates);
			clone.m_issuerCrls = (ByteStringCollection)TypeUtils.Clone(this.m_issuerCrls);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A reference to a part of a PubSub configuration.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class PubSubConfigurationRefDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_configurationMask;
		private ushort m_elementIndex;
		private ushort m_connectionIndex;
		private ushort m_groupIndex;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubConfigurationRefDataType()
		{
			Initialize();
		}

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
			m_configurationMask = default(uint);
			m_elementIndex = default(ushort);
			m_connectionIndex = default(ushort);
			m_groupIndex = default(ushort);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ConfigurationMask", IsRequired=false, Order=1)]
		public uint ConfigurationMask
		{
			get { return m_configurationMask;  }
			set { m_configurationMask = value; }
		}
		/// <remarks />
		[DataMember(Name="ElementIndex", IsRequired=false, Order=2)]
		public ushort ElementIndex
		{
			get { return m_elementIndex;  }
			set { m_elementIndex = value; }
		}
		/// <remarks />
		[DataMember(Name="ConnectionIndex", IsRequired=false, Order=3)]
		public ushort ConnectionIndex
		{
			get { return m_connectionIndex;  }
			set { m_connectionIndex = value; }
		}
		/// <remarks />
		[DataMember(Name="GroupIndex", IsRequired=false, Order=4)]
		public ushort GroupIndex
		{
			get { return m_groupIndex;  }
			set { m_groupIndex = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.PubSubConfigurationRefDataType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.PubSubConfigurationRefDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.PubSubConfigurationRefDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("ConfigurationMask", ConfigurationMask);
			encoder.WriteUInt16("ElementIndex", ElementIndex);
			encoder.WriteUInt16("ConnectionIndex", ConnectionIndex);
			encoder.WriteUInt16("GroupIndex", GroupIndex);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ConfigurationMask = decoder.ReadUInt32("ConfigurationMask");
			ElementIndex = decoder.ReadUInt16("ElementIndex");
			ConnectionIndex = decoder.ReadUInt16("ConnectionIndex");
			GroupIndex = decoder.ReadUInt16("GroupIndex");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PubSubConfigurationRefDataType value = encodeable as PubSubConfigurationRefDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_configurationMask, value.m_configurationMask)) return false;
			if (!TypeUtils.IsEqual(m_elementIndex, value.m_elementIndex)) return false;
			if (!TypeUtils.IsEqual(m_connectionIndex, value.m_connectionIndex)) return false;
			if (!TypeUtils.IsEqual(m_groupIndex, value.m_groupIndex)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PubSubConfigurationRefDataType clone = (PubSubConfigurationRefDataType)this.MemberwiseClone();

			clone.m_configurationMask = (uint)TypeUtils.Clone(this.m_configurationMask);
			clone.m_elementIndex = (ushort)TypeUtils.Clone(this.m_elementIndex);
			clone.m_connectionIndex = (ushort)TypeUtils.Clone(this.m_connectionIndex);
			clone.m_groupIndex = (ushort)TypeUtils.Clone(this.m_groupIndex);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The value of a part of a PubSub configuration.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class PubSubConfigurationValueDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		private PubSubConfigurationRefDataType m_configurationElement;
		private string m_name;
		private Variant m_identifier;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubConfigurationValueDataType()
		{
			Initialize();
		}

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
			m_configurationElement = null;
			m_name = null;
			m_identifier = default(Variant);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ConfigurationElement", IsRequired=false, Order=1)]
		public PubSubConfigurationRefDataType ConfigurationElement
		{
			get { return m_configurationElement;  }
			set { m_configurationElement = value; }
		}
		/// <remarks />
		[DataMember(Name="Name", IsRequired=false, Order=2)]
		public string Name
		{
			get { return m_name;  }
			set { m_name = value; }
		}
		/// <remarks />
		[DataMember(Name="Identifier", IsRequired=false, Order=3)]
		public Variant Identifier
		{
			get { return m_identifier;  }
			set { m_identifier = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.PubSubConfigurationValueDataType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.PubSubConfigurationValueDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.PubSubConfigurationValueDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ConfigurationElement", ConfigurationElement, typeof(PubSubConfigurationRefDataType));
			encoder.WriteString("Name", Name);
			encoder.WriteVariant("Identifier", Identifier);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ConfigurationElement = (PubSubConfigurationRefDataType)decoder.ReadEncodeable("ConfigurationElement", typeof(PubSubConfigurationRefDataType));
			Name = decoder.ReadString("Name");
			Identifier = decoder.ReadVariant("Identifier");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PubSubConfigurationValueDataType value = encodeable as PubSubConfigurationValueDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_configurationElement, value.m_configurationElement)) return false;
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_identifier, value.m_identifier)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PubSubConfigurationValueDataType clone = (PubSubConfigurationValueDataType)this.MemberwiseClone();

			clone.m_configurationElement = (PubSubConfigurationRefDataType)TypeUtils.Clone(this.m_configurationElement);
			clone.m_name = (string)TypeUtils.Clone(this.m_name);
			clone.m_identifier = (Variant)TypeUtils.Clone(this.m_identifier);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The result of parsing a query node type.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ParsingResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_dataStatusCodes;
		private DiagnosticInfoCollection m_dataDiagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ParsingResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_dataStatusCodes = new StatusCodeCollection();
			m_dataDiagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="DataStatusCodes", IsRequired=false, Order=2)]
		public StatusCodeCollection DataStatusCodes
		{
			get { return m_dataStatusCodes;  }
			set { m_dataStatusCodes = value; }
		}
		/// <remarks />
		[DataMember(Name="DataDiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DataDiagnosticInfos
		{
			get { return m_dataDiagnosticInfos;  }
			set { m_dataDiagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ParsingResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ParsingResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ParsingResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("DataStatusCodes", DataStatusCodes);
			encoder.WriteDiagnosticInfoArray("DataDiagnosticInfos", DataDiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			DataStatusCodes = decoder.ReadStatusCodeArray("DataStatusCodes");
			DataDiagnosticInfos = decoder.ReadDiagnosticInfoArray("DataDiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ParsingResult value = encodeable as ParsingResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_dataStatusCodes, value.m_dataStatusCodes)) return false;
			if (!TypeUtils.IsEqual(m_dataDiagnosticInfos, value.m_dataDiagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ParsingResult clone = (ParsingResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_dataStatusCodes = (StatusCodeCollection)TypeUtils.Clone(this.m_dataStatusCodes);
			clone.m_dataDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_dataDiagnosticInfos);
			return clone;
		}
		#endregion
	}

	#region ParsingResultCollection Class
	/// <summary>
	/// A collection of ParsingResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfParsingResult", Namespace = Namespaces.OpcUaXsd, ItemName="ParsingResult")]
	public class ParsingResultCollection : List<ParsingResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public ParsingResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public ParsingResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ParsingResultCollection(IEnumerable<ParsingResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ParsingResultCollection(ParsingResult[] values)
		{
			if (values != null)
			{
				return new ParsingResultCollection(values);
			}

			return new ParsingResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ParsingResult[](ParsingResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			ParsingResultCollection clone = new ParsingResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ParsingResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of a history read of one node.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryReadResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private byte[] m_continuationPoint;
		private ExtensionObject m_historyData;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_continuationPoint = null;
			m_historyData = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="ContinuationPoint", IsRequired=false, Order=2)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint;  }
			set { m_continuationPoint = value; }
		}
		/// <remarks />
		[DataMember(Name="HistoryData", IsRequired=false, Order=3)]
		public ExtensionObject HistoryData
		{
			get { return m_historyData;  }
			set { m_historyData = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryReadResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryReadResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryReadResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
			encoder.WriteExtensionObject("HistoryData", HistoryData);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
			HistoryData = decoder.ReadExtensionObject("HistoryData");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryReadResult value = encodeable as HistoryReadResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;
			if (!TypeUtils.IsEqual(m_historyData, value.m_historyData)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryReadResult clone = (HistoryReadResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(this.m_continuationPoint);
			clone.m_historyData = (ExtensionObject)TypeUtils.Clone(this.m_historyData);
			return clone;
		}
		#endregion
	}

	#region HistoryReadResultCollection Class
	/// <summary>
	/// A collection of HistoryReadResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryReadResult", Namespace = Namespaces.OpcUaXsd, ItemName="HistoryReadResult")]
	public class HistoryReadResultCollection : List<HistoryReadResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryReadResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public HistoryReadResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public HistoryReadResultCollection(IEnumerable<HistoryReadResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator HistoryReadResultCollection(HistoryReadResult[] values)
		{
			if (values != null)
			{
				return new HistoryReadResultCollection(values);
			}

			return new HistoryReadResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator HistoryReadResult[](HistoryReadResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			HistoryReadResultCollection clone = new HistoryReadResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((HistoryReadResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The result of a history update of one node.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryUpdateResult : IEncodeable, ICloneable
	{
		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_operationResults;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryUpdateResult()
		{
			Initialize();
		}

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
			m_statusCode = default(StatusCode);
			m_operationResults = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="StatusCode", IsRequired=false, Order=1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode;  }
			set { m_statusCode = value; }
		}
		/// <remarks />
		[DataMember(Name="OperationResults", IsRequired=false, Order=2)]
		public StatusCodeCollection OperationResults
		{
			get { return m_operationResults;  }
			set { m_operationResults = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryUpdateResult; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryUpdateResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryUpdateResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("OperationResults", OperationResults);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			StatusCode = decoder.ReadStatusCode("StatusCode");
			OperationResults = decoder.ReadStatusCodeArray("OperationResults");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryUpdateResult value = encodeable as HistoryUpdateResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_operationResults, value.m_operationResults)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryUpdateResult clone = (HistoryUpdateResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
			clone.m_operationResults = (StatusCodeCollection)TypeUtils.Clone(this.m_operationResults);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	#region HistoryUpdateResultCollection Class
	/// <summary>
	/// A collection of HistoryUpdateResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfHistoryUpdateResult", Namespace = Namespaces.OpcUaXsd, ItemName="HistoryUpdateResult")]
	public class HistoryUpdateResultCollection : List<HistoryUpdateResult>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public HistoryUpdateResultCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public HistoryUpdateResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public HistoryUpdateResultCollection(IEnumerable<HistoryUpdateResult> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator HistoryUpdateResultCollection(HistoryUpdateResult[] values)
		{
			if (values != null)
			{
				return new HistoryUpdateResultCollection(values);
			}

			return new HistoryUpdateResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator HistoryUpdateResult[](HistoryUpdateResultCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			HistoryUpdateResultCollection clone = new HistoryUpdateResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((HistoryUpdateResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The modified values returned by a history read.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryModifiedData : HistoryData
	{
		#region Private Fields
		private ModificationInfoCollection m_modificationInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryModifiedData()
		{
			Initialize();
		}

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
			m_modificationInfos = new ModificationInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ModificationInfos", IsRequired=false, Order=1)]
		public ModificationInfoCollection ModificationInfos
		{
			get { return m_modificationInfos;  }
			set { m_modificationInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryModifiedData; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryModifiedData_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryModifiedData_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("ModificationInfos", ModificationInfos?.ToArray(), typeof(ModificationInfo));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ModificationInfos = (ModificationInfoCollection)(ModificationInfo[])decoder.ReadEncodeableArray("ModificationInfos", typeof(ModificationInfo));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryModifiedData value = encodeable as HistoryModifiedData;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_modificationInfos, value.m_modificationInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			HistoryModifiedData clone = (HistoryModifiedData)base.Clone();

			clone.m_modificationInfos = (ModificationInfoCollection)TypeUtils.Clone(this.m_modificationInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The base of the notifications in a notification message.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class NotificationData : IEncodeable, ICloneable
	{
		#region Private Fields
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NotificationData()
		{
			Initialize();
		}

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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.NotificationData; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.NotificationData_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.NotificationData_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			NotificationData value = encodeable as NotificationData;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			NotificationData clone = (NotificationData)this.MemberwiseClone();

			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A data change of a monitored item.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoredItemNotification : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_clientHandle;
		private DataValue m_value;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemNotification()
		{
			Initialize();
		}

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
			m_clientHandle = default(uint);
			m_value = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ClientHandle", IsRequired=false, Order=1)]
		public uint ClientHandle
		{
			get { return m_clientHandle;  }
			set { m_clientHandle = value; }
		}
		/// <remarks />
		[DataMember(Name="Value", IsRequired=false, Order=2)]
		public DataValue Value
		{
			get { return m_value;  }
			set { m_value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoredItemNotification; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoredItemNotification_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoredItemNotification_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("ClientHandle", ClientHandle);
			encoder.WriteDataValue("Value", Value);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ClientHandle = decoder.ReadUInt32("ClientHandle");
			Value = decoder.ReadDataValue("Value");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoredItemNotification value = encodeable as MonitoredItemNotification;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_clientHandle, value.m_clientHandle)) return false;
			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemNotification clone = (MonitoredItemNotification)this.MemberwiseClone();

			clone.m_clientHandle = (uint)TypeUtils.Clone(this.m_clientHandle);
			clone.m_value = (DataValue)TypeUtils.Clone(this.m_value);
			return clone;
		}
		#endregion
	}

	#region MonitoredItemNotificationCollection Class
	/// <summary>
	/// A collection of MonitoredItemNotification objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoredItemNotification", Namespace = Namespaces.OpcUaXsd, ItemName="MonitoredItemNotification")]
	public class MonitoredItemNotificationCollection : List<MonitoredItemNotification>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public MonitoredItemNotificationCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public MonitoredItemNotificationCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoredItemNotificationCollection(IEnumerable<MonitoredItemNotification> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoredItemNotificationCollection(MonitoredItemNotification[] values)
		{
			if (values != null)
			{
				return new MonitoredItemNotificationCollection(values);
			}

			return new MonitoredItemNotificationCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoredItemNotification[](MonitoredItemNotificationCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			MonitoredItemNotificationCollection clone = new MonitoredItemNotificationCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoredItemNotification)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The data changes of a subscription.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DataChangeNotification : NotificationData
	{
		#region Private Fields
		private MonitoredItemNotificationCollection m_monitoredItems;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataChangeNotification()
		{
			Initialize();
		}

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
			m_monitoredItems = new MonitoredItemNotificationCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="MonitoredItems", IsRequired=false, Order=1)]
		public MonitoredItemNotificationCollection MonitoredItems
		{
			get { return m_monitoredItems;  }
			set { m_monitoredItems = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=2)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DataChangeNotification; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DataChangeNotification_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DataChangeNotification_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("MonitoredItems", MonitoredItems?.ToArray(), typeof(MonitoredItemNotification));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			MonitoredItems = (MonitoredItemNotificationCollection)(MonitoredItemNotification[])decoder.ReadEncodeableArray("MonitoredItems", typeof(MonitoredItemNotification));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DataChangeNotification value = encodeable as DataChangeNotification;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_monitoredItems, value.m_monitoredItems)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DataChangeNotification clone = (DataChangeNotification)base.Clone();

			clone.m_monitoredItems = (MonitoredItemNotificationCollection)TypeUtils.Clone(this.m_monitoredItems);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The events of a subscription.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EventNotificationList : NotificationData
	{
		#region Private Fields
		private EventFieldListCollection m_events;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventNotificationList()
		{
			Initialize();
		}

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
			m_events = new EventFieldListCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Events", IsRequired=false, Order=1)]
		public EventFieldListCollection Events
		{
			get { return m_events;  }
			set { m_events = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EventNotificationList; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EventNotificationList_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EventNotificationList_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("Events", Events?.ToArray(), typeof(EventFieldList));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Events = (EventFieldListCollection)(EventFieldList[])decoder.ReadEncodeableArray("Events", typeof(EventFieldList));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EventNotificationList value = encodeable as EventNotificationList;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_events, value.m_events)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EventNotificationList clone = (EventNotificationList)base.Clone();

			clone.m_events = (EventFieldListCollection)TypeUtils.Clone(this.m_events);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A change of the status of a subscription.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class StatusChangeNotification : NotificationData
	{
		#region Private Fields
		private StatusCode m_status;
		private DiagnosticInfo m_diagnosticInfo;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public StatusChangeNotification()
		{
			Initialize();
		}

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
			m_status = default(StatusCode);
			m_diagnosticInfo = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Status", IsRequired=false, Order=1)]
		public StatusCode Status
		{
			get { return m_status;  }
			set { m_status = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfo", IsRequired=false, Order=2)]
		public DiagnosticInfo DiagnosticInfo
		{
			get { return m_diagnosticInfo;  }
			set { m_diagnosticInfo = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.StatusChangeNotification; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.StatusChangeNotification_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.StatusChangeNotification_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteStatusCode("Status", Status);
			encoder.WriteDiagnosticInfo("DiagnosticInfo", DiagnosticInfo);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Status = decoder.ReadStatusCode("Status");
			DiagnosticInfo = decoder.ReadDiagnosticInfo("DiagnosticInfo");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			StatusChangeNotification value = encodeable as StatusChangeNotification;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_status, value.m_status)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfo, value.m_diagnosticInfo)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			StatusChangeNotification clone = (StatusChangeNotification)base.Clone();

			clone.m_status = (StatusCode)TypeUtils.Clone(this.m_status);
			clone.m_diagnosticInfo = (DiagnosticInfo)TypeUtils.Clone(this.m_diagnosticInfo);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The revised values of an aggregate filter.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AggregateFilterResult : MonitoringFilterResult
	{
		#region Private Fields
		private DateTime m_revisedStartTime;
		private double m_revisedProcessingInterval;
		private AggregateConfiguration m_revisedAggregateConfiguration;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AggregateFilterResult()
		{
			Initialize();
		}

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
			m_revisedStartTime = default(DateTime);
			m_revisedProcessingInterval = default(double);
			m_revisedAggregateConfiguration = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RevisedStartTime", IsRequired=false, Order=1)]
		public DateTime RevisedStartTime
		{
			get { return m_revisedStartTime;  }
			set { m_revisedStartTime = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedProcessingInterval", IsRequired=false, Order=2)]
		public double RevisedProcessingInterval
		{
			get { return m_revisedProcessingInterval;  }
			set { m_revisedProcessingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedAggregateConfiguration", IsRequired=false, Order=3)]
		public AggregateConfiguration RevisedAggregateConfiguration
		{
			get { return m_revisedAggregateConfiguration;  }
			set { m_revisedAggregateConfiguration = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AggregateFilterResult; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AggregateFilterResult_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AggregateFilterResult_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteDateTime("RevisedStartTime", RevisedStartTime);
			encoder.WriteDouble("RevisedProcessingInterval", RevisedProcessingInterval);
			encoder.WriteEncodeable("RevisedAggregateConfiguration", RevisedAggregateConfiguration, typeof(AggregateConfiguration));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RevisedStartTime = decoder.ReadDateTime("RevisedStartTime");
			RevisedProcessingInterval = decoder.ReadDouble("RevisedProcessingInterval");
			RevisedAggregateConfiguration = (AggregateConfiguration)decoder.ReadEncodeable("RevisedAggregateConfiguration", typeof(AggregateConfiguration));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AggregateFilterResult value = encodeable as AggregateFilterResult;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_revisedStartTime, value.m_revisedStartTime)) return false;
			if (!TypeUtils.IsEqual(m_revisedProcessingInterval, value.m_revisedProcessingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedAggregateConfiguration, value.m_revisedAggregateConfiguration)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			AggregateFilterResult clone = (AggregateFilterResult)base.Clone();

			clone.m_revisedStartTime = (DateTime)TypeUtils.Clone(this.m_revisedStartTime);
			clone.m_revisedProcessingInterval = (double)TypeUtils.Clone(this.m_revisedProcessingInterval);
			clone.m_revisedAggregateConfiguration = (AggregateConfiguration)TypeUtils.Clone(this.m_revisedAggregateConfiguration);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A token of an anonymous user.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AnonymousIdentityToken : UserIdentityToken
	{
		#region Private Fields
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AnonymousIdentityToken()
		{
			Initialize();
		}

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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AnonymousIdentityToken; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AnonymousIdentityToken_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AnonymousIdentityToken_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AnonymousIdentityToken value = encodeable as AnonymousIdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			AnonymousIdentityToken clone = (AnonymousIdentityToken)base.Clone();

			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A token of a user name and password.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class UserNameIdentityToken : UserIdentityToken
	{
		/// <summary>
		/// The password in clear text, before it is encoded into Password (not encoded).
		/// </summary>
		public string DecryptedPassword { get; set; }
		#region Private Fields
		private string m_userName;
		private byte[] m_password;
		private string m_encryptionAlgorithm;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UserNameIdentityToken()
		{
			Initialize();
		}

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
			m_userName = null;
			m_password = null;
			m_encryptionAlgorithm = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="UserName", IsRequired=false, Order=1)]
		public string UserName
		{
			get { return m_userName;  }
			set { m_userName = value; }
		}
		/// <remarks />
		[DataMember(Name="Password", IsRequired=false, Order=2)]
		public byte[] Password
		{
			get { return m_password;  }
			set { m_password = value; }
		}
		/// <remarks />
		[DataMember(Name="EncryptionAlgorithm", IsRequired=false, Order=3)]
		public string EncryptionAlgorithm
		{
			get { return m_encryptionAlgorithm;  }
			set { m_encryptionAlgorithm = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UserNameIdentityToken; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UserNameIdentityToken_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UserNameIdentityToken_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteString("UserName", UserName);
			encoder.WriteByteString("Password", Password);
			encoder.WriteString("EncryptionAlgorithm", EncryptionAlgorithm);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			UserName = decoder.ReadString("UserName");
			Password = decoder.ReadByteString("Password");
			EncryptionAlgorithm = decoder.ReadString("EncryptionAlgorithm");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UserNameIdentityToken value = encodeable as UserNameIdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_userName, value.m_userName)) return false;
			if (!TypeUtils.IsEqual(m_password, value.m_password)) return false;
			if (!TypeUtils.IsEqual(m_encryptionAlgorithm, value.m_encryptionAlgorithm)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			UserNameIdentityToken clone = (UserNameIdentityToken)base.Clone();

			clone.m_userName = (string)TypeUtils.Clone(this.m_userName);
			clone.m_password = (byte[])TypeUtils.Clone(this.m_password);
			clone.m_encryptionAlgorithm = (string)TypeUtils.Clone(this.m_encryptionAlgorithm);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A token of an X509 certificate.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class X509IdentityToken : UserIdentityToken
	{
		#region Private Fields
		private byte[] m_certificateData;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public X509IdentityToken()
		{
			Initialize();
		}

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
			m_certificateData = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="CertificateData", IsRequired=false, Order=1)]
		public byte[] CertificateData
		{
			get { return m_certificateData;  }
			set { m_certificateData = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.X509IdentityToken; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.X509IdentityToken_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.X509IdentityToken_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteByteString("CertificateData", CertificateData);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			CertificateData = decoder.ReadByteString("CertificateData");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			X509IdentityToken value = encodeable as X509IdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_certificateData, value.m_certificateData)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			X509IdentityToken clone = (X509IdentityToken)base.Clone();

			clone.m_certificateData = (byte[])TypeUtils.Clone(this.m_certificateData);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A token issued by an external authorization service.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class IssuedIdentityToken : UserIdentityToken
	{
		#region Private Fields
		private byte[] m_tokenData;
		private string m_encryptionAlgorithm;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public IssuedIdentityToken()
		{
			Initialize();
		}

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
			m_tokenData = null;
			m_encryptionAlgorithm = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="TokenData", IsRequired=false, Order=1)]
		public byte[] TokenData
		{
			get { return m_tokenData;  }
			set { m_tokenData = value; }
		}
		/// <remarks />
		[DataMember(Name="EncryptionAlgorithm", IsRequired=false, Order=2)]
		public string EncryptionAlgorithm
		{
			get { return m_encryptionAlgorithm;  }
			set { m_encryptionAlgorithm = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.IssuedIdentityToken; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.IssuedIdentityToken_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.IssuedIdentityToken_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteByteString("TokenData", TokenData);
			encoder.WriteString("EncryptionAlgorithm", EncryptionAlgorithm);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			TokenData = decoder.ReadByteString("TokenData");
			EncryptionAlgorithm = decoder.ReadString("EncryptionAlgorithm");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			IssuedIdentityToken value = encodeable as IssuedIdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_tokenData, value.m_tokenData)) return false;
			if (!TypeUtils.IsEqual(m_encryptionAlgorithm, value.m_encryptionAlgorithm)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			IssuedIdentityToken clone = (IssuedIdentityToken)base.Clone();

			clone.m_tokenData = (byte[])TypeUtils.Clone(this.m_tokenData);
			clone.m_encryptionAlgorithm = (string)TypeUtils.Clone(this.m_encryptionAlgorithm);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A method to call.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CallMethodRequest : IEncodeable, ICloneable
	{
		/// <summary>
		/// Data the caller keeps with the operation (not encoded).
		/// </summary>
		public object UserData { get; set; }
		#region Private Fields
		private NodeId m_objectId;
		private NodeId m_methodId;
		private VariantCollection m_inputArguments;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CallMethodRequest()
		{
			Initialize();
		}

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
			m_objectId = null;
			m_methodId = null;
			m_inputArguments = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ObjectId", IsRequired=false, Order=1)]
		public NodeId ObjectId
		{
			get { return m_objectId;  }
			set { m_objectId = value; }
		}
		/// <remarks />
		[DataMember(Name="MethodId", IsRequired=false, Order=2)]
		public NodeId MethodId
		{
			get { return m_methodId;  }
			set { m_methodId = value; }
		}
		/// <remarks />
		[DataMember(Name="InputArguments", IsRequired=false, Order=3)]
		public VariantCollection InputArguments
		{
			get { return m_inputArguments;  }
			set { m_inputArguments = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CallMethodRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CallMethodRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CallMethodRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("ObjectId", ObjectId);
			encoder.WriteNodeId("MethodId", MethodId);
			encoder.WriteVariantArray("InputArguments", InputArguments);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ObjectId = decoder.ReadNodeId("ObjectId");
			MethodId = decoder.ReadNodeId("MethodId");
			InputArguments = decoder.ReadVariantArray("InputArguments");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CallMethodRequest value = encodeable as CallMethodRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_objectId, value.m_objectId)) return false;
			if (!TypeUtils.IsEqual(m_methodId, value.m_methodId)) return false;
			if (!TypeUtils.IsEqual(m_inputArguments, value.m_inputArguments)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CallMethodRequest clone = (CallMethodRequest)this.MemberwiseClone();

			clone.m_objectId = (NodeId)TypeUtils.Clone(this.m_objectId);
			clone.m_methodId = (NodeId)TypeUtils.Clone(this.m_methodId);
			clone.m_inputArguments = (VariantCollection)TypeUtils.Clone(this.m_inputArguments);
			return clone;
		}
		#endregion
	}

	#region CallMethodRequestCollection Class
	/// <summary>
	/// A collection of CallMethodRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfCallMethodRequest", Namespace = Namespaces.OpcUaXsd, ItemName="CallMethodRequest")]
	public class CallMethodRequestCollection : List<CallMethodRequest>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public CallMethodRequestCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public CallMethodRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public CallMethodRequestCollection(IEnumerable<CallMethodRequest> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator CallMethodRequestCollection(CallMethodRequest[] values)
		{
			if (values != null)
			{
				return new CallMethodRequestCollection(values);
			}

			return new CallMethodRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator CallMethodRequest[](CallMethodRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			CallMethodRequestCollection clone = new CallMethodRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((CallMethodRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A monitored item to create.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoredItemCreateRequest : IEncodeable, ICloneable
	{
		#region Private Fields
		private ReadValueId m_itemToMonitor;
		private MonitoringMode m_monitoringMode;
		private MonitoringParameters m_requestedParameters;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemCreateRequest()
		{
			Initialize();
		}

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
			m_itemToMonitor = null;
			m_monitoringMode = default(MonitoringMode);
			m_requestedParameters = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ItemToMonitor", IsRequired=false, Order=1)]
		public ReadValueId ItemToMonitor
		{
			get { return m_itemToMonitor;  }
			set { m_itemToMonitor = value; }
		}
		/// <remarks />
		[DataMember(Name="MonitoringMode", IsRequired=false, Order=2)]
		public MonitoringMode MonitoringMode
		{
			get { return m_monitoringMode;  }
			set { m_monitoringMode = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedParameters", IsRequired=false, Order=3)]
		public MonitoringParameters RequestedParameters
		{
			get { return m_requestedParameters;  }
			set { m_requestedParameters = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoredItemCreateRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoredItemCreateRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoredItemCreateRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ItemToMonitor", ItemToMonitor, typeof(ReadValueId));
			encoder.WriteEnumerated("MonitoringMode", MonitoringMode);
			encoder.WriteEncodeable("RequestedParameters", RequestedParameters, typeof(MonitoringParameters));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ItemToMonitor = (ReadValueId)decoder.ReadEncodeable("ItemToMonitor", typeof(ReadValueId));
			MonitoringMode = (MonitoringMode)decoder.ReadEnumerated("MonitoringMode", typeof(MonitoringMode));
			RequestedParameters = (MonitoringParameters)decoder.ReadEncodeable("RequestedParameters", typeof(MonitoringParameters));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoredItemCreateRequest value = encodeable as MonitoredItemCreateRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_itemToMonitor, value.m_itemToMonitor)) return false;
			if (!TypeUtils.IsEqual(m_monitoringMode, value.m_monitoringMode)) return false;
			if (!TypeUtils.IsEqual(m_requestedParameters, value.m_requestedParameters)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemCreateRequest clone = (MonitoredItemCreateRequest)this.MemberwiseClone();

			clone.m_itemToMonitor = (ReadValueId)TypeUtils.Clone(this.m_itemToMonitor);
			clone.m_monitoringMode = (MonitoringMode)TypeUtils.Clone(this.m_monitoringMode);
			clone.m_requestedParameters = (MonitoringParameters)TypeUtils.Clone(this.m_requestedParameters);
			return clone;
		}
		#endregion
	}

	#region MonitoredItemCreateRequestCollection Class
	/// <summary>
	/// A collection of MonitoredItemCreateRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoredItemCreateRequest", Namespace = Namespaces.OpcUaXsd, ItemName="MonitoredItemCreateRequest")]
	public class MonitoredItemCreateRequestCollection : List<MonitoredItemCreateRequest>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public MonitoredItemCreateRequestCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public MonitoredItemCreateRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoredItemCreateRequestCollection(IEnumerable<MonitoredItemCreateRequest> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoredItemCreateRequestCollection(MonitoredItemCreateRequest[] values)
		{
			if (values != null)
			{
				return new MonitoredItemCreateRequestCollection(values);
			}

			return new MonitoredItemCreateRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoredItemCreateRequest[](MonitoredItemCreateRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			MonitoredItemCreateRequestCollection clone = new MonitoredItemCreateRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoredItemCreateRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// A monitored item to modify.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class MonitoredItemModifyRequest : IEncodeable, ICloneable
	{
		#region Private Fields
		private uint m_monitoredItemId;
		private MonitoringParameters m_requestedParameters;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemModifyRequest()
		{
			Initialize();
		}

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
			m_monitoredItemId = default(uint);
			m_requestedParameters = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="MonitoredItemId", IsRequired=false, Order=1)]
		public uint MonitoredItemId
		{
			get { return m_monitoredItemId;  }
			set { m_monitoredItemId = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedParameters", IsRequired=false, Order=2)]
		public MonitoringParameters RequestedParameters
		{
			get { return m_requestedParameters;  }
			set { m_requestedParameters = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.MonitoredItemModifyRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.MonitoredItemModifyRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.MonitoredItemModifyRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteUInt32("MonitoredItemId", MonitoredItemId);
			encoder.WriteEncodeable("RequestedParameters", RequestedParameters, typeof(MonitoringParameters));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			MonitoredItemId = decoder.ReadUInt32("MonitoredItemId");
			RequestedParameters = (MonitoringParameters)decoder.ReadEncodeable("RequestedParameters", typeof(MonitoringParameters));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			MonitoredItemModifyRequest value = encodeable as MonitoredItemModifyRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_monitoredItemId, value.m_monitoredItemId)) return false;
			if (!TypeUtils.IsEqual(m_requestedParameters, value.m_requestedParameters)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemModifyRequest clone = (MonitoredItemModifyRequest)this.MemberwiseClone();

			clone.m_monitoredItemId = (uint)TypeUtils.Clone(this.m_monitoredItemId);
			clone.m_requestedParameters = (MonitoringParameters)TypeUtils.Clone(this.m_requestedParameters);
			return clone;
		}
		#endregion
	}

	#region MonitoredItemModifyRequestCollection Class
	/// <summary>
	/// A collection of MonitoredItemModifyRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoredItemModifyRequest", Namespace = Namespaces.OpcUaXsd, ItemName="MonitoredItemModifyRequest")]
	public class MonitoredItemModifyRequestCollection : List<MonitoredItemModifyRequest>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public MonitoredItemModifyRequestCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public MonitoredItemModifyRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoredItemModifyRequestCollection(IEnumerable<MonitoredItemModifyRequest> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoredItemModifyRequestCollection(MonitoredItemModifyRequest[] values)
		{
			if (values != null)
			{
				return new MonitoredItemModifyRequestCollection(values);
			}

			return new MonitoredItemModifyRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoredItemModifyRequest[](MonitoredItemModifyRequestCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			MonitoredItemModifyRequestCollection clone = new MonitoredItemModifyRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoredItemModifyRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The base of the definitions of a DataType.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DataTypeDefinitionDataType : IEncodeable, ICloneable
	{
		#region Private Fields
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataTypeDefinitionDataType()
		{
			Initialize();
		}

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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DataTypeDefinitionDataType; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DataTypeDefinitionDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DataTypeDefinitionDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DataTypeDefinitionDataType value = encodeable as DataTypeDefinitionDataType;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DataTypeDefinitionDataType clone = (DataTypeDefinitionDataType)this.MemberwiseClone();

			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The definition of a structured DataType.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class StructureDefinitionDataType : DataTypeDefinitionDataType
	{
		#region Private Fields
		private NodeId m_defaultEncodingId;
		private NodeId m_baseDataType;
		private StructureType m_structureType;
		private StructureFieldDataTypeCollection m_fields;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public StructureDefinitionDataType()
		{
			Initialize();
		}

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
			m_defaultEncodingId = null;
			m_baseDataType = null;
			m_structureType = default(StructureType);
			m_fields = new StructureFieldDataTypeCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="DefaultEncodingId", IsRequired=false, Order=1)]
		public NodeId DefaultEncodingId
		{
			get { return m_defaultEncodingId;  }
			set { m_defaultEncodingId = value; }
		}
		/// <remarks />
		[DataMember(Name="BaseDataType", IsRequired=false, Order=2)]
		public NodeId BaseDataType
		{
			get { return m_baseDataType;  }
			set { m_baseDataType = value; }
		}
		/// <remarks />
		[DataMember(Name="StructureType", IsRequired=false, Order=3)]
		public StructureType StructureType
		{
			get { return m_structureType;  }
			set { m_structureType = value; }
		}
		/// <remarks />
		[DataMember(Name="Fields", IsRequired=false, Order=4)]
		public StructureFieldDataTypeCollection Fields
		{
			get { return m_fields;  }
			set { m_fields = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.StructureDefinitionDataType; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.StructureDefinitionDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.StructureDefinitionDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteNodeId("DefaultEncodingId", DefaultEncodingId);
			encoder.WriteNodeId("BaseDataType", BaseDataType);
			encoder.WriteEnumerated("StructureType", StructureType);
			encoder.WriteEncodeableArray("Fields", Fields?.ToArray(), typeof(StructureFieldDataType));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			DefaultEncodingId = decoder.ReadNodeId("DefaultEncodingId");
			BaseDataType = decoder.ReadNodeId("BaseDataType");
			StructureType = (StructureType)decoder.ReadEnumerated("StructureType", typeof(StructureType));
			Fields = (StructureFieldDataTypeCollection)(StructureFieldDataType[])decoder.ReadEncodeableArray("Fields", typeof(StructureFieldDataType));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			StructureDefinitionDataType value = encodeable as StructureDefinitionDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_defaultEncodingId, value.m_defaultEncodingId)) return false;
			if (!TypeUtils.IsEqual(m_baseDataType, value.m_baseDataType)) return false;
			if (!TypeUtils.IsEqual(m_structureType, value.m_structureType)) return false;
			if (!TypeUtils.IsEqual(m_fields, value.m_fields)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			StructureDefinitionDataType clone = (StructureDefinitionDataType)base.Clone();

			clone.m_defaultEncodingId = (NodeId)TypeUtils.Clone(this.m_defaultEncodingId);
			clone.m_baseDataType = (NodeId)TypeUtils.Clone(this.m_baseDataType);
			clone.m_structureType = (StructureType)TypeUtils.Clone(this.m_structureType);
			clone.m_fields = (StructureFieldDataTypeCollection)TypeUtils.Clone(this.m_fields);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// A field of an enumeration DataType.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EnumField : EnumValueType
	{
		#region Private Fields
		private string m_name;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EnumField()
		{
			Initialize();
		}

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
			m_name = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Name", IsRequired=false, Order=1)]
		public string Name
		{
			get { return m_name;  }
			set { m_name = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EnumField; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EnumField_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EnumField_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteString("Name", Name);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Name = decoder.ReadString("Name");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EnumField value = encodeable as EnumField;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EnumField clone = (EnumField)base.Clone();

			clone.m_name = (string)TypeUtils.Clone(this.m_name);
			return clone;
		}
		#endregion
	}

	#region EnumFieldCollection Class
	/// <summary>
	/// A collection of EnumField objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfEnumField", Namespace = Namespaces.OpcUaXsd, ItemName="EnumField")]
	public class EnumFieldCollection : List<EnumField>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public EnumFieldCollection() {}

		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public EnumFieldCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public EnumFieldCollection(IEnumerable<EnumField> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator EnumFieldCollection(EnumField[] values)
		{
			if (values != null)
			{
				return new EnumFieldCollection(values);
			}

			return new EnumFieldCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator EnumField[](EnumFieldCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Creates a deep copy of the list.
		/// </summary>
		public object Clone()
		{
			EnumFieldCollection clone = new EnumFieldCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((EnumField)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
	}
	#endregion

	/// <summary>
	/// The definition of an enumeration DataType.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class EnumDefinitionDataType : DataTypeDefinitionDataType
	{
		#region Private Fields
		private EnumFieldCollection m_fields;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EnumDefinitionDataType()
		{
			Initialize();
		}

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
			m_fields = new EnumFieldCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="Fields", IsRequired=false, Order=1)]
		public EnumFieldCollection Fields
		{
			get { return m_fields;  }
			set { m_fields = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public override ExpandedNodeId TypeId
		{
			get { return DataTypeIds.EnumDefinitionDataType; }
		}

		/// <remarks />
		public override ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.EnumDefinitionDataType_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.EnumDefinitionDataType_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeableArray("Fields", Fields?.ToArray(), typeof(EnumField));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace(Namespaces.OpcUaXsd);
			Fields = (EnumFieldCollection)(EnumField[])decoder.ReadEncodeableArray("Fields", typeof(EnumField));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EnumDefinitionDataType value = encodeable as EnumDefinitionDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable)) return false;
			if (!TypeUtils.IsEqual(m_fields, value.m_fields)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EnumDefinitionDataType clone = (EnumDefinitionDataType)base.Clone();

			clone.m_fields = (EnumFieldCollection)TypeUtils.Clone(this.m_fields);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The FindServers service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class FindServersRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private string m_endpointUrl;
		private StringCollection m_localeIds;
		private StringCollection m_serverUris;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_endpointUrl = null;
			m_localeIds = new StringCollection();
			m_serverUris = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="EndpointUrl", IsRequired=false, Order=2)]
		public string EndpointUrl
		{
			get { return m_endpointUrl;  }
			set { m_endpointUrl = value; }
		}
		/// <remarks />
		[DataMember(Name="LocaleIds", IsRequired=false, Order=3)]
		public StringCollection LocaleIds
		{
			get { return m_localeIds;  }
			set { m_localeIds = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerUris", IsRequired=false, Order=4)]
		public StringCollection ServerUris
		{
			get { return m_serverUris;  }
			set { m_serverUris = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.FindServersRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.FindServersRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.FindServersRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteStringArray("ServerUris", ServerUris);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			EndpointUrl = decoder.ReadString("EndpointUrl");
			LocaleIds = decoder.ReadStringArray("LocaleIds");
			ServerUris = decoder.ReadStringArray("ServerUris");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			FindServersRequest value = encodeable as FindServersRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_serverUris, value.m_serverUris)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FindServersRequest clone = (FindServersRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_endpointUrl = (string)TypeUtils.Clone(this.m_endpointUrl);
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(this.m_localeIds);
			clone.m_serverUris = (StringCollection)TypeUtils.Clone(this.m_serverUris);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The FindServers service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class FindServersResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private ApplicationDescriptionCollection m_servers;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_servers = new ApplicationDescriptionCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Servers", IsRequired=false, Order=2)]
		public ApplicationDescriptionCollection Servers
		{
			get { return m_servers;  }
			set { m_servers = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.FindServersResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.FindServersResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.FindServersResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Servers", Servers?.ToArray(), typeof(ApplicationDescription));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Servers = (ApplicationDescriptionCollection)(ApplicationDescription[])decoder.ReadEncodeableArray("Servers", typeof(ApplicationDescription));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			FindServersResponse value = encodeable as FindServersResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_servers, value.m_servers)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FindServersResponse clone = (FindServersResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_servers = (ApplicationDescriptionCollection)TypeUtils.Clone(this.m_servers);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The FindServersOnNetwork service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class FindServersOnNetworkRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_startingRecordId;
		private uint m_maxRecordsToReturn;
		private StringCollection m_serverCapabilityFilter;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersOnNetworkRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_startingRecordId = default(uint);
			m_maxRecordsToReturn = default(uint);
			m_serverCapabilityFilter = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="StartingRecordId", IsRequired=false, Order=2)]
		public uint StartingRecordId
		{
			get { return m_startingRecordId;  }
			set { m_startingRecordId = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxRecordsToReturn", IsRequired=false, Order=3)]
		public uint MaxRecordsToReturn
		{
			get { return m_maxRecordsToReturn;  }
			set { m_maxRecordsToReturn = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerCapabilityFilter", IsRequired=false, Order=4)]
		public StringCollection ServerCapabilityFilter
		{
			get { return m_serverCapabilityFilter;  }
			set { m_serverCapabilityFilter = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.FindServersOnNetworkRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.FindServersOnNetworkRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.FindServersOnNetworkRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("StartingRecordId", StartingRecordId);
			encoder.WriteUInt32("MaxRecordsToReturn", MaxRecordsToReturn);
			encoder.WriteStringArray("ServerCapabilityFilter", ServerCapabilityFilter);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			StartingRecordId = decoder.ReadUInt32("StartingRecordId");
			MaxRecordsToReturn = decoder.ReadUInt32("MaxRecordsToReturn");
			ServerCapabilityFilter = decoder.ReadStringArray("ServerCapabilityFilter");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			FindServersOnNetworkRequest value = encodeable as FindServersOnNetworkRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_startingRecordId, value.m_startingRecordId)) return false;
			if (!TypeUtils.IsEqual(m_maxRecordsToReturn, value.m_maxRecordsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_serverCapabilityFilter, value.m_serverCapabilityFilter)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FindServersOnNetworkRequest clone = (FindServersOnNetworkRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_startingRecordId = (uint)TypeUtils.Clone(this.m_startingRecordId);
			clone.m_maxRecordsToReturn = (uint)TypeUtils.Clone(this.m_maxRecordsToReturn);
			clone.m_serverCapabilityFilter = (StringCollection)TypeUtils.Clone(this.m_serverCapabilityFilter);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The FindServersOnNetwork service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class FindServersOnNetworkResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private DateTime m_lastCounterResetTime;
		private ServerOnNetworkCollection m_servers;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersOnNetworkResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_lastCounterResetTime = default(DateTime);
			m_servers = new ServerOnNetworkCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="LastCounterResetTime", IsRequired=false, Order=2)]
		public DateTime LastCounterResetTime
		{
			get { return m_lastCounterResetTime;  }
			set { m_lastCounterResetTime = value; }
		}
		/// <remarks />
		[DataMember(Name="Servers", IsRequired=false, Order=3)]
		public ServerOnNetworkCollection Servers
		{
			get { return m_servers;  }
			set { m_servers = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.FindServersOnNetworkResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.FindServersOnNetworkResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.FindServersOnNetworkResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteDateTime("LastCounterResetTime", LastCounterResetTime);
			encoder.WriteEncodeableArray("Servers", Servers?.ToArray(), typeof(ServerOnNetwork));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			LastCounterResetTime = decoder.ReadDateTime("LastCounterResetTime");
			Servers = (ServerOnNetworkCollection)(ServerOnNetwork[])decoder.ReadEncodeableArray("Servers", typeof(ServerOnNetwork));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			FindServersOnNetworkResponse value = encodeable as FindServersOnNetworkResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_lastCounterResetTime, value.m_lastCounterResetTime)) return false;
			if (!TypeUtils.IsEqual(m_servers, value.m_servers)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FindServersOnNetworkResponse clone = (FindServersOnNetworkResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_lastCounterResetTime = (DateTime)TypeUtils.Clone(this.m_lastCounterResetTime);
			clone.m_servers = (ServerOnNetworkCollection)TypeUtils.Clone(this.m_servers);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The CreateSession service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CreateSessionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private ApplicationDescription m_clientDescription;
		private string m_serverUri;
		private string m_endpointUrl;
		private string m_sessionName;
		private byte[] m_clientNonce;
		private byte[] m_clientCertificate;
		private double m_requestedSessionTimeout;
		private uint m_maxResponseMessageSize;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSessionRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_clientDescription = null;
			m_serverUri = null;
			m_endpointUrl = null;
			m_sessionName = null;
			m_clientNonce = null;
			m_clientCertificate = null;
			m_requestedSessionTimeout = default(double);
			m_maxResponseMessageSize = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="ClientDescription", IsRequired=false, Order=2)]
		public ApplicationDescription ClientDescription
		{
			get { return m_clientDescription;  }
			set { m_clientDescription = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerUri", IsRequired=false, Order=3)]
		public string ServerUri
		{
			get { return m_serverUri;  }
			set { m_serverUri = value; }
		}
		/// <remarks />
		[DataMember(Name="EndpointUrl", IsRequired=false, Order=4)]
		public string EndpointUrl
		{
			get { return m_endpointUrl;  }
			set { m_endpointUrl = value; }
		}
		/// <remarks />
		[DataMember(Name="SessionName", IsRequired=false, Order=5)]
		public string SessionName
		{
			get { return m_sessionName;  }
			set { m_sessionName = value; }
		}
		/// <remarks />
		[DataMember(Name="ClientNonce", IsRequired=false, Order=6)]
		public byte[] ClientNonce
		{
			get { return m_clientNonce;  }
			set { m_clientNonce = value; }
		}
		/// <remarks />
		[DataMember(Name="ClientCertificate", IsRequired=false, Order=7)]
		public byte[] ClientCertificate
		{
			get { return m_clientCertificate;  }
			set { m_clientCertificate = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedSessionTimeout", IsRequired=false, Order=8)]
		public double RequestedSessionTimeout
		{
			get { return m_requestedSessionTimeout;  }
			set { m_requestedSessionTimeout = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxResponseMessageSize", IsRequired=false, Order=9)]
		public uint MaxResponseMessageSize
		{
			get { return m_maxResponseMessageSize;  }
			set { m_maxResponseMessageSize = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CreateSessionRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CreateSessionRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CreateSessionRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("ClientDescription", ClientDescription, typeof(ApplicationDescription));
			encoder.WriteString("ServerUri", ServerUri);
			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteString("SessionName", SessionName);
			encoder.WriteByteString("ClientNonce", ClientNonce);
			encoder.WriteByteString("ClientCertificate", ClientCertificate);
			encoder.WriteDouble("RequestedSessionTimeout", RequestedSessionTimeout);
			encoder.WriteUInt32("MaxResponseMessageSize", MaxResponseMessageSize);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			ClientDescription = (ApplicationDescription)decoder.ReadEncodeable("ClientDescription", typeof(ApplicationDescription));
			ServerUri = decoder.ReadString("ServerUri");
			EndpointUrl = decoder.ReadString("EndpointUrl");
			SessionName = decoder.ReadString("SessionName");
			ClientNonce = decoder.ReadByteString("ClientNonce");
			ClientCertificate = decoder.ReadByteString("ClientCertificate");
			RequestedSessionTimeout = decoder.ReadDouble("RequestedSessionTimeout");
			MaxResponseMessageSize = decoder.ReadUInt32("MaxResponseMessageSize");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateSessionRequest value = encodeable as CreateSessionRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_clientDescription, value.m_clientDescription)) return false;
			if (!TypeUtils.IsEqual(m_serverUri, value.m_serverUri)) return false;
			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_sessionName, value.m_sessionName)) return false;
			if (!TypeUtils.IsEqual(m_clientNonce, value.m_clientNonce)) return false;
			if (!TypeUtils.IsEqual(m_clientCertificate, value.m_clientCertificate)) return false;
			if (!TypeUtils.IsEqual(m_requestedSessionTimeout, value.m_requestedSessionTimeout)) return false;
			if (!TypeUtils.IsEqual(m_maxResponseMessageSize, value.m_maxResponseMessageSize)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CreateSessionRequest clone = (CreateSessionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_clientDescription = (ApplicationDescription)TypeUtils.Clone(this.m_clientDescription);
			clone.m_serverUri = (string)TypeUtils.Clone(this.m_serverUri);
			clone.m_endpointUrl = (string)TypeUtils.Clone(this.m_endpointUrl);
			clone.m_sessionName = (string)TypeUtils.Clone(this.m_sessionName);
			clone.m_clientNonce = (byte[])TypeUtils.Clone(this.m_clientNonce);
			clone.m_clientCertificate = (byte[])TypeUtils.Clone(this.m_clientCertificate);
			clone.m_requestedSessionTimeout = (double)TypeUtils.Clone(this.m_requestedSessionTimeout);
			clone.m_maxResponseMessageSize = (uint)TypeUtils.Clone(this.m_maxResponseMessageSize);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The CreateSession service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CreateSessionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private NodeId m_sessionId;
		private NodeId m_authenticationToken;
		private double m_revisedSessionTimeout;
		private byte[] m_serverNonce;
		private byte[] m_serverCertificate;
		private EndpointDescriptionCollection m_serverEndpoints;
		private SignedSoftwareCertificateCollection m_serverSoftwareCertificates;
		private SignatureData m_serverSignature;
		private uint m_maxRequestMessageSize;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSessionResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_sessionId = null;
			m_authenticationToken = null;
			m_revisedSessionTimeout = default(double);
			m_serverNonce = null;
			m_serverCertificate = null;
			m_serverEndpoints = new EndpointDescriptionCollection();
			m_serverSoftwareCertificates = new SignedSoftwareCertificateCollection();
			m_serverSignature = null;
			m_maxRequestMessageSize = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SessionId", IsRequired=false, Order=2)]
		public NodeId SessionId
		{
			get { return m_sessionId;  }
			set { m_sessionId = value; }
		}
		/// <remarks />
		[DataMember(Name="AuthenticationToken", IsRequired=false, Order=3)]
		public NodeId AuthenticationToken
		{
			get { return m_authenticationToken;  }
			set { m_authenticationToken = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedSessionTimeout", IsRequired=false, Order=4)]
		public double RevisedSessionTimeout
		{
			get { return m_revisedSessionTimeout;  }
			set { m_revisedSessionTimeout = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerNonce", IsRequired=false, Order=5)]
		public byte[] ServerNonce
		{
			get { return m_serverNonce;  }
			set { m_serverNonce = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerCertificate", IsRequired=false, Order=6)]
		public byte[] ServerCertificate
		{
			get { return m_serverCertificate;  }
			set { m_serverCertificate = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerEndpoints", IsRequired=false, Order=7)]
		public EndpointDescriptionCollection ServerEndpoints
		{
			get { return m_serverEndpoints;  }
			set { m_serverEndpoints = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerSoftwareCertificates", IsRequired=false, Order=8)]
		public SignedSoftwareCertificateCollection ServerSoftwareCertificates
		{
			get { return m_serverSoftwareCertificates;  }
			set { m_serverSoftwareCertificates = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerSignature", IsRequired=false, Order=9)]
		public SignatureData ServerSignature
		{
			get { return m_serverSignature;  }
			set { m_serverSignature = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxRequestMessageSize", IsRequired=false, Order=10)]
		public uint MaxRequestMessageSize
		{
			get { return m_maxRequestMessageSize;  }
			set { m_maxRequestMessageSize = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CreateSessionResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CreateSessionResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CreateSessionResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteNodeId("SessionId", SessionId);
			encoder.WriteNodeId("AuthenticationToken", AuthenticationToken);
			encoder.WriteDouble("RevisedSessionTimeout", RevisedSessionTimeout);
			encoder.WriteByteString("ServerNonce", ServerNonce);
			encoder.WriteByteString("ServerCertificate", ServerCertificate);
			encoder.WriteEncodeableArray("ServerEndpoints", ServerEndpoints?.ToArray(), typeof(EndpointDescription));
			encoder.WriteEncodeableArray("ServerSoftwareCertificates", ServerSoftwareCertificates?.ToArray(), typeof(SignedSoftwareCertificate));
			encoder.WriteEncodeable("ServerSignature", ServerSignature, typeof(SignatureData));
			encoder.WriteUInt32("MaxRequestMessageSize", MaxRequestMessageSize);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			SessionId = decoder.ReadNodeId("SessionId");
			AuthenticationToken = decoder.ReadNodeId("AuthenticationToken");
			RevisedSessionTimeout = decoder.ReadDouble("RevisedSessionTimeout");
			ServerNonce = decoder.ReadByteString("ServerNonce");
			ServerCertificate = decoder.ReadByteString("ServerCertificate");
			ServerEndpoints = (EndpointDescriptionCollection)(EndpointDescription[])decoder.ReadEncodeableArray("ServerEndpoints", typeof(EndpointDescription));
			ServerSoftwareCertificates = (SignedSoftwareCertificateCollection)(SignedSoftwareCertificate[])decoder.ReadEncodeableArray("ServerSoftwareCertificates", typeof(SignedSoftwareCertificate));
			ServerSignature = (SignatureData)decoder.ReadEncodeable("ServerSignature", typeof(SignatureData));
			MaxRequestMessageSize = decoder.ReadUInt32("MaxRequestMessageSize");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateSessionResponse value = encodeable as CreateSessionResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_sessionId, value.m_sessionId)) return false;
			if (!TypeUtils.IsEqual(m_authenticationToken, value.m_authenticationToken)) return false;
			if (!TypeUtils.IsEqual(m_revisedSessionTimeout, value.m_revisedSessionTimeout)) return false;
			if (!TypeUtils.IsEqual(m_serverNonce, value.m_serverNonce)) return false;
			if (!TypeUtils.IsEqual(m_serverCertificate, value.m_serverCertificate)) return false;
			if (!TypeUtils.IsEqual(m_serverEndpoints, value.m_serverEndpoints)) return false;
			if (!TypeUtils.IsEqual(m_serverSoftwareCertificates, value.m_serverSoftwareCertificates)) return false;
			if (!TypeUtils.IsEqual(m_serverSignature, value.m_serverSignature)) return false;
			if (!TypeUtils.IsEqual(m_maxRequestMessageSize, value.m_maxRequestMessageSize)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CreateSessionResponse clone = (CreateSessionResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_sessionId = (NodeId)TypeUtils.Clone(this.m_sessionId);
			clone.m_authenticationToken = (NodeId)TypeUtils.Clone(this.m_authenticationToken);
			clone.m_revisedSessionTimeout = (double)TypeUtils.Clone(this.m_revisedSessionTimeout);
			clone.m_serverNonce = (byte[])TypeUtils.Clone(this.m_serverNonce);
			clone.m_serverCertificate = (byte[])TypeUtils.Clone(this.m_serverCertificate);
			clone.m_serverEndpoints = (EndpointDescriptionCollection)TypeUtils.Clone(this.m_serverEndpoints);
			clone.m_serverSoftwareCertificates = (SignedSoftwareCertificateCollection)TypeUtils.Clone(this.m_serverSoftwareCertificates);
			clone.m_serverSignature = (SignatureData)TypeUtils.Clone(this.m_serverSignature);
			clone.m_maxRequestMessageSize = (uint)TypeUtils.Clone(this.m_maxRequestMessageSize);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The ActivateSession service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ActivateSessionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private SignatureData m_clientSignature;
		private SignedSoftwareCertificateCollection m_clientSoftwareCertificates;
		private StringCollection m_localeIds;
		private ExtensionObject m_userIdentityToken;
		private SignatureData m_userTokenSignature;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ActivateSessionRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_clientSignature = null;
			m_clientSoftwareCertificates = new SignedSoftwareCertificateCollection();
			m_localeIds = new StringCollection();
			m_userIdentityToken = null;
			m_userTokenSignature = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="ClientSignature", IsRequired=false, Order=2)]
		public SignatureData ClientSignature
		{
			get { return m_clientSignature;  }
			set { m_clientSignature = value; }
		}
		/// <remarks />
		[DataMember(Name="ClientSoftwareCertificates", IsRequired=false, Order=3)]
		public SignedSoftwareCertificateCollection ClientSoftwareCertificates
		{
			get { return m_clientSoftwareCertificates;  }
			set { m_clientSoftwareCertificates = value; }
		}
		/// <remarks />
		[DataMember(Name="LocaleIds", IsRequired=false, Order=4)]
		public StringCollection LocaleIds
		{
			get { return m_localeIds;  }
			set { m_localeIds = value; }
		}
		/// <remarks />
		[DataMember(Name="UserIdentityToken", IsRequired=false, Order=5)]
		public ExtensionObject UserIdentityToken
		{
			get { return m_userIdentityToken;  }
			set { m_userIdentityToken = value; }
		}
		/// <remarks />
		[DataMember(Name="UserTokenSignature", IsRequired=false, Order=6)]
		public SignatureData UserTokenSignature
		{
			get { return m_userTokenSignature;  }
			set { m_userTokenSignature = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ActivateSessionRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ActivateSessionRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ActivateSessionRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("ClientSignature", ClientSignature, typeof(SignatureData));
			encoder.WriteEncodeableArray("ClientSoftwareCertificates", ClientSoftwareCertificates?.ToArray(), typeof(SignedSoftwareCertificate));
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteExtensionObject("UserIdentityToken", UserIdentityToken);
			encoder.WriteEncodeable("UserTokenSignature", UserTokenSignature, typeof(SignatureData));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			ClientSignature = (SignatureData)decoder.ReadEncodeable("ClientSignature", typeof(SignatureData));
			ClientSoftwareCertificates = (SignedSoftwareCertificateCollection)(SignedSoftwareCertificate[])decoder.ReadEncodeableArray("ClientSoftwareCertificates", typeof(SignedSoftwareCertificate));
			LocaleIds = decoder.ReadStringArray("LocaleIds");
			UserIdentityToken = decoder.ReadExtensionObject("UserIdentityToken");
			UserTokenSignature = (SignatureData)decoder.ReadEncodeable("UserTokenSignature", typeof(SignatureData));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ActivateSessionRequest value = encodeable as ActivateSessionRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_clientSignature, value.m_clientSignature)) return false;
			if (!TypeUtils.IsEqual(m_clientSoftwareCertificates, value.m_clientSoftwareCertificates)) return false;
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_userIdentityToken, value.m_userIdentityToken)) return false;
			if (!TypeUtils.IsEqual(m_userTokenSignature, value.m_userTokenSignature)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ActivateSessionRequest clone = (ActivateSessionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_clientSignature = (SignatureData)TypeUtils.Clone(this.m_clientSignature);
			clone.m_clientSoftwareCertificates = (SignedSoftwareCertificateCollection)TypeUtils.Clone(this.m_clientSoftwareCertificates);
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(this.m_localeIds);
			clone.m_userIdentityToken = (ExtensionObject)TypeUtils.Clone(this.m_userIdentityToken);
			clone.m_userTokenSignature = (SignatureData)TypeUtils.Clone(this.m_userTokenSignature);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The ActivateSession service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ActivateSessionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private byte[] m_serverNonce;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ActivateSessionResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_serverNonce = null;
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="ServerNonce", IsRequired=false, Order=2)]
		public byte[] ServerNonce
		{
			get { return m_serverNonce;  }
			set { m_serverNonce = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=3)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=4)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ActivateSessionResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ActivateSessionResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ActivateSessionResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteByteString("ServerNonce", ServerNonce);
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			ServerNonce = decoder.ReadByteString("ServerNonce");
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ActivateSessionResponse value = encodeable as ActivateSessionResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_serverNonce, value.m_serverNonce)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ActivateSessionResponse clone = (ActivateSessionResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_serverNonce = (byte[])TypeUtils.Clone(this.m_serverNonce);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Cancel service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CancelRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_requestHandle;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CancelRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_requestHandle = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestHandle", IsRequired=false, Order=2)]
		public uint RequestHandle
		{
			get { return m_requestHandle;  }
			set { m_requestHandle = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CancelRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CancelRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CancelRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("RequestHandle", RequestHandle);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			RequestHandle = decoder.ReadUInt32("RequestHandle");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CancelRequest value = encodeable as CancelRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_requestHandle, value.m_requestHandle)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CancelRequest clone = (CancelRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_requestHandle = (uint)TypeUtils.Clone(this.m_requestHandle);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Cancel service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CancelResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private uint m_cancelCount;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CancelResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_cancelCount = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="CancelCount", IsRequired=false, Order=2)]
		public uint CancelCount
		{
			get { return m_cancelCount;  }
			set { m_cancelCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CancelResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CancelResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CancelResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteUInt32("CancelCount", CancelCount);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			CancelCount = decoder.ReadUInt32("CancelCount");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CancelResponse value = encodeable as CancelResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_cancelCount, value.m_cancelCount)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CancelResponse clone = (CancelResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_cancelCount = (uint)TypeUtils.Clone(this.m_cancelCount);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The AddNodes service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AddNodesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private AddNodesItemCollection m_nodesToAdd;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddNodesRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_nodesToAdd = new AddNodesItemCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToAdd", IsRequired=false, Order=2)]
		public AddNodesItemCollection NodesToAdd
		{
			get { return m_nodesToAdd;  }
			set { m_nodesToAdd = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AddNodesRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AddNodesRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AddNodesRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("NodesToAdd", NodesToAdd?.ToArray(), typeof(AddNodesItem));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			NodesToAdd = (AddNodesItemCollection)(AddNodesItem[])decoder.ReadEncodeableArray("NodesToAdd", typeof(AddNodesItem));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddNodesRequest value = encodeable as AddNodesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_nodesToAdd, value.m_nodesToAdd)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddNodesRequest clone = (AddNodesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_nodesToAdd = (AddNodesItemCollection)TypeUtils.Clone(this.m_nodesToAdd);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The AddNodes service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AddNodesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private AddNodesResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddNodesResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new AddNodesResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public AddNodesResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AddNodesResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AddNodesResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AddNodesResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(AddNodesResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (AddNodesResultCollection)(AddNodesResult[])decoder.ReadEncodeableArray("Results", typeof(AddNodesResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddNodesResponse value = encodeable as AddNodesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddNodesResponse clone = (AddNodesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (AddNodesResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The AddReferences service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AddReferencesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private AddReferencesItemCollection m_referencesToAdd;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddReferencesRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_referencesToAdd = new AddReferencesItemCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="ReferencesToAdd", IsRequired=false, Order=2)]
		public AddReferencesItemCollection ReferencesToAdd
		{
			get { return m_referencesToAdd;  }
			set { m_referencesToAdd = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AddReferencesRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AddReferencesRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AddReferencesRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("ReferencesToAdd", ReferencesToAdd?.ToArray(), typeof(AddReferencesItem));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			ReferencesToAdd = (AddReferencesItemCollection)(AddReferencesItem[])decoder.ReadEncodeableArray("ReferencesToAdd", typeof(AddReferencesItem));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddReferencesRequest value = encodeable as AddReferencesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_referencesToAdd, value.m_referencesToAdd)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddReferencesRequest clone = (AddReferencesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_referencesToAdd = (AddReferencesItemCollection)TypeUtils.Clone(this.m_referencesToAdd);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The AddReferences service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class AddReferencesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddReferencesResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AddReferencesResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AddReferencesResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AddReferencesResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddReferencesResponse value = encodeable as AddReferencesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddReferencesResponse clone = (AddReferencesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The DeleteNodes service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteNodesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private DeleteNodesItemCollection m_nodesToDelete;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteNodesRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_nodesToDelete = new DeleteNodesItemCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToDelete", IsRequired=false, Order=2)]
		public DeleteNodesItemCollection NodesToDelete
		{
			get { return m_nodesToDelete;  }
			set { m_nodesToDelete = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteNodesRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteNodesRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteNodesRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("NodesToDelete", NodesToDelete?.ToArray(), typeof(DeleteNodesItem));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			NodesToDelete = (DeleteNodesItemCollection)(DeleteNodesItem[])decoder.ReadEncodeableArray("NodesToDelete", typeof(DeleteNodesItem));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteNodesRequest value = encodeable as DeleteNodesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_nodesToDelete, value.m_nodesToDelete)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteNodesRequest clone = (DeleteNodesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_nodesToDelete = (DeleteNodesItemCollection)TypeUtils.Clone(this.m_nodesToDelete);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The DeleteNodes service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteNodesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteNodesResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteNodesResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteNodesResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteNodesResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteNodesResponse value = encodeable as DeleteNodesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteNodesResponse clone = (DeleteNodesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The DeleteReferences service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteReferencesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private DeleteReferencesItemCollection m_referencesToDelete;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteReferencesRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_referencesToDelete = new DeleteReferencesItemCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="ReferencesToDelete", IsRequired=false, Order=2)]
		public DeleteReferencesItemCollection ReferencesToDelete
		{
			get { return m_referencesToDelete;  }
			set { m_referencesToDelete = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteReferencesRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteReferencesRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteReferencesRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("ReferencesToDelete", ReferencesToDelete?.ToArray(), typeof(DeleteReferencesItem));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			ReferencesToDelete = (DeleteReferencesItemCollection)(DeleteReferencesItem[])decoder.ReadEncodeableArray("ReferencesToDelete", typeof(DeleteReferencesItem));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteReferencesRequest value = encodeable as DeleteReferencesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_referencesToDelete, value.m_referencesToDelete)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteReferencesRequest clone = (DeleteReferencesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_referencesToDelete = (DeleteReferencesItemCollection)TypeUtils.Clone(this.m_referencesToDelete);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The DeleteReferences service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteReferencesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteReferencesResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteReferencesResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteReferencesResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteReferencesResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteReferencesResponse value = encodeable as DeleteReferencesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteReferencesResponse clone = (DeleteReferencesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Browse service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowseRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private ViewDescription m_view;
		private uint m_requestedMaxReferencesPerNode;
		private BrowseDescriptionCollection m_nodesToBrowse;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_view = null;
			m_requestedMaxReferencesPerNode = default(uint);
			m_nodesToBrowse = new BrowseDescriptionCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="View", IsRequired=false, Order=2)]
		public ViewDescription View
		{
			get { return m_view;  }
			set { m_view = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedMaxReferencesPerNode", IsRequired=false, Order=3)]
		public uint RequestedMaxReferencesPerNode
		{
			get { return m_requestedMaxReferencesPerNode;  }
			set { m_requestedMaxReferencesPerNode = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToBrowse", IsRequired=false, Order=4)]
		public BrowseDescriptionCollection NodesToBrowse
		{
			get { return m_nodesToBrowse;  }
			set { m_nodesToBrowse = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowseRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowseRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowseRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("View", View, typeof(ViewDescription));
			encoder.WriteUInt32("RequestedMaxReferencesPerNode", RequestedMaxReferencesPerNode);
			encoder.WriteEncodeableArray("NodesToBrowse", NodesToBrowse?.ToArray(), typeof(BrowseDescription));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			View = (ViewDescription)decoder.ReadEncodeable("View", typeof(ViewDescription));
			RequestedMaxReferencesPerNode = decoder.ReadUInt32("RequestedMaxReferencesPerNode");
			NodesToBrowse = (BrowseDescriptionCollection)(BrowseDescription[])decoder.ReadEncodeableArray("NodesToBrowse", typeof(BrowseDescription));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowseRequest value = encodeable as BrowseRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_view, value.m_view)) return false;
			if (!TypeUtils.IsEqual(m_requestedMaxReferencesPerNode, value.m_requestedMaxReferencesPerNode)) return false;
			if (!TypeUtils.IsEqual(m_nodesToBrowse, value.m_nodesToBrowse)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowseRequest clone = (BrowseRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_view = (ViewDescription)TypeUtils.Clone(this.m_view);
			clone.m_requestedMaxReferencesPerNode = (uint)TypeUtils.Clone(this.m_requestedMaxReferencesPerNode);
			clone.m_nodesToBrowse = (BrowseDescriptionCollection)TypeUtils.Clone(this.m_nodesToBrowse);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Browse service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowseResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private BrowseResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new BrowseResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public BrowseResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowseResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowseResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowseResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(BrowseResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (BrowseResultCollection)(BrowseResult[])decoder.ReadEncodeableArray("Results", typeof(BrowseResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowseResponse value = encodeable as BrowseResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowseResponse clone = (BrowseResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (BrowseResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The BrowseNext service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowseNextRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private bool m_releaseContinuationPoints;
		private ByteStringCollection m_continuationPoints;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseNextRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_releaseContinuationPoints = default(bool);
			m_continuationPoints = new ByteStringCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="ReleaseContinuationPoints", IsRequired=false, Order=2)]
		public bool ReleaseContinuationPoints
		{
			get { return m_releaseContinuationPoints;  }
			set { m_releaseContinuationPoints = value; }
		}
		/// <remarks />
		[DataMember(Name="ContinuationPoints", IsRequired=false, Order=3)]
		public ByteStringCollection ContinuationPoints
		{
			get { return m_continuationPoints;  }
			set { m_continuationPoints = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowseNextRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowseNextRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowseNextRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteBoolean("ReleaseContinuationPoints", ReleaseContinuationPoints);
			encoder.WriteByteStringArray("ContinuationPoints", ContinuationPoints);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			ReleaseContinuationPoints = decoder.ReadBoolean("ReleaseContinuationPoints");
			ContinuationPoints = decoder.ReadByteStringArray("ContinuationPoints");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowseNextRequest value = encodeable as BrowseNextRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_releaseContinuationPoints, value.m_releaseContinuationPoints)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoints, value.m_continuationPoints)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowseNextRequest clone = (BrowseNextRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_releaseContinuationPoints = (bool)TypeUtils.Clone(this.m_releaseContinuationPoints);
			clone.m_continuationPoints = (ByteStringCollection)TypeUtils.Clone(this.m_continuationPoints);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The BrowseNext service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BrowseNextResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private BrowseResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseNextResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new BrowseResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public BrowseResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.BrowseNextResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.BrowseNextResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.BrowseNextResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(BrowseResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (BrowseResultCollection)(BrowseResult[])decoder.ReadEncodeableArray("Results", typeof(BrowseResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowseNextResponse value = encodeable as BrowseNextResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowseNextResponse clone = (BrowseNextResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (BrowseResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The TranslateBrowsePathsToNodeIds service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class TranslateBrowsePathsToNodeIdsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private BrowsePathCollection m_browsePaths;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TranslateBrowsePathsToNodeIdsRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_browsePaths = new BrowsePathCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="BrowsePaths", IsRequired=false, Order=2)]
		public BrowsePathCollection BrowsePaths
		{
			get { return m_browsePaths;  }
			set { m_browsePaths = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TranslateBrowsePathsToNodeIdsRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TranslateBrowsePathsToNodeIdsRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TranslateBrowsePathsToNodeIdsRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("BrowsePaths", BrowsePaths?.ToArray(), typeof(BrowsePath));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			BrowsePaths = (BrowsePathCollection)(BrowsePath[])decoder.ReadEncodeableArray("BrowsePaths", typeof(BrowsePath));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TranslateBrowsePathsToNodeIdsRequest value = encodeable as TranslateBrowsePathsToNodeIdsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_browsePaths, value.m_browsePaths)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TranslateBrowsePathsToNodeIdsRequest clone = (TranslateBrowsePathsToNodeIdsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_browsePaths = (BrowsePathCollection)TypeUtils.Clone(this.m_browsePaths);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The TranslateBrowsePathsToNodeIds service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class TranslateBrowsePathsToNodeIdsResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private BrowsePathResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TranslateBrowsePathsToNodeIdsResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new BrowsePathResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public BrowsePathResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TranslateBrowsePathsToNodeIdsResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TranslateBrowsePathsToNodeIdsResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TranslateBrowsePathsToNodeIdsResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(BrowsePathResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (BrowsePathResultCollection)(BrowsePathResult[])decoder.ReadEncodeableArray("Results", typeof(BrowsePathResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TranslateBrowsePathsToNodeIdsResponse value = encodeable as TranslateBrowsePathsToNodeIdsResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TranslateBrowsePathsToNodeIdsResponse clone = (TranslateBrowsePathsToNodeIdsResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (BrowsePathResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The RegisterNodes service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class RegisterNodesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private NodeIdCollection m_nodesToRegister;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RegisterNodesRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_nodesToRegister = new NodeIdCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToRegister", IsRequired=false, Order=2)]
		public NodeIdCollection NodesToRegister
		{
			get { return m_nodesToRegister;  }
			set { m_nodesToRegister = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.RegisterNodesRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.RegisterNodesRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.RegisterNodesRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteNodeIdArray("NodesToRegister", NodesToRegister);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			NodesToRegister = decoder.ReadNodeIdArray("NodesToRegister");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			RegisterNodesRequest value = encodeable as RegisterNodesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_nodesToRegister, value.m_nodesToRegister)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RegisterNodesRequest clone = (RegisterNodesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_nodesToRegister = (NodeIdCollection)TypeUtils.Clone(this.m_nodesToRegister);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The RegisterNodes service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class RegisterNodesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private NodeIdCollection m_registeredNodeIds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RegisterNodesResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_registeredNodeIds = new NodeIdCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="RegisteredNodeIds", IsRequired=false, Order=2)]
		public NodeIdCollection RegisteredNodeIds
		{
			get { return m_registeredNodeIds;  }
			set { m_registeredNodeIds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.RegisterNodesResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.RegisterNodesResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.RegisterNodesResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteNodeIdArray("RegisteredNodeIds", RegisteredNodeIds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			RegisteredNodeIds = decoder.ReadNodeIdArray("RegisteredNodeIds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			RegisterNodesResponse value = encodeable as RegisterNodesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_registeredNodeIds, value.m_registeredNodeIds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RegisterNodesResponse clone = (RegisterNodesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_registeredNodeIds = (NodeIdCollection)TypeUtils.Clone(this.m_registeredNodeIds);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The UnregisterNodes service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class UnregisterNodesRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private NodeIdCollection m_nodesToUnregister;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UnregisterNodesRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_nodesToUnregister = new NodeIdCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToUnregister", IsRequired=false, Order=2)]
		public NodeIdCollection NodesToUnregister
		{
			get { return m_nodesToUnregister;  }
			set { m_nodesToUnregister = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UnregisterNodesRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UnregisterNodesRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UnregisterNodesRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteNodeIdArray("NodesToUnregister", NodesToUnregister);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			NodesToUnregister = decoder.ReadNodeIdArray("NodesToUnregister");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UnregisterNodesRequest value = encodeable as UnregisterNodesRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_nodesToUnregister, value.m_nodesToUnregister)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			UnregisterNodesRequest clone = (UnregisterNodesRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_nodesToUnregister = (NodeIdCollection)TypeUtils.Clone(this.m_nodesToUnregister);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The UnregisterNodes service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class UnregisterNodesResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UnregisterNodesResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.UnregisterNodesResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.UnregisterNodesResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.UnregisterNodesResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			UnregisterNodesResponse value = encodeable as UnregisterNodesResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			UnregisterNodesResponse clone = (UnregisterNodesResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The QueryFirst service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class QueryFirstRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private ViewDescription m_view;
		private NodeTypeDescriptionCollection m_nodeTypes;
		private ContentFilter m_filter;
		private uint m_maxDataSetsToReturn;
		private uint m_maxReferencesToReturn;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryFirstRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_view = null;
			m_nodeTypes = new NodeTypeDescriptionCollection();
			m_filter = null;
			m_maxDataSetsToReturn = default(uint);
			m_maxReferencesToReturn = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="View", IsRequired=false, Order=2)]
		public ViewDescription View
		{
			get { return m_view;  }
			set { m_view = value; }
		}
		/// <remarks />
		[DataMember(Name="NodeTypes", IsRequired=false, Order=3)]
		public NodeTypeDescriptionCollection NodeTypes
		{
			get { return m_nodeTypes;  }
			set { m_nodeTypes = value; }
		}
		/// <remarks />
		[DataMember(Name="Filter", IsRequired=false, Order=4)]
		public ContentFilter Filter
		{
			get { return m_filter;  }
			set { m_filter = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxDataSetsToReturn", IsRequired=false, Order=5)]
		public uint MaxDataSetsToReturn
		{
			get { return m_maxDataSetsToReturn;  }
			set { m_maxDataSetsToReturn = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxReferencesToReturn", IsRequired=false, Order=6)]
		public uint MaxReferencesToReturn
		{
			get { return m_maxReferencesToReturn;  }
			set { m_maxReferencesToReturn = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.QueryFirstRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.QueryFirstRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.QueryFirstRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("View", View, typeof(ViewDescription));
			encoder.WriteEncodeableArray("NodeTypes", NodeTypes?.ToArray(), typeof(NodeTypeDescription));
			encoder.WriteEncodeable("Filter", Filter, typeof(ContentFilter));
			encoder.WriteUInt32("MaxDataSetsToReturn", MaxDataSetsToReturn);
			encoder.WriteUInt32("MaxReferencesToReturn", MaxReferencesToReturn);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			View = (ViewDescription)decoder.ReadEncodeable("View", typeof(ViewDescription));
			NodeTypes = (NodeTypeDescriptionCollection)(NodeTypeDescription[])decoder.ReadEncodeableArray("NodeTypes", typeof(NodeTypeDescription));
			Filter = (ContentFilter)decoder.ReadEncodeable("Filter", typeof(ContentFilter));
			MaxDataSetsToReturn = decoder.ReadUInt32("MaxDataSetsToReturn");
			MaxReferencesToReturn = decoder.ReadUInt32("MaxReferencesToReturn");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			QueryFirstRequest value = encodeable as QueryFirstRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_view, value.m_view)) return false;
			if (!TypeUtils.IsEqual(m_nodeTypes, value.m_nodeTypes)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;
			if (!TypeUtils.IsEqual(m_maxDataSetsToReturn, value.m_maxDataSetsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_maxReferencesToReturn, value.m_maxReferencesToReturn)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryFirstRequest clone = (QueryFirstRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_view = (ViewDescription)TypeUtils.Clone(this.m_view);
			clone.m_nodeTypes = (NodeTypeDescriptionCollection)TypeUtils.Clone(this.m_nodeTypes);
			clone.m_filter = (ContentFilter)TypeUtils.Clone(this.m_filter);
			clone.m_maxDataSetsToReturn = (uint)TypeUtils.Clone(this.m_maxDataSetsToReturn);
			clone.m_maxReferencesToReturn = (uint)TypeUtils.Clone(this.m_maxReferencesToReturn);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The QueryFirst service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class QueryFirstResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private QueryDataSetCollection m_queryDataSets;
		private byte[] m_continuationPoint;
		private ParsingResultCollection m_parsingResults;
		private DiagnosticInfoCollection m_diagnosticInfos;
		private ContentFilterResult m_filterResult;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryFirstResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_queryDataSets = new QueryDataSetCollection();
			m_continuationPoint = null;
			m_parsingResults = new ParsingResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
			m_filterResult = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="QueryDataSets", IsRequired=false, Order=2)]
		public QueryDataSetCollection QueryDataSets
		{
			get { return m_queryDataSets;  }
			set { m_queryDataSets = value; }
		}
		/// <remarks />
		[DataMember(Name="ContinuationPoint", IsRequired=false, Order=3)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint;  }
			set { m_continuationPoint = value; }
		}
		/// <remarks />
		[DataMember(Name="ParsingResults", IsRequired=false, Order=4)]
		public ParsingResultCollection ParsingResults
		{
			get { return m_parsingResults;  }
			set { m_parsingResults = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=5)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		/// <remarks />
		[DataMember(Name="FilterResult", IsRequired=false, Order=6)]
		public ContentFilterResult FilterResult
		{
			get { return m_filterResult;  }
			set { m_filterResult = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.QueryFirstResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.QueryFirstResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.QueryFirstResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("QueryDataSets", QueryDataSets?.ToArray(), typeof(QueryDataSet));
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
			encoder.WriteEncodeableArray("ParsingResults", ParsingResults?.ToArray(), typeof(ParsingResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.WriteEncodeable("FilterResult", FilterResult, typeof(ContentFilterResult));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			QueryDataSets = (QueryDataSetCollection)(QueryDataSet[])decoder.ReadEncodeableArray("QueryDataSets", typeof(QueryDataSet));
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
			ParsingResults = (ParsingResultCollection)(ParsingResult[])decoder.ReadEncodeableArray("ParsingResults", typeof(ParsingResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			FilterResult = (ContentFilterResult)decoder.ReadEncodeable("FilterResult", typeof(ContentFilterResult));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			QueryFirstResponse value = encodeable as QueryFirstResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_queryDataSets, value.m_queryDataSets)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;
			if (!TypeUtils.IsEqual(m_parsingResults, value.m_parsingResults)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_filterResult, value.m_filterResult)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryFirstResponse clone = (QueryFirstResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_queryDataSets = (QueryDataSetCollection)TypeUtils.Clone(this.m_queryDataSets);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(this.m_continuationPoint);
			clone.m_parsingResults = (ParsingResultCollection)TypeUtils.Clone(this.m_parsingResults);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			clone.m_filterResult = (ContentFilterResult)TypeUtils.Clone(this.m_filterResult);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The QueryNext service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class QueryNextRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private bool m_releaseContinuationPoint;
		private byte[] m_continuationPoint;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryNextRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_releaseContinuationPoint = default(bool);
			m_continuationPoint = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="ReleaseContinuationPoint", IsRequired=false, Order=2)]
		public bool ReleaseContinuationPoint
		{
			get { return m_releaseContinuationPoint;  }
			set { m_releaseContinuationPoint = value; }
		}
		/// <remarks />
		[DataMember(Name="ContinuationPoint", IsRequired=false, Order=3)]
		public byte[] ContinuationPoint
		{
			get { return m_continuationPoint;  }
			set { m_continuationPoint = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.QueryNextRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.QueryNextRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.QueryNextRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteBoolean("ReleaseContinuationPoint", ReleaseContinuationPoint);
			encoder.WriteByteString("ContinuationPoint", ContinuationPoint);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			ReleaseContinuationPoint = decoder.ReadBoolean("ReleaseContinuationPoint");
			ContinuationPoint = decoder.ReadByteString("ContinuationPoint");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			QueryNextRequest value = encodeable as QueryNextRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_releaseContinuationPoint, value.m_releaseContinuationPoint)) return false;
			if (!TypeUtils.IsEqual(m_continuationPoint, value.m_continuationPoint)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryNextRequest clone = (QueryNextRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_releaseContinuationPoint = (bool)TypeUtils.Clone(this.m_releaseContinuationPoint);
			clone.m_continuationPoint = (byte[])TypeUtils.Clone(this.m_continuationPoint);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The QueryNext service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class QueryNextResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private QueryDataSetCollection m_queryDataSets;
		private byte[] m_revisedContinuationPoint;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryNextResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_queryDataSets = new QueryDataSetCollection();
			m_revisedContinuationPoint = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="QueryDataSets", IsRequired=false, Order=2)]
		public QueryDataSetCollection QueryDataSets
		{
			get { return m_queryDataSets;  }
			set { m_queryDataSets = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedContinuationPoint", IsRequired=false, Order=3)]
		public byte[] RevisedContinuationPoint
		{
			get { return m_revisedContinuationPoint;  }
			set { m_revisedContinuationPoint = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.QueryNextResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.QueryNextResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.QueryNextResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("QueryDataSets", QueryDataSets?.ToArray(), typeof(QueryDataSet));
			encoder.WriteByteString("RevisedContinuationPoint", RevisedContinuationPoint);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			QueryDataSets = (QueryDataSetCollection)(QueryDataSet[])decoder.ReadEncodeableArray("QueryDataSets", typeof(QueryDataSet));
			RevisedContinuationPoint = decoder.ReadByteString("RevisedContinuationPoint");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			QueryNextResponse value = encodeable as QueryNextResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_queryDataSets, value.m_queryDataSets)) return false;
			if (!TypeUtils.IsEqual(m_revisedContinuationPoint, value.m_revisedContinuationPoint)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryNextResponse clone = (QueryNextResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_queryDataSets = (QueryDataSetCollection)TypeUtils.Clone(this.m_queryDataSets);
			clone.m_revisedContinuationPoint = (byte[])TypeUtils.Clone(this.m_revisedContinuationPoint);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Read service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReadRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private double m_maxAge;
		private TimestampsToReturn m_timestampsToReturn;
		private ReadValueIdCollection m_nodesToRead;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_maxAge = default(double);
			m_timestampsToReturn = default(TimestampsToReturn);
			m_nodesToRead = new ReadValueIdCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxAge", IsRequired=false, Order=2)]
		public double MaxAge
		{
			get { return m_maxAge;  }
			set { m_maxAge = value; }
		}
		/// <remarks />
		[DataMember(Name="TimestampsToReturn", IsRequired=false, Order=3)]
		public TimestampsToReturn TimestampsToReturn
		{
			get { return m_timestampsToReturn;  }
			set { m_timestampsToReturn = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToRead", IsRequired=false, Order=4)]
		public ReadValueIdCollection NodesToRead
		{
			get { return m_nodesToRead;  }
			set { m_nodesToRead = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReadRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReadRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReadRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteDouble("MaxAge", MaxAge);
			encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
			encoder.WriteEncodeableArray("NodesToRead", NodesToRead?.ToArray(), typeof(ReadValueId));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			MaxAge = decoder.ReadDouble("MaxAge");
			TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
			NodesToRead = (ReadValueIdCollection)(ReadValueId[])decoder.ReadEncodeableArray("NodesToRead", typeof(ReadValueId));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReadRequest value = encodeable as ReadRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_maxAge, value.m_maxAge)) return false;
			if (!TypeUtils.IsEqual(m_timestampsToReturn, value.m_timestampsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_nodesToRead, value.m_nodesToRead)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReadRequest clone = (ReadRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_maxAge = (double)TypeUtils.Clone(this.m_maxAge);
			clone.m_timestampsToReturn = (TimestampsToReturn)TypeUtils.Clone(this.m_timestampsToReturn);
			clone.m_nodesToRead = (ReadValueIdCollection)TypeUtils.Clone(this.m_nodesToRead);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Read service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ReadResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private DataValueCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new DataValueCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public DataValueCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReadResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReadResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReadResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteDataValueArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadDataValueArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReadResponse value = encodeable as ReadResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReadResponse clone = (ReadResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (DataValueCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The HistoryRead service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryReadRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private ExtensionObject m_historyReadDetails;
		private TimestampsToReturn m_timestampsToReturn;
		private bool m_releaseContinuationPoints;
		private HistoryReadValueIdCollection m_nodesToRead;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_historyReadDetails = null;
			m_timestampsToReturn = default(TimestampsToReturn);
			m_releaseContinuationPoints = default(bool);
			m_nodesToRead = new HistoryReadValueIdCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="HistoryReadDetails", IsRequired=false, Order=2)]
		public ExtensionObject HistoryReadDetails
		{
			get { return m_historyReadDetails;  }
			set { m_historyReadDetails = value; }
		}
		/// <remarks />
		[DataMember(Name="TimestampsToReturn", IsRequired=false, Order=3)]
		public TimestampsToReturn TimestampsToReturn
		{
			get { return m_timestampsToReturn;  }
			set { m_timestampsToReturn = value; }
		}
		/// <remarks />
		[DataMember(Name="ReleaseContinuationPoints", IsRequired=false, Order=4)]
		public bool ReleaseContinuationPoints
		{
			get { return m_releaseContinuationPoints;  }
			set { m_releaseContinuationPoints = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToRead", IsRequired=false, Order=5)]
		public HistoryReadValueIdCollection NodesToRead
		{
			get { return m_nodesToRead;  }
			set { m_nodesToRead = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryReadRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryReadRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryReadRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteExtensionObject("HistoryReadDetails", HistoryReadDetails);
			encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
			encoder.WriteBoolean("ReleaseContinuationPoints", ReleaseContinuationPoints);
			encoder.WriteEncodeableArray("NodesToRead", NodesToRead?.ToArray(), typeof(HistoryReadValueId));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			HistoryReadDetails = decoder.ReadExtensionObject("HistoryReadDetails");
			TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
			ReleaseContinuationPoints = decoder.ReadBoolean("ReleaseContinuationPoints");
			NodesToRead = (HistoryReadValueIdCollection)(HistoryReadValueId[])decoder.ReadEncodeableArray("NodesToRead", typeof(HistoryReadValueId));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryReadRequest value = encodeable as HistoryReadRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_historyReadDetails, value.m_historyReadDetails)) return false;
			if (!TypeUtils.IsEqual(m_timestampsToReturn, value.m_timestampsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_releaseContinuationPoints, value.m_releaseContinuationPoints)) return false;
			if (!TypeUtils.IsEqual(m_nodesToRead, value.m_nodesToRead)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryReadRequest clone = (HistoryReadRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_historyReadDetails = (ExtensionObject)TypeUtils.Clone(this.m_historyReadDetails);
			clone.m_timestampsToReturn = (TimestampsToReturn)TypeUtils.Clone(this.m_timestampsToReturn);
			clone.m_releaseContinuationPoints = (bool)TypeUtils.Clone(this.m_releaseContinuationPoints);
			clone.m_nodesToRead = (HistoryReadValueIdCollection)TypeUtils.Clone(this.m_nodesToRead);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The HistoryRead service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryReadResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private HistoryReadResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryReadResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new HistoryReadResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public HistoryReadResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryReadResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryReadResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryReadResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(HistoryReadResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (HistoryReadResultCollection)(HistoryReadResult[])decoder.ReadEncodeableArray("Results", typeof(HistoryReadResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryReadResponse value = encodeable as HistoryReadResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryReadResponse clone = (HistoryReadResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (HistoryReadResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Write service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class WriteRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private WriteValueCollection m_nodesToWrite;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public WriteRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_nodesToWrite = new WriteValueCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="NodesToWrite", IsRequired=false, Order=2)]
		public WriteValueCollection NodesToWrite
		{
			get { return m_nodesToWrite;  }
			set { m_nodesToWrite = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.WriteRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.WriteRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.WriteRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("NodesToWrite", NodesToWrite?.ToArray(), typeof(WriteValue));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			NodesToWrite = (WriteValueCollection)(WriteValue[])decoder.ReadEncodeableArray("NodesToWrite", typeof(WriteValue));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			WriteRequest value = encodeable as WriteRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_nodesToWrite, value.m_nodesToWrite)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			WriteRequest clone = (WriteRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_nodesToWrite = (WriteValueCollection)TypeUtils.Clone(this.m_nodesToWrite);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Write service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class WriteResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public WriteResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.WriteResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.WriteResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.WriteResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			WriteResponse value = encodeable as WriteResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			WriteResponse clone = (WriteResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The HistoryUpdate service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryUpdateRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private ExtensionObjectCollection m_historyUpdateDetails;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryUpdateRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_historyUpdateDetails = new ExtensionObjectCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="HistoryUpdateDetails", IsRequired=false, Order=2)]
		public ExtensionObjectCollection HistoryUpdateDetails
		{
			get { return m_historyUpdateDetails;  }
			set { m_historyUpdateDetails = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryUpdateRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryUpdateRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryUpdateRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteExtensionObjectArray("HistoryUpdateDetails", HistoryUpdateDetails);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			HistoryUpdateDetails = decoder.ReadExtensionObjectArray("HistoryUpdateDetails");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryUpdateRequest value = encodeable as HistoryUpdateRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_historyUpdateDetails, value.m_historyUpdateDetails)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryUpdateRequest clone = (HistoryUpdateRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_historyUpdateDetails = (ExtensionObjectCollection)TypeUtils.Clone(this.m_historyUpdateDetails);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The HistoryUpdate service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class HistoryUpdateResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private HistoryUpdateResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryUpdateResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new HistoryUpdateResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public HistoryUpdateResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.HistoryUpdateResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.HistoryUpdateResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.HistoryUpdateResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(HistoryUpdateResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (HistoryUpdateResultCollection)(HistoryUpdateResult[])decoder.ReadEncodeableArray("Results", typeof(HistoryUpdateResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			HistoryUpdateResponse value = encodeable as HistoryUpdateResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			HistoryUpdateResponse clone = (HistoryUpdateResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (HistoryUpdateResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Call service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CallRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private CallMethodRequestCollection m_methodsToCall;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CallRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_methodsToCall = new CallMethodRequestCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="MethodsToCall", IsRequired=false, Order=2)]
		public CallMethodRequestCollection MethodsToCall
		{
			get { return m_methodsToCall;  }
			set { m_methodsToCall = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CallRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CallRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CallRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("MethodsToCall", MethodsToCall?.ToArray(), typeof(CallMethodRequest));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			MethodsToCall = (CallMethodRequestCollection)(CallMethodRequest[])decoder.ReadEncodeableArray("MethodsToCall", typeof(CallMethodRequest));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CallRequest value = encodeable as CallRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_methodsToCall, value.m_methodsToCall)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CallRequest clone = (CallRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_methodsToCall = (CallMethodRequestCollection)TypeUtils.Clone(this.m_methodsToCall);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Call service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CallResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private CallMethodResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CallResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new CallMethodResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public CallMethodResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CallResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CallResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CallResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(CallMethodResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (CallMethodResultCollection)(CallMethodResult[])decoder.ReadEncodeableArray("Results", typeof(CallMethodResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CallResponse value = encodeable as CallResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CallResponse clone = (CallResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (CallMethodResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The CreateMonitoredItems service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CreateMonitoredItemsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private TimestampsToReturn m_timestampsToReturn;
		private MonitoredItemCreateRequestCollection m_itemsToCreate;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateMonitoredItemsRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = default(uint);
			m_timestampsToReturn = default(TimestampsToReturn);
			m_itemsToCreate = new MonitoredItemCreateRequestCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="TimestampsToReturn", IsRequired=false, Order=3)]
		public TimestampsToReturn TimestampsToReturn
		{
			get { return m_timestampsToReturn;  }
			set { m_timestampsToReturn = value; }
		}
		/// <remarks />
		[DataMember(Name="ItemsToCreate", IsRequired=false, Order=4)]
		public MonitoredItemCreateRequestCollection ItemsToCreate
		{
			get { return m_itemsToCreate;  }
			set { m_itemsToCreate = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CreateMonitoredItemsRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CreateMonitoredItemsRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CreateMonitoredItemsRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
			encoder.WriteEncodeableArray("ItemsToCreate", ItemsToCreate?.ToArray(), typeof(MonitoredItemCreateRequest));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
			ItemsToCreate = (MonitoredItemCreateRequestCollection)(MonitoredItemCreateRequest[])decoder.ReadEncodeableArray("ItemsToCreate", typeof(MonitoredItemCreateRequest));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateMonitoredItemsRequest value = encodeable as CreateMonitoredItemsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_timestampsToReturn, value.m_timestampsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_itemsToCreate, value.m_itemsToCreate)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CreateMonitoredItemsRequest clone = (CreateMonitoredItemsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_timestampsToReturn = (TimestampsToReturn)TypeUtils.Clone(this.m_timestampsToReturn);
			clone.m_itemsToCreate = (MonitoredItemCreateRequestCollection)TypeUtils.Clone(this.m_itemsToCreate);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The CreateMonitoredItems service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CreateMonitoredItemsResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private MonitoredItemCreateResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateMonitoredItemsResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new MonitoredItemCreateResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public MonitoredItemCreateResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CreateMonitoredItemsResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CreateMonitoredItemsResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CreateMonitoredItemsResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(MonitoredItemCreateResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (MonitoredItemCreateResultCollection)(MonitoredItemCreateResult[])decoder.ReadEncodeableArray("Results", typeof(MonitoredItemCreateResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateMonitoredItemsResponse value = encodeable as CreateMonitoredItemsResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CreateMonitoredItemsResponse clone = (CreateMonitoredItemsResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (MonitoredItemCreateResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The ModifyMonitoredItems service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ModifyMonitoredItemsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private TimestampsToReturn m_timestampsToReturn;
		private MonitoredItemModifyRequestCollection m_itemsToModify;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModifyMonitoredItemsRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = default(uint);
			m_timestampsToReturn = default(TimestampsToReturn);
			m_itemsToModify = new MonitoredItemModifyRequestCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="TimestampsToReturn", IsRequired=false, Order=3)]
		public TimestampsToReturn TimestampsToReturn
		{
			get { return m_timestampsToReturn;  }
			set { m_timestampsToReturn = value; }
		}
		/// <remarks />
		[DataMember(Name="ItemsToModify", IsRequired=false, Order=4)]
		public MonitoredItemModifyRequestCollection ItemsToModify
		{
			get { return m_itemsToModify;  }
			set { m_itemsToModify = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ModifyMonitoredItemsRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ModifyMonitoredItemsRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ModifyMonitoredItemsRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
			encoder.WriteEncodeableArray("ItemsToModify", ItemsToModify?.ToArray(), typeof(MonitoredItemModifyRequest));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
			ItemsToModify = (MonitoredItemModifyRequestCollection)(MonitoredItemModifyRequest[])decoder.ReadEncodeableArray("ItemsToModify", typeof(MonitoredItemModifyRequest));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ModifyMonitoredItemsRequest value = encodeable as ModifyMonitoredItemsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_timestampsToReturn, value.m_timestampsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_itemsToModify, value.m_itemsToModify)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModifyMonitoredItemsRequest clone = (ModifyMonitoredItemsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_timestampsToReturn = (TimestampsToReturn)TypeUtils.Clone(this.m_timestampsToReturn);
			clone.m_itemsToModify = (MonitoredItemModifyRequestCollection)TypeUtils.Clone(this.m_itemsToModify);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The ModifyMonitoredItems service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ModifyMonitoredItemsResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private MonitoredItemModifyResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModifyMonitoredItemsResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new MonitoredItemModifyResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public MonitoredItemModifyResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ModifyMonitoredItemsResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ModifyMonitoredItemsResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ModifyMonitoredItemsResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(MonitoredItemModifyResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (MonitoredItemModifyResultCollection)(MonitoredItemModifyResult[])decoder.ReadEncodeableArray("Results", typeof(MonitoredItemModifyResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ModifyMonitoredItemsResponse value = encodeable as ModifyMonitoredItemsResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModifyMonitoredItemsResponse clone = (ModifyMonitoredItemsResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (MonitoredItemModifyResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The SetMonitoringMode service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SetMonitoringModeRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private MonitoringMode m_monitoringMode;
		private UInt32Collection m_monitoredItemIds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetMonitoringModeRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = default(uint);
			m_monitoringMode = default(MonitoringMode);
			m_monitoredItemIds = new UInt32Collection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="MonitoringMode", IsRequired=false, Order=3)]
		public MonitoringMode MonitoringMode
		{
			get { return m_monitoringMode;  }
			set { m_monitoringMode = value; }
		}
		/// <remarks />
		[DataMember(Name="MonitoredItemIds", IsRequired=false, Order=4)]
		public UInt32Collection MonitoredItemIds
		{
			get { return m_monitoredItemIds;  }
			set { m_monitoredItemIds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SetMonitoringModeRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SetMonitoringModeRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SetMonitoringModeRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteEnumerated("MonitoringMode", MonitoringMode);
			encoder.WriteUInt32Array("MonitoredItemIds", MonitoredItemIds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			MonitoringMode = (MonitoringMode)decoder.ReadEnumerated("MonitoringMode", typeof(MonitoringMode));
			MonitoredItemIds = decoder.ReadUInt32Array("MonitoredItemIds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SetMonitoringModeRequest value = encodeable as SetMonitoringModeRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_monitoringMode, value.m_monitoringMode)) return false;
			if (!TypeUtils.IsEqual(m_monitoredItemIds, value.m_monitoredItemIds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SetMonitoringModeRequest clone = (SetMonitoringModeRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_monitoringMode = (MonitoringMode)TypeUtils.Clone(this.m_monitoringMode);
			clone.m_monitoredItemIds = (UInt32Collection)TypeUtils.Clone(this.m_monitoredItemIds);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The SetMonitoringMode service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SetMonitoringModeResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetMonitoringModeResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SetMonitoringModeResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SetMonitoringModeResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SetMonitoringModeResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SetMonitoringModeResponse value = encodeable as SetMonitoringModeResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SetMonitoringModeResponse clone = (SetMonitoringModeResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The SetTriggering service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SetTriggeringRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private uint m_triggeringItemId;
		private UInt32Collection m_linksToAdd;
		private UInt32Collection m_linksToRemove;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetTriggeringRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = default(uint);
			m_triggeringItemId = default(uint);
			m_linksToAdd = new UInt32Collection();
			m_linksToRemove = new UInt32Collection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="TriggeringItemId", IsRequired=false, Order=3)]
		public uint TriggeringItemId
		{
			get { return m_triggeringItemId;  }
			set { m_triggeringItemId = value; }
		}
		/// <remarks />
		[DataMember(Name="LinksToAdd", IsRequired=false, Order=4)]
		public UInt32Collection LinksToAdd
		{
			get { return m_linksToAdd;  }
			set { m_linksToAdd = value; }
		}
		/// <remarks />
		[DataMember(Name="LinksToRemove", IsRequired=false, Order=5)]
		public UInt32Collection LinksToRemove
		{
			get { return m_linksToRemove;  }
			set { m_linksToRemove = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SetTriggeringRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SetTriggeringRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SetTriggeringRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32("TriggeringItemId", TriggeringItemId);
			encoder.WriteUInt32Array("LinksToAdd", LinksToAdd);
			encoder.WriteUInt32Array("LinksToRemove", LinksToRemove);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			TriggeringItemId = decoder.ReadUInt32("TriggeringItemId");
			LinksToAdd = decoder.ReadUInt32Array("LinksToAdd");
			LinksToRemove = decoder.ReadUInt32Array("LinksToRemove");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SetTriggeringRequest value = encodeable as SetTriggeringRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_triggeringItemId, value.m_triggeringItemId)) return false;
			if (!TypeUtils.IsEqual(m_linksToAdd, value.m_linksToAdd)) return false;
			if (!TypeUtils.IsEqual(m_linksToRemove, value.m_linksToRemove)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SetTriggeringRequest clone = (SetTriggeringRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_triggeringItemId = (uint)TypeUtils.Clone(this.m_triggeringItemId);
			clone.m_linksToAdd = (UInt32Collection)TypeUtils.Clone(this.m_linksToAdd);
			clone.m_linksToRemove = (UInt32Collection)TypeUtils.Clone(this.m_linksToRemove);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The SetTriggering service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SetTriggeringResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_addResults;
		private DiagnosticInfoCollection m_addDiagnosticInfos;
		private StatusCodeCollection m_removeResults;
		private DiagnosticInfoCollection m_removeDiagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetTriggeringResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_addResults = new StatusCodeCollection();
			m_addDiagnosticInfos = new DiagnosticInfoCollection();
			m_removeResults = new StatusCodeCollection();
			m_removeDiagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="AddResults", IsRequired=false, Order=2)]
		public StatusCodeCollection AddResults
		{
			get { return m_addResults;  }
			set { m_addResults = value; }
		}
		/// <remarks />
		[DataMember(Name="AddDiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection AddDiagnosticInfos
		{
			get { return m_addDiagnosticInfos;  }
			set { m_addDiagnosticInfos = value; }
		}
		/// <remarks />
		[DataMember(Name="RemoveResults", IsRequired=false, Order=4)]
		public StatusCodeCollection RemoveResults
		{
			get { return m_removeResults;  }
			set { m_removeResults = value; }
		}
		/// <remarks />
		[DataMember(Name="RemoveDiagnosticInfos", IsRequired=false, Order=5)]
		public DiagnosticInfoCollection RemoveDiagnosticInfos
		{
			get { return m_removeDiagnosticInfos;  }
			set { m_removeDiagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SetTriggeringResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SetTriggeringResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SetTriggeringResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("AddResults", AddResults);
			encoder.WriteDiagnosticInfoArray("AddDiagnosticInfos", AddDiagnosticInfos);
			encoder.WriteStatusCodeArray("RemoveResults", RemoveResults);
			encoder.WriteDiagnosticInfoArray("RemoveDiagnosticInfos", RemoveDiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			AddResults = decoder.ReadStatusCodeArray("AddResults");
			AddDiagnosticInfos = decoder.ReadDiagnosticInfoArray("AddDiagnosticInfos");
			RemoveResults = decoder.ReadStatusCodeArray("RemoveResults");
			RemoveDiagnosticInfos = decoder.ReadDiagnosticInfoArray("RemoveDiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SetTriggeringResponse value = encodeable as SetTriggeringResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_addResults, value.m_addResults)) return false;
			if (!TypeUtils.IsEqual(m_addDiagnosticInfos, value.m_addDiagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_removeResults, value.m_removeResults)) return false;
			if (!TypeUtils.IsEqual(m_removeDiagnosticInfos, value.m_removeDiagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SetTriggeringResponse clone = (SetTriggeringResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_addResults = (StatusCodeCollection)TypeUtils.Clone(this.m_addResults);
			clone.m_addDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_addDiagnosticInfos);
			clone.m_removeResults = (StatusCodeCollection)TypeUtils.Clone(this.m_removeResults);
			clone.m_removeDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_removeDiagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The DeleteMonitoredItems service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteMonitoredItemsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private UInt32Collection m_monitoredItemIds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteMonitoredItemsRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = default(uint);
			m_monitoredItemIds = new UInt32Collection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="MonitoredItemIds", IsRequired=false, Order=3)]
		public UInt32Collection MonitoredItemIds
		{
			get { return m_monitoredItemIds;  }
			set { m_monitoredItemIds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteMonitoredItemsRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteMonitoredItemsRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteMonitoredItemsRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32Array("MonitoredItemIds", MonitoredItemIds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			MonitoredItemIds = decoder.ReadUInt32Array("MonitoredItemIds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteMonitoredItemsRequest value = encodeable as DeleteMonitoredItemsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_monitoredItemIds, value.m_monitoredItemIds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteMonitoredItemsRequest clone = (DeleteMonitoredItemsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_monitoredItemIds = (UInt32Collection)TypeUtils.Clone(this.m_monitoredItemIds);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The DeleteMonitoredItems service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteMonitoredItemsResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteMonitoredItemsResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteMonitoredItemsResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteMonitoredItemsResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteMonitoredItemsResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteMonitoredItemsResponse value = encodeable as DeleteMonitoredItemsResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteMonitoredItemsResponse clone = (DeleteMonitoredItemsResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The CreateSubscription service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CreateSubscriptionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private double m_requestedPublishingInterval;
		private uint m_requestedLifetimeCount;
		private uint m_requestedMaxKeepAliveCount;
		private uint m_maxNotificationsPerPublish;
		private bool m_publishingEnabled;
		private byte m_priority;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSubscriptionRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_requestedPublishingInterval = default(double);
			m_requestedLifetimeCount = default(uint);
			m_requestedMaxKeepAliveCount = default(uint);
			m_maxNotificationsPerPublish = default(uint);
			m_publishingEnabled = default(bool);
			m_priority = default(byte);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedPublishingInterval", IsRequired=false, Order=2)]
		public double RequestedPublishingInterval
		{
			get { return m_requestedPublishingInterval;  }
			set { m_requestedPublishingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedLifetimeCount", IsRequired=false, Order=3)]
		public uint RequestedLifetimeCount
		{
			get { return m_requestedLifetimeCount;  }
			set { m_requestedLifetimeCount = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedMaxKeepAliveCount", IsRequired=false, Order=4)]
		public uint RequestedMaxKeepAliveCount
		{
			get { return m_requestedMaxKeepAliveCount;  }
			set { m_requestedMaxKeepAliveCount = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxNotificationsPerPublish", IsRequired=false, Order=5)]
		public uint MaxNotificationsPerPublish
		{
			get { return m_maxNotificationsPerPublish;  }
			set { m_maxNotificationsPerPublish = value; }
		}
		/// <remarks />
		[DataMember(Name="PublishingEnabled", IsRequired=false, Order=6)]
		public bool PublishingEnabled
		{
			get { return m_publishingEnabled;  }
			set { m_publishingEnabled = value; }
		}
		/// <remarks />
		[DataMember(Name="Priority", IsRequired=false, Order=7)]
		public byte Priority
		{
			get { return m_priority;  }
			set { m_priority = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CreateSubscriptionRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CreateSubscriptionRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CreateSubscriptionRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteDouble("RequestedPublishingInterval", RequestedPublishingInterval);
			encoder.WriteUInt32("RequestedLifetimeCount", RequestedLifetimeCount);
			encoder.WriteUInt32("RequestedMaxKeepAliveCount", RequestedMaxKeepAliveCount);
			encoder.WriteUInt32("MaxNotificationsPerPublish", MaxNotificationsPerPublish);
			encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);
			encoder.WriteByte("Priority", Priority);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			RequestedPublishingInterval = decoder.ReadDouble("RequestedPublishingInterval");
			RequestedLifetimeCount = decoder.ReadUInt32("RequestedLifetimeCount");
			RequestedMaxKeepAliveCount = decoder.ReadUInt32("RequestedMaxKeepAliveCount");
			MaxNotificationsPerPublish = decoder.ReadUInt32("MaxNotificationsPerPublish");
			PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");
			Priority = decoder.ReadByte("Priority");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateSubscriptionRequest value = encodeable as CreateSubscriptionRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_requestedPublishingInterval, value.m_requestedPublishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_requestedLifetimeCount, value.m_requestedLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_requestedMaxKeepAliveCount, value.m_requestedMaxKeepAliveCount)) return false;
			if (!TypeUtils.IsEqual(m_maxNotificationsPerPublish, value.m_maxNotificationsPerPublish)) return false;
			if (!TypeUtils.IsEqual(m_publishingEnabled, value.m_publishingEnabled)) return false;
			if (!TypeUtils.IsEqual(m_priority, value.m_priority)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CreateSubscriptionRequest clone = (CreateSubscriptionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_requestedPublishingInterval = (double)TypeUtils.Clone(this.m_requestedPublishingInterval);
			clone.m_requestedLifetimeCount = (uint)TypeUtils.Clone(this.m_requestedLifetimeCount);
			clone.m_requestedMaxKeepAliveCount = (uint)TypeUtils.Clone(this.m_requestedMaxKeepAliveCount);
			clone.m_maxNotificationsPerPublish = (uint)TypeUtils.Clone(this.m_maxNotificationsPerPublish);
			clone.m_publishingEnabled = (bool)TypeUtils.Clone(this.m_publishingEnabled);
			clone.m_priority = (byte)TypeUtils.Clone(this.m_priority);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The CreateSubscription service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class CreateSubscriptionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private uint m_subscriptionId;
		private double m_revisedPublishingInterval;
		private uint m_revisedLifetimeCount;
		private uint m_revisedMaxKeepAliveCount;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSubscriptionResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_subscriptionId = default(uint);
			m_revisedPublishingInterval = default(double);
			m_revisedLifetimeCount = default(uint);
			m_revisedMaxKeepAliveCount = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedPublishingInterval", IsRequired=false, Order=3)]
		public double RevisedPublishingInterval
		{
			get { return m_revisedPublishingInterval;  }
			set { m_revisedPublishingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedLifetimeCount", IsRequired=false, Order=4)]
		public uint RevisedLifetimeCount
		{
			get { return m_revisedLifetimeCount;  }
			set { m_revisedLifetimeCount = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedMaxKeepAliveCount", IsRequired=false, Order=5)]
		public uint RevisedMaxKeepAliveCount
		{
			get { return m_revisedMaxKeepAliveCount;  }
			set { m_revisedMaxKeepAliveCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.CreateSubscriptionResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.CreateSubscriptionResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.CreateSubscriptionResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteDouble("RevisedPublishingInterval", RevisedPublishingInterval);
			encoder.WriteUInt32("RevisedLifetimeCount", RevisedLifetimeCount);
			encoder.WriteUInt32("RevisedMaxKeepAliveCount", RevisedMaxKeepAliveCount);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			RevisedPublishingInterval = decoder.ReadDouble("RevisedPublishingInterval");
			RevisedLifetimeCount = decoder.ReadUInt32("RevisedLifetimeCount");
			RevisedMaxKeepAliveCount = decoder.ReadUInt32("RevisedMaxKeepAliveCount");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateSubscriptionResponse value = encodeable as CreateSubscriptionResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_revisedPublishingInterval, value.m_revisedPublishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedLifetimeCount, value.m_revisedLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_revisedMaxKeepAliveCount, value.m_revisedMaxKeepAliveCount)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CreateSubscriptionResponse clone = (CreateSubscriptionResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_revisedPublishingInterval = (double)TypeUtils.Clone(this.m_revisedPublishingInterval);
			clone.m_revisedLifetimeCount = (uint)TypeUtils.Clone(this.m_revisedLifetimeCount);
			clone.m_revisedMaxKeepAliveCount = (uint)TypeUtils.Clone(this.m_revisedMaxKeepAliveCount);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The ModifySubscription service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ModifySubscriptionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private double m_requestedPublishingInterval;
		private uint m_requestedLifetimeCount;
		private uint m_requestedMaxKeepAliveCount;
		private uint m_maxNotificationsPerPublish;
		private byte m_priority;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModifySubscriptionRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = default(uint);
			m_requestedPublishingInterval = default(double);
			m_requestedLifetimeCount = default(uint);
			m_requestedMaxKeepAliveCount = default(uint);
			m_maxNotificationsPerPublish = default(uint);
			m_priority = default(byte);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedPublishingInterval", IsRequired=false, Order=3)]
		public double RequestedPublishingInterval
		{
			get { return m_requestedPublishingInterval;  }
			set { m_requestedPublishingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedLifetimeCount", IsRequired=false, Order=4)]
		public uint RequestedLifetimeCount
		{
			get { return m_requestedLifetimeCount;  }
			set { m_requestedLifetimeCount = value; }
		}
		/// <remarks />
		[DataMember(Name="RequestedMaxKeepAliveCount", IsRequired=false, Order=5)]
		public uint RequestedMaxKeepAliveCount
		{
			get { return m_requestedMaxKeepAliveCount;  }
			set { m_requestedMaxKeepAliveCount = value; }
		}
		/// <remarks />
		[DataMember(Name="MaxNotificationsPerPublish", IsRequired=false, Order=6)]
		public uint MaxNotificationsPerPublish
		{
			get { return m_maxNotificationsPerPublish;  }
			set { m_maxNotificationsPerPublish = value; }
		}
		/// <remarks />
		[DataMember(Name="Priority", IsRequired=false, Order=7)]
		public byte Priority
		{
			get { return m_priority;  }
			set { m_priority = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ModifySubscriptionRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ModifySubscriptionRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ModifySubscriptionRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteDouble("RequestedPublishingInterval", RequestedPublishingInterval);
			encoder.WriteUInt32("RequestedLifetimeCount", RequestedLifetimeCount);
			encoder.WriteUInt32("RequestedMaxKeepAliveCount", RequestedMaxKeepAliveCount);
			encoder.WriteUInt32("MaxNotificationsPerPublish", MaxNotificationsPerPublish);
			encoder.WriteByte("Priority", Priority);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			RequestedPublishingInterval = decoder.ReadDouble("RequestedPublishingInterval");
			RequestedLifetimeCount = decoder.ReadUInt32("RequestedLifetimeCount");
			RequestedMaxKeepAliveCount = decoder.ReadUInt32("RequestedMaxKeepAliveCount");
			MaxNotificationsPerPublish = decoder.ReadUInt32("MaxNotificationsPerPublish");
			Priority = decoder.ReadByte("Priority");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ModifySubscriptionRequest value = encodeable as ModifySubscriptionRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_requestedPublishingInterval, value.m_requestedPublishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_requestedLifetimeCount, value.m_requestedLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_requestedMaxKeepAliveCount, value.m_requestedMaxKeepAliveCount)) return false;
			if (!TypeUtils.IsEqual(m_maxNotificationsPerPublish, value.m_maxNotificationsPerPublish)) return false;
			if (!TypeUtils.IsEqual(m_priority, value.m_priority)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModifySubscriptionRequest clone = (ModifySubscriptionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_requestedPublishingInterval = (double)TypeUtils.Clone(this.m_requestedPublishingInterval);
			clone.m_requestedLifetimeCount = (uint)TypeUtils.Clone(this.m_requestedLifetimeCount);
			clone.m_requestedMaxKeepAliveCount = (uint)TypeUtils.Clone(this.m_requestedMaxKeepAliveCount);
			clone.m_maxNotificationsPerPublish = (uint)TypeUtils.Clone(this.m_maxNotificationsPerPublish);
			clone.m_priority = (byte)TypeUtils.Clone(this.m_priority);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The ModifySubscription service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class ModifySubscriptionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private double m_revisedPublishingInterval;
		private uint m_revisedLifetimeCount;
		private uint m_revisedMaxKeepAliveCount;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModifySubscriptionResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_revisedPublishingInterval = default(double);
			m_revisedLifetimeCount = default(uint);
			m_revisedMaxKeepAliveCount = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedPublishingInterval", IsRequired=false, Order=2)]
		public double RevisedPublishingInterval
		{
			get { return m_revisedPublishingInterval;  }
			set { m_revisedPublishingInterval = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedLifetimeCount", IsRequired=false, Order=3)]
		public uint RevisedLifetimeCount
		{
			get { return m_revisedLifetimeCount;  }
			set { m_revisedLifetimeCount = value; }
		}
		/// <remarks />
		[DataMember(Name="RevisedMaxKeepAliveCount", IsRequired=false, Order=4)]
		public uint RevisedMaxKeepAliveCount
		{
			get { return m_revisedMaxKeepAliveCount;  }
			set { m_revisedMaxKeepAliveCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ModifySubscriptionResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ModifySubscriptionResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ModifySubscriptionResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteDouble("RevisedPublishingInterval", RevisedPublishingInterval);
			encoder.WriteUInt32("RevisedLifetimeCount", RevisedLifetimeCount);
			encoder.WriteUInt32("RevisedMaxKeepAliveCount", RevisedMaxKeepAliveCount);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			RevisedPublishingInterval = decoder.ReadDouble("RevisedPublishingInterval");
			RevisedLifetimeCount = decoder.ReadUInt32("RevisedLifetimeCount");
			RevisedMaxKeepAliveCount = decoder.ReadUInt32("RevisedMaxKeepAliveCount");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ModifySubscriptionResponse value = encodeable as ModifySubscriptionResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_revisedPublishingInterval, value.m_revisedPublishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedLifetimeCount, value.m_revisedLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_revisedMaxKeepAliveCount, value.m_revisedMaxKeepAliveCount)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ModifySubscriptionResponse clone = (ModifySubscriptionResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_revisedPublishingInterval = (double)TypeUtils.Clone(this.m_revisedPublishingInterval);
			clone.m_revisedLifetimeCount = (uint)TypeUtils.Clone(this.m_revisedLifetimeCount);
			clone.m_revisedMaxKeepAliveCount = (uint)TypeUtils.Clone(this.m_revisedMaxKeepAliveCount);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The SetPublishingMode service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SetPublishingModeRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private bool m_publishingEnabled;
		private UInt32Collection m_subscriptionIds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetPublishingModeRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_publishingEnabled = default(bool);
			m_subscriptionIds = new UInt32Collection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="PublishingEnabled", IsRequired=false, Order=2)]
		public bool PublishingEnabled
		{
			get { return m_publishingEnabled;  }
			set { m_publishingEnabled = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionIds", IsRequired=false, Order=3)]
		public UInt32Collection SubscriptionIds
		{
			get { return m_subscriptionIds;  }
			set { m_subscriptionIds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SetPublishingModeRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SetPublishingModeRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SetPublishingModeRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);
			encoder.WriteUInt32Array("SubscriptionIds", SubscriptionIds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");
			SubscriptionIds = decoder.ReadUInt32Array("SubscriptionIds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SetPublishingModeRequest value = encodeable as SetPublishingModeRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_publishingEnabled, value.m_publishingEnabled)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionIds, value.m_subscriptionIds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SetPublishingModeRequest clone = (SetPublishingModeRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_publishingEnabled = (bool)TypeUtils.Clone(this.m_publishingEnabled);
			clone.m_subscriptionIds = (UInt32Collection)TypeUtils.Clone(this.m_subscriptionIds);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The SetPublishingMode service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class SetPublishingModeResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetPublishingModeResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.SetPublishingModeResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.SetPublishingModeResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.SetPublishingModeResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SetPublishingModeResponse value = encodeable as SetPublishingModeResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SetPublishingModeResponse clone = (SetPublishingModeResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Publish service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class PublishRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private SubscriptionAcknowledgementCollection m_subscriptionAcknowledgements;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionAcknowledgements = new SubscriptionAcknowledgementCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionAcknowledgements", IsRequired=false, Order=2)]
		public SubscriptionAcknowledgementCollection SubscriptionAcknowledgements
		{
			get { return m_subscriptionAcknowledgements;  }
			set { m_subscriptionAcknowledgements = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.PublishRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.PublishRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.PublishRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeableArray("SubscriptionAcknowledgements", SubscriptionAcknowledgements?.ToArray(), typeof(SubscriptionAcknowledgement));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionAcknowledgements = (SubscriptionAcknowledgementCollection)(SubscriptionAcknowledgement[])decoder.ReadEncodeableArray("SubscriptionAcknowledgements", typeof(SubscriptionAcknowledgement));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PublishRequest value = encodeable as PublishRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionAcknowledgements, value.m_subscriptionAcknowledgements)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PublishRequest clone = (PublishRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionAcknowledgements = (SubscriptionAcknowledgementCollection)TypeUtils.Clone(this.m_subscriptionAcknowledgements);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Publish service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class PublishResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private uint m_subscriptionId;
		private UInt32Collection m_availableSequenceNumbers;
		private bool m_moreNotifications;
		private NotificationMessage m_notificationMessage;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_subscriptionId = default(uint);
			m_availableSequenceNumbers = new UInt32Collection();
			m_moreNotifications = default(bool);
			m_notificationMessage = null;
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="AvailableSequenceNumbers", IsRequired=false, Order=3)]
		public UInt32Collection AvailableSequenceNumbers
		{
			get { return m_availableSequenceNumbers;  }
			set { m_availableSequenceNumbers = value; }
		}
		/// <remarks />
		[DataMember(Name="MoreNotifications", IsRequired=false, Order=4)]
		public bool MoreNotifications
		{
			get { return m_moreNotifications;  }
			set { m_moreNotifications = value; }
		}
		/// <remarks />
		[DataMember(Name="NotificationMessage", IsRequired=false, Order=5)]
		public NotificationMessage NotificationMessage
		{
			get { return m_notificationMessage;  }
			set { m_notificationMessage = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=6)]
		public StatusCodeCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=7)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.PublishResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.PublishResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.PublishResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32Array("AvailableSequenceNumbers", AvailableSequenceNumbers);
			encoder.WriteBoolean("MoreNotifications", MoreNotifications);
			encoder.WriteEncodeable("NotificationMessage", NotificationMessage, typeof(NotificationMessage));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			AvailableSequenceNumbers = decoder.ReadUInt32Array("AvailableSequenceNumbers");
			MoreNotifications = decoder.ReadBoolean("MoreNotifications");
			NotificationMessage = (NotificationMessage)decoder.ReadEncodeable("NotificationMessage", typeof(NotificationMessage));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PublishResponse value = encodeable as PublishResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_availableSequenceNumbers, value.m_availableSequenceNumbers)) return false;
			if (!TypeUtils.IsEqual(m_moreNotifications, value.m_moreNotifications)) return false;
			if (!TypeUtils.IsEqual(m_notificationMessage, value.m_notificationMessage)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PublishResponse clone = (PublishResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_availableSequenceNumbers = (UInt32Collection)TypeUtils.Clone(this.m_availableSequenceNumbers);
			clone.m_moreNotifications = (bool)TypeUtils.Clone(this.m_moreNotifications);
			clone.m_notificationMessage = (NotificationMessage)TypeUtils.Clone(this.m_notificationMessage);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Republish service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class RepublishRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private uint m_retransmitSequenceNumber;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RepublishRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = default(uint);
			m_retransmitSequenceNumber = default(uint);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionId", IsRequired=false, Order=2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId;  }
			set { m_subscriptionId = value; }
		}
		/// <remarks />
		[DataMember(Name="RetransmitSequenceNumber", IsRequired=false, Order=3)]
		public uint RetransmitSequenceNumber
		{
			get { return m_retransmitSequenceNumber;  }
			set { m_retransmitSequenceNumber = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.RepublishRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.RepublishRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.RepublishRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32("RetransmitSequenceNumber", RetransmitSequenceNumber);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			RetransmitSequenceNumber = decoder.ReadUInt32("RetransmitSequenceNumber");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			RepublishRequest value = encodeable as RepublishRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_retransmitSequenceNumber, value.m_retransmitSequenceNumber)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RepublishRequest clone = (RepublishRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(this.m_subscriptionId);
			clone.m_retransmitSequenceNumber = (uint)TypeUtils.Clone(this.m_retransmitSequenceNumber);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The Republish service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class RepublishResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private NotificationMessage m_notificationMessage;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RepublishResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_notificationMessage = null;
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="NotificationMessage", IsRequired=false, Order=2)]
		public NotificationMessage NotificationMessage
		{
			get { return m_notificationMessage;  }
			set { m_notificationMessage = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.RepublishResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.RepublishResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.RepublishResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeable("NotificationMessage", NotificationMessage, typeof(NotificationMessage));
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			NotificationMessage = (NotificationMessage)decoder.ReadEncodeable("NotificationMessage", typeof(NotificationMessage));
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			RepublishResponse value = encodeable as RepublishResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_notificationMessage, value.m_notificationMessage)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RepublishResponse clone = (RepublishResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_notificationMessage = (NotificationMessage)TypeUtils.Clone(this.m_notificationMessage);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The TransferSubscriptions service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class TransferSubscriptionsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private UInt32Collection m_subscriptionIds;
		private bool m_sendInitialValues;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TransferSubscriptionsRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionIds = new UInt32Collection();
			m_sendInitialValues = default(bool);
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionIds", IsRequired=false, Order=2)]
		public UInt32Collection SubscriptionIds
		{
			get { return m_subscriptionIds;  }
			set { m_subscriptionIds = value; }
		}
		/// <remarks />
		[DataMember(Name="SendInitialValues", IsRequired=false, Order=3)]
		public bool SendInitialValues
		{
			get { return m_sendInitialValues;  }
			set { m_sendInitialValues = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TransferSubscriptionsRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TransferSubscriptionsRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TransferSubscriptionsRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32Array("SubscriptionIds", SubscriptionIds);
			encoder.WriteBoolean("SendInitialValues", SendInitialValues);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionIds = decoder.ReadUInt32Array("SubscriptionIds");
			SendInitialValues = decoder.ReadBoolean("SendInitialValues");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TransferSubscriptionsRequest value = encodeable as TransferSubscriptionsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionIds, value.m_subscriptionIds)) return false;
			if (!TypeUtils.IsEqual(m_sendInitialValues, value.m_sendInitialValues)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TransferSubscriptionsRequest clone = (TransferSubscriptionsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionIds = (UInt32Collection)TypeUtils.Clone(this.m_subscriptionIds);
			clone.m_sendInitialValues = (bool)TypeUtils.Clone(this.m_sendInitialValues);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The TransferSubscriptions service response.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class TransferSubscriptionsResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Private Fields
		private ResponseHeader m_responseHeader;
		private TransferResultCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TransferSubscriptionsResponse()
		{
			Initialize();
		}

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
			m_responseHeader = new ResponseHeader();
			m_results = new TransferResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader;  }
			set { m_responseHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="Results", IsRequired=false, Order=2)]
		public TransferResultCollection Results
		{
			get { return m_results;  }
			set { m_results = value; }
		}
		/// <remarks />
		[DataMember(Name="DiagnosticInfos", IsRequired=false, Order=3)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos;  }
			set { m_diagnosticInfos = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.TransferSubscriptionsResponse; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.TransferSubscriptionsResponse_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.TransferSubscriptionsResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Results", Results?.ToArray(), typeof(TransferResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
			Results = (TransferResultCollection)(TransferResult[])decoder.ReadEncodeableArray("Results", typeof(TransferResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			TransferSubscriptionsResponse value = encodeable as TransferSubscriptionsResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TransferSubscriptionsResponse clone = (TransferSubscriptionsResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
			clone.m_results = (TransferResultCollection)TypeUtils.Clone(this.m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);
			return clone;
		}
		#endregion
	}

	/// <summary>
	/// The DeleteSubscriptions service request.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class DeleteSubscriptionsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Private Fields
		private RequestHeader m_requestHeader;
		private UInt32Collection m_subscriptionIds;
		#endregion

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteSubscriptionsRequest()
		{
			Initialize();
		}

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
			m_requestHeader = new RequestHeader();
			m_subscriptionIds = new UInt32Collection();
		}
		#endregion

		#region Public Properties
		/// <remarks />
		[DataMember(Name="RequestHeader", IsRequired=false, Order=1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader;  }
			set { m_requestHeader = value; }
		}
		/// <remarks />
		[DataMember(Name="SubscriptionIds", IsRequired=false, Order=2)]
		public UInt32Collection SubscriptionIds
		{
			get { return m_subscriptionIds;  }
			set { m_subscriptionIds = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <remarks />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.DeleteSubscriptionsRequest; }
		}

		/// <remarks />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.DeleteSubscriptionsRequest_Encoding_DefaultBinary; }
		}

		/// <remarks />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.DeleteSubscriptionsRequest_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32Array("SubscriptionIds", SubscriptionIds);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace(Namespaces.OpcUaXsd);
			RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
			SubscriptionIds = decoder.ReadUInt32Array("SubscriptionIds");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects have equal values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DeleteSubscriptionsRequest value = encodeable as DeleteSubscriptionsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionIds, value.m_subscriptionIds)) return false;
			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteSubscriptionsRequest clone = (DeleteSubscriptionsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
			clone.m_subscriptionIds = (UInt32Collection)TypeUtils.Clone(this.m_subscriptionIds);
			return clone;
		}
		#endregion
	}

}
