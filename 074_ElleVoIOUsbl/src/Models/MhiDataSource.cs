/*
 * Groups the child data sources that carry MHI sentence values and publishes one decoded
 * MhiRovDataSentence into them, with every value stamped with the sentence's ActualSystemTime.
 * MhiVesselDataSource takes the vessel position and hydrophone fields. MhiDataSource takes one
 * tracked target: the ROV fields through PublishRov or the GPS3 fields through PublishGps3, both
 * written into the same set of children. Each class builds its children once in its constructor,
 * so the Publish methods only route values. A position is published only when both of its
 * coordinates are valid; every other value is published as it stands, valid or not.
 */
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.Usbl.Models
{
    /// <summary>
    /// Holds the vessel-side children; MhiRovDecodeStrategy creates one instance and passes it
    /// every decoded sentence.
    /// </summary>
    public class MhiVesselDataSource : DataSource
    {
        public Geographic2DInputDataSource Position1DataSource { get; }
        public DataSource<IntegerObservation> HydrophoneRisingStatusDataSource { get; }
        public DataSource<IntegerObservation> HydrophoneDescentStatusDataSource { get; }
        public DataSource<ElevationObservation> HydroDepthDataSource { get; }
        public DataSource<TemperatureObservation> TemperatureDataSource { get; }

        public MhiVesselDataSource(IUniqueName source,
                                   IXSerializable configSerializer = null,
                                   Type dataSentenceType = null)
            : base(source, configSerializer, dataSentenceType)
        {
            // The position child is built with this object as parent and the WGS84 datum, which
            // matches the CRS code that Publish gives each Geographic2D.
            Position1DataSource = new Geographic2DInputDataSource(this, Geodesy.Instance.WGS84);
            // The status children carry integer observations, so the raw status numbers are kept
            // here, whereas MhiDataSource turns its status values into strings.
            HydrophoneRisingStatusDataSource = AddChild<IntegerObservation>("HydrophoneRising", "HydrophoneRising");
            HydrophoneDescentStatusDataSource = AddChild<IntegerObservation>("HydrophoneDescent", "HydrophoneDescent");
            HydroDepthDataSource = AddChild<ElevationObservation>("HydrophoneDepth", "Hydro Depth");
            TemperatureDataSource = AddChild<TemperatureObservation>("Temperature", "Hydro Temperature");
        }

        /// <summary>
        /// The sentence must not be null, since it is read without a check. An exception thrown
        /// here propagates to the caller; in MhiRovDecodeStrategy that makes Decode return false,
        /// and any children already published for this sentence stay published.
        /// </summary>
        public void Publish(MhiRovDataSentence dataSentence)
        {
            // If either coordinate is invalid, no position is published for this sentence, but the
            // remaining four children are still published.
            if (dataSentence.Latitude.IsValid && dataSentence.Longitude.IsValid)
            {
                var position = new Geographic2D(dataSentence.Latitude, dataSentence.Longitude,
                                                Geodesy.Instance.WGS84.CrsCode);
                Position1DataSource.Publish(dataSentence.ActualSystemTime, position);
            }

            HydrophoneRisingStatusDataSource.Publish(new IntegerObservation(dataSentence.ActualSystemTime,
                                                                            dataSentence.HydrophoneRisingStatus));

            HydrophoneDescentStatusDataSource.Publish(new IntegerObservation(dataSentence.ActualSystemTime,
                                                                             dataSentence.HydrophoneDescentStatus));

            // Depth is passed through Inverse() before it becomes an ElevationObservation, so this
            // child receives the inverted value rather than the depth as decoded.
            HydroDepthDataSource.Publish(new ElevationObservation(dataSentence.ActualSystemTime,
                                                                  dataSentence.HydroDepth.Inverse()));

            TemperatureDataSource.Publish(new TemperatureObservation(dataSentence.ActualSystemTime,
                                                                     dataSentence.HydroTemperature));
        }
    }

    /// <summary>
    /// Holds the children for one tracked target. The same class serves both the ROV and the GPS3
    /// target, and each use gets its own instance so their observations land in separate children.
    /// </summary>
    public class MhiDataSource : DataSource
    {
        public Geographic2DInputDataSource Position2DataSource { get; }

        public DataSource<DoubleObservation> SnrDataSource { get; }
        public DataSource<StringObservation> TargetTypeDataSource { get; }
        public DataSource<StringObservation> StatusDataSource { get; }
        public DataSource<StringObservation> MeasurementSystemTypeDataSource { get; }
        public DataSource<ElevationObservation> ElevationObservationDataSource { get; }
        public DataSource<AngleObservation> AzimuthDataSource { get; }
        public DataSource<DistanceObservation> SlantRangeDataSource { get; }
        public DataSource<LeverArmObservation> XyZLeverArmDataSource { get; }

        public MhiDataSource(IUniqueName source,
                             IXSerializable configSerializer = null,
                             Type dataSentenceType = null)
            : base(source, configSerializer, dataSentenceType)
        {
            // This is the only position child here; which sentence fields feed it depends on
            // whether PublishRov or PublishGps3 is called.
            Position2DataSource = new Geographic2DInputDataSource(this, Geodesy.Instance.WGS84);
            SnrDataSource = AddChild<DoubleObservation>("SNR", "SNR");
            TargetTypeDataSource = AddChild<StringObservation>("TargetType", "Target Type");
            StatusDataSource = AddChild<StringObservation>("Status", "Status");
            MeasurementSystemTypeDataSource = AddChild<StringObservation>("MeasurementSystemType", "System Type");
            ElevationObservationDataSource = AddChild<ElevationObservation>("Elevation");
            AzimuthDataSource = AddChild<AngleObservation>("Azimuth", "Azimuth");
            SlantRangeDataSource = AddChild<DistanceObservation>("SlantRange", "Slant Range");
            XyZLeverArmDataSource = AddChild<LeverArmObservation>("LeverArm", "Lever-Arm");
        }

        /// <summary>
        /// Publishes the ROV fields. The position comes from Rov2Latitude and Rov2Longitude and
        /// needs both to be valid; the other seven children are published with no validity check.
        /// </summary>
        public void PublishRov(MhiRovDataSentence sentence)
        {
            if (sentence.Rov2Latitude.IsValid && sentence.Rov2Longitude.IsValid)
            {
                var position = new Geographic2D(sentence.Rov2Latitude, sentence.Rov2Longitude,
                                                Geodesy.Instance.WGS84.CrsCode);
                Position2DataSource.Publish(sentence.ActualSystemTime, position);
            }

            SnrDataSource.Publish(new DoubleObservation(sentence.ActualSystemTime, sentence.RovSNR));
            // Target type, status and system type are turned into text with ToString(), so these
            // children store the string form of each value.
            TargetTypeDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.RovTargetType.ToString()));
            StatusDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.RovStatus.ToString()));
            MeasurementSystemTypeDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.RovMeasurementSystemType.ToString()));
            // As in MhiVesselDataSource, depth goes through Inverse() before it becomes an
            // elevation.
            ElevationObservationDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.RovDepth.Inverse()));
            AzimuthDataSource.Publish(new AngleObservation(sentence.ActualSystemTime, sentence.RovAzimuth));
            SlantRangeDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.RovSlantRange));
            // The lever arm is built from the sentence's X, Y and Z as given, in that order.
            XyZLeverArmDataSource.Publish(new LeverArmObservation(sentence.ActualSystemTime, sentence.X, sentence.Y, sentence.Z));
        }

        /// <summary>
        /// Mirror of PublishRov fed from the Gps3-prefixed fields. Call it on a different instance
        /// from PublishRov, or the two targets' values interleave in the same children.
        /// </summary>
        public void PublishGps3(MhiRovDataSentence sentence)
        {
            if (sentence.Gps3Latitude.IsValid && sentence.Gps3Longitude.IsValid)
            {
                var position = new Geographic2D(sentence.Gps3Latitude, sentence.Gps3Longitude,
                                                Geodesy.Instance.WGS84.CrsCode);
                Position2DataSource.Publish(sentence.ActualSystemTime, position);
            }

            SnrDataSource.Publish(new DoubleObservation(sentence.ActualSystemTime, sentence.Gps3SNR));
            TargetTypeDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Gps3TargetType.ToString()));
            StatusDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Gps3Status.ToString()));
            MeasurementSystemTypeDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.Gps3MeasurementSystemType.ToString()));
            ElevationObservationDataSource.Publish(new ElevationObservation(sentence.ActualSystemTime, sentence.Gps3Depth.Inverse()));
            AzimuthDataSource.Publish(new AngleObservation(sentence.ActualSystemTime, sentence.Gps3Azimuth));
            SlantRangeDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.Gps3SlantRange));
            XyZLeverArmDataSource.Publish(new LeverArmObservation(sentence.ActualSystemTime, sentence.Gps3X, sentence.Gps3Y, sentence.Gps3Z));
        }
    }
}
