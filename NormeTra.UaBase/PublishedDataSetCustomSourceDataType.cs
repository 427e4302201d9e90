#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaBase
{
	/// <summary>
	/// A PublishedDataSetSourceDataType of type PublishedDataSetCustomSourceDataType.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class PublishedDataSetCustomSourceDataType : PublishedDataSetSourceDataType
    {
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedDataSetCustomSourceDataType() 
        {
			Initialize();			
		}
        #endregion

		#region Public Methods
        /// <summary>
        /// Called when the object is created.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so defaults are set here before
            // any members are read. Because CyclicDataSet is not required, it stays false when
            // absent from the input.
            Initialize();
        }

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
			m_cyclicDataSet = false;
		}
		#endregion
        
		#region Public Properties

        /// <summary>
        /// A member with name CyclicDataSet.
        /// </summary>
		[DataMember(Name = "CyclicDataSet", IsRequired = false, Order = 1)]
		public bool CyclicDataSet
		{
			get { return m_cyclicDataSet; }
			set { m_cyclicDataSet = value; }
		}
		#endregion

        #region Public Overrides
        /// <summary>
        /// Gets the type id.
        /// </summary>
        public override ExpandedNodeId TypeId { get { return DataTypeIds.PublishedDataSetCustomSourceDataType; }}
        
        /// <summary>
        /// Gets the binary type id.
        /// </summary>
		public override ExpandedNodeId BinaryEncodingId 
		{
			get { return ObjectIds.PublishedDataSetCustomSourceDataType_Encoding_DefaultBinary; }
		}

        /// <summary>
        /// Gets the xml type id.
        /// </summary>
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.PublishedDataSetCustomSourceDataType_Encoding_DefaultXml; }
		}
        
        /// <summary>
        /// Encodes the object.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
			// Base members are written first; Decode must read them in this same order.
			base.Encode(encoder);
			
			// Field names are qualified by the types namespace while this class's own members are
			// written. The matching pop restores the caller's namespace.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteBoolean("CyclicDataSet", this.CyclicDataSet);
			encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
			base.Decode(decoder);
			
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			
			this.CyclicDataSet = decoder.ReadBoolean("CyclicDataSet");

			decoder.PopNamespace();
		}
		
		/// <summary>
        /// Checks if the object is equal to the specified object.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
			// The same instance is equal to itself without comparing any fields.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PublishedDataSetCustomSourceDataType value = encodeable as PublishedDataSetCustomSourceDataType;
			
			// The cast yields null for a null argument or an unrelated type, and both count as
			// unequal.
			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_cyclicDataSet, value.m_cyclicDataSet)) return false;

			return true;
		}

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
			// The copy is built by the base, so the cast throws InvalidCastException unless
			// base.Clone creates an instance of this type.
			PublishedDataSetCustomSourceDataType clone = (PublishedDataSetCustomSourceDataType)base.Clone();

			clone.m_cyclicDataSet = (bool)TypeUtils.Clone(this.m_cyclicDataSet);

			return clone;
		}
        #endregion
        
        #region Private Fields
		private bool m_cyclicDataSet;
		#endregion
    }
}
