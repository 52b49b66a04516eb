/*
 * Keeps a two-point 3D tube on a map layer in step with a straight line model. The model's events
 * only set a dirty flag, or queue a clear of the layer and then set the flag. A periodic caller's
 * Update then posts UpdateLine to the dispatcher captured at construction. UpdateLine either
 * creates the tube layer or moves its end points and sets its diameter and color. After a config
 * change the layer is cleared first, so the next UpdateLine rebuilds it from scratch and picks up
 * visibility and name.
 */
using System;
using System.Windows.Threading;

using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using System.Diagnostics;
using ElleVo.Maps3DX.MapLayers;
using System.Windows.Media;
using ElleVo.Maps3DX.ViewModels;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using ElleVo.Maps3DX.Data;
using ElleVo.ResourceLibrary.MapLayerMenus;
using ElleVo.StraightLineConnection;

namespace ElleVo.ConnectionService.StraightLineConnection.ViewModels
{
    internal class StraightLine3DxMap3DxItem : IUpdateable3DxMapItem
    {
        private readonly GroupLayer parentGroupLayer;
        private DataLayer straightLineLayer;
        private readonly StraightLine straightLine;
        private readonly Dispatcher dispatcher;
        private Color color;
        /// <summary>
        /// Set by the model's events and cleared by Update once a redraw is queued, so any number
        /// of state changes between two Update calls lead to a single UpdateLine.
        /// </summary>
        private bool isDirty;
        protected static TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000f);
        public StraightLine3DxMap3DxItem(GroupLayer parentGrouplayer, StraightLine straightLine)
        {
            if (straightLine is null)
            {
                throw new ArgumentNullException(nameof(straightLine));
            }

            this.parentGroupLayer = parentGrouplayer;

            this.straightLine = straightLine;
            // All layer creation, update and clearing go through this dispatcher, so they run on
            // the thread that built the item.
            dispatcher = Dispatcher.CurrentDispatcher;

            straightLine.StateChanged += OnStraightLineStateChanged;
            straightLine.ConfigChanged += OnStraightLineConfigChanged;

            // The first draw is queued without waiting; with no layer yet, UpdateLine takes the
            // CreateLineModel path.
            dispatcher.InvokeWithoutBlocking(UpdateLine);
        }

        public Guid Id => straightLine.Id;

        private void OnStraightLineConfigChanged(object sender, EventArgs e)
        {
            // ClearModel is queued first, and the dirty flag set next makes Update queue
            // UpdateLine behind it on the same dispatcher. UpdateLine then finds no layer and
            // recreates it with the new config.
            dispatcher.InvokeWithoutBlocking(ClearModel);
            OnStraightLineStateChanged(straightLine, EventArgs.Empty);
        }

        protected void ClearModel()
        {
            // Nulling the field after disposing it is what sends the next UpdateLine down the
            // create path.
            straightLineLayer?.Dispose();
            straightLineLayer = null;
        }

        private void OnStraightLineStateChanged(object sender, EventArgs e)
        {
            isDirty = true;
        }

        private void UpdateLine()
        {
            // Without a parent group the tube has nowhere to go, so every update only traces and
            // returns.
            if (parentGroupLayer is null)
            {
                Trace.WriteLine("Parent is null");
                return;
            }

            // The layer is missing on the first draw and after a clear. If creation bails out
            // because the line is hidden or a point is invalid, the field stays null and the next
            // dirty update tries again.
            if (straightLineLayer is null)
            {
                CreateLineModel();
                return;
            }

            // Points map easting to X, northing to Y and elevation to Z. The capacity of two holds
            // only the start and end.
            var path = new Point3DCollection(2);
            Point3D start = new Point3D(straightLine.StartPosition.Projected2D.Easting.Projected2DValue,
                straightLine.StartPosition.Projected2D.Northing.Projected2DValue,
                straightLine.StartElevation.ElevationValue );

            Point3D end = new Point3D(straightLine.EndPosition.Projected2D.Easting.Projected2DValue,
                straightLine.EndPosition.Projected2D.Northing.Projected2DValue,
                straightLine.EndElevation.ElevationValue); ;

            path.Add(start);
            path.Add(end);

            MapLayersHelper.UpdateTubeAttributes(straightLineLayer, path, straightLine.Config.Graphics3DConfig.Diameter.Projected2DValue, straightLine.Config.Graphics3DConfig.LineColor);
        }

        private void CreateLineModel()
        {
            // A hidden line gets no layer. Visibility comes from config, and a config change
            // clears and recreates the layer, so turning it on takes effect on the next update.
            if (!straightLine.Config.Graphics3DConfig.IsVisible)
            {
                return;
            }

            var points = new List<Point3D>();

            Point3D start = new Point3D(straightLine.StartPosition.Projected2D.Easting.Projected2DValue,
                straightLine.StartPosition.Projected2D.Northing.Projected2DValue,
                straightLine.StartElevation.ElevationValue);

            Point3D end = new Point3D(straightLine.EndPosition.Projected2D.Easting.Projected2DValue,
                straightLine.EndPosition.Projected2D.Northing.Projected2DValue,
                straightLine.EndElevation.ElevationValue); ;

            // If either end has no valid coordinates, no layer is made and creation is retried on
            // the next dirty update.
            if (!(start.IsValid() && end.IsValid()))
            {
                return;
            }

            points.Add(start);
            points.Add(end);
            // The color field is written only here and is not read elsewhere in this class.
            color = straightLine.Config.Graphics3DConfig.LineColor;
            double diameter = straightLine.Config.Graphics3DConfig.Diameter.Projected2DValue;

            straightLineLayer = MapLayersHelper.AddTubeLayer(parentGroupLayer, straightLine.Id, straightLine.Name, points, diameter, color);
        }

        public void Dispose()
        {
            straightLine.StateChanged -= OnStraightLineStateChanged;
            straightLine.ConfigChanged -= OnStraightLineConfigChanged;

            straightLineLayer?.Dispose();
        }
        /// <summary>
        /// The flag is cleared right after queuing. A change that arrives before the queued
        /// UpdateLine runs is still drawn by it, because it reads the model when it executes.
        /// </summary>
        public void Update()
        {
            if (!isDirty)
            {
                return;
            }

            dispatcher.InvokeWithoutBlocking(UpdateLine);
            isDirty = false;
        }
    }
}
