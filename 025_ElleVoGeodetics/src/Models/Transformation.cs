using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// A datum transformation between two reference systems, held by the geodesy model. Forward
    /// runs from Source to Target, Reverse from Target to Source.
    /// </summary>
    public abstract class Transformation
    {
        protected Transformation(CrsDescription source, CrsDescription target)
        {
            if (source == null || target == null)
            {
                throw new ArgumentNullException(source == null ? nameof(source) : nameof(target));
            }

            Source = source;
            Target = target;
        }

        public CrsDescription Source { get; }

        public CrsDescription Target { get; }

        /// <summary>
        /// Text shown in traces and reprojector descriptions.
        /// </summary>
        public abstract string Description { get; }

        public abstract Coordinate Forward(Coordinate coordinate);

        public abstract Coordinate Reverse(Coordinate coordinate);

        /// <summary>
        /// True when this transformation joins the two codes, in either direction.
        /// </summary>
        public bool Joins(int crsCodeA, int crsCodeB)
        {
            return (Source.CrsCode == crsCodeA && Target.CrsCode == crsCodeB) ||
                   (Source.CrsCode == crsCodeB && Target.CrsCode == crsCodeA);
        }

        /// <summary>
        /// Writes the source and target codes and, for EPSG transformations, the operation code.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Source", Source.CrsCode),
                new XAttribute("Target", Target.CrsCode));
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
