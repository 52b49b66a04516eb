/*
 * Defines a serial NMEA device that reads newline-terminated ASCII lines, checks them and passes
 * the split fields to a Nortek decode strategy. The exported factory builds the device from an id.
 * Received data goes from HandleReceivedDeviceData to HandleMessage, which rejects invalid bytes
 * and bad checksums. Decode then strips an optional IEC time tag and hands the fields and the tag
 * time to the strategy. The strategy's data source hangs under the device's data source, and its
 * settings are saved and restored through the device's XML config.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ElleVo.IODevice;
using ElleVo.IO.NortekNmea.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.NortekNmea.DataSentences;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NortekNmea
{


    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(NortekNmea), "Nortek Nmea")]
    public class IxseaOctansFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new NortekNmea(id);
        }
    }

    public class NortekNmea : Device
    {
        #region Properties

        #region NortekNMEA

        private NortekNmeaV1DecodeStrategy nortekNmeaDecodeStrategy;

        /// <summary>
        /// Swapping strategies detaches and disposes the old one before attaching the new one's
        /// data source, so one strategy's sources at most hang under the device; setting null just
        /// detaches.
        /// </summary>
        public NortekNmeaV1DecodeStrategy NortekNmeaDecodeStrategy
        {
            get => nortekNmeaDecodeStrategy;
            set
            {
                if (nortekNmeaDecodeStrategy != value)
                {
                    if (nortekNmeaDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(nortekNmeaDecodeStrategy.DataSource);
                        nortekNmeaDecodeStrategy.Dispose();
                    }

                    nortekNmeaDecodeStrategy = value;

                    if (nortekNmeaDecodeStrategy != null)
                    {
                        DataSource.AddChild(nortekNmeaDecodeStrategy.DataSource);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Constructors

        public NortekNmea(Guid id) : base(id)
        {
            Name = "NORTEK NMEA";

            // The transport frames lines on '\n', and HandleMessage trims the trailing '\r' later.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
                () => new SerialIOChannel(), io => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.Ascii);

            NortekNmeaDecodeStrategy = new NortekNmeaV1DecodeStrategy(this);
        }

        #endregion

        #region Methods

        public override XElement ConfigToXElement(XElement config)
        {
            // This allows us to populate any other specific information if we need to do this later
            config.Add(new XAttribute("Version", "1.0"));
            // Strategy settings are written under a "Strategy" element, which ConfigFromXElement
            // reads back.
            config.Add(NortekNmeaDecodeStrategy.ToXElement("Strategy"));
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            if (config == null) return;
            NortekNmeaDecodeStrategy.FromXElement(config.Element("Strategy"));
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Assigning null goes through the setter, which detaches and disposes the strategy.
            NortekNmeaDecodeStrategy = null;
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            var message = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
            HandleMessage(e.SysTime, e.Data, message);
        }

        public bool HandleMessage(TimeSpan systemTime, byte[] data, string message)
        {
            message = message.TrimEnd('\r', '\n');

            if (!NmeaSentence.CheckForInvalidBytes(message))
            {
                DecodeStatus.UpdateErrors(systemTime.UtcFromSystem(), Name + " - Invalid bytes detected in message", message);
                return false;
            }

            // A message without a checksum is accepted, and only a checksum that is present is
            // verified.
            if (NmeaSentence.HasChecksum(message) && (!NmeaSentence.IsChecksumValid(message)))
            {
                DecodeStatus.UpdateErrors(systemTime.UtcFromSystem(), Name + " - Checksum for Nortek message failed", message);
                return false;
            }

            return Decode(systemTime, data, message);
        }

        private bool Decode(TimeSpan systemTime, byte[] data, string message)
        {
            var origmessage = message;
            // TrimStart removes any run of the characters '\', 'c' and ':' from the start, not
            // only that exact prefix.
            message = message.TrimStart("\\c:".ToCharArray()); // Remove those unwanted characters at the begining for the time sentence
            // A tagged line such as \c:1700000000.25*hh\$HDR,a,b splits into the time, the tag
            // checksum, then the header and fields.
            var split = message.Split(',', '*', '\\'); // Split around the commas and '*'
            DateTime? iecTime = null;
            
            if (origmessage.StartsWith("\\c:"))
            {
                var t = split[0];
                if (NortekNmeaDecodeStrategy.UseIecTime)
                {
                    // The tag time is in seconds with a fraction and is turned into whole
                    // milliseconds, so 1700000000.25 becomes 1700000000250 ms, then marked as UTC.
                    iecTime = DateTime.SpecifyKind(DateTimeOffset.FromUnixTimeMilliseconds((long)(double.Parse(t, CultureInfo.InvariantCulture) * 1000)).DateTime, DateTimeKind.Utc);
                }
                // The tag's time and checksum are dropped even when UseIecTime is off, so the
                // strategy always sees the sentence header first.
                split = split.Skip(2).ToArray(); // Throw away the 2 elements of the time sentence 
            }

            if (NortekNmeaDecodeStrategy != null)
            {
                try
                {
                    // Only a true result counts the sentence and pets the watchdog; an exception
                    // is recorded, and the method then returns false.
                    if (NortekNmeaDecodeStrategy.Decode(systemTime, split, data, iecTime))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    DecodeStatus.UpdateExceptions(Name + " - " + ex.Message);
                }
            }
            else
            {
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
            return false;
        }

        #endregion

        #region Properties

        static ResourceDictionary resources = null;

        public override ResourceDictionary Resources => resources;

        #endregion

        #region Methods

        public override ElleVo.IODevice.ViewModels.DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        #endregion

    }

    public abstract class NortekNmeaDecodeStrategy : DecodeStrategy
    {


        /// <summary>
        /// split starts with the sentence header, and iecTime is null when the line had no tag or
        /// the tag time is not used.
        /// </summary>
        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data, DateTime? iecTime);

        public NortekNmeaDecodeStrategy(ElleVo.Common.Interfaces.IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            // These defaults hold until FromXElement overrides them.
            Latency = TimeSpan.FromDays(0);
            UseSentenceTime = false;
        }

        public override XElement ToXElement(XName name)
        {
            var xml = new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Version", "1.0"));
            xml.Add(new XElement("Latency", Latency));
            xml.Add(new XElement("UseSentenceTime", UseSentenceTime));
            return xml;
        }

        public override void FromXElement(XElement xElement)
        {
            if (xElement == null) return;
            // A missing element keeps the current value through the nullable cast, but a value
            // that is present and malformed throws from the cast.
            Latency = (TimeSpan?)xElement.Element("Latency")?? Latency;
            UseSentenceTime = (bool?)xElement.Element("UseSentenceTime") ?? UseSentenceTime;
        }

        #region Properties

        public TimeSpan Latency { get; internal set; }

        public bool UseSentenceTime { get; internal set; }
        #endregion

        #region Methods

        public override void Dispose()
        {
        }

        #endregion
    }


    static class NortekHelpers
    {
        public static string Header(string[] split)
        {
            return split[0];
        }

        /// <summary>
        /// Strategies use this suffix test so that any first field ending with the given header
        /// matches, whatever comes before it.
        /// </summary>
        public static bool CheckHeader(this string[] split, string header)
        {
            return Header(split).EndsWith(header);
        }
    }

}
