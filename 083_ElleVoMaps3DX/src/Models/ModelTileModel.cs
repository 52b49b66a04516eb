/*
 * Holds the meshes of one detail level as children and applies color and opacity overrides to
 * them. The constructor converts each MeshData to a mesh model and keeps that mesh's own material
 * at the same index as the child. UpdateMeshColors then either replaces those materials with an
 * override material or restores the originals. ModelControl3DX uses Level, GeometricError and the
 * model-local BoundingBox to pick and size levels.
 */
using ElleVo.Maps3DX.Core;
using ElleVo.Maps3DX.Data.Models;
using HelixToolkit.Wpf.SharpDX;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Material = HelixToolkit.Wpf.SharpDX.Material;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;

namespace ElleVo.Maps3DX.Models;

public class ModelTileModel : GroupModel3D
{
    /// <summary>
    /// Original material for each child, indexed like Children, used to restore colors or derive
    /// them.
    /// </summary>
    private readonly Material?[] nativeMaterials;
    private Color? materialColorOverride;
    private double? materialOpacityOverride;

    public ModelTileModel(ModelTile modelTile)
    {
        Level = modelTile.Level;
        GeometricError = modelTile.GeometricError;
        nativeMaterials = new Material[modelTile.Content.Count];
        foreach (MeshData meshData in modelTile.Content)
        {
            MeshGeometryModel3D meshGeometryModel3D = meshData.ToMeshGeometryModel3D();
            // The child count before Add equals the index this mesh will have.
            nativeMaterials[base.Children.Count] = meshGeometryModel3D.Material;
            base.Children.Add(meshGeometryModel3D);
        }
        // Both overrides are still null here, so each mesh keeps its own material.
        UpdateMeshColors();
        // Box around every vertex position of all meshes, in model-local coordinates.
        BoundingBox = BoundingBox.FromPoints(from mgm in modelTile.Content
                                             from p in mgm.Geometry.Positions
                                             select p.ToPoint3D());
    }

    public int Level { get; }

    public BoundingBox BoundingBox { get; }

    public double GeometricError { get; }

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
            // Recolors only when nullness differs or both hold different colors.
            if (!(oldColor.HasValue == newColor.HasValue) || (oldColor.HasValue && oldColor.GetValueOrDefault() != newColor.GetValueOrDefault()))
            {
                materialColorOverride = value;
                UpdateMeshColors();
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
            // Any change, including between null and 0.0, triggers a recolor.
            if (oldOpacity.GetValueOrDefault() != newOpacity.GetValueOrDefault() || oldOpacity != newOpacity)
            {
                materialOpacityOverride = value;
                UpdateMeshColors();
            }
        }
    }

    private void UpdateMeshColors()
    {
        for (int i = 0; i < base.Children.Count; i++)
        {
            // The constructor adds only mesh models, so this cast holds for each child.
            MeshGeometryModel3D meshGeometryModel3D = (MeshGeometryModel3D)base.Children[i];
            Color? color = MaterialColorOverride;
            // Either override swaps in a diffuse material built by WithAlpha from the override
            // color, or else the native material's color, and from the override opacity, or else
            // 1.0; e.g. opacity 0.5 alone passes the native color and 0.5.
            if (color.HasValue || materialOpacityOverride.HasValue)
            {
                meshGeometryModel3D.Material = new DiffuseMaterial
                {
                    DiffuseColor = Maps3DXUtilities.WithAlpha(color ?? ModelLevelsGenerator.GetMaterialColor(nativeMaterials[i]), materialOpacityOverride ?? 1.0).ToColor4()
                };
            }
            else
            {
                // With no overrides, the original material is restored.
                meshGeometryModel3D.Material = nativeMaterials[i];
            }
        }
    }
}
