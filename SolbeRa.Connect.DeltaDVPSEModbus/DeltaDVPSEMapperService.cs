/*
 * Maps device serial numbers to DeltaDVPSEConnector instances and links events received over HTTP
 * to the connector that polls each device. DeltaDVPSEConnector.Start registers itself here, and
 * DeltaDVPSEApiModule forwards each bound event by its UID. Both methods log only the exception
 * message and swallow the error.
 */
using ILogger = Serilog.ILogger;

namespace SolbeRa.Connect.DeltaDVPSEModbus
{
    /// <summary>
    /// Static map for determining connectors for each device as they koming in.
    /// </summary>
    public class DeltaDVPSEMapperService
    {
        private static readonly ILogger _logger = Serilog.Log.ForContext<DeltaDVPSEMapperService>();
        /// <summary>
        /// A static map shared by every request and connector; entries are only added, and the
        /// first registration for a serial number wins.
        /// </summary>
        private static Dictionary<string, DeltaDVPSEConnector> Connectors = new Dictionary<string, DeltaDVPSEConnector>();

        public static void Register(string deviceSerialNumber, DeltaDVPSEConnector connector)
        {
            try
            {
                if (!Connectors.ContainsKey(deviceSerialNumber))
                {
                    Connectors.Add(deviceSerialNumber, connector);
                    _logger.Information("Connector registered for device '{DeviceSerialNumber}'.", deviceSerialNumber);
                }
                else
                {
                    _logger.Warning("Connector already registered for device '{DeviceSerialNumber}'.", deviceSerialNumber);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        public static void Forward(string deviceSerialNumber, Data.Contracts.Model.RawEvent rawEvent)
        {
            try
            {
                // Events for serial numbers with no registered connector, for example one that
                // arrives before Start has run, are logged and discarded, and the caller still
                // sees a normal return.
                if (!Connectors.ContainsKey(deviceSerialNumber))
                {
                    _logger.Error("Event received from device '{DeviceSerialNumber}', but no connector is registered.", deviceSerialNumber);
                    return;
                }

                _logger.Debug("Forwarding event for device '{DeviceSerialNumber}'.", deviceSerialNumber);
                Connectors[deviceSerialNumber].Save(rawEvent);
                _logger.Information("Event forwarded successfully for device '{DeviceSerialNumber}'.", deviceSerialNumber);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }
    }
}
