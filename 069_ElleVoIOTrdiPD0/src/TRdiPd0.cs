/*
 * Defines the PD0 device, which reads over a serial channel and frames the stream with
 * BinaryTRdiPd0DataTransport. Each framed message goes to HandleReceivedDeviceData, which checks
 * its 16-bit additive checksum. Only a message that passes is handed to the current decode
 * strategy, a Pd0DecodeStrategy from construction on. Decode successes, errors and exceptions are
 * all reported through DecodeStatus. The strategy's data source is kept attached as a child of the
 * device's DataSource.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.IO.TrdiPd0.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.TrdiPd0
{
    public class TRdiPd0 : Device
    {
        private TRdiPd0DecodeStrategy tRdiDecodeStrategy;
        private static ResourceDictionary resources;

        public TRdiPd0(Guid id) : base(id)
        {
            Name = "TRdiPd0";

            // Name is passed as a lambda, so the IO strategy reads the device name at the moment
            // it needs it, not the value at construction.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                                        () => Name,
                                        () => new SerialIOChannel(),
                                        io => new BinaryTRdiPd0DataTransport(io.StreamResource),
                                        RawFileFormat.RawData);

            TRdiDecodeStrategy = new Pd0DecodeStrategy(this);
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            return config;
        }

        public override void ConfigFromXElement(XElement config) { }
        
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            // An offset of -1 with i running from 1 to numBytes sums data[0] to data[numBytes-1],
            // which is every byte before the checksum. For numBytes 528 it sums bytes 0–527 and
            // reads the stored checksum little-endian from bytes 528 and 529.
            int offset = -1;

            int numBytes = e.Data[2] | (e.Data[3] << 8);
            ushort pd0Checksum = (ushort)(e.Data[numBytes + 1] << 8 | e.Data[numBytes]);

            // Compute checksum
            int computedChecksum = 0;
            for (int i = 1; i <= numBytes; i++)
            {
                computedChecksum += e.Data[i + offset] & 0xFF;
            }
            // Only the low 16 bits of the sum are compared, matching the width of the stored
            // checksum.
            computedChecksum &= 0xffff;

            if (computedChecksum == pd0Checksum)
            {
                Decode(e.SysTime, e.Data);
            }
            else
            {
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), $"{Name} - Message failed checksum");
            }
        }

        void Decode(TimeSpan systemTime, byte[] data)
        {
            if (TRdiDecodeStrategy != null)
                try
                {
                    if (TRdiDecodeStrategy.Decode(systemTime, data))
                    {
                        DecodeStatus.Sentences++;

                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception e)
                {
                    DecodeStatus.UpdateExceptions(Name + " - " + e.Message);
                }
            else
            {
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }

        public TRdiPd0DecodeStrategy TRdiDecodeStrategy
        {
            get { return tRdiDecodeStrategy; }
            set
            {
                // A swap detaches and disposes the old strategy before attaching the new one's
                // data source; assigning the same instance does nothing.
                if (tRdiDecodeStrategy != value)
                {
                    if (tRdiDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(tRdiDecodeStrategy.DataSource);
                        tRdiDecodeStrategy.Dispose();
                    }

                    tRdiDecodeStrategy = value;

                    if (tRdiDecodeStrategy != null)
                    {
                        DataSource.AddChild(tRdiDecodeStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// The field is static, so one lazily created dictionary is shared by every TRdiPd0
        /// instance.
        /// </summary>
        public override ResourceDictionary Resources => resources ?? (resources = new ResourceDictionary());

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
