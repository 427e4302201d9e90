using System;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    #region LocalizedTextEncodingBits Enumeration
    /// <summary>
    /// Lists of bits used to encoded LocalizedText
    /// </summary>
    [Flags]
    internal enum LocalizedTextEncodingBits
    {
        /// <summary>
        /// Indicates that a locale id is present.
        /// </summary>
        Locale = 0x01,

        /// <summary>
        /// Indicates that the text is present.
        /// </summary>
        Text = 0x02
    }
    #endregion
}
