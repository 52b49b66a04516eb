/*
 * Parses the flag-6 leader line into the ensemble's settings and average sensor readings. Most
 * fields come through Flag6 enum indices and are divided to reach SI units: centimetres to metres,
 * thousandths of m/s to m/s, and hundredths of a degree or of a degree Celsius to whole units.
 * Fields 8 to 11 are kept as raw strings. The constructor throws if any numeric field is missing
 * or malformed, and IsMe recognises the line by its leading '6'.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class AsciiEnsembleLeaderData
    {
        public AsciiEnsembleLeaderData(string data)
        {
            var split = data.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            // Fields 1 to 3 hold the ping interval; see GetTimeBetweenPings.
            TimeBeweenPings = GetTimeBetweenPings(split);
            PingsPerEnsemble = AsciiEnsembleHelpers.GetInt(split, Flag6.PingsPerEnsemble);
            NumberOfDepthCells = AsciiEnsembleHelpers.GetInt(split, Flag6.NumberOfDepthCells);
            // Centimetres to metres, e.g. 25 becomes 0.25 m; blank after transmit uses the same
            // scaling.
            BinLength = Length.FromMetres(AsciiEnsembleHelpers.GetDouble(split, Flag6.BinLengthCm) / 100);
            BlankAfterTransmit = Length.FromMetres(AsciiEnsembleHelpers.GetDouble(split, Flag6.BlankAfterTransmit) / 100);
            ProfilingMode = AsciiEnsembleHelpers.GetString(split, 8);
            BuiltInTestResultCode = AsciiEnsembleHelpers.GetString(split, 9);
            SensorSource = AsciiEnsembleHelpers.GetString(split, 10);
            AvailableSensors = AsciiEnsembleHelpers.GetString(split, 11);
            LowCorrelationThreshold = AsciiEnsembleHelpers.GetInt(split, Flag6.LowCorrelationThreshold);
            // Thousandths of m/s, so 2000 becomes 2 m/s.
            ErrorVelocityThreshold = Speed.FromMetersPerSecond(AsciiEnsembleHelpers.GetDouble(split, Flag6.ErrorVelocityThreshold) / 1000);
            PercentGoodMinimum = AsciiEnsembleHelpers.GetDouble(split, Flag6.PercentGoodMinimum);
            AveragePitch = Angle.FromDegrees(AsciiEnsembleHelpers.GetDouble(split, Flag6.AveragePitch) / 100);
            AverageRoll = Angle.FromDegrees(AsciiEnsembleHelpers.GetDouble(split, Flag6.AverageRoll) / 100);
            AverageHeading = Angle.FromDegrees(
                AsciiEnsembleHelpers.GetDouble(split, Flag6.AverageHeading) / 100);
            WaterTemperature = Temperature.FromCelcius(
                AsciiEnsembleHelpers.GetDouble(split, Flag6.WaterTemperature) / 100);
            // Heading accuracy is used as whole degrees, while pitch and roll accuracy below are
            // divided by 10.
            HeadingDataAccuracy = Angle.FromDegrees(AsciiEnsembleHelpers.GetDouble(split, Flag6.HeadingDataAccuracy));
            PitchAccuracy = Angle.FromDegrees(AsciiEnsembleHelpers.GetDouble(split, Flag6.PitchAccuracy) / 10);
            RollAccuracy = Angle.FromDegrees(AsciiEnsembleHelpers.GetDouble(split, Flag6.RollAccuracy) / 10);
            Salinity = AsciiEnsembleHelpers.GetDouble(split, Flag6.Salinity);
            SpeedOfSound = Speed.FromMetersPerSecond(AsciiEnsembleHelpers.GetDouble(split, Flag6.SpeedOfSound));
        }

        public static TimeSpan GetTimeBetweenPings(string[] split)
        {
            // Field 1 is the minutes argument, field 2 the seconds argument, and field 3 is
            // multiplied by 10 to give milliseconds. For example "6 1 30 50" gives 1 min 30.5 s.
            // These fields are parsed with the current culture.
            var hundreth = int.Parse(split[3]);
            var milli = int.Parse(split[2]);
            var min = int.Parse(split[1]);

            return new TimeSpan(0, 0, min, milli, (int) (hundreth * 10.0));
        }

        public static bool IsMe(string line)
        {
            // Throws on an empty string because it indexes the first character directly.
            return line[0] == '6';
        }

        public TimeSpan TimeBeweenPings { get; }
        public int PingsPerEnsemble { get; }
        public int NumberOfDepthCells { get; }
        public Length BinLength { get; }
        public Length BlankAfterTransmit { get; }
        public string ProfilingMode { get; }
        public string BuiltInTestResultCode { get; }
        public string SensorSource { get; }
        public string AvailableSensors { get; }
        public int LowCorrelationThreshold { get; }
        public Speed ErrorVelocityThreshold { get; }
        public double PercentGoodMinimum { get; }
        public Angle AveragePitch { get; }
        public Angle AverageRoll { get; }
        public Angle AverageHeading { get; }
        public Temperature WaterTemperature { get; }
        public Angle HeadingDataAccuracy { get; }
        public Angle PitchAccuracy { get; }
        public Angle RollAccuracy { get; }
        public double Salinity { get; }
        public Speed SpeedOfSound { get; }
        /// <summary>
        /// Derived each time it is read, e.g. a 0.5 m blank and a 0.25 m bin give 0.5 + 0.125 =
        /// 0.625 m.
        /// </summary>
        public Length DistanceToFirstBinCentre => BlankAfterTransmit + BinLength.Divide(2);
    }
}
