namespace NormeTra.UaClient
{
    /// <summary>
    /// The delegate methode to handle data changes notifications and warn all subscribers of changes in a DataMonItem.
    /// </summary>
    public delegate void DataChangedEventHandler(Subscription subscription, DataChangedEventArgs e);
}
