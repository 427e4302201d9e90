using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Describes a field in a structure or event.
    /// </summary>
    public class TypeFieldDescription : IFormattable
    {
        #region Public Properties

        /// <summary>
        /// The identifier for the variable that holds the value for the field.
        /// </summary>
        public NodeId FieldId { get; internal set; }

        /// <summary>
        /// The browse display name for the field.
        /// </summary>
        public QualifiedName BrowseName { get; internal set; }

        /// <summary>
        /// The display name for the field.
        /// </summary>
        public LocalizedText DisplayName { get; internal set; }

        /// <summary>
        /// The node class for the field variable.
        /// </summary>
        public NodeClass NodeClass { get; internal set; }

        /// <summary>
        /// The type definition for the field variable.
        /// </summary>
        public ExpandedNodeId TypeDefinitionId { get; internal set; }

        /// <summary>
        /// A description for the field.
        /// </summary>
        public LocalizedText Description { get; internal set; }

        /// <summary>
        /// The data type for the field variable.
        /// </summary>
        public NodeId DataTypeId { get; internal set; }

        /// <summary>
        /// The value rank for the field variable.
        /// </summary>
        public int ValueRank { get; internal set; }

        /// <summary>
        /// User data.
        /// </summary>
        public Object UserData { get; set; }
        #endregion

        #region Public Properties - Additional Properties

        /// <summary>
        /// The type that declared the field (this may not be the return value if a base type is what declared the target field).
        /// </summary>
        public TypeDescription DeclaringType { get; internal set; }

        /// <summary>
        /// The parent field (null if not part of a structure hierarchy).
        /// </summary>
        public TypeFieldDescription ParentField { get; internal set; }

        /// <summary>
        /// If not null contains target field that is overridden by this instance.
        /// </summary>
        public TypeFieldDescription OverriddenField { get; internal set; }

        /// <summary>
        /// A path based on the browse names for the field in the hierarchy of fields.
        /// </summary>
        public string BrowsePath { get; private set; }

        /// <summary>
        /// A path based on the display names for the field in the hierarchy of fields.
        /// </summary>
        public string DisplayPath { get; private set; }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns a set of QualifiedNames that uniquely identify the target field within the FieldSet.
        /// </summary>
        public QualifiedNameCollection GetBrowsePath()
        {
            // Returns the path root first. Fields with a null BrowseName are left out. For root A,
            // an unnamed child and this field C, the result is [A, C], and it is empty if no level
            // has a name.
            QualifiedNameCollection browsePath = new QualifiedNameCollection();

            // Walks ParentField up to the root. The chain must end in null, because a cycle never
            // terminates.
            for (TypeFieldDescription field = this; field != null; field = field.ParentField)
            {
                // skip empty QualifedNames.
                if (QualifiedName.IsNull(field.BrowseName))
                {
                    continue;
                }

                // insert field at the beginning.
                browsePath.Insert(0, field.BrowseName);
            }

            return browsePath;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Updates the paths based on the display names and browse names.
        /// </summary>
        public void UpdatePaths()
        {
            // Builds both paths from the root down to this field, for example "A/B/C". BrowsePath
            // and DisplayPath are set nowhere else, so they go stale after names or parents change
            // until this runs again.
            StringBuilder browsePath = new StringBuilder();
            StringBuilder displayPath = new StringBuilder();

            for (TypeFieldDescription field = this; field != null; field = field.ParentField)
            {
                // check separators.
                if (browsePath.Length > 0)
                {
                    // The separator is prepended before the next segment, so neither path starts
                    // or ends with '/'.
                    browsePath.Insert(0, '/');
                }

                if (displayPath.Length > 0)
                {
                    displayPath.Insert(0, '/');
                }

                // update paths.
                if (!QualifiedName.IsNull(field.BrowseName))
                {
                    browsePath.Insert(0, field.BrowseName);
                }
                else
                {
                    // Unlike GetBrowsePath, an unnamed level keeps its slot, giving
                    // "A/(unknown)/C" rather than "A/C".
                    browsePath.Insert(0, "(unknown)");
                }

                if (!LocalizedText.IsNullOrEmpty(field.DisplayName))
                {
                    displayPath.Insert(0, field.DisplayName);
                }
                else
                {
                    displayPath.Insert(0, "(unknown)");
                }
            }

            BrowsePath = browsePath.ToString();
            DisplayPath = displayPath.ToString();
        }
        #endregion

        #region IFormattable Members
        /// <summary>
        /// Converts the fieldid and browse name to a string.
        /// </summary>
        public override string ToString()
        {
            // Passes a null format, so this overload never throws FormatException.
            return ToString(null, null);
        }

        /// <summary>
        /// Converts the fieldid and browse name to a string.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only a null or empty format is accepted. formatProvider is ignored.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            // Prefers the cached paths, which stay null until UpdatePaths has run.
            if (!String.IsNullOrEmpty(DisplayPath))
            {
                return DisplayPath;
            }

            if (!String.IsNullOrEmpty(BrowsePath))
            {
                return BrowsePath;
            }

            StringBuilder buffer = new StringBuilder();

            // Without cached paths, builds one on the fly. Each level uses DisplayName, else
            // BrowseName, else FieldId.
            for (TypeFieldDescription field = this; field != null; field = field.ParentField)
            {
                // check separators.
                if (buffer.Length > 0)
                {
                    buffer.Insert(0, '/');
                }

                // update paths.
                if (!LocalizedText.IsNullOrEmpty(field.DisplayName))
                {
                    buffer.Insert(0, field.DisplayName);
                }
                else if (!QualifiedName.IsNull(field.BrowseName))
                {
                    buffer.Insert(0, field.BrowseName);
                }
                else
                {
                    buffer.Insert(0, field.FieldId);
                }
            }

            return buffer.ToString();
        }
        #endregion
    }
    /// <summary>
    /// Holds a user identity. Per the property comments, UserName and Password serve the Username
    /// type, Certificate serves X509, and the Xml token pair serves an issued token.
    /// </summary>
    public class UserIdentity
    {
        #region Public Constructors

        /// <summary>
        /// Sets the values of the properties of the class.
        /// </summary>
        public UserIdentity()
        {
            // New instances are anonymous. Setting only UserName or Certificate does not change
            // IdentityType.
            IdentityType = UserIdentityType.Anonymous;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The type of UserIdentity.
        /// </summary>
        public UserIdentityType IdentityType { get; set; }

        /// <summary>
        /// The UserName for an Username UserIdentity.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The Password for an Username UserIdentity.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The Certificate instance for an X509 PKI authentication.
        /// </summary>
        public ICertificate Certificate { get; set; }

        /// <summary>
        /// The Type of Issued User (i.e. Kerberos Token, JWT)
        /// </summary>
        public string XmlTokenType { get; set; }

        /// <summary>
        /// Contains the XML of the token.
        /// </summary>
        public string XmlToken { get; set; }
        #endregion
    }
}
