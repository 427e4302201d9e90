/*
 * Records one raw exchange for a machine: the request sent, the data received, and when it
 * occurred, both as a DateTime and as text.
 */
namespace SolbeRa.Connect.Data.Contracts.Model
{
    [Serializable]
    public class RawEvent
    {
        public int MachineId { get; set; }

        public string RequestSent { get; set; }

        public DateTime OccuredAt { get; set; }

        public string DataReceived { get; set; }

        public string EventOccuredAt { get; set; }
    }
}
