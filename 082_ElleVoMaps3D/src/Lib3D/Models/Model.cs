/*
 * Wraps a list of meshes and, at construction, derives the axis-aligned bounds of all their
 * positions together, a centre, and two radii.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D.Core;

namespace ElleVo.Maps3D.Lib3D.Models
{
    /// <summary>
    /// Holds a 3D model and all associated information.
    /// </summary>
    public class Model
    {
        public ReadOnlyCollection<Mesh> Meshes { get; }
        /// <summary>
        /// The bounds of the object.
        /// </summary>
        public Rect3D Bounds { get; } = Rect3D.Empty;
        /// <summary>
        /// The center of the object.
        /// </summary>
        public Point3D Center { get; }
        /// <summary>
        /// This is the distance from Center to the corner (min X, min Y, min Z).
        /// </summary>
        public double BoundingSphereRadius { get; }
        /// <summary>
        /// This is the distance from Center to the point (min X, min Y, Center.Z), so the Z extent
        /// does not affect it.
        /// </summary>
        public double BoundingRadius { get; }

        public Model(ReadOnlyCollection<Mesh> meshes)
        {
            Meshes = meshes;

            // When no mesh has any positions, Bounds stays Rect3D.Empty and Center and both radii
            // keep their default values.
            if (!meshes.SelectMany(p => p.Positions).Any())
            {
                return; // Empty model.
            }

            double left = meshes.SelectMany(p => p.Positions).Min(p => p.X);
            double right = meshes.SelectMany(m => m.Positions).Max(p => p.X);
            double bottom = meshes.SelectMany(m => m.Positions).Min(p => p.Y);
            double top = meshes.SelectMany(m => m.Positions).Max(p => p.Y);
            double backBorder = meshes.SelectMany(m => m.Positions).Min(p => p.Z);
            double frontBorder = meshes.SelectMany(m => m.Positions).Max(p => p.Z);

            // For example, X from 0 to 4 gives Center.X 2 and a Bounds size of 4 on X.
            Center = new Point3D((left + right) / 2, (bottom + top) / 2, (backBorder + frontBorder) / 2);
            BoundingSphereRadius = Center.DistanceTo(new Point3D(left, bottom, backBorder));
            BoundingRadius = Center.DistanceTo(new Point3D(left, bottom, Center.Z));
            Bounds = new Rect3D(left, bottom, backBorder, right - left, top - bottom, frontBorder - backBorder);
        }
    }
}
