// Stand-in for FANUC's FOCAS library (the Focas1 fwlib wrapper and its native DLL), with the members the Fanuc
// connector calls. Its CNCs live in a JSON file, read at every call and written by pmc_wrpmcrng, so a run can edit
// the memory while the program runs: the file named by the environment variable FOCAS_CNC_FILE, else
// focas-cnc.json beside the program. The file maps "ip:port" to a CNC:
// { "127.0.0.1:8193": { "sysinfo": { "cnc_type": "31", "mt_type": " M", "series": "G421", "version": "30.0", "axes": "03" },
//   "pmc": { "F": { "0": 128, "3": 32 }, "G": { "70": 32 } },  area letter -> byte address -> byte value
//   "macros": { "501": 1, "101": 12.5 },  "params": { "6711": 7 },  "program": 1234,
//   "modal": { "103": 800, "107": 1200, "108": 5 },  "alarms": [ { "type": 2, "no": 1001, "msg": "SERVO ALARM" } ],
//   "opmsgs": [ { "datano": 2001, "type": 0, "msg": "CHECK OIL" } ] } }
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;

public class Focas1
{
    public const short EW_OK = 0;
    public const short EW_LENGTH = 2;
    public const short EW_NUMBER = 3;
    public const short EW_ATTRIB = 4;
    public const short EW_HANDLE = -8;
    public const short EW_SOCKET = -16;

    // PMC address types as FOCAS numbers them
    private const string PmcAreas = "GFYXARTKCDMNEZ";
    private static readonly ConcurrentDictionary<ushort, string> handles = new();
    private static readonly object fileLock = new();
    private static int nextHandle;

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class IODBPMC0
    {
        public short type_a;
        public short type_d;
        public short datano_s;
        public short datano_e;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] cdata = new byte[5];
    }

    public class IODBPMC1
    {
        public short type_a;
        public short type_d;
        public short datano_s;
        public short datano_e;
        public short[] idata = new short[5];
    }

    public class ODBALM
    {
        public short data;
    }

    public class ODBPRO
    {
        public short data;
    }

    public class REALPRM
    {
        public int prm_val;
    }

    public class IODBPSD_2
    {
        public short datano;
        public short type;
        public REALPRM rdata = new REALPRM();
    }

    public class MODALAUX
    {
        public int aux_data;
    }

    public class ODBMDL_3
    {
        public short datano;
        public short type;
        public MODALAUX aux = new MODALAUX();
    }

    public class ODBM
    {
        public short datano;
        public int mcr_val;
        public short dec_val;
    }

    public class ALMMSG
    {
        public int alm_no;
        public short type;
        public string alm_msg = string.Empty;
    }

    public class ODBALMMSG
    {
        public ALMMSG msg1 = new ALMMSG();
    }

    public class ODBSYS
    {
        public char[] cnc_type = new char[2];
        public char[] mt_type = new char[2];
        public char[] series = new char[4];
        public char[] version = new char[4];
        public char[] axes = new char[2];
    }

    public class OPMSGDATA
    {
        public short datano;
        public short type;
        public short char_num;
        public string data = string.Empty;
    }

    public class OPMSG
    {
        public OPMSGDATA msg1 = new OPMSGDATA();
    }

    public static short cnc_allclibhndl3(string ip, ushort port, int timeout, out ushort handle)
    {
        handle = 0;
        string key = ip + ":" + port;
        // No connection is made and timeout is ignored: a handle is granted only when the JSON
        // file holds an object under "ip:port", otherwise EW_SOCKET, the code the real library
        // returns when the socket fails.
        if (Load()?[key] is not JsonObject)
            return EW_SOCKET;
        handle = (ushort)(Interlocked.Increment(ref nextHandle) % 65535 + 1);
        handles[handle] = key;
        return EW_OK;
    }

    public static short cnc_freelibhndl(ushort handle)
    {
        return handles.TryRemove(handle, out _) ? EW_OK : EW_HANDLE;
    }

    public static short cnc_sysinfo(ushort handle, ODBSYS sysinfo)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        // The real ODBSYS also has addinfo and max_axis, which this stub neither declares nor
        // fills.
        JsonNode info = cnc["sysinfo"];
        sysinfo.cnc_type = Chars(info?["cnc_type"], 2);
        sysinfo.mt_type = Chars(info?["mt_type"], 2);
        sysinfo.series = Chars(info?["series"], 4);
        sysinfo.version = Chars(info?["version"], 4);
        sysinfo.axes = Chars(info?["axes"], 2);
        return EW_OK;
    }

    public static short cnc_rdmacro(ushort handle, short number, short length, ODBM macro)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        macro.datano = number;
        JsonNode value = cnc["macros"]?[number.ToString()];
        if (value == null)
        {
            // a vacant variable
            macro.mcr_val = 0;
            macro.dec_val = -1;
            return EW_OK;
        }
        decimal v = value.GetValue<decimal>();
        short dec = 0;
        while (v != decimal.Truncate(v) && dec < 8)
        {
            v *= 10;
            dec++;
        }
        macro.mcr_val = (int)v;
        macro.dec_val = dec;
        return EW_OK;
    }

    public static short cnc_rdopmsg(ushort handle, short type, short length, OPMSG opmsg)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        JsonNode msg = (cnc["opmsgs"] as JsonArray)?.FirstOrDefault(m => type == -1 || ((short?)m["type"] ?? 0) == type);
        string text = (string)msg?["msg"] ?? string.Empty;
        opmsg.msg1.datano = msg == null ? (short)-1 : (short)msg["datano"];
        opmsg.msg1.type = msg == null ? (short)0 : ((short?)msg["type"] ?? 0);
        opmsg.msg1.data = text.Length > length - 6 ? text.Substring(0, Math.Max(0, length - 6)) : text;
        opmsg.msg1.char_num = (short)opmsg.msg1.data.Length;
        return EW_OK;
    }

    public static short cnc_alarm(ushort handle, ODBALM alarm)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        int bits = 0;
        foreach (JsonNode a in cnc["alarms"] as JsonArray ?? new JsonArray())
            bits |= 1 << (int)a["type"];
        alarm.data = (short)bits;
        return EW_OK;
    }

    public static short cnc_rdalmmsg(ushort handle, short type, ref short num, ODBALMMSG alarms)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        // num counts each match up to the requested number, but only the first is copied, into
        // msg1, where the real call fills msg1 onward with one entry per alarm.
        JsonNode[] found = (cnc["alarms"] as JsonArray ?? new JsonArray()).Where(a => (int)a["type"] == type).Take(num).ToArray();
        num = (short)found.Length;
        if (found.Length > 0)
        {
            alarms.msg1.alm_no = (int)found[0]["no"];
            alarms.msg1.type = type;
            alarms.msg1.alm_msg = (string)found[0]["msg"] ?? string.Empty;
        }
        return EW_OK;
    }

    public static short pmc_rdpmcrng(ushort handle, short adr_type, short data_type, ushort s_number, ushort e_number, ushort length, IODBPMC1 buf)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        if (adr_type < 0 || adr_type >= PmcAreas.Length || data_type < 0 || data_type > 2) return EW_ATTRIB;
        if (e_number < s_number) return EW_NUMBER;
        int count = e_number - s_number + 1;
        if (length < 8 + count) return EW_LENGTH;
        JsonNode area = cnc["pmc"]?[PmcAreas[adr_type].ToString()];
        byte[] bytes = new byte[Math.Max(2, count + count % 2)];
        for (int i = 0; i < count; i++)
            bytes[i] = (byte)((int?)area?[(s_number + i).ToString()] ?? 0);
        buf.type_a = adr_type;
        buf.type_d = data_type;
        buf.datano_s = (short)s_number;
        buf.datano_e = (short)e_number;
        buf.idata = new short[Math.Max(5, bytes.Length / 2)];
        Buffer.BlockCopy(bytes, 0, buf.idata, 0, bytes.Length);
        return EW_OK;
    }

    // buf: type_a, type_d, datano_s, datano_e (2 bytes each), then the data bytes
    public static short pmc_wrpmcrng(ushort handle, ushort length, byte[] buf)
    {
        if (!handles.TryGetValue(handle, out string key)) return EW_HANDLE;
        short adr_type = BitConverter.ToInt16(buf, 0);
        short start = BitConverter.ToInt16(buf, 4);
        short end = BitConverter.ToInt16(buf, 6);
        if (adr_type < 0 || adr_type >= PmcAreas.Length) return EW_ATTRIB;
        if (end < start) return EW_NUMBER;
        if (length < 8 + end - start + 1 || buf.Length < length) return EW_LENGTH;
        lock (fileLock)
        {
            JsonObject all = Load();
            if (all?[key] is not JsonObject cnc) return EW_SOCKET;
            JsonObject pmc = cnc["pmc"] as JsonObject ?? (JsonObject)(cnc["pmc"] = new JsonObject());
            string letter = PmcAreas[adr_type].ToString();
            JsonObject area = pmc[letter] as JsonObject ?? (JsonObject)(pmc[letter] = new JsonObject());
            // type_d (buf bytes 2 and 3) is never read, so each address gets one byte, where the
            // real call writes two or four bytes per item for word or long data.
            for (int i = start; i <= end; i++)
                area[i.ToString()] = buf[8 + i - start];
            string file = DataFile();
            File.WriteAllText(file + ".tmp", all.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
            File.Move(file + ".tmp", file, true);
        }
        return EW_OK;
    }

    public static short cnc_rdprgnum(ushort handle, ODBPRO prgnum)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        prgnum.data = (short)((int?)cnc["program"] ?? 0);
        return EW_OK;
    }

    public static short cnc_rdparam(ushort handle, short number, short axis, short length, IODBPSD_2 param)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        JsonNode value = cnc["params"]?[number.ToString()];
        if (value == null) return EW_NUMBER;
        param.datano = number;
        param.type = axis;
        param.rdata.prm_val = (int)value;
        return EW_OK;
    }

    public static short cnc_modal(ushort handle, short type, short block, ODBMDL_3 modal)
    {
        short ret = Cnc(handle, out JsonObject cnc);
        if (ret != EW_OK) return ret;
        JsonNode value = cnc["modal"]?[type.ToString()];
        if (value == null) return EW_NUMBER;
        modal.datano = type;
        modal.type = block;
        modal.aux.aux_data = (int)value;
        return EW_OK;
    }

    private static short Cnc(ushort handle, out JsonObject cnc)
    {
        cnc = null;
        if (!handles.TryGetValue(handle, out string key)) return EW_HANDLE;
        cnc = Load()?[key] as JsonObject;
        return cnc == null ? EW_SOCKET : EW_OK;
    }

    private static char[] Chars(JsonNode value, int size)
    {
        return ((string)value ?? string.Empty).PadRight(size).Substring(0, size).ToCharArray();
    }

    private static string DataFile()
    {
        return Environment.GetEnvironmentVariable("FOCAS_CNC_FILE") ?? Path.Combine(AppContext.BaseDirectory, "focas-cnc.json");
    }

    // The file may be rewritten while it is read: a few tries.
    private static JsonObject Load()
    {
        for (int i = 0; ; i++)
        {
            try
            {
                lock (fileLock)
                {
                    string file = DataFile();
                    return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null;
                }
            }
            catch (Exception e) when ((e is IOException || e is System.Text.Json.JsonException) && i < 5)
            {
                Thread.Sleep(50);
            }
        }
    }
}
