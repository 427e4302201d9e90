#region UserIdentityType Class

namespace NormeTra.UaClient
{
    /// <summary>
    /// Specifies the type of user credentials provided by the client.
    /// </summary>
    public enum UserIdentityType
    {
        /// <summary>
        /// An anonymous (not authenticated) user.
        /// </summary>
        Anonymous,

        /// <summary>
        /// A user credentialed by name/password.
        /// </summary>
        UserName,

        /// <summary>
        /// A user crecentialed by certificate
        /// </summary>
        Certificate,

        /// <summary>
        /// A user credentialed by Kerberos ticket
        /// </summary>
        [System.Obsolete]
        Kerberos,

        /// <summary>
        /// A user credentialed by WS-Security token.
        /// </summary>
        XmlToken
    }

    #endregion
}
