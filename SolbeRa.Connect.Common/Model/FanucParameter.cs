/*
 * Splits an address string into parts: the first character becomes AddressType, the digits after
 * it become Number, and an optional suffix after a dot becomes BitPosition. Only Address reaches
 * JSON, so deserializing re-runs the setter and rebuilds the three derived values.
 */
using Newtonsoft.Json;

namespace SolbeRa.Connect.Common.Model
{
    public class FanucParameter
    {
        private string address = null;
        private char addressType;
        private ushort number;
        ushort bitPosition;
        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                // For "D100.3" this gives type 'D', number 100 and bit 3. A part that fails to
                // parse or exceeds 65535 becomes 0, since ushort.TryParse sets its output to 0 on
                // failure.
                string n = address.Substring(1, address.Length - 1);
                addressType = address[0];
                ushort uTmp = 0;
                if (n.Contains("."))
                {
                    string[] parts = n.Split('.');
                    ushort.TryParse(parts[0], out uTmp);
                    number = uTmp;
                    if (parts.Length > 0)
                    {
                        ushort.TryParse(n.Split('.')[1], out uTmp);
                        bitPosition = uTmp;
                    }
                    else
                        bitPosition = 255;
                }
                else
                {
                    // Without a dot, bitPosition keeps its earlier value.
                    ushort.TryParse(n, out uTmp);
                    number = uTmp;
                }
            }
        }
        [JsonIgnoreAttribute]
        public char AddressType
        {
            get { return addressType; }
            set { addressType = value; }
        }
        [JsonIgnoreAttribute]
        public ushort Number
        {
            get { return number; }
            set { number = value; }
        }
        [JsonIgnoreAttribute]
        public ushort BitPosition
        {
            get { return bitPosition; }
            set { bitPosition = value; }
        }
    }
}
