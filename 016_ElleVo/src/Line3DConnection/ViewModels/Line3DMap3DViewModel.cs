/*
 * Keeps one tube model in a 3D map layer in step with a Line3D. The constructor builds the tube
 * from the current points, or skips it if there are none. Each ConfigChanged event renames the
 * layer and then moves, recolors and resizes the tube. Dispose unsubscribes and removes the tube
 * from the map. The tube exists only while the line has at least one point.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Coordinates;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;

namespace ElleVo.Line3DConnection.ViewModels
{
    class Line3DMap3DViewModel : IDisposable
    {
        public Line3DMap3DViewModel(LayerControl layer, Line3D line3D)
        {
            // A null layer is accepted, and UpdateLine then does nothing.
            if (line3D == null)
                throw new ArgumentNullException("line3D");

            this.layer = layer;
            this.line3D = line3D;

            this.dispatcher = Dispatcher.CurrentDispatcher;

            // This runs before the subscription, so the first tube is built from the points
            // present at construction.
            UpdateLine();

            line3D.ConfigChanged += OnLine3DConfigChanged;
        }

        public Guid Id
        {
            get { return line3D.Id; }
        }

        private void OnLine3DConfigChanged(object sender, EventArgs e)
        {
            try
            {
                // Any exception thrown during this refresh is caught below and discarded, so it
                // does not reach whoever raised the event.
                layer.DisplayName = line3D.Name;

                UpdateLine();

                // The last applied color is kept so that the tube's material is replaced only when
                // the line color actually changes.
                if (color != line3D.Graphics3D.LineColor)
                {
                    color = line3D.Graphics3D.LineColor;
                    ModelHelper.ChangeTubeColor(lineModel, line3D.Graphics3D.LineColor);
                }

                // The tube can be null here when the line has no points.
                if (lineModel != null)
                    lineModel.Diameter = line3D.Graphics3D.Diameter.Projected2DValue;
            }
            catch (Exception)
            {
            }
        }

        private void UpdateLine()
        {
            if (layer == null)
                return;

            // With no points, the tube is removed from the map and dropped, so it is recreated later.
            if (!line3D.Points.Any())
            {
                if (lineModel != null)
                    layer.Map3D.Remove(lineModel);
                lineModel = null;
                return;
            }

            // A new tube already gets the current points, color and diameter, so the move step is
            // skipped.
            if (lineModel == null)
            {
                CreatelineModel();
                return;
            }

            var pointCollection = new Point3DCollection(line3D.Points);
            // An existing tube is given a fresh point collection, and its LookAt follows the first
            // point.
            ModelHelper.MoveTube(lineModel, pointCollection);
            lineModel.LookAt = line3D.Points.FirstOrDefault();
        }

        private void CreatelineModel()
        {
            var pointCollection = new Point3DCollection(line3D.Points);
            color = line3D.Graphics3D.LineColor;
            lineModel = ModelHelper.CreateTube(layer, line3D.Name,
                pointCollection, line3D.Graphics3D.Diameter,
                new DiffuseMaterial(new SolidColorBrush(color)));
            // First() cannot fail here because UpdateLine returns early when the line has no
            // points.
            lineModel.Projected2D = new Projected2D(line3D.Points.First().X, line3D.Points.First().Y);
            lineModel.LookAt = line3D.Points.FirstOrDefault();
            lineModel.Id = line3D.Id;
            lineModel.Object = line3D;
            lineModel.Description = "3D Line";
            layer.Map3D.Add(layer, lineModel);
        }

        private void Hide()
        {
            if (lineModel != null)
                lineModel.IsVisible = false;
        }

        protected static TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000);

        public void Dispose()
        {
            line3D.ConfigChanged -= OnLine3DConfigChanged;

            // If no tube was ever built, only the event subscription is removed.
            if (lineModel != null)
                layer.Map3D.Remove(lineModel);
        }

        private Line3D line3D;
        private LayerControl layer;
        private Dispatcher dispatcher;
        private Color color;
        private TubeControl lineModel;
    }
}
