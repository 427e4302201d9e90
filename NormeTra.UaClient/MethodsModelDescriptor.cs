/*
 * Unnamed descriptor for an object's MethodDispatcher property. SetMethodDispatcher assigns the
 * dispatcher to that property on the instance through reflection.
 */
using System.Reflection;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class MethodsModelDescriptor : ModelDescriptor
{
	private readonly object m_instance;

	private readonly PropertyInfo m_prop;

	public MethodsModelDescriptor(object instance, PropertyInfo prop)
		: base(null)
	{
		m_instance = instance;
		m_prop = prop;
	}

	public void SetMethodDispatcher(IMethodDispatcher methodDispatcher)
	{
		m_prop.SetValue(m_instance, methodDispatcher);
	}
}
