using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    #region BeforeConnectEventArgs Class
    /// <summary>
    /// A class that stores event arguments associated with BeforeConnect events.
    /// </summary>
    public class BeforeConnectEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public BeforeConnectEventArgs(Session session)
        {
            Session = session;
        }

        /// <summary>
        /// The session being connected.
        /// </summary>
        public Session Session { get; private set; }
    }
    #endregion

    #region ActionFailedEventArgs Class
    /// <summary>
    /// Arguments associated with a failed action.
    /// </summary>
    public class ActionFailedEventArgs : EventArgs
    {
        /// <summary>
        /// The error that caused the action to fail.
        /// </summary>
        public Exception Exception { get; set; }
    }
    #endregion

    #region ApplicationRegisteredEventArgs Class
    /// <summary>
    /// Contains information about a registered application.
    /// </summary>
    public class ApplicationRegisteredEventArgs
    {
        /// <summary>
        /// The ways in which an application can have been registered.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Application was newly registered.
            /// </summary>
            NewlyRegistered = 0,

            /// <summary>
            /// Application wasn't registered as already registered with the same URI.
            /// </summary>
            AlreadyRegistered = 1,

            /// <summary>
            /// Application was already registered, but was updated with new values.
            /// </summary>
            Updated = 2,
        }

        /// <summary>
        /// The id assigned to the application.
        /// </summary>
        public NodeId ApplicationId { get; set; }

        /// <summary>
        /// The mode in which the application was registered. 
        /// </summary>
        public Mode RegisteredApplicationMode { get; set; }
    }
    #endregion

    #region HistoryDataReadResult Class
    /// <summary>
    /// A data structure that contains the result of a RaHistoryDataRead or HistoryEventRead.
    /// </summary>
    public class HistoryDataReadResult
    {
        /// <summary>
        /// The error code or good of the operation.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Used to continue a history read after a call returns with StatusCode equals Good and the ContinuatioinPoint property is not null.
        /// </summary>
        public byte[] ContinuationPoint { get; set; }

        /// <summary>
        /// The values read from the server.
        /// </summary>
        public List<DataValue> DataValues { get; set; }

        /// <summary>
        /// Describes the modification history of a data value.
        /// </summary>
        public List<ModificationInfo> ModificationInfo { get; set; }
    }
    #endregion

    #region HistoryDataUpdateResult Class
    /// <summary>
    /// A data structure that contains the result of a HistoryDataUpdate.
    /// </summary>
    public class HistoryDataUpdateResult
    {
        /// <summary>
        /// The error code or good of the operation.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// A status code for each input (item updated).
        /// </summary>
        public List<StatusCode> OperationResults { get; set; }
    }
    #endregion

    #region HistoryEventReadResult Class
    /// <summary>
    /// A data structure that contains the result of a RaHistoryEventRead or HistoryEventRead.
    /// </summary>
    public class HistoryEventReadResult
    {
        /// <summary>
        /// The error code or good of the operation.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Used to continue a history read after a call returns with StatusCode equals Good and
        /// the ContinuatioinPoint property is not set to null.
        /// </summary>
        public byte[] ContinuationPoint { get; set; }

        /// <summary>
        /// The event field values returned from the server. Events to be filtered out by filter are not included.
        /// </summary>
        public List<HistoryEventFieldList> Events { get; set; }
    }
    #endregion

    #region HistoryEventUpdateResult Class
    /// <summary>
    /// A data structure that contains the result of a HistoryEventUpdate.
    /// </summary>
    public class HistoryEventUpdateResult
    {
        /// <summary>
        /// The error code or good of the operation.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// A status code for each input (item updated).
        /// </summary>
        public List<StatusCode> OperationResults { get; set; }
    }
    #endregion

    #region PropertyChangeRequestedEventArgs
    /// <summary>
    /// Provides access to the event parameters associated with a property change
    /// request.
    /// </summary>
    public class PropertyChangeRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// The name of the property whose value is being set.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// The new value for the property.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Initializes the event arguments.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value of the property.</param>
        public PropertyChangeRequestedEventArgs(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }
    }
    #endregion

    #region MethodDescription Class
    /// <summary>
    /// Describes a method on the server.
    /// </summary>
    public class MethodDescription
    {
        /// <summary>
        /// The node id for the method.
        /// </summary>
        public NodeId MethodId { get; set; }

        /// <summary>
        /// The name of the method.
        /// </summary>
        public QualifiedName BrowseName { get; set; }

        /// <summary>
        /// A localized display name for the method.
        /// </summary>
        public LocalizedText DisplayName { get; set; }

        /// <summary>
        /// A localized description for the method.
        /// </summary>
        public LocalizedText Description { get; set; }

        /// <summary>
        /// The input arguments for the method.
        /// </summary>
        public Argument[] InputArguments { get; set; }

        /// <summary>
        /// The output arguments for the method.
        /// </summary>
        public Argument[] OutputArguments { get; set; }

        /// <summary>
        /// Can be set to any application defined object.
        /// </summary>
        public Object UserData { get; set; }
    }
    #endregion

    #region MethodInvocation Class
    /// <summary>
    /// Stores a record of a method call.
    /// </summary>
    public class MethodInvocation
    {
        /// <summary>
        /// The id for the object that was called.
        /// </summary>
        public NodeId ObjectId { get; set; }

        /// <summary>
        /// The id for the method that was called.
        /// </summary>
        public NodeId MethodId { get; set; }

        /// <summary>
        /// The status code associated with the method call.
        /// </summary>
        public StatusCode Error { get; set; }

        /// <summary>
        /// The inputs that were passed to the method.
        /// </summary>
        public List<Variant> InputArguments { get; set; }

        /// <summary>
        /// The error associated with an input argument.
        /// </summary>
        public StatusCode[] InputArgumentErrors { get; set; }

        /// <summary>
        /// The outputs that were returned by the method.
        /// </summary>
        public Variant[] OutputArguments { get; set; }

        /// <summary>
        /// Can be set to any application defined object.
        /// </summary>
        public Object UserData { get; set; }
    }
    #endregion

    #region PubSubConfigurationMethodHelper Class
    /// <summary>
    /// A class that implements the PubSubConfiguration FileType utility functions.
    /// </summary>
    public class PubSubConfigurationMethodHelper : FileMethodHelper
    {
        /// <summary>
        /// Constructs an instance of the helper.
        /// </summary>
        public PubSubConfigurationMethodHelper(ApplicationInstanceBase application)
        :
            base(application)
        {
        }

        /// <summary>
        /// Constructs an instance of the helper.
        /// </summary>
        /// <param name="session">The session.</param>
        public PubSubConfigurationMethodHelper(Session session)
        :
            base(session)
        {
        }

        #region CloseAndUpdate Support Functions
        /// <summary>
        /// Calls the CloseAndUpdate method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="fileHandle">A handle indicating the ExistingUpdated file to be closed.</param>
        /// <param name="requireCompleteUpdate">Flag to indicate if the server shall require the complete PubSub configuration to be in the file or if it can support partial updates, i.e. if the file can contain only new elements or elements where only some values have to be changed.</param>
        /// <param name="configurationReferences">An array of references that point to the DataSetFolder objects for the reference PublishedDataSets, Connection objects and SecurityGroupFolder objects that should be updated.</param>
        /// <returns>The result of the method call.</returns>
        public PubSubConfigurationCloseAndUpdateResult CloseAndUpdate(
            uint fileHandle,
            bool requireCompleteUpdate,
            PubSubConfigurationRefDataType[] configurationReferences)
        {
            // A timeout of 0 makes the Begin method use the default operation timeout. The End
            // call blocks until completion.
            IAsyncResult result = BeginCloseAndUpdate(
                fileHandle,
                requireCompleteUpdate,
                configurationReferences,
                0,
                null,
                null);

            return EndCloseAndUpdate(result);
        }

        /// <summary>
        /// Calls the CloseAndUpdate method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="fileHandle">A handle indicating the ExistingUpdated file to be closed.</param>
        /// <param name="requireCompleteUpdate">Flag to indicate if the server shall require the complete PubSub configuration to be in the file or if it can support partial updates, i.e. if the file can contain only new elements or elements where only some values have to be changed.</param>
        /// <param name="configurationReferences">An array of references that point to the DataSetFolder objects for the reference PublishedDataSets, Connection objects and SecurityGroupFolder objects that should be updated.</param>
        /// <param name="timeout">Operation will timeout if not completed in this time (ms). Pass 0 to use the default timeout.</param>
        /// <returns>The result of the method call.</returns>
        public PubSubConfigurationCloseAndUpdateResult CloseAndUpdate(
            uint fileHandle,
            bool requireCompleteUpdate,
            PubSubConfigurationRefDataType[] configurationReferences,
            int timeout)
        {
            IAsyncResult result = BeginCloseAndUpdate(
                fileHandle,
                requireCompleteUpdate,
                configurationReferences,
                timeout,
                null,
                null);

            return EndCloseAndUpdate(result);
        }

        /// <summary>
        /// Begins an asynchronous request to call the CloseAndUpdate method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="fileHandle">A handle indicating the ExistingUpdated file to be closed.</param>
        /// <param name="requireCompleteUpdate">Flag to indicate if the server shall require the complete PubSub configuration to be in the file or if it can support partial updates, i.e. if the file can contain only new elements or elements where only some values have to be changed.</param>
        /// <param name="configurationReferences">An array of references that point to the DataSetFolder objects for the reference PublishedDataSets, Connection objects and SecurityGroupFolder objects that should be updated.</param>
        /// <param name="timeout">Operation will timeout if not completed in this time (ms). Pass 0 to use the default timeout.</param>
        /// <param name="callback">The callback to use when the request completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result of the method call.</returns>
        public IAsyncResult BeginCloseAndUpdate(
            uint fileHandle,
            bool requireCompleteUpdate,
            PubSubConfigurationRefDataType[] configurationReferences,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // Negative timeouts are treated the same as 0 and get the default operation timeout.
            if (timeout <= 0) timeout = DefaultRequestSettings.OperationTimeout;

            CloseAndUpdateAsyncState state = new CloseAndUpdateAsyncState(
                callback,
                callbackData,
                timeout);

            state.Session = Session;
            state.RequireCompleteUpdate = requireCompleteUpdate;
            state.ConfigurationReferences = configurationReferences;
            state.FileHandle = fileHandle;
            // The deadline is fixed once, here. The connect step and the call both draw on it, so
            // a slow connect leaves less time for the call.
            state.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // When there is no connection, the call is made from the connect callback instead.
            // This method then returns at once with the state still pending.
            if (!IsConnected)
            {
                BeginConnect(OnCloseAndUpdateConnectComplete, state);
                // Session is read again after BeginConnect, and the completion handlers compare
                // this stored value against the current Session. If the stored value is kept from
                // before the connect, that check compares the wrong session.
                state.Session = Session;
                return state;
            }

            // Errors raised while building or sending the request, including the TimeoutException
            // from GetRequestSettings, are stored on the state instead of being thrown to the
            // caller.
            try
            {
                // The order of the arguments must match the method signature: file handle, the
                // complete-update flag, then the reference array. The array is wrapped in a
                // Variant explicitly.
                List<Variant> inputArguments = new List<Variant>
                {
                    state.FileHandle,
                    state.RequireCompleteUpdate,
                    new Variant(state.ConfigurationReferences),
                };

                ServiceClient.BeginCall(
                    state.Session,
                    FileNodeId,
                    MethodIds.PubSubConfigurationType_CloseAndUpdate,
                    inputArguments,
                    GetRequestSettings(state.Deadline),
                    OnCloseAndUpdateCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// An class that tracks an asynchronous operation in progress.
        /// </summary>
        private class CloseAndUpdateAsyncState : AsyncResultBase
        {
            /// <summary>
            /// The session.
            /// </summary>
            public Session Session = null;

            /// <summary>
            /// The deadline.
            /// </summary>
            public DateTime Deadline;

            /// <summary>
            /// A handle indicating the ExistingUpdated file to be closed.
            /// </summary>
            public uint FileHandle;

            /// <summary>
            /// Flag to indicate if the server shall require the complete PubSub configuration to be in the file or if it can support partial updates, i.e. if the file can contain only new elements or elements where only some values have to be changed.
            /// </summary>
            public bool RequireCompleteUpdate;

            /// <summary>
            /// An array of references that point to the DataSetFolder objects for the reference PublishedDataSets, Connection objects and SecurityGroupFolder objects that should be updated.
            /// </summary>
            public PubSubConfigurationRefDataType[] ConfigurationReferences;

            /// <summary>
            /// The result of the method call.
            /// </summary>
            public PubSubConfigurationCloseAndUpdateResult Result;

            /// <summary>
            /// Initializes the asynchronous operation.
            /// </summary>
            public CloseAndUpdateAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout) 
            : 
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Completes an asynchronous request to call the CloseAndUpdate method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="result">The result object returned from the BeginCloseAndUpdate call.</param>
        /// <returns>The result of the method call.</returns>
        public PubSubConfigurationCloseAndUpdateResult EndCloseAndUpdate(
            IAsyncResult result)
        {
            // Both null and a result from a different Begin method fail the type check and throw
            // ArgumentNullException.
            CloseAndUpdateAsyncState state = result as CloseAndUpdateAsyncState;

            if (!(result is CloseAndUpdateAsyncState))
            {
                throw new ArgumentNullException(nameof(result));
            }

            // Blocks the calling thread until the operation completes or faults. Result is set
            // only on the success path.
            AsyncResultBase.WaitForComplete(state);

            return state.Result;
        }

        /// <summary>
        /// Handles the complete event for the connect.
        /// </summary>
        private void OnCloseAndUpdateConnectComplete(IAsyncResult result)
        {
            // AsyncState is the state object that BeginCloseAndUpdate passed to BeginConnect.
            CloseAndUpdateAsyncState state = (CloseAndUpdateAsyncState)result.AsyncState;
            
            try
            {
                // complete the call.
                state.Session.EndConnect(result);

                // If the helper's Session was swapped out while the connect was in progress, the
                // operation is abandoned with BadOperationAbandoned and no call is made on the old
                // session.
                if (!ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // This must build the same argument list as BeginCloseAndUpdate, so any change has
                // to be made in both places.
                List<Variant> inputArguments = new List<Variant>
                {
                    state.FileHandle,
                    state.RequireCompleteUpdate,
                    new Variant(state.ConfigurationReferences),
                };

                ServiceClient.BeginCall(
                    state.Session,
                    FileNodeId,
                    MethodIds.PubSubConfigurationType_CloseAndUpdate,
                    inputArguments,
                    GetRequestSettings(state.Deadline),
                    OnCloseAndUpdateCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

        }

        /// <summary>
        /// Handles the complete event for the method call.
        /// </summary>
        private void OnCloseAndUpdateCallComplete(IAsyncResult result)
        {
            CloseAndUpdateAsyncState state = (CloseAndUpdateAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> inputArgumentErrors = null;
                List<Variant> outputArguments = null;

                // Errors on individual input arguments are read here but never checked. Only the
                // overall status decides whether the call failed.
                StatusCode error = ServiceClient.EndCall(
                    state.Session,
                    result,
                    out inputArgumentErrors,
                    out outputArguments);

                // The same session check is made again after the call returns, because Session can
                // change while the call is in flight. Here the result is thrown away even if the
                // server succeeded.
                if (!ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // A bad overall status faults the operation with that code, and no output is read.
                if (error.IsBad())
                {
                    state.Fault(error);
                    return;
                }

                // The session is closed only on this path. An abandoned or bad call leaves it
                // open, and this runs before the output count check, so a reply with too few
                // outputs still disconnects.
                if (MustCloseSession)
                {
                    Disconnect();
                }

                // CloseAndUpdate must return at least four outputs, otherwise the operation faults
                // with BadUnexpectedError. Outputs past the fourth are ignored.
                if (outputArguments == null || outputArguments.Count < 4)
                {
                    state.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                // The order of the outputs is fixed: applied flag, per-reference results,
                // configuration values, configuration objects. A missing or mistyped value falls
                // back to false or a null array, so the arrays in the result may be null.
                state.Result = new PubSubConfigurationCloseAndUpdateResult(
                    outputArguments[0].GetValue<bool>(false),
                    outputArguments[1].GetValue<StatusCode[]>(null),
                    outputArguments[2].GetValue<PubSubConfigurationValueDataType[]>(null),
                    outputArguments[3].GetValue<NodeId[]>(null));

                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region ReserveIds Support Functions
        /// <summary>
        /// Calls the ReserveIds method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="transportProfileUri">URI of the transport protocol that is used in the PublishedDataSet objects in the PubSub configuration.</param>
        /// <param name="numReqWriterGroupIds">Requested number of new DataSetWriterGroup ids that are reserved.</param>
        /// <param name="numReqDataSetWriterIds">Requested number of new DataSetWriter ids that are reserved. The reserved identifiers are unique within the server for this stack configuration. The method will not reserve more than 65535 ids.</param>
        /// <returns>The result of the method call.</returns>
        public PubSubConfigurationReserveIdsResult ReserveIds(
            string transportProfileUri,
            ushort numReqWriterGroupIds,
            ushort numReqDataSetWriterIds)
        {
            // A timeout of 0 makes the Begin method use the default operation timeout. The End
            // call blocks until completion.
            IAsyncResult result = BeginReserveIds(
                transportProfileUri,
                numReqWriterGroupIds,
                numReqDataSetWriterIds,
                0,
                null,
                null);

            return EndReserveIds(result);
        }

        /// <summary>
        /// Calls the ReserveIds method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="transportProfileUri">URI of the transport protocol that is used in the PublishedDataSet objects in the PubSub configuration.</param>
        /// <param name="numReqWriterGroupIds">Requested number of new DataSetWriterGroup ids that are reserved.</param>
        /// <param name="numReqDataSetWriterIds">Requested number of new DataSetWriter ids that are reserved. The reserved identifiers are unique within the server for this stack configuration. The method will not reserve more than 65535 ids.</param>
        /// <param name="timeout">Operation will timeout if not completed in this time (ms). Pass 0 to use the default timeout.</param>
        /// <returns>The result of the method call.</returns>
        public PubSubConfigurationReserveIdsResult ReserveIds(
            string transportProfileUri,
            ushort numReqWriterGroupIds,
            ushort numReqDataSetWriterIds,
            int timeout)
        {
            IAsyncResult result = BeginReserveIds(
                transportProfileUri,
                numReqWriterGroupIds,
                numReqDataSetWriterIds,
                timeout,
                null,
                null);

            return EndReserveIds(result);
        }

        /// <summary>
        /// Begins an asynchronous request to call the ReserveIds method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="transportProfileUri">URI of the transport protocol that is used in the PublishedDataSet objects in the PubSub configuration.</param>
        /// <param name="numReqWriterGroupIds">Requested number of new DataSetWriterGroup ids that are reserved.</param>
        /// <param name="numReqDataSetWriterIds">Requested number of new DataSetWriter ids that are reserved. The reserved identifiers are unique within the server for this stack configuration. The method will not reserve more than 65535 ids.</param>
        /// <param name="timeout">Operation will timeout if not completed in this time (ms). Pass 0 to use the default timeout.</param>
        /// <param name="callback">The callback to use when the request completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result of the method call.</returns>
        public IAsyncResult BeginReserveIds(
            string transportProfileUri,
            ushort numReqWriterGroupIds,
            ushort numReqDataSetWriterIds,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // Negative timeouts are treated the same as 0 and get the default operation timeout.
            if (timeout <= 0) timeout = DefaultRequestSettings.OperationTimeout;

            ReserveIdsAsyncState state = new ReserveIdsAsyncState(
                callback,
                callbackData,
                timeout);

            state.Session = Session;
            state.TransportProfileUri = transportProfileUri;
            state.NumReqWriterGroupIds = numReqWriterGroupIds;
            state.NumReqDataSetWriterIds = numReqDataSetWriterIds;
            state.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            if (!IsConnected)
            {
                // When there is no connection, the call is made from the connect callback. Session
                // is read again afterwards for the same reason as in BeginCloseAndUpdate.
                BeginConnect(OnReserveIdsConnectComplete, state);
                state.Session = Session;
                return state;
            }

            try
            {
                // The order of the arguments must match the method signature: transport profile
                // URI, writer group count, data set writer count.
                List<Variant> inputArguments = new List<Variant>
                {
                    state.TransportProfileUri,
                    state.NumReqWriterGroupIds,
                    state.NumReqDataSetWriterIds,
                };

                ServiceClient.BeginCall(
                    state.Session,
                    FileNodeId,
                    MethodIds.PubSubConfigurationType_ReserveIds,
                    inputArguments,
                    GetRequestSettings(state.Deadline),
                    OnReserveIdsCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// An class that tracks an asynchronous operation in progress.
        /// </summary>
        private class ReserveIdsAsyncState : AsyncResultBase
        {
            /// <summary>
            /// The session.
            /// </summary>
            public Session Session = null;

            /// <summary>
            /// The deadline.
            /// </summary>
            public DateTime Deadline;

            /// <summary>
            /// URI of the transport protocol that is used in the PublishedDataSet objects in the PubSub configuration.
            /// </summary>
            public string TransportProfileUri;

            /// <summary>
            /// Requested number of new DataSetWriterGroup ids that are reserved.
            /// </summary>
            public ushort NumReqWriterGroupIds;

            /// <summary>
            /// Requested number of new DataSetWriter ids that are reserved. The reserved identifiers are unique within the server for this stack configuration. The method will not reserve more than 65535 ids.
            /// </summary>
            public ushort NumReqDataSetWriterIds;

            /// <summary>
            /// The result of the method call.
            /// </summary>
            public PubSubConfigurationReserveIdsResult Result;

            /// <summary>
            /// Initializes the asynchronous operation.
            /// </summary>
            public ReserveIdsAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout) 
            : 
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Completes an asynchronous request to call the ReserveIds method on the PubSubConfigurationType.
        /// </summary>
        /// <param name="result">The result object returned from the BeginReserveIds call.</param>
        /// <returns>The result of the method call.</returns>
        public PubSubConfigurationReserveIdsResult EndReserveIds(
            IAsyncResult result)
        {
            // Both null and a result from a different Begin method throw ArgumentNullException.
            ReserveIdsAsyncState state = result as ReserveIdsAsyncState;

            if (!(result is ReserveIdsAsyncState))
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            return state.Result;
        }

        /// <summary>
        /// Handles the complete event for the connect.
        /// </summary>
        private void OnReserveIdsConnectComplete(IAsyncResult result)
        {
            ReserveIdsAsyncState state = (ReserveIdsAsyncState)result.AsyncState;
            
            try
            {
                // complete the call.
                state.Session.EndConnect(result);

                // If Session was replaced during the connect, the operation is abandoned with no
                // call made on the old session.
                if (!ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // This must build the same argument list as BeginReserveIds.
                List<Variant> inputArguments = new List<Variant>
                {
                    state.TransportProfileUri,
                    state.NumReqWriterGroupIds,
                    state.NumReqDataSetWriterIds,
                };

                ServiceClient.BeginCall(
                    state.Session,
                    FileNodeId,
                    MethodIds.PubSubConfigurationType_ReserveIds,
                    inputArguments,
                    GetRequestSettings(state.Deadline),
                    OnReserveIdsCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

        }

        /// <summary>
        /// Handles the complete event for the method call.
        /// </summary>
        private void OnReserveIdsCallComplete(IAsyncResult result)
        {
            ReserveIdsAsyncState state = (ReserveIdsAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> inputArgumentErrors = null;
                List<Variant> outputArguments = null;

                StatusCode error = ServiceClient.EndCall(
                    state.Session,
                    result,
                    out inputArgumentErrors,
                    out outputArguments);

                // Even a successful reply is thrown away if Session changed while the call was in
                // flight.
                if (!ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (error.IsBad())
                {
                    state.Fault(error);
                    return;
                }

                // The session is closed before the output check, and only when the call status is
                // not bad.
                if (MustCloseSession)
                {
                    Disconnect();
                }

                // ReserveIds must return at least three outputs, otherwise the operation faults
                // with BadUnexpectedError. Extra outputs are ignored.
                if (outputArguments == null || outputArguments.Count < 3)
                {
                    state.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                // The order of the outputs is fixed: default publisher id, writer group ids, data
                // set writer ids. The id arrays may be null if the server sent a value that is not
                // a UInt16 array.
                state.Result = new PubSubConfigurationReserveIdsResult(
                    outputArguments[0].GetValue<Variant>(default(Variant)),
                    outputArguments[1].GetValue<UInt16[]>(null),
                    outputArguments[2].GetValue<UInt16[]>(null));

                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        /// <summary>
        /// Returns the request settings to use for method calls.
        /// </summary>
        private RequestSettings GetRequestSettings(DateTime deadline)
        {
            // Works out how much of the single deadline is left, so the time spent connecting
            // comes out of the same budget as the call. For example, a 5000 ms timeout with a
            // connect that took 1200 ms leaves about 3800 ms for the call.
            double timeout = (deadline - DateTime.UtcNow).TotalMilliseconds;

            // A deadline that has already passed throws TimeoutException. Every caller runs inside
            // a try block that turns this into a fault on the async state, so the caller sees it
            // from the End method, not from Begin.
            if (timeout <= 0)
            {
                throw new TimeoutException();
            }

            RequestSettings settings = new RequestSettings();
            
            // The cast drops the fractional part, so 3799.6 ms becomes 3799. A remaining 0.4 ms
            // gets past the check above but becomes 0 here.
            settings.OperationTimeout = (int)timeout;
            // Only the timeout is worked out per call. The diagnostics masks and the per-request
            // operation limit always come from the default settings.
            settings.DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks;
            settings.MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest;
            
            return settings;
        }
    }
    #endregion

    #region PubSubConfigurationCloseAndUpdateResult Class
    /// <summary>
    /// Stores the result of a PubSubConfigurationType.CloseAndUpdate call.
    /// </summary>
    public class PubSubConfigurationCloseAndUpdateResult
    {
        /// <summary>
        /// Returns true if the server has reconfigured itself to match the configuration provided.
        /// </summary>
        public bool ChangesApplied { get; }

        /// <summary>
        /// The success or failure of each reference update.
        /// Same size or zero length.
        /// </summary>
        public StatusCode[] ReferencesResults { get; }

        /// <summary>
        /// List of key/value pairs requiring an additional configuration step in the Part 14. 
        /// </summary>
        public PubSubConfigurationValueDataType[] ConfigurationValues { get; }

        /// <summary>
        /// List of NodeIds of added configuration objects that allow calling function methods.
        /// </summary>
        public NodeId[] ConfigurationObjects { get; }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public PubSubConfigurationCloseAndUpdateResult(bool changesApplied, StatusCode[] referencesResults, PubSubConfigurationValueDataType[] configurationValues, NodeId[] configurationObjects)
        {
            // The arrays are stored as they were passed in, so the caller and this result share
            // the same instances.
            ChangesApplied = changesApplied;
            ReferencesResults = referencesResults;
            ConfigurationValues = configurationValues;
            ConfigurationObjects = configurationObjects;
        }
    }
    #endregion

    #region PubSubConfigurationReserveIdsResult Class
    /// <summary>
    /// Stores the result of a PubSubConfigurationType.ReserveIds call.
    /// </summary>
    public class PubSubConfigurationReserveIdsResult
    {
        /// <summary>
        /// The value for default PublishedDataSet Publisher identifier.  
        /// </summary>
        public Variant DefaultPublisherId { get; }

        /// <summary>
        /// List of reserved WriterGroup ids.
        /// </summary>
        public UInt16[] WriterGroupIds { get; }

        /// <summary>
        /// List of reserved DataSetWriter ids.
        /// </summary>
        public UInt16[] DataSetWriterIds { get; }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public PubSubConfigurationReserveIdsResult(Variant defaultPublisherId, UInt16[] writerGroupIds, UInt16[] dataSetWriterIds)
        {
            // The id arrays are stored as they were passed in, and either may be null when the
            // server output could not be read as a UInt16 array.
            DefaultPublisherId = defaultPublisherId;
            WriterGroupIds = writerGroupIds;
            DataSetWriterIds = dataSetWriterIds;
        }
    }
    #endregion

    #region MethodDispatcher Class
    /// <summary>
    /// Dispatchers methods to target nodes.
    /// </summary>
    public class MethodDispatcher : IMethodDispatcher
    {
        /// <summary>
        /// Initializes the object with the client to use.
        /// </summary>
        public MethodDispatcher(IServiceClient client, NodeId objectToCall)
        {
            // Both the client and the target object are required up front, because every
            // invocation uses them.
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (objectToCall == null) throw new ArgumentNullException(nameof(objectToCall));

            m_client = client;
            m_objectToCall = objectToCall;
        }

        /// <summary>
        /// Calls the method.
        /// </summary>
        public async Task<CallMethodResult> InvokeAsync(
            ExpandedNodeId methodToCall,
            List<Variant> inputArguments,
            IList<string> inputArgumentNames,
            CancellationToken cancellationToken)
        {
            // The method id is resolved against the client's namespace table, so a namespace the
            // client does not know cannot be mapped to a NodeId here.
            var results = await ServiceClient.CallAsync(
                m_client,
                m_objectToCall,
                methodToCall.ToNodeId(m_client.NamespaceUris),
                inputArguments,
                null,
                cancellationToken).ConfigureAwait(false);

            int index = 0;

            // The results are expected as a List of StatusCode. The cast throws
            // InvalidCastException if the collection is of another type, and a null collection
            // skips the per-argument checks.
            if (((List<StatusCode>)results.InputArgumentResults) != null)
            {
                // Only the first bad argument is reported. Per-argument errors are checked before
                // the overall status, so a specific argument error wins over the general failure.
                foreach (var error in ((List<StatusCode>)results.InputArgumentResults))
                {
                    if (error.IsBad())
                    {
                        // The argument is named only when its position falls within the names
                        // list. For example, with two names, a bad third argument throws the
                        // unnamed form. A null names list throws as soon as any argument is bad.
                        if (index < inputArgumentNames.Count)
                        {
                            throw new MethodCallArgumentException(inputArgumentNames[index], error);
                        }

                        throw new MethodCallArgumentException(error);
                    }

                    // The index follows the position in the results, which the server returns in
                    // the same order as the input arguments.
                    index++;
                }
            }

            // Only a bad overall status throws. Good and uncertain results are returned to the
            // caller as they are.
            if (results.StatusCode.IsBad())
            {
                throw new ExternalStatusException(results.StatusCode);
            }

            return results;
        }

        /// <summary>
        /// The client to use when calling a method.
        /// </summary>
        private readonly IServiceClient m_client;

        /// <summary>
        /// The object to call.
        /// </summary>
        private readonly NodeId m_objectToCall;
    }
    #endregion
}
