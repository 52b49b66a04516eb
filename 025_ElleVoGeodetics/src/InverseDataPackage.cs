/*
 * Bundles a grid range-bearing, an ellipsoid range-bearing and a terrain distance, with XML
 * round-tripping, deep copying and shared sentinel values for empty, invalid and infinite results.
 * The XML constructor and FromXElement read exactly the child element names that ToXElement
 * writes.
 */
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics
{
    public class InverseDataPackage
    {

        public InverseDataPackage()
        {
            GridRangeBearing = new RangeBearing();
            EllipsoidRangeBearing = new RangeBearing();
            TerrainDistance = Length.FromDistance(0);
        }

        /// <summary>
        /// Reads the GridRangeBearing, EllipsoidRangeBearing and TerrainDistance children that
        /// ToXElement writes, so the names on both sides must stay in step.
        /// </summary>
        public InverseDataPackage(XElement element)
        {
            GridRangeBearing = new RangeBearing(element.Element("GridRangeBearing"));
            EllipsoidRangeBearing = new RangeBearing(element.Element("EllipsoidRangeBearing"));
            TerrainDistance = new Length(element.Element("TerrainDistance"));
        }

        /// <summary>
        /// Stores new RangeBearing and Length instances built from the arguments, not the argument
        /// objects themselves.
        /// </summary>
        public InverseDataPackage(RangeBearing gridRB, RangeBearing ellipsoidRB, Length terrainDist)
        {
            GridRangeBearing = new RangeBearing(gridRB);
            EllipsoidRangeBearing = new RangeBearing(ellipsoidRB);
            TerrainDistance = new Length(terrainDist);
        }

        /// <summary>
        /// MemberwiseClone shares the property references, so each one is then swapped for a new
        /// instance built from the original's values.
        /// </summary>
        public InverseDataPackage DeepCopy()
        {
            var result = (InverseDataPackage)MemberwiseClone();
            result.EllipsoidRangeBearing = new RangeBearing(EllipsoidRangeBearing.Range, EllipsoidRangeBearing.Bearing);
            result.GridRangeBearing = new RangeBearing(GridRangeBearing.Range, GridRangeBearing.Bearing);
            result.TerrainDistance = new Length(TerrainDistance);
            return result;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                GridRangeBearing.ToXElement("GridRangeBearing"),
                EllipsoidRangeBearing.ToXElement("EllipsoidRangeBearing"),
                TerrainDistance.ToXElement("TerrainDistance")
            );
        }

        /// <summary>
        /// Does the same as the XElement constructor but refills an existing package.
        /// </summary>
        public void FromXElement(XElement element)
        {
            GridRangeBearing = new RangeBearing(element.Element("GridRangeBearing"));
            EllipsoidRangeBearing = new RangeBearing(element.Element("EllipsoidRangeBearing"));
            TerrainDistance = new Length(element.Element("TerrainDistance"));
        }

        public RangeBearing GridRangeBearing { get; set; }

        public RangeBearing EllipsoidRangeBearing { get; set; }

        public Length TerrainDistance { get; set; }


        public bool IsValid => !IsInvalid;

        /// <summary>
        /// Empty only when all three parts are empty, and invalid when any single part is invalid;
        /// IsValid is just the negation of IsInvalid.
        /// </summary>
        public bool IsEmpty => GridRangeBearing.IsEmpty && EllipsoidRangeBearing.IsEmpty && TerrainDistance.IsEmpty;

        public bool IsInvalid => GridRangeBearing.IsInvalid || EllipsoidRangeBearing.IsInvalid || TerrainDistance.IsInvalid;


        /// <summary>
        /// These are single shared instances with settable properties, so assigning a property on
        /// one changes it for every holder; DeepCopy gives an independent package.
        /// </summary>
        public static readonly InverseDataPackage Invalid = new InverseDataPackage(
            RangeBearing.Invalid, RangeBearing.Invalid, Length.Invalid);

        public static readonly InverseDataPackage Infinity = new InverseDataPackage(
            RangeBearing.Infinity, RangeBearing.Infinity, Length.PositiveInfinity);

        public static readonly InverseDataPackage Empty = new InverseDataPackage(
            RangeBearing.Empty, RangeBearing.Empty, Length.Empty);
    }
}
