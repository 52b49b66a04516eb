/*
 * Map layer child that draws one Frame. It shows a CAD outline read from the file named in the
 * graphics config, placed and turned from the frame's state, plus one labelled circle per
 * reference point. The CAD file loads in the background and is attached on the constructing
 * thread's synchronization context. Render is called repeatedly to reposition everything.
 * UpdateConfig reacts to a changed file name or colour. Dispose removes the reference symbols
 * before the base disposes.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
  internal class FrameMapViewModel : MapEntityLayerChild<Frame>
  {
    /// <summary>
    /// Null until the first CAD load completes; UpdateFrame draws nothing until then.
    /// </summary>
    private LocalCadLayerEntity cadLayerEntity;
    /// <summary>
    /// One brush is shared by the outline and every symbol, so changing its Color in UpdateConfig
    /// recolours them all without rebuilding.
    /// </summary>
    private readonly SolidColorBrush layerBrush;
    private readonly Stack<MapLabeledSymbolEntity> referencePointSymbols;
    /// <summary>
    /// Set only after a load completes, so UpdateConfig called during a pending load requests the
    /// same file again.
    /// </summary>
    private string currentFileName;

    public FrameMapViewModel(MapEntityLayer entityLayer, Frame frame) : base(entityLayer, frame)
    {
      layerBrush = new SolidColorBrush(Value.Config.GraphicsConfig.Color);
      LoadCadFile(Value.Config.GraphicsConfig.Outline2DFileName);

      referencePointSymbols = new Stack<MapLabeledSymbolEntity>();
    }

    private void LoadCadFile(string fileName)
    {
      // A null file name loads nothing and leaves any current outline in place.
      if (fileName != null)
      {
        // Parses the file off the UI thread, then continues on the captured synchronization
        // context so the visual is added on the UI thread.
        Task.Run(() => TCadHelper.LoadFileAsync(fileName)).ContinueWith(t => { LoadCad(t.Result, fileName); },
          TaskScheduler.FromCurrentSynchronizationContext());
      }
    }

    private void LoadCad(ISpatialIndex<SpatialEntity<AutoCadEntity>> spatialIndex, string fileName)
    {
      // A failed or empty load leaves the previous outline untouched.
      if (spatialIndex == null)
      {
        return;
      }

      // remove last entity
      if (cadLayerEntity != null)
      {
        // Removes the old outline first so only one CAD visual stays on the layer.
        DeleteVisual(cadLayerEntity);
      }

      // create entity.
      cadLayerEntity = new LocalCadLayerEntity(MapEntityLayer.Map, spatialIndex, null)
      {
        UniqueName = Value, Foreground = layerBrush
      };

      // add to layer.
      AddVisual(cadLayerEntity);

      currentFileName = fileName;
    }

    public void UpdateConfig()
    {
      if (currentFileName != Value.Config.GraphicsConfig.Outline2DFileName)
      {
        LoadCadFile(Value.Config.GraphicsConfig.Outline2DFileName);
      }

      if (layerBrush.Color != Value.Config.GraphicsConfig.Color)
      {
        layerBrush.Color = Value.Config.GraphicsConfig.Color;
      }
    }

    public void Render()
    {
      UpdateFrame();

      UpdateReferencePoints();
    }

    private void UpdateFrame()
    {
      if (cadLayerEntity == null || Value?.State == null)
      {
        return;
      }

      // update point and rotation.
      var point = Value.State.Geographic3D.ToProjected2D();

      // Gamma is in degrees and is converted to radians before it is added to the Z rotation. For
      // example, gamma = 1.5 gives 1.5 / 180 × π ≈ 0.0262 rad.
      var gamma = Geodetics.Geodesy.Instance.Working.MeridianConvergence(Value.State.Geographic3D);
      // The point scale factor at the frame's position is passed to UpdateState together with the
      // position and rotations.
      var ratio = Geodetics.Geodesy.Instance.Working.PointScaleFactor(Value.State.Geographic3D);
      cadLayerEntity.UpdateState(point.Easting.Projected2DValue, point.Northing.Projected2DValue,
        Value.State.ZRotation.Radians + (gamma / 180 * Math.PI), Value.State.XRotation.Radians,
        Value.State.YRotation.Radians, ratio);
      cadLayerEntity.Render();
    }

    private void UpdateReferencePoints()
    {
      if (Value.Config.GraphicsConfig.ShowReferencePoints)
      {
        // ensure have correct number of symbols.
        var referencePoints = Value.ReferencePoints;
        // Symbols are only added or removed when the counts differ; otherwise the existing ones
        // are reused.
        if (referencePointSymbols.Count != referencePoints.Count)
        {
          // add new ones.
          while (referencePoints.Count > referencePointSymbols.Count)
          {
            // New symbols take the shared brush, so they follow colour changes like the outline.
            var entity = new MapLabeledSymbolEntity(MapEntityLayer.Map, null, null)
            {
              SymbolSize = 5d, SymbolType = EntitySymbolType.Circle, Stroke = layerBrush, LabelBrush = layerBrush
            };
            referencePointSymbols.Push(entity);
            AddVisual(entity);
          }

          // remove old ones.
          while (referencePointSymbols.Count > referencePoints.Count)
          {
            var entity = referencePointSymbols.Pop();
            DeleteVisual(entity);
          }
        }

        // populate with appropriate values and render.
        var index = 0;
        // Stack enumeration goes from most recently pushed to oldest; the index advances for
        // every symbol, so a point without state leaves only its own symbol as it was.
        foreach (var entity in referencePointSymbols)
        {
          var refPoint = Value.ReferencePoints[index];
          var state = refPoint.State;
          if (state != null)
          {
            entity.Label = refPoint.Name;
            // A point without state keeps its last label and position.
            entity.Origin = Projection.ProjectToMap(state.Geographic3D);
            entity.Render();
          }

          index++;
        }
      }

      // if not being rendered, remove existing symbols.
      else
      {
        // Hiding reference points deletes every symbol; they are recreated when the points are
        // shown again.
        while (referencePointSymbols.Any())
        {
          var entity = referencePointSymbols.Pop();
          DeleteVisual(entity);
        }
      }
    }

    /// <summary>
    /// Reference symbols are removed here before the base class disposes.
    /// </summary>
    public override void Dispose()
    {
      while (referencePointSymbols.Count > 0)
      {
        var entity = referencePointSymbols.Pop();
        DeleteVisual(entity);
      }

      base.Dispose();
    }
  }
}
