/*
 * Simulates a USBL calibration pattern around a fixed seabed beacon. Each station is a range, a
 * bearing and a heading offset from the beacon, and it sets where the vessel sits. On each
 * simulation tick, the active station yields a GPS antenna fix, an elevation, a heading, zero
 * pitch-roll and a noisy USBL offset from vessel to beacon, all of which are published. Both
 * constructors build the same data-source tree and one Gaussian noise generator. The default
 * constructor also lays out ten stations, while the XElement constructor loads its stations
 * through FromXElement. DoSimulation reads the beacon, offset, heading, elevation and noise
 * settings afresh on every call, so edits to them take effect on the next tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Rotation3D = ElleVo.Common.Rotations.Rotation3D;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Rotations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    internal class SimulatedUsblCal : SimulationStrategyBase
    {
        #region Constructors

        public const string DefaultName = "Simulated USBL Cal";
        public const string DefaultTypeName = "SimUSBLCal";

        /// <summary>
        /// Scale of the Gaussian noise added to each USBL axis, and also the standard deviation
        /// stated in every published USBL observation; the default constructor sets 0.010 m.
        /// </summary>
        public Length UsblStdDev = Length.Empty;

        public SimulatedUsblCal()
        {
            // The noise generator is seeded from the system tick count, so the noise sequence
            // differs between runs and cannot be replayed.
            var seed = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(seed));

            TypeName = DefaultTypeName;
            Name = DefaultName;
            Id = Guid.NewGuid();
            Interval = TimeSpan.FromMilliseconds(100);

            // The child sources below hang off this parent source, and DoSimulation publishes to
            // each of them with one shared timestamp.
            DataSource = DataSourceFactory.Create(this);

            usblDataSource = DataSource.AddChild<UsblObservation>("USBL");
            geographic2DDataSource = Geographic2DDataSource.Create(DataSource.Id, "VesselGPSAntenna",
                () => Geodesy.Instance.Working);
            DataSource.AddChild(geographic2DDataSource);

            elevationDataSource = ElevationDataSource.Create(DataSource.Id, "Elevation", () => Geodesy.Instance.VerticalCrs);
            DataSource.AddChild(elevationDataSource);

            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Pitch-Roll");

            Pitch = Angle.Empty;
            Roll = Angle.Empty;
            PitchAmplitude = Angle.Empty;
            RollAmplitude = Angle.Empty;
            Elevation = Length.Empty;

            Stations = new List<SimulatedUsblStation>();

            BeaconLocation = Geographic2D.Default;
            BeaconLocation.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;
            BeaconElevation = Length.FromMetres(-1000);
            GpsOffset = new Engineering3D();
            PrimaryHeading = Angle.Empty;
            // Read only here, when the cardinal stations are built; DoSimulation uses each
            // station's own Range, so changing RangeToCardinal later does not move existing
            // stations.
            RangeToCardinal = Length.FromMetres(500);

            // overtopAngle and reciprocal are heading offsets of 0° and 180° that pair each
            // position with a primary and a reversed heading; beginAngle is added to each cardinal
            // bearing.
            var overtopAngle = Angle.Empty;
            var reciprocal = Angle.FromDegrees(180);
            var beginAngle = Angle.Empty;

            UsblStdDev = Length.FromMetres(0.010);

            BeaconCode = "B23";
            // The two over-top stations share an empty range and bearing and differ only in
            // heading offset.
            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "OverTop-Primary", Length.Empty, Angle.Empty, overtopAngle));
            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "OverTop-Recip", Length.Empty, Angle.Empty, reciprocal));

            // Each cardinal position, at bearings 0°, 90°, 180° and 270° from the beacon, gets a
            // Primary and a Recip station; for example, Right-Recip with PrimaryHeading 30° sits
            // 500 m from the beacon along bearing 90° with heading 210°.
            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Top-Primary", RangeToCardinal, beginAngle + Angle.Empty, overtopAngle));
            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Top-Recip", RangeToCardinal, beginAngle + Angle.Empty, reciprocal));

            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Right-Primary", RangeToCardinal, beginAngle + Angle.FromDegrees(90), overtopAngle));
            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Right-Recip", RangeToCardinal, beginAngle + Angle.FromDegrees(90), reciprocal));

            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Bottom-Primary", RangeToCardinal, beginAngle + Angle.FromDegrees(180), overtopAngle));
            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Bottom-Recip", RangeToCardinal, beginAngle + Angle.FromDegrees(180), reciprocal));

            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Left-Primary", RangeToCardinal, beginAngle + Angle.FromDegrees(270), overtopAngle));
            Stations.Add(new SimulatedUsblStation(Guid.NewGuid(), "Left-Recip", RangeToCardinal, beginAngle + Angle.FromDegrees(270), reciprocal));

            // The first station, OverTop-Primary, is active by default.
            ActiveStation = Stations.FirstOrDefault();
        }

        /// <summary>
        /// Builds the same data-source tree as the default constructor before loading, because
        /// FromXElement sets only values and stations; here the stations come solely from the XML.
        /// </summary>
        public SimulatedUsblCal(XElement element)
        {
            var seed = Environment.TickCount;
            gaussianRandom = new GaussianRandom(new Random(seed));
            // The list must exist before FromXElement runs, since loaded stations are appended to
            // it.
            Stations = new List<SimulatedUsblStation>();

            DataSource = DataSourceFactory.Create(this);
            usblDataSource = DataSource.AddChild<UsblObservation>("USBL");
            geographic2DDataSource = Geographic2DDataSource.Create(DataSource.Id, "VesselGPSAntenna",
                () => Geodesy.Instance.Working);
            DataSource.AddChild(geographic2DDataSource);

            elevationDataSource = ElevationDataSource.Create(DataSource.Id, "Elevation", () => Geodesy.Instance.VerticalCrs);
            DataSource.AddChild(elevationDataSource);

            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Pitch-Roll");

            Pitch = Angle.Empty;
            Roll = Angle.Empty;

            FromXElement(element);
            // Activates the first loaded station, or null when the XML has none, in which case
            // DoSimulation publishes nothing.
            ActiveStation = Stations.FirstOrDefault();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the beacon, offset, heading, range and elevation values, the station list, the
        /// beacon code and the noise scale under the names FromXElement reads; Period, pitch, roll
        /// and the amplitudes are not written.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(BeaconLocation.ToXElement("BeaconLocation"));
            element.Add(BeaconElevation.ToXElement("BeaconElevation"));
            element.Add(GpsOffset.ToXElement("GpsOffset"));
            element.Add(PrimaryHeading.ToXElement("PrimaryHeading"));
            element.Add(RangeToCardinal.ToXElement("RangeToCardinal"));
            element.Add(Elevation.ToXElement("Elevation"));
            
            var stations = new XElement("Stations");
            foreach (var station in Stations)
            {
                stations.Add(station.ToXElement("Station"));
            }
            element.Add(stations);

            element.Add(new XElement("BeaconCode", BeaconCode));
            element.Add(UsblStdDev.ToXElement("StdDev"));
           

            return element;
        }

        /// <summary>
        /// Elevation may be absent and then falls back to Length.Empty, and BeaconCode falls back
        /// to B23; stations are appended to the existing list rather than replacing it.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);
            BeaconLocation = new Geographic2D(element.Element("BeaconLocation"));
            BeaconElevation = new Length(element.Element("BeaconElevation"));
            GpsOffset = new Engineering3D(element.Element("GpsOffset"));
            PrimaryHeading = new Angle(element.Element("PrimaryHeading"));
            RangeToCardinal = new Length(element.Element("RangeToCardinal"));
            if (element.Element("Elevation") != null)
            {
                Elevation = new Length(element.Element("Elevation"));
            }
            else
            {
                Elevation = Length.Empty;
            }

            var elemStations = element.Element("Stations");
            if (elemStations != null)
            {
                var elems = elemStations.Elements("Station");
                foreach (var elem in elems)
                {
                    // The explicit Guid conversion throws if the Id attribute is missing or not a
                    // Guid.
                    var id = (Guid) elem.Attribute("Id");
                    Stations.Add(new SimulatedUsblStation(id, elem));
                }
            }

            BeaconCode = element.GetElementValue("BeaconCode", "B23");
            UsblStdDev = new Length(element.Element("StdDev"));
        }

        /// <summary>
        ///     Gets or sets the beacon location.
        /// </summary>
        public Geographic2D BeaconLocation
        {
            get => beaconLocation;
            // The stored beacon carries the working geographic CRS code, whatever code the caller
            // set on the value.
            set
            {
                beaconLocation = value;
                beaconLocation.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;
            }
        }

        /// <summary>
        ///     Gets or sets the beacon elevation.
        /// </summary>
        public Length BeaconElevation { get; set; }

        /// <summary>
        ///     Gets or sets the GPS offset. This should be the offset from the ship's transducers to the GPS antenna.
        /// </summary>
        public Engineering3D GpsOffset { get; set; }

        /// <summary>
        ///     Gets or sets the primary heading.
        /// </summary>
        public Angle PrimaryHeading { get; set; }

        /// <summary>
        ///     Gets or sets the range to cardinal.
        /// </summary>
        public Length RangeToCardinal { get; set; }

        /// <summary>
        ///     Gets or sets the stations.
        /// </summary>
        public List<SimulatedUsblStation> Stations { get; set; }

        /// <summary>
        ///     Gets or sets the active station.
        /// </summary>
        public SimulatedUsblStation ActiveStation { get; set; }

        /// <summary>
        ///     Gets or sets the period.
        /// </summary>
        public TimeSpan Period
        {
            get => period;
            // Values below MinPeriod (zero) are clamped to it; a zero period sets Interval to 1000
            // ms and any positive period sets it to 100 ms, so -5 s becomes 0 and gives 1000 ms.
            set
            {
                period = value;
                if (period < MinPeriod)
                {
                    period = MinPeriod;
                }

                if (period.Ticks == 0L)
                {
                    Interval = TimeSpan.FromMilliseconds(1000);
                }
                else
                {
                    Interval = TimeSpan.FromMilliseconds(100);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the pitch amplitude.
        /// </summary>
        public Angle PitchAmplitude { get; set; }

        /// <summary>
        ///     Gets or sets the roll amplitude.
        /// </summary>
        public Angle RollAmplitude { get; set; }

        /// <summary>
        ///     Gets or sets the roll.
        /// </summary>
        public Angle Roll { get; set; }

        /// <summary>
        ///     Gets or sets the pitch.
        /// </summary>
        public Angle Pitch { get; set; }

        public string BeaconCode { get; set; }

        /// <summary>
        /// Height of the vessel point; it is used both for the ENU difference to the beacon and for
        /// the published elevation observation.
        /// </summary>
        public Length Elevation { get; set; }

        /// <summary>
        ///     Updates the position, heading, XTE and other properties based on time.
        /// </summary>
        /// <param name="elapsed">The elapsed time.</param>
        public override void DoSimulation(TimeSpan elapsed)
        {
            // Nothing is published while no station is active.
            if (ActiveStation == null || ActiveStation == SimulatedUsblStation.None)
            {
                return;
            }

            // Pitch and roll stay zero; they feed both the antenna offset translation and the
            // published pitch-roll observation.
            var pitch = Angle.Empty;
            var roll = Angle.Empty;

            // The vessel reference point sits at the station's range and bearing from the beacon.
            var vesselCrp = ActiveStation.VesselCrp(BeaconLocation);

            // The heading is PrimaryHeading plus the station's offset; the antenna position is
            // then derived from the reference point by GpsOffset, using this heading and zero
            // attitude.
            var activeHeading = ActiveStation.Heading(PrimaryHeading);
            //No need to simulate ship motion, just use zeros.
            var position = vesselCrp.TranslateToOffsetPosition(GpsOffset, pitch, roll, activeHeading);

            var elevation = new Geographic3D(vesselCrp, Elevation);
            var beaconElevation = new Geographic3D(BeaconLocation, BeaconElevation); 

            // ENU difference from the vessel point at Elevation to the beacon at BeaconElevation,
            // in the navigation frame.
            var transducerToBeacon = elevation.DifferenceENU(beaconElevation);
            var vesselToRefFrame = new Rotation3D(activeHeading, Angle.Empty, Angle.Empty);

            Engineering3D transducerToBeaconVesselFrame = null;
            // When heading, pitch and roll are all exactly zero, the navigation and vessel axes
            // coincide, so the rotation is skipped; both branches pass Z through Inverse, so they
            // agree on its sign.
            if (vesselToRefFrame.Heading.DecimalDegrees == 0.0 && vesselToRefFrame.Pitch.DecimalDegrees == 0.0 && vesselToRefFrame.Roll.DecimalDegrees == 0.0)
            {
                // Since heading is zero migrate the offset from navigation to vessel
                transducerToBeaconVesselFrame = new Engineering3D(transducerToBeacon.X, transducerToBeacon.Y, transducerToBeacon.Z.Inverse());
            }
            else
            {
                // Rotates the ENU vector into the vessel frame with the transpose of the
                // roll-pitch-heading matrix, working in metres, then converts each component back
                // to its original unit.
                var v = new Point3D(transducerToBeacon.X.Metres, transducerToBeacon.Y.Metres, transducerToBeacon.Z.Metres);
                var m = Matrix3DHelpers.Transpose(Matrix3DHelpers.GetPRHMatrix(vesselToRefFrame.Roll, vesselToRefFrame.Pitch, vesselToRefFrame.Heading));
                var d = m.Transform(v);

                var x = new Length(d.X, LengthUnit.Meters).ToUnitType(transducerToBeacon.X.Units);
                var y = new Length(d.Y, LengthUnit.Meters).ToUnitType(transducerToBeacon.Y.Units);
                var z = new Length(d.Z, LengthUnit.Meters).ToUnitType(transducerToBeacon.Z.Units);

                transducerToBeaconVesselFrame = new Engineering3D(x, y, z.Inverse());
            }

            // Each axis gets independent noise of UsblStdDev times a standard normal draw; with
            // 0.010 m, a draw of 1.5 shifts that axis by 15 mm.
            transducerToBeaconVesselFrame.X += UsblStdDev * gaussianRandom.NextGaussian(0, 1);
            transducerToBeaconVesselFrame.Y += UsblStdDev * gaussianRandom.NextGaussian(0, 1);
            transducerToBeaconVesselFrame.Z += UsblStdDev * gaussianRandom.NextGaussian(0, 1);

            // All five observations share this timestamp, so consumers can pair them.
            var now = TimeController.SystemNow;

            // The GPS source receives the offset antenna position, not the vessel reference point.
            geographic2DDataSource.Publish(new Geographic2DObservation(now, position));
            elevationDataSource.Publish(new ElevationObservation(now, Elevation));

            headingDataSource.Publish(new HeadingObservation(now, activeHeading));
            pitchRollDataSource.Publish(new PitchRollObservation(now, pitch, roll));
            
            // Carries the noisy vessel-frame offset, with UsblStdDev as its stated uncertainty.
            var observation = new UsblObservation(now, BeaconCode, transducerToBeaconVesselFrame.X,
                transducerToBeaconVesselFrame.Y, transducerToBeaconVesselFrame.Z, UsblStdDev);

            usblDataSource.Publish(observation);
        }

        #endregion

        #region Data Members

        public static readonly TimeSpan MinPeriod = TimeSpan.FromSeconds(0);
        private readonly DataSource<UsblObservation> usblDataSource;
        private readonly Geographic2DDataSource geographic2DDataSource;
        private readonly ElevationDataSource elevationDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        private Geographic2D beaconLocation;
        private TimeSpan period;
        private readonly GaussianRandom gaussianRandom;

        #endregion
    }
}
