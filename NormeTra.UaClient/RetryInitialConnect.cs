#region Using Directives
using System;
#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Enum to hold settings for if the Subscription should retry creation on initial failure.
    /// </summary>
    public enum RetryInitialConnect { No, Yes }
}
