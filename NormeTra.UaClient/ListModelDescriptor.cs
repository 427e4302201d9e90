/*
 * Describes a generic collection property by its item type. UpdateList forwards removals and
 * additions to the delegate supplied by the creator; ObjectModelDescriptor's delegate edits the
 * live collection.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class ListModelDescriptor : CollectionModelDescriptor
{
	private readonly Action<IEnumerable<object>, IEnumerable<object>> m_update;

	public ListModelDescriptor(Type itemBaseType, Action<IEnumerable<object>, IEnumerable<object>> update, AbsoluteName name, ExpandedNodeId referenceTypeId)
		: base(name, referenceTypeId, itemBaseType)
	{
		m_update = update;
	}

	public void UpdateList(IEnumerable<object> instancesToRemove, IEnumerable<object> instancesToAdd)
	{
		m_update(instancesToRemove, instancesToAdd);
	}
}
