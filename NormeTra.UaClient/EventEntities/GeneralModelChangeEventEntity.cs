/*
 * Adds Changes, an array of ModelChangeStructureDataType, to the model change event; the array may
 * be null or empty.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2133, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class GeneralModelChangeEventEntity : BaseModelChangeEventEntity
    {
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ModelChangeStructureDataType[] Changes { get; set; }
    }
}
