/*
 * Holds the settings for a 3D line and its text label: visibility, line color and diameter, text
 * color and size, and a label template. The parameterless constructor applies the defaults, and
 * the copy constructor copies each property. ToXElement writes IsVisible as an attribute and the
 * other settings as child elements. FromXElement reads the same names back, falling back to a
 * default or to the current value for any that are missing.
 */
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.Guidance.Calculations
{
    public class Graphics3D
    {
        #region Consts
        private static Color DefaultColor = Colors.Green;
        private static Length DefaultDiameter = Length.FromMetres(0.3);
        private static bool DefaultVisibility = false;
        /// <summary>
        /// This is an expression-bodied property, so it reads
        /// PointToPointGuidance.SlantRangeAttribute each time it is used.
        /// </summary>
        private static string DefaultLabelTemplate => PointToPointGuidance.SlantRangeAttribute;
        #endregion

        #region c'tor
        public Graphics3D()
        {
            LineColor = DefaultColor;
            Diameter = DefaultDiameter;
            IsVisible = DefaultVisibility;
            TextColor = Colors.White;
            // 16 lies inside the 3 to 100 range that the setter enforces.
            TextSize = 16;
            LabelTemplate = DefaultLabelTemplate;
        }

        public Graphics3D(Graphics3D other)
        {
            LineColor = other.LineColor;
            Diameter = other.Diameter;
            IsVisible = other.IsVisible;
            TextColor = other.TextColor;
            TextSize = other.TextSize;
            LabelTemplate = other.LabelTemplate;
        }
        #endregion

        #region Serialization
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("IsVisible", IsVisible),
                Diameter.ToXElement("LineDiameter"),
                new XElement("LineColor", LineColor.ToColorString()),
                new XElement("TextColor", TextColor.ToColorString()),
                new XElement("TextSize", TextSize),
                new XElement("LabelTemplate", LabelTemplate)
            );
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            try
            {
                // Line color, diameter and template fall back to the defaults, while text color
                // and size fall back to whatever the instance holds now.
                LineColor = ColorExtensions.FromColorString(element.Element("LineColor"), DefaultColor);
                Diameter = (Length?)element.Element("LineDiameter") ?? DefaultDiameter;
                // The fallback passed here is true, while DefaultVisibility is false.
                IsVisible = element.GetAttributeValue("IsVisible", true);
                TextColor = ColorExtensions.FromColorString(element.Element("TextColor"), TextColor);
                // Casting a missing element gives null, so the current size is kept. A present but
                // non-numeric value throws FormatException, which is caught, so LabelTemplate is
                // then not read.
                TextSize = (double?)element.Element("TextSize") ?? TextSize;
                // Casting a missing element to string gives null, which selects the default
                // template.
                LabelTemplate = (string)element.Element("LabelTemplate") ?? DefaultLabelTemplate;
            }
            catch
            {
            }
        }
        #endregion

        #region Properties

        public bool IsVisible { get; set; }
        public Color LineColor { get; set; }
        public Length Diameter { get; set; }
        public Color TextColor { get; set; }

        private double textSize;
        public double TextSize
        {
            get { return textSize; }
            // Every assignment goes through Clamp(3, 100), including those from the constructors
            // and from FromXElement.
            set { textSize = value.Clamp(3, 100); }
        }

        public string LabelTemplate { get; set; }
        #endregion
    }
}
