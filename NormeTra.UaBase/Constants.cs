/*
 * Supplies fixed identifiers for the standard OPC UA address space as static values grouped by
 * node class: DataType NodeIds, Object NodeIds for the binary and XML encodings of those types,
 * plain numeric DataType ids, attribute ids, access-level bits and value ranks. Nothing here
 * computes anything or keeps state beyond the NodeId fields, which are built once when their class
 * is first initialized and are never reassigned. Each NodeId is created from a uint literal alone,
 * so its namespace is whatever the NodeId(uint) constructor assigns. The same id can appear in two
 * forms, as a NodeId and as a uint in DataTypes, and nothing links the two. The classes are
 * partial, so other declarations of the same class in this assembly can add members.
 */
using System;

namespace NormeTra.UaBase
{
    #region DataTypeIds Class
    /// <summary>
    /// The NodeIds of the DataTypes of namespace 0 (numeric ids from the OPC UA specification's NodeIds table).
    /// </summary>
    public static partial class DataTypeIds
    {
        /// <summary>
        /// The fields are static readonly rather than const because C# allows const only for
        /// primitive, string, enum and null values, so each NodeId is constructed in the static
        /// initializer instead of being inlined into callers. The fields are ordered by name, not
        /// by number. A new entry therefore goes in alphabetically, and its number has to be
        /// checked by hand against the others, because nothing here detects two names that share a
        /// number.
        /// </summary>
        public static readonly NodeId ActionMethodDataType = new NodeId(18597u);
        public static readonly NodeId ActionTargetDataType = new NodeId(18593u);
        public static readonly NodeId ApplicationConfigurationDataType = new NodeId(23743u);
        /// <summary>
        /// ApplicationDescription (308) sits beside ApplicationIdentityDataType (15556), so two ids
        /// that are close in this list can be far apart in value. Their order says nothing about
        /// how the types relate, and only equality comparisons are meaningful.
        /// </summary>
        public static readonly NodeId ApplicationDescription = new NodeId(308u);
        public static readonly NodeId ApplicationIdentityDataType = new NodeId(15556u);
        public static readonly NodeId AuthorizationServiceConfigurationDataType = new NodeId(23744u);
        /// <summary>
        /// Like DataTypeSchemaHeader, EccEncryptedSecret, RsaEncryptedSecret, Number, Integer,
        /// UInteger, Structure and Union, these two entries have no encoding pair of the same name
        /// in ObjectIds. A lookup built only from these classes finds no encoding ids for them.
        /// </summary>
        public static readonly NodeId BaseConfigurationDataType = new NodeId(15434u);
        public static readonly NodeId BaseConfigurationRecordDataType = new NodeId(15435u);
        public static readonly NodeId BrokerConnectionTransportDataType = new NodeId(15007u);
        public static readonly NodeId CertificateGroupDataType = new NodeId(15436u);
        public static readonly NodeId CloseSecureChannelRequest = new NodeId(450u);
        public static readonly NodeId CloseSessionRequest = new NodeId(471u);
        public static readonly NodeId CloseSessionResponse = new NodeId(474u);
        /// <summary>
        /// An encoding id cannot be computed from its type id. This type is 12171, its XML encoding
        /// is 12173 and its binary encoding is 12181. DoubleComplexNumberType is one higher in each
        /// slot (12172, 12174, 12182), so the ids of the two types interleave.
        /// </summary>
        public static readonly NodeId ComplexNumberType = new NodeId(12171u);
        public static readonly NodeId ConfigurationUpdateTargetType = new NodeId(15538u);
        public static readonly NodeId ConfigurationVersionDataType = new NodeId(14593u);
        public static readonly NodeId ConnectionTransportDataType = new NodeId(15618u);
        public static readonly NodeId DataSetMetaDataType = new NodeId(14523u);
        public static readonly NodeId DataTypeSchemaHeader = new NodeId(15534u);
        public static readonly NodeId DeleteSubscriptionsResponse = new NodeId(848u);
        public static readonly NodeId DiscoveryConfiguration = new NodeId(12890u);
        public static readonly NodeId DoubleComplexNumberType = new NodeId(12172u);
        public static readonly NodeId DtlsPubSubConnectionDataType = new NodeId(18794u);
        public static readonly NodeId EccEncryptedSecret = new NodeId(17546u);
        public static readonly NodeId EndpointDataType = new NodeId(15557u);
        public static readonly NodeId EndpointDescription = new NodeId(312u);
        public static readonly NodeId EnumDescription = new NodeId(15488u);
        public static readonly NodeId FieldMetaData = new NodeId(14524u);
        public static readonly NodeId GetEndpointsRequest = new NodeId(426u);
        public static readonly NodeId GetEndpointsResponse = new NodeId(429u);
        public static readonly NodeId InstanceNode = new NodeId(11879u);
        /// <summary>
        /// Number (26), Integer (27) and UInteger (28) are small adjacent ids near Structure (22).
        /// They exist only as NodeIds and have no uint twin in DataTypes.
        /// </summary>
        public static readonly NodeId Integer = new NodeId(27u);
        public static readonly NodeId KeyValuePair = new NodeId(14533u);
        public static readonly NodeId LldpManagementAddressTxPortType = new NodeId(18953u);
        public static readonly NodeId LldpManagementAddressType = new NodeId(18954u);
        public static readonly NodeId LldpTlvType = new NodeId(18955u);
        public static readonly NodeId LogRecord = new NodeId(19361u);
        public static readonly NodeId LogRecordsDataType = new NodeId(19745u);
        public static readonly NodeId MdnsDiscoveryConfiguration = new NodeId(12891u);
        public static readonly NodeId NameValuePair = new NodeId(19748u);
        public static readonly NodeId Number = new NodeId(26u);
        public static readonly NodeId OptionSet = new NodeId(12755u);
        public static readonly NodeId ProgramDiagnosticDataType = new NodeId(894u);
        public static readonly NodeId PublishedActionDataType = new NodeId(18594u);
        public static readonly NodeId PublishedActionMethodDataType = new NodeId(18793u);
        public static readonly NodeId PublishedDataSetCustomSourceDataType = new NodeId(25269u);
        public static readonly NodeId PublishedDataSetSourceDataType = new NodeId(15580u);
        public static readonly NodeId ReceiveQosDataType = new NodeId(23608u);
        public static readonly NodeId ReceiveQosPriorityDataType = new NodeId(23609u);
        public static readonly NodeId RequestHeader = new NodeId(389u);
        public static readonly NodeId ResponseHeader = new NodeId(392u);
        public static readonly NodeId RsaEncryptedSecret = new NodeId(17545u);
        public static readonly NodeId SecuritySettingsDataType = new NodeId(15559u);
        public static readonly NodeId ServerEndpointDataType = new NodeId(15558u);
        public static readonly NodeId ServiceCertificateDataType = new NodeId(23724u);
        public static readonly NodeId ServiceFault = new NodeId(395u);
        public static readonly NodeId SimpleTypeDescription = new NodeId(15005u);
        public static readonly NodeId StatusResult = new NodeId(299u);
        public static readonly NodeId Structure = new NodeId(22u);
        public static readonly NodeId StructureDescription = new NodeId(15487u);
        public static readonly NodeId StructureField = new NodeId(101u);
        public static readonly NodeId TraceContextDataType = new NodeId(19747u);
        public static readonly NodeId TransmitQosDataType = new NodeId(23604u);
        public static readonly NodeId TransmitQosPriorityDataType = new NodeId(23605u);
        public static readonly NodeId UInteger = new NodeId(28u);
        public static readonly NodeId Union = new NodeId(12756u);
        public static readonly NodeId UserTokenPolicy = new NodeId(304u);
        public static readonly NodeId UserTokenSettingsDataType = new NodeId(15560u);
    }
    #endregion

    #region ObjectIds Class
    /// <summary>
    /// The NodeIds of the Objects of namespace 0 (numeric ids from the OPC UA specification's NodeIds table).
    /// </summary>
    public static partial class ObjectIds
    {
        /// <summary>
        /// Each name is a DataType name with _Encoding_DefaultBinary or _Encoding_DefaultXml
        /// appended, and a type's pair can only be found by name. Neither number is a fixed offset
        /// from the type id or from the other. Within a pair the binary id is sometimes lower and
        /// sometimes higher. ActionMethodDataType has binary 18600 and XML 18612, while
        /// ApplicationDescription has binary 310 and XML 309, so neither order can be assumed.
        /// </summary>
        public static readonly NodeId ActionMethodDataType_Encoding_DefaultBinary = new NodeId(18600u);
        public static readonly NodeId ActionMethodDataType_Encoding_DefaultXml = new NodeId(18612u);
        public static readonly NodeId ActionTargetDataType_Encoding_DefaultBinary = new NodeId(18598u);
        public static readonly NodeId ActionTargetDataType_Encoding_DefaultXml = new NodeId(18610u);
        public static readonly NodeId ApplicationConfigurationDataType_Encoding_DefaultBinary = new NodeId(23754u);
        public static readonly NodeId ApplicationConfigurationDataType_Encoding_DefaultXml = new NodeId(23762u);
        public static readonly NodeId ApplicationDescription_Encoding_DefaultBinary = new NodeId(310u);
        public static readonly NodeId ApplicationDescription_Encoding_DefaultXml = new NodeId(309u);
        public static readonly NodeId ApplicationIdentityDataType_Encoding_DefaultBinary = new NodeId(16543u);
        public static readonly NodeId ApplicationIdentityDataType_Encoding_DefaultXml = new NodeId(16592u);
        public static readonly NodeId AuthorizationServiceConfigurationDataType_Encoding_DefaultBinary = new NodeId(23755u);
        public static readonly NodeId AuthorizationServiceConfigurationDataType_Encoding_DefaultXml = new NodeId(23763u);
        public static readonly NodeId BrokerConnectionTransportDataType_Encoding_DefaultBinary = new NodeId(15479u);
        public static readonly NodeId BrokerConnectionTransportDataType_Encoding_DefaultXml = new NodeId(15579u);
        public static readonly NodeId CertificateGroupDataType_Encoding_DefaultBinary = new NodeId(16540u);
        public static readonly NodeId CertificateGroupDataType_Encoding_DefaultXml = new NodeId(16589u);
        public static readonly NodeId CloseSecureChannelRequest_Encoding_DefaultBinary = new NodeId(452u);
        public static readonly NodeId CloseSecureChannelRequest_Encoding_DefaultXml = new NodeId(451u);
        public static readonly NodeId CloseSessionRequest_Encoding_DefaultBinary = new NodeId(473u);
        public static readonly NodeId CloseSessionRequest_Encoding_DefaultXml = new NodeId(472u);
        public static readonly NodeId CloseSessionResponse_Encoding_DefaultBinary = new NodeId(476u);
        public static readonly NodeId CloseSessionResponse_Encoding_DefaultXml = new NodeId(475u);
        public static readonly NodeId ComplexNumberType_Encoding_DefaultBinary = new NodeId(12181u);
        public static readonly NodeId ComplexNumberType_Encoding_DefaultXml = new NodeId(12173u);
        public static readonly NodeId ConfigurationUpdateTargetType_Encoding_DefaultBinary = new NodeId(16541u);
        public static readonly NodeId ConfigurationUpdateTargetType_Encoding_DefaultXml = new NodeId(16590u);
        public static readonly NodeId ConfigurationVersionDataType_Encoding_DefaultBinary = new NodeId(14847u);
        public static readonly NodeId ConfigurationVersionDataType_Encoding_DefaultXml = new NodeId(14803u);
        public static readonly NodeId ConnectionTransportDataType_Encoding_DefaultBinary = new NodeId(15695u);
        public static readonly NodeId ConnectionTransportDataType_Encoding_DefaultXml = new NodeId(15993u);
        /// <summary>
        /// DataSetMetaDataType_Encoding_DefaultBinary is 124, far below both its type id (14523)
        /// and its XML id (14794). StructureDescription (binary 126) and EnumDescription (binary
        /// 127) follow the same pattern, so the size of an id cannot tell an encoding from a type.
        /// </summary>
        public static readonly NodeId DataSetMetaDataType_Encoding_DefaultBinary = new NodeId(124u);
        public static readonly NodeId DataSetMetaDataType_Encoding_DefaultXml = new NodeId(14794u);
        public static readonly NodeId DeleteSubscriptionsResponse_Encoding_DefaultBinary = new NodeId(850u);
        public static readonly NodeId DeleteSubscriptionsResponse_Encoding_DefaultXml = new NodeId(849u);
        public static readonly NodeId DiscoveryConfiguration_Encoding_DefaultBinary = new NodeId(12900u);
        public static readonly NodeId DiscoveryConfiguration_Encoding_DefaultXml = new NodeId(12892u);
        public static readonly NodeId DoubleComplexNumberType_Encoding_DefaultBinary = new NodeId(12182u);
        public static readonly NodeId DoubleComplexNumberType_Encoding_DefaultXml = new NodeId(12174u);
        public static readonly NodeId DtlsPubSubConnectionDataType_Encoding_DefaultBinary = new NodeId(18930u);
        public static readonly NodeId DtlsPubSubConnectionDataType_Encoding_DefaultXml = new NodeId(18938u);
        public static readonly NodeId EndpointDataType_Encoding_DefaultBinary = new NodeId(16544u);
        public static readonly NodeId EndpointDataType_Encoding_DefaultXml = new NodeId(16593u);
        public static readonly NodeId EndpointDescription_Encoding_DefaultBinary = new NodeId(314u);
        public static readonly NodeId EndpointDescription_Encoding_DefaultXml = new NodeId(313u);
        public static readonly NodeId EnumDescription_Encoding_DefaultBinary = new NodeId(127u);
        public static readonly NodeId EnumDescription_Encoding_DefaultXml = new NodeId(15590u);
        public static readonly NodeId FieldMetaData_Encoding_DefaultBinary = new NodeId(14839u);
        public static readonly NodeId FieldMetaData_Encoding_DefaultXml = new NodeId(14795u);
        public static readonly NodeId GetEndpointsRequest_Encoding_DefaultBinary = new NodeId(428u);
        public static readonly NodeId GetEndpointsRequest_Encoding_DefaultXml = new NodeId(427u);
        public static readonly NodeId GetEndpointsResponse_Encoding_DefaultBinary = new NodeId(431u);
        public static readonly NodeId GetEndpointsResponse_Encoding_DefaultXml = new NodeId(430u);
        public static readonly NodeId InstanceNode_Encoding_DefaultBinary = new NodeId(11889u);
        public static readonly NodeId InstanceNode_Encoding_DefaultXml = new NodeId(11887u);
        public static readonly NodeId KeyValuePair_Encoding_DefaultBinary = new NodeId(14846u);
        public static readonly NodeId KeyValuePair_Encoding_DefaultXml = new NodeId(14802u);
        public static readonly NodeId LldpManagementAddressTxPortType_Encoding_DefaultBinary = new NodeId(19079u);
        public static readonly NodeId LldpManagementAddressTxPortType_Encoding_DefaultXml = new NodeId(19100u);
        public static readonly NodeId LldpManagementAddressType_Encoding_DefaultBinary = new NodeId(19080u);
        public static readonly NodeId LldpManagementAddressType_Encoding_DefaultXml = new NodeId(19101u);
        public static readonly NodeId LldpTlvType_Encoding_DefaultBinary = new NodeId(19081u);
        public static readonly NodeId LldpTlvType_Encoding_DefaultXml = new NodeId(19102u);
        public static readonly NodeId LogRecord_Encoding_DefaultBinary = new NodeId(19379u);
        public static readonly NodeId LogRecord_Encoding_DefaultXml = new NodeId(19383u);
        public static readonly NodeId LogRecordsDataType_Encoding_DefaultBinary = new NodeId(19753u);
        public static readonly NodeId LogRecordsDataType_Encoding_DefaultXml = new NodeId(19773u);
        public static readonly NodeId MdnsDiscoveryConfiguration_Encoding_DefaultBinary = new NodeId(12901u);
        public static readonly NodeId MdnsDiscoveryConfiguration_Encoding_DefaultXml = new NodeId(12893u);
        public static readonly NodeId NameValuePair_Encoding_DefaultBinary = new NodeId(19756u);
        public static readonly NodeId NameValuePair_Encoding_DefaultXml = new NodeId(19776u);
        /// <summary>
        /// OpenSecureChannelRequest and OpenSecureChannelResponse have only binary encoding ids
        /// here (446 and 449) and no entry in DataTypeIds. CloseSecureChannelRequest, by contrast,
        /// has a type id (450), an XML id (451) and a binary id (452).
        /// </summary>
        public static readonly NodeId OpenSecureChannelRequest_Encoding_DefaultBinary = new NodeId(446u);
        public static readonly NodeId OpenSecureChannelResponse_Encoding_DefaultBinary = new NodeId(449u);
        public static readonly NodeId OptionSet_Encoding_DefaultBinary = new NodeId(12765u);
        public static readonly NodeId OptionSet_Encoding_DefaultXml = new NodeId(12757u);
        public static readonly NodeId ProgramDiagnosticDataType_Encoding_DefaultBinary = new NodeId(896u);
        public static readonly NodeId ProgramDiagnosticDataType_Encoding_DefaultXml = new NodeId(895u);
        public static readonly NodeId PublishedActionDataType_Encoding_DefaultBinary = new NodeId(18599u);
        public static readonly NodeId PublishedActionDataType_Encoding_DefaultXml = new NodeId(18611u);
        public static readonly NodeId PublishedActionMethodDataType_Encoding_DefaultBinary = new NodeId(18795u);
        public static readonly NodeId PublishedActionMethodDataType_Encoding_DefaultXml = new NodeId(18937u);
        public static readonly NodeId PublishedDataSetCustomSourceDataType_Encoding_DefaultBinary = new NodeId(25529u);
        public static readonly NodeId PublishedDataSetCustomSourceDataType_Encoding_DefaultXml = new NodeId(25545u);
        public static readonly NodeId PublishedDataSetSourceDataType_Encoding_DefaultBinary = new NodeId(15678u);
        public static readonly NodeId PublishedDataSetSourceDataType_Encoding_DefaultXml = new NodeId(15952u);
        public static readonly NodeId ReceiveQosDataType_Encoding_DefaultBinary = new NodeId(23860u);
        public static readonly NodeId ReceiveQosDataType_Encoding_DefaultXml = new NodeId(23928u);
        public static readonly NodeId ReceiveQosPriorityDataType_Encoding_DefaultBinary = new NodeId(23861u);
        public static readonly NodeId ReceiveQosPriorityDataType_Encoding_DefaultXml = new NodeId(23929u);
        /// <summary>
        /// RequestHeader and ResponseHeader use consecutive numbers in the order type, XML, binary:
        /// 389, 390, 391 and 392, 393, 394. ServiceFault does the same (395, 396, 397), but many
        /// types do not follow this pattern, so it is only a reading aid and no code can rely on
        /// it.
        /// </summary>
        public static readonly NodeId RequestHeader_Encoding_DefaultBinary = new NodeId(391u);
        public static readonly NodeId RequestHeader_Encoding_DefaultXml = new NodeId(390u);
        public static readonly NodeId ResponseHeader_Encoding_DefaultBinary = new NodeId(394u);
        public static readonly NodeId ResponseHeader_Encoding_DefaultXml = new NodeId(393u);
        public static readonly NodeId SecuritySettingsDataType_Encoding_DefaultBinary = new NodeId(16546u);
        public static readonly NodeId SecuritySettingsDataType_Encoding_DefaultXml = new NodeId(16595u);
        public static readonly NodeId ServerEndpointDataType_Encoding_DefaultBinary = new NodeId(16545u);
        public static readonly NodeId ServerEndpointDataType_Encoding_DefaultXml = new NodeId(16594u);
        public static readonly NodeId ServiceCertificateDataType_Encoding_DefaultBinary = new NodeId(23725u);
        public static readonly NodeId ServiceCertificateDataType_Encoding_DefaultXml = new NodeId(23735u);
        public static readonly NodeId ServiceFault_Encoding_DefaultBinary = new NodeId(397u);
        public static readonly NodeId ServiceFault_Encoding_DefaultXml = new NodeId(396u);
        public static readonly NodeId SimpleTypeDescription_Encoding_DefaultBinary = new NodeId(15421u);
        public static readonly NodeId SimpleTypeDescription_Encoding_DefaultXml = new NodeId(15529u);
        public static readonly NodeId StatusResult_Encoding_DefaultBinary = new NodeId(301u);
        public static readonly NodeId StatusResult_Encoding_DefaultXml = new NodeId(300u);
        public static readonly NodeId StructureDescription_Encoding_DefaultBinary = new NodeId(126u);
        public static readonly NodeId StructureDescription_Encoding_DefaultXml = new NodeId(15589u);
        public static readonly NodeId StructureField_Encoding_DefaultBinary = new NodeId(14844u);
        public static readonly NodeId StructureField_Encoding_DefaultXml = new NodeId(14800u);
        public static readonly NodeId TraceContextDataType_Encoding_DefaultBinary = new NodeId(19755u);
        public static readonly NodeId TraceContextDataType_Encoding_DefaultXml = new NodeId(19775u);
        public static readonly NodeId TransmitQosDataType_Encoding_DefaultBinary = new NodeId(23856u);
        public static readonly NodeId TransmitQosDataType_Encoding_DefaultXml = new NodeId(23924u);
        public static readonly NodeId TransmitQosPriorityDataType_Encoding_DefaultBinary = new NodeId(23857u);
        public static readonly NodeId TransmitQosPriorityDataType_Encoding_DefaultXml = new NodeId(23925u);
        public static readonly NodeId UserTokenPolicy_Encoding_DefaultBinary = new NodeId(306u);
        public static readonly NodeId UserTokenPolicy_Encoding_DefaultXml = new NodeId(305u);
        public static readonly NodeId UserTokenSettingsDataType_Encoding_DefaultBinary = new NodeId(16547u);
        public static readonly NodeId UserTokenSettingsDataType_Encoding_DefaultXml = new NodeId(16596u);
    }
    #endregion

    #region VariableIds Class
    /// <summary>
    /// The NodeIds of the Variables of namespace 0 (numeric ids from the OPC UA specification's NodeIds table).
    /// </summary>
    public static partial class VariableIds
    {
    }
    #endregion

    #region ReferenceTypeIds Class
    /// <summary>
    /// The NodeIds of the ReferenceTypes of namespace 0 (numeric ids from the OPC UA specification's NodeIds table).
    /// </summary>
    public static partial class ReferenceTypeIds
    {
    }
    #endregion

    #region ObjectTypeIds Class
    /// <summary>
    /// The NodeIds of the ObjectTypes of namespace 0 (numeric ids from the OPC UA specification's NodeIds table).
    /// </summary>
    public static partial class ObjectTypeIds
    {
    }
    #endregion

    #region VariableTypeIds Class
    /// <summary>
    /// The NodeIds of the VariableTypes of namespace 0 (numeric ids from the OPC UA specification's NodeIds table).
    /// </summary>
    public static partial class VariableTypeIds
    {
    }
    #endregion

    #region DataTypes Class
    /// <summary>
    /// The numeric ids of the DataTypes of namespace 0.
    /// </summary>
    public static partial class DataTypes
    {
        /// <summary>
        /// These are uint consts, so unlike the NodeId fields they can be used as switch case
        /// labels. Their values are also copied into calling assemblies at compile time. Changing a
        /// value here has no effect on an already compiled caller until that caller is rebuilt.
        /// </summary>
        public const uint ActivateSessionRequest = 465;
        /// <summary>
        /// ActivateSessionRequest (465) and FindServersRequest (420) exist only in this numeric
        /// form and have no NodeId in DataTypeIds.
        /// </summary>
        public const uint FindServersRequest = 420;
        /// <summary>
        /// This holds 426, the same number as DataTypeIds.GetEndpointsRequest. A change to one must
        /// be made to the other as well, or code comparing the uint form with the NodeId form will
        /// see two different types.
        /// </summary>
        public const uint GetEndpointsRequest = 426;
    }
    #endregion

    #region Namespaces Class
    /// <summary>
    /// The namespace URIs of OPC UA.
    /// </summary>
    public static class Namespaces
    {
        /// <summary>
        /// The URI of the OPC UA namespace (namespace index 0).
        /// </summary>
        public const string OpcUa = "http://opcfoundation.org/UA/";

        /// <summary>
        /// The XML schema namespace of the OPC UA types.
        /// </summary>
        public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";
    }
    #endregion

    #region Attributes Class
    /// <summary>
    /// The attribute ids of OPC UA (Part 6).
    /// </summary>
    public static class Attributes
    {
        /// <summary>
        /// Inside Attributes the simple name NodeId refers to this constant, not to the NodeId
        /// type. Any code added to this class that needs the type must therefore qualify the type
        /// name.
        /// </summary>
        public const uint NodeId = 1;
        public const uint NodeClass = 2;
        public const uint BrowseName = 3;
        public const uint DisplayName = 4;
        public const uint Description = 5;
        /// <summary>
        /// The attribute ids are not contiguous. After Description (5) the next id is EventNotifier
        /// (12), and after ValueRank (15) comes DataTypeDefinition (23). An array indexed by
        /// attribute id needs 24 slots to reach index 23, and a loop from 1 to 23 visits ids that
        /// have no name here.
        /// </summary>
        public const uint EventNotifier = 12;
        public const uint Value = 13;
        public const uint DataType = 14;
        public const uint ValueRank = 15;
        public const uint DataTypeDefinition = 23;
    }
    #endregion

    #region AccessLevels Class
    /// <summary>
    /// The bits of the AccessLevel attribute (Part 3).
    /// </summary>
    public static class AccessLevels
    {
        /// <summary>
        /// CurrentRead and CurrentWrite are single bits (1 and 2), so an access level is tested by
        /// masking. A level of 3 masked with CurrentWrite gives 3 &amp; 2 = 2, which is nonzero and
        /// so writable, while 1 &amp; 2 = 0 is not. Testing with == CurrentWrite would wrongly
        /// reject a level of 3.
        /// </summary>
        public const byte CurrentRead = 1;
        public const byte CurrentWrite = 2;
        /// <summary>
        /// CurrentReadOrWrite is the union of the two bits above (1 | 2 = 3), not a separate flag.
        /// Masking a level with it gives a nonzero result when either bit is set.
        /// </summary>
        public const byte CurrentReadOrWrite = 3;
    }
    #endregion

    #region ValueRanks Class
    /// <summary>
    /// The value ranks of OPC UA (Part 3).
    /// </summary>
    public static class ValueRanks
    {
        /// <summary>
        /// Any (-2) and Scalar (-1) are both negative, so a test such as rank &lt; 0 lumps them
        /// together. Telling them apart requires comparing against the exact values.
        /// </summary>
        public const int Any = -2;
        public const int Scalar = -1;
        /// <summary>
        /// OneOrMoreDimensions is 0, so rank &gt; 0 treats it as not an array, while rank &gt;= 0
        /// includes it. The choice between these two operators decides whether this case counts as
        /// an array.
        /// </summary>
        public const int OneOrMoreDimensions = 0;
        /// <summary>
        /// The array ranks here are the non-negative values (0 and 1) and the non-array ranks are
        /// the negative ones (-1 and -2), so the sign alone separates the two groups.
        /// </summary>
        public const int OneDimension = 1;
    }
    #endregion
}
