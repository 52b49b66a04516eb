/*
 * Registers the Seapath Binary 11 device through MEF, with the exported factory building one
 * SeapathBinary11 per id. The device creates a child data source and hands it to a
 * Binary11Strategy, which does the decoding. It forwards the strategy's ConfigChanged event as its
 * own configuration-changed notification. It also builds an IoStrategy over a serial channel,
 * taking the transport and raw file format from the strategy. Configuration is stored as a
 * DecodeStrategy element, and the settings dialog edits the strategy through
 * ConfigureBinary11ViewModel.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.IO.Kongsberg.Seapath.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(SeapathBinary11), "Seapath Binary 11")]
    public class SeapathBinary11Factory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new SeapathBinary11(id);
        }
    }

    sealed class SeapathBinary11 : SeapathDevice
    {
        private readonly Binary11Strategy binary11Strategy;
        public SeapathBinary11(Guid id) : base(id)
        {
            Name = "Seapath Binary 11";
            // Every output of the strategy, including positions, attitude and raw sentences, is
            // published under this child source.
            var datSource = DataSource.AddChild("SeapathBinary11", "Seapath Binary 11");
            binary11Strategy = new Binary11Strategy(datSource);
            SeapathDecodeStrategy = this.binary11Strategy;
            // Only changes from the dialog reach the device this way, because FromXElement does
            // not raise ConfigChanged.
            SeapathDecodeStrategy.ConfigChanged += (sender, args) => NotifyConfigurationChanged();

            // The IO id is derived from the device id and the name "IO". The transport factory is
            // passed as a method group, so each serial channel gets a new Binary11DataTransport.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(Id, "IO"),
                () => Name, () => new SerialIOChannel(), SeapathDecodeStrategy.CreateDataTransport, SeapathDecodeStrategy.RawFileFormat);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            // Adds the element to the caller's XElement and returns that same instance.
            config.Add(SeapathDecodeStrategy.ToXElement("DecodeStrategy"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            // A missing DecodeStrategy element gives null, which the strategy ignores, so the
            // current settings stay.
            SeapathDecodeStrategy.FromXElement(element.Element("DecodeStrategy"));
        }

        protected override SeapathDecodeStrategy SeapathDecodeStrategy { get; }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        public override void ConfigureDeviceSettings()
        {
            var metroDialogSettings = new System.Collections.Generic.Dictionary<string, object>
            {
                {"WindowStyle", WindowStyle.ToolWindow},
                {"ShowInTaskbar", false},
                {"ResizeMode", ResizeMode.NoResize},
                {"SizeToContent", SizeToContent.WidthAndHeight}
            };
            // The dialog receives the strategy itself and applies changes to it only through its
            // Ok action.
            DialogHelper.ShowDialog(new ConfigureBinary11ViewModel(binary11Strategy), null, metroDialogSettings);
        }
    }
}
