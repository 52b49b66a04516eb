/*
 * Layer style that applies only to features matching a boolean expression over bracketed column
 * names, such as [Pop] > 1000. The text is compiled into a FeatureExpression against the sample
 * feature of the attached layer data. That happens on copying, on reading XML, on a layer-data
 * change and on each UpdateExpression call. FilterDelegate then tests each feature with the
 * compiled result.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;
using NetTopologySuite.Features;
using ElleVo.Common;

namespace ElleVo.Gis.Symbology
{
    internal class ExpressionLayerStyle : LayerStyle, IEquatable<ExpressionLayerStyle>, ISequencedObject
    {
        private FeatureExpression<bool> _featureExpression;

        /// <summary>
        /// The lazy match means "[a] &gt; [b]" yields two names, a and b, rather than one span from
        /// the first bracket to the last.
        /// </summary>
        private const string Pattern = @"\[(.*?)\]";

        public ExpressionLayerStyle()
        {
            Expression = string.Empty;
        }

        public ExpressionLayerStyle(ExpressionLayerStyle other)
            : base(other)
        {
            Expression = other.Expression;
            SequenceNumber = other.SequenceNumber;
            // The base constructor has already copied LayerData, so the copy compiles against the
            // same sample feature.
            UpdateExpression(Expression);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("Expression", Expression));
            element.Add(new XElement("SequenceNumber", SequenceNumber));
            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing Expression element casts to null, which UpdateExpression treats as blank.
            Expression = (string)element.Element("Expression");
            SequenceNumber = element.GetElementValue("SequenceNumber", 0);
            UpdateExpression(Expression);

            base.FromXElement(element);
        }

        public string Expression { get; private set; }

        public int SequenceNumber { get; set; }

        protected override void OnGisLayerDataUpdated()
        {
            UpdateExpression(Expression);
        }

        /// <summary>
        /// The text is stored first, so it is kept even when compiling is skipped or fails. Blank
        /// text or no sample feature makes the method return before _featureExpression is touched.
        /// Any compile exception leaves _featureExpression null.
        /// </summary>
        public void UpdateExpression(string expression)
        {
            Expression = expression;

            if (string.IsNullOrWhiteSpace(Expression) || LayerData?.Feature == null)
            {
                return;
            }

            try
            {
                _featureExpression = FeatureExpression<bool>.Create(LayerData.Feature, expression);
            }
            catch (Exception)
            {
                _featureExpression = null;
            }
        }

        /// <summary>
        /// With nothing compiled, or when evaluation throws, the feature counts as not matching.
        /// </summary>
        public bool FilterDelegate(IFeature feature)
        {
            try
            {
                if (_featureExpression == null)
                {
                    return false;
                }

                return _featureExpression.Evaluate(feature);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the text is rewritten here. Example: with an attribute named Pop, "[pop] &gt; 5"
        /// becomes "[Pop] &gt; 5".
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

        /// <summary>
        /// The compiled expression and LayerData are not compared.
        /// </summary>
        public bool Equals(ExpressionLayerStyle other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return 
                base.Equals(other) &&
                Expression == other.Expression &&
                SequenceNumber == other.SequenceNumber;
        }
    }
}
