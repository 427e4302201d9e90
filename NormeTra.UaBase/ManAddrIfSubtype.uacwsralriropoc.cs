using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region ManAddrIfSubtype Enumeration
#if (!OPCUA_EXCLUDE_ManAddrIfSubtype)
    /// <summary>
    /// The type of port identifier used.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum ManAddrIfSubtype
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0, 

        /// <remarks />
        [EnumMember(Value = "Unknown_1")]
        Unknown = 1, 

        /// <remarks />
        [EnumMember(Value = "PortRef_2")]
        PortRef = 2, 

        /// <remarks />
        [EnumMember(Value = "SystemPortNumber_3")]
        SystemPortNumber = 3
    }
#endif
    #endregion
}
