/*
 * Defines the Innovator ROV device and the factory that creates it for device discovery. The
 * device reads newline-terminated ASCII from a serial channel. Each received line is checked as an
 * NMEA-style sentence, split into fields and handed to the decode strategy, which publishes the
 * sentence. A failure at any step is recorded in DecodeStatus with the system time instead of
 * being thrown. The strategy's data source stays a child of the device's data source for as long
 * as that strategy is set.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore;
using ElleVo.IO.InnovatorROV.ViewModels;
using ElleVo.IO.InnovatorROV.Views;

namespace ElleVo.IO.InnovatorROV
{
  [Export(typeof(IDeviceFactory))]
  [DeviceMetadata(typeof(InnovatorROV), "Innovator ROV")]
  public class InnovatorROVFactory : IDeviceFactory
  {
    public Device CreateDevice(Guid id) => new InnovatorROV(id);
  }

  public class InnovatorROV : Device 
  {
    public InnovatorROV(Guid id)
      : base(id)
    {
      Name = "Innovator ROV";
      // The IO channel is a serial port whose byte stream is cut into messages at '\n'.
      IoStrategy = new IoStrategy(
        GuidUtility.Create(id, "IO"),
        () => Name,
        () => new SerialIOChannel(),
        io => new AsciiDataTransport(io.StreamResource, '\n'),
        Common.Interfaces.RawFileFormat.Ascii);

      // Assigning through the property also links the strategy's data source under the device's
      // data source.
      InnovatorROVDecodeStrategy = new InnovatorROVDecodeStrategy(this, "Innovator", typeof(InnovatorDataSentence));
    }

    public override XElement ConfigToXElement(XElement config)
    {
      config.Add(new XAttribute("Version", "1.0"));
      config.Add(InnovatorROVDecodeStrategy.ToXElement("Decode"));

      return config;
    }

    public override void ConfigFromXElement(XElement config)
    {
      var decodeElement = config.Element("Decode");
      // A config without a Decode element keeps the defaults from the constructor.
      if (decodeElement != null)
        InnovatorROVDecodeStrategy.FromXElement(decodeElement);
    }

    public override void OnUnloaded()
    {
      base.OnUnloaded();
      // Setting null detaches and disposes the strategy through the property setter.
      InnovatorROVDecodeStrategy = null;
    }

    protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
    {
      try
      {
        string sentence = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
        sentence = NmeaSentence.StartOfNmeaMessage(sentence);

        if (sentence == null || sentence == string.Empty)
        {
          DecodeStatus.UpdateErrors(
            Common.Time.TimeController.UtcFromSystem(e.SysTime),
            $"{Name} - Non-NMEA type message detected",
            e.ToString());
          return;
        }
        // Trailing CR and LF left by the newline framing are removed before the byte and checksum
        // checks.
        sentence = sentence.TrimEnd('\r', '\n');

        //NMEA Message block checking algorithm to verify decoding integrity
        if (!NmeaSentence.CheckForInvalidBytes(sentence))
        {
          DecodeStatus.UpdateErrors(
            Common.Time.TimeController.UtcFromSystem(e.SysTime),
            $"{Name} - Invalid bytes detected in message",
            e.ToString());
          return;
        }
        // Sentences without a checksum are accepted; a checksum that is present must match.
        if (NmeaSentence.HasChecksum(sentence) && !NmeaSentence.IsChecksumValid(sentence))
        {
          DecodeStatus.UpdateErrors(
            Common.Time.TimeController.UtcFromSystem(e.SysTime),
            $"{Name} - Checksum for NMEA message failed",
            e.ToString());
          return;
        }

        char[] delimiter = new[] { ',', '*' };
        // Splitting on '*' as well as ',' separates the checksum from the last data field.
        string[] split = sentence.Split(delimiter);

        if (split.Count() == 0)
        {
          DecodeStatus.UpdateErrors(
            Common.Time.TimeController.UtcFromSystem(e.SysTime),
            $"{Name} - Empty message",
            e.ToString());
          return;
        }

        // Only a successful decode counts a sentence and feeds the watchdog.
        if (InnovatorROVDecodeStrategy.Decode(e.SysTime, split, e.Data))
        {
          DecodeStatus.Sentences++;
          DecodeStatus.PetTheDog();
        }
      }
      catch (Exception ex)
      {
        DecodeStatus.UpdateExceptions(
          Common.Time.TimeController.UtcFromSystem(e.SysTime),
          $"{Name} - {ex.Message}",
          null);
      }
    }

    public InnovatorROVDecodeStrategy InnovatorROVDecodeStrategy
    {
      get => innovatorROVDecodeStrategy;
      // Swapping strategies removes and disposes the old one before linking the new one, so at
      // most one strategy's data source is a child at a time.
      set
      {
        if (innovatorROVDecodeStrategy != value)
        {
          if (innovatorROVDecodeStrategy != null)
          {
            DataSource.RemoveChild(innovatorROVDecodeStrategy.DataSource);
            innovatorROVDecodeStrategy.Dispose();
          }

          innovatorROVDecodeStrategy = value;

          if (innovatorROVDecodeStrategy != null)
          {
            DataSource.AddChild(innovatorROVDecodeStrategy.DataSource);
          }
        }
      }
    }

    /// <summary>
    /// The resource dictionary is static, so every device instance shares the one created on first
    /// access.
    /// </summary>
    public override ResourceDictionary Resources => resources ?? (resources = new Dictionary());

    public override DeviceViewModel CreateViewModel() => new MainViewModel(this);

    private InnovatorROVDecodeStrategy innovatorROVDecodeStrategy;
    private static ResourceDictionary resources;
  }
}
