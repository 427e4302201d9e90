namespace SolbeRa.Connect.Connector.Model
{
    // Processed event ids of the Fanuc FOCAS processor: 015's SolbeRaEvent where it names the event; where it
    // names none, the raw id (lock, unlock, alarm "EventID : 113", system info, mode); NOTHING = 0 is never saved.
    public enum ProcessingEventType
    {
        /// <summary>
        /// NOTHING is never saved, so 0 must not be given to a real event.
        /// </summary>
        NOTHING = 0,
        MACHINE_INFO = 17,
        FEED_HOLD = 19,
        STOP_ERROR = 45,        // ERROR_SIGNAL_ON
        OPERATION_MODE = 60,
        AXES_ON = 66,
        AXES_OFF = 67,
        SPINDLE_ON = 68,
        SPINDLE_OFF = 69,
        CYCLE_START = 70,
        CYCLE_END = 71,
        PROGRAMED_STOP_ON = 92, // INTRA_CYCLE_IDLE_REASON
        SPINDLE_SPEED = 100,    // SPINDLE_SPEED_OVERRIDE_INFO
        FEED_PER_MINUTE = 101,  // FEED_RATE_OVERRIDE_INFO
        Warning_Info = 109,     // CNC_OPERATOR_MESSAGE
        SYSTEM_ALARM = 113,
        HEARTBEAT = 200,        // MTD_HEARTBEAT
        EDGE_STATUS = 201,      // MTD_CON_STATUS_CHANGE
        /// <summary>
        /// RESET to MACHINE_UNLOCK keep the raw ids 400 to 403. EMERGENCY_MODE_OFF takes 404, which
        /// has no raw counterpart.
        /// </summary>
        RESET = 400,
        EMERGENCY_MODE_ON = 401,
        MACHINE_LOCK = 402,
        MACHINE_UNLOCK = 403,
        EMERGENCY_MODE_OFF = 404
    }
}
