/*
 * Draws a route-distance trigger calculation on the map. One pointer marks the next KP to publish
 * and another marks the current position. Red dots mark the most recent published events. State
 * changes and new event observations arrive on other threads and are marshalled to the UI
 * dispatcher without blocking. The history dots are kept in a 20-entry queue, so the oldest dot is
 * removed from the layer as a new one is added. Dispose unsubscribes from both calculation events.
 */
using System;
using System.Diagnostics;
using System.Windows.Media;
using ElleVo.Common.Collections;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.Calculations.Trigger.ViewModels
{
    internal class RouteDistanceTriggerMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        private readonly MapLabeledSymbolEntity _nextKpEntity;
        private readonly MapLabeledSymbolEntity _currentLocationEntity;
        private readonly RouteDistanceTriggerCalc _calc;

        //A fixed size queue
        private readonly FixedSizedConcurrentQueue<MapSymbolEntity> _historyQueue =
            new FixedSizedConcurrentQueue<MapSymbolEntity>(20);

        public RouteDistanceTriggerMapEntityLayerViewModel(MapEntityLayer entityLayer,
            RouteDistanceTriggerCalc calc) : base(entityLayer)
        {
            _calc = calc;
            _nextKpEntity =
                new MapLabeledSymbolEntity(entityLayer.Map)
                {
                    SymbolType = EntitySymbolType.Pointer,
                    Stroke = Brushes.Aqua,
                };

            entityLayer.AddVisual(_nextKpEntity);

            _currentLocationEntity =
                new MapLabeledSymbolEntity(entityLayer.Map)
                {
                    SymbolType = EntitySymbolType.Pointer,
                    Stroke = Brushes.Green,
                };

            entityLayer.AddVisual(_currentLocationEntity);

            calc.StateChanged += OnStateChanged;
            // Both subscriptions keep this view model reachable from the calculation until Dispose
            // removes them.
            calc.EventDataSource.NewObservation += OnNewObs;
        }

        private void OnNewObs(object sender, ObservationEventArgs<EventObservation> e)
        {
            // Entities are created and changed only inside the dispatcher call, so all map visuals
            // are touched on the UI thread.
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    var keepThisKpEntity =
                        new MapLabeledSymbolEntity(entityLayer.Map)
                        {
                            SymbolType = EntitySymbolType.Dot,
                            Label = $"{e.Observation.Count} {e.Observation.UtcTime:T} {e.Observation.Station}",
                            Stroke = Brushes.Red,
                            Origin = Projection.ProjectToMap(e.Observation.Position),
                        };

                    // Once the queue already holds 20 dots, adding the 21st returns the first one.
                    // That dot is deleted from the layer after the new one is added and rendered,
                    // so the map shows at most 20 history dots.
                    var removedEntity = _historyQueue.EnqueueAndReturnRemoved(keepThisKpEntity);

                    entityLayer.AddVisual(keepThisKpEntity);
                    keepThisKpEntity.Render();

                    if (removedEntity != null) entityLayer.DeleteVisual(removedEntity);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Error updating route distance calc map: {ex.Message}");
                }
            });
        }

        private void OnStateChanged(object sender, CalculationStateEventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(() => { HandleStateChanged(e.CalculationState); });
        }

        private void HandleStateChanged(CalculationState state)
        {
            if (state == null) return;
            try
            {
                _nextKpEntity.Origin = Projection.ProjectToMap(state.NextOnLineLocation);
                var kpText = Station.Format(state.NextKpToPublish);
                // The ETA is the estimated publish time minus the controller's current time, shown
                // to one decimal. For example, 12.34 s shows as "In: 12.3 s". An estimate already
                // in the past gives a negative value.
                var eta = state.EstimatedTimeOfNextPublish - TimeController.UtcNow;
                _nextKpEntity.Label = $"Next: {kpText} In: {eta.TotalSeconds:0.0} s";
                _nextKpEntity.Render();

                // Without a position observation the current-location pointer keeps its last
                // origin and label.
                if (state.Geographic2DObservation != null)
                {
                    _currentLocationEntity.Origin = Projection.ProjectToMap(state.Geographic2DObservation.Geographic2D);
                    _currentLocationEntity.Label =
                        $"{Station.Format(state.CurrentKp)}, VMG: {state.SpeedAlongLine}";
                    _currentLocationEntity.Render();
                }
            }
            catch
            {
            }
        }

        public override void Dispose()
        {
            // Only the two event subscriptions are released here.
            _calc.StateChanged -= OnStateChanged;
            _calc.EventDataSource.NewObservation -= OnNewObs;
        }
    }
}
