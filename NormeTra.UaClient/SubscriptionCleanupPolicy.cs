/*
 * Offers two cleanup choices for subscriptions: keep them or delete them.
 */
#region Using Directives

#endregion

namespace NormeTra.UaClient
{
    public enum SubscriptionCleanupPolicy
    {
        Keep,
        Delete
    }
}
