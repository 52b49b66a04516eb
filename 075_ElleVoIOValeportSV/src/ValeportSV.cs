/*
 * Represents a serial instrument that sends ASCII. The IO strategy opens a SerialIOChannel, and
 * received bytes go through Decode to a single ValeportSVDataSentenceStrategy whose data source
 * hangs under the device's DataSource. That strategy also owns the latency setting, stored in XML
 * under a Message element. DecodeStatus counts sentences, stamps the last decode time, and records
 * exceptions or the lack of a strategy.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IODevice;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IO.ValeportSV.Views;
using ElleVo.Common.Helpers;
using System.Collections.Generic;

namespace ElleVo.IO.ValeportSV
{
    public class ValeportSV :
        Device
    {
        private ValeportSVDataSentenceStrategy valeportSVDataSentenceStrategy;

        public override Common.Interfaces.RawFileFormat SupportedRawFileFormats => Common.Interfaces.RawFileFormat.ValeportSV;

        /// <summary>
        /// Swapping the strategy removes the old one's data source from the children and disposes
        /// it before the new one is attached; assigning the same instance does nothing.
        /// </summary>
        private ValeportSVDataSentenceStrategy ValeportSVDataSentenceStrategy
        {
            get { return valeportSVDataSentenceStrategy; }
            set
            {
                if (valeportSVDataSentenceStrategy != value)
                {
                    if (valeportSVDataSentenceStrategy != null)
                    {
                        DataSource.RemoveChild(valeportSVDataSentenceStrategy.DataSource);
                        valeportSVDataSentenceStrategy.Dispose();
                    }

                    valeportSVDataSentenceStrategy = value;

                    if (valeportSVDataSentenceStrategy != null)
                    {
                        DataSource.AddChild(valeportSVDataSentenceStrategy.DataSource);
                    }
                }
            }
        }

        public ValeportSV(Guid id)
            : base(id)
        {
            Name = nameof(ValeportSV);

            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(), (IOChannel io) => new AsciiDataTransport(io.StreamResource));
            // Assigned through the property rather than the field so the strategy's data source is
            // added as a child.
            this.ValeportSVDataSentenceStrategy = new ValeportSVDataSentenceStrategy(this);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            // The Message element is always written; it holds a Config child only when a strategy
            // exists.
            config.Add(new XAttribute("Version", "1.0"));
            var messageElement = new XElement("Message");

            if (valeportSVDataSentenceStrategy != null)
            {
                messageElement.Add(valeportSVDataSentenceStrategy.ToXElement("Config"));
            }

            config.Add(messageElement);

            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            // Missing Message or Config elements leave the current settings untouched.
            var messageNode = config.Element("Message");
            if (messageNode != null)
            {
                if (valeportSVDataSentenceStrategy != null)
                {
                    var xE = messageNode.Element("Config");
                    if (xE != null)
                    {
                        valeportSVDataSentenceStrategy.FromXElement(xE);
                    }
                }
            }
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            Decode(e.SysTime, e.Data);
        }

        void Decode(TimeSpan systemTime, byte[] data)
        {
            if (valeportSVDataSentenceStrategy != null)
            {
                try
                {
                    // Only a true result counts as a decoded sentence and updates
                    // LastDecodeSysTime.
                    if (valeportSVDataSentenceStrategy.Decode(systemTime, data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception e)
                {
                    // Exception and error texts carry the device name as a prefix, for example
                    // "ValeportSV - " before the message.
                    DecodeStatus.UpdateExceptions(Name + " - " + e.Message);
                }
            }
            else
            {
                DecodeStatus.UpdateErrors(Name + " - " + "Message unable to be decoded");
            }
        }

        /// <summary>
        /// The resource dictionary is static, so every ValeportSV shares one instance, created on
        /// the first read of Resources.
        /// </summary>
        static ResourceDictionary resources;
        public override ResourceDictionary Resources => resources ?? (resources = new Dictionary());
        public override DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }
    }
}
