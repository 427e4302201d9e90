/*
 * Event arguments carrying one received message as a raw byte array.
 */
using System;

namespace SolbeRa.Connect.Contracts.Model
{
    public class OnMessageEventArgs : EventArgs
    {
        public byte[] Data { get; set; }
    }
}
