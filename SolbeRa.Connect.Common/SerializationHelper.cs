/*
 * Converts objects to UTF-8 JSON bytes and back with Newtonsoft.Json, logging any exception
 * through a Serilog logger tied to this class instead of throwing it.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Text;
using ILogger = Serilog.ILogger;

namespace SolbeRa.Connect.Common
{
    public static class SerializationHelper
    {
        private static readonly ILogger _log = Log.ForContext(typeof(SerializationHelper));

        public static byte[] ToByteArray<T>(T obj)
        {
            try
            {
                var jsonString = JsonConvert.SerializeObject(obj);
                return Encoding.UTF8.GetBytes(jsonString);
            }
            catch (Exception ex)
            {
                _log.Error(
                    ex,
                    "Error occurred while serializing object of type {Type} to byte array.", typeof(T).Name);
                // An empty array signals failure, so callers check Length rather than catch an
                // exception.
                return Array.Empty<byte>();
            }
        }

        public static T? FromByteArray<T>(byte[] data)
        {
            try
            {
                var jsonString = Encoding.UTF8.GetString(data);
                // A null data array also ends in the catch below, since GetString throws on null.
                return JsonConvert.DeserializeObject<T>(jsonString);
            }
            catch (Exception ex)
            {
                _log.Error(
                    ex,
                    "Error occurred while deserializing byte array to object of type {Type}.", typeof(T).Name);
                // Failure returns default, which a caller cannot tell apart from a payload whose
                // JSON is null.
                return default;
            }
        }
    }
}
