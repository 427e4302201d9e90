using System;
using System.Text;
using System.Linq.Expressions;
using System.Collections.Generic;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Describes an OPC UA type.
    /// </summary>
    public class TypeDescription : IFormattable
    {
        #region Public Properties
        /// <summary>
        /// An identifier for the type.
        /// </summary>
        public NodeId TypeId { get; internal set; }

        /// <summary>  
        /// The unqualified browse name for the type.
        /// </summary>
        public QualifiedName BrowseName { get; internal set; }

        /// <summary>
        /// A localized text description for the type.
        /// </summary>
        public LocalizedText DisplayName { get; internal set; }
        
        /// <summary>
        /// The node class for the type.
        /// </summary>
        public NodeClass NodeClass { get; internal set; }

        /// <summary>
        /// A NodeId for the parent type.
        /// </summary>
        public NodeId BaseTypeId { get; internal set; }

        /// <summary>
        /// The description provided for node in the server.
        /// </summary>
        public LocalizedText Description { get; internal set; }

        /// <summary>
        /// The collection of fields.
        /// </summary>
        public List<TypeFieldDescription> Fields { get; internal set; }

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        public object UserData { get; set; }
        
        /// <summary>
        /// The description of the base type.
        /// </summary>
        public TypeDescription BaseType { get; internal set; }
        #endregion

        #region IFormattable Members

        /// <summary>
        /// Formats the value of the current instance using the default format.
        /// </summary>
        /// <returns>
        /// The value of the current instance in the specified format.
        /// </returns>
        public override string ToString()
        {
            // Equivalent to formatting with a null format and provider.
            return ToString(null, null);
        }

        /// <summary>
        /// Formats the value of the current instance using the specified format.
        /// </summary>
        /// <param name="format">The <see cref="IFormatProvider"/> to use to format the value. -or- A null reference (Nothing in Visual Basic) to obtain the numeric format information from the current locale setting of the operating system.</param>
        /// <param name="formatProvider">The provider.</param>
        /// <returns>
        /// The value of the current instance in the specified format.
        /// </returns>
        /// <exception cref="FormatException">
        /// The <paramref name="format"/> is an unsupported value.
        /// </exception>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null or empty format is accepted; any other value throws. The formatProvider
            // is ignored.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            StringBuilder buffer = new StringBuilder();

            // The first available name is used: DisplayName, then BrowseName, then TypeId. A type
            // with neither a display name nor a browse name prints as its TypeId.
            if (!LocalizedText.IsNullOrEmpty(DisplayName))
            {
                buffer.Append(DisplayName);
            }

            else if (!QualifiedName.IsNull(BrowseName))
            {
                buffer.Append(BrowseName);
            }

            else
            {
                buffer.Append(TypeId);
            }

            return buffer.ToString();
        }
        #endregion
    }
}
