/*
 * Describes one value overlay as a bindable object: its value, color, thickness, opacity and
 * visibility. An overlay can be copied, saved to and restored from XML, and compared by its
 * settings. ToXElement and FromXElement handle the same child elements, and WithConfig applies
 * saved settings and returns the same instance.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.QcWidgets.Models
{
    internal class ValueOverlayConfig : BindableObject, IEquatable<ValueOverlayConfig>
    {
        private double value;
        private Color color;
        private double thickness;
        private double opacity;
        private bool plot;

        /// <summary>
        /// Thickness and opacity are written to their fields, so they start at 1 without going
        /// through the clamp or raising a notification. Color and Plot go through their setters.
        /// </summary>
        public ValueOverlayConfig(Guid id)
        {
            Id = id;
            Color = Colors.Red;
            thickness = 1;
            opacity = 1;
            Plot = true;
        }

        /// <summary>
        /// Keeps the original's Id; each value passes back through the setters, so Thickness and
        /// Opacity go through the clamp again.
        /// </summary>
        public ValueOverlayConfig(ValueOverlayConfig other) : this(other.Id)
        {
            Value = other.Value;
            Color = other.Color;
            Thickness = other.Thickness;
            Opacity = other.Opacity;
            Plot = other.Plot;
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Value", Value),
                new XElement("Color", Color.ToColorString()),
                new XElement("Thickness", Thickness),
                new XElement("Opacity", Opacity),
                new XElement("Plot", Plot));
            return element;
        }

        /// <summary>
        /// A missing child keeps the current value and a null element changes nothing. Text that
        /// fails to parse makes the nullable cast throw.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            Value = (double?) element.Element("Value") ?? Value;
            Color = element.Element("Color").FromColorString(Color);
            Thickness = (double?) element.Element("Thickness") ?? Thickness;
            Opacity = (double?) element.Element("Opacity") ?? Opacity;
            Plot = (bool?) element.Element("Plot") ?? Plot;
        }

        /// <summary>
        /// Returns this so it can follow construction in one expression, as in new
        /// ValueOverlayConfig(id).WithConfig(element).
        /// </summary>
        public ValueOverlayConfig WithConfig(XElement element)
        {
            FromXElement(element);
            return this;
        }

        public Guid Id { get; }

        public double Value
        {
            get => value;
            set
            {
                // Value, Color and Plot skip the notification when the value is unchanged, while
                // Thickness and Opacity notify on every set.
                if (this.value == value)
                    return;
                this.value = value;
                NotifyOfPropertyChange("Value");
            }
        }

        public Color Color
        {
            get => color;
            set
            {
                if (color == value)
                    return;
                color = value;
                NotifyOfPropertyChange("Color");
            }
        }

        public double Thickness
        {
            get => thickness;
            set
            {
                // The value goes through MathHelpers.Clamp with bounds 0.1 and 100.
                thickness = MathHelpers.Clamp(value, 0.1, 100);
                NotifyOfPropertyChange("Thickness");
            }
        }

        public double Opacity
        {
            get => opacity;
            set
            {
                // The value goes through MathHelpers.Clamp with bounds 0.0 and 1.0.
                opacity = MathHelpers.Clamp(value, 0.0, 1.0);
                NotifyOfPropertyChange("Opacity");
            }
        }

        public bool Plot
        {
            get => plot;
            set
            {
                if (plot == value)
                    return;
                plot = value;
                NotifyOfPropertyChange("Plot");
            }
        }

        /// <summary>
        /// Id is left out, so two overlays with different Ids and the same settings are equal; the
        /// doubles are compared exactly.
        /// </summary>
        public bool Equals(ValueOverlayConfig other)
        {
            if (other == null)
                return false;
            return Value == other.Value &&
                   Color == other.Color &&
                   Thickness == other.Thickness &&
                   Opacity == other.Opacity &&
                   Plot == other.Plot;
        }
    }
}
