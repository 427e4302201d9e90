namespace SolbeRa.Connect.Contracts.Constants
{
    /// <summary>
    /// These codes are numbered separately from LWRawEvents, and the same number can mean different
    /// things: 51 is SPINDLE_SPEED_OVERRIDE there but MACHINE_ON here. A code only means something
    /// together with its class.
    /// </summary>
    public class SolbeRaEvent
    {
        public const ushort MACHINE_ON = 51;

        public const ushort MACHINE_OFF = 52;

        //Operator Logged In
        public const ushort OPERATOR_LOGIN = 53;

        //Operator Logged Out
        public const ushort OPERATOR_LOGOUT = 54;

        //Consumable Change Request
        public const ushort CONSUMABLE_CHANGE = 55;

        //Inspection data
        public const ushort INSPECTION_DATA = 56;

        //M63 part count
        public const ushort PART_COUNT = 57;

        /// <summary>
        /// 60 sits between PREVIOUS_PART_REJECTION (59) and SUPERVISOR_LOGIN (61). Values in this
        /// class are not in numeric order, so search the whole class before choosing a number.
        /// </summary>
        public const ushort ASSEMBLY_LINE_PART_COUNT = 60;

        //Reject Part
        public const ushort PART_REJECTION = 58;

        //Previous cycle's part was rejected
        public const ushort PREVIOUS_PART_REJECTION = 59;

        //Supervisor logged in
        public const ushort SUPERVISOR_LOGIN = 61;

        //Supervisor logged out
        public const ushort SUPERVISOR_LOGOUT = 62;

        //M17 - starts idle due to awaiting next part
        public const ushort INTRA_CYCLE_IDLE_START = 63;

        //M17 - Ends idle due to awaiting next part
        public const ushort INTRA_CYCLE_IDLE_END = 64;

        //M06 - Tool change is occurring
        public const ushort TOOL_CHANGE = 65;

        //TBEvent_AxesOn - indicates the machine is actively cutting
        public const ushort AXIS_ON = 66;

        //TBEvent_AxesOff - idle, awaiting start of next cycle
        public const ushort AXIS_OFF = 67;

        //TBEvent_SpindleOn - indicates the spindle is turning,
        public const ushort SPINDLE_ON = 68;

        //TBEvent_SpindleOff - indicates the spindle is no longer turning,
        public const ushort SPINDLE_OFF = 69;

        //Indicates the machine's program pallet has changed
        public const ushort PALLET_CHANGE = 80;

        //M13[1] TBEvent_MachineStart - signals the start of a cutting cycle
        public const ushort CYCLE_START = 70;

        //M13[0] TBEvent_MachineStart - signals the end of a cutting cycle
        public const ushort CYCLE_END = 71;

        /// <summary>
        /// On/off codes come in consecutive pairs with ON first: 75/76 here, and likewise 77/78,
        /// 45/46 and 125 to 130.
        /// </summary>
        public const ushort AUTO_MODE_ON = 75;
        public const ushort AUTO_MODE_OFF = 76;
        /// <summary>
        /// Renaming any public constant here breaks every caller that refers to it by name.
        /// </summary>
        public const ushort PART_CHANGE_PART_NUMMBER = 93;
        public const ushort BATCH_DETAILS = 193;
        public const ushort PART_CHANGE_PROGRAM_NUMMBER = 44;
        public const ushort AUTOMATIC_TOOL_CHANGE = 91;
        public const ushort INTRA_CYCLE_IDLE_REASON = 92;
        public const ushort INTER_CYCLE_IDLE_REASON = 94;
        public const ushort PART_SERIAL_NUMBER = 95;
        /// <summary>
        /// Shift and break boundaries use consecutive start/end codes: 96/97 and 98/99.
        /// </summary>
        public const ushort SHIFT_START = 96;
        public const ushort SHIFT_END = 97;
        public const ushort BREAK_START = 98;
        public const ushort BREAK_END = 99;

        //Indicates to the ignore decimation list for the device
        public const ushort START_IGNORING_CYCLES = 41;

        //Indicates the end of the decimation list for the device
        public const ushort END_IGNORING_CYCLES = 42;

        //MTD-side 'machine running' status. Used by DRVs rpi_connector
        public const ushort MACHINE_RUNNING = 43;

        //MTD-side 'machine not running' status. Used by DRVs rpi_connector
        public const ushort MACHINE_NOT_RUNNING = 44;

        //M50 P15 - Indicates the beginning of shop floor programming.
        public const ushort PROVE_OUT_BEGIN = 38;

        //M51 P15 - Indicates the end of shop floor programming
        public const ushort PROVE_OUT_END = 39;

        //Maintenance request was triggered
        public const ushort MAINTENANCE_REQUEST = 115;

        //Maintenance started
        public const ushort MAINTENANCE_START = 116;

        //Maintenance ended
        public const ushort MAINTENANCE_END = 117;

        //Maintenance Approved
        public const ushort MAINTENANCE_APPROVE = 118;
        /// <summary>
        /// INSERT_CHANGE and EDGE_CHANGE take 120 and 121 after the maintenance block 115 to 118.
        /// 119 is not assigned in this class.
        /// </summary>
        public const ushort INSERT_CHANGE = 120;
        public const ushort EDGE_CHANGE = 121;

        //Heartbeat for SysInfo
        public const ushort MTD_HEARTBEAT = 200;

        //Heartbeat for connection status
        public const ushort MTD_CON_STATUS_CHANGE = 201;

        //Indicates that the stateCollectorFS is out-of-sync with the server's time
        public const ushort MTD_CLOCK_DRIFT = 202;
        /// <summary>
        /// Station status and heartbeat follow the MTD pair: 203 is the connection status change
        /// and 210 is the heartbeat.
        /// </summary>
        public const ushort STATION_CON_STATUS_CHANGE = 203;
        public const ushort STATION_HEARTBEAT = 210;

        //M78 - Indicates that the current program was sent to an MTD
        public const ushort DNC_TRANSMIT = 204;

        //M79 - Indicates that a program was retrieved by an MTD
        public const ushort DNC_RECEIVE = 205;

        //Triggered by mPOD once the current alert is viewed
        public const ushort mPOD_ALERT_VIEWED = 206;

        //Indicates the machine may be in jog mode
        public const ushort JOB_CHANGE = 250;

        //M54 - starts an update of production quantities
        public const ushort BEGIN_UPDATE = 251;

        //M58 - identifies part number and quantities
        public const ushort PRODUCTION_UPDATE_1 = 252;

        //M55 - starts an update of production quantities
        public const ushort END_UPDATE = 253;

        //M59 - api_m59 - identifies downtime + downtime reason
        public const ushort DOWNTIME_DURATION = 254;

        //M57 - identifies part number, part number + consumables
        public const ushort PRODUCTION_UPDATE_2 = 257;

        //TBEvent_MachineJob - Job Details as per NT spec.
        public const ushort JOB_UPDATE = 260;

        //Refer to 260 and 261
        public const ushort JOB_UPDATE1 = 261;

        //Refer to 260 and 261
        public const ushort JOB_UPDATE2 = 262;

        //Refer to 260 and 261
        public const ushort JOB_UPDATE3 = 263;

        //Start Job
        public const ushort START_JOB = 264;

        //End Job
        public const ushort END_JOB = 265;

        //Indicates the employee currently operating the machine has been changed
        public const ushort OPERATOR_JOB_START = 274;

        /// <summary>
        /// 275 is the counterpart of OPERATOR_JOB_START (274).
        /// </summary>
        public const ushort OPERATOR_JOB_END = 275;
        /// <summary>
        /// 9001 is far above every other code in this class, so it cannot meet any of them. Any
        /// ushort up to 65535 fits.
        /// </summary>
        public const ushort STORE_RAW_EVENTS = 9001;
        /// <summary>
        /// Error signal and each lamp get separate ON and OFF codes rather than one code with a
        /// state.
        /// </summary>
        public const ushort ERROR_SIGNAL_ON = 45;
        public const ushort ERROR_SIGNAL_OFF = 46;
        public const ushort DEVICE_TIMEOUT = 48;
        public const ushort RED_LAMP_ON = 125;
        public const ushort RED_LAMP_OFF = 126;
        public const ushort GREEN_LAMP_ON = 127;
        public const ushort GREEN_LAMP_OFF = 128;
        public const ushort YELLOW_LAMP_ON = 129;
        public const ushort YELLOW_LAMP_OFF = 130;
        /// <summary>
        /// The override info codes take 100 and 101, just below the spindle no-load pair 102/103.
        /// </summary>
        public const ushort SPINDLE_SPEED_OVERRIDE_INFO = 100;

        //M25
        public const ushort FEED_RATE_OVERRIDE_INFO = 101;

        //M41[1] - indicates the beginning of a spindle no load period
        public const ushort START_SPINDLE_NOLOAD = 102;

        // M41[0] - indicates the end of a spindle noload period
        public const ushort END_SPINDLE_NOLOAD = 103;

        /// <summary>
        /// M150,M151,M152,M153,M154,M155,M156,M157
        /// </summary>
        public const ushort CNC_OPERATOR_MESSAGE = 109;

        //Automatic Part rejection
        public const ushort AUTO_PART_REJECTION = 158;
        /// <summary>
        /// ENERGY_PULSE is 49 here but 14 in LWRawEvents. The same name carries a different number
        /// in each class.
        /// </summary>
        public const ushort ENERGY_PULSE = 49;
        /// <summary>
        /// REJECT_PART (266) is a separate code from PART_REJECTION (58) and AUTO_PART_REJECTION
        /// (158). Code handling rejections must list each number it expects.
        /// </summary>
        public const ushort REJECT_PART = 266;
        public const ushort INSPECT_PART = 267;
        public const ushort DEVICE_POWER_ON = 77;
        public const ushort DEVICE_POWER_OFF = 78;
    }
}
