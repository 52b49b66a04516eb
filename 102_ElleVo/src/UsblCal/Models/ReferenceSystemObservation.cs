/*
 * Records one observation of a reference system's position: the raw geographic position and
 * elevation, adjusted values that two flags switch on, per-axis sigmas, an id and a UTC timestamp.
 * ToXElement and FromXElement round-trip these values through XML. ReferenceSystemConfig always
 * comes from the constructor, and Description is never written. GetPosition and GetElevation
 * return the adjusted or the raw value, whichever the flags select.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.UsblCal.Models
{
    public class ReferenceSystemObservation : IUniqueLocation, IUniqueName, IXSerializable
    {
        #region Constructors

        /// <summary>
        /// Both flags start false, so GetPosition and GetElevation return the raw values until an
        /// adjustment is flagged. The raw and adjusted elevations both start as Length.Invalid.
        /// </summary>
        public ReferenceSystemObservation(ReferenceSystemConfig systemConfig)
        {
            Geographic2D = new Geographic2D();
            Elevation = Length.Invalid;
            ReferenceSystemConfig = systemConfig;
            AdjustedGeographic2D = Geographic2D.Default;
            AdjustedElevation = Length.Invalid;
            IsElevationAdjusted = false;
            IsPositionAdjusted = false;
        }

        /// <summary>
        /// FromXElement then overwrites every value the chained constructor set except
        /// ReferenceSystemConfig, which the XML does not carry.
        /// </summary>
        public ReferenceSystemObservation(XElement element, ReferenceSystemConfig systemConfig) : this(systemConfig)
        {
            FromXElement(element);
        }

        #endregion

        #region serialization and de-serialization

        public XElement ToXElement(XName name)
        {
            // ReferenceSystemConfig must be non-null here because its Id is written as
            // ReferenceId, and FromXElement never reads that attribute back.
            var element = new XElement(
                name,
                new XAttribute("ReferenceId", ReferenceSystemConfig.Id),
                Geographic2D.ToXElement("Geographic2D"),
                Elevation.ToXElement("Elevation"));
            element.Add(new XAttribute("IsPositionAdjusted", IsPositionAdjusted));
            element.Add(new XAttribute("IsElevationAdjusted", IsElevationAdjusted));
            element.Add(AdjustedGeographic2D.ToXElement("AdjustedGeographic2D"));
            element.Add(AdjustedElevation.ToXElement("AdjustedElevation"));
            element.Add(new XAttribute("Id", Id));
            element.Add(new XAttribute("TimeStamp", TimeStamp));
            element.Add(SigmaX.ToXElement("SigmaX"));
            element.Add(SigmaY.ToXElement("SigmaY"));
            element.Add(SigmaZ.ToXElement("SigmaZ"));
            return element;
        }

        public void FromXElement(XElement element)
        {
            // The explicit Guid conversion throws if the Id attribute is missing or is not a valid
            // Guid, so XML without an Id cannot be loaded.
            Id = (Guid)element.Attribute("Id");
            Geographic2D = new Geographic2D(element.Element("Geographic2D"));
            Elevation = new Length(element.Element("Elevation"));
            IsPositionAdjusted = element.GetAttributeValue("IsPositionAdjusted", false);
            IsElevationAdjusted = element.GetAttributeValue("IsElevationAdjusted", false);
            AdjustedGeographic2D = new Geographic2D(element.Element("AdjustedGeographic2D"));
            AdjustedElevation = new Length(element.Element("AdjustedElevation"));
            // A missing TimeStamp attribute gives null through the nullable cast, and the current
            // time from TimeController is used instead.
            TimeStamp = (DateTime?)element.Attribute("TimeStamp") ?? TimeController.UtcNow;
            // SpecifyKind relabels the value as UTC without shifting its clock time, so whatever
            // time the XML held is treated as UTC.
            TimeStamp = DateTime.SpecifyKind(TimeStamp, DateTimeKind.Utc);
            SigmaX = new Length(element.Element("SigmaX"));
            SigmaY = new Length(element.Element("SigmaY"));
            SigmaZ = new Length(element.Element("SigmaZ"));
        }

        #endregion serialization

        #region Properties

        public Guid Id { get; set; }

        #region Implementation of IUniqueName

        public string Name => $"Reference System Obs {TimeStamp.ToDateTimeUserString()}";
        public string Description { get; set; }

        #endregion

        public DateTime TimeStamp { get; set; }

        public ReferenceSystemConfig ReferenceSystemConfig { get; set; }
        public Geographic2D Geographic2D { get; set; }

        /// <summary>
        /// Projects the geographic position
        /// </summary>
        public Projected2D Projected2D
        {
            get
            {
                // Projects the raw Geographic2D on each read and ignores any adjusted position. A
                // null or invalid position yields Projected2D.Invalid instead of being projected.
                if (Geographic2D == null || Geographic2D.IsInvalid)
                    return Projected2D.Invalid;
                else
                    return Geographic2D.ToProjected2D();
            }
        }

        public Length Elevation { get; set; }

        public bool IsPositionAdjusted { get; set; }
        public bool IsElevationAdjusted { get; set; }

        public Geographic2D AdjustedGeographic2D { get; set; }
        public Length AdjustedElevation { get; set; }

        public Length SigmaX { get; set; }
        public Length SigmaY { get; set; }
        public Length SigmaZ { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The flag alone decides: an adjusted position set without IsPositionAdjusted is ignored
        /// here.
        /// </summary>
        public Geographic2D GetPosition()
        {
            return IsPositionAdjusted ? AdjustedGeographic2D : Geographic2D;
        }

        public Length GetElevation()
        {
            return IsElevationAdjusted ? AdjustedElevation : Elevation;
        }

        #endregion
    }
}
