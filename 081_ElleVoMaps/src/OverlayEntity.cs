using System.Windows;
using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// Base visual overlay entity
    /// </summary>
    public abstract class OverlayEntity : DrawingVisual
    {
        public abstract void Render();
        /// <summary>
        /// The map is fixed at construction; Map has no setter.
        /// </summary>
        protected OverlayEntity(Map map)
        {
            this.Map = map;
        }

        /// <summary>
        /// parent map object
        /// </summary>
        public Map Map { get; }

        public Visibility Visibility { get; set; }
        public ISelectable Selectable { get; set; }
    }
}
