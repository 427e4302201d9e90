using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region DtlsPubSubConnectionDataType Class
    /// <summary>
    /// The DTLS settings of a PubSub connection.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DtlsPubSubConnectionDataType : IEncodeable, System.ICloneable
    {
        #region Private Fields
        /// <summary>
        /// Initialize overwrites these. After construction only m_serverCipherSuites is non-null,
        /// while the string and the NodeId stay null.
        /// </summary>
        private string m_clientCipherSuite = null;
        private StringCollection m_serverCipherSuites = null;
        private bool m_zeroRTT = false;
        private NodeId m_certificateGroupId = null;
        private bool m_verifyClientCertificate = false;
        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public DtlsPubSubConnectionDataType()
        {
            Initialize();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// The serializer skips the constructor, so this hook restores the defaults before members
        /// are read. A member absent from the payload keeps its default.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
        /// <summary>
        /// ClientCipherSuite and CertificateGroupId start as null and both flags as false. Only the
        /// server cipher suite list gets an empty collection.
        /// </summary>
        private void Initialize()
        {
            m_clientCipherSuite = null;
            m_serverCipherSuites = new StringCollection();
            m_zeroRTT = false;
            m_certificateGroupId = null;
            m_verifyClientCertificate = false;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ClientCipherSuite property.
        /// </summary>
        /// <value>The ClientCipherSuite.</value>
        [DataMember(Name = "ClientCipherSuite", IsRequired = false, Order = 1)]
        public string ClientCipherSuite
        {
            get
            {
                return m_clientCipherSuite;
            }

            set
            {
                // Null is stored as given, so the encoder can receive a null string here.
                m_clientCipherSuite = value;
            }
        }

        /// <summary>
        /// Gets or sets the ServerCipherSuites property.
        /// </summary>
        /// <value>The ServerCipherSuites.</value>
        [DataMember(Name = "ServerCipherSuites", IsRequired = false, Order = 2)]
        public StringCollection ServerCipherSuites
        {
            get
            {
                return m_serverCipherSuites;
            }

            set
            {
                // Null is replaced by an empty collection, so this getter never returns null,
                // unlike ClientCipherSuite and CertificateGroupId.
                m_serverCipherSuites = value;
                if (value == null)
                {
                    m_serverCipherSuites = new StringCollection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ZeroRTT property.
        /// </summary>
        /// <value>The ZeroRTT.</value>
        [DataMember(Name = "ZeroRTT", IsRequired = false, Order = 3)]
        public bool ZeroRTT
        {
            get
            {
                return m_zeroRTT;
            }

            set
            {
                m_zeroRTT = value;
            }
        }

        /// <summary>
        /// Gets or sets the CertificateGroupId property.
        /// </summary>
        /// <value>The CertificateGroupId.</value>
        [DataMember(Name = "CertificateGroupId", IsRequired = false, Order = 4)]
        public NodeId CertificateGroupId
        {
            get
            {
                return m_certificateGroupId;
            }

            set
            {
                // No null substitution here, so CertificateGroupId can be null when it is encoded,
                // compared or cloned.
                m_certificateGroupId = value;
            }
        }

        /// <summary>
        /// Gets or sets the VerifyClientCertificate property.
        /// </summary>
        /// <value>The VerifyClientCertificate.</value>
        [DataMember(Name = "VerifyClientCertificate", IsRequired = false, Order = 5)]
        public bool VerifyClientCertificate
        {
            get
            {
                return m_verifyClientCertificate;
            }

            set
            {
                m_verifyClientCertificate = value;
            }
        }
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Gets the TypeId.
        /// </summary>
        /// <value>The TypeId.</value>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.DtlsPubSubConnectionDataType; }
        }

        /// <summary>
        /// Gets the default binary encoding id.
        /// </summary>
        /// <value>The BinaryEncodingId.</value>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.DtlsPubSubConnectionDataType_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Gets the default XML encoding id.
        /// </summary>
        /// <value>The XmlEncodingId.</value>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.DtlsPubSubConnectionDataType_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes this object using the specified encoder.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public virtual void Encode(IEncoder encoder)
        {
            // Fields are written under the OPC UA XSD namespace, paired with the pop below. The
            // writes must stay in the same order as the reads in Decode, because a binary stream
            // is read by position, not by name.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("ClientCipherSuite", ClientCipherSuite, 0);
            encoder.WriteStringArray("ServerCipherSuites", ServerCipherSuites, 0, 0);
            encoder.WriteBoolean("ZeroRTT", ZeroRTT);
            encoder.WriteNodeId("CertificateGroupId", CertificateGroupId);
            encoder.WriteBoolean("VerifyClientCertificate", VerifyClientCertificate);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes this object using the specified decoder.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            // Reads follow the same order as the writes in Encode.
            ClientCipherSuite = decoder.ReadString("ClientCipherSuite", 0);
            // Assigned through the property, so a null array from the decoder becomes an empty
            // collection.
            ServerCipherSuites = decoder.ReadStringArray("ServerCipherSuites", 0, 0);
            ZeroRTT = decoder.ReadBoolean("ZeroRTT");
            CertificateGroupId = decoder.ReadNodeId("CertificateGroupId");
            VerifyClientCertificate = decoder.ReadBoolean("VerifyClientCertificate");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="encodeable">The object that should be compared.</param>
        /// <returns>
        /// 	<c>true</c> if the specified object is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // A null argument or any other encodeable type casts to null and is reported as
            // unequal.
            DtlsPubSubConnectionDataType value = encodeable as DtlsPubSubConnectionDataType;

            if (value == null)
            {
                return false;
            }

            // Fields are compared in turn, and the first mismatch returns false.
            if (!TypeUtils.IsEqual(m_clientCipherSuite, value.m_clientCipherSuite)) return false;
            if (!TypeUtils.IsEqual(m_serverCipherSuites, value.m_serverCipherSuites)) return false;
            if (!TypeUtils.IsEqual(m_zeroRTT, value.m_zeroRTT)) return false;
            if (!TypeUtils.IsEqual(m_certificateGroupId, value.m_certificateGroupId)) return false;
            if (!TypeUtils.IsEqual(m_verifyClientCertificate, value.m_verifyClientCertificate)) return false;

            return true;
        }

        /// <summary>
        /// Clones this object using a "deep" copy.
        /// </summary>
        /// <returns>A clone of the object.</returns>
        public virtual object Clone()
        {
            // MemberwiseClone already copies the two flags and the string reference. Each field is
            // then reassigned from TypeUtils.Clone, so the cipher suite list and the NodeId are
            // not shared with the original.
            DtlsPubSubConnectionDataType copy = (DtlsPubSubConnectionDataType)MemberwiseClone();

            copy.m_clientCipherSuite = (string)TypeUtils.Clone(m_clientCipherSuite);
            copy.m_serverCipherSuites = (StringCollection)TypeUtils.Clone(m_serverCipherSuites);
            copy.m_zeroRTT = (bool)TypeUtils.Clone(m_zeroRTT);
            copy.m_certificateGroupId = (NodeId)TypeUtils.Clone(m_certificateGroupId);
            copy.m_verifyClientCertificate = (bool)TypeUtils.Clone(m_verifyClientCertificate);

            return copy;
        }
        #endregion
    }
    #endregion

    #region DtlsPubSubConnectionDataTypeCollection Class
    /// <summary>
    /// A strongly-typed collection of DtlsPubSubConnectionDataType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDtlsPubSubConnectionDataType", Namespace = Namespaces.OpcUaXsd, ItemName = "DtlsPubSubConnectionDataType")]
    public class DtlsPubSubConnectionDataTypeCollection : List<DtlsPubSubConnectionDataType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DtlsPubSubConnectionDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        /// <param name="capacity">capacity</param>
        public DtlsPubSubConnectionDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">Another collection</param>
        public DtlsPubSubConnectionDataTypeCollection(IEnumerable<DtlsPubSubConnectionDataType> collection) : base(collection) {}
        #endregion
        #region Static Operators

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert</param>
        public static implicit operator DtlsPubSubConnectionDataTypeCollection(DtlsPubSubConnectionDataType[] values)
        {
            // A null array becomes an empty collection, never null.
            if (values != null)
            {
                return new DtlsPubSubConnectionDataTypeCollection(values);
            }

            return new DtlsPubSubConnectionDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert</param>
        public static explicit operator DtlsPubSubConnectionDataType[](DtlsPubSubConnectionDataTypeCollection values)
        {
            // A null collection gives a null array, so for null this is not the inverse of the
            // implicit conversion above.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion
        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity is preset to Count so the list never regrows. Each element is cloned,
            // so the copy holds no references to this collection's items.
            DtlsPubSubConnectionDataTypeCollection clone = new DtlsPubSubConnectionDataTypeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((DtlsPubSubConnectionDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
