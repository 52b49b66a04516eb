/*
 * Decodes incoming Nereus sentences into observations and builds the outgoing Nereus line from
 * observations gathered elsewhere. Incoming text is split into fields and wrapped in a
 * NereusDataSentence, and each valid value is published on its own child data source before the
 * sentence itself is handed on. In the other direction, ten observers cache the latest observation
 * from the sources whose ids come from Config, and GetOutputMessages reads those caches, replaces
 * anything older than 30 seconds with defaults and writes a zero-padded comma-separated line.
 * ApplyConfig must run after Config changes for the observers to get the new source ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Newtonsoft.Json;

namespace ElleVo.IO.Rov.Nereus.Models
{
    internal class NereusDecodeStrategy : DataSentenceStrategy
    {
        /// <summary>
        /// Each observer gets its handler here but no data source id; the ids come from Config in
        /// ApplyConfig. The nine child data sources are created once, each under a fixed name for
        /// one published quantity.
        /// </summary>
        public NereusDecodeStrategy(IUniqueName parent) : base(parent, "Nereus", typeof(NereusDataSentence))
        {
            Config = new NereusConfig();

            _shipPositionObserver =
                new ObservationObserverEx<Geographic2DObservation>(OnShipPosition);
            _shipSpeedObserver =
                new ObservationObserverEx<LinearVelocityObservation>(OnShipSpeed);
            _rovReferenceVehicleHeadingObserver =
                new ObservationObserverEx<HeadingObservation>(OnReferenceHeading);
            _depthObserver =
                new ObservationObserverEx<DistanceObservation>(OnDepth);
            _toolPositionObserver =
                new ObservationObserverEx<Geographic2DObservation>(OnToolPosition);
            _toolDepthObserver =
                new ObservationObserverEx<ElevationObservation>(OnToolDepth);
            _vehicleReferenceHeadingObserver =
                new ObservationObserverEx<HeadingObservation>(OnVehicleRefHeading);
            _usblObserver =
                new ObservationObserverEx<UsblObservation>(OnUsbl);
            _lceTensionObserver =
                new ObservationObserverEx<ForceObservation>(OnLceTension);
            _kpObserver =
                new ObservationObserverEx<DistanceObservation>(OnKp);

            _umbilicalOutDataSource =
                DataSource.AddChild<DistanceObservation>("Umbilical-Out");
            _umbilicalTensionDataSource =
                DataSource.AddChild<ForceObservation>("Umbilical-Tension");
            _speedDataSource =
                DataSource.AddChild<SpeedObservation>("Speed");
            _newTravelDataSource =
                DataSource.AddChild<DistanceObservation>("New-Travel");
            _totalTravelDataSource =
                DataSource.AddChild<DistanceObservation>("Total-Travel");
            _burialDepthDataSource =
                DataSource.AddChild<DistanceObservation>("Burial-Depth");
            _pitchRollDataSource =
                DataSource.AddChild<PitchRollObservation>("Pitch-Roll");
            _subDepthDataSource =
                DataSource.AddChild<ElevationObservation>("Sub-Depth");
            _headingDataSource =
                DataSource.AddChild<HeadingObservation>("Heading");
        }

        public override XElement ToXElement(XName name)
        {
            // The whole Config is stored as one JSON string in the element's text, not as child
            // elements.
            var value = JsonConvert.SerializeObject(Config);
            return new XElement(name, value);
        }

        public override void FromXElement(XElement element)
        {
            // A null element keeps the current Config.
            if (element == null) return;
            var value = element.Value;
            // Only Config is replaced here; the observers keep their previous ids until
            // ApplyConfig is called.
            Config = JsonConvert.DeserializeObject<NereusConfig>(value);
        }

        public NereusConfig Config { get; private set; }

        public void UpdateConfig(NereusConfig config)
        {
            if (config == null) return;
            // Stores a new NereusConfig built from the argument rather than the argument itself,
            // then pushes the source ids to the observers; a null argument changes nothing.
            Config = new NereusConfig(config);
            ApplyConfig();
        }

        public void ApplyConfig()
        {
            // Each Config id goes to exactly one observer; which cached field gets updated is
            // decided by that observer's handler.
            _shipPositionObserver.DataSourceId = Config.ShipPositionDataSourceId;
            _shipSpeedObserver.DataSourceId = Config.ShipSpeedDataSourceId;
            _rovReferenceVehicleHeadingObserver.DataSourceId = Config.RovReferenceVehicleHeadingDataSourceId;
            _depthObserver.DataSourceId = Config.DepthDataSourceId;
            _toolPositionObserver.DataSourceId = Config.ToolPositionDataSourceId;
            _toolDepthObserver.DataSourceId = Config.ToolDepthDataSourceId;
            _vehicleReferenceHeadingObserver.DataSourceId = Config.VehicleReferenceHeadingDataSourceId;
            _usblObserver.DataSourceId = Config.UsblDataSourceId;
            _lceTensionObserver.DataSourceId = Config.LceTensionDataSourceId;
            _kpObserver.DataSourceId = Config.KpDataSourceId;
        }

        public override void Dispose()
        {
            // All ten observers are disposed before the base class.
            _shipPositionObserver.Dispose();
            _shipSpeedObserver.Dispose();
            _rovReferenceVehicleHeadingObserver.Dispose();
            _depthObserver.Dispose();
            _toolPositionObserver.Dispose();
            _toolDepthObserver.Dispose();
            _vehicleReferenceHeadingObserver.Dispose();
            _usblObserver.Dispose();
            _lceTensionObserver.Dispose();
            _kpObserver.Dispose();
            base.Dispose();
        }

        readonly ObservationObserverEx<Geographic2DObservation> _shipPositionObserver;
        readonly ObservationObserverEx<LinearVelocityObservation> _shipSpeedObserver;
        readonly ObservationObserverEx<HeadingObservation> _rovReferenceVehicleHeadingObserver;
        readonly ObservationObserverEx<DistanceObservation> _depthObserver;
        readonly ObservationObserverEx<Geographic2DObservation> _toolPositionObserver;
        readonly ObservationObserverEx<ElevationObservation> _toolDepthObserver;
        readonly ObservationObserverEx<HeadingObservation> _vehicleReferenceHeadingObserver;
        readonly ObservationObserverEx<UsblObservation> _usblObserver;
        readonly ObservationObserverEx<ForceObservation> _lceTensionObserver;
        readonly ObservationObserverEx<DistanceObservation> _kpObserver;

        readonly DataSource<DistanceObservation> _umbilicalOutDataSource;
        readonly DataSource<ForceObservation> _umbilicalTensionDataSource;
        readonly DataSource<SpeedObservation> _speedDataSource;
        readonly DataSource<DistanceObservation> _newTravelDataSource;
        readonly DataSource<DistanceObservation> _totalTravelDataSource;
        readonly DataSource<DistanceObservation> _burialDepthDataSource;
        readonly DataSource<PitchRollObservation> _pitchRollDataSource;
        readonly DataSource<ElevationObservation> _subDepthDataSource;
        readonly DataSource<HeadingObservation> _headingDataSource;

        public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Encoding.ASCII turns any byte above 127 into '?'.
            var str = Encoding.ASCII.GetString(buffer, offset, count);
            // Only trailing CR and LF are removed; any other whitespace stays in the last field.
            str = str.TrimEnd('\r', '\n');
            var sep = new[] {',', '*'};
            // Splitting on both ',' and '*' puts a checksum after '*' into its own last field:
            // "A,B*1F" gives ["A","B","1F"]. Empty fields between adjacent commas are kept, so
            // field positions stay fixed.
            var components = str.Split(sep);
            // Latency is copied from Config onto the sentence, and every observation below is
            // stamped with the sentence's ActualSystemTime rather than with systemTime.
            var sentence = new NereusDataSentence(systemTime, components, Config)
            {
                Latency = Config.Latency
            };
            // A value is published only when the sentence marks it valid, so a missing or
            // unparsable field yields no observation on that source.
            if (sentence.UmbilicalOut.IsValid)
                _umbilicalOutDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime,
                    sentence.UmbilicalOut));
            if (sentence.UmbilicalTension.IsValid)
                _umbilicalTensionDataSource.Publish(new ForceObservation(sentence.ActualSystemTime,
                    sentence.UmbilicalTension));
            if (sentence.Speed.IsValid)
                _speedDataSource.Publish(new SpeedObservation(sentence.ActualSystemTime,
                    sentence.Speed));
            if (sentence.NewTravel.IsValid)
                _newTravelDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime,
                    sentence.NewTravel));
            if (sentence.TotalTravel.IsValid)
                _totalTravelDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime,
                    sentence.TotalTravel));
            if (sentence.BurialDepth.IsValid)
                _burialDepthDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime,
                    sentence.BurialDepth));
            // Pitch and roll share one observation, published only when both are valid.
            if (sentence.Roll.IsValid && sentence.Pitch.IsValid)
                _pitchRollDataSource.Publish(new PitchRollObservation(sentence.ActualSystemTime,
                    sentence.Pitch, sentence.Roll));
            // Sub-depth goes through Inverse() before it is published as an elevation; the output
            // side applies Inverse() to the tool elevation in the same way.
            if (sentence.SubDepth.IsValid)
                _subDepthDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime,
                    sentence.SubDepth.Inverse()));
            if (sentence.Heading.IsValid)
                _headingDataSource.Publish(new HeadingObservation(sentence.ActualSystemTime,
                    sentence.Heading));

            // The sentence itself is handed on only after all the per-value observations are
            // published.
            NotifyNewDataSentence(sentence);
        }

        /// <summary>
        /// Calls in this class without a receiver bind to this static method, not to the extension
        /// of the same shape.
        /// </summary>
        public static TU GetObsValue<T, TU>(T obs, TimeSpan maxAge, Func<T, TU> getValueFunc, TU defaultReturn)
            where T : Observation
        {
            if (obs != null && obs.Age <= maxAge)
            {
                return getValueFunc(obs);
            }

            return defaultReturn;
        }

        /// <summary>
        /// Each handler only keeps the most recent observation; nothing is computed until
        /// GetOutputMessages runs.
        /// </summary>
        void OnKp(object arg1, DistanceObservation arg2)
        {
            _kpObs = arg2;
        }

        void OnLceTension(object arg1, ForceObservation arg2)
        {
            _lceTensionobs = arg2;
        }

        void OnUsbl(object arg1, UsblObservation arg2)
        {
            _usblObs = arg2;
        }

        void OnVehicleRefHeading(object arg1, HeadingObservation arg2)
        {
            _vehicleRefHeading = arg2;
        }

        void OnToolDepth(object arg1, ElevationObservation arg2)
        {
            _toolDepthObs = arg2;
        }

        void OnToolPosition(object arg1, Geographic2DObservation arg2)
        {
            _toolPosition = arg2;
        }

        void OnDepth(object arg1, DistanceObservation arg2)
        {
            _depthObs = arg2;
        }

        void OnReferenceHeading(object arg1, HeadingObservation arg2)
        {
            _rovRefHeading = arg2;
        }

        void OnShipSpeed(object arg1, LinearVelocityObservation arg2)
        {
            _shipSpeedObs = arg2;
        }

        void OnShipPosition(object arg1, Geographic2DObservation arg2)
        {
            _shipPosition = arg2;
        }

        /// <summary>
        /// Latest observation per input, null until the first one arrives; GetOutputMessages treats
        /// null the same as stale data.
        /// </summary>
        Geographic2DObservation _shipPosition;
        LinearVelocityObservation _shipSpeedObs;
        HeadingObservation _rovRefHeading;
        DistanceObservation _depthObs;
        Geographic2DObservation _toolPosition;
        ElevationObservation _toolDepthObs;
        HeadingObservation _vehicleRefHeading;
        UsblObservation _usblObs;
        ForceObservation _lceTensionobs;
        DistanceObservation _kpObs;

        public IEnumerable<byte[]> GetOutputMessages()
        {
            // Inputs older than 30 seconds, or never received, fall back to position (0,0), zero
            // speed, zero tension, and empty angles and lengths.
            var obsAge = TimeSpan.FromSeconds(30);

            var shipPosition = GetObsValue(_shipPosition, obsAge, (o => o.Geographic2D),
                new Geographic2D(0, 0));
            var shipSpeed = GetObsValue(_shipSpeedObs, obsAge, (o => o.SOG),
                Speed.Zero);
            var rovRefHeading = GetObsValue(_rovRefHeading, obsAge, (o => o.Heading),
                Angle.Empty);

            var depth = GetObsValue(_depthObs, obsAge, (o => o.Distance),
                Length.Empty);

            var toolPosition = GetObsValue(_toolPosition, obsAge,
                (o => o.Geographic2D), new Geographic2D(0, 0));

            // The tool elevation goes through Inverse() so it is written as a depth, like the
            // depth field.
            var toolDepth = GetObsValue(_toolDepthObs, obsAge, (o => o.Elevation.Inverse()),
                Length.Empty);

            var vehicleRefHeading = GetObsValue(_vehicleRefHeading, obsAge, (o => o.Heading),
                Angle.Empty);

            // X, Y and Z all come from the one cached USBL observation, so they are either all
            // fresh or all defaults.
            var usblX = GetObsValue(_usblObs, obsAge, (o => o.XValue),
                Length.Empty);

            var usblY = GetObsValue(_usblObs, obsAge, (o => o.YValue),
                Length.Empty);

            var usblZ = GetObsValue(_usblObs, obsAge, (o => o.ZValue),
                Length.Empty);

            var lceTension = GetObsValue(_lceTensionobs, obsAge, (o => o.Force),
                Force.FromNewton(0));

            var kpObs = GetObsValue(_kpObs, obsAge, (o => o.Distance),
                Length.Empty);

            // Fields are joined with commas, and each of the two positions carries its own comma
            // between latitude and longitude.
            var components = string.Join(",", GetOutputMessageComponents(
                shipPosition, shipSpeed, rovRefHeading, depth,
                toolPosition, toolDepth, vehicleRefHeading,
                usblX, usblY, usblZ, lceTension, kpObs, Config.SpeedOutUnit, Config.DepthOutUnit,
                Config.UsblOutUnit, Config.TensionOutUnit, Config.KpOutUnit));

            // The line ending is added after the join, so no comma comes before it;
            // LineEndingOption.None sends the line with no ending.
            components += Config.LineEndingOption.ToLineEndingString();
            var buffer = Encoding.ASCII.GetBytes(components);
            // Exactly one message is yielded per enumeration; as this is an iterator, the caches
            // are read only when the caller starts enumerating.
            yield return buffer;
        }

        static IEnumerable<string> GetOutputMessageComponents(Geographic2D shipPosition, Speed shipSpeed,
            Angle rovRefHeading,
            Length depth, Geographic2D toolPosition, Length toolDepth, Angle vehicleRefHeading, Length usblX,
            Length usblY, Length usblZ, Force lceTension, Length kpObs, SpeedUnit speedUnit, LengthUnit depthUnit,
            LengthUnit usblUnit,
            ForceUnit tensionUnit, LengthUnit kpUnit)
        {
            // The ship position comes first and the tool position later, each as
            // latitude,longitude from FormatNereus.
            yield return shipPosition.FormatNereus();
            var speed = shipSpeed.ToUnitType(speedUnit);
            // Speed goes out in tenths of the configured unit: 2.46 becomes 24.6, rounds to 25 and
            // is written "0025".
            speed = speed.Multiply(10);
            // Math.Round rounds halves to even, so 23.5 gives 24 but 22.5 gives 22. Values wider
            // than the pattern print in full, so 12345 stays "12345".
            yield return Math.Round(speed.Value).ToString("0000");
            // Reference heading goes out in tenths of a degree: 123.46 gives 1234.6, which rounds
            // to 1235, written "1235".
            yield return Math.Round(rovRefHeading.DecimalDegrees * 10).ToString("0000");
            // Depths take six characters either way: 42 gives "000042" and -42 gives "-00042".
            yield return Math.Round(depth.ToUnitType(depthUnit).Value).ToString("000000;-00000");
            yield return toolPosition.FormatNereus();
            yield return Math.Round(toolDepth.ToUnitType(depthUnit).Value).ToString("000000;-00000");
            // Vehicle reference heading is in whole degrees and three digits: 7.6 gives "008".
            yield return Math.Round(vehicleRefHeading.DecimalDegrees).ToString("000");
            // USBL offsets and tension use five characters either way: 12 in the chosen unit gives
            // "00012" and -12 gives "-0012".
            yield return Math.Round(usblX.ToUnitType(usblUnit).Value).ToString("00000;-0000");
            yield return Math.Round(usblY.ToUnitType(usblUnit).Value).ToString("00000;-0000");
            yield return Math.Round(usblZ.ToUnitType(usblUnit).Value).ToString("00000;-0000");
            yield return Math.Round(lceTension.ToUnitType(tensionUnit).Value).ToString("00000;-0000");
            // KP takes seven characters in kpUnit: 1500 gives "0001500".
            yield return Math.Round(kpObs.ToUnitType(kpUnit).Value).ToString("0000000;-000000");
        }
    }
}
