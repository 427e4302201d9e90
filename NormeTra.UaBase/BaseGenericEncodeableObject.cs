/*
 * Writes, reads and validates the fields of a structure whose layout comes from a
 * GenericStructuredDataTypeDefinition held at runtime rather than from a compiled class.
 * EncodeField and DecodeField route a field by its ValueRank: scalar, one dimension, or any other
 * rank, which goes to the matrix methods. Within that, they route by the field's BuiltInType. For
 * Enumeration and ExtensionObject they also route by which kind of definition sits in
 * field.DataType. Values travel as a Variant passed by ref: encoding casts value.Value to the CLR
 * type the encoder call expects, and decoding replaces the Variant with the decoded result.
 * CheckField validates a Variant against a field description and relies on CheckExtensionObject
 * and IsSubtypeOf, which walks the SuperType chain of a nested object's definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace NormeTra.UaBase
{
    public abstract partial class BaseGenericEncodeableObject : EncodeableObject
    {
        /// <summary>
        /// The runtime definition that gives this object its identity. It can be assigned only from
        /// this class or derived classes. While it is null, the id properties below return null and
        /// StructureType falls back to Structure.
        /// </summary>
        public GenericStructuredDataTypeDefinition DataType { get; protected set; }

        /// <summary>
        /// Falls back to a plain Structure when no definition is assigned, so callers get a defined
        /// StructureType even before DataType is set.
        /// </summary>
        public StructureType StructureType => DataType?.StructureType ?? StructureType.Structure;

        /// <summary>
        /// CheckExtensionObject compares this id with a field's declared DataTypeId to decide
        /// whether a nested object matches exactly.
        /// </summary>
        public NodeId DataTypeId => DataType?.DataTypeId;

        /// <summary>
        /// Start of the chain that IsSubtypeOf walks; null means the definition has no parent
        /// recorded.
        /// </summary>
        public GenericStructuredDataTypeDefinition SuperType => DataType?.SuperType;

        #region implements IEncodeable

        /// <summary>
        /// The type and encoding ids come from the definition rather than being fixed per class, so
        /// one class can stand for many data types defined at runtime. All three are null until
        /// DataType is set.
        /// </summary>
        public override ExpandedNodeId TypeId => DataType?.DataTypeId;

        /// <summary>
        /// The binary and XML encoding ids are read from the same definition as TypeId, so
        /// replacing DataType changes all three together.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId => DataType?.BinaryEncodingId;

        public override ExpandedNodeId XmlEncodingId => DataType?.XmlEncodingId;

        #endregion

        #region Write Value

        /// <summary>
        /// Entry point for writing one field from its Variant. The ValueRank alone picks the
        /// writer. This path only reads value; the Variant is not modified on the way through.
        /// </summary>
        protected internal void EncodeField(IEncoder encoder, GenericStructureField field, ref Variant value)
        {
            switch (field.ValueRank)
            {
                case ValueRanks.Scalar:
                    EncodeScalarField(encoder, field, ref value);
                    break;
                case ValueRanks.OneDimension:
                    EncodeArrayField(encoder, field, ref value);
                    break;
                // Every rank other than Scalar and OneDimension lands here, for example 2 for a
                // two-dimensional field. Ranks such as ScalarOrOneDimension also land here.
                default:
                    EncodeMatrixField(encoder, field, ref value);
                    break;
            }
        }

        /// <summary>
        /// Unboxes value.Value straight to the CLR type that matches field.BuiltInType, so the
        /// Variant must already hold exactly that type. A boxed int stored for a Byte field throws
        /// InvalidCastException, and a null value for a value-type field throws
        /// NullReferenceException. A BuiltInType not listed in the switch writes nothing at all.
        /// </summary>
        private void EncodeScalarField(IEncoder encoder, GenericStructureField field, ref Variant value)
        {
            switch (field.BuiltInType)
            {
                case BuiltInType.Boolean:
                    encoder.WriteBoolean(field.Name, (bool)value.Value);
                    break;
                case BuiltInType.Byte:
                    encoder.WriteByte(field.Name, (byte)value.Value);
                    break;
                case BuiltInType.SByte:
                    encoder.WriteSByte(field.Name, (sbyte)value.Value);
                    break;
                case BuiltInType.Int16:
                    encoder.WriteInt16(field.Name, (short)value.Value);
                    break;
                case BuiltInType.UInt16:
                    encoder.WriteUInt16(field.Name, (ushort)value.Value);
                    break;
                case BuiltInType.Int32:
                    encoder.WriteInt32(field.Name, (int)value.Value);
                    break;
                case BuiltInType.UInt32:
                    encoder.WriteUInt32(field.Name, (uint)value.Value);
                    break;
                case BuiltInType.Int64:
                    encoder.WriteInt64(field.Name, (long)value.Value);
                    break;
                case BuiltInType.UInt64:
                    encoder.WriteUInt64(field.Name, (ulong)value.Value);
                    break;
                case BuiltInType.Float:
                    encoder.WriteFloat(field.Name, (float)value.Value);
                    break;
                case BuiltInType.Double:
                    encoder.WriteDouble(field.Name, (double)value.Value);
                    break;
                case BuiltInType.String:
                    // MaxStringLength is handed to the encoder for String, ByteString and
                    // LocalizedText, so the field's own length limit applies to these three types.
                    encoder.WriteString(field.Name, (string)value.Value, field.MaxStringLength);
                    break;
                case BuiltInType.ByteString:
                    encoder.WriteByteString(field.Name, (byte[])value.Value, field.MaxStringLength);
                    break;
                case BuiltInType.DateTime:
                    encoder.WriteDateTime(field.Name, (DateTime)value.Value);
                    break;
                case BuiltInType.Guid:
                    // Guid fields hold a Uuid rather than a System.Guid, so the cast is to Uuid.
                    // The decoding side produces the same type.
                    encoder.WriteGuid(field.Name, (Uuid)value.Value);
                    break;
                case BuiltInType.NodeId:
                    encoder.WriteNodeId(field.Name, (NodeId)value.Value);
                    break;
                case BuiltInType.ExpandedNodeId:
                    encoder.WriteExpandedNodeId(field.Name, (ExpandedNodeId)value.Value);
                    break;
                case BuiltInType.QualifiedName:
                    encoder.WriteQualifiedName(field.Name, (QualifiedName)value.Value);
                    break;
                case BuiltInType.LocalizedText:
                    encoder.WriteLocalizedText(field.Name, (LocalizedText)value.Value, field.MaxStringLength);
                    break;
                case BuiltInType.StatusCode:
                    encoder.WriteStatusCode(field.Name, (StatusCode)value.Value);
                    break;
                case BuiltInType.XmlElement:
                    encoder.WriteXmlElement(field.Name, (XmlString)value.Value);
                    break;
                case BuiltInType.Variant:
                    // The whole Variant is written rather than its inner value, so a Variant field
                    // keeps its own type information in the output.
                    encoder.WriteVariant(field.Name, value);
                    break;
                case BuiltInType.DataValue:
                    encoder.WriteDataValue(field.Name, (DataValue)value.Value);
                    break;
                case BuiltInType.Enumeration:
                    // Enumeration values are held as int. With an enumeration definition, that
                    // definition is passed to the encoder along with the value. With a simple
                    // definition, the value is written as a plain Int32. With any other definition
                    // kind, nothing is written.
                    if (field.DataType is GenericEnumerationDataTypeDefinition genericEnumerationDataTypeDefinition)
                    {
                        encoder.WriteGenericEnumerated(field.Name, (int)value.Value, genericEnumerationDataTypeDefinition);
                    }
                    else if(field.DataType is GenericSimpleDataTypeDefinition)
                    {
                        encoder.WriteInt32(field.Name, (int)value.Value);
                    }
                    break;
                case BuiltInType.ExtensionObject:
                    {
                        // The value is unwrapped to an ExtensionObject first; the cast throws if
                        // the Variant holds something else. The definition kind of the field then
                        // decides how it is written.
                        var extensionObject = (ExtensionObject)value.Value;
                        if (field.DataType is GenericStructuredDataTypeDefinition genericStructuredDataTypeDefinition)
                        {
                            // A structured field needs a body that is already an in-memory
                            // BaseGenericEncodeableObject. A body still held in an encoded form,
                            // or a body of another class, stops the write with BadEncodingError.
                            if (extensionObject.Encoding != ExtensionObjectEncoding.EncodeableObject ||
                                extensionObject.Body is not BaseGenericEncodeableObject generic)
                            {
                                throw new StatusException(StatusCodes.BadEncodingError,
                                    "The value for field {0} cannot be converted to a structure.", field.Name);
                            }

                            // With AllowSubTypes the actual type may differ from the declared one,
                            // so the whole ExtensionObject, including its own TypeId, is written.
                            // Otherwise the body is written against the field's declared
                            // definition.
                            if (field.AllowSubTypes)
                            {
                                encoder.WriteExtensionObject(field.Name, extensionObject);
                            }
                            else
                            {
                                encoder.WriteGenericEncodeable(field.Name, generic, genericStructuredDataTypeDefinition);
                            }
                        }
                        else if(field.DataType is GenericOptionSetDataTypeDefinition)
                        {
                            // Option sets are written as encodeables of the OptionSet class. The
                            // 'as' cast passes null to the encoder when the body is not an
                            // IEncodeable.
                            encoder.WriteEncodeable(field.Name, extensionObject.Body as IEncodeable, typeof(OptionSet));
                        }
                        else if(field.DataType is GenericSimpleDataTypeDefinition)
                        {
                            // AllowSubTypes, the abstract Structure id, or a missing DataTypeId
                            // each mean the field does not fix a concrete type. In those cases the
                            // ExtensionObject is written unchanged, with its own type id.
                            if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
                            {
                                encoder.WriteExtensionObject(field.Name, extensionObject);
                            }
                            else
                            {
                                // The CLR class is looked up in the global factory from the
                                // value's own TypeId, so the class registered for that id
                                // determines how the body is written.
                                var systemType = EncodeableFactory.GlobalFactory.GetSystemType(extensionObject.TypeId);
                                encoder.WriteEncodeable(field.Name, extensionObject.Body as IEncodeable, systemType);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes a one-dimensional field. value.Value must be an IList of the element type; a T[]
        /// satisfies this. The same arrayLength is passed to every array writer.
        /// </summary>
        private void EncodeArrayField(IEncoder encoder, GenericStructureField field, ref Variant value)
        {
            uint arrayLength;
            // The first entry of ArrayDimensions is taken as the declared length, and a null or
            // empty list yields 0. For example, ArrayDimensions [5, 3] gives 5, and [] gives 0.
            if (field.ArrayDimensions != null && field.ArrayDimensions.Count != 0)
            {
                arrayLength = field.ArrayDimensions[0];
            }
            else
            {
                arrayLength = 0;
            }

            switch (field.BuiltInType)
            {
                case BuiltInType.Boolean:
                    encoder.WriteBooleanArray(field.Name, (IList<bool>)value.Value, arrayLength);
                    break;
                case BuiltInType.Byte:
                    encoder.WriteByteArray(field.Name, (IList<byte>)value.Value, arrayLength);
                    break;
                case BuiltInType.SByte:
                    encoder.WriteSByteArray(field.Name, (IList<sbyte>)value.Value, arrayLength);
                    break;
                case BuiltInType.Int16:
                    encoder.WriteInt16Array(field.Name, (IList<short>)value.Value, arrayLength);
                    break;
                case BuiltInType.UInt16:
                    encoder.WriteUInt16Array(field.Name, (IList<ushort>)value.Value, arrayLength);
                    break;
                case BuiltInType.Int32:
                    encoder.WriteInt32Array(field.Name, (IList<int>)value.Value, arrayLength);
                    break;
                case BuiltInType.UInt32:
                    encoder.WriteUInt32Array(field.Name, (IList<uint>)value.Value, arrayLength);
                    break;
                case BuiltInType.Int64:
                    encoder.WriteInt64Array(field.Name, (IList<long>)value.Value, arrayLength);
                    break;
                case BuiltInType.UInt64:
                    encoder.WriteUInt64Array(field.Name, (IList<ulong>)value.Value, arrayLength);
                    break;
                case BuiltInType.Float:
                    encoder.WriteFloatArray(field.Name, (IList<float>)value.Value, arrayLength);
                    break;
                case BuiltInType.Double:
                    encoder.WriteDoubleArray(field.Name, (IList<double>)value.Value, arrayLength);
                    break;
                case BuiltInType.String:
                    encoder.WriteStringArray(field.Name, (IList<string>)value.Value, arrayLength, field.MaxStringLength);
                    break;
                case BuiltInType.ByteString:
                    encoder.WriteByteStringArray(field.Name, (IList<byte[]>)value.Value, arrayLength, field.MaxStringLength);
                    break;
                case BuiltInType.DateTime:
                    encoder.WriteDateTimeArray(field.Name, (IList<DateTime>)value.Value, arrayLength);
                    break;
                case BuiltInType.Guid:
                    encoder.WriteGuidArray(field.Name, (IList<Uuid>)value.Value, arrayLength);
                    break;
                case BuiltInType.NodeId:
                    encoder.WriteNodeIdArray(field.Name, (IList<NodeId>)value.Value, arrayLength);
                    break;
                case BuiltInType.ExpandedNodeId:
                    encoder.WriteExpandedNodeIdArray(field.Name, (IList<ExpandedNodeId>)value.Value, arrayLength);
                    break;
                case BuiltInType.QualifiedName:
                    encoder.WriteQualifiedNameArray(field.Name, (IList<QualifiedName>)value.Value, arrayLength);
                    break;
                case BuiltInType.LocalizedText:
                    encoder.WriteLocalizedTextArray(field.Name, (IList<LocalizedText>)value.Value, arrayLength, field.MaxStringLength);
                    break;
                case BuiltInType.StatusCode:
                    encoder.WriteStatusCodeArray(field.Name, (IList<StatusCode>)value.Value, arrayLength);
                    break;
                case BuiltInType.XmlElement:
                    encoder.WriteXmlElementArray(field.Name, (IList<XmlString>)value.Value, arrayLength);
                    break;
                // A Variant array is cast to IList<Variant>, so every element carries its own
                // type.
                case BuiltInType.Variant:
                    encoder.WriteVariantArray(field.Name, (IList<Variant>)value.Value, arrayLength);
                    break;
                case BuiltInType.DataValue:
                    encoder.WriteDataValueArray(field.Name, (IList<DataValue>)value.Value, arrayLength);
                    break;
                case BuiltInType.Enumeration:
                    // The same definition split as for scalar enumerations applies, with the
                    // values held as IList<int>. Another definition kind writes nothing.
                    if (field.DataType is GenericEnumerationDataTypeDefinition genericEnumerationDataTypeDefinition)
                    {
                        encoder.WriteGenericEnumeratedArray(field.Name, (IList<int>)value.Value, genericEnumerationDataTypeDefinition, arrayLength);
                    }
                    else if (field.DataType is GenericSimpleDataTypeDefinition)
                    {
                        encoder.WriteInt32Array(field.Name, (IList<int>)value.Value, arrayLength);
                    }
                    break;
                case BuiltInType.ExtensionObject:
                {
                    // The Variant is first turned into an ExtensionObject[], and all three
                    // branches below start from that array.
                    var extensionObjectArray = value.ToExtensionObjectArray();
                    if (field.DataType is GenericStructuredDataTypeDefinition genericStructuredDataTypeDefinition)
                    {
                        if (field.AllowSubTypes)
                        {
                            encoder.WriteExtensionObjectArray(field.Name, extensionObjectArray, arrayLength);
                        }
                        else
                        {
                            // GetArray pulls the bodies out of the ExtensionObjects as
                            // BaseGenericEncodeableObject, so the list can be written against the
                            // single declared definition.
                            var list = ExtensionObject.GetArray<BaseGenericEncodeableObject>(extensionObjectArray);
                            encoder.WriteGenericEncodeableArray(field.Name, list,
                                genericStructuredDataTypeDefinition, arrayLength);
                        }
                    }
                    else if(field.DataType is GenericOptionSetDataTypeDefinition)
                    {
                        // Option set bodies are collected as OptionSet instances and written with
                        // the OptionSet class as the element type.
                        var array = ExtensionObject.GetArray<OptionSet>(extensionObjectArray);
                        encoder.WriteEncodeableArray(field.Name, array, typeof(OptionSet), arrayLength);
                    }
                    else
                    {
                        // This else also catches any definition kind other than structured or
                        // option set, including a null DataType; the scalar path handles only
                        // GenericSimpleDataTypeDefinition there. For an open type the
                        // ExtensionObjects are written unchanged, and break leaves the case early.
                        if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
                        {
                            encoder.WriteExtensionObjectArray(field.Name, extensionObjectArray, arrayLength);
                            break;
                        }
                        // Here the CLR class comes from the field's declared DataTypeId rather
                        // than from the elements, so every element is written as that one class.
                        var systemType = EncodeableFactory.GlobalFactory.GetSystemType(field.DataTypeId);
                        encoder.WriteEncodeableArray(field.Name, ExtensionObject.GetArray<IEncodeable>(extensionObjectArray),
                            systemType, arrayLength);
                    }

                    break;
                }
            }
        }

        #endregion

        #region Read Value

        /// <summary>
        /// Mirror of EncodeField: the same ValueRank routing, but the decoded result replaces
        /// value. The field name is passed to each read call, just as it is passed to each write.
        /// </summary>
        protected internal void DecodeField(IDecoder decoder, GenericStructureField field, ref Variant value)
        {
            switch (field.ValueRank)
            {
                case ValueRanks.Scalar:
                    DecodeScalarField(decoder, field, ref value);
                    break;
                case ValueRanks.OneDimension:
                    DecodeArrayField(decoder, field, ref value);
                    break;
                // As when writing, any rank other than Scalar or OneDimension is read as a matrix.
                default:
                    DecodeMatrixField(decoder, field, ref value);
                    break;
            }
        }

        /// <summary>
        /// Assigns value from each read result through the Variant's implicit conversions. When a
        /// BuiltInType is not listed, value keeps whatever it held before the call.
        /// </summary>
        private void DecodeScalarField(IDecoder decoder, GenericStructureField field, ref Variant value)
        {
            switch (field.BuiltInType)
            {
                case BuiltInType.Boolean:
                    value = decoder.ReadBoolean(field.Name);
                    break;
                case BuiltInType.Byte:
                    value = decoder.ReadByte(field.Name);
                    break;
                case BuiltInType.SByte:
                    value = decoder.ReadSByte(field.Name);
                    break;
                case BuiltInType.Int16:
                    value = decoder.ReadInt16(field.Name);
                    break;
                case BuiltInType.UInt16:
                    value = decoder.ReadUInt16(field.Name);
                    break;
                case BuiltInType.Int32:
                    value = decoder.ReadInt32(field.Name);
                    break;
                case BuiltInType.UInt32:
                    value = decoder.ReadUInt32(field.Name);
                    break;
                case BuiltInType.Int64:
                    value = decoder.ReadInt64(field.Name);
                    break;
                case BuiltInType.UInt64:
                    value = decoder.ReadUInt64(field.Name);
                    break;
                case BuiltInType.Float:
                    value = decoder.ReadFloat(field.Name);
                    break;
                case BuiltInType.Double:
                    value = decoder.ReadDouble(field.Name);
                    break;
                case BuiltInType.String:
                    // MaxStringLength is given to the decoder so that the field's length limit
                    // also applies while reading.
                    value = decoder.ReadString(field.Name, field.MaxStringLength);
                    break;
                case BuiltInType.ByteString:
                    value = decoder.ReadByteString(field.Name, field.MaxStringLength);
                    break;
                case BuiltInType.DateTime:
                    value = decoder.ReadDateTime(field.Name);
                    break;
                case BuiltInType.Guid:
                    value = decoder.ReadGuid(field.Name);
                    break;
                case BuiltInType.NodeId:
                    value = decoder.ReadNodeId(field.Name);
                    break;
                case BuiltInType.ExpandedNodeId:
                    value = decoder.ReadExpandedNodeId(field.Name);
                    break;
                case BuiltInType.QualifiedName:
                    value = decoder.ReadQualifiedName(field.Name);
                    break;
                case BuiltInType.LocalizedText:
                    value = decoder.ReadLocalizedText(field.Name, field.MaxStringLength);
                    break;
                case BuiltInType.StatusCode:
                    value = decoder.ReadStatusCode(field.Name);
                    break;
                case BuiltInType.XmlElement:
                    value = decoder.ReadXmlElement(field.Name);
                    break;
                case BuiltInType.Variant:
                    value = decoder.ReadVariant(field.Name);
                    break;
                case BuiltInType.DataValue:
                    // A decoded DataValue with no value gets Variant.Null as its wrapped value, so
                    // later code finds an explicit null Variant inside it. The DataValue is then
                    // wrapped with the scalar DataValue TypeInfo, so the Variant reports DataValue
                    // as its type.
                    var dataValue = decoder.ReadDataValue(field.Name);
                    if (dataValue.Value == null)
                    {
                        dataValue.WrappedValue = Variant.Null;
                    }
                    value = new Variant(dataValue, TypeInfo.Scalars.DataValue);
                    break;
                case BuiltInType.Enumeration:
                    if (field.DataType is GenericEnumerationDataTypeDefinition genericEnumerationDataTypeDefinition)
                    {
                        // Follows the same definition split as encoding. With neither an
                        // enumeration nor a simple definition, value is left unchanged.
                        value = decoder.ReadGenericEnumerated(field.Name, genericEnumerationDataTypeDefinition);
                    }
                    else if (field.DataType is GenericSimpleDataTypeDefinition)
                    {
                        value = decoder.ReadInt32(field.Name);
                    }
                    break;
                case BuiltInType.ExtensionObject:
                {
                    if (field.DataType is GenericStructuredDataTypeDefinition genericStructuredDataTypeDefinition)
                    {
                        if (field.AllowSubTypes)
                        {
                            // With AllowSubTypes the result stays an ExtensionObject, so the
                            // concrete type the decoder finds is kept along with the body.
                            value = decoder.ReadExtensionObject(field.Name);
                        }
                        else
                        {
                            // Without subtypes, the nested structure is read against the declared
                            // definition and put into the Variant directly, not inside an
                            // ExtensionObject.
                            value = new Variant(decoder.ReadGenericEncodeable(field.Name, genericStructuredDataTypeDefinition));
                        }
                    }
                    else if (field.DataType is GenericOptionSetDataTypeDefinition)
                    {
                        // Option sets are read back as OptionSet encodeables, matching the
                        // OptionSet type used when writing.
                        value = new Variant(decoder.ReadEncodeable(field.Name, typeof(OptionSet)));
                    }
                    else if (field.DataType is GenericSimpleDataTypeDefinition)
                    {
                        // This is the same open-type test as in EncodeScalarField, so a field
                        // written as a whole ExtensionObject is read back as one.
                        if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
                        {
                            value = decoder.ReadExtensionObject(field.Name);
                        }
                        else
                        {
                            // While decoding there is no value to take a type id from, so the CLR
                            // class is looked up from the field's declared DataTypeId.
                            var systemType = EncodeableFactory.GlobalFactory.GetSystemType(field.DataTypeId);
                            value = new Variant(decoder.ReadEncodeable(field.Name, systemType));
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads a one-dimensional field. It computes arrayLength the same way as EncodeArrayField
        /// and gives it to every array reader.
        /// </summary>
        private void DecodeArrayField(IDecoder decoder, GenericStructureField field, ref Variant value)
        {
            uint arrayLength;
            if (field.ArrayDimensions != null && field.ArrayDimensions.Count != 0)
            {
                arrayLength = field.ArrayDimensions[0];
            }
            else
            {
                arrayLength = 0;
            }

            switch (field.BuiltInType)
            {
                case BuiltInType.Boolean:
                    value = new Variant(decoder.ReadBooleanArray(field.Name, arrayLength));
                    break;
                case BuiltInType.SByte:
                    value = new Variant(decoder.ReadSByteArray(field.Name, arrayLength));
                    break;
                case BuiltInType.Byte:
                    // Variant.FromByteArray is used so that the Variant holds an array of Byte
                    // rather than the ByteString that a plain byte[] becomes. This matches
                    // CheckField, which treats the two forms as interchangeable for byte array
                    // fields.
                    value = Variant.FromByteArray(decoder.ReadByteArray(field.Name, arrayLength));
                    break;
                case BuiltInType.Int16:
                    value = new Variant(decoder.ReadInt16Array(field.Name, arrayLength));
                    break;
                case BuiltInType.UInt16:
                    value = new Variant(decoder.ReadUInt16Array(field.Name, arrayLength));
                    break;
                case BuiltInType.Int32:
                    value = new Variant(decoder.ReadInt32Array(field.Name, arrayLength));
                    break;
                case BuiltInType.UInt32:
                    value = new Variant(decoder.ReadUInt32Array(field.Name, arrayLength));
                    break;
                case BuiltInType.Int64:
                    value = new Variant(decoder.ReadInt64Array(field.Name, arrayLength));
                    break;
                case BuiltInType.UInt64:
                    value = new Variant(decoder.ReadUInt64Array(field.Name, arrayLength));
                    break;
                case BuiltInType.Float:
                    value = new Variant(decoder.ReadFloatArray(field.Name, arrayLength));
                    break;
                case BuiltInType.Double:
                    value = new Variant(decoder.ReadDoubleArray(field.Name, arrayLength));
                    break;
                case BuiltInType.String:
                    value = new Variant(decoder.ReadStringArray(field.Name, arrayLength, field.MaxStringLength));
                    break;
                case BuiltInType.ByteString:
                    value = new Variant(decoder.ReadByteStringArray(field.Name, arrayLength, field.MaxStringLength));
                    break;
                case BuiltInType.DateTime:
                    value = new Variant(decoder.ReadDateTimeArray(field.Name, arrayLength));
                    break;
                case BuiltInType.Guid:
                    value = new Variant(decoder.ReadGuidArray(field.Name, arrayLength));
                    break;
                case BuiltInType.NodeId:
                    value = new Variant(decoder.ReadNodeIdArray(field.Name, arrayLength));
                    break;
                case BuiltInType.ExpandedNodeId:
                    value = new Variant(decoder.ReadExpandedNodeIdArray(field.Name, arrayLength));
                    break;
                case BuiltInType.QualifiedName:
                    value = new Variant(decoder.ReadQualifiedNameArray(field.Name, arrayLength));
                    break;
                case BuiltInType.LocalizedText:
                    value = new Variant(decoder.ReadLocalizedTextArray(field.Name, arrayLength,
                        field.MaxStringLength));
                    break;
                case BuiltInType.StatusCode:
                    value = new Variant(decoder.ReadStatusCodeArray(field.Name, arrayLength));
                    break;
                case BuiltInType.XmlElement:
                    value = new Variant(decoder.ReadXmlElementArray(field.Name, arrayLength));
                    break;
                case BuiltInType.Variant:
                    value = new Variant(decoder.ReadVariantArray(field.Name, arrayLength));
                    break;
                case BuiltInType.DataValue:
                    var dataValue = decoder.ReadDataValueArray(field.Name, arrayLength);
                    // TypeInfo.Arrays.DataValue fixes the Variant's type as an array of DataValue.
                    // Unlike the scalar case, null values inside the elements are not replaced
                    // with Variant.Null.
                    value = new Variant(dataValue, TypeInfo.Arrays.DataValue);
                    break;
                case BuiltInType.Enumeration:
                    if (field.DataType is GenericEnumerationDataTypeDefinition genericEnumerationDataTypeDefinition)
                    {
                        // The decoder receives the enumeration definition together with
                        // arrayLength, matching WriteGenericEnumeratedArray.
                        value = new Variant(
                            decoder.ReadGenericEnumeratedArray(field.Name, genericEnumerationDataTypeDefinition,
                                arrayLength));
                    }
                    else if (field.DataType is GenericSimpleDataTypeDefinition)
                    {
                        value = new Variant(decoder.ReadInt32Array(field.Name, arrayLength));
                    }
                    break;
                case BuiltInType.ExtensionObject:
                {
                    if (field.DataType is GenericStructuredDataTypeDefinition genericStructuredDataTypeDefinition)
                    {
                        if (field.AllowSubTypes)
                        {
                            value = new Variant(decoder.ReadExtensionObjectArray(field.Name, arrayLength));
                        }
                        else
                        {
                            // The 'as' cast lets the Variant hold an array of encodeables. An
                            // array whose element class implements IEncodeable passes through
                            // array covariance; any other result becomes null.
                            value = new Variant(decoder.ReadGenericEncodeableArray(field.Name,
                                genericStructuredDataTypeDefinition, arrayLength) as IEncodeable[]);
                        }
                    }
                    else if(field.DataType is GenericOptionSetDataTypeDefinition)
                    {
                        // Option set arrays are read as OptionSet encodeables and stored as an
                        // IEncodeable array in the same way.
                        value = new Variant(decoder.ReadEncodeableArray(field.Name, typeof(OptionSet), arrayLength) as IEncodeable[]);
                    }
                    else
                    {
                        // As in EncodeArrayField, this else covers every definition kind other
                        // than structured or option set. Open types stay an ExtensionObject array,
                        // and break skips the class lookup.
                        if (field.AllowSubTypes || field.DataTypeId == DataTypeIds.Structure || field.DataTypeId == null)
                        {
                            value = new Variant(decoder.ReadExtensionObjectArray(field.Name, arrayLength));
                            break;
                        }
                        // The element class comes from the field's declared DataTypeId, the same
                        // id that decides the class when writing a concrete type.
                        var systemType = EncodeableFactory.GlobalFactory.GetSystemType(field.DataTypeId);
                        var result =
                            decoder.ReadEncodeableArray(field.Name, systemType, arrayLength) as IEncodeable[];
                        value = new Variant(result);
                    }
                    break;
                }
            }
        }

        #endregion

        #region other methods
        /// <summary>
        /// Validates a value against a field and throws ArgumentException at the first mismatch;
        /// returning normally means the value is accepted. The checks run from general to specific:
        /// null, the Byte/ByteString case, ValueRank, BuiltInType, abstract numeric ids, option
        /// sets, simple ExtensionObject types, and finally nested structures.
        /// </summary>
        protected internal void CheckField(GenericStructureField field, ref Variant value)
        {
            // A null Variant is accepted only for optional fields, and nothing further is checked
            // for it.
            if (value.DataType == BuiltInType.Null)
            {
                if (!field.IsOptional)
                {
                    throw new ArgumentException("Null Value not allowed for non optional field");
                }
                return;
            }

            // A byte array field also accepts a scalar ByteString. For example, a Variant made
            // from new byte[] { 1, 2 } reports ByteString with scalar rank; without this early
            // return it would fail the rank check below.
            if (field.BuiltInType == BuiltInType.Byte && field.ValueRank == ValueRanks.OneDimension &&
                value.DataType == BuiltInType.ByteString && value.ValueRank == ValueRanks.Scalar)
            {
                return;
            }


            // The ranks must be equal; for example, a scalar value for a OneDimension field throws
            // here.
            if (value.ValueRank != field.ValueRank)
            {
                throw new ArgumentException($"ValueRank mismatch. value.ValueRank {value.ValueRank} != field.ValueRank {field.ValueRank}");
            }

            // A Variant field accepts any BuiltInType, and an Enumeration field also accepts
            // Int32; any other difference throws. For example, an Int16 value for an Int32 field
            // is rejected.
            if (field.BuiltInType != value.DataType)
            {
                if (field.BuiltInType != BuiltInType.Variant)
                {
                    if (field.BuiltInType == BuiltInType.Enumeration && value.DataType == BuiltInType.Int32)
                    {
                        // allow Int32 for Enumeration
                    }
                    else
                    {
                        throw new ArgumentException("BuiltInType mismatch");
                    }
                }
            }


            // For a Variant field with AllowSubTypes whose DataTypeId is one of the abstract
            // numeric ids, the held type must belong to that family. Number allows the ten integer
            // and floating types, UInteger the four unsigned ones, and Integer the four signed
            // ones. For example, a Double stored in an Integer field throws, and a UInt16 stored
            // in a Number field passes.
            if (field.BuiltInType == BuiltInType.Variant && field.AllowSubTypes)
            {
                if (field.DataTypeId == DataTypeIds.Number)
                {
                    switch (value.DataType)
                    {
                        case BuiltInType.Byte:
                        case BuiltInType.SByte:
                        case BuiltInType.Int16:
                        case BuiltInType.UInt16:
                        case BuiltInType.Int32:
                        case BuiltInType.UInt32:
                        case BuiltInType.Int64:
                        case BuiltInType.UInt64:
                        case BuiltInType.Float:
                        case BuiltInType.Double:
                            break;
                        default:
                            throw new ArgumentException($"DataTpe {value.DataType} not allowed for Number");
                    }
                }

                if (field.DataTypeId == DataTypeIds.UInteger)
                {
                    switch (value.DataType)
                    {
                        case BuiltInType.Byte:
                        case BuiltInType.UInt16:
                        case BuiltInType.UInt32:
                        case BuiltInType.UInt64:
                            break;
                        default:
                            throw new ArgumentException($"DataTpe {value.DataType} not allowed for UInteger");
                    }
                }

                if (field.DataTypeId == DataTypeIds.Integer)
                {
                    switch (value.DataType)
                    {
                        case BuiltInType.SByte:
                        case BuiltInType.Int16:
                        case BuiltInType.Int32:
                        case BuiltInType.Int64:
                            break;
                        default:
                            throw new ArgumentException($"DataTpe {value.DataType} not allowed for Integer");
                    }
                }
            }

            // Option sets held as ExtensionObject need an OptionSet body, element by element for
            // arrays. CheckField then returns without the later checks; other ranks are not
            // inspected but still return here. An option set definition with another BuiltInType
            // continues to the checks below.
            if (field.DataType is GenericOptionSetDataTypeDefinition genericOptionSetDataTypeDefinition)
            {
                if (genericOptionSetDataTypeDefinition.BuiltInType == BuiltInType.ExtensionObject)
                {
                    if (field.ValueRank == ValueRanks.Scalar)
                    {
                        var body = value.ToExtensionObject().Body;
                        if (!(body is OptionSet))
                        {
                            throw new ArgumentException($"DataTpe {value.DataType} not an OptionSet");
                        }
                    }
                    else if (field.ValueRank == ValueRanks.OneDimension)
                    {
                        var array = value.ToExtensionObjectArray();
                        foreach (var v in array)
                        {
                            if (!(v.Body is OptionSet))
                            {
                                throw new ArgumentException($"DataTpe {value.DataType} not an array of OptionSets");
                            }
                        }
                    }
                    
                    return;
                }
            } 

            // Applies to a simple definition that is encoded as ExtensionObject and has a concrete
            // DataTypeId. Every body must be an IEncodeable. Without AllowSubTypes, its TypeId,
            // converted from ExpandedNodeId to NodeId, must also equal the declared id; with
            // AllowSubTypes, any IEncodeable passes here.
            if (field.DataType is GenericSimpleDataTypeDefinition simpleDataTypeDefinition)
            {
                if (simpleDataTypeDefinition.BuiltInType == BuiltInType.ExtensionObject &&
                     field.DataTypeId != DataTypeIds.Structure && field.DataTypeId != null)
                {
                    if (field.ValueRank == ValueRanks.Scalar)
                    {
                        var encodeable = value.ToExtensionObject().Body as IEncodeable;
                        if (encodeable is null)
                        {
                            throw new ArgumentException("Wrong DataType for " + field.Name);
                        }

                        if (!field.AllowSubTypes && (NodeId)encodeable.TypeId != field.DataTypeId)
                        {
                            throw new ArgumentException("Wrong DataType for " + field.Name);
                        }
                    }
                    else if (field.ValueRank == ValueRanks.OneDimension)
                    {
                        var array = value.ToExtensionObjectArray();
                        foreach (var v in array)
                        {
                            var encodeable = v.Body as IEncodeable;
                            if (encodeable is null)
                            {
                                throw new ArgumentException("Wrong DataType for " + field.Name);
                            }

                            if (!field.AllowSubTypes && (NodeId)encodeable.TypeId != field.DataTypeId)
                            {
                                throw new ArgumentException("Wrong DataType for " + field.Name);
                            }
                        }
                    }
                   
                }
            }

            // Only nested generic structures are checked further. Any other definition kind,
            // including a null DataType, is accepted at this point.
            if(field.DataType is not GenericStructuredDataTypeDefinition)
            {
                return;
            }

            // Every rank funnels into CheckExtensionObject. Scalars are checked directly,
            // one-dimensional values element by element, and any other rank must be a Matrix whose
            // Elements are all ExtensionObjects.
            if (field.ValueRank == ValueRanks.Scalar)
            {
                CheckExtensionObject(value.ToExtensionObject(), field);
            }
            else if(field.ValueRank == ValueRanks.OneDimension)
            {
                var array = value.ToExtensionObjectArray();
                foreach (var v in array)
                {
                    CheckExtensionObject(v, field);
                }
            }
            else
            {
                // For ranks above one, the Variant must hold a Matrix, and its flat Elements array
                // is checked element by element.
                if (value.Value is not Matrix m)
                {
                    throw new ArgumentException("value not a Matrix");
                }

                foreach (var e in m.Elements)
                {
                    if (e is not ExtensionObject extensionObject)
                    {
                        throw new ArgumentException("Not an ExtensionObject");
                    }

                    CheckExtensionObject(extensionObject, field);
                }
            }
        }

        /// <summary>
        /// Walks the SuperType chain starting at the parent; this object's own DataTypeId is not
        /// compared. It returns true at the first ancestor whose DataTypeId equals the argument.
        /// For example, if C has SuperType B and B has SuperType A, then IsSubtypeOf(A) on a C
        /// object checks B, then A, and returns true, while IsSubtypeOf(C) returns false.
        /// </summary>
        private bool IsSubtypeOf(NodeId dataTypeId)
        {
            if (SuperType is null)
            {
                return false;
            }

            var current = SuperType;

            while (current != null)
            {
                if (current.DataTypeId == dataTypeId)
                {
                    return true;
                }

                // The loop stops once a definition's SuperType is null, so the number of steps is
                // the depth of the chain.
                current = current.SuperType;
            }

            return false;
        }

        /// <summary>
        /// Accepts a body that is a generic structure of exactly the declared type. When the field
        /// allows subtypes, it also accepts one that has the declared type among its ancestors.
        /// Everything else throws ArgumentException.
        /// </summary>
        private void CheckExtensionObject(ExtensionObject extensionObject, GenericStructureField field)
        {
            if (extensionObject.Body is not BaseGenericEncodeableObject genericEncodeableObject)
            {
                throw new ArgumentException("ExtensionObjectsBody not an BaseGenericEncodeableObject");
            }

            // An exact id match is accepted whether or not the field allows subtypes.
            if (genericEncodeableObject.DataTypeId == field.DataTypeId)
            {
                return;
            }

            if (!field.AllowSubTypes)
            {
                throw new ArgumentException("DataType mismatch");
            }

            // Called on the nested object, so the chain walked is that of the value's own
            // definition, not that of the structure that owns the field.
            if (!genericEncodeableObject.IsSubtypeOf(field.DataTypeId))
            {
                throw new ArgumentException("DataType mismatch");
            }
        }

        #endregion
    }
}
