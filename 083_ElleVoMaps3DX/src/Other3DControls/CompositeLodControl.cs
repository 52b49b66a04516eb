/*
 * Groups several floating-origin controls into one model that acts as a single level-of-detail
 * control. The combined bounding box is the union of the children's boxes and is rebuilt whenever
 * a child that raises PositionOrShapeChanged reports a change, after which the composite raises
 * its own event. Material overrides, level-of-detail updates, background processing, camera
 * transform updates and selection indicators are passed on to the children that implement the
 * matching interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Maps3DX.Core;
using HelixToolkit.Wpf.SharpDX;

namespace ElleVo.Maps3DX.Other3DControls
{
    public class CompositeLodControl : GroupModel3D, ILodControl3DX
    {
        private Color? materialColorOverride;
        private double? materialOpacityOverride;

        /// <summary>
        /// Elements that are not Element3D are skipped, so they take no part in bounds or in
        /// anything passed on to children.
        /// </summary>
        public CompositeLodControl(params IFloatingOriginScaleControl[] elements)
        {
            foreach (var element in elements)
            {
                if (element is Element3D el3DCore)
                {
                    this.Children.Add(el3DCore);
                }
            }

            // Read once here: true if any child at construction time needs background processing.
            this.RequiresBackgroundDataProcessing = this.Children.OfType<ILodControl3DX>().Any(el => el.RequiresBackgroundDataProcessing);
            this.UpdateBoundingBox();

            foreach (var element in this.Children.OfType<ILodControl3DX>())
            {
                // Each handler rebuilds the union first, so listeners of the composite's event
                // already see the new box.
                element.PositionOrShapeChanged += (sender, args) =>
                {
                    this.UpdateBoundingBox();
                    this.PositionOrShapeChanged?.Invoke(this, EventArgs.Empty);
                };
            }
        }

        public BoundingBox BoundingBox { get; private set; }
        public event EventHandler PositionOrShapeChanged;
        public bool RequiresBackgroundDataProcessing { get; }

        public Color? MaterialColorOverride
        {
            get
            {
                return materialColorOverride;
            }
            set
            {
                // Setting the same value returns early and leaves the children untouched.
                if (materialColorOverride == value)
                {
                    return;
                }

                materialColorOverride = value;

                foreach (var el in this.Children.OfType<ILodControl3DX>())
                {
                    el.MaterialColorOverride = materialColorOverride;
                }
            }
        }

        public double? MaterialOpacityOverride
        {
            get
            {
                return materialOpacityOverride;
            }
            set
            {
                if (materialOpacityOverride == value)
                {
                    return;
                }

                materialOpacityOverride = value;

                foreach (var el in this.Children.OfType<ILodControl3DX>())
                {
                    el.MaterialOpacityOverride = materialOpacityOverride;
                }
            }
        }

        private void UpdateBoundingBox()
        {
            // Needs at least one child implementing IFloatingOriginScaleControl, because Min and
            // Max throw on an empty sequence.
            var children = this.Children.OfType<IFloatingOriginScaleControl>().ToArray();

            // Arguments run min/max X, then Y, then Z; e.g. children spanning X 0–10 and 5–20 give
            // a union of X 0–20.
            this.BoundingBox = new BoundingBox(
                children.Min(el => el.BoundingBox.MinX),
                children.Max(el => el.BoundingBox.MaxX),
                children.Min(el => el.BoundingBox.MinY),
                children.Max(el => el.BoundingBox.MaxY),
                children.Min(el => el.BoundingBox.MinZ),
                children.Max(el => el.BoundingBox.MaxZ));
        }

        public void UpdateLevelOfDetail(Point3D cameraPositionRealWorld, Frustum frustumRealWorld)
        {
            foreach (var el in this.Children.OfType<ILodControl3DX>())
            {
                el.UpdateLevelOfDetail(cameraPositionRealWorld, frustumRealWorld);
            }
        }

        public void UpdateLevelOfDetailProcessDataInBackground(Point3D cameraPositionRealWorld, Frustum frustumRealWorld)
        {
            foreach (var el in this.Children.OfType<ILodControl3DX>())
            {
                // Only children flagged for background work are called here; the others get just
                // UpdateLevelOfDetail.
                if (el.RequiresBackgroundDataProcessing)
                {
                    el.UpdateLevelOfDetailProcessDataInBackground(cameraPositionRealWorld, frustumRealWorld);
                }
            }
        }

        public void AdjustTransformToCameraLocalCoordinates()
        {
            foreach (var el in this.Children.OfType<IFloatingOriginScaleControl>())
            {
                el.AdjustTransformToCameraLocalCoordinates();
            }
        }

        public IFloatingOriginScaleControl GenerateSelectionIndicator()
        {
            var selectionIndicators = new List<IFloatingOriginScaleControl>();
            foreach (var el in this.Children.OfType<ILodControl3DX>())
            {
                var selectionIndicator = el.GenerateSelectionIndicator();

                if (selectionIndicator != null)
                {
                    selectionIndicators.Add(selectionIndicator);
                }
            }

            // Null when no child yields an indicator, which also keeps a composite from being
            // built with no children.
            if (selectionIndicators.Count == 0)
            {
                return null;
            }

            // The indicators are wrapped in a new composite so they share one union box and one
            // transform update call.
            return new CompositeLodControl(selectionIndicators.ToArray());
        }

        Transform3D IFloatingOriginScaleControl.Transform
        {
            get { return Transform; }
            set { Transform = value; }
        }
    }
}
