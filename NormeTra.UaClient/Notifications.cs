using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Represents the argument of the <see cref="Subscription.NotificationMessageReceived"/> event.
    /// </summary>
    public class NotificationMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the instance with the specified notification message.
        /// </summary>
        public NotificationMessageReceivedEventArgs(NotificationMessage message, bool republish)
        {
            NotificationMessage = message;
            // Copied straight from the constructor argument. It cannot be changed later because
            // the setter is private.
            Republish = republish;
            // Defaults to true, so a handler that leaves it alone marks the message as processed.
            // Set it to false to signal that retransmission is still needed.
            Confirmed = true;
        }

        /// <summary>
        /// The new values.
        /// </summary>
        public NotificationMessage NotificationMessage { get; private set; }

        /// <summary>
        /// Whether the request was republish.
        /// </summary>
        public bool Republish { get; private set; }

        /// <summary>
        /// Whether the notification was considered sucessfully processed and no retransmission is needed.
        /// </summary>
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// Represents the argument of the <see cref="Subscription.MissingSequenceNumber"/> event.
    /// </summary>
    public class MissingSequenceNumberEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public MissingSequenceNumberEventArgs(
            uint currentSequenceNumber,
            uint lastNumberInSequence,
            uint largestSequenceNumber,
            List<uint> availableSequenceNumbers)
        {
            CurrentSequenceNumber = currentSequenceNumber;
            LastNumberInSequence = lastNumberInSequence;
            LargestSequenceNumber = largestSequenceNumber;
            // The list is stored as given and only exposed as IEnumerable. Later changes to the
            // caller's list show through, and null is not replaced.
            AvailableSequenceNumbers = availableSequenceNumbers;
            // Defaults to true, so the sequence counter and sent acknowledgements are reset unless
            // a handler sets this to false.
            Reset = true;
        }

        /// <summary>
        /// Gets the current sequence number.
        /// </summary>
        public uint CurrentSequenceNumber { get; private set; }

        /// <summary>
        /// Gets the last number in the sequence.
        /// </summary>
        public uint LastNumberInSequence { get; private set; }

        /// <summary>
        /// Gets the largest sequence number.
        /// </summary>
        public uint LargestSequenceNumber { get; private set; }

        /// <summary>
        /// Gets a collection of the available sequence numbers.
        /// </summary>
        public IEnumerable<uint> AvailableSequenceNumbers { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the reset the sequence counter and the acknowledgements sent.
        /// </summary>
        public bool Reset { get; set; }
    }

    /// <summary>
    /// Encapsulates the details of a subscription recreation.
    /// </summary>
    public class SubscriptionRecreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public SubscriptionRecreatedEventArgs()
        {
            // These three lists start empty, so handlers can enumerate them without null checks.
            // OldNamespaceUris, Exception and RemovedLinks are not set here and stay null until
            // assigned internally.
            NotMappedMonitoredItems = new List<MonitoredItem>();
            RemovedMonitoredItems = new List<MonitoredItem>();
            StatusCodes = new List<StatusCode>();
        }

        /// <summary>
        /// Gets the previous NamespaceUris.
        /// </summary>
        public NamespaceTable OldNamespaceUris { get; internal set; }

        /// <summary>
        /// Gets all monitored items where no matching monitored item (browsepath, attribute) was found on the server or as already assigned.
        /// Server will create new MonitoredItems, otherweise they are removed.
        /// </summary>
        public List<MonitoredItem> NotMappedMonitoredItems { get; internal set; }

        /// <summary>
        /// Gets all monitored items which are not valid for the new namespace array.
        /// This will cause to recreate the subscription.
        /// </summary>
        public List<MonitoredItem> RemovedMonitoredItems { get; internal set; }

        /// <summary>
        /// Gets the result of the CreateMonitoredItems service call. 
        /// </summary>
        public List<StatusCode> StatusCodes { get; internal set; }

        /// <summary>
        /// Gets the exception if aborted.
        /// </summary>
        public Exception Exception { get; internal set; }

        /// <summary>
        /// Gets all items, which link on removed items.
        /// Those items will be also removed.
        /// </summary>
        public Dictionary<MonitoredItem, List<MonitoredItem>> RemovedLinks { get; internal set; }
    }

    /// <summary>
    /// Encapsulates the details of a failed republish.
    /// </summary>
    public class RepublishErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public RepublishErrorEventArgs(
            uint sequenceNumber,
            StatusCode error)
        {
            // The sequence number whose republish failed, paired with the status the server
            // returned for it.
            SequenceNumber = sequenceNumber;
            Error = error;
        }

        /// <summary>
        /// Gets the lost sequence number.
        /// </summary>
        public uint SequenceNumber { get; private set; }

        /// <summary>
        /// Gets the error which was responded.
        /// </summary>
        public StatusCode Error { get; private set; }
    }

    /// <summary>
    /// Represents the argument of the <see cref="Subscription.SubscriptionStatusChanged"/> event.
    /// </summary>
    public class SubscriptionStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the instance with the specified notification message.
        /// </summary>
        public SubscriptionStatusChangedEventArgs(
            SubscriptionConnectionStatus currentStatus,
            SubscriptionConnectionStatus oldStatus,
            StatusCode error)
        {
            CurrentStatus = currentStatus;
            OldStatus = oldStatus;
            // The same Error is stored whatever the transition is, even though the property text
            // only speaks of the Closed state.
            Error = error;
        }

        /// <summary>
        /// Gets the current status of the subscription.
        /// </summary>
        public SubscriptionConnectionStatus CurrentStatus { get; private set; }

        /// <summary>
        /// Gets the old status of the subscription.
        /// </summary>
        public SubscriptionConnectionStatus OldStatus { get; private set; }

        /// <summary>
        /// Gets the error, why the subscription has changed to Closed state.
        /// </summary>
        public StatusCode Error { get; private set; }
    }

    /// <summary>
    /// Represents the argument of the <see cref="Subscription.MonitoredItemOperationComplete"/> event.
    /// </summary>
    public class MonitoredItemOperationCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the instance with the specified notification message.
        /// </summary>
        public MonitoredItemOperationCompleteEventArgs(
            List<MonitoredItem> monitoredItems,
            List<StatusCode> results,
            object userData)
        {
            // Both lists are kept by reference, as passed in. Nothing here checks that their
            // counts match or that they are non-null.
            MonitoredItems = monitoredItems;
            Results = results;
            // Opaque caller object, handed back unchanged so a completion can be matched to its
            // request.
            UserData = userData;
        }

        /// <summary>
        /// Gets the monitored items.
        /// </summary>
        public List<MonitoredItem> MonitoredItems { get; private set; }

        /// <summary>
        /// Gets the results.
        /// </summary>
        public List<StatusCode> Results { get; private set; }

        /// <summary>
        /// Gets the user data which was specified by the client on the call.
        /// </summary>
        public object UserData { get; private set; }
    }
}
