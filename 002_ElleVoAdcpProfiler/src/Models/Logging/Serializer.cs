/*
 * Converts logged samples to and from comma-separated text lines that match the header constants
 * written at the top of each file. Numbers use the invariant culture, floats and doubles the
 * round-trip "R" format, and times a fixed pattern with five fractional-second digits. Reading the
 * text back therefore returns the values written, except for time detail below 10 microseconds.
 * Parse failures, short lines and out-of-order cell indexes are reported as an IOException with
 * one shared message, so a reader can catch a single exception type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Logging
{
    internal static class Serializer
    {
        public const string RovHeadingHeader = "time,heading";
        public const string RovDepthHeader = "time,depth";
        /// <summary>
        /// Names the fixed columns and the columns of a single cell; each further cell in a row
        /// repeats the 18 cell columns.
        /// </summary>
        public const string AdcpDataHeader = "time,coordinate_system,orientation,depth,heading,pitch,roll,number_of_cells,cell_index,cell_depth_offset,vel1,vel2,vel3,vel4,cm1,cm2,cm3,cm4,ei1,ei2,ei3,ei4,pg1,pg2,pg3,pg4";
        private const string InvalidDataMessage = "Invalid Logged Data";

        /// <summary>
        /// Produces "time,value"; DeserializeTimeTaggedValue reads it back and rejects any other
        /// field count.
        /// </summary>
        public static string Serialize(this TimeTaggedValue timeTaggedValue)
        {
            return $"{timeTaggedValue.UtcTime.Serialize()},{timeTaggedValue.Value.Serialize()}";
        }

        public static TimeTaggedValue DeserializeTimeTaggedValue(string text)
        {
            var values = text.Split(',');
            if(values.Length != 2)
            {
                throw new IOException(InvalidDataMessage);
            }
            return new TimeTaggedValue(DeserializeTime(values[0]), DeserializeDouble(values[1]));
        }

        /// <summary>
        /// Writes the eight fixed fields, each followed by a comma, then for each cell its index
        /// and 17 values. Every field ends with a comma, so a row has 8 + 18 * n fields plus an
        /// empty one after the last comma.
        /// </summary>
        public static string Serialize(this TimeTaggedAdcpProfileSection item)
        {
            var sb = new StringBuilder();
            sb.AppendFormat(item.UtcTime.Serialize() + ",");
            sb.AppendFormat($"{item.Value.CoordinateSystem},");
            sb.AppendFormat($"{item.Value.Orientation},");
            sb.AppendFormat(item.Value.Depth.Serialize() + ",");
            sb.AppendFormat(item.Value.Heading.Serialize() + ",");
            sb.AppendFormat(item.Value.Pitch.Serialize() + ",");
            sb.AppendFormat(item.Value.Roll.Serialize() + ",");
            sb.AppendFormat(item.Value.DepthCells.Count.Serialize() + ",");
            for (int i = 0; i<item.Value.DepthCells.Count; i++)
            {
                sb.AppendFormat($"{i},");
                sb.Append(item.Value.DepthCells[i].Serialize());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each of the 17 values ends with a comma, including the last, and the next cell's index
        /// follows directly.
        /// </summary>
        public static string Serialize(this DepthCell cell)
        {
            var sb = new StringBuilder();
            sb.AppendFormat(cell.DepthOffset.Serialize() + ",");
            sb.AppendFormat(cell.Vel1.Serialize() + ",");
            sb.AppendFormat(cell.Vel2.Serialize() + ",");
            sb.AppendFormat(cell.Vel3.Serialize() + ",");
            sb.AppendFormat(cell.Vel4.Serialize() + ",");
            sb.AppendFormat(cell.CM1.Serialize() + ",");
            sb.AppendFormat(cell.CM2.Serialize() + ",");
            sb.AppendFormat(cell.CM3.Serialize() + ",");
            sb.AppendFormat(cell.CM4.Serialize() + ",");
            sb.AppendFormat(cell.EI1.Serialize() + ",");
            sb.AppendFormat(cell.EI2.Serialize() + ",");
            sb.AppendFormat(cell.EI3.Serialize() + ",");
            sb.AppendFormat(cell.EI4.Serialize() + ",");
            sb.AppendFormat(cell.PG1.Serialize() + ",");
            sb.AppendFormat(cell.PG2.Serialize() + ",");
            sb.AppendFormat(cell.PG3.Serialize() + ",");
            sb.AppendFormat(cell.PG4.Serialize() + ",");
            return sb.ToString();
        }

        public static TimeTaggedAdcpProfileSection DeserializeVelocityProfile(string text)
        {
            // Split keeps the empty element after the trailing comma; the length checks are only
            // minimums, so that element and any further ones are ignored.
            var values = text.Split(',');
            if (values.Length < 8)
            {
                throw new IOException(InvalidDataMessage);
            }

            var utcTime = DeserializeTime(values[0]);
            // The cell count at index 7 sets the minimum row length: two cells need at least 8 + 2
            // * 18 = 44 elements.
            var numberOfDepthCells = DeserializeInt32(values[7]);

            var sample = new AdcpProfileSection
            {
                CoordinateSystem = DeserializeEnum<CoordinateSystemType>(values[1]),
                Orientation = DeserializeEnum<Orientation>(values[2]),
                Depth = DeserializeDouble(values[3]),
                Heading = DeserializeDouble(values[4]),
                Pitch = DeserializeDouble(values[5]),
                Roll = DeserializeDouble(values[6]),
                DepthCells = new List<DepthCell>(numberOfDepthCells)
            };

            if (values.Length < 8 + numberOfDepthCells * 18)
            {
                throw new IOException(InvalidDataMessage);
            }
            for (int i = 0; i < numberOfDepthCells; ++i)
            {
                // Cell i starts at element 8 + i * 18 with its own index, which must equal i. For
                // i = 1 that is element 26, and the cell's depth offset is element 27.
                if (i != DeserializeInt32(values[8 + i * 18]))
                {
                    throw new IOException(InvalidDataMessage);
                }

                var newDepthCell = new DepthCell
                {
                    DepthOffset = DeserializeFloat(values[8 + i * 18 + 1]),
                    Vel1 = DeserializeFloat(values[8 + i * 18 + 2]),
                    Vel2 = DeserializeFloat(values[8 + i * 18 + 3]),
                    Vel3 = DeserializeFloat(values[8 + i * 18 + 4]),
                    Vel4 = DeserializeFloat(values[8 + i * 18 + 5]),
                    CM1 = DeserializeByte(values[8 + i * 18 + 6]),
                    CM2 = DeserializeByte(values[8 + i * 18 + 7]),
                    CM3 = DeserializeByte(values[8 + i * 18 + 8]),
                    CM4 = DeserializeByte(values[8 + i * 18 + 9]),
                    EI1 = DeserializeByte(values[8 + i * 18 + 10]),
                    EI2 = DeserializeByte(values[8 + i * 18 + 11]),
                    EI3 = DeserializeByte(values[8 + i * 18 + 12]),
                    EI4 = DeserializeByte(values[8 + i * 18 + 13]),
                    PG1 = DeserializeByte(values[8 + i * 18 + 14]),
                    PG2 = DeserializeByte(values[8 + i * 18 + 15]),
                    PG3 = DeserializeByte(values[8 + i * 18 + 16]),
                    PG4 = DeserializeByte(values[8 + i * 18 + 17])
                };

                sample.DepthCells.Add(newDepthCell);
            }

            return new TimeTaggedAdcpProfileSection(utcTime, sample);
        }

        /// <summary>
        /// These private overloads pair each value type with a strict invariant-culture parser,
        /// using the same format in both directions.
        /// </summary>
        private static string Serialize(this byte value)
        {
            return value.ToString(NumberFormatInfo.InvariantInfo);
        }
        private static byte DeserializeByte(string text)
        {
            if(!Byte.TryParse(text, NumberStyles.Integer,  NumberFormatInfo.InvariantInfo, out var result))
            {
                throw new IOException(InvalidDataMessage);
            }
            return result;
        }
        private static string Serialize(this int value)
        {
            return value.ToString(NumberFormatInfo.InvariantInfo);
        }
        private static int DeserializeInt32(string text)
        {
            if(!Int32.TryParse(text, NumberStyles.Integer,  NumberFormatInfo.InvariantInfo, out var result))
            {
                throw new IOException(InvalidDataMessage);
            }
            return result;
        }
        /// <summary>
        /// "R" keeps enough digits for the float to parse back to the same value.
        /// </summary>
        private static string Serialize(this float value)
        {
            return value.ToString("R", NumberFormatInfo.InvariantInfo);
        }

        private static float DeserializeFloat(string text)
        {
            if(!Single.TryParse(text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var result))
            {
                throw new IOException(InvalidDataMessage);
            }

            return result;
        }

        private static string Serialize(this double value)
        {
            return value.ToString("R", NumberFormatInfo.InvariantInfo);
        }
        private static double DeserializeDouble(string text)
        {
            if(!Double.TryParse(text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var result))
            {
                throw new IOException(InvalidDataMessage);
            }

            return result;
        }

        /// <summary>
        /// The format records no time zone. DeserializeTime assumes UTC and returns a Utc-kind
        /// value, so the value written is expected to be in UTC.
        /// </summary>
        private static string Serialize(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fffff", DateTimeFormatInfo.InvariantInfo);
        }

        private static DateTime DeserializeTime(string text)
        {
            if(!DateTime.TryParseExact(text, "yyyy-MM-dd HH:mm:ss.fffff", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var result))
            {
                throw new IOException(InvalidDataMessage);
            }

            return result;
        }

        /// <summary>
        /// Reads enum values written by name through string interpolation; this Enum.TryParse
        /// overload is case-sensitive and also accepts numeric text.
        /// </summary>
        public static TEnum DeserializeEnum<TEnum>(string text) where TEnum : struct
        {
            if(! Enum.TryParse(text, out TEnum result))
            {
                throw new IOException(InvalidDataMessage);
            }

            return result;
        }
    }
}
