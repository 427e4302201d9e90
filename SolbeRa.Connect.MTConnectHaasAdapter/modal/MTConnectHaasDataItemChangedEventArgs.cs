namespace SolbeRa.Connect.MTConnectHaasAdapter.modal
{
    // A data item of the agent's device (from /probe) and its last value (from /current)
    public class DataItem
    {
        public string id { get; set; }
        public string CurrentSample { get; set; }
    }

    /// <summary>
    /// Holds the instance kept in Client's map, so its CurrentSample can change after the event is
    /// raised.
    /// </summary>
    public class MTConnectHaasDataItemChangedEventArgs : EventArgs
    {
        public DataItem DataItem { get; private set; }

        public MTConnectHaasDataItemChangedEventArgs(DataItem dataItem)
        {
            DataItem = dataItem;
        }
    }
}
