/*
 * Decodes binary WRN6 packets into observations. The constructor creates the child data sources
 * under the base DataSource. Decode hands each packet to DecodeMessageType, which picks the
 * message type from the third byte and the total length. Only a 134-byte type 03 packet is parsed:
 * it becomes a Wrn6Message3DataSentence, which is checked, given a latency, published through
 * PublishObservations and then announced with NotifyNewDataSentence. Type 05 and FD packets are
 * recognised but produce nothing. The transport and stream view model it creates treat the stream
 * as binary and show it in hex.
 */
using System;
using System.Diagnostics;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.Geodetics;
using ElleVo.IO.Gnss.ViewModels;

namespace ElleVo.IO.Gnss.Wrn6
{
    internal class Wrn6DataSentenceStrategy : GnssStrategy
    {

        #region Lifecycle Methods

        public Wrn6DataSentenceStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
            // All sources below are children of the base DataSource, which the base constructor
            // has already set up by this point.
            this.InputGeo2DDataSource = new Geographic2DInputDataSource(this.DataSource, Geodesy.Instance.WGS84);
            this.MslElevationDataSource = 
                this.DataSource.AddChild<ElevationObservation>("MSL", "Elevation vs Mean Sea Level");
            this.HaeElevationDataSource =
                this.DataSource.AddChild<ElevationObservation>("HAE", "Height Above Ellipsoid");
            this.EcefDataSource =
                this.DataSource.AddChild<LeverArmObservation>("ECEF");

            this.FormattedUtcTimeObservation = this.DataSource.AddChild<StringObservation>("FormattedUtc", "Formatted Utc");
            // The GPS-time children use the keys FormattedLocal and UnixTimeLocal, while their
            // descriptions say GPS.
            this.FormattedGpsTimeObservation = this.DataSource.AddChild<StringObservation>("FormattedLocal", "Formatted GPS");
            this.UnixGpsTimeObservation = this.DataSource.AddChild<DoubleObservation>("UnixTimeLocal", "GPS unix time");
            this.UnixTimeUtcObservation = this.DataSource.AddChild<DoubleObservation>("UnixTimeUtc", "Utc unix time");

            // Only the A status word of each of the five channels gets a source; the sentence
            // parses the B words but they are not published.
            this.Channel1StatusA = this.DataSource.AddChild<StringObservation>("Channel 1 Status A");
            this.Channel2StatusA = this.DataSource.AddChild<StringObservation>("Channel 2 Status A");
            this.Channel3StatusA = this.DataSource.AddChild<StringObservation>("Channel 3 Status A");
            this.Channel4StatusA = this.DataSource.AddChild<StringObservation>("Channel 4 Status A");
            this.Channel5StatusA = this.DataSource.AddChild<StringObservation>("Channel 5 Status A");

        }

        #endregion

        #region Properties


        public Geographic2DInputDataSource InputGeo2DDataSource { get; set; }
        public DataSource<ElevationObservation> MslElevationDataSource { get; set; }

        public DataSource<ElevationObservation> HaeElevationDataSource { get; set; } 
        public DataSource<LeverArmObservation> EcefDataSource { get; set; } 
        public DataSource<StringObservation> FormattedUtcTimeObservation { get;  }
        public DataSource<StringObservation> FormattedGpsTimeObservation { get; }
        public DataSource<DoubleObservation> UnixGpsTimeObservation { get; }
        public DataSource<DoubleObservation> UnixTimeUtcObservation { get; }
        public DataSource<StringObservation> Channel1StatusA { get; }
        public DataSource<StringObservation> Channel2StatusA { get; }
        public DataSource<StringObservation> Channel3StatusA { get; }
        public DataSource<StringObservation> Channel4StatusA { get; }
        public DataSource<StringObservation> Channel5StatusA { get; }


        #endregion

        #region Overrides / Implementation of GnssStrategy


        public override RawFileFormat RawFileFormat => RawFileFormat.Binary;
        public override GnssStrategyType Type => GnssStrategyType.WRN6;

        #endregion

        /// <summary>
        /// Type bytes are parsed from hex on each read, giving 0x03, 0x05 and 0xFD.
        /// DecodeMessageType compares them with the third byte of a packet.
        /// </summary>
        static byte b03 => Convert.ToByte("03", 16);
        static byte b05 => Convert.ToByte("05", 16);
        static byte FD => Convert.ToByte("FD", 16);

        public override StreamDataTransport CreateDataTransport(IOChannel ioChannel) =>
            new Wrn6BinaryDataTransport(ioChannel.StreamResource);


        /// <summary>
        /// The stream view shows raw traffic as hex, in line with the binary RawFileFormat above.
        /// </summary>
        public override StreamDataTransportViewModel CreateStreamVM(DataTransport transport) =>
            new StreamDataTransportViewModel(transport as StreamDataTransport)
            {
                DataEncoding = DataEncoding.Hex
            };

        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            // Logs host time, buffer length and count for every packet received.
            Trace.WriteLine($"{TimeController.SystemNow},{data.Length},{count}");

            var msgType = DecodeMessageType(systemTime, data, offset, count);
            // Decode returns false only for MessageType.Invalid. Every recognised type counts as
            // decoded, and so does any exception caught in DecodeMessageType.
            var shouldAttemptAnotherDecode = msgType == MessageType.Invalid; 
            return !shouldAttemptAnotherDecode; 
        }

        public enum MessageType
        {
            Message03,
            Message05,
            MessageFD,
            Invalid

        }


        /// <summary>
        /// Picks the type from data[2] and data.Length alone; offset and count are not used, so the
        /// whole array must be exactly one packet. A length that matches no type, or a type byte
        /// paired with the wrong length, gives Invalid.
        /// </summary>
        public MessageType DecodeMessageType(TimeSpan systemTime, byte[] data, int offset, int count)
        {
 
            try
            {
                if (data[2] == b03 && data.Length == 134)
                {
                    // The strategy's Latency is copied in first, so it stays in force when
                    // UseSentenceTime is off.
                    var sentence = new Wrn6Message3DataSentence(systemTime, data)
                    {
                        Latency = this.Latency
                    };

                    // With UseChecksum set, a bad payload checksum throws, and the catch below
                    // turns it into MessageFD, so nothing is published. The header checksum is not
                    // checked here.
                    if (UseChecksum && !sentence.ChecksumValid)
                        throw new Exception("Invalid Checksum for WRN6 Message 3");

                    // LatencyFromMessageTime uses SentenceUtcTime, which the sentence takes from
                    // the host clock during construction.
                    if (UseSentenceTime)
                        sentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, sentence.SentenceUtcTime);

                    // Observations are published before listeners are told about the new sentence.
                    PublishObservations(sentence);
                    NotifyNewDataSentence(sentence);

                    return MessageType.Message03;
                }
                if (data[2] == b05 && data.Length == 120)
                {
                    return MessageType.Message05;
                }
                if (data[2] == FD && data.Length == 10)
                {
                    return MessageType.MessageFD;
                }
                return MessageType.Invalid;
            }
            catch (Exception ex)
            {
                // Any failure, including an array shorter than three bytes or a bad checksum, is
                // logged and reported as MessageFD, not Invalid.
                Trace.WriteLine("Error parsing WRN6 message:" + ex.Message);
                return MessageType.MessageFD;
            }
        }


        public void PublishObservations(Wrn6Message3DataSentence sentence)
        {
            // Position, ECEF and both heights are published only for a valid location. Times and
            // channel status are published for every type 03 message.
            if (sentence.Location.IsValid)
            {
                InputGeo2DDataSource.Publish(sentence.ActualSystemTime, sentence.Location);
                EcefDataSource.Publish(new LeverArmObservation(sentence.ActualSystemTime, sentence.ECEF));
                MslElevationDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.MslHeight));
                HaeElevationDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.HeightAboveEllipsoid));
            }

            // Each time is published twice: as text to the whole second and as Unix seconds via
            // ToUnixTime.
            FormattedGpsTimeObservation.Publish(new StringObservation(sentence.ActualSystemTime, sentence.SentenceGpsTime.ToString("yyyy-MM-dd HH:mm:ss")));
            FormattedUtcTimeObservation.Publish(new StringObservation(sentence.ActualSystemTime, sentence.SentenceUtcTime.ToString("yyyy-MM-dd HH:mm:ss")));
            UnixGpsTimeObservation.Publish(new DoubleObservation(sentence.ActualSystemTime, sentence.SentenceGpsTime.ToUnixTime().TotalSeconds));
            UnixTimeUtcObservation.Publish(new DoubleObservation(sentence.ActualSystemTime, sentence.SentenceUtcTime.ToUnixTime().TotalSeconds));

            this.Channel1StatusA.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Chan1StatusA.ToString()));
            this.Channel2StatusA.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Chan2StatusA.ToString()));
            this.Channel3StatusA.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Chan3StatusA.ToString()));
            this.Channel4StatusA.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Chan4StatusA.ToString()));
            this.Channel5StatusA.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Chan5StatusA.ToString()));
        }
    }
}
