using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region DeleteSubscriptionsResponse Class
    /// <summary>
    /// The delete subscriptions operation response class
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteSubscriptionsResponse : IEncodeable, System.ICloneable, IServiceResponse
    {
        #region Private Fields
        /// <summary>
        /// Initialize assigns all three fields in both the constructor and the deserialization
        /// hook, so these null initializers never reach a caller.
        /// </summary>
        private ResponseHeader m_responseHeader = null;
        private StatusCodeCollection m_results = null;
        private DiagnosticInfoCollection m_diagnosticInfos = null;
        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor
        /// </summary>
        public DeleteSubscriptionsResponse()
        {
            Initialize();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// DataContractSerializer builds the object without running the constructor, so this hook
        /// sets the defaults before members are read. A member missing from the payload (none is
        /// required) then keeps its default instead of staying null.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// The constructor and the deserialization hook both call this, so both start from the same
        /// state: a fresh header and two empty collections.
        /// </summary>
        private void Initialize()
        {
            m_responseHeader = new ResponseHeader();
            m_results = new StatusCodeCollection();
            m_diagnosticInfos = new DiagnosticInfoCollection();
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets or sets the ResponseHeader property.
        /// </summary>
        /// <value>The ResponseHeader.</value>
        [DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
        public ResponseHeader ResponseHeader
        {
            get { return m_responseHeader; }
            // Unlike the collection setters, this one stores null as given, so ResponseHeader can
            // be null after assignment and is then handed unchanged to the encoder.
            set { m_responseHeader = value; }
        }

        /// <summary>
        /// Gets or sets the Results property.
        /// </summary>
        /// <value>The Results.</value>
        [DataMember(Name = "Results", IsRequired = false, Order = 2)]
        public StatusCodeCollection Results
        {
            get
            {
                return m_results;
            }

            set
            {
                // Null is replaced by an empty collection, so the getter never returns null and
                // Encode needs no null check for this field.
                m_results = value;
                if (value == null)
                {
                    m_results = new StatusCodeCollection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the DiagnosticInfos property.
        /// </summary>
        /// <value>The DiagnosticInfos.</value>
        [DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 3)]
        public DiagnosticInfoCollection DiagnosticInfos
        {
            get
            {
                return m_diagnosticInfos;
            }

            set
            {
                // Same rule as Results: assigning null leaves an empty collection.
                m_diagnosticInfos = value;
                if (value == null)
                {
                    m_diagnosticInfos = new DiagnosticInfoCollection();
                }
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
            get { return DataTypeIds.DeleteSubscriptionsResponse; }
        }

        /// <summary>
        /// Gets the default binary encoding id.
        /// </summary>
        /// <value>The BinaryEncodingId.</value>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.DeleteSubscriptionsResponse_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Gets the default XML encoding id.
        /// </summary>
        /// <value>The XmlEncodingId.</value>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.DeleteSubscriptionsResponse_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes this object using the specified encoder.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public virtual void Encode(IEncoder encoder)
        {
            // Fields are written under the OPC UA XSD namespace, and this push must be paired with
            // the pop below. The writes must stay in the same order as the reads in Decode,
            // because a binary stream carries no field names.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteEncodeable("ResponseHeader", this.ResponseHeader, typeof(ResponseHeader));

            encoder.WriteStatusCodeArray("Results", Results, 0 );
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos, 0 );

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
            this.ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);

            // Assigning through the properties means a null array from the decoder ends up as an
            // empty collection.
            Results = decoder.ReadStatusCodeArray("Results", 0);
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos", 0);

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

            // The cast gives null both for a null argument and for any other encodeable type, so
            // either case compares unequal.
            DeleteSubscriptionsResponse value = encodeable as DeleteSubscriptionsResponse;

            if (value == null)
            {
                return false;
            }

            // The comparison stops at the first field that differs.
            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
            if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
            if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;

            return true;
        }

        /// <summary>
        /// Clones this object using a "deep" copy.
        /// </summary>
        /// <returns>A clone of the object.</returns>
        public virtual object Clone()
        {
            // MemberwiseClone copies every field shallowly. Each reference field is then replaced
            // by its own clone, so the copy and the original share no header or collection.
            DeleteSubscriptionsResponse copy = (DeleteSubscriptionsResponse)MemberwiseClone();

            copy.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
            copy.m_results = (StatusCodeCollection)TypeUtils.Clone(m_results);
            copy.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

            return copy;
        }
        #endregion
    }
    #endregion

    #region DeleteSubscriptionsResponseCollection Class
    /// <summary>
    /// A strongly-typed collection of DeleteSubscriptionsResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteSubscriptionsResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "DeleteSubscriptionsResponse")]
    public class DeleteSubscriptionsResponseCollection : List<DeleteSubscriptionsResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DeleteSubscriptionsResponseCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        /// <param name="capacity">capacity</param>
        public DeleteSubscriptionsResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        /// <param name="collection">Another collection</param>
        public DeleteSubscriptionsResponseCollection(IEnumerable<DeleteSubscriptionsResponse> collection) : base(collection) {}
        #endregion
        #region Static Operators

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert</param>
        public static implicit operator DeleteSubscriptionsResponseCollection(DeleteSubscriptionsResponse[] values)
        {
            // A null array becomes an empty collection, never null.
            if (values != null)
            {
                return new DeleteSubscriptionsResponseCollection(values);
            }

            return new DeleteSubscriptionsResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert</param>
        public static explicit operator DeleteSubscriptionsResponse[](DeleteSubscriptionsResponseCollection values)
        {
            // Unlike the implicit conversion, a null collection gives a null array. A null array
            // converted to a collection and back therefore comes out as an empty array, not null.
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
            // The capacity is preset to Count, so adding the clones never grows the list. Each
            // element is cloned rather than shared.
            DeleteSubscriptionsResponseCollection clone = new DeleteSubscriptionsResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((DeleteSubscriptionsResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
