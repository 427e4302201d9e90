#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Implements a cache optimized for the client use cases. 
    /// </summary>
    public class CacheManager : ITypeTable
    {
        #region Public Methods

        /// <summary>
        /// Creates a new instance for the specified session.
        /// </summary>
        /// <param name="session">The session.</param>
        public CacheManager(Session session)
        {
            // These defaults are passed to every server call the cache makes. Callers may replace
            // the object through DefaultRequestSettings.
            m_session = session;
            m_cache = new Dictionary<NodeId,CacheItem>();
            DefaultRequestSettings = new RequestSettings();
			DefaultRequestSettings.DiagnosticsMasks = DiagnosticsMasks.None;
			DefaultRequestSettings.OperationTimeout = 5000;
			DefaultRequestSettings.RequestId = 0;
			DefaultRequestSettings.MaxOperationsPerRequest = 0;
        }

        /// <summary>
        /// Gets or sets the default request settings.
        /// </summary>
        /// <value>The default request settings.</value>
        public RequestSettings DefaultRequestSettings { get; set; }

        /// <summary>
        /// Converts an expanded node id to a node id.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>The node id in the namespace of session.</returns>
        NodeId FromExpandedNodeId(ExpandedNodeId nodeId)
        {
            // An absolute id is mapped through the session's namespace table. Any other id is cast
            // directly.
            if (nodeId.IsAbsolute)
            {
                return nodeId.ToNodeId(m_session.NamespaceUris);
            }

            return (NodeId)nodeId;
        }

        /// <summary>
        /// Gets the display text for the node.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>The display text for the node if it exists; otherwise the node id as text.</returns>
        public string GetDisplayText(ExpandedNodeId nodeId)
        {
            if (NodeId.IsNull(nodeId))
            {
                return String.Empty;
            }

            NodeId id = FromExpandedNodeId(nodeId);
            return GetDisplayText(id);
        }

        /// <summary>
        /// Gets the display text for the node.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>The display text for the node if it exists; otherwise the node id as text.</returns>
        public string GetDisplayText(NodeId nodeId)
        {
            if (NodeId.IsNull(nodeId))
            {
                return String.Empty;
            }

            CacheItem item = Find(nodeId);

            if (item == null)
            {
                // An unreadable node still shows as its id text, so callers always get something
                // printable.
                return nodeId.ToString();
            }

            return item.DisplayText; 
        }

        /// <summary>
        /// Gets the node id for a target specified by a root node id and a browse path.
        /// </summary>
        /// <param name="rootId">The root node id.</param>
        /// <param name="browsePath">The relative browse path.</param>
        /// <returns>The node id of the target node if found; otherwise null.</returns>
        [Obsolete("Use GetNodeId instead")]
        public NodeId GetDisplayText(NodeId rootId, string browsePath)
        {
            return GetNodeId(rootId, AbsoluteName.ToQualifiedNames(browsePath));
        }

        /// <summary>
        /// Gets the node id for a target specified by a root node id and a browse path.
        /// </summary>
        /// <param name="rootId">The root node id.</param>
        /// <param name="browsePath">The relative browse path.</param>
        /// <returns>The node id of the target node if found; otherwise null.</returns>
        public NodeId GetNodeId(NodeId rootId, string browsePath)
        {
            return GetNodeId(rootId, AbsoluteName.ToQualifiedNames(browsePath));
        }

        /// <summary>
        /// Gets the node id for a target specified by a root node id and a browse path.
        /// </summary>
        /// <param name="rootId">The root node id.</param>
        /// <param name="browsePath">The relative browse path.</param>
        /// <returns>The node id of the target node if found; otherwise null.</returns>
        public NodeId GetNodeId(NodeId rootId, params QualifiedName[] browsePath)
        {
            if (NodeId.IsNull(rootId))
            {
                // A null root returns null at once, so no server call is made.
                return null;
            }

            CacheItem item = FindTarget(rootId, browsePath);

            if (item == null)
            {
                return null;
            }

            return item.NodeId;
        }

        /// <summary>
        /// Gets the enumeration text.
        /// </summary>
        /// <param name="nodeId">The enumeration node id or the node id of a property to fetch.</param>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The enumeration text.</returns>
        public string GetEnumerationText(NodeId nodeId, DataValue value)
        {
            if (NodeId.IsNull(nodeId))
            {
                return null;
            }

            // For a bad status the DataValue text is shown as it is, and no enumeration is looked
            // up.
            if (StatusCode.IsBad(value.StatusCode))
            {
                return value.ToString();
            }

            // A value that isn't an integer is read as -1. Unless an entry uses -1, nothing
            // matches, and the value's own text comes back as defaultText.
            return GetEnumerationText(nodeId, value.GetValue<int>(-1), value.ToString());
        }

        /// <summary>
        /// Gets the enumeration text.
        /// </summary>
        /// <param name="nodeId">The enumeration node id or the node id of a property to fetch.</param>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The enumeration text.</returns>
        public string GetEnumerationText(NodeId nodeId, Variant value)
        {
            if (NodeId.IsNull(nodeId))
            {
                return null;
            }

            return GetEnumerationText(nodeId, value.GetValue<int>(-1), value.ToString());
        }

        /// <summary>
        /// Gets the enumeration text.
        /// </summary>
        /// <param name="nodeId">The node id of the enumeration type or node id of a data type.</param>
        /// <param name="enumValue">The value.</param>
        /// <param name="defaultText">The default text to return if the enumeration does not use text values. </param>
        /// <returns>The enumeration text. Null if not found.</returns>
        public string GetEnumerationText(NodeId nodeId, int enumValue, string defaultText)
        {
            if (NodeId.IsNull(nodeId))
            {
                return null;
            }

            CacheItem item = Find(nodeId);

            if (item == null)
            {
                return null;
            }

            // check for EnumStrings property. 
            NodeId propertyId = Translate(item, (QualifiedName)"EnumStrings");

            if (propertyId != null)
            {
                string text = GetEnumerationText(propertyId, enumValue);

                if (text == null)
                {
                    return defaultText;
                }

                return text;
            }

            // check for EnumValues property. 
            propertyId = Translate(item, (QualifiedName)"EnumValues");

            if (propertyId != null)
            {
                string text = GetEnumerationText(propertyId, enumValue);

                if (text == null)
                {
                    return defaultText;
                }

                return text;
            }

            // check for datatype attribute.
            Variant dataType;

            // Without a DataType attribute the result is null, not defaultText, unlike the later
            // misses.
            if (!item.AttributeValues.TryGetValue(Attributes.DataType, out dataType))
            {
                return null;
            }

            NodeId dataTypeId = dataType.GetValue<NodeId>(null);

            if (NodeId.IsNull(dataTypeId))
            {
                return defaultText;
            }

            // find the data type definition. 
            item = Find(dataTypeId);

            if (item == null)
            {
                return defaultText;
            }

            propertyId = Translate(item, (QualifiedName)"EnumStrings");

            if (propertyId != null)
            {
                string text = GetEnumerationText(propertyId, enumValue);

                if (text == null)
                {
                    return defaultText;
                }

                return text;
            }

            propertyId = Translate(item, (QualifiedName)"EnumValues");

            if (propertyId != null)
            {
                string text = GetEnumerationText(propertyId, enumValue);

                if (text == null)
                {
                    return defaultText;
                }

                return text;
            }

            return defaultText;
        }

        /// <summary>
        /// Returns the list of available encodings for a data type.
        /// </summary>
        /// <param name="nodeId">The type id or node id.</param>
        /// <returns>The list of available encodings</returns>
        public List<NodeId> GetAvailableDataEncodings(NodeId nodeId)
        {
            if (NodeId.IsNull(nodeId))
            {
                return null;
            }

            CacheItem item = Find(nodeId);

            if (item == null)
            {
                return null;
            }

            Variant nodeClass;

            if (!item.AttributeValues.TryGetValue(Attributes.NodeClass, out nodeClass))
            {
                return null;
            }

            NodeId typeId;

            // read the datatype attribute.
            if (nodeClass.GetValue<int>() == (Int32)NodeClass.Variable)
            {
                Variant dataType;

                if (!item.AttributeValues.TryGetValue(Attributes.DataType, out dataType))
                {
                    return null;
                }

                typeId = dataType.GetValue<NodeId>(null);
            }

            // use the node id directly.
            else if (nodeClass.GetValue<int>() == (Int32)NodeClass.DataType)
            {
                typeId = item.NodeId;
            }

            // unknown node class. 
            else
            {
                return null;
            }

            // the supplied value is not a data type.
            if (NodeId.IsNull(typeId))
            {
                return null;
            }

            List<NodeId> encodings = null;

            lock (m_lock)
            {
                // Encodings are cached per data type id. The browse runs outside the lock, so a
                // server call never holds m_lock. A second browse for the same type just
                // overwrites the same entry.
                if (m_availableEncodings != null && m_availableEncodings.TryGetValue(typeId, out encodings))
                {
                    return encodings;
                }
            }

            BrowseContext context = new BrowseContext();
            context.ReferenceTypeId = ReferenceTypeIds.HasEncoding;
            context.BrowseDirection = BrowseDirection.Forward;
            context.IncludeSubtypes = true;
            context.NodeClassMask = 0;
            context.ResultMask = 0;

            // browse for encodings.
            byte[] continuationPoint;
            // This browse is not inside a try block, so an exception from the server reaches the
            // caller.
            List<ReferenceDescription> references = ServiceClient.Browse(
                m_session, 
                typeId,
                context,
                DefaultRequestSettings,
                out continuationPoint);

            encodings = new List<NodeId>();

            foreach (ReferenceDescription reference in references)
            {
                // Absolute ids point to other servers and cannot be turned into a local NodeId, so
                // they are left out.
                if (!reference.NodeId.IsAbsolute)
                {
                    encodings.Add((NodeId)reference.NodeId);
                }
            }

            lock (m_lock)
            {
                if (m_availableEncodings == null)
                {
                    m_availableEncodings = new Dictionary<NodeId, List<NodeId>>();
                }

                m_availableEncodings[typeId] = encodings;
            }

            return encodings;
        }

        /// <summary>
        /// Reads an attribute value from the server.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        /// <param name="nodeId">The node.</param>
        /// <param name="attributeId">The attribute id to read.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The attribute value or the default value.</returns>
        public T GetAttribute<T>(NodeId nodeId, uint attributeId, T defaultValue)
        {
            if (NodeId.IsNull(nodeId))
            {
                return defaultValue;
            }

            CacheItem item = Find(nodeId);

            if (item == null)
            {
                return defaultValue;
            }

            Variant value;

            if (item.AttributeValues.TryGetValue(attributeId, out value))
            {
                return value.GetValue<T>(defaultValue);
            }

            return defaultValue;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void Clear()
        {
            lock (m_lock)
            {
                m_cache.Clear();

                if (m_availableEncodings != null)
                {
                    m_availableEncodings.Clear();
                }

                if (m_enumeratedValues != null)
                {
                    m_enumeratedValues.Clear();
                }

                // This is set to null rather than cleared. The next FindReferenceType then builds
                // the whole reference type hierarchy again from References.
                if (m_referenceTypeNames != null)
                {
                    m_referenceTypeNames = null;
                }
            }
        }

        /// <summary>
        /// Removes the specified node from the cache.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <exception cref="ArgumentNullException">Thrown if the node id is the null node id.</exception>
        public void Clear(NodeId nodeId)
        {
            if (NodeId.IsNull(nodeId))
            {
                throw new ArgumentNullException("nodeId");
            }

            lock (m_lock)
            {
                // remove available encodings.
                if (m_availableEncodings != null)
                {
                    m_availableEncodings.Remove(nodeId);
                }

                // remove enumerated values.
                if (m_enumeratedValues != null)
                {
                    m_enumeratedValues.Remove(nodeId);
                }

                if (m_referenceTypeNames != null)
                {
                    CacheItem item = null;
                    if (m_cache.TryGetValue(nodeId, out item) && item != null && item.IsType)
                    {
                        // Only type items ever reach this map, and they are keyed by browse name.
                        // So the entry is found through the cached item, which must be looked up
                        // before the item is removed below.
                        m_referenceTypeNames.Remove(item.BrowseName);
                    }
                }

                // remove node itself.
                m_cache.Remove(nodeId);
            }
        }
        #endregion

        #region ITypeTable Members

        /// <summary>
        /// Determines whether the specified type id is known.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <returns>
        /// 	<c>true</c> if the specified type id is known; otherwise, <c>false</c>.
        /// </returns>
        public bool IsKnown(ExpandedNodeId typeId)
        {
            if (typeId == null)
            {
                return false;
            }

            NodeId id = FromExpandedNodeId(typeId);
            return IsKnown(id);
        }

        /// <summary>
        /// Determines whether the specified type id is known.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <returns>
        /// 	<c>true</c> if the specified type id is known; otherwise, <c>false</c>.
        /// </returns>
        public bool IsKnown(NodeId typeId)
        {
            CacheItem item = Find(typeId);

            if (item == null)
            {
                return false;
            }

            // True only for type nodes. A node that exists but is an object or variable is not
            // "known" here.
            return item.IsType;
        }

        /// <summary>
        /// Finds the supertype for the specified type.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <returns>
        /// The super type id or null if no super type.
        /// </returns>
        public NodeId FindSuperType(ExpandedNodeId typeId)
        {
            if (typeId == null)
            {
                return null;
            }

            NodeId id = FromExpandedNodeId(typeId);
            return FindSuperType(id);
        }

        /// <summary>
        /// Finds the supertype for the specified type.
        /// </summary>
        /// <param name="typeId">The type id.</param>
        /// <returns>The super type id or null if no super type.</returns>
        public NodeId FindSuperType(NodeId typeId)
        {
            CacheItem item = Find(typeId);

            if (item == null || !item.IsType)
            {
                return null;
            }

            if (item.Parent == null)
            {
                // Parent holds the supertype for type nodes. FindDataTypeId stores the owning data
                // type in the same field for encoding nodes. A node used both ways would share one
                // value.
                CacheItem parent = Find(typeId, ReferenceTypeIds.HasSubtype, true);

                if (parent == null)
                {
                    return null;
                }

                item.Parent = parent;
            }

            return item.Parent.NodeId;
        }

        /// <summary>
        /// Determines whether the specified sub type is a subtype of the specified super type.
        /// </summary>
        /// <param name="subTypeId">The sub type id.</param>
        /// <param name="superTypeId">The super type id.</param>
        /// <returns>
        /// 	<c>true</c> if the specified sub type id is a sub type of the specified super type id; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTypeOf(ExpandedNodeId subTypeId, ExpandedNodeId superTypeId)
        {
            if (subTypeId == null || superTypeId == null)
            {
                return false;
            }

            NodeId subId = FromExpandedNodeId(subTypeId);
            NodeId superId = FromExpandedNodeId(superTypeId);
            return IsTypeOf(subId, superId);
        }

        /// <summary>
        /// Determines whether the specified sub type is a subtype of the specified super type.
        /// </summary>
        /// <param name="subTypeId">The sub type id.</param>
        /// <param name="superTypeId">The super type id.</param>
        /// <returns>
        /// 	<c>true</c> if the specified sub type id is a sub type of the specified super type id; otherwise, <c>false</c>.
        /// </returns>
        public bool IsTypeOf(NodeId subTypeId, NodeId superTypeId)
        {
            CacheItem item = Find(subTypeId);

            if (item == null || !item.IsType)
            {
                return false;
            }

            while (true)
            {
                // A type counts as a type of itself. Each step up follows Parent or an inverse
                // HasSubtype browse, and the result is cached. The loop ends when no further
                // supertype is found.
                if (item.NodeId == superTypeId)
                {
                    return true;
                }

                // use the cached value.
                if (item.Parent != null)
                {
                    item = item.Parent;
                    continue;
                }

                // query server for the parent and cache the result.
                CacheItem parent = Find(item.NodeId, ReferenceTypeIds.HasSubtype, true);

                if (parent == null)
                {
                    break;
                }

                item.Parent = parent;
                item = parent;
            }

            return false;
        }

        /// <summary>
        /// Finds the name for the specified reference type.
        /// </summary>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <returns>The name of the reference type.</returns>
        public QualifiedName FindReferenceTypeName(NodeId referenceTypeId)
        {
            CacheItem item = Find(referenceTypeId);

            if (item == null || !item.IsType)
            {
                return QualifiedName.Null;
            }

            return item.BrowseName;
        }

        /// <summary>
        /// Finds the id for the specified reference type.
        /// </summary>
        /// <param name="referenceTypeName">The reference type name.</param>
        /// <returns>The id of the reference type.</returns>
        public NodeId FindReferenceType(QualifiedName referenceTypeName)
        {
            // The field is copied once and the hierarchy is built outside the lock, so the server
            // browse does not block other cache users. If two threads build at once, the first to
            // publish below wins and the other copy is thrown away.
            Dictionary<QualifiedName,CacheItem> referenceTypeNames = m_referenceTypeNames;

            if (referenceTypeNames == null)
            {
                referenceTypeNames = new Dictionary<QualifiedName, CacheItem>();
                FindReferenceTypes(referenceTypeNames, ReferenceTypeIds.References);
            }

            lock (m_lock)
            {
                // A map set by another thread in the meantime is kept, so all callers share one
                // instance.
                if (m_referenceTypeNames == null)
                {
                    m_referenceTypeNames = referenceTypeNames;
                }

                CacheItem item = null;

                if (!m_referenceTypeNames.TryGetValue(referenceTypeName, out item))
                {
                    return null;
                }

                return item.NodeId;
            }
        }

        /// <summary>
        /// Finds the data type for the specified encoding.
        /// </summary>
        /// <param name="encodingId">The encoding id.</param>
        /// <returns>
        /// The encoding supported by the data type or null.
        /// </returns>
        public NodeId FindDataTypeId(ExpandedNodeId encodingId)
        {
            if (encodingId == null)
            {
                return null;
            }

            NodeId id = FromExpandedNodeId(encodingId);
            return FindDataTypeId(id);
        }

        /// <summary>
        /// Finds the data type for the specified encoding id.
        /// </summary>
        /// <param name="encodingId">The encoding id.</param>
        /// <returns>The encoding supported by the data type or null.</returns>
        public NodeId FindDataTypeId(NodeId encodingId)
        {
            CacheItem item = Find(encodingId);

            if (item == null)
            {
                return null;
            }

            if (item.Parent == null)
            {
                CacheItem dataType = Find(encodingId, ReferenceTypeIds.HasEncoding, true);

                if (dataType == null)
                {
                    return null;
                }

                // The encoding's data type is found with an inverse HasEncoding browse and cached
                // in Parent, so later calls skip the server.
                item.Parent = dataType;
            }

            return item.Parent.NodeId;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the enumeration text.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        /// <param name="enumValue">The enum value.</param>
        /// <returns>The enumeration text or null if it is not an enumeration string or an enumeration value.</returns>
        private string GetEnumerationText(NodeId propertyId, int enumValue)
        {
            EnumValueType[] values = null;

            lock (m_lock)
            {
                if (m_enumeratedValues != null && m_enumeratedValues.TryGetValue(propertyId, out values))
                {
                    for (int ii = 0; ii < values.Length; ii++)
                    {
                        if (values[ii].Value == enumValue && values[ii].DisplayName != null)
                        {
                            return values[ii].DisplayName.Text;
                        }
                    }
                }
            }

            ReadValueIdCollection attributesToRead = new ReadValueIdCollection();

            attributesToRead.Add(new ReadValueId{
                NodeId      = propertyId, 
                AttributeId = Attributes.Value
            });

            // read the attribute values.
            List<DataValue> results;
            
            try
            {
                results = ServiceClient.Read(
                    m_session, 
                    attributesToRead, 
                    0,
                    TimestampsToReturn.Neither,
                    DefaultRequestSettings);
            }
            catch (Exception)
            {
                return null;
            }

            LocalizedText[] texts = results[0].GetValue<LocalizedText[]>(null);
            
            // convert enum strings to enum values.
            if (texts != null)
            {
                // With EnumStrings, the array index is the value. For example, texts[2] becomes an
                // entry with Value 2.
                values = new EnumValueType[texts.Length];

                for (int ii = 0; ii < texts.Length; ii++)
                {
                    values[ii] = new EnumValueType{DisplayName = texts[ii], Value = ii};
                }
            }
            else
            {
                // Otherwise the property is taken as EnumValues, which carry their own values.
                values = results[0].GetValue<EnumValueType[]>(null);
            }

            // A property holding neither form is not cached, so it is read again on the next call.
            if (values != null)
            {
                lock (m_lock)
                {
                    if (m_enumeratedValues == null)
                    {
                        m_enumeratedValues = new Dictionary<NodeId, EnumValueType[]>();
                    }

                    m_enumeratedValues[propertyId] = values;

                    for (int ii = 0; ii < values.Length; ii++)
                    {
                        if (values[ii].Value == enumValue && values[ii].DisplayName != null)
                        {
                            return values[ii].DisplayName.Text;
                        }
                    }                    
                }
            }
            
            // no match.
            return null;
        }

        /// <summary>
        /// Translates the relative path for a cached item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>A cached item that is the end of the browse path.</returns>
        private NodeId Translate(CacheItem item, params QualifiedName[] browsePath)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // no cache for empty paths
            if (browsePath == null || browsePath.Length == 0)
            {
                // An empty path is never cached. It simply resolves to the item's own id.
                return item.NodeId;
            }

            NodeId targetId = null;
            // The key is the path turned back into text, so equal arrays of names share one cached
            // entry.
            string key = AbsoluteName.ToString(browsePath);

            lock (m_lock)
            {
                if (item.BrowsePaths != null && item.BrowsePaths.TryGetValue(key, out targetId))
                {
                    return targetId;
                }
            }

            targetId = Translate(item.NodeId, browsePath);

            lock (m_lock)
            {
                if (item.BrowsePaths == null)
                {
                    item.BrowsePaths = new Dictionary<string,NodeId>();
                }

                // A null result is cached as well. The TryGetValue above then returns true with
                // null, so a path that failed once is not asked again. Only Clear drops it.
                item.BrowsePaths[key] = targetId;
            }
            
            return targetId;
        }

        /// <summary>
        /// Translates the relative path.
        /// </summary>
        /// <param name="rootId">The root id.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>A cached item that is the end of the browse path.</returns>
        private NodeId Translate(NodeId rootId, params QualifiedName[] browsePath)
        {
            // no cache for empty paths
            if (browsePath == null || browsePath.Length == 0)
            {
                return rootId;
            }

            // initialize browse path.
            List<BrowsePath> browsePathTargets = new List<BrowsePath>();

            BrowsePath browsePathToTranslate = new BrowsePath();
            browsePathToTranslate.StartingNode = rootId;

            browsePathTargets.Add(browsePathToTranslate);

            // initialize relative path.
            for (int ii = 0; ii < browsePath.Length; ii++)
            {
                // initialize browse path element.
                RelativePathElement element = new RelativePathElement();
                // Each step follows forward hierarchical references, including subtypes, to a
                // child with the given browse name.
                element.ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences;
                element.IsInverse = false;
                element.IncludeSubtypes = true;
                element.TargetName = browsePath[ii];                    

                // add element to relative path.
                browsePathTargets[0].RelativePath.Elements.Add(element);
            }

            List<BrowsePathResult> results;

            // lookup the target.
            try
            {
                // A failed call counts as not found, and the caller caches that null.
                results = ServiceClient.TranslateBrowsePath(m_session, browsePathTargets, DefaultRequestSettings);
            }
            catch (Exception)
            {
                return null;
            }

            if (StatusCode.IsBad(results[0].StatusCode) || results[0].Targets.Count == 0)
            {
                return null;
            }

            // A target is used only if the whole path was followed, shown by RemainingPathIndex
            // equal to Int32.MaxValue. Any smaller index means the path stopped partway, so it
            // counts as not found. A target on another server (absolute id) also counts as not
            // found. Only the first target is looked at, even if several match.
            if (results[0].Targets[0].RemainingPathIndex < Int32.MaxValue || results[0].Targets[0].TargetId.IsAbsolute)
            {
                return null;
            }

            return (NodeId)results[0].Targets[0].TargetId;
        }

        /// <summary>
        /// Finds the target for the specified root and browse path.
        /// </summary>
        /// <param name="rootId">The root node id.</param>
        /// <param name="browsePath">The browse path.</param>
        /// <returns>The target node if it exists.</returns>
        private CacheItem FindTarget(NodeId rootId, params QualifiedName[] browsePath)
        {
            // find the root node.
            CacheItem item = Find(rootId);

            // target is root node.
            if (browsePath == null || browsePath.Length == 0)
            {
                // An empty path returns the root item itself, which is null if the root could not
                // be read.
                return item;
            }

            // If the root node could not be read, item is null here, and Translate throws
            // ArgumentNullException.
            NodeId targetId = Translate(item, browsePath);

            if (targetId == null)
            {
                return null;
            }

            return Find(targetId);
        }

        /// <summary>
        /// Finds the specified node in the cache.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>The cached item if found</returns>
        private CacheItem Find(NodeId nodeId)
        {
            CacheItem item = null;

            // check the cache.
            lock (m_lock)
            {
                if (m_cache.TryGetValue(nodeId, out item))
                {
                    return item;
                }
            }

            // read all attributes from the server.
            ReadValueIdCollection attributesToRead = new ReadValueIdCollection();

            // One Read request covers every attribute id from Attributes.NodeId through 27. A node
            // is then filled in with a single server round trip.
            for (uint ii = Attributes.NodeId; ii <= 27; ii++)
            {
                attributesToRead.Add(new ReadValueId{
                    NodeId = nodeId, 
                    AttributeId = ii
                });
            }

            // read the attribute values.
            List<DataValue> results;
            
            try
            {
                results = ServiceClient.Read(
                    m_session, 
                    attributesToRead, 
                    0,
                    TimestampsToReturn.Neither,
                    DefaultRequestSettings);
            }
            catch (Exception)
            {
                return null;
            }
            
            // create an item.
            item = new CacheItem();
            item.NodeId = nodeId;

            // save the attribute values.
            item.AttributeValues = new Dictionary<uint, Variant>();
            
            // Results are matched to attribute ids by position, so results[ii] must stay in the
            // same order as attributesToRead.
            for (int ii = 0; ii < attributesToRead.Count; ii++)
            {
                // Only attributes with a good status are stored. A missing key is how callers tell
                // that an attribute is absent or unsupported. That is why lookups use TryGetValue
                // and fall back to a default.
                if (StatusCode.IsGood(results[ii].StatusCode))
                {
                    item.AttributeValues[attributesToRead[ii].AttributeId] = results[ii].WrappedValue;
                }
            }

            // save the display text.
            Variant value;

            if (item.AttributeValues.TryGetValue(Attributes.BrowseName, out value))
            {
                item.BrowseName = value.GetValue<QualifiedName>(QualifiedName.Null);
            }
            
            if (!item.AttributeValues.TryGetValue(Attributes.DisplayName, out value) && QualifiedName.IsNull(item.BrowseName))
            {
                // With neither a DisplayName nor a BrowseName, the node id itself becomes the
                // display text.
                value = new Variant(nodeId, NormeTra.UaBase.TypeInfo.Scalars.NodeId);;
            }

            item.DisplayText = value.ToString();

            // determine if the node is a reference type or data type.
            if (item.AttributeValues.TryGetValue(Attributes.NodeClass, out value))
            {
                NodeClass nclass = (NodeClass)value.GetValue<int>();

                switch (nclass)
                {
                    // These four node classes mark a type. IsKnown, IsTypeOf, FindSuperType and
                    // FindReferenceTypeName all depend on IsType.
                    case NodeClass.ObjectType:
                    case NodeClass.VariableType:
                    case NodeClass.DataType:
                    case NodeClass.ReferenceType:
                    {
                        item.IsType = true;
                        break;
                    }
                }
            }
            
            // update the cache.
            lock (m_lock)
            {
                // Nothing is cached when the read throws, so the next call tries again. Two
                // threads may read the same node at once. Then the last item written wins, and
                // earlier callers keep the other instance.
                m_cache[nodeId] = item;
            }

            return item;
        }

        /// <summary>
        /// Finds the nearest relative for the specified node.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <param name="isInverse">if set to <c>true</c> [is inverse].</param>
        /// <returns>The closest reference that meets the specified criteria.</returns>
        private CacheItem Find(NodeId nodeId, NodeId referenceTypeId, bool isInverse)
        {
            // build the browse context.
            BrowseContext context = new BrowseContext();

            context.BrowseDirection   = isInverse?BrowseDirection.Inverse:BrowseDirection.Forward;
            context.ReferenceTypeId   = referenceTypeId;
            context.IncludeSubtypes   = true;
            context.NodeClassMask     = 0;
            context.ResultMask        = 0;

            // browse for references.
            List<ReferenceDescription> references;

            try
            {
                byte[] continuationPoint;
                references = ServiceClient.Browse(
                    m_session, 
                    nodeId,
                    context,
                    DefaultRequestSettings,
                    out continuationPoint);
            }
            catch (Exception)
            {
                return null;
            }

            // find the first local node.
            foreach (ReferenceDescription reference in references)
            {
                // References to other servers are skipped, since only local nodes can be cached.
                if (reference.NodeId == null || reference.NodeId.IsAbsolute)
                {
                    continue;
                }

                // The first local reference decides. If reading that node fails, null is returned
                // and later references are not tried.
                return Find((NodeId)reference.NodeId);
            }

            return null;
        }

        /// <summary>
        /// Finds the local children.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <param name="isInverse">if set to <c>true</c> searches for inverse references.</param>
        /// <returns>A list of children.</returns>
        private List<CacheItem> FindChildren(NodeId nodeId, NodeId referenceTypeId, bool isInverse)
        {
            // build the browse context.
            BrowseContext context = new BrowseContext();

            context.BrowseDirection   = isInverse?BrowseDirection.Inverse:BrowseDirection.Forward;
            context.ReferenceTypeId   = referenceTypeId;
            context.IncludeSubtypes   = true;
            context.NodeClassMask     = 0;
            context.ResultMask        = 0;

            // browse for references.
            List<ReferenceDescription> references;

            try
            {
                byte[] continuationPoint;
                references = ServiceClient.Browse(
                    m_session, 
                    nodeId,
                    context,
                    DefaultRequestSettings,
                    out continuationPoint);
            }
            catch (Exception)
            {
                // Null means the browse failed and an empty list means there are no children.
                // FindReferenceTypes treats both the same.
                return null;
            }

            // collect the local nodes.
            List<CacheItem> children = new List<CacheItem>();

            foreach (ReferenceDescription reference in references)
            {
                if (reference.NodeId == null || reference.NodeId.IsAbsolute)
                {
                    continue;
                }

                CacheItem child = Find((NodeId)reference.NodeId);

                if (child != null)
                {
                    children.Add(child);
                }
            }

            return children;
        }

        /// <summary>
        /// Finds the reference types.
        /// </summary>
        /// <param name="referenceTypeNames">The reference type names.</param>
        /// <param name="parentId">The parent id.</param>
        private void FindReferenceTypes(Dictionary<QualifiedName,CacheItem> referenceTypeNames, NodeId parentId)
        {
            List<CacheItem> references = FindChildren(parentId, ReferenceTypeIds.HasSubtype, false);

            if (references == null || references.Count == 0)
            {
                return;
            }

            foreach (CacheItem reference in references)
            {
                // Keys are browse names. A later subtype with the same browse name replaces an
                // earlier one. The walk is depth first along forward HasSubtype references from
                // the node passed in.
                referenceTypeNames[reference.BrowseName] = reference;
                FindReferenceTypes(referenceTypeNames, reference.NodeId);
            }
        }
#endregion

        #region CacheItem Class
        /// <summary>
        /// Stores information about a cached item
        /// </summary>
        private class CacheItem
        {
            /// <summary>
            /// Gets or sets the attribute values.
            /// </summary>
            /// <value>The attribute values.</value>
            public Dictionary<uint,Variant> AttributeValues { get; set; }

            /// <summary>
            /// Gets or sets the relative paths which have been translated.
            /// </summary>
            /// <value>The relative paths.</value>
            public Dictionary<string,NodeId> BrowsePaths { get; set; }

            /// <summary>
            /// The node id.
            /// </summary>
            public NodeId NodeId;

            /// <summary>
            /// The browse name.
            /// </summary>
            public QualifiedName BrowseName;

            /// <summary>
            /// The display text.
            /// </summary>
            public string DisplayText;

            /// <summary>
            /// Whether the node is a type.
            /// </summary>
            public bool IsType;

            /// <summary>
            /// The supertype for the type.
            /// </summary>
            public CacheItem Parent;
        }
        #endregion

        #region Private Fields
        private readonly Session m_session;
        private readonly object m_lock = new object();
        /// <summary>
        /// m_lock guards this map, the three lazily created maps below and every item's
        /// BrowsePaths. The lazy maps stay null until first used, so each access checks for null
        /// first.
        /// </summary>
        private readonly Dictionary<NodeId, CacheItem> m_cache;
        private Dictionary<QualifiedName, CacheItem> m_referenceTypeNames;
        private Dictionary<NodeId, List<NodeId>> m_availableEncodings;
        private Dictionary<NodeId, EnumValueType[]> m_enumeratedValues;
        #endregion
    }
}
