/*
 * Binds one property of an IPropertySettable parent to a node attribute. SetDataValue passes
 * incoming data values to the parent by property name and declared type. If the parent implements
 * INotifyPropertyChangeRequested, a subscription listens to its change requests, keeps only those
 * for this property, converts each value to a Variant and hands it to the subscriber until the
 * subscription is disposed. Write failures go to the error reporter, if there is one.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class AttributeModelDescriptor : ModelDescriptor
{
	private sealed class Subscription : IDisposable
	{
		private readonly Action<Variant> m_action;

		private readonly AttributeModelDescriptor m_descriptor;

		internal Subscription(Action<Variant> action, AttributeModelDescriptor description)
		{
			m_action = action;
			m_descriptor = description;
			// If the parent does not implement INotifyPropertyChangeRequested, the subscription
			// never fires and its Dispose does nothing.
			if (m_descriptor.m_parent is INotifyPropertyChangeRequested notifyPropertyChangeRequested)
			{
				notifyPropertyChangeRequested.PropertyChangeRequested += OnPropertyChangeRequested;
			}
		}

		private void OnPropertyChangeRequested(object sender, PropertyChangeRequestedEventArgs e)
		{
			if (e.PropertyName == m_descriptor.m_propertyName)
			{
				Variant obj = m_descriptor.ObjectToVariant(e.Value);
				m_action(obj);
			}
		}

		public void Dispose()
		{
			if (m_descriptor.m_parent is INotifyPropertyChangeRequested notifyPropertyChangeRequested)
			{
				notifyPropertyChangeRequested.PropertyChangeRequested -= OnPropertyChangeRequested;
			}
		}
	}

	private readonly IPropertySettable m_parent;

	private readonly Type m_type;

	private readonly TypeInfo m_dataType;

	private readonly string m_propertyName;

	private readonly IErrorReporter m_errorReporter;

	public uint AttributeId { get; }

	public AttributeModelDescriptor(IPropertySettable parent, Type type, string propertyName, AbsoluteName name, uint attributeId, IErrorReporter errorReporter)
		: base(name)
	{
		m_parent = parent;
		m_type = type;
		m_dataType = TypeInfo.Construct(type);
		m_propertyName = propertyName;
		AttributeId = attributeId;
		m_errorReporter = errorReporter;
	}

	public void ReportWriteError(StatusCode statusCode)
	{
		m_errorReporter?.ReportWriteError(m_parent, m_propertyName, statusCode);
	}

	private Variant ObjectToVariant(object value)
	{
		TypeInfo typeInfo = m_dataType;
		BuiltInType builtInType = typeInfo.BuiltInType;
		// Null and Variant name no concrete built-in type, so in those cases the type info is
		// built from the runtime value instead of the declared property type.
		if (builtInType == BuiltInType.Null || builtInType == BuiltInType.Variant)
		{
			typeInfo = TypeInfo.Construct(value);
		}
		value = TypeUtils.Clone(value);
		return new Variant(value, typeInfo);
	}

	public void SetDataValue(DataValue dataValue)
	{
		m_parent.SetDataValue(m_propertyName, dataValue, m_type);
	}

	public IDisposable SubscribeValueChangeRequest(Action<Variant> onNext)
	{
		return new Subscription(onNext, this);
	}
}
