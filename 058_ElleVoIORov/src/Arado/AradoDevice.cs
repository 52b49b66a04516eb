/*
 * Drives an Arado plow device over a serial channel. Incoming bytes are framed into ASCII lines
 * ending in '\n', and each line goes to the AradoDecodeStrategy. A one-second periodic tick writes
 * back whatever output messages that strategy produces. The strategy's data source sits under the
 * device's, and its configuration is saved and restored as a DecodeConfig child element.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Rov.Arado.Models;
using ElleVo.IO.Rov.Arado.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using Newtonsoft.Json;

namespace ElleVo.IO.Rov.Arado
{
    internal class AradoDevice : Device
    {
        private readonly AradoDecodeStrategy aradoDecodeStrategy;

        public AradoDevice(Guid id) : base(id)
        {
            Name = "Arado Plow";

            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
                () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n')
            );

            // The strategy is built once per device and is used until OnUnloaded disposes it.
            aradoDecodeStrategy = new AradoDecodeStrategy(this);
            DataSource.AddChild(aradoDecodeStrategy.DataSource);
        }

        public AradoDecodeStrategy AradoDecodeStrategy => aradoDecodeStrategy;

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(aradoDecodeStrategy.ToXElement(@"DecodeConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
                return;

            // The element may have no DecodeConfig child, and in that case the strategy receives
            // null.
            aradoDecodeStrategy.FromXElement(element.Element(@"DecodeConfig"));
        }

        public override void OnLoaded()
        {
            // Configuration read while loading is applied before the periodic timer starts and
            // before base loading runs.
            aradoDecodeStrategy.ApplyConfig();
            SetPeriodicInterval(TimeSpan.FromSeconds(1));
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            aradoDecodeStrategy?.Dispose();
        }

        public void UpdateConfig(AradoConfig config)
        {
            if (config == null) 
                return;

            aradoDecodeStrategy.UpdateConfig(config);
            NotifyConfigurationChanged();
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // The sentence counter and PetTheDog are reached only when Decode returns. If
                // Decode throws, the message is recorded with the UTC time of the received data
                // instead.
                aradoDecodeStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch (Exception exc)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), exc.Message, null);
            }
        }

        protected override void OnPeriodic()
        {
            try
            {
                // An exception while building or writing stops the remaining writes for this tick
                // and is not reported. The next tick, a second later, tries again.
                foreach (var bytes in aradoDecodeStrategy.GetOutputMessages())
                {
                    IoStrategy.WriteData(bytes, 0, bytes.Length);
                }
            }
            catch
            {
            }
        }

        public override System.Windows.ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
