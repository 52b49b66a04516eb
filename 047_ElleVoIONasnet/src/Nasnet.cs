/*
 * Reads newline-delimited ASCII sentences from a serial channel, checks each one and passes those
 * that pass to NasnetDecodeStrategy, counting successes and recording errors in DecodeStatus.
 * Incoming data goes from HandleReceivedDeviceData to ValidateAndDecode, which runs Validate and
 * then Decode. The device owns the live NasnetConfig, and ApplyConfig pushes it to the decode
 * strategy and to ExpectedUpdateInterval. ApplyConfig runs from Load, OnLoaded and UpdateConfig.
 * Load attaches the strategy's data source and forwards its ConfigChanged events, and OnUnloaded
 * detaches and disposes it, so Load has to come before OnUnloaded.
 */
using System;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Nasnet.Models;
using ElleVo.IO.Nasnet.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using System.Windows;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Nasnet
{
    public class Nasnet : Device
    {
        private const string DeviceName = "Nasnet";

        public Nasnet(Guid id) : base(id)
        {
            Name = DeviceName;

            // The channel id is derived from the device id and the text "IO". The transport splits
            // the serial stream into messages at each '\n'.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
                () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.RawAscii);

            Config = new NasnetConfig();
            // The strategy receives the Config instance that exists at construction; a Config
            // replaced later reaches it only through ApplyConfig.
            DecodeStrategy = new NasnetDecodeStrategy(this, Name, Config);
        }

        public NasnetConfig Config { get; private set; }

        public NasnetDecodeStrategy DecodeStrategy { get; }

        public override XElement ConfigToXElement(XElement config)
        {
            return Config.ToXElement("Config");
        }

        public override void ConfigFromXElement(XElement config)
        {
            // A null element leaves the current Config untouched.
            if (config == null) return;

            // This changes Config in place and does not call ApplyConfig, which is why OnLoaded
            // applies the config again.
            Config.FromXElement(config);
        }

        public void UpdateConfig(NasnetConfig config)
        {
            // The passed object itself becomes the live config, with no copy made;
            // ConfigureViewModel passes its edited copy here.
            Config = config;
            // The config is applied before listeners are notified, so they observe the updated
            // decode strategy and interval.
            ApplyConfig();
            NotifyConfigurationChanged();
        }

        private void ApplyConfig()
        {
            DecodeStrategy.UpdateConfig(Config);
            ExpectedUpdateInterval = Config.ExpectedUpdateInterval;
        }

        #region Overrides
        
        public override void Load()
        {
            base.Load();
            DataSource.AddChild(DecodeStrategy.DataSource);

            // A configuration change raised by the strategy is reported as a configuration change
            // of the whole device.
            DecodeStrategy.ConfigChanged += (o, e) => NotifyConfigurationChanged();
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
            // The data source is detached before the strategy is disposed.
            DataSource.RemoveChild(DecodeStrategy.DataSource);
            DecodeStrategy.Dispose();
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            // The whole buffer is converted; Encoding.ASCII turns bytes above 127 into '?'.
            var sentence = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
            ValidateAndDecode(e.SysTime, e.Data, sentence);
        }

        public bool ValidateAndDecode(TimeSpan systemTime, byte[] data, string rawMessage)
        {
            // Only trailing CR and LF are removed, so a "\r" left in front of the '\n' delimiter
            // is stripped as well, e.g. "...*4A\r" becomes "...*4A".
            var message = rawMessage.TrimEnd('\r', '\n');
            // The && short-circuits, so Decode runs only on a message that passed validation.
            return Validate(systemTime, data, message) && Decode(systemTime, data, message);
        }

        public bool Validate(TimeSpan systemTime, byte[] data, string message)
        {
            // The checks run in order, and the first one that fails records a timestamped error
            // and stops.
            if (!NmeaSentence.CheckForInvalidBytes(message))
            {
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(systemTime), Name + " - Invalid bytes detected in message", message);
                return false;
            }

            if (!NasnetDecodeStrategy.IsANasnetMessage(message))
            {
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(systemTime), Name + " - Non-Nasnet type message detected", message);
                return false;
            }

            // A message without a checksum passes this step; only a checksum that is present and
            // wrong rejects the message.
            if (NmeaSentence.HasChecksum(message) && !NmeaSentence.IsChecksumValid(message))
            {
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(systemTime), Name + " - Checksum for Nasnet message failed", message);
                return false;
            }

            return true;
        }

        private bool Decode(TimeSpan systemTime, byte[] data, string message)
        {
            try
            {
                // Only a true result counts a sentence. A false result records nothing, and an
                // exception is recorded before false is returned.
                if (DecodeStrategy.Decode(systemTime, data, message))
                {
                    DecodeStatus.Sentences += 1;
                    DecodeStatus.LastDecodeSysTime = systemTime;
                    DecodeStatus.PetTheDog();
                    return true;
                }
            }
            catch (Exception e)
            {
                DecodeStatus.UpdateExceptions(Name + " - " + e.Message);
            }
            return false;
        }

        public override ResourceDictionary Resources { get; }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
        #endregion
    }
}
