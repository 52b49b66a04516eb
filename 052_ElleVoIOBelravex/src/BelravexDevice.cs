/*
 * Connects a serial channel to a format-specific decoder and publishes what it decodes. The
 * IoStrategy gets CreateTransport as a callback, so each transport it builds comes from whichever
 * decoder is active at that moment. ConfigFromXElement, Load (through ApplyConfig) and
 * UpdateConfig all lead to CreateDecodeStrategy, which swaps the decoder and its child data source
 * only when the format changes. Received data goes to the decoder's Decode, and decode errors are
 * recorded in DecodeStatus instead of being thrown. On unload the decoder is detached and
 * disposed.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Belravex.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Belravex
{
    internal class BelravexDevice : Device
    {
        public BelravexDevice(Guid id) : base(id)
        {
            Name = "Belravex";
            Config = new BelravexConfig();

            // RawFileFormat is read here, before any decoder exists, so it gives None; ApplyConfig
            // later sets the real recording format.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
                () => new SerialIOChannel(), CreateTransport, RawFileFormat);
        }

        internal BelravexConfig Config { get; set; }

        internal DecodeStrategy DecodeStrategy { get; set; }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(Config.ToXElement("Config"));
            // The active decoder writes its own settings under DecodeConfig.
            config.Add(DecodeStrategy.ToXElement("DecodeConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null) return;

            Config.FromXElement(element.Element("Config"));
            // The decoder for the stored format must exist before its DecodeConfig can be read
            // into it. If the format matches the active decoder, that decoder and its state are
            // kept.
            CreateDecodeStrategy(Config.MessageDataType);
            DecodeStrategy.FromXElement(element.Element("DecodeConfig"));
        }

        public override void Load()
        {
            // ApplyConfig creates the decoder when ConfigFromXElement has not, and rebuilds the
            // transport around it before the base load runs.
            ApplyConfig();
            DecodeStrategy?.Load();
            base.Load();
        }

        public override void OnLoaded()
        {
            DecodeStrategy?.OnLoaded();

            SetPeriodicInterval(TimeSpan.FromSeconds(1d));

            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            // The decoder's data source is removed from the device tree before the decoder is
            // disposed, so the tree holds no disposed child.
            base.OnUnloaded();

            if (DecodeStrategy != null) DataSource.RemoveChild(DecodeStrategy.DataSource);
            DecodeStrategy?.Dispose();
            DecodeStrategy = null;
        }

        protected StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            // With no decoder yet, messages are framed as newline-terminated ASCII.
            return DecodeStrategy?.CreateTransport(ioChannel.StreamResource)
                ?? new AsciiDataTransport(ioChannel.StreamResource, '\n');
        }

        RawFileFormat RawFileFormat => DecodeStrategy?.RawFileFormat ?? RawFileFormat.None;

        public void UpdateConfig(BelravexConfig config)
        {
            if (config == null) return;

            // An equal config causes no decoder rebuild and no configuration-changed notification.
            if (Config.Equals(config)) return;

            // A copy is stored so that later edits to the caller's instance don't reach the
            // device.
            Config = new BelravexConfig(config);
            ApplyConfig();
            NotifyConfigurationChanged();
        }

        private void CreateDecodeStrategy(MessageDataType messageDataType)
        {
            // The same format keeps the current decoder. For example, applying CDE while CDE is
            // active changes nothing and keeps its settings.
            if (DecodeStrategy?.MessageDataType == messageDataType) return;

            // The old decoder's data source leaves the tree before the new one is added, so only
            // one decoder's outputs appear.
            if (DecodeStrategy != null)
            {
                DataSource.RemoveChild(DecodeStrategy.DataSource);
                DecodeStrategy.Dispose();
            }

            switch (messageDataType)
            {
                case MessageDataType.CDE:
                    DecodeStrategy = new Cde.Models.CdeDecodeStrategy(this);
                    DataSource.AddChild(DecodeStrategy.DataSource);
                    break;

                case MessageDataType.LCE:
                    DecodeStrategy = new Lce.Models.LceDecodeStrategy(this);
                    DataSource.AddChild(DecodeStrategy.DataSource);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ApplyConfig()
        {
            // This is the same guard as in CreateDecodeStrategy, but here it also skips rebuilding
            // the transport and the recording setup.
            if (DecodeStrategy?.MessageDataType == Config.MessageDataType) return;

            CreateDecodeStrategy(Config.MessageDataType);
            // The transport is rebuilt so that CreateTransport frames data the new decoder's way.
            // Raw recording then switches to the new decoder's format and keeps its current
            // enabled state.
            IoStrategy.RecreateDataTransport();
            IoStrategy.SetRawRecordingStrategy(DecodeStrategy.RawFileFormat,
                IoStrategy.IsRecordingEnabled, false);
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            // The sentence count and PetTheDog update only when Decode returns normally. A
            // throwing message is recorded with its system time converted to UTC.
            try
            {
                // Decode current sentence
                DecodeStrategy?.Decode(e.SysTime, e.Data, e.Offset, e.Count);

                // Update decode status
                DecodeStatus.Sentences += 1;

                // Set last message time
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message, null);
            }
        }

        public override ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
