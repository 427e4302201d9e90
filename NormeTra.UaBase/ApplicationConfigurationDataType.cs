using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    #region ApplicationConfigurationDataType Class
    #if (!OPCUA_EXCLUDE_ApplicationConfigurationDataType)
    /// <summary>
    /// Describes the configuration of an application.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class ApplicationConfigurationDataType : BaseConfigurationDataType
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ApplicationConfigurationDataType()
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
            m_applicationIdentity = new ApplicationIdentityDataType();
            m_certificateGroups = new CertificateGroupDataTypeCollection();
            m_serverEndpoints = new ServerEndpointDataTypeCollection();
            m_clientEndpoints = new EndpointDataTypeCollection();
            m_securitySettings = new SecuritySettingsDataTypeCollection();
            m_userTokenSettings = new UserTokenSettingsDataTypeCollection();
            m_authorizationServices = new AuthorizationServiceConfigurationDataTypeCollection();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Describes the identity of the Application.
        /// </summary>
        [DataMember(Name="ApplicationIdentity", IsRequired=false, Order=1)]
        public ApplicationIdentityDataType ApplicationIdentity
        {
            get { return m_applicationIdentity;  }
            set { m_applicationIdentity = value; }
        }

        /// <summary>
        /// Describes the certificate groups supported by the Application.
        /// </summary>
        [DataMember(Name="CertificateGroups", IsRequired=false, Order=2)]
        public CertificateGroupDataTypeCollection CertificateGroups
        {
            get { return m_certificateGroups;  }

            set
            {
                m_certificateGroups = value;

                if (value == null)
                {
                    m_certificateGroups = new CertificateGroupDataTypeCollection();
                }
            }
        }

        /// <summary>
        /// Describes the Server Endpoints provided by the Application.
        /// </summary>
        [DataMember(Name="ServerEndpoints", IsRequired=false, Order=3)]
        public ServerEndpointDataTypeCollection ServerEndpoints
        {
            get { return m_serverEndpoints;  }

            set
            {
                m_serverEndpoints = value;

                if (value == null)
                {
                    m_serverEndpoints = new ServerEndpointDataTypeCollection();
                }
            }
        }

        /// <summary>
        /// Describes the Endpoints required by the application.
        /// </summary>
        [DataMember(Name="ClientEndpoints", IsRequired=false, Order=4)]
        public EndpointDataTypeCollection ClientEndpoints
        {
            get { return m_clientEndpoints;  }

            set
            {
                m_clientEndpoints = value;

                if (value == null)
                {
                    m_clientEndpoints = new EndpointDataTypeCollection();
                }
            }
        }

        /// <summary>
        /// Describes the security settings supported by the Application.
        /// </summary>
        [DataMember(Name="SecuritySettings", IsRequired=false, Order=5)]
        public SecuritySettingsDataTypeCollection SecuritySettings
        {
            get { return m_securitySettings;  }

            set
            {
                m_securitySettings = value;

                if (value == null)
                {
                    m_securitySettings = new SecuritySettingsDataTypeCollection();
                }
            }
        }

        /// <summary>
        /// Describes the user token settings supported by the Application.
        /// </summary>
        [DataMember(Name="UserTokenSettings", IsRequired=false, Order=6)]
        public UserTokenSettingsDataTypeCollection UserTokenSettings
        {
            get { return m_userTokenSettings;  }

            set
            {
                m_userTokenSettings = value;

                if (value == null)
                {
                    m_userTokenSettings = new UserTokenSettingsDataTypeCollection();
                }
            }
        }

        /// <summary>
        /// Describes the authorization services supported by the Application.
        /// </summary>
        [DataMember(Name="AuthorizationServices", IsRequired=false, Order=7)]
        public AuthorizationServiceConfigurationDataTypeCollection AuthorizationServices
        {
            get { return m_authorizationServices;  }

            set
            {
                m_authorizationServices = value;

                if (value == null)
                {
                    m_authorizationServices = new AuthorizationServiceConfigurationDataTypeCollection();
                }
            }
        }
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ApplicationConfigurationDataType; }
        }

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ApplicationConfigurationDataType_Encoding_DefaultBinary; }
        }

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ApplicationConfigurationDataType_Encoding_DefaultXml; }
        }
        #endregion
        
        #region Public Methods
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteEncodeable("ApplicationIdentity", ApplicationIdentity, typeof(ApplicationIdentityDataType));
            encoder.WriteEncodeableArray("CertificateGroups", CertificateGroups.ToArray(), typeof(CertificateGroupDataType), 0u);
            encoder.WriteEncodeableArray("ServerEndpoints", ServerEndpoints.ToArray(), typeof(ServerEndpointDataType), 0u);
            encoder.WriteEncodeableArray("ClientEndpoints", ClientEndpoints.ToArray(), typeof(EndpointDataType), 0u);
            encoder.WriteEncodeableArray("SecuritySettings", SecuritySettings.ToArray(), typeof(SecuritySettingsDataType), 0u);
            encoder.WriteEncodeableArray("UserTokenSettings", UserTokenSettings.ToArray(), typeof(UserTokenSettingsDataType), 0u);
            encoder.WriteEncodeableArray("AuthorizationServices", AuthorizationServices.ToArray(), typeof(AuthorizationServiceConfigurationDataType), 0u);
            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            ApplicationIdentity = (ApplicationIdentityDataType)decoder.ReadEncodeable("ApplicationIdentity", typeof(ApplicationIdentityDataType));
            CertificateGroups = (CertificateGroupDataTypeCollection)(CertificateGroupDataType[])decoder.ReadEncodeableArray("CertificateGroups", typeof(CertificateGroupDataType), 0u);
            ServerEndpoints = (ServerEndpointDataTypeCollection)(ServerEndpointDataType[])decoder.ReadEncodeableArray("ServerEndpoints", typeof(ServerEndpointDataType), 0u);
            ClientEndpoints = (EndpointDataTypeCollection)(EndpointDataType[])decoder.ReadEncodeableArray("ClientEndpoints", typeof(EndpointDataType), 0u);
            SecuritySettings = (SecuritySettingsDataTypeCollection)(SecuritySettingsDataType[])decoder.ReadEncodeableArray("SecuritySettings", typeof(SecuritySettingsDataType), 0u);
            UserTokenSettings = (UserTokenSettingsDataTypeCollection)(UserTokenSettingsDataType[])decoder.ReadEncodeableArray("UserTokenSettings", typeof(UserTokenSettingsDataType), 0u);
            AuthorizationServices = (AuthorizationServiceConfigurationDataTypeCollection)(AuthorizationServiceConfigurationDataType[])decoder.ReadEncodeableArray("AuthorizationServices", typeof(AuthorizationServiceConfigurationDataType), 0u);

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ApplicationConfigurationDataType value = encodeable as ApplicationConfigurationDataType;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_applicationIdentity, value.m_applicationIdentity)) return false;
            if (!TypeUtils.IsEqual(m_certificateGroups, value.m_certificateGroups)) return false;
            if (!TypeUtils.IsEqual(m_serverEndpoints, value.m_serverEndpoints)) return false;
            if (!TypeUtils.IsEqual(m_clientEndpoints, value.m_clientEndpoints)) return false;
            if (!TypeUtils.IsEqual(m_securitySettings, value.m_securitySettings)) return false;
            if (!TypeUtils.IsEqual(m_userTokenSettings, value.m_userTokenSettings)) return false;
            if (!TypeUtils.IsEqual(m_authorizationServices, value.m_authorizationServices)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            ApplicationConfigurationDataType clone = (ApplicationConfigurationDataType)base.Clone();

            clone.m_applicationIdentity = (ApplicationIdentityDataType)TypeUtils.Clone(m_applicationIdentity);
            clone.m_certificateGroups = (CertificateGroupDataTypeCollection)TypeUtils.Clone(m_certificateGroups);
            clone.m_serverEndpoints = (ServerEndpointDataTypeCollection)TypeUtils.Clone(m_serverEndpoints);
            clone.m_clientEndpoints = (EndpointDataTypeCollection)TypeUtils.Clone(m_clientEndpoints);
            clone.m_securitySettings = (SecuritySettingsDataTypeCollection)TypeUtils.Clone(m_securitySettings);
            clone.m_userTokenSettings = (UserTokenSettingsDataTypeCollection)TypeUtils.Clone(m_userTokenSettings);
            clone.m_authorizationServices = (AuthorizationServiceConfigurationDataTypeCollection)TypeUtils.Clone(m_authorizationServices);
            return clone;
        }
        #endregion

        #region Private Fields
        private ApplicationIdentityDataType m_applicationIdentity;
        private CertificateGroupDataTypeCollection m_certificateGroups;
        private ServerEndpointDataTypeCollection m_serverEndpoints;
        private EndpointDataTypeCollection m_clientEndpoints;
        private SecuritySettingsDataTypeCollection m_securitySettings;
        private UserTokenSettingsDataTypeCollection m_userTokenSettings;
        private AuthorizationServiceConfigurationDataTypeCollection m_authorizationServices;
        #endregion
    }
    #endif
    #endregion

    #region ApplicationConfigurationDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_ApplicationConfigurationDataTypeCollection)
    /// <summary>
    /// A collection of ApplicationConfigurationDataType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfApplicationConfigurationDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ApplicationConfigurationDataType")]
    public class ApplicationConfigurationDataTypeCollection : List<ApplicationConfigurationDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ApplicationConfigurationDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ApplicationConfigurationDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ApplicationConfigurationDataTypeCollection(IEnumerable<ApplicationConfigurationDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ApplicationConfigurationDataTypeCollection(ApplicationConfigurationDataType[] values)
        {
            if (values != null)
            {
                return new ApplicationConfigurationDataTypeCollection(values);
            }

            return new ApplicationConfigurationDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ApplicationConfigurationDataType[](ApplicationConfigurationDataTypeCollection values)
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
            ApplicationConfigurationDataTypeCollection clone = new ApplicationConfigurationDataTypeCollection(this.Count);
            
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ApplicationConfigurationDataType)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
