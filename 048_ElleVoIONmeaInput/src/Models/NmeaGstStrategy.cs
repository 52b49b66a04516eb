/*
 * Decodes GST sentences and publishes the RMS value, the three error-ellipse components and the
 * three per-axis position accuracies, each as its own child stream, all stamped with the same
 * system time. The stale-data monitor is refreshed before publishing, and the sentence is
 * forwarded last.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaGstStrategy : NmeaStrategy
    {
        public NmeaGstStrategy(IUniqueName parent)
            : base(parent, "GST", typeof(NmeaGst))
        {
            // The display names here are what subscribers see; the property names differ, for
            // example Sigma* for the "Accuracy" streams.
            RmsDataSource = DataSource.AddChild<DistanceObservation>("RMS");
            ErrorEllipseSemiMajorDataSource = DataSource.AddChild<DistanceObservation>("Error Ellipse SemiMajor");
            ErrorEllipseSemiMinorDataSource = DataSource.AddChild<DistanceObservation>("Error Ellipse SemiMinor");
            ErrorEllipseOrientationDataSource = DataSource.AddChild<AngleObservation>("Error Ellipse Orientation");
            SigmaLatitudeDataSource = DataSource.AddChild<DistanceObservation>("Latitude Accuracy");
            SigmaLongitudeDataSource = DataSource.AddChild<DistanceObservation>("Longitude Accuracy");
            // Height accuracy uses an ElevationObservation stream, while latitude and longitude
            // accuracy use DistanceObservation; subscribers must expect the different type.
            SigmaHeightDataSource = DataSource.AddChild<ElevationObservation>("Height Accuracy");
        }

        public DataSource<DistanceObservation> RmsDataSource { get; set; }

        public DataSource<DistanceObservation> ErrorEllipseSemiMajorDataSource { get; set; }

        public DataSource<DistanceObservation> ErrorEllipseSemiMinorDataSource { get; set; }

        public DataSource<AngleObservation> ErrorEllipseOrientationDataSource { get; set; }

        public DataSource<DistanceObservation> SigmaLatitudeDataSource { get; set; }

        public DataSource<DistanceObservation> SigmaLongitudeDataSource { get; set; }

        public DataSource<ElevationObservation> SigmaHeightDataSource { get; set; }



        public override bool IsMatch(string[] fields)
        {
            // Matching is by suffix, so every talker prefix ending in "GST" is routed here.
            return fields[0].EndsWith("GST");
        }
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            NmeaGst sentence = new NmeaGst(systemTime, split)
            {
                Latency = Latency, 
                Data = data
            };

            // Unlike the other strategies, the monitor is refreshed before the publishes, so a
            // publish that throws still counts as fresh data.
            StaleDataMonitor.PetTheDog();

            RmsDataSource.Publish(new DistanceObservation(systemTime, sentence.Rms));
            ErrorEllipseSemiMajorDataSource.Publish(new DistanceObservation(systemTime, sentence.ErrorEllipse.SemiMajorAxis));
            ErrorEllipseSemiMinorDataSource.Publish(new DistanceObservation(systemTime, sentence.ErrorEllipse.SemiMinorAxis));
            // The ellipse orientation is taken from the ellipse's Azimuth and published as an
            // angle.
            ErrorEllipseOrientationDataSource.Publish(new AngleObservation(systemTime, sentence.ErrorEllipse.Azimuth));
            SigmaLatitudeDataSource.Publish(new DistanceObservation(systemTime, sentence.SigmaLatitude));
            SigmaLongitudeDataSource.Publish(new DistanceObservation(systemTime, sentence.SigmaLongitude));
            SigmaHeightDataSource.Publish(new ElevationObservation(systemTime, sentence.SigmaHeight));

            NotifyNewDataSentence(sentence);
            return true;
        }
    }
}
