/*
 * Holds the display settings for a dotted polyline and a circle symbol, and saves them to and from
 * XML. Both items are drawn in one color and both start hidden. The parameterless constructor
 * picks a random dark color, and the copy constructor builds its configs from another instance's.
 * Saving writes the two configs as LineEntity and SymbolEntity children, and loading reads those
 * same names back.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Maps;

namespace ElleVo.Guidance.Calculations
{
    public class Graphics
    {
        public Graphics(Color color)
        {
            // The line starts hidden, 2 thick, with the dotted dash pattern and its text label
            // off.
            LineConfig = new PolylineEntityConfig(color)
            {
                IsVisible = false,
                Line =
                {
                    Thickness = 2.0,
                    DashArray = DashStyles.Dot.Dashes.ToArray()
                },
                Text =
                {
                    IsVisible = false
                }
            };
            // The symbol shares the line's color, so both items look like one object.
            SymbolConfig = new SymbolTextEntityConfig(color)
            {
                IsVisible = false,
                Symbol =
                {
                    Thickness = 2.0,
                    Symbol = EntitySymbolType.Circle
                },
                Text =
                {
                    IsVisible = false
                }
            };
        }

        /// <summary>
        /// Each parameterless instance draws its own random dark color, so two default instances
        /// usually differ.
        /// </summary>
        public Graphics() : this(RandomColor.GetColor(ColorScheme.Random, Luminosity.Dark)) { }

        /// <summary>
        /// A null argument throws as soon as its configs are read.
        /// </summary>
        public Graphics(Graphics other)
        {
            LineConfig = new PolylineEntityConfig(other.LineConfig);
            SymbolConfig = new SymbolTextEntityConfig(other.SymbolConfig);
        }

        public PolylineEntityConfig LineConfig { get; protected set; }
        public SymbolTextEntityConfig SymbolConfig { get; protected set; }

        /// <summary>
        /// These child names must match the ones FromXElement looks up.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                LineConfig.ToXElement("LineEntity"),
                SymbolConfig.ToXElement("SymbolEntity")
            );
        }

        /// <summary>
        /// A null element leaves the current settings unchanged. An exception while reading is
        /// swallowed, so if the symbol config fails after the line config has loaded, the instance
        /// is left partly updated.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            try
            {
                LineConfig.FromXElement(element.Element("LineEntity"));
                SymbolConfig.FromXElement(element.Element("SymbolEntity"));
            }
            catch
            {
            }
        }
    }
}
