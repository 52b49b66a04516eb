/*
 * Holds a label text template in which bracketed column names are filled from each feature's
 * attributes. Setting Expression also sets IsEnabled, so a blank template turns labelling off. The
 * template round-trips through XML and can have the case of its column names corrected against
 * layer data.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElleVo.Gis.Layers;
using NetTopologySuite.Features;

namespace ElleVo.Gis.Symbology
{
    internal class LabelSelector : IEquatable<LabelSelector>
    {
        /// <summary>
        /// A missing element yields null rather than a default selector.
        /// </summary>
        public static LabelSelector Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var labelSelector = new LabelSelector();
            labelSelector.FromXElement(element);
            return labelSelector;
        }

        public LabelSelector()
        {
            Expression = string.Empty;
        }

        public LabelSelector(string expression)
        {
            Expression = expression;
        }

        public LabelSelector(LabelSelector other)
        {
            Expression = other.Expression;
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(
                name,
                new XElement("Expression", Expression));

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing Expression element keeps the current text. The assignment still runs the
            // setter, which refreshes IsEnabled.
            Expression = (string)element.Element("Expression") ?? Expression;
        }

        /// <summary>
        /// True only when Expression has non-whitespace characters. Only the Expression setter
        /// changes it.
        /// </summary>
        public bool IsEnabled { get; private set; }

        private string _expression;

        public string Expression {
            get { return _expression; }
            set
            {
                _expression = value;
                IsEnabled = !string.IsNullOrWhiteSpace(Expression);
            }
        }

        private const string Pattern = @"\[(.*?)\]";

        /// <summary>
        /// Replaces each bracketed name with that feature's value as text. Example: "[Name]
        /// ([Pop])" with Name Alpha and Pop 700 gives "Alpha (700)".
        /// </summary>
        public string GetFeatureText(IFeature feature)
        {
            return Regex.Replace(
                Expression,
                Pattern,
                match => GetColumnValue(match.Groups[1].Value, feature.Attributes));
        }

        private static string GetColumnValue(string columnName, IAttributesTable attributesTable)
        {
            var value = attributesTable.GetOptionalValue(columnName);
            // String interpolation turns a null value into empty text.
            return $"{value}";
        }

        /// <summary>
        /// Each bracketed name without an exact attribute match is replaced by the first attribute
        /// name that matches ignoring case. Names with no such match stay as written.
        /// </summary>
        public void EnsureExpression(IGisLayerData layerData)
        {
            if (layerData == null)
            {
                return;
            }

            // find all expressions that don't have a match and normalize their case to match
            var matches = Regex.Matches(Expression, Pattern);
            foreach (Match match in matches)
            {
                var columnName = match.Groups[1].Value;
                if (!layerData.Feature.Attributes.Exists(columnName))
                {
                    foreach (var name in layerData.Feature.Attributes.GetNames())
                    {
                        if (string.Equals(name, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            Expression = Expression.Replace(match.Groups[0].Value, $"[{name}]");
                            break;
                        }
                    }
                }
            }
        }

        public bool Equals(LabelSelector other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Expression == other.Expression;
        }
    }
}
