using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    #region AuthorizationServiceConfigurationDataType Class
    #if (!OPCUA_EXCLUDE_AuthorizationServiceConfigurationDataType)
    /// <summary>
    /// Describes the configuration of an authorization service.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class AuthorizationServiceConfigurationDataType : BaseConfigurationRecordDataType
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public AuthorizationServiceConfigurationDataType()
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
            m_serviceUri = null;
            m_serviceCertificates = new ServiceCertificateDataTypeCollection();
            m_issuerEndpointSettings = null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The URI of the authorization service.
        /// </summary>
        [DataMember(Name="ServiceUri", IsRequired=false, Order=1)]
        public string ServiceUri
        {
            get { return m_serviceUri;  }
            set { m_serviceUri = value; }
        }

        /// <summary>
        /// The service certificates for the authorization service.
        /// </summary>
        [DataMember(Name="ServiceCertificates", IsRequired=false, Order=2)]
        public ServiceCertificateDataTypeCollection ServiceCertificates
        {
            get { return m_serviceCertificates;  }

            set
            {
                m_serviceCertificates = value;

                if (value == null)
                {
                    m_serviceCertificates = new ServiceCertificateDataTypeCollection();
                }
            }
        }

        /// <summary>
        /// The settings of the issuer endpoint.
        /// </summary>
        [DataMember(Name="IssuerEndpointSettings", IsRequired=false, Order=3)]
        public string IssuerEndpointSettings
        {
            get { return m_issuerEndpointSettings;  }
            set { m_issuerEndpointSettings = value; }
        }
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.AuthorizationServiceConfigurationDataType; }
        }

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.AuthorizationServiceConfigurationDataType_Encoding_DefaultBinary; }
        }

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.AuthorizationServiceConfigurationDataType_Encoding_DefaultXml; }
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteString("ServiceUri", ServiceUri, 0u);
            encoder.WriteEncodeableArray("ServiceCertificates", ServiceCertificates.ToArray(), typeof(ServiceCertificateDataType), 0u);
            encoder.WriteString("IssuerEndpointSettings", IssuerEndpointSettings, 0u);
            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            ServiceUri = decoder.ReadString("ServiceUri", 0u);
            ServiceCertificates = (ServiceCertificateDataTypeCollection)(ServiceCertificateDataType[])decoder.ReadEncodeableArray("ServiceCertificates", typeof(ServiceCertificateDataType), 0u);
            IssuerEndpointSettings = decoder.ReadString("IssuerEndpointSettings", 0u);

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            AuthorizationServiceConfigurationDataType value = encodeable as AuthorizationServiceConfigurationDataType;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_serviceUri, value.m_serviceUri)) return false;
            if (!TypeUtils.IsEqual(m_serviceCertificates, value.m_serviceCertificates)) return false;
            if (!TypeUtils.IsEqual(m_issuerEndpointSettings, value.m_issuerEndpointSettings)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            AuthorizationServiceConfigurationDataType clone = (AuthorizationServiceConfigurationDataType)base.Clone();

            clone.m_serviceUri = (string)TypeUtils.Clone(m_serviceUri);
            clone.m_serviceCertificates = (ServiceCertificateDataTypeCollection)TypeUtils.Clone(m_serviceCertificates);
            clone.m_issuerEndpointSettings = (string)TypeUtils.Clone(m_issuerEndpointSettings);
            return clone;
        }
        #endregion

        #region Private Fields
        private string m_serviceUri;
        private ServiceCertificateDataTypeCollection m_serviceCertificates;
        private string m_issuerEndpointSettings;
        #endregion
    }
    #endif
    #endregion

    #region AuthorizationServiceConfigurationDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_AuthorizationServiceConfigurationDataTypeCollection)
    /// <summary>
    /// A collection of AuthorizationServiceConfigurationDataType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAuthorizationServiceConfigurationDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AuthorizationServiceConfigurationDataType")]
    public class AuthorizationServiceConfigurationDataTypeCollection : List<AuthorizationServiceConfigurationDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public AuthorizationServiceConfigurationDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public AuthorizationServiceConfigurationDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public AuthorizationServiceConfigurationDataTypeCollection(IEnumerable<AuthorizationServiceConfigurationDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator AuthorizationServiceConfigurationDataTypeCollection(AuthorizationServiceConfigurationDataType[] values)
        {
            if (values != null)
            {
                return new AuthorizationServiceConfigurationDataTypeCollection(values);
            }

            return new AuthorizationServiceConfigurationDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator AuthorizationServiceConfigurationDataType[](AuthorizationServiceConfigurationDataTypeCollection values)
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
            AuthorizationServiceConfigurationDataTypeCollection clone = new AuthorizationServiceConfigurationDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((AuthorizationServiceConfigurationDataType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
