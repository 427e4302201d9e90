/*
 * Writes formatted trace lines for one module to System.Diagnostics.Trace, filtered by a level.
 * Each closed TraceBase<T> type has its own static Level, so TraceStackModuleInfo, Trace and the
 * non-generic TraceBase all share the level of TraceBase<TraceStackModuleInfo>. Callers test an
 * Include property before building arguments, and Write checks the level again before formatting
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The trace levels, from least to most verbose.
    /// </summary>
    public enum TraceLevel
    {
        /// <summary>
        /// Higher values are more verbose; the Include properties compare with &gt;=, so errors are
        /// written at every level except Off.
        /// </summary>
        Off = 0,
        Error = 1,
        Warning = 2,
        Information = 3,
        InterfaceCall = 4,
        ProgramFlow = 5,
        Debug = 6
    }

    /// <summary>
    /// The module info of the stack (used as generic argument of TraceBase).
    /// </summary>
    public class TraceStackModuleInfo : TraceBase<TraceStackModuleInfo>
    {
    }

    /// <summary>
    /// A block of data lines written as one entry.
    /// </summary>
    public class TraceBlock
    {
        /// <summary>
        /// Filled by Data(block, ...), which formats each line at once whatever the current Level.
        /// </summary>
        internal readonly List<string> Lines = new List<string>();
    }

    /// <summary>
    /// Writes the trace of one module (T) to System.Diagnostics.Trace.
    /// </summary>
    public class TraceBase<T>
    {
        /// <summary>
        /// The level up to which entries are written.
        /// </summary>
        public static TraceLevel Level { get; set; } = TraceLevel.Error;

        /// <summary>
        /// Each test is true when Level is at least that level; e.g. Level Warning enables errors
        /// and warnings but not Info.
        /// </summary>
        public static bool IncludeError => Level >= TraceLevel.Error;
        public static bool IncludeWarning => Level >= TraceLevel.Warning;
        public static bool IncludeInfo => Level >= TraceLevel.Information;
        public static bool IncludeInterfaceCall => Level >= TraceLevel.InterfaceCall;
        public static bool IncludeProgramFlow => Level >= TraceLevel.ProgramFlow;
        public static bool IncludeData => Level >= TraceLevel.Debug;

        public static void Error(string format, params object[] args)
        {
            Write(TraceLevel.Error, null, format, args);
        }

        public static void Error(Exception exception, string format, params object[] args)
        {
            Write(TraceLevel.Error, exception, format, args);
        }

        public static void Error(StatusCode error)
        {
            Write(TraceLevel.Error, null, "{0}", error);
        }

        /// <summary>
        /// The status code goes in brackets in front of the format text.
        /// </summary>
        public static void Error(StatusCode error, string format, params object[] args)
        {
            Write(TraceLevel.Error, null, "[" + error + "] " + format, args);
        }

        public static void Warning(string format, params object[] args)
        {
            Write(TraceLevel.Warning, null, format, args);
        }

        public static void Warning(Exception exception, string format, params object[] args)
        {
            Write(TraceLevel.Warning, exception, format, args);
        }

        public static void Info(string format, params object[] args)
        {
            Write(TraceLevel.Information, null, format, args);
        }

        public static void InterfaceCall(string format, params object[] args)
        {
            Write(TraceLevel.InterfaceCall, null, format, args);
        }

        public static void ProgramFlow(string format, params object[] args)
        {
            Write(TraceLevel.ProgramFlow, null, format, args);
        }

        public static void Data(string format, params object[] args)
        {
            Write(TraceLevel.Debug, null, format, args);
        }

        public static TraceBlock StartDataBlock()
        {
            return new TraceBlock();
        }

        public static void Data(TraceBlock block, string format, params object[] args)
        {
            // Formatting happens here even when data tracing is off; only EndDataBlock checks the
            // level.
            block.Lines.Add(Format(format, args));
        }

        public static void EndDataBlock(TraceBlock block)
        {
            // The joined lines are passed as an argument, so braces inside them are not read as
            // format items, and the block becomes a single Debug entry.
            Write(TraceLevel.Debug, null, "{0}", string.Join(Environment.NewLine, block.Lines));
        }

        private static string Format(string format, object[] args)
        {
            // Without arguments the format is used as is, so braces in a plain message need no
            // escaping.
            if (args == null || args.Length == 0)
            {
                return format;
            }

            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static void Write(TraceLevel level, Exception exception, string format, params object[] args)
        {
            // Entries more verbose than Level are dropped before any text is built.
            if (Level < level)
            {
                return;
            }

            var buffer = new StringBuilder();
            // Each line starts with a UTC timestamp, the name of the module type and the level.
            buffer.AppendFormat(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} ", DateTime.UtcNow, typeof(T).Name, level);
            buffer.Append(Format(format, args));

            if (exception != null)
            {
                // The exception is appended in its ToString form after a space.
                buffer.Append(" ").Append(exception);
            }

            System.Diagnostics.Trace.WriteLine(buffer.ToString());
        }
    }

    /// <summary>
    /// The trace of the stack.
    /// </summary>
    public class Trace : TraceBase<TraceStackModuleInfo>
    {
    }

    /// <summary>
    /// The trace of the stack (the name ServerBase uses).
    /// </summary>
    public class TraceBase : TraceBase<TraceStackModuleInfo>
    {
    }
}
