/*
 * Decodes Hydrins serial output through one of four message strategies: two NMEA-style text
 * formats (TAH and SubB) and two binary formats (StdBin and TmsCcvImbat). The four strategy fields
 * are the shared state. Each non-null strategy adds a child data source, and the strategies also
 * decide which transport frames incoming bytes and which raw recording format is used. StdBin
 * takes precedence, then TAH, SubB and TmsCcvImbat. Configuration XML creates or clears each
 * strategy through its property setter, which disposes any replaced instance. Each received chunk
 * goes to every handler whose strategy is set, and each successful decode is counted.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Hydrins.Models;
using ElleVo.IO.Hydrins.StdBin;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.IO.Hydrins
{
  /// <summary>
  /// A configuration for a Hydrins sensor.
  /// </summary>
  public class HydrinsConfig
  {
    /// <summary>
    /// Gets or sets the type of messages to decode.
    /// </summary>
    public HydrinsMessageType MessageType { get; set; }

    /// <summary>
    /// Gets or sets the latency to use. Only valid if the UseMessageTime property is set to false.
    /// </summary>
    public TimeSpan Latency { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to use a latency calculated from the message time,
    /// and not use the current configured latency.
    /// </summary>
    public bool UseMessageTime { get; set; }
  }

  /// <summary>
  /// The MEF export lets the host discover this factory as an IDeviceFactory, and the metadata ties
  /// it to the Hydrins type under the "HYDRINS" key.
  /// </summary>
  [Export(typeof(IDeviceFactory))]
  [DeviceMetadata(typeof(Hydrins), "HYDRINS")]
  public class HydrinsFactory : IDeviceFactory
  {
    #region IDeviceFactory Members

    /// <summary>
    /// The new device has no message strategy; one is chosen later from saved configuration or the
    /// settings dialog.
    /// </summary>
    public Device CreateDevice(Guid id)
    {
      return new Hydrins(id);
    }

    #endregion
  }

  public class Hydrins : Device
  {
    /// <summary>
    /// The settings dialog leaves at most one of these non-null, but ConfigFromXElement can set
    /// several if the XML holds several message elements.
    /// </summary>
    private TahStrategy tahStrategy;
    private SubmergenceBStrategy subBStrategy;
    private TmsCcvImbatStrategy tmsCcvImbatStrategy;
    private StdBinStrategy stdBinStrategy;

    static private ResourceDictionary resources;

    #region Constructor

    public Hydrins(Guid id)
      : base(id)
    {
      Name = "Hydrins";

      // CreateTransport is passed as a delegate, so it sees whatever strategies exist when a
      // transport is built. The RawFileFormat argument is read now, and since every strategy field
      // is still null it is BinFile.
      IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(), CreateTransport, RawFileFormat);
    }

    #endregion Constructor

    #region Public Methods

    /// <summary>
    /// The Messages element gets one child per active strategy, using the same keys
    /// ConfigFromXElement reads. With no strategy it is written empty.
    /// </summary>
    public override XElement ConfigToXElement(XElement config)
    {
      // Save the config version
      config.Add(new XAttribute("Version", "1.0"));

      // Create an element to hold the messages
      var messages = new XElement("Messages");
      if (tahStrategy != null)
      {
        messages.Add(tahStrategy.ToXElement("TAH"));
      }

      if (subBStrategy != null)
      {
        messages.Add(subBStrategy.ToXElement("SubB"));
      }

      if (stdBinStrategy != null)
      {
        messages.Add(stdBinStrategy.ToXElement("StdBin"));
      }

      if (tmsCcvImbatStrategy != null)
      {
        messages.Add(tmsCcvImbatStrategy.ToXElement("TmsCcvImbat"));
      }

      config.Add(messages);
      return config;
    }

    /// <summary>
    /// Without a Messages element, the current strategies stay as they are. Otherwise each key is
    /// handled on its own: a missing key clears that strategy, and a present key always builds a
    /// new instance instead of reusing the old one.
    /// </summary>
    public override void ConfigFromXElement(XElement config)
    {
      var msgsElem = config.Element("Messages");
      if (msgsElem != null)
      {
        var tahElem = msgsElem.Element("TAH");
        if (tahElem != null)
        {
          // Assigning through the property rather than the field disposes the old strategy,
          // registers the new data source and sets the raw format before the element is applied.
          TahStrategy = new TahStrategy(this);
          TahStrategy.FromXElement(tahElem);
        }
        else
        {
          TahStrategy = null;
        }

        var subBElem = msgsElem.Element("SubB");
        if (subBElem != null)
        {
          SubBStrategy = new SubmergenceBStrategy(this);
          SubBStrategy.FromXElement(subBElem);
        }
        else
        {
          SubBStrategy = null;
        }

        var tmsCcvImbatElem = msgsElem.Element("TmsCcvImbat");
        if (tmsCcvImbatElem != null)
        {
          TmsCcvImbatStrategy = new TmsCcvImbatStrategy(this);
          TmsCcvImbatStrategy.FromXElement(tmsCcvImbatElem);
        }
        else
        {
          TmsCcvImbatStrategy = null;
        }

        var stdBinElem = msgsElem.Element("StdBin");
        if (stdBinElem != null)
        {
          StdBinStrategy = new StdBinStrategy(this);
          StdBinStrategy.FromXElement(stdBinElem);
        }
        else
        {
          StdBinStrategy = null;
        }
      }
    }

    /// <summary>
    /// Clearing through the properties detaches each child data source and disposes each strategy.
    /// </summary>
    public override void OnUnloaded()
    {
      base.OnUnloaded();
      if (tahStrategy != null)
      {
        TahStrategy = null;
      }
      if (subBStrategy != null)
      {
        SubBStrategy = null;
      }
      if (stdBinStrategy != null)
      {
        StdBinStrategy = null;
      }
      if (tmsCcvImbatStrategy != null)
      {
        TmsCcvImbatStrategy = null;
      }
    }

    /// <summary>
    /// The transport is rebuilt first, so it reflects the current strategies. The raw recording is
    /// then set to their format, keeping the current on/off state.
    /// </summary>
    public void SwitchTransport()
    {
      // This will dispose our current io strategy transport
      IoStrategy.RecreateDataTransport();

      // Setup logging extension
      IoStrategy.SetRawRecordingStrategy(RawFileFormat, IoStrategy.IsRecordingEnabled);
    }

    /// <summary>
    /// Returns the first non-null transport in the order StdBin, TAH, SubB, TmsCcvImbat; a strategy
    /// that returns null falls through to the next. With no strategy, text is framed as ASCII lines
    /// ending at '\n'.
    /// </summary>
    protected StreamDataTransport CreateTransport(IOChannel ioChannel)
    {
      return
          stdBinStrategy?.CreateDataTransport(ioChannel) ??
          tahStrategy?.CreateDataTransport(ioChannel) ??
          subBStrategy?.CreateDataTransport(ioChannel) ??
          tmsCcvImbatStrategy?.CreateDataTransport(ioChannel) ??
          new AsciiDataTransport(ioChannel.StreamResource, '\n');
    }

    #endregion Public Methods

    #region Private

    /// <summary>
    /// Uses the same precedence as CreateTransport, so the recording format matches the chosen
    /// transport. It is BinFile when no strategy is set.
    /// </summary>
    private RawFileFormat RawFileFormat
    {
      get { return stdBinStrategy?.RawFileFormat ?? tahStrategy?.RawFileFormat ?? subBStrategy?.RawFileFormat ?? tmsCcvImbatStrategy?.RawFileFormat ?? RawFileFormat.BinFile; }
    }

    private bool IsNmea()
    {
      return tahStrategy != null || subBStrategy != null;
    }

    private bool IsStdBin()
    {
      return stdBinStrategy != null;
    }

    private bool IsTmsCcvImbat()
    {
      return tmsCcvImbatStrategy != null;
    }

    #endregion Private

    /// <summary>
    /// The three checks are independent, so one chunk can reach several handlers. An exception is
    /// logged with the chunk's time and the device name, and the remaining handlers are skipped for
    /// that chunk only.
    /// </summary>
    protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
    {
      try
      {
        if (IsNmea())
        {
          HandleNmea(e);
        }

        if (IsStdBin())
        {
          HandleStdBin(e);
        }

        if (IsTmsCcvImbat())
        {
          HandleTmsCcvImbat(e);
        }
      }
      catch (Exception ex)
      {
        DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), Name + " - " + ex.Message);
      }
    }

    /// <summary>
    /// The chunk is decoded as ASCII and normalised, and rejected with a logged error if no message
    /// start is found, bytes are invalid or a present checksum fails. It is then split on commas
    /// and '*'. For example, "$,ABC,1,2*3F\r\n" becomes "$ABC,1,2*3F", which splits into "$ABC",
    /// "1", "2", "3F".
    /// </summary>
    private void HandleNmea(RawDataReceivedEventArgs e)
    {
      // First replace the unusual "$," with just "$"
      string s = Encoding.ASCII.GetString(e.Data, e.Offset, e.Count);
      s = s.Replace(@"$,", @"$");

      // And reduce the length if garbage characters come before the first "$"
      s = NavViewCore.Observations.NmeaSentence.StartOfNmeaMessage(s);

      if (string.IsNullOrEmpty(s))
      {
        DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Non-NMEA type message detected", e.ToString());
        return;
      }

      // Turn the incoming message to a string
      s = s.TrimEnd(new[] { '\r', '\n' });

      if (!NavViewCore.Observations.NmeaSentence.CheckForInvalidBytes(s))
      {
        DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Invalid bytes detected in message", e.ToString());
        return;
      }

      // A sentence with no checksum is accepted; only a checksum that is present and wrong rejects
      // it.
      if (NavViewCore.Observations.NmeaSentence.HasChecksum(s) && !NavViewCore.Observations.NmeaSentence.IsChecksumValid(s))
      {
        DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Checksum for message failed", e.ToString());
        return;
      }

      // Check Address Field
      char[] nmeaStringSplitters = new char[2];
      nmeaStringSplitters[0] = ',';
      nmeaStringSplitters[1] = '*';
      var fields = s.Split(nmeaStringSplitters);

      if (fields.Length == 0)
      {
        return;
      }

      NavViewCore.Observations.DataSentences.IAsciiSplitDecodeDataSentence decodeSentence = null;
      // TAH is tried before SubB, so an address both accept goes to TAH. An address neither
      // accepts is dropped without an error.
      if (tahStrategy != null && TahStrategy.IsTahMessage(fields[0]))
      {
        decodeSentence = tahStrategy;
      }
      else if (subBStrategy != null && SubmergenceBStrategy.IsSubBMessage(fields[0]))
      {
        decodeSentence = subBStrategy;
      }

      // Only a successful decode is counted and resets the watchdog. The raw bytes are passed
      // along with the split fields.
      if (decodeSentence != null && decodeSentence.Decode(e.SysTime, fields, e.Data))
      {
        ++DecodeStatus.Sentences;
        DecodeStatus.PetTheDog();
      }
    }

    /// <summary>
    /// The binary handlers pass the raw chunk region to their strategy with no text conversion.
    /// </summary>
    private void HandleStdBin(RawDataReceivedEventArgs e)
    {
      if (stdBinStrategy == null)
      {
        return;
      }

      if (stdBinStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count))
      {
        ++DecodeStatus.Sentences;
        DecodeStatus.PetTheDog();
      }
    }

    private void HandleTmsCcvImbat(RawDataReceivedEventArgs e)
    {
      if (tmsCcvImbatStrategy == null)
      {
        return;
      }

      if (tmsCcvImbatStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count))
      {
        ++DecodeStatus.Sentences;
        DecodeStatus.PetTheDog();
      }
    }

    #region Properties

    /// <summary>
    /// If the value differs from a non-null current strategy, the old one's data source is removed
    /// and it is disposed. A non-null value is then registered and switches the raw format to NMEA.
    /// Setting null leaves the format unchanged. The other three properties follow this pattern.
    /// </summary>
    internal TahStrategy TahStrategy
    {
      get
      {
        return tahStrategy;
      }
      set
      {
        if (tahStrategy != value && tahStrategy != null)
        {
          // Remove child and dispose
          DataSource.RemoveChild(tahStrategy.DataSource);
          tahStrategy.Dispose();
        }
        tahStrategy = value;

        if (tahStrategy != null)
        {
          // Add new data source
          DataSource.AddChild(tahStrategy.DataSource);

          // Force extension to be recreated
          IoStrategy.RawFileFormat = RawFileFormat.NmeaFile;
        }
      }
    }

    internal SubmergenceBStrategy SubBStrategy
    {
      get
      {
        return subBStrategy;
      }
      set
      {
        if (subBStrategy != value && subBStrategy != null)
        {
          // Remove child and dispose
          DataSource.RemoveChild(subBStrategy.DataSource);
          subBStrategy.Dispose();
        }
        subBStrategy = value;

        if (subBStrategy != null)
        {
          // Add new data source
          DataSource.AddChild(subBStrategy.DataSource);

          // Force extension to be recreated
          IoStrategy.RawFileFormat = RawFileFormat.NmeaFile;
        }
      }
    }

    /// <summary>
    /// Same pattern as TahStrategy, but it selects the binary raw format.
    /// </summary>
    internal TmsCcvImbatStrategy TmsCcvImbatStrategy
    {
      get
      {
        return tmsCcvImbatStrategy;
      }
      set
      {
        if (tmsCcvImbatStrategy != value && tmsCcvImbatStrategy != null)
        {
          // Remove child and dispose
          DataSource.RemoveChild(tmsCcvImbatStrategy.DataSource);
          tmsCcvImbatStrategy.Dispose();
        }
        tmsCcvImbatStrategy = value;

        if (tmsCcvImbatStrategy != null)
        {
          // Add new data source
          DataSource.AddChild(tmsCcvImbatStrategy.DataSource);

          // Force extension to be recreated
          IoStrategy.RawFileFormat = RawFileFormat.BinFile;
        }
      }
    }

    internal StdBinStrategy StdBinStrategy
    {
      get
      {
        return stdBinStrategy;
      }
      set
      {
        if (stdBinStrategy != value && stdBinStrategy != null)
        {
          // Remove child and dispose
          DataSource.RemoveChild(stdBinStrategy.DataSource);
          stdBinStrategy.Dispose();
        }
        stdBinStrategy = value;

        if (stdBinStrategy != null)
        {
          // Add new data source
          DataSource.AddChild(stdBinStrategy.DataSource);

          // Force extension to be recreated
          IoStrategy.RawFileFormat = RawFileFormat.BinFile;
        }
      }
    }

    #endregion 

    /// <summary>
    /// Built on first access; the static field makes every instance share it.
    /// </summary>
    public override ResourceDictionary Resources
    {
      get
      {
        if (resources == null)
        {
          resources = new Views.Dictionary();
        }

        return resources;
      }
    }

    #region Public Methods

    public override DeviceViewModel CreateViewModel()
    {
      return new ViewModels.MainViewModel(this);
    }

    #endregion Public Methods
  }
}
