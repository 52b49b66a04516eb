/*
 * Receives newline-delimited ASCII sentences over a UDP channel and sends each one to a
 * PingTransducer, chosen by the number after the first character of the sentence's first field,
 * which decodes it. The set of transducers follows Config.TransducerCount. ApplyConfig adds or
 * removes transducers and their data sources so that indices 1 to the count exist. Load runs
 * ApplyConfig with whatever Config holds at that time, and UpdateConfig runs it with a new config
 * from the configure dialog. Config is saved and restored as a "Config" child element, and
 * successful decodes and caught errors are both recorded in DecodeStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;

using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.Kongsberg.Simrad.Ping.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;

using Microsoft.Extensions.Logging;

using DataSourceViewModel = ElleVo.NavViewCore.Observations.ViewModels.DataSourceViewModel;

namespace ElleVo.IO.Kongsberg.Simrad.Ping.Models
{
    internal sealed class PingDevice : Device
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Transducers keyed by their 1-based index, which is also the number parsed from the first
        /// field of each incoming line.
        /// </summary>
        private readonly Dictionary<int, PingTransducer> _transducers;

        public PingDevice(Guid id, ILogger logger)
            : base(id)
        {
            _transducers = new Dictionary<int, PingTransducer>();
            _logger = logger;

            Name = "Simrad Ping";
            Config = new Config();
            
            // A fixed Selected branch that holds a depth source; ApplyConfig adds the
            // per-transducer sources beside it under DataSource.
            var selectedDataSource = DataSource.AddChild("Selected", "Selected");
            SelectedDepthDataSource = selectedDataSource.AddChild<DistanceObservation>("Depth", "Depth");

            // UDP input is split into lines at '\n' by the ASCII transport, the IO strategy id is
            // derived from the device id, and raw data is logged in NMEA file format.
            IoStrategy = new(
                GuidUtility.Create(id, "IO"), () => Name, () => new UdpIOChannel(), 
                io => new AsciiDataTransport(io.StreamResource,'\n'),
                RawFileFormat.Nmea); 
            
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(10);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            // Nests the config under a "Config" element, the same name ConfigFromXElement looks up
            // when reading it back.
            config.Add(Config.ToXElement("Config"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            Config.FromXElement(element.Element("Config"));
        }

        internal Config Config { get; set; }
        internal DataSource<DistanceObservation> SelectedDepthDataSource { get; }

        #region Load

        public override void Load()
        {
            base.Load();

            // Builds the transducers only after base loading, using whatever Config holds at this
            // point.
            ApplyConfig(Config);
        }

        #endregion

        #region Config

        internal void UpdateConfig(Config config)
        {
            // Rebuilds the transducer set for the new config, then stores it as the current config
            // and notifies listeners of the change.
            ApplyConfig(config);
            Config = config;
            NotifyConfigurationChanged();
        }

        private void ApplyConfig(Config config)
        {
            // A null config leaves the existing transducers unchanged.
            if(config == null) return;
            
            // Pairs each existing transducer with the wanted index from 1 to TransducerCount that
            // has the same value. ToList takes a snapshot so the loop can add to and remove from
            // _transducers. For example, existing transducers 1 to 3 with a count of 2 remove 3, a
            // count of 4 adds 4, and matched pairs are left alone.
            var joined = _transducers.Values.FullOuterJoin(Enumerable.Range(1, config.TransducerCount), (i, o) => i.Index == o).ToList();
            foreach (var (transducer, index) in joined)
            {
                if (transducer is null) // New transducer not found in existing list; create a transducer and assign a data source
                {
                    // Each new transducer is named D plus its index, the same form as the first
                    // field of incoming lines.
                    var newTransducer = new PingTransducer(index, this, $"D{index}");
                    _transducers.Add(index, newTransducer);
                    DataSource.AddChild(newTransducer.DataSource);
                }
                else if (index == 0) // Existing transducer not found in new list; remove the data source
                {
                    // The range starts at 1, so it never yields index 0; an index of 0 here marks
                    // an existing transducer beyond the new count.
                    DataSource.RemoveChild(transducer.DataSource);
                    _transducers.Remove(transducer.Index);
                }
            }
        }

        #endregion

        #region Data receive

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // Each event holds one line from the transport. It is decoded as ASCII, its
                // trailing CR/LF is dropped, and it is split on both ',' and '*', so a checksum
                // becomes a final field.
                var line = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
                                    
                var split = line.TrimEnd('\r', '\n').Split(',', '*');
                // Lines with fewer than three fields are ignored without any record.
                if (split.Length < 3) return;

                try
                {
                    var transducerId = split[0];
                    // The first field without its first character is the transducer number, so
                    // "D2" gives 2. A non-numeric number, or one with no configured transducer,
                    // drops the line.
                    if (!int.TryParse(transducerId.Substring(1, transducerId.Length - 1), out var id)) return;
                    if (!_transducers.TryGetValue(id, out var transducer)) return;

                    // Only sentences that the transducer accepts are counted and keep the decode
                    // watchdog fed.
                    if (transducer.Decode(e.SysTime, split, e.Data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.PetTheDog();
                    }
                } 
                catch (Exception ex)
                {
                    // Parse or decode errors are recorded with the event's UTC time and the device
                    // name instead of propagating to the caller.
                    DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), Name + " - " + ex.Message);
                }
            } 
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), Name + " - " + ex.Message);
            }
        }
        
        #endregion

        #region UI

        public override ResourceDictionary Resources { get; }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }


        public void ConfigureDeviceSettings()
        {
            // The dialog edits its own Config and passes it to the device through UpdateConfig
            // only when Ok is pressed.
            var viewModel = new ConfigureViewModel(this);
            var props = new System.Collections.Generic.Dictionary<string, object>
            {
                { "Title", "Configure Simard Ping (ASCII)"},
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
