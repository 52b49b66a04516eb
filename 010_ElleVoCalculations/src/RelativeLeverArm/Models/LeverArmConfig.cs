/*
 * Holds a lever-arm calculation's user settings: its name and the ids of the measured-position,
 * measured-elevation and reference-body data sources. It writes them to and reads them from XML
 * child elements. A copy constructor and typed value equality allow a config to be duplicated and
 * compared field by field.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.RelativeLeverArm.Models
{
    internal class LeverArmConfig : IEquatable<LeverArmConfig>
    {
        public LeverArmConfig()
        {
            Name = "Lever arm";
            MeasuredGeographic2DDataSourceId = Guid.Empty;
            MeasuredElevationDataSourceId = Guid.Empty;
            ReferenceBodyDataSourceId = Guid.Empty;
        }

        /// <summary>
        /// Copies all four values; a null argument throws on the first member access.
        /// </summary>
        public LeverArmConfig(LeverArmConfig other)
        {
            Name = other.Name;
            MeasuredGeographic2DDataSourceId = other.MeasuredGeographic2DDataSourceId;
            MeasuredElevationDataSourceId = other.MeasuredElevationDataSourceId;
            ReferenceBodyDataSourceId = other.ReferenceBodyDataSourceId;
        }

        public XElement ToXElement(XName name)
        {
            // These child element names must match those read in FromXElement, or saved values are
            // lost on reload.
            return new XElement(name,
                new XElement("Name", Name),
                new XElement("MeasuredGeographic2DDataSourceId", MeasuredGeographic2DDataSourceId),
                new XElement("MeasuredElevationDataSourceId", MeasuredElevationDataSourceId),
                new XElement("ReferenceBodyDataSourceId", ReferenceBodyDataSourceId)
            );
        }

        /// <summary>
        /// A null element leaves every value unchanged. Name is always overwritten, and becomes
        /// null if its element is absent. Each id keeps its current value when its element is
        /// missing, and a present but malformed id element throws from the Guid cast.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Name = (string)element.Element("Name");
            MeasuredGeographic2DDataSourceId = element.Element("MeasuredGeographic2DDataSourceId") != null ? (Guid)element.Element("MeasuredGeographic2DDataSourceId") : MeasuredGeographic2DDataSourceId;
            MeasuredElevationDataSourceId = element.Element("MeasuredElevationDataSourceId") != null ? (Guid)element.Element("MeasuredElevationDataSourceId") : MeasuredElevationDataSourceId;
            ReferenceBodyDataSourceId = element.Element("ReferenceBodyDataSourceId") != null ? (Guid)element.Element("ReferenceBodyDataSourceId") : ReferenceBodyDataSourceId;
        }

        public string Name { get; set; }

        public Guid MeasuredGeographic2DDataSourceId { get; set; }

        public Guid MeasuredElevationDataSourceId { get; set; }

        public Guid ReferenceBodyDataSourceId { get; set; }

        /// <summary>
        /// Compares all four values, with Name compared by ordinal, case-sensitive string equality.
        /// Only this typed overload compares by value; Equals(object) stays the inherited reference
        /// comparison.
        /// </summary>
        public bool Equals(LeverArmConfig other)
        {
            if (other == null)
            {
                return false;
            }

            return Name == other.Name &&
                MeasuredGeographic2DDataSourceId == other.MeasuredGeographic2DDataSourceId &&
                MeasuredElevationDataSourceId == other.MeasuredElevationDataSourceId &&
                ReferenceBodyDataSourceId == other.ReferenceBodyDataSourceId;
        }
    }
}
