/*
 * A named map layer that can be shown or hidden, may nest child layers, and renders itself.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.Maps
{
    public interface IMapLayer
    {
        string LayerName { get; }
        IEnumerable<IMapLayer> ChildLayers { get; }
        Visibility Visibility { get; set; }

        void Render();
    }
}
