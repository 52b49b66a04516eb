/*
 * Describes a gyro's pitch/roll range and its heading and pitch/roll accuracy as Angle values,
 * built either from a report parameter field or from XML. ToXElement writes each angle in decimal
 * degrees, and Create reads those same elements back.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class Gyro
    {
        /// <summary>
        /// Create a Gyro from xml element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Gyro Create(XElement element)
        {
            // Each element is read as a nullable double, so a missing one becomes 0 degrees
            // instead of failing; only text that cannot be converted makes the catch return null.
            if (element != null)
                try
                {
                    return new Gyro
                    {
                        PitchRollMin = Angle.FromDegrees(((double?)element.Element("PitchRollMin")).GetValueOrDefault()),
                        PitchRollMax = Angle.FromDegrees(((double?)element.Element("PitchRollMax")).GetValueOrDefault()),
                        HeadingAccuracy = Angle.FromDegrees(((double?)element.Element("HeadingAccuracy")).GetValueOrDefault()),
                        PitchRollAccuracy = Angle.FromDegrees(((double?)element.Element("PitchRollAccuracy")).GetValueOrDefault())
                    };
                }
                catch { }

            return null;
        }

        private Gyro() { }

        /// <summary>
        /// Create Gyro from report parameter field.
        /// </summary>
        /// <param name="item"></param>
        public Gyro(string item)
        {
            // Any field containing "INT" anywhere gets fixed values: ±180° pitch/roll limits,
            // 0.01° pitch/roll accuracy and 0.15° heading accuracy. The rest of the string is not
            // read.
            if (item.Contains("INT"))
            {
                this.PitchRollMax = Angle.FromDegrees(180.0);
                this.PitchRollMin = Angle.FromDegrees(-180.0);
                this.PitchRollAccuracy = Angle.FromDegrees(0.01);
                this.HeadingAccuracy = Angle.FromDegrees(0.15);
            }
            else
            {
                // Otherwise the first three characters are skipped and the rest is
                // min;max;accuracy, where the accuracy token drops two more characters and holds
                // heading/pitch-roll. Example: "GYR-30.0;30.0;AC0.2/0.05" gives min -30°, max 30°,
                // heading 0.2° and pitch/roll 0.05°.
                var toks = item.Substring(3).Split(new char[] { ';' });
                this.PitchRollMin = Angle.FromDegrees(double.Parse(toks[0], CultureInfo.InvariantCulture));
                this.PitchRollMax = Angle.FromDegrees(double.Parse(toks[1], CultureInfo.InvariantCulture));
                var accToks = toks[2].Substring(2).Split('/');
                this.HeadingAccuracy = Angle.FromDegrees(double.Parse(accToks[0], CultureInfo.InvariantCulture));
                this.PitchRollAccuracy = Angle.FromDegrees(double.Parse(accToks[1], CultureInfo.InvariantCulture));
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("PitchRollMin", PitchRollMin.DecimalDegrees),
                new XElement("PitchRollMax", PitchRollMax.DecimalDegrees),
                new XElement("HeadingAccuracy", HeadingAccuracy.DecimalDegrees),
                new XElement("PitchRollAccuracy", PitchRollAccuracy.DecimalDegrees));
        }

        public Angle PitchRollMin { get; private set; }
        public Angle PitchRollMax { get; private set; }
        public Angle PitchRollAccuracy { get; private set; }
        public Angle HeadingAccuracy { get; private set; }
    }
}
