using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

#pragma warning disable 1591

namespace NormeTra.UaBase
{
    #region CertificateGroupDataType Class
    #if (!OPCUA_EXCLUDE_CertificateGroupDataType)
    /// <remarks />
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class CertificateGroupDataType : BaseConfigurationRecordDataType
    {
        #region Private Fields
        private NodeId m_purpose;
        private NodeIdCollection m_certificateTypes;
        private BooleanCollection m_isCertificateAssigned;
        private TrustListValidationOptions m_validationOptions;
        #endregion

        #region Constructors
        /// <remarks />
        public CertificateGroupDataType()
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
            m_purpose = null;
            m_certificateTypes = new NodeIdCollection();
            m_isCertificateAssigned = new BooleanCollection();
            m_validationOptions = TrustListValidationOptions.None;
        }
        #endregion
        
        #region Public Properties
        /// <remarks />
        [DataMember(Name="Purpose", IsRequired=false, Order=1)]
        public NodeId Purpose
        {
            get { return m_purpose; }
            set { m_purpose = value; }
        }

        /// <remarks />
        [DataMember(Name="CertificateTypes", IsRequired=false, Order=2)]
        public NodeIdCollection CertificateTypes
        {
            get { return m_certificateTypes; }

            set
            {
                m_certificateTypes = value;

                if (value == null)
                {
                    m_certificateTypes = new NodeIdCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="IsCertificateAssigned", IsRequired=false, Order=3)]
        public BooleanCollection IsCertificateAssigned
        {
            get { return m_isCertificateAssigned; }

            set
            {
                m_isCertificateAssigned = value;

                if (value == null)
                {
                    m_isCertificateAssigned = new BooleanCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="ValidationOptions", IsRequired=false, Order=4)]
        public TrustListValidationOptions ValidationOptions
        {
            get { return m_validationOptions; }
            set { m_validationOptions = value; }
        }
        #endregion
        
        #region IEncodeable Members
        /// <remarks />
        public override ExpandedNodeId TypeId => DataTypeIds.CertificateGroupDataType;

        /// <remarks />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.CertificateGroupDataType_Encoding_DefaultBinary;

        /// <remarks />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.CertificateGroupDataType_Encoding_DefaultXml;

        /// <remarks />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.WriteNodeId("Purpose", Purpose);
            encoder.WriteNodeIdArray("CertificateTypes", CertificateTypes);
            encoder.WriteBooleanArray("IsCertificateAssigned", IsCertificateAssigned);
            encoder.WriteUInt32("ValidationOptions", (uint)ValidationOptions);
            encoder.PopNamespace();
        }

        /// <remarks />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            Purpose = (NodeId)decoder.ReadNodeId("Purpose");
            CertificateTypes = (NodeIdCollection)decoder.ReadNodeIdArray("CertificateTypes");
            IsCertificateAssigned = decoder.ReadBooleanArray("IsCertificateAssigned");
            ValidationOptions = (TrustListValidationOptions)decoder.ReadUInt32("ValidationOptions");
            decoder.PopNamespace();
        }

        /// <remarks />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            var value = encodeable as CertificateGroupDataType;
            if (value == null) return false;

            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_purpose, value.m_purpose)) return false;
            if (!TypeUtils.IsEqual(m_certificateTypes, value.m_certificateTypes)) return false;
            if (!TypeUtils.IsEqual(m_isCertificateAssigned, value.m_isCertificateAssigned)) return false;
            if (!TypeUtils.IsEqual(m_validationOptions, value.m_validationOptions)) return false;
            return true;
        }

        /// <remarks />
        public override object Clone()
        {
            CertificateGroupDataType clone = (CertificateGroupDataType)base.Clone();
            clone.m_purpose = (NodeId)TypeUtils.Clone(m_purpose);
            clone.m_certificateTypes = (NodeIdCollection)TypeUtils.Clone(m_certificateTypes);
            clone.m_isCertificateAssigned = (BooleanCollection)TypeUtils.Clone(m_isCertificateAssigned);
            clone.m_validationOptions = (TrustListValidationOptions)TypeUtils.Clone(m_validationOptions);
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region CertificateGroupDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_CertificateGroupDataTypeCollection)
    /// <remarks />
    [CollectionDataContract(Name = "ListOfCertificateGroupDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CertificateGroupDataType")]
    public class CertificateGroupDataTypeCollection : List<CertificateGroupDataType>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public CertificateGroupDataTypeCollection() {}

        /// <remarks />
        public CertificateGroupDataTypeCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public CertificateGroupDataTypeCollection(IEnumerable<CertificateGroupDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator CertificateGroupDataTypeCollection(CertificateGroupDataType[] values)
        {
            if (values != null)
            {
                return new CertificateGroupDataTypeCollection(values);
            }

            return new CertificateGroupDataTypeCollection();
        }

        /// <remarks />
        public static explicit operator CertificateGroupDataType[](CertificateGroupDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <remarks />
        public object Clone()
        {
            CertificateGroupDataTypeCollection clone = new CertificateGroupDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((CertificateGroupDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region EndpointDataType Class
    #if (!OPCUA_EXCLUDE_EndpointDataType)
    /// <remarks />
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class EndpointDataType : BaseConfigurationRecordDataType
    {
        #region Private Fields
        private StringCollection m_discoveryUrls;
        private string m_networkName;
        private ushort m_port;
        #endregion

        #region Constructors
        /// <remarks />
        public EndpointDataType()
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
            m_discoveryUrls = new StringCollection();
            m_networkName = null;
            m_port = 0;
        }
        #endregion
        
        #region Public Properties
        /// <remarks />
        [DataMember(Name="DiscoveryUrls", IsRequired=false, Order=1)]
        public StringCollection DiscoveryUrls
        {
            get { return m_discoveryUrls; }

            set
            {
                m_discoveryUrls = value;

                if (value == null)
                {
                    m_discoveryUrls = new StringCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="NetworkName", IsRequired=false, Order=2)]
        public string NetworkName
        {
            get { return m_networkName; }
            set { m_networkName = value; }
        }

        /// <remarks />
        [DataMember(Name="Port", IsRequired=false, Order=3)]
        public ushort Port
        {
            get { return m_port; }
            set { m_port = value; }
        }
        #endregion
        
        #region IEncodeable Members
        /// <remarks />
        public override ExpandedNodeId TypeId => DataTypeIds.EndpointDataType;

        /// <remarks />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.EndpointDataType_Encoding_DefaultBinary;

        /// <remarks />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.EndpointDataType_Encoding_DefaultXml;

        /// <remarks />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);
            encoder.WriteString("NetworkName", NetworkName);
            encoder.WriteUInt16("Port", Port);
            encoder.PopNamespace();
        }

        /// <remarks />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            DiscoveryUrls = (StringCollection)decoder.ReadStringArray("DiscoveryUrls");
            NetworkName = decoder.ReadString("NetworkName");
            Port = decoder.ReadUInt16("Port");
            decoder.PopNamespace();
        }

        /// <remarks />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            var value = encodeable as EndpointDataType;
            if (value == null) return false;

            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_discoveryUrls, value.m_discoveryUrls)) return false;
            if (!TypeUtils.IsEqual(m_networkName, value.m_networkName)) return false;
            if (!TypeUtils.IsEqual(m_port, value.m_port)) return false;
            return true;
        }

        /// <remarks />
        public override object Clone()
        {
            EndpointDataType clone = (EndpointDataType)base.Clone();
            clone.m_discoveryUrls = (StringCollection)TypeUtils.Clone(m_discoveryUrls);
            clone.m_networkName = (string)TypeUtils.Clone(m_networkName);
            clone.m_port = (ushort)TypeUtils.Clone(m_port);
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region EndpointDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_EndpointDataTypeCollection)
    /// <remarks />
    [CollectionDataContract(Name = "ListOfEndpointDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EndpointDataType")]
    public class EndpointDataTypeCollection : List<EndpointDataType>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public EndpointDataTypeCollection() {}

        /// <remarks />
        public EndpointDataTypeCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public EndpointDataTypeCollection(IEnumerable<EndpointDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator EndpointDataTypeCollection(EndpointDataType[] values)
        {
            if (values != null)
            {
                return new EndpointDataTypeCollection(values);
            }

            return new EndpointDataTypeCollection();
        }

        /// <remarks />
        public static explicit operator EndpointDataType[](EndpointDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <remarks />
        public object Clone()
        {
            EndpointDataTypeCollection clone = new EndpointDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((EndpointDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ServerEndpointDataType Class
    #if (!OPCUA_EXCLUDE_ServerEndpointDataType)
    /// <remarks />
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class ServerEndpointDataType : EndpointDataType
    {
        #region Private Fields
        private StringCollection m_endpointUrls;
        private StringCollection m_securitySettingNames;
        private string m_transportProfileUri;
        private StringCollection m_userTokenSettingNames;
        private StringCollection m_reverseConnectUrls;
        #endregion

        #region Constructors
        /// <remarks />
        public ServerEndpointDataType()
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
            m_endpointUrls = new StringCollection();
            m_securitySettingNames = new StringCollection();
            m_transportProfileUri = null;
            m_userTokenSettingNames = new StringCollection();
            m_reverseConnectUrls = new StringCollection();
        }
        #endregion
        
        #region Public Properties
        /// <remarks />
        [DataMember(Name="EndpointUrls", IsRequired=false, Order=1)]
        public StringCollection EndpointUrls
        {
            get { return m_endpointUrls; }

            set
            {
                m_endpointUrls = value;

                if (value == null)
                {
                    m_endpointUrls = new StringCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="SecuritySettingNames", IsRequired=false, Order=2)]
        public StringCollection SecuritySettingNames
        {
            get { return m_securitySettingNames; }

            set
            {
                m_securitySettingNames = value;

                if (value == null)
                {
                    m_securitySettingNames = new StringCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="TransportProfileUri", IsRequired=false, Order=3)]
        public string TransportProfileUri
        {
            get { return m_transportProfileUri; }
            set { m_transportProfileUri = value; }
        }

        /// <remarks />
        [DataMember(Name="UserTokenSettingNames", IsRequired=false, Order=4)]
        public StringCollection UserTokenSettingNames
        {
            get { return m_userTokenSettingNames; }

            set
            {
                m_userTokenSettingNames = value;

                if (value == null)
                {
                    m_userTokenSettingNames = new StringCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="ReverseConnectUrls", IsRequired=false, Order=5)]
        public StringCollection ReverseConnectUrls
        {
            get { return m_reverseConnectUrls; }

            set
            {
                m_reverseConnectUrls = value;

                if (value == null)
                {
                    m_reverseConnectUrls = new StringCollection();
                }
            }
        }
        #endregion
        
        #region IEncodeable Members
        /// <remarks />
        public override ExpandedNodeId TypeId => DataTypeIds.ServerEndpointDataType;

        /// <remarks />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.ServerEndpointDataType_Encoding_DefaultBinary;

        /// <remarks />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.ServerEndpointDataType_Encoding_DefaultXml;

        /// <remarks />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.WriteStringArray("EndpointUrls", EndpointUrls);
            encoder.WriteStringArray("SecuritySettingNames", SecuritySettingNames);
            encoder.WriteString("TransportProfileUri", TransportProfileUri);
            encoder.WriteStringArray("UserTokenSettingNames", UserTokenSettingNames);
            encoder.WriteStringArray("ReverseConnectUrls", ReverseConnectUrls);
            encoder.PopNamespace();
        }

        /// <remarks />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            EndpointUrls = (StringCollection)decoder.ReadStringArray("EndpointUrls");
            SecuritySettingNames = (StringCollection)decoder.ReadStringArray("SecuritySettingNames");
            TransportProfileUri = decoder.ReadString("TransportProfileUri");
            UserTokenSettingNames = (StringCollection)decoder.ReadStringArray("UserTokenSettingNames");
            ReverseConnectUrls = (StringCollection)decoder.ReadStringArray("ReverseConnectUrls");
            decoder.PopNamespace();
        }

        /// <remarks />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            var value = encodeable as ServerEndpointDataType;
            if (value == null) return false;

            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_endpointUrls, value.m_endpointUrls)) return false;
            if (!TypeUtils.IsEqual(m_securitySettingNames, value.m_securitySettingNames)) return false;
            if (!TypeUtils.IsEqual(m_transportProfileUri, value.m_transportProfileUri)) return false;
            if (!TypeUtils.IsEqual(m_userTokenSettingNames, value.m_userTokenSettingNames)) return false;
            if (!TypeUtils.IsEqual(m_reverseConnectUrls, value.m_reverseConnectUrls)) return false;
            return true;
        }

        /// <remarks />
        public override object Clone()
        {
            ServerEndpointDataType clone = (ServerEndpointDataType)base.Clone();
            clone.m_endpointUrls = (StringCollection)TypeUtils.Clone(m_endpointUrls);
            clone.m_securitySettingNames = (StringCollection)TypeUtils.Clone(m_securitySettingNames);
            clone.m_transportProfileUri = (string)TypeUtils.Clone(m_transportProfileUri);
            clone.m_userTokenSettingNames = (StringCollection)TypeUtils.Clone(m_userTokenSettingNames);
            clone.m_reverseConnectUrls = (StringCollection)TypeUtils.Clone(m_reverseConnectUrls);
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ServerEndpointDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_ServerEndpointDataTypeCollection)
    /// <remarks />
    [CollectionDataContract(Name = "ListOfServerEndpointDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ServerEndpointDataType")]
    public class ServerEndpointDataTypeCollection : List<ServerEndpointDataType>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public ServerEndpointDataTypeCollection() {}

        /// <remarks />
        public ServerEndpointDataTypeCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public ServerEndpointDataTypeCollection(IEnumerable<ServerEndpointDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator ServerEndpointDataTypeCollection(ServerEndpointDataType[] values)
        {
            if (values != null)
            {
                return new ServerEndpointDataTypeCollection(values);
            }

            return new ServerEndpointDataTypeCollection();
        }

        /// <remarks />
        public static explicit operator ServerEndpointDataType[](ServerEndpointDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <remarks />
        public object Clone()
        {
            ServerEndpointDataTypeCollection clone = new ServerEndpointDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ServerEndpointDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SecuritySettingsDataType Class
    #if (!OPCUA_EXCLUDE_SecuritySettingsDataType)
    /// <remarks />
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class SecuritySettingsDataType : BaseConfigurationRecordDataType
    {
        #region Private Fields
        private MessageSecurityModeCollection m_securityModes;
        private StringCollection m_securityPolicyUris;
        private string m_certificateGroupName;
        #endregion

        #region Constructors
        /// <remarks />
        public SecuritySettingsDataType()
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
            m_securityModes = new MessageSecurityModeCollection();
            m_securityPolicyUris = new StringCollection();
            m_certificateGroupName = null;
        }
        #endregion
        
        #region Public Properties
        /// <remarks />
        [DataMember(Name="SecurityModes", IsRequired=false, Order=1)]
        public MessageSecurityModeCollection SecurityModes
        {
            get { return m_securityModes; }

            set
            {
                m_securityModes = value;

                if (value == null)
                {
                    m_securityModes = new MessageSecurityModeCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="SecurityPolicyUris", IsRequired=false, Order=2)]
        public StringCollection SecurityPolicyUris
        {
            get { return m_securityPolicyUris; }

            set
            {
                m_securityPolicyUris = value;

                if (value == null)
                {
                    m_securityPolicyUris = new StringCollection();
                }
            }
        }

        /// <remarks />
        [DataMember(Name="CertificateGroupName", IsRequired=false, Order=3)]
        public string CertificateGroupName
        {
            get { return m_certificateGroupName; }
            set { m_certificateGroupName = value; }
        }
        #endregion
        
        #region IEncodeable Members
        /// <remarks />
        public override ExpandedNodeId TypeId => DataTypeIds.SecuritySettingsDataType;

        /// <remarks />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.SecuritySettingsDataType_Encoding_DefaultBinary;

        /// <remarks />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.SecuritySettingsDataType_Encoding_DefaultXml;

        /// <remarks />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.WriteEnumeratedArray("SecurityModes", SecurityModes.ToArray(), typeof(MessageSecurityMode));
            encoder.WriteStringArray("SecurityPolicyUris", SecurityPolicyUris);
            encoder.WriteString("CertificateGroupName", CertificateGroupName);
            encoder.PopNamespace();
        }

        /// <remarks />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            SecurityModes = (MessageSecurityModeCollection)(MessageSecurityMode[])decoder.ReadEnumeratedArray("SecurityModes", typeof(MessageSecurityMode));
            SecurityPolicyUris = (StringCollection)decoder.ReadStringArray("SecurityPolicyUris");
            CertificateGroupName = decoder.ReadString("CertificateGroupName");
            decoder.PopNamespace();
        }

        /// <remarks />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            var value = encodeable as SecuritySettingsDataType;
            if (value == null) return false;

            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_securityModes, value.m_securityModes)) return false;
            if (!TypeUtils.IsEqual(m_securityPolicyUris, value.m_securityPolicyUris)) return false;
            if (!TypeUtils.IsEqual(m_certificateGroupName, value.m_certificateGroupName)) return false;
            return true;
        }

        /// <remarks />
        public override object Clone()
        {
            SecuritySettingsDataType clone = (SecuritySettingsDataType)base.Clone();
            clone.m_securityModes = (MessageSecurityModeCollection)TypeUtils.Clone(m_securityModes);
            clone.m_securityPolicyUris = (StringCollection)TypeUtils.Clone(m_securityPolicyUris);
            clone.m_certificateGroupName = (string)TypeUtils.Clone(m_certificateGroupName);
            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SecuritySettingsDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_SecuritySettingsDataTypeCollection)
    /// <remarks />
    [CollectionDataContract(Name = "ListOfSecuritySettingsDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SecuritySettingsDataType")]
    public class SecuritySettingsDataTypeCollection : List<SecuritySettingsDataType>, ICloneable
    {
        #region Constructors
        /// <remarks />
        public SecuritySettingsDataTypeCollection() {}

        /// <remarks />
        public SecuritySettingsDataTypeCollection(int capacity) : base(capacity) {}

        /// <remarks />
        public SecuritySettingsDataTypeCollection(IEnumerable<SecuritySettingsDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator SecuritySettingsDataTypeCollection(SecuritySettingsDataType[] values)
        {
            if (values != null)
            {
                return new SecuritySettingsDataTypeCollection(values);
            }

            return new SecuritySettingsDataTypeCollection();
        }

        /// <remarks />
        public static explicit operator SecuritySettingsDataType[](SecuritySettingsDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <remarks />
        public object Clone()
        {
            SecuritySettingsDataTypeCollection clone = new SecuritySettingsDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SecuritySettingsDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region UserTokenSettingsDataType Class
    #if (!OPCUA_EXCLUDE_UserTokenSettingsDataType)
    /// <remarks />
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class UserTokenSettingsDataType : BaseConfigurationRecordDataType
    {
        #region Private Fields
        private UserTokenType m_tokenType;
        private string m_issuedTokenType;
        private string m_issuerEndpointUrl;
        private string m_securityPolicyUri;
        private string m_certificateGroupName;
        private string m_authorizationServiceName;
        #endregion

        #region Constructors
        /// <remarks />
        public UserTokenSettingsDataType()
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
            m_tokenType = UserTokenType.Anonymous;
            m_issuedTokenType = null;
            m_issuerEndpointUrl = null;
            m_securityPolicyUri = null;
            m_certificateGroupName = null;
            m_authorizationServiceName = null;
        }
        #endregion
        
        #region Public Properties
        /// <remarks />
        [DataMember(Name="TokenType", IsRequired=false, Order=1)]
        public UserTokenType TokenType
        {
            get { return m_tokenType; }
            set { m_tokenType = value; }
        }

        /// <remarks />
        [DataMember(Name="IssuedTokenType", IsRequired=false, Order=2)]
        public string IssuedTokenType
        {
            get { return m_issuedTokenType; }
            set { m_issuedTokenType = value; }
        }

        /// <remarks />
        [DataMember(Name="IssuerEndpointUrl", IsRequired=false, Order=3)]
        public string IssuerEndpointUrl
        {
            get { return m_issuerEndpointUrl; }
            set { m_issuerEndpointUrl = value; }
        }

        /// <remarks />
        [DataMember(Name="SecurityPolicyUri", IsRequired=false, Order=4)]
        public string SecurityPolicyUri
        {
            get { return m_securityPolicyUri; }
            set { m_securityPolicyUri = value; }
        }

        /// <remarks />
        [DataMember(Name="CertificateGroupName", IsRequired=false, Order=5)]
        public string CertificateGroupName
        {
            get { return m_certificateGroupName; }
            set { m_certificateGroupName = value; }
        }

        /// <remarks />
        [DataMember(Name="AuthorizationServiceName", IsRequired=false, Order=6)]
        public string AuthorizationServiceName
        {
            get { return m_authorizationServiceName; }
            set { m_authorizationServiceName = value; }
        }
        #endregion
        
        #region IEncodeable Members
        /// <remarks />
        public override ExpandedNodeId TypeId => DataTypeIds.UserTokenSettingsDataType;

        /// <remarks />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.UserTokenSettingsDataType_Encoding_DefaultBinary;

        /// <remarks />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.UserTokenSettingsDataType_Encoding_DefaultXml;

        /// <remarks />
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.WriteEnumerated("TokenType", TokenType);
            encoder.WriteString("IssuedTokenType", IssuedTokenType);
            encoder.WriteString("IssuerEndpointUrl", IssuerEndpointUrl);
            encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
            encoder.WriteString("CertificateGroupName", CertificateGroupName);
            encoder.WriteString("AuthorizationServiceName", AuthorizationServiceName);
            encoder.PopNamespace();
        }

        /// <remarks />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            TokenType = (UserTokenType)decoder.ReadEnumerated("TokenType", typeof(UserTokenType));
            IssuedTokenType = decoder.ReadString("IssuedTokenType");
            IssuerEndpointUrl = decoder.ReadString("IssuerEndpointUrl");
            SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
            CertificateGroupName = decoder.ReadString("CertificateGroupName");
            AuthorizationServiceName = decoder.ReadString("AuthorizationServiceName");
            decoder.PopNamespace();
        }

        /// <remarks />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            var value = encodeable as UserTokenSettingsDataType;
            if (value == null) return false;

            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_tokenType, value.m_tokenType)) return false;
            if (!TypeUtils.IsEqual(m_issuedTokenType, value.m_issuedTokenType)) return false;
            if (!TypeUtils.IsEqual(m_issuerEndpointUrl, value.m_issuerEndpointUrl)) return false;
            if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;
            if (!TypeUtils.IsEqual(m_certificateGroupName, value.m_certificateGroupName)) return false;
            if (!TypeUtils.IsEqual(m_authorizationServiceName, value.m_authorizationServiceName)) return false;
            return true;
        }

        /// <remarks />
        public override object Clone()
        {
            UserTokenSettingsDataType clone = (UserTokenSettingsDataType)base.Clone();
            clone.m_tokenType = (UserTokenType)TypeUtils.Clone(m_tokenType);
            clone.m_issuedTokenType = (string)TypeUtils.Clone(m_issuedTokenType);
            clone.m_issuerEndpointUrl = (string)TypeUtils.Clone(m_issuerEndpointUrl);
            clone.m_securityPolicyUri = (string)TypeUtils.Clone(m_securityPolicyUri);
            clone.m_certificateGroupName = (string)TypeUtils.Clone(m_certificateGroupName);
            clone.m_authorizationServiceName = (string)TypeUtils.Clone(m_authorizationServiceName);
            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
