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
	/// A PublishedActionDataType of type PublishedActionMethodDataType.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class PublishedActionMethodDataType : PublishedActionDataType
    {
        #region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedActionMethodDataType() 
        {
			// This runs after the base constructor has initialized the inherited members; it only
			// adds the ActionMethods default.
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
            // DataContractSerializer skips constructors, so this sets ActionMethods before members
            // are read. The base class has its own hook for the inherited members.
            Initialize();
        }

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
			m_actionMethods = new ActionMethodDataTypeCollection();
		}
		#endregion
        
		#region Public Properties

        /// <summary>
        /// A member with name ActionMethods.
        /// </summary>
		[DataMember(Name = "ActionMethods", IsRequired = false, Order = 1)]
		public ActionMethodDataTypeCollection ActionMethods
		{
			get { return m_actionMethods; }
            set
			{ 
				m_actionMethods = value; 
				
				// Null becomes an empty collection, so Encode can call ToArray without a check.
				if (value == null)
				{
					m_actionMethods = new ActionMethodDataTypeCollection();
				}
			}
		}
		#endregion

        #region Public Overrides
        /// <summary>
        /// Gets the type id.
        /// </summary>
        public override ExpandedNodeId TypeId { get { return DataTypeIds.PublishedActionMethodDataType; }}
        
        /// <summary>
        /// Gets the binary type id.
        /// </summary>
		public override ExpandedNodeId BinaryEncodingId 
		{
			get { return ObjectIds.PublishedActionMethodDataType_Encoding_DefaultBinary; }
		}

        /// <summary>
        /// Gets the xml type id.
        /// </summary>
		public override ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.PublishedActionMethodDataType_Encoding_DefaultXml; }
		}

        /// <summary>
        /// Encodes the object.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
			// The inherited members come first on the wire and ActionMethods follows. Decode must
			// keep the same order.
			base.Encode(encoder);
			
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The name "ActionMethods" must match the one Decode reads.
			encoder.WriteEncodeableArray("ActionMethods", this.ActionMethods.ToArray(), typeof(ActionMethodDataType));
			// Pairs with the PushNamespace above.
			encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
			base.Decode(decoder);
			
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			
			// A null array from the decoder ends as an empty collection through the setter.
			this.ActionMethods = (ActionMethodDataTypeCollection)(ActionMethodDataType[])decoder.ReadEncodeableArray("ActionMethods", typeof(ActionMethodDataType));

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

			// Null, or an object that is not a PublishedActionMethodDataType, compares unequal.
			PublishedActionMethodDataType value = encodeable as PublishedActionMethodDataType;
			
			if (value == null)
			{
				return false;
			}

			// The base comparison covers RequestDataSetMetaData and ActionTargets; only
			// ActionMethods is checked here.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_actionMethods, value.m_actionMethods)) return false;

			return true;
		}

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
			PublishedActionMethodDataType clone = (PublishedActionMethodDataType)base.Clone();

			// base.Clone has already deep-copied the inherited fields; this replaces the shared
			// ActionMethods reference with a copy.
			clone.m_actionMethods = (ActionMethodDataTypeCollection)TypeUtils.Clone(this.m_actionMethods);

			return clone;
		}
        #endregion
        
        #region Private Fields
		private ActionMethodDataTypeCollection m_actionMethods;
		#endregion
    }

    /// <summary>
    /// A collection of PublishedActionMethodDataType objects.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfPublishedActionMethodDataType", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
        ItemName = "PublishedActionMethodDataType")] 
    public class PublishedActionMethodDataTypeCollection : List<PublishedActionMethodDataType>, ICloneable
    {
         #region Public Methods
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public PublishedActionMethodDataTypeCollection() {}
                
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public PublishedActionMethodDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public PublishedActionMethodDataTypeCollection(IEnumerable<PublishedActionMethodDataType> collection) : base(collection) {}
        
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator PublishedActionMethodDataTypeCollection(PublishedActionMethodDataType[] values)
        {
            // A null array yields an empty collection, never null.
            if (values != null)
            {
                return new PublishedActionMethodDataTypeCollection(values);
            }

            return new PublishedActionMethodDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator PublishedActionMethodDataType[](PublishedActionMethodDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Unlike the array-to-collection conversion, a null collection stays null here.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            PublishedActionMethodDataTypeCollection clone = new PublishedActionMethodDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Deep copy per element; the capacity preset above avoids regrowth.
                clone.Add((PublishedActionMethodDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
