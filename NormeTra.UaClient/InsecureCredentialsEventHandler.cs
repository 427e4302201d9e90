#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling Insecure Credentials event from the Session class
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">Event Arguments that includes an error code, and a property for filling specifying if credentials should be sent.</param>
    public delegate void InsecureCredentialsEventHandler(Session sender, InsecureCredentialsEventArgs e);
}
