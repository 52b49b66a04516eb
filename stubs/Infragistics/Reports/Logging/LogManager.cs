// Stand-in for Infragistics: hands out the reporting engine's loggers; they write to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Globalization;

namespace Infragistics.Reports.Logging;

public static class LogManager
{
    /// <summary>Gets the logger named by the path parts, e.g. { "Engine", "Export", "Pdf" } gives "Engine.Export.Pdf".</summary>
    public static ILogger GetLogger(string[] path)
    {
        return new TraceLogger(string.Join(".", path ?? new string[0]));
    }

    private sealed class TraceLogger : ILogger
    {
        public TraceLogger(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void InfoFormatted(string format, params object[] args)
        {
            Trace.TraceInformation("{0}: {1}", Name, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public void Warn(string message, Exception exception)
        {
            Trace.TraceWarning("{0}: {1} {2}", Name, message, exception);
        }
    }
}
