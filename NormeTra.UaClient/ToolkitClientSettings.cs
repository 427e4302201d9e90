/*
 * Lifetime and sampling interval that ToolkitClient copies into its subscription and monitored
 * items.
 */
namespace NormeTra.UaClient
{
    internal class ToolkitClientSettings
    {
        public double Lifetime { get; set; }

        public double PreferredSamplingInterval { get; set; }
    }
}
