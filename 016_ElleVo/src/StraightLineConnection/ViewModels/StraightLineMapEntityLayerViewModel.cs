using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.StraightLineConnection.ViewModels
{
    /// <summary>
    ///     StraightLine map layer view model support.
    /// </summary>
    internal sealed class StraightLineMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        ///     The line straightLine half-life
        /// </summary>
        private static readonly TimeSpan LayerHalfLife = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Assigned after the layer is first rendered; nothing in the constructor before that line
        /// may read this field.
        /// </summary>
        private readonly StraightLine straightLine;
        private readonly MapLineEntity lineEntity;
        private readonly HalfLifeEntityLayerTimeout layerTimeout;
        /// <summary>
        /// Coalesces bursts of state changes into at most one queued render; it is read and written
        /// only on the dispatcher thread inside the callback.
        /// </summary>
        private bool pending;

        /// <summary>
        ///     Constructor
        /// </summary>
        public StraightLineMapEntityLayerViewModel(StraightLine straightLine, MapEntityLayer entityLayer, XElement configElement = null)
            : base(entityLayer)
        {
            lineEntity = new MapLineEntity(entityLayer.Map) { UniqueName = straightLine };

            lineEntity.UpdateConfig(straightLine.Config.GraphicsConfig.LineConfig);
            lineEntity.MapStart = Projection.ProjectToMap(straightLine.StartPosition.Projected2D);
            lineEntity.MapEnd = Projection.ProjectToMap(straightLine.EndPosition.Projected2D);
            // The origin is set to the segment midpoint, and must be recomputed whenever either
            // end moves.
            lineEntity.Origin = lineEntity.MapStart.MidPoint(lineEntity.MapEnd);
            AddMapEntity(lineEntity);

            // Saved layer settings are applied after the entity is added, so they act on a layer
            // that already holds the line.
            FromXElement(configElement);
            EntityLayer.Render();

            this.straightLine = straightLine;
            straightLine.StateChanged += OnStateChanged;
            straightLine.ConfigChanged += OnConfigChanged;
            // The layer's lifetime is limited by the half-life and extended only while both ends
            // keep being updated.
            layerTimeout = new HalfLifeEntityLayerTimeout(entityLayer) { HalfLife = LayerHalfLife };
        }

        /// <summary>
        ///     Called when the straightLine state has changed.
        /// </summary>
        private void OnStateChanged(object sender, EventArgs e)
        {
            lineEntity.MapStart = Projection.ProjectToMap(straightLine.StartPosition.Projected2D);
            lineEntity.MapEnd = Projection.ProjectToMap(straightLine.EndPosition.Projected2D);
            lineEntity.Origin = lineEntity.MapStart.MidPoint(lineEntity.MapEnd);
            InvokeRender();
        }

        /// <summary>
        ///     Called when the straightLine configuration has changed.
        /// </summary>
        private void OnConfigChanged(object sender, EventArgs e)
        {
            // Runs on the raising thread and renders immediately, unlike state changes which are
            // queued.
            entityLayer.LayerName = straightLine.Name;
            lineEntity.UpdateConfig(straightLine.Config.GraphicsConfig.LineConfig);
            entityLayer.Render();
        }

        /// <summary>
        ///     Handles a change in the map projection.  Update the map layer.
        /// </summary>
        public override void HandleProjectionChanged()
        {
            // A projection change moves map coordinates, so both ends are reprojected exactly as
            // for a position update.
            OnStateChanged(straightLine, EventArgs.Empty);
        }

        /// <summary>
        ///     Invoke a render operation to make the straightLine visible without
        ///     blocking on the dispatch thread.
        /// </summary>
        private void InvokeRender()
        {
            if (pending)
                return;
            pending = true;
            EntityLayer.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    UpdateLayerTimeout();
                    entityLayer.Render();
                }
                catch
                {
                    // Ignore and continue.
                }
                finally
                {
                    // Reset in finally so a failing render cannot leave later updates permanently
                    // suppressed.
                    pending = false;
                }
            });
        }

        /// <summary>
        ///     As the line moves it is updated with the buoy's position.  When
        ///     both ends of the line are updated then it is reasonable to assume
        ///     both ends of the line are updated.  Pet the dog to extend the presence
        ///     of the line layer.
        /// </summary>
        private void UpdateLayerTimeout()
        {
            if (BothEndsAreRecent())
                layerTimeout.PetThDog();
        }

        /// <summary>
        ///     Returns true when both ends were updated within the layer half-life.
        /// </summary>
        private bool BothEndsAreRecent()
        {
            // Both ends must have been updated within 30 seconds; an end that was never updated
            // counts as TimeSpan.MaxValue and never qualifies.
            return AgeOfStart() < LayerHalfLife && AgeOfEnd() < LayerHalfLife;
        }

        /// <summary>
        ///     Returns the time since the start position was updated.
        /// </summary>
        private TimeSpan AgeOfStart()
        {
            if (!straightLine.LastStartTime.HasValue)
                return TimeSpan.MaxValue;

            return TimeController.UtcNow - straightLine.LastStartTime.Value;
        }

        /// <summary>
        ///     Returns the time since the end position was updated.
        /// </summary>
        private TimeSpan AgeOfEnd()
        {
            if (!straightLine.LastEndTime.HasValue)
                return TimeSpan.MaxValue;

            return TimeController.UtcNow - straightLine.LastEndTime.Value;
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public override void Dispose()
        {
            straightLine.StateChanged -= OnStateChanged;
            straightLine.ConfigChanged -= OnConfigChanged;
            layerTimeout.Dispose();
            base.Dispose();
        }
    }
}
