/*
 * Ties a value of type T to the MapEntityLayer that shows it, and passes the visuals it adds or
 * deletes straight to that layer. Dispose is virtual and empty here, so subclasses may override
 * it.
 */
using System;
using System.Windows.Media;

namespace ElleVo.Maps
{
    public abstract class MapEntityLayerChild<T> : IDisposable
    {
        protected MapEntityLayerChild(MapEntityLayer entityLayer, T value)
        {
            MapEntityLayer = entityLayer;
            Value = value;
        }

        public MapEntityLayer MapEntityLayer { get; }

        public T Value { get; }

        public void AddVisual(Visual visual)
        {
            MapEntityLayer.AddVisual(visual);
        }

        public void DeleteVisual(Visual visual)
        {
            MapEntityLayer.DeleteVisual(visual);
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
        }
    }
}
