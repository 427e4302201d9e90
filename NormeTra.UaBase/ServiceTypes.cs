/*
 * Defines serializable message and description types for a request/response service protocol:
 * request and response headers, a fault, user token policies, application and endpoint
 * descriptions, the GetEndpoints exchange and two close requests, plus list types for three of the
 * descriptions. Each message class keeps its state in private fields and sets defaults in
 * Initialize, which runs from both the constructor and an OnDeserializing callback.
 * Collection-typed properties, and properties holding another class from this file, replace an
 * assigned null with a new empty instance. The same fields move through IEncoder/IDecoder in
 * Encode and Decode and through DataContract members with matching Order values, and they are
 * compared and copied field by field via TypeUtils. Requests carry a RequestHeader and responses a
 * ResponseHeader, and the IServiceRequest and IServiceResponse interfaces expose these headers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region RequestHeader Class
    /// <summary>
    /// The header passed with every server request.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RequestHeader : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public RequestHeader()
        {
            // Routing the constructor through Initialize means a new header and a header rebuilt
            // by the DataContract serializer start from the same defaults.
            Initialize();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this callback is the only place the
        /// defaults get applied before members are read; a member missing from the incoming XML
        /// keeps the value Initialize gave it.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Resets every field: references to null, the timestamp to DateTime.MinValue and the three
        /// counters to zero, so an unset header encodes as all-default values.
        /// </summary>
        private void Initialize()
        {
            m_authenticationToken = null;
            m_timestamp = DateTime.MinValue;
            m_requestHandle = (uint)0;
            m_returnDiagnostics = (uint)0;
            m_auditEntryId = null;
            m_timeoutHint = (uint)0;
            m_additionalHeader = null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The Order values 1 to 7 follow the sequence Encode writes, so the DataContract form and
        /// the encoder form list members the same way; renumber both together if a member is added.
        /// </summary>
        [DataMember(Name = "AuthenticationToken", IsRequired = false, Order = 1)]
        public NodeId AuthenticationToken
        {
            get { return m_authenticationToken;  }
            set { m_authenticationToken = value; }
        }

        [DataMember(Name = "Timestamp", IsRequired = false, Order = 2)]
        public DateTime Timestamp
        {
            get { return m_timestamp;  }
            set { m_timestamp = value; }
        }

        [DataMember(Name = "RequestHandle", IsRequired = false, Order = 3)]
        public uint RequestHandle
        {
            get { return m_requestHandle;  }
            set { m_requestHandle = value; }
        }

        [DataMember(Name = "ReturnDiagnostics", IsRequired = false, Order = 4)]
        public uint ReturnDiagnostics
        {
            get { return m_returnDiagnostics;  }
            set { m_returnDiagnostics = value; }
        }

        [DataMember(Name = "AuditEntryId", IsRequired = false, Order = 5)]
        public string AuditEntryId
        {
            get { return m_auditEntryId;  }
            set { m_auditEntryId = value; }
        }

        [DataMember(Name = "TimeoutHint", IsRequired = false, Order = 6)]
        public uint TimeoutHint
        {
            get { return m_timeoutHint;  }
            set { m_timeoutHint = value; }
        }

        [DataMember(Name = "AdditionalHeader", IsRequired = false, Order = 7)]
        public ExtensionObject AdditionalHeader
        {
            get { return m_additionalHeader;  }
            set { m_additionalHeader = value; }
        }

        #endregion

        #region IEncodeable Members
        /// <summary>
        /// These three ids name the data type and its binary and XML encodings; an encoder or
        /// decoder can use them to tag or look up this class.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.RequestHeader;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.RequestHeader_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.RequestHeader_Encoding_DefaultXml;

        /// <summary>
        /// Writes the seven fields between a matching PushNamespace/PopNamespace pair, so the field
        /// names are qualified by the OpcUaXsd namespace and the encoder's previous namespace is
        /// restored afterwards.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            // Decode reads these fields under the same names in the same order; reordering or
            // renaming one side without the other breaks round trips.
            encoder.WriteNodeId("AuthenticationToken", AuthenticationToken);
            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteUInt32("RequestHandle", RequestHandle);
            encoder.WriteUInt32("ReturnDiagnostics", ReturnDiagnostics);
            encoder.WriteString("AuditEntryId", AuditEntryId);
            encoder.WriteUInt32("TimeoutHint", TimeoutHint);
            encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, which is equivalent here because
        /// none of this class's setters do more than store the value.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            AuthenticationToken = decoder.ReadNodeId("AuthenticationToken");
            Timestamp = decoder.ReadDateTime("Timestamp");
            RequestHandle = decoder.ReadUInt32("RequestHandle");
            ReturnDiagnostics = decoder.ReadUInt32("ReturnDiagnostics");
            AuditEntryId = decoder.ReadString("AuditEntryId");
            TimeoutHint = decoder.ReadUInt32("TimeoutHint");
            AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Reference equality is checked first so comparing an object with itself costs no field
        /// comparisons.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // The 'as' cast yields null for a null argument or any other type, both of which make
            // the result false; a derived instance passes and is compared only on these fields.
            RequestHeader value = encodeable as RequestHeader;

            if (value == null)
            {
                return false;
            }

            // Fields are compared one by one and the first mismatch returns false; a field added
            // to the class must also be added here or it will be ignored.
            if (!TypeUtils.IsEqual(m_authenticationToken, value.m_authenticationToken)) return false;
            if (!TypeUtils.IsEqual(m_timestamp, value.m_timestamp)) return false;
            if (!TypeUtils.IsEqual(m_requestHandle, value.m_requestHandle)) return false;
            if (!TypeUtils.IsEqual(m_returnDiagnostics, value.m_returnDiagnostics)) return false;
            if (!TypeUtils.IsEqual(m_auditEntryId, value.m_auditEntryId)) return false;
            if (!TypeUtils.IsEqual(m_timeoutHint, value.m_timeoutHint)) return false;
            if (!TypeUtils.IsEqual(m_additionalHeader, value.m_additionalHeader)) return false;

            return true;
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies every field; the lines below then replace each one with the
            // result of TypeUtils.Clone, so what the clone shares with the original depends on
            // that helper.
            RequestHeader clone = (RequestHeader)this.MemberwiseClone();

            clone.m_authenticationToken = (NodeId)TypeUtils.Clone(this.m_authenticationToken);
            // Value-typed fields such as this DateTime are boxed into the call and unboxed by the
            // cast, so the cast type must match the field type exactly or the cast throws.
            clone.m_timestamp = (DateTime)TypeUtils.Clone(this.m_timestamp);
            clone.m_requestHandle = (uint)TypeUtils.Clone(this.m_requestHandle);
            clone.m_returnDiagnostics = (uint)TypeUtils.Clone(this.m_returnDiagnostics);
            clone.m_auditEntryId = (string)TypeUtils.Clone(this.m_auditEntryId);
            clone.m_timeoutHint = (uint)TypeUtils.Clone(this.m_timeoutHint);
            clone.m_additionalHeader = (ExtensionObject)TypeUtils.Clone(this.m_additionalHeader);

            return clone;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The properties above are plain wrappers over these fields; DataContract serializes
        /// through the properties, while IsEqual and Clone read the fields directly.
        /// </summary>
        private NodeId m_authenticationToken;
        private DateTime m_timestamp;
        private uint m_requestHandle;
        private uint m_returnDiagnostics;
        private string m_auditEntryId;
        private uint m_timeoutHint;
        private ExtensionObject m_additionalHeader;
        #endregion
    }
    #endregion

    #region ResponseHeader Class
    /// <summary>
    /// The header returned with every server response.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ResponseHeader : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ResponseHeader()
        {
            // As with RequestHeader, the constructor and the deserialization callback share one
            // Initialize so both paths start with the same defaults.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // ServiceResult starts as StatusCodes.Good and StringTable as an empty collection, so
            // a freshly built response header reports success and has a usable string table.
            m_timestamp = DateTime.MinValue;
            m_requestHandle = (uint)0;
            m_serviceResult = StatusCodes.Good;
            m_serviceDiagnostics = null;
            m_stringTable = new StringCollection();
            m_additionalHeader = null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "Timestamp", IsRequired = false, Order = 1)]
        public DateTime Timestamp
        {
            get { return m_timestamp;  }
            set { m_timestamp = value; }
        }

        [DataMember(Name = "RequestHandle", IsRequired = false, Order = 2)]
        public uint RequestHandle
        {
            get { return m_requestHandle;  }
            set { m_requestHandle = value; }
        }

        [DataMember(Name = "ServiceResult", IsRequired = false, Order = 3)]
        public StatusCode ServiceResult
        {
            get { return m_serviceResult;  }
            set { m_serviceResult = value; }
        }

        [DataMember(Name = "ServiceDiagnostics", IsRequired = false, Order = 4)]
        public DiagnosticInfo ServiceDiagnostics
        {
            get { return m_serviceDiagnostics;  }
            set { m_serviceDiagnostics = value; }
        }

        /// <summary>
        /// The getter returns the live collection, so callers may add entries to it directly rather
        /// than replacing it.
        /// </summary>
        [DataMember(Name = "StringTable", IsRequired = false, Order = 5)]
        public StringCollection StringTable
        {
            get
            {
                return m_stringTable;
            }

            // Storing the value first and then overwriting it on null keeps the field non-null
            // after any assignment; for example, a decoder returning null for an absent array
            // leaves an empty StringCollection.
            set
            {
                m_stringTable = value;

                if (value == null)
                {
                    m_stringTable = new StringCollection();
                }
            }
        }

        [DataMember(Name = "AdditionalHeader", IsRequired = false, Order = 6)]
        public ExtensionObject AdditionalHeader
        {
            get { return m_additionalHeader;  }
            set { m_additionalHeader = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ResponseHeader;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ResponseHeader_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ResponseHeader_Encoding_DefaultXml;

        /// <summary>
        /// Writes six fields in Order 1 to 6; StringTable is passed as the collection itself to
        /// WriteStringArray.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteUInt32("RequestHandle", RequestHandle);
            encoder.WriteStatusCode("ServiceResult", ServiceResult);
            encoder.WriteDiagnosticInfo("ServiceDiagnostics", ServiceDiagnostics);
            encoder.WriteStringArray("StringTable", StringTable);
            encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Timestamp = decoder.ReadDateTime("Timestamp");
            RequestHandle = decoder.ReadUInt32("RequestHandle");
            ServiceResult = decoder.ReadStatusCode("ServiceResult");
            ServiceDiagnostics = decoder.ReadDiagnosticInfo("ServiceDiagnostics");
            // The setter turns a null read result into an empty collection, so code after Decode
            // can use StringTable without a null check.
            StringTable = decoder.ReadStringArray("StringTable");
            AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ResponseHeader value = encodeable as ResponseHeader;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_timestamp, value.m_timestamp)) return false;
            if (!TypeUtils.IsEqual(m_requestHandle, value.m_requestHandle)) return false;
            if (!TypeUtils.IsEqual(m_serviceResult, value.m_serviceResult)) return false;
            if (!TypeUtils.IsEqual(m_serviceDiagnostics, value.m_serviceDiagnostics)) return false;
            // Two headers that both hold empty string tables compare only as equal as
            // TypeUtils.IsEqual judges two empty collections.
            if (!TypeUtils.IsEqual(m_stringTable, value.m_stringTable)) return false;
            if (!TypeUtils.IsEqual(m_additionalHeader, value.m_additionalHeader)) return false;

            return true;
        }

        public virtual object Clone()
        {
            // The same pattern as RequestHeader: a shallow copy first, then each field replaced
            // through TypeUtils.Clone and cast back to its declared type.
            ResponseHeader clone = (ResponseHeader)this.MemberwiseClone();

            clone.m_timestamp = (DateTime)TypeUtils.Clone(this.m_timestamp);
            clone.m_requestHandle = (uint)TypeUtils.Clone(this.m_requestHandle);
            clone.m_serviceResult = (StatusCode)TypeUtils.Clone(this.m_serviceResult);
            clone.m_serviceDiagnostics = (DiagnosticInfo)TypeUtils.Clone(this.m_serviceDiagnostics);
            clone.m_stringTable = (StringCollection)TypeUtils.Clone(this.m_stringTable);
            clone.m_additionalHeader = (ExtensionObject)TypeUtils.Clone(this.m_additionalHeader);

            return clone;
        }
        #endregion

        #region Private Fields
        private DateTime m_timestamp;
        private uint m_requestHandle;
        private StatusCode m_serviceResult;
        private DiagnosticInfo m_serviceDiagnostics;
        private StringCollection m_stringTable;
        private ExtensionObject m_additionalHeader;
        #endregion
    }
    #endregion

    #region ServiceFault Class
    /// <summary>
    /// The response returned by all services when there is a service level error.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ServiceFault : IEncodeable, ICloneable, IServiceResponse
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ServiceFault()
        {
            // A fault created here already carries a ResponseHeader with a Good result; a caller
            // reporting an error sets ServiceResult on that header.
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Creating the header here means ResponseHeader is non-null straight after
            // construction and after DataContract deserialization begins.
            m_responseHeader = new ResponseHeader();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
        public ResponseHeader ResponseHeader
        {
            get
            {
                return m_responseHeader;
            }

            // Assigning null yields a new default ResponseHeader, so encoding a fault never passes
            // a null header to WriteEncodeable through this property.
            set
            {
                m_responseHeader = value;

                if (value == null)
                {
                    m_responseHeader = new ResponseHeader();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ServiceFault;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ServiceFault_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ServiceFault_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            // The nested header is written as an encodeable of the declared type ResponseHeader,
            // and Decode reads it back with the same type argument.
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            // The read result is cast to ResponseHeader; a null result passes through the setter
            // and is swapped for a default header.
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ServiceFault value = encodeable as ServiceFault;

            if (value == null)
            {
                return false;
            }

            // Equality of two faults rests entirely on their headers, compared by
            // TypeUtils.IsEqual.
            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;

            return true;
        }

        public virtual object Clone()
        {
            ServiceFault clone = (ServiceFault)this.MemberwiseClone();

            // Only the header needs replacing after MemberwiseClone because it is the sole field.
            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);

            return clone;
        }
        #endregion

        #region Private Fields
        private ResponseHeader m_responseHeader;
        #endregion
    }
    #endregion

    #region UserTokenPolicy Class
    /// <summary>
    /// Describes a user token that can be used with a server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UserTokenPolicy : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public UserTokenPolicy()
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
            // All text fields start null and TokenType starts at the enum member whose value is
            // zero.
            m_policyId = null;
            // Casting zero gives the enum's zero value whether or not UserTokenType declares a
            // member for it.
            m_tokenType = (UserTokenType)0;
            m_issuedTokenType = null;
            m_issuerEndpointUrl = null;
            m_securityPolicyUri = null;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "PolicyId", IsRequired = false, Order = 1)]
        public string PolicyId
        {
            get { return m_policyId;  }
            set { m_policyId = value; }
        }

        [DataMember(Name = "TokenType", IsRequired = false, Order = 2)]
        public UserTokenType TokenType
        {
            get { return m_tokenType;  }
            set { m_tokenType = value; }
        }

        [DataMember(Name = "IssuedTokenType", IsRequired = false, Order = 3)]
        public string IssuedTokenType
        {
            get { return m_issuedTokenType;  }
            set { m_issuedTokenType = value; }
        }

        [DataMember(Name = "IssuerEndpointUrl", IsRequired = false, Order = 4)]
        public string IssuerEndpointUrl
        {
            get { return m_issuerEndpointUrl;  }
            set { m_issuerEndpointUrl = value; }
        }

        [DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 5)]
        public string SecurityPolicyUri
        {
            get { return m_securityPolicyUri;  }
            set { m_securityPolicyUri = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.UserTokenPolicy;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.UserTokenPolicy_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.UserTokenPolicy_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("PolicyId", PolicyId);
            // The token type goes through WriteEnumerated, and Decode reverses it with
            // ReadEnumerated plus a cast, so both sides must agree on the UserTokenType enum.
            encoder.WriteEnumerated("TokenType", TokenType);
            encoder.WriteString("IssuedTokenType", IssuedTokenType);
            encoder.WriteString("IssuerEndpointUrl", IssuerEndpointUrl);
            encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            PolicyId = decoder.ReadString("PolicyId");
            // ReadEnumerated is given typeof(UserTokenType) and its result is cast to that enum;
            // passing a different type here would make the cast fail.
            TokenType = (UserTokenType)decoder.ReadEnumerated("TokenType", typeof(UserTokenType));
            IssuedTokenType = decoder.ReadString("IssuedTokenType");
            IssuerEndpointUrl = decoder.ReadString("IssuerEndpointUrl");
            SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            UserTokenPolicy value = encodeable as UserTokenPolicy;

            if (value == null)
            {
                return false;
            }

            // The five fields are compared in declaration order; the string fields rely on
            // TypeUtils.IsEqual for how null and empty strings compare.
            if (!TypeUtils.IsEqual(m_policyId, value.m_policyId)) return false;
            if (!TypeUtils.IsEqual(m_tokenType, value.m_tokenType)) return false;
            if (!TypeUtils.IsEqual(m_issuedTokenType, value.m_issuedTokenType)) return false;
            if (!TypeUtils.IsEqual(m_issuerEndpointUrl, value.m_issuerEndpointUrl)) return false;
            if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;

            return true;
        }

        public virtual object Clone()
        {
            UserTokenPolicy clone = (UserTokenPolicy)this.MemberwiseClone();

            clone.m_policyId = (string)TypeUtils.Clone(this.m_policyId);
            // The enum field is boxed into TypeUtils.Clone and unboxed by the cast, as with the
            // other value-typed fields in this file.
            clone.m_tokenType = (UserTokenType)TypeUtils.Clone(this.m_tokenType);
            clone.m_issuedTokenType = (string)TypeUtils.Clone(this.m_issuedTokenType);
            clone.m_issuerEndpointUrl = (string)TypeUtils.Clone(this.m_issuerEndpointUrl);
            clone.m_securityPolicyUri = (string)TypeUtils.Clone(this.m_securityPolicyUri);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_policyId;
        private UserTokenType m_tokenType;
        private string m_issuedTokenType;
        private string m_issuerEndpointUrl;
        private string m_securityPolicyUri;
        #endregion
    }
    #endregion

    #region ApplicationDescription Class
    /// <summary>
    /// Describes an application and how to find it.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ApplicationDescription : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ApplicationDescription()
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
            // Strings and ApplicationName start null, ApplicationType at its zero value, and
            // DiscoveryUrls as an empty collection, the only field guaranteed non-null.
            m_applicationUri = null;
            m_productUri = null;
            m_applicationName = null;
            m_applicationType = (ApplicationType)0;
            m_gatewayServerUri = null;
            m_discoveryProfileUri = null;
            m_discoveryUrls = new StringCollection();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "ApplicationUri", IsRequired = false, Order = 1)]
        public string ApplicationUri
        {
            get { return m_applicationUri;  }
            set { m_applicationUri = value; }
        }

        [DataMember(Name = "ProductUri", IsRequired = false, Order = 2)]
        public string ProductUri
        {
            get { return m_productUri;  }
            set { m_productUri = value; }
        }

        [DataMember(Name = "ApplicationName", IsRequired = false, Order = 3)]
        public LocalizedText ApplicationName
        {
            get { return m_applicationName;  }
            set { m_applicationName = value; }
        }

        /// <summary>
        /// The property and its enum type share the name ApplicationType; inside this class the
        /// name in the setter refers to the property, while the cast in Decode names the enum type.
        /// </summary>
        [DataMember(Name = "ApplicationType", IsRequired = false, Order = 4)]
        public ApplicationType ApplicationType
        {
            get { return m_applicationType;  }
            set { m_applicationType = value; }
        }

        [DataMember(Name = "GatewayServerUri", IsRequired = false, Order = 5)]
        public string GatewayServerUri
        {
            get { return m_gatewayServerUri;  }
            set { m_gatewayServerUri = value; }
        }

        [DataMember(Name = "DiscoveryProfileUri", IsRequired = false, Order = 6)]
        public string DiscoveryProfileUri
        {
            get { return m_discoveryProfileUri;  }
            set { m_discoveryProfileUri = value; }
        }

        [DataMember(Name = "DiscoveryUrls", IsRequired = false, Order = 7)]
        public StringCollection DiscoveryUrls
        {
            get
            {
                return m_discoveryUrls;
            }

            // Like the other collection setters, a null assignment is replaced by an empty
            // StringCollection so Encode can always pass a collection to WriteStringArray.
            set
            {
                m_discoveryUrls = value;

                if (value == null)
                {
                    m_discoveryUrls = new StringCollection();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.ApplicationDescription;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ApplicationDescription_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ApplicationDescription_Encoding_DefaultXml;

        /// <summary>
        /// Seven fields are written in Order 1 to 7, mixing strings, localized text, an enumerated
        /// value and a string array.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("ApplicationUri", ApplicationUri);
            encoder.WriteString("ProductUri", ProductUri);
            encoder.WriteLocalizedText("ApplicationName", ApplicationName);
            encoder.WriteEnumerated("ApplicationType", ApplicationType);
            encoder.WriteString("GatewayServerUri", GatewayServerUri);
            encoder.WriteString("DiscoveryProfileUri", DiscoveryProfileUri);
            encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            ApplicationUri = decoder.ReadString("ApplicationUri");
            ProductUri = decoder.ReadString("ProductUri");
            ApplicationName = decoder.ReadLocalizedText("ApplicationName");
            // The decoded enum value is cast with the enum type name, which C# resolves to the
            // type here because the name is used in a cast and a typeof expression.
            ApplicationType = (ApplicationType)decoder.ReadEnumerated("ApplicationType", typeof(ApplicationType));
            GatewayServerUri = decoder.ReadString("GatewayServerUri");
            DiscoveryProfileUri = decoder.ReadString("DiscoveryProfileUri");
            // A missing or null DiscoveryUrls array comes back through the setter as an empty
            // collection.
            DiscoveryUrls = decoder.ReadStringArray("DiscoveryUrls");

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ApplicationDescription value = encodeable as ApplicationDescription;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_applicationUri, value.m_applicationUri)) return false;
            if (!TypeUtils.IsEqual(m_productUri, value.m_productUri)) return false;
            if (!TypeUtils.IsEqual(m_applicationName, value.m_applicationName)) return false;
            if (!TypeUtils.IsEqual(m_applicationType, value.m_applicationType)) return false;
            if (!TypeUtils.IsEqual(m_gatewayServerUri, value.m_gatewayServerUri)) return false;
            if (!TypeUtils.IsEqual(m_discoveryProfileUri, value.m_discoveryProfileUri)) return false;
            // The URL lists are compared as whole collections through TypeUtils.IsEqual, so
            // whether order matters is decided by that helper.
            if (!TypeUtils.IsEqual(m_discoveryUrls, value.m_discoveryUrls)) return false;

            return true;
        }

        public virtual object Clone()
        {
            ApplicationDescription clone = (ApplicationDescription)this.MemberwiseClone();

            clone.m_applicationUri = (string)TypeUtils.Clone(this.m_applicationUri);
            clone.m_productUri = (string)TypeUtils.Clone(this.m_productUri);
            clone.m_applicationName = (LocalizedText)TypeUtils.Clone(this.m_applicationName);
            clone.m_applicationType = (ApplicationType)TypeUtils.Clone(this.m_applicationType);
            clone.m_gatewayServerUri = (string)TypeUtils.Clone(this.m_gatewayServerUri);
            clone.m_discoveryProfileUri = (string)TypeUtils.Clone(this.m_discoveryProfileUri);
            // The collection is cloned through TypeUtils.Clone; StringCollection's own cloning
            // behaviour, if it has one, decides whether the strings are shared.
            clone.m_discoveryUrls = (StringCollection)TypeUtils.Clone(this.m_discoveryUrls);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_applicationUri;
        private string m_productUri;
        private LocalizedText m_applicationName;
        private ApplicationType m_applicationType;
        private string m_gatewayServerUri;
        private string m_discoveryProfileUri;
        private StringCollection m_discoveryUrls;
        #endregion
    }
    #endregion

    #region EndpointDescription Class
    /// <summary>
    /// The description of a endpoint that can be used to access a server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EndpointDescription : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public EndpointDescription()
        {
            Initialize();
        }

        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Server and UserIdentityTokens are created here and kept non-null by their setters;
        /// EndpointUrl, certificate and policy URI start null, SecurityMode at zero and
        /// SecurityLevel at 0.
        /// </summary>
        private void Initialize()
        {
            m_endpointUrl = null;
            m_server = new ApplicationDescription();
            m_serverCertificate = null;
            m_securityMode = (MessageSecurityMode)0;
            m_securityPolicyUri = null;
            m_userIdentityTokens = new UserTokenPolicyCollection();
            m_transportProfileUri = null;
            m_securityLevel = (byte)0;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "EndpointUrl", IsRequired = false, Order = 1)]
        public string EndpointUrl
        {
            get { return m_endpointUrl;  }
            set { m_endpointUrl = value; }
        }

        [DataMember(Name = "Server", IsRequired = false, Order = 2)]
        public ApplicationDescription Server
        {
            get
            {
                return m_server;
            }

            // A null Server becomes a new default ApplicationDescription, so Encode can hand
            // Server to WriteEncodeable without a null check.
            set
            {
                m_server = value;

                if (value == null)
                {
                    m_server = new ApplicationDescription();
                }
            }
        }

        /// <summary>
        /// The certificate is held as the byte array given, with no copy and no null replacement,
        /// so changes to the caller's array show through this property.
        /// </summary>
        [DataMember(Name = "ServerCertificate", IsRequired = false, Order = 3)]
        public byte[] ServerCertificate
        {
            get { return m_serverCertificate;  }
            set { m_serverCertificate = value; }
        }

        [DataMember(Name = "SecurityMode", IsRequired = false, Order = 4)]
        public MessageSecurityMode SecurityMode
        {
            get { return m_securityMode;  }
            set { m_securityMode = value; }
        }

        [DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 5)]
        public string SecurityPolicyUri
        {
            get { return m_securityPolicyUri;  }
            set { m_securityPolicyUri = value; }
        }

        [DataMember(Name = "UserIdentityTokens", IsRequired = false, Order = 6)]
        public UserTokenPolicyCollection UserIdentityTokens
        {
            get
            {
                return m_userIdentityTokens;
            }

            set
            {
                m_userIdentityTokens = value;

                if (value == null)
                {
                    m_userIdentityTokens = new UserTokenPolicyCollection();
                }
            }
        }

        [DataMember(Name = "TransportProfileUri", IsRequired = false, Order = 7)]
        public string TransportProfileUri
        {
            get { return m_transportProfileUri;  }
            set { m_transportProfileUri = value; }
        }

        /// <summary>
        /// SecurityLevel is a single byte, so it ranges 0 to 255; it starts at 0.
        /// </summary>
        [DataMember(Name = "SecurityLevel", IsRequired = false, Order = 8)]
        public byte SecurityLevel
        {
            get { return m_securityLevel;  }
            set { m_securityLevel = value; }
        }

        /// <summary>
        /// Data the application keeps with the endpoint (the endpoint configuration it was made from); not encoded.
        /// </summary>
        public object UserData { get; set; }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.EndpointDescription;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.EndpointDescription_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.EndpointDescription_Encoding_DefaultXml;

        /// <summary>
        /// Writes eight fields in DataMember order; the UserData property is not written, so it
        /// does not survive encoding and decoding.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("EndpointUrl", EndpointUrl);
            // The nested application description is written as an encodeable of type
            // ApplicationDescription; Decode reads it back with the same type and casts the
            // result.
            encoder.WriteEncodeable("Server", Server, typeof(ApplicationDescription));
            encoder.WriteByteString("ServerCertificate", ServerCertificate);
            encoder.WriteEnumerated("SecurityMode", SecurityMode);
            encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
            // The collection is flattened to an array for WriteEncodeableArray; this relies on the
            // setter having kept UserIdentityTokens non-null.
            encoder.WriteEncodeableArray("UserIdentityTokens", UserIdentityTokens.ToArray(), typeof(UserTokenPolicy));
            encoder.WriteString("TransportProfileUri", TransportProfileUri);
            // WriteByte and ReadByte carry the full byte range, so levels 0 to 255 round-trip
            // unchanged.
            encoder.WriteByte("SecurityLevel", SecurityLevel);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            EndpointUrl = decoder.ReadString("EndpointUrl");
            Server = (ApplicationDescription)decoder.ReadEncodeable("Server", typeof(ApplicationDescription));
            ServerCertificate = decoder.ReadByteString("ServerCertificate");
            SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
            SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
            // The read result is first cast to UserTokenPolicy[] and then converted by the
            // implicit operator; a null array becomes an empty UserTokenPolicyCollection, and a
            // non-null one is copied into a new collection.
            UserIdentityTokens = (UserTokenPolicyCollection)(UserTokenPolicy[])decoder.ReadEncodeableArray("UserIdentityTokens", typeof(UserTokenPolicy));
            TransportProfileUri = decoder.ReadString("TransportProfileUri");
            SecurityLevel = decoder.ReadByte("SecurityLevel");

            decoder.PopNamespace();
        }

        /// <summary>
        /// UserData is not compared, so two endpoints that differ only in UserData are equal here.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            EndpointDescription value = encodeable as EndpointDescription;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
            if (!TypeUtils.IsEqual(m_server, value.m_server)) return false;
            if (!TypeUtils.IsEqual(m_serverCertificate, value.m_serverCertificate)) return false;
            if (!TypeUtils.IsEqual(m_securityMode, value.m_securityMode)) return false;
            if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;
            if (!TypeUtils.IsEqual(m_userIdentityTokens, value.m_userIdentityTokens)) return false;
            if (!TypeUtils.IsEqual(m_transportProfileUri, value.m_transportProfileUri)) return false;
            if (!TypeUtils.IsEqual(m_securityLevel, value.m_securityLevel)) return false;

            return true;
        }

        public virtual object Clone()
        {
            // MemberwiseClone also copies the backing field of UserData, so the clone refers to
            // the same UserData object as the original; only the fields listed below are replaced.
            EndpointDescription clone = (EndpointDescription)this.MemberwiseClone();

            clone.m_endpointUrl = (string)TypeUtils.Clone(this.m_endpointUrl);
            clone.m_server = (ApplicationDescription)TypeUtils.Clone(this.m_server);
            // The certificate array goes through TypeUtils.Clone and a cast to byte[]; whether the
            // bytes are duplicated depends on that helper.
            clone.m_serverCertificate = (byte[])TypeUtils.Clone(this.m_serverCertificate);
            clone.m_securityMode = (MessageSecurityMode)TypeUtils.Clone(this.m_securityMode);
            clone.m_securityPolicyUri = (string)TypeUtils.Clone(this.m_securityPolicyUri);
            // The policy list is cloned as a whole; UserTokenPolicyCollection.Clone, if that is
            // what TypeUtils calls, clones each policy in turn.
            clone.m_userIdentityTokens = (UserTokenPolicyCollection)TypeUtils.Clone(this.m_userIdentityTokens);
            clone.m_transportProfileUri = (string)TypeUtils.Clone(this.m_transportProfileUri);
            clone.m_securityLevel = (byte)TypeUtils.Clone(this.m_securityLevel);

            return clone;
        }
        #endregion

        #region Private Fields
        private string m_endpointUrl;
        private ApplicationDescription m_server;
        private byte[] m_serverCertificate;
        private MessageSecurityMode m_securityMode;
        private string m_securityPolicyUri;
        private UserTokenPolicyCollection m_userIdentityTokens;
        private string m_transportProfileUri;
        private byte m_securityLevel;
        #endregion
    }
    #endregion

    #region GetEndpointsRequest Class
    /// <summary>
    /// Gets the endpoints used by the server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class GetEndpointsRequest : IEncodeable, ICloneable, IServiceRequest
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public GetEndpointsRequest()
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
            // A new request has an empty header, a null endpoint URL and empty locale and profile
            // lists.
            m_requestHeader = new RequestHeader();
            m_endpointUrl = null;
            m_localeIds = new StringCollection();
            m_profileUris = new StringCollection();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
        public RequestHeader RequestHeader
        {
            get
            {
                return m_requestHeader;
            }

            // A null RequestHeader is replaced by a default one, which also keeps the
            // IServiceRequest property non-null for callers going through the interface.
            set
            {
                m_requestHeader = value;

                if (value == null)
                {
                    m_requestHeader = new RequestHeader();
                }
            }
        }

        [DataMember(Name = "EndpointUrl", IsRequired = false, Order = 2)]
        public string EndpointUrl
        {
            get { return m_endpointUrl;  }
            set { m_endpointUrl = value; }
        }

        [DataMember(Name = "LocaleIds", IsRequired = false, Order = 3)]
        public StringCollection LocaleIds
        {
            get
            {
                return m_localeIds;
            }

            // Empty and null are folded together: assigning null leaves an empty StringCollection,
            // so encoding then writes an empty array rather than a null one.
            set
            {
                m_localeIds = value;

                if (value == null)
                {
                    m_localeIds = new StringCollection();
                }
            }
        }

        [DataMember(Name = "ProfileUris", IsRequired = false, Order = 4)]
        public StringCollection ProfileUris
        {
            get
            {
                return m_profileUris;
            }

            set
            {
                m_profileUris = value;

                if (value == null)
                {
                    m_profileUris = new StringCollection();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.GetEndpointsRequest;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.GetEndpointsRequest_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.GetEndpointsRequest_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            // The header is written first as a nested encodeable, matching Order 1, followed by
            // the URL and the two string lists.
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            encoder.WriteString("EndpointUrl", EndpointUrl);
            encoder.WriteStringArray("LocaleIds", LocaleIds);
            encoder.WriteStringArray("ProfileUris", ProfileUris);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            // Reads happen in the same sequence as Encode wrote them; the header cast expects a
            // RequestHeader or null.
            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            EndpointUrl = decoder.ReadString("EndpointUrl");
            // Both string lists go through their setters, so an absent array in the input leaves
            // an empty collection.
            LocaleIds = decoder.ReadStringArray("LocaleIds");
            ProfileUris = decoder.ReadStringArray("ProfileUris");

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            GetEndpointsRequest value = encodeable as GetEndpointsRequest;

            if (value == null)
            {
                return false;
            }

            // The header takes part in equality, so two otherwise identical requests with
            // different request handles or timestamps compare unequal.
            if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
            if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
            if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
            if (!TypeUtils.IsEqual(m_profileUris, value.m_profileUris)) return false;

            return true;
        }

        public virtual object Clone()
        {
            GetEndpointsRequest clone = (GetEndpointsRequest)this.MemberwiseClone();

            // Clone replaces the header and both lists through TypeUtils.Clone after
            // MemberwiseClone, so all four fields are reassigned.
            clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
            clone.m_endpointUrl = (string)TypeUtils.Clone(this.m_endpointUrl);
            clone.m_localeIds = (StringCollection)TypeUtils.Clone(this.m_localeIds);
            clone.m_profileUris = (StringCollection)TypeUtils.Clone(this.m_profileUris);

            return clone;
        }
        #endregion

        #region Private Fields
        private RequestHeader m_requestHeader;
        private string m_endpointUrl;
        private StringCollection m_localeIds;
        private StringCollection m_profileUris;
        #endregion
    }
    #endregion

    #region GetEndpointsResponse Class
    /// <summary>
    /// The response to a GetEndpoints request.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class GetEndpointsResponse : IEncodeable, ICloneable, IServiceResponse
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public GetEndpointsResponse()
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
            // The response starts with a default header whose ServiceResult is Good and an empty
            // endpoint list.
            m_responseHeader = new ResponseHeader();
            m_endpoints = new EndpointDescriptionCollection();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
        public ResponseHeader ResponseHeader
        {
            get
            {
                return m_responseHeader;
            }

            set
            {
                m_responseHeader = value;

                if (value == null)
                {
                    m_responseHeader = new ResponseHeader();
                }
            }
        }

        [DataMember(Name = "Endpoints", IsRequired = false, Order = 2)]
        public EndpointDescriptionCollection Endpoints
        {
            get
            {
                return m_endpoints;
            }

            // Null becomes an empty EndpointDescriptionCollection, which Encode depends on when it
            // calls Endpoints.ToArray().
            set
            {
                m_endpoints = value;

                if (value == null)
                {
                    m_endpoints = new EndpointDescriptionCollection();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.GetEndpointsResponse;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.GetEndpointsResponse_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.GetEndpointsResponse_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            // Each endpoint is written as an encodeable of type EndpointDescription, whose own
            // Encode writes its eight fields.
            encoder.WriteEncodeableArray("Endpoints", Endpoints.ToArray(), typeof(EndpointDescription));

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            // The array is cast to EndpointDescription[] and converted by the implicit operator;
            // for example, a null array gives an empty list and a two-element array gives a new
            // list of those two endpoints.
            Endpoints = (EndpointDescriptionCollection)(EndpointDescription[])decoder.ReadEncodeableArray("Endpoints", typeof(EndpointDescription));

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            GetEndpointsResponse value = encodeable as GetEndpointsResponse;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
            // Endpoints are compared as a list through TypeUtils.IsEqual; IsEquivalentTo is the
            // order-independent alternative defined below.
            if (!TypeUtils.IsEqual(m_endpoints, value.m_endpoints)) return false;

            return true;
        }

        public virtual object Clone()
        {
            GetEndpointsResponse clone = (GetEndpointsResponse)this.MemberwiseClone();

            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
            // The endpoint list is cloned as a whole; the collection's Clone, if used, clones each
            // endpoint one by one.
            clone.m_endpoints = (EndpointDescriptionCollection)TypeUtils.Clone(this.m_endpoints);

            return clone;
        }
        #endregion

        #region Private Fields
        private ResponseHeader m_responseHeader;
        private EndpointDescriptionCollection m_endpoints;
        #endregion
    }
    #endregion

    #region CloseSecureChannelRequest Class
    /// <summary>
    /// Closes a secure channel.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CloseSecureChannelRequest : IEncodeable, ICloneable, IServiceRequest
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public CloseSecureChannelRequest()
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
            // The request carries nothing beyond its header, which starts as a default
            // RequestHeader.
            m_requestHeader = new RequestHeader();
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
        public RequestHeader RequestHeader
        {
            get
            {
                return m_requestHeader;
            }

            set
            {
                m_requestHeader = value;

                if (value == null)
                {
                    m_requestHeader = new RequestHeader();
                }
            }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.CloseSecureChannelRequest;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.CloseSecureChannelRequest_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.CloseSecureChannelRequest_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            // Only the header is encoded, so the message body is exactly one nested RequestHeader.
            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            CloseSecureChannelRequest value = encodeable as CloseSecureChannelRequest;

            if (value == null)
            {
                return false;
            }

            // With a single field, equality is decided by the headers alone.
            if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;

            return true;
        }

        public virtual object Clone()
        {
            CloseSecureChannelRequest clone = (CloseSecureChannelRequest)this.MemberwiseClone();

            clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);

            return clone;
        }
        #endregion

        #region Private Fields
        private RequestHeader m_requestHeader;
        #endregion
    }
    #endregion

    #region CloseSessionRequest Class
    /// <summary>
    /// Closes a session with the server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CloseSessionRequest : IEncodeable, ICloneable, IServiceRequest
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public CloseSessionRequest()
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
            // A new request keeps subscriptions unless DeleteSubscriptions is set to true.
            m_requestHeader = new RequestHeader();
            m_deleteSubscriptions = false;
        }
        #endregion

        #region Public Properties
        [DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
        public RequestHeader RequestHeader
        {
            get
            {
                return m_requestHeader;
            }

            set
            {
                m_requestHeader = value;

                if (value == null)
                {
                    m_requestHeader = new RequestHeader();
                }
            }
        }

        [DataMember(Name = "DeleteSubscriptions", IsRequired = false, Order = 2)]
        public bool DeleteSubscriptions
        {
            get { return m_deleteSubscriptions;  }
            set { m_deleteSubscriptions = value; }
        }

        #endregion

        #region IEncodeable Members
        public virtual ExpandedNodeId TypeId => DataTypeIds.CloseSessionRequest;

        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.CloseSessionRequest_Encoding_DefaultBinary;

        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.CloseSessionRequest_Encoding_DefaultXml;

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
            // The flag follows the header, matching DataMember Order 2, and Decode reads it back
            // in the same place.
            encoder.WriteBoolean("DeleteSubscriptions", DeleteSubscriptions);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            RequestHeader = (RequestHeader)decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            // The header is read before the flag; swapping these two reads would take header bytes
            // as the boolean.
            DeleteSubscriptions = decoder.ReadBoolean("DeleteSubscriptions");

            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            CloseSessionRequest value = encodeable as CloseSessionRequest;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
            if (!TypeUtils.IsEqual(m_deleteSubscriptions, value.m_deleteSubscriptions)) return false;

            return true;
        }

        public virtual object Clone()
        {
            CloseSessionRequest clone = (CloseSessionRequest)this.MemberwiseClone();

            clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(this.m_requestHeader);
            // The boolean is boxed and unboxed through TypeUtils.Clone even though MemberwiseClone
            // has already copied it.
            clone.m_deleteSubscriptions = (bool)TypeUtils.Clone(this.m_deleteSubscriptions);

            return clone;
        }
        #endregion

        #region Private Fields
        private RequestHeader m_requestHeader;
        private bool m_deleteSubscriptions;
        #endregion
    }
    #endregion

    #region UserTokenPolicyCollection Class
    /// <summary>
    /// A collection of UserTokenPolicy values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUserTokenPolicy", Namespace = Namespaces.OpcUaXsd, ItemName = "UserTokenPolicy")]
    public class UserTokenPolicyCollection : List<UserTokenPolicy>, ICloneable
    {
        /// <summary>
        /// The list type maps to a DataContract collection named ListOfUserTokenPolicy with one
        /// UserTokenPolicy element per entry.
        /// </summary>
        public UserTokenPolicyCollection() {}

        /// <summary>
        /// Presizes the list for a known number of policies; Clone uses this to avoid growing the
        /// list while adding.
        /// </summary>
        public UserTokenPolicyCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Copies the references from the given sequence into a new list; the policy objects
        /// themselves are not cloned.
        /// </summary>
        public UserTokenPolicyCollection(IEnumerable<UserTokenPolicy> collection) : base(collection) {}

        /// <summary>
        /// Lets an array be assigned where a collection is expected, as EndpointDescription.Decode
        /// does with the decoded array.
        /// </summary>
        public static implicit operator UserTokenPolicyCollection(UserTokenPolicy[] values)
        {
            if (values != null)
            {
                return new UserTokenPolicyCollection(values);
            }

            // A null array gives an empty collection rather than null, so conversions from decoded
            // arrays never yield a null list.
            return new UserTokenPolicyCollection();
        }

        /// <summary>
        /// The reverse conversion is explicit and keeps null: a null collection gives a null array,
        /// while an empty one gives an array of length zero.
        /// </summary>
        public static explicit operator UserTokenPolicy[](UserTokenPolicyCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Builds a new list of the same size and fills it with TypeUtils.Clone of each entry in
        /// order; a null entry is passed to TypeUtils.Clone as it is.
        /// </summary>
        public object Clone()
        {
            UserTokenPolicyCollection clone = new UserTokenPolicyCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each clone is cast back to UserTokenPolicy, so TypeUtils.Clone must return that
                // type (or null) for every entry.
                clone.Add((UserTokenPolicy)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region ApplicationDescriptionCollection Class
    /// <summary>
    /// A collection of ApplicationDescription values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfApplicationDescription", Namespace = Namespaces.OpcUaXsd, ItemName = "ApplicationDescription")]
    public class ApplicationDescriptionCollection : List<ApplicationDescription>, ICloneable
    {
        /// <summary>
        /// Serialized as ListOfApplicationDescription with an ApplicationDescription element per
        /// entry, in the same pattern as the policy collection above.
        /// </summary>
        public ApplicationDescriptionCollection() {}

        public ApplicationDescriptionCollection(int capacity) : base(capacity) {}

        public ApplicationDescriptionCollection(IEnumerable<ApplicationDescription> collection) : base(collection) {}

        /// <summary>
        /// A null array converts to an empty collection; a non-null array is copied into a new list
        /// of the same descriptions.
        /// </summary>
        public static implicit operator ApplicationDescriptionCollection(ApplicationDescription[] values)
        {
            if (values != null)
            {
                return new ApplicationDescriptionCollection(values);
            }

            return new ApplicationDescriptionCollection();
        }

        /// <summary>
        /// Null stays null on the way back to an array; otherwise the entries are copied into a new
        /// array in list order.
        /// </summary>
        public static explicit operator ApplicationDescription[](ApplicationDescriptionCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Clones entry by entry into a presized list, casting each result back to
        /// ApplicationDescription.
        /// </summary>
        public object Clone()
        {
            ApplicationDescriptionCollection clone = new ApplicationDescriptionCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ApplicationDescription)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion

    #region EndpointDescriptionCollection Class
    /// <summary>
    /// A collection of EndpointDescription values.
    /// </summary>
    [CollectionDataContract(Name = "ListOfEndpointDescription", Namespace = Namespaces.OpcUaXsd, ItemName = "EndpointDescription")]
    public partial class EndpointDescriptionCollection : List<EndpointDescription>, ICloneable
    {
        /// <summary>
        /// Declared partial so IsEquivalentTo can be added in the second part of the class below.
        /// </summary>
        public EndpointDescriptionCollection() {}

        public EndpointDescriptionCollection(int capacity) : base(capacity) {}

        public EndpointDescriptionCollection(IEnumerable<EndpointDescription> collection) : base(collection) {}

        /// <summary>
        /// Used by GetEndpointsResponse.Decode to turn the decoded array into the Endpoints list;
        /// null gives an empty list.
        /// </summary>
        public static implicit operator EndpointDescriptionCollection(EndpointDescription[] values)
        {
            if (values != null)
            {
                return new EndpointDescriptionCollection(values);
            }

            return new EndpointDescriptionCollection();
        }

        /// <summary>
        /// Returns null for a null collection and a new array otherwise, so callers must handle
        /// both outcomes.
        /// </summary>
        public static explicit operator EndpointDescription[](EndpointDescriptionCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Each endpoint is cloned individually, which in turn replaces its nested fields through
        /// EndpointDescription.Clone if TypeUtils dispatches to it.
        /// </summary>
        public object Clone()
        {
            EndpointDescriptionCollection clone = new EndpointDescriptionCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((EndpointDescription)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion
    #region EndpointDescriptionCollection Class
    public partial class EndpointDescriptionCollection
    {
        /// <summary>
        /// Checks if another collection holds the same endpoints (as EndpointDescriptionComparer compares them), in any order.
        /// </summary>
        public bool IsEquivalentTo(IList<EndpointDescription> other)
        {
            // A null argument or a different count ends the check at once; two empty lists pass
            // this test and then return true after the loop, which runs zero times.
            if (other == null || other.Count != Count)
            {
                return false;
            }

            // Equality here is whatever EndpointDescriptionComparer decides, which may differ from
            // IsEqual and from TypeUtils.IsEqual.
            var comparer = new EndpointDescriptionComparer();
            // A working copy of the other list is made so matched entries can be removed without
            // changing the caller's list.
            var unmatched = new List<EndpointDescription>(other);

            // Each endpoint in this list must claim a distinct partner, which makes duplicates
            // count: with A and B as endpoints the comparer tells apart, [A, A, B] against [A, B,
            // B] fails at the second A because the only A left has already been removed.
            foreach (EndpointDescription endpoint in this)
            {
                // FindIndex takes the first remaining match, so the check costs up to n
                // comparisons per endpoint, about n squared in total.
                int index = unmatched.FindIndex(candidate => comparer.Equals(endpoint, candidate));

                // An endpoint with no remaining partner means the lists differ, and the method
                // returns false without checking the rest.
                if (index < 0)
                {
                    return false;
                }

                // Removing the matched entry stops one endpoint in the other list from matching
                // two endpoints here.
                unmatched.RemoveAt(index);
            }

            // Reaching the end means every endpoint found its own partner; with equal counts,
            // nothing in the other list is left unmatched.
            return true;
        }
    }
    #endregion

    #region IServiceRequest Interface
    /// <summary>
    /// A request to a service.
    /// </summary>
    public interface IServiceRequest : IEncodeable
    {
        /// <summary>
        /// Gives shared request-handling code access to the header of any request type; the classes
        /// in this file replace an assigned null with a default header.
        /// </summary>
        RequestHeader RequestHeader { get; set; }
    }
    #endregion

    #region IServiceResponse Interface
    /// <summary>
    /// A response of a service.
    /// </summary>
    public interface IServiceResponse : IEncodeable
    {
        /// <summary>
        /// Gives shared response-handling code access to the header of any response, including
        /// ServiceFault, whose header carries the ServiceResult status.
        /// </summary>
        ResponseHeader ResponseHeader { get; set; }
    }
    #endregion
}
