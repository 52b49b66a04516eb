// Stand-in for HelixToolkit.Wpf: the mesh builder, producing real triangle meshes (positions, normals, texture coordinates, indices).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Collects positions, optional normals and texture coordinates and triangle indices, and hands
    /// them out as a <see cref="MeshGeometry3D"/>.
    /// </summary>
    public class MeshBuilder
    {
        private readonly bool generateNormals;
        private readonly bool generateTextureCoordinates;

        public MeshBuilder(bool generateNormals = true, bool generateTextureCoordinates = true, bool calculateTangents = false)
        {
            this.generateNormals = generateNormals;
            this.generateTextureCoordinates = generateTextureCoordinates;
            Positions = new Point3DCollection();
            TriangleIndices = new Int32Collection();
            if (generateNormals)
            {
                Normals = new Vector3DCollection();
            }

            if (generateTextureCoordinates)
            {
                TextureCoordinates = new PointCollection();
            }
        }

        public Point3DCollection Positions { get; }

        public Vector3DCollection Normals { get; }

        public PointCollection TextureCoordinates { get; }

        public Int32Collection TriangleIndices { get; }

        /// <summary>
        /// Points on the unit circle in the XY plane, starting at (1, 0) and going counter-clockwise.
        /// Open: thetaDiv distinct points; closed: the first point repeated at the end.
        /// </summary>
        public static IList<Point> GetCircle(int thetaDiv, bool closed = false)
        {
            var circle = new List<Point>(closed ? thetaDiv + 1 : thetaDiv);
            for (int i = 0; i < thetaDiv; i++)
            {
                double theta = 2 * Math.PI * i / thetaDiv;
                circle.Add(new Point(Math.Cos(theta), Math.Sin(theta)));
            }

            if (closed && thetaDiv > 0)
            {
                circle.Add(circle[0]);
            }

            return circle;
        }

        /// <summary>
        /// An arrow from point1 to point2: a shaft of the given diameter and a cone head of twice
        /// that diameter and headLength long (cut to the arrow's length).
        /// </summary>
        public void AddArrow(Point3D point1, Point3D point2, double diameter, double headLength = 3, int thetaDiv = 18)
        {
            var direction = point2 - point1;
            double length = direction.Length;
            if (length <= 0)
            {
                return;
            }

            double r = diameter / 2;
            // The head length is taken in model units here and clamped to 0 to the arrow's length,
            // so the default of 3 gives a head 3 units long. HelixToolkit instead treats
            // headLength as a multiple of the diameter, so there a diameter of 0.5 gives a head
            // 1.5 long.
            double head = Math.Min(Math.Max(headLength, 0), length);
            var profile = new[]
            {
                new Point(0, 0),
                new Point(0, r),
                new Point(length - head, r),
                new Point(length - head, r * 2),
                new Point(length, 0),
            };
            AddRevolvedGeometry(profile, point1, direction, thetaDiv);
        }

        /// <summary>
        /// A flat polygon, triangulated as a fan from its first point (right for convex outlines).
        /// </summary>
        public void AddPolygon(IList<Point3D> points)
        {
            if (points == null || points.Count < 3)
            {
                return;
            }

            var normal = PolygonNormal(points);
            int index0 = Positions.Count;
            for (int i = 0; i < points.Count; i++)
            {
                AddVertex(points[i], normal, new Point(0, 0));
            }

            for (int i = 1; i + 1 < points.Count; i++)
            {
                TriangleIndices.Add(index0);
                TriangleIndices.Add(index0 + i);
                TriangleIndices.Add(index0 + i + 1);
            }
        }

        public MeshGeometry3D ToMesh(bool freeze = false)
        {
            var mesh = new MeshGeometry3D
            {
                Positions = Positions.Clone(),
                TriangleIndices = TriangleIndices.Clone(),
            };
            // When the normals or texture coordinates do not match the positions one to one, this
            // stub silently leaves them off the mesh. HelixToolkit's MeshBuilder throws an
            // InvalidOperationException for a wrong number of normals or texture coordinates.
            if (Normals != null && Normals.Count == Positions.Count)
            {
                mesh.Normals = Normals.Clone();
            }

            if (TextureCoordinates != null && TextureCoordinates.Count == Positions.Count)
            {
                mesh.TextureCoordinates = TextureCoordinates.Clone();
            }

            if (freeze)
            {
                mesh.Freeze();
            }

            return mesh;
        }

        /// <summary>
        /// Revolves a profile (X along the axis, Y the radius) around the axis through origin
        /// along direction.
        /// </summary>
        internal void AddRevolvedGeometry(IList<Point> profile, Point3D origin, Vector3D direction, int thetaDiv)
        {
            if (profile.Count < 2 || thetaDiv < 3)
            {
                return;
            }

            direction.Normalize();
            var u = FindAnyPerpendicular(direction);
            var v = Vector3D.CrossProduct(direction, u);
            v.Normalize();
            var circle = GetCircle(thetaDiv, true);
            int ringSize = circle.Count;
            int index0 = Positions.Count;

            for (int i = 0; i < profile.Count; i++)
            {
                // Tangent of the profile at this point, from its neighbours.
                var prev = profile[Math.Max(i - 1, 0)];
                var next = profile[Math.Min(i + 1, profile.Count - 1)];
                double tx = next.X - prev.X;
                double ty = next.Y - prev.Y;

                for (int j = 0; j < ringSize; j++)
                {
                    var radial = u * circle[j].X + v * circle[j].Y;
                    var position = origin + direction * profile[i].X + radial * profile[i].Y;

                    // The normal is the profile tangent turned a quarter towards the outside.
                    var normal = direction * -ty + radial * tx;
                    if (normal.LengthSquared > 0)
                    {
                        normal.Normalize();
                    }

                    AddVertex(position, normal, new Point((double)j / (ringSize - 1), (double)i / (profile.Count - 1)));
                }
            }

            for (int i = 0; i + 1 < profile.Count; i++)
            {
                for (int j = 0; j + 1 < ringSize; j++)
                {
                    int a = index0 + i * ringSize + j;
                    int b = a + 1;
                    int c = a + ringSize;
                    int d = c + 1;
                    AddTriangle(a, b, d);
                    AddTriangle(a, d, c);
                }
            }
        }

        /// <summary>
        /// A tube of circular section along a path; rings are carried along the path so that the
        /// section does not twist. Open section/path ends are left open.
        /// </summary>
        internal void AddTube(IList<Point3D> path, double diameter, int thetaDiv, bool isTubeClosed, bool isSectionClosed = true)
        {
            int n = path.Count;
            if (n < 2 || thetaDiv < 3)
            {
                return;
            }

            var section = GetCircle(thetaDiv, isSectionClosed);
            int ringSize = section.Count;
            double r = diameter / 2;
            int index0 = Positions.Count;

            var forward0 = path[1] - path[0];
            if (isTubeClosed)
            {
                forward0 = path[1] - path[n - 1];
            }

            var up = FindAnyPerpendicular(forward0);
            for (int i = 0; i < n; i++)
            {
                int i0 = i > 0 ? i - 1 : (isTubeClosed ? n - 1 : i);
                int i1 = i + 1 < n ? i + 1 : (isTubeClosed ? 0 : i);
                var forward = path[i1] - path[i0];
                if (forward.LengthSquared <= 0)
                {
                    forward = forward0;
                }

                forward.Normalize();
                var right = Vector3D.CrossProduct(up, forward);
                if (right.LengthSquared < 1e-20)
                {
                    right = FindAnyPerpendicular(forward);
                }

                right.Normalize();
                up = Vector3D.CrossProduct(forward, right);
                up.Normalize();

                for (int j = 0; j < ringSize; j++)
                {
                    var radial = right * section[j].X + up * section[j].Y;
                    AddVertex(path[i] + radial * r, radial, new Point((double)j / Math.Max(ringSize - 1, 1), (double)i / (n - 1)));
                }
            }

            int segments = isTubeClosed ? n : n - 1;
            int sectionSegments = ringSize - 1;
            for (int i = 0; i < segments; i++)
            {
                int ringA = index0 + i * ringSize;
                int ringB = index0 + ((i + 1) % n) * ringSize;
                for (int j = 0; j < sectionSegments; j++)
                {
                    AddTriangle(ringA + j, ringA + j + 1, ringB + j + 1);
                    AddTriangle(ringA + j, ringB + j + 1, ringB + j);
                }
            }
        }

        /// <summary>
        /// A truncated cone (a cone when topRadius is 0) from origin along normal, with optional
        /// caps.
        /// </summary>
        public void AddCone(Point3D origin, Vector3D normal, double baseRadius, double topRadius, double height, bool baseCap, bool topCap, int thetaDiv)
        {
            var profile = new List<Point>();
            if (baseCap)
            {
                profile.Add(new Point(0, 0));
            }

            profile.Add(new Point(0, baseRadius));
            profile.Add(new Point(height, topRadius));
            if (topCap && topRadius > 0)
            {
                profile.Add(new Point(height, 0));
            }

            AddRevolvedGeometry(profile, origin, normal, thetaDiv);
        }

        /// <summary>
        /// A sphere of the given centre and radius, thetaDiv around and phiDiv from pole to pole.
        /// </summary>
        public void AddSphere(Point3D center, double radius, int thetaDiv, int phiDiv)
        {
            var profile = new List<Point>(phiDiv + 1);
            for (int i = 0; i <= phiDiv; i++)
            {
                double phi = Math.PI * i / phiDiv;
                profile.Add(new Point(-radius * Math.Cos(phi), radius * Math.Sin(phi)));
            }

            AddRevolvedGeometry(profile, center, new Vector3D(0, 0, 1), thetaDiv);
        }

        /// <summary>
        /// A quad p0-p1-p2-p3 (counter-clockwise seen from the front), texture mapped 0..1.
        /// </summary>
        internal void AddQuad(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            var normal = Vector3D.CrossProduct(p1 - p0, p3 - p0);
            if (normal.LengthSquared > 0)
            {
                normal.Normalize();
            }

            int index0 = Positions.Count;
            AddVertex(p0, normal, new Point(0, 1));
            AddVertex(p1, normal, new Point(1, 1));
            AddVertex(p2, normal, new Point(1, 0));
            AddVertex(p3, normal, new Point(0, 0));
            AddTriangle(index0, index0 + 1, index0 + 2);
            AddTriangle(index0, index0 + 2, index0 + 3);
        }

        internal static Vector3D FindAnyPerpendicular(Vector3D n)
        {
            n.Normalize();
            var u = Vector3D.CrossProduct(new Vector3D(0, 1, 0), n);
            if (u.LengthSquared < 1e-3)
            {
                u = Vector3D.CrossProduct(new Vector3D(1, 0, 0), n);
            }

            u.Normalize();
            return u;
        }

        private static Vector3D PolygonNormal(IList<Point3D> points)
        {
            // Newell's method: robust for any planar polygon.
            var normal = new Vector3D();
            for (int i = 0; i < points.Count; i++)
            {
                var a = points[i];
                var b = points[(i + 1) % points.Count];
                normal.X += (a.Y - b.Y) * (a.Z + b.Z);
                normal.Y += (a.Z - b.Z) * (a.X + b.X);
                normal.Z += (a.X - b.X) * (a.Y + b.Y);
            }

            if (normal.LengthSquared > 0)
            {
                normal.Normalize();
            }

            return normal;
        }

        private void AddVertex(Point3D position, Vector3D normal, Point textureCoordinate)
        {
            Positions.Add(position);
            if (generateNormals)
            {
                Normals.Add(normal);
            }

            if (generateTextureCoordinates)
            {
                TextureCoordinates.Add(textureCoordinate);
            }
        }

        private void AddTriangle(int a, int b, int c)
        {
            TriangleIndices.Add(a);
            TriangleIndices.Add(b);
            TriangleIndices.Add(c);
        }
    }
}
