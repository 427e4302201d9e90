/*
 * Fetches OPC UA DataType dictionaries and DataType descriptions from a server, caches them, and
 * uses them to build generic structure types or to decode ExtensionObject bodies. Each server
 * operation is a Begin/End pair backed by a private AsyncResultBase state object and a chain of
 * callbacks: connect if needed, then browse, translate or read, and finally OperationCompleted or
 * Fault; the blocking and Task-returning methods wrap those pairs. The description chain runs from
 * a DataType through HasEncoding to an encoding, through HasDescription to a description, and
 * through inverse HasComponent to its dictionary; the dictionary chain browses to the type system
 * and reads the schema bytes in blocks. Dictionaries and descriptions sit in maps guarded by one
 * lock, keyed by node ids rewritten into namespace-URI form so keys do not depend on one session's
 * namespace indexes. Every callback compares the session captured at Begin with the current one
 * and abandons the operation if they differ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NormeTra.OpcBinary;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Manages the data types known to a server.
    /// </summary>
    [Obsolete("Use DataTypeDefinitionManager instead")]
    public class DataTypeManager : SessionMethodHelper
    {
        #region Public Methods


        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        /// <param name="application"></param>
        public DataTypeManager(ApplicationInstanceBase application) : base(application)
        {
            // Both constructors create the caches empty and load nothing, so the first lookup on a
            // new manager always misses and goes to the server; entries only appear through
            // AddDictionaryToCache and AddDescriptionToCache.
            m_dictionaries = new Dictionary<ExpandedNodeId, DataTypeDictionary>();
            m_descriptions = new Dictionary<ExpandedNodeId, DataTypeDescription>();
            m_encodings = new Dictionary<ExpandedNodeId, DataTypeDescription>();
        }

        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        /// <remarks>Initializes a new instance of the <see cref="DataTypeManager"/> class.</remarks>
        /// <param name="session">The session.</param>
        public DataTypeManager(Session session) : base(session)
        {
            // Same empty caches as the application-based constructor; here the manager starts out
            // bound to an existing session, whose namespace table the URI rewriting and every
            // browse and read use.
            m_dictionaries = new Dictionary<ExpandedNodeId, DataTypeDictionary>();
            m_descriptions = new Dictionary<ExpandedNodeId, DataTypeDescription>();
            m_encodings = new Dictionary<ExpandedNodeId, DataTypeDescription>();
        }

        /// <summary>
        /// Gets or sets the size of the blocks used to read DataType Dictionaries.
        /// </summary>
        /// <value>The size of the block.</value>
        public int BlockSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable read with index range].
        /// </summary>
        /// <value><c>true</c> if [disable read with index range]; otherwise, <c>false</c>.</value>
        public bool DisableReadWithIndexRange { get; set; }

        #region Public methods

        /// <summary>
        /// Adds the dictionary to the local cache.
        /// </summary>
        /// <param name="typeSystemId">The id for DataTypes defined with the schemas in the dictionary.</param>
        /// <param name="dictionaryId">The dictionary id.</param>
        /// <param name="schemaData">The schema data.</param>
        /// <returns>The dictionary added to the cache.</returns>
        public DataTypeDictionary AddDictionaryToCache(NodeId typeSystemId, ExpandedNodeId dictionaryId, byte[] schemaData)
        {
            // The entry trace is written only when program-flow tracing is on, and the matching
            // exit trace sits in the finally block, so it is written on a normal return and on a
            // throw alike. Every traced method in this class follows this same try/finally shape.
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.AddDictionaryToCache({typeSystemId}, {dictionaryId})");
            }

            try
            {
                // All three arguments are checked before any parsing, so a null type system id, a
                // null dictionary id, or a null or zero-length byte array throws
                // ArgumentNullException and leaves the cache untouched.
                if (NodeId.IsNull(typeSystemId))
                {
                    throw new ArgumentNullException("typeSystemId");
                }

                if (NodeId.IsNull(dictionaryId))
                {
                    throw new ArgumentNullException("dictionaryId");
                }

                if (schemaData == null || schemaData.Length == 0)
                {
                    throw new ArgumentNullException("schemaData");
                }

                // The entry is marked IsInCache as soon as it is created; NamespaceUri and the
                // parsed Schema are filled in below, and no other caller can see the object until
                // it is stored under the lock.
                DataTypeDictionary dictionary = new DataTypeDictionary
                {
                    TypeSystemId = typeSystemId,
                    DictionaryId = dictionaryId,
                    SchemaData = schemaData,
                    IsInCache = true
                };

                Encoding.UTF8.GetString(dictionary.SchemaData);

                // The stream wraps the raw bytes without copying them and is disposed by the using
                // block once whichever parser runs has finished.
                MemoryStream istrm = new MemoryStream(dictionary.SchemaData);
                   
                using (istrm)
                {
                    // The type system id picks the parser: OPC Binary schemas are deserialized
                    // into a TypeDictionary, XML Schema ones are read as an XmlSchema, and any
                    // other id throws before the cache is touched. In both cases the schema's
                    // TargetNamespace becomes NamespaceUri, which later pairs with a description's
                    // TypeName to form the qualified name the builders look up.
                    if (dictionary.TypeSystemId == ObjectIds.OPCBinarySchema_TypeSystem)
                    {
                        // A malformed document makes Deserialize throw InvalidOperationException,
                        // which leaves this method; when called from the read callback, the catch
                        // there turns it into a fault of the dictionary operation.
                        XmlSerializer serializer = new XmlSerializer(typeof(TypeDictionary));

                        using (XmlReader reader = XmlReader.Create(istrm, Utils.DefaultXmlReaderSettings()))
                        {
                            TypeDictionary binarySchema = (TypeDictionary)serializer.Deserialize(reader);
                            dictionary.NamespaceUri = binarySchema.TargetNamespace;
                            dictionary.Schema = binarySchema;
                        }
                    }
                    else if (dictionary.TypeSystemId == ObjectIds.XmlSchema_TypeSystem)
                    {
                        using (XmlReader reader = XmlReader.Create(istrm, Utils.DefaultXmlReaderSettings()))
                        {
                            // With a null validation handler, XmlSchema.Read throws on schema
                            // errors instead of reporting them through a callback, so a broken
                            // schema never reaches the cache.
                            XmlSchema xmlSchema = XmlSchema.Read(reader, null);
                            dictionary.NamespaceUri = xmlSchema.TargetNamespace;
                            dictionary.Schema = xmlSchema;
                        }
                    }
                    else
                    {
                        throw new ArgumentException("The type system is not supported.", "typeSystemId");
                    }
                }
                
                // A relative id outside namespace 0 is rewritten into URI form so the key stays
                // the same across sessions whose namespace tables order URIs differently. For
                // example, an id in namespace 3 becomes an id carrying the URI found at index 3 of
                // the session's table. Namespace 0 ids and ids that already carry a URI are stored
                // as given.
                lock (m_lock)
                {
                    if (dictionaryId.NamespaceIndex != 0 && !dictionaryId.IsAbsolute)
                    {
                        // Without a session, or with a namespace index past the end of its table,
                        // the URI cannot be resolved, so the add throws instead of storing a key
                        // that later lookups could not rebuild.
                        if (Session == null || Session.NamespaceUris.Count <= dictionaryId.NamespaceIndex)
                        {
                            throw new ArgumentException("Cannot add a relative NodeId if there is no active Session.", "nodeId");
                        }

                        dictionaryId = new ExpandedNodeId(
                            dictionaryId.IdType,
                            dictionaryId.Identifier,
                            Session.NamespaceUris[(int)dictionaryId.NamespaceIndex]);
                    }

                    // The indexer replaces any earlier entry under the same key, so fetching a
                    // dictionary again swaps in the new copy; descriptions that already point at
                    // the old object keep pointing at it.
                    m_dictionaries[dictionaryId] = dictionary;
                }

                return (dictionary);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.AddDictionaryToCache");
                }
            }
        }

        /// <summary>
        /// Adds the DataTypeDescription to the local cache.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="description">The description.</param>
        private void AddDescriptionToCache(ExpandedNodeId nodeId, DataTypeDescription description)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.AddDescriptionToCache({nodeId})");
            }

            try
            {
                // This is called with encoding ids, description node ids and DataType ids, all
                // mapping to the same description object, so one description can sit under up to
                // three keys in m_descriptions.
                if (NodeId.IsNull(nodeId))
                {
                    throw new ArgumentNullException("descriptionId");
                }

                if (description == null)
                {
                    throw new ArgumentNullException("description");
                }

                lock (m_lock)
                {
                    // Same URI rewrite as for dictionaries; the Find methods apply it as well,
                    // which is what lets a lookup with a relative id hit an entry that was added
                    // with one.
                    if (nodeId.NamespaceIndex != 0 && !nodeId.IsAbsolute)
                    {
                        if (Session == null || Session.NamespaceUris.Count <= nodeId.NamespaceIndex)
                        {
                            throw new ArgumentException("Cannot add a relative NodeId if there is no active Session.", "nodeId");
                        }

                        nodeId = new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, Session.NamespaceUris[(int)nodeId.NamespaceIndex]);
                    }

                    // A later add under the same key replaces the stored description; the
                    // description chains rely on this when a description is refetched with
                    // doNotUseCache set.
                    m_descriptions[nodeId] = description;
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.AddDescriptionToCache");
                }
            }
        }

        /// <summary>
        /// Looks up the dictionary in the local cache.
        /// </summary>
        /// <param name="dictionaryId">The dictionary id.</param>
        /// <returns>The dictionary that was looked up.</returns>
        public DataTypeDictionary FindDictionaryInCache(ExpandedNodeId dictionaryId)
        {
            // A null id is treated as a plain miss rather than an error, unlike the Add methods,
            // so callers can pass ids straight through.
            if (NodeId.IsNull(dictionaryId))
            {
                return null;
            }

            DataTypeDictionary dictionary = null;

            lock (m_lock)
            {
                // A relative id that the current session cannot resolve returns null instead of
                // throwing, so callers treat it as a miss and go to the server, where a missing
                // session shows up as a connect or browse error.
                if (dictionaryId.NamespaceIndex != 0 && !dictionaryId.IsAbsolute)
                {
                    if (Session == null || Session.NamespaceUris.Count <= dictionaryId.NamespaceIndex)
                    {
                        return null;
                    }

                    dictionaryId = new ExpandedNodeId(
                        dictionaryId.IdType,
                        dictionaryId.Identifier,
                        Session.NamespaceUris[(int)dictionaryId.NamespaceIndex]);
                }

                // On a miss the method returns null from inside the lock; on a hit the dictionary
                // reference is returned after the lock is released, and the caller uses the shared
                // cached object, not a copy.
                if (!m_dictionaries.TryGetValue(dictionaryId, out dictionary))
                {
                    return null;
                }
            }

            return (dictionary);
        }

        /// <summary>
        /// Looks up the DataType Description in the local cache.
        /// </summary>
        /// <param name="descriptionId">The description id.</param>
        /// <returns>The DataType Description that was looked up.</returns>
        public DataTypeDescription FindDescriptionInCache(ExpandedNodeId descriptionId)
        {
            // Null ids are a miss here too, which lets BeginGetDescriptionFromDataType and the
            // encoding callback probe the cache without checking their ids first.
            if (NodeId.IsNull(descriptionId))
            {
                return null;
            }

            DataTypeDescription description = null;

            lock (m_lock)
            {
                // Resolves the id the same way AddDescriptionToCache stored it; without this step
                // a relative id would never match the URI-form key.
                if (descriptionId.NamespaceIndex != 0 && !descriptionId.IsAbsolute)
                {
                    if (Session == null || Session.NamespaceUris.Count <= descriptionId.NamespaceIndex)
                    {
                        return null;
                    }

                    descriptionId = new ExpandedNodeId(
                        descriptionId.IdType,
                        descriptionId.Identifier,
                        Session.NamespaceUris[(int)descriptionId.NamespaceIndex]);
                }

                // Keys may be DataType, encoding or description node ids, so this one lookup
                // serves the DataType entry point as well as the description-node check in the
                // encoding chain.
                if (!m_descriptions.TryGetValue(descriptionId, out description))
                {
                    return null;
                }
            }

            return (description);
        }

        /// <summary>
        /// Looks up the encoding in the local cache.
        /// </summary>
        /// <param name="encodingId">The encoding id.</param>
        /// <returns>The encoding in the local cache that was looked up.</returns>
        public DataTypeDescription FindEncodingInCache(ExpandedNodeId encodingId)
        {
            // Used by BeginGetDescriptionFromEncoding before any server call, so a repeat request
            // for the same encoding never leaves the client.
            if (NodeId.IsNull(encodingId))
            {
                return null;
            }

            DataTypeDescription description = null;

            lock (m_lock)
            {
                if (encodingId.NamespaceIndex != 0 && !encodingId.IsAbsolute)
                {
                    if (Session == null || Session.NamespaceUris.Count <= encodingId.NamespaceIndex)
                    {
                        return null;
                    }

                    encodingId = new ExpandedNodeId(
                        encodingId.IdType,
                        encodingId.Identifier,
                        Session.NamespaceUris[(int)encodingId.NamespaceIndex]);
                }

                // The lookup goes to m_descriptions, where AddDescriptionToCache stores entries
                // under encoding ids alongside description and DataType ids.
                if (!m_descriptions.TryGetValue(encodingId, out description))
                {
                    return null;
                }
            }

            return (description);
        }

        /// <summary>
        /// Creates a new type definition for the type defined by the Data Type.
        /// </summary>
        /// <param name="dataTypeId">The type for the new type definition.</param>
        /// <param name="encodingName">The name of the encoding to use.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <returns>The new type definition for the type defined by the DataType.</returns>
        public GenericStructureDataType NewTypeFromDataType(
            ExpandedNodeId dataTypeId, 
            QualifiedName encodingName, 
            bool doNotUseCache)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.NewTypeFromDataType({dataTypeId}, {encodingName}, {doNotUseCache})");
            }

            try
            {
                // A null DataType id throws before any server work; the async form below performs
                // the same check.
                if (NodeId.IsNull(dataTypeId))          
                {
                    throw new ArgumentNullException("dataTypeId");
                }

                // A null encoding name falls back to the browse name "Default Binary";
                // BeginGetDescriptionFromDataType applies the same default, so both entry points
                // choose the same encoding for a null name.
                if (QualifiedName.IsNull(encodingName))
                {
                    encodingName = new QualifiedName("Default Binary");
                }

                // The description is fetched by blocking in EndGetDescriptionFromDataType until
                // the whole browse and read chain completes or faults, and only then is it turned
                // into a type.
                DataTypeDescription description = GetDescriptionFromDataType(dataTypeId, encodingName, doNotUseCache);
                return (NewTypeFromDescription(description));
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.NewTypeFromDataType");
                }
            }
        }

        /// <summary>
        /// Creates a new type definition for the type defined by the Data Type.
        /// </summary>
        /// <param name="encodingId">The type for the new type definition.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <returns>The new type definition for the type defined by the DataType.</returns>
        public GenericStructureDataType NewTypeFromEncoding(ExpandedNodeId encodingId, bool doNotUseCache)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.NewTypeFromEncoding({encodingId}, {doNotUseCache})");
            }

            try
            {
                // NewTypeFromEncoding skips the DataType browse and starts from the encoding node,
                // so the description it gets may have no DataTypeId, and the type built from it
                // carries none either.
                if (NodeId.IsNull(encodingId))
                {
                    throw new ArgumentNullException("encodingId");
                }

                // The same blocking pattern as NewTypeFromDataType, through the encoding chain.
                DataTypeDescription description = GetDescriptionFromEncoding(encodingId, doNotUseCache);
                return (NewTypeFromDescription(description));
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.NewTypeFromEncoding");
                }
            }
        }

        ///<summary>
        ///Creates a new type definition for the type defined by the Data Type.
        ///</summary>
        ///<param name="description">The DataType description.</param>
        /// <returns>The new type definition for the type defined by the DataType.</returns>
        private GenericStructureDataType NewTypeFromDescription(DataTypeDescription description)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.NewTypeFromDescription");
            }

            try
            {
                // The branch follows the dictionary's type system, not the encoding the caller
                // asked for. For OPC Binary, a builder is created over the dictionary's
                // TypeDictionary; if that dictionary names types it does not define, every
                // available binary dictionary is listed and the missing ones are fetched and added
                // before the type is built.
                if (description.Dictionary.TypeSystemId == ObjectIds.OPCBinarySchema_TypeSystem)
                {
                    NormeTra.UaBase.GenericDataType dataType = null;

                    if (description.Dictionary.Schema is TypeDictionary)
                    {
                        BinarySchemaBuilder builder = new BinarySchemaBuilder((TypeDictionary)description.Dictionary.Schema);

                        // FetchUnknownTypes blocks on GetAvailableDictionaries and GetDictionary,
                        // so building a type from a dictionary that imports others costs extra
                        // server round trips. The set is cleared afterwards because those names
                        // have now been resolved.
                        if (builder.UnknownTypes != null && builder.UnknownTypes.Count > 0)
                        {
                            Dictionary<string, DataTypeDictionaryIdentity> cache =
                                GetAvailableDictionaries(ObjectIds.OPCBinarySchema_TypeSystem);

                            FetchUnknownTypes(builder, cache, builder.UnknownTypes);

                            builder.UnknownTypes.Clear();
                        }

                        // The lookup key pairs the description's TypeName with the dictionary's
                        // target namespace; for example, TypeName "Vector" in a dictionary whose
                        // TargetNamespace is U gives the qualified name with namespace U and local
                        // name "Vector".
                        XmlQualifiedName typeName = new XmlQualifiedName(
                            description.TypeName,
                            description.Dictionary.NamespaceUri);

                        dataType = builder.NewTypeFromDictionary(typeName);
                    }

                    // Only structure, opaque and union classes are accepted; a missing type or any
                    // other class raises BadDecodingError. The cast below relies on these three
                    // classes being built as GenericStructureDataType.
                    if (dataType == null ||
                        (dataType.TypeClass != GenericDataTypeClass.Structure &&
                        dataType.TypeClass != GenericDataTypeClass.Opaque && 
                        dataType.TypeClass != GenericDataTypeClass.Union))
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "The type cannot be mapped to a known structure.");
                    }

                    GenericStructureDataType structureType = (GenericStructureDataType)dataType;

                    // The description stores plain NodeIds, which are widened back to
                    // ExpandedNodeId here; the encoding id is set as the binary encoding so values
                    // of this type carry it.
                    structureType.DataTypeId = (ExpandedNodeId)description.DataTypeId;
                    structureType.BinaryEncodingNodeId = (ExpandedNodeId)description.EncodingId;

                    return (structureType);
                }

                if (description.Dictionary.TypeSystemId == ObjectIds.XmlSchema_TypeSystem)
                {
                    // The XML branch builds the type from the single schema and sets
                    // XmlEncodingNodeId instead of the binary id; unlike the binary branch it
                    // fetches no other dictionaries for types defined elsewhere.
                    GenericDataType dataType = null;

                    if (description.Dictionary.Schema is XmlSchema)
                    {
                        XmlQualifiedName typeName = new XmlQualifiedName(
                            description.TypeName,
                            description.Dictionary.NamespaceUri);

                        dataType = new XmlSchemaBuilder((XmlSchema)description.Dictionary.Schema).NewTypeFromDictionary(typeName);
                    }

                    if (dataType == null ||
                        (dataType.TypeClass != GenericDataTypeClass.Structure &&
                        dataType.TypeClass != GenericDataTypeClass.Opaque && 
                        dataType.TypeClass != GenericDataTypeClass.Union))
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "The type cannot be mapped to a known structure.");
                    }

                    GenericStructureDataType structureType = (GenericStructureDataType)dataType;

                    structureType.DataTypeId = (ExpandedNodeId)description.DataTypeId;
                    structureType.XmlEncodingNodeId = (ExpandedNodeId)description.EncodingId;

                    return (structureType);
                }

                // Reached for any type system id other than OPC Binary and XML Schema; both
                // branches above return or throw, so this line only runs when neither matched.
                throw new StatusException(StatusCodes.BadDecodingError, "TypeSystem is not supported.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.NewTypeFromDescription");
                }
            }
        }
        #endregion

        #region GetDictionary

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        /// <param name="dictionaryId">The dictionary id of the dictionary to be fetched.</param>
        /// <returns>The fetched dictionary.</returns>
        public DataTypeDictionary GetDictionary(ExpandedNodeId dictionaryId)
        {
            // Blocking form: starts the chain with no callback and waits in EndGetDictionary until
            // it completes or faults.
            IAsyncResult ar = BeginGetDictionary(dictionaryId, null, null);
            return EndGetDictionary(ar);
        }

        /// <summary>
        /// An async state object used by the BeginGetDictionary/EndGetDictionary methods.
        /// </summary>
        private class GetDictionaryAsyncState : AsyncResultBase
        {
            /// <summary>
            /// The session the operation is running on.
            /// </summary>
            public Session Session;

            /// <summary>
            /// The node id of the dictionary.
            /// </summary>
            public ExpandedNodeId DictionaryId;

            /// <summary>
            /// The node id of the type system the dictionary defines types for.
            /// </summary>
            public NodeId TypeSystemId;

            /// <summary>
            /// The stream used to write the dictionary.
            /// </summary>
            public MemoryStream Stream;

            /// <summary>
            /// The current index in the data.
            /// </summary>
            public int Index;

            /// <summary>
            /// The size of the block used to read data from the dictionary.
            /// </summary>
            public int BlockSize;

            /// <summary>
            /// The dictionary being built.
            /// </summary>
            public DataTypeDictionary Dictionary;

            /// <summary>
            /// Initializes the async operation.
            /// </summary>
            public GetDictionaryAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to get a DataType Dictionary from the server.
        /// </summary>
        /// <param name="dictionaryId">The dictionary id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>
        /// An IAsyncResult that can be used to wait for the operation to complete.
        /// </returns>
        public IAsyncResult BeginGetDictionary(
            ExpandedNodeId dictionaryId,
            AsyncCallback callback,
            object callbackData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.BeginGetDictionary({dictionaryId})");
            }

            try
            {
                // Only argument errors are thrown from Begin itself; anything that goes wrong once
                // the state exists is recorded as a fault and surfaces at End.
                if (NodeId.IsNull(dictionaryId))
                {
                    throw new ArgumentNullException("dictionaryId");
                }

                // DefaultTimeout from the base helper becomes the operation's timeout, and Session
                // is captured now so each callback can tell whether the manager switched sessions
                // in the middle of the operation.
                GetDictionaryAsyncState ar = new GetDictionaryAsyncState(callback, callbackData, DefaultTimeout);
                ar.Session = Session;
                ar.DictionaryId = dictionaryId;

                // When not connected, the chain starts with a connect and the cache is not
                // consulted on this path, so even a cached dictionary is read from the server
                // again once the connect completes. Session is read again after BeginConnect so
                // the callbacks compare against the session current at that point.
                if (!IsConnected)
                {
                    BeginConnect(OnGetDictionaryConnectComplete, ar);
                    ar.Session = Session;
                    return ar;
                }

                // The cache key is built in URI form from the current session's table; this
                // rewrite applies to every relative id, whatever its namespace index.
                if (!dictionaryId.IsAbsolute)
                {
                    dictionaryId = new ExpandedNodeId(
                        dictionaryId.IdType,
                        dictionaryId.Identifier,
                        Session.NamespaceUris[(int)dictionaryId.NamespaceIndex]);
                }

                lock (m_lock)
                {
                    DataTypeDictionary dictionary;

                    // A cache hit completes the operation before Begin returns, so
                    // EndGetDictionary does not wait and no server request is made.
                    if (m_dictionaries.TryGetValue(dictionaryId, out dictionary))
                    {
                        ar.Dictionary = dictionary;
                        ar.OperationCompleted();
                        return ar;
                    }
                }

                // The browse asks only for each target's TypeDefinition, which is all the callback
                // needs to pick the DataTypeSystemType parent; a NodeClassMask of 0 applies no
                // node class filter.
                try
                {
                    // HasComponent References from the dictionary lead to the TypeSystem.
                    BrowseDescription hasTypeSystem = new BrowseDescription
                    {
                        NodeId = ar.DictionaryId.ToNodeId(Session.NamespaceUris),
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Inverse,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.TypeDefinition
                    };

                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasTypeSystem
                    };

                    // fetch type system.
                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetDictionaryBrowseTypeSystemComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    // Errors while building or sending the browse fault the operation instead of
                    // escaping Begin, so the caller sees them only through End.
                    ar.Fault(ex);
                }

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDictionary");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous operation to get a DataType Dictionary from the server.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>The DataType Dictionary fetched from the server.</returns>
        public DataTypeDictionary EndGetDictionary(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetDictionary");
            }

            try
            {
                // A result created by another Begin method fails this cast and is reported as
                // ArgumentNullException, the same as a null result.
                GetDictionaryAsyncState ar = result as GetDictionaryAsyncState;

                if (ar == null)
                {
                    throw new ArgumentNullException("result");
                }

                // WaitForComplete blocks until OperationCompleted or Fault has been called on the
                // state; Dictionary is read only after that point.
                AsyncResultBase.WaitForComplete(ar);
                return ar.Dictionary;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetDictionary");
                }
            }
        }

        /// <summary>
        /// Called when OnGetDictionaryConnect completes.
        /// </summary>
        private void OnGetDictionaryConnectComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDictionaryConnectComplete");
            }

            try
            {
                // The connect was started with this state as its async state, so the callback
                // recovers it from AsyncState rather than from a field.
                GetDictionaryAsyncState ar = (GetDictionaryAsyncState)result.AsyncState;

                try
                {
                    // EndConnect runs first so that a connect error raises here and faults the
                    // operation before any browse is attempted.
                    ar.Session.EndConnect(result);

                    // If the manager's Session changed while connecting, further results would
                    // come from another session, so the operation is abandoned with
                    // BadOperationAbandoned.
                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        // The browse built below repeats the one in BeginGetDictionary; both feed
                        // the same callback, so changes to the request must be made in both
                        // places.
                        return;
                    }

                    // HasComponent References from the dictionary lead to the TypeSystem.
                    BrowseDescription hasTypeSystem = new BrowseDescription
                    {
                        NodeId = ar.DictionaryId.ToNodeId(Session.NamespaceUris),
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Inverse,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.TypeDefinition
                    };

                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasTypeSystem
                    };

                    // fetch type system.
                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetDictionaryBrowseTypeSystemComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDictionaryConnectComplete");
                }
            }
        }

        /// <summary>
        /// Called when the OnGetDictionaryBrowseTypeSystemComplete completes.
        /// </summary>
        private void OnGetDictionaryBrowseTypeSystemComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDictionaryBrowseTypeSystemComplete");
            }

            try
            {
                GetDictionaryAsyncState ar = (GetDictionaryAsyncState)result.AsyncState;

                try
                {
                    // EndBrowseList runs before the session check so the browse operation is
                    // always ended, even when its result is then thrown away.
                    var response = ar.Session.EndBrowseList(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    // A missing or empty result list means the server answered without the single
                    // expected browse result, so the operation faults with BadUnknownResponse.
                    if (response == null || response.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    NodeId typeSystemId = null;

                    // Only local references whose type definition is DataTypeSystemType qualify,
                    // and the first one found wins, so a dictionary listed under several type
                    // systems is read for whichever the server returns first.
                    foreach (ReferenceDescription reference in response[0])
                    {
                        if (!reference.NodeId.IsAbsolute && reference.TypeDefinition == ObjectTypeIds.DataTypeSystemType)
                        {
                            typeSystemId = (NodeId)reference.NodeId;
                            break;
                        }
                    }

                    // Without a type system the schema bytes could not be parsed, so the chain
                    // stops before any data is read.
                    if (typeSystemId == null)
                    {
                        ar.Fault(new StatusCode(StatusCodes.BadNodeIdUnknown, "The DataType does not have TypeSystem."));
                        return;
                    }
                 
                    // Stream is still null at this point, which makes BeginGetDictionaryReadData
                    // choose its block size and create its buffer on this first call.
                    ar.TypeSystemId = typeSystemId;
                    BeginGetDictionaryReadData(ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDictionaryBrowseTypeSystemComplete");
                }
            }
        }

        /// <summary>
        /// Reads the contents of the dictionary.
        /// </summary>
        private void BeginGetDictionaryReadData(GetDictionaryAsyncState ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.BeginGetDictionaryReadData");
            }

            try
            {
                // create read request.
                List<ReadValueId> nodesToRead = new List<ReadValueId>();

                // With index ranges disabled the whole value is read in one request; the BlockSize
                // of -1 can never equal a returned length, so the completion callback always
                // treats the first response as the last.
                if (DisableReadWithIndexRange)
                {

                    if (ar.Stream == null)
                    {
                        ar.BlockSize = -1;
                        ar.Stream = new MemoryStream();
                    }

                    nodesToRead.Add(
                        new ReadValueId
                        {
                            NodeId = ar.DictionaryId.ToNodeId(Session.NamespaceUris),
                            AttributeId = Attributes.Value
                        });
                }
                else
                {
                    // The block size and buffer are fixed on the first call only; each later call
                    // reuses them and only Index moves forward.
                    if (ar.Stream == null)
                    {
                        ar.BlockSize = BlockSize;

                        // A BlockSize of 0 means 65535 bytes per read. A negative BlockSize makes
                        // the MemoryStream constructor throw, which the catch below turns into a
                        // fault of the operation.
                        if (ar.BlockSize == 0)
                        {
                            ar.BlockSize = UInt16.MaxValue;
                        }

                        ar.Stream = new MemoryStream(ar.BlockSize);
                        ar.Index = 0;
                    }

                    // IndexRange is inclusive at both ends, so with a block size of 65535 the
                    // first request asks for "0:65534" and the next for "65535:131069", each
                    // covering exactly one block of bytes.
                    nodesToRead.Add(
                        new ReadValueId
                        {
                            NodeId = ar.DictionaryId.ToNodeId(Session.NamespaceUris),
                            AttributeId = Attributes.Value,
                            IndexRange = String.Format("{0}:{1}", ar.Index, ar.Index + ar.BlockSize - 1)
                        });
                }

                // This read uses the short BeginRead overload, without the timestamps and request
                // settings the description read passes.
                ar.Session.BeginRead(
                    nodesToRead,
                    0,
                    OnGetDictionaryReadDataComplete,
                    ar);
            }
            catch (Exception ex)
            {
                // A failure to build or send the read faults the state; since this runs inside
                // earlier callbacks, there is no caller to throw to.
                ar.Fault(ex);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDictionaryReadData");
                }
            }
        }

        /// <summary>
        /// Called when the read dictionary data completes.
        /// </summary>
        private void OnGetDictionaryReadDataComplete(IAsyncResult result)
        {

            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDictionaryReadDataComplete");
            }

            try
            {
                // get response.
                GetDictionaryAsyncState ar = (GetDictionaryAsyncState)result.AsyncState;


                try
                {
                    // EndRead is called before the session check so the read is always completed
                    // even when its result is then discarded.
                    var response = ar.Session.EndRead(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    // check for service error.
                    if (response == null || response.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    // check data value.
                    byte[] schemaData = response[0].GetValue<byte[]>(null);

                    if (schemaData != null)
                    {
                        ar.Stream.Write(schemaData, 0, schemaData.Length);
                        // Index advances by the block size, not by the bytes received, which is
                        // correct because only a full block leads to another request.
                        ar.Index += ar.BlockSize;

                        // A full block means more data may follow, so the next range is requested;
                        // a shorter block is the last one. For example, a 150000-byte dictionary
                        // with a block size of 65535 takes reads of 65535, 65535 and 18930 bytes.
                        // A length that is an exact multiple of the block size needs one more
                        // read, whose empty or null answer ends the loop.
                        if (schemaData.Length == ar.BlockSize)
                        {
                            BeginGetDictionaryReadData(ar);
                            return;
                        }
                    }

                    // ToArray still works on a closed MemoryStream, so closing first does not lose
                    // the data.
                    ar.Stream.Close();
                    schemaData = ar.Stream.ToArray();

                    // The collected bytes are parsed and cached under the dictionary id, to which
                    // AddDictionaryToCache applies its own URI rewrite; a parse error throws and
                    // the catch below faults the operation.
                    ar.Dictionary = AddDictionaryToCache(ar.TypeSystemId, ar.DictionaryId, schemaData);
                    ar.OperationCompleted();
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDictionaryReadDataComplete");
                }
            }
        }
        #endregion

        #region GetAvailableDictionaries

        /// <summary>
        /// Gets the dictionaries available for a type system.
        /// </summary>
        /// <param name="typeSystemId">The node id of the type system.</param>
        /// <returns>A list of all available dictionaries for the type system.</returns>
        public Dictionary<string, DataTypeDictionaryIdentity> GetAvailableDictionaries(NodeId typeSystemId)
        {
            // Blocking form of the available-dictionary listing; NewTypeFromDescription and Parse
            // call it when a schema refers to types it does not define.
            IAsyncResult ar = BeginGetAvailableDictionaries(typeSystemId, null, null);
            return EndGetAvailableDictionaries(ar);
        }

        /// <summary>
        /// An async state object used by the BeginGetAvailableDictionaries/EndGetAvailableDictionaries methods.
        /// </summary>
        private class GetAvailableDictionariesAsyncState : AsyncResultBase
        {
            /// <summary>
            /// The session the operation is running on.
            /// </summary>
            public Session Session;

            /// <summary>
            /// The node id of all of the dictionaries to be fetched.
            /// </summary>
            public NodeId TypeSystemId;

            /// <summary>
            /// The list to be populated with all information about each DataType Dictionary.
            /// </summary>
            public List<DataTypeDictionaryIdentity> AvailableDictionaries;

            /// <summary>
            /// Initializes the async operation.
            /// </summary>
            public GetAvailableDictionariesAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to get a DataType Dictionary from the server.
        /// </summary>
        /// <param name="typeSystemId">The node id of the type system.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>
        /// An IAsyncResult that can be used to wait for the operation to complete.
        /// </returns>
        public IAsyncResult BeginGetAvailableDictionaries(
            NodeId typeSystemId,
            AsyncCallback callback,
            object callbackData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.BeginGetAvailableDictionaries");
            }

            try
            {
                if (NodeId.IsNull(typeSystemId))
                {
                    throw new ArgumentNullException("typeSystemId");
                }

                // AvailableDictionaries starts as an empty list; each later step replaces it with
                // a new list rather than editing it in place.
                GetAvailableDictionariesAsyncState ar = new GetAvailableDictionariesAsyncState(callback, callbackData, DefaultTimeout);
                ar.Session = Session;
                ar.TypeSystemId = typeSystemId;
                ar.AvailableDictionaries = new List<DataTypeDictionaryIdentity>();

                // When not connected, the browse is deferred to the connect callback, which builds
                // the same request.
                if (!IsConnected)
                {
                    BeginConnect(OnGetAvailableDictionariesConnectComplete, ar);
                    ar.Session = Session;
                    return ar;
                }
                
                // The browse starts at the type system and follows HasComponent forward; only the
                // TypeDefinition of each target is requested, which the callback uses to keep only
                // dictionary variables.
                try
                {
                    // HasComponent references lead to all dictionaries in the TypeSystem.
                    BrowseDescription hasTypeSystem = new BrowseDescription
                    {
                        NodeId = ar.TypeSystemId,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Forward,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.TypeDefinition
                    };

                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasTypeSystem
                    };

                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetAvailableDictionariesBrowseTypeSystemComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    // A failure to send the browse faults the operation; the state is still
                    // returned so End reports it.
                    ar.Fault(ex);
                }

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetAvailableDictionaries");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous operation to get DataType Dictionary information from the server.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>A list of all available dictionaries for the type system.</returns>
        public Dictionary<string, DataTypeDictionaryIdentity> EndGetAvailableDictionaries(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetAvailableDictionaries");
            }

            try
            {
                GetAvailableDictionariesAsyncState ar = result as GetAvailableDictionariesAsyncState;

                if (ar == null)
                {
                    throw new ArgumentNullException("result");
                }

                AsyncResultBase.WaitForComplete(ar);

                // The list becomes a map keyed by NamespaceUri, the key FetchUnknownTypes uses to
                // find the dictionary defining a type. If two dictionaries share a URI, the later
                // one in the list replaces the earlier.
                var dictionaries = new Dictionary<string, DataTypeDictionaryIdentity>();

                foreach (var dictionary in ar.AvailableDictionaries)
                {
                    dictionaries[dictionary.NamespaceUri] = dictionary;
                }

                return dictionaries;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetAvailableDictionaries");
                }
            }
        }

        /// <summary>
        /// Called when OnGetAvailableDictionariesConnect completes.
        /// </summary>
        private void OnGetAvailableDictionariesConnectComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesConnectComplete");
            }

            try
            {
                GetAvailableDictionariesAsyncState ar = (GetAvailableDictionariesAsyncState)result.AsyncState;

                try
                {
                    // EndConnect raises any connect error, which faults the listing before the
                    // browse is attempted.
                    ar.Session.EndConnect(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    // HasComponent references lead to all dictionaries in the TypeSystem.
                    BrowseDescription hasTypeSystem = new BrowseDescription
                    {
                        NodeId = ar.TypeSystemId,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Forward,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.TypeDefinition
                    };

                    // This browse must stay identical to the one in BeginGetAvailableDictionaries,
                    // since both lead to the same callback.
                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasTypeSystem
                    };

                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetAvailableDictionariesBrowseTypeSystemComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesConnectComplete");
                }
            }
        }

        /// <summary>
        /// Called when the OnGetAvailableDictionariesBrowseTypeSystemComplete completes.
        /// </summary>
        private void OnGetAvailableDictionariesBrowseTypeSystemComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesBrowseTypeSystemComplete");
            }

            try
            {
                GetAvailableDictionariesAsyncState ar = (GetAvailableDictionariesAsyncState)result.AsyncState;

                try
                {
                    var response = ar.Session.EndBrowseList(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    if (response == null || response.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    // Cached dictionaries are collected first; the pass below adds the uncached
                    // ones after them, and the later callbacks depend on that order.
                    var dictionaries = new List<DataTypeDictionaryIdentity>();

                    // Keep track if there are noncached dictionaries
                    bool fetchDictionaries = true;

                    foreach (ReferenceDescription reference in response[0])
                    {
                        // A reference counts as a dictionary only if it is local, outside
                        // namespace 0 and typed DataTypeDictionaryType; the namespace check means
                        // dictionaries in namespace 0 are never listed.
                        if (!reference.NodeId.IsAbsolute && reference.NodeId.NamespaceIndex != 0 && reference.TypeDefinition == VariableTypeIds.DataTypeDictionaryType)
                        {
                            // The URI-form id is built only to probe the cache; the identity
                            // stored below keeps the relative id from the browse result.
                            ExpandedNodeId refId = 
                                new ExpandedNodeId(reference.NodeId.IdType, reference.NodeId.Identifier, Session.NamespaceUris[(int)reference.NodeId.NamespaceIndex]);

                            lock (m_lock)
                            {
                                DataTypeDictionary cachedDictionary;

                                if (m_dictionaries.TryGetValue(refId, out cachedDictionary))
                                {
                                    // A cached dictionary already knows its NamespaceUri, so its
                                    // identity is complete and marked IsInCache, which keeps it
                                    // out of the translate and read steps.
                                    dictionaries.Add(new DataTypeDictionaryIdentity
                                    {
                                        TypeSystemId = ar.TypeSystemId,
                                        DictionaryId = reference.NodeId,
                                        NamespaceUri = cachedDictionary.NamespaceUri,
                                        IsInCache = true
                                    });
                                }
                                else
                                {
                                    fetchDictionaries = false;
                                }
                            }
                        }
                    }

                    if (fetchDictionaries)
                    {
                        // all dictionaries already in cache.
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("All dictionaries already in cache.");
                        }

                        ar.AvailableDictionaries = dictionaries;
                        ar.OperationCompleted();
                        return;
                    }

                    // construct list of uncached dictionaries.
                    foreach (ReferenceDescription reference in response[0])
                    {
                        if (!reference.NodeId.IsAbsolute && reference.NodeId.NamespaceIndex != 0 && reference.TypeDefinition == VariableTypeIds.DataTypeDictionaryType)
                        {
                            ExpandedNodeId refId =
                                new ExpandedNodeId(reference.NodeId.IdType, reference.NodeId.Identifier, Session.NamespaceUris[(int)reference.NodeId.NamespaceIndex]);

                            lock (m_lock)
                            {
                                DataTypeDictionary cachedDictionary;

                                if (!m_dictionaries.TryGetValue(refId, out cachedDictionary))
                                {
                                    // NamespaceUri stays null until it is read from the
                                    // dictionary's NamespaceUri property, and IsInCache is left
                                    // false, which is how the translate step picks these entries.
                                    dictionaries.Add(new DataTypeDictionaryIdentity
                                    {
                                        TypeSystemId = ar.TypeSystemId,
                                        DictionaryId = (ExpandedNodeId)(NodeId)reference.NodeId,
                                        NamespaceUri = null
                                    });
                                }
                            }
                        }
                    }

                    // The list now holds every qualifying dictionary, cached ones first, before
                    // the server is asked for the missing URIs.
                    ar.AvailableDictionaries = dictionaries;

                    // fetch all dictionary node ids.
                    BeginGetAvailableDictionariesTranslate(ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesBrowseTypeSystemComplete");
                }
            }
        }

        /// <summary>
        /// Begins the translate browse paths for the available dictionaries.
        /// </summary>
        private void BeginGetAvailableDictionariesTranslate(GetAvailableDictionariesAsyncState ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.BeginGetAvailableDictionariesTranslate");
            }

            try
            {
                List<BrowsePath> browsePaths = new List<BrowsePath>();

                foreach (var dictionary in ar.AvailableDictionaries)
                {
                    if (!dictionary.IsInCache)
                    {
                        // One browse path per uncached dictionary follows HasProperty to the child
                        // named NamespaceUri; results come back in request order, matching the
                        // uncached tail of AvailableDictionaries.
                        browsePaths.Add(new BrowsePath
                        {
                            StartingNode = (NodeId)dictionary.DictionaryId,
                            RelativePath = new RelativePath
                            {
                                Elements = new RelativePathElementCollection(
                                    new RelativePathElement[] {
                                        new RelativePathElement
                                        {
                                            ReferenceTypeId = ReferenceTypeIds.HasProperty,
                                            IncludeSubtypes = false,
                                            IsInverse = false,
                                            TargetName = "NamespaceUri"
                                        }
                                    }
                                )
                            }
                        }
                        );
                    }
                }

                // At least one path is always sent, because the all-cached case already completed
                // in the browse callback.
                ar.Session.BeginTranslateBrowsePath(
                    browsePaths,
                    null,
                    OnGetAvailableDictionariesTranslateComplete,
                    ar);
            }
            catch (Exception ex)
            {
                ar.Fault(ex);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetAvailableDictionariesTranslate");
                }
            }
        }

        /// <summary>
        /// Called when the translate browse paths operation completes.
        /// </summary>
        private void OnGetAvailableDictionariesTranslateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesTranslateComplete");
            }

            try
            {
                GetAvailableDictionariesAsyncState ar = (GetAvailableDictionariesAsyncState)result.AsyncState;

                try
                {
                    var translateResponse = ar.Session.EndTranslateBrowsePath(result);

                    // The session check comes after EndTranslateBrowsePath so the translate call
                    // is always ended before the operation is abandoned.
                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    if (translateResponse == null || translateResponse.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    List<ReadValueId> nodesToRead = new List<ReadValueId>();
                    var dictionaries = new List<DataTypeDictionaryIdentity>();

                    // fetch already cached dictionaries.
                    for (int ii = 0; ii < ar.AvailableDictionaries.Count; ii++)
                    {
                        if (ar.AvailableDictionaries[ii].IsInCache)
                        {
                            dictionaries.Add(ar.AvailableDictionaries[ii]);
                        }
                    }

                    int offset = dictionaries.Count;

                    // process translated browse path.
                    for (int ii = 0; ii < translateResponse.Count; ii++)
                    {
                        BrowsePathResult target = translateResponse[ii];

                        // A result is skipped, and its dictionary dropped from the list, when the
                        // path failed, found no target, matched only partway (a RemainingPathIndex
                        // below UInt32.MaxValue) or ended on a node on another server. Only the
                        // first target of each result is used.
                        if (StatusCode.IsBad(target.StatusCode))
                        {
                            continue;
                        }

                        if (target.Targets == null || target.Targets.Count == 0)
                        {
                            continue;
                        }

                        if (target.Targets[0].RemainingPathIndex < UInt32.MaxValue)
                        {
                            continue;
                        }

                        if (target.Targets[0].TargetId.IsAbsolute)
                        {
                            continue;
                        }

                        // create a request to read the dictionary namespaces
                        nodesToRead.Add(
                            new ReadValueId
                            {
                                NodeId = (NodeId)target.Targets[0].TargetId,
                                AttributeId = Attributes.Value
                            }
                        );

                        // Each kept entry is added in the same order as its read request, so the
                        // read callback can pair value ii with the ii-th uncached entry.
                        dictionaries.Add(ar.AvailableDictionaries[ii + offset]);
                    }

                    // From here the list holds the cached entries followed only by those uncached
                    // entries that received a read request.
                    ar.AvailableDictionaries = dictionaries;

                    // If no path resolved, the operation completes with just the cached
                    // dictionaries and no read is sent.
                    if (nodesToRead.Count > 0)
                    {

                        // fetch the namespaces.
                        ar.Session.BeginRead(
                            nodesToRead,
                            0,
                            OnGetAvailableDictionariesReadComplete,
                            ar);

                        return;
                    }

                    ar.OperationCompleted();
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesTranslateComplete");
                }
            }
        }

        /// <summary>
        /// Called when the read namespaceUris operation completes.
        /// </summary>
        private void OnGetAvailableDictionariesReadComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetAvailableDictionariesReadComplete");
            }

            try
            {
                GetAvailableDictionariesAsyncState ar = (GetAvailableDictionariesAsyncState)result.AsyncState;


                try
                {
                    var readResponse = ar.Session.EndRead(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    if (readResponse == null || readResponse.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    var dictionaries = new List<DataTypeDictionaryIdentity>();

                    // process NamespaceUri results.
                    for (int ii = 0; ii < ar.AvailableDictionaries.Count; ii++)
                    {
                        if (ar.AvailableDictionaries[ii].IsInCache)
                        {
                            dictionaries.Add(ar.AvailableDictionaries[ii]);
                        }
                    }

                    int offset = dictionaries.Count;
                    
                    // offset skips the cached head, so read value ii belongs to entry ii + offset,
                    // the order the translate callback set.
                    for (int ii = 0; ii < readResponse.Count; ii++)
                    {
                        // check for empty values.
                        string namespaceUri = readResponse[ii].GetValue<string>(null);

                        // An entry whose value yields null gets no URI and is dropped, so it
                        // cannot appear in the map returned by EndGetAvailableDictionaries.
                        if (namespaceUri == null)
                        {
                            continue;
                        }

                        // The URI is written into the identity object itself, so the entry in the
                        // returned map carries the key FetchUnknownTypes looks it up by.
                        ar.AvailableDictionaries[ii + offset].NamespaceUri = namespaceUri;
                        dictionaries.Add(ar.AvailableDictionaries[ii + offset]);
                    }

                    ar.AvailableDictionaries = dictionaries;

                    ar.OperationCompleted();
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetAvailableDictionariesReadComplete");
                }
            }
        }
        #endregion

        #region GetDescriptionFromEncoding

        /// <summary>
        /// Gets the description from an encoding.
        /// </summary>
        /// <param name="encodingId">The node id of the encoding.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <returns>The fetched DataType Description.</returns>
        public DataTypeDescription GetDescriptionFromEncoding(ExpandedNodeId encodingId, bool doNotUseCache)
        {
            // Blocking form: ParseValue and NewTypeFromEncoding reach the encoding chain through
            // this wrapper or its Begin/End pair.
            IAsyncResult ar = BeginGetDescriptionFromEncoding(encodingId, doNotUseCache, null, null);
            return EndGetDescriptionFromEncoding(ar);
        }

        /// <summary>
        /// An async state object used by the BeginGetDescriptionFromEncoding/EndGetDescriptionFromEncoding methods.
        /// </summary>
        private class GetDescriptionFromEncodingAsyncState : AsyncResultBase
        {
            /// <summary>
            /// The session the operation is running on.
            /// </summary>
            public Session Session;

            /// <summary>
            /// Indicates whether or not values can be returned directly from the cache.
            /// </summary>
            public bool DoNotUseCache;

            /// <summary>
            /// The node id of the DataType.
            /// </summary>
            public ExpandedNodeId DataTypeId;

            /// <summary>
            /// The name of the encoding to use.
            /// </summary>
            public QualifiedName EncodingName;

            /// <summary>
            /// The node id of the Encoding.
            /// </summary>
            public ExpandedNodeId EncodingId;

            /// <summary>
            /// The node id of the Description.
            /// </summary>
            public NodeId DescriptionId;

            /// <summary>
            /// The node id of the Dictionary.
            /// </summary>
            public NodeId DictionaryId;

            /// <summary>
            /// The dictionary containing the Description.
            /// </summary>
            public DataTypeDictionary Dictionary;

            /// <summary>
            /// The dictionary describing the type.
            /// </summary>
            public DataTypeDescription Description;

            /// <summary>
            /// Initializes the async operation.
            /// </summary>
            public GetDescriptionFromEncodingAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to get a DataType Description from an encoding.
        /// </summary>
        /// <param name="encodingId">The node id of the encoding.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>
        /// An IAsyncResult that can be used to wait for the operation to complete.
        /// </returns>
        public IAsyncResult BeginGetDescriptionFromEncoding(
            ExpandedNodeId encodingId,
            bool doNotUseCache,
            AsyncCallback callback,
            object callbackData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.BeginGetDescriptionFromEncoding({encodingId}, {doNotUseCache})");
            }

            try
            {
                if (NodeId.IsNull(encodingId))
                {
                    throw new ArgumentNullException("encodingId");
                }

                // The state records the encoding id and the cache flag; DataTypeId stays null on
                // this entry point, so the description built later has no DataType id.
                GetDescriptionFromEncodingAsyncState ar = new GetDescriptionFromEncodingAsyncState(callback, callbackData, DefaultTimeout);

                ar.Session = Session;
                ar.DoNotUseCache = doNotUseCache;
                ar.EncodingId = encodingId;

                // The cache is checked by encoding id before any connect or server call. With
                // doNotUseCache set this check and the later ones are skipped, but descriptions
                // fetched from the server are still added to the cache.
                if (!doNotUseCache)
                {
                    // check if the description used by the encoding is already in the cache.
                    ar.Description = FindEncodingInCache(encodingId);

                    if (ar.Description != null)
                    {
                        ar.OperationCompleted();
                        return ar;
                    }
                }

                // Unlike BeginGetDictionary, the cache has already been consulted before the
                // connect decision, so a cached description is returned even while disconnected.
                if (!IsConnected)
                {
                    BeginConnect(OnGetDescriptionFromEncodingConnectComplete, ar);
                    ar.Session = Session;
                    return ar;
                }

                // The browse follows HasDescription forward from the encoding node; no result
                // fields are requested because only the target ids are used.
                try
                {
                    // DataTypeDescription reference.
                    BrowseDescription hasTypeSystem = new BrowseDescription
                    {
                        NodeId = encodingId.ToNodeId(Session.NamespaceUris),
                        ReferenceTypeId = ReferenceTypeIds.HasDescription,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Forward,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.None
                    };

                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasTypeSystem
                    };

                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetDescriptionFromEncodingBrowseDescriptionComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDescriptionFromEncoding");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous operation to get a DataType Description from an encoding.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>The fetched DataType Description.</returns>
        public DataTypeDescription EndGetDescriptionFromEncoding(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetDescriptionFromEncoding");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = result as GetDescriptionFromEncodingAsyncState;

                if (ar == null)
                {
                    throw new ArgumentNullException("result");
                }

                // Description is read after the wait; it was set either from the cache, from the
                // cache during the chain, or by the read callback.
                AsyncResultBase.WaitForComplete(ar);
                return ar.Description;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetDescriptionFromEncoding");
                }
            }
        }

        /// <summary>
        /// Called when OnGetDescriptionFromEncodingConnect completes.
        /// </summary>
        private void OnGetDescriptionFromEncodingConnectComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingConnectComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

                try
                {
                    // EndConnect raises any connect error first, which faults the operation before
                    // the description browse.
                    ar.Session.EndConnect(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    // DataTypeDescription reference.
                    BrowseDescription hasTypeSystem = new BrowseDescription
                    {
                        NodeId = ar.EncodingId.ToNodeId(Session.NamespaceUris),
                        ReferenceTypeId = ReferenceTypeIds.HasDescription,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Forward,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.None
                    };

                    // This browse must stay identical to the one in
                    // BeginGetDescriptionFromEncoding, since both feed the same callback.
                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasTypeSystem
                    };

                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetDescriptionFromEncodingBrowseDescriptionComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingConnectComplete");
                }
            }
        }

        /// <summary>
        /// Called when the OnGetDescriptionFromEncodingBrowseDescription completes.
        /// </summary>
        private void OnGetDescriptionFromEncodingBrowseDescriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingBrowseDescriptionComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

                try
                {
                    var response = ar.Session.EndBrowseList(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    if (response == null || response.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    // A null reference list for the first result faults as
                    // BadDataEncodingUnsupported, while an empty list falls through to
                    // BadNodeIdUnknown below.
                    if (response[0] == null)
                    {
                        ar.Fault(StatusCodes.BadDataEncodingUnsupported);
                        return;
                    }

                    NodeId descriptionId = null;

                    // The first local target is taken as the description node; references that
                    // point to another server are skipped.
                    foreach (ReferenceDescription reference in response[0])
                    {
                        if (!reference.NodeId.IsAbsolute)
                        {
                            descriptionId = (NodeId)reference.NodeId;
                            break;
                        }
                    }

                    if (descriptionId == null)
                    {
                        ar.Fault(new StatusCode(StatusCodes.BadNodeIdUnknown, "The Encoding does not have a DataType Description."));
                        return;
                    }

                    // check if the description used by the encoding is already in the cache.
                    ar.DescriptionId = descriptionId;

                    // A description already cached under its own node id is reused and also stored
                    // under the encoding id, so the next request for this encoding hits the cache
                    // in Begin without browsing.
                    if (!ar.DoNotUseCache)
                    {
                        ar.Description = FindDescriptionInCache(ar.DescriptionId);

                        if (ar.Description != null)
                        {
                            ar.Dictionary = ar.Description.Dictionary;
                            AddDescriptionToCache(ar.EncodingId, ar.Description);
                            ar.OperationCompleted();
                            return;
                        }
                    }

                    // look for dictionary.
                    BrowseDescription hasDictionary = new BrowseDescription
                    {
                        NodeId = descriptionId,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Inverse,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.None
                    };

                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasDictionary
                    };

                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetDescriptionFromEncodingBrowseDictionaryComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingBrowseDescriptionComplete");
                }
            }
        }

        /// <summary>
        /// Called when the OnGetDescriptionFromEncodingBrowseDictionary completes.
        /// </summary>
        private void OnGetDescriptionFromEncodingBrowseDictionaryComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingBrowseDictionaryComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

                try
                {
                    var response = ar.Session.EndBrowseList(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    if (response == null || response.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    NodeId dictionaryId = null;

                    // The first local source node is taken as the dictionary; a description with
                    // no local parent cannot be parsed and faults below.
                    foreach (ReferenceDescription reference in response[0])
                    {
                        if (!reference.NodeId.IsAbsolute)
                        {
                            dictionaryId = (NodeId)reference.NodeId;
                            break;
                        }
                    }

                    if (dictionaryId == null)
                    {
                        ar.Fault(new StatusCode(StatusCodes.BadNodeIdUnknown, "The DataType Description does not have a DataType Dictionary."));
                        return;
                    }

                    // The dictionary id is kept for later, but the next request reads the
                    // description's own Value, which holds the type name.
                    ar.DictionaryId = dictionaryId;

                    // read the DataTypeDescription attribute.
                    var nodesToRead = new List<ReadValueId>();

                    nodesToRead.Add(
                        new ReadValueId
                        {
                            NodeId = ar.DescriptionId,
                            AttributeId = Attributes.Value
                        }
                        );

                    // fetch the description.
                    ar.Session.BeginRead(
                        nodesToRead,
                        0,
                        TimestampsToReturn.Neither,
                        DefaultRequestSettings,
                        OnGetDescriptionFromEncodingReadDescriptionComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingBrowseDictionaryComplete");
                }
            }
        }

        /// <summary>
        /// Called when the read DataType Description completes.
        /// </summary>
        private void OnGetDescriptionFromEncodingReadDescriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingReadDescriptionComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;


                try
                {
                    var response = ar.Session.EndRead(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    if (response == null || response.Count < 1)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    // check value - note that server may return last good value.
                    if (StatusCode.IsBad(response[0].StatusCode))
                    {
                        ar.Fault(new StatusCode(response[0].StatusCode.Code, "Could not read the DataType Description value."));
                        return;
                    }

                    string typeName = response[0].GetValue<string>(null);

                    // check for bad data.
                    if (String.IsNullOrEmpty(typeName))
                    {
                        ar.Fault(new StatusCode(StatusCodes.BadUnexpectedError, "The DataType Description value is NULL."));
                        return;
                    }

                    // the name should be enclosed in quotes.
                    int index = typeName.IndexOf("@name");

                    // When the value contains "@name" after its first character, the text after
                    // the next '=' is taken, and the part between its first character and the next
                    // occurrence of that character becomes the name. For example,
                    // "//xs:element[@name='Vector']" yields "Vector". A plain name such as
                    // "Vector" has no "@name" and is used unchanged; a value starting with "@name"
                    // is also left as is, because index must be above 0.
                    if (index > 0)
                    {
                        string value = typeName.Substring(index + 5).Trim();

                        for (int ii = 0; ii < value.Length; ii++)
                        {
                            if (value[ii] == '=')
                            {
                                value = value.Substring(ii + 1).Trim();

                                // name attribute may be enclosed by single or double quotes
                                char quoteChar = value[0];

                                // If no closing quote follows, the loop ends without a match and
                                // typeName keeps the full original value.
                                for (int jj = 1; jj < value.Length; jj++)
                                {
                                    if (value[jj] == quoteChar)
                                    {
                                        typeName = value.Substring(1, jj - 1);
                                        break;
                                    }
                                }

                                break;
                            }
                        }
                    }
                    
                    // normalize the encoding id;
                    ExpandedNodeId encodingId = ar.EncodingId;

                    // The encoding id is rewritten into URI form only when it is relative and
                    // outside namespace 0, then turned back into a NodeId for the description;
                    // DataTypeId is left null when the chain started from an encoding.
                    if (encodingId.NamespaceIndex != 0 && !encodingId.IsAbsolute)
                    {
                        encodingId = NodeId.ToAbsoluteNodeId((NodeId)encodingId, Session.NamespaceUris);
                    }

                    // construct description object.
                    ar.Description = new DataTypeDescription
                    {
                        DataTypeId = (ar.DataTypeId != null) ? ar.DataTypeId.ToNodeId(Session.NamespaceUris) : null,
                        EncodingId = encodingId.ToNodeId(Session.NamespaceUris),
                        TypeName = typeName
                    };

                    // check if the dictionary is in the cache.
                    if (!ar.DoNotUseCache)
                    {
                        // With caching allowed, a cached dictionary finishes the chain at once and
                        // the description is stored under both its encoding id and its own node
                        // id. Otherwise the dictionary is fetched through BeginGetDictionary,
                        // which takes no cache flag and, when connected, still answers from the
                        // dictionary cache.
                        ar.Dictionary = FindDictionaryInCache(ar.DictionaryId);

                        if (ar.Dictionary != null)
                        {
                            ar.Description.Dictionary = ar.Dictionary;
                            AddDescriptionToCache(ar.EncodingId, ar.Description);
                            AddDescriptionToCache(ar.DescriptionId, ar.Description);
                            ar.OperationCompleted();
                            return;
                        }
                    }

                    // fetch the dictionary.
                    BeginGetDictionary(ar.DictionaryId, OnGetDescriptionFromEncodingGetDictionaryComplete, ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingReadDescriptionComplete");
                }
            }
        }

        /// <summary>
        /// Called when the get dictionary operation completes.
        /// </summary>
        private void OnGetDescriptionFromEncodingGetDictionaryComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromEncodingGetDictionaryComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;


                try
                {
                    // EndGetDictionary receives the nested dictionary operation's result, whose
                    // AsyncState is this description state, so it waits on that nested operation
                    // and returns its dictionary.
                    ar.Dictionary = EndGetDictionary(result);

                    // A null dictionary means the nested operation produced nothing usable, so the
                    // description chain faults instead of caching a description without a
                    // dictionary.
                    if (ar.Dictionary == null)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }

                    // update dictionary in description
                    ar.Description.Dictionary = ar.Dictionary;

                    // cache description.
                    AddDescriptionToCache(ar.EncodingId, ar.Description);
                    // Storing under both the encoding id and the description node id lets either
                    // entry point skip its browse next time.
                    AddDescriptionToCache(ar.DescriptionId, ar.Description);

                    ar.OperationCompleted();
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromEncodingGetDictionaryComplete");
                }
            }
        }
        #endregion

        #region GetDescriptionFromDataType

        /// <summary>
        /// Gets the description from data type.
        /// </summary>
        /// <param name="dataTypeId">The data type id.</param>
        /// <param name="encodingName">The name of the encoding to use.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <returns></returns>
        public DataTypeDescription GetDescriptionFromDataType(
            ExpandedNodeId dataTypeId,
            QualifiedName encodingName,
            bool doNotUseCache)
        {
            // Blocking form: used by NewTypeFromDataType; waits in EndGetDescriptionFromDataType
            // for the whole DataType, encoding and dictionary chain.
            IAsyncResult ar = BeginGetDescriptionFromDataType(dataTypeId, encodingName, doNotUseCache, null, null);
            return EndGetDescriptionFromDataType(ar);
        }

        /// <summary>
        /// Begins an asynchronous operation to get a DataType Description from the DataType.
        /// </summary>
        /// <param name="dataTypeId">The data type node id.</param>
        /// <param name="encodingName">The name of the encoding to use.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>
        /// An IAsyncResult that can be used to wait for the operation to complete.
        /// </returns>
        public IAsyncResult BeginGetDescriptionFromDataType(
            ExpandedNodeId dataTypeId,
            QualifiedName encodingName,
            bool doNotUseCache,
            AsyncCallback callback,
            object callbackData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.BeginGetDescriptionFromDataType({dataTypeId}, {encodingName}, {doNotUseCache})");
            }

            try
            {
                if (NodeId.IsNull(dataTypeId))
                {
                    throw new ArgumentNullException("dataTypeId");
                }

                // The DataType chain reuses the encoding state type; it fills DataTypeId and
                // EncodingName, and the nested encoding operation later gets its own state with
                // this one as its callback data.
                GetDescriptionFromEncodingAsyncState ar = new GetDescriptionFromEncodingAsyncState(callback, callbackData, DefaultTimeout);

                ar.Session = Session;
                ar.DataTypeId = dataTypeId;
                ar.DoNotUseCache = doNotUseCache;

                // check for default encoding.
                ar.EncodingName = (QualifiedName.IsNull(encodingName))
                    ? "Default Binary"
                    : encodingName;

                // The cache is probed by DataType id alone, the key
                // OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete stores under; a
                // hit completes before any connect or browse.
                if (!doNotUseCache)
                {
                    // check the cache
                    ar.Description = FindDescriptionInCache(dataTypeId);

                    if (ar.Description != null)
                    {
                        ar.OperationCompleted();
                        return ar;
                    }
                }

                if (!IsConnected)
                {
                    BeginConnect(OnGetDescriptionFromDataTypeConnectComplete, ar);
                    ar.Session = Session;
                    return ar;
                }

                // The browse follows HasEncoding forward from the DataType and asks for each
                // target's BrowseName, which the callback compares with the requested encoding
                // name.
                try
                {
                    // HasEncoding references from the DataType lead to Encoding.
                    BrowseDescription hasEncoding = new BrowseDescription
                    {
                        NodeId = dataTypeId.ToNodeId(Session.NamespaceUris),
                        ReferenceTypeId = ReferenceTypeIds.HasEncoding,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Forward,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.BrowseName
                    };

                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasEncoding
                    };

                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetDescriptionFromDataTypeBrowseEncodingComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginGetDescriptionFromDataType");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous operation to get a DataType Description from the DataType.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>The DataType Description.</returns>
        public DataTypeDescription EndGetDescriptionFromDataType(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndGetDescriptionFromDataType");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = result as GetDescriptionFromEncodingAsyncState;

                if (ar == null)
                {
                    throw new ArgumentNullException("result");
                }

                AsyncResultBase.WaitForComplete(ar);

                // The DataType id is set on the returned description every time, because a
                // description reached through the encoding chain was built without one; since that
                // object is the one held in the cache, the cached entry gets the id too.
                ar.Description.DataTypeId = ar.DataTypeId.ToNodeId(Session.NamespaceUris);

                return ar.Description;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndGetDescriptionFromDataType");
                }
            }
        }

        /// <summary>
        /// Called when OnGetDescriptionFromDataTypeConnect completes.
        /// </summary>
        private void OnGetDescriptionFromDataTypeConnectComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromDataTypeConnectComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

                try
                {
                    // EndConnect raises any connect error before the encoding browse is sent.
                    ar.Session.EndConnect(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    // HasEncoding references from the DataType lead to Encoding.
                    BrowseDescription hasEncoding = new BrowseDescription
                    {
                        NodeId = ar.DataTypeId.ToNodeId(Session.NamespaceUris),
                        ReferenceTypeId = ReferenceTypeIds.HasEncoding,
                        IncludeSubtypes = false,
                        BrowseDirection = BrowseDirection.Forward,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.BrowseName
                    };

                    List<BrowseDescription> nodesToBrowse = new List<BrowseDescription>
                    {
                        hasEncoding
                    };

                    ar.Session.BeginBrowseList(
                        null,
                        nodesToBrowse,
                        0,
                        DefaultRequestSettings,
                        OnGetDescriptionFromDataTypeBrowseEncodingComplete,
                        ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromDataTypeConnectComplete");
                }
            }
        }

        /// <summary>
        /// Called when the browse for the encodings of the DataType completes.
        /// </summary>
        private void OnGetDescriptionFromDataTypeBrowseEncodingComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromDataTypeBrowseEncodingComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

                try
                {
                    var response = ar.Session.EndBrowseList(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    // Unlike the encoding chain, a null first result is reported here as
                    // BadUnknownResponse.
                    if (response == null || response.Count < 1 || response[0] == null)
                    {
                        ar.Fault(StatusCodes.BadUnknownResponse);
                        return;
                    }


                    NodeId encodingId = null;

                    // The encoding is chosen by exact BrowseName match and only local targets
                    // count; for example, with the default "Default Binary" name, a DataType with
                    // encodings "Default Binary" and "Default XML" resolves to the first.
                    foreach (ReferenceDescription reference in response[0])
                    {
                        if (!reference.NodeId.IsAbsolute)
                        {
                            if (reference.BrowseName == ar.EncodingName)
                            {
                                encodingId = (NodeId)reference.NodeId;
                                break;
                            }
                        }
                    }

                    if (encodingId == null)
                    {
                        ar.Fault(new StatusCode(StatusCodes.BadNodeIdUnknown, "The DataType does not have a DefaultBinary Encoding."));
                        return;
                    }

                    ar.EncodingId = encodingId;

                    // The nested request starts with the found encoding id and the caller's cache
                    // flag; its completion arrives in the callback below with this state as
                    // AsyncState.
                    BeginGetDescriptionFromEncoding(encodingId, ar.DoNotUseCache, OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete, ar);
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromDataTypeBrowseEncodingComplete");
                }
            }
        }

        /// <summary>
        /// Called when the get description from encoding operation completes.
        /// </summary>
        private void OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete");
            }

            try
            {
                GetDescriptionFromEncodingAsyncState ar = (GetDescriptionFromEncodingAsyncState)result.AsyncState;

                try
                {
                    // EndGetDescriptionFromEncoding waits on the nested result; any exception it
                    // raises is caught below and faults this operation.
                    DataTypeDescription description = EndGetDescriptionFromEncoding(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    ar.Description = description;
                    // Storing under the DataType id lets the next BeginGetDescriptionFromDataType
                    // for this type complete from the cache without any browse.
                    AddDescriptionToCache(ar.DataTypeId, ar.Description);

                    ar.OperationCompleted();
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnGetDescriptionFromDataTypeGetDescriptionFromEncodingComplete");
                }
            }
        }
        #endregion


        #region ParseValue

        /// <summary>
        /// Parses a binary or XML encoded value.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>The parse result.</returns>
        public GenericEncodeableObject ParseValue(ExtensionObject value)
        {
            // Blocking form: starts the parse and waits in EndParseValue; it may block further
            // while missing descriptions and dictionaries are fetched.
            IAsyncResult ar = BeginParseValue(value, null, null);
            return EndParseValue(ar);
        }

        /// <summary>
        /// An async state object used by the BeginParseValue/EndParseValue methods.
        /// </summary>
        private class ParseValueAsyncState : AsyncResultBase
        {
            /// <summary>
            /// The session the operation is running on.
            /// </summary>
            public Session Session;

            /// <summary>
            /// The value to parse.
            /// </summary>
            public ExtensionObject Value;

            /// <summary>
            /// The description for the data being parsed.
            /// </summary>
            public DataTypeDescription Description;

            /// <summary>
            /// The parse result.
            /// </summary>
            public GenericEncodeableObject Result;

            /// <summary>
            /// Initializes the async operation.
            /// </summary>
            public ParseValueAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to parse a binary value.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>
        /// An IAsyncResult that can be used to wait for the operation to complete.
        /// </returns>
        public IAsyncResult BeginParseValue(
            ExtensionObject value,
            AsyncCallback callback,
            object callbackData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.BeginParseValue");
            }

            try
            {
                if (ExtensionObject.IsNull(value))
                {
                    throw new ArgumentNullException("value");
                }

                // An ExtensionObject whose Encoding is EncodeableObject is rejected before any
                // lookup; only bodies that Parse can decode from binary or XML are accepted.
                if (value.Encoding == ExtensionObjectEncoding.EncodeableObject)
                {
                    throw new ArgumentException("The Encoding of the extension object may not equal to EncodeableObject.", "value");
                }

                ParseValueAsyncState ar = new ParseValueAsyncState(callback, callbackData, DefaultTimeout);
                ar.Session = Session;
                ar.Value = value;

                // find description used by the body in the cache.
                DataTypeDescription description = null;

                // The cache is probed with TypeId exactly as given, without the URI rewrite; a
                // miss, including one caused only by a relative id, falls through to
                // BeginGetDescriptionFromEncoding, which normalizes the id and checks the cache
                // again before going to the server.
                lock (m_lock)
                {
                    if (!m_descriptions.TryGetValue(value.TypeId, out description))
                    {
                        description = null;
                    }
                }

                ar.Description = description;

                // On a miss the description is fetched with caching allowed, and parsing continues
                // in OnParseValueGetDescriptionComplete.
                if (description == null)
                {
                    // fetch the description.
                    BeginGetDescriptionFromEncoding(value.TypeId, false, OnParseValueGetDescriptionComplete, ar);
                    return ar;
                }

                // With a cached description the value is parsed inside Begin; parse errors fault
                // the state rather than throwing from Begin, and Parse may still block while it
                // fetches dictionaries for referenced types.
                try
                {
                    ar.Result = Parse(ar.Description, ar.Value);
                    ar.OperationCompleted();
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.BeginParseValue");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous operation to parse a binary value.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>The parse result.</returns>
        public GenericEncodeableObject EndParseValue(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.EndParseValue");
            }

            try
            {
                ParseValueAsyncState ar = result as ParseValueAsyncState;

                if (ar == null)
                {
                    throw new ArgumentNullException("result");
                }

                AsyncResultBase.WaitForComplete(ar);

                return ar.Result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.EndParseValue");
                }
            }
        }

        /// <summary>
        /// Called when OnParseValueGetDescription completes.
        /// </summary>
        private void OnParseValueGetDescriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.OnParseValueGetDescriptionComplete");
            }

            try
            {
                ParseValueAsyncState ar = (ParseValueAsyncState)result.AsyncState;

                try
                {
                    // EndGetDescriptionFromEncoding waits on the nested result, which carries this
                    // parse state as AsyncState; any exception it raises faults the parse.
                    DataTypeDescription description = EndGetDescriptionFromEncoding(result);

                    if (!Object.ReferenceEquals(ar.Session, Session))
                    {
                        ar.Fault(StatusCodes.BadOperationAbandoned);
                        return;
                    }

                    ar.Description = description;

                    // Parse runs on the callback thread and may itself block on
                    // GetAvailableDictionaries and GetDictionary.
                    ar.Result = Parse(ar.Description, ar.Value);
                    ar.OperationCompleted();
                }
                catch (Exception ex)
                {
                    ar.Fault(ex);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.OnParseValueGetDescriptionComplete");
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Fetches any unknown types from the server.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="dictionaries">The dictionaries.</param>
        /// <param name="unknownTypes">The unknown types.</param>
        private void FetchUnknownTypes(
            BinarySchemaBuilder builder,
            Dictionary<string, DataTypeDictionaryIdentity> dictionaries,
            HashSet<XmlQualifiedName> unknownTypes)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.FetchUnknownTypes");
            }

            try
            {
                // For each unresolved name, the dictionary is found by the name's namespace in the
                // map from GetAvailableDictionaries; a namespace missing from the map throws
                // BadTypeDefinitionInvalid and aborts the whole type build.
                foreach (XmlQualifiedName typeName in unknownTypes)
                {
                    // look up the dictionary.
                    DataTypeDictionaryIdentity identity = null;

                    if (!dictionaries.TryGetValue(typeName.Namespace, out identity))
                    {
                        throw new StatusException(StatusCodes.BadTypeDefinitionInvalid, $"{typeName} definition could not be found.");
                    }

                    // fetch the dictionary from the server.
                    if (!(identity is DataTypeDictionary))
                    {
                        // An identity not yet fetched is downloaded and replaced in the map by the
                        // DataTypeDictionary itself, so the type check skips it next time and the
                        // same namespace is never fetched twice. The set returned by AddDictionary
                        // is then resolved the same way, which walks chains of dictionaries that
                        // refer to one another.
                        DataTypeDictionary dictionary = GetDictionary(identity.DictionaryId);
                        dictionaries[identity.NamespaceUri] = dictionary;

                        // recursively add to builder.
                        HashSet<XmlQualifiedName> knownTypes = builder.AddDictionary((TypeDictionary)dictionary.Schema);
                        FetchUnknownTypes(builder, dictionaries, knownTypes);
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.FetchUnknownTypes");
                }
            }
        }

        /// <summary>
        /// Fetches any unknown types from the server.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="dictionaries">The dictionaries.</param>
        /// <param name="unknownTypes">The unknown types.</param>
        private void FetchUnknownTypes(
            XmlSchemaBuilder builder,
            Dictionary<string, DataTypeDictionaryIdentity> dictionaries,
            HashSet<XmlQualifiedName> unknownTypes)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> DataTypeManager.FetchUnknownTypes");
            }

            try
            {
                // Same walk as the binary overload, with XmlSchema dictionaries and the XML
                // builder; the map entry for a namespace is replaced by the fetched dictionary so
                // later names in that namespace are not fetched again.
                foreach (XmlQualifiedName typeName in unknownTypes)
                {
                    // look up the dictionary.
                    DataTypeDictionaryIdentity identity = null;

                    if (!dictionaries.TryGetValue(typeName.Namespace, out identity))
                    {
                        throw new StatusException(StatusCodes.BadTypeDefinitionInvalid, $"{typeName} definition could not be found.");
                    }

                    // fetch the dictionary from the server.
                    if (!(identity is DataTypeDictionary))
                    {
                        // GetDictionary blocks here until the dictionary has been read and parsed;
                        // a fetch failure leaves this method and aborts the parse.
                        DataTypeDictionary dictionary = GetDictionary(identity.DictionaryId);
                        dictionaries[identity.NamespaceUri] = dictionary;

                        // recursively add to builder.
                        HashSet<XmlQualifiedName> knownTypes = builder.AddDictionary((XmlSchema)dictionary.Schema);
                        FetchUnknownTypes(builder, dictionaries, knownTypes);
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.FetchUnknownTypes");
                }
            }
        }

        /// <summary>
        /// Builds a structure type from a description and an extension object.
        /// </summary>
        private GenericEncodeableObject Parse(DataTypeDescription description, ExtensionObject value)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.Parse({description})");
            }

            try
            {
                // A null value throws before the description is touched, so a missing body never
                // reaches the decoders.
                if (ExtensionObject.IsNull(value))
                {
                    throw new ArgumentNullException("value");
                }

                // check for pre-decoded objects.
                if (value.Body is GenericEncodeableObject)
                {
                    // A body that is already a GenericEncodeableObject is returned without
                    // consulting the description or its dictionary.
                    return (GenericEncodeableObject)value.Body;
                }

                // OPC Binary bodies must be byte arrays. A fresh builder is seeded with the
                // dictionary, and types it references from other dictionaries are fetched before
                // the type is built; nothing is kept between calls, so every parse builds the type
                // again.
                if (description.Dictionary.TypeSystemId == ObjectIds.OPCBinarySchema_TypeSystem)
                {
                    byte[] body = value.Body as byte[];

                    if (body == null)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode am OPC Binary value which is not a byte[].");
                    }

                    NormeTra.UaBase.GenericDataType dataType = null;

                    if (description.Dictionary.Schema is TypeDictionary)
                    {
                        BinarySchemaBuilder builder = new BinarySchemaBuilder();

                        HashSet<XmlQualifiedName> unknownTypes = builder.SetDictionary((TypeDictionary)description.Dictionary.Schema);

                        if (unknownTypes.Count > 0)
                        {
                            Dictionary<string, DataTypeDictionaryIdentity> dictionaries =
                                GetAvailableDictionaries(ObjectIds.OPCBinarySchema_TypeSystem);

                            FetchUnknownTypes(builder, dictionaries, unknownTypes);
                        }

                        XmlQualifiedName typeName = new XmlQualifiedName(
                            description.TypeName,
                            description.Dictionary.NamespaceUri);

                        dataType = builder.NewTypeFromDictionary(typeName);
                    }


                    // The same structure, opaque or union check as in NewTypeFromDescription
                    // guards the cast below.
                    if (dataType == null ||
                        (dataType.TypeClass != GenericDataTypeClass.Structure &&
                        dataType.TypeClass != GenericDataTypeClass.Opaque && 
                        dataType.TypeClass != GenericDataTypeClass.Union))
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "The type cannot be mapped to a known structure.");
                    }
 
                    // decode the object.
                    GenericStructureDataType structureType = (GenericStructureDataType)dataType;
                    // The encoding id comes from the value itself rather than from the
                    // description, so the decoded object reports the id it arrived with.
                    structureType.BinaryEncodingNodeId = value.TypeId;

                    // The decoder reads the body with the global message context and the built
                    // structure type, and is disposed once the object has been read.
                    using (BinaryDecoder decoder = new BinaryDecoder(body, MessageContext.GlobalContext))
                    {
                        return (GenericEncodeableObject)decoder.ReadGenericEncodeable(null, structureType);
                    }
                }

                if (description.Dictionary.TypeSystemId == ObjectIds.XmlSchema_TypeSystem)
                {
                    // XML bodies must be XmlString; any other body type faults with
                    // BadDecodingError before a schema builder is created.
                    XmlString body = value.Body as XmlString;

                    if (body == null)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode am XML value which is not a XmlElement.");
                    }

                    GenericDataType dataType = null;

                    if (description.Dictionary.Schema is XmlSchema)
                    {
                        XmlSchemaBuilder builder = new XmlSchemaBuilder();

                        HashSet<XmlQualifiedName> unknownTypes = builder.SetDictionary((XmlSchema)description.Dictionary.Schema);

                        // The XML path fetches referenced schemas through the XML overload of
                        // FetchUnknownTypes before the type is built.
                        if (unknownTypes.Count > 0)
                        {
                            Dictionary<string, DataTypeDictionaryIdentity> dictionaries =
                                GetAvailableDictionaries(ObjectIds.XmlSchema_TypeSystem);

                            FetchUnknownTypes(builder, dictionaries, unknownTypes);
                        }

                        XmlQualifiedName typeName = new XmlQualifiedName(
                            description.TypeName,
                            description.Dictionary.NamespaceUri);

                        dataType = builder.NewTypeFromDictionary(typeName);
                    }

                    if (dataType == null ||
                        (dataType.TypeClass != GenericDataTypeClass.Structure &&
                        dataType.TypeClass != GenericDataTypeClass.Opaque &&
                        dataType.TypeClass != GenericDataTypeClass.Union))
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "The type cannot be mapped to a known structure.");
                    }

                    // decode the object.
                    GenericStructureDataType structureType = (GenericStructureDataType)dataType;
                    // As in the binary path, the value's own TypeId becomes the XML encoding id of
                    // the structure type.
                    structureType.XmlEncodingNodeId = value.TypeId;

                    using (XmlDecoder decoder = new XmlDecoder(body, MessageContext.GlobalContext))
                    {
                        return (GenericEncodeableObject)decoder.ReadGenericEncodeable(null, structureType);
                    }
                }

                // Reached for any type system other than OPC Binary and XML Schema, since both
                // branches above return or throw.
                throw new StatusException(StatusCodes.BadDecodingError, "TypeSystem is not supported.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.Parse");
                }
            }
        }
        #endregion

        #endregion

        #region Private Fields
        /// <summary>
        /// m_lock guards the cache maps; every read and write of them in this class takes it, while
        /// server calls and schema parsing happen outside it.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Parsed dictionaries keyed by dictionary node id, in URI form when the id was relative
        /// and outside namespace 0.
        /// </summary>
        private readonly Dictionary<ExpandedNodeId, DataTypeDictionary> m_dictionaries;
        /// <summary>
        /// Descriptions keyed by DataType id, encoding id or description node id; one description
        /// object can be stored under all three.
        /// </summary>
        private readonly Dictionary<ExpandedNodeId, DataTypeDescription> m_descriptions;
        private readonly Dictionary<ExpandedNodeId, DataTypeDescription> m_encodings;

        #endregion

        #region Async Methods

        /// <summary>
        /// Gets the dictionary.
        /// </summary>
        /// <param name="dictionaryId">The dictionary id of the dictionary to be fetched.</param>
        /// <returns>The fetched dictionary.</returns>
        public Task<DataTypeDictionary> GetDictionaryAsync(ExpandedNodeId dictionaryId)
        {
            // FromAsync pairs BeginGetDictionary with EndGetDictionary; whatever the End call
            // returns or throws becomes the task's result or exception.
            return Task.Factory.FromAsync<
               ExpandedNodeId,
               DataTypeDictionary>(
               BeginGetDictionary,
               EndGetDictionary,
               dictionaryId,
               null);
        }

        /// <summary>
        /// Gets the available dictionaries.
        /// </summary>
        /// <param name="typeSystemId">The type system id.</param>
        /// <returns></returns>
        public Task<Dictionary<string, DataTypeDictionaryIdentity>> GetAvailableDictionariesAsync(NodeId typeSystemId)
        {
            // Same pairing for the available-dictionary listing; the task's result is the map
            // keyed by NamespaceUri.
            return Task.Factory.FromAsync<
               NodeId,
               Dictionary<string, DataTypeDictionaryIdentity>>(
               BeginGetAvailableDictionaries,
               EndGetAvailableDictionaries,
               typeSystemId,
               null);
        }

        /// <summary>
        /// Gets the description from encoding.
        /// </summary>
        /// <param name="encodingId">The encoding id.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <returns>The description from encoding.</returns>
        public Task<DataTypeDescription> GetDescriptionFromEncodingAsync(
            ExpandedNodeId encodingId,
            bool doNotUseCache)
        {
            // The two-argument FromAsync overload passes the encoding id and cache flag to
            // BeginGetDescriptionFromEncoding.
            return Task.Factory.FromAsync<
                ExpandedNodeId,
                bool,
               DataTypeDescription>(
               BeginGetDescriptionFromEncoding,
               EndGetDescriptionFromEncoding,
               encodingId,
               doNotUseCache,
               null);
        }

        /// <summary>
        /// Gets the description from data type.
        /// </summary>
        /// <param name="dataTypeId">The data type id.</param>
        /// <param name="encodingName">The name of the encoding to use.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        public Task<DataTypeDescription> GetDescriptionFromDataTypeAsync(
            ExpandedNodeId dataTypeId,
            QualifiedName encodingName,
            bool doNotUseCache)
        {
            // The three-argument overload passes the DataType id, encoding name and cache flag; a
            // null encoding name is defaulted inside Begin.
            return Task.Factory.FromAsync<
                ExpandedNodeId,
                QualifiedName,
                bool,
               DataTypeDescription>(
               BeginGetDescriptionFromDataType,
               EndGetDescriptionFromDataType,
               dataTypeId,
               encodingName,
               doNotUseCache,
               null);
        }

        /// <summary>
        /// Parses the value asynchronous.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public Task<NormeTra.UaBase.GenericEncodeableObject> ParseValueAsync(NormeTra.UaBase.ExtensionObject value)
        {
            // Wraps the parse chain; a description already in the cache lets the task complete
            // without any server call.
            return Task.Factory.FromAsync<
                NormeTra.UaBase.ExtensionObject,
                NormeTra.UaBase.GenericEncodeableObject>(
                BeginParseValue,
                EndParseValue,
                value,
                null);
        }

        /// <summary>
        /// News the type from data type asynchronous.
        /// </summary>
        /// <param name="dataTypeId">The data type id.</param>
        /// <param name="encodingName">The name of the encoding to use.</param>
        /// <param name="doNotUseCache">if set to <c>true</c> the cache is ignored and all data is fetched from the server.</param>
        /// <returns>The new type definition for the type defined by the DataType.</returns>
        public async Task<GenericStructureDataType> NewTypeFromDataTypeAsync(
            ExpandedNodeId dataTypeId,
            QualifiedName encodingName,
            bool doNotUseCache)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow($"=> DataTypeManager.NewTypeFromDataTypeAsync({dataTypeId}, {encodingName}, {doNotUseCache})");
            }

            try
            {
                if (NodeId.IsNull(dataTypeId))
                {
                    throw new ArgumentNullException("dataTypeId");
                }

                if (QualifiedName.IsNull(encodingName))
                {
                    encodingName = new QualifiedName("Default Binary");
                }

                // The description is awaited, but NewTypeFromDescription then runs synchronously
                // and may block on GetAvailableDictionaries and GetDictionary when the dictionary
                // refers to types it does not define. ConfigureAwait(false) keeps that work off
                // the caller's synchronization context.
                DataTypeDescription description = await GetDescriptionFromDataTypeAsync(dataTypeId, encodingName, doNotUseCache).ConfigureAwait(false);
                return NewTypeFromDescription(description);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= DataTypeManager.NewTypeFromDataTypeAsync");
                }
            }
        }
        #endregion
    }
}
