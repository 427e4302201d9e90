/*
 * A Newtonsoft serializer preset that writes property names in camelCase and enums as their names.
 * CamelCaseText = false keeps enum names in their declared casing. Setup errors are logged, and
 * the serializer keeps whatever settings were applied before the failure.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;

namespace SolbeRa.Connect.Service
{
    public class SolbeRaConnectSerializer : JsonSerializer
    {
        private readonly ILogger _log = Log.ForContext<SolbeRaConnectSerializer>();

        public SolbeRaConnectSerializer()
        {
            try
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
                Converters.Add(new StringEnumConverter { CamelCaseText = false });

                _log.Debug("SolbeRaConnectSerializer initialised successfully");
            }
            catch (System.Exception ex)
            {
                _log.Error("Failed to initialise SolbeRaConnectSerializer: {Error}", ex.Message);
            }
        }
    }
}
