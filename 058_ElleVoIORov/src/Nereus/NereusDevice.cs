/*
 * Wraps a Nereus device. Serial input, split on newline characters, is handed with its system time
 * to a NereusDecodeStrategy, whose data source is attached under the device's own. The decode
 * settings are saved and loaded as a DecodeConfig child element, applied when the device loads,
 * and replaced through UpdateConfig from the configure dialog. Once loaded, a one-second periodic
 * callback writes any messages the strategy produces back out through the same IO strategy, and
 * unloading disposes the strategy.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Rov.Nereus.Models;
using ElleVo.IO.Rov.Nereus.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.IO.Rov.Nereus
{
  internal class NereusDevice : Device
  {
    #region Construction
    private readonly NereusDecodeStrategy nereusDecodeStrategy;

    public NereusDevice(Guid id)
      : base(id)
    {
      Name = "Nereus Plow";

      // The IO id is derived from the device id plus "IO", and the name is read through a lambda
      // so a later rename of the device is picked up.
      IoStrategy = new IoStrategy(
        id: GuidUtility.Create(id, "IO"),
        nameFunc: () => Name,
        createDefaultIoChannel: () => new SerialIOChannel(),
        createStreamDataTransport: io => new AsciiDataTransport(io.StreamResource, '\n'),
        recordingFormat: ElleVo.Common.Interfaces.RawFileFormat.Nmea);

      nereusDecodeStrategy = new NereusDecodeStrategy(this);

      // Attaching the strategy's data source as a child makes the observations it publishes
      // reachable from the device's data source tree.
      DataSource.AddChild(NereusDecodeStrategy.DataSource);
    }
    #endregion

    #region Properties

    public NereusDecodeStrategy NereusDecodeStrategy
    {
      get { return nereusDecodeStrategy; }
    }
    #endregion

    #region Configuration
    public override XElement ConfigToXElement(XElement config)
    {
      config.Add(NereusDecodeStrategy.ToXElement("DecodeConfig"));

      return config;
    }

    public override void ConfigFromXElement(XElement element)
    {
      if (element == null)
      {
        return;
      }

      NereusDecodeStrategy.FromXElement(element.Element("DecodeConfig"));
    }
    #endregion

    #region Methods

    #region Overrides of Device

    /// <summary>
    ///   Called when [loaded].
    /// </summary>
    public override void OnLoaded()
    {
      // Applies the settings read by ConfigFromXElement before the periodic output is scheduled
      // and the base load runs.
      NereusDecodeStrategy.ApplyConfig();
      SetPeriodicInterval(TimeSpan.FromSeconds(1));
      base.OnLoaded();
    }

    public override void OnUnloaded()
    {
      base.OnUnloaded();
      NereusDecodeStrategy?.Dispose();
    }

    public void UpdateConfig(NereusConfig config)
    {
      if (config == null)
      {
        return;
      }

      NereusDecodeStrategy.UpdateConfig(config);
      NotifyConfigurationChanged();
    }

    /// <summary>
    ///   Handles received device data.
    /// </summary>
    /// <param name="e"> The <see cref="ElleVo.IODevice.IO.RawDataReceivedEventArgs" /> instance containing the event data. </param>
    protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
    {
      try
      {
        // The sentence count and watchdog are updated only when Decode returns normally. A thrown
        // exception is recorded instead, with its message and the UTC time derived from the data's
        // system time.
        NereusDecodeStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count);

        DecodeStatus.Sentences++;
        DecodeStatus.PetTheDog();
      }
      catch (Exception ex)
      {
        DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message);
      }
    }

    protected override void OnPeriodic()
    {
      try
      {
        foreach (byte[] outputMessage in NereusDecodeStrategy.GetOutputMessages())
        {
          // Each message is written whole, from offset 0 through its full length.
          IoStrategy.WriteData(outputMessage, 0, outputMessage.Length);
        }
      }
      catch
      {
      }
    }
    #endregion

    #endregion

    #region UI
    public override ResourceDictionary Resources
    {
      get
      {
        return null;
      }
    }

    public override DeviceViewModel CreateViewModel()
    {
      return new MainViewModel(this);
    }
    #endregion
  }
}
