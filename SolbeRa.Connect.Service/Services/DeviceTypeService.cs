/*
 * Loads device type definitions from deviceType.json beside the executable and keeps them in a
 * per-instance list after the first successful read. Each type's Settings string is parsed as JSON
 * into its Fields list. The container makes a new instance per resolution, so the cache lasts only
 * as long as the instance holding it.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Serilog;
using System.Collections.Generic;
using System.IO;

namespace SolbeRa.Connect.Service.Services
{
    public class DeviceTypeService : IDeviceTypeService
    {
        /// <summary>
        /// The field stays null until a load succeeds; a missing file leaves it null, so the next
        /// call tries the file again.
        /// </summary>
        List<DeviceType> deviceTypes;
        private readonly ILogger _log = Log.ForContext<DeviceTypeService>();

        /// <summary>
        /// Returns the cached list itself, not a copy, so a caller that changes it changes later
        /// results from this instance. Unexpected failures yield a new empty list. One example is a
        /// file holding JSON null, which makes the loop below throw.
        /// </summary>
        public List<DeviceType> GetAll()
        {
            try
            {
                if (deviceTypes == null)
                {
                    var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "deviceType.json");
                    _log.Debug("Loading device types from {FilePath}", filePath);

                    if (File.Exists(filePath))
                    {
                        string json = File.ReadAllText(filePath);
                        deviceTypes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DeviceType>>(json);
                        _log.Information("Loaded {Count} device types from file", deviceTypes?.Count ?? 0);
                    }
                    else
                    {
                        _log.Warning("Device type file not found at {FilePath}", filePath);
                        return new List<DeviceType>();
                    }

                    foreach (var deviceType in deviceTypes)
                    {
                        // A type with empty Settings keeps whatever Fields the file held. A type
                        // whose Settings fail to parse is logged and kept with its Fields
                        // unchanged, and the loop continues.
                        if (!string.IsNullOrEmpty(deviceType.Settings))
                        {
                            try
                            {
                                deviceType.Fields = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CustomField>>(deviceType.Settings);
                                _log.Debug("Parsed {FieldCount} fields for device type {DeviceType}",
                                    deviceType.Fields?.Count ?? 0, deviceType.Name);
                            }
                            catch (System.Exception parseEx)
                            {
                                _log.Error("Failed to parse Settings for device type {DeviceType}: {Error}",
                                    deviceType.Name, parseEx.Message);
                            }
                        }
                    }
                }
                else
                {
                    _log.Debug("Returning cached device types ({Count} entries)", deviceTypes.Count);
                }
            }
            catch (System.Exception ex)
            {
                _log.Error("Failed to load device types: {Error}", ex.Message);
                return new List<DeviceType>();
            }

            return deviceTypes;
        }
    }
}
