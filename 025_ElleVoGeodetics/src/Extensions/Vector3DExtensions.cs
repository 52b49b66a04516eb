using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Geodetics.Extensions
{
    public static class Vector3DExtensions
    {
        /// <summary>
        /// Gets the length of the vector in the horizontal (X/Y) plane.
        /// </summary>
        public static double HorizontalLength(this Vector3D vec3D)
        {
            // Z is ignored, so a vertical vector has length 0 here.
            return Math.Sqrt(vec3D.X * vec3D.X + vec3D.Y * vec3D.Y);
        }

        /// <summary>
        /// Gets the horizontal (X/Y) part of the vector.
        /// </summary>
        public static Vector ToVector(this Vector3D vec3D)
        {
            // Drops Z and keeps only the plan position.
            return new Vector(vec3D.X, vec3D.Y);
        }
    }
}
