// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): Geometry3D, positions and indices with their bounds.
using System.Linq;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>
    /// Vertex positions and indices. The bounds are recomputed when Positions is replaced and by
    /// UpdateBounds; changing positions in place leaves them as they were, as in the library.
    /// </summary>
    public abstract class Geometry3D : ObservableObject
    {
        private Vector3Collection positions;
        private IntCollection indices;

        public Vector3Collection Positions
        {
            get { return positions; }
            set
            {
                if (Set(ref positions, value))
                {
                    UpdateBounds();
                }
            }
        }

        public IntCollection Indices
        {
            get { return indices; }
            set { Set(ref indices, value); }
        }

        /// <summary>Axis-aligned box around the positions; empty positions give a zero box.</summary>
        public BoundingBox Bound { get; private set; }

        /// <summary>Sphere around the positions' box centre that holds every position.</summary>
        public BoundingSphere BoundingSphere { get; private set; }

        public void UpdateBounds()
        {
            if (positions == null || positions.Count == 0)
            {
                Bound = new BoundingBox();
                BoundingSphere = new BoundingSphere();
                return;
            }

            var array = positions.ToArray();
            Bound = BoundingBox.FromPoints(array);
            BoundingSphere = BoundingSphere.FromPoints(array);
        }
    }
}
