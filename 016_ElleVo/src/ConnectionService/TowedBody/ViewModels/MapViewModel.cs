/*
 * Draws a towed body on a map layer as a line from its reference position to its target position,
 * labelled with the body's name and showing direction. Config and state events are passed to the
 * dispatcher before touching the line, and errors during config or rendering are swallowed.
 * Projection changes re-render the whole entity layer, with a pending flag that folds a burst of
 * changes into one queued render. Dispose detaches from the body's events before the base cleanup.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal sealed class MapViewModel : MapEntityLayerViewModel
    {
        public MapViewModel(Models.TowedBody towedBody, MapEntityLayer entityLayer)
            : base(entityLayer)
        {
            TowedBody = towedBody;

            lineEntity = new MapPolylineEntity(entityLayer.Map)
            {
                UniqueName = towedBody,
                TextPositionOnLine = 0.5,
                ShowDirection = true,
                DirectionSizePix = 10,
                ShouldReduce = false
            };

            entityLayer.AddVisual(lineEntity);
            // Config is applied once here, so the line has its name and styles before any config
            // event arrives.
            ApplyConfig();

            towedBody.ConfigChanged += OnConfigChanged;
            towedBody.StateChanged += OnStateChanged;
        }

        private readonly MapPolylineEntity lineEntity;
        private bool pending;

        public Models.TowedBody TowedBody { get; }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(ApplyConfig);
        }

        private void ApplyConfig()
        {
            try
            {
                entityLayer.LayerName = TowedBody.Name;

                lineEntity.UpdateConfig(TowedBody.Config.GraphicsConfig.LineConfig);
                lineEntity.Text = TowedBody.Name;
                lineEntity.UpdateConfig(TowedBody.Config.GraphicsConfig.TextConfig);
            }
            catch
            {
                // ignored
            }
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(HandleStateChanged);
        }

        private void HandleStateChanged()
        {
            try
            {
                Render();
            }
            catch
            {
                // ignored
            }
        }

        private void Render()
        {
            var state = TowedBody.State;

            // Both ends must be valid to draw the line. Otherwise the points are cleared to null
            // before rendering, so a line from an earlier state is not kept.
            if (state.ReferenceGeographic2D.IsValid &&
                state.TargetGeographic2D.IsValid)
            {
                lineEntity.Points = new List<Point>
                {
                    Projection.ProjectToMap(state.ReferenceGeographic2D),
                    Projection.ProjectToMap(state.TargetGeographic2D)
                };
            }
            else
            {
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
            // While a render is queued, further calls return at once. The flag is reset in
            // finally, so a failing render does not block later ones.
            if (pending)
            {
                return;
            }

            pending = true;

            EntityLayer.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    entityLayer.Render();
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    pending = false;
                }
            });
        }

        public override void Dispose()
        {
            TowedBody.ConfigChanged -= OnConfigChanged;
            TowedBody.StateChanged -= OnStateChanged;

            base.Dispose();
        }

        private static readonly TimeSpan layerHalfLife = TimeSpan.FromSeconds(30);
    }
}
