#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling SessionValidation event from the Server - this event is a way to
    /// validate an open connection or deny the connection. 
    /// </summary>
    /// <param name="sender">the session that represents this server</param>
    /// <param name="e">Event Arguments that includes an error code, and a property for checking the cancel status.</param>
    public delegate void SessionValidationEventHandler(Session sender, SessionValidationEventArgs e);
}
