#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling MissingSequenceNumber event from the Subscription.
    /// </summary>
    /// <param name="subscription">the subscription sending the event</param>
    /// <param name="e">Event Arguments that includes the sequence number of the missing notifications.</param>
    public delegate void MissingSequenceNumberEventHandler(Subscription subscription, MissingSequenceNumberEventArgs e);
}
