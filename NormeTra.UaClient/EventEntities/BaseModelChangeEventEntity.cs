/*
 * Adds no members; GeneralModelChangeEventEntity builds on it with its array of changes.
 */
using System.CodeDom.Compiler;
using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    [UaTypeDefinition(NodeId = 2132, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class BaseModelChangeEventEntity : BaseEventEntity
    {
    }
}
