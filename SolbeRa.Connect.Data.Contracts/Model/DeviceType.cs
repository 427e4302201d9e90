/*
 * Describes a device type: station flag, whether firmware version and SIM are required, default
 * serial number, settings text and screen, the assembly and class names of its connector and
 * processor, and its custom fields.
 */
namespace SolbeRa.Connect.Data.Contracts.Model
{
    public class DeviceType
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsStation { get; set; }

        public bool IsFirmwareVersionRequire { get; set; }

        public bool IsSIMRequire { get; set; }

        public string DefaultSerialNumber { get; set; }

        public string Settings { get; set; }

        public string SettingsScreen { get; set; }

        public string DeviceDescription { get; set; }

        public string DeviceGuid { get; set; }

        public int DISignalsSettingMode { get; set; }

        public string ConnectorAssemblyName { get; set; }

        public string ConnectorClassName { get; set; }

        public string ProcessorAssemblyName { get; set; }

        public string ProcessorClassName { get; set; }

        public List<CustomField> Fields { get; set; }

        /// <summary>
        /// Fields = [] builds an empty List&lt;CustomField&gt;, so a new DeviceType never starts
        /// with a null Fields list.
        /// </summary>
        public DeviceType()
        {
            Fields = [];
        }
    }
}
