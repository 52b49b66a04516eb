using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.IO.Rov.Nereus.Models;

namespace ElleVo.IO.Rov.Arado.Models
{
    /// <summary>
    /// Decodes the Arado plow's comma-separated status lines into observations, and builds the
    /// status line sent back to the plow from the latest vessel, plow, KP, water depth, tension and
    /// lever arm observations it is bound to.
    /// </summary>
    internal class AradoDecodeStrategy : DataSentenceStrategy
    {
        public AradoDecodeStrategy(IUniqueName parent) : base(parent, "Arado", typeof(AradoDataSentence))
        {
            // Defaults apply until FromXElement or UpdateConfig supplies a stored config.
            Config = new AradoConfig();

            // Observers hold no source until ApplyConfig sets their ids from the config.
            vesselGeographic2DObserver = new ObservationObserverEx<Geographic2DObservation>((s, o) => vesselGeographic2D = o);
            vesselHeadingObserver = new ObservationObserverEx<HeadingObservation>((s, o) => vesselHeading = o);
            vesselLinearVelocityObserver = new ObservationObserverEx<LinearVelocityObservation>((s, o) => vesselLinearVelocity = o);
            plowGeographic2DObserver = new ObservationObserverEx<Geographic2DObservation>((s, o) => plowGeographic2D = o);
            plowElevationObserver = new ObservationObserverEx<ElevationObservation>((s, o) => plowElevation = o);
            kpObserver = new ObservationObserverEx<DistanceObservation>((s, o) => kp = o);
            waterDepthObserver = new ObservationObserverEx<DistanceObservation>((s, o) => waterDepth = o);
            tensionObserver = new ObservationObserverEx<ForceObservation>((s, o) => tension = o);
            leverArmObserver = new ObservationObserverEx<LeverArmObservation>((s, o) => leverArm = o);

            // One child source per decoded reading; the travel high and low parts go out as one
            // total.
            towCableCountDataSource = DataSource.AddChild<DistanceObservation>("Tow-Cable-Count");
            // Each child name passed here names the published reading, so renaming one changes how
            // that source is identified.
            towTensionDataSource = DataSource.AddChild<ForceObservation>("Tow-Tension");
            umbilicalCableCountDataSource = DataSource.AddChild<DistanceObservation>("Umbilical-Cable-Count");
            umbilicalTensionDataSource = DataSource.AddChild<ForceObservation>("Umbilical-Tension");
            speedDataSource = DataSource.AddChild<SpeedObservation>("Speed");
            travelDataSource = DataSource.AddChild<DistanceObservation>("Travel");
            burialDepthDataSource = DataSource.AddChild<DistanceObservation>("Burial-Depth");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Pitch-Roll");
            asLaidTensionDataSource = DataSource.AddChild<ForceObservation>("As-Laid-Tension");
            plowDepthDataSource = DataSource.AddChild<ElevationObservation>("Plow-Depth");
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading");
        }

        public AradoConfig Config { get; private set; }

        /// <summary>
        /// Only the config is saved; the cached latest observations are never written out.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public override void FromXElement(XElement element)
        {
            // A null element leaves the current config and observer bindings as they were.
            if (element == null)
                return;

            Config.FromXElement(element);
            // FromXElement updates Config in place, so the observers must be rebound here or they
            // keep their old source ids.
            ApplyConfig();
        }

        public void UpdateConfig(AradoConfig config)
        {
            // A null config is ignored and the current bindings stay.
            if (config == null)
                return;

            // A copy, so later edits to the caller's object do not change the live config.
            Config = new AradoConfig(config);
            ApplyConfig();
        }

        /// <summary>
        /// Rebinds every observer from Config. The cached latest observations are not reset, so a
        /// value from a previous source stays in use until the new source publishes or it passes
        /// the 30 s age limit.
        /// </summary>
        public void ApplyConfig()
        {
            vesselGeographic2DObserver.DataSourceId = Config.VesselGeographic2DDataSourceId;
            vesselHeadingObserver.DataSourceId = Config.VesselHeadingDataSourceId;
            vesselLinearVelocityObserver.DataSourceId = Config.VesselLinearVelocityDataSourceId;
            plowGeographic2DObserver.DataSourceId = Config.PlowGeographic2DDataSourceId;
            plowElevationObserver.DataSourceId = Config.PlowElevationDataSourceId;
            kpObserver.DataSourceId = Config.KpDataSourceId;
            waterDepthObserver.DataSourceId = Config.WaterDepthDataSourceId;
            tensionObserver.DataSourceId = Config.TensionDataSourceId;
            leverArmObserver.DataSourceId = Config.LeverArmDataSourceId;
        }

        public override void Dispose()
        {
            // The observers are disposed first; base.Dispose runs last.
            vesselGeographic2DObserver.Dispose();
            vesselHeadingObserver.Dispose();
            vesselLinearVelocityObserver.Dispose();
            plowGeographic2DObserver.Dispose();
            plowElevationObserver.Dispose();
            kpObserver.Dispose();
            waterDepthObserver.Dispose();
            tensionObserver.Dispose();
            leverArmObserver.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Decodes one line; trailing CR/LF is removed and the text split on ',' and '*'.
        /// </summary>
        public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Encoding.ASCII turns any byte above 127 into '?', so such characters never reach the
            // field parsers intact.
            var line = Encoding.ASCII.GetString(buffer, offset, count).TrimEnd('\r', '\n');
            // Splitting on '*' as well puts any trailing checksum in its own last field instead of
            // joining it to the last reading.
            var fields = line.Split(',', '*');

            var sentence = new AradoDataSentence(systemTime, fields, Config)
            {
                Latency = Config.Latency
            };

            // Each reading is published only when it parsed as valid. An invalid field skips just
            // that reading; the others still go out.
            if (sentence.TowCableCount.IsValid)
                towCableCountDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.TowCableCount));
            if (sentence.TowTensionAtPlow.IsValid)
                towTensionDataSource.Publish(new ForceObservation(sentence.ActualSystemTime, sentence.TowTensionAtPlow));
            if (sentence.UmbilicalCableCount.IsValid)
                umbilicalCableCountDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.UmbilicalCableCount));
            if (sentence.UmbilicalTension.IsValid)
                umbilicalTensionDataSource.Publish(new ForceObservation(sentence.ActualSystemTime, sentence.UmbilicalTension));
            if (sentence.PlowSpeed.IsValid)
                speedDataSource.Publish(new SpeedObservation(sentence.ActualSystemTime, sentence.PlowSpeed));
            // The travel counter comes in two parts (high in metres, low in feet); the total is
            // their sum, as the sentence view shows it.
            if (sentence.PlowTravelHigh.IsValid && sentence.PlowTravelLow.IsValid)
                travelDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.PlowTravelHigh + sentence.PlowTravelLow));
            if (sentence.BurialDepth.IsValid)
                burialDepthDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.BurialDepth));
            // Pitch and roll are published together, and only when both are valid.
            if (sentence.PlowPitch.IsValid && sentence.PlowRoll.IsValid)
                pitchRollDataSource.Publish(new PitchRollObservation(sentence.ActualSystemTime, sentence.PlowPitch, sentence.PlowRoll));
            if (sentence.AsLaidTension.IsValid)
                asLaidTensionDataSource.Publish(new ForceObservation(sentence.ActualSystemTime, sentence.AsLaidTension));
            // Depth is positive down; it is inverted so the published elevation is negative.
            if (sentence.PlowDepth.IsValid)
                plowDepthDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.PlowDepth.Inverse()));
            if (sentence.PlowHeading.IsValid)
                headingDataSource.Publish(new HeadingObservation(sentence.ActualSystemTime, sentence.PlowHeading));

            // The sentence is announced even when none of its readings were valid.
            NotifyNewDataSentence(sentence);
        }

        /// <summary>
        /// One status line per call. Readings older than 30 s (or never received) go out as zero,
        /// so the field count stays fixed.
        /// </summary>
        public IEnumerable<byte[]> GetOutputMessages()
        {
            // Applies to every input. An observation older than this falls back to the default
            // given in each call.
            var maxAge = TimeSpan.FromSeconds(30);

            var vesselPosition = vesselGeographic2D.GetObsValue(maxAge, o => o.Geographic2D, new Geographic2D(0, 0));
            var vesselSpeed = vesselLinearVelocity.GetObsValue(maxAge, o => o.SOG, Speed.Zero);
            var vesselHeadingValue = vesselHeading.GetObsValue(maxAge, o => o.Heading, Angle.Empty);
            var waterDepthValue = waterDepth.GetObsValue(maxAge, o => o.Distance, Length.Empty);
            var plowPosition = plowGeographic2D.GetObsValue(maxAge, o => o.Geographic2D, new Geographic2D(0, 0));
            // The plow elevation is inverted back to a positive-down depth.
            var plowDepthValue = plowElevation.GetObsValue(maxAge, o => o.Elevation.Inverse(), Length.Empty);
            var leverArmX = leverArm.GetObsValue(maxAge, o => o.X, Length.Empty);
            var leverArmY = leverArm.GetObsValue(maxAge, o => o.Y, Length.Empty);
            var leverArmZ = leverArm.GetObsValue(maxAge, o => o.Z, Length.Empty);
            var tensionValue = tension.GetObsValue(maxAge, o => o.Force, Force.FromNewton(0));
            var kpValue = kp.GetObsValue(maxAge, o => o.Distance, Length.Empty);

            // The line is only the joined fields plus CR LF, with no header or checksum.
            var message = string.Join(",", GetOutputMessageComponents(vesselPosition, vesselSpeed, vesselHeadingValue,
                waterDepthValue, plowPosition, plowDepthValue, leverArmX, leverArmY, leverArmZ, tensionValue, kpValue,
                Config.PlowSpeedUnit, Config.PlowDepthUnit, Config.TowTensionUnit)) + "\r\n";

            // As an iterator, none of this runs until the caller starts enumerating, so the values
            // are read then, not when the method is called.
            yield return Encoding.ASCII.GetBytes(message);
        }

        /// <summary>
        /// Fixed field order: vessel lat, lon, speed, heading, water depth, plow lat, lon, plow
        /// depth, lever arm X, Y, Z, tension, KP. Speeds and depths use the plow's configured units,
        /// tension the tow tension unit, lever arm and KP metres.
        /// </summary>
        private static IEnumerable<string> GetOutputMessageComponents(Geographic2D vesselPosition, Speed vesselSpeed,
            Angle vesselHeading, Length waterDepth, Geographic2D plowPosition, Length plowDepth, Length leverArmX,
            Length leverArmY, Length leverArmZ, Force tension, Length kp, SpeedUnit speedUnit, LengthUnit depthUnit,
            ForceUnit tensionUnit)
        {
            yield return vesselPosition.Lat.ToAradoFormat(3);
            yield return vesselPosition.Lon.ToAradoFormat(3);
            // Speed in tenths of the unit and heading in tenths of a degree, e.g. 123.45° gives
            // "1235".
            yield return Math.Round(vesselSpeed.ToUnitType(speedUnit).Value * 10).ToString("0000");
            yield return Math.Round(vesselHeading.DecimalDegrees * 10).ToString("0000");
            // The negative section keeps the width at six characters, e.g. 42 gives "000042" and
            // -42 gives "-00042". Values of a million or more widen the field.
            yield return Math.Round(waterDepth.ToUnitType(depthUnit).Value).ToString("000000;-00000");
            yield return plowPosition.Lat.ToAradoFormat(3);
            yield return plowPosition.Lon.ToAradoFormat(3);
            yield return Math.Round(plowDepth.ToUnitType(depthUnit).Value).ToString("000000;-00000");
            // Five characters either way, e.g. 7 gives "00007" and -7 gives "-0007".
            yield return Math.Round(leverArmX.Metres).ToString("00000;-0000");
            yield return Math.Round(leverArmY.Metres).ToString("00000;-0000");
            yield return Math.Round(leverArmZ.Metres).ToString("00000;-0000");
            yield return Math.Round(tension.ToUnitType(tensionUnit).Value).ToString("00000;-0000");
            // Seven characters either way, e.g. 12345 m gives "0012345".
            yield return Math.Round(kp.Metres).ToString("0000000;-000000");
        }

        private readonly ObservationObserverEx<Geographic2DObservation> vesselGeographic2DObserver;
        private readonly ObservationObserverEx<HeadingObservation> vesselHeadingObserver;
        private readonly ObservationObserverEx<LinearVelocityObservation> vesselLinearVelocityObserver;
        private readonly ObservationObserverEx<Geographic2DObservation> plowGeographic2DObserver;
        private readonly ObservationObserverEx<ElevationObservation> plowElevationObserver;
        private readonly ObservationObserverEx<DistanceObservation> kpObserver;
        private readonly ObservationObserverEx<DistanceObservation> waterDepthObserver;
        private readonly ObservationObserverEx<ForceObservation> tensionObserver;
        private readonly ObservationObserverEx<LeverArmObservation> leverArmObserver;

        private readonly DataSource<DistanceObservation> towCableCountDataSource;
        private readonly DataSource<ForceObservation> towTensionDataSource;
        private readonly DataSource<DistanceObservation> umbilicalCableCountDataSource;
        private readonly DataSource<ForceObservation> umbilicalTensionDataSource;
        private readonly DataSource<SpeedObservation> speedDataSource;
        private readonly DataSource<DistanceObservation> travelDataSource;
        private readonly DataSource<DistanceObservation> burialDepthDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        private readonly DataSource<ForceObservation> asLaidTensionDataSource;
        private readonly DataSource<ElevationObservation> plowDepthDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;

        // Latest observation from each bound source, or null until one arrives.
        private Geographic2DObservation vesselGeographic2D;
        private HeadingObservation vesselHeading;
        private LinearVelocityObservation vesselLinearVelocity;
        private Geographic2DObservation plowGeographic2D;
        private ElevationObservation plowElevation;
        private DistanceObservation kp;
        private DistanceObservation waterDepth;
        private ForceObservation tension;
        private LeverArmObservation leverArm;
    }
}
