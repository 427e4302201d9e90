using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region CloseSessionResponse Class
    #if (!OPCUA_EXCLUDE_CloseSessionResponse)
    /// <summary>
    /// The response to a request to close a session with the server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CloseSessionResponse : IEncodeable, ICloneable, IServiceResponse
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public CloseSessionResponse()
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
            m_responseHeader = new ResponseHeader();
        }
        #endregion
        
        #region Public Members
        /// <summary>
        /// The response header for the service.
        /// </summary>
        [DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
        public ResponseHeader ResponseHeader
        {
            get { return m_responseHeader;  }
            set { m_responseHeader = value; }
        }
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// The identifier for the message class.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.CloseSessionResponse; }
        }

        /// <summary>
        /// The identifier for the message binary encoding.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.CloseSessionResponse_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// The identifier for the message XML encoding.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.CloseSessionResponse_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the message.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if two objects are equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }
            
            CloseSessionResponse value = encodeable as CloseSessionResponse;
            
            if (value == null)
            {
                return false;
            }
            
            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;

            return true;
        }

        /// <summary>
        /// Creates a copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            CloseSessionResponse clone = (CloseSessionResponse)this.MemberwiseClone();
            
            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);

            return clone;
        }
        #endregion

        #region Private Fields
        private ResponseHeader m_responseHeader;
        #endregion
    }
    #endif
    #endregion
}
