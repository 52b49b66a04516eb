/*
 * Reads five numbers from fields 1 to 5: east, north, up and range in metres, and the time since
 * the last good velocity in seconds. No count check is made, so an array shorter than six entries
 * throws IndexOutOfRangeException and a bad number throws FormatException. ToObservations reports
 * only Range, as a distance observation. BD and WD set IsBottomTracking after this constructor
 * runs.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class TrdiPD6EarthReferencedRange : TrdiPD6Sentence
    {
        public TrdiPD6EarthReferencedRange(TimeSpan systemTime, string[] fields) : base(systemTime)
        {
            East = Length.FromMetres(Double.Parse(fields[1], CultureInfo.InvariantCulture));
            North = Length.FromMetres(Double.Parse(fields[2], CultureInfo.InvariantCulture));
            Up = Length.FromMetres(Double.Parse(fields[3], CultureInfo.InvariantCulture));
            Range = Length.FromMetres(double.Parse(fields[4], CultureInfo.InvariantCulture));
            TimeSinceLastGoodVelocity = TimeSpan.FromSeconds(double.Parse(fields[5], CultureInfo.InvariantCulture));
        }

        public Length East { get; set; }

        public Length North { get; set; }

        public Length Up { get; set; }

        public Length Range { get; set; }

        public TimeSpan TimeSinceLastGoodVelocity { get; set; }

        public override DataSentenceViewModel ViewModel => new TrdiPD6EarthReferencedRangeViewModel(this);

        public override List<Observation> ToObservations()
        {
            return new List<Observation> { new DistanceObservation(ActualSystemTime, Range) };
        }
    }
}
