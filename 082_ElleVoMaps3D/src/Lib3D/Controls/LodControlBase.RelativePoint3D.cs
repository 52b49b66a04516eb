namespace ElleVo.Maps3D.Lib3D.Controls
{
    using System.Windows.Media.Media3D;

    public abstract partial class LodControlBase
    {
        /// <summary>
        /// The item's position relative to the scene origin, as the owner gives it (a terrain sets
        /// it to its origin).
        /// </summary>
        public Point3D RelativePoint3D { get; set; }
    }
}
