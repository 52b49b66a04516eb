/*
 * Holds the display settings for the true-wind arrow and its label, and copies, compares and saves
 * them as XML. The default constructor gives the line and the text one shared random light color,
 * and Create starts from those defaults and then overlays whatever the XML element holds.
 * CalculateArrowLength turns a wind speed into an arrow length, either fixed or in proportion to
 * NominalSpeed.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.Maps;

namespace ElleVo.ConnectionService.Environmental.Models
{
    internal class GraphicsConfig : IEquatable<GraphicsConfig>
    {
        public static GraphicsConfig Create(XElement element)
        {
            var result = new GraphicsConfig();
            result.FromXElement(element);
            return result;
        }

        public bool ScaleWithSpeed { get; set; } = true;

        /// <summary>
        /// NominalSpeed and NominalLength form the scale ratio used by CalculateArrowLength: an
        /// arrow of NominalLength stands for NominalSpeed.
        /// </summary>
        public Speed NominalSpeed { get; set; } = Speed.FromMetersPerSecond(1);
        public Length NominalLength { get; set; } = Length.FromMetres(1);
        public Length ReferenceBuffer { get; set; } = Length.FromMetres(25);

        public GraphicsConfig()
        {
            TextConfig = new TextGraphicConfig();
            LineConfig = new LineGraphicConfig();

            // One color is picked once per instance so the arrow and its text match; the copy
            // constructor keeps the copied colors instead of picking new ones.
            var color = Common.RandomColor.GetColor(Common.ColorScheme.Random, Common.Luminosity.Light);
            LineConfig.Color = color;
            TextConfig.Foreground = color;
        }

        public GraphicsConfig(GraphicsConfig other)
        {
            LineConfig = new LineGraphicConfig(other.LineConfig);
            TextConfig = new TextGraphicConfig(other.TextConfig);
            ScaleWithSpeed = other.ScaleWithSpeed;
            NominalSpeed = other.NominalSpeed;
            NominalLength = other.NominalLength;
            ReferenceBuffer = other.ReferenceBuffer;
        }

        /// <summary>
        /// Gets or sets the arrow graphic configuration.
        /// </summary>
        public LineGraphicConfig LineConfig { get; set; }

        /// <summary>
        /// Gets or sets the text graphic configuration.
        /// </summary>
        public TextGraphicConfig TextConfig { get; set; }

        /// <summary>
        /// Calculates the arrow length.
        /// </summary>
        public Length CalculateArrowLength(Speed inputSpeed)
        {
            if (!ScaleWithSpeed) return NominalLength;
            // Length grows linearly with speed: with the defaults of 1 m per 1 m/s a 7 m/s wind
            // gives a 7 m arrow, and with NominalLength 10 m and NominalSpeed 2 m/s the same wind
            // gives 35 m.
            return NominalLength * inputSpeed.MetresPerSecond / NominalSpeed.MetresPerSecond;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                LineConfig.ToXElement("LineConfig"),
                TextConfig.ToXElement("TextConfig"),
                new XElement("ScaleWithSpeed", ScaleWithSpeed),
                NominalSpeed.ToXElement("NominalSpeed"),
                NominalLength.ToXElement("NominalLength"),
                ReferenceBuffer.ToXElement("ReferenceBuffer"),
                ScaleWithSpeed);
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every value as it is, and each missing child keeps its current
            // value, so partial XML only overrides what it contains.
            if (element == null) return;
            LineConfig.FromXElement(element.Element("LineConfig"));
            TextConfig.FromXElement(element.Element("TextConfig"));
            ScaleWithSpeed = (bool?)element.Element("ScaleWithSpeed") ?? ScaleWithSpeed;
            NominalSpeed = (Speed?)element.Element("NominalSpeed") ?? NominalSpeed;
            NominalLength = (Length?)element.Element("NominalLength") ?? NominalLength;
            ReferenceBuffer = (Length?)element.Element("ReferenceBuffer") ?? ReferenceBuffer;
        }

        public bool Equals(GraphicsConfig other)
        {
            if (other == null) return false;

            // ReSharper disable once PossibleUnintendedReferenceComparison
            if (this == other) return true;

            // Compares member values, so two separately built instances with the same settings are
            // equal.
            return TextConfig.Equals(other.TextConfig) &&
                   LineConfig.Equals(other.LineConfig) &&
                   ScaleWithSpeed == other.ScaleWithSpeed &&
                   NominalSpeed == other.NominalSpeed &&
                   NominalLength == other.NominalLength &&
                   ReferenceBuffer == other.ReferenceBuffer;
        }
    }
}
