using ElleVo.IO.IxmebexPSONALL.Models;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Time;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.View;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.IxmebexPSONALL.ViewModels;
using ElleVo.IO.IxmebexPSONALL.DataSentences;

namespace ElleVo.IO.IxmebexPSONALL
{
  /// <summary>
  /// IxmebexPSONALLFactory
  /// </summary>
  [Export(typeof(IDeviceFactory))]
  [DeviceMetadata(typeof(IxmebexPSONALL), "Ixmebex PSONALL")]
  public class IxmebexPSONALLFactory : IDeviceFactory
  {
    // This is the 'factory' method that creates an instance of the device on request
    // The host application should maintain the instance throughout the life of the app and
    // destroy it on exit.
    public Device CreateDevice(Guid id)
    {
      return new IxmebexPSONALL(id);
    }
  }

  /// <summary>
  /// Device that reads newline-terminated ASCII messages, checks them, and hands accepted ones to
  /// the decode strategy.
  /// </summary>
  public class IxmebexPSONALL : Device
  {
    private const string PSONALL = "PSONALL";
    /// <summary>
    /// Static, so every instance of this device shares one resource dictionary, which is created on
    /// first use.
    /// </summary>
    private static ResourceDictionary resources;

    #region ctor
    /// <summary>
    /// ctor
    /// </summary>
    public IxmebexPSONALL(Guid id) :
      base(id)
    {
      Name = PSONALL;

      //So we can switch to TCP
      IoStrategy = new IoStrategy(
                       id.Create("IO"),
                       () => { return Name; },
                       () => { return new SerialIOChannel(); },
                       io => { return new AsciiDataTransport(io.StreamResource, '\n'); },
                       RawFileFormat.TEXT);

      // Created after IoStrategy and Name are set, with "PSONALL" as the name under which the
      // strategy is built.
      IxmebexPSONALLDecodeStrategy = new Models.IxmebexPSONALLDecodeStrategy(this, PSONALL);
    }

    #endregion

    #region Properties

    public Models.IxmebexPSONALLDecodeStrategy IxmebexPSONALLDecodeStrategy { get; private set; }

    #endregion

    #region IXSerializable Members

    public override XElement ConfigToXElement(XElement config)
    {
      //
      // Version to allow for updates
      //
      config.Add(new XAttribute(XName.Get("Version"), "1.0"));
        
      // The element name written here must match the one that ConfigFromXElement reads back, or
      // the saved settings are lost on reload.
      config.Add(IxmebexPSONALLDecodeStrategy.ToXElement(XName.Get(PSONALL)));

      return config;
    }

    public override void ConfigFromXElement(XElement config)
    {
      if (config != null)
      {
        // If the PSONALL element is absent, Element returns null and that null is passed straight
        // to FromXElement.
        IxmebexPSONALLDecodeStrategy.FromXElement(config.Element(XName.Get(PSONALL)));
      }
    }
    #endregion

    public override void Load()
    {
      base.Load();

      // Listen to Name changes as they will occur after Load
      if (IxmebexPSONALLDecodeStrategy != null && IxmebexPSONALLDecodeStrategy.DataSource != null)
      {
        // The lambda defers creation of the view model, so it picks up the Name as it stands when
        // the dialog is opened rather than when Load runs.
        IxmebexPSONALLDecodeStrategy.DataSource.CreateConfigurationContext = () => { return CreateViewModel(); };
      }

      // Attaches the strategy's source to this device's data source tree; OnUnloaded removes it in
      // the matching step.
      DataSource.AddChild(IxmebexPSONALLDecodeStrategy.DataSource);
      IxmebexPSONALLDecodeStrategy.ConfigChanged += (o, e) => { NotifyConfigurationChanged(); };
    }

    public override void OnUnloaded()
    {
      base.OnUnloaded();

      DataSource.RemoveChild(IxmebexPSONALLDecodeStrategy.DataSource);
      // Dispose comes after RemoveChild, so the source is detached before the strategy is torn
      // down; after this the property is null.
      IxmebexPSONALLDecodeStrategy.Dispose();
      IxmebexPSONALLDecodeStrategy = null;
    }

    /// <summary>
    /// Received data from a device.  
    /// Decode it and write data to the abstract datasource
    /// </summary>
    /// <param name="e"></param>
    protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
    {
      string message = ASCIIEncoding.ASCII.GetString(e.Data, 0, e.Data.Length);
      // Strips the trailing line terminator so that the validity and checksum checks see only the
      // message body.
      message = message.TrimEnd('\r', '\n');

      if (!NavViewCore.Observations.NmeaSentence.CheckForInvalidBytes(message))
      {
        base.DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), base.Name + " - Invalid bytes detected in message", e.ToString());
        return;
      }
      // A message without a checksum is still accepted; only a checksum that is present and wrong
      // causes rejection.
      if (NavViewCore.Observations.NmeaSentence.HasChecksum(message) && !NavViewCore.Observations.NmeaSentence.IsChecksumValid(message))
      {
        base.DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), base.Name + " - Checksum for PSONALL message failed", e.ToString());
        return;
      }

      Decode(e.SysTime, e.Data, message);
    }

    private void Decode(TimeSpan systemTime, byte[] data, string message)
    {
      if (DataSentences.IxmebexPSONALLDataSentence.IsPSONALLMessage(message))
      {
        try
        {
          // Statistics and the watchdog are updated only when Decode returns true; a false result
          // is dropped without any error being counted.
          if (IxmebexPSONALLDecodeStrategy.Decode(systemTime, data, message))
          {
            DecodeStatus.Sentences += 1;
            DecodeStatus.LastDecodeSysTime = systemTime;
            DecodeStatus.PetTheDog();
          }
        }
        catch (Exception e)
        {
          // A decode exception is logged and then swallowed, so one bad message cannot stop the
          // receive loop.
          DecodeStatus.UpdateExceptions(Name + " - " + e.Message);
        }

        return;
      }
      else
      {
        // Valid NMEA text that is not a PSONALL message is counted as an error.
        DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(systemTime), Name + " - Message not supported", message);
        return;
      }
    }

    #region Resources

    /// <summary>
    /// Devices must export resources (usually in the form of
    /// a resource dictionary defined in XAML)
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
    #endregion

    #region DeviceViewModel

    /// <summary>
    /// Each device must define a view model (derived from DeviceViewModel)
    /// that provides exposes the interface between the device engine and the
    /// UI
    /// </summary>
    /// <returns></returns>
    public override DeviceViewModel CreateViewModel()
    {
      return new ViewModels.MainViewModel(this);
    }

    #endregion
  }
} //end namespace
