// The data type dictionaries a client reads from a server (OPC UA Part 3, 5.8 and Part 5, Annex D) and the
// builders that turn their OPC Binary or XML schema types into the SDK's generic data types; written from DataTypeManager's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NormeTra.OpcBinary;
using NormeTra.UaBase;
using BinaryTypeDescription = NormeTra.OpcBinary.TypeDescription;

namespace NormeTra.OpcBinary
{
    /// <summary>
    /// An OPC Binary type dictionary (the opc:TypeDictionary element of a .bsd schema).
    /// </summary>
    [XmlType(Namespace = Namespaces.OpcBinarySchema)]
    [XmlRoot(Namespace = Namespaces.OpcBinarySchema, IsNullable = false)]
    public class TypeDictionary
    {
        [XmlElement("Import")]
        public ImportDirective[] Import { get; set; }

        /// <summary>
        /// The element name picks the subclass the serializer creates; Items keeps the document
        /// order of all three kinds together.
        /// </summary>
        [XmlElement("OpaqueType", typeof(OpaqueType))]
        [XmlElement("EnumeratedType", typeof(EnumeratedType))]
        [XmlElement("StructuredType", typeof(StructuredType))]
        public TypeDescription[] Items { get; set; }

        [XmlAttribute]
        public string TargetNamespace { get; set; }
    }

    /// <summary>
    /// The namespace of a dictionary the dictionary uses.
    /// </summary>
    public class ImportDirective
    {
        [XmlAttribute]
        public string Namespace { get; set; }

        [XmlAttribute]
        public string Location { get; set; }
    }

    /// <summary>
    /// The base of the types of a dictionary.
    /// </summary>
    public class TypeDescription
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    /// <summary>
    /// A type whose bytes the dictionary does not describe.
    /// </summary>
    public class OpaqueType : TypeDescription
    {
        [XmlAttribute]
        public int LengthInBits { get; set; }
    }

    /// <summary>
    /// An enumerated type.
    /// </summary>
    public class EnumeratedType : OpaqueType
    {
        /// <summary>
        /// Deriving from OpaqueType gives an enumerated type a LengthInBits as well.
        /// </summary>
        [XmlElement("EnumeratedValue")]
        public EnumeratedValue[] EnumeratedValue { get; set; }
    }

    /// <summary>
    /// A value of an enumerated type.
    /// </summary>
    public class EnumeratedValue
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Value { get; set; }
    }

    /// <summary>
    /// A structured type: its fields in encoding order.
    /// </summary>
    public class StructuredType : TypeDescription
    {
        [XmlElement("Field")]
        public FieldType[] Field { get; set; }

        [XmlAttribute]
        public XmlQualifiedName BaseType { get; set; }
    }

    /// <summary>
    /// A field of a structured type.
    /// </summary>
    public class FieldType
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public XmlQualifiedName TypeName { get; set; }

        /// <summary>
        /// LengthField names another field of the same structure that holds this field's element
        /// count.
        /// </summary>
        [XmlAttribute]
        public string LengthField { get; set; }

        [XmlAttribute]
        public string SwitchField { get; set; }
    }

    /// <summary>
    /// The namespaces of the OPC Binary schema.
    /// </summary>
    public static class Namespaces
    {
        /// <summary>
        /// XmlRoot uses this namespace, and BuiltInTypeOf accepts it as a namespace of built-in
        /// type names.
        /// </summary>
        public const string OpcBinarySchema = "http://opcfoundation.org/BinarySchema/";
    }
}

namespace NormeTra.UaClient
{
    /// <summary>
    /// Identifies a data type dictionary of a server.
    /// </summary>
    public class DataTypeDictionaryIdentity
    {
        public NodeId TypeSystemId { get; set; }

        public ExpandedNodeId DictionaryId { get; set; }

        public string NamespaceUri { get; set; }

        public bool IsInCache { get; set; }
    }

    /// <summary>
    /// A data type dictionary read from a server: its raw bytes and the parsed schema (TypeDictionary or XmlSchema).
    /// </summary>
    public class DataTypeDictionary : DataTypeDictionaryIdentity
    {
        public byte[] SchemaData { get; set; }

        public object Schema { get; set; }
    }

    /// <summary>
    /// Where a DataType's encoding is described: the dictionary and the type's name in it.
    /// </summary>
    public class DataTypeDescription
    {
        public NodeId DataTypeId { get; set; }

        public NodeId EncodingId { get; set; }

        public string TypeName { get; set; }

        public DataTypeDictionary Dictionary { get; set; }
    }

    /// <summary>
    /// Builds generic data types from the structured, enumerated and opaque types of OPC Binary dictionaries.
    /// </summary>
    public class BinarySchemaBuilder
    {
        /// <summary>
        /// Type names in the OPC UA namespace are also checked against the built-in types.
        /// </summary>
        private const string UaNamespace = "http://opcfoundation.org/UA/";
        /// <summary>
        /// Keyed by name and target namespace, so equal names in different dictionaries stay apart.
        /// </summary>
        private readonly Dictionary<XmlQualifiedName, BinaryTypeDescription> m_types = new Dictionary<XmlQualifiedName, BinaryTypeDescription>();

        public BinarySchemaBuilder()
        {
            // Created before any dictionary is added, so the constructor below can merge into it.
            UnknownTypes = new HashSet<XmlQualifiedName>();
        }

        public BinarySchemaBuilder(TypeDictionary dictionary) : this()
        {
            // Only this constructor merges the returned unknown names into UnknownTypes.
            UnknownTypes.UnionWith(AddDictionary(dictionary));
        }

        /// <summary>
        /// Starts over with the types of one dictionary; returns the types its fields name that it does not declare.
        /// </summary>
        public HashSet<XmlQualifiedName> SetDictionary(TypeDictionary dictionary)
        {
            // Both are cleared, so types of earlier dictionaries no longer resolve any field.
            m_types.Clear();
            UnknownTypes.Clear();
            return AddDictionary(dictionary);
        }

        /// <summary>
        /// The types the fields name that no added dictionary declares.
        /// </summary>
        public HashSet<XmlQualifiedName> UnknownTypes { get; }

        /// <summary>
        /// Adds the types of a dictionary; returns the types its fields name that are still unknown.
        /// </summary>
        public HashSet<XmlQualifiedName> AddDictionary(TypeDictionary dictionary)
        {
            // A dictionary without items adds nothing, but its structures are still rescanned
            // below.
            foreach (var type in dictionary.Items ?? new BinaryTypeDescription[0])
            {
                // A later type with the same name and namespace replaces the earlier one.
                m_types[new XmlQualifiedName(type.Name, dictionary.TargetNamespace)] = type;
            }

            var unknown = new HashSet<XmlQualifiedName>();

            // Every structure added so far is scanned, so the result also holds unresolved names
            // from earlier dictionaries.
            foreach (var structure in m_types.Values.OfType<StructuredType>())
            {
                foreach (var field in structure.Field ?? new FieldType[0])
                {
                    if (BuiltInTypeOf(field.TypeName) == BuiltInType.Null && !m_types.ContainsKey(field.TypeName))
                    {
                        unknown.Add(field.TypeName);
                    }
                }
            }

            // Names that are now declared drop out of UnknownTypes; newly found names are not
            // added to it here.
            UnknownTypes?.RemoveWhere(name => m_types.ContainsKey(name));
            return unknown;
        }

        /// <summary>
        /// The generic data type of the named type (null when no added dictionary declares it).
        /// </summary>
        public GenericDataType NewTypeFromDictionary(XmlQualifiedName typeName)
        {
            if (!m_types.TryGetValue(typeName, out var type))
            {
                return null;
            }

            switch (type)
            {
                case StructuredType structure:
                {
                    var result = new GenericStructureDataType { Name = typeName };
                    // Fields that only carry another field's length are left out, because the
                    // array field carries its own length. Example: NoOfItems (Int32) plus Items
                    // with LengthField="NoOfItems" give the single field Items with rank
                    // OneDimension.
                    var lengthFields = new HashSet<string>((structure.Field ?? new FieldType[0]).Where(f => f.LengthField != null).Select(f => f.LengthField));

                    foreach (var field in structure.Field ?? new FieldType[0])
                    {
                        // A single Bit or switched field rejects the whole structure with
                        // BadTypeDefinitionInvalid.
                        if (field.SwitchField != null || field.TypeName.Name == "Bit")
                        {
                            throw new StatusException(StatusCodes.BadTypeDefinitionInvalid, "{0}: optional and switched fields are not supported.", structure.Name);
                        }

                        if (lengthFields.Contains(field.Name))
                        {
                            continue;
                        }

                        result.AddField(new GenericStructureDataTypeField
                        {
                            Name = field.Name,
                            TypeDescription = FieldTypeOf(field.TypeName, structure.Name),
                            ValueRank = field.LengthField != null ? ValueRanks.OneDimension : ValueRanks.Scalar
                        });
                    }

                    return result;
                }
                case EnumeratedType enumerated:
                {
                    var result = new GenericEnumeratedDataType { Name = typeName };

                    foreach (var value in enumerated.EnumeratedValue ?? new EnumeratedValue[0])
                    {
                        // When two names share one numeric value, the later name wins.
                        result.Values[value.Value] = value.Name;
                    }

                    return result;
                }
                default:
                    // An opaque type's layout is not described, so its value is kept as raw bytes.
                    return new GenericSimpleDataType(BuiltInType.ByteString) { Name = typeName };
            }
        }

        private GenericDataType FieldTypeOf(XmlQualifiedName typeName, string structureName)
        {
            var builtInType = BuiltInTypeOf(typeName);

            if (builtInType != BuiltInType.Null)
            {
                return new GenericSimpleDataType(builtInType) { Name = typeName };
            }

            // A field of a declared type is built by recursion; a name that is neither built in
            // nor declared throws.
            return NewTypeFromDictionary(typeName)
                ?? throw new StatusException(StatusCodes.BadTypeDefinitionInvalid, "{0}: the type {1} of a field is unknown.", structureName, typeName);
        }

        /// <summary>
        /// The built-in type of an opc: or ua: type name (Null for other names).
        /// </summary>
        private static BuiltInType BuiltInTypeOf(XmlQualifiedName typeName)
        {
            // Names in other namespaces are never built in; they are looked up among the declared
            // types.
            if (typeName == null || (typeName.Namespace != OpcBinary.Namespaces.OpcBinarySchema && typeName.Namespace != UaNamespace))
            {
                return BuiltInType.Null;
            }

            switch (typeName.Name)
            {
                // The OPC Binary CharArray is read as a String.
                case "CharArray": return BuiltInType.String;
                case "Int16": return BuiltInType.Int16;
                case "UInt16": return BuiltInType.UInt16;
                case "Int32": return BuiltInType.Int32;
                case "UInt32": return BuiltInType.UInt32;
                case "Int64": return BuiltInType.Int64;
                case "UInt64": return BuiltInType.UInt64;
                default:
                    // Other names are matched case-sensitively against the BuiltInType members; no
                    // match gives Null.
                    return Enum.TryParse(typeName.Name, out BuiltInType builtInType) ? builtInType : BuiltInType.Null;
            }
        }
    }

    /// <summary>
    /// Builds generic data types from the complex types of XML schema dictionaries.
    /// </summary>
    public class XmlSchemaBuilder
    {
        /// <summary>
        /// Find walks each schema's Items itself, so the set is never compiled and references need
        /// not resolve when a schema is added.
        /// </summary>
        private readonly XmlSchemaSet m_schemas = new XmlSchemaSet();

        public XmlSchemaBuilder()
        {
        }

        public XmlSchemaBuilder(XmlSchema schema)
        {
            AddDictionary(schema);
        }

        /// <summary>
        /// Starts over with one schema; returns the types its elements name that it does not declare.
        /// </summary>
        public HashSet<XmlQualifiedName> SetDictionary(XmlSchema schema)
        {
            // The schemas are copied to a list first so the set is not changed while its
            // collection is enumerated.
            foreach (XmlSchema added in m_schemas.Schemas().Cast<XmlSchema>().ToList())
            {
                m_schemas.Remove(added);
            }

            return AddDictionary(schema);
        }

        /// <summary>
        /// Adds a schema; returns the types its elements name that no added schema declares.
        /// </summary>
        public HashSet<XmlQualifiedName> AddDictionary(XmlSchema schema)
        {
            m_schemas.Add(schema);

            var unknown = new HashSet<XmlQualifiedName>();

            // Only the sequence elements of top-level complex types are checked; xs: types count
            // as built in.
            foreach (var complexType in schema.Items.OfType<XmlSchemaComplexType>())
            {
                foreach (var element in Elements(complexType))
                {
                    // Find searches every added schema, so names declared by an earlier schema are
                    // not reported.
                    if (element.SchemaTypeName.Namespace != XmlSchema.Namespace && Find(element.SchemaTypeName) == null)
                    {
                        unknown.Add(element.SchemaTypeName);
                    }
                }
            }

            return unknown;
        }

        /// <summary>
        /// The generic data type of the named complex or simple type (null when no added schema declares it).
        /// </summary>
        public GenericDataType NewTypeFromDictionary(XmlQualifiedName typeName)
        {
            switch (Find(typeName))
            {
                case XmlSchemaComplexType complexType:
                {
                    var result = new GenericStructureDataType { Name = typeName };

                    foreach (var element in Elements(complexType))
                    {
                        // An element with MaxOccurs above 1 becomes an array;
                        // maxOccurs="unbounded" gives decimal.MaxValue, which counts as well.
                        result.AddField(new GenericStructureDataTypeField
                        {
                            Name = element.Name,
                            TypeDescription = element.SchemaTypeName.Namespace == XmlSchema.Namespace
                                ? new GenericSimpleDataType(XsdBuiltInType(element.SchemaTypeName.Name)) { Name = element.SchemaTypeName }
                                : NewTypeFromDictionary(element.SchemaTypeName)
                                    ?? throw new StatusException(StatusCodes.BadTypeDefinitionInvalid, "{0}: the type {1} of a field is unknown.", typeName.Name, element.SchemaTypeName),
                            ValueRank = element.MaxOccurs > 1 ? ValueRanks.OneDimension : ValueRanks.Scalar
                        });
                    }

                    return result;
                }
                // Only restrictions become enumerations; list and union simple types return null.
                case XmlSchemaSimpleType simpleType when simpleType.Content is XmlSchemaSimpleTypeRestriction restriction:
                {
                    var result = new GenericEnumeratedDataType { Name = typeName };

                    foreach (var facet in restriction.Facets.OfType<XmlSchemaEnumerationFacet>())
                    {
                        // A facet is read as Name_Value, split at the last underscore: "Running_2"
                        // gives Values[2] = "Running". Facets without a numeric suffix or with an
                        // empty name are skipped.
                        int separator = facet.Value.LastIndexOf('_');

                        if (separator > 0 && int.TryParse(facet.Value.Substring(separator + 1), out int value))
                        {
                            result.Values[value] = facet.Value.Substring(0, separator);
                        }
                    }

                    return result;
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// The first schema with the matching target namespace that declares the name wins; only
        /// top-level types are seen.
        /// </summary>
        private XmlSchemaType Find(XmlQualifiedName typeName)
        {
            foreach (XmlSchema schema in m_schemas.Schemas())
            {
                if (schema.TargetNamespace == typeName.Namespace)
                {
                    var type = schema.Items.OfType<XmlSchemaType>().FirstOrDefault(t => t.Name == typeName.Name);

                    if (type != null)
                    {
                        return type;
                    }
                }
            }

            return null;
        }

        private static IEnumerable<XmlSchemaElement> Elements(XmlSchemaComplexType complexType)
        {
            // Only xs:sequence content yields fields; any other particle gives a structure with no
            // fields.
            return (complexType.Particle as XmlSchemaSequence)?.Items.OfType<XmlSchemaElement>() ?? Enumerable.Empty<XmlSchemaElement>();
        }

        private static BuiltInType XsdBuiltInType(string name)
        {
            switch (name)
            {
                case "boolean": return BuiltInType.Boolean;
                // xs:byte is signed, xs:unsignedByte is not.
                case "byte": return BuiltInType.SByte;
                case "unsignedByte": return BuiltInType.Byte;
                case "short": return BuiltInType.Int16;
                case "unsignedShort": return BuiltInType.UInt16;
                case "int": return BuiltInType.Int32;
                case "unsignedInt": return BuiltInType.UInt32;
                case "long": return BuiltInType.Int64;
                case "unsignedLong": return BuiltInType.UInt64;
                case "float": return BuiltInType.Float;
                case "double": return BuiltInType.Double;
                case "dateTime": return BuiltInType.DateTime;
                case "base64Binary": return BuiltInType.ByteString;
                // Any other xs: type, decimal included, is read as a String.
                default: return BuiltInType.String;
            }
        }
    }
}
