using HelixToolkit.Wpf.SharpDX;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Tubes;
using ElleVo.Maps3DX.Gpu;
using ElleVo.Maps3DX.Other3DControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using ElleVo.Maps3DX.Core;

namespace ElleVo.Maps3DX.Tubes;

/// <summary>
/// Represents a tube which defines a path.
/// </summary>
public class TubeControl3DX : MeshGeometryModel3D, ILodControl3DX, IFloatingOriginScaleControl
{
  #region Public members

  /// <summary>
  /// Initializes a new instance of the <see cref="TubeControl3DX"/> class.
  /// </summary>
  /// <param name="map">Map</param>
  /// <param name="path">Path through which we build a tube.</param>
  /// <param name="diameter">Tube diameter.</param>
  /// <param name="color">Tube color.</param>
  public TubeControl3DX(
    MapControl3DX map,
    IEnumerable<Point3D> path,
    double diameter,
    Color color)
  {
    Map = map;
    pathData = new PathData(path);
    Diameter = diameter;
    UpdateBoundingBox();
    this.color = color;
    UpdateMaterial();
  }

  /// <summary>
  /// Map to which the control is attached.
  /// </summary>
  public MapControl3DX Map { get; }

  /// <summary>
  /// Transform from this control local coordinates to real world coordinates.
  /// </summary>
  public Transform3D ToRealWorldTransform { get; private set; } = Transform3D.Identity;

  /// <summary>
  /// Tube diameter.
  /// </summary>
  public double Diameter { get; private set; }

  /// <summary>
  /// Tube color.
  /// </summary>
  public Color Color
  {
    get => color;
    set
    {
      if (color == value)
        return;

      color = value;
      UpdateMaterial();
    }
  }

  /// <summary>
  /// Tube bounding box.
  /// </summary>
  public BoundingBox BoundingBox { get; private set; }

  /// <summary>
  /// This event is raised when the tube's BoundingBox is changed (due to change in shape or size).
  /// </summary>
  public event EventHandler PositionOrShapeChanged;

  /// <summary>
  /// Returns True.
  /// </summary>
  public bool RequiresBackgroundDataProcessing => true;

  /// <summary>
  /// Explicit override of the tube's <see cref="MeshGeometryModel3D.Material"/>. Used when a MapLayer is
  /// used for semi-transparent self-intersecting objects.
  /// </summary>
  public Color? MaterialColorOverride
  {
    get => materialColorOverride;
    set
    {
      if (materialColorOverride == value)
        return;

      materialColorOverride = value;
      UpdateMaterial();
    }
  }

  /// <summary>
  /// Explicit override of the tube's <see cref="MeshGeometryModel3D.Material"/>. Used when a MapLayer is
  /// used for semi-transparent self-intersecting objects.
  /// </summary>
  public double? MaterialOpacityOverride
  {
    get => materialOpacityOverride;
    set
    {
      if (materialOpacityOverride == value)
        return;

      materialOpacityOverride = value;
      UpdateMaterial();
    }
  }

  /// <summary>
  /// Returns a copy of the list of points in real world representing the shape.
  /// </summary>
  /// <returns></returns>
  public IList<Point3D> GetCurrentPath() => pathData.Points.ToArray();

  /// <summary>
  /// Modifies the control, giving it a new path instead of the one it already has. If the
  /// real world position of the control changed and the new path and diameter are the
  /// same as the old ones, this call will have no effect.
  /// </summary>
  /// <param name="points">Points through which we build a tube.</param>
  /// <param name="diameter">Tube diameter.</param>
  public void SetNewPathAndDiameter(IEnumerable<Point3D> points, double diameter)
  {
    var pathIsTheSame = pathData.IsSamePath(points);
    // Below double.Epsilon this is effectively an exact-equality test.
    var diameterIsTheSame = Math.Abs(Diameter - diameter) < double.Epsilon;

    if (pathIsTheSame && diameterIsTheSame)
      return;

    pathData = new PathData(points);
    Diameter = diameter;

    UpdateBoundingBox();
    // Only the bounding box is updated here. The mesh is rebuilt by the next background
    // level-of-detail pass.
    Map.SetLodControlsBackgroundUpdateNeeded();
    PositionOrShapeChanged?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Updates the bounding box according to path and diameter.
  /// </summary>
  private void UpdateBoundingBox()
  {
    if (pathData.BoundingBox.IsUndefined)
    {
      BoundingBox = BoundingBox.Undefined;
      return;
    }

    // The box is grown by the radius on every side. For example, diameter 4 adds 2 to each max and
    // subtracts 2 from each min.
    var r = Diameter / 2;

    var minXReal = pathData.BoundingBox.MinX - r;
    var minYReal = pathData.BoundingBox.MinY - r;
    var minZReal = pathData.BoundingBox.MinZ - r;

    BoundingBox = new BoundingBox(minXReal, pathData.BoundingBox.MaxX + r, minYReal, pathData.BoundingBox.MaxY + r,
      minZReal, pathData.BoundingBox.MaxZ + r);
  }

  /// <summary>
  /// Update the tube's <see cref="MeshGeometryModel3D.Material"/>.
  /// </summary>
  private void UpdateMaterial()
  {
    // The override colour replaces the base colour. The opacity override then replaces the alpha
    // of whichever colour was chosen.
    var materialColor = MaterialColorOverride ?? color;
    if (materialOpacityOverride != null)
      materialColor = materialColor.WithAlpha(materialOpacityOverride.Value);

    Material = new DiffuseMaterial()
    {
      DiffuseColor = materialColor.ToColor4()
    };
  }

  #endregion
  #region ILodControl3DX realization

  /// <summary>
  /// Update the control according to the ILodControl3DX pattern.
  /// </summary>
  /// <param name="cameraPositionRealWorld">Camera position in real world coordinates.</param>
  /// <param name="frustumRealWorld">View frustum in real world coordinates.</param>
  public void UpdateLevelOfDetail(Point3D cameraPositionRealWorld, Frustum frustumRealWorld)
  {
    // Pixel length of the map diagonal, used to scale the allowed simplification error. For
    // example, 1920 x 1080 gives about 2203. The value falls back to 4000 when it is NaN, for
    // example before the map has been laid out.
    lastMapDiagonalPixels = Maps3DXDataUtilities.NaNReplace(
      Math.Sqrt(
        Maps3DXDataUtilities.Pow2(Map.ActualWidth) + Maps3DXDataUtilities.Pow2(Map.ActualHeight)
      ), 4000);

    // The mesh is built in the background and only installed here. Reading the field once keeps
    // the check and the swap on the same object.
    var update = pendingGeometryUpdate;
    if (update == null || Geometry == update.Mesh)
      return;

    Geometry = update.Mesh;
    // Clearing the field lets the next background pass build a new mesh, because on a dedicated
    // GPU that pass is skipped while an update is pending.
    pendingGeometryUpdate = null;

    // Mesh vertices are stored relative to the path's bounding-box centre, so this offset turns
    // them back into real-world positions.
    ToRealWorldTransform = new TranslateTransform3D(update.RelativeOffset.X, update.RelativeOffset.Y, update.RelativeOffset.Z);
    AdjustTransformToCameraLocalCoordinates();
  }

  /// <summary>
  /// Update the control according to the ILodControl3DX pattern.
  /// </summary>
  /// <param name="cameraPositionRealWorld">Camera position in real world coordinates.</param>
  /// <param name="frustumRealWorld">View frustum in real world coordinates.</param>
  public void UpdateLevelOfDetailProcessDataInBackground(Point3D cameraPositionRealWorld, Frustum frustumRealWorld)
  {
    // No need for higher detail.
    if (GpuType.IsDedicatedGpu && pendingGeometryUpdate != null)
      return;

    // A null result (camera state unusable or fewer than two points) keeps any update that is
    // already pending instead of dropping it.
    pendingGeometryUpdate = GenerateSimplifiedMesh(cameraPositionRealWorld, frustumRealWorld) ?? pendingGeometryUpdate;
  }

  /// <summary>
  /// Set transform to camera local coordinates.
  /// </summary>
  public void AdjustTransformToCameraLocalCoordinates()
  {
    // Order matters. The local-to-real-world offset is applied first, then the map's
    // real-world-to-camera transform.
    Transform = new MatrixTransform3D(ToRealWorldTransform.Value * Map.RealWorldToCameraTransform.Value);
  }

  private PendingGeometryUpdate GenerateSimplifiedMesh(Point3D cameraPositionRealWorld,
    Frustum frustumRealWorld)
  {
    // The field is read once so that a concurrent SetNewPathAndDiameter cannot mix two paths
    // within one pass. The per-node arrays in this PathData are overwritten on every pass.
    var data = pathData;
    if (data.Points.Length < 2)
      return null;

    data.IncludedNode.SetAll(false);

    // Precalculate things used multiple times.
    var distanceToNear = cameraPositionRealWorld.SignedDistanceTo(frustumRealWorld.Near);
    // The camera is expected on the negative side of the near plane. A zero, positive or NaN
    // distance gives no new mesh.
    if (double.IsNaN(distanceToNear) || distanceToNear >= 0.0) // Behind camera or plane is undefined.
      return null;
    distanceToNear = -distanceToNear;
    var distanceToFar = cameraPositionRealWorld.SignedDistanceTo(frustumRealWorld.Far);
    // The far plane must lie beyond the near plane; otherwise the frustum is unusable and no mesh
    // is produced.
    if (double.IsNaN(distanceToFar) || distanceToFar <= distanceToNear) // Beyond far or plane is undefined.
      return null;

    for (var index = 0; index < data.Points.Length; index++)
    {
      var point = data.Points[index];

      // With a dedicated GPU every node is treated as 100 away. Every visible node then gets step
      // 1 and an error of 100 / diagonal.
      double distanceToPoint = 100.0;
      if (!GpuType.IsDedicatedGpu)
      {
        // View distance
        distanceToPoint = Math.Abs(Point3DExtensions.DistanceTo(point, cameraPositionRealWorld));
      }

      // Find max error according to view distance (pixels) and diagonal (for adaptation for
      // different map sizes).
      data.NodeMaxError[index] = (float)Math.Min(10, distanceToPoint / lastMapDiagonalPixels);

      // Determine if the tube Node is currently in the frustum.
      var radius = Diameter / 2.0;
      var behindFrustumPlanes = BehindFrustumPlanes.None;

      // Adding the radius means a node counts as behind a plane only when its whole cross-section
      // is behind it, so tubes touching the view edge are kept.
      if (point.SignedDistanceTo(frustumRealWorld.Near) + radius <= 0.00000)
        behindFrustumPlanes |= BehindFrustumPlanes.Near;

      if (point.SignedDistanceTo(frustumRealWorld.Far) + radius <= 0.00000)
        behindFrustumPlanes |= BehindFrustumPlanes.Far;

      if (point.SignedDistanceTo(frustumRealWorld.Left) + radius <= 0.00000)
        behindFrustumPlanes |= BehindFrustumPlanes.Left;

      if (point.SignedDistanceTo(frustumRealWorld.Right) + radius <= 0.00000)
        behindFrustumPlanes |= BehindFrustumPlanes.Right;

      if (point.SignedDistanceTo(frustumRealWorld.Top) + radius <= 0.00000)
        behindFrustumPlanes |= BehindFrustumPlanes.Top;

      if (point.SignedDistanceTo(frustumRealWorld.Bottom) + radius <= 0.00000)
        behindFrustumPlanes |= BehindFrustumPlanes.Bottom;

      data.BehindFrustumPlanes[index] = behindFrustumPlanes;

      // Determine how many vertices are used per circle.
      if (behindFrustumPlanes != BehindFrustumPlanes.None)
        data.NodeGenerationStep[index] = 127; // Totally culled.
      else if (distanceToPoint < 300.0)
        // Closer - more vertices.
        data.NodeGenerationStep[index] = 1;
      else if (distanceToPoint < 1000.0)
        data.NodeGenerationStep[index] = 2;
      else if (distanceToPoint < 3000.0)
        data.NodeGenerationStep[index] = 3;
      else
        // Further - less vertices.
        data.NodeGenerationStep[index] = 4;
    }

    //
    // Generate path simplification.
    //

    RamerDouglasPeuckerPolyline3DSimplification(data, 0, data.Points.Length - 1);

    //
    // Process remaining nodes.
    //

    // New Node indices.
    var pathRelativePoints = new List<Point3D>();
    var indices = new List<int>();

    for (var index = 0; index < data.Points.Length; index++)
    {
      if (!data.IncludedNode[index])
        continue;

      pathRelativePoints.Add(new Point3D(
        data.Points[index].X - data.RelativeOffsetForMesh.X,
        data.Points[index].Y - data.RelativeOffsetForMesh.Y,
        data.Points[index].Z - data.RelativeOffsetForMesh.Z));
      indices.Add(index);
    }

    if (pathRelativePoints.Count == 2 && pathRelativePoints.First() == pathRelativePoints.Last())
      // WORKAROUND
      // if first and last path points were the same, the function for mesh generation would generate a mesh containing 1
      // vertex only
      pathRelativePoints[1] = new Point3D(pathRelativePoints[1].X, pathRelativePoints[1].Y, pathRelativePoints[1].Z + 1E-5);

    // Create simplified mesh.

    // Get vertices from the Points.
    var vertices = TubeMeshGenerationFromPoints
      .CreateTubeMeshPoints(pathRelativePoints, Diameter);

    // Prepare a mesh geometry.
    var meshGeometry = new MeshGeometry3D
    {
      Positions = vertices
    };

    // Generate tube triangles.
    var triangleIndices = new IntCollection();
    for (var index = 0; index < pathRelativePoints.Count - 1; index++)
    {
      int circleStep;

      // A segment whose two ends differ in plane visibility, and every segment on a dedicated GPU,
      // uses full circle detail. When both ends match, the finer step of the two is used.
      if (!GpuType.IsDedicatedGpu && data.BehindFrustumPlanes[indices[index]] ==
          data.BehindFrustumPlanes[indices[index + 1]])
      {
        circleStep = Math.Min(data.NodeGenerationStep[indices[index]],
          data.NodeGenerationStep[indices[index + 1]]);
        if (circleStep > TubeMeshGenerationFromPoints.VertexCountPerCircle)
          continue;
      }
      else
      {
        circleStep = 1;
      }

      // Create triangles to connect Nodes.
      for (var step = 0; step < TubeMeshGenerationFromPoints.VertexCountPerCircle; step += circleStep)
      {
        // Circle i occupies vertices i * VertexCountPerCircle onward, one circle per kept node in
        // order. The modulo closes the ring: with 16 per circle, step 15 and circleStep 1 on
        // circle 2 give v1 = 32.
        var v0 = index * TubeMeshGenerationFromPoints.VertexCountPerCircle + step;
        var v1 = index * TubeMeshGenerationFromPoints.VertexCountPerCircle + (step + circleStep) %
          TubeMeshGenerationFromPoints.VertexCountPerCircle;
        var v2 = (index + 1) * TubeMeshGenerationFromPoints.VertexCountPerCircle + step;
        var v3 = (index + 1) * TubeMeshGenerationFromPoints.VertexCountPerCircle +
                 (step + circleStep) % TubeMeshGenerationFromPoints.VertexCountPerCircle;

        // Two triangles per quad between neighbouring circles. Their winding must stay consistent
        // so that normals and face culling agree across the tube.
        triangleIndices.Add(v0);
        triangleIndices.Add(v2);
        triangleIndices.Add(v1);

        triangleIndices.Add(v1);
        triangleIndices.Add(v2);
        triangleIndices.Add(v3);
      }
    }

    meshGeometry.TriangleIndices = triangleIndices;
    meshGeometry.UpdateMeshNormals();

    return new PendingGeometryUpdate(meshGeometry, data.RelativeOffsetForMesh);
  }

  private static void RamerDouglasPeuckerPolyline3DSimplification(PathData data, int startIndex, int endIndex)
  {
    // Always include start and end.
    if (startIndex + 1 >= endIndex)
    {
      data.IncludedNode[startIndex] = true;
      data.IncludedNode[endIndex] = true;
      return;
    }

    double maxDistance = 0;
    int maxIndex = -1;

    var startPoint = data.Points[startIndex];
    var endPoint = data.Points[endIndex];

    var line = endPoint - startPoint;
    var lineLenghtSquared = line.LengthSquared;

    for (var index = startIndex + 1; index < endIndex; index++)
    {
      var point = data.Points[index];

      var pointRelative = point - startPoint;

      // Orthogonal projection of point to line from start to end.
      var projection = lineLenghtSquared > 0 ? startPoint + ((pointRelative.X * line.X + pointRelative.Y * line.Y + pointRelative.Z * line.Z) /
                                     lineLenghtSquared) * line : startPoint;

      // Distance of point to the line.
      var distance = Point3DExtensions.DistanceTo(point, projection);
      var distanceFromStart = Point3DExtensions.DistanceTo(projection, startPoint);
      var distanceFromEnd = Point3DExtensions.DistanceTo(projection, endPoint);

      // Projection falls outside - segment end distance to the point is the error.
      if (distanceFromStart + distanceFromEnd > line.Length * (1 + 1E-7))
        distance = Math.Min(Point3DExtensions.DistanceTo(point, startPoint), Point3DExtensions.DistanceTo(point, endPoint));

      if (distance > maxDistance)
      {
        maxDistance = distance;
        // Record the index of the max element.
        maxIndex = index;
      }
    }

    // Not visible or is within error, just add end points.
    if (maxIndex < 0 || maxDistance <= data.NodeMaxError[maxIndex])
    {
      data.IncludedNode[startIndex] = true;
      data.IncludedNode[endIndex] = true;
      return;
    }

    // maxIndex is the end of the first half and the start of the second, so it is always kept.
    RamerDouglasPeuckerPolyline3DSimplification(data, startIndex, maxIndex);
    RamerDouglasPeuckerPolyline3DSimplification(data, maxIndex, endIndex);
  }

  /// <summary>
  /// Create a new helper model, which can be added to this model as a
  /// child (std control is limited to only 1 mesh), which can then be used
  /// as an indication that the model is selected. It is set to be clickable but
  /// transparent, so it can be used also for this purpose.
  /// </summary>
  /// <returns>Helper model.</returns>
  public IFloatingOriginScaleControl GenerateSelectionIndicator()
  {
    // A separate PathData is used so that this call does not overwrite the per-node arrays that
    // the level-of-detail pass fills.
    var data = new PathData(pathData.Points);
    if (data.Points.Length < 2)
      return null;

    data.IncludedNode.SetAll(false);

    // Example: a diameter of 2 gives an allowed error of 0.1 and an indicator diameter of (2 +
    // 0.1) * 1.4 = 2.94.
    var distanceDetailError = (float)(Diameter * 0.05); // in meters

    // In real world coordinates, slightly bigger than the Tube, so it never intersects the main one.
    var pathDiameterWithEpsilon = (Diameter + distanceDetailError) * 1.4;

    for (var index = 0; index < data.Points.Length; index++)
    {
      // Distance in real world coordinates.
      data.NodeMaxError[index] = distanceDetailError;
      // The same coarse step is used on every node, independent of the camera.
      data.NodeGenerationStep[index] = 3; // Second coarsest an all indicators + all other scene geometry is culled.
    }

    RamerDouglasPeuckerPolyline3DSimplification(data, 0, data.Points.Length - 1);

    // New Node indices.
    var pathRelativePoints = new List<Point3D>();
    var indices = new List<int>();

    for (var index = 0; index < data.Points.Length; index++)
    {
      if (!data.IncludedNode[index])
        continue;

      pathRelativePoints.Add(new Point3D(
        data.Points[index].X - data.RelativeOffsetForMesh.X,
        data.Points[index].Y - data.RelativeOffsetForMesh.Y,
        data.Points[index].Z - data.RelativeOffsetForMesh.Z));
      indices.Add(index);
    }

    if (pathRelativePoints.Count < 2)
      return null;

    if (pathRelativePoints.Count == 2 && pathRelativePoints.First() == pathRelativePoints.Last())
      // WORKAROUND
      // if first and last path points were the same, the function for mesh generation would generate a mesh containing 1
      // vertex only
      pathRelativePoints[1] = new Point3D(pathRelativePoints[1].X, pathRelativePoints[1].Y, pathRelativePoints[1].Z + 1E-5);

    // Make a tube from these Points a little bit larger than the Tube.
    var vertices = TubeMeshGenerationFromPoints
      .CreateTubeMeshPoints(pathRelativePoints, pathDiameterWithEpsilon);

    var lineBuilder = new LineBuilder();

    // Generate tube lines.
    for (var index = 0; index < pathRelativePoints.Count - 1; index++)
    {
      // Lines run only at every circleStep-th vertex, joining the same ring position on
      // neighbouring circles.
      var circleStep = data.NodeGenerationStep[indices[index]];

      for (var step = 0; step < TubeMeshGenerationFromPoints.VertexCountPerCircle; step += circleStep)
      {
        var v0 = index * TubeMeshGenerationFromPoints.VertexCountPerCircle + step;
        var v1 = (index + 1) * TubeMeshGenerationFromPoints.VertexCountPerCircle + step;

        lineBuilder.AddLine(vertices[v0], vertices[v1]);
      }
    }

    // Generate longitudinal lines at the start and end.
    for (var index = 0; index < pathRelativePoints.Count; index += pathRelativePoints.Count - 1)
    {
      var circleStep = data.NodeGenerationStep[indices[index]];

      for (var step = 0; step < TubeMeshGenerationFromPoints.VertexCountPerCircle; step += circleStep)
      {
        var v0 = index * TubeMeshGenerationFromPoints.VertexCountPerCircle + step;
        var v1 = index * TubeMeshGenerationFromPoints.VertexCountPerCircle +
                 (step + circleStep) % TubeMeshGenerationFromPoints.VertexCountPerCircle;

        lineBuilder.AddLine(vertices[v0], vertices[v1]);
      }
    }

    // The indicator's vertices are relative to the same bounding-box centre as the tube, so the
    // same offset places them.
    var transform = new TranslateTransform3D(
      data.RelativeOffsetForMesh.X, data.RelativeOffsetForMesh.Y, data.RelativeOffsetForMesh.Z);

    var model = new LineGeometryModel3D()
    {
      Geometry = lineBuilder.ToLineGeometry3D(),
      Color = Maps3DXUtilities.SelectionIndicatorColor,
    };

    // Create a wrapper for the selection indicator.
    return new SimpleFloatingOriginScaleControl(Map, model, transform);
  }

  Transform3D IFloatingOriginScaleControl.Transform
  {
    get => Transform;
    set => Transform = value;
  }

  #endregion
  #region Internal types

  private class PendingGeometryUpdate
  {
    public PendingGeometryUpdate(MeshGeometry3D mesh, Point3D relativeOffset)
    {
      Mesh = mesh;
      RelativeOffset = relativeOffset;
    }

    public MeshGeometry3D Mesh { get; }
    public Point3D RelativeOffset { get; }
  }

  /// <summary>
  /// Stores info about the tube Nodes (Point, LoD level, visibility).
  /// </summary>
  private class PathData
  {
    public PathData(IEnumerable<Point3D> points)
    {
      Points = points.ToArray();

      // An empty path has no extent, so the box is left undefined.
      if (Points.Any())
      {
        var minX = Points.Min(p => p.X);
        var minY = Points.Min(p => p.Y);
        var minZ = Points.Min(p => p.Z);

        BoundingBox = new BoundingBox(minX, Points.Max(p => p.X), minY, Points.Max(p => p.Y),
          minZ, Points.Max(p => p.Z));
      }
      else
      {
        BoundingBox = BoundingBox.Undefined;
      }

      // Vertices are built relative to the box centre so that their coordinates stay small,
      // keeping GPU float precision near the tube.
      RelativeOffsetForMesh = new Point3D(
        (BoundingBox.MinX + BoundingBox.MaxX) / 2,
        (BoundingBox.MinY + BoundingBox.MaxY) / 2,
        (BoundingBox.MinZ + BoundingBox.MaxZ) / 2);

      NodeMaxError = new float[Points.Length];
      NodeGenerationStep = new sbyte[Points.Length];
      BehindFrustumPlanes = new BehindFrustumPlanes[Points.Length];
      IncludedNode = new BitArray(Points.Length);
    }

    public Point3D[] Points { get; }
    public BoundingBox BoundingBox { get; }
    public Point3D RelativeOffsetForMesh { get; }
    public float[] NodeMaxError { get; }
    public sbyte[] NodeGenerationStep { get; }
    public BehindFrustumPlanes[] BehindFrustumPlanes { get; }
    public BitArray IncludedNode { get; }

    public bool IsSamePath(IEnumerable<Point3D> pointsToCompare)
    {
      if (pointsToCompare == null && Points == null)
        return true;

      // Paths of different length are never the same. Comparing with ElementAt enumerates the
      // incoming sequence again for each index.
      if (pointsToCompare == null || Points == null || pointsToCompare?.Count() != Points?.Length)
        return false;

      for (var index = 0; index < Points.Length; index++)
      {
        if (pointsToCompare.ElementAt(index) != Points.ElementAt(index))
          return false;
      }

      return true;
    }
  }

  /// <summary>
  /// Each value is a separate bit, so one node can be behind several planes at once. None means the
  /// node is inside all six.
  /// </summary>
  [Flags]
  private enum BehindFrustumPlanes : byte
  {
    None = 0,
    Near = 1,
    Far = 2,
    Left = 4,
    Right = 8,
    Top = 16,
    Bottom = 32,
  }

  #endregion
  #region Private fields

  private Color? materialColorOverride;
  private double? materialOpacityOverride;

  private Color color;
  private PathData pathData;
  private PendingGeometryUpdate pendingGeometryUpdate;

  /// <summary>
  /// The starting value matches the NaN fallback used before the first level-of-detail update.
  /// </summary>
  private double lastMapDiagonalPixels = 4000;

  #endregion
}
