/*
 * Reads one machine's MTConnect agent in two steps. Probe runs in a background task and builds a
 * table of data items keyed by id. StartStreaming then runs a polling loop that compares each
 * value in /current with the stored one and raises events when it changes. The probe task and the
 * loop share that table, so a loop started before a probe finishes matches no ids and reports
 * nothing. Any read failure raises ErrorReceived and ends the loop, and polling stays off until
 * StartStreaming is called again.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using Serilog;
using System.Xml.Linq;

namespace SolbeRa.Connect.MTConnectHaasAdapter.modal
{
    // MTConnect client over HTTP: /probe gives the device's data items, /current (polled) their values.
    public class Client
    {
        private static readonly ILogger _log = Log.ForContext<Client>();
        /// <summary>
        /// Every Client shares this HttpClient. A request that takes longer than 10 seconds throws
        /// TaskCanceledException without the stream token being cancelled, so the loop treats it as
        /// a failure.
        /// </summary>
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly string baseUrl;
        private readonly Machine machine;
        /// <summary>
        /// Each probe replaces the whole table, and the loop picks up the new table at its next
        /// lookup. CurrentSample starts null, so the first poll after a probe reports every matched
        /// item.
        /// </summary>
        private Dictionary<string, DataItem> dataItems = new Dictionary<string, DataItem>();
        private CancellationTokenSource streamCts;

        /// <summary>
        /// This is the pause between polls in milliseconds. It is read on each pass, so a change
        /// takes effect at the next wait.
        /// </summary>
        public int UpdateInterval { get; set; } = 1000;

        public event EventHandler ErrorReceived;
        public event EventHandler ProbeCompleted;
        public event EventHandler DataItemsChanged;
        public event EventHandler<MTConnectHaasDataItemChangedEventArgs> DataItemChanged;

        public Client(string baseUrl, Machine machine)
        {
            // A base URL ending in '/' still gives a single slash before probe or current.
            this.baseUrl = baseUrl.TrimEnd('/');
            this.machine = machine;
        }

        // Reads /probe in the background; raises ProbeCompleted, or ErrorReceived when the agent does not answer
        public void Probe(CancellationToken token)
        {
            // Returns at once. The outcome arrives only through ProbeCompleted or ErrorReceived,
            // raised on a thread-pool thread.
            Task.Run(async () =>
            {
                try
                {
                    var probe = XDocument.Parse(await http.GetStringAsync(baseUrl + "/probe", token));
                    // Every DataItem element at any depth becomes an entry. A missing or duplicate
                    // id makes ToDictionary throw, which goes to the catch and leaves the previous
                    // table in place.
                    dataItems = probe.Descendants().Where(e => e.Name.LocalName == "DataItem")
                        .Select(e => new DataItem { id = (string)e.Attribute("id") })
                        .ToDictionary(d => d.id);
                    _log.Information("Probe of {Url} for machine {MachineName}: {Count} data items.", baseUrl, machine.Name, dataItems.Count);
                    ProbeCompleted?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    _log.Warning("Probe of {Url} for machine {MachineName} failed: {Error}", baseUrl, machine.Name, ex.Message);
                    ErrorReceived?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void StartStreaming()
        {
            // Cancelling first makes an earlier loop stop at its next await instead of polling
            // alongside the new one.
            StopStreaming();
            streamCts = new CancellationTokenSource();
            // The token is captured here so the loop keeps its own token after a later
            // StartStreaming replaces streamCts.
            var token = streamCts.Token;
            Task.Run(() => Stream(token));
        }

        public void StopStreaming()
        {
            streamCts?.Cancel();
        }

        // Polls /current every UpdateInterval ms: DataItemChanged for each changed value, then DataItemsChanged
        private async Task Stream(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var current = XDocument.Parse(await http.GetStringAsync(baseUrl + "/current", token));
                    // Any element with a dataItemId attribute counts as a sample; ids missing from
                    // the probed table are skipped.
                    foreach (var sample in current.Descendants().Where(e => e.Attribute("dataItemId") != null))
                    {
                        if (dataItems.TryGetValue((string)sample.Attribute("dataItemId"), out var dataItem) && dataItem.CurrentSample != sample.Value)
                        {
                            dataItem.CurrentSample = sample.Value;
                            DataItemChanged?.Invoke(this, new MTConnectHaasDataItemChangedEventArgs(dataItem));
                        }
                    }
                    // This is raised after every successful poll, even when no value changed.
                    DataItemsChanged?.Invoke(this, EventArgs.Empty);
                    await Task.Delay(UpdateInterval, token);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // StopStreaming or a new StartStreaming ends the loop quietly here.
                    return;
                }
                catch (Exception ex)
                {
                    _log.Warning("Reading {Url}/current for machine {MachineName} failed: {Error}", baseUrl, machine.Name, ex.Message);
                    ErrorReceived?.Invoke(this, EventArgs.Empty);
                    // Any other failure, including XML that does not parse, stops polling after
                    // one ErrorReceived.
                    return;
                }
            }
        }
    }
}
