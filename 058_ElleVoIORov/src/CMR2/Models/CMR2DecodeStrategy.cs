/*
 * Decodes comma-separated ASCII sentences into vehicle, jet-port and cable-tracker observations,
 * and builds an outbound "$SHIP" line from cached ship and ROV data. Decode turns one received
 * line into a CMR2DataSentence, publishes each valid field to its own child data source, then
 * raises the new-sentence notification. In the other direction, seven observers take their source
 * ids from Config through ApplyConfig, and each keeps only the latest observation it receives.
 * GetOutputMessages formats whatever of that cache is no older than 30 seconds. Config is
 * persisted as JSON inside an XML element; after FromXElement replaces it, ApplyConfig must run
 * before the observers follow the new ids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Newtonsoft.Json;

namespace ElleVo.IO.Rov.CMR2.Models
{
    /// <summary>
    /// Derives from DataSentenceStrategy, which supplies the root DataSource that the constructor
    /// hangs its child sources on and the NotifyNewDataSentence call used by Decode.
    /// </summary>
    internal class CMR2DecodeStrategy : DataSentenceStrategy
    {
        public CMR2DecodeStrategy(IUniqueName parent) : base(parent, "CMR2", typeof(CMR2DataSentence))
        {
            // A default config exists from construction, so Decode and GetOutputMessages can read
            // Config before any XML is loaded; the observers still have no source ids until
            // ApplyConfig runs.
            Config = new CMR2Config();

            // Each observer forwards matching observations to a handler that only caches the
            // latest one in a field; those fields are read only by GetOutputMessages.
            _shipPositionObserver = new ObservationObserverEx<Geographic2DObservation>(OnShipPosition);
            _shipHeadingObserver = new ObservationObserverEx<HeadingObservation>(OnShipHeading);
            _shipPitchRollObserver = new ObservationObserverEx<PitchRollObservation>(OnShipPitchRoll);
            _rovPositionObserver = new ObservationObserverEx<Geographic2DObservation>(OnRovPosition);
            _rovDccObserver = new ObservationObserverEx<DistanceObservation>(OnRovDcc);
            _rovKpObserver = new ObservationObserverEx<DistanceObservation>(OnRovKp);
            _usblObserver = new ObservationObserverEx<UsblObservation>(OnUsbl);

            // Published outputs form three branches under the strategy's DataSource: Vehicle
            // (pitch-roll, heading, burial depth, depth), Jet-Port (burial depth) and CableTracker
            // (burial depth, offsets, altitude, four signals, error code).
            var vehicleDs = DataSource.AddChild("Vehicle", "Vehicle");
            _vehiclePitchRollDataSource = vehicleDs.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
            _vehicleHeadingDataSource = vehicleDs.AddChild<HeadingObservation>("Heading", "Heading");
            _vehicleBurialDepthDataSource = vehicleDs.AddChild<DistanceObservation>("DepthOfBurial", "Depth of Burial");
            _vehicleDepthDataSource = vehicleDs.AddChild<ElevationObservation>("Depth", "Depth");

            var jetPortDs = DataSource.AddChild("Jet-Port", "Jet Port");
            _jetPortBurialDepthDataSource = jetPortDs.AddChild<DistanceObservation>("DepthOfBurial", "Depth of Burial");

            var cableTrackerDs = DataSource.AddChild("CableTracker", "Cable Tracker");
            _cableTrackerDoBDataSource = cableTrackerDs.AddChild<DistanceObservation>("DepthOfBurial", "Depth of Burial");
            _cableTrackerHorizOffsetDataSource = cableTrackerDs.AddChild<DistanceObservation>("HorizOffset", "Horiz Offset");
            _cableTrackerVertOffsetDataSource = cableTrackerDs.AddChild<DistanceObservation>("VertOffset", "Vert Offset");
            _cableTrackerAltitudeDataSource = cableTrackerDs.AddChild<DistanceObservation>("Altitude", "Altitude");
            _cableTrackerSignal1DataSource = cableTrackerDs.AddChild<DoubleObservation>("Signal1", "Signal 1");
            _cableTrackerSignal2DataSource = cableTrackerDs.AddChild<DoubleObservation>("Signal2", "Signal 2");
            _cableTrackerSignal3DataSource = cableTrackerDs.AddChild<DoubleObservation>("Signal3", "Signal 3");
            _cableTrackerSignal4DataSource = cableTrackerDs.AddChild<DoubleObservation>("Signal4", "Signal 4");
            _cableTrackerErrorCodeDataSource = cableTrackerDs.AddChild<DoubleObservation>("ErrorCode", "Error Code");
        }

        /// <summary>
        /// Stores the whole Config as one JSON string in the element's text, so the XML holds no
        /// per-field elements.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var s = JsonConvert.SerializeObject(Config);
            return new XElement(name, s);
        }

        /// <summary>
        /// A null element leaves the current Config untouched. The replacement is not pushed to the
        /// observers here; the caller must run ApplyConfig afterwards for the new source ids to
        /// take effect.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            var s = element.Value;
            Config = JsonConvert.DeserializeObject<CMR2Config>(s);
        }

        public CMR2Config Config { get; private set; }

        /// <summary>
        /// A null config is ignored. Otherwise a new CMR2Config built from the argument is stored
        /// instead of the argument itself, and the observer ids are re-applied at once.
        /// </summary>
        public void UpdateConfig(CMR2Config config)
        {
            if (config == null)
                return;

            Config = new CMR2Config(config);
            ApplyConfig();
        }

        /// <summary>
        /// Cached observations are not cleared here, so a value received from the previous source
        /// can still be output until it is replaced or exceeds the 30-second limit in
        /// GetOutputMessages.
        /// </summary>
        public void ApplyConfig()
        {
            _shipPositionObserver.DataSourceId = Config.ShipPositionDataSourceId;
            _shipHeadingObserver.DataSourceId = Config.ShipHeadingDataSourceId;
            _shipPitchRollObserver.DataSourceId = Config.ShipPitchRollDataSourceId;
            _rovPositionObserver.DataSourceId = Config.RovPositionDataSourceId;
            _rovDccObserver.DataSourceId = Config.RovDccDataSourceId;
            _rovKpObserver.DataSourceId = Config.RovKpDataSourceId;
            _usblObserver.DataSourceId = Config.UsblDataSourceId;
        }

        public override void Dispose()
        {
            _shipPositionObserver.Dispose();
            _shipHeadingObserver.Dispose();
            _shipPitchRollObserver.Dispose();
            _rovPositionObserver.Dispose();
            _rovDccObserver.Dispose();
            _rovKpObserver.Dispose();
            _usblObserver.Dispose();

            base.Dispose();
        }


        /// <summary>
        /// Expects one sentence in buffer from offset for count bytes. Trailing CR and LF are
        /// removed and the text is split on both ',' and '*', so a checksum after '*' ends up as
        /// the last component: "A,1.5,2*3F\r\n" gives "A", "1.5", "2", "3F". Field positions and
        /// validation are left to CMR2DataSentence, which also receives Config.
        /// </summary>
        public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Bytes above 0x7F become '?' under ASCII decoding.
            var sentence = Encoding.ASCII.GetString(buffer, offset, count);
            sentence = sentence.TrimEnd(new[] { '\r', '\n' });
            var components = sentence.Split(new[] { ',', '*' });
            // Latency is set from Config in the object initializer, after the sentence's
            // constructor has run; every publish below timestamps with ActualSystemTime rather
            // than the raw systemTime.
            var dataSentence = new CMR2DataSentence(systemTime, components, Config)
            {
                Latency = Config.Latency
            };

            // Pitch and roll go out as one observation, so if either is invalid neither is
            // published.
            if (dataSentence.VehiclePitch.IsValid && dataSentence.VehicleRoll.IsValid)
                _vehiclePitchRollDataSource.Publish(new PitchRollObservation(dataSentence.ActualSystemTime, dataSentence.VehiclePitch, dataSentence.VehicleRoll));

            if (dataSentence.VehicleHeading.IsValid)
                _vehicleHeadingDataSource.Publish(new HeadingObservation(dataSentence.ActualSystemTime, dataSentence.VehicleHeading));

            if (dataSentence.JetPortBurialDepth.IsValid)
                _jetPortBurialDepthDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.JetPortBurialDepth));

            if (dataSentence.CableTrackerDoB.IsValid)
                _cableTrackerDoBDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerDoB));

            if (dataSentence.CableTrackerHorizOffset.IsValid)
                _cableTrackerHorizOffsetDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerHorizOffset));

            if (dataSentence.CableTrackerVertOffset.IsValid)
                _cableTrackerVertOffsetDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerVertOffset));

            if (dataSentence.CableTrackerAltitude.IsValid)
                _cableTrackerAltitudeDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerAltitude));

            if (dataSentence.VehicleBurialDepth.IsValid)
                _vehicleBurialDepthDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.VehicleBurialDepth));

            // The signal and error-code fields are plain doubles, checked with the IsValid()
            // extension rather than the IsValid property used by the unit types above.
            if (dataSentence.CableTrackerSignal1.IsValid())
                _cableTrackerSignal1DataSource.Publish(new DoubleObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerSignal1));

            if (dataSentence.CableTrackerSignal2.IsValid())
                _cableTrackerSignal2DataSource.Publish(new DoubleObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerSignal2));

            if (dataSentence.CableTrackerSignal3.IsValid())
                _cableTrackerSignal3DataSource.Publish(new DoubleObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerSignal3));

            if (dataSentence.CableTrackerSignal4.IsValid())
                _cableTrackerSignal4DataSource.Publish(new DoubleObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerSignal4));

            if (dataSentence.CableTrackerErrorCode.IsValid())
                _cableTrackerErrorCodeDataSource.Publish(new DoubleObservation(dataSentence.ActualSystemTime, dataSentence.CableTrackerErrorCode));

            // The elevation source receives VehicleDepth.Inverse(), not the depth value as
            // decoded.
            if (dataSentence.VehicleDepth.IsValid)
                _vehicleDepthDataSource.Publish((new ElevationObservation(dataSentence.ActualSystemTime, dataSentence.VehicleDepth.Inverse())));

            // Raised for every decoded sentence, even when no field was valid and nothing was
            // published.
            NotifyNewDataSentence(dataSentence);
        }

        /// <summary>
        /// The observers feed the cache fields further down; the DataSource fields are the publish
        /// targets created in the constructor.
        /// </summary>
        private readonly ObservationObserverEx<Geographic2DObservation> _shipPositionObserver;
        private readonly ObservationObserverEx<HeadingObservation> _shipHeadingObserver;
        private readonly ObservationObserverEx<PitchRollObservation> _shipPitchRollObserver;
        private readonly ObservationObserverEx<Geographic2DObservation> _rovPositionObserver;
        private readonly ObservationObserverEx<UsblObservation> _usblObserver;
        private readonly ObservationObserverEx<DistanceObservation> _rovDccObserver;
        private readonly ObservationObserverEx<DistanceObservation> _rovKpObserver;
        private readonly DataSource<PitchRollObservation> _vehiclePitchRollDataSource;
        private readonly DataSource<HeadingObservation> _vehicleHeadingDataSource;
        private readonly DataSource<DistanceObservation> _jetPortBurialDepthDataSource;
        private readonly DataSource<DistanceObservation> _cableTrackerDoBDataSource;
        private readonly DataSource<DistanceObservation> _cableTrackerHorizOffsetDataSource;
        private readonly DataSource<DistanceObservation> _cableTrackerVertOffsetDataSource;
        private readonly DataSource<DistanceObservation> _cableTrackerAltitudeDataSource;
        private readonly DataSource<DistanceObservation> _vehicleBurialDepthDataSource;
        private readonly DataSource<DoubleObservation> _cableTrackerSignal1DataSource;
        private readonly DataSource<DoubleObservation> _cableTrackerSignal2DataSource;
        private readonly DataSource<DoubleObservation> _cableTrackerSignal3DataSource;
        private readonly DataSource<DoubleObservation> _cableTrackerSignal4DataSource;
        private readonly DataSource<DoubleObservation> _cableTrackerErrorCodeDataSource;
        private readonly DataSource<ElevationObservation> _vehicleDepthDataSource;
        /// <summary>
        /// Latest observation from each observer, null until the first callback; GetOutputMessages
        /// treats null the same as stale.
        /// </summary>
        private UsblObservation _usblObs;
        private DistanceObservation _rovDcc;
        private Geographic2DObservation _shipPosition;
        private HeadingObservation _shipHeading;
        private PitchRollObservation _shipPitchRoll;
        private Geographic2DObservation _rovPosition;
        private DistanceObservation _rovKp;

        /// <summary>
        /// Returns the extracted value when the observation exists and its Age is at most maxAge,
        /// otherwise defaultReturn. The bound is inclusive: with maxAge 30 s, an age of exactly 30
        /// s still yields the value, while 30.001 s yields the default.
        /// </summary>
        public static TU GetObsValue<T, TU>(T obs, TimeSpan maxAge, Func<T, TU> getValueFunc, TU defaultReturn) where T : Observation
        {
            if (obs != null && obs.Age <= maxAge)
                return getValueFunc(obs);

            return defaultReturn;
        }

        /// <summary>
        /// Each handler only overwrites its cache field with no validity or age check, so the most
        /// recent callback always wins; the sender argument is ignored.
        /// </summary>
        private void OnUsbl(object arg1, UsblObservation arg2)
        {
            _usblObs = arg2;
        }

        private void OnShipPosition(object arg1, Geographic2DObservation arg2)
        {
            _shipPosition = arg2;
        }

        private void OnShipHeading(object arg1, HeadingObservation arg2)
        {
            _shipHeading = arg2;
        }

        private void OnShipPitchRoll(object arg1, PitchRollObservation arg2)
        {
            _shipPitchRoll = arg2;
        }

        private void OnRovPosition(object arg1, Geographic2DObservation arg2)
        {
            _rovPosition = arg2;
        }

        private void OnRovDcc(object arg1, DistanceObservation arg2)
        {
            _rovDcc = arg2;
        }

        private void OnRovKp(object arg1, DistanceObservation arg2)
        {
            _rovKp = arg2;
        }

        /// <summary>
        /// Yields one ASCII line per call. Any input older than 30 seconds, or never received, is
        /// replaced by its Empty value, or by latitude and longitude (0, 0) for positions, so the
        /// line keeps the same field count whatever is missing.
        /// </summary>
        public IEnumerable<byte[]> GetOutputMessages()
        {
            var maxAge = TimeSpan.FromSeconds(30);

            var usblX = GetObsValue(_usblObs, maxAge, o => o.XValue, Length.Empty);
            var usblY = GetObsValue(_usblObs, maxAge, o => o.YValue, Length.Empty);
            var usblZ = GetObsValue(_usblObs, maxAge, o => o.ZValue, Length.Empty);
            var rovDcc = GetObsValue(_rovDcc, maxAge, o => o.Distance, Length.Empty);
            var shipPosition = GetObsValue(_shipPosition, maxAge, o => o.Geographic2D, new Common.Coordinates.Geographic2D(0, 0));
            var shipHeading = GetObsValue(_shipHeading, maxAge, o => o.Heading, Angle.Empty);
            var shipPitch = GetObsValue(_shipPitchRoll, maxAge, o => o.Pitch, Angle.Empty);
            var shipRoll = GetObsValue(_shipPitchRoll, maxAge, o => o.Roll, Angle.Empty);
            var rovPosition = GetObsValue(_rovPosition, maxAge, o => o.Geographic2D, new Common.Coordinates.Geographic2D(0, 0));
            var rovKp = GetObsValue(_rovKp, maxAge, o => o.Distance, Length.Empty);

            // Since each position contributes "lat,lon", the joined line has 13 comma-separated
            // fields: $SHIP, USBL X, Y, Z, DCC, ship lat, ship lon, heading, pitch, roll, ROV lat,
            // ROV lon, KP, followed by CR LF.
            var outputMessage = string.Join(",", GetOutputMessageComponents("$SHIP", usblX, usblY, usblZ, rovDcc, shipPosition, shipHeading, shipPitch, shipRoll, rovPosition, rovKp)) + "\r\n";

            var msg = Encoding.ASCII.GetBytes(outputMessage);
            yield return msg;
        }

        /// <summary>
        /// Field order here defines the output line. Every number uses the invariant culture, so
        /// the decimal separator is always '.' and never clashes with the comma delimiter; metres
        /// get 2 decimals, heading 1, pitch and roll 3, KP 4.
        /// </summary>
        private static IEnumerable<string> GetOutputMessageComponents(string hdr,
            Length usblX, Length usblY, Length usblZ, Length rovDcc, Geographic2D shipPosition,
            Angle shipHeading, Angle shipPitch, Angle shipRoll, Geographic2D rovPosition, Length rovKp)
        {
            yield return hdr;                               // UDP Header
            yield return usblX.Metres.ToString("0.00", CultureInfo.InvariantCulture);     // Sub Sea Wet End X Value
            yield return usblY.Metres.ToString("0.00", CultureInfo.InvariantCulture);     // Sub Sea Wet Y Value
            yield return usblZ.Metres.ToString("0.00", CultureInfo.InvariantCulture);     // Sub Sea Wet Z Value
            yield return rovDcc.Metres.ToString("0.00", CultureInfo.InvariantCulture);
            yield return shipPosition.FormatCMR2();         // Ship Lat, Lon
            yield return shipHeading.DecimalDegrees.ToString("0.0", CultureInfo.InvariantCulture);  // Ship Heading
            yield return shipPitch.DecimalDegrees.ToString("0.000", CultureInfo.InvariantCulture);  // Ship Pitch
            yield return shipRoll.DecimalDegrees.ToString("0.000", CultureInfo.InvariantCulture);   // Ship Roll
            yield return rovPosition.FormatCMR2();             // ROV Lat, Lon
            // A KP distance of 12345.6 m is written as 12.3456.
            yield return rovKp.Kilometres.ToString("0.0000", CultureInfo.InvariantCulture); // ROV KP displayed as km
        }
    }
    
    /// <summary>
    /// Extension helpers for CMR2 output formatting and observation age checks.
    /// </summary>
    internal static class Extensions
    {
        private static (int, double) SplitDouble(this double value)
        {
            var whole = (int)value;
            var rem = value % 1d;
            return (whole, rem);
        }

        public static string FormatCMR2(this Geographic2D pos)
        {
            // Both latitude and longitude use the custom DMM.MMMMM format of the coordinate type,
            // separated by a comma, with a point as the decimal separator whatever the culture.
            return FormattableString.Invariant($"{pos.Lat:DMM.MMMMM},{pos.Lon:DMM.MMMMM}");
        }

        /// <summary>
        /// Extension form of the same inclusive age test, callable as obs.GetObsValue(maxAge,
        /// selector, default).
        /// </summary>
        public static TU GetObsValue<T, TU>(this T obs, TimeSpan maxAge, Func<T, TU> getValueFunc, TU defaultReturn) where T : Observation
        {
            if (obs != null && obs.Age <= maxAge)
                return getValueFunc(obs);

            return defaultReturn;
        }
    }
}
