// The monitored item of the events of a notifier and its filter, written from their callers
// (Subscription, Session, EventQuery, NewEvent).
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Monitors the events of a notifier (an object whose EventNotifier attribute is set).
    /// </summary>
    public class EventMonitoredItem : MonitoredItem
    {
        /// <summary>
        /// The EventNotifier attribute is the one an event monitored item is created on. The filter
        /// starts with no namespace table and no clauses.
        /// </summary>
        public EventMonitoredItem(NodeId notifierId)
        {
            NodeId = notifierId;
            AttributeId = Attributes.EventNotifier;
            Filter = new ItemEventFilter(null);
        }

        /// <summary>
        /// The fields to select and the where clause of the events.
        /// </summary>
        public ItemEventFilter Filter { get; set; }

        /// <summary>
        /// What the server said about a filter it did not fully accept (null when it did).
        /// </summary>
        public EventFilterResult FilterErrors { get; set; }

        /// <summary>
        /// Raised with the events of this item in a notification message.
        /// </summary>
        public event NewEventsEventHandler NewEvents;

        /// <summary>
        /// True once any handler is attached, and false again after all of them are removed.
        /// </summary>
        public bool HasNewEventsEventHandler => NewEvents != null;

        /// <summary>
        /// Raises NewEvents with the events of this item.
        /// </summary>
        public void RaiseNewEvents(List<NewEvent> events)
        {
            // The sender is the owning Subscription, not this item. With no handler attached,
            // raising does nothing.
            NewEvents?.Invoke(Subscription, new NewEventsEventArgs(events));
        }
    }

    /// <summary>
    /// The select clauses and where clause of an event monitored item; reads the selected fields back from the events.
    /// </summary>
    public class ItemEventFilter
    {
        /// <summary>
        /// namespaceUris may be null, as EventMonitoredItem passes. Both clause collections start
        /// empty.
        /// </summary>
        public ItemEventFilter(IList<string> namespaceUris)
        {
            NamespaceUris = namespaceUris;
            SelectClauses = new SimpleAttributeOperandCollection();
            WhereClauses = new WhereClauseCollection();
        }

        /// <summary>
        /// The namespace table the browse paths of the clauses refer to.
        /// </summary>
        public IList<string> NamespaceUris { get; }

        public SimpleAttributeOperandCollection SelectClauses { get; }

        public WhereClauseCollection WhereClauses { get; }

        /// <summary>
        /// The value of the field selected by a one-element browse path (defaultValue when no clause selects it).
        /// </summary>
        public T GetValue<T>(EventFieldList fields, QualifiedName browseName, T defaultValue)
        {
            // A one-element path only matches clauses whose path holds exactly that one name.
            return GetValue(fields, new[] { browseName }, defaultValue);
        }

        /// <summary>
        /// The value of the field whose select clause has the browse path (defaultValue when no clause selects it).
        /// </summary>
        public T GetValue<T>(EventFieldList fields, QualifiedName[] browsePath, T defaultValue)
        {
            // A null field list or path yields defaultValue instead of throwing.
            if (fields?.EventFields == null || browsePath == null)
            {
                return defaultValue;
            }

            // Clause ii and event field ii pair by position, and the loop stops at the shorter
            // list. With 3 clauses and 2 fields, a match at clause 2 returns defaultValue.
            for (int ii = 0; ii < SelectClauses.Count && ii < fields.EventFields.Count; ii++)
            {
                var clausePath = SelectClauses[ii].BrowsePath;

                // The length check rejects a path of another length before SequenceEqual runs. If
                // two clauses share a path, the first one wins.
                if (clausePath != null && clausePath.Count == browsePath.Length && clausePath.SequenceEqual(browsePath))
                {
                    return fields.EventFields[ii].GetValue(defaultValue);
                }
            }

            return defaultValue;
        }

        public override string ToString()
        {
            // Every clause needs a non-null BrowsePath here. Paths [Severity] and [A, B] print as
            // "Severity, A/B".
            return string.Join(", ", SelectClauses.Select(clause => string.Join("/", clause.BrowsePath.Select(name => name.ToString()))));
        }
    }

    /// <summary>
    /// Prints a trace through the client's trace (as TraceClientModuleInfo).
    /// </summary>
    public class TraceClientModule : TraceModuleInfo
    {
    }
}
