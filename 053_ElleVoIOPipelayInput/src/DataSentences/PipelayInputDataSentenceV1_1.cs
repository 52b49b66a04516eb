/*
 * Parses one comma-split pipelay message that starts with "$PipeLayViewVer1.1" into read-only
 * readings. These cover the message UTC time, the EPSG code, and the touchdown point, structure
 * transponder, two ROVs, vessel and lower tensioner, each with a projected easting and northing, a
 * geographic position derived from them, and depths, heights, attitude angles or temperatures. All
 * parsing happens once in the constructor, and the properties cannot change afterwards. Blank or
 * unparseable numeric fields become Invalid values, while a malformed date or time field throws. A
 * few computed properties combine each ROV's depth and altitude to pick the deeper seabed.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.PipelayInput.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.PipelayInput.DataSentences.ViewModels;

namespace ElleVo.IO.PipelayInput.DataSentences
{
    public class PipelayInputDataSentenceV1_1 : DataSentence, IMessageUtc
    {
        /// <summary>
        /// Blank, whitespace-only or unparseable text yields Angle.Invalid instead of throwing.
        /// InvariantCulture makes "12.5" read as twelve and a half on any machine locale, and
        /// NumberStyles.Float also accepts a sign and an exponent such as "1.2E2".
        /// </summary>
        private Func<string, Angle> parseAngle = s => !string.IsNullOrWhiteSpace(s) ? double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? Angle.FromDegrees(r) : Angle.Invalid : Angle.Invalid;

        private Func<string, Length> parseElevation = s => !string.IsNullOrWhiteSpace(s) ? double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? Length.FromMetres(r) : Length.Invalid : Length.Invalid;

        private Func<string, Temperature> parseTemperature = s => !string.IsNullOrWhiteSpace(s) ? double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? Temperature.FromCelcius(r) : Temperature.Invalid : Temperature.Invalid;

        /// <summary>
        /// True only when the field parses as an integer equal to 1, so "0", "2", "" or "yes" all
        /// give false.
        /// </summary>
        private Func<string, bool> parseStatus = s => !string.IsNullOrWhiteSpace(s) && int.TryParse(s, out var result) && result == 1 ? true : false;

        /// <summary>
        /// Easting and northing are kept as projected lengths so they can be passed as a pair to
        /// PipelayParseHelpers.GetPosition.
        /// </summary>
        private Func<string, Length> parseProjected = s => !string.IsNullOrWhiteSpace(s) ? double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? Length.FromProjected2D(r) : Length.Invalid : Length.Invalid;

        /// <summary>
        /// Index 0 is never read, and indices 1 to 36 are. A split shorter than 37 elements throws
        /// IndexOutOfRangeException here, which propagates out of the strategies' Decode.
        /// </summary>
        public PipelayInputDataSentenceV1_1(TimeSpan systemTime, string[] split, byte[] data) : base(systemTime, data)
        {
            var format = "yyyy/MM/dd";
            // ParseExact requires four-digit year, two-digit month and two-digit day separated by
            // slashes, and throws FormatException on any other layout.
            var messageDate = DateTime.ParseExact(split[1], format, CultureInfo.InvariantCulture);
            // A field such as "12:30:15.250" becomes 12 h 30 min 15.25 s. It is added to the
            // date's midnight and marked Utc so the system-time conversion treats it as UTC.
            var messageTod = TimeSpan.Parse(split[2], CultureInfo.InvariantCulture);
            MessageUtc = DateTime.SpecifyKind(messageDate + messageTod, DateTimeKind.Utc);
            MessageSystemTime = TimeController.SystemFromUtc(MessageUtc);

            EPSG_Code = split[3];
            PipeTdEasting = parseProjected(split[4]);
            PipeTdNorthing = parseProjected(split[5]);
            PipeTdGeographic2D = PipelayParseHelpers.GetPosition(PipeTdEasting, PipeTdNorthing);
            PipeTdDepth = parseElevation(split[6]);
            PipeTdStatusFlag = parseStatus(split[7]);
            StructureTransponderEasting = parseProjected(split[8]);
            StructureTransponderNorthing = parseProjected(split[9]);
            StructureGeographic2D = PipelayParseHelpers.GetPosition(StructureTransponderEasting, StructureTransponderNorthing);
            StructureTransponderDepth = parseElevation(split[10]);


            Rov1Easting = parseProjected(split[11]);
            Rov1Northing = parseProjected(split[12]);
            Rov1Geographic2d = PipelayParseHelpers.GetPosition(Rov1Easting, Rov1Northing);
            // Field order is not property order: heading, pitch and roll sit at 13 to 15, ahead of
            // depth at 16, altitude at 17 and temperature at 18.
            Rov1Depth = parseElevation(split[16]);
            Rov1Heading = parseAngle(split[13]);
            Rov1Pitch = parseAngle(split[14]);
            Rov1Roll = parseAngle(split[15]);
            Rov1Altitude = parseElevation(split[17]);
            Rov1Temperature = parseTemperature(split[18]);

            Rov2Easting = parseProjected(split[19]);
            Rov2Northing = parseProjected(split[20]);
            Rov2Geographic2d = PipelayParseHelpers.GetPosition(Rov2Easting, Rov2Northing);
            // ROV2 uses the same layout shifted by eight: angles at 21 to 23, depth at 24,
            // altitude at 25 and temperature at 26.
            Rov2Depth = parseElevation(split[24]);
            Rov2Heading = parseAngle(split[21]);
            Rov2Pitch = parseAngle(split[22]);
            Rov2Roll = parseAngle(split[23]);
            Rov2Altitude = parseElevation(split[25]);
            Rov2Temperature = parseTemperature(split[26]);

            VesselEasting = parseProjected(split[27]);
            VesselNorthing = parseProjected(split[28]);
            VesselGeographic2d = PipelayParseHelpers.GetPosition(VesselEasting, VesselNorthing);
            // The vessel block carries a height at 29, not a depth, followed by heading, pitch and
            // roll at 30 to 32 and heave at 33.
            VesselHeight = parseElevation(split[29]);
            VesselHeading = parseAngle(split[30]);
            VesselPitch = parseAngle(split[31]);
            VesselRoll = parseAngle(split[32]);
            VesselHeave = parseElevation(split[33]);

            LowerTensionerEasting = parseProjected(split[34]);
            LowerTensionerNorthing = parseProjected(split[35]);
            LowerTensionderGeographic2d = PipelayParseHelpers.GetPosition(LowerTensionerEasting, LowerTensionerNorthing);
            LowerTensionerHeight = parseElevation(split[36]);
        }

        public static bool ThisIsMe(string input)
        {
            // Only messages beginning with this exact header are claimed, and the version 1.1
            // strategy uses this check to recognise its input.
            return input.StartsWith("$PipeLayViewVer1.1");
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
        /// Depth plus altitude above the seabed gives the seabed depth below the ROV, e.g. 100 m
        /// depth and 5 m altitude give 105 m.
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
        /// The larger seabed depth wins. On a tie, or when the comparison is false, ROV2's value is
        /// returned.
        /// </summary>
        public Length DeepestSeabedDepth => Rov1SeabedDepth > Rov2SeabedDepth ? Rov1SeabedDepth : Rov2SeabedDepth;

        /// <summary>
        /// Uses the same comparison as DeepestSeabedDepth, so the position returned always belongs
        /// to the ROV whose depth that property reports.
        /// </summary>
        public Geographic2D DeepestRovPosition => Rov1SeabedDepth > Rov2SeabedDepth ? Rov1Geographic2d : Rov2Geographic2d;

        public Length VesselEasting { get; }

        public Length VesselNorthing { get; }

        public Geographic2D VesselGeographic2d { get; }

        public Length VesselHeight { get; }

        public Angle VesselHeading { get; }

        public Angle VesselPitch { get; }

        public Angle VesselRoll { get; }

        public Length VesselHeave { get; }

        public Length LowerTensionerEasting { get; }

        public Length LowerTensionerNorthing { get; }

        public Geographic2D LowerTensionderGeographic2d { get; }

        public Length LowerTensionerHeight { get; }

        /// <summary>
        /// A new view model is built on every read of this property.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new PipelayInputV1_1DataSentenceViewModel(this);

    }
}
