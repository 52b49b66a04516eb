/*
 * Holds the OPVT decoder settings: three range values, the vertical position choice, the
 * geographic CRS code and whether to stamp data with GPS time. Instances are copied, compared and
 * round-tripped through XML, so the configuration screen can edit a copy and detect changes
 * against the decoder's own instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    internal class OpvtConfig : IEquatable<OpvtConfig>
    {
        /// <summary>
        /// Pairs each vertical position choice with its display text; a new sequence is produced on
        /// each enumeration.
        /// </summary>
        public static IEnumerable<Tuple<VerticalPositionType, String>> VerticalPositionTypes
        {
            get
            {
                yield return new Tuple<VerticalPositionType, String>(VerticalPositionType.Altitude, "Altitude");
                yield return new Tuple<VerticalPositionType, String>(VerticalPositionType.Heave, "Heave");
            }
        }

        #region construction

        public Int32 GyroRange { get; set; } = 50;

        public Int32 AccelerometerRange { get; set; } = 4000;

        public Int32 HeaveRange { get; set; } = 100;

        /// <summary>
        /// Defaults to the WGS84 code, matching the CRS the decoder starts with.
        /// </summary>
        public Int32 GeographicCrsCode { get; set; } = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;

        public OpvtConfig()
        {
        }

        /// <summary>
        /// Copies every setting; this keeps the decoder's config and the screen's working copy from
        /// sharing an instance in either direction.
        /// </summary>
        public OpvtConfig(OpvtConfig other)
        {
            GyroRange = other.GyroRange;
            AccelerometerRange = other.AccelerometerRange;
            HeaveRange = other.HeaveRange;
            VerticalPositionType = other.VerticalPositionType;
            GeographicCrsCode = other.GeographicCrsCode;
            UseGpsTime = other.UseGpsTime;
        }

        /// <summary>
        /// Writes each setting as a child element named after its property; FromXElement reads the
        /// same names.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("GyroRange", GyroRange),
                new XElement("AccelerometerRange", AccelerometerRange),
                new XElement("HeaveRange", HeaveRange),
                new XElement("VerticalPositionType", VerticalPositionType),
                new XElement("GeographicCrsCode", GeographicCrsCode),
                new XElement("UseGpsTime", UseGpsTime));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Each value is taken from its child element if present and otherwise left as it was,
            // so a partial XML only overrides what it contains; a present but unparsable value
            // throws from the cast.
            GyroRange = (Int32?) element.Element("GyroRange") ?? GyroRange;
            AccelerometerRange = (Int32?) element.Element("AccelerometerRange") ?? AccelerometerRange;
            HeaveRange = (Int32?) element.Element("HeaveRange") ?? HeaveRange;
            VerticalPositionType = element.GetElementValue("VerticalPositionType", VerticalPositionType);
            GeographicCrsCode = (Int32?) element.Element("GeographicCrsCode") ?? GeographicCrsCode;
            UseGpsTime = (Boolean?) element.Element("UseGpsTime") ?? UseGpsTime;
        }

        #endregion

        public VerticalPositionType VerticalPositionType { get; set; }

        public Boolean UseGpsTime { get; set; }

        /// <summary>
        /// Compares all six settings by value; the configuration screen relies on this to decide
        /// whether there are unsaved changes.
        /// </summary>
        public Boolean Equals(OpvtConfig other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return GyroRange.Equals(other.GyroRange) &&
                   AccelerometerRange.Equals(other.AccelerometerRange) &&
                   HeaveRange.Equals(other.HeaveRange) &&
                   VerticalPositionType.Equals(other.VerticalPositionType) &&
                   GeographicCrsCode == other.GeographicCrsCode &&
                   UseGpsTime == other.UseGpsTime;
        }
    }
}
