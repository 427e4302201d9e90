// Turns the generic data types built from a server's data type dictionary into the data type
// definitions DataTypeDefinitionManager keeps (written from its calls; the class name is spelt as its callers spell it).
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Converts generic data types (from dictionaries) into generic data type definitions.
    /// </summary>
    public class GenericDataTypeDefinitionCoverter
    {
        /// <summary>
        /// The definition of a structure read from a dictionary: its ids resolved on the server's namespace table,
        /// its kind (structure, union, optional fields) and its fields with their types.
        /// </summary>
        public GenericStructuredDataTypeDefinition FromGenericStructureDataType(GenericStructureDataType structure, IList<string> namespaceUris)
        {
            // Union is tested before optional-field list, so a type that is both becomes a union.
            // A type that is neither becomes a plain structure.
            var definition = new GenericStructuredDataTypeDefinition
            {
                Name = structure.Name?.Name,
                NamespaceUri = structure.Name?.Namespace,
                DataTypeId = ToNodeId(structure.DataTypeId, namespaceUris),
                BinaryEncodingId = ToNodeId(structure.BinaryEncodingNodeId, namespaceUris),
                XmlEncodingId = ToNodeId(structure.XmlEncodingNodeId, namespaceUris),
                StructureType = structure is GenericUnionDataType ? StructureType.Union
                    : structure is GenericOptionalFieldListDataType ? StructureType.StructureWithOptionalFields
                    : StructureType.Structure
            };

            for (int ii = 0; ii < structure.Count; ii++)
            {
                var field = structure[ii];
                // A field whose type is a structure recurses into FromGenericStructureDataType. An
                // unknown kind of type gives null, so that field's DataTypeId is also null.
                var fieldType = FromGenericDataType(field.TypeDescription, namespaceUris);

                definition.Fields.Add(new GenericStructureField
                {
                    Name = field.Name,
                    DataType = fieldType,
                    DataTypeId = fieldType?.DataTypeId,
                    ValueRank = field.ValueRank,
                    IsOptional = (structure as GenericOptionalFieldListDataType)?.IsFieldOptional(field.Name) ?? false
                });
            }

            return definition;
        }

        private GenericDataTypeDefinition FromGenericDataType(GenericDataType type, IList<string> namespaceUris)
        {
            switch (type)
            {
                case GenericStructureDataType structure:
                    return FromGenericStructureDataType(structure, namespaceUris);
                case GenericEnumeratedDataType enumerated:
                {
                    var definition = new GenericEnumerationDataTypeDefinition
                    {
                        Name = enumerated.Name?.Name,
                        NamespaceUri = enumerated.Name?.Namespace,
                        DataTypeId = ToNodeId(enumerated.DataTypeId, namespaceUris)
                    };

                    foreach (var value in enumerated.Values)
                    {
                        // Each entry's key is the numeric value and its text is both the field
                        // name and the display name.
                        definition.AddField(new EnumField { Name = value.Value, Value = value.Key, DisplayName = new LocalizedText(value.Value) });
                    }

                    return definition;
                }
                case GenericSimpleDataType simple:
                    // The data type id is a namespace 0 numeric id equal to the built-in type
                    // number, as for the standard built-in data types.
                    return new GenericSimpleDataTypeDefinition(simple.Name?.Name, new NodeId((uint)simple.BuiltInType), simple.BuiltInType);
                default:
                    return null;
            }
        }

        private static NodeId ToNodeId(ExpandedNodeId id, IList<string> namespaceUris)
        {
            // A missing id stays null rather than being converted against the namespace table.
            return id == null ? null : ExpandedNodeId.ToNodeId(id, namespaceUris);
        }
    }
}
