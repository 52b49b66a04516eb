/*
 * Registers the Zupt device factory with the framework through a MEF export and builds ZuptDevice
 * instances. The device keeps a ZuptConfig whose message type decides which decode strategy
 * exists. That strategy's data source is attached as a child of the device's. The strategy
 * supplies the transport and raw file format to the IO strategy and decodes received raw data.
 * Settings are saved and loaded as XML, and a changed message type swaps the strategy and rebuilds
 * the transport.
 */
using System;
using System.ComponentModel.Composition;

using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Zupt;

[Export(typeof(IDeviceFactory))]
[DeviceMetadata(typeof(ZuptDevice), "Zupt")]
public class ZuptFactory : IDeviceFactory
{
    #region Implementation of IDeviceFactory

    public Device CreateDevice(Guid id) => new ZuptDevice(id);

    #endregion
}

class ZuptDevice : Device
{
    public ZuptDevice(Guid id) : base(id)
    {
        Name = "Zupt";
        Config = new ZuptConfig();
        
        // Creating the strategy first means the RawFileFormat value handed to IoStrategy below is
        // the strategy's rather than UnknownBinary.
        CreateDecodeStrategy(Config.MessageDataType);
        
        IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(),
            CreateTransport, RawFileFormat);
    }

    internal ZuptConfig Config { get; set; }

    internal DecodeStrategy? DecodeStrategy { get; set; }

    public override System.Xml.Linq.XElement ConfigToXElement(System.Xml.Linq.XElement config)
    {
        config.Add(new System.Xml.Linq.XAttribute("Version", "1.0"));
        config.Add(Config.ToXElement("Config"));
        config.Add(DecodeStrategy!.ToXElement("DecodeConfig"));
        return config;
    }

    public override void ConfigFromXElement(System.Xml.Linq.XElement? element)
    {
        if (element is null) return;
        
        Config.FromXElement(element.Element("Config"));
        // The strategy must match the loaded message type before its own settings are read into
        // it.
        CreateDecodeStrategy(Config.MessageDataType);
        
        DecodeStrategy!.FromXElement(element.Element("DecodeConfig"));

    }

    public override void OnUnloaded()
    {
        base.OnUnloaded();
        DecodeStrategy?.Dispose();
        DecodeStrategy = null;
    }

    protected StreamDataTransport CreateTransport(IOChannel ioChannel)
    {
        return DecodeStrategy?.CreateTransport(ioChannel.StreamResource) ??
               new AsciiDataTransport(ioChannel.StreamResource);
    }

    private RawFileFormat RawFileFormat => DecodeStrategy?.RawFileFormat ?? RawFileFormat.UnknownBinary;

    public void UpdateConfig(ZuptConfig? config)
    {
        if (config == null) return;
        if (Config.Equals(config)) return;
        ApplyConfig(config);
        Config = new ZuptConfig(config);
        NotifyConfigurationChanged();
    }

    private void CreateDecodeStrategy(MessageDataType messageDataType)
    {
        // When the type already matches, the existing strategy is kept, so its settings and
        // attached data source stay in place.
        if (DecodeStrategy?.MessageDataType == messageDataType)
            return;

        if (DecodeStrategy != null)
        {
            DataSource.RemoveChild(DecodeStrategy.DataSource);
            DecodeStrategy.Dispose();
        }

        switch (messageDataType)
        {
            case MessageDataType.HaloCAM:
                DecodeStrategy = new HaloCam.Models.HaloCamDecodeStrategy(this);
                break;
            
            default:
                // Only HaloCAM has a strategy; any other value throws.
                throw new ArgumentOutOfRangeException();
        }
        
        DataSource.AddChild(DecodeStrategy.DataSource);
    }
    
    private void ApplyConfig(ZuptConfig config)
    {
        if (DecodeStrategy?.MessageDataType != config.MessageDataType)
        {
            CreateDecodeStrategy(config.MessageDataType);
            // The transport and raw recording format both depend on the strategy, so both are
            // refreshed after a swap, with recording left on or off as before.
            IoStrategy.RecreateDataTransport();
            IoStrategy.SetRawRecordingStrategy(DecodeStrategy.RawFileFormat, IoStrategy.IsRecordingEnabled);
        }
    }

    /// <summary>
    /// Called by the IODevice framework when raw data has been received.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
    {
        try
        {
            DecodeStrategy?.Decode(e.SysTime, e.Data, e.Offset, e.Count);
            // The sentence count and watchdog update run only if Decode does not throw; a failed
            // decode records the exception message, with the system time converted to UTC.
            DecodeStatus.Sentences++;
            DecodeStatus.PetTheDog();
        }
        catch (Exception exception)
        {
            DecodeStatus.UpdateExceptions(ElleVo.Common.Time.TimeController.UtcFromSystem(e.SysTime),
                exception.Message);
        }
    }

    public override System.Windows.ResourceDictionary? Resources => null;
    
    public override ElleVo.IODevice.ViewModels.DeviceViewModel? CreateViewModel() => new ViewModels.MainViewModel(this);
}
