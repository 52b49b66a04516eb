/*
 * Moves a simulated vessel from its center along a heading at constant speed. It publishes noisy
 * position, horizontal velocity, heading, bearing and an AIS position report serialized as JSON.
 * On each tick DoSimulation advances the center by the distance covered since the previous elapsed
 * time. Each stream is then published only once its own interval has passed since its last
 * publication, so the streams run at different rates. Gaussian noise scaled by Sigma and
 * SigmaVelocity is added to position and velocity, and the Launch methods arm a one-shot outlier
 * for the next publication. Settings are clamped or normalized when assigned and round-trip
 * through XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using System.Diagnostics;
using Caliburn.Micro;
using ElleVo.Acoustics;
using ElleVo.Common;
using ElleVo.Common.Ais;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance;
using ElleVo.NavViewCore.Observations;
using Angle = ElleVo.Common.Units.Angle;
using Length = ElleVo.Common.Units.Length;
using Newtonsoft.Json;


namespace ElleVo.Simulation.Models
{
    internal class SimulatedGeographic2DTrajectory : SimulationStrategyBase,
        IVelocityHorizontalConfiguration,
        IRotation1DCorrection, IScale1DCorrection,
        IAcceptCoordinates
    {
        public const string DefaultName = "Simulated Trajectory";
        public const string DefaultTypeName = "Position";

        #region FIELDS
        private ElleVo.NavViewCore.Observations.Geographic2DDataSource geo2DDataSource;
        private DataSource<HeadingObservation> headingDS;
        private DataSource<VelocityHorizontalObservation> velocityDS;
        private DataSource<HeadingObservation> bearingDS;
        private DataSource<StringObservation> jsonAisDS;
        /// <summary>
        /// Elapsed seconds at the previous tick. DoSimulation moves by the difference, so elapsed
        /// is treated as cumulative time.
        /// </summary>
        private double prevElapsedSeconds;
        /// <summary>
        /// Scale factors for the current center latitude, refreshed by the Center setter and used
        /// to convert metre offsets to degrees.
        /// </summary>
        private double metersPerDegreeLat;
        private double metersPerDegreeLon;
        private GaussianRandom gaussianRandom;

        private Geographic2D center;
        private Speed speed;
        private Angle velocityMisalignment;
        private double velocityScale;
        private Angle heading;
        private Angle bearing;
        private Length sigma;
        private Length positionOutlierMagnitude;
        private Speed velocityOutlierMagnitude;
        private Speed sigmaVelocity;
        private Angle mountingAngle;
        private Angle headingCorrection;
        private double scaleCorrection;
        /// <summary>
        /// Time of the last publication of each stream, compared against TimeController.SystemNow.
        /// Each starts at zero, so a stream first publishes once SystemNow exceeds its interval.
        /// </summary>
        private TimeSpan positionUpdateTime;
        private TimeSpan headingUpdateTime;
        private TimeSpan velocityUpdateTime;
        /// <summary>
        /// One-shot flags, set by the Launch methods and cleared after the next publication of that
        /// stream.
        /// </summary>
        private bool lanchVelocityOutlier = false;
        private bool launchPositionOutlier = false;
        #endregion

        private static readonly Speed DefaultSpeed = Speed.FromMetersPerSecond(2);
        private static readonly Length DefaultSigma = Length.FromMetres(1.0);
        private static readonly Speed DefaultSigmaVelocity = Speed.FromMetersPerSecond(0.1);
        /// <summary>
        /// Base tick period. The position, heading and velocity intervals are checked separately
        /// inside DoSimulation.
        /// </summary>
        public static readonly TimeSpan BaseInterval = TimeSpan.FromSeconds(0.1);
        public static readonly TimeSpan DefaultPositionInterval = TimeSpan.FromSeconds(3.5);
        public static readonly TimeSpan DefaultHeadingInterval = TimeSpan.FromSeconds(0.5);
        public static readonly TimeSpan DefaultVelocityInterval = TimeSpan.FromSeconds(0.2);

        #region CONSTRUCTORS
        /// <summary>
        /// Defaults are set through the properties so clamping and normalization apply. The
        /// Gaussian generator is seeded from the tick count, so runs differ. The parent data source
        /// must exist before the geographic, heading, velocity, bearing and AIS JSON children are
        /// added. ViewConfigurationContext returns this instance.
        /// </summary>
        public SimulatedGeographic2DTrajectory()
            : base()
        {
            TypeName = DefaultTypeName;
            Interval = BaseInterval;
            HeadingInterval = DefaultHeadingInterval;
            PositionInterval = DefaultPositionInterval;
            VelocityInterval = DefaultVelocityInterval;

            var random = new Random(Environment.TickCount);
            gaussianRandom = new GaussianRandom(random);

            Id = Guid.NewGuid();
            Name = DefaultName;

            Sigma = DefaultSigma;
            Center = Geographic2D.Default;
            Speed = DefaultSpeed;
            heading = Angle.FromDegrees(0);
            bearing = Angle.FromDegrees(0);
            VelocityMisalignment = Angle.FromDegrees(45);
            VelocityScale = 1;

            MountingAngle = Angle.Empty;
            HeadingCorrection = Angle.Empty;
            ScaleCorrection = 1;
            SigmaVelocity = DefaultSigmaVelocity;

            PositionOutlierMagnitude = Length.FromMetres(100);
            VelocityOutlierMagnitude = Speed.FromMetersPerSecond(100);

            DataSource = DataSourceFactory.Create(this);

            // Geographic2D
            geo2DDataSource = Geographic2DDataSource.Create(this.Id, "Geo2D",
                () => Geodesy.Instance.Working);
            DataSource.AddChild(geo2DDataSource);

            // Heading
            headingDS = DataSource.AddChild<HeadingObservation>("Heading");

            // Velocity
            velocityDS = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal", "Horizontal Velocity");

            // Bearing
            bearingDS = DataSource.AddChild<HeadingObservation>("Bearing");

            // Ais Json,
            jsonAisDS = DataSource.AddChild<StringObservation>("AisJson");

            DataSource.ViewConfigurationContext = () => this;
        }

        /// <summary>
        /// Chains to the default constructor for defaults, applies base settings with FromXElement,
        /// then reads each saved value with a fallback. The intervals are read as tick counts,
        /// matching ToXElement.
        /// </summary>
        public SimulatedGeographic2DTrajectory(XElement element)
          : this()
        {
            FromXElement(element);
            Interval = BaseInterval;
            PositionInterval = TimeSpan.FromTicks(element.GetElementValue<long>("PositionIntervalTicks", DefaultPositionInterval.Ticks));
            HeadingInterval = TimeSpan.FromTicks(element.GetElementValue<long>("HeadingIntervalTicks", DefaultHeadingInterval.Ticks));
            VelocityInterval = TimeSpan.FromTicks(element.GetElementValue<long>("VelocityIntervalTicks", DefaultVelocityInterval.Ticks));
            Center = new Geographic2D(element.Element("Center"));
            Speed = new Speed(element.Element("Speed"), DefaultSpeed);
            Heading = new Angle(element.Element("Heading"), 0);
            Bearing = new Angle(element.Element("Bearing"), 0);
            Sigma = new Length(element.Element("Sigma"), DefaultSigma);
            VelocityMisalignment = (Angle?)new Angle(element.Element("VelocityMisalignment")) ?? Angle.FromDegrees(45);
            VelocityScale = element.GetElementValue<double>("VelocityScale", 1);
            HeadingCorrection = new Angle(element.Element("HeadingCorrection"), 0);
            MountingAngle = new Angle(element.Element("MountingAngle"), 0);
            ScaleCorrection = element.GetElementValue<double>("ScaleCorrection", 1);
            SigmaVelocity = new Speed(element.Element("SigmaVelocity"), DefaultSigmaVelocity);
            PositionOutlierMagnitude = new Length(element.Element("PositionOutlierMagnitude"), Length.FromMetres(100));
            VelocityOutlierMagnitude = new Speed(element.Element("VelocityOutlierMagnitude"), Speed.FromMetersPerSecond(100));

            // The data-source tree is built again after loading. It replaces the tree from the
            // chained constructor and reads this.Id as it stands at this point.
            DataSource = DataSourceFactory.Create(this);

            // Geographic2D
            geo2DDataSource = Geographic2DDataSource.Create(this.Id, "Geo2D",
                () => Geodesy.Instance.Working);
            DataSource.AddChild(geo2DDataSource);

            // Heading
            headingDS = DataSource.AddChild<HeadingObservation>("Heading");

            // Velocity
            velocityDS = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal");

            // Bearing
            bearingDS = DataSource.AddChild<HeadingObservation>("Bearing");

            // Ais Json,
            jsonAisDS = DataSource.AddChild<StringObservation>("AisJson");

            DataSource.ViewConfigurationContext = () => this;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Intervals are written as raw tick counts and the two scale factors as plain numbers.
        /// Each element written here is read back by the XML constructor.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(
                Center.ToXElement("Center"),
                Speed.ToXElement("Speed"),
                Heading.ToXElement("Heading"),
                Bearing.ToXElement("Bearing"),
                Sigma.ToXElement("Sigma"),
                VelocityMisalignment.ToXElement("VelocityMisalignment"),
                new XElement("VelocityScale", VelocityScale),
                HeadingCorrection.ToXElement("HeadingCorrection"),
                MountingAngle.ToXElement("MountingAngle"),
                new XElement("ScaleCorrection", ScaleCorrection),
                SigmaVelocity.ToXElement("SigmaVelocity"),
                PositionOutlierMagnitude.ToXElement("PositionOutlierMagnitude"),
                VelocityOutlierMagnitude.ToXElement("VelocityOutlierMagnitude"),
                new XElement("PositionIntervalTicks", PositionInterval.Ticks),
                new XElement("HeadingIntervalTicks", HeadingInterval.Ticks),
                new XElement("VelocityIntervalTicks", VelocityInterval.Ticks)
            );
            return element;
        }

        public TimeSpan PositionInterval { get; set; }
        public TimeSpan HeadingInterval { get; set; }
        public TimeSpan VelocityInterval { get; set; }

        public Geographic2D Center
        {
            get { return center; }
            set
            {
                center = value;
                // Recomputed on each assignment, including every tick in which DoSimulation moves
                // the center.
                Geodesy.Instance.Working.MetersPerDegree(center.Lat.DecimalDegrees, ref metersPerDegreeLat, ref metersPerDegreeLon);
            }
        }
        private static readonly Speed MaxSpeed = Speed.FromKilometersPerHour(100);
        public Speed Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                // Clamped between zero and the circle model's 100 km/h limit, so a negative speed
                // becomes zero.
                speed = speed.Clamp(Speed.Zero, SimulatedGeographic2DCircle.MaxSpeed);
            }
        }

        public Angle VelocityMisalignment
        {
            get { return velocityMisalignment; }
            set
            {
                velocityMisalignment = value;
            }
        }

        public double VelocityScale
        {
            get { return velocityScale; }
            set
            {
                velocityScale = value;
            }
        }


        public Angle Heading
        {
            get { return heading; }
            set
            {
                // Stored through NormalizePositive. DoSimulation uses it as the direction of
                // travel, and the heading stream publishes it.
                heading = value.NormalizePositive();
            }
        }

        public Angle Bearing
        {
            get { return bearing; }
            set
            {
                // Bearing never affects motion. It is published on the bearing stream and as the
                // AIS course over ground.
                bearing = value.NormalizePositive();
            }
        }

        public Length Sigma
        {
            get { return sigma; }
            set
            {
                sigma = value;
                // Limits the standard deviation of the position noise to 0–100 m.
                sigma = sigma.Clamp(Length.FromMetres(0), Length.FromMetres(100));
            }
        }

        public Length PositionOutlierMagnitude
        {
            get { return positionOutlierMagnitude; }
            set
            {
                positionOutlierMagnitude = value;
            }
        }

        public Speed VelocityOutlierMagnitude
        {
            get { return velocityOutlierMagnitude; }
            set
            {
                velocityOutlierMagnitude = value;
            }
        }
        
        public Speed SigmaVelocity
        {
            get { return sigmaVelocity; }
            set
            {
                sigmaVelocity = value;
                // Limits the standard deviation of the velocity noise to 0–100 m/s.
                sigmaVelocity = sigmaVelocity.Clamp(Speed.FromMetersPerSecond(0), Speed.FromMetersPerSecond(100));
            }
        }

        public Angle MountingAngle
        {
            get { return mountingAngle; }
            set { mountingAngle = value.Normalize(); }
        }

        public Angle HeadingCorrection
        {
            get { return headingCorrection; }
            set { headingCorrection = value.Normalize(); }
        }

        public double ScaleCorrection
        {
            get { return scaleCorrection; }
            set
            {
                scaleCorrection = value;
                // Limited to the range 0–50.
                scaleCorrection = scaleCorrection.Clamp(0, 50);
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            // Position
            var distance = Length.FromMetres(speed.MetresPerSecond * (elapsed.TotalSeconds - prevElapsedSeconds));
            // Storing elapsed here makes the distance above cover only the step since the previous
            // tick. Example: at 2 m/s, elapsed 10.3 s after 10.2 s gives 0.2 m.
            prevElapsedSeconds = elapsed.TotalSeconds;
            // Without a valid heading the center stays put, the east velocity is 0 and the north
            // velocity is speed.Value.
            var velE = 0.0;
            var velN = speed.Value;
            if (heading.IsValid)
            {
                // Solves the geodetic direct problem from the center along the heading. Assigning
                // through Center also refreshes the per-degree factors.
                Center = Geodesy.Instance.Working.Direct(Center, distance, heading);
                // The velocity is rotated by VelocityMisalignment and divided by VelocityScale.
                // Example: 2 m/s, heading 0, misalignment 45° and scale 1 give about 1.414 m/s
                // east and 1.414 m/s north.
                velE = speed.MetresPerSecond * Math.Sin(heading.Radians + VelocityMisalignment.Radians) * (1 / velocityScale);
                velN = speed.MetresPerSecond * Math.Cos(heading.Radians + VelocityMisalignment.Radians) * (1 / velocityScale);
            }

            var systemNow = TimeController.SystemNow;
            Latitude lat = Latitude.Empty;
            Longitude lon = Longitude.Empty;

            // Speed

            if (systemNow - velocityUpdateTime > VelocityInterval)
            {
                // An armed outlier replaces the east component with VelocityOutlierMagnitude and
                // sends the north component without noise, then disarms.
                if (lanchVelocityOutlier)
                {
                    velocityDS.Publish(new VelocityHorizontalObservation(systemNow, ReferenceFrame.Geographic,
                        VelocityOutlierMagnitude, Speed.FromMetersPerSecond(velN),
                        SigmaVelocity, SigmaVelocity));
                    lanchVelocityOutlier = false;
                }
                else
                {
                    // Normal case: independent Gaussian noise scaled by SigmaVelocity is added to
                    // each component, and SigmaVelocity is reported as both standard deviations.
                    var obs = new VelocityHorizontalObservation(systemNow, ReferenceFrame.Geographic,
                        Speed.FromMetersPerSecond(velE + SigmaVelocity.MetresPerSecond * gaussianRandom.NextGaussian()),
                        Speed.FromMetersPerSecond(velN + SigmaVelocity.MetresPerSecond * gaussianRandom.NextGaussian()),
                        SigmaVelocity, SigmaVelocity);
                    velocityDS.Publish(obs);
                }
                // Reset only when something was published, so the interval measures the gap
                // between publications.
                velocityUpdateTime = systemNow;
            }

            // Geographic2D Position
            if (systemNow - positionUpdateTime > PositionInterval)
            {
                if (launchPositionOutlier)
                {
                    // Position outlier: latitude is shifted by PositionOutlierMagnitude through
                    // the latitude factor without noise, while longitude still gets normal noise.
                    lat = Center.Lat + PositionOutlierMagnitude.Metres * metersPerDegreeLat;
                    lon = Center.Lon + gaussianRandom.NextGaussian() * sigma.Metres * metersPerDegreeLon;
                    geo2DDataSource.Publish(new Geographic2DObservation(
                        systemNow, lat, lon, Sigma, Sigma, Geodesy.Instance.Working.Geog2DCrsCode));
                    launchPositionOutlier = false;
                }
                else
                {
                    // Normal case: Gaussian noise of Sigma metres on both axes, converted through
                    // the per-degree factors.
                    lat = Center.Lat + gaussianRandom.NextGaussian() * sigma.Metres * metersPerDegreeLat;
                    lon = Center.Lon + gaussianRandom.NextGaussian() * sigma.Metres * metersPerDegreeLon;
                    geo2DDataSource.Publish(new Geographic2DObservation(
                        systemNow, lat, lon, Sigma, Sigma, Geodesy.Instance.Working.Geog2DCrsCode));
                }
                positionUpdateTime = systemNow;

                // The AIS report carries the same noisy latitude and longitude just published, so
                // it goes out at the position interval. Course comes from Bearing, speed over
                // ground is in metres per second, and the identity fields are fixed values.
                var aisPositionReportClassA = new AisPositionReportClassA
                {
                    Accuracy = true,
                    Cog = Bearing.DecimalDegrees,
                    Hdg = Heading.DecimalDegrees,
                    Latitude = lat.DecimalDegrees,
                    Longitude = lon.DecimalDegrees,
                    ManeuverIndicator = ManeuverIndicator.NotAvailable,
                    MessageType = 3,
                    RepeatIndicator = 0,
                    Mmsi = 12345,
                    NavigationStatus = AisNavigationStatus.UnderwayUsingEngine,
                    RadioStatus = 0,
                    Rot = 0.1,
                    Sog = speed.MetresPerSecond,
                    TimeStamp = (uint)TimeController.UtcNow.Second,
                    UtcTime = TimeController.UtcNow
                };

                // Serialized with Json.NET and published as a string observation on the AIS JSON
                // stream.
                var aisJson = JsonConvert.SerializeObject(aisPositionReportClassA);
                var stringObservation = new StringObservation(systemNow, aisJson);
                jsonAisDS.Publish(stringObservation);
            }

            // Heading
            if (systemNow - headingUpdateTime > HeadingInterval)
            {
                // Heading and bearing share HeadingInterval and the same time stamp.
                headingDS.Publish(new HeadingObservation(systemNow, Angle.FromDegrees(heading.DecimalDegrees).NormalizePositive()));
                headingUpdateTime = systemNow;
                bearingDS.Publish(new HeadingObservation(systemNow,
                                  Angle.FromDegrees(bearing.DecimalDegrees).NormalizePositive()));
            }

            OnPropertyChanged("Updated");
        }

        /// <summary>
        /// Arms an outlier that the next velocity publication consumes. Repeated calls before then
        /// still produce only one outlier.
        /// </summary>
        internal void LaunchVelocityOutlier()
        {
            lanchVelocityOutlier = true;
        }

        /// <summary>
        /// Arms an outlier that the next position publication consumes.
        /// </summary>
        internal void LaunchPositionOutlier()
        {
            launchPositionOutlier = true;
        }
        #endregion

        #region Interface properties

        public Angle SigmaHeadingCorrection { get; set; }

        public string DisplayName { get { return Name; } }
        public IReadOnlyList<IAcceptCoordinates> Children { get; }
        /// <summary>
        /// Valid single coordinates are accepted. The list overload refuses every list.
        /// </summary>
        public bool CanProcess(Projected2D coordinate)
        {
            return coordinate.IsValid;
        }

        public void Process(Projected2D coordinate)
        {
            // Goes through the setter, so the per-degree factors follow the picked location before
            // NotifyConfigChanged.
            Center = coordinate.ToGeographic2D();
            NotifyConfigChanged();

        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {
        }

        #endregion
    }
}
