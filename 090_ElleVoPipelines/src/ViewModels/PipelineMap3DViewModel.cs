/*
 * Draws a pipeline's route profile as a 3D tube with a name billboard in a map layer, and redraws
 * it whenever the pipeline, its 3D graphics settings or its profile change. Each Draw builds the
 * point list on a worker task, then creates or updates the tube synchronously on the dispatcher
 * captured at construction. A version counter lets only the latest Draw touch the tube. A hidden
 * pipeline, or one with no profile, has its tube removed instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using ElleVo.NavViewCore.Routes;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineMap3DViewModel : IDisposable
    {
        #region Declarations

        protected static TimeSpan MaxAge = TimeSpan.FromSeconds(300);
        protected static TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000);
        protected static double MinNodeSeparation = 0.002;

        private Dispatcher dispatcher;

        private LayerControl layer;
        protected TubeControl tubeControl;

        private Pipeline pipeline;

        /// <summary>
        /// Incremented on every Draw call; a queued update applies only if its version is still the
        /// latest.
        /// </summary>
        private int drawVersion;

        #endregion

        #region Constructors

        public PipelineMap3DViewModel(LayerControl layer, Pipeline pipeline)
        {
            Id = pipeline.Id;
            Pipeline = pipeline;
            this.layer = layer;

            // Captured before Draw because the background task hands its tube update to this
            // dispatcher, which belongs to the constructing thread.
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            Draw(pipeline);
        }

        #endregion

        #region Properties

        public Guid Id { get; set; }

        public Pipeline Pipeline
        {
            get
            {
                return pipeline;
            }

            set
            {
                // Handlers move from the old pipeline to the new one; assigning null, as Dispose
                // does, only detaches them.
                if (pipeline != value)
                {
                    if (pipeline != null)
                    {
                        pipeline.Changed -= OnPipelineChanged;
                        pipeline.Graphics3D.Changed -= OnPipelineGraphics3DChanged;
                        pipeline.ProfileChanged -= OnPipelineProfileChanged;

                    }

                    pipeline = value;

                    if (pipeline != null)
                    {
                        pipeline.Changed += OnPipelineChanged;
                        pipeline.Graphics3D.Changed += OnPipelineGraphics3DChanged;
                        pipeline.ProfileChanged += OnPipelineProfileChanged;
                    }
                }
            }
        }

        #endregion

        #region Methods

        protected void Draw(Pipeline pipeline)
        {
            // Taken before the visibility check, so hiding the pipeline also invalidates any draw
            // still in flight, and that draw cannot re-add the tube after RemoveModel. For
            // example, if a draw as version 3 is followed by version 4, the version-3 callback
            // reads 4 and returns.
            var version = System.Threading.Interlocked.Increment(ref drawVersion);
            if (pipeline != null && pipeline.Graphics3D.IsVisible && pipeline.RouteProfile != null)
            {
                Task.Run(() =>
                {
                    try
                    {
                        var profile = pipeline.RouteProfile;

                        if (profile == null) return;

                        var points = new List<Point3D>();
                        foreach (var p in RouteProfile.GetProfile(profile.ProfileSegments))
                        {
                            // Keeps only points with both a valid projected position and a valid
                            // elevation, using easting and northing as X and Y and elevation as Z.
                            if (p.Projected2D.IsValid)
                            {
                                if (p.Elevation.IsValid)
                                {
                                    points.Add(new Point3D(p.Projected2D.Easting.Projected2DValue, p.Projected2D.Northing.Projected2DValue, p.Elevation.ElevationValue));
                                }
                            }
                        }

                        // A tube needs at least two points; with fewer, any existing tube is left
                        // unchanged.
                        if (points.Count < 2) return;

                        dispatcher.Invoke(() =>
                        {
                            if (version != System.Threading.Volatile.Read(ref drawVersion)) return;

                            var first = points.First();
                            // The point named last sits at index Count / 2, so with 7 points it is
                            // points[3]; delta, the vector from the first point to it, orients the
                            // billboard label.
                            var middle = points.Count / 2;
                            var last = points.ElementAt(middle);
                            var delta = last - first;

                            // The first successful draw creates the tube, tags it with the
                            // pipeline's Id and object, adds it to the map and attaches the
                            // billboard; later draws update path, diameter, name and material in
                            // place.
                            if (tubeControl == null)
                            {
                                tubeControl = ModelHelper.CreateTube(layer, pipeline.Name, new Point3DCollection(points), Pipeline.Graphics3D.Diameter, new DiffuseMaterial(new SolidColorBrush(pipeline.Graphics3D.LineColor)));
                                tubeControl.Id = pipeline.Id;
                                tubeControl.Object = pipeline;

                                layer.Map3D.Add(layer, tubeControl);

                                ModelHelper.CreateBillboard(tubeControl, tubeControl.DisplayName, Brushes.White, new Point3D(0, 0, 2), true, delta, "Arial", 13d);
                            }
                            else
                            {
                                tubeControl.Diameter = Pipeline.Graphics3D.Diameter.Projected2DValue;
                                tubeControl.Path = new Point3DCollection(points);
                                tubeControl.DisplayName = pipeline.Name;

                                tubeControl.UpdateMaterial(new DiffuseMaterial(new SolidColorBrush(pipeline.Graphics3D.LineColor)), null);
                            }
                            // Runs in both branches: anchors the tube at the first point and aims
                            // it at the point named last.
                            tubeControl.Projected2D = new Projected2D(first.X, first.Y);
                            tubeControl.LookAt = last;
                            ModelHelper.UpdateBillboard(tubeControl, pipeline.Name, delta);
                        });
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
            else
            {
                RemoveModel();
            }
        }

        private void RemoveModel()
        {
            if (tubeControl != null)
            {
                layer.Map3D.Remove(tubeControl);

                tubeControl = null;
            }
        }

        #endregion

        #region Events

        private void OnPipelineChanged(object sender, EventArgs e)
        {
            Draw(Pipeline);
        }

        private void OnPipelineProfileChanged(object sender, RouteProfile e)
        {
            Draw(Pipeline);
        }

        private void OnPipelineGraphics3DChanged(object sender, EventArgs e)
        {
            Draw(Pipeline);
        }

        #endregion

        public void Dispose()
        {
            Pipeline = null;

            if (tubeControl != null)
            {
                layer.Map3D.Remove(tubeControl.Id);
            }

            layer = null;
        }
    }
}
