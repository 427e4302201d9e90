using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A unique identifier for a node in the address space.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class NodeId : IComparable, IFormattable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        internal NodeId()
        {
            // Null is built here. Namespace 0 with a null Identifier is the state IsNull tests
            // for, so every value meant to count as null must end in this same state.
            NamespaceIndex = 0;
            IdType = NormeTra.UaBase.IdType.Numeric;
            Identifier = null;
        }

        /// <summary>
        /// Initializes the node id with a numeric value in namespace index 0.
        /// </summary>
        public NodeId(uint id)
        {
            NamespaceIndex = 0;
            IdType = NormeTra.UaBase.IdType.Numeric;

            // Namespace is fixed at 0 here, so 0 alone is the null value: new NodeId(0u) is null.
            if (id == 0)
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <summary>
        /// Initializes the node id with a numeric value in the specified namespace.
        /// </summary>
        public NodeId(uint id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NormeTra.UaBase.IdType.Numeric;

            // Only namespace 0 folds an empty value into a null identifier. In any other namespace
            // the value is kept, so new NodeId(0u, 3) is a real, non-null id.
            if (namespaceIndex == 0 && id == 0)
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <summary>
        /// Initializes the node id with a string value in the specified namespace.
        /// </summary>
        public NodeId(string id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NormeTra.UaBase.IdType.String;

            // In namespace 0, String.Empty and null both become a null identifier and so compare
            // equal. Elsewhere "" and null stay distinct identifiers.
            if (namespaceIndex == 0 && String.IsNullOrEmpty(id))
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <summary>
        /// Initializes the node id with a Guid value in the specified namespace.
        /// </summary>
        public NodeId(Guid id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NormeTra.UaBase.IdType.Guid;

            if (namespaceIndex == 0 && id == Guid.Empty)
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <summary>
        /// Initializes the node id with an opaque byte buffer value in the specified namespace.
        /// </summary>
        public NodeId(byte[] id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = NormeTra.UaBase.IdType.Opaque;

            // Null is tested before Length, so a null buffer does not throw. Outside namespace 0 a
            // null array is stored as it is.
            if (namespaceIndex == 0 && (id == null || id.Length == 0))
            {
                Identifier = null;
            }
            else
            {
                Identifier = id;
            }

            UpdateCache();
        }

        /// <summary>
        /// Initializes the node id with a value converted from a string in the specified namespace.
        /// </summary>
        public NodeId(IdType idType, object id, ushort namespaceIndex)
        {
            NamespaceIndex = namespaceIndex;
            IdType = idType;
            // Unlike the typed constructors, this one checks the boxed value against idType
            // through ToIdentifier. A mismatch throws here instead of later in Equals or
            // CompareTo.
            Identifier = ToIdentifier(idType, id, namespaceIndex);

            UpdateCache();
        }

        /// <summary>
        /// Validates the id and returns the corresponding identifier.
        /// </summary>
        /// <param name="idType">Type of the id.</param>
        /// <param name="id">The id.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        /// <returns></returns>
        internal static object ToIdentifier(IdType idType, object id, ushort namespaceIndex)
        {
            if (id != null)
            {
                switch (idType)
                {
                    case NormeTra.UaBase.IdType.Numeric:
                    {
                        // Unboxing needs the exact type. A boxed int such as (object)5 throws
                        // InvalidCastException even though 5 fits in a uint.
                        uint numericId = (uint)id;

                        if (namespaceIndex == 0 && numericId == 0)
                        {
                            break;
                        }

                        return numericId;
                    }

                    case NormeTra.UaBase.IdType.String:
                    {
                        string stringId = (string)id;

                        if (namespaceIndex == 0 && String.IsNullOrEmpty(stringId))
                        {
                            break;
                        }

                        return stringId;
                    }

                    case NormeTra.UaBase.IdType.Guid:
                    {
                        Guid guidId = (Guid)id;

                        if (namespaceIndex == 0 && guidId == Guid.Empty)
                        {
                            break;
                        }

                        return guidId;
                    }

                    case NormeTra.UaBase.IdType.Opaque:
                    {
                        byte[] bytestringId = (byte[])id;

                        // id is already known to be non-null here, so reading Length cannot throw.
                        // Only an empty array in namespace 0 is folded.
                        if (namespaceIndex == 0 && bytestringId.Length == 0)
                        {
                            break;
                        }

                        return bytestringId;
                    }
                }

                // Reached by the breaks above and by any idType outside the four handled cases,
                // which also come back as null.
                return null;
            }

            // A missing value outside namespace 0 gets the type's empty value so the id stays
            // non-null. Numeric gives 0 and Guid gives Guid.Empty, while String and Opaque still
            // give null.
            if (namespaceIndex != 0)
            {
                switch (idType)
                {
                    case NormeTra.UaBase.IdType.Numeric: { return (uint)0; }
                    case NormeTra.UaBase.IdType.Guid: { return Guid.Empty; }
                }
            }

            return null;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The index for a namespace URI in a namespace table.
        /// </summary>
        public ushort NamespaceIndex { get; internal set; }

        /// <summary>
        /// The type of the node identifier.
        /// </summary>
        public IdType IdType { get; internal set; }

        /// <summary>
        /// The value of the node identifier.
        /// </summary>
        public object Identifier { get; internal set; }
        #endregion

        /// <summary>
        /// Updates the cached members.
        /// </summary>
        internal void UpdateCache()
        {
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [DataMember(Name = "Identifier", Order = 1)]
        internal string IdentifierText
        {
            get
            {
                return Format();
            }

            set
            {
                // Data contract deserialization does not run a constructor, so this setter is the
                // only step that fills the three fields. All three are copied together so they
                // never mix parts of different ids.
                NodeId nodeId = Parse(value);
                NamespaceIndex = nodeId.NamespaceIndex;
                IdType = nodeId.IdType;
                Identifier = nodeId.Identifier;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Returns the same node id instance.
        /// </summary>
        public object Clone()
        {
            // Callers get the same instance back. Any later change through the internal setters is
            // seen by every holder of the clone.
            return this;
        }
        #endregion

        /// <summary>
        /// Tests if two node ids have the same value.
        /// </summary>
        /// <param name="value1">The first value to compare.</param>
        /// <param name="value2">The second value to compare.</param>
        public static bool Equals(object value1, object value2)
        {
            // Being static with two object parameters, this hides Object.Equals, and the
            // unqualified Equals calls in this class resolve here.
            if (value1 == null)
            {
                // Asking value2 keeps the result symmetric: null == NodeId.Null is true, just as
                // NodeId.Null == null is, while new NodeId(5u) == null is false.
                return value2 == null || value2.Equals(value1);
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// Compares two identifiers.
        /// </summary>
        internal static bool AreIdentifiersEqual(
            ushort namespaceIndex1, 
            IdType idType1, 
            object value1, 
            ushort namespaceIndex2, 
            IdType idType2, 
            object value2,
            bool checkForNulls)
        {
            // The namespace is compared before nullness, so a null id in namespace 0 and one in
            // namespace 1 differ.
            if (namespaceIndex1 != namespaceIndex2)
            {
                return false;
            }

            // Two null identifiers are equal whatever their IdType, so new NodeId(0u) equals new
            // NodeId("", 0).
            if (value1 == null || value2 == null)
            {
                return value1 == null && value2 == null;
            }

            if (idType1 != idType2)
            {
                return false;
            }

            switch (idType1)
            {
                case NormeTra.UaBase.IdType.Numeric:
                case NormeTra.UaBase.IdType.String:
                case NormeTra.UaBase.IdType.Guid:
                {
                    // Boxed uint, string and Guid values all compare by value through Equals.
                    return Equals(value1, value2);
                }
            }

            // Opaque and any other IdType land here and must hold byte arrays. These are compared
            // element by element, because array Equals compares references.
            byte[] bytes1 = (byte[])value1;
            byte[] bytes2 = (byte[])value2;

            if (bytes1.Length != bytes2.Length)
            {
                return false;
            }

            for (int ii = 0; ii < bytes1.Length; ii++)
            {
                if (bytes1[ii] != bytes2[ii])
                {
                    return false;
                }
            }

            return true;
        }

        #region Object Overrides

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Any exception inside, such as a failed cast when an Identifier does not match its
            // IdType, is logged and reported as not equal instead of thrown.
            try
            {
                if (Object.ReferenceEquals(this, obj))
                {
                    return true;
                }
    
                if (obj == null)
                {
                    // Equals(null) is true for a null-valued id, so comparisons against a null
                    // reference agree with IsNull.
                    return IsNull(this);
                }
    
                NodeId nodeId = obj as NodeId;
    
                // try extended node id.
                if (nodeId == null)
                {
                    ExpandedNodeId expandedId = obj as ExpandedNodeId;
                    
                    if (expandedId == null)
                    {
                        return false;
                    }
    
                    // An expanded id that names another server or carries a namespace URI never
                    // equals a plain NodeId, even when its index and identifier match.
                    if (expandedId.ServerIndex != 0 || !String.IsNullOrEmpty(expandedId.NamespaceUri))
                    {
                        return false;
                    }
    
                    return AreIdentifiersEqual(NamespaceIndex, IdType, Identifier, expandedId.NamespaceIndex, expandedId.IdType, expandedId.Identifier, true);
                }
    
                return AreIdentifiersEqual(NamespaceIndex, IdType, Identifier, nodeId.NamespaceIndex, nodeId.IdType, nodeId.Identifier, true);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Warning(e, "Unexpected exception in ExtensionObjectId.Equals: {0} == {1}", ToString(), (obj != null)?obj.ToString():null);
                return false;
            }
        }

        /// <summary>
        /// Returns a hash code for the current Object.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 17;

            unchecked
            {
                // 17 * 17483 is 297211, and the next multiply already exceeds int.MaxValue.
                // unchecked lets it wrap instead of throwing in a checked build.
                hashCode = hashCode*17483 + (int)IdType;
                hashCode = hashCode*17483 + NamespaceIndex;

                if (Identifier != null)
                {
                    if (IdType != NormeTra.UaBase.IdType.Opaque)
                    {
                        hashCode = hashCode*17483 + Identifier.GetHashCode();
                    }
                    else
                    {
                        // Opaque ids are hashed over their bytes through ByteString, so two arrays
                        // with equal content, which Equals treats as equal, get the same hash.
                        hashCode = hashCode*17483 + ByteString.GetHashCode((byte[])Identifier);
                    }
                }
            }

            return hashCode;
        }

        /// <summary>
        /// Compares the node id with another object.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // Any id sorts after a null reference.
                return 1;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return 0;
            }

            NodeId nodeId = obj as NodeId;
            if (nodeId != null)
            {
                return CompareTo(NamespaceIndex, nodeId.NamespaceIndex, IdType, nodeId.IdType, Identifier, nodeId.Identifier);
            }

            ExpandedNodeId expandedId = obj as ExpandedNodeId;
            if (expandedId != null)
            {
                // Expanded ids that name a server or carry a namespace URI sort after every
                // NodeId.
                if (expandedId.ServerIndex != 0)
                {
                    return -1;
                }

                if (expandedId.NamespaceUri != null)
                {
                    return -1;
                }

                return CompareTo(NamespaceIndex, expandedId.NamespaceIndex, IdType, expandedId.IdType, Identifier, expandedId.Identifier);
            }

            // Objects of any other type also sort after this id.
            return -1;
        }
        #endregion

        #region IFormattable Members

        /// <summary>
        /// Formats the node id as a string.
        /// </summary>
        public override string ToString()
        {
            return Format();
        }

        /// <summary>
        /// Formats the node id as a string.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null or empty format is accepted. The provider is never used, since output is
            // always invariant.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException();
            }

            return Format();
        }

        /// <summary>
        /// Encodes the node id as a string.
        /// </summary>
        /// <param name="namespaceUris">The namespace uris.</param>
        /// <returns>A string with the URI encoded appropriately.</returns>
        public string ToStringEncoding(IList<string> namespaceUris)
        {
            StringBuilder builder = new StringBuilder();

            // A null table is treated as empty, so every index above 0 then gets the ns= form.
            namespaceUris = namespaceUris ?? Array.Empty<string>();

            string namespaceName = NamespaceIndex > 0 && NamespaceIndex < namespaceUris.Count ? namespaceUris[NamespaceIndex] : null;

            if (!String.IsNullOrEmpty(namespaceName))
            {
                // Reserves room for the 4 characters of "nsu=" plus the closing ';'. A
                // 20-character URI asks for 25, before any growth from escaping.
                builder.EnsureCapacity(builder.Length + namespaceName.Length + 5);
                builder.Append("nsu=");
                ExpandedNodeId.EscapeUri(namespaceName, 0, namespaceName.Length, builder);
                builder.Append(';');
            }
            else if (NamespaceIndex >= namespaceUris.Count && NamespaceIndex > 0)
            {
                builder.Append("ns=");
                builder.Append(NamespaceIndex);
                builder.Append(';');
            }

            // Namespace 0 is passed so that Format does not add its own ns= prefix after the one
            // written above.
            Format(builder, Identifier, IdType, 0);
            return builder.ToString();
        }

        /// <summary>
        /// Formats the node id as a string.
        /// </summary>
        public string Format()
        {
            StringBuilder builder = new StringBuilder();
            Format(builder);
            return builder.ToString();
        }

        /// <summary>
        /// Formats the node id as a string.
        /// </summary>
        public void Format(StringBuilder buffer)
        {
            Format(buffer, Identifier, IdType, NamespaceIndex);
        }

        /// <summary>
        /// Formats a node id as a string and appends it to a buffer.
        /// </summary>
        public static void Format(StringBuilder buffer, object identifier, IdType identifierType, ushort namespaceIndex)
        {
            // write namespace index.
            if (namespaceIndex != 0)
            {
                // Namespace 0 is left out: (Numeric, 85, 0) gives "i=85", and (String, "Pump", 2)
                // gives "ns=2;s=Pump".
                buffer.AppendFormat(CultureInfo.InvariantCulture, "ns={0};", namespaceIndex);
            }

            // write identifier;
            switch (identifierType)
            {
                // An IdType outside these four gets neither a prefix nor identifier text.
                case NormeTra.UaBase.IdType.Numeric: { buffer.Append("i="); break; }
                case NormeTra.UaBase.IdType.String: { buffer.Append("s="); break; }
                case NormeTra.UaBase.IdType.Guid: { buffer.Append("g="); break; }
                case NormeTra.UaBase.IdType.Opaque: { buffer.Append("b="); break; }
            }

            FormatIdentifier(buffer, identifier, identifierType);
        }

        /// <summary>
        /// Parses the specified text description and returns the equivalent node id.
        /// </summary>
        public static NodeId Parse(string text)
        {     
            try
            {              
                if (String.IsNullOrEmpty(text))
                {
                    // This returns the shared Null instance, not a new one, so callers must not
                    // change the result through the internal setters.
                    return Null;
                }

                ushort namespaceIndex = 0;
                
                // check for namespace index.
                if (text.StartsWith("ns=", StringComparison.Ordinal))
                {
                    // The first ';' ends the namespace, so in "ns=2;s=a;b" the identifier is
                    // "a;b".
                    int index = text.IndexOf(';');

                    if (index == -1)
                    {
                        throw new FormatException("Invalid namespace index.");
                    }

                    // Overflow or non-digits, as in "ns=70000;i=1", throw here and are rewrapped
                    // as FormatException below.
                    namespaceIndex = Convert.ToUInt16(text.Substring(3, index - 3), CultureInfo.InvariantCulture);
                    text = text.Substring(index + 1);
                }

                // remove the namespace index and parse remainder.
                return ParseIdentifier(text, namespaceIndex);
            }
            catch (Exception e)
            {
                // If the failure came after the namespace was read, text holds only the part after
                // the first ';'.
                throw new FormatException("String is not a valid NodeId: " + text, e);
            }
        }

        /// <summary>
        /// Parses the specified text description, translates namespaces and returns the equivalent node id.
        /// </summary>
        public static NodeId Parse(string text, NamespaceTable currentNamespaces, NamespaceTable targetNamespaces)
        {
            NodeId nodeId = Parse(text);

            int namespaceIndex = nodeId.NamespaceIndex;

            // Namespace 0 is the same in every table and is never translated.
            if (namespaceIndex != 0)
            {
                namespaceIndex = currentNamespaces.TranslateIndex(namespaceIndex, targetNamespaces);

                // An index with no match in the target table fails with a StatusException, not a
                // FormatException.
                if (namespaceIndex < 0)
                {
                    throw new StatusException(StatusCodes.BadNodeIdInvalid, "Cannot find matching namespace index in target table.");
                }

                // Only reached for a nonzero index, so the shared Null returned for empty text is
                // never changed here.
                nodeId.NamespaceIndex = (ushort)namespaceIndex;
            }

            return nodeId;
        }

        /// <summary>
        /// Parses the string encoding used by the UA DataTypes specification.
        /// </summary>
        /// <param name="text">A string with the encoded URI</param>
        /// <param name="namespaceUris">The namespace uris.</param>
        public static NodeId ParseStringEncoding(string text, IList<string> namespaceUris)
        {
            // text must not be null, because StartsWith is called on it directly, unlike Parse,
            // which maps null to Null.
            namespaceUris = namespaceUris ?? Array.Empty<string>();
            ushort namespaceIndex = 0;
                
            // check for URI.
            if (text.StartsWith("nsu=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');

                if (index == -1)
                {
                    throw new FormatException("Invalid namespace uri.");
                }

                StringBuilder builder = new StringBuilder();

                // unescape value contained in string.
                ExpandedNodeId.UnescapeUri(text, 4, index, builder);

                // find index for URI.
                // retain URI if unknown so that it can be restored inside HandleNamespaceUris.
                string namespaceUri = builder.ToString();
                // IList.IndexOf uses default string equality, so the URI must match exactly, case
                // included.
                int foundIndex = namespaceUris.IndexOf(namespaceUri);

                if (foundIndex >= 0)
                {
                    // remove the URI prefix and parse remainder.
                    text = text.Substring(index + 1);
                    // index of 0 is always matched because it is an empty string.
                    namespaceIndex = (ushort)foundIndex;
                }
                else
                {
                    // return a string id if URI index is unknown.
                    // text contains the full string encoding of nodeid (e.g. "nsu=MyUri;s=MyStringID")
                    // this will be translated to integer index by HandleNamespaceUris because namespace index stays 0.
                    return new NodeId(text, 0);
                }
            }
            else if (text.StartsWith("ns=", StringComparison.Ordinal))
            {
                // can handle this ourselves to avoid confusion.
                return Parse(text);
            }

            // remove the namespace index and parse remainder.
            return ParseIdentifier(text, namespaceIndex);
        }

        /// <summary>
        /// Parses the identifier portion of a node id.
        /// </summary>
        internal static NodeId ParseIdentifier(string text, ushort namespaceIndex)
        {
            // Prefixes are matched ordinally and case-sensitively, so "I=5" is rejected.
            if (text.StartsWith("i=", StringComparison.Ordinal))
            {
                // A negative or too-large number throws from Convert. "i=0" in namespace 0 yields
                // a null identifier.
                return new NodeId(Convert.ToUInt32(text.Substring(2), CultureInfo.InvariantCulture), namespaceIndex);
            }

            if (text.StartsWith("s=", StringComparison.Ordinal))
            {
                return new NodeId(text.Substring(2), namespaceIndex);
            }

            if (text.StartsWith("g=", StringComparison.Ordinal))
            {
                return new NodeId(new Guid(text.Substring(2)), namespaceIndex);
            }

            if (text.StartsWith("b=", StringComparison.Ordinal))
            {
                // "b=" with no data decodes to an empty array, which in namespace 0 becomes a null
                // identifier, matching what Format writes for a null Opaque id.
                return new NodeId(Convert.FromBase64String(text.Substring(2)), namespaceIndex);
            }

            throw new FormatException("Unrecognized identifier type.");
        }
        #endregion

        #region Public Operators

        /// <summary>
        /// Converts a uint to a node id.
        /// </summary>
        public static explicit operator NodeId(uint id)
        {
            // Same as new NodeId(id): 0 becomes the null id.
            return new NodeId(id, 0);
        }

        /// <summary>
        /// Converts a node id to an expanded node id.
        /// </summary>
        public static implicit operator ExpandedNodeId(NodeId id)
        {
            // A null NodeId converts to a null reference, not to a null-valued expanded id.
            if (id == null)
            {
                return null;
            }

            return new ExpandedNodeId(id.IdType, id.Identifier, id.NamespaceIndex);
        }

        /// <summary>
        /// Converts an expanded node id to an node id.
        /// </summary>
        public static explicit operator NodeId(ExpandedNodeId id)
        {
            if (id == null)
            {
                return null;
            }

            if (!String.IsNullOrEmpty(id.NamespaceUri))
            {
                throw new InvalidCastException("Cannot cast an absolute ExpandedNodeId to a NodeId.");
            }

            // This goes through ToIdentifier, so an Identifier that does not match IdType throws
            // InvalidCastException here.
            return new NodeId(id.IdType, id.Identifier, id.NamespaceIndex);
        }

        /// <summary>
        /// A null node id.
        /// </summary>
        public static readonly NodeId Null = new NodeId();

        /// <summary>
        /// Check if the node id is null.
        /// </summary>
        public static bool IsNull(NodeId nodeId)
        {
            // The cast to object keeps this check from calling the overloaded == operator.
            if ((object)nodeId == null)
            {
                return true;
            }

            // Any nonzero namespace makes the id non-null, even when Identifier is null.
            if (nodeId.NamespaceIndex != 0)
            {
                return false;
            }

            return nodeId.Identifier == null;
        }

        /// <summary>
        /// Check if the node id is null.
        /// </summary>
        public static bool IsNull(ExpandedNodeId nodeId)
        {
            if ((object)nodeId == null)
            {
                return true;
            }

            if (nodeId.ServerIndex != 0 || nodeId.NamespaceIndex != 0 || !String.IsNullOrEmpty(nodeId.NamespaceUri))
            {
                return false;
            }

            return nodeId.Identifier == null;
        }

        /// <summary>
        /// Converts a node id to an absolute node id using the specified namespace table.
        /// </summary>
        public static ExpandedNodeId ToAbsoluteNodeId(NodeId nodeId, IList<string> namespaceUris)
        {
            if (nodeId == null)
            {
                return null;
            }

            // Namespace 0 needs no table and stays in index form.
            if (nodeId.NamespaceIndex == 0)
            {
                return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, 0);
            }

            // The table must have more entries than the index. A table of 3 URIs serves indices 0
            // to 2, and index 3 throws.
            if (namespaceUris == null || namespaceUris.Count <= nodeId.NamespaceIndex)
            {
                throw new IndexOutOfRangeException("NamespaceIndex not found in supplied NamespaceTable.");
            }
            
            return new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, namespaceUris[nodeId.NamespaceIndex]);
        }

        internal static ExpandedNodeId ToAbsoluteNodeId(NodeId nodeId, StringTable namespaceUris, int index)
        {
            if (nodeId == null)
            {
                return null;
            }

            return ToAbsoluteNodeId(nodeId, namespaceUris);
        }

        /// <summary>
        /// Tests if two node ids are the same.
        /// </summary>
        public static bool operator ==(NodeId node1, NodeId node2)
        {
            // The casts to object stop this from calling the operator recursively and send both
            // sides to the static Equals above.
            return NodeId.Equals((object)node1, (object)node2);
        }

        /// <summary>
        /// Tests if two node ids are not the same.
        /// </summary>
        public static bool operator !=(NodeId node1, NodeId node2)
        {
            return !NodeId.Equals((object)node1, (object)node2);
        }
        #endregion

        #region Private Methods

        internal static int CompareTo(ushort namespaceIndex1, ushort namespaceIndex2, NormeTra.UaBase.IdType idType1, NormeTra.UaBase.IdType idType2, object identifier1, object identifier2)
        {
            if (namespaceIndex1 != namespaceIndex2)
            {
                // ushort values widen to int before subtracting, so the result lies in
                // -65535..65535 and cannot overflow.
                return namespaceIndex1 - namespaceIndex2;
            }

            // In the same namespace, null identifiers sort before any non-null one, and two nulls
            // compare equal whatever their IdType.
            if (identifier1 == null || identifier2 == null)
            {
                if (identifier1 == null)
                {
                    if (identifier2 != null)
                    {
                        return -1;
                    }

                    return 0;
                }

                return 1;
            }

            if (idType1 != idType2)
            {
                // Ids of different type in one namespace are ordered by the numeric value of
                // IdType.
                return (int)idType1 - (int)idType2;
            }

            switch (idType1)
            {
                case NormeTra.UaBase.IdType.Numeric:
                {
                    return ((uint)identifier1).CompareTo((uint)identifier2);
                }

                case NormeTra.UaBase.IdType.String:
                {
                    // Ordinal comparison orders by UTF-16 code unit rather than by culture, so "Z"
                    // sorts before "a".
                    return String.CompareOrdinal((string)identifier1, (string)identifier2);
                }

                case NormeTra.UaBase.IdType.Guid:
                {
                    return ((Guid)identifier1).CompareTo((Guid)identifier2);
                }

                default:
                {
                    byte[] bytes1 = (byte[])identifier1;
                    byte[] bytes2 = (byte[])identifier2;

                    // Shorter buffers sort first whatever their content, so {0xFF} comes before
                    // {0x00, 0x00}.
                    if (bytes1.Length != bytes2.Length)
                    {
                        return bytes1.Length - bytes2.Length;
                    }

                    if (bytes1.Length > 0)
                    {
                        for (int ii = 0; ii < bytes1.Length; ii++)
                        {
                            if (bytes1[ii] != bytes2[ii])
                            {
                                // Bytes widen to int, so the difference lies in -255..255.
                                return bytes1[ii] - bytes2[ii];
                            }
                        }
                    }

                    return 0;
                }
            }
        }

        /// <summary>
        /// Formats the identifier.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="identifierType">Type of the identifier.</param>
        private static void FormatIdentifier(StringBuilder buffer, object identifier, IdType identifierType)
        {
            switch (identifierType)
            {
                case NormeTra.UaBase.IdType.Numeric:
                {
                    if (identifier == null)
                    {
                        // A null numeric identifier is written as 0, so in namespace 0 the text
                        // parses back to the same null id.
                        buffer.Append('0');
                        return;
                    }

                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", identifier);
                    break;
                }

                case NormeTra.UaBase.IdType.String:
                {
                    // A null string appends nothing, giving "s=", which in namespace 0 parses back
                    // to a null id.
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", identifier);
                    break;
                }

                case NormeTra.UaBase.IdType.Guid:
                {
                    if (identifier == null)
                    {
                        // A null Guid writes the empty Guid in its default text form, which the g=
                        // branch parses back to the same null id in namespace 0.
                        buffer.Append(Guid.Empty);
                        return;
                    }

                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", identifier);
                    break;
                }

                case NormeTra.UaBase.IdType.Opaque:
                {
                    // A null buffer writes nothing after "b=".
                    if (identifier != null)
                    {
                        buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", Convert.ToBase64String((byte[])identifier));
                    }

                    break;
                }
            }
        }
        #endregion
    }
}
