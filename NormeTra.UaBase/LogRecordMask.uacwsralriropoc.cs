using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region LogRecordMask Enumeration
#if (!OPCUA_EXCLUDE_LogRecordMask)
    /// <summary>
    /// The fields to include in the logging data.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [Flags]
    public enum LogRecordMask : uint
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <remarks />
        [EnumMember(Value = "EventType_1")]
        EventType = 1,

        /// <remarks />
        [EnumMember(Value = "SourceNode_2")]
        SourceNode = 2,

        /// <remarks />
        [EnumMember(Value = "SourceName_4")]
        SourceName = 4,

        /// <remarks />
        [EnumMember(Value = "TraceContext_8")]
        TraceContext = 8,

        /// <remarks />
        [EnumMember(Value = "AdditionalData_16")]
        AdditionalData = 16
    }
#endif
    #endregion
}
