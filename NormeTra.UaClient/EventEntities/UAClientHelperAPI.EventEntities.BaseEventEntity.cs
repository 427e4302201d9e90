using NormeTra.UaBase;

namespace NormeTra.UaClient.EventEntities
{
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
    [UaTypeDefinition(NodeId = 58, NamespaceUri = Namespaces.OpcUa)]
    public class BaseObjectEntity
    {

    }

    #region BaseEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2041, NamespaceUri = Namespaces.OpcUa)]
	public class BaseEventEntity : BaseObjectEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for ConditionClassId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId ConditionClassId { get; set; }

		/// <summary>
		///  Property for ConditionClassName.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText ConditionClassName { get; set; }

		/// <summary>
		///  Property for ConditionSubClassId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId[] ConditionSubClassId { get; set; }

		/// <summary>
		///  Property for ConditionSubClassName.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText[] ConditionSubClassName { get; set; }

		/// <summary>
		///  Property for EventId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] EventId { get; set; }

		/// <summary>
		///  Property for EventType.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId EventType { get; set; }

		/// <summary>
		///  Property for LocalTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public TimeZoneDataType LocalTime { get; set; }

		/// <summary>
		///  Property for Message.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public LocalizedText Message { get; set; }

		/// <summary>
		///  Property for ReceiveTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime ReceiveTime { get; set; }

		/// <summary>
		///  Property for Severity.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public ushort Severity { get; set; }

		/// <summary>
		///  Property for SourceName.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string SourceName { get; set; }

		/// <summary>
		///  Property for SourceNode.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId SourceNode { get; set; }

		/// <summary>
		///  Property for Time.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime Time { get; set; }

        #endregion

    }
    #endregion

    #region AuditEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2052, NamespaceUri = Namespaces.OpcUa)]
	public class AuditEventEntity : BaseEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for ActionTimeStamp.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime ActionTimeStamp { get; set; }

		/// <summary>
		///  Property for ClientApplicationUri.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ClientApplicationUri { get; set; }

		/// <summary>
		///  Property for ClientAuditEntryId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ClientAuditEntryId { get; set; }

		/// <summary>
		///  Property for ClientUserId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ClientUserId { get; set; }

		/// <summary>
		///  Property for ServerId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ServerId { get; set; }

		/// <summary>
		///  Property for Status.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public bool Status { get; set; }

        #endregion

    }
    #endregion

    #region AuditClientEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 23606, NamespaceUri = Namespaces.OpcUa)]
	public class AuditClientEventEntity : AuditEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for ServerUri.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ServerUri { get; set; }

        #endregion

    }
    #endregion

    #region AuditClientUpdateMethodResultEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 23926, NamespaceUri = Namespaces.OpcUa)]
	public class AuditClientUpdateMethodResultEventEntity : AuditClientEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for InputArguments.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public Variant[] InputArguments { get; set; }

		/// <summary>
		///  Property for MethodId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public ExpandedNodeId MethodId { get; set; }

		/// <summary>
		///  Property for ObjectId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public ExpandedNodeId ObjectId { get; set; }

		/// <summary>
		///  Property for OutputArguments.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public Variant[] OutputArguments { get; set; }

		/// <summary>
		///  Property for StatusCodeId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public StatusCode StatusCodeId { get; set; }

        #endregion

    }
    #endregion

    #region AuditHistoryBulkInsertEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 32803, NamespaceUri = Namespaces.OpcUa)]
	public class AuditHistoryBulkInsertEventEntity : AuditEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for EndTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime EndTime { get; set; }

		/// <summary>
		///  Property for StartTime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public System.DateTime StartTime { get; set; }

		/// <summary>
		///  Property for UpdatedNode.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId UpdatedNode { get; set; }

        #endregion

    }
    #endregion

    #region AuditHistoryConfigurationChangeEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 32758, NamespaceUri = Namespaces.OpcUa)]
	public class AuditHistoryConfigurationChangeEventEntity : AuditEventEntity
	{

    }
    #endregion

    #region AuditNodeManagementEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2090, NamespaceUri = Namespaces.OpcUa)]
	public class AuditNodeManagementEventEntity : AuditEventEntity
	{

    }
    #endregion

    #region AuditAddNodesEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2091, NamespaceUri = Namespaces.OpcUa)]
	public class AuditAddNodesEventEntity : AuditNodeManagementEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for NodesToAdd.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public AddNodesItem[] NodesToAdd { get; set; }

        #endregion

    }
    #endregion

    #region AuditAddReferencesEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2095, NamespaceUri = Namespaces.OpcUa)]
	public class AuditAddReferencesEventEntity : AuditNodeManagementEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for ReferencesToAdd.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public AddReferencesItem[] ReferencesToAdd { get; set; }

        #endregion

    }
    #endregion

    #region AuditDeleteNodesEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2093, NamespaceUri = Namespaces.OpcUa)]
	public class AuditDeleteNodesEventEntity : AuditNodeManagementEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for NodesToDelete.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public DeleteNodesItem[] NodesToDelete { get; set; }

        #endregion

    }
    #endregion

    #region AuditDeleteReferencesEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2097, NamespaceUri = Namespaces.OpcUa)]
	public class AuditDeleteReferencesEventEntity : AuditNodeManagementEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for ReferencesToDelete.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public DeleteReferencesItem[] ReferencesToDelete { get; set; }

        #endregion

    }
    #endregion

    #region AuditSecurityEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2058, NamespaceUri = Namespaces.OpcUa)]
	public class AuditSecurityEventEntity : AuditEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for StatusCodeId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public StatusCode? StatusCodeId { get; set; }

        #endregion

    }
    #endregion

    #region AuditCertificateEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2080, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateEventEntity : AuditSecurityEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for Certificate.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] Certificate { get; set; }

        #endregion

    }
    #endregion

    #region AuditCertificateDataMismatchEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2082, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateDataMismatchEventEntity : AuditCertificateEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for InvalidHostname.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string InvalidHostname { get; set; }

		/// <summary>
		///  Property for InvalidUri.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string InvalidUri { get; set; }

        #endregion

    }
    #endregion

    #region AuditCertificateExpiredEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2085, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateExpiredEventEntity : AuditCertificateEventEntity
	{

    }
    #endregion

    #region AuditCertificateInvalidEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2086, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateInvalidEventEntity : AuditCertificateEventEntity
	{

    }
    #endregion

    #region AuditCertificateMismatchEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2089, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateMismatchEventEntity : AuditCertificateEventEntity
	{

    }
    #endregion

    #region AuditCertificateRevokedEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2088, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateRevokedEventEntity : AuditCertificateEventEntity
	{

    }
    #endregion

    #region AuditCertificateUntrustedEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2087, NamespaceUri = Namespaces.OpcUa)]
	public class AuditCertificateUntrustedEventEntity : AuditCertificateEventEntity
	{

    }
    #endregion

    #region AuditChannelEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2059, NamespaceUri = Namespaces.OpcUa)]
	public class AuditChannelEventEntity : AuditSecurityEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for SecureChannelId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string SecureChannelId { get; set; }

        #endregion

    }
    #endregion

    #region AuditOpenSecureChannelEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2060, NamespaceUri = Namespaces.OpcUa)]
	public class AuditOpenSecureChannelEventEntity : AuditChannelEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for CertificateErrorEventId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] CertificateErrorEventId { get; set; }

		/// <summary>
		///  Property for ClientCertificate.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public byte[] ClientCertificate { get; set; }

		/// <summary>
		///  Property for ClientCertificateThumbprint.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ClientCertificateThumbprint { get; set; }

		/// <summary>
		///  Property for RequestedLifetime.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public double RequestedLifetime { get; set; }

		/// <summary>
		///  Property for RequestType.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public SecurityTokenRequestType RequestType { get; set; }

		/// <summary>
		///  Property for SecurityMode.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public MessageSecurityMode SecurityMode { get; set; }

		/// <summary>
		///  Property for SecurityPolicyUri.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string SecurityPolicyUri { get; set; }

        #endregion

    }
    #endregion

    #region AuditSessionEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2069, NamespaceUri = Namespaces.OpcUa)]
	public class AuditSessionEventEntity : AuditSecurityEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for SessionId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId SessionId { get; set; }

        #endregion

    }
    #endregion

    #region AuditActivateSessionEventEntity Class
    /// <summary>
    /// The type definition for the ObjectNode used as components in an EventType.
    /// </summary>
	[UaTypeDefinition(NodeId = 2075, NamespaceUri = Namespaces.OpcUa)]
	public class AuditActivateSessionEventEntity : AuditSessionEventEntity
	{
		#region Public Properties
		/// <summary>
		///  Property for ClientSoftwareCertificates.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public SignedSoftwareCertificate[] ClientSoftwareCertificates { get; set; }

		/// <summary>
		///  Property for CurrentRoleIds.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public NodeId[] CurrentRoleIds { get; set; }

		/// <summary>
		///  Property for SecureChannelId.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string SecureChannelId { get; set; }

		/// <summary>
		///  Property for UserIdentityToken.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public UserIdentityToken UserIdentityToken { get; set; }

        #endregion

    }
    #endregion

}
