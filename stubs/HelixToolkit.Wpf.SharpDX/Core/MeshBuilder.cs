// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): MeshBuilder, builds real triangle meshes (positions, indices, normals, texture coordinates).
using System;
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>
    /// Collects positions, triangle indices and, when asked for at construction, normals and
    /// texture coordinates, then hands them out as a MeshGeometry3D.
    /// </summary>
    public class MeshBuilder
    {
        public MeshBuilder()
            : this(true, true, false)
        {
        }

        public MeshBuilder(bool generateNormals = true, bool generateTexCoords = true, bool tangentSpace = false)
        {
            Positions = new Vector3Collection();
            TriangleIndices = new IntCollection();
            if (generateNormals)
            {
                Normals = new Vector3Collection();
            }

            if (generateTexCoords)
            {
                TextureCoordinates = new Vector2Collection();
            }

            if (tangentSpace)
            {
                Tangents = new Vector3Collection();
                BiTangents = new Vector3Collection();
            }
        }

        public Vector3Collection Positions { get; }

        public IntCollection TriangleIndices { get; }

        public Vector3Collection Normals { get; }

        public Vector2Collection TextureCoordinates { get; }

        public Vector3Collection Tangents { get; }

        public Vector3Collection BiTangents { get; }

        public bool HasNormals => Normals != null;

        public bool HasTexCoords => TextureCoordinates != null;

        public bool HasTangents => Tangents != null;

        /// <summary>
        /// Unit circle points in the XY plane, starting on +X and turning clockwise (Y = -sin).
        /// A closed circle spreads thetaDiv distinct points over the full turn (the last one is
        /// followed by the first); an open one spreads them so that the last repeats the first.
        /// </summary>
        public static IList<Vector2> GetCircle(int thetaDiv, bool closed = false)
        {
            var circle = new Vector2Collection(thetaDiv);
            var num = closed ? thetaDiv : thetaDiv - 1;
            for (int i = 0; i < thetaDiv; i++)
            {
                var theta = Math.PI * 2 * ((float)i / num);
                circle.Add(new Vector2((float)Math.Cos(theta), (float)-Math.Sin(theta)));
            }

            return circle;
        }

        /// <summary>
        /// Adds a sphere as (phiDiv + 1) rings of (thetaDiv + 1) points, pole to pole along Z,
        /// with outward unit normals; the single-point caps get one triangle a cell.
        /// </summary>
        public void AddSphere(Vector3 center, double radius = 1, int thetaDiv = 32, int phiDiv = 32)
        {
            AddEllipsoid(center, radius, radius, radius, thetaDiv, phiDiv);
        }

        public void AddEllipsoid(Vector3 center, double radiusx, double radiusy, double radiusz, int thetaDiv = 20, int phiDiv = 10)
        {
            int index0 = Positions.Count;
            var dt = 2 * Math.PI / thetaDiv;
            var dp = Math.PI / phiDiv;

            for (int pi = 0; pi <= phiDiv; pi++)
            {
                var phi = pi * dp;
                for (int ti = 0; ti <= thetaDiv; ti++)
                {
                    var theta = ti * dt;
                    var x = Math.Cos(theta) * Math.Sin(phi);
                    var y = Math.Sin(theta) * Math.Sin(phi);
                    var z = Math.Cos(phi);

                    Positions.Add(new Vector3(
                        (float)(center.X + (radiusx * x)),
                        (float)(center.Y + (radiusy * y)),
                        (float)(center.Z + (radiusz * z))));

                    if (Normals != null)
                    {
                        var n = new Vector3((float)(x / radiusx), (float)(y / radiusy), (float)(z / radiusz));
                        n.Normalize();
                        Normals.Add(n);
                    }

                    if (TextureCoordinates != null)
                    {
                        TextureCoordinates.Add(new Vector2((float)(theta / (2 * Math.PI)), (float)(phi / Math.PI)));
                    }
                }
            }

            AddRectangularMeshTriangleIndices(index0, phiDiv + 1, thetaDiv + 1, true);
        }

        /// <summary>
        /// Adds a quad as two triangles (p0, p1, p2) and (p2, p3, p0); the corners go anticlockwise
        /// seen from the front, and the normal points to the front.
        /// </summary>
        public void AddQuad(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            AddQuad(p0, p1, p2, p3, new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1));
        }

        public void AddQuad(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3)
        {
            int i0 = Positions.Count;
            Positions.Add(p0);
            Positions.Add(p1);
            Positions.Add(p2);
            Positions.Add(p3);

            if (TextureCoordinates != null)
            {
                TextureCoordinates.Add(uv0);
                TextureCoordinates.Add(uv1);
                TextureCoordinates.Add(uv2);
                TextureCoordinates.Add(uv3);
            }

            if (Normals != null)
            {
                var w = Vector3.Cross(p1 - p0, p3 - p0);
                w.Normalize();
                Normals.Add(w);
                Normals.Add(w);
                Normals.Add(w);
                Normals.Add(w);
            }

            TriangleIndices.Add(i0 + 0);
            TriangleIndices.Add(i0 + 1);
            TriangleIndices.Add(i0 + 2);
            TriangleIndices.Add(i0 + 2);
            TriangleIndices.Add(i0 + 3);
            TriangleIndices.Add(i0 + 0);
        }

        /// <summary>
        /// Triangulates a rows x columns grid of points starting at index0. For a sphere the first
        /// and last rows are poles, so the cells touching them get one triangle instead of two.
        /// </summary>
        public void AddRectangularMeshTriangleIndices(int index0, int rows, int columns, bool isSpherical = false)
        {
            for (int i = 0; i < rows - 1; i++)
            {
                for (int j = 0; j < columns - 1; j++)
                {
                    int ij = (i * columns) + j;
                    if (!isSpherical || i > 0)
                    {
                        TriangleIndices.Add(ij + index0);
                        TriangleIndices.Add(ij + 1 + columns + index0);
                        TriangleIndices.Add(ij + 1 + index0);
                    }

                    if (!isSpherical || i < rows - 2)
                    {
                        TriangleIndices.Add(ij + 1 + columns + index0);
                        TriangleIndices.Add(ij + index0);
                        TriangleIndices.Add(ij + columns + index0);
                    }
                }
            }
        }

        public MeshGeometry3D ToMeshGeometry3D()
        {
            return new MeshGeometry3D
            {
                Positions = Positions,
                TriangleIndices = TriangleIndices,
                Normals = HasNormals ? Normals : null,
                TextureCoordinates = HasTexCoords ? TextureCoordinates : null,
                Tangents = HasTangents ? Tangents : null,
                BiTangents = HasTangents ? BiTangents : null,
            };
        }

        public MeshGeometry3D ToMesh()
        {
            return ToMeshGeometry3D();
        }
    }
}
