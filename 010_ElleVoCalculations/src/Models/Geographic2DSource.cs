/*
 * Wraps a 2D geographic position source. Each incoming observation is checked for validity and
 * corrected by the configured lever-arm offset, using heading and pitch/roll looked up at the
 * observation's system time. The result is returned as a corrected observation, and IsValid
 * follows both the raw and the corrected position. Setting a base observation computes the elapsed
 * time, range and bearing from the base to the current corrected position, and publishes them into
 * two child data sources. The configuration round-trips through a "Config" XML child.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Represents a horizontal positional source in 2D.
    /// </summary>
    public class Geographic2DSource : ObservationSource<Geographic2DObservation>
    {
        /// <summary>
        /// Both delta sources are created in the constructor as children of the base class's
        /// comparison data source, and UpdateComparison publishes into them.
        /// </summary>
        private readonly DataSource<TimeSpanObservation> deltaTimeDataSource;
        private readonly DataSource<DistanceAngleObservation> deltaDistanceDataSource;
        /// <summary>
        /// Queried by observation system time in GetCorrectedObservation; a lookup may return null.
        /// </summary>
        private readonly ObservationProvider<HeadingObservation> headingDataProvider;
        private readonly ObservationProvider<PitchRollObservation> pitchRollDataProvider;

        /// <summary>
        /// Constructs an instance of Geographic2DSource.
        /// </summary>
        /// <param name="id">The unique ID for this object.</param>
        /// <param name="observationStrategy">Observation strategy. Must be a 2D strategy.</param>
        /// <param name="headingDataProvider">Underlying data source for heading.</param>
        /// <param name="pitchRollDataProvider">Underlying data source for pitch and roll.</param>
        public Geographic2DSource(Guid id, IObservationStrategy<Geographic2DObservation> observationStrategy, ObservationProvider<HeadingObservation> headingDataProvider, ObservationProvider<PitchRollObservation> pitchRollDataProvider)
            : base(id, observationStrategy)
        {
            this.headingDataProvider = headingDataProvider;
            this.pitchRollDataProvider = pitchRollDataProvider;
            // Default configuration until FromXElement replaces it with the one read from the
            // "Config" child.
            Configuration = new Position3DConfiguration();
            deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta Time");
            deltaDistanceDataSource = ComparisonDataSource.AddChild<DistanceAngleObservation>("Delta", "Delta");
        }

        /// <summary>
        /// Generate an XML element to store the components of this object.
        /// </summary>
        /// <param name="name">The name to use for this XML element.</param>
        /// <returns>An XML element containing all of the components of this object.</returns>
        public override XElement ToXElement(XName name)
        {
            // The base class builds the element first, and the configuration is appended as
            // "Config", which is the name FromXElement reads back.
            XElement item = base.ToXElement(name);
            item.Add(Configuration.ToXElement("Config"));

            return item;
        }

        public override void FromXElement(XElement xElement)
        {
            // Base state is restored before the configuration, mirroring the order used in
            // ToXElement.
            base.FromXElement(xElement);

            XElement configElement = xElement.Element("Config");
            Configuration = new Position3DConfiguration(configElement);
        }

        /// <summary>
        /// Gets or sets the the current configuration.
        /// </summary>
        public Position3DConfiguration Configuration { get; set; }

        /// <summary>
        /// Assigned only through SetBaseObservation.
        /// </summary>
        public Geographic2DObservation BaseObservation { get; private set; }

        /// <summary>
        /// DeltaTime, DeltaDistance and DeltaAngle change only in UpdateComparison, and only when
        /// both observations are valid; otherwise they keep their previous values.
        /// </summary>
        public TimeSpan DeltaTime { get; private set; }

        public Length DeltaDistance { get; private set; }

        public Angle DeltaAngle { get; private set; }

        public DataSource<DistanceAngleObservation> DeltaDataSource { get { return deltaDistanceDataSource; } }

        public CorrectedObservation<Geographic2DObservation> GetCorrectedObservation(Geographic2DObservation item)
        {
            // Both rotations are matched to the observation's own system time, not to the current
            // time.
            var pitchRoll = pitchRollDataProvider.GetObservation(item.SystemTime);
            var heading = headingDataProvider.GetObservation(item.SystemTime);

            // Heading is required.
            if (heading == null && !Configuration.Offset.IsEmpty)
                return null;

            // A missing heading is tolerated only when the offset is empty; without rotations the
            // body state carries just the position.
            var body = new BodyState();
            body.SetGeographic2DObservation(item);

            if (heading != null)
                body.SetHeadingObservation(heading);
            if (pitchRoll != null)
                body.SetPitchRollObservation(pitchRoll);

            var leverArm = new LeverArm()
            {
                Offset = new Engineering3D(Configuration.Offset),
                SigmaOffset = new Engineering3D(Configuration.SigmaOffsets)
            };

            // Derives a new body state from the observed position, the configured offset and its
            // sigma, and whatever rotations were set; its position becomes the corrected value.
            var newBodyState = LeverArmCalc.CalculateReverseLeverArm(body, leverArm, true);

            Geographic2DObservation newPosition = newBodyState.GetGeographic2DObservation();

            var obsCor = new CorrectedObservation<Geographic2DObservation>(item, newPosition, this);
            // The rotations used are kept on the result, and either may be null.
            obsCor.Rotations = new Rotations() { HeadingObservation = heading, PitchRollObservation = pitchRoll };
            return obsCor;
        }

        /// <summary>
        /// An invalid raw observation clears IsValid and yields null. Otherwise IsValid reflects
        /// the corrected position, which is false when correction returned null, but the corrected
        /// observation is still returned.
        /// </summary>
        public override CorrectedObservation<Geographic2DObservation> ProcessNewObservation(Geographic2DObservation item)
        {
            if(IsObservationValid(item))
            {
                var cor = GetCorrectedObservation(item);
                IsValid = IsObservationValid(cor?.Corrected);
                return cor;
            }
            else
            {
                IsValid = false;
                return null;
            }
        }

        private static bool IsObservationValid(Geographic2DObservation observation)
        {
            // A null observation counts as invalid, so null-conditional results can be passed
            // straight in.
            return observation != null && observation.Geographic2D.IsValid;
        }

        private void UpdateComparison(Geographic2DObservation currentObs, Geographic2DObservation baseObs)
        {
            if (currentObs == null || !currentObs.Geographic2D.IsValid || baseObs == null || !baseObs.Geographic2D.IsValid)
                return;

            // Positive when the current observation is later than the base.
            DeltaTime = currentObs.SystemTime - baseObs.SystemTime;

            // Geodesic inverse problem from the base position to the current one, giving range and
            // bearing.
            var rb = Geodesy.Instance.Working.Inverse(baseObs.Geographic2D, currentObs.Geographic2D);

            DeltaDistance = rb.Range;
            DeltaAngle = rb.Bearing;

            // Publish the observations
            var compareTime = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));
            // Both observations are stamped with the later of the two times; for example, base at
            // 10 s and current at 12 s publish at 12 s.
            deltaTimeDataSource.Publish(new TimeSpanObservation(compareTime, DeltaTime));
            deltaDistanceDataSource.Publish(new DistanceAngleObservation(compareTime, rb.Range, rb.Bearing));
        }

        public override void SetBaseObservation(Geographic2DObservation value)
        {
            BaseObservation = value;
            // Compares against the current corrected observation; if none exists yet, the guard in
            // UpdateComparison skips publishing.
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }
    }
}
