/*
 * Keeps one map layer in step with a single waypoint. The layer draws a labeled square symbol at
 * the waypoint's projected position, one circle per range ring, and extra 2D object graphics. The
 * constructor builds all of these, renders once and subscribes to the waypoint's Changed event.
 * Each waypoint change, and each projection change, runs one refresh path: it reprojects the
 * position, refreshes the label and symbol config when needed, resizes the rings, repositions the
 * object graphics and re-renders. Dispose detaches the handler and cleans up the object graphics.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Waypoints.Events;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Waypoints.ViewModels
{
    public class WaypointEntityLayerViewModel : MapEntityLayerViewModel
    {
        private readonly IWaypointService waypointService;
        private readonly RenderObjectGraphics2DStrategy objectGraphics2DStrategy;
        private readonly MapLabeledSymbolEntity symbolEntity;
        /// <summary>
        /// Ellipse entities for the range rings. UpdateRings keeps their count equal to the
        /// waypoint's ring list.
        /// </summary>
        private readonly Stack<MapEllipseEntity> ringEntities;

        public WaypointEntityLayerViewModel(Waypoint waypoint, IWaypointService waypointService, MapEntityLayer entityLayer) : base(entityLayer)
        {
            this.waypointService = waypointService;

            Waypoint = waypoint;

            Point p = Projection.ProjectToMap(waypoint.Projected2D);

            SelectableWaypoint selectableWaypoint = new SelectableWaypoint(waypoint, waypointService);
            symbolEntity = new MapLabeledSymbolEntity(entityLayer.Map)
            {
                Origin = p,
                Label = waypoint.Name,
                SymbolType = EntitySymbolType.Square,
                MinimumScale = 0.01,
                LabelMinimumScale = 0.2,
                UniqueName = waypoint,
                ISelectable = selectableWaypoint
            };

            // A null symbol config is skipped here, so the symbol keeps the settings set above.
            if (waypoint.Graphics.SymbolConfig != null)
            {
                symbolEntity.UpdateConfig(waypoint.Graphics.SymbolConfig);
            }

            AddMapEntity(symbolEntity);

            ringEntities = new Stack<MapEllipseEntity>();

            // Ring radii and object graphics are scaled by the reciprocal of the projection's
            // point scale factor at the waypoint. For example, a factor of 1.0004 gives about
            // 0.9996, so a ring of 1000 projected units is drawn at about 999.6.
            double scaleFactor = 1 / Geodesy.Instance.Working.PointScaleFactor(waypoint.Geographic2D);
            UpdateRings(scaleFactor);

            objectGraphics2DStrategy = new RenderObjectGraphics2DStrategy(waypoint.ObjectGraphics2D, selectableWaypoint, entityLayer);
            objectGraphics2DStrategy.UpdatePosition(Waypoint.Projected2D, Angle.Empty, scaleFactor, true);

            EntityLayer.Render();

            // The handler is attached only after every entity exists, so the refresh never runs on
            // a half-built layer.
            waypoint.Changed += OnWaypointChanged;
        }

        public override void HandleProjectionChanged()
        {
            // A projection change can move every entity, so it reuses the full refresh with a
            // change event built from the current waypoint.
            OnWaypointChanged(Waypoint, new WaypointChangedEventArgs(Waypoint));
        }


        public Waypoint Waypoint { get; }

        private void OnWaypointChanged(object sender, WaypointChangedEventArgs e)
        {
            if (Waypoint == null)
            {
                return;
            }

            Point p = Projection.ProjectToMap(Waypoint.Projected2D);

            // The origin is assigned only when it has moved, and a move also forces the label and
            // config refresh below.
            bool originChanged = symbolEntity.Origin != p;
            if (originChanged)
            {
                symbolEntity.Origin = p;
            }

            if (entityLayer.Name != Waypoint.Name || originChanged || Waypoint.Graphics.HasChanged(symbolEntity))
            {
                entityLayer.LayerName = Waypoint.Name;

                symbolEntity.Label = Waypoint.Name;

                symbolEntity.UpdateConfig(Waypoint.Graphics.SymbolConfig);
            }

            double scaleFactor = 1 / Geodesy.Instance.Working.PointScaleFactor(Waypoint.Geographic2D);

            UpdateRings(scaleFactor);

            objectGraphics2DStrategy.ApplyConfig();
            objectGraphics2DStrategy.UpdatePosition(Waypoint.Projected2D, Angle.Empty, scaleFactor, true);

            entityLayer.Render();
        }

        private void UpdateRings(double scaleFactor = 1)
        {
            // Ellipses are pushed or popped until the counts match, and existing ones are reused
            // rather than rebuilt.
            if (ringEntities.Count != Waypoint.Rings.Rings.Count)
            {
                while (Waypoint.Rings.Rings.Count > ringEntities.Count)
                {
                    MapEllipseEntity e = new MapEllipseEntity(entityLayer.Map) { MinimumScale = 0.000001 };
                    ringEntities.Push(e);
                    AddMapEntity(e);
                }

                while (ringEntities.Count > Waypoint.Rings.Rings.Count)
                {
                    MapEllipseEntity e = ringEntities.Pop();
                    RemoveMapEntity(e);
                }
            }

            var rings = Waypoint.Rings.Rings.ToArray();

            int currentIndex = 0;
            // A stack enumerates from the most recently pushed item, so the first ring pairs with
            // the top ellipse. Every ellipse is restyled on each call, so only the counts have to
            // match.
            foreach (MapEllipseEntity ee in ringEntities)
            {
                var ring = rings[currentIndex];
                double currentRadius = ring.Radius.Projected2DValue * scaleFactor;

                ee.Stroke = new SolidColorBrush(ring.Color);
                ee.SemiMajorAxis = currentRadius;
                ee.SemiMinorAxis = currentRadius;
                ee.Centre = Projection.ProjectToMap(Waypoint.Geographic2D);

                currentIndex++;
            }
        }

        public override void Dispose()
        {
            // Detaching here stops later waypoint changes from reaching a disposed layer.
            Waypoint.Changed -= this.OnWaypointChanged;
            objectGraphics2DStrategy.Cleanup();

            base.Dispose();
        }
    }
}
