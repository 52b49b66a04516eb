/*
 * Parses one pre-split pipelay record into read-only typed measurements: a UTC timestamp, an EPSG
 * code, and position, depth, attitude and temperature values for the pipe touchdown, a structure
 * transponder, two ROVs, the vessel and the lower tensioner. The constructor reads each value from
 * a fixed index of the split array. Numeric fields go through small parse lambdas that give an
 * Invalid value instead of throwing, and each easting/northing pair is turned into a Geographic2D
 * through PipelayParseHelpers.GetPosition. A caller can test raw text with ThisIsMe before
 * constructing an instance. Computed properties combine ROV depth and altitude and pick the deeper
 * ROV.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.PipelayInput.DataSentences.ViewModels;
using ElleVo.IO.PipelayInput.Models;

namespace ElleVo.IO.PipelayInput.DataSentences
{
    public class PipelayInputDataSentenceV1_2 : DataSentence, IMessageUtc
    {
        /// <summary>
        /// Each numeric lambda parses with invariant culture and allows exponents and thousands
        /// separators, so "1,234.5" becomes 1234.5. Blank or unparsable text gives the unit's
        /// Invalid value rather than an exception.
        /// </summary>
        Func<string, Angle> parseAngle = s => (!string.IsNullOrWhiteSpace(s) && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result)) ? Angle.FromDegrees(result) : Angle.Invalid; //Degrees
        Func<string, AngularVelocity> parseAngularVelocity = s => (!string.IsNullOrWhiteSpace(s) && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result)) ? AngularVelocity.FromDegreesPerSecond(result) : AngularVelocity.Invalid; //Degrees Per Second
        Func<string, Length> parseElevation = s => (!string.IsNullOrWhiteSpace(s) && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result)) ? Length.FromMetres(result) : Length.Invalid; //Metres from sea level
        Func<string, Temperature> parseTemperature = s => (!string.IsNullOrWhiteSpace(s) && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result)) ? Temperature.FromCelcius(result) : Temperature.Invalid; //Celcius
        /// <summary>
        /// Only a field that parses as the integer 1 yields true. Blank, non-numeric, 0 or any
        /// other number all give false, so false does not tell Tracking apart from a missing flag.
        /// </summary>
        Func<string, bool> parseStatus = s => (!string.IsNullOrWhiteSpace(s)) ? (int.TryParse(s, out int result) && result == 1) : false; //1=TouchDown, 0=Tracking
        Func<string, Length> parseProjected = s => (!string.IsNullOrWhiteSpace(s) && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result)) ? Length.FromProjected2D(result) : Length.Invalid; 

        /// <summary>
        /// The split array must hold at least 38 entries, because index 37 is read last; a shorter
        /// array throws IndexOutOfRangeException. Index 0 is never read. Unlike the numeric fields,
        /// a malformed date or time throws here.
        /// </summary>
        public PipelayInputDataSentenceV1_2(TimeSpan systemTime, string[] split, byte[] data) : base(systemTime, data)
        {
            //Message UTC (string "2017/12/09", string "16:37:34.180")
            string endFormat = "yyyy/MM/dd";
            // ParseExact requires exactly year/month/day with slashes and four-digit years; any
            // other layout throws FormatException.
            DateTime utcDate = DateTime.ParseExact(split[1], endFormat, CultureInfo.InvariantCulture);
            // The time of day is added to the midnight date. SpecifyKind then labels the sum as
            // UTC without shifting it, so the record's clock values are kept unchanged.
            TimeSpan utcTime = TimeSpan.Parse(split[2], CultureInfo.InvariantCulture);
            MessageUtc = DateTime.SpecifyKind(utcDate + utcTime, DateTimeKind.Utc);
            // Derived from the UTC-tagged value set just above, so it must follow that assignment.
            MessageSystemTime = TimeController.SystemFromUtc(MessageUtc);

            //Projection EPSG code (string)
            EPSG_Code = split[3];

            //Pipe touch down easting/northing (double, meters)
            PipeTdEasting = parseProjected(split[4]);
            PipeTdNorthing = parseProjected(split[5]);
            // The geographic position is built from the already parsed projected lengths, so it
            // depends on the easting and northing fields above.
            PipeTdGeographic2D = PipelayParseHelpers.GetPosition(PipeTdEasting,PipeTdNorthing);

            //Pipe touch down depth (double, meters)
            PipeTdDepth = parseElevation(split[6]);

            //Pipe touch down status flag (1=TouchDown, 0=Tracking)
            PipeTdStatusFlag = parseStatus(split[7]);

            //Structure td transponder easting/northing (double)
            StructureTransponderEasting = parseProjected(split[8]);
            StructureTransponderNorthing = parseProjected(split[9]);
            StructureGeographic2D = PipelayParseHelpers.GetPosition(StructureTransponderEasting,StructureTransponderNorthing);


            //Structure td transponder depth (double, meters)
            StructureTransponderDepth = parseElevation(split[10]);

            //ROV 1 easting/northing/depth/heading/pitch/roll (double)
            Rov1Easting = parseProjected(split[11]);
            Rov1Northing = parseProjected(split[12]);
            Rov1Geographic2d = PipelayParseHelpers.GetPosition(Rov1Easting,Rov1Northing);

            // The record lists heading, pitch and roll at indexes 13 to 15, before depth at 16.
            // The assignments follow a different order from the field indexes, so changing either
            // layout means checking each index.
            Rov1Depth = parseElevation(split[16]);
            Rov1Heading = parseAngle(split[13]);
            Rov1Pitch = parseAngle(split[14]);
            Rov1Roll = parseAngle(split[15]);
            Rov1Altitude = parseElevation(split[17]);
            Rov1Temperature = parseTemperature(split[18]);

            //ROV 2 easting/northing/depth/heading/pitch/roll (double)
            Rov2Easting = parseProjected(split[19]);
            Rov2Northing = parseProjected(split[20]);
            Rov2Geographic2d = PipelayParseHelpers.GetPosition(Rov2Easting,Rov2Northing);

            // ROV 2 uses the same field layout as ROV 1, shifted by 8 indexes: heading, pitch and
            // roll at 21 to 23, depth at 24.
            Rov2Depth = parseElevation(split[24]);
            Rov2Heading = parseAngle(split[21]);
            Rov2Pitch = parseAngle(split[22]);
            Rov2Roll = parseAngle(split[23]);
            Rov2Altitude = parseElevation(split[25]);
            Rov2Temperature = parseTemperature(split[26]);

            //Vessel easting/northing/height (double)
            VesselEasting = parseProjected(split[27]);
            VesselNorthing = parseProjected(split[28]);
            VesselGeographic2d = PipelayParseHelpers.GetPosition(VesselEasting,VesselNorthing);
            VesselHeight = parseElevation(split[29]);

            //Vessel heading (double, degree)
            VesselHeading = parseAngle(split[30]);
            // Field 31 is parsed twice from the same number: once as an angle in degrees and once
            // as an angular velocity in degrees per second.
            RateOfTurnAsAngle = parseAngle(split[31]);
            RateOfTurn = parseAngularVelocity(split[31]);

            //Vessel pitch/roll/heave (double)
            VesselPitch = parseAngle(split[32]);
            VesselRoll = parseAngle(split[33]);
            VesselHeave = parseElevation(split[34]);

            // The lower tensioner fields at indexes 35 to 37 are the last ones read and set the
            // minimum array length.
            LowerTensionerEasting = parseProjected(split[35]);
            LowerTensionerNorthing = parseProjected(split[36]);
            LowerTensionderGeographic2d = PipelayParseHelpers.GetPosition(LowerTensionerEasting,LowerTensionerNorthing);
            LowerTensionerHeight = parseElevation(split[37]);
            }

        /// <summary>
        /// Uses string.StartsWith(string), which is case-sensitive and culture-sensitive. A null
        /// input throws NullReferenceException.
        /// </summary>
        public static bool ThisIsMe(string input)
        {
            return input.StartsWith("$PipeLayViewVer1.2");
        }

        public DateTime MessageUtc { get; }

        public TimeSpan MessageSystemTime { get; }

        public string EPSG_Code { get; }

        public Length PipeTdEasting { get; }

        public Length PipeTdNorthing { get; }

        public Geographic2D PipeTdGeographic2D { get; }

        public Length PipeTdDepth { get; }

        public bool PipeTdStatusFlag { get; }

        public Length StructureTransponderEasting { get; }

        public Length StructureTransponderNorthing { get; }

        public Geographic2D StructureGeographic2D { get; }

        public Length StructureTransponderDepth { get; }

        public Length Rov1Easting { get; }

        public Length Rov1Northing { get; }

        public Geographic2D Rov1Geographic2d { get; }

        public Length Rov1Depth { get; }

        public Angle Rov1Heading { get; }

        public Angle Rov1Pitch { get; }

        public Angle Rov1Roll { get; }

        public Temperature Rov1Temperature { get; }

        public Length Rov1Altitude { get; }

        /// <summary>
        /// Altitude is added to depth, so a depth of 100 m with an altitude of 5 m gives a seabed
        /// depth of 105 m.
        /// </summary>
        public Length Rov1SeabedDepth => Rov1Depth + Rov1Altitude;

        public Length Rov2Easting { get; }

        public Length Rov2Northing { get; }

        public Geographic2D Rov2Geographic2d { get; }

        public Length Rov2Depth { get; }

        public Angle Rov2Heading { get; }

        public Angle Rov2Pitch { get; }

        public Angle Rov2Roll { get; }

        public Temperature Rov2Temperature { get; }

        public Length Rov2Altitude { get; }

        public Length Rov2SeabedDepth => Rov2Depth + Rov2Altitude;

        /// <summary>
        /// The larger seabed depth wins. On a tie, or when the comparison is false, ROV 2 is
        /// chosen.
        /// </summary>
        public Length DeepestSeabedDepth => Rov1SeabedDepth > Rov2SeabedDepth ? Rov1SeabedDepth : Rov2SeabedDepth;

        /// <summary>
        /// Uses the same comparison as DeepestSeabedDepth, so the position always belongs to the
        /// ROV whose depth that property returns.
        /// </summary>
        public Geographic2D DeepestRovPosition => Rov1SeabedDepth > Rov2SeabedDepth ? Rov1Geographic2d : Rov2Geographic2d;

        public Length VesselEasting { get; }

        public Length VesselNorthing { get; }

        public Geographic2D VesselGeographic2d { get; }

        public Length VesselHeight { get; }

        public Angle VesselHeading { get; }

        public AngularVelocity RateOfTurn { get; }

        public Angle RateOfTurnAsAngle { get; }

        public Angle VesselPitch { get; }

        public Angle VesselRoll { get; }

        public Length VesselHeave { get; }

        public Length LowerTensionerEasting { get; }

        public Length LowerTensionerNorthing { get; }

        public Geographic2D LowerTensionderGeographic2d { get; }

        public Length LowerTensionerHeight { get; }

        /// <summary>
        /// Each read creates a new view model around this instance.
        /// </summary>
        public override DataSentenceViewModel ViewModel { get { return new PipelayInputV1_2DataSentenceViewModel(this); } }
    }
}
