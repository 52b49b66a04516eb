/*
 * Builds POS MV group records with PosMvRecords.Record and checks them at two levels: the group
 * classes read fields straight out of a Packet, and the decode strategies publish observations
 * into child data sources that the Source helper finds by name. Each strategy is made with a
 * PosMvRecords.Parent whose Config has UseChecksum on and UseMessageTime off, so observations
 * carry the receive time passed to Decode. Handlers are attached before Decode is called because
 * the tests read the published observations as soon as Decode returns.
 */
using System;
using System.Collections.Generic;
using ElleVo.IO.PosMv.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;
using static ElleVo.IO.PosMv.Tests.PosMvRecords;

namespace ElleVo.IO.PosMv.Tests
{
    public class GroupDecodeTests
    {
        // Tuesday 12:00:30.5 UTC as seconds of the week.
        private const double TuesdayNoonPlus30s = 2 * 86400 + 12 * 3600 + 30.5;

        /// <summary>
        /// The fields add up to 101 bytes (seven doubles, eleven floats and one byte), so Record
        /// pads 1 byte to make 101 + 2 a multiple of 4 and sets the byte count to 26 + 101 + 1 + 4
        /// = 132.
        /// </summary>
        private static byte[] Group1Record(AlignmentStatus alignment = AlignmentStatus.FullNavigation) => Record(1, w =>
        {
            w.Write(51.5); w.Write(-1.25); w.Write(45.5);           // latitude, longitude, altitude
            w.Write(2.0f); w.Write(1.0f); w.Write(0.5f);            // velocity north, east, down
            w.Write(1.5); w.Write(-2.25); w.Write(275.5);           // roll, pitch, heading
            w.Write(0.0);                                           // wander angle
            w.Write(270.0f); w.Write(2.25f);                        // track angle, speed
            w.Write(0.1f); w.Write(0.2f); w.Write(0.3f);            // rates: longitudinal, transverse, down
            w.Write(0.4f); w.Write(0.5f); w.Write(9.75f);           // accelerations: longitudinal, transverse, down
            // The alignment status byte is last; callers pass a status other than FullNavigation
            // to test the OnlyPublishIfAligned gate.
            w.Write((byte)alignment);
        }, TuesdayNoonPlus30s);

        [Fact]
        public void Group1RecordGivesVesselNavigationSolution()
        {
            // The strategy publishes the position through Geodesy.Instance's working CRS (the
            // geodetic database, not set up in tests), so the group record it builds is read.
            var bytes = Group1Record();
            var packet = new Packet(bytes);
            // The group record is built directly, with 4326 as its CRS code, so the decoded fields
            // can be read without going through the strategy.
            var group = new Group1(packet, 4326);

            // Record sets the checksum word so that all 16-bit words of the record sum to zero, so
            // an untouched record passes.
            Assert.True(packet.IsValidChecksum());
            Assert.Equal((ushort)1, packet.GroupID);
            // ByteCount runs from the time block to the "$#" terminator: 132 of the 140 bytes,
            // leaving out "$GRP", the group id and the byte count itself.
            Assert.Equal((ushort)132, packet.ByteCount);
            Assert.Equal(51.5, group.Geographic2D.Lat.DecimalDegrees, 9);
            Assert.Equal(-1.25, group.Geographic2D.Lon.DecimalDegrees, 9);
            Assert.Equal(45.5, group.Altitude.Metres, 9);
            // North, east, down on the wire become east, north, up.
            Assert.Equal(1.0, group.LinearVelocity.X.MetresPerSecond, 6);
            Assert.Equal(2.0, group.LinearVelocity.Y.MetresPerSecond, 6);
            Assert.Equal(-0.5, group.LinearVelocity.Z.MetresPerSecond, 6);
            Assert.Equal(1.5, group.Roll.DecimalDegrees, 9);
            Assert.Equal(-2.25, group.Pitch.DecimalDegrees, 9);
            Assert.Equal(275.5, group.Heading.DecimalDegrees, 9);
            // Speed is taken from the 2.25 field written after the 270 track angle, not worked out
            // from the velocity components.
            Assert.Equal(2.25, group.VesselSpeed.MetresPerSecond, 6);
            // The rate about the down axis is the third rate float, 0.3, read unchanged rather
            // than negated like the down velocity and down acceleration.
            Assert.Equal(0.3, group.AngularRateAboutDownAxis.DegreesPerSecond, 6);
            // The down acceleration of 9.75 on the wire comes out negated as an up acceleration of
            // −9.75.
            Assert.Equal(-9.75, group.UpAcceleration.MetresPerSecond2, 6);
            Assert.Equal(AlignmentStatus.FullNavigation, group.AlignmentStatus);
            // A UTC time 1 is read as seconds of the week.
            Assert.Equal(DayOfWeek.Tuesday, packet.MessageUtcTime.DayOfWeek);
            // The 43230.5 s left after two whole days are 12 h, 0 min, 30 s and 500 ms.
            Assert.Equal(new TimeSpan(0, 12, 0, 30, 500), packet.MessageUtcTime.TimeOfDay);
        }

        [Fact]
        public void Group1RecordShortOfFullNavigationIsNotPublishedWhenOnlyPublishIfAligned()
        {
            // The gate under test is switched on in the Parent's Config before the strategy is
            // built from that Parent.
            var parent = new Parent();
            parent.Config.OnlyPublishIfAligned = true;
            var strategy = new Group1DecodeStrategy(parent, null);
            var published = new List<Observation>();
            // Source throws unless exactly one child of the data source has the given name and
            // observation type, so a renamed source fails the test here rather than leaving the
            // list empty for a wrong reason.
            Source<ElevationObservation>(strategy.DataSource, "Altitude").NewObservation += (s, e) => published.Add(e.Observation);
            Source<BooleanObservation>(strategy.DataSource, "Is Aligned").NewObservation += (s, e) => published.Add(e.Observation);

            // Decode still returns true for the group 1 record, yet FineAlignmentActive falls
            // short of FullNavigation and neither Altitude nor Is Aligned publishes anything.
            Assert.True(strategy.Decode(TimeSpan.Zero, new Packet(Group1Record(AlignmentStatus.FineAlignmentActive))));

            Assert.Empty(published);
        }

        [Fact]
        public void Group2RecordGivesRmsErrorsAndErrorEllipse()
        {
            var bytes = Record(2, w =>
            {
                // Twelve floats: north, east and down position errors; north, east and down
                // velocity errors; three attitude errors ending with heading; then the ellipse
                // semi-major axis, semi-minor axis and azimuth.
                foreach (var v in new[] { 0.5f, 0.75f, 1.0f, 0.05f, 0.06f, 0.07f, 0.01f, 0.02f, 0.03f, 2.0f, 1.0f, 45.0f })
                    w.Write(v);
            }, TuesdayNoonPlus30s);
            var group2 = new Group2(new Packet(bytes));

            // 48 field bytes plus 2 is 50, so 2 pad bytes are added and the byte count is 26 + 48
            // + 2 + 4 = 80.
            Assert.Equal((ushort)80, group2.Packet.ByteCount);
            Assert.Equal(0.5, group2.NorthError.Metres, 6);
            Assert.Equal(1.0, group2.DownError.Metres, 6);
            Assert.Equal(0.06, group2.EastVelocityError.MetresPerSecond, 6);
            Assert.Equal(0.03, group2.HeadingError.DecimalDegrees, 6);
            Assert.Equal(2.0, group2.ErrorEllipse.SemiMajorAxis.Metres, 6);
            Assert.Equal(1.0, group2.ErrorEllipse.SemiMinorAxis.Metres, 6);
            Assert.Equal(45.0, group2.ErrorEllipse.Azimuth.DecimalDegrees, 6);
        }

        [Fact]
        public void Group3RecordIsPublishedAfterItsChannelStatusBlock()
        {
            var strategy = new Group3DecodeStrategy(new Parent(), null);
            // The channel status block varies in length, so the decoder has to skip it by its byte
            // count to land on HDOP; the HDOP and geoid values asserted below check that it did.
            // The fields add to 68 bytes, padded by 2 to a byte count of 100.
            var bytes = Record(3, w =>
            {
                w.Write((byte)NavigationSolutionStatus.IntegerNarrowLaneRTK);
                w.Write((byte)2);                   // SVs tracked
                w.Write((ushort)20);                // channel status byte count
                w.Write(new byte[20]);              // two 10-byte channel records
                w.Write(0.9f); w.Write(1.4f);       // HDOP, VDOP
                w.Write(1.5f);                      // DGPS latency
                w.Write((ushort)117);               // DGPS reference id
                w.Write(2300u);                     // GPS/UTC week
                w.Write(-18.0);                     // GPS/UTC offset
                w.Write(0.05f);                     // navigation message latency
                w.Write(47.25f);                    // geoidal separation
                w.Write((ushort)GnssReceiverType.TrimbleBD982);
                w.Write(0u);                        // receiver status
            });
            IntegerObservation svs = null;
            DoubleObservation hdop = null;
            ElevationObservation geoid = null;
            StringObservation status = null;
            // The satellite count comes from before the channel block, HDOP and geoid separation
            // from after it, and the solution status is published as text.
            Source<IntegerObservation>(strategy.DataSource, "Number of Satellites").NewObservation += (s, e) => svs = e.Observation;
            Source<DoubleObservation>(strategy.DataSource, "HDOP").NewObservation += (s, e) => hdop = e.Observation;
            Source<ElevationObservation>(strategy.DataSource, "Geoid Separation").NewObservation += (s, e) => geoid = e.Observation;
            Source<StringObservation>(strategy.DataSource, "Solution Status").NewObservation += (s, e) => status = e.Observation;

            // The receive time of 7 s is the only time used here, since UseMessageTime is off and
            // the record's time 1 is left at 0.
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(7), bytes));

            Assert.Equal(2, svs.Value);
            Assert.Equal(0.9, hdop.Value, 6);
            Assert.Equal(47.25, geoid.Elevation.Metres, 6);
            // The status text is the NavigationSolutionStatus member name.
            Assert.Equal("IntegerNarrowLaneRTK", status.Value);
            // With UseMessageTime off the receive time stamps the observations.
            Assert.Equal(TimeSpan.FromSeconds(7), svs.SystemTime);
            // The DGPS reference id and receiver type are read from the group record, since no
            // observation is watched for them.
            var group3 = new Group3(new Packet(bytes));
            Assert.Equal(117, group3.DgpsRefId);
            Assert.Equal(GnssReceiverType.TrimbleBD982, group3.GnssReceiverType);
        }

        [Fact]
        public void Group111PublishesOnlyHeaveWhoseValidBitIsSet()
        {
            var strategy = new Group111DecodeStrategy(new Parent());
            var bytes = Record(111, w =>
            {
                w.Write(0.25f); w.Write(0.02f);     // true heave, RMS
                // Status 2 has only bit 1 set; with bit 0 clear, the true heave of 0.25 is held
                // back while the real-time heave of −0.4 and its RMS are published.
                w.Write(2u);                        // status: real-time heave valid only
                w.Write(-0.4f); w.Write(0.05f);     // heave, RMS
                w.Write(0.0); w.Write(0.0);         // heave time 1, 2
                w.Write(0u); w.Write(0u);           // rejected, out of range counts
            });
            var trueHeave = new List<HeaveObservation>();
            HeaveObservation heave = null;
            Source<HeaveObservation>(strategy.DataSource, "True-Heave").NewObservation += (s, e) => trueHeave.Add(e.Observation);
            Source<HeaveObservation>(strategy.DataSource, "RealTime-Heave").NewObservation += (s, e) => heave = e.Observation;

            // Decode returns true even though one of the two heave sources stays silent.
            Assert.True(strategy.Decode(TimeSpan.Zero, bytes));

            Assert.Empty(trueHeave);
            Assert.Equal(-0.4, heave.Heave.Metres, 6);
            Assert.Equal(0.05, heave.SigmaHeave.Metres, 6);
        }

        [Fact]
        public void Group10RecordGivesStatusFlagsAndBadImuFrames()
        {
            var bytes = Record(10, w =>
            {
                // Each status word is written as the raw value of one flag, so an asserted
                // property shows that the word at that position was read into it.
                w.Write((uint)GeneralStatusA.FullNavigationSolution);
                w.Write((uint)GeneralStatusB.GAMSSolutionInUse);
                w.Write((uint)GeneralStatusC.RTCMRTKMessagesInUse);
                w.Write((uint)FDIRLevel1Status.PrimaryDataGap);
                // 0b1011 is 11 with three bits set; the expected bad-frame count is 3, the number
                // of set bits, not 11.
                w.Write((ushort)0b1011);            // three bad IMU frames
                w.Write((ushort)FDIRLevel2Status.PrimaryGPSVelocityExceedsMax);
                // The zero word between the level 2 and level 4 status fields is not asserted.
                w.Write((ushort)0);
                w.Write((ushort)FDIRLevel4Status.GAMSHeadingRejected);
                w.Write((ushort)FDIRLevel5Status.ExcessivePrimaryGPSLeverArmError);
                w.Write((uint)ExtendedStatus.PrimaryGNSSInTrimbleRTXMode);
                w.Write(0u);
            });
            var packet = new Packet(bytes);
            var group10 = new Group10(packet);

            // Decode must accept the group 10 record held in the same packet that Group10 reads.
            Assert.True(new Group10DecodeStrategy(new Parent(), null).Decode(TimeSpan.Zero, packet));
            Assert.Equal(FDIRLevel2Status.PrimaryGPSVelocityExceedsMax, group10.FDIRLevel2Status);
            Assert.Equal(FDIRLevel4Status.GAMSHeadingRejected, group10.FDIRLevel4Status);
            Assert.Equal(FDIRLevel5Status.ExcessivePrimaryGPSLeverArmError, group10.FDIRLevel5Status);
            Assert.Equal(ExtendedStatus.PrimaryGNSSInTrimbleRTXMode, group10.ExtendedStatus);
            Assert.Equal(3, group10.GetNumberOfBadIMUFrames());
        }
    }
}
