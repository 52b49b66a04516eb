/*
 * Reads ASCII text from a serial channel, splits it into lines at the chosen line ending and
 * passes each line to every user-defined telegram layout that accepts it. Received data runs
 * HandleReceivedDeviceData, then Decode, then PrepareLine, which strips the ending and optionally
 * checks an NMEA checksum, and then each layout's Accepts and Decode. Changing the line ending
 * makes IoStrategy rebuild the transport, whose CreateTransport callback reads the current
 * settings. While a layout is in the list, its DataSource is a child of the device's DataSource,
 * and DataSourceUpdated fires after the list changes. ConfigToXElement and ConfigFromXElement
 * round-trip the settings and layouts as XML.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.ConfigurableInput.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableInput
{
    /// <summary>
    /// Text input device whose messages are framed by a chosen line ending and decoded by one or
    /// more user-defined telegram layouts (CustomTelegramStrategy).
    /// </summary>
    public class ConfigurableInput : Device
    {
        /// <summary>
        /// Order here is both decode order and save order; AddCustomTelegramStrategy refuses
        /// duplicates, so each layout appears at most once.
        /// </summary>
        private readonly List<CustomTelegramStrategy> customTelegramStrategies = new List<CustomTelegramStrategy>();
        /// <summary>
        /// LF until a configuration or the property sets another option.
        /// </summary>
        private LineEndingOption lineEnding = LineEndingOption.LF;
        /// <summary>
        /// Passed to GetLineEndingBytes together with the option; its setter rebuilds the transport
        /// only while the option is Custom.
        /// </summary>
        private string customLineEnd;

        public ConfigurableInput(Guid id) : base(id)
        {
            Name = "Configurable Input";
            // The name is read through a lambda, so a later rename is seen; the channel is serial
            // and framing comes from CreateTransport.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                CreateTransport,
                RawFileFormat.RawAscii);
        }

        /// <summary>
        /// IoStrategy calls this each time it builds or rebuilds the transport, so the framing
        /// bytes always reflect the settings at that moment.
        /// </summary>
        private StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            return new AsciiDataTransport(ioChannel.StreamResource, null, LineEnding.GetLineEndingBytes(CustomLineEnd));
        }

        /// <summary>
        /// Exposed read-only so that changes go through Add and Remove, which keep the DataSource
        /// children and the event in step.
        /// </summary>
        public IEnumerable<CustomTelegramStrategy> CustomTelegramStrategies => customTelegramStrategies;

        /// <summary>
        /// A change of line ending rebuilds the transport so that framing uses it at once.
        /// </summary>
        public LineEndingOption LineEnding
        {
            get { return lineEnding; }
            set
            {
                // Setting the same value does nothing, so repeated assignments such as those from
                // ConfigFromXElement do not rebuild needlessly.
                if (lineEnding != value)
                {
                    lineEnding = value;
                    // The field is stored first because the rebuilt transport reads LineEnding
                    // through CreateTransport.
                    IoStrategy.RecreateDataTransport();
                }
            }
        }

        public string CustomLineEnd
        {
            get { return customLineEnd; }
            set
            {
                if (customLineEnd != value)
                {
                    customLineEnd = value;
                    // For any other option the custom text is stored but the live framing is left
                    // alone.
                    if (lineEnding == LineEndingOption.Custom)
                    {
                        IoStrategy.RecreateDataTransport();
                    }
                }
            }
        }

        /// <summary>
        /// When set, a line carrying an NMEA checksum (*hh) is dropped if the checksum is wrong,
        /// and the checksum is taken off before the fields are parsed.
        /// </summary>
        public bool UseNmeaChecksum { get; set; }

        /// <summary>
        /// Raised after a layout is added or removed, and once after a configuration load.
        /// </summary>
        public event EventHandler DataSourceUpdated;

        private void NotifyDataSourceUpdated()
        {
            DataSourceUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void AddCustomTelegramStrategy(CustomTelegramStrategy strategy)
        {
            // A null or already present layout is ignored, with no event raised.
            if (strategy == null || customTelegramStrategies.Contains(strategy))
            {
                return;
            }

            customTelegramStrategies.Add(strategy);
            // Attaches the layout's data source so its outputs appear under this device.
            DataSource.AddChild(strategy.DataSource);
            NotifyDataSourceUpdated();
        }

        public void RemoveCustomTelegramStrategy(CustomTelegramStrategy strategy)
        {
            // Remove returns false for a layout not in the list, and then nothing else happens.
            if (strategy == null || !customTelegramStrategies.Remove(strategy))
            {
                return;
            }

            DataSource.RemoveChild(strategy.DataSource);
            // Disposed after detaching, so the removed layout must not be reused.
            strategy.Dispose();
            NotifyDataSourceUpdated();
        }

        /// <summary>
        /// The text of one framed message without its line ending, or null when the NMEA checksum
        /// is in use and does not match.
        /// </summary>
        public string PrepareLine(byte[] data, int offset, int count)
        {
            // Encoding.ASCII turns any byte above 127 into '?'.
            var line = Encoding.ASCII.GetString(data, offset, count);

            var ending = Encoding.ASCII.GetString(LineEnding.GetLineEndingBytes(CustomLineEnd));
            // Ordinal match, removed once; for example "ABC\r\n" with a CRLF ending becomes "ABC".
            if (ending.Length > 0 && line.EndsWith(ending, StringComparison.Ordinal))
            {
                line = line.Substring(0, line.Length - ending.Length);
            }
            // Removes CR or LF left behind by a different ending; for example "ABC\r" left by an
            // LF ending becomes "ABC".
            line = line.TrimEnd('\r', '\n');

            // Lines without a checksum pass through unchanged even while checksum checking is on.
            if (UseNmeaChecksum && NmeaSentence.HasChecksum(line))
            {
                if (!NmeaSentence.IsChecksumValid(line))
                {
                    return null;
                }

                // Cuts at the last '*', so "$XX,1,2*hh" becomes "$XX,1,2".
                line = line.Substring(0, line.LastIndexOf('*'));
            }

            return line;
        }

        /// <summary>
        /// Hands the line to every telegram layout that accepts it.
        /// </summary>
        public bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            var line = PrepareLine(data, offset, count);
            // A failed checksum (null) or an empty line decodes nothing.
            if (string.IsNullOrEmpty(line))
            {
                return false;
            }

            var decoded = false;
            // Loops over a copy, so the list may change during decoding without breaking this
            // loop.
            foreach (var strategy in customTelegramStrategies.ToList())
            {
                // Does not stop at the first success: every accepting layout gets the line, and
                // one success is enough for true.
                if (strategy.Accepts(line) && strategy.Decode(systemTime, line))
                {
                    decoded = true;
                }
            }
            return decoded;
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                if (Decode(e.SysTime, e.Data, e.Offset, e.Count))
                {
                    // Counts one sentence per line, however many layouts decoded it.
                    DecodeStatus.Sentences++;
                    // Only reached when at least one layout decoded the line.
                    DecodeStatus.PetTheDog();
                }
            }
            catch (Exception exception)
            {
                // The error is recorded with the UTC time of the data and the device name, and not
                // rethrown, so reception goes on with the next line.
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), Name + " - " + exception.Message);
            }
        }

        public override XElement ConfigToXElement(XElement element)
        {
            // The enum is written by name, the form Enum.TryParse reads back.
            element.Add(new XElement("LineEnding", LineEnding));
            // Left out when null; on load an absent element reads back as null.
            if (CustomLineEnd != null)
            {
                element.Add(new XElement("CustomLineEnd", CustomLineEnd));
            }
            element.Add(new XElement("UseNmeaChecksum", UseNmeaChecksum));
            // Written in list order, and recreated in the same order on load.
            foreach (var strategy in customTelegramStrategies)
            {
                element.Add(strategy.ToXElement("CustomTelegramStrategy"));
            }
            return element;
        }

        /// <summary>
        /// Replaces the telegram layouts with those in the element; absent settings keep their
        /// defaults.
        /// </summary>
        public override void ConfigFromXElement(XElement element)
        {
            var lineEndingElement = element.Element("LineEnding");
            // A missing or unparseable value keeps the current option.
            if (lineEndingElement != null && Enum.TryParse(lineEndingElement.Value, out LineEndingOption option))
            {
                LineEnding = option;
            }
            // An absent element sets null, replacing any earlier custom ending.
            CustomLineEnd = (string)element.Element("CustomLineEnd");
            // An absent element means false.
            UseNmeaChecksum = (bool?)element.Element("UseNmeaChecksum") ?? false;

            // Old layouts are detached and disposed before the new ones are built, with no event
            // per removal.
            foreach (var strategy in customTelegramStrategies.ToList())
            {
                DataSource.RemoveChild(strategy.DataSource);
                strategy.Dispose();
            }
            customTelegramStrategies.Clear();

            foreach (var strategyElement in element.Elements("CustomTelegramStrategy"))
            {
                // Unnamed layouts are numbered by position: a third element without a Name, after
                // two added, becomes "Telegram 3".
                var name = (string)strategyElement.Attribute("Name") ?? "Telegram " + (customTelegramStrategies.Count + 1);
                var strategy = new CustomTelegramStrategy(this, name, typeof(CustomTelegram));
                strategy.FromXElement(strategyElement);
                customTelegramStrategies.Add(strategy);
                DataSource.AddChild(strategy.DataSource);
            }

            // Rebuilt unconditionally, because the setters' guards may have skipped the rebuild
            // when values were unchanged.
            IoStrategy.RecreateDataTransport();
            NotifyDataSourceUpdated();
        }

        public override ResourceDictionary Resources => null;

        /// <summary>
        /// Each call creates a new view model bound to this device.
        /// </summary>
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
