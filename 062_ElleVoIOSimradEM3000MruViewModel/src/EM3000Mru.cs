/*
 * Defines the EM3000 MRU device and the MEF factory that creates it. The constructor connects a
 * serial channel to a binary EM3000 transport and builds one decode strategy. That strategy's data
 * source is added as a child of the device's, so decoded sentences publish under the device. Each
 * received chunk passes through HandleReceivedDeviceData to the strategy, and the outcome updates
 * the sentence, error or exception counts. Settings are saved and loaded through an "EM3000" child
 * element that the strategy writes and reads.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using RawFileFormatEnum = ElleVo.Common.Interfaces.RawFileFormat;

namespace ElleVo.IO.SimradEM3000Mru
{
    /// <summary>
    /// MEF export; the host finds this factory through the "EM3000 MRU" device metadata.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(EM3000Mru), "EM3000 MRU")]
    public class EM3000MruFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new EM3000Mru(id);
        }
    }

    /// <summary>
    /// A motion sensor that sends the EM3000 binary attitude datagram.
    /// </summary>
    public class EM3000Mru : Device
    {
        public EM3000Mru(Guid id)
            : base(id)
        {
            Name = "EM3000 MRU";
            // The IO id is derived from the device id, so it stays the same for the same device.
            // Name is passed as a lambda, so a later rename is read at call time.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(),
                io => new EM3000BinaryTransport(io.StreamResource), RawFileFormatEnum.Binary);

            DecodeStrategy = new EM3000MruDecodeStrategy(this);
            DataSource.AddChild(DecodeStrategy.DataSource);
        }

        public EM3000MruDecodeStrategy DecodeStrategy { get; }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(DecodeStrategy.ToXElement("EM3000"));
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            // A null config or a missing EM3000 element reaches FromXElement as null, which keeps
            // the current settings.
            DecodeStrategy.FromXElement(config?.Element("EM3000"));
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // False means the frame failed the validity checks. Only a successful decode
                // counts a sentence, records its time and calls PetTheDog.
                if (DecodeStrategy.Decode(e.SysTime, e.Data))
                {
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = e.SysTime;
                    DecodeStatus.PetTheDog();
                }
                else
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Invalid attitude datagram");
                }
            }
            catch (Exception ex)
            {
                // Any exception from decoding is recorded with its message and not rethrown, so
                // reception continues with the next chunk.
                DecodeStatus.UpdateExceptions(e.UtcTime, Name + " - " + ex.Message);
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // The base unload runs before the strategy is disposed.
            DecodeStrategy.Dispose();
        }

        public override ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }
    }
}
