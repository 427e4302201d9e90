#region UpdateEndpointEventHandler Class

#region Using Directives

using System;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling UpdateEndpoint event from the Session class
    /// </summary>
    /// <param name="sender">the session sending the event</param>
    /// <param name="e">Event Arguments for the endpoint update.</param>
    public delegate void UpdateEndpointEventHandler(Session sender, UpdateEndpointEventArgs e);

    /// <summary>
    /// A delegate used when handling PasswordChangeRequired event from the Session class
    /// </summary>
    /// <param name="sender">the session sending the event</param>
    /// <param name="e">Event Arguments.</param>
    public delegate void PasswordChangeRequiredEventHandler(Session sender, EventArgs e);

    #endregion
}
