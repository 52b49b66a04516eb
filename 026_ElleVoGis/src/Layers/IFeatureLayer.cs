/*
 * Defines the contract for a uniquely named feature layer with a category, which returns the
 * features that intersect a given line string.
 */
using ElleVo.Common.Interfaces;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using System.Collections.Generic;

namespace ElleVo.Gis.Layers
{
    public interface IFeatureLayer : IUniqueName
    {
        string Category { get; }
        IEnumerable<IFeature> FindIntersectingFeatures(LineString lineString);
    }
}
