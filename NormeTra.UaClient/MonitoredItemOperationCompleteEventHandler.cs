#region Using Directives


#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate used when handling MonitoredItemOperationCompleted event from the Subscription.
    /// </summary>
    /// <param name="subscription">the subscription sending the event</param>
    /// <param name="e">Event Arguments that includes operation type and complete status.</param>
    public delegate void MonitoredItemOperationCompleteEventHandler(Subscription subscription, MonitoredItemOperationCompleteEventArgs e);
}
