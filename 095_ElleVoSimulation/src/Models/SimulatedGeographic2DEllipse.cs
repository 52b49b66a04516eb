/*
 * Simulates a position source that moves around a rotated ellipse centred on a configurable
 * geographic point, and publishes noisy position, elevation, heading and speed observations. The
 * configuration properties clamp their values and raise config-change notifications. The Center
 * setter also caches the metres-per-degree factors that DoSimulation later uses to turn ellipse
 * offsets into latitude and longitude. The Guid constructor builds the data source tree, the
 * XElement constructor then overlays saved settings on those defaults, and ToXElement writes the
 * settings back. Each DoSimulation call derives the point on the ellipse from the elapsed time
 * alone, adds Gaussian noise and publishes to the child data sources.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Also accepts a single picked map coordinate as a new centre through IAcceptCoordinates.
    /// </summary>
    public class SimulatedGeographic2DEllipse : SimulationStrategyBase,
        IAcceptCoordinates, IDisposable
    {
        #region Constructors

        public const string DefaultName = "Simulated Ellipse";
        public const string DefaultTypeName = "Position";
        /// <summary>
        /// Cached by the Center setter from the working geodesy at the centre's latitude, and read
        /// by DoSimulation to scale metre offsets. They are only refreshed when Center actually
        /// changes.
        /// </summary>
        private double metersPerDegreeLat;
        private double metersPerDegreeLon;
        /// <summary>
        /// Clamp bounds shared by both axes and both standard deviations, so none of them can be
        /// negative or exceed 1e4 metres.
        /// </summary>
        private static readonly Length MinRadius = Length.FromMetres(0);
        private static readonly Length MaxRadius = Length.FromMetres(1e4);
        private static readonly Length DefaultRadius = Length.FromDistance(100.0);
        private static readonly Length DefaultStdDev = Length.FromMetres(.02);
        /// <summary>
        /// Speed assignments are clamped to this 0–100 km/h range.
        /// </summary>
        internal static readonly Speed MinSpeed = Speed.FromKilometersPerHour(0);
        internal static readonly Speed MaxSpeed = Speed.FromKilometersPerHour(100);
        internal static readonly Speed DefaultSpeed = Speed.FromMetersPerSecond(2);

        /// <summary>
        /// Supplies every noise sample. It is seeded from the tick count, so runs are not
        /// repeatable, and instances created within the same tick share a sequence.
        /// </summary>
        private GaussianRandom gaussianRandom;

        public SimulatedGeographic2DEllipse()
            : this(Guid.NewGuid())
        {
        }

        public SimulatedGeographic2DEllipse(Guid id)
        {
            Id = id;

            var seed = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(seed));

            TypeName = DefaultTypeName;
            Name = DefaultName;
            
            Center = Geographic2D.Default;
            SemiMajorAxis = DefaultRadius;
            // By default the minor axis is half the major axis, giving a visible ellipse rather
            // than a circle.
            SemiMinorAxis = DefaultRadius.Divide(2);
            Speed = DefaultSpeed;
            Rotation = Angle.FromDegrees(0);
            stdDev = DefaultStdDev;
            elevation = Length.EmptyElevation;
            elevStdDev = DefaultStdDev;
            CurrentGeographic2D = Geographic2D.Invalid;
            CurrentElevation = Length.Invalid;
            CurrentHeading = Angle.Invalid;

            // Builds the data source tree once per instance. The 1σ and 2σ position sources take
            // the geodesy as a lambda, so the working geodesy is read when they need it rather
            // than captured here.
            DataSource = DataSourceFactory.Create(this);
            geographic2DDataSource = Geographic2DDataSource.Create(Id,
                typeof(Geographic2DObservation).Name, () => Geodesy.Instance.Working, "1σ");
            DataSource.AddChild(geographic2DDataSource);
            geographic2D2SigmaDataSource = Geographic2DDataSource.Create(Id,
                "Geographic2D2Sigma", () => Geodesy.Instance.Working, "2σ");
            DataSource.AddChild(geographic2D2SigmaDataSource);
            elevationDataSource = DataSource.AddChild<ElevationObservation>(typeof(ElevationObservation).Name);
            headingDataSource = DataSource.AddChild<HeadingObservation>(typeof(HeadingObservation).Name);
            speedDataSource = DataSource.AddChild<SpeedObservation>("Speed", "Speed");
        }

        /// <summary>
        /// Runs the Guid constructor first, so every element missing from the XML keeps a default
        /// or falls back to the value passed alongside it.
        /// </summary>
        public SimulatedGeographic2DEllipse(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            Name = (string)element.Element("Name") ?? Name;
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            Center = new Geographic2D(element.Element("Center"));
            Speed = new Speed(element.Element("Speed"), DefaultSpeed);
            SemiMajorAxis = new Length(element.Element("SemiMajorAxis"), DefaultRadius);
            SemiMinorAxis = new Length(element.Element("SemiMinorAxis"), DefaultRadius);
            Rotation = new Angle(element.Element("Rotation"), 0.0);
            Elevation = new Length(element.Element("Elevation"), Length.EmptyElevation);
            // The current StdDev, which is the default at this point, serves as the fallback.
            StdDev = new Length(element.Element("StdDev"), StdDev);
            ElevStdDev = (Length?)element.Element("ElevStdDev") ?? ElevStdDev;
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("IsEnabled", IsEnabled),
                        Center.ToXElement("Center"), Speed.ToXElement("Speed"),
                        SemiMajorAxis.ToXElement("SemiMajorAxis"), SemiMinorAxis.ToXElement("SemiMinorAxis"),
                        Rotation.ToXElement("Rotation"), Elevation.ToXElement("Elevation"),
                        StdDev.ToXElement("StdDev"), ElevStdDev.ToXElement("ElevStdDev"));
            return element;
        }

        #endregion Constructors

        #region Configuration  

        public Geographic2D Center 
        {
            get => center;
            set
            {
                // Only a real change recomputes the degree scale factors and notifies. Assigning
                // an equal centre leaves the cached factors untouched.
                if (center != value)
                {
                    center = value;
                    Geodesy.Instance.Working.MetersPerDegree(center.Lat.DecimalDegrees,
                        ref metersPerDegreeLat, ref metersPerDegreeLon);
                    NotifyConfigChanged();
                }
            }
        }

        public Length SemiMajorAxis 
        {
            get => semiMajorAxis;
            set
            {
                if (semiMajorAxis != value)
                {
                    // The inequality check runs on the unclamped value. Assigning the same
                    // out-of-range value again therefore compares it against the stored clamped
                    // value, and notifies again each time.
                    semiMajorAxis = value.Clamp(MinRadius, MaxRadius);
                    NotifyConfigChanged();
                }
            }
        }

        public Length SemiMinorAxis
        {
            get => semiMinorAxis;
            set
            {
                if (semiMinorAxis != value)
                {
                    semiMinorAxis = value.Clamp(MinRadius, MaxRadius);
                    NotifyConfigChanged();
                }
            }
        }

        public Speed Speed
        {
            get => speed;
            set
            {
                if (speed != value)
                {
                    speed = value.Clamp(MinSpeed, MaxSpeed);
                    NotifyConfigChanged();
                }
            }
        }

        public Angle Rotation 
        {
            get => rotation;
            set
            {
                if (rotation != value)
                {
                    rotation = value;
                    NotifyConfigChanged();
                }
            }
        }

        public Length Elevation
        {
            get => elevation;
            set
            {
                if (elevation != value)
                {
                    elevation = value;
                    NotifyConfigChanged();
                }
            }
        }

        public Length StdDev
        {
            get => stdDev;
            set
            {
                if (stdDev != value)
                {
                    stdDev = value.Clamp(MinRadius, MaxRadius);
                    NotifyConfigChanged();
                }
            }
        }

        public Length ElevStdDev
        {
            get => elevStdDev;
            set
            {
                if (elevStdDev != value)
                {
                    elevStdDev = value.Clamp(MinRadius, MaxRadius);
                    NotifyConfigChanged();
                }
            }
        }

        #endregion Configuration            

        #region Runtime

        public Geographic2D CurrentGeographic2D { get; private set; }
        public Angle CurrentHeading { get; private set; }
        public Length CurrentElevation { get; private set; }

        /// <summary>
        /// The position is a function of elapsed alone, with no state kept between calls, so the
        /// caller decides how the point advances. A disabled instance publishes nothing.
        /// </summary>
        public override void DoSimulation(TimeSpan elapsed)
        {
            if (!IsEnabled) return;

            var a = semiMajorAxis.Metres;
            var b = semiMinorAxis.Metres;
            var xRotRad = rotation.Radians;
            double angularPosition = 0;
            double x = 0;
            double y = 0;

            // If either axis is zero, x and y stay 0. The output is then pure noise around the
            // centre, and the heading is just rotation plus π/2.
            if (a != 0 && b != 0)
            {
                var circum = Math.PI * 2 * semiMajorAxis.Metres;
                // The distance travelled is wrapped to one circumference of the major-axis circle
                // and then turned into an angle. For example, at 2 m/s with 100 s elapsed and a
                // 100 m axis, 200 m out of 628.3 m gives 0.318 of a turn, about 2.0 rad.
                angularPosition = ((speed.MetresPerSecond * elapsed.TotalSeconds) % circum) / circum * 2*Math.PI;
                // This is the parametric ellipse point (a·cos t, b·sin t) rotated by the Rotation
                // angle.
                x = a * Math.Cos(angularPosition) * Math.Cos(xRotRad) -
                    b * Math.Sin(angularPosition) * Math.Sin(xRotRad);
                y = a * Math.Cos(angularPosition) * Math.Sin(xRotRad) +
                    b * Math.Sin(angularPosition) * Math.Cos(xRotRad);
            }

            // These are independent zero-mean unit Gaussian draws, scaled by the configured
            // standard deviation for each axis.
            var xDelta = gaussianRandom.NextGaussian(0, 1) * stdDev.Projected2DValue;
            var yDelta = gaussianRandom.NextGaussian(0, 1) * stdDev.Projected2DValue;
            var now = TimeController.SystemNow;

            // The x offset is applied to latitude and the y offset to longitude, each scaled by
            // the factors cached in the Center setter.
            CurrentGeographic2D = new Geographic2D(center.Lat + (x + xDelta) * metersPerDegreeLat,
                                                   center.Lon + (y + yDelta) * metersPerDegreeLon,
                                                   Geodesy.Instance.Working.Geog2DCrsCode);

            CurrentElevation = elevation + Length.FromMetres(gaussianRandom.NextGaussian(0, 1) * elevStdDev.Metres);
            // The heading is taken at right angles to the angular position. This matches the
            // direction of travel exactly only when a equals b.
            CurrentHeading = Angle.FromRadians(angularPosition + xRotRad + Math.PI / 2d);

            var geog2DObservation = new Geographic2DObservation(now, CurrentGeographic2D,
                stdDev, stdDev);
            var headingO = new HeadingObservation(now, CurrentHeading);
            var elevationO = new ElevationObservation(now, CurrentElevation, elevStdDev);

            // Every observation in one tick shares the same timestamp. The 1σ position carries
            // stdDev as its reported uncertainty on both axes.
            headingDataSource.Publish(headingO);
            elevationDataSource.Publish(elevationO);
            geographic2DDataSource.Publish(geog2DObservation);
            speedDataSource.Publish(new SpeedObservation(now, speed));

            // The 2σ position uses fresh draws with double the spread. It is not derived from the
            // 1σ sample, so the two published points differ independently.
            var xSigma2Delta = gaussianRandom.NextGaussian(0, 1) * stdDev.Projected2DValue*2.0;
            var ySigma2Delta = gaussianRandom.NextGaussian(0, 1) * stdDev.Projected2DValue*2.0;
            geographic2D2SigmaDataSource.Publish(new Geographic2DObservation(now, 
                new Geographic2D(center.Lat + (x + xSigma2Delta) * metersPerDegreeLat,
                center.Lon + (y + ySigma2Delta) * metersPerDegreeLon,
                Geodesy.Instance.Working.Geog2DCrsCode), stdDev*2.0, stdDev*2.0));            

            // Signals listeners that a new simulation step has been published.
            OnPropertyChanged(nameof(Updated));
        }

        #endregion Runtime

        #region IAcceptCoordinates
        public string DisplayName => Name;

        public IReadOnlyList<IAcceptCoordinates> Children { get; }
        public bool CanProcess(Projected2D coordinate)
        {
            return coordinate.IsValid;
        }

        /// <summary>
        /// Center already notifies when it changes. The extra call makes sure a notification is
        /// raised even when the picked point equals the current centre.
        /// </summary>
        public void Process(Projected2D coordinate)
        {
            Center = coordinate.ToGeographic2D();
            NotifyConfigChanged();
        }

        /// <summary>
        /// Lists of coordinates are always refused, so the list overload of Process is never
        /// expected to act.
        /// </summary>
        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {

        }
        #endregion

        #region Private Members

        /// <summary>
        /// Created in the constructor and published to on every enabled DoSimulation call.
        /// </summary>
        private readonly Geographic2DDataSource geographic2DDataSource;
        private readonly Geographic2DDataSource geographic2D2SigmaDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<SpeedObservation> speedDataSource;

        // these are managed via properties to detect changes
        private Geographic2D center;
        private Length semiMajorAxis;
        private Length semiMinorAxis;
        private Speed speed;
        private Angle rotation;
        private Length elevation;
        private Length stdDev;
        private Length elevStdDev;

        #endregion Private Members
    }
}
