         #region Using Directives
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaSchema
{
    public class SecuredApplicationFile : SecuredApplicationEx
    {
        public SecuredApplicationFile()
        {
            // do nothing
        }

        private SecuredApplicationFile(SecuredApplication configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            this.ApplicationCertificate              = configuration.ApplicationCertificate;
            this.ApplicationName                     = configuration.ApplicationName;
            this.ApplicationType                     = configuration.ApplicationType;
            this.ApplicationUri                      = configuration.ApplicationUri;
            this.BaseAddresses                       = configuration.BaseAddresses;
            this.ConfigurationFile                   = configuration.ConfigurationFile;
            this.ExecutableFile                      = configuration.ExecutableFile;
            this.Extensions                          = configuration.Extensions;
            this.IssuerCertificateStore              = configuration.IssuerCertificateStore;
            this.LastExportTime                      = configuration.LastExportTime;
            this.ProductName                         = configuration.ProductName;
            this.RejectedCertificatesStore           = configuration.RejectedCertificatesStore;
            this.SecurityProfiles                    = configuration.SecurityProfiles;
            this.TrustedCertificateStore             = configuration.TrustedCertificateStore;
        }

        public static SecuredApplicationFile Load(string filename)
        {
            if (filename == null) throw new ArgumentNullException(nameof(filename));

            Stream istrm = null;

            using (istrm = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (XmlReader reader = XmlReader.Create(istrm, NormeTra.UaBase.Utils.DefaultXmlReaderSettings()))
            {
                try
                {
                    var configuration = new DataContractSerializer(typeof(SecuredApplicationFile)).ReadObject(reader, false) as SecuredApplication;
                    configuration.ConfigurationFile = filename;
                    return new SecuredApplicationFile(configuration);
                }
                catch (Exception ex)
                {
                    var result = new NormeTra.UaBase.StatusCode(ex, NormeTra.UaBase.StatusCodes.BadConfigurationError, "Application settings could not be loaded from stream. " + ex.Message);
                    NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.Error(result);
                    throw new NormeTra.UaBase.StatusException(result);
                }
                finally
                {
                    reader.Close();
                }
            }
        }

        public override void Save(bool saveCertificateThumbprint = true)
        {
            if (this.ConfigurationFile == null) throw new ArgumentNullException(nameof(ConfigurationFile));
            
            Stream istrm = null;

            using (istrm = File.Open(this.ConfigurationFile, FileMode.Create, FileAccess.Write, FileShare.Read))
            using (XmlWriter write = XmlWriter.Create(istrm, new XmlWriterSettings() { Indent = true, IndentChars = "    ", Encoding = new UTF8Encoding(false) }))
            {
                try
                {
                    var configuration = new SecuredApplication();
                    configuration.ApplicationCertificate = this.ApplicationCertificate;
                    configuration.ApplicationName = this.ApplicationName;
                    configuration.ApplicationType = this.ApplicationType;
                    configuration.ApplicationUri = this.ApplicationUri;
                    configuration.BaseAddresses = this.BaseAddresses;
                    configuration.ConfigurationFile = this.ConfigurationFile;
                    configuration.ExecutableFile = this.ExecutableFile;
                    configuration.IssuerCertificateStore = this.IssuerCertificateStore;
                    configuration.LastExportTime = this.LastExportTime;
                    configuration.ProductName = this.ProductName;
                    configuration.RejectedCertificatesStore = this.RejectedCertificatesStore;
                    configuration.SecurityProfiles = this.SecurityProfiles;
                    configuration.TrustedCertificateStore = this.TrustedCertificateStore;

                    UpdateXmlExtenions();
                    configuration.Extensions = this.Extensions;

                    new DataContractSerializer(typeof(SecuredApplication)).WriteObject(write, configuration);
                }
                catch (Exception ex)
                {
                    var result = new NormeTra.UaBase.StatusCode(ex, NormeTra.UaBase.StatusCodes.BadConfigurationError, "Application settings could not be saved to file. " + ex.Message);
                    NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.Error(result);
                    throw new NormeTra.UaBase.StatusException(result);
                }
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class UserIdentitySettings
    {
        private bool enableAnonymousField;

        private bool enableUserNameField;

        private bool enableCertificateField;

        private IssuedTokenSettings[] issuedTokenField;

        private string userTrustedCertificateStoreField;

        private string userIssuerCertificateStoreField;

        private string userRejectedCertificateStoreField;

        private CertificateCheckSettings userCertificateCheckSettingsField;

        private bool disableUserCertificateTrustListOnlineConfigurationField;

        private UserManagementSettings userManagementField;

        /// <summary>
        /// Enables certificates for user identity
        /// </summary>
        public void EnableUserCertificateToken(String storePath)
        {
            this.EnableCertificate = true;
            this.UserTrustedCertificateStore = NormeTra.UaBase.PlatformUtils.CombinePath(storePath, "trusted");
            this.UserIssuerCertificateStore = NormeTra.UaBase.PlatformUtils.CombinePath(storePath, "issuer");
            this.UserRejectedCertificateStore = NormeTra.UaBase.PlatformUtils.CombinePath(storePath, "rejected");
        }

        public UserIdentitySettings()
        {
            this.enableAnonymousField = false;
            this.enableUserNameField = false;
            this.enableCertificateField = false;
            this.disableUserCertificateTrustListOnlineConfigurationField = false;
        }
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool EnableAnonymous
        {
            get
            {
                return this.enableAnonymousField;
            }
            set
            {
                this.enableAnonymousField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool EnableUserName
        {
            get
            {
                return this.enableUserNameField;
            }
            set
            {
                this.enableUserNameField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool EnableCertificate
        {
            get
            {
                return this.enableCertificateField;
            }
            set
            {
                this.enableCertificateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("IssuedToken")]
        public IssuedTokenSettings[] IssuedToken
        {
            get
            {
                return this.issuedTokenField;
            }
            set
            {
                this.issuedTokenField = value;
            }
        }

        /// <remarks/>
        public string UserTrustedCertificateStore
        {
            get
            {
                return this.userTrustedCertificateStoreField;
            }
            set
            {
                this.userTrustedCertificateStoreField = value;
            }
        }

        /// <remarks/>
        public string UserIssuerCertificateStore
        {
            get
            {
                return this.userIssuerCertificateStoreField;
            }
            set
            {
                this.userIssuerCertificateStoreField = value;
            }
        }

        /// <remarks/>
        public string UserRejectedCertificateStore
        {
            get
            {
                return this.userRejectedCertificateStoreField;
            }
            set
            {
                this.userRejectedCertificateStoreField = value;
            }
        }

        /// <remarks/>
        public CertificateCheckSettings UserCertificateCheckSettings
        {
            get
            {
                return this.userCertificateCheckSettingsField;
            }
            set
            {
                this.userCertificateCheckSettingsField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableUserCertificateTrustListOnlineConfiguration
        {
            get
            {
                return this.disableUserCertificateTrustListOnlineConfigurationField;
            }
            set
            {
                this.disableUserCertificateTrustListOnlineConfigurationField = value;
            }
        }

        /// <remarks/>
        public UserManagementSettings UserManagement
        {
            get
            {
                return this.userManagementField;
            }
            set
            {
                this.userManagementField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class TransportSettings
    {
        private uint maxBufferSizeField;

        private uint maxStringLengthField;

        private uint maxByteStringLengthField;

        private uint maxArrayLengthField;

        private uint maxMessageSizeField;

        private uint operationTimeoutField;

        private uint channelLifetimeField;

        private uint inactiveChannelLifetimeField;

        private uint maxChannelCountField;

        private uint securityTokenLifetimeField;

        private uint maxCallDepthField;

        private uint maxChunkCountField;

        public TransportSettings()
        {
            this.maxBufferSizeField = 65535;
            this.maxStringLengthField = 16777216;
            this.maxByteStringLengthField = 16777216;
            this.maxArrayLengthField = 65535;
            this.maxMessageSizeField = 16777216;
            this.operationTimeoutField = 120000;
            this.channelLifetimeField = 120000;
            this.inactiveChannelLifetimeField = 10000;
            this.maxChannelCountField = 110;
            this.securityTokenLifetimeField = 3600000;
            this.maxCallDepthField = 100;
            this.maxChunkCountField = 256;
        }
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "65535")]
        public uint MaxBufferSize
        {
            get
            {
                return this.maxBufferSizeField;
            }
            set
            {
                this.maxBufferSizeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "16777216")]
        public uint MaxStringLength
        {
            get
            {
                return this.maxStringLengthField;
            }
            set
            {
                this.maxStringLengthField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "16777216")]
        public uint MaxByteStringLength
        {
            get
            {
                return this.maxByteStringLengthField;
            }
            set
            {
                this.maxByteStringLengthField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "65535")]
        public uint MaxArrayLength
        {
            get
            {
                return this.maxArrayLengthField;
            }
            set
            {
                this.maxArrayLengthField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "16777216")]
        public uint MaxMessageSize
        {
            get
            {
                return this.maxMessageSizeField;
            }
            set
            {
                this.maxMessageSizeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "120000")]
        public uint OperationTimeout
        {
            get
            {
                return this.operationTimeoutField;
            }
            set
            {
                this.operationTimeoutField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "120000")]
        public uint ChannelLifetime
        {
            get
            {
                return this.channelLifetimeField;
            }
            set
            {
                this.channelLifetimeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "10000")]
        public uint InactiveChannelLifetime
        {
            get
            {
                return this.inactiveChannelLifetimeField;
            }
            set
            {
                this.inactiveChannelLifetimeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "110")]
        public uint MaxChannelCount
        {
            get
            {
                return this.maxChannelCountField;
            }
            set
            {
                this.maxChannelCountField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "3600000")]
        public uint SecurityTokenLifetime
        {
            get
            {
                return this.securityTokenLifetimeField;
            }
            set
            {
                this.securityTokenLifetimeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100")]
        public uint MaxCallDepth
        {
            get
            {
                return this.maxCallDepthField;
            }
            set
            {
                this.maxCallDepthField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "256")]
        public uint MaxChunkCount
        {
            get
            {
                return this.maxChunkCountField;
            }
            set
            {
                this.maxChunkCountField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public class CertificateConfiguration
    {

        private string keyTypeField;

        private ushort keySizeField;

        private ushort hashSizeField;

        public CertificateConfiguration()
        {
            this.keySizeField = ((ushort)(2048));
            this.hashSizeField = ((ushort)(256));
        }
        /// <remarks/>
        public string KeyType
        {
            get
            {
                return this.keyTypeField;
            }
            set
            {
                this.keyTypeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "2048")]
        public ushort KeySize
        {
            get
            {
                return this.keySizeField;
            }
            set
            {
                this.keySizeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "256")]
        public ushort HashSize
        {
            get
            {
                return this.hashSizeField;
            }
            set
            {
                this.hashSizeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    public class LocalizedDescriptionText
    {

        private string localeField;

        private string textField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Locale
        {
            get
            {
                return this.localeField;
            }
            set
            {
                this.localeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text
        {
            get
            {
                return this.textField;
            }
            set
            {
                this.textField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    public class SingleCertificateCheckSettings {
        private string thumbprintField;

        private bool disableApplicationUriCheckField;

        private bool disableDomainCheckField;

        private bool disableCertificateTimeInvalidField;

        private bool disableCertificateIssuerTimeInvalidField;

        private bool disableCertificateRevocationUnknownField;

        private bool disableCertificateIssuerRevocationUnknownField;

        private bool treatSelfSignedCaFlagAsErrorField;

        public SingleCertificateCheckSettings() {
            this.thumbprintField = "";
            this.disableApplicationUriCheckField = false;
            this.disableDomainCheckField = false;
            this.disableCertificateTimeInvalidField = false;
            this.disableCertificateIssuerTimeInvalidField = false;
            this.disableCertificateRevocationUnknownField = false;
            this.disableCertificateIssuerRevocationUnknownField = false;
            this.treatSelfSignedCaFlagAsErrorField = false;
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("")]
        public string Thumbprint {
            get {
                return this.thumbprintField;
            }
            set {
                this.thumbprintField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableApplicationUriCheck {
            get {
                return this.disableApplicationUriCheckField;
            }
            set {
                this.disableApplicationUriCheckField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableDomainCheck {
            get {
                return this.disableDomainCheckField;
            }
            set {
                this.disableDomainCheckField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateTimeInvalid {
            get {
                return this.disableCertificateTimeInvalidField;
            }
            set {
                this.disableCertificateTimeInvalidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateIssuerTimeInvalid {
            get {
                return this.disableCertificateIssuerTimeInvalidField;
            }
            set {
                this.disableCertificateIssuerTimeInvalidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateRevocationUnknown {
            get {
                return this.disableCertificateRevocationUnknownField;
            }
            set {
                this.disableCertificateRevocationUnknownField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateIssuerRevocationUnknown {
            get {
                return this.disableCertificateIssuerRevocationUnknownField;
            }
            set {
                this.disableCertificateIssuerRevocationUnknownField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool TreatSelfSignedCaFlagAsError {
            get {
                return this.treatSelfSignedCaFlagAsErrorField;
            }
            set {
                this.treatSelfSignedCaFlagAsErrorField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    public class IssuedTokenSettings {
        
        private string policyIdField;
        
        private string tokenTypeField;
        
        private string endpointUrlField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PolicyId {
            get {
                return this.policyIdField;
            }
            set {
                this.policyIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string TokenType {
            get {
                return this.tokenTypeField;
            }
            set {
                this.tokenTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndpointUrl {
            get {
                return this.endpointUrlField;
            }
            set {
                this.endpointUrlField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    public class NodeIdSettings {
        
        private string namespaceUriField;

        private string valueField;
        
        public NodeIdSettings() {
            this.namespaceUriField = "http://opcfoundation.org/UA/";
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("http://opcfoundation.org/UA/")]
        public string NamespaceUri {
            get {
                return this.namespaceUriField;
            }
            set {
                this.namespaceUriField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        /// <summary>
        /// creates a nodeid using the value and the associated namespace URI.
        /// </summary>
        public NormeTra.UaBase.NodeId ToNodeId(NormeTra.UaBase.NamespaceTable namespaceTable)
        {
            if (namespaceTable == null) throw new ArgumentNullException(nameof(namespaceTable));

            int index = namespaceTable.IndexOf(this.NamespaceUri);

            if (index == -1)
            {
                throw new ArgumentException("NamespaceUri not found in namespaceTable");
            }

            return NormeTra.UaBase.NodeId.ParseIdentifier(this.Value, (ushort)index);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    public class OnlineTraceConfiguration {
        
        private bool enabledField;
        
        private uint maxEntriesPerLogMinimumField;
        
        private uint maxEntriesPerLogMaximumField;
        
        private byte maxLogFileBackupsMaximumField;
        
        public OnlineTraceConfiguration() {
            this.enabledField = false;
            this.maxEntriesPerLogMinimumField = 1000;
            this.maxEntriesPerLogMaximumField = 100000;
            this.maxLogFileBackupsMaximumField = ((byte)(5));
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "1000")]
        public uint MaxEntriesPerLogMinimum {
            get {
                return this.maxEntriesPerLogMinimumField;
            }
            set {
                this.maxEntriesPerLogMinimumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100000")]
        public uint MaxEntriesPerLogMaximum {
            get {
                return this.maxEntriesPerLogMaximumField;
            }
            set {
                this.maxEntriesPerLogMaximumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(byte), "5")]
        public byte MaxLogFileBackupsMaximum {
            get {
                return this.maxLogFileBackupsMaximumField;
            }
            set {
                this.maxLogFileBackupsMaximumField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    public class ModuleTraceSettings {
        
        private string moduleNameField;
        
        private bool traceEnabledField;
        
        private TraceLevel traceLevelField;

        public ModuleTraceSettings() {
            this.traceEnabledField = true;
            this.traceLevelField = NormeTra.UaSchema.TraceLevel.Default;
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModuleName {
            get {
                return this.moduleNameField;
            }
            set {
                this.moduleNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool TraceEnabled {
            get {
                return this.traceEnabledField;
            }
            set {
                this.traceEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(NormeTra.UaSchema.TraceLevel.Default)]
        public TraceLevel TraceLevel {
            get {
                return this.traceLevelField;
            }
            set {
                this.traceLevelField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class InstallationSettings
    {
        private bool generateCertificateIfNoneField;

        private ushort certificateKeyLengthField;

        private string certificateHashAlgorithmField;

        private ushort certificateLifetimeInMonthsField;

        private bool deleteCertificateOnUninstallField;

        private bool configureFirewallField;

        private bool installAsServiceField;

        private string serviceNameField;

        private string serviceDescriptionField;

        private ServiceStartMode serviceStartModeField;

        private string usersGroupField;

        private string administratorsGroupField;

        private bool setFilePermissionsField;

        private bool disableLdsCertificateExchangeField;

        private string ldsTrustedCertificateStoreField;

        private string ldsApplicationCertificateFileField;

        public InstallationSettings()
        {
            this.generateCertificateIfNoneField = false;
            this.certificateKeyLengthField = 0;
            this.certificateLifetimeInMonthsField = 120;
            this.deleteCertificateOnUninstallField = false;
            this.configureFirewallField = false;
            this.installAsServiceField = false;
            this.serviceStartModeField = NormeTra.UaSchema.ServiceStartMode.Manual;
            this.setFilePermissionsField = false;
            this.disableLdsCertificateExchangeField = false;
        }
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool GenerateCertificateIfNone
        {
            get
            {
                return this.generateCertificateIfNoneField;
            }
            set
            {
                this.generateCertificateIfNoneField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "0")]
        public ushort CertificateKeyLength
        {
            get
            {
                return this.certificateKeyLengthField;
            }
            set
            {
                this.certificateKeyLengthField = value;
            }
        }

        /// <remarks/>
        public string CertificateHashAlgorithm
        {
            get
            {
                return this.certificateHashAlgorithmField;
            }
            set
            {
                this.certificateHashAlgorithmField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "120")]
        public ushort CertificateLifetimeInMonths
        {
            get
            {
                return this.certificateLifetimeInMonthsField;
            }
            set
            {
                this.certificateLifetimeInMonthsField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DeleteCertificateOnUninstall
        {
            get
            {
                return this.deleteCertificateOnUninstallField;
            }
            set
            {
                this.deleteCertificateOnUninstallField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ConfigureFirewall
        {
            get
            {
                return this.configureFirewallField;
            }
            set
            {
                this.configureFirewallField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool InstallAsService
        {
            get
            {
                return this.installAsServiceField;
            }
            set
            {
                this.installAsServiceField = value;
            }
        }

        /// <remarks/>
        public string ServiceName
        {
            get
            {
                return this.serviceNameField;
            }
            set
            {
                this.serviceNameField = value;
            }
        }

        /// <remarks/>
        public string ServiceDescription
        {
            get
            {
                return this.serviceDescriptionField;
            }
            set
            {
                this.serviceDescriptionField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(NormeTra.UaSchema.ServiceStartMode.Manual)]
        public ServiceStartMode ServiceStartMode
        {
            get
            {
                return this.serviceStartModeField;
            }
            set
            {
                this.serviceStartModeField = value;
            }
        }

        /// <remarks/>
        public string UsersGroup
        {
            get
            {
                return this.usersGroupField;
            }
            set
            {
                this.usersGroupField = value;
            }
        }

        /// <remarks/>
        public string AdministratorsGroup
        {
            get
            {
                return this.administratorsGroupField;
            }
            set
            {
                this.administratorsGroupField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SetFilePermissions
        {
            get
            {
                return this.setFilePermissionsField;
            }
            set
            {
                this.setFilePermissionsField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableLdsCertificateExchange
        {
            get
            {
                return this.disableLdsCertificateExchangeField;
            }
            set
            {
                this.disableLdsCertificateExchangeField = value;
            }
        }

        /// <remarks/>
        public string LdsTrustedCertificateStore
        {
            get
            {
                return this.ldsTrustedCertificateStoreField;
            }
            set
            {
                this.ldsTrustedCertificateStoreField = value;
            }
        }

        /// <remarks/>
        public string LdsApplicationCertificateFile
        {
            get
            {
                return this.ldsApplicationCertificateFileField;
            }
            set
            {
                this.ldsApplicationCertificateFileField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class CertificateStoreSettings
    {
        private uint maxRejectedCertificatesCountField;

        public CertificateStoreSettings()
        {
            this.maxRejectedCertificatesCountField = 100;
        }
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100")]
        public uint MaxRejectedCertificatesCount
        {
            get
            {
                return this.maxRejectedCertificatesCountField;
            }
            set
            {
                this.maxRejectedCertificatesCountField = value;
            }
        }
    }
}
