/*
 * Wraps a model that can be switched on and off: Activate calls ActivateModel with the given
 * namespace table and returns a handle whose Dispose calls DeactivateModel on the same model.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class ActivatableModelDescriptor : ModelDescriptor
{
	private class Disposable : IDisposable
	{
		private readonly IActivatableModel m_model;

		public Disposable(IActivatableModel model)
		{
			m_model = model;
		}

		public void Dispose()
		{
			m_model.DeactivateModel();
		}
	}

	private readonly IActivatableModel m_model;

	public ActivatableModelDescriptor(IActivatableModel model, AbsoluteName name)
		: base(name)
	{
		m_model = model;
	}

	public IDisposable Activate(NamespaceTable namespaceUris)
	{
		m_model.ActivateModel(namespaceUris);
		return new Disposable(m_model);
	}
}
