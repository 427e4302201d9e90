using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

namespace NormeTra.UaBase;

/// <summary>
/// Describes type of identifier for a node in the address space of an UA server.
/// </summary>
[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
public class ExpandedNodeId : IComparable, IFormattable, ICloneable
{
    /// <summary>
    /// All fields are defaults: server index 0, no uri, namespace 0 and a null identifier. Parse
    /// and ParseStringEncoding return this instance for empty text.
    /// </summary>
    public static readonly ExpandedNodeId Null = new();

    #region Constants
    /// <summary>
    /// A character's position in this string is its hex value; UnescapeUri uses it for the lookup.
    /// </summary>
    private const string s_HexDigits = "0123456789ABCDEF";
    #endregion

    #region Public Methods

    internal ExpandedNodeId()
    {
    }

    #region Numeric Identifier Constructors 

    /// <summary>
    /// Initializes the id with a numeric value and a namespace index.
    /// </summary>
    public ExpandedNodeId(uint identifier, ushort namespaceIndex)
    : this(IdType.Numeric, identifier, namespaceIndex, 0)
    {
    }

    /// <summary>
    /// Initializes the id with a numeric value and a namespace uri.
    /// </summary>
    public ExpandedNodeId(uint identifier, string namespaceUri)
    : this(IdType.Numeric, identifier, namespaceUri, 0)
    {
    }

    /// <summary>
    /// Initializes the id with a numeric value, namespace index and server index.
    /// </summary>
    public ExpandedNodeId(uint identifier, ushort namespaceIndex, uint serverIndex)
    : this(IdType.Numeric, identifier, namespaceIndex, serverIndex)
    {
    }

    /// <summary> 
    /// Initializes the id with a numeric value, namespace uri and server index.
    /// </summary>
    public ExpandedNodeId(uint identifier, string namespaceUri, uint serverIndex)
    : this(IdType.Numeric, identifier, namespaceUri, serverIndex)
    {
    }
    #endregion
    #region String Identifier Constructors
    /// <summary>
    /// Initializes the id with a string value and a namespace index.
    /// </summary>
    public ExpandedNodeId(string identifier, ushort namespaceIndex)
        : this(IdType.String, identifier, namespaceIndex, 0)
    {
    }

    /// <summary>
    /// Initializes the id with a string value and a namespace uri.
    /// </summary>
    public ExpandedNodeId(string identifier, string namespaceUri)
    : this(IdType.String, identifier, namespaceUri, 0)
    {
    }

    /// <summary> 
    /// Initializes the id with a string value, namespace index and server index.
    /// </summary>
    public ExpandedNodeId(string identifier, ushort namespaceIndex, uint serverIndex)
    : this(IdType.String, identifier, namespaceIndex, serverIndex)
    {
    }

    /// <summary> 
    /// Initializes the id with a string value, namespace uri and server index.
    /// </summary>
    public ExpandedNodeId(string identifier, string namespaceUri, uint serverIndex)
    : this(IdType.String, identifier, namespaceUri, serverIndex)
    {
    }
    #endregion
    #region Guid Identifier Constructors
    /// <summary>
    /// Initializes the id with a Guid value and a namespace index.
    /// </summary>
    public ExpandedNodeId(Guid identifier, ushort namespaceIndex)
    : this(IdType.Guid, identifier, namespaceIndex, 0)
    {
    }

    /// <summary> 
    /// Initializes the id with a Guid value and a namespace uri.
    /// </summary>
    public ExpandedNodeId(Guid identifier, string namespaceUri)
    : this(IdType.Guid, identifier, namespaceUri, 0)
    {
    }

    /// <summary>
    /// Initializes the id with a Guid value, namespace index and server index.
    /// </summary>
    public ExpandedNodeId(Guid identifier, ushort namespaceIndex, uint serverIndex)
    : this(IdType.Guid, identifier, namespaceIndex, serverIndex)
    {
    }

    /// <summary>
    /// Initializes the id with a Guid value, namespace uri and server index.
    /// </summary>
    public ExpandedNodeId(Guid identifier, string namespaceUri, uint serverIndex)
    : this(IdType.Guid, identifier, namespaceUri, serverIndex)
    {
    }
    #endregion
    #region ByteString Identifier Constructors
    /// <summary>
    /// Initializes the id with an opaque value and a namespace index.
    /// </summary>
    public ExpandedNodeId(byte[] identifier, ushort namespaceIndex)
    : this(IdType.Opaque, identifier, namespaceIndex, 0)
    {
    }

    /// <summary> 
    /// Initializes the id with an opaque value and a namespace uri.
    /// </summary>
    public ExpandedNodeId(byte[] identifier, string namespaceUri)
    : this(IdType.Opaque, identifier, namespaceUri, 0)
    {
    }

    /// <summary>
    /// Initializes the id with a opaquevalue, namespace index and server index.
    /// </summary>
    public ExpandedNodeId(byte[] identifier, ushort namespaceIndex, uint serverIndex)
    : this(IdType.Opaque, identifier, namespaceIndex, serverIndex)
    {
    }

    /// <summary> 
    /// Initializes the id with an opaque value, namespace uri and server index.
    /// </summary>
    public ExpandedNodeId(byte[] identifier, string namespaceUri, uint serverIndex)
    : this(IdType.Opaque, identifier, namespaceUri, serverIndex)
    {
    }
    #endregion
    #region Main Constructors
    /// <summary>
    /// Initializes the id with an identifier and a namespace index.
    /// </summary>
    public ExpandedNodeId(IdType idType, object identifier, ushort namespaceIndex)
    : this(idType, identifier, namespaceIndex, 0)
    {
    }

    /// <summary>
    /// Initializes the id with an identifier and a namespace uri.
    /// </summary>
    public ExpandedNodeId(IdType idType, object identifier, string namespaceUri)
    : this(idType, identifier, namespaceUri, 0)
    {
    }

    /// <summary>
    /// Initializes the id with an identifier and a namespace uri and a server index. 
    /// </summary> 
    public ExpandedNodeId(IdType idType, object identifier, string namespaceUri, uint serverIndex)
    {
        ServerIndex = serverIndex;
        NamespaceUri = namespaceUri;
        IdType = idType;
        // NamespaceIndex stays 0 for ids built from a uri.
        Identifier = NodeId.ToIdentifier(idType, identifier, string.IsNullOrEmpty(namespaceUri) ? (ushort)0 : (ushort)1);
        UpdateCache();
    }

    /// <summary>
    /// Initializes the id with an identifier and a namespace index.
    /// </summary> 
    public ExpandedNodeId(IdType idType, object identifier, ushort namespaceIndex, uint serverIndex)
    {
        ServerIndex = serverIndex;
        NamespaceIndex = namespaceIndex;
        IdType = idType;
        Identifier = NodeId.ToIdentifier(idType, identifier, namespaceIndex);
        UpdateCache();
    }
    #endregion

    internal void UpdateCache() { }
    #endregion

    #region Public Properties   
    /// <summary>
    /// Gets or sets the server uris index.
    /// </summary> 
    public uint ServerIndex { get; internal set; }
    /// <summary>
    /// Gets or sets the the namespace uris string.
    /// </summary> 
    public string NamespaceUri { get; internal set; }
    /// <summary>
    /// Gets or sets the namespace uris index.
    /// </summary> 
    public ushort NamespaceIndex { get; internal set; }
    /// <summary>
    /// Gets or sets the id type.
    /// </summary> 
    public IdType IdType { get; internal set; }
    /// <summary>
    /// Gets or sets the id value.
    /// </summary> 
    public object Identifier { get; internal set; }

    /// <summary>
    /// Whether the ExpandedNodeId uses a namespace  URI or service index.
    /// </summary>
    public bool IsAbsolute
    {
        get
        {
            // An id is absolute when it has a non-zero server index or a non-empty uri; otherwise
            // it is local.
            if (ServerIndex != 0 || !string.IsNullOrEmpty(NamespaceUri))
            {
                return true;
            }

            return false;
        }
    }
    #endregion

    #region ICloneable Members
    /// <summary>
    /// Returns the same instance.
    /// </summary> 
    public object Clone()
    {
        // Callers receive this same instance, so they share it.
        return this;
    }

    #endregion

    #region Overridden Methods

    /// <summary>
    /// Determines whether the specified Object is equal to the current Object.
    /// </summary>
    public static bool Equals(object value1, object value2)
    {
        if (value1 == null)
        {
            if (value2 == null)
            {
                return true;
            }

            // A null reference compares equal to an id that NodeId.IsNull accepts, in either
            // argument order.
            return value2.Equals(value1);
        }

        return value1.Equals(value2);
    }

    /// <summary> 
    /// Determines whether the specified Object is equal to the current Object.
    /// </summary> 
    public override bool Equals(object obj)
    {
        try
        {
            // check for reference equality.
            if (obj == this)
            {
                return true;
            }

            // check for null.
            if (obj == null)
            {
                // A null argument equals this instance when this id is itself null. This matches
                // the static Equals, which asks value2 when value1 is null.
                return NodeId.IsNull(this);
            }

            ExpandedNodeId node = obj as ExpandedNodeId;

            // check if not an expanded node id.
            if (node is null)
            {
                var nodeId = obj as NodeId;

                if (nodeId is not null)
                {
                    // Only a local id, with no server index and no uri, can equal a NodeId.
                    if (ServerIndex != 0 || !string.IsNullOrEmpty(NamespaceUri))
                    {
                        return false;
                    }

                    return NodeId.AreIdentifiersEqual(NamespaceIndex, IdType, Identifier, nodeId.NamespaceIndex, nodeId.IdType, nodeId.Identifier, true);
                }

                return false;
            }

            if (ServerIndex != node.ServerIndex || NamespaceUri != node.NamespaceUri)
            {
                return false;
            }

            // The last argument is true only when both ids are local, since server index and uri
            // already match at this point.
            return NodeId.AreIdentifiersEqual(NamespaceIndex, IdType, Identifier, node.NamespaceIndex, node.IdType, node.Identifier, ServerIndex == 0 && string.IsNullOrEmpty(NamespaceUri));
        }
        catch (Exception e)
        {
            // Any exception during the comparison is logged as a warning and counts as not equal,
            // so Equals does not throw.
            TraceBase<TraceStackModuleInfo>.Warning(e, "Unexpected exception in ExtensionObjectId.Equals: {0} == {1}", new object[] { ToString(), (obj != null) ? obj.ToString() : null });
            return false;
        }
    }

    /// <summary> 
    /// Returns the hashcode for the instance (used for keyed collections).
    /// </summary>
    public override int GetHashCode()
    {
        int hash = (int)IdType;

        // XOR the namespace.
        if (string.IsNullOrEmpty(NamespaceUri))
        {
            // Ids without a uri hash their index, and ids with a uri hash the uri. Equals requires
            // equal uris, so equal ids still hash alike.
            hash ^= NamespaceIndex;
        }
        else
        {
            hash ^= NamespaceUri.GetHashCode();
        }

        if (Identifier != null)
        {
            switch (IdType)
            {
                case IdType.Opaque:
                    {
                        byte[] id = (byte[])Identifier;

                        // just do a few number of iterations in the hash code calc to speed it up
                        if (id.Length != 0)
                        {
                            hash ^= id.Length.GetHashCode();
                            // Only the first 32 bytes feed the hash. Longer ids that differ only
                            // after byte 32 share a hash and are told apart by Equals.
                            for (int ii = 0; ii < 32 && ii < id.Length; ii++)
                            {
                                hash += id[ii];
                                hash <<= 1;
                            }
                        }

                        break;
                    }
                default:
                    {
                        hash ^= Identifier.GetHashCode();
                        break;
                    }
            }
        }

        return hash;
    }

    /// <summary>
    /// Compares the identifier to another object.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj == null)
        {
            // Null sorts before any id.
            return 1;
        }

        // check for reference equality.
        if (Object.ReferenceEquals(obj, this))
        {
            return 0;
        }

        if (obj is NodeId)
        {
            // Any server index makes this id greater than a NodeId. Otherwise namespace indexes
            // are compared first, and on a tie an id with a uri sorts after the NodeId.
            if (ServerIndex != 0)
            {
                return 1;
            }

            var nsCompRes = NamespaceIndex.CompareTo(((NodeId)obj).NamespaceIndex);
            if (nsCompRes != 0)
            {
                return nsCompRes;
            }

            if (!string.IsNullOrEmpty(NamespaceUri))
            {
                return 1;
            }

            return NodeId.CompareTo(NamespaceIndex, ((NodeId)obj).NamespaceIndex, IdType, ((NodeId)obj).IdType, Identifier, ((NodeId)obj).Identifier);
        }

        if (!(obj is ExpandedNodeId node))
        {
            // Only ExpandedNodeId and NodeId values can be compared; any other type throws.
            throw new ArgumentException("obj is not the same type as this instance.");
        }

        // check the server.
        if (ServerIndex != node.ServerIndex)
        {
            return ServerIndex.CompareTo(node.ServerIndex);
        }

        if (NamespaceIndex != node.NamespaceIndex)
        {
            var hasNamespace1 = !string.IsNullOrEmpty(NamespaceUri);
            var hasNamespace2 = !string.IsNullOrEmpty(node.NamespaceUri);

            // When namespace indexes differ, an id with a uri sorts after one without, whatever
            // the index values are.
            if (hasNamespace1)
            {
                return 1;
            }

            if (hasNamespace2)
            {
                return -1;
            }

            return NamespaceIndex.CompareTo(node.NamespaceIndex);
        }

        if (NamespaceUri != node.NamespaceUri)
        {
            var emptyNamespace1 = string.IsNullOrEmpty(NamespaceUri);
            var emptyNamespace2 = string.IsNullOrEmpty(node.NamespaceUri);

            if (emptyNamespace1 || emptyNamespace2)
            {
                if (!emptyNamespace1)
                {
                    return 1;
                }

                if (!emptyNamespace2)
                {
                    return -1;
                }

                // A null uri and an empty uri count as equal here.
                return 0;
            }

            // Ordinal comparison keeps the order independent of the current culture.
            return string.CompareOrdinal(NamespaceUri, node.NamespaceUri);
        }

        return NodeId.CompareTo(NamespaceIndex, node.NamespaceIndex, IdType, node.IdType, Identifier, node.Identifier);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns a text representing the identifier.
    /// </summary>
    public override string ToString()
    {
        string text = Format();
        return text;
    }

    /// <summary>
    /// Returns a Node text representing the identifier.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        if (!string.IsNullOrEmpty(format))
        {
            // Only a null or empty format is accepted, and both give the same text as ToString().
            throw new FormatException();
        }

        string text = Format();
        return text;
    }

    /// <summary> 
    /// Converts the string encoding to the internal reference format (replaces indexes/aliases with uris).
    /// </summary>
    public string ToStringEncoding(IList<string> namespaceUris, IList<string> serverUris)
    {
        // Null tables are treated as empty. Every non-zero server index is then written as "svr=",
        // and every non-zero namespace index without a uri as "ns=".
        namespaceUris ??= Array.Empty<string>();
        serverUris ??= Array.Empty<string>();
        var buffer = new StringBuilder();

        // format the server index.
        if (ServerIndex != 0)
        {
            // A server index beyond the table has no uri to write, so it keeps the numeric form.
            if (ServerIndex >= serverUris.Count)
            {
                buffer.Append("svr=");
                buffer.Append(ServerIndex);
                buffer.Append(';');
            }
            else
            {
                string serverUri = serverUris[(int)ServerIndex];

                buffer.Append("svu=");
                EscapeUri(serverUri, 0, serverUri.Length, buffer);
                buffer.Append(';');
            }
        }

        // format the namespace index or uri.
        string namespaceUri;

        // A stored uri takes precedence over the index. Index 0 is never looked up, so namespace 0
        // writes no namespace part.
        if (NamespaceUri != null)
        {
            namespaceUri = NamespaceUri;
        }
        else if (NamespaceIndex > 0 && NamespaceIndex < namespaceUris.Count)
        {
            namespaceUri = namespaceUris[NamespaceIndex];
        }
        else
        {
            namespaceUri = null;
        }

        if (!string.IsNullOrEmpty(namespaceUri))
        {
            // The 5 covers the four characters of "nsu=" plus the closing ';'.
            buffer.EnsureCapacity(buffer.Length + namespaceUri.Length + 5);
            buffer.Append("nsu=");
            EscapeUri(namespaceUri, 0, namespaceUri.Length, buffer);
            buffer.Append(';');
        }
        else if (NamespaceIndex >= namespaceUris.Count && NamespaceIndex > 0)
        {
            buffer.Append("ns=");
            buffer.Append(NamespaceIndex);
            buffer.Append(';');
        }

        // format the id part.
        NodeId.Format(buffer, Identifier, IdType, 0);

        // write out the xml string.
        return buffer.ToString();
    }

    /// <summary>
    /// Format in Xml or other format used for saving.
    /// </summary>
    public string Format()
    {
        var buffer = new StringBuilder();
        Format(buffer);
        return buffer.ToString();
    }

    /// <summary>
    /// Format in Xml or other format used for saving.
    /// </summary>
    public void Format(System.Text.StringBuilder buffer)
    {
        Format(buffer, Identifier, IdType, NamespaceIndex, NamespaceUri, ServerIndex);
    }

    /// <summary>
    /// Format in Xml or other format used for saving.
    /// </summary>
    public static void Format(StringBuilder buffer, object identifier, IdType identifierType, ushort namespaceIndex, string namespaceUri, uint serverIndex)
    {
        // write out the server index.
        if (serverIndex != 0)
        {
            // Parts are written in the order svr, nsu, node id, which is the order Parse consumes
            // them. Reordering them breaks round trips. Server index 2 with uri "urn:a;b" gives
            // the prefix "svr=2;nsu=urn:a%3Bb;".
            buffer.AppendFormat(CultureInfo.InvariantCulture, "svr={0};", serverIndex);
        }

        // write out the namespace uri.
        if (!string.IsNullOrEmpty(namespaceUri))
        {
            buffer.Append("nsu=");
            EscapeUri(namespaceUri, 0, namespaceUri.Length, buffer);
            buffer.Append(";");
        }

        NodeId.Format(buffer, identifier, identifierType, namespaceIndex);
    }

    /// <summary>
    /// Parse the Xml or other format used for saving.
    /// </summary>
    public static ExpandedNodeId Parse(string text)
    {
        uint serverIndex = 0;
        string namespaceUri = null;

        // parse the uris.
        try
        {
            if (string.IsNullOrEmpty(text))
            {
                // Empty or null text yields the shared Null instance, not a new object.
                return Null;
            }

            if (text.StartsWith("svr=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');

                if (index == -1)
                {
                    throw new FormatException("Invalid server index.");
                }

                serverIndex = Convert.ToUInt32(text.Substring(4, index - 4), CultureInfo.InvariantCulture);

                text = text.Substring(index + 1);
            }

            if (text.StartsWith("nsu=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');

                if (index == -1)
                {
                    throw new FormatException("Invalid namespace uri.");
                }

                var buffer = new StringBuilder();

                // Reads from just after "nsu=" up to the first ';', which is excluded. The first
                // ';' is taken as the end because EscapeUri never leaves a raw ';' inside a uri.
                UnescapeUri(text, 4, index, buffer);

                namespaceUri = buffer.ToString();

                text = text.Substring(index + 1);
            }
        }
        catch (Exception e)
        {
            // Prefix errors are rethrown as FormatException, including a missing ';' or a bad or
            // overflowing number after "svr=". Errors from NodeId.Parse below are not wrapped.
            throw new FormatException("String is not a valid ExpandedNodeId: " + text, e);
        }

        // parse the id.
        var id = NodeId.Parse(text);

        // create the identifier.
        if (!string.IsNullOrEmpty(namespaceUri))
        {
            // When a uri is present, any namespace index in the id text is dropped.
            return new ExpandedNodeId(id.IdType, id.Identifier, namespaceUri, serverIndex);
        }

        return new ExpandedNodeId(id.IdType, id.Identifier, id.NamespaceIndex, serverIndex);
    }

    /// <summary>
    /// Parses the specified formatted NodeId, returning a local NodeId. If the NodeId is from 
    /// a namespace in the Target namespace, the current namespace indexes are returned. All other
    /// namespaces generate a fully qualified NodeId.
    /// </summary>
    public static ExpandedNodeId Parse(string text, NamespaceTable currentNamespaces, NamespaceTable targetNamespaces)
    {
        // partially parse the text.
        var nodeId = Parse(text);

        int namespaceIndex = nodeId.NamespaceIndex;

        // substitute the namespace string for an index.
        if (!string.IsNullOrEmpty(nodeId.NamespaceUri))
        {
            namespaceIndex = currentNamespaces.IndexOf(nodeId.NamespaceUri);

            if (namespaceIndex < 0)
            {
                // A uri missing from the current table cannot be translated, so the id is returned
                // unchanged and stays absolute.
                return nodeId;
            }
        }

        // translate to the destination table.
        if (namespaceIndex != 0)
        {
            namespaceIndex = currentNamespaces.TranslateIndex(namespaceIndex, targetNamespaces);

            if (namespaceIndex < 0)
            {
                // A namespace that has no entry in the target table is an error, not a fallback to
                // the uri.
                throw new StatusException(StatusCodes.BadNodeIdInvalid, "Cannot find matching namespace index in target table.");
            }

            // Parse returns the shared Null for empty text, but Null has index 0 and never reaches
            // this branch, so the shared instance is not modified here.
            nodeId.NamespaceIndex = (ushort)namespaceIndex;
            nodeId.NamespaceUri = null;
        }

        // all done.
        return nodeId;
    }

    /// <summary> 
    /// Converts the string encoding to the internal reference format (replaces indexes/aliases with uris).
    /// </summary>
    public static ExpandedNodeId ParseStringEncoding(string text, IList<string> namespaceUris, IList<string> serverUris)
    {
        namespaceUris ??= Array.Empty<string>();
        serverUris ??= Array.Empty<string>();

        // trivial case.
        uint serverIndex = 0;
        string namespaceUri = null;
        ushort namespaceIndex = 0;

        if (string.IsNullOrEmpty(text))
        {
            return Null;
        }

        // parse the uris.
        try
        {
            // "svu=" and "svr=" exclude each other; only the first prefix present is read.
            if (text.StartsWith("svu=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');

                if (index == -1)
                {
                    throw new FormatException("Invalid server index.");
                }

                var buffer = new StringBuilder();

                UnescapeUri(text, 4, index, buffer);

                string serverUri = buffer.ToString();

                int ii = serverUris.IndexOf(serverUri);

                if (ii >= 0)
                {
                    serverIndex = (uint)ii;
                }
                else
                {
                    return new ExpandedNodeId(text, 0);
                }

                text = text.Substring(index + 1);
            }
            else if (text.StartsWith("svr=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(";");

                if (index == -1)
                {
                    throw new FormatException("Invalid server uri.");
                }

                serverIndex = Convert.ToUInt32(text.Substring(4, index - 4), CultureInfo.InvariantCulture);

                text = text.Substring(index + 1);
            }

            if (text.StartsWith("nsu=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(';');

                if (index == -1)
                {
                    throw new FormatException("Invalid namespace uri.");
                }

                var buffer = new StringBuilder();

                UnescapeUri(text, 4, index, buffer);

                namespaceUri = buffer.ToString();

                text = text.Substring(index + 1);

                // A uri found in the table is replaced by its index and cleared, which makes the
                // result local to that table. Unknown uris are kept as uris.
                int ii = namespaceUris.IndexOf(namespaceUri);

                if (ii >= 0)
                {
                    namespaceIndex = (ushort)ii;
                    namespaceUri = null;
                }
            }
            else if (text.StartsWith("ns=", StringComparison.Ordinal))
            {
                int index = text.IndexOf(";");

                if (index == -1)
                {
                    throw new FormatException("Invalid namespace uri.");
                }

                // Values above 65535 overflow here and surface as FormatException.
                namespaceIndex = Convert.ToUInt16(text.Substring(3, index - 3), CultureInfo.InvariantCulture);

                text = text.Substring(index + 1);
            }
        }
        catch (Exception e)
        {
            throw new FormatException("String is not a valid ExpandedNodeId: " + text, e);
        }

        // parse the id.
        if (text.StartsWith("i=", StringComparison.Ordinal))
        {
            // Failures in parsing the number, Guid or Base64 identifier below are not wrapped in
            // FormatException.
            var id = Convert.ToUInt32(text.Substring(2), CultureInfo.InvariantCulture);

            if (namespaceUri == null)
            {
                return new ExpandedNodeId(id, namespaceIndex, serverIndex);
            }

            return new ExpandedNodeId(id, namespaceUri, serverIndex);
        }

        if (text.StartsWith("s=", StringComparison.Ordinal))
        {
            var id = text.Substring(2);

            if (namespaceUri == null)
            {
                return new ExpandedNodeId(id, namespaceIndex, serverIndex);
            }

            return new ExpandedNodeId(id, namespaceUri, serverIndex);
        }

        if (text.StartsWith("g=", StringComparison.Ordinal))
        {
            var id = new Guid(text.Substring(2));

            if (namespaceUri == null)
            {
                return new ExpandedNodeId(id, namespaceIndex, serverIndex);
            }

            return new ExpandedNodeId(id, namespaceUri, serverIndex);
        }

        if (text.StartsWith("b=", StringComparison.Ordinal))
        {
            var id = Convert.FromBase64String(text.Substring(2));

            if (namespaceUri == null)
            {
                return new ExpandedNodeId(id, namespaceIndex, serverIndex);
            }

            return new ExpandedNodeId(id, namespaceUri, serverIndex);
        }

        // Text without an "i=", "s=", "g=" or "b=" prefix is rejected.
        throw new FormatException("Unrecognized identifier type.");
    }

    /// <summary>
    /// Converts the identifier to a local NodeId using the namespace table.
    /// </summary>
    public NodeId ToNodeId(IList<string> namespaceUris)
    {
        return ToNodeId(this, namespaceUris);
    }

    /// <summary>
    /// Converts an expanded identifier to a local NodeId using the namespace table.
    /// </summary>
    public static NodeId ToNodeId(ExpandedNodeId nodeId, IList<string> namespaceUris)
    {
        if (NodeId.IsNull(nodeId))
        {
            return NodeId.Null;
        }

        if (string.IsNullOrEmpty(nodeId.NamespaceUri))
        {
            // A local id needs no table, so a null table fails only when a uri must be resolved.
            return new NodeId(nodeId.IdType, nodeId.Identifier, nodeId.NamespaceIndex);
        }

        if (namespaceUris == null)
        {
            throw new StatusException(StatusCodes.BadNodeIdInvalid, "Cannot lookup index without a namespace table.");
        }

        int namespaceIndex = namespaceUris.IndexOf(nodeId.NamespaceUri);

        if (namespaceIndex < 0)
        {
            // A uri missing from the table throws rather than returning NodeId.Null.
            throw new StatusException(StatusCodes.BadNodeIdInvalid, "Cannot find index for NamespaceUri.");
        }

        return new NodeId(nodeId.IdType, nodeId.Identifier, (ushort)namespaceIndex);
    }

    internal static NodeId ToNodeId(ExpandedNodeId nodeId, IList<string> namespaceUris, int index)
    {
        if (NodeId.IsNull(nodeId))
        {
            return NodeId.Null;
        }

        var identifier = nodeId.Identifier as uint?;

        return new NodeId(nodeId.IdType, identifier, nodeId.NamespaceIndex);
    }
    #endregion
    #region Operators
    /// <summary>
    /// Determines whether two identifiers are equal.
    /// </summary>
    public static bool operator ==(ExpandedNodeId node1, ExpandedNodeId node2)
    {
        // The casts pick the static Equals(object, object), so the operator does not call itself.
        return Equals((object)node1, (object)node2);
    }

    /// <summary>
    /// Determines whether two identifiers are not equal.
    /// </summary>
    public static bool operator !=(ExpandedNodeId node1, ExpandedNodeId node2)
    {
        return !Equals((object)node1, (object)node2);
    }

    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <remarks>
    /// This is an internal function. It is used by SOAP to access the identifier.
    /// </remarks>
    [DataMember(Name = "Identifier", Order = 1)]
    internal string IdentifierText
    {
        get
        {
            return Format();
        }

        set
        {
            // Every field is copied from the parsed value, so setting the text replaces the whole
            // id. The text has the same form that Format writes.
            var id = Parse(value);
            ServerIndex = id.ServerIndex;
            NamespaceUri = id.NamespaceUri;
            NamespaceIndex = id.NamespaceIndex;
            IdType = id.IdType;
            Identifier = id.Identifier;
        }
    }


    #endregion

    #region Internal Methods
    /// <summary>
    /// Replaces the '%' hex escape sequences in the namespace uri.
    /// </summary>
    internal static void UnescapeUri(string text, int start, int index, StringBuilder buffer)
    {
        for (int ii = start; ii < index; ii++)
        {
            char ch = text[ii];

            if (ch == '%')
            {
                // An escape needs two hex digits before the end position. A "%4" just before the
                // closing ';' is rejected instead of being read past the uri.
                if (ii + 2 >= index)
                {
                    throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid escaped character in namespace uri.");
                }

                int h1 = 0;
                // The lookup table holds uppercase digits only, so lowercase digits are folded
                // first. The result is the digit value 0 to 15, or -1 when the character is not
                // hex.
                int h2 = s_HexDigits.IndexOf(Char.ToUpperInvariant(text[++ii]));

                if (h2 == -1)
                {
                    throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid escaped character in namespace uri.");
                }

                // The first digit becomes the high nibble. In "%3B" the 3 gives 0x30, and B (11)
                // is added below to make 0x3B, which is ';'.
                UInt16 h3 = (UInt16)((UInt16)(h1 + h2) << 4);

                h2 = s_HexDigits.IndexOf(char.ToUpperInvariant(text[++ii]));

                if (h2 == -1)
                {
                    throw new StatusException(StatusCodes.BadNodeIdInvalid, "Invalid escaped character in namespace uri.");
                }

                char ch2 = Convert.ToChar((UInt16)(h3 + h2));
                buffer.Append(ch2);
            }
            else
            {
                buffer.Append(ch);
            }
        }
    }

    /// <summary>
    /// Escapes all '%' and ';' charactes in the namespace uri.
    /// </summary>
    internal static void EscapeUri(string text, int start, int end, StringBuilder buffer)
    {
        for (int ii = start; ii < end; ii++)
        {
            char ch = text[ii];

            // Both '%' and ';' are escaped because parsing ends the uri at the first ';' and reads
            // '%' as the start of an escape. For example, "a;b%" is written as "a%3Bb%25".
            if (ch == '%' || ch == ';')
            {
                buffer.AppendFormat(CultureInfo.InvariantCulture, "%{0:X2}", Convert.ToInt16(ch));
            }
            else
            {
                buffer.Append(ch);
            }
        }
    }
    #endregion
}

[CollectionDataContract(Name = "ListOfExpandedNodeId", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ExpandedNodeId")]
public class ExpandedNodeIdCollection : List<ExpandedNodeId>, ICloneable
{
    #region Public Methods
    /// <summary>
    /// Initializes the collection with default values.
    /// </summary>
    public ExpandedNodeIdCollection()
    {
    }

    /// <summary>
    /// Initializes the collection with another collection.
    /// </summary>
    public ExpandedNodeIdCollection(IEnumerable<ExpandedNodeId> values) : base(values)
    {
    }

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ExpandedNodeIdCollection(int capacity)
    : base(capacity)
    {
    }
    #endregion

    #region Static Operators
    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ExpandedNodeIdCollection(ExpandedNodeId[] values)
    {
        if (values != null)
        {
            return new ExpandedNodeIdCollection(values);
        }

        // A null array becomes an empty collection.
        return new ExpandedNodeIdCollection();
    }

    /// <summary>
    /// Converts the collection to an array.
    /// </summary>
    public static explicit operator ExpandedNodeId[](ExpandedNodeIdCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }

        // A null collection becomes an empty array.
        return Array.Empty<ExpandedNodeId>();
    }
    #endregion
    #region ICloneable Methods

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        // The new list holds the same element references as this one.
        return new ExpandedNodeIdCollection(this);
    }
    #endregion
}
