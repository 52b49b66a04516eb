using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.DTM;
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace ElleVo.StraightLineConnection.ViewModels
{
    /// <summary>
    ///     StraightLineMap3DViewModel defines one line layer representing a connection.
    /// </summary>
    internal class StraightLineMap3DViewModel : IDisposable
    {
        /// <summary>
        ///     The minimum update interval.  Making a full path update more than once a second is wasting CPU.
        /// </summary>
        protected static TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// May be null; UpdateLine then does nothing and Dispose removes no entity.
        /// </summary>
        private readonly LayerControl layer;
        private readonly StraightLine straightLine;
        private readonly Dispatcher dispatcher;
        private Color color;
        private TubeControl lineModel;

        /// <summary>
        ///     Constructs a straight line 3D view model.
        /// </summary>
        public StraightLineMap3DViewModel(LayerControl layer, StraightLine straightLine)
        {
            if (straightLine == null)
                throw new ArgumentNullException(nameof(straightLine));

            this.layer = layer;
            this.straightLine = straightLine;
            // Captured on the constructing thread; all model updates are marshalled back to it
            // because StateChanged may be raised on another thread.
            dispatcher = Dispatcher.CurrentDispatcher;

            straightLine.StateChanged += OnStraightLineStateChanged;
            straightLine.ConfigChanged += OnStraightLineConfigChanged;
            // Deferred so the model is created after construction finishes, without blocking the
            // caller.
            dispatcher.InvokeWithoutBlocking(UpdateLine);
        }

        /// <summary>
        ///     The unique id of the connection relationship.
        /// </summary>
        public Guid Id => straightLine.Id;

        /// <summary>
        ///     Called when the configuration of the line changes.
        /// </summary>
        private void OnStraightLineConfigChanged(object sender, EventArgs e)
        {
            // The line may have changed color or diameter.
            dispatcher.InvokeWithoutBlocking(ClearModel);
            // Clearing first forces UpdateLine to rebuild the tube with the new colour and
            // diameter instead of just moving the old one.
            OnStraightLineStateChanged(straightLine, EventArgs.Empty);
        }

        /// <summary>
        ///     Schedule the model for removal from the layers visible and
        ///     searchable models.
        /// </summary>
        protected void ClearModel()
        {
            if (lineModel != null)
            {
                // Removed by id, so the tube id must stay equal to the straight line id set at
                // creation.
                layer.Map3D.Remove(lineModel.Id);
                lineModel = null;
            }
        }

        /// <summary>
        ///     Called when the line state has changed
        /// </summary>
        private void OnStraightLineStateChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(UpdateLine);
        }

        /// <summary>
        ///     Update the line mode and add/delete it from the layer as needed.
        /// </summary>
        private void UpdateLine()
        {
            if (layer == null)
                return;

            // A null model also covers an invisible line, so each update re-checks visibility and
            // creates the tube once it becomes visible.
            if (lineModel == null)  // 3D model hasn't been created
            {
                CreateLineModel();
            }
            else    //line already exist.
            {
                // Unlike creation, positions are not checked with IsValid here, so an invalid
                // position moves the existing tube to invalid coordinates.
                Point3DCollection lineData = new Point3DCollection(2);
                var start = new Point3D(straightLine.StartPosition.Projected2D.Easting.Projected2DValue,
                                        straightLine.StartPosition.Projected2D.Northing.Projected2DValue,
                                        straightLine.StartElevation.ElevationValue);
                var end = new Point3D(straightLine.EndPosition.Projected2D.Easting.Projected2DValue,
                                        straightLine.EndPosition.Projected2D.Northing.Projected2DValue,
                                        straightLine.EndElevation.ElevationValue);
                lineData.Add(start);
                lineData.Add(end);
                ModelHelper.MoveTube(lineModel, lineData);
                //Update position
                lineModel.Projected2D = straightLine.StartPosition.Projected2D;
                lineModel.Elevation = straightLine.StartElevation;
                // LookAt is taken in the same projected coordinates as the tube points, easting,
                // northing and elevation.
                lineModel.LookAt = end;
            }
        }

        /// <summary>
        ///     Creates a visible 3D line between the start and end positions.
        /// </summary>
        private void CreateLineModel()
        {
            // Only create the model if it is visible.
            if (!straightLine.Config.Graphics3DConfig.IsVisible)
                return;

            // Capacity two: a straight line is always exactly one segment from start to end.
            Point3DCollection lineData = new Point3DCollection(2);
            var start = new Point3D(straightLine.StartPosition.Projected2D.Easting.Projected2DValue,
                                    straightLine.StartPosition.Projected2D.Northing.Projected2DValue,
                                    straightLine.StartElevation.ElevationValue);
            var end = new Point3D(straightLine.EndPosition.Projected2D.Easting.Projected2DValue,
                                    straightLine.EndPosition.Projected2D.Northing.Projected2DValue,
                                    straightLine.EndElevation.ElevationValue);

            // An invalid end leaves lineModel null, so a later state change retries creation.
            if (start.IsValid() && end.IsValid())
            {
                lineData.Add(start);
                lineData.Add(end);

                // The colour is read once here; a later colour change reaches the tube only
                // through ClearModel and a rebuild.
                color = straightLine.Config.Graphics3DConfig.LineColor;
                lineModel = ModelHelper.CreateTube(layer, straightLine.Name, lineData, straightLine.Config.Graphics3DConfig.Diameter,
                    new DiffuseMaterial(new SolidColorBrush(color)));

                // A straight line always starts at start and ends at end.
                lineModel.Projected2D = straightLine.StartPosition.Projected2D;
                lineModel.LookAt = end;

                // The id must match the line so ClearModel can find and remove this tube from the
                // map.
                lineModel.Id = straightLine.Id;
                lineModel.Object = straightLine;
                lineModel.Description = "Straight Line";
                layer.AddEntity(lineModel, true);
            }
        }

        /// <summary>
        ///     This view model should be disposed of when no longer needed.
        /// </summary>
        public void Dispose()
        {
            straightLine.StateChanged -= OnStraightLineStateChanged;
            straightLine.ConfigChanged -= OnStraightLineConfigChanged;
            // The event handlers are removed first so no queued update recreates the model after
            // disposal.
            layer?.RemoveEntity(lineModel);
        }
    }
}
