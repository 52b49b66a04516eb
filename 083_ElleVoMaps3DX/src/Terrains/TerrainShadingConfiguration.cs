/*
 * Describes how a terrain is shaded (its Z range, colormap brush, Z source, shading model and
 * image-overlay flag) and builds a frozen HelixToolkit material from these settings once, in the
 * constructor. The constructor first checks the brush's gradient stops to decide whether an image
 * overlay is allowed. It then calls the private material builder with no color or opacity
 * override. Equality and hashing compare the settings but leave Material out, so two
 * configurations with equal settings are equal even though each holds its own material instance.
 */
using System;
using System.Linq;
using ElleVo.Common;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace ElleVo.Maps3DX.Terrains
{
    public class TerrainShadingConfiguration : IEquatable<TerrainShadingConfiguration>
    {
        public TerrainShadingConfiguration(Guid id,
                                           string name,
                                           double minZ,
                                           double maxZ,
                                           TerrainColorMapZSource colorMapZSource,
                                           ColormapBrushType brushType,
                                           bool usePhongShading,
                                           bool enableImageOverlayForSingleColorTerrains)
        {
            Id = id;
            Name = name;
            MinZ = minZ;
            MaxZ = maxZ;
            ColorMapZSource = colorMapZSource;
            BrushType = brushType;
            UsePhongShading = usePhongShading;
            // Groups the brush's gradient stops by color, so a count of 1 means every stop has the
            // same color.
            var numDifferentColorsInBrush = ColormapBrush.GetGradientBrush(brushType, 64, 255)
                                                         .GradientStops
                                                         .GroupBy(gs => gs.Color).Count();
            // The overlay is on only when the caller asks for it and the brush is single-colored:
            // a one-color brush with the flag true gives true, while any brush with two distinct
            // colors gives false.
            EnableImageOverlay = enableImageOverlayForSingleColorTerrains && numDifferentColorsInBrush == 1;
            // This must stay last, because the builder reads BrushType and UsePhongShading. The
            // null arguments keep the brush colors and full opacity.
            Material = GetMaterialWithDifferentColorOrOpacity(null, null);
        }

        public Guid Id { get; }

        public string Name { get; }

        public double MinZ { get; }

        public double MaxZ { get; }

        public ColormapBrushType BrushType { get; }

        public bool UsePhongShading { get; }

        public bool EnableImageOverlay { get; }

        public HelixToolkit.Wpf.SharpDX.Material Material { get; }

        private HelixToolkit.Wpf.SharpDX.Material GetMaterialWithDifferentColorOrOpacity(System.Windows.Media.Color? colorOverride,
                                                                                         double? opacityOverride)
        {
            //Opacity must be in [0,1]
            var opacity = (float)(opacityOverride ?? 1);
            // Clamps the value: 1.5 becomes 1, -0.2 becomes 0, and a null override gives 1.
            if (opacity < 0) opacity = 0;
            else if (opacity > 1) opacity = 1;

            // The ColorStripeMaterial has colors for the input X coordinate.
            // For a PhongMaterial (the alternative) we have to pass a texture, since there are no X-values in this case.
            // Create the color stripes
            SharpDX.Color4[] singleColorXStripes;
            // An override color yields a one-element stripe array. Otherwise there is one stripe
            // per gradient stop, in stop order.
            if (colorOverride.HasValue)
                singleColorXStripes = new[] { colorOverride.Value.ToColor4() };
            else
                singleColorXStripes = ColormapBrush.GetGradientBrush(BrushType, 64, 255).GradientStops
                                                   .Select(gs => gs.Color.ToColor4()).ToArray();

            HelixToolkit.Wpf.SharpDX.Material material;
            // Alpha is written into each stripe only when opacity is not 1, so the default call
            // keeps the brush's own alpha values.
            if (opacity != 1)
                for (var i = 0; i < singleColorXStripes.Length; i++)
                    singleColorXStripes[i].Alpha = opacity;

            // With Phong shading, the stripes become a diffuse texture with a width of Length and
            // a height of 1, and shadow-map rendering is on. Otherwise they fill the X
            // color-stripe collection directly.
            if (UsePhongShading)
                material = new HelixToolkit.Wpf.SharpDX.PhongMaterial
                {
                    DiffuseMap = new HelixToolkit.Wpf.SharpDX.TextureModel(singleColorXStripes, singleColorXStripes.Length, 1),
                    RenderShadowMap = true
                };
            else
                material = new HelixToolkit.Wpf.SharpDX.ColorStripeMaterial
                {
                    ColorStripeX = new HelixToolkit.Wpf.SharpDX.Color4Collection(singleColorXStripes)
                };

            // Freezing makes the returned material read-only.
            material.Freeze();
            return material;
        }

        public TerrainColorMapZSource ColorMapZSource;

        /// <summary>
        /// Compares every setting except Material. Name uses ordinal string equality, and the
        /// doubles use Equals, so two NaN values count as equal.
        /// </summary>
        public bool Equals(TerrainShadingConfiguration other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return ColorMapZSource == other.ColorMapZSource && Id.Equals(other.Id) && string.Equals(Name, other.Name) &&
                   MinZ.Equals(other.MinZ) && MaxZ.Equals(other.MaxZ) &&
                   BrushType == other.BrushType && UsePhongShading == other.UsePhongShading &&
                   EnableImageOverlay == other.EnableImageOverlay;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact-type check means an instance of a derived type never equals a base
            // instance, which keeps equality symmetric.
            if (obj.GetType() != GetType())
                return false;
            return Equals((TerrainShadingConfiguration)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same fields that Equals compares, multiplying by 397 and XOR-ing at
                // each step. A null Name adds 0, and unchecked lets the multiplication wrap on
                // overflow.
                var hashCode = (int)ColorMapZSource;
                hashCode = (hashCode * 397) ^ Id.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MinZ.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxZ.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)BrushType;
                hashCode = (hashCode * 397) ^ UsePhongShading.GetHashCode();
                hashCode = (hashCode * 397) ^ EnableImageOverlay.GetHashCode();
                return hashCode;
            }
        }
    }
}
