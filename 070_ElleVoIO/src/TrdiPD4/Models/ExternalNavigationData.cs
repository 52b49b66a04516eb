/*
 * Parses a flag-8 navigation line. Latitude and longitude arrive in thousandths of an arc second
 * and are converted to degrees. Speed and the two velocity components are in thousandths of m/s,
 * with -32768 giving Speed.Invalid. Course is in hundredths of a degree.
 */
using ElleVo.Common.Units;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class ExternalNavigationData
    {
        public ExternalNavigationData(string data)
        {
            var split = data.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            Latitude = AsciiEnsembleHelpers.LatitudeFromThoustandsOfSecond(
                AsciiEnsembleHelpers.GetDouble(split, Flag8ExternalNavigationFields.Latitude));
            Longitude = AsciiEnsembleHelpers.LongitudeFromThousanthsOfSecond(
                AsciiEnsembleHelpers.GetDouble(split, Flag8ExternalNavigationFields.Longitude));
            // Fields 3 to 6 are read by fixed index, not through the Flag8 enum.
            Speed = split.ParseSpeed(3);
            Course = split.ParseAngle(4);
            EastWestVelocity = split.ParseSpeed(5);
            NorthSouthVelocity = split.ParseSpeed(6);
        }

        public static bool IsMe(string line)
        {
            return line[0] == '8';
        }

        public Latitude Latitude { get; }
        public Longitude Longitude { get; }
        public Speed Speed { get; }
        public Angle Course { get; }
        public Speed EastWestVelocity { get; }
        public Speed NorthSouthVelocity { get; }
    }
}
