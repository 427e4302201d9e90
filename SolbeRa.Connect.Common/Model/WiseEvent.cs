/*
 * Plain data shape with scalar fields and a nested integer list in Record; nothing is initialized,
 * so Record and the strings start null.
 */
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    public class WiseEvent
    {
        public int PE { get; set; }
        public string UID { get; set; }
        public string TIM { get; set; }
        public string MAC { get; set; }
        public List<List<int>> Record { get; set; }
    }
}
