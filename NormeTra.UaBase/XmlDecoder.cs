#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

#endregion Using Directives

namespace NormeTra.UaBase
{
    /// <summary>
    /// An object that reads objects from an XML encoded stream.
    /// </summary>
    public class XmlDecoder : IDecoder, IDisposable
    {
        #region Private Fields
        private const string OpcUaXmlTypesNamespace = "http://opcfoundation.org/UA/2008/02/Types.xsd";
        private const string XmlSchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        private XmlReader m_reader;
        /// <summary>
        /// The top entry is the namespace the next element must be in. Every push must be matched
        /// by a pop on all paths, or later name checks compare against the wrong namespace.
        /// </summary>
        private Stack<string> m_namespaces;
        private MessageContext m_context;
        /// <summary>
        /// Stacks of mapping tables; the last entry is the one in effect and may be null.
        /// </summary>
        private IList<ushort[]> m_namespaceMappings;
        private IList<ushort[]> m_serverMappings;
        /// <summary>
        /// Current nesting depth, checked against MaxCallDepth in IncrementCallDepth.
        /// </summary>
        private int m_callDepth;
        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes the message context of the decoder.
        /// </summary>
        /// <param name="context">The context.</param>
        public XmlDecoder(MessageContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            // No reader is attached with this constructor.
            m_reader = null;
            m_namespaces = new Stack<string>();
            m_context = context;
        }

        /// <summary>
        /// Initializes the object with a stream to read from.
        /// </summary>
        /// <param name="element">The input stream.</param>
        /// <param name="context">The context.</param>
        public XmlDecoder(XmlString element, MessageContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            m_namespaces = new Stack<string>();

            // A null element leaves the decoder without a reader, and ReadVariantContents then
            // returns null.
            if (element != (XmlString)null)
            {
                var istrm = new MemoryStream((byte[])element);

                XmlReaderSettings settings = Utils.DefaultXmlReaderSettings();
                // Fragment conformance lets the content be a bare element without an XML
                // declaration.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                m_reader = XmlReader.Create(istrm, settings);
            }
            else
            {
                m_reader = null;
            }

            m_context = context;
        }

        /// <summary>
        /// Initializes the object with a root element and a stream to read from.
        /// </summary>
        /// <param name="systemType">The type being read.</param>
        /// <param name="reader">The input stream.</param>
        /// <param name="context">The context.</param>
        public XmlDecoder(Type systemType, XmlReader reader, MessageContext context)
        {
            m_namespaces = new Stack<string>();
            m_reader = reader;
            m_context = context;

            string rootName = null;
            string namespaceUri = null;

            if (systemType != null)
            {
                // The expected root comes from the type's XML name. Without a type, or when that
                // name has no namespace, it is taken from the first element in the stream.
                var xmlName = EncodeableFactory.GetXmlName(systemType);
                namespaceUri = xmlName.Namespace;
                rootName = xmlName.Name;
            }

            if (namespaceUri == null)
            {
                m_reader.MoveToContent();
                namespaceUri = m_reader.NamespaceURI;
                rootName = m_reader.Name;
            }

            // A prefixed name such as ua:Foo is reduced to Foo, since BeginField matches by local
            // name.
            int index = rootName.IndexOf(':');

            if (index != -1)
            {
                rootName = rootName.Substring(index + 1);
            }

            PushNamespace(namespaceUri);
            // The root is required, so a mismatch throws. Its start tag is consumed here and its
            // namespace stays on the stack for the life of the decoder. Close(true) reads the
            // matching end tag.
            BeginField(rootName, false);
        }
        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Sets the mapping tables that adjust NamespaceIndex and ServerIndex in NodeIds.
        /// </summary>
        public void SetMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // Clearing both lists first leaves exactly one table set, so a later PopMappingTables
            // empties them.
            m_serverMappings = null;
            m_namespaceMappings = null;
            PushMappingTables(namespaceUris, serverUris);
        }

        /// <summary>
        /// Sets the mapping tables that adjust NamespaceIndex and ServerIndex in NodeIds.
        /// </summary>
        public void PushMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // Each push adds one entry to both lists, null where no table applies, so pushes and
            // pops stay paired.
            if (m_namespaceMappings == null)
            {
                m_namespaceMappings = new List<ushort[]>();
            }

            if (namespaceUris != null && m_context.NamespaceUris != null)
            {
                // MapNamespaceIndex indexes the resulting table by the namespace index read from
                // the stream.
                m_namespaceMappings.Add(m_context.NamespaceUris.CreateMapping(namespaceUris, false));
            }
            else
            {
                m_namespaceMappings.Add(null);
            }

            if (m_serverMappings == null)
            {
                m_serverMappings = new List<ushort[]>();
            }

            if (serverUris != null && m_context.ServerUris != null)
            {
                m_serverMappings.Add(m_context.ServerUris.CreateMapping(serverUris, false));
                return;
            }
            m_serverMappings.Add(null);
        }

        /// <summary>
        /// Restores a previous set of mapping tables.
        /// </summary>
        public void PopMappingTables()
        {
            // Popping empty lists does nothing, so an unmatched pop is not an error.
            if (m_namespaceMappings != null && m_namespaceMappings.Count > 0)
            {
                m_namespaceMappings.RemoveAt(m_namespaceMappings.Count - 1);
            }

            if (m_serverMappings != null && m_serverMappings.Count > 0)
            {
                m_serverMappings.RemoveAt(m_serverMappings.Count - 1);
            }
        }

        /// <summary>
        /// Loads a string table from the stream.
        /// </summary>
        public bool LoadStringTable(string tableName, string elementName, StringTable stringTable)
        {
            // The table and its entries are in the types namespace. The finally block pops it even
            // when reading throws.
            PushNamespace(OpcUaXmlTypesNamespace);

            try
            {
                // An absent table returns false without consuming anything.
                if (!Peek(tableName))
                {
                    return false;
                }

                ReadStartElement();

                while (Peek(elementName))
                {
                    string text = ReadString(elementName);
                    stringTable.Add(text);
                }

                // Skip consumes the rest of the table through its end tag.
                Skip(new XmlQualifiedName(tableName, OpcUaXmlTypesNamespace));
                return true;
            }
            finally
            {
                PopNamespace();
            }
        }

        /// <summary>
        /// Closes the XML reader.
        /// </summary>
        public void Close()
        {
            if (m_reader != null)
            {
                m_reader.Close();
            }
        }

        /// <summary>
        /// Closes the XML reader when the state is End Element.
        /// </summary>
        public void Close(bool checkEof)
        {
            if (m_reader != null)
            {
                // check for the last end element.
                if (checkEof && m_reader.NodeType != XmlNodeType.None)
                {
                    // NodeType None means the reader has not started or has reached the end.
                    // Otherwise the reader must be on the final end tag, such as the root opened
                    // by the type constructor, or ReadEndElement throws.
                    m_reader.ReadEndElement();
                }

                m_reader.Close();
            }
        }

        /// <summary>
        /// Reads the next element.
        /// </summary>
        /// <param name="nodeType">Expected node type.</param>
        /// <returns> the qualified name of the next element or null</returns>
        public XmlQualifiedName Peek(XmlNodeType nodeType)
        {
            m_reader.MoveToContent();

            // None matches any node type. The reader is only moved past whitespace; nothing is
            // consumed.
            if (nodeType != XmlNodeType.None)
            {
                if (nodeType != m_reader.NodeType)
                {
                    return null;
                }
            }

            return new XmlQualifiedName(m_reader.LocalName, m_reader.NamespaceURI);
        }

        /// <summary>
        /// Moves to the content.
        /// </summary>
        /// <param name="fieldName">Expected field name.</param>
        public bool Peek(string fieldName)
        {
            // Nothing is consumed. The name must also be in the namespace on top of the stack.
            m_reader.MoveToContent();

            // element expected.
            if (XmlNodeType.Element != m_reader.NodeType)
            {
                return false;
            }

            // check field name.
            if (fieldName != m_reader.LocalName)
            {
                return false;
            }

            // check namespace.
            if (m_namespaces.Peek() != m_reader.NamespaceURI)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the start element.
        /// </summary>
        public void ReadStartElement()
        {
            bool isEmpty = m_reader.IsEmptyElement;
            m_reader.ReadStartElement();

            // After a non-empty start tag, the reader is moved past whitespace to the first child
            // or the end tag.
            if (!isEmpty)
            {
                m_reader.MoveToContent();
            }
        }

        /// <summary>
        /// Skips content.
        /// </summary>
        /// <param name="qname">The qualified name of the end tag being Skipped.</param>
        public void Skip(XmlQualifiedName qname)
        {
            // The reader must be inside the qname element. The loop skips node by node and ends
            // once the matching end tag has been passed.
            m_reader.MoveToContent();

            // keep track of the tag depth.
            int count = 1;

            while (count > 0)
            {
                // check if reading a node.
                if (m_reader.NodeType == XmlNodeType.EndElement)
                {
                    if (m_reader.LocalName == qname.Name && m_reader.NamespaceURI == qname.Namespace)
                    {
                        count--;
                    }
                }
                else if (m_reader.NodeType == XmlNodeType.Element)
                {
                    if (m_reader.LocalName == qname.Name && m_reader.NamespaceURI == qname.Namespace)
                    {
                        count++;
                    }
                }

                m_reader.Skip();
                m_reader.MoveToContent();
            }
        }

        /// <summary>
        /// Reads a Variant from the stream.
        /// </summary>
        /// <returns>BuiltInType type</returns>
        public object ReadVariantContents(out TypeInfo typeInfo)
        {
            return ReadVariantContents(false, out typeInfo);
        }

        /// <summary>
        /// Reads a Variant from the stream.
        /// </summary>
        /// <returns>BuiltInType type</returns>
        private object ReadVariantContents(bool calledFromReadMatrix, out TypeInfo typeInfo)
        {
            typeInfo = TypeInfo.Unknown;

            if (m_reader == null)
            {
                return null;
            }

            // Leading text and whitespace are skipped up to the first element. An end tag or the
            // end of the stream means there is no value element, which is a decoding error.
            while (m_reader.NodeType != XmlNodeType.Element)
            {
                if (m_reader.NodeType == XmlNodeType.EndElement || !m_reader.Read())
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "Expected element not found while decoding a Variant.");
                }
            }

            try
            {
                // The value element and its children are in the types namespace. The finally block
                // pops it again on every return and throw.
                m_namespaces.Push(OpcUaXmlTypesNamespace);

                // peek at the value type.
                string valueName = m_reader.LocalName;

                // A ListOf prefix selects the array form, and the remainder picks the element
                // type, e.g. Int32 from ListOfInt32. The collection is turned into a plain array
                // for the Variant.
                if (valueName.StartsWith("ListOf", StringComparison.Ordinal))
                {
                    string fieldName = valueName.Substring("ListOf".Length);

                    switch (fieldName)
                    {
                        case "Boolean":
                            {
                                typeInfo = TypeInfo.Arrays.Boolean;
                                var value = ReadBooleanArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "SByte":
                            {
                                typeInfo = TypeInfo.Arrays.SByte;
                                var value = ReadSByteArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Byte":
                            {
                                typeInfo = TypeInfo.Arrays.Byte;
                                var value = ReadByteArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Int16":
                            {
                                typeInfo = TypeInfo.Arrays.Int16;
                                var value = ReadInt16Array(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "UInt16":
                            {
                                typeInfo = TypeInfo.Arrays.UInt16;
                                var value = ReadUInt16Array(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Int32":
                            {
                                typeInfo = TypeInfo.Arrays.Int32;
                                var value = ReadInt32Array(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "UInt32":
                            {
                                typeInfo = TypeInfo.Arrays.UInt32;
                                var value = ReadUInt32Array(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Int64":
                            {
                                typeInfo = TypeInfo.Arrays.Int64;
                                var value = ReadInt64Array(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "UInt64":
                            {
                                typeInfo = TypeInfo.Arrays.UInt64;
                                var value = ReadUInt64Array(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Float":
                            {
                                typeInfo = TypeInfo.Arrays.Float;
                                var value = ReadFloatArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Double":
                            {
                                typeInfo = TypeInfo.Arrays.Double;
                                var value = ReadDoubleArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "String":
                            {
                                typeInfo = TypeInfo.Arrays.String;
                                var value = ReadStringArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "DateTime":
                            {
                                typeInfo = TypeInfo.Arrays.DateTime;
                                var value = ReadDateTimeArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Guid":
                            {
                                typeInfo = TypeInfo.Arrays.Guid;
                                var value = ReadGuidArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "ByteString":
                            {
                                typeInfo = TypeInfo.Arrays.ByteString;
                                var value = ReadByteStringArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "XmlElement":
                            {
                                typeInfo = TypeInfo.Arrays.XmlElement;
                                var value = ReadXmlElementArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "NodeId":
                            {
                                typeInfo = TypeInfo.Arrays.NodeId;
                                var value = ReadNodeIdArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "ExpandedNodeId":
                            {
                                typeInfo = TypeInfo.Arrays.ExpandedNodeId;
                                var value = ReadExpandedNodeIdArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "StatusCode":
                            {
                                typeInfo = TypeInfo.Arrays.StatusCode;
                                var value = ReadStatusCodeArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "DiagnosticInfo":
                            {
                                typeInfo = TypeInfo.Arrays.DiagnosticInfo;
                                var value = ReadDiagnosticInfoArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "QualifiedName":
                            {
                                typeInfo = TypeInfo.Arrays.QualifiedName;
                                var value = ReadQualifiedNameArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "LocalizedText":
                            {
                                typeInfo = TypeInfo.Arrays.LocalizedText;
                                var value = ReadLocalizedTextArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "ExtensionObject":
                            {
                                typeInfo = TypeInfo.Arrays.ExtensionObject;
                                var value = ReadExtensionObjectArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "DataValue":
                            {
                                typeInfo = TypeInfo.Arrays.DataValue;
                                var value = ReadDataValueArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }

                        case "Variant":
                            {
                                typeInfo = TypeInfo.Arrays.Variant;
                                var value = ReadVariantArray(valueName);
                                return value != null ? value.ToArray() : null;
                            }
                    }

                    // Any ListOf name not listed above is rejected.
                    throw new StatusException(StatusCodes.BadDecodingError,
                        $"Element '{m_reader.NamespaceURI}:{m_reader.LocalName}' is not allowed in an Variant.");
                }

                switch (valueName)
                {
                    case "Null": // set to default if not specified.
                        {
                            // this should provide the null if the element is not there
                            if (BeginField(valueName, true))
                            {
                                EndField(valueName);
                            }

                            // Null leaves typeInfo as Unknown.
                            return null;
                        }

                    case "Boolean":
                        {
                            typeInfo = TypeInfo.Scalars.Boolean;
                            return ReadBoolean(valueName);
                        }

                    case "SByte":
                        {
                            typeInfo = TypeInfo.Scalars.SByte;
                            return ReadSByte(valueName);
                        }

                    case "Byte":
                        {
                            typeInfo = TypeInfo.Scalars.Byte;
                            return ReadByte(valueName);
                        }

                    case "Int16":
                        {
                            typeInfo = TypeInfo.Scalars.Int16;
                            return ReadInt16(valueName);
                        }

                    case "UInt16":
                        {
                            typeInfo = TypeInfo.Scalars.UInt16;
                            return ReadUInt16(valueName);
                        }

                    case "Int32":
                        {
                            typeInfo = TypeInfo.Scalars.Int32;
                            return ReadInt32(valueName);
                        }

                    case "UInt32":
                        {
                            typeInfo = TypeInfo.Scalars.UInt32;
                            return ReadUInt32(valueName);
                        }

                    case "Int64":
                        {
                            typeInfo = TypeInfo.Scalars.Int64;
                            return ReadInt64(valueName);
                        }

                    case "UInt64":
                        {
                            typeInfo = TypeInfo.Scalars.UInt64;
                            return ReadUInt64(valueName);
                        }

                    case "Float":
                        {
                            typeInfo = TypeInfo.Scalars.Float;
                            return ReadFloat(valueName);
                        }

                    case "Double":
                        {
                            typeInfo = TypeInfo.Scalars.Double;
                            return ReadDouble(valueName);
                        }

                    case "String":
                        {
                            typeInfo = TypeInfo.Scalars.String;
                            return ReadString(valueName);
                        }

                    case "DateTime":
                        {
                            typeInfo = TypeInfo.Scalars.DateTime;
                            return ReadDateTime(valueName);
                        }

                    case "Guid":
                        {
                            typeInfo = TypeInfo.Scalars.Guid;
                            return ReadGuid(valueName);
                        }

                    case "ByteString":
                        {
                            typeInfo = TypeInfo.Scalars.ByteString;
                            return ReadByteString(valueName);
                        }

                    case "XmlElement":
                        {
                            typeInfo = TypeInfo.Scalars.XmlElement;
                            return ReadXmlElement(valueName);
                        }

                    case "NodeId":
                        {
                            typeInfo = TypeInfo.Scalars.NodeId;
                            return ReadNodeId(valueName);
                        }

                    case "ExpandedNodeId":
                        {
                            typeInfo = TypeInfo.Scalars.ExpandedNodeId;
                            return ReadExpandedNodeId(valueName);
                        }

                    case "StatusCode":
                        {
                            typeInfo = TypeInfo.Scalars.StatusCode;
                            return ReadStatusCode(valueName);
                        }

                    case "DiagnosticInfo":
                        {
                            typeInfo = TypeInfo.Scalars.DiagnosticInfo;
                            return ReadDiagnosticInfo(valueName);
                        }

                    case "QualifiedName":
                        {
                            typeInfo = TypeInfo.Scalars.QualifiedName;
                            return ReadQualifiedName(valueName);
                        }

                    case "LocalizedText":
                        {
                            typeInfo = TypeInfo.Scalars.LocalizedText;
                            return ReadLocalizedText(valueName);
                        }

                    case "ExtensionObject":
                        {
                            typeInfo = TypeInfo.Scalars.ExtensionObject;
                            return ReadExtensionObject(valueName);
                        }

                    case "DataValue":
                        {
                            typeInfo = TypeInfo.Scalars.DataValue;
                            return ReadDataValue(valueName);
                        }

                    case "Matrix":
                        {
                            // A matrix may not contain a matrix, so the nested element is refused
                            // instead of being read recursively.
                            if (calledFromReadMatrix)
                            {
                                throw new StatusException(StatusCodes.BadDecodingError,
                                    $"Element '{m_reader.NamespaceURI}:{m_reader.LocalName}' is not allowed in an Variant.");
                            }

                            var result = ReadMatrix(valueName);
                            typeInfo = result.TypeInfo;
                            return result;
                        }

                    case "Variant":
                        {
                            // A Variant element is accepted only as a matrix element, where it
                            // wraps a value of any type.
                            if (calledFromReadMatrix)
                            {
                                typeInfo = TypeInfo.Scalars.Variant;
                                return ReadVariant(valueName);
                            }

                            throw new StatusException(StatusCodes.BadDecodingError,
                                $"Element '{m_reader.NamespaceURI}:{m_reader.LocalName}' is not allowed in an Variant.");
                        }
                }
                throw new StatusException(StatusCodes.BadDecodingError,
                    $"Element '{m_reader.NamespaceURI}:{m_reader.LocalName}' is not allowed in an Variant.");
            }
            finally
            {
                m_namespaces.Pop();
            }
        }
        /// <summary>
        /// Reads an extension object from the stream.
        /// </summary>
        /// <param name="typeId">The encoding type id used to encode the body.</param>
        /// <returns>The decoded body.</returns>
        public object ReadExtensionObjectBody(ExpandedNodeId typeId)
        {
            // The reader must be on the first child of Body. The cases are tried in a fixed order:
            // raw bytes, empty element, compiled type, structured definition, generic type, then
            // raw XML.
            m_reader.MoveToContent();

            // read raw bytes.
            if (m_reader.LocalName == "ByteString" && m_reader.NamespaceURI == OpcUaXmlTypesNamespace)
            {
                // The ByteString element is matched against the types namespace, which is popped
                // again before returning.
                PushNamespace(OpcUaXmlTypesNamespace);
                byte[] bytes = ReadByteString("ByteString");
                PopNamespace();
                return bytes;
            }

            // create the XML document.
            var doc = new XmlDocument();

            // An empty body element is returned as the XmlElement itself, not wrapped in an
            // XmlString as the unknown case at the end is.
            if (m_reader.IsEmptyElement)
            {
                // ReadOuterXml consumes the whole element and leaves the reader on what follows
                // it, so the caller's EndField for Body still matches.
                using (XmlReader reader = XmlReader.Create(new StringReader(m_reader.ReadOuterXml()), Utils.DefaultXmlReaderSettings()))
                {
                    doc.Load(reader);
                }
                return doc.DocumentElement;
            }

            // look up the type using the encoding id.
            Type systemType = m_context.Factory.GetSystemType(typeId);

            // read a builtin object embedded an extension object.
            if (systemType != null)
            {
                // The body element's own namespace becomes the expected one, so the element can be
                // matched by its current name.
                PushNamespace(m_reader.NamespaceURI);
                var encodeable = ReadEncodeable(m_reader.LocalName, systemType);
                PopNamespace();
                return encodeable;
            }

            // look up generic structure definition.
            GenericStructuredDataTypeDefinition definition = m_context.Factory.GetDataTypeDefinition(typeId);
            if (definition != null)
            {
                PushNamespace(m_reader.NamespaceURI);
                var encodeable = ReadGenericEncodeable(m_reader.LocalName, definition);
                PopNamespace();
                return encodeable;
            }

            // look up generic structure definition.
            GenericStructureDataType genericType = m_context.Factory.GetGenericType(typeId);
            if (genericType != null)
            {
                PushNamespace(m_reader.NamespaceURI);
                var encodeable = ReadGenericEncodeable(m_reader.LocalName, genericType);
                PopNamespace();
                return encodeable;
            }

            // save unknown extension onject as xml element.
            using (XmlReader reader = XmlReader.Create(new StringReader(m_reader.ReadOuterXml()), Utils.DefaultXmlReaderSettings()))
            {
                doc.Load(reader);
            }

            return (XmlString)doc.DocumentElement;
        }
        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The reader is closed even when it was supplied by the caller, so it must not be used
            // after disposal.
            if (disposing && m_reader != null)
            {
                m_reader.Close();
            }
        }

        #endregion Protected Methods

        #region Properties

        /// <summary>
        /// Gets the type of the encoding.
        /// </summary>
        /// <value>The type of the encoding.</value>
        public EncodingType EncodingType => EncodingType.Xml;

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        public MessageContext Context => m_context;

        /// <summary>
        /// Gets the current element name for a union.
        /// </summary>
        /// <value>The name of the union field.</value>
        public string UnionFieldName => null;
        #endregion Properties

        #region IDecoder Members
        /// <summary>
        /// Pushes a namespace onto the namespace stack.
        /// </summary>
        /// <param name="namespaceUri">The namespace URI.</param>
        public void PushNamespace(string namespaceUri)
        {
            m_namespaces.Push(namespaceUri);
        }

        /// <summary>
        /// Pops the current encoding namespace off the namespace stack.
        /// </summary>
        public void PopNamespace()
        {
            m_namespaces.Pop();
        }

        /// <summary>
        /// Reads a Boolean value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public bool ReadBoolean(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    // XmlConvert.ToBoolean accepts only true, false, 1 and 0. The text is lowered
                    // first so that True or TRUE are also taken.
                    bool bvalue = XmlConvert.ToBoolean(value.ToLowerInvariant());
                    EndField(fieldName);
                    return bvalue;
                }
            }

            // Absent, nil or empty fields read as false. BeginField has already consumed an empty
            // element, so no EndField is needed.
            return false;
        }

        /// <summary>
        /// Reads a SByte value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public sbyte ReadSByte(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    sbyte bvalue = XmlConvert.ToSByte(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads a Byte value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public byte ReadByte(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    // Text outside the type's range throws OverflowException, e.g. 300 for a Byte.
                    // Malformed text throws FormatException. The other integer readers behave the
                    // same way.
                    byte bvalue = XmlConvert.ToByte(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads a Int16 value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public short ReadInt16(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    short bvalue = XmlConvert.ToInt16(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads a UInt16 value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public ushort ReadUInt16(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    ushort bvalue = XmlConvert.ToUInt16(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a Int32 value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public int ReadInt32(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    int bvalue = XmlConvert.ToInt32(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a UInt32 value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public uint ReadUInt32(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    uint bvalue = XmlConvert.ToUInt32(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads a Int64 value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public long ReadInt64(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    long bvalue = XmlConvert.ToInt64(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a UInt64 value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public ulong ReadUInt64(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    ulong bvalue = XmlConvert.ToUInt64(value);
                    EndField(fieldName);
                    return bvalue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a Float value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public float ReadFloat(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    // The IEEE special strings are matched exactly and case-sensitively. None of
                    // them equals zero, so only ordinary text such as 1.5 or 0 reaches XmlConvert
                    // below.
                    float fvalue = 0;

                    // check for IEEE special strings.
                    if (value.Length == 3)
                    {
                        if (value == "NaN")
                        {
                            fvalue = float.NaN;
                        }

                        if (value == "INF")
                        {
                            fvalue = float.PositiveInfinity;
                        }
                    }

                    if (value.Length == 4)
                    {
                        if (value == "-INF")
                        {
                            fvalue = float.NegativeInfinity;
                        }
                    }

                    // convert normal value.
                    if (fvalue == 0)
                    {
                        fvalue = XmlConvert.ToSingle(value);
                    }

                    EndField(fieldName);
                    return fvalue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a Double value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public double ReadDouble(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                if (!string.IsNullOrEmpty(value))
                {
                    // Same special-string handling as ReadFloat.
                    double dvalue = 0;

                    // check for IEEE special strings.
                    if (value.Length == 3)
                    {
                        if (value == "NaN")
                        {
                            dvalue = double.NaN;
                        }

                        if (value == "INF")
                        {
                            dvalue = double.PositiveInfinity;
                        }
                    }

                    if (value.Length == 4)
                    {
                        if (value == "-INF")
                        {
                            dvalue = double.NegativeInfinity;
                        }
                    }

                    // convert normal value.
                    if (dvalue == 0)
                    {
                        dvalue = XmlConvert.ToDouble(value);
                    }

                    EndField(fieldName);
                    return dvalue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a String value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxStringLength">The maximum length for string.</param>
        /// <returns> The decoded value. </returns>
        public string ReadString(string fieldName, uint maxStringLength = 0)
        {
            bool isNil = false;

            if (BeginField(fieldName, true, out isNil))
            {
                // The length limit is applied before trimming, so indentation counts toward it.
                string value = ReadString(maxStringLength);

                if (value != null)
                {
                    // must apply a trim because XML writers indent all text values.
                    value = value.Trim();
                }

                EndField(fieldName);
                return value;
            }

            // Reaching here means BeginField returned false. An empty element gives string.Empty,
            // while a missing or nil element gives null.
            if (!isNil)
            {
                return string.Empty;
            }

            // the string was null.
            return null;
        }

        /// <summary>
        /// Reads a DateTime value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public DateTime ReadDateTime(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                string value = ReadString();

                // do a quick parameter check because .NET can be very slow at reporting badly formatted datetimes.
                if (m_context.MaxStringLength > 0 && value != null && m_context.MaxStringLength < value.Length)
                {
                    throw new StatusException(new StatusCode(StatusCodes.BadEncodingLimitsExceeded));
                }

                if (!string.IsNullOrEmpty(value))
                {
                    // The result is a UTC DateTime, and values carrying an offset are converted to
                    // UTC.
                    DateTime datetime = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);

                    EndField(fieldName);
                    return datetime;
                }
            }

            // Absent, empty or nil fields give DateTime.MinValue.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Reads a GUID value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The decoded value.</returns>
        public Uuid ReadGuid(string fieldName)
        {
            Uuid value = default(Uuid);

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                // The GUID text sits in a child String element in the types namespace. A missing
                // field leaves the default Uuid.
                value.GuidText = ReadString("String");
                PopNamespace();

                EndField(fieldName);
            }

            return value;
        }

        /// <summary>
        /// Reads a byte array value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxStringLength">The maximum length for byte string.</param>
        /// <returns> The decoded value. </returns>
        public byte[] ReadByteString(string fieldName, uint maxStringLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                byte[] value;

                // The whole text content is Base64-decoded, and a malformed value throws
                // FormatException.
                string text = m_reader.ReadContentAsString();

                if (!string.IsNullOrEmpty(text))
                {
                    value = Convert.FromBase64String(text);
                }
                else
                {
                    value = Array.Empty<byte>();
                }

                if (value != null)
                {
                    // Limits apply to the decoded bytes; for example the eight characters AAAAAAAA
                    // decode to 6 bytes. An explicit limit replaces the context one.
                    if (maxStringLength > 0 || m_context.MaxByteStringLength > 0)
                    {
                        int length = value.Length;

                        if (maxStringLength > 0)
                        {
                            if (length > maxStringLength)
                            {
                                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "{0}: MaxStringLength {1} < {2}", fieldName, maxStringLength, length);
                            }
                        }
                        else if (m_context.MaxByteStringLength < value.Length)
                        {
                            throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "{0}: MaxByteStringLength {1} < {2}", fieldName, m_context.MaxByteStringLength, length);
                        }
                    }
                }

                EndField(fieldName);
                return value;
            }

            if (!isNil)
            {
                return Array.Empty<byte>();
            }

            // the byte string was null.
            return null;
        }

        /// <summary>
        /// Recursively reads the fields from an XML tree.
        /// </summary>
        private void ExtractXml(StringBuilder builder)
        {
            // write the element tag.
            builder.Append("<");
            builder.Append(m_reader.Prefix);
            builder.Append(":");
            builder.Append(m_reader.LocalName);

            // check for attributes.
            if (m_reader.HasAttributes)
            {
                for (int i = 0; i < m_reader.AttributeCount; i++)
                {
                    m_reader.MoveToAttribute(i);
                    builder.Append(" ");
                    builder.Append(m_reader.Name);
                    builder.Append("='");
                    builder.Append(m_reader.Value);
                    builder.Append("'");
                }

                m_reader.MoveToElement();
            }

            m_reader.MoveToContent();

            // check for end of document.
            while (m_reader.NodeType != XmlNodeType.EndElement)
            {
                if (m_reader.IsStartElement())
                {
                    ExtractXml(builder);
                    continue;
                }

                builder.Append(m_reader.ReadContentAsString());
            }

            // always skip the last end element.
            m_reader.ReadEndElement();
        }

        /// <summary>
        /// Reads a XmlElement value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public XmlString ReadXmlElement(string fieldName)
        {
            // MoveToElement(null) steps to the first child element of the field, and that child,
            // not the field, becomes the returned element. A field without a child element returns
            // null.
            if (BeginField(fieldName, true) && MoveToElement(null))
            {
                var doc = new XmlDocument();

                // recursively read the element.
                XmlElement root = doc.CreateElement(m_reader.Prefix, m_reader.LocalName, m_reader.NamespaceURI);
                doc.AppendChild(root);

                // copy any attributes.
                if (m_reader.MoveToFirstAttribute())
                {
                    do
                    {
                        XmlAttribute attribute = doc.CreateAttribute(m_reader.Name);
                        attribute.Value = m_reader.Value;
                        root.Attributes.Append(attribute);
                    }
                    while (m_reader.MoveToNextAttribute());

                    // Reading attributes moves the reader onto them, so it is brought back to the
                    // element before its content is read.
                    m_reader.MoveToContent();
                }

                // ReadInnerXml consumes the child through its end tag, leaving the reader on the
                // field's end tag for EndField.
                root.InnerXml = m_reader.ReadInnerXml();

                EndField(fieldName);

                return new XmlString(root);
            }

            // return the null value.
            return null;
        }

        /// <summary>
        /// Reads a NodeId value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public NodeId ReadNodeId(string fieldName)
        {
            var value = new NodeId();

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                value.IdentifierText = ReadString("Identifier");
                PopNamespace();
                EndField(fieldName);
            }

            // The namespace index is mapped even when the field is absent. The default index 0
            // then goes through the current table like any other.
            value.NamespaceIndex = MapNamespaceIndex(value.NamespaceIndex);
            return value;
        }

        /// <summary>
        /// Reads a NodeId value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public ExpandedNodeId ReadExpandedNodeId(string fieldName)
        {
            var value = new ExpandedNodeId();

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                value.IdentifierText = ReadString("Identifier");
                PopNamespace();
                EndField(fieldName);
            }

            value.NamespaceIndex = MapNamespaceIndex(value.NamespaceIndex);
            value.ServerIndex = MapServerIndex(value.ServerIndex);
            // The cached form is rebuilt because the indexes may have changed after the identifier
            // text was parsed.
            value.UpdateCache();

            return value;
        }

        /// <summary>
        /// Reads a StatusCode value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public StatusCode ReadStatusCode(string fieldName)
        {
            StatusCode value = default(StatusCode);

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                // The numeric code is in a child Code element. A missing field gives the default
                // StatusCode.
                var code = ReadUInt32("Code");
                value = new StatusCode(code);
                PopNamespace();

                EndField(fieldName);
            }

            return value;
        }

        /// <summary>
        /// Reads a DiagnosticInfo value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public DiagnosticInfo ReadDiagnosticInfo(string fieldName)
        {
            DiagnosticInfo value = null;

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                value = ReadDiagnosticInfo();
                PopNamespace();
                EndField(fieldName);
                return value;
            }

            return value;
        }

        /// <summary>
        /// Reads a DiagnosticInfo value from the stream.
        /// </summary>
        /// <returns> The decoded value. </returns>
        public DiagnosticInfo ReadDiagnosticInfo()
        {
            // reads a diagnostic info structure without a wrapper.
            var value = new DiagnosticInfo();

            // The fields are read from inside the element the caller entered, in this fixed order.
            // Each one is optional, but a field that appears out of order is left unread and makes
            // the caller's EndField throw.
            if (BeginField("SymbolicId", true))
            {
                // A null name makes ReadInt32 read the text of the element just entered by
                // BeginField.
                value.SymbolicId = ReadInt32(null);
                EndField("SymbolicId");
            }

            if (BeginField("NamespaceUri", true))
            {
                value.NamespaceUri = ReadInt32(null);
                EndField("NamespaceUri");
            }

            if (BeginField("Locale", true))
            {
                value.Locale = ReadInt32(null);
                EndField("Locale");
            }

            if (BeginField("LocalizedText", true))
            {
                value.LocalizedText = ReadInt32(null);
                EndField("LocalizedText");
            }

            value.AdditionalInfo = ReadString("AdditionalInfo");
            value.InnerStatusCode = ReadStatusCode("InnerStatusCode");

            // read the inner diagnostic info.
            if (BeginField("InnerDiagnosticInfo", true))
            {
                // check for stack overflow.
                try
                {
                    // Each nested InnerDiagnosticInfo counts toward MaxCallDepth, which bounds the
                    // recursion.
                    IncrementCallDepth("InnerDiagnosticInfo");
                    value.InnerDiagnosticInfo = ReadDiagnosticInfo();
                }
                finally
                {
                    m_callDepth--;
                }
                EndField("InnerDiagnosticInfo");
            }

            return value;
        }

        /// <summary>
        /// Reads a QualifiedName value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public QualifiedName ReadQualifiedName(string fieldName)
        {
            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);

                ushort index = 0;

                if (BeginField("NamespaceIndex", true))
                {
                    index = ReadUInt16(null);
                    EndField("NamespaceIndex");
                }

                bool isNull = false;
                string name = null;

                // A missing Name gives null and an empty one gives an empty string. Both count as
                // empty in the null check below.
                if (BeginField("Name", true, out isNull))
                {
                    name = ReadString(null);
                    EndField("Name");
                }
                else if (!isNull)
                {
                    name = string.Empty;
                }

                PopNamespace();
                EndField(fieldName);

                // do not map the index 0 because is a well known URI.
                index = MapNamespaceIndex(index);

                // check for null.
                if (index == 0 && string.IsNullOrEmpty(name))
                {
                    // Index 0 with no name is returned as the shared QualifiedName.Null rather
                    // than a new instance.
                    return QualifiedName.Null;
                }

                return new QualifiedName(name, index);
            }

            return QualifiedName.Null;
        }

        /// <summary>
        /// Reads a LocalizedText value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxStringLength">The max string length.</param>
        /// <returns> The decoded value. </returns>
        public LocalizedText ReadLocalizedText(string fieldName, uint maxStringLength = 0)
        {
            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);

                bool isNull = false;
                string text = null;
                string locale = null;

                if (BeginField("Locale", true, out isNull))
                {
                    locale = ReadString(null);
                    EndField("Locale");
                }
                else if (!isNull)
                {
                    locale = string.Empty;
                }

                // Only Text receives the length limit; Locale is read with none.
                if (BeginField("Text", true, out isNull))
                {
                    text = ReadString(null, maxStringLength);
                    EndField("Text");
                }
                else if (!isNull)
                {
                    text = string.Empty;
                }

                LocalizedText value = LocalizedText.Null;

                // When both parts are null or empty, the shared LocalizedText.Null is returned.
                if (!string.IsNullOrEmpty(locale) || !string.IsNullOrEmpty(text))
                {
                    value = new LocalizedText(locale, text);
                }

                PopNamespace();
                EndField(fieldName);

                return value;
            }

            return LocalizedText.Null;
        }

        /// <summary>
        /// Checks if the call depth is exceeded.
        /// </summary>
        private void IncrementCallDepth(string fieldName)
        {
            // The counter is raised before the check, so callers must lower it in a finally block
            // even when this throws. With MaxCallDepth 10 the eleventh nested level throws, and a
            // limit of zero rejects the first level.
            m_callDepth++;

            // check for stack overflow.
            if (m_callDepth > m_context.MaxCallDepth)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded,
                    "MaxCallDepth at {0}. {1} < {2}", fieldName, m_context.MaxCallDepth, m_callDepth);
            }
        }

        /// <summary>
        /// Reads a Variant value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public Variant ReadVariant(string fieldName)
        {
            try
            {
                // Every Variant counts toward MaxCallDepth, so a Variant holding arrays of
                // Variants is bounded.
                IncrementCallDepth(fieldName);
                return InternalReadVariant(fieldName);
            }
            finally
            {
                m_callDepth--;
            }
        }

        private Variant InternalReadVariant(string fieldName)
        {
            Variant value = default(Variant);

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);

                // Without a Value child, the default Variant is returned, holding no value.
                if (BeginField("Value", true))
                {
                    TypeInfo typeInfo = null;
                    object content = ReadVariantContents(out typeInfo);

                    value = new Variant(content, typeInfo);

                    EndField("Value");
                }

                PopNamespace();
                EndField(fieldName);
            }

            return value;
        }

        /// <summary>
        /// Reads a DataValue value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public DataValue ReadDataValue(string fieldName)
        {
            DataValue value = new DataValue();

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);

                // The children must appear in this order. Absent ones keep their defaults.
                value.WrappedValue = ReadVariant("Value");
                value.StatusCode = ReadStatusCode("StatusCode");
                value.SourceTimestamp = ReadDateTime("SourceTimestamp");
                value.SourcePicoseconds = ReadUInt16("SourcePicoseconds");
                value.ServerTimestamp = ReadDateTime("ServerTimestamp");
                value.ServerPicoseconds = ReadUInt16("ServerPicoseconds");
                PopNamespace();
                EndField(fieldName);
            }

            return value;
        }

        /// <summary>
        /// Reads an ExtensionObject value from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        public ExtensionObject ReadExtensionObject(string fieldName)
        {
            try
            {
                IncrementCallDepth(fieldName);
                return InternalReadExtensionObject(fieldName);
            }
            finally
            {
                m_callDepth--;
            }
        }

        /// <summary>
        /// Reads the when the extension is known to be non null.
        /// </summary>
        private ExtensionObject InternalReadExtensionObject(string fieldName)
        {
            if (!BeginField(fieldName, true))
            {
                return null;
            }

            PushNamespace(OpcUaXmlTypesNamespace);

            NodeId typeId = ReadNodeId("TypeId");
            // The TypeId is made absolute through the context namespace table. If that conversion
            // yields a null id, the later lookups find no type for it, and the body falls through
            // to the raw XML form.
            ExpandedNodeId encodeableTypeId = NodeId.ToAbsoluteNodeId(typeId, m_context.NamespaceUris);

            if (!NodeId.IsNull(typeId) && NodeId.IsNull(encodeableTypeId))
            {
                // This is only logged; decoding continues.
                TraceBase<TraceStackModuleInfo>.Error("Cannot de-serialized extension objects if the NamespaceUri is not in the NamespaceTable: Type = {0}", typeId);
            }

            // read the body.
            if (BeginField("Body", true))
            {
                // The body is read while the types namespace is still on the stack. That namespace
                // is then popped before the outer field's end tag is checked.
                object body = ReadExtensionObjectBody(encodeableTypeId);
                EndField("Body");
                PopNamespace();
                EndField(fieldName);

                // return the encodeable instance wrapped in the ExtensionObject.
                if (body is IEncodeable encodeable)
                {
                    // A decoded encodeable carries its own type, so the type id is not passed
                    // again.
                    return new ExtensionObject(encodeable);
                }

                return new ExtensionObject(encodeableTypeId, body);
            }

            // A missing Body gives an extension object holding only the type id.
            PopNamespace();
            EndField(fieldName);

            // return a extension object with the absolute node id.
            return new ExtensionObject(encodeableTypeId);
        }

        /// <summary>
        /// Reads a encodeable object from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="systemType">The system type to use.</param>
        /// <returns> The decoded value. </returns>
        public IEncodeable ReadEncodeable(string fieldName, Type systemType)
        {
            if (systemType == null)
            {
                throw new ArgumentNullException(nameof(systemType));
            }

            // The type needs a public parameterless constructor. The instance is created before
            // BeginField, so an absent or empty field yields a default instance, never null.
            IEncodeable value = Activator.CreateInstance(systemType) as IEncodeable;

            if (value == null)
            {
                throw new StatusException(StatusCodes.BadDecodingError, $"Type does not support IEncodeable interface: '{systemType.FullName}'");
            }

            if (BeginField(fieldName, true))
            {
                var xmlName = EncodeableFactory.GetXmlName(systemType);
                PushNamespace(xmlName.Namespace);

                // check for stack overflow.
                try
                {
                    // The depth is lowered in finally, so a failed Decode leaves the counter as
                    // the caller found it.
                    IncrementCallDepth(fieldName);
                    value.Decode(this);
                }
                finally
                {
                    m_callDepth--;
                }

                // The type's namespace is popped before the scan, so the end tag is compared with
                // the namespace the field itself was found in.
                PopNamespace();
                m_reader.MoveToContent();

                // Children that Decode did not read, such as extra fields, are skipped until the
                // field's own end tag.
                while (m_reader.NodeType != XmlNodeType.EndElement || m_reader.LocalName != fieldName || m_reader.NamespaceURI != m_namespaces.Peek())
                {
                    // check for end of document.
                    if (m_reader.NodeType == XmlNodeType.None)
                    {
                        // NodeType None means the stream ended before that end tag.
                        throw new StatusException(StatusCodes.BadDecodingError, $"Unexpected end of stream decoding field '{fieldName}' for type '{systemType.FullName}'.");
                    }

                    m_reader.Skip();
                    m_reader.MoveToContent();
                }

                EndField(fieldName);
            }

            return value;
        }

        /// <summary>
        /// Reads a encodeable object from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="genericType">The generic type node to use.</param>
        /// <returns> The decoded value. </returns>
        public IEncodeable ReadGenericEncodeable(string fieldName, GenericStructureDataType genericType)
        {
            if (genericType == null)
            {
                throw new ArgumentNullException(nameof(genericType));
            }

            IEncodeable value = new GenericEncodeableObject(genericType);

            bool hasNamespace = false;
            // Without a field name, the element is matched by the type's own name and namespace.
            // That extra namespace is popped at the end.
            if (fieldName == null)
            {
                fieldName = genericType.Name.Name;
                PushNamespace(genericType.Name.Namespace);
                hasNamespace = true;
            }

            if (BeginField(fieldName, true))
            {
                var xmlName = genericType.Name;
                // The type's namespace is pushed for the child fields and popped before the
                // end-tag scan. When fieldName was null, it is on the stack twice at this point.
                PushNamespace(xmlName.Namespace);

                // check for stack overflow.
                try
                {
                    IncrementCallDepth(fieldName);
                    value.Decode(this);
                }
                finally
                {
                    m_callDepth--;
                }

                PopNamespace();
                m_reader.MoveToContent();

                while (m_reader.NodeType != XmlNodeType.EndElement || m_reader.LocalName != fieldName || m_reader.NamespaceURI != m_namespaces.Peek())
                {
                    // check for end of document.
                    if (m_reader.NodeType == XmlNodeType.None)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError,
                            $"Unexpected end of stream decoding field '{fieldName}' for type '{genericType.Name}'.");
                    }

                    m_reader.Skip();
                    m_reader.MoveToContent();
                }

                EndField(fieldName);
            }

            if (hasNamespace)
            {
                PopNamespace();
            }

            return value;
        }

        /// <summary>
        /// Reads a encodeable object from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="definition">The generic type definition to use.</param>
        /// <returns> The decoded value. </returns>
        public IEncodeable ReadGenericEncodeable(string fieldName, GenericStructuredDataTypeDefinition definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            IEncodeable value = definition.CreateInstance();

            bool hasNamespace = false;

            if (fieldName == null)
            {
                // Same rule as the other overload, using the definition's name and namespace.
                fieldName = definition.Name;
                PushNamespace(definition.NamespaceUri);
                hasNamespace = true;
            }

            if (BeginField(fieldName, true))
            {
                PushNamespace(definition.NamespaceUri);

                // check for stack overflow.
                try
                {
                    IncrementCallDepth(fieldName);
                    value.Decode(this);
                }
                finally
                {
                    m_callDepth--;
                }
                PopNamespace();

                m_reader.MoveToContent();

                while (m_reader.NodeType != XmlNodeType.EndElement || m_reader.LocalName != fieldName || m_reader.NamespaceURI != m_namespaces.Peek())
                {
                    // check for end of document.
                    if (m_reader.NodeType == XmlNodeType.None)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError,
                            $"Unexpected end of stream decoding field '{fieldName}' for type '{definition.Name}'.");
                    }

                    m_reader.Skip();
                    m_reader.MoveToContent();
                }

                EndField(fieldName);
            }

            if (hasNamespace)
            {
                PopNamespace();
            }

            return value;
        }

        /// <summary>
        /// Reads a enumerated object from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="enumType"> The type of the enum.</param>
        /// <returns> The read enum value. </returns>
        public Enum ReadEnumerated(string fieldName, System.Type enumType)
        {
            // Absent or empty fields yield the first value Enum.GetValues returns for the type.
            Enum value = (Enum)Enum.GetValues(enumType).GetValue(0);

            if (BeginField(fieldName, true))
            {
                string stringValue = ReadString();

                if (!string.IsNullOrEmpty(stringValue))
                {
                    // Text such as Running_2 is decoded from the number after the last underscore,
                    // giving 2; the name part is ignored. Text without an underscore goes to
                    // Enum.Parse, which is case-sensitive and throws on unknown names.
                    int index = stringValue.LastIndexOf('_');

                    if (index != -1)
                    {
                        int result = Convert.ToInt32(stringValue.Substring(index + 1), CultureInfo.InvariantCulture);
                        value = (Enum)Enum.ToObject(enumType, result);
                    }
                    else
                    {
                        value = (Enum)Enum.Parse(enumType, stringValue);
                    }
                }

                EndField(fieldName);
            }

            return value;
        }

        /// <summary>
        /// Reads a enumerated object from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="definition">The definition.</param>
        /// <returns> The read enum value. </returns>
        public int ReadGenericEnumerated(string fieldName, GenericEnumerationDataTypeDefinition definition)
        {
            int value = 0;

            if (BeginField(fieldName, true))
            {
                string stringValue = ReadString();

                if (!string.IsNullOrEmpty(stringValue))
                {
                    int index = stringValue.LastIndexOf('_');

                    if (index != -1)
                    {
                        value = Convert.ToInt32(stringValue.Substring(index + 1), CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // A bare name is looked up in the definition, and an unknown name is a
                        // decoding error.
                        if (definition.TryGetValue(stringValue, out long longValue))
                        {
                            value = (int)longValue;
                        }
                        else
                        {
                            throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode enumerated value");
                        }
                    }
                }

                EndField(fieldName);
            }

            return value;
        }

        /// <summary>
        /// Begins reading an embedded structure.
        /// Has to be closed by calling PopStructure().
        /// The stream may have namespace qualified field names.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="isOptional">If set to <c>true</c> then the array is optional.</param>
        /// <returns>True if an array was encoded.</returns>
        private bool BeginField(string fieldName, bool isOptional)
        {
            bool isNil = false;
            return BeginField(fieldName, isOptional, out isNil);
        }

        /// <summary>
        /// Begins reading an embedded structure.
        /// Has to be closed by calling PopStructure().
        /// The stream may have namespace qualified field names.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="isOptional">If set to <c>true</c> then the array is optional.</param>
        /// <param name="isNil">If set to <c>true</c> then the field was encoded as a null.</param>
        /// <returns>True if an array was encoded.</returns>
        private bool BeginField(string fieldName, bool isOptional, out bool isNil)
        {
            // Returns true only when a non-empty, non-nil element named fieldName, in the
            // namespace on top of the stack, was entered. The caller must then read its content
            // and call EndField. A false return means the field was absent or has already been
            // fully consumed, so EndField must not follow.
            isNil = false;
            m_reader.MoveToContent();

            // leave immediately if there is no name.

            if (string.IsNullOrEmpty(fieldName))
            {
                // A null or empty name enters nothing and reports true, so the value is read from
                // the element the caller already entered. ReadDiagnosticInfo relies on this
                // through ReadInt32(null).
                return true;
            }

            // check element name.
            if (!m_reader.IsStartElement(fieldName, m_namespaces.Peek()))
            {
                // An absent optional field leaves the reader where it is and reports isNil as
                // true. String, byte string and array readers therefore return null for it, the
                // same as for xsi:nil.
                if (!isOptional)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, $"Encountered element: '{m_reader.NamespaceURI}:{m_reader.LocalName}' when expecting element: '{m_namespaces.Peek()}:{fieldName}'.");
                }

                isNil = true;
                return false;
            }

            bool isEmptyElement;

            // check if the element is NULL.
            if (m_reader.HasAttributes)
            {
                // Only an xsi:nil attribute whose value parses as true marks the field null.
                // nil="false" or any other attribute leaves it a normal field.
                string isNilValue = m_reader.GetAttribute("nil", XmlSchemaInstanceNamespace);

                if (!string.IsNullOrEmpty(isNilValue) && XmlConvert.ToBoolean(isNilValue))
                {
                    isNil = true;
                }
            }

            isEmptyElement = m_reader.IsEmptyElement;

            // The start tag is consumed even for nil and empty elements, so a self-closing element
            // such as <Int32/> is fully read here.
            m_reader.ReadStartElement();

            if (!isEmptyElement)
            {
                m_reader.MoveToContent();

                // an empty element.
                if (m_reader.NodeType == XmlNodeType.EndElement)
                {
                    // An open and close pair with nothing between, such as <Int32></Int32>, is
                    // consumed completely and reported like a self-closing element.
                    if (m_reader.LocalName == fieldName)
                    {
                        if (m_reader.NamespaceURI == m_namespaces.Peek())
                        {
                            m_reader.ReadEndElement();
                            return false;
                        }
                    }
                }
            }

            return !isNil && !isEmptyElement;
        }

        /// <summary>
        /// Peeks at the contents of the input stream and forwards the reader to the next node of the contents.
        /// Any element can be read if elementName not specified.
        /// </summary>
        /// <param name="fieldName">Name of the element.</param>
        private void EndField(string fieldName)
        {
            if (!string.IsNullOrEmpty(fieldName))
            {
                m_reader.MoveToContent();

                // The end tag must match both the name and the namespace on top of the stack. This
                // is why every reader pops the namespace it pushed for child elements before
                // calling EndField.
                if (m_reader.NodeType != XmlNodeType.EndElement || m_reader.LocalName != fieldName || m_reader.NamespaceURI != m_namespaces.Peek())
                {
                    throw new StatusException(StatusCodes.BadDecodingError, $"Encountered end element: '{m_reader.NamespaceURI}:{m_reader.LocalName}' when expecting element: '{m_namespaces.Peek()}:{fieldName}'.");
                }

                m_reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Moves to the next child element.
        /// </summary>
        private bool MoveToElement(string elementName)
        {
            // Text, whitespace and comments are passed over. The parent's end tag or the end of
            // the stream stops the search without consuming anything.
            while (!m_reader.IsStartElement())
            {
                if (m_reader.NodeType == XmlNodeType.None ||
                    m_reader.NodeType == XmlNodeType.EndElement)
                {
                    return false;
                }

                m_reader.Read();
            }

            if (string.IsNullOrEmpty(elementName))
            {
                return true;
            }

            // A sibling with another name or namespace is not consumed and yields false. Array
            // loops stop there, and the EndField that follows reports the unexpected element.
            if (m_reader.LocalName == elementName)
            {
                if (m_reader.NamespaceURI == m_namespaces.Peek())
                {
                    return true;
                }
            }

            return false;
        }

        private void ValidateArrayLength(string fieldName, int count, int maxCount)
        {
            // The check runs after each element is added, so with a limit of 3 the fourth element
            // throws before the collection is returned.
            if (count > maxCount)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "{0}: MaxArrayLength {1} < {2}", fieldName, maxCount, count);
            }
        }

        /// <summary>
        /// Gets the actual max array length.
        /// </summary>
        private int GetActualMaxArrayLength(uint maxArrayLength)
        {
            if (maxArrayLength > 0)
            {
                // An explicit limit overrides the context one. Its top bit is cleared so the cast
                // cannot go negative; for example 0x80000005 gives 5.
                return (int)(maxArrayLength & Int32.MaxValue);
            }
            else if (m_context.MaxArrayLength > 0)
            {
                return m_context.MaxArrayLength;
            }
            else
            {
                // Zero in both places means no limit.
                return Int32.MaxValue;
            }
        }

        /// <summary>
        /// Reads a boolean array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The decoded value. </returns>
        public BooleanCollection ReadBooleanArray(string fieldName, uint maxArrayLength = 0)
        {
            // A missing or nil field returns null, and an empty element returns an empty
            // collection. Otherwise every Boolean child is read until another element or the end
            // tag is reached. The other array readers follow the same rules.
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new BooleanCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Boolean"))
                {
                    array.Add(ReadBoolean("Boolean"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                // The child namespace is popped first, so EndField compares the field's end tag
                // with the namespace it was found in.
                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new BooleanCollection();
        }

        /// <summary>
        /// Reads an sbyte array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The decoded value. </returns>
        public SByteCollection ReadSByteArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new SByteCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("SByte"))
                {
                    array.Add(ReadSByte("SByte"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new SByteCollection();
        }

        /// <summary>
        /// Reads a byte array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The decoded value. </returns>
        public ByteCollection ReadByteArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);

                var array = new ByteCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Byte"))
                {
                    array.Add(ReadByte("Byte"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new ByteCollection();
        }

        /// <summary>
        /// Reads a short array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The decoded value. </returns>
        public Int16Collection ReadInt16Array(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new Int16Collection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Int16"))
                {
                    array.Add(ReadInt16("Int16"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new Int16Collection();
        }

        /// <summary>
        /// Reads an ushort array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The decoded value. </returns>
        public UInt16Collection ReadUInt16Array(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new UInt16Collection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("UInt16"))
                {
                    array.Add(ReadUInt16("UInt16"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new UInt16Collection();
        }

        /// <summary>
        /// Reads an int array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns>Array of integers representation</returns>
        public Int32Collection ReadInt32Array(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new Int32Collection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Int32"))
                {
                    array.Add(ReadInt32("Int32"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new Int32Collection();
        }

        /// <summary>
        /// Reads an uint array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        public UInt32Collection ReadUInt32Array(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new UInt32Collection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("UInt32"))
                {
                    array.Add(ReadUInt32("UInt32"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new UInt32Collection();
        }

        /// <summary>
        /// Reads a long array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The decoded value. </returns>
        public Int64Collection ReadInt64Array(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new Int64Collection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Int64"))
                {
                    array.Add(ReadInt64("Int64"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new Int64Collection();
        }

        /// <summary>
        /// Reads an ulong array from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The decoded value. </returns>
        public UInt64Collection ReadUInt64Array(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new UInt64Collection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("UInt64"))
                {
                    array.Add(ReadUInt64("UInt64"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new UInt64Collection();
        }

        /// <summary>
        /// Reads an array of floats.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of floats.</returns>
        public FloatCollection ReadFloatArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new FloatCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Float"))
                {
                    array.Add(ReadFloat("Float"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new FloatCollection();
        }

        /// <summary>
        /// Reads an array of doubles.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of doubles.</returns>
        public DoubleCollection ReadDoubleArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new DoubleCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Double"))
                {
                    array.Add(ReadDouble("Double"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new DoubleCollection();
        }

        /// <summary>
        /// Reads an array of strings.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <param name="maxStringLength">The max string length.</param>
        /// <returns> The read collection of strings.</returns>
        public StringCollection ReadStringArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new StringCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("String"))
                {
                    // maxStringLength is applied to each string, not to the array as a whole.
                    array.Add(ReadString("String", maxStringLength));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new StringCollection();
        }

        /// <summary>
        /// Reads an array of DateTime.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of DateTimes.</returns>
        public DateTimeCollection ReadDateTimeArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new DateTimeCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("DateTime"))
                {
                    array.Add(ReadDateTime("DateTime"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new DateTimeCollection();
        }

        /// <summary>
        /// Reads an array of Uuids.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of Uuids.</returns>
        public UuidCollection ReadGuidArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new UuidCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Guid"))
                {
                    array.Add(ReadGuid("Guid"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new UuidCollection();
        }

        /// <summary>
        /// Reads an array of ByteStrings.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <param name="maxStringLength">The max byte string length.</param>
        /// <returns> The read collection of ByteStrings.</returns>
        public ByteStringCollection ReadByteStringArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new ByteStringCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("ByteString"))
                {
                    array.Add(ReadByteString("ByteString", maxStringLength));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new ByteStringCollection();
        }

        /// <summary>
        /// Reads an array of XmlElements.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of XmlElements.</returns>
        public XmlElementCollection ReadXmlElementArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new XmlElementCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("XmlElement"))
                {
                    array.Add(ReadXmlElement("XmlElement"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new XmlElementCollection();
        }

        /// <summary>
        /// Reads an array of NodeIds.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of NodeIds.</returns>
        public NodeIdCollection ReadNodeIdArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new NodeIdCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("NodeId"))
                {
                    array.Add(ReadNodeId("NodeId"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new NodeIdCollection();
        }

        /// <summary>
        /// Reads an array of ExpandedNodeIds.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of NodeIds.</returns>
        public ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new ExpandedNodeIdCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("ExpandedNodeId"))
                {
                    array.Add(ReadExpandedNodeId("ExpandedNodeId"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new ExpandedNodeIdCollection();
        }

        /// <summary>
        /// Reads an array for StatusCodes.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of StatusCodes.</returns>
        public StatusCodeCollection ReadStatusCodeArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new StatusCodeCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("StatusCode"))
                {
                    array.Add(ReadStatusCode("StatusCode"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new StatusCodeCollection();
        }

        /// <summary>
        /// Reads an array of DiagnosticInfos.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of DiagnosticInfos.</returns>
        public DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new DiagnosticInfoCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("DiagnosticInfo"))
                {
                    array.Add(ReadDiagnosticInfo("DiagnosticInfo"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new DiagnosticInfoCollection();
        }

        /// <summary>
        /// Reads an array of QualifiedNames.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of QualifiedNames.</returns>
        public QualifiedNameCollection ReadQualifiedNameArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new QualifiedNameCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("QualifiedName"))
                {
                    array.Add(ReadQualifiedName("QualifiedName"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new QualifiedNameCollection();
        }

        /// <summary>
        /// Reads an array of LocalizedTexts.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <param name="maxStringLength">The max string length.</param>
        /// <returns> The read collection of LocalizedTexts.</returns>
        public LocalizedTextCollection ReadLocalizedTextArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new LocalizedTextCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("LocalizedText"))
                {
                    array.Add(ReadLocalizedText("LocalizedText", maxStringLength));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new LocalizedTextCollection();
        }

        /// <summary>
        /// Reads an array of Variants.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of Variants.</returns>
        public VariantCollection ReadVariantArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new VariantCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("Variant"))
                {
                    array.Add(ReadVariant("Variant"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new VariantCollection();
        }

        /// <summary>
        /// Reads an array of DataValues.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of DataValues.</returns>
        public DataValueCollection ReadDataValueArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new DataValueCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("DataValue"))
                {
                    array.Add(ReadDataValue("DataValue"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new DataValueCollection();
        }

        /// <summary>
        /// Reads an array of ExtensionObjects.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of ExtensionObjects.</returns>
        public ExtensionObjectCollection ReadExtensionObjectArray(string fieldName, uint maxArrayLength = 0)
        {
            if (BeginField(fieldName, true, out bool isNil))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                var array = new ExtensionObjectCollection();

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement("ExtensionObject"))
                {
                    array.Add(ReadExtensionObject("ExtensionObject"));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);
                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return new ExtensionObjectCollection();
        }

        /// <summary>
        /// Reads an array of Encodeables.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="systemType">Type of the encodeable.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of Encodeables.</returns>
        public Array ReadEncodeableArray(string fieldName, Type systemType, uint maxArrayLength = 0)
        {
            if (systemType == null)
            {
                throw new ArgumentNullException(nameof(systemType));
            }

            if (BeginField(fieldName, true, out bool isNil))
            {
                var array = new IEncodeableCollection();

                var xmlName = EncodeableFactory.GetXmlName(systemType);
                string elementName = xmlName.Name;

                PushNamespace(xmlName.Namespace);

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement(elementName))
                {
                    // Elements are matched by the type's XML name in its namespace, not by
                    // fieldName.
                    array.Add(ReadEncodeable(elementName, systemType));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);

                // The items are copied into an array of systemType, so the caller can cast the
                // result to that element type's array.
                Array output = Array.CreateInstance(systemType, array.Count);

                for (int ii = 0; ii < array.Count; ii++)
                {
                    output.SetValue(array[ii], ii);
                }

                return output;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return Array.CreateInstance(systemType, 0);
        }

        /// <summary>
        /// Reads an array of Encodeables.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="genericType">The generic type node.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of Encodeables.</returns>
        public Array ReadGenericEncodeableArray(string fieldName, GenericStructureDataType genericType, uint maxArrayLength = 0)
        {
            if (genericType == null)
            {
                throw new ArgumentNullException(nameof(genericType));
            }

            if (BeginField(fieldName, true, out bool isNil))
            {
                var array = new IEncodeableCollection();

                var xmlName = genericType.Name;
                string elementName = xmlName.Name;

                PushNamespace(xmlName.Namespace);

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement(elementName))
                {
                    array.Add(ReadGenericEncodeable(elementName, genericType));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);

                // The result is a GenericEncodeableObject array whatever the structure type.
                Array output = new GenericEncodeableObject[array.Count];

                for (int ii = 0; ii < array.Count; ii++)
                {
                    output.SetValue(array[ii], ii);
                }

                return output;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return Array.Empty<GenericEncodeableObject>();
        }

        /// <summary>
        /// Reads an array of Encodeables.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="definition">The generic type definition.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of Encodeables.</returns>
        public Array ReadGenericEncodeableArray(string fieldName, GenericStructuredDataTypeDefinition definition, uint maxArrayLength = 0)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (BeginField(fieldName, true, out bool isNil))
            {
                var array = new IEncodeableCollection();

                string elementName = definition.Name;

                PushNamespace(definition.NamespaceUri);

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement(elementName))
                {
                    array.Add(ReadGenericEncodeable(elementName, definition));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);

                Array output = new BaseGenericEncodeableObject[array.Count];

                for (int ii = 0; ii < array.Count; ii++)
                {
                    output.SetValue(array[ii], ii);
                }

                return output;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return Array.Empty<GenericEncodeableObject>();
        }

        /// <summary>
        /// Reads an array of Enumerateds.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="enumType">Type of the enumeration.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of Enumerateds.</returns>
        public Array ReadEnumeratedArray(string fieldName, Type enumType, uint maxArrayLength = 0)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException(nameof(enumType));
            }

            if (BeginField(fieldName, true, out bool isNil))
            {
                var array = new List<Enum>();

                var xmlName = EncodeableFactory.GetXmlName(enumType);
                string elementName = xmlName.Name;

                PushNamespace(xmlName.Namespace);

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement(elementName))
                {
                    array.Add(ReadEnumerated(elementName, enumType));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);

                Array output = Array.CreateInstance(enumType, array.Count);

                for (int ii = 0; ii < array.Count; ii++)
                {
                    output.SetValue(array[ii], ii);
                }

                return output;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty.
            return Array.CreateInstance(enumType, 0);
        }

        /// <summary>
        /// Reads an array of Enumerateds.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="definition">The generic enumeration definition.</param>
        /// <param name="maxArrayLength">The max array length.</param>
        /// <returns> The read collection of Enumerateds.</returns>
        public Int32Collection ReadGenericEnumeratedArray(string fieldName, GenericEnumerationDataTypeDefinition definition, uint maxArrayLength = 0)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            // The collection is created before BeginField, so an empty element returns it empty.
            var array = new Int32Collection();

            if (BeginField(fieldName, true, out bool isNil))
            {
                string elementName = definition.Name;

                PushNamespace(definition.NamespaceUri);

                int count = GetActualMaxArrayLength(maxArrayLength);

                while (MoveToElement(elementName))
                {
                    array.Add(ReadGenericEnumerated(elementName, definition));
                    ValidateArrayLength(fieldName, array.Count, count);
                }

                PopNamespace();
                EndField(fieldName);

                if (m_context.MaxArrayLength > 0 && m_context.MaxArrayLength < array.Count)
                {
                    throw new StatusException(new StatusCode(StatusCodes.BadEncodingLimitsExceeded));
                }

                return array;
            }

            if (isNil)
            {
                return null;
            }
            // the array was encoded as empty (ie. no child element)
            return array;
        }

        /// <summary>
        /// Skips reading an embedded structure.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        public void SkipExtensionObject(string fieldName)
        {
            // The element is expected in the types namespace regardless of the stack.
            Skip(new XmlQualifiedName(fieldName, OpcUaXmlTypesNamespace));
        }

        /// <summary>
        /// Reads the Encoding Mask.
        /// </summary>
        /// <returns> The decoded value. </returns>
        public uint? ReadEncodingMask()
        {
            // An absent mask reads as 0, so the result is never null.
            uint encodingMask = ReadUInt32("EncodingMask");
            return encodingMask;
        }

        /// <summary>
        /// Reads the Switch Field.
        /// </summary>
        /// <returns> The decoded value. </returns>
        public uint? ReadSwitchField()
        {
            return ReadUInt32("SwitchField");
        }

        /// <summary>
        /// Returns true if the message has the specified field.
        /// </summary>
        bool IDecoder.HasField(string fieldName)
        {
            // Always throws NotSupportedException, so this decoder cannot be asked whether an
            // optional field is present.
            throw new NotSupportedException();
        }
        #endregion IDecoder Members

        #region Private Methods

        /// <summary>
        /// Maps an NodeId from the namespace used by the encoder to the current message context.
        /// </summary>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        /// <returns> The mapped namespace index. </returns>
        private ushort MapNamespaceIndex(ushort namespaceIndex)
        {
            ushort[] mappings = null;

            // Only the most recently pushed table is used, and a null entry on top disables
            // mapping.
            if (m_namespaceMappings != null && m_namespaceMappings.Count > 0)
            {
                mappings = m_namespaceMappings.Last();
            }

            if (mappings != null)
            {
                // An index past the end of the table passes through unchanged; with a table of
                // length 3, index 5 stays 5.
                if (mappings.Length > namespaceIndex)
                {
                    return mappings[namespaceIndex];
                }
            }

            return namespaceIndex;
        }

        /// <summary>
        /// Maps an NodeId to the namespace in the current message context.
        /// </summary>
        /// <param name="serverIndex">Index of the server.</param>
        /// <returns> The mapped server index. </returns>
        private uint MapServerIndex(uint serverIndex)
        {
            ushort[] mappings = null;

            if (m_serverMappings != null && m_serverMappings.Count > 0)
            {
                mappings = m_serverMappings.Last();
            }

            if (mappings != null)
            {
                if (mappings.Length > serverIndex)
                {
                    // The server table holds ushort values, which are widened here to uint.
                    return mappings[serverIndex];
                }
            }

            return serverIndex;
        }

        /// <summary>
        /// Reads a matrix from the stream.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns> The decoded value. </returns>
        private Matrix ReadMatrix(string fieldName)
        {
            Array elements = null;
            Int32Collection dimensions = null;
            TypeInfo typeInfo = null;

            if (BeginField(fieldName, true))
            {
                PushNamespace(OpcUaXmlTypesNamespace);
                dimensions = ReadInt32Array("Dimensions");

                int maxLength = GetActualMaxArrayLength(0);
                // The product is kept as a long and tested after every multiplication so it cannot
                // overflow. With a limit of 1,000,000 and dimensions 1000, 1000, 1000, the second
                // step reaches exactly 1,000,000 and passes, and the third reaches 1,000,000,000
                // and throws.
                long product = 1;
                for (int ii = 0; ii < dimensions.Count; ii++)
                {
                    // A negative dimension is rejected before it is multiplied in.
                    if (dimensions[ii] < 0)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "The Matrix contains invalid dimensions");
                    }

                    product *= dimensions[ii];

                    if (product > maxLength)
                    {
                        throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "{0}: MaxArrayLength {1} < {2}", fieldName, maxLength, product);
                    }
                }

                // The cast holds because product never exceeds maxLength, which is at most
                // Int32.MaxValue.
                int totalLength = (int)product;

                if (BeginField("Elements", true))
                {
                    if (totalLength > 0)
                    {
                        // check for stack overflow.
                        try
                        {
                            // The depth is raised and lowered around each element on its own, so
                            // it limits how deeply elements nest, not how many there are.
                            IncrementCallDepth(fieldName);
                            // The first element fixes the runtime type of the backing array, so
                            // every later element must be assignable to it or SetValue throws.
                            object element = ReadVariantContents(true, out typeInfo);

                            // create new array.
                            elements = Array.CreateInstance(element.GetType(), totalLength);
                            elements.SetValue(element, 0);
                        }
                        finally
                        {
                            m_callDepth--;
                        }

                        for (int ii = 1; ii < totalLength; ii++)
                        {
                            // check for stack overflow.
                            try
                            {
                                IncrementCallDepth(fieldName);
                                elements.SetValue(ReadVariantContents(true, out typeInfo), ii);
                            }
                            finally
                            {
                                m_callDepth--;
                            }
                        }
                    }

                    EndField("Elements");
                }

                PopNamespace();
                EndField(fieldName);
            }

            // elements stays null when Elements is absent or the dimensions multiply to zero, and
            // the matrix is then rejected here.
            if (elements == null)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "The Matrix contains invalid elements");
            }

            if (dimensions != null && dimensions.Count > 0)
            {
                // typeInfo comes from the last element read. Without dimensions the matrix is
                // built as one-dimensional.
                return new Matrix(elements, typeInfo.BuiltInType, dimensions.ToArray());
            }

            return new Matrix(elements, typeInfo.BuiltInType);
        }

        /// <summary>
        /// Reads a string and verifies its length.
        /// </summary>
        private string ReadString(uint maxStringLength = 0)
        {
            // ReadContentAsString reads the text of the current element up to the next markup. It
            // leaves the reader on the end tag or the next child.
            string value = m_reader.ReadContentAsString();

            if (value != null)
            {
                if (maxStringLength > 0 || m_context.MaxStringLength > 0)
                {
                    // An explicit limit is compared with the UTF-8 byte count, so "é" counts as 2.
                    int length = Encoding.UTF8.GetByteCount(value);

                    if (maxStringLength > 0)
                    {
                        if (length > maxStringLength)
                        {
                            throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxStringLength {0} < {1}", maxStringLength, length);
                        }
                    }
                    else if (m_context.MaxStringLength < value.Length)
                    {
                        throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxStringLength {0} < {1}", m_context.MaxStringLength, length);
                    }
                }
            }

            return value;
        }
        #endregion Private Methods
    }
}
