// Stand-in for Windows WMI as System.Management exposes it (ManagementObjectSearcher, ManagementObject), for the two
// queries AccountController and AccountAPIModule make, answered from this machine's own data:
//   SELECT ProcessorId FROM Win32_Processor      -> the CPUID signature built from /proc/cpuinfo (family, model, stepping), or its Serial line
//   SELECT SerialNumber FROM Win32_PhysicalMedia -> one row per disk with a serial in /sys/block/*, else /etc/machine-id
namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        public ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName] => _properties.TryGetValue(propertyName, out var value) ? value : null;
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public List<ManagementObject> Get()
        {
            var query = _query.Trim();
            if (query.Equals("SELECT ProcessorId FROM Win32_Processor", StringComparison.OrdinalIgnoreCase))
                return [Row("ProcessorId", ProcessorId())];
            if (query.Equals("SELECT SerialNumber FROM Win32_PhysicalMedia", StringComparison.OrdinalIgnoreCase))
                return DiskSerials().Select(serial => Row("SerialNumber", serial)).ToList();
            // Any other text throws, even valid WQL that WMI would answer, since only these two
            // exact queries are served, ignoring case and outer spaces.
            throw new ManagementException("Invalid query: " + query);
        }

        private static ManagementObject Row(string name, object value) => new ManagementObject(new Dictionary<string, object> { [name] = value });

        private static string ProcessorId()
        {
            if (!File.Exists("/proc/cpuinfo"))
                return null;
            var fields = File.ReadLines("/proc/cpuinfo").TakeWhile(l => l.Trim().Length > 0).Select(l => l.Split(':', 2))
                .Where(p => p.Length == 2).GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
            if (fields.TryGetValue("cpu family", out var f) && fields.TryGetValue("model", out var m) && fields.TryGetValue("stepping", out var s)
                && int.TryParse(f, out var family) && int.TryParse(m, out var model) && int.TryParse(s, out var stepping))
            {
                // CPUID leaf 1 EAX: stepping, model, family, extended model, extended family
                var eax = (stepping & 0xF) | ((model & 0xF) << 4) | (Math.Min(family, 0xF) << 8) | ((model >> 4) << 16) | (Math.Max(family - 0xF, 0) << 20);
                // Only the eight hex digits of EAX are returned, where WMI's ProcessorId has
                // sixteen: the feature flags followed by this signature.
                return eax.ToString("X8");
            }
            return fields.TryGetValue("Serial", out var serial) ? serial : null;
        }

        private static List<string> DiskSerials()
        {
            var serials = new List<string>();
            if (Directory.Exists("/sys/block"))
                foreach (var disk in Directory.GetDirectories("/sys/block"))
                    foreach (var file in new[] { Path.Combine(disk, "device", "serial"), Path.Combine(disk, "serial") })
                        if (File.Exists(file) && File.ReadAllText(file).Trim() is { Length: > 0 } serial)
                        {
                            serials.Add(serial);
                            break;
                        }
            if (serials.Count == 0 && File.Exists("/etc/machine-id"))
                serials.Add(File.ReadAllText("/etc/machine-id").Trim());
            return serials;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }
}
