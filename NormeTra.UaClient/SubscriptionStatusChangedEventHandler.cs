#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling SubscriptionStatusChangedEvent from the Subscription class.
    /// </summary>
    /// <param name="subscription">the subscription sending the event</param>
    /// <param name="e">Event Arguments that includes the new subscription connection status and the timestamp of the change as well as possibly a service or code that caused the change.</param>
    public delegate void SubscriptionStatusChangedEventHandler(Subscription subscription, SubscriptionStatusChangedEventArgs e);
}
