/*
 * Holds the terrain root model, its surface material and an on-screen color legend for terrain
 * shading. TerrainControl3DX accepts only root tile data at level 0, 0,0. It places the tile mesh
 * through a translation by the root tile's offset combined with the map's camera transform, and
 * sizes its bounding box from the root tile's extent. Level-of-detail work is handed to the root
 * tile model along with the camera, the frustum and the viewport diagonal. The factory methods
 * normalize the source and download the terrain info and root tile, either blocking or on the
 * thread pool. TerrainShadingScaleControl rebuilds its 2D children whenever its configuration
 * dictionary changes, drawing one column of colored boxes, values and a name per configuration,
 * working from right to left.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using ElleVo.Maps3DX.Core;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Terrains;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using HelixToolkit.Wpf.SharpDX.Elements2D;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Material = HelixToolkit.Wpf.SharpDX.Material;
using BoundingBox = ElleVo.Maps3DX.Core.BoundingBox;

namespace ElleVo.Maps3DX.Terrains
{
    /// <summary>
    /// Pairs an overlay image with the material built from it; a null image yields a plain tan
    /// material, and Empty is that null-image case shared as a single instance.
    /// </summary>
    public class TerrainImageOverlay
    {
        public static readonly TerrainImageOverlay Empty = new TerrainImageOverlay(null);

        public TerrainImageOverlay(RenderTargetBitmap image)
        {
            Image = image;

            if (image == null)
            {
                Material = new PhongMaterial { DiffuseColor = Colors.Tan.ToColor4(), RenderShadowMap = true };
                return;
            }

            // The rendered image is turned into a stream and used as the diffuse texture, with
            // shadow-map rendering enabled as in the tan case.
            Material = new PhongMaterial { DiffuseMap = TextureModel.Create(image.ToMemoryStream()), RenderShadowMap = true };
            
        }

        public RenderTargetBitmap Image { get; }
        public Material Material { get; }
    }

    public class TerrainControl3DX : GroupModel3D, ILodControl3DX, IFloatingOriginScaleControl
    {
        /// <summary>
        /// Starts as the shared Empty instance; the ImageOverlay setter compares by reference, so
        /// assigning Empty again does nothing.
        /// </summary>
        private TerrainImageOverlay imageOverlay = TerrainImageOverlay.Empty;
        private Color? materialColorOverride;
        private double? materialOpacityOverride;
        private Guid terrainShadingConfigurationId;
        private bool isDisposed;


        /// <summary>
        /// Throws IOException unless the tile data is level 0 at 0,0. Map and ToRealWorldTransform
        /// must be set before AdjustTransformToCameraLocalCoordinates, which reads both.
        /// </summary>
        public TerrainControl3DX(MapControl3DX map, string source, TerrainInfo terrainInfo, TerrainTileData rootTileData)
        {
            if (rootTileData.Level != 0 || rootTileData.TileX != 0 || rootTileData.TileY != 0)
                throw new System.IO.IOException("Invalid root tile");

            Map = map;
            Source = source;
            RelativeCoordinatesOffset = rootTileData.CoordinatesOffset;
            // A plain translation by the root tile's offset takes tile-local coordinates to
            // real-world ones.
            ToRealWorldTransform = new TranslateTransform3D(RelativeCoordinatesOffset.X, RelativeCoordinatesOffset.Y,
                RelativeCoordinatesOffset.Z);
            AdjustTransformToCameraLocalCoordinates();
            TerrainInfo = terrainInfo;

            RootTile = new TerrainTileModel(this, rootTileData);

            // Each axis spans the tile center plus or minus half the tile size.
            BoundingBox = new BoundingBox(RootTile.TileData.TileCenter.X - RootTile.TileData.TileSize.X / 2,
                RootTile.TileData.TileCenter.X + RootTile.TileData.TileSize.X / 2,

                RootTile.TileData.TileCenter.Y - RootTile.TileData.TileSize.Y / 2,
                RootTile.TileData.TileCenter.Y + RootTile.TileData.TileSize.Y / 2,

                RootTile.TileData.TileCenter.Z - RootTile.TileData.TileSize.Z / 2,
                RootTile.TileData.TileCenter.Z + RootTile.TileData.TileSize.Z / 2);

            Children.Add(RootTile);
        }

        internal Point3D RelativeCoordinatesOffset { get; }

        public Transform3D ToRealWorldTransform { get; private set; }
        public bool RequiresBackgroundDataProcessing => false;

        public event EventHandler PositionOrShapeChanged;

        public MapControl3DX Map { get; }
        public BoundingBox BoundingBox { get; }
        

        public string Source { get; }

        public TerrainInfo TerrainInfo { get; }
        public TerrainTileModel RootTile { get; }

        public Guid TerrainShadingConfigurationId
        {
            get => terrainShadingConfigurationId;
            set
            {
                // Only a real change notifies the map's view model.
                if (terrainShadingConfigurationId == value) return;
                terrainShadingConfigurationId = value;
                Map.ViewModel.ProcessTerrainShadingConfigurationsChange();
            }
        }

        public TerrainImageOverlay ImageOverlay
        {
            get => imageOverlay;
            set
            {
                // Reference comparison; a different instance reruns the level-of-detail pass
                // through ProcessMaterialChange.
                if (imageOverlay == value)
                    return;
                imageOverlay = value;
                ProcessMaterialChange();
            }
        }


        public Color? MaterialColorOverride
        {
            get => materialColorOverride;
            set
            {
            }
        }

        public double? MaterialOpacityOverride
        {
            get => materialOpacityOverride;
            set
            {
            }
        }

        /// <summary>
        /// Tile-local to real world first, then real world to camera; the result is only recomputed
        /// when this method is called.
        /// </summary>
        public void AdjustTransformToCameraLocalCoordinates()
        {
            Transform = new MatrixTransform3D(ToRealWorldTransform.Value * Map.RealWorldToCameraTransform.Value);
        }

        /// <summary>
        /// The last argument is the viewport diagonal in pixels, e.g. a 1920×1080 map gives about
        /// 2203.
        /// </summary>
        private void UpdateLevelOfDetailInternal(Point3D? cameraPositionRealWorld, Frustum frustumRealWorld)
        {
            RootTile.UpdateCamera(
                cameraPositionRealWorld,
                frustumRealWorld,
                Math.Sqrt(Maps3DXDataUtilities.Pow2(Map.ActualWidth) + Maps3DXDataUtilities.Pow2(Map.ActualHeight)));
        }

        public void UpdateLevelOfDetail(
            Point3D cameraPositionRealWorld,
            Frustum frustumRealWorld)
        {
            UpdateLevelOfDetailInternal(cameraPositionRealWorld, frustumRealWorld);
        }

        public void UpdateLevelOfDetailProcessDataInBackground(Point3D cameraPositionRealWorld,
            Frustum frustumRealWorld)
        {
            // no implementation, terrain control is only active in foreground
        }





        public static TerrainControl3DX Create(MapControl3DX map, string source, TerrainInfo info, TerrainTileData data)
        {
            return new TerrainControl3DX(map, source, info, data);
        }

        /// <summary>
        /// Blocks the caller while the terrain info and root tile download.
        /// </summary>
        public static TerrainControl3DX Create(MapControl3DX map, string source)
        {
            source = TerrainUtilities.NormalizeTerrainSource(source);
            var info = TerrainInfo.DownloadTerrainInfo(source);
            var rootTileData = new TerrainTileData(
                TerrainTileDownloader.DownloadTile(
                    TerrainUtilities.GetTileSource(source, 0, 0, 0)));
            return new TerrainControl3DX(map, source, info, rootTileData);
        }

        /// <summary>
        /// Both downloads run on the thread pool and fill the captured locals; the control is built
        /// only after the await, back in the caller's context.
        /// </summary>
        public static async Task<TerrainControl3DX> CreateAsync(MapControl3DX map, string source)
        {
            source = TerrainUtilities.NormalizeTerrainSource(source);
            TerrainInfo terrainInfo = null;
            TerrainTileData rootTileData = null;
            await Task.Run(() =>
            {
                terrainInfo = TerrainInfo.DownloadTerrainInfo(source);
                rootTileData = new TerrainTileData(
                    TerrainTileDownloader.DownloadTile(
                        TerrainUtilities.GetTileSource(source, 0, 0, 0)));
            });
            return new TerrainControl3DX(map, source, terrainInfo, rootTileData);
        }
    

        /// <summary>
        /// Always returns null.
        /// </summary>
        public IFloatingOriginScaleControl GenerateSelectionIndicator()
        {
            // no implementation: generating selection indicators from the terrain control itself do not make sense
            //   - a potentially terrain-like selection indicator should be placed in-line with the terrain not as a child here

            return null;
        }

        /// <summary>
        /// Builds a tile address against the normalized Source saved at construction.
        /// </summary>
        public string GetTileSource(int level, int tileX, int tileY)
        {
            return TerrainUtilities.GetTileSource(Source, level, tileX, tileY);
        }

        /// <summary>
        /// The explicit interface member reads and writes the model's own Transform.
        /// </summary>
        Transform3D IFloatingOriginScaleControl.Transform
        {
            get => Transform;
            set => Transform = value;
        }

        internal void ProcessMaterialChange()
        {
            // Passes no camera position and no frustum.
            UpdateLevelOfDetailInternal(null, null);
        }

        /// <summary>
        /// When the map has no configuration for this id, a new Viridis configuration is returned,
        /// spanning the root tile's Z bounds and named "(unknown)"; it is not stored.
        /// </summary>
        public TerrainShadingConfiguration GetTerrainShadingConfiguration()
        {
            return Map.ViewModel.GetTerrainShadingConfiguration(terrainShadingConfigurationId) ??
                   new TerrainShadingConfiguration(Guid.Empty, "(unknown)",
                       RootTile.Bounds.Minimum.Z, RootTile.Bounds.Maximum.Z,
                       TerrainColorMapZSource.OutputCrsZ, ColormapBrushType.Viridis, true, false);
        }



        protected override void Dispose(bool isDisposing)
        {
            // Repeated calls return early, so the root tile is disposed at most once.
            if (isDisposed)
                return;
            isDisposed = true;

            RootTile.Dispose();
        }
    
    }

    /// <summary>
    /// A 2D legend anchored bottom-right that draws one column per shading configuration.
    /// </summary>
    public class TerrainShadingScaleControl : Panel2D
    {
        private static readonly Brush TextBrush = Brushes.White;

        private static readonly Brush TextBackgroundBrush =
            new SolidColorBrush(Maps3DXUtilities.WithAlpha(Colors.Black, 0.6));

        private const int FontSize = 12;

        /// <summary>
        /// Any change of the dictionary, including replacing it, rebuilds the legend through the
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty TerrainShadingConfigurationProperty =
            DependencyProperty.Register(
                nameof(TerrainShadingConfiguration), typeof(ReadOnlyDictionary<Guid, TerrainShadingConfiguration>),
                typeof(TerrainShadingScaleControl),
                new PropertyMetadata(TerrainShadingConfigurationPropertyChanged));


        public TerrainShadingScaleControl()
        {
            Height = 400;
            Width = 600;
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Bottom;
            // At construction no dictionary is set, so this only leaves an empty panel.
            UpdateTerrainShadingDisplayControls();
        }

        public ReadOnlyDictionary<Guid, TerrainShadingConfiguration> TerrainShadingConfiguration
        {
            get => (ReadOnlyDictionary<Guid, TerrainShadingConfiguration>)GetValue(TerrainShadingConfigurationProperty);
            set => SetValue(TerrainShadingConfigurationProperty, value);
        }


        private static void TerrainShadingConfigurationPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((TerrainShadingScaleControl)d).UpdateTerrainShadingDisplayControls();
        }

        public void UpdateTerrainShadingDisplayControls()
        {
            // Old children are dropped and a fresh panel is added before any early return, so an
            // early exit leaves whatever columns were drawn so far.
            Children.Clear();

            var panel = new Panel2D();
            Children.Add(panel);


            var configurations = TerrainShadingConfiguration;
            if (configurations == null || !configurations.Any()) return;

            // graded color area
            var rectWidth = 15;
            var gap = rectWidth / 10.0;
            // With Height 400, rows of 15 px plus a 1.5 px gap give (int)(390 / 16.5) − 2 = 21
            // rows; fewer than 5 rows draws nothing.
            var limitPixelCount = (int)((Height - 10) / (rectWidth + gap)) - 2;
            if (limitPixelCount < 5) return;

            double marginX = 0;
            // Configurations are ordered by name descending; the first one sits at the right edge
            // and each following one moves left by marginX.
            foreach (var v in configurations.Values.OrderByDescending(v => v.Name))
            {
                // values panel
                if (string.IsNullOrEmpty(v.Name) || double.IsNaN(v.MinZ)) continue;

                // For the first column: 7.5 + 15 + 0 = 22.5 px. Once the margin passes Width −
                // 100, the remaining configurations are not drawn.
                var panelMarginX = gap * 5 + rectWidth + marginX;
                if (panelMarginX > Width - 100) return;

                // The brush is asked for one stop per row; the row loop indexes the stops up to
                // limitPixelCount.
                var gradientBrush = ColormapBrush.GetGradientBrush(v.BrushType, limitPixelCount);
                var gradientStops = gradientBrush.GradientStops.ToArray();

                // A single-color gradient ends the whole rebuild, not just this column.
                if (gradientStops.All(gs => gs.Color == gradientStops.First().Color))
                    return;

                // Decimal places follow the range: 0.5 → "0.00", 50 → "0.0", 500 → "0".
                var delta = (v.MaxZ - v.MinZ);

                string format;
                if (delta < 1)
                    format = "0.00";
                else if (delta < 100)
                    format = "0.0";
                else
                    format = "0";

                int maxStringLength = 1;
                for (var i = 0; i < limitPixelCount; i++)
                {
                    // Rows stack upward from the bottom. The value comes from the stop offset:
                    // MinZ 100, MaxZ 300 and offset 0.25 give 150.
                    var iMarginY = i * (rectWidth + gap) + 2;
                    var iZ = v.MinZ + gradientStops[i].Offset * (v.MaxZ - v.MinZ);

                    // color box
                    panel.Children.Add(new RectangleModel2D
                    {
                        Width = rectWidth, Height = rectWidth, HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Margin = new Thickness(0, 0, gap + 2 + marginX, iMarginY),
                        Fill = new SolidColorBrush(gradientStops[i].Color)
                    });

                    // value        
                    var iText = iZ.ToString(format, System.Globalization.NumberFormatInfo.CurrentInfo);
                    // The longest label decides how far left the next column starts.
                    if (maxStringLength < iText.Length) maxStringLength = iText.Length;

                    panel.Children.Add(new TextModel2D
                    {
                        Text = iText,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Height = rectWidth,
                        Width = Width - panelMarginX,
                        Margin = new Thickness(0, 0, panelMarginX, iMarginY),
                        TextAlignment = TextAlignment.Left,
                        FontSize = FontSize,
                        Foreground = TextBrush,
                        Background = TextBackgroundBrush
                    });
                }

                // name

                var name = v.Name;
                // A name counts two characters less than its length against the value labels.
                if (maxStringLength < name.Length - 2)
                    maxStringLength =
                            name.Length - 2 /* adjust for visual style: capital characters are slightly wider than numbers*/;

                // The name sits above the top row: 21 rows give a bottom margin of 21 × 16.5 +
                // 3.75 = 350.25 px.
                panel.Children.Add(new TextModel2D
                {
                    Text = name,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    Height = rectWidth,
                    Width = Width - panelMarginX,
                    Margin = new Thickness(0, 0, gap + 2 + marginX, limitPixelCount * (rectWidth + gap) + rectWidth / 4.0),
                    TextAlignment = TextAlignment.Left,
                    FontSize = FontSize,
                    FontWeight = FontWeight.FromOpenTypeWeight(600),
                    Foreground = TextBrush,
                    Background = TextBackgroundBrush
                });

                // The next column starts past this one's text, allowing at least 7 characters at
                // 12 px each: for the first column, 22.5 + 84 = 106.5.
                marginX = panelMarginX + Math.Max(maxStringLength, 7)*FontSize;
            }

        }
    }
}
