#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling SubscriptionRecreatedEvent from the Subscription class.
    /// </summary>
    /// <param name="subscription">the subscription sending the event</param>
    /// <param name="e">Event Arguments that includes notification that the subscription was recreated.</param>
    public delegate void SubscriptionRecreatedEventHandler(Subscription subscription, SubscriptionRecreatedEventArgs e);
}
