/*
 * Decodes a GNSS status group into separate observation streams and a time sentence. The
 * constructor registers one child data source per field under the strategy's own DataSource.
 * Decode parses the packet with Group3, picks a timestamp, publishes every field to its child
 * source and then raises a TimeDataSentence. The timestamp comes from the message's UTC time. When
 * the parent's config turns UseMessageTime off, the receive-side system time is used instead.
 */
using System;
using System.Buffers.Binary;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models
{    
    internal class Group3DecodeStrategy : DataSentenceStrategy
    {
        public const ushort GroupCode = 3;

        /// <summary>
        /// Supplies Config, which is read again on every Decode, so a replaced Config takes effect
        /// on the next packet.
        /// </summary>
        private readonly IHaveConfig _parent;
        private DataSource<IntegerObservation> numSvsDataSource;
        private DataSource<DoubleObservation> hdopDataSource;
        private DataSource<DoubleObservation> vdopDataSource;
        private DataSource<DoubleObservation> dgpsLatencyDataSource;
        private DataSource<IntegerObservation> dgpsRefIdDataSource;
        private DataSource<DoubleObservation> gnssNavMessageLatencyDataSource;
        private DataSource<ElevationObservation> geoidSeparationDataSource;
        private DataSource<IntegerObservation> gnssReceiverTypeDataSource;
        private DataSource<StringObservation> navigationSolutionStatusStringDataSource;

        /// <summary>
        /// The children added here hang off the base DataSource, which PosMvDevice attaches to its
        /// own tree.
        /// </summary>
        public Group3DecodeStrategy(IHaveConfig parent, ILogger logger) : base(parent.Id, "3-GNSS-Status", "3-GNSS-Status", typeof(TimeDataSentence))
        {
            _parent = parent;
            numSvsDataSource  = DataSource.AddChild<IntegerObservation>("Number of Satellites");
            hdopDataSource    = DataSource.AddChild<DoubleObservation>("HDOP");
            vdopDataSource    = DataSource.AddChild<DoubleObservation>("VDOP");
            dgpsLatencyDataSource = DataSource.AddChild<DoubleObservation>("DGPS-Latency");
            dgpsRefIdDataSource = DataSource.AddChild<IntegerObservation>("DGPS-Ref-Id");
            gnssNavMessageLatencyDataSource = DataSource.AddChild<DoubleObservation>("GNSS-Nav-Message-Latency");
            geoidSeparationDataSource = DataSource.AddChild<ElevationObservation>("Geoid Separation");
            gnssReceiverTypeDataSource = DataSource.AddChild<IntegerObservation>("Receiver Type");
            navigationSolutionStatusStringDataSource = DataSource.AddChild<StringObservation>("Solution Status");
        }

        public override XElement ToXElement(XName name) => new XElement(name);
        public override void FromXElement(XElement xElement){}
        
        /// <summary>
        /// Reads the group ID as a little-endian 16-bit value at bytes 4–5. Data shorter than six
        /// bytes makes the slice or the read throw.
        /// </summary>
        public bool ThisIsMe(ReadOnlySpan<byte> data) => BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4)) == GroupCode;

        public bool Decode(TimeSpan systemTime, ReadOnlySpan<byte> data)
        {
            Group3 decoded = new Group3(new Packet(data));
            
            // The message UTC is converted into the system time base through TimeController. It is
            // computed even when the next step replaces it.
            var timeOfDataTime = TimeController.SystemFromUtc(decoded.MessageUtcTime);

            if (!_parent.Config.UseMessageTime)
                timeOfDataTime = systemTime;
            
            numSvsDataSource.Publish(new IntegerObservation(timeOfDataTime, decoded.NumSvsTracked));
            hdopDataSource.Publish(new DoubleObservation(timeOfDataTime, decoded.HDOP));
            vdopDataSource.Publish(new DoubleObservation(timeOfDataTime, decoded.VDOP));
            dgpsLatencyDataSource.Publish(new DoubleObservation(timeOfDataTime, decoded.DgpsLatency));
            dgpsRefIdDataSource.Publish(new IntegerObservation(timeOfDataTime, decoded.DgpsRefId));
            gnssNavMessageLatencyDataSource.Publish(new DoubleObservation(timeOfDataTime, decoded.GnssNavMessageLatency));
            geoidSeparationDataSource.Publish(new ElevationObservation(timeOfDataTime,Length.FromMetres(decoded.GeoidSeparation)));
            gnssReceiverTypeDataSource.Publish(new IntegerObservation(timeOfDataTime, (ushort)(decoded.GnssReceiverType)));
            // The solution status is published as the text from its ToString, not as a number.
            navigationSolutionStatusStringDataSource.Publish(new StringObservation(timeOfDataTime, decoded.NavigationSolutionStatus.ToString()));

            // Passes the receive time rather than timeOfDataTime, so this sentence does not follow
            // the UseMessageTime setting.
            NotifyNewDataSentence(decoded.GetTimeDataSentence(systemTime));
            // Returns true whenever parsing and publishing did not throw. A failure leaves the
            // method as an exception instead.
            return true;
        }       
    }
}
