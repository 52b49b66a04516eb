/*
 * Draws one crane on a map layer as a labelled star at its rotation point, an outline of the body,
 * an outline of the boom and a starred text label for each sheave. The constructor builds these
 * entities once and then subscribes to the crane. State changes redraw positions and transforms
 * through UpdateLayer, at most once per UpdateInterval. Configuration changes refresh the name,
 * geometry and colours through HandleConfigChanged. Both event handlers pass their work to the
 * dispatcher captured at construction, so the entities are changed there rather than on the thread
 * raising the event, and Dispose removes both subscriptions.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Cranes.Models;
using ElleVo.Common.Units;
using System.Windows.Threading;

namespace ElleVo.Cranes.ViewModels
{
  class CraneMapLayer : MapEntityLayerViewModel
  {
    private Crane crane = null;
    /// <summary>
    /// Shared by the star symbol, its label, the body outline and the hook symbol stroke, so
    /// setting its Color in HandleConfigChanged recolours all of them at once.
    /// </summary>
    private SolidColorBrush craneBrush = null;
    private SolidColorBrush boomBrush = null;
    private MapLabeledSymbolEntity symbolEntity = null;
    private MapGeometryEntity craneOutline = null;
    private MapGeometryEntity boomOutline = null;
    private MapTextGroupEntity hookEntities = null;
    private Dispatcher dispatcher = null;
    /// <summary>
    /// Minimum spacing between redraws triggered by StateChanged; with 500 ms, a crane reporting
    /// state every 100 ms is redrawn about every fifth event.
    /// </summary>
    private static TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(500);
    private TimeSpan lastUpdateTime = new TimeSpan();
    private bool pending = false;

    public CraneMapLayer(Crane crane, MapEntityLayer entityLayer, XElement configElement = null) : base(entityLayer)
    {
      // Taken from the application so that handlers for events raised on other threads can post
      // their map updates to it.
      this.dispatcher = Application.Current.Dispatcher;

      this.craneBrush = new SolidColorBrush(crane.BodyVisual.Color);
      this.boomBrush = new SolidColorBrush(crane.CraneBoom.BodyVisual.Color);

      this.symbolEntity = new MapLabeledSymbolEntity(entityLayer.Map, null, this)
      {
        Label = crane.Name,
        SymbolType = EntitySymbolType.Star,
        SymbolSize = 10,
        LabelBrush = this.craneBrush,
        Foreground = this.craneBrush,
        UniqueName = crane
      };
      entityLayer.AddVisual(this.symbolEntity);

      // The model's outline is cloned so this entity holds its own Geometry instance rather than
      // the crane's.
      this.craneOutline = new MapGeometryEntity(entityLayer.Map, null, this)
      {
        Geometry = crane.BodyVisual.OutlineGeometry.Clone(),
        Stroke = this.craneBrush,
        Thickness = 2,
      };
      entityLayer.AddVisual(this.craneOutline);

      this.boomOutline = new MapGeometryEntity(entityLayer.Map, null, this)
      {
        Geometry = crane.CraneBoom.BodyVisual.OutlineGeometry.Clone(),
        Stroke = this.boomBrush,
        Thickness = 2,
      };
      entityLayer.AddVisual(this.boomOutline);

      this.hookEntities = new MapTextGroupEntity(entityLayer.Map, null, null);
      // Copies the colour value at construction, so unlike the entities that share craneBrush, the
      // hook text does not change colour when HandleConfigChanged updates the brush.
      this.hookEntities.Text.Color = this.craneBrush.Color;
      this.hookEntities.Text.Size = 10;
      this.hookEntities.Symbol = new Symbol 
      { 
        SymbolType = EntitySymbolType.Star,
        Size = 5,
        Stroke = this.craneBrush,
      };
      this.AddMapEntity(this.hookEntities);

      // Runs before the crane field is set, so an UpdateLayer reached during this call finds crane
      // null and draws nothing.
      this.FromXElement(configElement);

      this.crane = crane;
      // Subscribed only after every entity is built and the crane stored, which both handlers
      // depend on.
      crane.StateChanged += new EventHandler<EventArgs>(OnStateChanged);
      crane.ConfigChanged += new EventHandler<EventArgs>(OnConfigChanged);
    }

    /// <summary>
    /// Runs HandleConfigChanged on the dispatcher and discards any exception it throws; a sender
    /// that is not a Crane becomes null, which HandleConfigChanged ignores.
    /// </summary>
    private void OnConfigChanged(object sender, EventArgs e)
    {
      this.dispatcher.InvokeWithoutBlocking(() =>
      {
        try
        {
          Crane crane = sender as Crane;
          HandleConfigChanged(crane);
        }
        catch { }
      });
    }

    /// <summary>
    /// Throttles redraws by system time: with lastUpdateTime at 10.0 s, an event at 10.3 s is
    /// dropped, while one at 10.5 s triggers a render and moves lastUpdateTime to 10.5 s.
    /// </summary>
    private void OnStateChanged(object sender, EventArgs e)
    {
      TimeSpan now = TimeController.SystemNow;
      if (now >= (lastUpdateTime + UpdateInterval))
      {
        this.lastUpdateTime = now;
        this.InvokeRender();
      }
    }

    /// <summary>
    /// Hands UpdateLayer to the dispatcher; exceptions from it are discarded and the finally block
    /// resets pending either way.
    /// </summary>
    private void InvokeRender()
    {
      if (!this.pending)
      {
        this.dispatcher.InvokeWithoutBlocking(() =>
        {
          try
          {
            UpdateLayer();
          }
          catch { }
          finally
          {
            this.pending = false;
          }
        });
      }
    }

    /// <summary>
    /// Geometry is replaced with a fresh clone whenever the stored reference differs from the
    /// model's. Brushes are updated in place rather than replaced, so every entity holding them
    /// picks up the new colour.
    /// </summary>
    private void HandleConfigChanged(Crane item)
    {
      if (item != null)
      {
        this.entityLayer.LayerName = item.Name;

        if (this.craneOutline.Geometry != item.BodyVisual.OutlineGeometry)
        {
          this.craneOutline.Geometry = item.BodyVisual.OutlineGeometry.Clone();
        }

        if (this.boomOutline.Geometry != item.CraneBoom.BodyVisual.OutlineGeometry)
        {
          this.boomOutline.Geometry = item.CraneBoom.BodyVisual.OutlineGeometry.Clone();
        }

        this.symbolEntity.Label = item.Name;

        this.craneBrush.Color = item.BodyVisual.Color;
        this.boomBrush.Color = item.CraneBoom.BodyVisual.Color;

        this.entityLayer.Render();
      }
    }

    /// <summary>
    /// Moves the entities to the crane's current projected positions and renders. Body and boom are
    /// each updated only when their projected position is valid, so an invalid position leaves that
    /// part where it was last drawn.
    /// </summary>
    public override void UpdateLayer()
    {
      Crane crane = this.crane;

      if (crane != null)
      {
        if (crane.RotationPointPosition != null && crane.RotationPointPosition.Projected2D.IsValid)
        {
          Point mapOrigin = Projection.ProjectToMap(crane.RotationPointPosition.Projected2D);
          this.symbolEntity.Origin = mapOrigin;
          this.craneOutline.Origin = mapOrigin;

          // Combines a vertical flip (Y scaled by -1) with a rotation by the crane's grid heading
          // in degrees.
          craneOutline.TransformMatrix = MapEntity.CreateScaleMatrix(1, -1) *
            MapEntity.CreateRotationMatrix(crane.GridHeading.DecimalDegrees);
        }

        if (crane.CraneBoom.Projected2D != null && crane.CraneBoom.Projected2D.IsValid)
        {
          Point mapOrigin = Projection.ProjectToMap(crane.CraneBoom.Projected2D);
          this.boomOutline.Origin = mapOrigin;

          // Scales the boom outline's Y by the cosine of pitch, so 0° keeps full size, 60° gives
          // 0.5 and 90° collapses it to zero; it is negated like the body outline.
          double scaleY = Math.Cos(crane.CraneBoom.Pitch.Radians);
          boomOutline.TransformMatrix = 
            MapEntity.CreateScaleMatrix(1, -scaleY) *
            MapEntity.CreateRotationMatrix(crane.CraneBoom.GridHeading.DecimalDegrees);
        }

        // Rebuilt from scratch on each update, with one label per sheave at its projected
        // position; unlike body and boom, sheave positions are not checked for validity.
        List<MapText> texts = new List<MapText>();
        foreach (CraneSheave sheave in crane.CraneBoom.CraneSheaves)
        {
          Point mapOrigin = Projection.ProjectToMap(sheave.Projected2D);
          texts.Add(new MapText { MapOrigin = mapOrigin, Text = sheave.Name });
        }
        this.hookEntities.TextItems = texts;

        this.entityLayer.Render();
      }
    }

    public override void Dispose()
    {
      // Removal with new delegate instances works because delegates compare equal by target and
      // method.
      this.crane.StateChanged -= new EventHandler<EventArgs>(OnStateChanged);
      this.crane.ConfigChanged -= new EventHandler<EventArgs>(OnConfigChanged);
      base.Dispose();
    }
  }
}
