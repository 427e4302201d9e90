#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling RepublishError event from the Subscription.
    /// </summary>
    /// <param name="subscription">the subscription sending the event</param>
    /// <param name="e">Event Arguments that includes the sequence from the republish error</param>
    public delegate void RepublishErrorEventHandler(Subscription subscription, RepublishErrorEventArgs e);
}
