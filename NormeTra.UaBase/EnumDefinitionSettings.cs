#region Using Directives
using System;
using System.Collections.Generic;
#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A class representing the settings for a EnumDefinition.
    /// </summary>
    public class EnumDefinitionSettings : IEnumDefinitionSettings
    {
        #region Public Members
        
        /// <summary>
        /// Gets or sets the collection of enumeration fields that make up enumeration.
        /// </summary>
        /// <value>The fields.</value> 
        public EnumFieldCollection Fields { get; set; }

        #endregion

        #region IDataTypeDefinitionSettings implementation

        /// <summary>
        /// Converts the definition settings to the data type node encoding.
        /// </summary>
        /// <param name="messageEncoding">The encoding for the response message.</param>
        /// <returns>Returns the ExtensionObject containing the encoded DataTypeDefinitionDataType</returns>
        public virtual ExtensionObject ToExtensionObject(RequestEncoding messageEncoding)
        {
            EnumDefinitionDataType dataTypeDefinition = new EnumDefinitionDataType() { Fields = Fields };		
            return new ExtensionObject(dataTypeDefinition);	
        }
        #endregion
    }

    /// <summary>
    /// A class representing a field of a structured data type
    /// </summary>
    public class StructureFieldDataSettings : ICloneable
    {
        #region Private Fields
        private UInt32Collection m_arrayDimensions;
        private bool m_isOptional;
        private bool m_allowSubtypes;
        #endregion

        #region Additional Initializations
        /// <summary>
        /// Intializes an instance of the <see cref="StructureFieldDataSettings"/> class with
        /// a StructureFieldDataType.
        /// </summary>
        /// <param name="field">Structure field data type.</param> 
        /// <returns>Returns the StructureFieldDataSettings.</returns> 
        public static implicit operator StructureFieldDataSettings(StructureFieldDataType field)
        {
            return new StructureFieldDataSettings()
            {
                Name = field.Name,
                Description = field.Description,
                DataType = field.DataType,
                ValueRank = field.ValueRank,
                ArrayDimensions = field.ArrayDimensions,
                MaxStringLength = field.MaxStringLength,
                IsOptional = field.IsOptional,
                AllowSubtypes = false
            };
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Gets or sets the name of this field.
        /// </summary>
        /// <value>The name.</value> 
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of this field.
        /// </summary>
        /// <value>The description.</value> 
        public LocalizedText Description { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the structured data type that makes up the structure.
        /// </summary>
        /// <value>The data type identifier.</value> 
        public NodeId DataType { get; set; }

        /// <summary>
        /// Gets or sets the value rank of the data type of the node.
        /// </summary>
        /// <value>The value rank.</value> 
        public int ValueRank { get; set; }

        /// <summary>
        /// Gets or sets the array dimensions of the data type of the node.
        /// </summary>
        /// <value>The array dimensions.</value> 
        public UInt32Collection ArrayDimensions
        {
            get
            {
                return m_arrayDimensions;
            }

            set
            {
                m_arrayDimensions = value;
                if (value == null)
                {
                    m_arrayDimensions = new UInt32Collection();
                }
            }

        }

        /// <summary>
        /// Gets or sets the maximum length of a string in the structure.
        /// </summary>
        /// <value>The maximum string length.</value> 
        public uint MaxStringLength { get; set; }

        /// <summary>
        /// Gets or sets a field, which is marked as optional in the TypeDefinition.
        /// </summary>
        /// <value>true, if the field is optional.</value> 
        /// <exception cref="System.Exception">Setting IsOptional not supported if AllowSubtypes is true</exception> 
        public bool IsOptional
        {
            get
            {
                return m_isOptional;
            }

            set
            {
                if (value && m_allowSubtypes)
                {
                    throw new Exception("Setting IsOptional not supported if AllowSubtypes is true");
                }

                m_isOptional = value;
            }
        }

        /// <summary>
        /// Gets or sets a field, which allows specification of a field of a subtype of the DataType.
        /// </summary>
        /// <value>true, if subtypes of the DataType are allowed.</value> 
        /// <exception cref="System.Exception">Setting IsOptional not supported if AllowSubtypes is true</exception> 
        /// <remarks>
        /// Allows the SubTypes of the Datatypes to be added and also their data and not just Base Datatypes.If no other requests has to be made all the data of 
        /// the subtypes also has to be send. In OPC UA these subtype fields are also called "StructFieldType”
        /// </remarks>
        public bool AllowSubtypes
        {
            get
            {
                return m_allowSubtypes;
            }

            set
            {
                if (value && m_isOptional)
                {
                    throw new Exception("Setting IsOptional not supported if AllowSubtypes is true");
                }

                m_allowSubtypes = value;
            }
        }
        #endregion

        #region Additional Initializations
        /// <summary>
        /// Intializes an instance of the <see cref="StructureFieldDataType"/> from a structurefield class.
        /// </summary>
        /// <returns>Returns the StructureFieldDataType.</returns> 
        public StructureFieldDataType ToStructureField()
        {
            return new StructureFieldDataType()
            {
                Name = Name,
                Description = Description,
                DataType = DataType,
                ValueRank = ValueRank,
                ArrayDimensions = ArrayDimensions,
                MaxStringLength = MaxStringLength,
                IsOptional = IsOptional || AllowSubtypes
            };
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            return new StructureFieldDataSettings()
            {
                Name = (string)this.Name?.Clone(),
                Description = (LocalizedText)this.Description?.Clone(),
                DataType = (NodeId)this.DataType?.Clone(),
                ValueRank = this.ValueRank,
                ArrayDimensions = (UInt32Collection)this.ArrayDimensions?.Clone(),
                MaxStringLength = this.MaxStringLength,
                IsOptional = this.IsOptional,
                AllowSubtypes = this.AllowSubtypes
            };
        }

        #endregion
    }

    /// <summary>
    /// A collection of StructureFieldDataSettings objects.
    /// </summary>
    public class StructureFieldDataSettingsCollection : List<StructureFieldDataSettings>, ICloneable
    { 
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public StructureFieldDataSettingsCollection() { }

        /// <summary>
        /// Initializes the collection with a capacity.
        /// </summary>
        public StructureFieldDataSettingsCollection(int capacity) : base(capacity) { }
		
		/// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public StructureFieldDataSettingsCollection(IEnumerable<StructureFieldDataSettings> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
		/// <param name="values">The values.</param>
        /// <returns>A StructureFieldDataSettingsCollection</returns>
        public static implicit operator StructureFieldDataSettingsCollection(StructureFieldDataSettings[] values)
        {
            if (values!= null)
            {
                return new StructureFieldDataSettingsCollection(values);
            }
            return new StructureFieldDataSettingsCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
		/// <param name="values">The values.</param>
        /// <returns>A StructureFieldDataSettings[]</returns>
        public static explicit operator StructureFieldDataSettings[](StructureFieldDataSettingsCollection values)
        {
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
            StructureFieldDataSettingsCollection clone = new StructureFieldDataSettingsCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((StructureFieldDataSettings)this[ii].Clone());
            }
            return clone;                    
        }
        #endregion
    }

    /// <summary>
    /// The settings for a structure definition.
    /// </summary>
    public class StructureDefinitionSettings : IStructureDefinitionSettings
    {
        #region Private fields
        /// <summary>
        /// The binary encoding id of this structure.
        /// </summary>
        protected NodeId m_binaryEncodingId;

        /// <summary>
        /// The XML encoding id of this structure.
        /// </summary>
        protected NodeId m_xmlEncodingId;

        /// <summary>
        /// The own fields of this structure.
        /// </summary>
        protected StructureFieldDataSettingsCollection m_ownFields;

        /// <summary>
        /// The collection of all fields, including the fields of the supertype and the structure itself.
        /// </summary>
        protected StructureFieldDataSettingsCollection m_allFields;

        /// <summary>
        /// The supertype id.
        /// </summary>
        protected NodeId m_superTypeId;
        #endregion

        #region IStructureDefinitionSettings members

        /// <summary>
        /// Gets or sets the binary encoding id of this structure.
        /// </summary>
        /// <remarks>
        /// If no encoding ID is set (and this is not a duplicate structure), the NodeId will be determined
        /// by the references of the referenced node.
        /// </remarks>
        public virtual NodeId BinaryEncodingId
        {
            get
            {
                if (m_binaryEncodingId == null && DefinitionHelper!=null)
                {
                    m_binaryEncodingId = DefinitionHelper.EncodingId(DataTypeNode.NodeId, new QualifiedName("Default Binary"));
                }
                return m_binaryEncodingId;
            }
            set
            {
                m_binaryEncodingId = value;
            }
        }

        /// <summary>
        /// Gets or sets the XML encoding id of this structure.
        /// </summary>
        /// <remarks>
        /// If no encoding ID is set (and this is not a duplicate structure), the NodeId will be determined
        /// by the references of the referenced node.
        /// </remarks>
        public virtual NodeId XmlEncodingId
        {
            get
            {
                if (m_xmlEncodingId == null && DefinitionHelper != null)
                {
                    m_xmlEncodingId = DefinitionHelper.EncodingId(DataTypeNode.NodeId, new QualifiedName("Default XML"));
                }
                return m_xmlEncodingId;
            }
            set
            {
                m_xmlEncodingId = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of this structure.
        /// </summary>
        public StructureType Type { get; set; }

        /// <summary>
        /// Checks, if the struct type has to be changed because of optional fields or fields with
        /// sub types.
        /// </summary>
        /// <param name="fields">The fields to check for.</param>
        /// <param name="silent">true if this is a silent check and no exception should be thrown.</param>
        private void ChangeTypeIfRequired(StructureFieldDataSettingsCollection fields, bool silent = false)
        {
            bool hasOptional = false;
            bool hasSubTypeFields = false;

            foreach (var field in fields)
            {
                if(field.IsOptional)
                {
                    hasOptional = true;
                }
                if (field.AllowSubtypes)
                {
                    hasSubTypeFields = true;
                }
            }

            if ((hasOptional) && (hasSubTypeFields))
            {
                string message = "It is not allowed to have optional fields and fields with AllowSubtypes set to true";
                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                {
                    TraceBase<TraceStackModuleInfo>.Error(message);
                }
                if (!silent)
                {
                    throw new ArgumentException(message);
                }
            }

            if (hasOptional)
            {
                switch (this.Type)
                {
                    case StructureType.StructureWithOptionalFields:
                        break;
                    case StructureType.Structure:
                        this.Type = StructureType.StructureWithOptionalFields;
                        break;
                    default:
                        string msg = "Wrong StructureType for optional fields";
                        if (TraceBase<TraceStackModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceStackModuleInfo>.Error(msg);
                        }
                        if (!silent)
                        {
                            throw new ArgumentException(msg);
                        }
                        break;
                }
            }

            if (hasSubTypeFields)
            {
                switch (this.Type)
                {
                    case StructureType.StructureWithSubtypedValues:
                        break;
                    case StructureType.UnionWithSubtypedValues:
                        break;
                    case StructureType.Structure:
                        this.Type = StructureType.StructureWithSubtypedValues;
                        return;
                    case StructureType.Union:
                        this.Type = StructureType.UnionWithSubtypedValues;
                        return;
                    default:
                        string message = "Wrong StructureType for fields with AllowSubtypes";
                        if (TraceBase<TraceStackModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceStackModuleInfo>.Error(message);
                        }
                        if (!silent)
                        {
                            throw new ArgumentException(message);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the fields of this structure, without the fields of the supertype.
        /// </summary>
        public virtual StructureFieldDataSettingsCollection Fields
        {
            get
            {
                if (m_allFields == null)
                {
                    if (DefinitionHelper != null && SuperTypeId != null)
                    {
                        m_allFields = DefinitionHelper.StructureFields(SuperTypeId);

                        if (m_ownFields != null)
                        {
                            m_allFields.AddRange(m_ownFields);
                        }

                        ChangeTypeIfRequired(m_allFields, true);
                    }
                    else
                    {
                        m_allFields = m_ownFields;
                    }
                }

                return m_allFields;
            }

            set
            {
                ChangeTypeIfRequired(value, false);
                
                // invalidate backing field
                m_allFields = null;
                m_ownFields = value;
            }
        }

        /// <summary>
        /// Gets or sets the super type id.
        /// </summary>
        /// <value>The super type id.</value>
        public NodeId SuperTypeId
        {
            get
            {
                return m_superTypeId;
            }

            set
            {
                // invalidate backing field
                m_allFields = null;
                m_superTypeId = value;
            }
        }

        /// <summary>
        /// Gets or sets the node of this structure.
        /// </summary>
        public DataTypeNode DataTypeNode { get; set; }

        /// <summary>
        /// Gets or sets the definition helper used by the definition settings.
        /// </summary>
        public IDefinitionHelper DefinitionHelper { get; set; }
        #endregion

        #region IDataTypeDefinitionSettings Members

        /// <summary>
        /// Converts the definition settings to the data type node encoding.
        /// </summary>
        /// <param name="messageEncoding">The encoding for the response message.</param>
        /// <returns>Returns the ExtensionObject containing the encoded DataTypeDefinitionDataType</returns>
        public virtual ExtensionObject ToExtensionObject(RequestEncoding messageEncoding)
        {
            StructureDefinitionDataType dataTypeDefinition = new StructureDefinitionDataType()
            {
                BaseDataType = (SuperTypeId != null) ? SuperTypeId : ((Type == StructureType.Union || Type == StructureType.UnionWithSubtypedValues) ? DataTypeIds.Union : DataTypeIds.Structure),
                DefaultEncodingId = (messageEncoding == RequestEncoding.Binary) ? BinaryEncodingId : XmlEncodingId,
                StructureType = Type
            };

            if (Fields != null)
            {
                dataTypeDefinition.Fields = new StructureFieldDataTypeCollection();

                foreach (var field in Fields)
                {
                    dataTypeDefinition.Fields.Add(field.ToStructureField());
                }

                dataTypeDefinition.StructureType = Type;
            }

            return new ExtensionObject(dataTypeDefinition);
        }
        #endregion
    }
}
