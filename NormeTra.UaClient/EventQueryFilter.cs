/*
 * Turns a LINQ predicate over an event type into an OPC UA filter tree. GetFilterTreeExpression
 * passes the predicate body through ExpressionEvaluator.PartialEval and hands the result to
 * ToFilterTreeItem. ToFilterTreeItem walks the expression tree recursively and maps comparison,
 * logical, bitwise, conversion, string-method and type-check nodes to FilterTree expressions, and
 * constants to literals. Member accesses go to ToFilterTreeAttribute, which walks back to the
 * lambda parameter. On the way it collects browse names from UaInstanceDeclarationAttribute and
 * takes the type definition from UaTypeDefinitionAttribute. RequiresCast and GetDataTypeRank
 * decide when a Convert node becomes an explicit Cast, and SelectExpression and SelectMapping only
 * hold data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    #region EventQueryFilter Class

    /// <summary>
    /// Provides methods to filter events.
    /// </summary>
    internal static class EventQueryFilter
    {
        #region Internal Methods

        /// <summary>
        /// Returns the filter tree which represents a given where clause.
        /// </summary>
        /// <typeparam name="T">The type of the object providing the event properties.</typeparam>
        /// <param name="predicate">The predicate.</param>
        /// <param name="namespaceUris">The namespace uris.</param>
        /// <returns></returns>
        internal static FilterTree.Expression GetFilterTreeExpression<T>(
            Expression<Func<T, bool>> predicate,
            StringTable namespaceUris)
        {
            // Only the body is translated, not the lambda, so a ParameterExpression met later in
            // the walk is the event entity itself. IsOfType and the type-check branch rely on
            // this.
            var item = ToFilterTreeItem(ExpressionEvaluator.PartialEval(predicate.Body), namespaceUris);

            // When the root already is an operator node, it is returned unchanged.
            if (item is FilterTree.Expression expression)
            {
                return expression;
            }

            // A bool literal at the root means the predicate reduced to a constant, for example e
            // => true. True returns null, meaning no filter at all. False throws, since no event
            // could ever match. Non-bool literals fall through to the Equals wrapping below.
            if (item is FilterTree.Literal literal)
            {
                if (literal.Value.Value is bool value)
                {
                    if (value)
                    {
                        return null;
                    }

                    throw new InvalidOperationException($"The expression {predicate} evaluates always to 'false'");
                }
            }

            // Any other root, such as a bare bool property in e => e.Retain, is compared with
            // literal true. This keeps the returned root an operator node.
            return FilterTree.Expression.Create(FilterOperator.Equals, new FilterTree[] { item, new FilterTree.Literal(true) });
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Recursive translator. Node kinds, operators or methods not handled here fall through to
        /// the NotSupportedException at the end. A member access may translate to null when its
        /// owning type has no type definition id.
        /// </summary>
        private static FilterTree ToFilterTreeItem(Expression expression, StringTable namespaceUris)
        {
            if (expression is BinaryExpression binaryExpression)
            {
                // Both operands are translated before the operator is checked. An unsupported
                // operand therefore throws first, and an unsupported operator such as Add leaves
                // the switch and reaches the final throw.
                var left = ToFilterTreeItem(binaryExpression.Left, namespaceUris);
                var right = ToFilterTreeItem(binaryExpression.Right, namespaceUris);

                switch (binaryExpression.NodeType)
                {
                    case ExpressionType.Equal:
                    {
                       return FilterTree.Expression.Equal(left, right);
                    }

                    case ExpressionType.NotEqual:
                    {
                        // The filter has no not-equal operator here, so != becomes Equal wrapped
                        // in Not.
                        return FilterTree.Expression.Equal(left, right).Not();
                    }

                    case ExpressionType.GreaterThan:
                    {
                       return FilterTree.Expression.Create(FilterOperator.GreaterThan, left, right);
                    }

                    case ExpressionType.LessThan:
                    {
                       return FilterTree.Expression.Create(FilterOperator.LessThan, left, right);
                    }

                    case ExpressionType.GreaterThanOrEqual:
                    {
                       return FilterTree.Expression.Create(FilterOperator.GreaterThanOrEqual, left, right);
                    }

                    case ExpressionType.LessThanOrEqual:
                    {
                       return FilterTree.Expression.Create(FilterOperator.LessThanOrEqual, left, right);
                    }

                    // The short-circuit && and || map to logical And and Or. In C#, & and | on
                    // bool operands produce And and Or nodes, which land in the bitwise cases
                    // below.
                    case ExpressionType.AndAlso:
                    {
                        return FilterTree.Expression.Create(FilterOperator.And, left, right);
                    }

                    case ExpressionType.OrElse:
                    {
                        return FilterTree.Expression.Create(FilterOperator.Or, left, right);
                    }

                    case ExpressionType.And:
                    {
                        return FilterTree.Expression.Create(FilterOperator.BitwiseAnd, left, right);
                    }

                    case ExpressionType.Or:
                    {
                        return FilterTree.Expression.Create(FilterOperator.BitwiseOr, left, right);
                    }
                }
            }
            else if (expression is ConstantExpression constantExpression)
            {
                // The Variant's type info is built from the runtime value, so a boxed int constant
                // becomes an Int32 literal.
                return new FilterTree.Literal(new Variant(constantExpression.Value, NormeTra.UaBase.TypeInfo.Construct(constantExpression.Value)));
            }
            else if (expression is MemberExpression memberExpression)
            {
                return ToFilterTreeAttribute(memberExpression);
            }
            else if (expression is UnaryExpression unaryExpression)
            {
                // The operand is translated first. Unary kinds other than Convert and Not, for
                // example Negate, fall through to the final throw.
                var operand = ToFilterTreeItem(unaryExpression.Operand, namespaceUris);

                switch (unaryExpression.NodeType)
                {
                    case ExpressionType.Convert:
                    {
                        // C# inserts Convert nodes when operand types differ, as in comparing a
                        // ushort property with an int constant. RequiresCast(int, ushort) compares
                        // rank 14 with rank 10, which is a widening, so the operand is returned
                        // without a Cast.
                        if (RequiresCast(unaryExpression.Type, unaryExpression.Operand.Type))
                        {
                            // The Cast operator takes the data type id of the CLR target type as
                            // its second operand.
                            var literal = new FilterTree.Literal(TypeUtils.GetDataTypeId(unaryExpression.Type));
                            return FilterTree.Expression.Create(FilterOperator.Cast, operand, literal);
                        }

                        return operand;
                    }

                    case ExpressionType.Not:
                    {
                        return FilterTree.Expression.Create(FilterOperator.Not, operand);
                    }
                }
            }
            else if (expression is MethodCallExpression methodCallExpression)
            {
                // Only instance string methods with exactly one argument are handled here. Any
                // such method other than Contains, StartsWith or EndsWith throws.
                if (methodCallExpression.Method.DeclaringType == typeof(string) &&
                    !methodCallExpression.Method.IsStatic && methodCallExpression.Arguments.Count == 1)
                {
                    switch (methodCallExpression.Method.Name)
                    {
                        case "Contains":
                        case "StartsWith":
                        case "EndsWith":
                            {
                                // The string instance being searched, usually an event property,
                                // becomes the left side of the Like.
                                var left = ToFilterTreeItem(methodCallExpression.Object, namespaceUris);

                                if (left == null)
                                {
                                    throw new NotSupportedException($"Unsupported expression {methodCallExpression}");
                                }

                                // The argument must reduce to a string constant. Its own wildcard
                                // characters are escaped so they match literally, then % is added
                                // around it: StartsWith("50%") gives the pattern "50\%%" and
                                // Contains("a") gives "%a%".
                                string value = EscapeForLike(ExpressionEvaluator.GetConstantValue<string>(
                                    methodCallExpression.Arguments[0]));

                                if (methodCallExpression.Method.Name == "StartsWith")
                                {
                                    value = value + "%";
                                }
                                else if (methodCallExpression.Method.Name == "EndsWith")
                                {
                                    value = "%" + value;
                                }
                                else
                                {
                                    value = "%" + value + "%";
                                }

                                var right = new FilterTree.Literal(value);

                                return FilterTree.Expression.Create(FilterOperator.Like, left, right);
                            }

                        default:
                            throw new NotSupportedException($"Unsupported expression: {expression}");
                    }
                }

                // A parameterless instance ToString, on strings included, becomes a Cast to the
                // String data type. The object must be a member path that ToFilterTreeAttribute
                // accepts, otherwise that method throws.
                if (!methodCallExpression.Method.IsStatic)
                {
                    if (methodCallExpression.Method.Name == "ToString")
                    {
                        var left = ToFilterTreeAttribute(methodCallExpression.Object);
                        var right = new FilterTree.Literal(DataTypeIds.String);
                        return FilterTree.Expression.Create(FilterOperator.Cast, left, right);
                    }
                }

                // Unlike the string methods, TypeUtils.Like passes its pattern through without
                // escaping, so caller-supplied wildcards keep their meaning.
                if (methodCallExpression.Method.DeclaringType == typeof(TypeUtils))
                {
                    if (methodCallExpression.Method.Name == "Like")
                    {
                        var left = ToFilterTreeItem(methodCallExpression.Arguments[0], namespaceUris);
                        var right = ToFilterTreeItem(methodCallExpression.Arguments[1], namespaceUris);
                        return FilterTree.Expression.Create(FilterOperator.Like, left, right);
                    }
                }

                // EventQuery.IsOfType is accepted only when the first argument is the event
                // parameter itself. The second argument is translated and becomes the single
                // operand of OfType.
                if (methodCallExpression.Method.DeclaringType == typeof(EventQuery))
                {
                   if (methodCallExpression.Method.Name == "IsOfType")
                   {
                        if (methodCallExpression.Arguments[0] is ParameterExpression)
                        {
                            var operand = ToFilterTreeItem(methodCallExpression.Arguments[1], namespaceUris);
                            return FilterTree.Expression.Create(FilterOperator.OfType, operand);
                        }
                        else
                        {
                            throw new NotSupportedException(
                                "Type checks with EventQuery.IsOfType() are only possible for the event entity.");
                        }
                    }
               }
            }
            else if (expression is TypeBinaryExpression typeBinaryExpression)
            {
                // A C# is-check on the event parameter becomes OfType. The tested type must carry
                // UaTypeDefinitionAttribute, and its expanded id is resolved to a NodeId through
                // the namespace table. An is-check on any other expression falls through to the
                // final throw.
                if (typeBinaryExpression.Expression is ParameterExpression)
                {
                    var attribute = typeBinaryExpression.TypeOperand
                        .GetCustomAttributes(true).OfType<UaTypeDefinitionAttribute>().FirstOrDefault();

                    if (attribute == null)
                    {
                        throw new InvalidOperationException(
                            $"The type {typeBinaryExpression.TypeOperand} is missing the {nameof(UaTypeDefinitionAttribute)}.");
                    }

                    var typeNodeId = new FilterTree.Literal(ExpandedNodeId.ToNodeId(attribute.ExpandedNodeId, namespaceUris));
                    return FilterTree.Expression.Create(FilterOperator.OfType, typeNodeId);
                }
            }

            // Reached by unhandled node kinds and by handled kinds whose operator or method
            // matched none of the cases above.
            throw new NotSupportedException($"Unsupported expression: {expression}");
        }

        /// <summary>
        /// Checks if a cast is required for an expression.
        /// </summary>
        /// <param name="targetType">The target type.</param>
        /// <param name="sourceType">The source type.</param>
        /// <returns></returns>
        private static bool RequiresCast(Type targetType, Type sourceType)
        {
            // Ranks above 6 are Boolean and numeric types, ranks below 6 are string and identifier
            // types, and 0 means unranked. For example, int to short (14 to 11) needs a Cast,
            // ushort to int (10 to 14) does not, and string to bool (5 to 7) does. An unranked
            // type on either side, such as DateTime, always gets a Cast.
            int source = GetDataTypeRank(sourceType);
            int target = GetDataTypeRank(targetType);

            // cannot cast because these types are not built-in DataTypes
            if (source == 0 || target == 0)
            {
                return true;
            }

            // cannot cast between string and numeric types
            if ((target > 6 && source < 6) ||
                (target < 6 && source > 6))
            {
                return true;
            }

            // the source datatype is bigger than the target datatype (eg. int -> short)
            if (source > target)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns an absolute rank for a built-in DataType.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static int GetDataTypeRank(Type type)
        {
            // Larger ranks are wider types within each group. No type has rank 6, which is the
            // boundary RequiresCast uses to separate the groups.
            if (type == typeof(Double))
            {
                return 18;
            }

            if (type == typeof(Single))
            {
                return 17;
            }

            if (type == typeof(Int64))
            {
                return 16;
            }

            if (type == typeof(UInt64))
            {
                return 15;
            }

            if (type == typeof(Int32))
            {
                return 14;
            }

            if (type == typeof(UInt32))
            {
                return 13;
            }

            if (type == typeof(Int16))
            {
                return 11;
            }

            if (type == typeof(UInt16))
            {
                return 10;
            }

            if (type == typeof(SByte))
            {
                return 9;
            }

            if (type == typeof(Byte))
            {
                return 8;
            }

            if (type == typeof(Boolean))
            {
                return 7;
            }

            if (type == typeof(String))
            {
                return 5;
            }

            if (type == typeof(ExpandedNodeId))
            {
                return 4;
            }

            if (type == typeof(NodeId))
            {
                return 3;
            }

            if (type == typeof(LocalizedText))
            {
                return 2;
            }

            if (type == typeof(QualifiedName))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Escapes the '%' and '\' characters in a string so that it can be used in an OPC UA Like expression.
        /// </summary>
        /// <param name="txt">The text.</param>
        /// <returns></returns>
        private static string EscapeForLike(string txt)
        {
            // The backslash is doubled first, so the backslashes added by the later replacements
            // are not doubled again. For example "a_b[1]" becomes "a\_b\[1\]".
            return new StringBuilder(txt).
                 Replace(@"\", @"\\").
                 Replace("%", @"\%").
                 Replace("_", @"\_").
                 Replace("[", @"\[").
                 Replace("]", @"\]").
                 ToString();
        }
                
        /// <summary>
        /// Converts a member expression to a FilterTree.Attribute.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns></returns>
        private static FilterTree.Attribute ToFilterTreeAttribute(Expression expression)
        {
            // check for a localized text expression.
            if (expression is MemberExpression memberExpression)
            {
                // e.Message.Text or a QualifiedName's Name is cut back to the whole LocalizedText
                // or QualifiedName member, so the operand names that field of the event rather
                // than a structure field.
                if ((memberExpression.Expression.Type == typeof(LocalizedText) && memberExpression.Member.Name == "Text") ||
                    (memberExpression.Expression.Type == typeof(QualifiedName) && memberExpression.Member.Name == "Name"))
                {
                    expression = memberExpression.Expression;
                }
            }

            UaTypeDefinitionAttribute attribute;
            // The browse path is collected from leaf to root. The attribute id comes from the
            // first member visited, the leaf. declaringType holds the declaring type of the member
            // closest to the parameter, and memberType holds a cast type seen after it.
            var browsePath = new List<AbsoluteName>();
            uint attributeId = 0;
            Type declaringType = null;
            Type memberType = null;

            // create a structure resolver path to process
            var item = expression;
            // Walks from the accessed member inward to the parameter. For example, for e.A.B with
            // both members declared, B sets the attribute id, then "B" and "A" are added, and the
            // later reversal gives A/B.
            for (; !(item is ParameterExpression); )
            {
                // process a member access
                if (item is MemberExpression member &&
                    TryGetAttributeAndName(member.Member, out AbsoluteName relativeName, out uint currentAttributeId) &&
                    relativeName != null)
                {
                    if (browsePath.Count == 0)
                    {
                        attributeId = currentAttributeId;
                    }

                    browsePath.Add(relativeName);
                    item = member.Expression;
                    memberType = null;
                    declaringType = member.Member.DeclaringType;
                }
                else // an expression can also describe a type cast.
                if (item is UnaryExpression unaryExpression && item.NodeType == ExpressionType.Convert)
                {
                    // In ((SomeType)e).Prop the cast is met after Prop, so memberType becomes
                    // SomeType. A member visited later clears it again, so only a cast directly
                    // above the parameter survives.
                    item = unaryExpression.Operand;
                    memberType = unaryExpression.Type;
                }
                else
                {
                    if (item is MemberExpression)
                    {
                        throw new NotSupportedException(
                            "The access to structure field (" + item.ToString() + ") in WhereClauses is not supported by the OPC UA specification. ");
                    }

                    throw new NotSupportedException("The expression (" + item.ToString() + ") is not supported.");
                }
            }

            // The type definition is taken from a cast directly on the parameter first, then from
            // the declaring type of the innermost member, then from the parameter type.
            var attributes = (memberType ?? declaringType ?? ((ParameterExpression)item).Type).GetCustomAttributes(true);
            attribute = attributes.OfType<UaTypeDefinitionAttribute>().FirstOrDefault();

            // null is returned instead of throwing when the chosen type has no type definition id.
            if (attribute == null || attribute.ExpandedNodeId == null)
            {
                return null;
            }

            // The path was built leaf first, so reversing gives the root-to-leaf order.
            browsePath.Reverse();

            return new FilterTree.Attribute()
            {
                AttributeId = attributeId,
                BrowsePath = browsePath,
                TypeDefinitionId = attribute.ExpandedNodeId
            };
        }

        /// <summary>
        /// Returns true if a member has a UaInstanceDeclarationAttribute.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="name">The name.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <returns></returns>
        private static bool TryGetAttributeAndName(MemberInfo member, out AbsoluteName name, out uint attributeId)
        {
            // Only properties and fields can carry an instance declaration. Methods and other
            // members are rejected.
            if (!(member is PropertyInfo || member is FieldInfo))
            {
                name = null;
                attributeId = 0;
                return false;
            }

            var attributes = member.GetCustomAttributes(false);
            var attribute = attributes.OfType<UaInstanceDeclarationAttribute>().FirstOrDefault();

            if (attribute == null)
            {
                name = null;
                attributeId = 0;
                return false;
            }
            
            // An attribute marked IsValue, or with AttributeId left at 0, reads the Value
            // attribute. Otherwise its explicit attribute id is used.
            attributeId = (attribute.IsValue || attribute.AttributeId == 0)
                    ? (uint)AttributeIds.Value
                    : attribute.AttributeId;

            // The name is null for attribute-only members while the method still returns true. The
            // caller treats that null name as a rejection.
            name = GetAbsoluteName(member.Name, attribute);
            return true;
        }

        /// <summary>
        /// Returns the absolute name for a member.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        private static AbsoluteName GetAbsoluteName(string name, UaInstanceDeclarationAttribute attribute)
        {
            // Members mapped to a node attribute add no browse path element, so they have no name.
            if (attribute.IsAttribute)
            {
                return null;
            }

            // Without explicit settings the member name is used as browse name, in the OPC UA base
            // namespace.
            string browseName = attribute.BrowseName ?? name;
            string namespaceUri = attribute.NamespaceUri ?? Namespaces.OpcUa;

            return new AbsoluteName(browseName, namespaceUri);
        }
        #endregion
    }
    #endregion

    #region SelectExpression Class
    /// <summary>
    /// Describes how to extract the attribute values for a node or event and how to convert the results into an instance.
    /// </summary>
    /// <typeparam name="TResult">The type of the instance.</typeparam>
    internal class SelectExpression<TResult>
    {
        /// <summary>
        /// The mapping of the selected attributes.
        /// </summary>
        public List<SelectMapping> Mapping { get; set; }

        /// <summary>
        /// The lambda to use to convert the results into an instance.
        /// </summary>
        public Func<VariantCollection, TResult> Selector { get; set; }
    }

    /// <summary>
    /// Describes a mapping between an events field and an attribute.
    /// </summary>
    internal class SelectMapping
    {
        /// <summary>
        /// The type definition.
        /// </summary>
        public ExpandedNodeId TypeDefinitionId { get; set; }

        /// <summary>
        /// The browse path.
        /// </summary>
        public List<AbsoluteName> BrowsePath { get; set; }

        /// <summary>
        /// The attribute to read.
        /// </summary>
        public uint AttributeId { get; set; }

        /// <summary>
        /// The index range to read.
        /// </summary>
        public string IndexRange { get; set; }

        /// <summary>
        /// The type of the value.
        /// </summary>
        public Type Type { get; set; }
    }
    #endregion
}
