using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    #region ApplicationIdentityDataType Class
    #if (!OPCUA_EXCLUDE_ApplicationIdentityDataType)
    /// <summary>
    /// Describes the identity of an application.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class ApplicationIdentityDataType : BaseConfigurationRecordDataType
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ApplicationIdentityDataType()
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
            m_applicationUri = null;
            m_applicationNames = new LocalizedTextCollection();
            m_additionalServers = new ApplicationDescriptionCollection();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The unique URI for the application instance.
        /// </summary>
        [DataMember(Name="ApplicationUri", IsRequired=false, Order=1)]
        public string ApplicationUri
        {
            get { return m_applicationUri;  }
            set { m_applicationUri = value; }
        }

        /// <summary>
        /// Describes the human readable name for the application (all cultures).
        /// </summary>
        [DataMember(Name="ApplicationNames", IsRequired=false, Order=2)]
        public LocalizedTextCollection ApplicationNames
        {
            get { return m_applicationNames;  }

            set
            {
                m_applicationNames = value;

                if (value == null)
                {
                    m_applicationNames = new LocalizedTextCollection();
                }
            }
        }

        /// <summary>
        /// A list of additional server descriptions.
        /// </summary>
        [DataMember(Name="AdditionalServers", IsRequired=false, Order=3)]
        public ApplicationDescriptionCollection AdditionalServers
        {
            get { return m_additionalServers;  }

            set
            {
                m_additionalServers = value;

                if (value == null)
                {
                    m_additionalServers = new ApplicationDescriptionCollection();
                }
            }
        }
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ApplicationIdentityDataType; }
        }

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ApplicationIdentityDataType_Encoding_DefaultBinary; }
        }

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ApplicationIdentityDataType_Encoding_DefaultXml; }
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteString("ApplicationUri", ApplicationUri, 0u);
            encoder.WriteLocalizedTextArray("ApplicationNames", ApplicationNames, 0u, 0u);
            encoder.WriteEncodeableArray("AdditionalServers", AdditionalServers.ToArray(), typeof(ApplicationDescription), 0u);
            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            ApplicationUri = decoder.ReadString("ApplicationUri", 0u);
            ApplicationNames = decoder.ReadLocalizedTextArray("ApplicationNames", 0u, 0u);
            AdditionalServers = (ApplicationDescriptionCollection)(ApplicationDescription[])decoder.ReadEncodeableArray("AdditionalServers", typeof(ApplicationDescription), 0u);

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ApplicationIdentityDataType value = encodeable as ApplicationIdentityDataType;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_applicationUri, value.m_applicationUri)) return false;
            if (!TypeUtils.IsEqual(m_applicationNames, value.m_applicationNames)) return false;
            if (!TypeUtils.IsEqual(m_additionalServers, value.m_additionalServers)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            ApplicationIdentityDataType clone = (ApplicationIdentityDataType)base.Clone();

            clone.m_applicationUri = (string)TypeUtils.Clone(m_applicationUri);
            clone.m_applicationNames = (LocalizedTextCollection)TypeUtils.Clone(m_applicationNames);
            clone.m_additionalServers = (ApplicationDescriptionCollection)TypeUtils.Clone(m_additionalServers);
            return clone;
        }
        #endregion

        #region Private Fields
        private string m_applicationUri;
        private LocalizedTextCollection m_applicationNames;
        private ApplicationDescriptionCollection m_additionalServers;
        #endregion
    }
    #endif
    #endregion

    #region ApplicationIdentityDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_ApplicationIdentityDataTypeCollection)
    /// <summary>
    /// A collection of ApplicationIdentityDataType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfApplicationIdentityDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ApplicationIdentityDataType")]
    public class ApplicationIdentityDataTypeCollection : List<ApplicationIdentityDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ApplicationIdentityDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ApplicationIdentityDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ApplicationIdentityDataTypeCollection(IEnumerable<ApplicationIdentityDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ApplicationIdentityDataTypeCollection(ApplicationIdentityDataType[] values)
        {
            if (values != null)
            {
                return new ApplicationIdentityDataTypeCollection(values);
            }

            return new ApplicationIdentityDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ApplicationIdentityDataType[](ApplicationIdentityDataTypeCollection values)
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
            ApplicationIdentityDataTypeCollection clone = new ApplicationIdentityDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ApplicationIdentityDataType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
