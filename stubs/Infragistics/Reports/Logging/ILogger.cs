// Stand-in for Infragistics: the reporting engine's logger.
using System;

namespace Infragistics.Reports.Logging;

public interface ILogger
{
    void InfoFormatted(string format, params object[] args);

    void Warn(string message, Exception exception);
}
