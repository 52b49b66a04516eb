/*
 * Draws a CSV layer's items on the map as one polyline with direction markers, in a colour chosen
 * at random for each instance. The constructor reads the layer's data at once, which triggers the
 * file load if it has not happened yet, and subscribes to DataChanged. Changes are handed to the
 * dispatcher of the thread that built the layer, where opacity and points are refreshed. Dispose
 * removes the subscription.
 */
namespace ElleVo.Gis.CsvLayer
{
    using Matrix = System.Windows.Media.Matrix;

    using ElleVo.Common.Extensions;
    using ElleVo.Geodetics;
    using ElleVo.Maps;

    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Color = System.Windows.Media.Color;

    internal class CsvMapExEntityLayer : MapEntityLayer, IDisposable
    {
        private readonly CsvLayer CsvLayer;
        private readonly Dispatcher dispatcher;
        private readonly CadLayerEntity mapEntity;
        private readonly MapPolylineEntity mapPolylineEntity;

        public CsvMapExEntityLayer(Map map, CsvLayer CsvLayer, MapLayer parentLayer = null)
               : base(map, CsvLayer.Config.Id, CsvLayer.Config.FileName, parentLayer)
        {
            this.CsvLayer = CsvLayer;
            // The dispatcher of the constructing thread is captured, so refreshes raised from
            // other threads run on the thread that owns the visuals.
            this.dispatcher = Dispatcher.CurrentDispatcher;

            var brush = new SolidColorBrush(this.GetRandomColor());

            this.mapPolylineEntity = new MapPolylineEntity(map)
            {
                Stroke = brush,
                DashStyle = DashStyles.Solid,
                Points = CsvLayer.CsvData.ToMapPolylinePoints(1),
                ShouldReduce = true,
                ShowDirection = true
            };
            this.AddVisual(mapPolylineEntity);

            this.CsvLayer.DataChanged += this.OnCsvLayerDataChanged;
        }



        private Color GetRandomColor()
        {
            Random randomDev = new Random();
            byte[] col = new byte[3];
            randomDev.NextBytes(col);
            // Three random bytes become the red, green and blue channels, and FromRgb makes the
            // colour fully opaque.
            return Color.FromRgb(col[0], col[1], col[2]);
        }

        private void OnCsvLayerDataChanged(object sender, EventArgs e)
        {
            this.dispatcher.InvokeWithoutBlocking(this.HandleCsvDataChanged);
        }

        private void HandleCsvDataChanged()
        {
            // Opacity and the polyline points are refreshed from the current data on change.
            this.Opacity = CsvLayer.Config.Opacity;
            // Reading CsvData here performs the file read if the config change replaced the
            // loader.
            this.mapPolylineEntity.Points = CsvLayer.CsvData.ToMapPolylinePoints(1);
        }

        public void Dispose()
        {
            this.CsvLayer.DataChanged -= this.OnCsvLayerDataChanged;
        }

    }
}
