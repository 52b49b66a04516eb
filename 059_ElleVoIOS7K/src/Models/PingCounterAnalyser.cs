/*
 * Logs at debug level whenever a ping number is not exactly one more than the last one, for
 * example 10 followed by 12. The first count only sets the starting point, and each call then
 * stores the latest count.
 */
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.S7K.Models;

internal class PingCounterAnalyser
{
    private readonly string _category;
    private readonly ILogger _logger;
    private ulong? _pingCounter;

    public PingCounterAnalyser(string category, ILogger logger)
    {
        _category = category;
        _logger = logger;
    }

    public void AddPingCount(ulong count)
    {
        if (_pingCounter.HasValue && _pingCounter.Value + 1UL != count)
        {
            _logger.LogDebug("{Category} Missed ping: {PingNumber} ({Previous})", _category, count, _pingCounter);
        }

        _pingCounter = count;
    }
}
