namespace SolbeRa.Connect.Common.Repository
{
    // Raw event ids of the Fanuc FOCAS connector (FanucRawEvent.Id): the ids it sets, named as in 015's LWRawEvents.
    // Reset and Emergency have no raw id in the connector nor in LWRawEvents: values beside its own 402/403.
    public enum FREventType
    {
        /// <summary>
        /// Each value equals its LWRawEvents constant because the connector sets these ids, so a
        /// renumbered member no longer matches.
        /// </summary>
        Cycle = 2,              // LWRawEvents.CYCLE
        Axis = 3,               // LWRawEvents.AXIS
        Spindle = 4,            // LWRawEvents.SPINDLE
        StopError = 8,          // LWRawEvents.ERROR_SIGNAL
        OptionalStop = 12,      // LWRawEvents.OPTIONAL_STOP
        ProgrammeStop = 13,     // LWRawEvents.PROGRAMMED_STOP
        edge_status = 16,       // LWRawEvents.CONNECTION_STATUS
        GetMachineInfo = 17,    // LWRawEvents.SYSTEM_INFO
        HeartBeat = 18,         // LWRawEvents.HEARTBEAT
        FeedHold = 19,          // LWRawEvents.FEED_HOLD
        SpindleOutput = 51,     // LWRawEvents.SPINDLE_SPEED_OVERRIDE
        FeedPerMinute = 52,     // LWRawEvents.FEED_RATE_OVERRIDE
        WarningInfo = 55,       // LWRawEvents.OPERATOR_MESSAGE
        OperationMode = 60,     // LWRawEvents.MODE
        OEMAlarm = 113,         // the connector's alarm message event
        /// <summary>
        /// Reset and Emergency sit at 400 and 401 beside MachieLock and MachineUnLock, since
        /// neither has a raw id.
        /// </summary>
        Reset = 400,
        Emergency = 401,
        MachieLock = 402,
        MachineUnLock = 403
    }
}
