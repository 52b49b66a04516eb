/*
 * Decodes a PD0 binary ensemble into a TrdiPd0DataSentence and hands its parts out to child
 * strategies. Pd0DecodeStrategy.Decode is the only method here that parses bytes. It publishes the
 * profile section and depth on its own data sources and notifies its own listeners. It then passes
 * the velocity, bottom-track, fixed-leader and variable-leader sub-sentences to the four child
 * strategies through their New...DataSentence methods. Assigning a child attaches its DataSource
 * under the parent's DataSource, so child observations appear in the parent's data source tree,
 * and the Latency value carries over from one Decode call to the next.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Trdi.Models
{
    public class Pd0DecodeStrategy : TRdiDecodeStrategy
    {
        /// <summary>
        /// Receives one AdcpProfileSectionObservation for each decoded ensemble that has a profile
        /// section.
        /// </summary>
        private readonly DataSource<AdcpProfileSectionObservation> velocityProfileDataSource;
        /// <summary>
        /// Receives the profile section's Depth as a DoubleObservation, always published together
        /// with the matching profile observation.
        /// </summary>
        private readonly DataSource<DoubleObservation> depthOffsetDataSource;
        /// <summary>
        /// Backing fields for the four child strategies. Decode calls them directly, so each must
        /// be set before the first Decode, which the constructor does.
        /// </summary>
        private VelocityDecodeStrategy velocityDeodeStrategy;
        private BottomTrackDecodeStrategy bottomTrackDeodeStrategy;
        private Pd0VarLeaderDecodeStrategy pd0VarLeaderDecodeStrategy;
        private Pd0FixLeaderDecodeStrategy pd0FixLeaderDecodeStrategy;

        /// <summary>
        /// Create a new DecodeStrategy.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public Pd0DecodeStrategy(IUniqueName parent)
            : base(parent, "PD0", typeof (TrdiPd0DataSentence))
        {
            // Both data sources must exist before any Decode, because Decode publishes to them
            // whenever a profile section is present.
            velocityProfileDataSource = DataSource.AddChild<AdcpProfileSectionObservation>(
                "VelocityProfile",
                "Velocity Profile",
                null);
            depthOffsetDataSource = DataSource.AddChild<DoubleObservation>(
                "Depth",
                (string)null,
                null);
           
            // Assigning through the properties rather than the fields attaches each child's
            // DataSource under this strategy's DataSource. Each child gets this instance as its
            // parent.
            VelocityDeodeStrategy = new VelocityDecodeStrategy(this);
            BottomTrackDeodeStrategy = new BottomTrackDecodeStrategy(this);
            Pd0VarLeaderDecodeStrategy = new Pd0VarLeaderDecodeStrategy(this);
            Pd0FixLeaderDecodeStrategy = new Pd0FixLeaderDecodeStrategy(this);
        }

        #region Serialization

        /// <summary>
        /// Create a xml element from this decoder
        /// </summary>
        /// <param name="name">XML element name</param>
        /// <returns>please add the type info at top level strategy</returns>
        public override XElement ToXElement(XName name)
        {
            // Adds nothing to the base element. The child strategies are not written into it here.
            var xElement = base.ToXElement(name);

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            // Restores only what the base class reads. The child strategies keep the instances
            // made in the constructor.
            base.FromXElement(xElement);

        }

        #endregion

        /// <summary>
        /// Swapping a child detaches the old child's DataSource from this tree and disposes the old
        /// child before attaching the new one. Assigning the same instance does nothing, and
        /// assigning null leaves the slot empty with nothing attached.
        /// </summary>
        public VelocityDecodeStrategy VelocityDeodeStrategy
        {
            get { return velocityDeodeStrategy; }
            set
            {
                if (velocityDeodeStrategy != value)
                {
                    if (velocityDeodeStrategy != null)
                    {
                        DataSource.RemoveChild(velocityDeodeStrategy.DataSource);
                        velocityDeodeStrategy.Dispose();
                    }

                    velocityDeodeStrategy = value;

                    if (velocityDeodeStrategy != null)
                    {
                        DataSource.AddChild(velocityDeodeStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Same swap rule as VelocityDeodeStrategy: remove and dispose the old child, then attach
        /// the new one's DataSource.
        /// </summary>
        public BottomTrackDecodeStrategy BottomTrackDeodeStrategy
        {
            get { return bottomTrackDeodeStrategy; }
            set
            {
                if (bottomTrackDeodeStrategy != value)
                {
                    if (bottomTrackDeodeStrategy != null)
                    {
                        DataSource.RemoveChild(bottomTrackDeodeStrategy.DataSource);
                        bottomTrackDeodeStrategy.Dispose();
                    }

                    bottomTrackDeodeStrategy = value;

                    if (bottomTrackDeodeStrategy != null)
                    {
                        DataSource.AddChild(bottomTrackDeodeStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Same swap rule as VelocityDeodeStrategy, applied to the variable-leader child.
        /// </summary>
        public Pd0VarLeaderDecodeStrategy Pd0VarLeaderDecodeStrategy
        {
            get { return pd0VarLeaderDecodeStrategy; }
            set
            {
                if (pd0VarLeaderDecodeStrategy != value)
                {
                    if (pd0VarLeaderDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(pd0VarLeaderDecodeStrategy.DataSource);
                        pd0VarLeaderDecodeStrategy.Dispose();
                    }

                    pd0VarLeaderDecodeStrategy = value;

                    if (pd0VarLeaderDecodeStrategy != null)
                    {
                        DataSource.AddChild(pd0VarLeaderDecodeStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Same swap rule as VelocityDeodeStrategy, applied to the fixed-leader child.
        /// </summary>
        public Pd0FixLeaderDecodeStrategy Pd0FixLeaderDecodeStrategy
        {
            get { return pd0FixLeaderDecodeStrategy; }
            set
            {
                if (pd0FixLeaderDecodeStrategy != value)
                {
                    if (pd0FixLeaderDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(pd0FixLeaderDecodeStrategy.DataSource);
                        pd0FixLeaderDecodeStrategy.Dispose();
                    }

                    pd0FixLeaderDecodeStrategy = value;

                    if (pd0FixLeaderDecodeStrategy != null)
                    {
                        DataSource.AddChild(pd0FixLeaderDecodeStrategy.DataSource);
                    }
                }
            }
        }

        #region DataDecode

        /// <summary>
        /// Decodes the specified system time.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="data">The data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns>True if decoded</returns>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            // Parsing happens in the TrdiPd0DataSentence constructor. The sentence starts with the
            // latency kept on this strategy from earlier calls.
            var sentence = new TrdiPd0DataSentence(systemTime, data, offset, count)
                                    {Latency = Latency};

            // With UseMessageTime on, latency is recomputed from the system time and the variable
            // leader's recording time, then stored on this strategy. Later ensembles without a
            // variable leader reuse that stored value, and without a variable leader the
            // carried-over value stands.
            if ( UseMessageTime && (sentence.VarLeaderSentence != null) )
            {
                Latency = NmeaSentence.LatencyFromMessageTime(sentence.SystemTime, sentence.VarLeaderSentence.RecordingTime.DateTime);
                sentence.Latency = Latency;
            }
 
            // Profile and depth are published only as a pair, both stamped with the sentence's
            // SystemTime.
            var adcpProfileSection = sentence.AdcpProfileSection;
            if (adcpProfileSection != null)
            {
                velocityProfileDataSource.Publish(new AdcpProfileSectionObservation(sentence.SystemTime, adcpProfileSection));
                depthOffsetDataSource.Publish(new DoubleObservation(sentence.SystemTime, adcpProfileSection.Depth));
            }

            
            // Listeners of this strategy see the whole ensemble before any child receives its
            // part.
            NotifyNewDataSentence(sentence);

            // Each section is optional in an ensemble, so only present sections are forwarded,
            // each to its own child. The order is velocity, bottom track, fixed leader, then
            // variable leader.
            if (sentence.VelocityDataSentence != null)
            {
                velocityDeodeStrategy.NewVelocityDataSentence(sentence.VelocityDataSentence);
            }

            if (sentence.BottomTrackDataSentence != null)
            {
                bottomTrackDeodeStrategy.NewBottomTrackDataSentence(sentence.BottomTrackDataSentence);
            }

            if (sentence.FixLeaderSentence != null)
            {
                pd0FixLeaderDecodeStrategy.NewFixedLeaderDataSentence(sentence.FixLeaderSentence);
            }

            if (sentence.VarLeaderSentence != null)
            {
                pd0VarLeaderDecodeStrategy.NewVarLeaderDataSentence(sentence.VarLeaderSentence);
            }

            

            // No path here returns false, whatever the ensemble contained.
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Passes velocity sub-sentences from Pd0DecodeStrategy on to its own listeners unchanged. It
    /// publishes no observations of its own.
    /// </summary>
    public class VelocityDecodeStrategy : TRdiDecodeStrategy
    {
        /// <summary>
        /// Create a new DecodeStrategy.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public VelocityDecodeStrategy(IUniqueName parent)
            : base(parent, "Velocity", typeof (VelocityDataSentence))
        {

        }

        #region Serialization

        /// <summary>
        /// Create a xml element from this decoder
        /// </summary>
        /// <param name="name">XML element name</param>
        /// <returns>please add the type info at top level strategy</returns>
        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

        }

        #endregion

        /// <summary>
        /// Decodes the specified sentence.
        /// </summary>
        /// <param name="sentence">The sentence.</param>
        public void NewVelocityDataSentence(DataSentence sentence)
        {
            
            // Called by Pd0DecodeStrategy.Decode for each ensemble that carries velocity data.
            NotifyNewDataSentence(sentence);
        }

        /// <summary>
        /// Parses nothing. This strategy receives data only through NewVelocityDataSentence.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            return true;
        }
    }

    /// <summary>
    /// Turns bottom-track sub-sentences into separate observations: horizontal and vertical
    /// velocity, average range as altitude and seabed elevation, and each beam's range.
    /// </summary>
    public class BottomTrackDecodeStrategy : TRdiDecodeStrategy
    {
        /// <summary>
        /// Create a new DecodeStrategy.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public BottomTrackDecodeStrategy(IUniqueName parent)
            : base(parent, "BottomTrack", typeof (BottomTrackDataSentence))
        {
            // All nine data sources are created here and never replaced, since their setters are
            // private.
            VelocityDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontalObservation", (string)null, null);
            VelocityVerticalDataSource =  DataSource.AddChild<VelocityVerticalObservation>("VelocityVerticalObservation", (string)null, null);
            SeabedElevationDataSource = DataSource.AddChild<ElevationObservation>("SeabedElevation", (string)null, null);
            AltitudeDataSource = DataSource.AddChild<DistanceObservation>("DistanceObservation", (string)null, null);
            SpeedDataSource = DataSource.AddChild<SpeedObservation>("Speed", (string)null, null);
            Beam1RangeDataSource = DataSource.AddChild<DistanceObservation>("Beam 1", (string)null, null);
            Beam2RangeDataSource = DataSource.AddChild<DistanceObservation>("Beam 2", (string)null, null);
            Beam3RangeDataSource = DataSource.AddChild<DistanceObservation>("Beam 3", (string)null, null);
            Beam4RangeDataSource = DataSource.AddChild<DistanceObservation>("Beam 4", (string)null, null);
        }

        #region Serialization

        /// <summary>
        /// Create a xml element from this decoder
        /// </summary>
        /// <param name="name">XML element name</param>
        /// <returns>please add the type info at top level strategy</returns>
        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

        }

        #endregion

        public DataSource<VelocityHorizontalObservation> VelocityDataSource { get; private set; }
        public DataSource<VelocityVerticalObservation> VelocityVerticalDataSource { get; private set; }
        public DataSource<SpeedObservation> SpeedDataSource { get; private set; }
        public DataSource<ElevationObservation> SeabedElevationDataSource { get; private set; }
        public DataSource<DistanceObservation> AltitudeDataSource { get; private set; }
        public DataSource<DistanceObservation> Beam1RangeDataSource { get; private set; }
        public DataSource<DistanceObservation> Beam2RangeDataSource { get; private set; }
        public DataSource<DistanceObservation> Beam3RangeDataSource { get; private set; }
        public DataSource<DistanceObservation> Beam4RangeDataSource { get; private set; }

        /// <summary>
        /// Decodes the specified sentence.
        /// </summary>
        /// <param name="sentence">The sentence.</param>
        public void NewBottomTrackDataSentence(DataSentence sentence)
        {
            // A sentence of another type, or one that fails IsValid, publishes nothing here. It is
            // still passed to listeners below.
            var btSentence = sentence as BottomTrackDataSentence;
            if (btSentence != null && btSentence.IsValid())
            {
                // An undefined coordinate system value skips only the velocity observations, and
                // the ranges below are still published. The check also keeps values outside the
                // enum from reaching the throwing default in GetReferneceFrame.
                if (Enum.IsDefined(typeof(CoordinateSystemType), btSentence.CoordSysType))
                {
                    VelocityDataSource.Publish(new VelocityHorizontalObservation(btSentence.ActualSystemTime
                        , GetReferneceFrame(btSentence.CoordSysType)
                        , btSentence.Beam1Velocity
                        , btSentence.Beam2Velocity
                        , btSentence.Beam4Velocity
                        , btSentence.Beam4Velocity));
                    VelocityVerticalDataSource.Publish(new VelocityVerticalObservation(btSentence.ActualSystemTime, btSentence.Beam3Velocity, btSentence.Beam4Velocity));
                }

                // The average range feeds two observations stamped with ActualSystemTime. Altitude
                // gets the range itself and seabed elevation gets its Inverse.
                Length avgBeamRangeToBottomValue = btSentence.GetAverageRange();
                if (avgBeamRangeToBottomValue.IsValid)
                {
                    AltitudeDataSource.Publish(new DistanceObservation(btSentence.ActualSystemTime, avgBeamRangeToBottomValue));
                    SeabedElevationDataSource.Publish(new ElevationObservation(btSentence.ActualSystemTime, avgBeamRangeToBottomValue.Inverse()));
                }
                // Each beam range is checked and published on its own, so one invalid beam does
                // not block the others.
                if (btSentence.Beam1Range.IsValid)
                {
                    Beam1RangeDataSource.Publish(new DistanceObservation(btSentence.ActualSystemTime, btSentence.Beam1Range));
                }
                if (btSentence.Beam2Range.IsValid)
                {
                    Beam2RangeDataSource.Publish(new DistanceObservation(btSentence.ActualSystemTime, btSentence.Beam2Range));
                }
                if (btSentence.Beam3Range.IsValid)
                {
                    Beam3RangeDataSource.Publish(new DistanceObservation(btSentence.ActualSystemTime, btSentence.Beam3Range));
                }
                if (btSentence.Beam4Range.IsValid)
                {
                    Beam4RangeDataSource.Publish(new DistanceObservation(btSentence.ActualSystemTime, btSentence.Beam4Range));
                }
            }            

            // Listeners receive every sentence passed in, valid or not.
            NotifyNewDataSentence(sentence);
        }

        /// <summary>
        /// Maps the sentence's coordinate system to an observation reference frame. Beam and Earth
        /// give World, Instrument gives Instrument, and Ship gives Body; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private ReferenceFrame GetReferneceFrame(CoordinateSystemType coordSys)
        {
            switch (coordSys)
            {
                    case CoordinateSystemType.Beam:
                    case CoordinateSystemType.Earth:
                    return ReferenceFrame.World;

                    case CoordinateSystemType.Instrument:
                    return ReferenceFrame.Instrument;

                    case CoordinateSystemType.Ship:
                    return ReferenceFrame.Body;

                    default:
                    throw new ArgumentOutOfRangeException("coordSys", coordSys, null);
            }
        }

        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            return true;
        }
    }

    /// <summary>
    /// Forwards variable-leader sub-sentences to its own listeners. Pd0DecodeStrategy reads the
    /// leader's recording time for latency before forwarding it here.
    /// </summary>
    public class Pd0VarLeaderDecodeStrategy : TRdiDecodeStrategy
    {
        /// <summary>
        /// Create a new DecodeStrategy.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public Pd0VarLeaderDecodeStrategy(IUniqueName parent)
            : base(parent, "Pd0 Variable Leader", typeof(VarLeaderDataSentence))
        {

        }

        #region Serialization

        /// <summary>
        /// Create a xml element from this decoder
        /// </summary>
        /// <param name="name">XML element name</param>
        /// <returns>please add the type info at top level strategy</returns>
        public override XElement ToXElement(XName name)
        {
            XElement xElement = base.ToXElement(name);

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

        }

        #endregion

        /// <summary>
        /// Decodes the specified sentence.
        /// </summary>
        /// <param name="sentence">The sentence.</param>
        public void NewVarLeaderDataSentence(DataSentence sentence)
        {
            NotifyNewDataSentence(sentence);
        }

        /// <summary>
        /// Parses nothing. Data arrives only through NewVarLeaderDataSentence.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            return true;
        }
    }
}
