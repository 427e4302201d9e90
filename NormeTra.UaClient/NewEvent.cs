using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Represents a new event.
    /// </summary>
    public class NewEvent
    {
        /// <summary>
        /// Gets or sets the monitored item, which has produced the notification.
        /// </summary>
        public EventMonitoredItem MonitoredItem { get; set; }

        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        public EventFieldList Event { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event is in republish mode.
        /// </summary>
        public bool Republish { get; set; }

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>The event value.</returns>
        public T Get<T>(string browsePath)
        {
            // A string path is never resolved against a namespace table, so the source table
            // passed on here is null.
            return Get(default(T), (StringTable)null, browsePath);
        }

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="defaultValue">The default value to return if the event argument is not valid.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>The event value.</returns>
        public T Get<T>(T defaultValue, string browsePath)
        {
            return Get(defaultValue, (StringTable)null, browsePath);
        }

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="sourceTable">The string table that created the browse path.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>The event value or the default value.</returns>
        public T Get<T>(T defaultValue, StringTable sourceTable, string browsePath)
        {
            if (MonitoredItem == null || Event == null)
            {
                return default(T);
            }

            // The string is converted to a QualifiedName before the filter looks up the field.
            return MonitoredItem.Filter.GetValue(
                Event,
                (QualifiedName)browsePath,
                defaultValue);
        }

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>The event field value.</returns>
        public T Get<T>(params QualifiedName[] browsePath)
        {
            // An empty browsePath still goes through to the filter; default(T) is used as the
            // fallback value.
            return Get(default(T), browsePath);
        }

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="defaultValue">The default value to return if the event argument is not valid.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>The event field value or the default value.</returns>
        public T Get<T>(T defaultValue, params QualifiedName[] browsePath)
        {
            if (MonitoredItem == null || Event == null)
            {
                return default(T);
            }

            return MonitoredItem.Filter.GetValue(
                Event,
                browsePath,
                defaultValue);
        }

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="browsePath">The browse path.</param>
        /// <param name="sourceTable">The string table that created the browse path.</param>
        /// <returns>The event field value.</returns>
        public T Get<T>(StringTable sourceTable, params AbsoluteName[] browsePath)
        {
            return Get(default(T), sourceTable, browsePath);
        }

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="defaultValue">The default value to return if the event argument is not valid.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <param name="sourceTable">The string table that created the browse path.</param>
        /// <returns>The event field value or the default value.</returns>
        public T Get<T>(T defaultValue, StringTable sourceTable, params AbsoluteName[] browsePath)
        {
            if (MonitoredItem == null || Event == null)
            {
                return default(T);
            }

            // Without a session, path stays null and is passed to the filter as is.
            QualifiedName[] path = null;

            // The names can only be converted once the item's subscription is attached to a
            // session, because they are resolved against that session's namespace table.
            if (MonitoredItem.Subscription != null && 
                MonitoredItem.Subscription.Session != null)
            {
                path = AbsoluteName.ToQualifiedNames(browsePath, MonitoredItem.Subscription.Session.NamespaceUris);
            }

            return MonitoredItem.Filter.GetValue(
                Event,
                path,
                defaultValue);
        }
    }

    /// <summary>
    /// Represents the argument of the <see cref="Subscription.NewEvents"/> event.
    /// </summary>
    public class NewEventsEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the instance with the specified event.
        /// </summary>
        public NewEventsEventArgs(List<NewEvent> events)
        {
            // The list is stored as given, so handlers and the caller share one instance.
            Events = events;
        }

        /// <summary>
        /// The new events.
        /// </summary>
        public List<NewEvent> Events { get; set; }
    }
}
