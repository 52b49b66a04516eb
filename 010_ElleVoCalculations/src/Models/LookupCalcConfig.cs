/*
 * Holds a snapshot of a lookup calculation's settings and compares two snapshots field by field.
 * The constructor copies the lookup table entry by entry and copies the publisher config through
 * its copy constructor, so later edits to the snapshot do not reach the source objects; the
 * monitor config is kept as passed.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
  internal class LookupCalcConfig : IEquatable<LookupCalcConfig>
  {
    public LookupCalcConfig(DataMonitorConfig valueMonitorConfig, string name, OrderedDictionary lut, LookupMode mode, DataPublisherConfig publisherConfig)
    {
      Name = name;
      Mode = mode;
      LookupTable = new OrderedDictionary();
      foreach (DictionaryEntry entry in lut)
      {
        LookupTable.Add(entry.Key, entry.Value);
      }
      DataMonitorConfig = valueMonitorConfig;
      DataPublisherConfig = new DataPublisherConfig(publisherConfig);
    }

    public DataMonitorConfig DataMonitorConfig { get; set; }

    public DataPublisherConfig DataPublisherConfig { get; set; }

    public string Name { get; set; }

    public OrderedDictionary LookupTable { get; set; }

    public LookupMode Mode { get; set; }

    public bool Equals(LookupCalcConfig other)
    {
      // null is not equal
      if (other == null)
      {
        return false;
      }

      if (this.Name != other.Name)
      {
        return false;
      }
      if (this.Mode != other.Mode)
      {
        return false;
      }

      // Keys and values are compared in stored order as doubles, so the same pairs in a different
      // order are unequal, and a key or value that is not a double makes Cast throw
      // InvalidCastException.
      if (!this.LookupTable.Keys.Cast<double>().SequenceEqual(other.LookupTable.Keys.Cast<double>()))
      {
        return false;
      }
      if (!this.LookupTable.Values.Cast<double>().SequenceEqual(other.LookupTable.Values.Cast<double>()))
      {
        return false;
      }

      if (!Equals(this.DataMonitorConfig, other.DataMonitorConfig))
      {
        return false;
      }

      if (!Equals(this.DataPublisherConfig, other.DataPublisherConfig))
      {
        return false;
      }
      return true;
    }
  }
}
