/*
 * Places one element at a real-world transform fixed at construction. Its bounding box is computed
 * once from the element's bounds, and only the camera-relative transform is refreshed later
 * through AdjustTransformToCameraLocalCoordinates.
 */
using ElleVo.Maps3DX.Core;
using HelixToolkit.Wpf.SharpDX;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Other3DControls
{
    public class SimpleFloatingOriginScaleControl : GroupModel3D, IFloatingOriginScaleControl
    {
        public SimpleFloatingOriginScaleControl(MapControl3DX map, Element3D element, Transform3D toRealWorldTransform)
        {
            Map = map;
            ToRealWorldTransform = toRealWorldTransform;

            Children.Add(element);

            // Computed once, so later changes to the element's geometry are not reflected in the
            // box.
            BoundingBox = ToRealWorldTransform.TransformBounds(element.Bounds.ToRect3D()).ToBoundingBox();
            AdjustTransformToCameraLocalCoordinates();
        }

        public MapControl3DX Map { get; }
        public BoundingBox BoundingBox { get; }
        public Transform3D ToRealWorldTransform { get; }

        public void AdjustTransformToCameraLocalCoordinates()
        {
            Transform = new MatrixTransform3D(this.ToRealWorldTransform.Value * this.Map.RealWorldToCameraTransform.Value);
        }

        Transform3D IFloatingOriginScaleControl.Transform
        {
            get { return Transform; }
            set { Transform = value; }
        }
    }
}
