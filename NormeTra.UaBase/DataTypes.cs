/*
 * Defines data types that each keep their values in private fields behind properties and move them
 * through an IEncoder or IDecoder, plus List-based wrappers for several of them and one flags
 * enumeration. In every data class the constructor and an OnDeserializing callback both run a
 * private Initialize that sets defaults. Encode (EncodeCore in DataSetMetaDataType) pushes the
 * OpcUaXsd namespace, writes each field by name in declared order and pops the namespace, and
 * Decode reads the same names in the same order back through the property setters. IsEqual checks
 * identity, then type, then compares each field with TypeUtils.IsEqual, and Clone starts from
 * MemberwiseClone and reassigns each field from TypeUtils.Clone. Derived types run the base step
 * first in each of these, and properties holding collections or nested objects replace a null
 * assignment with a new empty instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region ComplexNumberType Class
    /// <summary>
    /// A complex number with Float parts.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ComplexNumberType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ComplexNumberType()
        {
            // Defaults live in the private Initialize rather than in field initializers, so the
            // constructor and the deserialization callback share one definition of the starting
            // state; a new instance is 0 + 0i.
            Initialize();
        }

        /// <summary>
        /// DataContractSerializer builds the object without running a constructor, so this
        /// OnDeserializing callback is what sets the defaults before members are read; because
        /// every DataMember has IsRequired = false, a member missing from the input keeps the value
        /// Initialize set here.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Shared by the constructor and the callback above; the (float)0 casts only spell out the
        /// zero that the field type already implies.
        /// </summary>
        private void Initialize()
        {
            m_real = (float)0;
            m_imaginary = (float)0;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Order fixes the member's position in DataContract XML: Real is first and Imaginary
        /// second, the same sequence Encode and Decode use.
        /// </summary>
        [DataMember(Name = "Real", IsRequired = false, Order = 1)]
        public float Real
        {
            get { return m_real;  }
            set { m_real = value; }
        }

        [DataMember(Name = "Imaginary", IsRequired = false, Order = 2)]
        public float Imaginary
        {
            get { return m_imaginary;  }
            set { m_imaginary = value; }
        }

        #endregion

        #region IEncodeable Members
        /// <summary>
        /// TypeId and the two encoding ids are looked up from the DataTypeIds and ObjectIds tables;
        /// they are virtual so a derived type can report its own ids, the way
        /// MdnsDiscoveryConfiguration overrides those of DiscoveryConfiguration.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.ComplexNumberType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ComplexNumberType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ComplexNumberType_Encoding_DefaultXml;

        /// <summary>
        /// Writes Real and then Imaginary as floats inside one Push/Pop pair; Decode must read the
        /// same names in the same order, so a new field has to be added to both methods at the same
        /// position, and the Pop must stay paired with the Push so the caller's namespace is back
        /// in place afterwards.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteFloat("Real", Real);
            encoder.WriteFloat("Imaginary", Imaginary);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Assigns through the public setters rather than the fields; for two floats that makes no
        /// difference, but in classes whose setters guard against null the same pattern is what
        /// turns a null result from the decoder into an empty collection.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Real = decoder.ReadFloat("Real");
            Imaginary = decoder.ReadFloat("Imaginary");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Returns true at once for the same reference, false when the argument is null or not a
        /// ComplexNumberType (the as-cast also lets derived types through), and otherwise compares
        /// Real and then Imaginary, stopping at the first difference: 1.5 + 2i against 1.5 + 3i
        /// passes the real check and fails on the imaginary one.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ComplexNumberType value = encodeable as ComplexNumberType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_real, value.m_real)) return false;
            if (!TypeUtils.IsEqual(m_imaginary, value.m_imaginary)) return false;

            return true;
        }

        /// <summary>
        /// MemberwiseClone has already copied both floats, so the reassignments keep the pattern of
        /// the other classes; the (float) casts unbox the object that TypeUtils.Clone returns and
        /// would throw InvalidCastException if it came back as any other boxed type.
        /// </summary>
        public virtual object Clone()
        {
            ComplexNumberType clone = (ComplexNumberType)this.MemberwiseClone();

            clone.m_real = (float)TypeUtils.Clone(this.m_real);
            clone.m_imaginary = (float)TypeUtils.Clone(this.m_imaginary);

            return clone;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Read directly on the other instance by IsEqual and Clone, which private access inside
        /// the same class allows.
        /// </summary>
        private float m_real;
        private float m_imaginary;
        #endregion
    }
    #endregion

    #region DoubleComplexNumberType Class
    /// <summary>
    /// A complex number with Double parts.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DoubleComplexNumberType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public DoubleComplexNumberType()
        {
            // Same layout as ComplexNumberType but with double parts; Initialize zeroes both, so a
            // new value is 0 + 0i.
            Initialize();
        }

        /// <summary>
        /// Runs before DataContract deserialization fills the members, since that path skips the
        /// constructor and would otherwise leave only the CLR zero values.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_real = (double)0;
            m_imaginary = (double)0;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Real", IsRequired = false, Order = 1)]
        public double Real
        {
            get { return m_real;  }
            set { m_real = value; }
        }

        [DataMember(Name = "Imaginary", IsRequired = false, Order = 2)]
        public double Imaginary
        {
            get { return m_imaginary;  }
            set { m_imaginary = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.DoubleComplexNumberType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.DoubleComplexNumberType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.DoubleComplexNumberType_Encoding_DefaultXml;

        /// <summary>
        /// Uses WriteDouble where ComplexNumberType uses WriteFloat under the same field names; the
        /// two types also report different type and encoding ids, which is what tells them apart.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteDouble("Real", Real);
            encoder.WriteDouble("Imaginary", Imaginary);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Real = decoder.ReadDouble("Real");
            Imaginary = decoder.ReadDouble("Imaginary");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Compares the same way as ComplexNumberType.IsEqual; passing a ComplexNumberType fails
        /// the as-cast and gives false even when the numbers are the same.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            DoubleComplexNumberType value = encodeable as DoubleComplexNumberType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_real, value.m_real)) return false;
            if (!TypeUtils.IsEqual(m_imaginary, value.m_imaginary)) return false;

            return true;
        }

        /// <summary>
        /// Both parts are value types that MemberwiseClone already duplicates; the reassignments
        /// mirror the classes that hold reference fields.
        /// </summary>
        public virtual object Clone()
        {
            DoubleComplexNumberType clone = (DoubleComplexNumberType)this.MemberwiseClone();

            clone.m_real = (double)TypeUtils.Clone(this.m_real);
            clone.m_imaginary = (double)TypeUtils.Clone(this.m_imaginary);

            return clone;
        }
        #endregion

        #region Private Fields
        private double m_real;
        private double m_imaginary;
        #endregion
    }
    #endregion

    #region DiscoveryConfiguration Class
    /// <summary>
    /// The base of the discovery configurations of a RegisterServer2 request.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DiscoveryConfiguration : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public DiscoveryConfiguration()
        {
            // Base of the discovery configurations with no members of its own: Initialize is empty
            // and MdnsDiscoveryConfiguration adds the data.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
        #endregion

        #region Public Properties
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// Overridden by MdnsDiscoveryConfiguration, so a caller holding a DiscoveryConfiguration
        /// reference to a derived object gets the derived ids.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.DiscoveryConfiguration;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.DiscoveryConfiguration_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.DiscoveryConfiguration_Encoding_DefaultXml;

        /// <summary>
        /// Pushes and pops the namespace without writing anything;
        /// MdnsDiscoveryConfiguration.Encode calls this first, so nothing from the base precedes
        /// the derived fields.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);


            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);


            decoder.PopNamespace();
        }

        /// <summary>
        /// With no members to compare, any other DiscoveryConfiguration, including any derived
        /// instance, counts as equal; MdnsDiscoveryConfiguration calls this after its own type
        /// check and then adds its field comparisons.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            DiscoveryConfiguration value = encodeable as DiscoveryConfiguration;

            if (value == null)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// MemberwiseClone creates an object of the runtime type, so when a derived Clone calls
        /// base.Clone it receives an instance of the derived class that it can cast and finish.
        /// </summary>
        public virtual object Clone()
        {
            DiscoveryConfiguration clone = (DiscoveryConfiguration)this.MemberwiseClone();


            return clone;
        }
        #endregion

        #region Private Fields
        #endregion
    }
    #endregion

    #region MdnsDiscoveryConfiguration Class
    /// <summary>
    /// The mDNS discovery configuration of a RegisterServer2 request.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class MdnsDiscoveryConfiguration : DiscoveryConfiguration
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public MdnsDiscoveryConfiguration()
        {
            // The implicit base constructor runs first and calls the base Initialize; this class's
            // Initialize then sets the server name to null and ServerCapabilities to an empty
            // StringCollection.
            Initialize();
        }

        /// <summary>
        /// Private to this class, so it neither hides nor replaces the base callback; during
        /// deserialization each class's OnDeserializing method runs, the base one first.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_mdnsServerName = null;
            m_serverCapabilities = new StringCollection();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "MdnsServerName", IsRequired = false, Order = 1)]
        public string MdnsServerName
        {
            get { return m_mdnsServerName;  }
            set { m_mdnsServerName = value; }
        }

        /// <summary>
        /// Assigning null stores a new empty StringCollection instead, so after construction,
        /// deserialization setup or any assignment through this property the getter returns a list:
        /// setting null and then reading Count gives 0.
        /// </summary>
        [DataMember(Name = "ServerCapabilities", IsRequired = false, Order = 2)]
        public StringCollection ServerCapabilities
        {
            get
            {
                return m_serverCapabilities;
            }

            set
            {
                m_serverCapabilities = value;

                if (value == null)
                {
                    m_serverCapabilities = new StringCollection();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public override ExpandedNodeId TypeId => DataTypeIds.MdnsDiscoveryConfiguration;

        public override ExpandedNodeId BinaryEncodingId => ObjectIds.MdnsDiscoveryConfiguration_Encoding_DefaultBinary;

        public override ExpandedNodeId XmlEncodingId => ObjectIds.MdnsDiscoveryConfiguration_Encoding_DefaultXml;

        /// <summary>
        /// Runs base.Encode before pushing its own namespace so the base's empty block comes first;
        /// Decode calls base.Decode at the same point to keep both sides in step.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("MdnsServerName", MdnsServerName);
            encoder.WriteStringArray("ServerCapabilities", ServerCapabilities);

            encoder.PopNamespace();
        }

        /// <summary>
        /// ReadStringArray's result goes through the ServerCapabilities setter, so a null from the
        /// decoder becomes an empty collection.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            MdnsServerName = decoder.ReadString("MdnsServerName");
            ServerCapabilities = decoder.ReadStringArray("ServerCapabilities");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks identity and type itself before calling base.IsEqual, because the base check
        /// alone would accept a plain DiscoveryConfiguration; after that it compares the server
        /// name and then the capability list.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            MdnsDiscoveryConfiguration value = encodeable as MdnsDiscoveryConfiguration;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_mdnsServerName, value.m_mdnsServerName)) return false;
            if (!TypeUtils.IsEqual(m_serverCapabilities, value.m_serverCapabilities)) return false;

            return true;
        }

        /// <summary>
        /// base.Clone returns a MemberwiseClone of this MdnsDiscoveryConfiguration, so the cast
        /// succeeds; until the reassignments below, the clone still shares the original's
        /// StringCollection instance.
        /// </summary>
        public override object Clone()
        {
            MdnsDiscoveryConfiguration clone = (MdnsDiscoveryConfiguration)base.Clone();

            clone.m_mdnsServerName = (string)TypeUtils.Clone(this.m_mdnsServerName);
            clone.m_serverCapabilities = (StringCollection)TypeUtils.Clone(this.m_serverCapabilities);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_mdnsServerName;
        private StringCollection m_serverCapabilities;
        #endregion
    }
    #endregion

    #region ConfigurationVersionDataType Class
    /// <summary>
    /// The version of a PubSub configuration.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ConfigurationVersionDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ConfigurationVersionDataType()
        {
            // Two unsigned version numbers, both starting at 0.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_majorVersion = (uint)0;
            m_minorVersion = (uint)0;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// A plain uint with no range check, so any value from 0 to 4294967295 is accepted, and
        /// MinorVersion below works the same way.
        /// </summary>
        [DataMember(Name = "MajorVersion", IsRequired = false, Order = 1)]
        public uint MajorVersion
        {
            get { return m_majorVersion;  }
            set { m_majorVersion = value; }
        }

        [DataMember(Name = "MinorVersion", IsRequired = false, Order = 2)]
        public uint MinorVersion
        {
            get { return m_minorVersion;  }
            set { m_minorVersion = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ConfigurationVersionDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ConfigurationVersionDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ConfigurationVersionDataType_Encoding_DefaultXml;

        /// <summary>
        /// Writes MajorVersion before MinorVersion as UInt32 values; DataSetMetaDataType embeds
        /// this type through WriteEncodeable, so changing this layout changes that type's encoding
        /// as well.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteUInt32("MajorVersion", MajorVersion);
            encoder.WriteUInt32("MinorVersion", MinorVersion);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            MajorVersion = decoder.ReadUInt32("MajorVersion");
            MinorVersion = decoder.ReadUInt32("MinorVersion");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Only equality is decided here, not ordering: version 1.2 against 1.3 passes the major
        /// comparison and returns false on the minor one.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ConfigurationVersionDataType value = encodeable as ConfigurationVersionDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_majorVersion, value.m_majorVersion)) return false;
            if (!TypeUtils.IsEqual(m_minorVersion, value.m_minorVersion)) return false;

            return true;
        }

        /// <summary>
        /// Both numbers are value types already copied by MemberwiseClone; the reassignments only
        /// follow the common pattern.
        /// </summary>
        public virtual object Clone()
        {
            ConfigurationVersionDataType clone = (ConfigurationVersionDataType)this.MemberwiseClone();

            clone.m_majorVersion = (uint)TypeUtils.Clone(this.m_majorVersion);
            clone.m_minorVersion = (uint)TypeUtils.Clone(this.m_minorVersion);

            return clone;
        }
        #endregion

        #region Private Fields
        private uint m_majorVersion;
        private uint m_minorVersion;
        #endregion
    }
    #endregion

    #region KeyValuePair Class
    /// <summary>
    /// A property as a qualified name and a value.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class KeyValuePair : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public KeyValuePair()
        {
            // Inside this namespace the name KeyValuePair without type arguments means this class;
            // the System.Collections.Generic struct of the same name always needs type arguments,
            // so the two do not collide.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Key starts null and Value starts as Variant.Null, so an unset pair hands null and
            // Variant.Null to the encoder.
            m_key = null;
            m_value = Variant.Null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Key", IsRequired = false, Order = 1)]
        public QualifiedName Key
        {
            get { return m_key;  }
            set { m_key = value; }
        }

        [DataMember(Name = "Value", IsRequired = false, Order = 2)]
        public Variant Value
        {
            get { return m_value;  }
            set { m_value = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.KeyValuePair;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.KeyValuePair_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.KeyValuePair_Encoding_DefaultXml;

        /// <summary>
        /// The key goes through WriteQualifiedName and the value through WriteVariant, which lets
        /// the value hold whatever type a Variant can carry.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteQualifiedName("Key", Key);
            encoder.WriteVariant("Value", Value);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Key = decoder.ReadQualifiedName("Key");
            Value = decoder.ReadVariant("Value");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Compares the key first and then the value; two pairs with equal keys but different
        /// values are unequal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            KeyValuePair value = encodeable as KeyValuePair;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_key, value.m_key)) return false;
            if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;

            return true;
        }

        /// <summary>
        /// The Variant is passed through TypeUtils.Clone and cast back, replacing the value
        /// MemberwiseClone copied with whatever that helper returns.
        /// </summary>
        public virtual object Clone()
        {
            KeyValuePair clone = (KeyValuePair)this.MemberwiseClone();

            clone.m_key = (QualifiedName)TypeUtils.Clone(this.m_key);
            clone.m_value = (Variant)TypeUtils.Clone(this.m_value);

            return clone;
        }
        #endregion

        #region Private Fields
        private QualifiedName m_key;
        private Variant m_value;
        #endregion
    }
    #endregion

    #region NameValuePair Class
    /// <summary>
    /// A name and a value.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class NameValuePair : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public NameValuePair()
        {
            // Like KeyValuePair but named by a plain string instead of a QualifiedName; both
            // fields start empty, a null name and Variant.Null.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_name = null;
            m_value = Variant.Null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Name", IsRequired = false, Order = 1)]
        public string Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        [DataMember(Name = "Value", IsRequired = false, Order = 2)]
        public Variant Value
        {
            get { return m_value;  }
            set { m_value = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.NameValuePair;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.NameValuePair_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.NameValuePair_Encoding_DefaultXml;

        /// <summary>
        /// Apart from the ids, the only encoding difference from KeyValuePair is that the name is
        /// written with WriteString.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("Name", Name);
            encoder.WriteVariant("Value", Value);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Name = decoder.ReadString("Name");
            Value = decoder.ReadVariant("Value");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Name is compared before Value; an argument that is a KeyValuePair fails the as-cast and
        /// gives false even with matching content.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            NameValuePair value = encodeable as NameValuePair;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;

            return true;
        }

        /// <summary>
        /// The string reassignment changes nothing observable since strings are immutable; the
        /// Variant is the member whose copy can matter.
        /// </summary>
        public virtual object Clone()
        {
            NameValuePair clone = (NameValuePair)this.MemberwiseClone();

            clone.m_name = (string)TypeUtils.Clone(this.m_name);
            clone.m_value = (Variant)TypeUtils.Clone(this.m_value);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_name;
        private Variant m_value;
        #endregion
    }
    #endregion

    #region FieldMetaData Class
    /// <summary>
    /// The metadata of a field of a DataSet.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class FieldMetaData : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public FieldMetaData()
        {
            // Describes one DataSet field with ten members, all reset by Initialize:
            // ArrayDimensions and Properties start as empty collections, DataSetFieldId as
            // Uuid.Empty, FieldFlags as None and the numbers as 0.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_name = null;
            m_description = null;
            // (DataSetFieldFlags)0 is the None member of the enumeration at the end of this file.
            m_fieldFlags = (DataSetFieldFlags)0;
            m_builtInType = (byte)0;
            m_dataType = null;
            m_valueRank = (int)0;
            // The two collections are created here rather than left null, so Encode can call
            // Properties.ToArray on a freshly built or freshly deserialized instance without a
            // check.
            m_arrayDimensions = new UInt32Collection();
            m_maxStringLength = (uint)0;
            m_dataSetFieldId = Uuid.Empty;
            m_properties = new KeyValuePairCollection();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Name", IsRequired = false, Order = 1)]
        public string Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        [DataMember(Name = "Description", IsRequired = false, Order = 2)]
        public LocalizedText Description
        {
            get { return m_description;  }
            set { m_description = value; }
        }

        /// <summary>
        /// FieldFlags is a [Flags] ushort enumeration; only None and PromotedField are declared,
        /// but the property stores any bit pattern cast to the type.
        /// </summary>
        [DataMember(Name = "FieldFlags", IsRequired = false, Order = 3)]
        public DataSetFieldFlags FieldFlags
        {
            get { return m_fieldFlags;  }
            set { m_fieldFlags = value; }
        }

        [DataMember(Name = "BuiltInType", IsRequired = false, Order = 4)]
        public byte BuiltInType
        {
            get { return m_builtInType;  }
            set { m_builtInType = value; }
        }

        [DataMember(Name = "DataType", IsRequired = false, Order = 5)]
        public NodeId DataType
        {
            get { return m_dataType;  }
            set { m_dataType = value; }
        }

        [DataMember(Name = "ValueRank", IsRequired = false, Order = 6)]
        public int ValueRank
        {
            get { return m_valueRank;  }
            set { m_valueRank = value; }
        }

        /// <summary>
        /// A null assignment is replaced by a new empty UInt32Collection, so Decode can pass
        /// ReadUInt32Array's result straight in.
        /// </summary>
        [DataMember(Name = "ArrayDimensions", IsRequired = false, Order = 7)]
        public UInt32Collection ArrayDimensions
        {
            get
            {
                return m_arrayDimensions;
            }

            set
            {
                m_arrayDimensions = value;

                if (value == null)
                {
                    m_arrayDimensions = new UInt32Collection();
                }
            }
        }

        [DataMember(Name = "MaxStringLength", IsRequired = false, Order = 8)]
        public uint MaxStringLength
        {
            get { return m_maxStringLength;  }
            set { m_maxStringLength = value; }
        }

        [DataMember(Name = "DataSetFieldId", IsRequired = false, Order = 9)]
        public Uuid DataSetFieldId
        {
            get { return m_dataSetFieldId;  }
            set { m_dataSetFieldId = value; }
        }

        /// <summary>
        /// Same null guard for the property list: after Properties = null, Properties.Count is 0
        /// and Encode passes an empty array.
        /// </summary>
        [DataMember(Name = "Properties", IsRequired = false, Order = 10)]
        public KeyValuePairCollection Properties
        {
            get
            {
                return m_properties;
            }

            set
            {
                m_properties = value;

                if (value == null)
                {
                    m_properties = new KeyValuePairCollection();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.FieldMetaData;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.FieldMetaData_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.FieldMetaData_Encoding_DefaultXml;

        /// <summary>
        /// Writes the ten members in their DataMember order; FieldFlags goes through
        /// WriteEnumerated, and Properties is turned into an array with ToArray and written as
        /// KeyValuePair encodeables.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("Name", Name);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteEnumerated("FieldFlags", FieldFlags);
            encoder.WriteByte("BuiltInType", BuiltInType);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteUInt32("MaxStringLength", MaxStringLength);
            encoder.WriteGuid("DataSetFieldId", DataSetFieldId);
            encoder.WriteEncodeableArray("Properties", Properties.ToArray(), typeof(KeyValuePair));

            encoder.PopNamespace();
        }

        /// <summary>
        /// Reads the ten members in the order Encode writes them. ReadEnumerated's result is cast
        /// back to DataSetFieldFlags; the Properties line casts the decoded array to KeyValuePair[]
        /// and then applies KeyValuePairCollection's implicit conversion, which yields an empty
        /// collection for a null array before the setter is even reached.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Name = decoder.ReadString("Name");
            Description = decoder.ReadLocalizedText("Description");
            FieldFlags = (DataSetFieldFlags)decoder.ReadEnumerated("FieldFlags", typeof(DataSetFieldFlags));
            BuiltInType = decoder.ReadByte("BuiltInType");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            MaxStringLength = decoder.ReadUInt32("MaxStringLength");
            DataSetFieldId = decoder.ReadGuid("DataSetFieldId");
            Properties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("Properties", typeof(KeyValuePair));

            decoder.PopNamespace();
        }

        /// <summary>
        /// Ten comparisons in declaration order, stopping at the first difference; the collections,
        /// Description and DataType are compared through TypeUtils.IsEqual rather than by
        /// reference.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            FieldMetaData value = encodeable as FieldMetaData;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
            if (!TypeUtils.IsEqual(m_fieldFlags, value.m_fieldFlags)) return false;
            if (!TypeUtils.IsEqual(m_builtInType, value.m_builtInType)) return false;
            if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
            if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
            if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
            if (!TypeUtils.IsEqual(m_maxStringLength, value.m_maxStringLength)) return false;
            if (!TypeUtils.IsEqual(m_dataSetFieldId, value.m_dataSetFieldId)) return false;
            if (!TypeUtils.IsEqual(m_properties, value.m_properties)) return false;

            return true;
        }

        /// <summary>
        /// After MemberwiseClone the clone shares the ArrayDimensions and Properties instances, and
        /// the reference-typed members, with the original; every member, value types included, is
        /// then reassigned from TypeUtils.Clone.
        /// </summary>
        public virtual object Clone()
        {
            FieldMetaData clone = (FieldMetaData)this.MemberwiseClone();

            clone.m_name = (string)TypeUtils.Clone(this.m_name);
            clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);
            clone.m_fieldFlags = (DataSetFieldFlags)TypeUtils.Clone(this.m_fieldFlags);
            clone.m_builtInType = (byte)TypeUtils.Clone(this.m_builtInType);
            clone.m_dataType = (NodeId)TypeUtils.Clone(this.m_dataType);
            clone.m_valueRank = (int)TypeUtils.Clone(this.m_valueRank);
            clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(this.m_arrayDimensions);
            clone.m_maxStringLength = (uint)TypeUtils.Clone(this.m_maxStringLength);
            clone.m_dataSetFieldId = (Uuid)TypeUtils.Clone(this.m_dataSetFieldId);
            clone.m_properties = (KeyValuePairCollection)TypeUtils.Clone(this.m_properties);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_name;
        private LocalizedText m_description;
        private DataSetFieldFlags m_fieldFlags;
        private byte m_builtInType;
        private NodeId m_dataType;
        private int m_valueRank;
        private UInt32Collection m_arrayDimensions;
        private uint m_maxStringLength;
        private Uuid m_dataSetFieldId;
        private KeyValuePairCollection m_properties;
        #endregion
    }
    #endregion

    #region DataSetMetaDataType Class
    /// <summary>
    /// The metadata of a DataSet.
    /// </summary>
    [DataContract(Namespace = NormeTra.UaBase.Namespaces.OpcUaXsd)]
    public class DataSetMetaDataType : DataTypeSchemaHeader
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public DataSetMetaDataType()
        {
            // Extends DataTypeSchemaHeader, whose constructor runs before this one; this
            // Initialize then sets the five members added here, giving an empty Fields list and a
            // fresh ConfigurationVersionDataType of 0.0.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_name = null;
            m_description = null;
            m_fields = new FieldMetaDataCollection();
            m_dataSetClassId = Uuid.Empty;
            // Created here and re-created by the setter on null, so callers can read
            // ConfigurationVersion.MajorVersion without a null check.
            m_configurationVersion = new ConfigurationVersionDataType();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Name", IsRequired = false, Order = 1)]
        public string Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        [DataMember(Name = "Description", IsRequired = false, Order = 2)]
        public LocalizedText Description
        {
            get { return m_description;  }
            set { m_description = value; }
        }

        /// <summary>
        /// Holds the per-field metadata; a null assignment becomes an empty
        /// FieldMetaDataCollection.
        /// </summary>
        [DataMember(Name = "Fields", IsRequired = false, Order = 3)]
        public FieldMetaDataCollection Fields
        {
            get
            {
                return m_fields;
            }

            set
            {
                m_fields = value;

                if (value == null)
                {
                    m_fields = new FieldMetaDataCollection();
                }
            }
        }

        [DataMember(Name = "DataSetClassId", IsRequired = false, Order = 4)]
        public Uuid DataSetClassId
        {
            get { return m_dataSetClassId;  }
            set { m_dataSetClassId = value; }
        }

        /// <summary>
        /// A null assignment is replaced by a new ConfigurationVersionDataType whose two versions
        /// are 0, not stored as null.
        /// </summary>
        [DataMember(Name = "ConfigurationVersion", IsRequired = false, Order = 5)]
        public ConfigurationVersionDataType ConfigurationVersion
        {
            get
            {
                return m_configurationVersion;
            }

            set
            {
                m_configurationVersion = value;

                if (value == null)
                {
                    m_configurationVersion = new ConfigurationVersionDataType();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        /// <summary>
        /// These override ids that the base class declares as overridable, so a
        /// DataTypeSchemaHeader reference to this object reports the DataSetMetaDataType ids.
        /// </summary>
        public override ExpandedNodeId TypeId => DataTypeIds.DataSetMetaDataType;

        public override ExpandedNodeId BinaryEncodingId => ObjectIds.DataSetMetaDataType_Encoding_DefaultBinary;

        public override ExpandedNodeId XmlEncodingId => ObjectIds.DataSetMetaDataType_Encoding_DefaultXml;

        /// <summary>
        /// Overrides the base's EncodeCore hook rather than Encode; the base part is written first,
        /// then this class pushes its namespace, writes Name, Description, Fields, DataSetClassId
        /// and the nested ConfigurationVersion, and pops it.
        /// </summary>
        protected override void EncodeCore(IEncoder encoder)
        {
            base.EncodeCore(encoder);
            encoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

            encoder.WriteString("Name", Name);
            encoder.WriteLocalizedText("Description", Description);
            // Fields.ToArray produces the FieldMetaData[] that WriteEncodeableArray takes, along
            // with the element type it is told to use.
            encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(FieldMetaData));
            encoder.WriteGuid("DataSetClassId", DataSetClassId);
            encoder.WriteEncodeable("ConfigurationVersion", ConfigurationVersion, typeof(ConfigurationVersionDataType));

            encoder.PopNamespace();
        }

        /// <summary>
        /// Reads in exactly the order EncodeCore writes, base part first; the nested version comes
        /// back from ReadEncodeable and is cast, and a null result falls to the setter, which
        /// substitutes a 0.0 version.
        /// </summary>
        protected override void DecodeCore(IDecoder decoder)
        {
            base.DecodeCore(decoder);
            decoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

            Name = decoder.ReadString("Name");
            Description = decoder.ReadLocalizedText("Description");
            Fields = (FieldMetaDataCollection)(FieldMetaData[])decoder.ReadEncodeableArray("Fields", typeof(FieldMetaData));
            DataSetClassId = decoder.ReadGuid("DataSetClassId");
            ConfigurationVersion = (ConfigurationVersionDataType)decoder.ReadEncodeable("ConfigurationVersion", typeof(ConfigurationVersionDataType));

            decoder.PopNamespace();
        }

        /// <summary>
        /// Does its own identity and type check before calling base.IsEqual, so whatever the base
        /// compares is checked before the five members added here.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            DataSetMetaDataType value = encodeable as DataSetMetaDataType;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable)) return false;
            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
            if (!TypeUtils.IsEqual(m_fields, value.m_fields)) return false;
            if (!TypeUtils.IsEqual(m_dataSetClassId, value.m_dataSetClassId)) return false;
            if (!TypeUtils.IsEqual(m_configurationVersion, value.m_configurationVersion)) return false;

            return true;
        }

        /// <summary>
        /// Relies on base.Clone returning an object of this runtime type, which MemberwiseClone
        /// guarantees; the five members added here are then reassigned.
        /// </summary>
        public override object Clone()
        {
            DataSetMetaDataType clone = (DataSetMetaDataType)base.Clone();

            clone.m_name = (string)TypeUtils.Clone(this.m_name);
            clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);
            clone.m_fields = (FieldMetaDataCollection)TypeUtils.Clone(this.m_fields);
            clone.m_dataSetClassId = (Uuid)TypeUtils.Clone(this.m_dataSetClassId);
            clone.m_configurationVersion = (ConfigurationVersionDataType)TypeUtils.Clone(this.m_configurationVersion);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_name;
        private LocalizedText m_description;
        private FieldMetaDataCollection m_fields;
        private Uuid m_dataSetClassId;
        private ConfigurationVersionDataType m_configurationVersion;
        #endregion
    }
    #endregion

    #region StructureFieldDataType Class
    /// <summary>
    /// A field of a structure definition.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class StructureFieldDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public StructureFieldDataType()
        {
            // Describes one field of a structure: name, description, data type node, value rank,
            // array dimensions, string length limit and an optional flag; IsOptional starts false
            // and ArrayDimensions empty.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_name = null;
            m_description = null;
            m_dataType = null;
            m_valueRank = (int)0;
            m_arrayDimensions = new UInt32Collection();
            m_maxStringLength = (uint)0;
            m_isOptional = false;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Name", IsRequired = false, Order = 1)]
        public string Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        [DataMember(Name = "Description", IsRequired = false, Order = 2)]
        public LocalizedText Description
        {
            get { return m_description;  }
            set { m_description = value; }
        }

        [DataMember(Name = "DataType", IsRequired = false, Order = 3)]
        public NodeId DataType
        {
            get { return m_dataType;  }
            set { m_dataType = value; }
        }

        /// <summary>
        /// A signed int stored as given; this class neither checks nor interprets its value.
        /// </summary>
        [DataMember(Name = "ValueRank", IsRequired = false, Order = 4)]
        public int ValueRank
        {
            get { return m_valueRank;  }
            set { m_valueRank = value; }
        }

        [DataMember(Name = "ArrayDimensions", IsRequired = false, Order = 5)]
        public UInt32Collection ArrayDimensions
        {
            get
            {
                return m_arrayDimensions;
            }

            set
            {
                m_arrayDimensions = value;

                if (value == null)
                {
                    m_arrayDimensions = new UInt32Collection();
                }
            }
        }

        [DataMember(Name = "MaxStringLength", IsRequired = false, Order = 6)]
        public uint MaxStringLength
        {
            get { return m_maxStringLength;  }
            set { m_maxStringLength = value; }
        }

        [DataMember(Name = "IsOptional", IsRequired = false, Order = 7)]
        public bool IsOptional
        {
            get { return m_isOptional;  }
            set { m_isOptional = value; }
        }

        #endregion

        #region IEncodeable Members
        /// <summary>
        /// The ids come from the StructureField entries of the id tables rather than from entries
        /// named after this class.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.StructureField;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.StructureField_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.StructureField_Encoding_DefaultXml;

        /// <summary>
        /// Seven members in DataMember order; ArrayDimensions goes out as a UInt32 array and
        /// IsOptional as a Boolean.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("Name", Name);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteUInt32("MaxStringLength", MaxStringLength);
            encoder.WriteBoolean("IsOptional", IsOptional);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Name = decoder.ReadString("Name");
            Description = decoder.ReadLocalizedText("Description");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            MaxStringLength = decoder.ReadUInt32("MaxStringLength");
            IsOptional = decoder.ReadBoolean("IsOptional");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Stops at the first differing member; two fields that differ only in IsOptional are
        /// unequal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            StructureFieldDataType value = encodeable as StructureFieldDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
            if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
            if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
            if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
            if (!TypeUtils.IsEqual(m_maxStringLength, value.m_maxStringLength)) return false;
            if (!TypeUtils.IsEqual(m_isOptional, value.m_isOptional)) return false;

            return true;
        }

        /// <summary>
        /// The ArrayDimensions reassignment replaces the list reference that MemberwiseClone left
        /// shared with the original.
        /// </summary>
        public virtual object Clone()
        {
            StructureFieldDataType clone = (StructureFieldDataType)this.MemberwiseClone();

            clone.m_name = (string)TypeUtils.Clone(this.m_name);
            clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);
            clone.m_dataType = (NodeId)TypeUtils.Clone(this.m_dataType);
            clone.m_valueRank = (int)TypeUtils.Clone(this.m_valueRank);
            clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(this.m_arrayDimensions);
            clone.m_maxStringLength = (uint)TypeUtils.Clone(this.m_maxStringLength);
            clone.m_isOptional = (bool)TypeUtils.Clone(this.m_isOptional);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_name;
        private LocalizedText m_description;
        private NodeId m_dataType;
        private int m_valueRank;
        private UInt32Collection m_arrayDimensions;
        private uint m_maxStringLength;
        private bool m_isOptional;
        #endregion
    }
    #endregion

    #region StructureDescription Class
    /// <summary>
    /// The description of a structure DataType.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class StructureDescription : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public StructureDescription()
        {
            // Pairs a data type node id and a qualified name with a nested
            // StructureDefinitionDataType, which Initialize creates so the definition is not null
            // by default.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_dataTypeId = null;
            m_name = null;
            m_structureDefinition = new StructureDefinitionDataType();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "DataTypeId", IsRequired = false, Order = 1)]
        public NodeId DataTypeId
        {
            get { return m_dataTypeId;  }
            set { m_dataTypeId = value; }
        }

        [DataMember(Name = "Name", IsRequired = false, Order = 2)]
        public QualifiedName Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        /// <summary>
        /// A null assignment is replaced by a new StructureDefinitionDataType, so Encode always has
        /// an object to hand to WriteEncodeable.
        /// </summary>
        [DataMember(Name = "StructureDefinition", IsRequired = false, Order = 3)]
        public StructureDefinitionDataType StructureDefinition
        {
            get
            {
                return m_structureDefinition;
            }

            set
            {
                m_structureDefinition = value;

                if (value == null)
                {
                    m_structureDefinition = new StructureDefinitionDataType();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.StructureDescription;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.StructureDescription_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.StructureDescription_Encoding_DefaultXml;

        /// <summary>
        /// The nested definition is written with WriteEncodeable and its declared type, and Decode
        /// casts what ReadEncodeable returns back to that type.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("DataTypeId", DataTypeId);
            encoder.WriteQualifiedName("Name", Name);
            encoder.WriteEncodeable("StructureDefinition", StructureDefinition, typeof(StructureDefinitionDataType));

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            DataTypeId = decoder.ReadNodeId("DataTypeId");
            Name = decoder.ReadQualifiedName("Name");
            StructureDefinition = (StructureDefinitionDataType)decoder.ReadEncodeable("StructureDefinition", typeof(StructureDefinitionDataType));

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            StructureDescription value = encodeable as StructureDescription;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_dataTypeId, value.m_dataTypeId)) return false;
            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_structureDefinition, value.m_structureDefinition)) return false;

            return true;
        }

        /// <summary>
        /// On its own, MemberwiseClone would leave both descriptions holding the same definition
        /// object; the reassignment puts TypeUtils.Clone's result there instead.
        /// </summary>
        public virtual object Clone()
        {
            StructureDescription clone = (StructureDescription)this.MemberwiseClone();

            clone.m_dataTypeId = (NodeId)TypeUtils.Clone(this.m_dataTypeId);
            clone.m_name = (QualifiedName)TypeUtils.Clone(this.m_name);
            clone.m_structureDefinition = (StructureDefinitionDataType)TypeUtils.Clone(this.m_structureDefinition);

            return clone;
        }
        #endregion

        #region Private Fields
        private NodeId m_dataTypeId;
        private QualifiedName m_name;
        private StructureDefinitionDataType m_structureDefinition;
        #endregion
    }
    #endregion

    #region EnumDescription Class
    /// <summary>
    /// The description of an enumeration DataType.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EnumDescription : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public EnumDescription()
        {
            // Same shape as StructureDescription with an EnumDefinitionDataType in place of the
            // structure definition, plus a BuiltInType byte that starts at 0.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_dataTypeId = null;
            m_name = null;
            m_enumDefinition = new EnumDefinitionDataType();
            m_builtInType = (byte)0;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "DataTypeId", IsRequired = false, Order = 1)]
        public NodeId DataTypeId
        {
            get { return m_dataTypeId;  }
            set { m_dataTypeId = value; }
        }

        [DataMember(Name = "Name", IsRequired = false, Order = 2)]
        public QualifiedName Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        /// <summary>
        /// Like StructureDefinition in StructureDescription, this setter swaps null for a new empty
        /// definition.
        /// </summary>
        [DataMember(Name = "EnumDefinition", IsRequired = false, Order = 3)]
        public EnumDefinitionDataType EnumDefinition
        {
            get
            {
                return m_enumDefinition;
            }

            set
            {
                m_enumDefinition = value;

                if (value == null)
                {
                    m_enumDefinition = new EnumDefinitionDataType();
                }
            }
        }

        [DataMember(Name = "BuiltInType", IsRequired = false, Order = 4)]
        public byte BuiltInType
        {
            get { return m_builtInType;  }
            set { m_builtInType = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.EnumDescription;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.EnumDescription_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.EnumDescription_Encoding_DefaultXml;

        /// <summary>
        /// The byte is written last, after the nested definition, and Decode reads it in that same
        /// last position.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("DataTypeId", DataTypeId);
            encoder.WriteQualifiedName("Name", Name);
            encoder.WriteEncodeable("EnumDefinition", EnumDefinition, typeof(EnumDefinitionDataType));
            encoder.WriteByte("BuiltInType", BuiltInType);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            DataTypeId = decoder.ReadNodeId("DataTypeId");
            Name = decoder.ReadQualifiedName("Name");
            EnumDefinition = (EnumDefinitionDataType)decoder.ReadEncodeable("EnumDefinition", typeof(EnumDefinitionDataType));
            BuiltInType = decoder.ReadByte("BuiltInType");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Compares the id, the name, the nested definition and the byte in that order, returning
        /// false at the first mismatch.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            EnumDescription value = encodeable as EnumDescription;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_dataTypeId, value.m_dataTypeId)) return false;
            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_enumDefinition, value.m_enumDefinition)) return false;
            if (!TypeUtils.IsEqual(m_builtInType, value.m_builtInType)) return false;

            return true;
        }

        public virtual object Clone()
        {
            EnumDescription clone = (EnumDescription)this.MemberwiseClone();

            clone.m_dataTypeId = (NodeId)TypeUtils.Clone(this.m_dataTypeId);
            clone.m_name = (QualifiedName)TypeUtils.Clone(this.m_name);
            clone.m_enumDefinition = (EnumDefinitionDataType)TypeUtils.Clone(this.m_enumDefinition);
            clone.m_builtInType = (byte)TypeUtils.Clone(this.m_builtInType);

            return clone;
        }
        #endregion

        #region Private Fields
        private NodeId m_dataTypeId;
        private QualifiedName m_name;
        private EnumDefinitionDataType m_enumDefinition;
        private byte m_builtInType;
        #endregion
    }
    #endregion

    #region SimpleTypeDescription Class
    /// <summary>
    /// The description of a simple DataType.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SimpleTypeDescription : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public SimpleTypeDescription()
        {
            // Has no nested objects or collections: three references start null and BuiltInType
            // starts at 0, so no setter here has a null guard.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_dataTypeId = null;
            m_name = null;
            m_baseDataType = null;
            m_builtInType = (byte)0;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "DataTypeId", IsRequired = false, Order = 1)]
        public NodeId DataTypeId
        {
            get { return m_dataTypeId;  }
            set { m_dataTypeId = value; }
        }

        [DataMember(Name = "Name", IsRequired = false, Order = 2)]
        public QualifiedName Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        [DataMember(Name = "BaseDataType", IsRequired = false, Order = 3)]
        public NodeId BaseDataType
        {
            get { return m_baseDataType;  }
            set { m_baseDataType = value; }
        }

        [DataMember(Name = "BuiltInType", IsRequired = false, Order = 4)]
        public byte BuiltInType
        {
            get { return m_builtInType;  }
            set { m_builtInType = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.SimpleTypeDescription;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.SimpleTypeDescription_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.SimpleTypeDescription_Encoding_DefaultXml;

        /// <summary>
        /// DataTypeId and BaseDataType are both NodeId values written with WriteNodeId; their write
        /// order has to match the read order in Decode.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("DataTypeId", DataTypeId);
            encoder.WriteQualifiedName("Name", Name);
            encoder.WriteNodeId("BaseDataType", BaseDataType);
            encoder.WriteByte("BuiltInType", BuiltInType);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            DataTypeId = decoder.ReadNodeId("DataTypeId");
            Name = decoder.ReadQualifiedName("Name");
            BaseDataType = decoder.ReadNodeId("BaseDataType");
            BuiltInType = decoder.ReadByte("BuiltInType");

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            SimpleTypeDescription value = encodeable as SimpleTypeDescription;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_dataTypeId, value.m_dataTypeId)) return false;
            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_baseDataType, value.m_baseDataType)) return false;
            if (!TypeUtils.IsEqual(m_builtInType, value.m_builtInType)) return false;

            return true;
        }

        /// <summary>
        /// Both NodeId members and the QualifiedName are reassigned from TypeUtils.Clone after the
        /// shallow copy.
        /// </summary>
        public virtual object Clone()
        {
            SimpleTypeDescription clone = (SimpleTypeDescription)this.MemberwiseClone();

            clone.m_dataTypeId = (NodeId)TypeUtils.Clone(this.m_dataTypeId);
            clone.m_name = (QualifiedName)TypeUtils.Clone(this.m_name);
            clone.m_baseDataType = (NodeId)TypeUtils.Clone(this.m_baseDataType);
            clone.m_builtInType = (byte)TypeUtils.Clone(this.m_builtInType);

            return clone;
        }
        #endregion

        #region Private Fields
        private NodeId m_dataTypeId;
        private QualifiedName m_name;
        private NodeId m_baseDataType;
        private byte m_builtInType;
        #endregion
    }
    #endregion

    #region PublishedDataSetSourceDataType Class
    /// <summary>
    /// The base of the sources of a published DataSet.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class PublishedDataSetSourceDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public PublishedDataSetSourceDataType()
        {
            // A type with no members: Initialize does nothing, Encode and Decode only push and pop
            // the namespace, and its ids are what identify it.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
        #endregion

        #region Public Properties
        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.PublishedDataSetSourceDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.PublishedDataSetSourceDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.PublishedDataSetSourceDataType_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);


            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);


            decoder.PopNamespace();
        }

        /// <summary>
        /// Any two instances compare equal, as do an instance and an object of a derived type,
        /// since there are no members to check.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            PublishedDataSetSourceDataType value = encodeable as PublishedDataSetSourceDataType;

            if (value == null)
            {
                return false;
            }


            return true;
        }

        public virtual object Clone()
        {
            PublishedDataSetSourceDataType clone = (PublishedDataSetSourceDataType)this.MemberwiseClone();


            return clone;
        }
        #endregion

        #region Private Fields
        #endregion
    }
    #endregion

    #region TransmitQosDataType Class
    /// <summary>
    /// The base of the transmit QoS settings.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class TransmitQosDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public TransmitQosDataType()
        {
            // Another empty type; its three ids are the only members that differ from the other
            // empty types in this file.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
        #endregion

        #region Public Properties
        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.TransmitQosDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.TransmitQosDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.TransmitQosDataType_Encoding_DefaultXml;

        /// <summary>
        /// Writes nothing between the Push and the Pop.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);


            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);


            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            TransmitQosDataType value = encodeable as TransmitQosDataType;

            if (value == null)
            {
                return false;
            }


            return true;
        }

        public virtual object Clone()
        {
            TransmitQosDataType clone = (TransmitQosDataType)this.MemberwiseClone();


            return clone;
        }
        #endregion

        #region Private Fields
        #endregion
    }
    #endregion

    #region ReceiveQosDataType Class
    /// <summary>
    /// The base of the receive QoS settings.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReceiveQosDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ReceiveQosDataType()
        {
            // Empty like TransmitQosDataType; only its ids are particular to it.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
        #endregion

        #region Public Properties
        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ReceiveQosDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ReceiveQosDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ReceiveQosDataType_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);


            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);


            decoder.PopNamespace();
        }

        /// <summary>
        /// With no members, equality reduces to the identity and type checks.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ReceiveQosDataType value = encodeable as ReceiveQosDataType;

            if (value == null)
            {
                return false;
            }


            return true;
        }

        public virtual object Clone()
        {
            ReceiveQosDataType clone = (ReceiveQosDataType)this.MemberwiseClone();


            return clone;
        }
        #endregion

        #region Private Fields
        #endregion
    }
    #endregion

    #region ConnectionTransportDataType Class
    /// <summary>
    /// The base of the transport settings of a PubSub connection.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ConnectionTransportDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ConnectionTransportDataType()
        {
            // Empty base for connection transport settings; a type deriving from it follows the
            // MdnsDiscoveryConfiguration pattern of overriding the ids and calling base.Encode and
            // base.Decode first.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
        #endregion

        #region Public Properties
        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ConnectionTransportDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ConnectionTransportDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ConnectionTransportDataType_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);


            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);


            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ConnectionTransportDataType value = encodeable as ConnectionTransportDataType;

            if (value == null)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// MemberwiseClone is enough here because there are no fields to copy.
        /// </summary>
        public virtual object Clone()
        {
            ConnectionTransportDataType clone = (ConnectionTransportDataType)this.MemberwiseClone();


            return clone;
        }
        #endregion

        #region Private Fields
        #endregion
    }
    #endregion

    #region ActionTargetDataType Class
    /// <summary>
    /// A target of a PubSub action.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ActionTargetDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ActionTargetDataType()
        {
            // Holds a 16-bit target id, a name and a description; the id starts at 0 and the other
            // two at null.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_actionTargetId = (ushort)0;
            m_name = null;
            m_description = null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// ushort limits ActionTargetId to 0 through 65535, and Encode writes it with WriteUInt16
        /// to match.
        /// </summary>
        [DataMember(Name = "ActionTargetId", IsRequired = false, Order = 1)]
        public ushort ActionTargetId
        {
            get { return m_actionTargetId;  }
            set { m_actionTargetId = value; }
        }

        [DataMember(Name = "Name", IsRequired = false, Order = 2)]
        public string Name
        {
            get { return m_name;  }
            set { m_name = value; }
        }

        [DataMember(Name = "Description", IsRequired = false, Order = 3)]
        public LocalizedText Description
        {
            get { return m_description;  }
            set { m_description = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ActionTargetDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ActionTargetDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ActionTargetDataType_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteUInt16("ActionTargetId", ActionTargetId);
            encoder.WriteString("Name", Name);
            encoder.WriteLocalizedText("Description", Description);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            ActionTargetId = decoder.ReadUInt16("ActionTargetId");
            Name = decoder.ReadString("Name");
            Description = decoder.ReadLocalizedText("Description");

            decoder.PopNamespace();
        }

        /// <summary>
        /// The id is not treated as a key: two targets with the same id but different names are
        /// unequal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ActionTargetDataType value = encodeable as ActionTargetDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_actionTargetId, value.m_actionTargetId)) return false;
            if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
            if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;

            return true;
        }

        /// <summary>
        /// The ushort is already copied by MemberwiseClone; the Description reassignment is the one
        /// that replaces a shared reference.
        /// </summary>
        public virtual object Clone()
        {
            ActionTargetDataType clone = (ActionTargetDataType)this.MemberwiseClone();

            clone.m_actionTargetId = (ushort)TypeUtils.Clone(this.m_actionTargetId);
            clone.m_name = (string)TypeUtils.Clone(this.m_name);
            clone.m_description = (LocalizedText)TypeUtils.Clone(this.m_description);

            return clone;
        }
        #endregion

        #region Private Fields
        private ushort m_actionTargetId;
        private string m_name;
        private LocalizedText m_description;
        #endregion
    }
    #endregion

    #region ActionMethodDataType Class
    /// <summary>
    /// A method called by a PubSub action.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ActionMethodDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ActionMethodDataType()
        {
            // Names an object node and a method node, both null until set.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_objectId = null;
            m_methodId = null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "ObjectId", IsRequired = false, Order = 1)]
        public NodeId ObjectId
        {
            get { return m_objectId;  }
            set { m_objectId = value; }
        }

        [DataMember(Name = "MethodId", IsRequired = false, Order = 2)]
        public NodeId MethodId
        {
            get { return m_methodId;  }
            set { m_methodId = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ActionMethodDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ActionMethodDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ActionMethodDataType_Encoding_DefaultXml;

        /// <summary>
        /// ObjectId is written before MethodId, and Decode reads them back in that order.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("ObjectId", ObjectId);
            encoder.WriteNodeId("MethodId", MethodId);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            ObjectId = decoder.ReadNodeId("ObjectId");
            MethodId = decoder.ReadNodeId("MethodId");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Compares ObjectId and then MethodId; a matching object with a different method gives
        /// false.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ActionMethodDataType value = encodeable as ActionMethodDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_objectId, value.m_objectId)) return false;
            if (!TypeUtils.IsEqual(m_methodId, value.m_methodId)) return false;

            return true;
        }

        public virtual object Clone()
        {
            ActionMethodDataType clone = (ActionMethodDataType)this.MemberwiseClone();

            clone.m_objectId = (NodeId)TypeUtils.Clone(this.m_objectId);
            clone.m_methodId = (NodeId)TypeUtils.Clone(this.m_methodId);

            return clone;
        }
        #endregion

        #region Private Fields
        private NodeId m_objectId;
        private NodeId m_methodId;
        #endregion
    }
    #endregion

    #region ServiceCertificateDataType Class
    /// <summary>
    /// A certificate of a service with its issuers and validity.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ServiceCertificateDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ServiceCertificateDataType()
        {
            // Certificate starts null while Issuers starts as an empty ByteStringCollection, and
            // both validity times start at DateTime.MinValue.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_certificate = null;
            m_issuers = new ByteStringCollection();
            // DateTime is a value type, so DateTime.MinValue rather than null is the starting
            // value for both times.
            m_validFrom = DateTime.MinValue;
            m_validTo = DateTime.MinValue;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// A raw byte array with no null guard; the getter returns the stored array itself, so
        /// changes made through it show up in this object.
        /// </summary>
        [DataMember(Name = "Certificate", IsRequired = false, Order = 1)]
        public byte[] Certificate
        {
            get { return m_certificate;  }
            set { m_certificate = value; }
        }

        /// <summary>
        /// Replaces null with an empty collection, unlike Certificate, which keeps null.
        /// </summary>
        [DataMember(Name = "Issuers", IsRequired = false, Order = 2)]
        public ByteStringCollection Issuers
        {
            get
            {
                return m_issuers;
            }

            set
            {
                m_issuers = value;

                if (value == null)
                {
                    m_issuers = new ByteStringCollection();
                }
            }
        }

        [DataMember(Name = "ValidFrom", IsRequired = false, Order = 3)]
        public DateTime ValidFrom
        {
            get { return m_validFrom;  }
            set { m_validFrom = value; }
        }

        [DataMember(Name = "ValidTo", IsRequired = false, Order = 4)]
        public DateTime ValidTo
        {
            get { return m_validTo;  }
            set { m_validTo = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ServiceCertificateDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ServiceCertificateDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ServiceCertificateDataType_Encoding_DefaultXml;

        /// <summary>
        /// The certificate is written as one byte string and the issuers as a byte string array,
        /// followed by ValidFrom and ValidTo.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteByteString("Certificate", Certificate);
            encoder.WriteByteStringArray("Issuers", Issuers);
            encoder.WriteDateTime("ValidFrom", ValidFrom);
            encoder.WriteDateTime("ValidTo", ValidTo);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Certificate = decoder.ReadByteString("Certificate");
            Issuers = decoder.ReadByteStringArray("Issuers");
            ValidFrom = decoder.ReadDateTime("ValidFrom");
            ValidTo = decoder.ReadDateTime("ValidTo");

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ServiceCertificateDataType value = encodeable as ServiceCertificateDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_certificate, value.m_certificate)) return false;
            if (!TypeUtils.IsEqual(m_issuers, value.m_issuers)) return false;
            if (!TypeUtils.IsEqual(m_validFrom, value.m_validFrom)) return false;
            if (!TypeUtils.IsEqual(m_validTo, value.m_validTo)) return false;

            return true;
        }

        /// <summary>
        /// The byte[] and the collection are reassigned from TypeUtils.Clone; without that the
        /// clone would keep the same array and list instances MemberwiseClone copied.
        /// </summary>
        public virtual object Clone()
        {
            ServiceCertificateDataType clone = (ServiceCertificateDataType)this.MemberwiseClone();

            clone.m_certificate = (byte[])TypeUtils.Clone(this.m_certificate);
            clone.m_issuers = (ByteStringCollection)TypeUtils.Clone(this.m_issuers);
            clone.m_validFrom = (DateTime)TypeUtils.Clone(this.m_validFrom);
            clone.m_validTo = (DateTime)TypeUtils.Clone(this.m_validTo);

            return clone;
        }
        #endregion

        #region Private Fields
        private byte[] m_certificate;
        private ByteStringCollection m_issuers;
        private DateTime m_validFrom;
        private DateTime m_validTo;
        #endregion
    }
    #endregion

    #region TraceContextDataType Class
    /// <summary>
    /// The trace context of a log record.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class TraceContextDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public TraceContextDataType()
        {
            // Starts with Uuid.Empty, two zero 64-bit span ids and a null parent identifier.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_traceId = Uuid.Empty;
            m_spanId = (ulong)0;
            m_parentSpanId = (ulong)0;
            m_parentIdentifier = null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "TraceId", IsRequired = false, Order = 1)]
        public Uuid TraceId
        {
            get { return m_traceId;  }
            set { m_traceId = value; }
        }

        /// <summary>
        /// SpanId and ParentSpanId are full ulong values written with WriteUInt64, so their range
        /// is 0 through 18446744073709551615.
        /// </summary>
        [DataMember(Name = "SpanId", IsRequired = false, Order = 2)]
        public ulong SpanId
        {
            get { return m_spanId;  }
            set { m_spanId = value; }
        }

        [DataMember(Name = "ParentSpanId", IsRequired = false, Order = 3)]
        public ulong ParentSpanId
        {
            get { return m_parentSpanId;  }
            set { m_parentSpanId = value; }
        }

        [DataMember(Name = "ParentIdentifier", IsRequired = false, Order = 4)]
        public string ParentIdentifier
        {
            get { return m_parentIdentifier;  }
            set { m_parentIdentifier = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.TraceContextDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.TraceContextDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.TraceContextDataType_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteGuid("TraceId", TraceId);
            encoder.WriteUInt64("SpanId", SpanId);
            encoder.WriteUInt64("ParentSpanId", ParentSpanId);
            encoder.WriteString("ParentIdentifier", ParentIdentifier);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Reads TraceId, SpanId, ParentSpanId and ParentIdentifier in the order Encode writes
        /// them.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            TraceId = decoder.ReadGuid("TraceId");
            SpanId = decoder.ReadUInt64("SpanId");
            ParentSpanId = decoder.ReadUInt64("ParentSpanId");
            ParentIdentifier = decoder.ReadString("ParentIdentifier");

            decoder.PopNamespace();
        }

        /// <summary>
        /// The four members are compared in declaration order; equal span ids under a different
        /// TraceId still give false.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            TraceContextDataType value = encodeable as TraceContextDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_traceId, value.m_traceId)) return false;
            if (!TypeUtils.IsEqual(m_spanId, value.m_spanId)) return false;
            if (!TypeUtils.IsEqual(m_parentSpanId, value.m_parentSpanId)) return false;
            if (!TypeUtils.IsEqual(m_parentIdentifier, value.m_parentIdentifier)) return false;

            return true;
        }

        public virtual object Clone()
        {
            TraceContextDataType clone = (TraceContextDataType)this.MemberwiseClone();

            clone.m_traceId = (Uuid)TypeUtils.Clone(this.m_traceId);
            clone.m_spanId = (ulong)TypeUtils.Clone(this.m_spanId);
            clone.m_parentSpanId = (ulong)TypeUtils.Clone(this.m_parentSpanId);
            clone.m_parentIdentifier = (string)TypeUtils.Clone(this.m_parentIdentifier);

            return clone;
        }
        #endregion

        #region Private Fields
        private Uuid m_traceId;
        private ulong m_spanId;
        private ulong m_parentSpanId;
        private string m_parentIdentifier;
        #endregion
    }
    #endregion

    #region OptionSet Class
    /// <summary>
    /// A set of bits with the mask of the bits that are valid.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class OptionSet : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public OptionSet()
        {
            // Value and ValidBits are raw byte arrays that start null; no length relation between
            // them is enforced in this class.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_value = null;
            m_validBits = null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Value", IsRequired = false, Order = 1)]
        public byte[] Value
        {
            get { return m_value;  }
            set { m_value = value; }
        }

        [DataMember(Name = "ValidBits", IsRequired = false, Order = 2)]
        public byte[] ValidBits
        {
            get { return m_validBits;  }
            set { m_validBits = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.OptionSet;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.OptionSet_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.OptionSet_Encoding_DefaultXml;

        /// <summary>
        /// Both arrays go out with WriteByteString, Value first.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteByteString("Value", Value);
            encoder.WriteByteString("ValidBits", ValidBits);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Value = decoder.ReadByteString("Value");
            ValidBits = decoder.ReadByteString("ValidBits");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Compares Value and then ValidBits through TypeUtils.IsEqual; Value is not masked by
        /// ValidBits before the comparison.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            OptionSet value = encodeable as OptionSet;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
            if (!TypeUtils.IsEqual(m_validBits, value.m_validBits)) return false;

            return true;
        }

        /// <summary>
        /// The arrays are reassigned because MemberwiseClone alone would leave the clone pointing
        /// at the same two arrays.
        /// </summary>
        public virtual object Clone()
        {
            OptionSet clone = (OptionSet)this.MemberwiseClone();

            clone.m_value = (byte[])TypeUtils.Clone(this.m_value);
            clone.m_validBits = (byte[])TypeUtils.Clone(this.m_validBits);

            return clone;
        }
        #endregion

        #region Private Fields
        private byte[] m_value;
        private byte[] m_validBits;
        #endregion
    }
    #endregion

    #region StatusResult Class
    /// <summary>
    /// A status code with its diagnostics.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class StatusResult : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public StatusResult()
        {
            // A new or deserializing instance starts with StatusCodes.Good rather than the default
            // StatusCode value, and with no DiagnosticInfo.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_statusCode = StatusCodes.Good;
            m_diagnosticInfo = null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "StatusCode", IsRequired = false, Order = 1)]
        public StatusCode StatusCode
        {
            get { return m_statusCode;  }
            set { m_statusCode = value; }
        }

        [DataMember(Name = "DiagnosticInfo", IsRequired = false, Order = 2)]
        public DiagnosticInfo DiagnosticInfo
        {
            get { return m_diagnosticInfo;  }
            set { m_diagnosticInfo = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.StatusResult;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.StatusResult_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.StatusResult_Encoding_DefaultXml;

        /// <summary>
        /// Writes the status code first and the diagnostics second; a null DiagnosticInfo is handed
        /// to the encoder as it is.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteDiagnosticInfo("DiagnosticInfo", DiagnosticInfo);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            StatusCode = decoder.ReadStatusCode("StatusCode");
            DiagnosticInfo = decoder.ReadDiagnosticInfo("DiagnosticInfo");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Compares the status code before the diagnostics; the same code with different
        /// diagnostics is unequal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            StatusResult value = encodeable as StatusResult;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
            if (!TypeUtils.IsEqual(m_diagnosticInfo, value.m_diagnosticInfo)) return false;

            return true;
        }

        public virtual object Clone()
        {
            StatusResult clone = (StatusResult)this.MemberwiseClone();

            clone.m_statusCode = (StatusCode)TypeUtils.Clone(this.m_statusCode);
            clone.m_diagnosticInfo = (DiagnosticInfo)TypeUtils.Clone(this.m_diagnosticInfo);

            return clone;
        }
        #endregion

        #region Private Fields
        private StatusCode m_statusCode;
        private DiagnosticInfo m_diagnosticInfo;
        #endregion
    }
    #endregion

    #region ProgramDiagnosticDataType Class
    /// <summary>
    /// The diagnostics of a program.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ProgramDiagnosticDataType : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ProgramDiagnosticDataType()
        {
            // Ten members covering the creating session and client, three timestamps and the last
            // method call's name, session, arguments and return status; the two argument lists
            // start empty.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_createSessionId = null;
            m_createClientName = null;
            m_invocationCreationTime = DateTime.MinValue;
            m_lastTransitionTime = DateTime.MinValue;
            m_lastMethodCall = null;
            m_lastMethodSessionId = null;
            m_lastMethodInputArguments = new ArgumentCollection();
            m_lastMethodOutputArguments = new ArgumentCollection();
            m_lastMethodCallTime = DateTime.MinValue;
            // Because StatusResult initializes to StatusCodes.Good, a fresh instance reports a
            // Good last return status rather than null.
            m_lastMethodReturnStatus = new StatusResult();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "CreateSessionId", IsRequired = false, Order = 1)]
        public NodeId CreateSessionId
        {
            get { return m_createSessionId;  }
            set { m_createSessionId = value; }
        }

        [DataMember(Name = "CreateClientName", IsRequired = false, Order = 2)]
        public string CreateClientName
        {
            get { return m_createClientName;  }
            set { m_createClientName = value; }
        }

        [DataMember(Name = "InvocationCreationTime", IsRequired = false, Order = 3)]
        public DateTime InvocationCreationTime
        {
            get { return m_invocationCreationTime;  }
            set { m_invocationCreationTime = value; }
        }

        [DataMember(Name = "LastTransitionTime", IsRequired = false, Order = 4)]
        public DateTime LastTransitionTime
        {
            get { return m_lastTransitionTime;  }
            set { m_lastTransitionTime = value; }
        }

        [DataMember(Name = "LastMethodCall", IsRequired = false, Order = 5)]
        public string LastMethodCall
        {
            get { return m_lastMethodCall;  }
            set { m_lastMethodCall = value; }
        }

        [DataMember(Name = "LastMethodSessionId", IsRequired = false, Order = 6)]
        public NodeId LastMethodSessionId
        {
            get { return m_lastMethodSessionId;  }
            set { m_lastMethodSessionId = value; }
        }

        /// <summary>
        /// Both argument lists replace null with an empty ArgumentCollection, so Encode can call
        /// ToArray on them without a check.
        /// </summary>
        [DataMember(Name = "LastMethodInputArguments", IsRequired = false, Order = 7)]
        public ArgumentCollection LastMethodInputArguments
        {
            get
            {
                return m_lastMethodInputArguments;
            }

            set
            {
                m_lastMethodInputArguments = value;

                if (value == null)
                {
                    m_lastMethodInputArguments = new ArgumentCollection();
                }
            }
        }

        [DataMember(Name = "LastMethodOutputArguments", IsRequired = false, Order = 8)]
        public ArgumentCollection LastMethodOutputArguments
        {
            get
            {
                return m_lastMethodOutputArguments;
            }

            set
            {
                m_lastMethodOutputArguments = value;

                if (value == null)
                {
                    m_lastMethodOutputArguments = new ArgumentCollection();
                }
            }
        }

        [DataMember(Name = "LastMethodCallTime", IsRequired = false, Order = 9)]
        public DateTime LastMethodCallTime
        {
            get { return m_lastMethodCallTime;  }
            set { m_lastMethodCallTime = value; }
        }

        /// <summary>
        /// Never left null: assigning null stores a new StatusResult, which starts at
        /// StatusCodes.Good.
        /// </summary>
        [DataMember(Name = "LastMethodReturnStatus", IsRequired = false, Order = 10)]
        public StatusResult LastMethodReturnStatus
        {
            get
            {
                return m_lastMethodReturnStatus;
            }

            set
            {
                m_lastMethodReturnStatus = value;

                if (value == null)
                {
                    m_lastMethodReturnStatus = new StatusResult();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ProgramDiagnosticDataType;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ProgramDiagnosticDataType_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ProgramDiagnosticDataType_Encoding_DefaultXml;

        /// <summary>
        /// Writes the ten members in DataMember order; the argument lists go out as arrays of
        /// Argument encodeables and the return status as one nested StatusResult.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("CreateSessionId", CreateSessionId);
            encoder.WriteString("CreateClientName", CreateClientName);
            encoder.WriteDateTime("InvocationCreationTime", InvocationCreationTime);
            encoder.WriteDateTime("LastTransitionTime", LastTransitionTime);
            encoder.WriteString("LastMethodCall", LastMethodCall);
            encoder.WriteNodeId("LastMethodSessionId", LastMethodSessionId);
            encoder.WriteEncodeableArray("LastMethodInputArguments", LastMethodInputArguments.ToArray(), typeof(Argument));
            encoder.WriteEncodeableArray("LastMethodOutputArguments", LastMethodOutputArguments.ToArray(), typeof(Argument));
            encoder.WriteDateTime("LastMethodCallTime", LastMethodCallTime);
            encoder.WriteEncodeable("LastMethodReturnStatus", LastMethodReturnStatus, typeof(StatusResult));

            encoder.PopNamespace();
        }

        /// <summary>
        /// Each argument array is cast to Argument[] and converted to ArgumentCollection before
        /// reaching its setter; the return status comes back from ReadEncodeable and is cast, and a
        /// null result becomes a Good StatusResult through the setter.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            CreateSessionId = decoder.ReadNodeId("CreateSessionId");
            CreateClientName = decoder.ReadString("CreateClientName");
            InvocationCreationTime = decoder.ReadDateTime("InvocationCreationTime");
            LastTransitionTime = decoder.ReadDateTime("LastTransitionTime");
            LastMethodCall = decoder.ReadString("LastMethodCall");
            LastMethodSessionId = decoder.ReadNodeId("LastMethodSessionId");
            LastMethodInputArguments = (ArgumentCollection)(Argument[])decoder.ReadEncodeableArray("LastMethodInputArguments", typeof(Argument));
            LastMethodOutputArguments = (ArgumentCollection)(Argument[])decoder.ReadEncodeableArray("LastMethodOutputArguments", typeof(Argument));
            LastMethodCallTime = decoder.ReadDateTime("LastMethodCallTime");
            LastMethodReturnStatus = (StatusResult)decoder.ReadEncodeable("LastMethodReturnStatus", typeof(StatusResult));

            decoder.PopNamespace();
        }

        /// <summary>
        /// Ten checks in field order; a difference in any one, for example LastMethodCallTime,
        /// returns false without looking at the rest.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ProgramDiagnosticDataType value = encodeable as ProgramDiagnosticDataType;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_createSessionId, value.m_createSessionId)) return false;
            if (!TypeUtils.IsEqual(m_createClientName, value.m_createClientName)) return false;
            if (!TypeUtils.IsEqual(m_invocationCreationTime, value.m_invocationCreationTime)) return false;
            if (!TypeUtils.IsEqual(m_lastTransitionTime, value.m_lastTransitionTime)) return false;
            if (!TypeUtils.IsEqual(m_lastMethodCall, value.m_lastMethodCall)) return false;
            if (!TypeUtils.IsEqual(m_lastMethodSessionId, value.m_lastMethodSessionId)) return false;
            if (!TypeUtils.IsEqual(m_lastMethodInputArguments, value.m_lastMethodInputArguments)) return false;
            if (!TypeUtils.IsEqual(m_lastMethodOutputArguments, value.m_lastMethodOutputArguments)) return false;
            if (!TypeUtils.IsEqual(m_lastMethodCallTime, value.m_lastMethodCallTime)) return false;
            if (!TypeUtils.IsEqual(m_lastMethodReturnStatus, value.m_lastMethodReturnStatus)) return false;

            return true;
        }

        /// <summary>
        /// All ten members are reassigned, including the two argument lists and the nested
        /// StatusResult whose references MemberwiseClone had left shared.
        /// </summary>
        public virtual object Clone()
        {
            ProgramDiagnosticDataType clone = (ProgramDiagnosticDataType)this.MemberwiseClone();

            clone.m_createSessionId = (NodeId)TypeUtils.Clone(this.m_createSessionId);
            clone.m_createClientName = (string)TypeUtils.Clone(this.m_createClientName);
            clone.m_invocationCreationTime = (DateTime)TypeUtils.Clone(this.m_invocationCreationTime);
            clone.m_lastTransitionTime = (DateTime)TypeUtils.Clone(this.m_lastTransitionTime);
            clone.m_lastMethodCall = (string)TypeUtils.Clone(this.m_lastMethodCall);
            clone.m_lastMethodSessionId = (NodeId)TypeUtils.Clone(this.m_lastMethodSessionId);
            clone.m_lastMethodInputArguments = (ArgumentCollection)TypeUtils.Clone(this.m_lastMethodInputArguments);
            clone.m_lastMethodOutputArguments = (ArgumentCollection)TypeUtils.Clone(this.m_lastMethodOutputArguments);
            clone.m_lastMethodCallTime = (DateTime)TypeUtils.Clone(this.m_lastMethodCallTime);
            clone.m_lastMethodReturnStatus = (StatusResult)TypeUtils.Clone(this.m_lastMethodReturnStatus);

            return clone;
        }
        #endregion

        #region Private Fields
        private NodeId m_createSessionId;
        private string m_createClientName;
        private DateTime m_invocationCreationTime;
        private DateTime m_lastTransitionTime;
        private string m_lastMethodCall;
        private NodeId m_lastMethodSessionId;
        private ArgumentCollection m_lastMethodInputArguments;
        private ArgumentCollection m_lastMethodOutputArguments;
        private DateTime m_lastMethodCallTime;
        private StatusResult m_lastMethodReturnStatus;
        #endregion
    }
    #endregion

    #region UserTokenSettingsDataTypeCollection Class
    /// <summary>
    /// A collection of UserTokenSettingsDataType values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUserTokenSettingsDataType", Namespace = Namespaces.OpcUaXsd, ItemName = "UserTokenSettingsDataType")]
    public class UserTokenSettingsDataTypeCollection : List<UserTokenSettingsDataType>, ICloneable
    {
        /// <summary>
        /// List wrapper that DataContract serializes as ListOfUserTokenSettingsDataType with
        /// UserTokenSettingsDataType items; the constructors pass straight to List, so a negative
        /// capacity throws ArgumentOutOfRangeException and the enumerable constructor copies
        /// element references.
        /// </summary>
        public UserTokenSettingsDataTypeCollection() {}

        public UserTokenSettingsDataTypeCollection(int capacity) : base(capacity) {}

        public UserTokenSettingsDataTypeCollection(IEnumerable<UserTokenSettingsDataType> collection) : base(collection) {}

        /// <summary>
        /// A null array becomes an empty collection, never null, so code assigning a decoded array
        /// can always call Count on the result.
        /// </summary>
        public static implicit operator UserTokenSettingsDataTypeCollection(UserTokenSettingsDataType[] values)
        {
            if (values != null)
            {
                return new UserTokenSettingsDataTypeCollection(values);
            }

            return new UserTokenSettingsDataTypeCollection();
        }

        /// <summary>
        /// Asymmetric with the implicit operator: a null collection gives a null array, while a
        /// null array gives an empty collection, so null converted to a collection and back yields
        /// an empty array.
        /// </summary>
        public static explicit operator UserTokenSettingsDataType[](UserTokenSettingsDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Builds a new list with capacity equal to Count and adds TypeUtils.Clone of each element
        /// in index order; an empty collection gives an empty clone, and a null element is handed
        /// to TypeUtils.Clone as it is.
        /// </summary>
        public object Clone()
        {
            UserTokenSettingsDataTypeCollection clone = new UserTokenSettingsDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((UserTokenSettingsDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region KeyValuePairCollection Class
    /// <summary>
    /// A collection of KeyValuePair values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfKeyValuePair", Namespace = Namespaces.OpcUaXsd, ItemName = "KeyValuePair")]
    public class KeyValuePairCollection : List<KeyValuePair>, ICloneable
    {
        /// <summary>
        /// Used by FieldMetaData.Properties; serialized as ListOfKeyValuePair with KeyValuePair
        /// items.
        /// </summary>
        public KeyValuePairCollection() {}

        public KeyValuePairCollection(int capacity) : base(capacity) {}

        public KeyValuePairCollection(IEnumerable<KeyValuePair> collection) : base(collection) {}

        /// <summary>
        /// FieldMetaData.Decode relies on this conversion for the decoded KeyValuePair[]; a null
        /// array becomes an empty collection.
        /// </summary>
        public static implicit operator KeyValuePairCollection(KeyValuePair[] values)
        {
            if (values != null)
            {
                return new KeyValuePairCollection(values);
            }

            return new KeyValuePairCollection();
        }

        /// <summary>
        /// A three-item collection gives a new three-element array holding the same KeyValuePair
        /// references.
        /// </summary>
        public static explicit operator KeyValuePair[](KeyValuePairCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Presets capacity to Count, then adds the clone of each pair in order, so clone[i] is
        /// built from this[i].
        /// </summary>
        public object Clone()
        {
            KeyValuePairCollection clone = new KeyValuePairCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((KeyValuePair)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region NameValuePairCollection Class
    /// <summary>
    /// A collection of NameValuePair values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfNameValuePair", Namespace = Namespaces.OpcUaXsd, ItemName = "NameValuePair")]
    public class NameValuePairCollection : List<NameValuePair>, ICloneable
    {
        /// <summary>
        /// NameValuePair list, serialized as ListOfNameValuePair.
        /// </summary>
        public NameValuePairCollection() {}

        public NameValuePairCollection(int capacity) : base(capacity) {}

        public NameValuePairCollection(IEnumerable<NameValuePair> collection) : base(collection) {}

        /// <summary>
        /// A null array gives an empty collection; a two-element array gives a collection holding
        /// those two references in the same order.
        /// </summary>
        public static implicit operator NameValuePairCollection(NameValuePair[] values)
        {
            if (values != null)
            {
                return new NameValuePairCollection(values);
            }

            return new NameValuePairCollection();
        }

        public static explicit operator NameValuePair[](NameValuePairCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Count and order are kept: a two-item collection yields a two-item clone whose items come
        /// from TypeUtils.Clone of the originals.
        /// </summary>
        public object Clone()
        {
            NameValuePairCollection clone = new NameValuePairCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NameValuePair)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region FieldMetaDataCollection Class
    /// <summary>
    /// A collection of FieldMetaData values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfFieldMetaData", Namespace = Namespaces.OpcUaXsd, ItemName = "FieldMetaData")]
    public class FieldMetaDataCollection : List<FieldMetaData>, ICloneable
    {
        /// <summary>
        /// Backs DataSetMetaDataType.Fields; serialized as ListOfFieldMetaData.
        /// </summary>
        public FieldMetaDataCollection() {}

        public FieldMetaDataCollection(int capacity) : base(capacity) {}

        public FieldMetaDataCollection(IEnumerable<FieldMetaData> collection) : base(collection) {}

        /// <summary>
        /// DataSetMetaDataType.DecodeCore uses this conversion on the decoded FieldMetaData[]; null
        /// gives an empty list.
        /// </summary>
        public static implicit operator FieldMetaDataCollection(FieldMetaData[] values)
        {
            if (values != null)
            {
                return new FieldMetaDataCollection(values);
            }

            return new FieldMetaDataCollection();
        }

        public static explicit operator FieldMetaData[](FieldMetaDataCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Preallocates Count slots and clones each FieldMetaData in index order.
        /// </summary>
        public object Clone()
        {
            FieldMetaDataCollection clone = new FieldMetaDataCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((FieldMetaData)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region StructureFieldDataTypeCollection Class
    /// <summary>
    /// A collection of StructureFieldDataType values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfStructureFieldDataType", Namespace = Namespaces.OpcUaXsd, ItemName = "StructureFieldDataType")]
    public class StructureFieldDataTypeCollection : List<StructureFieldDataType>, ICloneable
    {
        /// <summary>
        /// List of StructureFieldDataType, serialized as ListOfStructureFieldDataType.
        /// </summary>
        public StructureFieldDataTypeCollection() {}

        public StructureFieldDataTypeCollection(int capacity) : base(capacity) {}

        public StructureFieldDataTypeCollection(IEnumerable<StructureFieldDataType> collection) : base(collection) {}

        /// <summary>
        /// The collection holds the same StructureFieldDataType references as the array; the
        /// elements themselves are not copied.
        /// </summary>
        public static implicit operator StructureFieldDataTypeCollection(StructureFieldDataType[] values)
        {
            if (values != null)
            {
                return new StructureFieldDataTypeCollection(values);
            }

            return new StructureFieldDataTypeCollection();
        }

        public static explicit operator StructureFieldDataType[](StructureFieldDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Each element goes through TypeUtils.Clone before being added, unlike the enumerable
        /// constructor, which keeps the original references.
        /// </summary>
        public object Clone()
        {
            StructureFieldDataTypeCollection clone = new StructureFieldDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((StructureFieldDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region StructureDescriptionCollection Class
    /// <summary>
    /// A collection of StructureDescription values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfStructureDescription", Namespace = Namespaces.OpcUaXsd, ItemName = "StructureDescription")]
    public class StructureDescriptionCollection : List<StructureDescription>, ICloneable
    {
        /// <summary>
        /// List of StructureDescription, serialized as ListOfStructureDescription.
        /// </summary>
        public StructureDescriptionCollection() {}

        public StructureDescriptionCollection(int capacity) : base(capacity) {}

        public StructureDescriptionCollection(IEnumerable<StructureDescription> collection) : base(collection) {}

        /// <summary>
        /// Null yields an empty list, so the result can be enumerated without a check.
        /// </summary>
        public static implicit operator StructureDescriptionCollection(StructureDescription[] values)
        {
            if (values != null)
            {
                return new StructureDescriptionCollection(values);
            }

            return new StructureDescriptionCollection();
        }

        public static explicit operator StructureDescription[](StructureDescriptionCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// An empty source produces an empty clone whose capacity is 0.
        /// </summary>
        public object Clone()
        {
            StructureDescriptionCollection clone = new StructureDescriptionCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((StructureDescription)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region EnumDescriptionCollection Class
    /// <summary>
    /// A collection of EnumDescription values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfEnumDescription", Namespace = Namespaces.OpcUaXsd, ItemName = "EnumDescription")]
    public class EnumDescriptionCollection : List<EnumDescription>, ICloneable
    {
        /// <summary>
        /// List of EnumDescription, serialized as ListOfEnumDescription.
        /// </summary>
        public EnumDescriptionCollection() {}

        public EnumDescriptionCollection(int capacity) : base(capacity) {}

        public EnumDescriptionCollection(IEnumerable<EnumDescription> collection) : base(collection) {}

        /// <summary>
        /// Wraps the array's elements in a new list; later changes to the array do not change the
        /// collection's length.
        /// </summary>
        public static implicit operator EnumDescriptionCollection(EnumDescription[] values)
        {
            if (values != null)
            {
                return new EnumDescriptionCollection(values);
            }

            return new EnumDescriptionCollection();
        }

        public static explicit operator EnumDescription[](EnumDescriptionCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Clones each EnumDescription in order into a list presized to Count.
        /// </summary>
        public object Clone()
        {
            EnumDescriptionCollection clone = new EnumDescriptionCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((EnumDescription)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region SimpleTypeDescriptionCollection Class
    /// <summary>
    /// A collection of SimpleTypeDescription values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSimpleTypeDescription", Namespace = Namespaces.OpcUaXsd, ItemName = "SimpleTypeDescription")]
    public class SimpleTypeDescriptionCollection : List<SimpleTypeDescription>, ICloneable
    {
        /// <summary>
        /// List of SimpleTypeDescription, serialized as ListOfSimpleTypeDescription.
        /// </summary>
        public SimpleTypeDescriptionCollection() {}

        public SimpleTypeDescriptionCollection(int capacity) : base(capacity) {}

        public SimpleTypeDescriptionCollection(IEnumerable<SimpleTypeDescription> collection) : base(collection) {}

        /// <summary>
        /// Null array gives an empty collection; non-null arrays are copied element by element by
        /// reference.
        /// </summary>
        public static implicit operator SimpleTypeDescriptionCollection(SimpleTypeDescription[] values)
        {
            if (values != null)
            {
                return new SimpleTypeDescriptionCollection(values);
            }

            return new SimpleTypeDescriptionCollection();
        }

        public static explicit operator SimpleTypeDescription[](SimpleTypeDescriptionCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Same element-wise clone as the other collections, casting each TypeUtils.Clone result
        /// back to SimpleTypeDescription.
        /// </summary>
        public object Clone()
        {
            SimpleTypeDescriptionCollection clone = new SimpleTypeDescriptionCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SimpleTypeDescription)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region ActionTargetDataTypeCollection Class
    /// <summary>
    /// A collection of ActionTargetDataType values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfActionTargetDataType", Namespace = Namespaces.OpcUaXsd, ItemName = "ActionTargetDataType")]
    public class ActionTargetDataTypeCollection : List<ActionTargetDataType>, ICloneable
    {
        /// <summary>
        /// List of ActionTargetDataType, serialized as ListOfActionTargetDataType.
        /// </summary>
        public ActionTargetDataTypeCollection() {}

        public ActionTargetDataTypeCollection(int capacity) : base(capacity) {}

        public ActionTargetDataTypeCollection(IEnumerable<ActionTargetDataType> collection) : base(collection) {}

        /// <summary>
        /// A null array becomes an empty collection rather than null.
        /// </summary>
        public static implicit operator ActionTargetDataTypeCollection(ActionTargetDataType[] values)
        {
            if (values != null)
            {
                return new ActionTargetDataTypeCollection(values);
            }

            return new ActionTargetDataTypeCollection();
        }

        public static explicit operator ActionTargetDataType[](ActionTargetDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Presized to Count; each target is cloned and cast to ActionTargetDataType, so an element
        /// of another type would throw InvalidCastException at the cast.
        /// </summary>
        public object Clone()
        {
            ActionTargetDataTypeCollection clone = new ActionTargetDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ActionTargetDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region ActionMethodDataTypeCollection Class
    /// <summary>
    /// A collection of ActionMethodDataType values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfActionMethodDataType", Namespace = Namespaces.OpcUaXsd, ItemName = "ActionMethodDataType")]
    public class ActionMethodDataTypeCollection : List<ActionMethodDataType>, ICloneable
    {
        /// <summary>
        /// List of ActionMethodDataType, serialized as ListOfActionMethodDataType.
        /// </summary>
        public ActionMethodDataTypeCollection() {}

        public ActionMethodDataTypeCollection(int capacity) : base(capacity) {}

        public ActionMethodDataTypeCollection(IEnumerable<ActionMethodDataType> collection) : base(collection) {}

        public static implicit operator ActionMethodDataTypeCollection(ActionMethodDataType[] values)
        {
            if (values != null)
            {
                return new ActionMethodDataTypeCollection(values);
            }

            return new ActionMethodDataTypeCollection();
        }

        /// <summary>
        /// Returns null for a null collection and a fresh array for any other, an empty one when
        /// Count is 0.
        /// </summary>
        public static explicit operator ActionMethodDataType[](ActionMethodDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Clones each method entry in order into a new list of the same length.
        /// </summary>
        public object Clone()
        {
            ActionMethodDataTypeCollection clone = new ActionMethodDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ActionMethodDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region ServiceCertificateDataTypeCollection Class
    /// <summary>
    /// A collection of ServiceCertificateDataType values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfServiceCertificateDataType", Namespace = Namespaces.OpcUaXsd, ItemName = "ServiceCertificateDataType")]
    public class ServiceCertificateDataTypeCollection : List<ServiceCertificateDataType>, ICloneable
    {
        /// <summary>
        /// List of ServiceCertificateDataType, serialized as ListOfServiceCertificateDataType.
        /// </summary>
        public ServiceCertificateDataTypeCollection() {}

        public ServiceCertificateDataTypeCollection(int capacity) : base(capacity) {}

        public ServiceCertificateDataTypeCollection(IEnumerable<ServiceCertificateDataType> collection) : base(collection) {}

        /// <summary>
        /// A null array becomes an empty collection; a non-null one is copied by reference into the
        /// new list.
        /// </summary>
        public static implicit operator ServiceCertificateDataTypeCollection(ServiceCertificateDataType[] values)
        {
            if (values != null)
            {
                return new ServiceCertificateDataTypeCollection(values);
            }

            return new ServiceCertificateDataTypeCollection();
        }

        public static explicit operator ServiceCertificateDataType[](ServiceCertificateDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Clones each certificate entry in order; the result has the same Count as the source.
        /// </summary>
        public object Clone()
        {
            ServiceCertificateDataTypeCollection clone = new ServiceCertificateDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ServiceCertificateDataType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region DataSetFieldFlags Enumeration
    /// <summary>
    /// The flags of a field of a DataSet.
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum DataSetFieldFlags : ushort
    {
        /// <summary>
        /// EnumMember sets the DataContract text for each value: None is written as None_0 and
        /// PromotedField as PromotedField_1.
        /// </summary>
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <summary>
        /// With [Flags] and ushort storage combinations are possible in principle, but the single
        /// non-zero member means the only declared values are 0 and 1.
        /// </summary>
        [EnumMember(Value = "PromotedField_1")]
        PromotedField = 1
    }
    #endregion
}
