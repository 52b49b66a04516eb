/*
 * Turns a serial stream into PSS1 sentences and publishes what they contain. The stream is split
 * into ASCII lines at '\n', and NMEA 0183 is the raw file format. Each line the base class
 * receives goes through HandleReceivedDeviceData to Decode. Decode passes it to the
 * PSS1DataSentenceStrategy, whose data source is a child of the device data source. Settings are
 * saved as versioned XML, with the strategy's settings nested under a "PSS1" element.
 * ConfigFromXElement reads that element back.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Xml.Linq;

using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

using ElleVo.Geodetics;

using ElleVo.IODevice;
using ElleVo.IO.PSS1.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IO.PSS1
{
    #region PSS1

    /// <summary>
    /// PSS1 serial IO device.
    /// </summary>
    public class PSS1 : Device
    {
        public PSS1(Guid id) : base(id)
        {
            Name = "PSS1";

            // Setup strategies
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                                        () => Name,
                                        () => new SerialIOChannel(),
                                        io => new AsciiDataTransport(io.StreamResource, '\n'),
                                        RawFileFormat.NMEA0183);

            // The strategy takes this device as its parent. It must exist before the next
            // statement attaches its data source.
            pss1DataSentenceStrategy = new PSS1DataSentenceStrategy(this);

            // Attach sentence observation data source to the device data source.
            DataSource.AddChild(pss1DataSentenceStrategy.DataSource);
        }
        
        #region Settings

        public override XElement ConfigToXElement(XElement config)
        {
            // The caller's element is changed in place and then returned, so the caller gets its
            // own element back with the attribute and the strategy's child added.
            config.Add(new XAttribute("Version", "1.0"));

            if (pss1DataSentenceStrategy != null)
            {
                config.Add(pss1DataSentenceStrategy.ToXElement("PSS1"));
            }

            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            if (config != null)
            {
                // If there is no "PSS1" child, Element returns null. The strategy's FromXElement
                // ignores null, so the current Latency is kept.
                pss1DataSentenceStrategy.FromXElement(config.Element("PSS1"));
            }
        }
        #endregion

        /// <summary>Perform PSS1 specific decoding.</summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            Decode(e.SysTime, e.Data);
        }

        public PSS1DataSentenceStrategy PSS1DataSentenceStrategy
        {
            get { return pss1DataSentenceStrategy; }
        }

        /// <summary>
        /// Process PSS1 sentences.
        /// </summary>
        /// <param name="data">ASCII encoded sentence, no end-of-line.</param>
        private void Decode(TimeSpan systemTime, byte[] data)
        {
            if (pss1DataSentenceStrategy != null)
            {
                try
                {
                    // The strategy's Decode either returns true or throws. So every line that
                    // decodes and publishes without an exception adds one to Sentences and updates
                    // the last decode time.
                    if (pss1DataSentenceStrategy.Decode(systemTime, data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception e)
                {
                    // The exception is not rethrown. The receive path goes on to later lines, and
                    // the message is written to both the trace and the decode status.
                    Trace.WriteLine(Name + " - " + e.Message);
                    DecodeStatus.UpdateExceptions(Name + " - " + e.Message);
                }
            }
            else
            {
                // This branch runs only if the strategy field is null.
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded"); 
            }
        }
        #region Resources

        /// <summary>
        ///   Gets the resource dictionary for the device.
        /// </summary>
        /// <value>The resource dictionary for the device.</value>
        public override ResourceDictionary Resources
        {
            get
            {
                // The dictionary is static, so all PSS1 instances share it. It is created empty on
                // the first read.
                if (resources == null)
                {
                    resources = new ResourceDictionary();
                }
                return resources;
            }
        }

        #endregion
        /// <summary>View.</summary>
        public override DeviceViewModel CreateViewModel()
        {
            // Each call returns a new view model bound to this device.
            return new MainViewModel(this);
        }

        private readonly PSS1DataSentenceStrategy pss1DataSentenceStrategy;

        private static ResourceDictionary resources;
    }
    #endregion
}
