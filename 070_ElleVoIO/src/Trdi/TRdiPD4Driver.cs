/*
 * Drives a TRDI ADCP device. It owns one decode strategy, picks the stream transport and raw
 * recording format that suit that strategy, and decodes each framed message the transport
 * delivers. Frames pass through HandleReceivedDeviceData, which checks a 16-bit additive checksum
 * when the strategy requires one, and then through Decode to the strategy; successes and failures
 * are reported on DecodeStatus. Replacing the strategy, from configuration or through the
 * property, detaches and disposes the old one and rebuilds the transport. The strategy is saved to
 * and restored from a Strategy child element.
 */
using ElleVo.IO.Trdi.Models;
using ElleVo.IO.Trdi.ViewModels;
using ElleVo.IO.Trdi.Views;
using ElleVo.IO.TrdiPD4.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using Caliburn.Micro;
using System;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.IO.Trdi
{
    public class TRdiPD4Driver : Device
    {
        private TRdiDecodeStrategy tRdiDecodeStrategy;
        /// <summary>
        /// Static, so one lazily built Dictionary is shared by every driver instance.
        /// </summary>
        private static ResourceDictionary resources;

        public TRdiPD4Driver(Guid id)
            : base(id)
        {
            Name = "TRdiBinaryDriver";

            // Assigned through the property. IoStrategy is still null at this point, so the
            // setter's SwitchTransport call does nothing.
            TRdiDecodeStrategy = new Pd4DecodeStrategy(this);

            // CreateTransport is passed as a factory, so each transport follows the strategy and
            // break mode in effect when it is built. GetFormat is evaluated now, which gives
            // RawData for the PD4 default.
            IoStrategy = new IoStrategy(
                Common.Helpers.GuidUtility.Create(id, "IO"),
                () => Name,
                () => new SerialIOChannel(),
                (io) => CreateTransport(io),
                GetFormat()
                );
        }
        //this means we are in to break mode of PD4
        public bool IsInBreakMode { get; set; }
        /// <summary>
        /// The ASCII-ensemble check comes before break mode, so that strategy keeps its
        /// start/end-byte framing even in break mode. Otherwise, break mode frames ASCII lines on
        /// newline, and every other case uses the binary TRDI framer.
        /// </summary>
        private StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            // Check current decode strategy. Ascii Ensembles use a different transport class.
            if (tRdiDecodeStrategy is AsciiEnsembleStrategy)
                return new AsciiDataTransport(ioChannel.StreamResource, AsciiEnsembleStrategy.StartBytes, AsciiEnsembleStrategy.EndBytes);
            if (IsInBreakMode)
            {
                return new AsciiDataTransport(ioChannel.StreamResource, '\n'); // Break mode until break command is sent

            }
            return new BinaryTRdiDataTransport(ioChannel.StreamResource);
        }

        /// <summary>
        /// Mirrors CreateTransport: break mode or the ASCII-ensemble strategy records as Ascii, and
        /// anything else records as RawData.
        /// </summary>
        private Common.Interfaces.RawFileFormat GetFormat()
        {
            if (IsInBreakMode)
            {
                return Common.Interfaces.RawFileFormat.Ascii;
            }
            // Check current decode strategy. Ascii Ensembles use a different transport class.
            if (tRdiDecodeStrategy is AsciiEnsembleStrategy)
                return Common.Interfaces.RawFileFormat.Ascii;

            return Common.Interfaces.RawFileFormat.RawData;
        }

        /// <summary>
        /// IsInBreakMode has no logic of its own, so this must be called after changing it. It
        /// rebuilds the transport first and then reapplies the format, keeping the current
        /// recording-enabled flag.
        /// </summary>
        public void SwitchTransport()
        {
            if (IoStrategy != null)
            {
                IoStrategy.RecreateDataTransport();
                IoStrategy.SetRawRecordingStrategy(GetFormat(), IoStrategy.IsRecordingEnabled, false);
            }
        }

        public override XElement ConfigToXElement(XElement config)
        {
            // A null strategy yields null, which XElement.Add skips, so in that case only the
            // Version attribute is written.
            config.Add(
                    new XAttribute("Version", "1.0"),
                    new Func<XElement>(() =>
                    {   // Create the strategy element
                        if (TRdiDecodeStrategy != null)
                            return TRdiDecodeStrategy.ToXElement("Strategy");

                        return null;
                    }).Invoke()
                );
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            // A null config keeps the current strategy; otherwise any exception from the factory
            // propagates to the caller.
            if (config == null)
                return;

            TRdiDecodeStrategy = TrdiDecodeStrategyFactory.Create(config, this);
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // A null strategy throws here, and the catch below reports it as an unrecognized
                // message.
                if (tRdiDecodeStrategy.RequiresChecksum())
                {
                    int chksumIndex = e.Count - 2;
                    int chksumLowIndex = chksumIndex;
                    int chksumHighIndex = chksumLowIndex + 1;

                    // The last two bytes hold the received checksum, low byte first. For example,
                    // in the frame 7F 7F 04 00 02 01, the first four bytes sum to 0x102, which
                    // matches 0x01<<8 | 0x02.
                    ushort recChksum = (ushort)((e.Data[chksumHighIndex] << 8) | e.Data[chksumLowIndex]);
                    int calcChksum = 0;
                    for (int j = 0; j < chksumIndex; ++j)
                        calcChksum += e.Data[j];
                    // The sum is kept modulo 65536 so it can be compared with the 16-bit field.
                    calcChksum &= 0xffff;
                    if (calcChksum == recChksum)
                    {
                        Decode(e.SysTime, e.Data);
                    }
                    else
                    {
                        DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), Name + " - Message failed checksum");
                    }
                }
                else
                {
                    Decode(e.SysTime, e.Data);
                }
            }
            catch 
            {
                DecodeStatus.UpdateErrors(Common.Time.TimeController.UtcFromSystem(e.SysTime), Name + " - Message not recognized");
            }
        }

        private void Decode(TimeSpan systemTime, byte[] data)
        {
            if (tRdiDecodeStrategy != null)
            {
                try
                {
                    if (tRdiDecodeStrategy.Decode(systemTime, data, 0, data.Length))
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
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
            // These two lines run on every call, whether decoding succeeded, failed or had no
            // strategy, so the watchdog is fed in every case.
            DecodeStatus.Sentences++;
            DecodeStatus.PetTheDog();
        }

        public TRdiDecodeStrategy TRdiDecodeStrategy
        {
            get { return tRdiDecodeStrategy; }
            set
            {
                // Assigning the same instance again does nothing, so no dispose and no transport
                // rebuild take place.
                if (tRdiDecodeStrategy != value)
                {
                    if (tRdiDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(tRdiDecodeStrategy.DataSource);

                        // The replaced strategy is disposed here, so callers must not keep using
                        // it.
                        tRdiDecodeStrategy.Dispose();
                    }
                    tRdiDecodeStrategy = value;
                    if (tRdiDecodeStrategy != null)
                    {
                        DataSource.AddChild(tRdiDecodeStrategy.DataSource);

                        tRdiDecodeStrategy.DataSource.CreateConfigurationContext = () => ControlViewModel();
						tRdiDecodeStrategy.DataSource.DeactivateConfigurationContext = (o) => Deactivation(o);

						// Rebuilds the transport and recording format for the new strategy.
						// Setting null skips this and leaves the existing transport in place.
						SwitchTransport();
                    }
                }
            }
        }

        public override ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                    resources = new Dictionary();

                return resources;
            }
        }
        public override IODevice.ViewModels.DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
        private WorkhorseControlViewModel ControlViewModel()
        {
            return new WorkhorseControlViewModel(this);
        }

		/// <summary>
		/// A disposable configuration context is disposed; any other context is deactivated through
		/// Caliburn.Micro's TryDeactivate with close set to true.
		/// </summary>
		private void Deactivation(object o)
		{
			if (o is IDisposable)
				(o as IDisposable).Dispose();
			else
				o.TryDeactivate(true);
		}
    }
}
