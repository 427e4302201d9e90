using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region ConfigurationUpdateTargetTypeCollection Class
    #if (!OPCUA_EXCLUDE_ConfigurationUpdateTargetTypeCollection)
    /// <summary>
    /// A collection of ConfigurationUpdateTargetType objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfConfigurationUpdateTargetType", Namespace = Namespaces.OpcUaXsd, ItemName = "ConfigurationUpdateTargetType")]
    public class ConfigurationUpdateTargetTypeCollection : List<ConfigurationUpdateTargetType>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ConfigurationUpdateTargetTypeCollection() {}
        
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ConfigurationUpdateTargetTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ConfigurationUpdateTargetTypeCollection(IEnumerable<ConfigurationUpdateTargetType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ConfigurationUpdateTargetTypeCollection(ConfigurationUpdateTargetType[] values)
        {
            if (values != null)
            {
                return new ConfigurationUpdateTargetTypeCollection(values);
            }
            
            return new ConfigurationUpdateTargetTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ConfigurationUpdateTargetType[](ConfigurationUpdateTargetTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion
        
        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ConfigurationUpdateTargetTypeCollection clone = new ConfigurationUpdateTargetTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ConfigurationUpdateTargetType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
