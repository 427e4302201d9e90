// The service methods of the client's service proxies, one Begin/End pair per OPC UA service
// the client files call; each builds the service's request, sends it over the transport channel and reads its response.
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public partial class DiscoveryClient
    {
        /// <summary>
        /// Begins an asynchronous invocation of the FindServers service.
        /// </summary>
        public IAsyncResult BeginFindServers(RequestHeader requestHeader, string endpointUrl, StringCollection localeIds, StringCollection serverUris, AsyncCallback callback, object asyncState)
        {
            // None of the arguments is checked here: each value, null included, is set on the
            // request exactly as passed. The IAsyncResult that BeginSendRequest returns is the one
            // EndFindServers must later receive.
            FindServersRequest request = new FindServersRequest();
            request.RequestHeader = requestHeader;
            request.EndpointUrl = endpointUrl;
            request.LocaleIds = localeIds;
            request.ServerUris = serverUris;
            // callback and asyncState are handed on unchanged to BeginSendRequest. Every Begin
            // method in these proxies ends the same way.
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the FindServers service.
        /// </summary>
        public ResponseHeader EndFindServers(IAsyncResult result, out ApplicationDescriptionCollection servers)
        {
            // The type argument names the response this service expects. servers is set from that
            // response before its header is returned, so one call yields both.
            FindServersResponse response = EndSendRequest<FindServersResponse>(result);
            servers = response.Servers;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the FindServersOnNetwork service.
        /// </summary>
        public IAsyncResult BeginFindServersOnNetwork(RequestHeader requestHeader, uint startingRecordId, uint maxRecordsToReturn, StringCollection serverCapabilityFilter, AsyncCallback callback, object asyncState)
        {
            // startingRecordId and maxRecordsToReturn page through the server's record list. A
            // maxRecordsToReturn of 0 asks for no limit, and a later page can start one past the
            // highest record id received.
            FindServersOnNetworkRequest request = new FindServersOnNetworkRequest();
            request.RequestHeader = requestHeader;
            // Record ids are counted from the last counter reset the server reports, so a page
            // continues only while that reset time stays the same.
            request.StartingRecordId = startingRecordId;
            request.MaxRecordsToReturn = maxRecordsToReturn;
            request.ServerCapabilityFilter = serverCapabilityFilter;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the FindServersOnNetwork service.
        /// </summary>
        public ResponseHeader EndFindServersOnNetwork(IAsyncResult result, out DateTime lastCounterResetTime, out ServerOnNetworkCollection servers)
        {
            // lastCounterResetTime is returned with the servers so a caller paging through records
            // can see that ids were reset between pages and start again from the beginning.
            FindServersOnNetworkResponse response = EndSendRequest<FindServersOnNetworkResponse>(result);
            lastCounterResetTime = response.LastCounterResetTime;
            servers = response.Servers;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the GetEndpoints service.
        /// </summary>
        public IAsyncResult BeginGetEndpoints(RequestHeader requestHeader, string endpointUrl, StringCollection localeIds, StringCollection profileUris, AsyncCallback callback, object asyncState)
        {
            // profileUris narrows the reply to endpoints of the given transport profiles, and an
            // empty collection asks for all of them. localeIds chooses the language of returned
            // names.
            GetEndpointsRequest request = new GetEndpointsRequest();
            request.RequestHeader = requestHeader;
            request.EndpointUrl = endpointUrl;
            request.LocaleIds = localeIds;
            request.ProfileUris = profileUris;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the GetEndpoints service.
        /// </summary>
        public ResponseHeader EndGetEndpoints(IAsyncResult result, out EndpointDescriptionCollection endpoints)
        {
            // Only the endpoint list and the header are taken from the response. Choosing an
            // endpoint among them is left to the caller.
            GetEndpointsResponse response = EndSendRequest<GetEndpointsResponse>(result);
            endpoints = response.Endpoints;
            return response.ResponseHeader;
        }
    }

    public partial class SessionClient
    {
        /// <summary>
        /// Begins an asynchronous invocation of the CreateSession service.
        /// </summary>
        public IAsyncResult BeginCreateSession(RequestHeader requestHeader, ApplicationDescription clientDescription, string serverUri, string endpointUrl, string sessionName, byte[] clientNonce, byte[] clientCertificate, double requestedSessionTimeout, uint maxResponseMessageSize, AsyncCallback callback, object asyncState)
        {
            // The clientNonce and clientCertificate are sent so the server can sign them in its
            // reply. requestedSessionTimeout is in milliseconds and is only a request the server
            // may change.
            CreateSessionRequest request = new CreateSessionRequest();
            request.RequestHeader = requestHeader;
            request.ClientDescription = clientDescription;
            request.ServerUri = serverUri;
            request.EndpointUrl = endpointUrl;
            request.SessionName = sessionName;
            request.ClientNonce = clientNonce;
            request.ClientCertificate = clientCertificate;
            request.RequestedSessionTimeout = requestedSessionTimeout;
            // maxResponseMessageSize limits the size of the responses the server sends in this
            // session.
            request.MaxResponseMessageSize = maxResponseMessageSize;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CreateSession service.
        /// </summary>
        public ResponseHeader EndCreateSession(IAsyncResult result, out NodeId sessionId, out NodeId authenticationToken, out double revisedSessionTimeout, out byte[] serverNonce, out byte[] serverCertificate, out EndpointDescriptionCollection serverEndpoints, out SignedSoftwareCertificateCollection serverSoftwareCertificates, out SignatureData serverSignature, out uint maxRequestMessageSize)
        {
            // All nine out values come from one response. revisedSessionTimeout is the timeout the
            // server actually chose. authenticationToken, not sessionId, goes into later request
            // headers. serverNonce and serverCertificate feed the client signature that
            // ActivateSession sends next.
            CreateSessionResponse response = EndSendRequest<CreateSessionResponse>(result);
            sessionId = response.SessionId;
            authenticationToken = response.AuthenticationToken;
            revisedSessionTimeout = response.RevisedSessionTimeout;
            serverNonce = response.ServerNonce;
            serverCertificate = response.ServerCertificate;
            serverEndpoints = response.ServerEndpoints;
            serverSoftwareCertificates = response.ServerSoftwareCertificates;
            serverSignature = response.ServerSignature;
            maxRequestMessageSize = response.MaxRequestMessageSize;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the ActivateSession service.
        /// </summary>
        public IAsyncResult BeginActivateSession(RequestHeader requestHeader, SignatureData clientSignature, SignedSoftwareCertificateCollection clientSoftwareCertificates, StringCollection localeIds, ExtensionObject userIdentityToken, SignatureData userTokenSignature, AsyncCallback callback, object asyncState)
        {
            // clientSignature proves the client holds its private key by signing data from the
            // server's CreateSession reply. The identity token travels as an ExtensionObject
            // because its type depends on the kind of user token, and userTokenSignature is needed
            // only for token kinds that must be signed.
            ActivateSessionRequest request = new ActivateSessionRequest();
            request.RequestHeader = requestHeader;
            request.ClientSignature = clientSignature;
            request.ClientSoftwareCertificates = clientSoftwareCertificates;
            request.LocaleIds = localeIds;
            request.UserIdentityToken = userIdentityToken;
            request.UserTokenSignature = userTokenSignature;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the ActivateSession service.
        /// </summary>
        public ResponseHeader EndActivateSession(IAsyncResult result, out byte[] serverNonce, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // The returned serverNonce replaces the earlier one and must be used for the next
            // activation. results and diagnosticInfos follow the order of the software
            // certificates sent.
            ActivateSessionResponse response = EndSendRequest<ActivateSessionResponse>(result);
            serverNonce = response.ServerNonce;
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the Cancel service.
        /// </summary>
        public IAsyncResult BeginCancel(RequestHeader requestHeader, uint requestHandle, AsyncCallback callback, object asyncState)
        {
            // requestHandle names the pending requests to cancel by the RequestHandle that was set
            // in their request headers.
            CancelRequest request = new CancelRequest();
            request.RequestHeader = requestHeader;
            request.RequestHandle = requestHandle;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Cancel service.
        /// </summary>
        public ResponseHeader EndCancel(IAsyncResult result, out uint cancelCount)
        {
            // cancelCount is how many pending requests the server cancelled, and it can be 0 if
            // none matched the handle.
            CancelResponse response = EndSendRequest<CancelResponse>(result);
            cancelCount = response.CancelCount;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the RegisterNodes service.
        /// </summary>
        public IAsyncResult BeginRegisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToRegister, AsyncCallback callback, object asyncState)
        {
            // Registering lets the server prepare faster access to nodes that are used again and
            // again. Later requests should use the ids returned by EndRegisterNodes rather than
            // the ones sent.
            RegisterNodesRequest request = new RegisterNodesRequest();
            request.RequestHeader = requestHeader;
            request.NodesToRegister = nodesToRegister;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the RegisterNodes service.
        /// </summary>
        public ResponseHeader EndRegisterNodes(IAsyncResult result, out NodeIdCollection registeredNodeIds)
        {
            // registeredNodeIds follows the order of nodesToRegister, and an entry can be the same
            // id that was sent.
            RegisterNodesResponse response = EndSendRequest<RegisterNodesResponse>(result);
            registeredNodeIds = response.RegisteredNodeIds;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the UnregisterNodes service.
        /// </summary>
        public IAsyncResult BeginUnregisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToUnregister, AsyncCallback callback, object asyncState)
        {
            // Pass the ids that RegisterNodes returned. Unregistering frees what the server held
            // for them.
            UnregisterNodesRequest request = new UnregisterNodesRequest();
            request.RequestHeader = requestHeader;
            request.NodesToUnregister = nodesToUnregister;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the UnregisterNodes service.
        /// </summary>
        public ResponseHeader EndUnregisterNodes(IAsyncResult result)
        {
            // UnregisterNodes has no per-node results, so only the response header comes back.
            UnregisterNodesResponse response = EndSendRequest<UnregisterNodesResponse>(result);
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the Call service.
        /// </summary>
        public IAsyncResult BeginCall(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, AsyncCallback callback, object asyncState)
        {
            // Each CallMethodRequest names an object, a method on it and its input arguments. Many
            // methods can go in one request.
            CallRequest request = new CallRequest();
            request.RequestHeader = requestHeader;
            request.MethodsToCall = methodsToCall;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Call service.
        /// </summary>
        public ResponseHeader EndCall(IAsyncResult result, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // results follows the order of methodsToCall, and each entry holds that method's
            // status and output arguments.
            CallResponse response = EndSendRequest<CallResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the CreateMonitoredItems service.
        /// </summary>
        public IAsyncResult BeginCreateMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, AsyncCallback callback, object asyncState)
        {
            // subscriptionId comes from an earlier CreateSubscription. timestampsToReturn applies
            // to every item created by this request.
            CreateMonitoredItemsRequest request = new CreateMonitoredItemsRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.TimestampsToReturn = timestampsToReturn;
            request.ItemsToCreate = itemsToCreate;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CreateMonitoredItems service.
        /// </summary>
        public ResponseHeader EndCreateMonitoredItems(IAsyncResult result, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // results follows the order of itemsToCreate. Each entry holds the server's id for the
            // item and the sampling interval and queue size it actually granted, which can differ
            // from what was asked.
            CreateMonitoredItemsResponse response = EndSendRequest<CreateMonitoredItemsResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the ModifyMonitoredItems service.
        /// </summary>
        public IAsyncResult BeginModifyMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemModifyRequestCollection itemsToModify, AsyncCallback callback, object asyncState)
        {
            // Items are named by the ids the server assigned when it created them.
            // timestampsToReturn replaces the setting for the items changed here.
            ModifyMonitoredItemsRequest request = new ModifyMonitoredItemsRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.TimestampsToReturn = timestampsToReturn;
            request.ItemsToModify = itemsToModify;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the ModifyMonitoredItems service.
        /// </summary>
        public ResponseHeader EndModifyMonitoredItems(IAsyncResult result, out MonitoredItemModifyResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // results follows the order of itemsToModify and holds the values the server actually
            // granted.
            ModifyMonitoredItemsResponse response = EndSendRequest<ModifyMonitoredItemsResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the SetMonitoringMode service.
        /// </summary>
        public IAsyncResult BeginSetMonitoringMode(RequestHeader requestHeader, uint subscriptionId, MonitoringMode monitoringMode, UInt32Collection monitoredItemIds, AsyncCallback callback, object asyncState)
        {
            // One monitoring mode is applied to every listed item of the subscription.
            SetMonitoringModeRequest request = new SetMonitoringModeRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.MonitoringMode = monitoringMode;
            request.MonitoredItemIds = monitoredItemIds;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the SetMonitoringMode service.
        /// </summary>
        public ResponseHeader EndSetMonitoringMode(IAsyncResult result, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // Each status in results belongs to the item at the same position in monitoredItemIds.
            SetMonitoringModeResponse response = EndSendRequest<SetMonitoringModeResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the SetTriggering service.
        /// </summary>
        public IAsyncResult BeginSetTriggering(RequestHeader requestHeader, uint subscriptionId, uint triggeringItemId, UInt32Collection linksToAdd, UInt32Collection linksToRemove, AsyncCallback callback, object asyncState)
        {
            // linksToAdd and linksToRemove both name items of the same subscription that the
            // triggering item will or will no longer trigger. Either list can be empty.
            SetTriggeringRequest request = new SetTriggeringRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.TriggeringItemId = triggeringItemId;
            request.LinksToAdd = linksToAdd;
            request.LinksToRemove = linksToRemove;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the SetTriggering service.
        /// </summary>
        public ResponseHeader EndSetTriggering(IAsyncResult result, out StatusCodeCollection addResults, out DiagnosticInfoCollection addDiagnosticInfos, out StatusCodeCollection removeResults, out DiagnosticInfoCollection removeDiagnosticInfos)
        {
            // Add and remove results come back as separate lists, each matching the position of
            // its own list in the request.
            SetTriggeringResponse response = EndSendRequest<SetTriggeringResponse>(result);
            addResults = response.AddResults;
            addDiagnosticInfos = response.AddDiagnosticInfos;
            removeResults = response.RemoveResults;
            removeDiagnosticInfos = response.RemoveDiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the DeleteMonitoredItems service.
        /// </summary>
        public IAsyncResult BeginDeleteMonitoredItems(RequestHeader requestHeader, uint subscriptionId, UInt32Collection monitoredItemIds, AsyncCallback callback, object asyncState)
        {
            // Deleting an item also removes any triggering links that refer to it.
            DeleteMonitoredItemsRequest request = new DeleteMonitoredItemsRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.MonitoredItemIds = monitoredItemIds;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteMonitoredItems service.
        /// </summary>
        public ResponseHeader EndDeleteMonitoredItems(IAsyncResult result, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // results follows the order of monitoredItemIds.
            DeleteMonitoredItemsResponse response = EndSendRequest<DeleteMonitoredItemsResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the CreateSubscription service.
        /// </summary>
        public IAsyncResult BeginCreateSubscription(RequestHeader requestHeader, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, bool publishingEnabled, byte priority, AsyncCallback callback, object asyncState)
        {
            // requestedPublishingInterval is in milliseconds. A lifetime count of at least three
            // times the keep-alive count is expected, and a maxNotificationsPerPublish of 0 means
            // no limit. priority ranks this subscription against the session's other
            // subscriptions.
            CreateSubscriptionRequest request = new CreateSubscriptionRequest();
            request.RequestHeader = requestHeader;
            request.RequestedPublishingInterval = requestedPublishingInterval;
            request.RequestedLifetimeCount = requestedLifetimeCount;
            request.RequestedMaxKeepAliveCount = requestedMaxKeepAliveCount;
            request.MaxNotificationsPerPublish = maxNotificationsPerPublish;
            request.PublishingEnabled = publishingEnabled;
            request.Priority = priority;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CreateSubscription service.
        /// </summary>
        public ResponseHeader EndCreateSubscription(IAsyncResult result, out uint subscriptionId, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            // The revised values are what the server will actually use, so any timing logic should
            // rely on them rather than on the requested values.
            CreateSubscriptionResponse response = EndSendRequest<CreateSubscriptionResponse>(result);
            subscriptionId = response.SubscriptionId;
            revisedPublishingInterval = response.RevisedPublishingInterval;
            revisedLifetimeCount = response.RevisedLifetimeCount;
            revisedMaxKeepAliveCount = response.RevisedMaxKeepAliveCount;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the ModifySubscription service.
        /// </summary>
        public IAsyncResult BeginModifySubscription(RequestHeader requestHeader, uint subscriptionId, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, byte priority, AsyncCallback callback, object asyncState)
        {
            // Unlike CreateSubscription, this request carries no publishingEnabled;
            // SetPublishingMode switches publishing on or off.
            ModifySubscriptionRequest request = new ModifySubscriptionRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.RequestedPublishingInterval = requestedPublishingInterval;
            request.RequestedLifetimeCount = requestedLifetimeCount;
            request.RequestedMaxKeepAliveCount = requestedMaxKeepAliveCount;
            request.MaxNotificationsPerPublish = maxNotificationsPerPublish;
            request.Priority = priority;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the ModifySubscription service.
        /// </summary>
        public ResponseHeader EndModifySubscription(IAsyncResult result, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            // The three revised values replace the ones from CreateSubscription or from an earlier
            // modify.
            ModifySubscriptionResponse response = EndSendRequest<ModifySubscriptionResponse>(result);
            revisedPublishingInterval = response.RevisedPublishingInterval;
            revisedLifetimeCount = response.RevisedLifetimeCount;
            revisedMaxKeepAliveCount = response.RevisedMaxKeepAliveCount;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the SetPublishingMode service.
        /// </summary>
        public IAsyncResult BeginSetPublishingMode(RequestHeader requestHeader, bool publishingEnabled, UInt32Collection subscriptionIds, AsyncCallback callback, object asyncState)
        {
            // One publishingEnabled value is applied to every listed subscription.
            SetPublishingModeRequest request = new SetPublishingModeRequest();
            request.RequestHeader = requestHeader;
            request.PublishingEnabled = publishingEnabled;
            request.SubscriptionIds = subscriptionIds;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the SetPublishingMode service.
        /// </summary>
        public ResponseHeader EndSetPublishingMode(IAsyncResult result, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // results follows the order of subscriptionIds.
            SetPublishingModeResponse response = EndSendRequest<SetPublishingModeResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the Publish service.
        /// </summary>
        public IAsyncResult BeginPublish(RequestHeader requestHeader, SubscriptionAcknowledgementCollection subscriptionAcknowledgements, AsyncCallback callback, object asyncState)
        {
            // Each acknowledgement names a subscription and the sequence number of a notification
            // already received, so the server can drop its stored copy. The server can hold the
            // request until it has notifications or a keep-alive to send.
            PublishRequest request = new PublishRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionAcknowledgements = subscriptionAcknowledgements;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Publish service.
        /// </summary>
        public ResponseHeader EndPublish(IAsyncResult result, out uint subscriptionId, out UInt32Collection availableSequenceNumbers, out bool moreNotifications, out NotificationMessage notificationMessage, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // moreNotifications means the server has more to send than fit in this message.
            // availableSequenceNumbers lists the messages still held that Republish can fetch.
            // results follows the order of the acknowledgements sent.
            PublishResponse response = EndSendRequest<PublishResponse>(result);
            subscriptionId = response.SubscriptionId;
            availableSequenceNumbers = response.AvailableSequenceNumbers;
            moreNotifications = response.MoreNotifications;
            notificationMessage = response.NotificationMessage;
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the Republish service.
        /// </summary>
        public IAsyncResult BeginRepublish(RequestHeader requestHeader, uint subscriptionId, uint retransmitSequenceNumber, AsyncCallback callback, object asyncState)
        {
            // retransmitSequenceNumber should be one of the availableSequenceNumbers from a
            // Publish response for this subscription.
            RepublishRequest request = new RepublishRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.RetransmitSequenceNumber = retransmitSequenceNumber;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Republish service.
        /// </summary>
        public ResponseHeader EndRepublish(IAsyncResult result, out NotificationMessage notificationMessage)
        {
            // Only the re-sent NotificationMessage and the header come back.
            RepublishResponse response = EndSendRequest<RepublishResponse>(result);
            notificationMessage = response.NotificationMessage;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the TransferSubscriptions service.
        /// </summary>
        public IAsyncResult BeginTransferSubscriptions(RequestHeader requestHeader, UInt32Collection subscriptionIds, bool sendInitialValues, AsyncCallback callback, object asyncState)
        {
            // Moves the subscriptions to this session. sendInitialValues asks the server to send
            // the current values of the monitored items after the transfer.
            TransferSubscriptionsRequest request = new TransferSubscriptionsRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionIds = subscriptionIds;
            request.SendInitialValues = sendInitialValues;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the TransferSubscriptions service.
        /// </summary>
        public ResponseHeader EndTransferSubscriptions(IAsyncResult result, out TransferResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // Each TransferResult follows the order of subscriptionIds and holds a status and the
            // sequence numbers still available for republishing.
            TransferSubscriptionsResponse response = EndSendRequest<TransferSubscriptionsResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the DeleteSubscriptions service.
        /// </summary>
        public IAsyncResult BeginDeleteSubscriptions(RequestHeader requestHeader, UInt32Collection subscriptionIds, AsyncCallback callback, object asyncState)
        {
            // Deleting a subscription also deletes its monitored items.
            DeleteSubscriptionsRequest request = new DeleteSubscriptionsRequest();
            request.RequestHeader = requestHeader;
            request.SubscriptionIds = subscriptionIds;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteSubscriptions service.
        /// </summary>
        public ResponseHeader EndDeleteSubscriptions(IAsyncResult result, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // results follows the order of subscriptionIds.
            DeleteSubscriptionsResponse response = EndSendRequest<DeleteSubscriptionsResponse>(result);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the CloseSession service.
        /// </summary>
        public IAsyncResult BeginCloseSession(RequestHeader requestHeader, bool deleteSubscriptions, AsyncCallback callback, object asyncState)
        {
            // With deleteSubscriptions set to false, the session's subscriptions are kept on the
            // server so they can be transferred to another session.
            CloseSessionRequest request = new CloseSessionRequest();
            request.RequestHeader = requestHeader;
            request.DeleteSubscriptions = deleteSubscriptions;
            return BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CloseSession service.
        /// </summary>
        public ResponseHeader EndCloseSession(IAsyncResult result)
        {
            // CloseSession returns nothing but the response header.
            CloseSessionResponse response = EndSendRequest<CloseSessionResponse>(result);
            return response.ResponseHeader;
        }
    }
}
