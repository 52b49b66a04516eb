/*
 * Shared helpers for the data layer: numeric and geometry extensions over WPF points, Size3D,
 * SharpDX vectors and terrain vertices, plus file and stream helpers, a grid size check, vertex
 * normal generation for Helix meshes, and picking one colour from a WPF material. The methods keep
 * no state between calls. The few links between them are these: the distance and diagonal helpers
 * square through Pow2, VerifyGridSize reads the two limit fields, and IsCommonMaps3DXException
 * filters the catch in TryDeleteFile.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using static System.Math;
using DoubleCoordinates = System.ValueTuple<double, double, double>;
using Vector3 = SharpDX.Vector3;
using SharpDXMatrix = SharpDX.Matrix;
using SharpDXVector4 = SharpDX.Vector4;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Material = System.Windows.Media.Media3D.Material;
using DiffuseMaterial = System.Windows.Media.Media3D.DiffuseMaterial;
using ElleVo.Maps3DX.Data.Terrains;

namespace ElleVo.Maps3DX.Data
{
    public static class Maps3DXDataUtilities
    {
        /// <summary>
        /// Limit on either grid side, derived from the point total. Sqrt(5,000,000,000) is about
        /// 70,710.68, and times 10 that truncates to 707,106. One side may therefore be much longer
        /// than the square root, as long as the product still passes the total check. This does not
        /// depend on field order, since consts are compile-time values.
        /// </summary>
        internal readonly static int MaxGridWidthHeightPoints = (int)(Sqrt(MaxNumberOfPoints) * 10);

        /// <summary>
        /// Limit on width times height. It is larger than the int range, so the product must be
        /// computed as long.
        /// </summary>
        internal const long MaxNumberOfPoints = 5_000_000_000;

        /// <summary>
        /// Only NaN is replaced; infinities pass through unchanged.
        /// </summary>
        public static double NaNReplace(this double value, double nanReplace)
        {
            return double.IsNaN(value) ? nanReplace : value;
        }

        public static int Pow2(this int value)
        {
            return value * value;
        }

        public static double Pow2(this double value)
        {
            return value * value;
        }

        public static float Pow2(this float value)
        {
            return value * value;
        }

        /// <summary>
        /// Derived types such as FileNotFoundException also match, because the checks use is;
        /// JsonException is the Newtonsoft type.
        /// </summary>
        public static bool IsCommonMaps3DXException(this Exception exception)
        {
            return exception is IOException || exception is InvalidOperationException ||
                exception is UnauthorizedAccessException || exception is JsonException;
        }

        /// <summary>
        /// Returns true when the file is absent or was deleted, and false for an IOException such
        /// as the file being in use. The filter is always true for an IOException, so other
        /// exceptions, such as UnauthorizedAccessException, reach the caller.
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
            catch (IOException exception) when (exception.IsCommonMaps3DXException())
            {
                return false;
            }
        }

        /// <summary>
        /// Position 250 of length 1000 gives 25. Non-seekable streams give NaN, and so does an
        /// empty seekable stream, since 0.0 / 0 is NaN.
        /// </summary>
        public static double GetReadProgressPercent(this Stream stream)
        {
            return stream.CanSeek ? stream.Position * 100.0 / stream.Length : double.NaN;
        }

        /// <summary>
        /// Each row is its own array of default(T) values, indexed [row][column]; zero rows gives
        /// an empty outer array.
        /// </summary>
        public static T[][] CreateJuggedArray<T>(int rows, int columns)
        {
            return Enumerable.Range(0, rows)
                .Select(r => Enumerable.Range(0, columns).Select(c => default(T)).ToArray())
                .ToArray();
        }

        public static T[][] CreateSquareJuggedArray<T>(int size)
        {
            return CreateJuggedArray<T>(size, size);
        }

        /// <summary>
        /// Length of the box diagonal; extents 3, 4 and 12 give 13.
        /// </summary>
        public static double GetDiagonal(this Size3D size)
        {
            return Sqrt(Pow2(size.X) + Pow2(size.Y) + Pow2(size.Z));
        }

        public static double DistanceTo(this Point3D point, Point3D anotherPoint)
        {
            return Sqrt(Pow2(point.X - anotherPoint.X) + Pow2(point.Y - anotherPoint.Y) + Pow2(point.Z - anotherPoint.Z));
        }

        public static double DistanceTo(this TerrainTileVertex terrainTileVertex, TerrainTileVertex anotherVertex)
        {
            return Sqrt(Pow2(terrainTileVertex.X - anotherVertex.X) + Pow2(terrainTileVertex.Y - anotherVertex.Y) + Pow2(terrainTileVertex.Z - anotherVertex.Z));
        }

        public static double DistanceTo(this TerrainTileVertex terrainTileVertex, Point3D anotherPoint)
        {
            return Sqrt(Pow2(terrainTileVertex.X - anotherPoint.X) + Pow2(terrainTileVertex.Y - anotherPoint.Y) + Pow2(terrainTileVertex.Z - anotherPoint.Z));
        }

        public static Point3D Add(this Point3D point, Point3D anotherPoint)
        {
            return new Point3D(point.X + anotherPoint.X, point.Y + anotherPoint.Y, point.Z + anotherPoint.Z);
        }

        public static Point3D Subtract(this Point3D point, Point3D anotherPoint)
        {
            return new Point3D(point.X - anotherPoint.X, point.Y - anotherPoint.Y, point.Z - anotherPoint.Z);
        }

        /// <summary>
        /// Returns the centre of the axis-aligned bounding box, not the mean: for X values 0, 1 and
        /// 10 it gives 5 rather than about 3.67.
        /// </summary>
        public static Point3D GetCenter(this IEnumerable<Point3D> points)
        {
            double xMin = double.MaxValue;
            double xMax = double.MinValue;
            double yMin = double.MaxValue;
            double yMax = double.MinValue;
            double zMin = double.MaxValue;
            double zMax = double.MinValue;
            foreach (var p in points)
            {
                if (xMin > p.X)
                    xMin = p.X;
                if (xMax < p.X)
                    xMax = p.X;
                if (yMin > p.Y)
                    yMin = p.Y;
                if (yMax < p.Y)
                    yMax = p.Y;
                if (zMin > p.Z)
                    zMin = p.Z;
                if (zMax < p.Z)
                    zMax = p.Z;
            }
            // An empty sequence leaves xMin at its starting value, so the result is a NaN point.
            if (xMin == double.MaxValue) { return new Point3D(double.NaN, double.NaN, double.NaN); }
            return new Point3D((xMin + xMax) / 2.0,
                (yMin + yMax) / 2.0,
                (zMin + zMax) / 2.0);
        }

        public static Vector3 GetCenter(this IEnumerable<Vector3> points)
        {
            float xMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMin = float.MaxValue;
            float yMax = float.MinValue;
            float zMin = float.MaxValue;
            float zMax = float.MinValue;
            foreach (var p in points)
            {
                if (xMin > p.X)
                    xMin = p.X;
                if (xMax < p.X)
                    xMax = p.X;
                if (yMin > p.Y)
                    yMin = p.Y;
                if (yMax < p.Y)
                    yMax = p.Y;
                if (zMin > p.Z)
                    zMin = p.Z;
                if (zMax < p.Z)
                    zMax = p.Z;
            }
            if (xMin == float.MaxValue) { return new Vector3(float.NaN, float.NaN, float.NaN); }
            return new Vector3((xMin + xMax) / 2.0f,
                (yMin + yMax) / 2.0f,
                (zMin + zMax) / 2.0f);
        }


        /// <summary>
        /// Both checks are needed. For example, 100,000 by 100,000 passes the side check, but its
        /// 10,000,000,000 points fail the total check; either failure throws IOException.
        /// </summary>
        internal static void VerifyGridSize(int pointCountX, int pointCountY)
        {
            if (pointCountX > MaxGridWidthHeightPoints || pointCountY > MaxGridWidthHeightPoints)
            {
                throw new IOException("Grid dimensions too big or unable to determine cell size ");
            }
            // The cast happens before multiplying, so products beyond the int range are not
            // wrapped.
            var totalPoints = (long)pointCountX * pointCountY;
            if (totalPoints > MaxNumberOfPoints)
            {
                throw new IOException("Grid dimensions too big or unable to determine cell size ");
            }
        }

        /// <summary>
        /// Replaces mesh.Normals with per-vertex normals. Each triangle's unnormalized cross
        /// product is added to its three vertices, so larger triangles count more, and each sum is
        /// then normalized. The direction follows the right-hand rule over the index order, so
        /// reversed winding flips a triangle's contribution. TriangleIndices must hold whole
        /// triples that index into Positions.
        /// </summary>
        public static void UpdateMeshNormals(this MeshGeometry3D mesh)
        {
            var normals = new Vector3D[mesh.Positions.Count];
            // compute the normals for each triangle
            for (int index = 0; index < mesh.TriangleIndices.Count; index += 3)
            {
                var position1 = mesh.Positions[mesh.TriangleIndices[index + 0]];
                var position2 = mesh.Positions[mesh.TriangleIndices[index + 1]];
                var position3 = mesh.Positions[mesh.TriangleIndices[index + 2]];
                var v1 = new Vector3D(position2.X - position1.X, position2.Y - position1.Y, position2.Z - position1.Z);
                var v2 = new Vector3D(position3.X - position1.X, position3.Y - position1.Y, position3.Z - position1.Z);
                // Cross product
                double cx = (v1.Y * v2.Z) - (v1.Z * v2.Y);
                double cy = (v1.Z * v2.X) - (v1.X * v2.Z);
                double cz = (v1.X * v2.Y) - (v1.Y * v2.X);
                for (int indexOffset = index; indexOffset < index + 3; indexOffset++)
                {
                    normals[mesh.TriangleIndices[indexOffset]].X += cx;
                    normals[mesh.TriangleIndices[indexOffset]].Y += cy;
                    normals[mesh.TriangleIndices[indexOffset]].Z += cz;
                }
            }
            for (int index = 0; index < normals.Length; index++)
            {
                normals[index].Normalize();
            }

            mesh.Normals = new Vector3Collection(normals.Select(v => v.ToVector3()));
        }

        /// <summary>
        /// Only the direct children of a MaterialGroup are searched. Specular and then emissive
        /// brushes are tried only when the first diffuse material is missing or has no brush. A
        /// chosen brush that is not a SolidColorBrush, such as a gradient, yields White with no
        /// further fallback.
        /// </summary>
        public static Color MaterialToColor(this Material material)
        {
            var materials = (material as MaterialGroup)?.Children.ToArray() ?? new[] { material };
            var diffuseMaterial = materials.OfType<DiffuseMaterial>().FirstOrDefault()?.Brush;
            if (diffuseMaterial == null)
            {
                diffuseMaterial = materials.OfType<SpecularMaterial>().FirstOrDefault()?.Brush ??
                    materials.OfType<EmissiveMaterial>().FirstOrDefault()?.Brush;
            }
            return diffuseMaterial is SolidColorBrush solidColorBrush ? solidColorBrush.Color : Colors.White;
        }
    }

}
