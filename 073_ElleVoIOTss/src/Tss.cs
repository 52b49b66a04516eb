/*
 * Represents a TSS device whose decoding is handed to a TssStrategy chosen by MessageType.
 * Changing MessageType replaces the strategy and re-parents its data source. The strategy also
 * decides, through CreateTransport, whether incoming bytes are split by newline, framed as Bmt1
 * frames or framed as Bmt2 messages. Received frames reach HandleReceivedDeviceData, which checks
 * the Bmt1 checksum when that applies and passes the bytes to Decode, where the strategy's result
 * updates DecodeStatus. Configuration is saved and loaded as a Message element that holds the type
 * and the strategy's own settings.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Tss.Models;
using ElleVo.IO.Tss.ViewModels;
using System;
using System.Windows;
using System.Xml.Linq;
using RawFileFormatEnum = ElleVo.Common.Interfaces.RawFileFormat;

namespace ElleVo.IO.Tss
{
    public class Tss : Device
    {
        private TssMessageType messageType;
        private TssStrategy tssStrategy;

        public Tss(Guid id)
            : base(id)
        {
            Name = "TSS";
            MessageType = TssMessageType.TSS1;

            // CreateTransport is passed in as the transport factory, so the framing depends on
            // whichever strategy exists when the transport is built.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(), CreateTransport, RawFileFormatEnum.NMEA0183);
        }

        public TssMessageType MessageType
        {
            get { return messageType; }

            set
            {
                if (messageType != value)
                {
                    messageType = value;
                    // A new strategy is built on every real change of type, so settings held by
                    // the previous strategy are not carried over.
                    TssStrategy = TssStrategyFactory.CreateTssStrategy(this, messageType);
                }
            }
        }

        internal TssStrategy TssStrategy
        {
            get { return tssStrategy; }
            set
            {
                if (tssStrategy != value)
                {
                    // The old strategy's data source is detached from this device's tree before
                    // the strategy is disposed, and the new one is attached in its place.
                    if (tssStrategy != null)
                    {
                        DataSource.RemoveChild(tssStrategy.DataSource);
                        tssStrategy.Dispose();
                    }
                    tssStrategy = value;
                    if (tssStrategy != null)
                    {
                        DataSource.AddChild(tssStrategy.DataSource);
                    }
                }
            }
        }

        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            var messageElement = new XElement("Message", new XAttribute("Type", messageType));
            if (tssStrategy != null)
            {
                messageElement.Add(tssStrategy.ToXElement("Config"));
            }

            config.Add(messageElement);

            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            var messageElement = config.Element("Message");

            if (messageElement != null)
            {
                // The type is applied first, so the strategy that reads the Config element below
                // is the one for the loaded type. A missing Type attribute keeps the current type.
                MessageType = messageElement.GetAttributeValue("Type", MessageType);
                if (tssStrategy != null)
                {
                    var tssConfigElement = messageElement.Element("Config");
                    if (tssConfigElement != null)
                    {
                        tssStrategy.FromXElement(tssConfigElement);
                    }
                }
            }
        }

        public void SwitchTransport()
        {
            // The transport is chosen only when it is created, so call this after changing
            // MessageType for the new framing to take effect.
            IoStrategy.RecreateDataTransport();
        }

        protected StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            if (tssStrategy != null && tssStrategy is Bmt1Strategy)
            {
                return new Bmt1BinaryTransport(ioChannel.StreamResource);
            }
            else if (tssStrategy != null && tssStrategy is Bmt2Strategy)
            {
                return new Bmt2BinaryTransport(ioChannel.StreamResource);
            }
            else
            {
                return new AsciiDataTransport(ioChannel.StreamResource, '\n');
            }
        }

        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // Both the type and the strategy must be Bmt1; otherwise the data goes to Decode
                // unchecked.
                if (MessageType == TssMessageType.Bmt1 && tssStrategy is Bmt1Strategy)
                {
                    // binary messages carry a checksum that has to be checked before decoding
                    // check sum is calculated from element1 to 2nd last element (excluding checksum)

                    var cs = e.Data.Length - 2;
                    // For a 21-byte frame as built by Bmt1BinaryTransport, cs is 19. Bytes 1 to 18
                    // are summed, skipping the start byte at 0, and the low 8 bits are compared
                    // with byte 19. The end byte at 20 is not included.
                    var readChecksum = (int)e.Data[cs];
                    var calculatedChecksum = 0;
                    for (var i = 1; i < cs; i++)
                    {
                        calculatedChecksum += e.Data[i];
                    }

                    calculatedChecksum = calculatedChecksum & 0xFF;

                    if (calculatedChecksum == readChecksum)
                    {
                        Decode(e.SysTime, e.Data);
                    }
                    else
                    {
                        DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name+ " - Message failed checksum");
                    }
                }
                else
                {
                    Decode(e.SysTime, e.Data);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown in the checksum step, such as for data of fewer than two
                // bytes, are recorded here with the event's UTC time.
                DecodeStatus.UpdateExceptions(e.UtcTime, Name + " - " + ex.Message);
            }
        }

        private void Decode(TimeSpan systemTime, byte[] data)
        {
            if (tssStrategy != null)
            {
                try
                {
                    // Only a true result counts as a decoded sentence and updates the last decode
                    // time and calls PetTheDog; false leaves DecodeStatus unchanged.
                    if (tssStrategy.Decode(systemTime, data))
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
                // Reached when no strategy exists for the current type.
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }

        /// <summary>
        /// Static, so the single lazily built dictionary is shared by all Tss instances.
        /// </summary>
        private static ResourceDictionary resources;

        public override ResourceDictionary Resources => resources ?? (resources = new Views.Dictionary());

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }
}
