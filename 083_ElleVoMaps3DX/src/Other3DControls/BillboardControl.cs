/*
 * Wraps one Element3D so it is drawn top-most and placed by a camera-relative transform: the
 * element's local coordinates map to real-world ones through ToRealWorldTransform, and
 * AdjustTransformToCameraLocalCoordinates chains that with the map's real-world-to-camera
 * transform. Replacing the element or its transform recomputes the real-world bounding box and the
 * combined transform.
 */
using ElleVo.Maps3DX.Core;
using HelixToolkit.Wpf.SharpDX;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Other3DControls
{
    public class BillboardControl : TopMostGroup3D, IFloatingOriginScaleControl
    {
        public BillboardControl(MapControl3DX map, Element3D element, Transform3D toRealWorldTransform)
        {
            this.Map = map;
            this.EnableTopMost = true;
            this.UpdateElement(element, toRealWorldTransform);
        }

        public MapControl3DX Map { get; }
        public BoundingBox BoundingBox { get; private set; }
        public Transform3D ToRealWorldTransform { get; private set; }

        public void AdjustTransformToCameraLocalCoordinates()
        {
            // WPF matrices use row vectors, so the left factor applies first and points go local →
            // real world → camera.
            Transform = new MatrixTransform3D(this.ToRealWorldTransform.Value * this.Map.RealWorldToCameraTransform.Value);
        }

        public void UpdateElement(Element3D element, Transform3D toRealWorldTransform)
        {
            this.Children.Clear();
            this.Children.Add(element);
            this.UpdateToRealWorldTransform(toRealWorldTransform);
        }

        public void UpdateToRealWorldTransform(Transform3D toRealWorldTransform)
        {
            this.ToRealWorldTransform = toRealWorldTransform;
            // Bounds are read from the first child, so this must run after the element is added to
            // the cleared children.
            this.BoundingBox = this.ToRealWorldTransform.TransformBounds(this.Children.First().Bounds.ToRect3D()).ToBoundingBox();
            this.AdjustTransformToCameraLocalCoordinates();
        }

        Transform3D IFloatingOriginScaleControl.Transform
        {
            get { return this.Transform; }
            set { this.Transform = value; }
        }
    }
}
