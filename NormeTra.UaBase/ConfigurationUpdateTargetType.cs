using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region ConfigurationUpdateTargetType Class
    #if (!OPCUA_EXCLUDE_ConfigurationUpdateTargetType)
    /// <summary>
    /// Identifies an element in a configuration and the type of update to apply to it.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ConfigurationUpdateTargetType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ConfigurationUpdateTargetType()
        {
            Initialize();
        }
        
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
        
        private void Initialize()
        {
            m_path = null;
            m_updateType = ConfigurationUpdateType.Insert;
        }
        #endregion
        
        #region Public Members
        /// <summary>
        /// The path for an element in the configuration.
        /// </summary>
        [DataMember(Name = "Path", IsRequired = false, Order = 1)]
        public string Path
        {
            get { return m_path;  }
            set { m_path = value; }
        }

        /// <summary>
        /// The type of update to apply.
        /// </summary>
        [DataMember(Name = "UpdateType", IsRequired = false, Order = 2)]
        public ConfigurationUpdateType UpdateType
        {
            get { return m_updateType;  }
            set { m_updateType = value; }
        }
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// The identifier for the message class.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ConfigurationUpdateTargetType; }
        }

        /// <summary>
        /// The identifier for the message binary encoding.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ConfigurationUpdateTargetType_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// The identifier for the message XML encoding.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ConfigurationUpdateTargetType_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the message.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteString("Path", Path, 0u);
            encoder.WriteEnumerated("UpdateType", (System.Enum)UpdateType);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            Path = decoder.ReadString("Path", 0u);
            UpdateType = (ConfigurationUpdateType)decoder.ReadEnumerated("UpdateType", typeof(ConfigurationUpdateType));
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if two objects are equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }
            
            ConfigurationUpdateTargetType value = encodeable as ConfigurationUpdateTargetType;
            
            if (value == null)
            {
                return false;
            }
            
            if (!TypeUtils.IsEqual(m_path, value.m_path)) return false;
            if (!TypeUtils.IsEqual(m_updateType, value.m_updateType)) return false;

            return true;
        }

        /// <summary>
        /// Creates a copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            ConfigurationUpdateTargetType clone = (ConfigurationUpdateTargetType)this.MemberwiseClone();
            
            clone.m_path = (string)TypeUtils.Clone(this.m_path);
            clone.m_updateType = (ConfigurationUpdateType)TypeUtils.Clone(this.m_updateType);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_path;
        private ConfigurationUpdateType m_updateType;
        #endregion
    }
    #endif
    #endregion
}
