using ElleVo.Common.Cad.SpatialIndex;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Cad
{
    /// <summary>
    /// Wraps AutoCAD export object to allow querying using a spatial tree.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SpatialEntity<T> : ISpatialData
        where T : AutoCadEntity
    {
        /// <summary>
        /// Bounds of the wrapped entity, copied once at construction, so later changes to the
        /// entity's bounds are not seen by the tree.
        /// </summary>
        private readonly Envelope envelope;

        /// <summary>
        /// Constructs a spatial tree for the collection of Autocad files for use in finding intersecting entities.  Supports points and polylines.  Polylie could also include bulges.  For bulges MBR does not capture center point or extremes so intersecting items will be selected but may not intersect.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static RBush<SpatialEntity<T>> BuildTree(IList<T> items)
        {
            RBush<SpatialEntity<T>> rTree = new RBush<SpatialEntity<T>>();
            // A null or empty list yields an empty tree rather than an exception.
            if (items == null || items.Count == 0)
            {
                return rTree;
            }
            // Entities whose bounds height is NaN have no usable extent and are left out, so they
            // can never be found by a query.
            rTree.BulkLoad(items.Where(i => !double.IsNaN(i.Bounds.Height)).Select(i => new SpatialEntity<T>(i)));
            return rTree;
        }

        /// <summary>
        /// The underlying entity that has been wrapped.
        /// </summary>
        public T Entity { get; }

        /// <summary>
        /// The bounds the spatial tree indexes this entity by.
        /// </summary>
        public ref readonly Envelope Envelope => ref envelope;

        /// <summary>
        /// Create a new spatial entity.
        /// </summary>
        /// <param name="entity">The entity to wrap.</param>
        public SpatialEntity(T entity)
        {
            Entity = entity;

            // Envelope arguments follow the order Left, Top, Right, Bottom of the entity bounds.
            envelope = new Envelope(entity.Bounds.Left, entity.Bounds.Top, entity.Bounds.Right, entity.Bounds.Bottom);
        }
    }
}
