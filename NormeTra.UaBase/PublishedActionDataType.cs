#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaBase
{       
	/// <summary>
	/// A PublishedDataSetSourceDataType of type PublishedActionDataType.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class PublishedActionDataType : PublishedDataSetSourceDataType
    {
        #region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedActionDataType() 
        {
			// The constructor and the deserialization hook both call Initialize, so both members
			// start non-null however the object is created.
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
            // DataContractSerializer does not run constructors, so this hook sets the defaults
            // before members are read. A member missing from the input keeps its default.
            Initialize();
        }

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
			m_requestDataSetMetaData = new DataSetMetaDataType();
			m_actionTargets = new ActionTargetDataTypeCollection();
		}
		#endregion
        
		#region Public Properties

        /// <summary>
        /// A member with name RequestDataSetMetaData.
        /// </summary>
		[DataMember(Name = "RequestDataSetMetaData", IsRequired = false, Order = 1)]
		public DataSetMetaDataType RequestDataSetMetaData
		{
			get { return m_requestDataSetMetaData; }
			set { m_requestDataSetMetaData = value; }
		}

        /// <summary>
        /// A member with name ActionTargets.
        /// </summary>
		[DataMember(Name = "ActionTargets", IsRequired = false, Order = 2)]
		public ActionTargetDataTypeCollection ActionTargets
		{
			get { return m_actionTargets; }
            set
			{ 
				m_actionTargets = value; 
				
				// Null is replaced by an empty collection, which lets Encode call ToArray on
				// ActionTargets without a null check.
				if (value == null)
				{
					m_actionTargets = new ActionTargetDataTypeCollection();
				}
			}
		}
		#endregion

        #region Public Overrides
        /// <summary>
        /// Gets the type id.
        /// </summary>
        public override ExpandedNodeId TypeId { get { return DataTypeIds.PublishedActionDataType; }}
        
        /// <summary>
        /// Gets the binary type id.
        /// </summary>
		public override ExpandedNodeId BinaryEncodingId 
		{
			get { return ObjectIds.PublishedActionDataType_Encoding_DefaultBinary; }
		}

        /// <summary>
        /// Gets the xml type id.
        /// </summary>
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.PublishedActionDataType_Encoding_DefaultXml; }
		}

        /// <summary>
        /// Encodes the object.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
			// Base members are written first and Decode reads them in the same order, so the two
			// methods must change together.
			base.Encode(encoder);
			
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Field names and order here must match Decode exactly, or a value is read into the
			// wrong member.
			encoder.WriteEncodeable("RequestDataSetMetaData", this.RequestDataSetMetaData, typeof(DataSetMetaDataType));
			encoder.WriteEncodeableArray("ActionTargets", this.ActionTargets.ToArray(), typeof(ActionTargetDataType));
			// Balances the PushNamespace above; both calls must stay paired.
			encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
			base.Decode(decoder);
			
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			
			this.RequestDataSetMetaData = (DataSetMetaDataType)decoder.ReadEncodeable("RequestDataSetMetaData", typeof(DataSetMetaDataType));
			// The array result is cast to the collection type. If that yields null, the setter
			// substitutes an empty collection.
			this.ActionTargets = (ActionTargetDataTypeCollection)(ActionTargetDataType[])decoder.ReadEncodeableArray("ActionTargets", typeof(ActionTargetDataType));

			decoder.PopNamespace();
		}
		
		/// <summary>
        /// Checks if the object is equal to the specified object.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// A null argument or an argument of another type fails the cast and compares unequal.
			PublishedActionDataType value = encodeable as PublishedActionDataType;
			
			if (value == null)
			{
				return false;
			}

			// Base members are compared before the fields of this type.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestDataSetMetaData, value.m_requestDataSetMetaData)) return false;
			if (!TypeUtils.IsEqual(m_actionTargets, value.m_actionTargets)) return false;

			return true;
		}

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
			// The cast requires base.Clone to create an instance of the runtime type. Both fields
			// are then replaced by copies, so the clone and the original share no metadata or
			// targets.
			PublishedActionDataType clone = (PublishedActionDataType)base.Clone();

			clone.m_requestDataSetMetaData = (DataSetMetaDataType)TypeUtils.Clone(this.m_requestDataSetMetaData);
			clone.m_actionTargets = (ActionTargetDataTypeCollection)TypeUtils.Clone(this.m_actionTargets);

			return clone;
		}
        #endregion
        
        #region Private Fields
		private DataSetMetaDataType m_requestDataSetMetaData;
		private ActionTargetDataTypeCollection m_actionTargets;
		#endregion
    }

    /// <summary>
    /// A collection of PublishedActionDataType objects.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfPublishedActionDataType", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
        ItemName = "PublishedActionDataType")] 
    public class PublishedActionDataTypeCollection : List<PublishedActionDataType>, ICloneable
    {
         #region Public Methods
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public PublishedActionDataTypeCollection() {}
                
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public PublishedActionDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public PublishedActionDataTypeCollection(IEnumerable<PublishedActionDataType> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator PublishedActionDataTypeCollection(PublishedActionDataType[] values)
        {
            // A null array becomes an empty collection, while the opposite conversion maps a null
            // collection to null.
            if (values != null)
            {
                return new PublishedActionDataTypeCollection(values);
            }

            return new PublishedActionDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator PublishedActionDataType[](PublishedActionDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            PublishedActionDataTypeCollection clone = new PublishedActionDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone, so the clone and the source
                // share no elements.
                clone.Add((PublishedActionDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
