/*
 * Moves a position around a circle at constant speed about a configurable center, and publishes
 * geographic, projected and heading observations on each DoSimulation call. The Center setter
 * caches per-degree scale factors for the center latitude, and DoSimulation uses them to turn
 * metre offsets into latitude and longitude. Radius and Speed are capped when assigned. The
 * settings round-trip through XML, and the center can be moved to a picked projected coordinate.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;
using Angle = ElleVo.Common.Units.Angle;
using Length = ElleVo.Common.Units.Length;
using System.ComponentModel;
using System.Diagnostics;
using ElleVo.Common.Helpers;

namespace ElleVo.Simulation.Models
{
    public class SimulatedGeographic2DCircle : SimulationStrategyBase, IAcceptCoordinates
    {
        public const string DefaultName = "Simulated Circle";
        public const string DefaultTypeName = "Position";

        private double metersPerDegreeLat;
        private double metersPerDegreeLon;

        private readonly Geographic2DDataSource geographic2DDataSource;
        private readonly Projected2DDataSource projected2DDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;

        /// <summary>
        /// Upper speed limit for this model. It is internal so the trajectory model clamps against
        /// the same value.
        /// </summary>
        internal static readonly Speed MaxSpeed = Speed.FromKilometersPerHour(100);
        internal static readonly Speed DefaultSpeed = Speed.FromMetersPerSecond(2);
        private static readonly Length MaxRadius = Length.FromMetres(10000);
        private static readonly Length DefaultRadius = Length.FromDistance(100);

        private Geographic2D center;
        private Length radius;
        private Speed speed;

        public SimulatedGeographic2DCircle()
            : this(Guid.NewGuid())
        { }

        /// <summary>
        /// The parent from DataSourceFactory must exist before the geographic, projected and
        /// heading children are attached to it. Center is assigned through its property so the
        /// per-degree factors are ready before the first tick.
        /// </summary>
        public SimulatedGeographic2DCircle(Guid id)
        {
            Id = id;
            TypeName = DefaultTypeName;
            Name = DefaultName;
            Center = Geographic2D.Default;
            Speed = DefaultSpeed;
            Radius = DefaultRadius;

            DataSource = DataSourceFactory.Create(this);

            geographic2DDataSource = Geographic2DDataSource.Create(Id,
                typeof(Geographic2DObservation).Name,
                () => Geodesy.Instance.Working);

            projected2DDataSource = Projected2DDataSource.Create(Id,
                typeof(Projected2DObservation).Name,
                () => Geodesy.Instance.Working);

            DataSource.AddChild(geographic2DDataSource);
            DataSource.AddChild(projected2DDataSource);

            headingDataSource = DataSource.AddChild<HeadingObservation>(typeof(HeadingObservation).Name, "Heading");
        }

        /// <summary>
        /// Chains to the Guid constructor so the data sources exist, then overlays the saved
        /// values. A missing Name keeps the default, and a missing Speed or Radius falls back to
        /// the default passed in.
        /// </summary>
        public SimulatedGeographic2DCircle(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            Name = ((string)element.Element("Name")) ?? Name;
            Center = new Geographic2D(element.Element("Center"));
            Speed = new Speed(element.Element("Speed"), DefaultSpeed);
            Radius = new Length(element.Element("Radius"), DefaultRadius);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(
                Center.ToXElement("Center"),
                Speed.ToXElement("Speed"),
                Radius.ToXElement("Radius")
            );
            return element;
        }

        public Geographic2D Center
        {
            get { return center; }
            set
            {
                center = value;
                // Recomputed on every assignment. A center change must go through this property,
                // or DoSimulation would scale its offsets with factors for the old latitude.
                Geodesy.Instance.Working.MetersPerDegree(center.Lat.DecimalDegrees, ref metersPerDegreeLat, ref metersPerDegreeLon);
            }
        }

        public Length Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                // Only the upper bound is enforced: any value above 10 km becomes 10 km.
                if (radius > MaxRadius)
                {
                    radius = MaxRadius;
                }
            }
        }

        public Speed Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                if (speed > MaxSpeed)
                {
                    speed = MaxSpeed;
                }
            }
        }

        public override void DoSimulation(TimeSpan elapsed)
        {
            // The angle travelled is the distance over the radius, taken modulo one lap. Example:
            // radius 100 m, speed 2 m/s and elapsed 100 s give 200 m, about 0.318 of a 628.3 m
            // lap, so 2 rad. The offsets are then about -41.6 m along latitude and 90.9 m along
            // longitude.
            var circumference = 2 * Math.PI * radius.Metres;
            var reducedDistance = speed.MetresPerSecond * elapsed.TotalSeconds % circumference;
            // With a zero radius the modulo yields NaN, so the angle is forced to 0 and the point
            // sits on the center.
            var reducedAngle = (circumference != 0) ? (reducedDistance / circumference) * 2 * Math.PI : 0.0;

            var distanceLat = Radius.Multiply(Math.Cos(reducedAngle));
            var distanceLon = Radius.Multiply(Math.Sin(reducedAngle));

            var time = TimeController.SystemNow;
            var geo = new Geographic2DObservation(time,
                new Geographic2D(center.Lat + distanceLat.Metres * metersPerDegreeLat,
                    center.Lon + distanceLon.Metres * metersPerDegreeLon,
                    Geodesy.Instance.Working.Geog2DCrsCode));

            var proj = new Projected2DObservation(time, geo.Geographic2D.ToProjected2D());

            // The direction of motion is tangent to the circle: the position angle plus a quarter
            // turn.
            var headingObservation = new HeadingObservation(
                time,
                Angle.FromRadians(reducedAngle + (Math.PI / 2)));

            headingDataSource.Publish(headingObservation);

            geographic2DDataSource.Publish(geo);
            projected2DDataSource.Publish(proj);
            OnPropertyChanged("Updated");
        }

        public string DisplayName { get { return Name; } }
        public IReadOnlyList<IAcceptCoordinates> Children { get; }
        /// <summary>
        /// Any valid single coordinate is accepted. The list overload below refuses every list.
        /// </summary>
        public bool CanProcess(Projected2D coordinate)
        {
            return coordinate.IsValid;
        }

        public void Process(Projected2D coordinate)
        {
            // Goes through the Center setter so the per-degree factors follow the new latitude
            // before NotifyConfigChanged.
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
    }
}
