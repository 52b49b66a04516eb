/*
 * Keeps a map layer of five entities (touchdown, touchdown target, vessel target and vessel offset
 * symbols, plus a line from vessel offset to touchdown) in step with a Layback's positions and
 * graphics settings. The constructor builds and adds the entities, renders once, subscribes to the
 * layback's StateChanged and ConfigChanged events and starts a layer timeout. State changes are
 * throttled to one per 500 ms and marshalled to the captured dispatcher, where UpdateState
 * reprojects each position and re-renders. Config changes also go through the dispatcher and
 * reapply each entity's config. Dispose unsubscribes and disposes the timeout before the base
 * disposal.
 */
namespace ElleVo.LaybackConnection.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Time;
    using ElleVo.Guidance;
    using ElleVo.LaybackConnection.Models;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;

    internal class LaybackMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        /// The update interval
        /// </summary>
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// The dispatcher
        /// </summary>
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// The layback
        /// </summary>
        private readonly Layback layback;

        /// <summary>
        /// The touchdown symbol
        /// </summary>
        private readonly MapSymbolEntity touchdownSymbol;

        /// <summary>
        /// The touchdown target symbol
        /// </summary>
        private readonly MapSymbolEntity touchdownTargetSymbol;

        /// <summary>
        /// The vessel target symbol
        /// </summary>
        private readonly MapSymbolEntity vesselTargetSymbol;

        /// <summary>
        /// The vessel offset symbol
        /// </summary>
        private readonly MapSymbolEntity vesselOffsetSymbol;

        /// <summary>
        /// The layback line
        /// </summary>
        private readonly MapPolylineEntity laybackLine;

        /// <summary>
        /// The layer timeout
        /// </summary>
        private readonly HalfLifeEntityLayerTimeout layerTimeout;

        /// <summary>
        /// The last update time
        /// </summary>
        private TimeSpan lastUpdateTime;

        /// <summary>
        /// The pending
        /// </summary>
        private bool pending;

        /// <summary>
        /// Initializes a new instance of the <see cref="LaybackMapEntityLayerViewModel" /> class.
        /// </summary>
        /// <param name="layback">The layback.</param>
        /// <param name="entityLayer">The entity layer.</param>
        public LaybackMapEntityLayerViewModel(Layback layback, MapEntityLayer entityLayer)
            : base(entityLayer)
        {
            // The dispatcher is taken from Application.Current at construction, so
            // Application.Current must be non-null here; every later update is queued onto this
            // dispatcher.
            this.dispatcher = Application.Current.Dispatcher;
            this.layback = layback;

            // Only the touchdown symbol has UniqueName set, and it is set to the layback object
            // itself.
            this.touchdownSymbol = new MapSymbolEntity(entityLayer.Map, null, this) { UniqueName = layback };
            this.touchdownSymbol.UpdateConfig(layback.LaybackGraphics.TouchdownSymbol);
            entityLayer.AddVisual(this.touchdownSymbol);

            this.touchdownTargetSymbol = new MapSymbolEntity(entityLayer.Map, null, this);
            this.touchdownTargetSymbol.UpdateConfig(layback.LaybackGraphics.TouchdownTargetSymbol);
            entityLayer.AddVisual(this.touchdownTargetSymbol);

            this.vesselTargetSymbol = new MapSymbolEntity(entityLayer.Map, null, this);
            this.vesselTargetSymbol.UpdateConfig(layback.LaybackGraphics.VesselTargetSymbol);
            entityLayer.AddVisual(this.vesselTargetSymbol);

            this.vesselOffsetSymbol = new MapSymbolEntity(entityLayer.Map, null, this);
            this.vesselOffsetSymbol.UpdateConfig(layback.LaybackGraphics.VesselOffsetSymbol);
            entityLayer.AddVisual(this.vesselOffsetSymbol);

            this.laybackLine = new MapPolylineEntity(entityLayer.Map, null, this);
            this.laybackLine.UpdateConfig(layback.LaybackGraphics.LaybackLine);
            entityLayer.AddVisual(this.laybackLine);

            // The layer renders once after all five visuals are added; afterwards each entity
            // renders itself when its config or state changes.
            entityLayer.Render();

            this.AddEventHandlers();

            // layer timeout
            this.layerTimeout = new HalfLifeEntityLayerTimeout(entityLayer) { HalfLife = TimeSpan.FromSeconds(30) };
            // Called once here and again at the end of each UpdateState pass, so the timeout with
            // its 30 second half-life sees activity on every applied position update.
            this.layerTimeout.PetThDog();
        }

        /// <summary>
        /// Removes the event handlers.
        /// </summary>
        private void RemoveEventHandlers()
        {
            // Mirrors AddEventHandlers; while these handlers stay attached, the layback's events
            // keep a reference to this view model and keep calling it.
            this.layback.StateChanged -= this.OnStateChanged;
            this.layback.ConfigChanged -= this.OnConfigChanged;
        }

        /// <summary>
        /// Adds the event handlers.
        /// </summary>
        private void AddEventHandlers()
        {
            this.layback.StateChanged += this.OnStateChanged;
            this.layback.ConfigChanged += this.OnConfigChanged;
        }

        /// <summary>
        /// Called when [configuration changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnConfigChanged(object sender, EventArgs e)
        {
            try
            {
                // Config is reapplied on the dispatcher thread, like every other entity update
                // here. The sender is cast to Layback, so a sender of any other type gives null
                // and UpdateConfiguration does nothing. Exceptions thrown while queuing are
                // swallowed.
                this.dispatcher.InvokeWithoutBlocking(
                    () => { this.UpdateConfiguration(sender as Layback); });
            }
            catch
            {
                // suppress
            }
        }

        /// <summary>
        /// Called when [state changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnStateChanged(object sender, EventArgs e)
        {
            // Throttles updates: with lastUpdateTime at 10.0 s, an event at 10.3 s is dropped and
            // one at 10.5 s renders and moves lastUpdateTime to 10.5 s. Dropped events are not
            // replayed, so the map keeps the last drawn state until an event arrives after the
            // interval.
            var now = TimeController.SystemNow;
            if (now >= this.lastUpdateTime + UpdateInterval)
            {
                this.lastUpdateTime = now;
                this.InvokeRender();
            }
        }

        /// <summary>
        /// Invokes the render.
        /// </summary>
        private void InvokeRender()
        {
            // A render is queued only while pending is false.
            if (!this.pending)
            {
                this.dispatcher.InvokeWithoutBlocking(
                    () =>
                        {
                            // Exceptions from UpdateState are swallowed so one failed pass doesn't
                            // stop later renders; the finally block clears pending whether or not
                            // the pass throws.
                            try
                            {
                                this.UpdateState();
                            }
                            catch
                            {
                                // suppress
                            }
                            finally
                            {
                                this.pending = false;
                            }
                        });
            }
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        /// <param name="item">The item.</param>
        private void UpdateConfiguration(Layback item)
        {
            // A null item (for example from a failed cast of the sender) leaves every entity
            // unchanged.
            if (item != null)
            {
                // Each entity takes its config and then renders at once, so style changes show
                // without waiting for a state update.
                this.touchdownSymbol.UpdateConfig(item.LaybackGraphics.TouchdownSymbol);
                this.touchdownSymbol.Render();

                this.touchdownTargetSymbol.UpdateConfig(item.LaybackGraphics.TouchdownTargetSymbol);
                this.touchdownTargetSymbol.Render();

                this.vesselTargetSymbol.UpdateConfig(item.LaybackGraphics.VesselTargetSymbol);
                this.vesselTargetSymbol.Render();

                this.vesselOffsetSymbol.UpdateConfig(item.LaybackGraphics.VesselOffsetSymbol);
                this.vesselOffsetSymbol.Render();

                this.laybackLine.UpdateConfig(item.LaybackGraphics.LaybackLine);
                this.laybackLine.Render();
            }
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        public void UpdateState()
        {
            var layback = this.layback;
            if (layback != null)
            {
                // Each position's Projected2D value is converted into map coordinates with the
                // layer's Projection before rendering.
                this.touchdownSymbol.Origin = Projection.ProjectToMap(layback.TouchdownPosition.Projected2D);
                this.touchdownSymbol.Render();

                this.touchdownTargetSymbol.Origin = Projection.ProjectToMap(layback.TouchdownTargetPosition.Projected2D);
                this.touchdownTargetSymbol.Render();

                this.vesselTargetSymbol.Origin = Projection.ProjectToMap(layback.ReferenceTargetPosition.Projected2D);
                this.vesselTargetSymbol.Render();

                this.vesselOffsetSymbol.Origin = Projection.ProjectToMap(layback.ReferencePosition.Projected2D);
                this.vesselOffsetSymbol.Render();

                // The line is drawn only when both endpoints are valid. For example, if the
                // touchdown position gives an invalid map point, Points is set to null and the
                // line is cleared rather than drawn to a bad point.
                if (this.vesselOffsetSymbol.Origin.IsValid() && this.touchdownSymbol.Origin.IsValid())
                {
                    this.laybackLine.Points = new[] { this.vesselOffsetSymbol.Origin, this.touchdownSymbol.Origin };
                }
                else
                {
                    this.laybackLine.Points = null;
                }

                this.laybackLine.Render();

                // Runs only after a pass completes without throwing; a pass that throws returns to
                // the catch in InvokeRender before reaching this call.
                this.layerTimeout.PetThDog();
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            // Handlers are removed first so no new updates are queued while the timeout and base
            // layer are being disposed.
            this.RemoveEventHandlers();
            this.layerTimeout.Dispose();

            base.Dispose();
        }
    }
}
