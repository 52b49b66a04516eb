/*
 * Provides small helpers: a NaN substitute, a file delete that reports ordinary IO and permission
 * failures as false, and conversions for points and bounding boxes.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D.Core;

namespace ElleVo.Maps3D.Lib3D
{
    public static class Lib3DUtilities
    {
        public static double NaNReplace(this double value, double nanReplace)
        {
            if (double.IsNaN(value))
            {
                return nanReplace;
            }
            return value;
        }

        /// <summary>
        /// IO and access-denied errors count as expected failures; every other exception type does
        /// not.
        /// </summary>
        public static bool IsCommonException(Exception exception)
        {
            return exception is IOException || exception is UnauthorizedAccessException;
        }

        /// <summary>
        /// Returns true when the file is gone afterwards, including when it never existed, and
        /// false on IO or permission errors. Any other exception propagates.
        /// </summary>
        public static bool TryDeleteFile(string path)
        {
            if (!File.Exists(path))
            {
                return true;
            }
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                if (IsCommonException(ex))
                {
                    return false;
                }
                throw;
            }
        }

        public static Vector3D ToVector3D(this Point3D point)
        {
            return new Vector3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Takes the midpoint on each axis; for example, X from 2 to 6 gives 4.
        /// </summary>
        public static Point3D GetCenter(this BoundingBox boundingBox)
        {
            return new Point3D(
                (boundingBox.MinX + boundingBox.MaxX) / 2d,
                (boundingBox.MinY + boundingBox.MaxY) / 2d,
                (boundingBox.MinZ + boundingBox.MaxZ) / 2d);
        }
    }
}
