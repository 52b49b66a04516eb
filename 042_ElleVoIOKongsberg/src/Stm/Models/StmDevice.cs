/*
 * Reads newline-delimited ASCII from a serial channel, checks each line as an NMEA sentence and
 * hands the split fields to its single StmDecodeStrategy. That strategy's data source is attached
 * under the device's own at construction and detached on unload. Lines failing the NMEA start,
 * byte or checksum checks are logged to DecodeStatus with their reason, and decode exceptions are
 * logged as exceptions. Configuration stores only the expected update interval.
 */
using System;
using System.Windows;
using System.Xml.Linq;

using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Kongsberg.Stm.ViewModels;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.Kongsberg.Stm.Models
{
    internal class StmDevice : Device
    {
        public StmDevice(Guid id) : base(id)
        {
            Name = "MS1000 STM";

            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                (IOChannel io) => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.Passthrough);

            // Default of five seconds; a saved value replaces it in ConfigFromXElement.
            ExpectedUpdateInterval = TimeSpan.FromSeconds(5);

            StmDecodeStrategy = new StmDecodeStrategy(this);

            DataSource.AddChild(StmDecodeStrategy.DataSource);
        }


        #region Configuration

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));

            // The element is written only when an interval is set, and on load its absence keeps
            // the current value.
            if (ExpectedUpdateInterval.HasValue)
            {
                config.Add(new XElement("ExpectedUpdateInterval", ExpectedUpdateInterval));
            }

            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            if (config == null) return;

           ExpectedUpdateInterval = (TimeSpan?)config.Element("ExpectedUpdateInterval") ?? ExpectedUpdateInterval;
        }

        #endregion

        #region Resources

        public override ResourceDictionary? Resources => null;

        #endregion

        public StmDecodeStrategy StmDecodeStrategy { get; }


        #region UI

        public override DeviceViewModel CreateViewModel() => new MainViewModel(this);

        #endregion // UI

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // The whole buffer is decoded as ASCII, while the raw bytes are what gets passed
                // to Decode later.
                string data = System.Text.Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);

                // For some reason there are situations where the "$" gets followed by a "," (rather than a sonar number).
                // In that case, lets remove the "," and fix the string..
                if (data.StartsWith("$,"))
                {
                    // Replace removes every "$," in the line, not just the leading one.
                    data = data.Replace("$,", "$");
                }

                // A null or empty result means no NMEA start was found, so the line is logged as
                // an error and dropped.
                data = NavViewCore.Observations.NmeaSentence.StartOfNmeaMessage(data);
                if (string.IsNullOrEmpty(data))
                {
                    DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), $"{Name} - Non-NMEA type message detected", e.ToString());
                    return;
                }

                // Trim off any CR and/or LF..
                data = data.TrimEnd('\r', '\n');
                if (!NavViewCore.Observations.NmeaSentence.CheckForInvalidBytes(data))
                {
                    DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), $"{Name} - Invalid bytes detected in message", e.ToString());
                    return;
                }

                //Check the checksum before proceeding
                if (!NavViewCore.Observations.NmeaSentence.IsChecksumValid(data))
                {
                    DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), $"{Name} - Checksum for NMEA message failed", e.ToString());
                    return;
                }

                // Splitting on '*' as well as ',' makes the checksum text after '*' the last
                // element.
                char[] token = { ',', '*' };
                string[] split = data.Split(token);
                // A first field shorter than four characters, such as "$ST", is dropped without an
                // error entry.
                if (split.Length == 0 || split[0].Length < 4)
                {
                    return;
                }

                try
                {
                    // Sentences are counted and the watchdog is reset only when Decode returns
                    // true.
                    if (StmDecodeStrategy.Decode(e.SysTime, split, e.Data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception ex)
                {
                    // Parse and range errors thrown by StmMessage land here and are logged with
                    // the device name.
                    DecodeStatus.UpdateExceptions(Common.Time.TimeController.UtcFromSystem(e.SysTime), $"{DeviceName()} - {ex.Message}", null);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnUnloaded()
        {
            // Detaches the strategy's source before base unloading, reversing the AddChild in the
            // constructor.
            DataSource.RemoveChild(StmDecodeStrategy.DataSource);
            base.OnUnloaded();
        }

        private string DeviceName()
        {
            return Name;
        }
    }
}
