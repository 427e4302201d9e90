/*
 * Defines how structured values encode and decode themselves through IEncoder and IDecoder, plus
 * the shared helpers around that. EncodeableFactory creates one instance of each public encodeable
 * class to read its type and encoding ids, so GetSystemType can map any of those ids back to the
 * class. MessageContext bundles the namespace and server tables, the factory and the size limits
 * used for one encoding pass. TypeUtils copies, compares and converts built-in values and turns
 * failed conversions into BadTypeMismatch status exceptions. Utils and DecodeHelpers hold small
 * routines shared by the encoders and the service messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    #region IEncodeable Interface
    /// <summary>
    /// A structure that encodes and decodes itself.
    /// </summary>
    public interface IEncodeable : ICloneable
    {
        /// <summary>
        /// EncodeableFactory registers the class under this id, and TypeUtils.GetDataTypeId returns
        /// it as the class's data type id. Both read it from a fresh instance made with the
        /// parameterless constructor, so only the value a default-constructed instance returns
        /// counts.
        /// </summary>
        ExpandedNodeId TypeId { get; }

        /// <summary>
        /// Registered by EncodeableFactory alongside TypeId; a null id is skipped. If two classes
        /// report the same id, the one added last wins the lookup.
        /// </summary>
        ExpandedNodeId BinaryEncodingId { get; }

        /// <summary>
        /// Handled like BinaryEncodingId: read from a default instance and registered only when it
        /// is not null.
        /// </summary>
        ExpandedNodeId XmlEncodingId { get; }

        void Encode(IEncoder encoder);

        void Decode(IDecoder decoder);

        /// <summary>
        /// TypeUtils.IsEqual calls this whenever both arguments are encodeable, so the argument may
        /// be an instance of a different IEncodeable class.
        /// </summary>
        bool IsEqual(IEncodeable encodeable);
    }
    #endregion

    #region IDecoder Interface
    /// <summary>
    /// Reads values from an encoded stream (read off XmlDecoder).
    /// </summary>
    public interface IDecoder : IDisposable
    {
        void PushMappingTables(NamespaceTable namespaceUris, StringTable serverUris);
        void PopMappingTables();
        void PushNamespace(string namespaceUri);
        void PopNamespace();
        bool HasField(string fieldName);
        bool ReadBoolean(string fieldName);
        sbyte ReadSByte(string fieldName);
        byte ReadByte(string fieldName);
        short ReadInt16(string fieldName);
        ushort ReadUInt16(string fieldName);
        int ReadInt32(string fieldName);
        uint ReadUInt32(string fieldName);
        long ReadInt64(string fieldName);
        ulong ReadUInt64(string fieldName);
        float ReadFloat(string fieldName);
        double ReadDouble(string fieldName);
        /// <summary>
        /// The limit parameters on this interface default to 0, the value MessageContext uses to
        /// mean no limit.
        /// </summary>
        string ReadString(string fieldName, uint maxStringLength = 0);
        DateTime ReadDateTime(string fieldName);
        Uuid ReadGuid(string fieldName);
        byte[] ReadByteString(string fieldName, uint maxStringLength = 0);
        XmlString ReadXmlElement(string fieldName);
        NodeId ReadNodeId(string fieldName);
        ExpandedNodeId ReadExpandedNodeId(string fieldName);
        StatusCode ReadStatusCode(string fieldName);
        DiagnosticInfo ReadDiagnosticInfo(string fieldName);
        QualifiedName ReadQualifiedName(string fieldName);
        LocalizedText ReadLocalizedText(string fieldName, uint maxStringLength = 0);
        Variant ReadVariant(string fieldName);
        DataValue ReadDataValue(string fieldName);
        ExtensionObject ReadExtensionObject(string fieldName);
        /// <summary>
        /// DecodeHelpers.DecodeResponseHeader casts the result straight to the requested systemType
        /// and substitutes a new header only when the result is null.
        /// </summary>
        IEncodeable ReadEncodeable(string fieldName, Type systemType);
        IEncodeable ReadGenericEncodeable(string fieldName, GenericStructureDataType genericType);
        IEncodeable ReadGenericEncodeable(string fieldName, GenericStructuredDataTypeDefinition definition);
        Enum ReadEnumerated(string fieldName, Type enumType);
        int ReadGenericEnumerated(string fieldName, GenericEnumerationDataTypeDefinition definition);
        BooleanCollection ReadBooleanArray(string fieldName, uint maxArrayLength = 0);
        SByteCollection ReadSByteArray(string fieldName, uint maxArrayLength = 0);
        ByteCollection ReadByteArray(string fieldName, uint maxArrayLength = 0);
        Int16Collection ReadInt16Array(string fieldName, uint maxArrayLength = 0);
        UInt16Collection ReadUInt16Array(string fieldName, uint maxArrayLength = 0);
        Int32Collection ReadInt32Array(string fieldName, uint maxArrayLength = 0);
        UInt32Collection ReadUInt32Array(string fieldName, uint maxArrayLength = 0);
        Int64Collection ReadInt64Array(string fieldName, uint maxArrayLength = 0);
        UInt64Collection ReadUInt64Array(string fieldName, uint maxArrayLength = 0);
        FloatCollection ReadFloatArray(string fieldName, uint maxArrayLength = 0);
        DoubleCollection ReadDoubleArray(string fieldName, uint maxArrayLength = 0);
        StringCollection ReadStringArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0);
        DateTimeCollection ReadDateTimeArray(string fieldName, uint maxArrayLength = 0);
        UuidCollection ReadGuidArray(string fieldName, uint maxArrayLength = 0);
        ByteStringCollection ReadByteStringArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0);
        XmlElementCollection ReadXmlElementArray(string fieldName, uint maxArrayLength = 0);
        NodeIdCollection ReadNodeIdArray(string fieldName, uint maxArrayLength = 0);
        ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName, uint maxArrayLength = 0);
        StatusCodeCollection ReadStatusCodeArray(string fieldName, uint maxArrayLength = 0);
        DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName, uint maxArrayLength = 0);
        QualifiedNameCollection ReadQualifiedNameArray(string fieldName, uint maxArrayLength = 0);
        LocalizedTextCollection ReadLocalizedTextArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0);
        VariantCollection ReadVariantArray(string fieldName, uint maxArrayLength = 0);
        DataValueCollection ReadDataValueArray(string fieldName, uint maxArrayLength = 0);
        ExtensionObjectCollection ReadExtensionObjectArray(string fieldName, uint maxArrayLength = 0);
        Array ReadEncodeableArray(string fieldName, Type systemType, uint maxArrayLength = 0);
        Array ReadGenericEncodeableArray(string fieldName, GenericStructureDataType genericType, uint maxArrayLength = 0);
        Array ReadGenericEncodeableArray(string fieldName, GenericStructuredDataTypeDefinition definition, uint maxArrayLength = 0);
        Array ReadEnumeratedArray(string fieldName, Type enumType, uint maxArrayLength = 0);
        Int32Collection ReadGenericEnumeratedArray(string fieldName, GenericEnumerationDataTypeDefinition definition, uint maxArrayLength = 0);
        uint? ReadEncodingMask();
    }
    #endregion

    #region IEncoder Interface
    /// <summary>
    /// Writes values to an encoded stream (the counterpart of IDecoder).
    /// </summary>
    public interface IEncoder : IDisposable
    {
        void PushMappingTables(NamespaceTable namespaceUris, StringTable serverUris);
        void PopMappingTables();
        void PushNamespace(string namespaceUri);
        void PopNamespace();
        void WriteBoolean(string fieldName, bool value);
        void WriteSByte(string fieldName, sbyte value);
        void WriteByte(string fieldName, byte value);
        void WriteInt16(string fieldName, short value);
        void WriteUInt16(string fieldName, ushort value);
        void WriteInt32(string fieldName, int value);
        void WriteUInt32(string fieldName, uint value);
        void WriteInt64(string fieldName, long value);
        void WriteUInt64(string fieldName, ulong value);
        void WriteFloat(string fieldName, float value);
        void WriteDouble(string fieldName, double value);
        void WriteString(string fieldName, string value, uint maxStringLength = 0);
        void WriteDateTime(string fieldName, DateTime value);
        void WriteGuid(string fieldName, Uuid value);
        void WriteByteString(string fieldName, byte[] value, uint maxStringLength = 0);
        void WriteXmlElement(string fieldName, XmlString value);
        void WriteNodeId(string fieldName, NodeId value);
        void WriteExpandedNodeId(string fieldName, ExpandedNodeId value);
        void WriteStatusCode(string fieldName, StatusCode value);
        void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value);
        void WriteQualifiedName(string fieldName, QualifiedName value);
        void WriteLocalizedText(string fieldName, LocalizedText value, uint maxStringLength = 0);
        void WriteVariant(string fieldName, Variant value);
        void WriteDataValue(string fieldName, DataValue value);
        void WriteExtensionObject(string fieldName, ExtensionObject value);
        void WriteEncodeable(string fieldName, IEncodeable value, Type systemType);
        void WriteGenericEncodeable(string fieldName, IEncodeable value, GenericStructureDataType genericType);
        void WriteGenericEncodeable(string fieldName, IEncodeable value, GenericStructuredDataTypeDefinition definition);
        void WriteEnumerated(string fieldName, Enum value);
        void WriteGenericEnumerated(string fieldName, int value, GenericEnumerationDataTypeDefinition definition);
        void WriteBooleanArray(string fieldName, IList<bool> values, uint maxArrayLength = 0);
        void WriteSByteArray(string fieldName, IList<sbyte> values, uint maxArrayLength = 0);
        void WriteByteArray(string fieldName, IList<byte> values, uint maxArrayLength = 0);
        void WriteInt16Array(string fieldName, IList<short> values, uint maxArrayLength = 0);
        void WriteUInt16Array(string fieldName, IList<ushort> values, uint maxArrayLength = 0);
        void WriteInt32Array(string fieldName, IList<int> values, uint maxArrayLength = 0);
        void WriteUInt32Array(string fieldName, IList<uint> values, uint maxArrayLength = 0);
        void WriteInt64Array(string fieldName, IList<long> values, uint maxArrayLength = 0);
        void WriteUInt64Array(string fieldName, IList<ulong> values, uint maxArrayLength = 0);
        void WriteFloatArray(string fieldName, IList<float> values, uint maxArrayLength = 0);
        void WriteDoubleArray(string fieldName, IList<double> values, uint maxArrayLength = 0);
        void WriteStringArray(string fieldName, IList<string> values, uint maxArrayLength = 0, uint maxStringLength = 0);
        void WriteDateTimeArray(string fieldName, IList<DateTime> values, uint maxArrayLength = 0);
        void WriteGuidArray(string fieldName, IList<Uuid> values, uint maxArrayLength = 0);
        void WriteByteStringArray(string fieldName, IList<byte[]> values, uint maxArrayLength = 0, uint maxStringLength = 0);
        void WriteXmlElementArray(string fieldName, IList<XmlString> values, uint maxArrayLength = 0);
        void WriteNodeIdArray(string fieldName, IList<NodeId> values, uint maxArrayLength = 0);
        void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values, uint maxArrayLength = 0);
        void WriteStatusCodeArray(string fieldName, IList<StatusCode> values, uint maxArrayLength = 0);
        void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values, uint maxArrayLength = 0);
        void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values, uint maxArrayLength = 0);
        void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values, uint maxArrayLength = 0, uint maxStringLength = 0);
        void WriteVariantArray(string fieldName, IList<Variant> values, uint maxArrayLength = 0);
        void WriteDataValueArray(string fieldName, IList<DataValue> values, uint maxArrayLength = 0);
        void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values, uint maxArrayLength = 0);
        void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType, uint maxArrayLength = 0);
        void WriteGenericEncodeableArray(string fieldName, IEnumerable<IEncodeable> values, GenericStructureDataType genericType, uint maxArrayLength = 0);
        void WriteGenericEncodeableArray(string fieldName, IEnumerable<IEncodeable> values, GenericStructuredDataTypeDefinition definition, uint maxArrayLength = 0);
        void WriteEnumeratedArray(string fieldName, Array values, Type systemType, uint maxArrayLength = 0);
        void WriteGenericEnumeratedArray(string fieldName, IList<int> values, GenericEnumerationDataTypeDefinition definition, uint maxArrayLength = 0);
        void WriteEncodingMask(uint encodingMask);
    }
    #endregion

    #region MessageContext Class
    /// <summary>
    /// The tables and limits an encoder or decoder works with.
    /// </summary>
    public class MessageContext
    {
        /// <summary>
        /// Creates a context with a namespace table holding the OPC UA namespace and the global factory.
        /// </summary>
        public MessageContext()
        {
            // Each context gets its own tables but shares the process-wide GlobalFactory. Types
            // added to that factory through one context are therefore visible through every other
            // context that still uses it.
            NamespaceUris = new NamespaceTable();
            ServerUris = new StringTable();
            Factory = EncodeableFactory.GlobalFactory;
        }

        /// <summary>
        /// Creates a context for an endpoint.
        /// </summary>
        public MessageContext(EndpointConfiguration configuration) : this()
        {
            // A null configuration is allowed and leaves all four limits at 0, meaning no limit.
            // MaxCallDepth is never taken from the configuration and keeps its default of 200.
            if (configuration != null)
            {
                MaxStringLength = configuration.MaxStringLength;
                MaxByteStringLength = configuration.MaxByteStringLength;
                MaxArrayLength = configuration.MaxArrayLength;
                MaxMessageSize = configuration.MaxMessageSize;
            }
        }

        /// <summary>
        /// The namespace URIs NodeIds refer to.
        /// </summary>
        public NamespaceTable NamespaceUris { get; set; }

        /// <summary>
        /// The server URIs ExpandedNodeIds refer to.
        /// </summary>
        public StringTable ServerUris { get; set; }

        /// <summary>
        /// The factory that maps encoding ids to types.
        /// </summary>
        public EncodeableFactory Factory { get; set; }

        /// <summary>
        /// Largest string length read or written (0: no limit).
        /// </summary>
        public int MaxStringLength { get; set; }

        /// <summary>
        /// Largest byte string length read or written (0: no limit).
        /// </summary>
        public int MaxByteStringLength { get; set; }

        /// <summary>
        /// Largest array length read or written (0: no limit).
        /// </summary>
        public int MaxArrayLength { get; set; }

        /// <summary>
        /// Largest message size (0: no limit).
        /// </summary>
        public int MaxMessageSize { get; set; }

        /// <summary>
        /// Deepest nesting of structures and variants.
        /// </summary>
        public int MaxCallDepth { get; set; } = 200;

        /// <summary>
        /// The context with the global tables and no limits.
        /// </summary>
        public static MessageContext GlobalContext { get; } = new MessageContext();
    }
    #endregion

    #region EncodeableFactory Class
    /// <summary>
    /// Maps encoding ids and type ids to the system types and generic types that decode them.
    /// </summary>
    public class EncodeableFactory
    {
        /// <summary>
        /// Creates a factory holding the encodeable types of this assembly.
        /// </summary>
        public EncodeableFactory()
        {
            // Each factory scans this library's own assembly when it is constructed, so even a new
            // factory already knows the public encodeable classes defined here. GlobalFactory is
            // built the same way when the class is first used.
            AddEncodeableTypes(typeof(EncodeableFactory).Assembly);
        }

        /// <summary>
        /// The factory shared by the process.
        /// </summary>
        public static EncodeableFactory GlobalFactory { get; } = new EncodeableFactory();

        /// <summary>
        /// Adds an encodeable type under its type id and encoding ids.
        /// </summary>
        public void AddEncodeableType(Type systemType)
        {
            // Only concrete IEncodeable classes with a public parameterless constructor qualify,
            // because an instance is needed to read the ids. Anything else, including null, is
            // ignored without error.
            if (systemType == null || !typeof(IEncodeable).IsAssignableFrom(systemType) || systemType.IsAbstract || systemType.GetConstructor(Type.EmptyTypes) == null)
            {
                return;
            }

            IEncodeable encodeable;

            try
            {
                // A constructor that throws surfaces as TargetInvocationException from
                // Activator.CreateInstance; that type is then skipped instead of aborting an
                // assembly scan.
                encodeable = (IEncodeable)Activator.CreateInstance(systemType);
            }
            catch (TargetInvocationException)
            {
                return;
            }

            // The instance is created before the lock is taken, so constructors of registered
            // types run outside it. Inside, only the dictionary writes happen.
            lock (m_lock)
            {
                // One class can be reachable under up to three ids. For example, a class with a
                // TypeId and a BinaryEncodingId but a null XmlEncodingId gets two entries. The
                // indexer assignment overwrites, so a later class reporting an id already present
                // replaces the earlier mapping.
                foreach (ExpandedNodeId id in new[] { encodeable.TypeId, encodeable.BinaryEncodingId, encodeable.XmlEncodingId })
                {
                    if (!NodeId.IsNull(id))
                    {
                        m_types[id] = systemType;
                    }
                }
            }
        }

        /// <summary>
        /// Adds every encodeable type of an assembly.
        /// </summary>
        public void AddEncodeableTypes(Assembly assembly)
        {
            // GetExportedTypes yields only publicly visible types, so internal encodeable classes
            // are not picked up by this scan.
            foreach (Type type in assembly.GetExportedTypes())
            {
                // Open generic definitions cannot be instantiated. Interfaces, structs and enums
                // are also filtered out here, before AddEncodeableType applies its own checks.
                if (type.IsClass && !type.IsGenericTypeDefinition)
                {
                    AddEncodeableType(type);
                }
            }
        }

        /// <summary>
        /// Returns the system type registered under an id (null if none is).
        /// </summary>
        public Type GetSystemType(ExpandedNodeId id)
        {
            lock (m_lock)
            {
                // A null id returns null instead of reaching Dictionary.TryGetValue, which throws
                // on a null key.
                return id != null && m_types.TryGetValue(id, out Type type) ? type : null;
            }
        }

        /// <summary>
        /// Returns the generic type registered under an id (null if none is).
        /// </summary>
        public GenericStructureDataType GetGenericType(ExpandedNodeId id)
        {
            lock (m_lock)
            {
                // Uses the same null handling and locking as GetSystemType, over the generic type
                // table.
                return id != null && m_genericTypes.TryGetValue(id, out GenericStructureDataType type) ? type : null;
            }
        }

        /// <summary>
        /// Returns the structure definition registered under an id (null if none is).
        /// </summary>
        public GenericStructuredDataTypeDefinition GetDataTypeDefinition(ExpandedNodeId id)
        {
            lock (m_lock)
            {
                // Uses the same null handling and locking as GetSystemType, over the definition
                // table.
                return id != null && m_definitions.TryGetValue(id, out GenericStructuredDataTypeDefinition definition) ? definition : null;
            }
        }

        /// <summary>
        /// Returns the XML name of a type from its DataContract (or CollectionDataContract) attribute.
        /// </summary>
        public static XmlQualifiedName GetXmlName(Type type)
        {
            if (type == null)
            {
                return null;
            }

            // The false argument ignores attributes inherited from base classes, so a derived
            // class without its own DataContract falls through to the next checks. An empty Name
            // falls back to the CLR type name. Only a null Namespace falls back to
            // Namespaces.OpcUaXsd.
            DataContractAttribute contract = type.GetCustomAttribute<DataContractAttribute>(false);

            if (contract != null)
            {
                return new XmlQualifiedName(string.IsNullOrEmpty(contract.Name) ? type.Name : contract.Name, contract.Namespace ?? Namespaces.OpcUaXsd);
            }

            // Collection types are named from CollectionDataContract, with the same fallbacks for
            // Name and Namespace.
            CollectionDataContractAttribute collection = type.GetCustomAttribute<CollectionDataContractAttribute>(false);

            if (collection != null)
            {
                return new XmlQualifiedName(string.IsNullOrEmpty(collection.Name) ? type.Name : collection.Name, collection.Namespace ?? Namespaces.OpcUaXsd);
            }

            // A type with neither attribute, for example a plain class named Foo, gets the name
            // Foo in the OPC UA XSD namespace.
            return new XmlQualifiedName(type.Name, Namespaces.OpcUaXsd);
        }

        /// <summary>
        /// Guards all three tables below; every read and write of them in this class happens inside
        /// a lock on this object.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Keyed by ExpandedNodeId, so lookups rely on that type's equality and hash code; one
        /// class may appear under several keys.
        /// </summary>
        private readonly Dictionary<ExpandedNodeId, Type> m_types = new Dictionary<ExpandedNodeId, Type>();
        private readonly Dictionary<ExpandedNodeId, GenericStructureDataType> m_genericTypes = new Dictionary<ExpandedNodeId, GenericStructureDataType>();
        private readonly Dictionary<ExpandedNodeId, GenericStructuredDataTypeDefinition> m_definitions = new Dictionary<ExpandedNodeId, GenericStructuredDataTypeDefinition>();
    }
    #endregion

    #region TypeUtils Class
    /// <summary>
    /// Comparison, copy and conversion of values of the built-in types.
    /// </summary>
    public static class TypeUtils
    {
        /// <summary>
        /// UTF-8 without byte order mark.
        /// </summary>
        public static readonly Encoding UTF8 = new UTF8Encoding(false);

        /// <summary>
        /// Returns a deep copy of a value (values that cannot change are returned as they are).
        /// </summary>
        public static object Clone(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is Array array)
            {
                // Array.Clone is shallow. For value-type elements that already gives an
                // independent copy, so the per-element pass below runs only for reference-type
                // elements.
                Array copy = (Array)array.Clone();

                if (!array.GetType().GetElementType().IsValueType)
                {
                    // Each flat position is turned into one index per dimension, so arrays of any
                    // rank are handled with GetValue and SetValue.
                    int[] indexes = new int[array.Rank];

                    for (int ii = 0; ii < array.Length; ii++)
                    {
                        int rest = ii;

                        for (int jj = array.Rank - 1; jj >= 0; jj--)
                        {
                            // The last dimension varies fastest. For a 2 by 3 array and ii = 4, jj
                            // = 1 gives 4 % 3 = 1 with rest 1, then jj = 0 gives 1 % 2 = 1, so the
                            // element is [1,1].
                            indexes[jj] = rest % array.GetLength(jj);
                            rest /= array.GetLength(jj);
                        }

                        // Each element is cloned recursively, so nested arrays and ICloneable
                        // elements are copied too; null elements stay null.
                        copy.SetValue(Clone(array.GetValue(indexes)), indexes);
                    }
                }

                return copy;
            }

            // Non-array values are copied only as deeply as their own Clone goes. Values that are
            // neither arrays nor ICloneable, such as boxed numbers, are returned as the same
            // object.
            if (value is ICloneable cloneable)
            {
                return cloneable.Clone();
            }

            return value;
        }

        /// <summary>
        /// Checks if two values are equal (structures field by field, arrays and lists element by element).
        /// </summary>
        public static bool IsEqual(object value1, object value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            // a value decides itself whether it equals null (a null NodeId, an empty LocalizedText or ExtensionObject).
            if (value1 == null || value2 == null)
            {
                object value = value1 ?? value2;
                // For example, comparing null with an ExtensionObject for which
                // ExtensionObject.IsNull is true gives true, even when its Equals(null) would not.
                return value.Equals(null) || (value is ExtensionObject extension && ExtensionObject.IsNull(extension));
            }

            // Two ExtensionObjects match when their TypeIds are equal and their bodies compare
            // equal by this same method, so an encodeable body is compared through its own
            // IsEqual.
            if (value1 is ExtensionObject extension1 && value2 is ExtensionObject extension2)
            {
                return NodeId.Equals(extension1.TypeId, extension2.TypeId) && IsEqual(extension1.Body, extension2.Body);
            }

            // Only value1 is tested here. If value2 is encodeable but value1 is not, the
            // comparison continues below with value1's Equals or the list walk.
            if (value1 is IEncodeable encodeable1)
            {
                return value2 is IEncodeable encodeable2 && encodeable1.IsEqual(encodeable2);
            }

            // Strings are enumerable but compared as whole values. Anything not enumerable on both
            // sides falls back to Equals, which is type-strict: a boxed int 1 and a boxed long 1
            // are not equal.
            if (value1 is string || value1 is not IEnumerable || value2 is not IEnumerable)
            {
                return value1.Equals(value2);
            }

            // Both enumerables are walked in step, so an int[] and a List<int> with the same items
            // compare equal. Comparing {1,2} with {1,2,3} fails when only the second yields a
            // third item.
            IEnumerator e1 = ((IEnumerable)value1).GetEnumerator();
            IEnumerator e2 = ((IEnumerable)value2).GetEnumerator();

            while (true)
            {
                bool more1 = e1.MoveNext();
                bool more2 = e2.MoveNext();

                if (more1 != more2)
                {
                    return false;
                }

                if (!more1)
                {
                    return true;
                }

                // Elements are compared recursively, so nested lists, ExtensionObjects and
                // encodeables inside them are compared in depth.
                if (!IsEqual(e1.Current, e2.Current))
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the default value of a built-in type as a Variant (Null for types without a default).
        /// </summary>
        public static Variant GetDefaultValue(BuiltInType type)
        {
            // Types with no scalar default, such as String, ByteString or Variant, give
            // Variant.Null rather than a typed Variant.
            object value = GetDefaultScalar(type);
            return value == null ? Variant.Null : new Variant(value, new TypeInfo(type, ValueRanks.Scalar));
        }

        /// <summary>
        /// Also used by CastScalar for null input. Each result is boxed as the target's own type;
        /// for example, Byte gives a boxed byte, not an int.
        /// </summary>
        private static object GetDefaultScalar(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: return false;
                case BuiltInType.SByte: return (sbyte)0;
                case BuiltInType.Byte: return (byte)0;
                case BuiltInType.Int16: return (short)0;
                case BuiltInType.UInt16: return (ushort)0;
                case BuiltInType.Int32: return 0;
                // Enumeration values are carried as Int32, so their default is an int 0.
                case BuiltInType.Enumeration: return 0;
                case BuiltInType.UInt32: return 0u;
                case BuiltInType.Int64: return 0L;
                case BuiltInType.UInt64: return 0UL;
                case BuiltInType.Float: return 0f;
                case BuiltInType.Double: return 0d;
                case BuiltInType.DateTime: return DateTime.MinValue;
                case BuiltInType.Guid: return Uuid.Empty;
                case BuiltInType.NodeId: return NodeId.Null;
                case BuiltInType.ExpandedNodeId: return ExpandedNodeId.Null;
                case BuiltInType.StatusCode: return new StatusCode(StatusCodes.Good);
                case BuiltInType.QualifiedName: return QualifiedName.Null;
                case BuiltInType.LocalizedText: return LocalizedText.Null;
                default: return null;
            }
        }

        /// <summary>
        /// Returns the data type id of a system type (null for a type that is no OPC UA type).
        /// </summary>
        public static NodeId GetDataTypeId(Type systemType)
        {
            // TypeInfo.Construct classifies the system type; BuiltInType.Null means it maps to no
            // built-in type, and the method returns null.
            TypeInfo typeInfo = TypeInfo.Construct(systemType);

            if (typeInfo.BuiltInType == BuiltInType.Null)
            {
                return null;
            }

            // A concrete encodeable class with a public parameterless constructor is instantiated
            // only to read its TypeId, so that constructor runs on every call.
            if (typeInfo.BuiltInType == BuiltInType.ExtensionObject && typeof(IEncodeable).IsAssignableFrom(systemType) && !systemType.IsAbstract
                && systemType.GetConstructor(Type.EmptyTypes) != null)
            {
                return ExpandedNodeId.ToNodeId(((IEncodeable)Activator.CreateInstance(systemType)).TypeId, null);
            }

            // Other structure-typed classes, such as abstract ones, report the generic Structure
            // data type.
            if (typeInfo.BuiltInType == BuiltInType.ExtensionObject)
            {
                return DataTypeIds.Structure;
            }

            // Built-in types get the numeric NodeId equal to their BuiltInType value.
            return new NodeId((uint)typeInfo.BuiltInType);
        }

        /// <summary>
        /// Formats a value for display.
        /// </summary>
        public static string Format(IFormatProvider provider, object value)
        {
            if (value == null)
            {
                return "(null)";
            }

            // Byte arrays are formatted through ByteString, instead of the bare array type name
            // that ToString would give.
            if (value is byte[] bytes)
            {
                return new ByteString(bytes).ToString();
            }

            // A null provider means invariant culture, so 1.5 formats as 1.5 whatever the thread's
            // culture. No format string is passed.
            if (value is IFormattable formattable)
            {
                return formattable.ToString(null, provider ?? CultureInfo.InvariantCulture);
            }

            return value.ToString();
        }

        /// <summary>
        /// Creates an array of the system type of a built-in type.
        /// </summary>
        public static Array CreateArray(BuiltInType builtInType, int[] dimensions)
        {
            // The element type is the scalar system type of the built-in type; each entry of
            // dimensions is the length of one dimension.
            return Array.CreateInstance(TypeInfo.GetSystemType(builtInType, ValueRanks.Scalar), dimensions);
        }

        /// <summary>
        /// Converts a value (scalar or array) to a built-in type.
        /// </summary>
        public static object Cast(object source, BuiltInType targetType)
        {
            // The source's TypeInfo is worked out from the value itself before converting.
            return Cast(source, TypeInfo.Construct(source), targetType);
        }

        /// <summary>
        /// Converts a value (scalar or array) of a known type to a built-in type.
        /// </summary>
        public static object Cast(object source, TypeInfo sourceType, BuiltInType targetType)
        {
            if (source == null)
            {
                return null;
            }

            // A Matrix is converted through its flat Elements array and rebuilt with the same
            // Dimensions, so the shape is kept while the element type changes.
            if (source is Matrix matrix)
            {
                Array elements = (Array)Cast(matrix.Elements, new TypeInfo(matrix.BuiltInType, ValueRanks.OneDimension), targetType);
                return new Matrix(elements, targetType, matrix.Dimensions);
            }

            // A byte[] headed for ByteString is one scalar value, not an array of bytes, so it
            // skips the element loop. Any other array, of any rank, becomes a one-dimensional
            // array of the target type with the same element count, in enumeration order. For
            // example, int[]{1,2} cast to Double gives double[]{1.0,2.0}.
            if (source is Array array && !(source is byte[] && targetType == BuiltInType.ByteString))
            {
                Array result = CreateArray(targetType, new int[] { array.Length });
                int index = 0;

                foreach (object element in array)
                {
                    // Null elements take the target type's default through CastScalar, so a null
                    // in a string[] cast to Int32 becomes 0.
                    result.SetValue(CastScalar(element, targetType), index++);
                }

                return result;
            }

            return CastScalar(source, targetType);
        }

        private static object CastScalar(object value, BuiltInType targetType)
        {
            if (value == null)
            {
                // Targets with no default, such as String, leave null as null.
                return GetDefaultScalar(targetType);
            }

            if (value is Variant variant)
            {
                // A Variant is unwrapped and its value cast again, which yields an array if the
                // Variant held one.
                return Cast(variant.Value, targetType);
            }

            if (value is StatusCode statusCode && targetType != BuiltInType.StatusCode)
            {
                // A StatusCode is reduced to its numeric Code for any other target, so it then
                // converts like a plain number.
                value = statusCode.Code;
            }

            if (value is Enum && targetType != BuiltInType.Enumeration)
            {
                // Enums become their Int32 value first, so an enum cast to Double or String gives
                // the number, not the member name. An Enumeration target keeps the enum here, and
                // Convert.ToInt32 below still turns it into an int.
                value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }

            // Convert rounds when narrowing from floating point, to even on a tie (2.5 gives 2,
            // 3.5 gives 4). It throws OverflowException when out of range, such as 300 to Byte.
            // That exception, FormatException and InvalidCastException all become BadTypeMismatch.
            try
            {
                switch (targetType)
                {
                    case BuiltInType.Boolean: return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    case BuiltInType.SByte: return Convert.ToSByte(value, CultureInfo.InvariantCulture);
                    case BuiltInType.Byte: return Convert.ToByte(value, CultureInfo.InvariantCulture);
                    case BuiltInType.Int16: return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                    case BuiltInType.UInt16: return Convert.ToUInt16(value, CultureInfo.InvariantCulture);
                    case BuiltInType.Int32:
                    case BuiltInType.Enumeration: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case BuiltInType.UInt32: return Convert.ToUInt32(value, CultureInfo.InvariantCulture);
                    case BuiltInType.Int64: return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case BuiltInType.UInt64: return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                    case BuiltInType.Float: return Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    case BuiltInType.Double: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    // String targets go through Format with invariant culture, so byte arrays come
                    // out as ByteString text.
                    case BuiltInType.String: return Format(CultureInfo.InvariantCulture, value);
                    // Text is parsed with invariant culture and adjusted to UTC; other values go
                    // through Convert.ToDateTime.
                    case BuiltInType.DateTime: return value is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    // Each non-numeric target tries a fixed list of source types. A break falls
                    // through to the BadTypeMismatch thrown at the end of the method.
                    case BuiltInType.Guid:
                        if (value is Uuid) return value;
                        if (value is Guid guid) return new Uuid(guid);
                        if (value is string guidText) return new Uuid(guidText);
                        if (value is byte[] guidBytes) return new Uuid(new Guid(guidBytes));
                        break;
                    case BuiltInType.ByteString:
                        if (value is byte[]) return value;
                        if (value is ByteString byteString) return (byte[])byteString;
                        if (value is string hex) return (byte[])ByteString.Parse(hex);
                        if (value is Uuid uuid) return uuid.ToByteArray();
                        break;
                    case BuiltInType.XmlElement:
                        if (value is XmlString) return value;
                        if (value is string xml) return new XmlString(xml);
                        if (value is XmlElement element) return new XmlString(element);
                        break;
                    case BuiltInType.NodeId:
                        if (value is NodeId) return value;
                        if (value is ExpandedNodeId expandedNodeId) return (NodeId)expandedNodeId;
                        if (value is string nodeIdText) return NodeId.Parse(nodeIdText);
                        if (value is uint numericId) return new NodeId(numericId);
                        break;
                    case BuiltInType.ExpandedNodeId:
                        if (value is ExpandedNodeId) return value;
                        if (value is NodeId nodeId) return (ExpandedNodeId)nodeId;
                        if (value is string expandedText) return ExpandedNodeId.Parse(expandedText);
                        if (value is uint expandedNumericId) return (ExpandedNodeId)new NodeId(expandedNumericId);
                        break;
                    case BuiltInType.StatusCode:
                        if (value is StatusCode) return value;
                        // Any other value is read as a uint code, so a negative number throws
                        // OverflowException and becomes BadTypeMismatch.
                        return new StatusCode(Convert.ToUInt32(value, CultureInfo.InvariantCulture));
                    case BuiltInType.QualifiedName:
                        if (value is QualifiedName) return value;
                        if (value is string name) return QualifiedName.Parse(name);
                        break;
                    case BuiltInType.LocalizedText:
                        if (value is LocalizedText) return value;
                        // Any value is accepted as text through Format, so this target never
                        // reaches the final mismatch.
                        return new LocalizedText(Format(CultureInfo.InvariantCulture, value));
                    case BuiltInType.ExtensionObject:
                        if (value is ExtensionObject) return value;
                        if (value is IEncodeable encodeable) return new ExtensionObject(encodeable);
                        break;
                    case BuiltInType.DataValue:
                        if (value is DataValue) return value;
                        // The value is wrapped in a Variant built with no TypeInfo given, then in
                        // a DataValue.
                        return new DataValue(new Variant(value, (TypeInfo)null));
                    case BuiltInType.Variant:
                        // A Variant input was already unwrapped above, so this wraps its inner
                        // value afresh.
                        return new Variant(value, (TypeInfo)null);
                    case BuiltInType.DiagnosticInfo:
                        if (value is DiagnosticInfo) return value;
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                // The message carries the value, the target type and the converter's own message.
                throw new StatusException(StatusCodes.BadTypeMismatch, "Cannot convert {0} to {1}: {2}", value, targetType, e.Message);
            }

            // Reached when no branch recognises the source type; for example, a DateTime cast to
            // NodeId ends here.
            throw new StatusException(StatusCodes.BadTypeMismatch, "Cannot convert a {0} to {1}.", value.GetType().Name, targetType);
        }
    }
    #endregion

    #region Utils Class
    /// <summary>
    /// Helpers the encoders and the transport share.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The URI scheme of OPC UA TCP.
        /// </summary>
        public const string UriSchemeOpcTcp = "opc.tcp";

        /// <summary>
        /// Settings for reading XML that refuse DTDs and do not resolve external resources.
        /// </summary>
        public static XmlReaderSettings DefaultXmlReaderSettings()
        {
            // A new settings object is returned on each call, so a caller may change it without
            // affecting others. DtdProcessing.Prohibit makes the reader throw on a DTD. With no
            // resolver, external resources are not fetched. Document conformance requires a single
            // root element.
            return new XmlReaderSettings()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                ConformanceLevel = ConformanceLevel.Document
            };
        }

        /// <summary>
        /// Increments a counter shared by threads and returns its new value.
        /// </summary>
        public static int IncrementIdentifier(ref int identifier) => System.Threading.Interlocked.Increment(ref identifier);

        /// <summary>
        /// Checks if two values are equal (byte arrays and lists element by element), as TypeUtils.IsEqual does.
        /// </summary>
        public static bool IsEqual(object value1, object value2) => TypeUtils.IsEqual(value1, value2);

        /// <summary>
        /// Milliseconds since the system started.
        /// </summary>
        public static int GetTickCount()
        {
            // Environment.TickCount wraps to negative after about 24.9 days of uptime. A
            // difference between two readings, computed with unchecked int subtraction, stays
            // correct across that wrap.
            return Environment.TickCount;
        }
    }
    #endregion

    #region DecodeHelpers Class
    /// <summary>
    /// Decoding of the headers every service message carries.
    /// </summary>
    public static class DecodeHelpers
    {
        /// <summary>
        /// Reads the ResponseHeader field (a new header when the field is absent and a header is required).
        /// </summary>
        public static ResponseHeader DecodeResponseHeader(IDecoder decoder, bool required)
        {
            // The field name is fixed to ResponseHeader. The cast throws InvalidCastException if
            // the decoder returns another encodeable type.
            ResponseHeader header = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));

            // With required false, a missing header stays null and callers receive null. With
            // required true, they always get a header, possibly a newly constructed one.
            if (header == null && required)
            {
                header = new ResponseHeader();
            }

            return header;
        }
    }
    #endregion
}
