/*
 * Holds the field values of a structure whose layout is known only from a runtime type
 * description, and reads and writes them field by field through IEncoder and IDecoder. The values
 * sit in a Variant array whose slots match the definition's fields by index. Three layouts are
 * handled. A plain structure writes every field in order. A union uses slot 0 as a switch value
 * that selects one named field through the definition's SwitchTable. An optional-field structure
 * uses slot 0 as a bit mask that decides which fields are present. SetType builds that array and
 * fills defaults, and the indexers check each value and keep slot 0 in step. EncodeField and
 * DecodeField dispatch on each field's type class, and nested structures go to the encoder's and
 * decoder's generic-encodeable methods together with their own type description.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace NormeTra.UaBase
{
    #region GenericEncodeableObject Class
    /// <summary>
    /// A container for a structure that follows a generic type description.
    /// </summary>
    public class GenericEncodeableObject : EncodeableObject, IFormattable
    {
        #region Constructors
        /// <summary>
        /// Creates an empty object.
        /// </summary>
        public GenericEncodeableObject()
        {
            // With a null type, m_values stays null. TypeId and both encoding ids then return
            // null, and Encode and Decode run only the base class step.
            SetType(null);
        }

        /// <summary>
        /// Initializes the object with a type description.
        /// </summary>
        public GenericEncodeableObject(GenericDataType dataType)
        {
            // A null description is rejected here rather than passed to SetType. There, a null
            // type would silently build an untyped object.
            if (dataType == null)
            {
                throw new ArgumentNullException(nameof(dataType));
            }

            // Only these three classes get a value array from SetType. Any other class would leave
            // m_values null, so it is refused before the cast below.
            if (dataType.TypeClass != GenericDataTypeClass.Structured && dataType.TypeClass != GenericDataTypeClass.Union && dataType.TypeClass != GenericDataTypeClass.OptionalField)
            {
                throw new ArgumentException("Only structures and unions can be used to initialize the object.", nameof(dataType));
            }

            // The cast assumes that every description of these three classes is a
            // GenericStructureDataType. An instance of another class would throw
            // InvalidCastException here.
            SetType((GenericStructureDataType)dataType);
        }
        #endregion

        #region Public Members
        /// <inheritdoc/>
        public override ExpandedNodeId TypeId => m_typeDefinition?.DataTypeId;

        /// <inheritdoc/>
        public override ExpandedNodeId BinaryEncodingId => m_typeDefinition?.BinaryEncodingNodeId;

        /// <inheritdoc/>
        public override ExpandedNodeId XmlEncodingId => m_typeDefinition?.XmlEncodingNodeId;

        /// <inheritdoc/>
        public override void Encode(IEncoder encoder)
        {
            // The base class encoding runs first, even when no type is set. The field data follows
            // it in the same encoder.
            base.Encode(encoder);

            // check for type definition.
            if (TypeDefinition == null)
            {
                // Without a type description there is no field layout to follow, so nothing beyond
                // the base encoding is written.
                return;
            }

            // encode fields.
            try
            {
                // validate field count.
                if (m_values == null || TypeDefinition.Count > m_values.Length)
                {
                    // Extra values are tolerated; only a shortfall is rejected. For example, a
                    // definition with 3 fields and a 2-slot array throws with Expected=3 Actual=2.
                    // A null array reports Actual=0.
                    throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode structure with missing values. Expected={0} Actual={1}", TypeDefinition.Count, m_values != null ? m_values.Length : 0);
                }

                // encode switch field.
                if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                {
                    // Slot 0 of a union is the switch field. It is written through EncodeField
                    // with the definition's first field, so its wire type comes from that field's
                    // description.
                    GenericUnionDataType unionDefinition = (GenericUnionDataType)TypeDefinition;
                    EncodeField(encoder, TypeDefinition[0], ref m_values[0]);

                    // check that field is valid.
                    string fieldName = null;

                    // SwitchTable maps the switch value to the name of the selected field. If the
                    // value has no entry, only the switch field is written.
                    if (unionDefinition.SwitchTable.TryGetValue(m_values[0].ToUInt32(), out fieldName))
                    {
                        // The search starts at index 0 and stops at the first field whose name
                        // matches. Only that one slot is encoded after the switch.
                        for (int ii = 0; ii < TypeDefinition.Count; ii++)
                        {
                            if (fieldName == TypeDefinition[ii].Name)
                            {
                                EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                                break;
                            }
                        }
                    }
                }

                // encode encoding mask.
                else if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                {
                    GenericOptionalFieldListDataType optionalFields = (GenericOptionalFieldListDataType)TypeDefinition;

                    // An optional-field structure needs exactly one slot per field. This is
                    // stricter than the shortfall check above, so surplus slots are rejected too.
                    if (optionalFields.Count != m_values.Length)
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode optional field structure without an entry for each possible value.");
                    }

                    // The mask is written directly as a UInt32 under EncodingMaskField rather than
                    // through EncodeField. Slot 0 must therefore convert to a uint.
                    uint mask = m_values[0].ToUInt32();
                    encoder.WriteUInt32(optionalFields.EncodingMaskField, mask);

                    // The loop starts at 1 because slot 0 is the mask itself.
                    for (int ii = 1; ii < TypeDefinition.Count; ii++)
                    {
                        // IsFieldEncoded decides from the field name and the mask whether the
                        // field is present. Absent fields write nothing, so their slot contents
                        // are ignored.
                        if (!optionalFields.IsFieldEncoded(TypeDefinition[ii].Name, mask))
                        {
                            continue;
                        }

                        EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                    }
                }

                // encode the fields.
                else
                {
                    // A plain structure writes every field in definition order, slot 0 included,
                    // with no presence or switch logic.
                    for (int ii = 0; ii < TypeDefinition.Count; ii++)
                    {
                        EncodeField(encoder, TypeDefinition[ii], ref m_values[ii]);
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is logged with the type name and rethrown with a bare throw, which
                // keeps the original exception and stack for the caller.
                TraceBase<TraceStackModuleInfo>.Warning(e, "Error encoding Type:{0}.", TypeDefinition.Name);
                throw;
            }
        }

        /// <inheritdoc/>
        public override void Decode(IDecoder decoder)
        {
            // Base decoding runs first, so it consumes its data before the fields, matching the
            // order that Encode writes.
            base.Decode(decoder);

            // check for type definition.
            if (TypeDefinition == null)
            {
                return;
            }

            // allocate value array.
            m_values = new Variant[TypeDefinition.Count];

            // decode switch field.
            if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
            {
                GenericUnionDataType unionDefinition = (GenericUnionDataType)TypeDefinition;
                // The switch field must be read first because its value decides which single field
                // follows in the stream.
                DecodeField(decoder, TypeDefinition[0], ref m_values[0]);

                // check that field is valid.
                if (unionDefinition.SwitchTable.TryGetValue(m_values[0].ToUInt32(), out string fieldName))
                {
                    for (int ii = 0; ii < TypeDefinition.Count; ii++)
                    {
                        if (fieldName == TypeDefinition[ii].Name)
                        {
                            DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                            break;
                        }
                    }
                }
            }

            // decode encoding mask.
            else if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
            {
                GenericOptionalFieldListDataType optionalFields = (GenericOptionalFieldListDataType)TypeDefinition;

                // The mask is read under the same EncodingMaskField name that Encode uses. It is
                // stored as a uint Variant so that EncodingMask and a later Encode can read it
                // back.
                uint mask = decoder.ReadUInt32(optionalFields.EncodingMaskField);
                m_values[0] = (Variant)mask;

                // The loop starts at 1 to skip the mask slot. Each field is read only when its
                // mask bit says it was written, which keeps reader and writer aligned.
                for (int ii = 1; ii < TypeDefinition.Count; ii++)
                {
                    if (!optionalFields.IsFieldEncoded(TypeDefinition[ii].Name, mask))
                    {
                        continue;
                    }

                    DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                }
            }

            // decode the fields.
            else
            {
                // Plain structures read every field in definition order, mirroring the final
                // branch of Encode.
                for (int ii = 0; ii < TypeDefinition.Count; ii++)
                {
                    DecodeField(decoder, TypeDefinition[ii], ref m_values[ii]);
                }
            }
        }

        /// <inheritdoc/>
        public override bool IsEqual(IEncodeable encodeable)
        {
            // Only another GenericEncodeableObject can compare equal. Any other IEncodeable, or
            // null, gives false.
            GenericEncodeableObject value = encodeable as GenericEncodeableObject;

            if (value == null)
            {
                return false;
            }

            // Two objects with no values count as equal whatever their type definitions. For
            // example, a null array and a zero-length array match.
            if (m_values == null || m_values.Length == 0)
            {
                return value.m_values == null || value.m_values.Length == 0;
            }

            // Arrays of different lengths can never be equal. This also guards the index-by-index
            // comparisons below.
            if (value.m_values == null || m_values.Length != value.m_values.Length)
            {
                return false;
            }

            // When either definition is missing or the names differ, the definitions are compared
            // with != as a fallback. Two null definitions therefore pass on to the field
            // comparison.
            if (TypeDefinition == null || value.TypeDefinition == null || TypeDefinition.Name != value.TypeDefinition.Name)
            {
                if (TypeDefinition != value.TypeDefinition)
                {
                    return false;
                }
            }

            // check fields for a union.
            if (TypeDefinition is GenericUnionDataType union)
            {
                // The switch values must match first, because the switch decides which other slot
                // is meaningful.
                if (!TypeUtils.IsEqual(m_values[0], value.m_values[0]))
                {
                    return false;
                }

                // The switch value is read as a long so it can be compared with each field's uint
                // switch value after widening.
                long switchValue = m_values[0].ToInt64();

                for (int ii = 1; ii < m_values.Length; ii++)
                {
                    // check if field is required.
                    uint fieldSwitchValue = 0;

                    // A field bound to a different switch value is skipped. For example, with
                    // switch 2, a field mapped to 1 is ignored and a field mapped to 2 is
                    // compared. Fields with no switch value are always compared.
                    if (union.TryGetSwitchValue(union[ii].Name, out fieldSwitchValue) && (long)fieldSwitchValue != switchValue)
                    {
                        continue;
                    }

                    if (!TypeUtils.IsEqual(m_values[ii], value.m_values[ii]))
                    {
                        return false;
                    }
                }

                return true;
            }

            // check fields for optional fields.
            if (TypeDefinition is GenericOptionalFieldListDataType optionalFields)
            {
                // Equal masks are required first. After that, slots of absent fields are ignored,
                // so leftover values in fields whose bit is clear do not affect the result.
                if (!TypeUtils.IsEqual(m_values[0], value.m_values[0]))
                {
                    return false;
                }

                // The mask is read as a long here, while Encode reads it with ToUInt32; both come
                // from the same slot 0.
                long mask = m_values[0].ToInt64();

                for (int ii = 1; ii < m_values.Length; ii++)
                {
                    if (!optionalFields.IsFieldEncoded(optionalFields[ii].Name, mask))
                    {
                        continue;
                    }

                    if (!TypeUtils.IsEqual(m_values[ii], value.m_values[ii]))
                    {
                        return false;
                    }
                }

                return true;
            }

            // check simple types.
            for (int ii = 0; ii < m_values.Length; ii++)
            {
                // strict comparison - cannot use == because values can be arrays.
                if (!TypeUtils.IsEqual(m_values[ii], value.m_values[ii]))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the type of object being stored.
        /// </summary>
        public GenericStructureDataType TypeDefinition => m_typeDefinition;

        /// <summary>
        /// Sets the type of object being stored.
        /// </summary>
        /// <param name="dataType">The data type.</param>
        public void SetType(GenericStructureDataType dataType)
        {
            // The type is replaced and the old values are discarded before anything else. Changing
            // the type never keeps values from the previous layout.
            m_typeDefinition = dataType;
            m_values = null;

            if (m_typeDefinition != null)
            {
                // Only these three type classes get a value array sized to the field count. Any
                // other class leaves m_values null, which the indexers then treat as having no
                // fields.
                switch (m_typeDefinition.TypeClass)
                {
                    case GenericDataTypeClass.Structured: m_values = new Variant[m_typeDefinition.Count]; break;
                    case GenericDataTypeClass.Union: m_values = new Variant[m_typeDefinition.Count]; break;
                    case GenericDataTypeClass.OptionalField: m_values = new Variant[m_typeDefinition.Count]; break;
                }

                // For a plain structure, each field gets its default value. AddFieldDefaultValue
                // fills only scalar fields, so array fields keep the default element.
                if (m_typeDefinition.TypeClass == GenericDataTypeClass.Structured)
                {
                    for (int ii = 0; ii < m_values.Length; ii++)
                    {
                        GenericStructureDataTypeField field = m_typeDefinition[ii];
                        AddFieldDefaultValue(field, ii);
                    }
                }
                else if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                {
                    GenericOptionalFieldListDataType optionalFields = dataType as GenericOptionalFieldListDataType;
                    // A starting mask of 0 marks every optional field as absent. Only fields the
                    // definition marks as required get defaults in the loop below.
                    m_values[0] = new Variant(0u);

                    for (int ii = 1; ii < m_values.Length; ii++)
                    {
                        GenericStructureDataTypeField field = m_typeDefinition[ii];

                        // optional fields only add default values if not optional.
                        if (!optionalFields.IsFieldOptional(field.Name))
                        {
                            AddFieldDefaultValue(field, ii);
                        }
                    }
                }
                else if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                {
                    // A new union starts with switch value 0 in slot 0, and every other slot is
                    // left at the default element.
                    m_values[0] = new Variant(0u);
                }
            }
        }

        /// <summary>
        /// Returns the value of the field.
        /// </summary>
        /// <param name="name">The name of the field.</param>
        /// <param name="value">The value.</param>
        public bool TryGetFieldValue(string name, out Variant value)
        {
            // The out value is Variant.Null whenever the method returns false.
            value = Variant.Null;

            if (TypeDefinition != null)
            {
                // Names are matched against TypeDefinition.Fields, whose index is assumed to line
                // up with the value slot of the same index. The first match wins.
                for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                {
                    if (TypeDefinition.Fields[ii] == name)
                    {
                        if (m_values == null || m_values.Length <= ii)
                        {
                            // A name found in the definition but with no slot in the array ends
                            // the search, and the method returns false instead of throwing.
                            break;
                        }

                        value = m_values[ii];
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets/sets the switch field if the structure is a union.
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown if the structure is not a union.</exception>
        public uint SwitchValue
        {
            get
            {
                // Reading the switch of anything but a union, or of an untyped object, throws
                // NotSupportedException.
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.Union)
                {
                    throw new NotSupportedException("Only Unions have switch fields.");
                }

                // An empty value array reports switch value 0.
                if (m_values.Length == 0)
                {
                    return 0;
                }

                return m_values[0].ToUInt32();
            }
            set
            {
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.Union)
                {
                    throw new NotSupportedException("Only Unions have switch fields.");
                }

                // The setter stores any uint without checking SwitchTable. An unmapped value makes
                // Encode write only the switch field.
                m_values[0] = (Variant)value;
            }
        }

        /// <summary>
        /// Gets/sets the encoding mask field for a structure with optional fields.
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown if the structure does not have optional fields.</exception>
        public uint EncodingMask
        {
            get
            {
                // Only optional-field structures have a mask. Any other type, or no type, throws
                // NotSupportedException.
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.OptionalField)
                {
                    throw new NotSupportedException("Only structures with Optional Fields have encoding masks.");
                }

                if (m_values.Length == 0)
                {
                    return 0;
                }

                // Bits in this mask decide, through IsFieldEncoded, which fields Encode writes and
                // Decode expects.
                return m_values[0].ToUInt32();
            }
            set
            {
                if (TypeDefinition == null || TypeDefinition.TypeClass != GenericDataTypeClass.OptionalField)
                {
                    throw new NotSupportedException("Only structures with Optional Fields have encoding masks.");
                }

                // The setter replaces the whole mask and leaves field values unchanged. Clearing a
                // bit hides that field from Encode and IsEqual even though its value stays in
                // place.
                m_values[0] = (Variant)value;
            }
        }

        /// <summary>
        /// Gets or sets the named field.
        /// </summary>
        public Variant this[string name]
        {
            // The getter finds the field by name in Fields and returns the slot with the same
            // index.
            get
            {
                if (TypeDefinition != null)
                {
                    for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                    {
                        if (TypeDefinition.Fields[ii] == name)
                        {
                            if (m_values == null || m_values.Length <= ii)
                            {
                                break;
                            }

                            return m_values[ii];
                        }
                    }
                }

                // KeyNotFoundException covers both an unknown name and a known name whose slot is
                // missing from the value array.
                throw new KeyNotFoundException();
            }

            set
            {
                if (TypeDefinition != null)
                {
                    for (int ii = 0; ii < TypeDefinition.Fields.Count; ii++)
                    {
                        if (TypeDefinition.Fields[ii] == name)
                        {
                            // Assigning to slot 0 by name bypasses the type check for unions and
                            // optional-field structures. The value is converted with ToUInt32 and
                            // stored as the switch or mask.
                            if (ii == 0 && m_values != null && m_values.Length != 0)
                            {
                                if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                                {
                                    m_values[0] = (Variant)value.ToUInt32();
                                    return;
                                }

                                if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                                {
                                    m_values[0] = (Variant)value.ToUInt32();
                                    return;
                                }
                            }

                            // Every other field must pass CheckDataType against its description
                            // and value rank. A mismatch throws InvalidCastException and leaves
                            // the stored value unchanged.
                            if (!CheckDataType(m_typeDefinition[ii].TypeDescription, m_typeDefinition[ii].ValueRank, ref value))
                            {
                                throw new InvalidCastException("The value is not the correct type for the field.");
                            }

                            // If the array has no slot for this index, the value is not stored and
                            // the setter still returns normally.
                            if (m_values != null && m_values.Length > ii)
                            {
                                m_values[ii] = value;

                                // check if the value is for a optional field.
                                if (TypeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                                {
                                    GenericOptionalFieldListDataType typeDefinition = TypeDefinition as GenericOptionalFieldListDataType;

                                    // Storing an optional field turns on its mask bit so that
                                    // Encode writes it. The bit is never cleared here, even when
                                    // the value assigned is null.
                                    if (typeDefinition.IsFieldOptional(name))
                                    {
                                        uint mask = m_values[0].ToUInt32();

                                        uint bit = 1;
                                        // EncodingMaskIndex gives the bit position. For example,
                                        // index 2 shifts 1 to 4, so a mask of 1 becomes 5 after
                                        // the OR.
                                        bit <<= typeDefinition.EncodingMaskIndex[name];

                                        mask |= bit;
                                        m_values[0] = (Variant)mask;
                                    }
                                }
                                else if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                                {
                                    GenericUnionDataType typeDefinition = TypeDefinition as GenericUnionDataType;
                                    // Assigning a union member makes it the selected one. Its
                                    // switch value from the definition replaces slot 0, while
                                    // values in other member slots are kept.
                                    typeDefinition.TryGetSwitchValue(name, out uint switchValue);
                                    m_values[0] = new Variant(switchValue);
                                }
                            }

                            return;
                        }
                    }
                }

                throw new KeyNotFoundException();
            }
        }

        /// <summary>
        /// Gets or sets the value at the specified position.
        /// </summary>
        public Variant this[int ii]
        {
            get
            {
                // Access by position reads the slot directly, without looking at the type
                // definition. An index past the array's end throws KeyNotFoundException.
                if (m_values != null && m_values.Length > ii)
                {
                    return m_values[ii];
                }

                throw new KeyNotFoundException();
            }

            set
            {
                if (m_values != null && m_values.Length > ii)
                {
                    // The setter also requires a type definition that covers the index, so an
                    // untyped object rejects every assignment.
                    if (m_typeDefinition != null && m_typeDefinition.Count > ii)
                    {
                        // Slot 0 of an optional-field structure or a union takes the converted
                        // number directly as mask or switch, bypassing CheckDataType.
                        if (ii == 0)
                        {
                            if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                            {
                                m_values[0] = (Variant)value.ToInt64();
                                return;
                            }

                            if (m_typeDefinition.TypeClass == GenericDataTypeClass.Union)
                            {
                                m_values[0] = (Variant)value.ToUInt32();
                                return;
                            }
                        }

                        // Other slots must match the field's description and rank, checked the
                        // same way as in the name indexer.
                        if (!CheckDataType(m_typeDefinition[ii].TypeDescription, m_typeDefinition[ii].ValueRank, ref value))
                        {
                            throw new InvalidCastException("The value is not the correct type for the field.");
                        }

                        m_values[ii] = value;

                        // check if the value is for a optional field.
                        if (m_typeDefinition.TypeClass == GenericDataTypeClass.OptionalField)
                        {
                            GenericOptionalFieldListDataType typeDefinition = TypeDefinition as GenericOptionalFieldListDataType;

                            // The optional field's name is looked up from its position so that the
                            // mask bit can be found. Setting index 3 of a field whose mask index
                            // is 0 turns mask 0 into 1.
                            if (typeDefinition.IsFieldOptional(typeDefinition[ii].Name))
                            {
                                uint mask = m_values[0].ToUInt32();

                                uint bit = 1;
                                bit <<= typeDefinition.EncodingMaskIndex[typeDefinition[ii].Name];

                                mask |= bit;
                                m_values[0] = (Variant)mask;
                            }
                        }
                        else if (TypeDefinition.TypeClass == GenericDataTypeClass.Union)
                        {
                            // Assigning a union member by position selects it by writing that
                            // field's switch value into slot 0.
                            GenericUnionDataType typeDefinition = TypeDefinition as GenericUnionDataType;
                            GenericStructureDataTypeField field = TypeDefinition[ii];
                            typeDefinition.TryGetSwitchValue(field.Name, out uint switchValue);
                            m_values[0] = new Variant(switchValue);
                        }

                        return;
                    }
                }

                // Reached when the index is outside the array or the definition, or when no
                // definition is set.
                throw new KeyNotFoundException();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Decides whether a Variant fits a field of the given description and value rank. A
        /// negative rank means a scalar, and a rank of 0 or more means an array. The value is not
        /// converted, only inspected.
        /// </summary>
        private bool CheckDataType(GenericDataType type, int valueRank, ref Variant value)
        {
            if (type.TypeClass == GenericDataTypeClass.Simple)
            {
                GenericSimpleDataType st = (GenericSimpleDataType)type;

                // A field typed as Variant accepts any value, scalar or array.
                if (st.BuiltInType == BuiltInType.Variant)
                {
                    return true;
                }

                // need to check special case of 1 dimensional byte array versus bytestring.
                if (value.DataType == BuiltInType.ByteString && value.ValueRank == ValueRanks.Scalar)
                {
                    if (st.BuiltInType == BuiltInType.Byte && valueRank == 1)
                    {
                        return true;
                    }
                }

                // Any other simple value must carry exactly the field's built-in type, with no
                // widening. For example, an Int16 value does not fit an Int32 field.
                if (value.DataType != st.BuiltInType)
                {
                    return false;
                }

                // check array value.
                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            if (type.TypeClass == GenericDataTypeClass.Enumerated)
            {
                // Enumerated fields hold their values as Int32, scalar or array.
                if (value.DataType != BuiltInType.Int32)
                {
                    return false;
                }

                // check array value.
                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            if (type.TypeClass == GenericDataTypeClass.OptionSet)
            {
                GenericOptionSetDataType st = type as GenericOptionSetDataType;

                // The option set's bit length selects the required unsigned type: Byte, UInt16,
                // UInt32 or UInt64. Any other length skips the type test and checks only the
                // shape.
                switch (st.LengthInBits)
                {
                    case 8: { if (value.DataType != BuiltInType.Byte) { return false; } break; }
                    case 16: { if (value.DataType != BuiltInType.UInt16) { return false; } break; }
                    case 32: { if (value.DataType != BuiltInType.UInt32) { return false; } break; }
                    case 64: { if (value.DataType != BuiltInType.UInt64) { return false; } break; }
                }

                // check array value.
                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            if (type.TypeClass == GenericDataTypeClass.Structured || type.TypeClass == GenericDataTypeClass.Union || type.TypeClass == GenericDataTypeClass.OptionalField)
            {
                // Nested structures, unions and optional-field types must arrive wrapped in an
                // ExtensionObject. The body inside is checked only when encoding.
                if (value.DataType != BuiltInType.ExtensionObject)
                {
                    return false;
                }

                // check array value.
                if ((value.IsArray && valueRank < 0) || (!value.IsArray && valueRank >= 0))
                {
                    return false;
                }

                return true;
            }

            // Any other type class is rejected outright.
            return false;
        }

        /// <summary>
        /// This is the same ByteString-for-Byte-array allowance as in CheckDataType. EncodeField
        /// uses it to let a scalar ByteString through the rank and type checks for a
        /// one-dimensional Byte array field.
        /// </summary>
        private bool IsByteArrayAsByteString(GenericStructureDataTypeField field, ref Variant value)
        {
            // check if the field is really value of Byte[] and the value a byte string.
            GenericSimpleDataType st = field.TypeDescription as GenericSimpleDataType;
            return st != null && st.BuiltInType == BuiltInType.Byte && field.ValueRank == 1 && value.ValueRank == ValueRanks.Scalar && value.DataType == BuiltInType.ByteString;
        }

        /// <summary>
        /// Writes one field to the encoder under the field's name. The value is passed by ref, so
        /// replacing a null scalar with a default also updates the caller's slot in m_values.
        /// </summary>
        private void EncodeField(IEncoder encoder, GenericStructureDataTypeField field, ref Variant value)
        {
            // check if value is correct dimension.
            if (field.ValueRank < 0 && !value.IsNull && value.IsArray)
            {
                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} is not a scalar.", field.Name);
            }

            if (field.ValueRank >= 0 && !value.IsNull)
            {
                // An array field needs an array value, except for the ByteString case, which is
                // later written as a byte array.
                if (!value.IsArray && !IsByteArrayAsByteString(field, ref value))
                {
                    throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} is not an array.", field.Name);
                }
            }

            // encode the field.
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                    {
                        GenericSimpleDataType td = (GenericSimpleDataType)field.TypeDescription;

                        // check variant type.
                        if (!value.IsNull && value.DataType != td.BuiltInType && td.BuiltInType != BuiltInType.Variant)
                        {
                            if (!IsByteArrayAsByteString(field, ref value))
                            {
                                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an simple type.", field.Name);
                            }
                        }

                        if (field.ValueRank < 0)
                        {
                            // A null scalar is replaced with the default for its built-in type. A
                            // simple scalar field therefore always writes a concrete value, and
                            // the slot keeps that default afterwards.
                            if (value.IsNull)
                            {
                                value = TypeUtils.GetDefaultValue(td.BuiltInType);
                            }

                            // The cast in each case relies on the type check above. A built-in
                            // type not listed in this switch writes nothing for the field.
                            switch (td.BuiltInType)
                            {
                                case BuiltInType.Boolean: { encoder.WriteBoolean(field.Name, (bool)value.Value); break; }
                                case BuiltInType.SByte: { encoder.WriteSByte(field.Name, (sbyte)value.Value); break; }
                                case BuiltInType.Byte: { encoder.WriteByte(field.Name, (byte)value.Value); break; }
                                case BuiltInType.Int16: { encoder.WriteInt16(field.Name, (Int16)value.Value); break; }
                                case BuiltInType.UInt16: { encoder.WriteUInt16(field.Name, (UInt16)value.Value); break; }
                                case BuiltInType.Int32: { encoder.WriteInt32(field.Name, (Int32)value.Value); break; }
                                case BuiltInType.UInt32: { encoder.WriteUInt32(field.Name, (UInt32)value.Value); break; }
                                case BuiltInType.Int64: { encoder.WriteInt64(field.Name, (Int64)value.Value); break; }
                                case BuiltInType.UInt64: { encoder.WriteUInt64(field.Name, (UInt64)value.Value); break; }
                                case BuiltInType.Float: { encoder.WriteFloat(field.Name, (float)value.Value); break; }
                                case BuiltInType.Double: { encoder.WriteDouble(field.Name, (double)value.Value); break; }
                                case BuiltInType.String: { encoder.WriteString(field.Name, (string)value.Value, 0); break; }
                                case BuiltInType.ByteString: { encoder.WriteByteString(field.Name, (byte[])value.Value, 0); break; }
                                case BuiltInType.DateTime: { encoder.WriteDateTime(field.Name, (DateTime)value.Value); break; }
                                case BuiltInType.Guid: { encoder.WriteGuid(field.Name, (Uuid)value.Value); break; }
                                case BuiltInType.NodeId: { encoder.WriteNodeId(field.Name, (NodeId)value.Value); break; }
                                case BuiltInType.ExpandedNodeId: { encoder.WriteExpandedNodeId(field.Name, (ExpandedNodeId)value.Value); break; }
                                case BuiltInType.QualifiedName: { encoder.WriteQualifiedName(field.Name, (QualifiedName)value.Value); break; }
                                case BuiltInType.LocalizedText: { encoder.WriteLocalizedText(field.Name, (LocalizedText)value.Value, 0); break; }
                                case BuiltInType.StatusCode: { encoder.WriteStatusCode(field.Name, (StatusCode)value.Value); break; }
                                case BuiltInType.ExtensionObject: { encoder.WriteExtensionObject(field.Name, (ExtensionObject)value.Value); break; }
                                case BuiltInType.XmlElement: { encoder.WriteXmlElement(field.Name, (XmlString)value.Value); break; }
                                // A Variant field writes the whole Variant, including its own type
                                // information, rather than its unwrapped content.
                                case BuiltInType.Variant: { encoder.WriteVariant(field.Name, value); break; }
                            }
                        }
                        else
                        {
                            // For array fields a null value is not replaced with a default; the
                            // cast of its content is passed straight to the array writer.
                            switch (td.BuiltInType)
                            {
                                case BuiltInType.Boolean: { encoder.WriteBooleanArray(field.Name, (bool[])value.Value, 0); break; }
                                case BuiltInType.SByte: { encoder.WriteSByteArray(field.Name, (sbyte[])value.Value, 0); break; }
                                // This branch also serves the ByteString-for-Byte-array case,
                                // because the scalar ByteString content is a byte[], as the cast
                                // for ByteString scalars shows.
                                case BuiltInType.Byte: { encoder.WriteByteArray(field.Name, (byte[])value.Value, 0); break; }
                                case BuiltInType.Int16: { encoder.WriteInt16Array(field.Name, (Int16[])value.Value, 0); break; }
                                case BuiltInType.UInt16: { encoder.WriteUInt16Array(field.Name, (UInt16[])value.Value, 0); break; }
                                case BuiltInType.Int32: { encoder.WriteInt32Array(field.Name, (Int32[])value.Value, 0); break; }
                                case BuiltInType.UInt32: { encoder.WriteUInt32Array(field.Name, (UInt32[])value.Value, 0); break; }
                                case BuiltInType.Int64: { encoder.WriteInt64Array(field.Name, (Int64[])value.Value, 0); break; }
                                case BuiltInType.UInt64: { encoder.WriteUInt64Array(field.Name, (UInt64[])value.Value, 0); break; }
                                case BuiltInType.Float: { encoder.WriteFloatArray(field.Name, (float[])value.Value, 0); break; }
                                case BuiltInType.Double: { encoder.WriteDoubleArray(field.Name, (double[])value.Value, 0); break; }
                                case BuiltInType.String: { encoder.WriteStringArray(field.Name, (string[])value.Value, 0, 0); break; }
                                case BuiltInType.ByteString: { encoder.WriteByteStringArray(field.Name, (byte[][])value.Value, 0, 0); break; }
                                case BuiltInType.DateTime: { encoder.WriteDateTimeArray(field.Name, (DateTime[])value.Value, 0); break; }
                                case BuiltInType.Guid: { encoder.WriteGuidArray(field.Name, (Uuid[])value.Value, 0); break; }
                                case BuiltInType.NodeId: { encoder.WriteNodeIdArray(field.Name, (NodeId[])value.Value, 0); break; }
                                case BuiltInType.ExpandedNodeId: { encoder.WriteExpandedNodeIdArray(field.Name, (ExpandedNodeId[])value.Value, 0); break; }
                                case BuiltInType.QualifiedName: { encoder.WriteQualifiedNameArray(field.Name, (QualifiedName[])value.Value, 0); break; }
                                case BuiltInType.LocalizedText: { encoder.WriteLocalizedTextArray(field.Name, (LocalizedText[])value.Value, 0, 0); break; }
                                case BuiltInType.StatusCode: { encoder.WriteStatusCodeArray(field.Name, (StatusCode[])value.Value, 0); break; }
                                case BuiltInType.ExtensionObject: { encoder.WriteExtensionObjectArray(field.Name, (ExtensionObject[])value.Value, 0); break; }
                                case BuiltInType.XmlElement: { encoder.WriteXmlElementArray(field.Name, (XmlString[])value.Value, 0); break; }
                                case BuiltInType.Variant: { encoder.WriteVariantArray(field.Name, (Variant[])value.Value, 0); break; }
                            }
                        }

                        break;
                    }

                case GenericDataTypeClass.Enumerated:
                    {
                        // A null enumeration writes 0 for a scalar field, or a null Int32 array
                        // for an array field, and the slot itself stays null.
                        if (value.IsNull)
                        {
                            if (field.ValueRank < 0)
                            {
                                encoder.WriteInt32(field.Name, 0);
                            }
                            else
                            {
                                encoder.WriteInt32Array(field.Name, null, 0);
                            }

                            break;
                        }

                        // Enumerations must be Int32. Any other built-in type fails with
                        // BadEncodingError.
                        if (value.DataType != BuiltInType.Int32)
                        {
                            throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name);
                        }

                        // A negative ArrayLength marks a scalar value. The shape against the
                        // field's rank was already checked at the top.
                        if (value.ArrayLength < 0)
                        {
                            encoder.WriteInt32(field.Name, (Int32)value.Value);
                        }
                        else
                        {
                            encoder.WriteInt32Array(field.Name, (Int32[])value.Value, 0);
                        }

                        break;
                    }

                case GenericDataTypeClass.OptionSet:
                    {
                        GenericOptionSetDataType optionSet = field.TypeDescription as GenericOptionSetDataType;

                        // A null option set writes zero at the set's bit length for a scalar, or a
                        // null array of the matching unsigned type for an array field.
                        if (value.IsNull)
                        {
                            if (field.ValueRank < 0)
                            {
                                switch (optionSet.LengthInBits)
                                {
                                    case 8: { encoder.WriteByte(field.Name, 0); break; }
                                    case 16: { encoder.WriteUInt16(field.Name, 0); break; }
                                    case 32: { encoder.WriteUInt32(field.Name, 0); break; }
                                    case 64: { encoder.WriteUInt64(field.Name, 0); break; }
                                }
                            }
                            else
                            {
                                switch (optionSet.LengthInBits)
                                {
                                    case 8: { encoder.WriteByteArray(field.Name, null, 0); break; }
                                    case 16: { encoder.WriteUInt16Array(field.Name, null, 0); break; }
                                    case 32: { encoder.WriteUInt32Array(field.Name, null, 0); break; }
                                    case 64: { encoder.WriteUInt64Array(field.Name, null, 0); break; }
                                }
                            }

                            break;
                        }

                        // The value's unsigned type must match the option set's bit length, for
                        // example UInt16 for 16 bits. Other lengths skip this check.
                        switch (optionSet.LengthInBits)
                        {
                            case 8: { if (value.DataType != BuiltInType.Byte) { throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); } break; }
                            case 16: { if (value.DataType != BuiltInType.UInt16) { throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); } break; }
                            case 32: { if (value.DataType != BuiltInType.UInt32) { throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); } break; }
                            case 64: { if (value.DataType != BuiltInType.UInt64) { throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to an enumeration.", field.Name); } break; }
                        }

                        // Scalar or array is chosen from the value itself. A length not among 8,
                        // 16, 32 or 64 writes nothing in either branch.
                        if (value.ArrayLength < 0)
                        {
                            switch (optionSet.LengthInBits)
                            {
                                case 8: { encoder.WriteByte(field.Name, (byte)value.Value); break; }
                                case 16: { encoder.WriteUInt16(field.Name, (ushort)value.Value); break; }
                                case 32: { encoder.WriteUInt32(field.Name, (uint)value.Value); break; }
                                case 64: { encoder.WriteUInt64(field.Name, (ulong)value.Value); break; }
                            }
                        }
                        else
                        {
                            switch (optionSet.LengthInBits)
                            {
                                case 8: { encoder.WriteByteArray(field.Name, (byte[])value.Value, 0); break; }
                                case 16: { encoder.WriteUInt16Array(field.Name, (ushort[])value.Value, 0); break; }
                                case 32: { encoder.WriteUInt32Array(field.Name, (uint[])value.Value, 0); break; }
                                case 64: { encoder.WriteUInt64Array(field.Name, (ulong[])value.Value, 0); break; }
                            }
                        }

                        break;
                    }

                case GenericDataTypeClass.Structured:
                case GenericDataTypeClass.Union:
                case GenericDataTypeClass.OptionalField:
                    {
                        // The field's own description is passed on with the nested value so that
                        // the encoder can lay out the inner fields.
                        GenericStructureDataType td = (GenericStructureDataType)field.TypeDescription;

                        if (value.IsNull)
                        {
                            if (field.ValueRank < 0)
                            {
                                // A null nested value is handed to the encoder with a null body,
                                // together with its type description.
                                encoder.WriteGenericEncodeable(field.Name, null, td);
                            }
                            else
                            {
                                encoder.WriteGenericEncodeableArray(field.Name, null, td, 0);
                            }

                            break;
                        }

                        // A non-null nested value must be an ExtensionObject, the same wrapping
                        // CheckDataType requires.
                        if (value.DataType != BuiltInType.ExtensionObject)
                        {
                            throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                        }

                        if (value.ArrayLength < 0)
                        {
                            ExtensionObject extension = (ExtensionObject)value.Value;

                            // The extension must hold a decoded object whose body is a
                            // GenericEncodeableObject. Extensions holding binary or XML bodies are
                            // refused.
                            if (extension.Encoding != ExtensionObjectEncoding.EncodeableObject || !(extension.Body is GenericEncodeableObject))
                            {
                                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                            }

                            encoder.WriteGenericEncodeable(field.Name, (GenericEncodeableObject)extension.Body, td);
                        }
                        else
                        {
                            // Arrays of nested values are read out as a GenericEncodeableObject
                            // array, with null as the fallback. A null result means the content
                            // was not such an array and fails with BadEncodingError.
                            IList<GenericEncodeableObject> values = value.GetValue<GenericEncodeableObject[]>(null);

                            if (values == null)
                            {
                                throw new StatusException(StatusCodes.BadEncodingError, "The value for field {0} cannot be converted to a structure.", field.Name);
                            }

                            encoder.WriteGenericEncodeableArray(field.Name, values, td, 0);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Reads one field into the ref slot. Unlike EncodeField, no shape or type checks run,
        /// because the field's description and rank alone choose what is read.
        /// </summary>
        private void DecodeField(IDecoder decoder, GenericStructureDataTypeField field, ref Variant value)
        {
            // decode the field.
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                    {
                        GenericSimpleDataType td = (GenericSimpleDataType)field.TypeDescription;

                        // A negative rank reads a scalar, and any other rank reads an array of the
                        // same built-in type.
                        if (field.ValueRank < 0)
                        {
                            switch (td.BuiltInType)
                            {
                                case BuiltInType.Boolean: { value = (Variant)decoder.ReadBoolean(field.Name); break; }
                                case BuiltInType.SByte: { value = (Variant)decoder.ReadSByte(field.Name); break; }
                                case BuiltInType.Byte: { value = (Variant)decoder.ReadByte(field.Name); break; }
                                case BuiltInType.Int16: { value = (Variant)decoder.ReadInt16(field.Name); break; }
                                case BuiltInType.UInt16: { value = (Variant)decoder.ReadUInt16(field.Name); break; }
                                case BuiltInType.Int32: { value = (Variant)decoder.ReadInt32(field.Name); break; }
                                case BuiltInType.UInt32: { value = (Variant)decoder.ReadUInt32(field.Name); break; }
                                case BuiltInType.Int64: { value = (Variant)decoder.ReadInt64(field.Name); break; }
                                case BuiltInType.UInt64: { value = (Variant)decoder.ReadUInt64(field.Name); break; }
                                case BuiltInType.Float: { value = (Variant)decoder.ReadFloat(field.Name); break; }
                                case BuiltInType.Double: { value = (Variant)decoder.ReadDouble(field.Name); break; }
                                case BuiltInType.String: { value = (Variant)decoder.ReadString(field.Name, 0); break; }
                                case BuiltInType.ByteString: { value = (Variant)decoder.ReadByteString(field.Name, 0); break; }
                                case BuiltInType.DateTime: { value = (Variant)decoder.ReadDateTime(field.Name); break; }
                                case BuiltInType.Guid: { value = (Variant)decoder.ReadGuid(field.Name); break; }
                                case BuiltInType.NodeId: { value = (Variant)decoder.ReadNodeId(field.Name); break; }
                                case BuiltInType.ExpandedNodeId: { value = (Variant)decoder.ReadExpandedNodeId(field.Name); break; }
                                case BuiltInType.QualifiedName: { value = (Variant)decoder.ReadQualifiedName(field.Name); break; }
                                case BuiltInType.LocalizedText: { value = (Variant)decoder.ReadLocalizedText(field.Name, 0); break; }
                                case BuiltInType.StatusCode: { value = (Variant)decoder.ReadStatusCode(field.Name); break; }
                                case BuiltInType.ExtensionObject: { value = (Variant)decoder.ReadExtensionObject(field.Name); break; }
                                case BuiltInType.XmlElement: { value = (Variant)decoder.ReadXmlElement(field.Name); break; }
                                // A Variant field takes the decoded Variant as is, matching how
                                // Encode writes it whole.
                                case BuiltInType.Variant: { value = decoder.ReadVariant(field.Name); break; }
                            }
                        }
                        else
                        {
                            switch (td.BuiltInType)
                            {
                                case BuiltInType.Boolean: { value = new Variant(decoder.ReadBooleanArray(field.Name, 0)); break; }
                                case BuiltInType.SByte: { value = new Variant(decoder.ReadSByteArray(field.Name, 0)); break; }
                                // Byte arrays are wrapped with Variant.FromByteArray rather than
                                // the array constructor used for the other types.
                                case BuiltInType.Byte: { value = Variant.FromByteArray(decoder.ReadByteArray(field.Name, 0)); break; }
                                case BuiltInType.Int16: { value = new Variant(decoder.ReadInt16Array(field.Name, 0)); break; }
                                case BuiltInType.UInt16: { value = new Variant(decoder.ReadUInt16Array(field.Name, 0)); break; }
                                case BuiltInType.Int32: { value = new Variant(decoder.ReadInt32Array(field.Name, 0)); break; }
                                case BuiltInType.UInt32: { value = new Variant(decoder.ReadUInt32Array(field.Name, 0)); break; }
                                case BuiltInType.Int64: { value = new Variant(decoder.ReadInt64Array(field.Name, 0)); break; }
                                case BuiltInType.UInt64: { value = new Variant(decoder.ReadUInt64Array(field.Name, 0)); break; }
                                case BuiltInType.Float: { value = new Variant(decoder.ReadFloatArray(field.Name, 0)); break; }
                                case BuiltInType.Double: { value = new Variant(decoder.ReadDoubleArray(field.Name, 0)); break; }
                                case BuiltInType.String: { value = new Variant(decoder.ReadStringArray(field.Name, 0, 0)); break; }
                                case BuiltInType.ByteString: { value = new Variant(decoder.ReadByteStringArray(field.Name, 0, 0)); break; }
                                case BuiltInType.DateTime: { value = new Variant(decoder.ReadDateTimeArray(field.Name, 0)); break; }
                                case BuiltInType.Guid: { value = new Variant(decoder.ReadGuidArray(field.Name, 0)); break; }
                                case BuiltInType.NodeId: { value = new Variant(decoder.ReadNodeIdArray(field.Name, 0)); break; }
                                case BuiltInType.ExpandedNodeId: { value = new Variant(decoder.ReadExpandedNodeIdArray(field.Name, 0)); break; }
                                case BuiltInType.QualifiedName: { value = new Variant(decoder.ReadQualifiedNameArray(field.Name, 0)); break; }
                                case BuiltInType.LocalizedText: { value = new Variant(decoder.ReadLocalizedTextArray(field.Name, 0, 0)); break; }
                                case BuiltInType.StatusCode: { value = new Variant(decoder.ReadStatusCodeArray(field.Name, 0)); break; }
                                case BuiltInType.ExtensionObject: { value = new Variant(decoder.ReadExtensionObjectArray(field.Name, 0)); break; }
                                case BuiltInType.XmlElement: { value = new Variant(decoder.ReadXmlElementArray(field.Name, 0)); break; }
                                case BuiltInType.Variant: { value = new Variant(decoder.ReadVariantArray(field.Name, 0)); break; }
                            }
                        }

                        break;
                    }

                case GenericDataTypeClass.Enumerated:
                    {
                        // Enumerations arrive as Int32 scalars or arrays, the form that
                        // CheckDataType and EncodeField expect.
                        if (field.ValueRank < 0)
                        {
                            value = (Variant)decoder.ReadInt32(field.Name);
                        }
                        else
                        {
                            value = new Variant(decoder.ReadInt32Array(field.Name, 0));
                        }

                        break;
                    }

                case GenericDataTypeClass.OptionSet:
                    {
                        GenericOptionSetDataType optionSet = field.TypeDescription as GenericOptionSetDataType;

                        if (field.ValueRank < 0)
                        {
                            // The bit length selects the unsigned reader. Any other length reads
                            // nothing and leaves the slot as it was, which after Decode's fresh
                            // allocation is the default element.
                            switch (optionSet.LengthInBits)
                            {
                                case 8: { value = (Variant)decoder.ReadByte(field.Name); break; }
                                case 16: { value = (Variant)decoder.ReadUInt16(field.Name); break; }
                                case 32: { value = (Variant)decoder.ReadUInt32(field.Name); break; }
                                case 64: { value = (Variant)decoder.ReadUInt64(field.Name); break; }
                            }
                        }
                        else
                        {
                            switch (optionSet.LengthInBits)
                            {
                                case 8: { value = Variant.FromByteArray(decoder.ReadByteArray(field.Name, 0)); break; }
                                case 16: { value = new Variant(decoder.ReadUInt16Array(field.Name, 0)); break; }
                                case 32: { value = new Variant(decoder.ReadUInt32Array(field.Name, 0)); break; }
                                case 64: { value = new Variant(decoder.ReadUInt64Array(field.Name, 0)); break; }
                            }
                        }

                        break;
                    }

                case GenericDataTypeClass.Structured:
                case GenericDataTypeClass.Union:
                case GenericDataTypeClass.OptionalField:
                    {
                        // Nested values are read with the field's own structure description, so
                        // each inner object comes back typed and can be encoded again.
                        if (field.ValueRank < 0)
                        {
                            value = new Variant(decoder.ReadGenericEncodeable(field.Name, (GenericStructureDataType)field.TypeDescription));
                        }
                        else
                        {
                            Array values = decoder.ReadGenericEncodeableArray(field.Name, (GenericStructureDataType)field.TypeDescription, 0);
                            // The array returned by the decoder is cast to IEncodeable[] before
                            // being wrapped in a Variant.
                            value = new Variant((IEncodeable[])values);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Fills one slot with a default used by SetType. Only scalar fields of simple, enumerated
        /// or plain structured types get one. Array fields, option sets and nested unions or
        /// optional-field types keep the default element.
        /// </summary>
        private void AddFieldDefaultValue(GenericStructureDataTypeField field, int index)
        {
            switch (field.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                    {
                        GenericSimpleDataType td = (GenericSimpleDataType)field.TypeDescription;

                        if (field.ValueRank < 0)
                        {
                            // The default comes from TypeUtils.GetDefaultValue for the field's
                            // built-in type.
                            m_values[index] = TypeUtils.GetDefaultValue(td.BuiltInType);
                        }

                        break;
                    }

                case GenericDataTypeClass.Enumerated:
                    {
                        if (field.ValueRank < 0)
                        {
                            // An enumeration defaults to the Int32 value 0, which keeps it in the
                            // Int32 form that CheckDataType requires.
                            m_values[index] = new Variant(0);
                        }

                        break;
                    }

                case GenericDataTypeClass.Structured:
                    {
                        GenericStructureDataType td = (GenericStructureDataType)field.TypeDescription;

                        if (field.ValueRank < 0)
                        {
                            // A nested structure gets a new typed object. Its constructor runs
                            // SetType, which fills the inner defaults in turn, so a fresh object
                            // holds a complete tree of scalar defaults.
                            GenericEncodeableObject encodeable = new GenericEncodeableObject(td);
                            m_values[index] = new Variant(encodeable);
                        }

                        break;
                    }
            }
        }
        #endregion

        #region Overridden Methods
        /// <inheritdoc/>
        public override string ToString()
        {
            // The format and provider arguments are not used by the formatting below, so both
            // overloads give the same text.
            return this.ToString(null, null);
        }

        /// <inheritdoc/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // An untyped object prints as (unknown) instead of an empty field list.
            if (m_typeDefinition == null)
            {
                return "(unknown)";
            }

            StringBuilder buffer = new StringBuilder();

            // Output has the form {Name=value|Name=value}. For example, a structure with an Int32
            // field A holding 1 and an enumeration field B holding a named value prints as
            // {A=1|B=...}, with the enumeration's name in place of the dots.
            buffer.Append("{");

            for (int ii = 0; ii < m_typeDefinition.Count; ii++)
            {
                if (ii > 0)
                {
                    buffer.Append("|");
                }

                buffer.Append(m_typeDefinition[ii].Name);
                buffer.Append("=");

                // A field with no slot still shows its name and equals sign, with nothing after
                // it.
                if (m_values != null && m_values.Length > ii)
                {
                    // Int32 values in enumerated fields are shown by name when the enumeration
                    // defines one. All other values use the Variant's own text.
                    if (m_values[ii].DataType == BuiltInType.Int32 && m_typeDefinition[ii].TypeDescription.TypeClass == GenericDataTypeClass.Enumerated)
                    {
                        GenericEnumeratedDataType enumType = (GenericEnumeratedDataType)m_typeDefinition[ii].TypeDescription;

                        // An enumeration array prints as a nested {a|b} list, with a name for each
                        // known value and the number for any value the enumeration does not
                        // define.
                        if (m_typeDefinition[ii].ValueRank >= 0 && m_values[ii].IsArray)
                        {
                            int[] flags = (int[])m_values[ii].Value;
                            buffer.Append("{");

                            for (int jj = 0; jj < flags.Length; jj++)
                            {
                                if (jj > 0)
                                {
                                    buffer.Append("|");
                                }

                                string name = null;

                                if (enumType.TryGetValue(flags[jj], out name))
                                {
                                    buffer.Append(name);
                                }
                                else
                                {
                                    buffer.Append(flags[jj]);
                                }
                            }

                            buffer.Append("}");
                        }
                        else
                        {
                            string name = null;

                            if (enumType.TryGetValue((int)m_values[ii].Value, out name))
                            {
                                buffer.Append(name);
                            }
                            else
                            {
                                // A scalar enumeration value without a name falls back to the
                                // Variant's own text.
                                buffer.Append(m_values[ii]);
                            }
                        }
                    }
                    else
                    {
                        buffer.Append(m_values[ii]);
                    }
                }
            }

            buffer.Append("}");

            return buffer.ToString();
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// This description defines the field order, names, types and ranks that every member of
        /// the class follows. Null means the object is untyped.
        /// </summary>
        private GenericStructureDataType m_typeDefinition;
        /// <summary>
        /// One slot per field, indexed like the type definition. For unions slot 0 holds the switch
        /// value, and for optional-field structures it holds the encoding mask.
        /// </summary>
        private Variant[] m_values;
        #endregion
    }
    #endregion
}
