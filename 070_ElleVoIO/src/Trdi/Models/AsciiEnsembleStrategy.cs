/*
 * Decodes one framed ASCII ensemble and spreads its contents over a tree of child data sources.
 * AsciiEnsembleStrategy.Decode turns a byte range into text, strips the framing characters and
 * builds an AsciiEnsemble sentence. It then publishes the leader through LeaderDataSource, each
 * bottom-track row through BottomTrackDataSource and the profile section through its own child,
 * before raising the new-sentence notification. The two helper classes create their named children
 * once in their constructors. Each Publish call stamps every observation with the same system time
 * and skips fields that fail their validity check.
 */
using System;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.TrdiPD4.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Trdi.Models
{
    /// <summary>
    /// Holds one child source per leader field, so each field reaches subscribers as its own
    /// observation stream.
    /// </summary>
    class LeaderDataSource : DataSource
    {
        readonly DataSource<IntegerObservation> pingsPerEnsembleDataSource;
        readonly DataSource<IntegerObservation> numBinsDataSource;
        readonly DataSource<DistanceObservation> binSizeDataSource;
        readonly DataSource<HeadingObservation> headingDataSource;
        readonly DataSource<PitchRollObservation> pitchRollDataSource;
        readonly DataSource<SpeedObservation> speedOfSoundDataSource;
        readonly DataSource<TemperatureObservation> temperatureDataSource;
        readonly DataSource<TimeSpanObservation> timeBetweenPingsDataSource;
        readonly DataSource<DistanceObservation> depthOffsetDataSource;
        readonly DataSource<DoubleObservation> salinityDataSource;

        /// <summary>
        /// Each AddChild call registers a child under an id, plus a display name where one is
        /// given; the returned handles are kept so Publish can reach the children without looking
        /// them up.
        /// </summary>
        public LeaderDataSource(IUniqueName source, IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
            pingsPerEnsembleDataSource = AddChild<IntegerObservation>("PingsPerEnsemble", "Pings Per Ensemble");
            numBinsDataSource = AddChild<IntegerObservation>("NumBins", "Number of Bins");
            binSizeDataSource = AddChild<DistanceObservation>("BinSize", "Bin Size");
            headingDataSource = AddChild<HeadingObservation>("InternalHeading", "Internal Heading");
            pitchRollDataSource = AddChild<PitchRollObservation>("InternalPitchRoll", "Internal Pitch Roll");
            speedOfSoundDataSource = AddChild<SpeedObservation>("SpeedOfSound", "Speed Of Sound");
            temperatureDataSource = AddChild<TemperatureObservation>("Temperature");
            timeBetweenPingsDataSource = AddChild<TimeSpanObservation>("TimeBetweenPings", "Time Between Pings");
            depthOffsetDataSource = AddChild<DistanceObservation>("DepthOffset", "Distance to Ctr First Bin");
            salinityDataSource = AddChild<DoubleObservation>("Salinity", "Salinity");
        }


        /// <summary>
        /// Pings per ensemble, number of bins, bin size and time between pings are published on
        /// every call. The other fields are published only when valid, so an invalid reading leaves
        /// the last published value of that child untouched.
        /// </summary>
        public void Publish(TimeSpan systemTime, AsciiEnsembleLeaderData leader)
        {
            pingsPerEnsembleDataSource.Publish(new IntegerObservation(systemTime, leader.PingsPerEnsemble));
            numBinsDataSource.Publish(new IntegerObservation(systemTime, leader.NumberOfDepthCells));
            binSizeDataSource.Publish(new DistanceObservation(systemTime, leader.BinLength));
            if (leader.AverageHeading.IsValid)
                headingDataSource.Publish(new HeadingObservation(systemTime, leader.AverageHeading, leader.HeadingDataAccuracy));
            // Pitch and roll share one observation, so both must be valid; a valid pitch with an
            // invalid roll publishes nothing to this child.
            if (leader.AveragePitch.IsValid && leader.AverageRoll.IsValid)
                pitchRollDataSource.Publish(new PitchRollObservation(systemTime, leader.AveragePitch, leader.AverageRoll,
                    leader.PitchAccuracy, leader.RollAccuracy));
            if (leader.SpeedOfSound.IsValid)
                speedOfSoundDataSource.Publish(new SpeedObservation(systemTime, leader.SpeedOfSound));
            if (leader.WaterTemperature.IsValid)
                temperatureDataSource.Publish(new TemperatureObservation(systemTime, leader.WaterTemperature));
            timeBetweenPingsDataSource.Publish(new TimeSpanObservation(systemTime, leader.TimeBeweenPings));
            if (leader.DistanceToFirstBinCentre.IsValid)
                depthOffsetDataSource.Publish(new DistanceObservation(systemTime, leader.DistanceToFirstBinCentre));
            // Salinity is a plain double, so NaN marks it as missing instead of an IsValid flag.
            if (!double.IsNaN(leader.Salinity))
                salinityDataSource.Publish(new DoubleObservation(systemTime, leader.Salinity));
        }

    }

    /// <summary>
    /// Holds the child sources for one bottom-track row: velocities, altitude and four beam ranges.
    /// </summary>
    class BottomTrackDataSource : DataSource
    {
        readonly DataSource<VelocityHorizontalObservation> velocityDataSource;
        readonly DataSource<VelocityVerticalObservation> velocityVerticalDataSource;
        readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
        readonly DataSource<DistanceObservation> altitudeDataSource;
        readonly DataSource<DistanceObservation> beam1RangeDataSource;
        readonly DataSource<DistanceObservation> beam2RangeDataSource;
        readonly DataSource<DistanceObservation> beam3RangeDataSource;
        readonly DataSource<DistanceObservation> beam4RangeDataSource;

        public BottomTrackDataSource(IUniqueName source, IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
            velocityDataSource = AddChild<VelocityHorizontalObservation>("VelocityHorizontal", "Horizontal Velocity");
            velocityVerticalDataSource = AddChild<VelocityVerticalObservation>("VelocityVertical", "Vertical Velocity");
            linearVelocityDataSource = AddChild<LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            altitudeDataSource = AddChild<DistanceObservation>("Altitude");
            beam1RangeDataSource = AddChild<DistanceObservation>("Beam1Range", "Beam 1 Range");
            beam2RangeDataSource = AddChild<DistanceObservation>("Beam2Range", "Beam 2 Range");
            beam3RangeDataSource = AddChild<DistanceObservation>("Beam3Range", "Beam 3 Range");
            beam4RangeDataSource = AddChild<DistanceObservation>("Beam4Range", "Beam 4 Range");
        }

        /// <summary>
        /// Called once per row, so a sentence with several rows publishes several observations with
        /// the same time stamp on each child.
        /// </summary>
        public void Publish(TimeSpan systemTime, AsciiEnsembleBottomTrackDataRow data)
        {
            // The Error value fills every accuracy argument, and the velocities are tagged with
            // the Instrument reference frame.
            if (data.HorizontalVelocityValid)
                velocityDataSource.Publish(new VelocityHorizontalObservation(systemTime, ReferenceFrame.Instrument, data.EastWest, data.NorthSouth, data.Error, data.Error));
            if (data.UpDown.IsValid)
                velocityVerticalDataSource.Publish(new VelocityVerticalObservation(systemTime, data.UpDown));
            // The three-axis observation needs AllVelocityValid, so a row can still yield
            // horizontal and vertical observations when this one is skipped.
            if (data.AllVelocityValid)
                linearVelocityDataSource.Publish(new LinearVelocityObservation(systemTime, ReferenceFrame.Instrument, data.EastWest, data.NorthSouth, data.UpDown, data.Error, data.Error,
                    data.Error));
            if (data.Altitude.IsValid)
                altitudeDataSource.Publish(new DistanceObservation(systemTime, data.Altitude));
            if (data.Beam1.IsValid)
                beam1RangeDataSource.Publish(new DistanceObservation(systemTime, data.Beam1));
            if (data.Beam2.IsValid)
                beam2RangeDataSource.Publish(new DistanceObservation(systemTime, data.Beam2));
            if (data.Beam3.IsValid)
                beam3RangeDataSource.Publish(new DistanceObservation(systemTime, data.Beam3));
            if (data.Beam4.IsValid)
                beam4RangeDataSource.Publish(new DistanceObservation(systemTime, data.Beam4));
        }
    }

    /// <summary>
    /// Decode strategy for the ASCII ensemble sentence type, exposing leader, profile and
    /// bottom-track children under its own data source.
    /// </summary>
    public class AsciiEnsembleStrategy : TRdiDecodeStrategy
    {

        readonly LeaderDataSource leaderDataSource;
        readonly DataSource<AdcpProfileSectionObservation> velocityProfileDataSource;
        readonly BottomTrackDataSource bottomTrackDataSource;

        /// <summary>
        /// Child ids are built in parent.Id's namespace, so two strategies with different parents
        /// get distinct leader and bottom-track names.
        /// </summary>
        public AsciiEnsembleStrategy(IUniqueName parent) : base(parent, "AsciiEnsemble", typeof(AsciiEnsemble))
        {
            leaderDataSource = new LeaderDataSource(UniqueName.CreateForNamespace(parent.Id, "Leader"));
            DataSource.AddChild(leaderDataSource);
            velocityProfileDataSource = DataSource.AddChild<AdcpProfileSectionObservation>("Profile");
            bottomTrackDataSource = new BottomTrackDataSource(UniqueName.CreateForNamespace(parent.Id, "BottomTrack", "Bottom Track"));
            DataSource.AddChild(bottomTrackDataSource);

        }

        /// <summary>
        /// These static members hide the base ones with new, so callers see these values only
        /// through this type; each getter returns a fresh array.
        /// </summary>
        public new static byte[] StartBytes { get { return new byte[]{2}; } }

        public new static byte[] EndBytes { get { return new byte[] { 3 }; } }

        /// <summary>
        /// Holds the start and end bytes as chars so Decode can pass them straight to Trim.
        /// </summary>
        public new static char[] StartEndByteAscii { get { return new char[] { (char)2, (char)3 }; } }

        /// <summary>
        /// The ensemble carries no checksum to verify, so no checksum step is requested.
        /// </summary>
        public override bool RequiresChecksum()
        {
            return false;
        }

        public override bool Decode(TimeSpan systemTime, byte[] data, Int32 offset, Int32 count)
        {
            // Only data[offset, offset+count) is decoded, so the caller marks one framed ensemble
            // with offset and count; the raw offset and count are
            // still handed to the sentence below.
            string ensembleString = Encoding.ASCII.GetString(data, offset, count);
            // Trim removes any run of character 2 or 3 from both ends only; framing characters
            // inside the text are kept.
            ensembleString = ensembleString.Trim(StartEndByteAscii);
            // The sentence parses the trimmed text but also keeps the raw bytes and range; it
            // copies this strategy's Latency.
            var sentence = new AsciiEnsemble(systemTime, ensembleString, data, offset, count) { Latency = Latency };
            // Leader, bottom-track rows and profile are all published before
            // NotifyNewDataSentence, so listeners of the sentence find the child values already
            // updated.
            leaderDataSource.Publish(systemTime, sentence.Leader);
            // An empty DataRows collection publishes no bottom-track observations.
            foreach (var row in sentence.BottomTrack.DataRows)
            {
                bottomTrackDataSource.Publish(systemTime, row);
            }

            velocityProfileDataSource.Publish(new AdcpProfileSectionObservation(systemTime, sentence.AdcpProfileSection));

            NotifyNewDataSentence(sentence);
            // Always returns true. Nothing here catches exceptions, so an exception thrown while
            // building the sentence leaves Decode before any observation is published.
            return true;
        }



    }



}
