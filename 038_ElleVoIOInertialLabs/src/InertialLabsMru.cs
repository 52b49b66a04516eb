/*
 * Device for an MRU that hands framing, decoding and raw recording to a DecodeStrategy chosen by
 * the configured message type. The constructor builds a default config and strategy before it
 * creates the IoStrategy, whose transport factory and raw format depend on that strategy. A change
 * of message type, from UpdateConfig or from loaded XML, goes through ApplyConfig. ApplyConfig
 * replaces the strategy, then the transport, then the recording format, in that order. Received
 * frames reach HandleReceivedDeviceData and are passed to the strategy's Decode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework.Results;
using ElleVo.IO.InertialLabs.MruOpvt;
using ElleVo.IO.InertialLabs.MruOpvt.ViewModels;
using ElleVo.IO.InertialLabs.MruOpvtHssHr;
using ElleVo.IO.InertialLabs.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.InertialLabs
{
    internal class InertialLabsMru : Device
    {
        public static IEnumerable<Tuple<MessageDataType, string>> MessageTypeOptions
        {
            get
            {
                yield return Tuple.Create(MessageDataType.OPVT, "OPVT");
                yield return Tuple.Create(MessageDataType.OPVTHSSHR, "OPVTHSSHR");
            }
        }

        public InertialLabsMru(Guid id) : base(id)
        {
            Name = "Inertial Labs MRU";
            Config = new InertialLabsMruConfig();
            CreateDecodeStrategy(Config.MessageDataType);
            // The strategy must exist before this call. RawFileFormat is read once, as a value,
            // for this call, while CreateTransport is passed as a delegate and is only called when
            // a transport is built.
            IoStrategy = new IoStrategy(
                id.CreateGuid("IO"),
                () => Name,
                () => new SerialIOChannel(),
                CreateTransport,
                RawFileFormat);
        }

        internal InertialLabsMruConfig Config { get; set; }

        internal DecodeStrategy DecodeStrategy { get; set; }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(Config.ToXElement("MruConfig"));
            config.Add(DecodeStrategy.ToXElement("DecodeConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element is null) return;

            // Config is loaded before the decode settings so that ApplyConfig can first switch to
            // the matching strategy; the DecodeConfig element then goes into the new strategy, not
            // the one being replaced.
            Config.FromXElement(element.Element("MruConfig"));
            ApplyConfig(Config);
            DecodeStrategy.FromXElement(element.Element("DecodeConfig"));
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Once the strategy is null, CreateTransport falls back to an ASCII transport and
            // RawFileFormat falls back to Binary.
            DecodeStrategy?.Dispose();
            DecodeStrategy = null;
        }

        protected StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            return DecodeStrategy?.CreateTransport(ioChannel.StreamResource) ?? new AsciiDataTransport(ioChannel.StreamResource);
        }

        private RawFileFormat RawFileFormat => DecodeStrategy?.RawFileFormat ?? RawFileFormat.Binary;

        public void UpdateConfig(InertialLabsMruConfig config)
        {
            if (config is null) return;
            if (Config.Equals(config))
            {
                // no change in configuration, no need to update
                return;
            }

            ApplyConfig(config);
            // A copy is stored, so later edits to the caller's object, such as a dialog's working
            // config, do not change the device.
            Config = new InertialLabsMruConfig(config);
        }

        private void CreateDecodeStrategy(MessageDataType messageDataType)
        {
            // If the type is the same, the existing strategy and its settings are kept. Otherwise
            // the old strategy's data source is detached and the strategy is disposed before the
            // replacement is created.
            if (DecodeStrategy?.MessageDataType == messageDataType) return;
            if (DecodeStrategy != null)
            {
                DataSource.RemoveChild(DecodeStrategy.DataSource);
                DecodeStrategy.Dispose();
            }

            switch (messageDataType)
            {
                case MessageDataType.OPVT:
                    DecodeStrategy = new MruOpvtDecodeStrategy(this);
                    DataSource.AddChild(DecodeStrategy.DataSource);
                    break;
                case MessageDataType.OPVTHSSHR:
                    DecodeStrategy = new MruOpvtHssHrDecodeStrategy(this);
                    DataSource.AddChild(DecodeStrategy.DataSource);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        void ApplyConfig(InertialLabsMruConfig config)
        {
            if (DecodeStrategy?.MessageDataType != config.MessageDataType)
            {
                CreateDecodeStrategy(config.MessageDataType);
                // The transport is rebuilt after the strategy so that CreateTransport picks up the
                // new strategy's transport. The recording format then follows the new strategy and
                // keeps the current recording-enabled state.
                IoStrategy.RecreateDataTransport();
                IoStrategy.SetRawRecordingStrategy(DecodeStrategy.RawFileFormat, IoStrategy.IsRecordingEnabled, false);
            }
        }
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // The bool from Decode is not checked: every frame that does not throw counts as a
                // sentence and calls PetTheDog. An exception is logged with the frame's system
                // time converted to UTC.
                DecodeStrategy?.Decode(e.SysTime, e.Data, e.Offset, e.Count);
                DecodeStatus.Sentences++;
                DecodeStatus.PetTheDog();
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), ex.Message);
            }

        }

        public override ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
