/*
 * Simulates a scan point that travels an ellipse around a configurable center and stores each
 * position in CurrentCenter. DoSimulation maps elapsed time and Speed to a phase and places the
 * point on an ellipse with semi-axes SemiMajorAxis and SemiMinorAxis, rotated by Rotation. It then
 * adds Gaussian noise scaled by StdDev and raises a change notification named "Updated". The
 * setters clamp radii, speed and noise and raise config-change notifications. The XML constructor
 * restores these values after the id constructor has set defaults and created the data sources.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.Simulation;
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.Time;
using System.Windows;
using ElleVo.Common.Helpers;
using ElleVo.Common;

namespace ElleVo.Simulation.Models
{
    internal class SimulatedScan : SimulationStrategyBase
    {
        #region Defaults and Constants

        public const string DefaultName = "Simulated Scan";
        public const string DefaultTypeName = "Scan";

        /// <summary>
        /// Radii are held between 0.5 ft and 3 ft. The default minor axis, half of the 1 ft default
        /// radius, sits on the lower limit.
        /// </summary>
        private static readonly Length MinRadius = Length.FromFeet(0.5);
        private static readonly Length MaxRadius = Length.FromFeet(3);
        private static readonly Length DefaultRadius = Length.FromFeet(1);

        /// <summary>
        /// Speed feeds the phase as metres travelled per second and is held between 0 and 0.25 m/s.
        /// </summary>
        internal static readonly Speed MinSpeed = Speed.FromMetersPerSecond(0);
        internal static readonly Speed MaxSpeed = Speed.FromMetersPerSecond(0.25);
        internal static readonly Speed DefaultSpeed = Speed.FromMetersPerSecond(0.01);

        private static readonly Length DefaultStdDev = Length.Empty;

        #endregion

        #region Fields

        DataSource<ScanDataObservation> scanDataSource;

        private GaussianRandom gaussianRandom;
        private Length centerX;
        private Length centerY;
        private Length semiMajorAxis;
        private Length semiMinorAxis;
        private Speed speed;
        private Angle rotation;
        private Length stdDev;

        #endregion

        #region ctor

        /// <summary>
        /// CenterX, CenterY and StdDev are written to their fields directly, skipping clamping and
        /// notifications. The axes, speed and rotation go through their setters.
        /// </summary>
        public SimulatedScan(Guid id)
        {
            int index = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(index));

            TypeName = DefaultTypeName;
            Name = DefaultName;
            Id = id;
            centerX = Length.FromDistance(0);
            centerY = Length.FromDistance(0);
            SemiMajorAxis = DefaultRadius;
            SemiMinorAxis = DefaultRadius.Divide(2);
            Speed = DefaultSpeed;
            Rotation = Angle.FromDegrees(0);
            stdDev = DefaultStdDev;

            DataSource = DataSourceFactory.Create(this);

            // The scan data source is created under a name scoped to this Id and registered as a
            // child of the root source.
            scanDataSource =
                DataSource<ScanDataObservation>.Create(UniqueName.CreateForNamespace(Id, "Scan Data", null, null), null);
            DataSource.AddChild(scanDataSource);
        }

        public SimulatedScan(XElement xElement)
            : this((Guid)xElement.Attribute("Id"))
        {
            // Missing elements fall back to defaults. A missing SemiMinorAxis falls back to 1 ft,
            // not the half radius the id constructor sets, and a missing center keeps zero.
            Name = XLinq.GetElementValue(xElement, "Name", DefaultName);
            centerX = (Length?)xElement.Element("CenterX") ?? centerX;
            centerY = (Length?)xElement.Element("CenterY") ?? centerY;
            Speed = new Speed(xElement.Element("Speed"), DefaultSpeed);
            SemiMajorAxis = new Length(xElement.Element("SemiMajorAxis"), DefaultRadius);
            SemiMinorAxis = new Length(xElement.Element("SemiMinorAxis"), DefaultRadius);
            Rotation = new Angle(xElement.Element("Rotation"), 0.0);
            StdDev = new Length(xElement.Element("StdDev"), DefaultStdDev);
        }
        #endregion

        #region IXSerializable

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);
            xElement.Add(
                centerX.ToXElement("CenterX"),
                centerY.ToXElement("CenterY"),
                Speed.ToXElement("Speed"),
                SemiMajorAxis.ToXElement("SemiMajorAxis"),
                SemiMinorAxis.ToXElement("SemiMinorAxis"),
                Rotation.ToXElement("Rotation"),
                StdDev.ToXElement("StdDev")
                );
            return xElement;
        }

        #endregion

        #region Properties
        public Length CenterX
        {
            get
            {
                return centerX;
            }
            set
            {
                if (centerX != value)
                {
                    centerX = value;
                    NotifyConfigChanged();
                }
            }
        }

        public Length CenterY
        {
            get
            {
                return centerY;
            }
            set
            {
                if (centerY != value)
                {
                    centerY = value;
                    NotifyConfigChanged();
                }
            }
        }

        public Length SemiMajorAxis
        {
            get
            {
                return semiMajorAxis;
            }
            set
            {
                if (semiMajorAxis != value)
                {
                    semiMajorAxis = MathHelpers.Clamp(value, MinRadius, MaxRadius);
                    NotifyConfigChanged();
                }
            }
        }

        public Length SemiMinorAxis
        {
            get
            {
                return semiMinorAxis;
            }
            set
            {
                if (semiMinorAxis != value)
                {
                    semiMinorAxis = MathHelpers.Clamp(value, MinRadius, MaxRadius);
                    NotifyConfigChanged();
                }
            }
        }

        public Speed Speed
        {
            get
            {
                return speed;
            }
            set
            {
                if (speed != value)
                {
                    speed = MathHelpers.Clamp(value, MinSpeed, MaxSpeed);
                    NotifyConfigChanged();
                }
            }
        }

        public Angle Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                if (rotation != value)
                {
                    rotation = value;
                    NotifyConfigChanged();
                }
            }
        }

        public Length StdDev
        {
            get
            {
                return stdDev;
            }
            set
            {
                if (stdDev != value)
                {
                    // StdDev uses the radii's upper limit, so any value set through here ends
                    // up between 0 ft and 3 ft.
                    stdDev = MathHelpers.Clamp(value, Length.FromFeet(0), MaxRadius);
                    NotifyConfigChanged();
                }
            }
        }
        #endregion

        #region Other properties

        /// <summary>
        /// Latest noisy position in metres. DoSimulation sets it and announces the change under the
        /// "Updated" property name.
        /// </summary>
        public Point CurrentCenter { get; private set; }

        #endregion

        #region IConnectable

        public override void DoSimulation(TimeSpan elapsed)
        {
            var radiusM = semiMajorAxis.Metres;
            var radiusMinM = semiMinorAxis.Metres;
            var rotationRadians = rotation.Radians;

            double phaseRadians = 0;
            double dX = 0;
            double dY = 0;
            double dZ = 0;
            if (radiusM != 0 && radiusMinM != 0)
            {
                // Phase treats the path as a circle of the major radius: distance travelled is
                // wrapped into one circumference and scaled to the range 0 to 2π. A 1 ft (0.3048
                // m) major axis gives a circumference of about 1.915 m, so at 0.01 m/s the quarter
                // turn (π/2) comes after about 47.9 s.
                var circumferenceM = 2 * Math.PI * semiMajorAxis.Metres;
                phaseRadians = speed.MetresPerSecond * elapsed.TotalSeconds % circumferenceM / circumferenceM * 2 * Math.PI; // Full cycle every Circumference / metersPerSecond seconds
                // The point (a·cos φ, b·sin φ) is rotated by Rotation. With zero rotation and φ =
                // π/2 this gives dX = 0 and dY = the minor radius, which is 0.1524 m for a 0.5 ft
                // axis.
                dX = radiusM * Math.Cos(phaseRadians) * Math.Cos(rotationRadians) - radiusMinM * Math.Sin(phaseRadians) * Math.Sin(rotationRadians);
                dY = radiusM * Math.Cos(phaseRadians) * Math.Sin(rotationRadians) + radiusMinM * Math.Sin(phaseRadians) * Math.Cos(rotationRadians);
            }

            // Noise is added whether or not the ellipse branch ran, and each axis draws its own
            // unit Gaussian sample. The horizontal axes scale it by Projected2DValue and Z scales
            // it by Metres.
            dX += gaussianRandom.NextGaussian(0.0, 1.0) * stdDev.Projected2DValue;
            dY += gaussianRandom.NextGaussian(0.0, 1.0) * stdDev.Projected2DValue;
            dZ += gaussianRandom.NextGaussian(0.0, 1.0) * stdDev.Metres;

            var now = TimeController.SystemNow;

            // The offsets are in metres and are added to the center converted to metres, so
            // CurrentCenter is a point in metres.
            CurrentCenter = new Point(centerX.Metres + dX, centerY.Metres + dY);

            OnPropertyChanged("Updated");
        }
        #endregion
    }
}
