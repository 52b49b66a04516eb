using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BoundingBox = ElleVo.Maps3DX.Core.BoundingBox;

namespace ElleVo.Maps3DX
{
    /// <summary>
    /// Map-wide display settings (kept in local storage by the map control) and small helpers of
    /// the 3D map.
    /// </summary>
    public static class Maps3DXUtilities
    {
        /// <summary>
        /// The colour of the outline drawn around a selected object.
        /// </summary>
        public static Color SelectionIndicatorColor { get; set; } = Colors.Yellow;

        /// <summary>
        /// Scales the geometric error a model may show at a given view distance: above 1 coarser
        /// model levels are used sooner, below 1 later.
        /// </summary>
        public static double ModelLevelErrorFactor { get; set; } = 1.0;

        /// <summary>
        /// The colour with its alpha replaced by opacity (0 transparent, 1 opaque), clamped to that
        /// range, e.g. 0.5 gives alpha 128.
        /// </summary>
        public static Color WithAlpha(this Color color, double opacity)
        {
            var alpha = Math.Max(0.0, Math.Min(1.0, opacity));
            return Color.FromArgb((byte)Math.Round(alpha * 255), color.R, color.G, color.B);
        }

        /// <summary>
        /// True when the text is null or empty, or equals value; a property name that is null or
        /// empty stands for all properties.
        /// </summary>
        public static bool IsNullOrValue(this string text, string value)
        {
            return string.IsNullOrEmpty(text) || text == value;
        }

        /// <summary>
        /// The box as a Rect3D (location at the minimum corner); an undefined box gives Rect3D.Empty.
        /// </summary>
        public static Rect3D ToRect3D(this BoundingBox box)
        {
            if (box.IsUndefined) return Rect3D.Empty;
            return new Rect3D(box.MinX, box.MinY, box.MinZ, box.MaxX - box.MinX, box.MaxY - box.MinY, box.MaxZ - box.MinZ);
        }

        /// <summary>
        /// The Rect3D as a bounding box; an empty Rect3D gives BoundingBox.Undefined.
        /// </summary>
        public static BoundingBox ToBoundingBox(this Rect3D rect)
        {
            if (rect.IsEmpty) return BoundingBox.Undefined;
            return new BoundingBox(rect.X, rect.X + rect.SizeX, rect.Y, rect.Y + rect.SizeY, rect.Z, rect.Z + rect.SizeZ);
        }
    }
}
