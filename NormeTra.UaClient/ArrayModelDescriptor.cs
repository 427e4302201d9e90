/*
 * Describes an array-typed property as a collection whose item type is the array's element type.
 * SetItems replaces the whole array on the parent object through reflection.
 */
using System;
using System.Reflection;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class ArrayModelDescriptor : CollectionModelDescriptor
{
	private readonly object m_parent;

	private readonly PropertyInfo m_property;

	public ArrayModelDescriptor(object parent, PropertyInfo property, AbsoluteName name, ExpandedNodeId referenceTypeId)
		: base(name, referenceTypeId, property.PropertyType.GetElementType())
	{
		m_parent = parent;
		m_property = property;
	}

	public void SetItems(Array value)
	{
		m_property.SetValue(m_parent, value);
	}
}
