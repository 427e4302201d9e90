/*
 * Caches OPC UA DataType definitions for one Session and decodes binary ExtensionObjects with
 * them. Each cached structure is stored in m_dataTypes under its DataTypeId and also under every
 * encoding id it has, so a value's TypeId finds it with one lookup. Public calls check the cache
 * under m_dictionaryLock first. On a miss they take the single-count semaphore, load the operation
 * limits once, read DataTypeDefinition and BrowseName attributes, walk every unknown field type
 * and supertype recursively, resolve encoding ids in one TranslateBrowsePaths batch and register
 * the results through AddDataType. Depending on the configuration, a structure can instead come
 * from the server's type dictionary through DataTypeManager and the converter, and the
 * ConnectionStatusUpdate handler clears or remaps the cache after a reconnect according to the
 * ReconnectBehavior.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// The DataTypeDefinitionManager parses DataTypes and provides them to the user through Dictionaries.
    /// The generated dictionaries must be cleared if the monitored node changes its namespace. 
    /// </summary>
    public class DataTypeDefinitionManager : IDisposable
    {
        #region DataTypeRequestedData class

        /// <summary>
        /// Working record for one DataType while it is being fetched.
        /// ReadStructureDefinitionAndNameAsync or ReadDataTypeDefinitionsAndNamesAsync fill NodeId,
        /// Name and DataTypeDefinition. GetEncodingIds then adds the three encoding ids, and
        /// CreateAndAddStructure finally copies everything onto GenericStructureDefinition and puts
        /// it into the cache. Records for simple types and enumerations never reach
        /// CreateAndAddStructure; CreateSimpleTypesAndEnumsAsync turns them into cache entries
        /// instead.
        /// </summary>
        private class DataTypeRequestedData
        {
            /// <summary>
            /// Identity of the record; FetchUnknownDataTypesRecAsync and CreateAndAddStructure
            /// search the collected list by this id to tell collected types from ones still to be
            /// read.
            /// </summary>
            public NodeId NodeId { get; set; } = null;
            public string Name { get; set; }
            /// <summary>
            /// Null when the server returned no usable definition; FetchUnknownDataTypesRecAsync
            /// then treats the type as a simple type and resolves it through its HasSubtype chain
            /// to a built-in type.
            /// </summary>
            public DataTypeDefinitionDataType DataTypeDefinition { get; set; } = null;
            /// <summary>
            /// Taken from StructureDefinitionDataType.BaseDataType. CreateAndAddStructure ignores
            /// null, Structure and Union here, so only user-defined parents become a SuperType.
            /// </summary>
            public NodeId SuperTypeId { get; set; } = null;
            /// <summary>
            /// Filled by GetEncodingIds from the "Default Binary" translate result; stays null when
            /// the server has no such encoding node.
            /// </summary>
            public NodeId BinaryEncodingId { get; set; } = null;
            public NodeId XmlEncodingId { get; set; } = null;
            public NodeId JsonEncodingId { get; set; } = null;
            /// <summary>
            /// Created as an empty shell before the type's fields are known, so other structures
            /// fetched in the same batch can already point to it as a field type or supertype.
            /// CreateAndAddStructure later fills this same object in place rather than creating a
            /// new one, so those earlier references end up complete.
            /// </summary>
            public GenericStructuredDataTypeDefinition GenericStructureDefinition { get; set; } = null;
        }

        #endregion

        #region GetBuiltInTypeData class

        /// <summary>
        /// Two parallel lists with one slot per requested DataType: BuiltInTypes[i] stays Null
        /// until resolved, and IntermediateDataTypeIds[i] holds the node reached so far while
        /// walking up HasSubtype from entry i.
        /// </summary>
        private class GetBuiltInTypeData
        {
            public List<BuiltInType> BuiltInTypes { get; set; } = null;
            /// <summary>
            /// Starts as the requested DataType id itself and is replaced by its parent after each
            /// round that finds an uncached parent.
            /// </summary>
            public List<NodeId> IntermediateDataTypeIds { get; set; } = null;
        }

        #endregion

        #region DataTypeDefinitionManagerConfiguration class

        /// <summary>
        /// Specifies how the <see cref="DataTypeDefinitionManager"/> parses the structure of DataTypes.
        /// </summary>
        public enum DataTypeDefinitionManagerConfiguration
        {
            /// <summary>
            /// Read the dictionary of the server. If it is not available, read the DataTypeDefinitionDataType.
            /// </summary>
            Default,
            /// <summary>
            /// Read the DataTypeDefinitionDataType of DataTypes.
            /// </summary>
            DataTypeDefinitionOnly,
            /// <summary>
            /// Read the dictionary of the server. If the server does not have a dictionary an exception is thrown.
            /// </summary>
            DataTypeDictionaryOnly
        }

        #endregion

        #region ReconnectionBehavior enum

        /// <summary>
        /// Specifies what behavior the DataTypeDefinitionManager has upon a reconnect.
        /// </summary>
        public enum ReconnectBehavior
        {
            /// <summary>
            /// Clears the cache on connection if the namespace of the cached GenericStructuredDataTypeDefinition changes.
            /// </summary>
            ClearCacheOnNamespaceTableChange,
            /// <summary>
            /// Maps the cache entries accordingly in case the namespace table changes.
            /// If the new server does not have a namespace which was used by a cached element, the cache is still cleared.
            /// </summary>
            MapCachedIdsIfRequired,
            /// <summary>
            /// Clears the cache on connection.
            /// </summary>
            ClearCache
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// Fallbacks used by GetOperationLimitsIfRequiredAsync for any limit the server does not
        /// report, reports with a bad status, or reports as 0.
        /// </summary>
        public static readonly uint DefaultMaxNodesPerBrowse = 10;
        public static readonly uint DefaultMaxNodesPerRead = 100;
        public static readonly uint DefaultMaxNodesPerTranslateBrowsePathsToNodeIds = 10;
        /// <summary>
        /// The session is fixed for the lifetime of the manager; all reads, browses and translate
        /// calls, and the namespace table used to convert ids, come from it.
        /// </summary>
        private readonly Session m_session;
        /// <summary>
        /// Guards every read and write of m_dataTypes. The semaphore serializes server fetches,
        /// while this lock only covers the dictionary operations, so cache hits do not wait for the
        /// server round trips of a running fetch.
        /// </summary>
        private readonly object m_dictionaryLock = new object();
        /// <summary>
        /// Keys are DataTypeIds and, for structures, their Binary, XML and JSON encoding ids; one
        /// structure can therefore sit under up to four keys that all point to the same object.
        /// </summary>
        private Dictionary<NodeId, GenericDataTypeDefinition> m_dataTypes;
        /// <summary>
        /// Depth bound shared by FetchUnknownDataTypesRecAsync and GetBuiltInTypesRecAsync. Both
        /// start at 1 and recurse only while the counter is at most 20, so at most 21 rounds run in
        /// either walk.
        /// </summary>
        private readonly int MaxRecursion = 20;
        /// <summary>
        /// True only right after InitializeDictionary, when the cache holds nothing but the
        /// built-in types. Every later AddDataType resets it, and ConnectionStatusUpdate skips all
        /// reconnect work while it is set.
        /// </summary>
        private bool m_cacheIsClear = false;
        /// <summary>
        /// Initial count 1, so only one caller at a time runs the fetch path. SemaphoreSlim is not
        /// reentrant, which is why the Internal methods called while it is held never wait on it
        /// again.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim m_semaphore;
        /// <summary>
        /// Created only for configurations that may read the server's type dictionary; stays null
        /// under DataTypeDefinitionOnly unless SetConfiguration later switches to a mode that needs
        /// it.
        /// </summary>
        private DataTypeManager m_dataTypeManager = null;
        /// <summary>
        /// Converts what DataTypeManager returns into the generic structure model; created and
        /// replaced together with m_dataTypeManager.
        /// </summary>
        private GenericDataTypeDefinitionCoverter m_converter = null;
        private DataTypeDefinitionManagerConfiguration m_configuration;
        private ReconnectBehavior m_reconnectBehavior;
        /// <summary>
        /// Namespace table as seen at construction or at the last handled reconnect.
        /// ConnectionStatusUpdate maps it against the session's current table to decide which
        /// cached ids moved.
        /// </summary>
        private NamespaceTable m_namespaceUris;
        private bool m_disposed = false;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the session used by the <see cref="DataTypeDefinitionManager"/>.
        /// </summary>
        public Session Session
        {
            get { return m_session; }
        }

        /// <summary>
        /// Maximum number of nodes the server supports per browseoperation.
        /// </summary>
        public uint MaxNodesPerBrowse { get; internal set; }

        /// <summary>
        /// Maximum number of nodes the server supports per readoperation.
        /// </summary>
        public uint MaxNodesPerRead { get; internal set; }

        /// <summary>
        /// Maximum number of nodes the server supports per translatepathoperation.
        /// </summary>
        public uint MaxNodesPerTranslateBrowsePathsToNodeIds { get; internal set; }

        #endregion

        #region Public Events
        /// <summary>
        /// Event triggered if a server is reconnected while reconnect behavior was set to <see cref="ReconnectBehavior.MapCachedIdsIfRequired"/>.
        /// Informs the user that namespaces will be mapped so that any currently used namespace indexes cached in the application may need
        /// to be re-evaluated.
        /// </summary>
        public event EventHandler<EventArgs> NamespaceMappedAfterReconnect;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the <see cref="DataTypeDefinitionManager"/>.
        /// </summary>
        /// <param name="session">Session used for DataType requests and notifications on reconnect.</param>
        /// <param name="behavior">Specifies what the <see cref="DataTypeDefinitionManager"/> does on reconnect.</param>
        /// <param name="configuration">Specifies the method how DataTypes are parsed.</param>
        public DataTypeDefinitionManager(Session session, ReconnectBehavior behavior = ReconnectBehavior.ClearCacheOnNamespaceTableChange, DataTypeDefinitionManagerConfiguration configuration = DataTypeDefinitionManagerConfiguration.Default)
        {
            if( session == null )
            {
                throw new ArgumentNullException(nameof(session));
            }

            // Each trace call is guarded by its Include flag so the message text is only formatted
            // when that level is on. The try/finally around the body writes the exit trace even
            // when the body throws.
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "({0}, {1}, {2})", session.SessionId, behavior, configuration);
            }

            try
            {
                m_session = session;
                m_configuration = configuration;
                m_reconnectBehavior = behavior;
                // Baseline for the first reconnect comparison; it must be taken before the handler
                // is subscribed below.
                m_namespaceUris = m_session.NamespaceUris;

                // One slot: a single fetch at a time across all public entry points.
                m_semaphore = new System.Threading.SemaphoreSlim(1);
                // Seeds the built-in types, which the HasSubtype walk later needs as end points,
                // and sets m_cacheIsClear.
                InitializeDictionary();
                // Only Default and DataTypeDictionaryOnly can use the server's type dictionary, so
                // DataTypeDefinitionOnly skips creating DataTypeManager and the converter.
                if( configuration == DataTypeDefinitionManagerConfiguration.Default ||
                    configuration == DataTypeDefinitionManagerConfiguration.DataTypeDictionaryOnly )
                {
                    m_dataTypeManager = new DataTypeManager(session);
                    m_converter = new GenericDataTypeDefinitionCoverter();
                }
                // Subscribing last means the handler sees a fully initialized object; Dispose
                // removes this subscription again.
                m_session.ConnectionStatusUpdate += ConnectionStatusUpdate;
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager));
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles a reconnect of a <see cref="Session"/>.
        /// </summary>
        private void ConnectionStatusUpdate(Session sender, ServerConnectionStatusUpdateEventArgs e)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeProgramFlow )
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(ConnectionStatusUpdate) + "(Status: {0})", e.Status);
            }

            try
            {
                // Nothing beyond the built-ins is cached, so there is nothing to clear or remap;
                // m_namespaceUris keeps its older value in this case.
                if( m_cacheIsClear )
                {
                    return;
                }

                // && binds tighter than ||, so this reads as "session recreated" or "Connecting
                // followed by Connected"; any other status change leaves the cache as it is.
                if( e.Status == ServerConnectionStatus.SessionAutomaticallyRecreated ||
                    e.PreviousStatus == ServerConnectionStatus.Connecting && e.Status == ServerConnectionStatus.Connected )
                {
                    // The ClearCache behavior ignores the namespace comparison: it adopts the new
                    // table and empties the cache whenever one of the reconnect statuses above
                    // arrives.
                    if( m_reconnectBehavior == ReconnectBehavior.ClearCache )
                    {
                        m_namespaceUris = Session.NamespaceUris;
                        if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                        {
                            TraceBase<TraceClientModuleInfo>.Info("DataTypeDefinitionManager: Clear Cache");
                        }
                        ClearCache();
                        return;
                    }
                    // As the code reads it, namespaceMapping[oldIndex] is the index of that old
                    // namespace in the current session table, and 0xFFFF marks one with no
                    // counterpart. Example: old table [ua, A, B] and new table [ua, B, A] give [0,
                    // 2, 1], so indexes 1 and 2 are recorded as changed.
                    ushort[] namespaceMapping = Session.NamespaceUris.CreateMapping(m_namespaceUris, false);
                    List<ushort> changedIndizies = new List<ushort>();
                    // A null mapping leaves changedIndizies empty and is handled like an unchanged
                    // table.
                    if( namespaceMapping != null )
                    {
                        for( int i = 0; i < namespaceMapping.Length; i++ )
                        {
                            if( i != namespaceMapping[i] )
                            {
                                // Only indexes whose position differs are kept; an index that maps
                                // to itself needs no rewrite.
                                changedIndizies.Add((ushort)i);
                            }
                        }
                    }

                    // Same namespace order as before: cached ids are still valid, so only the
                    // baseline is refreshed.
                    if( changedIndizies.Count == 0 )
                    {
                        m_namespaceUris = Session.NamespaceUris;
                        return;
                    }

                    // The table did change; under this behavior the cache is emptied instead of
                    // remapped.
                    if( m_reconnectBehavior == ReconnectBehavior.ClearCacheOnNamespaceTableChange )
                    {
                        if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                        {
                            TraceBase<TraceClientModuleInfo>.Info("DataTypeDefinitionManager: Clear Cache. NamespaceTable changed.");
                        }
                        // ClearCache takes m_dictionaryLock itself, so it is called outside any
                        // lock here.
                        ClearCache();
                        m_namespaceUris = Session.NamespaceUris;
                        return;
                    }


                    // MapCachedIdsIfRequired: the map is rebuilt into a new instance and swapped
                    // in at the end, while the lock is held, so lookups see either the old or the
                    // rebuilt map.
                    Dictionary<NodeId, GenericDataTypeDefinition> newDictionary = new Dictionary<NodeId, GenericDataTypeDefinition>();
                    if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                    {
                        TraceBase<TraceClientModuleInfo>.Info("Mapping of Namespaces of cached DataTypeDefinitions {");
                        foreach( ushort index in changedIndizies )
                        {
                            TraceBase<TraceClientModuleInfo>.Info("    " + m_namespaceUris[index] + ": " + index + " -> " + namespaceMapping[index]);
                        }
                        TraceBase<TraceClientModuleInfo>.Info("}");
                    }

                    // Counts definitions whose ids were rewritten; the event below is raised only
                    // when at least one was.
                    int i1 = 0;

                    lock( m_dictionaryLock )
                    {
                        // Distinct() is used because a structure appears under its DataTypeId and
                        // its encoding ids; each definition is visited once and its keys in the
                        // new map are rebuilt from its own id fields.
                        foreach( GenericDataTypeDefinition data in m_dataTypes.Values.Distinct() )
                        {
                            NodeId dataTypeId = data.DataTypeId;
                            // Only the DataType's own namespace index is checked; its encoding ids
                            // are moved to the same new index rather than mapped from their own
                            // indexes.
                            if( changedIndizies.Contains(dataTypeId.NamespaceIndex) )
                            {
                                ushort newIndex = namespaceMapping[dataTypeId.NamespaceIndex];
                                // The old namespace does not exist on the reconnected server, so
                                // the definition is left out of the new map and thereby dropped
                                // from the cache.
                                if( newIndex == 0xFFFF )
                                {
                                    if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                                    {
                                        TraceBase<TraceClientModuleInfo>.Info("Removed DataType " + data.Name + ". NamespaceMapping not possible.");
                                    }
                                    continue;
                                }

                                // Gets executed if the namespace of any cached DataType changed
                                data.DataTypeId = new NodeId(data.DataTypeId.IdType, data.DataTypeId.Identifier, newIndex);
                                // The cached definition object itself is changed, so code already
                                // holding a reference to it sees the new ids as well.
                                newDictionary.Add(data.DataTypeId, data);

                                if( data is GenericStructuredDataTypeDefinition structureDef )
                                {
                                    if( structureDef.BinaryEncodingId != null )
                                    {
                                        structureDef.BinaryEncodingId = new NodeId(structureDef.BinaryEncodingId.IdType, structureDef.BinaryEncodingId.Identifier, newIndex);
                                        newDictionary.Add(structureDef.BinaryEncodingId, structureDef);
                                    }
                                    if( structureDef.XmlEncodingId != null )
                                    {
                                        structureDef.XmlEncodingId = new NodeId(structureDef.XmlEncodingId.IdType, structureDef.XmlEncodingId.Identifier, newIndex);
                                        newDictionary.Add(structureDef.XmlEncodingId, structureDef);
                                    }
                                    if( structureDef.JsonEncodingId != null )
                                    {
                                        structureDef.JsonEncodingId = new NodeId(structureDef.JsonEncodingId.IdType, structureDef.JsonEncodingId.Identifier, newIndex);
                                        newDictionary.Add(structureDef.JsonEncodingId, structureDef);
                                    }
                                }
                                i1++;
                                if( TraceBase<TraceClientModuleInfo>.IncludeData )
                                {
                                    TraceBase<TraceClientModuleInfo>.Data(data.Name + ": New DataTypeId: " + data.DataTypeId);
                                }
                            }
                            else
                            {
                                // Definitions in an unchanged namespace keep their id and are
                                // re-added under it.
                                newDictionary.Add(data.DataTypeId, data);
                            }
                        }
                        // The current table becomes the baseline for the next reconnect.
                        m_namespaceUris = Session.NamespaceUris;
                        if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                        {
                            TraceBase<TraceClientModuleInfo>.Info(i1 + " DataTypes mapped.");
                        }

                        // Replaces the whole map while still holding the lock.
                        m_dataTypes = newDictionary;

                        if( i1 > 0 )
                        {
                            // Raised while m_dictionaryLock is still held, so other threads that
                            // touch the cache wait until every handler has returned.
                            RaiseNamespaceMappedAfterReconnectEvent();
                        };
                        return;
                    }
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeProgramFlow )
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(ConnectionStatusUpdate));
                }
            }
        }

        /// <summary>
        /// Dispose pattern: the first call unsubscribes from the session, disposes DataTypeManager,
        /// empties the cache and disposes the semaphore; m_disposed makes later calls do nothing.
        /// Once the semaphore is disposed, any fetch path that waits on it fails with
        /// ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if( !m_disposed )
            {
                if( disposing )
                {
                    m_session.ConnectionStatusUpdate -= ConnectionStatusUpdate;
                    if( m_dataTypeManager != null )
                    {
                        m_dataTypeManager.Dispose();
                        m_dataTypeManager = null;
                    }
                    m_dataTypes.Clear();
                    m_semaphore.Dispose();
                }
                m_disposed = true;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the DataTypeDefinitionManagerConfiguration to use when reading a DataType Definition.
        /// </summary>
        /// <param name="configuration">Configuration to be used by this class.</param>
        public void SetConfiguration(DataTypeDefinitionManagerConfiguration configuration)
        {
            // The new configuration applies to the next fetch; entries already cached stay,
            // whatever source produced them.
            m_configuration = configuration;
            // DataTypeManager and the converter are created on demand when switching to a mode
            // that may use the type dictionary; switching back to DataTypeDefinitionOnly keeps the
            // existing instances.
            if( m_dataTypeManager == null &&
                configuration != DataTypeDefinitionManagerConfiguration.DataTypeDefinitionOnly )
            {
                m_dataTypeManager = new DataTypeManager(Session);
                m_converter = new GenericDataTypeDefinitionCoverter();
            }
            if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
            {
                TraceBase<TraceClientModuleInfo>.Info(nameof(DataTypeDefinitionManager) + ": Set configuration to " + configuration + ".");
            }
        }

        /// <summary>
        /// Kept only as a forwarder to SetReconnectBehavior.
        /// </summary>
        [Obsolete("Call SetReconnectBehavior instead")]
        public void SetReconnectBevaior(ReconnectBehavior behavior)
        {
            SetReconnectBehavior(behavior);
        }

        /// <summary>
        /// Sets the <see cref="ReconnectBehavior"/> to use upon a reconnect of the server/session.
        /// </summary>
        /// <param name="behavior"><see cref="ReconnectBehavior"/> to use during a reconnect. <see cref="ReconnectBehavior.ClearCacheOnNamespaceTableChange"/> by default.> </param>
        public void SetReconnectBehavior(ReconnectBehavior behavior)
        {
            // Read by ConnectionStatusUpdate, so the new behavior applies from the next reconnect
            // on.
            m_reconnectBehavior = behavior;
            if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
            {
                TraceBase<TraceClientModuleInfo>.Info(nameof(DataTypeDefinitionManager) + ": Set ReconnectBehavior to " + behavior + ".");
            }
        }

        /// <summary>
        /// Clears the cached dictionaries.
        /// </summary>
        public void ClearCache()
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.ClearCache");
            }

            try
            {
                // Empties the current map under the lock; InitializeDictionary then assigns a
                // fresh map seeded with the built-in types and sets m_cacheIsClear, so the next
                // reconnect is ignored until something is fetched again.
                lock( m_dictionaryLock )
                {
                    m_dataTypes.Clear();
                }
                InitializeDictionary();

                // An existing DataTypeManager is disposed and replaced by a new instance for the
                // same session, together with a new converter; under DataTypeDefinitionOnly, where
                // none exists, nothing is created.
                if( m_dataTypeManager != null )
                {
                    m_dataTypeManager.Dispose();
                    m_dataTypeManager = new DataTypeManager(Session);
                    m_converter = new GenericDataTypeDefinitionCoverter();
                }
                if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                {
                    TraceBase<TraceClientModuleInfo>.Info(nameof(DataTypeDefinitionManager) + ": Cache cleared.");
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.ClearCache");
                }
            }
        }

        /// <summary>
        /// Sets the operation limits used for browsing, reading and translatePath operations in the <see cref="DataTypeDefinitionManager"/>.
        /// </summary>
        /// <param name="maxNodesPerRead">Maximum number of nodes supported by the server per read operation.</param>
        /// <param name="maxNodesPerBrowse">Maximum number of nodes supported by the server per browse operation.</param>
        /// <param name="maxNodesPerTranslateBrowsePathsToNodeIds">Maximum number of nodes supported by the server per translate browse paths operation.</param>
        public void SetOperationLimits(uint maxNodesPerRead, uint maxNodesPerBrowse, uint maxNodesPerTranslateBrowsePathsToNodeIds)
        {
            // Zero is rejected because MaxNodesPerRead == 0 is what
            // GetOperationLimitsIfRequiredAsync uses to mean "not loaded yet"; after this call the
            // server's own limits are no longer read.
            if( maxNodesPerRead == 0 )
            {
                throw new ArgumentOutOfRangeException(nameof(maxNodesPerRead), "OperationLimit must not be 0");
            }

            if( maxNodesPerBrowse == 0 )
            {
                throw new ArgumentOutOfRangeException(nameof(maxNodesPerBrowse), "OperationLimit must not be 0");
            }

            if( maxNodesPerTranslateBrowsePathsToNodeIds == 0 )
            {
                throw new ArgumentOutOfRangeException(nameof(maxNodesPerTranslateBrowsePathsToNodeIds), "OperationLimit must not be 0");
            }

            MaxNodesPerRead = maxNodesPerRead;
            MaxNodesPerBrowse = maxNodesPerBrowse;
            MaxNodesPerTranslateBrowsePathsToNodeIds = maxNodesPerTranslateBrowsePathsToNodeIds;
        }

        /// <summary>
        /// Misspelled name kept as an obsolete forwarder to ParseValueAsync.
        /// </summary>
        [Obsolete("Use ParseValueAsync instead")]
        public async Task<BaseGenericEncodeableObject> ParseValueAsyc(ExtensionObject value) 
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(ParseValueAsyc) + "({0}, {1})", value?.TypeId, value?.Body);
            }
            return await ParseValueAsync(value).ConfigureAwait(false);
        }


        /// <summary>
        /// Parses a value of type <see cref="ExtensionObject"/> into the derived <see cref="BaseGenericEncodeableObject"/> class object by getting the structure definition if required and decoding the binary encoded value.
        /// </summary>
        /// <param name="value">Value to parse.</param>
        /// <returns>Returns derived BaseGenericEncodeableObject class object set with the new parsed values from passed in ExtensionObject.</returns>
        public async Task<BaseGenericEncodeableObject> ParseValueAsync(ExtensionObject value)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(ParseValueAsync) + "({0}, {1})", value?.TypeId, value?.Body);
            }

            try
            {
                // Checked inside the try so the exit trace in finally is still written.
                if( value == null )
                {
                    throw new ArgumentNullException(nameof(value));
                }
                // Bodies that are not a byte array are refused with ArgumentException before any
                // lookup.
                byte[] bytes = value.Body as byte[];
                if( bytes == null )
                {
                    throw new ArgumentException("Cannot decode an ExtensionObject value which is not a byte[].", nameof(value));
                }

                // Fast path without the semaphore: TypeId is normally an encoding id, which
                // AddDataType stored as a key next to the DataTypeId, so a previously fetched
                // structure is found with one lookup.
                if( TryGetDataType(value.TypeId.ToNodeId(Session.NamespaceUris), out GenericDataTypeDefinition dataTypeDefinition) )
                {
                    GenericStructuredDataTypeDefinition structureDefinition = dataTypeDefinition as GenericStructuredDataTypeDefinition;
                    BaseGenericEncodeableObject ret;
                    using( BinaryDecoder decoder = new BinaryDecoder(bytes, Session.MessageContext) )
                    {
                        // Decodes the top-level value with the cached definition; nested
                        // ExtensionObject fields are still undecoded at this point.
                        ret = (BaseGenericEncodeableObject)decoder.ReadGenericEncodeable(null, structureDefinition);
                    }

                    // try without fetching others information, in most case it works
                    try
                    {
                        // First tries to decode nested ExtensionObject fields from the cache only.
                        // Any exception, including the ArgumentException for a nested type that is
                        // not cached, falls through to the fetching pass in the catch block.
                        ParseFieldsWithAllowSubtypesWithoutFetching(structureDefinition, ret);
                    }
                    catch(Exception)
                    {
                        // nested structures were not found in local cached definition, maybe there are new datatypes?, try again with fetch information from server
                        await m_semaphore.WaitAsync().ConfigureAwait(false);
                        // The fetch pass takes the semaphore, makes sure the operation limits are
                        // known and repeats the nested decoding on the same result object,
                        // fetching missing DataTypes from the server as it goes.
                        try
                        {
                            await GetOperationLimitsIfRequiredAsync().ConfigureAwait(false);
                            await ParseFieldsWithAllowSubtypesAsync(structureDefinition, ret).ConfigureAwait(false);
                        }
                        finally
                        {
                            // Released in finally so a failed fetch does not leave the semaphore
                            // taken for every later caller.
                            m_semaphore.Release();
                        }
                    }

                    return ret;
                }

                // Cache miss for the top-level type: the full fetch, including decoding, runs
                // under the semaphore.
                await m_semaphore.WaitAsync().ConfigureAwait(false);

                try
                {
                    await GetOperationLimitsIfRequiredAsync().ConfigureAwait(false);
                    // ParseValueInternalAsync does not take the semaphore itself, which lets it
                    // recurse through nested fields while this call holds it.
                    return await ParseValueInternalAsync(value).ConfigureAwait(false);
                }
                finally
                {
                    m_semaphore.Release();
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(ParseValueAsync));
                }
            }
        }


        /// <summary>
        /// Parses a value of type ExtensionObject into the derived BaseGenericEncodeableObject class object.
        /// Internal parse function
        /// </summary>
        private async Task<BaseGenericEncodeableObject> ParseValueInternalAsync(ExtensionObject value)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(ParseValueInternalAsync) + "({0}, {1})", value?.TypeId, value?.Body);
            }
            try
            {
                // The byte check is repeated because nested values reach this method from
                // ParseFieldsWithAllowSubtypesAsync without passing through ParseValueAsync.
                object parsedValue = value.Body;
                if ( !(parsedValue is byte[] bytes) )
                {
                    throw new ArgumentException("Cannot decode an ExtensionObject value which is not a byte[].", nameof(value));
                }
                // Resolves the TypeId, an encoding id, to a structure, fetching the owning
                // DataType and everything it depends on when it is not cached yet.
                var structureDefinition = await GetStructureDefinitionFromEncodingIdAsync(value.TypeId.ToNodeId(Session.NamespaceUris)).ConfigureAwait(false);
                BaseGenericEncodeableObject ret;
                using( BinaryDecoder decoder = new BinaryDecoder(bytes, Session.MessageContext) )
                {
                    ret = (BaseGenericEncodeableObject)decoder.ReadGenericEncodeable(null, structureDefinition);
                }

                // Decodes nested ExtensionObject fields the same way, which can trigger further
                // fetches; the recursion follows the nesting of the value itself.
                await ParseFieldsWithAllowSubtypesAsync(structureDefinition, ret).ConfigureAwait(false);

                return ret;
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(ParseValueAsync));
                }
            }
        }

        /// <summary>
        /// Returns the GenericStructuredDataTypeDefinition for the requested dataTypeId.
        /// </summary>
        /// <param name="dataTypeId">NodeId of the DataType to get the structure definition from.</param>
        /// <returns>Returns the GenericStructuredDataTypeDefinition of the specified DataType.</returns>
        public async Task<GenericStructuredDataTypeDefinition> GetStructureDefinitionFromDataTypeIdAsync(NodeId dataTypeId)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.GetStructureDefinitionFromDataTypeIdAsync");
            }
            try
            {
                // Null is rejected before the cache lookup, which would otherwise pass it on as a
                // dictionary key.
                if( dataTypeId == null )
                {
                    throw new ArgumentNullException(nameof(dataTypeId));
                }

                //check if exists already
                if( TryGetDataType(dataTypeId, out GenericDataTypeDefinition structure) )
                {
                    if( TraceBase<TraceClientModuleInfo>.IncludeData )
                    {
                        TraceBase<TraceClientModuleInfo>.Data("Returning GenericStructuredDataTypeDefinition from cache.");
                    }
                    // The as-cast yields null when the cached entry is not a structure, for
                    // example a built-in such as Int32 or an enumeration.
                    return structure as GenericStructuredDataTypeDefinition;
                }
                // Only misses wait for the semaphore.
                await m_semaphore.WaitAsync().ConfigureAwait(false);

                try
                {
                    await GetOperationLimitsIfRequiredAsync().ConfigureAwait(false);
                    return await GetStructureDefinitionFromDataTypeIdInternalAsync(dataTypeId).ConfigureAwait(false);
                }
                finally
                {
                    m_semaphore.Release();
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.GetStructureDefinitionFromDataTypeIdAsync");
                }
            }
        }

        /// <summary>
        /// Returns the GenericStructuredDataTypeDefinition for the requested dataTypeId.
        /// Internal method.
        /// </summary>
        private async Task<GenericStructuredDataTypeDefinition> GetStructureDefinitionFromDataTypeIdInternalAsync(NodeId dataTypeId)
        {
            // Repeated here because another caller may have added the type while this one waited
            // on the semaphore, and because GetStructureDefinitionFromEncodingIdAsync reaches this
            // method for ids it has only just resolved.
            if( TryGetDataType(dataTypeId, out GenericDataTypeDefinition structure) )
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeData )
                {
                    TraceBase<TraceClientModuleInfo>.Data("Returning GenericStructuredDataTypeDefinition from cache.");
                }
                return structure as GenericStructuredDataTypeDefinition;
            }

            GenericStructuredDataTypeDefinition newStructure = null;
            List<DataTypeRequestedData> allNewStructures = null;
            // The configuration decides the source: Default tries the DataTypeDefinition attribute
            // and falls back to the type dictionary, DataTypeDefinitionOnly uses only the
            // attribute, and DataTypeDictionaryOnly only the dictionary.
            switch( m_configuration )
            {
                case DataTypeDefinitionManagerConfiguration.Default:
                    DataTypeRequestedData data = await ReadStructureDefinitionAndNameAsync(dataTypeId).ConfigureAwait(false);
                    // No definition, or one that is not a structure such as an enumeration, sends
                    // Default mode to the type dictionary; a failure there surfaces as
                    // KeyNotFoundException.
                    if( data.DataTypeDefinition == null || !(data.DataTypeDefinition is StructureDefinitionDataType) )
                    {
                        Tuple<GenericStructuredDataTypeDefinition, List<DataTypeDefinitionManager.DataTypeRequestedData>> innerTuple = await GetStructureFromDictionaryAsync(dataTypeId, data).ConfigureAwait(false);
                        newStructure = innerTuple.Item1;
                        allNewStructures = innerTuple.Item2;
                    }
                    else
                    {
                        // The shell is created and attached to data before the dependency walk so
                        // that dependent structures can reference it; its fields are filled later
                        // by CreateAndAddStructure.
                        newStructure = new GenericStructuredDataTypeDefinition() { DataTypeId = dataTypeId, Name = data.Name };
                        data.GenericStructureDefinition = newStructure;
                        // Returns the requested record plus every structure the walk collected;
                        // simple types and enums found on the way are already cached by then.
                        allNewStructures = await FetchUnknownDataTypesAsync(data.DataTypeDefinition as StructureDefinitionDataType, data).ConfigureAwait(false);
                    }

                    break;
                case DataTypeDefinitionManagerConfiguration.DataTypeDefinitionOnly:
                    data = await ReadStructureDefinitionAndNameAsync(dataTypeId).ConfigureAwait(false);
                    if( data.DataTypeDefinition == null || !(data.DataTypeDefinition is StructureDefinitionDataType) )
                    {
                        // Without the dictionary fallback, a type that has no StructureDefinition
                        // cannot be turned into a structure.
                        throw new KeyNotFoundException("Node does not have a StructureDefinition");
                    }
                    newStructure = new GenericStructuredDataTypeDefinition() { DataTypeId = dataTypeId, Name = data.Name };
                    data.GenericStructureDefinition = newStructure;
                    allNewStructures = await FetchUnknownDataTypesAsync(data.DataTypeDefinition as StructureDefinitionDataType, data).ConfigureAwait(false);
                    break;
                case DataTypeDefinitionManagerConfiguration.DataTypeDictionaryOnly:
                    // Only NodeId is set; no attributes are read in this mode, and Name is copied
                    // from the converted structure afterwards so CreateAndAddStructure does not
                    // overwrite it with null.
                    data = new DataTypeRequestedData() { NodeId = dataTypeId };
                    Tuple<GenericStructuredDataTypeDefinition, List<DataTypeDefinitionManager.DataTypeRequestedData>> resultTuple = await GetStructureFromDictionaryAsync(dataTypeId, data).ConfigureAwait(false);
                    newStructure = resultTuple.Item1;
                    allNewStructures = resultTuple.Item2;
                    data.Name = (newStructure as GenericDataTypeDefinition).Name;
                    break;
            }

            // All new structures get their encoding ids in one batched translate call before any
            // of them is added, because AddDataType registers the encoding ids as cache keys at
            // the moment of adding.
            await GetEncodingIds(allNewStructures).ConfigureAwait(false);

            // Order does not matter here: fields and supertypes point to the shared shell objects,
            // each of which becomes complete after its own CreateAndAddStructure call.
            foreach( DataTypeRequestedData data2 in allNewStructures )
            {
                CreateAndAddStructure(data2, allNewStructures);
            }

            // The returned object is the same instance that was just cached, so later cache hits
            // return it too.
            return newStructure;
        }


        /// <summary>
        /// Gets the structure of a DataType from the DataTypeDictionary within the server.
        /// </summary>
        /// <param name="dataTypeId"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private async Task<Tuple<GenericStructuredDataTypeDefinition, List<DataTypeRequestedData>>> GetStructureFromDictionaryAsync(NodeId dataTypeId, DataTypeRequestedData data)
        {
            try
            {
                // Asks DataTypeManager for the type via its "Default Binary" encoding and converts
                // the result with the session's current namespace table.
                var structureDefinition = await m_dataTypeManager.NewTypeFromDataTypeAsync(dataTypeId, "Default Binary", false).ConfigureAwait(false);
                var structure = m_converter.FromGenericStructureDataType(structureDefinition, Session.NamespaceUris);

                // Unlike the definition path, no dependency walk happens here: the returned list
                // holds only this one entry.
                data.GenericStructureDefinition = structure;

                List<DataTypeRequestedData> allNewStructures = new List<DataTypeRequestedData>
                {
                    data
                };
                return new Tuple<GenericStructuredDataTypeDefinition, List<DataTypeRequestedData>>(structure, allNewStructures);
            }
            catch( Exception ex )
            {
                // Any failure is traced and rethrown as KeyNotFoundException with the original as
                // inner exception.
                if( TraceBase<TraceClientModuleInfo>.IncludeWarning )
                {
                    TraceBase<TraceClientModuleInfo>.Warning(ex, "Cannot get structure definition from DataTypeDictionary");
                }
                throw new KeyNotFoundException("Could not get structure definition from DataTypeDictionary", ex);
            }
        }


        /// <summary>
        /// Returns the GenericDataTypeDefinition for the requested dataTypeId.
        /// </summary>
        /// <param name="dataTypeId">NodeId of the DataType to get the GenericDataTypeDefinition from.</param>
        /// <returns>Returns the GenericDataTypeDefinition of the specified DataType.</returns>
        public async Task<GenericDataTypeDefinition> GetDataTypeDefinitionFromDataTypeIdAsync(NodeId dataTypeId)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(GetDataTypeDefinitionFromDataTypeIdAsync) + "({0})", dataTypeId);
            }

            try
            {
                if( dataTypeId == null )
                {
                    throw new ArgumentNullException(nameof(dataTypeId));
                }

                //check if exists already
                if( TryGetDataType(dataTypeId, out GenericDataTypeDefinition dataType) )
                {
                    // Cache hit without touching the semaphore.
                    return dataType;
                }
                await m_semaphore.WaitAsync().ConfigureAwait(false);

                try
                {
                    // Checked again after acquiring the semaphore, since another caller may have
                    // fetched the same type while this one waited.
                    if( TryGetDataType(dataTypeId, out GenericDataTypeDefinition dataType2) )
                    {
                        return dataType2;
                    }

                    // Loads the limits once before the first batched call.
                    await GetOperationLimitsIfRequiredAsync().ConfigureAwait(false);

                    // Read DataTypeDefintion and name
                    List<ReadValueId> readIds = new List<ReadValueId>
                    {
                        new ReadValueId()
                        {
                            // Both attributes are read in one request; results come back in
                            // request order, index 0 definition and index 1 BrowseName.
                            NodeId = dataTypeId,
                            AttributeId = Attributes.DataTypeDefinition
                        },
                        new ReadValueId()
                        {
                            NodeId = dataTypeId,
                            AttributeId = Attributes.BrowseName
                        }
                    };

                    //do a read
                    List<DataValue> results = await ServiceClient.ReadAsync(m_session, readIds).ConfigureAwait(false);

                    // A bad DataTypeDefinition read marks a type without a definition; it is
                    // treated as a simple type and resolved through its HasSubtype chain to a
                    // built-in type.
                    if( results[0].StatusCode.IsBad() )
                    {
                        // no DataTypeDefinition available, create SimpleType or Enumeration
                        DataTypeDefinitionManager.DataTypeRequestedData data = new DataTypeDefinitionManager.DataTypeRequestedData()
                        {
                            Name = (results[1].Value as QualifiedName).Name,
                            NodeId = dataTypeId
                        };

                        // If the walk finds no built-in type, CreateSimpleTypesAndEnumsAsync adds
                        // nothing and the final cache lookup throws KeyNotFoundException.
                        await CreateSimpleTypesAndEnumsAsync(new List<DataTypeRequestedData>()
                        {
                            data
                        }, new List<DataTypeRequestedData>()).ConfigureAwait(false);
                    }
                    else
                    {
                        // Parse extension object
                        DataTypeDefinitionDataType dataTypeDefinition = ExtensionObject.GetObject<DataTypeDefinitionDataType>(results[0].WrappedValue.ToExtensionObject());
                        // An EnumDefinition becomes an enumeration or an option set;
                        // CreateSimpleTypesAndEnumsAsync decides which from the built-in type that
                        // the HasSubtype walk yields.
                        if( dataTypeDefinition is EnumDefinitionDataType enumDefinitionDataType )
                        {
                            DataTypeDefinitionManager.DataTypeRequestedData data = new DataTypeDefinitionManager.DataTypeRequestedData()
                            {
                                DataTypeDefinition = enumDefinitionDataType,
                                Name = (results[1].Value as QualifiedName).Name,
                                NodeId = dataTypeId
                            };

                            // Passed as the enum list with an empty simple list, so its built-in
                            // type is entry 0 of the combined lookup.
                            await CreateSimpleTypesAndEnumsAsync(new List<DataTypeRequestedData>(),
                                new List<DataTypeRequestedData>()
                                {
                                    data
                                }).ConfigureAwait(false);
                        }
                        else if( dataTypeDefinition is StructureDefinitionDataType structureDefinitionDataType )
                        {
                            // Structures follow the same path as
                            // GetStructureDefinitionFromDataTypeIdInternalAsync: shell, dependency
                            // walk, encoding ids, then CreateAndAddStructure for every collected
                            // structure.
                            DataTypeDefinitionManager.DataTypeRequestedData data = new DataTypeDefinitionManager.DataTypeRequestedData()
                            {
                                DataTypeDefinition = structureDefinitionDataType,
                                Name = (results[1].Value as QualifiedName).Name
                            };
                            GenericStructuredDataTypeDefinition newStructure = new GenericStructuredDataTypeDefinition()
                            {
                                DataTypeId = dataTypeId,
                                Name = data.Name
                            };
                            data.GenericStructureDefinition = newStructure;
                            data.NodeId = dataTypeId;

                            List<DataTypeRequestedData> allNewStructures = await FetchUnknownDataTypesAsync(structureDefinitionDataType, data).ConfigureAwait(false);

                            await GetEncodingIds(allNewStructures).ConfigureAwait(false);

                            foreach( DataTypeRequestedData data2 in allNewStructures )
                            {
                                CreateAndAddStructure(data2, allNewStructures);
                            }

                            // Returned directly; the object is the one just completed and cached.
                            return newStructure;
                        }
                    }

                    // Try to get new DataTypeDefintion from the newly added DataTypes
                    if( TryGetDataType(dataTypeId, out GenericDataTypeDefinition result) )
                    {
                        return result;
                    }
                    throw new KeyNotFoundException($"DataType for {dataTypeId} not found.");
                }
                finally
                {
                    m_semaphore.Release();
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(GetDataTypeDefinitionFromDataTypeIdAsync) + "({0})", dataTypeId);
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Calls an event that informs client about namespace mapping after reconnect.
        /// </summary>
        private void RaiseNamespaceMappedAfterReconnectEvent()
        {
            // No subscribers: nothing to do.
            if( NamespaceMappedAfterReconnect == null )
            {
                return;
            }

            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling RaiseNamespaceMappedAfterReconnectEvent");
            }

            // Handler exceptions are traced and swallowed so they cannot escape from the reconnect
            // handler into the session's event dispatch.
            try
            {
                NamespaceMappedAfterReconnect(this, new EventArgs());
            }
            catch( Exception ex )
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeError )
                {
                    TraceBase<TraceClientModuleInfo>.Error(ex, "Unexpected error on RaiseNamespaceMappedAfterReconnectEvent");
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("Done RaiseNamespaceMappedAfterReconnectEvent");
                }
            }
        }


        /// <summary>
        /// Inserts the well-known simple BuiltInTypes into the datatype dictionary.
        /// </summary>
        private void InitializeDictionary()
        {
            // A new map instance is assigned rather than the old one cleared.
            m_dataTypes = new Dictionary<NodeId, GenericDataTypeDefinition>();

            // Seeds the built-in types. Abstract ones such as BaseDataType, Number, Integer and
            // UInteger map to Variant, and Structure maps to ExtensionObject. These seeded entries
            // are where GetBuiltInTypesRecAsync usually ends its walk up HasSubtype, so a server
            // type derived from Int32 inherits Int32.
            AddDataType(new GenericSimpleDataTypeDefinition("BaseDataType", DataTypeIds.BaseDataType, BuiltInType.Variant));
            // Simple Data Types
            AddDataType(new GenericSimpleDataTypeDefinition("Boolean", DataTypeIds.Boolean, BuiltInType.Boolean));
            AddDataType(new GenericSimpleDataTypeDefinition("ByteString", DataTypeIds.ByteString, BuiltInType.ByteString));
            AddDataType(new GenericSimpleDataTypeDefinition("DataValue", DataTypeIds.DataValue, BuiltInType.DataValue));
            AddDataType(new GenericSimpleDataTypeDefinition("DateTime", DataTypeIds.DateTime, BuiltInType.DateTime));
            AddDataType(new GenericSimpleDataTypeDefinition("DiagnosticInfo", DataTypeIds.DiagnosticInfo, BuiltInType.DiagnosticInfo));
            AddDataType(new GenericSimpleDataTypeDefinition("Enumeration", DataTypeIds.Enumeration, BuiltInType.Enumeration));
            AddDataType(new GenericSimpleDataTypeDefinition("ExpandedNodeId", DataTypeIds.ExpandedNodeId, BuiltInType.ExpandedNodeId));
            AddDataType(new GenericSimpleDataTypeDefinition("Guid", DataTypeIds.Guid, BuiltInType.Guid));
            AddDataType(new GenericSimpleDataTypeDefinition("LocalizedText", DataTypeIds.LocalizedText, BuiltInType.LocalizedText));
            AddDataType(new GenericSimpleDataTypeDefinition("NodeId", DataTypeIds.NodeId, BuiltInType.NodeId));
            AddDataType(new GenericSimpleDataTypeDefinition("Double", DataTypeIds.Double, BuiltInType.Double));
            AddDataType(new GenericSimpleDataTypeDefinition("Float", DataTypeIds.Float, BuiltInType.Float));
            AddDataType(new GenericSimpleDataTypeDefinition("Int16", DataTypeIds.Int16, BuiltInType.Int16));
            AddDataType(new GenericSimpleDataTypeDefinition("Int32", DataTypeIds.Int32, BuiltInType.Int32));
            AddDataType(new GenericSimpleDataTypeDefinition("Int64", DataTypeIds.Int64, BuiltInType.Int64));
            AddDataType(new GenericSimpleDataTypeDefinition("SByte", DataTypeIds.SByte, BuiltInType.SByte));
            AddDataType(new GenericSimpleDataTypeDefinition("Byte", DataTypeIds.Byte, BuiltInType.Byte));
            AddDataType(new GenericSimpleDataTypeDefinition("UInt16", DataTypeIds.UInt16, BuiltInType.UInt16));
            AddDataType(new GenericSimpleDataTypeDefinition("UInt32", DataTypeIds.UInt32, BuiltInType.UInt32));
            AddDataType(new GenericSimpleDataTypeDefinition("UInt64", DataTypeIds.UInt64, BuiltInType.UInt64));
            AddDataType(new GenericSimpleDataTypeDefinition("QualifiedName", DataTypeIds.QualifiedName, BuiltInType.QualifiedName));
            AddDataType(new GenericSimpleDataTypeDefinition("StatusCode", DataTypeIds.StatusCode, BuiltInType.StatusCode));
            AddDataType(new GenericSimpleDataTypeDefinition("String", DataTypeIds.String, BuiltInType.String));
            AddDataType(new GenericSimpleDataTypeDefinition("Structure", DataTypeIds.Structure, BuiltInType.ExtensionObject));
            AddDataType(new GenericSimpleDataTypeDefinition("XmlElement", DataTypeIds.XmlElement, BuiltInType.XmlElement));
            AddDataType(new GenericSimpleDataTypeDefinition("Number", DataTypeIds.Number, BuiltInType.Variant));
            AddDataType(new GenericSimpleDataTypeDefinition("Integer", DataTypeIds.Integer, BuiltInType.Variant));
            AddDataType(new GenericSimpleDataTypeDefinition("UInteger", DataTypeIds.UInteger, BuiltInType.Variant));

            // Set after the additions because each AddDataType above resets the flag to false.
            m_cacheIsClear = true;
        }


        /// <summary>
        /// Adds a GenericDataTypeDefinition to m_dataTypes
        /// </summary>
        private void AddDataType(GenericDataTypeDefinition dataType)
        {
            // Dictionary.Add throws ArgumentException on a key already present, so a type, or one
            // of its encoding ids, must not already be cached when it is added; the fetch paths
            // only collect ids that TryGetDataType did not find.
            lock( m_dictionaryLock )
            {
                m_dataTypes.Add(dataType.DataTypeId, dataType);

                // Encoding ids become keys too, so decoding can look a structure up by an
                // ExtensionObject TypeId without a server call; null encoding ids are skipped.
                if( dataType is GenericStructuredDataTypeDefinition structureDef )
                {
                    // Also add GenericStructureDefinition with the encodingIds

                    if( !NodeId.IsNull(structureDef.BinaryEncodingId) )
                    {
                        m_dataTypes.Add(structureDef.BinaryEncodingId, structureDef);
                    }
                    if( !NodeId.IsNull(structureDef.XmlEncodingId) )
                    {
                        m_dataTypes.Add(structureDef.XmlEncodingId, structureDef);
                    }
                    if( !NodeId.IsNull(structureDef.JsonEncodingId) )
                    {
                        m_dataTypes.Add(structureDef.JsonEncodingId, structureDef);
                    }
                }
                // Any added entry means the cache holds more than the built-ins, which re-enables
                // reconnect handling.
                m_cacheIsClear = false;
            }
            if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
            {
                TraceBase<TraceClientModuleInfo>.Info("DataTypeDefinitionManager: Added DataType " + dataType.Name);
            }
        }


        /// <summary>
        /// Tries to get an already parsed/existing DataType from the m_dataType dictionary.
        /// </summary>
        /// <returns>true if a DataType was found.</returns>
        private bool TryGetDataType(NodeId dataTypeId, out GenericDataTypeDefinition dataType)
        {
            // Reads are locked as well, since the map may be modified by a concurrent fetch or
            // replaced during a reconnect.
            lock( m_dictionaryLock )
            {
                return m_dataTypes.TryGetValue(dataTypeId, out dataType);
            }
        }


        /// <summary>
        /// Gets the NodeIds of all DataTypes in the StructureDefinition which have not been parsed yet.
        /// </summary>
        /// <param name="structureDefinition"></param>
        /// <returns>IList<NodeId> of fetched NodeIds.</returns>
        private IList<NodeId> UnknownDataTypes(StructureDefinitionDataType structureDefinition)
        {
            // Collects, without duplicates, each field type and the base type that is not cached
            // yet. Example: fields Int32, MyEnum, MyEnum with base MyBase, and only Int32 cached,
            // yield [MyEnum, MyBase].
            List<NodeId> unknownDataTypes = new List<NodeId>();

            // Fields
            foreach( StructureFieldDataType field in structureDefinition.Fields )
            {
                NodeId nodeId = field.DataType;
                if( !TryGetDataType(nodeId, out GenericDataTypeDefinition _) && !unknownDataTypes.Contains(nodeId) )
                {
                    unknownDataTypes.Add(nodeId);
                    continue;
                }
            }

            // Parent StructureDefinition
            NodeId id = structureDefinition.BaseDataType;
            // Structure and Union are the roots of all structures and are not fetched as
            // supertypes.
            if( id != DataTypeIds.Structure && id != DataTypeIds.Union && !TryGetDataType(id, out GenericDataTypeDefinition _) && !unknownDataTypes.Contains(id) )
            {
                unknownDataTypes.Add(id);
            }


            return unknownDataTypes;
        }


        /// <summary>
        /// Retrieves the operation limits from the server if MaxNodesPerRead is not set.
        /// </summary>
        private async Task GetOperationLimitsIfRequiredAsync()
        {
            // A nonzero MaxNodesPerRead means the limits were already loaded or set through
            // SetOperationLimits; after one full run it stays nonzero, so the server is asked only
            // once.
            if( MaxNodesPerRead != 0 )
            {
                return;
            }

            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.GetOperationLimitsIfRequiredAsync");
            }

            try
            {
                // One read request for three values; results come back in the same order, index 0
                // browse, 1 read, 2 translate.
                List<ReadValueId> readIds = new List<ReadValueId>
                {
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRead,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerTranslateBrowsePathsToNodeIds,
                        AttributeId = Attributes.Value
                    }
                };

                List<DataValue> results = await ServiceClient.ReadAsync(Session, readIds).ConfigureAwait(false);

                if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                {
                    TraceBase<TraceClientModuleInfo>.Info("DataTypeDefinitionManager.OperationLimits{");
                }

                // A value is taken only if the read succeeded and is nonzero; otherwise the
                // property keeps its current value and may fall back to the default below.
                if( results[0].StatusCode.IsGood() )
                {
                    var temp = results[0].WrappedValue.ToUInt32();
                    if( temp != 0 )
                    {
                        MaxNodesPerBrowse = temp;
                        if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                        {
                            TraceBase<TraceClientModuleInfo>.Info("    Set MaxNodesPerBrowse to " + MaxNodesPerBrowse);
                        }
                    }
                }

                if( results[1].StatusCode.IsGood() )
                {
                    var temp = results[1].WrappedValue.ToUInt32();
                    if( temp != 0 )
                    {
                        MaxNodesPerRead = temp;
                        if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                        {
                            TraceBase<TraceClientModuleInfo>.Info("    Set MaxNodesPerRead to " + MaxNodesPerRead);
                        }
                    }
                }

                if( results[2].StatusCode.IsGood() )
                {
                    var temp = results[2].WrappedValue.ToUInt32();
                    if( temp != 0 )
                    {
                        MaxNodesPerTranslateBrowsePathsToNodeIds = temp;
                        if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                        {
                            TraceBase<TraceClientModuleInfo>.Info("    Set MaxNodesPerTranslateBrowsePathsToNodeIds to " + MaxNodesPerTranslateBrowsePathsToNodeIds);
                        }
                    }
                }

                // Anything still zero gets its default. Example: browse limit read Bad, read limit
                // 0 and translate limit 1000 give MaxNodesPerBrowse 10, MaxNodesPerRead 100 and
                // MaxNodesPerTranslateBrowsePathsToNodeIds 1000.
                if( MaxNodesPerBrowse == 0 )
                {
                    MaxNodesPerBrowse = DefaultMaxNodesPerBrowse;
                    if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                    {
                        TraceBase<TraceClientModuleInfo>.Info("    Set MaxNodesPerBrowse to default value " + MaxNodesPerBrowse);
                    }
                }

                if( MaxNodesPerRead == 0 )
                {
                    MaxNodesPerRead = DefaultMaxNodesPerRead;
                    if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                    {
                        TraceBase<TraceClientModuleInfo>.Info("    Set MaxNodesPerRead to default value " + MaxNodesPerRead);
                    }
                }

                if( MaxNodesPerTranslateBrowsePathsToNodeIds == 0 )
                {
                    MaxNodesPerTranslateBrowsePathsToNodeIds = DefaultMaxNodesPerTranslateBrowsePathsToNodeIds;
                    if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                    {
                        TraceBase<TraceClientModuleInfo>.Info("    Set MaxNodesPerTranslateBrowsePathsToNodeIds to default value " + MaxNodesPerTranslateBrowsePathsToNodeIds);
                    }
                }
                if( TraceBase<TraceClientModuleInfo>.IncludeInfo )
                {
                    TraceBase<TraceClientModuleInfo>.Info("}");
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.GetOperationLimitsIfRequiredAsync");
                }
            }
        }


        /// <summary>
        /// Fetches the StructureDefinition from a given encoding NodeId.
        /// </summary>
        private async Task<GenericStructuredDataTypeDefinition> GetStructureDefinitionFromEncodingIdAsync(NodeId encodingId)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.GetStructureDefinitionFromEncodingIdAsync");
            }

            try
            {
                // Check if encodingId is known
                if( TryGetDataType(encodingId, out GenericDataTypeDefinition encodingIdDataType) )
                {
                    if( TraceBase<TraceClientModuleInfo>.IncludeData )
                    {
                        TraceBase<TraceClientModuleInfo>.Data("Returning GenericStructuredDataTypeDefinition from cache.");
                    }
                    return encodingIdDataType as GenericStructuredDataTypeDefinition;
                }

                // Unknown encoding: the owning DataType is found on the server first.
                NodeId dataType = await GetDataTypeIdFromEncodingId(encodingId).ConfigureAwait(false);

                // Runs the fetch without taking the semaphore; every caller reaches this method
                // while already holding it.
                return await GetStructureDefinitionFromDataTypeIdInternalAsync(dataType).ConfigureAwait(false);
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.GetStructureDefinitionFromEncodingIdAsync");
                }
            }
        }


        /// <summary>
        /// Gets the DataType from an encodingId
        /// </summary>
        private async Task<NodeId> GetDataTypeIdFromEncodingId(NodeId encodingId)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.GetDataTypeIdFromEncodingId");
            }

            try
            {
                // Follows HasEncoding backwards from the encoding node, restricted to DataType
                // nodes, which yields the DataType that owns the encoding.
                BrowseContext browseContext = new BrowseContext()
                {
                    BrowseDirection = BrowseDirection.Inverse,
                    ReferenceTypeId = ReferenceTypeIds.HasEncoding,
                    NodeClassMask = (uint)NodeClass.DataType
                };


                // The browse request size is bounded by MaxNodesPerBrowse, which
                // GetOperationLimitsIfRequiredAsync has set by now.
                BrowseResult browseResult = await ServiceClient.BrowseAsync(m_session, encodingId, browseContext, new RequestSettings() { MaxOperationsPerRequest = MaxNodesPerBrowse }).ConfigureAwait(false);

                if( browseResult.StatusCode.IsBad() )
                {
                    throw new ExternalStatusException(browseResult.StatusCode);
                }

                // Exactly one owning DataType is expected; none or several are reported as
                // BadUnexpectedError.
                if( browseResult.References.Count != 1 )
                {
                    throw new StatusException(StatusCodes.BadUnexpectedError, "Unexpected number of DataTypes");
                }

                return (NodeId)browseResult.References[0].NodeId;
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.GetDataTypeIdFromEncodingId");
                }
            }
        }


        /// <summary>
        /// Reads the StructureDefinition for the given NodeId.
        /// </summary>
        private async Task<DataTypeRequestedData> ReadStructureDefinitionAndNameAsync(NodeId dataTypeId)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.ReadStructureDefinitionAndNameAsync");
            }

            try
            {
                // Read DataTypeDefintion and name
                List<ReadValueId> readIds = new List<ReadValueId>
                {
                    new ReadValueId()
                    {
                        NodeId = dataTypeId,
                        AttributeId = Attributes.DataTypeDefinition
                    },
                    new ReadValueId()
                    {
                        NodeId = dataTypeId,
                        AttributeId = Attributes.BrowseName
                    }
                };

                // Results come back in request order: index 0 DataTypeDefinition, index 1
                // BrowseName.
                List<DataValue> results = await ServiceClient.ReadAsync(Session, readIds).ConfigureAwait(false);

                DataTypeDefinitionDataType dataTypeDefinition = null;
                // A bad status leaves the definition null, which callers treat as "no structure
                // definition".
                if( results[0].StatusCode.IsGood() )
                {
                    dataTypeDefinition = ExtensionObject.GetObject<DataTypeDefinitionDataType>(results[0].WrappedValue.ToExtensionObject());
                }

                // SuperTypeId is set only for structures; for enumerations and missing definitions
                // it stays null.
                StructureDefinitionDataType structDef = dataTypeDefinition as StructureDefinitionDataType;

                return new DataTypeDefinitionManager.DataTypeRequestedData()
                {
                    NodeId = dataTypeId,
                    Name = results[1].WrappedValue.ToQualifiedName().Name,
                    DataTypeDefinition = dataTypeDefinition,
                    SuperTypeId = structDef?.BaseDataType
                };
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.ReadStructureDefinitionAndNameAsync");
                }
            }
        }


        /// <summary>
        /// Gets all requiered DataTypes of a StructureDefinitionDataType. Returns "newData" if no other DataType was missing.
        /// </summary>
        /// <param name="structureDefinition"></param>
        /// <param name="newData"></param>
        /// <returns>A list containing all DataTypes requiered for dataTypeId</returns>
        private async Task<List<DataTypeRequestedData>> FetchUnknownDataTypesAsync(StructureDefinitionDataType structureDefinition, DataTypeRequestedData newData)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.FetchUnknownDataTypesAsync");
            }

            try
            {
                // Starts with the requested structure so the recursion sees it as already
                // collected and does not fetch it again when another type refers back to it.
                List<DataTypeRequestedData> fetchedData = new List<DataTypeRequestedData>
                {
                    newData
                };

                IList<NodeId> unknownDataTypes = UnknownDataTypes(structureDefinition);
                // Every field type and the base type are cached: only the requested structure
                // itself needs to be built.
                if( unknownDataTypes.Count == 0 )
                {
                    // Everything is known
                    return fetchedData;
                }
                // The list is filled in place by the recursion, so the same object is returned
                // afterwards.
                await FetchUnknownDataTypesRecAsync(unknownDataTypes, fetchedData, 1).ConfigureAwait(false);
                return fetchedData;
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.FetchUnknownDataTypesAsync");
                }
            }
        }


        /// <summary>
        /// Recursive method to find all DataTypes
        /// </summary>
        /// <param name="unknownDataTypes"></param>
        /// <param name="previouslyCreatedStructures"></param>
        /// <param name="recursionCounter"></param>
        /// <returns></returns>
        private async Task FetchUnknownDataTypesRecAsync(IList<NodeId> unknownDataTypes, List<DataTypeRequestedData> previouslyCreatedStructures, int recursionCounter)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.FetchUnknownDataTypesRecAsync");
            }

            try
            {
                // Splits the ids into those already collected in this walk and those that still
                // need a server read.
                List<DataTypeRequestedData> alreadyKnown = new List<DataTypeRequestedData>();
                List<NodeId> remainingUnknownDataTypes = new List<NodeId>();
                foreach( NodeId nodeId in unknownDataTypes )
                {
                    // The query is evaluated by Any and again by First; both see the same
                    // unchanged list at this point.
                    IEnumerable<DataTypeRequestedData> tuple = previouslyCreatedStructures.Where(d => d.NodeId == nodeId);
                    if( !tuple.Any() )
                    {
                        remainingUnknownDataTypes.Add(nodeId);
                    }
                    else
                    {
                        alreadyKnown.Add(tuple.First());
                    }
                }

                // Read all missing DataTypes information
                List<DataTypeRequestedData> data;
                if( remainingUnknownDataTypes.Count > 0 )
                {
                    // One batched read for all ids of this round; entries already collected are
                    // appended afterwards.
                    data = await ReadDataTypeDefinitionsAndNamesAsync(remainingUnknownDataTypes).ConfigureAwait(false);
                    data.AddRange(alreadyKnown);
                }
                else
                {
                    data = alreadyKnown;
                }

                if( TraceBase<TraceClientModuleInfo>.IncludeData )
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Unknown DataTypes {");
                    foreach( DataTypeRequestedData d in data )
                    {
                        TraceBase<TraceClientModuleInfo>.Data(block, "    - " + d.Name);
                    }
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // Sort the returned DataTypes into three caterogies

                // SimpleTypes
                List<DataTypeRequestedData> unknownSimpleDataTypes = new List<DataTypeRequestedData>();
                List<DataTypeRequestedData> unknownEnumBuiltInTypes = new List<DataTypeRequestedData>();
                List<DataTypeRequestedData> unknownStructures = new List<DataTypeRequestedData>();
                // Classification by definition: none means a simple type, an EnumDefinition an
                // enumeration or option set, and a StructureDefinition a new structure unless it
                // is already in the collected list. Collected structures that came in through
                // alreadyKnown are skipped by that last check.
                foreach( DataTypeRequestedData d in data )
                {
                    DataTypeDefinitionDataType dataTypeDefinition = d.DataTypeDefinition;
                    if( dataTypeDefinition == null )
                    {
                        unknownSimpleDataTypes.Add(d);
                        if( TraceBase<TraceClientModuleInfo>.IncludeData )
                        {
                            TraceBase<TraceClientModuleInfo>.Data("Simple DataType: " + d.Name);
                        }
                    }
                    else if( dataTypeDefinition is EnumDefinitionDataType )
                    {
                        unknownEnumBuiltInTypes.Add(d);
                        if( TraceBase<TraceClientModuleInfo>.IncludeData )
                        {
                            TraceBase<TraceClientModuleInfo>.Data("Enumerated DataType: " + d.Name);
                        }
                    }
                    else if( dataTypeDefinition is StructureDefinitionDataType && !previouslyCreatedStructures.Where(data => data.NodeId == d.NodeId).Any() )
                    {
                        unknownStructures.Add(d);
                        if( TraceBase<TraceClientModuleInfo>.IncludeData )
                        {
                            TraceBase<TraceClientModuleInfo>.Data("Structured DataType: " + d.Name);
                        }
                    }
                }

                // create DataType structures for enumerations and SimpleTypes

                // Simple Data types
                await CreateSimpleTypesAndEnumsAsync(unknownSimpleDataTypes, unknownEnumBuiltInTypes).ConfigureAwait(false);


                // Structured Data types
                if( unknownStructures.Count == 0 )
                {
                    // No new structures means no further dependencies to follow.
                    return;
                }

                // for DataTypes with an StructureDefinition, create GenericDataTypeDefinition
                foreach( DataTypeRequestedData d in unknownStructures )
                {
                    // Shell objects come first, for the same reason as in the entry methods:
                    // structures of this round may refer to each other.
                    GenericStructuredDataTypeDefinition newStructure = new GenericStructuredDataTypeDefinition()
                    {
                        DataTypeId = d.NodeId,
                        Name = d.Name
                    };
                    d.GenericStructureDefinition = newStructure;

                    if( d.DataTypeDefinition is StructureDefinitionDataType structDef )
                    {
                        d.SuperTypeId = structDef.BaseDataType;
                    }
                }
                // Add the new DataTypes to previouslyCreatedStructures
                previouslyCreatedStructures.AddRange(unknownStructures);

                // Check if there are unknown DataTypes in the newly created structures
                List<NodeId> newUnknownDataTypes = new List<NodeId>();
                // Collects dependencies of the new structures that are neither cached nor already
                // collected; the collected-list check also stops cycles such as A having a field
                // of type B while B has one of type A.
                foreach( DataTypeRequestedData d in unknownStructures )
                {
                    foreach( NodeId dataTypeId in UnknownDataTypes(d.DataTypeDefinition as StructureDefinitionDataType) )
                    {
                        if( !newUnknownDataTypes.Contains(dataTypeId) && !previouslyCreatedStructures.Where(data => data.NodeId == dataTypeId).Any() )
                        {
                            newUnknownDataTypes.Add(dataTypeId);
                        }
                    }
                }

                // Run recursive
                if( newUnknownDataTypes.Count > 0 && recursionCounter <= MaxRecursion )
                {
                    await FetchUnknownDataTypesRecAsync(newUnknownDataTypes, previouslyCreatedStructures, recursionCounter + 1).ConfigureAwait(false);
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.FetchUnknownDataTypesRecAsync");
                }
            }
        }

        /// <summary>
        /// Gets the EncodingIds for all DataTypes. Wrote for reducing serverr lode with few Translate calls.
        /// </summary>
        /// <param name="structures"></param>
        /// <returns></returns>
        private async Task GetEncodingIds(IList<DataTypeRequestedData> structures)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.GetEncodingIds");
            }

            try
            {
                // Three paths per structure, in the fixed order Binary, XML, JSON, each following
                // HasEncoding forward to the node with that browse name.
                List<BrowsePath> browsePaths = new List<BrowsePath>();
                // Each string converts to a QualifiedName; the order of this list fixes which
                // result slot holds which encoding below.
                List<QualifiedName> encodingNodeNames = new List<QualifiedName> { "Default Binary", "Default XML", "Default JSON" };

                foreach ( DataTypeRequestedData data in structures )
                {
                    foreach( QualifiedName encodingNodeName in encodingNodeNames )
                    {
                        browsePaths.Add(new BrowsePath()
                        {
                            StartingNode = data.NodeId,
                            RelativePath = new RelativePath()
                            {
                                Elements = new RelativePathElementCollection()
                                {
                                    new RelativePathElement()
                                    {
                                        IsInverse = false,
                                        ReferenceTypeId = ReferenceTypeIds.HasEncoding,
                                        TargetName = encodingNodeName
                                    }
                                }
                            }
                        });
                    }
                }

                // Read EncodingIds
                List<BrowsePathResult> translateResponse = await ServiceClient.TranslateBrowsePathAsync(m_session, browsePaths, new RequestSettings() { MaxOperationsPerRequest = MaxNodesPerTranslateBrowsePathsToNodeIds }).ConfigureAwait(false);

                // Results line up with the paths: structure k owns entries 3k, 3k+1 and 3k+2.
                // Example: two structures give six results, and resultIndex 3 selects
                // structures[1] because 3 / 3 is 1.
                int resultIndex = 0;
                while( resultIndex < translateResponse.Count )
                {
                    DataTypeRequestedData data = structures[resultIndex / encodingNodeNames.Count];

                    // A failed path leaves that encoding id null; for a good one only the first
                    // target is used, converted with the session's namespace table.
                    if( translateResponse[resultIndex].StatusCode.IsGood() )
                    {
                        data.BinaryEncodingId = translateResponse[resultIndex].Targets[0].TargetId.ToNodeId(Session.NamespaceUris);
                    }
                    if( translateResponse[resultIndex + 1].StatusCode.IsGood() )
                    {
                        data.XmlEncodingId = translateResponse[resultIndex + 1].Targets[0].TargetId.ToNodeId(Session.NamespaceUris);
                    }
                    if( translateResponse[resultIndex + 2].StatusCode.IsGood() )
                    {
                        data.JsonEncodingId = translateResponse[resultIndex + 2].Targets[0].TargetId.ToNodeId(Session.NamespaceUris);
                    }

                    // Advances by the number of encoding names, one block per structure.
                    resultIndex += encodingNodeNames.Count;
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.GetEncodingIds");
                }
            }
        }


        /// <summary>
        /// Creates a GenericStructuredDataTypeDefinition and puts all necessary data into it. Also adds it to the datatype dictionary. 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="fetchedData"></param>
        /// <returns></returns>
        private GenericStructuredDataTypeDefinition CreateAndAddStructure(DataTypeRequestedData data, List<DataTypeRequestedData> fetchedData)
        {
            // Null in the dictionary path, where the shell came from the converter rather than
            // from a StructureDefinition.
            StructureDefinitionDataType structure = data.DataTypeDefinition as StructureDefinitionDataType;
            GenericStructuredDataTypeDefinition newStructure = data.GenericStructureDefinition;


            if( newStructure == null )
            {
                // A shell is required; every path that reaches here has attached one to data
                // beforehand.
                throw new ArgumentException("data.GenericStructureDefinition is null", nameof(structure));
            }

            if( structure != null )
            {
                newStructure.StructureType = structure.StructureType;
            }
            else
            {
                // No definition to read from: the StructureType already on the converted structure
                // is kept.
                newStructure.StructureType = data.GenericStructureDefinition.StructureType;
            }

            // The collected values overwrite those on the shell, including any encoding ids the
            // converter set; ids GetEncodingIds did not find become null.
            newStructure.Name = data.Name;
            newStructure.DataTypeId = data.NodeId;
            newStructure.BinaryEncodingId = data.BinaryEncodingId;
            newStructure.XmlEncodingId = data.XmlEncodingId;
            newStructure.JsonEncodingId = data.JsonEncodingId;

            // Find superClass
            if( data.SuperTypeId != null && data.SuperTypeId != DataTypeIds.Structure && data.SuperTypeId != DataTypeIds.Union )
            {
                if( TryGetDataType(data.SuperTypeId, out GenericDataTypeDefinition dataType) )
                {
                    newStructure.SuperType = dataType as GenericStructuredDataTypeDefinition;
                }
                else
                {
                    // A parent found only in this batch is linked through its shell, which its own
                    // CreateAndAddStructure call completes.
                    DataTypeRequestedData superType = fetchedData.FirstOrDefault(d => d.NodeId == data.SuperTypeId);
                    if( superType != null )
                    {
                        newStructure.SuperType = superType.GenericStructureDefinition;
                    }
                }
            }

            // Parse fields of structure
            lock( m_dictionaryLock )
            {
                // Added before the fields are resolved, so a field whose type is this structure
                // itself is found in the cache.
                AddDataType(newStructure);

                // check if it's a structure or union
                if( structure != null )
                {
                    // Each field type comes from the cache, which by now also holds the simple
                    // types and enums of this fetch and the structures already added from this
                    // batch, or else from a shell in fetchedData.
                    foreach( StructureFieldDataType field in structure.Fields )
                    {
                        if( !TryGetDataType(field.DataType, out GenericDataTypeDefinition dataType) )
                        {
                            // First throws when no shell has this id, so every field type must be
                            // cached or collected by the time the structure is built.
                            DataTypeRequestedData data2 = fetchedData.First(d => d.NodeId == field.DataType);
                            if( data2 != null )
                            {
                                dataType = data2.GenericStructureDefinition;
                            }
                        }
                        if( dataType == null )
                        {
                            // this cannot happen
                            throw new Exception();
                        }
                        // The field keeps a reference to the type definition, which may still be
                        // an incomplete shell at this moment.
                        newStructure.AddField(field, dataType);
                    }
                }
            }

            if( TraceBase<TraceClientModuleInfo>.IncludeData )
            {
                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                TraceBase<TraceClientModuleInfo>.Data(block, "GenericStructuredDataTypeDefinition {");
                TraceBase<TraceClientModuleInfo>.Data(block, "    Name: " + newStructure.Name);
                TraceBase<TraceClientModuleInfo>.Data(block, "    StructureType: " + newStructure.StructureType);
                TraceBase<TraceClientModuleInfo>.Data(block, "    SuperType: " + newStructure.SuperType?.Name);
                TraceBase<TraceClientModuleInfo>.Data(block, "    DataTypeId: " + newStructure.DataTypeId);
                TraceBase<TraceClientModuleInfo>.Data(block, "    BinaryEncodingId: " + newStructure.BinaryEncodingId);
                TraceBase<TraceClientModuleInfo>.Data(block, "    XmlEncodingId: " + newStructure.XmlEncodingId);
                TraceBase<TraceClientModuleInfo>.Data(block, "    JsonEncodingId: " + newStructure.JsonEncodingId);
                TraceBase<TraceClientModuleInfo>.Data(block, "    Fields {");
                foreach( GenericStructureField field in newStructure.Fields )
                {
                    TraceBase<TraceClientModuleInfo>.Data(block, "        " + field.Name + ", DataType: " + field.DataType.Name + ", DataTypeId: " + field.DataType.DataTypeId + ", ValueRank: " + field.ValueRank);
                }
                TraceBase<TraceClientModuleInfo>.Data(block, "    }");
                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
            }

            return newStructure;
        }


        /// <summary>
        /// Creates BuiltInDataTypes, SimpleTypes and Enums and adds them to m_dataTypes.
        /// </summary>
        /// <param name="unknownSimpleDataTypes"></param>
        /// <param name="unknownEnumBuiltInTypes"></param>
        private async Task CreateSimpleTypesAndEnumsAsync(List<DataTypeRequestedData> unknownSimpleDataTypes, List<DataTypeRequestedData> unknownEnumBuiltInTypes)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.CreateSimpleTypesAndEnumsAsync");
            }

            try
            {
                // Nothing to resolve when both lists are empty, which spares a browse call with no
                // descriptions.
                if( unknownSimpleDataTypes.Count > 0 || unknownEnumBuiltInTypes.Count > 0 )
                {
                    // Simple ids first, then enum ids, in one list, so builtInTypes[i] belongs to
                    // simple type i and builtInTypes[simpleCount + j] to enum j. Example: two
                    // simple types and three enums put enum 1 at index 3.
                    List<NodeId> simpleTypesIds = new List<NodeId>();
                    simpleTypesIds.AddRange(unknownSimpleDataTypes.Select(item => item.NodeId).ToList());
                    simpleTypesIds.AddRange(unknownEnumBuiltInTypes.Select(item => item.NodeId).ToList());
                    List<BuiltInType> builtInTypes = await GetBuiltInTypesAsync(simpleTypesIds).ConfigureAwait(false);

                    // Create simple data types
                    for( int i = 0; i < unknownSimpleDataTypes.Count; i++ )
                    {
                        DataTypeRequestedData item = unknownSimpleDataTypes[i];
                        // Null means the HasSubtype walk found no built-in type; such a simple
                        // type is not cached.
                        if( builtInTypes[i] != BuiltInType.Null )
                        {
                            AddDataType(new GenericSimpleDataTypeDefinition(item.Name, item.NodeId, builtInTypes[i]));

                            if( TraceBase<TraceClientModuleInfo>.IncludeData )
                            {
                                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                                TraceBase<TraceClientModuleInfo>.Data(block, "GenericSimpleDataTypeDefinition {");
                                TraceBase<TraceClientModuleInfo>.Data(block, "    Name: " + item.Name);
                                TraceBase<TraceClientModuleInfo>.Data(block, "    DataTypeId: " + item.NodeId);
                                TraceBase<TraceClientModuleInfo>.Data(block, "    BuiltInType: " + builtInTypes[i]);
                                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                            }
                        }
                    }

                    // Create enumerations
                    for( int i = 0; i < unknownEnumBuiltInTypes.Count; i++ )
                    {
                        DataTypeRequestedData item = unknownEnumBuiltInTypes[i];
                        BuiltInType builtInType = builtInTypes[unknownSimpleDataTypes.Count + i];
                        EnumDefinitionDataType enumDef = item.DataTypeDefinition as EnumDefinitionDataType;

                        // An enum based on Int32 or Enumeration becomes an enumeration; other base
                        // types become an option set below.
                        if( builtInType == BuiltInType.Int32 || builtInType == BuiltInType.Enumeration )
                        {
                            // Enumerations
                            GenericEnumerationDataTypeDefinition data = new GenericEnumerationDataTypeDefinition()
                            {
                                Name = item.Name,
                                DataTypeId = item.NodeId,
                            };
                            // The enumeration's entries are taken one by one from the
                            // EnumDefinition the server returned.
                            foreach( EnumField field in enumDef.Fields )
                            {
                                data.AddField(field);
                            }
                            AddDataType(data);

                            if( TraceBase<TraceClientModuleInfo>.IncludeData )
                            {
                                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                                TraceBase<TraceClientModuleInfo>.Data(block, "GenericEnumerationDataTypeDefinition {");
                                TraceBase<TraceClientModuleInfo>.Data(block, "    Name: " + data.Name);
                                TraceBase<TraceClientModuleInfo>.Data(block, "    DataTypeId: " + data.DataTypeId);
                                TraceBase<TraceClientModuleInfo>.Data(block, "    Fields {");
                                foreach( GenericEnumerationField field in data.Fields )
                                {
                                    TraceBase<TraceClientModuleInfo>.Data(block, "        " + field.Name + ", Value: " + field.Value);
                                }
                                TraceBase<TraceClientModuleInfo>.Data(block, "    }");
                                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                            }
                        }
                        else
                        {
                            GenericOptionSetDataTypeDefinition data;
                            // The built-in type sets the option set's storage: Byte, UInt16,
                            // UInt32, UInt64, or a structured form for ExtensionObject; any other
                            // base type throws.
                            switch( builtInType )
                            {
                                case BuiltInType.Byte:
                                    data = new GenericOptionSetDataTypeDefinition(GenericOptionSetDataTypeDefinition.Length.Byte);
                                    break;
                                case BuiltInType.UInt16:
                                    data = new GenericOptionSetDataTypeDefinition(GenericOptionSetDataTypeDefinition.Length.UIntShort);
                                    break;
                                case BuiltInType.UInt32:
                                    data = new GenericOptionSetDataTypeDefinition(GenericOptionSetDataTypeDefinition.Length.UIntNormal);
                                    break;
                                case BuiltInType.UInt64:
                                    data = new GenericOptionSetDataTypeDefinition(GenericOptionSetDataTypeDefinition.Length.UIntLong);
                                    break;
                                case BuiltInType.ExtensionObject:
                                    data = new GenericOptionSetDataTypeDefinition(GenericOptionSetDataTypeDefinition.Length.Structured);
                                    break;
                                default:
                                    // this cannot happen
                                    throw new Exception();
                            }

                            data.Name = item.Name;
                            data.DataTypeId = item.NodeId;

                            // OptionSet (bitflag)
                            foreach( EnumField field in enumDef.Fields )
                            {
                                data.AddField(field);
                            }
                            AddDataType(data);

                            if( TraceBase<TraceClientModuleInfo>.IncludeData )
                            {
                                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                                TraceBase<TraceClientModuleInfo>.Data(block, "GenericOptionSetDataTypeDefinition {");
                                TraceBase<TraceClientModuleInfo>.Data(block, "    Name: " + data.Name);
                                TraceBase<TraceClientModuleInfo>.Data(block, "    DataTypeId: " + data.DataTypeId);
                                TraceBase<TraceClientModuleInfo>.Data(block, "    BuiltInType: " + data.BuiltInType);
                                TraceBase<TraceClientModuleInfo>.Data(block, "    Fields {");
                                foreach( GenericEnumerationField field in data.Fields )
                                {
                                    TraceBase<TraceClientModuleInfo>.Data(block, "        " + field.Name + ", Value: " + field.Value);
                                }
                                TraceBase<TraceClientModuleInfo>.Data(block, "    }");
                                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                            }
                        }
                    }
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.CreateSimpleTypesAndEnumsAsync");
                }
            }
        }


        /// <summary>
        /// Parses all Fields with ValueRank of Scalar or 1 (OneDimension)
        /// </summary>
        /// <param name="structureDefinition"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        private async Task ParseFieldsWithAllowSubtypesAsync(GenericStructuredDataTypeDefinition structureDefinition, BaseGenericEncodeableObject ret)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.ParseFieldsWithAllowSubtypesAsync");
            }

            try
            {
                // Parse Value data, if allowSubTypes is set and field contains an extension object
                if( ret is GenericEncodeableStructure structure )
                {
                    foreach( GenericStructureField field in structureDefinition.Fields )
                    {
                        if( field.BuiltInType == BuiltInType.ExtensionObject )
                        {
                            if( field.ValueRank == ValueRanks.Scalar )
                            {
                                ExtensionObject value = structure[field.Name].ToExtensionObject();

                                // Null values and bodies not in binary encoding are left as they
                                // are.
                                if( value != null && value.Encoding == ExtensionObjectEncoding.Binary )
                                {
                                    IEncodeable parsedValue = await ParseValueInternalAsync(value).ConfigureAwait(false);
                                    // The undecoded ExtensionObject is replaced by a Variant
                                    // holding the decoded object.
                                    structure[field.Name] = new Variant(parsedValue);
                                }
                            }
                            else if( field.ValueRank == ValueRanks.OneDimension )
                            {
                                // In arrays each binary element is decoded and rewrapped in a new
                                // ExtensionObject; other elements are copied unchanged, so the
                                // array keeps its length and order.
                                ExtensionObject[] valueArray = structure[field.Name].ToExtensionObjectArray();
                                if( valueArray != null )
                                {
                                    List<ExtensionObject> newExtensionObjects = new List<ExtensionObject>();
                                    foreach( ExtensionObject value in valueArray )
                                    {
                                        if( value.Encoding == ExtensionObjectEncoding.Binary )
                                        {
                                            IEncodeable parsedValue = await ParseValueInternalAsync(value).ConfigureAwait(false);
                                            newExtensionObjects.Add(new ExtensionObject(parsedValue));
                                        }
                                        else
                                        {
                                            newExtensionObjects.Add(value);
                                        }
                                    }
                                    structure[field.Name] = new Variant(newExtensionObjects);
                                }
                            }
                        }
                    }

                    return;
                }
                // For a union only the selected field carries a value; SwitchField is 1-based and
                // 0 means no field, so SwitchField 2 selects Fields[1].
                GenericEncodeableUnion geu = ret as GenericEncodeableUnion;
                if( geu != null && geu.SwitchField != 0 )
                {
                    GenericStructureField field = structureDefinition.Fields[(int)geu.SwitchField - 1];
                    if( field.BuiltInType == BuiltInType.ExtensionObject )
                    {
                        if( field.ValueRank == ValueRanks.Scalar )
                        {
                            ExtensionObject value = geu[field.Name].ToExtensionObject();
                            if( value.Encoding == ExtensionObjectEncoding.Binary )
                            {
                                IEncodeable parsedValue = await ParseValueInternalAsync(value).ConfigureAwait(false);
                                geu[field.Name] = new Variant(parsedValue);
                                return;
                            }
                        }
                        else if( field.ValueRank == ValueRanks.OneDimension )
                        {
                            ExtensionObject[] valueArray = geu[field.Name].ToExtensionObjectArray();
                            List<ExtensionObject> newExtensionObjects = new List<ExtensionObject>();
                            foreach( ExtensionObject value in valueArray )
                            {
                                if( value.Encoding == ExtensionObjectEncoding.Binary )
                                {
                                    IEncodeable parsedValue = await ParseValueInternalAsync(value).ConfigureAwait(false);
                                    newExtensionObjects.Add(new ExtensionObject(parsedValue));
                                }
                                else
                                {
                                    newExtensionObjects.Add(value);
                                }
                            }
                            geu[field.Name] = new Variant(newExtensionObjects);
                        }
                    }
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.ParseFieldsWithAllowSubtypesAsync");
                }
            }
        }


        /// <summary>
        /// Parses all fields of one value, if allowSubtyping is used and the structure is already known for the fields.
        /// </summary>
        /// <param name="structureDefinition"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        private void ParseFieldsWithAllowSubtypesWithoutFetching(GenericStructuredDataTypeDefinition structureDefinition, BaseGenericEncodeableObject ret)
        {

            // Mirrors ParseFieldsWithAllowSubtypesAsync but decodes nested values only from the
            // cache; a nested type that is missing throws, which ParseValueAsync catches to start
            // the fetching pass.
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> DataTypeDefinitionManager.ParseFieldsWithAllowSubtypesWithoutFetching");
            }

            try
            {
                // Parse Value data, if allowSubTypes is set and field contains an extension object
                if( ret is GenericEncodeableStructure structure )
                {
                    foreach( GenericStructureField field in structureDefinition.Fields )
                    {
                        if( field.BuiltInType == BuiltInType.ExtensionObject )
                        {
                            if( field.ValueRank == ValueRanks.Scalar )
                            {
                                Variant variant = structure[field.Name];
                                ExtensionObject value = variant.ToExtensionObject();
                                if( value.Encoding == ExtensionObjectEncoding.Binary )
                                {
                                    // Recursion stays within the cache: the nested decode below
                                    // also uses only cached definitions.
                                    IEncodeable parsedValue = ParseValueInternalWithoutFetching(value);
                                    structure[field.Name] = new Variant(parsedValue);
                                }
                            }
                            else if( field.ValueRank == ValueRanks.OneDimension )
                            {
                                Variant variant = structure[field.Name];
                                ExtensionObject[] valueArray = variant.ToExtensionObjectArray();
                                List<ExtensionObject> newExtensionObjects = new List<ExtensionObject>();
                                foreach( ExtensionObject value in valueArray )
                                {
                                    if( value.Encoding == ExtensionObjectEncoding.Binary )
                                    {
                                        IEncodeable parsedValue = ParseValueInternalWithoutFetching(value);
                                        newExtensionObjects.Add(new ExtensionObject(parsedValue));
                                    }
                                    else
                                    {
                                        newExtensionObjects.Add(value);
                                    }
                                }
                                structure[field.Name] = new Variant(newExtensionObjects);
                            }
                        }
                    }
                    return;
                }
                else if( ret is GenericEncodeableUnion geu )
                {
                    if( geu.SwitchField != 0 )
                    {
                        // Same 1-based selection as in the fetching variant: SwitchField n picks
                        // Fields[n - 1].
                        GenericStructureField field = structureDefinition.Fields[(int)geu.SwitchField - 1];
                        if( field.BuiltInType == BuiltInType.ExtensionObject )
                        {
                            if( field.ValueRank == ValueRanks.Scalar )
                            {
                                Variant variant = geu[field.Name];
                                ExtensionObject value = variant.ToExtensionObject();
                                if( value.Encoding == ExtensionObjectEncoding.Binary )
                                {
                                    IEncodeable parsedValue = ParseValueInternalWithoutFetching(value);
                                    geu[field.Name] = new Variant(parsedValue);
                                    return;
                                }
                            }
                            else if( field.ValueRank == ValueRanks.OneDimension )
                            {
                                Variant variant = geu[field.Name];
                                ExtensionObject[] valueArray = variant.ToExtensionObjectArray();
                                List<ExtensionObject> newExtensionObjects = new List<ExtensionObject>();
                                foreach( ExtensionObject value in valueArray )
                                {
                                    if( value.Encoding == ExtensionObjectEncoding.Binary )
                                    {
                                        IEncodeable parsedValue = ParseValueInternalWithoutFetching(value);
                                        newExtensionObjects.Add(new ExtensionObject(parsedValue));
                                    }
                                    else
                                    {
                                        newExtensionObjects.Add(value);
                                    }
                                }
                                geu[field.Name] = new Variant(newExtensionObjects);
                            }
                        }
                    }
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= DataTypeDefinitionManager.ParseFieldsWithAllowSubtypesWithoutFetching");
                }
            }
        }



        /// <summary>
        /// Parses a value of type ExtensionObject into the derived BaseGenericEncodeableObject class object without fetching unknown data types.
        /// Internal parse function
        /// </summary>
        private BaseGenericEncodeableObject ParseValueInternalWithoutFetching(ExtensionObject value)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(ParseValueInternalWithoutFetching) + "({0}, {1})", value?.TypeId, value?.Body);
            }

            try
            {
                // Parse outer value
                if( !TryGetDataType(value.TypeId.ToNodeId(Session.NamespaceUris), out GenericDataTypeDefinition dataTypeDefinition) )
                {
                    throw new ArgumentException("DataType not in cache", nameof(value));
                }

                GenericStructuredDataTypeDefinition structureDefinition = (dataTypeDefinition as GenericStructuredDataTypeDefinition);
                BaseGenericEncodeableObject ret;
                using( BinaryDecoder decoder = new BinaryDecoder(value.Body as byte[], Session.MessageContext) )
                {
                    // Decodes with the session's message context, like the other decode sites,
                    // before the nested fields are handled.
                    ret = (BaseGenericEncodeableObject)decoder.ReadGenericEncodeable(null, structureDefinition);
                }


                // Parse extension objects in fields, if SubTypes are used
                ParseFieldsWithAllowSubtypesWithoutFetching(structureDefinition, ret);
                return ret;
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(ParseValueInternalWithoutFetching));
                }
            }
        }


        /// <summary>
        /// Read all specified structure definitions and also the names of the DataType.
        /// Supports several NodeIds to read.
        /// </summary>
        /// <param name="dataTypeIds"></param>
        /// <returns></returns>
        private async Task<List<DataTypeRequestedData>> ReadDataTypeDefinitionsAndNamesAsync(IList<NodeId> dataTypeIds)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(ReadDataTypeDefinitionsAndNamesAsync));
            }

            if( TraceBase<TraceClientModuleInfo>.IncludeData )
            {
                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                TraceBase<TraceClientModuleInfo>.Data(block, "Reading DataTypeDefinitions for {");
                foreach( NodeId dataTypeId in dataTypeIds )
                {
                    TraceBase<TraceClientModuleInfo>.Data(block, "    " + dataTypeId);
                }
                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
            }

            try
            {
                // Two reads per id, BrowseName then DataTypeDefinition; this is the reverse of the
                // order used by ReadStructureDefinitionAndNameAsync.
                List<ReadValueId> readIds = new List<ReadValueId>();
                foreach ( NodeId id in dataTypeIds )
                {
                    readIds.Add(new ReadValueId() { NodeId = id, AttributeId = Attributes.BrowseName });
                    readIds.Add(new ReadValueId() { NodeId = id, AttributeId = Attributes.DataTypeDefinition });
                }

                //do a read
                List<DataValue> response = await ServiceClient.ReadAsync(m_session, readIds, timestampsToReturn: TimestampsToReturn.Neither, settings: new RequestSettings() { MaxOperationsPerRequest = MaxNodesPerRead }).ConfigureAwait(false);

                List<DataTypeRequestedData> data = new List<DataTypeRequestedData>();
                // The trace block is started regardless of IncludeData and only ended when data
                // tracing is on.
                TraceBlock trace = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                if( TraceBase<TraceClientModuleInfo>.IncludeData )
                {
                    TraceBase<TraceClientModuleInfo>.Data(trace, "Read Results {");
                }

                // Walks the results in pairs: entry i is the name and i + 1 the definition of
                // dataTypeIds[i / 2]. Example: ids [a, b] give [a name, a definition, b name, b
                // definition], and i = 2 maps to b.
                for( int i = 0; i < response.Count; i += 2 )
                {
                    DataTypeRequestedData requestRequestedData = new DataTypeRequestedData
                    {
                        NodeId = dataTypeIds[i / 2]
                    };
                    data.Add(requestRequestedData);

                    // A failed name read leaves Name null; the record is still returned so that
                    // positions stay aligned with the input ids.
                    QualifiedName name = response[i].StatusCode.IsGood() ? response[i].Value as QualifiedName : null;
                    if( name != null )
                    {
                        requestRequestedData.Name = name.Name;
                        if( TraceBase<TraceClientModuleInfo>.IncludeData )
                        {
                            TraceBase<TraceClientModuleInfo>.Data(trace, "    DataTypeName " + requestRequestedData.Name + " for DataTypeId " + requestRequestedData.NodeId);
                        }
                    }
                    else
                    {
                        if( TraceBase<TraceClientModuleInfo>.IncludeData )
                        {
                            TraceBase<TraceClientModuleInfo>.Data(trace, "    DataTypeName for DataTypeId " + requestRequestedData.NodeId + " not found");
                        }
                    }

                    // The definition is kept only for a non-bad status with a non-null
                    // ExtensionObject value; everything else leaves it null, which
                    // FetchUnknownDataTypesRecAsync treats as a simple type.
                    if( !response[i + 1].StatusCode.IsBad() )
                    {
                        if( !response[i + 1].WrappedValue.IsNull )
                        {
                            ExtensionObject extensionObject = response[i + 1].Value as ExtensionObject;
                            if( extensionObject != null )
                            {
                                requestRequestedData.DataTypeDefinition = ExtensionObject.GetObject<DataTypeDefinitionDataType>(extensionObject);
                                if( TraceBase<TraceClientModuleInfo>.IncludeData )
                                {
                                    if( requestRequestedData.DataTypeDefinition != null )
                                    {
                                        TraceBase<TraceClientModuleInfo>.Data(trace, "    DataTypeDefinition for DataTypeId " + requestRequestedData.NodeId + " found");
                                    }
                                    else
                                    {
                                        TraceBase<TraceClientModuleInfo>.Data(trace, "    DataTypeDefinition for DataTypeId " + requestRequestedData.NodeId + " not found");
                                    }
                                }
                            }
                        }
                    }
                }
                if( TraceBase<TraceClientModuleInfo>.IncludeData )
                {
                    TraceBase<TraceClientModuleInfo>.Data(trace, "}");
                }

                if( TraceBase<TraceClientModuleInfo>.IncludeData )
                {
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(trace);
                }
                return data;
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(ReadDataTypeDefinitionsAndNamesAsync));
                }
            }
        }


        /// <summary>
        /// Gets the BuiltInTypes for multiple NodeIds
        /// </summary>
        /// <param name="dataTypeIds"></param>
        /// <returns></returns>
        private async Task<List<BuiltInType>> GetBuiltInTypesAsync(IList<NodeId> dataTypeIds)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(GetBuiltInTypesAsync));
            }

            if( TraceBase<TraceClientModuleInfo>.IncludeData )
            {
                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                TraceBase<TraceClientModuleInfo>.Data(block, "Get BuiltInTypes for {");
                foreach( NodeId dataTypeId in dataTypeIds )
                {
                    TraceBase<TraceClientModuleInfo>.Data(block, "    " + dataTypeId);
                }
                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
            }
            try
            {
                // Every slot starts unresolved (Null) at its own DataType id.
                GetBuiltInTypeData data = new GetBuiltInTypeData()
                {
                    BuiltInTypes = new List<BuiltInType>(),
                    IntermediateDataTypeIds = new List<NodeId>()
                };

                foreach( NodeId dataTypeId in dataTypeIds )
                {
                    data.BuiltInTypes.Add(BuiltInType.Null);
                    data.IntermediateDataTypeIds.Add(dataTypeId);
                }

                await GetBuiltInTypesRecAsync(data, 1).ConfigureAwait(false);

                // One entry per input id in input order; Null marks an id whose built-in type was
                // not found.
                return data.BuiltInTypes;
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(GetBuiltInTypesAsync));
                }
            }
        }

        /// <summary>
        /// Recursive method to get BuiltInTypes.
        /// </summary>
        private async Task GetBuiltInTypesRecAsync(GetBuiltInTypeData data, int recursionCounter)
        {
            if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> " + nameof(DataTypeDefinitionManager) + "." + nameof(GetBuiltInTypesRecAsync));
            }

            try
            {
                // Only unresolved slots are browsed, each for its inverse HasSubtype reference,
                // which gives its parent type.
                List<BrowseDescription> browseDescriptions = new List<BrowseDescription>();
                for( int i = 0; i < data.BuiltInTypes.Count; i++ )
                {
                    if( data.BuiltInTypes[i] == BuiltInType.Null )
                    {
                        browseDescriptions.Add(new BrowseDescription()
                        {
                            BrowseDirection = BrowseDirection.Inverse,
                            ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                            NodeId = data.IntermediateDataTypeIds[i]
                        });
                    }
                }

                // One reference list per description, in the same order, which hitCounter relies
                // on below.
                List<List<ReferenceDescription>> referencesList = await ServiceClient.BrowseListAsync(m_session, browseDescriptions).ConfigureAwait(false);

                bool needsNextRound = false;
                int hitCounter = 0;
                for( int i = 0; i < data.BuiltInTypes.Count; i++ )
                {
                    if( data.BuiltInTypes[i] == BuiltInType.Null )
                    {
                        // Get reference to parent
                        List<ReferenceDescription> references = referencesList[hitCounter++];
                        // No parent: the slot stays Null and ends unresolved unless another slot
                        // triggers a further round.
                        if( references.Count == 0 )
                        {
                            // No superType was found
                            if( TraceBase<TraceClientModuleInfo>.IncludeData )
                            {
                                TraceBase<TraceClientModuleInfo>.Data("No super type found for node " + data.IntermediateDataTypeIds[i]);
                            }
                            continue;
                        }
                        // More than one parent is reported as BadUnexpectedError.
                        if( references.Count != 1 )
                        {
                            throw new StatusException((StatusCode)StatusCodes.BadUnexpectedError);
                        }

                        NodeId nodeId = (NodeId)references[0].NodeId;

                        // Check if it is a root element
                        if( nodeId == ObjectIds.RootFolder )
                        {
                            continue;
                        }

                        // Should be a well-known type or known to us
                        if( TryGetDataType(nodeId, out GenericDataTypeDefinition superType) )
                        {
                            data.BuiltInTypes[i] = superType.BuiltInType;
                            continue;
                        }

                        // run next loop
                        data.IntermediateDataTypeIds[i] = nodeId;
                        needsNextRound = true;
                    }
                }
                // Bounded like the structure walk: starting at 1, at most 21 rounds; slots still
                // unresolved then remain Null.
                if( needsNextRound && recursionCounter <= MaxRecursion )
                {
                    await GetBuiltInTypesRecAsync(data, recursionCounter + 1).ConfigureAwait(false);
                }
            }
            finally
            {
                if( TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall )
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= " + nameof(DataTypeDefinitionManager) + "." + nameof(GetBuiltInTypesRecAsync));
                }
            }
        }



        /// <summary>
        /// Releases the session subscription, the DataTypeManager, the cached entries and the
        /// semaphore through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
