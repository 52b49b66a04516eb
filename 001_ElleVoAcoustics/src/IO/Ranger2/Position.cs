/*
 * Reads tracked positions from XML. The abstract base constructor takes the attributes common to
 * both kinds, then GeographicPosition or GridPosition reads its own coordinates. Each offers an
 * explicit conversion, so an element can be cast straight to a position.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public abstract class Position
    {
        protected Position(XElement element)
        {
            this.UID = (string)element.Attribute("UID");
            // Age and every coordinate below use non-nullable double casts, so a missing attribute
            // throws ArgumentNullException and bad text throws FormatException. The string
            // attributes instead come out null when absent.
            this.Age = (double)element.Attribute("Age");
            this.Name = (string)element.Attribute("Name");
            this.Category = (string)element.Attribute("Category");
            this.History = (string)element.Attribute("History");
        }

        public string UID { get; set; }
        public double Age { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string History { get; set; }
    }

    public class GeographicPosition : Position
    {
        public GeographicPosition(XElement element) : base(element)
        {
            Latitude = (double)element.Attribute("Latitude");
            Longitude = (double)element.Attribute("Longitude");
            Depth = (double)element.Attribute("Depth");
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Depth { get; set; }

        /// <summary>
        /// Lets callers write (GeographicPosition)element, for example inside a LINQ Select.
        /// </summary>
        public static explicit operator GeographicPosition(XElement element)
        {
            return new GeographicPosition(element);
        }
    }

    public class GridPosition : Position
    {
        public GridPosition(XElement element) : base(element)
        {
            Eastings = (double)element.Attribute("Eastings");
            Northings = (double)element.Attribute("Northings");
            Depth = (double)element.Attribute("Depth");
        }

        public double Eastings { get; set; }
        public double Northings { get; set; }
        public double Depth { get; set; }

        public static explicit operator GridPosition(XElement element)
        {
            return new GridPosition(element);
        }
    }
}
