/*
 * Holds three SSB additional-info settings: which axis carries pitch and which carries roll, and
 * the X and Y scale factors. It also supports XML round-tripping, copying and value equality. The
 * defaults are pitch about x, roll about y, and scale factors of 1.0. FromXElement keeps the
 * current value for any element that is absent, so partial XML leaves the remaining settings
 * unchanged.
 */
using System;
using static ElleVo.Common.Extensions.XLinq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.IO.Usbl.Models
{
    public class SsbAdditionalInfoConfig : IEquatable<SsbAdditionalInfoConfig>
    {
        public SsbAdditionalInfoConfig()
        {
            InclinationAxisPitchRoll = true;
            XScaleFactor = 1.0;
            YScaleFactor = 1.0;
        }

        /// <summary>
        /// Reads every field from other, so a null argument throws NullReferenceException.
        /// </summary>
        public SsbAdditionalInfoConfig(SsbAdditionalInfoConfig other)
        {
            InclinationAxisPitchRoll = other.InclinationAxisPitchRoll;
            XScaleFactor = other.XScaleFactor;
            YScaleFactor = other.YScaleFactor;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("InclinationAxisPitchRoll", InclinationAxisPitchRoll),
                new XElement("XScaleFactor", XScaleFactor),
                new XElement("YScaleFactor", YScaleFactor));
        }

        public void FromXElement(XElement element)
        {
            // A missing element leaves all settings as they are.
            if (element == null)
            {
                return;
            }

            // The nullable cast yields null for an absent child, which keeps the current value.
            // Text that cannot be parsed as bool or double throws FormatException.
            InclinationAxisPitchRoll =
                (bool?)element.Element("InclinationAxisPitchRoll") ?? InclinationAxisPitchRoll;
            XScaleFactor = (double?)element.Element("XScaleFactor") ?? XScaleFactor;
            YScaleFactor = (double?)element.Element("YScaleFactor") ?? YScaleFactor;
        }

        public bool InclinationAxisPitchRoll { get; set; }
        public double XScaleFactor { get; set; }
        public double YScaleFactor { get; set; }

        /// <summary>
        /// Pairs each InclinationAxisPitchRoll value with a display label; true is the constructor
        /// default.
        /// </summary>
        public static IEnumerable<Tuple<bool, string>> InclinationAxisOptions
        {
            get
            {
                yield return new Tuple<bool, string>(true,"Pitch about x-axis, roll about y-axis");
                yield return  new Tuple<bool, string>(false,"Roll about x-axis, pitch about y-axis");
            }
        }
        public bool Equals(SsbAdditionalInfoConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The doubles are compared with Equals, so two NaN scale factors count as equal,
            // unlike with ==.
            return InclinationAxisPitchRoll == other.InclinationAxisPitchRoll && XScaleFactor.Equals(other.XScaleFactor) && YScaleFactor.Equals(other.YScaleFactor);
        }
    }
}
