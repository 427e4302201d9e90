/*
 * Reads and writes values in the OPC UA binary form, using a little-endian BinaryWriter or
 * BinaryReader over a stream. BinaryEncoder and BinaryDecoder mirror each other field by field.
 * Both take their length limits, call depth, namespace table and type factory from a
 * MessageContext. Null strings and arrays travel as a length of -1, and composite types start with
 * a mask byte that lists the fields that follow. Both keep a nesting counter and stacks of index
 * mappings, and hand these to the child encoder or decoder that handles an ExtensionObject body.
 * EncodeableInspector runs a structure through the encoder to collect the namespace URIs of its
 * NodeIds and names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    #region BinaryEncoder Class
    /// <summary>
    /// Writes values in the OPC UA binary encoding (Part 6, 5.2).
    /// </summary>
    public class BinaryEncoder : IEncoder
    {
        #region Constructors
        /// <summary>
        /// Writes into a growing memory buffer.
        /// </summary>
        public BinaryEncoder(MessageContext context) : this(new MemoryStream(), context)
        {
        }

        /// <summary>
        /// Writes into part of a buffer.
        /// </summary>
        public BinaryEncoder(byte[] buffer, int start, int count, MessageContext context) : this(new MemoryStream(buffer, start, count, true), context)
        {
        }

        /// <summary>
        /// Writes into a stream.
        /// </summary>
        public BinaryEncoder(Stream stream, MessageContext context)
        {
            // Both BinaryWriter and BinaryReader are created with leaveOpen true, so disposing the
            // encoder flushes and releases the writer but leaves the caller's stream open.
            m_ostrm = stream ?? throw new ArgumentNullException(nameof(stream));
            m_writer = new BinaryWriter(stream, TypeUtils.UTF8, true);
            // A null context falls back to the global context, so the length limits and
            // MaxCallDepth always come from some MessageContext.
            m_context = context ?? MessageContext.GlobalContext;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The stream written to.
        /// </summary>
        public Stream BaseStream => m_ostrm;

        /// <summary>
        /// The position in the stream.
        /// </summary>
        public int Position
        {
            get
            {
                // BinaryWriter may hold bytes it has not yet passed on, so it is flushed before
                // the stream position is read. Without the flush the position could lag behind
                // what has been written.
                m_writer.Flush();
                return (int)m_ostrm.Position;
            }

            set
            {
                // The flush pushes pending bytes to the stream at the old position before the
                // position moves, so the next write lands at the new value.
                m_writer.Flush();
                m_ostrm.Position = value;
            }
        }

        /// <summary>
        /// Closes the encoder and returns the bytes written to its memory buffer.
        /// </summary>
        public byte[] CloseAndReturnBuffer()
        {
            m_writer.Flush();
            // Only a MemoryStream can hand back its bytes, so any other stream gives null here.
            // ToArray copies everything written from the start of the stream, whatever the current
            // position is.
            byte[] buffer = m_ostrm is MemoryStream memory ? memory.ToArray() : null;
            // The buffer is taken before Dispose, because Dispose nulls the writer and any later
            // write on this encoder fails.
            Dispose();
            return buffer;
        }

        /// <summary>
        /// Writes a message: the NodeId of its binary encoding followed by its body.
        /// </summary>
        public static void EncodeMessage(IEncodeable message, Stream stream, MessageContext context)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));

            // The encoder is disposed after the message, which flushes it into the caller's
            // stream. The stream itself stays open because the writer was made with leaveOpen.
            using (BinaryEncoder encoder = new BinaryEncoder(stream, context))
            {
                encoder.WriteMessage(message);
            }
        }

        /// <summary>
        /// Writes a message: the NodeId of its binary encoding followed by its body.
        /// </summary>
        public void WriteMessage(IEncodeable message)
        {
            // The type id is turned into a NodeId with the context's namespace table and written
            // before the body, so a reader can choose the type before it decodes any field.
            // BinaryDecoder.DecodeMessage reads it the same way.
            WriteNodeId(null, ExpandedNodeId.ToNodeId(message.BinaryEncodingId, m_context.NamespaceUris));
            message.Encode(this);
        }

        public void Dispose()
        {
            // The null checks let Dispose run twice, and after a CloseAndReturnBuffer, without
            // failing.
            m_writer?.Flush();
            m_writer?.Dispose();
            m_writer = null;
        }
        #endregion

        #region IEncoder Members
        public MessageContext Context => m_context;

        public void PushMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // Each push adds one entry to both stacks, and an entry is null when either table is
            // missing. PopMappingTables then removes them in pairs, and a null entry means indexes
            // pass through unchanged.
            m_namespaceMappings.Push(namespaceUris != null && m_context.NamespaceUris != null ? namespaceUris.CreateMapping(m_context.NamespaceUris, false) : null);
            m_serverMappings.Push(serverUris != null && m_context.ServerUris != null ? serverUris.CreateMapping(m_context.ServerUris, false) : null);
        }

        public void PopMappingTables()
        {
            // The Count checks make an extra pop do nothing rather than throw.
            if (m_namespaceMappings.Count > 0) m_namespaceMappings.Pop();
            if (m_serverMappings.Count > 0) m_serverMappings.Pop();
        }

        /// <summary>
        /// The binary form has no element names or namespaces, so the namespace push and pop calls
        /// do nothing here.
        /// </summary>
        public void PushNamespace(string namespaceUri)
        {
        }

        public void PopNamespace()
        {
        }

        /// <summary>
        /// None of the fixed-size writers use fieldName. BinaryWriter writes each value
        /// little-endian in its natural width: 1 byte for Boolean and the byte types, 2 for the
        /// 16-bit types, 4 for the 32-bit types and Float, and 8 for the 64-bit types and Double.
        /// </summary>
        public void WriteBoolean(string fieldName, bool value) => m_writer.Write(value);

        public void WriteSByte(string fieldName, sbyte value) => m_writer.Write(value);

        public void WriteByte(string fieldName, byte value) => m_writer.Write(value);

        public void WriteInt16(string fieldName, short value) => m_writer.Write(value);

        public void WriteUInt16(string fieldName, ushort value) => m_writer.Write(value);

        public void WriteInt32(string fieldName, int value) => m_writer.Write(value);

        public void WriteUInt32(string fieldName, uint value) => m_writer.Write(value);

        public void WriteInt64(string fieldName, long value) => m_writer.Write(value);

        public void WriteUInt64(string fieldName, ulong value) => m_writer.Write(value);

        public void WriteFloat(string fieldName, float value) => m_writer.Write(value);

        public void WriteDouble(string fieldName, double value) => m_writer.Write(value);

        public void WriteString(string fieldName, string value, uint maxStringLength = 0)
        {
            // A null string is written as the Int32 length -1 with no bytes. An empty string is
            // written as length 0, so the reader can tell the two apart.
            if (value == null)
            {
                m_writer.Write(-1);
                return;
            }

            // The length counts UTF-8 bytes, not characters, so "é" gives a length of 2. The
            // limits are checked against this byte count.
            byte[] bytes = TypeUtils.UTF8.GetBytes(value);
            CheckLength(bytes.Length, maxStringLength, m_context.MaxStringLength, "String");
            m_writer.Write(bytes.Length);
            m_writer.Write(bytes);
        }

        public void WriteDateTime(string fieldName, DateTime value)
        {
            // The value goes out as an Int64 count of 100 ns intervals since 1601, using
            // ToFileTime below.
            m_writer.Write(ToFileTime(value));
        }

        public void WriteGuid(string fieldName, Uuid value)
        {
            // The 16 bytes come from Uuid.ToByteArray. ReadGuid builds a System.Guid from the same
            // 16 bytes.
            m_writer.Write(value.ToByteArray());
        }

        public void WriteByteString(string fieldName, byte[] value, uint maxStringLength = 0)
        {
            if (value == null)
            {
                m_writer.Write(-1);
                return;
            }

            // Both the per-call limit and the context's MaxByteStringLength apply, and a limit of
            // 0 turns that check off.
            CheckLength(value.Length, maxStringLength, m_context.MaxByteStringLength, "ByteString");
            m_writer.Write(value.Length);
            m_writer.Write(value);
        }

        public void WriteXmlElement(string fieldName, XmlString value)
        {
            // An XmlElement goes out as a ByteString holding the bytes of the XmlString.
            WriteByteString(null, (byte[])value);
        }

        public virtual void WriteNodeId(string fieldName, NodeId value)
        {
            // A null NodeId is written as NodeId.Null so that the stream always holds a
            // well-formed NodeId.
            if (value == null)
            {
                value = NodeId.Null;
            }

            // The namespace index is remapped through the current mapping table before the body
            // picks its compact form, so the form depends on the mapped index.
            WriteNodeIdBody(0, MapNamespace(value.NamespaceIndex), value.IdType, value.Identifier);
        }

        public virtual void WriteExpandedNodeId(string fieldName, ExpandedNodeId value)
        {
            if (value == null)
            {
                value = ExpandedNodeId.Null;
            }

            // Bit 0x80 marks a namespace URI written after the body, and 0x40 marks a server
            // index. These bits share the first byte with the NodeId encoding, which uses only the
            // low bits.
            byte flags = 0;

            if (!string.IsNullOrEmpty(value.NamespaceUri)) flags |= 0x80;
            if (value.ServerIndex != 0) flags |= 0x40;

            // When a URI is sent, the namespace index is written as 0 and the URI identifies the
            // namespace. Example: a numeric id 5 with a URI and server 0 gives the flags 0x80, the
            // two-byte body 0x80 0x05, and then the string.
            WriteNodeIdBody(flags, (flags & 0x80) != 0 ? (ushort)0 : MapNamespace(value.NamespaceIndex), value.IdType, value.Identifier);

            if ((flags & 0x80) != 0) WriteString(null, value.NamespaceUri);
            // The server index is remapped through the current server mapping table. A zero index
            // is never written, since 0x40 is only set when the index is non-zero.
            if ((flags & 0x40) != 0) WriteUInt32(null, MapServer(value.ServerIndex));
        }

        public void WriteStatusCode(string fieldName, StatusCode value)
        {
            // A StatusCode is written as its raw UInt32 code.
            m_writer.Write(value.Code);
        }

        public void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value)
        {
            // Both null and an empty DiagnosticInfo become a single 0 byte. ReadDiagnosticInfo
            // turns that byte back into null.
            if (value == null || value.IsNullDiagnosticInfo)
            {
                m_writer.Write((byte)0);
                return;
            }

            byte mask = 0;

            // SymbolicId, NamespaceUri, LocalizedText and Locale are indexes into a string table,
            // and a negative index means the field is absent. An inner status of Good is also left
            // out.
            if (value.SymbolicId >= 0) mask |= 0x01;
            if (value.NamespaceUri >= 0) mask |= 0x02;
            if (value.LocalizedText >= 0) mask |= 0x04;
            if (value.Locale >= 0) mask |= 0x08;
            if (value.AdditionalInfo != null) mask |= 0x10;
            if (value.InnerStatusCode != StatusCodes.Good) mask |= 0x20;
            if (value.InnerDiagnosticInfo != null) mask |= 0x40;

            m_writer.Write(mask);

            // The fields follow in a fixed order that is not the order of the bits: Locale (0x08)
            // comes before LocalizedText (0x04). ReadDiagnosticInfo reads them in this same order.
            if ((mask & 0x01) != 0) m_writer.Write(value.SymbolicId);
            if ((mask & 0x02) != 0) m_writer.Write(value.NamespaceUri);
            if ((mask & 0x08) != 0) m_writer.Write(value.Locale);
            if ((mask & 0x04) != 0) m_writer.Write(value.LocalizedText);
            if ((mask & 0x10) != 0) WriteString(null, value.AdditionalInfo);
            if ((mask & 0x20) != 0) WriteStatusCode(null, value.InnerStatusCode);

            if ((mask & 0x40) != 0)
            {
                // Each inner DiagnosticInfo counts as one nesting level, so a chain longer than
                // MaxCallDepth is refused. The level is given back once the inner value is
                // written.
                EnterNesting();
                WriteDiagnosticInfo(null, value.InnerDiagnosticInfo);
                m_nestingLevel--;
            }
        }

        public virtual void WriteQualifiedName(string fieldName, QualifiedName value)
        {
            // A null QualifiedName is written as index 0 with a null name, which the reader gets
            // back as a QualifiedName with a null name.
            WriteUInt16(null, MapNamespace(value?.NamespaceIndex ?? 0));
            WriteString(null, value?.Name);
        }

        public void WriteLocalizedText(string fieldName, LocalizedText value, uint maxStringLength = 0)
        {
            byte mask = 0;

            // Bit 0x01 marks a locale and 0x02 marks a text. A null LocalizedText gives mask 0 and
            // nothing after it. The limit passed in applies to the text only.
            if (value?.Locale != null) mask |= 0x01;
            if (value?.Text != null) mask |= 0x02;

            m_writer.Write(mask);

            if ((mask & 0x01) != 0) WriteString(null, value.Locale);
            if ((mask & 0x02) != 0) WriteString(null, value.Text, maxStringLength);
        }

        public void WriteVariant(string fieldName, Variant value)
        {
            // A Variant can hold Variants, ExtensionObjects and DataValues, so each one takes a
            // nesting level. The finally block gives the level back on every path, including the
            // early returns and any exception.
            EnterNesting();

            try
            {
                object content = value.Value;

                if (content == null)
                {
                    // A Variant with no value is the single byte 0, which ReadVariant turns back
                    // into Variant.Null.
                    m_writer.Write((byte)0);
                    return;
                }

                TypeInfo typeInfo = value.TypeInfo;
                // Enumeration values are sent as Int32, because the wire has no separate enum
                // type. WriteScalar converts them with Convert.ToInt32.
                BuiltInType builtInType = typeInfo.BuiltInType == BuiltInType.Enumeration ? BuiltInType.Int32 : typeInfo.BuiltInType;
                byte mask = (byte)builtInType;

                if (typeInfo.ValueRank == ValueRanks.Scalar)
                {
                    m_writer.Write(mask);
                    WriteScalar(builtInType, content);
                    return;
                }

                Array elements;
                int[] dimensions = null;

                // A Matrix already carries its elements and dimensions. A .NET array of rank above
                // 1 is wrapped in a Matrix to get the same flat elements and dimension list.
                if (content is Matrix matrix)
                {
                    elements = matrix.Elements;
                    dimensions = matrix.Dimensions;
                }
                else
                {
                    elements = (Array)content;

                    if (elements.Rank > 1)
                    {
                        matrix = new Matrix(elements, builtInType);
                        elements = matrix.Elements;
                        dimensions = matrix.Dimensions;
                    }
                }

                // Bit 0x80 marks an array and 0x40 marks a dimension list after it. Example: an
                // int[2,3] gives the Int32 type number with 0x80 and 0x40 set, the length 6, six
                // Int32 values, then 2, 2 and 3.
                mask |= 0x80;

                if (dimensions != null)
                {
                    mask |= 0x40;
                }

                m_writer.Write(mask);
                // The length is the total element count of the flattened array, whatever its rank.
                m_writer.Write(elements.Length);

                foreach (object element in elements)
                {
                    WriteScalar(builtInType, element);
                }

                if (dimensions != null)
                {
                    m_writer.Write(dimensions.Length);

                    foreach (int dimension in dimensions)
                    {
                        m_writer.Write(dimension);
                    }
                }
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// A null DataValue is written as the single mask byte 0.
        /// </summary>
        public void WriteDataValue(string fieldName, DataValue value)
        {
            if (value == null)
            {
                m_writer.Write((byte)0);
                return;
            }

            byte mask = 0;

            // A field at its default value is left out of the stream: a null value, status Good, a
            // MinValue timestamp or 0 picoseconds. A DataValue whose fields are all at their
            // defaults is written as 0 and read back as null.
            if (!value.WrappedValue.IsNull) mask |= 0x01;
            if (value.StatusCode != StatusCodes.Good) mask |= 0x02;
            if (value.SourceTimestamp != DateTime.MinValue) mask |= 0x04;
            if (value.ServerTimestamp != DateTime.MinValue) mask |= 0x08;
            if (value.SourcePicoseconds != 0) mask |= 0x10;
            if (value.ServerPicoseconds != 0) mask |= 0x20;

            m_writer.Write(mask);

            // Each picosecond field follows its own timestamp, so the write order is 0x01, 0x02,
            // 0x04, 0x10, 0x08, 0x20 and not bit order. ReadDataValue uses the same order.
            if ((mask & 0x01) != 0) WriteVariant(null, value.WrappedValue);
            if ((mask & 0x02) != 0) WriteStatusCode(null, value.StatusCode);
            if ((mask & 0x04) != 0) WriteDateTime(null, value.SourceTimestamp);
            if ((mask & 0x10) != 0) WriteUInt16(null, value.SourcePicoseconds);
            if ((mask & 0x08) != 0) WriteDateTime(null, value.ServerTimestamp);
            if ((mask & 0x20) != 0) WriteUInt16(null, value.ServerPicoseconds);
        }

        public void WriteExtensionObject(string fieldName, ExtensionObject value)
        {
            // Without a body, only the type id and the encoding byte 0 are written. A null
            // ExtensionObject, or one with no TypeId, sends NodeId.Null as the type.
            if (value == null || value.Encoding == ExtensionObjectEncoding.None || value.Body == null)
            {
                WriteNodeId(null, value?.TypeId == null ? NodeId.Null : ExpandedNodeId.ToNodeId(value.TypeId, m_context.NamespaceUris));
                m_writer.Write((byte)0);
                return;
            }

            // When the body is an encodeable, the type id comes from the body's own binary
            // encoding id, not from the TypeId of the ExtensionObject.
            if (value.Body is IEncodeable encodeable)
            {
                WriteNodeId(null, ExpandedNodeId.ToNodeId(encodeable.BinaryEncodingId, m_context.NamespaceUris));
                m_writer.Write((byte)1);

                // the body is written as a ByteString: encode it apart first (the stream need not seek).
                using (BinaryEncoder body = new BinaryEncoder(m_context))
                {
                    // The child encoder takes over the nesting level and the mapping stacks (the
                    // same stack objects). The body's depth therefore counts against the same
                    // limit, and its NodeIds are remapped like the parent's.
                    body.m_nestingLevel = m_nestingLevel;
                    body.m_namespaceMappings = m_namespaceMappings;
                    body.m_serverMappings = m_serverMappings;
                    body.WriteEncodeable(null, encodeable, null);
                    body.m_writer.Flush();
                    // The child's bytes are written as a ByteString, so the body comes out as an
                    // Int32 length followed by exactly that many bytes. The context's
                    // MaxByteStringLength applies to the whole body.
                    WriteByteString(null, ((MemoryStream)body.m_ostrm).ToArray());
                }

                return;
            }

            WriteNodeId(null, ExpandedNodeId.ToNodeId(value.TypeId, m_context.NamespaceUris));

            // A body that is already bytes is taken to be binary-encoded and is written with
            // encoding byte 1, unchanged.
            if (value.Body is byte[] bytes)
            {
                m_writer.Write((byte)1);
                WriteByteString(null, bytes);
                return;
            }

            // Any other body is sent as XML with encoding byte 2. An XmlElement is wrapped in an
            // XmlString first.
            m_writer.Write((byte)2);

            if (value.Body is XmlElement element)
            {
                WriteXmlElement(null, new XmlString(element));
            }
            else
            {
                WriteXmlElement(null, value.Body as XmlString);
            }
        }

        public void WriteEncodeable(string fieldName, IEncodeable value, Type systemType)
        {
            // A null value is replaced by a fresh instance when systemType is concrete and has a
            // public parameterless constructor, so a missing field is written with its default
            // contents.
            if (value == null && systemType != null && !systemType.IsAbstract && systemType.GetConstructor(Type.EmptyTypes) != null)
            {
                value = (IEncodeable)Activator.CreateInstance(systemType);
            }

            if (value == null)
            {
                // A null value that cannot be replaced raises BadEncodingError with the field
                // name.
                throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode a null structure of field {0}.", fieldName);
            }

            // Each nested structure takes one nesting level, which is given back after Encode
            // returns.
            EnterNesting();
            value.Encode(this);
            m_nestingLevel--;
        }

        public void WriteGenericEncodeable(string fieldName, IEncodeable value, GenericStructureDataType genericType)
        {
            // A null value is written as a new, empty GenericEncodeableObject of the generic type.
            WriteEncodeable(fieldName, value ?? new GenericEncodeableObject(genericType), null);
        }

        public void WriteGenericEncodeable(string fieldName, IEncodeable value, GenericStructuredDataTypeDefinition definition)
        {
            WriteEncodeable(fieldName, value ?? definition.CreateInstance(), null);
        }

        public void WriteEnumerated(string fieldName, Enum value)
        {
            // A null enum is written as 0. Any other value is converted to Int32 whatever its
            // underlying type.
            m_writer.Write(value == null ? 0 : Convert.ToInt32(value));
        }

        public void WriteGenericEnumerated(string fieldName, int value, GenericEnumerationDataTypeDefinition definition)
        {
            m_writer.Write(value);
        }

        /// <summary>
        /// The array writers all go through WriteArray, which writes -1 for null, otherwise the
        /// count followed by each element written by its scalar writer with fieldName null.
        /// </summary>
        public void WriteBooleanArray(string fieldName, IList<bool> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteBoolean(null, v));

        public void WriteSByteArray(string fieldName, IList<sbyte> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteSByte(null, v));

        public void WriteByteArray(string fieldName, IList<byte> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteByte(null, v));

        public void WriteInt16Array(string fieldName, IList<short> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteInt16(null, v));

        public void WriteUInt16Array(string fieldName, IList<ushort> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteUInt16(null, v));

        public void WriteInt32Array(string fieldName, IList<int> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteInt32(null, v));

        public void WriteUInt32Array(string fieldName, IList<uint> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteUInt32(null, v));

        public void WriteInt64Array(string fieldName, IList<long> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteInt64(null, v));

        public void WriteUInt64Array(string fieldName, IList<ulong> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteUInt64(null, v));

        public void WriteFloatArray(string fieldName, IList<float> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteFloat(null, v));

        public void WriteDoubleArray(string fieldName, IList<double> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteDouble(null, v));

        public void WriteStringArray(string fieldName, IList<string> values, uint maxArrayLength = 0, uint maxStringLength = 0) => WriteArray(values, maxArrayLength, v => WriteString(null, v, maxStringLength));

        public void WriteDateTimeArray(string fieldName, IList<DateTime> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteDateTime(null, v));

        public void WriteGuidArray(string fieldName, IList<Uuid> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteGuid(null, v));

        public void WriteByteStringArray(string fieldName, IList<byte[]> values, uint maxArrayLength = 0, uint maxStringLength = 0) => WriteArray(values, maxArrayLength, v => WriteByteString(null, v, maxStringLength));

        public void WriteXmlElementArray(string fieldName, IList<XmlString> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteXmlElement(null, v));

        public void WriteNodeIdArray(string fieldName, IList<NodeId> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteNodeId(null, v));

        public void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteExpandedNodeId(null, v));

        public void WriteStatusCodeArray(string fieldName, IList<StatusCode> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteStatusCode(null, v));

        public void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteDiagnosticInfo(null, v));

        public void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteQualifiedName(null, v));

        public void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values, uint maxArrayLength = 0, uint maxStringLength = 0) => WriteArray(values, maxArrayLength, v => WriteLocalizedText(null, v, maxStringLength));

        public void WriteVariantArray(string fieldName, IList<Variant> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteVariant(null, v));

        public void WriteDataValueArray(string fieldName, IList<DataValue> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteDataValue(null, v));

        public void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteExtensionObject(null, v));

        public void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteEncodeable(null, v, systemType));

        public void WriteGenericEncodeableArray(string fieldName, IEnumerable<IEncodeable> values, GenericStructureDataType genericType, uint maxArrayLength = 0)
        {
            // An IEnumerable is copied into a List first, because WriteArray needs the count
            // before the elements.
            WriteArray(values == null ? null : new List<IEncodeable>(values), maxArrayLength, v => WriteGenericEncodeable(null, v, genericType));
        }

        public void WriteGenericEncodeableArray(string fieldName, IEnumerable<IEncodeable> values, GenericStructuredDataTypeDefinition definition, uint maxArrayLength = 0)
        {
            WriteArray(values == null ? null : new List<IEncodeable>(values), maxArrayLength, v => WriteGenericEncodeable(null, v, definition));
        }

        public void WriteEnumeratedArray(string fieldName, Array values, Type systemType, uint maxArrayLength = 0)
        {
            // The enum array has its own loop because it takes a non-generic Array. Its output is
            // the same as WriteArray's: -1 for null, else the count and one Int32 per element.
            if (values == null)
            {
                m_writer.Write(-1);
                return;
            }

            CheckLength(values.Length, maxArrayLength, m_context.MaxArrayLength, "Array");
            m_writer.Write(values.Length);

            foreach (object value in values)
            {
                m_writer.Write(Convert.ToInt32(value));
            }
        }

        public void WriteGenericEnumeratedArray(string fieldName, IList<int> values, GenericEnumerationDataTypeDefinition definition, uint maxArrayLength = 0) => WriteArray(values, maxArrayLength, v => WriteInt32(null, v));

        /// <summary>
        /// The mask is written as a raw UInt32 with no length or mask byte before it. The reader
        /// gets it back with ReadEncodingMask.
        /// </summary>
        public void WriteEncodingMask(uint encodingMask) => m_writer.Write(encodingMask);
        #endregion

        #region Private Methods
        private void WriteArray<T>(IList<T> values, uint maxArrayLength, Action<T> write)
        {
            if (values == null)
            {
                m_writer.Write(-1);
                return;
            }

            // The check runs before any element is written, so an array over the limit leaves only
            // the bytes already written before this call.
            CheckLength(values.Count, maxArrayLength, m_context.MaxArrayLength, "Array");
            m_writer.Write(values.Count);

            for (int ii = 0; ii < values.Count; ii++)
            {
                write(values[ii]);
            }
        }

        private void WriteScalar(BuiltInType builtInType, object value)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean: WriteBoolean(null, (bool)value); break;
                case BuiltInType.SByte: WriteSByte(null, (sbyte)value); break;
                case BuiltInType.Byte: WriteByte(null, (byte)value); break;
                case BuiltInType.Int16: WriteInt16(null, (short)value); break;
                case BuiltInType.UInt16: WriteUInt16(null, (ushort)value); break;
                // Int32 is converted with Convert.ToInt32 so that enum values, mapped to Int32 by
                // WriteVariant, can be written. The other cases cast directly and need the boxed
                // value to have exactly that type.
                case BuiltInType.Int32: WriteInt32(null, Convert.ToInt32(value)); break;
                case BuiltInType.UInt32: WriteUInt32(null, (uint)value); break;
                case BuiltInType.Int64: WriteInt64(null, (long)value); break;
                case BuiltInType.UInt64: WriteUInt64(null, (ulong)value); break;
                case BuiltInType.Float: WriteFloat(null, (float)value); break;
                case BuiltInType.Double: WriteDouble(null, (double)value); break;
                case BuiltInType.String: WriteString(null, (string)value); break;
                case BuiltInType.DateTime: WriteDateTime(null, (DateTime)value); break;
                // A Guid case accepts either a System.Guid or a Uuid.
                case BuiltInType.Guid: WriteGuid(null, value is Guid guid ? new Uuid(guid) : (Uuid)value); break;
                case BuiltInType.ByteString: WriteByteString(null, (byte[])value); break;
                case BuiltInType.XmlElement: WriteXmlElement(null, value as XmlString ?? (value is XmlElement element ? new XmlString(element) : null)); break;
                case BuiltInType.NodeId: WriteNodeId(null, (NodeId)value); break;
                case BuiltInType.ExpandedNodeId: WriteExpandedNodeId(null, (ExpandedNodeId)value); break;
                case BuiltInType.StatusCode: WriteStatusCode(null, (StatusCode)value); break;
                case BuiltInType.QualifiedName: WriteQualifiedName(null, (QualifiedName)value); break;
                case BuiltInType.LocalizedText: WriteLocalizedText(null, (LocalizedText)value); break;
                // A bare encodeable is wrapped in an ExtensionObject, so a Variant can hold a
                // structure directly.
                case BuiltInType.ExtensionObject: WriteExtensionObject(null, value as ExtensionObject ?? new ExtensionObject(value as IEncodeable)); break;
                case BuiltInType.DataValue: WriteDataValue(null, (DataValue)value); break;
                // A value stored under the Variant type that is not already a Variant is wrapped
                // in a new Variant, which works out its own type.
                case BuiltInType.Variant: WriteVariant(null, value is Variant variant ? variant : new Variant(value, (TypeInfo)null)); break;
                case BuiltInType.DiagnosticInfo: WriteDiagnosticInfo(null, (DiagnosticInfo)value); break;
                default: throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode a value of type {0} in a Variant.", builtInType);
            }
        }

        private void WriteNodeIdBody(byte flags, ushort namespaceIndex, IdType idType, object identifier)
        {
            switch (idType)
            {
                case IdType.Numeric:
                {
                    // The smallest form that holds both numbers is chosen. Example: namespace 0,
                    // id 85 gives 0x00 0x55 (2 bytes). Namespace 2, id 5000 gives 0x01 0x02 0x88
                    // 0x13 (4 bytes). Namespace 300, id 5 gives 0x02, a UInt16 300 and a UInt32 5
                    // (7 bytes).
                    uint id = identifier == null ? 0 : (uint)identifier;

                    if (namespaceIndex == 0 && id <= byte.MaxValue)
                    {
                        m_writer.Write((byte)(0x00 | flags));
                        m_writer.Write((byte)id);
                    }
                    else if (namespaceIndex <= byte.MaxValue && id <= ushort.MaxValue)
                    {
                        m_writer.Write((byte)(0x01 | flags));
                        // The four-byte form holds the namespace in one byte and the id in a
                        // UInt16, which the condition above guarantees.
                        m_writer.Write((byte)namespaceIndex);
                        m_writer.Write((ushort)id);
                    }
                    else
                    {
                        m_writer.Write((byte)(0x02 | flags));
                        m_writer.Write(namespaceIndex);
                        m_writer.Write(id);
                    }

                    break;
                }

                case IdType.String:
                    // The string, Guid and opaque forms always write the namespace as a UInt16,
                    // followed by the identifier in its own encoding.
                    m_writer.Write((byte)(0x03 | flags));
                    m_writer.Write(namespaceIndex);
                    WriteString(null, (string)identifier);
                    break;

                case IdType.Guid:
                    m_writer.Write((byte)(0x04 | flags));
                    m_writer.Write(namespaceIndex);
                    // A null Guid identifier is written as Uuid.Empty, and a System.Guid is turned
                    // into a Uuid first.
                    WriteGuid(null, identifier == null ? Uuid.Empty : identifier is Guid guid ? new Uuid(guid) : (Uuid)identifier);
                    break;

                case IdType.Opaque:
                    m_writer.Write((byte)(0x05 | flags));
                    m_writer.Write(namespaceIndex);
                    WriteByteString(null, (byte[])identifier);
                    break;
            }
        }

        private ushort MapNamespace(ushort namespaceIndex)
        {
            // Only the mapping on top of the stack is used, so an inner push replaces the outer
            // mapping rather than adding to it.
            ushort[] mapping = m_namespaceMappings.Count > 0 ? m_namespaceMappings.Peek() : null;
            // An index beyond the end of the mapping array passes through unchanged, as it does
            // when no mapping is pushed.
            return mapping != null && namespaceIndex < mapping.Length ? mapping[namespaceIndex] : namespaceIndex;
        }

        private uint MapServer(uint serverIndex)
        {
            ushort[] mapping = m_serverMappings.Count > 0 ? m_serverMappings.Peek() : null;
            return mapping != null && serverIndex < mapping.Length ? mapping[serverIndex] : serverIndex;
        }

        private void CheckLength(int length, uint maxLength, int contextMaxLength, string what)
        {
            // Two limits apply, the one for this call and the context's, and a limit of 0 means
            // that check is off. Example: with maxLength 10 and a context limit of 0, 11 bytes
            // raise BadEncodingLimitsExceeded.
            if ((maxLength > 0 && length > maxLength) || (contextMaxLength > 0 && length > contextMaxLength))
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "{0} length {1} exceeds the limit.", what, length);
            }
        }

        private void EnterNesting()
        {
            // The counter is moved back before the throw, so a refused level does not stay
            // counted. A caller that got past this check must decrement the counter itself.
            if (++m_nestingLevel > m_context.MaxCallDepth)
            {
                m_nestingLevel--;
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Maximum nesting level of {0} exceeded.", m_context.MaxCallDepth);
            }
        }

        /// <summary>
        /// Converts a DateTime to 100 ns intervals since 1601-01-01 UTC (0 for earlier times and MinValue).
        /// </summary>
        internal static long ToFileTime(DateTime value)
        {
            // Only Local values are converted. Utc and Unspecified values are taken as UTC as they
            // stand.
            if (value.Kind == DateTimeKind.Local)
            {
                value = value.ToUniversalTime();
            }

            // A time at or before 1601-01-01 UTC, DateTime.MinValue included, becomes 0.
            if (value <= s_timeBase)
            {
                return 0;
            }

            if (value == DateTime.MaxValue)
            {
                // DateTime.MaxValue becomes long.MaxValue, which ReadDateTime maps back to
                // MaxValue.
                return long.MaxValue;
            }

            // Example: 1601-01-02 00:00 UTC is one day after the base, which is 864,000,000,000
            // intervals of 100 ns.
            return value.Ticks - s_timeBase.Ticks;
        }

        /// <summary>
        /// The base time for the wire form. BinaryDecoder.ReadDateTime uses it too, so the encoder
        /// and decoder convert with the same offset.
        /// </summary>
        internal static readonly DateTime s_timeBase = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        #endregion

        #region Private Fields
        /// <summary>
        /// The stream the writer fills. It is not disposed here, since the writer was created to
        /// leave it open.
        /// </summary>
        private readonly Stream m_ostrm;
        /// <summary>
        /// The writer is nulled on Dispose, so any write after disposal fails.
        /// </summary>
        private BinaryWriter m_writer;
        private readonly MessageContext m_context;
        /// <summary>
        /// Stacks of index maps pushed by PushMappingTables. An ExtensionObject body's child
        /// encoder gets the same stack objects.
        /// </summary>
        private Stack<ushort[]> m_namespaceMappings = new Stack<ushort[]>();
        private Stack<ushort[]> m_serverMappings = new Stack<ushort[]>();
        /// <summary>
        /// The current depth of Variants, structures and DiagnosticInfos, checked against
        /// MaxCallDepth.
        /// </summary>
        private int m_nestingLevel;
        #endregion
    }
    #endregion

    #region BinaryDecoder Class
    /// <summary>
    /// Reads values in the OPC UA binary encoding (Part 6, 5.2).
    /// </summary>
    public class BinaryDecoder : IDecoder
    {
        #region Constructors
        /// <summary>
        /// A null buffer gives a count of 0 and, through the next constructor, an empty stream.
        /// Reading from it throws EndOfStreamException.
        /// </summary>
        public BinaryDecoder(byte[] buffer, MessageContext context) : this(buffer, 0, buffer?.Length ?? 0, context)
        {
        }

        public BinaryDecoder(ArraySegment<byte> buffer, MessageContext context) : this(buffer.Array, buffer.Offset, buffer.Count, context)
        {
        }

        /// <summary>
        /// The MemoryStream is read-only and sees only the given window of the buffer, so positions
        /// count from start.
        /// </summary>
        public BinaryDecoder(byte[] buffer, int start, int count, MessageContext context) : this(new MemoryStream(buffer ?? Array.Empty<byte>(), start, count, false), context)
        {
        }

        public BinaryDecoder(Stream stream, MessageContext context)
        {
            m_istrm = stream ?? throw new ArgumentNullException(nameof(stream));
            // The reader reads little-endian, to match the encoder's BinaryWriter.
            m_reader = new BinaryReader(stream, TypeUtils.UTF8, true);
            m_context = context ?? MessageContext.GlobalContext;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The position in the stream.
        /// </summary>
        public int Position
        {
            // There is no buffering on the read side, so the stream's position can be used
            // directly.
            get { return (int)m_istrm.Position; }
            set { m_istrm.Position = value; }
        }

        /// <summary>
        /// Reads a message: the NodeId of its binary encoding followed by its body.
        /// </summary>
        public IEncodeable DecodeMessage(Type expectedType)
        {
            NodeId typeId = ReadNodeId(null);
            // The NodeId is made absolute with the context's namespace table before the factory
            // lookup, so the lookup does not depend on the sender's namespace indexes.
            ExpandedNodeId absoluteId = NodeId.ToAbsoluteNodeId(typeId, m_context.NamespaceUris);
            Type actualType = (m_context.Factory ?? EncodeableFactory.GlobalFactory).GetSystemType(absoluteId);

            if (actualType == null)
            {
                throw new StatusException(StatusCodes.BadEncodingError, "Cannot decode message with type id: {0}.", absoluteId);
            }

            // A known type that does not fit expectedType is refused before any of its body is
            // read. A null expectedType accepts any known type.
            if (expectedType != null && !expectedType.IsAssignableFrom(actualType))
            {
                throw new StatusException(StatusCodes.BadEncodingError, "Cannot decode message with type id: {0}; it is no {1}.", absoluteId, expectedType.Name);
            }

            try
            {
                return ReadEncodeable(null, actualType);
            }
            catch (EndOfStreamException e)
            {
                // A truncated body makes BinaryReader throw EndOfStreamException, which is turned
                // into BadDecodingError here with the type name. Outside DecodeMessage that
                // exception is not converted.
                throw new StatusException(e, StatusCodes.BadDecodingError, "Message of type {0} ends before its last field.", actualType.Name);
            }
        }

        public void Dispose()
        {
            m_reader?.Dispose();
            m_reader = null;
        }
        #endregion

        #region IDecoder Members

        public void PushMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // The decoder calls CreateMapping on the context's table, passing the pushed one,
            // which is the reverse of the encoder's call. An entry is null when either table is
            // missing.
            m_namespaceMappings.Push(namespaceUris != null && m_context.NamespaceUris != null ? m_context.NamespaceUris.CreateMapping(namespaceUris, false) : null);
            m_serverMappings.Push(serverUris != null && m_context.ServerUris != null ? m_context.ServerUris.CreateMapping(serverUris, false) : null);
        }

        public void PopMappingTables()
        {
            if (m_namespaceMappings.Count > 0) m_namespaceMappings.Pop();
            if (m_serverMappings.Count > 0) m_serverMappings.Pop();
        }

        public void PushNamespace(string namespaceUri)
        {
        }

        public void PopNamespace()
        {
        }

        /// <summary>
        /// The binary encoding carries no field names: every field is present.
        /// </summary>
        public bool HasField(string fieldName) => true;

        /// <summary>
        /// None of the fixed-size readers use fieldName. Each reads the width the encoder wrote,
        /// and running out of bytes raises EndOfStreamException.
        /// </summary>
        public bool ReadBoolean(string fieldName) => m_reader.ReadBoolean();

        public sbyte ReadSByte(string fieldName) => m_reader.ReadSByte();

        public byte ReadByte(string fieldName) => m_reader.ReadByte();

        public short ReadInt16(string fieldName) => m_reader.ReadInt16();

        public ushort ReadUInt16(string fieldName) => m_reader.ReadUInt16();

        public int ReadInt32(string fieldName) => m_reader.ReadInt32();

        public uint ReadUInt32(string fieldName) => m_reader.ReadUInt32();

        public long ReadInt64(string fieldName) => m_reader.ReadInt64();

        public ulong ReadUInt64(string fieldName) => m_reader.ReadUInt64();

        public float ReadFloat(string fieldName) => m_reader.ReadSingle();

        public double ReadDouble(string fieldName) => m_reader.ReadDouble();

        public string ReadString(string fieldName, uint maxStringLength = 0)
        {
            // A negative length gives null, which matches the encoder's -1 for a null string. The
            // per-call and context limits are checked before the bytes are read.
            byte[] bytes = ReadBytes(maxStringLength, m_context.MaxStringLength, "String");
            return bytes == null ? null : TypeUtils.UTF8.GetString(bytes);
        }

        public DateTime ReadDateTime(string fieldName)
        {
            long ticks = m_reader.ReadInt64();

            // Zero and negative values both mean no time and give DateTime.MinValue.
            if (ticks <= 0)
            {
                return DateTime.MinValue;
            }

            // Values that would go past DateTime.MaxValue once the base is added are clamped to
            // MaxValue, so the constructor below cannot overflow. This also covers the
            // long.MaxValue that the encoder writes for MaxValue.
            if (ticks >= DateTime.MaxValue.Ticks - BinaryEncoder.s_timeBase.Ticks)
            {
                return DateTime.MaxValue;
            }

            // The result is always of kind Utc.
            return new DateTime(ticks + BinaryEncoder.s_timeBase.Ticks, DateTimeKind.Utc);
        }

        public Uuid ReadGuid(string fieldName)
        {
            byte[] bytes = m_reader.ReadBytes(16);

            // ReadBytes returns fewer bytes at the end of the stream instead of throwing, so the
            // length is checked here.
            if (bytes.Length != 16)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Unexpected end of stream reading a Guid.");
            }

            return new Uuid(new Guid(bytes));
        }

        public byte[] ReadByteString(string fieldName, uint maxStringLength = 0)
        {
            return ReadBytes(maxStringLength, m_context.MaxByteStringLength, "ByteString");
        }

        public XmlString ReadXmlElement(string fieldName)
        {
            // An XmlElement is a length-prefixed byte block checked against MaxStringLength. A
            // null block gives a null XmlString.
            return (XmlString)ReadBytes(0, m_context.MaxStringLength, "XmlElement");
        }

        public NodeId ReadNodeId(string fieldName)
        {
            byte encoding = m_reader.ReadByte();
            return ReadNodeIdBody(encoding);
        }

        public ExpandedNodeId ReadExpandedNodeId(string fieldName)
        {
            byte encoding = m_reader.ReadByte();
            // Only the low six bits pick the NodeId form. Bits 0x80 and 0x40 say whether a URI and
            // a server index follow the body.
            NodeId nodeId = ReadNodeIdBody((byte)(encoding & 0x3F));
            string namespaceUri = (encoding & 0x80) != 0 ? ReadString(null) : null;
            // The server index is remapped through the current server mapping. When it is absent
            // it is 0.
            uint serverIndex = (encoding & 0x40) != 0 ? MapServer(ReadUInt32(null)) : 0;

            if (namespaceUri != null)
            {
                // When a URI is present, the result names its namespace by the URI and the decoded
                // index is dropped.
                return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, namespaceUri, serverIndex);
            }

            return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, nodeId.NamespaceIndex, serverIndex);
        }

        public StatusCode ReadStatusCode(string fieldName) => new StatusCode(m_reader.ReadUInt32());

        public DiagnosticInfo ReadDiagnosticInfo(string fieldName) => ReadDiagnosticInfo();

        public DiagnosticInfo ReadDiagnosticInfo()
        {
            byte mask = m_reader.ReadByte();

            // Mask 0 is the encoder's form for null or empty, and gives null.
            if (mask == 0)
            {
                return null;
            }

            DiagnosticInfo value = new DiagnosticInfo();

            if ((mask & 0x01) != 0) value.SymbolicId = m_reader.ReadInt32();
            if ((mask & 0x02) != 0) value.NamespaceUri = m_reader.ReadInt32();
            // Locale is read before LocalizedText, as BinaryEncoder writes them. The bits are not
            // in reading order.
            if ((mask & 0x08) != 0) value.Locale = m_reader.ReadInt32();
            if ((mask & 0x04) != 0) value.LocalizedText = m_reader.ReadInt32();
            if ((mask & 0x10) != 0) value.AdditionalInfo = ReadString(null);
            if ((mask & 0x20) != 0) value.InnerStatusCode = ReadStatusCode(null);

            if ((mask & 0x40) != 0)
            {
                // Each inner level counts against MaxCallDepth, so a deeply chained input fails
                // with BadDecodingError and does not recurse without bound.
                EnterNesting();
                value.InnerDiagnosticInfo = ReadDiagnosticInfo();
                m_nestingLevel--;
            }

            return value;
        }

        public QualifiedName ReadQualifiedName(string fieldName)
        {
            // The namespace index is remapped through the current mapping before the name is read.
            ushort namespaceIndex = MapNamespace(m_reader.ReadUInt16());
            string name = ReadString(null);
            return new QualifiedName(name, namespaceIndex);
        }

        public LocalizedText ReadLocalizedText(string fieldName, uint maxStringLength = 0)
        {
            byte mask = m_reader.ReadByte();
            // Each part is read only when its bit is set. A mask of 0 gives a LocalizedText with a
            // null locale and a null text.
            string locale = (mask & 0x01) != 0 ? ReadString(null) : null;
            string text = (mask & 0x02) != 0 ? ReadString(null, maxStringLength) : null;
            return new LocalizedText(locale, text);
        }

        public Variant ReadVariant(string fieldName)
        {
            // The finally block gives the nesting level back on every return path and on errors.
            EnterNesting();

            try
            {
                byte mask = m_reader.ReadByte();

                if (mask == 0)
                {
                    return Variant.Null;
                }

                // The low six bits hold the built-in type. A type that ReadScalar does not know
                // raises BadDecodingError.
                BuiltInType builtInType = (BuiltInType)(mask & 0x3F);

                if ((mask & 0x80) == 0)
                {
                    return new Variant(ReadScalar(builtInType), new TypeInfo(builtInType, ValueRanks.Scalar));
                }

                int length = m_reader.ReadInt32();

                if (length < 0)
                {
                    // A negative array length gives an empty one-dimensional array of the type,
                    // not a null Variant.
                    return new Variant(TypeUtils.CreateArray(builtInType, new int[] { 0 }), new TypeInfo(builtInType, ValueRanks.OneDimension));
                }

                // The length is checked against MaxArrayLength before the array is allocated, so a
                // huge length in the input cannot force a huge allocation.
                CheckLength(length, 0, m_context.MaxArrayLength, "Array");
                Array elements = TypeUtils.CreateArray(builtInType, new int[] { length });

                for (int ii = 0; ii < length; ii++)
                {
                    elements.SetValue(ReadScalar(builtInType), ii);
                }

                if ((mask & 0x40) != 0)
                {
                    Int32Collection dimensions = ReadInt32Array(null);

                    // A dimension list with more than one entry turns the flat elements into a
                    // Matrix. A single dimension leaves a plain one-dimensional array.
                    if (dimensions != null && dimensions.Count > 1)
                    {
                        return new Variant(new Matrix(elements, builtInType, dimensions.ToArray()), (TypeInfo)null);
                    }
                }

                if (builtInType == BuiltInType.Byte)
                {
                    // A byte array is returned through FromByteArray, not as a plain Byte array.
                    return Variant.FromByteArray((byte[])elements);
                }

                return new Variant(elements, new TypeInfo(builtInType, ValueRanks.OneDimension));
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// This mirrors WriteDataValue. Mask 0 gives null, and every field that is left out keeps
        /// the default of a new DataValue.
        /// </summary>
        public DataValue ReadDataValue(string fieldName)
        {
            byte mask = m_reader.ReadByte();

            if (mask == 0)
            {
                return null;
            }

            DataValue value = new DataValue();

            if ((mask & 0x01) != 0) value.WrappedValue = ReadVariant(null);
            if ((mask & 0x02) != 0) value.StatusCode = ReadStatusCode(null);
            if ((mask & 0x04) != 0) value.SourceTimestamp = ReadDateTime(null);
            // Each picosecond field is read right after its own timestamp, in the encoder's write
            // order.
            if ((mask & 0x10) != 0) value.SourcePicoseconds = ReadUInt16(null);
            if ((mask & 0x08) != 0) value.ServerTimestamp = ReadDateTime(null);
            if ((mask & 0x20) != 0) value.ServerPicoseconds = ReadUInt16(null);

            return value;
        }

        public ExtensionObject ReadExtensionObject(string fieldName)
        {
            NodeId typeId = ReadNodeId(null);
            byte encoding = m_reader.ReadByte();
            // The type id is made absolute with the context's namespace table. A null id stays
            // ExpandedNodeId.Null.
            ExpandedNodeId absoluteId = NodeId.IsNull(typeId) ? ExpandedNodeId.Null : NodeId.ToAbsoluteNodeId(typeId, m_context.NamespaceUris);

            if (encoding == 0)
            {
                // Encoding 0 means no body, so only the type id is kept.
                return new ExtensionObject(absoluteId);
            }

            if (encoding == 2)
            {
                XmlString xml = ReadXmlElement(null);
                // An XML body is kept as an XmlString and is not decoded into a structure. A null
                // XML block gives an ExtensionObject with only the type.
                return xml == null ? new ExtensionObject(absoluteId) : new ExtensionObject(absoluteId, xml);
            }

            if (encoding != 1)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding byte {0} of an ExtensionObject.", encoding);
            }

            int length = m_reader.ReadInt32();
            Type systemType = (m_context.Factory ?? EncodeableFactory.GlobalFactory).GetSystemType(absoluteId);

            if (length < 0)
            {
                // A negative body length means no body, as with encoding 0.
                return new ExtensionObject(absoluteId);
            }

            CheckLength(length, 0, m_context.MaxByteStringLength, "ByteString");

            if (systemType == null)
            {
                // An unknown type id does not stop decoding. The body bytes are kept raw, so the
                // stream stays in step for the fields after them.
                return new ExtensionObject(absoluteId, ReadRaw(length));
            }

            // A known type is decoded from its own byte block by a child decoder that shares the
            // nesting level and the mapping stacks. The body therefore cannot read past its
            // length, and its depth counts against the same limit.
            using (BinaryDecoder inner = new BinaryDecoder(ReadRaw(length), m_context))
            {
                inner.m_nestingLevel = m_nestingLevel;
                inner.m_namespaceMappings = m_namespaceMappings;
                inner.m_serverMappings = m_serverMappings;
                IEncodeable body = inner.ReadEncodeable(null, systemType);
                return new ExtensionObject(body);
            }
        }

        public IEncodeable ReadEncodeable(string fieldName, Type systemType)
        {
            if (systemType == null)
            {
                throw new ArgumentNullException(nameof(systemType));
            }

            // The type needs a public parameterless constructor. Creating an instance that is not
            // an IEncodeable raises BadDecodingError.
            IEncodeable value = Activator.CreateInstance(systemType) as IEncodeable;

            if (value == null)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Type {0} is not an encodeable type.", systemType.Name);
            }

            // The nesting level is taken before Decode, so structures nested past MaxCallDepth
            // fail.
            EnterNesting();
            value.Decode(this);
            m_nestingLevel--;
            return value;
        }

        public IEncodeable ReadGenericEncodeable(string fieldName, GenericStructureDataType genericType)
        {
            // Generic structures are built from their type description and decode themselves
            // through this decoder, like any other encodeable.
            IEncodeable value = new GenericEncodeableObject(genericType);
            EnterNesting();
            value.Decode(this);
            m_nestingLevel--;
            return value;
        }

        public IEncodeable ReadGenericEncodeable(string fieldName, GenericStructuredDataTypeDefinition definition)
        {
            IEncodeable value = definition.CreateInstance();
            EnterNesting();
            value.Decode(this);
            m_nestingLevel--;
            return value;
        }

        public Enum ReadEnumerated(string fieldName, Type enumType)
        {
            // The Int32 is turned into the enum type as it stands, even when no member has that
            // value.
            return (Enum)Enum.ToObject(enumType, m_reader.ReadInt32());
        }

        public int ReadGenericEnumerated(string fieldName, GenericEnumerationDataTypeDefinition definition) => m_reader.ReadInt32();

        /// <summary>
        /// The array readers all go through ReadArray, which fills a new collection with one scalar
        /// read per element.
        /// </summary>
        public BooleanCollection ReadBooleanArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new BooleanCollection(), maxArrayLength, () => ReadBoolean(null));

        public SByteCollection ReadSByteArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new SByteCollection(), maxArrayLength, () => ReadSByte(null));

        public ByteCollection ReadByteArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new ByteCollection(), maxArrayLength, () => ReadByte(null));

        public Int16Collection ReadInt16Array(string fieldName, uint maxArrayLength = 0) => ReadArray(new Int16Collection(), maxArrayLength, () => ReadInt16(null));

        public UInt16Collection ReadUInt16Array(string fieldName, uint maxArrayLength = 0) => ReadArray(new UInt16Collection(), maxArrayLength, () => ReadUInt16(null));

        public Int32Collection ReadInt32Array(string fieldName, uint maxArrayLength = 0) => ReadArray(new Int32Collection(), maxArrayLength, () => ReadInt32(null));

        public UInt32Collection ReadUInt32Array(string fieldName, uint maxArrayLength = 0) => ReadArray(new UInt32Collection(), maxArrayLength, () => ReadUInt32(null));

        public Int64Collection ReadInt64Array(string fieldName, uint maxArrayLength = 0) => ReadArray(new Int64Collection(), maxArrayLength, () => ReadInt64(null));

        public UInt64Collection ReadUInt64Array(string fieldName, uint maxArrayLength = 0) => ReadArray(new UInt64Collection(), maxArrayLength, () => ReadUInt64(null));

        public FloatCollection ReadFloatArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new FloatCollection(), maxArrayLength, () => ReadFloat(null));

        public DoubleCollection ReadDoubleArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new DoubleCollection(), maxArrayLength, () => ReadDouble(null));

        public StringCollection ReadStringArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0) => ReadArray(new StringCollection(), maxArrayLength, () => ReadString(null, maxStringLength));

        public DateTimeCollection ReadDateTimeArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new DateTimeCollection(), maxArrayLength, () => ReadDateTime(null));

        public UuidCollection ReadGuidArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new UuidCollection(), maxArrayLength, () => ReadGuid(null));

        public ByteStringCollection ReadByteStringArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0) => ReadArray(new ByteStringCollection(), maxArrayLength, () => ReadByteString(null, maxStringLength));

        public XmlElementCollection ReadXmlElementArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new XmlElementCollection(), maxArrayLength, () => ReadXmlElement(null));

        public NodeIdCollection ReadNodeIdArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new NodeIdCollection(), maxArrayLength, () => ReadNodeId(null));

        public ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new ExpandedNodeIdCollection(), maxArrayLength, () => ReadExpandedNodeId(null));

        public StatusCodeCollection ReadStatusCodeArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new StatusCodeCollection(), maxArrayLength, () => ReadStatusCode(null));

        public DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new DiagnosticInfoCollection(), maxArrayLength, () => ReadDiagnosticInfo(null));

        public QualifiedNameCollection ReadQualifiedNameArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new QualifiedNameCollection(), maxArrayLength, () => ReadQualifiedName(null));

        public LocalizedTextCollection ReadLocalizedTextArray(string fieldName, uint maxArrayLength = 0, uint maxStringLength = 0) => ReadArray(new LocalizedTextCollection(), maxArrayLength, () => ReadLocalizedText(null, maxStringLength));

        public VariantCollection ReadVariantArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new VariantCollection(), maxArrayLength, () => ReadVariant(null));

        public DataValueCollection ReadDataValueArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new DataValueCollection(), maxArrayLength, () => ReadDataValue(null));

        public ExtensionObjectCollection ReadExtensionObjectArray(string fieldName, uint maxArrayLength = 0) => ReadArray(new ExtensionObjectCollection(), maxArrayLength, () => ReadExtensionObject(null));

        public Array ReadEncodeableArray(string fieldName, Type systemType, uint maxArrayLength = 0)
        {
            // Structure and enum arrays come back as typed .NET arrays built by ReadTypedArray,
            // with no collection class.
            return ReadTypedArray(systemType, maxArrayLength, () => ReadEncodeable(null, systemType));
        }

        public Array ReadGenericEncodeableArray(string fieldName, GenericStructureDataType genericType, uint maxArrayLength = 0)
        {
            return ReadTypedArray(typeof(GenericEncodeableObject), maxArrayLength, () => ReadGenericEncodeable(null, genericType));
        }

        public Array ReadGenericEncodeableArray(string fieldName, GenericStructuredDataTypeDefinition definition, uint maxArrayLength = 0)
        {
            return ReadTypedArray(typeof(BaseGenericEncodeableObject), maxArrayLength, () => ReadGenericEncodeable(null, definition));
        }

        public Array ReadEnumeratedArray(string fieldName, Type enumType, uint maxArrayLength = 0)
        {
            return ReadTypedArray(enumType, maxArrayLength, () => ReadEnumerated(null, enumType));
        }

        /// <summary>
        /// Generic enumeration arrays are plain Int32 arrays, and the definition does not take part
        /// in the read.
        /// </summary>
        public Int32Collection ReadGenericEnumeratedArray(string fieldName, GenericEnumerationDataTypeDefinition definition, uint maxArrayLength = 0) => ReadInt32Array(null, maxArrayLength);

        /// <summary>
        /// This always reads a UInt32 and never returns null.
        /// </summary>
        public uint? ReadEncodingMask() => m_reader.ReadUInt32();
        #endregion

        #region Private Methods
        private TList ReadArray<TList, T>(TList list, uint maxArrayLength, Func<T> read) where TList : List<T>
        {
            int length = m_reader.ReadInt32();

            // A negative length gives the empty collection, not null, so an array written as null
            // by the encoder comes back empty.
            if (length < 0)
            {
                return list;
            }

            // The check runs before any element is read, so an oversized count fails without
            // allocating or reading.
            CheckLength(length, maxArrayLength, m_context.MaxArrayLength, "Array");

            for (int ii = 0; ii < length; ii++)
            {
                list.Add(read());
            }

            return list;
        }

        private Array ReadTypedArray(Type elementType, uint maxArrayLength, Func<object> read)
        {
            int length = m_reader.ReadInt32();

            if (length < 0)
            {
                // A negative length gives an empty array of the element type, never null.
                return Array.CreateInstance(elementType, 0);
            }

            CheckLength(length, maxArrayLength, m_context.MaxArrayLength, "Array");
            // The array is allocated only after the limit check, using the checked length.
            Array array = Array.CreateInstance(elementType, length);

            for (int ii = 0; ii < length; ii++)
            {
                array.SetValue(read(), ii);
            }

            return array;
        }

        private object ReadScalar(BuiltInType builtInType)
        {
            // The cases match WriteScalar. Enumerations arrive as Int32, since the encoder wrote
            // them that way.
            switch (builtInType)
            {
                case BuiltInType.Boolean: return ReadBoolean(null);
                case BuiltInType.SByte: return ReadSByte(null);
                case BuiltInType.Byte: return ReadByte(null);
                case BuiltInType.Int16: return ReadInt16(null);
                case BuiltInType.UInt16: return ReadUInt16(null);
                case BuiltInType.Int32: return ReadInt32(null);
                case BuiltInType.UInt32: return ReadUInt32(null);
                case BuiltInType.Int64: return ReadInt64(null);
                case BuiltInType.UInt64: return ReadUInt64(null);
                case BuiltInType.Float: return ReadFloat(null);
                case BuiltInType.Double: return ReadDouble(null);
                case BuiltInType.String: return ReadString(null);
                case BuiltInType.DateTime: return ReadDateTime(null);
                case BuiltInType.Guid: return ReadGuid(null);
                case BuiltInType.ByteString: return ReadByteString(null);
                case BuiltInType.XmlElement: return ReadXmlElement(null);
                case BuiltInType.NodeId: return ReadNodeId(null);
                case BuiltInType.ExpandedNodeId: return ReadExpandedNodeId(null);
                case BuiltInType.StatusCode: return ReadStatusCode(null);
                case BuiltInType.QualifiedName: return ReadQualifiedName(null);
                case BuiltInType.LocalizedText: return ReadLocalizedText(null);
                case BuiltInType.ExtensionObject: return ReadExtensionObject(null);
                case BuiltInType.DataValue: return ReadDataValue(null);
                case BuiltInType.Variant: return ReadVariant(null);
                case BuiltInType.DiagnosticInfo: return ReadDiagnosticInfo(null);
                default: throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode a Variant of type {0}.", builtInType);
            }
        }

        private NodeId ReadNodeIdBody(byte encoding)
        {
            switch (encoding)
            {
                case 0x00:
                    // Form 0x00 is the two-byte form with namespace 0. Its index is not remapped.
                    return new NodeId((uint)m_reader.ReadByte(), 0);

                case 0x01:
                {
                    // The four-byte form holds the namespace in one byte, which is widened and
                    // remapped.
                    ushort namespaceIndex = MapNamespace(m_reader.ReadByte());
                    return new NodeId((uint)m_reader.ReadUInt16(), namespaceIndex);
                }

                case 0x02:
                {
                    ushort namespaceIndex = MapNamespace(m_reader.ReadUInt16());
                    return new NodeId(m_reader.ReadUInt32(), namespaceIndex);
                }

                case 0x03:
                {
                    ushort namespaceIndex = MapNamespace(m_reader.ReadUInt16());
                    return new NodeId(ReadString(null), namespaceIndex);
                }

                case 0x04:
                {
                    ushort namespaceIndex = MapNamespace(m_reader.ReadUInt16());
                    return new NodeId((Guid)ReadGuid(null), namespaceIndex);
                }

                case 0x05:
                {
                    ushort namespaceIndex = MapNamespace(m_reader.ReadUInt16());
                    return new NodeId(ReadByteString(null), namespaceIndex);
                }

                default:
                    // Any encoding byte other than 0x00–0x05 is refused. For an ExpandedNodeId,
                    // the bits 0x80 and 0x40 have already been cleared at this point.
                    throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding byte 0x{0:X2} of a NodeId.", encoding);
            }
        }

        private byte[] ReadBytes(uint maxLength, int contextMaxLength, string what)
        {
            int length = m_reader.ReadInt32();

            if (length < 0)
            {
                // A negative length gives null. This is how null strings and ByteStrings are read
                // back.
                return null;
            }

            CheckLength(length, maxLength, contextMaxLength, what);
            return ReadRaw(length);
        }

        private byte[] ReadRaw(int length)
        {
            byte[] bytes = m_reader.ReadBytes(length);

            // BinaryReader.ReadBytes returns a shorter array at the end of the stream, so the
            // count is compared to report the truncation as BadDecodingError.
            if (bytes.Length != length)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Unexpected end of stream: {0} of {1} bytes.", bytes.Length, length);
            }

            return bytes;
        }

        private ushort MapNamespace(ushort namespaceIndex)
        {
            ushort[] mapping = m_namespaceMappings.Count > 0 ? m_namespaceMappings.Peek() : null;
            // As in the encoder, only the top mapping is used, and indexes outside it pass through
            // unchanged.
            return mapping != null && namespaceIndex < mapping.Length ? mapping[namespaceIndex] : namespaceIndex;
        }

        private uint MapServer(uint serverIndex)
        {
            ushort[] mapping = m_serverMappings.Count > 0 ? m_serverMappings.Peek() : null;
            return mapping != null && serverIndex < mapping.Length ? mapping[serverIndex] : serverIndex;
        }

        private void CheckLength(int length, uint maxLength, int contextMaxLength, string what)
        {
            // The same rule as the encoder: a 0 limit turns that check off, and otherwise the
            // length must not exceed either limit.
            if ((maxLength > 0 && length > maxLength) || (contextMaxLength > 0 && length > contextMaxLength))
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "{0} length {1} exceeds the limit.", what, length);
            }
        }

        private void EnterNesting()
        {
            // The level is undone before the throw, so the counter stays correct after the error.
            if (++m_nestingLevel > m_context.MaxCallDepth)
            {
                m_nestingLevel--;
                throw new StatusException(StatusCodes.BadDecodingError, "Maximum nesting level of {0} exceeded.", m_context.MaxCallDepth);
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The stream being read. Disposing this decoder does not close it, because the reader was
        /// made with leaveOpen.
        /// </summary>
        private readonly Stream m_istrm;
        private BinaryReader m_reader;
        private readonly MessageContext m_context;
        /// <summary>
        /// Mapping stacks that are shared with the child decoder of an ExtensionObject body.
        /// </summary>
        private Stack<ushort[]> m_namespaceMappings = new Stack<ushort[]>();
        private Stack<ushort[]> m_serverMappings = new Stack<ushort[]>();
        /// <summary>
        /// The current depth of Variants, structures and DiagnosticInfos, compared with
        /// MaxCallDepth.
        /// </summary>
        private int m_nestingLevel;
        #endregion
    }
    #endregion

    #region EncodeableInspector Class
    /// <summary>
    /// Walks a structure as an encoder does and collects the namespace URIs its NodeIds and names refer to.
    /// </summary>
    public class EncodeableInspector : BinaryEncoder
    {
        /// <summary>
        /// The inspector encodes into its own memory buffer, and that output is a by-product. What
        /// callers use is CurrentNamespaceTable.
        /// </summary>
        public EncodeableInspector(MessageContext context) : base(context)
        {
        }

        /// <summary>
        /// The namespace URIs met so far, in the order they were met.
        /// </summary>
        public StringTable CurrentNamespaceTable { get; } = new StringTable();

        public override void WriteNodeId(string fieldName, NodeId value)
        {
            // The URI is looked up from the unmapped index before the base class remaps it and
            // writes the NodeId.
            Collect(value?.NamespaceIndex ?? 0);
            base.WriteNodeId(fieldName, value);
        }

        public override void WriteExpandedNodeId(string fieldName, ExpandedNodeId value)
        {
            // An ExpandedNodeId that carries a URI gives that URI directly. Otherwise its index is
            // looked up as for a NodeId.
            if (!string.IsNullOrEmpty(value?.NamespaceUri))
            {
                CurrentNamespaceTable.GetIndexOrAppend(value.NamespaceUri);
            }
            else
            {
                Collect(value?.NamespaceIndex ?? 0);
            }

            // The base call still writes the value, so nested fields reached through a Variant or
            // a structure's Encode also pass through these overrides. An encodeable
            // ExtensionObject body is written by a plain child BinaryEncoder, so the names inside
            // it are not collected.
            base.WriteExpandedNodeId(fieldName, value);
        }

        public override void WriteQualifiedName(string fieldName, QualifiedName value)
        {
            Collect(value?.NamespaceIndex ?? 0);
            base.WriteQualifiedName(fieldName, value);
        }

        private void Collect(ushort namespaceIndex)
        {
            // An index that the context's table cannot resolve, or a missing table, adds nothing.
            string uri = Context.NamespaceUris?.GetString(namespaceIndex);

            if (uri != null)
            {
                CurrentNamespaceTable.GetIndexOrAppend(uri);
            }
        }
    }
    #endregion
}
