using System.Windows.Media;

namespace ElleVo.Gis.GeoTiff
{
    internal static class MatrixExtensions
    {
        /// <summary>
        /// Negates every term that feeds the output y (M12, M22 and OffsetY), which mirrors the
        /// result about the x axis.
        /// </summary>
        public static Matrix ToViewAffineTransformationMatrix(this Matrix value)
        {
            return new Matrix(
               value.M11,
               -value.M12,
               value.M21,
               -value.M22,
               value.OffsetX,
               -value.OffsetY);
        }
    }
}
