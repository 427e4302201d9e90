/*
 * A RestSharp request-body serializer built on Newtonsoft JSON that writes compact output with
 * double-quoted strings. The parameterless constructor drops null and default-valued members,
 * while the other constructor uses whatever serializer it is given. Serialize logs failures and
 * rethrows them, so RestSharp sees the error.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;
using Serilog;
using System;
using System.IO;

namespace SolbeRa.Connect.Service
{
    public class TeltaRelSerializer : ISerializer
    {

        // Default serializer
        private readonly Newtonsoft.Json.JsonSerializer serializer;

        // LWC Logger
        private readonly ILogger _log = Log.ForContext<TeltaRelSerializer>();

        public TeltaRelSerializer()
        {
            try
            {
                ContentType = "application/json";
                // With these settings, an object whose Count is 0 and Name is null serializes to
                // {} because both members hold their default values.
                serializer = new Newtonsoft.Json.JsonSerializer()
                {
                    // Don't serialize nulls, just leave the default value or empty in the DTO
                    NullValueHandling = NullValueHandling.Ignore,

                    // Don't break just because the API is sending us properties that don't exist in our object structure
                    MissingMemberHandling = MissingMemberHandling.Ignore,

                    DefaultValueHandling = DefaultValueHandling.Ignore
                };

                _log.Debug("TeltaRelSerializer initialised with default settings");
            }
            catch (Exception ex)
            {
                _log.Error("Failed to initialise TeltaRelSerializer: {Error}", ex.Message);
            }
        }

        /// <summary>
        /// The given serializer is stored as is. A null one makes each later Serialize call fail
        /// with an exception that is logged and rethrown.
        /// </summary>
        public TeltaRelSerializer(Newtonsoft.Json.JsonSerializer slzr)
        {
            try
            {
                ContentType = "application/json";
                serializer = slzr;

                _log.Debug("TeltaRelSerializer initialised with custom serializer");
            }
            catch (Exception ex)
            {
                _log.Error("Failed to initialise TeltaRelSerializer with custom serializer: {Error}", ex.Message);
            }
        }

        /// <summary>
        /// Serialize the object as JSON
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>JSON as String</returns>
        public string Serialize(object obj)
        {
            try
            {
                // The string is taken from the StringWriter before the using declarations dispose
                // both writers at method exit.
                using var stringWriter = new StringWriter();
                using var jsonTextWriter = new JsonTextWriter(stringWriter);

                jsonTextWriter.Formatting = Formatting.None;
                jsonTextWriter.QuoteChar = '"';

                serializer.Serialize(jsonTextWriter, obj);
                var result = stringWriter.ToString();

                _log.Debug("Serialized object of type {Type}", obj?.GetType().Name);
                return result;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to serialize object of type {Type}: {Error}",
                    obj?.GetType().Name, ex.Message);
                throw;
            }
        }

        public string? DateFormat { get; set; }

        public string? RootElement { get; set; }

        public string? Namespace { get; set; }

        #region RestSharp < 109/110 compatibilty
        /// <summary>
        /// Both constructors set this plain string to application/json. The explicit interface
        /// member below converts it to RestSharp's ContentType type and back, so both views share
        /// one stored value.
        /// </summary>
        public string ContentType { get; set; }

        RestSharp.ContentType ISerializer.ContentType
        {
            get => (RestSharp.ContentType)ContentType;
            set => ContentType = (string)value;
        }
        #endregion
    }
}
