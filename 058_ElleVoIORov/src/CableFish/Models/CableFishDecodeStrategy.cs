/*
 * Decodes comma-separated cable fish sentences into observations and builds an outgoing status
 * line from values observed on other data sources. Decode splits each ASCII line and reads grid
 * easting and northing through the current projected CRS to publish a geographic position. It also
 * publishes pitch-roll, altitude, depth, water depth and layback, each only when valid. Five
 * observers, aimed by data source ids from CableFishConfig, keep the latest heading, USBL beacon,
 * centre chute, KP and DCC observations, which GetOutputMessages formats into one ASCII line per
 * call. ApplyConfig must run after a configuration change so the CRS and observer targets follow
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Rov.CableFish.Models
{
    internal class CableFishDecodeStrategy : DataSentenceStrategy
    {
        private readonly DataSource<PitchRollObservation> _pitchRollDataSource;
        private readonly DataSource<DistanceObservation> _altitudeDataSource;
        private readonly DataSource<ElevationObservation> _depthDataSource;
        private readonly DataSource<DistanceObservation> _waterDepthDataSource;
        /// <summary>
        /// Set only through the ProjectedCrs property, so the Removing handler stays attached to
        /// exactly the CRS in use.
        /// </summary>
        private IProjectedCrs _projectedCrs;
        private readonly Geographic2DInputDataSource _geographic2DDataSource;
        private readonly DataSource<DistanceObservation> _laybackDataSource;
        /// <summary>
        /// Each observer's callback overwrites one of the Out fields below with the newest
        /// observation. GetOutputMessages only reads those fields.
        /// </summary>
        private readonly ObservationObserverEx<AngleObservation> headingCableObserver;
        private readonly ObservationObserverEx<Geographic2DObservation> usblBeaconObserver;
        private readonly ObservationObserverEx<Geographic2DObservation> centerChuteObserver;
        private readonly ObservationObserverEx<DistanceObservation> kpObserver;
        private readonly ObservationObserverEx<DistanceObservation> dccObserver;
        private AngleObservation _headingCableObservationOut;
        private Geographic2DObservation _usblBeaconObservationOut;
        private Geographic2DObservation _centerChuteObservationOut;
        private DistanceObservation _kpObservationOut;
        private DistanceObservation _dccObservationOut;

        public CableFishDecodeStrategy(IUniqueName parent) : base(parent, "Cable Fish", typeof(CableFishDataSentence))
        {
            Config = new CableFishConfig();

            // Set before the geographic data source is created, because that source takes its
            // input CRS from this projected CRS's geographic base.
            ProjectedCrs = Geodesy.Instance.Working;
            _geographic2DDataSource = new Geographic2DInputDataSource(DataSource, ProjectedCrs.SourceGeographic2DCrs);
            _pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Pitch-Roll");
            _altitudeDataSource = DataSource.AddChild<DistanceObservation>("Altitude");
            _depthDataSource = DataSource.AddChild<ElevationObservation>("Depth");
            _waterDepthDataSource = DataSource.AddChild<DistanceObservation>("Water Depth");
            _laybackDataSource = DataSource.AddChild<DistanceObservation>("Layback");

            headingCableObserver = new ObservationObserverEx<AngleObservation>(OnHeadingCable);
            usblBeaconObserver = new ObservationObserverEx<Geographic2DObservation>(OnUsblBeacon);
            centerChuteObserver = new ObservationObserverEx<Geographic2DObservation>(OnCenterChute);
            kpObserver = new ObservationObserverEx<DistanceObservation>(OnKp);
            dccObserver = new ObservationObserverEx<DistanceObservation>(OnDcc);
        }

        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Config.FromXElement(element);

            ApplyConfig();
        }

        public CableFishConfig Config { get; private set; }

        private IProjectedCrs ProjectedCrs
        {
            get => _projectedCrs;
            // Detaching from the old CRS before attaching to the new one leaves only the current
            // CRS protected from removal. Assigning null, as Dispose does, releases it entirely.
            set
            {
                if (_projectedCrs != null)
                    _projectedCrs.Removing -= OnGeodesyRemoving;

                _projectedCrs = value;

                if (_projectedCrs != null)
                    _projectedCrs.Removing += OnGeodesyRemoving;
            }
        }

        private void OnGeodesyRemoving(object sender, Common.Events.CancelEventArgs<Common.Events.TraceData> e)
        {
            // Cancelling the Removing event blocks deletion of the CRS while this strategy uses
            // it, and the message names both the CRS and this data source.
            e.Value.Message = string.Format("{0} is used by {1}.", _projectedCrs.CrsDescription, DataSource.FullName);
            e.Cancel = true;
        }

        public void UpdateConfig(CableFishConfig config)
        {
            if (config == null)
                return;

            // An equal configuration returns early, so ApplyConfig is not rerun. Otherwise a new
            // CableFishConfig built from the argument is stored, not the caller's instance.
            if (Config.Equals(config))
                return;

            Config = new CableFishConfig(config);
            ApplyConfig();
        }

        public void ApplyConfig()
        {
            // FirstOrDefault yields null when no projected system matches the configured code; the
            // current CRS is then kept.
            ProjectedCrs = Geodesy.Instance.ProjectedSystems.FirstOrDefault(i => i.CrsCode == Config.Projected2DCrsCode) ?? ProjectedCrs;
            // Read after the CRS is chosen, so the geographic input always matches whichever CRS
            // is now current.
            _geographic2DDataSource.InputGeographic2DCrs = ProjectedCrs.SourceGeographic2DCrs;
            // Each observer is pointed at the data source id held in the config.
            headingCableObserver.DataSourceId = Config.HeadingCableDataSourceId;
            usblBeaconObserver.DataSourceId = Config.UsblBeaconDataSourceId;
            centerChuteObserver.DataSourceId = Config.CenterChuteDataSourceId;
            kpObserver.DataSourceId = Config.KpDataSourceId;
            dccObserver.DataSourceId = Config.DccDataSourceId;
        }

        public override void Dispose()
        {
            // Assigning null to ProjectedCrs detaches the Removing handler so the CRS can be
            // deleted again; this happens before base disposal.
            headingCableObserver.Dispose();
            usblBeaconObserver.Dispose();
            centerChuteObserver.Dispose();
            kpObserver.Dispose();
            dccObserver.Dispose();
            ProjectedCrs = null;

            base.Dispose();
        }

        public void Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Convert the byte array to a string and trim end of line characters  
            var sentenceString = Encoding.ASCII.GetString(buffer, offset, count);
            sentenceString = sentenceString.TrimEnd('\r', '\n');

            char[] separators = { ',', '*' };
            // Splitting on both ',' and '*' makes any text after '*' a separate last tag; for
            // example "A,1,2*3F" yields A, 1, 2 and 3F.
            var nmeaTags = sentenceString.Split(separators);

            // The sentence parses the tags and takes its Latency from the config. Every
            // observation below is stamped with its ActualSystemTime rather than the raw
            // systemTime argument.
            var dataSentence = new CableFishDataSentence(systemTime, nmeaTags)
            {
                Latency = Config.Latency //Adjust for latency
            };

            // geographic 
            var grid = (Projected2D)ProjectedCrs.ToCoordinate(dataSentence.Easting, dataSentence.Northing, null);
            if (grid.IsValid)
            {
                var geographic = ProjectedCrs.GridToGeo(grid);
                if (geographic.IsValid)
                {
                    _geographic2DDataSource.Publish(dataSentence.ActualSystemTime, geographic);
                }
            }

            // Pitch-roll needs both angles valid, and roll is published inverted.
            if (dataSentence.Pitch.IsValid && dataSentence.Roll.IsValid)
            {
                _pitchRollDataSource.Publish(new PitchRollObservation(
                    systemTime: dataSentence.ActualSystemTime,
                    pitch: dataSentence.Pitch,
                    roll: dataSentence.Roll.Inverse()));
            }

            if (dataSentence.Altitude.IsValid)
            {
                _altitudeDataSource.Publish(new DistanceObservation(
                    systemTime: dataSentence.ActualSystemTime,
                    distance: dataSentence.Altitude));
            }

            if (dataSentence.Depth.IsValid)
            {
                // Depth is published as an elevation carrying the inverted depth value.
                _depthDataSource.Publish(new ElevationObservation(
                    systemTime: dataSentence.ActualSystemTime,
                    value: dataSentence.Depth.Inverse()));
            }

            if (dataSentence.WaterDepth.IsValid)
            {
                _waterDepthDataSource.Publish(new DistanceObservation(
                    systemTime: dataSentence.ActualSystemTime,
                    distance: dataSentence.WaterDepth));
            }

            if (dataSentence.Layback.IsValid)
            {
                _laybackDataSource.Publish(new DistanceObservation(
                    systemTime: dataSentence.ActualSystemTime,
                    distance: dataSentence.Layback));
            }

            // Listeners get the parsed sentence even when none of the values above were valid.
            NotifyNewDataSentence(dataSentence);
        }

        private void OnHeadingCable(object arg1, AngleObservation arg2)
        {
            // Stored without any check; GetOutputMessages applies the 30-second age limit to
            // heading, KP and DCC.
            _headingCableObservationOut = arg2;
        }

        private void OnUsblBeacon(object arg1, Geographic2DObservation arg2)
        {
            // Beacon and chute positions carry no age limit, so the last valid one received is
            // reported until replaced.
            _usblBeaconObservationOut = arg2;
        }

        private void OnCenterChute(object arg1, Geographic2DObservation arg2)
        {
            _centerChuteObservationOut = arg2;
        }

        private void OnKp(object arg1, DistanceObservation arg2)
        {
            _kpObservationOut = arg2;
        }

        private void OnDcc(object arg1, DistanceObservation arg2)
        {
            _dccObservationOut = arg2;
        }

        public static TU GetObsValue<T, TU>(T obs, TimeSpan maxAge, Func<T, TU> getValueFunc, TU defaultReturn) where T : Observation
        {
            // Returns defaultReturn for a null observation or one older than maxAge. The limit is
            // inclusive: with 30 s, an age of exactly 30 s returns the value and 31 s returns the
            // default.
            return obs != null && obs.Age <= maxAge ? getValueFunc(obs) : defaultReturn;
        }

        public IEnumerable<byte[]> GetOutputMessages()
        {
            // Heading, KP and DCC older than thirty seconds count as invalid and are written as
            // empty fields.
            var maxAge = TimeSpan.FromSeconds(30);
            var heading = GetObsValue(_headingCableObservationOut, maxAge,
                i => i.Angle, Angle.Invalid);

            var usblEasting = Length.Invalid;
            var usblNorthing = Length.Invalid;
            var g2d = _usblBeaconObservationOut?.Geographic2D;
            if (g2d != null && g2d.IsValid)
            {
                // Positions are converted back to grid easting and northing in the same CRS that
                // Decode uses.
                var grid = ProjectedCrs.GeoToGrid(g2d);
                usblEasting = grid.Easting;
                usblNorthing = grid.Northing;
            }

            var chuteEasting = Length.Invalid;
            var chuteNorthing = Length.Invalid;
            // The time field uses the chute observation's UTC time when the chute position is
            // valid, and the current UTC clock otherwise.
            var outputTime = DateTime.UtcNow;
            var c2d = _centerChuteObservationOut?.Geographic2D;
            if (c2d != null && c2d.IsValid)
            {
                outputTime = _centerChuteObservationOut.UtcTime;
                var grid = ProjectedCrs.GeoToGrid(c2d);
                chuteEasting = grid.Easting;
                chuteNorthing = grid.Northing;
            }

            var kp = GetObsValue(_kpObservationOut, maxAge,
                i => i.Distance, Length.Invalid);

            var dcc = GetObsValue(_dccObservationOut, maxAge,
                i => i.Distance, Length.Invalid);

            var positionUnit = LengthUnit.Meters;
            var kpUnit = LengthUnit.Kilometers;

            var components = GetOutputMessageComponents(heading, usblEasting, usblNorthing, chuteEasting, chuteNorthing,
                kp, dcc, outputTime, positionUnit, kpUnit).ToList();

            // Fields are joined by commas and ended with CR LF, and the iterator yields exactly
            // one message per enumeration.
            var message = string.Join(",", components) + "\r\n";
            var bytes = Encoding.ASCII.GetBytes(message);

            yield return bytes;
        }

        private static IEnumerable<string> GetOutputMessageComponents(Angle heading, Length usblEasting, Length usblNorthing, Length chuteEasting, Length chuteNorthing, Length kp, Length dcc, DateTime outputTime, LengthUnit positionUnit = LengthUnit.Meters, LengthUnit kpUnit = LengthUnit.Kilometers)
        {
            // Invalid values become empty fields, so there are always eight fields. Heading is
            // rounded to whole degrees, for example 123.6 becomes 124.
            yield return heading.IsValid ? heading.DecimalDegrees.ToString("F0") : string.Empty;
            yield return usblEasting.IsValid ? usblEasting.ToUnitType(positionUnit).Value.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;
            yield return usblNorthing.IsValid ? usblNorthing.ToUnitType(positionUnit).Value.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;
            yield return chuteEasting.IsValid ? chuteEasting.ToUnitType(positionUnit).Value.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;
            yield return chuteNorthing.IsValid ? chuteNorthing.ToUnitType(positionUnit).Value.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;
            // KP is converted to kilometres with five decimals, so 12345.678 m gives 12.34568.
            // Positions and DCC stay in metres with two decimals, so 3.456 m gives 3.46.
            yield return kp.IsValid ? kp.ToUnitType(kpUnit).Value.ToString("F5", CultureInfo.InvariantCulture) : string.Empty;
            yield return dcc.IsValid ? dcc.ToUnitType(positionUnit).Value.ToString("F2", CultureInfo.InvariantCulture) : string.Empty;
            // Written as 24-hour hours, minutes and seconds, such as 14:05:09.
            yield return outputTime.ToString("HH:mm:ss");
        }
    }

    /// <summary>
    /// Extension form of the same age rule, callable as obs.GetObsValue(maxAge, selector, default).
    /// </summary>
    internal static class Extensions
    {
        public static TU GetObsValue<T, TU>(this T obs, TimeSpan maxAge, Func<T, TU> getValueFunc, TU defaultReturn) where T : Observation
        {
            return obs != null && obs.Age <= maxAge ? getValueFunc(obs) : defaultReturn;
        }
    }
}
