using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region MessageSecurityMode Enumeration
#if (!OPCUA_EXCLUDE_MessageSecurityMode)
    /// <summary>
    /// The type of security to apply to the message.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum MessageSecurityMode
    {
        /// <remarks />
        [EnumMember(Value = "Invalid_0")]
        Invalid = 0,

        /// <remarks />
        [EnumMember(Value = "None_1")]
        None = 1,

        /// <remarks />
        [EnumMember(Value = "Sign_2")]
        Sign = 2,
        
        /// <remarks />
        [EnumMember(Value = "SignAndEncrypt_3")]
        SignAndEncrypt = 3
    }

#endif
    #endregion
}
