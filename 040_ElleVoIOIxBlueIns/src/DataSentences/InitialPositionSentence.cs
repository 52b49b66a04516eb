using System;
using System.Globalization;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.IO.IxBlueIns.DataSentences
{

    /// <summary>
    /// Initial Position Sentence.
    /// 
    /// This class provides methods to build a query message, and
    /// to decode the response.
    /// </summary>
    /// <remarks> 
    /// 
    /// After sending this command you should query the INS to check its altitude because there is a good chance it 
    /// will reset it to default or change its altitude because its calculation mode is set to automatic mode 
    /// (based on its input device).  
    /// 
    /// 10p0948:
    /// This works, but with a responding response of
    /// PIXSE,PNIXY_0,STATUS,0,1&lt;CR&gt;&lt;LF&gt;
    /// 
    /// </remarks>

    public class InitialPositionSentence : ConfigSentence, IEquatable<InitialPositionSentence>

    {
        public const string Header = "MANPOS";

        public enum MessageFields
        {
            Header = 0,
            SubType, // = 1,
            ConfigType, // = 2,
            X1, // = 3,  LatDegree
            X2, // = 4,  LonDegree
            X3, // = 5,  Altitude
            MaxLength, // = 6,
        }
        /// <summary>
        /// Needs at least six fields, with latitude, longitude in degrees and altitude in metres at
        /// indices 3 to 5. Null throws ArgumentNullException and a short array throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public InitialPositionSentence(TimeSpan systemTime, string[] split) : base(systemTime) {
            if (split == null) {
                throw new ArgumentNullException("Initial Position");
            }
            
            double x = 0;
            if (split.Length < (int)MessageFields.MaxLength) {
                throw new ArgumentOutOfRangeException();
            }

            // double.Parse uses the invariant culture, so the unit's dotted numbers are read
            // the same in every locale.
            x = double.Parse(split[(int)MessageFields.X1], CultureInfo.InvariantCulture); 
            Latitude lat = Latitude.FromDegrees(x);

            x = double.Parse(split[(int)MessageFields.X2], CultureInfo.InvariantCulture);
            Longitude lon = Longitude.FromDegrees(x);
            Position = new Geographic2D(lat,lon);

            x = double.Parse(split[(int)MessageFields.X3], CultureInfo.InvariantCulture);
            Altitude = Length.FromMetres(x);
        }

        public Geographic2D Position { get; private set; }
        public Length Altitude { get; private set; }

        /// <summary>
        /// Values are written with default formatting and the invariant culture. AppendChecksum is
        /// used here, unlike GetChecksum elsewhere, so this string has no '*' before the call.
        /// </summary>
        public static string GetMessage(Geographic2D position, Length altitude) {
            var sentence =
                FormattableString.Invariant($"$PIXSE,CONFIG,MANPOS,{position.Lat.DecimalDegrees},{position.Lon.DecimalDegrees},{altitude.Metres}");
            sentence = NmeaSentence.AppendChecksum(sentence) + "\r\n";
            return sentence;
        }

        public static bool ThisIsMe(string header) {
            return (header.Equals(Header));
        }

        /// <summary>
        /// Build Query string
        /// </summary>
        public static string QueryMessage() {
            return QueryMessage(Header);
        }

        /// <summary>
        /// Sends the position, then queries it back and compares it exactly. Any rounding by the
        /// unit or the text formatting makes the set report failure with InsCommandFailedException.
        /// </summary>
        public static async Task<InitialPositionSentence> SetAsync(IIxBlueRequester requester, Geographic2D position, 
                                                            Length altitude, double timeout) {
            var obj =
                await requester.SendConfigMessageAndGetReplyAsync(GetMessage(position, altitude), QueryMessage(), Header,
                    timeout);
            var cs = (InitialPositionSentence) obj;
            if (cs == null || position != cs.Position || altitude != cs.Altitude)
                throw new InsCommandFailedException("Failed to Initial Position");
            return cs;
        }

        public static async Task<InitialPositionSentence> GetAsync(IIxBlueRequester requester, double timeout) {
            var response = await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
            return (InitialPositionSentence) response;
        }

        /// <summary>
        /// Equality covers position and altitude only; system time is ignored.
        /// </summary>
        public bool Equals(InitialPositionSentence other) {
            if (other == null)
                return false;
            if (Position.Equals(other.Position))
                return Altitude.Equals(other.Altitude);
            return false;
        }
    }
}
