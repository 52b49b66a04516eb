/*
 * Draws a watch group's triggered state on one map entity layer. While the group is triggered,
 * each region with a polygon geometry is drawn with the group's triggered graphics, and each
 * triggered watch object gets a labelled circle whose centre a timer refreshes. Config, projection
 * and triggered-state changes are posted to the dispatcher and redraw the region polygons from
 * scratch. Polygons are tracked in a stack and circles in a dictionary keyed by watch object, so
 * the two sets are removed separately. Dispose unhooks the events, disposes the timer and removes
 * the polygons.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.WatchRegions.Models;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media;

namespace ElleVo.WatchRegions.ViewModels
{
  internal class WatchGroupHighlightEntityLayerViewModel : MapEntityLayerViewModel
  {
    /// <summary>
    /// Holds only the polygons added by DrawVisual, so RemoveEntities takes those off the layer
    /// without touching the object circles.
    /// </summary>
    private readonly Stack<MapEntity> mapEntities = new Stack<MapEntity>();
    private Dictionary<WatchObject, MapAnnotatedEllipseEntity> objectEntities;
    private Timer updatePositionTimer;


    public WatchGroupHighlightEntityLayerViewModel(WatchGroup watchGroup, MapEntityLayer layer) : base(layer)
    {
      objectEntities = new Dictionary<WatchObject, MapAnnotatedEllipseEntity>();
      WatchGroup = watchGroup;

      DrawVisual();

      // Created stopped; it runs only after the group becomes triggered.
      updatePositionTimer = new Timer(t => UpdatePositions(), null, Timeout.Infinite, Timeout.Infinite);

      WatchGroup.ConfigChanged += OnWatchGroupConfigChanged;
      WatchGroup.TriggeredStateChanged += OnWatchGroupTriggeredStateChanged;
    }


    public WatchGroup WatchGroup { get; }

    /// <summary>
    /// Reuses the config handler, because a new projection needs the same full redraw.
    /// </summary>
    public override void HandleProjectionChanged() => OnWatchGroupConfigChanged(WatchGroup, new EventArgs());

    private void OnWatchGroupConfigChanged(object sender, EventArgs e)
    {
      currentDispatcher.InvokeWithoutBlocking(() =>
      {
        // Keeps the layer name in step with the group name.
        if (WatchGroup.Name != EntityLayer.Name)
          entityLayer.LayerName = WatchGroup.Name;

        DrawVisual();
      }, System.Windows.Threading.DispatcherPriority.Background);
    }

    private void OnWatchGroupTriggeredStateChanged(object sender, EventArgs e)
    {
      currentDispatcher.InvokeWithoutBlocking(() =>
      {
        if (WatchGroup.IsTriggered)
        {
          // Fires at once and then every 4 seconds on a thread-pool thread.
          updatePositionTimer.Change(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(4));
        }
        else
        {
          updatePositionTimer.Change(Timeout.Infinite, Timeout.Infinite);
          // Removes and forgets tracked object circles once the group is no longer triggered.
          foreach (var objectEntity in objectEntities.Values)
            RemoveMapEntity(objectEntity);
          objectEntities.Clear();
        }

        DrawVisual();
      }, System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Runs on the timer thread. A circle already known only has its origin moved; a new circle is
    /// built and added inside Invoke on the dispatcher, then stored by watch object. Exceptions go
    /// to the trace output so they do not escape the timer callback.
    /// </summary>
    private void UpdatePositions()
    {
      try
      {
        if (WatchGroup.IsTriggered)
        {
          foreach (var watchGroupWatchObject in WatchGroup.WatchObjects)
          {
            if (watchGroupWatchObject.IsTriggered)
            {
              var origin = watchGroupWatchObject.Origin;
              if (objectEntities.TryGetValue(watchGroupWatchObject, out var existingEntity))
              {
                existingEntity.Origin = Projection.ProjectToMap(origin);
              }
              else
              {
                var radius = watchGroupWatchObject.Config.Radius;
                Invoke(() =>
                {
                  var entity = new MapAnnotatedEllipseEntity(EntityLayer.Map) { Label = watchGroupWatchObject.Config.Name };
                  entity.Origin = Projection.ProjectToMap(origin);
                  // Both axes use the same projected radius, so the ellipse is drawn as a circle.
                  entity.SemiMajorAxis = radius.Projected2DValue;
                  entity.SemiMinorAxis = radius.Projected2DValue;
                  entity.Stroke = new SolidColorBrush(WatchGroup.Config.TriggeredRegionGraphics.Stroke);
                  AddMapEntity(entity);
                  objectEntities[watchGroupWatchObject] = entity;
                }, System.Windows.Threading.DispatcherPriority.Normal);
              }
            }
          }

          // One render after the whole pass instead of one per object.
          Invoke(() => { EntityLayer.Render(); }, System.Windows.Threading.DispatcherPriority.Normal);
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.Message, "Error updating watch group positions");
      }
    }

    private void RemoveEntities()
    {
      while (mapEntities.Any())
      {
        var e = mapEntities.Pop();
        RemoveMapEntity(e);
      }
    }

    private void DrawVisual()
    {
      // Clears the previous polygons first, so a redraw never duplicates them and an untriggered
      // group ends with none drawn.
      RemoveEntities();

      if (WatchGroup.IsTriggered)
      {
        var regions = WatchGroup.Regions;
        foreach (var region in regions)
        {
          // A failure on one region is swallowed so the remaining regions are still drawn.
          try
          {
            if (region.ActualGeometry == null)
              continue;


            // Only Polygon geometries are drawn; other shapes are skipped. The interior point
            // serves as both label position and origin because it lies inside the polygon.
            if (region.ActualGeometry.Geometry is Polygon polygon)
            {
              var interiorPoint = region.ActualGeometry.Geometry.InteriorPoint;
              var entity = new MapPolygonEntity(EntityLayer.Map, null)
              {
                Label = region.Name ?? string.Empty,
                LabelPosition = Projection.ProjectToMap(interiorPoint.X, interiorPoint.Y),
                ExteriorRing =
                  polygon.ExteriorRing.Coordinates.Select(i => Projection.ProjectToMap(i.X, i.Y)).ToList(),
                InteriorRings =
                  polygon.InteriorRings.Select(r => r.Coordinates.Select(c => Projection.ProjectToMap(c.X, c.Y)).ToList())
                    .Cast<IList<System.Windows.Point>>().ToList(),
                Origin = Projection.ProjectToMap(interiorPoint.X, interiorPoint.Y),
                UniqueName = new UniqueName(Guid.NewGuid(), region.Name, null)
              };

              entity.UpdateConfig(WatchGroup.Config.TriggeredRegionGraphics);
              AddMapEntity(entity);
              mapEntities.Push(entity);
            }
          }
          catch
          {
          }
        }
      }

      EntityLayer.Render();
    }

    public override void Dispose()
    {
      WatchGroup.ConfigChanged -= OnWatchGroupConfigChanged;
      WatchGroup.TriggeredStateChanged -= OnWatchGroupTriggeredStateChanged;

      updatePositionTimer.Dispose();

      RemoveEntities();

      base.Dispose();
    }
  }
}
