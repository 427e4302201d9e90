#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling NotificationReceived event from the Subscription.
    /// </summary>
    /// <param name="subscription">the subscription sending the event</param>
    /// <param name="e">Event arguments that includes the sequence number</param>
    public delegate void NotificationMessageReceivedEventHandler(Subscription subscription, NotificationMessageReceivedEventArgs e);
}
