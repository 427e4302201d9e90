#pragma warning disable 1591

namespace NormeTra.UaBase
{
    #region TransmitQosPriorityDataType Class
    #if (!OPCUA_EXCLUDE_TransmitQosPriorityDataType)

    /// <summary>
    /// A TransmitQos entry that specifies a priority number by label.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class TransmitQosPriorityDataType : TransmitQosDataType
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public TransmitQosPriorityDataType()
        {
            Initialize();
        }

        /// <summary>
        /// Called by the .NET framework during deserialization.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        private void Initialize(System.Runtime.Serialization.StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
            m_priorityLabel = null;
        }
        #endregion

        #region Private Fields
        private string m_priorityLabel;
        #endregion
        
        #region Public Properties
        
        /// <summary>
        /// The priority to assigned to the message published.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "PriorityLabel", IsRequired = false, Order = 1)]
        public string PriorityLabel
        {
            get { return m_priorityLabel;  }
            set { m_priorityLabel = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The identifier for the data type.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.TransmitQosPriorityDataType; }
        }

        /// <summary>
        /// The identifier for the data type stored in the binary encoding.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.TransmitQosPriorityDataType_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// The identifier for the data type stored in the XML encoding.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.TransmitQosPriorityDataType_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Writes the object to the encoder.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.WriteString("PriorityLabel", PriorityLabel, 0);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Reads the object from the decoder.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            PriorityLabel = decoder.ReadString("PriorityLabel", 0);
            decoder.PopNamespace();
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object.
        /// </summary>
        /// <param name="encodeable">The encodeable.</param>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            TransmitQosPriorityDataType value = encodeable as TransmitQosPriorityDataType;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_priorityLabel, value.m_priorityLabel)) return false;

            return true;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
            TransmitQosPriorityDataType clone = (TransmitQosPriorityDataType)base.Clone();

            clone.m_priorityLabel = (string)TypeUtils.Clone(this.m_priorityLabel);

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
#pragma warning restore 1591
