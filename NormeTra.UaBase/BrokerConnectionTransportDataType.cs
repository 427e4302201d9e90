using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region BrokerConnectionTransportDataType Class
    #if (!OPCUA_EXCLUDE_BrokerConnectionTransportDataType)
    /// <summary>
    /// Messaging connection for a Broker
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class BrokerConnectionTransportDataType : ConnectionTransportDataType
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public BrokerConnectionTransportDataType()
        {
            Initialize();
        }
        
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
        
        private void Initialize()
        {
            m_resourceUri = null;
            m_authenticationProfileUri = null;
        }
        #endregion
        
        #region Public Members
        /// <summary>
        /// Globally unique Uri specifies a location within an Address Space of the Broker which contains information about the remaining connection parameters.
        /// </summary>
        [DataMember(Name = "ResourceUri", IsRequired = false, Order = 1)]
        public string ResourceUri
        {
            get { return m_resourceUri;  }
            set { m_resourceUri = value; }
        }

        /// <summary>
        /// AuthenticationProfileUri specifies the security mechanism used to authenticate access to the Broker at the specified resource. The Authentication Profile may specify the use of implicit credentials, or explicit credentials, such as a username and password. Refer to Part 7 for a list of valid URIs.
        /// </summary>
        [DataMember(Name = "AuthenticationProfileUri", IsRequired = false, Order = 2)]
        public string AuthenticationProfileUri
        {
            get { return m_authenticationProfileUri;  }
            set { m_authenticationProfileUri = value; }
        }
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// The identifier for the message class.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.BrokerConnectionTransportDataType; }
        }

        /// <summary>
        /// The identifier for the message binary encoding.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.BrokerConnectionTransportDataType_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// The identifier for the message XML encoding.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.BrokerConnectionTransportDataType_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the message.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteString("ResourceUri", ResourceUri, 0u);
            encoder.WriteString("AuthenticationProfileUri", AuthenticationProfileUri, 0u);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            ResourceUri = decoder.ReadString("ResourceUri", 0u);
            AuthenticationProfileUri = decoder.ReadString("AuthenticationProfileUri", 0u);
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if two objects are equal.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }
            
            BrokerConnectionTransportDataType value = encodeable as BrokerConnectionTransportDataType;
            
            if (value == null)
            {
                return false;
            }
            
            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_resourceUri, value.m_resourceUri)) return false;
            if (!TypeUtils.IsEqual(m_authenticationProfileUri, value.m_authenticationProfileUri)) return false;

            return true;
        }

        /// <summary>
        /// Creates a copy of the object.
        /// </summary>
        public override object Clone()
        {
            BrokerConnectionTransportDataType clone = (BrokerConnectionTransportDataType)base.Clone();
            
            clone.m_resourceUri = (string)TypeUtils.Clone(this.m_resourceUri);
            clone.m_authenticationProfileUri = (string)TypeUtils.Clone(this.m_authenticationProfileUri);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_resourceUri;
        private string m_authenticationProfileUri;
        #endregion
    }
    #endif
    #endregion
}
