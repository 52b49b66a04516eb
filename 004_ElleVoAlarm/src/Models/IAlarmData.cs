/*
 * Named numeric values, with a lookup of a single value by key.
 */
using System.Collections.Generic;


namespace ElleVo.Alarm.Models
{
    public interface IAlarmData
    {
        Dictionary<string, double> Values { get; set; }

        double GetValue(string key);
    }
}
