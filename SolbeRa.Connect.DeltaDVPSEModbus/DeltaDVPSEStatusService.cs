/*
 * Keeps a list of line status records for each device in a static dictionary keyed by serial
 * number, and stores that dictionary as JSON in a file. Init loads the dictionary once from the
 * file, or starts empty when the file is missing or cannot be read. GetStatus calls Init on first
 * use and creates twenty default lines for an unknown device. Set replaces a device's list, and
 * Save writes the whole dictionary back to the file. Reads and writes of the dictionary's entries
 * run under the shared sync lock.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

using SolbeRa.Connect.DeltaDVPSEModbus.model;

namespace SolbeRa.Connect.DeltaDVPSEModbus
{
    public class DeltaDVPSEStatusService
    {
        private static readonly ILogger _logger = Log.ForContext<DeltaDVPSEStatusService>();
        /// <summary>
        /// This lock object is public, and Init, GetStatus, Set and Save all lock on it, so outside
        /// code that holds it blocks them.
        /// </summary>
        public static readonly object sync = new object();
        /// <summary>
        /// Maps a serial number to that device's line records; it stays null until Init runs and is
        /// shared by all callers.
        /// </summary>
        private static Dictionary<string, List<DeltaDVPSEeventData>> DeviceStatusHolder;

        /// <summary>
        /// Never throws: an error is logged and the caller gets an empty list that is not stored.
        /// </summary>
        public static List<DeltaDVPSEeventData> GetStatus(string deviceSerialNumber)
        {
            try
            {
                if (DeviceStatusHolder == null)
                { Init(); }

                lock (sync)
                {
                    if (!DeviceStatusHolder.ContainsKey(deviceSerialNumber))
                    {
                        DeviceStatusHolder.Add(deviceSerialNumber, new List<DeltaDVPSEeventData>());
                        _logger.Debug("Status for the device '{DeviceSerialNumber}' not found, initializing to default values.",
                            deviceSerialNumber);

                        for (int i = 1; i <= 20; i++)
                        {
                            DeltaDVPSEeventData deltaDVPSEeventData = new DeltaDVPSEeventData()
                            {
                                LineNumber = i,
                                LineStatus = 0,
                                Type = 1,
                                Value = 0
                            };

                            DeviceStatusHolder[deviceSerialNumber].Add(deltaDVPSEeventData);
                        }
                    }

                    // Returns the stored list itself, not a copy, so changes a caller makes to it
                    // show up in later calls and in Save.
                    return DeviceStatusHolder[deviceSerialNumber];
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error getting status for device '{DeviceSerialNumber}'.", deviceSerialNumber);
                return new List<DeltaDVPSEeventData>();
            }
        }
        /// <summary>
        /// Errors are logged, not thrown.
        /// </summary>
        public static void Set(string deviceSerialNumber, List<DeltaDVPSEeventData> data)
        {
            try
            {
                lock (sync)
                {
                    if (!DeviceStatusHolder.ContainsKey(deviceSerialNumber))
                    {
                        DeviceStatusHolder.Add(deviceSerialNumber, new List<DeltaDVPSEeventData>());
                        _logger.Debug("Device '{DeviceSerialNumber}' not found in status holder, adding new entry.",
                            deviceSerialNumber);
                    }

                    // The indexer assignment replaces any existing entry, so the caller's list
                    // object becomes the stored state.
                    DeviceStatusHolder[deviceSerialNumber] = data;
                    _logger.Information("Status updated for device '{DeviceSerialNumber}'.", deviceSerialNumber);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error setting status for device '{DeviceSerialNumber}'.", deviceSerialNumber);
            }
        }

        public static void Init()
        {
            lock (sync)
            {
                // Loading happens at most once, and later calls keep the in-memory state even if
                // the file changes.
                if (DeviceStatusHolder != null) return;

                if (!File.Exists(GetStatusFilePath()))
                {
                    _logger.Debug("Modbus TCP/IP device status file not available, creating new status holder.");
                    DeviceStatusHolder = new Dictionary<string, List<DeltaDVPSEeventData>>();
                    return;
                }

                try
                {
                    // The whole file is parsed at once; if reading or parsing fails, the state
                    // falls back to an empty dictionary, so saved statuses are dropped and devices
                    // start again from defaults in GetStatus.
                    DeviceStatusHolder = JsonConvert.DeserializeObject<Dictionary<string, List<DeltaDVPSEeventData>>>(File.ReadAllText(GetStatusFilePath()));
                    _logger.Information("Device status loaded successfully from file.");
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "Error deserializing the device status from status file.");
                    DeviceStatusHolder = new Dictionary<string, List<DeltaDVPSEeventData>>();
                }
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                // Nothing is written before Init has run, so an unloaded state never overwrites
                // the file.
                if (DeviceStatusHolder == null) return;

                try
                {
                    // Overwrites the file with the full dictionary; a failure is logged and the
                    // in-memory state stays as it is.
                    File.WriteAllText(GetStatusFilePath(), JsonConvert.SerializeObject(DeviceStatusHolder));
                    _logger.Information("Device status saved successfully to file.");
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "Error serializing the device status to status file.");
                }
            }
        }

        private static string GetStatusFilePath()
        {
            try
            {
                // Init and Save both use this path, so the file lives in the application's base
                // directory.
                return AppDomain.CurrentDomain.BaseDirectory + "ModbusTcpIpdevicestatus.json";
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error getting status file path.");
                return string.Empty;
            }
        }
    }
}
