/*
 * Registers a serial device that reads newline-terminated ASCII lines, rejects bad bytes, foreign
 * sentences and failed checksums, and passes each remaining line to a decode strategy chosen by
 * the configured version. The device owns that strategy: a version switch detaches and disposes
 * the old one, unloading clears it, and Load and OnLoaded rebuild it through ApplyConfig.
 * Successful decodes update counters and the watchdog.
 */
using System;
using System.Windows;
using System.ComponentModel.Composition;

using ElleVo.IODevice; 

namespace ElleVo.IO.PipelayInput
{
    /// <summary>
    /// MEF exports the factory so the host can find it as an IDeviceFactory and create devices by
    /// id.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(PipelayInput), "Pipelay Input")]
    public class PipelayInputFactory : IDeviceFactory
    { 
        public Device CreateDevice(Guid id)
        {
            return new PipelayInput(id);
        }
    }

    public class PipelayInput : Device
    {
        private const string PipelayInputName = "PipelayInput";

        private Models.PipelayInputDecodeStrategy pipelayInputDecodeStrategy;

        private static ResourceDictionary resources;

        public PipelayInput(Guid id) : base(id)
        {
            Name = PipelayInputName;
            // Incoming bytes from a serial channel are split into messages at '\n'; the name is
            // passed as a delegate so the current Name is used.
            IoStrategy = new IoStrategy(Common.Helpers.GuidUtility.Create(id, "IO"), () => Name, ()=> new IODevice.IO.SerialIOChannel(), (io) => new IODevice.IO.AsciiDataTransport(io.StreamResource, '\n'), Common.Interfaces.RawFileFormat.NMEA);

            Config = new PipelayInputConfig();
            // A strategy exists from construction, built for the version held by a new config, so
            // data can be decoded before any saved config is loaded.
            PipelayInputDecodeStrategy = Create(Config.Version);
        }

        private Models.PipelayInputDecodeStrategy Create(PipelayInputConfigVersion version)
        {
            switch (version)
            {
                case PipelayInputConfigVersion.Version1_1:
                    return new Models.PipelayInputVersion1DecodeStrategy(this, PipelayInputName);
                case PipelayInputConfigVersion.Version1_2:
                    return new Models.PipelayInputVersion1_2DecodeStrategy(this, PipelayInputName);
                default:
                    throw new ArgumentOutOfRangeException(nameof(version), version, null);
            }
        }

        public PipelayInputConfig Config { get; private set; }

        private Models.PipelayInputDecodeStrategy PipelayInputDecodeStrategy 
        {
            get => pipelayInputDecodeStrategy;
            set
            {
                // The setter keeps the device tree and the event subscription in step with the
                // field: the old strategy is detached, unsubscribed and disposed before the new
                // one is attached, and setting the same instance does nothing.
                if (pipelayInputDecodeStrategy != value)
                {
                    if (pipelayInputDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(pipelayInputDecodeStrategy.DataSource);
                        pipelayInputDecodeStrategy.ConfigChanged -= OnStrategyConfigChanged;
                        pipelayInputDecodeStrategy.Dispose();
                    }

                    pipelayInputDecodeStrategy = value;

                    if (pipelayInputDecodeStrategy != null)
                    {
                        DataSource.AddChild(pipelayInputDecodeStrategy.DataSource);
                        pipelayInputDecodeStrategy.ConfigChanged += OnStrategyConfigChanged;
                    }
                } 
            }
        }

        private void OnStrategyConfigChanged(object sender, EventArgs e)
        {
            NotifyConfigurationChanged();
        }
        public override System.Xml.Linq.XElement ConfigToXElement(System.Xml.Linq.XElement config)
        {
            // Builds a fresh element named "Config" from the current settings.
            return Config.ToXElement("Config");
        }

        public override void ConfigFromXElement(System.Xml.Linq.XElement config)
        {
            if (config == null)
                return; 

            Config.FromXElement(config);
        }

        public void UpdateConfig(PipelayInputConfig config)
        {
            // The passed object replaces the current one, then the strategy is rebuilt or updated
            // and listeners are told.
            Config = config;
            ApplyConfig();
            NotifyConfigurationChanged();
        }

        private void ApplyConfig()
        {
            // A new strategy is made only when there is none or the version changed; otherwise the
            // existing one takes the new settings and its data source stays in the tree.
            if (PipelayInputDecodeStrategy == null || PipelayInputDecodeStrategy.Version != Config.Version)
            {
                PipelayInputDecodeStrategy = Create(Config.Version);
            }

            PipelayInputDecodeStrategy.UpdateConfig(Config);
        }

        public override void Load()
        {
            base.Load();
            ApplyConfig();
        }

        public override void OnLoaded()
        {
            ApplyConfig();
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
 
            // The strategy is removed and disposed and the field is cleared;
            // OnLoaded calls ApplyConfig, which creates a new one.
            PipelayInputDecodeStrategy = null;
        }

        protected override void HandleReceivedDeviceData(IODevice.IO.RawDataReceivedEventArgs e)
        {
            var message = System.Text.Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);

            message = message.TrimEnd('\r', '\n');

            if (!NavViewCore.Observations.NmeaSentence.CheckForInvalidBytes(message))
            {
                DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), Name + " - Invalid bytes detected in message", e.ToString());
                return;
            }

            // The active strategy judges whether the line is one of its messages; each rejection
            // is logged with the message time and the raw event text.
            if (!pipelayInputDecodeStrategy.ThisIsMe(message))
            {
                DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), Name + " - Non-Pipelay type message detected", e.ToString());
                return; 
            }
            
            // A line without a checksum passes; only a checksum that is present and does not match
            // rejects it.
            if (NavViewCore.Observations.NmeaSentence.HasChecksum(message) && !NavViewCore.Observations.NmeaSentence.IsChecksumValid(message))
            {
                DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), Name + " - Checksum for Pipelay message failed", e.ToString());
                return;
            }
            Decode(e.SysTime, e.Data, message);
        }

        private void Decode(TimeSpan systemTime, byte[] data, string message)
        {
            try
            {
                // Only a true result counts a sentence, records its time and feeds the watchdog;
                // false leaves the status untouched.
                var success = PipelayInputDecodeStrategy.Decode(systemTime, data, message);

                if (success)
                {
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = systemTime;
                    DecodeStatus.PetTheDog();
                }
            }
            catch (Exception exception)
            {
                // Decode exceptions are logged with the device name and swallowed, so one bad line
                // does not stop later ones.
                DecodeStatus.UpdateExceptions(Name + " - " + exception.Message);

            }
        }

        public override ResourceDictionary Resources => resources;

        public override IODevice.ViewModels.DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }
    }
}
