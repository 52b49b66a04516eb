/*
 * Holds the drawing settings of a 3D line in two forms and moves them to and from XML.
 * Line3DGraphics wraps a LineEntityConfig for flat displays and serialises it under a "Line" child
 * element. Line3DGraphics3D keeps colour, tube diameter and visibility for 3D rendering. Both
 * start from defaults in their parameterless constructors, so the XML constructors only overwrite
 * what they manage to read. AssignFrom copies settings from another instance.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Maps;
using ElleVo.Maps3D;
using Caliburn.Micro;
using ElleVo.Common.Collections;

using ColorExtensions = ElleVo.Common.Extensions.ColorExtensions;

namespace ElleVo.Line3DConnection
{
    /// <summary>
    /// Graphical representation of the entity ona 2d display (e.g. map)
    /// </summary>
    class Line3DGraphics
    {
        #region LineEntity

        private static Color DefaultColor = Colors.White;

        public LineEntityConfig LineConfig { get; set; }

        public Line3DGraphics()
        {
            // Defaults are a visible, solid white line two units thick. The dash array is copied
            // out of the Solid dash style into a new array.
            LineConfig = new LineEntityConfig();
            LineConfig.IsVisible = true;
            LineConfig.Line.Color = DefaultColor;
            LineConfig.Line.Thickness = 2.0;
            LineConfig.Line.DashArray = DashStyles.Solid.Dashes.ToArray();
        }

        public Line3DGraphics(XElement element)
            : this()
        {
            try
            {
                // If building the config from the "Line" child throws, the exception is swallowed.
                // This includes a null element, and in that case the defaults from the chained
                // constructor remain.
                LineConfig = new LineEntityConfig(element.Element("Line"));
            }
            catch { }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                LineConfig.ToXElement("Line")
            );
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the current settings untouched. A missing "Line" child is
            // handed on to LineConfig as null.
            if (element == null) return;
            LineConfig.FromXElement(element.Element("Line"));
        }

        public void AssignFrom(Line3DGraphics other)
        {
            LineConfig.AssignFrom(other.LineConfig);
        }

        #endregion
    }

    /// <summary>
    /// Graphical 3D rendering information for entity
    /// </summary>
    class Line3DGraphics3D
    {
        private static Color DefaultColor = Colors.White;
        private static Common.Units.Length DefaultDiameter = Common.Units.Length.FromMetres(1.0);

        /// <summary>
        /// These bounds are applied by the Diameter setter. As public static fields, changing them
        /// affects later assignments on every instance.
        /// </summary>
        public static Common.Units.Length MinLineDiameter = Common.Units.Length.FromMetres(0.01);
        public static Common.Units.Length MaxLineDiameter = Common.Units.Length.FromMetres(10.0);


        public Line3DGraphics3D()
        {
            LineColor = DefaultColor;
            Diameter = DefaultDiameter;
            IsVisible = true;
        }

        public Line3DGraphics3D(XElement element)
            : this()
        {
            // Reads over the defaults, so a null element leaves the instance white, 1 m wide and
            // visible.
            FromXElement(element);
        }

        public void AssignFrom(Line3DGraphics3D other)
        {
            LineColor = other.LineColor;
            Diameter = other.Diameter;
            IsVisible = other.IsVisible;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                 new XAttribute("IsVisible", IsVisible),
                Diameter.ToXElement("LineDiameter"),
                 new XElement("LineColor", ColorExtensions.ToColorString(LineColor))
            );
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // DefaultColor is passed as the fallback for the colour string. A missing IsVisible
            // attribute yields true.
            LineColor = ColorExtensions.FromColorString(element.Element("LineColor"), DefaultColor);
            Diameter = new Common.Units.Length(element.Element("LineDiameter"));
            IsVisible = ((bool?)element.Attribute("IsVisible")).GetValueOrDefault(true);
        }

        public Color LineColor { get; set; }

        private Common.Units.Length diameter;
        public Common.Units.Length Diameter
        {
            get { return diameter; }
            // Every assignment is clamped into 0.01 to 10 m, so 25 m becomes 10 m and 0.001 m
            // becomes 0.01 m. This covers values read from XML and those copied by AssignFrom.
            set { diameter = value.Clamp(MinLineDiameter, MaxLineDiameter); }
        }

        public bool IsVisible { get; set; }
    }
}
