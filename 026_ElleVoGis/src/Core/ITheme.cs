/*
 * Defines the contract for per-feature styling: opacity with an optional mask rectangle, a style
 * lookup whose feature argument defaults to null, label text, and whether to query features at a
 * scale.
 */
using ElleVo.Gis.Symbology;
using NetTopologySuite.Features;
using System.Windows;

namespace ElleVo.Gis.Core
{
    interface ITheme
    {
        double Opacity { get; }
        bool ApplyOpacityMask { get; }
        Rect OpacityMask { get; }
        LayerStyle GetLayerStyle(IFeature feature = null);
        bool DoFeatureQuery(double scale);
        string GetFeatureText(IFeature feature);
    }
}
