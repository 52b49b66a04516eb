using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Plot;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    /// <summary>
    /// Field layout shared by the Hypermag data sentences (written from the decoders' use of
    /// them, without a format document):
    /// $HMxxx,hhmmss.sss,x1,y1,z1,t1[,x2,y2,z2,t2 ...]*hh
    /// the UTC time of the readings, then for each sensor in turn its X, Y and Z components and
    /// its total field, in nanotesla.
    /// </summary>
    internal static class HypermagSentenceFields
    {
        public const int Time = 1;
        public const int FirstSensor = 2;
        public const int FieldsPerSensor = 4;

        /// <summary>
        /// A sentence must hold the time and at least one whole sensor group; otherwise it
        /// throws.
        /// </summary>
        public static void CheckLength(string[] fields)
        {
            if (fields.Length < FirstSensor + FieldsPerSensor
                || (fields.Length - FirstSensor) % FieldsPerSensor != 0)
            {
                throw new ArgumentException($"Hypermag {fields[0]} sentence has {fields.Length} fields, expected time and groups of {FieldsPerSensor} per sensor");
            }
        }

        /// <summary>
        /// hhmmss[.sss], e.g. "123456.78" gives 12:34:56.780.
        /// </summary>
        public static TimeSpan GetUtcTimeOfDay(string[] fields)
        {
            var text = fields[Time];
            var hours = int.Parse(text.Substring(0, 2), CultureInfo.InvariantCulture);
            var minutes = int.Parse(text.Substring(2, 2), CultureInfo.InvariantCulture);
            var seconds = double.Parse(text.Substring(4), NumberStyles.Float, CultureInfo.InvariantCulture);
            return new TimeSpan(0, hours, minutes, 0).Add(TimeSpan.FromMilliseconds(Math.Round(seconds * 1000)));
        }

        /// <summary>
        /// An empty field gives MagneticField.Invalid; other text that does not parse throws.
        /// </summary>
        public static MagneticField GetNanoTesla(string[] fields, int index)
        {
            if (string.IsNullOrWhiteSpace(fields[index]))
                return MagneticField.Invalid;

            return MagneticField.FromNanoTesla(double.Parse(fields[index], NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        public static List<SensorData> GetSensorsData(string[] fields)
        {
            var sensorsData = new List<SensorData>();
            for (int i = FirstSensor; i + FieldsPerSensor <= fields.Length; i += FieldsPerSensor)
            {
                sensorsData.Add(new SensorData(
                    GetNanoTesla(fields, i),
                    GetNanoTesla(fields, i + 1),
                    GetNanoTesla(fields, i + 2),
                    GetNanoTesla(fields, i + 3)));
            }

            return sensorsData;
        }
    }
}
