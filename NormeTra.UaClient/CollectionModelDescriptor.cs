/*
 * Base for descriptors of child collections. It carries the reference type that links the items to
 * the parent and the item type declared by the collection.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal abstract class CollectionModelDescriptor : ModelDescriptor
{
	public ExpandedNodeId ReferenceTypeId { get; }

	public Type ItemBaseType { get; }

	public CollectionModelDescriptor(AbsoluteName name, ExpandedNodeId referenceTypeId, Type itemBaseType)
		: base(name)
	{
		ReferenceTypeId = referenceTypeId;
		ItemBaseType = itemBaseType;
	}
}
