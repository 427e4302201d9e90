// The OPC UA enumerations only the client (NormeTra.UaClient) uses (values from the OPC UA specification, Parts 4, 5 and 14).
using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The operators of a content filter element.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum FilterOperator
    {
        /// <summary>
        /// The numbers are the encoded values and the EnumMember strings the XML form Name_Value,
        /// so neither may change.
        /// </summary>
        [EnumMember(Value = "Equals_0")] Equals = 0,
        [EnumMember(Value = "IsNull_1")] IsNull = 1,
        [EnumMember(Value = "GreaterThan_2")] GreaterThan = 2,
        [EnumMember(Value = "LessThan_3")] LessThan = 3,
        [EnumMember(Value = "GreaterThanOrEqual_4")] GreaterThanOrEqual = 4,
        [EnumMember(Value = "LessThanOrEqual_5")] LessThanOrEqual = 5,
        [EnumMember(Value = "Like_6")] Like = 6,
        [EnumMember(Value = "Not_7")] Not = 7,
        [EnumMember(Value = "Between_8")] Between = 8,
        [EnumMember(Value = "InList_9")] InList = 9,
        [EnumMember(Value = "And_10")] And = 10,
        [EnumMember(Value = "Or_11")] Or = 11,
        [EnumMember(Value = "Cast_12")] Cast = 12,
        [EnumMember(Value = "InView_13")] InView = 13,
        [EnumMember(Value = "OfType_14")] OfType = 14,
        [EnumMember(Value = "RelatedTo_15")] RelatedTo = 15,
        [EnumMember(Value = "BitwiseAnd_16")] BitwiseAnd = 16,
        [EnumMember(Value = "BitwiseOr_17")] BitwiseOr = 17
    }

    /// <summary>
    /// The changes that trigger a data change notification.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum DataChangeTrigger
    {
        [EnumMember(Value = "Status_0")] Status = 0,
        [EnumMember(Value = "StatusValue_1")] StatusValue = 1,
        [EnumMember(Value = "StatusValueTimestamp_2")] StatusValueTimestamp = 2
    }

    /// <summary>
    /// The kinds of deadband of a data change filter.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum DeadbandType
    {
        [EnumMember(Value = "None_0")] None = 0,
        [EnumMember(Value = "Absolute_1")] Absolute = 1,
        [EnumMember(Value = "Percent_2")] Percent = 2
    }

    /// <summary>
    /// The kinds of update of a historical value.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum HistoryUpdateType
    {
        /// <summary>
        /// The values start at 1, so default(HistoryUpdateType) is 0 and names no member.
        /// </summary>
        [EnumMember(Value = "Insert_1")] Insert = 1,
        [EnumMember(Value = "Replace_2")] Replace = 2,
        [EnumMember(Value = "Update_3")] Update = 3,
        [EnumMember(Value = "Delete_4")] Delete = 4
    }

    /// <summary>
    /// The states of a PubSub component.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum PubSubState
    {
        [EnumMember(Value = "Disabled_0")] Disabled = 0,
        [EnumMember(Value = "Paused_1")] Paused = 1,
        [EnumMember(Value = "Operational_2")] Operational = 2,
        [EnumMember(Value = "Error_3")] Error = 3,
        [EnumMember(Value = "PreOperational_4")] PreOperational = 4
    }

    /// <summary>
    /// The modes in which a file object is opened (the OpenFileMode mask).
    /// </summary>
    [Flags]
    public enum FileAccessModes
    {
        /// <summary>
        /// Same bits as OpenFileMode, plus None for no mode.
        /// </summary>
        None = 0,
        Read = 1,
        Write = 2,
        EraseExisting = 4,
        Append = 8
    }

    /// <summary>
    /// The fields to return in a reference description.
    /// </summary>
    [Flags]
    public enum BrowseResultMask
    {
        None = 0,
        ReferenceTypeId = 1,
        IsForward = 2,
        NodeClass = 4,
        BrowseName = 8,
        DisplayName = 16,
        TypeDefinition = 32,
        /// <summary>
        /// All = 63 is bits 1 through 32; ReferenceTypeInfo = 3 is ReferenceTypeId | IsForward;
        /// TargetInfo = 60 is 4 + 8 + 16 + 32.
        /// </summary>
        All = 63,
        ReferenceTypeInfo = 3,
        TargetInfo = 60
    }

    /// <summary>
    /// The modes of the Open method of a file object.
    /// </summary>
    [Flags]
    public enum OpenFileMode
    {
        /// <summary>
        /// No zero member; the bits equal FileAccessModes, so a cast between the two keeps the
        /// mode.
        /// </summary>
        Read = 1,
        Write = 2,
        EraseExisting = 4,
        Append = 8
    }

    /// <summary>
    /// The node classes as bits of a node class mask.
    /// </summary>
    [Flags]
    public enum NodeClasses
    {
        /// <summary>
        /// As a browse node class mask, 0 selects every node class.
        /// </summary>
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        ReferenceType = 32,
        DataType = 64,
        View = 128
    }

    /// <summary>
    /// The ids of the node attributes.
    /// </summary>
    public enum AttributeIds : uint
    {
        NodeId = 1,
        NodeClass = 2,
        BrowseName = 3,
        DisplayName = 4,
        Description = 5,
        WriteMask = 6,
        UserWriteMask = 7,
        IsAbstract = 8,
        Symmetric = 9,
        InverseName = 10,
        ContainsNoLoops = 11,
        EventNotifier = 12,
        Value = 13,
        DataType = 14,
        ValueRank = 15,
        ArrayDimensions = 16,
        AccessLevel = 17,
        UserAccessLevel = 18,
        MinimumSamplingInterval = 19,
        Historizing = 20,
        Executable = 21,
        UserExecutable = 22,
        DataTypeDefinition = 23,
        RolePermissions = 24,
        UserRolePermissions = 25,
        AccessRestrictions = 26,
        AccessLevelEx = 27
    }

    /// <summary>
    /// The diagnostics a client asks the server to return (the returnDiagnostics bits of the request header).
    /// </summary>
    [Flags]
    public enum DiagnosticsMasks
    {
        None = 0,
        ServiceSymbolicId = 1,
        ServiceLocalizedText = 2,
        ServiceAdditionalInfo = 4,
        ServiceInnerStatusCode = 8,
        ServiceInnerDiagnostics = 16,
        /// <summary>
        /// ServiceSymbolicIdAndText = 1 | 2, ServiceNoInnerStatus = 1 | 2 | 4, ServiceAll = bits 1
        /// through 16.
        /// </summary>
        ServiceSymbolicIdAndText = 3,
        ServiceNoInnerStatus = 7,
        ServiceAll = 31,
        /// <summary>
        /// The operation bits are the service bits shifted left by 5: 32 = 1 &lt;&lt; 5,
        /// OperationAll 992 = 31 &lt;&lt; 5.
        /// </summary>
        OperationSymbolicId = 32,
        OperationLocalizedText = 64,
        OperationAdditionalInfo = 128,
        OperationInnerStatusCode = 256,
        OperationInnerDiagnostics = 512,
        OperationSymbolicIdAndText = 96,
        OperationNoInnerStatus = 224,
        OperationAll = 992,
        /// <summary>
        /// Each combined mask ORs a service and an operation mask: 33 = 1 | 32, 99 = 3 | 96, 231 =
        /// 7 | 224, 1023 = 31 | 992.
        /// </summary>
        SymbolicId = 33,
        SymbolicIdAndText = 99,
        NoInnerStatus = 231,
        All = 1023
    }
}
