/*
 * Measures between two points picked by left double-click on the 3D map. The state field steps
 * from Point1 to Point2 to Complete. Each pick hit-tests the viewport, and GetPosition turns the
 * hit into projected map coordinates. ProjectCenter then places a cross and a manipulator in view
 * space. Once both points are set, Process computes distances, slope, deltas and terrain values,
 * and DrawAllLines adds the helper arrows. Dragging an end with a modifier key repeats both steps
 * from the crosses' transforms, and a double-click after completion disposes everything and
 * reloads for a new measurement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Tools.ViewModels;
using ElleVo.Modules.Menu.Models;

using HelixToolkit.Wpf;


namespace ElleVo.Maps3D.Tools
{
  [Export(typeof(Tool))]
  public class MeasurementTool : Tool
  {
    /// <summary>
    /// Pick progress: FindPoint advances it and Dispose resets it to Point1.
    /// </summary>
    public enum State
    {
      Point1,
      Point2,
      Complete
    };

    /// <summary>
    /// Each manipulator targets its cross's translate transform, so dragging it moves that cross
    /// without changing the cross's Position.
    /// </summary>
    private CombinedManipulator manipEndA;
    private CombinedManipulator manipEndB;

    private CrossVisual3D crossEndA;
    private CrossVisual3D crossEndB;

    private AnnotatedArrow arrow1;
    private AnnotatedArrow deltaElevationArrow;
    private AnnotatedArrow gridDistArrow;

    /// <summary>
    /// Guards Load so the crosses, manipulators and context menu are built once until Dispose
    /// clears the flag.
    /// </summary>
    private bool isLoaded;

    private State state;

    public List<MenuItem<IEnumerable<Projected3D>>> MenuItems { get; } = new List<MenuItem<IEnumerable<Projected3D>>>();

    public MeasurementTool()
    {
      // drawAllLines starts false, so this toggle turns the helper arrows on by default.
      SetDrawAllLines();
    }

    /// <summary>
    /// Dispose sets this true and Load sets it false; while it is true and the state is not
    /// Complete, double-clicks are ignored.
    /// </summary>
    public bool Done { get; set; }

    public State MeasurementState => state;

    /// <summary>
    /// Ends are held in projected map coordinates with Z as elevation; ProjectCenter converts them
    /// to view space and its inverse converts them back.
    /// </summary>
    public Point3D Point1 { get; set; }
    public Point3D Point2 { get; set; }

    public Length Point1Altitude { get; set; }
    public Length Point2Altitude { get; set; }

    public Length GridDistance { get; set; }
    public Length TrueDistance { get; set; }

    public Length TerrainDistance { get; set; }
    public Length SlopeDistance { get; set; }

    public Length DeltaNorth { get; set; }
    public Length DeltaEast { get; set; }
    public Length DeltaElevation { get; set; }

    public Angle Slope { get; set; }

    //Added to show slope as a triangle in 3D
    public Point3D Point3 { get; set; }

    /// <summary>
    /// Yields only the ends that pass IsValid, so it returns zero, one or two points.
    /// </summary>
    public IEnumerable<Projected3D> Points
    {
      get
      {
        if (Point1.IsValid())
          yield return new Projected3D(Length.FromProjected2D(Point1.X), Length.FromProjected2D(Point1.Y), Length.FromElevation(Point1.Z));
        if (Point2.IsValid())
          yield return new Projected3D(Length.FromProjected2D(Point2.X), Length.FromProjected2D(Point2.Y), Length.FromElevation(Point2.Z));
      }     
    }

    public override void Load(Map3D map3d, object o1, object o2)
    {
      // The base Load always receives nulls, whatever is passed in o1 and o2.
      base.Load(map3d, null, null);

      Done = false;

      if (!isLoaded)
      {
        // Each cross adds itself to the viewport in its constructor.
        crossEndA = new CrossVisual3D(map3D);
        crossEndB = new CrossVisual3D(map3D);

        // End A
        manipEndA = new CombinedManipulator
        {
          TargetTransform = crossEndA.Transform,
          Position = new Point3D(0, 0, 0),
          Offset = new Vector3D(0, 0, 0.5),
          CanRotateX = false,
          CanRotateY = false,
          CanRotateZ = false
        };

        manipEndA.Bind(crossEndA);
        map3D.HelixViewport3D.Children.Add(manipEndA);

        // End B
        manipEndB = new CombinedManipulator
        {
          TargetTransform = crossEndB.Transform,
          Position = new Point3D(0, 0, 0),
          Offset = new Vector3D(0, 0, 0.5),
          CanRotateX = false,
          CanRotateY = false,
          CanRotateZ = false
        };

        manipEndB.Bind(crossEndB);
        map3D.HelixViewport3D.Children.Add(manipEndB);

        ContextMenu = new MeasurementContextMenuViewModel(this);

        isLoaded = true;
      }
    }

    /// <summary>
    /// After a completed measurement the tool is torn down and rebuilt, and execution falls through
    /// so this same click picks the new first point.
    /// </summary>
    public override void OnMouseDoubleClick(object source, MouseButtonEventArgs e)
    {
      if (e.ChangedButton != MouseButton.Left)
        return;

      if (state == State.Complete)
      {
        Dispose();
        Load(map3D, null, null);
      }
      else if (Done)
        return;

      FindPoint();
    }

    // Only moves the arrow ends while a modifier key is held.
    public override void OnMouseMove(object sender, MouseEventArgs e)
    {
      // Only a left-button drag with Shift, Ctrl or Alt held, and only once both ends exist,
      // re-reads the cross positions.
      if (e.LeftButton == MouseButtonState.Pressed)
      {
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftAlt))
        {
          if (state == State.Complete)
            OnManipChanged();
        }
      }
    }
    internal void FindPoint()
    {
      // The callback skips hits that are not meshes or not LodControlBase visuals. It stops at the
      // first LodControlBase hit even when GetPosition returns null, so nothing behind that hit is
      // tried.
      VisualTreeHelper.HitTest(map3D.HelixViewport3D, null, result =>
      {
        var meshResult = result as RayMeshGeometry3DHitTestResult;
        if (meshResult == null)
          return HitTestResultBehavior.Continue;

        LodControlBase control = meshResult.VisualHit as LodControlBase;
        if (control == null)
          return HitTestResultBehavior.Continue;

        Point3D? position = GetPosition(control, meshResult);
        if (!position.HasValue)
          return HitTestResultBehavior.Stop;

        // Determine the current state.
        if (state == State.Point1)
        {
          state = State.Point2;

          Point1 = position.Value;
          
          // The cross and manipulator live in view space, so the projected pick is transformed
          // before placing them.
          Point3D point = map3D.ProjectCenter.Transform(Point1);

          crossEndA.Position = point;
          manipEndA.Position = point;

          state = State.Point2;
        }
        else if (state == State.Point2)
        {
          Point2 = position.Value;

          Point3D point = map3D.ProjectCenter.Transform(Point2);

          crossEndB.Position = point;
          manipEndB.Position = point;

          state = State.Complete;
        }

        // Draw the measurement line.
        if (state == State.Complete)
        {
          // End A is re-read through its transform so that a drag made before the second pick is
          // carried into Point1.
          Point3D point1 = crossEndA.Transform.Transform(crossEndA.Position);

          GeneralTransform3D inverse = map3D.ProjectCenter.Inverse;
          Point1 = inverse.Transform(point1);

          Point3D point2 = map3D.ProjectCenter.Transform(Point2);

          // The arrow visual is created once and only updated after that, until Dispose clears it.
          if (arrow1 == null)
          {
            arrow1 = new AnnotatedArrow();
            var arrow = arrow1.Create(point1, point2, Colors.White, 0.1);
            map3D.HelixViewport3D.Children.Add(arrow);
          }
          else
            arrow1.Update(point1, point2);

          Process();
          DrawAllLines();
        }

        return HitTestResultBehavior.Stop;
      }, new PointHitTestParameters(Mouse.GetPosition(map3D.HelixViewport3D)));

    }

    /// <summary>
    /// Calculates the <see cref="Point3D"/> position on <see cref="TerrainControl"/>, <see cref="ModelControl"/> or <see cref="TubeControl"/> for a given <see cref="RayMeshGeometry3DHitTestResult"/>.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="meshResult"></param>
    /// <returns></returns>
    private Point3D? GetPosition(LodControlBase control, RayMeshGeometry3DHitTestResult meshResult)
    {
      if (control == null || meshResult == null)
        return null;

      // Model hits are local to the model, so they are rotated by the negative heading and offset
      // by the model's projected origin.
      if (control is ModelControl)
      {
        ModelControl modelControl = control as ModelControl;
        Point3D origin = modelControl.ProjectedPoint3D;

        MatrixTransform transform = new MatrixTransform(MatrixHelpers.CreateRotationMatrix(-modelControl.Heading.DecimalDegrees));
        var translatedPoint = transform.Transform(new Point(meshResult.PointHit.X, meshResult.PointHit.Y));

        double x = origin.X + translatedPoint.X;
        double y = origin.Y + translatedPoint.Y;

        return new Point3D(x, y, origin.Z + meshResult.PointHit.Z);
      }
      else if (control is TerrainControl)
      {
        TerrainControl terrainControl = control as TerrainControl;

        double x = meshResult.PointHit.X + terrainControl.Origin.X;
        double y = meshResult.PointHit.Y + terrainControl.Origin.Y;
        // Terrain height comes from grid interpolation at the hit's projected XY, not from the
        // hit's own Z.
        double z = terrainControl.Terrain.Grid.Interpolate(x, y);

        return new Point3D(x, y, z);
      }
      else if (control is TubeControl)
      {
        TubeControl tubeControl = control as TubeControl;

        double x = meshResult.PointHit.X + tubeControl.Origin.X;
        double y = meshResult.PointHit.Y + tubeControl.Origin.Y;

        double minDistance = double.MaxValue;

        Point point = new Point(x, y);

        double z = 0;

        // Z is taken from the path vertex nearest in XY; for example, a hit at (0,0) with vertices
        // (3,4,10) and (1,0,5) has distances 5 and 1, so Z is 5. An empty path leaves Z at 0.
        foreach (Point3D p3 in tubeControl.Path)
        {
          double distance = (point - new Point(p3.X, p3.Y)).Length;

          if (distance < minDistance)
          {
            minDistance = distance;
            z = p3.Z;
          }
        }

        return new Point3D(x, y, z);
      }

      // Hits on any other control type give no position.
      return null;
    }

    private void OnManipChanged()
    {
      // arrow1 exists only after a completed pick, so drags before that do nothing.
      if (arrow1 != null)
      {
        Point3D point1 = crossEndA.Transform.Transform(crossEndA.Position);
        Point3D point2 = crossEndB.Transform.Transform(crossEndB.Position);

        GeneralTransform3D inverse = map3D.ProjectCenter.Inverse;
        Point1 = inverse.Transform(point1);
        Point2 = inverse.Transform(point2); ;

        arrow1.Update(point1, point2);
        
        Process();
        DrawAllLines();

        if(ContextMenu != null)
          (ContextMenu as MeasurementContextMenuViewModel).Update();
      }
    }

    private void Process()
    {
      Geographic2D startGeographic = new Projected2D(Point1.X, Point1.Y).ToGeographic2D();
      Geographic2D endGeographic = new Projected2D(Point2.X, Point2.Y).ToGeographic2D();

      Length h1 = Length.FromElevation(Point1.Z);
      Length h2 = Length.FromElevation(Point2.Z);

      Length trueDistance = Length.Invalid;
      Angle trueDegrees = Angle.Invalid;

      Point3D start = Point1;
      Point3D end = Point2;

            // The true distance is geodesic, computed on geographic coordinates, while
            // GridDistance below is the planar distance in projected XY.
            Geodesy.Instance.Working.Inverse(startGeographic, endGeographic, out trueDistance, out trueDegrees);

      TrueDistance = trueDistance;
      GridDistance = Length.FromProjected2D((new Point(start.X, start.Y) - new Point(end.X, end.Y)).Length);

      double horizontal = (new Vector(start.X, start.Y) - new Vector(end.X, end.Y)).Length;
      // For example, a rise of 3 over a horizontal distance of 4 gives atan(0.75), about 36.87°.
      // When both ends share XY, the division yields infinity or NaN.
      Slope = Angle.FromRadians(Math.Atan((end.Z - start.Z) / horizontal));

      SlopeDistance = Length.FromProjected2D((Point1 - Point2).Length);

      // Deltas are start minus end, that is, Point1 minus Point2.
      DeltaEast = Length.FromProjected2D(start.X - end.X);
      DeltaNorth = Length.FromProjected2D(start.Y - end.Y);

      DeltaElevation = Length.FromElevation(start.Z - end.Z);

      Point3D horizontalEnd = (start.Z > end.Z) ? start : end;
      // Point3 is the higher end lowered by the absolute elevation difference, giving the
      // right-angle corner used for the slope triangle.
      Point3 = Point3D.Add(horizontalEnd, new Vector3D(0, 0, Math.Abs(DeltaElevation.ElevationValue) * (-1)));
      
      // Only the first terrain control is used. Without terrain, the altitudes and TerrainDistance
      // keep their earlier values.
      if (map3D.LodControlsContainer.TerrainControlList != null && map3D.LodControlsContainer.TerrainControlList.Any())
      {
        TerrainControl control = map3D.LodControlsContainer.TerrainControlList.First();

        Point1Altitude = Length.FromElevation(Point1.Z - control.Terrain.Grid.Interpolate(Point1.X, Point1.Y));
        Point2Altitude = Length.FromElevation(Point2.Z - control.Terrain.Grid.Interpolate(Point2.X, Point2.Y));

        TerrainDistance = GetTerrainDistance();
      }
    }

    private Length GetTerrainDistance()
    {
      var distance = (Point1 - Point2).Length;

      double divisor = 1;
      // Lines of at most 100 m are sampled every 1 m. Longer ones use the smallest divisor from 2
      // that gives a cell of at most 10 m. For example, if one projected unit is one metre, 250
      // gives divisor 25 and a cell of 10, while 5000 runs out the loop and keeps 5000/99.
      double cellSize = distance > Length.FromMetres(100).Projected2DValue ? 0 : Length.FromMetres(1).Projected2DValue;

      if (cellSize == 0)
      {
        divisor = 2;

        for (; divisor < 100; divisor++)
        {
          cellSize = distance / divisor;

          if (cellSize <= Length.FromMetres(10).Projected2DValue)
            break;
        }
      }

      // The grid returns 3D samples along the straight line between the ends, and their segment
      // lengths are summed.
      var terrainPoints = map3D.LodControlsContainer.TerrainControlList.First().Terrain.Grid.Interpolate(new Point[] { new Point(Point1.X, Point1.Y), new Point(Point2.X, Point2.Y) }, cellSize);

      double length = 0;
      Point3D previous = new Point3D();

      if (terrainPoints != null)
      {
        foreach (var point in terrainPoints)
        {
          if (point == terrainPoints.First())
          {
            // The first sample only seeds previous, so n samples add n−1 segments.
            previous = point;
          }
          else
          {
            length += (point - previous).Length;
            previous = point;
          }
        }
      }

      return Length.FromDistance(length);
    }
    
    public void SetDrawAllLines()
    {
      // Each call flips the setting; DrawAllLines applies it.
      drawAllLines = !drawAllLines;
    }

    private bool drawAllLines = false;

    public void DrawAllLines()
    {
      // When on, two red arrows are drawn: a vertical one from the higher end down to Point3, and
      // a horizontal one from the lower end to Point3. The 0.001 offsets are applied only when the
      // arrows are created, not on updates.
      if (drawAllLines)
      {
        //Draw Delta Elevation Line
        //Delta Elevation arrow is drawn vertically, not from Start point to End point
        if (deltaElevationArrow == null)
        {
          deltaElevationArrow = new AnnotatedArrow();

          Point3D start = (Point1.Z > Point2.Z) ? Point1 : Point2;
          start.X += 0.001;  //Added to separate this point from the others (vertical correction)

          ModelVisual3D arrow = deltaElevationArrow.Create(map3D.ProjectCenter.Transform(start), map3D.ProjectCenter.Transform(Point3), Colors.Red, 0.1);

          map3D.HelixViewport3D.Children.Add(arrow);
        }
        else
          deltaElevationArrow.Update(map3D.ProjectCenter.Transform((Point1.Z > Point2.Z) ? Point1 : Point2), map3D.ProjectCenter.Transform(Point3));

        //Draw Grid Distance Line
        //Visually shows the horizontal map distance.
        if (gridDistArrow == null)
        {
          gridDistArrow = new AnnotatedArrow();

          Point3D start = (Point1.Z < Point2.Z) ? Point1 : Point2;
          start.Z += 0.001;  //Added to separate this point from the others (vertical correction)

          ModelVisual3D arrow = gridDistArrow.Create(map3D.ProjectCenter.Transform(start), map3D.ProjectCenter.Transform(Point3), Colors.Red, 0.1);

          map3D.HelixViewport3D.Children.Add(arrow);
        }
        else
          gridDistArrow.Update(map3D.ProjectCenter.Transform((Point1.Z < Point2.Z) ? Point1 : Point2), map3D.ProjectCenter.Transform(Point3));
      }
      else
      {
        // When off, any existing helper arrows are removed from the map and released.
        if(deltaElevationArrow != null)
        {
          deltaElevationArrow.Dispose(map3D);
          deltaElevationArrow = null;
        }

        if(gridDistArrow != null)
        {
          gridDistArrow.Dispose(map3D);
          gridDistArrow = null;
        }
      }
    }

    #region IDisposable
    public override void Dispose()
    {
      // The context menu is disposed only when the measurement is not complete.
      if (ContextMenu != null && state != State.Complete)
      {
        (ContextMenu as MeasurementContextMenuViewModel).Dispose();
        ContextMenu = null;
      }

      if (map3D != null)
      {
        if (arrow1 != null)
        {
          arrow1.Dispose(map3D);
          arrow1 = null;
        }
        if (deltaElevationArrow != null)
        {
          deltaElevationArrow.Dispose(map3D);
          deltaElevationArrow = null;
        }
        if (gridDistArrow != null)
        {
          gridDistArrow.Dispose(map3D);
          gridDistArrow = null;
        }
        if (manipEndA != null)
        {
          map3D.HelixViewport3D.Children.Remove(manipEndA);
          manipEndA = null;
        }
        if (manipEndB != null)
        {
          map3D.HelixViewport3D.Children.Remove(manipEndB);
          manipEndB = null;
        }
        if (crossEndA != null)
        {
          crossEndA.Dispose();
          crossEndA = null;
        }
        if (crossEndB != null)
        {
          crossEndB.Dispose();
          crossEndB = null;
        }
      }

      // Resetting these lets the next Load rebuild every visual and restart picking at Point1.
      base.Dispose();

      Done = true;
      isLoaded = false;
      state = State.Point1;
    }
    #endregion

    public void RegisterMenuItem(MenuItem<IEnumerable<Projected3D>> menuItem)
    {
      MenuItems.Add(menuItem);
    }
  }

  /// <summary>
  /// A lime-green marker made of two tubes: this visual forms the X arm and a child forms the Y
  /// arm. It adds itself to the viewport when constructed and removes itself in Dispose.
  /// </summary>
  public class CrossVisual3D : TubeVisual3D
  {
    private Map3D map3D;

    private TranslateTransform3D transform;

    private Point3D position;

    public CrossVisual3D(Map3D map3d)
    {
      map3D = map3d;

      Point3DCollection xArmPath = new Point3DCollection(2);
      xArmPath.Add(new Point3D(-1, 0, 0.0));
      xArmPath.Add(new Point3D(1, 0, 0.0));

      Path = xArmPath;
      Diameter = 0.05;
      ThetaDiv = 8;
      Material = new DiffuseMaterial(Brushes.LimeGreen);

      transform = new TranslateTransform3D(0, 0, 0);
      Transform = transform;

      Point3DCollection yArmPath = new Point3DCollection(2);
      yArmPath.Add(new Point3D(0, -0.5, 0));
      yArmPath.Add(new Point3D(0, 0.5, 0));

      // The child arm inherits the parent's transform, so moving the transform moves the whole cross.
      cross = new TubeVisual3D { Path = yArmPath, Diameter = 0.05, ThetaDiv = 8, Material = new DiffuseMaterial(Brushes.LimeGreen), Transform = Transform3D.Identity };
      Children.Add(cross);

      map3D.HelixViewport3D.Children.Add(this);
    }

    private TubeVisual3D cross { get; set; }

    /// <summary>
    /// The arms are rebuilt one unit long around the new position, in coordinates local to the
    /// translate transform, so the world position is Position plus that transform's offset.
    /// </summary>
    public Point3D Position
    {
      get => position;

      set
      {
        position = value;

        Point3DCollection xArmPath = new Point3DCollection(2);
        xArmPath.Add(new Point3D(position.X - 0.5, position.Y, position.Z));
        xArmPath.Add(new Point3D(position.X + 0.5, position.Y, position.Z + 0.0001));

        Path = xArmPath;

        Point3DCollection yArmPath = new Point3DCollection(2);
        yArmPath.Add(new Point3D(position.X, position.Y - 0.5, position.Z));
        yArmPath.Add(new Point3D(position.X, position.Y + 0.5, position.Z + 0.0001));

        cross.Path = yArmPath;
      }
    }

    #region IDisposable
    public void Dispose()
    {
      if (map3D != null)
      {
        Children.Remove(cross);
        map3D.HelixViewport3D.Children.Remove(this);
      }
    }
    #endregion
  }
}
