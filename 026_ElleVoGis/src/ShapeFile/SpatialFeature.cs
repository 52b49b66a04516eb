/*
 * Wraps a feature with a fixed envelope so features can be bulk-loaded into an RBush spatial
 * index. BuildTree returns an empty tree for null input and skips features whose bounding box
 * height is NaN.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Gis.Layers;
using NetTopologySuite.Features;

namespace ElleVo.Gis.ShapeFile
{
    public class SpatialFeature : ISpatialData
    {
        private readonly Envelope _envelope;

        public static RBush<SpatialFeature> BuildTree(IEnumerable<Feature> items)
        {
            var tree = new RBush<SpatialFeature>();
            if (items == null) return tree;

            tree.BulkLoad(items.Where(i => !double.IsNaN(i.BoundingBox.Height)).Select(i => new SpatialFeature(i)));

            return tree;
        }

        public SpatialFeature(Feature feature)
        {
            Feature =  feature;

            // The envelope is copied from the feature's bounding box once, so later geometry edits
            // are not reflected in the index.
            _envelope = new Envelope(
                                        feature.BoundingBox.MinX,
                                        feature.BoundingBox.MinY,
                                        feature.BoundingBox.MaxX,
                                        feature.BoundingBox.MaxY
                                        );

        }

        public Feature Feature { get;}

        public ref readonly Envelope Envelope => ref _envelope;
    }
}
