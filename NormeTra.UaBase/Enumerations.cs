// The OPC UA enumerations the SDK files use (values from the OPC UA specification, Parts 4 and 5).
using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region NodeClass Enumeration
    /// <summary>
    /// A mask specifying the class of the node.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum NodeClass
    {
        /// <remarks />
        [EnumMember(Value = "Unspecified_0")]
        Unspecified = 0,

        /// <remarks />
        [EnumMember(Value = "Object_1")]
        Object = 1,

        /// <remarks />
        [EnumMember(Value = "Variable_2")]
        Variable = 2,

        /// <remarks />
        [EnumMember(Value = "Method_4")]
        Method = 4,

        /// <remarks />
        [EnumMember(Value = "ObjectType_8")]
        ObjectType = 8,

        /// <remarks />
        [EnumMember(Value = "VariableType_16")]
        VariableType = 16,

        /// <remarks />
        [EnumMember(Value = "ReferenceType_32")]
        ReferenceType = 32,

        /// <remarks />
        [EnumMember(Value = "DataType_64")]
        DataType = 64,

        /// <remarks />
        [EnumMember(Value = "View_128")]
        View = 128
    }
    #endregion

    #region TimestampsToReturn Enumeration
    /// <summary>
    /// The timestamps to return with the value.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum TimestampsToReturn
    {
        /// <remarks />
        [EnumMember(Value = "Source_0")]
        Source = 0,

        /// <remarks />
        [EnumMember(Value = "Server_1")]
        Server = 1,

        /// <remarks />
        [EnumMember(Value = "Both_2")]
        Both = 2,

        /// <remarks />
        [EnumMember(Value = "Neither_3")]
        Neither = 3,

        /// <remarks />
        [EnumMember(Value = "Invalid_4")]
        Invalid = 4
    }
    #endregion

    #region MonitoringMode Enumeration
    /// <summary>
    /// The monitoring mode of a monitored item.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum MonitoringMode
    {
        /// <remarks />
        [EnumMember(Value = "Disabled_0")]
        Disabled = 0,

        /// <remarks />
        [EnumMember(Value = "Sampling_1")]
        Sampling = 1,

        /// <remarks />
        [EnumMember(Value = "Reporting_2")]
        Reporting = 2
    }
    #endregion

    #region ServerState Enumeration
    /// <summary>
    /// The current state of the server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ServerState
    {
        /// <remarks />
        [EnumMember(Value = "Running_0")]
        Running = 0,

        /// <remarks />
        [EnumMember(Value = "Failed_1")]
        Failed = 1,

        /// <remarks />
        [EnumMember(Value = "NoConfiguration_2")]
        NoConfiguration = 2,

        /// <remarks />
        [EnumMember(Value = "Suspended_3")]
        Suspended = 3,

        /// <remarks />
        [EnumMember(Value = "Shutdown_4")]
        Shutdown = 4,

        /// <remarks />
        [EnumMember(Value = "Test_5")]
        Test = 5,

        /// <remarks />
        [EnumMember(Value = "CommunicationFault_6")]
        CommunicationFault = 6,

        /// <remarks />
        [EnumMember(Value = "Unknown_7")]
        Unknown = 7
    }
    #endregion

    #region RedundancySupport Enumeration
    /// <summary>
    /// The type of redundancy a server supports.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum RedundancySupport
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <remarks />
        [EnumMember(Value = "Cold_1")]
        Cold = 1,

        /// <remarks />
        [EnumMember(Value = "Warm_2")]
        Warm = 2,

        /// <remarks />
        [EnumMember(Value = "Hot_3")]
        Hot = 3,

        /// <remarks />
        [EnumMember(Value = "Transparent_4")]
        Transparent = 4,

        /// <remarks />
        [EnumMember(Value = "HotAndMirrored_5")]
        HotAndMirrored = 5
    }
    #endregion

    #region RedundantServerMode Enumeration
    /// <summary>
    /// The mode of a redundant server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum RedundantServerMode
    {
        /// <remarks />
        [EnumMember(Value = "PrimaryWithBackup_0")]
        PrimaryWithBackup = 0,

        /// <remarks />
        [EnumMember(Value = "PrimaryOnly_1")]
        PrimaryOnly = 1,

        /// <remarks />
        [EnumMember(Value = "BackupReady_2")]
        BackupReady = 2,

        /// <remarks />
        [EnumMember(Value = "BackupNotReady_3")]
        BackupNotReady = 3
    }
    #endregion

    #region SecurityTokenRequestType Enumeration
    /// <summary>
    /// Whether a security token is issued or renewed.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum SecurityTokenRequestType
    {
        /// <remarks />
        [EnumMember(Value = "Issue_0")]
        Issue = 0,

        /// <remarks />
        [EnumMember(Value = "Renew_1")]
        Renew = 1
    }
    #endregion

    #region UserTokenType Enumeration
    /// <summary>
    /// The type of a user identity token.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum UserTokenType
    {
        /// <remarks />
        [EnumMember(Value = "Anonymous_0")]
        Anonymous = 0,

        /// <remarks />
        [EnumMember(Value = "UserName_1")]
        UserName = 1,

        /// <remarks />
        [EnumMember(Value = "Certificate_2")]
        Certificate = 2,

        /// <remarks />
        [EnumMember(Value = "IssuedToken_3")]
        IssuedToken = 3
    }
    #endregion

    #region SortOrderType Enumeration
    /// <summary>
    /// The order of a sort.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum SortOrderType
    {
        /// <remarks />
        [EnumMember(Value = "Ascending_0")]
        Ascending = 0,

        /// <remarks />
        [EnumMember(Value = "Descending_1")]
        Descending = 1
    }
    #endregion

    #region PortIdSubtype Enumeration
    /// <summary>
    /// The subtype of an LLDP port id.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum PortIdSubtype
    {
        /// <remarks />
        [EnumMember(Value = "Unknown_0")]
        Unknown = 0,

        /// <remarks />
        [EnumMember(Value = "InterfaceAlias_1")]
        InterfaceAlias = 1,

        /// <remarks />
        [EnumMember(Value = "PortComponent_2")]
        PortComponent = 2,

        /// <remarks />
        [EnumMember(Value = "MacAddress_3")]
        MacAddress = 3,

        /// <remarks />
        [EnumMember(Value = "NetworkAddress_4")]
        NetworkAddress = 4,

        /// <remarks />
        [EnumMember(Value = "InterfaceName_5")]
        InterfaceName = 5,

        /// <remarks />
        [EnumMember(Value = "AgentCircuitId_6")]
        AgentCircuitId = 6,

        /// <remarks />
        [EnumMember(Value = "Local_7")]
        Local = 7
    }
    #endregion

    #region PerformUpdateType Enumeration
    /// <summary>
    /// The type of a history update.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum PerformUpdateType
    {
        /// <remarks />
        [EnumMember(Value = "Insert_1")]
        Insert = 1,

        /// <remarks />
        [EnumMember(Value = "Replace_2")]
        Replace = 2,

        /// <remarks />
        [EnumMember(Value = "Update_3")]
        Update = 3,

        /// <remarks />
        [EnumMember(Value = "Remove_4")]
        Remove = 4
    }
    #endregion

    #region NodeAttributesMask Enumeration
    /// <summary>
    /// The bits used to specify default attributes for a new node.
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum NodeAttributesMask
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <remarks />
        [EnumMember(Value = "AccessLevel_1")]
        AccessLevel = 1,

        /// <remarks />
        [EnumMember(Value = "ArrayDimensions_2")]
        ArrayDimensions = 2,

        /// <remarks />
        [EnumMember(Value = "BrowseName_4")]
        BrowseName = 4,

        /// <remarks />
        [EnumMember(Value = "ContainsNoLoops_8")]
        ContainsNoLoops = 8,

        /// <remarks />
        [EnumMember(Value = "DataType_16")]
        DataType = 16,

        /// <remarks />
        [EnumMember(Value = "Description_32")]
        Description = 32,

        /// <remarks />
        [EnumMember(Value = "DisplayName_64")]
        DisplayName = 64,

        /// <remarks />
        [EnumMember(Value = "EventNotifier_128")]
        EventNotifier = 128,

        /// <remarks />
        [EnumMember(Value = "Executable_256")]
        Executable = 256,

        /// <remarks />
        [EnumMember(Value = "Historizing_512")]
        Historizing = 512,

        /// <remarks />
        [EnumMember(Value = "InverseName_1024")]
        InverseName = 1024,

        /// <remarks />
        [EnumMember(Value = "IsAbstract_2048")]
        IsAbstract = 2048,

        /// <remarks />
        [EnumMember(Value = "MinimumSamplingInterval_4096")]
        MinimumSamplingInterval = 4096,

        /// <remarks />
        [EnumMember(Value = "NodeClass_8192")]
        NodeClass = 8192,

        /// <remarks />
        [EnumMember(Value = "NodeId_16384")]
        NodeId = 16384,

        /// <remarks />
        [EnumMember(Value = "Symmetric_32768")]
        Symmetric = 32768,

        /// <remarks />
        [EnumMember(Value = "UserAccessLevel_65536")]
        UserAccessLevel = 65536,

        /// <remarks />
        [EnumMember(Value = "UserExecutable_131072")]
        UserExecutable = 131072,

        /// <remarks />
        [EnumMember(Value = "UserWriteMask_262144")]
        UserWriteMask = 262144,

        /// <remarks />
        [EnumMember(Value = "ValueRank_524288")]
        ValueRank = 524288,

        /// <remarks />
        [EnumMember(Value = "WriteMask_1048576")]
        WriteMask = 1048576,

        /// <remarks />
        [EnumMember(Value = "Value_2097152")]
        Value = 2097152,

        /// <remarks />
        [EnumMember(Value = "DataTypeDefinition_4194304")]
        DataTypeDefinition = 4194304,

        /// <remarks />
        [EnumMember(Value = "RolePermissions_8388608")]
        RolePermissions = 8388608,

        /// <remarks />
        [EnumMember(Value = "AccessRestrictions_16777216")]
        AccessRestrictions = 16777216,

        /// <remarks />
        [EnumMember(Value = "All_33554431")]
        All = 33554431,

        /// <remarks />
        [EnumMember(Value = "BaseNode_26501220")]
        BaseNode = 26501220,

        /// <remarks />
        [EnumMember(Value = "Object_26501348")]
        Object = 26501348,

        /// <remarks />
        [EnumMember(Value = "ObjectType_26503268")]
        ObjectType = 26503268,

        /// <remarks />
        [EnumMember(Value = "Variable_26571383")]
        Variable = 26571383,

        /// <remarks />
        [EnumMember(Value = "VariableType_28600438")]
        VariableType = 28600438,

        /// <remarks />
        [EnumMember(Value = "Method_26632548")]
        Method = 26632548,

        /// <remarks />
        [EnumMember(Value = "ReferenceType_26537060")]
        ReferenceType = 26537060,

        /// <remarks />
        [EnumMember(Value = "View_26501356")]
        View = 26501356
    }
    #endregion

    #region ModelChangeStructureVerbMask Enumeration
    /// <summary>
    /// The kind of a model change.
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ModelChangeStructureVerbMask
    {
        /// <remarks />
        [EnumMember(Value = "NodeAdded_1")]
        NodeAdded = 1,

        /// <remarks />
        [EnumMember(Value = "NodeDeleted_2")]
        NodeDeleted = 2,

        /// <remarks />
        [EnumMember(Value = "ReferenceAdded_4")]
        ReferenceAdded = 4,

        /// <remarks />
        [EnumMember(Value = "ReferenceDeleted_8")]
        ReferenceDeleted = 8,

        /// <remarks />
        [EnumMember(Value = "DataTypeChanged_16")]
        DataTypeChanged = 16
    }
    #endregion

    #region TrustListMasks Enumeration
    /// <summary>
    /// The parts of a trust list.
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum TrustListMasks
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <remarks />
        [EnumMember(Value = "TrustedCertificates_1")]
        TrustedCertificates = 1,

        /// <remarks />
        [EnumMember(Value = "TrustedCrls_2")]
        TrustedCrls = 2,

        /// <remarks />
        [EnumMember(Value = "IssuerCertificates_4")]
        IssuerCertificates = 4,

        /// <remarks />
        [EnumMember(Value = "IssuerCrls_8")]
        IssuerCrls = 8,

        /// <remarks />
        [EnumMember(Value = "All_15")]
        All = 15
    }
    #endregion

    #region PermissionType Enumeration
    /// <summary>
    /// The access a user has to a node, as NodeAccessInfoUtils reads it from its short names (AR, R, W, HR, ...).
    /// </summary>
    [Flags]
    public enum PermissionType : uint
    {
        /// <remarks />
        None = 0,

        /// <remarks />
        AttrReadable = 1,

        /// <remarks />
        Readable = 2,

        /// <remarks />
        Writable = 4,

        /// <remarks />
        EventReadable = 8,

        /// <remarks />
        AttrWritable = 16,

        /// <remarks />
        HistoryReadable = 32,

        /// <remarks />
        HistoryInsert = 64,

        /// <remarks />
        HistoryModify = 128,

        /// <remarks />
        HistoryDelete = 256,

        /// <remarks />
        Observation = 512,

        /// <remarks />
        Operation = 1024,

        /// <remarks />
        AllPermissions = 2047
    }
    #endregion

    #region PermissionTypeDataType Enumeration
    /// <summary>
    /// The permissions granted to a role (OPC UA PermissionType).
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum PermissionTypeDataType : uint
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <remarks />
        [EnumMember(Value = "Browse_1")]
        Browse = 1,

        /// <remarks />
        [EnumMember(Value = "ReadRolePermissions_2")]
        ReadRolePermissions = 2,

        /// <remarks />
        [EnumMember(Value = "WriteAttribute_4")]
        WriteAttribute = 4,

        /// <remarks />
        [EnumMember(Value = "WriteRolePermissions_8")]
        WriteRolePermissions = 8,

        /// <remarks />
        [EnumMember(Value = "WriteHistorizing_16")]
        WriteHistorizing = 16,

        /// <remarks />
        [EnumMember(Value = "Read_32")]
        Read = 32,

        /// <remarks />
        [EnumMember(Value = "Write_64")]
        Write = 64,

        /// <remarks />
        [EnumMember(Value = "ReadHistory_128")]
        ReadHistory = 128,

        /// <remarks />
        [EnumMember(Value = "InsertHistory_256")]
        InsertHistory = 256,

        /// <remarks />
        [EnumMember(Value = "ModifyHistory_512")]
        ModifyHistory = 512,

        /// <remarks />
        [EnumMember(Value = "DeleteHistory_1024")]
        DeleteHistory = 1024,

        /// <remarks />
        [EnumMember(Value = "ReceiveEvents_2048")]
        ReceiveEvents = 2048,

        /// <remarks />
        [EnumMember(Value = "Call_4096")]
        Call = 4096,

        /// <remarks />
        [EnumMember(Value = "AddReference_8192")]
        AddReference = 8192,

        /// <remarks />
        [EnumMember(Value = "RemoveReference_16384")]
        RemoveReference = 16384,

        /// <remarks />
        [EnumMember(Value = "DeleteNode_32768")]
        DeleteNode = 32768,

        /// <remarks />
        [EnumMember(Value = "AddNode_65536")]
        AddNode = 65536
    }
    #endregion

    #region ConfigurationUpdateType Enumeration
    /// <summary>
    /// The type of a configuration update.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ConfigurationUpdateType
    {
        /// <remarks />
        [EnumMember(Value = "Insert_1")]
        Insert = 1,

        /// <remarks />
        [EnumMember(Value = "Replace_2")]
        Replace = 2,

        /// <remarks />
        [EnumMember(Value = "InsertOrReplace_3")]
        InsertOrReplace = 3,

        /// <remarks />
        [EnumMember(Value = "Delete_4")]
        Delete = 4
    }
    #endregion

    #region NodeIdType Enumeration
    /// <summary>
    /// The encoding of a NodeId.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum NodeIdType
    {
        /// <remarks />
        [EnumMember(Value = "TwoByte_0")]
        TwoByte = 0,

        /// <remarks />
        [EnumMember(Value = "FourByte_1")]
        FourByte = 1,

        /// <remarks />
        [EnumMember(Value = "Numeric_2")]
        Numeric = 2,

        /// <remarks />
        [EnumMember(Value = "String_3")]
        String = 3,

        /// <remarks />
        [EnumMember(Value = "Guid_4")]
        Guid = 4,

        /// <remarks />
        [EnumMember(Value = "ByteString_5")]
        ByteString = 5
    }
    #endregion

    #region ApplicationType Enumeration
    /// <summary>
    /// The type of an application.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ApplicationType
    {
        /// <remarks />
        [EnumMember(Value = "Server_0")]
        Server = 0,

        /// <remarks />
        [EnumMember(Value = "Client_1")]
        Client = 1,

        /// <remarks />
        [EnumMember(Value = "ClientAndServer_2")]
        ClientAndServer = 2,

        /// <remarks />
        [EnumMember(Value = "DiscoveryServer_3")]
        DiscoveryServer = 3
    }
    #endregion

    #region BrowseDirection Enumeration
    /// <summary>
    /// The directions of the references to return.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum BrowseDirection
    {
        /// <remarks />
        [EnumMember(Value = "Forward_0")]
        Forward = 0,

        /// <remarks />
        [EnumMember(Value = "Inverse_1")]
        Inverse = 1,

        /// <remarks />
        [EnumMember(Value = "Both_2")]
        Both = 2,

        /// <remarks />
        [EnumMember(Value = "Invalid_3")]
        Invalid = 3
    }
    #endregion

}
