/*
 * Holds a layer's drawing theme: a default style, an ordered list of expression styles, a label
 * selector and opacity settings. For each feature, the first expression style whose filter accepts
 * it supplies the style, with the default style as fallback. WithGisLayerData prepares the
 * selector and styles against the layer's data, ToXElement and FromXElement carry the settings
 * through XML, and NotifyConfigChanged tells listeners about edits.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Gis.Layers;
using ElleVo.Gis.Symbology;
using NetTopologySuite.Features;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// A class that wraps an expression columns and style
    /// </summary>
    internal class Theme : ITheme, IManageExpressionLayerStyles, IConfigChanged, IEquatable<Theme>
    {
        /// <summary>
        /// A new theme starts fully opaque, with no expression styles, an empty label selector and
        /// an empty opacity mask.
        /// </summary>
        public Theme()
        {
            DefaultStyle = new SimpleLayerStyle();
            ExpressionLayerStyles = new List<ExpressionLayerStyle>();
            LabelSelector = new LabelSelector(string.Empty);
            Opacity = 1.0;
            OpacityMask = Rect.Empty;
        }

        /// <summary>
        /// Styles and the label selector are rebuilt as new objects for the copy, but the LayerData
        /// reference is shared with the source.
        /// </summary>
        public Theme(Theme other)
        {
            LayerData = other.LayerData;
            DefaultStyle = new SimpleLayerStyle(other.DefaultStyle);
            ExpressionLayerStyles = new List<ExpressionLayerStyle>(other.ExpressionLayerStyles.Select(i => new ExpressionLayerStyle(i)));
            LabelSelector = new LabelSelector(other.LabelSelector);            
            Opacity = other.Opacity;
            ApplyOpacityMask = other.ApplyOpacityMask;
            OpacityMask = other.OpacityMask;
        }

        /// <summary>
        /// The label selector and each expression style re-check their expressions against the new
        /// data before each style takes it; the same instance is returned for chaining.
        /// </summary>
        public Theme WithGisLayerData(IGisLayerData layerData)
        {
            LayerData = layerData;
            LabelSelector.EnsureExpression(layerData);
            DefaultStyle.WithGisLayerData(layerData);

            // Label selector might have changed
            foreach (var style in ExpressionLayerStyles)
            {
                style.EnsureExpression(layerData);
                style.WithGisLayerData(layerData);
            }

            return this;
        }

        public XElement ToXElement(XName name)
        {
            // The default style, opacity and mask flag are always written; expression styles, the
            // label selector and a non-empty opacity mask are written only when present.
            var element = new XElement(name, DefaultStyle.ToXElement("DefaultStyle"));

            if (ExpressionLayerStyles.Any())
            {
                element.Add(new XElement("ExpressionLayers", ExpressionLayerStyles.Select(i => i.ToXElement("LayerStyle"))));
            }

            if (LabelSelector != null)
            {
                element.Add(LabelSelector.ToXElement("LabelSelector"));
            }

            element.Add(new XElement("Opacity", Opacity));
            element.Add(new XElement("ApplyOpacityMask", ApplyOpacityMask));

            if (!OpacityMask.IsEmpty)
            {
                // The invariant culture keeps the number format independent of the machine's
                // current culture.
                element.Add(new XElement("OpacityMask", OpacityMask.ToString(CultureInfo.InvariantCulture)));
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A missing element leaves every setting unchanged.
            if (element == null)
            {
                return;
            }

            DefaultStyle.FromXElement(element.Element("DefaultStyle"));

            var expressionLayerElements = element.Element("ExpressionLayers");

            if (expressionLayerElements != null)
            {
                // Parsed styles are appended to the current list rather than replacing it, and a
                // style that throws while being read is dropped without notice so the rest still
                // load.
                foreach (var layerElement in expressionLayerElements.Elements("LayerStyle"))
                {
                    try
                    {
                        var style = new ExpressionLayerStyle();
                        style.FromXElement(layerElement);
                        ExpressionLayerStyles.Add(style);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            LabelSelector.FromXElement(element.Element("LabelSelector"));
            // Missing values fall back to full opacity and no mask; a missing OpacityMask element
            // keeps the current mask.
            Opacity = (double?)element.Element("Opacity") ?? 1.0;
            ApplyOpacityMask = (bool?)element.Element("ApplyOpacityMask") ?? false;

            var opacityMask = element.Element("OpacityMask");

            if (opacityMask != null)
            {
                OpacityMask = Rect.Parse((string)opacityMask);
            }
        }

        public IGisLayerData LayerData { get; private set; }

        public double Opacity { get; set; }

        public bool ApplyOpacityMask { get; set; }

        public Rect OpacityMask { get; set; }

        public LabelSelector LabelSelector { get; set; }

        public SimpleLayerStyle DefaultStyle { get; set; }

        public List<ExpressionLayerStyle> ExpressionLayerStyles { get; set; }

        private LayerStyle DoSearch(IFeature feature)
        {
            // Expression styles are tried in list order and the first accepting filter wins, so
            // the order set by UpdateOrderToMatchSequences decides overlapping filters.
            var style = ExpressionLayerStyles.FirstOrDefault(s => s.FilterDelegate(feature)) as LayerStyle;

            if (style == null)
            {
                style = DefaultStyle;
            }

            return style;
        }

        public LayerStyle GetLayerStyle(IFeature feature = null)
        {
            if (feature != null)
            {
                return DoSearch(feature);
            }

            // Default theme style
            return DefaultStyle;
        }

        public string GetFeatureText(IFeature feature)
        {
            // Returns null, not empty text, when there is no selector or it is disabled.
            if (LabelSelector == null || !LabelSelector.IsEnabled)
            {
                return null;
            }

            return LabelSelector.GetFeatureText(feature);
        }

        private static object[] ExtractArgs(IFeature feature, string[] columns)
        {
            return columns
                .Select(column => feature.Attributes[column])
                .ToArray();
        }

        private bool ShowLabel(double scale)
        {
            // Bounds are exclusive: with MinVisible 0 and MaxVisible 1000, scale 500 shows labels
            // but scale 1000 does not; one expression style in range is enough.
            return LabelSelector != null &&
                (
                (DefaultStyle.LabelStyle.MinVisible < scale && scale < DefaultStyle.LabelStyle.MaxVisible) ||
                ExpressionLayerStyles.Any(i => i.LabelStyle.MinVisible < scale && scale < i.LabelStyle.MaxVisible));
        }

        private bool SelectOnFeature(double scale)
        {
            return ExpressionLayerStyles.Any(i => i.LabelStyle.MinVisible < scale && scale < i.LabelStyle.MaxVisible);
        }

        /// <summary>
        /// Should we apply a filter to these features?
        /// Does not apply to images because mapping to coordinates is not easily
        /// possible at this time
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public bool DoFeatureQuery(double scale)
        {
            // True when any expression style's label range holds the scale, or when a label
            // selector exists and the default style's range holds it.
            return ShowLabel(scale) || SelectOnFeature(scale);
        }

        public void AddExpressionLayerStyle(ExpressionLayerStyle style)
        {
            ExpressionLayerStyles.Add(style);
        }

        public void AddExpressionLayerStyles(IEnumerable<ExpressionLayerStyle> styles)
        {
            styles.ForEach(AddExpressionLayerStyle);
        }

        public void RemoveExpressionLayerStyle(ExpressionLayerStyle style)
        {
            ExpressionLayerStyles.Remove(style);
        }

        public void RemoveExpressionLayerStyles(IEnumerable<ExpressionLayerStyle> styles)
        {
            styles.ForEach(RemoveExpressionLayerStyle);
        }

        public void UpdateOrderToMatchSequences()
        {
            // OrderBy is stable, so styles with equal sequence numbers keep their current relative
            // order; the list is refilled in place so existing references to it stay valid.
            var sortedLayers = ExpressionLayerStyles.OrderBy(s => s.SequenceNumber).ToList();
            ExpressionLayerStyles.Clear();
            ExpressionLayerStyles.AddRange(sortedLayers);
        }

        public bool Equals(Theme other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Opacity is compared exactly as a double, so tiny rounding differences make two
            // themes unequal.
            if (Opacity != other.Opacity ||
                ApplyOpacityMask != other.ApplyOpacityMask ||
                !OpacityMask.Equals(other.OpacityMask))
            {
                return false;
            }

            // Two null selectors count as equal; a null selector here against a non-null one makes
            // the themes differ, otherwise LabelSelector.Equals decides.
            if ((LabelSelector != null || other.LabelSelector != null) && (LabelSelector == null || !LabelSelector.Equals(other.LabelSelector)))
            {
                return false;
            }

            // Expression styles must match pairwise and in the same order.
            return DefaultStyle.Equals(other.DefaultStyle) &&
                ExpressionLayerStyles.SequenceEqual(other.ExpressionLayerStyles);
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            // With no subscribers the call does nothing.
            if (ConfigChanged != null)
            {
                ConfigChanged(this, EventArgs.Empty);
            }
        }
    }
}
