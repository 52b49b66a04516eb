/*
 * Turns a comma-split PSIMSSB sentence into one of four subclasses, one per coordinate system,
 * each filling a UsblData model measured in metres. Create checks the field count and the SSB tag,
 * picks the subclass from the letter in split[5], and attaches the raw bytes and latency. The base
 * constructor parses the shared fields: time, transponder code, status, error code, filter type,
 * depth, accuracy and the additional-info group. The subclass constructor then runs, setting the
 * coordinate system, mapping split[6] to an orientation, and storing split[8] and split[9] as X
 * and Y.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.DataSentences
{
    /// <summary>
    /// For example $PSIMSSB,060100.013,01,A,0,C,N,D,000057.335,000003.829,,0.188,-,-2,*05
    /// https://www.linkquest.com/wp-content/uploads/2017/08/PsimSSB.pdf
    /// </summary>
    public abstract class PsimSsbDataSentence : UsblDataSentence, IHaveExpectedAccuracy
    {
        /// <summary>
        /// Fourteen fields cover indices 0 to 13, which is enough to reach the first additional
        /// value. Both Create and the base constructor reject anything shorter with
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static readonly int ActualMinLength = 14;

        /// <summary>
        /// Expects a sentence already split on commas. Data and Latency are set by object
        /// initializers, which C# runs only after the whole constructor chain has parsed the
        /// fields, so a parse exception leaves no object to initialize.
        /// </summary>
        public static PsimSsbDataSentence Create(TimeSpan systemTime, string[] split, byte[] data, TimeSpan latency)
        {
            if (split.Length < ActualMinLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Only the ending is compared, so a split[0] of $PSIMSSB passes, and so would any tag
            // ending in SSB.
            if (!split[0].EndsWith("SSB"))
            {
                throw new ArgumentException();
            }

            // The sample's C selects Cartesian, P selects Polar, U selects UTM and R selects
            // Radians. Any other letter, including an empty field, throws before any subclass is
            // built.
            switch (split[5]) //Coordinate System
            {
                case "C":
                    return new PsimSsbDataSentenceCartesian(systemTime, split)
                    {
                        Data = data,
                        Latency = latency
                    };
                case "P":
                    return new PsimSsbDataSentencePolar(systemTime, split)
                    {
                        Data = data,
                        Latency = latency
                    };
                case "U":
                    return new PsimSsbDataSentenceUtm(systemTime, split)
                        { Data = data, Latency = latency };
                case "R":
                    return new PsimSsbDataSentenceRadians(systemTime, split)
                    { Data = data, Latency = latency };
                default:
                    throw new ArgumentOutOfRangeException("Coordinate System");
            }
        }

        /// <summary>
        /// Allocates an empty metre-based model without parsing, so every parsed property keeps its
        /// default and the coordinate system is never set.
        /// </summary>
        protected PsimSsbDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            UsblData = new UsblData();
            UsblData.LengthUnit = LengthUnit.Meter;
        }
        protected PsimSsbDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            UsblData = new UsblData();
            UsblData.LengthUnit = LengthUnit.Meter;
            // Repeats Create's checks because the subclass constructors are public and can be
            // called directly. The model is already allocated when these throw, but the exception
            // means no instance reaches the caller.
            if (split.Length < ActualMinLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (!split[0].EndsWith("SSB"))
            {
                throw new ArgumentException();
            }

            // Six or more characters are read as hhmm followed by seconds text. A shorter or empty
            // time leaves MessageTime at TimeSpan.Zero.
            if (split[1].Length > 5)
            {

                var hours = Int32.Parse(split[1].Substring(0, 2));
                var minutes = Int32.Parse(split[1].Substring(2, 2));
                // double.Parse uses the invariant culture and throws on bad text, unlike the
                // TryParse calls below, which leave the value unset.
                var secondsComponent = double.Parse(split[1].Substring(4), CultureInfo.InvariantCulture);
                var seconds = (int)secondsComponent;
                // For 060100.013 this gives hours 6, minutes 1, secondsComponent 0.013 and seconds
                // 0; the fraction times 1000 is cast to 13 milliseconds. The cast truncates rather
                // than rounds.
                var milliseconds = (int)((secondsComponent - seconds) * 1000);
                MessageTime = new TimeSpan(0, hours, minutes, seconds, milliseconds);
            }


            // The transponder code, 01 in the sample, is kept as text, so 01 and 1 are different
            // Ids for the Equals comparison in UsblDataSentence.
            Id = split[2];

            // Only an exact upper-case A is OK; a blank or any other letter gives NotOk.
            if (split[3] == "A")
                SsbStatus = SsbStatus.Ok;
            else
                SsbStatus = SsbStatus.NotOk;


            ErrorCode = split[4];
            var orientation = split[7];
            // split[7] is the filter field. F, M and P map to Filtered, Raw and Predicted, while
            // the sample's D, or any other letter, maps to Unknown.
            switch (orientation)
            {
                case "F":
                    UsblData.UsblDataType = UsblData.UsblDataTypes.Filtered;
                    break;
                case "M":
                    UsblData.UsblDataType = UsblData.UsblDataTypes.Raw;
                    break;
                case "P":
                    UsblData.UsblDataType = UsblData.UsblDataTypes.Predicted;
                    break;
                default:
                    UsblData.UsblDataType = UsblData.UsblDataTypes.Unknown;
                    break;
            }

            // Depth comes from split[10]. The sample leaves it empty, so TryParse fails and
            // UsblDataZ is not assigned. AllowThousands cannot act on commas here because the
            // sentence was already split on them.
            if(double.TryParse(split[10], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var doubleValue))
            {
                UsblData.UsblDataZ = doubleValue;
            }

            // Expected accuracy comes from split[11], 0.188 in the sample, and is stored as a
            // plain number in the model's metre unit.
            if (double.TryParse(split[11], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doubleValue))
            {
                UsblData.UsblDataAccuracy = doubleValue;
            }

            var additionalInfo = split[12];
            // Eight listed letters, plus any unlisted value such as the sample's -, map to None,
            // which skips every additional field below. The remaining six letters each name one
            // kind of extra data.
            switch (additionalInfo)
            {
                case "A":
                case "B":
                case "E":
                case "F":
                case "G":
                case "N":
                case "S":
                case "U":
                    AdditionalInfo = SsbAdditionalInfo.None;
                    break;
                case "C":
                    AdditionalInfo = SsbAdditionalInfo.Compass;
                    break;
                case "H":
                    AdditionalInfo = SsbAdditionalInfo.Heading;
                    break;
                case "I":
                    AdditionalInfo = SsbAdditionalInfo.Inclinometer;
                    break;
                case "D":
                    AdditionalInfo = SsbAdditionalInfo.Depth;
                    break;
                case "T":
                    AdditionalInfo = SsbAdditionalInfo.Time;
                    break;
                case "V":
                    AdditionalInfo = SsbAdditionalInfo.Velocity;
                    break;
                default:
                    AdditionalInfo = SsbAdditionalInfo.None;
                    break;
            }
            // With None, all three additional properties stay 0. Otherwise split[13] is always
            // attempted, and each later value is parsed on its own, so a field that fails leaves
            // only that property at 0.
            if (AdditionalInfo != SsbAdditionalInfo.None)
            {
                double convertedValue;
                if (double.TryParse(split[13], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
                {
                    FirstAdditionalValue = convertedValue;
                }

                // Heading, Inclinometer, Depth and Velocity carry a second value in split[14];
                // Compass and Time stop after the first.
                if (AdditionalInfo == SsbAdditionalInfo.Heading
                    || AdditionalInfo == SsbAdditionalInfo.Inclinometer
                    || AdditionalInfo == SsbAdditionalInfo.Depth
                    || AdditionalInfo == SsbAdditionalInfo.Velocity)
                {
                    double convertedValue2;
                    if (double.TryParse(split[14], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue2))
                    {
                        SecondAdditionalValue = convertedValue2;
                    }
                }

                // Only Heading and Depth carry a third value, from split[15], so these two read
                // three values in all.
                if (AdditionalInfo == SsbAdditionalInfo.Heading
                    || AdditionalInfo == SsbAdditionalInfo.Depth)
                {
                    double convertedValue3;
                    if (double.TryParse(split[15], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue3))
                    {
                        ThirdAdditionalValue = convertedValue3;
                    }
                }
            }
        }
        public SsbStatus SsbStatus { get; protected set; }
        public string ErrorCode { get; protected set; }
        public SsbSwFilter SwFilter { get; protected set; }
        public Length Depth { get; protected set; }
        /// <summary>
        /// Forwards to the model, so its value is whatever UsblData derives; nothing in this class
        /// sets it directly.
        /// </summary>
        public Length ExpectedAccuracy => UsblData.ExpectedAccuracy;

        /// <summary>
        /// True only when the model's X, Y and Z all report IsValid.
        /// </summary>
        public bool IsValid => UsblData.X.IsValid && UsblData.Y.IsValid && UsblData.Z.IsValid;

        public SsbAdditionalInfo AdditionalInfo { get; protected set; }
        public double FirstAdditionalValue { get; protected set; }
        public double SecondAdditionalValue { get; protected set; }
        public double ThirdAdditionalValue { get; protected set; }
        

        public int GpsTag { get; protected set; }
        public int GpsTag2 { get; protected set; }
    }

    public class PsimSsbDataSentenceCartesian : PsimSsbDataSentence
    {
        public PsimSsbDataSentenceCartesian(TimeSpan systemTime) : base(systemTime)
        {
        }

        /// <summary>
        /// Runs after the base constructor, so the length and tag are already checked and UsblData
        /// exists before these fields are set.
        /// </summary>
        public PsimSsbDataSentenceCartesian(TimeSpan systemTime, string[] split) : base(systemTime, split)
        {
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.Cartesian;
            // H, N and E map to Bow, TrueNorth and TrueEast, so the sample's N gives TrueNorth;
            // any other letter gives Unknown.
            var systemOrientationType = split[6]; //Orientation
            switch (systemOrientationType)
            {
                case "H":
                    UsblData.UsblbOrientation = UsblData.UsblbOrientations.Bow;
                    break;
                case "N":
                    UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueNorth;
                    break;
                case "E":
                    UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueEast;
                    break;
                default:
                    UsblData.UsblbOrientation = UsblData.UsblbOrientations.Unknown;
                    break;
            }
            double convertedValue;
            // For the sample, 000057.335 and 000003.829 parse to X 57.335 and Y 3.829, because the
            // Float style accepts the leading zeros.
            if (double.TryParse(split[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataX = convertedValue;
            }
            if (double.TryParse(split[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataY = convertedValue;
            }
        }

        public override DataSentenceViewModel ViewModel => new ViewModels.PsimSsbDataSentenceCartesianViewModel(this);
    }

    public class PsimSsbDataSentencePolar : PsimSsbDataSentence
    {
        public PsimSsbDataSentencePolar(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimSsbDataSentencePolar(TimeSpan systemTime, string[] split) : base(systemTime, split)
        {
            // Stores split[8] and split[9] unchanged in the same X and Y slots as Cartesian, with
            // no angle or range conversion in this class.
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.Polar;
            var systemOrientationType = split[6]; //Orientation
            // Only H is recognised here, as Bow; N and E, which the Cartesian variant accepts,
            // become Unknown.
            if (systemOrientationType == "H")
            {
                UsblData.UsblbOrientation = UsblData.UsblbOrientations.Bow;
            }
            else
            {
                UsblData.UsblbOrientation = UsblData.UsblbOrientations.Unknown;
            }
            double convertedValue;
            if (double.TryParse(split[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataX = convertedValue;
            }
            if (double.TryParse(split[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataY = convertedValue;
            }
        }

        public override DataSentenceViewModel ViewModel => new ViewModels.PsimSsbDataSentencePolarViewModel(this);

    }
    public class PsimSsbDataSentenceRadians : PsimSsbDataSentence
    {
        public PsimSsbDataSentenceRadians(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimSsbDataSentenceRadians(TimeSpan systemTime, string[] split) : base(systemTime, split)
        {
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.GeographicRadians;
            var systemOrientationType = split[6]; //Orientation
            // Only N is recognised, mapping to TrueNorth; every other letter becomes Unknown.
            if (systemOrientationType == "N")
            {
                UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueNorth;
            }
            else
            {
                UsblData.UsblbOrientation = UsblData.UsblbOrientations.Unknown;
            }
            double convertedValue;

            if (double.TryParse(split[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataX = convertedValue;
            }
            if (double.TryParse(split[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataY = convertedValue;
            }
        }

        public override DataSentenceViewModel ViewModel => new ViewModels.PsimSsbDataSentenceRadiansViewModel(this);

    }

    public class PsimSsbDataSentenceUtm : PsimSsbDataSentence
    {
        public PsimSsbDataSentenceUtm(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimSsbDataSentenceUtm(TimeSpan systemTime, string[] split) : base(systemTime, split)
        {
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.UTM;
            var systemOrientationType = split[6]; //Orientation
            // N and E map to the North and East values, which differ from the TrueNorth and
            // TrueEast that the Cartesian variant uses for the same letters.
            switch (systemOrientationType)
            {
                case "N":
                    UsblData.UsblbOrientation = UsblData.UsblbOrientations.North;
                    break;
                case "E":
                    UsblData.UsblbOrientation = UsblData.UsblbOrientations.East;
                    break;
                default:
                    UsblData.UsblbOrientation = UsblData.UsblbOrientations.Unknown;
                    break;
            }
            double convertedValue;
            if (double.TryParse(split[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataX = convertedValue; 
            }
            if (double.TryParse(split[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out convertedValue))
            {
                UsblData.UsblDataY = convertedValue; 
            }
        }

        public override DataSentenceViewModel ViewModel => new ViewModels.PsimSsbDataSentenceUtmViewModel(this);
    }
}
