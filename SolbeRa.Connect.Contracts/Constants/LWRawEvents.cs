/*
 * Defines numeric event type codes as ushort constants, one per raw signal kind, with no methods
 * or state. Codes run from 1 to 20 and then from 51 to 60. Every value in the class is distinct,
 * so a code maps back to at most one name.
 */
namespace SolbeRa.Connect.Contracts.Constants
{
    /// <summary>
    /// Because these members are const, their values are copied into each assembly that references
    /// them when it is compiled. If a number here changes, those callers must be rebuilt, or they
    /// keep using the old code.
    /// </summary>
    public class LWRawEvents
    {
        /// <summary>
        /// Declaration of LWRawEvents : M255
        /// </summary>
        //M30
        public const ushort MACHINE_POWER = 1;

        //M12
        public const ushort CYCLE = 2;

        //M08
        public const ushort AXIS = 3;

        //M03
        public const ushort SPINDLE = 4;

        //M06
        public const ushort TOOL_CHANGE = 5;

        //M13
        public const ushort ACTIVE_PALLET = 6;

        //M64
        public const ushort AUTO_MODE = 7;

        //M56
        public const ushort ERROR_SIGNAL = 8;

        //M51[0]
        public const ushort RED_LAMP = 9;

        //M51[1]
        public const ushort GREEN_LAMP = 10;

        //M51[2]
        public const ushort YELLOW_LAMP = 11;

        //M01
        public const ushort OPTIONAL_STOP = 12;

        //M00
        public const ushort PROGRAMMED_STOP = 13;

        //Energy Pulse
        public const ushort ENERGY_PULSE = 14;
        /// <summary>
        /// Codes 15 to 18 continue the sequence without a gap but have no signal comment above
        /// them.
        /// </summary>
        public const ushort DEVICE_POWER = 15;
        public const ushort CONNECTION_STATUS = 16;
        public const ushort SYSTEM_INFO = 17;
        public const ushort HEARTBEAT = 18;

        //M48
        public const ushort FEED_HOLD = 19;

        //M200
        public const ushort MACHINE = 20;

        //M06
        public const ushort SPINDLE_SPEED_OVERRIDE = 51;

        //M07
        public const ushort FEED_RATE_OVERRIDE = 52;

        //M41
        public const ushort SPINDLE_LOAD = 53;

        //M42
        public const ushort SPINDLE_TEMPERATURE = 54;

        //M150
        public const ushort OPERATOR_MESSAGE = 55;

        //150
        public const ushort CNC_ALRAM = 56;

        //164
        public const ushort SERVO_LOAD = 57;

        //159
        public const ushort SERVO_TEMERATURE = 58;

        //155
        public const ushort AUTO_PART_REJECTION = 59;

        /// <summary>
        /// Machine Statuses
        /// </summary>
        public const ushort MODE = 60;
    }
}
