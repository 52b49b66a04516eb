using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Tides;

public sealed partial class TideStation
{
    /// <summary>
    /// The tide of the record nearest in time, the same as FindTide with TimeSearchMethod.UseNearest.
    /// </summary>
    public Length FindTide(DateTime timeStamp, List<TideRecord> records)
    {
        return FindTide(timeStamp, records, TimeSearchMethod.UseNearest);
    }
}
