using System.Windows.Media;

namespace ElleVo.Common.Extensions;

public static class MatrixExtensions
{
    /// <summary>
    /// The inverse of the matrix (the matrix itself is left as it is); the identity when the
    /// matrix has no inverse.
    /// </summary>
    public static Matrix GetInverse(this Matrix matrix)
    {
        if (!matrix.HasInverse)
            return Matrix.Identity;

        var inverse = matrix;
        inverse.Invert();
        return inverse;
    }
}
