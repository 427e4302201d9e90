/*
 * Turns typed, LINQ-style event queries into a UA event filter and a monitored item that delivers
 * mapped results. EventQuery<T> starts from an optional OfType check taken from T's type
 * definition attribute. Each Where call ANDs a translated predicate onto that tree and returns a
 * new query. Select hands the tree and a select mapping to MappedEventFilter. ToMonitoredItem
 * flattens the tree into indexed where clauses, writes one select clause per mapping entry, and
 * converts each incoming event's fields through the mapping's selector.
 */
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{

    internal class FilterTree
    {
        /// <summary>
        /// Private, so only the nested node classes can derive from FilterTree; a tree holds just
        /// Literal, Attribute and Expression nodes.
        /// </summary>
        private FilterTree()
        {
        }

        #region Internal Members

        internal class Literal : FilterTree
        {
            public Literal()
            {
            }

            public Literal(Variant value)
            {
                Value = value;
            }

            public Variant Value { get;  set; }

            /// <summary>
            /// Used for readable tree dumps; the Expression node's ToString builds on this.
            /// </summary>
            public override string ToString() => Value.ToString();
        }

        internal class Attribute : FilterTree
        {
            public ExpandedNodeId TypeDefinitionId { get; set; }

            public List<AbsoluteName> BrowsePath { get; set;
            }

            public uint AttributeId { get; set; }

            public string IndexRange { get; set; }

            /// <summary>
            /// Shows only the browse names joined by dots, for example "Severity" or "Source.Name";
            /// type, attribute id and index range are left out.
            /// </summary>
            public override string ToString() =>
                string.Join(".", BrowsePath.Select(b => b.Name));
        }

        internal class Expression : FilterTree
        {

            public FilterOperator Operator { get; set; }

            public FilterTree[] Operands { get; set; }

            public override string ToString()
            {
                // Binary nodes print infix, such as "(x Equals y)"; any other arity prints prefix,
                // such as "(OfType ns=0;i=2041)" or "(Not (a Equals b))".
                if (Operands.Length == 2)
                {
                    return $"({Operands[0]} {Operator} {Operands[1]})";
                }

                return $"({Operator} {string.Join(", ", Operands.AsEnumerable())})";
            }

            public static Expression Equal(FilterTree left, FilterTree right)
            {
                return new Expression() { Operator = FilterOperator.Equals, Operands = new[] { left, right } };
            }

            internal static Expression Create(FilterOperator op, params FilterTree[] operands)
            {
                return new Expression() { Operator = op, Operands = operands };
            }

            /// <summary>
            /// Wraps this node as the single operand of a new Not node and leaves this node
            /// unchanged.
            /// </summary>
            public Expression Not()
            {
                return new Expression() { Operator = FilterOperator.Not, Operands = new FilterTree[] { this } };
            }
        }
        #endregion

    }

    public static class EventQuery
    {
        /// <summary>
        /// Each of these helpers throws when it is actually called; the messages say they may only
        /// appear inside a select or where clause.
        /// </summary>
        public static Variant AttributeOf(object e, uint attribute)
        {
            throw new InvalidOperationException("The method AttributeOf may only be used inside of a EventQuery SelectClause");
        }

        public static Variant AttributeOf(object e, uint attribute, string indexRange)
        {
            throw new InvalidOperationException("The method AttributeOf may only be used inside of a EventQuery SelectClause");
        }

        public static T? NullIfUnavailable<T>(T id) where T : struct
        {
            throw new InvalidOperationException("The method NullIfUnavailable may only be used inside of a EventQuery SelectClause");
        }

        public static bool IsOfType(object e, NodeId typeDefinitionId)
        {
            throw new InvalidOperationException("The method IsOfType may only be used inside of a EventQuery WhereClause");
        }

        public static EventQuery<T> Query<T>(StringTable namespaceUris) where T : EventEntities.BaseEventEntity
        {
            return new EventQuery<T>(namespaceUris);
        }

        public static EventQuery<EventEntities.BaseEventEntity> Query(StringTable namespaceUris)
        {
            return Query<EventEntities.BaseEventEntity>(namespaceUris);
        }
    }

    /// <summary>
    /// Builds event filter queries with UA where clauses and select clauses.
    /// </summary>
    public class EventQuery<T>
    {
        private readonly StringTable m_namespaceUris;
        private readonly FilterTree.Expression m_filterTree;

        internal EventQuery(StringTable namespaceUris)
        {
            // A null table is replaced by an empty NamespaceTable, so later lookups never receive
            // null.
            m_namespaceUris = namespaceUris ?? new NamespaceTable();

            // Inherited attributes count as well, because of the true argument; only the first
            // UaTypeDefinitionAttribute found is used.
            var typeAttribute = ((IEnumerable)typeof(T).GetCustomAttributes(true)).OfType<UaTypeDefinitionAttribute>().FirstOrDefault();
            ExpandedNodeId typeId = typeAttribute?.ExpandedNodeId;
            // No OfType check is added for BaseEventType, since every event already is of that
            // type. It is also skipped when T has no attribute, and then the query starts with no
            // filter at all.
            if (typeId != null && ExpandedNodeId.ToNodeId(typeId, m_namespaceUris) != ObjectTypeIds.BaseEventType)
            {
                var ofTypeCheck = new FilterTree.Literal
                {
                    Value = ExpandedNodeId.ToNodeId(typeId, m_namespaceUris)
                };
                m_filterTree = FilterTree.Expression.Create(FilterOperator.OfType, ofTypeCheck);
            }
            else
            {
                m_filterTree = null;
            }
        }

        private EventQuery(StringTable namespaceUris, FilterTree.Expression filterTree)
        {
            m_namespaceUris = namespaceUris;
            m_filterTree = filterTree;
        }

        /// <summary>
        /// Applies a boolean predicate, to filter the where clauses of the underlying event filter query.
        /// </summary>
        public EventQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            // The translator may return null, and then the existing filter is kept as it is.
            var filter = EventQueryFilter.GetFilterTreeExpression<T>(predicate, m_namespaceUris);

            // we already have a type check, so we need to combine both filters
            if (m_filterTree != null && filter != null)
            {
                // m_filterTree already holds the type check and any earlier Where results, so
                // chained Where calls nest to the left, for example And(And(OfType, p1), p2).
                filter = FilterTree.Expression.Create(FilterOperator.And, m_filterTree, filter);
            }

            // Returns a new query and leaves this one unchanged, so one base query can branch into
            // several filters.
            return new EventQuery<T>(m_namespaceUris, filter ?? m_filterTree);
        }

        /// <summary>
        /// Applies a transformation to the select clauses of the event query.
        /// </summary>
        public MappedEventFilter<TResult> Select<TResult>(Expression<Func<T, TResult>> selector)
        {
            var selection = EventQuerySelector.GetSelectExpression<TResult>(selector);
            // The select step ends the chain; no more Where calls can follow it.
            return new MappedEventFilter<TResult>(m_namespaceUris, m_filterTree, selection);
        }
    }

    public class MappedEventFilter<T>
    {
        private readonly StringTable m_namespaceUris;
        private readonly SelectExpression<T> m_selection;
        private readonly FilterTree.Expression m_filterTree;

        internal MappedEventFilter(StringTable namespaceUris, FilterTree.Expression filterTree, SelectExpression<T> selection)
        {
            m_filterTree = filterTree;
            m_namespaceUris = namespaceUris;
            m_selection = selection;
        }

        public EventMonitoredItem ToMonitoredItem(Action<IList<T>> action, NodeId notifierId=null)
        {
            // Where clauses are written only when a filter exists, so an unfiltered query yields
            // an empty where clause collection.
            var filter = new ItemEventFilter(m_namespaceUris);
            if (m_filterTree != null)
            {
                FillWhereClauses(filter.WhereClauses, m_filterTree, m_namespaceUris);
            }
            FillSelectClauses(filter.SelectClauses, m_selection, m_namespaceUris);

            // With no notifier given, events are taken from the Server object.
            var monitoredItem = new EventMonitoredItem(notifierId ?? ObjectIds.Server)
            {
                Filter = filter
            };

            var selector = m_selection.Selector;
            monitoredItem.NewEvents += (_, e) =>
            {
                var newEvents = e.Events;
                // The result array has one slot per event in the notification, so results match
                // events by position.
                var values = new T[newEvents.Count];
                for (var i = 0; i < values.Length; i++)
                {
                    try
                    {
                        // Under the UA event filter rules, EventFields come back in select clause
                        // order, which is the order of m_selection.Mapping.
                        var fields = newEvents[i].Event.EventFields;
                        values[i] = selector(fields);
                    }
                    catch
                    {
                        // If mapping one event throws, only that slot becomes default(T); the rest
                        // of the batch is still delivered.
                        values[i] = default;
                    }
                }
                // The callback runs once per notification with the whole batch, default entries
                // included.
                action.Invoke(values);
            };
            return monitoredItem;
        }

        private static void FillSelectClauses(IList<SimpleAttributeOperand> selectClauses, SelectExpression<T> selection, IList<string> namespaceUris)
        {
            // Writes one SimpleAttributeOperand per mapping entry in mapping order, turning
            // namespace-URI based names and ids into index-based ones through namespaceUris.
            foreach (var selectMapping in selection.Mapping)
            {
                var clause = new SimpleAttributeOperand()
                {
                    AttributeId = selectMapping.AttributeId,
                    IndexRange = selectMapping.IndexRange,
                    BrowsePath = AbsoluteName.ToQualifiedNames(selectMapping.BrowsePath, namespaceUris),
                    TypeDefinitionId = ExpandedNodeId.ToNodeId(selectMapping.TypeDefinitionId, namespaceUris)
                };
                selectClauses.Add(clause);
            }
        }

        /// <summary>
        /// Flattens the tree in pre-order and returns the index at which this node's element was
        /// stored. The parent element is added before its operands, so each ElementOperand points
        /// to a later index.
        /// </summary>
        private static int FillWhereClauses(WhereClauseCollection whereClauses, FilterTree.Expression filterTree, IList<string> namespaceUris)
        {
            var filterElement = new ContentFilterElement
            {
                FilterOperator = filterTree.Operator
            };
            // Example: for And(OfType(lit), Equals(attr, lit)), And is stored at 0 and OfType at
            // 1. Equals is then stored at 2, and And's two operands become ElementOperands with
            // Index 1 and 2.
            var index = whereClauses.Count;
            whereClauses.Add(filterElement);

            var filterOperands = filterElement.FilterOperands;
            foreach (var operand in filterTree.Operands)
            {
                FilterOperand filterOperand;
                switch (operand)
                {
                    case FilterTree.Literal literal:
                        filterOperand = new LiteralOperand()
                        {
                            Value = literal.Value
                        };
                        break;
                    case FilterTree.Attribute attribute:
                        {
                            filterOperand = new SimpleAttributeOperand
                            {
                                AttributeId = attribute.AttributeId,
                                BrowsePath = AbsoluteName.ToQualifiedNames(attribute.BrowsePath, namespaceUris),
                                TypeDefinitionId = ExpandedNodeId.ToNodeId(attribute.TypeDefinitionId, namespaceUris)
                            };
                        }
                        break;
                    case FilterTree.Expression expression:
                        var ind = FillWhereClauses(whereClauses, expression, namespaceUris);
                        filterOperand = new ElementOperand()
                        {
                            Index = (uint)ind
                        };
                        break;
                    // Any node type other than the three nested classes cannot be encoded and
                    // throws.
                    default: throw new InvalidOperationException();
                }

                // Operands are wrapped as ExtensionObjects in the same order as in the tree, which
                // keeps left and right operands of binary operators in place.
                filterOperands.Add(new ExtensionObject(filterOperand));
            }

            return index;
        }
    }
}
