/*
 * Draws one environmental's true wind as an arrow on a 2D map layer and keeps it current. Config
 * and state events from the environmental are marshalled to a dispatcher and handled there. Config
 * changes restyle the line and rename the layer, and each state rebuilds the arrow points from the
 * reference position, wind direction and wind speed. Projection changes queue at most one layer
 * render at a time. Dispose removes both event handlers added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.Environmental.Events;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.Framework.Services;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    internal sealed class MapViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        /// Half-life handed to the layer timeout; PetThDog is called on it each time a valid arrow
        /// is drawn.
        /// </summary>
        private static readonly TimeSpan LayerHalfLife = TimeSpan.FromSeconds(30.0);

        private readonly HalfLifeEntityLayerTimeout layerTimeout;
        private readonly MapPolylineEntity lineEntity;
        
        private bool pending;

        public MapViewModel(Models.Environmental environmental, MapEntityLayer entityLayer) : base(entityLayer)
        {
            Environmental = environmental;
            // The environmental object itself is the entity's UniqueName; the line has no points
            // until a valid state arrives.
            lineEntity = new MapPolylineEntity(entityLayer.Map, null, null)
            {
                UniqueName = environmental,
                Text = environmental.Name,
                ShowDirection = true,
                DirectionSizePix = 10,
                DirectionPositionOnLine = 1,
                ShouldReduce = false
            };
            entityLayer.AddVisual(lineEntity);

            layerTimeout = new HalfLifeEntityLayerTimeout(entityLayer)
            {
                HalfLife = LayerHalfLife
            };

            // Style is applied once here, before the handlers are attached, so the line is styled
            // even if no config change ever fires.
            ApplyConfig();

            environmental.ConfigChanged += OnConfigChanged;
            environmental.StateChanged += OnStateChanged;
        }

        public Models.Environmental Environmental { get; }


        private void OnConfigChanged(object sender, EventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(ApplyConfig);
        }
        private void ApplyConfig()
        {
            try
            {
                entityLayer.LayerName = Environmental.Name;
                // Line style and text style are applied in two calls with the text set between
                // them; an exception at any step is swallowed, leaving the earlier steps applied.
                lineEntity.UpdateConfig(Environmental.Config.GraphicsConfig.LineConfig);
                lineEntity.Text = Environmental.Name;
                lineEntity.UpdateConfig(Environmental.Config.GraphicsConfig.TextConfig);
            }
            catch (System.Exception)
            {
                // Do nothing
            }
        }
        private void OnStateChanged(object sender, CalculationStateEventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(() => HandleStateChanged(e.CalculationState));
        }
        private void HandleStateChanged(CalculationState state)
        {
            try
            {
                Render(state);
            }
            catch (Exception)
            {
                // Do nothing.
            }
        }
        private void Render(CalculationState state)
        {
            if (state != null &&
                state.ReferenceGeographic2D.IsValid &&
                state.TrueWindSpeedEast.IsValid &&
                state.TrueWindSpeedNorth.IsValid)
            {
                // The bearing is TrueWindDirectionTo reversed, converted from true to grid heading
                // at the reference position because the start point is moved in projected
                // coordinates.
                var start = state.ReferenceGeographic2D.ToProjected2D();
                var direction = state.TrueWindDirectionTo.Reverse();
                var gridBearing = ElleVo.Geodetics.Geodesy.Instance.Working.TrueToGridHeading(direction, state.ReferenceGeographic2D);

                // Example: if CalculateArrowLength gives 200 m for this speed and ReferenceBuffer
                // is 50 m, end lies 250 m and referenceLocation 50 m along the bearing, so the
                // drawn line is 200 m long and leaves a 50 m gap at the reference.
                var length = Environmental.Config.GraphicsConfig.CalculateArrowLength(state.TrueWindSpeed) + Environmental.Config.GraphicsConfig.ReferenceBuffer;
                var offset = Environmental.Config.GraphicsConfig.ReferenceBuffer;

                var end = start.MoveBy(gridBearing, length);
                var referenceLocation = start.MoveBy(gridBearing, offset);

                lineEntity.Points = new List<Point>(new[]
                {
                    Projection.ProjectToMap(end),
                    Projection.ProjectToMap(referenceLocation)
                });
                layerTimeout.PetThDog();
            }
            else
            {
                // Without a valid reference position and both wind components, the points are
                // cleared, the entity is still rendered, and PetThDog is not called.
                lineEntity.Points = null;
            }

            lineEntity.Render();
        }

        public override void HandleProjectionChanged()
        {
            InvokeRender();
        }
        private void InvokeRender()
        {
            // The pending flag lets at most one render wait on the layer dispatcher, so further
            // projection changes before it runs are dropped; finally clears the flag even when the
            // render throws.
            if (pending)
            {
                return;
            }
            pending = true;
            entityLayer.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    entityLayer.Render();
                }
                catch
                {
                    // Ignored
                }
                finally
                {
                    pending = false;
                }
            });
        }

        public override void Dispose()
        {
            Environmental.ConfigChanged -= OnConfigChanged;
            Environmental.StateChanged -= OnStateChanged;

            layerTimeout.Dispose();
            
            base.Dispose();
        }
    }
}
