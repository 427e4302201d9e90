#region Using Directives

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Subscription connection states
    /// </summary>
    public enum SubscriptionConnectionStatus
    {
        /// <summary>
        /// Subscription was deleted
        /// </summary>
        Deleted = 0,

        /// <summary>
        /// Subscription was created
        /// </summary>
        Created = 1,

        /// <summary>
        /// Subscription is being transferred
        /// </summary>
        Transferring = 2,

        /// <summary>
        /// Subscriptione was transferred
        /// </summary>
        Transferred = 3,

        /// <summary>
        /// Keep-alive was late
        /// </summary>
        WarningKeepAliveLate = 4,

        /// <summary>
        /// Error occured during validation or creation of the subscription on the server
        /// </summary>
        Error = 5
    }
}
