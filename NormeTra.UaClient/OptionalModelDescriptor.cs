/*
 * Stands for a model-typed property that is currently null. InstanceBaseType is the property's
 * declared type, and SetModelInstance assigns an instance to it on the parent through reflection.
 */
using System;
using System.Reflection;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class OptionalModelDescriptor : ModelDescriptor
{
	private readonly object m_parent;

	private readonly PropertyInfo m_property;

	public Type InstanceBaseType { get; }

	public OptionalModelDescriptor(object model, PropertyInfo property, AbsoluteName name)
		: base(name)
	{
		m_parent = model;
		m_property = property;
		InstanceBaseType = property.PropertyType;
	}

	public void SetModelInstance(object instance)
	{
		m_property.SetValue(m_parent, instance);
	}
}
