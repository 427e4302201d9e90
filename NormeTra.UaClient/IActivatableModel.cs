using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// A model that can be activated with a namespace table and deactivated again.
    /// </summary>
    public interface IActivatableModel
    {
        /// <summary>Activates the model using the given namespace table.</summary>
        void ActivateModel(NamespaceTable namespaceUris);

        /// <summary>Deactivates the model.</summary>
        void DeactivateModel();
    }
}
