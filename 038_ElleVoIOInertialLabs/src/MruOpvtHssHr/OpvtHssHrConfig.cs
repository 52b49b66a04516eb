/*
 * Holds the decoder settings: heave range, surge-sway range, geographic CRS code and the GPS-time
 * flag. It provides a copy constructor, an XML round trip and value equality, which the decoder
 * and its configuration view model use to snapshot, persist and compare settings without sharing
 * one instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr
{
    class OpvtHssHrConfig : IEquatable<OpvtHssHrConfig>
    {
        public static IEnumerable<Tuple<VerticalPositionType, string>> VerticalPositionTypes
        {
            get
            {
                yield return Tuple.Create(VerticalPositionType.Altitude, "Altitude");
                yield return Tuple.Create(VerticalPositionType.Heave, "Heave");
            }
        }

        public int HeaveRange { get; set; } = 100;
        public int SurgeSwayRange { get; set; } = 100;
        
        public int GeographicCrsCode { get; set; } = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;

        public OpvtHssHrConfig()
        {
        }

        /// <summary>
        /// Copies every setting, giving the caller an independent instance to edit or keep.
        /// </summary>
        public OpvtHssHrConfig(OpvtHssHrConfig other)
        {
            HeaveRange = other.HeaveRange;
            SurgeSwayRange = other.SurgeSwayRange;
            GeographicCrsCode = other.GeographicCrsCode;
            UseGpsTime = other.UseGpsTime;
        }

        public XElement ToXElement(XName name) => new XElement(name,
            new XElement("HeaveRange", HeaveRange),
            new XElement("SurgeSwayRange", SurgeSwayRange),
            new XElement("GeographicCrsCode", GeographicCrsCode),
            new XElement("UseGpsTime", UseGpsTime));

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // An absent element converts to null and keeps the current value, so XML that lacks a
            // setting loads with the existing or default value; a present but non-numeric value
            // makes the cast throw FormatException.
            HeaveRange = (int?) element.Element("HeaveRange") ?? HeaveRange;
            SurgeSwayRange = (int?) element.Element("SurgeSwayRange") ?? SurgeSwayRange;
            GeographicCrsCode = (int?) element.Element("GeographicCrsCode") ?? GeographicCrsCode;
            UseGpsTime = (bool?) element.Element("UseGpsTime") ?? UseGpsTime;
        }
        public bool UseGpsTime { get; set; }

        public bool Equals(OpvtHssHrConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares all four settings, which is how the view model decides whether its working
            // copy holds unsaved edits.
            return HeaveRange.Equals(other.HeaveRange)
                && SurgeSwayRange.Equals(other.SurgeSwayRange)
                && GeographicCrsCode == other.GeographicCrsCode
                && UseGpsTime == other.UseGpsTime;
        }
    }
}
