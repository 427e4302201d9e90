/*
 * Describes one machine: log file, device type, settings, serial number, flags for sending data
 * and locking its control panel, retention days for raw and processed events, and processing
 * state.
 */
namespace SolbeRa.Connect.Data.Contracts.Model
{
    public class Machine
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string LogFile { get; set; }

        public DeviceType DeviceType { get; set; }

        public string Settings { get; set; }

        public string DeviceSerialNumber { get; set; }

        public bool SendDataToServer { get; set; }

        public bool LockMachineContolPanel { get; set; }

        public int DaysToRetainRawEvents { get; set; }

        public int DaysToRetainProcessedEvents { get; set; }

        public bool IsProcessing { get; set; }

        public int ProcessedEvents { get; set; }

        /// <summary>
        /// Creating a DeviceType here leaves a new Machine with non-null DeviceType and
        /// DeviceType.Fields, both empty until set.
        /// </summary>
        public Machine()
        {
            DeviceType = new DeviceType();
        }
    }
}
