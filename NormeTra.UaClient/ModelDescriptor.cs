/*
 * Base for all descriptors, holding the browse name of the described part, which can be null.
 * GetModelDescription is the entry point. It requires the instance's type to carry
 * UaTypeDefinitionAttribute, and it builds an unnamed root descriptor. When the instance
 * implements IErrorReporter, the root uses the instance as its error reporter.
 */
using System;
using System.Linq;
using System.Reflection;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal abstract class ModelDescriptor
{
	public AbsoluteName Name { get; }

	public ModelDescriptor(AbsoluteName name)
	{
		Name = name;
	}

	public static ObjectModelDescriptor GetModelDescription(object instance)
	{
		if (instance == null)
		{
			throw new ArgumentNullException("instance");
		}
		Type type = instance.GetType();
		UaTypeDefinitionAttribute aTypeDef = PlatformUtils.GetCustomAttributes<UaTypeDefinitionAttribute>(type, true).FirstOrDefault();
		if (aTypeDef == null)
		{
			throw new InvalidOperationException($"The type {type} is not decorated by an UaTypeDefinitionAttribute.");
		}
		return new ObjectModelDescriptor(instance, aTypeDef.ExpandedNodeId, null, instance as IErrorReporter);
	}
}
