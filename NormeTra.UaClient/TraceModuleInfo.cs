// The base of the client's trace module info. The client calls the trace as statics on
// TraceClientModuleInfo (TraceClientModuleInfo.Data(...), IncludeError, ...), which reach these members;
// they write through the base's TraceBase<TraceClientModuleInfo>.
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Names a trace module and gives static access to the client's trace.
    /// </summary>
    public class TraceModuleInfo
    {
        /// <summary>
        /// The unique name of the module.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Each flag reads TraceBase&lt;TraceClientModuleInfo&gt; on every access rather than
        /// keeping a copy, so a change of trace level there shows here at once.
        /// </summary>
        public static bool IncludeError => TraceBase<TraceClientModuleInfo>.IncludeError;
        public static bool IncludeWarning => TraceBase<TraceClientModuleInfo>.IncludeWarning;
        public static bool IncludeInfo => TraceBase<TraceClientModuleInfo>.IncludeInfo;
        public static bool IncludeInterfaceCall => TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall;
        public static bool IncludeProgramFlow => TraceBase<TraceClientModuleInfo>.IncludeProgramFlow;
        public static bool IncludeData => TraceBase<TraceClientModuleInfo>.IncludeData;

        /// <summary>
        /// Every writer passes format and args through unchanged to the same member of
        /// TraceBase&lt;TraceClientModuleInfo&gt;.
        /// </summary>
        public static void Error(string format, params object[] args) => TraceBase<TraceClientModuleInfo>.Error(format, args);
        public static void Error(Exception exception, string format, params object[] args) => TraceBase<TraceClientModuleInfo>.Error(exception, format, args);
        public static void Warning(string format, params object[] args) => TraceBase<TraceClientModuleInfo>.Warning(format, args);
        public static void Warning(Exception exception, string format, params object[] args) => TraceBase<TraceClientModuleInfo>.Warning(exception, format, args);
        public static void Info(string format, params object[] args) => TraceBase<TraceClientModuleInfo>.Info(format, args);
        public static void InterfaceCall(string format, params object[] args) => TraceBase<TraceClientModuleInfo>.InterfaceCall(format, args);
        public static void ProgramFlow(string format, params object[] args) => TraceBase<TraceClientModuleInfo>.ProgramFlow(format, args);
        public static void Data(string format, params object[] args) => TraceBase<TraceClientModuleInfo>.Data(format, args);
        /// <summary>
        /// A data block is opened here, filled through Data(block, ...) and closed with
        /// EndDataBlock(block), passing the same TraceBlock to both.
        /// </summary>
        public static TraceBlock StartDataBlock() => TraceBase<TraceClientModuleInfo>.StartDataBlock();
        public static void Data(TraceBlock block, string format, params object[] args) => TraceBase<TraceClientModuleInfo>.Data(block, format, args);
        public static void EndDataBlock(TraceBlock block) => TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
    }
}
