/*
 * Sends tension values out over UDP as $PRPITEN sentences instead of decoding input. Four
 * observers follow force data sources named in Config, and their callbacks keep only the latest
 * observation from each. Once the device is loaded, a one-second periodic callback formats and
 * writes one sentence per unit, numbered 1 to 4. An observation that is missing or older than
 * Config.MaxAge is sent with an empty value and status V instead of A. Config is saved under a
 * "Config" element, and UpdateConfig from the configure dialog replaces it and looks the data
 * sources up again.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;

using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.Kongsberg.Simrad.Tension.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;

using Microsoft.Extensions.Logging;

namespace ElleVo.IO.Kongsberg.Simrad.Tension.Models
{
    internal sealed class SimradTension : Device
    {
        private readonly ILogger  _logger;
        /// <summary>
        /// Observers for the four inputs; ApplyConfig points each one at the data source found for
        /// its matching config entry.
        /// </summary>
        private readonly ObservationObserverEx<ForceObservation> _cde1TensionObserver;
        private readonly ObservationObserverEx<ForceObservation> _cde2TensionObserver;
        private readonly ObservationObserverEx<ForceObservation> _lceTensionObserver;
        private readonly ObservationObserverEx<ForceObservation> _towTensionObserver;
        
        /// <summary>
        /// Latest observation from each observer, written by its callback and read by OnPeriodic;
        /// each stays null until its first observation arrives.
        /// </summary>
        private ForceObservation _cde1TensionObservation;
        private ForceObservation _cde2TensionObservation;
        private ForceObservation _lcdTensionObservation;
        private ForceObservation _towTensionObservation;

        public SimradTension(Guid id, ILogger logger)
            : base(id)
        {
            _logger = logger;

            Name = "Simrad Tension";
            Config = new();

            // The same UDP and line-based ASCII setup as an input device, but here it is used only
            // to write sentences.
            IoStrategy = new(
                GuidUtility.Create(id, "IO"), () => Name, () => new UdpIOChannel(), 
                io => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.Nmea); 
            
            // Each observer passes new observations to the handler that stores them.
            _cde1TensionObserver = new(OnCDE1TensionObservation);
            _cde2TensionObserver = new(OnCDE2TensionObservation);
            _lceTensionObserver = new(OnLCETensionObservation);
            _towTensionObserver = new(OnTowTensionObservation);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(Config.ToXElement("Config"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            Config.FromXElement(element.Element("Config"));
        }

        internal Config Config { get; set; }

        #region Load

        public override void OnLoaded()
        {
            base.OnLoaded();

            // The data sources are looked up from the loaded config before the periodic output
            // starts.
            ApplyConfig(Config);
            
            // Set outputTimer to run every 1sec
            SetPeriodicInterval(TimeSpan.FromSeconds(1));
        }

        #endregion

        #region Config

        internal void UpdateConfig(Config config)
        {
            // Points the observers at the new config's sources, then stores the config and
            // notifies listeners.
            ApplyConfig(config);
            Config = config;
            NotifyConfigurationChanged();
        }

        private void ApplyConfig(Config config)
        {
            // Looks up each source in the real-time observation service. The stored observations
            // are not cleared, so a value from the previous source keeps being sent until it ages
            // past MaxAge or a new observation arrives.
            _cde1TensionObserver.DataSource = RealTimeObservationService.FindDataSource<ForceObservation>(config.CDE1DataSource);
            _cde2TensionObserver.DataSource = RealTimeObservationService.FindDataSource<ForceObservation>(config.CDE2DataSource);
            _lceTensionObserver.DataSource = RealTimeObservationService.FindDataSource<ForceObservation>(config.LCEDataSource);
            _towTensionObserver.DataSource = RealTimeObservationService.FindDataSource<ForceObservation>(config.TowTensionDataSource);
        }
        
        #endregion

        private void OnCDE1TensionObservation(object sender, ForceObservation obs)
        {
            // Interlocked.Exchange stores the reference with a full memory barrier, so OnPeriodic
            // sees the latest observation.
            Interlocked.Exchange(ref _cde1TensionObservation, obs);
        }
        
        private void OnCDE2TensionObservation(object sender, ForceObservation obs)
        {
            Interlocked.Exchange(ref _cde2TensionObservation, obs);
        }

        private void OnLCETensionObservation(object sender, ForceObservation obs)
        {
            Interlocked.Exchange(ref _lcdTensionObservation, obs);
        }
        
        private void OnTowTensionObservation(object sender, ForceObservation obs)
        {
            Interlocked.Exchange(ref _towTensionObservation, obs);
        }
        
        protected override void OnPeriodic()
        {
            try
            {
                // Sends units 1 to 4 in order. An exception stops the remaining writes of this
                // tick and is logged, and the next tick tries again.
                WriteMessage(FormatMessage(1, _cde1TensionObservation));
                WriteMessage(FormatMessage(2, _cde2TensionObservation));
                WriteMessage(FormatMessage(3, _lcdTensionObservation));
                WriteMessage(FormatMessage(4, _towTensionObservation));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Simrad Tension");
            }
        }

        private string FormatMessage(int unitNumber, ForceObservation observation)
        {
            string tensionStr = string.Empty;
            string active = "V";

            // Only an observation no older than Config.MaxAge is sent with a value. A null or
            // stale one gives an empty tension field and status V, for example "$PRPITEN,3,,V*"
            // followed by the checksum and CRLF.
            if (observation != null && observation.Age <= Config.MaxAge)
            {
                tensionStr = observation.Force.KiloNewtons.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                active = "A";
            }
            
            // For example, 12.5 kN on unit 2 gives "$PRPITEN,2,12.50,A*" followed by the checksum
            // and CRLF. F2 formats with the invariant culture, so the decimal separator is always
            // a point.
            var message = $"$PRPITEN,{unitNumber},{tensionStr},{active}*";
            return message + NmeaSentence.GetChecksum(message) + "\r\n";
        }

        private void WriteMessage(string message)
        {
            var output = Encoding.ASCII.GetBytes(message);
            // Writes the whole ASCII byte array through the device's IO strategy.
            IoStrategy.WriteData(output, 0, output.Length, false);
            
            // Here the sentence counter and watchdog track sent sentences, one per written message
            // and four per tick.
            DecodeStatus.Sentences++;
            DecodeStatus.PetTheDog();
        }


        #region UI

        public override ResourceDictionary Resources { get; }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }


        public void ConfigureDeviceSettings()
        {
            // The dialog opens as a non-resizable tool window that is sized to its content and not
            // shown in the taskbar.
            var viewModel = new ConfigureViewModel(this);
            var props = new System.Collections.Generic.Dictionary<string, object>
            {
                { "Title", "Configure Simrad Tension Output"},
                { "WindowStyle", WindowStyle.ToolWindow },
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.NoResize },
                { "SizeToContent", SizeToContent.WidthAndHeight},
            };
    
            DialogHelper.ShowDialog(viewModel, settings: props);
        }

        #endregion

    }
}
