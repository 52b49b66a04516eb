/*
 * Shows a multi-level 3D model on the map, with at most one detail level as its child. The
 * constructor wraps each tile of the source levels in a ModelTileModel and shows the first one.
 * UpdateLevelOfDetail later swaps that child based on camera distance and frustum, using the
 * bounding sphere that the ModelPositioning setter derives. That setter also rebuilds the
 * real-world transform and combines it with Map.RealWorldToCameraTransform as it is at call time,
 * so the result goes stale if that transform changes without
 * AdjustTransformToCameraLocalCoordinates being called again. Color and opacity overrides are
 * stored here and pushed to whichever level is shown.
 */
using ElleVo.Maps3DX.Core;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.Gpu;
using ElleVo.Maps3DX.Other3DControls;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Color = System.Windows.Media.Color;
using BoundingBox = ElleVo.Maps3DX.Core.BoundingBox;

namespace ElleVo.Maps3DX.Models;

public class ModelControl3DX : GroupModel3D, ILodControl3DX, IFloatingOriginScaleControl
{
    /// <summary>
    /// Source levels; FilePath reads their ModelPath, and Dispose clears this reference.
    /// </summary>
    private ModelLevels? sourceModelLevels;
    /// <summary>
    /// One displayable model per source tile, in source order, indexed by the level field.
    /// </summary>
    private readonly ModelTileModel[] levels;
    private ModelPositioning modelPositioning;
    private Point3D lastCameraPosition;
    private Frustum lastCameraFrustum;
    private Color? materialColorOverride;
    private double? materialOpacityOverride;
    /// <summary>
    /// Index into levels of the shown child, or -1 when the model is outside the frustum and
    /// nothing is shown; it starts at 0 because the constructor adds levels[0].
    /// </summary>
    private int level = 0;

    public ModelControl3DX(MapControl3DX map, string modelPath, ModelPositioning modelPositioning)
        : this(map, ModelLevelsGenerator.GenerateLevels(modelPath), modelPositioning) { }

    public ModelControl3DX(MapControl3DX map, ModelLevels levelTiles, ModelPositioning modelPositioning)
    {
        sourceModelLevels = levelTiles;
        Map = map;
        levels = levelTiles.Select((Data.Models.ModelTile ml) =>
        {
            return new ModelTileModel(ml);

        }).ToArray<ModelTileModel>();
        // The setter computes bounds and transforms and stores the old value in
        // PreviousModelPositioning; the next line overwrites that, so both start equal.
        ModelPositioning = modelPositioning;
        PreviousModelPositioning = modelPositioning;
        // The first level is shown at once, which matches the initial level value of 0.
        base.Children.Add(levels.First());
    }

    public static async Task<ModelControl3DX?> CreateAsync(MapControl3DX map, string modelPath, ModelPositioning modelPositioning)
    {
        ModelLevels sourceModelLevels = await ModelLevelsGenerator.GenerateLevelsAsync(modelPath);
        return new ModelControl3DX(map, sourceModelLevels, modelPositioning);
    }

    public Transform3D ToRealWorldTransform { get; private set; }

    public bool RequiresBackgroundDataProcessing
    {
        get
        {
            return false;
        }
    }

    public MapControl3DX Map { get; }

    public event EventHandler? PositionOrShapeChanged;

    private double BoundingSphereRadius { get; set; }

    public BoundingBox BoundingBox { get; private set; }

    public ModelPositioning ModelPositioning
    {
        get
        {
            return modelPositioning;
        }
        set
        {
            // An equal value skips the recomputation and the PositionOrShapeChanged event.
            if (modelPositioning == value)
            {
                return;
            }
            PreviousModelPositioning = modelPositioning;
            modelPositioning = value;
            // Shifts the points enumerated from the last level's model-local box by the
            // positioning offset before they are measured.
            BoundingBox boundingBox = BoundingBox.FromPoints(levels.Last().BoundingBox.Select((Point3D p) =>
            {
                return (p.ToVector3() + modelPositioning.Offset.ToVector3()).ToPoint3D();
            }));
            // The radius is the farthest shifted point's distance from the model origin, times
            // Scale; e.g. a box from (-1,-1,0) to (1,1,2) with offset (0,0,-1) spans ±1 on each
            // axis, giving √3 ≈ 1.732, and Scale 2 makes it 3.464.
            BoundingSphereRadius = boundingBox.Select((Point3D p) =>
            {
                return p.ToVector3().Length();

            }).Max() * ModelPositioning.Scale;
            // The public BoundingBox is an axis-aligned cube around Location whose half-side is
            // the radius; with Location (10,20,0) and radius 3.464, X runs from 6.536 to 13.464.
            double minX = modelPositioning.Location.X - BoundingSphereRadius;
            double minY = modelPositioning.Location.Y - BoundingSphereRadius;
            double minZ = modelPositioning.Location.Z - BoundingSphereRadius;
            BoundingBox = new BoundingBox(minX, modelPositioning.Location.X + BoundingSphereRadius, minY, modelPositioning.Location.Y + BoundingSphereRadius, minZ, modelPositioning.Location.Z + BoundingSphereRadius);
            // This must be set before the next call, which combines it with the camera transform.
            ToRealWorldTransform = modelPositioning.ToTransformation3D();
            AdjustTransformToCameraLocalCoordinates();
            // Raised last, so handlers see the new bounds and transform.
            PositionOrShapeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public ModelPositioning? PreviousModelPositioning { get; private set; }

    public Color? MaterialColorOverride
    {
        get
        {
            return materialColorOverride;
        }
        set
        {
            Color? oldColor = materialColorOverride;
            Color? newColor = value;
            // The value changes only when nullness differs or both hold different colors; only the
            // shown level is updated now, and UpdateLevelOfDetail copies the value to a level when
            // it is shown.
            if (!(oldColor.HasValue == newColor.HasValue) || (oldColor.HasValue && oldColor.GetValueOrDefault() != newColor.GetValueOrDefault()))
            {
                materialColorOverride = value;
                if (level >= 0)
                {
                    levels[level].MaterialColorOverride = materialColorOverride;
                }
            }
        }
    }

    public double? MaterialOpacityOverride
    {
        get
        {
            return materialOpacityOverride;
        }
        set
        {
            double? oldOpacity = materialOpacityOverride;
            double? newOpacity = value;
            // True for any change, including null versus 0.0: GetValueOrDefault treats these as
            // equal, but the lifted != does not.
            if (oldOpacity.GetValueOrDefault() != newOpacity.GetValueOrDefault() || oldOpacity != newOpacity)
            {
                materialOpacityOverride = value;
                if (level >= 0)
                {
                    levels[level].MaterialOpacityOverride = materialOpacityOverride;
                }
            }
        }
    }

    public string FilePath
    {
        get
        {
            return sourceModelLevels.ModelPath;
        }
    }

    public void UpdateLevelOfDetail(Point3D cameraPositionRealWorld, Frustum frustumRealWorld)
    {
        // Throws when called off the UI thread of a running application, since the children are
        // changed below.
        Application.Current?.Dispatcher?.VerifyAccess();
        lastCameraPosition = cameraPositionRealWorld;
        lastCameraFrustum = frustumRealWorld;
        int newLevel;
        // With a dedicated GPU, the last level is chosen regardless of the view.
        if (GpuType.IsDedicatedGpu)
        {
            newLevel = levels.Count() - 1;
        }
        else
        {
            // A model whose bounding sphere lies outside the frustum gets level -1 and no child.
            if (!lastCameraFrustum.Intersects(new Sphere(ModelPositioning.Location, BoundingSphereRadius)))
            {
                newLevel = -1;
            }
            else
            {
                // Distance is measured to the sphere's surface and clamped to 0 when the camera is
                // inside the sphere.
                double distance = Math.Max(lastCameraPosition.DistanceTo(ModelPositioning.Location) - BoundingSphereRadius, 0.0);
                double viewportSize = Math.Max(Map.ActualWidth, Map.ActualHeight);
                // The allowed error grows with distance and shrinks as the viewport gets larger.
                double errorThreshold = Maps3DXUtilities.ModelLevelErrorFactor * distance / viewportSize;
                newLevel = 0;
                // Advances to the first level whose scaled GeometricError is at most the
                // threshold, or else the last level; e.g. errors 4, 1 and 0.25 at Scale 1 stop at
                // index 2 for threshold 0.5, and at index 1 for threshold 2.
                while (newLevel < levels.Length - 1 && levels[newLevel].GeometricError * ModelPositioning.Scale > errorThreshold)
                {
                    newLevel++;
                }
            }
        }
        if (level != newLevel)
        {
            level = newLevel;
            // Old children are counted before the add, so the new level lands after them, and
            // removing that many from the front leaves only it; with level -1, all are removed.
            int count = base.Children.Count;
            if (level >= 0)
            {
                ModelTileModel modelTileModel = levels[level];
                // The tile may still hold the overrides from when it was last shown, so the
                // current ones are copied before it is added.
                modelTileModel.MaterialColorOverride = materialColorOverride;
                modelTileModel.MaterialOpacityOverride = materialOpacityOverride;
                base.Children.Add(modelTileModel);
            }
            for (int i = 0; i < count; i++)
            {
                base.Children.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// No background work is done; RequiresBackgroundDataProcessing returns false.
    /// </summary>
    public void UpdateLevelOfDetailProcessDataInBackground(Point3D cameraPositionRealWorld, Frustum frustumRealWorld) { }

    public IFloatingOriginScaleControl GenerateSelectionIndicator()
    {
        BoundingBox boundingBox = levels.Last().BoundingBox;
        // Pads the last level's model-local box by 5% of its shortest side on every side; e.g. a
        // 10×4×2 box gets 0.1.
        double offset = 0.05 * Math.Min(Math.Min(boundingBox.MaxX - boundingBox.MinX, boundingBox.MaxY - boundingBox.MinY), boundingBox.MaxZ - boundingBox.MinZ);
        double minX = boundingBox.MinX - offset;
        double minY = boundingBox.MinY - offset;
        double minZ = boundingBox.MinZ - offset;
        boundingBox = new BoundingBox(minX, boundingBox.MaxX + offset, minY, boundingBox.MaxY + offset, minZ, boundingBox.MaxZ + offset);
        LineGeometryModel3D lineGeometryModel3D = new LineGeometryModel3D();
        lineGeometryModel3D.Geometry = LineBuilder.GenerateBoundingBox((from p in boundingBox 
                                                                       select p.ToVector3()).ToArray());
        lineGeometryModel3D.Color = Maps3DXUtilities.SelectionIndicatorColor;
        LineGeometryModel3D selectionVisualChildModel = lineGeometryModel3D;
        // The outline uses the model's real-world transform, not the camera-adjusted one set on
        // this control.
        return new SimpleFloatingOriginScaleControl(Map, selectionVisualChildModel, ModelPositioning.ToTransformation3D());
    }

    public void AdjustTransformToCameraLocalCoordinates()
    {
        // WPF multiplies row vectors, so points go through ToRealWorldTransform first and then
        // through the map's real-world-to-camera transform.
        base.Transform = new MatrixTransform3D(ToRealWorldTransform.Value * Map.RealWorldToCameraTransform.Value);
    }

    protected override void Dispose(bool disposing)
    {
        sourceModelLevels = null;
    }

    /// <summary>
    /// Reads and writes the same Transform that AdjustTransformToCameraLocalCoordinates sets, so a
    /// value set here is replaced on that method's next call.
    /// </summary>
    Transform3D IFloatingOriginScaleControl.Transform
    {
        get
        {
            return base.Transform;
        }
        set
        {
            base.Transform = value;
        }
    }
}
