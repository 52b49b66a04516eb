/*
 * Groups what describes one map item: a name, a free tag, its identity, a factory for its
 * selectable object, a location with an optional reference location, and optional label and symbol
 * settings.
 */
using System;
using System.Windows;
using ElleVo.Common.Interfaces;

namespace ElleVo.Maps
{
    public class MapGraphic
    {
        public string Name { get; set; }

        public object Tag { get; set; }

        public IUniqueName UniqueName { get; set; }

        /// <summary>
        /// SpatialMapGraphicExtensions calls this every time it builds a context menu.
        /// </summary>
        public Func<ISelectable> SelectableBuilder { get; set; }

        public Point Location { get; set; }

        public Point? ReferenceLocation { get; set; }

        public LabelGraphic Label { get; set; }

        public SymbolGraphic Symbol { get; set; }
    }
}
