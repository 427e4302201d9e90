using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;


#pragma warning disable 1591

namespace NormeTra.UaBase
{
	#region BaseConfigurationDataType Class
	#if (!OPCUA_EXCLUDE_BaseConfigurationDataType)

	/// <summary>
	/// Base class for various platform specific configuration data
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BaseConfigurationDataType : IEncodeable, System.ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BaseConfigurationDataType()
		{
			Initialize();
		}
		
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}
			
		private void Initialize()
		{
			m_configurationVersion = (uint)0;
			m_configurationProperties = new KeyValuePairCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// A version supplied by the application to indicate changes to the configuration settings
		/// </summary>
		[DataMember(Name = "ConfigurationVersion", IsRequired = false, Order = 1)]
		public uint ConfigurationVersion
		{
			get { return m_configurationVersion; }
			set { m_configurationVersion = value; }
		}
		
		/// <summary>
		/// The properties of the transport configuration
		/// </summary>
		[DataMember(Name = "ConfigurationProperties", IsRequired = false, Order = 2)]
		public KeyValuePairCollection ConfigurationProperties
		{
			get { return m_configurationProperties; }
			set { m_configurationProperties = value; if (value == null) { m_configurationProperties = new KeyValuePairCollection(); } }
		}
		#endregion
		
		#region IEncodeable Members
		/// <summary>
		/// Returns the data type id for the class.
		/// </summary>
		public virtual ExpandedNodeId TypeId => DataTypeIds.BaseConfigurationDataType;
		
		/// <summary>
		/// Returns the id of the default binary encoding for the class.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId => NodeId.Null;
		
		/// <summary>
		/// Returns the id of the default XML encoding for the class.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId => NodeId.Null;
		
		/// <summary>
		/// Encodes the object in a propietary format.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("ConfigurationVersion", ConfigurationVersion);
			encoder.WriteEncodeableArray("ConfigurationProperties", ConfigurationProperties.ToArray(), typeof(KeyValuePair), 0);
			encoder.PopNamespace();
		}
		
		/// <summary>
		/// Decodes the object from a propietary format.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ConfigurationVersion = decoder.ReadUInt32("ConfigurationVersion");
			ConfigurationProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("ConfigurationProperties", typeof(KeyValuePair), 0);
			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if two objects have the same values.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BaseConfigurationDataType value = encodeable as BaseConfigurationDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_configurationVersion, value.m_configurationVersion)) return false;
			if (!TypeUtils.IsEqual(m_configurationProperties, value.m_configurationProperties)) return false;
			return true;
		}

		/// <summary>
		/// Deep clones the object.
		/// </summary>
		public virtual object Clone()
		{
			BaseConfigurationDataType clone = (BaseConfigurationDataType)base.MemberwiseClone();
			clone.m_configurationVersion = (uint)TypeUtils.Clone(this.m_configurationVersion);
			clone.m_configurationProperties = (KeyValuePairCollection)TypeUtils.Clone(this.m_configurationProperties);
			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_configurationVersion;
		private KeyValuePairCollection m_configurationProperties;
		#endregion
	}

	#region BaseConfigurationDataTypeCollection Class
	/// <summary>
	/// A collection of BaseConfigurationDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBaseConfigurationDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "BaseConfigurationDataType")]
	public class BaseConfigurationDataTypeCollection : List<BaseConfigurationDataType>, ICloneable
	{
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public BaseConfigurationDataTypeCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public BaseConfigurationDataTypeCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public BaseConfigurationDataTypeCollection(IEnumerable<BaseConfigurationDataType> collection) : base(collection) {}

		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BaseConfigurationDataTypeCollection(BaseConfigurationDataType[] values)
		{
			if (values != null)
			{
				return new BaseConfigurationDataTypeCollection(values);
			}
			
			return new BaseConfigurationDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BaseConfigurationDataType[](BaseConfigurationDataTypeCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			BaseConfigurationDataTypeCollection clone = new BaseConfigurationDataTypeCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BaseConfigurationDataType)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
	}
	#endregion
	#endif
	#endregion
}
#pragma warning restore 1591
