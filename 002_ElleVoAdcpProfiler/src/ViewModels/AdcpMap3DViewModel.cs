/*
 * Draws one ADCP profile as horizontal arrows on a 3D map layer, one arrow for each bin with a
 * valid median azimuth, horizontal speed and elevation. Status and config events from the profile,
 * and forced level-of-detail updates, are marshalled to the dispatcher captured at construction.
 * They then rebuild the arrows through Update, which reuses existing geometry models before
 * creating new ones. Cleanup detaches the two event handlers the constructor attaches.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Core;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace ElleVo.AdcpProfiler.ViewModels
{
    public class AdcpMap3DViewModel : LodControlBase
    {
        public AdcpMap3DViewModel(LayerControl layer, IAdcpProfile adcp) : base(adcp.Name, layer.Map3D)
        {
            // This is captured so that events raised on other threads run Update on the thread
            // that ran this constructor.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.layer = layer;
            Adcp = adcp;

            material = new DiffuseMaterial(Brushes.Aquamarine);

            model3DGroup = new Model3DGroup();
            // The group is kept in a field so Update can detach it by clearing Content and later
            // reattach the same instance with its children.
            Content = model3DGroup;

            adcp.StatusUpdated += OnAdcpStatusUpdated;
            adcp.ConfigChanged += OnAdcpConfigChanged;
            // Draws the current status at once instead of waiting for the first event.
            Update(adcp.GetStatus());
        }

        private readonly Dispatcher dispatcher;

        public IAdcpProfile Adcp { get; }

        private void OnAdcpStatusUpdated(object sender, EventArgs<ProfileStatus> e)
        {
            dispatcher.InvokeWithoutBlocking(() => Update(e.Value));
        }

        protected void OnAdcpConfigChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(() => Update(Adcp.GetStatus()));
        }

        protected override void ForceUpdateLevelOfDetail()
        {
            dispatcher.InvokeWithoutBlocking(() => Update(Adcp.GetStatus()));
        }

        /// <summary>
        /// Arrows do not depend on camera position or frustum, so camera moves recompute nothing.
        /// </summary>
        public override void UpdateLevelOfDetail(Point3D newCameraPosition, Frustum newFrustum)
        {
        }

        public void Update(ProfileStatus status)
        {
            // An exception inside leaves Content and the arrows as they were at the point of
            // failure.
            try
            {
                // A missing, unlocated or hidden status clears Content but keeps the group's
                // children, so the next valid update reuses them.
                if ((status == null) || !status.Location.IsValid || IsVisible == false)
                {
                    Content = null;
                    return;
                }

                Content = model3DGroup;

                // This factor scales both size arguments given to ArrowBuilder.Build. It is 1 for
                // metric and 3.2808 (feet per metre) otherwise, so 0.25 becomes about 0.82 in
                // feet.
                var f = Geodesy.Instance.Working.IsMetric ? 1 : 3.2808;
                var pProjected = status.Location.ToProjected2D();

                // All existing arrows start in the pool. Each drawn bin pops one, and whatever is
                // left afterwards is removed, so the group ends with as many arrows as bins drawn.
                Stack<GeometryModel3D> pool = new Stack<GeometryModel3D>(model3DGroup.Children.OfType<GeometryModel3D>());

                foreach (var bin in status.Bins)
                {
                    // Reuse the pooled models for efficiency
                    var angle = bin.GetMedianAzimuth();
                    var speed = bin.GetHorizontalMedianSpeed();

                    if (angle.IsValid && speed.IsValid)
                    {
                        if (bin.Elevation.IsValid)
                        {
                            // Start and end share the bin's elevation, so each arrow is horizontal
                            // and the arrows stack by bin.
                            var pntS = new Point3D(pProjected.Easting.Projected2DValue, pProjected.Northing.Projected2DValue, bin.Elevation.ElevationValue);

                            // Arrow length is the speed's m/s value times 20, taken as metres. For
                            // example, 0.5 m/s gives a 10 m arrow along the median azimuth.
                            var pProjected2 = pProjected.MoveBy(angle, Length.FromMetres(speed.MetresPerSecond)*20);
                            var pntE = new Point3D(pProjected2.Easting.Projected2DValue, pProjected2.Northing.Projected2DValue, bin.Elevation.ElevationValue);

                            GeometryModel3D ptSub;
                            if (pool.Count > 0)
                            {
                                ptSub = pool.Pop();
                            }
                            else
                            {
                                ptSub = new GeometryModel3D { Material = material };
                                model3DGroup.Children.Add(ptSub);
                            }

                            // Projected points are converted to map-local coordinates before the
                            // mesh is built.
                            var meshHeading = ArrowBuilder.Build(layer.Map3D.ToMap3DLocal(pntS), layer.Map3D.ToMap3DLocal(pntE), 0.25*f, 2*f, 18);
                            ptSub.Geometry = meshHeading;
                        }
                    }
                }

                while (pool.Count>0)
                { 
                    // Remove any excess children
                    GeometryModel3D ptSub = pool.Pop();
                    model3DGroup.Children.Remove(ptSub);
                }
            }
            catch
            {
            }
        }

        private readonly LayerControl layer;

        private readonly Model3DGroup model3DGroup;
        private DiffuseMaterial material;

        public void Cleanup()
        {
            // These must mirror the two subscriptions made in the constructor.
            Adcp.StatusUpdated -= OnAdcpStatusUpdated;
            Adcp.ConfigChanged -= OnAdcpConfigChanged;
        }
    }
}
