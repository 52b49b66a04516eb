namespace ElleVo.Maps3D.Lib3D.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Media.Media3D;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics.Extensions;
    using ElleVo.Maps3D.Lib3D.Core;
    using ElleVo.Maps3D.Models;

    /// <summary>
    /// Base of every item of the 3D map: a visual that re-builds its geometry for the camera
    /// position and frustum it is given, with a place in the map's layer tree.
    /// </summary>
    public abstract partial class LodControlBase : ModelVisual3D
    {
        /// <summary>
        /// Child visuals taken out while the control is hidden, given back when it is shown.
        /// </summary>
        private readonly List<Visual3D> hiddenChildren = new List<Visual3D>();

        private bool isVisible = true;

        protected LodControlBase(string name, Map3D map3D)
        {
            Id = Guid.NewGuid();
            DisplayName = name;
            Map3D = map3D;
            DisplayChildren = new ObservableCollection<LodControlBase>();
        }

        public Guid Id { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The object this item shows (a structure, a guidance line, ...); the selection tool and
        /// context menus look at what it supports.
        /// </summary>
        public object Object { get; set; }

        public Map3D Map3D { get; private set; }

        /// <summary>
        /// The layer (or model) this item is listed under; null for a root layer.
        /// </summary>
        public LodControlBase Parent { get; set; }

        /// <summary>
        /// The items listed under this one in the layer tree.
        /// </summary>
        public ObservableCollection<LodControlBase> DisplayChildren { get; private set; }

        /// <summary>
        /// Whether the camera can be set to follow this item.
        /// </summary>
        public bool IsFollowable { get; set; }

        public Projected2D Projected2D { get; set; }

        public Length Elevation { get; set; }

        public Angle Heading { get; set; }

        /// <summary>
        /// The point the camera aims at when this item is selected; null until the owner sets it.
        /// </summary>
        public Point3D? LookAt { get; set; }

        /// <summary>
        /// The item's position in scene units (working projected unit, elevation in the elevation
        /// unit); NaN coordinates while no position is set.
        /// </summary>
        public Point3D ProjectedPoint3D => Projected2D == null
            ? new Point3D(double.NaN, double.NaN, double.NaN)
            : Projected2D.ToPoint3D(Elevation.IsValid ? Elevation : Length.Zero);

        /// <summary>
        /// The unit of the scene coordinates, which are projected working coordinates.
        /// </summary>
        public LengthUnit UoM => Length.Projected2DUnitOfMeasureCode;

        /// <summary>
        /// Hiding lets the control drop its geometry on the next level-of-detail pass; the change
        /// is passed on to OnVisibleChangedInternal and a forced level-of-detail update.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible == value)
                {
                    return;
                }

                isVisible = value;
                OnVisibleChangedInternal();
                ForceUpdateLevelOfDetail();
            }
        }

        /// <summary>
        /// Set local camera position and frustum and update the levels of detail. A null frustum
        /// asks for a refresh with the last camera and frustum.
        /// </summary>
        public abstract void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal);

        /// <summary>
        /// Rebuilds the geometry with the last camera position and frustum.
        /// </summary>
        protected abstract void ForceUpdateLevelOfDetail();

        /// <summary>
        /// Called when IsVisible changed, before the forced level-of-detail update.
        /// </summary>
        protected virtual void OnVisibleChangedInternal()
        {
        }

        /// <summary>
        /// Adds a visual (a label, an arrow) that moves with this item.
        /// </summary>
        public void AddVisualChild(Visual3D child)
        {
            Children.Add(child);
        }

        /// <summary>
        /// Takes the child visuals (labels and the like) out of the scene and keeps them.
        /// </summary>
        protected void HideVisualChildren()
        {
            foreach (var child in Children)
            {
                hiddenChildren.Add(child);
            }

            Children.Clear();
        }

        /// <summary>
        /// Gives back the child visuals taken out by HideVisualChildren.
        /// </summary>
        protected void ShowVisualChildren()
        {
            foreach (var child in hiddenChildren)
            {
                Children.Add(child);
            }

            hiddenChildren.Clear();
        }
    }
}
