/*
 * Drives a UDP-connected instrument that sends ASCII. The constructor builds the IO strategy and a
 * Model803DecodeStrategy, and attaches the strategy's data source under the device's own. Received
 * bytes pass through HandleReceivedDeviceData into the decode strategy, which also owns the
 * configuration saved to and read from XML. Set-up commands are formatted as short ASCII strings
 * and written straight to the IO strategy. On load the stored config is applied and a one-second
 * periodic interval is set; on unload the decode strategy is disposed after base unloading.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.ValeportSV.Model803.Models;
using ElleVo.IO.ValeportSV.Model803.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.ValeportSV.Model803
{
    class Model803Device :
        Device
    {
        public Model803DecodeStrategy Model803DecodeStrategy { get; }

        public Model803Device(Guid id) :
            base(id)
        {
            Name = "Model803";

            // The lambdas run only when invoked: the name is read at that moment, a new
            // UdpIOChannel is created, and the channel's stream is wrapped in an
            // AsciiDataTransport.
            IoStrategy = new IoStrategy( GuidUtility.Create(id, "IO"),
                () => Name,
                () => new UdpIOChannel(),
                (IOChannel io) => new AsciiDataTransport(io.StreamResource));

            Model803DecodeStrategy = new Model803DecodeStrategy(this);
            DataSource.AddChild(Model803DecodeStrategy.DataSource);
        }

        public void SetDataRate(DataRate dataRate)
        {
            try
            {
                var bytes = ASCIIEncoding.ASCII.GetBytes(DataRateOutputMessage(dataRate));
                IoStrategy.WriteData(bytes, 0, bytes.Length);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the rate command from the enum's integer value: a DataRate whose value is 4 gives
        /// "#020 4" followed by a carriage return.
        /// </summary>
        public static string DataRateOutputMessage(DataRate dataRate)
        {
            return $"#020 {(int)dataRate}\r";
        }

        public void SetDataFormat(Common.Units.SpeedUnit dataFormat)
        {
            try
            {
                var bytes = ASCIIEncoding.ASCII.GetBytes(DataFormatOutputMessage(dataFormat));
                IoStrategy.WriteData(bytes, 0, bytes.Length);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The unit text comes from ToOutputFormat, so Knots gives "#212 knots" plus a carriage
        /// return, and an unmapped unit falls back to "m".
        /// </summary>
        public static string DataFormatOutputMessage(Common.Units.SpeedUnit dataFormat)
        {
            return $"#212 {dataFormat.ToOutputFormat()}\r";
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(Model803DecodeStrategy.ToXElement("Model803Config"));

            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Model803DecodeStrategy.FromXElement(element.Element("Model803Config"));
        }

        public override void OnLoaded()
        {
            Model803DecodeStrategy.ApplyConfig();
            SetPeriodicInterval(TimeSpan.FromSeconds(1));
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            Model803DecodeStrategy?.Dispose();
        }

        /// <summary>
        /// A null config is ignored; otherwise the decode strategy takes it and listeners are told
        /// the configuration changed.
        /// </summary>
        public void UpdateConfig(Model803Config config)
        {
            if (config == null)
            {
                return;
            }

            Model803DecodeStrategy.UpdateConfig(config);
            NotifyConfigurationChanged();
        }

        /// <summary>
        /// A chunk counts as a sentence only when Decode returns without throwing. On an exception
        /// the message is logged against the UTC time converted from the chunk's system time, and
        /// the count is left unchanged.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                Model803DecodeStrategy.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(Common.Time.TimeController.UtcFromSystem(e.SysTime), ex.Message);
            }
        }

        protected override void OnPeriodic()
        {

        }

        public override ResourceDictionary Resources => null;
        public override DeviceViewModel CreateViewModel()
        {
            return new Model803.ViewModels.MainViewModel(this);
        }
    }
}
