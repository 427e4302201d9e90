using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of ManAddrIfSubtype.
    /// </summary>
    /// <remarks>
    /// Contains a list of allowed management address interface subtypes used in v2.0 of the LLDP specs. The value of each interface type is defined in the IANA Address Family Numbers list.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfManAddrIfSubtype", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ManAddrIfSubtype")]
    public class ManAddrIfSubtypeCollection : System.Collections.Generic.List<ManAddrIfSubtype>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ManAddrIfSubtypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ManAddrIfSubtypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ManAddrIfSubtypeCollection(System.Collections.Generic.IEnumerable<ManAddrIfSubtype> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ManAddrIfSubtypeCollection(ManAddrIfSubtype[] values)
        {
            if (values != null)
            {
                // The List constructor copies the elements into new storage. Later writes to the
                // caller's array do not show up in this collection, and the reverse also holds.
                return new ManAddrIfSubtypeCollection(values);
            }

            // A null array becomes an empty collection, not null. Callers that assign an array
            // through this conversion always get a usable list, so a missing array and a
            // zero-length array look the same afterwards.
            return new ManAddrIfSubtypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ManAddrIfSubtype[](ManAddrIfSubtypeCollection values)
        {
            if (values != null)
            {
                // ToArray returns a new array. Writing to it leaves the collection unchanged, and
                // an empty collection gives a zero-length array, not null.
                return values.ToArray();
            }

            // This direction keeps null as null, unlike the implicit conversion above. A null
            // array converted to a collection and back therefore comes out as an empty array, not
            // null. Code that tests the result for null must not rely on a round trip.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity is preset to the current count, so the adds below never grow the
            // backing array. An empty source gives an empty clone with zero capacity.
            ManAddrIfSubtypeCollection clone = new ManAddrIfSubtypeCollection(this.Count);

            // The loop reads Count on each pass, so the source must not be changed by another
            // thread while it runs.
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone and is cast back to the element type.
                // The result's type must match, or the cast throws partway through and no clone is
                // returned. Adding at the end in index order keeps the clone in the same order as
                // the source, duplicates included.
                clone.Add((ManAddrIfSubtype)TypeUtils.Clone(this[ii]));
            }

            // The result is typed as object to satisfy ICloneable, so callers cast it back to
            // ManAddrIfSubtypeCollection.
            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of MessageSecurityMode.
    /// </summary>
    /// <remarks>
    /// Code  Name          Description
    /// 0     Invalid       The MessageSecurityMode is invalid.
    /// 1     None          No security is applied.
    /// 2     Sign          All messages are signed but not encrypted.
    /// 3     SignAndEncrypt
    ///               All messages are encrypted and signed.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfMessageSecurityMode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="MessageSecurityMode")]
    public class MessageSecurityModeCollection : System.Collections.Generic.List<MessageSecurityMode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public MessageSecurityModeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public MessageSecurityModeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public MessageSecurityModeCollection(System.Collections.Generic.IEnumerable<MessageSecurityMode> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator MessageSecurityModeCollection(MessageSecurityMode[] values)
        {
            if (values != null)
            {
                // The elements are copied, so the collection does not share storage with the array
                // passed in.
                return new MessageSecurityModeCollection(values);
            }

            // Null maps to an empty collection here. The explicit conversion below instead maps
            // null to null.
            return new MessageSecurityModeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator MessageSecurityMode[](MessageSecurityModeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // This is asymmetric with the implicit conversion: null stays null, so a null array
            // does not survive a round trip through the collection.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity equals the source count, so the clone never reallocates while it is
            // filled. For example, 3 elements give capacity 3.
            MessageSecurityModeCollection clone = new MessageSecurityModeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are cloned one by one in source order. The cast must match what
                // TypeUtils.Clone returns, or Clone throws before returning.
                clone.Add((MessageSecurityMode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of ModelChangeStructureVerbMask.
    /// </summary>
    /// <remarks>
    /// This bit mask defines the kind of change that took place on a view or each returned reference respectively.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfModelChangeStructureVerbMask", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ModelChangeStructureVerbMask")]
    public class ModelChangeStructureVerbMaskCollection : System.Collections.Generic.List<ModelChangeStructureVerbMask>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ModelChangeStructureVerbMaskCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ModelChangeStructureVerbMaskCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ModelChangeStructureVerbMaskCollection(System.Collections.Generic.IEnumerable<ModelChangeStructureVerbMask> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ModelChangeStructureVerbMaskCollection(ModelChangeStructureVerbMask[] values)
        {
            if (values != null)
            {
                // The array is copied; later changes to it do not reach the collection.
                return new ModelChangeStructureVerbMaskCollection(values);
            }

            // A null array gives an empty collection, never null.
            return new ModelChangeStructureVerbMaskCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ModelChangeStructureVerbMask[](ModelChangeStructureVerbMaskCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null stays null in this direction, unlike the implicit conversion.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity is fixed at the current count so the adds below do not reallocate.
            ModelChangeStructureVerbMaskCollection clone = new ModelChangeStructureVerbMaskCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The per-element clone keeps index order and any duplicate values.
                clone.Add((ModelChangeStructureVerbMask)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of MonitoringMode.
    /// </summary>
    /// <remarks>
    /// Code  Name    Description
    ///  0    Disabled   The item being monitored is not sampled or evaluated, and Notifications are not generated or queued.
    ///  1    Sampling    The item being monitored is sampled at the interval specified, but Notifications are not generated or queued.
    ///  2    Reporting    The item being monitored is sampled at the interval specified, and Notifications are generated and queued.
    ///  
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfMonitoringMode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="MonitoringMode")]
    public class MonitoringModeCollection : System.Collections.Generic.List<MonitoringMode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public MonitoringModeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public MonitoringModeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public MonitoringModeCollection(System.Collections.Generic.IEnumerable<MonitoringMode> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator MonitoringModeCollection(MonitoringMode[] values)
        {
            if (values != null)
            {
                return new MonitoringModeCollection(values);
            }

            // A null array yields an empty collection, so the result of the implicit conversion is
            // never null.
            return new MonitoringModeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator MonitoringMode[](MonitoringModeCollection values)
        {
            if (values != null)
            {
                // This is a fresh array; writing to it does not change the collection.
                return values.ToArray();
            }

            // Unlike the implicit conversion, this returns null for a null collection.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            MonitoringModeCollection clone = new MonitoringModeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are cloned in index order; the cast back to MonitoringMode must match
                // the type TypeUtils.Clone returns.
                clone.Add((MonitoringMode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of NodeAttributesMask.
    /// </summary>
    /// <remarks>
    /// A Bit mask that specifies which Attributes are to be read.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfNodeAttributesMask", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NodeAttributesMask")]
    public class NodeAttributesMaskCollection : System.Collections.Generic.List<NodeAttributesMask>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public NodeAttributesMaskCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public NodeAttributesMaskCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public NodeAttributesMaskCollection(System.Collections.Generic.IEnumerable<NodeAttributesMask> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NodeAttributesMaskCollection(NodeAttributesMask[] values)
        {
            if (values != null)
            {
                return new NodeAttributesMaskCollection(values);
            }

            // A null array maps to an empty collection rather than null.
            return new NodeAttributesMaskCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NodeAttributesMask[](NodeAttributesMaskCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection maps to a null array, so null is not preserved across a round trip
            // that starts from an array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count avoids growth of the backing array during the loop.
            NodeAttributesMaskCollection clone = new NodeAttributesMaskCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is cloned separately and added in source order.
                clone.Add((NodeAttributesMask)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of NodeClass.
    /// </summary>
    /// <remarks>
    /// A mask specifying the class of the node. NodeClass NodeClass Value NodeClass Notes
    ///   0 Unspecified   used with unknown node classes in event notifications
    ///   1 Object        Notes refer to the specification
    ///   2 Variable      Notes refer to the specification
    ///   4 Method        Notes refer to the specification
    ///   8 ObjectType    Notes refer to the specification
    ///  16 VariableType  Notes refer to the specification
    ///  32 ReferenceType Notes refer to the specification
    ///  64 DataType      Notes refer to the specification
    /// 128 View          Notes refer to the specification
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfNodeClass", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NodeClass")]
    public class NodeClassCollection : System.Collections.Generic.List<NodeClass>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public NodeClassCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public NodeClassCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public NodeClassCollection(System.Collections.Generic.IEnumerable<NodeClass> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NodeClassCollection(NodeClass[] values)
        {
            if (values != null)
            {
                return new NodeClassCollection(values);
            }

            // A null array produces an empty collection.
            return new NodeClassCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NodeClass[](NodeClassCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection produces a null array, the opposite choice from the implicit
            // conversion.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            NodeClassCollection clone = new NodeClassCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The clone keeps source order; a failed cast stops the copy and nothing is
                // returned.
                clone.Add((NodeClass)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of PerformUpdateType.
    /// </summary>
    /// <remarks>
    /// The way the server applies the request when inserting or replacing historical value(s).
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfPerformUpdateType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="PerformUpdateType")]
    public class PerformUpdateTypeCollection : System.Collections.Generic.List<PerformUpdateType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public PerformUpdateTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public PerformUpdateTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public PerformUpdateTypeCollection(System.Collections.Generic.IEnumerable<PerformUpdateType> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator PerformUpdateTypeCollection(PerformUpdateType[] values)
        {
            if (values != null)
            {
                return new PerformUpdateTypeCollection(values);
            }

            // A missing array becomes an empty collection, never null.
            return new PerformUpdateTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator PerformUpdateType[](PerformUpdateTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null passes through unchanged here, unlike the implicit conversion.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            PerformUpdateTypeCollection clone = new PerformUpdateTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are cloned in order into a list presized to the source count.
                clone.Add((PerformUpdateType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of PortIdSubtype.
    /// </summary>
    /// <remarks>
    /// Contains a list of allowed port ID subtypes used in v2.0 of the LLDP specs.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfPortIdSubtype", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="PortIdSubtype")]
    public class PortIdSubtypeCollection : System.Collections.Generic.List<PortIdSubtype>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public PortIdSubtypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public PortIdSubtypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public PortIdSubtypeCollection(System.Collections.Generic.IEnumerable<PortIdSubtype> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator PortIdSubtypeCollection(PortIdSubtype[] values)
        {
            if (values != null)
            {
                return new PortIdSubtypeCollection(values);
            }

            // A null array yields an empty collection.
            return new PortIdSubtypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator PortIdSubtype[](PortIdSubtypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null, not an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            PortIdSubtypeCollection clone = new PortIdSubtypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The clone preserves element order and duplicates from the source.
                clone.Add((PortIdSubtype)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of RedundancySupport.
    /// </summary>
    /// <remarks>
    /// Type that describes the redundancy capabilities of the Server.
    /// If a vendor provides a custom subtype of the Redundancy type this DataType is used to provide additional information about the redundancy mode.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfRedundancySupport", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="RedundancySupport")]
    public class RedundancySupportCollection : System.Collections.Generic.List<RedundancySupport>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public RedundancySupportCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public RedundancySupportCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public RedundancySupportCollection(System.Collections.Generic.IEnumerable<RedundancySupport> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator RedundancySupportCollection(RedundancySupport[] values)
        {
            if (values != null)
            {
                return new RedundancySupportCollection(values);
            }

            // A null array yields an empty collection.
            return new RedundancySupportCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator RedundancySupport[](RedundancySupportCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null; only the implicit conversion substitutes an empty
            // value.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            RedundancySupportCollection clone = new RedundancySupportCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are copied in index order into a clone sized to the source count.
                clone.Add((RedundancySupport)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of RedundantServerMode.
    /// </summary>
    /// <remarks>
    /// The availability mode of a redundant server.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfRedundantServerMode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="RedundantServerMode")]
    public class RedundantServerModeCollection : System.Collections.Generic.List<RedundantServerMode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public RedundantServerModeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public RedundantServerModeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public RedundantServerModeCollection(System.Collections.Generic.IEnumerable<RedundantServerMode> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator RedundantServerModeCollection(RedundantServerMode[] values)
        {
            if (values != null)
            {
                return new RedundantServerModeCollection(values);
            }

            // A null array yields an empty collection.
            return new RedundantServerModeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator RedundantServerMode[](RedundantServerModeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            RedundantServerModeCollection clone = new RedundantServerModeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is cloned and appended in the same order as the source.
                clone.Add((RedundantServerMode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of SecurityTokenRequestType.
    /// </summary>
    /// <remarks>
    /// Code  Name  Description
    /// 0 Issue Creates a new SecurityToken for a new SecureChannel.
    /// 1 Renew Creates a new SecurityToken for an existing SecureChannel.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfSecurityTokenRequestType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SecurityTokenRequestType")]
    public class SecurityTokenRequestTypeCollection : System.Collections.Generic.List<SecurityTokenRequestType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SecurityTokenRequestTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public SecurityTokenRequestTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public SecurityTokenRequestTypeCollection(System.Collections.Generic.IEnumerable<SecurityTokenRequestType> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator SecurityTokenRequestTypeCollection(SecurityTokenRequestType[] values)
        {
            if (values != null)
            {
                return new SecurityTokenRequestTypeCollection(values);
            }

            // A null array yields an empty collection.
            return new SecurityTokenRequestTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator SecurityTokenRequestType[](SecurityTokenRequestTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null, so code converting back must handle null separately.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SecurityTokenRequestTypeCollection clone = new SecurityTokenRequestTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The cast back to SecurityTokenRequestType must match what TypeUtils.Clone
                // returns.
                clone.Add((SecurityTokenRequestType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of ServerState.
    /// </summary>
    /// <remarks>
    /// Defines values that represent the state of the server.
    /// 
    /// ServerState Codes
    /// ServerState Type    Code
    ///  RUNNING            0
    ///  FAILED             1
    ///  NOCONFIGURATION    2
    ///  SUSPENDED          3
    ///  SHUTDOWN           4
    ///  TEST               5
    ///  COMMUNICATIONFAULT 6
    ///  UNKNOWN            7
    /// 
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfServerState", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ServerState")]
    public class ServerStateCollection : System.Collections.Generic.List<ServerState>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ServerStateCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ServerStateCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public ServerStateCollection(System.Collections.Generic.IEnumerable<ServerState> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ServerStateCollection(ServerState[] values)
        {
            if (values != null)
            {
                return new ServerStateCollection(values);
            }

            // A null array yields an empty collection.
            return new ServerStateCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ServerState[](ServerStateCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ServerStateCollection clone = new ServerStateCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Source order is kept, so index ii in the clone matches index ii in this list.
                clone.Add((ServerState)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of SortOrderType.
    /// </summary>
    /// <remarks>
    /// Code  Name   Description
    ///  -1    Descending The array of elements is to be sorted in descending order.
    ///   0    Unsorted   The array of elements is unsorted.
    ///   1    Ascending  The array of elements is to be sorted in ascending order
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfSortOrderType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="SortOrderType")]
    public class SortOrderTypeCollection : System.Collections.Generic.List<SortOrderType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public SortOrderTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public SortOrderTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public SortOrderTypeCollection(System.Collections.Generic.IEnumerable<SortOrderType> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator SortOrderTypeCollection(SortOrderType[] values)
        {
            if (values != null)
            {
                return new SortOrderTypeCollection(values);
            }

            // A null array yields an empty collection.
            return new SortOrderTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator SortOrderType[](SortOrderTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SortOrderTypeCollection clone = new SortOrderTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each value is cloned unchanged in position, whatever its sign.
                clone.Add((SortOrderType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of StructureType.
    /// </summary>
    /// <remarks>
    /// The type of the structure.  The type is DataTypeDefinition dependent.
    /// Table 11 defines the supported StructureTypes.
    /// Table 11 - DataTypeDefinition Table
    /// Name                 Symbolic Id         Description
    ///   0 Structure              NODEID_STRUCTURE          The structure that is composed of Variables.
    ///   1 StructureWithOptionalFields  NODEID_STRUCTURE_WITH_OPTIONAL_FIELDS
    ///                   The Structure Has Optional members.
    ///   2 Union              NODEID_UNION          The defines an enumerated type of sub data types a
    ///                   given variable can have at a give point in time.
    ///                   Please note the NodeClass of the DataType is Data_DataType,
    ///                   thus the command can only can be applied on a variable node whose
    ///                   DataType is of type Union DataType.
    ///  
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfStructureType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="StructureType")]
    public class StructureTypeCollection : System.Collections.Generic.List<StructureType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public StructureTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public StructureTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public StructureTypeCollection(System.Collections.Generic.IEnumerable<StructureType> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator StructureTypeCollection(StructureType[] values)
        {
            if (values != null)
            {
                return new StructureTypeCollection(values);
            }

            // A null array yields an empty collection.
            return new StructureTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator StructureType[](StructureTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            StructureTypeCollection clone = new StructureTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are cloned in order into a list presized to Count.
                clone.Add((StructureType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of TimestampsToReturn.
    /// </summary>
    /// <remarks>
    /// A code indicating what timestamps to return from Services.  The TimestampsToReturn Values are defined in Table 20.
    /// 
    /// Table 20  TimestampsToReturn Values
    /// Value     Name                 Description
    ///    0       Source              Return the source timestamp.
    ///                   A Attributes have no source timestamp.
    ///                   Therefore, a Server shall return a Bad_TimestampNotSupported StatusCode for all Attribute values when Source timestamps is requested.
    ///    1       Server              Return the Server timestamp.
    ///    2       Both                Return both the source and Server timestamps.
    ///    3       Neither             Return neither timestamp.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfTimestampsToReturn", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="TimestampsToReturn")]
    public class TimestampsToReturnCollection : System.Collections.Generic.List<TimestampsToReturn>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public TimestampsToReturnCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public TimestampsToReturnCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public TimestampsToReturnCollection(System.Collections.Generic.IEnumerable<TimestampsToReturn> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator TimestampsToReturnCollection(TimestampsToReturn[] values)
        {
            if (values != null)
            {
                return new TimestampsToReturnCollection(values);
            }

            // A null array yields an empty collection.
            return new TimestampsToReturnCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator TimestampsToReturn[](TimestampsToReturnCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            TimestampsToReturnCollection clone = new TimestampsToReturnCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // The clone keeps element order; the cast must match the cloned value's type.
                clone.Add((TimestampsToReturn)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }

    /// <summary>
    /// A collection of TrustListMasks.
    /// </summary>
    /// <remarks>
    /// A bit mask indicating which TrustList fields should be returned by the Server.
    /// If this parameter is 0, the Server shall return all TrustList fields. If a specific field is specified no flags,
    /// only that specific field shall be returned.
    /// 
    /// Location in UA namespace is 'http://opcfoundation.org/UA/2008/02/Types.xsd'.
    /// </remarks>
    [CollectionDataContractAttribute(Name = "ListOfTrustListMasks", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="TrustListMasks")]
    public class TrustListMasksCollection : System.Collections.Generic.List<TrustListMasks>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public TrustListMasksCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public TrustListMasksCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public TrustListMasksCollection(System.Collections.Generic.IEnumerable<TrustListMasks> collection) : base(collection) {}
        #endregion

        #region Declarations

        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator TrustListMasksCollection(TrustListMasks[] values)
        {
            if (values != null)
            {
                return new TrustListMasksCollection(values);
            }

            // A null array yields an empty collection, so an empty mask list and a missing one
            // convert alike.
            return new TrustListMasksCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator TrustListMasks[](TrustListMasksCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection yields null, unlike the implicit conversion.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity equals the source count, so filling the clone does not reallocate.
            TrustListMasksCollection clone = new TrustListMasksCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each mask value is cloned separately and added in source order.
                clone.Add((TrustListMasks)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
