/*
 * Builds a map layer from a NavLab layer's data. It holds two visuals: a polyline of the track
 * points with ShouldReduce and ShowDirection set, and a CAD entity of the data's spatial entities,
 * both drawn with one randomly coloured brush. The layer's opacity is taken from the config at
 * construction and again each time the NavLab layer raises DataChanged. Call Dispose to detach
 * that handler.
 */
namespace ElleVo.Gis.NavLab
{
    using ElleVo.Common.Extensions;
    using ElleVo.Maps;

    using System;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Color = System.Windows.Media.Color;

    /// <summary>
    /// Draws a NavLab navigation file as its track and, every 500 records, the error ellipse of
    /// the position (as NavLabData thins them).
    /// </summary>
    internal class NavLabMapExEntityLayer : MapEntityLayer, IDisposable
    {
        private readonly NavLabLayer navLabLayer;
        private readonly Dispatcher dispatcher;
        private readonly CadLayerEntity mapEntity;
        private readonly MapPolylineEntity mapPolylineEntity;

        public NavLabMapExEntityLayer(Map map, NavLabLayer navLabLayer, MapLayer parentLayer = null)
               : base(map, navLabLayer.Config.Id, navLabLayer.Config.FileName, parentLayer)
        {
            this.navLabLayer = navLabLayer;
            // This captures the constructing thread's dispatcher, and later opacity updates run on
            // that thread, so construct the layer on the thread that owns its visuals.
            this.dispatcher = Dispatcher.CurrentDispatcher;

            // A single brush is shared by the polyline stroke and the CAD foreground, so both draw
            // in the same colour.
            var brush = new SolidColorBrush(this.GetRandomColor());

            this.mapPolylineEntity = new MapPolylineEntity(map)
            {
                Stroke = brush,
                DashStyle = DashStyles.Solid,
                Points = navLabLayer.NavLabData.ToMapPolylinePoints(),
                ShouldReduce = true,
                ShowDirection = true
            };
            this.AddVisual(mapPolylineEntity);

            this.mapEntity = new CadLayerEntity(map, navLabLayer.NavLabData.ToSpatialEntities())
            {
                Foreground = brush
            };
            this.AddVisual(mapEntity);

            // The initial opacity comes from the config; later changes arrive through
            // OnNavLabLayerDataChanged.
            this.Opacity = navLabLayer.Config.Opacity;
            // This subscription keeps the layer reachable from navLabLayer until Dispose removes
            // it.
            this.navLabLayer.DataChanged += this.OnNavLabLayerDataChanged;
        }

        /// <summary>
        /// Three random bytes become red, green and blue; for example, {12, 200, 77} gives RGB(12,
        /// 200, 77), and FromRgb makes alpha fully opaque.
        /// </summary>
        private Color GetRandomColor()
        {
            Random randomDev = new Random();
            byte[] col = new byte[3];
            randomDev.NextBytes(col);
            return Color.FromRgb(col[0], col[1], col[2]);
        }

        private void OnNavLabLayerDataChanged(object sender, EventArgs e)
        {
            // Only opacity is refreshed here; the track and entities built in the constructor are
            // left as they were.
            this.dispatcher.InvokeWithoutBlocking(() => this.Opacity = navLabLayer.Config.Opacity);
        }

        public void Dispose()
        {
            // This detaches from the event so navLabLayer no longer calls into, or holds, this
            // layer.
            this.navLabLayer.DataChanged -= this.OnNavLabLayerDataChanged;
        }
    }
}
