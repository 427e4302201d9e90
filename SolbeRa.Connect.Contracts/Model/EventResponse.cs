/*
 * Carries a client reference id together with an error code and message, mapped by Newtonsoft.Json
 * attributes to the short JSON keys cid, ecode and emsg.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics.X86;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace SolbeRa.Connect.Contracts.Model
{
    /// <summary>
    /// ErrorCode is a non-nullable int, so when a payload has no ecode key, Newtonsoft
    /// deserialization leaves it at 0.
    /// </summary>
    public class EventResponse
    {
        //Client Reference Id
        [JsonProperty(PropertyName = "cid")]
        public string ClientRefId { get; set; }

        //Error Code
        [JsonProperty(PropertyName = "ecode")]
        public int ErrorCode { get; set; }

        //Error MSG
        [JsonProperty(PropertyName = "emsg")]
        public string ErrorMessage { get; set; }
    }
}
