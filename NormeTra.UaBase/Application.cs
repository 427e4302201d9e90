using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A callback run by the ApplicationThreadPool; error is Good unless the request was refused.
    /// </summary>
    public delegate void ThreadPoolEventHandler(object request, StatusCode error);

    /// <summary>
    /// Runs queued callbacks on the .NET thread pool, with at most maxRequestCount waiting or running.
    /// </summary>
    public class ApplicationThreadPool : IDisposable
    {
        private readonly int m_maxRequestCount;
        private int m_pending;
        private bool m_disposed;

        /// <summary>
        /// Sets the minimum of the process-wide .NET thread pool. It is only raised, never lowered,
        /// and the completion port minimum is kept.
        /// </summary>
        public ApplicationThreadPool(int minThreadCount, int maxRequestCount)
        {
            MinThreadCount = minThreadCount;
            m_maxRequestCount = maxRequestCount;

            ThreadPool.GetMinThreads(out int workers, out int ports);

            if (workers < minThreadCount)
            {
                ThreadPool.SetMinThreads(minThreadCount, ports);
            }
        }

        public string PoolName { get; set; }

        public int MinThreadCount { get; private set; }

        /// <summary>
        /// Queues the callback; when the pool is full or disposed the callback is called at once with BadTooManyOperations.
        /// </summary>
        public void Queue(object request, ThreadPoolEventHandler callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            // When disposed, the short-circuit skips the increment, so there is nothing to undo.
            // Otherwise a refused request takes back its own increment, so m_pending counts only
            // accepted work.
            if (m_disposed || Interlocked.Increment(ref m_pending) > m_maxRequestCount)
            {
                if (!m_disposed)
                {
                    Interlocked.Decrement(ref m_pending);
                }

                // A refused callback runs synchronously on the caller's thread, not on the pool.
                callback(request, StatusCodes.BadTooManyOperations);
                return;
            }

            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    callback(request, StatusCodes.Good);
                }
                catch (Exception e)
                {
                    // Exceptions from the callback are traced and swallowed, so they do not end
                    // the pool thread.
                    TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error in thread pool {0}.", PoolName);
                }
                finally
                {
                    // Runs whether or not the callback threw, which frees the slot for the next
                    // Queue call.
                    Interlocked.Decrement(ref m_pending);
                }
            });
        }

        /// <summary>
        /// Only refuses new requests; work already queued still runs and still decrements
        /// m_pending.
        /// </summary>
        public void Dispose()
        {
            m_disposed = true;
        }
    }

    /// <summary>
    /// The settings of an application that certificates are made from.
    /// </summary>
    public interface IConfiguration
    {
        string ApplicationName { get; }
        string ApplicationUri { get; }
        NormeTra.UaSchema.InstallationSettings InstallationSettings { get; }
    }

    /// <summary>
    /// A UA server (read off ServerBase).
    /// </summary>
    public interface IServerBase
    {
    }

    /// <summary>
    /// The diagnostics attached to a StatusCode.
    /// </summary>
    public class Diagnostics
    {
        public Diagnostics(string symbolicId, string namespaceUri, LocalizedText localizedText, string additionalInfo, StatusCode innerStatus)
        {
            SymbolicId = symbolicId;
            NamespaceUri = namespaceUri;
            LocalizedText = localizedText;
            AdditionalInfo = additionalInfo;
            InnerStatus = innerStatus;
        }

        /// <summary>
        /// Reads the diagnostics out of a DiagnosticInfo whose texts are indexes into the string table.
        /// </summary>
        public Diagnostics(DiagnosticInfo diagnosticInfo, IList<string> strings)
        {
            // A null DiagnosticInfo leaves every property unset.
            if (diagnosticInfo == null)
            {
                return;
            }

            // Indexes of -1, or outside the table, resolve to null instead of throwing.
            SymbolicId = Lookup(strings, diagnosticInfo.SymbolicId);
            NamespaceUri = Lookup(strings, diagnosticInfo.NamespaceUri);

            string text = Lookup(strings, diagnosticInfo.LocalizedText);

            // Without a text no LocalizedText is made, even when a locale index is present.
            if (text != null)
            {
                LocalizedText = new LocalizedText(Lookup(strings, diagnosticInfo.Locale), text);
            }

            AdditionalInfo = diagnosticInfo.AdditionalInfo;
            InnerStatus = diagnosticInfo.InnerStatusCode;
        }

        /// <summary>
        /// The diagnostics at the index of a list of DiagnosticInfos; null when there is none.
        /// </summary>
        public static Diagnostics Create(int index, IList<DiagnosticInfo> diagnosticInfos, IList<string> strings)
        {
            // Out-of-range indexes give null, so callers need not check the list length against
            // their result count.
            if (diagnosticInfos == null || index < 0 || index >= diagnosticInfos.Count || diagnosticInfos[index] == null)
            {
                return null;
            }

            return new Diagnostics(diagnosticInfos[index], strings);
        }

        private static string Lookup(IList<string> strings, int index)
        {
            return (strings != null && index >= 0 && index < strings.Count) ? strings[index] : null;
        }

        public string SymbolicId { get; private set; }

        public string NamespaceUri { get; private set; }

        public LocalizedText LocalizedText { get; private set; }

        public string AdditionalInfo { get; private set; }

        public StatusCode InnerStatus { get; private set; }

        /// <summary>
        /// Example: SymbolicId "BadNodeIdUnknown", text "Unknown node" and no additional info give
        /// "BadNodeIdUnknown Unknown node".
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();

            if (!string.IsNullOrEmpty(SymbolicId)) parts.Add(SymbolicId);
            if (!LocalizedText.IsNullOrEmpty(LocalizedText)) parts.Add(LocalizedText.Text);
            if (!string.IsNullOrEmpty(AdditionalInfo)) parts.Add(AdditionalInfo);

            return string.Join(" ", parts);
        }
    }

    /// <summary>
    /// An OPC UA application: its identity, security objects, transport and endpoints.
    /// </summary>
    public class ApplicationInstanceBase
    {
        private static ApplicationInstanceBase s_default;
        private readonly Dictionary<EndpointDescription, StatusCode> m_endpointStatus = new Dictionary<EndpointDescription, StatusCode>();

        /// <summary>
        /// The application of the process (created on first use).
        /// </summary>
        public static ApplicationInstanceBase Default
        {
            get
            {
                if (s_default == null)
                {
                    s_default = new ApplicationInstanceBase();
                }

                return s_default;
            }
            set
            {
                // Setting null makes the next get create a new default instance.
                s_default = value;
            }
        }

        public bool IsStarted { get; protected set; }

        public string ApplicationName { get; set; }

        public string ApplicationUri { get; set; }

        public string ProductUri { get; set; }

        public ApplicationType ApplicationType { get; set; } = ApplicationType.Client;

        /// <summary>
        /// The settings loaded from the configuration file (null when the application runs without one).
        /// </summary>
        public NormeTra.UaSchema.SecuredApplicationEx ApplicationSettings { get; set; }

        public ICertificate ApplicationCertificate { get; set; }

        public ISecurityProvider SecurityProvider { get; set; }

        public ICertificateValidator CertificateValidator { get; set; }

        public ICertificateStore TrustedStore { get; set; }

        public ICertificateStore IssuerStore { get; set; }

        public ICertificateStore RejectedStore { get; set; }

        public ApplicationThreadPool ThreadPool { get; set; }

        public EndpointConfiguration DefaultEndpointConfiguration { get; set; }

        public EndpointDescriptionCollection Endpoints { get; set; } = new EndpointDescriptionCollection();

        public IProtocolFactory ProtocolFactory { get; set; }

        public NamespaceTable NamespaceUris { get; set; } = new NamespaceTable();

        public EncodeableFactory KnownTypeFactory { get; set; }

        /// <summary>
        /// The manager of the reverse connections of the application (created on first use).
        /// </summary>
        public ReverseConnectManager ReverseConnectManager => m_reverseConnectManager ??= new ReverseConnectManager(this);

        private ReverseConnectManager m_reverseConnectManager;

        /// <summary>
        /// Creates what the application needs to run: names, security provider, stores, validator, protocol factory and endpoint limits.
        /// </summary>
        public virtual void Start()
        {
            // Each value keeps what was set before Start, then falls back to the configuration,
            // then to a value derived here.
            string name = PlatformUtils.GetExecutableName();

            ApplicationName = ApplicationName ?? ApplicationSettings?.ApplicationName ?? name;
            // Example: host "plc01" and name "Demo" give "urn:plc01:Demo".
            ApplicationUri = ApplicationUri ?? ApplicationSettings?.ApplicationUri ?? "urn:" + System.Net.Dns.GetHostName() + ":" + ApplicationName;
            ProductUri = ProductUri ?? ApplicationSettings?.ServerSettings?.ProductUri;
            SecurityProvider = SecurityProvider ?? new DefaultSecurityProvider();
            ProtocolFactory = ProtocolFactory ?? new DefaultProtocolFactory();
            DefaultEndpointConfiguration = DefaultEndpointConfiguration ?? EndpointConfiguration.Create();
            KnownTypeFactory = KnownTypeFactory ?? EncodeableFactory.GlobalFactory;

            // Without a configuration no stores are created, so unless they were set beforehand
            // the validator gets null stores.
            if (ApplicationSettings != null)
            {
                TrustedStore = TrustedStore ?? CreateStore(ApplicationSettings.TrustedCertificateStore);
                IssuerStore = IssuerStore ?? CreateStore(ApplicationSettings.IssuerCertificateStore);
                RejectedStore = RejectedStore ?? CreateStore(ApplicationSettings.RejectedCertificatesStore);
            }

            // Built after the stores so that it receives the ones just created.
            CertificateValidator = CertificateValidator ?? SecurityProvider.CreateCertificateValidator(new CertificateValidatorSettings
            {
                TrustedStore = TrustedStore,
                IssuersStore = IssuerStore,
                RejectedStore = RejectedStore,
                CacheAfterValidation = true
            });

            // Set last, so IsStarted stays false when any step above throws.
            IsStarted = true;
        }

        /// <summary>
        /// Starts the application with the given settings and certificate (each used where not null).
        /// </summary>
        public void Start(NormeTra.UaSchema.SecuredApplicationEx applicationSettings, ICertificate applicationCertificate)
        {
            // Null arguments keep the values already set, so Start(null, null) behaves as Start().
            ApplicationSettings = applicationSettings ?? ApplicationSettings;
            ApplicationCertificate = applicationCertificate ?? ApplicationCertificate;
            Start();
        }

        private ICertificateStore CreateStore(CertificateStoreSettings settings)
        {
            // A store without a StorePath is left null rather than created.
            return (settings?.StorePath != null) ? SecurityProvider.CreateCertificateStore(settings) : null;
        }

        /// <summary>
        /// Makes newCertificate the application certificate in place of oldCertificate, in the instance and its settings.
        /// </summary>
        public void ChangeCertificate(ICertificate oldCertificate, ICertificate newCertificate)
        {
            if (newCertificate == null) throw new ArgumentNullException(nameof(newCertificate));

            // The current certificate is replaced when either side is null or the thumbprints
            // match; otherwise only the configuration below changes.
            if (ApplicationCertificate == null || oldCertificate == null || ApplicationCertificate.Thumbprint == oldCertificate.Thumbprint)
            {
                ApplicationCertificate = newCertificate;
            }

            var identifier = ApplicationSettings?.ApplicationCertificate;

            if (identifier != null)
            {
                // Updated whatever the check above decided, so the saved configuration names the
                // new certificate. A new certificate without a store path keeps the old path.
                identifier.Thumbprint = newCertificate.Thumbprint;
                identifier.SubjectName = newCertificate.SubjectName;
                identifier.StorePath = newCertificate.StorePath ?? identifier.StorePath;
            }
        }

        /// <summary>
        /// Writes the settings back to their configuration file.
        /// </summary>
        public void SaveConfiguration(bool saveCertificateThumbprint)
        {
            if (ApplicationSettings == null)
            {
                // Without a configuration there is no file to write, so this is reported as
                // BadConfigurationError.
                throw new StatusException(StatusCodes.BadConfigurationError, "The application has no configuration to save.");
            }

            ApplicationSettings.Save(saveCertificateThumbprint);
        }

        /// <summary>
        /// The settings extension of type T of the configuration; null when there is none.
        /// </summary>
        public T GetConfigurationExtension<T>() where T : class
        {
            return ApplicationSettings?.GetExtension<T>();
        }

        /// <summary>
        /// The settings extension of type T stored under elementName (the type's name when null); with ignoreErrors
        /// an extension that cannot be read gives null instead of an exception.
        /// </summary>
        public T GetConfigurationExtension<T>(bool ignoreErrors, XmlQualifiedName elementName) where T : class
        {
            // Only InvalidOperationException is swallowed, which XmlSerializer throws for content
            // it cannot read. Other exceptions pass through even with ignoreErrors.
            try
            {
                return ApplicationSettings?.GetExtension<T>(elementName);
            }
            catch (InvalidOperationException) when (ignoreErrors)
            {
                return null;
            }
        }

        /// <summary>
        /// The message context a server decodes its requests with.
        /// </summary>
        public MessageContext GetServerMessageContext()
        {
            // Makes a new context on every call, but it shares this instance's namespace table and
            // factory objects.
            return new MessageContext(DefaultEndpointConfiguration)
            {
                NamespaceUris = NamespaceUris,
                Factory = KnownTypeFactory
            };
        }

        /// <summary>
        /// Records the state of an endpoint (Good when its listener is open).
        /// </summary>
        public void SetEndpointStatus(EndpointDescription endpoint, StatusCode status)
        {
            lock (m_endpointStatus)
            {
                // A later call with an equal key overwrites the earlier status.
                m_endpointStatus[endpoint] = status;
            }
        }
    }
}

namespace NormeTra.UaSchema
{
    /// <summary>
    /// The settings of an application as stored in its configuration file.
    /// </summary>
    public class SecuredApplication
    {
        public NormeTra.UaBase.CertificateIdentifier ApplicationCertificate { get; set; }

        public string ApplicationName { get; set; }

        public NormeTra.UaBase.ApplicationType ApplicationType { get; set; }

        public string ApplicationUri { get; set; }

        public List<string> BaseAddresses { get; set; }

        public string ConfigurationFile { get; set; }

        public string ExecutableFile { get; set; }

        public XmlElement[] Extensions { get; set; }

        public NormeTra.UaBase.CertificateStoreSettings IssuerCertificateStore { get; set; }

        public DateTime LastExportTime { get; set; }

        public string ProductName { get; set; }

        public NormeTra.UaBase.CertificateStoreSettings RejectedCertificatesStore { get; set; }

        public string[] SecurityProfiles { get; set; }

        public NormeTra.UaBase.CertificateStoreSettings TrustedCertificateStore { get; set; }
    }

    /// <summary>
    /// SecuredApplication with typed access to its extensions (XML elements named after their type).
    /// </summary>
    public abstract class SecuredApplicationEx : SecuredApplication, NormeTra.UaBase.IConfiguration
    {
        /// <summary>
        /// Deserialized extensions by type. What is cached here is exactly what UpdateXmlExtenions
        /// writes back.
        /// </summary>
        private readonly Dictionary<Type, object> m_extensions = new Dictionary<Type, object>();

        /// <summary>
        /// Writes the configuration to its ConfigurationFile.
        /// </summary>
        public abstract void Save(bool saveCertificateThumbprint = true);

        [IgnoreDataMember]
        public ThreadPoolSettings ThreadPoolSettings => GetExtension<ThreadPoolSettings>();

        [IgnoreDataMember]
        public ServerSettings ServerSettings => GetExtension<ServerSettings>();

        [IgnoreDataMember]
        public ClientSettings ClientSettings => GetExtension<ClientSettings>();

        [IgnoreDataMember]
        public EndpointSettings EndpointSettings => GetExtension<EndpointSettings>();

        [IgnoreDataMember]
        public TransportSettings TransportSettings => GetExtension<TransportSettings>();

        [IgnoreDataMember]
        public InstallationSettings InstallationSettings => GetExtension<InstallationSettings>();

        /// <summary>
        /// The extension of type T, read from Extensions on first use; null when there is none.
        /// </summary>
        public T GetExtension<T>(XmlQualifiedName elementName = null) where T : class
        {
            // The lock keeps two threads from deserializing the same extension twice and from
            // reading the cache while it is rewritten.
            lock (m_extensions)
            {
                // The cache is keyed only by type, so after the first successful read elementName
                // is ignored.
                if (m_extensions.TryGetValue(typeof(T), out var value))
                {
                    return (T)value;
                }

                // Without elementName the element is matched by the type's name in any namespace;
                // with it, both name and namespace must match.
                string name = (elementName == null || elementName.IsEmpty) ? typeof(T).Name : elementName.Name;
                var element = Extensions?.FirstOrDefault(e => e.LocalName == name && (elementName == null || elementName.IsEmpty || e.NamespaceURI == elementName.Namespace));

                // A missing element is not cached, so every later call searches Extensions again.
                if (element == null)
                {
                    return null;
                }

                using (var reader = new XmlNodeReader(element))
                {
                    // The root attribute uses the element's own name and namespace, so the
                    // serializer accepts the element as found.
                    var extension = (T)new XmlSerializer(typeof(T), new XmlRootAttribute(name) { Namespace = element.NamespaceURI }).Deserialize(reader);
                    m_extensions[typeof(T)] = extension;
                    return extension;
                }
            }
        }

        /// <summary>
        /// Writes the extensions read or changed through GetExtension back into Extensions.
        /// </summary>
        protected void UpdateXmlExtenions()
        {
            lock (m_extensions)
            {
                // Works on a copy and assigns Extensions once at the end.
                var elements = (Extensions ?? new XmlElement[0]).ToList();

                foreach (var entry in m_extensions)
                {
                    var document = new XmlDocument();

                    using (var writer = document.CreateNavigator().AppendChild())
                    {
                        // The root takes the type's name and no namespace.
                        new XmlSerializer(entry.Key, new XmlRootAttribute(entry.Key.Name)).Serialize(writer, entry.Value);
                    }

                    // Any element with the same local name is replaced, whatever its namespace, so
                    // the list holds one element per cached type.
                    elements.RemoveAll(e => e.LocalName == entry.Key.Name);
                    elements.Add(document.DocumentElement);
                }

                Extensions = elements.ToArray();
            }
        }
    }

    /// <summary>
    /// The sizes of an application's thread pool (0 means the default).
    /// </summary>
    public class ThreadPoolSettings
    {
        public uint MinThreadCount { get; set; }

        public uint MaxRequestCount { get; set; }
    }

    /// <summary>
    /// The settings of a server application.
    /// </summary>
    public class ServerSettings
    {
        public string ProductUri { get; set; }

        public bool OverrideCertificateKeySizeCheck { get; set; }

        /// <summary>
        /// The server capability identifiers announced to discovery servers.
        /// </summary>
        public string[] Capabilities { get; set; }
    }

    /// <summary>
    /// The settings of a client application.
    /// </summary>
    public class ClientSettings
    {
        public string ProductUri { get; set; }

        public uint DiagnosticsMasks { get; set; }

        public uint RequestTimeout { get; set; }

        public uint MaxOperationsPerRequest { get; set; }

        public uint SessionTimeout { get; set; }

        public uint WatchdogCycleTime { get; set; }

        public uint WatchdogTimeout { get; set; }

        public bool AutomaticReconnect { get; set; }

        public bool RetryInitialConnect { get; set; }

        public uint ReconnectDelay { get; set; }

        public uint ReconnectTimeout { get; set; }

        public uint ReconnectCreateSubscriptionsDelay { get; set; }
    }

    /// <summary>
    /// The checks applied to certificates: a default and one per certificate thumbprint.
    /// </summary>
    public class CertificateCheckSettings
    {
        public SingleCertificateCheckSettings Default { get; set; }

        public IDictionary<string, SingleCertificateCheckSettings> PerCertificateSettings { get; set; }
    }

    /// <summary>
    /// The settings of the user management of a server (no setting is read in this assembly).
    /// </summary>
    public class UserManagementSettings
    {
    }

    /// <summary>
    /// The trace level of a module in the configuration.
    /// </summary>
    public enum TraceLevel
    {
        Default,
        Off,
        Error,
        Warning,
        Information,
        InterfaceCall,
        ProgramFlow,
        Debug
    }

    /// <summary>
    /// How an installed service is started.
    /// </summary>
    public enum ServiceStartMode
    {
        Manual,
        Automatic,
        Disabled
    }
}
