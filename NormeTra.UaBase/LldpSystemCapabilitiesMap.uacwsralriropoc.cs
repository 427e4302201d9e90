using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region LldpSystemCapabilitiesMap Enumeration
#if (!OPCUA_EXCLUDE_LldpSystemCapabilitiesMap)
    /// <summary>
    /// Identifies the local system capabilities.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [Flags]
    public enum LldpSystemCapabilitiesMap : uint
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <remarks />
        [EnumMember(Value = "Other_1")]
        Other = 1,

        /// <remarks />
        [EnumMember(Value = "Repeater_2")]
        Repeater = 2,

        /// <remarks />
        [EnumMember(Value = "Bridge_4")]
        Bridge = 4,

        /// <remarks />
        [EnumMember(Value = "WlanAccessPoint_8")]
        WlanAccessPoint = 8,

        /// <remarks />
        [EnumMember(Value = "Router_16")]
        Router = 16,

        /// <remarks />
        [EnumMember(Value = "Telephone_32")]
        Telephone = 32,

        /// <remarks />
        [EnumMember(Value = "DocsisCableDevice_64")]
        DocsisCableDevice = 64,

        /// <remarks />
        [EnumMember(Value = "StationOnly_128")]
        StationOnly = 128,

        /// <remarks />
        [EnumMember(Value = "CvlanComponent_256")]
        CvlanComponent = 256,

        /// <remarks />
        [EnumMember(Value = "SvlanComponent_512")]
        SvlanComponent = 512,

        /// <remarks />
        [EnumMember(Value = "TwoPortMacRelay_1024")]
        TwoPortMacRelay = 1024
    }
#endif
    #endregion
}
