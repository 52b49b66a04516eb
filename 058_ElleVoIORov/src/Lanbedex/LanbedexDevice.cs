/*
 * Connects a serial-port device to a decode strategy that is chosen by the configured message data
 * type, and passes incoming bytes to that strategy. The IO strategy is set up with delegates, so
 * the transport it builds depends on whichever strategy exists at that moment. Without a strategy,
 * it falls back to newline-delimited ASCII. Loading from XML first builds the matching strategy
 * and then restores the strategy's own settings. A one-second periodic tick sends any queued
 * output messages back through the IO strategy.
 */
using System;
using System.IO.Ports;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Rov.Lanbedex.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Rov.Lanbedex
{
    internal class LanbedexDevice : Device
    {
        #region Constructor(s)

        public LanbedexDevice(Guid id) : base(id)
        {
            Name = "LANBEDEX";
            Config = new LanbedexConfig();
            // CreateTransport is passed as a method group, so it reads DecodeStrategy each time
            // IoStrategy calls it, not once here where the strategy is still null.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                                        () => Name,
                                        () => new SerialIOChannel(),
                                        CreateTransport,
                                        RawFileFormat);
        }

        #endregion // Constructor(s)

        #region Properties

        internal LanbedexConfig Config { get; set; }

        internal DecodeStrategy DecodeStrategy { get; set; }

        #endregion // Properties

        #region Methods

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(Config.ToXElement("Config"));
            // With no strategy the null-conditional yields null, which XElement.Add ignores, so no
            // DecodeConfig child is written.
            config.Add(DecodeStrategy?.ToXElement("DecodeConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            Config.FromXElement(element.Element("Config"));
            // The strategy must exist before the next line reads its settings;
            // CreateDecodeStrategy throws for any message type other than LextV1.
            CreateDecodeStrategy(Config.MessageDataType);
            DecodeStrategy.FromXElement(element.Element("DecodeConfig"));
        }

        public override void Load()
        {
            // ApplyConfig runs first so the strategy and transport match Config before the
            // strategy and the base device load.
            ApplyConfig();
            DecodeStrategy?.Load();
            base.Load();
        }

        public override void OnLoaded()
        {
            DecodeStrategy?.OnLoaded();
            SetPeriodicInterval(TimeSpan.FromSeconds(1));
            base.OnLoaded();
        }

        public override void OnUnloaded()
        {
            // After this DecodeStrategy is null, so a lifted null comparison in ApplyConfig fails
            // and the next Load builds a fresh strategy.
            base.OnUnloaded();
            DecodeStrategy?.Dispose();
            DecodeStrategy = null;
        }

        protected StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            return DecodeStrategy?.CreateTransport(ioChannel.StreamResource) ??
                   new AsciiDataTransport(ioChannel.StreamResource, '\n');
        }

        private RawFileFormat RawFileFormat => DecodeStrategy?.RawFileFormat ?? RawFileFormat.NavParseRaw;

        public void UpdateConfig(LanbedexConfig config)
        {
            if (config == null)
            {
                return;
            }
            // An equal config returns early, so no strategy swap and no change notification
            // happen.
            if (Config.Equals(config))
            {
                return;
            }
            Config = new LanbedexConfig(config);
            ApplyConfig();
            NotifyConfigurationChanged();
        }

        private void CreateDecodeStrategy(MessageDataType messageDataType)
        {
            // The same type keeps the existing strategy; otherwise the old data source is detached
            // before disposal and the new one attached, keeping the device's data source children
            // in step.
            if (DecodeStrategy?.MessageDataType == messageDataType)
            {
                return;
            }

            if (DecodeStrategy != null)
            {
                DataSource.RemoveChild(DecodeStrategy.DataSource);
                DecodeStrategy.Dispose();
            }

            if (messageDataType == MessageDataType.LextV1)
            {
                DecodeStrategy = new Lext1.Models.Lext1DecodeStrategy(this);
                DataSource.AddChild(DecodeStrategy.DataSource);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        private void ApplyConfig()
        {
            // Returning early also skips rebuilding the transport; the transport is recreated only
            // after the new strategy exists so CreateTransport picks it up, and recording keeps
            // its current enabled flag.
            if (DecodeStrategy?.MessageDataType == Config.MessageDataType)
            {
                return;
            }

            CreateDecodeStrategy(Config.MessageDataType);
            IoStrategy.RecreateDataTransport();
            IoStrategy.SetRawRecordingStrategy(DecodeStrategy.RawFileFormat, IoStrategy.IsRecordingEnabled, false);
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                DecodeStrategy?.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                // Sentences counts each received chunk, even with no strategy; PetTheDog runs only
                // if Decode did not throw.
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                // A failure is recorded with the chunk's system time converted to UTC.
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message);
            }
        }

        protected override void OnPeriodic()
        {
            if (DecodeStrategy == null)
            {
                return;
            }
            try
            {
                // Messages are written in the order the strategy yields them; an exception stops
                // the remaining writes for this tick without reporting.
                foreach (byte[] bytes in DecodeStrategy.GetOutputMessages())
                {
                    IoStrategy.WriteData(bytes, 0, bytes.Length);
                }
            }
            catch { }
        }

        #endregion // Methods

        #region Implementation of DataModelX

        public override System.Windows.ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel() => new MainViewModel(this);

        #endregion // Implementation of DataModelX
    }
}
