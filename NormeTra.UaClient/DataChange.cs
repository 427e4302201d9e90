using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Represents a data change in a subscription.
    /// </summary>
    public class DataChange
    {
        /// <summary>
        /// Gets or sets the monitored item, which has produced the notification.
        /// </summary>
        public DataMonitoredItem MonitoredItem { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public DataValue Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event is in republish mode.
        /// </summary>
        public bool Republish { get; set; }
    }

    /// <summary>
    /// Represents the argument of the <see cref="Subscription.DataChanged"/> event.
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the instance with the specified notification message.
        /// </summary>
        public DataChangedEventArgs(List<DataChange> dataChanges)
        {
            // The list is kept by reference, not copied, so handlers and the raiser share the same
            // instance. A null argument is stored as is.
            DataChanges = dataChanges;
        }

        /// <summary>
        /// The new data.
        /// </summary>
        public List<DataChange> DataChanges { get; set; }
    }
}
