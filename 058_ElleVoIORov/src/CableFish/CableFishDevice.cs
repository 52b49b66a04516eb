/*
 * Runs a decode strategy inside a device that receives text over UDP, splits the stream into lines
 * at '\n' and hands each line to the strategy. Configuration is stored in a CableFishConfig child
 * element and applied to the strategy when the device loads. A one-second periodic tick then
 * writes the strategy's output messages back through the same IO strategy.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Rov.CableFish.Models;
using ElleVo.IO.Rov.CableFish.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Rov.CableFish
{
    internal class CableFishDevice : Device
    {
        public CableFishDevice(Guid id) : base(id)
        {
            Name = "Cable Fish";
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new UdpIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'), Common.Interfaces.RawFileFormat.Ascii);

            CableFishDecodeStrategy = new CableFishDecodeStrategy(this);

            // Attaching the strategy's data source tree under the device's own makes its published
            // observations reachable through the device.
            DataSource.AddChild(CableFishDecodeStrategy.DataSource);
        }

        public CableFishDecodeStrategy CableFishDecodeStrategy { get; }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(CableFishDecodeStrategy.ToXElement("CableFishConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
                return;

            CableFishDecodeStrategy.FromXElement(element.Element("CableFishConfig"));
        }

        /// <summary>
        /// ApplyConfig runs before the periodic interval is set, so the observers already have
        /// their configured source ids when output ticks begin.
        /// </summary>
        public override void OnLoaded()
        {
            CableFishDecodeStrategy.ApplyConfig();
            SetPeriodicInterval(TimeSpan.FromSeconds(1));
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            CableFishDecodeStrategy?.Dispose();
        }

        public void UpdateConfig(CableFishConfig config)
        {
            if (config == null)
                return;

            CableFishDecodeStrategy.UpdateConfig(config);
            NotifyConfigurationChanged();
        }

        /// <summary>
        /// A successful decode counts a sentence and pets the watchdog; an exception is instead
        /// recorded with the UTC time of the received data, and the sentence is not counted.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                CableFishDecodeStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message);
            }
        }

        /// <summary>
        /// Exceptions from building or writing the output messages are caught here and not recorded
        /// in DecodeStatus.
        /// </summary>
        protected override void OnPeriodic()
        {
            try
            {
                foreach (var output in CableFishDecodeStrategy.GetOutputMessages())
                {
                    IoStrategy.WriteData(output, 0, output.Length);
                }
            }
            catch (Exception)
            {
            }
        }

        public override ResourceDictionary Resources => null;
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
