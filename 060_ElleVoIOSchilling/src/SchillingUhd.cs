/*
 * Serial device for a Schilling UHD. Newline-delimited ASCII input goes to the decode strategy,
 * which turns it into observations. The same device is the writer AutoTrack uses to send steering
 * sentences out of the port. The constructor sets up IO, installs UhdDecodeStrategy through its
 * property so the strategy's data source is attached, and creates AutoTrack with a default config.
 * Settings persist as Decode and AutoTrack child elements. Unloading disposes the strategy and
 * disables AutoTrack.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using ElleVo.IO.Schilling.ViewModels;
using ElleVo.IO.Schilling.Views;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Schilling
{
    public class SchillingUhd : Device, ISchillingWrite
    {
        SchillingDecodeStrategy schillingDecodeStrategy = null;
        static ResourceDictionary resources;

        public SchillingUhd(Guid id, IEnumerable<IGuidanceServiceEx> guidanceServices) : base(id)
        {
            Name = "Schilling UHD";

            // Uses a serial channel and an ASCII transport that splits input on '\n', so each
            // decode call receives one line. Raw logs are recorded in the NMEA file format.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
                () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.Nmea // sort of
                                   // The resulting file format is "Schilling-specific", which is recorded as .Nmea
            );

            // AutoTrack is created after the strategy, with this device passed as its writer.
            SchillingDecodeStrategy = new UhdDecodeStrategy(this); // NB side effect.  Strategy = value, modified for UHD
            AutoTrack = new AutoTrack(new AutoTrackConfig(), guidanceServices, this);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute((XName)"Version", "1.0"));
            // This relies on schillingDecodeStrategy being non-null, which the constructor
            // ensures.
            config.Add(schillingDecodeStrategy.ToXElement((XName)"Decode"));
            config.Add(AutoTrack.Config.ToXElement((XName)"AutoTrack"));
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            // If the Decode or AutoTrack element is missing, that part of the settings stays
            // unchanged.
            var decodeElement = config.Element("Decode");
            if (decodeElement != null)
            {
                schillingDecodeStrategy.FromXElement( decodeElement );
            }

            var autoTrackElement = config.Element("AutoTrack");
            if (autoTrackElement != null)
            {
                AutoTrackConfig autoTrackConfig= new AutoTrackConfig(autoTrackElement);
                AutoTrack.UpdateConfig(autoTrackConfig);
            }
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            Decode(e.SysTime, e.Data);
        }

        public override void OnUnloaded()
        {
            schillingDecodeStrategy?.Dispose();
            // Reapplies the current configuration to AutoTrack with AutoTrack disabled, which stops
            // its timer so nothing more is written to the port.
            AutoTrack.UpdateConfig(new AutoTrackConfig(AutoTrack.Config) { IsEnabled = false });
        }

        public SchillingDecodeStrategy SchillingDecodeStrategy
        {
            get
            {
                return schillingDecodeStrategy;
            }
            set
            {
                // Assigning the same instance again does nothing, so the current strategy is not
                // disposed and re-added.
                if (schillingDecodeStrategy != value)
                {
                    if (schillingDecodeStrategy != null)
                    {
                        // The old strategy's data source is detached before the strategy is
                        // disposed.
                        DataSource.RemoveChild(schillingDecodeStrategy.DataSource);
                        schillingDecodeStrategy.Dispose();
                    }

                    schillingDecodeStrategy = value;

                    if (schillingDecodeStrategy != null)
                    {
                        DataSource.AddChild(schillingDecodeStrategy.DataSource);
                    }
                }
            }
        }

        void Decode(System.TimeSpan systemTime, byte[] data)
        {
            if (schillingDecodeStrategy != null)
            {
                try
                {
                    // A sentence is counted and the watchdog reset only when Decode returns true.
                    // Parse errors, such as a line with fewer than six fields, are counted as
                    // exceptions instead.
                    if (schillingDecodeStrategy.Decode(systemTime, data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception ex)
                {
                    DecodeStatus.UpdateExceptions(Name + " - " + ex.Message);
                }
            }
            else
            {
                // With no strategy installed, every received line counts as an error.
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }

        public AutoTrack AutoTrack { get; }

        public override ResourceDictionary Resources
        {
            get
            {
                // The resource dictionary is static, shared by all instances, and created on first
                // access.
                if (resources is null)
                {
                    resources = new Dictionary();
                }

                return resources;
            }
        }

        public override DeviceViewModel CreateViewModel()
        {
            // The view model gets guidance services from the IoC container.
            var guidanceServices = IoC.GetAll<IGuidanceServiceEx >();
            return new MainViewModel(this, guidanceServices);
        }

        public void Write(string message)
        {
            // With Encoding.ASCII, any non-ASCII character is sent as '?'.
            byte[] messageBytes = Encoding.ASCII.GetBytes(message);
            IoStrategy.WriteData(messageBytes, 0, messageBytes.Length, false);
        }

        /// <summary>
        /// This explicit implementation hands AutoTrack the device's own DecodeStatus, so outgoing
        /// sentences are counted alongside decoded ones.
        /// </summary>
        DecodeStatus ISchillingWrite.DecodeStatus => DecodeStatus;
    }
}
