#region Using Directives

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Defines what type descriptions are fetched from the server
    /// </summary>
    public enum TypeDescriptionSelection
    {
        /// <summary>
        /// Fetch all variables the type theirself defines.
        /// </summary>
        Basic,

        /// <summary>
        /// Fetch all Variables including the inherited ones.
        /// </summary>
        FullyInherited
    }
}
