/*
 * Base class and factory for PSIMLBP sentences. Create validates the field count and header, picks
 * a subclass from the coordinate-system code in field 5, and sets Data and Latency on it after
 * construction. For every subclass, the protected split constructor runs first and decodes the
 * shared fields: time of day, TP array, Id, status, depth and the error ellipse with its RMS. Each
 * subclass constructor then sets the coordinate system and orientation and reads X and Y from
 * fields 6 and 7. All UsblData lengths are in metres.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using Common.Units;

    using ElleVo.IO.Usbl.Models;

    using NavViewCore.Observations;

    using System;

    using System.Globalization;

    public abstract class PsimLbpDataSentence : UsblDataSentence
    {
        public static PsimLbpDataSentence Create(TimeSpan systemTime, string[] split, byte[] data, TimeSpan latency)
        {
            // The same checks are repeated in the protected constructor, so subclasses built
            // directly without Create are validated too. Thirteen fields are needed to reach index
            // 12, the RMS field.
            if (split.Length < 13)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (!split[0].EndsWith("LBP"))
            {
                throw new ArgumentException();
            }

            // The match is case-sensitive. "C" and "L" both give the Cartesian type, "U" and "E"
            // the UTM type, and "R" the radians type; the subclass then tells the two letters of a
            // pair apart by setting the orientation.
            switch (split[5])
            {
                case "C":
                    return new PsimLbpDataSentenceCartesian(systemTime, split) { Data = data, Latency = latency };
                case "L":
                    return new PsimLbpDataSentenceCartesian(systemTime, split) { Data = data, Latency = latency };
                case "U":
                    return new PsimLbpDataSentenceUtm(systemTime, split) { Data = data, Latency = latency };
                case "E":
                    return new PsimLbpDataSentenceUtm(systemTime, split) { Data = data, Latency = latency };
                case "R":
                    return new PsimLbpDataSentenceRadians(systemTime, split) { Data = data, Latency = latency };
                default:
                    // Any other code, including an empty or lowercase one, throws with the
                    // parameter name "Coordinate System".
                    throw new ArgumentOutOfRangeException("Coordinate System");
            }
        }

        protected PsimLbpDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            // The systemTime-only constructor still creates UsblData in metres, so subclasses
            // built this way have a non-null UsblData with no parsed values.
            UsblData = new UsblData();
            UsblData.LengthUnit = LengthUnit.Metre;
        }

        protected PsimLbpDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            UsblData = new UsblData();
            UsblData.LengthUnit = LengthUnit.Metre;
            if (split.Length < 13)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (!split[0].EndsWith("LBP"))
            {
                throw new ArgumentException();
            }

            // 1. UTC time
            if (split[1].Length > 5)
            {
                // The time is hhmmss with an optional fraction, so "083015.125" gives
                // 08:30:15.125. Fields of five characters or fewer leave MessageTime unset. Hours
                // and minutes use int.Parse with the current culture, and a malformed value
                // throws.
                int hours = int.Parse(split[1].Substring(0, 2));
                int mins = int.Parse(split[1].Substring(2, 2));
                double secs = double.Parse(split[1].Substring(4), CultureInfo.InvariantCulture);
                int sec = (int)secs;
                int ms = (int)((secs - sec) * 1000);
                MessageTime = new TimeSpan(0, hours, mins, sec, ms);
            }

            // 2. TP-array      tpn
            TPArray = split[2];

            // 3. Id            Transponder ID
            Id = split[3];

            // 4. Status
            switch (split[4])
            {
                // Matches are exact and case-sensitive; "???" and every unlisted code, including
                // an empty one, map to Other.
                case "A":
                    {
                        LbpStatus = LbpStatus.Ok;
                        break;
                    }

                case "RES":
                    {
                        LbpStatus = LbpStatus.Res;
                        break;
                    }

                case "NVC":
                    {
                        LbpStatus = LbpStatus.Nvc;
                        break;
                    }

                case "BaC":
                    {
                        LbpStatus = LbpStatus.Bac;
                        break;
                    }

                case "NOC":
                    {
                        LbpStatus = LbpStatus.Noc;
                        break;
                    }

                case "FER":
                    {
                        LbpStatus = LbpStatus.Fer;
                        break;
                    }

                case "CER":
                    {
                        LbpStatus = LbpStatus.Cer;
                        break;
                    }

                case "NGI":
                    {
                        LbpStatus = LbpStatus.Ngi;
                        break;
                    }

                case "???":
                default:
                    {
                        LbpStatus = LbpStatus.Other;
                        break;
                    }

            }

            // From here on, numbers use TryParse, so an empty or malformed field leaves that value
            // at its default instead of throwing. NumberStyles.Float with AllowThousands accepts a
            // sign, an exponent, surrounding spaces and group separators, so "1,234.5" parses as
            // 1234.5.
            double e;

            // 7. Depth
            if (double.TryParse(split[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out e))
            {
                // Field 8 is the depth and goes into the Z component; fields 6 and 7 are left for
                // the subclass to read.
                UsblData.UsblDataZ = e;
            }

            // 8. Semi Major Axis
            if (double.TryParse(split[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out e))
            {
                SemiMajorAxis = Length.FromMetres(e);
            }

            // 9. Semi Minor Axis
            if (double.TryParse(split[10], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out e))
            {
                SemiMinorAxis = Length.FromMetres(e);
            }

            // 10. Semi Major Direction.
            if (double.TryParse(split[11], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out e))
            {
                // Field 11 is the direction of the semi-major axis, in degrees.
                SemiMajorDir = new Angle(e, AngleUnit.Degree);
            }

            // 11. Rms
            if (double.TryParse(split[12], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out e))
            {
                Rms = Length.FromMetres(e);
            }
        }

        public String TPArray { get; protected set; }

        /// <summary>
        /// LbpStatus is always set by the split constructor, falling back to Other.
        /// </summary>
        public LbpStatus LbpStatus { get; protected set; }

        public Length SemiMajorAxis { get; protected set; }

        public Length SemiMinorAxis { get; protected set; }

        public Angle SemiMajorDir { get; protected set; }

        public Length Rms { get; protected set; }
    }
}
