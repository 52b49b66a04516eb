using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Time;
using ElleVo.IO.Forssea.Models;
using ElleVo.IO.Forssea.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;


namespace ElleVo.IO.Forssea
{
    /// <summary>
    /// Registered with MEF as an IDeviceFactory; the metadata pairs the device type with the
    /// display name "Forssea V-LOC".
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(VLocDevice), "Forssea V-LOC")]
    public class ForsseaVLocFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new VLocDevice(id);
        }
    }


    /// <summary>
    /// Receives newline-terminated ASCII sentences over UDP on port 8005 and passes V-LOC sentences
    /// to VlocStrategy for decoding.
    /// </summary>
    internal class VLocDevice : Device
    {
        public VLocDevice(Guid id)
        : base(id)
        {
            Name = "V-LOC";
            // Binds to every local interface on port 8005, so only one device of this type can
            // bind that port at a time.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"),
                () => Name,
                () => new UdpIOChannel(new System.Net.IPEndPoint(System.Net.IPAddress.Any, 8005)),
                (IOChannel io) => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.ZALLADEX_NMEA);
            // Used as the expected interval between updates, separate from the frequency kept in
            // VLocConfig.
            ExpectedUpdateInterval = TimeSpan.FromSeconds(5);

            // Add V-LOC-specific stuff to the existing DataSource
            VlocStrategy = new VlocStrategy(this);
            // The strategy's data source becomes a child here and is removed again in OnUnloaded;
            // keep the two calls paired.
            DataSource.AddChild(VlocStrategy.DataSource);
        }

        #region Device Overrides


        #region ConfigurationSettings

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(VlocStrategy.ToXElement("DecodeConfig"));
            return config;
        }

        /// <summary>
        /// A null element leaves the current config unchanged, and a missing DecodeConfig child is
        /// passed on as null.
        /// </summary>
        public override void ConfigFromXElement(XElement element)
        {
            if (element == null) { return; }

            VlocStrategy.FromXElement(element.Element("DecodeConfig"));
        }

        public override ResourceDictionary Resources
        {
            get { return null; }
        }

        #endregion // ConfigurationSettings

        #region CreateViewModel

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        #endregion // CreateViewModel


        #region Handle Received Data

        /// <summary>
        /// Drops each rejected sentence after at most one error entry; only sentences that decode
        /// successfully bump the count and the watchdog.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // We know this is valid because we made it MUCH farther in the IoStrategy's DataTransport

                // get the ASCII string
                var asciiSentence = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);

                // Check for and strip off any RTK base tags
                if(asciiSentence.StartsWith("$,"))
                {
                    // Replaces every "$," in the string, not only the leading one, so "$,GPGGA..."
                    // becomes "$GPGGA...".
                    asciiSentence = asciiSentence.Replace("$,", "$");
                }

                // Be sure that this is a NMEA 0183 message.  If not, drop it.
                asciiSentence = NmeaSentence.StartOfNmeaMessage(asciiSentence);
                if (string.IsNullOrEmpty(asciiSentence))
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Non-NMEA type message detected", e.ToString());
                    return;
                }

                // strip off any trailing CRLF that may be there
                asciiSentence = asciiSentence.TrimEnd(new char[] { '\r', '\n' });

                // check to see if there are any invalid bytes in the sentence
                if (!NmeaSentence.CheckForInvalidBytes(asciiSentence))
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Invalid bytes detected in message", e.ToString());
                    return;
                }

                // check the checksum to be sure the sentence was not corrupted
                if (!NmeaSentence.IsChecksumValid(asciiSentence))
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Checksum for NMEA message failed", e.ToString());
                    return;
                }

                // Split the string into words for the NMEA sentence decode
                var tokens = new char[] { ',', '*' }; // split on NMEA-STD-0183, NOT *NMEA-0183-4.10 because this is being used as storage later
                // Assumes a '*' is present, which the checksum check just before relies on; the
                // checksum text after it is cut off before splitting.
                var asciiFields = asciiSentence.Substring(0, asciiSentence.LastIndexOf('*')).Split(tokens);
                // The first field must have at least four characters so that the suffix test below
                // has a data type to look at.
                if (asciiFields.Length == 0 || asciiFields[0].Length < 4)
                {
                    // can't process this message - no data type field at all
                    return;
                }

                // Decode all messages with this app
                try
                {
                    IAsciiSplitDecodeDataSentence decoder = null;
                    decoder = VlocStrategy; // doesn't have to be any particular one
                    if (decoder != null)
                    {
                        // Only sentence types ending in VLOC or VLOC_ABS are decoded; the rest are
                        // quietly ignored without being counted as errors.
                        if (asciiFields[0].EndsWith("VLOC") || asciiFields[0].EndsWith("VLOC_ABS"))
                        {
                            // Decode the NMEA sentence
                            if (decoder.Decode(e.SysTime, asciiFields, e.Data))
                            {
                                DecodeStatus.Sentences++;
                                DecodeStatus.PetTheDog();
                            }
                        }
                    }
                }
                catch (Exception f)
                {
                    // Decode failures are logged per sentence, so one bad message does not stop
                    // reception of the next.
                    DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), Name + " - " + f.Message);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion // Handle Received Data


        #region Misc

        public VlocStrategy VlocStrategy { get; }

        #endregion // Misc


        /// <summary>
        /// Detaches the child data source before the base tears down the device.
        /// </summary>
        public override void OnUnloaded()
        {
            // Remove the V-LOC strategy from the data source
            DataSource.RemoveChild(VlocStrategy.DataSource);

            // Let the base do its stuff
            base.OnUnloaded();
        }

        #endregion // Device Overrides
    }
}
