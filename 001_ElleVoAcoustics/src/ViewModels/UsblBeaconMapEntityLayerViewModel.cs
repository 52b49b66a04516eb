/*
 * Draws one beacon as a labelled circle and moves it to each valid USBL position fix. Every
 * accepted fix calls PetThDog on a timeout object built with a 30-second half-life. When the
 * beacon's Changed event fires, the layer name and the text and symbol settings are refreshed on
 * the dispatcher. Dispose unsubscribes both handlers and disposes the timeout.
 * BeaconsMapLayerViewModel creates this only for beacons whose HasUsblSensor is true.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElleVo.Acoustics.Models;
using ElleVo.Geodetics.Conversions;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Events;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Acoustics.ViewModels
{
    public class UsblBeaconMapEntityLayerViewModel : MapEntityLayerViewModel
    {        

        private readonly Beacon beacon;
        private readonly MapLabeledSymbolEntity beaconEntity;
        private readonly HalfLifeEntityLayerTimeout layerTimeout;


        public UsblBeaconMapEntityLayerViewModel(MapEntityLayer mapLayer, Beacon beacon) : base(mapLayer)
        {
            this.beacon = beacon;
            // Picks a random dark monochrome colour once per instance and uses it for both the
            // label and the stroke, so each beacon's colour can differ between runs.
            var brush = new SolidColorBrush(RandomColor.GetColor(ColorScheme.Monochrome, Luminosity.Dark));            

            // UniqueName holds the beacon object itself. The entity is created without an origin,
            // so it has no position until the first valid fix.
            beaconEntity = new MapLabeledSymbolEntity(entityLayer.Map, null, this)
            {
                Label = beacon.Name,
                SymbolType = EntitySymbolType.Circle,
                SymbolSize = 10,
                Opacity = 1.0,
                LabelBrush = brush,
                Stroke = brush,
                LabelPosition = PositionOrigin.TopLeft,
                TextPosition = PositionOrigin.CenterLeft,
                MinimumScale = 0.0,
                LabelMinimumScale = 0.0,
                UniqueName = beacon
            };
            // Runs after the initializer, so any property the beacon's text or symbol config sets
            // replaces the initial value given above.
            beaconEntity.UpdateConfig(beacon.GraphicConfig.TextConfig);
            beaconEntity.UpdateConfig(beacon.GraphicConfig.SymbolConfig);
            entityLayer.AddVisual(beaconEntity);

            // LayerHalfLife is declared below, but static initializers run before any instance
            // constructor, so it already holds 30 seconds here.
            layerTimeout = new HalfLifeEntityLayerTimeout(entityLayer)
            {
                HalfLife = LayerHalfLife
            };


            beacon.Changed += OnBeaconChanged;
            // Both subscriptions are removed in Dispose, and this line relies on UsblSensor being
            // non-null.
            beacon.UsblSensor.Geographic2DDataSource.NewObservation += OnNewUsblPosition;
        }

        private static readonly TimeSpan LayerHalfLife = TimeSpan.FromSeconds(30);


        private void OnBeaconChanged(object sender, EventArgs e)
        {
            // Always queues the work on the dispatcher, even when already on its thread, so the
            // refresh runs after this handler returns.
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                entityLayer.LayerName = beacon.Name;
                beaconEntity.UpdateConfig(beacon.GraphicConfig.TextConfig);
                beaconEntity.UpdateConfig(beacon.GraphicConfig.SymbolConfig);
            });
        }

        private void OnNewUsblPosition(object sender, ObservationEventArgs<Geographic2DObservation> e)
        {
            // Null observations are ignored without touching the dispatcher.
            if (e.Observation == null)
                return;
            if (!currentDispatcher.CheckAccess())
                currentDispatcher.InvokeWithoutBlocking(() =>
                {
                    UpdateLayer(e.Observation);
                });
            else
                UpdateLayer(e.Observation);
        }

        private void UpdateLayer(Geographic2DObservation geographic2DObservation)
        {
            var geo = geographic2DObservation.Geographic2D;
            // Null or invalid positions are skipped, so the symbol stays at its last point and the
            // timeout is not reset.
            if (geo == null || !geo.IsValid)
                return;
            
            // Converts the geographic position to projected 2D coordinates and then to map
            // coordinates.
            var point = Projection.ProjectToMap(geo.ToProjected2D());
            beaconEntity.Origin = point;
            // Each valid fix resets the layer's timeout.
            layerTimeout.PetThDog();
            // Redraws the layer after the origin change so the move becomes visible.
            entityLayer.Render();           
        }                

        public override void Dispose()
        {
            // Detaches from the beacon and its sensor, then disposes the timeout, before the base
            // class disposes.
            beacon.Changed -= OnBeaconChanged;
            beacon.UsblSensor.Geographic2DDataSource.NewObservation -= OnNewUsblPosition;
            layerTimeout.Dispose();
            base.Dispose();
        }
    }
}
