using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region Node Class
    /// <summary>
    /// The attributes every node has (OPC UA Part 4, Node).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class Node : IEncodeable, ICloneable
    {
        #region Constructors
        public Node()
        {
            Initialize();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so the fields are reset here before
        /// any member is read.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_nodeId = null;
            m_nodeClass = NodeClass.Unspecified;
            m_browseName = null;
            m_displayName = null;
            m_description = null;
            m_writeMask = 0;
            m_userWriteMask = 0;
        }
        #endregion

        #region Public Members
        [DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
        public NodeId NodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        [DataMember(Name = "NodeClass", IsRequired = false, Order = 2)]
        public NodeClass NodeClass
        {
            get { return m_nodeClass; }
            set { m_nodeClass = value; }
        }

        [DataMember(Name = "BrowseName", IsRequired = false, Order = 3)]
        public QualifiedName BrowseName
        {
            get { return m_browseName; }
            set { m_browseName = value; }
        }

        [DataMember(Name = "DisplayName", IsRequired = false, Order = 4)]
        public LocalizedText DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        [DataMember(Name = "Description", IsRequired = false, Order = 5)]
        public LocalizedText Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [DataMember(Name = "WriteMask", IsRequired = false, Order = 6)]
        public uint WriteMask
        {
            get { return m_writeMask; }
            set { m_writeMask = value; }
        }

        [DataMember(Name = "UserWriteMask", IsRequired = false, Order = 7)]
        public uint UserWriteMask
        {
            get { return m_userWriteMask; }
            set { m_userWriteMask = value; }
        }
        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.Node; }
        }

        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.Node_Encoding_DefaultBinary; }
        }

        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.Node_Encoding_DefaultXml; }
        }

        /// <summary>
        /// The write order here must match Decode exactly. Subclasses write their own fields after
        /// these.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteEnumerated("NodeClass", (System.Enum)NodeClass);
            encoder.WriteQualifiedName("BrowseName", BrowseName);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteUInt32("WriteMask", WriteMask);
            encoder.WriteUInt32("UserWriteMask", UserWriteMask);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            NodeId = decoder.ReadNodeId("NodeId");
            NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
            BrowseName = decoder.ReadQualifiedName("BrowseName");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
            WriteMask = decoder.ReadUInt32("WriteMask");
            UserWriteMask = decoder.ReadUInt32("UserWriteMask");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            Node value = encodeable as Node;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
            if (!TypeUtils.IsEqual(m_nodeClass, value.m_nodeClass)) return false;
            if (!TypeUtils.IsEqual(m_browseName, value.m_browseName)) return false;
            if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
            if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
            if (!TypeUtils.IsEqual(m_writeMask, value.m_writeMask)) return false;
            if (!TypeUtils.IsEqual(m_userWriteMask, value.m_userWriteMask)) return false;

            return true;
        }

        public virtual object Clone()
        {
            Node clone = (Node)this.MemberwiseClone();

            // MemberwiseClone already copied the uint masks, so only the reference-typed members
            // are cloned here.
            clone.m_nodeId = (NodeId)TypeUtils.Clone(this.m_nodeId);
            clone.m_nodeClass = (NodeClass)TypeUtils.Clone(this.m_nodeClass);
            clone.m_browseName = (QualifiedName)TypeUtils.Clone(this.m_browseName);
            clone.m_displayName = (LocalizedText)TypeUtils.Clone(this.m_displayName);
            clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);

            return clone;
        }
        #endregion

        #region Private Fields
        private NodeId m_nodeId;
        private NodeClass m_nodeClass;
        private QualifiedName m_browseName;
        private LocalizedText m_displayName;
        private LocalizedText m_description;
        private uint m_writeMask;
        private uint m_userWriteMask;
        #endregion
    }
    #endregion

    #region DataTypeNode Class
    /// <summary>
    /// A node of class DataType (OPC UA Part 4, DataTypeNode).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DataTypeNode : Node
    {
        #region Public Members
        [DataMember(Name = "IsAbstract", IsRequired = false, Order = 1)]
        public bool IsAbstract { get; set; }

        [DataMember(Name = "DataTypeDefinition", IsRequired = false, Order = 2)]
        public ExtensionObject DataTypeDefinition { get; set; }
        #endregion

        #region IEncodeable Members
        public override ExpandedNodeId TypeId => DataTypeIds.DataTypeNode;

        public override ExpandedNodeId BinaryEncodingId => ObjectIds.DataTypeNode_Encoding_DefaultBinary;

        public override ExpandedNodeId XmlEncodingId => ObjectIds.DataTypeNode_Encoding_DefaultXml;

        public override void Encode(IEncoder encoder)
        {
            // Base fields come first, and Decode must read them in the same order.
            base.Encode(encoder);
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteBoolean("IsAbstract", IsAbstract);
            encoder.WriteExtensionObject("DataTypeDefinition", DataTypeDefinition);
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            IsAbstract = decoder.ReadBoolean("IsAbstract");
            DataTypeDefinition = decoder.ReadExtensionObject("DataTypeDefinition");
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            DataTypeNode value = encodeable as DataTypeNode;

            // A DataTypeNode is equal only to another DataTypeNode with equal base fields.
            if (value == null || !base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(IsAbstract, value.IsAbstract)) return false;
            if (!TypeUtils.IsEqual(DataTypeDefinition, value.DataTypeDefinition)) return false;

            return true;
        }

        public override object Clone()
        {
            DataTypeNode clone = (DataTypeNode)base.Clone();
            // The base clone still shares the definition with this instance, so it is replaced by
            // a copy here.
            clone.DataTypeDefinition = (ExtensionObject)TypeUtils.Clone(this.DataTypeDefinition);
            return clone;
        }
        #endregion
    }
    #endregion

    public static partial class DataTypeIds
    {
        public static readonly NodeId Node = new NodeId(258u);
        public static readonly NodeId DataTypeNode = new NodeId(282u);
    }

    public static partial class ObjectIds
    {
        public static readonly NodeId Node_Encoding_DefaultXml = new NodeId(259u);
        public static readonly NodeId Node_Encoding_DefaultBinary = new NodeId(260u);
        public static readonly NodeId DataTypeNode_Encoding_DefaultXml = new NodeId(283u);
        public static readonly NodeId DataTypeNode_Encoding_DefaultBinary = new NodeId(284u);
    }

    /// <summary>
    /// The kinds of structure (OPC UA Part 3, StructureType).
    /// </summary>
    public enum StructureType
    {
        Structure = 0,
        StructureWithOptionalFields = 1,
        Union = 2,
        StructureWithSubtypedValues = 3,
        UnionWithSubtypedValues = 4
    }

    /// <summary>
    /// The settings a data type definition is made from.
    /// </summary>
    public interface IDataTypeDefinitionSettings
    {
    }

    /// <summary>
    /// The settings an EnumDefinition is made from (read off EnumDefinitionSettings).
    /// </summary>
    public interface IEnumDefinitionSettings : IDataTypeDefinitionSettings
    {
    }

    /// <summary>
    /// The settings a StructureDefinition is made from (read off StructureDefinitionSettings).
    /// </summary>
    public interface IStructureDefinitionSettings : IDataTypeDefinitionSettings
    {
    }

    /// <summary>
    /// Looks up what a definition needs from the address space.
    /// </summary>
    public interface IDefinitionHelper
    {
        /// <summary>
        /// The node id of the encoding (browse name "Default Binary" / "Default XML") of a data type.
        /// </summary>
        NodeId EncodingId(NodeId dataTypeId, QualifiedName encodingName);

        /// <summary>
        /// The fields of a structure data type, those of its super types first.
        /// </summary>
        StructureFieldDataSettingsCollection StructureFields(NodeId dataTypeId);
    }

    /// <summary>
    /// The classes of the dynamic data types.
    /// </summary>
    public enum GenericDataTypeClass
    {
        Simple,
        Enumerated,
        OptionSet,
        Structured,
        Union,
        OptionalField,
        Structure,
        Opaque
    }

    /// <summary>
    /// A data type known at run time only.
    /// </summary>
    public abstract class GenericDataType
    {
        protected GenericDataType(GenericDataTypeClass typeClass)
        {
            TypeClass = typeClass;
        }

        public GenericDataTypeClass TypeClass { get; private set; }

        /// <summary>
        /// The name of the type in the XML encoding.
        /// </summary>
        public System.Xml.XmlQualifiedName Name { get; set; }

        public ExpandedNodeId DataTypeId { get; set; }

        public ExpandedNodeId BinaryEncodingNodeId { get; set; }

        public ExpandedNodeId XmlEncodingNodeId { get; set; }
    }

    /// <summary>
    /// A data type encoded as a built-in type.
    /// </summary>
    public class GenericSimpleDataType : GenericDataType
    {
        public GenericSimpleDataType(BuiltInType builtInType) : base(GenericDataTypeClass.Simple)
        {
            BuiltInType = builtInType;
        }

        public BuiltInType BuiltInType { get; set; }
    }

    /// <summary>
    /// An enumeration (encoded as Int32).
    /// </summary>
    public class GenericEnumeratedDataType : GenericDataType
    {
        public GenericEnumeratedDataType() : base(GenericDataTypeClass.Enumerated)
        {
        }

        /// <summary>
        /// The names of the values.
        /// </summary>
        public Dictionary<int, string> Values { get; } = new Dictionary<int, string>();

        public bool TryGetValue(int value, out string name)
        {
            // An unknown value returns false with a null name.
            return Values.TryGetValue(value, out name);
        }
    }

    /// <summary>
    /// An option set encoded as an unsigned integer of LengthInBits bits.
    /// </summary>
    public class GenericOptionSetDataType : GenericDataType
    {
        public GenericOptionSetDataType(int lengthInBits) : base(GenericDataTypeClass.OptionSet)
        {
            LengthInBits = lengthInBits;
        }

        public int LengthInBits { get; set; }
    }

    /// <summary>
    /// A field of a GenericStructureDataType.
    /// </summary>
    public class GenericStructureDataTypeField
    {
        public string Name { get; set; }

        public GenericDataType TypeDescription { get; set; }

        public int ValueRank { get; set; } = ValueRanks.Scalar;
    }

    /// <summary>
    /// A structure: its fields in encoding order.
    /// </summary>
    public class GenericStructureDataType : GenericDataType
    {
        private readonly List<GenericStructureDataTypeField> m_fields = new List<GenericStructureDataTypeField>();

        public GenericStructureDataType() : base(GenericDataTypeClass.Structured)
        {
        }

        protected GenericStructureDataType(GenericDataTypeClass typeClass) : base(typeClass)
        {
        }

        /// <summary>
        /// Fields are kept in the order they are added, which is the order they are encoded in.
        /// </summary>
        public void AddField(GenericStructureDataTypeField field)
        {
            m_fields.Add(field);
        }

        public int Count => m_fields.Count;

        /// <summary>
        /// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
        /// </summary>
        public GenericStructureDataTypeField this[int index] => m_fields[index];

        /// <summary>
        /// The field names in encoding order.
        /// </summary>
        public IList<string> Fields => m_fields.ConvertAll(f => f.Name);
    }

    /// <summary>
    /// A union: field 0 is the switch field; SwitchTable maps switch values to field names.
    /// </summary>
    public class GenericUnionDataType : GenericStructureDataType
    {
        public GenericUnionDataType() : base(GenericDataTypeClass.Union)
        {
        }

        public Dictionary<uint, string> SwitchTable { get; } = new Dictionary<uint, string>();

        /// <summary>
        /// This is a linear search by name. If several switch values map to one name, the first one
        /// met in dictionary enumeration wins. When false is returned, switchValue is 0.
        /// </summary>
        public bool TryGetSwitchValue(string fieldName, out uint switchValue)
        {
            foreach (var entry in SwitchTable)
            {
                if (entry.Value == fieldName)
                {
                    switchValue = entry.Key;
                    return true;
                }
            }

            switchValue = 0;
            return false;
        }
    }

    /// <summary>
    /// A structure with optional fields: field 0 is the encoding mask; EncodingMaskIndex maps optional fields to their bit.
    /// </summary>
    public class GenericOptionalFieldListDataType : GenericStructureDataType
    {
        public GenericOptionalFieldListDataType() : base(GenericDataTypeClass.OptionalField)
        {
        }

        /// <summary>
        /// With no fields, the name "EncodingMask" is returned.
        /// </summary>
        public string EncodingMaskField => Count > 0 ? this[0].Name : "EncodingMask";

        public Dictionary<string, int> EncodingMaskIndex { get; } = new Dictionary<string, int>();

        public bool IsFieldOptional(string fieldName)
        {
            return EncodingMaskIndex.ContainsKey(fieldName);
        }

        /// <summary>
        /// Whether the field is in an encoding with the mask: mandatory fields always, optional ones when their bit is set.
        /// </summary>
        public bool IsFieldEncoded(string fieldName, long mask)
        {
            // A field that has no mask bit is mandatory and is therefore always encoded.
            if (!EncodingMaskIndex.TryGetValue(fieldName, out int index))
            {
                return true;
            }

            // For example, a field at bit 2 is encoded for mask 5 (binary 101) and left out for
            // mask 3 (binary 011).
            return (mask & (1L << index)) != 0;
        }
    }

    /// <summary>
    /// A data type definition known at run time (the base of the Generic*DataTypeDefinition classes).
    /// </summary>
    public abstract class GenericDataTypeDefinition
    {
        public string Name { get; set; }

        public string NamespaceUri { get; set; }

        public NodeId DataTypeId { get; set; }

        public NodeId BinaryEncodingId { get; set; }

        public NodeId XmlEncodingId { get; set; }

        public NodeId JsonEncodingId { get; set; }

        /// <summary>
        /// The built-in type values of this data type are encoded as.
        /// </summary>
        public abstract BuiltInType BuiltInType { get; }
    }

    /// <summary>
    /// A data type encoded as a built-in type.
    /// </summary>
    public class GenericSimpleDataTypeDefinition : GenericDataTypeDefinition
    {
        private readonly BuiltInType m_builtInType;

        public GenericSimpleDataTypeDefinition(string name, NodeId dataTypeId, BuiltInType builtInType)
        {
            Name = name;
            DataTypeId = dataTypeId;
            m_builtInType = builtInType;
        }

        public override BuiltInType BuiltInType => m_builtInType;
    }

    /// <summary>
    /// An enumeration: its names by value (encoded as Int32).
    /// </summary>
    public class GenericEnumerationDataTypeDefinition : GenericDataTypeDefinition
    {
        public List<GenericEnumerationField> Fields { get; } = new List<GenericEnumerationField>();

        public void AddField(EnumField field)
        {
            Fields.Add(GenericEnumerationField.From(field));
        }

        /// <summary>
        /// The value of the field with the name.
        /// </summary>
        public bool TryGetValue(string name, out long value)
        {
            // The first field with a matching name wins. An unknown name gives false and 0.
            foreach (var field in Fields)
            {
                if (field.Name == name)
                {
                    value = field.Value;
                    return true;
                }
            }

            value = 0;
            return false;
        }

        public override BuiltInType BuiltInType => BuiltInType.Enumeration;
    }

    /// <summary>
    /// A named value of an enumeration.
    /// </summary>
    public class GenericEnumerationField
    {
        public string Name { get; set; }

        public long Value { get; set; }

        public LocalizedText DisplayName { get; set; }

        public LocalizedText Description { get; set; }

        public static GenericEnumerationField From(EnumField field)
        {
            return new GenericEnumerationField
            {
                Name = field.Name,
                Value = field.Value,
                DisplayName = field.DisplayName,
                Description = field.Description
            };
        }
    }

    /// <summary>
    /// An option set encoded as an unsigned integer of the given length, or as a structure.
    /// </summary>
    public class GenericOptionSetDataTypeDefinition : GenericDataTypeDefinition
    {
        public enum Length
        {
            Byte,
            UIntShort,
            UIntNormal,
            UIntLong,
            Structured
        }

        public GenericOptionSetDataTypeDefinition(Length length)
        {
            EncodingLength = length;
        }

        public Length EncodingLength { get; private set; }

        /// <summary>
        /// The named bits of the option set.
        /// </summary>
        public List<GenericEnumerationField> Fields { get; } = new List<GenericEnumerationField>();

        public void AddField(EnumField field)
        {
            Fields.Add(GenericEnumerationField.From(field));
        }

        public override BuiltInType BuiltInType
        {
            get
            {
                // Structured, and any value not listed, fall back to ExtensionObject.
                switch (EncodingLength)
                {
                    case Length.Byte: return BuiltInType.Byte;
                    case Length.UIntShort: return BuiltInType.UInt16;
                    case Length.UIntNormal: return BuiltInType.UInt32;
                    case Length.UIntLong: return BuiltInType.UInt64;
                    default: return BuiltInType.ExtensionObject;
                }
            }
        }
    }

    /// <summary>
    /// A field of a GenericStructuredDataTypeDefinition.
    /// </summary>
    public class GenericStructureField
    {
        public string Name { get; set; }

        public LocalizedText Description { get; set; }

        public GenericDataTypeDefinition DataType { get; set; }

        public NodeId DataTypeId { get; set; }

        public int ValueRank { get; set; } = ValueRanks.Scalar;

        public UInt32Collection ArrayDimensions { get; set; }

        public uint MaxStringLength { get; set; }

        public bool IsOptional { get; set; }

        public bool AllowSubTypes { get; set; }

        /// <summary>
        /// This is Null while DataType is not resolved.
        /// </summary>
        public BuiltInType BuiltInType => DataType?.BuiltInType ?? BuiltInType.Null;
    }

    /// <summary>
    /// A structure, structure with optional fields or union known at run time.
    /// </summary>
    public class GenericStructuredDataTypeDefinition : GenericDataTypeDefinition
    {
        public StructureType StructureType { get; set; }

        public GenericStructuredDataTypeDefinition SuperType { get; set; }

        public List<GenericStructureField> Fields { get; set; } = new List<GenericStructureField>();

        public override BuiltInType BuiltInType => BuiltInType.ExtensionObject;

        /// <summary>
        /// Adds a field of a StructureDefinition; its IsOptional means "optional" for structures with optional fields
        /// and "allows subtypes" for structures and unions with subtyped values (OPC UA Part 3, StructureField).
        /// </summary>
        public void AddField(StructureFieldDataType field, GenericDataTypeDefinition dataType)
        {
            // StructureField.IsOptional has one of two meanings depending on the structure type,
            // so it is split into two flags here.
            bool subtyped = StructureType == StructureType.StructureWithSubtypedValues || StructureType == StructureType.UnionWithSubtypedValues;

            // For example, a field with IsOptional true becomes IsOptional true and AllowSubTypes
            // false in StructureWithOptionalFields. In either subtyped kind it becomes IsOptional
            // false and AllowSubTypes true. In a plain Structure or Union both flags are false.
            Fields.Add(new GenericStructureField
            {
                Name = field.Name,
                Description = field.Description,
                DataType = dataType,
                DataTypeId = field.DataType,
                ValueRank = field.ValueRank,
                ArrayDimensions = field.ArrayDimensions,
                MaxStringLength = field.MaxStringLength,
                IsOptional = field.IsOptional && StructureType == StructureType.StructureWithOptionalFields,
                AllowSubTypes = field.IsOptional && subtyped
            });
        }

        /// <summary>
        /// Creates an empty value of this structure.
        /// </summary>
        public IEncodeable CreateInstance()
        {
            // Only the two union kinds get a union value. Structures with optional fields and
            // structures with subtyped values use the structure value.
            if (StructureType == StructureType.Union || StructureType == StructureType.UnionWithSubtypedValues)
            {
                return new GenericEncodeableUnion(this);
            }

            return new GenericEncodeableStructure(this);
        }
    }

    /// <summary>
    /// A value of a structure (or structure with optional fields) known at run time: one Variant per field.
    /// Structures with optional fields start with the encoding mask (bit n for the n-th optional field; null values are left out).
    /// </summary>
    public class GenericEncodeableStructure : BaseGenericEncodeableObject
    {
        public GenericEncodeableStructure(GenericStructuredDataTypeDefinition definition) : base(definition)
        {
        }

        /// <summary>
        /// Bits are numbered among optional fields only, not by field index. For example, fields A
        /// (mandatory), B (optional, set), C (optional, null) and D (optional, set) give B bit 0, C
        /// bit 1 and D bit 2, so the mask is 5.
        /// </summary>
        private uint GetEncodingMask()
        {
            uint mask = 0;
            int bit = 0;

            for (int ii = 0; ii < DataType.Fields.Count; ii++)
            {
                if (DataType.Fields[ii].IsOptional)
                {
                    // Only a null value leaves a bit clear. Encode skips exactly these fields, so
                    // the mask and the written fields agree.
                    if (m_values[ii].Value != null)
                    {
                        mask |= 1u << bit;
                    }

                    bit++;
                }
            }

            return mask;
        }

        public override void Encode(IEncoder encoder)
        {
            var fields = DataType.Fields;
            bool hasOptionalFields = StructureType == StructureType.StructureWithOptionalFields;

            // The mask is written ahead of all fields, so Decode knows which optional fields
            // follow.
            if (hasOptionalFields)
            {
                encoder.WriteUInt32("EncodingMask", GetEncodingMask());
            }

            for (int ii = 0; ii < fields.Count; ii++)
            {
                if (hasOptionalFields && fields[ii].IsOptional && m_values[ii].Value == null)
                {
                    continue;
                }

                CheckField(fields[ii], ref m_values[ii]);
                EncodeField(encoder, fields[ii], ref m_values[ii]);
            }
        }

        public override void Decode(IDecoder decoder)
        {
            var fields = DataType.Fields;
            // A fresh array means fields absent from the stream read back as the default Variant.
            m_values = new Variant[fields.Count];
            bool hasOptionalFields = StructureType == StructureType.StructureWithOptionalFields;
            uint mask = hasOptionalFields ? decoder.ReadUInt32("EncodingMask") : 0;
            int bit = 0;

            for (int ii = 0; ii < fields.Count; ii++)
            {
                // Short-circuiting advances bit only for optional fields, which matches the
                // numbering in GetEncodingMask. Without optional fields the mask is never read.
                if (hasOptionalFields && fields[ii].IsOptional && (mask & (1u << bit++)) == 0)
                {
                    continue;
                }

                DecodeField(decoder, fields[ii], ref m_values[ii]);
            }
        }
    }

    /// <summary>
    /// A value of a union known at run time: SwitchField is the 1-based index of the field that is set (0 for none).
    /// </summary>
    public class GenericEncodeableUnion : BaseGenericEncodeableObject
    {
        public GenericEncodeableUnion(GenericStructuredDataTypeDefinition definition) : base(definition)
        {
        }

        public uint SwitchField { get; set; }

        public override void Encode(IEncoder encoder)
        {
            encoder.WriteUInt32("SwitchField", SwitchField);

            // A switch value of 0 or one beyond the field count writes only the switch value.
            if (SwitchField > 0 && SwitchField <= DataType.Fields.Count)
            {
                // SwitchField is 1-based, so a value of 2 selects Fields[1] and m_values[1].
                EncodeField(encoder, DataType.Fields[(int)SwitchField - 1], ref m_values[SwitchField - 1]);
            }
        }

        public override void Decode(IDecoder decoder)
        {
            m_values = new Variant[DataType.Fields.Count];
            SwitchField = decoder.ReadUInt32("SwitchField");

            // An out-of-range switch value reads no field and leaves every value at its default.
            if (SwitchField > 0 && SwitchField <= DataType.Fields.Count)
            {
                DecodeField(decoder, DataType.Fields[(int)SwitchField - 1], ref m_values[SwitchField - 1]);
            }
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            // Unions with different switch values are unequal even when their value arrays match.
            return encodeable is GenericEncodeableUnion value && value.SwitchField == SwitchField && base.IsEqual(encodeable);
        }
    }

    public abstract partial class BaseGenericEncodeableObject
    {
        /// <summary>
        /// The field values, in the order of the definition's fields.
        /// </summary>
        protected Variant[] m_values;

        protected BaseGenericEncodeableObject(GenericStructuredDataTypeDefinition definition)
        {
            // The value array is sized from the field count at construction. Decode sizes it again
            // from the current count.
            DataType = definition ?? throw new ArgumentNullException(nameof(definition));
            m_values = new Variant[definition.Fields.Count];
        }

        /// <summary>
        /// The value of the field with the name.
        /// </summary>
        public Variant this[string name]
        {
            get { return m_values[IndexOf(name)]; }
            set { m_values[IndexOf(name)] = value; }
        }

        private int IndexOf(string name)
        {
            // With duplicate names the first field wins. An unknown name throws rather than
            // returning a default.
            int index = DataType.Fields.FindIndex(f => f.Name == name);

            if (index < 0)
            {
                throw new ArgumentException("The structure " + DataType.Name + " has no field " + name + ".", nameof(name));
            }

            return index;
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            var value = encodeable as BaseGenericEncodeableObject;

            // Definitions are compared by reference, so values built from two separate but
            // identical definitions are never equal.
            if (value == null || value.DataType != DataType || value.m_values.Length != m_values.Length)
            {
                return false;
            }

            for (int ii = 0; ii < m_values.Length; ii++)
            {
                if (!TypeUtils.IsEqual(m_values[ii], value.m_values[ii]))
                {
                    return false;
                }
            }

            return true;
        }

        public override object Clone()
        {
            // The definition stays shared between clones, and only the value array is copied.
            var clone = (BaseGenericEncodeableObject)MemberwiseClone();
            clone.m_values = new Variant[m_values.Length];

            for (int ii = 0; ii < m_values.Length; ii++)
            {
                clone.m_values[ii] = (Variant)TypeUtils.Clone(m_values[ii]);
            }

            return clone;
        }

        /// <summary>
        /// Writes a field with more than one dimension as a Variant holding the matrix.
        /// </summary>
        private void EncodeMatrixField(IEncoder encoder, GenericStructureField field, ref Variant value)
        {
            // The whole value is written as one Variant, which carries its own dimensions.
            // DecodeMatrixField must read it back the same way.
            encoder.WriteVariant(field.Name, value);
        }

        /// <summary>
        /// Reads a field with more than one dimension written by EncodeMatrixField.
        /// </summary>
        private void DecodeMatrixField(IDecoder decoder, GenericStructureField field, ref Variant value)
        {
            value = decoder.ReadVariant(field.Name);
        }
    }
}
