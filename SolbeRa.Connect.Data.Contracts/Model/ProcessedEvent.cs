/*
 * Carries one processed event and shapes its JSON form through Newtonsoft.Json attributes: short
 * property names, Id, SessionId and IsSync kept out of JSON, and most values dropped when they
 * equal their default. SetExtraInfo adds or overwrites entries in a dictionary created on first
 * use, and Clone copies the event.
 */
using Newtonsoft.Json;

namespace SolbeRa.Connect.Data.Contracts.Model
{
    [Serializable]
    [JsonObject]
    public class ProcessedEvent
    {
        [JsonIgnore]
        public long Id { get; set; }

        /// <summary>
        /// With DefaultValueHandling.Ignore, a MachineId of 0 is left out of the JSON while 7 is
        /// written as "mid":7; null strings are left out the same way.
        /// </summary>
        [JsonProperty("mid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int MachineId { get; set; }

        [JsonProperty("did", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DeviceId { get; set; }

        [JsonProperty("ed", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string EventOccuredAt { get; set; }

        [JsonProperty("eid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int EventId { get; set; }

        [JsonProperty("ename", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string EventName { get; set; }

        [JsonIgnore]
        public long SessionId { get; set; }

        [JsonProperty("ln", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int LineNumber { get; set; }

        [JsonProperty("lst", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int LineStatus { get; set; }

        /// <summary>
        /// cid has no DefaultValueHandling setting, so it is written even when null.
        /// </summary>
        [JsonProperty("cid")]
        public string ClientRefId { get; set; }

        /// <summary>
        /// Required.Always makes deserialization throw when dt is missing or null.
        /// </summary>
        [JsonProperty("dt", Required = Required.Always)]
        public DateTime OccuredAt { get; set; }

        [JsonIgnore]
        public int IsSync { get; set; }

        [JsonProperty("einfo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, string> ExtraInfo { get; set; }

        [JsonProperty("ucid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string UniqueConnectId { get; set; }

        /// <summary>
        /// Creates ExtraInfo on first use; an existing key is overwritten, so calling with
        /// ("a","1") and then ("a","2") leaves one entry holding "2".
        /// </summary>
        public void SetExtraInfo(string key, string value)
        {
            if (ExtraInfo == null)
            {
                ExtraInfo = [];
            }

            if (ExtraInfo.ContainsKey(key))
            {
                ExtraInfo[key] = value;
            }
            else
            {
                ExtraInfo.Add(key, value);
            }
        }

        /// <summary>
        /// Copies most fields but leaves IsSync, EventOccuredAt and UniqueConnectId at their
        /// defaults, and the clone holds the same ExtraInfo dictionary, so once it exists
        /// SetExtraInfo on either event changes both.
        /// </summary>
        public ProcessedEvent Clone()
        {
            return new ProcessedEvent()
            {
                Id = this.Id,
                EventId=this.EventId,
                EventName=this.EventName,
                MachineId=this.MachineId,
                DeviceId=this.DeviceId,
                OccuredAt=this.OccuredAt,
                LineNumber=this.LineNumber,
                LineStatus=this.LineStatus,
                SessionId=this.SessionId,
                ClientRefId=this.ClientRefId,
                ExtraInfo=this.ExtraInfo
            };
        }
    }
}
