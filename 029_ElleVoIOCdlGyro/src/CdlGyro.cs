/*
 * Runs one gyro device over a serial channel. The constructor builds the IoStrategy from a serial
 * channel, the CreateTransport factory and a raw file format. Received data goes
 * HandleReceivedDeviceData → Decode → the sentence strategy, and the result updates DecodeStatus.
 * The strategy's SentenceType picks two things: newline-delimited ASCII or MiniPos3 binary
 * framing, and which raw file format is recorded. So after a config load or a dialog change,
 * SwitchTransport must rebuild both. Settings are stored as XML in a nested "CdlGyro" element.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using ElleVo.IODevice;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.CdlGyro.ViewModels;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.IO.CdlGyro.Models;
using ElleVo.Common.Interfaces;
using System.Windows.Threading;
using static ElleVo.IO.CdlGyro.DataSentences.CdlGyroDataSentence;

namespace ElleVo.IO.CdlGyro
{
    public class CdlGyro : Device
    {
        private readonly CdlGyroDataSentenceStrategy cdlGyroDataSentenceStrategy;
        /// <summary>
        /// Static, so one dictionary is created lazily and shared by every CdlGyro instance.
        /// </summary>
        private static System.Windows.ResourceDictionary resources;

        public CdlGyro(Guid id) : base(id)
        {
            Name = "CdlGyro";
            // The strategy field is still null at this point, so GetRawFileFormat returns
            // RawFileFormat.CdlGyro. SwitchTransport corrects it once the configuration is loaded.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                CreateTransport,
                GetRawFileFormat());
            cdlGyroDataSentenceStrategy = new CdlGyroDataSentenceStrategy(this);
            // Makes the strategy's outputs appear beneath the device's own DataSource.
            DataSource.AddChild(cdlGyroDataSentenceStrategy.DataSource);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            // The strategy settings go into a child named "CdlGyro", which is the name
            // ConfigFromXElement looks up.
            config.Add(new XAttribute("Version", "1.0"));
            if(cdlGyroDataSentenceStrategy != null)
            {
                config.Add(cdlGyroDataSentenceStrategy.ToXElement("CdlGyro"));
            }
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            if (config == null)
            {
                return;
            }
            XElement element = config.Element("CdlGyro");
            // Loading can change SentenceType, so the transport and raw format built for the old
            // type are rebuilt after it.
            cdlGyroDataSentenceStrategy.FromXElement(element);

            // Switch out the transport.
            SwitchTransport();
        }

        /// <inheritdoc />
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            Decode(e.SysTime, e.Data);
        }

        public CdlGyroDataSentenceStrategy CdlGyroDataSentenceStrategy => cdlGyroDataSentenceStrategy;

        /// <summary>
        /// Only a true result from the strategy counts as a sentence; a false result changes
        /// nothing. Exceptions are traced and counted here and do not propagate out of
        /// HandleReceivedDeviceData.
        /// </summary>
        private void Decode(TimeSpan systemTime, byte[] data)
        {
            if (cdlGyroDataSentenceStrategy != null)
            {
                try
                {
                    // Decode the data
                    if (cdlGyroDataSentenceStrategy.Decode(systemTime, data))
                    {
                        // Its good, if we decoded add to the sentence counter
                        ++DecodeStatus.Sentences;
                        // Holds the receive time of the latest good sentence; only successful
                        // decodes reach PetTheDog.
                        DecodeStatus.LastDecodeSysTime = systemTime;

                        // After we have got good messages, we are done
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception ex)
                {
                    // If we got any errors log it
                    Trace.WriteLine($"{Name} - {ex.Message}");
                    DecodeStatus.UpdateExceptions($"{Name} - {ex.Message}");
                }
            }
            else
            {
                // No decoder available
                DecodeStatus.UpdateErrors($"{Name} - Message unable to be decoded");
            }
        }

        /// <summary>
        /// Gets a new transport based on the CdlGyro configuration.
        /// </summary>
        /// <returns>The CdlGyro transport.</returns>
        protected StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            // Example: CDL1, CDL2 or MiniTilt gets ASCII lines split on '\n'; only MiniPos3 gets
            // the binary transport.
            if (cdlGyroDataSentenceStrategy.SentenceType != CdlSentenceType.MiniPos3)
            {
                return new AsciiDataTransport(ioChannel.StreamResource, '\n');
            }
            return new MiniPos3BinaryDataTransport(ioChannel.StreamResource);
        }

        /// <summary>
        /// The strategy's SentenceType must already hold the new value, because CreateTransport and
        /// GetRawFileFormat both read it.
        /// </summary>
        public void SwitchTransport()
        {
            IoStrategy.RecreateDataTransport();
            IoStrategy.RawFileFormat = GetRawFileFormat();
        }

        /// <inheritdoc />
        public override ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                {
                    resources = new ResourceDictionary();
                }
                return resources;
            }
        }

        /// <inheritdoc />
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        /// <summary>
        /// The different sentence structures must be in different files.
        /// So if we are using CDL2 or JBlock, we want to use raw file format 2.
        /// </summary>
        private RawFileFormat GetRawFileFormat()
        {
            if(cdlGyroDataSentenceStrategy == null)
            {
                return RawFileFormat.CdlGyro;
            }

            // MiniTilt text goes with the other single-line types; Unknown throws
            // ArgumentOutOfRangeException.
            switch (cdlGyroDataSentenceStrategy.SentenceType)
            {
                case CdlSentenceType.CDL1:
                case CdlSentenceType.MiniRLG1:
                case CdlSentenceType.MiniRLG2:
                case CdlSentenceType.MiniPos3:
                case CdlSentenceType.SR1:
                case CdlSentenceType.MiniTilt:
                    return RawFileFormat.CdlGyro;
                case CdlSentenceType.CDL2:
                case CdlSentenceType.JBlock:
                    return RawFileFormat.CdlGyro2;
                default:
                    // Unknown, or any value outside the listed cases, throws here, so
                    // SwitchTransport must not run while SentenceType is Unknown.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// An async task for outputting demo data.
        /// </summary>
        /// <returns>A task.</returns>
        public async Task OutputMiniPos3Test()
        {
            // Loops forever with a one-second pause, so the returned task never completes.
            // Exceptions are traced and the loop continues.
            while (true)
            {
                try
                {
                    await Task.Delay(1000);
                    if(IoStrategy.RawFileFormat == RawFileFormat.CdlGyro2)
                    {
                        byte[] str1 = StringToByteArray("BDDB01640200055BB015D0EF92FE010400000000C100A2001EAF0BD8F5270BD8FCFF0700C9D8000000000000000000000000000000000000E1FAC742E1FAC742E1FAC742000000000000000001040000000000000000000000000000000000000044DBBD");
                        // Sends bytes 0 to 99 of the array, and only while the raw format is
                        // CdlGyro2.
                        IoStrategy.WriteData(str1, 0, 100, true);
                    }                    
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Converts a string in hex to a byte array.
        /// </summary>
        /// <param name="hex">The hex string.</param>
        /// <returns>A byte array.</returns>
        public static byte[] StringToByteArray(String hex)
        {
            // Each even index starts a two-character base-16 pair; "0AFF" gives indices 0 and 2,
            // so {10, 255}. With odd length, the last pair runs past the end and Substring throws;
            // "ABC" fails at index 2.
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }
    }
}
