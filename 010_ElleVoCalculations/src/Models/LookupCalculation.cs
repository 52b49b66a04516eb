/*
 * Maps one monitored input value through a key/value table and publishes the result on a timer. A
 * table loaded from XML or set through SetConfig goes into the ordered LookupTable, then SetupKV
 * snapshots its keys and values into the lists the timer reads. OnLoaded configures and
 * initializes the DataMonitor from the XML kept by FromXElement and only then starts the timer;
 * Unload stops it. Each tick reads the monitor's first value, publishes it as Input, looks it up
 * by Mode (nearest key, largest key not above, or linear interpolation) and publishes accepted
 * results as Raw Output and through the DataPublisher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using Microsoft.Extensions.Logging;

using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.Calculations.Models
{
  internal class LookupCalculation : Calculation, IDoubleData
  {
    internal static readonly string CalculationType = "Lookup";
    internal static readonly string CalculationTypeDisplayName = "Lookup";
    private const string CalculationDataSourceId = "Lookup";

    private Timer updateTimer;
    /// <summary>
    /// Parallel snapshots of LookupTable built by SetupKV; the lookups binary-search keys and read
    /// values at the same index, so both lists must stay the same length with keys ascending.
    /// </summary>
    private IList<double> keys;
    private IList<double> values;


    private DataSource<DoubleObservation> inputDataSource;
    private DataSource<DoubleObservation> rawOutputDataSource;
    private XElement dataMonitorElement;
    private TimeSpan updateInterval;

    private DataPublisher dataPublisher;
    /// <summary>
    /// 1 while a tick is running, 0 otherwise; set and cleared with Interlocked so an overlapping
    /// timer callback skips instead of running alongside.
    /// </summary>
    int calculationInProgress;

    public LookupCalculation(Guid id) : base(id)
    {
      Id = id;
      Name = CalculationDataSourceId;
      dataSource = DataSourceFactory.Create(this);
      DataMonitor = new DataMonitor();
      // Assigning through the property also adds the publisher's data source as a child of this
      // calculation's data source.
      DataPublisher = DataPublisher.Create(new DataPublisherConfig(), this);

      LookupTable = new OrderedDictionary();
      inputDataSource = dataSource.AddChild<DoubleObservation>("Input");
      rawOutputDataSource = dataSource.AddChild<DoubleObservation>("Raw Output");

      viewModelFactory = new LookupCalculationViewModelFactory(this);
      // Set on the field, not the property, so construction does not start the timer; it starts in
      // OnLoaded.
      updateInterval = TimeSpan.FromMilliseconds(500);
    }

    /// <summary>
    /// The Id attribute is read before anything else; casting a missing attribute to Guid throws.
    /// </summary>
    public LookupCalculation(XElement element) : this((Guid)element.Attribute("Id"))
    {
      FromXElement(element);
    }

    public override XElement ToXElement(XName name)
    {
      var element = new XElement(name,
        new XAttribute("Version", 1.0),
        new XAttribute("Type", CalculationType),
        new XAttribute("Id", Id),
        new XElement("Name", Name),
        new XElement("Mode", Mode),
        GetLutElement());
      element.Add(DataMonitor.ToXElement("DataMonitor"));
      if (DataPublisher != null)
      {
        element.Add(DataPublisher.Config.ToXElement("DataPublisher"));
      }
      return element;
    }

    private XElement GetLutElement()
    {
      var element = new XElement("LookupTable");
      // Entries are written in table order; ParseLutElement re-sorts by key on load, so the stored
      // order does not matter.
      foreach (DictionaryEntry entry in this.LookupTable)
      {
        element.Add(new XElement("Entry",
          new XElement("Key", entry.Key),
          new XElement("Value", entry.Value)));
      }
      return element;
    }

    public void FromXElement(XElement element)
    {
      if (element == null)
      {
        return;
      }

      // A missing Name falls back to "Lookup"; Mode passes its current value as the fallback for a
      // missing element.
      Name = (string)element.Element("Name") ?? CalculationDataSourceId;
      Mode = element.GetElementValue("Mode", Mode);
      ParseLutElement(element.Element("LookupTable"));

      // Only kept here; the DataMonitor reads it in OnLoaded, so monitor settings from XML take
      // effect when the calculation is loaded, not when it is constructed.
      dataMonitorElement = element.Element("DataMonitor");

      var dataPublisherElement = element.Element("DataPublisher");
      if (dataPublisherElement != null)
      {
        var dataPublisherConfig = DataPublisherConfig.Create(dataPublisherElement);
        DataPublisher = DataPublisher.Create(dataPublisherConfig, this);
      }
    }

    /// <summary>
    /// Parse lookup tables from the provided XML
    /// </summary>
    /// <param name="lutElement">An XML LookupTable element</param>
    private void ParseLutElement(XElement lutElement)
    {
      if (lutElement == null)
      {
        return;
      }

      // Read elements into a temporary dictionary to sort key/values. 
      // this way it doesn't matter how it is stored in the file from one version to the next 
      var temp = new Dictionary<double, double>();
      foreach (var entry in lutElement.Elements("Entry"))
      {
        var key = (double)entry.Element("Key");
        var value = (double)entry.Element("Value");
        // Dictionary.Add throws ArgumentException if a key appears twice in the XML; LookupTable
        // is then left unchanged because it is cleared only afterwards.
        temp.Add(key, value);
      }

      // Remove all existing elements
      LookupTable.Clear();

      // Sorting here means SetupKV's order check always passes for tables read from XML; for
      // example entries with keys 20, 0, 10 are stored as 0, 10, 20.
      foreach (KeyValuePair<double, double> item in temp.OrderBy(kv => kv.Key))
      {
        LookupTable.Add(item.Key, item.Value);
      }

      SetupKV();
    }

    public override void Load()
    {
    }

    public override void OnLoaded()
    {
      // The monitor is configured and initialized before the timer starts, so the first tick reads
      // from a ready monitor.
      DataMonitor.FromXElement(dataMonitorElement);
      DataMonitor.Initialize();
      StartTimer();
    }

    public override void Unload()
    {
      StopTimer();
      DataMonitor.Cleanup();
    }

    public override void OnUnloaded()
    {
    }

    public OrderedDictionary LookupTable { get; private set; }

    public LookupMode Mode { get; private set; }

    public DataMonitor DataMonitor { get; }

    public TimeSpan UpdateInterval
    {
      get { return updateInterval; }
      set
      {
        if (updateInterval != value)
        {
          StopTimer();
          updateInterval = value;
          StartTimer();
        }
      }
    }

    public DataPublisher DataPublisher
    {
      get { return dataPublisher; }
      private set
      {
        // Assigning the same publisher again returns early, so its data source is not added to the
        // tree twice.
        if (Equals(dataPublisher, value))
        {
          return;
        }

        // Swapping publishers detaches the old publisher's data source before the new one's is
        // attached.
        if (dataPublisher != null)
        {
          DataSource.RemoveChild(dataPublisher.ObservationPropertyPublisher.DataSource);
        }

        dataPublisher = value;

        if (dataPublisher != null)
        {
          DataSource.AddChild(dataPublisher.ObservationPropertyPublisher.DataSource);
        }
      }
    }

    private void SetupKV()
    {
      // The check below rejects only keys that decrease, e.g. 0, 10, 5 throws; OrderedDictionary
      // already refuses duplicate keys on Add.
      this.keys = this.LookupTable.Keys.Cast<double>().ToList();
      this.values = this.LookupTable.Values.Cast<double>().ToList();

      double lastKey = double.NegativeInfinity;
      foreach (double key in this.keys)
      {
        if (key < lastKey)
        {
          throw new InvalidOperationException("Dictionary must be ordered");
        }
        lastKey = key;
      }

    }

    public LookupCalcConfig GetConfig()
    {
      // The returned config copies the table and publisher config, so editing it changes nothing
      // here until it is passed to SetConfig.
      return new LookupCalcConfig(DataMonitor.GetConfig(), Name, LookupTable, Mode, DataPublisher.Config);
    }

    /// <summary>
    /// The config's table must already be in ascending key order: it is copied as given, and
    /// SetupKV throws only after Name, table, Mode, monitor and publisher have been replaced.
    /// </summary>
    public void SetConfig(LookupCalcConfig config)
    {
      Name = config.Name;
      LookupTable = new OrderedDictionary();
      foreach (DictionaryEntry entry in config.LookupTable)
      {
        LookupTable.Add(entry.Key, entry.Value);
      }
      Mode = config.Mode;
      DataMonitor.SetConfig(config.DataMonitorConfig);

      // With an unchanged observation type the existing publisher is updated in place; otherwise a
      // new one is created and the property setter swaps its data source into the tree.
      if (DataPublisher.ObservationPropertyPublisher.ObservationType == config.DataPublisherConfig.ObservationType)
      {
        DataPublisher.UpdateConfig(config.DataPublisherConfig, this);
      }
      else
      {
        DataPublisher = DataPublisher.Create(config.DataPublisherConfig, this);
      }

      SetupKV();
      NotifyConfigChanged();
    }

    #region IDoubleData

    double result;
    public double CurrentValue
    {
      get { return result; }
    }

    #endregion

    private void StartTimer()
    {
      StopTimer();
      // The interval is both the first delay and the period, so the first tick comes one interval
      // after start.
      updateTimer = new Timer(TimerTick, null, UpdateInterval, UpdateInterval);
    }

    private void StopTimer()
    {
      var localTimer = updateTimer;
      // CompareExchange lets only the caller that actually clears the field dispose the timer, so
      // concurrent stops dispose it once.
      if ((localTimer != null) && (Interlocked.CompareExchange(ref updateTimer, null, localTimer) == localTimer))
      {
        localTimer.Dispose();
      }
    }

    private void TimerTick(object state)
    {
      if (Interlocked.CompareExchange(ref calculationInProgress, 1, 0) == 0)
      {
        // Any exception, including an unknown Mode, is swallowed so later ticks still run; finally
        // always clears the in-progress flag.
        try
        {
          double input = DataMonitor.GetFirstValue();
          // Save the raw input value
          this.inputDataSource.Publish(new DoubleObservation(TimeController.SystemNow, input));

          switch (Mode)
          {
            case LookupMode.Nearest:
              result = LookupNearest(input, this.keys, this.values);
              break;
            case LookupMode.AtLeast:
              result = LookupAtLeast(input, this.keys, this.values);
              break;
            case LookupMode.Interpolate:
              result = LookupInterpolated(input, this.keys, this.values);
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
          // The input is published on every tick, the lookup result only when IsValid accepts it.
          if (result.IsValid())
          {
            rawOutputDataSource.Publish(new DoubleObservation(TimeController.SystemNow, result));
            DataPublisher.ObservationPropertyPublisher.Publish(TimeController.SystemNow);
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          Interlocked.Exchange(ref calculationInProgress, 0);
        }
      }
    }

    /// <summary>
    /// Returns the value of the closest key, clamping to the first value below the range and the
    /// last above it. With keys 0, 10, 20 and values 100, 200, 300: input 14 has lower index 1 and
    /// |10-14|=4 is not &gt;= |20-14|=6, so 200; input 16 gives 300; a tie at 15 goes to the upper
    /// key, 300; input -5 gives 100; input 25 gives 300.
    /// </summary>
    private static double LookupNearest(double input, IList<double> keys, IList<double> values)
    {
      if (double.IsNaN(input))
      {
        return double.NaN;
      }

      int keyIndex = keys.BinarySearch(input, (key, item) => key.CompareTo(item)); // Returns negative of insert position + 1 if match not found.

      // After this block keyIndex is the index of the largest key not above input, or -1 when
      // input is below every key; an exact match keeps its own index.
      if (keyIndex < 0)
      {
        keyIndex = ~keyIndex; // Get the matched or inserted index.
        keyIndex--; // Move to the correct lower key.
      }

      // Lookup value is below minimum key range, just return the minimum response.
      if (keyIndex < 0)
      {
        return values[0];
      }

      // Lookup value is within the key ranges, check if the upper key is closer and respond with the pair with the closest
      if (keyIndex != values.Count - 1 && Math.Abs(keys[keyIndex] - input) >= Math.Abs(keys[keyIndex + 1] - input))
      {
        ++keyIndex;
      }

      return values[keyIndex];
    }

    /// <summary>
    /// Returns the value of the largest key not above input, so each value holds from its key up to
    /// the next one. With keys 0, 10, 20: input 14 gives the value at 10, input 25 the value at 20,
    /// input -5 NaN.
    /// </summary>
    private static double LookupAtLeast(double input, IList<double> keys, IList<double> values)
    {
      if (double.IsNaN(input))
      {
        return double.NaN;
      }

      int keyIndex = keys.BinarySearch(input, (key, item) => key.CompareTo(item)); // Returns negative of insert position + 1 if match not found.

      if (keyIndex < 0)
      {
        keyIndex = ~keyIndex; // Get the matched or inserted index.
        keyIndex--; // Move to the correct lower key.
      }

      if (keyIndex < 0)
      {
        return double.NaN;
      }
      return values[keyIndex];
    }

    /// <summary>
    /// Linearly interpolates between the two keys bracketing input. Keys 0, 10, 20 with values 100,
    /// 200, 300 and input 14: lower index 1, m = 10, b = 4, o = 100, result 200 + 0.4 * 100 = 240.
    /// An input equal to the last key, 20, finds index 2 and returns NaN, as do inputs outside the
    /// range.
    /// </summary>
    private static double LookupInterpolated(double input, IList<double> keys, IList<double> values)
    {
      if (double.IsNaN(input))
      {
        return double.NaN;
      }

      int keyIndex = keys.BinarySearch(input, (key, item) => key.CompareTo(item)); // Returns negative of insert position + 1 if match not found.

      if (keyIndex < 0)
      {
        keyIndex = ~keyIndex; // Get the matched or inserted index.
        keyIndex--; // Move to the correct lower key.
      }

      // Lookup value is below minimum key range, no response.
      if (keyIndex < 0)
      {
        return double.NaN;
      }

      // Lookup value is at or above maximum key, no response.
      if (keyIndex == values.Count - 1)
      {
        return double.NaN;
      }

      int keyIndex2 = keyIndex + 1;


      // m is the key span, b the distance of input past the lower key and o the value span; with
      // ascending distinct keys b / m lies in [0, 1).
      double m = keys[keyIndex2] - keys[keyIndex];
      double b = input - keys[keyIndex];

      double o = values[keyIndex2] - values[keyIndex];

      double result = values[keyIndex] + (b / m) * o;
      return result;
    }
  }
}
