// The expression helpers of the client's LINQ event queries, written from their callers
// (EventQueryFilter: ExpressionEvaluator; EventQuery.Select: EventQuerySelector).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NormeTra.UaBase;
using LinqExpression = System.Linq.Expressions.Expression;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Evaluates the parts of an expression that do not depend on its parameters (captured variables, constants, calls on them).
    /// </summary>
    internal static class ExpressionEvaluator
    {
        /// <summary>
        /// Replaces each largest subtree that uses no parameter by the constant it evaluates to.
        /// </summary>
        public static LinqExpression PartialEval(LinqExpression expression)
        {
            // Candidates are marked bottom-up, then the evaluator replaces the topmost candidate
            // it meets. Nested candidates are therefore never evaluated on their own.
            var candidates = new Nominator().Nominate(expression);
            return new SubtreeEvaluator(candidates).Visit(expression);
        }

        /// <summary>
        /// The value of an expression that uses no parameter, as T.
        /// </summary>
        public static T GetConstantValue<T>(LinqExpression expression)
        {
            var evaluated = PartialEval(expression);

            if (evaluated is ConstantExpression constant)
            {
                // This is an unboxing or reference cast. A value of another type throws
                // InvalidCastException.
                return (T)constant.Value;
            }

            throw new NotSupportedException($"The expression {expression} is not a constant.");
        }

        private class SubtreeEvaluator : ExpressionVisitor
        {
            private readonly HashSet<LinqExpression> m_candidates;

            public SubtreeEvaluator(HashSet<LinqExpression> candidates)
            {
                m_candidates = candidates;
            }

            public override LinqExpression Visit(LinqExpression node)
            {
                if (node == null)
                {
                    return null;
                }

                // Constants are already folded. Lambdas are not replaced by delegate constants,
                // but their bodies are still visited. Calls on captured values run here, at
                // translation time, and any exception they throw propagates.
                if (m_candidates.Contains(node) && node.NodeType != ExpressionType.Constant && node.NodeType != ExpressionType.Lambda)
                {
                    var value = LinqExpression.Lambda(node).Compile().DynamicInvoke(null);
                    // Keeping node.Type keeps the surrounding tree type-correct even when the
                    // value is null or of a derived type.
                    return LinqExpression.Constant(value, node.Type);
                }

                return base.Visit(node);
            }
        }

        private class Nominator : ExpressionVisitor
        {
            private HashSet<LinqExpression> m_candidates;
            private bool m_usesParameter;

            public HashSet<LinqExpression> Nominate(LinqExpression expression)
            {
                m_candidates = new HashSet<LinqExpression>();
                Visit(expression);
                return m_candidates;
            }

            public override LinqExpression Visit(LinqExpression node)
            {
                if (node == null)
                {
                    return null;
                }

                // The flag is scoped to one subtree. It is reset before the children and then
                // OR-ed back, so a parameter anywhere below marks every ancestor.
                bool saved = m_usesParameter;
                m_usesParameter = false;
                base.Visit(node);

                // In e.Severity > limit, the access to limit is nominated, while e.Severity and
                // the comparison are not.
                if (node.NodeType == ExpressionType.Parameter)
                {
                    m_usesParameter = true;
                }

                if (!m_usesParameter)
                {
                    m_candidates.Add(node);
                }

                m_usesParameter |= saved;
                return node;
            }
        }
    }

    /// <summary>
    /// Turns the selector of an event query into the select clauses (one per event property it reads) and a function
    /// that builds the result from the selected field values.
    /// </summary>
    internal static class EventQuerySelector
    {
        public static SelectExpression<TResult> GetSelectExpression<TResult>(LambdaExpression selector)
        {
            var mappings = new List<SelectMapping>();
            var fields = LinqExpression.Parameter(typeof(VariantCollection), "fields");
            // Mappings are added in visiting order, and each read uses its mapping's position. The
            // select clauses must therefore be sent in Mapping order.
            var body = new MemberCollector(selector.Parameters[0], fields, mappings).Visit(selector.Body);
            // The Convert lets bodies of a value type or a derived type compile as
            // Func<VariantCollection, TResult>.
            var function = LinqExpression.Lambda<Func<VariantCollection, TResult>>(LinqExpression.Convert(body, typeof(TResult)), fields).Compile();

            return new SelectExpression<TResult> { Mapping = mappings, Selector = function };
        }

        /// <summary>
        /// Replaces each access to a declared event property by a read of its field value.
        /// </summary>
        private class MemberCollector : ExpressionVisitor
        {
            private static readonly MethodInfo s_fieldValue = typeof(MemberCollector).GetMethod(nameof(FieldValue), BindingFlags.NonPublic | BindingFlags.Static);
            private readonly ParameterExpression m_event;
            private readonly ParameterExpression m_fields;
            private readonly List<SelectMapping> m_mappings;

            public MemberCollector(ParameterExpression eventParameter, ParameterExpression fields, List<SelectMapping> mappings)
            {
                m_event = eventParameter;
                m_fields = fields;
                m_mappings = mappings;
            }

            protected override LinqExpression VisitMember(MemberExpression node)
            {
                var browsePath = new List<AbsoluteName>();
                uint attributeId = Attributes.Value;
                LinqExpression item = node;

                // The climb continues while each member carries UaInstanceDeclarationAttribute.
                // Names are inserted at the front, so e.A.B gives [A, B]. The attribute id comes
                // from the outermost member, and IsAttribute members add no name.
                while (item is MemberExpression member && TryGetName(member.Member, out AbsoluteName name, out uint memberAttributeId))
                {
                    if (item == node)
                    {
                        attributeId = memberAttributeId;
                    }

                    if (name != null)
                    {
                        browsePath.Insert(0, name);
                    }

                    item = member.Expression;
                }

                // Accesses not rooted at the event parameter, such as captured variables, or with
                // no browse name stay as they are.
                if (item != m_event || browsePath.Count == 0)
                {
                    return base.VisitMember(node);
                }

                // A declaring type without UaTypeDefinitionAttribute falls back to BaseEventType.
                var typeDefinition = node.Member.DeclaringType.GetCustomAttributes(true).OfType<UaTypeDefinitionAttribute>().FirstOrDefault();

                m_mappings.Add(new SelectMapping
                {
                    TypeDefinitionId = typeDefinition?.ExpandedNodeId ?? ObjectTypeIds.BaseEventType,
                    BrowsePath = browsePath,
                    AttributeId = attributeId,
                    Type = node.Type
                });

                // Each occurrence gets its own mapping, so reading e.Severity twice adds two
                // select clauses.
                var read = LinqExpression.Call(s_fieldValue, m_fields, LinqExpression.Constant(m_mappings.Count - 1));
                // For a value-type property, a null field makes this unboxing throw when the
                // selector runs.
                return LinqExpression.Convert(read, node.Type);
            }

            private static object FieldValue(VariantCollection fields, int index)
            {
                // When there are fewer fields than mappings, the missing ones read as null instead
                // of throwing.
                return (fields != null && index < fields.Count) ? fields[index].Value : null;
            }

            private static bool TryGetName(MemberInfo member, out AbsoluteName name, out uint attributeId)
            {
                var attribute = member.GetCustomAttributes(false).OfType<UaInstanceDeclarationAttribute>().FirstOrDefault();

                if (attribute == null)
                {
                    name = null;
                    attributeId = 0;
                    return false;
                }

                // This applies the same attribute and name rules as the where-clause translation.
                attributeId = (attribute.IsValue || attribute.AttributeId == 0) ? Attributes.Value : attribute.AttributeId;
                name = attribute.IsAttribute ? null : new AbsoluteName(attribute.BrowseName ?? member.Name, attribute.NamespaceUri ?? Namespaces.OpcUa);
                return true;
            }
        }
    }
}

namespace NormeTra.UaClient
{
    /// <summary>
    /// Helpers the client's files call on types of the base libraries.
    /// </summary>
    public static class ClientExtensions
    {
        /// <summary>
        /// Runs the function on the synchronization context (Post) and completes with its result.
        /// </summary>
        public static Task<T> RunAsync<T>(this System.Threading.SynchronizationContext context, Func<Task<T>> func)
        {
            var completion = new TaskCompletionSource<T>();

            // Post returns at once, and the task completes only when func finishes on the context.
            // The async lambda is void-returning, so every exception, including one thrown by func
            // synchronously, is caught and routed into the task.
            context.Post(async _ =>
            {
                try
                {
                    // Setting the result does not need to return to the context.
                    completion.SetResult(await func().ConfigureAwait(false));
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            }, null);

            return completion.Task;
        }

        /// <summary>
        /// The value as T, or T's default when the variant holds no value of that type.
        /// </summary>
        public static T GetValue<T>(this Variant value)
        {
            // default(T) is the fallback: null for reference types and zero for numbers.
            return value.GetValue(default(T));
        }
    }
}
