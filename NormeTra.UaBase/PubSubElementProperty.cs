using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Describes a property of a Variable (e.g. Channel, ProtocolProperty, DataSetWriter). Mirrors the in-memory representation of PubSubConfigurationDataType.Property.
    /// </summary>
    public class PubSubElementProperty
    {
        /// <summary>
        /// Creates empty instance.
        /// </summary>
        public PubSubElementProperty() { }

        /// <summary>
        /// Copies an instance; the arrays are shared with the source, not copied.
        /// </summary>
        /// <param name="template">Source</param>
        public PubSubElementProperty(PubSubElementProperty template)
        {
            // A null template throws NullReferenceException here.
            NodeId = template.NodeId;
            Key = template.Key;
            Value = template.Value;
            Description = template.Description;
            PossibleValues = template.PossibleValues;
            SupportedTransportProfiles = template.SupportedTransportProfiles;
        }


        /// <summary>
        /// A NodeId identifies the property (e.g. from the mapping of a pubsub-type configuration). Can be null if unknown (e.g. because of XML configuration).
        /// </summary>
        public NodeId NodeId { get; set; }

        /// <summary>
        /// A human-readable technical key for the property (e.g. "Hostname"), which does not change with language settings.
        /// </summary>
        public QualifiedName Key { get; set; }

        /// <summary>
        /// Actual value of the property (e.g. configured by user).
        /// </summary>
        public Variant Value { get; set; }

        /// <summary>
        /// Human-readable description of the property, can be null if not specified or loaded from config file.
        /// </summary>
        public LocalizedText Description { get; set; }

        /// <summary>
        /// Typically on writable properties that have less possible values than a udt can represent values in an enum.
        /// E.g. DataType.QosCategoryEnum, can't represent ByRate and BestEffort, since 0 is used "undefined".
        /// Can be null.
        /// Available via information model property "PossibleValues".
        /// </summary>
        public Variant[] PossibleValues { get; set; }

        /// <summary>
        /// On a TransportProtocol, lists the supported TransportProfiles. Can be null.
        /// </summary>
        public string[] SupportedTransportProfiles { get; set; }



        /// <summary>
        /// Merges multiple PubSubElementProperty lists into one, removing duplicates.
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public static PubSubElementProperty[] Merge(params IEnumerable<PubSubElementProperty>[] properties)
        {
            // Calling with no lists, or with only empty lists, yields an empty array.
            IEnumerable<PubSubElementProperty> merged = Enumerable.Empty<PubSubElementProperty>();
            // A null properties array throws in the foreach, and a null list throws
            // ArgumentNullException in Concat.
            foreach (IEnumerable<PubSubElementProperty> l in properties)
            {
                merged = merged.Concat(l);
            }

            // GroupBy keeps groups in order of first appearance, so for duplicates the first list
            // given wins for Value, Description and the other single fields.
            return merged
                .GroupBy(p => p, new MergeGroupComparer())
                .Select(g =>
                {
                    PubSubElementProperty first = g.First();
                    // Profile arrays are unioned without duplicates, in first-seen order, and the
                    // result is never null: ["A"] plus null plus ["A","B"] gives ["A","B"].
                    return new PubSubElementProperty()
                    {
                        NodeId = first.NodeId,
                        Key = first.Key,
                        Value = first.Value,
                        PossibleValues = first.PossibleValues,
                        Description = first.Description,
                        // Always merge TransportProfiles of all equal properties.
                        SupportedTransportProfiles = g.SelectMany(x => x.SupportedTransportProfiles ?? Enumerable.Empty<string>()).Distinct().ToArray()
                    };
                })
                .ToArray();
        }

        /// <summary>
        /// Two properties are duplicates when NodeId, Key, the underlying value and PossibleValues
        /// match. GetHashCode must use only these same fields, or equal items end up in separate
        /// groups.
        /// </summary>
        private class MergeGroupComparer : IEqualityComparer<PubSubElementProperty>
        {
            public bool Equals(PubSubElementProperty x, PubSubElementProperty y)
            {
                // A null PossibleValues never matches an empty array. Both must be null, or both
                // must hold equal sequences.
                if (x.NodeId == y.NodeId &&
                    x.Key == y.Key &&
                    Equals(x.Value.Value, y.Value.Value) &&
                    ((x.PossibleValues == null && y.PossibleValues == null) ||
                      x.PossibleValues != null && y.PossibleValues != null &&
                      x.PossibleValues.SequenceEqual(y.PossibleValues)))
                {
                    // ignore differences in TransportProfiles and Description
                    return true;
                }

                return false;
            }


            public int GetHashCode(PubSubElementProperty obj)
            {
                // unchecked lets the multiplications wrap on overflow instead of throwing in a
                // checked build.
                unchecked
                {
                    var hashCode = 17;
                    hashCode = ((hashCode * 17483) + obj.NodeId?.GetHashCode()) ?? 0;
                    hashCode = ((hashCode * 17483) + obj.Key?.GetHashCode()) ?? 0;
                    hashCode = ((hashCode * 17483) + obj.Value.Value?.GetHashCode()) ?? 0;
                    // Element order changes the hash, just as order matters for SequenceEqual in
                    // Equals.
                    if (obj.PossibleValues != null)
                    {
                        foreach (UaBase.Variant value in obj.PossibleValues)
                        {
                            hashCode = ((hashCode * 17483) + value.Value?.GetHashCode()) ?? 0;
                        }
                    }

                    return hashCode;
                }
            }
        }
    }
}
