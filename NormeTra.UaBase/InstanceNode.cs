using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <remarks />
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class InstanceNode : Node
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public InstanceNode()
        {
            Initialize();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
        }
        #endregion
 
        #region Public Methods
        /// <summary>
        /// Gets the id used to identify the type in a binary encoded node.
        /// </summary>
        public override ExpandedNodeId TypeId => DataTypeIds.InstanceNode;
        
        /// <summary>
        /// Gets the identifier for the default binary encoding for the type.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.InstanceNode_Encoding_DefaultBinary;

        /// <summary>
        /// Gets the identifier for the default Xml encoding for the type.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId => ObjectIds.InstanceNode_Encoding_DefaultXml;
        
        /// <summary>
        /// Encodes the object a stream.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.PopNamespace();
        }
        
        /// <summary>
        /// Decodes the object from a stream.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            decoder.PopNamespace();
        }
        
        /// <summary>
        /// An overrideable version of the IsEqual.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if ((object)this == encodeable) return true;
            
            if (!(encodeable is InstanceNode)) return false;

            if (!base.IsEqual(encodeable)) return false;
            return true;
        }
        
        /// <summary>
        /// Returns a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
            return (InstanceNode)base.Clone();
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// Gets or sets the parent node identifier.
        /// </summary>
        /// <value>The parent node identifier.</value>
        public NodeId ParentNodeId { get; set; } = null!;

        /// <summary>
        /// Gets or sets the type definition identifier.
        /// </summary>
        /// <value>The type definition identifier.</value>
        public NodeId TypeDefinitionId { get; set; } = null!;

        /// <summary>
        /// Gets or sets the modelling rule identifier.
        /// </summary>
        /// <value>The modelling rule identifier.</value>
        public NodeId ModellingRuleId { get; set; } = null!;
        #endregion
    }

    /// <summary>
    /// A collection of InstanceNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfInstanceNode", Namespace = Namespaces.OpcUaXsd, ItemName = "InstanceNode")]
    public class InstanceNodeCollection : List<InstanceNode>, ICloneable
    {    
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public InstanceNodeCollection() { }

        /// <summary>
        /// Initializes the collection with a capacity.
        /// </summary>
        public InstanceNodeCollection(int capacity) : base(capacity) { }
		
		/// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public InstanceNodeCollection(IEnumerable<InstanceNode> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
		/// <param name="values">The values.</param>
        /// <returns>A InstanceNodeCollection</returns>
        public static implicit operator InstanceNodeCollection(InstanceNode[]? values)
        {
            if (values != null)
            {
                return new InstanceNodeCollection(values);
            }
            return new InstanceNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
		/// <param name="values">The values.</param>
        /// <returns>A InstanceNode[]</returns>
        public static explicit operator InstanceNode[]?(InstanceNodeCollection? values)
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
            InstanceNodeCollection clone = new InstanceNodeCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((InstanceNode)TypeUtils.Clone(this[ii]));
            }
            return clone;                    
        }
        #endregion
    }
}
