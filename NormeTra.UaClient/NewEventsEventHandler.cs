#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling NewEvents event from the Subscription.
    /// </summary>
    /// <param name="subscription">the subscription sending the event</param>
    /// <param name="e">Event Arguments that includes sequence number and timestamp, as well as eventList</param>
    public delegate void NewEventsEventHandler(Subscription subscription, NewEventsEventArgs e);
}
