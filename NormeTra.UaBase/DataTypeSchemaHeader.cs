#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A set of DataTypes in a schema
    /// </summary>
    [DataContract(Namespace = NormeTra.UaBase.Namespaces.OpcUaXsd)]
    public class DataTypeSchemaHeader : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public DataTypeSchemaHeader()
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
            // DataContractSerializer does not run constructors. This callback gives a deserialized
            // object the same non-null collections before any member is assigned.
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
            m_namespaces = new StringCollection();
            m_structureDataTypes = new StructureDescriptionCollection();
            m_enumDataTypes = new EnumDescriptionCollection();
            m_simpleDataTypes = new SimpleTypeDescriptionCollection();
        }
        #endregion
 
        #region Public Properties
        /// <summary>
        /// Gets or sets the namespaces.
        /// </summary>
        /// <value>The namespaces.</value>
        [DataMember(Name = "Namespaces", IsRequired = false, Order = 1)]
        public StringCollection Namespaces
        {
            get
            {
                return m_namespaces;
            }
            
            set
            {
                m_namespaces = value;

                // Null is replaced with an empty collection, so the getter never returns null and
                // EncodeCore can call ToArray without a check. The other three setters keep the
                // same rule.
                if (value == null)
                {
                    m_namespaces = new StringCollection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the structure data types.
        /// </summary>
        /// <value>The structure data types.</value>
        [DataMember(Name = "StructureDataTypes", IsRequired = false, Order = 2)]
        public StructureDescriptionCollection StructureDataTypes
        {
            get
            {
                return m_structureDataTypes;
            }
            
            set
            {
                m_structureDataTypes = value;

                if (value == null)
                {
                    m_structureDataTypes = new StructureDescriptionCollection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the enum data types.
        /// </summary>
        /// <value>The enum data types.</value>
        [DataMember(Name = "EnumDataTypes", IsRequired = false, Order = 3)]
        public EnumDescriptionCollection EnumDataTypes
        {
            get
            {
                return m_enumDataTypes;
            }
            
            set
            {
                m_enumDataTypes = value;

                if (value == null)
                {
                    m_enumDataTypes = new EnumDescriptionCollection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the simple data types.
        /// </summary>
        /// <value>The simple data types.</value>
        [DataMember(Name = "SimpleDataTypes", IsRequired = false, Order = 4)]
        public SimpleTypeDescriptionCollection SimpleDataTypes
        {
            get
            {
                return m_simpleDataTypes;
            }
            
            set
            {
                m_simpleDataTypes = value;

                if (value == null)
                {
                    m_simpleDataTypes = new SimpleTypeDescriptionCollection();
                }
            }
        }
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Gets the id used to identify the type in a binary encoded node.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.DataTypeSchemaHeader;
        
        /// <summary>
        /// Gets the identifier for the default binary encoding for the type.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId => NodeId.Null;

        /// <summary>
        /// Gets the identifier for the default Xml encoding for the type.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId => NodeId.Null;
        
        /// <summary>
        /// Encodes the object a stream.
        /// </summary>
        public void Encode(IEncoder encoder)
        {
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            encoder.WriteStringArray("Namespaces", this.Namespaces, 0, 0);
            // The mapping tables are built from the Namespaces array just written, so every
            // namespace index inside the fields EncodeCore writes refers to this header's own
            // list. Namespaces must stay the first field written, and Decode reads it first for
            // the same reason: the reader needs the table before it meets any index.
            encoder.PushMappingTables(new NamespaceTable(this.Namespaces), null);
            
            try
            {
                EncodeCore(encoder);
                encoder.PopNamespace();
            }
            finally
            {
                // This is in finally so the tables pushed above are popped even when EncodeCore
                // throws. Otherwise they would stay in effect for whatever the encoder writes
                // next.
                encoder.PopMappingTables();
            }
        }

        /// <summary>
        /// Encodes the fields specific to class. Preserves sub typing.
        /// </summary>
        protected virtual void EncodeCore(IEncoder encoder)
        {
            // EncodeCore pushes and pops its own namespace so it also works when it is called
            // without Encode, as PopulateNamespaces does.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            // The three arrays follow Namespaces and precede any subclass field. DecodeCore reads
            // them in the same order, which a field-order encoding such as OPC UA Binary depends
            // on.
            encoder.WriteEncodeableArray("StructureDataTypes", this.StructureDataTypes.ToArray(), typeof(StructureDescription), 0);
            encoder.WriteEncodeableArray("EnumDataTypes", this.EnumDataTypes.ToArray(), typeof(EnumDescription), 0);
            encoder.WriteEncodeableArray("SimpleDataTypes", this.SimpleDataTypes.ToArray(), typeof(SimpleTypeDescription), 0);
            encoder.PopNamespace();
        }
        
        /// <summary>
        /// Decodes the object from a stream.
        /// </summary>
        public void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            this.Namespaces = decoder.ReadStringArray("Namespaces", 0, 0);
            // Namespaces is read through its setter, so a null array has already become an empty
            // collection here. The NamespaceTable is therefore never built from null.
            decoder.PushMappingTables(new NamespaceTable(this.Namespaces), null);
            
            try
            {
                DecodeCore(decoder);
                decoder.PopNamespace();
            }
            finally
            {
                decoder.PopMappingTables();
            }
        }
        
        /// <summary>
        /// Decodes the specific fields for the class. Preserves sub typing.
        /// </summary>
        protected virtual void DecodeCore(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            // The array goes through the collection's implicit operator, which turns a null array
            // into an empty collection. The three lists are therefore non-null after decoding.
            this.StructureDataTypes = (StructureDescriptionCollection)(StructureDescription[])decoder.ReadEncodeableArray("StructureDataTypes", typeof(StructureDescription), 0);
            this.EnumDataTypes = (EnumDescriptionCollection)(EnumDescription[])decoder.ReadEncodeableArray("EnumDataTypes", typeof(EnumDescription), 0);
            this.SimpleDataTypes = (SimpleTypeDescriptionCollection)(SimpleTypeDescription[])decoder.ReadEncodeableArray("SimpleDataTypes", typeof(SimpleTypeDescription), 0);
            decoder.PopNamespace();
        }
        
        /// <summary>
        /// An overrideable version of the IsEqual.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if ((object)this == encodeable) return true;
            
            // A DataSetMetaDataType also passes this cast, and then only the four header fields
            // are compared.
            DataTypeSchemaHeader value = encodeable as DataTypeSchemaHeader;

            if (value == null) return false;

            if (!TypeUtils.IsEqual(m_namespaces, value.m_namespaces)) return false;
            if (!TypeUtils.IsEqual(m_structureDataTypes, value.m_structureDataTypes)) return false;
            if (!TypeUtils.IsEqual(m_enumDataTypes, value.m_enumDataTypes)) return false;
            if (!TypeUtils.IsEqual(m_simpleDataTypes, value.m_simpleDataTypes)) return false;
            return true;
        }
        
        /// <summary>
        /// Updates the NamespaceTable with all namespaces that are referenced by the types in the schema.
        /// </summary>
        public void PopulateNamespaces(MessageContext context)
        {
            // Only EncodeCore is run, so neither the Namespaces array nor the mapping tables of
            // Encode take part. EncodeCore is virtual, so fields added by a subclass such as
            // DataSetMetaDataType are visited as well.
            var inspector = new EncodeableInspector(context);
            EncodeCore(inspector);

            foreach (string ns in inspector.CurrentNamespaceTable)
            {
                // The base OPC UA namespace always holds index 0 of a namespace table and is never
                // listed in Namespaces. Contains keeps the list free of duplicates, so a second
                // call on the same content adds nothing. New entries go to the end, in the order
                // the inspector lists them.
                if(ns != "http://opcfoundation.org/UA/" && !this.Namespaces.Contains(ns)) 
                {
                    this.Namespaces.Add(ns); 
                }
            }
        }
        
        /// <summary>
        /// Returns a deep copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone keeps the runtime type, which lets DataSetMetaDataType.Clone cast
            // the result of base.Clone to its own type. The four collection fields are then
            // reassigned from TypeUtils.Clone instead of keeping the references MemberwiseClone
            // copied.
            DataTypeSchemaHeader clone = (DataTypeSchemaHeader)this.MemberwiseClone();
            clone.m_namespaces = (StringCollection)TypeUtils.Clone(m_namespaces);
            clone.m_structureDataTypes = (StructureDescriptionCollection)TypeUtils.Clone(m_structureDataTypes);
            clone.m_enumDataTypes = (EnumDescriptionCollection)TypeUtils.Clone(m_enumDataTypes);
            clone.m_simpleDataTypes = (SimpleTypeDescriptionCollection)TypeUtils.Clone(m_simpleDataTypes);
            return clone;
        }
        #endregion
        
        #region Private Fields
        private StringCollection m_namespaces;
        private StructureDescriptionCollection m_structureDataTypes;
        private EnumDescriptionCollection m_enumDataTypes;
        private SimpleTypeDescriptionCollection m_simpleDataTypes;
        #endregion
    }
        
    /// <summary>
    /// A collection of DataTypeSchemaHeader objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDataTypeSchemaHeader", Namespace = Namespaces.OpcUaXsd, ItemName = "DataTypeSchemaHeader")]
    public class DataTypeSchemaHeaderCollection : List<DataTypeSchemaHeader>, ICloneable
    {    
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DataTypeSchemaHeaderCollection() { }

        /// <summary>
        /// Initializes the collection with a capacity.
        /// </summary>
        public DataTypeSchemaHeaderCollection(int capacity) : base(capacity) { }
		
		/// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public DataTypeSchemaHeaderCollection(IEnumerable<DataTypeSchemaHeader> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
		/// <param name="values">The values.</param>
        /// <returns>A DataTypeSchemaHeaderCollection</returns>
        public static implicit operator DataTypeSchemaHeaderCollection(DataTypeSchemaHeader[] values)
        {
            // A null array yields an empty collection rather than null. After this conversion, a
            // null array and an empty one cannot be told apart.
            if (values!= null)
            {
                return new DataTypeSchemaHeaderCollection(values);
            }
            return new DataTypeSchemaHeaderCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
		/// <param name="values">The values.</param>
        /// <returns>A DataTypeSchemaHeader[]</returns>
        public static explicit operator DataTypeSchemaHeader[](DataTypeSchemaHeaderCollection values)
        {
            // The reverse direction keeps null: a null collection gives a null array.
            if (values!= null)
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
            // Capacity is preset to Count so the adds below never grow the list. Each element is
            // passed through TypeUtils.Clone on its own, and the order is kept.
            DataTypeSchemaHeaderCollection clone = new DataTypeSchemaHeaderCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((DataTypeSchemaHeader)TypeUtils.Clone(this[ii]));
            }
            return clone;                    
        }
        #endregion
    }
}
