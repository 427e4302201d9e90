/*
 * Walks an object's public instance properties by reflection and yields a descriptor for each
 * relevant part. Declared instances become nested-object, optional or attribute descriptors. A
 * MethodDispatcher property becomes a methods descriptor. Collection properties become array or
 * list descriptors. An instance that is an IActivatableModel adds an activation descriptor last.
 * The sequence is lazy, and property values are read again on every enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class ObjectModelDescriptor : ModelDescriptor
{
	private static readonly object[] s_emptyObjectArray = Array.Empty<object>();

	private readonly object m_instance;

	public IEnumerable<ModelDescriptor> ModelDescriptors
	{
		get
		{
			Type type = m_instance.GetType();
			foreach (PropertyInfo property in GetProperties(type))
			{
				UaInstanceDeclarationAttribute aInstanceDeclaration = PlatformUtils.GetCustomAttributes<UaInstanceDeclarationAttribute>(property, true).FirstOrDefault();
				if (aInstanceDeclaration != null)
				{
					UaTypeDefinitionAttribute inner = PlatformUtils.GetCustomAttributes<UaTypeDefinitionAttribute>(property.PropertyType, true).FirstOrDefault();
					AbsoluteName name = GetAbsoluteName(property.Name, aInstanceDeclaration);
					// The declared property type decides whether this is a nested object. A null
					// value yields an optional descriptor, which can later assign an instance.
					if (inner != null)
					{
						object obj = property.GetValue(m_instance, s_emptyObjectArray);
						if (obj == null)
						{
							yield return new OptionalModelDescriptor(m_instance, property, name);
						}
						else
						{
							// The runtime type's attribute takes precedence over the declared
							// type's, so a subclass instance gets its own type definition. The
							// child's own error reporter takes precedence over the parent's.
							inner = PlatformUtils.GetCustomAttributes<UaTypeDefinitionAttribute>(obj.GetType(), true).FirstOrDefault() ?? inner;
							IErrorReporter errorReporter = obj as IErrorReporter ?? ErrorReporter;
							yield return new ObjectModelDescriptor(obj, inner.ExpandedNodeId, name, errorReporter);
						}
					}
					else if (m_instance is IPropertySettable instance)
					{
						uint attributeId;
						// An attribute id of 0 counts as unset and, like IsValue, falls back to
						// 13.
						if (aInstanceDeclaration.IsValue || aInstanceDeclaration.AttributeId == 0)
						{
							attributeId = 13u;
						}
						else
						{
							attributeId = aInstanceDeclaration.AttributeId;
						}
						yield return new AttributeModelDescriptor(instance, property.PropertyType, property.Name, name, attributeId, ErrorReporter);
					}
					continue;
				}
				if (property.Name == "MethodDispatcher" && typeof(IMethodDispatcher).IsAssignableFrom(property.PropertyType))
				{
					yield return new MethodsModelDescriptor(m_instance, property);
					continue;
				}
				UaCollectionAttribute aCollection = PlatformUtils.GetCustomAttributes<UaCollectionAttribute>(property, true).FirstOrDefault();
				if (aCollection == null)
				{
					continue;
				}
				if (property.PropertyType.IsArray)
				{
					yield return new ArrayModelDescriptor(m_instance, property, null, aCollection.ExpandedNodeId);
					continue;
				}
				// A non-array collection must implement ICollection<T>, and T becomes the item
				// type. A null collection yields no descriptor.
				if (!ImplementsInterface(property.PropertyType, typeof(ICollection<>), out var elementType))
				{
					continue;
				}
				object value = property.GetValue(m_instance);
				if (value != null)
				{
					Action<IEnumerable<object>, IEnumerable<object>> action = delegate(IEnumerable<object> toRemove, IEnumerable<object> toAdd)
					{
						// dynamic binds UpdateCollection to the collection's runtime T; for
						// example, a List<Foo> gives T = Foo, and each object item is cast to Foo.
						UpdateCollection((dynamic)value, toRemove, toAdd);
					};
					yield return new ListModelDescriptor(elementType, action, null, aCollection.ExpandedNodeId);
				}
			}
			IActivatableModel activatableInstance = m_instance as IActivatableModel;
			if (activatableInstance != null)
			{
				yield return new ActivatableModelDescriptor(activatableInstance, null);
			}
		}
	}

	public ExpandedNodeId TypeDefinitionId { get; }

	public IErrorReporter ErrorReporter { get; }

	public ObjectModelDescriptor(object instance, ExpandedNodeId typeDefinitionId, AbsoluteName name, IErrorReporter errorReporter)
		: base(name)
	{
		m_instance = instance;
		TypeDefinitionId = typeDefinitionId;
		ErrorReporter = errorReporter;
	}

	private static AbsoluteName GetAbsoluteName(string name, UaInstanceDeclarationAttribute attribute)
	{
		// Properties marked as attributes get no browse name. For the others, the browse name
		// defaults to the property name and the namespace to the fixed URI, and the attribute's
		// BrowseName or NamespaceUri replaces either one when it is set.
		if (attribute.IsAttribute)
		{
			return null;
		}
		string browseName = name;
		string namespaceUri = "http://opcfoundation.org/UA/";
		if (attribute.NamespaceUri != null)
		{
			namespaceUri = attribute.NamespaceUri;
		}
		if (attribute.BrowseName != null)
		{
			browseName = attribute.BrowseName;
		}
		return new AbsoluteName(browseName, namespaceUri);
	}

	private IEnumerable<PropertyInfo> GetProperties(Type type)
	{
		// Goes from the most derived type up through its base types and yields each property name
		// once, so a property redeclared in a subclass is taken from the subclass.
		HashSet<string> names = new HashSet<string>();
		Type objType = typeof(object);
		while (type != null || type == objType)
		{
			PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
			foreach (PropertyInfo property in properties)
			{
				if (names.Add(property.Name))
				{
					yield return property;
				}
			}
			type = type.BaseType;
		}
	}

	private static bool ImplementsInterface(Type propertyType, Type type, out Type elementType)
	{
		Type[] interfaces = propertyType.GetInterfaces();
		for (int i = 0; i < interfaces.Length; i++)
		{
			Type implemented = interfaces[i];
			// Returns the first type argument of the first matching generic interface; for
			// example, List<int> matches ICollection<int> and gives int.
			if (implemented.IsGenericType && implemented.GetGenericTypeDefinition() == type)
			{
				elementType = implemented.GenericTypeArguments[0];
				return true;
			}
		}
		elementType = null;
		return false;
	}

	private static void UpdateCollection<T>(ICollection<T> collection, IEnumerable<object> toRemove, IEnumerable<object> toAdd)
	{
		// Removals run before additions, so an item that appears in both lists is present
		// afterwards.
		foreach (T item in toRemove)
		{
			collection.Remove(item);
		}
		foreach (T item2 in toAdd)
		{
			collection.Add(item2);
		}
	}
}
