/*
 * Binds properties of plain objects to browse paths by reflection, then reads and writes values
 * through those bindings. GetModelHandle starts from an instance whose class carries
 * UaTypeDefinitionAttribute. UpdateBrowsePaths turns each property marked with
 * UaInstanceDeclarationAttribute into a ModelMapping and recurses into type-defined property
 * types. A mapping holds either a PropertyDescriptor or a Delegate array in MappingData, and
 * GetValue and SetValue branch on which one it is. Write outcomes stay in the mapping's
 * StatusCode, which later reads consult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace NormeTra.UaBase
{
    public class ModelMapper : IModelMapper
    {
        ModelHandle IModelMapper.GetModelHandle(StringTable namespaceUris, object instance)
        {
            return GetModelHandle(namespaceUris, instance);
        }

        DataValue IModelMapper.GetValue(IMapperContext context, ModelMapping mapping)
        {
            return GetValue(context, mapping);
        }

        bool IModelMapper.SetValue(IMapperContext context, ModelMapping mapping, DataValue value)
        {
            return SetValue(context, mapping, value);
        }


        /// <summary>
        /// Checks run in order. A null mapping gives BadNoData. A missing CurrentRead bit gives
        /// BadNotReadable. A bad StatusCode left on the mapping, such as BadTypeMismatch from a
        /// failed SetValue, is returned without touching the instance.
        /// </summary>
        public static DataValue GetValue(IMapperContext context, ModelMapping mapping)
        {
            if (mapping == null)
            {
                return new DataValue(StatusCodes.BadNoData);
            }

            if ((mapping.AccessLevel & AccessLevels.CurrentRead) == 0)
            {
                return new DataValue(StatusCodes.BadNotReadable);
            }

            if (StatusCode.IsBad(mapping.StatusCode))
            {
                return new DataValue(mapping.StatusCode);
            }

            // UpdateBrowsePaths stores a PropertyDescriptor here; a Delegate array instead carries
            // a getter at index 0 and a setter at index 1.
            PropertyDescriptor property = mapping.MappingData as PropertyDescriptor;

            if (property != null)
            {
                object value = property.GetValue(mapping.Instance);

                DataValue result = null;

                if (StatusCode.IsBad(mapping.StatusCode))
                {
                    result = new DataValue(mapping.StatusCode);
                }

                else
                {
                    // If the mapping has no declared type, or only Null or Variant, the type comes
                    // from the value just read, so an object-typed property reports whatever it
                    // currently holds.
                    TypeInfo typeInfo = mapping.DataType;

                    if (typeInfo == null || typeInfo.BuiltInType == BuiltInType.Null ||
                        typeInfo.BuiltInType == BuiltInType.Variant)
                    {
                        typeInfo = TypeInfo.Construct(value);
                    }

                    value = TypeUtils.Clone(value);

                    result = new DataValue()
                    {
                        WrappedValue = new Variant(value, typeInfo),
                        StatusCode = mapping.StatusCode,
                        ServerTimestamp = DateTime.UtcNow
                    };
                }

                // Both timestamps are the time of this read, not of the last change; the source
                // timestamp is set only for the Value attribute.
                if (mapping.AttributeId == Attributes.Value)
                {
                    result.SourceTimestamp = DateTime.UtcNow;
                }

                return result;
            }

            // The getter receives only the context, not the mapping.
            Delegate[] delegates = mapping.MappingData as Delegate[];

            if (delegates != null && delegates.Length > 0)
            {
                if (delegates[0] is ModelMappingGetValueHandler get)
                {
                    return get(context);
                }
            }

            return new DataValue(StatusCodes.BadNotReadable);
        }


        
        /// <summary>
        /// Reads each mapping that has a non-null Instance, in order. Skipped entries get no
        /// placeholder, so result indices match those of mappings only when nothing was skipped.
        /// </summary>
        public static List<DataValue> Get(IMapperContext context, object instance, IList<ModelMapping> mappings)
        {
            List<DataValue> values = new List<DataValue>();

            for (int ii = 0; ii < mappings.Count; ii++)
            {
                if (mappings[ii] != null && mappings[ii].Instance != null)
                {
                    DataValue value = GetValue(context, mappings[ii]);
                    values.Add(value);
                }
            }

            return values;
        }
        

        /// <summary>
        /// Returns true once the property or setter was reached. On failure it leaves
        /// BadNotWritable or BadTypeMismatch on the mapping, and GetValue then returns that code.
        /// </summary>
        public static bool SetValue(IMapperContext context, ModelMapping mapping, DataValue value)
        {
            if (mapping == null)
            {
                return false;
            }

            // A read-write-less mapping that still allows reads will now read as BadNotWritable,
            // because GetValue returns any bad code stored on it.
            if ((mapping.AccessLevel & AccessLevels.CurrentWrite) == 0)
            {
                mapping.StatusCode = StatusCodes.BadNotWritable;
                return false;
            }

            PropertyDescriptor property = mapping.MappingData as PropertyDescriptor;

            if (property != null)
            {
                // A value with a non-good status writes null into the property and stores its
                // status on the mapping, so later reads return that status instead of the null.
                if (StatusCode.IsGood(value.StatusCode))
                {
                    try
                    {
                        // A null value never passes IsInstanceOfType and so goes through the
                        // conversion branch.
                        if (property.PropertyType.IsInstanceOfType(value.Value))
                        {
                            property.SetValue(mapping.Instance, value.Value);
                        }

                        else
                        {
                            object rawValue = value.Value;
                            TypeInfo typeInfo = mapping.DataType;

                            // ExtensionObject values are unwrapped to their Body unless the
                            // field's type name mentions ExtensionObject, in which case the
                            // wrapper itself is assigned.
                            if (value.WrappedValue.TypeInfo.BuiltInType == BuiltInType.ExtensionObject)
                            {
                                // this supports extension objects
                                if (!mapping.FieldType.Name.Contains("ExtensionObject"))
                                {
                                    if (value.WrappedValue.TypeInfo.ValueRank == ValueRanks.Scalar)
                                    { 
                                        rawValue = ((ExtensionObject)rawValue).Body;
                                    }

                                    else // value rank is 1 and array element type is ExtensionObject
                                    {
                                        // For example, three ExtensionObjects with Foo bodies
                                        // become a new Foo[3]. A body of another type makes
                                        // Array.SetValue throw, and the catch below turns that
                                        // into BadTypeMismatch.
                                        Array values = (Array)rawValue;
                                        Type fieldType = mapping.FieldType.GetElementType();
                                        Array target = Array.CreateInstance(fieldType, values.Length);
                                        for (int ii = 0; ii < target.Length; ii++)
                                        {
                                            target.SetValue(((ExtensionObject)values.GetValue(ii)).Body, ii);
                                        }
                                        rawValue = target;
                                    }
                                }
                            }

                            else if (typeInfo.BuiltInType == BuiltInType.Enumeration)
                            {
                                Type fieldType = mapping.FieldType;
                                // Nullable enum fields are reduced to the enum type, since
                                // Enum.ToObject needs one. An Int32 of 2 becomes the member with
                                // value 2, whether or not it is defined.
                                fieldType = Nullable.GetUnderlyingType(fieldType) ?? fieldType;
                                rawValue = Enum.ToObject(fieldType, value.Value);
                            }

                            else if (typeInfo != null && typeInfo.BuiltInType != BuiltInType.Null &&
                                        typeInfo.BuiltInType != BuiltInType.Variant)
                            {
                                bool convertedToEnum = false;

                                // An unsigned integer bound to an enum-typed field goes through
                                // Enum.ToObject instead of TypeUtils.Cast, which would yield a
                                // plain integer of the built-in type.
                                switch (typeInfo.BuiltInType)
                                {
                                    case BuiltInType.Byte:
                                    case BuiltInType.UInt16:
                                    case BuiltInType.UInt32:
                                    case BuiltInType.UInt64:
                                    {
                                        Type targetType2 = mapping.FieldType;
                                        targetType2 = Nullable.GetUnderlyingType(targetType2) ?? targetType2;
                                        if (targetType2.IsEnum)
                                        {
                                            rawValue = Enum.ToObject(targetType2, value.Value);
                                            convertedToEnum = true;
                                        }
                                        break;
                                    }
                                }

                                if (!convertedToEnum)
                                {
                                    rawValue = TypeUtils.Cast(value.Value, typeInfo.BuiltInType);
                                }
                            }

                            // If the declared type is null, Null or Variant, rawValue arrives here
                            // unconverted apart from ExtensionObject unwrapping.
                            property.SetValue(mapping.Instance, rawValue);
                        }
                    }

                    catch (Exception e)
                    {
                        // The property is cleared to null, so the instance loses its previous
                        // value, and reads then return BadTypeMismatch.
                        TraceBase<TraceStackModuleInfo>.Error(e, "Could not convert mapped value for field '{0}'.", new Variant((IEnumerable<QualifiedName>)mapping.BrowsePath));
                        property.SetValue(mapping.Instance, null);
                        mapping.StatusCode = StatusCodes.BadTypeMismatch;
                        return false;
                    }
                }

                else
                {
                    property.SetValue(mapping.Instance, null);
                }

                mapping.StatusCode = value.StatusCode;
                return true;
            }

            Delegate[] delegates = mapping.MappingData as Delegate[];

            // The setter sits at index 1, so an array holding only a getter cannot be written. The
            // handler's outcome is not inspected, and mapping.StatusCode stays as it was.
            if (delegates != null && delegates.Length > 1)
            {
                if (delegates[1] is ModelMappingSetValueHandler set)
                {
                    set(context, value);
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// values is indexed in step with mappings, so it needs an entry at every index where a
        /// mapping is bound. SetValue results are dropped; failures show only in each mapping's
        /// StatusCode.
        /// </summary>
        public static void Set(IMapperContext context, 
            object                           instance, 
            IList<ModelMapping>              mappings, 
            IList<DataValue>                 values)
        {
            for (int ii = 0; ii < mappings.Count; ii++)
            {
                if (mappings[ii] != null && mappings[ii].Instance != null)
                {
                    SetValue(context, mappings[ii], values[ii]);
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the class, or a base class, lacks
        /// UaTypeDefinitionAttribute. Top-level properties start with no parent path.
        /// </summary>
        public static ModelHandle GetModelHandle(StringTable namespaceUris, object instance)
        {
            if (instance == null) 
            {
                throw new ArgumentNullException(nameof(instance));
            }

            ModelHandle handle = new ModelHandle(instance);

            if (GetTypeDefinition(instance.GetType()) == null)
            {
                return null;
            }

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(instance.GetType());

            foreach (PropertyDescriptor property in properties)
            {
                UpdateBrowsePaths(namespaceUris, instance, null, property, handle.Mappings);
            }

            return handle;
        }

        /// <summary>
        /// Top-level properties run at depth 1, so a type that contains itself through type-defined
        /// properties stops after 50 levels.
        /// </summary>
        private static readonly int s_maxRecursionCounter = 50;

        /// <summary>
        /// Adds or updates the mapping for one property and then descends. The order matters: a
        /// container's own mapping is added before its children are visited, so a child marked
        /// IsAttribute can find and take it over.
        /// </summary>
        private static void UpdateBrowsePaths(
            StringTable               namespaceUris, 
            object                    instance,
            IList<QualifiedName>      browsePaths,
            PropertyDescriptor        property,
            IList<ModelMapping>       mappings,
            int                       currentRecursionCounter = 1)
        {
            if (currentRecursionCounter > s_maxRecursionCounter)
            {
                return;
            }

            // find the declaration attribute.
            UaInstanceDeclarationAttribute declaration = GetInstanceDeclaration(property);

            // An unmarked property is skipped together with everything beneath it.
            if (declaration == null)
            {
                return;
            }

            // update name.
            string name = property.Name;

            string namespaceUri = "http://opcfoundation.org/UA/";
            
            if (!String.IsNullOrEmpty(declaration.NamespaceUri))
            {
                namespaceUri = declaration.NamespaceUri;
            }

            if (!String.IsNullOrEmpty(declaration.BrowseName))
            {
                name = declaration.BrowseName; 
            }

            // get namespace index.
            ushort namespaceIndex = 0;

            // With a namespace table, an unknown URI drops the property and its subtree; without
            // one, every name uses index 0.
            if (namespaceUris != null)
            {
                int index = namespaceUris.IndexOf(namespaceUri);

                if (index == -1)
                {
                    return;
                }

                namespaceIndex = (ushort)index;
            }
            
            // get declaration type and value.
            Type fieldType = null;
            object fieldValue = null;

            UaTypeDefinitionAttribute typeDefinition = GetTypeDefinition(property.PropertyType);

            // Only properties whose type carries UaTypeDefinitionAttribute become containers to
            // recurse into; all others become leaf mappings.
            if (typeDefinition != null)
            {
                fieldType = property.PropertyType;

                if (instance != null)
                {
                    // The child object is read once here, so mappings beneath it keep pointing at
                    // this object even if the property is later replaced.
                    fieldValue = property.GetValue(instance);
                }
            }
            
            // add mapping.
            QualifiedName browseName = new QualifiedName(name, namespaceIndex);

            // A null instance, such as a type-defined property holding null, creates no mapping
            // here and passes null on, so its whole subtree yields none.
            if (instance != null)
            {
                ModelMapping mapping = new ModelMapping();

                List<QualifiedName> browsePath = new List<QualifiedName>();

                bool addMapping = true;

                uint attributeId = (declaration.AttributeId == 0) ? Attributes.Value : declaration.AttributeId;

                // find mappings within the path.
                if (declaration.IsAttribute && browsePaths != null && browsePaths.Count > 0)
                {
                    // An attribute property looks for the mapping whose BrowsePath equals its
                    // parent path element by element. For example, object A mapped at [A] with
                    // AttributeId 0 and no MappingData is rebound by an IsValue child, so reading
                    // [A] reads that child.
                    for (int ii = 0; ii < mappings.Count; ii++) 
                    {
                        // ignore irrelevant mappings.

                        if (mappings[ii].BrowsePath == null)
                        {
                            continue;
                        }

                        if (mappings[ii].BrowsePath.Length != browsePaths.Count)
                        {
                            continue;
                        }

                        bool match = true;

                        for (int jj = browsePaths.Count-1; jj >= 0; jj--)
                        {
                            if (browsePaths[jj] != mappings[ii].BrowsePath[jj])
                            {
                                match = false;
                                break;
                            }
                        }

                        // only override if it matches.
                        if (match)
                        {
                            mappings[ii].AttributeId = attributeId;
                            mappings[ii].Instance    = instance;
                            mappings[ii].FieldType   = property.PropertyType;
                            // Access level 0 in the declaration means CurrentReadOrWrite.
                            mappings[ii].AccessLevel = (declaration.AccessLevel == 0)?AccessLevels.CurrentReadOrWrite:declaration.AccessLevel;
                            mappings[ii].DataType    = TypeInfo.Construct(property.PropertyType);
                            mappings[ii].MappingData = property;

                            addMapping = false;
                            break;
                        }
                    }
                }

                // check if a new mapping needs to be created.
                if (addMapping)
                {
                    // construct complete path.
                    if (browsePaths != null)
                    {
                        browsePath.AddRange(browsePaths);
                    }

                    // Without a matching parent mapping, an attribute property shares its parent's
                    // path instead of adding its own name.
                    if (!declaration.IsAttribute)
                    {
                        browsePath.Add(browseName);
                    }

                    mapping.BrowsePath = browsePath.ToArray();
                    mapping.Instance   = instance;
                    mapping.FieldType  = property.PropertyType;
                    // Container mappings keep AttributeId 0, AccessLevel 0 and no MappingData, so
                    // they read as BadNotReadable and refuse writes until a child rebinds them.
                    mapping.AttributeId = 0;

                    // add full bit mapping.
                    if (fieldType == null)
                    {
                        mapping.AttributeId = attributeId;
                        mapping.AccessLevel = (declaration.AccessLevel == 0)?AccessLevels.CurrentReadOrWrite:declaration.AccessLevel;   
                        mapping.DataType    = TypeInfo.Construct(property.PropertyType);
                        mapping.MappingData = property;
                    }

                    mappings.Add(mapping);
                }
            }

            // recurse through children.
            if (fieldType != null)
            {
                // Children always get this property's browse name appended, even if it is an
                // attribute. Their properties come from the declared type, not from the runtime
                // type of fieldValue.
                List<QualifiedName> browsePath = new List<QualifiedName>();

                if (browsePaths != null)
                {
                    browsePath.AddRange(browsePaths);
                }

                browsePath.Add(browseName);

                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(fieldType);
              
                foreach (PropertyDescriptor field in properties)
                {
                    UpdateBrowsePaths(namespaceUris, fieldValue, browsePath, field, mappings, currentRecursionCounter + 1);      
                }
            }
        }
        
        /// <summary>
        /// Inherited attributes are included; the first match wins.
        /// </summary>
        private static UaTypeDefinitionAttribute GetTypeDefinition(Type type)
        {
            object[] declarations = type.GetCustomAttributes(true);

            if (declarations == null || declarations.Length == 0)
            {
                return null;
            }

            for (int ii = 0; ii < declarations.Length; ii++)
            {
                if (declarations[ii] is UaTypeDefinitionAttribute declaration)
                {
                    return declaration;
                }
            }

            return null;
        }

        private static UaInstanceDeclarationAttribute GetInstanceDeclaration(PropertyDescriptor member)
        {
            for (int ii = 0; ii < member.Attributes.Count; ii++)
            {
                if (member.Attributes[ii] is UaInstanceDeclarationAttribute declaration)
                {
                    return declaration;
                }
            }

            return null;
        }
    }
}
