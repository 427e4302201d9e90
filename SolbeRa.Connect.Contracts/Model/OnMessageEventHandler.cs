/*
 * Delegate type for message callbacks, following the sender plus EventArgs pattern.
 */
namespace SolbeRa.Connect.Contracts.Model
{
    public delegate void OnMessageEventHandler(object sender, OnMessageEventArgs e);
}
