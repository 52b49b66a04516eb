/*
 * Adds a flat, semi-transparent, tiled water surface to the map viewport as a named widget that
 * can be switched on and off. On its first call, Enable builds the surface rectangle, sized from
 * the first terrain's bounds; on later calls it re-adds the existing one. Disable and Dispose
 * remove the surface and drop the reference, so the next Enable builds it again with the current
 * bounds.
 */
namespace ElleVo.Maps3D.Tools
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Media3D;
    using ElleVo.Maps3D.Models;
    using HelixToolkit.Wpf;
    using Material = System.Windows.Media.Media3D.Material;

    /// <summary>
    /// NonShared makes MEF create a separate instance for each import.
    /// </summary>
    [Export(typeof(IWidget))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SurfaceWidget : IWidget, IDisposable
    {
        private Map3D map3D;

        private Visual3D surfaceVisual;

        /// <summary>
        /// This is the key under which WidgetsLayer stores the widget.
        /// </summary>
        public string Name => "Surface";

        public bool IsEnabled
        {
            get; set;
        }

        public bool IsLoaded
        {
            get; set;
        }

        public void Enable(Map3D map3D)
        {
            // The map is stored only while IsLoaded is false, and LoadSurface relies on it being
            // set.
            if (!this.IsLoaded) 
            {
                this.map3D = map3D;
            }

            this.LoadSurface();
            this.IsEnabled = true;
        }

        public void Disable()
        {
            if (this.surfaceVisual != null)
            {
                this.UnloadSurface();
            }

            this.IsEnabled = false;
        }

        private void LoadSurface()
        {
            if (this.surfaceVisual == null)
            {
                var rect3d = new RectangleVisual3D();

                // The same frozen material is used on both faces, so the surface shows from above
                // and below.
                var material = new DiffuseMaterial(
                new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/ElleVo.Maps3D;component/Resources/water.jpg", UriKind.Absolute)))
                {
                    TileMode = TileMode.Tile,
                    Opacity = 0.5,
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Top
                });
                material.Freeze();

                rect3d.Material = material;
                rect3d.BackMaterial = material;

                // Default size of 10000 by 10000, kept when there is no terrain or its bounds
                // cannot be read.
                var rect = new Rect(0, 0, 10000, 10000);

                var origin = new Point3D();
                if (this.map3D.LodControlsContainer.TerrainControlList != null)
                {
                    var terrain = this.map3D.LodControlsContainer.TerrainControlList.FirstOrDefault();
                    if (terrain != null)
                    {
                        try
                        {
                            var bd = terrain.Bounds;
                            // The larger extent becomes the side of a square. Example: bounds of
                            // 800 by 1200 give a 1200 by 1200 surface. Any exception from reading
                            // the bounds is swallowed and the default size kept.
                            if (bd.SizeX > 0 || bd.SizeY > 0)
                            {
                                var len = Math.Max(bd.SizeX, bd.SizeY);
                                rect = new Rect(0, 0, len, len);
                            }
                        }
#pragma warning disable CA1031 // Do not catch general exception types
                        catch
#pragma warning restore CA1031 // Do not catch general exception types
                        {
                        }
                    }
                }

                rect3d.Width = rect.Width;
                rect3d.Length = rect.Height;
                rect3d.Origin = origin;
                // The surface lies in the XY plane facing +Z, with its length along Y, at the
                // world origin.
                rect3d.LengthDirection = new Vector3D(0, 1, 0);
                rect3d.Normal = new Vector3D(0, 0, 1);

                this.map3D.HelixViewport3D.Children.Add(rect3d);
                this.surfaceVisual = rect3d;
            }
            else
            {
                // Removing and re-adding puts the existing surface last among the viewport's
                // children.
                this.map3D.HelixViewport3D.Children.Remove(this.surfaceVisual);
                this.map3D.HelixViewport3D.Children.Add(this.surfaceVisual);
            }
        }

        private void UnloadSurface()
        {
            if (this.map3D != null && this.surfaceVisual != null)
            {
                this.map3D.HelixViewport3D.Children.Remove(this.surfaceVisual);
                // Clearing the reference makes the next LoadSurface build a new rectangle.
                this.surfaceVisual = null;
            }
        }

        public void Dispose()
        {
            this.UnloadSurface();
            this.IsEnabled = false;
        }
    }
}
