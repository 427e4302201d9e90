using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    #region BaseConfigurationRecordDataType Class
    #if (!OPCUA_EXCLUDE_BaseConfigurationRecordDataType)
    /// <summary>
    /// The base type of a named configuration record with properties.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class BaseConfigurationRecordDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public BaseConfigurationRecordDataType()
        {
            Initialize();
        }

        /// <summary>
        /// Called when the object is deserialized.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Sets the private members to default values.
        /// </summary>
        private void Initialize()
        {
            m_name = null;
            m_recordProperties = new KeyValuePairCollection();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The name of the record.
        /// </summary>
        [DataMember(Name="Name", IsRequired=false, Order=1)]
        public string Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        /// <summary>
        /// The properties of the record.
        /// </summary>
        [DataMember(Name="RecordProperties", IsRequired=false, Order=2)]
        public KeyValuePairCollection RecordProperties
        {
            get { return m_recordProperties;  }

            set
            {
                m_recordProperties = value;

                if (value == null)
                {
                    m_recordProperties = new KeyValuePairCollection();
                }
            }
        }
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.TypeId" />
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.BaseConfigurationRecordDataType; }
        }

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return NodeId.Null; }
        }

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return NodeId.Null; }
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="IEncodeable.Encode" />
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteString("Name", Name, 0u);
            encoder.WriteEncodeableArray("RecordProperties", RecordProperties.ToArray(), typeof(KeyValuePair), 0u);
            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            Name = decoder.ReadString("Name", 0u);
            RecordProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("RecordProperties", typeof(KeyValuePair), 0u);

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            BaseConfigurationRecordDataType value = encodeable as BaseConfigurationRecordDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_recordProperties, value.m_recordProperties)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public virtual object Clone()
        {
            BaseConfigurationRecordDataType clone = (BaseConfigurationRecordDataType)this.MemberwiseClone();

            clone.m_name = (string)TypeUtils.Clone(m_name);
            clone.m_recordProperties = (KeyValuePairCollection)TypeUtils.Clone(m_recordProperties);
            return clone;
        }
        #endregion

        #region Private Fields
        private string m_name;
        private KeyValuePairCollection m_recordProperties;
        #endregion
    }
    #endif
    #endregion

    #region BaseConfigurationRecordDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_BaseConfigurationRecordDataTypeCollection)
    /// <summary>
    /// A collection of BaseConfigurationRecordDataType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfBaseConfigurationRecordDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="BaseConfigurationRecordDataType")]
    public class BaseConfigurationRecordDataTypeCollection : List<BaseConfigurationRecordDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public BaseConfigurationRecordDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public BaseConfigurationRecordDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public BaseConfigurationRecordDataTypeCollection(IEnumerable<BaseConfigurationRecordDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator BaseConfigurationRecordDataTypeCollection(BaseConfigurationRecordDataType[] values)
        {
            if (values != null)
            {
                return new BaseConfigurationRecordDataTypeCollection(values);
            }

            return new BaseConfigurationRecordDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator BaseConfigurationRecordDataType[](BaseConfigurationRecordDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion
        
        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            BaseConfigurationRecordDataTypeCollection clone = new BaseConfigurationRecordDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((BaseConfigurationRecordDataType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
