/*
 * Reads newline-framed ASCII lines from a serial channel, checks that each is an IMCA NMEA
 * sentence, and passes it to a decode strategy; a transmit service is built on the same
 * IoStrategy. Config holds a receive part and a transmit part. ApplyConfig pushes these into the
 * decoder and the transmitter and derives ExpectedUpdateInterval. Load attaches the decoder's data
 * source, forwards its ConfigChanged and applies Config; OnUnloaded detaches the source and
 * disposes both services. Each received line passes three checks in a fixed order, and any
 * rejection is logged to DecodeStatus before Decode is reached.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.ImcaTelemetry.DataSentences;
using ElleVo.IO.ImcaTelemetry.Models;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.ImcaTelemetry
{
    internal class ImcaTelemetry : Device
    {
        private const string IMCA = "IMCA";

        public ImcaTelemetry(Guid id) : base(id)
        {
            Name = IMCA;
            // The name is passed as a lambda, so it is read each time it is invoked rather than
            // fixed here. The transport frames the serial stream at '\n', and raw captures use the
            // NMEA file format.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.Nmea);
            Config = new ImcaTelemetryConfig();

            ImcaTelemetryDecodeStrategy = new ImcaTelemetryDecodeStrategy(this, Name);
            // The transmit service is built on the same IoStrategy object that the receive path
            // uses.
            TransmitService = new TransmitService(IoStrategy);
        }

        #region NMEA Properties

        // configuration data
        public ImcaTelemetryConfig Config { get; private set; }

        private ImcaTelemetryDecodeStrategy ImcaTelemetryDecodeStrategy { get; }

        private TransmitService TransmitService { get; }

        #endregion

        #region NMEA Serialization

        /// <summary>
        /// The incoming element is ignored, and the result is always a new element named "Config".
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            return Config.ToXElement("Config");
        }

        /// <summary>
        /// A null element leaves the current Config unchanged. Otherwise values are read into the
        /// existing Config object and take effect only when ApplyConfig next runs.
        /// </summary>
        public override void ConfigFromXElement(XElement config)
        {
            if (config == null)
                return;

            Config.FromXElement(config);
        }

        /// <summary>
        /// The caller's instance becomes the live Config by reference, so later changes the caller
        /// makes to it are seen by the device.
        /// </summary>
        public void UpdateConfig(ImcaTelemetryConfig config)
        {
            Config = config;
            ApplyConfig();
            NotifyConfigurationChanged();
        }

        private void ApplyConfig()
        {
            ImcaTelemetryDecodeStrategy.UpdateConfig(Config.ReceiveConfig);
            TransmitService.UpdateConfig(Config.TransmitConfig);
            // With transmit enabled and an OutputInterval of 1 s, the expected interval is 1 s.
            // With transmit disabled it is always 5 s.
            ExpectedUpdateInterval = TransmitService.Config.IsEnabled ? TransmitService.Config.OutputInterval : TimeSpan.FromSeconds(5);
        }

        #endregion NMEA Serialization

        public override void Load()
        {
            base.Load();

            DataSource.AddChild(ImcaTelemetryDecodeStrategy.DataSource);
            
            // Configuration changes made inside the decoder are re-raised as this device's own
            // configuration change.
            ImcaTelemetryDecodeStrategy.ConfigChanged += (o, e) => { NotifyConfigurationChanged(); };
            
            ApplyConfig();
        }

        public override void OnLoaded()
        {
            // Config is applied again before base.OnLoaded, so the decoder and transmitter hold
            // the current Config when the base class completes loading.
            ApplyConfig();
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            // The base class unloads first; only then is the decoder's data source detached and
            // both services disposed.
            DataSource.RemoveChild(ImcaTelemetryDecodeStrategy.DataSource);
            ImcaTelemetryDecodeStrategy.Dispose();
            TransmitService.Dispose();
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            var nmeaSentence = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
            // The whole buffer is read as ASCII and trailing CR/LF are removed, so the checks
            // below see the bare sentence.
            nmeaSentence = nmeaSentence.TrimEnd('\r', '\n');


            if (!NmeaSentence.CheckForInvalidBytes(nmeaSentence))
            {
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), $"{Name} - Invalid bytes detected in message", e.ToString());
                return;
            }

            if (!ImcaTelemetryDataSentence.IsAnImcaMessage(nmeaSentence))
            {
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), $"{Name} - Non-IMCA type message detected", e.ToString());
                return;
            }

            // A sentence with no checksum is accepted. Only a checksum that is present but does
            // not match causes a rejection.
            if (NmeaSentence.HasChecksum(nmeaSentence) && !NmeaSentence.IsChecksumValid(nmeaSentence))
            {
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), $"{Name} - Checksum for IMCA message failed", e.ToString());
                return;
            }

            Decode(e.SysTime, e.Data, nmeaSentence);
        }

        /// <summary>
        /// Counters and the last decode time change only when the strategy returns true, and a
        /// false result is neither counted nor logged. Exceptions are recorded by message in
        /// DecodeStatus instead of escaping to the receive handler.
        /// </summary>
        private void Decode(TimeSpan systemTime, byte[] data, string message)
        {
            try
            {
                var decodeResult = ImcaTelemetryDecodeStrategy.Decode(systemTime, data, message);
                if (decodeResult)
                {
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = systemTime;
                    DecodeStatus.PetTheDog();
                }
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions($"{Name} - {ex.Message}");
            }
        }

        #region User Interface Measures

        /// <summary>
        /// The field is static, so one dictionary is created on first access and shared by every
        /// instance.
        /// </summary>
        private static ResourceDictionary resources;

        public override ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                    resources = new Views.Dictionary();
                return resources;
            }
        }

        public override DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }

        #endregion User Interface Measures
    }
}
