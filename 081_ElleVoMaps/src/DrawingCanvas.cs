using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace ElleVo.Maps
{
    /// <summary>
    /// Canvas that hosts lightweight visuals (map entities are DrawingVisuals) as its own visual
    /// children, next to any UI elements in Children, and hit-tests them itself.
    /// </summary>
    /// <remarks>
    /// Hit tests go to each visual directly rather than through the canvas, so a layer that does
    /// not take mouse input itself (IsHitTestVisible false) can still be picked from.
    /// </remarks>
    public class DrawingCanvas : Canvas
    {
        private readonly List<Visual> visuals = new List<Visual>();

        /// <summary>
        /// The hosted visuals in the order they were added; later ones draw on top.
        /// </summary>
        public IEnumerable<Visual> Visuals => visuals;

        protected override int VisualChildrenCount => base.VisualChildrenCount + visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            var baseCount = base.VisualChildrenCount;
            return index < baseCount ? base.GetVisualChild(index) : visuals[index - baseCount];
        }

        public void AddVisual(Visual visual)
        {
            // A visual can only have one parent, so adding the same one twice is ignored.
            if (visual == null || visuals.Contains(visual))
                return;

            visuals.Add(visual);
            AddVisualChild(visual);
            AddLogicalChild(visual);
        }

        public void DeleteVisual(Visual visual)
        {
            if (visual == null || !visuals.Remove(visual))
                return;

            RemoveLogicalChild(visual);
            RemoveVisualChild(visual);
        }

        /// <summary>
        /// Removes every hosted visual; UI elements in Children stay.
        /// </summary>
        public void Clear()
        {
            for (var i = visuals.Count - 1; i >= 0; i--)
                DeleteVisual(visuals[i]);
        }

        /// <summary>
        /// The topmost hosted visual whose drawing contains the point, given in this canvas's
        /// coordinates, or null when none does.
        /// </summary>
        public Visual GetVisual(Point point)
        {
            for (var i = visuals.Count - 1; i >= 0; i--)
            {
                var visual = visuals[i];
                if (!TryGetToVisual(visual, out var toVisual))
                    continue;

                if (VisualTreeHelper.HitTest(visual, toVisual.Transform(point)) != null)
                    return visual;
            }

            return null;
        }

        /// <summary>
        /// All hosted visuals whose drawing touches the region, given in this canvas's
        /// coordinates, topmost first.
        /// </summary>
        public List<Visual> GetVisuals(Geometry region)
        {
            var hits = new List<Visual>();
            if (region == null)
                return hits;

            for (var i = visuals.Count - 1; i >= 0; i--)
            {
                var visual = visuals[i];
                if (!TryGetToVisual(visual, out var toVisual))
                    continue;

                var localRegion = region.Clone();
                localRegion.Transform = new MatrixTransform((region.Transform?.Value ?? Matrix.Identity) * toVisual.Value);

                var hit = false;
                VisualTreeHelper.HitTest(visual, null,
                    result =>
                    {
                        if (result is GeometryHitTestResult geometryResult &&
                            geometryResult.IntersectionDetail != IntersectionDetail.Empty &&
                            geometryResult.IntersectionDetail != IntersectionDetail.NotCalculated)
                        {
                            hit = true;
                            return HitTestResultBehavior.Stop;
                        }
                        return HitTestResultBehavior.Continue;
                    },
                    new GeometryHitTestParameters(localRegion));

                if (hit)
                    hits.Add(visual);
            }

            return hits;
        }

        /// <summary>
        /// The transform from this canvas's coordinates into the visual's own, undoing the
        /// visual's offset and transform.
        /// </summary>
        private bool TryGetToVisual(Visual visual, out Transform toVisual)
        {
            toVisual = null;
            if (!(visual.TransformToAncestor(this) is Transform toCanvas))
                return false;

            var matrix = toCanvas.Value;
            if (!matrix.HasInverse)
                return false;

            matrix.Invert();
            toVisual = new MatrixTransform(matrix);
            return true;
        }
    }
}
