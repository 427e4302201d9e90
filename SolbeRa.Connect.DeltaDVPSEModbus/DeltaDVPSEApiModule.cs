/*
 * Accepts HTTP POSTs at /io_log and binds the body to a DeltaDVPSEevent. It wraps the event as a
 * RawEvent, with the whole event serialized to JSON and its TIM string parsed as the occurrence
 * time. It then hands the RawEvent to DeltaDVPSEMapperService.Forward, keyed by the event's UID.
 * The reply is 200 unless binding, parsing or serializing throws, and then it is 500.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.DeltaDVPSEModbus.model;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using HttpStatusCode = Nancy.HttpStatusCode;
using ILogger = Serilog.ILogger;

namespace SolbeRa.Connect.DeltaDVPSEModbus
{
    /// <summary>
    /// Module to recieve modbus output
    /// </summary>
    public class DeltaDVPSEApiModule : NancyModule
    {
        private static readonly ILogger _logger = Serilog.Log.ForContext<DeltaDVPSEApiModule>();

        public DeltaDVPSEApiModule()
            : base("/io_log")
        {
            Post("/", _ => Save());
        }

        private HttpStatusCode Save()
        {

            try
            {
                var devicelog = this.Bind<DeltaDVPSEevent>();
                //Re-map into a RawEvent - EL Queue.
                _logger.Debug("Modbus TCP/IP event received from device '{UID}'", devicelog.UID);

                // DateTime.Parse uses the current culture and throws on a null or unparseable TIM,
                // which sends the request to the catch and a 500 reply.
                var rawEvent = new RawEvent
                {
                    DataReceived = JsonConvert.SerializeObject(devicelog),
                    OccuredAt = DateTime.Parse(devicelog.TIM)
                };

                _logger.Information("Forwarding raw event for device '{UID}' occurred at '{Time}'", devicelog.UID, devicelog.TIM);

                //Forward to the mapper service - each event is delivered by a unique serial number for each device
                DeltaDVPSEMapperService.Forward(devicelog.UID, rawEvent);
                _logger.Debug("Event successfully forwarded for device '{UID}'", devicelog.UID);

                // Forward logs and swallows its own exceptions and silently drops unregistered
                // UIDs, so OK here does not prove a connector stored the event.
                return HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to process Modbus TCP/IP event.");
                return HttpStatusCode.InternalServerError;
            }
        }
    }
}
