/*
 * Turns split iXblue INS sentences into typed sentence objects and publishes observations from
 * them. Decode routes each sentence by its tokens, keeps the newest object of each kind in a
 * property, and for heading, attitude, position, speed, heave and depth sentences calls a Publish
 * method. Each Publish method reads the newest primary sentence and the newest stored sigma
 * sentence, and pushes observations into child sources of one parent DataSource built in the
 * constructor. The reprojector from UpdateReprojector is handed to the position-bearing sentences,
 * so it must be set before those sentences arrive.
 */
namespace ElleVo.IO.IxBlueIns.Models
{
    using System;
    using System.Linq;
    using System.Diagnostics;

    using Common.Coordinates;
    using Common.Units;
    using Common.Helpers;

    using Geodetics;

    using DataSentences;
    using LocalizedResources;

    using NavViewCore.Observations;

    public class RealTimeData
    {
        /// <summary>
        /// Receives positions in the working CRS; it is built with Geographic2DDataSource.Create
        /// rather than AddChild, then attached to the parent by hand.
        /// </summary>
        private readonly Geographic2DDataSource geographic2DDataSource;
        /// <summary>
        /// Receives the position as given by the sentence's InsWorking value, alongside the
        /// working-CRS copy.
        /// </summary>
        private readonly DataSource<Geographic2DObservation> insWorkingDataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        /// <summary>
        /// Depth is published as an ElevationObservation, on a source separate from the altitude
        /// one.
        /// </summary>
        private readonly DataSource<ElevationObservation> depthDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        private readonly DataSource<VelocityHorizontalObservation> velocityHorizontalDataSource;
        private readonly DataSource<VelocityVerticalObservation> velocityVerticalDataSource;
        private readonly DataSource<HeaveObservation> heaveDataSource;
        private readonly DataSource<SurgeSwayObservation> surgeSwayDataSource;
        /// <summary>
        /// Replaced by UpdateReprojector and passed to POSITI, GPSIN_, GP2IN_ and USBIN_ sentences
        /// when they are built.
        /// </summary>
        private IReprojector reprojector;

        /// <summary>
        /// Sets defaults and the reprojector first, then builds the parent DataSource and adds one
        /// child per observation type.
        /// </summary>
        public RealTimeData(Guid parentId, IxBlueInsConfig config)
        {
            this.UseSentenceTime = false;
            this.Latency         = TimeSpan.Zero;

            // Called before the data sources exist, because it only depends on config and the
            // global geodesy settings.
            this.UpdateReprojector(config);

            // The parent source's unique name is derived from parentId, so two instances with the
            // same parent id get the same name.
            this.DataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(parentId, "INS", "INS"));
            // The lambda reads the current working geodesy each time it is called, not once here.
            this.geographic2DDataSource                              = Geographic2DDataSource.Create(parentId, "Geographic2DObservation",
                                                                                                     () => Geodesy.Instance.Working, "Working");
            this.DataSource.AddChild(this.geographic2DDataSource);
            this.insWorkingDataSource                                = this.DataSource.AddChild<Geographic2DObservation>("Geo2D-InsWorkingCrs");
            this.elevationDataSource                                 = this.DataSource.AddChild<ElevationObservation>("ElevationObservation", Strings.Elevation);
            this.depthDataSource                                     = this.DataSource.AddChild<ElevationObservation>("Depth", "Depth");
            this.pitchRollDataSource                                 = this.DataSource.AddChild<PitchRollObservation>("PitchRollObservation", Strings.PitchRoll);
            this.headingDataSource                                   = this.DataSource.AddChild<HeadingObservation>("HeadingObservation", Strings.Heading);
            this.velocityHorizontalDataSource                        = this.DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontalObservation", Strings.VelocityHorizontal);
            this.velocityVerticalDataSource                          = this.DataSource.AddChild<VelocityVerticalObservation>("VelocityVerticalObservation", Strings.VelocityVertical);
            this.heaveDataSource                                     = this.DataSource.AddChild<HeaveObservation>("HeaveObservation", Strings.Heave);
            this.surgeSwayDataSource                                 = this.DataSource.AddChild<SurgeSwayObservation>("SurgeSwayObservation", Strings.SurgeSway);
        }

        public bool UseSentenceTime { get; set; }

        /// <summary>
        /// Copied onto every sentence as it is decoded, so a change only affects sentences decoded
        /// after it.
        /// </summary>
        public TimeSpan Latency
        {
            get;
            set;
        }

        /// <summary>
        /// The root of the observation tree. Consumers subscribe to its children, which are all
        /// added in the constructor.
        /// </summary>
        public DataSource DataSource { get; private set; }

        /// <summary>
        /// This property and each sentence property below hold the newest sentence of its kind.
        /// Each is null until that kind is first decoded, and is overwritten by every later one.
        /// </summary>
        public NmeaHdt                           HdtDataSentence                  { get; private set; }

        public TextConfigSentence                TextConfigSentence               { get; private set; }

        /// <summary>
        /// Status and sigma sentences are only stored. The sigma ones are read later as
        /// uncertainties by the Publish methods.
        /// </summary>
        public AlgorithmStatusDataSentence       AlgStsDataSentence               { get; private set; }
        public SensorStatusDataSentence          SorStsDataSentence               { get; private set; }
        public StatusDataSentence                StatusDataSentence               { get; private set; }

        public IxSeaAttitudeDataSentence         IxSeaAttitudeDataSentence        { get; private set; }
        public IxSeaPositionDataSentence         IxSeaPositionDataSentence        { get; private set; }
        public IxSeaSpeedDataSentence            IxSeaSpeedDataSentence           { get; private set; }
        public IxSeaHeaveDataSentence            IxSeaHeaveDataSentence           { get; private set; }
        public IxSeaSigmaHRPDataSentence         IxSeaSigmaHRPDataSentence        { get; private set; }
        public IxSeaSigmaPositionDataSentence    IxSeaSigmaPositionDataSentence   { get; private set; }
        public IxSeaSigmaSpeedDataSentence       IxSeaSigmaSpeedDataSentence      { get; private set; }
        public IxSeaTimeDataSentence             IxSeaTimeDataSentence            { get; private set; }

        public IxSeaLogDataDataSentence          IxSeaLogDataDataSentence         { get; private set; }
        public IxSeaRawLogDataSentence           IxSeaRawLogDataSentence          { get; private set; }
        public IxSeaLogWaterDataDataSentence     IxSeaLogWaterDataDataSentence    { get; private set; }
        public IxSeaGps1DataSentence             IxSeaGps1DataSentence            { get; private set; }
        public IxSeaGps2DataSentence             IxSeaGps2DataSentence            { get; private set; }
        public IxSeaDepthDataDataSentence        IxSeaDepthDataDataSentence       { get; private set; }
        public IxSeaUsblDataSentence             IxSeaUsblDataSentence            { get; private set; }

        public IxSeaUtcDataSentence              IxSeaUtcDataSentence             { get; private set; }

        /// <summary>
        /// Builds a reprojector from the CRS whose code matches config.Geodetic2dCRS to the working
        /// geographic 2D CRS. If that throws for any reason, it returns a placeholder instead.
        /// </summary>
        private static IReprojector GetReprojector(IxBlueInsConfig config)
        {
            try
            {
                // FirstOrDefault yields null when no available CRS has the configured code, and
                // that null is passed straight to the factory.
                return ReprojectorFactory.CreateFromCrs(Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == config.Geodetic2dCRS),
                                                        Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);
            }
            catch
            {
                // The catch-all keeps construction and UpdateReprojector from failing on bad
                // geodesy settings. It falls back to a reprojector that maps every input to
                // Geographic2D.Invalid.
                Trace.WriteLine($"Cannot create reprojector from {config.Geodetic2dCRS} to working for realtime data");
                return new Reprojector(o => Geographic2D.Invalid,
                                         config.Geodetic2dCRS, 
                                         Geodesy.Instance.Working.Geog2DCrsCode, 
                                         "Placeholder reprojector for invalid geodesy settings");
            }
        }

        /// <summary>
        /// Sentences decoded after this call use the new reprojector. Sentences already stored keep
        /// whatever they computed when they were built.
        /// </summary>
        public void UpdateReprojector(IxBlueInsConfig config)
        {
            this.reprojector = GetReprojector(config);
        }

        /// <summary>
        /// The first token picks the sentence family. For $PIXSE the second token picks the type,
        /// so such inputs need at least two tokens. Unrecognised sentences are ignored, and the
        /// method returns true for every input.
        /// </summary>
        public bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // An HDT heading is published straight away, using the newest STDHRP sigma if one has
            // already arrived.
            if (NmeaHdt.ThisIsMe(split[0]))
            {
                this.HdtDataSentence = new NmeaHdt(systemTime, split) { Latency = this.Latency, Data = data };

                this.PublishHeadingObservation();
            }
            else if (split[0] == "$PIXSE")
            {
                // Types are matched by exact six-character tokens, some padded with underscores,
                // such as SPEED_ and TIME__. Any other token falls through with nothing stored.
                switch (split[1])
                {
                    case "ALGSTS":
                        this.AlgStsDataSentence = new AlgorithmStatusDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "SORSTS":
                        this.SorStsDataSentence = new SensorStatusDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "STATUS":
                        this.StatusDataSentence = new StatusDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "ATITUD":
                        this.IxSeaAttitudeDataSentence = new IxSeaAttitudeDataSentence(systemTime, split) { Latency = this.Latency, Data = data };

                        this.PublishPitchRollObservation();
                        break;

                    // The reprojector in use at this moment is applied. The newly stored sentence
                    // is then published as altitude and two positions.
                    case "POSITI":
                        this.IxSeaPositionDataSentence = new IxSeaPositionDataSentence(systemTime, split, this.reprojector) { Latency = this.Latency, Data = data };

                        this.PublishPositionObservation();
                        break;

                    case "SPEED_":
                        this.IxSeaSpeedDataSentence = new IxSeaSpeedDataSentence(systemTime, split) { Latency = this.Latency, Data = data };

                        this.PublishSpeedObservation();
                        break;

                    case "HEAVE_":
                        this.IxSeaHeaveDataSentence = new IxSeaHeaveDataSentence(systemTime, split) { Latency = this.Latency, Data = data };

                        this.PublishHeaveObservation();
                        break;

                    // Sigma sentences trigger no publishing. They only affect observations
                    // published after they arrive, so the first position after start-up carries
                    // invalid sigmas until STDPOS is seen.
                    case "STDHRP":
                        this.IxSeaSigmaHRPDataSentence = new IxSeaSigmaHRPDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "STDPOS":
                        this.IxSeaSigmaPositionDataSentence = new IxSeaSigmaPositionDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "STDSPD":
                        this.IxSeaSigmaSpeedDataSentence = new IxSeaSigmaSpeedDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "TIME__":
                        this.IxSeaTimeDataSentence = new IxSeaTimeDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "LOGIN_":
                        this.IxSeaLogDataDataSentence = new IxSeaLogDataDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "LOGDVL":
                        this.IxSeaRawLogDataSentence = new IxSeaRawLogDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    case "LOGWAT":
                        this.IxSeaLogWaterDataDataSentence = new IxSeaLogWaterDataDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;

                    // The GPS and USBL inputs get the reprojector but are only stored, not
                    // published.
                    case "GPSIN_":
                        this.IxSeaGps1DataSentence = new IxSeaGps1DataSentence(systemTime, split, this.reprojector) { Latency = this.Latency, Data = data };
                        break;

                    case "GP2IN_":
                        this.IxSeaGps2DataSentence = new IxSeaGps2DataSentence(systemTime, split, this.reprojector) { Latency = this.Latency, Data = data };
                        break;

                    case "DEPIN_":
                        this.IxSeaDepthDataDataSentence = new IxSeaDepthDataDataSentence(systemTime, split) { Latency = this.Latency, Data = data };

                        this.PublishDepthObservation();
                        break;

                    case "USBIN_":
                        this.IxSeaUsblDataSentence = new IxSeaUsblDataSentence(systemTime, split, this.reprojector) { Latency = this.Latency, Data = data };
                        break;

                    case "UTCIN_":
                        this.IxSeaUtcDataSentence = new IxSeaUtcDataSentence(systemTime, split) { Latency = this.Latency, Data = data };
                        break;
                }
            }

            // The caller cannot tell from this value whether the sentence was recognised.
            return true;
        }

        /// <summary>
        /// Publishes one POSITI sentence three ways: altitude, position in its InsWorking form, and
        /// position in working-CRS form. All three share one time stamp.
        /// </summary>
        private void PublishPositionObservation()
        {
            if (this.IxSeaPositionDataSentence != null)
            {
                // Altitude takes its sigma from the newest STDPOS. The value is Length.Invalid
                // when no STDPOS has been decoded yet.
                this.elevationDataSource.Publish(new ElevationObservation(this.IxSeaPositionDataSentence.ActualSystemTime, this.IxSeaPositionDataSentence.Altitude,
                                                                          this.IxSeaSigmaPositionDataSentence?.SigmaAltitude ?? Length.Invalid));

                // Latitude and longitude sigmas are expressed as lengths and reused unchanged for
                // both positions.
                this.insWorkingDataSource.Publish(new Geographic2DObservation(this.IxSeaPositionDataSentence.ActualSystemTime,
                                                                              this.IxSeaPositionDataSentence.InsWorking,
                                                                             this.IxSeaSigmaPositionDataSentence?.SigmaLatitude ?? Length.Invalid,
                                                                             this.IxSeaSigmaPositionDataSentence?.SigmaLongitude ?? Length.Invalid));

                // The working-CRS value comes from the sentence, which was built with the
                // reprojector. With the placeholder reprojector it is the invalid position.
                this.geographic2DDataSource.Publish(new Geographic2DObservation(this.IxSeaPositionDataSentence.ActualSystemTime,
                                                                                this.IxSeaPositionDataSentence.Working,
                                                                                this.IxSeaSigmaPositionDataSentence?.SigmaLatitude ?? Length.Invalid,
                                                                                this.IxSeaSigmaPositionDataSentence?.SigmaLongitude ?? Length.Invalid));
            }
        }

        /// <summary>
        /// Heading comes from HDT, but its sigma comes from the $PIXSE STDHRP sentence. The two are
        /// paired by arrival order, not by time.
        /// </summary>
        private void PublishHeadingObservation()
        {
            if (this.HdtDataSentence != null)
            {
                this.headingDataSource.Publish(new HeadingObservation(this.HdtDataSentence.ActualSystemTime, this.HdtDataSentence.Heading,
                                                                      this.IxSeaSigmaHRPDataSentence?.SigmaHeading ?? Angle.Invalid));
            }
        }

        /// <summary>
        /// Attitude is published with the newest STDHRP pitch and roll sigmas, or Angle.Invalid for
        /// each when STDHRP has not arrived.
        /// </summary>
        private void PublishPitchRollObservation()
        {
            if (this.IxSeaAttitudeDataSentence != null)
            {
                // Pitch goes through Inverse before publishing, while roll is passed as received.
                this.pitchRollDataSource.Publish(new PitchRollObservation(this.IxSeaAttitudeDataSentence.ActualSystemTime,
                                                                          this.IxSeaAttitudeDataSentence.Pitch.Inverse(), this.IxSeaAttitudeDataSentence.Roll,
                                                                          this.IxSeaSigmaHRPDataSentence?.SigmaPitch ?? Angle.Invalid, 
                                                                          this.IxSeaSigmaHRPDataSentence?.SigmaRoll ?? Angle.Invalid));
            }
        }

        /// <summary>
        /// One HEAVE_ sentence yields two observations with the same time: heave alone, and surge
        /// and sway together. Neither carries a sigma.
        /// </summary>
        private void PublishHeaveObservation()
        {
            if (this.IxSeaHeaveDataSentence != null)
            {
                this.heaveDataSource.Publish(new HeaveObservation(this.IxSeaHeaveDataSentence.ActualSystemTime, this.IxSeaHeaveDataSentence.Heave));
                this.surgeSwayDataSource.Publish(new SurgeSwayObservation(this.IxSeaHeaveDataSentence.ActualSystemTime, this.IxSeaHeaveDataSentence.Surge,
                                                                          this.IxSeaHeaveDataSentence.Sway));
            }
        }

        /// <summary>
        /// Publishes depth on the depth source after passing it through Inverse, so it fits the
        /// elevation-typed observation.
        /// </summary>
        private void PublishDepthObservation()
        {
            if (this.IxSeaDepthDataDataSentence != null)
            {
                // Depth reuses the STDPOS altitude sigma, the same one the altitude observation
                // uses.
                this.depthDataSource.Publish(new ElevationObservation(this.IxSeaDepthDataDataSentence.ActualSystemTime,
                                                                      this.IxSeaDepthDataDataSentence.Depth.Inverse(),
                                                                      this.IxSeaSigmaPositionDataSentence?.SigmaAltitude ?? Length.Invalid));
            }
        }

        /// <summary>
        /// One SPEED_ sentence yields a vertical velocity and a horizontal one. The horizontal one
        /// is in the geographic frame, with east before north.
        /// </summary>
        private void PublishSpeedObservation()
        {
            if (this.IxSeaSpeedDataSentence != null)
            {
                this.velocityVerticalDataSource.Publish(new VelocityVerticalObservation(this.IxSeaSpeedDataSentence.ActualSystemTime, 
                                                                                        this.IxSeaSpeedDataSentence.VelocityUp,
                                                                                        this.IxSeaSigmaSpeedDataSentence?.SigmaVelocityUp ?? Speed.Invalid));

                // The argument order is east then north for both values and sigmas. Swapping them
                // would exchange the axes.
                this.velocityHorizontalDataSource.Publish(new VelocityHorizontalObservation(this.IxSeaSpeedDataSentence.ActualSystemTime,
                                                                                            ReferenceFrame.Geographic,
                                                                                            this.IxSeaSpeedDataSentence.VelocityEast, 
                                                                                            this.IxSeaSpeedDataSentence.VelocityNorth,
                                                                        this.IxSeaSigmaSpeedDataSentence?.SigmaVelocityEast ?? Speed.Invalid,
                                                                        this.IxSeaSigmaSpeedDataSentence?.SigmaVelocityNorth ?? Speed.Invalid));
            }
        }
    }
}
