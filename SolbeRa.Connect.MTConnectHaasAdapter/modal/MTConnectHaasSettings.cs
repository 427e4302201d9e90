namespace SolbeRa.Connect.MTConnectHaasAdapter.modal
{
    // Settings of a Haas machine read through its MTConnect agent (the machine's Settings JSON)
    public class MTConnectHaasSettings
    {
        public string IpAddress { get; set; }
        public int PortNumber { get; set; }
        public int PoolingInterval { get; set; }
        public int RetryAfter { get; set; }
        public int InfoReadCount { get; set; }
        public int InfoIntervalCount { get; set; }
    }
}
